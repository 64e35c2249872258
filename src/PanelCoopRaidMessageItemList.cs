/*
 * Builds the raid attacker ranking list. Initialize copies each non-null attacker's name, damage
 * and combo count into _itemList, then CreateList builds the rows. CreateList destroys the
 * existing rows, sorts the entries, creates one CoopRaidMessageItem row per entry under the grid
 * and repositions it. OnTapSort cycles between damage order and count order and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PanelCoopRaidMessageItemList : MonoBehaviour
{
	public enum SortType
	{
		Damage = 0,
		Count,
		Max,
	}

	private struct MessageItem
	{
		public string name;
		public int damage;
		public int count;
	}

 	public UIGrid _gridMessageItem;

	public UILabel _labelButton;

    /// <summary>
    /// Index into both SortType and the button caption list; OnTapSort keeps it at 0 or 1.
    /// </summary>
    private int _currentSortType;

    private List<CoopRaidMessageItem> _coopRaidMessageItemList;

    private List<MessageItem> _itemList;

	void Awake()
    {
		_currentSortType = 0;

		_coopRaidMessageItemList = new List<CoopRaidMessageItem>();
		_itemList = new List<MessageItem>();
	}
	
	void Update()
    {
	}

    public void Initialize(RaidInfo info)
    {
        if (info == null)
        {
            return;
        }

        if (info.attacker == null)
        {
            return;
        }

        for(int i = 0; i < info.attacker.Length; i++)
        {
            RaidAttacker attacker = info.attacker[i];
            if (attacker != null)
            {
                MessageItem item = new MessageItem();
				item.name = attacker.name;
				item.damage = attacker.damage;
				item.count = attacker.combo_cnt;
				_itemList.Add(item);
            }
        }

        CreateList(_currentSortType);
    }

	private void CreateList(int sortType)
	{
        string[] sortList =
        {
            "ダメージ順",
            "回数順"
        };
        // The caption index must be 0 or 1, matching SortType.Damage and SortType.Count.
        _labelButton.text = sortList[sortType];

		//既存リストの破棄
		for (int i = 0; i < _coopRaidMessageItemList.Count; i++)
		{
			NGUITools.Destroy(_coopRaidMessageItemList[i].gameObject);
		}
		_coopRaidMessageItemList.Clear();

        // Sorts by the field, which each caller shown also passes as sortType, so caption and
        // order agree.
        switch (_currentSortType)
        {
			case (int)(SortType.Damage):
			{
				_itemList.Sort(CompareDamage);				
			}
            break;
			case (int)(SortType.Count):
			{
				_itemList.Sort(CompareCount);
			}
            break;
            default:
            break;
        }


		for (int i = 0; i < _itemList.Count; i++)
		{
			MessageItem item = _itemList[i];

			GameObject go = NGUITools.AddChild(_gridMessageItem.gameObject,
                                               Resources.Load("2D/Prefab/NetEvent/Raid/CoopRaidMessageItem") as GameObject);
			CoopRaidMessageItem messageItem = go.GetComponent<CoopRaidMessageItem>();
            messageItem.Initialize(item.name, item.damage, item.count);
			// The two-digit index names rows in sort order, for example "07_CoopRaidMessageItem".
			go.name = string.Format("{0:D2}_CoopRaidMessageItem", i);

			_coopRaidMessageItemList.Add(messageItem);
		}
        _gridMessageItem.Reposition();
	}

	private void OnTapSort()
	{
		Debug.Log("OnTapSort");

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        _currentSortType++;
        // Wraps from 1 back to 0, so taps alternate damage order and count order.
        if (_currentSortType >= (int)(SortType.Max))
        {
            _currentSortType = 0;
        }

		CreateList(_currentSortType);
	}

	/// <summary>
	/// Orders by damage, highest first, and breaks ties by count, highest first. For damage 500
	/// against 300 it returns -200, so a comes before b.
	/// </summary>
	private static int CompareDamage(MessageItem a, MessageItem b)
	{
		if (a.damage == b.damage)
		{
            return -1 * (a.count - b.count);
		}
        return -1 * (a.damage - b.damage);

    }

    /// <summary>
    /// Orders by count, highest first, and breaks ties by damage, highest first.
    /// </summary>
    private static int CompareCount(MessageItem a, MessageItem b)
	{
        if (a.count == b.count)
        {
            return -1 * (a.damage - b.damage);
        }
        return -1 * (a.count - b.count);
	}
    
}
