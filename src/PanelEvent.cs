/*
 * Builds the two-level event scenario page. The first level is a scrollable list of released
 * episodes from the EVENT book list; after one is picked, the page shows that episode's quests
 * with its title and synopsis on the other page. _type and _targetEpisodeIdx track which level is
 * shown; SelectMenu and Back update them and leave the rebuild to the owning PanelScenario through
 * ChangeScenario. SetScenarioPage then chooses the list from _targetEpisodeIdx. Both lists reuse a
 * single pool of MainMenuItem objects in _menuItems, which grows on demand and hides unused
 * entries. Initialize must run before any list is built, since it creates the pool and item
 * borders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// イベントシナリオページ
/// </summary>
public class PanelEvent : PanelScenarioBase
{
	/// <summary>リストデータパネル</summary>
	public UIDraggablePanel _panelMenuList		= null;
	/// <summary>リストデータのルート</summary>
	public UIGrid _listRoot						= null;
	/// <summary>スクロールバー</summary>
	public UIScrollBar _scrollBar				= null;

	/// <summary>あらすじタイトル</summary>
	public UILabel _txtTitle					= null;
	/// <summary>あらすじ</summary>
	public UILabel _txtEventDigest				= null;
	/// <summary>あらすじテキストのスクロールパネル</summary>
	public UIDraggablePanel _panelTxtScroll		= null;
	/// <summary>あらすじテキストのスクロールコリジョン</summary>
	public GameObject _nullScrollTxt			= null;

	/// <summary>メニューアイテム</summary>
	private List<MainMenuItem> _menuItems = null;
	/// <summary>選択されているイベント </summary>
	private int _targetEpisodeIdx;
	/// <summary>イベント選択時のスクロールバー値</summary>
	private float _lastEpisodeScrollVal = 0.0f;

	/// <summary>スクロールバー非表示フラグ</summary>
	private bool _hideScrollBar = false;

	/// <summary>画面上限ローカル座標</summary>
	private float _borderTop = 0.0f;
	/// <summary>画面下限ローカル座標</summary>
	private float _borderBtm = 0.0f;


	//---------------------------------------------------------------------------------
	/// <summary>
	/// ページの初期化
	/// </summary>
	/// <param name="panelScenario"></param>
	public override void Initialize( PanelScenario panelScenario )
	{
		// メモリ解放はPanelScenarioで行うのでカバー不要心配なし
		base.Initialize( panelScenario );

		// メニューの生成
		_menuItems				= new List<MainMenuItem>();
		// -1 marks that no episode is chosen, so SetScenarioPage shows the episode list.
		_targetEpisodeIdx		= -1;
		_lastEpisodeScrollVal	= 0.0f;

		_scrollBar.gameObject.SetActive( false );
		// Only Initialize clears this flag, so a HideScrollBar call keeps the bar off for later
		// builds until the page is initialized again.
		_hideScrollBar = false;
		_type = MenuType.SelectEpisode;
		
		// 上下限を求める
		GameObject uiRoot		= GameObject.Find( "UI_Root" );
		// Both borders scale with the UI root's vertical scale. For example, 0.002 gives 0.8 and
		// -0.8. New items receive them through InitMenuItem.
		float scrScale			= uiRoot.transform.localScale.y;
		_borderTop = 400.0f * scrScale;
		_borderBtm = -400.0f * scrScale;
    }


	/// <summary>
	/// シナリオリストの初期化
	/// </summary>
	public override void SetScenarioPage()
	{
		// A selected episode index of zero or more switches the page to that episode's quest list.
		if( 0<=_targetEpisodeIdx ){
			CreateQuestList();
		}else{		
			CreateEpisodeList();
		}
	}


    /// <summary>
    /// メニュー選択処理
    /// </summary>
    /// <param name="menuItem">選択されたメニュー項目</param>
	public override void SelectMenu( GameObject menuItem )
	{
		MainMenuItem item = menuItem.GetComponent<MainMenuItem>();
		switch( _type ){
		// シナリオリスト一覧
		case MenuType.SelectEpisode:
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

			// The stored index counts skipped unreleased entries, because CreateEpisodeList passes
			// the full-list loop counter to SetEpisode. It therefore indexes bookList.list
			// directly in CreateQuestList.
			_targetEpisodeIdx = item.GetIndex();
			_type = MenuType.SelectQuest;
			// The scroll value is saved here and restored when the episode list is rebuilt.
			_lastEpisodeScrollVal = _scrollBar.scrollValue;

			_scrollBar.gameObject.SetActive( false );

			// 再表示時に選択状態を保持させたいのでChgScenärioを呼び出し
			_panelScenario.ChangeScenario( PanelScenario.ScenarioType.Event );
			break;
		// クエスト選択
		case MenuType.SelectQuest:
			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
			int idx			= item.GetIndex();
			// Quest items fill pool slots in order with no skips, so the item's index is also its
			// slot in _menuItems.
			int questId		= _menuItems[ idx ].GetQuestID();
			_panelScenario.PlayQuestDrama( questId );
			break;
		}
	}


	/// <summary>
	/// パネルの初期化
	/// </summary>
	public override void ResetPanel()
	{
		_type = MenuType.SelectEpisode;
		_targetEpisodeIdx = -1;
		_panelMenuList.DisableSpring();
	}


	/// <summary>
	/// 戻る処理
	/// </summary>
	/// <returns></returns>
	public override bool Back()
	{
		// The old level is read before ResetPanel, which always sets _type to SelectEpisode.
		MenuType prevType	= _type;
		ResetPanel();

		switch ( prevType )
		{
		// シナリオリスト選択中
		case MenuType.SelectEpisode:
			// Leaving the episode list forgets its scroll position.
			_lastEpisodeScrollVal = 0.0f;
			break;
		// クエスト選択中
		case MenuType.SelectQuest:
			// ResetPanel has set _targetEpisodeIdx to -1, so this rebuild returns to the episode
			// list.
			_panelScenario.ChangeScenario( PanelScenario.ScenarioType.Event );
			break;
		}

        _scrollBar.gameObject.SetActive( false );

        // The result is always true.
        return true;
    }


	/// <summary>
	/// スクロールバーを非表示にする
	/// </summary>
	public override void HideScrollBar()
	{
		_scrollBar.gameObject.SetActive( false );
		_hideScrollBar = true;
	}


	/// <summary>
	/// シナリオリストを生成
	/// </summary>
	private void CreateEpisodeList()
	{
		// ページ設定
		_panelScenario.SetPageType( true );
		_panelScenario.SetCategory( PanelScenario.ScenarioType.Event, "イベントクエスト" );

		// 右ページを閉じておく
		_nullLeftPages.SetActive( false );

		// Slots below the starting pool size are reused, and each extra released episode adds a
		// new item.
		int prefabNum = _menuItems.Count;
        int bookNum = 0;

		// シナリオ一覧作成
		BookList bookList = DataManager.booklist.GetBookList( BOOK_TYPE.EVENT );
		BookData[] episodeList = null;

		if( bookList != null ){
			episodeList = bookList.list;

			if( episodeList != null ){
				GameObject newItem = null;
				MainMenuItem mainMenuItem = null;
				GameObject scenarioListObj = _listRoot.gameObject;

				GameObject item = null;

				// For example, if 2 of 4 episodes are released and the pool holds 3, slots 0–1 are
				// reused and slot 2 is hidden afterward.
				for( int i = 0; i < episodeList.Length; i++ )
				{
                    // リリースされていないバナーは非表示
                    if (episodeList[i].release_time < 0 || episodeList[i].release_time > DataManager.getServerTime())
                    {
                        // A negative release time or one later than the server time hides that
                        // episode.
                        continue;
                    }

                    if ( bookNum >= prefabNum )
                    {
                        if( item == null ) {
						    // The prefab is loaded lazily, once per build, only when the pool has
						    // to grow.
						    item = Resources.Load( "2D/Prefab/Scenario/MainMenuItem" ) as GameObject;
                        }

						newItem = NGUITools.AddChild( scenarioListObj, item );
						mainMenuItem = newItem.GetComponent<MainMenuItem>();
                        mainMenuItem.InitMenuItem( this, _borderTop, _borderBtm );
                        _menuItems.Add( mainMenuItem );
                    }
                    else
                    {
                        mainMenuItem = _menuItems[ bookNum ];
                        mainMenuItem.gameObject.SetActive( true );
                    }

                    mainMenuItem.SetActiveBase( false );

					// Objects are named from the episode id, for example id 12 gives
					// MainMenuItem_012.
					mainMenuItem.gameObject.name = string.Format( "MainMenuItem_{0:D3}",
										      	 episodeList[i].id );
                    mainMenuItem.SetEpisode( i, episodeList[i], MainMenuItem.MenuState.Active );
                    ++bookNum;
				}

				// 条件に合致しなかったら非表示しておく
				for ( int i=bookNum; i<prefabNum; i++ )
				{
					// Surplus pool items are hidden, not destroyed, so they can be reused by later
					// builds.
					_menuItems[i].gameObject.SetActive( false );
				}

				// Repositioning after the activation changes lays out only the visible items.
				_listRoot.Reposition();
				_panelMenuList.ResetPosition();
			}
		}

        if ( !_hideScrollBar ) {
            _scrollBar.gameObject.SetActive( true );
            _scrollBar.alpha = 0.0f;
            // The bar starts transparent and returns to the position saved when the episode was
            // picked.
            _scrollBar.scrollValue = _lastEpisodeScrollVal;
        }
	}


	/// <summary>
	/// クエストリストを生成
	/// </summary>
	private void CreateQuestList()
	{
        // カテゴリを非表示
        _panelScenario.HideCategory();

		int[] questIds = null;
		BookList bookList = DataManager.booklist.GetBookList( BOOK_TYPE.EVENT );
		if( bookList != null ){
			// This relies on the stored index still being valid for the current book list.
			var targetEpisode = bookList.list[_targetEpisodeIdx];
			// Without a book list, questIds stays null and the loop below hides every pooled item.
			questIds = targetEpisode.quest_list;

            // イベント概要表示
            CreateEventDigest( targetEpisode );
        }
        
		int prefabNum = _menuItems.Count;		
        int itemIdx = 0;

		// クエスト一覧作成
		if( questIds != null ){
			GameObject newItem = null;
			MainMenuItem mainMenuItem = null;
			GameObject scenarioListObj = _listRoot.gameObject;

			GameObject item = null;

			for( int i = 0; i < questIds.Length; i++ ) {
				if ( itemIdx >= prefabNum ) {
					if( item == null ) {
						item = Resources.Load( "2D/Prefab/Scenario/MainMenuItem" ) as GameObject;
					}

					newItem = NGUITools.AddChild( scenarioListObj, item );
					mainMenuItem = newItem.GetComponent<MainMenuItem>();
                    mainMenuItem.InitMenuItem( this, _borderTop, _borderBtm );
                    _menuItems.Add( mainMenuItem );
                } else {
                    mainMenuItem = _menuItems[ itemIdx ];
                    mainMenuItem.gameObject.SetActive( true );
                }

				mainMenuItem.gameObject.name = string.Format( "MainMenuItem_{0:D3}",
										      	 questIds[i] );
				mainMenuItem.SetActiveBase( false );

				MainMenuItem.MenuState state = MainMenuItem.MenuState.Active;
				
				// Each quest gets its loop index, which matches its pool slot, with all buttons
				// active.
				mainMenuItem.SetQuest( i, questIds[i], state, MainMenuItem.ButtonActiveState.All, false );
                ++itemIdx;
			}
		}

		// 条件に合致しなかったら非表示しておく
		for ( int i=itemIdx; i<prefabNum; i++ )
		{
			_menuItems[i].gameObject.SetActive( false );
		}

		_listRoot.Reposition();
		_panelMenuList.ResetPosition();
        if ( !_hideScrollBar ) {
            _scrollBar.gameObject.SetActive( true );
            // No scroll value is restored for quest lists.
            _scrollBar.alpha = 0.0f;
        }
    }


    /// <summary>
    /// イベント概要を生成
    /// </summary>
    /// <param name="targetEpisode">選択済エピソード</param>
    private void CreateEventDigest( BookData targetEpisode )
    {
        // 右ページを表示
        _nullLeftPages.SetActive( true );

        // タイトル
        string title = targetEpisode.title.Replace( "\\n", "\n" );
        // Escaped \n sequences are converted first, so AdjustTxtWidth measures the actual lines.
        _txtTitle.text = title;
        AdjustTxtWidth();

        // A null description is shown as empty text.
        string digest = string.Empty;
        if ( targetEpisode.desc != null ){
            digest = targetEpisode.desc;
        }
        digest = digest.Replace( "\\n", "\n" );

		// 行幅を初期設定にしておく
		_txtEventDigest.lineWidth = 282;
        // The width goes back to 282 first, so widening from a previous episode does not stack.
        _txtEventDigest.text = digest;

        // 内容をチェックする
        string balancedString = _txtEventDigest.processedText;
        balancedString = balancedString.ReProcessText();

        // When ReProcessText changes the wrapped text, the label is widened by 0.7 of its x scale
        // (truncated) and given the processed text. For example, a scale of 30 adds 21, giving
        // 303.
        if ( _txtEventDigest.processedText != balancedString ) {
            // 整形前後で差異があれば再設定する
            _txtEventDigest.lineWidth += (int)(_txtEventDigest.cachedTransform.localScale.x * 0.7f);
            _txtEventDigest.text = balancedString;
        }

        // Scrollableなテキスト(last_scenario_txt)のColliderのzを調整
        BoxCollider box = NGUITools.AddWidgetCollider( _nullScrollTxt );
        Vector3 center = box.center;
        center.z = 0.0f;
        box.center = center;

        _panelTxtScroll.DisableSpring();
        // The synopsis view starts at its origin for each episode.
        _panelTxtScroll.ResetPosition();
    }


    /// <summary>
    /// あらすじ表題の縦横比率を画面高に合わせる
    /// </summary>
    private void AdjustTxtWidth()
    {
		// The widest line is chosen by character count, which may differ from the line that prints
		// widest.
		string[] strings = _txtTitle.processedText.Split( '\n' );
		string selectString = string.Empty;
		for ( int i=0; i<strings.Length; i++ )
		{
			if ( strings[i].Length > selectString.Length ) {
				selectString = strings[i];
			}
		}
		Vector3 scale		= _txtTitle.cachedTransform.localScale;
		Vector2 printSize	= _txtTitle.font.CalculatePrintedSize( selectString, true, UIFont.SymbolStyle.None );
		float tmpWidth		= scale.y * printSize.x;
		// With scale.y 2 and a printed width of 250, tmpWidth is 500, so scale.x becomes 1.5 to
		// fit 375. Shorter titles keep x equal to y.
		if ( tmpWidth > 375.0f ) {
			scale.x = scale.y * ( 375.0f / tmpWidth );
		}else {
			scale.x = scale.y;
		}
		_txtTitle.cachedTransform.localScale = scale;
	}
}
