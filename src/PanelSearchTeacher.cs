/*
 * Shows the teacher candidate list, lets the player apply to one of them, and reports success to
 * an owner object. Update calls UpdateFriendList once, on the first frame the CardResourceManager
 * reports ready. That call fetches the friend list, then UpdateTeacherList fetches up to 10
 * candidates, and CreateList rebuilds the FriendListItem rows under the grid. Select runs a
 * confirm dialog, the teacherApply call and a result dialog; _isShowWindow allows one confirmation
 * at a time, and _commonDialog is created lazily and nulled after each dismissal. BringIn and
 * Dismiss slide the panel with its TweenPosition, and TweenEventReceiver turns the tween's
 * finishing direction into the open flag and the active state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 師匠パネル.
/// </summary>
public class PanelSearchTeacher : MonoBehaviour
{
	/// <summary>
	/// プレイヤー情報
	/// </summary>
	public static string _playerPrefsFriendSearchInfo = "FriendSearchInfo";


	// Local.

	public CardResourceManager _texManager;
	public UIDraggablePanel _DraggablePanel;
	
	public UIGrid _grid;
	/// <summary>
	/// Rows built by CreateList and also walked by UpdateTime and SetItemButtonEnabled. Their
	/// GameObjects are destroyed and the list emptied before each rebuild.
	/// </summary>
	private List<FriendListItem> _itemList;		
	/// <summary>
	/// Starts true in Awake, so BringIn does nothing until Dismiss has run once.
	/// </summary>
	private bool _isPanelIn;
	private TweenPosition _myTweener;

	public GameObject _nullLabelEmpty;

	private PanelCommonDialog	_commonDialog;	// ダイアログ.
	public GameObject			_nullCommonDialog;
	/// <summary>
	/// Set only by TweenEventReceiver, so it changes when the slide finishes, not when BringIn or
	/// Dismiss is called.
	/// </summary>
	private bool _isOpen;

	/// <summary>
	/// Set after the first UpdateFriendList call even when that call skips the fetch, so Update
	/// never tries again.
	/// </summary>
	private bool _isInitialize;       // 初期化済みフラグ.

	/// <summary>
	/// Blocks a second confirmation from Select while one is open; the confirmation callback clears
	/// it.
	/// </summary>
	private bool _isShowWindow;				// ウインドウ. 同時に複数表示させない

	/// <summary>
	/// Receives the OnClickMap message after a successful application, so SetOwner has to be called
	/// before that point.
	/// </summary>
	private GameObject _owner;

	/// <summary>
	/// Passed unchanged to every FriendListItem in CreateList.
	/// </summary>
	private GameObject _root3D;

	/// <summary>
	/// Sets the owner.
	/// </summary>
	/// <param name="owner">Owner.</param>
	public void SetOwner(GameObject owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// Sets the root 3D.
	/// </summary>
	/// <param name="root3D">Root3D.</param>
	public void SetRoot3D(GameObject root3D)
	{
		_root3D = root3D;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_isPanelIn	= true;   
		_myTweener	= GetComponent<TweenPosition>();
		_itemList	= new List<FriendListItem>();
		_isInitialize = false;
		_isShowWindow = false;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// テクスチャが完了して生成開始
		if(_texManager != null && _texManager.IsReady()){
			// Only the first ready frame triggers the fetch; later frames do nothing.
			if(_isInitialize == false){
				UpdateFriendList();
				_isInitialize = true;
			}
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
	}

	/// <summary>
	/// 師匠一覧更新.
	/// </summary>
	public void UpdateFriendList()
	{
		// Fetches only when teacher data exists, the player has no teacher yet and
		// IsStudentCandidate holds; otherwise the list is left as it is.
		if ((DataManager.teacher != null) && (DataManager.teacher.data != null)){
			if(DataManager.teacher.data.IsExistTeacher() == false){
				if(DataManager.teacher.data.IsStudentCandidate()){
					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.getFriendList(
						delegate(DP_RESULT ret) {
							SequenceManager.ShowProgressIcon(false);
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							// Unity's overloaded == reports a destroyed component as null, so this
							// stops the callback from touching a panel that was torn down while
							// the request was pending.
							if(this == null){
								return;
							}
							// A not-modified reply counts as success, so the candidate fetch still
							// runs.
							if (ret == DP_RESULT.OK || ret == DP_RESULT.ERR_API_NOT_MODIFIED) {
								UpdateTeacherList();
							} else {
								// Any other result ends with an error window whose OK does nothing
								// more; the list stays unchanged and no retry is made.
								string kMsgRetryFriendList = "[D61900]ネットワークエラー[-]\nフレンドリストの取得に失敗しました。\n(Err: "+(int)ret+")";
								SystemWindow.SetErrorWindow(delegate(bool res) {
									DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
									if(this == null){
										return;
									}
									return;
								}, kMsgRetryFriendList, "OK", null );
							}
						}, false);
				}
			}
		}
	}

	/// <summary>
	/// 師匠候補一覧更新.
	/// </summary>
	public void UpdateTeacherList()
	{		
		SequenceManager.ShowProgressIcon(true);
		// Always asks for 10 candidates; only an OK result rebuilds the list.
		DataManager.accessor.teacherCandidateList(
			delegate(DP_RESULT ret) {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null){
					return;
				}
				if (ret == DP_RESULT.OK)
				{
					CreateList();
				}
				else {
					string kMsgRetry = "[D61900]ネットワークエラー[-]\n師匠候補の取得に失敗しました。\n(Err: "+(int)ret+")";
					SystemWindow.SetErrorWindow(delegate(bool res) {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if(this == null){
							return;
						}
						return;
					}, kMsgRetry, "OK", null );
				}
			}
		,10);	//10件取得固定
	}
	
	/// <summary>
	/// リスト生成.
	/// </summary>
	private void CreateList()
	{
		//　いったん、現在表示しているリストを削除する
		for(int i = 0; i < _itemList.Count; i++) {
			// Each row's GameObject is destroyed first, then Clear keeps _itemList from holding
			// destroyed items.
			NGUITools.Destroy(_itemList[i].gameObject);
		}
		_itemList.Clear();	// クリアー.

		// フレンドリスト生成
		if( DataManager.teacher != null 
		 && DataManager.teacher.data != null) {
			// One counter is shared by both loops, so names never repeat: with 2 friend candidates
			// and 3 others the rows are named 000 to 004, friend candidates first.
			int num = 0;

			// フレンド
			FriendInfo[] friendInfoList = DataManager.teacher.data.GetTeacherCandidateInFriend();
			if(friendInfoList != null){
				for(int i = 0; i < friendInfoList.Length;i++){
					// The prefab is loaded per row. Each row receives this panel's GameObject, the
					// SearchTeacher page type, the shared texture manager and _root3D.
					GameObject obj = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject);
					FriendListItem item = obj.GetComponent<FriendListItem>();
					obj.name = string.Format("{0:D3}_FriendListItem",num++);
					item.Initialize(friendInfoList[i], gameObject, SeqFriend.PageType.SearchTeacher, _texManager, _root3D);
					item.SetNullCharaInfo(_nullCommonDialog);	// キャラ装備ウインドウ表示用.
					
					_itemList.Add(item);
				}
			}
			// その他
			FriendInfo[] otherInfoList = DataManager.teacher.data.teacherCandidateList;
			// These come from the 10-item candidate fetch and follow the friend candidates in the
			// grid.
			if(otherInfoList != null){
				for(int i = 0; i < otherInfoList.Length; i++) {
					GameObject obj = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject);
					FriendListItem item = obj.GetComponent<FriendListItem>();
					obj.name = string.Format("{0:D3}_FriendListItem",num++);
					item.Initialize(otherInfoList[i], gameObject, SeqFriend.PageType.SearchTeacher, _texManager, _root3D);
					item.SetNullCharaInfo(_nullCommonDialog);	// キャラ装備ウインドウ表示用.
					
					_itemList.Add(item);
				}
			}
		}

		// ゼロ件警告表示.
		_nullLabelEmpty.SetActive(_itemList.Count == 0);
		
		// Rows were added since the grid last laid out, so Reposition places them.
		_grid.Reposition();	// グリッドを更新
	}

	/// <summary>
	/// アイテムを選択.
	/// </summary>
	/// <param name="item">Item.</param>
	public void Select(FriendListItem item)
	{
		// A second tap while the confirmation is up is ignored.
		if (_isShowWindow != false) {
			return;
		}
		
		_isShowWindow = true;

		FriendInfo info = item.friendInfo;
		if (info != null) {
			// ダイアログ確認.
			CreateCommonDialog();
			
			var message = "";
			
			message += info.name + "さんを師匠にします\n";
			message += "よろしいですか？";
			
			_commonDialog.SetCommonDialog(delegate(bool ret) {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null){
					return;
				}
				
				// The confirmation is closed and released first, so the success path's
				// CreateCommonDialog builds a new dialog instead of reusing this one.
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_isShowWindow = false;
				if (ret == true) {
					SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
					
					SequenceManager.ShowProgressIcon(true);
					// The application is keyed by the candidate's uid, with the progress icon
					// covering the wait.
					DataManager.accessor.teacherApply(
						delegate(DP_RESULT ret2) {
							SequenceManager.ShowProgressIcon(false);
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if(this == null){
								return;
							}
							if (ret2 == DP_RESULT.OK) {
								// 成功時の処理
								CreateCommonDialog();
								string msg = info.name + "さんがあなたの師匠になりました。\n" + '\n';
								msg += "師匠情報はフレンド画面で確認できます。";
								if(_commonDialog) {
									_commonDialog.SetCommonDialog( delegate(bool sel) {
										DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
										if(this == null){
											return;
										}
										SoundManager.GetSePlayer().PlaySE("SE_FIX");
										_commonDialog.Dismiss(true);
										_commonDialog = null;
										
										// Hands control back to the owner only after the success
										// dialog is acknowledged.
										_owner.SendMessage("OnClickMap");
									}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
									_commonDialog.SetOKButtonTxt( "OK" );
								}
							}else{
								// 失敗時の処理
								string msg;
								// Both capacity results share one message and a temporary refusal
								// gets its own. Any other code falls back to a network error that
								// shows the numeric code.
								if(ret2 == DP_RESULT.ERR_TEACHER_APPLY_MAX
								|| ret2 == DP_RESULT.ERR_TEACHER_APPLY_REJECT ) {
									msg = info.name + "さんに申請しましたが、\n弟子の定員がオーバーしていました。";
								}
								else if(ret2 == DP_RESULT.ERR_TEACHER_CONTINUOUSLY_APPLY) {
									msg = "現在、" + info.name + "さんに申請することはできません。";
								}
								else{
									string errorMsg = "[D61900]ネットワークエラー[-]" + '\n';
									errorMsg += "師匠申請に失敗しました。\n(Err: "+(int)ret2+")";
									msg = errorMsg;
								}
								// システムエラーウインドウ
								SystemWindow.SetErrorWindow(delegate(bool res)
															{
																DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
																if(this == null){
																	return;
																}
																// Only these three teacher-side refusals remove the
																// candidate from local data and refetch the list
																// after OK; network errors leave the list as it is.
																if(   ret2 == DP_RESULT.ERR_TEACHER_APPLY_MAX
																   || ret2 == DP_RESULT.ERR_TEACHER_APPLY_REJECT
																   || ret2 == DP_RESULT.ERR_TEACHER_CONTINUOUSLY_APPLY ) {
																	if( (DataManager.teacher != null) && (DataManager.teacher.data != null) ) {
																		DataManager.teacher.data.ExcludeTeacherCandidate(info.uid);
																		UpdateTeacherList();
																	}
																}
															}, msg, "OK", null );
															
							}
							return;
						}, info.uid);
				}else{
					SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
				}
				return;
			}, PanelCommonDialog.TitleType.CommonBase, "確認", message, true, true);
			
			_commonDialog.SetOKButtonTxt( "はい" );
			_commonDialog.SetCancelButtonTxt( "いいえ" );
		}
	}
	
	/// <summary>
	/// ダイアログ生成.
	/// </summary>
	private void CreateCommonDialog()
	{
		// Reuses an existing dialog. Callers null _commonDialog after Dismiss, so the next call
		// instantiates a new Panel_Common under _nullCommonDialog.
		if (_commonDialog == null) 
		{
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			obj.name = "Panel_Common";
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// 説明メッセージ.
	/// </summary>
	private void ShowTips()
	{	
		CreateCommonDialog();
		
		var message = "";
		message += "師匠ができると" + '\n';
		// The green colour tag opens here and the [-] on the next line closes it, so both benefit
		// lines are coloured.
		message += NGUIFontColorTag.green + "・師匠がアイテムを送ってくれる！" + '\n';
		message += "・助っ人選択でいつでも師匠のリーダーキャラが使用できる！[-]" + '\n';
		message += "など、嬉しいことがたくさん！";
		
		// The flag that stops future tips is written only when this dialog's OK callback runs.
		if(_commonDialog) {
			_commonDialog.SetCommonDialog( delegate(bool sel) {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null){
					return;
				}
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				
				// 表示したらFlagをたてて今後は表示しない
				PlayerPrefs.SetInt( _playerPrefsFriendSearchInfo, 1 );

			}, PanelCommonDialog.TitleType.CommonBase, "他のプレイヤーを師匠にしよう！", message, true, false);
			_commonDialog.SetOKButtonTxt( "OK" );
		}
	}
	
	/// <summary>
	/// 時間表示をアップデートする.
	/// </summary>
	private void UpdateTime(){
		// Refreshes each row's time display; BringIn calls this on every entry.
		for(int i = 0; i < _itemList.Count; i++) {
			_itemList[i].UpdateTime();
		}
	}
	
	/// <summary>
	/// 師匠(候補)パネルを登場させる.
	/// </summary>
	public void BringIn()
	{
		// Only acts while the panel is out; repeated calls while it is in are ignored.
		if (!_isPanelIn) {
			gameObject.SetActive(true);
			_myTweener.Play(true);
			_isPanelIn = true;
			
			// 時間表示Update!!
			UpdateTime();
			
			// プレイヤー情報描画チュートリアル
			int flag = PlayerPrefs.GetInt( _playerPrefsFriendSearchInfo );
			// GetInt returns 0 for a key that was never written, so the tips show on each BringIn
			// until their OK has been pressed once.
			if( flag == 0 ) {
				ShowTips();
			}
			
			// Re-enables the row buttons that Dismiss turned off.
			SetItemButtonEnabled(true);

			_DraggablePanel.ResetPosition();
			_grid.Reposition();
		}
	}

	/// <summary>
	/// 師匠(候補)パネルを退場させる.
	/// </summary>
	public void Dismiss()
	{
		if (_isPanelIn) {
			
			// Row buttons are disabled before the slide starts, so nothing in the leaving panel
			// can be tapped.
			SetItemButtonEnabled(false);
			
			_myTweener.Play(false);
			_isPanelIn = false;
		}
	}

	/// <summary>
	/// タイマーが終了.
	/// </summary>
	private void TweenEventReceiver()
	{
		// A reverse finish hides the GameObject, which BringIn reactivates; a forward finish marks
		// the panel open.
		if (_myTweener.direction != AnimationOrTween.Direction.Forward)
		{
			_isOpen = false;
			gameObject.SetActive(false);		
		}else{
			_isOpen = true;	
		}
	}
	
	/// <summary>
	/// パネルが開いているか.
	/// </summary>
	/// <returns><c>true</c>, if panel open was ised, <c>false</c> otherwise.</returns>
	public bool IsPanelOpen()
	{
		return _isOpen;
	}

	/// <summary>
	/// Touches only rows with at least one entry in _buttons. For those, each listed button and the
	/// optional character, teacher and movie buttons follow flag.
	/// </summary>
	public void SetItemButtonEnabled(bool flag)
	{
		if( _itemList != null && _itemList.Count > 0 ) {
			for(int i=0; i<_itemList.Count; i++) {
				if(_itemList[i]._buttons != null && _itemList[i]._buttons.Length > 0) {
					for (int j=0; j<_itemList[i]._buttons.Length; j++) {
						_itemList[i]._buttons[j].GetComponent<UIButton>().isEnabled = flag;
					}					
					if(_itemList[i]._btnCharaIcon != null) {
						_itemList[i]._btnCharaIcon.isEnabled = flag;
					}
					if(_itemList[i]._buttonTeacher != null) {
						_itemList[i]._buttonTeacher.GetComponent<UIButton>().isEnabled = flag;
					}
					if(_itemList[i]._movieButton != null) {
						_itemList[i]._movieButton.GetComponent<UIButton>().isEnabled = flag;
					}
					if(_itemList[i]._btnFavorite != null) {
						_itemList[i]._btnFavorite.isEnabled = false;
					}
				}
			}
		}
	}
}
