using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PanelTown : MonoBehaviour
{
    public static LastMode lastMode = LastMode.FromMap;

    public enum ConquestDayTimeState
    {
        None = -1,
        Day = 0,
        Night,
    }

    public enum LandmarkState
    {
        PlayingEffects = 0,
        CheckRaidInfo,
        Update,
        CardNumOver,
        CheckAP,
        SelectItem,
        SelectQuest,
        RaidResult,
        SelectRaidSoul,
        CheckSoul,
        SelectRaid,
        ExitRaid,
        SelectCasino,
        ExitCasino,
        CheckBrave,
        SelectConquest,
        ExitConquest,
        QuestClear,
        SelectTimeAttack,
        ExitTimeAttack,
        SelectUzu,
        ExitUzu,
        CheckChallengeKey,
        Max,
    }

    public enum LastMode
    {
        FromMap = 0,
        AfterQuest,
        AfterRaid,
        AfterConquest,
        AfterTotalWar,
        AfterUzu,
    }

    public UITexture    _bgTex;					// 背景テクスチャ
    public UILabel      _placeName;				// 町名
    public GameObject   _placeNameBase;			// ネームウインドウ
    public GameObject   _questLogo;				// 「クエスト」ロゴ
    public GameObject   _casinoLogo;			// 「カジノ」ロゴ
    public UIButton     _btnLottery;			// 「姫の賭場」ボタン
    public UIDraggablePanel _listPanel;			// メニューリスト

    public UIGrid       _questListRoot;         // メニューリストのルート
    public UITable      _questListRootTable;    // メニューリストのルートテーブル

    public UITexture    _raidBannerTex;			// レイドバナーテクスチャ
    public UITexture    _casinoBannerTex;		// カジノバナーテクスチャ
    public UITexture    _conquestBannerTex;		// 討伐戦バナーテクスチャ

    public GameObject   _nullEventItem;			// イベントアイテム配置先
    public GameObject   _nullCasinoBanner;		// カジノバナー配置先
    public GameObject   _nullConquestItem;		// 討伐アイテム配置先
    public Transform    _dummyEffectTgt;		// にゅるエフェクタ先

    public TweenAlpha _conquestNight;			// 討伐戦夜間
    public Collider _conquestTouchBlock;		// 討伐戦タッチブロッカー

    public UIButton _btnBack;					// 「もどる」ボタン

    public GameObject _nullCasinoMenu;			// カジノメニュー配置先
    private PanelCasinoList _casinoMenuWindow;
    private GameObject _nullQuestPickUp;		// 「ピックアップ」配置先

    private GameObject _questPickUpBase;		// 「ピックアップ」のパーツ

    private PanelConquestList _conquestDialog;	// 討伐戦：ウインドウ
    private PanelConquestStageSelect _conquestStageSelect;	// 討伐戦：ウインドウ
    private PanelConquestTurnEnd _conquestTurnEnd;	// 討伐戦：ウインドウ
    private MapTextureManager _mapTexManager;	// マップテクスチャマネージャ

    private RaidEventState _raidState;          // レイドイベント状態
    private List<QuestListItem> _questItems;    // クエスト
    private List<RaidListItem> _raidItems;      // レイド
    private List<CasinoListItem> _casinoItems;  // ゲーム
    private List<TimeAttackListItem> _timeAttackItems;  // タイムアタック
	private List<ConquestListItem> _conquestItems;	// 討伐

	private GameObject _questNoneItem;          // クエスト未所持
	private RemoveAllItem _removeAllItem;       // 全削除アイテム

    private int _areaID;                        // クエストを含むエリアID
    private int _townID;                        // クエストを含む町ID
    private int _bgID;							// 背景ID
    private bool _isLotteryExist;				// 抽選画面に遷移できるかどうか

    private UITweener _bgTweener;				// 背景テクスチャ専用
    private Animation _raidBgAnim;				// バナーテクスチャ専用
    private Animation _casinoBgAnim;			// カジノテクスチャ専用

    private LandmarkState _state;				// ステート管理
    private bool _isLoadingBG;					// BGロード中かどうか
    private bool _isLoadingRaidBanner;			// レイドバナー画像ロード中かどうか
    private bool _isLoadingCasinoBanner;		// カジノバナー画像ロード中かどうか
    private bool _isLoadingConquestBanner;		// 討伐戦バナー画像ロード中かどうか
    private bool _bringInBG;					// 背景テクスチャ専用：BringIn待ち
    private bool _bringInBanner;				// バナーテクスチャ専用：BringIn待ち
    private bool _bringInCasinoBanner;			// カジノテクスチャ専用：BringIn待ち
    private bool _bringInConquestBanner;		// 討伐戦テクスチャ専用：BringIn待ち

    public GameObject _nullCommonDialog;	// コモンダイアログ配置先
    private PanelCommonDialog _commonDialog;// コモンダイアログ
    private PanelQuickInfo _infoWindow;		// クイックインフォウィンドウ
    private ConquestDayTimeState _conquestDayTimeState;		// 討伐戦：昼夜状態

    private string _curAnimName;			// 再生アニメーション名
    private float _counter;					// リストがタップされてからのカウント用

    private bool _updateRaidInfo;			// レイドイベント情報更新フラグ

	private static QuestDigest _selectedQuest;  // 現在選択しているクエスト
	private static RaidInfo _selectedRaid;      // 現在選択しているレイド

	private static ConquestParam _selectConquest;	// 現在選択している討伐

    private int _changeTargetConquestMap_X;
    private int _changeTargetConquestMap_Y;
    private int _transTargetConquestMap_X;
    private int _transTargetConquestMap_Y;
    private float _lateTrans_X;
    private float _lateTrans_Y;
    private bool _isChangeConquestMap;

    public static bool _isRaidBannerSelect = false;
    private readonly float _slideTime = 0.75f;
    private bool _isShowConquestClearWindow;

    public static bool _setQuestEffect = true;

    // interface ----------------------------------------
	public MapTextureManager MapTexManager
	{
		get { return _mapTexManager; }
	}

    void Awake()
    {
        _mapTexManager = null;
        _bgTweener = _bgTex.gameObject.GetComponent<UITweener>();
        _raidBgAnim = _raidBannerTex.gameObject.GetComponent<Animation>();
        _casinoBgAnim = _casinoBannerTex.gameObject.GetComponent<Animation>();
        _raidState = null;
        _questItems = new List<QuestListItem>();
        _raidItems = new List<RaidListItem>();
        _casinoItems = new List<CasinoListItem>();
        _timeAttackItems = new List<TimeAttackListItem>();
        _conquestItems = new List<ConquestListItem>();
        _areaID = -1;
        _townID = -1;
        _bgID = -1;
        _commonDialog = null;
        _infoWindow = null;
        _curAnimName = string.Empty;
        _counter = 0.0f;
        _conquestDayTimeState = ConquestDayTimeState.Day;

        _state = LandmarkState.Max;
        _bringInBG = false;
        _bringInBanner = false;

        _updateRaidInfo = false;
    }

    void OnDisable()
    {
        StopCoroutine("LoadBGTexture");
        StopCoroutine("LoadRaidBannerTexture");
        StopCoroutine("LoadCasinoBannerTexture");
        StopCoroutine("LoadConquestBannerTexture");
        _state = LandmarkState.Max;
    }

    void Update()
    {
        if (_state == LandmarkState.Max || _state == LandmarkState.CheckRaidInfo)
        {
            return;
        }

        if (!SequenceManager.IsFinishTransition(TransitionType.FadeWait))
        {
            return;
        }

        if (_state == LandmarkState.PlayingEffects)
        {
            if (_curAnimName == "Town_Panel_In_00")
            {
                if (!gameObject.GetComponent<Animation>().IsPlaying(_curAnimName))
                {
                    _counter = -1.0f;

                    if (!SeqMap.isRaidTown && _setQuestEffect)
                    {
						bool startEffect = false;
                        bool clearEffect = false;
						int itemIdx = 0;
						foreach (QuestListItem item in _questItems)
						{
                            startEffect = item.PlayStepEffect(0.30f);
                            if (startEffect)
                            {
                                clearEffect = item.IsCleared();
                                break;
                            }
							itemIdx++;
						}

                        _curAnimName = string.Empty;

                        lastMode = LastMode.FromMap;
                        if (!clearEffect)
                        {
                            if (startEffect)
                            {
                                _counter = 0.5f;
                            }
                            else
                            {
								_state = LandmarkState.Update;
                            }
                        }
                        _setQuestEffect = false;
                    }
                    else
                    {
                        _curAnimName = string.Empty;
                        if (_updateRaidInfo)
                        {
                            _state = LandmarkState.CheckRaidInfo;
                        }
                        else
                        {
                            _state = LandmarkState.Update;
                        }
                    }
                }
            }
            else if (_curAnimName == "Town_Panel_Out_00")
            {
                if (!gameObject.GetComponent<Animation>().IsPlaying(_curAnimName))
                {
                    DestroyItems();
                    _curAnimName = string.Empty;
                    _state = LandmarkState.Max;
                }
            }
            else if (_isChangeConquestMap)
            {
                ConquestMapTransAnimation();
            }
            else
            {
                if (_counter > 0.0f)
                {
                    _counter -= Time.deltaTime;
                    if (_counter <= 0.0f)
                    {
                        if (SeqMap._checkReloginAfter)
                        {
                            _state = LandmarkState.Max;
                            SequenceManager.ChangeSequence("Map");
                        }
                        else
                        {
                            _state = LandmarkState.Update;
                        }
                    }
                }
            }
        }
    }

    public void Initialize(int areaID, int townID)
    {
        _updateRaidInfo = false;

        if (_state == LandmarkState.PlayingEffects)
        {
            return;
        }

        // マップテクスチャマネージャ（イベント終了時にNullになるため再取得）
        if (_mapTexManager == null)
        {
            GameObject texMangaer = GameObject.Find("MapTextureManager");
            _mapTexManager = texMangaer.GetComponent<MapTextureManager>();
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        gameObject.GetComponent<Animation>().Stop();
        AnimationClip clip = gameObject.GetComponent<Animation>().GetClip("Town_Panel_In_00");
        clip.SampleAnimation(gameObject, 0);

        _bgTweener.gameObject.SetActive(false);
        _raidBannerTex.gameObject.SetActive(false);
        _casinoBannerTex.gameObject.SetActive(false);
        _conquestBannerTex.gameObject.SetActive(false);
        _btnBack.gameObject.SetActive(false);

        _selectedQuest = null;

        _state = LandmarkState.Max;
        daPlaceInfo place = null;
        _areaID = areaID;
        _townID = townID;
        _isLotteryExist = false;

        //レイドの町以外ではレイドの挑戦中フラグをクリアする
        if (!SeqMap.isRaidTown || SeqMap._selectedQuestId <= 0)
        {
            DataManager.raid.clearExecCurrent();
        }

        if (SeqMap.isNormalTown)
        {
            place = DataManager.map.getAreaInfo(areaID).getPlace(townID);
            CreateQuestList(place);
            _bgID = place.bg;
            _state = LandmarkState.Update;
            _placeName.text = place.name;
            _raidBannerTex.gameObject.SetActive(false);
            _casinoBannerTex.gameObject.SetActive(false);
            _conquestBannerTex.gameObject.SetActive(false);
            _isLoadingRaidBanner = false;
            _isLoadingCasinoBanner = false;
            _isLoadingConquestBanner = false;

            if (DataManager.collabo.isCollaboOpen() && DataManager.collabo.isCollaboTown(_areaID, _townID))
            {
                _isLoadingBG = true;
                CollaboInfo collaboInfo = DataManager.collabo.getCurrentInfo(_areaID, _townID);
                _bgID = collaboInfo.bg;
            }

            RequestBGLoad();

            if (place.gacha > 0)
            {
                _isLotteryExist = true;
            }
        }
        else if (SeqMap.isConquestTown)
        {
            _isLoadingRaidBanner = false;
            _isLoadingCasinoBanner = false;
            _isLoadingConquestBanner = true;

            string townName = string.Empty;
            if (DataManager.conquest.getCurrentCoquestEventData() != null)
            {
                townName = DataManager.conquest.getCurrentCoquestEventData().name;
            }

            // 討伐戦は固定のダミー街でイベントが動的に出現する
            place = new daPlaceInfo();
            place.areaId = _areaID;
            place.placeId = _townID;
            place.name = townName;
            place.enable = true;

            if (DataManager.conquest.isDusk())
            {
                _conquestDayTimeState = ConquestDayTimeState.Night;
            }
            else
            {
                _conquestDayTimeState = ConquestDayTimeState.Day;
            }

            {
                int bgId = SeqMap._conquestTownBG;

                // ブロック0のＢＧを取得
                if (DataManager.conquest.getCurrentBlock(DataManager.conquest.data.expedition_cnt) != null
                    && DataManager.conquest.getCurrentBlock(1).map != null)
                {
                    bgId = DataManager.conquest.getCurrentBlock(1).map.id;
                }

                // 現在のブロックのＢＧを取得
                if (DataManager.conquest.data != null && DataManager.conquest.data.expedition_cnt > 0 && DataManager.conquest.getCurrentExpenditionData() != null)
                {
                    int currentBlockNum = DataManager.conquest.getCurrentBlockNum();

                    if (DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map != null)
                    {
                        bgId = DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map.id;
                    }
                }
                if (DataManager.conquest.getCurrentExpenditionData() != null)
                {
                    for (int i = 0; i < DataManager.conquest.getCurrentExpenditionData().blocks.Length; ++i)
                    {
                        PreloadConquestBgTexture(DataManager.conquest.getCurrentExpenditionData().blocks[i].stage_img_id);
                    }
                }

                place.bg = bgId;
            }

            _bgID = place.bg;
            _state = LandmarkState.Update;
            _placeName.text = place.name;
            _raidBannerTex.gameObject.SetActive(false);
            _isLoadingRaidBanner = false;
            RequestBGLoad();

			if (SeqMap._selectedQuestId <= 0 &&
				((lastMode == LastMode.AfterConquest || lastMode == LastMode.FromMap) && (DataManager.conquest.getCurrentCoquestEventData() != null && !DataManager.conquest.getCurrentCoquestEventData().isPlayable)) || DataManager.conquest.getCurrentCoquestEventData() == null)
			{
                ShowConquestEventNotOpen();
				return;
			}

            if (!DataManager.conquest.data.trying && !DataManager.conquest.isExpedition())
            {
                CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageSelect, DataManager.conquest.data.expedition_cnt);
            }
            else
            {
                CreateConquestList();
            }

            if (DataManager.conquest.isTurnEnd())
            {
                if (DataManager.conquest.getPreBattleBaseId() == -1)
                {
                    CreateConquestTurnEnd();
                }
            }
            else
            {
                if(SoundManager.GetBgmPlayer().GetCurrentVolume() < 0.90f)
                {
                    SoundManager.GetBgmPlayer().FadeIn(1.0f, SoundManager.GetBgmPlayer().GetCurrentVolume());
                }
            }
        }
        else if (SeqMap.isTimeAttackTown)
        {
            place = DataManager.map.getAreaInfo(areaID).getPlace(townID);
            _bgID = place.bg;
            _state = LandmarkState.Update;
            _placeName.text = place.name;
            _raidBannerTex.gameObject.SetActive(false);
            _isLoadingRaidBanner = false;
            _isLoadingCasinoBanner = true;
            _isLoadingConquestBanner = false;
            RequestBGLoad();

            {
                CasinoType casinoType = CasinoType.Normal;
                if (SeqMap.isPresonCasinoTown)
                {
                    casinoType = CasinoType.Preson;
                }

                if (casinoType == CasinoType.Normal)
                {
                    CreateCasinoMenu();
                }
                else
                {
                    if (DataManager.casino.time_attack.isCasinoOpen(casinoType))
                    {
                        CreateTimeAttackList(place);

                        // カジノクエストのステップはサーバー側ではなくクライアントで更新
                        UpdateCasinoReward(place);
                    }
                    else
                    {
                        ShowTimeAttackEventNotOpen();
                        return;
                    }
                }
            }

            RequestCasinoBannerLoad();

            if (place.gacha > 0)
            {
                _isLotteryExist = true;
            }
        }
        else if (SeqMap.isCasinoTown)
        {
            place = DataManager.map.getAreaInfo(areaID).getPlace(townID);
            _bgID = place.bg;
            _state = LandmarkState.Update;
            _placeName.text = place.name;
            _raidBannerTex.gameObject.SetActive(false);
            _isLoadingRaidBanner = false;
            _isLoadingCasinoBanner = true;
            _isLoadingConquestBanner = false;
            RequestBGLoad();

            {
                CasinoType casinoType = CasinoType.Normal;
                if (SeqMap.isPresonCasinoTown)
                {
                    casinoType = CasinoType.Preson;
                }

                if (casinoType == CasinoType.Normal)
                {
                    CreateCasinoMenu();
                }
                else
                {
                    CreateCasinoList(place);

                    // カジノクエストのステップはサーバー側ではなくクライアントで更新
                    UpdateCasinoReward(place);
                }
            }

            RequestCasinoBannerLoad();

            if (place.gacha > 0)
            {
                _isLotteryExist = true;
            }
        }
        else if (SeqMap.isUzuTown)
        {
            _bgID = daUzu.UzuPlaceBgId;
            _state = LandmarkState.Update;
            _raidBannerTex.gameObject.SetActive(false);
            _isLoadingRaidBanner = false;
            _isLoadingCasinoBanner = true;
            _isLoadingConquestBanner = false;
            RequestBGLoad();
        }
        else
        {
            _isLoadingBG = true;
            _isLoadingRaidBanner = true;
            _isLoadingCasinoBanner = false;
            _isLoadingConquestBanner = false;

			if(SeqMap._selectedQuestId <= 0 && lastMode == LastMode.AfterRaid && !DataManager.gameinfo.raid.isOpen) 
			{
                ShowRaidEventNotOpen();
				return;                   
			}

            _state = LandmarkState.CheckRaidInfo;
            _updateRaidInfo = true;

            if (SeqMap._selectedQuestId != -1)
            {
                return;
            }

            SequenceManager.ShowProgressIcon(true);
            DataManager.accessor.updateRaidInfo((DP_RESULT res) =>
            {
                SequenceManager.ShowProgressIcon(false);
                if (this == null)
                {
                  return;
                }
                if (SeqMap._selectedQuestId <= 0 && !DataManager.gameinfo.raid.isOpen)
                {
                    ShowRaidEventNotOpen();
                    return;
                }
                _updateRaidInfo = false;
                if (!gameObject.activeSelf)
                {
                    return;
                }

                if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED)
                {
                    DebugUtils.Assert(DataManager.gameinfo.raid != null, "レイドイベントの詳細情報が存在しません");

                    //レイドイベントのダミー街情報の作成
                    place = new daPlaceInfo();
                    place.areaId = _areaID;
                    place.placeId = _townID;
                    place.name = DataManager.gameinfo.raid.name;
                    place.enable = true;
                    _bgID = DataManager.gameinfo.raid.bg;
                    _placeName.text = place.name;
                    RequestBGLoad();

                    bool isAppear = true;

                    if (isAppear)
                    {
                        RequestRaidBannerLoad();
                    }
                    else
                    {
                        _raidBannerTex.gameObject.SetActive(false);
                        _casinoBannerTex.gameObject.SetActive(false);
                        _conquestBannerTex.gameObject.SetActive(false);
                        _isLoadingRaidBanner = false;
                    }

                    if (_raidState == null)
                    {
                        GameObject obj = NGUITools.AddChild(_nullEventItem, (GameObject)Resources.Load("2D/Prefab/NetEvent/Null_BossInfo", typeof(GameObject)));
                        _raidState = obj.GetComponent<RaidEventState>();
                    }
                    _raidState.Initialize(gameObject, place.name);

                    CreateRaidList();

                    _state = LandmarkState.Update;
                    if (lastMode == LastMode.AfterRaid)
                    {
                        _state = LandmarkState.RaidResult;
                        lastMode = LastMode.FromMap;
                        bool exist = CheckRaidResult();
                        if (!exist)
                        {
                            ClearSelectedState();
                        }
                    }
                    else if (_raidItems.Count == 0 && !_isRaidBannerSelect)
                    {
                        DataManager.raid.changeOpenFlag(false);
                        _state = LandmarkState.ExitRaid;
                    }
                    else
                    {
                        //バナーがタップされた場合は勝敗に関わらずリザルト表示
                        if (DataManager.raid.active)
                        {
                            foreach (RaidInfo info in DataManager.raid.raidEventList)
                            {
								if(info.own)
								{
	 			                    if (info.smashed || info.validtime < DataManager.getServerTime())
	                                {
	                                    _state = LandmarkState.RaidResult;
	                                    CreateCommonDialog();
	                                    _commonDialog.SetCommonDialog((bool result) =>
	                                        {
                                          DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                          if (this == null)
                                            return;
	                                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
	                                        _commonDialog.Dismiss();
	                                        _commonDialog = null;
	                                        _state = LandmarkState.Update;
	                                        SelectRaid(info);
	                                        lastMode = LastMode.FromMap;
	                                    },
	                                        PanelCommonDialog.TitleType.None,
	                                        string.Empty,
	                                        "あなたの発見した魔神クエストが終了しています",
	                                        true, false);
	                                    _commonDialog.SetOKButtonTxt("履歴を確認");
	                                    break;
	                                }
								}
                            }
                        }
                    }
                }
                else
                {//イベント期間外（＝レイド情報が存在しない）場合はダミー街
                    lastMode = LastMode.FromMap;
                    _state = LandmarkState.ExitRaid;
                    if (_selectedRaid != null)
                    {
                        _selectedRaid.boss_id = -1;
                    }
                }

                _isRaidBannerSelect = false;
            });
        }
    }

    public void UpdateMissionIcons()
    {
        if (SeqMap.isCasinoTown && _casinoItems != null)
        {
            for (int i = 0;i < _casinoItems.Count;++i) {
                _casinoItems[i].SetMissionIcon();
            }
        }
        else if (SeqMap.isTimeAttackTown && _timeAttackItems != null)
        {
            for (int i = 0; i < _timeAttackItems.Count; ++i)
            {
                _timeAttackItems[i].SetMissionIcon();
            }
        }
        else if (_townID != SeqMap._raidBossTownID)
        {
            if (_questItems != null)
            {
                for (int i = 0;i < _questItems.Count;++i) {
                    _questItems[i].SetMissionIcon();
                }
            }
        }
    }

    private void RequestBGLoad()
    {
        daPlaceBGInfo bg = DataManager.map.getBgInfo(_bgID);
        int bgId = 50;
        if (bg != null)
        {
            bgId = bg.id;
        }
        string bgName = "TownBG_" + bgId;
        if (_bgTex.mainTexture != null
            && _bgTex.mainTexture.name == bgName)
        {
            // 同じ、ロード無しで共用
            _bgTex.enabled = true;
            _isLoadingBG = false;
        }
        else
        {
            _bgTex.enabled = false;
            _bgTex.mainTexture = null;
            _mapTexManager.LoadTownBGTex(bgName);
            _isLoadingBG = true;
            StartCoroutine("LoadBGTexture");
        }
    }

    private void RequestRaidBannerLoad()
    {
        _raidBannerTex.gameObject.SetActive(true);
        AnimationClip clip = _raidBgAnim.GetClip("RaidBanner");
        clip.SampleAnimation(_raidBgAnim.gameObject, 0);

        string bannerName = "RaidBanner";
        if (_raidBannerTex.mainTexture != null
            && _raidBannerTex.mainTexture.name == bannerName)
        {
            // 同じ、ロード無しで共用
            _raidBannerTex.enabled = true;
            _isLoadingRaidBanner = false;
        }
        else
        {
            _raidBannerTex.enabled = false;
            _raidBannerTex.mainTexture = null;
            _mapTexManager.LoadRaidBannerTex(bannerName);
            _isLoadingRaidBanner = true;
            StartCoroutine("LoadRaidBannerTexture");
        }
    }

    private void RequestCasinoBannerLoad()
    {
        _casinoBannerTex.gameObject.SetActive(true);
        AnimationClip clip = _casinoBgAnim.GetClip("RaidBanner");
        clip.SampleAnimation(_casinoBgAnim.gameObject, 0);

        string bannerName = "RaidBanner";
        if (_casinoBannerTex.mainTexture != null
            && _casinoBannerTex.mainTexture.name == bannerName)
        {
            // 同じ、ロード無しで共用
            _casinoBannerTex.enabled = true;
            _isLoadingCasinoBanner = false;
        }
        else
        {
            _casinoBannerTex.enabled = false;
            _casinoBannerTex.mainTexture = null;

            if (SeqMap.isNormalCasinoTown)
            {
                bannerName = "cha_2d_whole_csn_dealer";
            }
            else if (SeqMap.isPresonCasinoTown)
            {
                bannerName = "cha_2d_whole_p_csn_dealer";
            }

            _mapTexManager.LoadCasinoBannerTex(bannerName);
            _isLoadingCasinoBanner = true;
            StartCoroutine("LoadCasinoBannerTexture");
        }
    }

    private void RequestConquestBannerLoad()
    {
        _conquestBannerTex.gameObject.SetActive(true);

        int nightBg = SeqMap._conquestNightBG;
        if (DataManager.conquest.getCurrentCoquestEventData() != null && DataManager.conquest.getCurrentCoquestEventData().night_bg > 0)
        {
            nightBg = DataManager.conquest.getCurrentCoquestEventData().night_bg;
        }

        string bgName = "TownBG_" + nightBg;
        if (_conquestBannerTex.mainTexture != null && _conquestBannerTex.mainTexture.name == bgName)
        {
            // 同じ、ロード無しで共用
            _conquestBannerTex.enabled = true;
            _isLoadingConquestBanner = false;
        }
        else
        {
            _conquestBannerTex.enabled = false;
            _conquestBannerTex.mainTexture = null;

            _mapTexManager.LoadConquestBannerTex(bgName);
            _isLoadingConquestBanner = true;
            StartCoroutine("LoadConquestBannerTexture");
        }
    }

    public void DestroyItems()
    {
        StopCoroutine("LoadBGTexture");
        StopCoroutine("LoadRaidBannerTexture");

        foreach (var item in _questItems)
        {
            item.DestroyItem();
        }
        _questItems.Clear();

        foreach (var item in _raidItems)
        {
            item.DestroyItem();
        }
        _raidItems.Clear();

        foreach (var item in _casinoItems)
        {
            item.DestroyItem();
        }
        _casinoItems.Clear();

        foreach (var item in _timeAttackItems)
        {
            item.DestroyItem();
        }
        _timeAttackItems.Clear();

        foreach (var item in _conquestItems)
        {
            item.DestroyItem();
        }
        _conquestItems.Clear();

        if (_questNoneItem != null)
        {
            _questNoneItem.SetActive(false);
            NGUITools.Destroy(_questNoneItem);
            _questNoneItem = null;
        }

        if (_removeAllItem != null)
        {
            _removeAllItem.gameObject.SetActive(false);
            NGUITools.Destroy(_removeAllItem.gameObject);
            _removeAllItem = null;
        }

        if (_raidState != null)
        {
            _raidState.gameObject.SetActive(false);
            NGUITools.Destroy(_raidState.gameObject);
            _raidState = null;
        }

        if (_bgTex != null)
        {
            _bgTex.mainTexture = null;
        }

        if (_raidBannerTex != null)
        {
            _raidBannerTex.mainTexture = null;
        }

        if (_casinoBannerTex != null)
        {
            _casinoBannerTex.mainTexture = null;
        }

        if (_conquestBannerTex != null)
        {
            _conquestBannerTex.mainTexture = null;
        }

        _areaID = -1;
        _townID = -1;
        _selectedQuest = null;

        gameObject.SetActive(false);
        _state = LandmarkState.Max;
    }

    public LandmarkState GetCurrentState()
    {
        return _state;
    }

    public bool IsLoadingBG()
    {
        return _isLoadingBG || _isLoadingRaidBanner;
    }

    public QuestDigest GetSelectedQuestDigest()
    {
        return _selectedQuest;
    }

	public static RaidInfo GetSelectedRaidBossInfo()
	{
		return _selectedRaid;
	}

	public static ConquestParam GetSelectedConquestParam()
	{
		return _selectConquest;
	}

	private void ShowRaidEventNotOpen() 
	{
		_state = LandmarkState.CheckRaidInfo;
    	_updateRaidInfo = true;
        CreateCommonDialog();
        _commonDialog.SetCommonDialog((bool result) =>
        {
              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
              if (this == null)
                return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            _commonDialog.Dismiss();
            _commonDialog = null;
            _updateRaidInfo = false;
            lastMode = LastMode.FromMap;
            _state = LandmarkState.ExitRaid;
        },
			PanelCommonDialog.TitleType.None,
			string.Empty,
			DataManager.gameinfo.raid.isBefore ? "魔神討伐イベント開催まで\nしばらくお待ちください" : "魔神討伐イベントは終了しました",
			true, false);
        _commonDialog.SetOKButtonTxt("OK");
	}

    private void ShowCasinoEventNotOpen()
    {
        CreateCommonDialog();
        _commonDialog.SetCommonDialog((bool result) =>
        {
              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
              if (this == null)
                return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            _commonDialog.Dismiss();
            _commonDialog = null;
			lastMode = LastMode.FromMap;
			_state = LandmarkState.ExitCasino;
        },
            PanelCommonDialog.TitleType.None,
            string.Empty,
            "現在カジノは準備中です\n次回の開催をお待ちください",
            true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }

    private void ShowNotEnoughCasinoCoin()
    {
        if (_commonDialog != null)
        {
            return;
        }

        string noLimitText = "必要なカジノコインが不足しています\n" +
                             "もう一度選びなおしてください";
        CreateCommonDialog();
        _commonDialog.SetCommonDialog((bool result) =>
        {
              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
              if (this == null)
                return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            _commonDialog.Dismiss();
            _commonDialog = null;
        },
            PanelCommonDialog.TitleType.None,
            string.Empty,
            noLimitText,
            true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }

    private void ShowQuestOutsidePeriod()
    {
        string message = "カジノの開催期間が終了しました\n次回の開催をお待ちください";
        SequenceManager.SetErrorWindow((bool res) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        }, message);
    }

    private void ShowTimeAttackEventNotOpen()
    {
        CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool result) =>
            {
              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
              if (this == null)
                return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                _commonDialog.Dismiss();
                _commonDialog = null;
                lastMode = LastMode.FromMap;
                _state = LandmarkState.ExitTimeAttack;
            },
                PanelCommonDialog.TitleType.None,
                string.Empty,
                "現在カジノは準備中です\n次回の開催をお待ちください",
                true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }

    private void ShowConquestEventNotOpen()
    {
        string message = "討伐戦は発生していません。\n次回の開催をお待ちください。";
        if (DataManager.conquest.isConquestPlayable())
        {
            message = "現在の討伐戦は終了しています。";
        }

        CreateCommonDialog();
        _commonDialog.SetCommonDialog((bool result) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            _commonDialog.Dismiss();
            _commonDialog = null;

            if (_conquestStageSelect != null)
            {
                _conquestStageSelect.Dismiss();
                _conquestStageSelect = null;
            }

            if (_conquestTurnEnd != null)
            {
                _conquestTurnEnd.Dismiss(true);
                _conquestTurnEnd = null;
            }

            lastMode = LastMode.FromMap;
            _state = LandmarkState.ExitConquest;
        },
            PanelCommonDialog.TitleType.None,
            string.Empty,
            message,
            true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }

    public void ChangeDayTime(bool toNight, bool isForce = false)
    {
        if (_conquestNight == null)
        {
            return;
        }

        if (!toNight)
        {
            if (_conquestDayTimeState == ConquestDayTimeState.Day && !isForce)
            {
                return;
            }

            // サウンドを外部から変更される可能性があるため、サウンドも管理
            if (SeqMap.isConquestTown && SeqMap._currentMapType == SeqMap.MapType.Town && !isForce)
            {
                SoundManager.GetBgmPlayer().FadeOut(0.01f, 0.05f);
                SoundManager.GetSePlayer().PlaySE("SE_MORNING");
            }

            _conquestDayTimeState = ConquestDayTimeState.Day;
        }
        else
        {
            if (_conquestDayTimeState == ConquestDayTimeState.Night && !isForce)
            {
                return;
            }

            _conquestDayTimeState = ConquestDayTimeState.Night;

            SoundManager.GetBgmPlayer().FadeOut(1.0f, 0.3f);
        }

        _conquestNight.Play(toNight);
    }
      
    public void FinishChangeDayTime()
    {
        if (_conquestNight.alpha < 0.50f)
        {
            SoundManager.GetBgmPlayer().FadeIn(5.0f, SoundManager.GetBgmPlayer().GetCurrentVolume());
        }
    }

    private void UpdateRaidList()
    {
		ResetRaidList();
        BringInList();

        if (_raidItems.Count == 0)
        {
            DataManager.raid.numBoss = 0;
            DataManager.raid.changeOpenFlag(false);
            _state = LandmarkState.ExitRaid;
        }
    }

	public void ClearSelectedState()
	{
        _setQuestEffect = false;
        PanelMissionBase._selectedQuestMission = -1;

        if (SeqMap._checkReloginAfter)
        {
            _state = LandmarkState.Max;
            _selectedQuest = null;
            _selectedRaid = null;
            _selectConquest = null;
            lastMode = LastMode.FromMap;
            SequenceManager.ChangeSequence("Map");
            return;
        }
        else
        {
            if (_state == LandmarkState.QuestClear)
            {
                ResetQuestList();
                BringInList();
            }
            else if (_state == LandmarkState.RaidResult)
            {
                if (DataManager.raid.record != null && DataManager.raid.record.defeatBonus != null)
                {
                    CreateCommonDialog();
                    _commonDialog.SetCommonDialog((bool result) =>
                    {
                      DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                      if (this == null)
                        return;
                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                        _commonDialog.Dismiss();
                        _commonDialog = null;

                        UpdateRaidList();

                        _selectedQuest = null;
                        _selectedRaid = null;
                        _selectConquest = null;
                        //発見報酬の表示状況は一度表示したら消す
                        DataManager.raid.record.defeatBonus = null;
                        lastMode = LastMode.FromMap;
                        if (_state != LandmarkState.ExitRaid)
                        {
                            _state = LandmarkState.Update;
                        }
                    },
                    PanelCommonDialog.TitleType.CommonBase,
                        "発見撃破報酬",
                        DataManager.raid.record.defeatBonus,
                        true, false);
                    _commonDialog.SetOKButtonTxt("OK");
                    return;
                }
                else
                {
                    UpdateRaidList();
                }
            }
            else if (_state == LandmarkState.SelectItem || _state == LandmarkState.SelectRaid)
            {
                BringInList();
            }
            else if(_state == LandmarkState.SelectConquest)
            {
                //部隊選択のところで止まっている場合は、押せるようにする
                if (_conquestStageSelect != null ) 
                { 
                    _conquestStageSelect.setEnableButton(true);
                }

                if (_conquestTurnEnd != null)
                {
                    _conquestTurnEnd.setEnableButton(true);
                }
            }
        }


        _selectedQuest = null;
        _selectedRaid = null;
        _selectConquest = null;
        lastMode = LastMode.FromMap;
        if (_state != LandmarkState.ExitRaid)
        {
            _state = LandmarkState.Update;
        }
    }

    public void ClearState()
    {
        _state = LandmarkState.Update;
    }

    public void ClearConquestState()
    {
        _selectedQuest = null;
        _selectedRaid = null;
        _selectConquest = null;

        //部隊選択のところで止まっている場合は、押せるようにする
        if (_conquestStageSelect != null)
        {
            _conquestStageSelect.setEnableButton(true);
        }

        if (_conquestTurnEnd != null)
        {
            _conquestTurnEnd.setEnableButton(true);
        }

        lastMode = LastMode.FromMap;
        _state = LandmarkState.Update;
    }

    public void BringIn(bool animate)
    {
        gameObject.SetActive(true);
        _btnLottery.gameObject.SetActive(_isLotteryExist);

        if (_isLotteryExist)
        {
            if (SequenceManager.IsTutorial())
            {
                _btnLottery.isEnabled = false;
                _btnLottery.UpdateColor(false, true);
            }
            else
            {
                _btnLottery.isEnabled = true;
            }
        }

        ResetListPosition();

        if(_setQuestEffect)
        {
            bool hasStep = false, hasClear = false;
            int i = 0;

            if (SeqMap.isCasinoTown)
            {
                if (SeqMap.isTimeAttackTown)
                {
                    for (i = 0; i < _timeAttackItems.Count; ++i)
                    {
                        hasClear = _timeAttackItems[i].SetMissionClearEffect();
                        if (hasClear)
                        {
                            SetFocus(i);
                            break;
                        }
                    }
                }
                else
                {
                    for (i = 0; i < _casinoItems.Count; ++i)
                    {
                        hasClear = _casinoItems[i].SetMissionClearEffect();
                        if (hasClear)
                        {
                            SetFocus(i);
                            break;
                        }
                    }
                }
            }
            else if (!SeqMap.isRaidTown)
            {
                for (i = 0; i < _questItems.Count; ++i)
                {
                    hasStep = _questItems[i].SetStepEffect();
                    if (hasStep)
                    {
                        hasClear = _questItems[i].SetMissionClearEffect();
                        SetFocus(i);
                        break;
                    }
                }

                if (!hasStep && !hasClear)
                {
                    for (i = 0; i < _questItems.Count; ++i)
                    {
                        hasClear = _questItems[i].SetMissionClearEffect();
                        if (hasClear)
                        {
                            SetFocus(i);
                            break;
                        }
                    }
                }
            }
        }

        _curAnimName = "Town_Panel_In_00";
        if (animate)
        {
            gameObject.GetComponent<Animation>().Play(_curAnimName);
        }
        else
        {
            gameObject.GetComponent<Animation>().Stop();
            AnimationClip clip = gameObject.GetComponent<Animation>().GetClip(_curAnimName);
            clip.SampleAnimation(gameObject, clip.length);
        }

        _bgTweener.Reset();
        if (_isLoadingBG)
        {
            _bgTweener.gameObject.SetActive(false);
            _bringInBG = true;
        }
        else
        {
            _bgTweener.gameObject.SetActive(true);
            _bgTweener.Play(true);
            _bringInBG = false;
        }

        if (_townID == SeqMap._raidBossTownID)
        {
            if (_raidBannerTex.gameObject.activeSelf && !_isLoadingBG && !_isLoadingRaidBanner)
            {
                _raidBgAnim.Play("RaidBanner");
                _bringInBanner = false;
            }
            else
            {
                _bringInBanner = true;
            }
        }

        if (SeqMap.isCasinoTown)
        {
            if (_casinoBannerTex.gameObject.activeSelf && !_isLoadingBG && !_isLoadingCasinoBanner)
            {
                _casinoBgAnim.Play("RaidBanner");
                _bringInCasinoBanner = false;
            }
            else
            {
                _bringInCasinoBanner = true;
            }
        }

        if (_townID == SeqMap._conquestTownID)
        {
            if (_conquestBannerTex.gameObject.activeSelf && !_isLoadingBG && !_isLoadingConquestBanner)
            {
                _bringInConquestBanner = false;
            }
            else
            {
                _bringInConquestBanner = true;
            }
        }

        _state = LandmarkState.PlayingEffects;
    }

    public void Dismiss(bool animate)
    {
        _setQuestEffect = false;
        _bringInBG = false;
        _bringInBanner = false;

        if (animate)
        {
            _curAnimName = "Town_Panel_Out_00";
            gameObject.GetComponent<Animation>().Play(_curAnimName);
            if (_raidBannerTex.gameObject.activeSelf)
            {
                _raidBgAnim.Play("RaidBanner_Out");
            }

            if (_casinoBannerTex.gameObject.activeSelf)
            {
                _casinoBgAnim.Play("RaidBanner_Out");
            }

            if (_conquestBannerTex.gameObject.activeSelf)
            {
                _conquestBannerTex.gameObject.SetActive(false);
            }
            
            _state = LandmarkState.PlayingEffects;
        }
        else
        {
            DestroyItems();
            _curAnimName = string.Empty;
        }

		foreach (var item in _conquestItems)
		{
	        item.Dismiss();
		}

        if (_casinoMenuWindow != null)
        {
            _casinoMenuWindow.Dismiss();
        }
    }

    public void HidePlaceName(bool hide)
    {
        _placeNameBase.SetActive(!hide);
        _placeName.gameObject.SetActive(!hide);
    }

    public void HideQuestLogo(bool hide)
    {
        _questLogo.SetActive(!hide);
    }

    public void HideCasinoLogo(bool hide)
    {
        _casinoLogo.SetActive(!hide);
    }

    private void CreateQuestList(daPlaceInfo place)
    {
        int justQuestNum = 0;
        QuestDigest[] justQuests = null;

		bool tutorial = SequenceManager.IsTutorial();
		bool showOtherQuest = true;
		if (tutorial)
		{
			showOtherQuest = SeqMapTutorial._showQuestList;
		}
		if (showOtherQuest)
		{
			justQuests = place.getQuests();
			if (justQuests != null)
			{
				justQuestNum = justQuests.Length;
			}
		}

        int oldCount = _questItems.Count;
        QuestListItem target = null;
        List<int> iconIdList = new List<int>();
        List<string> texName = new List<string>();
        int iconId = 0;

        QuestDigest lastClearedQuest = null;
        QuestDigest lastPlayedQuest = DataManager.quest.lastPlayedQuest;
        if(!SeqMap.isRaidTown && _setQuestEffect && DataManager.quest.lastClearedQuestID > 0 && lastPlayedQuest != null)
        {
            lastClearedQuest = lastPlayedQuest;
            if (lastClearedQuest.from > 0 || lastClearedQuest.to > 0)
            {
                lastClearedQuest = null;
            }
            else
            {
                justQuestNum += 1;

                if (lastClearedQuest.type == QuestType.Main)
                {
                    SeqMap._showNextMainInfo = true;
                }
                else if (lastClearedQuest.type == QuestType.Side)
                {
                    SeqMap._showNextSideInfo = true;
                }
                else if (lastClearedQuest.type == QuestType.Campaign)
                {
                    SeqMap._showNextChainInfo = true;
                }
                else if (lastClearedQuest.type == QuestType.Event && lastClearedQuest.eneset_treasure == null)
                {
                    SeqMap._showNextCoverInfo = true;
                    if (justQuests != null && justQuests.Length > 0)
                    {
                        for (int i = 0; i < justQuests.Length; i++)
                        {
                            if (justQuests[i].type == QuestType.Event && justQuests[i].eneset_treasure == null)
                            {
                                SeqMap._showNextCoverInfo = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        GameObject item = null;
        QuestDigest currentQuest;
        int justQuestIndex = 0;
        int setCnt = 0;
        int pickUpCnt = 0;
        GameObject root = _questListRoot.gameObject;
        GameObject questItemObj = null;

        for (int i = 0; i < justQuestNum; i++)
        {
            if (setCnt == 0 && lastClearedQuest != null)
            {
                if (lastClearedQuest.isTimeLimited && lastClearedQuest.flag.time.end - DataManager.getServerTime() < 0)
                {
                    currentQuest = DataManager.quest.getDigestProgress(lastClearedQuest.quest_id);
                    if (lastClearedQuest.eneset_treasure != null)
                    {
                        //クリア＆開封済み
                        if (lastClearedQuest.isComplete || !currentQuest.isComplete)
                        {
                            lastClearedQuest = null;
                            continue;
                        }
                    }
                }
                currentQuest = lastClearedQuest;
            }
            else
            {
                if (justQuestIndex >= justQuests.Length)
                {
                    break;
                }
                if(lastClearedQuest != null)
                {
                    //メインストーリーの場合、最新のメインストーリークエストが見つかるまで
                    if(lastClearedQuest.type == QuestType.Main && justQuests[justQuestIndex].type == QuestType.Main)
                    {
                        justQuestIndex++;
                        continue;
                    }
                    //同じ、サイドストーリーの場合、チェインストーリーの場合、カバーイベントの場合、最新クエストが見つかるまで
                    if (IsSameSideStory(ref lastClearedQuest, ref justQuests[justQuestIndex]) ||
                        IsSameChainQuest(ref lastClearedQuest, ref justQuests[justQuestIndex]) ||
                        IsSameCharaQuest(ref lastClearedQuest, ref justQuests[justQuestIndex]) ||
                        IsBothMainCoverQuest(ref lastClearedQuest, ref justQuests[justQuestIndex]))
                    {
                        justQuestIndex++;
                        continue;
                    }
                    //同じクエストの場合、最新クエストが見つかるまで
                    if (lastClearedQuest.quest_id == justQuests[justQuestIndex].quest_id)
                    {
                        justQuestIndex++;
                        continue;
                    }
                }
                else if (lastPlayedQuest != null)
                {
                    if (lastPlayedQuest.quest_id == justQuests[justQuestIndex].quest_id)
                    {
                        if (lastPlayedQuest.isTimeLimited && lastPlayedQuest.flag.time.end - DataManager.getServerTime() < 0)
                        {
                            justQuestIndex++;
                            continue;
                        }
                    }
                }
                currentQuest = justQuests[justQuestIndex];
                justQuestIndex++;
            }

            if (tutorial && currentQuest.type != QuestType.Main)
            {
                continue;
            }

			if (setCnt >= oldCount)
			{
			    if (questItemObj == null)
				{
    				questItemObj = (GameObject)Resources.Load("2D/Prefab/Map/QuestListItem", typeof(GameObject));
				}
				item = NGUITools.AddChild(root, questItemObj);
				target = item.GetComponent<QuestListItem>();
				_questItems.Add(target);
            }
            else
            {
				target = _questItems[setCnt];
            }

            if (currentQuest.type == QuestType.Main)                      //メインストーリー
            {
                iconId = MapTextureManager._iconIdMain;
            }
            else if (currentQuest.type == QuestType.Side)              //サイドストーリー
            {
                iconId = MapTextureManager._iconIdSide;
            }
            else if (currentQuest.type == QuestType.Campaign)         //チェインストーリー
            {
                iconId = MapTextureManager._iconIdChain;
            }
            else if (currentQuest.type == QuestType.Other)           //その他
            {
                iconId = MapTextureManager._iconIdSpQuest;
            }
            else if (currentQuest.type == QuestType.Chara)          //キャラクエスト
            {
                EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(currentQuest.quest_id);
                iconId = episodeDesc.id;
            }
			else if (currentQuest.type == QuestType.Event && currentQuest.eneset_treasure == null)		//イベント-ミラクルサプライ
            {
                iconId = MapTextureManager._iconIdEvent;
            }
            else if (currentQuest.is_infinite)                       //隠しクエスト
            {
                iconId = MapTextureManager._iconIdChallenge;
            }
            else                                                   //フリークエスト
            {
                iconId = MapTextureManager._iconIdFree;
            }

            currentQuest = DataManager.quest.getDigestProgress(currentQuest.quest_id);

            target.InitQuestItem(_mapTexManager, gameObject, currentQuest);
            setCnt++;
			if (currentQuest.pickup)
			{
				pickUpCnt++;
			}
			
            string iconName = "QI_" + currentQuest.icon;

            // V1.6以前のアイコンネームを対応
            string oldName = String.Format("QI_{0:D6}", currentQuest.quest_id);
            if (currentQuest.icon != null && DataManager.file.isServerFileExists("Town", iconName))
            {
			    texName.Add(iconName);		// テクスチャ付アイコン
            }
            else if( DataManager.file.isServerFileExists( "Town", oldName ) )
            {
                texName.Add( oldName );
            }
			else if (currentQuest.entry_limited != null)
			{
				iconIdList.Add(MapTextureManager._iconIdLimit);	//参戦制限ありアイコン
			}
			else
			{
	            iconIdList.Add(iconId);		// 通常アイコン
			}
			
			if (currentQuest.eneset_treasure != null && currentQuest.eneset_treasure.Length > 0)
			{
                ItemDetail[] quests = currentQuest.eneset_treasure;
                for (int qi = 0; qi < quests.Length; qi++)
                {
					if(quests[qi].isClosed == false)
					{
						if (quests[qi].isCardType == true)
	                    {
	                        iconIdList.Add(quests[qi].id);
	                    }
					}
                }
			}
        }

        for (int i = oldCount - 1; i >= setCnt; i--)
        {
            _questItems[i].DestroyItem();
            _questItems.RemoveAt(i);
        }

        SetQuestPriorities();

        _questItems.Sort(new Comparison<QuestListItem>(SortByName));
        _mapTexManager.CreateIconTextures(iconIdList, texName);
        _questListRoot.Reposition();
    }

    void SetQuestPriorities()
    {
        SortedDictionary<int, QuestListItem> sortDict = new SortedDictionary<int, QuestListItem>();
        QuestDigest targetQuest = null;

        int sortIndex = -1;

        for (int i = 0; i < _questItems.Count; i++)
        {
            targetQuest = _questItems[i].GetQuestDigest();
            if (targetQuest.sort > 0)
            {
                int currentIndex = targetQuest.sort;

                // 重複があったら、最後のindexに放り込む
                if (sortDict.ContainsKey(currentIndex))
                {
                    currentIndex = sortIndex;
                    sortIndex--;
                }

                sortDict.Add(currentIndex, _questItems[i]);
            }
            else
            {
                // sortに順番指定なしは、並び替え不要なので後ろに
                sortDict.Add(sortIndex, _questItems[i]);
                sortIndex--;
            }
        }

        QuestListItem[] changedOrderList = new QuestListItem[sortDict.Count];

        int k = sortDict.Count - 1;
        foreach (QuestListItem target in sortDict.Values)
        {
            changedOrderList[k] = target;
            k--;
        }

		int group = 0;
		int type = 0;
        for (int i = 0; i < changedOrderList.Length; i++)
        {
            targetQuest = changedOrderList[i].GetQuestDigest();

            if (targetQuest.type == QuestType.Main)
            {
                group = 0;
				type = 0;
            }
            else
            {
                if (targetQuest.sort > 0)
                {
                    group += 1;
                }
                else
                {
                    group = 9999;
                }

                if (targetQuest.type == QuestType.Side)
                {
                    type = 1;
                }
                else if (targetQuest.type == QuestType.Campaign)
                {
                    type = 2;
                }
                else if (targetQuest.type == QuestType.Other)
                {
                    type = 4;
                }
                else if (targetQuest.type == QuestType.Chara)
                {
                    EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(targetQuest.quest_id);
                    //所持しているキャラの場合はキャラ間の通常ソート順
                    if (DataManager.user.player.IsOwnedCard(episodeDesc.id))
                    {
                        type = 5;
                    }
                    //所持していないキャラはグレー表示のため
                    //EVENTクエストの後に配置
                    else
                    {
                        type = 9;
                    }
                }
                else if (targetQuest.type == QuestType.Event && targetQuest.eneset_treasure == null)	//イベント-ミラクルサプライ
                {
                    type = 3;
                }
                else if (targetQuest.is_infinite)
                {
                    type = 6;
                }
                else
                {
                    type = 7;
                }
            }

            changedOrderList[i].name = string.Format("{0:D4}_{1:D2}_QuestListItem_{2:D6}", group, type, targetQuest.quest_id);
        }
    }

    bool IsSameCharaQuest(ref QuestDigest clearedQuest, ref QuestDigest targetQuest)
    {
        if (clearedQuest.type != QuestType.Chara || targetQuest.type != QuestType.Chara)
        {
            return false;
        }

        EpisodeDesc clearedQuestDesc = DataManager.episode.getEpisodeDesc(clearedQuest.quest_id);
        EpisodeDesc targetQuestDesc = DataManager.episode.getEpisodeDesc(targetQuest.quest_id);

        if (clearedQuestDesc.id == targetQuestDesc.id)
        {
            return true;
        }

        return false;
    }

    bool IsSameSideStory(ref QuestDigest clearedQuest, ref QuestDigest targetQuest)
    {
        if (clearedQuest.type != QuestType.Side || targetQuest.type != QuestType.Side)
        {
            return false;
        }

        EpisodeDesc clearedQuestDesc = DataManager.episode.getEpisodeDesc(clearedQuest.quest_id);
        EpisodeDesc targetQuestDesc = DataManager.episode.getEpisodeDesc(targetQuest.quest_id);

        if (clearedQuestDesc.index == targetQuestDesc.index)
        {
            return true;
        }

        return false;
    }

    bool IsSameChainQuest(ref QuestDigest clearedQuest, ref QuestDigest targetQuest)
    {
        if (clearedQuest.type != QuestType.Campaign || targetQuest.type != QuestType.Campaign)
        {
            return false;
        }

        int idxCleared, sheetCleared;
        int idxTarget, sheetTarget;

        DataManager.episode.getCampaginIndex(clearedQuest.quest_id, out idxCleared, out sheetCleared);
        DataManager.episode.getCampaginIndex(targetQuest.quest_id, out idxTarget, out sheetTarget);

        if (idxCleared == idxTarget)
        {
            return true;
        }

        return false;
    }

    bool IsBothMainCoverQuest(ref QuestDigest clearedQuest, ref QuestDigest targetQuest)
    {
        if (clearedQuest.type != QuestType.Event || clearedQuest.eneset_treasure != null)
        {
            return false;
        }
        if (targetQuest.type != QuestType.Event || targetQuest.eneset_treasure != null)
        {
            return false;
        }

        return true;
    }

    public void ResetQuestList()
    {
        _selectedQuest = null;
        daPlaceInfo place = DataManager.map.getAreaInfo(_areaID).getPlace(_townID);
        CreateQuestList(place);
    }

	private void CreateRaidList()
	{
        GameObject root = _questListRootTable.gameObject;

        if (_questNoneItem != null)
        {
            _questNoneItem.SetActive(false);
            NGUITools.Destroy(_questNoneItem);
            _questNoneItem = null;
        }

        if (_removeAllItem != null)
        {
            _removeAllItem.gameObject.SetActive(false);
            NGUITools.Destroy(_removeAllItem.gameObject);
            _removeAllItem = null;
        }

        if (DataManager.raid.raidEventList == null || DataManager.raid.raidEventList.Length == 0)
        {
            foreach (var item in _raidItems)
            {
                item.DestroyItem();
            }
            _raidItems.Clear();

            GameObject questNoneObj = (GameObject)Resources.Load("2D/Prefab/Map/QuestNoneItem", typeof(GameObject));
            _questNoneItem = NGUITools.AddChild(root, questNoneObj);
            _questListRootTable.Reposition();
            return;
        }

        if (DataManager.raid.isRemovable())
        {
            GameObject allDeleteItemObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/Raid/RemoveAllItem", typeof(GameObject));
            GameObject item = NGUITools.AddChild(root, allDeleteItemObj);
            _removeAllItem = item.GetComponent<RemoveAllItem>();
            _removeAllItem.Initialize(gameObject);
            _removeAllItem.name = string.Format("{0:D2}_{1:D2}_{2:D2}_RaidListItem_{3:D7}",
                1, 0, 0, 0);
            _questListRootTable.Reposition();
        }

		List<int> iconIdList = new List<int>();
		GameObject raidItemObj = null;
        GameObject itemObj = null;
        int raidNum = DataManager.raid.raidEventList.Length;
		RaidListItem target = null;
        int oldCount = _raidItems.Count;

        int group = 0;
        RaidInfo currentRaid = null;

        for (int i = 0; i < raidNum; i++)
		{
			if(i >= oldCount)
			{
				if (raidItemObj == null)
				{
    				raidItemObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/RaidListItem", typeof(GameObject));
				}
				itemObj = NGUITools.AddChild(root, raidItemObj);
				target = itemObj.GetComponent<RaidListItem>();
				_raidItems.Add(target);
			}
			else
			{
				target = _raidItems[i];
			}

            currentRaid = DataManager.raid.raidEventList[i];
            int validTime = currentRaid.validtime - DataManager.getServerTime();
            if (currentRaid.own)
            {
                // 自身が発見したモノ
                group = 1;
            }
            else
            {
                // 討伐した事があるか？
                bool haveAttuck = false;
                if (currentRaid.attacker != null)
                foreach (RaidAttacker attacker in currentRaid.attacker)
                {
                    if (DataManager.session.uid == attacker.uid)
                    {
                        haveAttuck = true;
                        break;
                    }
                }

                // まだ敗北していない
                if (!currentRaid.smashed && validTime >= 0)
                {
                    if (haveAttuck)
                    {
                        // まだ討伐中
                        group = 6;
                    }
                    else
                    {
                        // 新発見（未討伐）
                        group = 5;
                    }
                }
                else
                {
                    if (haveAttuck)
                    {
                        // 討伐成功
                        group = 7;
                    }
                    else
                    {
                        // 参怠
                        group = 8;
                    }
                }
            }

            target.name = string.Format("{0:D2}_{1:D2}_{2:D2}_RaidListItem_{3:D7}", 
					currentRaid.isRemovable() ? 1 : 0, currentRaid.isAnger() ? 0 : 1,group,currentRaid.boss_id);
			target.InitRaidItem(_mapTexManager, gameObject, currentRaid);
            if (!iconIdList.Contains(currentRaid.boss_param.boss_eneid))
            {
                iconIdList.Add(currentRaid.boss_param.boss_eneid);
            }
		}
        for (int i = oldCount - 1; i >= raidNum; i--)
        {
            _raidItems[i].DestroyItem();
            _raidItems.RemoveAt(i);
        }
        DataManager.raid.numBoss = _raidItems.Count;
        _raidState.Refresh();
        _mapTexManager.CreateIconTextures(iconIdList, null);
        _questListRootTable.Reposition();
	}

    private void CreateCasinoList(daPlaceInfo place = null, daCasinoHighAndLow high_and_low = null, daCasinoRace race = null)
    {
        CasinoListItem target = null;
        List<string> texName = new List<string>();
        GameObject itemObj = null;
        int oldCount = _casinoItems.Count;

        int setCnt = 0;
        List<int> iconIdList = new List<int>();

        if (!iconIdList.Contains(MapTextureManager._iconIdCasino))
        {
            iconIdList.Add(MapTextureManager._iconIdCasino);
        }

        if (place != null)
        {
            CasinoData data = new CasinoData();
            QuestDigest[] quests = place.getQuests();
            int questNum = quests.Length;
            for (int i = 0; i < quests.Length; i++)
            {
                QuestDigest quest = quests[i];
                if (!quest.isTimeExecutable)
                {
                    continue;
                }

                if (!quest.is_casino)
                {
                    continue;
                }

                string iconName = "QI_" + quest.icon;

                // V1.6以前のアイコンネームを対応
                string oldName = String.Format("QI_{0:D6}", quest.quest_id);
                if (quest.icon != null && DataManager.file.isServerFileExists("Town", iconName))
                {
                    texName.Add(iconName);       // テクスチャ付アイコン
                }
                else if (DataManager.file.isServerFileExists("Town", oldName))
                {
                    texName.Add(oldName);
                }
                else
                {
                    iconIdList.Add(MapTextureManager._iconIdCasino);  // 通常アイコン
                }
            }

            _mapTexManager.CreateIconTextures(iconIdList, texName);

            GameObject root = _questListRoot.gameObject;
            GameObject casinoItemObj = null;

            for (int i = 0; i < quests.Length; i++)
            {
                QuestDigest quest = quests[i];
                if (!quest.isTimeExecutable)
                {
                    continue;
                }

                if (!quest.is_casino)
                {
                    continue;
                }

                if (i >= oldCount)
                {
                    if (casinoItemObj == null)
                    {
                        casinoItemObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/CasinoListItem", typeof(GameObject));
                    }
                    itemObj = NGUITools.AddChild(root, casinoItemObj);
                    target = itemObj.GetComponent<CasinoListItem>();
                    _casinoItems.Add(target);
                }
                else
                {
                    target = _casinoItems[i];
                }

                data.quest_id = quest.quest_id;
                data.quest_name = quest.name;
                data.quest_lv = quest.difficulty;
                data.ticket_num = quest.casino_coin;
                data.valid_time = DataManager.quest.findCurrent(quest.quest_id).end;
                data.best_time = DataManager.quest.findCurrent(quest.quest_id).time_record;
                if (quest.stepCurrent >= 0)
                {
                    int idx = quest.stepCurrent;
                    if (idx < quest.bg_list.Length)
                    {
                        data.quest_stage = DataManager.battleinfo.GetBgName(quest.bg_list[idx]);
                    }
                    else
                    {
                        data.quest_stage = string.Empty;
                    }
                }
                else
                {
                    data.quest_stage = string.Empty;
                }

                target.name = string.Format("{0:D2}_CasinoListItem_{1:D7}", setCnt, data.quest_id);
                target.InitCasinoItem(_mapTexManager, gameObject, data);
            }

            SetCasinoQuestPriorities();
            _casinoItems.Sort(new Comparison<CasinoListItem>(SortByName));
            for (int i = oldCount - 1; i >= questNum; i--)
            {
                _casinoItems[i].DestroyItem();
                _casinoItems.RemoveAt(i);
            }
            _questListRoot.Reposition();
        }
        else if (high_and_low != null)
        {
            CasinoHighAndLowData[] high_and_low_data = DataManager.casino._CasinoHighAndLowData.high_and_low;

            GameObject root = _questListRoot.gameObject;
            GameObject casinoItemObj = null;

            for (int i = 0; i < high_and_low_data.Length; i++)
            {
                if (i >= oldCount)
                {
                    if (casinoItemObj == null)
                    {
                        casinoItemObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/CasinoListItem", typeof(GameObject));
                    }
                    itemObj = NGUITools.AddChild(root, casinoItemObj);
                    target = itemObj.GetComponent<CasinoListItem>();
                    _casinoItems.Add(target);
                }
                else
                {
                    target = _casinoItems[i];
                }

                target.name = string.Format("{0:D2}_CasinoListItem", high_and_low_data[i].deck_id);
                target.InitCasinoItem(_mapTexManager, gameObject, high_and_low_data[i]);

                iconIdList.Add(MapTextureManager._iconIdCasino);
            }

            _mapTexManager.CreateIconTextures(iconIdList, null);
            _casinoItems.Sort(new Comparison<CasinoListItem>(SortByName));
            _questListRoot.Reposition();
        }
        else if (race != null)
        {
            CasinoRaceData[] casino_race = DataManager.casino._CasinoRaceData.casino_race;
            
            GameObject root = _questListRoot.gameObject;
            GameObject casinoItemObj = null;

            if (!iconIdList.Contains(MapTextureManager._iconIdCasino))
            {
                iconIdList.Add(MapTextureManager._iconIdCasino);
            }

            for (int i = 0; i < casino_race.Length; i++)
            {
                if(casino_race[i].tournament_id <= 0 || !(casino_race[i].IsPlayable()))
                {
                    continue;
                }

                if (i >= oldCount)
                {
                    if (casinoItemObj == null)
                    {
                        casinoItemObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/CasinoListItem", typeof(GameObject));
                    }
                    itemObj = NGUITools.AddChild(root, casinoItemObj);
                    target = itemObj.GetComponent<CasinoListItem>();
                    _casinoItems.Add(target);
                }
                else
                {
                    target = _casinoItems[i];
                }

                target.name = string.Format("{0:D2}_CasinoListItem", casino_race[i].tournament_id);
                target.InitCasinoItem(_mapTexManager, gameObject, casino_race[i]);

                iconIdList.Add(MapTextureManager._iconIdCasino);
            }

            _mapTexManager.CreateIconTextures(iconIdList, null);
            _casinoItems.Sort(new Comparison<CasinoListItem>(SortByName));
            _questListRoot.Reposition();
            HideCasinoLogo(false);
        }
    }

    void SetCasinoQuestPriorities()
    {
        SortedDictionary<int, CasinoListItem> sortDict = new SortedDictionary<int, CasinoListItem>();
        QuestDigest targetQuest = null;

        int sortIndex = -1;

        for (int i = 0; i < _casinoItems.Count; i++)
        {
            targetQuest = _casinoItems[i].GetQuestDigest();
            if (targetQuest.sort > 0)
            {
                int currentIndex = targetQuest.sort;

                // 重複があったら、最後のindexに放り込む
                if (sortDict.ContainsKey(currentIndex))
                {
                    currentIndex = sortIndex;
                    sortIndex--;
                }

                sortDict.Add(currentIndex, _casinoItems[i]);
            }
            else
            {
                // sortに順番指定なしは、並び替え不要なので後ろに
                sortDict.Add(sortIndex, _casinoItems[i]);
                sortIndex--;
            }
        }

        CasinoListItem[] changedOrderList = new CasinoListItem[sortDict.Count];

        int k = sortDict.Count - 1;
        foreach (CasinoListItem target in sortDict.Values)
        {
            changedOrderList[k] = target;
            k--;
        }

        int group = 0;
        int type = 0;
        for (int i = 0; i < changedOrderList.Length; i++)
        {
            targetQuest = changedOrderList[i].GetQuestDigest();

            if (targetQuest.type == QuestType.Main)
            {
                group = 0;
                type = 0;
            }
            else
            {
                if (targetQuest.sort > 0)
                {
                    group += 1;
                }
                else
                {
                    group = 9999;
                }

                if (targetQuest.type == QuestType.Side)
                {
                    type = 1;
                }
                else if (targetQuest.type == QuestType.Campaign)
                {
                    type = 2;
                }
                else if (targetQuest.type == QuestType.Other)
                {
                    type = 4;
                }
                else if (targetQuest.type == QuestType.Chara)
                {
                    EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(targetQuest.quest_id);
                    //所持しているキャラの場合はキャラ間の通常ソート順
                    if (DataManager.user.player.IsOwnedCard(episodeDesc.id))
                    {
                        type = 5;
                    }
                    //所持していないキャラはグレー表示のため
                    //EVENTクエストの後に配置
                    else
                    {
                        type = 9;
                    }
                }
                else if (targetQuest.type == QuestType.Event && targetQuest.eneset_treasure == null)	//イベント-ミラクルサプライ
                {
                    type = 3;
                }
                else if (targetQuest.is_infinite)
                {
                    type = 6;
                }
                else
                {
                    type = 7;
                }
            }

            changedOrderList[i].name = string.Format("{0:D4}_{1:D2}_CasinoListItem_{2:D6}", group, type, targetQuest.quest_id);
        }
    }

    private void CreateCasinoMenu()
    {
        GameObject obj = GameObject.Find("Panel_Casino");
        CasinoInfo casinoInfo = null;

        if (obj != null && casinoInfo == null)
        {
            casinoInfo = obj.GetComponent<CasinoInfo>();
        }

        if (_casinoMenuWindow == null)
        {
            GameObject windowObj = NGUITools.AddChild(_nullCasinoMenu,
                (GameObject)Resources.Load("2D/Prefab/Map/Panel_CasinoList", typeof(GameObject)));
            windowObj.name = "CasinoTopMenu";
            _casinoMenuWindow = windowObj.GetComponent<PanelCasinoList>();
            _casinoMenuWindow.Initialize(gameObject, casinoInfo);
        }
        else
        {
            _casinoMenuWindow.Initialize(gameObject, casinoInfo);
        }
    }

	public void ResetCasinoMenu()
    {
        CreateCasinoMenu();

		foreach (var item in _casinoItems)
		{
            item.Dismiss();
		}
        _btnBack.gameObject.SetActive(false);
        _casinoItems.Clear();
		this.HideCasinoLogo(true);
    }

	private void UpdateCasinoReward(daPlaceInfo place)
    {
        QuestDigest[] quests = place.getQuests();
        if (quests == null)
        {
            return;
        }
        for (int i = 0; i < quests.Length; i++)
        {
            QuestDigest quest = quests[i];
            QuestCurrent current = DataManager.quest.findCurrent(quest.quest_id);
            if (current.casino_pay_out != null)
            {
                if (current.casino_pay_out.gold != null)
                {
                    for (int j = 0; j < current.casino_pay_out.gold.Length; ++j)
                    {
                        if (j >= quest.casino_reward.gold.Length)
                        {
                            break;
                        }
                        quest.casino_reward.gold[j].pay_out = current.casino_pay_out.gold[j];
                    }
                }
                if (current.casino_pay_out.silver != null)
                {
                    for (int j = 0; j < current.casino_pay_out.silver.Length; ++j)
                    {
                        if (j >= quest.casino_reward.silver.Length)
                        {
                            break;
                        }
                        quest.casino_reward.silver[j].pay_out = current.casino_pay_out.silver[j];
                    }
                }
                if (current.casino_pay_out.copper != null)
                {
                    for (int j = 0; j < current.casino_pay_out.copper.Length; ++j)
                    {
                        if (j >= quest.casino_reward.copper.Length)
                        {
                            break;
                        }
                        quest.casino_reward.copper[j].pay_out = current.casino_pay_out.copper[j];
                    }
                }
            }
        }
    }

    private void CreateTimeAttackList(daPlaceInfo place)
    {
        QuestDigest[] quests = place.getQuests();
        if (quests == null)
        {
            return;
        }

        int questNum = quests.Length;
        TimeAttackListItem target = null;
        List<string> texName = new List<string>();
        GameObject itemObj = null;
        int oldCount = _timeAttackItems.Count;

        int setCnt = 0;
        List<int> iconIdList = new List<int>();

        TimeAttackData data = new TimeAttackData();
        if(!iconIdList.Contains(MapTextureManager._iconIdCasino))
        {
            iconIdList.Add(MapTextureManager._iconIdCasino);
        }

        for (int i = 0; i < quests.Length; i++)
        {
            QuestDigest quest = quests[i];
            if (!quest.isTimeExecutable)
            {
                continue;
            }

            if(!quest.is_casino)
            {
                continue;
            }

            string iconName = "QI_" + quest.icon;
            string oldName = String.Format("QI_{0:D6}", quest.quest_id);

            if (quest.icon != null && DataManager.file.isServerFileExists("Town", iconName))
            {
                texName.Add(iconName);
            }
            else if (DataManager.file.isServerFileExists("Town", oldName))
            {
                texName.Add(oldName);
            }
            else
            {
                iconIdList.Add(MapTextureManager._iconIdCasino);
            }
        }

        _mapTexManager.CreateIconTextures(iconIdList, texName);
        GameObject root = _questListRoot.gameObject;
        GameObject timeAttackItemObj = null;

        for (int i = 0; i < quests.Length; i++)
        {
            QuestDigest quest = quests[i];

            if (!quest.isTimeExecutable)
            {
                continue;
            }

            if(!quest.is_casino)
            {
                continue;
            }

            if (i >= oldCount)
            {
                if (timeAttackItemObj == null)
                {
                    timeAttackItemObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/TimeAttackListItem", typeof(GameObject));
                }
                itemObj = NGUITools.AddChild(root, timeAttackItemObj);
                target = itemObj.GetComponent<TimeAttackListItem>();
                _timeAttackItems.Add(target);
            }
            else
            {
                target = _timeAttackItems[i];
            }

            data.quest_id = quest.quest_id;
            data.quest_name = quest.name;
            data.quest_lv = quest.difficulty;
            data.ticket_num = quest.casino_coin;
            data.valid_time = DataManager.quest.findCurrent(quest.quest_id).end;
            data.best_time = DataManager.quest.findCurrent(quest.quest_id).time_record;
            if (quest.stepCurrent >= 0)
            {
                int idx = quest.stepCurrent;
                if (idx < quest.bg_list.Length)
                {
                    data.quest_stage = DataManager.battleinfo.GetBgName(quest.bg_list[idx]);
                }
                else
                {
                    data.quest_stage = string.Empty;
                }
            }
            else
            {
                data.quest_stage = string.Empty;
            }

            target.name = string.Format("{0:D2}_TimeAttackListItem_{1:D7}", setCnt, data.quest_id);
            target.InitTimeAttackItem(_mapTexManager, gameObject, data);
        }

        SetTimeAttackQuestPriorities();
        _timeAttackItems.Sort(new Comparison<TimeAttackListItem>(SortByName));
        for (int i = oldCount - 1; i >= questNum; i--)
        {
            _timeAttackItems[i].DestroyItem();
            _timeAttackItems.RemoveAt(i);
        }
        _questListRoot.Reposition();
    }

    void SetTimeAttackQuestPriorities()
    {
        SortedDictionary<int, TimeAttackListItem> sortDict = new SortedDictionary<int, TimeAttackListItem>();
        QuestDigest targetQuest = null;

        int sortIndex = -1;

        for (int i = 0; i < _timeAttackItems.Count; i++)
        {
            targetQuest = _timeAttackItems[i].GetQuestDigest();
            if (targetQuest.sort > 0)
            {
                int currentIndex = targetQuest.sort;

                // 重複があったら、最後のindexに放り込む
                if (sortDict.ContainsKey(currentIndex))
                {
                    currentIndex = sortIndex;
                    sortIndex--;
                }

                sortDict.Add(currentIndex, _timeAttackItems[i]);
            }
            else
            {
                // sortに順番指定なしは、並び替え不要なので後ろに
                sortDict.Add(sortIndex, _timeAttackItems[i]);
                sortIndex--;
            }
        }

        TimeAttackListItem[] changedOrderList = new TimeAttackListItem[sortDict.Count];

        int k = sortDict.Count - 1;
        foreach (TimeAttackListItem target in sortDict.Values)
        {
            changedOrderList[k] = target;
            k--;
        }

        int group = 0;
        int type = 0;
        for (int i = 0; i < changedOrderList.Length; i++)
        {
            targetQuest = changedOrderList[i].GetQuestDigest();

            if (targetQuest.type == QuestType.Main)
            {
                group = 0;
                type = 0;
            }
            else
            {
                if (targetQuest.sort > 0)
                {
                    group += 1;
                }
                else
                {
                    group = 9999;
                }

                if (targetQuest.type == QuestType.Side)
                {
                    type = 1;
                }
                else if (targetQuest.type == QuestType.Campaign)
                {
                    type = 2;
                }
                else if (targetQuest.type == QuestType.Other)
                {
                    type = 4;
                }
                else if (targetQuest.type == QuestType.Chara)
                {
                    EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(targetQuest.quest_id);
                    //所持しているキャラの場合はキャラ間の通常ソート順
                    if (DataManager.user.player.IsOwnedCard(episodeDesc.id))
                    {
                        type = 5;
                    }
                    //所持していないキャラはグレー表示のため
                    //EVENTクエストの後に配置
                    else
                    {
                        type = 9;
                    }
                }
                else if (targetQuest.type == QuestType.Event && targetQuest.eneset_treasure == null)	//イベント-ミラクルサプライ
                {
                    type = 3;
                }
                else if (targetQuest.is_infinite)
                {
                    type = 6;
                }
                else
                {
                    type = 7;
                }
            }

            changedOrderList[i].name = string.Format("{0:D4}_{1:D2}_TimeAttackListItem_{2:D6}", group, type, targetQuest.quest_id);
        }
    }

    private void CreateConquestList()
    {
        int currentQuestNum = DataManager.conquest.conquestEventList.Length;

        int targetQuestNum = currentQuestNum;

        int conquestFirstTipsDone = PlayerPrefs.GetInt("ConquestMapFirstIn");
        if (conquestFirstTipsDone != 3)
        {
            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool result) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                _commonDialog.Dismiss();
                _commonDialog = null;
            },
                PanelCommonDialog.TitleType.CommonBase,
                "Tips：全ての敵拠点を撃破せよ！",
                "討伐戦では、マップに複数の敵軍が出てきます。\n敵拠点をタップし、討伐隊を出撃させましょう！",
                true, false);
            _commonDialog.SetOKButtonTxt("OK");
            PlayerPrefs.SetInt("ConquestMapFirstIn", 3);
        }
        else
        {
            conquestFirstTipsDone = PlayerPrefs.GetInt("ConquestRareMapFirstIn");
            bool isRare = false;
            if (conquestFirstTipsDone != 2)
            {
                for (int i = 0; i < currentQuestNum; i++)
                {
                    if (DataManager.conquest.conquestEventList[i].status == (int)User_conquestMap.ConquestStatus.PRE_BATTLE)
                    {
                        isRare = true;
                        break;
                    }
                }

                if (isRare)
                {
                    string title = "Tips：ボーナス拠点が出現しました\n";
                    string message = "ボーナス拠点の出現が確定しました。\n";
                    message += "敵拠点を全て攻略すると、ボーナス拠点に出撃できます。\n";
                    message += "ボーナス拠点は、敵拠点に出撃中の部隊も選択できます。";

                    CreateCommonDialog();
                    _commonDialog.SetCommonDialog((bool result) =>
                    {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null)
                          return;
                        _commonDialog.Dismiss();
                        _commonDialog = null;
                        PlayerPrefs.SetInt("ConquestRareMapFirstIn", 2);
                    },
                        PanelCommonDialog.TitleType.CommonBase,
                        title,
                        message,
                        true, false);
                    _commonDialog.SetOKButtonTxt("OK");
                }
            }
        }

        ConquestListItem target = null;
        GameObject itemObj = null;
        int oldCount = _conquestItems.Count;

        int setCnt = 0;
        List<int> iconIdList = new List<int>();

        GameObject root = _nullConquestItem;
        GameObject conquestItemObj = null;
        GameObject conquestItemEnemyObj = null;

        ConquestParam homeInfo = new ConquestParam();
        if (conquestItemObj == null)
        {
            conquestItemObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/ConquestListItem", typeof(GameObject));
        }
        itemObj = NGUITools.AddChild(root, conquestItemObj);
        target = itemObj.GetComponent<ConquestListItem>();
        _conquestItems.Add(target);
        target.name = string.Format("{0:D2}_ConquestHomeCamp_{1:D7}", 0, 0);
        target.InitConquestItem(_mapTexManager, gameObject, homeInfo, true);

        Vector3 homePos = new Vector3(0.0f, 0.0f, 0.0f);
        if (DataManager.conquest.getCurrentCoquestEventData() != null)
        {
            homePos.x = DataManager.conquest.getCurrentCoquestEventData().own_base_position.x;
            homePos.y = DataManager.conquest.getCurrentCoquestEventData().own_base_position.y;
        }
        target.transform.localPosition = homePos;

        for (int i = 0; i < currentQuestNum; i++)
        {
            ConquestParam conquest = DataManager.conquest.conquestEventList[i];
            if (i >= oldCount)
            {
                if (conquestItemEnemyObj == null)
                {
                    conquestItemEnemyObj = (GameObject)Resources.Load("2D/Prefab/NetEvent/ConquestListItemEnemy", typeof(GameObject));
                }
                itemObj = NGUITools.AddChild(root, conquestItemEnemyObj);
                target = itemObj.GetComponent<ConquestListItem>();
                _conquestItems.Add(target);
            }
            else
            {
                target = _conquestItems[i];
            }

            target.name = string.Format("{0:D2}_ConquestListItem_{1:D7}", setCnt, conquest.base_id);
            target.InitConquestItem(_mapTexManager, gameObject, conquest, false);

            Vector3 enemyPos = new Vector3(0.0f, 0.0f, 0.0f);
            enemyPos.Set(conquest.x, conquest.y, 0.0f);
            target.transform.localPosition = enemyPos;

            if (DataManager.conquest.isRareEffect())
            {
                if (target._conquestInfo.rare)
                {
                    target.gameObject.SetActive(false);
                }
                else
                {
                    target.gameObject.SetActive(true);
                }
            }
            else
            {
                target.gameObject.SetActive(true);
            }
        }

        for (int i = oldCount - 1; i >= targetQuestNum; i--)
        {
            _conquestItems[i].DestroyItem();
            _conquestItems.RemoveAt(i);
        }

        _mapTexManager.CreateIconTextures(iconIdList, null);
    }

    public GameObject GetMainQuestItem()
    {
        foreach (var item in _questItems)
        {
            if (item.GetQuestType() == QuestType.Main)
            {
                return item.gameObject;
            }
        }

        return null;
    }

    public GameObject GetBarButton()
    {
        return _btnLottery.gameObject;
    }

    public Transform GetEffectTargetTrans()
    {
        return _dummyEffectTgt;
    }

	public bool IsQuestCleared()
	{
		bool cleared = false;
        foreach (var item in _questItems)
        {
			if (item.IsCleared())
			{
            	cleared = true;
			}
        }
        return cleared;
	}

    private void ResetListPosition()
    {
        _listPanel.DisableSpring();
        Vector3 trans = _listPanel.cachedTransform.localPosition;
        trans *= -1.0f;
        _listPanel.MoveRelative(trans);
    }

    private void ResetRaidList()
    {
        _selectedRaid = null;
        CreateRaidList();
    }

	//モンスター情報削除呼び出し
	private void RemoveRaidInfo()
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.removeRaidInfo((DP_RESULT res) =>
		{
			SequenceManager.ShowProgressIcon(false);
			if (res == DP_RESULT.OK)
			{
				//一覧再構築
				if (DataManager.raid != null && DataManager.raid.isRemovable())
				{
					string message = "未参加・時間切れの履歴を削除しました！\n\n";
					message += "履歴は一度に\n";
					message += "10件削除することができます。";

                    CreateCommonDialog();
                    _commonDialog.SetCommonDialog((bool param) =>
                    {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null)
                          return;
                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                        _commonDialog.Dismiss();
                        _commonDialog = null;

                        DismissList();
                        UpdateRaidList();
                    },
                            PanelCommonDialog.TitleType.None,
                            string.Empty,
                            message,
                            true, false);
                    _commonDialog.SetOKButtonTxt("OK");
				}
				else
				{
					DismissList();
					UpdateRaidList();
				}
			}
		});
	}

    private PanelRaidBossWindow CreateRaidWindow()
    {
        GameObject windowGameObj = NGUITools.AddChild(transform.parent.gameObject,
            (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_RaidBossWindow", typeof(GameObject)));
        windowGameObj.name = "Panel_RaidBossWindow";
        Vector3 pos = windowGameObj.transform.localPosition;
        pos.z = -13.0f;
        windowGameObj.transform.localPosition = pos;
        return windowGameObj.GetComponent<PanelRaidBossWindow>();
    }

    private bool CheckRaidResult()
    {
        if (_selectedRaid == null)
        {
            return false;
        }

        foreach (var item in _raidItems)
        {
            RaidInfo target = item._raidInfo;

            if (target.boss_id == _selectedRaid.boss_id)
            {
                if (target.smashed)
                {
                    RaidAchieveBonus(target);
                    return true;
                }
                if (target.own)
                {
                    if (_selectedRaid.attacker == null || _selectedRaid.attacker.Length == 0)
                    {
                        RaidRescueCall(target);
                        return true;
                    }
                }
                if (target.isAnger())
                {
                    CreateCoopRaidPlayEnd(target);
                }
            }
        }
        return false;
    }

    private void CreateRaidResult(RaidInfo info)
    {
        if (info != null)
        {
            PanelRaidBossWindow raidWindow = CreateRaidWindow();
            raidWindow.InitWindow(_mapTexManager, PanelRaidBossWindow.RaidBossWindowType.RewardGet, info, (PanelRaidBossWindow.SelectType sel) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                raidWindow.Dismiss(true);
                raidWindow = null;
                    //発見報酬情報がサーバー上から消えているので消去
                    DataManager.raid.removeRaidInfo(info.boss_id);

                // 激怒 CO-OPの場合
                if (info.isAnger() && DataManager.raid.hasCoopRaidReward())
                {
                    CreateCoopRaidResult(info);
                }
                else
                {
                    // 討伐した
                    ClearSelectedState();
                    lastMode = LastMode.FromMap;
                }
            });
        }
    }

    private void CreateCoopRaidResult(RaidInfo info)
    {
        if (info != null)
        {
            PanelCoopRaidResult _panelCoopRaidResult = null;
            SequenceManager.StartTransition(TransitionType.Fade, () =>
            {
				if(_panelCoopRaidResult == null)
				{
                    GameObject coopRaidResultObj = NGUITools.AddChild(transform.parent.gameObject,
                        (GameObject)Resources.Load("2D/Prefab/NetEvent/Raid/Panel_CoopRaidResult", typeof(GameObject)));
                    Vector3 pos = coopRaidResultObj.transform.localPosition;
                    pos.z = -11.0f;
                    coopRaidResultObj.transform.localPosition = pos;
				    _panelCoopRaidResult = coopRaidResultObj.GetComponent<PanelCoopRaidResult>();
				}
				if(_panelCoopRaidResult != null)
				{
					DataManager.raid.clientData.coopRaidInfo = info;
                    _panelCoopRaidResult.Initialize();
	                _panelCoopRaidResult.BringIn((bool ret) =>
	                {
                      DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                      if (this == null)
                        return;
	                    _panelCoopRaidResult.Dismiss();
	                    _panelCoopRaidResult = null;

	                    //後はRaid結果の処理。
	                    _state = LandmarkState.RaidResult;
						ClearSelectedState();
	                    lastMode = LastMode.FromMap;
	                });
				}
            });
        }
    }

    private void RaidAchieveBonus(RaidInfo info)
    {
        int inventoryNum = DataManager.user.player.card.Length;
        int inventoryNumMax = DataManager.user.player.cardMax;

#if UNITY_IOS
        if (inventoryNum >= inventoryNumMax && info != null && info.isAnger())
#else    // UNITY_ANDROID
        if (inventoryNum > inventoryNumMax && info != null && info.isAnger())
#endif // UNITY_IOS
        {
            _state = LandmarkState.CardNumOver;
        }
        else
        {
            _selectedRaid = info;

            SequenceManager.ShowProgressIcon(true);
            DataManager.accessor.setRaidRecord((DP_RESULT ret) =>
            {
                SequenceManager.ShowProgressIcon(false);
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                if (ret == DP_RESULT.OK)
                {
                    if (DataManager.raid.hasNewOwnedBoss())
                    {
                        SequenceManager.ShowProgressIcon(true);
                        DataManager.accessor.updateRaidInfo((DP_RESULT res) =>
                        {
                            SequenceManager.ShowProgressIcon(false);
                            CreateRaidResult(info);
                        });
                    }
                    else
                    {
                        CreateRaidResult(info);
                    }
                }
                else
                {
                    string errorMsg = "[D61900]ネットワークエラー[-]\nレイドの結果が正しく受け取れませんでした。\n(Err: " + (int)ret + ")";

                    SystemWindow.SetErrorWindow((bool res) =>
                    {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null)
                            return;

                        ClearSelectedState();
                        lastMode = LastMode.FromMap;
                    }, errorMsg, "OK", null);
                }
            }, info.boss_id);
        }
    }

    private void ShowRaidViewLog(RaidInfo info)
    {
        bool attacked = false;
        if (info.attacker != null)
        foreach (RaidAttacker attacker in info.attacker)
        {
            if (DataManager.session.uid == attacker.uid)
            {
                attacked = true;
                break;
            }
        }

        if (attacked)
        {
            PanelRaidBossWindow raidWindow = CreateRaidWindow();
            raidWindow.InitWindow(_mapTexManager, PanelRaidBossWindow.RaidBossWindowType.ViewLog, info, (PanelRaidBossWindow.SelectType sel) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                raidWindow.Dismiss(true);
                raidWindow = null;

                DataManager.raid.removeRaidInfo(info.boss_id);
                ClearSelectedState();
                lastMode = LastMode.FromMap;
            });
        }
        else
        {
            DataManager.raid.removeRaidInfo(info.boss_id);
            ClearSelectedState();
            lastMode = LastMode.FromMap;
        }
    }

    private void RaidViewLog(RaidInfo info)
    {
        DismissList();
        _selectedRaid = info;

        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.setRaidRecord((DP_RESULT ret) =>
        {
            SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            if (ret == DP_RESULT.OK)
            {
                if (info.isAnger() && DataManager.raid.hasCoopRaidReward())
                {
                    if (DataManager.raid.hasNewOwnedBoss())
                    {
                        SequenceManager.ShowProgressIcon(true);
                        DataManager.accessor.updateRaidInfo((DP_RESULT res) =>
                        {
							SequenceManager.ShowProgressIcon(false);
                            CreateRaidResult(info);
                        });
                    }
                    else
                    {
                        CreateRaidResult(info);
                    }
                }
                else
                {
                    if (DataManager.raid.hasNewOwnedBoss())
                    {
                        SequenceManager.ShowProgressIcon(true);
                        DataManager.accessor.updateRaidInfo((DP_RESULT res) =>
                        {
							SequenceManager.ShowProgressIcon(false);
                            ShowRaidViewLog(info);
                        });
                    }
                    else
                    {
                        ShowRaidViewLog(info);
                    }
                }
            }
            else
            {
                string errorMsg = "[D61900]ネットワークエラー[-]\nレイドの結果が正しく受け取れませんでした。\n(Err: " + (int)ret + ")";

                SystemWindow.SetErrorWindow((bool res) =>
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;

                    ClearSelectedState();
                    lastMode = LastMode.FromMap;
                }, errorMsg, "OK", null);
            }
        }, info.boss_id);
    }

    // フレンドリストを最終ログイン順にソートする
    private static int CompareLastTime(FriendInfo a, FriendInfo b)
    {
        if (a == null || b == null)
        {
            return 1;
        }

        int left = a.lasttime;
        int right = b.lasttime;
        return -1 * (left - right);
    }

    // フレンド救援予定リストを取得する
    private FriendInfo[] SamplingFriends(bool anger, bool init)
    {
        FriendInfo[] clone = (FriendInfo[])DataManager.user.friendList.Clone();
        if (clone != null)
        {
            if (init)
            {
                List<FriendInfo> sorted = new List<FriendInfo>(clone);
                if (sorted != null)
                {
                    sorted.Sort(CompareLastTime);
                    clone = sorted.ToArray();
                }
            }
            else
            {
                System.Random rng = new System.Random();
                rng.Shuffle(clone);
            }
            Queue<FriendInfo> queue = new Queue<FriendInfo>();
            for (int i = 0; i < clone.Length; i++)
            {
                if (DataManager.getServerTime() - clone[i].lasttime < DataManager.config.raid_relief_login_border)
                {
                    queue.Enqueue(clone[i]);
                }
            }
            FriendInfo[] listing = queue.ToArray();

            int maxCall = (anger) ? DataManager.config.raid_anger_rescue_max : DataManager.config.raid_rescue_max;
            if (listing.Length > maxCall)
            {
                Array.Resize(ref listing, maxCall);
                return listing;
            }
        }

        FriendInfo[] friends = (FriendInfo[])DataManager.user.friendList.Clone();
        if (friends != null)
        {
            if (init)
            {
                List<FriendInfo> sorted = new List<FriendInfo>(friends);
                if (sorted != null)
                {
                    sorted.Sort(CompareLastTime);
                    friends = sorted.ToArray();
                }
            }
            else
            {
                System.Random rng = new System.Random();
                rng.Shuffle(friends);
            }

            int maxCall = (anger) ? DataManager.config.raid_anger_rescue_max : DataManager.config.raid_rescue_max;
            if (friends.Length > maxCall)
            {
                Array.Resize(ref friends, maxCall);
            }
        }
        return friends;
    }

    private void RaidRescueCall(RaidInfo info)
    {
        if (DataManager.user.friendList == null || DataManager.user.friendList.Length == 0)
        {
            ClearSelectedState();
            lastMode = LastMode.FromMap;
            return;
        }

        PanelRaidBossWindow raidWindow = CreateRaidWindow();
        FriendInfo[] callMemberList = SamplingFriends(info.isAnger(), true);
        raidWindow.InitRescueCall(_mapTexManager, info, callMemberList, (PanelRaidBossWindow.SelectType sel) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            if (sel == PanelRaidBossWindow.SelectType.OK)
            {
                raidWindow.Dismiss(true);
                raidWindow = null;

                SequenceManager.ShowProgressIcon(true);
                List<int> friendUids = new List<int>(callMemberList.Length);
                foreach (FriendInfo friend in callMemberList)
                {
                    friendUids.Add(friend.uid);
                }
                DataManager.accessor.callRaidRescue((DP_RESULT ret) =>
                {
                    SequenceManager.ShowProgressIcon(false);
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    if (ret == DP_RESULT.OK)
                    {
                        CreateCommonDialog();
                        _commonDialog.SetCommonDialog((bool param) =>
                        {
                          DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                          if (this == null)
                            return;
                            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                            _commonDialog.Dismiss();
                            _commonDialog = null;

                            ClearSelectedState();
                            lastMode = LastMode.FromMap;
                        },
                            PanelCommonDialog.TitleType.None,
                            string.Empty,
                            "フレンドに救援依頼を出しました！",
                            true, false);
                        _commonDialog.SetOKButtonTxt("OK");
                    }
                    else
                    {
                        ClearSelectedState();
                        lastMode = LastMode.FromMap;
                    }
                }, info.boss_id, friendUids.ToArray());
            }
            else if (sel == PanelRaidBossWindow.SelectType.AnotherFriend)
            {
                callMemberList = SamplingFriends(info.isAnger(), false);
                raidWindow.UpdateRescueFriendList(callMemberList);
            }
            else if (info.isAnger())
            {
                // 激怒ならば放棄リクエスト
                SequenceManager.ShowProgressIcon(true);
                DataManager.accessor.callRaidGiveup((DP_RESULT ret) =>
                {
                    SequenceManager.ShowProgressIcon(false);
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    // RaidInfo を削除して DataManager.raid.raidEventList を更新して結果が出るようにする
                    SequenceManager.ShowProgressIcon(true);
                    DataManager.accessor.updateRaidInfo((DP_RESULT res) =>
                    {
                        SequenceManager.ShowProgressIcon(false);
                        raidWindow.Dismiss(true);
                        raidWindow = null;
                        // Result表示してClear（リトライする）
                        _state = LandmarkState.RaidResult;
                        ClearSelectedState();
                        lastMode = LastMode.FromMap;
                    });
                }, info.boss_id);
            }
            else
            {
					raidWindow.Dismiss(true);
					raidWindow = null;
					ClearSelectedState();
					lastMode = LastMode.FromMap;
            }
        });
    }

    private void CheckGiveup(RaidInfo info)
    {
        if (info != null && info.isAnger() && info.combo_num == 0)
        {
          ShowCoopRaidFirstWindow(info);
        }
        else
        {
          RaidSelectSoul(info);
        }
    }

    private void ShowCoopRaidFirstWindow(RaidInfo info)
    {
        DismissList();

        GameObject internalWindowObj = NGUITools.AddChild(transform.parent.gameObject,
            (GameObject)Resources.Load("2D/Prefab/NetEvent/Raid/Panel_CoopRaidFirstWindow", typeof(GameObject)));

        PanelCoopRaidFirstWindow raidWindow = internalWindowObj.GetComponent<PanelCoopRaidFirstWindow>();
        _selectedRaid = info;
        if (raidWindow != null)
        {
            raidWindow.Initialize(_mapTexManager, info);

            raidWindow.BringIn((PanelCoopRaidFirstWindow.SelectType sel) =>
                               {
                                 DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                 if (this == null)
                                   return;
                                   raidWindow.Dismiss(true);
                                   raidWindow = null;

                                   switch (sel)
                                   {
                                       case PanelCoopRaidFirstWindow.SelectType.Cancel:
                                           _selectedRaid = null;
                                           BringInList();
                                           lastMode = LastMode.FromMap;
                                           break;
                                       case PanelCoopRaidFirstWindow.SelectType.Normal:
                                       case PanelCoopRaidFirstWindow.SelectType.FullPower:
										{
                                           int used = (sel == PanelCoopRaidFirstWindow.SelectType.Normal) ? (0) : (1);
                                           DataManager.raid.execRaidBoss(info, used);
                                           if (DataManager.user.player.powerNow - used < 0)
                                           {
                                               _state = LandmarkState.CheckSoul;
                                           }
                                           else
                                           {
                                               ExecRaid();
                                           }
										}
                                           break;
                                       case PanelCoopRaidFirstWindow.SelectType.Retire:
                                       {
                                               SoundManager.GetSePlayer().PlaySE("SE_FIX");

                                               SequenceManager.ShowProgressIcon(true);
                                               DataManager.accessor.callRaidGiveup((DP_RESULT ret) =>
                                                   {
                                                       SequenceManager.ShowProgressIcon(false);
                                                     DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                                     if (this == null)
                                                       return;

                                                       // RaidInfo を削除して DataManager.raid.raidEventList を更新して結果が出るようにする
                                                       SequenceManager.ShowProgressIcon(true);
                                                       DataManager.accessor.updateRaidInfo((DP_RESULT res) =>
                                                           {
                                                               SequenceManager.ShowProgressIcon(false);

                                                               // Result表示してClear
                                                               _state = LandmarkState.RaidResult;
                                                               ClearSelectedState();
                                                               lastMode = LastMode.FromMap;
                                                           });
                                                   }, info.boss_id);
                                           }
                                           break;
                                       case PanelCoopRaidFirstWindow.SelectType.Max:
                                           {
                                               break;
                                           }
                                   }
                               });
        }
    }

    private void RaidSelectSoul(RaidInfo info)
    {
        DismissList();
        PanelRaidBossWindow raidWindow = CreateRaidWindow();
        _selectedRaid = info;

        raidWindow.InitWindow(_mapTexManager, PanelRaidBossWindow.RaidBossWindowType.SelectSoulNum, info, (PanelRaidBossWindow.SelectType sel) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            raidWindow.Dismiss(true);
            raidWindow = null;
            if (sel == PanelRaidBossWindow.SelectType.Close)
            {
                _selectedRaid = null;
                BringInList();
                lastMode = LastMode.FromMap;
            }
            else
            {
				int used = 1;
                if (info.isAnger())
                {
                    // 激怒(フルパワー使用したら0固定 -> 強制変更対応)
                    if (sel == PanelRaidBossWindow.SelectType.Soul_3)
                    {
                        used = 1;
                    }
                    else
                    {
                        used = 0;
                    }
                }
                else
                {
                    // 非激怒
                    if (sel == PanelRaidBossWindow.SelectType.Soul_3)
                    {
						used = 3;
                    }
                }

				DataManager.raid.execRaidBoss(info, used);
                if (DataManager.user.player.powerNow - used < 0)
                {
                    _state = LandmarkState.CheckSoul;
                }
                else
                {
                    ExecRaid();
                }
            }
        });
    }

    private void CreateCoopRaidPlayEnd(RaidInfo info)
    {
        _selectedRaid = info;

        PanelCoopRaidPlayEnd _panelCoopRaidPlayEnd = null;
        if (_panelCoopRaidPlayEnd == null)
        {
            GameObject playEndObj = NGUITools.AddChild(transform.parent.gameObject,
                (GameObject)Resources.Load("2D/Prefab/NetEvent/Raid/Panel_CoopRaidPlayEnd", typeof(GameObject)));
            Vector3 pos = playEndObj.transform.localPosition;
            pos.z = -11.0f;
            playEndObj.transform.localPosition = pos;
            _panelCoopRaidPlayEnd = playEndObj.GetComponent<PanelCoopRaidPlayEnd>();
        }
        if (_panelCoopRaidPlayEnd != null)
        {
            _panelCoopRaidPlayEnd.Initialize(_mapTexManager, info);
            _panelCoopRaidPlayEnd.BringIn((bool ret) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                _panelCoopRaidPlayEnd.Dismiss();
                _panelCoopRaidPlayEnd = null;
            });
        }
    }

    private void ConquestSelect(ConquestParam info)
    {
        DismissList();

        PanelConquestWindow conqWindow = CreateConquestWindow();

        _selectConquest = info;
        DataManager.conquest.execConquestTarget(_selectConquest, 0);

        // 日中操作中は討伐戦バトルステータス以外消す
        for (int i = 0; i < _conquestItems.Count; i++)
        {
            _conquestItems[i].setBattleEffect(false);
        }

        conqWindow.InitWindow(gameObject, _mapTexManager, _selectConquest.status, false, info, (PanelConquestWindow.ConquestWindowSelectType sel) =>
        {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
            conqWindow.Dismiss(true);
            conqWindow = null;

            // 操作終了で戻す
            for (int i = 0; i < _conquestItems.Count; i++)
            {
                _conquestItems[i].setBattleEffect(true);
            }

            if (sel == PanelConquestWindow.ConquestWindowSelectType.Close)
            {
                _selectConquest = null;
                BringInList();
                lastMode = LastMode.FromMap;
            }
            else if (sel == PanelConquestWindow.ConquestWindowSelectType.UseItem)
            {
                _selectConquest = null;
                BringInList();
                lastMode = LastMode.FromMap;

                SelectDawnItem();
            }
            else
            {
                bool attack = false;

                if (sel == PanelConquestWindow.ConquestWindowSelectType.ExecAttack)
                {
                    attack = true;
                }

                if (sel == PanelConquestWindow.ConquestWindowSelectType.FullAttack)
                {
                    attack = true;
                    DataManager.conquest.execConquestTarget(_selectConquest, 1);
                }

                if (sel == PanelConquestWindow.ConquestWindowSelectType.Wait)
                {
                    CreateCommonDialog();
                    string message = "今回の行動ターンでは戦闘をせず\n";
                    message += "次の行動ターンで全力攻撃ができます。\n";
                    message += "力をためますか？";

                    _commonDialog.SetCommonDialog((bool result) =>
                    {
                      DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                      if (this == null)
                        return;
                        _commonDialog.Dismiss();
                        _commonDialog = null;

                        if (result)
                        {
                            SoundManager.GetSePlayer().PlaySE("SE_FIX");

                            // 経過ターン数を送る
                            DataManager.accessor.execConquestPrepare((DP_RESULT res) =>
                            {
                                if (res == DP_RESULT.OK)
                                {
                                    for (int i = 0; i < _conquestItems.Count; ++i)
                                    {
                                        _conquestItems[i].setButtonEnable(false);
                                    }

                                    if (DataManager.conquest.isDusk())
                                    {
                                    }
                                }
                                else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                                {
                                    string finishMessage = "現在の討伐戦は終了しました。\nホームに戻ります。";
                                    SequenceManager.SetErrorWindow((bool callback) =>
                                    {
                                      DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                      if (this == null)
                                        return;
                                        _state = LandmarkState.Max;
                                        SeqMap._currentAreaID = -1;
                                        SeqMap._currentTownID = -1;
                                        SeqMap._currentMapType = SeqMap.MapType.World;
                                        SequenceManager.ChangeSequence("Map");

                                        lastMode = LastMode.FromMap;
                                    },
                                        finishMessage);
                                }
                                else
                                {
                                    _selectConquest = null;
                                    BringInList();
                                    lastMode = LastMode.FromMap;
                                }
                                SequenceManager.ShowProgressIcon(false);
                            });
                            SequenceManager.ShowProgressIcon(true);
                        }
                        else
                        {
                            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                            _selectConquest = null;
                            BringInList();
                            lastMode = LastMode.FromMap;
                        }
                    },
                                 PanelCommonDialog.TitleType.CommonBase,
                                 "力をためる",
                                 message,
                                 true,
                                 true);
                    _commonDialog.SetOKButtonTxt("はい");
                    _commonDialog.SetCancelButtonTxt("いいえ");
                }
                else if (sel == PanelConquestWindow.ConquestWindowSelectType.Escape)
                {
                    CreateCommonDialog();
                    string message = "拠点に出撃中の部隊を撤退させ\n";
                    message += "次の行動ターンで別部隊を出撃できるようにします。\n";
                    message += "部隊を撤退させますか？";

                    _commonDialog.SetCommonDialog((bool result) =>
                    {
                      DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                      if (this == null)
                        return;
                        _commonDialog.Dismiss();
                        _commonDialog = null;

                        if (result)
                        {
                            SoundManager.GetSePlayer().PlaySE("SE_FIX");
                            // 経過ターン数を送る
                            DataManager.accessor.execConquestWithdraw((DP_RESULT res) =>
                            {
                                if (res == DP_RESULT.OK)
                                {
                                    for (int i = 0; i < _conquestItems.Count; ++i)
                                    {
                                        _conquestItems[i].setButtonEnable(false);
                                    }

                                    if (DataManager.conquest.isDusk())
                                    {
                                    }
                                }
                                else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                                {
                                    string finishMessage = "現在の討伐戦は終了しました。\nホームに戻ります。";
                                    SequenceManager.SetErrorWindow((bool callback) =>
                                    {
                                      DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                      if (this == null)
                                        return;
                                        _state = LandmarkState.Max;
                                        SeqMap._currentAreaID = -1;
                                        SeqMap._currentTownID = -1;
                                        SeqMap._currentMapType = SeqMap.MapType.World;
                                        SequenceManager.ChangeSequence("Map");

                                        lastMode = LastMode.FromMap;
                                    },
                                        finishMessage);
                                }
                                else
                                {
                                    _selectConquest = null;
                                    BringInList();
                                    lastMode = LastMode.FromMap;
                                }
                                SequenceManager.ShowProgressIcon(false);
                            });
                            SequenceManager.ShowProgressIcon(true);
                        }
                        else
                        {
                            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                            _selectConquest = null;
                            BringInList();
                            lastMode = LastMode.FromMap;
                        }
                    },
                                     PanelCommonDialog.TitleType.CommonBase,
                                     "部隊撤退",
                                     message,
                                     true,
                                     true);
                    _commonDialog.SetOKButtonTxt("はい");
                    _commonDialog.SetCancelButtonTxt("いいえ");
                }
                else if (sel == PanelConquestWindow.ConquestWindowSelectType.Max)
                {
                    if (DataManager.conquest.isDusk())
                    {
                    }
                }
                if (attack)
                {
                    if (sel == PanelConquestWindow.ConquestWindowSelectType.FullAttack)
                    {
                        DataManager.conquest.useBraveNum = 1;
                        if (DataManager.conquest.braveNow < 1)
                        {
                            SelectDawnItem();
                        }
                        else
                        {
                            ExecConquest();
                        }
                    }
                    else
                    {
                        DataManager.conquest.useBraveNum = 0;
                        ExecConquest();
                    }
                }
            }
        });
    }

    public void ConquestSelect(PanelConquestWindow.ConquestWindowSelectType sel)
    {
        if (_conquestDialog == null)
        {
            return;
        }

        _conquestDialog.Dismiss();
        _conquestDialog = null;
        _selectConquest = DataManager.conquest.execCurrent;

        if (sel == PanelConquestWindow.ConquestWindowSelectType.Close)
        {
            _selectConquest = null;
            BringInList();
            lastMode = LastMode.FromMap;
        }
        else if (sel == PanelConquestWindow.ConquestWindowSelectType.UseItem)
        {
            _selectConquest = null;
            BringInList();
            lastMode = LastMode.FromMap;

            SelectDawnItem();
        }
        else
        {
            bool attack = false;

            if (sel == PanelConquestWindow.ConquestWindowSelectType.ExecAttack)
            {
                attack = true;
            }

            if (sel == PanelConquestWindow.ConquestWindowSelectType.FullAttack)
            {
                attack = true;
            }

            if (sel == PanelConquestWindow.ConquestWindowSelectType.Wait)
            {
                CreateCommonDialog();
                string message = "今回の行動ターンでは戦闘をせず\n";
                message += "次の行動ターンで全力攻撃ができます。\n";
                message += "力をためますか？";

                _commonDialog.SetCommonDialog((bool result) =>
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    _commonDialog.Dismiss();
                    _commonDialog = null;

                    if (result)
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_FIX");

                        // 経過ターン数を送る
                        DataManager.accessor.execConquestPrepare((DP_RESULT res) =>
                        {
                            if (res == DP_RESULT.OK)
                            {
                                for (int i = 0; i < _conquestItems.Count; ++i)
                                {
                                    _conquestItems[i].setButtonEnable(false);
                                }

                                if (DataManager.conquest.isDusk())
                                {
                                }
                            }
                            else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                            {
                                string finishMessage = "現在の討伐戦は終了しました。\nホームに戻ります。";
                                SequenceManager.SetErrorWindow((bool callback) =>
                                {
                                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                    if (this == null)
                                        return;
                                    _state = LandmarkState.Max;
                                    SeqMap._currentAreaID = -1;
                                    SeqMap._currentTownID = -1;
                                    SeqMap._currentMapType = SeqMap.MapType.World;
                                    SequenceManager.ChangeSequence("Map");

                                    lastMode = LastMode.FromMap;
                                },
                                    finishMessage);
                            }
                            else
                            {
                                _selectConquest = null;
                                BringInList();
                                lastMode = LastMode.FromMap;
                            }
                            SequenceManager.ShowProgressIcon(false);
                        });
                        SequenceManager.ShowProgressIcon(true);
                    }
                    else
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                        _selectConquest = null;
                        BringInList();
                        lastMode = LastMode.FromMap;
                    }
                },
                             PanelCommonDialog.TitleType.CommonBase,
                             "力をためる",
                             message,
                             true,
                             true);
                _commonDialog.SetOKButtonTxt("はい");
                _commonDialog.SetCancelButtonTxt("いいえ");
            }
            else if (sel == PanelConquestWindow.ConquestWindowSelectType.Escape)
            {
                CreateCommonDialog();
                string message = "拠点に出撃中の部隊を撤退させ\n";
                message += "次の行動ターンで別部隊を出撃できるようにします。\n";
                message += "部隊を撤退させますか？";

                _commonDialog.SetCommonDialog((bool result) =>
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    _commonDialog.Dismiss();
                    _commonDialog = null;

                    if (result)
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_FIX");

                        // 経過ターン数を送る
                        DataManager.accessor.execConquestWithdraw((DP_RESULT res) =>
                        {
                            if (res == DP_RESULT.OK)
                            {
                                for (int i = 0; i < _conquestItems.Count; ++i)
                                {
                                    _conquestItems[i].setButtonEnable(false);
                                }

                                if (DataManager.conquest.isDusk())
                                {
                                }
                            }
                            else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                            {
                                string finishMessage = "現在の討伐戦は終了しました。\nホームに戻ります。";
                                SequenceManager.SetErrorWindow((bool callback) =>
                                {
                                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                    if (this == null)
                                        return;
                                    _state = LandmarkState.Max;
                                    SeqMap._currentAreaID = -1;
                                    SeqMap._currentTownID = -1;
                                    SeqMap._currentMapType = SeqMap.MapType.World;
                                    SequenceManager.ChangeSequence("Map");

                                    lastMode = LastMode.FromMap;
                                },
                                    finishMessage);
                            }
                            else
                            {
                                _selectConquest = null;
                                BringInList();
                                lastMode = LastMode.FromMap;
                            }
                            SequenceManager.ShowProgressIcon(false);
                        });
                        SequenceManager.ShowProgressIcon(true);
                    }
                    else
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                        _selectConquest = null;
                        BringInList();
                        lastMode = LastMode.FromMap;
                    }
                },
                                 PanelCommonDialog.TitleType.CommonBase,
                                 "部隊撤退",
                                 message,
                                 true,
                                 true);
                _commonDialog.SetOKButtonTxt("はい");
                _commonDialog.SetCancelButtonTxt("いいえ");
            }
            else if (sel == PanelConquestWindow.ConquestWindowSelectType.Max)
            {
                if (DataManager.conquest.isDusk())
                {
                }
            }

            if (attack)
            {
                if (sel == PanelConquestWindow.ConquestWindowSelectType.FullAttack)
                {
                    DataManager.conquest.useBraveNum = 1;
                    if (DataManager.conquest.braveNow < 1)
                    {
                        SelectDawnItem();
                    }
                    else
                    {
                        ExecConquest();
                    }
                }
                else
                {
                    DataManager.conquest.useBraveNum = 0;
                    ExecConquest();
                }
            }
        }
    }

    private void CreateConquestWindowList(ConquestParam selectedInfo)
    {
        if (_conquestDialog != null)
        {
            return;
        }

        GameObject windowGameObj = NGUITools.AddChild(transform.parent.gameObject,
            (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_ConquestList", typeof(GameObject)));

        _conquestDialog = windowGameObj.GetComponent<PanelConquestList>();

        ConquestParam[] sortList = new ConquestParam[_conquestItems.Count - 1];

        bool isPoped = false;
        int currentIndex = 0;
        for (int i = 0; i < _conquestItems.Count; i++)
        {
            if (_conquestItems[i].isHome())
            {
                continue;
            }

            if (selectedInfo.base_id == _conquestItems[i]._conquestInfo.base_id || isPoped)
            {
                sortList[currentIndex] = _conquestItems[i]._conquestInfo;
                currentIndex++;
                isPoped = true;
            }
        }

        for (int i = 0; i < _conquestItems.Count; i++)
        {
            if (!_conquestItems[i].isHome() && selectedInfo.base_id != _conquestItems[i]._conquestInfo.base_id)
            {
                sortList[currentIndex] = _conquestItems[i]._conquestInfo;
                currentIndex++;
            }
            else if (selectedInfo.base_id == _conquestItems[i]._conquestInfo.base_id)
            {
                break;
            }
        }

        _conquestDialog.Initialize(_mapTexManager, gameObject, sortList);
        _conquestDialog.BringIn();
    }

    public void CreateConquestStageSelect(PanelConquestStageSelect.eWindowType type, int currentStage)
    {
        if (_conquestStageSelect != null)
        {
            return;
        }

        int viewMinStageNum = PlayerPrefs.GetInt("ConquestStageNum");
        if (viewMinStageNum == 0 || viewMinStageNum > DataManager.conquest.data.reached_expedition_cnt + 1)
        {
            viewMinStageNum = currentStage;
        }

        GameObject windowGameObj = NGUITools.AddChild(transform.parent.gameObject,
            (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_ConquestStageSelect", typeof(GameObject)));

        _conquestStageSelect = windowGameObj.GetComponent<PanelConquestStageSelect>();
        // 支給
        string titleIconName = "SelectConquestStage";

        List<ItemDetail> rewardItem = new List<ItemDetail>();

        // ボックス
        ItemDetail rewardConquestPoint = new ItemDetail();
        rewardConquestPoint.id = DataManager.conquest.getRewardPointId();
        rewardConquestPoint.treasure = (TreasureType)(int)DataManager.conquest.getTreasureTyupe();
        rewardConquestPoint.val = DataManager.conquest.getRewardPoint();
        rewardConquestPoint.type = TreasureKind.item;
        rewardItem.Add(rewardConquestPoint);

        // 開いた、開けられたプレゼント
        ItemDetail rewardForClearItem = new ItemDetail();
        rewardForClearItem.id = DataManager.conquest.getRewardItemId();
        rewardForClearItem.treasure = DataManager.conquest.getRewardBoxType();
        rewardForClearItem.val = DataManager.conquest.getRewardItemNum();
        rewardForClearItem.type = DataManager.conquest.getRewardItemType();
        rewardItem.Add(rewardForClearItem);

        _conquestStageSelect.InitWindow(gameObject, _mapTexManager, type, titleIconName, rewardItem, viewMinStageNum);
    }

    public bool isConquestResultEnd()
    {
        bool result = true;
        if (_conquestStageSelect != null)
        {
            result = _conquestStageSelect.IsDone();
        }

        return result;
    }

    private void CreateConquestTurnEnd()
    {
        if (_conquestTurnEnd != null)
        {
            return;
        }

        GameObject windowGameObj = NGUITools.AddChild(transform.parent.gameObject,
            (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_ConquestTurnEnd", typeof(GameObject)));

        _conquestTurnEnd = windowGameObj.GetComponent<PanelConquestTurnEnd>();
        _conquestTurnEnd.InitWindow(gameObject, _mapTexManager);
    }

	public void ConquestBattleFinish(ConquestParam info)
	{
		ConquestListItem targetItem = null;

        for (int i = 0; i < _conquestItems.Count; i++) 
        {
			if( _conquestItems[i].getBaseID() == info.base_id )
			{
				targetItem = _conquestItems[i];
				break;
			}
        }

		if ( targetItem != null )
		{
      if (info.status == (int)User_conquestMap.ConquestStatus.WIN_BATTLE)
			{
        if ( targetItem.isEndSmashedEffect() == false || 
            targetItem.isSmashedEffect() == false)
			  {
					// 一瞬押せるときあるので消しておく
					for (int i = 0; i < _conquestItems.Count; i++) 
					{
						_conquestItems[i].setButtonEnable(false);
					}	

	        _conquestTouchBlock.enabled = true;
	        targetItem.setSmashedEffect(true);
	        return;
        }
			}
		}

    if (_conquestNight.enabled)
    {
        for (int i = 0; i < _conquestItems.Count; i++)
        {
            _conquestItems[i].setButtonEnable(false);
        }
        _conquestTouchBlock.enabled = true;
    }
    else
    {
      for (int i = 0; i < _conquestItems.Count; i++)
      {
          _conquestItems[i].setButtonEnable(true);
      }
      _conquestTouchBlock.enabled = false;

      DataManager.conquest.setPreBattleBaseId(-1);
      DismissList();

      _selectConquest = info;

      if (!DataManager.conquest.isAllNotEnd() || DataManager.conquest.isDusk())
      {
          // 日中操作中は討伐戦バトルステータス以外消す
          for (int i = 0; i < _conquestItems.Count; i++)
          {
              _conquestItems[i].setBattleEffect(false);
          }

          _isShowConquestClearWindow = true;
          PanelConquestWindow conqWindow = CreateConquestWindow();
          conqWindow.InitWindow(gameObject, _mapTexManager, _selectConquest.status, true, info, (PanelConquestWindow.ConquestWindowSelectType sel) =>
          {
              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
              if (this == null)
                return;
              conqWindow.Dismiss(true);
              conqWindow = null;
              _isShowConquestClearWindow = false;

              // 操作終了で戻す
              for (int i = 0; i < _conquestItems.Count; i++)
              {
                  _conquestItems[i].setBattleEffect(true);
              }

              if (sel == PanelConquestWindow.ConquestWindowSelectType.Close)
              {
                  _selectConquest = null;
                  lastMode = LastMode.FromMap;

                  if (DataManager.conquest.isTurnEnd())
                  {
                      // ターンエンドウインドウ生成
                      CreateConquestTurnEnd();
                  }
              }
              else
              {
                  bool attack = false;

                  if (sel == PanelConquestWindow.ConquestWindowSelectType.ExecAttack)
                  {
                      attack = true;
                  }

                  if (sel == PanelConquestWindow.ConquestWindowSelectType.Max && DataManager.conquest.isTurnEnd())
                  {
                      CreateConquestTurnEnd();
                  }

                  if (attack)
                  {
                      ExecConquest();
                  }
              }
          });
		  }
		}
	}

    private PanelConquestWindow CreateConquestWindow()
    {
        GameObject windowGameObj = NGUITools.AddChild(transform.parent.gameObject,
            (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_ConquestWindow2", typeof(GameObject)));
        windowGameObj.name = "Panel_ConquestWindow";
        Vector3 pos = windowGameObj.transform.localPosition;
        pos.z = -10.0f;
        windowGameObj.transform.localPosition = pos;
        return windowGameObj.GetComponent<PanelConquestWindow>();
    }

    private PanelConquestHome CreateConquestHome()
    {
        GameObject windowGameObj = NGUITools.AddChild(transform.parent.gameObject,
            (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_ConquestHome2", typeof(GameObject)));
        windowGameObj.name = "Panel_ConquestHome";
        Vector3 pos = windowGameObj.transform.localPosition;
        pos.z = -10.0f;
        windowGameObj.transform.localPosition = pos;
        return windowGameObj.GetComponent<PanelConquestHome>();
    }

    private void Lottery()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        SoundManager.GetBgmPlayer().FadeOut(0.5f);
        SeqLottery.SetAreaPlaceMode(_areaID, _townID);
        SequenceManager.ChangeSequence("Lottery");
    }

    private void Casino(CasinoGame type)
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
		if((type == CasinoGame.CasinoRace && !DataManager.casino._CasinoRaceData.IsOpen()) 
		|| (type == CasinoGame.HighAndLow && !DataManager.casino._CasinoHighAndLowData.IsOpen()))
        {
            string message = "このゲームは準備中です。";
            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool result) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                _commonDialog.Dismiss();
                _commonDialog = null;
                _casinoMenuWindow.SetButtonEnable(true);
                _casinoMenuWindow.SetPanelEnable(true);
            },
                PanelCommonDialog.TitleType.None,
                string.Empty,
                message,
                true, false);
            _commonDialog.SetOKButtonTxt("OK");
        }
        else
        {
            if (DataManager.user.player.GetItemNum(ItemCode.COIN_04) >= DataManager.config.casino_coin_limit)
            {
                //上限枚数を超えております場合
                string message = "所持しているカジノコインが上限枚数を\n";
                message += "超えているため、ゲームに挑戦できません。\n\n";
                message += "アルカナやアイテムなどの景品と交換して\n";
                message += "所持枚数を減らしましょう！\n\n";
                message += "現在の所持枚数：" + NGUIFontColorTag.red + DataManager.user.player.GetItemNum(ItemCode.COIN_04).ToString() + "枚[-]\n";

                CreateCommonDialog();
                _commonDialog.SetCommonDialog((bool result) =>
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                    _commonDialog.Dismiss();
                    _commonDialog = null;
                    _casinoMenuWindow.SetButtonEnable(true);
                    _casinoMenuWindow.SetPanelEnable(true);
                },
                PanelCommonDialog.TitleType.None,
                string.Empty,
                message,
                true, false);
                _commonDialog.SetOKButtonTxt("OK");
            }
            else
            {
                switch (type)
                {
                    case CasinoGame.HighAndLow:
                        if (DataManager.casino._CasinoHighAndLowData.IsOpen())
                        {
                            List<int> playableCasinoList = new List<int>();
                            for (int i = 0; i < DataManager.casino._CasinoHighAndLowData.high_and_low.Length; i++)
                            {
                                if (DataManager.casino._CasinoHighAndLowData.high_and_low[i].isPlayable())
                                {
                                    playableCasinoList.Add(i);
                                }
                            }
                            int selectIndex = UnityEngine.Random.Range(0, playableCasinoList.Count);
                            SelectCasino(DataManager.casino._CasinoHighAndLowData.high_and_low[playableCasinoList[selectIndex]]);
                        }
                        break;
                    case CasinoGame.CasinoRace:
                        if (DataManager.casino._CasinoRaceData.IsOpen())
                        {
                            _casinoMenuWindow.Dismiss();
                            CreateCasinoList(null, null, DataManager.casino._CasinoRaceData);
                            BringInList();
                            ResetListPosition();

                            _btnBack.gameObject.SetActive(true);

                            int firstTipsDone = PlayerPrefs.GetInt("CasinoRaceFirstIn");
                            if (firstTipsDone == 0 && _commonDialog == null)
                            {
                                string title = "レースを選択しましょう";
                                string message = "レースの種類ごとに、\n使用するカジノコインの枚数が違います。\n";
                                message += "枚数を多く使用するレースほど\n";
                                message += "獲得できるカジノコインが多くなります。";
                                CreateCommonDialog();
                                _commonDialog.SetCommonDialog((bool result) =>
                                {
                                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                    if (this == null)
                                        return;
                                    SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                    _commonDialog.Dismiss();
                                    _commonDialog = null;
                                    PlayerPrefs.SetInt("CasinoRaceFirstIn", (int)1);
                                },
                                    PanelCommonDialog.TitleType.CommonBase,
                                    title,
                                    message,
                                    true, false);
                                _commonDialog.SetOKButtonTxt("OK");
                            }
                        }
                        break;
                }
            }
        }
    }

    private void SelectQuest(QuestDigest questDigest)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        GameObject QuestURL = GameObject.Find("Panel_Web");
        GameObject MissionURL = GameObject.Find("Panel_MissionInfo");
        GameObject ExpUpURL = GameObject.Find("Panel_ExpUpWindow");

        if (QuestURL != null || MissionURL != null || ExpUpURL != null)
        {
            return;
        }

        if (SeqMap._isNotify)
        {
            return;
        }

        PanelMissionBase._selectedQuestMission = -1;
        PanelHelperSelect._isConquest = false;

        // 戦の年代記イベントが終了した場合はダイアログを出してホーム画面へ
        if (SeqMap.isCoverEventArea && !DataManager.gameinfo.cover.isPlayable)
        {
            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool result) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                _commonDialog.Dismiss();
                _commonDialog = null;
                _state = LandmarkState.Max;
                SeqMap._currentAreaID    = -1;
                SeqMap._currentTownID    = -1;
                SeqMap._currentMapType   = SeqMap.MapType.World;
                SequenceManager.ChangeSequence("Map");
            },
                PanelCommonDialog.TitleType.None,
                string.Empty,
                "戦の年代記イベントは終了しました。\nホームに戻ります。",
                true, false);
            _commonDialog.SetOKButtonTxt("OK");

            return;
        }

        _selectedQuest = questDigest;
        _selectedRaid = null;
        _selectConquest = null;

        int inventoryNum = DataManager.user.player.card.Length;
        int inventoryNumMax = DataManager.user.player.cardMax;

#if UNITY_IOS
        if (inventoryNum >= inventoryNumMax)
#else    // UNITY_ANDROID
        if (inventoryNum > inventoryNumMax)
#endif //UNITY_IOS
        {
            _state = LandmarkState.CardNumOver;
        }
        else if (SeqMap.isCoverEventArea && 
          DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum)
        {
            checkPresentBoxRecommend(SelectQuestType.Cover, questDigest, null, null);
        }
        else if (_selectedQuest.type == QuestType.Campaign && checkLastChainStory(_selectedQuest) && DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum) //チェイン && チェインストーリーの最終話 && プレゼント枠が一杯
        {
            checkPresentBoxRecommend(SelectQuestType.Normal, questDigest, null, null);
        }
        else
        {
            _state = LandmarkState.CheckAP;
        }
    }

    private void SelectRaid(RaidInfo info)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        //イベント期間外は処理をしない
        if (!DataManager.gameinfo.raid.isOpen)
        {
            ShowRaidEventNotOpen();
            return;
        }

        int bossID = info.boss_id;
        RaidInfo currentRaidInfo = info;
        //時間切れチェック
        if (currentRaidInfo.validtime < DataManager.getServerTime())
        {
            if (!currentRaidInfo.isAnger() || !currentRaidInfo.smashed)
            {
                _state = LandmarkState.CheckRaidInfo;
                SequenceManager.ShowProgressIcon(true);
                DataManager.accessor.updateRaidInfo((DP_RESULT res) =>
                {
                    SequenceManager.ShowProgressIcon(false);
                    _state = LandmarkState.Update;
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED)
                    {
                        //レイドイベントのレイド情報一覧からIDが一致する情報を探す
                        if (DataManager.raid.raidEventList != null)
                        {
                            for (int i = 0; i < DataManager.raid.raidEventList.Length; i++)
                            {
                                if (DataManager.raid.raidEventList[i].boss_id == bossID)
                                {
                                    currentRaidInfo = DataManager.raid.raidEventList[i];
                                    break;
                                }
                            }
                        }
                        //ログを表示
                        RaidViewLog(currentRaidInfo);
                        _state = LandmarkState.RaidResult;
                    }
                });
                return;
            }
        }

        //updateRaidInfo飛ばしで結果データが残っている場合は
        //未送信の結果情報を送りリザルト表示
        if (currentRaidInfo.smashed)
        {
            //討伐したか
            bool isAttacked = false;
            if (currentRaidInfo.attacker != null)
            foreach (RaidAttacker attcker in currentRaidInfo.attacker)
            {
                if (DataManager.session.uid == attcker.uid)
                {
                    isAttacked = true;
                    break;
                }
            }
            _state = LandmarkState.RaidResult;
            if (isAttacked)
            {
                RaidAchieveBonus(currentRaidInfo);
            }
            else
            {
                RaidViewLog(currentRaidInfo);
            }
        }
        else
        {

            int inventoryNum = DataManager.user.player.card.Length;
            int inventoryNumMax = DataManager.user.player.cardMax;

#if UNITY_IOS
            if (inventoryNum >= inventoryNumMax)
#else    // UNITY_ANDROID
            if (inventoryNum > inventoryNumMax)
#endif //UNITY_IOS
            {
                _state = LandmarkState.CardNumOver;
            }
            else if (DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum)
            {
                checkPresentBoxRecommend(SelectQuestType.Raid, null, currentRaidInfo, null);
            }
            else
            {
                _selectedRaid = currentRaidInfo;
                _selectedQuest = null;
                _selectConquest = null;

                _state = LandmarkState.SelectRaidSoul;
                PanelHelperSelect._isConquest = false;
                CheckGiveup(currentRaidInfo);
            }
        }
    }

    private void SelectCasino(QuestDigest questDigest)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        PanelMissionBase._selectedQuestMission = -1;

        if (!questDigest.isTimeExecutable)
        {
            ShowCasinoEventNotOpen();
            return;
        }

        int inventoryNum = DataManager.user.player.card.Length;
        int inventoryNumMax = DataManager.user.player.cardMax;

#if UNITY_IOS
        if (inventoryNum >= inventoryNumMax)
#else   // UNITY_ANDROID
        if (inventoryNum > inventoryNumMax)
#endif  // UNITY_IOS
        {
            _state = LandmarkState.CardNumOver;
        }
        else
        {
            _selectedRaid = null;
            _selectedQuest = questDigest;
            _selectConquest = null;

            int result_bit = (int)ItemCode.COIN_04;

            if (DataManager.user.player.GetItemNum((ItemCode)result_bit) < _selectedQuest.casino_coin)
            {
                ShowNotEnoughCasinoCoin();
                return;
            }

            if (DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum)
            {
                checkPresentBoxRecommend(SelectQuestType.Casino, questDigest, null, null);
            }
            else
            {
                PanelHelperSelect._isConquest = false;
                ExecCasino();
            }
        }
    }

    private void SelectTimeAttack(QuestDigest questDigest)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        PanelMissionBase._selectedQuestMission = -1;

        if (!questDigest.isTimeExecutable)
        {
            ShowTimeAttackEventNotOpen();
            return;
        }

        _selectedRaid = null;
        _selectedQuest = questDigest;
        _selectConquest = null;

        int inventoryNum = DataManager.user.player.card.Length;
        int inventoryNumMax = DataManager.user.player.cardMax;
        if (inventoryNum > inventoryNumMax)
        {
            _state = LandmarkState.CardNumOver;
        }
        else if (DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum)
        {
            checkPresentBoxRecommend(SelectQuestType.TimeAttack, questDigest, null, null);
        }
        else
        {
            _state = LandmarkState.CheckAP;
        }
    }

    private void SelectCasino(CasinoHighAndLowData data)
    {
        if(data == null)
        {
            return;
        }

        if (_state != LandmarkState.Update)
        {
            return;
        }

        if (!DataManager.casino._CasinoHighAndLowData.IsOpen())
        {
            ShowCasinoEventNotOpen();
            _casinoMenuWindow.SetButtonEnable(true);
            _casinoMenuWindow.SetPanelEnable(true);
            return;
        }        

        int result_bit = (int)ItemCode.COIN_04;

        string buttonYes = "挑戦";
        string buttonNo = "やめる";
        string message = "カジノコイン" + NGUIFontColorTag.red + data.entry_fee + "枚[-]で１回挑戦できます！\n\n";
        message += "配当カジノコイン：" + NGUIFontColorTag.red + data.rate[0] + "～" + data.rate[data.rate.Length - 1] +  "枚[-]\n\n";
		message += "所持カジノコイン数：" + DataManager.user.player.GetItemNum((ItemCode)result_bit) + "枚";
        if(data.entry_fee > DataManager.user.player.GetItemNum(ItemCode.COIN_04))
        {
            message += "\n" + NGUIFontColorTag.red + "※ 必要なカジノコインが足りません。[-]";
            buttonYes = "OK";
            buttonNo = string.Empty;
        }
        CreateCommonDialog();
        _commonDialog.SetCommonDialog((bool result) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                _commonDialog.Dismiss();
                _commonDialog = null;
                if (result)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_FIX");
                    if(buttonNo.Length > 0)
                    {
                        DataManager.accessor.entryCasinoHighAndLow((DP_RESULT ret) =>
                            {
                              SequenceManager.ShowProgressIcon(false);
                              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                              if (this == null)
                                return;
                                if (ret == DP_RESULT.OK)
                                {
                                    DataManager.casino._CasinoHighAndLowData.SetCurrentData(data);
                                    SoundManager.GetBgmPlayer().FadeOut(0.5f);
                                    SeqLottery.SetAreaPlaceMode(_areaID, _townID);
                                    SeqCasino.CasinoType = DataManager.casino.getCasinoType();
                                    SeqCasino.NextSceneName = "Map";
                                    SeqCasino.CasinoScene = "HighAndLow";
                                    SequenceManager.ChangeSequence("CasinoRoot", TransitionType.FadeWait);
                                }
                                else
                                {
                                    string errMsg = "現在未開催のゲームです。\nカジノエントランスへ戻ります。";

                                    if (ret == DP_RESULT.ERR_NON_EXIST_HAL_ID || ret == DP_RESULT.ERR_NON_EXIST_HAL_USER_DATA)
                                    {
                                        SequenceManager.SetErrorWindow((bool callback) =>
                                        {
                                          DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                          if (this == null)
                                            return;
                                            DataManager.casino._CasinoHighAndLowData.SetEndHighAndLowData(data.deck_id);
                                            DataManager.casino._CasinoHighAndLowData.SetCurrentData(null);
                                            _casinoMenuWindow.SetButtonEnable(true);
                                            _casinoMenuWindow.SetPanelEnable(true);
                                        }, errMsg);
                                    }
                                }
                            }, data.deck_id, 0);
                        SequenceManager.ShowProgressIcon(true);
                    }
                    else
                    {
                        _casinoMenuWindow.SetButtonEnable(true);
                        _casinoMenuWindow.SetPanelEnable(true);
                    }
                }
                else
                {
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                    _casinoMenuWindow.SetButtonEnable(true);
                    _casinoMenuWindow.SetPanelEnable(true);
                }
		},
			PanelCommonDialog.TitleType.CommonBase,
			"Ｈｉｇｈ＆Ｌｏｗに挑戦",
			message,
			true,
			(buttonNo.Length > 0));
        _commonDialog.SetOKButtonTxt(buttonYes);
        _commonDialog.SetCancelButtonTxt(buttonNo);
    }

    private void SelectCasino(CasinoRaceData data)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        if (!DataManager.casino._CasinoRaceData.IsOpen())
        {
            ShowCasinoEventNotOpen();
            return;
        }

        int result_bit = (int)ItemCode.COIN_04;
        if (DataManager.user.player.GetItemNum((ItemCode)result_bit) < data.bet_min)
        {
            ShowNotEnoughCasinoCoin();
            return;
        }

        SoundManager.GetBgmPlayer().FadeOut(0.5f);
        SeqLottery.SetAreaPlaceMode(_areaID, _townID);
		SeqCasino.CasinoType = DataManager.casino.getCasinoType();
        SeqCasino.NextSceneName = "Map";
        SeqCasino.CasinoScene = "CasinoRace";

  			CasinoRaceManager.raceId = data.tournament_id;

        SequenceManager.ChangeSequence("CasinoRoot", TransitionType.FadeWait);
    }

    public bool IsCasinoQuestListShow()
    {
        bool isListExist = false;
        if (_casinoItems != null && _casinoItems.Count > 0)
        {
            for (int i = 0; i < _casinoItems.Count; ++i)
            {
                if (_casinoItems[i] != null)
                {
                    isListExist = true;
                    break;
                }
            }
        }

        return isListExist;
    }

    private void SelectConquestHome(bool dispChange)
    {
        if (_state != LandmarkState.Update)
        {
            //部隊選択のところで止まっている場合は、押せるようにする
            if (_conquestStageSelect != null )
            { 
                _conquestStageSelect.setEnableButton(true);
            }

            if (_conquestTurnEnd != null)
            {
                _conquestTurnEnd.setEnableButton(true);
            }

            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        PanelMissionBase._selectedQuestMission = -1;

        if (!DataManager.conquest.isConquestPlayable() || 
            (DataManager.conquest.getCurrentCoquestEventData() != null && !DataManager.conquest.getCurrentCoquestEventData().isPlayable) || 
            DataManager.conquest.getCurrentCoquestEventData() == null)
        {
            ShowConquestEventNotOpen();
            return;
        }

        PanelConquestHome conqWindow = CreateConquestHome();
        conqWindow.InitWindow(_mapTexManager, dispChange, (PanelConquestHome.ConquestHomeSelectType sel) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            conqWindow.Dismiss(true);
            conqWindow = null;

            if (sel == PanelConquestHome.ConquestHomeSelectType.Close)
            {
                //部隊選択のところで止まっている場合は、押せるようにする
                if (_conquestStageSelect != null)
                { 
                    _conquestStageSelect.setEnableButton(true);
                }

                if (_conquestTurnEnd != null)
                {
                    _conquestTurnEnd.setEnableButton(true);
                }

                _selectConquest = null;
                lastMode = LastMode.FromMap;
            }
            else if (sel == PanelConquestHome.ConquestHomeSelectType.Party)
            {
                SeqParty._isConquestParty = true;
                SequenceManager.ChangeSequence("Party");
            }
            else if (sel == PanelConquestHome.ConquestHomeSelectType.Shop)
            {
                SeqLottery.SetConquestShopMode();
                SequenceManager.ChangeSequence("Lottery");
            }
            else if(sel == PanelConquestHome.ConquestHomeSelectType.StageSelect)
            {
                //部隊選択のところで止まっている場合は、押せるようにする
                if (_conquestStageSelect != null)
                { 
                    _conquestStageSelect.setEnableButton(true);
                }

                if (_conquestTurnEnd != null)
                {
                    _conquestTurnEnd.setEnableButton(true);
                }

                CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageSelect, DataManager.conquest.data.expedition_cnt);
            }
            else if (sel == PanelConquestHome.ConquestHomeSelectType.StampRally)
            {
                //部隊選択のところで止まっている場合は、押せるようにする
                if (_conquestStageSelect != null)
                { 
                    _conquestStageSelect.setEnableButton(true);
                }

                if (_conquestTurnEnd != null)
                {
                    _conquestTurnEnd.setEnableButton(true);
                }
            }
        });
    }

    private void SelectConquestBattle(ConquestParam curInfo)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        PanelMissionBase._selectedQuestMission = -1;

        if (!DataManager.conquest.isConquestPlayable() || 
            (DataManager.conquest.getCurrentCoquestEventData() != null && !DataManager.conquest.getCurrentCoquestEventData().isPlayable) || 
            DataManager.conquest.getCurrentCoquestEventData() == null)
        {
            ShowConquestEventNotOpen();
            return;
        }

        int inventoryNum = DataManager.user.player.card.Length;
        int inventoryNumMax = DataManager.user.player.cardMax;

#if UNITY_IOS
        if (inventoryNum >= inventoryNumMax)
#else    // UNITY_ANDROID
        if (inventoryNum > inventoryNumMax)
#endif //UNITY_IOS
        {
            _state = LandmarkState.CardNumOver;
        }
        else if (DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum)
        {
            checkPresentBoxRecommend(SelectQuestType.Conquest, null, null, curInfo);
        }
        else
        {
            _selectConquest = curInfo;
            _selectedRaid = null;
            _selectedQuest = null;

            PanelHelperSelect._isConquest = true;
            CreateConquestWindowList(curInfo);
        }
    }

    public void SelectUzu(QuestDigest questDigest)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        UzuSelectedInfo uzuInfo = DataManager.Uzu.GetSelectedUzuInfo();
        bool inTerm = false;
        UzuMasterData master = DataManager.Uzu.GetUzuMaster(uzuInfo._uzuId);
        if (master != null)
        {
            int time = DataManager.getServerTime();
            UzuMasterSchedule schedule = master.GetMasterSchedule(uzuInfo._scheduleId);
            if (schedule.start <= time && schedule.end >= time)
            {
                inTerm = true;
            }
        }

        if (!inTerm)
        {
            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool ok) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                _commonDialog.Dismiss();
                _commonDialog = null;

                SeqMap seq = SeqMap.getInstance();
                if (seq != null)
                {
                    seq.SendMessage("Exit");

                    PanelAreaMap map = seq.getPanelAreaMap();
                    if (map != null)
                    {
                        map.RecreateUzuIcon();
                    }
                }
            },
                PanelCommonDialog.TitleType.None,
                string.Empty,
                "深淵の渦は消えてしまったようだ…",
                true, false);
            _commonDialog.SetOKButtonTxt("OK");

            return;
        }

        PanelMissionBase._selectedQuestMission = -1;

        int inventoryNum = DataManager.user.player.card.Length;
        int inventoryNumMax = DataManager.user.player.cardMax;

        if (inventoryNum > inventoryNumMax)
        {
            _state = LandmarkState.CardNumOver;
        }
        else
        {
            _selectedRaid = null;
            _selectedQuest = questDigest;
            _selectConquest = null;

            PanelHelperSelect._isConquest = false;
            _state = LandmarkState.CheckChallengeKey;
        }
    }

    public enum SelectQuestType
    {
        Normal = 0,
        Raid,
        Cover,
        Casino,
        Conquest,
        TimeAttack,
    }

    private void checkPresentBoxRecommend(SelectQuestType type, QuestDigest quest, RaidInfo raid, ConquestParam conquest)
    {
        CreateCommonDialog();

        string message = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
        message += "\n";
        if(type == SelectQuestType.Normal)
        {
            message += "チェインストーリー報酬を獲得すると\n";
        }
        else
        {
            message += "イベント報酬アイテムを獲得すると\n";
        }
        message += "古いアイテムが失われる可能性があります。\n";
        message += "\n";
        message += "プレゼントボックスを整理せずに\n";
        if(type == SelectQuestType.Normal)
        {
            message += "クエストを行いますか？";
        }
        else
        {
            message += "イベントに進みますか？";
        }

        _commonDialog.SetCommonDialog((bool sel) =>
                {
                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                  if (this == null)
                    return;
                    if (_commonDialog != null)
                    {
                        _commonDialog.Dismiss();
                        _commonDialog = null;
                    }
                    if (sel)
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_FIX");
                        if (type == SelectQuestType.Raid)
                        {
                            _selectedRaid = raid;
                            _selectedQuest = quest;
                            _selectConquest = conquest;

                            _state = LandmarkState.SelectRaidSoul;
                            CheckGiveup(raid);
                        }
                        else if (type == SelectQuestType.Cover || type == SelectQuestType.Normal)
                        {
                            _state = LandmarkState.CheckAP;
                        }
                        else if (type == SelectQuestType.Casino)
                        {
                            ExecCasino();
                        }
                        else if (type == SelectQuestType.Conquest)
                        {
                            _selectedRaid = raid;
                            _selectedQuest = quest;
                            _selectConquest = conquest;

                            PanelHelperSelect._isConquest = true;
                            CreateConquestWindowList(_selectConquest);
                        }
                        else if (type == SelectQuestType.TimeAttack)
                        {
                            _state = LandmarkState.CheckAP;
                        }
                    }
                    else
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                        _selectedRaid = null;
                        _selectedQuest = null;
                        _state = LandmarkState.Update;
                    }
                },
            PanelCommonDialog.TitleType.None,
            string.Empty,
            message,
            true,
            true);
        _commonDialog.SetOKButtonTxt("はい");
        _commonDialog.SetCancelButtonTxt("いいえ");
   }

    public void ShowMissionInfo(int missionId)
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        if (_infoWindow == null)
        {
            GameObject windowObj = GameObject.Find("Null_QuickInfo");
            if (windowObj != null)
            {
                _infoWindow = windowObj.GetComponent<PanelQuickInfo>();
                if (_infoWindow == null)
                {
                    return;
                }
            }
        }

        MissionDigest digest = DataManager.missionlist.FindDigest(missionId);
        if (digest != null)
        {
            PanelQuickInfo.InfoType type = PanelQuickInfo.InfoType.EventMission;
            if (digest.type == (int)MissionType.NormalMission)
            {
                type = PanelQuickInfo.InfoType.NormalMission;
            }
			_infoWindow.BringIn(type, missionId);
        }
    }

    public void ResetMissionFlg()
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        if (_questItems != null)
        {
            for (int i = 0; i < _questItems.Count; ++i)
            {
                _questItems[i].ResetMissionFlgAnimation();
            }
        }
        if (_casinoItems != null)
        {
            for (int i = 0; i < _casinoItems.Count; ++i)
            {
                _casinoItems[i].ResetMissionFlgAnimation();
            }
        }
        if (_timeAttackItems != null)
        {
            for (int i = 0; i < _timeAttackItems.Count; ++i)
            {
                _timeAttackItems[i].ResetMissionFlgAnimation();
            }
        }
    }


    public void BringBackRaidWindow()
    {
        if (_selectedRaid == null)
        {
            return;
        }

        _state = LandmarkState.Update;
        SelectRaid(_selectedRaid);
    }

    public void SelectItem()
    {
        DismissList();
        _state = LandmarkState.SelectItem;
    }

    public void ExecQuest()
    {
        _state = LandmarkState.SelectQuest;
        lastMode = LastMode.AfterQuest;
    }

    public void ExecRaid()
    {
        _state = LandmarkState.SelectRaid;
        lastMode = LastMode.AfterRaid;
    }

    public void ExecCasino()
    {
        _state = LandmarkState.SelectCasino;
        lastMode = LastMode.AfterQuest;
    }

    public void ExecTimeAttack()
    {
        _state = LandmarkState.SelectTimeAttack;
        lastMode = LastMode.AfterQuest;
    }

    public void ExecConquest()
    {
        _state = LandmarkState.SelectConquest;
        lastMode = LastMode.AfterConquest;
    }

    public void ExecUzu()
    {
        _state = LandmarkState.SelectUzu;
        lastMode = LastMode.AfterUzu;
    }

    public void BringInList()
    {
        if (_curAnimName == "Town_Panel_In_01" || _curAnimName == "Town_Panel_In_00")
        {
            return;
        }
        _curAnimName = "Town_Panel_In_01";
        gameObject.GetComponent<Animation>().Play(_curAnimName);
        if (_questItems.Count > 0 || _raidItems.Count > 0)
        {
            ResetListPosition();
            if (SeqMap.isRaidTown)
            {
                DataManager.raid.numBoss = _raidItems.Count;
            }
        }
        _state = LandmarkState.Update;
    }

	public void BringInConquestItems()
	{
        if (_curAnimName == "Town_Panel_In_01" || _curAnimName == "Town_Panel_In_00")
        {
            return;
        }
		
		for (int i = 0; i < _conquestItems.Count; ++i)
        {
            _conquestItems[i].gameObject.SetActive(true);
            _conquestItems[i].startAppearAnim();
        }
        _state = LandmarkState.Update;

	}

    public void DismissList()
    {
        if (_curAnimName == "Town_Panel_Out_01" || _curAnimName == "Town_Panel_Out_00")
        {
            return;
        }
        _curAnimName = "Town_Panel_Out_01";
        gameObject.GetComponent<Animation>().Play(_curAnimName);
    }

    private void SetFocus(int idx)
    {
        if (idx < 2)
        {
            return;
        }
        float target = _questListRoot.cellHeight * idx;
        target -= 40.0f; // タイトル分
        _listPanel.MoveRelative(new Vector3(0.0f, target, 0.0f));
    }

    private void SetClearEffect()
    {
        DismissList();
        _state = LandmarkState.QuestClear;
    }

    private IEnumerator LoadBGTexture()
    {
        Texture2D tex = null;
        while (tex == null)
        {
            tex = _mapTexManager.GetTownBGTex();
            yield return null;
        }

        SetBGTexture(tex);

        yield return null;
    }

    private IEnumerator LoadRaidBannerTexture()
    {
        Texture2D tex = null;
        while (tex == null)
        {
            tex = _mapTexManager.GetRaidBannerTex();
            yield return null;
        }

        SetRaidBannerTexture(tex);

        yield return null;
    }

    private IEnumerator LoadCasinoBannerTexture()
    {
        Texture2D tex = null;
        while (tex == null)
        {
            tex = _mapTexManager.GetCasinoBannerTex();
            yield return null;
        }

        SetCasinoBannerTexture(tex);

        yield return null;
    }

    private IEnumerator LoadConquestBannerTexture()
    {
        Texture2D tex = null;
        while (tex == null)
        {
            tex = _mapTexManager.GetConquestBannerTex();
            yield return null;
        }

        SetConquestBannerTexture(tex);

        yield return null;
    }

    private void SetBGTexture(Texture2D tex)
    {
        _bgTex.mainTexture = tex;
        _bgTex.color = Color.white;
        _bgTex.enabled = true;

        daPlaceBGInfo bg = DataManager.map.getBgInfo(_bgID);
        if (bg == null)
        {
        }
        else
        {
            _bgTex.cachedTransform.localScale = new Vector3((float)bg.x, (float)bg.y, 1);
            Vector3 trans = _bgTex.cachedTransform.localPosition;
            trans.x = bg.ofs_x;
            trans.y = bg.ofs_y;
            _bgTex.cachedTransform.localPosition = trans;

            if (SeqMap.isConquestTown && DataManager.conquest.getCurrentExpenditionData() != null)
            {
                int currentBlockNum = DataManager.conquest.getCurrentBlockNum();

                int new_X = -DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map.x;
                int new_Y = -DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map.y;

                _changeTargetConquestMap_X = new_X;
                _changeTargetConquestMap_Y = new_Y;

                _transTargetConquestMap_X =  0;
                _transTargetConquestMap_Y =  0;

                _bgTex.cachedTransform.localPosition = new Vector3(new_X, new_Y, 0);
            }
        }
        _isLoadingBG = false;

        if (_bringInBG)
        {
            _bgTweener.gameObject.SetActive(true);
            // 討伐戦でバナーを選択した場合はもうスライドしていた場合は再生しない
            if (SeqMap.isConquestTown && PanelHelperSelect._isConquest)
            {
                PanelHelperSelect._isConquest = false;
            }
            else
            {
                _bgTweener.duration = 0.3f;
                _bgTweener.Play(true);
            }
            _bringInBG = false;

            if (_bringInBanner)
            {
                if (!_isLoadingRaidBanner && _raidBannerTex.gameObject.activeSelf)
                {
                    _raidBgAnim.Play("RaidBanner");
                    _bringInBanner = false;
                }
            }

            if (_bringInCasinoBanner)
            {
                if (!_isLoadingCasinoBanner && _casinoBannerTex.gameObject.activeSelf)
                {
                    _casinoBgAnim.Play("RaidBanner");
                    _bringInCasinoBanner = false;
                }
            }

            if (_bringInConquestBanner)
            {
                if (!_isLoadingConquestBanner && _conquestBannerTex.gameObject.activeSelf)
                {
                    _bringInConquestBanner = false;
                }
            }
        }
    }

    private void SetRaidBannerTexture(Texture2D tex)
    {
        _raidBannerTex.mainTexture = tex;
        _raidBannerTex.enabled = true;
        _isLoadingRaidBanner = false;

        if (_bringInBanner)
        {
            if (!_isLoadingBG)
            {
                _raidBgAnim.Play("RaidBanner");
                _bringInBanner = false;
            }
        }
    }

    private void SetCasinoBannerTexture(Texture2D tex)
    {
        _casinoBannerTex.mainTexture = tex;
        _casinoBannerTex.enabled = true;
        if (SeqMap.isPresonCasinoTown)
        {
            _nullCasinoBanner.transform.localPosition = new Vector3(-250, -10, -1.2f);
            _casinoBannerTex.cachedTransform.localScale = new Vector3(640, 640, 1);
        }
        else
        {
            _nullCasinoBanner.transform.localPosition = new Vector3(-235, -80, -1.2f);
            _casinoBannerTex.cachedTransform.localScale = new Vector3(512, 512, 1);
        }
        _isLoadingCasinoBanner = false;

        if (_bringInCasinoBanner)
        {
            if (!_isLoadingBG)
            {
                _casinoBgAnim.Play("RaidBanner");
                _bringInCasinoBanner = false;
            }
        }
    }

    private void SetConquestBannerTexture(Texture2D tex)
    {
        _conquestBannerTex.mainTexture = tex;
        _conquestBannerTex.enabled = true;
        _isLoadingConquestBanner = false;

        if (_bringInConquestBanner)
        {
            if (!_isLoadingBG)
            {
                _bringInConquestBanner = false;
            }
        }
    }

    private void CreateCommonDialog()
    {
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        if (_commonDialog == null)
        {
            GameObject obj = NGUITools.AddChild(_nullCommonDialog, (GameObject)Resources.Load("2D/Prefab/Common/Panel_Common", typeof(GameObject)));
            _commonDialog = obj.GetComponent<PanelCommonDialog>();
        }
    }

    private static int SortByName(QuestListItem a, QuestListItem b)
    {
        return string.Compare(a.name, b.name);
    }

    private static int SortByName(CasinoListItem a, CasinoListItem b)
    {
        return string.Compare(a.name, b.name);
    }

    private static int SortByName(TimeAttackListItem a, TimeAttackListItem b)
    {
        return string.Compare(a.name, b.name);
    }

    public static void ClearStaticValues()
    {
        lastMode = LastMode.FromMap;
        _selectedQuest = null;
        _selectedRaid = null;
        _setQuestEffect = true;
    }

    private bool checkLastChainStory(QuestDigest quest)
    {
        bool isLastChainStory = false;
        bool isLastSearch = false;
        if (quest.type == QuestType.Campaign)
        {
            EpisodeList[] campaign = DataManager.episode.getCampaginEpisode();
            for (int sheetIdx = 0; sheetIdx < campaign.Length; sheetIdx++)
            {
                EpisodeInfo[] episode = campaign[sheetIdx].episode;
                for (int episodeIdx = 0; episodeIdx < episode.Length; episodeIdx++)
                {
                    for (int questIdx = 0; questIdx < episode[episodeIdx].quest.Length; questIdx++)
                    {
                        if (episode[episodeIdx].quest[questIdx] == quest.quest_id)
                        {
                            int nextQuestIdx = questIdx + 1;

                            if (nextQuestIdx >= episode[episodeIdx].quest.Length)
                            {
                                if (quest.stepCurrent == quest.stepMax - 1)
                                {
                                    isLastChainStory = true;
                                    isLastSearch = true;

                                }
                                else
                                {
                                    isLastSearch = true;
                                }
                            }
                            break;
                        }
                    }
                    if (isLastSearch)
                    {
                        break;
                    }
                }
                if (isLastSearch)
                {
                    break;
                }
            }
        }
        return isLastChainStory;
    }

    private void SelectDawnItem()
    {
        _state = LandmarkState.CheckBrave;
    }

    public void SelectConquestStage(int stageNum)
    {
        if (_conquestStageSelect == null)
        {
            return;
        }

        if(stageNum == DataManager.conquest.data.expedition_cnt && DataManager.conquest.data.trying)
        {
            _conquestStageSelect.Dismiss();
            _conquestStageSelect = null;
        }
        else
        {
            int blockNum = DataManager.conquest.getBlockNum(stageNum);

            if (DataManager.conquest.getCurrentExpenditionData() == null)
            {
                ShowConquestEventNotOpen();
                return;
            }
            DataManager.conquest.useBraveNum = DataManager.conquest.getCurrentExpenditionData().blocks[blockNum].occurrence_cnt;
            if (DataManager.conquest.braveNow >= DataManager.conquest.getCurrentExpenditionData().blocks[blockNum].occurrence_cnt)
            {
                ConquestTry();
            }
            else
            {
                SelectDawnItem();
            }
        }
    }

    public void SelectConquestBack()
    {
        if (_conquestStageSelect == null)
        {
            return;
        }

        _conquestStageSelect.Dismiss();
        _conquestStageSelect = null;

    }

    public void ConquestTry()
    {
        int stageNum = _conquestStageSelect.getCurrentStage();
        int blockNum = _conquestStageSelect.getCurrentBlockNum();

        CreateCommonDialog();

        int braveParam = 0;
        string title = string.Empty;
        int braveCost = DataManager.conquest.getCurrentExpenditionData().blocks[blockNum].occurrence_cnt;

        if (DataManager.conquest.isbraveryTime)
        {
            braveCost = 0;
            braveParam = 1;
        }

        string message = string.Empty;

        if (DataManager.conquest.data.trying)
        {
            if (DataManager.conquest.isbraveryTime)
            {
                title = "戦場を変更";

                message += "第" + stageNum.ToString() + "次討伐：敵拠点数" + NGUIFontColorTag.red + DataManager.conquest.getCurrentExpenditionData().blocks[blockNum].occurrence_cnt.ToString() + "[-]\n\n";
                message += "戦場を変更し、第" + stageNum.ToString() + "次討伐に挑戦します。\n";
                message += NGUIFontColorTag.red + "※挑戦中の討伐の進行は破棄されます[-]\n\n";
                message += "戦場を変更しますか？";
            }
            else
            {
                title = "戦場を変更";

                message += "第" + stageNum.ToString() + "次討伐：敵拠点数" + NGUIFontColorTag.red + DataManager.conquest.getCurrentExpenditionData().blocks[blockNum].occurrence_cnt.ToString() + "[-]\n\n";
                message += "戦場を変更し、第" + stageNum.ToString() + "次討伐に挑戦します。\n";
                message += NGUIFontColorTag.red + "※挑戦中の討伐の進行は破棄されます[-]\n\n";
                message += "戦場を変更しますか？（消費ブレイブ：" + NGUIFontColorTag.red + braveCost.ToString() + "[-]）";
            }
        }
        else
        {
            title = "討伐挑戦確認";

            if (DataManager.conquest.isbraveryTime)
            {
                message += "ＢＲＡＶＥＬＹ　ＴＩＭＥ発生中は\n";
                message += "ブレイブを消費せずに討伐に挑戦できます。\n\n";
                message += "討伐に挑戦しますか？";
            }
            else
            {
                message += "第" + stageNum.ToString() + "次討伐：敵拠点数" + NGUIFontColorTag.red + braveCost.ToString() + "[-]\n\n";
                message += "討伐に挑戦しますか？（消費ブレイブ：" + NGUIFontColorTag.red + braveCost.ToString() + "[-]）";
            }
        }

        _commonDialog.SetCommonDialog((bool result) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            _commonDialog.Dismiss();
            _commonDialog = null;
            if (result)
            {
                SoundManager.GetSePlayer().PlaySE("SE_ENSEI_START");
                DataManager.accessor.conquestTry((DP_RESULT res) =>
                {
                    if (res == DP_RESULT.OK)
                    {
                        PlayerPrefs.SetInt("ConquestStageNum", stageNum);

                        _conquestStageSelect.Dismiss();
                        _conquestStageSelect = null;

                        if (_conquestTurnEnd != null)
                        {
                            _conquestTurnEnd.Dismiss(true);
                            _conquestTurnEnd = null;
                        }

                        if (_conquestItems != null)
                        {
                            foreach (var item in _conquestItems)
                            {
                                item.DestroyItem();
                            }
                            _conquestItems.Clear();
                        }

                        if (DataManager.conquest.data != null && DataManager.conquest.data.expedition_cnt > 0)
                        {
                            int currentBlockNum = DataManager.conquest.getCurrentBlockNum();
                            if (_bgID != DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map.id)
                            {
                                _bgID = DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map.id;
                                RequestBGLoad();
                                CreateConquestList();
                                BringInConquestItems();
                            }
                            else
                            {
                                int old_X = _changeTargetConquestMap_X;
                                int old_Y = _changeTargetConquestMap_Y;

                                int new_X = -DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map.x;
                                int new_Y = -DataManager.conquest.getCurrentExpenditionData().blocks[currentBlockNum].map.y;
                                _lateTrans_X = Mathf.Abs(old_X - new_X);
                                _lateTrans_Y = Mathf.Abs(old_Y - new_Y);
                                _transTargetConquestMap_X = new_X - old_X;
                                _transTargetConquestMap_Y = new_Y - old_Y;

                                _changeTargetConquestMap_X = new_X;
                                _changeTargetConquestMap_Y = new_Y;

                                _isChangeConquestMap = true;
                                _state = LandmarkState.PlayingEffects;
                            }
                        }
                    }
                    else
                    {
                        //部隊選択のところで止まっている場合は、押せるようにする
                        if (_conquestStageSelect != null) 
                        { 
                            _conquestStageSelect.setEnableButton(true);
                        }
                        if (_conquestTurnEnd != null)
                        {
                            _conquestTurnEnd.setEnableButton(true);
                        }

                        if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                        {
                            ShowConquestEventNotOpen();
                        }
                        else if (res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED)
                        {
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog((bool ok) =>
                            {
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if (this == null)
                                    return;
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                _commonDialog.Dismiss();
                                _commonDialog = null;
                            },
                                PanelCommonDialog.TitleType.None,
                                string.Empty,
                                "討伐戦イベントの参加条件を満たしていません。\n指定のクエストをクリアして\n討伐戦の参加条件を満たしてください。",
                                true, false);
                            _commonDialog.SetOKButtonTxt("OK");
                        }
                        else if (res == DP_RESULT.ERR_SUBJUGATION_BRAVELY_TIME_EXPIRED)
                        {
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog((bool ok) =>
                            {
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if (this == null)
                                    return;
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                _commonDialog.Dismiss();
                                _commonDialog = null;
                            }, 
                             PanelCommonDialog.TitleType.None, 
                             "ＢＲＡＶＥＬＹ　ＴＩＭＥ終了", 
                             "ＢＲＡＶＥＬＹ　ＴＩＭＥが終了しました。", 
                             true, false);
                            _commonDialog.SetOKButtonTxt("もどる");
                        }
                    }

                    SequenceManager.ShowProgressIcon(false);
                }, DataManager.conquest.getCurrentCoquestEventData().subjugation_id, _conquestStageSelect.getCurrentStage(),braveParam);
            SequenceManager.ShowProgressIcon(true);
            }
            else
            {
                //部隊選択のところで止まっている場合は、押せるようにする
                if (_conquestStageSelect != null) 
                { 
                    _conquestStageSelect.setEnableButton(true);
                }

                if (_conquestTurnEnd != null)
                {
                    _conquestTurnEnd.setEnableButton(true);
                }

                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
            }
        },
             PanelCommonDialog.TitleType.CommonBase,
             title,
             message,
             true,
             true);
        _commonDialog.SetOKButtonTxt("はい");
        _commonDialog.SetCancelButtonTxt("いいえ");
    }

    public void PreloadConquestBgTexture(int bgID)
    {
        if (bgID < 0)
        {
            return;
        }
        string bannerName = "StageBanner_" + bgID;

        string bundlePath = "Bundle/Conquest";
        AssetBundleManager.Get().LoadRequest(typeof(Texture2D), bundlePath, bannerName, AssetBundleManager.ePriority.High, false);
    }

    private void GoNextTurn()
    {
        if (_conquestTurnEnd == null)
        {
            return;
        }

        int notClearNum = DataManager.conquest.getNotClearNum();
        if (DataManager.conquest.isbraveryTime)
        {
            notClearNum = 0;
        }
        else if (!DataManager.conquest.isRareBatlteOnly() && DataManager.conquest.isRareBatlte())
        {
            notClearNum -= DataManager.conquest.getRareBatlteNum();
        }

        DataManager.conquest.useBraveNum = notClearNum;

        if (DataManager.conquest.braveNow >= notClearNum)
        {
            ConquestProceed();
        }
        else
        {
            SelectDawnItem();
        }
    }

    public void ConquestProceed()
    {
        CreateCommonDialog();

        int braveParam = 0;
        string title = string.Empty;
        int notClearNum = DataManager.conquest.getNotClearNum();
        if (DataManager.conquest.isbraveryTime)
        {
            notClearNum = 0;
            braveParam = 1;
        }
        else if (!DataManager.conquest.isRareBatlteOnly() && DataManager.conquest.isRareBatlte())
        {
            notClearNum -= DataManager.conquest.getRareBatlteNum();
        }

        string message = string.Empty;

        title = "討伐再開確認";
        if (DataManager.conquest.isbraveryTime)
        {
            message += "ＢＲＡＶＥＬＹ　ＴＩＭＥ発生中は\n";
            message += "ブレイブを消費せずに討伐を再開できます。\n";
        }
        else
        {
            message += "まだ攻略できていない拠点が" + notClearNum + "つ残っています。\n";
            message += "討伐を再開し、全ての敵拠点を攻略しましょう！\n\n";
            message += "討伐を再開しますか？（消費ブレイブ：" + NGUIFontColorTag.red + notClearNum.ToString() + "[-]）";
        }

        _commonDialog.SetCommonDialog((bool result) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            _commonDialog.Dismiss();
            _commonDialog = null;
            if (result)
            {
                SoundManager.GetSePlayer().PlaySE("SE_FIX");
                DataManager.accessor.conquestProceed((DP_RESULT res) =>
                {
                    SequenceManager.ShowProgressIcon(false);
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    if (res == DP_RESULT.OK)
                    {
                        _conquestTurnEnd.Dismiss(true);
                        _conquestTurnEnd = null;
                    }
                    else
                    {
                        //部隊選択のところで止まっている場合は、押せるようにする
                        if (_conquestStageSelect != null) 
                        { 
                            _conquestStageSelect.setEnableButton(true);
                        }
                        if (_conquestTurnEnd != null)
                        {
                            _conquestTurnEnd.setEnableButton(true);
                        }

                        if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                        {
                            ShowConquestEventNotOpen();
                        }
                        if (res == DP_RESULT.ERR_SUBJUGATION_BRAVELY_TIME_EXPIRED)
                        {
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog((bool ok) =>
                            {
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if (this == null)
                                    return;
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                _commonDialog.Dismiss();
                                _commonDialog = null;
                            }, 
                             PanelCommonDialog.TitleType.None, 
                             "ＢＲＡＶＥＬＹ　ＴＩＭＥ終了", 
                             "ＢＲＡＶＥＬＹ　ＴＩＭＥが終了しました。", 
                             true, false);
                            _commonDialog.SetOKButtonTxt("もどる");
                        }

                    }
                }, braveParam);
            SequenceManager.ShowProgressIcon(true);
            }
            else
            {
                //部隊選択のところで止まっている場合は、押せるようにする
                if (_conquestStageSelect != null) 
                { 
                    _conquestStageSelect.setEnableButton(true);
                }

                if (_conquestTurnEnd != null)
                { 
                    _conquestTurnEnd.setEnableButton(true);
                }

                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
            }
        },
             PanelCommonDialog.TitleType.CommonBase,
             title,
             message,
             true,
             true);
        _commonDialog.SetOKButtonTxt("はい");
        _commonDialog.SetCancelButtonTxt("いいえ");
    }

    public void EntryBraveryTime()
    {
        string title = "目覚めの黄金笛";
        string message = string.Empty;
        int currentBrave = DataManager.conquest.braveNow;
        int maxBrave = 6;
        if (DataManager.conquest.getCoquestEventData() != null)
        {
            maxBrave = DataManager.conquest.getCoquestEventData().cmdMax;
        }

        message += "目覚めの黄金笛を使うと、一定時間\n";
        message += NGUIFontColorTag.red + "ＢＲＡＶＥＬＹ　ＴＩＭＥ[-]が発動します。\n";
        message += "ＢＲＡＶＥＬＹ　ＴＩＭＥ中は\n";
        message += "・ブレイブを消費せずに討伐に挑戦でき、\n　常に全力攻撃が可能\n";
        message += "・バトルで獲得する名誉ポイントが増加\n";
        message += "・ボーナス拠点の出現率が上昇\n";
        message += "・ＢＲＡＶＥＬＹ　ＴＩＭＥ終了後、ブレイブが全回復\n\n";
        message += NGUIFontColorTag.green + "目覚めの黄金笛[-]を使用しますか？\n";
        string braveMessage = "（現在のブレイブ " + currentBrave + "/" + maxBrave + "）";
        message += braveMessage;

        CreateCommonDialog();
        _commonDialog.SetCommonDialog((bool result) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
                return;
            _commonDialog.Dismiss();
            _commonDialog = null;
            if (result)
            {
                SoundManager.GetSePlayer().PlaySE("SE_FIX");
                SequenceManager.ShowProgressIcon(true);
                DataManager.accessor.entryBraveryTime((DP_RESULT res) =>
                {
                    SequenceManager.ShowProgressIcon(false);
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                        return;
                    if (res == DP_RESULT.OK)
                    {
                        //部隊選択のところで止まっている場合は、押せるようにする
                        if (_conquestStageSelect != null)
                        { 
                            _conquestStageSelect.setEnableButton(true);
                        }

                        if (_conquestTurnEnd != null)
                        {
                            _conquestTurnEnd.setEnableButton(true);
                        }

                        SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");

                        int timer = DataManager.conquest.braveryTime;
                        int min = timer / 60;
                        int sec = timer % 60;
                        string remainingTime = string.Format("{0,2}：{1:D2}", min, sec);
                        string startedMessage = "ＢＲＡＶＥＬＹ　ＴＩＭＥが発動しました！\n";
                        startedMessage += "この間に討伐戦をどんどん進めましょう！\n\n";
                        startedMessage += "残りＢＲＡＶＥＬＹ　ＴＩＭＥ　" + remainingTime;

                        CreateCommonDialog();
                        _commonDialog.SetCommonDialog((bool ok) =>
                        {
                            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                            if (this == null)
                                return;
                            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                            _commonDialog.Dismiss();
                            _commonDialog = null;
                        },
                            PanelCommonDialog.TitleType.CommonBase,
                            "ＢＲＡＶＥＬＹ　ＴＩＭＥ発動！",
                            startedMessage,
                            true, false);
                        _commonDialog.SetOKButtonTxt("OK");
                    }
                    else
                    {
                        //部隊選択のところで止まっている場合は、押せるようにする
                        if (_conquestStageSelect != null)
                        { 
                            _conquestStageSelect.setEnableButton(true);
                        }

                        if (_conquestTurnEnd != null)
                        {
                            _conquestTurnEnd.setEnableButton(true);
                        }

                        if (res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED)
                        {
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog((bool ok) =>
                            {
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if (this == null)
                                    return;
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                _commonDialog.Dismiss();
                                _commonDialog = null;
                            },
                                PanelCommonDialog.TitleType.None,
                                string.Empty,
                                "討伐戦イベントの参加条件を満たしていません。\n指定のクエストをクリアして\n討伐戦の参加条件を満たしてください。",
                                true, false);
                            _commonDialog.SetOKButtonTxt("OK");
                        }
                        else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                        {
                            ShowConquestEventNotOpen();
                        }
                        else if (res == DP_RESULT.ERR_SUBJUGATION_CP_OVER_FLOW)
                        {
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog((bool ok) =>
                            {
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if (this == null)
                                    return;
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                _commonDialog.Dismiss();
                                _commonDialog = null;
                            },
                                PanelCommonDialog.TitleType.None,
                                string.Empty,
                                "ブレイブが回復して、必要消費数が変わったため\nもう一度選択してください。",
                                true, false);
                            _commonDialog.SetOKButtonTxt("OK");
                        }
                    }
                });
            }
            else
            {
                //部隊選択のところで止まっている場合は、押せるようにする
                if (_conquestStageSelect != null)
                { 
                    _conquestStageSelect.setEnableButton(true);
                }

                if (_conquestTurnEnd != null)
                {
                    _conquestTurnEnd.setEnableButton(true);
                }

                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
            }
        },
            PanelCommonDialog.TitleType.CommonBase,
            title,
            message,
            true,
            true);
        _commonDialog.SetOKButtonTxt("はい");
        _commonDialog.SetCancelButtonTxt("いいえ");
    }

    public void RecoverCPEnd()
    {
        if (_conquestStageSelect != null)
        {
            ConquestTry();
            _state = LandmarkState.Update;
        }
        else if (_conquestStageSelect == null && _conquestTurnEnd != null)
        {
            ConquestProceed();
            _state = LandmarkState.Update;
        }
        else
        {
            ExecConquest();
        }
    }

    private void GoHome()
    {
        if (_state != LandmarkState.Update)
        {
            //部隊選択のところで止まっている場合は、押せるようにする
            if (_conquestStageSelect != null) 
            { 
                _conquestStageSelect.setEnableButton(true);
            }
            if (_conquestTurnEnd != null)
            {
                _conquestTurnEnd.setEnableButton(true);
            }
            return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        if (_conquestStageSelect != null)
        {
            _conquestStageSelect.Dismiss();
            _conquestStageSelect = null;
        }

        if (_conquestTurnEnd != null)
        {
            _conquestTurnEnd.Dismiss(true);
            _conquestTurnEnd = null;
        }

        lastMode = LastMode.FromMap;
        _state = LandmarkState.ExitConquest;
    }

    private void ConquestMapTransAnimation()
    {
        if (_isChangeConquestMap)
        {
            float moveX = _transTargetConquestMap_X * Time.deltaTime / _slideTime;
            float moveY = _transTargetConquestMap_Y * Time.deltaTime / _slideTime;

            bool isMoveX = false;
            bool isMoveY = false;

            if (_transTargetConquestMap_X > 0 && _lateTrans_X > (int)moveX)
            {
                isMoveX = true;
            }
            else if (_transTargetConquestMap_X < 0 && _lateTrans_X > (int)(moveX * -1))
            {
                isMoveX = true;
            }

            if (_transTargetConquestMap_Y > 0 && _lateTrans_Y > (int)moveY)
            {
                isMoveY = true;
            }
            else if (_transTargetConquestMap_Y < 0 && _lateTrans_Y > (int)(moveY * -1))
            {
                isMoveY = true;
            }
            
            if (isMoveX || isMoveY)
            {
                float time = UnityEngine.Time.deltaTime;
                float newTransTime = UnityEngine.Time.fixedDeltaTime;

                Vector3 trans;
                trans = new Vector3();
                trans.x += moveX;
                trans.y += moveY;
                trans.z = 0;
                _bgTex.cachedTransform.localPosition += trans;

                if (_transTargetConquestMap_X >= 0)
                {
                    _lateTrans_X -= moveX;
                }
                else
                {
                    _lateTrans_X += moveX;
                }


                if (_transTargetConquestMap_Y >= 0)
                {
                    _lateTrans_Y -= moveY;
                }
                else
                {
                    _lateTrans_Y += moveY;
                }
            }
            else
            {
                _bgTex.cachedTransform.localPosition = new Vector3(_changeTargetConquestMap_X, _changeTargetConquestMap_Y, 0);
                _isChangeConquestMap = false;
                _lateTrans_X = 0.0f;
                _lateTrans_Y = 0.0f;

                CreateConquestList();
                BringInConquestItems();

                _state = LandmarkState.Update;
            }
        }
    }

	public void appearRareEnemy()
	{
		for (int i = 0; i < _conquestItems.Count; ++i)
        {
			if (_conquestItems[i]._conquestInfo.rare)
			{
            	_conquestItems[i].gameObject.SetActive(true);
            	_conquestItems[i].startAppearAnim();
			}
        }
	}

    public bool isShowConquestWindow()
    {
        return _isShowConquestClearWindow;
    }

    public void OnTapBack()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        Back();
    }

    public void Back()
    {
        if (_state != LandmarkState.Update)
        {
            return;
        }

        if (SeqMap.isNormalCasinoTown)
        {
            if (_casinoMenuWindow != null)
            {
                return;
            }

            DismissList();
            ResetCasinoMenu();
        }
    }

    public void OustUzu()
    {
        CreateCommonDialog();
        _commonDialog.SetCommonDialog((bool ok) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                _commonDialog.Dismiss();
                _commonDialog = null;

                SeqMap seq = SeqMap.getInstance();
                if (seq != null)
                {
                    seq.SendMessage("Exit");

                    PanelAreaMap map = seq.getPanelAreaMap();
                    if (map != null)
                    {
                        map.RecreateUzuIcon();
                    }
                }
            },
            PanelCommonDialog.TitleType.None,
            string.Empty,
            "深淵の渦は消えてしまったようだ…",
            true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }
}
