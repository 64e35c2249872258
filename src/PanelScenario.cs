/*
 * Runs the scenario screen. It shows one category panel at a time, loading each panel prefab the
 * first time it is needed and keeping it for reuse. Update is a per-frame state machine over
 * _effectState, and it drives three sequences: page-flip transitions between categories, the
 * quest-clear and all-complete effects, and drama playback. InitScenario or SetQuestClearEffect
 * must run first, because they supply the SeqOption and PanelBook that later calls use. Some
 * sequences end in ExitSequence, which resets every loaded panel and switches to the "Map"
 * sequence.
 */
using UnityEngine;
/// <summary>
/// [Scenario]シーケンスで扱うパネルのコントロール
/// </summary>
public class PanelScenario : MonoBehaviour
{
    /// <summary>
    /// Each value indexes both _prefabName and _scenarioPanels, so the order here must match the
    /// prefab name array. Max sizes the panel array and also serves as "no type yet" for _type and
    /// _lastType.
    /// </summary>
    public enum ScenarioType
    {
        MainStory = 0,
        SideStory ,
        Chronicle,
        Campaign,
        Character,
        Event,		//	イベント
		Collaboration,
		CollaboStory,
		Free,
        Max,
    };

    //--------------------------------------------------------
    //	Serialize
    //--------------------------------------------------------
    /// <summary>シナリオ選択パネル:Nullオブジェクトのルート</summary>
    public GameObject _nullScenariosPanels;
    /// <summary>イベント再生パネル:Nullオブジェクトのルート</summary>
    public GameObject _nullEventPlayer;
    /// <summary>キャラクター情報パネル:Nullオブジェクトのルート</summary>
    public GameObject _nullCharaInfoPanel;
    /// <summary>クリア演出:Nullオブジェクトのルート</summary>
    public GameObject _nullClearEffect;
    /// <summary>カテゴリー用:Nullオブジェクトのルート</summary>
    public GameObject _nullLeftCategory;
    /// <summary>カテゴリの写真</summary>
    public UISprite _categoryType;
    /// <summary>タイトル（画像が設定されていない場合表示）</summary>
    public UILabel _titleTxt;

    //--------------------------------------------------------
    //	Local
    //--------------------------------------------------------
    /// <summary>Root/Camera_UIのCamera</summary>
    Camera _uiCamera;
    /// <summary>
    /// Set by InitScenario or SetQuestClearEffect. Update and most public methods use it without a
    /// null check.
    /// </summary>
    SeqOption _seqOption;
    PanelBook _panelBook;
    
    /// <summary>
    /// One slot per ScenarioType, filled on demand by SetScenarioPanel. A loaded panel is only
    /// hidden with Dismiss and never released here.
    /// </summary>
    PanelScenarioBase[] _scenarioPanels;
    ScenarioType _type = ScenarioType.Max;
    /// <summary>
    /// Holds the previous type while a page flip is running, so the FlipPage step knows whether to
    /// relayout the same panel or swap panels.
    /// </summary>
    ScenarioType _lastType = ScenarioType.Max;

    /// <summary>
    /// Created on the first drama request and reused for later dramas.
    /// </summary>
    PanelDrama _dramaPanel = null;
    /// <summary>
    /// Created on the first SetCharaInfo call. When it exists and the type is Character, the drama
    /// code hides and restores this panel instead of the scenario panels.
    /// </summary>
    CharaInfo _panelCharaInfo = null;
	
    GameObject _clearEffect = null;
    Animation _clearEffectAnim=null;

    GameObject _compEffect = null;
    Animation _compEffectAnim = null;

    /// <summary>
    /// Each sequence follows its own chain of states. A scenario switch goes FlipPage, then
    /// PageFadeOut, then Done. A clear effect goes Menu_Current, then Effect_Clear, then Menu_Next
    /// or Effect_Complete, then Done. A drama goes PlayingDrama, then Done. Max means no sequence
    /// has started.
    /// </summary>
    enum EffectState
    {
        PageFadeIn = 0,
        FlipPage,
        PageFadeOut,

        Menu_Current,
        Effect_Clear,
        Menu_Next,
        Effect_Complete,

        PlayingDrama,

        Done,

        Max,
    };
    /// <summary>
    /// IsEffectPlaying treats both Max and Done as idle.
    /// </summary>
    EffectState _effectState = EffectState.Max;
    
    /// <summary>
    /// Records whether SetCategory last left the category visible, so HideLeftPages(false) can
    /// bring it back.
    /// </summary>
    bool _showCategory = false;
    
    /// <summary>
    /// Index-aligned with ScenarioType: the nine names match the nine values before Max.
    /// SetScenarioPanel loads "2D/Prefab/Scenario/" followed by the name.
    /// </summary>
    readonly string[] _prefabName =
    {
        "PanelMainStory",
        "PanelSideStory",
        "PanelChronicle",
        "PanelCampaign",
        "PanelCharacter",
        "PanelEventQuest",
		"PanelCollaborationQuest",
		"PanelCollaboStory",
		"PanelFreeQuest"
    };

    /// <summary>
    /// Hold time in seconds after the complete animation stops. SetCompleteEffect sets it to 1.0.
    /// </summary>
    float _counter = 0.0f;
    /// <summary>
    /// Only passed on to CharaInfo.Initialize.
    /// </summary>
    GameObject _root3D = null;
    //--------------------------------------------------------
    //  初期化
    //--------------------------------------------------------
    void Awake()
    {
        // The object stays inactive until InitScenario or SetQuestClearEffect activates it.
        this.gameObject.SetActive(false);
        _nullClearEffect.SetActive(false);

        _uiCamera = null;
        _seqOption = null;
        _panelBook = null;
        // One slot per ScenarioType before Max, which gives nine slots.
        _scenarioPanels = new PanelScenarioBase[(int)(ScenarioType.Max)];
        for (int i = 0; i < _scenarioPanels.Length; i++)
        {
            _scenarioPanels[i] = null;
        }
        _type = ScenarioType.Max;
        _lastType = ScenarioType.Max;
        _dramaPanel = null;
        _panelCharaInfo = null;
        _clearEffect = null;
        _clearEffectAnim = null;
        _compEffect = null;
        _compEffectAnim = null;
        _showCategory = false;
        _counter = 0.0f;
	}

    //--------------------------------------------------------
    //  更新
    //--------------------------------------------------------
    void Update()
    {
        // Each case polls whether its current step has finished and only then advances. Any state
        // without a case does nothing each frame.
        switch (_effectState)
        {
            case EffectState.FlipPage:
                // Both the fade on the flipping side and the flip itself must finish before the
                // panel content changes.
                PanelPageEffect.PageSide flipSide = _panelBook.GetCurrentPageFlipSide();
                if (_panelBook.IsFadeDone(flipSide) && _panelBook.IsFlipDone() )
                {
                    // ちょっと雑…
                    if (_lastType == _type)
                    {
                        _scenarioPanels[(int)_type].SetScenarioPage();
                    }
                    else
                    {
                        if (_lastType !=ScenarioType.Max)
                        {
                            _scenarioPanels[(int)_lastType].Dismiss();
                        }
                        SetScenarioPanel();
                    }
                    // PageFadeOut waits for this fade, then re-enables the back button that
                    // ChangeScenario disabled.
                    _panelBook.StartPageFadeOut(0.3f, 0.0f, 0.0f);
                    _effectState = EffectState.PageFadeOut;
                }
                break;
            case EffectState.PageFadeOut:
                PanelPageEffect.PageSide fadeSide = _panelBook.GetCurrentPageFlipSide();
                if (_panelBook.IsFadeDone(fadeSide) )
                {
                    _seqOption.EnableBackButton(true);
                    _effectState = EffectState.Done;
                }
                break;
            case EffectState.Menu_Current:
                // Waits for the panel's current-item effect, which StartClearEffect started,
                // before showing the clear logo.
                if ( _scenarioPanels[(int)_type].IsEffectDone() )
                {
                    _clearEffect.SetActive(true);
                    _effectState = EffectState.Effect_Clear;
                }
                break;
            case EffectState.Effect_Clear:
                // If the animation reference is null, the state stays at Effect_Clear. A true
                // result from SetNextEffect means the panel has another item to animate. A false
                // result switches the page to White and plays the all-complete effect.
                if (_clearEffectAnim != null && _clearEffectAnim.isPlaying == false)
                {
                    _clearEffect.SetActive(false);
                    bool res=_scenarioPanels[(int)_type].SetNextEffect();
                    if (res)
                    {
                        _effectState = EffectState.Menu_Next;
                    }
                    else
                    {
                        SetPageType(true);
                        SetCompleteEffect();
                        _effectState = EffectState.Effect_Complete;
                    }
                    
                }
                break;
            case EffectState.Menu_Next:
                if ( _scenarioPanels[(int)_type].IsEffectDone() )
                {
                    _effectState = EffectState.Done;
                    ExitSequence();
                }
                break;
            case EffectState.Effect_Complete:
                if (_compEffectAnim != null && _compEffectAnim.isPlaying == false)
                {
                    // After the complete animation stops, the counter runs down by frame time.
                    // From 1.0 at 60 fps, that takes about 60 frames before the screen exits to
                    // the map.
                    if (_counter > 0.0f)
                    {
                        _counter -= Time.deltaTime;
                        break;
                    }
                    _compEffect.SetActive(false);
                    _effectState = EffectState.Done;
                    ExitSequence();
                }
                break;
            case EffectState.PlayingDrama:
                // The state is set to Done before the transition starts. Without that,
                // StartTransition would be called again on every frame until the drama panel
                // reported otherwise.
                if (_dramaPanel != null)
                {
                    // 終了検知
                    if (_dramaPanel.IsDramaDone() == true)
                    {
                        // ドラマ終了：シナリオパネルに戻る
                        _effectState = EffectState.Done;
                        SequenceManager.StartTransition(TransitionType.Fade, () =>
                        {
						// Restores the menu BGM that PlayDrama and PlayEventDrama faded out.
						SoundManager.GetBgmPlayer().Play("BGM_MENU");
                            // Undoes exactly what the drama start hid: the character info panel
                            // when it was in use, otherwise the scenario panels and the back
                            // button.
                            if (_type == ScenarioType.Character && _panelCharaInfo != null)
                            {
                                _panelCharaInfo.Hide(false);
                                _seqOption.SetSideCover(true);
                            }
                            else
                            {
                                _nullScenariosPanels.SetActive(true);
                                _seqOption.HideBackButton(false);
                                _seqOption.EnableBackButton(true);
                            }

                            // The drama viewer is only deactivated, not destroyed, so the next
                            // drama reuses it.
                            _dramaPanel.ExitEvent();
                            _dramaPanel.gameObject.SetActive(false);
                        });
                    }
                }
                break;
            default:
                break;
        }
    }
    

    //--------------------------------------------------------
    //  外部からの処理
    //--------------------------------------------------------
    public void InitScenario(Camera uiCam,SeqOption seqOption,PanelBook panelBook, ScenarioType type, GameObject root3D)
    {
        this.gameObject.SetActive(true);
        _uiCamera = uiCam;
        _seqOption = seqOption;
        _panelBook = panelBook;
        _root3D = root3D;

        this.gameObject.SetActive(true);

        // パネルセット
        _type = type;
        SetScenarioPanel();
        _effectState =EffectState.Max;
    }
    /// <summary>クリア演出からManu_Currentをスタートさせる</summary>
    public void SetQuestClearEffect(ScenarioType type, SeqOption seqOption, PanelBook panelBook)
    {
        _seqOption = seqOption;
        _panelBook = panelBook;

        this.gameObject.SetActive(true);
        _nullClearEffect.SetActive(true);
        _clearEffect = NGUITools.AddChild(_nullClearEffect, Resources.Load("2D/Prefab/Common/Clear_Logo") as GameObject);
        
        Animation[] anims = _clearEffect.GetComponentsInChildren<Animation>(true);
        _clearEffectAnim = anims[0];
        _clearEffect.SetActive(false);
        
        // パネルセット
        _type = type;
        SetScenarioPanel();

        _scenarioPanels[(int)_type].HideScrollBar();
        _scenarioPanels[(int)_type].HideLeftPages(true);
        _effectState = EffectState.Max;

    }

    /// <summary>クリア演出始める</summary>
    public void StartClearEffect()
    {
        // Needs SetQuestClearEffect to have run first, because the Effect_Clear step shows and
        // polls the logo that method created.
        _scenarioPanels[(int)_type].HideLeftPages(false);
        _scenarioPanels[(int)_type].SetCurrentEffect();
        _effectState = EffectState.Menu_Current;
    }

    /// <summary>左ページの非表示</summary>
    public void HideLeftPages(bool hide)
    {
        // Hiding also removes the scroll bar and the category. Showing restores the category only
        // if SetCategory last made it visible, and it does not bring the scroll bar back.
        _scenarioPanels[(int)_type].HideLeftPages(hide);

        if (hide)
        {
            _scenarioPanels[(int)_type].HideScrollBar();
            _nullLeftCategory.SetActive(false);
        }
        else
        {
            if (_showCategory)
            {
                _nullLeftCategory.SetActive(true);
            }
        }
    }

    /// <summary>左上のカテゴリ表示</summary>
    public void SetCategory(ScenarioType type)
    {
        SetCategory(type, string.Empty);
    }
    public void SetCategory(ScenarioType type, string title)
    {
        // Campaign and Character show a sprite, and Campaign forces its x scale to 220. Chronicle,
        // Event, Collaboration and Free show a text title instead, using "クエスト" when the title is
        // empty. Every other type hides the category.
        switch (type)
        {
            case PanelScenario.ScenarioType.Campaign:
                _nullLeftCategory.SetActive(true);
                _titleTxt.cachedGameObject.SetActive(false);
                _categoryType.cachedGameObject.SetActive(true);
                _categoryType.spriteName = "main_gui_sel_logo_03a";
                Vector3 scale = _categoryType.cachedTransform.localScale;
                scale.x = 220.0f;
                _categoryType.cachedTransform.localScale = scale;
                break;
            case PanelScenario.ScenarioType.Character:
                _nullLeftCategory.SetActive(true);
                _titleTxt.cachedGameObject.SetActive(false);
                _categoryType.cachedGameObject.SetActive(true);
                _categoryType.spriteName = "main_gui_sel_logo_04a";
                _categoryType.MakePixelPerfect();
                break;
            case PanelScenario.ScenarioType.Chronicle:
            case PanelScenario.ScenarioType.Event:
			case PanelScenario.ScenarioType.Collaboration:
			case PanelScenario.ScenarioType.Free:
                _nullLeftCategory.SetActive(true);
                _categoryType.cachedGameObject.SetActive(false);
                _titleTxt.cachedGameObject.SetActive(true);
                if (title.Length > 0)
    			{
                    _titleTxt.text = title;
                }
                else
                {
    				_titleTxt.text = "クエスト";
                }
                break;
            default:
                _nullLeftCategory.SetActive(false);
                break;
	    }
		// Read after the switch so that it reflects the branch that was taken.
		_showCategory=_nullLeftCategory.activeSelf;
	}

    /// <summary>左上のカテゴリ表示を隠す</summary>
    public void HideCategory()
    {
        // Leaves _showCategory unchanged, so a later HideLeftPages(false) can show the category
        // again.
        _nullLeftCategory.SetActive(false);
    }
    /// <summary>ページをめくってシナリオを切り替える</summary>
    public void ChangeScenario(PanelScenario.ScenarioType type)
    {
        // The flip parameters depend on the current panel, so they are read before _type is
        // overwritten.
        float addposY = 0;
        float addSpeed = 0;
        PanelPageEffect.PageSide lastSide = PanelPageEffect.PageSide.LeftSide;
        PanelBook.BookPageType curPageType = _panelBook.GetCurrentPageType();
        // From a quest list, the right side flips and the fade-in gets an extra y offset of 0.3.
        // From any other menu, the left side flips and the fade gets an extra speed of 0.3
        // instead.
        if ( _scenarioPanels[(int)_type].GetMenuType() ==  PanelScenarioBase.MenuType.SelectQuest )
        {
            lastSide = PanelPageEffect.PageSide.RightSide;
            addposY = 0.3f;

        }
        else
        {
            addSpeed = 0.3f;
        }
        _panelBook.FlipPage(lastSide, curPageType, 0.2f);
        
        // Keeps the old type so the FlipPage step can dismiss its panel once the flip finishes.
        _lastType = _type;
        _type=type;

        _panelBook.StartPageFadeIn(0.2f, addposY, addSpeed );
        // Stays disabled until the PageFadeOut step finishes.
        _seqOption.EnableBackButton(false);
        _effectState = EffectState.FlipPage ;
    }

    /// <summary>NEW!ドラマ開始</summary>
    public void PlayNewComerDrama(int questID)
    {
        PlayDrama(questID,true);
    }
    /// <summary>クエストドラマ開始</summary>
    public void PlayQuestDrama(int questID)
    {
        PlayDrama(questID,false);
    }


    /// <summary>ドラマ開始</summary>
    private void PlayDrama(int questID,bool isNewComer)
    {
        // Hiding the current UI and loading the viewer happen inside the FadeWait transition
        // callback. _effectState becomes PlayingDrama only when that callback runs.
        _seqOption.EnableBackButton(false);
        SoundManager.GetBgmPlayer().FadeOut(0.3f);
        SequenceManager.StartTransition(TransitionType.FadeWait, () =>
        {
            if (_type == ScenarioType.Character && _panelCharaInfo!=null )
            {
                _panelCharaInfo.Hide(true);
                _seqOption.SetSideCover(false);
            }
            else
            {
                _nullScenariosPanels.SetActive(false);
            }
            _seqOption.HideBackButton(true);
            
            if (_dramaPanel == null)
            {
                // The viewer is created inactive. The PlayQuestDrama call below is what follows
                // creation.
                GameObject dialogViewer = NGUITools.AddChild(_nullEventPlayer, Resources.Load("2D/Prefab/Scenario/PanelDramaViewer") as GameObject) ;
                _dramaPanel = dialogViewer.GetComponent<PanelDrama>();
                _dramaPanel.gameObject.SetActive(false);
            }
            _dramaPanel.PlayQuestDrama(questID, isNewComer);
            _effectState = EffectState.PlayingDrama;
        });
    }
    /// <summary>ドラマ開始</summary>
    public void PlayEventDrama(int eventID,int mode)
    {
        // Same flow as PlayDrama, but it starts an event drama from an event ID and a mode.
        _seqOption.EnableBackButton(false);
        SoundManager.GetBgmPlayer().FadeOut(0.3f);
        SequenceManager.StartTransition(TransitionType.FadeWait, () =>
        {
            if (_type == ScenarioType.Character && _panelCharaInfo != null)
            {
                _panelCharaInfo.Hide(true);
                _seqOption.SetSideCover(false);
            }
            else
            {
                _nullScenariosPanels.SetActive(false);
            }
            _seqOption.HideBackButton(true);

            if (_dramaPanel == null)
            {
                GameObject dialogViewer = NGUITools.AddChild(_nullEventPlayer, Resources.Load("2D/Prefab/Scenario/PanelDramaViewer")  as GameObject) ;
                _dramaPanel = dialogViewer.GetComponent<PanelDrama>();
                _dramaPanel.gameObject.SetActive(false);
            }
            _dramaPanel.PlayEventDrama(eventID,mode);
            _effectState = EffectState.PlayingDrama;
        });
    }
    /// <summary>キャラクター情報表示</summary>
    public void SetCharaInfo(CardInfo info)
    {
        // On first use, loads the character info prefab and takes CharaInfo from its
        // "Null_CharaInfo" child. It is initialized with the camera and 3D root stored by
        // InitScenario.
        if (_panelCharaInfo == null)
        {
            GameObject obj = NGUITools.AddChild(_nullCharaInfoPanel, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
            Transform t = obj.transform.FindChild("Null_CharaInfo");
            _panelCharaInfo = t.GetComponent<CharaInfo>();
            _panelCharaInfo.Initialize(_uiCamera, this.gameObject, CharaInfo.SideMenuType.Scenario, _root3D);
        }

        _seqOption.EnableBackButton(false);
        // The scenario panels are swapped for the character panel inside the fade. The back button
        // is disabled before the fade, then hidden inside it.
        SequenceManager.StartTransition(TransitionType.Fade, () =>
        {
            _nullScenariosPanels.SetActive(false);
            _panelCharaInfo.Show(info);
            _seqOption.SetSideCover(true);
            _seqOption.HideBackButton(true);
        });
    }
    /// <summary>演出が再生中か？</summary>
    public bool IsEffectPlaying()
    {
        // True for every state except Done and Max, which includes a drama that is still playing.
        return ( (_effectState != EffectState.Done) && (_effectState!=EffectState.Max) );
    }


    //--------------------------------------------------------
    //  内部処理
    //--------------------------------------------------------
    /// <summary>画面の遷移時など、メニュー表示前に必要な初期化、モードの初期設定</summary>
    void SetScenarioPanel()
    {
        // Brings in the panel for _type, instantiating and initializing it if its slot is empty.
        // Every other loaded panel is dismissed, and that resets it again even if it was already
        // hidden.
        for (int i = 0; i < _scenarioPanels.Length; i++)
        {
            if ( i == (int)_type)
            {
                if (_scenarioPanels[(int)_type] == null)
                {
                    // The root is activated before the new child is added under it.
                    _nullScenariosPanels.SetActive(true);
                    string name = "2D/Prefab/Scenario/" + _prefabName[(int)_type];
                    GameObject go = NGUITools.AddChild(_nullScenariosPanels, Resources.Load(name) as GameObject);
                    _scenarioPanels[(int)_type] = go.GetComponent<PanelScenarioBase>();
                    _scenarioPanels[(int)_type].Initialize(this);
                }
                _scenarioPanels[(int)_type].BringIn();
            }
            else                
            {
                if (_scenarioPanels[i] != null)
                {
                    _scenarioPanels[i].Dismiss();
                }
            }
        }
    }
    /// <summary>オールクリア エフェクト</summary>
    void SetCompleteEffect()
    {
        // A new Scenario_Comp instance is added under the clear-effect root on each call, then
        // played. It also starts the 1.0 second hold that Effect_Complete counts down.
        _compEffect = NGUITools.AddChild(_nullClearEffect, Resources.Load("2D/Prefab/Scenario/Scenario_Comp")  as GameObject);
        _compEffectAnim = _compEffect.gameObject.GetComponent<Animation>();
        _compEffectAnim.Play();
        _counter = 1.0f;
    }
    /// <summary>ページ種別の設定</summary>
    public void SetPageType(bool clear)
    {
        // true selects the White page type and false selects Dark. The clear sequence uses true
        // once every item is done.
        if (clear)
        {
            _panelBook.SetPageType(PanelBook.BookPageType.White);
        }
        else
        {
            _panelBook.SetPageType(PanelBook.BookPageType.Dark);
        }

    }

    /// <summary>メニュー取得</summary>
    public PanelScenarioBase.MenuType GetMenuType()
    {
        return _scenarioPanels[(int)_type].GetMenuType();
    }

    /// <summary>パネルのリセット</summary>
    public void ResetPanels()
    {
        // Calls ResetPanel on every panel that has been loaded, whether or not it is visible.
        for (int i = 0; i < _scenarioPanels.Length; i++)
        {
            if (_scenarioPanels[i] != null)
            {
                _scenarioPanels[i].ResetPanel();
            }
        }

    }

    /// <summary>Salon Back ボタンから呼ばれる</summary>
    public void Back()
    {
        // Passes the call to the current panel. The panel's bool result is dropped here.
        _scenarioPanels[(int)_type].Back();
    }

    private void OnClickExit()
    {
        // Restores the scenario panels and the back button, and removes the side cover.
        _nullScenariosPanels.SetActive(true);
        _seqOption.SetSideCover(false);
        _seqOption.HideBackButton(false);
        _seqOption.EnableBackButton(true);
    }
    private void OnClickMap()
    {
        ExitSequence();
    }

    //--------------------------------------------------------
    //  UI
    //--------------------------------------------------------
    public void OnClickGo()
    {
        ExitSequence();
    }
    
    /// <summary>
    /// Resets every panel before leaving, so each one starts fresh the next time it is shown.
    /// </summary>
    void ExitSequence()
    {
        ResetPanels();
        SequenceManager.ChangeSequence("Map");
    }
}
