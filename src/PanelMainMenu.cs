/*
 * Runs the footer main menu: a root object that a SpringPosition slides between a retracted spot
 * and an extended spot, a pull tab that toggles between them, and a row of FooterMenuItem buttons,
 * some with sub-menus. _isMenuIn and _dismissed give three states (in, standby and dismissed), and
 * each transition also enables or disables all buttons. Every frame, Update refreshes the lottery,
 * friend request and finished search counters, rewriting them only when their values change. Start
 * sets each item's sequence name and, outside the tutorial, applies event badges once. Other code
 * asks by MainMenuType for item positions and button objects, including Party sub-items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelMainMenu : MonoBehaviour {
	
	/// <summary>
	/// These values index both _footerMenuItems and _menuSeqName, so the inspector array must
	/// follow this order. Max equals the number of entries (9).
	/// </summary>
	public enum MainMenuType 
	{
		Information = 0,	// お知らせ
		Party,				// パーティ編成
		Compose,			// 強化
		Search,				// 素材探索
		Lottery,			// 福来符
		Friend,				// 友達管理
		Shop,				// ショップ
		Menu,			// メニュー（オプション画面）
		Alchemy,			// 錬金術

		Max
	}

	/// <summary>
	/// Indexes into the Party item's sub-menu _items.
	/// </summary>
	public enum ArcanaSubMenu
	{
		Party = 0,		// パーティ編成
		Sell,			// 売却
		Compose,		// 強化
	}

	// Use this for initialization
	private void Awake () 
	{
		_springPos = _nullMenuMoveRoot.GetComponent<SpringPosition>();
		// Placed directly at the retracted position with the spring off, so the panel starts
		// hidden without animating.
		_nullMenuMoveRoot.transform.localPosition = _targetOut;
		_springPos.target = _targetOut;
		_springPos.enabled = false;

		_isMenuIn = false;

		SetAllFooterMenuEnable( false );

		// 再初期化に対応できるように
        _dismissed = false;
		// -1 is never a real count, so the first Update always writes both counters.
		_reqNum = -1;
		_arcanaPt = -1;
	}
	
	private void Start()
	{
		int i = 0;
		// Pairs each item with the sequence name at the same index. Items beyond the length of
		// _menuSeqName are left uninitialized.
		foreach( FooterMenuItem item in _footerMenuItems )
		{
			if( i >= _menuSeqName.Length )
				break;
			
			item.Initialize( this.gameObject, _menuSeqName[i] );
			// Outside the tutorial, this re-enables the buttons that Awake disabled.
			item.SetButtonEnable( !(SequenceManager.IsTutorial()) );
			item.SetEventPopActive( false );

			i++;
		}


		if( !SequenceManager.IsTutorial() )
		{
			DisplayFooterMenuEventPop();
		}

		_subMenuTouchBlock.SetActive( false );
	}

	private void Update()
	{
		// 福来符ポイントのカウンタ表示を 福来符*10 = GachaPt　なので10で割る。0の場合は非表示
		int arcanaPt = DataManager.user.player.gachaPt;
		if( _arcanaPt != arcanaPt ) {
			// Integer division, so normalgacha_rate must be non-zero. With a rate of 10: 35 points
			// shows 3, 120 gives 12 and shows "10+", and 9 gives 0, which hides the counter.
			int num = arcanaPt / DataManager.config.normalgacha_rate;
			
			if( num > 0 ) 
			{
				_lotteryCounter.SetActive( true );

				if( num > 10 ) {
					_lotteryNum.text = "10+";	// 11と表示するのもいやだし、10+を表示する
				} else {
					_lotteryNum.text = num.ToString();
				}
			} 
			else 
			{
				_lotteryCounter.SetActive( false );
			}

			_arcanaPt = arcanaPt;
		}

		// 友達申請数のカウンタ表示 0の場合は非表示
		int reqnum = 0;
		// Missing request data counts as zero.
		if( DataManager.user.offeredCount != null ) {
			reqnum = DataManager.user.offeredCount.cnt;
		}
		if( _reqNum != reqnum )
		{		
			if( reqnum == 0 ) {
				_friendReqCounter.SetActive( false );
			} else {
				_friendReqCounter.SetActive( true );

				// For example, 150 requests show "99+".
				if( reqnum > 99 ) {
					_friendReqNum.text = "99+";	// 100と表示するのもいやだし、99+を表示する
				} else {
					_friendReqNum.text = reqnum.ToString();
				}
			}
			_reqNum = reqnum;
		}
		
		// 素材探索終了数のカウンタ表示	0の場合は非表示
		int searchnum = 0;
		if( DataManager.search.explorer_list != null )
		{
			searchnum = DataManager.search.getFinishNum();
			if( _searchNum != searchnum )
			{
				if (searchnum == 0)
				{
					_searchEndCounter.SetActive(false);
				} else
				{
					_searchEndCounter.SetActive(true);
					
					_searchEndNum.text = searchnum.ToString();
				}
				
				_searchNum = searchnum;
			} else
			if (searchnum == 0)
			{
				// Keeps the counter hidden at zero even when the count has not changed.
				_searchEndCounter.SetActive(false);
			}
		}
		else
		{
			// With no explorer list the counter is hidden and the count reset, so a later list
			// with finished searches forces a redraw.
			_searchEndCounter.SetActive(false);
			_searchNum = 0;
		}

		// ＳＡＬＥアイコンの表示
		bool newsale = false;
		if (_shopSaleIcon.activeSelf != newsale)
		{
			_shopSaleIcon.SetActive(newsale);
		}
	}
	#region EventPop
	/// <summary>
	/// Called once from Start, outside the tutorial. It sets badge text on footer items from the
	/// current event badge list.
	/// </summary>
	private void DisplayFooterMenuEventPop()
	{
		// 各バッジの判別
		List<EventBadgeData> eventBadgeDataList = DataManager.eventBadge.GetNowEventBadgeList();
		if (eventBadgeDataList != null)
		{
			string arcanaBadgeText = string.Empty;
			bool isBadgeArcana = false; 

			foreach (EventBadgeData eventBadgeData in eventBadgeDataList)
			{
				int menuIndex = -1;
				switch (eventBadgeData.GetMenuNo())
				{
					case EventBadgeData.BadgeNo.Information:
						menuIndex = (int)PanelMainMenu.MainMenuType.Information;
						break;

					// Arcana badges leave menuIndex at -1 and are applied to the Party item after
					// the loop.
					case EventBadgeData.BadgeNo.Arcana:
					case EventBadgeData.BadgeNo.Arcana_Party:
					case EventBadgeData.BadgeNo.Arcana_Compose:
					case EventBadgeData.BadgeNo.Arcana_Sell:
						if (eventBadgeData.GetMenuNo() == EventBadgeData.BadgeNo.Arcana)
						{
							arcanaBadgeText = eventBadgeData.text;
						}
						else
						{
							isBadgeArcana = true;
						}
						break;

					case EventBadgeData.BadgeNo.Alchemy:
						// Alchemy and Search badges appear only while that feature is open.
						if (DataManager.alchemy.IsAlchemyOpen() || DataManager.alchemyEvent.IsAnomalyOpen())
						{
							menuIndex = (int)PanelMainMenu.MainMenuType.Alchemy;
						}
						break;

					case EventBadgeData.BadgeNo.Search:
						if (DataManager.search.isSearchMaterialOpen())
						{
							menuIndex = (int)PanelMainMenu.MainMenuType.Search;
						}
						break;

					case EventBadgeData.BadgeNo.Gacha:
						menuIndex = (int)PanelMainMenu.MainMenuType.Lottery;
						break;

					case EventBadgeData.BadgeNo.Friend:
						menuIndex = (int)PanelMainMenu.MainMenuType.Friend;
						break;

					case EventBadgeData.BadgeNo.Shop:
						menuIndex = (int)PanelMainMenu.MainMenuType.Shop;
						break;

					case EventBadgeData.BadgeNo.Menu:
						menuIndex = (int)PanelMainMenu.MainMenuType.Menu;
						break;
				}

				// バッジの設定
				if (menuIndex != -1 && !string.IsNullOrEmpty(eventBadgeData.text))
				{
					_footerMenuItems[menuIndex].SetEventPopActive(true, eventBadgeData.text);
				}
			}

			// === 以下、別バッジ処理 ===
			// 神秘符バッジ
			FooterMenuItem arcanaMenu = _footerMenuItems[(int)PanelMainMenu.MainMenuType.Party];
			// The main Arcana badge text wins. The party, compose and sell sub-menu badges only
			// add a generic "EVENT" when the Party item has no badge yet.
			if(!string.IsNullOrEmpty(arcanaBadgeText))
			{
				arcanaMenu.SetEventPopActive(true, arcanaBadgeText);
			}
			else if( isBadgeArcana )
			{
				if(!arcanaMenu.IsEventPop())
				{
					arcanaMenu.SetEventPopActive(true, "EVENT");
				}
			}

		}
	}
	#endregion

	//=============================================================
	public void StandBy() {
		// Dismiss may have deactivated the items once its slide finished, so they are shown again
		// first.
		if( !_nullItems.activeSelf ) {
			_nullItems.SetActive( true );
		}
		
		// Retracted but reachable: the pull tab is on, sub-menus are closed and buttons are
		// disabled.
		_springPos.target = _targetOut;
		_springPos.enabled = true;
		_pullTab.cachedGameObject.SetActive( true );
		_pullTab.enabled = true;

		FooterMenuItem[] items = _footerMenuItems;
		foreach( FooterMenuItem item in items )
		{
			if( item != null ) {
				item.CloseSubMenu();
			}
		}

		_isMenuIn = false;
		SetAllFooterMenuEnable( false );
		_dismissed = false;
	}
	
	public void BringIn() {
		if( !_nullItems.activeSelf ) {
			_nullItems.SetActive( true );
		}
		
		// Slides to _targetIn and enables the buttons. The tab sprite stays disabled until
		// DoneSpringPosition sets it from _isMenuIn.
		_springPos.target = _targetIn;
		_springPos.enabled = true;
		_pullTab.cachedGameObject.SetActive( true );
		_pullTab.enabled = false;
		
		_isMenuIn = true;
		SetAllFooterMenuEnable( true );
		_dismissed = false;
	}
	
	public void Dismiss() {
		_pullTab.cachedGameObject.SetActive( false );

		Vector3 pos = _targetOut;
		// Targets 100 units below the standby spot, so y goes from -116 to -216.
		pos.y -= 100.0f;
		_springPos.target = pos;
		_springPos.enabled = true;
		
		_isMenuIn = false;
		SetAllFooterMenuEnable( false );
		// Lets DoneSpringPosition deactivate the items once the slide ends.
		_dismissed = true;
	}

	public bool IsMenuIn() {
		return _isMenuIn;
	}

	public bool IsMenuStandBy() {
		// True only in the standby state: not pulled in and not dismissed.
		return !_isMenuIn && !_dismissed;
	}

	// メニューパネル立ち絵座標取得用
	public Vector3 GetMenuPos(MainMenuType type)
	{
		Vector3 pos;
        pos = _footerMenuItems[(int)type].transform.localPosition;
		// Adds the extended root height to the item's local position. For example, an item at
		// (200, 10) gives (200, 93, 0).
		pos.y += _targetIn.y;

		return pos;
	}

	// ボタンオブジェ担当者用先生
	public GameObject GetMenuBtnObj(MainMenuType type)
	{
		return _footerMenuItems[(int)type]._button.cachedGameObject;
	}

	// メニューパネル立ち絵座標取得用 サブ付き版
	public Vector3 GetMenuPos(MainMenuType type, ArcanaSubMenu subMenuType)
	{
		// 今のとこパーティ編成のサブメニューのみ取得
		if(type != MainMenuType.Party)
		{
			return GetMenuPos(type);
		}
	
		// 表示座標と返り値用の手続きを初期化
		Vector3 pos = Vector3.zero;
		Vector3 basePos = this.GetMenuPos(type);
		pos += basePos;

		// サブメニューの拾得
		FooterSubMenu subMenu = _footerMenuItems[(int)MainMenuType.Party].GetSubMenu();

		// Adds 120 above the item, 32 more if the item shows a badge, and then the sub-item's
		// local position. Without a sub-menu, the base item position is returned.
		if(subMenu)
		{
			// サブメニューが存在している
			// 基本位置からの移動座標の計算座標用足し込み
			pos.y += 120.0f;
			
			if(_footerMenuItems[(int)MainMenuType.Party].IsEventPop())
			{
				pos.y += 32.0f;
            }
			
			// サブアイテムの取得
			int subItemIndex = (int)subMenuType;
			
			// An out-of-range index leaves the position without the sub-item offset.
			if(subItemIndex < subMenu._items.Length)
			{
				// サブアイテム座標の計算と座標足し込み
				Vector3 menuTemp = subMenu._items[subItemIndex].transform.localPosition;
				pos += menuTemp;
			}
		}

		return pos;
	}

	// ボタンオブジェ担当者用婆先生
	public GameObject GetMenuBtnObj(MainMenuType type, ArcanaSubMenu subMenuType)
	{
		// 今のとこパーティ編成のサブメニューのみ取得
		if(type != MainMenuType.Party)
		{
			return GetMenuBtnObj(type);
		}
		
		// サブメニュー参照の取得
		FooterSubMenu subMenu = _footerMenuItems[(int)MainMenuType.Party].GetSubMenu();
		
		if(subMenu)
		{
			// サブメニューが存在している
			// サブアイテム連番の取得
			int subItemIndex = (int)subMenuType;
			
			// An out-of-range sub-item falls through to the main Party button.
			if(subItemIndex < subMenu._items.Length)
			{
				// サブメニュー要素が通常の範囲内の場合、その番号のボタン要素を返却
				return subMenu._items[subItemIndex]._button.cachedGameObject;
			}
		}

		// 取得できなかった場合はメインメニューをそのまま返却
		return GetMenuBtnObj(type);
	}
	#region リクエスト群
	private void OnTapPullTab() {		
		// The pull tab toggles the menu, and the touch sound plays only when opening.
		if( _isMenuIn ) {
			StandBy ();
		} else {
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
			BringIn ();
		}
	}

	// メニュー引き出し/格納処理が終わったら
	private void DoneSpringPosition() {
		// Runs when the spring ends. After Dismiss it hides the items; otherwise it enables the
		// tab sprite only while the menu is retracted.
		if( _dismissed ) {
			_nullItems.SetActive(false);
		} else {
			_pullTab.enabled = !_isMenuIn;
		}
	}

	private void Tap()
	{
		// Only retracts the menu and never opens it.
		if( _isMenuIn )
		{
			StandBy();
		}
	}
	#endregion
	
	//=============================================================
	private void ShowWebByMessageMenu() 
	{
		string src = DataManager.accessor.getWebURL("web/info");
		ShowWebDialog("【お知らせ】", src);
	}

	private void ShowWebDialog( string header, string src )
	{
		// If the prefab fails to load, the result is null and no dialog is shown.
		GameObject webObj = Instantiate( Resources.Load( "2D/Prefab/Common/Panel_Web" ) ) as GameObject;
		if( webObj != null )
		{
			webObj.name = "Panel_Web";
			PanelWebDialog webDialog = webObj.GetComponent<PanelWebDialog>();

			// 相対パスの場合はURLに変換
			string url = src;
			if( !src.Contains( "http://" ) && !src.Contains( "https://" ) )
			{
				url = DataManager.accessor.getWebURL( src );
			}

			webDialog.SetWebViewDialog( new Action<bool>( ( bool sel ) => {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				// Unity's overloaded == reports a destroyed object as null, so the callback exits
				// if this panel is gone.
				if( this == null ) {
					return;
				}
				if( webDialog == null ) {
					return;
				}
				webDialog.Dismiss( true );
				// Closing the dialog records the news as shown.
				DataManager.session.setNewsShown();
			} ), header, url );
		}
	}

	public void SetMenuContentsAllEnable( MainMenuType type, bool enable )
	{
		int index = (int)type;
		// Only the upper bound is checked. Items without a sub-menu are ignored.
		if( index < _footerMenuItems.Length )
		{
			FooterSubMenu subMenu = _footerMenuItems[(int)type].GetSubMenu();
			if( subMenu != null )
			{
				subMenu.SetButtonEnable( enable );
			}
		}
	}

	public bool IsSubMenuOpen( MainMenuType type )
	{
		int index = (int)type;
		if( index < _footerMenuItems.Length )
			return _footerMenuItems[(int)type].IsSubMenuOpen();
		
		return false;
	}

	private void OnTapButton_Party()
	{
		StopAllCoroutines();
		SequenceManager.ChangeSequence( "Party" );
		SeqParty._isConquestParty = false;	// メニューから飛んで来た場合は必ずFalse
	}

	private void OnTapButton_Compose()
	{
		// 読み込みで遷移する前にBGMを停止する
		if( SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU" )
		{
			// Fades out any BGM other than the menu track over 0.5 seconds before loading.
			SoundManager.GetBgmPlayer().FadeOut( 0.5f );
		}

		StopAllCoroutines();
		// Compose and Sell both load the "Compose" sequence, and only this open mode tells them
		// apart.
		SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
		SequenceManager.ChangeSequence( "Compose" );
	}
	
	private void OnTapButton_Sell()
	{
		// 読み込みで遷移する前にBGMを停止する
		if( SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU" )
		{
			SoundManager.GetBgmPlayer().FadeOut( 0.5f );
		}

		StopAllCoroutines();
		SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.Disposal;
		SequenceManager.ChangeSequence( "Compose" );
	}

	private void CheckAndSetSubMenuFilterEnable( bool enable ) 
	{
		bool isSubOpen = false;

		foreach( FooterMenuItem item in _footerMenuItems )
		{
			if( item.IsSubMenuOpen() ) {
				isSubOpen = true;
				break;
			}
		}

		// The check is asymmetric: enabling needs an open sub-menu and disabling needs none open.
		// Other combinations leave the block as it is.
		if( enable && isSubOpen ) 
		{
			SetSubMenuFilterEnable( true );
		} 
		else if( !enable && !isSubOpen ) 
		{
			SetSubMenuFilterEnable( false );
		}
	}
	
	private void SetSubMenuFilterEnable( bool enable ) {
		// サブメニュー表示中は、メニューパネルをタッチブロック。
		_subMenuTouchBlock.SetActive( enable );
	}
	
	private void SetAllFooterMenuEnable( bool enable ) {
		if( _footerMenuItems != null ) 
		{
			foreach( FooterMenuItem item in _footerMenuItems ) 
			{
				item.SetButtonEnable( enable );
			}
		}
	}
	
	// public ----------------------------------
	public Camera _guiCam;
	public GameObject _nullMenuMoveRoot;
	public GameObject _nullItems;
	
	public FooterMenuItem[] _footerMenuItems;
	public UISprite _pullTab;

	public GameObject _searchEndCounter;
	public UILabel _searchEndNum;

	public GameObject _lotteryCounter;
	public UILabel _lotteryNum;

	public GameObject _friendReqCounter;
	public UILabel _friendReqNum;

	public GameObject _shopSaleIcon;
	
	public UnityEngine.Collider _touchBlock;
	public GameObject _subMenuTouchBlock;

	
	// private ----------------------------------
	private SpringPosition _springPos;
	private bool _isMenuIn;
	private bool _dismissed;
	private int  _reqNum;
	private int _arcanaPt;
	private int _searchNum;
	/// <summary>
	/// Sequence names per footer item, in MainMenuType order. For example, Menu (7) uses "Option".
	/// </summary>
	private static readonly string[] _menuSeqName = 
	{
		"Information",
		"Party",
		"Compose",
		"SearchMaterial",
		"Lottery",
		"Friend",
		"Shop",
		"Option",
		"Alchemy",
	};
	
	/// <summary>
	/// The extended and retracted root positions, 199 units apart on y.
	/// </summary>
	private static readonly Vector3 _targetIn = new Vector3( 0f, 83f, 0f );
	private static readonly Vector3 _targetOut = new Vector3( 0f, -116f, 0f );
}
