/*
 * Base for filter and sort selection panels built from FilterSelItem buttons. Sort items call back
 * into this object's SelectSort; the other items are set up from text lists or created from a
 * prefab under a grid. SwitchFilterPanel brings one of four tab panels to the front and records it
 * as the current tab. Subclasses provide the default, close and execute tap handlers, and the
 * selection helpers skip null or out-of-range entries.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class FilterSelectBase : MonoBehaviour
{
	protected enum SortGroup
	{
		Party,
		Get,
		Others,
		Rarity,
		Cost,
		Level,
		WeaponMemory
	}

	protected enum FilterGroup
	{
		Type,
		Job,
		Rarity,
		WeaponType,
		Location,
		WeaponRank,
		RestMemory
	}

	public GameObject _nullPanel;

	public GameObject[] _panelFilter;

	public GameObject[] _nullFilterSelect;

	public UITable _sortTable;

	public GameObject[] _sortItemGroups;

	public FilterSelItem[] _sortItems;

	public UITable _filterTable;

	public GameObject[] _filterItemGroups;

	public FilterSelItem[] _normalFilterItems;

	protected GameObject _parent;

	protected string _funcName;

	protected PartyManager.FilterCategoryType _curTabType;

	protected abstract void OnTapDefault();

	protected abstract void OnTapClose();

	protected abstract void OnTapExec();

	protected virtual void InitializeSort(bool scroll)
	{
		// At most 14 sort items are set up, and fewer when the array is shorter.
		for (int i = 0; i < 14; i++)
		{
			if (i >= _sortItems.Length)
			{
				break;
			}
			_sortItems[i].Initialize(FilterSelItem.FilterItemType.SortItem, i, string.Empty);
			// The toggle flag makes a selected sort item use the toggle-selected sprite.
			_sortItems[i].SetParentObj(base.gameObject, "SelectSort", toggle: true);
			// A border of 0 keeps the items always visible while dragging.
			_sortItems[i].EnableDrag(scroll, 0f);
		}
	}

	protected virtual void InitializeNormalFilter(List<string> textList, bool scroll, bool textForce)
	{
		for (int i = 0; i < _normalFilterItems.Length; i++)
		{
			if (!(_normalFilterItems[i] == null))
			{
				// Missing texts become empty; since these are normal filters, the label is written
				// only when textForce is set.
				string text = ((textList.Count > i) ? textList[i] : string.Empty);
				_normalFilterItems[i].Initialize(FilterSelItem.FilterItemType.NormalFilter, i, text, 0f, textForce);
				_normalFilterItems[i].EnableDrag(scroll, 0f);
			}
		}
	}

	protected virtual List<FilterSelItem> CreateFilterItemList(FilterSelItem.FilterItemType itemType, List<string> textList, UIGrid grid, GameObject prefab, float listBorder)
	{
		List<FilterSelItem> list = new List<FilterSelItem>();
		for (int i = 0; i < textList.Count; i++)
		{
			GameObject gameObject = NGUITools.AddChild(grid.gameObject, prefab);
			// Names are zero-padded, so index 7 gives "FilterItem_007".
			gameObject.name = $"FilterItem_{i:D3}";
			FilterSelItem component = gameObject.GetComponent<FilterSelItem>();
			if (component != null)
			{
				component.Initialize(itemType, i, textList[i]);
				// The first and last items get border 0 so they never hide; inner items hide once
				// they scroll past listBorder.
				if (i == 0 || i == textList.Count - 1)
				{
					component.EnableDrag(enable: true, 0f);
				}
				else
				{
					component.EnableDrag(enable: true, listBorder);
				}
				list.Add(component);
			}
		}
		// Lays out the new children once they have all been added.
		grid.Reposition();
		return list;
	}

	public virtual void BringIn()
	{
		_nullPanel.SetActive(value: true);
	}

	public virtual void Dismiss()
	{
		_nullPanel.SetActive(value: false);
	}

	public virtual bool IsPanelIn()
	{
		return _nullPanel.activeSelf;
	}

	protected virtual void SetNormalFilterVisible(PartyManager.FilterType filterType, bool visible)
	{
		int num = (int)filterType;
		// The filter type value is used directly as an index into the normal filter items.
		if (_normalFilterItems.Length > num && _normalFilterItems[num] != null)
		{
			_normalFilterItems[num].gameObject.SetActive(visible);
		}
	}

	public virtual PartyManager.FilterCategoryType GetSelectedFilterType()
	{
		return _curTabType;
	}

	protected virtual void SwitchFilterPanel(PartyManager.FilterCategoryType tabType)
	{
		// Assumes four tab panels; _nullFilterSelect is indexed in step with _panelFilter.
		for (int i = 0; i < 4; i++)
		{
			if (!(_panelFilter[i] == null))
			{
				Vector3 localPosition = _panelFilter[i].transform.localPosition;
				if (i == (int)tabType)
				{
					// The chosen panel moves to z -5 and the others to -1, so the chosen one is
					// drawn in front.
					localPosition.z = -5f;
					_nullFilterSelect[i].SetActive(value: true);
				}
				else
				{
					localPosition.z = -1f;
					_nullFilterSelect[i].SetActive(value: false);
				}
				_panelFilter[i].transform.localPosition = localPosition;
			}
		}
		_curTabType = tabType;
	}

	protected virtual void ResetNormalFilterItems()
	{
		SetAllNormalFilterItems(state: false);
	}

	protected virtual void SetAllNormalFilterItems(bool state)
	{
		for (int i = 0; i < _normalFilterItems.Length; i++)
		{
			if (_normalFilterItems[i] != null)
			{
				_normalFilterItems[i].SetSelectState(state);
			}
		}
	}

	protected virtual void SetAssignedImtesState(List<int> idxList, FilterSelItem[] items, bool state)
	{
		if (idxList == null || items == null)
		{
			return;
		}
		for (int i = 0; i < idxList.Count; i++)
		{
			int num = idxList[i];
			// Indices at or past the array length, and null items, are skipped.
			if (num < items.Length && items[num] != null)
			{
				items[num].SetSelectState(state);
			}
		}
	}
}
