/*
 * Runs a modal panel of ten filter toggle buttons with execute, default and cancel actions.
 * BringIn stores a result callback, blocks touches and plays the tween forward; execute or cancel
 * then reports true or false once through that callback. Dismiss plays the tween back, and
 * TweenEventReceiver destroys the panel afterwards if asked to. The Android back button cancels
 * while the panel is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelAutoParty : MonoBehaviour
{
	public enum FilterType
	{
		Type1,
		Type2,
		Type3,
		Type4,
		Type5,
		Rare5,
		Rare4,
		Rare3,
		Rare2,
		Rare1
	}

	public UITweener _tweener;

	public GameObject _touchBlock;

	private Action<bool> _callback;

	private bool _destroy;

	private bool _selected;

	public FilterSelItem[] _filterSelItem_Filter;

	private GameObject _owner;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}

	private void Update()
	{
		// Only reacts once BringIn has set a callback and the panel is opening or open.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward)
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			OnTapCancel();
		}
	}

	public void Initialize(GameObject owner, List<int> selectedFilter)
	{
		_owner = owner;
		// Every button is enabled; the array gives one flag per filter type.
		bool[] array = new bool[10] { true, true, true, true, true, true, true, true, true, true };
		for (int i = 0; i < _filterSelItem_Filter.Length; i++)
		{
			_filterSelItem_Filter[i].Initialize(FilterSelItem.FilterItemType.NormalFilter, i, string.Empty);
			_filterSelItem_Filter[i].SetButtonEnable(array[i]);
		}
		if (selectedFilter != null && selectedFilter.Count > 0)
		{
			int num = 0;
			for (int j = 0; j < selectedFilter.Count; j++)
			{
				num = selectedFilter[j];
				// Each stored index must be within the item array.
				_filterSelItem_Filter[num].SetSelectState(selected: true);
			}
		}
	}

	private void ResetAllFilterItems()
	{
		for (int i = 0; i < _filterSelItem_Filter.Length; i++)
		{
			_filterSelItem_Filter[i].SetSelectState(selected: false);
		}
	}

	public List<int> GetSelectedFilter()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < _filterSelItem_Filter.Length; i++)
		{
			if (_filterSelItem_Filter[i].IsFilterSelected())
			{
				// Indices come out in ascending order, the same form that Initialize accepts.
				list.Add(i);
			}
		}
		return list;
	}

	private void OnTapDefault()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		ResetAllFilterItems();
	}

	private void OnTapExec()
	{
		// _selected lets only the first execute or cancel reach the callback until BringIn resets
		// it.
		if (!_selected)
		{
			_selected = true;
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_callback(obj: true);
		}
	}

	public void OnTapCancel()
	{
		if (!_selected)
		{
			_selected = true;
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			_callback(obj: false);
		}
	}

	public void BringIn(Action<bool> callback)
	{
		_callback = callback;
		_touchBlock.SetActive(value: true);
		// Resetting the tween first makes it play from the closed state even if a previous run was
		// unfinished.
		_tweener.ResetForward();
		_tweener.Play(forward: true);
		_selected = false;
	}

	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(value: false);
		_tweener.Play(forward: false);
		// Read by TweenEventReceiver when the closing tween ends.
		_destroy = destroy;
	}

	private void TweenEventReceiver()
	{
		// Destroys only after a backward (closing) run, and only when Dismiss asked for
		// destruction.
		if (_destroy && _tweener.direction != AnimationOrTween.Direction.Forward)
		{
			base.gameObject.SetActive(value: false);
			NGUITools.Destroy(base.gameObject);
		}
	}
}
