/*
 * Builds, sorts and animates the scrolling list of friend entries that the friend panels show.
 * InitList clears the list and fetches data from the server through DataManager.accessor. On
 * success it hands the cached friend or request array to CreateList, which creates one
 * FriendListItem per entry and then calls SortList to order, rename and reposition them. The
 * owning panel passed to InitList is told about the result by SendMessage, with EmptyList or
 * SetRejectAllButton. RemoveItem deletes one entry and lets Update slide the entries below it
 * upward, and _listItems is the shared order that sorting, removal and every query read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanelFriendList : MonoBehaviour
{
	public Transform _rootTrans;
	public CardResourceManager _texManager = null;
	public UIGrid _listGrid = null;
	private GameObject _ownerObject = null;
	private UIDraggablePanel _dragPanel = null;
	/// <summary>
	/// When true, Update slides the items from _adjustIdx onward upward until _adjustLen is used
	/// up; only RemoveItem sets it.
	/// </summary>
	private bool _adjustListFlag = false;
	private float _adjustLen = 0;
	private int _adjustIdx = 0;
	/// <summary>
	/// Limit position given to interior items, scaled by the root's vertical scale; the first and
	/// last items get 0 instead.
	/// </summary>
	private float _listBorderY = 0;

	/// <summary>
	/// Items in display order; limit positions, the slide animation and the object names all follow
	/// this list's order, not the grid's child order.
	/// </summary>
	private List<FriendListItem> _listItems = new List<FriendListItem>();

	// ジョブ種類と降順対応表 index が配列の体験属性、値が降順の値
	private static readonly int [] _jobSort = new int []{
		0, // 未所属
		2, // 戦士
		3, // 盗賊
		4, // 狩人
		1 // 忍者
	};


	//// Use this for initialization
	void Awake()
	{
		// Expects a UIDraggablePanel on the same object and an assigned _rootTrans, since both are
		// dereferenced here.
		_dragPanel = gameObject.GetComponent<UIDraggablePanel>();
		_adjustListFlag = false;
		_listBorderY = 400.0f * _rootTrans.localScale.y;
		_dragPanel.onDragFinished = new UIDraggablePanel.OnDragFinished(OnDragFinished);
	}
	
	//// Update is called once per frame
	void Update()
	{
		if (_adjustListFlag) {
			// Moves one cellHeight per 0.2 seconds, clamped to what is left: with cellHeight 100
			// and a 0.016 s frame, delta is 8, so a full row closes in about 13 frames.
			float delta = Mathf.Min(Time.deltaTime * _listGrid.cellHeight / 0.2f, _adjustLen);
			_adjustLen -= delta;
			int listNum = _listItems.Count;
			// Only items at or after the removed index move; earlier rows keep their place.
			for(int i = _adjustIdx; i < listNum; ++i) {
				Vector3 tempVec = _listItems[i].transform.localPosition;
				tempVec.y += delta;
				_listItems[i].transform.localPosition = tempVec;
			}
			if (_adjustLen <= 0.0f) {
				_adjustListFlag = false;
			}
		}
	}

	/// <summary>
	/// The Notice page chains a second request for received applications after the friend list
	/// succeeds, while other pages build straight from the friend list.
	/// </summary>
	public void InitList(GameObject owner, SeqFriend.PageType type, SeqFriend.SortType sortType, GameObject root3D)
	{
		// 初期化
		_ownerObject = owner;
		ClearList();
		
		// ユーザ情報取得
		SequenceManager.ShowProgressIcon(true);
		if (type == SeqFriend.PageType.Notice) {
			DataManager.accessor.getFriendList((res) => {
				SequenceManager.ShowProgressIcon(false);
				// Unity's overloaded equality makes this null once the component is destroyed
				// while the request was pending, so the callback stops before it touches any
				// field.
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				// ERR_API_NOT_MODIFIED counts as success because the list is built from the cached
				// DataManager.user arrays either way.
				if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED) {
					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.getFriendOfferedList((res2) => {
						SequenceManager.ShowProgressIcon(false);
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						// The stored request count is updated after this branch even when the
						// second request fails, from whatever offeredList holds at that point.
						if (res2 == DP_RESULT.OK || res2 == DP_RESULT.ERR_API_NOT_MODIFIED) {
							CreateList(type, sortType, DataManager.user.offeredList, root3D);
						}
						// 未処理の登録申請数保存
						DataManager.user.offereds = DataManager.user.offeredList.Length;
					});
				}
				else {
					// When the first request fails, the owner is told the list is empty;
					// SendMessage without options expects the owner to implement EmptyList.
					_ownerObject.SendMessage("EmptyList");
				}
			}, false);
		}
		else {
			DataManager.accessor.getFriendList((res) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED) {
					CreateList(type, sortType, DataManager.user.friendList, root3D);
				}
				else {
					_ownerObject.SendMessage("EmptyList");
				}
				
			}, false);
		}
	}

	/// <summary>
	/// Appends without clearing, so callers clear first, as InitList does; an empty array creates
	/// nothing and leads straight to the EmptyList notice.
	/// </summary>
	public void CreateList(SeqFriend.PageType type, SeqFriend.SortType sortType, FriendInfo [] list, GameObject root3D)
	{
		// 一覧の親
		GameObject listRoot = _listGrid.gameObject;
		// リストアイテム
		GameObject listItem = null;
		GameObject prefabAsset = null;

		for (int i = 0; i < list.Length; ++i) {
			// The prefab is loaded on the first entry and reused for the rest; the Default page
			// uses the alternate prefab.
			if (prefabAsset == null) {
				if(type == SeqFriend.PageType.Default) {
					prefabAsset = Resources.Load("2D/Prefab/Friend/FriendlListItem02") as GameObject;
				}
				else {
					prefabAsset = Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject;
				}
			}
			// リストの作成
			listItem = NGUITools.AddChild(listRoot, prefabAsset);
			FriendListItem item = listItem.GetComponent<FriendListItem>();
			_listItems.Add(item);
			item.Initialize(list[i], _ownerObject, type, _texManager, root3D);
			// Provisional limit positions; SortList sets them again through ResetListItems after
			// reordering.
			if (i == 0 || i == list.Length - 1) {
				item.SetListLimitPos(0);
			}
			else {
				item.SetListLimitPos(_listBorderY);
			}
		}
	
		SortList(sortType);

		// アイテムがないと通知
		if (_listItems.Count <= 0) {
			// The owner is notified after sorting, so a receiver that calls GetListNum sees the
			// full count; only the Notice page asks for the reject-all button, and that message
			// accepts an owner without the method.
			_ownerObject.SendMessage("EmptyList");
		
		}
		else if(type == SeqFriend.PageType.Notice) {
			// 申請全却下ボタン表示
			_ownerObject.SendMessage("SetRejectAllButton", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The index is taken before removal, so it points at the first item that moves up;
	/// DestroyImmediate deletes the object within the same frame.
	/// </summary>
	public void RemoveItem(FriendListItem item)
	{
		int index = _listItems.IndexOf(item);
		_listItems.Remove(item);
		DestroyImmediate(item.gameObject);
		// Recomputes limit positions because another item may now be first or last.
		ResetListItems();
		// Removing the last item leaves nothing below it, so no slide starts; removing index 2 of
		// 5 slides the new items 2 and 3 up by one cellHeight.
		if (index < _listItems.Count) {
			_adjustListFlag = true;
			_adjustLen = _listGrid.cellHeight;
			_adjustIdx = index;
		}

		if (_listItems.Count <= 0) {
			_ownerObject.SendMessage("EmptyList");
		}
	}

	public void ClearList()
	{
		// Destroys every item object at once and empties the list, so the next CreateList starts
		// from an empty grid.
		foreach(FriendListItem item in _listItems) {
    		DestroyImmediate(item.gameObject);
    	}
    	_listItems.Clear();
	}
    
    //ドラッグ終了通知
    public void OnDragFinished()
    {
    	for(int i = 0; i < _listItems.Count; ++i) {
    		FriendListItem listItem = _listItems[i];
    		listItem.SetAnimation();
    	}
    }

	public void BringIn()
	{
		gameObject.SetActive(true);
		// Turns back on the item buttons that the owning panels disable when they dismiss.
		SetListButtonEnabled(true);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns the list itself, so later removals and sorts show through to the caller.
	/// </summary>
	public List<FriendListItem> GetFriendList()
	{
		return _listItems;
	}

	public int GetListNum()
	{
		return _listItems.Count;
	}

	public float GetGridHeight()
	{
		return _listGrid.cellHeight;
	}

	/// <summary>
	/// Only items whose _buttons array is non-empty are touched; on those items, each optional
	/// extra button is toggled when it is present.
	/// </summary>
	public void SetListButtonEnabled(bool flag)
	{
		if (_listItems != null && _listItems.Count > 0) {
			for(int i = 0; i < _listItems.Count; ++i) {
				if (_listItems[i]._buttons != null && _listItems[i]._buttons.Length > 0) {
					for(int j = 0; j < _listItems[i]._buttons.Length; ++j) {
						_listItems[i]._buttons[j].GetComponent<UIButton>().isEnabled = flag;
					}
					if (_listItems[i]._btnCharaIcon != null) {
						_listItems[i]._btnCharaIcon.isEnabled = flag;
					}
					if (_listItems[i]._buttonTeacher != null) {
						_listItems[i]._buttonTeacher.GetComponent<UIButton>().isEnabled = flag;
					}
					if (_listItems[i]._movieButton != null) {
						_listItems[i]._movieButton.GetComponent<UIButton>().isEnabled = flag;
					}
					if (_listItems[i]._btnFavorite != null) {
						_listItems[i]._btnFavorite.isEnabled = flag;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sorts in place with the comparer for the chosen type; a type with no case keeps the current
	/// order but is still renamed, relabelled and repositioned.
	/// </summary>
	public void SortList(SeqFriend.SortType sortType)
	{
		switch(sortType) {
		case SeqFriend.SortType.Time:
			_listItems.Sort(CompareLoginTime);
			break;

		case SeqFriend.SortType.Level:
			_listItems.Sort(CompareLv);
			break;

		case SeqFriend.SortType.Job:
			_listItems.Sort(CompareJob);
			break;

		case SeqFriend.SortType.Hp:
			_listItems.Sort(CompareHP);
			break;

		case SeqFriend.SortType.Attack:
			_listItems.Sort(CompareAtk);
			break;
		case SeqFriend.SortType.Movie:
			_listItems.Sort(CompareMovieUpdateTime);
			break;
		}

		for(int i = 0; i < _listItems.Count; ++i) {
			// Zero padding keeps alphabetical and numeric order the same up to 1000 items; index 7
			// becomes FriendListItem_007.
			_listItems[i].gameObject.name = string.Format("FriendListItem_{0:D3}", i);
			_listItems[i].SetParamStatus(sortType);
		}
		if (_listGrid != null) {
			ResetListItems();
			// Asks the grid to lay its children out again and moves the scroll view back to its
			// start.
			_listGrid.repositionNow = true;
			_dragPanel.ResetPosition();
		}
	}

	private void ResetListItems()
	{
		// With a single item, that item is both first and last and gets 0.
		for(int i = 0; i < _listItems.Count; ++i) {
			if (i == 0 || i == _listItems.Count - 1) {
				_listItems[i].SetListLimitPos(0);
			}
			else {
				_listItems[i].SetListLimitPos(_listBorderY);
			}
		}
	}

	/// <summary>ソート関数＞ログイン時間順</summary>
	private static int CompareLoginTime(FriendListItem a, FriendListItem b)
	{
		// The newer lasttime sorts first because the difference is negated: 500 against 300 gives
		// -200, so a comes before b.
		FriendInfo first = a.friendInfo;
		FriendInfo second = b.friendInfo;
		// ログイン時間新しい順
		return (-1) * (first.lasttime- second.lasttime);
	}

	/// <summary>ソート関数＞動画最終更新順</summary>
	private static int CompareMovieUpdateTime(FriendListItem a, FriendListItem b)
	{
		FriendInfo first = a.friendInfo;
		FriendInfo second = b.friendInfo;
		
		// Equal update values, both zero included, fall back to login order; in every other branch
		// the larger lobi_last_update sorts first.
		if (first.lobi_last_update == second.lobi_last_update) {
			return CompareLoginTime(a, b);
		}

		if (first.lobi_last_update > 0 && second.lobi_last_update > 0) {
			return (-1) * (first.lobi_last_update - second.lobi_last_update);
		}
		else if (first.lobi_last_update > 0) {
			return (-1) * (first.lobi_last_update - second.lobi_last_update);
		}
		else if (second.lobi_last_update > 0) {
			return (-1) * (first.lobi_last_update - second.lobi_last_update);
		}
		else {
			return CompareLoginTime(a, b);
		}		
	}

	/// <summary>ソート関数＞レベル順</summary>
	private static int CompareLv(FriendListItem a, FriendListItem b)
	{
		CardInfo first = a.friendInfo.card;
		CardInfo second = b.friendInfo.card;

		// Equal levels fall back to the newest login; otherwise the higher level comes first.
		if (first.lv == second.lv) {
			return CompareLoginTime(a, b);
		}

		// 降順(値大⇒小)
		return (-1) * (first.lv - second.lv);
	}

	/// <summary>ソート関数＞ジョブ順</summary>
	private static int CompareJob(FriendListItem a, FriendListItem b)
	{
		int firstId = a.friendInfo.card.ID;
		int secondId = b.friendInfo.card.ID;
		
		// The job comes from character data keyed by the card ID, and jobtype must lie within 0 to
		// 4 to index _jobSort.
		charaParameter firstChara = DataManager.chara.get(firstId); 
		charaParameter secondChara = DataManager.chara.get(secondId);
		
		int firstVal = (int)firstChara.jobtype;
		int secondVal = (int)secondChara.jobtype;
		
		// Ranks ascend through _jobSort: jobtype 0 ranks 0, 4 ranks 1 and 1 ranks 2, giving the
		// order 0, 4, 1, 2, 3.
		if (firstVal == secondVal) {
			return CompareLoginTime(a, b);
		}
		
		// 変換テーブルに従って判定
		return _jobSort[firstVal] - _jobSort[secondVal];
	}

	/// <summary>ソート関数＞HP順</summary>
	private static int CompareHP(FriendListItem a, FriendListItem b)
	{
		// Higher HP first and ties by newest login; the values come from the item rather than from
		// FriendInfo.
		int firstVal = a.GetFriendHpVal();
		int secondVal = b.GetFriendHpVal();
		
		if (firstVal == secondVal) {
			return CompareLoginTime(a, b);
		}
		return (-1) * (firstVal - secondVal);
	}

	/// <summary>ソート関数＞攻撃力順</summary>
	private static int CompareAtk(FriendListItem a, FriendListItem b)
	{
		int firstVal = a.GetFriendAtkVal();
		int secondVal = b.GetFriendAtkVal();

		if (firstVal == secondVal) {
			return CompareLoginTime(a, b);
		}
		return (-1) * (firstVal - secondVal);
	}

	/// <summary>一括登録申請用フレンドリストのお気に入りリストを取得するメソッド</summary>
	public int[] GetLockFriendList()
	{
		// Skips null items and items without friendInfo; keeps those that report IsUpdateFavorite
		// and are currently favorite.
		List<int> lockList = new List<int>(); 
		for(int i = 0; i < _listItems.Count; ++i) {
			FriendListItem listItem = _listItems[i];
			if (listItem != null && listItem.IsUpdateFavorite() && listItem.IsFavorite() && listItem.friendInfo != null) {
				lockList.Add(listItem.friendInfo.uid);
			}
		}
		return lockList.ToArray();
	}

	/// <summary>一括登録申請用フレンドリストのお気に入りリスト以外を取得するメソッド</summary>
	public int[] GetUnlockFriendList()
	{
		// Same test as GetLockFriendList with the favorite check inverted, so each updated item
		// lands in exactly one of the two arrays.
		List<int> unlockList = new List<int>(); 
		for(int i = 0; i < _listItems.Count; ++i) {
			FriendListItem listItem = _listItems[i];
			// お気に入りリスト以外の１件以上更新ありの場合は通知対象に追加
			if (listItem != null && listItem.IsUpdateFavorite() && !listItem.IsFavorite() && listItem.friendInfo != null) {
				unlockList.Add(listItem.friendInfo.uid);
			}
		}
		return unlockList.ToArray();
	}
}
