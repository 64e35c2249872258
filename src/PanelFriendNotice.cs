/*
 * Shows received friend requests (the Notice page) in a PanelFriendList. The user can accept or
 * reject one request, or reject all of them, each after a confirmation dialog. _state tracks the
 * flow: Update while idle, ShowDialog while a dialog is open, Connecting during a server call and
 * Max while hidden; Dismiss only proceeds in Update. A successful single action removes the item,
 * drops the uid from DataManager.user's request list and slides the reject-all button at the
 * list's own speed. The list reports back through EmptyList and SetRejectAllButton.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelFriendNotice : MonoBehaviour {

	public PanelFriendList _friendList;  // フレンドリスト
	public UILabel _message;		// メッセージ
	public UIButton _btnRejectAll;	// 申請全却下ボタン
	
	private bool _isPanelIn = false;
	private bool _isOpen = false;
	private PanelCommonDialog _cmnDialog = null;
	private FriendListItem _targetItem = null;	// フレンドリストアイテムの緒操作対象
	private UITweener _myTweener = null;
	/// <summary>
	/// Max also serves as the hidden state set by Awake and Dismiss.
	/// </summary>
	private enum SeqState {
		Update,
		Connecting,
		ShowDialog,
		Max
	}
	private SeqState _state;
	/// <summary>
	/// Set to the number of requests sent by reject-all and decreased by one when its response
	/// arrives.
	/// </summary>
	private int _clearOfferNum = 0;
	private bool _adjustBtnFlg = false;
	private float _adjustLen = 0;
	private GameObject _root3D = null;
	
    // Use this for initialization
    void Awake()
    {
    	_isPanelIn = false;
    	_myTweener = GetComponent<UITweener>();
    	// The reject-all button stays hidden until the list reports at least two requests.
    	_btnRejectAll.cachedGameObject.SetActive(false);
    	_adjustBtnFlg = false;
    	_adjustLen = 0;
    	_state = SeqState.Max;
    }

	// Update is called once per frame
	void Update()
	{
		if (_adjustBtnFlg) {
			// Same rate as the list's slide, one grid row per 0.2 seconds; a negative _adjustLen
			// is applied whole in one frame because Min picks it.
			float delta = Mathf.Min(Time.deltaTime * _friendList.GetGridHeight() / 0.2f, _adjustLen);
			_adjustLen -= delta;
			Vector3 tempVec = _btnRejectAll.cachedTransform.localPosition;
			tempVec.y += delta;
			_btnRejectAll.cachedTransform.localPosition = tempVec;
			if (_adjustLen <= 0.0f) {
				_adjustBtnFlg = false;
			}
		}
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
		_friendList.InitList(gameObject, SeqFriend.PageType.Notice, sortType, _root3D);
		_myTweener.Play(true);
		_isPanelIn = true;
		_state = SeqState.Update;
	}

	// 非表示
	public void Dismiss()
	{
		// Won't hide while a dialog is open or a request is pending, so those finish while the
		// panel is still shown.
		if (!_isPanelIn || _state != SeqState.Update) {
			return;
		}
		_btnRejectAll.cachedGameObject.SetActive(false);
		_myTweener.Play(false);
		_friendList.SetListButtonEnabled(false);
		_isPanelIn = false;
		_state = SeqState.Max;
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
		_btnRejectAll.cachedGameObject.SetActive(false);
	}
	
	/// <summary>
	/// Called by the list once it is built; isEnabled is reset as well, because reject-all disables
	/// the button while its dialog is open.
	/// </summary>
	public void SetRejectAllButton()
	{
		// １つだけだと全１被リンクと同じなので、２つ以上ある時のみ全お断りを許可
		if (_friendList.GetListNum() > 1) {
			_btnRejectAll.cachedGameObject.SetActive(true);
			_btnRejectAll.isEnabled = true;
		}
		else {
			_btnRejectAll.cachedGameObject.SetActive(false);
		}
	}

	public void AdjustRejectAllButtonPosition()
	{
		// 全アイテムお断りボタンの位置調整
		int listNum = _friendList.GetListNum();
		// Fewer than two requests hides the button, matching the rule in SetRejectAllButton.
		if (listNum < 2) {
			_btnRejectAll.cachedGameObject.SetActive(false);
			return;
		}
		_adjustBtnFlg = true;
		float now = _btnRejectAll.cachedTransform.localPosition.y;
		// The target is one row per remaining item below zero: with 3 items and height 100 the
		// goal is -300, and from -400 the button slides up by 100.
		float goal = -1.0f * _friendList.GetListNum() * _friendList.GetGridHeight();
		_adjustLen = goal - now;
	}
	
	// 交友申請受理
	public void Accept(FriendListItem item)
	{
		_state = SeqState.ShowDialog;
		GameObject cmnDialog = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_cmnDialog = cmnDialog.GetComponent<PanelCommonDialog>();
		// At the friend limit only an OK notice is shown and no target is stored; closing the
		// notice returns to Update.
		if (DataManager.user.player.friendCnt == DataManager.user.player.friendMax) {
			_cmnDialog.SetCommonDialog((res) => {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				closeItem();
				_state = SeqState.Update;
			}, PanelCommonDialog.TitleType.CommonBase, "フレンド登録", "これ以上フレンド登録することができません。", true, false);
			_cmnDialog.SetOKButtonTxt("OK");
		}
		else {
			_targetItem = item;
			// AcceptCallback is called by name with the label of the pressed button, which must
			// equal the OK text set below.
			_cmnDialog.SetCommonDialog(gameObject, "AcceptCallback", PanelCommonDialog.TitleType.CommonBase, "フレンド登録", "このプレーヤーの申請を承認します。\n本当によろしいですか？", true, true);
			_cmnDialog.SetOKButtonTxt("はい");
			_cmnDialog.SetCancelButtonTxt("いいえ");
		}
	}

	// 交友申請拒否
	public void Reject(FriendListItem item)
	{
		if(!_isPanelIn) {
			return;
		}
		_targetItem = item;
		_state = SeqState.ShowDialog;
		GameObject cmnDialog = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_cmnDialog = cmnDialog.GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog(gameObject, "RejectCallback", PanelCommonDialog.TitleType.CommonBase, "フレンド登録", "このプレーヤーの申請を拒否します。\n本当によろしいですか？", true, true);
		_cmnDialog.SetOKButtonTxt("はい");
		_cmnDialog.SetCancelButtonTxt("いいえ");
	}

	public void AcceptCallback(string buttonName)
	{
		if (buttonName == "はい")  {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_state = SeqState.Connecting;
			SequenceManager.ShowProgressIcon(true);

			DataManager.accessor.friendCommand((res) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				if (res == DP_RESULT.OK) {
					// Removing first lets AdjustRejectAllButtonPosition count the shortened list.
					_friendList.RemoveItem(_targetItem);
					AdjustRejectAllButtonPosition();
					// 申請リストの管理
					DataManager.user.RemoveOfferedList(_targetItem.friendInfo.uid);
					closeItem();
					_state = SeqState.Update;
				}
				else {
					// On failure the open dialog is reused for the error message, and closing it
					// returns to Update.
					_state = SeqState.ShowDialog;
					_cmnDialog.SetCommonDialog((res2) => {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						closeItem();
						_state = SeqState.Update;
					}, PanelCommonDialog.TitleType.CommonBase, "フレンド登録", SeqFriend.GetFriendErrMsg(res, "承認"), true, false);
					_cmnDialog.SetOKButtonTxt("OK");
				}
			}, FRIEND_OPERATION.ACCEPT, _targetItem.friendInfo.uid);
		}
		else {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			closeItem();
			_state = SeqState.Update;
		}
	}

	public void RejectCallback(string buttonName)
	{
		if (buttonName == "はい") {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_state = SeqState.Connecting;
			// friendRemoveOffer takes an array of uids; here it holds only the target.
			int [] uids = { _targetItem.friendInfo.uid };
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.friendRemoveOffer((res) => {
					SequenceManager.ShowProgressIcon(false);
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					
					if (res == DP_RESULT.OK) {
						_friendList.RemoveItem(_targetItem);
						AdjustRejectAllButtonPosition();
						// 申請リストの管理
						DataManager.user.RemoveOfferedList(_targetItem.friendInfo.uid);
						closeItem();
						_state = SeqState.Update;
					}
					else {
						_state = SeqState.ShowDialog;
						// Errors go to the shared error window rather than the dialog; its OK
						// closes the dialog and returns to Update.
						SequenceManager.SetErrorWindow((ok) => {
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null) {
								return;
							}
							
							closeItem();
							_state = SeqState.Update;
						}, SeqFriend.GetFriendErrMsg(res, "承認拒否"), "OK", null);
					}
			}, uids);
		}
		else {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			closeItem();
			_state = SeqState.Update;
		}
	}

	/// <summary>
	/// Sets _cmnDialog to null after dismissing it, so each action creates a fresh dialog.
	/// </summary>
	private void closeItem()
	{
		_targetItem = null;
		_cmnDialog.Dismiss(true);
		_cmnDialog = null;
	}
	
	// 申請全て拒否
	private void OnClickRejectAll()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_state = SeqState.ShowDialog;
		// Stays disabled while the confirmation is open; cancelling or a failed request enables it
		// again.
		_btnRejectAll.isEnabled = false;
		GameObject cmnDialog = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_cmnDialog = cmnDialog.GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog(gameObject, "RejectAllCallback", PanelCommonDialog.TitleType.CommonBase, "フレンド登録", "全ての申請を拒否します。\n本当によろしいですか？", true, true);
		_cmnDialog.SetOKButtonTxt("はい");
		_cmnDialog.SetCancelButtonTxt("いいえ");
	}

	private void RejectAllCallback(string buttonName)
	{
		if (buttonName == "はい") {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_state = SeqState.Connecting;
			SequenceManager.ShowProgressIcon(true);
			List<FriendListItem> items = _friendList.GetFriendList();
			_clearOfferNum = items.Count;
			List<int> uids = new List<int>();
			// Every listed uid is sent in a single request.
			for(int i = 0; i < items.Count; ++i) {
				uids.Add(items[i].friendInfo.uid);
			}
			DataManager.accessor.friendRemoveOffer((res) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				_clearOfferNum--;

				if (res == DP_RESULT.OK) {
					// On success the list, the cached request list and the button are cleared and
					// the empty message is shown; the button is hidden because the count is now 0.
					_friendList.ClearList();
					DataManager.user.ClearOfferedList();
					AdjustRejectAllButtonPosition();
					EmptyList();
					_state = SeqState.Update;
				}
				else {
					_state = SeqState.ShowDialog;
					SequenceManager.SetErrorWindow((ok) => {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						_state = SeqState.Update;
						_btnRejectAll.isEnabled = true;
					}, SeqFriend.GetFriendErrMsg(res, "承認拒否"), "OK", null);
				}

				// Runs after either branch, so on failure the confirmation dialog closes while the
				// error window stays up; that window's OK restores Update and the button.
				closeItem();

			}, uids.ToArray());

		}
		else {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			_state = SeqState.Update;
			_btnRejectAll.isEnabled = true;
			closeItem();
		}
	}
}
