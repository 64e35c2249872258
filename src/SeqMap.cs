/*
 * Drives the map scene: it keeps the current world, area and town in static fields that outlive
 * any one instance, and it decides whether to re-sync with the server before building the map.
 * Start picks the world from PlayerPrefs and may run a day-change check. StartMap then resumes
 * recording, loads the party, refreshes map data, sets up the exit and character-quest buttons and
 * builds the map. If a quest or total-war target is already chosen, it goes straight to helper
 * selection. Effect methods block touch, switch _state to an effect state, and on finishing
 * restore AreaMap or SelectQuest and fade the BGM back in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;
using Ionic.Zip;


/*==========================================================================*/
/// <summary>
/// マップシーケンス
/// </summary>
public partial class SeqMap : MonoBehaviour
{

	/// <summary>
	/// Current step of the map sequence. Start sets it to Max during setup, effect methods switch
	/// it to an effect state, and their end handlers pick AreaMap or SelectQuest from
	/// _currentMapType.
	/// </summary>
	MapSeqState		_state;
	public Camera	_camera;
	public PanelMainMenu _mainMenu;
	public PanelGameInfo _gameInfo;
	public PanelQuickInfo _quickInfo;
	public SeqMapTutorial _mapTutorial;
	
	public GameObject _nullWorldMap;
	public GameObject _nullAreaMap;
	public GameObject _nullTown;
	public GameObject _nullHelperSelect;
	public GameObject _nullItemGetEffect;
	public GameObject _nullCommonDialog;
	public GameObject _nullExpUpDialog;
	public GameObject _nullLoginBonus;
	public GameObject _nullCharaQuest;

	public UIButton	_btnExit;
	public UISprite _exitBtnSprite;
	public UIButton _btnCharaQuest;

	public GameObject _nullRaidBossItem;
	public GameObject _nullCoverIcon;
	public GameObject _nullAreaCompItem;
	public GameObject _nullCasinoItem;
	public GameObject _nullCasinoInfo;
	public GameObject _nullConquestItem;
	public GameObject _nullConquestInfo;
	public GameObject _nullEventEffect;
	public GameObject _nullTotalWarEvent;
	public GameObject _nullExpUpInfo;
	public GameObject _nullUzu;
	/// <summary>
	/// Collider that swallows touches while a transition or effect runs. Awake turns it off, Start
	/// turns it on, and StartMap and the effect end handlers turn it off again.
	/// </summary>
	public Collider	_touchBlock;
	public GameObject[]	_sideCover;
	
	PanelHome		_panelWorldMap = null;
	PanelAreaMap	_panelAreaMap = null;
	PanelTown		_panelTown = null;
	PanelHelperSelect _panelHelperSelect = null;
	PanelGetItem	_panelGetItem = null;
	ItemTreasureBox _treasureBox = null;
	QuestDigest 			_selectedQuest = null;
	RaidInfo 				_selectedRaidInfo = null;
	ConquestParam 			_selectedConquest = null;
	TotalWarTargetInfo		_selectedTotalWarTargetInfo = null;
	PanelCommonDialog 		_commonDialog = null;
	PanelRecoverSelect 		_panelRecoverSelect = null;
	PanelStrengthItemSelect _panelStrengthSelect = null;
	RaidBossIcon			_raidBossIcon = null;
	PanelRaidBossEffect		_raidBossEffect = null;
	PanelCoopRaidCutIn		_panelCoopRaidCutIn = null;
	AreaCompState			_areaCompState = null;
	AreaConquestState		_areaConquestState = null;
	public GameObject		_root3D;
	CoverIcon				_coverIcon = null;
	CasinoState				_casinoState = null;
	CasinoInfo 				_casinoInfo = null;
	PanelTotalWar			_panelTotalWar = null;
	bool 					_disableExitButton = false;
	PanelConquestResult 	_conquestResult = null;
	ConquestIcon			_conquestIcon = null;
	ExpUpIcon 				_expUpIcon = null;
	ExpUpWindow 			_expUpWindow = null;
	UzuSelectedInfo		    _selectedUzu = null;
	PanelUzu				_uzu;
	PanelCharaQuestJump     _charaQuestJump = null;
	bool _showRaidBossEffect = false;
	bool _showCoverFeverEffect = false;
	bool _showConquestEffect = false;
	/// <summary>
	/// Set to -1 when there is nothing to show; otherwise UpdateMapInfo fills it with the base ID
	/// from getPreBattleBaseId.
	/// </summary>
	int _showConquestBattleEnd;
	bool _showConquestRare = false;
	bool _isSelectConquest = false;
	bool _showSearchEnd = false;
	PanelCoinShop			_panelCoinShop = null;
	bool _shopPurchased = false;
	float _counter = 0;
	int 	_staminaPre;
	int 	_staminaDisp;

	/// <summary>
	/// These location statics outlive the component, so the next load of the Map sequence rebuilds
	/// the same place; SelectEventArea writes them before changing sequence.
	/// </summary>
	public static MapType		_currentMapType = MapType.Town;
	public static int		_currentWorldID = 1;
	public static int		_currentAreaID = -1;
	public static int		_currentTownID = -1;
	public static bool		_isArea = false;
	public static int		_lastAreaID = -1;
	public static bool		_isNotify = false;
	/// <summary>
	/// A value above zero makes Start skip the relogin check and makes StartMap jump straight to
	/// helper selection.
	/// </summary>
	public static int		_selectedQuestId = -1;
	public static int		_selectedConquestId = -1;
	
	static TownExecMode _execMode = TownExecMode.Quest;
	public	static bool			_showNextMainInfo = false;
	public	static bool			_showNextChainInfo = false;
	public	static bool			_showNextCoverInfo = false;
	public	static bool			_showNextSideInfo = false;
	private	List<int>			_newCampaignQuestList;
	
	/// <summary>
	/// Fixed IDs compared by the town-type properties below. Casino and prison casino share town ID
	/// 11 and differ only by area, so town 11 in area 12 counts as a prison casino and not as a
	/// normal casino.
	/// </summary>
	public static readonly int	_raidBossTownID = 999;
	public static readonly int	_casinoAreaID = 1;
	public static readonly int	_casinoTownID = 11;
	public static readonly int 	_prisonCasinoTownID = 11;
	public static readonly int 	_prisonCasinoAreaID = 12;
	public static readonly int	_conquestTownID = 998;
	public static readonly int	_conquestTownBG = 4000;
	public static readonly int	_conquestNightBG = 4001;
	public static readonly int	_totalWarAreaID = 1;
	public static readonly int	_totalWarTownID = 12;
	public static readonly int  _uzuTownID = 997;
	public static int			presentBoxWarningNum = 190;
	/// <summary>
	/// When this is already true on entering Start, bCheckRelogin stays true, so the deferred
	/// day-proceed check runs and the flag is cleared.
	/// </summary>
	public static bool			_checkReloginAfter = false;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so getInstance returns null whenever no map component
	/// is alive.
	/// </summary>
	static SeqMap				s_instance = null;
	NotifyMode					_notifyMode;
	PanelWebDialog				_webDialog = null;
	bool						_bAfterLoginBonus = false;
	PanelTotalWarCutIn			_panelTotalWarCutIn = null;
	PanelLoginBonus				_panelLoginBonus = null;
	PanelEventLoginBonus		_panelEventLoginBonus = null;
	PanelReturnLoginBonus		_panelReturnLoginBonus = null;
	PanelTeacherOpenInfo		_panelTeacherOpenInfo = null;
	PanelStudentOpenInfo		_panelStudentOpenInfo = null;
	PanelSelectTeacher			_panelSelectTeacher = null;
	PanelLostStudent			_panelLostStudent = null;
	PanelGetStudent				_panelGetStudent = null;
	PanelStudentAchievementT	_panelStudentAchievementT = null;
	PanelStudentProgress		_panelStudentProgress = null;
	PanelGetRewaradItem			_panelGetRewaradItem = null;
	PanelStudentAchievementS	_panelStudentAchievementS = null;
	PanelGetAlcanaCoin			_panelGetAlcanaCoin = null;
	PanelDiscHisReward			_panelDiscHisReward = null;
	PanelReleaseConnection01	_panelReleaseConnection01 = null;
	PanelTeacherNotLogin		_panelTeacherNotLogin = null;
	PanelUzuOpenInfo			_panelUzuOpenInfo = null;
	public static string _playerPrefsAlchemyOpenInfo = "AlchemyOpenInfo";
	public static string _playerPrefsTeacherOpenInfo = "TeacherOpenInfo";
	public static string _playerPrefsStudentOpenInfo = "StudentOpenInfo";
	public static string _playerPrefsUzuOpenInfo = "UzuOpenInfo";
	CoinShopMode				_modeCoinShop;
	PanelRecoverSelect.ItemUseType	_ListType;
	PanelStrengthItemSelect.StrengthItemUseType	_strengthListType;
	PanelCardNumOver			_panelCardNumOver = null;

	public PanelAreaMap getPanelAreaMap(){
		return _panelAreaMap;
	}

	/// <summary>
	/// Raid, conquest and uzu towns are matched by town ID alone, whatever the area; casino and
	/// total-war towns need both IDs to match.
	/// </summary>
	public static bool isRaidTown																			// レイドタウンかどうか
	{
		get
		{
			return (_currentTownID == _raidBossTownID);
		}
	}

	public static bool isNormalCasinoTown                                                                       // 通常カジノタウンかどうか
    {
        get
        {
            return (_currentTownID == _casinoTownID && _currentAreaID == _casinoAreaID);
        }
    }
    
    public static bool isPresonCasinoTown																	// 監獄カジノタウンかどうか
    {
        get
        {
            return (_currentTownID == _prisonCasinoTownID && _currentAreaID == _prisonCasinoAreaID);
        }
    }

    public static bool isCasinoTown                                                                         // カジノタウンかどうか
    {
        get
        {
            return ( isNormalCasinoTown || isPresonCasinoTown );
        }
    }
    
    /// <summary>
    /// Returns the same value as isPresonCasinoTown, so every prison casino town counts as a
    /// time-attack town.
    /// </summary>
    public static bool isTimeAttackTown																		// タイムアタックタウンかどうか
    {
        get
        {
			return ( isPresonCasinoTown );
        }
    }
	
	public static bool isConquestTown                                                                       // 掃討戦タウンかどうか
	{
		get
		{
			return (_currentTownID == _conquestTownID);
		}
	}
	
	public static bool isTotalWarTown                                                                       // トータルウォータウンかどうか
	{
		get
		{
			return (_currentTownID == _totalWarTownID && _currentAreaID == _totalWarAreaID ) ;
		}
	}
	
	
	public static bool isUzuTown                                                                       // 渦タウンかどうか
	{
		get
		{
			return (_currentTownID == _uzuTownID ) ;
		}
	}
	
	/// <summary>
	/// Total-war towns are not excluded here, so town 12 in area 1 makes both isTotalWarTown and
	/// isNormalTown true.
	/// </summary>
	public static bool isNormalTown                                                                         // 通常タウンかどうか
	{
		get
		{
			return (_currentTownID != _raidBossTownID && !isCasinoTown && !isTimeAttackTown && !isConquestTown && !isUzuTown );
		}
	}
	
	/// <summary>
	/// Any area ID of 1000 or more counts as a cover event area; the town ID is not looked at.
	/// </summary>
	public static bool isCoverEventArea                                                                     // 年代記エリアかどうか
	{
		get
		{
			return(_currentAreaID >= 1000);
		}
	}
	
	public static SeqMap getInstance()
	{
		return s_instance;
	}

    // ------------------------------------------------------------------
    /// <summary>
    /// ストーリー達成時の時間
    /// </summary>
    static int	_nextTmpUpdateTime = 0;
    // ------------------------------------------------------------------

    void Awake()
	{
		// Registers the instance first, so other components that call getInstance during their own
		// Start find it.
		s_instance = this;
		_panelWorldMap = null;
		_panelAreaMap = null;
		_panelTown = null;
		_panelHelperSelect = null;
		_panelGetItem = null;
		_panelCoinShop = null;
		_treasureBox = null;
		_selectedQuest = null;
		_selectedRaidInfo = null;
		_selectedConquest = null;
		_selectedTotalWarTargetInfo = null;
		_commonDialog = null;
		_panelRecoverSelect = null;
		_panelStrengthSelect = null;
		_raidBossIcon = null;
		_conquestIcon = null;
		_raidBossEffect = null;
		_areaCompState = null;
		_areaConquestState = null;
		_coverIcon = null;
		_casinoState = null;
		_casinoInfo = null;
		_expUpIcon = null;
		_expUpWindow = null;
		_selectedUzu = null;
		_uzu = null;
		// Touch stays unblocked until Start enables the blocker; notifications start in CheckEntry
		// unless the tutorial later sets None.
		_touchBlock.enabled = false;
		_notifyMode = NotifyMode.CheckEntry;
		// -1 is a sentinel that no real stamina count can equal.
		_staminaDisp = -1;
	}

	/// <summary>
	/// Runs once per scene, from Start either directly or after checkDayProceed returns anything
	/// other than ERR_MASTER_NEEDUPDATE.
	/// </summary>
	void StartMap()
	{
		RecWrapper record = DataManager.record.getRecWrapper();
		if(record.isPause()) {
			record.ResumeRecording();
		}
		// Requests an external ID when the record has none or the player's stored ID is null or
		// empty. On success it signs up through the SDK bridge with the player name and encrypted
		// ID; on failure it only hides the progress icon.
		if( !record.hasExID() || DataManager.user.player.lobi_exid == null
			|| (DataManager.user.player.lobi_exid != null && DataManager.user.player.lobi_exid.Length == 0) )
		{
			DataManager.accessor.requestExID(  delegate(DP_RESULT res){
				if (res == DP_RESULT.OK) {
					Kayac.Lobi.SDK.LobiCoreAPIBridge.SignupWithBaseName(name, "LobiSignupWithBaseNameCallbackNotPost", DataManager.user.player.name,
																		DataManager.record.EncriptedExid, DataManager.record.InitialVector);
				}else{
					SequenceManager.ShowProgressIcon( false );
				}
			});
			SequenceManager.ShowProgressIcon( true );
		}
		
		// The party is loaded before UpdateMapInfo and CreateMap, which build the map from current
		// data.
		CharacterFactory.LoadParty();

		UpdateMapInfo();

		bool isTutorial = SequenceManager.IsTutorial();
		
		// The main menu slides in only on area or world maps, and never in the tutorial, conquest
		// towns or raid towns.
		if (_currentMapType != MapType.Town && !isTutorial && !isConquestTown && !isRaidTown) {
			_mainMenu.BringIn();
		}
		// During the tutorial, notifications are off, the exit button is disabled, and the
		// character-quest button is hidden; outside it, that button appears only when character
		// quests exist.
		if (isTutorial) {
			_mapTutorial.StartTutorial();
			
			_notifyMode = NotifyMode.None;
			
			_btnExit.isEnabled = false;
			_btnExit.UpdateColor(false, true);
			
			_btnCharaQuest.isEnabled = false;
			_btnCharaQuest.cachedGameObject.SetActive(false);
		} else {
			_btnExit.isEnabled = true;
			if(PanelCharaQuestJump.HaveCharaQuests()) {
				_btnCharaQuest.isEnabled = true;
				_btnCharaQuest.cachedGameObject.SetActive(true);
			} else {
				_btnCharaQuest.isEnabled = false;
				_btnCharaQuest.cachedGameObject.SetActive(false);
			}
		}
		

		CreateMap(_currentMapType);
		
		// A pending quest or total-war target (selected_target_id of 0 or more) skips the normal
		// map. Every overlay is hidden so helper selection is the only UI shown, and the uzu panel
		// is destroyed rather than hidden.
		if (_selectedQuestId > 0 || DataManager.totalwar.clientData.selected_target_id >= 0) {
			SequenceManager.FinishTransition();
			_touchBlock.enabled = false;
			_mainMenu.Dismiss();
			if (_panelAreaMap != null) {
				_panelAreaMap.Dismiss();
			}
			if (_panelTown != null) {
				_panelTown.Dismiss(false);
			}
			if (_areaCompState != null) {
				_areaCompState.gameObject.SetActive(false);
			}
			if (_casinoState != null) {
				_casinoState.gameObject.SetActive(false);
			}
			if (_casinoInfo != null) {
				_casinoInfo.gameObject.SetActive(false);
			}
			if (_panelTotalWar != null) {
				_panelTotalWar.setAllActive(false);
			}
			if (_conquestIcon != null) {
				_conquestIcon.ShowInfomation(false);
			}
			if( _uzu != null){
				_uzu.gameObject.SetActive(false);
				NGUITools.Destroy(_uzu.gameObject);
				_uzu = null;
			}
			if (_areaConquestState != null) {
				_areaConquestState.gameObject.SetActive(false);
			}
			if(_expUpIcon != null){
				_expUpIcon.gameObject.SetActive(false);
			}
			// The selected data is chosen by town kind. Raid and conquest look up
			// _selectedQuestId, total war uses the stored target ID, uzu asks its manager, and any
			// other town takes the quest progress digest.
			if (isRaidTown) {
				_selectedRaidInfo = DataManager.raid.findRaidInfo(_selectedQuestId);
			}else if(isConquestTown){
				_selectedConquest = DataManager.conquest.findConquestParam(_selectedQuestId);
			}else if ( isTotalWarTown ){
				int selectTargetId = DataManager.totalwar.clientData.selected_target_id;
				_selectedTotalWarTargetInfo = DataManager.totalwar.targetdata.getTargetInfo(selectTargetId);
			}else if( isUzuTown ){
                 _selectedUzu = DataManager.Uzu.GetSelectedUzuInfo();   
			}else {
				_selectedQuest = DataManager.quest.getDigestProgress(_selectedQuestId);
			}
			
			CreateHelperSelect();
		}
		
		// Started by name so OnDestroy can stop it with the same string.
		StartCoroutine("AsyncReceiver");
	}

	// Use this for initialization
	void Start()
	{
		// PlayBGM runs before _currentWorldID is reloaded from PlayerPrefs below, so it sees the
		// value left in the static field.
		PlayBGM();

		// Max keeps the sequence out of every real state until the map is built.
		_state = MapSeqState.Max;
		
		_touchBlock.enabled = true;
		
		SetSideCover(false);
		
		// Defaults to world 1 when nothing is saved, and a stored value of zero or less is also
		// forced to 1.
		_currentWorldID = PlayerPrefs.GetInt("WorldId", 1);
		if (_currentWorldID <= 0) {
			_currentWorldID = 1;
		}
		// Worked case: the server says relogin is needed, no quest is pending, and
		// NeedCheckReloginAfter returns true. Then _checkReloginAfter becomes true, bCheckRelogin
		// false, and StartMap runs now; the next Start performs the check.
		bool bCheckRelogin = true;
		if (!_checkReloginAfter) {
			bCheckRelogin = DataManager.accessor.isNeedRelogin();
			
			// 強制クエストに挑戦するなら再起動をしない
			if( bCheckRelogin == true ){
				if( 0 < SeqMap._selectedQuestId ){
					_checkReloginAfter = true;
					bCheckRelogin = false;
				}else{
				 	_checkReloginAfter = NeedCheckReloginAfter();
					bCheckRelogin = !_checkReloginAfter;
				}
			}
		}
		
		// When master data needs updating, the map is built without StartMap and the update dialog
		// is shown. Any other result, including other errors, falls through to StartMap.
		if( bCheckRelogin == true ){
			_checkReloginAfter = false;
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.checkDayProceed(delegate(DP_RESULT result) {
				SequenceManager.ShowProgressIcon(false);
				if (result == DP_RESULT.ERR_MASTER_NEEDUPDATE) {
					SequenceManager.FinishTransition();
					_gameInfo.UpdatePlayerInfo();
					CreateMap(_currentMapType);
					_notifyMode = NotifyMode.MasterDataUpdate;
					showUpdateMasterData(false);
				} else {
					StartMap();
				}
			});
		}else{
			StartMap();
		}
	}
    // ------------------------------------------------------------------
    /// <summary>
    /// Raises the destroy event.
    /// </summary>
	void OnDestroy()
	{
		// Stops the coroutine and clears the singleton so no callback reaches a destroyed map.
		StopCoroutine("AsyncReceiver");
		s_instance = null;
	}

	// 通信後再起動かを判別する　true：再起動しなくてはならない
	bool NeedCheckReloginAfter()
	{
		// A raid town returns true only when returning from a raid while raids are open and a boss
		// is selected.
		if( SeqMap.isRaidTown ){
			if( PanelTown.lastMode == PanelTown.LastMode.AfterRaid ){
				if( DataManager.gameinfo.raid.isOpen == true && PanelTown.GetSelectedRaidBossInfo() != null ){
					return true;
				}
			}
			return false;
		}
		
		if( SequenceManager.IsTutorial() || _currentAreaID < 0 ){
			return false;
		}
		
		if( isCoverEventArea && DataManager.gameinfo.cover.isPlayable == false ){
			return false;
		}
		
		daAreaInfo areaInfo = DataManager.map.getAreaInfo( _currentAreaID );
		QuestDigest lastQuest = DataManager.quest.lastPlayedQuest;
		
		if( areaInfo == null || lastQuest == null ){
			return false;
		}
		
		// When inside a town, this needs the quest-effect flag and compares the last-played
		// snapshot with fresh progress. A treasure entry closed before and open now returns true;
		// with no treasure array, a higher step does, e.g. step 2 before and 3 now.
		if( 0 <= _currentTownID ){
			if( PanelTown._setQuestEffect == false ){
				return false;
			}
			QuestDigest newQuest = DataManager.quest.getDigestProgress( lastQuest.quest_id );
			if( lastQuest.eneset_treasure != null ){
				for( int i=0; i<lastQuest.eneset_treasure.Length; ++i ){
					// Entries are compared at the same index in the old and new treasure arrays.
					if( lastQuest.eneset_treasure[i].isClosed != false && newQuest.eneset_treasure[i].isClosed == false ){
						return true;
					}
				}
			}else{
				if( lastQuest.stepCurrent < newQuest.stepCurrent ){
					return true;
				}
			}
				
		}else{
			// On the area map, this needs the route-open effect flag and a route-open quest. It
			// returns true when an event-free route matches the last quest's area, from and to.
			if( PanelAreaMap._setRouteOpenEffect == false ){
				return false;
			}
			
			if( DataManager.quest.isRouteOpenQuest == true ){
				daRouteInfo route;
				for( int i=0; i<areaInfo.routes.Count; ++i ){
					route = areaInfo.routes[i];
				
					if( 	route.events == 0
						 && 	route.areaId == lastQuest.area_id
						 && 	route.from == lastQuest.from
						 && 	route.to == lastQuest.to
						){
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Shows a title-less, OK-only dialog; closing it dismisses the dialog with the touch sound.
	/// </summary>
	void ShowCoverEventIsOver()
	{
		CreateCommonDialog();
		
		_commonDialog.SetCommonDialog(delegate(bool result) {
			// Unity's overloaded == reports a destroyed component as null, so the callback quits
			// if the map was torn down before it fired.
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			DismissCommonDialog("SE_TOUCH");
		}, PanelCommonDialog.TitleType.None, string.Empty, "戦の年代記イベントは終了しました。", true, false);
		
		_commonDialog.SetOKButtonTxt("OK");
	}
	
	// -------------------------------------------------------------------
	// マップデータ情報の更新
	// -------------------------------------------------------------------
	void UpdateMapInfo(){
		// Refreshes map progress and the player header, then recomputes every one-shot effect flag
		// from current data.
		DataManager.quest.updateMap();
		_gameInfo.UpdatePlayerInfo();
		_showCoverFeverEffect = false;
		// The fever effect is considered only while the cover event is playable.
		if ( DataManager.cover.isPlayable ){
			_showCoverFeverEffect = DataManager.cover.hasFeverEffect();
		}
		_showConquestEffect = false;
		_showConquestBattleEnd = -1;
		_showConquestRare = false;
		// With a playable conquest event, the expedition, rare and battle-end flags are captured.
		// Otherwise the stored previous expedition count, enemy count and battle base ID (-1) are
		// reset.
		if( DataManager.gameinfo.subjugation != null ){
			if( DataManager.conquest.getCurrentCoquestEventData() != null && DataManager.conquest.getCurrentCoquestEventData().isPlayable ){
				_showConquestEffect = DataManager.conquest.isExpedition();
				_showConquestRare = DataManager.conquest.isRareEffect();
				_showConquestBattleEnd = DataManager.conquest.getPreBattleBaseId();
			}else{
				DataManager.conquest.setPreExpeditionCnt();
				DataManager.conquest.setPreEnemyNum();
				DataManager.conquest.setPreBattleBaseId( -1 );
			}
		}
		_showSearchEnd = false;
		int endTime = 0;
		// Finds the latest end_time among finished explorers, skipping null entries. For example,
		// with explorers ending at 100 and 200 and server time 150, only 100 counts. If that beats
		// the saved LastSearchEndTime (0 when absent), the effect shows once and 100 is saved so
		// it is not repeated.
		if( DataManager.search.explorer_list != null ){
			if( DataManager.search.explorer_list.Length > 0 ){
				int completeNum = 0;
				for( int i = 0; i < DataManager.search.explorer_list.Length; i++ ){
					if( DataManager.search.explorer_list[i] == null ){
						continue;
					}
					bool isComplete = DataManager.search.explorer_list[i].end_time <= DataManager.getServerTime();
					if( isComplete ){
						if( endTime < DataManager.search.explorer_list[i].end_time ){
							endTime = DataManager.search.explorer_list[i].end_time;
						}
						completeNum++;
					}
				}
				
				int oldEndTime = PlayerPrefs.GetInt( "LastSearchEndTime" );
				if( endTime > oldEndTime ){
					_showSearchEnd = true;
					PlayerPrefs.SetInt( "LastSearchEndTime", endTime );
				}
			}
		}
		
		// Clears the list of newly added quest characters.
		PanelLvUpChara._newQuestCharaList.Clear();
	}
	
	void OnEnable(){
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed map
		// from receiving finger-down events.
		FingerGestures.OnFingerDown += SeqMap_OnFingerDown;
	}
	
	void OnDisable(){
		FingerGestures.OnFingerDown -= SeqMap_OnFingerDown;
	}

	// マップのBGMを流す
	void PlayBGM(){
		// Towns always play the menu BGM.
		if( _currentMapType == MapType.Town ){
			SoundManager.GetBgmPlayer().Play("BGM_MENU");
		}else{
			// Starts from the area's world. A positive _currentWorldID overrides it, and the raid
			// fallback of 1 applies only when that static is zero or less.
			int worldID = -1;
			daAreaInfo areaInfo = DataManager.map.getAreaInfo( _currentAreaID );
			if( areaInfo != null ){
				worldID = areaInfo.worldId;
			}
			
			if( 0 < _currentWorldID ){
				worldID = _currentWorldID;
			}else if( isRaidTown == true ){
				worldID = 1;
			}
			// Priority is conquest, then uzu, then collaboration towns with a non-empty random
			// track, then a cover area's own BGM, then world 1 or the field-02 track.
			if( isConquestTown == true ){
				SoundManager.GetBgmPlayer().Play("BGM_FIELD_TOUBATU_01");
			}else if( isUzuTown == true ){
				SoundManager.GetBgmPlayer().Play("BGM_FIELD_UZU");
			}else if(DataManager.collabo.isCollaboOpen()) {
				if (DataManager.collabo.isCollaboTown(SeqMap._currentAreaID, SeqMap._currentTownID) && DataManager.collabo.getRandomBGM(SeqMap._currentAreaID, SeqMap._currentTownID).Length > 0) {
					SoundManager.GetBgmPlayer().Play(DataManager.collabo.getRandomBGM(SeqMap._currentAreaID, SeqMap._currentTownID));
				} else if (worldID == 1) {
					// When the world-1 loop is already playing it only fades back in, so returning
					// to the map does not restart the intro.
					if (SoundManager.GetBgmPlayer().IsPlaying("BGM_FIELD_01_LOOP")) {
						SoundManager.GetBgmPlayer().FadeIn(0.3f);
					} else {
						SoundManager.GetBgmPlayer().PlayIntroLoop("BGM_FIELD_01_INTRO", "BGM_FIELD_01_LOOP", 1.0f);
					}
				} else {
					SoundManager.GetBgmPlayer().Play("BGM_FIELD_02");
				}
			}else if( isCoverEventArea && DataManager.gameinfo.cover.bgm != null && DataManager.gameinfo.cover.bgm.Length > 0 ){
				SoundManager.GetBgmPlayer().Play(DataManager.gameinfo.cover.bgm);
			}else if( worldID == 1 ){
				if(SoundManager.GetBgmPlayer().IsPlaying("BGM_FIELD_01_LOOP")) {
					SoundManager.GetBgmPlayer().FadeIn(0.3f);
				}else {
					SoundManager.GetBgmPlayer().PlayIntroLoop("BGM_FIELD_01_INTRO", "BGM_FIELD_01_LOOP", 1.0f);
				}
			}else{
				SoundManager.GetBgmPlayer().Play("BGM_FIELD_02");
			}
		}
	}
	
	/// <summary>
	/// Idempotent: the icon is built once under its anchor and given this object to report back to.
	/// </summary>
	void CreateRaidBossIcon(){
		if( _raidBossIcon != null ){
			return;
		}
		GameObject newObj = NGUITools.AddChild( _nullRaidBossItem, Resources.Load("2D/Prefab/NetEvent/Button_BossIcon") as GameObject );
		
		newObj.name = "Button_BossIcon";
		_raidBossIcon = newObj.GetComponent<RaidBossIcon>();
		_raidBossIcon.Initialize( gameObject );
	}
	
	void ShowRaidBossEffect(){
		// An angry boss plays the cooperative cut-in, whose close callback restores the state.
		// Otherwise an existing effect panel is required, and if it is missing the method returns
		// without clearing the flag or changing state.
		if( DataManager.raid.isAngerBoss() == true ){
			CreateCoopRaidCutin();		
		}else{
			if( _raidBossEffect == null ){
				return;
			}
			SoundManager.GetBgmPlayer().FadeOut( 0.2f, 0.3f );
			SoundManager.GetSePlayer().PlaySE( "SE_EVENT_OPEN" );
			
			_touchBlock.enabled = true;
			_raidBossEffect.StartEffect();
		}
	
		_showRaidBossEffect = false;
		
		_state = MapSeqState.RaidBossEffect;
	}
	
	/// <summary>
	/// Requires _raidBossEffect to exist. It destroys the panel, clears the new-boss data, unblocks
	/// touch, shows the boss icon and restores the state for the current map type.
	/// </summary>
	void EndRaidEffect(){
		_raidBossEffect.gameObject.SetActive(false);
		NGUITools.Destroy(_raidBossEffect.gameObject);
		_raidBossEffect = null;
		_showRaidBossEffect = false;
		
		DataManager.raid.clearNewOwnedBossEffect();
		
		_touchBlock.enabled = false;
		
		CreateRaidBossIcon();
		_raidBossIcon.ShowButton( true );
		
		if( _currentMapType == MapType.Area ){
			_state = MapSeqState.AreaMap;		
		}else{
			_state = MapSeqState.SelectQuest;
		}
		
		SoundManager.GetBgmPlayer().FadeIn( 0.2f );
	}

	/// <summary>
	/// Reuses an existing cut-in. Its close callback nulls the field so the next call builds a
	/// fresh one.
	/// </summary>
	void CreateCoopRaidCutin(){
		if( _panelCoopRaidCutIn == null ){
			GameObject newObj = NGUITools.AddChild( _nullEventEffect, Resources.Load("2D/Prefab/NetEvent/Raid/Panel_CoopRaidCutIn") as GameObject );
			_panelCoopRaidCutIn = newObj.GetComponent<PanelCoopRaidCutIn>();
		}
		
		if( _panelCoopRaidCutIn != null ){
			SoundManager.GetBgmPlayer().FadeOut( 0.2f, 0.3f );
			SoundManager.GetSePlayer().PlaySE( "SE_BOSS_APPEAR_02" );
			_panelCoopRaidCutIn.Initialize();
			
			_panelCoopRaidCutIn.BringIn( delegate(bool ret) {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				_panelCoopRaidCutIn.Dismiss( true );
				_panelCoopRaidCutIn = null;
				
				if( _currentMapType == MapType.Area ){
					_state = MapSeqState.AreaMap;		
				}else{
					_state = MapSeqState.SelectQuest;
				}

				SoundManager.GetBgmPlayer().FadeIn( 0.2f );
				
				_showRaidBossEffect = false;
				DataManager.raid.clearNewOwnedBossEffect();
			});
		
		}
	}

	// 年代記都市追加
	void CreateCoverIcon(){
		if( _currentAreaID == DataManager.gameinfo.cover.area_id ){
			return;
		}
		if( SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max ){
			return;
		}
		if( _coverIcon != null ){
			return;
		}
		
		GameObject newObj = NGUITools.AddChild( _nullCoverIcon, Resources.Load("2D/Prefab/NetEvent/Button_CoverIcon") as GameObject );
		
		newObj.name = "Button_CoverIcon";
		_coverIcon = newObj.GetComponent<CoverIcon>();
		_coverIcon.Initialize( gameObject );
	}

	public void SelectCoverIcon(){
		SelectEventArea();
	}

	/// <summary>
	/// Between the event end and the distribution end, only an error window is shown. Nothing
	/// happens at all unless the cover event is playable.
	/// </summary>
	public void SelectEventArea() {
		if (DataManager.gameinfo.cover.event_end < DataManager.getServerTime()
			&& DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
			SequenceManager.SetErrorWindow( delegate(bool res){ return; },
				"戦の年代記イベントは終了しました",
				"OK",
				null
			);
			return;
		}
		
		int targetAreaId = DataManager.gameinfo.cover.area_id;
		
		if (DataManager.cover.isPlayable) {
			// A negative point value means no cover data has been loaded yet. The method fetches
			// it and the opening drama, then goes to the Event sequence with Map as its return.
			// Otherwise it switches area and reloads Map directly.
			if (DataManager.cover.point < 0) {
				SequenceManager.ShowProgressIcon( true );
				DataManager.accessor.updateCoverData(delegate(DP_RESULT ret) {
					if (ret != DP_RESULT.OK) {
						SequenceManager.ShowProgressIcon( false );
						return;
					}
					DataManager.accessor.getCoverOpeninng(delegate(DP_RESULT res, daDrama dramaData) {
						SequenceManager.ShowProgressIcon( false );
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						if (res != DP_RESULT.OK) {
							return;
						}
						SeqEvent.SetDramaInfo(dramaData, "Map");
						
						// _lastAreaID keeps the area being left, and the town is cleared so the
						// area map opens.
						_lastAreaID = _currentAreaID;
						_currentAreaID = targetAreaId;
						_currentTownID = -1;
						_currentMapType = MapType.Area;
						SequenceManager.ChangeSequence("Event", TransitionType.FadeWait );
					});
				});
			} else {
				_lastAreaID = _currentAreaID;
				_currentAreaID = targetAreaId;
				_currentMapType = MapType.Area;
				SequenceManager.ChangeSequence( "Map" );
			}
		}
	}
	
	/// <summary>
	/// True when the stored total-war unixTime and the current server time fall on the same year,
	/// month and day according to DataManager.getDateTime; for example, two times on one day at
	/// different hours give true.
	/// </summary>
	private bool IsEnableTotalWarCutInDate()
	{
		int serverTime = DataManager.totalwar.clientData.unixTime;
		System.DateTime serverDate = DataManager.getDateTime( serverTime );
		int nowTime = DataManager.getServerTime();
		System.DateTime nowDate = DataManager.getDateTime( nowTime );
		
		if( serverDate.Year != nowDate.Year 
				|| serverDate.Month != nowDate.Month 
				|| serverDate.Day != nowDate.Day
		){
			return false;
		}
		return true;
	}

	// 年代記フィーバー開始演出
	void ShowCoverFeverEffect( bool next_quest = false ){
		SoundManager.GetBgmPlayer().FadeOut( 0.2f, 0.3f );
		SoundManager.GetSePlayer().PlaySE( "SE_EVENT_OPEN" );
		
		GameObject newObj = NGUITools.AddChild( _nullEventEffect, Resources.Load("2D/Prefab/NetEvent/Panel_Travel_Fever") as GameObject );		
		PanelFeverEffect feverEffect = newObj.GetComponent<PanelFeverEffect>();
		string endOfEffect = "EndFeverEffect";
		if( next_quest ){
			endOfEffect = "EndFeverEffectAndGoQuest";
		}
		else if( _state == MapSeqState.SelectHelper ){
			endOfEffect = "EndFeverEffectSelectHelper";
		}
		
		feverEffect.Initialize( DataManager.cover.fever.type, DataManager.cover.feverText, gameObject, endOfEffect );
		
		_touchBlock.enabled = true;
		_state = MapSeqState.CoverFeverEffect;
	}
	
	/// <summary>
	/// Clears the fever flag and data so the effect does not replay, unblocks touch, restores the
	/// state by map type and fades the BGM back in.
	/// </summary>
	void EndFeverEffect(){
		_showCoverFeverEffect = false;
		DataManager.cover.clearFeverModeEffect();
		
		_touchBlock.enabled = false;
		if( _currentMapType == MapType.Area ){
			_state = MapSeqState.AreaMap;		
		}else{
			_state = MapSeqState.SelectQuest;
		}
		
		SoundManager.GetBgmPlayer().FadeIn( 0.2f );
	}
}
