/*
 * Drives a sort-and-filter popup. Initialize marks the buttons from the caller's current filter
 * list and sort type, and BringIn stores a callback and plays the tween forward. A confirm tap, a
 * cancel tap or the Android back key reports true or false through that callback, once per
 * BringIn. The caller can then read GetSelectedSort and GetSelectedFilter and call Dismiss, which
 * plays the tween backward; when that reverse tween ends with destroy set, the object deletes
 * itself and notifies its parent. Local FilterType and SortType values double as indexes into the
 * item arrays and are mapped to and from PartyManager's enums.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelAlchemyFilterSelect : MonoBehaviour {

	// タップしたアイテムからフィルター/ソートボタンを特定するためのEnum定義
	private enum FilterType {
		Rarity_5,
		Rarity_4,
		Rarity_3,
		Rarity_2,
		Rarity_1,
		Weapon_Zan,
		Weapon_Da,
		Weapon_Totsu,
		Weapon_Yumi,
		Weapon_Ma,
		Weapon_Sei,
		Weapon_Ken,
		Weapon_Juu,
		Weapon_So,
	}
	/// <summary>
	/// The numeric value is used by SelectSort as an index into _sortItems, e.g. Sort_Name is 2 and
	/// selects the third item.
	/// </summary>
	private enum SortType {
		Sort_Get,
		Sort_Num,
		Sort_Name,
		Sort_RarityHigh,
		Sort_RarityLow,
	}

	//==============================
	public UITweener _tweener;
	/// <summary>
	/// Activated by BringIn and deactivated only when the reverse tween completes with destroy set.
	/// </summary>
	public GameObject _touchBlock;

	// ソートボタン用の配列情報(順番がenumに対応しています！)
	public FilterSelItem[] _sortItems;

	// フィルター用の配列情報(順番がenumに対応しています！)
	public FilterSelItem[] _filterItems;
	//==============================
	
	private GameObject _parent;
	private Action<bool> _callback;		// アプリケーション側から指定されるコールバック
	/// <summary>
	/// Set by whichever of OnTapExec or OnTapCancel runs first, so the callback fires at most once
	/// per BringIn.
	/// </summary>
	private bool _selected;				// 選択済み。2回目以降の選択をブロック
	/// <summary>
	/// Set by Dismiss; TweenEventReceiver ignores tween completion while it is false.
	/// </summary>
	private bool _destroy;
	/// <summary>
	/// Holds the local sort value last passed to SelectSort; GetSelectedSort converts it back to
	/// PartyManager's enum.
	/// </summary>
	private SortType _currentSortType;

	// Awake Property
	void Awake()
	{
		this._callback = null;
		this._selected = false;
		this._destroy = false;
	}

	// Update Property
	void Update () {
		if (SequenceManager.IsAndroidBack()) {
			// Cancels only when no global block is set, BringIn has supplied a callback, and the
			// tweener is not active and enabled, meaning it is not playing; the direction check
			// below then limits this to the fully shown panel rather than one that has finished
			// sliding out.
			if (SequenceManager.GetBlockFlag() == false && this._callback != null && this._tweener.isActiveAndEnabled == false) {
				// 前方向のトゥイーンの実行中じゃないならキャンセル
				if (this._tweener.direction == AnimationOrTween.Direction.Forward) {
					this.OnTapCancel();
				}
			}
		}
	}

	// 初期化
	public void Initialize(GameObject parent, List<int> selectedFilter, PartyManager.SortType selectedSort)
	{
		// 設定
		this._parent = parent;
		
		for (int i = 0; i < this._sortItems.Length; ++i) {
			// Sort items get their index as id and are parented to this object with "SelectSort"
			// as the message name, so a tap on one is routed back here; filter items are given no
			// parent or message name.
			this._sortItems[i].Initialize(FilterSelItem.FilterItemType.SortItem, i, string.Empty, 0f, false);
			// オブジェクトを親にセットすると共に、コールバック時に呼ばれる名前も指定
			this._sortItems[i].SetParentObj(this.gameObject, "SelectSort", true);
		}
		for (int i = 0; i < this._filterItems.Length; ++i) {
			this._filterItems[i].Initialize(FilterSelItem.FilterItemType.NormalFilter, i, string.Empty, 0f, false);
		}

		// 選択中のフィルター状態を反映
		if (selectedFilter != null && selectedFilter.Count > 0) {
			foreach (var member in selectedFilter) {
				// Each incoming value is a PartyManager filter, converted to the local enum whose
				// number is the item index; the bounds check skips any index past the array.
				var index = (int)this.GetConvertFilterIndex((PartyManager.FilterType)member);
				if (index < this._filterItems.Length) {
					this._filterItems[index].SetSelectState(true);
				}
			}
		}
		// The sort is applied even when no filters were passed, so the sort buttons always reflect
		// selectedSort.
		this.SelectSort(GetConvertSortIndex(selectedSort));
	}

	private void SelectSort(SortType type)
	{
		// The enum value is the array position, e.g. Sort_RarityHigh is 3, so item 3 is selected
		// and items 0 to 2 and 4 are cleared.
		int index = (int)type;
		for (int i = 0; i < this._sortItems.Length; ++i) {
			if (i == index) {
				this._sortItems[i].SetSelectState(true);
			} else {
				this._sortItems[i].SetSelectState(false);
			}
		}
		this._currentSortType = type;
	}

	// プログラム側から表示を管理するためのIN表示
	public void BringIn(Action<bool> callback)
	{
		this._callback = callback;
		// Clearing the flag lets the next confirm or cancel fire the new callback once.
		this._selected = false;
		this._touchBlock.SetActive(true);
		// Resetting to the start before playing forward makes a reused panel slide in from its
		// hidden state.
		this._tweener.ResetForward();
		this._tweener.Play(true);
	}

	public PartyManager.SortType GetSelectedSort()
	{
		return GetConvertSortIndex(this._currentSortType);
	}

	// 選択中のフィルタ
	public List<int> GetSelectedFilter(bool partyConvert)
	{
		// A fresh list is built on each call, holding either raw item indexes or, with
		// partyConvert, the matching PartyManager filter values, e.g. only the second item
		// selected gives [1] or [(int)PartyManager.FilterType.Rarity_4].
		List<int> filters = new List<int>();
		for (int i = 0; i < this._filterItems.Length; ++i) {
			// 選択中の場合にのみ
			if (this._filterItems[i].IsFilterSelected()) {
				if (partyConvert) {
					// 並び替え中の数字
					filters.Add((int)GetConvertFilterIndex((FilterType)i));
				} else {
					filters.Add(i);
				}
			}
		}
		return filters;
	}

	// パーティソートタイプを変換
	PartyManager.SortType GetConvertSortIndex(SortType sortType)
	{
		// This switch and the one below are exact inverses, so converting a sort type there and
		// back returns the same value; anything outside the five cases asserts and falls back to
		// the get-order sort.
		switch (sortType) {
		case SortType.Sort_Get:
			return PartyManager.SortType.GetOrder;
		case SortType.Sort_Num:
			return PartyManager.SortType.CardNum;
		case SortType.Sort_Name:
			return PartyManager.SortType.Name;
		case SortType.Sort_RarityHigh:
			return PartyManager.SortType.Rarity_High;
		case SortType.Sort_RarityLow:
			return PartyManager.SortType.Rarity_Low;
		}
		DebugUtils.Assert(false, "PanelAlchemyFilterSelect.GetConvertSortIndex:範囲外のインデックス");
		return PartyManager.SortType.GetOrder;
	}

	// ローカルフィルタタイプをパーティフィルタタイプに変換
	SortType GetConvertSortIndex(PartyManager.SortType sortType)
	{
		switch (sortType) {
		case PartyManager.SortType.GetOrder:
			return SortType.Sort_Get;
		case PartyManager.SortType.CardNum:
			return SortType.Sort_Num;
		case PartyManager.SortType.Name:
			return SortType.Sort_Name;
		case PartyManager.SortType.Rarity_High:
			return SortType.Sort_RarityHigh;
		case PartyManager.SortType.Rarity_Low:
			return SortType.Sort_RarityLow;
		}
		DebugUtils.Assert(false, "PanelAlchemyFilterSelect.GetConvertSortIndex:範囲外のインデックス");
		return SortType.Sort_Get;
	}

	// ローカルフィルタタイプをパーティフィルタタイプに変換
	PartyManager.FilterType GetConvertFilterIndex(FilterType filterType)
	{
		// Pairs case for case with the reverse switch below, so a round trip returns the same
		// value; an unmatched value asserts and falls back to the Rarity_5 pairing.
		switch (filterType) {
		case FilterType.Rarity_5:
			return PartyManager.FilterType.FilterType_JobEnd;
		case FilterType.Rarity_4:
			return PartyManager.FilterType.Rarity_4;
		case FilterType.Rarity_3:
			return PartyManager.FilterType.Rarity_3;
		case FilterType.Rarity_2:
			return PartyManager.FilterType.Rarity_2;
		case FilterType.Rarity_1:
			return PartyManager.FilterType.Rarity_1;
		case FilterType.Weapon_Zan:
			return PartyManager.FilterType.FilterType_RarityEnd;
		case FilterType.Weapon_Da:
			return PartyManager.FilterType.Weapon_Type1;
		case FilterType.Weapon_Totsu:
			return PartyManager.FilterType.Weapon_Type2;
		case FilterType.Weapon_Yumi:
			return PartyManager.FilterType.Weapon_Type3;
		case FilterType.Weapon_Ma:
			return PartyManager.FilterType.Weapon_Type4;
		case FilterType.Weapon_Sei:
			return PartyManager.FilterType.Weapon_Type5;
		case FilterType.Weapon_Ken:
			return PartyManager.FilterType.Weapon_Type6;
		case FilterType.Weapon_Juu:
			return PartyManager.FilterType.Weapon_Type7;
		case FilterType.Weapon_So:
			return PartyManager.FilterType.Weapon_Type8;
		}
		DebugUtils.Assert(false, "PanelAlchemyFilterSelect.GetConvertIndex:範囲外のインデックス");
		return PartyManager.FilterType.FilterType_JobEnd;
	}

	// パーティフィルタタイプをローカルフィルタタイプに変換
	FilterType GetConvertFilterIndex(PartyManager.FilterType filterType)
	{
		switch (filterType) {
		case PartyManager.FilterType.FilterType_JobEnd:
			return FilterType.Rarity_5;
		case PartyManager.FilterType.Rarity_4:
			return FilterType.Rarity_4;
		case PartyManager.FilterType.Rarity_3:
			return FilterType.Rarity_3;
		case PartyManager.FilterType.Rarity_2:
			return FilterType.Rarity_2;
		case PartyManager.FilterType.Rarity_1:
			return FilterType.Rarity_1;
		case PartyManager.FilterType.FilterType_RarityEnd:
			return FilterType.Weapon_Zan;
		case PartyManager.FilterType.Weapon_Type1:
			return FilterType.Weapon_Da;
		case PartyManager.FilterType.Weapon_Type2:
			return FilterType.Weapon_Totsu;
		case PartyManager.FilterType.Weapon_Type3:
			return FilterType.Weapon_Yumi;
		case PartyManager.FilterType.Weapon_Type4:
			return FilterType.Weapon_Ma;
		case PartyManager.FilterType.Weapon_Type5:
			return FilterType.Weapon_Sei;
		case PartyManager.FilterType.Weapon_Type6:
			return FilterType.Weapon_Ken;
		case PartyManager.FilterType.Weapon_Type7:
			return FilterType.Weapon_Juu;
		case PartyManager.FilterType.Weapon_Type8:
			return FilterType.Weapon_So;
		}
		DebugUtils.Assert(false, "PanelAlchemyFilterSelect.GetConvertIndex:範囲外のインデックス");
		return FilterType.Rarity_5;
	}

	// パネルの表示状態を返す
	public bool IsPanelIn()
	{
		// Reports only this object's own active flag, not whether the tween has finished.
		return this.gameObject.activeSelf;
	}

	void OnTapExec()
	{
		// Shares this guard with OnTapCancel; BringIn must have run first, since the callback is
		// invoked without a null check.
		if (this._selected) {
			return;
		}
		this._selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		this._callback(true);
	}

	void OnTapDefault()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Clears every filter button but leaves the sort selection as it is.
		this.ResetAllFilterItems();
	}

	void ResetAllFilterItems()
	{
		if (this._filterItems != null && this._filterItems.Length > 0) {
			for (int i = 0; i < this._filterItems.Length; ++i) {
				this._filterItems[i].SetSelectState(false);
			}
		}
	}

	/// <summary>
	/// Public so that the back-key handling in Update and outside callers cancel through the same
	/// one-shot guard.
	/// </summary>
	public void OnTapCancel()
	{
		if (this._selected) {
			return;
		}
		this._selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		this._callback(false);
	}

	// 非表示になった時点で閉じる
	public void Dismiss(bool destroy)
	{
		// Playing backward starts the slide out; the destroy flag is checked only when that tween
		// reports completion.
		this._tweener.Play(false);
		this._destroy = destroy;
	}

	void TweenEventReceiver()
	{
		// 完了時に閉じる処理
		if (!this._destroy) {
			return;
		}

		// 降りるトゥイーンで完了した場合
		if (this._tweener.direction != AnimationOrTween.Direction.Forward) {
			this._touchBlock.SetActive(false);
			this.gameObject.SetActive(false);
			// Deactivates the blocker and the panel, destroys the panel, then sends
			// DeletedFilterWindow to the parent stored by Initialize, which must therefore have
			// run.
			NGUITools.Destroy(this.gameObject);

			// 削除された、という情報を送る
			this._parent.SendMessage("DeletedFilterWindow");
		}
	}
}
