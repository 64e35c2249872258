/*
 * Shows the current friends (the Manage page) in a PanelFriendList and slides the panel in and out
 * with its UITweener. It lets the user release one friend after a confirmation dialog. The list
 * reports back through EmptyList, the dialog calls RejectCallback by name, and a successful
 * release removes the entry from the list.
 */
using UnityEngine;

public class PanelFriendManage : MonoBehaviour {

	public PanelFriendList _friendList;		// フレンドリスト
	public UILabel _message;				// メッセージ
	private PanelCommonDialog _cmnDialog = null;
	private FriendListItem _targetItem = null;	// フレンドリストアイテムの緒操作対象
	private bool _isPanelIn = false;
	private UITweener _myTweener = null;
	private GameObject _root3D = null;
	private bool _isOpen = false;

	/// <summary>一括登録申請用フレンドリストのお気に入りリストを取得するメソッド</summary>
	public int[] GetLockFriendList()
	{
		// Returns null rather than an empty array when no list is assigned.
		if (_friendList != null) {
			return _friendList.GetLockFriendList();
		}
		return null;
	}

	/// <summary>一括登録申請用フレンドリストのお気に入りリスト以外を取得するメソッド</summary>
	public int[] GetUnlockFriendList()
	{
		if (_friendList != null) {
			return _friendList.GetUnlockFriendList();
		}
		return null;
	}

    // Use this for initialization
    void Awake()
    {
    	// Starts as in, so BringIn does nothing until Dismiss has run once and cleared the flag.
    	_isPanelIn = true;
    	_myTweener = GetComponent<UITweener>();
    }
    
    public void Initialize(GameObject root3D)
    {
   		_root3D = root3D;
    }
    
    // 表示
	public void BringIn(SeqFriend.SortType sortType)
	{
		if(_isPanelIn) {
			return;
		}
		
		gameObject.SetActive(true);
		_message.cachedGameObject.SetActive(false);
		_friendList.BringIn();
		_friendList.InitList(gameObject, SeqFriend.PageType.Manage, sortType, _root3D);
		_myTweener.Play(true);
		_isPanelIn = true;
	}

	// 非表示
	public void Dismiss()
	{
		if (!_isPanelIn) {
			return;
		}

		// Plays the tween backward; in that direction TweenEventReceiver hides the list and
		// deactivates this object.
		_myTweener.Play(false);
		if (_friendList != null) {
			_friendList.SetListButtonEnabled(false);
		}
		_isPanelIn = false;
	}
	
	public int GetListNum()
	{
		return _friendList.GetListNum();
	}
	
	public void SortList(SeqFriend.SortType sortType)
	{
		_friendList.SortList(sortType);
	}
	
	private void TweenEventReceiver()
	{
		if (_myTweener.direction == AnimationOrTween.Direction.Forward) {
			_isOpen = true;
		}
		else {
			_friendList.Dismiss();
			_isOpen = false;
			gameObject.SetActive(false);
		}
	}

	public bool IsPanelOpen()
	{
		return _isOpen;
	}

	// 交友状況全アイテム削除画面
	public void EmptyList()
	{
		_message.cachedGameObject.SetActive(true);
	}

	// 交友破棄
	public void Reject(FriendListItem item)
	{
		if(!_isPanelIn) {
			return;
		}
		_targetItem = item;
		// A new dialog is created for each request and kept in _cmnDialog, so the callback can
		// reuse it or dismiss it.
		GameObject cmnDialog = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_cmnDialog = cmnDialog.GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog(gameObject, "RejectCallback", PanelCommonDialog.TitleType.CommonBase, "フレンド解除", "このフレンドを解除します。\n本当によろしいですか？", true, true);
		_cmnDialog.SetOKButtonTxt("はい");
		_cmnDialog.SetCancelButtonTxt("いいえ");
	}

	public void RejectCallback(string buttonName)
	{
		// The button name equals the OK label set in Reject, so the two strings must match.
		if (buttonName == "はい")  {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			SequenceManager.ShowProgressIcon(true);
			
			DataManager.accessor.friendCommand((res) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				// On failure the same dialog is reused to show the error with a single OK, and
				// closing it clears the target.
				if (res == DP_RESULT.OK) {
					_friendList.RemoveItem(_targetItem);
					closeItem();
				}
				else {
					_cmnDialog.SetCommonDialog((res2) => {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						closeItem();
					}, PanelCommonDialog.TitleType.CommonBase, "フレンド解除", SeqFriend.GetFriendErrMsg(res, "解除"), true, false);
					_cmnDialog.SetOKButtonTxt("OK");
				}
			}, FRIEND_OPERATION.RELEASE, _targetItem.friendInfo.uid);
		}
		else {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			closeItem();
		}
	}

	/// <summary>
	/// Leaves _cmnDialog set after dismissing it.
	/// </summary>
	private void closeItem()
	{
		_targetItem = null;
		_cmnDialog.Dismiss(true);
	}
}
