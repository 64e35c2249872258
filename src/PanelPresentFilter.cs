/*
 * Shows a panel of filter items, one per FilterType value in order, and reports whether the user
 * confirmed or cancelled through a callback. Initialize sets up each item by its array index,
 * turns it on and marks the indices given in selectedFilter; GetSelectedFilter reads the same
 * indices back. BringIn stores the callback, raises the touch block and plays the tween forward.
 * After that, Exec, Cancel or the Android back key fire the callback once; _selected blocks
 * further taps until the next BringIn. Dismiss plays the tween back, and TweenEventReceiver
 * destroys the object when that closing run ends, if Dismiss was given true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelPresentFilter : MonoBehaviour
{
	/// <summary>
	/// Item indices in _filterSelItem_Filter follow this order, and so does the enables table in
	/// Initialize. For example, index 5 is Job_Warrior and index 10 is Rarity_5.
	/// </summary>
	public enum FilterType
	{
		Type_Character = 0,
		Type_CharaReinforce,
		Type_WeaponReinforce,
		Type_WeaponEvolve,
		Type_Item,
		
		Job_Warrior,
		Job_Knight,
		Job_Archer,
		Job_Wizard,
		Job_Healer,
		
		Rarity_5,
		Rarity_4,
		Rarity_3,
		Rarity_2,
		Rarity_1,
		
		Weapon_Zan,		// 剣
		Weapon_Da,		// 打
		Weapon_Totsu,	// 突
		Weapon_Yumi,	// 弓
		Weapon_Ma,		// 魔
		Weapon_Sei,		// 聖
		Weapon_Kobushi,	// 拳
		Weapon_Ju,		// 銃
		Weapon_So,		// 槍
	};

	public UITweener _tweener;          // クエストフィルタ開閉アニメ
	public GameObject _touchBlock;      // タッチブロック
	
	
	private Action<bool> _callback;				// 選択時のコールバック
	private bool _destroy;						// クローズ後に破棄
	/// <summary>
	/// Set by the first Exec or Cancel tap, so a second tap before the panel closes cannot fire the
	/// callback again; BringIn clears it.
	/// </summary>
	private bool _selected;						// マルチタップ対策
	
		// フィルタアイテム
	public FilterSelItem[] _filterSelItem_Filter;
		
	private GameObject _owner; 					// オーナー

	void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	void Update()
	{
		// The back key acts as Cancel only when the sequence block flag is clear, a callback is
		// held, and the tween was last played forward, which means the panel is open or opening.
		if( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward )
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			OnTapCancel();
		}
	}
	
	// 初期化
	public void Initialize(GameObject owner, List<int> selectedFilter)
	{
		_owner = owner;
		
		bool[] enables = {
			true,	// キャラ
			true,	// キャラ強化
			true,	// 武器強化
			true,	// 武器進化
			true,	// アイテム
			
			true,	// 戦士
			true,	// 剣士
			true,	// 弓士
			true,	// 術師
			true,	// 治療師
			
			true,	// 星5
			true,	// 星4
			true,	// 星3
			true,	// 星2
			true,	// 星1
			
			true,	// 剣
			true,	// 打
			true,	// 突
			true,	// 弓
			true,	// 魔
			true,	// 聖
			true,	// 拳
			true,	// 銃
			true,	// 槍
		};
		// フィルタアイテム
		for( int i = 0; i < _filterSelItem_Filter.Length; i ++)
		{
			_filterSelItem_Filter[i].Initialize(FilterSelItem.FilterItemType.NormalFilter,i,string.Empty, 0, false);
			_filterSelItem_Filter[i].SetButtonEnable(enables[i]);
		}
		
		if( selectedFilter != null && selectedFilter.Count > 0 )
		{
			int index = 0;
			for( int i = 0; i < selectedFilter.Count; ++i )
			{
				index = selectedFilter[i];
				// Each entry of selectedFilter is used directly as an item index, as produced by
				// GetSelectedFilter.
				_filterSelItem_Filter[index].SetSelectState(true);
			}
		}
	}

	// すべてのフィルタアイテムを初期状態へ
	private void ResetAllFilterItems()
	{
		for( int i = 0; i < _filterSelItem_Filter.Length; ++i )
		{
			_filterSelItem_Filter[i].SetSelectState(false);
		}
	}
	
	// 現在のフィルタのリストを取得する
	public List<int> GetSelectedFilter()
	{
		List<int> retFilters = new List<int>();
		for( int i = 0; i < _filterSelItem_Filter.Length; ++i )
		{
			if( _filterSelItem_Filter[i].IsFilterSelected() )
			{
				retFilters.Add(i);
			}
		}
		return retFilters;
	}

	private void OnTapDefault()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Clears every selection but leaves _selected and the callback alone, so the panel stays
		// open and usable.
		ResetAllFilterItems();
	}
	
	// Execボタンがタップされた.
	private void OnTapExec()
	{
		if( _selected ) return;
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_callback(true);
	}
	
	// Cancelボタンがタップされた.
	public void OnTapCancel()
	{
		if( _selected ) return;
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_callback(false);
	}
	
	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="callback">コールバック</param>
	public void BringIn(Action<bool> callback)
	{
		_callback = callback;
		
		_touchBlock.SetActive( true );
		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	/// <param name="destroy">自動破棄</param>
	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive( false );
		
		_tweener.Play(false);
		_destroy = destroy;
	}

	/// <summary>
	/// Tween終端コールバック
	/// </summary>
	void TweenEventReceiver()
	{
		if( !_destroy ) return;
		// Destroys the object only at the end of a closing run; the end of the opening run falls
		// through.
		if( _tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}
}
