/*
 * Drives the free-quest page in two levels: first a list of episodes from the FREE book list, then
 * the quests of the chosen episode. SetScenarioPage picks the level from _targetEpisodeIdx.
 * SelectMenu moves from an episode to its quests by asking the owning PanelScenario to change
 * scenario, and Back returns to the episode level. Both list builders share one pool of
 * MainMenuItem rows under _listRoot, and they reuse, add and hide rows as the counts change.
 * Selecting a quest shows its place and, for a playable quest, a go button whose OnClickGo writes
 * the map position to SeqMap and PlayerPrefs before handing off.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------------------------
/*
 *  @class PanelFree
 *  @brief 自由クエストパネル
 */
//--------------------------------------------------------------
public class PanelFree : PanelScenarioBase
{
	//--------------------------------------------------------------
	public UILabel _txtQuestPlace;
	public UIButton _goButton;

	public UIDraggablePanel _panelMenuList;
	public UIGrid _listRoot;
	public UIScrollBar _scrollBar;

	/// <summary>
	/// Row pool shared by both list levels; it only grows, and rows beyond the current list are
	/// deactivated rather than destroyed.
	/// </summary>
	private List<MainMenuItem> _menuItems;
	/// <summary>
	/// Position in the FREE book list of the opened episode, -1 while the episode list is shown;
	/// SetScenarioPage branches on it.
	/// </summary>
	private int _targetEpisodeIdx;
	/// <summary>
	/// Row of the quest whose info is shown, -1 when none; a second tap on this same row starts the
	/// drama.
	/// </summary>
	private int _targetQuestIdx;
	private int _targetQuestID;
	private float _lastEpisodeScrollVal;
	private bool _hideScrollBar;

	private float _borderTop;
	private float _borderBtm;
	//--------------------------------------------------------------

	//--------------------------------------------------------------
	//!
	public override void Initialize(PanelScenario panelScenario)
	{
		base.Initialize(panelScenario);

		_menuItems = new List<MainMenuItem>();
		_targetEpisodeIdx = -1;
		_targetQuestIdx = -1;
		_targetQuestID = 0;
		_lastEpisodeScrollVal = 0.0f;

		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = false;

		_type = MenuType.SelectEpisode;


		// The limits given to every row's InitMenuItem are ±400 scaled by UI_Root's y scale, so a
		// scale of 0.5 gives 200 and -200.
		GameObject uiRoot = GameObject.Find("UI_Root");
		float ry = uiRoot.transform.localScale.y;
		_borderTop = 400.0f * ry;
		_borderBtm = -400.0f * ry;
	}

	//--------------------------------------------------------------
	//!
	public override void SetScenarioPage()
	{
		if (_targetEpisodeIdx >= 0)
		{
			CreateQuestList();
		}
		else
		{
			CreateEpisodeList();
		}
	}

	//--------------------------------------------------------------
	//!
	public override void SelectMenu(GameObject menuItem)
	{
		MainMenuItem data = menuItem.GetComponent<MainMenuItem>();
		switch (_type)
		{
			case MenuType.SelectEpisode:
				{
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					// CreateEpisodeList hands each row i, its position in the book list rather
					// than its visible row, so CreateQuestList can index blist.list with this
					// value even when areas were skipped.
					_targetEpisodeIdx = data.GetIndex();
					_type = MenuType.SelectQuest;
					// Saved so that CreateEpisodeList can restore the scroll position when the
					// user comes back to the episode list.
					_lastEpisodeScrollVal = _scrollBar.scrollValue;
					_scrollBar.gameObject.SetActive(false);
					_panelScenario.ChangeScenario(PanelScenario.ScenarioType.Free);
				}
				break;

			case MenuType.SelectQuest:
				{
					int idx = data.GetIndex();
					// Two-tap flow: a different row first only shows its info; tapping the row
					// already selected plays its drama, and only when that row is Active, i.e.
					// cleared.
					if (_targetQuestIdx == idx)
					{
						if (_menuItems[idx].GetCurrentMenuState() == MainMenuItem.MenuState.Active)
						{
							// ドラマ再生
							SoundManager.GetSePlayer().PlaySE("SE_FIX");
							_targetQuestID = _menuItems[idx].GetQuestID();
							_panelScenario.PlayQuestDrama(_targetQuestID);
						}
					}
					else
					{
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						// 情報表示
						if (_targetQuestIdx >= 0)
						{
							// The previous selection is un-highlighted before the new one is
							// highlighted, so at most one row is highlighted.
							_menuItems[_targetQuestIdx].SetActiveBase(false);
						}

						_targetQuestID = _menuItems[idx].GetQuestID();
						_targetQuestIdx = idx;
						_menuItems[idx].SetActiveBase(true);
						// The row's state is passed so SetQuestInfo can show the go button only
						// for Current quests.
						SetQuestInfo(_targetQuestID, _menuItems[idx].GetMenuState());
					}
				}
				break;
		}
	}

	//--------------------------------------------------------------
	//!
	public override void ResetPanel()
	{
		// Only the level and episode are reset; _targetQuestIdx is cleared by the next
		// CreateQuestList.
		_type = MenuType.SelectEpisode;
		_targetEpisodeIdx = -1;

		_panelMenuList.DisableSpring();
	}

	//--------------------------------------------------------------
	//!
	public override bool Back()
	{
		// Read before ResetPanel, which overwrites it with SelectEpisode.
		MenuType type = _type;
		ResetPanel();
		switch (type)
		{
			case MenuType.SelectEpisode:
				{
					// Leaving from the episode list forgets its scroll position, so the next visit
					// starts from 0.
					_lastEpisodeScrollVal = 0.0f;
				}
				break;

			case MenuType.SelectQuest:
				{
					// With _targetEpisodeIdx now -1, the next SetScenarioPage builds the episode
					// list.
					_panelScenario.ChangeScenario(PanelScenario.ScenarioType.Free);
				}
				break;
		}
		_scrollBar.gameObject.SetActive(false);
		return true;
	}

	//--------------------------------------------------------------
	//!
	public override void HideScrollBar()
	{
		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = true;
	}

	//--------------------------------------------------------------
	//!
	private void CreateEpisodeList()
	{
		_panelScenario.SetPageType(true);
		_panelScenario.SetCategory(PanelScenario.ScenarioType.Free, "フリークエスト");
		_nullLeftPages.SetActive(false);

		// Existing rows are reused; idx counts visible rows and can stay below epList.Length
		// because disabled or locked areas are skipped.
		int mcnt = _menuItems.Count;
		int idx = 0;
		BookList blist = DataManager.booklist.GetBookList(BOOK_TYPE.FREE);
		BookData[] epList = null;
		if (blist != null)
		{
			epList = blist.list;
		}

		if (epList != null)
		{
			GameObject bobj = null;
			MainMenuItem data = null;

			int wid = 0;
			daAreaInfo areaInfo = null;
			int idstr = 0;

			GameObject grid = _listRoot.gameObject;
			GameObject prefab = null;
			for (int i = 0; i < epList.Length; ++i)
			{
				wid = epList[i].id;
				// A negative id is an entry with no area; it is always listed and named with 000.
				if (wid < 0)
				{
					idstr = 0;
				}
				else
				{
					areaInfo = DataManager.map.getAreaInfo(wid);
					if (areaInfo == null || areaInfo.enable == false)
					{
						continue;
					}

					// A capped area is listed only when its open time is set (not negative) and
					// not later than server time, and the player's level has reached its rank;
					// e.g. rank 20 with level 15 hides it.
					if (areaInfo.isCapped && (areaInfo.open < 0 || areaInfo.open > DataManager.getServerTime() || areaInfo.rank > DataManager.user.player.lv))
					{
						continue;
					}
					// Example: area id 5 gives the row name MainMenuItem_015.
					idstr = 10 + wid;
				}

				if (idx >= mcnt)
				{
					if (prefab == null)
					{
						// The prefab is loaded once per build, and only if the pool has to grow.
						prefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
					}
					bobj = NGUITools.AddChild(grid, prefab);
					data = bobj.GetComponent<MainMenuItem>();
					data.InitMenuItem(this, _borderTop, _borderBtm);
					_menuItems.Add(data);
				}
				else
				{
					data = _menuItems[idx];
					data.gameObject.SetActive(true);
				}

				data.SetActiveBase(false);
				data.name = string.Format("MainMenuItem_{0:D3}", idstr);
				data.SetEpisode(i, epList[i], MainMenuItem.MenuState.Active);
				++idx;
			}

			// Hides pooled rows left over from a longer earlier list.
			for (int i = idx; i < mcnt; ++i)
			{
				_menuItems[i].gameObject.SetActive(false);
			}

			_listRoot.Reposition();
			_panelMenuList.ResetPosition();
		}

		if (_hideScrollBar == false)
		{
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
			// Restores the value saved in SelectMenu, or 0 after Back or on first show; the bar
			// starts at alpha 0.
			_scrollBar.scrollValue = _lastEpisodeScrollVal;
		}
	}

	//--------------------------------------------------------------
	//!
	private void CreateQuestList()
	{
		_nullLeftPages.SetActive(false);

		int[] qList = null;
		// Cleared so that any tap in the new list counts as a first tap.
		_targetQuestIdx = -1;
		bool isTown = false;
		BookList blist = DataManager.booklist.GetBookList(BOOK_TYPE.FREE);
		if (blist != null)
		{
			// _targetEpisodeIdx is a position in this same FREE list, as handed to the rows by
			// CreateEpisodeList.
			BookData epInfo = blist.list[_targetEpisodeIdx];
			qList = epInfo.quest_list;
			int epid = epInfo.id;
			// A negative episode id marks a town episode, which changes the button mode passed to
			// SetQuest below.
			if (epid < 0)
			{
				isTown = true;
			}
			// The title stores line breaks as a backslash followed by n; they become real newlines
			// for the category label.
			string title = epInfo.title.Replace(@"\n", "\n");
			_panelScenario.SetCategory(PanelScenario.ScenarioType.Free, title);
		}
		

		int mcnt = _menuItems.Count;
		int idx = 0;
		if (qList != null)
		{
			GameObject bobj = null;
			MainMenuItem data = null;

			MainMenuItem.MenuState menuState;
			QuestDigest quest = null;
			daAreaInfo areaInfo = null;
			daPlaceInfo placeInfo = null;
			GameObject grid = _listRoot.gameObject;
			GameObject prefab = null;
			for (int i = 0; i < qList.Length; ++i)
			{
				if (i >= mcnt)
				{
					if (prefab == null)
					{
						prefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
					}
					bobj = NGUITools.AddChild(grid, prefab);
					data = bobj.GetComponent<MainMenuItem>();
					data.InitMenuItem(this, _borderTop, _borderBtm);
					_menuItems.Add(data);
				}
				else
				{
					data = _menuItems[i];
					data.gameObject.SetActive(true);
				}

				data.name = string.Format("MainMenuItem_{0:D3}", i);
				data.SetActiveBase(false);

				// A cleared quest is Active. An uncleared quest is Current only if its digest,
				// area and place all exist, the area is not capped, the place is enabled, the
				// quest is playable and its progress digest allows the current time. Anything else
				// is Disable.
				menuState = MainMenuItem.MenuState.Disable;
				if (DataManager.quest.isCleared(qList[i]))
				{
					menuState = MainMenuItem.MenuState.Active;
				}
				else
				{
					quest = DataManager.quest.findDigest(qList[i]);
					if (quest != null)
					{
						areaInfo = DataManager.map.getAreaInfo(quest.area_id);
						if (areaInfo != null)
						{
							placeInfo = areaInfo.getPlace(quest.place_id);
							if (placeInfo != null
							&& !areaInfo.isCapped
							&& placeInfo.enable
							&& DataManager.quest.isPlayable(quest.quest_id))
							{
								QuestDigest boardQuest = DataManager.quest.getDigestProgress(quest.quest_id);
								if (boardQuest.isTimeExecutable)
								{
									menuState = MainMenuItem.MenuState.Current;
								}
								else
								{
									menuState = MainMenuItem.MenuState.Disable;
								}
							}
						}
					}
				}

				// Town episodes use ActiveAndCurrent with the extra flag true; other episodes use
				// All and false.
				if (isTown)
				{
					data.SetQuest(i, qList[i], menuState, MainMenuItem.ButtonActiveState.ActiveAndCurrent, true);
				}
				else
				{
					data.SetQuest(i, qList[i], menuState, MainMenuItem.ButtonActiveState.All, false);
				}
				++idx;
			}
		}

		// Runs even when qList is null, so a missing book list hides every row.
		for (int i = idx; i < mcnt; ++i)
		{
			_menuItems[i].gameObject.SetActive(false);
		}

		_listRoot.Reposition();
		_panelMenuList.ResetPosition();

		if (_hideScrollBar == false)
		{
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
		}
	}


	//--------------------------------------------------------------
	//!
	private void SetQuestInfo(int questID, MainMenuItem.MenuState state)
	{
		QuestDigest quest = DataManager.quest.findDigest(questID);
		if (quest == null)
		{
			// With no digest the info page is hidden and the labels and button are left unchanged.
			_nullLeftPages.SetActive(false);
			return;
		}
		if (_nullLeftPages.activeSelf == false)
		{
			_nullLeftPages.SetActive(true);
		}

		string placename = string.Empty;
		int wid = quest.area_id;
		int pid = quest.place_id;
		daAreaInfo areaInfo = DataManager.map.getAreaInfo(wid);
		if (areaInfo != null)
		{
			daPlaceInfo placeInfo = areaInfo.getPlace(pid);
			if (placeInfo != null)
			{
				placename = placeInfo.name;
			}
		}
		_txtQuestPlace.text = "場所：" + placename;


		// The go button appears only for Current quests, the ones the state rule found playable
		// now.
		if (state == MainMenuItem.MenuState.Current)
		{
			_goButton.cachedGameObject.SetActive(true);
			_goButton.isEnabled = true;
		}
		else
		{
			_goButton.cachedGameObject.SetActive(false);
		}
	}


	//--------------------------------------------------------------
	//!
	private void OnClickGo()
	{
		// Uses the quest remembered by the last SelectMenu; with no digest the click does nothing.
		QuestDigest quest = DataManager.quest.findDigest(_targetQuestID);
		if (quest == null)
		{
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// The map position goes to SeqMap statics and PlayerPrefs before _panelScenario.OnClickGo
		// hands off. Example: area 7, place 3 stores LastFrom7 = 3 and LastTo7 = -1.
		SeqMap._currentMapType = SeqMap.MapType.Town;
		daAreaInfo areaInfo = DataManager.map.getAreaInfo(quest.area_id);
		if (areaInfo != null)
		{
			SeqMap._currentWorldID = areaInfo.worldId;
			PlayerPrefs.SetInt("WorldId", areaInfo.worldId);
		}
		SeqMap._currentAreaID = quest.area_id;
		SeqMap._currentTownID = quest.place_id;
		PlayerPrefs.SetInt("LastFrom" + quest.area_id.ToString(), quest.place_id);
		PlayerPrefs.SetInt("LastTo" + quest.area_id.ToString(), -1);
		_panelScenario.OnClickGo();
	}
}
