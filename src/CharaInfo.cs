/*
 * Drives a card detail screen for a character or material card: it shows the card art, a rotatable
 * 3D model, stats, limit-break gauges, special skills, abilities, the next quest and the profile,
 * and passes exit, map, compose and drama choices to a parent object through SendMessage. A caller
 * runs Initialize first, with the 2D camera, the parent and a menu type, then one of the Show
 * overloads. ShowCharaInfo resets per-card state, picks InitCharaInfo or InitReinforceInfo by card
 * type, and starts coroutines that poll AssetBundleManager until the card texture and model
 * arrive. Update and the FingerGestures handlers share the rotation, stun and special-motion
 * fields. Weapon and lock choices stay in _cardInfo and the lock flags until an exit button runs
 * SaveWeaponChange, then ChangeWeaponAndLock and ChangeWeaponLock, which send them to the server
 * before the parent is told.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Globalization;

/// <summary>
/// MonoBehaviour wired from the Inspector. Most public fields are scene references; _modelView,
/// _nullChara3d and _nullCharaModel are replaced in Initialize when a 3D root is supplied.
/// </summary>
public class CharaInfo : MonoBehaviour {
	/// <summary>
	/// Viewport that draws the 3D model inside the 2D layout. It is hidden while the card is
	/// zoomed, and TweenFinishCardZoom shows it again.
	/// </summary>
	public UIViewport _modelView;
	public GameObject _panelInfo;
	public GameObject _nullCharaCard;
	/// <summary>
	/// Card overlay hidden while the card back is shown, and turned on again once the real or
	/// hi-res texture is in place.
	/// </summary>
	public GameObject _nullCardPara;
	public UITexture _cardTex;
	public UILabel _labelAtk;
	public UILabel _labelHP;
	public GameObject _nullChara3d;
	public GameObject _nullCharaData;
	/// <summary>
	/// A drag rotates the model only when UICamera's last hit is this collider.
	/// </summary>
	public BoxCollider _colliderCharaIcon;
	/// <summary>
	/// Card collider. PlayTweens switches its center and size between the normal and zoomed boxes,
	/// and it stays disabled while the card texture loads.
	/// </summary>
	public BoxCollider _colliderCharaCard;
	/// <summary>
	/// Parent node of the character model; Update rotates it around the up axis to spin the model.
	/// </summary>
	public Transform _nullCharaModel;
	public GameObject _nullDramaSelect;
	public GameObject _nullCharaParam;
	public GameObject _nullSpCharaInfo;
	public UILabel _txtLv;
	public UILabel _txtCost;
	public UILabel _txtHome;
	/// <summary>
	/// Template row cloned once per four limit breaks in InitCharaInfo; the template itself is
	/// hidden after cloning.
	/// </summary>
	public Transform _nullLimitBreak;          // 限界突破数ゲージ:NULL
	public Transform _curLimitBreak;           // 限界突破数ゲージ:現在値
	public Transform _maxLimitBreak;           // 限界突破数ゲージ:最大値
	public EquipWeaponInfoController _equipWeaponInfoCtr;
	public SupporterInfoController _supporterCtr;
	public SupporterDetailController _supporterDetailCtr;
	public UILabel _txtProfile;
	public UILabel _txtPrivate;
	public UILabel _txtIllust;
	public UILabel _txtCV;
	public UILabel _questName;
	public UILabel _questInfo;
	public GameObject _nullCharaIcon;
	/// <summary>
	/// Icons for other characters named in the next-quest conditions. At most two are filled, so
	/// any slots past the second stay disabled.
	/// </summary>
	public UITexture[] _questCharaIcon;
	public UIButton _goQuestBtn;
	public UIDraggablePanel _dragPanel;
	public UITable _infoTable;
	/// <summary>
	/// Indexed by DetailType: one root per scroll-list section, turned on or off for each card.
	/// </summary>
	public Transform[] _nullDetail;       // 各種情報:NULL
	/// <summary>
	/// Indexed by DetailType. The y of localScale serves as the section's height, and the code
	/// rewrites it to fit the text.
	/// </summary>
	public Transform[]  _detailBase;      // 各種情報:サイズ违えよう
	public GameObject _nullCommonInfo;    // 強化素材共通情報
	public GameObject _nullWeaponEvoInfo; // 武器進化情報
	public Transform _weaponEvoInfoBase;  // 武器進化情報リサイズ用
	public UITable _tableCommonInfo;      // 強化素材共通情報テーブル
	public UILabel _txtCommonInfo;        // 強化素材共通情報
	public UILabel _txtExpiration;        // キャラ限界突破専用情報
	public UILabel _txtWeaponEvoInfo;     // 武器進化解説
	public UILabel _txtWeaponEvoPrivateInfo;     // 武器進化詳細
	public UILabel _txtWeaponEvoMaterialInfo;     // 武器進化素材
	/// <summary>
	/// Parallel to _nullAbilityItem: one icon and one item root per ability slot.
	/// </summary>
	public UISprite[] _abilityIcon;
	public GameObject[] _nullAbilityItem;
	public UISprite _weaponAbilityIcon;
	/// <summary>
	/// Every label gets the weapon ability name and font scale; only element 0 gets the equipped or
	/// disabled color.
	/// </summary>
	public UILabel[] _weaponAbilityName;
	public WeaponInfo _weaponInfo;
	/// <summary>
	/// Ability detail window opened by SelectAbility.
	/// </summary>
	public CharaInfoSub _subWindow;
	/// <summary>
	/// Indexed by ButtonType; element 0 is the drama button that Awake caches as _btnPlayDrama.
	/// </summary>
	public GameObject[] _menuButtons;
	public UISprite _backBtnSprite;
	public UISprite _mapBtnSprite;
	public UISprite _lockIcon;
	public UILabel _lockTxt;
	public UISprite _weaponLockButtonIcon;
	public UILabel _weaponLockTxt;
	public UISprite _weaponLockIcon;
	/// <summary>
	/// Hologram overlay, used only for rarity 3 and above on devices with a gyroscope.
	/// </summary>
	public UITexture _hologram;
	public GameObject _nullEventAbility;
	public GameObject _nullBlackSmith;
	//スキルUI
	public GameObject[]		_nullSkillTab;			// スキルリストNULL
	/// <summary>
	/// Skill tab arrays are parallel, with one element per skill tab; SetSkillInfo raises the
	/// selected tab through the depth values.
	/// </summary>
	public UISprite[]			_spriteSkillTabBase;		// スキルタブ枠Sprite
	public UILabel[]			_labelSkillTabTitle;			// スキルタブタイトルLabel
	public UILabel[]			_labelSkillTabNum;			// スキルタブ番号Label（数字部分だけ文字が違うので）
	public GameObject[]		_nullSkillWindow;			// 展開スキルNULL
	public Transform[]		_transSkillBase;			// 展開スキル枠Sprite
	public UILabel[]			_txtSpSkill;					// SPスキル名Label
	public UILabel[]			_txtManaNum;					// SP最大ゲージ値Label
	public UILabel[]			_txtSpSkillInfo;				// SPスキル説明Label
	public UISprite[]			_manaIcon;					// SPマトリクスアイコンSprite
	//アビリティUI
	public UISprite[]			_abilityTabBases;			// アビリティタブ枠Sprite
	public UILabel[]			_abilityTabTitles;			// アビリティタブ名Label
	public GameObject[]		_abilityWindows;			// アビリティリストNULL
	//特殊:絆アビリティUI
	public GameObject			_kizunaAbility;						// 絆アビリティ表示
	public GameObject			_kizunaBase;						// 絆アビリティ表示エリア
	public UISprite			_kizunaIcon;						// 絆アビリティアイコン
	public UILabel			_kizunaName;						// 絆アビリティ名
	public UILabel			_kizunaDetail;						// 絆アビリティ説明
	/// <summary>
	/// Blur laid over the bond ability while the card's level is too low for it.
	/// </summary>
	public GameObject			_kizunaFilter;						// 絆アビリティ説明ぼかし

	public Transform _nullCharaTopLeft;
	public Transform _nullCharaBottomRight;

	public GameObject _nullCommonDialog;

	#region 定数定義
	/// <summary>
	/// Text color for abilities that are not equipped.
	/// </summary>
	private readonly UnityEngine.Color _disableColTxt = new UnityEngine.Color(0.588f, 0.588f, 0.588f, 1.0f);
	private readonly UnityEngine.Color _disableColIcon = new UnityEngine.Color(0.22f, 0.24f, 0.314f, 1.0f);
	/// <summary>
	/// Lock label colors, shared by the card lock and the weapon lock buttons.
	/// </summary>
	private readonly UnityEngine.Color _lockTxtOff = new UnityEngine.Color(0.61f, 0.61f, 0.61f, 1.0f);
	private readonly UnityEngine.Color _lockTxtOn = new UnityEngine.Color(0.75f, 0.0f, 0.0f, 1.0f);
	/// <summary>
	/// Card collider box in the normal layout. When zoomed, PlayTweens uses a zero center and the
	/// full 960x640 size instead.
	/// </summary>
	private readonly UnityEngine.Vector3 _cardColliderCenter = new UnityEngine.Vector3(-265f, 0f, 0f);
	private readonly UnityEngine.Vector3 _cardColliderSize = new UnityEngine.Vector3(416f, 640f, 0f);
	private readonly UnityEngine.Vector3 _cardColliderSizeFull = new UnityEngine.Vector3(960f, 640f, 0f);
	#endregion //定数定義

	#region 定数宣言
	/// <summary>
	/// Skill names longer than 10 characters scale x down in proportion: 15 characters give
	/// 36*10/15 = 24.
	/// </summary>
	private readonly int _maxSpSkillTxtNum = 10;								//SPスキル名表示最大文字数
	private readonly float _defSpSkillFontSize = 36f;							//SPスキル名Defフォントサイズ

	/// <summary>
	/// Ability names whose longest line exceeds 5 characters lose 3 scale units per extra
	/// character; 8 characters give 28 - 9 = 19.
	/// </summary>
	private readonly int _maxAbilityTxtNum = 5;								//アビリティ名表示最大文字数
	private readonly float _defAbilityFontSize = 28f;							//アビリティ名Defフォントサイズ

	/// <summary>
	/// Illustrator and CV lines longer than 14 characters scale to 30*14/length; 21 characters give
	/// 20.
	/// </summary>
	private readonly int _maxExInfoTxtNum = 14;								//追加情報(イラストレータ)表示最大文字数
	private readonly float _defExInfoFontSize = 30f;							//追加情報(イラストレータ)Defフォントサイズ

	/// <summary>
	/// Widest printed home name allowed; InitCharaInfo narrows the x scale to fit within it.
	/// </summary>
	private readonly float _maxHomeNameWidth = 102f;							//所属の表示最大文字幅
	#endregion //定数宣言

	#region ソース中で使用する列挙型定義
	/// <summary>
	/// Indexed by the ELEMENT_TYPE that Constants.GetJobMana returns for the character's job, so
	/// the order must follow that enum.
	/// </summary>
	private static readonly string[] _manaIconName = new string[]{//SPスキル: マト゜リクスアイコンリスト
		"btl_gui_jem_blue_02",
		"btl_gui_jem_green_02",
		"btl_gui_jem_purple_02",
		"btl_gui_jem_red_02",
		"btl_gui_jem_yellow_02"
	};

	/// <summary>
	/// Indexed by weapon rank; ranks 0 and 1 both show the C icon.
	/// </summary>
	public static readonly string[] _weaponRankIconName = new string[]{//武器ランク: アイコン名リスト
		"main_gui_GradeIcon_C_01",
		"main_gui_GradeIcon_C_01", // cではない
		"main_gui_GradeIcon_B_01",
		"main_gui_GradeIcon_A_01",
		"main_gui_GradeIcon_S_01"
	};

	/// <summary>
	/// Indexed by rank. CreateWeaponEvoCardProfile reads it for the target weapon's rank and for
	/// the evolution's rank limit.
	/// </summary>
	public static readonly string[] _weaponRankName = new string[]{//武器ランク: 名前リスト
		"C",
		"C", // ほんとはこんなのない
		"B",
		"A",
		"S"
	};

	/// <summary>
	/// NGUI color tags, one per rank from 0 to 4.
	/// </summary>
	public static readonly string[] _rankColor = new string[]{//武器ランク色リスト
		"[000000]",	// "ZERO"
		"[0000FF]",	// "C"
		"[00FF00]",	// "B"
		"[FF0000]",	// "A"
		"[FFFF00]"	// "S"
	};


	/// <summary>
	/// Indexed by (int) weapon type in CreateWeaponEvoCardProfile, so the order must follow that
	/// enum.
	/// </summary>
	public static readonly string[] _weaponTypeName = new string[]{//武器タイプ名リスト
		"斬",	// 斬撃
		"打",	// 打撃
		"突",	// 突撃
		"弓",	// 射撃
		"魔",	// 魔法(WEAPON_TYPE.MAGIC)
		"聖",	// 回復
		"未",	// LIGHT?
		"全",	// 全体
		"拳",	// 光弾
		"銃",	// 炎弾
		"狙",	// 電弾
		"盾",	// ガード
	};

	/// <summary>
	/// Indexed by (int)JOB_TYPE. The last entry is empty because the job condition line is never
	/// written for ALMIGHTY.
	/// </summary>
	public static readonly string[] _jobTypeName = new string[]{//職業タイプ名リスト
		"戦士",		// WARRIOR
		"弓使い",	// ARCHER
		"魔法使い",	// WIZARD
		"僧侶",		// MONK
		"騎士",		// KNIGHT
		string.Empty,	//ALMIGHTY
	};
	#endregion //ソース中で使用する列挙型定義


	#region ソース中で使用する定数テーブル
	/// <summary>
	/// Job icon sprites indexed by (int)JOB_TYPE in SetKizunaAbility; the null last entry sits in
	/// the ALMIGHTY position.
	/// </summary>
	private static readonly string[] JobIconTable = {
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04",
		null,
	};
	#endregion //ソース中で使用する定数テーブル



	#region ソース中で使用するロックアイコン
	private readonly string _lockIconOn = "main_gui_CharaLock_lock_01";
	/// <summary>
	/// The unlocked sprite is shared by the card lock and the weapon lock buttons.
	/// </summary>
	private readonly string _lockIconOff = "main_gui_CharaLock_open_01";
	private readonly string _weaponLockIconON = "main_gui_CharaLock_lock_wp_01";
	#endregion //ソース中で使用するロックアイコン

	/// <summary>
	/// Hi-res card texture downloaded on the first zoom. It is kept across Show calls for the same
	/// character ID and cleared when the ID changes, so repeated zooms skip the download.
	/// </summary>
	private Texture2D _loadedTexHiRes;

	#region 画面上パーツの定義
	// ボタン
	private enum ButtonType
	{
		/// <summary>
		/// Values index _menuButtons, so the button order in the Inspector must match.
		/// </summary>
		PlayDrama = 0,
		Compose = 1,
		Lock = 2,
		Back = 3,
		Map = 4,
		Max
	}

	// 表示タブ
	private enum DetailType
	{
		/// <summary>
		/// Values index _nullDetail and _detailBase.
		/// </summary>
		Skill = 0,
		Ability = 1,
		NextQuest = 2,
		Profile = 3,
		ExtraInfo = 4,
		BgmInfo = 5,
		Max
	}

	// アビリティタブ
	private enum AbilityTab
	{
		/// <summary>
		/// None is the starting value so that the first SetAbirityTab call applies; that method
		/// returns early when the tab is unchanged.
		/// </summary>
		None = -1,
		Ability = 0,
		Kizuna = 1
	}
	#endregion //画面上パーツの定義


	#region ソース中で使用するクラスインスタンス
	/// <summary>
	/// While this is non-null, Update keeps the 3D node hidden so the model does not cover the
	/// dialog.
	/// </summary>
	private PanelCommonDialog _commonDialog = null;
	private Camera _cam2d = null;
	private PanelDramaSelect _panelDramaSelect = null;
	/// <summary>
	/// Receives every SendMessage this screen sends (OnClickExit, OnClickMap, SaveWeaponChange and
	/// others).
	/// </summary>
	private GameObject _parentObj = null;
	/// <summary>
	/// Menu type currently applied. ShowCharaInfo compares it with the requested type and calls
	/// SetMenuType only when they differ.
	/// </summary>
	private SideMenuType _menuType = SideMenuType.Party;
	/// <summary>
	/// Tweens on the card root, played forward to zoom in and backward to zoom out.
	/// </summary>
	private UITweener[] _cardTween = null;
	private GameObject _charaModel = null;
	/// <summary>
	/// Maps weapon id to model. CreateCharaModel registers the ids with null models, SetCharaModel
	/// fills them in, and ChangeMainWeapon toggles them.
	/// </summary>
	private Dictionary<int, GameObject> _weaponModelList = null;
	private GameObject _weaponModelMain = null;
	private GameObject _weaponModelSub = null;
	private UIButton _btnPlayDrama;
	private SePlayer.SEPoolCtrl _currentVoice = null;
	private CharaInfoModel _charaInfoModel = null;
	private CardInfo _cardInfo = null;
	private CardInfo _supporterInfo = null;
	private string _cardTexName;
	/// <summary>
	/// Bundle names that SetQuestCharaIcon still has to poll; an empty entry means that slot needs
	/// nothing loaded.
	/// </summary>
	private string[] _questIconName;
	/// <summary>
	/// Rarity of the shown card. Update shows the hologram only when it is 3 or more.
	/// </summary>
	private int _rarity = 0;
	/// <summary>
	/// Quest that GoToQuest opens; -1 when no playable next quest was found.
	/// </summary>
	private int _playableQuestId;
	private string _spSkillVoice;
	private string _meetVoice;
	private bool _isSpMotionPlaying = false;
	/// <summary>
	/// Lock state chosen on screen. It differs from _cardInfo.locked until ChangeWeaponAndLock
	/// sends it to the server.
	/// </summary>
	private bool _isCardLocked = false;
	/// <summary>
	/// Cleared in LateUpdate, so a lock press is handled at most once per frame.
	/// </summary>
	private bool _selectLock = false; // ロックアイコンタップと艦隊編成への復帰が同時に行われないよう
	private bool _isWeaponLocked = false;
	private bool _selectWeaponLock = false; // ロックアイコンタップと艦隊編成への復帰が同時に行われないよう
	/// <summary>
	/// Special-motion sequence kept in three parallel lists indexed by this value. A time of 0 or
	/// more is a fixed duration in seconds, a negative time waits until the clip stops, and the
	/// bool picks a cross-fade over an instant switch.
	/// </summary>
	private int _nListSpMotionIndex = 0;
	private List<string> _listSpMotionName = new List<string>();
	private List<float> _listSpMotionTime = new List<float>();
	private List<bool> _listSpMotionIsFade = new List<bool>();
	/// <summary>
	/// Seconds spent in the current timed step.
	/// </summary>
	private float _fListSpMotionPassTime = 0.0f;
	private bool _zoomIn = false;
	/// <summary>
	/// Set by drag begin and cleared by the first drag move, so each drag gives one flick.
	/// </summary>
	private bool _rotateCharacter = false;
	/// <summary>
	/// Spin speed in degrees per frame. Above 0.4 it decays by 10% each frame; values from just
	/// above 0 up to 0.4 keep spinning at that rate; 0 stops.
	/// </summary>
	private float _rotAngle = 0.0f;
	/// <summary>
	/// 1 or -1; the first drag move sets it from the sign of its x delta.
	/// </summary>
	private int _rotDirection;
	/// <summary>
	/// Sum of the decaying spin. Once it passes 1800 while the spin slows, the stun motion plays.
	/// </summary>
	private float _stunRotAccumulate = 0f;
	/// <summary>
	/// Idle clip. After a stun with more than 18000 accumulated it becomes the warn walk, which
	/// also makes special motions use boss pattern 20 instead of 100.
	/// </summary>
	private eCharaMotionState _normalWalkMotion;
	private Texture2D _dummyCardTex = null;
	private TweenColor _tweenColorHolo = null;
	/// <summary>
	/// Go-button state that ResetStaticData restores.
	/// </summary>
	private bool _isGoButtonActive = false;
	/// <summary>
	/// Selected skill tab. ShowCharaInfo sets it to -1 so that SetSkillInfo redraws for a new card.
	/// </summary>
	private int _currentSkillTab = -1;
	/// <summary>
	/// Map and compose statics captured in Awake, so that ResetStaticData can undo what GoToQuest
	/// and Compose write to them.
	/// </summary>
	private SeqMap.MapType _curMapType;
	private int _curAreaID;
	private int _curTownID;
	private long _curComposeBase;
	/// <summary>
	/// Stun timer: Update returns to the idle clip once the elapsed time reaches the total (3
	/// seconds).
	/// </summary>
	private bool		_bSkillAnimeTimeHandle;
	private float		_timeSkillAnimeAllTime;
	private float		_timeSkillAnimePassTime;
	/// <summary>
	/// Recipe shown by Show(WeaponRecipeData). The other Show overloads clear it, so the material
	/// list appears only for recipes.
	/// </summary>
	private WeaponRecipeData _weaponRecipeData = null; // 武器錬金レシピ
	/// <summary>
	/// Gauge row clones created per card; the max and current lists hold each row's two gauge
	/// children in the same order.
	/// </summary>
	private List<Transform> _gageLimitBreakList = new List<Transform>();		// 限界突破数ゲージオブジェクトリスト
	private List<Transform> _gageCurLimitBreakList = new List<Transform>();		// 限界突破数ゲージオブジェクトリスト
	private List<Transform> _gageMaxLimitBreakList = new List<Transform>();		// 限界突破数ゲージオブジェクトリスト

	//アビリティ
	private AbilityTab _abilityTab = AbilityTab.None;

	/// <summary>
	/// Motion-event entries built by MotionEventLoad. An entry with a null skill belongs to the
	/// special skill, the others to CHANGE_FORM2 boss skills, and _fEvent holds the event time read
	/// in the callback.
	/// </summary>
	private List<cMotionEventDataCharaInfo>	_eventCtrlList;											//イベント制御リスト
	#endregion //ソース中で使用するクラスインスタンス

	/// <summary>
	/// Links one motion asset name to the skill it plays for and to the time of its
	/// ExecActionEvent, which the special-motion sequence uses as that step's duration.
	/// </summary>
	private class cMotionEventDataCharaInfo
	{
		public BattleBossSkill	_skill;
		public string			_motName;
		/// <summary>
		/// -1 means no event time has been read, so the step keeps its clip-length or 0.5 s timing.
		/// </summary>
		public float			_fEvent = -1.0f;
	}

	/// <summary>
	/// Resets per-instance state and snapshots static map and compose values. The tween lookup has
	/// to come before PlayTweens(false), which puts the card collider into its normal box.
	/// </summary>
	private void Awake() {
		_cam2d = null;
		_panelDramaSelect = null;
		_cardTween = _nullCharaCard.GetComponents<UITweener>();
		_btnPlayDrama = _menuButtons[0].GetComponent<UIButton>();
		PlayTweens(false);
		_zoomIn = false;
		_isSpMotionPlaying = false;
		_isCardLocked = false;
		_isWeaponLocked = false;
		_selectLock = false;
		_selectWeaponLock = false;
		_rotAngle = 0.0f;
		_stunRotAccumulate = 0.0f;
		_rotDirection = 1;
		_playableQuestId = -1;
		_cardInfo = null;
		_supporterInfo = null;
		_cardTexName = string.Empty;
		_charaModel = null;
		_weaponModelList = new Dictionary<int, GameObject>(3);
		_weaponModelMain = null;
		_weaponModelSub = null;

		_currentVoice = null;

		// One name slot per quest icon, filled in SetNextQuestInfo.
		_questIconName = new string[_questCharaIcon.Length];
		_panelInfo.SetActive(false);
		_nullChara3d.gameObject.SetActive(false);
		_dummyCardTex = null;
		_loadedTexHiRes = null;
		_tweenColorHolo = _hologram.cachedGameObject.GetComponent<TweenColor>();
		_isGoButtonActive = false;
		// Captured here so ResetStaticData can restore them after GoToQuest or Compose overwrites
		// the statics.
		_curMapType = SeqMap._currentMapType;
		_curAreaID = SeqMap._currentAreaID;
		_curTownID = SeqMap._currentTownID;
		_curComposeBase = SeqCompose._baseCharaIdx;
		_bSkillAnimeTimeHandle = false;		
		_timeSkillAnimeAllTime = 0.0f;		
		_timeSkillAnimePassTime = 0.0f;		
		_normalWalkMotion = eCharaMotionState.MotionWalk;
		_listSpMotionName.Clear();
		_listSpMotionTime.Clear();
		_listSpMotionIsFade.Clear();
		_nListSpMotionIndex = 0;
		_fListSpMotionPassTime = 0.0f;
		_abilityTab = AbilityTab.None;
	}

	/// <summary>
	/// 配置オブジェクト初期化
	/// </summary>
	void Start() {
		_hologram.cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Does nothing without a model. Each frame it advances the special-motion sequence, applies
	/// the drag spin and its stun effect, ends the stun timer, and then drives the hologram for
	/// rarity 3 and above.
	/// </summary>
	void Update() {
		if (_charaModel == null) {
			return;
		}

		// The 3D node stays hidden while a common dialog exists, so the model does not cover the
		// dialog.
		if( _commonDialog != null && _nullChara3d.gameObject.activeSelf) {
			_nullChara3d.gameObject.SetActive( false );
		}

		if (_isSpMotionPlaying) {
			bool motTimeOver = false;
			// A non-negative time is a duration in seconds; a negative one means wait until the
			// clip stops playing.
			float tm = _listSpMotionTime[_nListSpMotionIndex];
			if (tm >= 0f) {
				_fListSpMotionPassTime += Time.deltaTime;
				if (_fListSpMotionPassTime >= tm) {
					motTimeOver = true;
				}
			} else {
				string mot = _listSpMotionName[_nListSpMotionIndex];
				if (!_charaModel.GetComponent<Animation>().IsPlaying(mot)) {
					motTimeOver = true;
				}
			}

			// Step finished: move to the next step, fading or cutting by its flag.
			if (motTimeOver) {
				_nListSpMotionIndex++;
				if (_listSpMotionName.Count > _nListSpMotionIndex) {
					// The flag is false only for the SkillModeLauncher0 step, which cuts in
					// through a zero-length cross-fade.
					if (_listSpMotionIsFade[_nListSpMotionIndex]) {
						_charaModel.GetComponent<Animation>().CrossFade(_listSpMotionName[_nListSpMotionIndex]);
					}
					else {
						_charaModel.GetComponent<Animation>().CrossFade(_listSpMotionName[_nListSpMotionIndex], 0f);
					}
					// On the last step the idle clip is queued, so an untimed final step hands
					// over to idle by itself.
					if (_listSpMotionName.Count - 1 <= _nListSpMotionIndex) {
						_charaModel.GetComponent<Animation>().CrossFadeQueued(_normalWalkMotion.ToString());
					}
				}
				else {
					// End of sequence: weapon parents are set back to unit scale.
					_isSpMotionPlaying = false;
					if (_weaponModelMain != null) {
						_weaponModelMain.transform.parent.localScale = Vector3.one;
					}
					if (_weaponModelSub != null) {
						_weaponModelSub.transform.parent.localScale = Vector3.one;
					}
					// A timed last step may still be playing, so it is stopped and faded to idle
					// over 0.3 s. An untimed last step has already ended, and the queued idle clip
					// is running.
					if (tm >= 0f) {
						_charaModel.GetComponent<Animation>().Stop();
						_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString(), 0.3f);
					}
				}
			}
		}

		// Stun fires once the spin has slowed below 0.8 after more than 1800 accumulated degrees.
		// A flick of 50 decays by 10% per frame and adds about 500 before it stops, so about four
		// quick flicks in a row are needed, because the count resets whenever the spin stops.
		if (_rotAngle < 0.8f && _stunRotAccumulate > 1800 && !_isSpMotionPlaying &&
			!_charaModel.GetComponent<Animation>().IsPlaying(eCharaMotionState.MotionStun.ToString())) {
			_charaModel.GetComponent<Animation>().CrossFade(eCharaMotionState.MotionStun.ToString());
			_bSkillAnimeTimeHandle = true;
			// Above 18000 degrees the idle clip becomes the warn walk, and later special motions
			// then use boss pattern 20.
			if (_stunRotAccumulate > 18000) {
				_normalWalkMotion = eCharaMotionState.MotionWalkWarn;
			}
			_timeSkillAnimeAllTime = 3.0f;
			_timeSkillAnimePassTime = 0.0f;
			_stunRotAccumulate = 0f;
		}

		// Above 0.4 the spin decays by 10% per frame and counts toward the stun. It snaps to 0
		// once below 0.4, so every flick ends.
		if (_rotAngle > 0.4f) {
				float rot = _rotAngle * _rotDirection;
				_stunRotAccumulate += _rotAngle;
				_nullCharaModel.Rotate(Vector3.up, rot);
				_rotAngle *= 0.9f;
				if (_rotAngle < 0.4f) {
					_rotAngle = 0.0f;
				}
		}
		else if (_rotAngle > 0.0f) {
			// Reached with values from just above 0 up to 0.4, such as the 0.4 set by
			// ShowCharaInfo or a small drag: the model turns at a constant rate, with no decay and
			// no stun counting.
			float rot = _rotAngle * _rotDirection;
			_nullCharaModel.Rotate(Vector3.up, rot);
		}
		else {
			// Any stop clears the stun count.
			_stunRotAccumulate = 0f;
		}

		// Stun timer: after 3 seconds the idle clip, which may now be the warn walk, fades back
		// in.
		if( _bSkillAnimeTimeHandle ){
			_timeSkillAnimePassTime += Time.deltaTime;
			float _ratio = _timeSkillAnimePassTime / _timeSkillAnimeAllTime;
			if( _ratio >= 1.0f ){
				_bSkillAnimeTimeHandle = false;

				_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString());
			}
		}

		// The hologram is only for rarity 3 and above, and it is left alone while the card is
		// zoomed.
		if(_rarity < 3 || _zoomIn) {
			return;
		}
		if(SystemInfo.supportsGyroscope) {
			// First frame on a gyroscope device: the hologram is shown in black with its color
			// tween off.
			if(_hologram.cachedGameObject.activeSelf == false) {
				_hologram.cachedGameObject.SetActive(true);
				_tweenColorHolo.enabled = false;
				_hologram.color = Color.black;
			}
			if(Input.gyro.enabled) {
				if(_hologram.cachedGameObject.activeSelf) {
					Vector3 speed = Input.gyro.rotationRateUnbiased;
					// A rotation rate magnitude above 0.6 starts the color tween. HoloTweenEnd
					// plays it back and then disables it, so a later shake can start it again.
					if(!_tweenColorHolo.enabled &&
						0.6f < speed.magnitude) {
						_tweenColorHolo.enabled = true;
						_tweenColorHolo.Play(true);
					}
				}
			}
		}
	}

	void LateUpdate() {
		// Clearing the guards here lets LockChara and LockWeapon act once per frame at most.
		_selectLock = false;
		_selectWeaponLock = false;
	}

	/// <summary>
	/// Public teardown for the owner. It stops coroutines and voice, destroys the model
	/// immediately, and destroys the CharaInfoModel node created in Initialize. The one-argument
	/// Destroy calls inside resolve to Unity's inherited Object.Destroy.
	/// </summary>
	public void Destroy() {
		StopCoroutines();
		StopVoice();
		if (_cardTex != null) {
			_cardTex = null;
		}
		_loadedTexHiRes = null;
		if (_cardTween != null) {
			for (int i = 0; i < _cardTween.Length; i++) {
				_cardTween[i] = null;
			}
			_cardTween = null;
		}
		if (_charaModel != null) {
			_charaModel.GetComponent<Animation>().Stop();
			DestroyImmediate(_charaModel);
			_charaModel = null;
		}
		if (_charaInfoModel != null) {
			Destroy(_charaInfoModel.gameObject);
			_charaInfoModel = null;
		}
	}

	private void OnEnable() {
		// Gesture handlers are added only while the component is enabled; OnDisable removes the
		// same four.
		FingerGestures.OnFingerTap += CharaInfo_OnFingerTap;
		FingerGestures.OnFingerDown += CharaInfo_OnFingerDown;
		FingerGestures.OnFingerDragBegin += CharaInfo_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += CharaInfo_OnFingerDragMove;
	}
	private void OnDisable() {
		FingerGestures.OnFingerTap -= CharaInfo_OnFingerTap;
		FingerGestures.OnFingerDown -= CharaInfo_OnFingerDown;
		FingerGestures.OnFingerDragBegin -= CharaInfo_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= CharaInfo_OnFingerDragMove;
	}

	/// <summary>
	/// Ignored until Initialize has set the 2D camera and while the panel is hidden. A tap while
	/// zoomed zooms out; otherwise UICamera's last hit decides whether the card zooms in or the
	/// model icon starts the special-motion sequence.
	/// </summary>
	private void CharaInfo_OnFingerTap(int fingerIndex, Vector2 fingerPos) {
		if (!_panelInfo.activeSelf || _cam2d == null) {
			return;
		}
		bool play = false;
		if (_zoomIn) {
			_zoomIn = false;
			play = true;
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		else {
			RaycastHit ins = UICamera.lastHit;
			string name = string.Empty;
			if (ins.collider != null && ins.collider.enabled) {
				name = ins.collider.gameObject.name;
			}
			// Zooms in and starts the hi-res download; the model view stays hidden until
			// TweenFinishCardZoom sees the zoom-out tween finish.
			if (name == "Panel_CharaCard") {
				bool chartCard = true;
				if (chartCard) {
					StartCoroutine("LoadHiResCharaCard");
				}
				_zoomIn = true;
				play = true;
				_modelView.gameObject.SetActive(false);
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			}
			else if (name == "CharaIcon" && _charaModel != null && !_isSpMotionPlaying) {
				// Building a new sequence: the stun timer and spin are cleared, then the parallel
				// lists are filled from a boss pattern if the character has one, or else from
				// charaParameter fields.
				_bSkillAnimeTimeHandle = false;
				charaParameter param = DataManager.chara.get(_cardInfo.ID);
				_isSpMotionPlaying = true;
				StopVoice();
				_currentVoice = SoundManager.GetSePlayer().PlayVoice(_spSkillVoice, Vector3.zero, 1.0f);
				if (_currentVoice != null) {
					_currentVoice.AutoDestroy(false);
				}
				_rotAngle = 0.0f;
				_stunRotAccumulate = 0f;
				_listSpMotionName.Clear();
				_listSpMotionTime.Clear();
				_listSpMotionIsFade.Clear();
				_nListSpMotionIndex = 0;
				_fListSpMotionPassTime = 0.0f;

				// モデルからBattleBossPatternを取得する
				int iPtnID = 0;
				// Pattern 100 is used while the normal walk is idle, and pattern 20 after the warn
				// walk has taken over.
				if (_normalWalkMotion == eCharaMotionState.MotionWalk) {
					iPtnID = 100;
				}
				else {
					iPtnID = 20;
				}

				BattleBossPattern tmpPattern = bhExAttack.getDefaultBossPattern(param, iPtnID);

				if (tmpPattern == null) {

					string cMotionName = param.chargemotion;
					float cMotionTime = param.charge;
					// A charge step is added only with a clip name and a positive time. Its
					// duration is the charge time minus the reduction from the card's abilities,
					// for example 2.0 - 0.5 = 1.5 s.
					bool isCharge = cMotionName != null && cMotionName.Length > 0 && cMotionTime > 0f;
					if (isCharge) {
						float reduceTime = 0, maxLimitter = 0f;
						bhSkill.AbilityShorcutCheck_CardInfo(_cardInfo, out reduceTime, out maxLimitter);
						_listSpMotionName.Add(eCharaMotionState.MotionSkillAccumulate.ToString());
						_listSpMotionTime.Add(cMotionTime - reduceTime);
						_listSpMotionIsFade.Add(true);
					}

					string mName = eCharaMotionState.MotionSkill.ToString();
					float mTime = -1f;
					_listSpMotionName.Add(mName);
					AnimationState aState = _charaModel.GetComponent<Animation>()[mName];
					// Looping, ping-pong and clamp-forever clips never stop playing, so they get a
					// fixed 0.5 s instead of waiting.
					if (aState.wrapMode == WrapMode.Loop || aState.wrapMode == WrapMode.PingPong || aState.wrapMode == WrapMode.ClampForever) {
						mTime = 0.5f;
					} 
					// The special-skill event entry, the one with a null skill, replaces the
					// duration with its ExecActionEvent time once that time has been read.
					if (_eventCtrlList != null && _eventCtrlList.Count > 0) {
						for (int idx = 0; idx < _eventCtrlList.Count; idx++) {
							cMotionEventDataCharaInfo unitCtrl = _eventCtrlList[idx];
							if (unitCtrl._skill == null) {
								mTime = unitCtrl._fEvent;
								break;
							}
						}
					}
					_listSpMotionTime.Add(mTime);
					_listSpMotionIsFade.Add(true);
					// The first skill id decides whether launcher or charge-touch follow-up steps
					// are appended.
					SKILL_TYPE skType = (SKILL_TYPE)param.skillid[0];

					switch (skType) {
						case SKILL_TYPE.MODE_LAUNCHER: {
								if (!string.IsNullOrEmpty(param.str1)) {
									_listSpMotionName.Add("SkillModeLauncher1_" + param.str1);
									_listSpMotionTime.Add(0.5f);
									_listSpMotionIsFade.Add(true);
								}
								if (!string.IsNullOrEmpty(param.str0)) {
									_listSpMotionName.Add("SkillModeLauncher0_" + param.str0);
									_listSpMotionTime.Add(-1f);
									_listSpMotionIsFade.Add(false);
								}
							}
							break;
						case SKILL_TYPE.CHARGE_SHOOT:
						case SKILL_TYPE.CHARGE_FRONT:
						case SKILL_TYPE.CHARGE_SPREAD: {
								if (!string.IsNullOrEmpty(param.str1)) {
									_listSpMotionName.Add("SkillChargeTouch1_" + param.str1);
									_listSpMotionTime.Add(0.5f);
									_listSpMotionIsFade.Add(true);
								}
								if (!string.IsNullOrEmpty(param.str0)) {
									_listSpMotionName.Add("SkillChargeTouch0_" + param.str0);
									_listSpMotionTime.Add(-1f);
									_listSpMotionIsFade.Add(true);
								}
							}
							break;
					}
				}
				else {

					List<BattleBossSkill> listSkill = tmpPattern.getListBattleBossSkill();
					for (int _nSkillCnt = 0; _nSkillCnt < listSkill.Count; ++_nSkillCnt) {
						BattleBossSkill mBossSkill = listSkill[_nSkillCnt];

						string cMotionName = mBossSkill.chargemotion;
						float	cMotionTime = mBossSkill.charge;
						bool	isCharge = cMotionName != null && cMotionName.Length > 0 && cMotionTime > 0.0f;
						if (isCharge) {
							float reduceTime = 0, maxLimitter = 0f;
							bhSkill.AbilityShorcutCheck_CardInfo(_cardInfo, out reduceTime, out maxLimitter);
							// Boss-pattern clips are named from the skill id, as ExCharge plus id
							// and ExSkill plus id; ATTACK_THROW uses the normal attack clip
							// instead.
							string strChargemotion = "ExCharge" + mBossSkill.skillid;
							_listSpMotionName.Add(strChargemotion);
							_listSpMotionTime.Add(cMotionTime - reduceTime);
							_listSpMotionIsFade.Add(true);
						}

						SKILL_TYPE skType = (SKILL_TYPE)mBossSkill.skillid0;
						string mName = "";
						if( skType == SKILL_TYPE.ATTACK_THROW ) {
							mName = eCharaMotionState.MotionAttack.ToString();
						}
						else {
							mName = "ExSkill" + mBossSkill.skillid;
						}
						float mTime = -1f;
						_listSpMotionName.Add(mName);
						AnimationState aState = _charaModel.GetComponent<Animation>()[mName];
						if (aState.wrapMode == WrapMode.Loop || aState.wrapMode == WrapMode.PingPong || aState.wrapMode == WrapMode.ClampForever) {
							mTime = 0.5f;
						}
						if( _eventCtrlList != null && 0 < _eventCtrlList.Count ){
							for (int idx = 0; idx < _eventCtrlList.Count; idx++) {
								cMotionEventDataCharaInfo unitCtrl = _eventCtrlList[idx];
								// Event entries are matched to this skill by reference, as built
								// in MotionEventLoad_sub.
								if (unitCtrl._skill == mBossSkill) {
									mTime = unitCtrl._fEvent;
									break;
								}
							}
						}
						_listSpMotionTime.Add(mTime);
						_listSpMotionIsFade.Add(true);
						switch (skType) {
							case SKILL_TYPE.MODE_LAUNCHER: {
									if (!string.IsNullOrEmpty(mBossSkill.str1)) {
										_listSpMotionName.Add("SkillModeLauncher1_" + mBossSkill.str1);
										_listSpMotionTime.Add(0.5f);
										_listSpMotionIsFade.Add(true);
									}
									if (!string.IsNullOrEmpty(mBossSkill.str0)) {
										_listSpMotionName.Add("SkillModeLauncher0_" + mBossSkill.str0);
										_listSpMotionTime.Add(-1f);
										_listSpMotionIsFade.Add(false);
									}
								}
								break;
							case SKILL_TYPE.CHARGE_SHOOT:
							case SKILL_TYPE.CHARGE_FRONT:
							case SKILL_TYPE.CHARGE_SPREAD: {
								if (!string.IsNullOrEmpty(param.str1)) {
									_listSpMotionName.Add("SkillChargeTouch1_" + param.str1);
									_listSpMotionTime.Add(0.5f);
									_listSpMotionIsFade.Add(true);
								}
								if (!string.IsNullOrEmpty(param.str0)) {
									_listSpMotionName.Add("SkillChargeTouch0_" + param.str0);
									_listSpMotionTime.Add(-1f);
									_listSpMotionIsFade.Add(true);
								}
							}
							break;
						}
					}
				}

				// Starts step 0 now; Update advances the rest.
				_charaModel.GetComponent<Animation>().CrossFade(_listSpMotionName[_nListSpMotionIndex]);
				if (_listSpMotionName.Count - 1 <= _nListSpMotionIndex) {
					_charaModel.GetComponent<Animation>().CrossFadeQueued(_normalWalkMotion.ToString());
				}
			}
		}

		// Tweens run only when the zoom state changed.
		if (play) {
			PlayTweens(_zoomIn);
		}
	}

	/// <summary>
	/// Any touch outside the named controls closes the weapon, ability and supporter windows and
	/// the drama selector. This applies only to character and weapon-evolve cards, and it needs the
	/// camera from Initialize.
	/// </summary>
	private void CharaInfo_OnFingerDown(int fingerIndex, Vector2 fingerPos) {
		if (!_panelInfo.activeSelf || _cam2d == null) {
			return;
		}
		
		if(_cardInfo != null && 
			_cardInfo.type != CardType.Chara &&
			_cardInfo.type != CardType.WeaponEvolve) {
			return;
		}

		Ray ray = _cam2d.ScreenPointToRay(fingerPos);
		RaycastHit ins = new RaycastHit();
		bool hit = Physics.Raycast(ray, out ins);
		bool deactivate = true;
		if (hit) {
			string name = ins.collider.gameObject.name;
			// A hit on an object whose name contains one of these words keeps the windows open, so
			// controls inside them still work.
			if (name == "WeaponInfo" || name.Contains("Ability") ||
				name.Contains("Weapon") || name.Contains("Drama") ||
				name.Contains("ButtonLock")) {
				deactivate = false;
			}
		}
		if (deactivate) {
			if (_subWindow.IsWindowOpen()) {
				_subWindow.Toggle();
			}
			if (_supporterDetailCtr.IsWindowOpen()) {
				_supporterDetailCtr.Toggle();
			}

			// 武器進化の場合は開かない
			if (_cardInfo.type != CardType.WeaponEvolve) {
				if (_weaponInfo.IsWindowOpen()) {
					_weaponInfo.Toggle();
				}
			}

			CloseDramaSelectWindow();
		}
	}

	private void CharaInfo_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) {
		if (_cam2d == null || _charaModel == null) {
			return;
		}
		RaycastHit ins = UICamera.lastHit;
		// The rotation flag is set only when the drag began on the model icon collider.
		if (ins.collider != null && ins.collider == _colliderCharaIcon) {
			_rotateCharacter = true;
		}
		else {
			return;
		}
	}

	private void CharaInfo_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
		if (_cam2d == null || _charaModel == null || _rotateCharacter == false) {
			return;
		}
		// The drag length sets the spin speed; a move to the right spins in direction -1. The flag
		// is cleared, so later moves of the same drag are ignored.
		_rotAngle = delta.magnitude;
		if (0 < delta.x) {
			_rotDirection = -1;
		}
		else {
			_rotDirection = 1;
		}
		_rotateCharacter = false;
	}

	/// <summary>
	/// Sets up the 3D host and the camera, then applies the menu type. With root3D, a Null_Chara3D
	/// prefab is created once under it, and its viewport and nodes replace the Inspector ones,
	/// which are hidden. Without it, the built-in model root is scaled to cancel the scale of the
	/// 2D camera's parent.
	/// </summary>
	public void Initialize(Camera cam2d, GameObject parent, SideMenuType type, GameObject root3D) {
		bool bInitialized = false;
		if (root3D != null) {
			if (_charaInfoModel == null) {
				GameObject model3d = NGUITools.AddChild(root3D,
					Resources.Load("2D/Prefab/Party/Null_Chara3D") as GameObject);
				model3d.name = "Null_Chara3D";
				_charaInfoModel = model3d.GetComponent<CharaInfoModel>();
			}
			UIViewport viewport = _charaInfoModel._viewport;
			GameObject nodeChara3d = _charaInfoModel.gameObject;
			Transform nodeModel = _charaInfoModel._modelTransform;
			if (viewport != null && nodeChara3d != null && nodeModel != null) {
				bInitialized = true;
			}
			if (bInitialized) {
				if (_modelView != null) {
					_modelView.gameObject.SetActive(false);
				}
				if (_nullChara3d != null) {
					_nullChara3d.gameObject.SetActive(false);
				}
				if (_nullCharaModel != null) {
					_nullCharaModel.gameObject.SetActive(false);
				}

				_modelView = viewport;
				_nullChara3d = nodeChara3d;
				_nullCharaModel = nodeModel;
				_modelView.topLeft = _nullCharaTopLeft;
				_modelView.bottomRight = _nullCharaBottomRight;
				_nullChara3d.gameObject.SetActive(false);
			}
		}

		_cam2d = cam2d;
		if (_cam2d != null && !bInitialized) {
			Transform camParent = _cam2d.transform.parent;
			Vector3 camScale = camParent.localScale;
			Transform modelRoot = _nullChara3d.transform;

			// A camera parent scale of 0.0025 gives 400; the view camera's clip planes are scaled
			// by the same factor so the model stays between them.
			float modifyScale = 1.0f / camScale.x;
			modelRoot.localScale = new Vector3(modifyScale, modifyScale, modifyScale);
			Transform viewCam = modelRoot.FindChild("ViewCamera");
			if (viewCam != null) {
				Camera vc = viewCam.GetComponent<Camera>();
				if (vc != null) {
					vc.nearClipPlane *= modifyScale;
					vc.farClipPlane *= modifyScale;
				}
			}
		}
        // Must be set before any Show, since the viewport projects through the 2D camera.
        _modelView.sourceCamera = _cam2d;
        _parentObj = parent;
        // Card back shown while the real card texture loads; it is loaded once.
        if (_dummyCardTex == null) {
			_dummyCardTex = Resources.Load("2D/Texture/Card/card_reverse_v00_00") as Texture2D;
		}
		SetMenuType(type);
	}

	/// <summary>
	/// Screen that opened the detail view. It decides the visible buttons, the button art, which
	/// messages exit sends and whether the weapon can be changed.
	/// </summary>
	public enum SideMenuType
	{
		Party = 0,
		Compose,
		ComposeBase,
		Reward,
		Scenario,
		Helper,
		Ability,
		Searcher,
		Alchemy,
		Max
	}
	/// <summary>
	/// Shows the ButtonType-indexed buttons that each menu type uses; the lock button stays hidden
	/// during the tutorial.
	/// </summary>
	private void SetMenuType(SideMenuType type) {
		switch (type) {
			case SideMenuType.Party:
				for (int i = 0; i < _menuButtons.Length; i++) {
					if (i == (int)ButtonType.Lock) {
						_menuButtons[i].SetActive(false);
					}
					else {
						_menuButtons[i].SetActive(true);
					}
				}
				_backBtnSprite.spriteName = "main_gui_icon_logo_13";
				_backBtnSprite.MakePixelPerfect();
				// The map button sprite differs when SeqParty._targetPartyIdx is 0 or more.
				if (SeqParty._targetPartyIdx >= 0) {
					_mapBtnSprite.spriteName = "main_gui_logo_ok_01";
				}
				else {
					_mapBtnSprite.spriteName = "main_gui_icon_logo_14";
				}
				_mapBtnSprite.MakePixelPerfect();
				break;
			case SideMenuType.Compose:
			case SideMenuType.ComposeBase:
				for (int i = 0; i < _menuButtons.Length; i++) {
					if (i == (int)ButtonType.Back || i == (int)ButtonType.Map ||
						(i == (int)ButtonType.Lock && !SequenceManager.IsTutorial())) {
						_menuButtons[i].SetActive(true);
					}
					else {
						_menuButtons[i].SetActive(false);
					}
				}
				_backBtnSprite.spriteName = "main_gui_icon_logo_13";
				_backBtnSprite.MakePixelPerfect();
				break;
			case SideMenuType.Reward:
			case SideMenuType.Helper:
			case SideMenuType.Ability:
				for (int i = 0; i < _menuButtons.Length; i++) {
					if (i == (int)ButtonType.Back) {
						_menuButtons[i].SetActive(true);
					}
					else if (type == SideMenuType.Reward && i == (int)ButtonType.Lock &&
						!SequenceManager.IsTutorial()) {
						_menuButtons[i].SetActive(true);
					}
					else {
						_menuButtons[i].SetActive(false);
					}
				}
				if (type == SideMenuType.Helper) {
					_backBtnSprite.spriteName = "main_gui_icon_logo_13";
				}
				else {
					_backBtnSprite.spriteName = "main_gui_logo_ok_01";
				}
				_backBtnSprite.MakePixelPerfect();
				break;
			case SideMenuType.Scenario:
				for (int i = 0; i < _menuButtons.Length; i++) {
					if (i == (int)ButtonType.Back || i == (int)ButtonType.Map ||
						i == (int)ButtonType.PlayDrama) {
						_menuButtons[i].SetActive(true);
					}
					else {
						_menuButtons[i].SetActive(false);
					}
				}
				_backBtnSprite.spriteName = "main_gui_logo_ok_01";
				_backBtnSprite.MakePixelPerfect();
				break;
			case SideMenuType.Searcher:
				for (int i = 0; i < _menuButtons.Length; i++) {
					if (i == (int)ButtonType.Back || i == (int)ButtonType.Map) {
						_menuButtons[i].SetActive(true);
					}
					else {
						_menuButtons[i].SetActive(false);
					}
				}
				_backBtnSprite.spriteName = "main_gui_icon_logo_13";
				_backBtnSprite.MakePixelPerfect();
				break;
			case SideMenuType.Alchemy:
				for (int i = 0; i < _menuButtons.Length; i++) {
					if (i == (int)ButtonType.Back || i == (int)ButtonType.Map ||
						(i == (int)ButtonType.Lock && !SequenceManager.IsTutorial())) {
						_menuButtons[i].SetActive(true);
					}
					else {
						_menuButtons[i].SetActive(false);
					}
				}
				_backBtnSprite.spriteName = "main_gui_icon_logo_13";
				_backBtnSprite.MakePixelPerfect();
				break;
		}
		// Stored last, so ShowCharaInfo can compare it with the next requested type.
		_menuType = type;
	}

	/// <summary>
	/// Every card overload clears the recipe, so InitReinforceInfo shows no material list.
	/// </summary>
	public void Show(CardInfo card) {
		_weaponRecipeData = null;
		ShowCharaInfo(card, _menuType, null, null);
	}
	public void Show(CardInfo card, SideMenuType type) {
		_weaponRecipeData = null;
		ShowCharaInfo(card, type, null, null);
	}
	public void Show(CardInfo card, Texture2D cardTex) {
		_weaponRecipeData = null;
		ShowCharaInfo(card, _menuType, null, cardTex);
	}
	public void Show(CardInfo card, SideMenuType type, CardInfo supporter) {
		_weaponRecipeData = null;
		ShowCharaInfo(card, type, supporter, null);
	}

	/// <summary>
	/// Wraps a recipe in a new CardInfo of type WeaponEvolve with the evolve id. If the evolve is
	/// not found, the CardInfo keeps its default values.
	/// </summary>
	public void Show( WeaponRecipeData data ) {
		WeaponRecipeData tmp = data;
		_weaponRecipeData = tmp;
		CardInfo cardd = new CardInfo();
		weaponEvolve evolve = DataManager.weapon.getEvolve(data.evolve_id);
		if( null != evolve) {
			cardd.ID = evolve.id;
			cardd.type = CardType.WeaponEvolve;
		}
		ShowCharaInfo(cardd, _menuType, null, null);
	}

	/// <summary>
	/// Resets per-card state and redraws for card. The model is rebuilt unless the same card (same
	/// idx, same ID, same supporter) is shown again, in which case it is only reset. The card
	/// texture comes from the hi-res cache first, then from cardTex, then from the bundle.
	/// </summary>
	private void ShowCharaInfo(CardInfo card, SideMenuType type, CardInfo supporter, Texture2D cardTex) {
		_currentSkillTab = -1;
		_nullEventAbility.SetActive(false);
		_nullBlackSmith.SetActive(false);
		int cid = card.ID;
		StopCoroutines();
		_panelInfo.SetActive(true);
		_nullChara3d.gameObject.SetActive(false);
		_isCardLocked = card.locked;
		if (_menuButtons[(int)ButtonType.Lock].activeSelf) {
			SetLockButton(_isCardLocked);
		}

		// 通常キャラの武器がロックかどうか
		if (_menuType == SideMenuType.Party ||
			_menuType == SideMenuType.ComposeBase ||
			_menuType == SideMenuType.Compose) {
			// The test above uses the menu type stored before SetMenuType runs below. lockedWeapon
			// holds one bit per reserve slot: with currentWeapon 2 and lockedWeapon 5 (binary
			// 101), bit 2 is set, so the weapon shows as locked.
			_weaponLockButtonIcon.cachedGameObject.SetActive(true);
			_lockIcon.cachedGameObject.SetActive(true);
			_isWeaponLocked = ((card.lockedWeapon & (1 << card.currentWeapon)) != 0);
			if (_weaponLockButtonIcon.cachedGameObject.activeSelf) {
				SetWeaponLockButton(_isWeaponLocked);
			}
		}

		// A menu change refreshes the buttons, the go button and whether WeaponInfo lets the
		// weapon be changed.
		if (_menuType != type) {
			SetMenuType(type);
			UpdateGoBtn();

			WeaponInfo.DispType wepType = WeaponInfo.DispType.ParamOnly;
			if (_menuType == SideMenuType.Party ||
				_menuType == SideMenuType.ComposeBase ||
				_menuType == SideMenuType.Compose) {
				wepType = WeaponInfo.DispType.EnableChange;
			}
			_weaponInfo.SetDispType(wepType);
		}

		// 0.4 starts the constant slow spin that Update keeps up without decay.
		_rotAngle = 0.4f;
		_stunRotAccumulate = 0.0f;
		_normalWalkMotion = eCharaMotionState.MotionWalk;
		_rotDirection = 1;
		_nullCharaModel.localRotation = Quaternion.identity;
		_isSpMotionPlaying = false;
		_listSpMotionName.Clear();
		_listSpMotionTime.Clear();
		_listSpMotionIsFade.Clear();
		_nListSpMotionIndex = 0;
		_fListSpMotionPassTime = 0.0f;
		_meetVoice = string.Empty;
		_spSkillVoice = string.Empty;
		int oldCid = (_cardInfo != null) ? _cardInfo.ID : 0;
		// Same slot, same character and the same supporter reference mean the model and the hi-res
		// card can be reused.
		bool isCardShown = (_cardInfo != null && card.idx == _cardInfo.idx &&
			cid == oldCid && supporter == _supporterInfo);
		if (!isCardShown) {
			// The hi-res texture is dropped only when the character ID changes, so another copy of
			// the same character keeps it.
			if (_cardInfo == null || cid != oldCid) {
				_loadedTexHiRes = null;
			}
		}
		_cardInfo = card;
		cid = _cardInfo.ID;
		_supporterInfo = supporter;
		
		// For a repeated card, only the quest section (if it is visible) and the character data
		// are refreshed.
		if( isCardShown ) {
			if( _nullCharaIcon.activeSelf ) {
				InitQuestInfo();
			}
			if( _cardInfo.type == CardType.Chara ) {
				InitCharaInfo();
			}
		} else if(_cardInfo.type == CardType.Chara) {
			InitCharaInfo();
		}
		else {
			InitReinforceInfo();
		}

		bool cardInstantiate = true;
		if (_loadedTexHiRes != null) {
			_cardTex.mainTexture = _loadedTexHiRes;
			_cardTex.MarkAsChangedLite();
		}
		else if (cardTex != null) {
			_cardTex.mainTexture = cardTex;
			_cardTex.MarkAsChangedLite();
		}
		else {
			// False means the texture is still loading. ShowCardItems is then skipped, and
			// LoadCharaCard enables the collider once the texture arrives.
			cardInstantiate = SetCardTexture(cid);
		}

		if (_cardInfo.type == CardType.Chara) {
			if (!isCardShown || _charaModel == null) {
				CreateCharaModel(_cardInfo);
			}
			else {
				// Reused model: it turns to face 20 degrees, restarts the idle clip and resets the
				// weapon scales that a special motion may have changed.
				_nullCharaModel.localRotation = Quaternion.AngleAxis(20f, Vector3.up);
				_nullChara3d.gameObject.SetActive(true);
				_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString());
				_bSkillAnimeTimeHandle = false;		
				_timeSkillAnimeAllTime = 0.0f;		
				_timeSkillAnimePassTime = 0.0f;		
				if (_weaponModelMain != null) {
					_weaponModelMain.transform.parent.localScale = Vector3.one;
				}
				if (_weaponModelSub != null) {
					_weaponModelSub.transform.parent.localScale = Vector3.one;
				}
				
			}
		}
		else {
			// Non-character cards have no model, and their weapon list is emptied.
			if (_charaModel != null) {
				DestroyCharaModel();
			}
			_weaponModelList.Clear();
		}

		_hologram.cachedGameObject.SetActive(false);

		if (_cardInfo.type == CardType.Chara) {
			charaParameter chara = DataManager.chara.get(cid);
			if (chara != null) {
				_meetVoice = chara.FirstVoice;
				_spSkillVoice = chara.SkillVoice;
			}
			else {
				// Fallback voice names built from the ID: ID 123 gives VOICE_00123_1 and
				// VOICE_00123_2.
				_meetVoice = string.Format("VOICE_{0:D5}_1", cid);
				_spSkillVoice = string.Format("VOICE_{0:D5}_2", cid);
			}
			// Both clips are requested up front, so they can be ready by the time they are played.
			AssetBundleManager.Get().LoadRequest(typeof(AudioClip), "Bundle/Voice", _spSkillVoice);
			AssetBundleManager.Get().LoadRequest(typeof(AudioClip), "Bundle/Voice", _meetVoice);
		}
		else {
			// A weapon-evolve card forces the weapon window open; other non-character cards force
			// it closed.
			if ((_cardInfo.type == CardType.WeaponEvolve && !_weaponInfo.IsWindowOpen()) ||
			    (_cardInfo.type != CardType.WeaponEvolve && _weaponInfo.IsWindowOpen())) {
				_weaponInfo.Toggle();
			}
			if (_subWindow.IsWindowOpen()) {
				_subWindow.Toggle();
			}
			if (_supporterDetailCtr.IsWindowOpen()) {
				_supporterDetailCtr.Toggle();
			}
		}

		if (cardInstantiate) {
			// The card collider stays off for 0.1 s, until ShowCardItems enables it.
			_colliderCharaCard.enabled = false;
			StartCoroutine("ShowCardItems");
		}
	}

	/// <summary>
	/// Returns true when the card texture is already set or cached. Otherwise it requests the
	/// texture, shows the card back, and starts LoadCharaCard, which finishes the swap.
	/// </summary>
	private bool SetCardTexture(int cid) {
		string bundleName = "Bundle/Card_OrgSize";
		// ID 42 gives cha_2d_card_00042.
		_cardTexName = string.Format("cha_2d_card_{0:D5}", cid);
		if (_cardTex.name == _cardTexName) {
			return true;
		}
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D tex = bundleManager.GetObject(typeof(Texture2D), _cardTexName, null) as Texture2D;
		if (tex != null) {
			_cardTex.mainTexture = tex;
			_cardTex.MarkAsChangedLite();
			return true;
		}
		bundleManager.LoadRequest(typeof(Texture2D), bundleName, _cardTexName);

		_cardTex.mainTexture = _dummyCardTex;
		_cardTex.MarkAsChangedLite();
		_colliderCharaCard.enabled = false;
		_nullCardPara.SetActive(false);
		StartCoroutine("LoadCharaCard");
		return false;
	}

	/// <summary>
	/// Swaps the parameter block for the special helper block and tints ATK and HP yellow;
	/// InitCharaInfo undoes this for the next character card.
	/// </summary>
	public void SetFixedHelperInfo() {
		_nullCharaParam.SetActive(false);
		_nullSpCharaInfo.SetActive(true);
		_labelAtk.color = Color.yellow;
		_labelHP.color = Color.yellow;
	}

	public bool isHide() {
		return !_panelInfo.activeSelf;
	}

	public void Hide() {
		Hide(true);
	}

	/// <summary>
	/// Stops loading and voice, shows or hides the panel and the 3D node, and clears the
	/// special-motion sequence. A drama selector whose drama has played and that is open is hidden
	/// along with the panel instead of being dismissed.
	/// </summary>
	public void Hide(bool hide) {
		StopCoroutines();
		StopVoice();
		_panelInfo.SetActive(!hide);
		_nullChara3d.gameObject.SetActive(!hide);
		if (hide) {
			if (_weaponInfo.IsWindowOpen()) {
				_weaponInfo.Toggle();
			}
			if (_subWindow.IsWindowOpen()) {
				_subWindow.Toggle();
			}
			if (_supporterDetailCtr.IsWindowOpen()) {
				_supporterDetailCtr.Toggle();
			}
		}
		if (_panelDramaSelect != null) {
			if (_panelDramaSelect.IsDramaPlayed() && _panelDramaSelect.IsWindowOpen()) {
				_panelDramaSelect.Hide(hide);
			}
			else {
				CloseDramaSelectWindow();
			}
		}
		// Hiding stops the animation; showing restarts the idle clip.
		if (_charaModel != null) {
			if (hide) {
				_charaModel.GetComponent<Animation>().Stop();
			}
			else {
				_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString());
			}
			_isSpMotionPlaying = false;
			_listSpMotionName.Clear();
			_listSpMotionTime.Clear();
			_listSpMotionIsFade.Clear();
			_nListSpMotionIndex = 0;
			_fListSpMotionPassTime = 0.0f;
		}

		_bSkillAnimeTimeHandle = false;		
		_timeSkillAnimeAllTime = 0.0f;		
		_timeSkillAnimePassTime = 0.0f;		
	}

	/// <summary>
	/// Returns -1 without a card. An idx of 0 fails a debug assertion but is still returned.
	/// </summary>
	public long GetCardIdx(){
		if (_cardInfo == null) {
			return -1;
		}
		if(_cardInfo.idx == 0) {
			DebugUtils.Assert(false, "無効なCardIndexが指定されました:" + _cardInfo.idx);
		}
		return _cardInfo.idx ;
	}

	/// <summary>
	/// Starts loading the character with its current weapon and each distinct reserve weapon,
	/// registering every id in _weaponModelList with no model yet. LoadCharaModel builds the models
	/// once loading is done.
	/// </summary>
	private void CreateCharaModel(CardInfo card) {
		if (_charaModel != null) {
			DestroyCharaModel();
		}

		_weaponModelList.Clear();
		int charaId = card.ID;
		List<CharacterFactory.cLoadRequestData> listLoadData_Chara = CharacterFactory.LoadCharacter(charaId, card.weaponid, false, eCharaType.PLAYER, false);
		_weaponModelList.Add(card.weaponid, null);

		charaParameter chara_param = DataManager.chara.get(charaId);
		// Needs the load list from LoadCharacter, because event assets are matched against its
		// entries.
		MotionEventLoad(listLoadData_Chara, chara_param);

		int weaponId = 0;
		if (card.weaponReserve != null) {
			for (int i = 0; i < card.weaponReserve.Length; i++) {
				weaponId = card.weaponReserve[i].weaponid;
				// A weapon that appears more than once in the reserve is loaded once.
				if (!_weaponModelList.ContainsKey(weaponId)) {
					_weaponModelList.Add(weaponId, null);
					CharacterFactory.LoadWeapon(weaponId, false, false);
				}
			}
		}
		StartCoroutine("LoadCharaModel");
	}

	/// <summary>
	/// Builds _eventCtrlList for the special skill (when it is MODE_LAUNCHER) and for the
	/// CHANGE_FORM2 skills of boss patterns 100 and 20, then requests event data for the matching
	/// entries in load_list. callbackCharaMotionEventData fills in the times. A null or empty list,
	/// or a null parameter, leaves _eventCtrlList null.
	/// </summary>
	void MotionEventLoad( List<CharacterFactory.cLoadRequestData> load_list , charaParameter chara_param ){

		_eventCtrlList = null;

		if( null == load_list ||
			load_list.Count <= 0 ){
			return;
		}
		if (null == chara_param) {
			return;
		}
		{// スペシャルスキルのデータ
			if ( null != chara_param.skillid &&
				SKILL_TYPE.MODE_LAUNCHER == (SKILL_TYPE)chara_param.skillid[ 0 ] ) {
				string strSkillName = eCharaMotionState.MotionSkill.ToString();
					// Event entries are keyed by r_ plus the motion name, the same form the
					// callback rebuilds from asset names.
					string mot = "r_" + chara_param.spmotname;
					if( null == _eventCtrlList ){
						_eventCtrlList = new List<cMotionEventDataCharaInfo>();
					}
					cMotionEventDataCharaInfo unitInfo = new cMotionEventDataCharaInfo ();
					unitInfo._skill = null;
					unitInfo._fEvent = -1.0f;
					unitInfo._motName = mot;
					_eventCtrlList.Add( unitInfo );
			}
		}

		{// モーションイベント取得
			{
				BattleBossPattern bptn = bhExAttack.getDefaultBossPattern(chara_param, 100);
				if( null != bptn ){
					MotionEventLoad_sub( bptn );
				}
			}
			{
				BattleBossPattern bptn = bhExAttack.getDefaultBossPattern(chara_param, 20);
				if( null != bptn ){
					MotionEventLoad_sub( bptn );
				}
			}
			if( null != _eventCtrlList ){
				List<CharacterFactory.cLoadRequestData> listLoadData = new List<CharacterFactory.cLoadRequestData>();
				for( int i=0; i<_eventCtrlList.Count; ++i ) {
					cMotionEventDataCharaInfo unitCtrl = _eventCtrlList[ i ];
					for( int j=0; j<load_list.Count; ++j ) {
						CharacterFactory.cLoadRequestData unitLoad = load_list[ j ];
						// Only load entries whose names equal an event entry's name are passed on.
						if( 0 == string.CompareOrdinal( unitLoad._name , unitCtrl._motName ) ) {
							listLoadData.Add( unitLoad );
							break;
						}
					}
				}
				Dictionary<string, BattleManager.MotionEventLoadRequestData> dicRequestData = 
					new Dictionary<string, BattleManager.MotionEventLoadRequestData>();				
				BattleManager.loadCharaMotionEventData( dicRequestData, listLoadData , true );
				BattleManager.loadReqCharaMotionEventData( dicRequestData, callbackCharaMotionEventData );
			}
		}

		return;
	}
	/// <summary>
	/// Adds one event entry per CHANGE_FORM2 skill. Other skill types get none, so their steps keep
	/// the clip-length or 0.5 s timing.
	/// </summary>
	void MotionEventLoad_sub( BattleBossPattern bptn ){
		List<BattleBossSkill> listBossSkill = bptn.getListBattleBossSkill();
		if( null == listBossSkill ){
			return;
		}
		for( int i=0; i<listBossSkill.Count; ++i ){
			BattleBossSkill eventItem = listBossSkill[ i ];
			if( null == eventItem ){
				continue;
			}
			SKILL_TYPE skType = (SKILL_TYPE)eventItem.skillid0;
			if( skType == SKILL_TYPE.CHANGE_FORM2 ) {
				string mName = "ExSkill" + eventItem.skillid;
				string mot = "r_" + eventItem.spmotname;
				cMotionEventDataCharaInfo unitInfo = new cMotionEventDataCharaInfo ();
				unitInfo._skill = eventItem;
				unitInfo._fEvent = -1.0f;
				unitInfo._motName = mot;
				if( null == _eventCtrlList ){
					_eventCtrlList = new List<cMotionEventDataCharaInfo>();
				}
				_eventCtrlList.Add( unitInfo );
			}
		}
		return;
	}

	/// <summary>
	/// Called for each loaded event asset. It finds the event entry by name, scans the asset's
	/// tab-separated rows, keeps the frame value of the last ExecActionEvent row as that entry's
	/// _fEvent, and releases the asset.
	/// </summary>
	void callbackCharaMotionEventData( object obj, AssetBundleManager.AssetInfo info ){
		AssetBundleManager manager = AssetBundleManager.Get();

		string nameRaw = info.assetName;
		// A name starting with el loses its first three characters and gets r_ in front: el_abc
		// becomes r_abc, which matches the keys built in MotionEventLoad.
		if( nameRaw[ 0 ] == 'e'
			&& nameRaw[ 1 ] == 'l' ) {
			nameRaw = "r_" + nameRaw.Substring( 3 );
		}
		cMotionEventDataCharaInfo unitCtrl = null;
		for( int i=0; i<_eventCtrlList.Count; ++i ) {
			if( 0 == string.CompareOrdinal( nameRaw , _eventCtrlList[ i ]._motName ) ) {
				unitCtrl = _eventCtrlList[ i ];
				break;
			}
		}
		if( null != unitCtrl ) {			
			BattleManager.MotionEventLoadRequestData unitReq = obj as BattleManager.MotionEventLoadRequestData;
			TextAsset textAsset = info.assetObject as TextAsset;

			StringReader lineFeeder = new StringReader(textAsset.text);
			string data = null;
			while ((data = lineFeeder.ReadLine()) != null) {
				string[] eventItems = data.Split('\t');

				if (null == eventItems ||
					eventItems.Length <= 0) {
					continue;
				}

				// Rows with fewer than four columns have no event name and are skipped.
				if (eventItems.Length < 4) {
					continue;
				}

//					eventItems[0] == フレーム数
//					eventItems[1] = オプション
//					eventItems[2] = イベント名
//					eventItems[3] = ファイル名
//					eventItems[4] = 終了フレーム
//					eventItems[5] = データ
//					eventItems[6] = ペアリング
//					eventItems[7] = 見本

				string eventName = eventItems[2];
				if( null != eventName
					&& eventName.IndexOf( "ExecActionEvent" ) == 0 ) {
					string strFrame = eventItems[ 0 ];
					UInt32 uFrame = 0;
					// The frame column holds the hex bits of a 32-bit float. 3F800000 parses to
					// that integer, and reading its bytes back as a float gives 1.0. A value that
					// does not parse leaves the previous time.
					if ( UInt32.TryParse( strFrame , NumberStyles.HexNumber , null , out uFrame ) ) {
						byte[] uDatBin = System.BitConverter.GetBytes( uFrame );
						float fFrame = System.BitConverter.ToSingle( uDatBin , 0 );
						unitCtrl._fEvent = fFrame;
					}
				}
			}
		}
		manager.ReleaseObject(info);
		return;
	}

	private void DestroyCharaModel() {
		// Clears the main and sub weapon references together with the model.
		_charaModel.GetComponent<Animation>().Stop();
		DestroyImmediate(_charaModel);
		_charaModel = null;
		_weaponModelMain = null;
		_weaponModelSub = null;
	}

	/// <summary>
	/// Plays the card tweens forward (zoom in) or backward. When zoomed, the card collider gets the
	/// 960x640 box at zero center; otherwise the 416x640 box moved 265 to the left.
	/// </summary>
	void PlayTweens(bool forward) {
		for (int i = 0; i < _cardTween.Length; i++) {
			_cardTween[i].Play(forward);
		}
		Vector3 center = _cardColliderCenter;
		Vector3 size = _cardColliderSize;
		if (forward) {
			center = Vector3.zero;
			size = _cardColliderSizeFull;
		}
		_colliderCharaCard.center = center;
		_colliderCharaCard.size = size;
	}

	private void StopCoroutines() {
		// The names must match the strings passed to StartCoroutine, because StopCoroutine by name
		// stops only coroutines started by name.
		StopCoroutine("LoadCharaCard");
		StopCoroutine("LoadHiResCharaCard");
		StopCoroutine("LoadCharaModel");
		StopCoroutine("ShowCardItems");
		StopCoroutine("SetQuestCharaIcon");
	}

	#region コルーチン
	/// <summary>
	/// Waits 0.1 s, then enables the card collider and shows the model if one exists.
	/// </summary>
	IEnumerator ShowCardItems() {
		yield return new WaitForSeconds(0.1f);
		_colliderCharaCard.enabled = true;
		if (_charaModel != null) {
			_nullChara3d.gameObject.SetActive(true);
			_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString());
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Polls the bundle each frame until the texture requested in SetCardTexture exists. There is
	/// no timeout; StopCoroutines ends it when another card is shown.
	/// </summary>
	IEnumerator LoadCharaCard() {
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D tex = null;
		while (tex == null) {
			tex = bundleManager.GetObject(typeof(Texture2D), _cardTexName, null) as Texture2D;
			yield return null;
		}
		_nullCardPara.SetActive(true);
		_colliderCharaCard.enabled = true;
		_cardTex.mainTexture = tex;
		_cardTex.MarkAsChangedLite();
		yield return null;
	}

	/// <summary>
	/// Downloads the card file once per character ID and shows it in place of the bundle texture; a
	/// failed download leaves the normal texture.
	/// </summary>
	IEnumerator LoadHiResCharaCard() {
		if (_loadedTexHiRes != null) {
			yield break;
		}
		SequenceManager.ShowOSProgressIcon(true);

		string path = string.Format("cha_2d_card_{0:D5}.scr", _cardInfo.ID);
		DeliverFileInfo info = new DeliverFileInfo("Resource/Card", path);
		bool isLoaded = false;
		WebClient wc = null;
		DataManager.accessor.downloadFile((_wc) =>
		{
			SequenceManager.ShowOSProgressIcon(false);

			// this == null uses Unity's comparison, which is true once the component is destroyed,
			// so the callback does nothing after teardown.
			if (this == null) // なぜかここで落ちる
			{
				return;
			}
			
			isLoaded = true;
			wc = _wc;
		}, info);

		// Waits for the download callback to set the flag.
		while (!isLoaded) {
			yield return new WaitForSeconds(0);
		}
		if (wc == null || wc.getLastError() != DP_RESULT.OK) {
			yield break;
		}
		// The downloaded bytes go through ServerProvider.DecodeRotData before being read as an
		// image.
		byte[] uncryptedData = ServerProvider.DecodeRotData(wc.bytes);
		wc.Dispose();
		wc = null;

		// LoadImage replaces the 1x1 placeholder size with the image's own size.
		_loadedTexHiRes = new Texture2D(1, 1, TextureFormat.RGB565, false);
		_loadedTexHiRes.LoadImage(uncryptedData);
		_nullCardPara.SetActive(true);
		_colliderCharaCard.enabled = true;
		_cardTex.mainTexture = _loadedTexHiRes;
		_cardTex.MarkAsChangedLite();
		yield return null;
	}

	/// <summary>
	/// Waits at least one frame, then keeps waiting until the bundle manager has no pending
	/// requests at all (not only this card's), and then builds the model.
	/// </summary>
	IEnumerator LoadCharaModel() {
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		int num = 1;
		do {
			yield return null;
			num = bundleManager.GetLoadRequestNum();
		} while (0 < num);

		SetCharaModel();
		yield return null;
	}
	#endregion // コルーチン

	/// <summary>
	/// Shows the model for weaponid and hides every other loaded weapon. An id that is not
	/// registered, an id of 0 or below, or a missing model changes nothing.
	/// </summary>
	private void ChangeMainWeapon(int weaponid) {
		if (_charaModel == null || _charaModel.transform == null) return;
		if (!_weaponModelList.ContainsKey(weaponid)) return;
		if (weaponid <= 0) return;
		foreach (KeyValuePair<int, GameObject> entry in _weaponModelList) {
			if (entry.Value != null) {
				if (entry.Key == weaponid) {
					entry.Value.SetActive(true);
					_weaponModelMain = entry.Value;
				}
				else {
					entry.Value.SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// CreateCharacter returns the character, the main weapon and the sub weapon, in that order.
	/// The character goes under the rotating node; the main weapon is kept only if the model has a
	/// main weapon node, where reserve weapons are also attached; everything gets the Player layer.
	/// </summary>
	private void SetCharaModel() {
		GameObject[] models = CharacterFactory.CreateCharacter(eCharaType.PLAYER, _cardInfo.ID, _cardInfo.weaponid, null);
		_charaModel = models[0];

		Transform tTemp = _charaModel.transform;
		tTemp.parent = _nullCharaModel;
		tTemp.localPosition = Vector3.zero;
		tTemp.localScale = Vector3.one;

		_nullCharaModel.localRotation = Quaternion.AngleAxis(20f, Vector3.up);
		_nullChara3d.gameObject.SetActive(true);
		_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString());
		_bSkillAnimeTimeHandle = false;		
		_timeSkillAnimeAllTime = 0.0f;		
		_timeSkillAnimePassTime = 0.0f;		

		Transform weaponNode = CharacterFactory.getMainWeaponNode(eCharaType.PLAYER, _charaModel.transform);
		if (weaponNode != null) {
			_weaponModelList[_cardInfo.weaponid] = models[1];
		} else {
			Destroy(models[1]);
			models[1] = null;
		}
		_weaponModelSub = models[2];

		if (_cardInfo.weaponReserve != null && weaponNode != null) {
			int weaponId = 0;
			GameObject weaponModel = null;
			for (int i = 0; i < _cardInfo.weaponReserve.Length; i++) {
				weaponId = _cardInfo.weaponReserve[i].weaponid;
				// Reserve ids were registered in CreateCharaModel, so the indexer finds them. Only
				// entries still null get a model, so the current weapon is not built twice.
				if (_weaponModelList[weaponId] == null) {
					weaponModel = CharacterFactory.CreateWeapon(weaponId);
					if (weaponModel != null) {
						Transform tWep = weaponModel.transform;
						tWep.parent = weaponNode;
						tWep.localPosition = Vector3.zero;
						tWep.localScale = Vector3.one;
						tWep.localRotation = Quaternion.identity;
					}
					_weaponModelList[weaponId] = weaponModel;
				}
			}
		}
		int layer = LayerMask.NameToLayer("Player");
		SetLayerRecursively(_charaModel, layer);

		// 選択中の武器を指定する
		int mainWeaponId = _weaponInfo.GetCurrentWeaponId();
		// Shows the weapon selected in WeaponInfo, which can differ from _cardInfo.weaponid until
		// a save.
		ChangeMainWeapon(mainWeaponId);
	}


	/// <summary>
	/// スペシャルスキル情報を初期化します。
	/// </summary>
	public void InitSkillInfo( charaParameter chara ) {

		// With more than one skill pattern, tabs are shown for the patterns usable now and tab 0
		// is filled from the pattern list. Otherwise the single skill from charaParameter fills
		// tab 0, and the other tabs are hidden.
		int nSkillNum			= GetSkillNum();
		// The count that decides tab mode includes patterns locked behind abilities; the number of
		// tabs shown leaves them out.
		if( 1 < nSkillNum ) {
			// SetSkillInfo returns early when the tab is already current; ShowCharaInfo sets
			// _currentSkillTab to -1 so that a new card redraws.
			SetSkillInfo( 0 );

			int nEnableSkillNum	= GetEnableSkillNum();
			for( int i=0 ; i<_nullSkillTab.Length ; ++i ){
				_nullSkillTab[ i ].SetActive( i < nEnableSkillNum );
			}
		} else {
			string name = chara.skillname;
			string info = chara.skilltext;
			int cost = chara.skill_cost;

			SetSkillText( 0 , name , info , cost );
			_currentSkillTab = 0;

			for( int i=0 ; i<_spriteSkillTabBase.Length ; ++i ){
				// The same depths that SetSkillInfo gives a selected tab.
				_spriteSkillTabBase[ i ].depth = 1;
				_labelSkillTabTitle[ i ].depth = 2;
				_labelSkillTabNum[ i ].depth = 2;
				_nullSkillTab[ i ].SetActive( 0 == i );
				_nullSkillWindow[ i ].SetActive( 0 == i );
			}
		}
	}

	/// <summary>
	/// Fills every character section from charaParameter and _cardInfo, then resets the scroll
	/// list. It needs _cardInfo set and the character present in DataManager.
	/// </summary>
	private void InitCharaInfo() {
		_nullCharaData.SetActive(true);
		_dragPanel.cachedGameObject.SetActive(true);
		for (int i = 0; i < _nullDetail.Length; i++) {
			_nullDetail[i].gameObject.SetActive(true);
		}
		_nullCommonInfo.SetActive(false);
		_nullWeaponEvoInfo.SetActive(false);

		charaParameter chara = DataManager.chara.get(_cardInfo.ID);
		_rarity = chara.rarity;
		_labelHP.text = _cardInfo.HP.ToString();
		_labelHP.color = Color.white;
		_labelAtk.text = _cardInfo.ATK.ToString();
		_labelAtk.color = Color.white;
		// スペシャル処理
		_nullCharaParam.SetActive(true);
		_nullSpCharaInfo.SetActive(false);

		string homeName = string.Empty;
		_txtLv.text = _cardInfo.LevelPerMaxText(true);
		HomeDesc home = DataManager.home.find(chara.home);
		if (home != null) {
			homeName = home.name;
		}
		_txtHome.text = homeName;
		Vector3 homePos = _txtHome.cachedTransform.localScale;
		// The home name's x scale shrinks so that scale.y times the printed width stays within
		// 102. With scale.y 24 and width 6 the product is 144, so x becomes 24*102/144 = 17.
		Vector2 textSize = _txtHome.font.CalculatePrintedSize(homeName, false, UIFont.SymbolStyle.None);
		float viewWidth = homePos.y * textSize.x;
		if (viewWidth > _maxHomeNameWidth) {
			homePos.x = homePos.y * (_maxHomeNameWidth / viewWidth);
		}
		else {
			homePos.x = homePos.y;
		}
		_txtHome.cachedTransform.localScale = homePos;

		// 限界突破数の数
		for (int nCnt = 0; nCnt < _gageLimitBreakList.Count; ++nCnt)
		{
			// Gauge rows from the previous card are destroyed before the new ones are cloned.
			Transform obj = _gageLimitBreakList[nCnt];

			GameObject.Destroy( obj.gameObject );
		}
		_gageLimitBreakList.Clear();
		_gageCurLimitBreakList.Clear();
		_gageMaxLimitBreakList.Clear();

		// 一列でゲージを収めて入られない場合。
		int maxLB = chara.limit_break;
		// One gauge row per four limit breaks, rounded up: 10 gives 2 + 1 = 3 rows, and 0 gives
		// none.
		int iLimitArrayNum = (maxLB/4) + ((maxLB%4 > 0)?1:0);
		for (int nCnt = 0; nCnt < iLimitArrayNum; ++nCnt) {
			// ゲージを列数分だけ生成
			Transform listLB =  (Transform)Instantiate( _nullLimitBreak );
			listLB.gameObject.SetActive(true);
			_gageLimitBreakList.Add( listLB );

			Transform gageMax = listLB.FindChild("G_GaugeA_0");
			_gageMaxLimitBreakList.Add( gageMax );

			Transform gageCur = listLB.FindChild("G_GaugeA_1");
			_gageCurLimitBreakList.Add( gageCur );
		}

		// オリジナルを非表示に(Instantiateしたのでここでしか非表示にできない)。
		_nullLimitBreak.gameObject.SetActive( false );

		// 二行以上になった場合調整を加えてやる。
		if( 0 < _gageLimitBreakList.Count ){
			for( int i=0; i<_gageLimitBreakList.Count; ++i ){
				Transform gageLimitBreak = _gageLimitBreakList[ i ];
				gageLimitBreak.parent		= _nullLimitBreak.parent;
				gageLimitBreak.localPosition= _nullLimitBreak.localPosition;
				gageLimitBreak.localScale	= _nullLimitBreak.localScale;
			}

			// The rows share the template's height: with 3 rows, each is scaled to 1/3 height and
			// row i moves down by 40/3 times i.
			float fScale = 1.0f / (float)iLimitArrayNum;
			for( int i=0; i<_gageLimitBreakList.Count; ++i ){
				Transform gageLimitBreak = _gageLimitBreakList[ i ];

				Vector3 adjustPos = gageLimitBreak.localPosition;
				adjustPos.y -= 40.0f * fScale * i;
				gageLimitBreak.localPosition = adjustPos;

				Vector3 adjustScale = gageLimitBreak.localScale;
				adjustScale.y *= fScale;
				gageLimitBreak.localScale = adjustScale;
			}
		}

		const int maxGaugeCountOneLine = 4;	// 一列に収まるゲージ数
		int curLB = _cardInfo.limit_break;
		// キャラのLBをゲージに反映していっている
		for( int nNumStep = 0; nNumStep < _gageLimitBreakList.Count; ++nNumStep) {
			Transform obj = _gageLimitBreakList[nNumStep];
			Transform maxObj = _gageMaxLimitBreakList[nNumStep];
			Transform curObj = _gageCurLimitBreakList[nNumStep];

			// In each row the full count and the filled count are capped at 4, and the filled
			// count is floored at 0. Max 10 and current 5 give rows of 4/4, 4/1 and 2/0, with each
			// cell 12 units wide.
			int adjMaxNum = maxLB - (nNumStep*maxGaugeCountOneLine);	// 現在の列数でのLBの個数
			int addMaxNum = ( adjMaxNum <= maxGaugeCountOneLine ) ? adjMaxNum : maxGaugeCountOneLine;	// addMaxNumは限界まで入る数か開いているマスかを表す

			int adjCurNum = curLB - (nNumStep*maxGaugeCountOneLine);	// 現在の列数でのLBの個数
			adjCurNum = adjCurNum < 0 ? 0 : adjCurNum;
			int addCurNum = ( adjCurNum <= maxGaugeCountOneLine ) ? adjCurNum : maxGaugeCountOneLine;	// addMaxNumは限界まで入る数か開いているマスかを表す

			Vector3 sizeMax = maxObj.localScale;
			sizeMax.x = 12.0f * addMaxNum;
			maxObj.localScale = sizeMax;

			Vector3 sizeCur = curObj.localScale;
			sizeCur.x = 12.0f * addCurNum;
			curObj.localScale = sizeCur;
		}

		_txtCost.text = chara.cost.ToString();

		WeaponInfo.DispType type = WeaponInfo.DispType.ParamOnly;
		if (_menuType == SideMenuType.Party ||
			_menuType == SideMenuType.ComposeBase ||
			_menuType == SideMenuType.Compose) {
			type = WeaponInfo.DispType.EnableChange;
		}
		// WeaponInfo lets the weapon be changed only from the party and compose menus.
		_weaponInfo.Initialize(gameObject, _cardInfo, type, false);

		if (type == WeaponInfo.DispType.ParamOnly) {
			_equipWeaponInfoCtr.InitEquipWeaponInfo(_cardInfo.weaponid, EquipWeaponInfoController.LockedIcon.None);
		} else {
			if( _isWeaponLocked ) {
				_equipWeaponInfoCtr.InitEquipWeaponInfo(_cardInfo.weaponid, EquipWeaponInfoController.LockedIcon.Locked);
			} else {
				_equipWeaponInfoCtr.InitEquipWeaponInfo(_cardInfo.weaponid, EquipWeaponInfoController.LockedIcon.UnLocked);
			}
		}

		Vector3 wPos = _weaponInfo.transform.localPosition;
		// Weapon panel position for the character layout; InitReinforceInfo moves it to 185 for
		// evolution cards.
		wPos.y = -53f;
		_weaponInfo.transform.localPosition = wPos;

		// スペシャルスキル画面のセットアップ
		InitSkillInfo( chara );

		InitAbilities(chara,_cardInfo);
		// ヘルパー時の次のクエストは非表示
		if (_menuType == SideMenuType.Helper) {
			_nullDetail[(int)DetailType.NextQuest].gameObject.SetActive(false);
		}
		// それ以外は合致するクエストを探して表示
		else {
			InitQuestInfo();
		}

		// プロフィールのテキスト解析がイマイチなので、苦し紛れに
		// 溢れた文字数分だけ列幅とセル高さを拡張するようにしてます。
		_txtProfile.lineWidth = 340;
		// When ReProcessText changes the wrapped text, the line width grows by 0.7 times the
		// font's x scale and the reprocessed text is shown instead.
		_txtProfile.text = chara.profile;
		string profile = _txtProfile.processedText;
		profile = StringExtensions.ReProcessText(profile);
		if( _txtProfile.processedText != profile ){
			_txtProfile.lineWidth += (int)(_txtProfile.cachedTransform.localScale.x*0.7f);
			_txtProfile.text = profile;
		}

	    string[] splitProfile = profile.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		// もともとの高さが65で、profileの行数が増えた時に行数の分だけ自動で伸びるようにする
		float profileHeight = 65f + (_txtProfile.cachedTransform.localScale.y * (splitProfile.Length-1));
		// The section height is 65 plus one font height per extra line: 4 lines at scale 26 give
		// 65 + 78 = 143.
		Vector3 tmpScale = _detailBase[(int)DetailType.Profile].localScale;
		tmpScale.y = profileHeight;
		_detailBase[(int)DetailType.Profile].localScale = tmpScale;

		string illust = chara.illustrator;
		string cv = chara.voice_artist;
		// The credits section is hidden when both the illustrator and the voice artist are empty.
		if (illust.Length > 0 || cv.Length > 0) {
			_nullDetail[(int)DetailType.ExtraInfo].gameObject.SetActive(true);
			string txtIllust = "ILLUST：" + illust;
			string txtCV = "CV：" + cv;
			_txtIllust.text = txtIllust;
			_txtCV.text = txtCV;
			// _txtIllust
			tmpScale = _txtIllust.cachedTransform.localScale;
			if (txtIllust.Length > _maxExInfoTxtNum) {
				tmpScale.x = _defExInfoFontSize * _maxExInfoTxtNum / txtIllust.Length;
			}
			else {
				tmpScale.x = _defExInfoFontSize;
			}
			_txtIllust.cachedTransform.localScale = tmpScale;
			// _txtCV
			tmpScale = _txtCV.cachedTransform.localScale;
			if (txtCV.Length > _maxExInfoTxtNum) {
				tmpScale.x = _defExInfoFontSize * _maxExInfoTxtNum / txtCV.Length;
			}
			else {
				tmpScale.x = _defExInfoFontSize;
			}
			_txtCV.cachedTransform.localScale = tmpScale;
		}
		else {
			_nullDetail[(int)DetailType.ExtraInfo].gameObject.SetActive(false);
		}

		// The BGM section appears only for a positive bgm id.
		if (chara != null && chara.bgm > 0) {
			_nullDetail[(int)DetailType.BgmInfo].gameObject.SetActive(true);
		}
		else {
			_nullDetail[(int)DetailType.BgmInfo].gameObject.SetActive(false);
		}

		// The table is laid out and the scroll reset only after every section height is set.
		ResetListPosition(true);

		if (_menuType == SideMenuType.Party || _menuType == SideMenuType.Scenario) {
			// 事前登録報酬や非公開報酬の場合はドラマボタンを非表示にする
			// 新規登録ユーザーのスタートセットの3キャラのみドラマボタンを有効にする
			// それ以外はキャラIDから条件判定
			bool newComerDrama = false;

			do {
				// A character whose first_quest is above 9 and not 40 always gets the drama
				// button; any other character needs an episode for it.
				bool tutorialDrama = ( chara.first_quest > 9 && chara.first_quest != 40 );
				if (tutorialDrama) {
					newComerDrama = true;
					break;
				}
			} while(false);

			SetDramaButtonState(newComerDrama);

			if( _menuType == SideMenuType.Party ) {
				const int _composeButtonType = (int)ButtonType.Compose;

				// Compose is offered only when no quest and no total-war target is selected.
				if( SeqMap._selectedQuestId < 0 && DataManager.totalwar.clientData.selected_target_id < 0 ){
					_menuButtons[_composeButtonType].SetActive(true);
				} else {
					_menuButtons[_composeButtonType].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Shows a material card. It hides the character sections, then either builds the
	/// weapon-evolution panel or fills the shared caption from the reinforce or limit-break table,
	/// setting _rarity from the same record.
	/// </summary>
	private void InitReinforceInfo() {
		_nullChara3d.SetActive(false);
		_nullCharaData.SetActive(false);
		_dragPanel.cachedGameObject.SetActive(false);
		_labelHP.text = string.Empty;
		_labelAtk.text = string.Empty;
		for (int i = 0; i < _nullDetail.Length; i++) {
			_nullDetail[i].gameObject.SetActive(false);
		}
		_menuButtons[(int)ButtonType.PlayDrama].SetActive(false);
		_menuButtons[(int)ButtonType.Compose].SetActive(false);

		string caption = string.Empty;
		string evoDesc = string.Empty;
		string evoDescPrivate = string.Empty;
		string evoDescMaterial = string.Empty;
		float textSize = 0f;
		if (_cardInfo.type == CardType.WeaponEvolve) {
			_nullCommonInfo.SetActive(false);
			_nullWeaponEvoInfo.SetActive(true);
			_weaponInfo.Initialize(gameObject, _cardInfo, WeaponInfo.DispType.ParamOnly, (_weaponRecipeData!=null));
			if(_weaponRecipeData != null) {
				// Index 2 is ButtonType.Lock; recipe views hide it.
				_menuButtons[2].SetActive(false);
			}

			Vector3 wPos = _weaponInfo.transform.localPosition;
			// The weapon panel sits higher for evolution cards.
			wPos.y = 185f;
			_weaponInfo.transform.localPosition = wPos;

			int evoId = _cardInfo.ID;
			weaponEvolve evo = DataManager.weapon.getEvolve(evoId);
			if (evo != null) {
				evoDesc = CreateWeaponEvoCardProfile(evo);
				evoDescPrivate = CreateWeaponEvoCardPrivateInfo(evo, out textSize);
				evoDescMaterial = CreateWeaponEvoCardMaterialInfo(_weaponRecipeData);
				_rarity = evo.rarity;
			}
			_txtWeaponEvoInfo.text = evoDesc;
			_txtWeaponEvoPrivateInfo.text = evoDescPrivate;
			_txtWeaponEvoMaterialInfo.text = evoDescMaterial;
			Vector3 privateScale = _txtWeaponEvoPrivateInfo.cachedTransform.localScale;
			privateScale.x = textSize;
			_txtWeaponEvoPrivateInfo.cachedTransform.localScale = privateScale;

			// 各テキストの位置と背景の高さを調節する
			Vector3 baseScale = _weaponEvoInfoBase.localScale;
			// Texts are stacked from the top, material list first, then description, then
			// characters, using offsetY. The background starts at 20, grows with each shown text
			// and is at least 289. A 3-row material list at scale 30 adds 120 and a 6-row
			// description adds 120, so 260 is raised to 289.
			float baseHeight = 20f;
			float offsetY = 0f;
			if (_txtWeaponEvoMaterialInfo.text.Length > 0) {
				Vector3 matPos = _txtWeaponEvoMaterialInfo.cachedTransform.localPosition;
				matPos.y = -offsetY;
				_txtWeaponEvoMaterialInfo.cachedTransform.localPosition = matPos;
				int matRowNum = _txtWeaponEvoMaterialInfo.processedText.Split('\n').Length;
				float matHeight = _txtWeaponEvoMaterialInfo.cachedTransform.localScale.y * (matRowNum + 1);
				baseHeight += matHeight;
				offsetY += matHeight;
			}
			if (_txtWeaponEvoInfo.text.Length > 0) {
				Vector3 infoPos = _txtWeaponEvoInfo.cachedTransform.localPosition;
				infoPos.y = -offsetY;
				_txtWeaponEvoInfo.cachedTransform.localPosition = infoPos;
				int infoRowNum = _txtWeaponEvoInfo.processedText.Split('\n').Length;
				float infoHeight = _txtWeaponEvoInfo.cachedTransform.localScale.y * (infoRowNum - 2);
				baseHeight += infoHeight;
				offsetY += infoHeight;
			}
			if (_txtWeaponEvoPrivateInfo.text.Length > 0) {
				Vector3 privatePos = _txtWeaponEvoPrivateInfo.cachedTransform.localPosition;
				privatePos.y = -offsetY;
				_txtWeaponEvoPrivateInfo.cachedTransform.localPosition = privatePos;
				int privateRowNum = _txtWeaponEvoPrivateInfo.processedText.Split('\n').Length;
				float privateHeight = _txtWeaponEvoPrivateInfo.cachedTransform.localScale.y * (privateRowNum + 1);
				baseHeight += privateHeight;
				offsetY += privateHeight;
			}
			if (baseHeight < 289f) {
				baseHeight = 289f;
			}
			baseScale.y = baseHeight;
			_weaponEvoInfoBase.localScale = baseScale;
			// The collider is refitted to the panel's widgets and set to z -1, as
			// ResetListPosition does for the table.
			NGUITools.AddWidgetCollider(_nullWeaponEvoInfo);
			BoxCollider evoCollider = _nullWeaponEvoInfo.GetComponent<Collider>() as BoxCollider;
			Vector3 evoCenter = evoCollider.center;
			evoCenter.z = -1f;
			evoCollider.center = evoCenter;
			// The blacksmith marker appears when the card has bp data.
			if (_cardInfo.bp != null) {
				_nullBlackSmith.SetActive(true);
			}
		}
		else {
			_nullCommonInfo.SetActive(true);
			_nullWeaponEvoInfo.SetActive(false);
			if (_cardInfo.type == CardType.CharaReinforce) {
				int cid = _cardInfo.ID;
				charaReinParam chara = DataManager.chara.getReinforce(cid);
				if (chara != null) {
					caption = chara.profile;
					_rarity = chara.rarity;
				}
			}
			else if (_cardInfo.type == CardType.WeaponReinforce) {
				int cid = _cardInfo.ID;
				weaponReinforce weap = DataManager.weapon.getReinforce(cid);
				if (weap != null) {
					caption = weap.profile;
					_rarity = weap.rarity;
				}
			}
			else if (_cardInfo.type == CardType.CharaLimitBreak) {
				int id = (int)_cardInfo.ID;
				charaLimitBreakParam param = DataManager.chara.getLimitBreak(id);
				if (param != null) {
					caption = param.profile;
					_rarity = param.rarity;
				}
			}
			_txtCommonInfo.text = caption;

			// キャラのLB開放は期間が存在するためそれに合わせてメッセージ処理
			if( _cardInfo.type == CardType.CharaLimitBreak ){
				charaLimitBreakParam param = DataManager.chara.getLimitBreak(_cardInfo.ID);
				// The period text appears only when a start or end time is set, and each time is
				// printed only when it is non-zero.
				if( null != param && (param.start_time != 0 || param.end_time != 0 ) ) {
					_txtExpiration.cachedGameObject.SetActive( true );
					
					System.DateTime start_time	= DataManager.getDateTime( param.start_time );
					System.DateTime end_time	= DataManager.getDateTime( param.end_time );
						
					string expiration			= "使用期間\n";
					if( 0 != param.start_time ) {						
						expiration += string.Format ( "{0:D4}年{1:D2}月{2:D2}日 {3:D2}時{4:D2}分から\n" ,
													 start_time.Year , start_time.Month , start_time.Day , 
													 start_time.Hour , start_time.Minute );
					}
					if( 0 != param.end_time ) {
						expiration += string.Format ( "{0:D4}年{1:D2}月{2:D2}日 {3:D2}時{4:D2}分まで\n" , 
													 end_time.Year , end_time.Month , end_time.Day , 
													 end_time.Hour , end_time.Minute );
					}
					_txtExpiration.text = expiration;
				} else {
					_txtExpiration.cachedGameObject.SetActive( false );
				}
			}else {
				_txtExpiration.cachedGameObject.SetActive( false );
			}

			// Colliders are refitted to the new text before the table is laid out.
			NGUITools.AddWidgetCollider(_txtCommonInfo.cachedGameObject);
			NGUITools.AddWidgetCollider(_txtExpiration.cachedGameObject);

			_tableCommonInfo.Reposition();
		}
	}

	/// <summary>
	/// Alchemy materials get a fixed notice. Other evolutions describe the target weapon with its
	/// rank and type condition, and add a job condition when equip_type names a single job.
	/// </summary>
	private string CreateWeaponEvoCardProfile(weaponEvolve evo) {
		string caption = string.Empty;

		if(evo != null && evo.IsAlchemyMaterial()) {
			caption = "[DDDD00]武器錬金用の素材アイテムです。[-]\n";
			caption += "\n";
			caption += "装備する事はできません。";
		}else {
			// 武器情報を取得
			weaponParameter targetWeap = DataManager.weapon.get(evo.evol_dst);

			// ランク
			caption = _weaponRankName[targetWeap.rank] + "ランク武器\n";
			// 名称
			caption += "「" + targetWeap.name + "」に\n";
			caption += "進化させます。\n\n";
			caption += "[DDDD00]【進化条件】\n";
			// 必要ランク
			caption += (" " + _weaponRankName[evo.rank_limit] + "ランク以上　" +
				_weaponTypeName[(int)targetWeap.type] + "タイプ[-]");

			// キャラ条件
			string charaName = string.Empty;
			// Each usable character found adds only a line break here, so the character heading
			// appears when at least one exists; CreateWeaponEvoCardPrivateInfo lists the names.
			if (evo.usable != null && 0 < evo.usable.Length) {
				charaParameter targetChara = null;
				for (int i = 0; i < evo.usable.Length; ++i) {
					if (evo.usable[i] <= 0) {
						continue;
					}
					targetChara = DataManager.chara.get(evo.usable[i]);
					if (targetChara != null) {
						charaName += "\n";
					}
				}
			}

			// キャラが装備可能である場合のみ表記
			if (charaName.Length > 0) {
				caption += ("\n[99FF00]【キャラクター条件】");
				caption += (charaName + "[-]");
			}

			// 職業が装備可能である場合のみ表記
			if (targetWeap.equip_type >= 0 && targetWeap.equip_type != JOB_TYPE.ALMIGHTY) {
				// Negative equip types and ALMIGHTY add no job line.
				caption += ("\n[99FF00]【職業条件】\n");
				caption += ("　　" + _jobTypeName[(int)targetWeap.equip_type] + "のみ[-]");
			}
		}
		
		return caption;
	}

	/// <summary>
	/// Lists each usable character by title and name. textSize drops from 30 to 25 when any title
	/// plus name reaches 15 characters. Alchemy materials return empty text.
	/// </summary>
	private string CreateWeaponEvoCardPrivateInfo(weaponEvolve evo, out float textSize) {
		string supplement = string.Empty;
		textSize = 30f;
		if(evo.IsAlchemyMaterial()) {
			return supplement;
		}

		// キャラ条件
		string charaName = string.Empty;
		if (evo.usable != null && 0 < evo.usable.Length) {
			charaParameter targetChara = null;
			for (int i = 0; i < evo.usable.Length; ++i) {
				if (evo.usable[i] <= 0) {
					continue;
				}
				targetChara = DataManager.chara.get(evo.usable[i]);
				if (targetChara != null) {
					charaName += ("\n " + targetChara.title + targetChara.name);
					int charaStrNum = targetChara.title.Length + targetChara.name.Length;
					if(charaStrNum >= 15) {
						textSize = 25f;
					}
				}
			}
		}

		// 独占装備武器が存在する場合のみ、その旨を表記する
		if (charaName.Length > 0) {
			supplement += ("[99FF00]");
			supplement += (charaName + "[-]");
		}

		return supplement;
	}

	/// <summary>
	/// Writes one line per recipe slot, numbered from 1, so two slots give lines for slot 1 and
	/// slot 2. Returns empty text when there is no recipe.
	/// </summary>
	private string CreateWeaponEvoCardMaterialInfo(WeaponRecipeData data) {
		string matInfo = string.Empty;
		if( null == data ) {
			return matInfo;
		}

		matInfo += NGUIFontColorTag.green;
		matInfo += "【必要素材】\n";
		for(int i=0 ; i<data.materials.Length ; ++i ){
			WeaponRecipeSlotData matData = data.materials[ i ];
			string cateName = DataManager.weaponRecipe.GetCategoryName( matData.usable_category );
			matInfo += string.Format( "スロット{0}「{1}」{2}個\n" , ( i + 1 ) , cateName , matData.required_num );
		}
		matInfo += "で作成できます。";
		matInfo += NGUIFontColorTag._end;

		return matInfo;
	}

	/// <summary>
	/// Lays out the table. With posReset it also scrolls back to the top by moving the panel by the
	/// negative of its current offset, and refits the table collider at z -1.
	/// </summary>
	private void ResetListPosition(bool posReset) {
		_infoTable.Reposition();
		_dragPanel.DisableSpring();
		if (posReset) {
			Vector3 relativePos = _dragPanel.cachedTransform.localPosition;
			relativePos *= -1f;
			_dragPanel.MoveRelative(relativePos);
			NGUITools.AddWidgetCollider(_infoTable.gameObject);
			BoxCollider tableCollider = _infoTable.GetComponent<Collider>() as BoxCollider;
			Vector3 tableCenter = tableCollider.center;
			tableCenter.z = -1f;
			tableCollider.center = tableCenter;
		}
	}

	private void InitAbilities(charaParameter chara,CardInfo cardInfo) {
		// Always opens on the normal ability tab.
		SetAbirityTab(AbilityTab.Ability);

		// アビリティを表示
		InitAbility(chara);

		// 武器のアビリティを表示
		weaponParameter weapon = DataManager.weapon.get(_cardInfo.weaponid);
		InitAbilityWeapon(weapon);

		// 所属とキャラ用ジョブタイプからサポーターを表示
		JOB_TYPE jobType = chara.jobtype;
		InitSupporter(chara.home , jobType);
		
		InitKizunaAbility(chara,cardInfo);
	}
	
	/// <summary>
	/// Fills ability slots from the character's ability list, starting at index 1, and marks the
	/// ones found in the card's equipped list. Slots left over are shown empty and cannot be
	/// touched.
	/// </summary>
	private void InitAbility(charaParameter chara) {
		int[] skillIDs = _cardInfo.skillid;
		int[] supIDs = chara.skillid;
		UILabel[] labels;
		skillParameter skill = null;
		int iconIdx = 0;
		bool isEquip = false;
		Color valueColor = Color.white;
		string aniInfo = string.Empty;

		for (int i = 1; i < supIDs.Length; i++) {	// supIDs[0]はダミーデータになってる
			if (iconIdx >= _abilityIcon.Length) {
				break;
			}
			if (supIDs[i] <= 0) {
				continue;
			}
			skill = DataManager.skill.get(supIDs[i]);
			if (skill == null) {
				continue;
			}
			_nullAbilityItem[iconIdx].SetActive(true);
			labels = _nullAbilityItem[iconIdx].GetComponentsInChildren<UILabel>(true);

			valueColor = Color.white;
			isEquip = false;
			if (skillIDs != null) {
				for (int j = 0; j < skillIDs.Length; j++) {
					if (skillIDs[j] == supIDs[i]) {
						isEquip = true;
						break;
					}
				}
			}
			// The parent's name carries what SelectAbility parses: slot index, skill id and equip
			// flag. Index 2 with skill 37 equipped gives 2_Ability_0037_T.
			aniInfo = i + "_";	// 2→1→0の順にソートするために、i+_を先頭につける
			aniInfo += string.Format("Ability_{0:D4}_", skill.skillid);
			if (isEquip) {
				_abilityIcon[iconIdx].spriteName = "main_gui_but_ability_01";
				aniInfo += "T";
			}
			else {
				_abilityIcon[iconIdx].spriteName = "main_gui_but_ability_00";
				valueColor = _disableColTxt;
				aniInfo += "F";
			}
			_abilityIcon[iconIdx].MakePixelPerfect();
			_abilityIcon[iconIdx].cachedTransform.parent.name = aniInfo;
			// In the helper menu, abilities the card lacks cannot open their detail.
			if (!isEquip && _menuType == SideMenuType.Helper) {
				_abilityIcon[iconIdx].cachedTransform.parent.GetComponent<Collider>().enabled = false;
			}
			else {
				_abilityIcon[iconIdx].cachedTransform.parent.GetComponent<Collider>().enabled = true;
			}

			// The data stores line breaks as a backslash and n; these become real breaks, and the
			// longest line decides the font scale.
			string name = skill.name.Replace("\\n", "\n");
			int charLen = 0;
			string[] tmpName = name.Split('\n');
			for (int j = 0; j < tmpName.Length; ++j) {
				if (tmpName[j].Length > charLen) {
					charLen = tmpName[j].Length;
				}
			}

			for (int i_label = 0; i_label < labels.Length; i_label++) {
				if (labels[i_label] == null) {
					continue;
				}
				labels[i_label].text = name;

				// 文字色をセット
				if(labels[i_label].name == "Detail") {
					labels[i_label].color = valueColor;
				}

				// ここでアビリティの文字サイズを修正しています(64で8文字になる計算です)。
				Vector3 tmpScale = labels[i_label].cachedTransform.localScale;
				if (charLen > _maxAbilityTxtNum) {
					tmpScale.x = _defAbilityFontSize - ((charLen - _maxAbilityTxtNum)*3);
				}
				else {
					tmpScale.x = _defAbilityFontSize;
				}
				labels[i_label].cachedTransform.localScale = tmpScale;
			}

			iconIdx++;
		}

		// Leftover slots get the empty sprite and no touch.
		for (int i = iconIdx; i < _abilityIcon.Length; i++) {
			_abilityIcon[i].spriteName = "main_gui_but_ability_02";
			_abilityIcon[i].MakePixelPerfect();
			_nullAbilityItem[i].SetActive(false);
			_abilityIcon[i].cachedTransform.parent.GetComponent<Collider>().enabled = false;
		}
	}

	/// <summary>
	/// The weapon ability slot's name starts with 3_. Without a skill it is 3_Ability_F, which
	/// SelectAbility cannot parse and treats as a request to close the window.
	/// </summary>
	private void InitAbilityWeapon(weaponParameter weapon) {
		skillParameter skill = null;
		bool isEquip = false;
		Color valueColor = Color.white;
		string aniInfo = string.Empty;

		if (weapon != null) {
			skill = DataManager.skill.get(weapon.skill);
		}
		if (skill != null && weapon.skill > 0) {
			isEquip = true;
			_weaponAbilityIcon.spriteName = "main_gui_but_ability_01";
			_weaponAbilityIcon.color = Color.white;
			valueColor = Color.white;
			aniInfo = string.Format("3_Ability_{0:D4}_T", skill.skillid);
		}
		else {
			isEquip = false;
			_weaponAbilityIcon.spriteName = "main_gui_but_ability_00";
			_weaponAbilityIcon.color = _disableColIcon;
			valueColor = _disableColTxt;
			if (skill != null) {
				aniInfo = string.Format("3_Ability_{0:D4}_F", skill.skillid);
			}
			else {
				aniInfo = "3_Ability_F";
			}
		}
		_weaponAbilityIcon.cachedTransform.parent.name = aniInfo;
		// The slot can be touched only when the weapon has a skill.
		_weaponAbilityIcon.cachedTransform.parent.GetComponent<Collider>().enabled = isEquip;

		string name = "Weapon\nAbility";
		if (isEquip) {
			name = skill.name.Replace("\\n", "\n");
		}
		int charLen = 0;
		string[] tmpName = name.Split('\n');
		for( int i=0 ; i<tmpName.Length ; ++i ){
			if( tmpName[ i ].Length > charLen ){
				charLen = tmpName[ i ].Length;
			}
		}

		for (int i = 0; i < _weaponAbilityName.Length; i++) {
			_weaponAbilityName[i].text = name;

			// 文字色をセット
			if(i == 0){
				_weaponAbilityName[i].color = valueColor;
			}

			// ここでアビリティの文字サイズを修正しています(64で8文字になる計算です)。

			Vector3 tmpScale = _weaponAbilityName[i].cachedTransform.localScale;
			if (charLen > _maxAbilityTxtNum) {
				tmpScale.x = _defAbilityFontSize - ((charLen - _maxAbilityTxtNum)*3);
			}
			else {
				tmpScale.x = _defAbilityFontSize;
			}
			_weaponAbilityName[i].cachedTransform.localScale = tmpScale;
		}
	}

	/// <summary>
	/// The ability section height is 115 plus the height the supporter controller reports. A
	/// supporter also adds its cost to the cost label in green.
	/// </summary>
	private void InitSupporter(int baseHomeId ,JOB_TYPE baseJobType ) {
		float supporterSize = 115;	// 下準備
		Vector3 tmpScale = _detailBase[(int)DetailType.Ability].localScale;
		supporterSize += _supporterCtr.Initialize(_supporterInfo , baseJobType );
		if (_supporterInfo != null) {
			charaParameter chara = DataManager.chara.get(_supporterInfo.ID);
			_supporterDetailCtr.Initialize(_supporterInfo, chara , baseHomeId , baseJobType );
			// Runs after InitCharaInfo has set the base cost, so the label reads, for example,
			// 12+3.
			_txtCost.text += NGUIFontColorTag.green + "+" + chara.sup_cost;
		}
		tmpScale.y = supporterSize;
		_detailBase[(int)DetailType.Ability].localScale = tmpScale;
	}

	/// <summary>
	/// Hidden, with an assertion, when data is missing; hidden while supporter skills are locked or
	/// when the character's sup1 has no ability.
	/// </summary>
	private void InitKizunaAbility(charaParameter chara,CardInfo cardInfo) {
		if (chara == null || cardInfo == null) {
			DebugUtils.Assert(chara != null, "chara is null!");
			DebugUtils.Assert(cardInfo != null, "cardInfo is null!");
			_kizunaAbility.SetActive(false);
			return;
		}

		// スーパーサポートの開放状態により、絆スキルを見せるかどうか
		if(!PartyManager.IsSupporterSkillOpen()) {
			_kizunaAbility.SetActive(false);
			return;
		}
		
		supAbilityParameter param = DataManager.superterAbility.get(chara.sup1);
		if(param == null ||
		   param.ability_id <= 0) {
			_kizunaAbility.SetActive(false);
		}
		else {
			_kizunaAbility.SetActive(true);
			string abilityName 	= param.name;
			string abilityInfo 	= param.text.Replace("\\n", "\n");
			SetKizunaAbility(abilityName, abilityInfo, chara.jobtype,cardInfo.lv);
		}
	}
	/// <summary>
	/// 絆アビリティ表示設定
	/// </summary>
	/// <param name="abilityName">アビリティ名</param>
	/// <param name="abilityInfo">アビリティタイプ</param>
	/// <param name="jobtype">キャラのジョブタイプ</param>
	private void SetKizunaAbility(string abilityName , string abilityInfo , JOB_TYPE jobtype,int level) {
		// Icon indexed by job type. Names over 14 characters scale to 420/length, so 20 characters
		// give 21.
		_kizunaIcon.spriteName = JobIconTable[(int)jobtype];
		_kizunaIcon.MakePixelPerfect();

		Vector3 tmpScale = _kizunaName.cachedTransform.localScale;
		if (abilityName.Length > 14) {
			tmpScale.x = (420f / abilityName.Length);
		} else {
			tmpScale.x = 30f;
		}

		_kizunaName.cachedTransform.localScale = tmpScale;

		// A level at or above PartyManager._supporterReqLv, or the Scenario menu, shows the
		// ability as usable. Otherwise the blur covers it and a level notice is put in front of
		// the text.
		bool levelFlag = ((level >= PartyManager._supporterReqLv) || _menuType == SideMenuType.Scenario);

		if (levelFlag) {
			// 絆表示中
			_kizunaFilter.SetActive(false);
			abilityName = "[F68422]" + abilityName + NGUIFontColorTag._end;
			abilityInfo = "[C1FFEE]" + abilityInfo + NGUIFontColorTag._end;
 		} else {
			// 絆非表示中
			_kizunaFilter.SetActive(true);
			abilityName = "[6B3222]" + abilityName + NGUIFontColorTag._end;
			abilityInfo = "[EA1111]Lv.40で使用可能" + NGUIFontColorTag._end + "\n[6B8484]" + abilityInfo + NGUIFontColorTag._end;
		}

		_kizunaDetail.lineWidth = 340;
		_kizunaName.text = abilityName;
		_kizunaDetail.text = abilityInfo;

		string abilityDetail = _kizunaDetail.processedText;
		abilityDetail = StringExtensions.ReProcessText(abilityDetail);
		if( _kizunaDetail.processedText != abilityDetail ){
			_kizunaDetail.lineWidth += (int)(_kizunaDetail.cachedTransform.localScale.x*0.7f);
			_kizunaDetail.text = abilityDetail;
		}
        string[] splitProfile = abilityDetail.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        // 背景の高さの調整部分
		float height = (65f + 30f) + (_kizunaDetail.cachedTransform.localScale.y * (splitProfile.Length - 1));
		// The background is 95 and the blur 82, each plus one font height per extra line: 3 lines
		// at scale 26 give 147 and 134.
		float filterHeight = (65f + 17f) + (_kizunaDetail.cachedTransform.localScale.y * (splitProfile.Length - 1));

		// 背景の高さを調節する
		tmpScale = _kizunaBase.transform.localScale;
		tmpScale.y = height;
		_kizunaBase.transform.localScale = tmpScale;

		// ぼかしの高さを調節する
		tmpScale = _kizunaFilter.transform.localScale;
		tmpScale.y = filterHeight;
		_kizunaFilter.transform.localScale = tmpScale;
	}
#region クエスト処理
	/// <summary>
	/// Finds the first uncleared quest across the character's episodes, in order, and shows it. If
	/// an uncleared quest has no progress digest, the rest of that episode is skipped. When none is
	/// found the section is hidden and _playableQuestId stays -1.
	/// </summary>
	private void InitQuestInfo() {
		bool questFlag = false;
		_playableQuestId = -1;

		EpisodeInfo[] epi = DataManager.episode.getCharaEpisode(_cardInfo.ID);
		// なんらかのクエストがある場合のみ処理
		if (epi != null) {
			int[] qid;
			bool isCleared = false;
			foreach (EpisodeInfo n in epi) {
				qid = n.quest;
				if (qid == null) {
					continue;
				}
				for (int i = 0; i < qid.Length; i++) {
					isCleared = DataManager.quest.isCleared(qid[i]);
					if (!isCleared) {
						QuestDigest digest = DataManager.quest.getDigestProgress(qid[i]);
						if (digest == null) {
							break;
						}
						SetNextQuestInfo(digest);
						questFlag = true;
						break;
					}
				}
				if (questFlag) {
					break;
				}
			}
		}

		// 表示できるクエストがなかったら非表示
		if (!questFlag) {
			_nullDetail[(int)DetailType.NextQuest].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The &amp;&amp; binds first, so the party menu shows the button only when there is no target
	/// party. The tutorial always hides it. Returns whether it is shown.
	/// </summary>
	private bool UpdateGoBtn() {
		bool goBtnFlag = false;
		if( SequenceManager.IsTutorial() ) {
			_goQuestBtn.cachedGameObject.SetActive(false);
		}else if (_menuType == SideMenuType.Party && SeqParty._targetPartyIdx < 0 ||
			_menuType == SideMenuType.Compose ||
			_menuType == SideMenuType.ComposeBase ||
			_menuType == SideMenuType.Scenario ||
			_menuType == SideMenuType.Searcher) {
			_goQuestBtn.cachedGameObject.SetActive(true);
			goBtnFlag = true;
		} else {
			_goQuestBtn.cachedGameObject.SetActive(false);
		}
		return goBtnFlag;
	}

	/// <summary>
	/// A playable quest shows its place and can enable the go button. Otherwise a condition list is
	/// built from the unreached place, prerequisite quests, the level and other characters. The
	/// section height is 95, plus the extra text rows, plus 125 when icons show.
	/// </summary>
	private void SetNextQuestInfo(QuestDigest quest) {
		const float questSize = 95f;
		_nullDetail[(int)DetailType.NextQuest].gameObject.SetActive(true);
		_questName.text = quest.name;
		float resize = questSize;
		bool goBtnFlag = UpdateGoBtn();
		_isGoButtonActive = false;

		daAreaInfo area = DataManager.map.getAreaInfo(quest.area_id);
		daPlaceInfo place = area.getPlace(quest.place_id);
		// A place counts as reached only if its area is not capped and the place is enabled.
		bool isPlaceUnlocked = (!area.isCapped) && place.enable;
		bool isPlayable = false;
		
		// エリア、タウンが解放されてたらそのクエストが実行可能かどうか
		if (isPlaceUnlocked) {
			isPlayable = DataManager.quest.isPlayable(quest.quest_id);
		}

		if (isPlayable) {
			_nullCharaIcon.SetActive(false);
			_questInfo.text = "場所：" + place.name;
			_playableQuestId = quest.quest_id;
			if (goBtnFlag) {
				_goQuestBtn.cachedGameObject.GetComponent<Collider>().enabled = true;
				_goQuestBtn.UpdateColor(true, true);
				_isGoButtonActive = true;
			}
		}
		else {
			QuestDigestFlag flag = quest.flag;
			string msg = "【クエスト条件】\n";
			string separator = string.Empty;
			if (isPlaceUnlocked == false) {
				msg += separator + "◆「" + place.name + "」へ到達";
				separator = "\n";
			}
			if( flag.quest != null ){
				QDFlagQuest[] qs = flag.quest;

				for( int k = 0 ; k < qs.Length ; ++k )
				{
					if(qs[k].type == (int)_PRMCLEAR_QUEST_.MAINQUEST)
					{
						EpisodeDesc desc = DataManager.episode.getEpisodeDesc( qs[k].qid );

						msg += separator + "◆ メインストーリー\n";
						msg += " 　" + desc.name + "「第" + (desc.step + 1) + "話」をクリア";
					}
					else if(qs[k].type == (int)_PRMCLEAR_QUEST_.GAIDEN)
					{
						EpisodeDesc desc = DataManager.episode.getEpisodeDesc( qs[k].qid );
						
						msg += separator + "◆ 外伝\n";
						msg += " 　" + desc.name + "「第" + (desc.step + 1) + "話」をクリア";
					}
					else if(qs[k].type == ((int)_PRMCLEAR_QUEST_.EPISODE)) {
						EpisodeDesc desc = DataManager.episode.getEpisodeDesc( qs[k].qid );
						 QuestDigest qd = DataManager.quest.findDigest( qs[k].qid );

						if( desc.id == _cardInfo.ID ) {
							msg += separator + "◆ " + desc.name + "\n";
						}else{
							charaParameter charaParam = DataManager.chara.get( desc.id );
							msg += separator + "◆ " + desc.name + " / " + charaParam.name + "\n";
						}
						msg += " 　" + "「" + qd.name + "」をクリア";
					}
					else if(qs[k].type == ((int)_PRMCLEAR_QUEST_.CHAINSTORY)) {
						EpisodeDesc desc = DataManager.episode.getEpisodeDesc( qs[k].qid );
						QuestDigest qd = DataManager.quest.findDigest( qs[k].qid );

						msg += separator + "◆ チェインストーリー\n";
						msg += " 　" + desc.name + "\n";
						msg += " 　" + "「" + qd.name + "」をクリア";
					}
					else
					{// 通常クエスト
						QuestDigest qd = DataManager.quest.findDigest( qs[k].qid );
						msg += separator + "◆ クエスト\n";
						msg += " 　" + "「" + qd.name + "」をクリア";
					}
				
					// The first condition has no leading break; later ones do.
					separator = "\n";
				}
			}


			int num = 0;
			int[] ids = new int[2];
			if (flag.chara != null) {
				QDFlagChara[] cs = flag.chara;
				int cid = _cardInfo.ID;
				for (int i = 0; i < cs.Length; i++) {
					// An entry for this character adds a level line when the level is above 1; up
					// to two other characters are kept for the icons.
					if (cs[i].cid == cid) {
						if (cs[i].lv > 1) {
							msg += separator + "◆ 必要Lv：" + cs[i].lv;
						}
					}
					else if (num < 2) {
						ids[num] = cs[i].cid;
						num++;
					}
				}
			}
			_questInfo.text = msg;
			int rowNum = _questInfo.processedText.Split('\n').Length;
			float profileHeight = _questInfo.cachedTransform.localScale.y * (rowNum-1);
			resize += profileHeight;

			if (num == 0) {
				_nullCharaIcon.SetActive(false);
			}
			else {
				_nullCharaIcon.SetActive(true);
				AssetBundleManager bundleManager = AssetBundleManager.Get();
				string bundleName = "Bundle/Card_Icon";
				for (int i = 0; i < _questCharaIcon.Length; i++) {
					_questCharaIcon[i].enabled = false;
					if (i < num) {
						_questIconName[i] = string.Format("cha_2d_icon_{0:D5}", ids[i]);
						// An icon that already shows the right texture is enabled at once, and its
						// name is cleared so SetQuestCharaIcon skips it.
						if ((_questCharaIcon[i].mainTexture != null) &&
						    (_questCharaIcon[i].mainTexture.name == _questIconName[i])) {
							_questCharaIcon[i].enabled = true;
							_questIconName[i] = string.Empty;
						}
						else {
							bundleManager.LoadRequest(typeof(Texture2D), bundleName, _questIconName[i]);
						}
						if (DataManager.user.player.IsOwnedCard(ids[i])) {
							_questCharaIcon[i].color = Color.white;
						}
						else {
							_questCharaIcon[i].color = Color.gray;
						}
					}
					else {
						_questIconName[i] = string.Empty;
					}
				}
				StartCoroutine("SetQuestCharaIcon");

				Vector3 localPos = _nullCharaIcon.transform.localPosition;
				// Icons go 15 below the text, so a resize of 155 puts them at -170, and 125 more
				// is added to the height.
				localPos.y = -resize - 15;
				_nullCharaIcon.transform.localPosition = localPos;
				resize += 125;
			}
			if (goBtnFlag) {
				// When the quest cannot be played, the go button stays disabled.
				_goQuestBtn.isEnabled = false;
				_goQuestBtn.UpdateColor(false,true);
			}
		}
		Vector3 tmpScale = _detailBase[(int)DetailType.NextQuest].localScale;
		tmpScale.y = resize;
		_detailBase[(int)DetailType.NextQuest].localScale = tmpScale;
	}

	/// <summary>
	/// Loads the pending icons one after another, polling each one every frame, with no timeout.
	/// </summary>
	IEnumerator SetQuestCharaIcon() {
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D icon = null;
		for (int i = 0; i < _questIconName.Length; i++) {
			if (_questIconName[i].Length == 0) {
				continue;
			}
			icon = null;
			while (icon == null) {
				icon = bundleManager.GetObject(typeof(Texture2D), _questIconName[i], null) as Texture2D;
				yield return null;
			}
			_questCharaIcon[i].mainTexture = icon;
			_questCharaIcon[i].enabled = true;
			yield return null;
		}
		yield return null;
	}
	#endregion // クエスト処理

	#region ボタン処理
	/// <summary>
	/// Toggles the weapon window and closes the other windows; weapon-evolve cards keep it as it
	/// is.
	/// </summary>
	private void SelectWeaponInfo() {
		// 武器進化の場合は開かない
		if( _cardInfo != null &&
			_cardInfo.type == CardType.WeaponEvolve ) {
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_weaponInfo.Toggle();
		if (_subWindow.IsWindowOpen()) {
			_subWindow.Toggle();
		}
		if (_supporterDetailCtr.IsWindowOpen()) {
			_supporterDetailCtr.Toggle();
		}
		CloseDramaSelectWindow();
	}

	/// <summary>
	/// Parses the tapped slot's object name from the right: 2_Ability_0037_T gives flag T, skill 37
	/// and index 2. For a slot that is not equipped, outside the helper menu, it looks up the
	/// append-skill quest whose idx equals that index, so the window can show how to get the
	/// ability.
	/// </summary>
	private void SelectAbility(GameObject obj) {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string name = obj.name;
		int idx = name.LastIndexOf('_');
		string flag = name.Substring(idx + 1);
		name = name.Substring(0, idx);
		idx = name.LastIndexOf('_');
		string val = name.Substring(idx + 1);
		int skillId = 0;
		bool success = int.TryParse(val, out skillId);
		if (!success) {
			if (_subWindow.IsWindowOpen()) {
				_subWindow.Toggle();
			}
			return;
		}

		string num = name.Substring(0, name.IndexOf('_'));
		int num_int = 1;
		success = int.TryParse(num, out num_int);
		
		if (!success) {
			if (_subWindow.IsWindowOpen()) {
				_subWindow.Toggle();
			}
			return;
		}
		
		bool isEquip = false;
		QuestDigest qDigest = null;
		if (flag == "T") {
			isEquip = true;
		} else {
			if (_menuType != CharaInfo.SideMenuType.Helper) {
				QuestDigest[] allAppendSkill = DataManager.quest.findAppendSkill ( _cardInfo.ID );
				if( null != allAppendSkill ) {
					for( int i=0 ; i<allAppendSkill.Length ; ++i ){
						if( allAppendSkill[ i ].append_skill.idx != num_int ){
							continue;
						}
						qDigest = allAppendSkill[ i ];
						break;
					}
				}
			}
		}

		// Tapping the same skill while the window is open closes it; a different skill leaves it
		// open with the new content.
		int tmpID = _subWindow.GetCurrentSkillID();
		_subWindow.InitAbilityDetail(DataManager.skill.get(skillId), qDigest, isEquip);
		if (_subWindow.IsWindowOpen()) {
			if (tmpID == skillId) {
				_subWindow.Toggle();
			}
		} else {
			_subWindow.Toggle();
		}
		if (_cardInfo.type != CardType.WeaponEvolve && _weaponInfo.IsWindowOpen()) {
			_weaponInfo.Toggle();
		}
		if (_supporterDetailCtr.IsWindowOpen()) {
			_supporterDetailCtr.Toggle();
		}
		CloseDramaSelectWindow();
	}

	/// <summary>
	/// スーパーサポーター情報詳細ボタン
	/// スーパーサポーター情報を表示する
	/// </summary>
	/// <param name="supporter">スーパーサポーターのカードデータ</param>
	public void OpenSupporterDetail(CardInfo supporter) {
		// Opening the supporter detail closes the weapon and ability windows and the drama
		// selector.
		_supporterDetailCtr.BringIn();
		if (_weaponInfo.IsWindowOpen()) {
			_weaponInfo.Toggle();
		}
		if (_subWindow.IsWindowOpen()) {
			_subWindow.Toggle();
		}
		CloseDramaSelectWindow();
	}

	/// <summary>
	/// Called when a weapon tab is picked. It refreshes the weapon panel, the weapon ability, the
	/// model's shown weapon, the lock state from WeaponInfo's mask, and the skill tabs, since some
	/// skill patterns depend on the weapon's abilities.
	/// </summary>
	private void OnClickTabWeapon(int weaponId) {
		if( _isWeaponLocked ) {
			_equipWeaponInfoCtr.InitEquipWeaponInfo(weaponId, EquipWeaponInfoController.LockedIcon.Locked);
		} else {
			_equipWeaponInfoCtr.InitEquipWeaponInfo(weaponId, EquipWeaponInfoController.LockedIcon.UnLocked);
		}

		weaponParameter weapon = DataManager.weapon.get(weaponId);
		InitAbilityWeapon(weapon);
		ChangeMainWeapon(weaponId);

		int weaponIdx = _weaponInfo.GetCurrentWeaponIdx();
		int compareLock = _weaponInfo.GetCurrentWeaponLock();
		if (_menuType == SideMenuType.Party ||
			_menuType == SideMenuType.ComposeBase ||
			_menuType == SideMenuType.Compose) {
			_weaponLockButtonIcon.cachedGameObject.SetActive(true);
			_lockIcon.cachedGameObject.SetActive(true);
			_isWeaponLocked = ((compareLock & (1 << weaponIdx)) != 0);
			if (_weaponLockButtonIcon.cachedGameObject.activeSelf) {
				SetWeaponLockButton(_isWeaponLocked);
			}
		}
		// スペシャルスキル情報も更新
		charaParameter chara = DataManager.chara.get(_cardInfo.ID);
		InitSkillInfo( chara );
	}
	
	/// <summary>
	/// オブジェクトと全子階層のレイヤーを設定する
	/// </summary>
	private void SetLayerRecursively(GameObject obj, int layer) {
		// Sets the layer on every descendant. Each child is set here and set again by its own
		// recursive call when it has children.
		obj.layer = layer;

		Transform modelTransform = obj.transform;
		Transform childTransform = null;

		for( int nChildCou=0, count = modelTransform.childCount
			; nChildCou < count; ++nChildCou )
		{
			childTransform = modelTransform.GetChild( nChildCou );
			childTransform.gameObject.layer = layer;
			
			if (0 < childTransform.childCount) {
				SetLayerRecursively(childTransform.gameObject, layer);
			}
		}
	}

	/// <summary>
	/// Shows the drama button for the start-set characters, and for other characters only when they
	/// have at least one episode.
	/// </summary>
	private void SetDramaButtonState(bool newComerDrama) {
		// キャラ新規登録の３人のみドラマを有効にする
		if (newComerDrama) {
			_menuButtons[(int)ButtonType.PlayDrama].SetActive(true);
		}
		else {
			// その他のキャラはエピソードがあればドラマボタンを有効
			EpisodeInfo[] charaEpisodes = DataManager.episode.getCharaEpisode(_cardInfo.ID);
			if (charaEpisodes == null || charaEpisodes.Length == 0) {
				_menuButtons[(int)ButtonType.PlayDrama].SetActive(false);
			}
			else {
				_menuButtons[(int)ButtonType.PlayDrama].SetActive(true);
			}
		}
	}

	public void StopVoice() {
		if (_currentVoice != null) {
			// The voice was played with AutoDestroy(false), so it must be stopped and released
			// here.
			_currentVoice.Stop();
			_currentVoice.ReqDestroy();
			_currentVoice = null;
		}
	}

	/// <summary>
	/// Copies the selected reserve slot into _cardInfo. Returns true only in compose menus, where
	/// the caller sends the change through ChangeWeaponAndLock; elsewhere the parent gets
	/// SaveWeaponChange and false is returned. An index outside the reserve changes nothing.
	/// </summary>
	bool SaveWeaponChange() {
		int oldWeaponIdx = _cardInfo.currentWeapon;
		int newWeaponIdx = _weaponInfo.GetCurrentWeaponIdx();
		if (oldWeaponIdx != newWeaponIdx) {
			if (_cardInfo.weaponReserve == null || _cardInfo.weaponReserve.Length <= newWeaponIdx) {
				return false;
			}
			_cardInfo.currentWeapon = newWeaponIdx;
			WeaponData weap = _cardInfo.weaponReserve[newWeaponIdx];
			_cardInfo.weaponid = weap.weaponid;
			_cardInfo.weaponAttack = weap.weaponAttack;
			_cardInfo.weaponCritical = weap.weaponCritical;
			_cardInfo.weaponGuard = weap.weaponGuard;
			PartyManager.SetSortWeaponChanged();
			if (_menuType == SideMenuType.ComposeBase ||
				_menuType == SideMenuType.Compose) {
				return true;
			}
			_parentObj.SendMessage("SaveWeaponChange", _cardInfo, SendMessageOptions.DontRequireReceiver);
			return false;
		}
		return false;
	}

	/// <summary>
	/// The new lock mask (one bit per reserve slot) is rejected only when it sets a bit beyond the
	/// reserve slots.
	/// </summary>
	bool SaveWeaponLockChange() {
		// With 3 reserve slots, masks below 1 << 3 = 8 are allowed: 5 is stored and 8 is refused.
		int oldWeaponIdx = _cardInfo.lockedWeapon;
		int newWeaponIdx = _weaponInfo.GetCurrentWeaponLock();
		if (oldWeaponIdx != newWeaponIdx) {
			if (_cardInfo.weaponReserve == null || (1 << _cardInfo.weaponReserve.Length) <= newWeaponIdx) {
				return false;
			}
			_cardInfo.lockedWeapon = newWeaponIdx;
			if (_menuType == SideMenuType.ComposeBase ||
				_menuType == SideMenuType.Compose) {
				return true;
			}
			_parentObj.SendMessage ( "SaveWeaponLockChange" , _cardInfo , SendMessageOptions.DontRequireReceiver );
			return false;
		}
		return false;
	}

	/// <summary>
	/// Sends the weapon change first when asked, then the card lock if it differs from
	/// _cardInfo.locked. callback gets true on success, and false after the user closes an error
	/// window. The progress icon stays on across both requests.
	/// </summary>
	public void ChangeWeaponAndLock(Action<bool> callback, bool isWeaponChanged ) {
		
		long[] lockedCard   = null;
		long[] unlockedCard = null;
		// Exactly one of the two arrays holds this card's idx, chosen by the desired lock state.
		if( _isCardLocked ){
			lockedCard = new long[1];
			lockedCard[0] = _cardInfo.idx;
		}else {
			unlockedCard = new long[1];
			unlockedCard[0] = _cardInfo.idx;
		}
		
		if( isWeaponChanged ) {
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.changeCurrentWeapon( (DP_RESULT resChangeWeapon)=>
			{
				if (resChangeWeapon == DP_RESULT.OK) {
					// _cardInfo.locked is updated before the server replies and put back when the
					// request fails.
					if( _cardInfo.locked != _isCardLocked ) {
						_cardInfo.locked = _isCardLocked;
						DataManager.accessor.changeCardLockState( (DP_RESULT resChangeLock)=>{
							SequenceManager.ShowProgressIcon(false);
							if (resChangeLock == DP_RESULT.OK) {
								callback(true);									
							} else {
								_cardInfo.locked = !_isCardLocked;
								string message = "[D61900]ネットワークエラー[-]\n";
								message += "カードのロックに失敗しました。\n";
								message += "再度設定してください。\n";
								message += "(Err: " + (int)resChangeLock + ")";							
								SequenceManager.SetErrorWindow( (bool res) =>{
									DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
									if (this == null) {
											return;
									}							
									callback(false);
								} ,message,"OK", null);
							}							
						} ,lockedCard , unlockedCard );
					} else {
						SequenceManager.ShowProgressIcon(false);
						callback(true);
					}
				}
				else {
					SequenceManager.ShowProgressIcon(false);
					string message = "[D61900]ネットワークエラー[-]\n";
					message += "武器の変更に失敗しました。\n";
					message += "再度設定してください。\n";
					message += "(Err: " + (int)resChangeWeapon + ")";
					SequenceManager.SetErrorWindow( (bool res) =>{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}							
						callback(false);
					} ,message,"OK", null);
				}
			} , _cardInfo.idx , _cardInfo.currentWeapon );
		}
		else {
			if( _cardInfo.locked != _isCardLocked ) {
				SequenceManager.ShowProgressIcon(true);
				_cardInfo.locked = _isCardLocked;
				DataManager.accessor.changeCardLockState( (DP_RESULT resChangeLock)=>{
					SequenceManager.ShowProgressIcon(false);
					if (resChangeLock == DP_RESULT.OK) {
						callback(true);
					} else {
						_cardInfo.locked = !_isCardLocked;
						string message = "[D61900]ネットワークエラー[-]\n";
						message += "カードのロックに失敗しました。\n";
						message += "再度設定してください。\n";
						message += "(Err: " + (int)resChangeLock + ")";
						SequenceManager.SetErrorWindow( (bool res) =>{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null) {
								return;
							}							
							callback(false);
						} ,message,"OK", null);
					}					
				} , lockedCard , unlockedCard );
			} else {
				callback(true);
			}
		}
	}
	
	/// <summary>
	/// Sends WeaponInfo's lock mask for this card when it has changed; otherwise callback(true) is
	/// called at once. A failure shows an error window before callback(false).
	/// </summary>
	public void ChangeWeaponLock( Action<bool> callback , bool isWeaponLockChanged ){
		if( isWeaponLockChanged ) {
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.changeWeaponLockState( (DP_RESULT changeResult)=>{
				SequenceManager.ShowProgressIcon(false);
				if (changeResult == DP_RESULT.OK) {
					callback(true);
				} else {
					string message = "[D61900]ネットワークエラー[-]\n";
					message += "カードのロックに失敗しました。\n";
					message += "再度設定してください。\n";
					message += "(Err: " + (int)changeResult + ")";
					SequenceManager.SetErrorWindow( (bool res) =>{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}							
						callback(false);
					} ,message,"OK", null);
				}
			} , _cardInfo.idx , _weaponInfo.GetCurrentWeaponLock() );
		}else {
			callback( true );
		}
	}

	/// <summary>
	/// Disables the go button, saves the weapon and lock changes, and then jumps to the quest; if a
	/// request fails the button is enabled again. The weapon lock is sent only for cards whose type
	/// value is 0.
	/// </summary>
	private void SelectGo() {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_goQuestBtn.isEnabled = false;
		bool isWeaponChanged = SaveWeaponChange();
		
		ChangeWeaponAndLock( (bool ret )=>{
			if( ret ){
				if( 0 == _cardInfo.type ) {
					ChangeWeaponLock( (bool ret2) => {
						// GoToQuest runs whatever ChangeWeaponLock reports.
						GoToQuest();
					} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
				}else {
					GoToQuest();
				}
			}else{
				_goQuestBtn.isEnabled = true;
			}
		} , isWeaponChanged );
	}

	/// <summary>
	/// Tells the parent first, then points the map statics and the saved preferences at the quest's
	/// area and place. An unknown quest id changes nothing further.
	/// </summary>
	private void GoToQuest() {
		_parentObj.SendMessage("OnClickGo",SendMessageOptions.DontRequireReceiver);
		QuestDigest quest = DataManager.quest.findDigest(_playableQuestId);
		if (quest == null) {
			return;
		}
		SeqMap._currentMapType = SeqMap.MapType.Town;
		daAreaInfo area = DataManager.map.getAreaInfo(quest.area_id);
		if (area != null) {
			SeqMap._currentWorldID = area.worldId;
			PlayerPrefs.SetInt("WorldId", SeqMap._currentWorldID);
		}
		SeqMap._currentAreaID = quest.area_id;
		SeqMap._currentTownID = quest.place_id;
		// The keys are LastFrom and LastTo followed by the area id: area 5 stores the place under
		// LastFrom5 and -1 under LastTo5.
		PlayerPrefs.SetInt("LastFrom" + quest.area_id.ToString(), quest.place_id);
		PlayerPrefs.SetInt("LastTo" + quest.area_id.ToString(), -1);
	}

	/// <summary>
	/// Restores the values captured in Awake; an unknown area falls back to world 1. The go button
	/// gets back its last enabled state.
	/// </summary>
	public void ResetStaticData() {
		SeqMap._currentMapType = _curMapType;
		daAreaInfo area = DataManager.map.getAreaInfo(_curAreaID);
		if (area != null) {
			SeqMap._currentWorldID = area.worldId;
			PlayerPrefs.SetInt("WorldId", area.worldId);
		} else {
			SeqMap._currentWorldID = 1;
			PlayerPrefs.SetInt("WorldId", 1);
		}
		SeqMap._currentAreaID = _curAreaID;
		SeqMap._currentTownID = _curTownID;
		PlayerPrefs.SetInt("LastFrom" + _curAreaID.ToString(), _curTownID);
		PlayerPrefs.SetInt("LastTo" + _curAreaID.ToString(), -1);
		SeqCompose._baseCharaIdx = _curComposeBase;
		_goQuestBtn.isEnabled = _isGoButtonActive;
	}

	/// <summary>
	/// Stops any current voice first, so only one voice plays at a time.
	/// </summary>
	private void PlayVoice() {
		StopVoice();
		_currentVoice = SoundManager.GetSePlayer().PlayVoice(_meetVoice, Vector3.zero, 1.0f);
		if (_currentVoice != null) {
			_currentVoice.AutoDestroy(false);
		}
	}

	/// <summary>
	/// Plays the cancel sound for party and compose-style menus. The ability menu exits at once;
	/// reward and compose-style menus save weapon and lock changes inside a transition and then
	/// exit; other menus send the weapon lock, save the party weapon and exit.
	/// </summary>
	public void Back() {
		StopVoice();
		SequenceManager.ShowOSProgressIcon(false);
		if (_menuType == SideMenuType.Party || _menuType == SideMenuType.Compose ||
			_menuType == SideMenuType.ComposeBase || _menuType == SideMenuType.Searcher ||
			_menuType == SideMenuType.Alchemy) {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
		else {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}

		if (_menuType == SideMenuType.Ability) {
			_parentObj.SendMessage("OnClickExit", SendMessageOptions.DontRequireReceiver);
		} else if (_menuType == SideMenuType.Reward || _menuType == SideMenuType.ComposeBase ||
			   _menuType == SideMenuType.Compose || _menuType == SideMenuType.Alchemy) {
			TransitionType transType = TransitionType.Fade;
			bool isWeaponChanged = false;
			if( 0 == _cardInfo.type ) {
				isWeaponChanged = SaveWeaponChange();
			}
			// With changes pending, FadeWait is used, and FinishTransition is called once the
			// requests return.
			if ( isWeaponChanged || _cardInfo.locked != _isCardLocked ) {
				if( isWeaponChanged ) {
					_parentObj.SendMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
				}
				// In compose and alchemy menus the parent is told when the card ends up locked.
				if ((_menuType == SideMenuType.Compose || _menuType == SideMenuType.Alchemy) && _isCardLocked) {
					_parentObj.SendMessage("LockChanged", _cardInfo, SendMessageOptions.DontRequireReceiver);
				}
				transType = TransitionType.FadeWait;
			}
			SequenceManager.StartTransition(transType, () => {
				CloseDramaSelectWindow();
				Hide(true);

				ChangeWeaponAndLock( (bool ret)=>{
					if( transType == TransitionType.FadeWait ){
						SequenceManager.FinishTransition();
					}

					if( ret ) {
						if( 0 == _cardInfo.type ) {
							ChangeWeaponLock( (bool ret2) =>{
								if (_menuType == SideMenuType.Reward) {
									_parentObj.SendMessage("OnClickExitNoFade", SendMessageOptions.DontRequireReceiver);
								}
								else {
									_parentObj.SendMessage("OnClickExit", SendMessageOptions.DontRequireReceiver);
								}
							} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
						}else if (_menuType == SideMenuType.Reward) {
								_parentObj.SendMessage("OnClickExitNoFade", SendMessageOptions.DontRequireReceiver);
							}
						else {
							_parentObj.SendMessage("OnClickExit", SendMessageOptions.DontRequireReceiver);
						}
					}
				} , isWeaponChanged );
			});
		}
		else if( 0 == _cardInfo.type ) {
			ChangeWeaponLock( (bool ret2) =>{
				SequenceManager.StartTransition(TransitionType.Fade, () =>
				{
					if (_menuType == SideMenuType.Party) {
						SaveWeaponChange();
					}
					CloseDramaSelectWindow();
					Hide(true);
					_parentObj.SendMessage("OnClickExit", SendMessageOptions.DontRequireReceiver);
				});
			} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
		} else {
			SequenceManager.StartTransition(TransitionType.Fade, () =>
			{
				if (_menuType == SideMenuType.Party) {
					SaveWeaponChange();
				}
				CloseDramaSelectWindow();
				Hide(true);
				_parentObj.SendMessage("OnClickExit", SendMessageOptions.DontRequireReceiver);
			});
		}
	}

	/// <summary>
	/// Compose-style menus save the weapon and lock through the server before the parent gets
	/// OnClickMap. Other menus send only the weapon lock and save the party weapon locally.
	/// </summary>
	private void Map() {
		StopVoice();
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		if (_menuType == SideMenuType.ComposeBase ||
			_menuType == SideMenuType.Compose || _menuType == SideMenuType.Alchemy) {

			bool isWeaponChanged = false;
			if( 0 == _cardInfo.type ) {
				isWeaponChanged = SaveWeaponChange();
			}
			ChangeWeaponAndLock( (bool ret )=>{
				if( ret ) {
					if( 0 == _cardInfo.type ) {
						ChangeWeaponLock( (bool ret2) =>{
							_parentObj.SendMessage("OnClickMap", SendMessageOptions.DontRequireReceiver);
						} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
					} else {
						_parentObj.SendMessage("OnClickMap", SendMessageOptions.DontRequireReceiver);
					}
				}
			} , isWeaponChanged );
		} else if( 0 == _cardInfo.type ) {
			ChangeWeaponLock( (bool ret2) =>{
				if (_menuType == SideMenuType.Party) {
					SaveWeaponChange();
				}
				_parentObj.SendMessage("OnClickMap", SendMessageOptions.DontRequireReceiver);
			} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
		} else {
			if (_menuType == SideMenuType.Party) {
				SaveWeaponChange();
			}
			_parentObj.SendMessage("OnClickMap", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// While a recording is running, it first asks whether to stop it; the 3D node is hidden under
	/// the dialog and restored either way. It then closes the other windows and opens the drama
	/// selector, which is created once from its prefab.
	/// </summary>
	private void PlayDrama() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		StopVoice();

		RecWrapper rec = DataManager.@record.getRecWrapper();
		if (rec.isRecording()) {
			_nullChara3d.gameObject.SetActive(false);
			CreateCommonDialog();
			_commonDialog.SetCommonDialog((bool result) =>
			                              {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// this == null is true once the component is destroyed, so a late answer does
				// nothing.
				if (this == null) // なぜかここで落ちる
				{
					return;
				}
				
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				if (result) {
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					rec.StopRecoding();
					DataManager.@record.ClearProgress();
					_nullCharaModel.localRotation = Quaternion.AngleAxis(20f, Vector3.up);
					_nullChara3d.gameObject.SetActive(true);
					_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString());
					if (_weaponInfo.IsWindowOpen()) {
						_weaponInfo.Toggle();
					}
					if (_subWindow.IsWindowOpen()) {
						_subWindow.Toggle();
					}
					if (_supporterDetailCtr.IsWindowOpen()) {
						_supporterDetailCtr.Toggle();
					}

					// 武器進化はドラマ選択なし
					if( 0 == _cardInfo.type ) {
						ChangeWeaponLock( (bool ret2) => {
							if (_panelDramaSelect == null) {
								GameObject prefab = NGUITools.AddChild(_nullDramaSelect,
									Resources.Load("2D/Prefab/Party/Panel_PlayDrama") as GameObject);
								_panelDramaSelect = prefab.GetComponent<PanelDramaSelect>();
							}
							_panelDramaSelect.Initialize(_parentObj, _cardInfo.ID, _btnPlayDrama);
							_panelDramaSelect.BringIn();
						} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
					}else {
						if (_panelDramaSelect == null) {
							GameObject prefab = NGUITools.AddChild(_nullDramaSelect,
								Resources.Load("2D/Prefab/Party/Panel_PlayDrama") as GameObject);
							_panelDramaSelect = prefab.GetComponent<PanelDramaSelect>();
						}
						_panelDramaSelect.Initialize(_parentObj, _cardInfo.ID, _btnPlayDrama);
						_panelDramaSelect.BringIn();
					}

				}
				else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_nullCharaModel.localRotation = Quaternion.AngleAxis(20f, Vector3.up);
					_nullChara3d.gameObject.SetActive(true);
					_charaModel.GetComponent<Animation>().CrossFade(_normalWalkMotion.ToString());
				}
			},
					PanelCommonDialog.TitleType.None, string.Empty, "録画を終了しますか？\n※動画は投稿できません。"
					, true, true);
			_commonDialog.SetOKButtonTxt("はい");
			_commonDialog.SetCancelButtonTxt("いいえ");
		} else {
			if (_weaponInfo.IsWindowOpen()) {
				_weaponInfo.Toggle();
			}
			if (_subWindow.IsWindowOpen()) {
				_subWindow.Toggle();
			}
			if (_supporterDetailCtr.IsWindowOpen()) {
				_supporterDetailCtr.Toggle();
			}

			// 武器進化はドラマ選択なし
			if (0 == _cardInfo.type) {
				ChangeWeaponLock( (bool ret2) => {
					if (_panelDramaSelect == null) {
						GameObject prefab = NGUITools.AddChild(_nullDramaSelect,
							Resources.Load("2D/Prefab/Party/Panel_PlayDrama") as GameObject);
						_panelDramaSelect = prefab.GetComponent<PanelDramaSelect>();
					}
					_panelDramaSelect.Initialize(_parentObj, _cardInfo.ID, _btnPlayDrama);
					_panelDramaSelect.BringIn();
				} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
			}else {
				if (_panelDramaSelect == null) {
					GameObject prefab = NGUITools.AddChild(_nullDramaSelect,
						Resources.Load("2D/Prefab/Party/Panel_PlayDrama") as GameObject);
					_panelDramaSelect = prefab.GetComponent<PanelDramaSelect>();
				}
				_panelDramaSelect.Initialize(_parentObj, _cardInfo.ID, _btnPlayDrama);
				_panelDramaSelect.BringIn();
			}
		}
	}

	private void CloseDramaSelectWindow() {
		// ドラマ選択中の場合は閉じる
		if (_panelDramaSelect != null && _panelDramaSelect.IsWindowOpen()) {
			_panelDramaSelect.Dismiss();
		}
	}

	/// <summary>
	/// The reward menu saves the weapon through the server before opening compose; other menus save
	/// the party weapon locally. In every case SeqCompose._baseCharaIdx gets this card's idx before
	/// the parent is told.
	/// </summary>
	private void Compose() {
		StopVoice();
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		if (_menuType == SideMenuType.Reward) {
			bool isWeaponChanged = false;
			if( 0 == _cardInfo.type ) {
				isWeaponChanged = SaveWeaponChange();
			}
			ChangeWeaponAndLock( (bool ret )=>{
				if( ret ) {
					if( 0 == _cardInfo.type ) {
						ChangeWeaponLock( (bool ret2) =>{
							SeqCompose._baseCharaIdx = GetCardIdx();
							_parentObj.SendMessage("OnClickCompose", SendMessageOptions.DontRequireReceiver);
						} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
					} else {
						SeqCompose._baseCharaIdx = GetCardIdx();
						_parentObj.SendMessage("OnClickCompose", SendMessageOptions.DontRequireReceiver);
					}
				}
			} , isWeaponChanged );
		} else {
			SeqCompose._baseCharaIdx = GetCardIdx();
			if (_menuType == SideMenuType.Party) {
				SaveWeaponChange();
			}
			if( 0 == _cardInfo.type ) {
				ChangeWeaponLock( (bool ret2) =>{
					SeqCompose._baseCharaIdx = GetCardIdx();
					_parentObj.SendMessage("OnClickCompose", SendMessageOptions.DontRequireReceiver);
				} , ( _cardInfo.lockedWeapon != _weaponInfo.GetCurrentWeaponLock() ) );
			} else {
				SeqCompose._baseCharaIdx = GetCardIdx();
				_parentObj.SendMessage("OnClickCompose", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Toggles only the on-screen lock; ChangeWeaponAndLock sends it later. _selectLock blocks a
	/// second toggle in the same frame.
	/// </summary>
	private void LockChara() {
		if (_selectLock) {
			return;
		}
		_isCardLocked = !_isCardLocked;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SetLockButton(_isCardLocked);
		_selectLock = true;
	}

	/// <summary>
	/// Also tells WeaponInfo, so the lock mask that ChangeWeaponLock sends later changes with it.
	/// </summary>
	private void LockWeapon() {
		if (_selectWeaponLock) {
			return;
		}
		_isWeaponLocked = !_isWeaponLocked;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SetWeaponLockButton(_isWeaponLocked);
		_weaponInfo.SetLockWeapon(_isWeaponLocked);
		_selectWeaponLock = true;
	}

	private void SetLockButton(bool locked) {
		if (locked) {
			_lockIcon.spriteName = _lockIconOn;
			_lockIcon.MakePixelPerfect();
			_lockTxt.color = _lockTxtOn;
		}
		else {
			_lockIcon.spriteName = _lockIconOff;
			_lockIcon.MakePixelPerfect();
			_lockTxt.color = _lockTxtOff;
		}
	}

	/// <summary>
	/// The locked and unlocked sprites differ in width (28 and 33), so the scale is set together
	/// with the sprite.
	/// </summary>
	private void SetWeaponLockButton(bool locked) {
		Vector3 tmpScale;
		if (locked) {
			tmpScale = new Vector3 (28, 44, 1);
			_weaponLockButtonIcon.spriteName = _weaponLockIconON;
			_weaponLockButtonIcon.cachedTransform.localScale = tmpScale;
			_weaponLockTxt.color = _lockTxtOn;
			_weaponLockIcon.spriteName = _weaponLockIconON;
			_weaponLockIcon.cachedTransform.localScale = tmpScale;
		}
		else {
			tmpScale = new Vector3 (33, 44, 1);
			_weaponLockButtonIcon.spriteName = _lockIconOff;
			_weaponLockButtonIcon.cachedTransform.localScale = tmpScale;
			_weaponLockTxt.color = _lockTxtOff;
			_weaponLockIcon.spriteName = _lockIconOff;
			_weaponLockIcon.cachedTransform.localScale = tmpScale;
		}
	}

	/// <summary>
	/// Tween end callback: a forward run plays back, and the end of the backward run disables the
	/// tween so Update can start it again.
	/// </summary>
	private void HoloTweenEnd() {
		// eraseのとき、gyro取りに行かない
		if(_tweenColorHolo.direction == AnimationOrTween.Direction.Forward) {
			_tweenColorHolo.Play(false);
		} else {
			_tweenColorHolo.enabled = false;
		}
	}

	/// <summary>
	/// Finds the dialog parent by name when it is not wired, and creates the dialog once; PlayDrama
	/// clears _commonDialog after dismissing it.
	/// </summary>
	private void CreateCommonDialog() {
		if (_nullCommonDialog == null) {
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}
		if (_commonDialog == null) {
			GameObject widget = NGUITools.AddChild(_nullCommonDialog,
				Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = widget.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// The sound plays only when switching tabs; SetSkillInfo ignores a tap on the current tab.
	/// </summary>
	public void OnTapSkill1() {
		if (_currentSkillTab != 0)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		SetSkillInfo(0);
	}

	public void OnTapSkill2() {
		if (_currentSkillTab != 1)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		SetSkillInfo(1);
	}

	public void OnTapSkill3() {
		if (_currentSkillTab != 2)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		SetSkillInfo(2);
	}

	/// <summary>
	/// Fills one skill tab. The name is scaled by length, the description is wrapped with the same
	/// ReProcessText widening, the background height is 95 plus one line per extra row, and the
	/// mana icon comes from the job's element with the cost shown as x followed by the number, such
	/// as x3.
	/// </summary>
	private void SetSkillText(int index, string name, string info, int cost) {
		_txtSpSkill[index].text = name;

		_txtSpSkillInfo[index].lineWidth = 340;
		Vector3 tmpScale = _txtSpSkill[index].cachedTransform.localScale;
		if (name.Length > _maxSpSkillTxtNum) {
			tmpScale.x = _defSpSkillFontSize * _maxSpSkillTxtNum / name.Length;
		}
		else {
			tmpScale.x = _defSpSkillFontSize;
		}
		_txtSpSkill[index].cachedTransform.localScale = tmpScale;

		_txtSpSkillInfo[index].text = info;

		string skillInfo = _txtSpSkillInfo[index].processedText;
		skillInfo = StringExtensions.ReProcessText(skillInfo);

		if( _txtSpSkillInfo[index].processedText != skillInfo ){
			_txtSpSkillInfo[index].lineWidth += (int)(_txtSpSkillInfo[index].cachedTransform.localScale.x*0.7f);
			_txtSpSkillInfo[index].text = skillInfo;
		} 
        string[] splitProfile = skillInfo.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        // 背景の高さの調整部分
		float height = (65f + 30f) + (_txtSpSkillInfo[index].cachedTransform.localScale.y * (splitProfile.Length - 1));
		// 背景の高さを調節する
		tmpScale = _transSkillBase[index].localScale;
		tmpScale.y = height;
		_transSkillBase[index].localScale = tmpScale;

		charaParameter chara = DataManager.chara.get(_cardInfo.ID);
		ELEMENT_TYPE jobMana = Constants.GetJobMana(chara.jobtype);
		_manaIcon[index].spriteName = _manaIconName[(int) jobMana];
		_txtManaNum[index].text = "x" + cost;
	}

	/// <summary>
	/// Counts the nine pattern slots that point to a boss pattern with skill text, including
	/// patterns locked behind abilities.
	/// </summary>
	private int GetSkillNum() {
		int num = 0;
		charaParameter chara = DataManager.chara.get(_cardInfo.ID);
		int[] patterns = { chara.pattern0, chara.pattern1, chara.pattern2,
						 chara.pattern3, chara.pattern4, chara.pattern5,
						 chara.pattern6, chara.pattern7, chara.pattern8 };

		//BossPatternそのものはスキルを持っていないBossPatternもあります。

		for (int i = 0; i < patterns.Length; i++) {
			if (patterns[i] != 0) {
				// 本来ならキャラにスキル情報があった方が良いが、今はバトルのシステムを利用して
				// BossPatternをListにいれそのListをチェックして
				//とりあえず個数は判定できるようにしておく
				BattleBossPattern bptn = DataManager.bossparameter.getBossPattern( patterns[i] );
				if( null != bptn ){
					if( null != bptn.skillinfo && 0 < bptn.skillinfo.Length ){
						++num;
					}
				}
			}
		}

		return num;
	}

	/// <summary>
	/// Same count as GetSkillNum, but it skips SSKILL_FULL patterns without the AddSuperSkill
	/// ability and CHANGE_FORM patterns without ChangeFormUp.
	/// </summary>
	private int GetEnableSkillNum() {
		int num = 0;
		charaParameter chara = DataManager.chara.get(_cardInfo.ID);
		int[] patterns = { chara.pattern0, chara.pattern1, chara.pattern2,
						 chara.pattern3, chara.pattern4, chara.pattern5,
						 chara.pattern6, chara.pattern7, chara.pattern8 };

		//BossPatternそのものはスキルを持っていないBossPatternもあります。

		for (int i = 0; i < patterns.Length; i++) {
			if (patterns[i] != 0) {
				// 本来ならキャラにスキル情報があった方が良いが、今はバトルのシステムを利用して
				// BossPatternをListにいれそのListをチェックして
				//とりあえず個数は判定できるようにしておく
				BattleBossPattern bptn = DataManager.bossparameter.getBossPattern( patterns[i] );
				if( null != bptn ){
					if( null != bptn.skillinfo 
						&& 0 < bptn.skillinfo.Length ){
						// 使用可能確認
						if( ( Constants.HasBossPatternFlag( bptn.flag , BOSS_PATTERN_FLAG.SSKILL_FULL ) && !HasAbility( ABILITY_TYPE.AddSuperSkill ) ) ){
							continue;
						}
						if (Constants.HasBossPatternFlag(bptn.flag, BOSS_PATTERN_FLAG.CHANGE_FORM) && !HasAbility(ABILITY_TYPE.ChangeFormUp)) {
							continue;
						}
						++num;
					}
				}
			}
		}
		
		return num;
	}

	/// <summary>
	/// 指定タイプのアビリティがあるかを見る
	/// </summary>
	/// <returns>ある場合true、ない場合はfalse</returns>
	private bool HasAbility(ABILITY_TYPE type) {
		// 装備アビリティをチェック
		for( int i=0; i<_cardInfo.skillid.Length; ++i )
		{
			// Equipped abilities are checked first, then the weapon in the slot that WeaponInfo
			// currently selects.
			if( this.HasAbility( _cardInfo.skillid[ i ] , type , true ) )
			{
				return true;
			}
		}

		// 選択中の武器からチェック
		int weaponIdx = _weaponInfo.GetCurrentWeaponIdx();
		if (_cardInfo.weaponReserve != null) {
			WeaponData unitWeap = _cardInfo.weaponReserve[ weaponIdx ];
			weaponParameter weap = DataManager.weapon.get( unitWeap.weaponid );
			if( this.HasAbility( weap.skill , type , true ) )
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Matches the skill itself and, when findChild is true, its sub-skills one level down; ids of
	/// 0 are skipped.
	/// </summary>
	private bool HasAbility( int abilityId , ABILITY_TYPE type , bool findChild )
	{
		// アビリティがなければ探す意味もない
		if( 0 == abilityId ){ return false; }
		
		// IdからSkillParameterをチェック
		skillParameter skInfo = DataManager.skill.get( abilityId );
		if( null == skInfo ){
			return false;
		}
		
		if( skInfo.ability == type ) {
			return true;
		}
		
		// すでに見終わった子供たちには再度検索させない。
		if( findChild ) {
			// 子供アビリティを再度消化(パッシブの孫はあり得るかも知れないが今は考慮しない)
			for( int i=0; i<skInfo.sub.Length; ++i )
			{
				if( 0 == skInfo.sub[ i ].Value ){ continue; }
				
				if( this.HasAbility( skInfo.sub[ i ].Value , type , false ) )
				{
					return true;
				}
			}
		}
		
		return false;	
	}
	
	/// <summary>
	/// Sorts the nine pattern ids with IntegerComparer, then returns the index-th pattern that has
	/// skill text and is not locked. It skips the same patterns as GetEnableSkillNum, so tab
	/// indices match the number of tabs shown. Returns null when index is past the end.
	/// </summary>
	private BattleBossPattern GetBattleBossPattern(int index) {
		charaParameter chara = DataManager.chara.get(_cardInfo.ID);
		int[] patterns = { chara.pattern0, chara.pattern1, chara.pattern2,
						 chara.pattern3, chara.pattern4, chara.pattern5,
						 chara.pattern6, chara.pattern7, chara.pattern8 };

		// ソートしよう、一番上がハードバトルで、下にいくごとに簡単になる
		System.Collections.IComparer comparer = new IntegerComparer();
		Array.Sort(patterns , comparer);
		int num = 0;
		for( int i=0 ; i<patterns.Length ; ++i ){
			int ptnId = patterns[ i ];
			if( 0 == ptnId )
			{ continue; }

			BattleBossPattern bptn = DataManager.bossparameter.getBossPattern( ptnId );
			if( null == bptn ){ continue; }

			if( null == bptn.skillinfo || 0 >= bptn.skillinfo.Length ) { continue; }

			// 旧データ(スキル枠拡張)、スーパーサポーター未解放状態ならはスキル枠に追加しない
			if( ( Constants.HasBossPatternFlag( bptn.flag , BOSS_PATTERN_FLAG.SSKILL_FULL ) && !HasAbility( ABILITY_TYPE.AddSuperSkill ) ) ){
				continue;
			}
			if (Constants.HasBossPatternFlag(bptn.flag, BOSS_PATTERN_FLAG.CHANGE_FORM) && !HasAbility(ABILITY_TYPE.ChangeFormUp)) {
				continue;
			}

			if( num == index ){
				return bptn;
			}

			++num;
		}

		return null;
	}
	
	/// <summary>
	/// Puts the tab at index on top and shows its window, returning early when it is already
	/// current. When no pattern exists for that index, the tab keeps its previous text.
	/// </summary>
	private void SetSkillInfo(int index) {
		if (_currentSkillTab == index){
			return; 
		}
		_currentSkillTab = index;
		for (int i = 0; i < _spriteSkillTabBase.Length; i++) {
			_spriteSkillTabBase[i].depth = (i == index) ? 1 : -1;
			_labelSkillTabTitle[i].depth = (i == index) ? 2 : 0;
			_labelSkillTabNum[i].depth = (i == index) ? 2 : 0;
			_nullSkillWindow[i].SetActive(i == index);
		}
		// スキル枠情報を取得
		BattleBossPattern bptn = GetBattleBossPattern( index );
		if( null != bptn ) {
			SetSkillText(index, bptn.skillname, bptn.skillinfo, bptn.skillcost);
		}
		
		
		ResetListPosition(false);
	}

	private void OnTapAbilityTab() {
		ChangeAbirityTab(AbilityTab.Ability);
	}

	private void OnTapKizunaTab() {
		ChangeAbirityTab(AbilityTab.Kizuna);
	}

	/// <summary>
	/// Plays the sound and resets the list layout only on a real tab change.
	/// </summary>
	private void ChangeAbirityTab(AbilityTab abilityTab) {
		if (_abilityTab == abilityTab) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SetAbirityTab(abilityTab);
		ResetListPosition(false);
	}

	/// <summary>
	/// Raises the chosen tab through depth and shows only its window; the cast to int indexes the
	/// parallel tab arrays.
	/// </summary>
	private void SetAbirityTab(AbilityTab abilityTab) {
		if (_abilityTab == abilityTab) {
			return;
		}
		_abilityTab = abilityTab;
		for (int i = 0; i < _abilityTabBases.Length; i++) {
			_abilityTabBases[i].depth = (i == (int) abilityTab) ? 1 : -1;
			_abilityTabTitles[i].depth = (i == (int) abilityTab) ? 2 : 0;
			_abilityWindows[i].SetActive(i == (int)abilityTab);
		}
	}

	/// <summary>
	/// Tween finish callback: after the backward (zoom-out) tween the model view is shown again.
	/// </summary>
	private void TweenFinishCardZoom() {
		TweenPosition alpha = _nullCharaCard.GetComponent<TweenPosition>();
		if (alpha != null && alpha.direction != AnimationOrTween.Direction.Forward) {
			if (_modelView != null) {
				_modelView.gameObject.SetActive(true);
			}
		}
	}
	#endregion // ボタン処理
}
