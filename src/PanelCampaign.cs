/*
 * A two-level campaign menu built on the scenario panel. SetScenarioPage collects the first
 * episode of each unhidden campaign, then builds either the campaign list or the chosen campaign's
 * quest list. Picking a campaign stores its index and asks the scenario panel to rebuild the page,
 * and picking a playable quest records its id and starts its drama. Row objects are pooled and
 * reused across both lists, and the extras are hidden. After a drama, SetCurrentEffect,
 * SetNextEffect and IsEffectDone move the highlight along the quest rows.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------------------------------------
/*
 *  @class PanelCampaign
 *  @brief キャンペーンパネル
 *  Lists the campaigns that have started and, once one is picked, its quests: cleared quests are
 *  Active, the first one not cleared is Current when playable, the rest Disable. A quest id set
 *  after a drama (_targetQuestID) reopens its campaign with that quest marked Current.
 */
//--------------------------------------------------------------
public class PanelCampaign : PanelScenarioBase
{
	//--------------------------------------------------------------
	public static int _targetQuestID = -1;

	public UIDraggablePanel _panelScrollMenu;
	public UIGrid _scrollGrid;
	public UIScrollBar _scrollBar;

	private List<MainMenuItem> _menuItems;
	private List<EpisodeInfo> _campaigns;
	/// <summary>
	/// Index into _campaigns of the open campaign, or -1 while the campaign list is shown.
	/// </summary>
	private int _targetEpisodeIdx;
	/// <summary>
	/// Row index of the quest matching _targetQuestID, from which the after-drama effects start; -1
	/// when there is none.
	/// </summary>
	private int _targetQuestIdx;
	/// <summary>
	/// Set by HideScrollBar so that later list rebuilds keep the scroll bar off.
	/// </summary>
	private bool _hideScrollBar;

	private float _borderTop;
	private float _borderBtm;
	//--------------------------------------------------------------

	public override void Initialize(PanelScenario panelScenario)
	{
		base.Initialize(panelScenario);

		_menuItems = new List<MainMenuItem>();
		_campaigns = new List<EpisodeInfo>();
		_targetEpisodeIdx = -1;
		_targetQuestIdx = -1;

		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = false;

		_type = MenuType.SelectEpisode;

		GameObject uiRoot = GameObject.Find("UI_Root");
		float ry = uiRoot.transform.localScale.y;
		// Row bounds are 400 scaled by the UI root's y scale; a scale of 0.0025 gives plus or
		// minus 1.
		_borderTop = 400.0f * ry;
		_borderBtm = -400.0f * ry;
	}

	public override void SetScenarioPage()
	{
		_campaigns.Clear();
		foreach (EpisodeList list in DataManager.episode.getCampaginEpisode())
		{
			// Campaigns whose time has not come are not listed.
			if (!list.hide && list.episode != null && list.episode.Length > 0)
			{
				_campaigns.Add(list.episode[0]);
			}
		}

		// A non-positive id keeps the episode index that SelectMenu or ResetPanel last set. A
		// found id overrides that index, and an id in no listed campaign gives -1 and the campaign
		// list.
		if (_targetQuestID > 0)
		{
			_targetEpisodeIdx = _campaigns.FindIndex(ep => System.Array.IndexOf(ep.quest, _targetQuestID) >= 0);
		}

		if (_targetEpisodeIdx >= 0)
		{
			_type = MenuType.SelectQuest;
			CreateQuestList();
		}
		else
		{
			CreateEpisodeList();
		}

		_panelScenario.SetCategory(PanelScenario.ScenarioType.Campaign);
	}

	public override void SelectMenu(GameObject menuItem)
	{
		MainMenuItem data = menuItem.GetComponent<MainMenuItem>();
		switch (_type)
		{
			case MenuType.SelectEpisode:
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_targetEpisodeIdx = data.GetIndex();
				// Clearing the id stops SetScenarioPage from searching again, so the new quest
				// list picks Current by clear state alone.
				_targetQuestID = -1;
				_type = MenuType.SelectQuest;
				_scrollBar.gameObject.SetActive(false);
				_panelScenario.ChangeScenario(PanelScenario.ScenarioType.Campaign);
				break;

			case MenuType.SelectQuest:
				int idx = data.GetIndex();
				if (_menuItems[idx].IsDramaPlayable())
				{
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					_targetQuestID = _menuItems[idx].GetQuestID();
					_panelScenario.PlayQuestDrama(_targetQuestID);
				}
				break;
		}
	}

	public override void ResetPanel()
	{
		_type = MenuType.SelectEpisode;
		_targetQuestID = -1;
		_targetEpisodeIdx = -1;
	}

	public override bool Back()
	{
		// The type is saved before ResetPanel overwrites it, so only leaving a quest list rebuilds
		// the page.
		MenuType type = _type;
		ResetPanel();
		if (type == MenuType.SelectQuest)
		{
			_panelScenario.ChangeScenario(PanelScenario.ScenarioType.Campaign);
		}
		_scrollBar.gameObject.SetActive(false);
		return true;
	}

	public override void HideScrollBar()
	{
		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = true;
	}

	public override void SetCurrentEffect()
	{
		if (_targetQuestIdx < 0 || _targetQuestIdx >= _menuItems.Count)
		{
			return;
		}
		_menuItems[_targetQuestIdx].SetEffect(0.05f, MainMenuItem.MenuState.Active);
	}

	/// After a quest's drama the next quest of the campaign becomes Current; after the last one
	/// there is none and false is returned.
	public override bool SetNextEffect()
	{
		int nextQuestIdx = _targetQuestIdx + 1;
		// Stops at the list end or at a row that FinishList hid, and clears the index so that
		// IsEffectDone then reports true.
		if (_targetQuestIdx < 0 || nextQuestIdx >= _menuItems.Count || !_menuItems[nextQuestIdx].gameObject.activeSelf)
		{
			_targetQuestIdx = -1;
			return false;
		}

		_menuItems[nextQuestIdx].SetEffect();
		_targetQuestIdx = nextQuestIdx;
		_menuItems[nextQuestIdx].SetMenuState(MainMenuItem.MenuState.Current, MainMenuItem.ButtonActiveState.ActiveOnly);
		return true;
	}

	public override bool IsEffectDone()
	{
		if (_targetQuestIdx < 0 || _targetQuestIdx >= _menuItems.Count)
		{
			return true;
		}
		return _menuItems[_targetQuestIdx].IsEffectEnd();
	}

	private MainMenuItem GetMenuItem(int idx)
	{
		// Pooled rows are reactivated before reuse because FinishList may have hidden them.
		if (idx < _menuItems.Count)
		{
			_menuItems[idx].gameObject.SetActive(true);
			return _menuItems[idx];
		}
		GameObject bobj = NGUITools.AddChild(_scrollGrid.gameObject, Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject);
		MainMenuItem data = bobj.GetComponent<MainMenuItem>();
		data.InitMenuItem(this, _borderTop, _borderBtm);
		_menuItems.Add(data);
		return data;
	}

	private void FinishList(int count)
	{
		for (int i = count; i < _menuItems.Count; ++i)
		{
			_menuItems[i].gameObject.SetActive(false);
		}
		_scrollGrid.Reposition();
		_panelScrollMenu.ResetPosition();
		if (_hideScrollBar == false)
		{
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
		}
	}

	private void CreateEpisodeList()
	{
		_panelScenario.SetPageType(false);
		for (int i = 0; i < _campaigns.Count; ++i)
		{
			MainMenuItem data = GetMenuItem(i);
			// Names are padded to three digits, so row 7 becomes MainMenuItem_007.
			data.name = string.Format("MainMenuItem_{0:D3}", i);
			data.SetActiveBase(false);
			data.SetEpisode(i, _campaigns[i], MainMenuItem.MenuState.Active);
		}
		FinishList(_campaigns.Count);
	}

	private void CreateQuestList()
	{
		_panelScenario.SetPageType(false);
		int[] quests = _campaigns[_targetEpisodeIdx].quest;
		bool currentSet = false;
		_targetQuestIdx = -1;
		for (int i = 0; i < quests.Length; ++i)
		{
			MainMenuItem data = GetMenuItem(i);
			data.name = string.Format("MainMenuItem_{0:D3}", i);
			data.SetActiveBase(false);

			MainMenuItem.MenuState state = MainMenuItem.MenuState.Disable;
			// The target quest wins even if cleared, cleared quests are Active, and the first
			// playable uncleared quest is Current; quests A cleared, B playable and C playable
			// give Active, Current and Disable.
			if (quests[i] == _targetQuestID)
			{
				state = MainMenuItem.MenuState.Current;
				_targetQuestIdx = i;
				currentSet = true;
			}
			else if (DataManager.quest.isCleared(quests[i]))
			{
				state = MainMenuItem.MenuState.Active;
			}
			else if (!currentSet && DataManager.quest.isPlayable(quests[i]))
			{
				state = MainMenuItem.MenuState.Current;
				currentSet = true;
			}
			data.SetQuest(i, quests[i], state);
		}
		FinishList(quests.Length);
	}
}
