/*
 * Lists collaboration story episodes and, once one is chosen, its quests as read, current or
 * locked rows, with the place and a Go button for the selected quest. SetScenarioPage picks the
 * view from the static _targetQuestID, which lets a caller jump to a quest, and from
 * _targetEpisodeIdx. In the quest list, the first tap on a row selects it and shows its place, and
 * a second tap plays its drama if the quest is cleared. SetCurrentEffect, SetNextEffect and
 * IsEffectDone share _targetQuestIdx as a cursor and step the highlight to the next row. OnClickGo
 * writes the quest's map location into SeqMap statics and PlayerPrefs before handing off to the
 * parent panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelCollaboStory : PanelScenarioBase
{
	/// <summary>
	/// Static and shared; only values above 0 count as a pending jump.
	/// </summary>
	public static int _targetQuestID = -1;
	
	public GameObject _nullPlaceInfo;
	public UILabel _txtQuestPlace;
	public UIButton _goButton;
	public UIDraggablePanel _panelMenuList;
	public UIGrid _listRoot;
	public UIScrollBar _scrollBar;
	
	private List<MainMenuItem> _menuItems;
	/// <summary>
	/// Raw index into the getCollaboStoryEpisode array.
	/// </summary>
	private int _targetEpisodeIdx;
	/// <summary>
	/// Row of the selected quest, or -1; ResetPanel leaves it alone, and CreateQuestList sets it
	/// from _targetQuestID.
	/// </summary>
	private int _targetQuestIdx;
	private float _lastEpisodeScrollVal;
	private bool _hideScrollBar;
	
	// layout setting
	private float _borderTop;
	private float _borderBtm;
	
	public override void Initialize( PanelScenario panelScenario )
	{
		base.Initialize( panelScenario );
		
		_menuItems = new List<MainMenuItem>();
		_targetEpisodeIdx = -1;
		_targetQuestIdx = -1;
		_lastEpisodeScrollVal = 0.0f;
		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = false;

		_type = MenuType.SelectEpisode;

		GameObject uiroot = GameObject.Find("UI_Root");
		float uiPosition = uiroot.transform.localScale.y;
		_borderTop = 400.0f * uiPosition;
		_borderBtm = -400.0f * uiPosition;
	}
	
	public override void SetScenarioPage()
	{
		_panelScenario.SetCategory( PanelScenario.ScenarioType.CollaboStory );
		// obtain targetQuestID from petlist or mainmenu
		if (  _targetQuestID > 0 )
		{
			// FindTargetEpisodeIdx advances its counter for every episode, so it returns a raw
			// array index, the same value CreateEpisodeList passes to SetEpisode.
			_targetEpisodeIdx = FindTargetEpisodeIdx( _targetQuestID );
			// An id found in no episode is dropped and the episode list is shown.
			if ( _targetEpisodeIdx < 0 ) {
				_targetQuestID = -1;
				CreateEpisodeList();
			}
			else {
				_type = MenuType.SelectQuest;
				CreateQuestList();
			}
		}
		else if ( _targetEpisodeIdx >= 0 ) {
			CreateQuestList();
		}
		else {
			CreateEpisodeList();
		}
	}
	
	public override void SelectMenu( GameObject menuItem )
	{
		MainMenuItem item = menuItem.GetComponent<MainMenuItem>();
		switch ( _type )
		{
			// select episode
			case MenuType.SelectEpisode:
				SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
				_targetEpisodeIdx = item.GetIndex();
				_targetQuestID = -1;
				_type = MenuType.SelectQuest;
				_lastEpisodeScrollVal = _scrollBar.scrollValue;
				_scrollBar.gameObject.SetActive(false);
				
				_panelScenario.ChangeScenario( PanelScenario.ScenarioType.CollaboStory );
				break;
			
			// select quest
			case MenuType.SelectQuest:
				int idx = item.GetIndex();
				// Only a second tap on the already selected row can play the drama; uncleared
				// quests give no sound or action.
				if ( _targetQuestIdx == idx )
				{
					int questID = _menuItems[idx].GetQuestID();
					if ( DataManager.quest.isCleared( questID ) )
					{
						SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
						_targetQuestID = questID;
						_panelScenario.PlayQuestDrama( _targetQuestID );
					}
				}
				else {
					SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
					// Clears the old row's highlight before marking the new row.
					if ( _targetQuestIdx >= 0 ) {
						_menuItems[_targetQuestIdx].SetActiveBase(false);
					}
					_targetQuestID = _menuItems[idx].GetQuestID();
					_targetQuestIdx = idx;
					_menuItems[idx].SetActiveBase(true);
					SetQuestInfo( _targetQuestID, _menuItems[idx].GetMenuState() );
				}
				break;
			
		}
	}
	
	public override void ResetPanel()
	{
		_type = MenuType.SelectEpisode;
		_targetEpisodeIdx = -1;
		_targetQuestID = -1;
		_panelMenuList.DisableSpring();
	}
	
	public override bool Back()
	{
		MenuType tmpType = _type;
		ResetPanel();
		switch (tmpType) {
		case MenuType.SelectEpisode:
			_lastEpisodeScrollVal = 0.0f;
			break;
		case MenuType.SelectQuest:
			_panelScenario.ChangeScenario( PanelScenario.ScenarioType.CollaboStory );
			break;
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
		if ( _targetQuestIdx < 0 || _targetQuestIdx >= _menuItems.Count ) {
			DebugUtils.Assert( false, "PanelSideStory.SetCurrentEffect(): idx = " + _targetQuestIdx  );
			return;
		}
		_menuItems[_targetQuestIdx].SetEffect( 0.05f, MainMenuItem.MenuState.Active );
	}
	public override bool SetNextEffect()
	{
		// if last quest in this episode, reset _targetQuestIdx
		if ( DataManager.episode.isLastEpisode( _targetQuestID ) )
		{
			_targetQuestIdx = -1;
			_panelMenuList.ResetPosition();
			return false;
		}
		
		EpisodeList[] episodeLists = DataManager.episode.getCollaboStoryEpisode();
		
		// Titles come from the episode's first EpisodeInfo, so nextIdx must be within both the row
		// count and the title array; if not, it asserts, leaves the cursor as is and returns true.
		EpisodeInfo episode = episodeLists[_targetEpisodeIdx].episode[0];
		int nextIdx = _targetQuestIdx+1;
		
		if ( episode == null ||	episode.title == null || nextIdx < 0 || nextIdx >= _menuItems.Count || nextIdx >= episode.title.Length )
		{
			DebugUtils.Assert( false, "PanelCollaboStory.SetNextEffect(): idx = " + nextIdx );
			return true;
		}
     
		_menuItems[nextIdx].SetEffect();
		
		// set title of next quest
		_targetQuestIdx = nextIdx;
		_menuItems[nextIdx].SetMenuState( MainMenuItem.MenuState.Current, MainMenuItem.ButtonActiveState.ActiveOnly );
		// For example, nextIdx 2 gives the number 3, a newline, then title[2].
		string title = "第" + (nextIdx+1) + "話\n";
		title += episode.title[nextIdx];
		_menuItems[nextIdx].SetTitle( title );
	
		// set quest info of next quest
		SetQuestInfo( _menuItems[nextIdx].GetQuestID(), MainMenuItem.MenuState.Current );
		// Hidden after SetQuestInfo, which shows the button for Current quests.
		_goButton.cachedGameObject.SetActive(false);
		return true;
	}
	public override bool IsEffectDone()
	{
		if ( _targetQuestIdx < 0 || _targetQuestIdx >= _menuItems.Count ) {
			DebugUtils.Assert( false, "PanelSideStory.IsEffectDone(): _targetQuestIdx = " + _targetQuestIdx );
			return true;
		}
		return _menuItems[_targetQuestIdx].IsEffectEnd();
	}
	
	private void CreateEpisodeList()
	{
		_panelScenario.SetPageType( true );
		_nullLeftPages.SetActive(true);
		_nullPlaceInfo.SetActive(false);
		EpisodeList[] episodeLists = DataManager.episode.getCollaboStoryEpisode();
		
		EpisodeInfo targetEpisode;

		int prevMaxCount = _menuItems.Count;
		int count = 0;
		MainMenuItem.MenuState state;
		GameObject itemObj = null;
		MainMenuItem episodeMenu = null;
		GameObject scrollRoot = _listRoot.gameObject;
		GameObject tempPrefab = null;
		for (int i = 0; i < episodeLists.Length; i++) {
			// An episode is skipped when it is not marked collabo, has no quest array, or
			// GetEpisodeMenuState returns Disable.
			if (!episodeLists[i].collabo)
			{
				continue;
			}
			
			targetEpisode = episodeLists[i].episode[0];
			
			if ( targetEpisode.quest == null )
			{
				continue;
			}
			
			state = GetEpisodeMenuState( targetEpisode );
			if ( state == MainMenuItem.MenuState.Disable ) {
				continue;
			}
			if ( count >= prevMaxCount ) {
				if ( tempPrefab == null ) {
					tempPrefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
				}
				itemObj = NGUITools.AddChild( scrollRoot, tempPrefab );
				episodeMenu = itemObj.GetComponent<MainMenuItem>();
				episodeMenu.InitMenuItem( this, _borderTop, _borderBtm );
				_menuItems.Add( episodeMenu );
			}
			else {
				episodeMenu = _menuItems[count];
				episodeMenu.gameObject.SetActive(true);
			}
			episodeMenu.SetActiveBase(false);
			episodeMenu.name = ( string.Format("MainMenuItem_{0:D3}", count ) );
			// Passes i, so SelectMenu stores the raw array index.
			episodeMenu.SetEpisode( i, targetEpisode, state );
			count++;
		}
		
		for (int i = count; i < prevMaxCount; i++) {
			_menuItems[i].gameObject.SetActive(false);
		}
		
		_listRoot.Reposition();
		_panelMenuList.ResetPosition();
		
		if ( !_hideScrollBar ) {
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
			_scrollBar.scrollValue = _lastEpisodeScrollVal;
		}
	}
	/// <summary>
	/// The first uncleared quest decides: playable gives Current, otherwise Disable. If every quest
	/// is cleared, or the list is empty, the result is Active.
	/// </summary>
	private MainMenuItem.MenuState GetEpisodeMenuState( EpisodeInfo episode )
	{
		int[] questList = episode.quest;
		MainMenuItem.MenuState tmpState = MainMenuItem.MenuState.Active;
		for (int i = 0; i < questList.Length; i++) {
			if ( !DataManager.quest.isCleared( questList[i] ) )
			{
				if ( DataManager.quest.isPlayable( questList[i] ) ) {
					tmpState = MainMenuItem.MenuState.Current;
				}
				else {
					tmpState = MainMenuItem.MenuState.Disable;
				}
				break;
			}
		}
		
		return tmpState;
	}
	
	private void CreateQuestList()
	{
		_nullLeftPages.SetActive(true);
		_nullPlaceInfo.SetActive(false);
		EpisodeList[] episodeList = DataManager.episode.getCollaboStoryEpisode();
		// Requires a valid _targetEpisodeIdx; only the first EpisodeInfo is used.
		EpisodeInfo targetEpisode = episodeList[_targetEpisodeIdx].episode[0];
		_panelScenario.SetCategory( PanelScenario.ScenarioType.CollaboStory, targetEpisode.name );
		int[] questList = targetEpisode.quest;
		_targetQuestIdx = -1;
		bool isLast = true;
		// Rows up to maxReadedStoryNum are Active, the next is Current, and the rest are Disable.
		// A target at index 3 gives rows 0 to 2 Active and row 3 Current. Without a target, a
		// first uncleared quest at index 2 gives rows 0 and 1 Active. isLast stays true only when
		// no row stops the scan.
		int maxReadedStoryNum = questList.Length;
		if ( _targetQuestID > 0 ) {
			for (int i = 0; i < questList.Length; i++) {
				if ( _targetQuestID == questList[i] ) {
					_targetQuestIdx = i;
					maxReadedStoryNum = i-1;
					isLast = false;
					break;
				}
			}
		}
		else {
			for (int i = 0; i < questList.Length; i++) {
				if ( !DataManager.quest.isCleared( questList[i] ) )
				{
					maxReadedStoryNum = i - 1;
					isLast = false;
					break;
				}
			}
		}

		int prevMaxCount = _menuItems.Count;
		int count = 0;
		GameObject itemObj = null;
		MainMenuItem episodeMenu = null;
		MainMenuItem.MenuState state;
		GameObject scrollRoot = _listRoot.gameObject;
		GameObject tempPrefab = null;
		for (int i = 0; i < questList.Length; i++) {
			if ( i >= prevMaxCount ) {
				if ( tempPrefab == null ) {
					tempPrefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
				}
				itemObj = NGUITools.AddChild( scrollRoot, tempPrefab );
				episodeMenu = itemObj.GetComponent<MainMenuItem>();
				episodeMenu.InitMenuItem( this, _borderTop, _borderBtm );
				_menuItems.Add( episodeMenu );
			}
			else {
				episodeMenu = _menuItems[i];
				episodeMenu.gameObject.SetActive(true);
			}
			episodeMenu.name = ( string.Format("MainMenuItem_{0:D3}", i ) );
			episodeMenu.SetActiveBase(false);
			state = MainMenuItem.MenuState.Disable;
			if ( i <= maxReadedStoryNum ) {
				state = MainMenuItem.MenuState.Active;
			}
			else if ( i == maxReadedStoryNum + 1 ) {
				state = MainMenuItem.MenuState.Current;
			}
			episodeMenu.SetQuest( i, questList[i], state, MainMenuItem.ButtonActiveState.ActiveAndCurrent, true );
			count++;
		}
		
		for (int i = count; i < prevMaxCount; i++) {
			_menuItems[i].gameObject.SetActive(false);
		}
		
		_listRoot.Reposition();
		
		// if use last quests from petlist, recenterize target quest
		_panelMenuList.ResetPosition();
		
		// focus at targetquest
		if ( _targetQuestIdx >= 0 ) {
			SetFocus( _targetQuestIdx );
			SetQuestInfo( _menuItems[_targetQuestIdx].GetQuestID(), MainMenuItem.MenuState.Current );
			_menuItems[_targetQuestIdx].SetMenuState( MainMenuItem.MenuState.Current, MainMenuItem.ButtonActiveState.ActiveOnly );
			// Walks the whole pool, so inactive leftover rows also lose their drama icon.
			foreach (MainMenuItem item in _menuItems) {
				item.SetDramaIcon( false );
			}
			_goButton.cachedGameObject.SetActive(false);
		}
		
		// The page type gets isLast from the scan above, unlike the episode list, which always
		// passes true.
		_panelScenario.SetPageType( isLast );
		
		if ( !_hideScrollBar ) {
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
		}
	}
	
	private void SetQuestInfo( int questID, MainMenuItem.MenuState state )
	{
		QuestDigest questDigest = DataManager.quest.findDigest( questID );
		// An unknown quest hides the place panel and leaves the Go button unchanged.
		if ( questDigest == null ) {
			_nullPlaceInfo.SetActive( false );
			return;
		}
		
		if ( !_nullPlaceInfo.activeSelf ) {
			_nullPlaceInfo.SetActive(true);
		}
	    string placeName = string.Empty;
		bool isPlayable = false;
		int areaId = questDigest.area_id;
		int placeId = questDigest.place_id;
		daAreaInfo areaInfo = DataManager.map.getAreaInfo( areaId );
		if (areaInfo != null)
		{
			daPlaceInfo place = areaInfo.getPlace( placeId );
			if (place != null)
			{
				placeName = place.name;
				
				// A quest is playable only when its state is Current, the area is not capped, the
				// place is enabled and the quest is playable; the Go button's enabled flag follows
				// this.
				if ( state == MainMenuItem.MenuState.Current )
				{
					bool canEnterTown = ( !areaInfo.isCapped && place.enable );
					if ( canEnterTown )
					{
						isPlayable = DataManager.quest.isPlayable(questDigest.quest_id);
					}
				}
			}
		}
		_txtQuestPlace.text = "場所：" + placeName;
		
		if ( state == MainMenuItem.MenuState.Current ) {
			_goButton.cachedGameObject.SetActive(true);
			_goButton.isEnabled = isPlayable;
		}
		else {
			_goButton.cachedGameObject.SetActive(false);
		}
	}
	
	private int FindTargetEpisodeIdx( int questID )
	{
		EpisodeList[] episodeLists = DataManager.episode.getCollaboStoryEpisode();
		if ( episodeLists == null ) {
			return -1;
		}
		EpisodeInfo episode = null;
		int count = 0;
		for (int i = 0; i < episodeLists.Length; i++) {
			episode = episodeLists[i].episode[0];
			for (int j = 0; episode.quest != null && j < episode.quest.Length; j++) {
				if ( episode.quest[j] == questID ) {
					return count;
				}
			}
			count++;
		}
		return -1;
	}
	
	
	private void SetFocus( int index )
	{
		// Rows 0 to 2 get no scroll; for example, index 5 with cellHeight 100 moves the list by
		// 100 * 4 - 10 = 390.
		if ( index <= 2 ) {
			return;
		}
		float offset = _listRoot.cellHeight * ( index - 1 );
		offset -= 10;
		_panelMenuList.MoveRelative( new Vector3( 0.0f, offset, 0.0f ) );
	}
	
	private void OnClickGo()
	{
		QuestDigest questDigest = DataManager.quest.findDigest( _targetQuestID );
		if ( questDigest == null ) {
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		
		// goto command check
		SeqMap._currentMapType = SeqMap.MapType.Town;
		daAreaInfo areaInfo = DataManager.map.getAreaInfo(questDigest.area_id);
		if ( areaInfo != null )
		{
			SeqMap._currentWorldID = areaInfo.worldId;
			PlayerPrefs.SetInt("WorldId", areaInfo.worldId );
		}
		
		SeqMap._currentAreaID = questDigest.area_id;
		SeqMap._currentTownID = questDigest.place_id;

		// The keys are built per area from the area id; the area's LastTo value is set to -1.
		PlayerPrefs.SetInt( "LastFrom" + questDigest.area_id.ToString(), questDigest.place_id);
		PlayerPrefs.SetInt( "LastTo" + questDigest.area_id.ToString(), -1);
		
		_panelScenario.OnClickGo();
	}
}
