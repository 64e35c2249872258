/*
 * Builds and runs a scrollable 2D area map. CreateAreaMap loads the area data and starts the
 * texture coroutine, then creates landmark, uzu, path and target icons and places the character.
 * Update then steps through the walk, target, route-open and focus-slide effects. Selection
 * methods change the `_state` that callers read through GetCurrentState, and ClearSelectedState
 * returns it to Update. The character's route position lives in `_lastFromId`/`_lastToId` and is
 * saved to PlayerPrefs under "LastFrom"/"LastTo" plus the area id. The static
 * `_setRouteOpenEffect` decides whether a route-open effect may still play. DestroyMapItems tears
 * everything down so the next CreateAreaMap rebuilds from scratch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PanelAreaMap : MonoBehaviour
{
	/// <summary>
	/// Value callers read through GetCurrentState. Max means no map is built, and Update is the
	/// idle interactive state. The remaining values are set by the selection methods or by the
	/// effect sequence, and ClearSelectedState or UpdateFocus return the state to Update.
	/// </summary>
	public enum AreaMapState
	{
		PlayingEffects = 0,
		Update,
		SelectLandmark,
		CardNumOver,
		CheckAP,
		SelectItem,
		SelectBattleTarget,
		TreasureGet,
		Max
	};
	/// <summary>
	/// Drives the switch in Update, where Max means nothing to animate. A walk goes CharaMoving,
	/// then TargetEffect, then TargetInfo, or else CharaMoving, RouteEffect, RouteOpenEffect.
	/// NewBarOpen has no case in Update, so it holds until the dialog callback calls
	/// ClearSelectedState.
	/// </summary>
	public enum EffectState
	{
		CharaMoving = 0,
		TargetEffect,
		TargetInfo,
		RouteEffect,
		RouteOpenEffect,
		MoveFocus,
		NewBarOpen,
		Max
	};

	public UIPanel		_panelMap;
	public UITexture	_mapTex;
	public GameObject	_nullAreaName;
	public UILabel		_areaName;
	public GameObject	_mapDragRoot;
	public CharaIcon	_charaIcon;
	public GameObject	_rootPath;
	public GameObject	_rootLandmark;
	public GameObject	_rootMapItems;
	public GameObject	_nullEffect;
	public GameObject	_nullEffectEvent;
	public UISprite		_eventEffectSprite;
	public GameObject	_nullMapBase;

	/// <summary>
	/// Static, so it is shared by every instance and survives a rebuild of this panel.
	/// CheckRouteOpen needs it true, and it is cleared once a route-open effect ends, when no route
	/// opens, or when the player selects something.
	/// </summary>
	public static bool	_setRouteOpenEffect = true;

	/// <summary>
	/// Character position as route endpoints (place ids). A `_lastToId` of -1 means the character
	/// stands on the `_lastFromId` landmark, and -1 in both means unknown.
	/// </summary>
	private int	_lastFromId = -1;
	private int _lastToId = -1;
	/// <summary>
	/// Indexed by `(int)_currentTarget.GetTargetType()` in the TargetEffect step, so only target
	/// types whose int value is 0 to 2 have a sprite here.
	/// </summary>
	static private string[] _targetInfoTex =
	{
		"main_gui_logo_map_Quest_01",
		"main_gui_logo_map_Battle_01",
		"main_gui_logo_map_Bonus_01"
	};
	private MapTextureManager	_mapTexManager;
	/// <summary>
	/// True from the start of a texture load in CreateAreaMap until LoadMapTexture finishes.
	/// Callers poll it through IsLoadingTexture.
	/// </summary>
	private bool				_isLoadingTexture;
	private UIDragObject		_dragObj;
	private BoxCollider			_mapCollider;
	private daAreaInfo			_areaInfo;
	private PanelQuestDigest	_digestPanel;
	private List<LandmarkIcon>	_landmarkList;
	private List<MapPath>		_pathList;
	private List<TargetIcon>	_targetList;
	/// <summary>
	/// Uzu icons keyed by uzu id, kept apart from `_landmarkList` so RecreateUzuIcon can rebuild
	/// only them. CreateUzuIcon also uses the key to skip duplicates.
	/// </summary>
	private Dictionary<int, LandmarkIcon>	_landmarkUzuDic;
	/// <summary>
	/// Container objects created lazily by CreateAreaMap and destroyed, with all their children, in
	/// DestroyMapItems.
	/// </summary>
	private GameObject	_nullTowns;
	private GameObject	_nullPath;
	private GameObject	_nullTargetIcon;
	private AreaMapState _state = AreaMapState.Max;
	private int		_areaID;
	private int		_selectedTownID;
	/// <summary>
	/// Target the current action or effect works on. SelectTarget or CreateOpenTargets set it, and
	/// most effect steps in Update dereference it without a null check.
	/// </summary>
	private TargetIcon		_currentTarget;
	/// <summary>
	/// Set by CheckRouteOpen when the opened route leads to a place with `gacha &gt; 0` outside the
	/// tutorial. At the end of RouteOpenEffect it decides whether the dialog appears.
	/// </summary>
	private bool			_bInformNewGacha = false;
	private EffectState		_effectState = EffectState.Max;
	/// <summary>
	/// Countdown in seconds used by RouteEffect and RouteOpenEffect.
	/// </summary>
	private float	_counter;
	private float	_mapWidth;
	private float	_mapHeight;
	/// <summary>
	/// `_focusPosition` is the slide target, `_startPosition` is the negated drag-root position
	/// when the slide starts, and `_transPosition` is the running position handed to AdjustMapPos
	/// each frame.
	/// </summary>
	private Vector3	_focusPosition = new Vector3(0f, 0f, 0f);
	private Vector3	_startPosition = new Vector3(0f, 0f, 0f);
	private Vector3	_transPosition = new Vector3(0f, 0f, 0f);

	private GameObject		_nullCommonDialog;
	private PanelCommonDialog	_commonDialog;
	/// <summary>
	/// Distance still to slide on each axis. UpdateFocus reduces it every frame, and the slide ends
	/// when both reach zero.
	/// </summary>
	private float			_lateTrans_X = 0f;
	private float			_lateTrans_Y = 0f;
	/// <summary>
	/// Set by SetFocus. It makes RestoreCharaPos start an animated slide instead of jumping the map
	/// straight to the character.
	/// </summary>
	private bool			_isSetFocus = false;

	/// <summary>
	/// Limits the `UpdateGeometry` call in LoadMapTexture to the first load. DestroyMapItems does
	/// not reset it.
	/// </summary>
	private bool			_firstTime = true;

	private readonly int	_spLotteryAreaId	= 4;	// Sp_lottery
	private readonly int	_spLotteryPlaceId	= 9;	// Sp_lottery
	/// <summary>
	/// Divisor in UpdateFocus, so each slide covers its full distance in about this many seconds.
	/// </summary>
	private readonly float	_slideTime			= 1f;

	private GameObject _myGameObject;
	private Transform _myTranform;
	public GameObject cachedGameObject { get { return _myGameObject; } }
	public Transform cachedTransform { get { return _myTranform; } }

	/// <summary>
	/// Resets all runtime state. It needs the serialized `_nullMapBase` to carry a UIDragObject and
	/// a BoxCollider, because both are read once here and used later in CreateAreaMap.
	/// </summary>
	void Awake()
	{
		_myGameObject = gameObject;
		_myTranform = transform;
		_mapTexManager = null;
		_mapTex.mainTexture = null;
		_mapTex.enabled = false;
		_isLoadingTexture = false;
		_dragObj = _nullMapBase.GetComponent<UIDragObject>();
		_mapCollider = _nullMapBase.GetComponent<BoxCollider>();
		_digestPanel = null;
		_landmarkList = new List<LandmarkIcon>();
		_pathList = new List<MapPath>();
		_targetList = new List<TargetIcon>();
		_landmarkUzuDic = new Dictionary<int, LandmarkIcon>();
		_nullTowns = null;
		_nullPath = null;
		_nullTargetIcon = null;
		_state = AreaMapState.Max;
		_areaID = -1;
		_selectedTownID = -1;
		_bInformNewGacha = false;
		_currentTarget = null;
		_effectState = EffectState.Max;
		_nullCommonDialog = null;
		_commonDialog = null;
		_firstTime = true;

		_nullEffectEvent.SetActive(false);
	}

	/// <summary>
	/// Advances at most one effect step per frame, and only one case runs per frame.
	/// </summary>
	void Update()
	{
		switch (_effectState)
		{
		// Each frame this moves the character to the path's animated edge. When the path animation
		// stops there are two endings. If a route-open effect is pending, the character stands on
		// the destination, which is opened, and RouteEffect follows. Otherwise the character stays
		// on the route and the target pop-up follows.
		case EffectState.CharaMoving:
			if (_currentTarget == null)
				break;

			MapPath path= _currentTarget.GetPath();
			bool isPlaying = path.IsAnimating();
			CharaIcon.CharaType type = (CharaIcon.CharaType)_areaInfo.chara;
			Vector3 current = path.GetCurrentEdgePos();
			_charaIcon.SetCharacter(type, current, true);
			if (!isPlaying)
			{
				_charaIcon.StopCharacter();
				if (_setRouteOpenEffect)
				{
					// A to-id of -1 makes RestoreCharaPos place the character on this landmark
					// rather than on the path.
					_lastFromId = path.GetToID();
					_lastToId = -1;
					SetLandmarkState(_lastFromId, LandmarkIcon.OpenState.Open);
					SetEffectRouteOpen();
					_effectState = EffectState.RouteEffect;
				}
				else
				{
					_lastFromId = path.GetFromID();
					_lastToId = path.GetToID();
					_effectState = EffectState.TargetEffect;
				}
				// Saved now so that a later CreateAreaMap, even after a restart, restores the same
				// spot.
				PlayerPrefs.SetInt("LastFrom" + _areaID.ToString(), _lastFromId);
				PlayerPrefs.SetInt("LastTo" + _areaID.ToString(), _lastToId);
			}
			break;
		case EffectState.TargetEffect:
			SoundManager.GetSePlayer().PlaySE("SE_MAP_POINT");
			_nullEffectEvent.SetActive(true);
			_eventEffectSprite.spriteName = _targetInfoTex[(int)_currentTarget.GetTargetType()];
			_effectState = EffectState.TargetInfo;
			break;
		case EffectState.TargetInfo:
			// Waits until the pop-up's Animation has stopped before handing control on.
			if (!_nullEffectEvent.GetComponent<Animation>().isPlaying)
			{
				_nullEffectEvent.SetActive(false);
				// A treasure goes straight to the server request. Any other type shows
				// SelectBattleTarget, which the caller polls and answers.
				if (_currentTarget.GetTargetType() == RouteStepType.Treasure)
				{
					ExecTreasure();
				}
				else
				{
					_state = AreaMapState.SelectBattleTarget;
				}
				_effectState = EffectState.Max;
			}
			break;
		case EffectState.MoveFocus:
			UpdateFocus();
			break;
		// First waits out the 0.5 s set by SetEffectRouteOpen. Then it spawns the effect prefab
		// and reuses `_counter` for the clip length, falling back to 1.3 s when the clip has no
		// length. The object itself is destroyed after 3 s, whatever the counter says.
		case EffectState.RouteEffect:
			_counter -= Time.deltaTime;
			if (_counter <= 0f)
			{
				GameObject obj = NGUITools.AddChild(_nullEffect, Resources.Load("2D/Prefab/Map/Effect_RouteOpen") as GameObject);
				_counter = obj.GetComponent<Animation>().clip.length;
				if (_counter <= 0f)
				{
					_counter = 1.3f;
				}
				Destroy(obj, 3f);
				_effectState = EffectState.RouteOpenEffect;
			}
			break;
		// Once the clip time has passed, the static flag is cleared so this route's effect does
		// not play again. With a new gacha place, NewBarOpen holds until the dialog's OK, and
		// without one the state is cleared at once.
		case EffectState.RouteOpenEffect:
			_counter -= Time.deltaTime;
			if (_counter <= 0f)
			{
				_setRouteOpenEffect = false;
				if (_bInformNewGacha)
				{
					_effectState = EffectState.NewBarOpen;
					CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool ret) => {
						// Unity's overloaded `== null` is true for a destroyed component, so the
						// callback returns instead of touching fields of a panel that is gone.
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
						ClearSelectedState();
					},
					PanelCommonDialog.TitleType.Texture,
					"com_gui_Caption_GachaOpen",
					"新しい酒場へ行けるようになりました。\n新たな仲間との出会いを探しに行こう！",
					true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
				else
				{
					ClearSelectedState();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Polls the texture manager every frame and keeps waiting for as long as it returns null.
	/// Yields between steps so that geometry is updated and the transition finishes on separate
	/// frames. It is started by name, which lets Dismiss and DestroyMapItems stop it by name.
	/// </summary>
	private IEnumerator LoadMapTexture()
	{
		Texture2D map = null;
		while (map == null)
		{
			map = _mapTexManager.GetAreaMapTex();
			yield return null;
		}
		_mapTex.mainTexture = map;
		_mapTex.enabled = true;
		_mapTex.MarkAsChangedLite();
		yield return null;
		if (_firstTime)
		{
			_mapTex.UpdateGeometry(_panelMap, true);
			_firstTime = false;
		}
		_isLoadingTexture = false;
		yield return null;
		// Ends the screen transition only after the texture is visible. The reuse branch in
		// CreateAreaMap makes the same call immediately.
		SequenceManager.FinishTransition();
		yield return null;
	}

	// 交戦イベント時のアイコン演出制御
	public void SetTotalWarEventEffect(bool enable) {
		// Scans only `_landmarkList`, so uzu icons are never affected. Every landmark matching the
		// total-war area and town gets the same flag.
		daPlaceInfo placeInfo = null;
		for (int cnt = 0; cnt < _landmarkList.Count; ++cnt) {
			LandmarkIcon icon = _landmarkList[cnt];
			placeInfo = icon.GetPlaceInfo();
			if (placeInfo.areaId == SeqMap._totalWarAreaID && placeInfo.placeId == SeqMap._totalWarTownID) {
				icon.SetEventEffect(enable);
			}
		}
	}

	public bool IsLoadingTexture()
	{
		return _isLoadingTexture;
	}

	/// <summary>
	/// Clears any open digest panel and loads the area data. The texture is reused when its name
	/// already matches, and loaded asynchronously otherwise. For the area already shown it only
	/// restores the character and keeps the existing icons. For a new area it sizes the map and
	/// clip range, then rebuilds landmarks, uzu icons, paths and targets, places the character, and
	/// may start a route-open walk.
	/// </summary>
	public void CreateAreaMap(int id)
	{
		cachedGameObject.SetActive(true);

		if (_digestPanel != null)
		{
			_digestPanel.Dismiss();
		}
		_areaInfo = DataManager.map.getAreaInfo(id);

		GameObject obj = null;
		if (_mapTexManager == null)
		{
			obj = GameObject.Find("MapTextureManager");
			_mapTexManager = obj.GetComponent<MapTextureManager>();
		}
		// The name check is what lets a second call for the same area skip the reload.
		// DestroyMapItems nulls the texture, so after a teardown the texture always reloads.
		if (_mapTex.mainTexture != null && _mapTex.mainTexture.name == _areaInfo.tex)
		{
			_mapTex.enabled = true;
			_mapTex.MarkAsChanged();
			_isLoadingTexture = false;
			SequenceManager.FinishTransition();
		}
		else
		{
			_isLoadingTexture = true;
			_mapTex.enabled = false;
			_mapTexManager.LoadAreaMapTex(_areaInfo.tex);
			StartCoroutine("LoadMapTexture");
		}
		// Same area: icons and paths from the earlier build stay as they are. In a raid town the
		// character is not moved either.
		if (id == _areaID)
		{
			if (SeqMap.isRaidTown == false) {
				RestoreCharaPos();
			}
			return;
		}
		// The new area's saved position, with -1 when none is stored.
		_lastFromId = PlayerPrefs.GetInt("LastFrom" + id.ToString(), -1);
		_lastToId = PlayerPrefs.GetInt("LastTo" + id.ToString(), -1);

		_areaID = id;
		// The map size comes from the area's sx/sy. It is applied to both the texture scale and
		// the drag collider, so dragging covers the whole map.
		Vector3 clipSize = new Vector3((float)_areaInfo.sx, (float)_areaInfo.sy, 1f);
		_mapTex.cachedTransform.localScale = clipSize;
		_mapCollider.size = clipSize;
		_mapWidth = clipSize.x;
		_mapHeight = clipSize.y;

		// For a map taller than 640 the clip height grows by the excess, which makes the vertical
		// drag limit (clip_y − height)/2. Example: height 800 gives clip_y 960 and a limit of ±80.
		// At 640 or below the limit is 0.
		float clip_y = _mapHeight;
		float height_limit = 640f;
		if (_mapHeight > height_limit)
		{
			clip_y = clip_y + (_mapHeight - height_limit);
		}
		GameObject root = GameObject.Find("MapBase_Root");
		NGUIRootCustom root_custom = root.GetComponent<NGUIRootCustom>();
		// Runs before `manualHeight` is read below.
		root_custom.CalcUIScale();
		UIRoot uiRoot = root.GetComponent<UIRoot>();
		float manual_height = (float)uiRoot.manualHeight;
		// clip_x = 2·width − visible width, where visible width is `Screen.width · manualHeight /
		// Screen.height`. Example: width 1500, 1920×1080 screen, manualHeight 640 gives visible ≈
		// 1137.8 and clip_x ≈ 1862.2. AdjustMapPos then gets limitX = 1862.2/2 − 750 ≈ 181.1.
		float clip_x = _mapWidth + (_mapWidth - (Screen.width * manual_height / Screen.height));
		_panelMap.clipRange = new Vector4(0f, 0f, clip_x, clip_y);
		_areaName.text = _areaInfo.name;

		LandmarkIcon landmark = null;

		// Towns
		if (_nullTowns == null)
		{
			_nullTowns = NGUITools.AddChild(_rootLandmark);
			_nullTowns.name = "Null_Towns";
		}
		// Only the tracking collections are cleared here. The icon objects themselves are
		// destroyed in DestroyMapItems with `_nullTowns`.
		_landmarkList.Clear();
		_landmarkUzuDic.Clear();

		// Picks the town that gets the NEXT icon. During the tutorial this only happens after the
		// QuestEnd step. A route quest marks its destination, any other quest marks its own place,
		// and quests in other areas mark nothing.
		QuestDigest	nextMainQuest = null;
		if (SequenceManager.IsTutorial())
		{
			TutorialManager.TutorialStep	tutorialStep = TutorialManager.GetCurrentTutorialStep();
			if (tutorialStep > TutorialManager.TutorialStep.QuestEnd)
			{
				nextMainQuest = DataManager.quest.nextMainQuest;
			}
		}
		else
		{
			nextMainQuest = DataManager.quest.nextMainQuest;
		}
		int			currentNextTown = -1;
		if (nextMainQuest != null)
		{
			if (nextMainQuest.area_id == _areaID)
			{
				if (nextMainQuest.isRouteQuest)
				{
					currentNextTown = nextMainQuest.to;
				}
				else
				{
					currentNextTown = nextMainQuest.place_id;
				}
			}
		}
		// もし期間イベント中のエリアに居るなら、クエスト選択画面に戻った時にクエストタイトル上にNEXTアイコンを表示
		if (SeqMap.isCoverEventArea)
		{
			QuestCurrent[] covers = DataManager.quest.getAllQuest(QuestType.Event);
			if (covers != null) {
				for (int last = 0; last < covers.Length; ++last) {
					QuestDigest targetQuest = DataManager.quest.getDigestProgress(covers[last].id);
					if (targetQuest != null) {
						if (targetQuest.area_id == _areaID && targetQuest.chapter_cnt > 1) {
							if (targetQuest.kind == QuestKind.Place) {
								currentNextTown = targetQuest.place_id;
								break;
							}
						}
					}
				}
			}
		}

		// Computed only when the special place is reached in this loop. The route loop below
		// reuses it to hide routes that touch that place.
		bool SpLotteryExist = false;
		daPlaceInfo placeInfo = null;
		GameObject goPlaceInfo = null;
		for (int j = 0; j < _areaInfo.places.Count; j++)
		{
			placeInfo = _areaInfo.places[j];
			// The special place is shown when it is enabled or when any route touching it has
			// events. Otherwise it gets no icon and is not added to `_landmarkList`.
			if (_areaInfo.areaId == _spLotteryAreaId && placeInfo.placeId == _spLotteryPlaceId) {
				// スペシャルガチャ場所の判定
				SpLotteryExist = placeInfo.enable || IsSpLotteryExist(_areaInfo);
				if (SpLotteryExist == false)
				{
					continue;
				}
			}
			// The prefab is loaded lazily, at most once per call.
			if (goPlaceInfo == null) {
				goPlaceInfo = Resources.Load("2D/Prefab/Map/LandmarkIcon") as GameObject;
			}
			obj = NGUITools.AddChild(_nullTowns, goPlaceInfo);
			obj.name = "Landmark_" + placeInfo.placeId;
			obj.transform.localPosition = _areaInfo.getLandmarkPos(placeInfo.placeId);
			landmark = obj.GetComponent<LandmarkIcon>();
			landmark.Initialize(cachedGameObject, placeInfo, _dragObj.target, -1, -1);
			if (currentNextTown == placeInfo.placeId)
			{
				landmark.SetNextIcon(true, _rootMapItems);
			}
			else
			{
				landmark.SetNextIcon(false, null);
			}
			// Event effects are skipped in the tutorial. The casino checks run after the quest
			// check and pass the open state straight through, so a closed casino turns off an
			// effect set by an Other-type quest.
			if (SequenceManager.IsTutorial() == false)
			{
				QuestDigest[] quests = placeInfo.getQuests();
				if (quests != null)
				{
					foreach (QuestDigest q in quests)
					{
						if (q.type == QuestType.Other)
						{
							landmark.SetEventEffect(true);
							break;
						}
					}
				}
				// 闇カジノが開催中の場合はそのエフェクト制御
				if (placeInfo.areaId == SeqMap._casinoAreaID && placeInfo.placeId == SeqMap._casinoTownID)
				{
					landmark.SetEventEffect(DataManager.casino.isCasinoOpen(CasinoType.Normal));
				}
				// 刑務所カジノが開催中の場合もそのエフェクト制御
				if (placeInfo.areaId == SeqMap._prisonCasinoAreaID && placeInfo.placeId == SeqMap._prisonCasinoTownID)
				{
					landmark.SetEventEffect(DataManager.casino.isCasinoOpen(CasinoType.Preson));
				}
				// 戦の年代記イベントが開催中の場合はそのエフェクト制御
				if (placeInfo.areaId == SeqMap._totalWarAreaID && placeInfo.placeId == SeqMap._totalWarTownID && DataManager.gameinfo.totalWar != null && DataManager.gameinfo.totalWar.isOpen()) {
					int requestCount = DataManager.totalwar.data.request_cnt;
					bool hasPending = DataManager.totalwar.data.pending;
					int eventExpiredAt = DataManager.totalwar.data.expired_at;
					int currentServerDataTime = DataManager.getServerTime();
					int remainTime = eventExpiredAt - currentServerDataTime;
					if (requestCount > 0 || hasPending) {
						if (remainTime > 0) {
							landmark.SetEventEffect(true);
						}
					}
				}
			}
			_landmarkList.Add(landmark);
		}

		// 渦作成
		if (daUzu.IsUzuOpen())
		{
			CreateUzuIcon();
		}

		// Paths
		if (_nullPath == null)
		{
			_nullPath = NGUITools.AddChild(_rootPath);
			_nullPath.name = "Null_Path";
		}
		else
		{
			for (int p = 0; p < _pathList.Count; p++)
			{
				NGUITools.Destroy(_pathList[p].gameObject);
			}
			_pathList.Clear();
		}

		// Target Icons
		if (_nullTargetIcon == null)
		{
			_nullTargetIcon = NGUITools.AddChild(_rootMapItems);
			_nullTargetIcon.name = "Null_TargetIcon";
		}
		else
		{
			for (int t = 0; t < _targetList.Count; t++)
			{
				TargetIcon target = _targetList[t];
				target.DestroyItem();
			}
			_targetList.Clear();
		}
		// Set before the route loop. The first route that triggers a route opening switches it to
		// PlayingEffects, and the `_state == Update` test below then keeps any later route from
		// triggering a second opening.
		_state = AreaMapState.Update;

		MapPath path;
		float ratio = 0f;
		bool bRouteOpen = false;
		daRouteInfo	route = null;
		GameObject goRouteInfo = null;
		for (int i = 0; i < _areaInfo.routes.Count; i++)
		{
			route = _areaInfo.routes[i];
			// Routes touching the hidden special place are skipped, matching the landmark loop
			// above.
			if (_areaInfo.areaId == _spLotteryAreaId && (route.to == _spLotteryPlaceId || route.from == _spLotteryPlaceId) && !SpLotteryExist) {
				continue;
			}
			Vector3 localPos;
			Vector3 edgePos;
			float length;
			float angle;
			route.getPathInfo(out localPos, out edgePos, out length, out angle);
			if (goRouteInfo == null) {
				goRouteInfo = Resources.Load("2D/Prefab/Map/MapPath") as GameObject;
			}
			obj = NGUITools.AddChild(_nullPath, goRouteInfo);
			obj.name = "Path_" + route.from + "_" + route.to;
			obj.transform.localPosition = localPos;
			obj.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
			path = obj.GetComponent<MapPath>();
			path.Initialize(route, localPos, edgePos, length);
			ratio = 0f;
			// The ratio sets how much of the path is drawn open. An enabled route with no events
			// either opens now (ratio from CreateOpenTargets, e.g. stepMax 3 gives 0.75) or is
			// fully open (1). An enabled route with events is fully open and shows its targets. A
			// disabled route with events opens up to its last done target, and a disabled route
			// without events stays at 0.
			if (route.enable)
			{
				if (_state == AreaMapState.Update && route.events == 0)
				{
					// レイドエリアでしか使用しないボスレイドではここで判定 = trueになった時点でラスボス戦に向かう形になる
					bRouteOpen = CheckRouteOpen(route);
					if (bRouteOpen && DataManager.quest.lastPlayedQuest != null)
					{
						int			targetNum = DataManager.quest.lastPlayedQuest.stepMax;
						// Creates Done icons and sets `_currentTarget` to the last one, which
						// WalkToGoalPt then uses.
						ratio = CreateOpenTargets(path, targetNum);
						_state = AreaMapState.PlayingEffects;
					}
					else
					{
						ratio = 1f;
					}
				}
				else
				{
					ratio = 1f;
					if (route.events > 0)
					{
						CreateTarget(route, path);
					}
				}
			}
			else
			{
				if (route.events > 0)
				{
					ratio = CreateTarget(route, path);
				}
			}
			path.SetOpenPathRatio(ratio);
			_pathList.Add(path);
		}

		// Must run after `_pathList` is filled, because RestoreCharaPos looks up the saved route
		// there.
		RestoreCharaPos();
		if (_state == AreaMapState.PlayingEffects)
		{
			WalkToGoalPt();
		}
		else
		{
			// No route opened in this build, so the pending effect is dropped and cannot replay on
			// a later build.
			_setRouteOpenEffect = false;
		}
	}

	/// <summary>
	/// Destroys only the uzu icons and creates them again from current server data. Regular
	/// landmarks are left untouched.
	/// </summary>
	public void RecreateUzuIcon()
	{
		if (_landmarkUzuDic != null && _landmarkUzuDic.Count > 0) {
			foreach (var item in _landmarkUzuDic) {
				LandmarkIcon landmarkIcon = item.Value;
				if (landmarkIcon != null) {
					NGUITools.Destroy(landmarkIcon.gameObject);
				}
			}
			_landmarkUzuDic.Clear();
		}
		CreateUzuIcon();
	}

	/// <summary>
	/// Asks for the uzu sets active at the current server time in this area. For each new uzu id it
	/// creates a landmark with a made-up daPlaceInfo, positions it from its schedule and starts its
	/// countdown. It needs `_nullTowns`, which CreateAreaMap creates.
	/// </summary>
	private void CreateUzuIcon()
	{
		int nowTime = DataManager.getServerTime();
		List<daUzu.UzuInfoSet> uziInfoSetList = DataManager.Uzu.GetUzuInfoSet(nowTime, _areaID);
		if (uziInfoSetList == null || uziInfoSetList.Count == 0) {
			return;
		}

		GameObject goPlaceInfo = null;
		for (int i = 0; i < uziInfoSetList.Count; i++) {
			daUzu.UzuInfoSet uzuInfo = uziInfoSetList[i];
			if (_landmarkUzuDic.ContainsKey(uzuInfo._uzuId)) {
				continue;
			}

			if (goPlaceInfo == null) {
				goPlaceInfo = Resources.Load("2D/Prefab/Map/LandmarkIcon") as GameObject;
			}
			GameObject go = NGUITools.AddChild(_nullTowns, goPlaceInfo );
			// D3 pads the id, e.g. 7 becomes "Landmark_Uzu_007".
			go.name = "Landmark_Uzu_" + uzuInfo._uzuId.ToString("D3");
		
			UzuMasterData uzuMasterData = DataManager.Uzu.GetUzuMaster(uzuInfo._uzuId);
			UzuMasterSchedule activeSchedule = uzuMasterData.GetMasterSchedule(uzuInfo._scheduleId);
		
			float x = 0f;
			float y = 0f;
			activeSchedule.data.GetPos(_areaID, out x, out y);
			go.transform.localPosition = new Vector3(x, y, 1f);
		
			LandmarkIcon landmark = go.GetComponent<LandmarkIcon>();
		
			// 渦の名前／アイコンを渦のものに書き換え
			daPlaceInfo placeInfo = new daPlaceInfo();
			placeInfo.areaId = _areaID;
			// Every uzu icon shares `_uzuTownID` as its place id, so SelectTown tells them apart
			// by the uzu and schedule ids passed to Initialize.
			placeInfo.placeId = SeqMap._uzuTownID;
			placeInfo.name = uzuMasterData.name;
			placeInfo.enable = true;
			placeInfo.icon = daUzu.UzuAreaIconId;
			placeInfo.x = x;
			placeInfo.y = y;
			placeInfo.gacha = 0;
			placeInfo.bg = daUzu.UzuPlaceBgId;
			placeInfo.battleBg = daUzu.UzuBattleBgId;
			landmark.Initialize(cachedGameObject, placeInfo, _dragObj.target, uzuInfo._uzuId, activeSchedule.schedule_id);
		
			// 残り時間表示
			UzuTimeLeft uzuTimeLeft = landmark._timeLeft;
			uzuTimeLeft.gameObject.SetActive(true);
			// 時間を設定してexec
			uzuTimeLeft.StartTime = activeSchedule.start;
			uzuTimeLeft.EndTime = activeSchedule.end;
			uzuTimeLeft.exec();
		
			// 記憶
			_landmarkUzuDic.Add(uzuInfo._uzuId, landmark);
		}
	}

	/// <summary>
	/// True as soon as any route starting or ending at the special place has events. Routes without
	/// events do not count.
	/// </summary>
	bool IsSpLotteryExist( daAreaInfo areaInfo ) {
		List<daRouteInfo> routes = areaInfo.routes;
		for(int i = 0; i < routes.Count; i++ ) {
			if (routes[i].from == _spLotteryPlaceId || routes[i].to == _spLotteryPlaceId) {
				if (routes[i].events > 0) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Works out where the character stands. With both ids saved it uses the saved route's edge if
	/// that path is partly open, and otherwise the from-landmark if that place is enabled. With
	/// only the from id it uses that landmark if enabled. When nothing fits it falls back to the
	/// saved from id, or else to the place with the smallest id. Then it moves the map and saves
	/// the result.
	/// </summary>
	private void RestoreCharaPos()
	{
		Vector3	charaPos = Vector3.zero;
		int charaDirection = -1;
		bool bExist = false;
		if (_lastFromId >= 0 && _lastToId >= 0)
		{
			MapPath	lastPath = _pathList.Find(p => p.isMatch(_lastFromId, _lastToId));
			if (lastPath != null)
			{
				if (lastPath.GetOpenPathRatio() > 0f)
				{
					charaPos = lastPath.GetCurrentEdgePos();
					// Faces the character right when the route's destination lies to its right.
					// Otherwise -1 is passed.
					if (_areaInfo.getLandmarkPos(lastPath.GetToID()).x > charaPos.x)
					{
						// 復元した座標の移動先が自分より右なら右向きで再生
						charaDirection = 1;
					}
					bExist = true;
				}
				else
				{
					daPlaceInfo place = _areaInfo.getPlace(_lastFromId);
					if (place != null && place.enable)
					{
						charaPos = _areaInfo.getLandmarkPos(_lastFromId);
						bExist = true;
					}
				}
			}
		}
		else if (_lastToId < 0 && _lastFromId >= 0)
		{
			daPlaceInfo place = _areaInfo.getPlace(_lastFromId);
			if (place != null && place.enable)
			{
				charaPos = _areaInfo.getLandmarkPos(_lastFromId);
				bExist = true;
			}
		}

		if (bExist == false)
		{
			// The fallback skips the enable check. With no saved value, the lowest placeId wins,
			// e.g. ids [3,1,5] pick index 1 (id 1). This needs at least one place, since index 0
			// is read.
			_lastFromId = PlayerPrefs.GetInt("LastFrom" + _areaInfo.areaId.ToString(), -1);
			if (_lastFromId < 0)
			{
				int minId = int.MaxValue;
				int outIndex = 0;
				int i = 0;
				foreach (daPlaceInfo place in _areaInfo.places)
				{
					if (place.placeId < minId)
					{
						outIndex = i;
						minId = place.placeId;
					}
					i++;
				}
				_lastFromId = _areaInfo.places[outIndex].placeId;
			}
			_lastToId = -1;
			charaPos = _areaInfo.getLandmarkPos(_lastFromId);
		}

		CharaIcon.CharaType type = (CharaIcon.CharaType)_areaInfo.chara;
		// キャラの向きも復元
		_charaIcon.SetCharacter(type, charaPos);
		_charaIcon.SetCharaDirection(charaDirection);

		// Without SetFocus, the map jumps to the character. With it, a slide starts from the
		// current drag position (negated back into map coordinates) and UpdateFocus runs it under
		// MoveFocus.
		if (_isSetFocus == false)
		{
			_focusPosition = charaPos;
			AdjustMapPos(_focusPosition);
		}
		else
		{
			_startPosition = -_mapDragRoot.transform.localPosition;
			_transPosition = _startPosition;
			_lateTrans_X = Mathf.Abs(_focusPosition.x - _startPosition.x);
			_lateTrans_Y = Mathf.Abs(_focusPosition.y - _startPosition.y);
			_state = AreaMapState.PlayingEffects;
			_effectState = EffectState.MoveFocus;
		}
		PlayerPrefs.SetInt("LastFrom" + _areaID.ToString(), _lastFromId);
		PlayerPrefs.SetInt("LastTo" + _areaID.ToString(), _lastToId);
	}

	/// <summary>
	/// Moves the drag root opposite to the given point so that the point is centred, clamped to
	/// ±limit. Example: limitX 181.1 and x = 500 give −500, clamped to −181.1. The SpringPosition
	/// is turned off first so it does not pull the root away after this direct placement.
	/// </summary>
	private void AdjustMapPos(Vector3 charaPos)
	{
		// ここでのDragRootのポジションの調整で現在のマップのスクロールの状態がセーブされる。
		// これを復帰させることによってセーブ意味を成す。
		SpringPosition spPos = _mapDragRoot.GetComponent<SpringPosition>();
		if (spPos != null) spPos.enabled = false;
		Vector4 clip_range = _panelMap.clipRange;
		float limitX = clip_range.z / 2f - _mapWidth / 2f;
		float limitY = clip_range.w / 2f - _mapHeight / 2f;

		float new_x = -charaPos.x;
		if (new_x > limitX)
			new_x = limitX;
		if (new_x < -limitX)
			new_x = -limitX;
		float new_y = -charaPos.y;
		if (new_y > limitY)
			new_y = limitY;
		if (new_y < -limitY)
			new_y = -limitY;

		_mapDragRoot.transform.localPosition = new Vector3(new_x, new_y, 0f);
	}

	public void BringIn()
	{
		cachedGameObject.SetActive(true);
	}

	// 何も弄らずに中身を非表示にするのみ。
	// 3Dマップに切り替わる前に使用
	public void Dismiss()
	{
		// Stopping by name works because CreateAreaMap starts the coroutine by name. Nothing else
		// is reset, so a later CreateAreaMap for the same area reuses everything.
		StopCoroutine("LoadMapTexture");
		cachedGameObject.SetActive(false);
	}

	public void HideAreaName(bool hide)
	{
		_nullAreaName.SetActive(!hide);
	}

	/// <summary>
	/// Full teardown. Setting `_areaID` to -1 and nulling the texture make the next CreateAreaMap
	/// rebuild and reload everything. The saved position lives in PlayerPrefs and survives.
	/// </summary>
	public void DestroyMapItems()
	{
		StopCoroutine("LoadMapTexture");
		cachedGameObject.SetActive(false);

		if (_digestPanel != null)
		{
			_digestPanel.Dismiss();
			_digestPanel.DestroyItems();
		}

		_mapTex.enabled = false;
		_mapTex.mainTexture = null;

		for (int i = 0; i < _landmarkList.Count; i++)
		{
			LandmarkIcon icon = _landmarkList[i];
			icon.DestroyIcon();
		}
		_landmarkList.Clear();

		foreach (var item in _landmarkUzuDic)
		{
			LandmarkIcon landmarkIcon = item.Value;
			landmarkIcon.DestroyIcon();
		}
		_landmarkUzuDic.Clear();

		// Destroying the containers also removes every path and target child, so only the lists
		// need clearing afterwards.
		NGUITools.Destroy(_nullTowns);
		_nullTowns = null;
		NGUITools.Destroy(_nullPath);
		_nullPath = null;
		_pathList.Clear();
		NGUITools.Destroy(_nullTargetIcon);
		_nullTargetIcon = null;
		_targetList.Clear();

		_state = AreaMapState.Max;
		_areaID = -1;
		_selectedTownID = -1;
		_currentTarget = null;
		_effectState = EffectState.Max;
	}

	public AreaMapState GetCurrentState()
	{
		return _state;
	}

	public int GetSelectedLandmark()
	{
		return _selectedTownID;
	}

	/// <summary>
	/// Returns null when no target is selected. Otherwise it returns the quest of the selected
	/// target's route.
	/// </summary>
	public QuestDigest GetSelectedQuest()
	{
		if (_currentTarget == null)
		{
			return null;
		}
		daRouteInfo	route = _currentTarget.GetRouteInfo();
		return route.getQuest();
	}

	public RouteStepType GetTargetType()
	{
		if (_currentTarget == null)
		{
			return RouteStepType.None;
		}
		return _currentTarget.GetTargetType();
	}

	/// <summary>
	/// Reads data-manager state directly and does not depend on this panel's state.
	/// </summary>
	public ItemDetail GetEarnedItem()
	{
		return DataManager.map.lastRouteTreasure;
	}

	/// <summary>
	/// Returns from a selection or effect to the idle state, with per-state cleanup. After a
	/// relogin it just reloads the Map sequence. Otherwise it refreshes the quest map data first. A
	/// battle target is reactivated and its path pulled back. A treasure advances the route through
	/// EnableNextTarget, which may start a walk and leave the static flag set; in that case
	/// `_state` and `_currentTarget` are kept for the effect.
	/// </summary>
	public void ClearSelectedState()
	{
		// ここで0(無効)に戻さないと通常のエラーポップで再起動させた時にボス戦に飛ぶ
		PanelMissionBase._selectedQuestMission = -1;

		if (SeqMap._checkReloginAfter) {
			_state = AreaMapState.Max;
			_selectedTownID = -1;
			SequenceManager.ChangeSequence("Map");
			return;
		}

		DataManager.quest.updateMap();

		if (_state == AreaMapState.SelectItem ||
			_state == AreaMapState.CardNumOver)
		{
			if (_currentTarget != null)
			{
				_currentTarget.EnableCollider(true);
			}
		}
		else if (_state == AreaMapState.SelectBattleTarget)
		{
			_currentTarget.SetState(TargetIcon.TargetState.Active);

			MapPath path = _currentTarget.GetPath();
			daRouteInfo route = path.GetRouteInfo();
			// Pulls the path back to the target before the current one. Example: targets at 0.25,
			// 0.5 and 0.75 with the current at index 2 give 0.5. With stepNow 0, or no earlier
			// target in the list, the ratio is 0.
			if (path.GetOpenPathRatio() < 1f)
			{
				int nowTargetNum = -1;
				float ratio = 0f;
				if (route.stepNow > 0) {
					for (int i = 0; i < _targetList.Count-1; i++)
					{
						if (_targetList[i + 1] == _currentTarget)
						{
							nowTargetNum = i;
							break;
						}
					}
					if (nowTargetNum >= 0)
					{
						ratio = _targetList[nowTargetNum].GetRatio();
					}
				}

				path.SetOpenPathRatio(ratio);
			}
			_lastFromId = path.GetFromID();
			_lastToId = path.GetToID();
			_currentTarget.EnableCollider(true);
		}
		else if (_state == AreaMapState.TreasureGet)
		{
			EnableNextTarget();
		}
		if (_setRouteOpenEffect == false)
		{
			_state = AreaMapState.Update;
			_effectState = EffectState.Max;
			_currentTarget = null;
		}
		_selectedTownID = -1;
	}

	/**
	 * 戦の年代記イベント終了時に、ホームへ戻るためのダイアログを表示
	 */
	private void ShowCoverEventIsOver() {
		CreateCommonDialog();
		// Before reloading Map, the callback clears the current area and town and switches to the
		// world map.
		_commonDialog.SetCommonDialog((bool result) => {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			SeqMap._currentAreaID = -1;
			SeqMap._currentTownID = -1;
			SeqMap._currentMapType = SeqMap.MapType.World;
			SequenceManager.ChangeSequence("Map");
		},
		PanelCommonDialog.TitleType.None,
		String.Empty,
		"戦の年代記イベントは終了しました。\nホームに戻ります。",
		true, false);
		_commonDialog.SetOKButtonTxt("OK");
	}

	/// <summary>
	/// Clears any earlier uzu selection, then refuses when the cover event has ended. Otherwise it
	/// dispatches on the landmark state. Open selects the town and saves the position. InfoOnly
	/// shows the quest digest. Uzu checks that the schedule is still active, plays the opening
	/// drama on first entry, and only then selects it.
	/// </summary>
	private void SelectTown(LandmarkIcon landmark)
	{
		DataManager.Uzu.MapSelectedUzuId = -1;
		DataManager.Uzu.MapSelectedScheduleId = -1;
		DataManager.Uzu.MapSelectedAreaId = -1;

		LandmarkIcon.OpenState	state = landmark.GetState();

		if (SeqMap.isCoverEventArea) {
			if (DataManager.gameinfo.cover.isPlayable == false) {
				ShowCoverEventIsOver();
				return;
			}
		}
		if (state == LandmarkIcon.OpenState.Open)
		{
			_selectedTownID = landmark.GetID();
			_state = AreaMapState.SelectLandmark;
			if (_selectedTownID != SeqMap._raidBossTownID) {
				_lastFromId = _selectedTownID;
				_lastToId = -1;
				PlayerPrefs.SetInt("LastFrom" + _areaID.ToString(), _lastFromId);
				PlayerPrefs.SetInt("LastTo" + _areaID.ToString(), _lastToId);
			}
			_setRouteOpenEffect = false;
		}
		else if (state == LandmarkIcon.OpenState.InfoOnly)
		{
			// The digest panel is created on first use and reused afterwards. InitQuestDigest
			// needs it to exist.
			if (_digestPanel == null)
			{
				GameObject goRoot = GameObject.Find("Null_QuestDigest");
				GameObject obj = NGUITools.AddChild(goRoot, Resources.Load("2D/Prefab/Map/Panel_QuestDigest") as GameObject);
				obj.name = "Panel_QuestDigest";
				_digestPanel = obj.GetComponent<PanelQuestDigest>();
			}
			InitQuestDigest(landmark.GetPlaceInfo());
		}
		else if (state == LandmarkIcon.OpenState.Uzu)
		{
			// 選択渦情報
			DataManager.Uzu.MapSelectedUzuId = landmark.UzuId;
			DataManager.Uzu.MapSelectedScheduleId = landmark.UzuScheduleId;
			DataManager.Uzu.MapSelectedAreaId = _areaID;

			//現在の有効な渦か判定
			bool hasActive = false;
			UzuMasterData uzuMasterData = DataManager.Uzu.GetUzuMaster(landmark.UzuId);
			if (uzuMasterData != null) {
				int nowTime = DataManager.getServerTime();
				UzuMasterSchedule activeSchedule = uzuMasterData.GetMasterSchedule(landmark.UzuScheduleId);
				// Both bounds are inclusive. Example: start 100, end 200 and now 200 count as
				// active.
				if (activeSchedule.start <= nowTime && activeSchedule.end >= nowTime) {
					hasActive = true;
				}
			}
			if (hasActive == false) {
				CreateCommonDialog();
				_commonDialog.SetCommonDialog((bool ret) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					_commonDialog.Dismiss(true);
					_commonDialog = null;
					ClearSelectedState();
					RecreateUzuIcon();
					// 状況によっては演出が止まってしまうようなので、マップに戻る
					SequenceManager.ChangeSequence("Map");
				},
				PanelCommonDialog.TitleType.None, 
				String.Empty,
				"深淵の渦は消えてしまったようだ…",
				true, false);
				_commonDialog.SetOKButtonTxt("OK");
				return;
			}

			// 入室済みでなければ、入室演出用の会話を呼び出しに行く
			UzuUserData uzuUserData = DataManager.Uzu.GetUzuUser(landmark.UzuId);
			if (uzuUserData == null) {
				SequenceManager.ShowProgressIcon(true);
				// Asynchronous. The progress icon stays up until the callback runs, and success
				// switches to the Event sequence instead of selecting the town.
				DataManager.accessor.getUzuOpening((DP_RESULT res, daDrama dramaData) => {
					SequenceManager.ShowProgressIcon(false);
					// 不整合防止
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					if (res != DP_RESULT.OK) {
						SequenceManager.SetErrorWindow(
							(r) => {},
							"エラーが発生したため深淵の渦に入れませんでした。\n(Err:" + (int)res + ")",
							"OK",
							null);
					} else {
						SeqEvent.SetDramaInfo(dramaData, "Map");
						SeqMap._lastAreaID = SeqMap._currentAreaID;
						SeqMap._currentTownID = SeqMap._uzuTownID;
						SeqMap._currentMapType = SeqMap.MapType.Town;
						SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
					}
				}, landmark.UzuId);
				return;
			}

			_selectedTownID = landmark.GetID();
			_state = AreaMapState.SelectLandmark;
			SeqMap._currentTownID = SeqMap._uzuTownID;
			// The position is not saved for the raid boss town or the shared uzu place id.
			if (_selectedTownID != SeqMap._raidBossTownID && _selectedTownID != SeqMap._uzuTownID) {
				// レイド戦の時以外のみ位置情報を保存
				_lastFromId = _selectedTownID;
				_lastToId = -1;
				PlayerPrefs.SetInt("LastFrom" + _areaID.ToString(), _lastFromId);
				PlayerPrefs.SetInt("LastTo" + _areaID.ToString(), _lastToId);
			}
			_setRouteOpenEffect = false;
		}
	}

	/// <summary>
	/// Stores the target, then checks card overflow. Only more cards than the maximum blocks: 100
	/// of 100 proceeds, 101 gives CardNumOver. A treasure runs at once, and any other type waits in
	/// CheckAP for the caller to call ExecTarget.
	/// </summary>
	private void SelectTarget(TargetIcon target)
	{
		if (SeqMap.isCoverEventArea) {
			if (DataManager.gameinfo.cover.isPlayable == false) {
				ShowCoverEventIsOver();
				return;
			}
		}
		_currentTarget = target;

		// アイテムがあふれるかの判定
		int itemNum = DataManager.user.player.card.Length;
		int itemMax = DataManager.user.player.cardMax;
		if (itemNum > itemMax)
		{
			_state = AreaMapState.CardNumOver;
			return;
		}

		if (target.GetTargetType() == RouteStepType.Treasure)
		{
			ExecTarget();
		}
		else
		{
			_state =AreaMapState.CheckAP;
		}
	}

	public void SelectItem()
	{
		_state = AreaMapState.SelectItem;
	}

	/// <summary>
	/// Marks the target done and records the route as the position. Example: open ratio 0.5 and
	/// target at 0.3 place the character there and show the pop-up directly. Open ratio 0.5 and
	/// target at 0.75 first extend the path to 0.75 and walk under CharaMoving.
	/// </summary>
	public void ExecTarget()
	{
		_currentTarget.SetState(TargetIcon.TargetState.Done);
		MapPath	path = _currentTarget.GetPath();
		float ratio = _currentTarget.GetRatio();
		float chemin = path.GetOpenPathRatio();
		_lastFromId = path.GetFromID();
		_lastToId = path.GetToID();
		if (ratio <= chemin)
		{
			Vector3 currentPos = path.GetPositionOnPath(ratio);
			CharaIcon.CharaType type = (CharaIcon.CharaType)_areaInfo.chara;
			_charaIcon.SetCharacter(type, currentPos);
			_effectState = EffectState.TargetEffect;
		}
		else
		{
			path.SetOpenPathRatio(ratio);
			_effectState = EffectState.CharaMoving;
			_charaIcon.AnimateCharacter();
		}
		_state = AreaMapState.PlayingEffects;
		// The static flag is cleared, so CharaMoving ends in TargetEffect rather than a route
		// opening.
		_setRouteOpenEffect = false;
	}

	/// <summary>
	/// Returns the first Active target in list order, or null when there is none.
	/// </summary>
	public GameObject GetActiveTargetIcon()
	{
		for (int i = 0; i < _targetList.Count; i++)
		{
			TargetIcon target = _targetList[i];
			TargetIcon.TargetState state = target.GetState();
			if (state == TargetIcon.TargetState.Active)
			{
				return target.cachedGameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Searches only regular landmarks, so uzu icons are never returned.
	/// </summary>
	public LandmarkIcon GetLandmarkIcon(int placeID)
	{
		for (int i = 0; i < _landmarkList.Count; i++)
		{
			LandmarkIcon landmark = _landmarkList[i];
			if (landmark.GetID() == placeID)
			{
				return landmark;
			}
		}
		return null;
	}

	public bool IsDigestPanelIn()
	{
		if (_digestPanel == null)
		{
			return false;
		}
		return _digestPanel.IsPanelIn();
	}

	public void DismissDigestPanel()
	{
		if (_digestPanel == null)
		{
			return;
		}
		_digestPanel.Dismiss();
	}

	/// <summary>
	/// Changes only the first landmark with that id. Uzu icons are not searched.
	/// </summary>
	private void SetLandmarkState(int placeID, LandmarkIcon.OpenState state)
	{
		for (int i = 0; i < _landmarkList.Count; i++)
		{
			LandmarkIcon landmark = _landmarkList[i];
			if (landmark.GetID() == placeID)
			{
				landmark.SetState(state);
				break;
			}
		}
	}

	/// <summary>
	/// Runs after a treasure. When the route is enabled and all steps are done, or it has none, the
	/// destination opens and the path fills. A walk starts only if CheckRouteOpen agrees, and the
	/// second argument passes that result on. Otherwise the target states are reassigned by step
	/// index.
	/// </summary>
	private void EnableNextTarget()
	{
		daRouteInfo route = _currentTarget.GetRouteInfo();
		int targetCount = route.steps;
		int current = route.stepNow;
		if (route.enable)
		{
			if (targetCount == 0 || current == targetCount)
			{
				SetLandmarkState(route.to, LandmarkIcon.OpenState.Open);
				MapPath path = _currentTarget.GetPath();
				bool bRouteOpen = CheckRouteOpen(route);
				if (bRouteOpen)
				{
					_charaIcon.AnimateCharacter();
					_effectState = EffectState.CharaMoving;
					_state = AreaMapState.PlayingEffects;
				}
				else
				{
					_setRouteOpenEffect = false;
				}
				path.SetOpenPathRatio(1f, bRouteOpen);
				return;
			}
		}
		TargetIcon.TargetState state = TargetIcon.TargetState.Disabled;
		// Indexes `_targetList` from 0, so the states go to the first `steps` icons in the list,
		// whatever route they belong to.
		for (int i = 0; i < targetCount; i++)
		{
			if (i < current)
			{
				state = TargetIcon.TargetState.Done;
			}
			else if (i == current)
			{
				state = TargetIcon.TargetState.Active;
			}
			else
			{
				state = TargetIcon.TargetState.Waiting;
			}
			_targetList[i].SetState(state);
		}
		_setRouteOpenEffect = false;
	}

	/**
	 * ターゲットアイコンを生成する
	 * 
	 * @param route					現在生成したいRouteのデータ
	 * @param path					現在操作中のパスオブジェクト
	 */
	private float CreateTarget(daRouteInfo route, MapPath path)
	{
		// A route without events gets no icons and a ratio of 0.
		if (route.events == 0)
		{
			return 0f;
		}
		float ratio = 0f;
		int targetNum = route.steps;
		GameObject obj = null;
		TargetIcon target = null;
		// Icons are spaced evenly at interval = 1/(steps+1). Example: steps 3 and stepNow 2 put
		// icons at 0.25, 0.5 and 0.75. The first two are Done, index 2 is Active and the rest
		// Waiting. The result is 0.5, the last done position, or 0 when none are done.
		float interval = 1f / (targetNum + 1);
		float traveled = 0f;
		int current = route.stepNow;
		int fromId = route.from;
		int toId = route.to;
		GameObject goTargetIcon = null;
		for (int j = 0; j < targetNum; j++)
		{
			traveled += interval;
			if (goTargetIcon == null) {
				goTargetIcon = Resources.Load("2D/Prefab/Map/TargetIcon") as GameObject;
			}
			obj = NGUITools.AddChild(_nullTargetIcon, goTargetIcon);
			obj.name = "TargetIcon_" + fromId + "_" + toId + "_" + j;
			target = obj.GetComponent<TargetIcon>();

			TargetIcon.TargetState state = TargetIcon.TargetState.Disabled;
			if (j < current)
			{
				state = TargetIcon.TargetState.Done;
				ratio = traveled;
			}
			else if (j == current)
			{
				state = TargetIcon.TargetState.Active;
			}
			else
			{
				state = TargetIcon.TargetState.Waiting;
			}
			target.Initialize(cachedGameObject, route, path, traveled, j, state);
			_targetList.Add(target);
		}
		return ratio;
	}

	/**
	 * ターゲットアイコンを生成する
	 * 
	 * @param path					現在操作中のパスオブジェクト
	 * @param targetNum				アイコンの数
	 * @return						解放済みパスの割合
	 */
	private float CreateOpenTargets(MapPath path, int targetNum)
	{
		// Every icon is Done and gets a null route. The result is targetNum/(targetNum+1), e.g. 3
		// gives 0.75. With targetNum 0 nothing is created, 0 is returned and `_currentTarget` is
		// left unchanged.
		float interval = 1f / (targetNum + 1);
		float traveled = 0f;
		GameObject obj = null;
		TargetIcon target = null;
		GameObject goPlaceInfo = null;
		for (int j = 0; j < targetNum; j++)
		{
			traveled += interval;
			if (goPlaceInfo == null) {
				goPlaceInfo = Resources.Load("2D/Prefab/Map/TargetIcon") as GameObject;
			}
			obj = NGUITools.AddChild(_nullTargetIcon, goPlaceInfo);
			obj.name = "TargetIcon_" + path.GetFromID() + "_" + path.GetToID() + "_" + j;
			target = obj.GetComponent<TargetIcon>();
			target.Initialize(cachedGameObject, null, path, traveled, j, TargetIcon.TargetState.Done);
			_targetList.Add(target);
			if (j == targetNum - 1)
			{
				_currentTarget = target;
			}
		}
		return traveled;
	}

	private void InitQuestDigest(daPlaceInfo info)
	{
		// Needs `_digestPanel` to exist, which SelectTown makes sure of before calling this.
		_digestPanel.InitDigest(_mapTexManager, info);
		_digestPanel.BringIn();
	}

	/// <summary>
	/// Asks the server for the treasure. The state changes to TreasureGet only in the callback, and
	/// only when the request succeeds.
	/// </summary>
	private void ExecTreasure()
	{
		// Needs `_currentTarget` with a quest, because `quest.type` is read without a check. On
		// failure the target is made clickable again and the state is cleared. On success
		// TreasureGet and the re-armed static flag let ClearSelectedState → EnableNextTarget →
		// CheckRouteOpen play a route opening.
		QuestDigest	quest = GetSelectedQuest();
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.getTreasure(
			(DP_RESULT result) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				if (result != DP_RESULT.OK) {
					SequenceManager.SetErrorWindow(
						(r) => {},
						"エラーが発生したため宝箱を取得できませんでした。\n(Err:" + (int)result + ")",
						"OK",
						null);
					_currentTarget.SetState(TargetIcon.TargetState.Active);
					_currentTarget.EnableCollider(true);
					ClearSelectedState();
					return;
				}
				_state = AreaMapState.TreasureGet;
				_setRouteOpenEffect = true;
				DataManager.quest.updateMap();
			},
			quest.type,
			quest.quest_id);
	}

	/// <summary>
	/// True only outside a town, when the quest data flags a route-open quest, the static flag is
	/// set, and the last played quest matches this route's area, from and to. As a side effect it
	/// can set `_bInformNewGacha`.
	/// </summary>
	private bool CheckRouteOpen(daRouteInfo route)
	{
		// 誰も居ない街にいる (マップ画面のタウン上で起動) ならルートが開けるかの演出なんぞ行われない
		if (SeqMap._currentTownID >= 0) {
			return false;
		}
		
		bool isRouteOpenQuest = DataManager.quest.isRouteOpenQuest;
		if (isRouteOpenQuest && _setRouteOpenEffect)
		{
			QuestDigest lastData = DataManager.quest.lastPlayedQuest;
			if (lastData != null && route.areaId == lastData.area_id && route.from == lastData.from && route.to == lastData.to)
			{
				daPlaceInfo place = DataManager.map.getAreaInfo(route.areaId).getPlace(route.to);
				if (place.gacha > 0 && !TutorialManager.IsTutorial())
				{
					_bInformNewGacha = true;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fills the path completely and starts the walk. The CharaMoving step in Update follows the
	/// animation from here.
	/// </summary>
	private void WalkToGoalPt()
	{
		MapPath path = _currentTarget.GetPath();
		path.SetOpenPathRatio(1f, true);
		_effectState = EffectState.CharaMoving;
		_charaIcon.AnimateCharacter();
	}

	/// <summary>
	/// Removes every target on the current path, walking the list backwards so that RemoveAt does
	/// not skip entries. It then clears `_currentTarget` and starts the path's open effect. The 0.5
	/// s counter delays the prefab that RouteEffect spawns.
	/// </summary>
	private void SetEffectRouteOpen()
	{
		MapPath path = _currentTarget.GetPath();
		for (int i = _targetList.Count-1; i >= 0; i--)
		{
			if (_targetList[i].GetPath() == path)
			{
				_targetList[i].DestroyItem();
				_targetList.RemoveAt(i);
			}
		}
		_currentTarget = null;
		path.SetOpenEffect();
		_counter = 0.5f;
	}

	// フォーカス位置の設定
	public void SetFocus( Vector3 focus_pos )
	{
		// Only stores the clamped target and raises `_isSetFocus`. The map moves later, when
		// RestoreCharaPos starts the slide. The clamp is symmetric, so clamping in map coordinates
		// matches the negated drag limits in AdjustMapPos.
		_focusPosition = focus_pos;
		Vector4	clip_range = _panelMap.clipRange;
		float new_x = _focusPosition.x;
		float limitX = clip_range.z / 2f - _mapWidth / 2f;
		float limitY = clip_range.w / 2f - _mapHeight / 2f;
		if (new_x > limitX) new_x = limitX;
		if (new_x < -limitX) new_x = -limitX;
		float new_y = _focusPosition.y;
		if (new_y > limitY) new_y = limitY;
		if (new_y < -limitY) new_y = -limitY;
		_focusPosition.x = new_x;
		_focusPosition.y = new_y;

		_isSetFocus = true;
	}

	// フォーカス位置の演出
	private void UpdateFocus()
	{
		if (_isSetFocus)
		{
			// The per-frame step is the whole distance × deltaTime / `_slideTime`, so the motion
			// is linear. Example: distance 100, dt 0.02 and slide time 1 give 2 per frame and
			// finish in 50 frames.
			float trans_X = (_focusPosition.x - _startPosition.x) * Time.deltaTime / _slideTime;
			float trans_Y = (_focusPosition.y - _startPosition.y) * Time.deltaTime / _slideTime;
			bool is_move_X = false;
			bool is_move_Y = false;

			// The step is capped to the remaining distance so the last frame lands exactly and the
			// remainder reaches 0.
			if (_lateTrans_X > 0)
			{
				is_move_X = true;
				if(_lateTrans_X < Mathf.Abs(trans_X))
				{
					if( trans_X > 0 )
					{
						trans_X = _lateTrans_X;
					}
					else
					{
						trans_X = -_lateTrans_X;
					}
				}
			}

			if (_lateTrans_Y > 0)
			{
				is_move_Y = true;
				if (_lateTrans_Y < Mathf.Abs(trans_Y))
				{
					if( trans_Y > 0 )
					{
						trans_Y = _lateTrans_Y;
					}
					else
					{
						trans_Y = -_lateTrans_Y;
					}
				}
			}

			if (is_move_X || is_move_Y)
			{
				Vector3 trans = new Vector3();
				if (is_move_X)
				{
					trans.x += trans_X;
				}
				if(is_move_Y)
				{
					trans.y += trans_Y;
				}
				trans.z = 0;

				// The running position is clamped to the same drag limits before it is applied,
				// but the remainder still decreases by the unclamped step.
				_transPosition = _transPosition + trans;

				Vector4 clip_range = _panelMap.clipRange;
				float new_x = _transPosition.x;
				float limitX = clip_range.z / 2f - _mapWidth / 2f;
				float limitY = clip_range.w / 2f - _mapHeight / 2f;
				if (new_x > limitX) new_x = limitX;
				if (new_x < -limitX) new_x = -limitX;
				float new_y = _transPosition.y;
				if (new_y > limitY) new_y = limitY;
				if (new_y < -limitY) new_y = -limitY;
				if(is_move_X)
				{
					_transPosition.x = new_x;
				}
				if(is_move_Y)
				{
					_transPosition.y = new_y;
				}

				AdjustMapPos(_transPosition);
				if (is_move_X)
				{
					_lateTrans_X -= Mathf.Abs(trans_X);
				}
				if (is_move_Y)
				{
					_lateTrans_Y -= Mathf.Abs(trans_Y);
				}
			}
			else
			{
				// Both axes are done. The map snaps to the exact focus, the slide flag is cleared
				// and the state returns to idle.
				AdjustMapPos(_focusPosition);
				_isSetFocus = false;
				_transPosition = new Vector3(0f, 0f, 0f);

				_state = AreaMapState.Update;
				_effectState = EffectState.Max;
			}
		}
	}

	/**
	 * 共通ダイアログのプレハブからインスタンスを生成します
	 */
	private void CreateCommonDialog() {
		// Finds the parent once and creates a dialog only when none exists. The callbacks null
		// `_commonDialog` after dismissing it, so the next call builds a fresh one.
		if (_nullCommonDialog == null) {
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}
		if (_commonDialog == null) {
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}
}
