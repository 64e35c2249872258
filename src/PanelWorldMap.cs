/*
 * Runs the world map screen. Initialize lays out the area icons from map data, requests event
 * banners and builds the top banner list only if that request succeeds, then enters Update state.
 * In Update state the present badge is refreshed every frame. Handlers for area, present and
 * banner taps record the choice in _selectedArea or in static SeqMap fields and then change
 * _state; callers read the result through GetCurrentState and GetSelectedArea. Notices go through
 * the single PanelCommonDialog held in _commonDialog, which each dialog callback clears.
 * Asynchronous callbacks test this == null because Unity reports a destroyed component as null.
 */
using UnityEngine;

public class PanelWorldMap : MonoBehaviour {

    //--------------------------------------------
    // Field class
    //--------------------------------------------

    public enum WorldMapState
    {
        Update = 0,
        SelectArea,
        SelectPresent,
        SelectBanner,
        Hidden,
        CoverInfoUpdate,
        CoverDramaLoading,
        CoverOpeningDrama,
        Max
    }


    //--------------------------------------------
    // Inspecter params
    //--------------------------------------------
    public UIButton[] _btnAreaIcon;
    public Transform[] _areaIcon;
    public GameObject[] _questNumIcon;
    public UILabel[] _questNumTxt;
    public GameObject[] _areaNameLabel;
    public UIButton _presentIcon;
    public GameObject _presentAnim;
    public UILabel _presentNum;
    public GameObject _presentNumIcon;
    public UITable _nullEventBanner;

    private GameObject _nextIcon;

    /// <summary>
    /// Dim tint given to an area that is open but whose required rank is above the player's level.
    /// </summary>
    private readonly Color _disabledColor = new Color(0.35f, 0.35f, 0.35f, 1.0f);
    /// <summary>
    /// Bit tested against a banner's target mask. A target of 0 means every target; otherwise the
    /// banner passes only when this bit is set. For example, target 3 passes and target 1 is
    /// skipped.
    /// </summary>
    private readonly int targetFlag = 2;

    //--------------------------------------------
    // Member
    //--------------------------------------------
    private WorldMapState _state;
    private int _selectedArea;
    private int _nextMainAreaID;

	private Texture2D _dummyBannerTex;
	private GameObject _nullCommonDialog = null;
	private PanelCommonDialog _commonDialog = null;

    //--------------------------------------------
    // Unity base functions
    //--------------------------------------------
    void Awake()
    {
        _nextIcon = null;
        // Max keeps Update from doing anything until Initialize has set up the map.
        _state = WorldMapState.Max;
        _selectedArea = -1;
        _nextMainAreaID = -1;
        _dummyBannerTex = null;

        _presentNumIcon.SetActive(false);
    }

    void Start()
    {
    }

    //--------------------------------------------
    // Initializer playerのDataを持ってきて初期化
    //--------------------------------------------
    public void Initialize()
    {
        gameObject.SetActive(true);

        InitAreaIcons();
		DataManager.accessor.getEventBanner(delegate (DP_RESULT res)
		{
			// The panel can be destroyed before the server answers; the Unity null check catches
			// that case before any banner is built.
			if (this == null) return;

			if (res == DP_RESULT.OK)
			{
				CreateTopBanner();
			}
		});

        // This is set right away, so Update state can begin before the banners exist.
        _state = WorldMapState.Update;
    }

    //--------------------------------------------
    // currentState Getter
    //--------------------------------------------
    public WorldMapState GetCurrentState()
    {
        return _state;
    }

    //--------------------------------------------
    // Getter
    //--------------------------------------------
    public int GetSelectedArea()
    {
        return _selectedArea;
    }

    //--------------------------------------------
    // 破棄
    //--------------------------------------------
    public void DestroyWorldMap()
    {
        gameObject.SetActive(false);
        // Destroy only takes effect at the end of the frame, so the state is set to Max first and
        // reads as uninitialised for the rest of this frame.
        _state = WorldMapState.Max;
        Destroy(gameObject);
    }

    public void Dismiss()
    {
        gameObject.SetActive(false);
        // Hidden stops the badge refresh in Update but keeps the object so it can be reused.
        _state = WorldMapState.Hidden;
    }

    void Update()
    {
        // Once a tap moves the state to a selection state, the present badge stops refreshing.
        if (_state != WorldMapState.Update)
        {
            return;
        }
        UpdatePresentNum();
    }


    public void InitAreaIcons()
    {
        daAreaInfo[] areas = DataManager.map.getAreas();

        // Removing the old marker first means repeated calls leave at most one next-quest marker.
        if (_nextIcon != null)
        {
            _nextIcon.SetActive(false);
            NGUITools.Destroy(_nextIcon);
            _nextIcon = null;
            _nextMainAreaID = -1;
        }
        // The area of the next main quest gets the marker unless that area is capped; capped areas
        // reset the ID to -1 further down.
        QuestDigest topQuestDigset = DataManager.quest.nextMainQuest;
        if (topQuestDigset != null)
        {
            _nextMainAreaID = topQuestDigset.area_id;
        }

        for (int i = 0; i < areas.Length; ++i)
        {
            // Areas beyond the number of icons are skipped.
            if (i >= _questNumIcon.Length)
            {
                break;
            }

            int number = areas[i].notifications;
            if (number > 0)
            {
                _questNumIcon[i].SetActive(true);
                _questNumTxt[i].text = number.ToString();
                // nexticon位置がかわっているのでnumtextのtransを直す
                Vector3 scale = _questNumTxt[i].transform.localScale;
                // A three-digit count gets a smaller label. For example, 99 is drawn at scale 28
                // and 100 at scale 20.
                if (number < 100)
                {
                    scale.x = scale.y = 28;
                }
                else
                {
                    scale.x = scale.y = 20;
                }
                _questNumTxt[i].transform.localScale = scale;
            }
            else
            {
                _questNumIcon[i].SetActive(false);
            }

            bool isEnable = areas[i].enable;
            bool isCapped = areas[i].isCapped;
            Vector3 btnScale = _btnAreaIcon[i].transform.localScale;
            Color col = Color.white;
            if (isEnable)
            {
                if (isCapped)
                {
                    // A capped area whose open time is negative or still in the future is treated
                    // as disabled. If it is open but above the player's rank, it stays tappable,
                    // is tinted, and gets a key icon; SelectArea then shows the rank notice.
                    daAreaInfo daArea = DataManager.map.getAreaInfo(areas[i].areaId);
                    if (daArea.open < 0 || daArea.open > DataManager.getServerTime())
                    {
                        isEnable = false;
                    }
                    else if (daArea.rank > DataManager.user.player.lv)
                    {
                        col = _disabledColor;
                        SetKeyIcon(i, daArea.rank);
                    }
                    // A capped area never receives the next-quest marker, whatever branch it took
                    // above.
                    if (areas[i].areaId == _nextMainAreaID)
                    {
                        _nextMainAreaID = -1;
                    }
                }
            }

            if (isEnable)
            {
                btnScale = Vector3.one;
                _areaNameLabel[i].SetActive(true);
                _btnAreaIcon[i].defaultColor = col;
            }
            else
            {
                // A disabled area shrinks to half size in x and y, keeps its z scale, and hides
                // its name.
                btnScale.x = 0.5f;
                btnScale.y = 0.5f;
                _areaNameLabel[i].SetActive(false);
            }

            // ボタンではなくコリダーで制御している為、強制的にボタン用のコリダーを切る
            _btnAreaIcon[i].gameObject.collider.enabled = isEnable;
            _btnAreaIcon[i].UpdateColor(isEnable, true);
            _btnAreaIcon[i].transform.localScale = btnScale;

            if (areas[i].areaId == _nextMainAreaID)
            {
                // The marker sits at the icon's x position and 70 units below the icon's top edge.
                // For example, icon y 0 with scale y 200 gives 100 - 70 = 30.
                _nextIcon = NGUITools.AddChild(_btnAreaIcon[i].gameObject, Resources.Load("2D/Prefab/Map/Null_NextIcon") as GameObject);
                _nextIcon.name = "NextIcon";
                Vector3 nextIconPos = _nextIcon.transform.localPosition;
                nextIconPos.x = _areaIcon[i].localPosition.x;
                nextIconPos.y = _areaIcon[i].localPosition.y + ((float)_areaIcon[i].localScale.y / 2) - 70;
                _nextIcon.transform.localPosition = nextIconPos;
            }
        }

        // Rebuilding the icons also clears any earlier selection.
        _selectedArea = -1;
    }

	private void CreateTopBanner()
	{
		if (_dummyBannerTex == null)
		{
			// One placeholder texture is loaded once and handed to every simple banner item.
			_dummyBannerTex = Resources.Load("2D/Texture/Common/banner_Blank") as Texture2D;
		}
		// Each created banner is named with a three-digit running number, for example
		// 001_TopBannerItem, then 002_TopBannerItem.
		int index = 1;

		BannerInfo[] banners = DataManager.gameinfo.banner;
		if (banners == null)
		{
			banners = new BannerInfo[0];
		}
		bool hasRaid = false;
		bool hasCover = false;
		bool hasSQ = false;
		foreach(BannerInfo bInfo in banners)
		{
			// Unknown types are skipped, as are banners outside their start to end window. A start
			// or end of 0 leaves that side of the window open.
			if (bInfo.type == BannerType.Unknown) continue;
			if (bInfo.start > 0 && DataManager.getServerTime() < bInfo.start) continue;
			if (bInfo.end > 0 && DataManager.getServerTime() > bInfo.end) continue;

			TopBannerItem tItem = null;
			// An event-map banner is kept only while the event is open, and hasCover then
			// suppresses the fallback banner added later.
			if (bInfo.type == BannerType.CompMapEvent)
			{
				if (!DataManager.cover.isOpen)
				{
					continue;
				}
				hasCover = true;
			}
			// For a raid banner, the server's name and time window are replaced with values from
			// the raid game info. hasRaid suppresses the fallback raid banner.
			if (bInfo.type == BannerType.RaidBoss)
			{
				hasRaid = true;
				if (DataManager.raid.listEnable)
				{
					bInfo.name = "banner_MajinShurai_01";
				}
				bInfo.start = DataManager.gameinfo.raid.event_start;
				bInfo.end = DataManager.gameinfo.raid.event_end;
			}

			if (bInfo.type == BannerType.SpecialQuest)
			{
				hasSQ = true;
			}

			// The has flags are set before this target filter, so a banner removed here still
			// prevents the matching fallback banner below.
			int target = (int)bInfo.target;
			if (target != 0 && (target & targetFlag) == 0)
			{
				continue;
			}

			GameObject banner = NGUITools.AddChild(_nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject);
			banner.name = string.Format("{0:D3}_TopBannerItem", index++);
			tItem = banner.GetComponent<TopBannerItem>();
			tItem.Initialize(gameObject, _dummyBannerTex, bInfo);
		}
        
		// Each non-hidden campaign list adds one chain banner for every quest of its first episode
		// that is playable and whose place is enabled.
		EpisodeList[] episodeList = DataManager.episode.getCampaginEpisode();
		if (episodeList != null)
		{
			for (int i = 0; i < episodeList.Length; ++i)
			{
				if (episodeList[i].hide) continue;
				EpisodeInfo episode = episodeList[i].episode[0];
				int[] quests = episode.quest;
				if (quests != null)
				{
					for(int ii=0; ii<quests.Length; ii++)
					{
						QuestDigest digest = DataManager.quest.findDigest(quests[ii]);
						if (digest != null)
						{
							daPlaceInfo place = DataManager.map.getAreaInfo(digest.area_id).getPlace(digest.place_id);
							bool playable = DataManager.quest.isPlayable(digest.quest_id);
							bool placeEnable = place.enable;
							if (playable && placeEnable)
							{
								GameObject banner = NGUITools.AddChild(_nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_Common") as GameObject);
								banner.name = string.Format("{0:D3}_TopBannerItem", index++);
								TopBannerChain tItem = banner.GetComponent<TopBannerChain>();
								BannerInfo bInfo = new BannerInfo();
								bInfo.type = BannerType.ChainQuest;
								bInfo.quest_id = digest.quest_id;
								bInfo.area_id = digest.area_id;
								bInfo.place_id = digest.place_id;
								tItem.Initialize(gameObject, bInfo);
							}
						}
					}
				}
			}
		}

		// A fallback raid banner is added when the raid is open but the server list had no raid
		// entry. Its name depends on whether the raid list is enabled.
		if (!hasRaid && DataManager.gameinfo.raid.isOpen)
		{
			BannerInfo bInfo = new BannerInfo();
			bInfo.type = BannerType.RaidBoss;
			bInfo.name = DataManager.raid.listEnable ? "banner_MajinShurai_01" : "banner_Rade_event_01";
			bInfo.start = DataManager.gameinfo.raid.event_start;
			bInfo.end = DataManager.gameinfo.raid.event_end;
			GameObject banner = NGUITools.AddChild(_nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject);
			banner.name = string.Format("{0:D3}_TopBannerItem", index++);
			TopBannerItem tItem = banner.GetComponent<TopBannerItem>();
			tItem.Initialize(gameObject, _dummyBannerTex, bInfo);
		}

		// A fallback event-map banner is added when no event-map entry came from the server but
		// the event is open; it uses the distribution window.
		if (!hasCover && DataManager.gameinfo.cover.isOpen)
		{
			BannerInfo bInfo = new BannerInfo();
			bInfo.type = BannerType.CompMapEvent;
			bInfo.name = "banner_travel_event_01";
			bInfo.start = DataManager.gameinfo.cover.dist_start;
			bInfo.end = DataManager.gameinfo.cover.dist_end;
			GameObject banner = NGUITools.AddChild(_nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject);
			banner.name = string.Format("{0:D3}_TopBannerItem", index++);
			TopBannerItem tItem = banner.GetComponent<TopBannerItem>();
			tItem.Initialize(gameObject, _dummyBannerTex, bInfo);
		}

		// Without a server special quest banner, only the first quest of type Other is offered,
		// and only if its digest exists.
		if (!hasSQ)
		{
			QuestCurrent[] csq = DataManager.quest.getAllQuest(QuestType.Other);
			if (csq.Length > 0)
			{
				QuestDigest qd = DataManager.quest.findDigest(csq[0].id);
				if (qd != null)
				{
					BannerInfo bInfo = new BannerInfo();
					bInfo.type = BannerType.SpecialQuest;
					bInfo.quest_id = qd.quest_id;
					bInfo.name = "banner_SpecialQuest_01";
					bInfo.start = csq[0].start;
					bInfo.end = csq[0].end;
					bInfo.area_id = qd.area_id;
					bInfo.place_id = qd.place_id;
					GameObject banner = NGUITools.AddChild(_nullEventBanner.gameObject, Resources.Load("2D/Prefab/Map/TopBanner_SimpleTex") as GameObject);
					banner.name = string.Format("{0:D3}_TopBannerItem", index++);
					TopBannerItem tItem = banner.GetComponent<TopBannerItem>();
					tItem.Initialize(gameObject, _dummyBannerTex, bInfo);
				}
			}
		}

		// The table lays out all the added banners once, after every child has been created.
		_nullEventBanner.Reposition();
	}

    private void UpdatePresentNum()
    {
        int prsntNum = DataManager.user.player.presentCnt;
        if(prsntNum > 0)
        {
            // The animation starts only when the badge goes from hidden to shown, so calling this
            // every frame does not restart it.
            if (!_presentNumIcon.activeSelf)
            {
                _presentAnim.animation.Play();
            }
            _presentIcon.isEnabled = true;
            _presentNumIcon.SetActive(true);
            _presentNum.text = prsntNum.ToString();
            // nexticon位置がかわっているのでnumtextのtransを直す
            Vector3 scale = (_presentNum as UILabel).transform.localScale;
            // Present counts of three digits get a smaller label: 20 below 100, otherwise 15.
            if (prsntNum < 100)
            {
                scale.x = scale.y = 20;
            }
            else
            {
                scale.x = scale.y = 15;
            }
            _presentNum.transform.localScale = scale;
        }
        else
        {
            // When the count drops to zero, the animation is stopped and rewound to its first
            // frame so the icon rests in its start pose.
            if (_presentNumIcon.activeSelf)
            {
                _presentAnim.animation.Stop();
                _presentAnim.SampleAnimation(_presentAnim.animation.clip, 0.0f);
            }
            _presentIcon.isEnabled = false;
            _presentNumIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Adds a key icon showing the required rank under area icon idx, placed 5 units above the
    /// icon's bottom edge. The first UILabel found in the key icon prefab gets the rank text.
    /// </summary>
    void SetKeyIcon(int idx, int rank)
    {
        GameObject obj = NGUITools.AddChild(_btnAreaIcon[idx].gameObject, Resources.Load("2D/Prefab/Map/Null_CapIcon") as GameObject);
        UILabel[] objNum = obj.GetComponentsInChildren<UILabel>(true);
        objNum[0].text = rank.ToString();
        Vector3 chPos = _areaIcon[idx].transform.localPosition;
        Vector3 objPos = obj.transform.localPosition;
        objPos.x = chPos.x;
        objPos.y = chPos.y - ((float)_areaIcon[idx].localScale.y / 2) + 5;
        obj.transform.localPosition = objPos;
    }

    public GameObject GetPresentIcon()
    {
        return _presentIcon.gameObject;
    }

    void SelectArea(GameObject obj)
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        string name = obj.name;
        // The area ID is read from the text after the last underscore in the button name. For
        // example, "Area_3" gives 3. If parsing fails, TryParse leaves idx at 0.
        string num = name.Substring(name.LastIndexOf('_') + 1);
        int idx = 0;
        int.TryParse(num, out idx);

        daAreaInfo daArea = DataManager.map.getAreaInfo(idx);
        // An area above the player's rank only shows a notice, and the state does not change.
        if (daArea != null && daArea.rank > DataManager.user.player.lv)
        {
            string msg = "次章はプレイヤーランク" +
            NGUIFontColorTag.green + daArea.rank + "[-]にてプレイ可能になります。\n\n";
            msg += "フリークエストやイベントクエストでランクアップして\n";
            msg += "次なる物語へと進みましょう！";

            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool ret) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null) return;

                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                // Dismissing and clearing _commonDialog lets CreateCommonDialog build a new dialog
                // next time.
                _commonDialog.Dismiss(true);
                _commonDialog = null;
            }, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", msg, true, false);
            _commonDialog.SetOKButtonTxt("OK");
        }
        else
        {
            _selectedArea = idx;
            _state = WorldMapState.SelectArea;
        }
    }

    private void SelectEventArea()
    {
        // UIButton側でガードしているのであってはならない
        if (DataManager.gameinfo.cover.event_end < DataManager.getServerTime() &&
            DataManager.gameinfo.cover.dist_end > DataManager.getServerTime())
        {
            SequenceManager.SetErrorWindow(delegate(bool res) 
            { return; }, "戦の年代記イベントは終了しました", "OK", null);
            return;
        }
        int areaId = DataManager.gameinfo.cover.area_id;

        // A negative point value means the event data is not loaded yet. The code then fetches the
        // data, and next the opening drama; the state moves from CoverInfoUpdate to
        // CoverDramaLoading to CoverOpeningDrama as these steps go on.
        if (DataManager.cover.point < 0)
        {
            SequenceManager.ShowProgressIcon(true);
            DataManager.accessor.updateCoverData(delegate(DP_RESULT ret)
            {
                // The end time is checked again after the refresh, since the server data may have
                // changed it.
                if (DataManager.gameinfo.cover.event_end < DataManager.getServerTime() &&
                    DataManager.gameinfo.cover.dist_end > DataManager.getServerTime())
                {
                    SequenceManager.ShowProgressIcon(false);
                    SequenceManager.SetErrorWindow(delegate (bool r)
                    { return; }, "戦の年代記イベントは終了しました", "OK", null);
                    return;
                }
                if (ret != DP_RESULT.OK)
                {
                    SequenceManager.ShowProgressIcon(false);
                    SequenceManager.SetErrorWindow(delegate (bool r)
                    { return; }, "[D61900]ネットワークエラー[-]\n現在、戦の年代記イベントはプレイできません\n(Err:" + (int)ret + ")", "OK", null);
                    return;
                }

                DataManager.accessor.getCoverOpeninng(delegate
                    (DP_RESULT res, daDrama dramaData)
                    {
                        // On a network error the progress icon is hidden and an error window shows
                        // the result code.
                        if (res != DP_RESULT.OK)
                        {
                            SequenceManager.ShowProgressIcon(false);
                            SequenceManager.SetErrorWindow(delegate (bool r)
                            { return; }, "[D61900]ネットワークエラー[-]\n現在、戦の年代記イベントはプレイできません\n(Err:" + (int)res + ")", "OK", null);
                            return;
                        }
                        SequenceManager.ShowProgressIcon(false);

                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) return;
                        SeqEvent.SetDramaInfo(dramaData, "Map");
                        // The static SeqMap fields tell the map sequence which area to open after
                        // the drama.
                        SeqMap._currentAreaID = areaId;
                        SeqMap._currentMapType = SeqMap.MapType.Area;
                        _state = WorldMapState.CoverOpeningDrama;
                    });
                _state = WorldMapState.CoverDramaLoading;
            });
            _state = WorldMapState.CoverInfoUpdate;
        }
        else
        {
            // If the event data is already loaded, the event area is selected directly, just like
            // an ordinary area.
            _selectedArea = areaId;
            _state = WorldMapState.SelectArea;
        }
    }

    void SelectPresent()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        _state = WorldMapState.SelectPresent;
    }

    void ResetBannerPosition()
    {
        _nullEventBanner.Reposition();
    }

    void SelectBanner(BannerInfo info)
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        switch(info.type)
        {
            case BannerType.Gacha:
                SeqLottery.SetGlobalMode();
                SequenceManager.ChangeSequence("Lottery");
                break;
            case BannerType.CompMapEvent:
				if(DataManager.cover.isPlayable)
				{
					SelectEventArea();
				}
				else
				{
					// A banner's own URL is used first; without one, the default event page path
					// is used.
					string URL = info.url != null ? info.url : DataManager.accessor.getWebURL("web/cover");
					ShowWebDialog("【戦の年代記イベント情報！】", URL);
				}
                break;
            case BannerType.RaidBoss:
                if (!DataManager.gameinfo.raid.isOpen)
				{
		            CreateCommonDialog();
		            _commonDialog.SetCommonDialog((bool result) =>
		            {
		                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
		                if (this == null) return;

		                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		                _commonDialog.Dismiss(true);
		                _commonDialog = null;
		            }, PanelCommonDialog.TitleType.None, string.Empty,
					DataManager.gameinfo.raid.isBefore ? "魔神討伐イベント開催まで\nしばらくお待ちください" : "魔神討伐イベントは終了しました",
					true, false);
		            _commonDialog.SetOKButtonTxt("OK");
				}
				else
				{
					if (DataManager.raid.listEnable)
					{
						// When the raid list is enabled, selection goes to the raid boss town with
						// no area, which is why the area ID is -1.
						SeqMap._currentAreaID = -1;
						SeqMap._currentTownID = SeqMap._raidBossTownID;
						_state = WorldMapState.SelectBanner;
					}
					else
					{
						string URL = info.url != null ? info.url : DataManager.accessor.getWebURL("web/raid");
						ShowWebDialog("【レイドボスイベント情報】", URL);
					}
				}
                break;
            case BannerType.SpecialQuest:
            case BannerType.ChainQuest:
                // 注意 QuestDigestのinfoを流用中
                daAreaInfo daArea = DataManager.map.getAreaInfo(info.area_id);
                // A banner leads to the map only if both its area and its place exist. Before
                // moving, the PlayerPrefs keys for that area store the place as the last origin
                // and -1 as the destination.
                if (daArea != null && daArea.getPlace(info.place_id) != null)
                {
                    SeqMap._currentAreaID = info.area_id;
                    SeqMap._currentTownID = info.place_id;
					PlayerPrefs.SetInt("LastFrom" + info.area_id, info.place_id);
					PlayerPrefs.SetInt("LastTo" + info.area_id, -1);
                    _state = WorldMapState.SelectBanner;
                }
				else if (info.url != null)
				{
					ShowWebDialog("【クエスト情報】", info.url);
				}
                break;

			case BannerType.Information:
				int target = (int)info.target;
				// The same target mask rule as in CreateTopBanner applies, so a banner not meant
				// for this target does nothing.
				if (target == 0 || (targetFlag & target) != 0)
				{
					if (info.url != null)
					{
						ShowWebDialog("【Information】", info.url);
					}
				}
				break;
			case BannerType.InfoExt:
				int targetI = (int)info.target;
				if (targetI == 0 || (targetFlag & targetI) != 0)
				{
					if (info.url != null)
					{
						// InfoExt opens its URL outside the game, while Information opens it in
						// the in-game web dialog.
						Application.OpenURL(info.url);
					}
				}
                break;

            case BannerType.Shop:
                SequenceManager.ChangeSequence("Shop");
                break;
            case BannerType.Compose:
                SequenceManager.ChangeSequence("Compose");
                break;
            case BannerType.Present:
                SequenceManager.ChangeSequence("Present");
                break;
        }
    }

	private void OnTapInformation()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string URL = DataManager.accessor.getWebURL("web/info");
		ShowWebDialog("【お知らせ】", URL);
	}

	private void ShowWebDialog(string header, string src)
	{
		// The web panel is created without a parent. Its callback marks news as shown for every
		// web dialog, not only for the notice page.
		GameObject wObj = Instantiate(
			Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		wObj.name = "Panel_Web";
		PanelWebDialog webDialog = wObj.GetComponent<PanelWebDialog>();
		webDialog.SetWebViewDialog((bool sel) =>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;
			webDialog.Dismiss(true);
			DataManager.session.setNewsShown();
		}, header, src);
	}

    private void CreateCommonDialog()
    {
        DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");
        // The dialog root is looked up by name only once and then cached.
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        // If a dialog is still open, no new one is made, and the caller reconfigures the existing
        // one.
        if (_commonDialog == null)
        {
            GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = obj.GetComponent<PanelCommonDialog>();
        }
    }
}
