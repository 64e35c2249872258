/*
 * Drives a sort-and-filter panel with three filter tabs: normal filters plus a guild list, voice
 * actors, and illustrators. CreatePanel must run first. It records the message target, sets up the
 * sort and normal filter buttons, and builds the voice and illustrator item lists from
 * PartyManager data. Initialize then opens a tab, clears every tab, reapplies the caller's saved
 * choices to that tab alone, and selects a sort. Tapping the exec button sends the stored function
 * name to the parent, which can then read the choices back through GetSelectedFilter,
 * GetSelectedFilterHome, GetSelectedFilterTxt and GetSelectedSort.
 */
using UnityEngine;
using System.Collections.Generic;


public class PanelFilterSelect : FilterSelectBase
{
	public	UIGrid				_gridNormalFilter;
	public	UIGrid				_gridFilterVoice;
	public	UIGrid				_gridFilterIllust;

	public 	FilterButtonList	_filterHomeList;

	/// <summary>
	/// UI root transform found by name in Awake; CreatePanel reads its scale, so Awake must have
	/// run before CreatePanel.
	/// </summary>
	Transform						_rootTrans;

	/// <summary>
	/// Last sort chosen through SelectSort, already clamped to a valid type.
	/// </summary>
	PartyManager.SortType	_curSortType;
	

	/// <summary>
	/// Built in CreatePanel in the order of PartyManager's voice actor list; selections are
	/// reported as positions in this list.
	/// </summary>
	List<FilterSelItem>		_voiceFilterItem;
	/// <summary>
	/// Built the same way from the illustrator list.
	/// </summary>
	List<FilterSelItem>		_illustFilterItem;

	void Awake()
	{
		// GameObject.Find returns null when no active object is named UI_Root, and the next line
		// would then throw.
		GameObject		uiRootObj	= GameObject.Find( "UI_Root" );
		_rootTrans					= uiRootObj.transform;
	}

	/// <summary>
	/// パネルの生成
	/// <param name="parent" SendMessage先オブジェクト></param>
	/// </summary>
	public void CreatePanel( GameObject parent, string funcName, PartyManager partyManager )
	{
		_parent		= parent;
		_funcName	= funcName;

		InitializeSort( true );																			// ソートボタンは元祖型で
		InitializeNormalFilter( new List<string>(PartyManager._filterTypeTxt), true, false );	// フィルタボタンも元祖型で

		// ギルド
		Dictionary<int, string>		homeNameList	= daHome.GetIndexNameList();
		_filterHomeList.Initialize( homeNameList, true, false );

		GameObject				itemPrefab	= Resources.Load( "2D/Prefab/Party/FilterSelectItem" )		as GameObject;
		// Example: a root scale of 0.5 gives 400 * 0.5 = 200, which is passed to both item lists.
		float							scaleY		= 400.0f * _rootTrans.localScale.y;							// UIRootのスケールを配置に掛ける
		List<string>			voiceList	= partyManager.GetVoiceActorList();							// ボイス
		_voiceFilterItem		= CreateFilterItemList(	FilterSelItem.FilterItemType.VoiceFilter, 
															voiceList, _gridFilterVoice, itemPrefab, scaleY );
		List<string>			illustList	= partyManager.GetGraphicDesignerList();					// イラストレーター
		_illustFilterItem		= CreateFilterItemList(	FilterSelItem.FilterItemType.IllustFilter,
															illustList, _gridFilterIllust, itemPrefab, scaleY );
	}

	/// <summary>
	/// 初期設定
	/// <param name="tabType" どのフィルタを開いているか></param>
	/// <param name="selectedFilter" フィルタの選択状態></param>
	/// <param name="selectedSort" ソートの選択状態></param>
	/// </summary>
	public void Initialize( PartyManager.FilterCategoryType tabType, 
							List<int> selectedFilter, List<int> selectedHomeFilter,
							PartyManager.SortType selectedSort )
	{
		// Clears all three tabs before switching, so only choices for the opened tab survive.
		SetFilterTab( tabType );

		// Entered when either list has entries, since && binds tighter than ||.
		if ( selectedFilter != null && selectedFilter.Count > 0 
			|| ( selectedHomeFilter != null && selectedHomeFilter.Count > 0 ))
		                                                                                     
		{
			// 選択済みボタンの反映
			switch ( tabType )
			{
				case PartyManager.FilterCategoryType.Filter_Normal:
					// Normal filter values here are positions in _normalFilterItems, the same
					// numbers GetSelectedFilter returns.
					SetAssignedImtesState( selectedFilter, _normalFilterItems, true );			// ノーマルフィルタ
					for ( int i = 0; selectedHomeFilter != null && i < selectedHomeFilter.Count; i++)
					{
						_filterHomeList.SetButtonEnable( selectedHomeFilter[i] );			// ギルドフィルタ
					}
					break;
				case PartyManager.FilterCategoryType.Filter_Voice:
					// For the voice and illustrator tabs the values are positions in that tab's
					// list, and guild choices are ignored.
					SetAssignedImtesState( selectedFilter, _voiceFilterItem.ToArray(), true );
					break;
				case PartyManager.FilterCategoryType.Filter_Illust:
					SetAssignedImtesState( selectedFilter, _illustFilterItem.ToArray(), true );
					break;
			}
		}

		// Runs whether or not any filter was given, so the sort buttons always match selectedSort.
		SelectSort( selectedSort );
	}


	/*----------------------------------------------------------------------*/
	/*!
	 	* エントリーページによって設定変更
	 */
	/*----------------------------------------------------------------------*/
	public void SetVisibleItemsByType( PartyManager.ListType listType )
	{
		// Sort groups are set first, then filter groups and the individual normal filters.
		SetVisibleSortByType( listType );
		SetVisibleFilterByType( listType );
	}

	// ソートで表示するイタリ
	private	void	SetVisibleSortByType( PartyManager.ListType listType )
	{
		// いったん全部表示に

		for ( int i = 0; i < _sortItemGroups.Length; i++)
		{
			// Everything is shown first, so hiding done for an earlier list type is undone before
			// the new rules apply.
			_sortItemGroups[i].SetActive( true );
		}

		switch ( listType )
		{
			case PartyManager.ListType.Party_Select:
			case PartyManager.ListType.Compose_Base:
				break;
			case PartyManager.ListType.Party_Other:
			case PartyManager.ListType.Compose_Resource:
			case PartyManager.ListType.Selling:
			case PartyManager.ListType.CheckSelling:
			case PartyManager.ListType.Material_Seacher:
			case PartyManager.ListType.Alchemy:
			case PartyManager.ListType.Supporter:
			case PartyManager.ListType.PresentBoxSelling:

				// Group 6 is the only sort group hidden, and only for the list types above;
				// Party_Select, Compose_Base and any type not listed keep all groups.
				_sortItemGroups[6].SetActive( false );																// フレンドを非表示
				break;
		}
		// Asks the table to lay out its rows again after the visibility change.
		_sortTable.repositionNow	= true;
	}

	// フィルタで表示するもの
	public	void SetVisibleFilterByType( PartyManager.ListType listType )
	{
		foreach( GameObject obj in _filterItemGroups )
		{
			obj.SetActive( true );
		}
		
		switch ( listType )
		{
			case PartyManager.ListType.Party_Select:
			case PartyManager.ListType.Compose_Base:
				break;
			case PartyManager.ListType.Party_Other:
			case PartyManager.ListType.Compose_Resource:
			case PartyManager.ListType.Selling:
			case PartyManager.ListType.CheckSelling:
			case PartyManager.ListType.Material_Seacher:
			case PartyManager.ListType.Alchemy:
			case PartyManager.ListType.Supporter:
			case PartyManager.ListType.PresentBoxSelling:

				_filterItemGroups[5].SetActive( false );																// 親密度非表示
				_filterItemGroups[6].SetActive( false );																// ギルド非表示
				break;
		}
		_filterTable.repositionNow	= true;

		// いったん全部表示に
		for ( int i = 0; i < (int)PartyManager.FilterType.BaseFilterNum; i++ )
		{
			// Every base filter is made visible first, so each list type starts from the same
			// state.
			SetNormalFilterVisible( (PartyManager.FilterType)i, true );
		}

		List<PartyManager.FilterType>		removeList	= new List<PartyManager.FilterType>();	// 隠すフィルタ
		switch ( listType )
		{
			case PartyManager.ListType.Party_Select:
			case PartyManager.ListType.Compose_Base:

				for ( int j = 0; j < (int)PartyManager.FilterType.BaseFilterNum; j++ )
				{
					// For these two types only Guild and Kizuna stay among the base filters;
					// NoKizuna is also added to the hidden set while the supporter skill is
					// closed.
					if ( j != ( int )PartyManager.FilterType.Guild && j != ( int )PartyManager.FilterType.Kizuna )			// ギルドと親密度以外を登録
					{
						removeList.Add( (PartyManager.FilterType)j );
					}
				}
				bool		isSupporterFunkOpen		= PartyManager.IsSupporterSkillOpen();										// サポートカードへの関数解放判定
				if( !isSupporterFunkOpen )																					// 解放条件を満たしていないなら
				{
					removeList.Add( PartyManager.FilterType.NoKizuna );														// 解放条件を満たしていない
				}
				break;
			case PartyManager.ListType.Party_Other:

				removeList.Add( PartyManager.FilterType.LimitBreak );														// リミットブレイクは隠す
				removeList.Add( PartyManager.FilterType.NoKizuna );															// 親密度対象外は隠す
				break;
			case PartyManager.ListType.Compose_Resource:
				
				removeList.Add( PartyManager.FilterType.NotSatori );														// サトリIDは隠す
				removeList.Add( PartyManager.FilterType.NoKizuna );															// 親密度対象外は隠す
				break;
			// Alchemy, and any type not handled in this switch, keep every base filter visible.
			case PartyManager.ListType.Alchemy:
				break;
			case PartyManager.ListType.Material_Seacher:
				for ( int j = 0; j < (int)PartyManager.FilterType.BaseFilterNum; j++ )
				{
					if ( j != ( int )PartyManager.FilterType.Guild 
					 && j != ( int )PartyManager.FilterType.Kizuna )		// ギルドと親密度以外を登録
					{
						removeList.Add( (PartyManager.FilterType)j );
					}
				}
				bool		isSupporterFunkOpen2	= PartyManager.IsSupporterSkillOpen();										// サポートカードへの関数解放判定
				if( !isSupporterFunkOpen2 )																					// 解放条件を満たしていないなら
				{
					removeList.Add( PartyManager.FilterType.NoKizuna );														// 解放条件を満たしていない
				}
				break;
			case PartyManager.ListType.Selling:
				removeList.Add( PartyManager.FilterType.LimitBreak );														// リミットブレイクは隠す
				removeList.Add( PartyManager.FilterType.NoKizuna );															// 親密度対象外は隠す
				break;
			case PartyManager.ListType.CheckSelling:
				removeList.Add( PartyManager.FilterType.LimitBreak );														// リミットブレイクは隠す
				removeList.Add( PartyManager.FilterType.NoKizuna );															// 親密度対象外は隠す
				break;
			case PartyManager.ListType.PresentBoxSelling:
				removeList.Add( PartyManager.FilterType.LimitBreak );														// リミットブレイクは隠す
				removeList.Add( PartyManager.FilterType.NoKizuna );															// 親密度対象外は隠す
				break;
		}

		// Hiding runs only after the show loop above, so the final state is all base filters minus
		// removeList.
		foreach ( PartyManager.FilterType removeType in removeList )													// 隠すフィルタをここで隠す
		{
			SetNormalFilterVisible( removeType, false );
		}
		// Re-lays out the normal filter grid after the visibility change.
		_gridNormalFilter.repositionNow	= true;
	}



	// フィルタ押したかのフラグ
	public List<int>		GetSelectedFilter()
	{
		// Holds positions within the current tab's list, not filter type values; Initialize
		// accepts the same positions to restore the state.
		List<int>		selected	= new List<int>();
		switch( _curTabType )
		{
			case PartyManager.FilterCategoryType.Filter_Normal:
				for ( int i = 0; i < _normalFilterItems.Length; i++ )
				{
					// オブジェクトがなければ飛ばす
					if ( _normalFilterItems[i] == null )
					{
						// Skipping keeps i equal to the array position, so a null slot leaves a
						// gap in the numbers rather than shifting later entries.
						continue;
					}
					// 選択されていれば登録
					if ( _normalFilterItems[i].IsFilterSelected() )
					{
						selected.Add( i );
					}						
				}
				break;
			case PartyManager.FilterCategoryType.Filter_Voice:
				for ( int i = 0; i < _voiceFilterItem.Count; i++ )
				{
					if ( _voiceFilterItem[i].IsFilterSelected() )
					{
						selected.Add( i );
					}
				}								
				break;
			case PartyManager.FilterCategoryType.Filter_Illust:
				for ( int i = 0; i < _illustFilterItem.Count; i++ )
				{
					if ( _illustFilterItem[i].IsFilterSelected() )
					{
						selected.Add( i );
					}
				}
		        break;
		}
		return	selected;
	}

	// ギルドフィルタ専用のゲッター
	public List<int> GetSelectedFilterHome()
	{
		// Guild choices exist only on the normal tab; other tabs get a new empty list, so callers
		// need no null check in that case.
		if ( _curTabType == PartyManager.FilterCategoryType.Filter_Normal )
		{
			return _filterHomeList.GetSelectedIndexList();
		}
		else
		{
			return new List<int>();
		}
	}


	// フィルタに使われたテキストを返す
	public List<string>		GetSelectedFilterTxt()
	{
		// Same walk as GetSelectedFilter, but it collects each selected item's text instead of its
		// position.
		List<string>		selected	= new List<string>();

		switch( _curTabType )
		{
			case PartyManager.FilterCategoryType.Filter_Normal:

				for( int i = 0; i < _normalFilterItems.Length; i++ )
				{
					// オブジェクトがなければ飛ばす
					if ( _normalFilterItems[i] == null )
					{
						continue;
					}
					if ( _normalFilterItems[i].IsFilterSelected ())
					{
						selected.Add( _normalFilterItems[i].GetFilterTxt());
					}
				}
				break;

			case PartyManager.FilterCategoryType.Filter_Voice:

				for( int i = 0; i < _voiceFilterItem.Count; i++ )
				{
					// オブジェクトがなければ飛ばす
					if ( _voiceFilterItem[i] == null )
					{
						continue;
					}
					if ( _voiceFilterItem[i].IsFilterSelected ())
					{
						selected.Add( _voiceFilterItem[i].GetFilterTxt());
					}
				}
				break;

			case PartyManager.FilterCategoryType.Filter_Illust:

				for( int i = 0; i < _illustFilterItem.Count; i++ )
				{
					// オブジェクトがなければ飛ばす
					if ( _illustFilterItem[i] == null )
					{
						continue;
					}
					if ( _illustFilterItem[i].IsFilterSelected ())
					{
						selected.Add( _illustFilterItem[i].GetFilterTxt());
					}
				}
				break;
		}

		return	selected;
	}

	// SendMessage用
	void	SelectSort( int idx )
	{
		// The int overload lets a button pass the sort as a number through SendMessage; the number
		// is cast straight to the enum.
		SelectSort( (PartyManager.SortType)idx );
	}

	public	void	SelectSort( PartyManager.SortType type )
	{
		// Values at or beyond TypeNum fall back to Default, so passing TypeNum itself selects
		// Default.
		if ( (int)type >= ( int )PartyManager.SortType.TypeNum )
		{
			type = PartyManager.SortType.Default;
		}

		int					selIdx		= (int)type;
		
		// Only the sort item at the type's numeric value ends up selected; all others are cleared.
		for ( int i = 0; i < _sortItems.Length; i++ )
		{
			if ( i == selIdx )
			{
				_sortItems[i].SetSelectState( true );
			}
			else
			{
				_sortItems[i].SetSelectState( false );
			}
		}

		_curSortType	= type;
	}

	public	PartyManager.SortType	GetSelectedSort()
	{
		return _curSortType;
	}

	// フィルタのタブ状態
	void	SetFilterTab( PartyManager.FilterCategoryType type )
	{
		// The reset comes first, so switching tabs always discards the previous tab's choices.
		ResetAllFilterItems();
		SwitchFilterPanel( type );
	}

	public	void	ResetAllFilterItems()
	{
		ResetNormalFilterItems();														// フィルタの状態をリセット
		_filterHomeList.SetResetAll();
		// Needs CreatePanel to have run, since the voice and illustrator lists are created there.
		for ( int i = 0; i < _voiceFilterItem.Count; i++ )
		{
			_voiceFilterItem[i].SetSelectState( false );
		}
		for ( int i = 0; i < _illustFilterItem.Count; i++ )
		{
			_illustFilterItem[i].SetSelectState( false );
		}
	}
	
	// フィルタのタブを押す
	void	SelectTab( GameObject obj )
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// Tab buttons are identified by GameObject name; any other name only plays the sound.
		if ( obj.name == "BtnTab_Arcana" )
		{
			SetFilterTab( PartyManager.FilterCategoryType.Filter_Normal );
		}
		else if ( obj.name == "BtnTab_Voice" )
		{
			SetFilterTab( PartyManager.FilterCategoryType.Filter_Voice );
		}
		else if ( obj.name == "BtnTab_Illustrator" )
		{
			SetFilterTab( PartyManager.FilterCategoryType.Filter_Illust );
		}
	}

	/*----------------------------------------------------------------------*/
	/*!
	 	* ボタンの押され処理
	 */
	/*----------------------------------------------------------------------*/
	// 初期化ボタン
	protected	override void			OnTapDefault()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Clears the filters on every tab and the guild list, but leaves the sort choice
		// unchanged.
		ResetAllFilterItems();
	}

	// 戻るボタン
	protected	override void		OnTapClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_parent.SendMessage( "DismissSortPanel", SendMessageOptions.DontRequireReceiver );					// ソート画面から戻る旨伝達
	}

	// 実行ボタン
	protected	override void		OnTapExec()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// The parent method named in CreatePanel is called with no argument, so it has to pull the
		// choices through the getters.
		_parent.SendMessage( _funcName, SendMessageOptions.DontRequireReceiver );
	}
}
