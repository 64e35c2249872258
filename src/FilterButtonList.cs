/*
 * Builds a grid of filter buttons from a key-to-label map, keeps them in a dictionary by key, and
 * sizes a back panel to fit the rows. Callers then set or read selection by key. With toggle on,
 * each item is given SelectedButton, which clears every other item's selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class FilterButtonList : MonoBehaviour
{
	public UIGrid _grid;
	public GameObject _backPanel;

	private Dictionary<int, FilterSelItem> _itemDictionary;

	public void Initialize(Dictionary<int, string> itemList, bool draggable, bool toggle = false)
	{
		// A null or empty map hides the list, but the rest still runs, leaving an empty dictionary
		// and a panel height of 27.
		if (itemList == null || itemList.Count == 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
		}

		_itemDictionary = new Dictionary<int, FilterSelItem>();
		GameObject baseIcon = Resources.Load("2D/Prefab/Party/FilterSelectItem") as GameObject;
		GameObject itemObj = null;

		int index = 1;
		foreach (KeyValuePair<int, string> keyvalue in itemList ?? new Dictionary<int, string>())
		{
			float itemWidth = _grid.cellWidth - 6;
			itemObj = NGUITools.AddChild(_grid.gameObject, baseIcon);
			// D3 zero-pads the running index, so the first item is named FilterItem_001.
			itemObj.name = string.Format("FilterItem_{0:D3}" , index);
			FilterSelItem filterSelItem = itemObj.GetComponent<FilterSelItem>();
			filterSelItem.Initialize(FilterSelItem.FilterItemType.NormalFilter, keyvalue.Key, keyvalue.Value, itemWidth, true);
			filterSelItem.EnableDrag(true, 0f);

			if (toggle)
			{
				filterSelItem.SetParentObj(gameObject, "SelectedButton", true);
			}

			_itemDictionary.Add(keyvalue.Key, filterSelItem);
			index ++;
		}

		int cnt = _itemDictionary.Count;
		// Rows are the item count divided by maxPerLine, rounded up. For example, 7 items at 3 per
		// line give 2 full rows plus 1, so 3 rows and a height of 3 × cellHeight + 27.
		int line = cnt / _grid.maxPerLine;
		if ((cnt % _grid.maxPerLine) > 0) {
			line ++;
		}
		float gridHeight = _grid.cellHeight;
		Vector3 backScale = _backPanel.transform.localScale;
		backScale.y = gridHeight*line + 27;
		_backPanel.transform.localScale = backScale;
	}

	/// <summary>
	/// Only turns the matching key on; the other items keep their current state.
	/// </summary>
	public void SetButtonEnable(int index)
	{
		foreach (KeyValuePair<int, FilterSelItem> keyvalue in _itemDictionary)
		{
			FilterSelItem filter = keyvalue.Value;

			if (keyvalue.Key == index)
			{
				filter.SetSelectState(true);
			}
		}
	}
	
	public void SetButtonEnable(List<int> indexList)
	{
		foreach (KeyValuePair<int, FilterSelItem> keyvalue in _itemDictionary)
		{
			FilterSelItem filter = keyvalue.Value;

			bool enabled = false;
			// A null list deselects every item, which is how SetResetAll works.
			if (indexList != null)
			{
				enabled = indexList.Contains(keyvalue.Key);
			}

			filter.SetSelectState(enabled);
		}
	}

	public void SetResetAll()
	{
		SetButtonEnable(null);
	}

	public List<int> GetSelectedIndexList()
	{
		List<int> indexList = new List<int>();

		if (_itemDictionary != null)
		{
			foreach (KeyValuePair<int, FilterSelItem> keyvalue in _itemDictionary)
			{
				if (keyvalue.Value.IsFilterSelected())
				{
					indexList.Add(keyvalue.Key);
				}
			}
		}

		return indexList;
	}

	private void SelectedButton(int index)
	{
		if (_itemDictionary == null || _itemDictionary.Count <= 0)
			return;

		foreach (KeyValuePair<int, FilterSelItem> keyvalue in _itemDictionary)
		{
			// The chosen key is left as it is; only the other items are cleared.
			if (keyvalue.Key == index)
			{
				
			}
			else
			{
				FilterSelItem item = keyvalue.Value;
				item.SetSelectState(false);
			}
		}
	}

	public List<int> GetIndexList()
	{
		List<int> indexList = new List<int>();

		if (_itemDictionary != null)
		{
			foreach (KeyValuePair<int, FilterSelItem> keyvalue in _itemDictionary)
			{
				indexList.Add(keyvalue.Key);
			}
		}

		return indexList;
	}

	public FilterSelItem GetItem(int index)
	{
		if (_itemDictionary != null && _itemDictionary.Count > 0)
		{
			if (_itemDictionary.ContainsKey(index))
			{
				return _itemDictionary[index];
			}
		}

		return null;
	}
}
