/*
 * Shows a character's level-up result and steps through up to three pages on taps: the stat and
 * level page, a supporter ability unlock, and a newly opened quest, followed by a one-time
 * tutorial description. SetLevelUpInfo fills the labels and decides which later pages apply, and
 * each page's handler chains on to the next one itself. Taps are ignored until _touchTime counts
 * down in Update, and every page resets that timer. A jingle plays while the BGM is faded out, and
 * the BGM fades back in when _jingleTime runs out or on Finish. The caller polls IsDone to see
 * when the Finish state is reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelLvUpChara : MonoBehaviour
{
	/// <summary>
	/// Pages run in this order: LevelUp, then SupAbiOpen, then NewQuest, each optional after the
	/// first. Taps are handled only in the first three states; Info waits for the tutorial's close
	/// callback.
	/// </summary>
	private enum eState {
		LevelUp = 0,
		SupAbiOpen,
		NewQuest,
		Info,
		Finish,
	}
	private eState _state;
	private CharaResultInfo _info;
	
	/// <summary>
	/// Seconds until the BGM fades back in. While it is still positive, Finish triggers the fade-in
	/// early.
	/// </summary>
	private float _jingleTime;
	/// <summary>
	/// Tap lockout in seconds. Once it reaches zero, taps are accepted and the touch prompt may
	/// appear.
	/// </summary>
	private float _touchTime;
	private float _touchTimeMax = 1.0f;
	/// <summary>
	/// HideInfoPanel clears this so the touch prompt is not shown over a hidden panel.
	/// </summary>
	private bool _showTouchIcon;
	private bool _isNewQuest;

	/// <summary>
	/// Set in SetLevelUpInfo when this result crosses the supporter's required level.
	/// </summary>
	private bool _isSupAbiOpened;
	
	public UITexture _charaTex;
	public UILabel[] _textLevelPre;
	public UILabel[] _textLevelPost;
	public UILabel _textNewQuest;
	
	public GameObject _nullLvUpLogo;
	public GameObject _nullLimit;
	public GameObject _nullBelt;
	public GameObject _nullInfoLvUp; 
	public GameObject _nullInfoNewQuest;
	
	public GameObject _nullEffectPos;

	public GameObject[] _nullBonus;
	public GameObject _nullSupporterEffect;
	private PanelSupAbiEffect _supAbiEffect = null;

	/// <summary>
	/// Static, so it is shared by every panel. It holds the IDs of characters whose new-quest page
	/// has already been queued, so each character's page is queued once. Nothing in this class
	/// clears it.
	/// </summary>
	public static List<int> _newQuestCharaList = new List<int>();
	
	void Awake()
	{
		_state = eState.LevelUp;
		_touchTime = _touchTimeMax;
		_showTouchIcon = true;
		_isSupAbiOpened = false;
		_supAbiEffect = null;
	}
	
	void OnEnable()
	{
        // Subscribing on enable and unsubscribing on disable keeps taps from reaching an inactive
        // panel. Removal works because delegates compare equal by target and method.
        FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler( PanelLevelUp_OnFingerTap );
	}
	
	void OnDisable()
	{
        FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler( PanelLevelUp_OnFingerTap );
	}
	
	// Use this for initialization
	void Start () 
	{
		// Stopping before playing restarts the jingle from its beginning if it is already playing.
		SoundManager.GetSePlayer().Stop( "JINGLE_LEVEL_UP" );
		SoundManager.GetSePlayer().PlaySE( "JINGLE_LEVEL_UP" );
		_jingleTime = 1.5f;
		
		SoundManager.GetBgmPlayer().FadeOut( 0.3f, 0.25f );
	}
	
	// Update is called once per frame
	void Update () 
	{		
		if ( _jingleTime > 0.0f )
		{
			_jingleTime -= Time.deltaTime;
			if ( _jingleTime <= 0.0f )
			{				
				SoundManager.GetBgmPlayer().FadeIn( 0.5f );
			}
		}
		
		if ( _touchTime > 0.0f )
		{
			_touchTime -= Time.deltaTime;
			// Once _touchTime drops to zero the outer check stops further decrements, so the
			// prompt is requested only on the crossing frame.
			if ( _showTouchIcon && _touchTime <= 0.0f )
			{			
				SequenceManager.ShowTouchPlease( true );
			}
		}
	}
	
	private void PanelLevelUp_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// Taps during the lockout are dropped, not queued.
		if ( _touchTime > 0.0f )
		{
			return;
		}
		
		switch ( _state )
		{
		case eState.LevelUp:
			// The supporter page takes priority over the new-quest page; SetSupAbiOpenEffect moves
			// on to the quest page itself.
			if ( _isSupAbiOpened )
			{
				SetSupAbiOpenEffect();
			}
			else if ( _isNewQuest )
			{
				SetNewQuestEffect();
			}
			else
			{
				Finish();
				_state = eState.Finish;			
			}
			break;
			
		case eState.SupAbiOpen:
			// The first tap while the effect is still entering only skips its in-animation and
			// keeps the state. A later tap advances.
			if ( !_supAbiEffect.IsEffecIn() )
			{
				_supAbiEffect.SkipInAnim();
				break;
			}
			if ( _isNewQuest )
			{
				SetNewQuestEffect();
			}
			else
			{
				Finish();
				_state = eState.Finish;			
			}
			break;
			
		case eState.NewQuest:
			// On the first time, the tutorial description is shown and the state waits in Info
			// until its callback calls Finish.
			if ( !DataManager.user.player.CheckClientFlag( AppCoreConst.USER_FLAGS.READ_LVUP_QUEST ) )
			{
				SetFirstLevelUpQuestInfo();
				_state = eState.Info;
			}
			else
			{
				Finish();
				_state = eState.Finish;			
			}
			break;
		}
	}
	
	/// <summary>
	/// Resets the lockout, hides the stat and supporter views, and fills the quest text with the
	/// area name in blue and the place name in red. It also replays the logo animation and restarts
	/// the jingle. It needs _info.newOpenedQuest to be non-null, which SetLevelUpInfo checks before
	/// setting _isNewQuest.
	/// </summary>
	private void SetNewQuestEffect()
	{
		_state = eState.NewQuest;
		_touchTime = _touchTimeMax;
		SequenceManager.ShowTouchPlease( false );
		
		_nullInfoLvUp.SetActive( false );
		_nullLimit.SetActive( false );
		_nullSupporterEffect.SetActive( false );
		
		_nullLvUpLogo.SetActive( true );		
		_nullInfoNewQuest.SetActive( true );
		
		QuestDigest quest = _info.newOpenedQuest;
		int areaID = quest.area_id;
		int placeID = quest.place_id;
		
		// areaNameの取得
		daAreaInfo areaInfo = DataManager.map.getAreaInfo( areaID );
		daPlaceInfo placeInfo = areaInfo.getPlace( placeID );
		
		// 文字表示
		string text = "";
		text += "仲間との絆が深まったことで\n";
		// "[-]" closes the colour opened by the NGUIFontColorTag prefix.
		text += NGUIFontColorTag.blue + "「" + areaInfo.name + "」[-]の\n";
		text += NGUIFontColorTag.red + "「" + placeInfo.name + "」[-]にて\n";
		text += "新たなクエストが発生しました！";
		
		_textNewQuest.text = text;
		
		_nullLvUpLogo.GetComponent<Animation>().Play( "Result_Logo_Bonds" );
		SoundManager.GetSePlayer().Stop( "JINGLE_LEVEL_UP" );
		SoundManager.GetSePlayer().PlaySE( "JINGLE_LEVEL_UP" );
		_jingleTime = 1.5f;
		
	}

	/// <summary>
	/// Instantiates the supporter effect prefab on first use and reuses it after that. If the
	/// character or its sup1 ability lookup returns null, the page is skipped at once and control
	/// falls through to the quest page or to Finish, so the state never waits in SupAbiOpen without
	/// an effect.
	/// </summary>
	public void SetSupAbiOpenEffect()
	{
		_state = eState.SupAbiOpen;
		_touchTime = _touchTimeMax;
		SequenceManager.ShowTouchPlease( false );
		
		_nullLvUpLogo.SetActive( false );		
		_nullInfoLvUp.SetActive( false );
		_nullLimit.SetActive( false );
		_nullInfoNewQuest.SetActive( false );
		_nullSupporterEffect.SetActive( true );
		
		bool open = false;
		if ( _supAbiEffect == null )
		{
			GameObject prefab = Resources.Load( "2D/Prefab/Common/Panel_SupporterActive" ) as GameObject;
			GameObject go = NGUITools.AddChild( _nullSupporterEffect, prefab );
			_supAbiEffect = go.GetComponent<PanelSupAbiEffect>();
		}
		charaParameter chara = DataManager.chara.get( _info.charaID );
		if ( chara != null )
		{
			supAbilityParameter sup = DataManager.superterAbility.get( chara.sup1 );
			if ( sup != null )
			{
				_supAbiEffect.InitSupAbiEffect( sup );
				_supAbiEffect.SetEffectIn();
				open = true;
				
				SoundManager.GetSePlayer().Stop( "JINGLE_LEVEL_UP" );
				SoundManager.GetSePlayer().PlaySE( "JINGLE_LEVEL_UP" );
				_jingleTime = 1.5f;
			}
		}
		if ( !open )
		{
			_nullSupporterEffect.SetActive( false );
			if ( _isNewQuest )
			{
				SetNewQuestEffect();
			}
			else
			{
				Finish();
				_state = eState.Finish;			
			}
		}
	}
	
	/// <summary>
	/// Does not change _state; every caller sets eState.Finish right after calling it.
	/// </summary>
	private void Finish()
	{	
		if ( _jingleTime > 0.0f )
		{
			SoundManager.GetBgmPlayer().FadeIn( 0.5f );
		}
		if ( _showTouchIcon )
		{
			SequenceManager.ShowTouchPlease( false );		
		}
	}
	
	private void SetFirstLevelUpQuestInfo()
	{
		FirstDesc.ShowFirstDesc
		(
			() => 
			{
				// Unity's overloaded == reports a destroyed component as null, so this guards
				// against the panel being destroyed before the description closes.
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if ( this == null ) { return; }
				
				Finish();
				_state = eState.Finish;
			}, 
			eFirstDescID.LVUP_QUEST,
			transform.parent.gameObject
		, false);
	}
	
	public bool IsDone()
	{
		return _state == eState.Finish;
	}
	
	/// <summary>
	/// Fills the stat labels, chooses the header effect, and sets _isNewQuest and _isSupAbiOpened,
	/// which decide the pages that follow. The state is reset to LevelUp at the end, so a reused
	/// panel starts over.
	/// </summary>
	public void SetLevelUpInfo( CharaResultInfo info )
	{
		_info = info;
		
		// テクスチャセット
		_charaTex.mainTexture = _info.charaTex;
		
		CardInfo card = DataManager.user.player.GetCardInfoByIndex( info.cardIdx );
		charaParameter chara = ( card != null )? DataManager.chara.get( card.ID ): null;
		
		// 限界突破不要かどうか
		bool limitBreakNotRequired = ( card != null && chara != null && card.limit_break >= chara.limit_break )? true: false;
		
		// レベル
		if ( _info.now.lv == _info.now.maxlv && limitBreakNotRequired )
		{
			_textLevelPre[0].text = NGUIFontColorTag.red + "MAX" + "[-]";
		}
		else
		{
			// Changed values are wrapped in a green hex colour tag. For example, 10/40 going to
			// 12/40 gives "[14F05A]12[-] / 40".
			string valText = ( _info.now.lv == _info.prev.lv )? _info.now.lv.ToString(): "[14F05A]" + _info.now.lv.ToString() + "[-]";
			valText += " / ";
			valText += ( _info.now.maxlv == _info.prev.maxlv )? _info.now.maxlv.ToString(): "[14F05A]" + _info.now.maxlv.ToString() + "[-]";
			_textLevelPre[0].text = valText;	
		}
		// HP
		_textLevelPre[1].text = ( _info.now.hp == _info.prev.hp )? string.Empty: "[14F05A]";
		_textLevelPre[1].text += _info.now.hp.ToString();
		// For example, HP going from 500 to 540 gives "(+40)".
		_textLevelPost[1].text = ( _info.now.hp == _info.prev.hp )? "(+0)": "(+" + (_info.now.hp - _info.prev.hp).ToString() + ")";
		// ATK
		_textLevelPre[2].text = ( _info.now.atk == _info.prev.atk )? string.Empty: "[14F05A]";
		_textLevelPre[2].text += _info.now.atk.ToString();
		_textLevelPost[2].text = ( _info.now.atk == _info.prev.atk )? "(+0)": "(+" + (_info.now.atk - _info.prev.atk).ToString() + ")";
		
		// A bonus marker shows only when the max level rose and that stat also rose.
		_nullBonus[0].SetActive( _info.now.maxlv > _info.prev.maxlv && _info.now.hp > _info.prev.hp );
		_nullBonus[1].SetActive( _info.now.maxlv > _info.prev.maxlv && _info.now.atk > _info.prev.atk );
		
		_nullInfoLvUp.SetActive( true );
		_nullInfoNewQuest.SetActive( false );
		_nullSupporterEffect.SetActive( false );
		// The static list makes the quest page appear once per charaID, even across several
		// panels.
		if ( _info.newOpenedQuest != null && !_newQuestCharaList.Contains( _info.charaID ) )
		{
			_isNewQuest = true;
			_newQuestCharaList.Add( _info.charaID );
		}
		else
		{
			_isNewQuest = false;
		}
		
		// There are three cases: the level changed, only the max level changed (limit-break logo),
		// or nothing changed (no logo or belt).
		if ( _info.prev.lv != _info.now.lv )
		{
			// レベルアップ演出
			NGUITools.AddChild( _nullEffectPos, Resources.Load( "2D/Prefab/Common/Panel_LvUpEffect" ) as GameObject );			
			
			_nullLvUpLogo.SetActive( true );
			_nullLvUpLogo.GetComponent<Animation>().Play( "Result_LogoLvUpCha00" );
			
			_nullBelt.SetActive( true );
			_nullLimit.SetActive ( _info.prev.maxlv != _info.now.maxlv );
			
			// サポート解放判定
			if ( PartyManager.IsSupporterSkillOpen( false ) && _info.prev.lv < PartyManager._supporterReqLv && _info.now.lv >= PartyManager._supporterReqLv )
			{
				_isSupAbiOpened = true;
			}
		}
		else if ( _info.prev.maxlv != _info.now.maxlv )
		{
			// レベル上限開放演出
			NGUITools.AddChild( _nullEffectPos, Resources.Load( "2D/Prefab/Common/Panel_LvUpEffect" ) as GameObject );			

			_nullLvUpLogo.SetActive( true );
			_nullLvUpLogo.GetComponent<Animation>().Play( "Result_Logo_Genkaitoppa" );
			
			_nullBelt.SetActive( true );
			_nullLimit.SetActive( false );
		}
		else
		{
			_nullLvUpLogo.SetActive( false );
			_nullBelt.SetActive( false );
			_nullLimit.SetActive( false );
		}
		
		_state = eState.LevelUp;
		_touchTime = _touchTimeMax;
		_showTouchIcon = true;
		SequenceManager.ShowTouchPlease( false );
	}
	
	/// <summary>
	/// Hides every info view but keeps the belt, and stops the touch prompt from appearing later.
	/// </summary>
	public void HideInfoPanel()
	{
		_nullLvUpLogo.SetActive( false );
		_nullInfoLvUp.SetActive( false );
		_nullLimit.SetActive( false );
		_nullInfoNewQuest.SetActive( false );
		_nullSupporterEffect.SetActive( false );
		_nullBelt.SetActive( true );
		_showTouchIcon = false;
	}
	
	/// <summary>
	/// Textures are compared by name. A match only re-enables the widget; otherwise the widget is
	/// disabled, the texture is swapped, and the widget is re-enabled.
	/// </summary>
	public void SetCharaTex( Texture2D tex )
	{
		if ( _charaTex.mainTexture != null && _charaTex.mainTexture.name == tex.name )
		{
			_charaTex.enabled = true;
		}
		else
		{
			_charaTex.enabled = false;
			_charaTex.mainTexture = tex;
			_charaTex.enabled = true;
		}
	}
}
