/*
 * Drives a slide-in popup for sorting and filtering a quest list. Initialize restores earlier
 * filter, home and sort choices. BringIn stores a callback and plays the tween forward. The first
 * exec or cancel tap calls the callback with true or false, and the caller reads the choices
 * through the getters. Dismiss plays the tween backward; when a destroy was requested, the tween's
 * finish event removes the panel and sends "DestroyedFilterWindow" to the parent object.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class QuestJumpSelectFilter : MonoBehaviour
{
	public UITweener _tweener;
	public GameObject _touchBlock;
	public FilterSelItem[] _sortSelItem;
	public FilterSelItem[] _filterSelItem;
	public GameObject _nullDrum;
	
	public UIDraggablePanel _draggablePanel;
	public UITable _filterTable;
	public FilterButtonList _filterHomeList;

	public static readonly KeyValuePair<string, int> PlaceItemAll = new KeyValuePair<string, int>( "すべて", 0);

	private GameObject _parent;
	private System.Action<bool> _callback;
	private bool _selected;
	/// <summary>
	/// Set by Dismiss and read by TweenEventReceiver to decide whether the closing tween ends in
	/// destruction.
	/// </summary>
	private bool _destroy;

	private SortType _currentSortType;

	public enum SortType
	{
		Rarity_High,
		Rarity_Low,
		Name,

		Max,
	}

	public enum FilterCategory
	{
		Reward,
		Rarity,
		Place,

		Max,
	}

	/// <summary>
	/// Each value is also an index into _filterSelItem, so Rarity_5 (value 2) is the third filter
	/// item.
	/// </summary>
	public enum FilterType
	{
		Type_Arousal,       // 覚醒
		Type_Item,          // アイテム

		Rarity_5,         // レア5
		Rarity_4,         // レア4
		Rarity_3,         // レア3
		Rarity_2,         // レア2
		Rarity_1,         // レア1

		Max,
	}

	void Awake()
	{
		_callback = null;
		_selected = false;
		_destroy = false;
		_parent = null;

		_currentSortType = SortType.Rarity_High;
	}


	void Update()
	{
		if ( SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false )
		{
			// Back cancels only when a callback is set and the opening tween has stopped after
			// running forward.
			if( _callback != null && _tweener.isActiveAndEnabled == false && _tweener.direction == AnimationOrTween.Direction.Forward )
			{
				OnTapCancel();
			}
		}
	}

	
	public void Initialize( GameObject parent, List<FilterType> selectedFilter, List<int> selectedHome, SortType selectedSort)
	{
		_parent = parent;

		// Each item gets its array index, so the array order must follow FilterType.
		for (int i = 0; i < _filterSelItem.Length; i++)
		{
			_filterSelItem[i].Initialize( FilterSelItem.FilterItemType.NormalFilter, i, string.Empty );
			_filterSelItem[i].EnableDrag( true, 0f );
		}

		// フィルターのリセット
		if( selectedFilter != null && selectedFilter.Count > 0 )
		{
			foreach( FilterType sel in selectedFilter )
			{
				int type = (int)sel;
				// Saved filters with no matching item are ignored.
				if( type < _filterSelItem.Length )
				{
					_filterSelItem[ type ].SetSelectState( true );
				}
			}
		}

		Dictionary<int, string> itemList = GetHomeItemList();

		_filterHomeList.Initialize( itemList, true, false );
		_filterHomeList.SetButtonEnable( selectedHome );

		_filterTable.Reposition();
		
		for (int j = 0; j < _sortSelItem.Length; j++)
		{
			_sortSelItem[j].Initialize( FilterSelItem.FilterItemType.SortItem, j, string.Empty );
			// Sort items report taps by message name to SelectedSort, whose int overload turns the
			// index into a SortType.
			_sortSelItem[j].SetParentObj( this.gameObject, "SelectedSort", true );
		}
		SelectedSort( selectedSort );
	}


	// 拠点のリストを取得
	private static Dictionary<int, string> GetHomeItemList()
	{
		Dictionary<int, string> itemListHome = new Dictionary<int, string>();

		Dictionary<int, string> currentHomeList = new Dictionary<int, string>();
		// Built only from homes of currently owned cards.
		List<int> ownedCardIDs = new List<int>( DataManager.user.player.ownedCard );
		
		// 現在の所持カードで拠点リストを作る
		foreach( int cardID in ownedCardIDs )
		{
			charaParameter param = DataManager.chara.get( cardID );
			int homeID = param.home;

			HomeDesc homeDesc = DataManager.home.find( homeID );
			// Homes that DataManager.home.find cannot resolve are left out.
			if( homeDesc != null )
			{

				bool contains = currentHomeList.ContainsKey( homeDesc.home_id );
				if( contains == false )
				{
					currentHomeList.Add( homeID, homeDesc.name );
				}
			}
		}

		// 取得した所持カードを定義ID順で並び替え
		foreach( KeyValuePair<int, string> item in currentHomeList.OrderBy( p => p.Key ) )
		{
			itemListHome.Add( item.Key, item.Value );
		}

		return itemListHome;
	}


	public void SelectedSort( int index )
	{
		// An item index becomes a SortType directly, e.g. 1 gives Rarity_Low.
		SelectedSort( (SortType)index );
	}

	public void SelectedSort( SortType type )
	{
		int sort = (int)type;
		for (int i = 0; i < _sortSelItem.Length; i++)
		{
			// Exactly the matching item is marked; an index outside the array marks none.
			_sortSelItem[i].SetSelectState( ( i == sort ) );
		}

		_currentSortType = type;
	}


	public void BringIn(System.Action<bool> callback)
	{
		// コールバックを記録
		_callback = callback;
		_selected = false;

		// パネル演出開始
		_touchBlock.SetActive(true);
		// Resetting before playing restarts the opening tween from its start.
		_tweener.ResetForward();
		_tweener.Play(true);
	}


	public SortType GetSelectedSort()
	{
		return _currentSortType;
	}


	public List<FilterType> GetSelectedFilter()
	{
		List<FilterType> selectedFilter = new List<FilterType>();
		for (int i = 0; i < _filterSelItem.Length; i++)
		{
			if( _filterSelItem[i].IsFilterSelected() == true )
			{
				// Items beyond FilterType.Max are not reported.
				if( i >= (int)FilterType.Max ) continue;

				selectedFilter.Add( (FilterType)i );
			}
		}

		return selectedFilter;
	}


	public List<int> GetSelectedHomeFilter()
	{
		return _filterHomeList.GetSelectedIndexList();
	}


	
	public bool IsPanelIn()
	{
		return gameObject.activeSelf;
	}


	private void OnTapExec()
	{
		// The first exec or cancel wins; _selected is reset only by BringIn, so later taps until
		// then do nothing.
		if ( _selected ) return;
		_selected = true;

		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

		_callback( true );
	}

	private void OnTapCancel()
	{
		if ( _selected ) return;
		_selected = true;
		
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );

		_callback( false );
	}
	

	/// <summary>
	/// Resets filters and home buttons but leaves the sort choice as it is.
	/// </summary>
	private void OnTapDefault()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

		ResetAllFilterItems();
	}

	private void ResetAllFilterItems()
	{
		for (int i = 0; i < _filterSelItem.Length; i++)
		{
			_filterSelItem[i].SetSelectState( false );
		}
		_filterHomeList.SetResetAll();
	}

	
	public void Dismiss(bool destroy)
	{
		// パネム演出開始
		_tweener.Play(false);

		_destroy = destroy;
	}
	
	void TweenEventReceiver()
	{
		// Tween events do nothing unless Dismiss asked for destruction.
		if ( !_destroy ) return;

		// Only the end of the backward (closing) tween removes the panel; finishing the forward
		// tween does not.
		if( _tweener.direction != AnimationOrTween.Direction.Forward )
		{
			// パネル削除
			_touchBlock.SetActive(false);
			gameObject.SetActive( false );
			NGUITools.Destroy( this.gameObject );

			_parent.SendMessage("DestroyedFilterWindow");
		}
	}
}
