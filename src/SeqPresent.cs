/*
 * Runs the present box screen. It fetches the player's presents through DataManager.accessor,
 * shows them as reusable PresentInfoItem rows filtered by a choice saved in PlayerPrefs, and lets
 * the player receive all, all non-card, one, or only the checked presents. Every handler requires
 * _state to be Selecting, so changing _state is how requests, dialogs and animations lock out
 * input. After a successful receive, the code either shows a result dialog or switches to the
 * "Reward" sequence. Static counters recorded before that switch let a later Initialize, with
 * "Reward" as the last sequence, show the summary message. The start-up order is Start, then
 * Initialize, then the server callback, then CreatePresentList, and finally Selecting.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

//--------------------------------------
// プレゼントBOXシーケンス
//--------------------------------------
public class SeqPresent : MonoBehaviour
{
	/// <summary>
	/// Screen states. Only Selecting accepts clicks. Adjust drives the row slide in Update.
	/// WaitExit and Max take no branch in Update, so they leave the screen idle until a dialog or
	/// sequence change acts.
	/// </summary>
	public enum PresentMenuState
	{
		ReceiveMsg = 0,
		UpdateList = 1,
		Selecting,
		Receive,
		Adjust,
		WaitExit,

		Max
	}
	/// <summary>
	/// Starts at UpdateList so that nothing reacts before Initialize's server callback switches to
	/// Selecting.
	/// </summary>
	private PresentMenuState _state = PresentMenuState.UpdateList;
	private List<PresentInfoItem> _presentItems = null;

	public Transform _rootTrans		= null;
	public UIDraggablePanel _panelPresentList = null;
	public UIGrid			_listGrid	= null;
	public UILabel			_numPresent	= null;
	public UILabel			_numCard	= null;
	public UILabel			_numStone	= null;
	public UILabel			_numGold	= null;
	public UILabel			_numArcana	= null;
	public UILabel			_numSelected	= null;
	public UIButton			_btnGetAll	= null;
	public UIButton			_btnGetExceptCard = null;
	public UIButton 		_btnGetSelected = null;
	/// <summary>
	/// Tweener on the "receive selected" button holder. OnClickCheckBox and ClearCheckBox show or
	/// hide its game object and play or reset it.
	/// </summary>
	public UITweener		_nullBtnGetSelected = null;
	public UITweener		_tweener	= null;
	public GameObject		_nullCommonDialog = null;
	public UILabel			_labelNoPresent = null;

	/// <summary>
	/// Remaining distance, in list units, that the rows below a removed row still have to slide up
	/// during Adjust.
	/// </summary>
	private float			_adjustLen	= 0.0f;
	/// <summary>
	/// Index of the first row moved by the Adjust slide. After a removal this is the row that was
	/// just below the removed one.
	/// </summary>
	private int				_adjustIdx	= 0;
	/// <summary>
	/// Limit handed to SetListLimitPos for every row except the first and last. Start sets it from
	/// the root scale.
	/// </summary>
	private float 			_listBorderY = 0.0f;

	/// <summary>
	/// Number of ticked checkboxes, kept by OnClickCheckBox. While it is above zero, single-item
	/// receive is refused.
	/// </summary>
	private int				_checkedItemNum = 0;


	/// <summary>
	/// Resets every receive counter to -1 and empties the requested-id list. Initialize only shows
	/// a summary when the counters are above zero, so -1 means "no pending summary".
	/// </summary>
	public static void ClearPresentCounts()
	{
		_lastPresentItemCount 	= -1;
		_lastPresentCardCount 	= -1;
		_lastPresentCount 		= -1;
		_lastPresentRecv 		= -1;

		if(_lastReceivedList != null) {
			_lastReceivedList.Clear();
		}

		return;
	}

	/// <summary>
	/// These fields are static, so they outlive this component. Values written just before
	/// switching to "Reward" are still there when Initialize runs again afterwards.
	/// _lastPresentItemCount and _lastPresentCardCount hold sums of each present's val.
	/// _lastPresentCount holds the row count before the receive, and _lastPresentRecv holds how
	/// many ids were requested.
	/// </summary>
	private static int _lastPresentItemCount 	= -1;
	private static int _lastPresentCardCount 	= -1;
	private static int _lastPresentCount 		= -1;
	private static int _lastPresentRecv 		= -1;
	/// <summary>
	/// Ids of the presents sent in the last receive request. GetReceivedPresentCount compares them
	/// with the refreshed list.
	/// </summary>
	private static List<long> _lastReceivedList = new List<long>();

	private CardResourceManager _texManager 	= null;
	private Texture2D			_dummyIcon		= null;

	//---------------------------------------------//---------------------------------------------
	// シーケンススタート
	//---------------------------------------------
	void Start()
	{
		SoundManager.GetBgmPlayer().Play("BGM_MENU");

		_texManager = gameObject.GetComponent<CardResourceManager>();
		_dummyIcon  = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;

		// Keeps the list tween idle until Initialize's callback plays it after the list has
		// loaded.
		_tweener.enabled = false;
		// For example, a root scale y of 1 gives a border of 500, and a scale of 0.5 gives 250.
		_listBorderY = 500.0f * _rootTrans.localScale.y;
		// This runs before _presentItems is created; ClearCheckBox skips the row loop when the
		// list is null.
		ClearCheckBox();

		_commonDialog		= null;
		_presentItems		= new List<PresentInfoItem>();

		Initialize();
		UpdateInfo();
	}
	
	//毎フレーム更新
	void Update()
	{
		// While selecting, an empty or missing present list triggers the one-time "no presents"
		// exit. Otherwise the code watches the Android back key.
		if (_state == PresentMenuState.Selecting)
		{
			//プレゼントがない場合
			if(DataManager.user.player.presentList == null || DataManager.user.player.presentList.Length == 0) {
				//コモンダイアログが出ていないなら
				if (_commonDialog == null) {
					// Moving to WaitExit before creating the dialog stops the following frames
					// from opening it again.
					_state = PresentMenuState.WaitExit;

					CreateCommonDialog();
					if (_commonDialog != null) {
						// The OK callback closes the dialog, clears _commonDialog and leaves for
						// the map. The this == null check guards against the component having been
						// destroyed before the callback fires.
						_commonDialog.SetCommonDialog( (bool ret) => {
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if(this == null) {
								return;
							}
							SoundManager.GetSePlayer().PlaySE("SE_FIX");
							_commonDialog.Dismiss(true);
							_commonDialog = null;
							ReturnToMap();
						}, PanelCommonDialog.TitleType.None, 
							"プレゼントはありません。\n元の画面に戻ります", 
							"プレゼントはありません。\n元の画面に戻ります", 
							true, false);
						_commonDialog.SetOKButtonTxt("OK");
					}
				}
			}
			else if(_panelPresentFilter == null) {
				// The back key is ignored while input is blocked or a loading transition is
				// running (a transition state other than Max).
				if(SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag()) {
					if(SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max) {
						// CreateCommonDialog names its dialogs "Panel_Common", so finding one
						// means a dialog is open and the back key is ignored.
						GameObject obj = GameObject.Find("Panel_Common");
						if(obj == null) {
							SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
							ReturnToMap();
						}
					}
				}
			}
		}
		else if (_state == PresentMenuState.Adjust)
		{
			// The slide speed is one cell height per 0.2 s, and each step is clamped to the
			// distance left. For example, with cellHeight 100 and deltaTime 0.016 the rows move 8
			// units a frame, so about 13 frames cover the full 100.
			float moveLen = Mathf.Min(Time.deltaTime * _listGrid.cellHeight / 0.2f, _adjustLen);
			_adjustLen -= moveLen;

			int max = _presentItems.Count;
			// Only rows from _adjustIdx onward move, which closes the gap left by the removed row.
			for(int i = _adjustIdx; i < max; i++) {
				Vector3 pos     = _presentItems[i].cachedTransform.localPosition;
				pos.y 		    += moveLen;
				_presentItems[i].cachedTransform.localPosition = pos;
			}

			// Input is allowed again once the whole cell height has been covered.
			if(_adjustLen <= 0.0f) {
				_state = PresentMenuState.Selecting;
			}
		}
	}

	/// <summary>
	/// Refreshes the header labels from the player data. Receive handlers call it after each
	/// successful request.
	/// </summary>
	private void UpdateInfo()
	{
		// "{0,3}" pads each number to three characters; for example, 45 and 100 become " 45/100
		// 枚".
		_numCard.text   = string.Format( "{0,3}/{1,3} 枚", DataManager.user.player.card.Length, DataManager.user.player.cardMax);
		// The "#,0" format adds thousands separators, so 12345 becomes "12,345".
		_numStone.text  = "" + DataManager.user.player.soulStone.ToString("#,0") + " 個";
		_numArcana.text = string.Format( "{0,8} 枚", DataManager.user.player.gachaPt.ToString("#,0"));
		_numGold.text   = DataManager.user.player.money.ToString("#,0") + " Ｇ";
	}

	//---------------------------------------------//---------------------------------------------
	// 初期化
	//---------------------------------------------
	public void Initialize()
	{
		// Restores the filter saved by SaveFilterList. An empty list means no filtering.
		_curFilter = LoadFilterList();

		_labelNoPresent.cachedGameObject.SetActive(false);
		// UpdateList blocks every click handler until the callback below sets Selecting.
		_state = PresentMenuState.UpdateList;
		SequenceManager.ShowProgressIcon(true);
		// Old rows are destroyed because CreatePresentList will rebuild them from the fetched
		// list.
		DestroyItems();

		DataManager.accessor.getPresentList((DP_RESULT result) => {
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}

			// A NOT_MODIFIED result is treated like OK, so the list already held by DataManager is
			// shown.
			if(result == DP_RESULT.OK || result == DP_RESULT.ERR_API_NOT_MODIFIED) {
				_tweener.Play(true);

				if (DataManager.user.player.presentList != null && DataManager.user.player.presentList.Length > 0) {
					CreatePresentList(_curFilter);
				}
				else {
					_numPresent.text = "0 / 200件";
				}
				// Selecting is set even for an empty list. Update then shows the "no presents"
				// dialog on the next frame.
				_state = PresentMenuState.Selecting;

				// The summary only appears when a previous receive left positive counters and the
				// present count has changed. For example, if 5 were requested with 20 shown
				// before, and the list now holds 15 after coming back from "Reward", the message
				// is shown. If the last sequence was anything else, the counters are just cleared.
				int count = (DataManager.user.player.presentList != null) ? DataManager.user.player.presentList.Length : 0;
				if(_lastPresentRecv > 0 && _lastPresentCount > 0) {
					if(_lastPresentCount != count) {
						if (SequenceManager.GetLastSequenceName() == "Reward") {
							ShowPresentRecvNumMessage(false);
						}
						else
						{
							ClearPresentCounts();
						}
					}
				}
			}
			else {
				// If fetching the list fails, the only way onward is a dialog that returns to the
				// map.
				CreateCommonDialog();
				_commonDialog.SetCommonDialog( (bool res2) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null) {
						return;
					}
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					_commonDialog.Dismiss(true);
					_commonDialog = null;
					ReturnToMap();
				}, PanelCommonDialog.TitleType.None, string.Empty,
				"プレゼントリストが取得できませんでした。\n元の画面に戻ります。", 
				true, false);
				_commonDialog.SetOKButtonTxt("OK");
			}
		});
	}

	/// <summary>
	/// Builds and shows the receive summary from the static counters. The state is set to
	/// ReceiveMsg while it runs and restored from prevState when the dialog is closed.
	/// </summary>
	private void ShowPresentRecvNumMessage(bool exceptCards)
	{
		PresentMenuState prevState = _state;
		_state = PresentMenuState.ReceiveMsg;

		// メッセージ作成
		string msg = (exceptCards) ? "アルカナ以外のプレゼントを\n" : "プレゼントを";
		msg += "受け取りました！";
		// num is the number of requested presents that have left the list, which is treated as the
		// number actually received.
		int num = GetReceivedPresentCount();

		// diff is the number of presents, or for exceptCards the item-value total, recorded before
		// the receive minus num.
		int diff = _lastPresentCount - num;
		if (exceptCards) {
			diff = _lastPresentItemCount - num;
		}
		// When presents remain and exactly the per-request limit was received, the message adds a
		// note about that limit. For example, with present_recv 5, 20 before and 5 received, diff
		// is 15 and the note is added.
		if(diff > 0 && num == DataManager.config.present_recv)
		{
			msg += "\n\nプレゼントは一度に\n" + DataManager.config.present_recv + "件受け取ることができます。";
		}
		else if(num < _lastPresentRecv) {
			if(!exceptCards) {
				bool cardover = (DataManager.user.player.card.Length + _lastPresentCardCount >=  DataManager.user.player.cardMax);
				msg = (cardover) ? "所持数が上限に達しているため、\n" : "不明なエラーが発生したため、\n";
				if(num == 0) {
					msg += "プレゼントを受け取れませんでした。";
				}
				else {
					msg += "一部のプレゼントのみ受け取りました。";
				}
			} else {
				msg = "不明なエラーが発生したため、\n";
				if(num == 0) {
					msg += "プレゼントを受け取れませんでした。";
				}
				else {
					msg += "一部のプレゼントのみ受け取りました。";
				}
			}
		}

		//コモンダイアログ
		CreateCommonDialog();
		_commonDialog.SetCommonDialog( (bool ret) => {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// Closing the dialog clears the counters so the same summary cannot show again. It
			// then rebuilds the rows from the current list and unticks every checkbox.
			ClearPresentCounts();

			CreatePresentList(_curFilter);
			ClearCheckBox();

			_state = prevState;
		}, PanelCommonDialog.TitleType.None, string.Empty,
		msg, true, false);
		_commonDialog.SetOKButtonTxt("OK");
	}

	/// <summary>
	/// Counts from the requested number down, subtracting one for each requested id still in the
	/// player's list. For example, if ids 10, 11 and 12 were requested and 12 is still listed, the
	/// result is 2.
	/// </summary>
	private int GetReceivedPresentCount()
	{
		int count = _lastPresentRecv;

		PresentInfo[] presentInfos = DataManager.user.player.presentList;

		for(int i = 0; i < _lastReceivedList.Count; i++) {
			for(int j = 0; j < presentInfos.Length; j++) {
				if(_lastReceivedList[i] == presentInfos[j].idx) {
					count--;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Shows a failure dialog for a receive request. The default text includes the numeric result
	/// code.
	/// </summary>
	private void ShowPresentRecvError(DP_RESULT result)
	{
		PresentMenuState prevState = _state;
		_state = PresentMenuState.ReceiveMsg;

		// メッセージ作成
		string msg = "エラーが発生したため、\nプレゼントが受け取れませんでした。" + "\n(Err:" + (int)result + ")";
		// The "limit reached" text is chosen either for ERR_PRESENT_NON_EXIST or whenever the card
		// count is already at or above cardMax, whatever the result code was.
		if(result == DP_RESULT.ERR_PRESENT_NON_EXIST || 
			DataManager.user.player.card.Length >=  DataManager.user.player.cardMax)
		{
			msg = "所持可能な個数が限界に達しているため、\nプレゼントを受け取れませんでした。";
		}
		else if(result == DP_RESULT.ERR_PRESENT_INVALID_DATA) {
			msg = "受け取れるプレゼントがありませんでした。";
		}

		//コモンダイアログ
		CreateCommonDialog();
		_commonDialog.SetCommonDialog((bool ret) => {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			ClearPresentCounts();

			CreatePresentList(_curFilter);
			ClearCheckBox();

			_state = prevState;
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		_commonDialog.SetOKButtonTxt("OK");
	}

	//--------------------------------------------//--------------------------------------------
	// プレゼントリスト作成
	//--------------------------------------------
	private void CreatePresentList(List<int> filter)
	{
		// リストをindex逆転でソート
		List<PresentInfo> presentList = new List<PresentInfo>(DataManager.user.player.presentList);
		// Sorts by idx in descending order, so ids 3, 7 and 5 become 7, 5 and 3.
		presentList.Sort((PresentInfo a, PresentInfo b) => { return ((b.idx - a.idx) < 0) ? -1 : 1; });

		GameObject itemObj = null;
		GameObject parent = _listGrid.gameObject;
		GameObject src = null;

		// Resets the ticked count and its label, because the rows are about to be filled with new
		// presents.
		_checkedItemNum = 0;
		UpdateSelectedNum();

		// Removes the entries that fail the filter in place. Decrementing filteri makes sure the
		// element that slides into the removed slot is still checked.
		for (int filteri = 0; filteri < presentList.Count; filteri++) {
			if(!CheckFilter(presentList[filteri], filter)) {
				presentList.RemoveAt(filteri);
				filteri--;
			}
		}

		// Any active filter disables "receive all except cards". The _enable flags store this so
		// that OnClickCheckBox and ClearCheckBox can restore the button later.
		if (filter != null && filter.Count > 0) {
			_enableBtnGetExceptCard = false;
			_btnGetExceptCard.isEnabled = false;
		} else {
			_enableBtnGetExceptCard = true;
			_btnGetExceptCard.isEnabled = true;
		}

		// "Receive all" is enabled, and the "no presents" label hidden, only when at least one
		// present passes the filter.
		if (presentList != null && presentList.Count > 0) {
			_enableBtnGetAll = true;
			_btnGetAll.isEnabled = true;
			_labelNoPresent.cachedGameObject.SetActive(false);
		} else {
			_enableBtnGetAll = false;
			_btnGetAll.isEnabled = false;
			_labelNoPresent.cachedGameObject.SetActive(true);
		}

		int i = 0;
		for (; i < presentList.Count; i++) {
			// 既に同じ通しバンが存在すれば
			PresentInfoItem item;
			// Reuses the row already at this index. Only the extra rows beyond the current count
			// are created from the prefab, which is loaded at most once per call.
			if (i < _presentItems.Count)
			{
				item = _presentItems[i];
			}
			else
			{
				if (src == null) {
					src = Resources.Load("2D/Prefab/Present/PresentItem") as GameObject;
				}
				itemObj = NGUITools.AddChild(parent, src);

				item = itemObj.GetComponent<PresentInfoItem>();
				_presentItems.Add(item);
			}

			// 情報セット
			item.cachedGameObject.name = "PresentItem_" + string.Format("{0:D4}", i);
			item.Initialize(this.gameObject, _texManager, _dummyIcon);
			item.SetPresentItem(presentList[i]);

			// The first and last rows get a limit of 0 and every other row gets _listBorderY.
			// ResetListItems applies the same rule after a removal.
			if(i == 0 || i == presentList.Count - 1) {
				item.SetListLimitPos(0.0f);
			}
			else {
				item.SetListLimitPos(_listBorderY);
			}
		}
		
		// Destroys the leftover rows from the end backwards. For example, with 10 rows and 7
		// presents, i ends at 7 and rows 9, 8 and 7 are removed.
		for(int j = _presentItems.Count - 1; j >= i; j--) {
			PresentInfoItem item = _presentItems[j];
			_presentItems.Remove(item);
			item.DestroyItem();
		}

		// Repositions the grid and resets the scroll view so the rebuilt rows are laid out from
		// the top.
		_listGrid.Reposition();
		_panelPresentList.ResetPosition();

		// The count shows the full list length, not the filtered number of rows.
		_numPresent.text = DataManager.user.player.presentList.Length.ToString() + " / 200件";
	}

	//-------------------------------------------
	// 全て受け取る
	//-------------------------------------------
	public void OnClickReceiveAll()
	{
		if (_state != PresentMenuState.Selecting) return;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;
		SequenceManager.ShowProgressIcon(true);

		_lastReceivedList.Clear();

		foreach (PresentInfoItem item in _presentItems) {
			PresentInfo info = item.GetPresentInfo();
			_lastReceivedList.Add(info.idx);
			if(_lastReceivedList.Count >= DataManager.config.present_recv) {
				break;
			}
		}

		// Clears SeqReward's new-card list before the request. After success, a non-zero
		// GetCardListNum is what sends the player to "Reward".
		SeqReward.ClearNewCardList();

		DataManager.accessor.receivePresent((DP_RESULT result) => {
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}
			if (result != DP_RESULT.OK) {
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else {
				bool cardget = false;
				UpdateInfo();

				// Records the counters that the summary reads, either right away or from
				// Initialize after "Reward". The val totals cover every displayed row, not only
				// the requested ones.
				_lastPresentRecv = _lastReceivedList.Count;
				_lastPresentCount = _presentItems.Count;
				_lastPresentItemCount = 0;
				_lastPresentCardCount = 0;

				foreach(PresentInfoItem item in _presentItems) {
					PresentInfo info = item.GetPresentInfo();
					if (info.data.isCardType)
					{
						if (SeqReward.GetCardListNum() > 0) {
							cardget = true;
						}
						_lastPresentCardCount += info.data.val;
					}
					else
					{
						_lastPresentItemCount += info.data.val;
					}
				}

				// If new cards were obtained, the screen fades the music over 0.5 s and hands over
				// to "Reward". Otherwise the summary is shown right away.
				if (cardget) {
					SoundManager.GetBgmPlayer().FadeOut(0.5f);
					SequenceManager.ChangeSequence("Reward");
				}
				else {
					_state = PresentMenuState.Selecting;
					ShowPresentRecvNumMessage(false);
				}
			}
		}, _lastReceivedList.ToArray());
	}

	//-------------------------------------------
	// アルカナ以外を全て受け取る
	//-------------------------------------------
	public void OnClickReceiveExceptCards()
	{
		if(_state != PresentMenuState.Selecting) return;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;

		_lastReceivedList.Clear();
		_lastPresentCount = _presentItems.Count;
		_lastPresentItemCount = 0;
		_lastPresentCardCount = 0;

		foreach (PresentInfoItem item in _presentItems) {
			PresentInfo info = item.GetPresentInfo();
			if (!info.data.isCardType)
			{
				if(_lastReceivedList.Count < DataManager.config.present_recv) {
					_lastReceivedList.Add(info.idx);
				}

				// The item total counts every non-card row, including rows beyond the limit that
				// are not requested.
				_lastPresentItemCount += info.data.val;
			}
		}

		_lastPresentRecv = _lastReceivedList.Count;

		// If there are no non-card rows, a dialog is shown and no request is sent. Closing it
		// clears the counters and returns to Selecting.
		if(_lastReceivedList.Count == 0) {
			_state = PresentMenuState.ReceiveMsg;
			CreateCommonDialog();
			
			_commonDialog.SetCommonDialog((bool ret) => {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null) {
					return;
				}
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				ClearPresentCounts();
				_state = PresentMenuState.Selecting;
			}, PanelCommonDialog.TitleType.None, string.Empty, "アルカナ以外のプレゼントはありません。", true, false);
			_commonDialog.SetOKButtonTxt("OK");
			return;
		}

		SequenceManager.ShowProgressIcon(true);

		DataManager.accessor.receivePresent((DP_RESULT result) => {
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}
			if (result != DP_RESULT.OK) {
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else {
				UpdateInfo();
				_state = PresentMenuState.Selecting;
				ShowPresentRecvNumMessage(true);
			}
			_state = PresentMenuState.Selecting;
		}, _lastReceivedList.ToArray());
	}

	//-------------------------------------------
	// １件だけ受け取る
	//-------------------------------------------
	public void OnClickReceive(PresentInfoItem item)
	{
		if(_state != PresentMenuState.Selecting) return;
		if(_checkedItemNum > 0) return;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;
		SequenceManager.ShowProgressIcon(true);

		SeqReward.ClearNewCardList();

		long[] array = new long[1];
		PresentInfo info = item.GetPresentInfo();
		array[0] = info.idx;

		DataManager.accessor.receivePresent((DP_RESULT result) => {
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}
			if (result != DP_RESULT.OK) {
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else {
				UpdateInfo();

				// For a card present, the screen moves to "Reward" only if SeqReward recorded a
				// new card. Otherwise it shows an "unknown error" dialog and rebuilds the list
				// when that dialog is closed.
				if (info.data.isCardType)
				{
					if (SeqReward.GetCardListNum() > 0) {
						SoundManager.GetBgmPlayer().FadeOut(0.5f);
						SequenceManager.ChangeSequence("Reward");
					}
					else {
						CreateCommonDialog();
						_commonDialog.SetCommonDialog((bool ret) => {
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if(this == null) {
								return;
							}
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							_commonDialog.Dismiss(true);
							_commonDialog = null;
							_state = PresentMenuState.Selecting;
							CreatePresentList(_curFilter);
						}, PanelCommonDialog.TitleType.None, string.Empty, "不明なエラーのため\n『" + info.name + "』を受け取れませんでした。", true, false);
					}
				}
				else
				{
					// For a non-card present, a confirmation dialog is shown. Closing it removes
					// only that row and animates the rows below it, instead of rebuilding the
					// whole list.
					CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool ret) => {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if(this == null) {
							return;
						}
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;

						int rmIndex = _presentItems.IndexOf(item);
						// If the row's index is not below the row count, the list is rebuilt
						// instead of animated.
						if(rmIndex >= _presentItems.Count) {
							_state = PresentMenuState.Selecting;
							CreatePresentList(_curFilter);
						}
						else {
							// Adjust makes Update slide the rows from rmIndex upward by one cell
							// height. Because the row is removed first, those rows are the ones
							// that were below it.
							_state = PresentMenuState.Adjust;
							_presentItems.Remove(item);
							item.DestroyItem();
							_adjustIdx = rmIndex;
							_adjustLen = _listGrid.cellHeight;

							// Removing a row can change which rows are first and last, so the
							// limit positions are applied again.
							ResetListItems();

							_numPresent.text = DataManager.user.player.presentList.Length.ToString() + " / 200件";
							if(_presentItems != null && _presentItems.Count > 0) {
								_btnGetAll.isEnabled = true;
							}
							else {
								_btnGetAll.isEnabled = false;
							}
						}
					}, PanelCommonDialog.TitleType.None, string.Empty, "『" + info.name + "』を受け取りました！", true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
			}
		}, array);
	}

	/// <summary>
	/// Gives the first and last rows a limit of 0 and every other row _listBorderY, the same rule
	/// CreatePresentList uses.
	/// </summary>
	private void ResetListItems()
	{
		for(int i = 0; i < _presentItems.Count; i++) {
			if (i == 0 || i == _presentItems.Count - 1) {
				_presentItems[i].SetListLimitPos(0.0f);
			}
			else {
				_presentItems[i].SetListLimitPos(_listBorderY);
			}
		}
	}

	//-------------------------------------------
	// 選択したアイテムのみ受け取る
	//-------------------------------------------
	private void OnClickReceiveSelected()
	{
		if(_state != PresentMenuState.Selecting) return;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;
		SequenceManager.ShowProgressIcon(true);

		_lastReceivedList.Clear();
		bool hasCard = false;
		
		foreach (PresentInfoItem item in _presentItems) {
			if (item.IsChecked()) {
				PresentInfo info = item.GetPresentInfo();
				_lastReceivedList.Add(info.idx);
				if(info.data.isCardType) {
					hasCard = true;
				}
				if (_lastReceivedList.Count >= DataManager.config.present_recv) {
					break;
				}
			}
		}

		if(hasCard) {
			SeqReward.ClearNewCardList();
		}
		
		DataManager.accessor.receivePresent((DP_RESULT result) => {
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}
			if (result != DP_RESULT.OK) {
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else {
				bool cardget = false;
				UpdateInfo();

				// Same counter recording as the receive-all path, but the val totals only include
				// ticked rows.
				_lastPresentRecv = _lastReceivedList.Count;
				_lastPresentCount = _presentItems.Count;
				_lastPresentItemCount = 0;
				_lastPresentCardCount = 0;

				foreach(PresentInfoItem item in _presentItems) {
					if (item.IsChecked()) {
						PresentInfo info = item.GetPresentInfo();
						if (info.data.isCardType)
						{
							if (SeqReward.GetCardListNum() > 0) {
								cardget = true;
							}
							_lastPresentCardCount += info.data.val;
						}
						else
						{
							_lastPresentItemCount += info.data.val;
						}
					}
				}

				if (cardget) {
					SoundManager.GetBgmPlayer().FadeOut(0.5f);
					SequenceManager.ChangeSequence("Reward");
				}
				else {
					_state = PresentMenuState.Selecting;
					ShowPresentRecvNumMessage(false);
				}

			}
			_state = PresentMenuState.Selecting;
		}, _lastReceivedList.ToArray());
	}

	private void DestroyItems()
	{
		foreach(PresentInfoItem item in _presentItems) {
			item.DestroyItem();
		}
		_presentItems.Clear();
	}
	//--------------------------------------------//--------------------------------------------
	// 終了
	//--------------------------------------------
	void OnDestroy()
	{
		// Leaving the screen unloads assets nothing references any more, such as the list's icon
		// textures, and forces a garbage collection.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	private void Back()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		ReturnToMap();
	}

	private void ReturnToMap()
	{
		// Max matches no branch in Update and no handler's Selecting check, so the screen stays
		// idle during the sequence change.
		_state = PresentMenuState.Max;

		// Clears the counters so that a later visit shows no leftover summary.
		ClearPresentCounts();

		if(DataManager.user.player.presentList != null) {
			// Syncs presentCnt with the length of the list currently held, before handing control
			// to the map.
			DataManager.user.player.presentCnt = DataManager.user.player.presentList.Length;
		}
		SequenceManager.ChangeSequence("Map");
	}

	/// <summary>
	/// Parent object under which the filter panel prefab is created.
	/// </summary>
	public GameObject _nullSortWindow = null;

	/// <summary>
	/// Created on the first sort request and kept afterwards. BringSortList reuses it each time.
	/// </summary>
	private PanelPresentFilter _panelPresentFilter	   = null;
	/// <summary>
	/// FilterType values stored as ints, in the order the panel returned them. An empty list
	/// disables filtering.
	/// </summary>
	private List<int> _curFilter = null;

	/// <summary>
	/// Whether "receive all" and "receive all except cards" should be enabled when nothing is
	/// ticked. These values are set by CreatePresentList.
	/// </summary>
	private bool _enableBtnGetAll = false;
	private bool _enableBtnGetExceptCard = false;

	/// <summary>
	/// The one dialog currently shown. Every close callback sets it back to null, which lets the
	/// next CreateCommonDialog build a new one.
	/// </summary>
	private PanelCommonDialog _commonDialog = null;
	private void CreateCommonDialog() 
	{
		// If a dialog is still open, the assert fires and the existing dialog is reused instead of
		// a second one being created.
		DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");
		if (_commonDialog == null) {
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			// This name is what Update searches for to block the Android back key while a dialog
			// is shown.
			obj.name = "Panel_Common";
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	//-----------
	//ボタンコールバック
	//-----------

	private void UpdateSelectedNum()
	{
		// 更新
		_numSelected.text = _checkedItemNum.ToString() + "/" + DataManager.config.present_recv.ToString();
		// The label turns red once the ticked count reaches the per-request limit present_recv.
		if (_checkedItemNum >= DataManager.config.present_recv) {
			_numSelected.color = Color.red;
		} 
		else {
			_numSelected.color = Color.black;
		}
	}

	/// <summary>
	/// Called when a row's checkbox changes. It keeps _checkedItemNum in step, and unticking at
	/// zero leaves the count at zero.
	/// </summary>
	private void OnClickCheckBox(bool isChecked)
	{
		if (isChecked)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_checkedItemNum++;
		} 
		else if (_checkedItemNum > 0)
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			_checkedItemNum--;
		}

		// 更新
		UpdateSelectedNum();

		// At the limit, every unticked box is disabled so no more can be chosen. Below the limit,
		// they are all enabled again.
		if (_checkedItemNum >= DataManager.config.present_recv) {
			// 選べるプレゼントの数を超えているので、選択されていないプレゼントは選択不可にする
			for(int i = 0; i < _presentItems.Count; i++) {
				if (!_presentItems[i].IsChecked()) {
					_presentItems[i].EnableCheckBox(false);
				}
			}
		}
		else {
			// 選択可能
			for(int i = 0; i < _presentItems.Count; i++) {
				if (!_presentItems[i].IsChecked()) {
					_presentItems[i].EnableCheckBox(true);
				}
			}
		}

		// 選択したプレゼント受け取りボタンの表示切替え
		if (_checkedItemNum > 0) {
			_btnGetSelected.isEnabled = true;

			_btnGetExceptCard.isEnabled = false;
			_btnGetAll.isEnabled = false;

			if (!_nullBtnGetSelected.cachedGameObject.activeSelf) {
				_nullBtnGetSelected.cachedGameObject.SetActive(true);
				_nullBtnGetSelected.Play(true);
			}
		}
		else {
			// With nothing ticked, the other two buttons return to the states CreatePresentList
			// stored.
			_btnGetSelected.isEnabled = false;
			_btnGetExceptCard.isEnabled = _enableBtnGetExceptCard;
			_btnGetAll.isEnabled = _enableBtnGetAll;

			if (_nullBtnGetSelected.cachedGameObject.activeSelf) {
				_nullBtnGetSelected.Reset();
				_nullBtnGetSelected.cachedGameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Unticks and re-enables every row, resets the count label, and restores the buttons to their
	/// non-selection state.
	/// </summary>
	private void ClearCheckBox()
	{
		_checkedItemNum = 0;
		if (_presentItems != null) {
			for(int i = 0; i < _presentItems.Count; i++) {
				_presentItems[i].SetChecked(false);
				_presentItems[i].EnableCheckBox(true);
			}
		}
		_numSelected.text = _checkedItemNum.ToString() + "/" + DataManager.config.present_recv.ToString();

		// ボタン初期化
		_btnGetSelected.isEnabled = false;
		_btnGetAll.isEnabled = _enableBtnGetAll;
		_btnGetExceptCard.isEnabled = _enableBtnGetExceptCard;
		_nullBtnGetSelected.Reset();
		_nullBtnGetSelected.cachedGameObject.SetActive(false);
	}

	//------------------------
	// 並べ替え
	public void OnSort()
	{
		BringSortList();
	}

	/// <summary>
	/// Clears the ticks first, because applying a filter rebuilds the rows. The panel is then
	/// opened with the current filter preselected.
	/// </summary>
	private void BringSortList()
	{
		ClearCheckBox();

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		if (_panelPresentFilter == null) {
            GameObject obj = NGUITools.AddChild(_nullSortWindow, Resources.Load("2D/Prefab/Present/Panel_PresentFilter") as GameObject);
			_panelPresentFilter = obj.GetComponent<PanelPresentFilter>();
        }
        if (_panelPresentFilter != null) {
			_panelPresentFilter.Initialize(this.gameObject, _curFilter);
			// The panel is dismissed on either answer. The filter is applied only when the
			// callback reports true.
			_panelPresentFilter.BringIn((bool ret) => {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null) {
					return;
				}
				_panelPresentFilter.Dismiss(true);
				if (ret) {
					ExecFilterSort();
				}
			});
        }
	}

	/// <summary>
	/// PlayerPrefs key under which the filter list is saved as a string.
	/// </summary>
	private static readonly string PREF_FILTER = "PresentFilter";

	public void ExecFilterSort()
	{
		// Reads the panel's selection, saves it, and rebuilds the rows with it.
		_curFilter = _panelPresentFilter.GetSelectedFilter();

		SaveFilterList(_curFilter);
		CreatePresentList(_curFilter);
	}

	/// <summary>
	/// Writes a comma before every value, so [3, 7] is stored as ",3,7" and an empty list as an
	/// empty string.
	/// </summary>
	private void SaveFilterList(List<int> idxList)
	{
		string str = string.Empty;
		if (idxList != null && idxList.Count > 0) {
			for(int i = 0; i < idxList.Count; i++) {
				str += "," + idxList[i].ToString();
			}
		}

		PlayerPrefs.SetString(PREF_FILTER, str);
	}

	private List<int> LoadFilterList()
	{
		List<int> outList = new List<int>();

		if (PlayerPrefs.HasKey(PREF_FILTER)) {
			string val = PlayerPrefs.GetString(PREF_FILTER);
			if (val != null && val.Length > 0) {
				// Splitting ",3,7" gives "", "3" and "7". The loop starts at index 1 to skip the
				// empty part before the leading comma.
				string[] divList = val.Split(',');
				if (divList != null && divList.Length > 0) {
					string head = divList[0];

					int idx = 0;
					for(int i = 1; i < divList.Length; i++) {
						// int.TryParse sets idx to 0 when a part cannot be parsed, so such a part
						// is added as 0.
						int.TryParse(divList[i], out idx);
						outList.Add(idx);
					}
				}
			}
		}
		return outList;
	}

	/// <summary>
	/// Deleting the key makes the next LoadFilterList return an empty list, which means no
	/// filtering.
	/// </summary>
	public static void ClearFilterList()
	{
		if (PlayerPrefs.HasKey(PREF_FILTER)) {
			PlayerPrefs.DeleteKey(PREF_FILTER);
		}
	}

	/// <summary>
	/// Values in the same group (type, job, rarity, weapon) are combined with OR. Different groups
	/// that have a selection are combined with AND. For example, with [Type_Character, Rarity_5,
	/// Rarity_4], a rarity-4 card passes but a chara_rf present fails the type check. A null or
	/// empty filter lets every present through.
	/// </summary>
	private bool CheckFilter(PresentInfo presentInfo, List<int> filter)
	{
		if (filter == null) return true;
		if (filter.Count == 0) return true;

		if (presentInfo == null) return false;

		bool isCheckTypeFilter    = false;
		bool isCheckJobFilter     = false;
		bool isCheckRarityFilter  = false;
		bool isCheckWeaponFilter  = false;
		bool isCheckWeaponType    = false;

		bool isHitType = false;
		bool isHitJob = false;
		bool isHitRarity = false;
		bool isHitWeapon = false;

		bool isItemFilter = false;

		for(int i = 0; i < filter.Count; i++) {
			PanelPresentFilter.FilterType type = (PanelPresentFilter.FilterType)filter[i];

			switch(type) {
			case PanelPresentFilter.FilterType.Type_Character:
				if( presentInfo.data.type == TreasureKind.card ) {
					isHitType = true;
				}
				isCheckTypeFilter = true;
				break;
			case PanelPresentFilter.FilterType.Type_CharaReinforce:
				if( presentInfo.data.type == TreasureKind.chara_rf ) {
					isHitType = true;
				}
				isCheckTypeFilter = true;
				break;
			case PanelPresentFilter.FilterType.Type_WeaponReinforce:
				if( presentInfo.data.type == TreasureKind.weapon_rf ) {
					isHitType = true;
				}
				isCheckTypeFilter = true;
				break;
			case PanelPresentFilter.FilterType.Type_WeaponEvolve:
				if( presentInfo.data.type == TreasureKind.weapon_ev ) {
					isHitType = true;
				}
				isCheckTypeFilter = true;
				break;
			case PanelPresentFilter.FilterType.Type_Item:
				if(IsItem(presentInfo.data)) {
					isHitType = true;
				}
				isCheckTypeFilter = true;
				isItemFilter = true;
				break;

			// An ALMIGHTY job matches every job filter, and every job filter calls
			// daCharacter.GetJobType on the present's data.
			case PanelPresentFilter.FilterType.Job_Warrior:
				JOB_TYPE job = daCharacter.GetJobType(presentInfo.data);
				if(job == JOB_TYPE.WARRIOR || job == JOB_TYPE.ALMIGHTY) {
					isHitJob = true;
				}
				isCheckJobFilter = true;
				break;
			case PanelPresentFilter.FilterType.Job_Knight:
				JOB_TYPE job2 = daCharacter.GetJobType(presentInfo.data);
				if(job2 == JOB_TYPE.SHIELD || job2 == JOB_TYPE.ALMIGHTY) {
					isHitJob = true;
				}
				isCheckJobFilter = true;
				break;
			case PanelPresentFilter.FilterType.Job_Archer:
				JOB_TYPE job3 = daCharacter.GetJobType(presentInfo.data);
				if(job3 == JOB_TYPE.ARCHERY || job3 == JOB_TYPE.ALMIGHTY) {
					isHitJob = true;
				}
				isCheckJobFilter = true;
				break;
			case PanelPresentFilter.FilterType.Job_Wizard:
				JOB_TYPE job4 = daCharacter.GetJobType(presentInfo.data);
				if(job4 == JOB_TYPE.WIZARD || job4 == JOB_TYPE.ALMIGHTY) {
					isHitJob = true;
				}
				isCheckJobFilter = true;
				break;
			case PanelPresentFilter.FilterType.Job_Healer:
				JOB_TYPE job5 = daCharacter.GetJobType(presentInfo.data);
				if(job5 == JOB_TYPE.HEALER || job5 == JOB_TYPE.ALMIGHTY) {
					isHitJob = true;
				}
				isCheckJobFilter = true;
				break;

			case PanelPresentFilter.FilterType.Rarity_5:
				int rare5 = daCharacter.GetRarity(presentInfo.data);
				if(rare5 == 5) {
					isHitRarity = true;
				}
				isCheckRarityFilter = true;
				break;
			case PanelPresentFilter.FilterType.Rarity_4:
				int rare4 = daCharacter.GetRarity(presentInfo.data);
				if(rare4 == 4) {
					isHitRarity = true;
				}
				isCheckRarityFilter = true;
				break;
			case PanelPresentFilter.FilterType.Rarity_3:
				int rare3 = daCharacter.GetRarity(presentInfo.data);
				if(rare3 == 3) {
					isHitRarity = true;
				}
				isCheckRarityFilter = true;
				break;
			case PanelPresentFilter.FilterType.Rarity_2:
				int rare2 = daCharacter.GetRarity(presentInfo.data);
				if(rare2 == 2) {
					isHitRarity = true;
				}
				isCheckRarityFilter = true;
				break;
			case PanelPresentFilter.FilterType.Rarity_1:
				int rare1 = daCharacter.GetRarity(presentInfo.data);
				if(rare1 == 1) {
					isHitRarity = true;
				}
				isCheckRarityFilter = true;
				break;

			// 武器フィルター
			case PanelPresentFilter.FilterType.Weapon_Zan:
				int weaponType1 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType1 == 0 || weaponType1 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_Da:
				int weaponType2 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType2 == 1 || weaponType2 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_Totsu:
				int weaponType3 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType3 == 2 || weaponType3 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_Yumi:
				int weaponType4 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType4 == 3 || weaponType4 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_Ma:
				int weaponType5 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType5 == 4 || weaponType5 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_Sei:
				int weaponType6 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType6 == 5 || weaponType6 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_Kobushi:
				int weaponType7 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType7 == 8 || weaponType7 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_Ju:
				int weaponType8 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType8 == 9 || weaponType8 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;
			case PanelPresentFilter.FilterType.Weapon_So:
				int weaponType9 = daCharacter.GetWeaponType(presentInfo.data);
				if (weaponType9 == 10 || weaponType9 == 7) {
					isHitWeapon = true;
				}
				isCheckWeaponType = true;
				break;

			default:
				break;
			}
		}

		// When Type_Item is selected, any item passes at once, so the job, rarity and weapon
		// filters never exclude items.
		if(isItemFilter && IsItem(presentInfo.data)) {
			return true;
		}

		if (isCheckTypeFilter && !isHitType) {
			return false;
		}

		if (isCheckJobFilter && !isHitJob) {
			return false;
		}

		if (isCheckRarityFilter && !isHitRarity) {
			return false;
		}

		if (isCheckWeaponType && !isHitWeapon) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Anything other than a card, chara_rf, weapon_rf or weapon_ev present counts as an item. Null
	/// data does not count as an item.
	/// </summary>
	private bool IsItem(ItemDetail itemDatail)
	{
		if (itemDatail == null) return false;

		if(itemDatail.type != TreasureKind.card
			&& itemDatail.type != TreasureKind.chara_rf
			&& itemDatail.type != TreasureKind.weapon_rf
			&& itemDatail.type != TreasureKind.weapon_ev) {

			return true;
		}
		return false;
	}
}
