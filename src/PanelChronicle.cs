/*
 * Lists released cover events as menu rows and, once one is picked, reuses the same rows to show
 * that event's quests between two cover-result rows, with the player's point and rank digest
 * beside them. SetScenarioPage picks the view from two values: the static _targetEventID, which
 * lets a caller jump straight to an event, and _targetEventIdx, the chosen index into the COVER
 * book list. Picking an event in SelectMenu stores its index and asks the parent panel to
 * redisplay the Chronicle scenario. Back and ResetPanel clear the selection. Rows are made from a
 * prefab only when the pool is too small, and surplus rows are deactivated rather than destroyed;
 * Initialize must run first because it creates the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelChronicle : PanelScenarioBase
{
	/// <summary>
	/// Static, so it is shared by every instance; -1 means no jump is pending. SetScenarioPage
	/// consumes it, and selecting an event or resetting clears it.
	/// </summary>
	public static int _targetEventID = -1;
	
	public UIDraggablePanel _panelCampaignList;
	public UIGrid _listRoot;
	public UIScrollBar _scrollBar;
	
	public UIDraggablePanel _panelTxtScroll;
	public GameObject _nullScrollTxt;
	public GameObject _nullRankBox;
	public UILabel _txtTitle;
	public UILabel _txtEventDigest;
	public GameObject _noAttendInfo;
	public Transform _eventDataBase;
	public Transform _nullFinalPt;
	public Transform _nullFinalRank;
	public UILabel _txtPtNum;
	public UILabel _txtRankNum;
	
	/// <summary>
	/// Pool shared by both list builders; its Count is the largest number of rows ever needed.
	/// </summary>
	private List<CampMenuItem> _menuItems;
	/// <summary>
	/// Index into the COVER book list, not an event id; -1 means the event list is shown.
	/// </summary>
	private int _targetEventIdx;
	/// <summary>
	/// Saved when an event is chosen and restored when the event list is rebuilt; Back from the
	/// event list zeroes it.
	/// </summary>
	private float _lastEpisodeScrollVal;
	private bool _hideScrollBar;
	/// <summary>
	/// Result matching the selected event, or null when none matches; CreateEventDigest switches
	/// its layout on this.
	/// </summary>
	private CoverResult _result;
	
	// layout setting
	private float _borderTop;
	private float _borderBtm;
	
	public override void Initialize( PanelScenario panelScenario )
	{
		base.Initialize( panelScenario );
		
		_menuItems = new List<CampMenuItem>();
		_targetEventIdx = -1;
		_lastEpisodeScrollVal = 0.0f;
		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = false;

		_type = MenuType.SelectEpisode;
		
		GameObject uiroot = GameObject.Find("UI_Root");
		float uiPosition = uiroot.transform.localScale.y;
		// The borders scale with the UI root's vertical scale, e.g. a scale of 0.0025 gives 1 and
		// -1.
		_borderTop = 400.0f * uiPosition;
		_borderBtm = -400.0f * uiPosition;
	}

	
	public override void SetScenarioPage()
	{
		// obtain targetEventID from mainmenu
		if (_targetEventID >= 0) {
			FindTargetEvent(_targetEventID);
			_targetEventID = -1;
			// An unknown id falls back to the event list.
			if (_targetEventIdx >= 0) {
				_type = MenuType.SelectQuest;
				CreateQuestList();
			}
			else {
				CreateEventList();
			}
		}
		else if (_targetEventIdx < 0) {
			CreateEventList();
		}
		else {
			BookList bookList = DataManager.booklist.GetBookList(BOOK_TYPE.COVER);
			// The result is looked up again because _result may still belong to an earlier event;
			// an out-of-range index rebuilds nothing.
			if (bookList != null && _targetEventIdx < bookList.list.Length) {
				BookData targetEvent = bookList.list[_targetEventIdx];
				_result = null;
				if (DataManager.cover != null && DataManager.cover.result != null) {
					CoverResult[] resultList = DataManager.cover.result;
					for (int i = 0; i < resultList.Length; i++) {
						if (resultList[i].cover_id == targetEvent.id) {
							_result = resultList[i];
							break;
						}
					}
				}
				
				CreateQuestList();
			}
		}
		
	}
	private void FindTargetEvent( int targetEventID )
	{
		_targetEventIdx = -1;
		_result = null;
		
		BookList bookList = DataManager.booklist.GetBookList( BOOK_TYPE.COVER );
		if ( bookList != null ) {
			BookData[] bookDatas = bookList.list;
			for (int i = 0; i < bookDatas.Length; i++) {
				if ( bookDatas[i].id == targetEventID ) {
					_targetEventIdx = i;
					break;
				}
			}
		}
		
		if ( DataManager.cover != null && DataManager.cover.result != null )
		{
			CoverResult[] resultList = DataManager.cover.result;
			for (int i = 0; i < resultList.Length; i++) {
				// Matches on the static id, which SetScenarioPage clears only after this returns,
				// so it still equals the argument there.
				if (resultList[i].cover_id == _targetEventID) {
					_result = resultList[i];
					break;
				}
			}
		}
	}
	
	public override void SelectMenu( GameObject menuItem )
	{
		CampMenuItem item = menuItem.GetComponent<CampMenuItem>();
		switch ( _type )
		{
			// select event
			case MenuType.SelectEpisode:
				SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
				// The stored index is the book-list index given to SetEvent, not the row position,
				// because unreleased events leave gaps in the rows.
				_targetEventIdx = item.GetIndex();
				_targetEventID = -1;
				_type = MenuType.SelectQuest;
				_lastEpisodeScrollVal = _scrollBar.scrollValue;
				_scrollBar.gameObject.SetActive(false);
				
				_panelScenario.ChangeScenario( PanelScenario.ScenarioType.Chronicle );
				break;
			
			// select quest
			case MenuType.SelectQuest:
				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				int idx = item.GetIndex();
				// A negative index is treated as a cover-result row, and the item's quest id is
				// passed on as the drama mode.
				if ( idx < 0 ) {
					PlayCoverResult( item.GetQuestID() );
				}
				else {
					int questID = item.GetQuestID();
					_panelScenario.PlayQuestDrama( questID );
				}
				break;
			
		}
	}
	
	public override void ResetPanel()
	{
		_type = MenuType.SelectEpisode;
		_targetEventID = -1;
		_targetEventIdx = -1;
		_panelCampaignList.DisableSpring();
	}
	
	public override bool Back ()
	{
		// The type is captured before ResetPanel resets it to SelectEpisode. Back from the quest
		// list returns to the event list; back from the event list only forgets the saved scroll.
		MenuType tmpType = _type;
		ResetPanel();
		switch (tmpType) {
		case MenuType.SelectEpisode:
			_lastEpisodeScrollVal = 0.0f;
			break;
		case MenuType.SelectQuest:
			_panelScenario.ChangeScenario( PanelScenario.ScenarioType.Chronicle );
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
	
	public override void HideLeftPages( bool hide )
	{
		// Left pages can always be hidden, but requests to show them are ignored while the event
		// list is up.
		if ( !hide && _type == MenuType.SelectEpisode ) {
			return;
		}
		_nullLeftPages.SetActive( !hide );
	}
	
	private void CreateEventList()
	{
		_panelScenario.SetPageType( true );
		_nullLeftPages.SetActive(false);
		
		_panelScenario.SetCategory( PanelScenario.ScenarioType.Chronicle, "戦の年代記" );
		
		// Rows reuse pooled items in order, and new items are made only past the old pool size;
		// the prefab is loaded at most once per call.
		int prevMaxCount = _menuItems.Count;
		int count = 0;
		BookList bookList = DataManager.booklist.GetBookList( BOOK_TYPE.COVER );
		if ( bookList != null ) {
			BookData[] bookDatas = bookList.list;
			GameObject itemObj = null;
			CampMenuItem campaign = null;
			GameObject scrollRoot = _listRoot.gameObject;
			GameObject tempPrefab = null;
			for (int i = 0; i < bookDatas.Length; i++) {
				// An event is listed only when release_time is non-negative and not later than
				// server time, so -1 hides it; count advances only for listed events, so row names
				// stay sequential.
				if ( bookDatas[i].release_time >= 0 && bookDatas[i].release_time <= DataManager.getServerTime() )
				{
					if ( count >= prevMaxCount ) {
						if ( tempPrefab == null ) {
							tempPrefab = Resources.Load("2D/Prefab/Scenario/CampainMenuItem") as GameObject;
						}
						itemObj = NGUITools.AddChild( scrollRoot, tempPrefab );
						campaign = itemObj.GetComponent<CampMenuItem>();
						campaign.InitMenuItem( this, _borderTop, _borderBtm );
						_menuItems.Add( campaign );
					}
					else {
						campaign = _menuItems[count];
						campaign.gameObject.SetActive(true);
					}
					campaign.name = ( string.Format("EventMenuItem_{0:D3}", count ) );
					campaign.SetEvent( i, bookDatas[i], CampMenuItem.MenuState.Active );
					count++;
				}
			}
		}
		
		for (int i = count; i < prevMaxCount; i++) {
			_menuItems[i].gameObject.SetActive(false);
		}
		
		_panelCampaignList.DisableSpring();
		// With no listed events, the grid is neither repositioned nor reset.
		if ( count > 0 ) {
			_listRoot.Reposition();
			_panelCampaignList.ResetPosition();
		}
		
		if ( !_hideScrollBar ) {
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
			// Restores the position saved when an event was picked.
			_scrollBar.scrollValue = _lastEpisodeScrollVal;
		}
	}
	
	
	private void CreateQuestList()
	{
		_panelScenario.SetPageType( true );
		_panelScenario.HideCategory();
		_nullLeftPages.SetActive(true);
		
		int prevMaxCount = _menuItems.Count;
		int count = 0;
		BookList bookList = DataManager.booklist.GetBookList( BOOK_TYPE.COVER );
		string eventDesc = string.Empty;
		if ( bookList != null ) {
			// Requires a valid _targetEventIdx, because it indexes the array directly.
			BookData targetEvent = bookList.list[_targetEventIdx];
			_txtTitle.text = targetEvent.title;
			AdjustTxtWidth();
			eventDesc = targetEvent.desc;
			int[] questList = targetEvent.quest_list;
			// The first and last rows are cover results and the rest are quests, e.g. 3 quests
			// give 5 rows: row 0 cover(true), rows 1 to 3 quests 0 to 2, row 4 cover(false).
			count = questList.Length + 2;
			
			int quest_idx = 0;
			GameObject itemObj = null;
			CampMenuItem campaign = null;
			GameObject scrollRoot = _listRoot.gameObject;
			GameObject tempPrefab = null;
			for (int i = 0; i < count; i++) {
					if ( i >= prevMaxCount ) {
						if ( tempPrefab == null ) {
							tempPrefab = Resources.Load("2D/Prefab/Scenario/CampainMenuItem") as GameObject;
						}
						itemObj = NGUITools.AddChild( scrollRoot, tempPrefab );
						campaign = itemObj.GetComponent<CampMenuItem>();
						campaign.InitMenuItem( this, _borderTop, _borderBtm );
						_menuItems.Add( campaign );
					}
					else {
						campaign = _menuItems[i];
						campaign.gameObject.SetActive(true);
					}
					campaign.name = ( string.Format("EventMenuItem_{0:D3}", i ) );
					campaign.SetActiveBase(false);
					if ( i == 0 || i == count - 1 ) {
						campaign.SetCoverResult( i == 0, CampMenuItem.MenuState.Active );
					}
					else {
						campaign.SetQuest( quest_idx, questList[quest_idx], CampMenuItem.MenuState.Active );
						quest_idx++;
					}
			}
		}
		for (int i = count; i < prevMaxCount; i++) {
			_menuItems[i].gameObject.SetActive(false);
		}
		
		_listRoot.Reposition();
		_panelCampaignList.ResetPosition();
		
		if ( !_hideScrollBar ) {
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;
		}
		CreateEventDigest( eventDesc );
	}
	private void CreateEventDigest( string eventDesc )
	{
		// With no result, the rank box stays but both lines are hidden, the no-attend marker
		// shows, the base height is 100 and the plain description has literal backslash-n pairs
		// turned into newlines.
		if (_result == null) {
			_nullRankBox.SetActive(true);
			_nullFinalPt.gameObject.SetActive(false);
			_nullFinalRank.gameObject.SetActive(false);
			_noAttendInfo.SetActive(true);
			Vector3 tmpScale = _eventDataBase.localScale;
			tmpScale.y = 100.0f;
			_eventDataBase.localScale = tmpScale;
			_txtEventDigest.lineWidth = 282;
			_txtEventDigest.text = string.Empty;
			if ( eventDesc != null ) {
				_txtEventDigest.text = eventDesc.Replace( "\\n", "\n" );
			}
		}
		else {
			_noAttendInfo.SetActive(false);
			int numRank = 0;
			// Points show when they are 0 or more and rank when above 0; numRank counts the
			// visible lines and picks the layout.
			if ( _result.point >= 0 ) {
				_nullFinalPt.gameObject.SetActive(true);
				_txtPtNum.text = _result.point.ToString() + "pt";
				numRank++;
			}
			else {
				_nullFinalPt.gameObject.SetActive(false);
			}
			
			if ( _result.rank > 0 ) {
				_nullFinalRank.gameObject.SetActive(true);
				_txtRankNum.text = "第" + _result.rank.ToString() + "位";
				numRank++;
			}
			else {
				_nullFinalRank.gameObject.SetActive(false);
			}
			
			if ( numRank > 0 ) {
				_nullRankBox.SetActive(true);
				Vector3 tmpScale = _eventDataBase.localScale;
				// One line is centred at y 40 on a base of 100; two lines sit at 68 and 10 on a
				// base of 150.
				if ( numRank == 1 ) {
					Vector3 tmpCenterPos;
					if ( _nullFinalPt.gameObject.activeSelf ) {
						tmpCenterPos = _nullFinalPt.localPosition;
						tmpCenterPos.y = 40.0f;
						_nullFinalPt.localPosition = tmpCenterPos;
					}
					else {
						
						tmpCenterPos = _nullFinalRank.localPosition;
						tmpCenterPos.y = 40.0f;
						_nullFinalRank.localPosition = tmpCenterPos;
					}
					tmpScale.y = 100.0f;
				}
				else {
					Vector3 tmpCenterPos = _nullFinalPt.localPosition;
					tmpCenterPos.y = 68.0f;
					_nullFinalPt.localPosition = tmpCenterPos;
					tmpCenterPos = _nullFinalRank.localPosition;
					tmpCenterPos.y = 10.0f;
					_nullFinalRank.localPosition = tmpCenterPos;
					tmpScale.y = 150.0f;
				}
				_eventDataBase.localScale = tmpScale;
			}
			else {
				_nullRankBox.SetActive(false);
			}
			
			string digest = _result.text;
			// The placeholder run is replaced with the player's hero name before the escaped
			// newlines are converted.
			digest = digest.Replace("※※※※※※", DataManager.user.player.heroName );
			digest = digest.Replace( "\\n", "\n" );
			
			_txtEventDigest.lineWidth = 282;
			_txtEventDigest.text = digest;
			// When ReProcessText changes the wrapped text, the label is widened by 0.7 of its x
			// scale (scale 20 adds 14) and given the reprocessed text.
			string tmpProcessedText = _txtEventDigest.processedText;
			tmpProcessedText = StringExtensions.ReProcessText( tmpProcessedText );
			if ( _txtEventDigest.processedText != tmpProcessedText ) {
				_txtEventDigest.lineWidth += (int)(_txtEventDigest.cachedTransform.localScale.x*0.7f);
				_txtEventDigest.text = tmpProcessedText;
			}
		}
		
		// move over backgrounds
		BoxCollider collider = NGUITools.AddWidgetCollider(_nullScrollTxt);
		Vector3 tmpCenter = collider.center;
		tmpCenter.z = 0.0f;
		collider.center = tmpCenter;
		
		_panelTxtScroll.DisableSpring();
		_panelTxtScroll.ResetPosition();
	}
	
	private void PlayCoverResult( int mode )
	{
		// Does nothing without a selected event; mode is forwarded unchanged with the event's id.
		if ( _targetEventIdx < 0 ) {
			return;
		}
		
		BookList bookList = DataManager.booklist.GetBookList( BOOK_TYPE.COVER );
		int coverId = -1;
		if ( bookList != null ) {
			BookData targetEvent = bookList.list[_targetEventIdx];
			coverId = targetEvent.id;
		}
		
		if ( coverId >= 0 ) {
			_panelScenario.PlayEventDrama( coverId, mode );
		}
	}
	
	private void AdjustTxtWidth()
	{
		// Picks the line with the most characters, not the widest printed line.
		string[] labels = _txtTitle.processedText.Split('\n');
		string label = string.Empty;
		
		for (int i = 0; i < labels.Length; i++) {
			if (labels[i].Length > label.Length) {
				label = labels[i];
			}
		}
		
		Vector3 tmpScale = _txtTitle.cachedTransform.localScale;
		Vector2 size = _txtTitle.font.CalculatePrintedSize(label, true, UIFont.SymbolStyle.None);
		float calculatedWidth = tmpScale.y * size.x;
		
		// Example: y scale 20 and printed width 25 give 500, which exceeds 375, so x = 20 * 0.75 =
		// 15; otherwise x is set back to y.
		if (calculatedWidth > 375f) {
			tmpScale.x = tmpScale.y * (375f / calculatedWidth);
		}
		else {
			tmpScale.x = tmpScale.y;
		}
		_txtTitle.cachedTransform.localScale = tmpScale;
		return;
	}
}
