/*
 * Runs the sequence shown when a new character card is obtained. The character's full-body texture
 * and first voice load, a newcomer animation plays, and an optional meet-quest animation follows.
 * The screen then fades, an EventPlayer plays a drama, and a quest information dialog may close it
 * out. InitPanel must succeed before BringPanelIn starts the Update state machine; IsDone and
 * IsPlayingEvent let the owner poll it. The EventPlayer is created once, as a sibling under this
 * panel's parent, and reused.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class PanelNewCommer : MonoBehaviour
{
    enum CharaQuestType
    {
        Normal,
        Meet,
        None,
        Max,
    }

    /// <summary>
    /// Max is the idle state set by Awake and InitPanel, and Update ignores it until BringPanelIn
    /// moves to LoadCharaTex. WaitLoad, Effect_Done and QuestInfo have no case in Update. In
    /// QuestInfo the state waits for the dialog callback to set Drama_Done.
    /// </summary>
    enum SeqState
    {
        WaitLoad,
        LoadCharaTex,
        NewComerEffect,
        MeetQuestEffect,
        Effect_Done,
        FadeWait,
        Start_Drama,
        Drama_Playing,
        QuestInfo,
        Drama_Done,
        Max,
    }
	
	public UITexture _charaTex;
	public Animation _animNewComer;
    public Animation _animMeetQuest;

    private FileLoader _fileLoader;
    private EventPlayer _eventPlayer;
    private CardInfo _cardInfo;
	private string _charaTexName;
    private bool _setCharaTexture;
    private string _voiceName;
    private string _infoMsg;
    private SeqState _state;
    private float _counter;
    private bool _firstTimeMeetQuest;
    private bool _firstTimeCharaQuest;
    private bool _isMeetEvent;
    /// <summary>
    /// OnTapScreen ignores taps until _counter, the seconds spent in the current animation state,
    /// reaches this value.
    /// </summary>
    private readonly float _effectWaitTime = 0.5f;

    void Awake()
    {
        _eventPlayer = null;
        _cardInfo = null;
        _charaTexName = string.Empty;
        _setCharaTexture = false;
        _firstTimeMeetQuest = false;
        _firstTimeCharaQuest = false;
        _isMeetEvent = false;
        _infoMsg = string.Empty;

        Dismiss();

        _state = SeqState.Max;
        _counter = 0.0f;
    }

    /// <summary>
    /// NOT_EXIST returns true, so the sequence goes on without a voice. FileExists logs an error,
    /// requests the load again and returns false. Otherwise only OnList counts as ready.
    /// </summary>
    bool isVoiceReady()
    {
        var state = AssetBundleManager.Get().GetStatus( typeof(AudioClip), _voiceName,
            "Bundle/Voice" );
        // シーン移動から戻ったときにロードされていないかもしれないので
        if( state == AssetBundleManager.BundleState.NOT_EXIST )
        {
            return true;
        }
        else if( state == AssetBundleManager.BundleState.FileExists )
        {
            DebugUtils.LogError( "VoiceFile: " + _voiceName +  " ファイルがあるのに読んでません。念のためリトライします" );
            AssetBundleManager.Get().LoadRequest(  typeof( AudioClip ),  "Bundle/Voice", _voiceName );
        }
        return state == AssetBundleManager.BundleState.OnList;
    }
    
	void Update()
	{
        switch(_state)
        {
            case SeqState.LoadCharaTex:
                // This branch acts only when BringPanelIn found the texture already present. On
                // the bundle path the coroutine shows the newcomer itself, and SetNewComer clears
                // _setCharaTexture, so this branch stays idle.
                if(_setCharaTexture && _eventPlayer.IsCharaTexReady() && isVoiceReady())
                {
                    this.SetNewComer(_eventPlayer.GetCharaTexture(_charaTexName));
                    _state = SeqState.NewComerEffect;
                    _counter = 0.0f;
                }
                break;

            case SeqState.NewComerEffect:
                _counter += Time.deltaTime;
                if(!_animNewComer.isPlaying)
                {
                    // CheckCharaQuest also fills _infoMsg and the first-time flags that are read
                    // after the drama.
                    CharaQuestType type = this.CheckCharaQuest();
                    if(type == CharaQuestType.Meet)
                    {
                        _animMeetQuest.gameObject.SetActive(true);
                        _animNewComer.gameObject.SetActive(false);
                        _state = SeqState.MeetQuestEffect;
                        _counter = 0.0f;
                    }
                    else
                    {
                        _state = SeqState.FadeWait;
                        SetBG();
                        // The transition callback moves to Start_Drama, which waits for the
                        // background and resources.
                        SequenceManager.StartTransition(TransitionType.FadeWait, () =>
                        {
                            _state = SeqState.Start_Drama;
                        });
                    }
                }
                break;
                
            case SeqState.MeetQuestEffect:
                _counter += Time.deltaTime;
                if(!_animMeetQuest.isPlaying)
                {
                    _state = SeqState.FadeWait;
                    _counter = 0.0f;
                    SetBG();
                    SequenceManager.StartTransition(TransitionType.FadeWait, () =>
                    {
                        _state = SeqState.Start_Drama;
                        // Only this route shows the loading icon while assets are pending.
                        // Start_Drama hides it once they are ready.
                        if( (!_eventPlayer.IsBgTexReady()) || (!_eventPlayer.IsResourceReady()) )
                        {
                            SequenceManager.ShowLoadingIcon( true );
                        }
                    });
                }
                break;

            case SeqState.Start_Drama:
                if(_eventPlayer.IsBgTexReady() && _eventPlayer.IsResourceReady())
                {
                    SequenceManager.ShowLoadingIcon( false );
                    SequenceManager.FinishTransition();
                    this.Dismiss();
                    _eventPlayer.StartEvent();
                    _state = SeqState.Drama_Playing;
                }
                break;

            case SeqState.Drama_Playing:
                if(_eventPlayer.IsDone())
                {
                    _state = SeqState.QuestInfo;
                    _eventPlayer.HideSkipButton( true );
                    // An empty message means CheckCharaQuest found nothing to announce, so the
                    // dialog is skipped.
                    if( _infoMsg.Length > 0 )
                    {
                        this.SetQuestInfo();
                    }
                    else
                    {
                        _state = SeqState.Drama_Done;
                    }
                }
                break;
        }
	}

    void OnDestroy()
    {
        if( _charaTex != null )
        {
            _charaTex.mainTexture = null;
        }
    }
	
    /// <summary>
    /// Returns false without changing state when the card has no drama. Otherwise it requests the
    /// voice bundle that the LoadCharaTex case later waits on. It also prepares the EventPlayer
    /// with the drama and picks the background.
    /// </summary>
    public bool InitPanel( CardInfo newCard )
    {
        daDrama dramaData = newCard.drama;
        if( dramaData == null ) { return false; }

        _cardInfo = newCard;

        int charaNo = _cardInfo.ID;
        charaParameter param = DataManager.chara.get( charaNo );
        if( param != null )
        {
            _voiceName = param.FirstVoice;
        }
		else
		{
        	// Without character data the name is built from the ID, e.g. ID 123 gives
        	// VOICE_00123_1.
        	_voiceName = string.Format( "VOICE_{0:D5}_1", charaNo );
		}
        AssetBundleManager.Get().LoadRequest( typeof(AudioClip), "Bundle/Voice", _voiceName );

        if (_eventPlayer == null)
        {
            GameObject wk = NGUITools.AddChild(transform.parent.gameObject,
                                               Resources.Load("2D/Prefab/Event/Null_Event") as GameObject);
			_eventPlayer = wk.GetComponent<EventPlayer>();
        }

		_eventPlayer.LoadDramaData(dramaData);
		_eventPlayer.Initialize(0); //シーンレス状態で使うから0
        _eventPlayer.HideSkipButton( true );
		_eventPlayer.HideBackLog(); //バックログ消す(ほかの演出と共通だから、強制的に消す)
        this.SetBG();

        // Drama 40 marks a meet event. It adds a first-time description choice after the quest
        // dialog and keeps the chara-quest first-time flag unset.
        if(dramaData.dramaID == 40)
        {
            _isMeetEvent = true;
        }

        _state = SeqState.Max;
        return true;
    }

	/// <summary>
	/// Call after a successful InitPanel. The ID is padded to five digits, e.g. ID 42 gives
	/// cha_2d_whole_00042. If the EventPlayer already holds that texture, Update shows it once
	/// everything is ready; otherwise the texture loads from the bundle and the coroutine shows it.
	/// </summary>
	public void BringPanelIn()
    {
        _charaTexName = string.Format("cha_2d_whole_{0:D5}", _cardInfo.ID);
        _state = SeqState.LoadCharaTex;
        if(_eventPlayer.IsTextureExist(_charaTexName))
        {
            _setCharaTexture = true;
        }
        else
        {
            _setCharaTexture = false;
            this.LoadCharaTex();
        }
    }

    public void Dismiss()
    {
        _charaTex.enabled = false;
        _animNewComer.gameObject.SetActive(false);
        _animMeetQuest.gameObject.SetActive(false);
    }

    public bool IsDone()
    {
        return _state == SeqState.Drama_Done;
    }

    public bool IsPlayingEvent()
    {
        return _state == SeqState.Drama_Playing;
    }

    public void HideEvent()
    {
        if( _eventPlayer != null )
        {
            _eventPlayer.HidePanels();
        }
    }

    public void OnTapScreen()
    {
        // Stopping an animation here lets Update advance on its next frame, because it checks
        // isPlaying.
        if(_counter < _effectWaitTime){ return; }

        switch(_state)
        {
            case SeqState.NewComerEffect:
                _animNewComer.Stop();
                break;

            case SeqState.MeetQuestEffect:
                _animMeetQuest.Stop();
                break;
        }
    }

    private void LoadCharaTex()
    {
        var texManager = AssetBundleManager.Get();
		var bundlePath = "Bundle/Trimmed_Whole";
        texManager.LoadRequest(typeof(Texture2D), bundlePath, _charaTexName);
        StartCoroutine("SetCharaTexture");
    }

    /// <summary>
    /// Clearing _setCharaTexture keeps the LoadCharaTex case in Update from showing the card again.
    /// It then activates the newcomer animation object, plays its sound effect and the character's
    /// voice, and ends the transition.
    /// </summary>
    private void SetNewComer(Texture2D tex)
    {
        _charaTex.enabled = false;
        _charaTex.mainTexture = tex;
        _charaTex.enabled = true;
        _setCharaTexture = false;
        _animNewComer.gameObject.SetActive(true);
        SoundManager.GetSePlayer().PlaySE("SE_NEW_COMER");
        SoundManager.GetSePlayer().PlayVoice(_voiceName, Vector3.zero, 1.0f);
        SequenceManager.FinishTransition();
    }

    private void SetBG()
    {
        // Returns early once the EventPlayer reports a background, so later calls from the effect
        // exits keep the choice made in InitPanel.
        if( _eventPlayer.IsBgSet() ) { return; }

        string pastName = SequenceManager.GetLastSequenceName();
        // 16 is kept for any previous sequence other than Map or a Battle one. After Map, 26 is
        // used when there is no last quest or it has no reward. After Battle, 25 is used, replaced
        // by 26 during the SelectRouteQuest tutorial step or when the last quest is missing or is
        // a route quest.
        int bgNum = 16; //マップ遷移

        if(pastName == "Map")
        {
            QuestDigest digest = DataManager.quest.lastPlayedQuest;
            if( (digest == null) || (digest.reward == null) )
            {
                bgNum = 26; //クエストセレクター遷移
            }
        }
        else if(Regex.IsMatch(pastName, "^Battle.*"))
        {
            bgNum = 25; //バトル遷移
            if(SequenceManager.IsTutorial() &&
               TutorialManager.GetCurrentTutorialStep() == TutorialManager.TutorialStep.SelectRouteQuest)
            {
                bgNum = 26; //クエストセレクト遷移
            }
            QuestDigest lastQuest = DataManager.quest.lastPlayedQuest;
            if( (lastQuest == null) || lastQuest.isRouteQuest )
            {
                bgNum = 26; //クエストセレクト遷移
            }
        }
        _eventPlayer.SetBgTexture(bgNum);
    }
    
    private CharaQuestType CheckCharaQuest()
    {
        _firstTimeMeetQuest = false;
        _firstTimeCharaQuest = false;
        _infoMsg = string.Empty;
        
        // Only the character's first episode and that episode's first quest are examined. Any
        // missing link returns None with an empty message.
        EpisodeInfo[] epiArray = DataManager.episode.getCharaEpisode(_cardInfo.ID);
        if(epiArray == null){ return CharaQuestType.None; }
        
        EpisodeInfo epiInfo = epiArray[ 0 ];
        if(epiInfo == null){ return CharaQuestType.None; }
        
        int questID = epiInfo.quest[ 0 ];
        QuestDigest digest = DataManager.quest.findDigest( questID );
        if(digest == null){ return CharaQuestType.None; }
        
        int areaID = digest.area_id;
        int placeID = digest.place_id;
        daAreaInfo areaInfo = DataManager.map.getAreaInfo( areaID );
        daPlaceInfo placeInfo = areaInfo.getPlace( placeID );
        
        var locationStr = NGUIFontColorTag.blue + "「" + areaInfo.name + "」[-]の" +
            NGUIFontColorTag.red + placeInfo.name + "[-]";

        // An Encount card announces a meet quest and returns Meet without checking whether the
        // quest is playable.
        if(_cardInfo.flag == CardFlag.Encount)
        {
            _infoMsg = "アルカナに導かれ、\n";
            _infoMsg += "新たな仲間と出会うためのクエストが\n";
            _infoMsg += (locationStr + "で発生しました！\n\n");
            _infoMsg += (NGUIFontColorTag.red + "注意！[-]\n");
            _infoMsg += "このクエストをクリアするまで、\n";
            _infoMsg += "このキャラをバトルで使用することはできません";
            _firstTimeMeetQuest = !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_MEET_QUEST );
            
            return CharaQuestType.Meet;
        }

        // Other cards announce the quest only when it is playable. Normal is returned either way,
        // with _infoMsg left empty when it is not playable.
        if(DataManager.quest.isPlayable(digest.quest_id))
        {
            _infoMsg = "仲間が加わったことにより\n";
            _infoMsg += (locationStr + "にて\n");
            _infoMsg += "新たなクエストが発生しました！";
            if(!_isMeetEvent)
            {
                _firstTimeCharaQuest = !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_CHARA_QUEST );
            }
        }
        
        return CharaQuestType.Normal;
    }

    private void SetQuestInfo()
    {
        GameObject obj = NGUITools.AddChild(transform.parent.gameObject,
                         Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        
        obj.name = "Panel_Common";
        Vector3 pos = obj.transform.localPosition;
        pos.z = -5.0f;
        obj.transform.localPosition = pos;
        
        PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();
        dialog.SetCommonDialog((ret) => {
            // this == null uses Unity's check for a destroyed object, so a callback arriving after
            // the panel is gone returns without touching state.
            DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様");
            if(this == null){ return; }
            
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            dialog.Dismiss(true);
            
            // At most one first-time description is shown, in this priority. Each ends through
            // SetFirstTimeInfo's callback, which sets Drama_Done; the last case sets it directly.
            if( _firstTimeMeetQuest )
            {
				SetFirstTimeInfo (eFirstDescID.MEET_QUEST);
            }
            else if( _isMeetEvent && !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_MEET_EVENT ) )
            {
				SetFirstTimeInfo (eFirstDescID.MEET_EVENT);
            }
            else if( _firstTimeCharaQuest )
            {
				SetFirstTimeInfo (eFirstDescID.CHARA_QUEST);
            }
            else
            {
                _state = SeqState.Drama_Done;
            }
        }, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Quest", _infoMsg, true, false);
        
        dialog.SetOKButtonTxt("OK");
        dialog.EnableFadeBG( false );
    }

	private void SetFirstTimeInfo(eFirstDescID id )
	{

		FirstDesc.ShowFirstDesc( () =>
		{
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null){ return; }
			
			_state = SeqState.Drama_Done;
		}, id, transform.parent.gameObject, false);

	}

    /// <summary>
    /// Polls each frame until the texture is available, then shows it and enters NewComerEffect
    /// directly. This path does not wait on isVoiceReady.
    /// </summary>
    private IEnumerator SetCharaTexture()
    {
        var texManager = AssetBundleManager.Get();
        Texture2D tex = null;
        while(tex == null)
        {
            tex = texManager.GetObject(typeof(Texture2D), _charaTexName) as Texture2D;
            yield return null;
        }
        
        this.SetNewComer(tex);
        _state = SeqState.NewComerEffect;
        yield return null;
    }
}
