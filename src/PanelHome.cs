/*
 * Drives the home screen. Initialize picks the world to show, builds its map through _panelMap and
 * asks the server for the banner list. The screen transition then finishes at once, or in Update
 * once the map reports ready. CreateTopBanner fills one UITable with banners from local data and
 * from the server list, and the Event and Quest tabs show or hide those items by whether each is
 * time-limited. A selected banner becomes a HomeState value, a SeqMap world, area and town choice,
 * a web or common dialog, or a direct sequence change. Shared state lives in SeqMap's static
 * fields and in PlayerPrefs, and _state stays Max until Initialize or SelectWorld runs.
 */
using System;
using UnityEngine;

/// <summary>
/// Home screen panel. It builds the world map, keeps the last world in PlayerPrefs, builds the top
/// banner list, and turns banner taps into a HomeState for the owning sequence to read through
/// GetCurrentState.
/// </summary>
public class PanelHome : MonoBehaviour
{
    /// <summary>
    /// The owning sequence polls these values through GetCurrentState. This class only sets them,
    /// except LoadWait, which Update moves on to Update itself.
    /// </summary>
    public enum HomeState
    {
        /// <summary>
        /// Set by SelectWorld when the map is not ready yet. While here, Update checks IsMapReady
        /// every frame and ends the transition once it returns true.
        /// </summary>
        LoadWait = 0,
        /// <summary>
        /// The idle state. Initialize sets it when the map is already ready, and Update sets it
        /// after LoadWait. The ready branch of SelectWorld leaves _state unchanged.
        /// </summary>
        Update,
        /// <summary>
        /// Set together with _selectedArea by SelectArea, SelectConquestArea and the cached-data
        /// branch of SelectEventArea. The sequence reads the area through GetSelectedArea.
        /// </summary>
        SelectArea,
        /// <summary>
        /// Set only by SelectPresent, right after its confirm sound.
        /// </summary>
        SelectPresent,
        /// <summary>
        /// Set by SelectBanner once SeqMap's world, area and town ids have been written for the
        /// raid, conquest, main story or quest-type banners.
        /// </summary>
        SelectBanner,
        /// <summary>
        /// Set only by Dismiss. The panel object still exists but is inactive.
        /// </summary>
        Hidden,
        /// <summary>
        /// Set by SelectEventArea right after the cover data request is sent.
        /// </summary>
        CoverInfoUpdate,
        /// <summary>
        /// Set in the cover data reply once the end and result checks pass and the opening drama
        /// has been requested.
        /// </summary>
        CoverDramaLoading,
        /// <summary>
        /// Set in the opening drama reply, after the drama is handed to SeqEvent and SeqMap is
        /// pointed at the cover area.
        /// </summary>
        CoverOpeningDrama,
        /// <summary>
        /// Doubles as the count of states and as the "not initialised or destroyed" value held by
        /// _state.
        /// </summary>
        Max,
    }

    /// <summary>
    /// The values index _bannerTab directly in SetBannerTab, so Event and Quest must stay 0 and 1,
    /// and Max must equal the tab count.
    /// </summary>
    public enum BannerTabType
    {
        /// <summary>
        /// Only the starting value of _currentTabType. OnTapTab and updateBanner return at once for
        /// it.
        /// </summary>
        BannerTab_Null  = -1,
        BannerTab_Event =  0,
        BannerTab_Quest =  1,
        /// <summary>
        /// Loop bound in SetBannerTab, so with two real tabs the loop visits indexes 0 and 1.
        /// </summary>
        Max
    }

    // Parent's object
    private GameObject _parent = null;

    /// <summary>
    /// Builds the world map through CreateMap and reports readiness through IsMapReady. Initialize,
    /// SelectWorld and Update all poll that readiness.
    /// </summary>
    public PanelHomeMap _panelMap;
    /// <summary>
    /// Shows the current world's name, or a fixed fallback label when SelectWorld finds no world
    /// info.
    /// </summary>
    public UILabel _homeName;
    /// <summary>
    /// UITable that is the parent of every banner item. CreateTopBanner adds children under its
    /// GameObject, and Reposition lays them out after building or toggling.
    /// </summary>
    public UITable _nullEventBanner;
    /// <summary>
    /// Its scroll position is reset by SetBannerTab after every tab switch, so a new tab starts at
    /// the top of the list.
    /// </summary>
    public UIDraggablePanel _draggablePanel;
    /// <summary>
    /// World picker. Initialize gives it the current world and the next main quest's world. It
    /// swipes out when the map is ready and comes back in through SelectPullTab.
    /// </summary>
    public PanelWorldList _panelWorldList;

    /// <summary>
    /// Max means not yet initialised, and also destroyed. Initialize or SelectWorld replace it.
    /// </summary>
    private HomeState _state = HomeState.Max;
    /// <summary>
    /// -1 until an area is chosen. It is read by the sequence through GetSelectedArea once _state
    /// is SelectArea.
    /// </summary>
    private int _selectedArea = -1;

    /// <summary>
    /// Null means no tab has been chosen yet. ResetBannerPosition then picks a tab from quest
    /// progress instead of keeping the current one.
    /// </summary>
    private BannerTabType _currentTabType = BannerTabType.BannerTab_Null;

    /// <summary>
    /// Placeholder texture, loaded on the first CreateTopBanner call and reused by later builds.
    /// Most TopBannerItem, TopBannerExpUp and TopBannerConquest items receive it in Initialize.
    /// </summary>
    private Texture2D _dummyBannerTex = null;

    /// <summary>
    /// Parent object for dialogs and the EXP window. It is found by name the first time one is
    /// needed and then cached.
    /// </summary>
    private GameObject _nullCommonDialog;
    /// <summary>
    /// At most one common dialog is open at a time. Each dialog's close callback dismisses it and
    /// sets this back to null.
    /// </summary>
    private PanelCommonDialog _commonDialog = null;

    /// <summary>
    /// Non-null while the EXP bonus window is open, and ExpUp taps return early while it is set.
    /// DissmissExpUpWindo destroys the window and clears the field.
    /// </summary>
    private ExpUpWindow _expUpWindow = null;
    /// <summary>
    /// Tab objects indexed by BannerTabType value, so index 0 is the Event tab and index 1 the
    /// Quest tab.
    /// </summary>
    public GameObject[] _bannerTab;
    /// <summary>
    /// Open state of the chain quest banner group. SelectChainQuestTab reads it before flipping it,
    /// and both tab switches reset it to false.
    /// </summary>
    private bool _isChainTabOpen = false;
    /// <summary>
    /// Open state of the side story banner group, handled like the chain flag by SelectSideStoryTab
    /// and the tab switches.
    /// </summary>
    private bool _isSideTabOpen = false;

    /// <summary>
    /// Bit that a banner's target mask must contain for this client to show or open it. A target of
    /// 0 means every client.
    /// </summary>
    private readonly int targetFlag = 0x02;

    /// <summary>
    /// Resets the runtime fields. When Initialize first activates an inactive object, Unity runs
    /// Awake inside SetActive(true), before the rest of Initialize, so these resets do not
    /// overwrite what Initialize sets afterwards.
    /// </summary>
    void Awake()
    {
        _state = HomeState.Max;
        _selectedArea = -1;
        _dummyBannerTex = null;
        _isChainTabOpen = false;
        _isSideTabOpen = false;
    }

    /// <summary>
    /// Map loading can finish several frames after Initialize, so the transition is finished here
    /// once the map reports ready.
    /// </summary>
    void Update()
    {
        // Only LoadWait does any work. All other states fall through to the early return below.
        if(_state == HomeState.LoadWait)
        {
            // FullScreenMapのロードを待つ
            bool isReady = _panelMap.IsMapReady();
            // Readiness is checked again each frame until it turns true. The state never leaves
            // LoadWait while the map keeps reporting not ready.
            if(isReady == true)
            {
                // Ends the screen transition only now that the map can be shown. Without this call
                // the transition would stay up over a loaded map.
                SequenceManager.FinishTransition();
                // The world list slides out together with the transition ending, which matches the
                // ready branch of SelectWorld.
                _panelWorldList.Swipe(PanelWorldList.SwipeState.Out);
                // Leaving LoadWait here stops this block from finishing the transition a second
                // time on the next frame.
                _state = HomeState.Update;
            }
        }

        // Any per-frame work for the idle home state belongs below this guard.
        if(_state != HomeState.Update) {
            return;
        }
    }

    /// <summary>
    /// Saved on disable and on pause, so the world survives both leaving the screen and the app
    /// being suspended or killed.
    /// </summary>
    void OnDisable()
    {
        // OnDisable also runs when Dismiss or DestroyWorldMap deactivates the object, so both
        // paths save the world id.
        SaveLastWorldId();
    }

    void OnApplicationPause(bool paused)
    {
        // Only the move into pause saves. Resuming (paused false) writes nothing.
        if(paused) {
            SaveLastWorldId();
        }
    }

    // 現在のワールド番号を保存
    void SaveLastWorldId()
    {
        // Ids of 0 or below, including an unset -1, become 1 and are written back to SeqMap. For
        // example, 0 is saved as 1, and the static field also holds 1 afterwards.
        if(SeqMap._currentWorldID <= 0) {
            SeqMap._currentWorldID = 1;
        }
        // The same "WorldId" key is written directly by SelectBanner when a story or quest banner
        // moves the player to another world.
        PlayerPrefs.SetInt("WorldId", SeqMap._currentWorldID);
    }

    /// <summary>
    /// Order matters here. The world list needs the current world before the map is built, and the
    /// banner request is sent before the ready check so it overlaps map loading.
    /// </summary>
    public void Initialize( GameObject parent )
    {
        // Kept for SelectCharaQuestJump, which sends its message to this object.
        _parent = parent;
        // The panel is activated before anything else, so the banner callback's activeSelf check
        // sees it as active.
        this.gameObject.SetActive( true );

        // クエストから次の場所をもとめて、地域（World）を決める
        QuestDigest next = DataManager.quest.nextMainQuest;
        // -1 when there is no next main quest, and it is then passed to the world list as the
        // target world.
        int worldid = -1;
        if(next != null) {
            // The next main quest's area decides which world the quest points at, through the
            // area's worldId.
            daAreaInfo area = DataManager.map.getAreaInfo(next.area_id);
            worldid = area.worldId;
        }

        // Same clamp as SaveLastWorldId, so the world list and SelectWorld never receive 0 or a
        // negative id.
        if(SeqMap._currentWorldID <= 0) {
            SeqMap._currentWorldID = 1;
        }
        // The world list is given the current world before the map is built, as the method comment
        // requires.
        _panelWorldList.Initialize(SeqMap._currentWorldID, worldid);

        // ホームマップを作る
        SelectWorld(SeqMap._currentWorldID);

        // イベント情報だけ先にローカル取得してしまいましょう
        DataManager.accessor.getEventBanner(
            delegate (DP_RESULT res) {
            // The reply can arrive after the panel is destroyed. Unity's overloaded == reports a
            // destroyed object as null, so the callback stops there.
            if(this == null) return;
            // A dismissed (inactive) panel skips banner building, and nothing in the callback
            // retries it later.
            if(this.gameObject.activeSelf == false) return;
            // On any result other than OK, CreateTopBanner is not called from here, so no banners
            // are built for this request, the locally built ones included.
            if(res == DP_RESULT.OK) {
                CreateTopBanner();
            }
        }
        );

        // FullScreenMapの生成が終わっているかを調べる
        bool isReady = _panelMap.IsMapReady();
        // If the map was already ready, the state goes straight to Update. Otherwise SelectWorld
        // has left LoadWait and Update finishes the transition later.
        if(isReady) {
            // 生成が終わっていたら
            SequenceManager.FinishTransition();
            _state = HomeState.Update;
        }
    }

    /// <summary>
    /// Passes straight through to the map panel, which owns the area icons.
    /// </summary>
    public void InitAreaIcons() {
        _panelMap.InitAreaIcons();
    }

    public HomeState GetCurrentState()
    {
        // The owning sequence polls this value. It is Max before Initialize and after
        // DestroyWorldMap.
        return _state;
    }

    public int GetSelectedArea()
    {
        // -1 until SelectArea, SelectConquestArea or SelectEventArea records an area.
        return _selectedArea;
    }

    /// <summary>
    /// State goes to Max before Destroy, so a sequence polling in the same frame does not act on a
    /// stale selection.
    /// </summary>
    public void DestroyWorldMap()
    {
        // Deactivating first fires OnDisable, so the world id is saved before the object goes
        // away.
        this.gameObject.SetActive( false );
        _state = HomeState.Max;
        // Unity destroys the object at the end of the frame, and the state already reads Max by
        // then.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Hidden, not Max: the panel still exists and can be shown again.
    /// </summary>
    public void Dismiss()
    {
        // Deactivation also fires OnDisable, so dismissing saves the current world id.
        this.gameObject.SetActive( false );
        _state = HomeState.Hidden;
    }

    public void DismissHomeSelect()
    {
        // Closes only the world list. The home panel stays as it is.
        _panelWorldList.Dismiss();
    }

    public bool IsHomeSelectIn()
    {
        // Reports whether the world list is currently slid in.
        return _panelWorldList.IsPanelIn();
    }

    /// <summary>
    /// Builds every home banner under _nullEventBanner. Items from fixed sources are named from idx
    /// (001, 002, ...). Items from the server banner list, the quest chains and the conquest shop
    /// are named from idx2 (101, 102, ...). Reposition at the end lays them out.
    /// </summary>
    private void CreateTopBanner()
    {
        // 読み中用のダミーテクスチャ
        if(_dummyBannerTex == null) {
            // Loaded only while the field is null. If the load yields null or a non-texture, the
            // next build tries again.
            _dummyBannerTex = Resources.Load("2D/Texture/Common/banner_Blank") as Texture2D;
        }

        // Names use "{0:D3}", so idx 7 gives "007_TopBannerItem" and idx2 starting at 101 gives
        // "101_TopBannerItem". The number prefix keeps the two groups in separate ranges.
        int idx = 1;
        // The second counter, kept apart from idx so server and quest-derived items sort after the
        // fixed local banners.
        int idx2 = 101;

        // Filled by the getEventBanner request that Initialize sends before calling this method.
        BannerInfo[] infos = DataManager.gameinfo.banner;
        // With no banner list, the loop below runs zero times and only the locally built banners
        // appear.
        if(infos == null) {
            infos = new BannerInfo[0];
        }

        // 重複してバナーを出さないようにチェック
        bool isCoverEventBanner = false;
        // Set while scanning the server list, when a cover event banner passes the time checks and
        // the cover is open. It stops the local cover fallback further down.
        bool isSpecialQuestBanner = false;
        // Set when the server list holds a SpecialQuest banner past its time checks. It stops the
        // local special quest fallback.
        bool isConquestBanner = false;
        // Set when the server list holds a Conquest banner past its time checks. It stops the
        // local conquest fallback.
        bool isExpBonusBanner = false;
        // Every banner below is added as a child of this table object.
        GameObject prefab_null = _nullEventBanner.gameObject;
        // The prefabs are loaded lazily, at most once per call, the first time a banner of that
        // kind is built. Later banners reuse the loaded reference.
        GameObject prefab_item_simpleTex = null;
        GameObject prefab_item_common = null;
        GameObject prefab_item_conquest = null;
        GameObject prefab_item_expup = null;
        GameObject prefab_item_raid_boss = null;
        // The EXP bonus banner is built locally from navigation data, so it shows even when the
        // server list has none. Start and end of 0 mean no time limit.
        if(!isExpBonusBanner && DataManager.navigation != null && DataManager.navigation.data != null && DataManager.navigation.data.exp_bonus != null && DataManager.navigation.data.exp_bonus.isValid()){
            BannerInfo info = new BannerInfo();
            info.type = BannerType.ExpUp;
            info.name = "banner_ExpUp_01";
            info.start = 0;
            info.end = 0;

            if(prefab_item_expup == null) {
                prefab_item_expup = Resources.Load("2D/Prefab/NetEvent/TopBanner_ExpUp") as GameObject;
            }
            // NGUITools.AddChild creates a copy of the prefab under the table, so the prefab
            // itself is never changed.
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_expup);
            // The post-increment names this item from the current value and then moves on. The
            // first local banner is "001" and the next one uses 2.
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerExpUp banner = item.GetComponent<TopBannerExpUp>();
            // The EXP bonus component takes no fourth flag, unlike TopBannerItem.
            banner.Initialize(this.gameObject, _dummyBannerTex, info);
        }

        // おしらせばなー
        if(DataManager.navigation != null && DataManager.navigation.data != null && DataManager.navigation.data.view) {

            // The information banner's name is the image name taken from the navigation data.
            BannerInfo info = new BannerInfo();
            info.type = BannerType.Information;
            info.name = DataManager.navigation.data.img;

            if(prefab_item_simpleTex == null) {
                prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
            }
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerItem banner = item.GetComponent<TopBannerItem>();
            // This is the only TopBannerItem in the method built with true as the last argument.
            banner.Initialize(this.gameObject, _dummyBannerTex, info, true);
        }

        // メインクエストばなー
        QuestDigest next = DataManager.quest.nextMainQuest;
        // With no next main quest, this banner is skipped entirely.
        if(next != null) {
            daAreaInfo area = DataManager.map.getAreaInfo(next.area_id);
            daPlaceInfo place = area.getPlace(next.place_id);

            // The banner is built only when both the area and the place resolve.
            if(area != null && place != null) {
                bool isPlayable = DataManager.quest.isPlayable(next.quest_id);
                bool isAreaCapped = area.isCapped;
                // A playable quest in an uncapped area gets the banner. A capped area hides it
                // even when the quest is playable.
                if(isPlayable && isAreaCapped == false) {
                    if(prefab_item_simpleTex == null) {
                        prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
                    }

                    GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
                    item.name = string.Format("{0:D3}_TopBannerItem", idx++);

                    TopBannerItem banner = item.GetComponent<TopBannerItem>();
                    BannerInfo info = new BannerInfo();
                    info.type = BannerType.MainStory;

                    // This banner uses its own texture instead of the placeholder, and no name is
                    // set on its info.
                    Texture2D tex = Resources.Load("2D/Texture/Map/banner_mainquest_home") as Texture2D;
                    banner.Initialize(this.gameObject, tex, info, false);
                    // Created hidden and with its button disabled. It becomes visible and tappable
                    // only when a tab selection in updateBanner enables it.
                    banner._nullBanner.SetActive( false );
                    // The button is taken from the item root, which is also the object
                    // SetBannerEnable changes later.
                    UIButton button = item.GetComponent<UIButton>();
                    if(button != null) {
                        button.isEnabled = false;
                    }
                }
            }
        }

        // キャラクタークエストバナー
        if(PanelCharaQuestJump.HaveCharaQuests()) {

            // Built only while HaveCharaQuests reports character quests. Start and end of 0 keep
            // it untimed.
            BannerInfo info = new BannerInfo();
            info.type = BannerType.CharaQuestJump;
            info.name = "banner_CharacterQuest";
            info.start = 0;
            info.end = 0;

            if(prefab_item_simpleTex == null) {
                prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
            }
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerItem banner = item.GetComponent<TopBannerItem>();
            banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
        }

        // Door Uzu Banner
        if (daUzu.IsUzuOpen())
        {

            // The current server time is passed to IsSomeUzuAppear, so the banner appears only
            // while some Uzu is active at that moment.
            int uzuServerTime = DataManager.getServerTime();

            if (DataManager.Uzu != null && DataManager.Uzu.IsSomeUzuAppear(uzuServerTime))
            {
                BannerInfo info = new BannerInfo();
                info.type = BannerType.Uzu;
                // The banner name comes from daUzu, and its tap handler in SelectBanner falls back
                // to the how-to-use page when url is null.
                info.name = daUzu.UzuBannerName;
                info.start = 0;
                info.end = 0;

                // Server time in milliseconds is added as a "v" parameter so each open gets a
                // distinct URL, e.g. "?v=1700000000123".
                string webUrlScheduleParm = "?v=" + DataManager.getServerTimeMsec().ToString();

                // The schedule address plus the time parameter is stored on the banner and opened
                // through ShowWebDialog when tapped.
                info.url = daUzu.WebURLSchedule + webUrlScheduleParm;

                if (prefab_item_simpleTex == null)
                {
                    prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
                }
                GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
                item.name = string.Format("{0:D3}_TopBannerItem", idx++);

                TopBannerItem banner = item.GetComponent<TopBannerItem>();
                banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
            }
            
        }

        // チュートリアル ガチャ券交換所バナー
        if(DataManager.user.player.GetItemNum(ItemCode.TICKET_04) > 0) {
            BannerInfo info = new BannerInfo();
            info.type = BannerType.Information;
            info.name = "beginner_ssr_exchange";
            // A relative path. ShowWebDialog resolves it through getWebURL because it contains no
            // http or https scheme.
            info.url = "web/exchange";
            if(prefab_item_simpleTex == null) {
                prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
            }
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerItem banner = item.GetComponent<TopBannerItem>();
            banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
        } else if(DataManager.user.player.startsale_expire > DataManager.getServerTime()) {
            // チュートリアル スターターパック
            BannerInfo info = new BannerInfo();
            info.type = BannerType.Information;
            info.name = "beginner_campagin";
            info.url = "web/exchange/beginner";
            if(prefab_item_simpleTex == null) {
                prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
            }
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerItem banner = item.GetComponent<TopBannerItem>();
            banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
        }

        // 次元のフラグメント   
        if(DataManager.user.player.GetItemNum(ItemCode.TICKET_05) > 0) {
            BannerInfo info = new BannerInfo();
            info.type = BannerType.Information;
            info.name = "banner_ssr_exchange2";
            info.url = "web/exchange2";
            if(prefab_item_simpleTex == null) {
                prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
            }
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerItem banner = item.GetComponent<TopBannerItem>();
            banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
        }

        // 討伐戦交換所バナー
        if(DataManager.getServerTime() < DataManager.gameinfo.subjugation_shop_banner) {
            BannerInfo info = new BannerInfo();
            info.type = BannerType.ConquestShop;
            info.name = "ToubatsuShop_home";
            info.end = DataManager.gameinfo.subjugation_shop_banner;
            if(prefab_item_simpleTex == null) {
                prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
            }
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
            // Uses idx2, so the conquest shop item sorts with the 1xx group rather than with the
            // local banners.
            item.name = string.Format("{0:D3}_TopBannerItem", idx2++);

            TopBannerItem banner = item.GetComponent<TopBannerItem>();
            banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
        }

        // レイドバナー
        if(DataManager.gameinfo.raid.isOpen) {
            // イベント実行中orイベント後のいずれか
            bool listEnable = false;
            // A null raid object leaves listEnable false, so the banner then depends only on the
            // close time.
            if(DataManager.raid != null) {
                listEnable = DataManager.raid.listEnable;
            }

            // レイドボス討伐イベント終了判定
            bool after_raid = (DataManager.getServerTime() >= DataManager.gameinfo.raid.close);
            if(listEnable || (after_raid == false)) {
                BannerInfo info = new BannerInfo();
                info.type = BannerType.RaidBoss;
                // No name, because the boss icon prefab supplies its own art. The start and end
                // come from the raid config, not from the server list.
                info.name = null;
                info.start = DataManager.gameinfo.raid.event_start;
                info.end = DataManager.gameinfo.raid.event_end;

                if(prefab_item_raid_boss == null) {
                    prefab_item_raid_boss = Resources.Load("2D/Prefab/NetEvent/Button_BossIcon_Home") as GameObject;
                }

                // The raid item uses the boss icon prefab, which also carries RaidBossIcon and
                // TopBannerItem.
                GameObject item = NGUITools.AddChild(prefab_null, prefab_item_raid_boss);
                // Same numbering as the other fixed banners, with the increment written
                // separately.
                item.name = string.Format("{0:D3}_TopBannerItem", idx);
                idx++;

                TopBannerItem banner = item.GetComponent<TopBannerItem>();
                banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
                // Hidden until a tab selection shows it.
                banner._nullBanner.SetActive( false );

                // The icon is initialised with this panel after the banner, on the same item.
                RaidBossIcon icon = item.GetComponent<RaidBossIcon>();
                icon.Initialize(this.gameObject);
            }
        }

        // ばなー並び順を整える
        foreach(BannerInfo info in infos) {
            TopBannerItem banner = null;

            // タイプが未設定
            if(info.type == BannerType.Unknown) {
                // Entries with no type cannot be routed by SelectBanner, so they never become
                // items.
                continue;
            }

            // ミッションは表示しない
            if(info.type == BannerType.Mission) {
                continue;
            }

            // 日時指定（時間がきていない）
            if(info.start > 0 && (DataManager.getServerTime() < info.start)) {
                continue;
            }

            // 日時指定（時間が過ぎた）
            if(info.end > 0 && (DataManager.getServerTime() > info.end)) {
                continue;
            }

            // 年代記イベと既存情報が重複してしまうので回避チェック
            if(info.type == BannerType.CompMapEvent) {
                if(DataManager.cover.isOpen == false) {
                    continue;
                }
                // 既にイベント情報がある場合よせられる
                isCoverEventBanner = true;
            }

            // レイドボス討伐イベント
            if(info.type == BannerType.RaidBoss) {
                // 表示が被るので上書き。。。
                info.start = DataManager.gameinfo.raid.event_start;
                info.end = DataManager.gameinfo.raid.event_end;
            }

            // 討伐戦イベント
            if(info.type == BannerType.Conquest) {
                // Marked before the conquest dates are read, so the local conquest fallback is
                // skipped even if this entry is later dropped by the target mask.
                isConquestBanner = true;

                if(DataManager.conquest != null && DataManager.conquest.isConquestPlayable()) {
                    // The server name is replaced only while the conquest is playable. Otherwise
                    // the server-provided name stays.
                    info.name = "banner_Conquest_01";
                }
                // Both dates are replaced by the conquest's own dates, not the banner list's.
                info.start = DataManager.conquest.getConquestStartDate();
                info.end = DataManager.conquest.getConquestEndDate(); 
            }

            // スペシャルクエスト
            if(info.type == BannerType.SpecialQuest) {
                // Marked before the target filter, so a special quest banner for another client
                // still stops the local special quest banner.
                isSpecialQuestBanner = true;
            }

            // please filter
            int tg = (int)info.target;
            // For example, target 0x03 & 0x02 gives 2 and the entry is kept, while target 0x01
            // gives 0 and it is skipped. Target 0 is always kept.
            if(tg != 0 && (tg & targetFlag) == 0) {
                continue;
            }

            // トータルウォービーコンの場合
            if(info.area_id == SeqMap._totalWarAreaID && info.place_id == SeqMap._totalWarTownID) {

                if(prefab_item_simpleTex == null) {
                    prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
                }

                GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
                item.name = string.Format("{0:D3}_TopBannerItem", idx2++);

                banner = item.GetComponent<TopBannerItem>();
                // The beacon banner is built before the request data is read, so it appears even
                // with no requests.
                banner.Initialize(this.gameObject, _dummyBannerTex, info, false);

                // Requests count and pending flag come from the total war data, which must be
                // loaded by now.
                int request_cnt = DataManager.totalwar.data.request_cnt;
                bool can_request = DataManager.totalwar.data.pending;

                int expired_at = DataManager.totalwar.data.expired_at;
                int server_t = DataManager.getServerTime();

                // Seconds until expiry. For example, expired_at 5000 and server time 4800 give
                // 200, so the item is shown. At 0 or below nothing is added.
                int validity_time = expired_at - server_t;

                // The extra item needs requests or a pending flag, and also time left before
                // expiry.
                if(request_cnt > 0 || can_request) {
                    if(validity_time > 0) {
                        GameObject prefab_item_totalwar = Resources.Load("2D/Prefab/NetEvent/TotalWarBannerItem") as GameObject;
                        prefab_item_totalwar.name = string.Format("{0:D3}_TopBannerItem", idx2++);

                        // Added to the same table, where updateBanner finds it by its
                        // TotalWarBannerItem component.
                        GameObject item2 = NGUITools.AddChild(prefab_null, prefab_item_totalwar);
                        TotalWarBannerItem banner2 = item2.GetComponent<TotalWarBannerItem>();
                    }
                }


            }else if(IsEnablePlace(info)) {
                if(prefab_item_simpleTex == null) {
                    prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
                }

                GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
                // Server entries share idx2 with the conquest shop, so their numbers continue from
                // where that item stopped.
                item.name = string.Format("{0:D3}_TopBannerItem", idx2++);

                banner = item.GetComponent<TopBannerItem>();
                banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
            }
                    
        }

        // キャンペーン章から攻略中であればバナー表示
        EpisodeList[] campagnEpisodes = DataManager.episode.getCampaginEpisode();

        // A null chapter list skips the whole campaign block.
        if (campagnEpisodes != null)
        {
            for (int ep_idx = 0; ep_idx < campagnEpisodes.Length; ep_idx++)
            {
                // Hidden chapters add no banners.
                if (campagnEpisodes[ep_idx].hide)
                {
                    continue;
                }

                // Assumes each chapter has at least one episode.
                EpisodeInfo epInfo = campagnEpisodes[ep_idx].episode[0];
                // Only the first episode's quest ids are scanned. A null list adds nothing for
                // that chapter.
                int[] quests = epInfo.quest;
                if (quests != null)
                {
                    for (int q_idx = 0; q_idx < quests.Length; q_idx++)
                    {
                        // Ids with no digest are skipped, so stale quest ids do not stop the loop.
                        QuestDigest chain = DataManager.quest.findDigest(quests[q_idx]);
                        if (chain != null)
                        {
                            daAreaInfo area = DataManager.map.getAreaInfo(chain.area_id);
                            if (area == null)
                            {
                                // A missing area only skips this quest, not the chapter.
                                continue;
                            }

                            daPlaceInfo place = area.getPlace(chain.place_id);
                            if (place == null)
                            {
                                // A missing place also skips only this quest.
                                continue;
                            }

                            bool isPlayable = DataManager.quest.isPlayable(chain.quest_id);
                            bool isPlaceEnable = place.enable;
                            bool isAreaCapped = area.isCapped;
                            // All three must hold: quest playable, place reached, area uncapped.
                            // Any one failing leaves the quest without a banner.
                            if (isPlayable && isPlaceEnable && isAreaCapped == false)
                            {
                                if (prefab_item_common == null)
                                {
                                    // The common prefab carries TopBannerChain rather than
                                    // TopBannerItem, so these items get no placeholder texture.
                                    prefab_item_common = Resources.Load("2D/Prefab/Map/TopBanner_Common") as GameObject;
                                }

                                GameObject item = NGUITools.AddChild(prefab_null, prefab_item_common);
                                // Chain items use idx2, so they sort after the fixed local banners
                                // in the table.
                                item.name = string.Format("{0:D3}_TopBannerItem", idx2++);
                                TopBannerChain banner = item.GetComponent<TopBannerChain>();

                                BannerInfo info = new BannerInfo();
                                info.type = BannerType.ChainQuest;
                                info.quest_id = chain.quest_id;
                                info.area_id = chain.area_id;
                                info.place_id = chain.place_id;

                                // The chain banner reads its quest, area and place from this info.
                                banner.Initialize(this.gameObject, info);
                                // Chain banners start hidden and disabled. The chain tab toggle or
                                // the quest tab reveals them.
                                banner._nullBanner.SetActive(false);
                                // GetComponent on the chain component looks at its own GameObject,
                                // which is the item root.
                                UIButton button = banner.GetComponent<UIButton>();
                                if (button != null)
                                {
                                    // Disabled here. The chain tab toggle or the Quest tab enables
                                    // it again.
                                    button.isEnabled = false;
                                }


                            }
                        }
                    }
                }

            }
        }

        // サイドストーリー章から攻略中であればバナー表示
        EpisodeList[] sideStoryEpisodes = DataManager.episode.getSideStoryEpisode();

        if (sideStoryEpisodes != null)
        {
            for (int ep_idx = 0; ep_idx < sideStoryEpisodes.Length; ep_idx++)
            {
                if (sideStoryEpisodes[ep_idx].hide)
                {
                    continue;
                }

                // As in the campaign block, only the first episode of each chapter is read.
                EpisodeInfo epInfo = sideStoryEpisodes[ep_idx].episode[0];
                int[] quests = epInfo.quest;
                if (quests != null)
                {
                    for (int q_idx = 0; q_idx < quests.Length; q_idx++)
                    {
                        QuestDigest chain = DataManager.quest.findDigest(quests[q_idx]);
                        if (chain != null)
                        {
                            daAreaInfo area = DataManager.map.getAreaInfo(chain.area_id);
                            if (area == null)
                            {
                                continue;
                            }

                            daPlaceInfo place = area.getPlace(chain.place_id);
                            if (place == null)
                            {
                                continue;
                            }

                            bool isPlayable = DataManager.quest.isPlayable(chain.quest_id);
                            bool isPlaceEnable = place.enable;
                            bool isAreaCapped = area.isCapped;
                            // Same three conditions as the campaign block.
                            if (isPlayable && isPlaceEnable && isAreaCapped == false)
                            {
                                if (prefab_item_common == null)
                                {
                                    prefab_item_common = Resources.Load("2D/Prefab/Map/TopBanner_Common") as GameObject;
                                }

                                GameObject item = NGUITools.AddChild(prefab_null, prefab_item_common);
                                item.name = string.Format("{0:D3}_TopBannerItem", idx2++);
                                TopBannerChain banner = item.GetComponent<TopBannerChain>();

                                BannerInfo info = new BannerInfo();
                                // The SideStory type is what SelectSideStoryTab and
                                // finishStoryBannerAnimation look for.
                                info.type = BannerType.SideStory;
                                info.quest_id = chain.quest_id;
                                info.area_id = chain.area_id;
                                info.place_id = chain.place_id;

                                banner.Initialize(this.gameObject, info);
                                // Hidden until the side story toggle or the Quest tab shows it.
                                banner._nullBanner.SetActive(false);
                                UIButton button = banner.GetComponent<UIButton>();
                                if (button != null)
                                {
                                    button.isEnabled = false;
                                }
                            }
                        }
                    }
                }

            }
        }

        // コラボストーリー章から攻略中であればバナー表示
        EpisodeList[] collaboEpisodes = DataManager.episode.getCollaboStoryEpisode();

        // Collabo chapters produce CollaboStory banners under the same rules, plus the collabo
        // flag check.
        if (collaboEpisodes != null)
        {
            for (int ep_idx = 0; ep_idx < collaboEpisodes.Length; ep_idx++)
            {
                // Collabo chapters must also carry the collabo flag, on top of not being hidden.
                if (collaboEpisodes[ep_idx].hide || !collaboEpisodes[ep_idx].collabo)
                {
                    continue;
                }

                EpisodeInfo epInfo = collaboEpisodes[ep_idx].episode[0];
                int[] quests = epInfo.quest;
                if (quests != null)
                {
                    for (int q_idx = 0; q_idx < quests.Length; q_idx++)
                    {
                        QuestDigest chain = DataManager.quest.findDigest(quests[q_idx]);
                        if (chain != null)
                        {
                            daAreaInfo area = DataManager.map.getAreaInfo(chain.area_id);
                            if (area == null)
                            {
                                continue;
                            }

                            daPlaceInfo place = area.getPlace(chain.place_id);
                            if (place == null)
                            {
                                continue;
                            }

                            bool isPlayable = DataManager.quest.isPlayable(chain.quest_id);
                            bool isPlaceEnable = place.enable;
                            bool isAreaCapped = area.isCapped;
                            if (isPlayable && isPlaceEnable && isAreaCapped == false)
                            {
                                if (prefab_item_common == null)
                                {
                                    prefab_item_common = Resources.Load("2D/Prefab/Map/TopBanner_Common") as GameObject;
                                }

                                GameObject item = NGUITools.AddChild(prefab_null, prefab_item_common);
                                item.name = string.Format("{0:D3}_TopBannerItem", idx2++);
                                TopBannerChain banner = item.GetComponent<TopBannerChain>();

                                BannerInfo info = new BannerInfo();
                                // CollaboStory items show on the Quest tab but are not touched by
                                // either chain or side story toggle.
                                info.type = BannerType.CollaboStory;
                                info.quest_id = chain.quest_id;
                                info.area_id = chain.area_id;
                                info.place_id = chain.place_id;

                                banner.Initialize(this.gameObject, info);
                                banner._nullBanner.SetActive(false);
                                UIButton button = banner.GetComponent<UIButton>();
                                if (button != null)
                                {
                                    button.isEnabled = false;
                                }

                            }
                        }
                    }
                }

            }
        }


        // 年代記イベント
        if(!isCoverEventBanner && DataManager.gameinfo.cover.isOpen) {
            // Fallback cover banner, built only when no server cover banner set the flag and the
            // cover event is open.
            BannerInfo info = new BannerInfo();
            info.type = BannerType.CompMapEvent;
            info.name = "banner_travel_event_01";
            // Times come from the cover's distribution window, not from an event window.
            info.start = DataManager.gameinfo.cover.dist_start;
            info.end = DataManager.gameinfo.cover.dist_end;

            if(prefab_item_simpleTex == null) {
                prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
            }

            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
            // Uses idx, so it sorts among the local banners even though it is built after the
            // server entries.
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerItem banner = item.GetComponent<TopBannerItem>();
            banner.Initialize(this.gameObject, _dummyBannerTex, info, false);
        }

        // 討伐戦
        if(!isConquestBanner && DataManager.conquest != null && DataManager.conquest.isConquestPlayable()) {
            BannerInfo info = new BannerInfo();
            info.type = BannerType.Conquest;
            info.name = DataManager.conquest.isDusk() ? "banner_Conquest_01" : "banner_Conquest_01";
            info.start = DataManager.conquest.getConquestStartDate();
            info.end = DataManager.conquest.getConquestEndDate();
            if(prefab_item_conquest == null) {
                // Uses the dedicated conquest prefab, which carries TopBannerConquest.
                prefab_item_conquest = Resources.Load("2D/Prefab/NetEvent/TopBanner_Conquest") as GameObject;
            }
            GameObject item = NGUITools.AddChild(prefab_null, prefab_item_conquest);
            item.name = string.Format("{0:D3}_TopBannerItem", idx++);

            TopBannerConquest banner = item.GetComponent<TopBannerConquest>();
            // TopBannerConquest takes the placeholder texture and the info, with no fourth flag.
            banner.Initialize(this.gameObject, _dummyBannerTex, info);
        }


        // スペシャルクエスト
        if(!isSpecialQuestBanner) {
            // The fallback picks the first quest of type Other, and only when the list is
            // non-empty.
            QuestCurrent[] otherQuests = DataManager.quest.getAllQuest(QuestType.Other);
            if(otherQuests.Length > 0) {
                QuestDigest quest = DataManager.quest.findDigest(otherQuests[0].id);

                // A missing digest leaves no special quest banner, even though such a quest
                // exists.
                if(quest != null) {
                    BannerInfo info = new BannerInfo();
                    info.type = BannerType.SpecialQuest;
                    info.quest_id = quest.quest_id;
                    info.name = "banner_SpecialQuest_01";
                    // Start and end come from the current quest entry, so the banner's time limit
                    // follows that quest.
                    info.start = otherQuests[0].start;
                    info.end = otherQuests[0].end;
                    info.area_id = quest.area_id;
                    info.place_id = quest.place_id;

                    if(prefab_item_simpleTex == null) {
                        prefab_item_simpleTex = Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject;
                    }

                    GameObject item = NGUITools.AddChild(prefab_null, prefab_item_simpleTex);
                    item.name = string.Format("{0:D3}_TopBannerItem", idx++);

                    TopBannerItem banner = item.GetComponent<TopBannerItem>();
                    banner.Initialize(this.gameObject, _dummyBannerTex, info, false);

                }
            }
        }

        // バナーを並べ直す
        _nullEventBanner.Reposition();
    }

    // ワールドが選ばれたのでワールドマップを生成する
    public void SelectWorld(int worldID)
    {
        // 不正なワールド番号の場合の対応
        if(worldID <= 0) {
            // For example, 0 becomes 1. Unlike SaveLastWorldId, this does not write the corrected
            // value back to SeqMap.
            worldID = 1;
        }

        // 指定のワールドを生成させる
        _panelMap.CreateMap(worldID);

        // 名前を設定
        daWorldInfo info = DataManager.map.getWorldInfo(worldID);
        // The world name is taken from map data when it exists.
        if(info != null) {
            _homeName.text = info.name;
        }else{
            // エラー文字入れておく
            _homeName.text = "エリア選択";
        }

        // 読み込みが済んでいたら遷移を終える
        bool isReady = _panelMap.IsMapReady();
        // When the map is ready, the transition ends here and _state is left unchanged, so a later
        // world switch keeps Update.
        if(isReady) {
            SequenceManager.FinishTransition();
            _panelWorldList.Swipe(PanelWorldList.SwipeState.Out);
        }else{
            // When not ready, Update polls IsMapReady and finishes the transition.
            _state = HomeState.LoadWait;
        }
    }

    // エリア選択（指定エリアのタウン選択へ）
    public void SelectArea(int areaID)
    {
        // Areas above the player's level show a dialog instead of changing state. An unknown area
        // (null info) passes through and is selected.
        daAreaInfo areaInfo = DataManager.map.getAreaInfo(areaID);
        // For example, rank 20 with player level 19 shows the dialog, while level 20 passes and
        // selects the area.
        if(areaInfo != null && areaInfo.rank > DataManager.user.player.lv) {
            // Green colour tag around the required rank. "[-]" ends the colour.
            string sentence = "次章はプレイヤーランク" + NGUIFontColorTag.green + areaInfo.rank + "[-]にてプレイ可能になります。\n\n";
            // The message continues over several appended lines, ending with advice to rank up
            // through free and event quests.
            sentence += "フリークエストやイベントクエストでランクアップして\n";
            sentence += "次なる物語へと進みましょう！";
            // Must come before SetCommonDialog, since _commonDialog is null until this creates it.
            CreateCommonDialog();
            // The callback runs when the dialog is closed. It plays a sound, dismisses the dialog
            // and frees the single dialog slot.
            _commonDialog.SetCommonDialog(new Action<bool>(
                (bool ret) => {
                    // The dialog can outlive this panel. The null check keeps a destroyed panel
                    // from touching its fields.
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if(this == null){
                        return;
                    }
                    SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                    _commonDialog.Dismiss(true);
                    // Cleared so CreateCommonDialog can open a new dialog later. That method
                    // asserts none is open.
                    _commonDialog = null;
                }), PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution",
                sentence, true, false );
            // The single button is labelled OK.
            _commonDialog.SetOKButtonTxt( "OK" );
        }else{
            // エリア選択開始
            _selectedArea = areaID;
            // The state change is last, so the sequence sees SelectArea only after _selectedArea
            // is set.
            _state = HomeState.SelectArea;
        }
    }

    // コンクエスト用エリア選択
    public void SelectConquestArea(int areaID)
    {
        // Conquest areas skip the rank check that SelectArea applies.
        _selectedArea = areaID;
        _state = HomeState.SelectArea;
    }

    // 年代記イベント
    private void SelectEventArea()
    {
        // 一応ですが、終了しているかチェック
        if(DataManager.gameinfo.cover.event_end < DataManager.getServerTime() && DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
            // The ended message shows when event_end has passed but dist_end has not. For example,
            // event_end 100, dist_end 200 and server time 150 give the message.
            SequenceManager.SetErrorWindow(res => { }, "戦の年代記イベントは終了しました", "OK", null);
            return;
        }
        // 年代記イベントの対象エリア
        int areaId = DataManager.gameinfo.cover.area_id;

        // イベント情報
        if(DataManager.cover.point < 0) {
            // ローディング開始
            SequenceManager.ShowProgressIcon(true);

            // A negative point sends the cover data request first. Any other value selects the
            // area at once in the else branch.
            DataManager.accessor.updateCoverData(
                delegate (DP_RESULT ret) {

                    // イベント終了しているかチェック
                    if(DataManager.gameinfo.cover.event_end < DataManager.getServerTime() && DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
                        // The progress icon is hidden on every exit path of the replies, so it
                        // never stays on after a failure.
                        SequenceManager.ShowProgressIcon(false);

                        SequenceManager.SetErrorWindow(res => { }, "戦の年代記イベントは終了しました", "OK", null);
                        return;
                    }

                    // The end check runs before the result check, so an ended event shows the end
                    // message even on a failed reply.
                    if(ret != DP_RESULT.OK) {
                        SequenceManager.ShowProgressIcon(false);

                        // The numeric result code is shown in the message to help identify the
                        // failure.
                        SequenceManager.SetErrorWindow(res => { }, "[D61900]ネットワークエラー[-]\n現在、戦の年代記イベントはプレイできません\n(Err:" + (int)ret + ")", "OK", null);
                        return;
                    }

                    // オープニングを獲得
                    DataManager.accessor.getCoverOpeninng(
                        delegate (DP_RESULT res, daDrama dramaData) {
                        // A failed opening request shows its own result code in the error window.
                        if(res != DP_RESULT.OK) {
                            SequenceManager.ShowProgressIcon(false);

                            SequenceManager.SetErrorWindow(res2 => { }, "[D61900]ネットワークエラー[-]\n現在、戦の年代記イベントはプレイできません\n(Err:" + (int)res + ")", "OK", null);
                            return;
                        }

                        // ローディング終了
                        SequenceManager.ShowProgressIcon(false);

                        // Checked only after the progress icon is hidden, so the icon never stays
                        // on even if the panel is gone.
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if(this == null) {
                            return;
                        }
                        // ドラマの受け渡し
                        SeqEvent.SetDramaInfo(dramaData, "Map");

                        // エリアがあれば指定
                        SeqMap._currentAreaID = areaId;
                        // -1 clears the remembered area so the map does not restore an old one.
                        SeqMap._lastAreaID = -1;
                        // Together with the area id, this points the map at the area view once the
                        // drama ends.
                        SeqMap._currentMapType = SeqMap.MapType.Area;

                        // ドラマがあればそちらを再生する
                        _state = HomeState.CoverOpeningDrama;
                    }

                );

                    // Set in the cover data reply after the opening request has been issued.
                    _state = HomeState.CoverDramaLoading;
                }
            );

            // Set synchronously. The reply callbacks move the state forward from here.
            _state = HomeState.CoverInfoUpdate;

        }else{
            // The data is already loaded, so the cover area is selected directly and no drama is
            // requested.
            _selectedArea = areaId;
            // Clears the remembered area as in the drama path.
            SeqMap._lastAreaID = -1;
            _state = HomeState.SelectArea;
        }


    }

    // プレゼント
    private void SelectPresent()
    {
        SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
        // The sequence reads this and opens the present screen.
        _state = HomeState.SelectPresent;
    }

    // バナータブ
    private void SelectPullTab()
    {
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        // Brings in the world list with the current world selected.
        _panelWorldList.BringIn(SeqMap._currentWorldID);
    }

    // ナビゲーションに合わせてタブを開く
    private void SetNavigationTab()
    {
        // With no navigation data at all, the Event tab is used.
        if(DataManager.navigation != null && DataManager.navigation.data != null) {
            // The navigation's event flag picks between the two tabs.
            if(DataManager.navigation.data.isEvent) {
                OnTapTab(BannerTabType.BannerTab_Event);
            }else {
                OnTapTab(BannerTabType.BannerTab_Quest);
            }
        }else{
            OnTapTab(BannerTabType.BannerTab_Event);
        }
    }

    // 初期値に戻す
    private void ResetBannerPosition()
    {

        // バナーが初期値の場合
        if(_currentTabType == BannerTabType.BannerTab_Null) {
            // 次のメインクエストを探す
            QuestDigest next = DataManager.quest.nextMainQuest;
            // そもそもメインクエストがない場合、ナビ優先
            if(next == null)
            {
                // With no next main quest, the tab follows the navigation.
                SetNavigationTab();
            } else {
                // 次のクエストが1節目の場合はメインクエストへ
                EpisodeDesc desc = DataManager.episode.getEpisodeDesc(next.quest_id);
                // For example, desc index 1 opens the Quest tab, while index 2 or a null
                // description follows the navigation.
                if(desc != null && desc.index < 2) {
                    OnTapTab(BannerTabType.BannerTab_Quest);
                }else{
                    // 1節以外はナビ優先
                    SetNavigationTab();
                }
            }
        }else{
            // 既に何かが設定されている場合そのままキープ
            updateBanner(_currentTabType);
        }
        // Lays out the table again after visibility may have changed.
        _nullEventBanner.Reposition();
    }

    // お知らせ
    private void SelectNavigation()
    {
        // Does nothing without navigation data, not even the sound.
        if(DataManager.navigation != null && DataManager.navigation.data != null) {
            SoundManager.GetSePlayer().PlaySE("SE_FIX");
            // The navigation's URL goes through ShowWebDialog, which resolves relative paths.
            ShowWebDialog("【Information】", DataManager.navigation.data.url);
        }
    }

    // バナー選択
    private void SelectBanner(BannerInfo info)
    {
        // Reset first. Only the story and quest cases set it back to true.
        SeqMap._isArea = false;
        // The confirm sound plays for every banner type, including those that only show an error.
        SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
        switch(info.type) {
            // Opens the lottery tied to a place only when the area is enabled and uncapped and the
            // place is enabled. Any failure, or area_id 0 or less, falls back to global mode.
            case BannerType.Gacha:
                bool areaSet = false;
                // Area 0 or below, or a negative place, skips the lookup. Place 0 is allowed.
                if(info.area_id > 0 && info.place_id >= 0) {
                    daAreaInfo gachaArea = DataManager.map.getAreaInfo(info.area_id);
                    if(gachaArea != null && gachaArea.enable && gachaArea.isCapped == false) {
                        daPlaceInfo gachaPlace = gachaArea.getPlace(info.place_id);
                        if(gachaPlace != null && gachaPlace.enable) {
                            // Lottery opens tied to the banner's area and place only when every
                            // check above passed.
                            SeqLottery.SetAreaPlaceMode(info.area_id, info.place_id);
                            areaSet = true;
                        }
                    }
                }
                if(!areaSet) {
                    // Any failed check falls back to the global lottery instead of blocking the
                    // tap.
                    SeqLottery.SetGlobalMode();
                }
                // Leaves the home screen directly, without going through _state.
                SequenceManager.ChangeSequence( "Lottery" );
                break;

            case BannerType.CompMapEvent:
                // 年代記イベント
                if(DataManager.cover.isPlayable) {
                    // A playable cover goes into the event flow. Otherwise only an information
                    // page is shown.
                    SelectEventArea();
                }else{
                    // Without a URL on the banner, the default cover page is used.
                    string coverUrl = info.url != null ? info.url : DataManager.accessor.getWebURL("web/cover");
                    // The page opens in an in-game web dialog.
                    ShowWebDialog( "【戦の年代記イベント情報！】", coverUrl );
                }
                break;

            case BannerType.RaidBoss:
                // 魔神討伐
                if(!DataManager.gameinfo.raid.isOpen) {

                    // Only one common dialog may exist, so it is created before its text and
                    // callback are set.
                    CreateCommonDialog();
                    // Picks the "wait for start" text before the event, and the "ended" text
                    // otherwise.
                    string s = DataManager.gameinfo.raid.isBefore ?
                        "魔神討伐イベント開催まで\nしばらくお待ちください" :
                            "魔神討伐イベントは終了しました";

                    _commonDialog.SetCommonDialog(
                        new Action<bool>(
                            (bool result) => {
                                // Same guard as the other dialog callbacks. The dialog can outlive
                                // the panel.
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if(this == null){
                                    return;
                                }
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                _commonDialog.Dismiss(true);
                                _commonDialog = null;
                            }), PanelCommonDialog.TitleType.None, string.Empty,
                        s,
                        true, false );
                    // Labels the only button. The return below ends handling without selecting a
                    // town.
                    _commonDialog.SetOKButtonTxt( "OK" );
                    return;
                }

                // Raid entry skips area selection. The town is set to the raid town and area -1.
                PanelTown._isRaidBannerSelect = true;
                // エリアは指定しない
                SeqMap._currentAreaID = -1;
                // The raid town id is a fixed value held by SeqMap.
                SeqMap._currentTownID = SeqMap._raidBossTownID;
                // State changes last, after the SeqMap ids are set.
                _state = HomeState.SelectBanner;
                break;

            case BannerType.Conquest:
                // 討伐戦
                if(DataManager.conquest != null && !DataManager.conquest.isConquestPlayable()) {

                    bool isBefore = false;
                    // isBefore stays false when there is no current event data, which picks the
                    // "ended" text.
                    if(DataManager.conquest.getCurrentCoquestEventData() != null) {
                        isBefore = DataManager.conquest.getCurrentCoquestEventData().isBefore;
                    }
                    CreateCommonDialog();
                    _commonDialog.SetCommonDialog(
                        new Action<bool>(
                            (bool result) => {
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if(this == null){
                                    return;
                                }
                                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                _commonDialog.Dismiss(true);
                                _commonDialog = null;
                            }), PanelCommonDialog.TitleType.None, string.Empty,
                        (isBefore) ? "討伐戦イベント開催まで\nしばらくお待ちください" : "討伐戦イベントは終了しました",
                        true, false);
                    _commonDialog.SetOKButtonTxt("OK");
                }else{

                    // The server decides entry. OK selects the conquest town. Two error codes show
                    // dialogs, and any other result only hides the progress icon.
                    DataManager.accessor.conquestCheck(res => {

                        if(res == DP_RESULT.OK) {
                            // Area -1 and the fixed conquest town skip area selection, as for the
                            // raid.
                            SeqMap._currentAreaID = -1;
                            SeqMap._currentTownID = SeqMap._conquestTownID;
                            _state = HomeState.SelectBanner;
                        }else if(res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED) {
                             CreateCommonDialog();
                             _commonDialog.SetCommonDialog(
                                new Action<bool>(
                                   (bool result) => {
                                     DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                    if(this == null){
                                        return;
                                    }
                                     SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                     _commonDialog.Dismiss(true);
                                     _commonDialog = null;
                                 }), PanelCommonDialog.TitleType.None, string.Empty,
                                "現在、討伐戦イベントは開催していません。", true, false );
                             _commonDialog.SetOKButtonTxt( "OK" );

                        }else if(res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED) {
                             CreateCommonDialog();
                             _commonDialog.SetCommonDialog(
                                    new Action<bool>(
                                      (bool result) => {
                                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                    if(this == null){
                                        return;
                                    }
                                          SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                                           _commonDialog.Dismiss(true);
                                          _commonDialog = null;
                                     }), PanelCommonDialog.TitleType.None, string.Empty,
                                "討伐戦イベントの参加条件を満たしていません。\n指定のクエストをクリアして\n討伐戦の参加条件を満たしてください。", true, false );
                              _commonDialog.SetOKButtonTxt( "OK" );
                        }

                        // Hidden after every result, including those that show no dialog.
                        SequenceManager.ShowProgressIcon(false);

                    });
                    // Shown after the request is issued. The reply hides it, so the icon stays on
                    // only while waiting.
                    SequenceManager.ShowProgressIcon(true);
                }
                break;

            // Jumps to the next main quest's place, or to its area when the place is not reached
            // or the quest is a route quest.
            case BannerType.MainStory:
                // メインストーリー先を直接開くバナー


                bool isAreaEventFlagOn = false;

                // Relies on the next main quest existing, as it did when this banner was built.
                QuestDigest next = DataManager.quest.nextMainQuest;

                // The banner's own info is ignored here. The target is worked out again from the
                // current next main quest.
                daAreaInfo areaInfo = DataManager.map.getAreaInfo(next.area_id);
                if(areaInfo == null)
                {
                    // A missing area only asserts and leaves the banner without effect.
                    DebugUtils.Assert(false, "エリアの情報が取得できません");
                    break;
                }

                daPlaceInfo placeInfo = areaInfo.getPlace(next.place_id);
                if(placeInfo == null)
                {
                    DebugUtils.Assert(false, "街の情報が取得できません");
                    break;
                }

                bool isEnable = placeInfo.enable;
                // A disabled place or a route quest sends the player to the area view (town -1)
                // instead of the town.
                if(isEnable == false || next.isRouteQuest == true) {
                    // Either condition sends the player to the area view rather than the town.
                    isAreaEventFlagOn = true;
                }

                if(isEnable == false && isAreaEventFlagOn == false) {
                    // 到達できない場所に行くなら、ここにとどまる。
                    string message = "指定の場所に到達していません";
                    SequenceManager.SetErrorWindow(res => { }, message, "OK", null);
                    break;

                } else{

                    //ここに来るとOKなので、エリアを指定してシーケンス
                    SeqMap._currentWorldID = areaInfo.worldId;

                    // The area always comes from the next quest. Only the town depends on the
                    // flag.
                    SeqMap._currentAreaID = next.area_id;
                    // -1 means area view. Otherwise it is the quest's town.
                    SeqMap._currentTownID = isAreaEventFlagOn ? -1 : next.place_id;

                    // Saved at once so the chosen world survives the sequence change.
                    PlayerPrefs.SetInt("WorldId", areaInfo.worldId);
                    if(isAreaEventFlagOn)
                    {
                        // Tells the map sequence to open the area view.
                        SeqMap._isArea = true;

                        if(next.isRouteQuest== true) {
                            // Route endpoints are stored per area under keys like "LastFrom12" and
                            // "LastTo12", so the area map can restore the route.
                            PlayerPrefs.SetInt("LastFrom" + SeqMap._currentAreaID.ToString(), next.from);
                            // For example, area 12 with from 3 and to 5 stores LastFrom12 = 3 and
                            // LastTo12 = 5.
                            PlayerPrefs.SetInt("LastTo" + SeqMap._currentAreaID.ToString(), next.to);
                        }
                    }else{
                        SeqMap._isArea = false;
                        // The town itself is the start, and -1 means no destination.
                        PlayerPrefs.SetInt("LastFrom" + SeqMap._currentAreaID.ToString(), SeqMap._currentTownID);
                        // The destination is cleared, so only the town is recorded for this area.
                        PlayerPrefs.SetInt("LastTo" + SeqMap._currentAreaID.ToString(), -1);
                    }
                    // State changes after all SeqMap and PlayerPrefs writes.
                    _state = HomeState.SelectBanner;
                }

                break;

            // These types share one path. They jump to the banner's area and place, or to an
            // in-game page when the banner has a URL.
            case BannerType.SpecialQuest:
            case BannerType.ChainQuest:
            case BannerType.SideStory:
            case BannerType.CollaboStory:
            case BannerType.Casino:
                // クエスト先を直接開くバナー
                daAreaInfo areaInfo2 = DataManager.map.getAreaInfo(info.area_id);
                if(areaInfo2 == null)
                {
                    // A missing area only asserts, and nothing changes.
                    DebugUtils.Assert(false, "エリアの情報が取得できません");
                    break;
                }

                daPlaceInfo placeInfo2 = areaInfo2.getPlace(info.place_id);
                if(placeInfo2 == null)
                {
                    DebugUtils.Assert(false, "街の情報が取得できません");
                    break;
                }

                // An unreached place blocks the jump unless the banner targets the whole area.
                if(placeInfo2.enable == false && info.isArea == false)
                {
                    // 到達できない場所に行くなら、ここにとどまる。
                    string message = "指定の場所に到達していません";
                    // The casino and total war beacon get their own texts explaining how to unlock
                    // them. Other places get the generic text.
                    if(info.type == BannerType.Casino) {
                        message = "まだカジノに到達していません\n「副都」で「カジノの噂」をクリアして\nカジノを目指そう！";
                    }else if( info.area_id == SeqMap._totalWarAreaID && info.place_id == SeqMap._totalWarTownID ) {
                        message = "まだ前線基地まで到達していません\n「はじまりの村」で「前線基地へ」をクリアして\n前線基地を目指そう！";
                    }
                    SequenceManager.SetErrorWindow(res => { }, message, "OK", null);
                    break;
                } else{
                    // カジノがOPでない場合回避
                    if(info.type == BannerType.Casino) {
                        // A casino with no quests counts as closed, even though it can be reached.
                        if(placeInfo2.getQuests() == null || placeInfo2.getQuests().Length == 0) {
                            // Reachable but without quests, the casino shows a not-open message
                            // and nothing else changes.
                            SequenceManager.SetErrorWindow(res => { }, "現在カジノは準備中です\n次回の開催をお待ちください", "OK", null);
                            break;
                        }
                    }

                    // 別URLがあったらそちらに飛ばす
                    if(info.url != null) {
                        // A URL on the banner takes priority over the jump, so SeqMap is left
                        // untouched.
                        ShowWebDialog("【クエスト情報】", info.url);
                        break;
                    }

                    if(info.type == BannerType.Casino) {
                        // The casino is always in world 1, at fixed area and town ids.
                        SeqMap._currentWorldID = 1;
                        // The casino uses fixed area and town ids from SeqMap, not the banner's.
                        SeqMap._currentAreaID = SeqMap._casinoAreaID;
                        SeqMap._currentTownID = SeqMap._casinoTownID;
                    }else{
                        //ここに来るとOKなので、エリアを指定してシーケンス
                        SeqMap._currentWorldID = areaInfo2.worldId;
                        SeqMap._currentAreaID = info.area_id;
                        // Area-level banners clear the town with -1, as in the main story path.
                        SeqMap._currentTownID = info.isArea ? -1 : info.place_id;
                    }

                    // Saves the world id taken from the banner's area.
                    PlayerPrefs.SetInt("WorldId", areaInfo2.worldId);
                    if(info.isArea)
                    {
                        // Tells the map sequence to open the area view. No route is recorded.
                        SeqMap._isArea = true;

                    }else{
                        SeqMap._isArea = false;
                        // The town is recorded as the start with no destination, as in the main
                        // story path.
                        PlayerPrefs.SetInt("LastFrom" + SeqMap._currentAreaID.ToString(), SeqMap._currentTownID);
                        PlayerPrefs.SetInt("LastTo" + SeqMap._currentAreaID.ToString(), -1);
                    }
                    // Set only after every check passed and all ids are written.
                    _state = HomeState.SelectBanner;

                }

                break;

            case BannerType.ChainQuestTab:
                // チェインクエストバナーを開くボタン
                SelectChainQuestTab();
                // Toggles the chain quest group open or closed.
                break;

            case BannerType.SideStoryTab:
                // サイドストーリーバナーを開くボタン
                SelectSideStoryTab();
                // Toggles the side story group open or closed.
                break;

            case BannerType.Information:
                // ページを表示するバナー
                int tg = (int)info.target;
                // The target mask is checked again at tap time, with the same rule as when
                // building. For example, target 0x04 & 0x02 is 0, so nothing opens.
                if(tg == 0 || (targetFlag & tg) != 0 ) {
                    // A banner without a URL does nothing beyond the sound.
                    if(info.url != null) {
                        ShowWebDialog("【Information】", info.url);
                    }
                }

                break;

            case BannerType.InfoExt:
                // ページを外部ブラウザで開くバナー
                int tgExt = (int)info.target;
                if(tgExt == 0 || (targetFlag & tgExt) != 0 ) {
                    if(info.url != null) {
                        // Opens the system browser through Unity, leaving the game.
                        Application.OpenURL(info.url);
                    }
                }

                break;
            case BannerType.Shop:
                // Store banners leave the home screen directly.
                SequenceManager.ChangeSequence( "Shop" );
                break;
            case BannerType.Compose:
                // The compose screen opens on its main view.
                SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
                SequenceManager.ChangeSequence( "Compose" );
                break;
            case BannerType.Present:
                SequenceManager.ChangeSequence( "Present" );
                break;
            case BannerType.RingShop:
                // For ring shop banners, area_id carries the ring mode value.
                SeqLottery.SetRingMode( (SeqLottery.RingMode)info.area_id );
                // Lottery opens in the ring mode taken from area_id.
                SequenceManager.ChangeSequence( "Lottery" );
                break;

            case BannerType.ConquestShop:
                // The conquest shop also runs inside the lottery sequence.
                SeqLottery.SetConquestShopMode();
                SequenceManager.ChangeSequence( "Lottery" );
                break;

            case BannerType.ExpUp:
                // Missing navigation or bonus data makes the tap do nothing.
                if(DataManager.navigation == null) {
                    break;
                }
                if(DataManager.navigation.data == null) {
                    break;
                }
                if(DataManager.navigation.data.exp_bonus == null) {
                    break;
                }
                // Only one EXP window at a time. Extra taps are ignored.
                if(_expUpWindow != null) {
                    return;
                }
                // The EXP window shares the dialog parent and expects no common dialog to be open.
                DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");
                if(_nullCommonDialog == null) {
                    // Looked up by name once and cached for later dialogs.
                    _nullCommonDialog = GameObject.Find( "Null_CommonDialog" );
                }
                // The window is added under the dialog parent and named, so it can be found by
                // that name in the hierarchy.
                var itemExpUpWindow = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Map/Panel_ExpUpWindow") as GameObject);
                itemExpUpWindow.name = "Panel_ExpUpWindow";
                _expUpWindow = itemExpUpWindow.GetComponent<ExpUpWindow>();
                // The callback passed here does nothing. The window also receives this panel's
                // object and false.
                _expUpWindow.Initialize(
                    (ret) => {
                    return;
                }, this.gameObject, false
                );
                break;

            case BannerType.CharaQuestJump:
                // The jump itself is handled by the parent through SelectCharaQuestJump.
                SelectCharaQuestJump();
                break;

            case BannerType.Uzu:
                // Uzuのページを表示するバナー
                string src = info.url != null ? info.url : daUzu.WebURLOnlyHowToUse;
                // Shown with the Uzu page title, using the banner URL or the how-to-use page when
                // the URL is null.
                ShowWebDialog(daUzu.WebURLOnlyHowToUseTitle , src);

                break;
        }
    }

    /// <summary>
    /// Toggles chain quest banners. Opening shows and enables them. Closing starts the close
    /// animation and disables them. The flag flips after the loop, so the loop reads the old state.
    /// </summary>
    private void SelectChainQuestTab()
    {
        // banner変更
        foreach(Transform table in _nullEventBanner.children) {
            // Null children are skipped. Only items with a ChainQuest TopBannerChain are changed.
            if(table != null) {
                GameObject item = table.gameObject;
                TopBannerChain banner = item.GetComponent<TopBannerChain>();
                if(banner != null) {
                    if(banner.getBannerType() == BannerType.ChainQuest) {
                        if(_isChainTabOpen) {
                            // Closing only starts the animation and disables the button. The root
                            // stays active here.
                            banner.startAnimation(false);
                            UIButton button = table.gameObject.GetComponent<UIButton>();
                            if(button != null) {
                                button.isEnabled = false;
                            }
                        }else{
                            // The root must be active before the opening animation, or it would
                            // play on a hidden object.
                            banner._nullBanner.SetActive(true);
                            banner.startAnimation(true);
                            UIButton button = table.gameObject.GetComponent<UIButton>();
                            if(button != null) {
                                button.isEnabled = true;
                            }
                        }
                    }
                }
            }
        }

        // open/closeのフラグ
        if(_isChainTabOpen) {
            _isChainTabOpen = false;
        }else{
            _isChainTabOpen = true;
        }
    }

    /// <summary>
    /// Same toggle for side story banners. finishStoryBannerAnimation hides their roots once the
    /// closing animation ends.
    /// </summary>
    private void SelectSideStoryTab()
    {
        // banner変更
        foreach(Transform table in _nullEventBanner.children) {
            if(table != null) {
                GameObject item = table.gameObject;
                TopBannerChain banner = item.GetComponent<TopBannerChain>();
                if(banner != null) {
                    // Only SideStory banners react. CollaboStory ones stay as they are.
                    if(banner.getBannerType() == BannerType.SideStory) {
                        if(_isSideTabOpen) {
                            banner.startAnimation(false);
                            UIButton button = table.gameObject.GetComponent<UIButton>();
                            if(button != null) {
                                button.isEnabled = false;
                            }
                        }else{
                            // The root is activated before the opening animation, as in the chain
                            // toggle.
                            banner._nullBanner.SetActive(true);
                            banner.startAnimation(true);
                            UIButton button = table.gameObject.GetComponent<UIButton>();
                            if(button != null) {
                                button.isEnabled = true;
                            }
                        }
                    }
                }
            }
        }

        // open/closeのフラグ
        if(_isSideTabOpen) {
            _isSideTabOpen = false;
        }else{
            _isSideTabOpen = true;
        }

        // The side story toggle relays out the table immediately.
        _nullEventBanner.Reposition();
    }

    // storyBannerのアニメーション終了イベント
    public void finishStoryBannerAnimation()
    {
        // Hides and disables only SideStory banners, then relays out the table.
        foreach(Transform table in _nullEventBanner.children) {
            if(table != null) {
                GameObject item = table.gameObject;
                TopBannerChain banner = item.GetComponent<TopBannerChain>();
                if(banner != null) {
                    if(banner.getBannerType() == BannerType.SideStory) {
                        // Hiding the root after the close animation lets the table drop the empty
                        // space.
                        banner._nullBanner.SetActive(false);
                        UIButton button = table.gameObject.GetComponent<UIButton>();
                        if(button != null) {
                            button.isEnabled = false;
                        }
                    }
                }
            }
        }
        _nullEventBanner.Reposition();
    }

    // お知らせ
    private void OnTapInformation()
    {
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        // The info page path goes through getWebURL here, so ShowWebDialog sees a resolved
        // address.
        string src = DataManager.accessor.getWebURL("web/info");
        ShowWebDialog( "【お知らせ】", src );
    }

    // 期間限定バナーの数を出す
    private int getLimitedBannerNum()
    {
        // Counts limited banners across all three banner component types.
        int count = 0;
        foreach (Transform table in _nullEventBanner.children) {
            if(table != null) {
                GameObject item = table.gameObject;
                TopBannerItem banner = item.GetComponent<TopBannerItem>();
                TopBannerConquest bannerConq = item.GetComponent<TopBannerConquest>();
                TopBannerExpUp bannerExp = item.GetComponent<TopBannerExpUp>();
                // Each component type is checked on its own, so an item carrying two limited
                // components is counted twice.
                if(banner != null) {
                    if(banner.isLimited()) {
                        count++;
                    }
                }
                if(bannerConq != null) {
                    if(bannerConq.isLimited()) {
                        count++;
                    }
                }
                if(bannerExp != null) {
                    if(bannerExp.isLimited()) {
                        count++;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Moves the collider forward (z -1) when enabled and back to 0 when disabled, so enabled
    /// banners lie in front for touch hits.
    /// </summary>
    private void SetColliderZ(Transform trans, bool enable)
    {
        // A null transform is ignored.
        if(trans == null) {
            return;
        }
        BoxCollider collider = trans.gameObject.GetComponent<BoxCollider>();
        if(collider != null) {
            Vector3 pos = collider.center;
            // For example, a center of (0, 0, 0) becomes (0, 0, -1) when enabled, and goes back to
            // z 0 when disabled. Only z changes.
            pos.z = enable ? -1 : 0;
            collider.center = pos;
        }
    }

    private void SetBannerEnable(Transform trans, bool enable)
    {
        if(trans == null) {
            return;
        }
        // Items without UIButton still have their collider moved.
        UIButton button = trans.gameObject.GetComponent<UIButton>();
        if(button != null) {
            button.isEnabled = enable;
        }
        // The collider follows the button state, so disabled banners sit back at z 0.
        SetColliderZ(trans, enable);
    }

    /// <summary>
    /// Limited banners belong to the Event tab and the rest to the Quest tab. Chain banners show
    /// only on Quest. Total war items show only on Event.
    /// </summary>
    private void updateBanner(BannerTabType type)
    {
        switch(type) {

            // Null changes nothing, so ResetBannerPosition keeps a fresh table as built.
            case BannerTabType.BannerTab_Null:
                return;

            case BannerTabType.BannerTab_Event:
                // Every child is checked for each banner component it carries, and each component
                // decides visibility on its own.
                foreach (Transform table in _nullEventBanner.children) {
                    if(table != null) {
                        GameObject item = table.gameObject;
                        TopBannerItem banner = item.GetComponent<TopBannerItem>();
                        TopBannerChain chainBanner = item.GetComponent<TopBannerChain>();
                        TopBannerConquest bannerConq = item.GetComponent<TopBannerConquest>();
                        TopBannerExpUp bannerExp = item.GetComponent<TopBannerExpUp>();
                        if(banner != null) {
                            // On the Event tab, only limited TopBannerItem banners show and take
                            // taps.
                            if(banner.isLimited()) {
                                banner._nullBanner.SetActive( true );
                                SetBannerEnable(table, true);
                            }else{
                                banner._nullBanner.SetActive( false );
                                SetBannerEnable(table, false);
                            }
                        }
                        if(chainBanner != null) {
                            // Every chain banner, of whatever type, is hidden and disabled on the
                            // Event tab.
                            chainBanner._nullBanner.SetActive( false );
                            SetBannerEnable(table, false);
                        }
                        if(bannerConq != null) {
                            // Conquest banners follow the same limited rule as TopBannerItem.
                            if(bannerConq.isLimited()) {
                                bannerConq._nullBanner.SetActive( true );
                                SetBannerEnable(table, true);
                            }else{
                                bannerConq._nullBanner.SetActive( false );
                                SetBannerEnable(table, false);
                            }
                        }
                        if(bannerExp != null) {
                            // The EXP banner also shows only when limited.
                            if(bannerExp.isLimited()) {
                                bannerExp._nullBanner.SetActive(true);
                                SetBannerEnable(table, true);
                            } else {
                                bannerExp._nullBanner.SetActive(false);
                                SetBannerEnable(table, false);
                            }

                        }
                        TotalWarBannerItem totalWarBanner = item.GetComponent<TotalWarBannerItem>();
                        if(totalWarBanner != null) {
                            // Only the child items are toggled and the collider moved. Its button
                            // is not changed.
                            totalWarBanner._items.SetActive(true);
                            // Brings the total war item's collider forward without changing any
                            // button.
                            SetColliderZ(table, true);
                        }
                    }
                }
                break;

            case BannerTabType.BannerTab_Quest:
                // The Quest tab inverts the limited rule and shows the chain banners.
                foreach (Transform table in _nullEventBanner.children) {
                    if(table != null) {
                        GameObject item = table.gameObject;
                        TopBannerItem banner = item.GetComponent<TopBannerItem>();
                        TopBannerChain chainBanner = item.GetComponent<TopBannerChain>();
                        TopBannerConquest bannerConq = item.GetComponent<TopBannerConquest>();
                        TopBannerExpUp bannerExp = item.GetComponent<TopBannerExpUp>();
                        if(banner != null) {
                            // Non-limited TopBannerItem banners show here, so each such banner
                            // appears on exactly one of the two tabs.
                            if(banner.isLimited() == false) {
                                banner._nullBanner.SetActive( true );
                                SetBannerEnable(table, true);
                            }else{
                                banner._nullBanner.SetActive( false );
                                SetBannerEnable(table, false);
                            }
                        }
                        if(chainBanner != null) {
                            // MainStory, ChainQuest, SideStory and CollaboStory all show on this
                            // tab. The split into two branches does not change the result.
                            if(chainBanner.getBannerType() == BannerType.MainStory) {
                                chainBanner._nullBanner.SetActive( true );
                                SetBannerEnable(table, true);
                            }else if(chainBanner.getBannerType() == BannerType.ChainQuest ||
                                     chainBanner.getBannerType() == BannerType.SideStory ||
                                     chainBanner.getBannerType() == BannerType.CollaboStory) {
                                chainBanner._nullBanner.SetActive( true );
                                SetBannerEnable(table, true);
                            }else{
                                // Chain banner types outside the listed four stay hidden on this
                                // tab.
                                chainBanner._nullBanner.SetActive( false );
                                SetBannerEnable(table, false);
                            }
                        }
                        if(bannerConq != null) {
                            // Limited conquest banners are hidden on the Quest tab.
                            if(bannerConq.isLimited()) {
                                bannerConq._nullBanner.SetActive( false );
                                SetBannerEnable(table, false);
                            }else{
                                bannerConq._nullBanner.SetActive( true );
                                SetBannerEnable(table, true);
                            }
                        }
                        if(bannerExp != null) {
                            // Limited EXP banners are hidden, and unlimited ones show.
                            if(bannerExp.isLimited()) {
                                bannerExp._nullBanner.SetActive(false);
                                SetBannerEnable(table, false);
                            }else{
                                bannerExp._nullBanner.SetActive(true);
                                SetBannerEnable(table, true);
                            }

                        }
                        TotalWarBannerItem totalWarBanner = item.GetComponent<TotalWarBannerItem>();
                        if(totalWarBanner != null) {
                            // Total war items are hidden on the Quest tab and their collider moved
                            // back.
                            totalWarBanner._items.SetActive(false);
                            SetColliderZ(table, false);
                        }
                    }
                }
                break;

            default:
                break;

        }
    }

    private void OnTapTab(BannerTabType type)
    {
        switch(type) {

            // Null never selects a tab.
            case BannerTabType.BannerTab_Null:
                return;

            case BannerTabType.BannerTab_Event:
                // Each real tab has its own handler, which skips a tap on the tab already shown.
                OnTapTabEvent();
                break;

            case BannerTabType.BannerTab_Quest:
                OnTapTabQuest();
                break;

            default:
                break;

        }
    }

    /// <summary>
    /// Re-tapping the current tab does nothing. No sound plays for the first automatic selection
    /// (Null). Both chain toggles reset so the next toggle opens.
    /// </summary>
    private void OnTapTabEvent()
    {
        // A tap on the tab already shown does nothing, not even the sound.
        if(_currentTabType == BannerTabType.BannerTab_Event) {
            return;
        }

        if(_currentTabType != BannerTabType.BannerTab_Null) {
            SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        }

        // Both group toggles reset, matching the table state updateBanner produces.
        _isChainTabOpen = false;
        _isSideTabOpen = false;
        // Visibility is set before SetBannerTab, whose Reposition then lays out the new set.
        updateBanner(BannerTabType.BannerTab_Event);
        SetBannerTab(BannerTabType.BannerTab_Event);
    }

    private void OnTapTabQuest()
    {
        // Same rules as the Event handler, for the Quest tab.
        if(_currentTabType == BannerTabType.BannerTab_Quest) {
            return;
        }

        if(_currentTabType != BannerTabType.BannerTab_Null) {
            SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        }

        _isChainTabOpen = false;
        _isSideTabOpen = false;
        // Visibility is updated before the tab marker and the relayout.
        updateBanner(BannerTabType.BannerTab_Quest);
        SetBannerTab(BannerTabType.BannerTab_Quest);
    }

    /// <summary>
    /// Relative paths are resolved through getWebURL. Full http or https addresses are used as
    /// given. Closing marks news as shown.
    /// </summary>
    private void ShowWebDialog(string header, string src)
    {
        // The panel is created at the scene root, not under the dialog parent.
        var webPanel = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
        webPanel.name = "Panel_Web";
        var webDialog = webPanel.GetComponent<PanelWebDialog>();

        // 外部の場合、特別なURLは無いので、頭に付けない
        string realUrl = src;
        // Contains matches anywhere in the string. For example, "web/info" goes through getWebURL,
        // while a string holding a full scheme is used as given.
        if(!src.Contains("http://") && !src.Contains("https://")) {
            realUrl = DataManager.accessor.getWebURL(src);
        }

        // The close callback dismisses the dialog and marks news as shown.
        webDialog.SetWebViewDialog(
            selected => {

                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if(this == null){
                    return;
                }
                // The dialog may already be gone by the time the callback runs.
                if(webDialog == null) {
                    return;
                }
                webDialog.Dismiss(true);
                DataManager.session.setNewsShown();
            }, header, realUrl);
    }

    /// <summary>
    /// Expects no dialog to be open. Callers clear _commonDialog on dismiss to keep this true.
    /// </summary>
    private void CreateCommonDialog()
    {
        // Logs an assertion when a dialog is still open. Even then no second dialog is created.
        DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");
        if(_nullCommonDialog == null) {
            // Looked up by name the first time only.
            _nullCommonDialog = GameObject.Find( "Null_CommonDialog" );
        }
        if(_commonDialog == null) {
            // The common prefab is added under the dialog parent, and its component is kept as the
            // single open dialog.
            var itemCommonDialog = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = itemCommonDialog.GetComponent<PanelCommonDialog>();
        }
    }

    /// <summary>
    /// True when every TopBannerItem has its texture. Items without that component are ignored.
    /// </summary>
    private bool isAllBannerReady()
    {
        // An empty table returns true.
        foreach (Transform table in _nullEventBanner.children) {
            if(table != null) {
                GameObject item = table.gameObject;
                TopBannerItem banner = item.GetComponent<TopBannerItem>();
                if(banner == null) {
                    continue;
                }
                // The first item still loading its texture ends the scan with false.
                if(banner.isTextureReady() == false) {
                    return false;
                }
            }
        }
        return true;
    }

    private void setAllBannerActive(bool active)
    {
        // Applies the same active flag to every texture-carrying banner component on each child.
        foreach(Transform table in _nullEventBanner.children) {
            if(table != null) {
                GameObject item = table.gameObject;
                TopBannerItem banner = item.GetComponent<TopBannerItem>();
                if(banner != null) {
                    banner.setTextureActive(active);
                }
                TopBannerConquest bannerConq = item.GetComponent<TopBannerConquest>();
                if(bannerConq != null) {
                    bannerConq.setTextureActive(active);
                }
                TopBannerExpUp bannerExp = item.GetComponent<TopBannerExpUp>();
                if(bannerExp != null) {
                    bannerExp.setTextureActive(active);
                }
            }
        }
    }

    /// <summary>
    /// Requires _bannerTab to hold at least Max entries. The chosen tab goes to z -1, in front of
    /// the rest at 0.
    /// </summary>
    private void SetBannerTab( BannerTabType type )
    {
        // For example, type Quest (1) leaves tab 0 at z 0 and moves tab 1 to z -1, in front.
        for (int i = 0; i < (int)BannerTabType.Max; i++) {
            Vector3 pos = _bannerTab[i].transform.localPosition;
            if(i == (int)type) {
                pos.z = -1.0f;
            }else{
                pos.z = 0.0f;
            }
            _bannerTab[i].transform.localPosition = pos;
        }
        // Recorded after the tab objects are moved, so ResetBannerPosition keeps this tab next
        // time.
        _currentTabType = type;
        // バナーの配置を確定させるために処理
        _nullEventBanner.Reposition();
        // The scroll view goes back to its start, so a short list does not stay scrolled.
        _draggablePanel.ResetPosition();
    }

    // Banner用エリアが有効かどうか
    private bool IsEnablePlace(BannerInfo info)
    {
        // エリアチェックが必要なタイプを列挙
        switch(info.type) {
            // Only these types are tied to a place. All other types, CollaboStory included, pass.
            case BannerType.SideStory:
            case BannerType.Casino:
            case BannerType.SpecialQuest:
            case BannerType.ChainQuest:
            case BannerType.MainStory:
                // For example, a ChainQuest banner whose place is not enabled returns false and is
                // not built.
                daAreaInfo areaInfo = DataManager.map.getAreaInfo(info.area_id);
                if(areaInfo == null) {
                    return false;
                }
                daPlaceInfo placeInfo = areaInfo.getPlace(info.place_id);
                if(placeInfo == null) {
                    return false;
                }
                if(placeInfo.enable == false) {
                    return false;
                }
                break;

            default:
                break;
        }
        // Reached for types needing no check and for places that exist and are enabled.
        return true;
    }

    private void DissmissExpUpWindo()
    {
        // Destroys the window's object. _expUpWindow must be set when this runs.
        Destroy(_expUpWindow.gameObject);
        // Clearing the reference lets the next ExpUp tap open a new window.
        _expUpWindow = null;
    }

    // キャラクタークエストジャンプ
    private void SelectCharaQuestJump()
    {
        // The owning sequence handles the jump, and it is reached by message name.
        if(_parent != null) {
            // SendMessage calls the method on every MonoBehaviour of the parent object. Without
            // _parent the jump does nothing.
            _parent.SendMessage("SelectCharaQuestJump");
        }
    }
}
