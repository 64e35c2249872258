/*
 * Lets the player pick one sort order and any set of filters, then confirm or cancel. Initialize
 * sets up every sort and filter item, enables only some through fixed per-index tables, restores
 * earlier filters from their indexes and marks the saved sort. The sort works as a radio group
 * held in _curSortType, while filters are independent toggles read back by GetSelectedFilter.
 * BringIn opens the panel with a callback that gets true from the decide button, or false from
 * cancel or the Android back key, once per opening. Dismiss and TweenEventReceiver close the panel
 * and, when asked, destroy it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルド画面並べ替え・絞込み選択パネル.
/// </summary>
public class PanelMaterialFilter : MonoBehaviour
{
	/// <summary>
	/// Values run from 0 to 23 in groups of five types, five jobs, five rarities and nine weapons.
	/// </summary>
	public enum FilterType
	{
		Type1 = 0,	// TYP-解析
		Type2,		// TYP-制御
		Type3,		// TYP-豪傑
		Type4,		// TYP-魔法
		Type5,		// TYP-浄化

		Job1,		// JOB-剣士
		Job2,		// JOB-戦士
		Job3,		// JOB-格闘家
		Job4,		// JOB-魔術士
		Job5,		// JOB-使徒

		Rarity1,	// レアリティN
		Rarity2,	// レアリティR
		Rarity3,	// レアリティSR
		Rarity4,	// レアリティSSR
		Rarity5,	// レアリティEX

		Weapon1,	// 武器-No1
		Weapon2,	// 武器-No2
		Weapon3,	// 武器-No3
		Weapon4,	// 武器-No4
		Weapon5,	// 武器-No5
		Weapon6,	// 武器-No6
		Weapon7,	// 武器-No7
		Weapon8,	// 武器-No8
		Weapon9,	// 武器-No9
	};

	/* アニメーション.			*/
	public UITweener					_tweener				= null;

	/* タッチブロック.			*/
	public GameObject					_touchBlock				= null;

	/// <summary>表示リスナー.			</summary>
	private System.Action<bool>			_callback				= null;

	/// <summary>終了タイプ.			</summary>
	private	bool						_destroy				= false;

	/// <summary>結果通知.				</summary>
	private	bool						_selected				= false;

	/* ソート選択アイテム.		*/
	public FilterSelItem[]				_filterSelItem_Sort;

	/* フィルタ選択アイテム.	*/
	public FilterSelItem[]				_filterSelItem_Filter;

	/* 親.			*/
	private GameObject					_owner					= null;

	/* 現在のソートタイプ.		*/
	PartyManager.SortType				_curSortType;

	/******************************/
	//Awake.
	private void Awake()
	{
		_callback		= null;
		_destroy		= false;
		_selected		= false;
	}

	/******************************/
	//Update.
	private void Update()
	{
		if( SequenceManager.IsAndroidBack() )
		{	// パネルクローズ
			// Back only cancels while no global block is set, a callback exists from BringIn, and
			// the tween is playing forward rather than closing.
			if( !SequenceManager.GetBlockFlag() && _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward )
			{
				SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
				this.OnTapCancel();
			}
		}	// パネルクローズ
	}

	/******************************/
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="owner">親</param>
	/// <param name="selectedSort">仮シリアル化されたソートタイプ</param>
	/// <param name="selectedFilter">仮シリアル化されたフィルタタイプ</param>
	public void Initialize( GameObject owner, PartyManager.SortType selectedSort, List<int> selectedFilter )
	{
		_owner			= owner;

		// Indexed by sort item position: only items 4 to 7 start enabled.
		bool[]			filterSortEnable = new bool[]{
			false,
			false,
			false,
			false,
			true,
			true,
			true,
			true,
			false,
			false,
			false,
			false};

		// Indexed by filter item position: only 10 to 12 (Rarity1 to Rarity3 in FilterType) and 15
		// to 23 (Weapon1 to Weapon9) are enabled, so types, jobs and the two highest rarities stay
		// off.
		bool[] filterMainEnable = new bool[]{
			false,
			false,
			false,
			false,
			false,
			false,
			false,
			false,
			false,
			false,
			true,
			true,
			true,
			false,
			false,
			true,
			true,
			true,
			true,
			true,
			true,
			true,
			true,
			true,};

		// 並び替えアイテム
		for( int i = 0 ; i < _filterSelItem_Sort.Length ; i++ )
		{
			// Sort items are given this panel and the method name "SelectSort"; filter items get
			// no such link.
			_filterSelItem_Sort[ i ].Initialize( FilterSelItem.FilterItemType.SortItem, i, string.Empty, 0f, false );
			_filterSelItem_Sort[ i ].SetParentObj( gameObject, "SelectSort", true );
			_filterSelItem_Sort[ i ].SetButtonEnable( filterSortEnable[ i ] );
		}

		// フィルタアイテム
		for( int i = 0 ; i < _filterSelItem_Filter.Length ; i++ )
		{
			_filterSelItem_Filter[ i ].Initialize( FilterSelItem.FilterItemType.NormalFilter, i, string.Empty, 0f, false );
			_filterSelItem_Filter[ i ].SetButtonEnable( filterMainEnable[ i ] );
		}

		// 仮シリアル化されたフィルタタイプを反映
		if( selectedFilter != null && selectedFilter.Count > 0 )
		{
			// Each stored value is used directly as a filter item index, the same form
			// GetSelectedFilter returns.
			int		ftype = 0;
			for( int i = 0 ; i < selectedFilter.Count ; i++ )
			{
				ftype = selectedFilter[ i ];
				_filterSelItem_Filter[ ftype ].SetSelectState( true );
			}
		}

		// ソートは常に一つ選択状態なので別途反映処理が必要
		SelectSort( selectedSort );
	}

	/******************************/
	/// <summary>
	/// フィルタをすべて解除する.
	/// </summary>
	private void ResetAllFilterItems()
	{
		for( int i = 0 ; i < _filterSelItem_Filter.Length ; i++ )
		{
			_filterSelItem_Filter[ i ].SetSelectState( false );
		}
	}

	/******************************/
	/// <summary>
	/// ソート選択.
	/// </summary>
	/// <param name="idx">適応するインスペクタ上のボタン配置における順番.</param>
	private void SelectSort( int idx )
	{
		// The int is cast straight to SortType, so button position i selects the sort type whose
		// value is i.
		SelectSort( (PartyManager.SortType)idx );
	}

	/******************************/
	/// <summary>
	/// ソート選択.
	/// </summary>
	/// <param name="type">適応するソートタイプ.</param>
	public void SelectSort( PartyManager.SortType type )
	{
		int		selectIdx = ( int )type;

		// Exactly one item ends selected when the type's value is below the item count; otherwise
		// all are cleared, but the type is still stored.
		for( int i = 0; i < _filterSelItem_Sort.Length; i++ )
		{
			// インデックスが一緒の場合のみ選択状態
			if( i == selectIdx )
			{
				_filterSelItem_Sort[ i ].SetSelectState( true );
			}
			else
			{
				_filterSelItem_Sort[ i ].SetSelectState( false );
			}
		}

		// 保持
		_curSortType = type;
	}

	/******************************/
	/// <summary>
	/// 確定時に現在選択しているソートタイプを返す.
	/// </summary>
	/// <returns>選択しているソートタイプ.</returns>
	public PartyManager.SortType GetSelectedSort()
	{
		return _curSortType;
	}

	/******************************/
	/// <summary>
	/// 現在選択しているフィルタをリストとして取得する.
	/// </summary>
	/// <returns>フィルタ番号の配列</returns>
	public List<int> GetSelectedFilter()
	{
		List<int>			list = new List<int>();

		// Indexes come out in ascending order, e.g. items 11 and 16 selected give [11, 16]; an
		// empty list means no filter is set.
		for( int i = 0 ; i < _filterSelItem_Filter.Length ; i++ )
		{
			if( _filterSelItem_Filter[ i ].IsFilterSelected() )
			{
				list.Add( i );
			}
		}

		// 選択しているアイテムだけのリストになっている
		return list;
	}

	/******************************/
	/// <summary>
	/// 「既定」ボタンタップ.
	/// </summary>
	private void OnTapDefault()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		// Only filters are cleared; the chosen sort stays as it is.
		ResetAllFilterItems();
	}

	/******************************/
	/// <summary>
	/// 「決定」ボタンタップ.
	/// </summary>
	private void OnTapExec()
	{
		if( _selected )
		{
			return;
		}
		// Set before the callback so a second tap, or a back press, cannot report twice.
		_selected = true;

		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		// true reports a confirmation; OnTapCancel reports false instead.
		_callback( true );
	}

	/******************************/
	/// <summary>
	/// 「キャンセル」ボタンタップ.
	/// </summary>
	public void OnTapCancel()
	{
		if( _selected )
		{
			return;
		}
		_selected = true;

		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		_callback( false );
	}

	//=============================================.
	//.
	//=============================================.
	/// <summary>
	/// パネル開放.
	/// </summary>
	public void BringIn( System.Action<bool> callback )
	{
		_callback = callback;

		_tweener.ResetForward();
		_tweener.Play( true );

		// Clearing _selected re-arms the single-shot guard shared by the decide and cancel
		// buttons.
		_selected = false;
	}

	/// <summary>
	/// パネル終了.
	/// </summary>
	public void Dismiss( bool destroy )
	{
		_touchBlock.SetActive( false );
		_tweener.Play( false );

		_destroy = destroy;
	}

	/// <summary>
	/// アニメーション終了コールバック.
	/// </summary>
	private void TweenEventReceiver()
	{
		if( !_destroy )
		{	// 削除不要
			return;
		}

		// Destroys only after the reverse, closing play, so the end of the opening tween never
		// removes the panel.
		if( _tweener.direction != AnimationOrTween.Direction.Forward )
		{	// 終了アニメ終わり
			gameObject.SetActive( false );

			NGUITools.Destroy( gameObject );
		}
	}
}
