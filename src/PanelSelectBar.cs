/*
 * Owns the lottery world panels. The first Init builds or reuses one PanelLotteryWorld per world,
 * and every Init then moves the bar cursor to the current place and brings forward the current
 * world's panel. Children send it SelectBar and SelectWorldTab, since it is passed to them as
 * their parent. A bar selection goes on to the lottery sequence object as OnClickBar.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelSelectBar : MonoBehaviour
{
	public GameObject _nullItems;

	public GameObject _nullSelPanel;

	private List<PanelLotteryWorld> _panelLotteryWorldList;

	private GameObject _goSeqLottery;

	private bool _bInitEnd;

	/// <summary>
	/// -1 means no panel is active yet, so the first ActivatePanel call always applies.
	/// </summary>
	private int _activePanelIdx = -1;

	public bool _IsInitEnd
	{
		get
		{
			return _bInitEnd;
		}
	}

	public void Awake()
	{
		_panelLotteryWorldList = new List<PanelLotteryWorld>();
	}

	public void Init(GameObject goSeqLottery, int worldID, int curAreaID, int curPlaceID)
	{
		Open();
		if (!_bInitEnd)
		{
			InitImpl(goSeqLottery, worldID, curAreaID, curPlaceID);
		}
		// Checked again because InitImpl returns early without setting it when there is no world
		// list.
		if (_bInitEnd)
		{
			Refresh(worldID, curAreaID, curPlaceID);
		}
	}

	private void InitImpl(GameObject goSeqLottery, int worldID, int curAreaID, int curPlaceID)
	{
		_goSeqLottery = goSeqLottery;
		daWorldInfo[] worlds = DataManager.map.getWorlds();
		if (worlds == null)
		{
			DebugUtils.LogError("daWorldInfo array is null");
			return;
		}
		int count = _panelLotteryWorldList.Count;
		GameObject gameObject = null;
		PanelLotteryWorld panelLotteryWorld = null;
		for (int i = 0; i < worlds.Length; i++)
		{
			if (i >= count)
			{
				gameObject = NGUITools.AddChild(_nullSelPanel, Resources.Load("2D/Prefab/Lottery/Panel_LotteryWorld") as GameObject);
				panelLotteryWorld = gameObject.GetComponent<PanelLotteryWorld>();
				_panelLotteryWorldList.Add(panelLotteryWorld);
			}
			else
			{
				panelLotteryWorld = _panelLotteryWorldList[i];
				panelLotteryWorld.gameObject.SetActive(true);
			}
			gameObject.name = "Panel_LotteryWorld" + i;
			panelLotteryWorld.Init(i, worlds[i], base.gameObject);
		}
		// Pooled panels beyond the world count are hidden, not destroyed.
		for (int num = count - 1; num >= worlds.Length; num--)
		{
			_panelLotteryWorldList[num].gameObject.SetActive(false);
		}
		_bInitEnd = true;
	}

	private void Refresh(int worldID, int curAreaID, int curPlaceID)
	{
		ActivateBarCursor(curAreaID, curPlaceID);
		// World ids are 1-based and panel indices 0-based, so world 2 selects panel 1.
		ActivatePanel(worldID - 1);
	}

	public void Open()
	{
		_nullItems.SetActive(true);
	}

	public void Close()
	{
		_nullItems.SetActive(false);
	}

	public void DisableBarCursor()
	{
		if (_bInitEnd)
		{
			ActivateBarCursor(-1, -1);
		}
	}

	private void ActivateBarCursor(int areaId, int placeId)
	{
		for (int i = 0; i < _panelLotteryWorldList.Count; i++)
		{
			_panelLotteryWorldList[i].ActivateBarCursor(areaId, placeId);
		}
	}

	private void ActivatePanel(int idx)
	{
		// Selecting the already active panel does nothing.
		if (idx != _activePanelIdx)
		{
			_activePanelIdx = idx;
			_panelLotteryWorldList[idx].ActivatePanel(true);
			for (int i = 0; i < _panelLotteryWorldList.Count; i++)
			{
				if (i != idx)
				{
					_panelLotteryWorldList[i].ActivatePanel(false);
				}
			}
		}
	}

	private void SelectBar(BarIconItem barIcon)
	{
		ActivateBarCursor(barIcon.GetAreaID(), barIcon.GetPlaceID());
		_goSeqLottery.SendMessage("OnClickBar", barIcon);
	}

	private void SelectWorldTab(PanelLotteryWorld lotWorld)
	{
		ActivatePanel(lotWorld.GetIndex());
	}
}
