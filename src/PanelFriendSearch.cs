/*
 * Runs the friend-search page: it shows the player's own ID, sends an entered ID to the server,
 * shows the matching player as a list item, and takes a friend request through a confirm dialog to
 * a result dialog. A parent calls Initialize, then BringIn and Dismiss to slide the panel in and
 * out, and the end of the tween decides whether the object is hidden. A successful search stores
 * the player in _foundFriendInfo. Accept reads it to build the confirm dialog, and RequestCallback
 * sends the offer for that same player. _cmnDialog always points at whichever dialog is current,
 * and the page also links to a store review with a reward request while the review flag is unset.
 */
using UnityEngine;

public class PanelFriendSearch : MonoBehaviour
{
/// <summary>
/// _isPanelIn follows the requested state and is set at once by BringIn and Dismiss; _isOpen turns
/// true only after the slide-in tween has finished playing forward (see TweenEventReceiver).
/// </summary>
private bool _isOpen , _isPanelIn;

public CardResourceManager _texManager;
public PanelFriendList _friendList;

public UILabel _myIDText;
public UIInput _inputID;
public UIButton _searchButton;

public GameObject _reviewButton;		// 応急処置

private PanelCommonDialog _cmnDialog;
private FriendListItem _targetItem;
private UITweener _myTweener;
private GameObject _root3D;

/// <summary>
/// Placeholder text; OnSubmit treats input equal to it as empty.
/// </summary>
private readonly string _initialText = "ここをタップして入力！";

/// <summary>
/// Set by each successful search; Accept and RequestCallback read it, so they depend on a search
/// having succeeded first.
/// </summary>
private FriendInfo _foundFriendInfo;

void Awake()
{
	// Starts as "in" so the first Dismiss, which SeqFriend's first SelectTab sends to every panel,
	// runs and resets it to false; without that, the first BringIn would return early.
	_isPanelIn = true;
	_myTweener = GetComponent<UITweener>();

	// Hidden at start; BringIn and Dismiss touch its UIButton only while it is active.
	_reviewButton.SetActive(false);
}


public void Initialize( GameObject root3D )
{
	_root3D = root3D;
}

public void BringIn()
{
	if( _isPanelIn ) return;

	gameObject.SetActive(true);

	_friendList.BringIn();
	// Empties the friend list that the found-player item is added to, so entries left from earlier
	// use don't remain.
	_friendList.ClearList();
	_myTweener.Play( true );

	_isPanelIn = true;

	_searchButton.isEnabled = true;
	_inputID.enabled = true;

	if( _reviewButton.activeSelf )
	{
		_reviewButton.GetComponent<UIButton>().isEnabled = true;
	}

	// プレイヤーIDの表示
	int openIdNum = 0;
	// When open_id parses as an int it is shown with thousands separators, e.g. "1234567" shows as
	// 1,234,567; otherwise it is shown as is. Search and copy use the raw string, not this label.
	if( int.TryParse( DataManager.user.player.open_id, out openIdNum ) ) {
		_myIDText.text = openIdNum.ToString("#,0");
	} else {
		_myIDText.text = DataManager.user.player.open_id;
	}


	// Keeps search off while the input is empty; OnSubmit applies the same rule, plus the
	// placeholder check, when input is submitted.
	bool searchBtnActive = (_inputID.text.Length > 0);
	_searchButton.isEnabled = searchBtnActive;
}

public void Dismiss()
{
	if( !_isPanelIn ) return;

	_searchButton.isEnabled = false;
	_inputID.enabled = false;
	
	// Removes the found-player item so the next BringIn starts with no old result.
	if( _targetItem != null ) Destroy( _targetItem.gameObject );

	if( _reviewButton.activeSelf )
	{
		_reviewButton.GetComponent<UIButton>().isEnabled = false;
	}

	_myTweener.Play( false );

	_isPanelIn = false;
}

void TweenEventReceiver()
{
	// Any direction other than Forward means the slide-out finished, so the list is dismissed and
	// the panel deactivated; a forward finish marks it open, which SeqFriend polls through
	// IsPanelOpen before re-enabling its buttons.
	if( _myTweener.direction != AnimationOrTween.Direction.Forward )
    {
		_isOpen = false;
		_friendList.Dismiss();
		gameObject.SetActive(false);
    }
    else
    {
    	_isOpen = true;
    }
}

public bool IsPanelOpen()
{
	return _isOpen;
}

void OnSubmit( string input )
{
	// Enabled only for non-empty text that isn't the placeholder.
	if( _inputID.text != _initialText && _inputID.text.Length > 0 ) _searchButton.isEnabled = true;
	else _searchButton.isEnabled = false;
}

void OnClickSearchButton()
{
	SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

	// 自分自身がIDでに入力されたら未処理で「検索できない」ダイアログ表示
	if (_inputID.text == DataManager.user.player.open_id) {
		// Searching for one's own ID is refused locally with an OK-only dialog; the check is an
		// exact match against the raw open_id string.
		_cmnDialog = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject).GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog(
			(bool result) => {
				// this == null is Unity's destroyed-object test: if the panel was destroyed before
				// the dialog closed, the callback stops before it touches any fields.
				if(this == null)
				{
					DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
					return;
				}
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_cmnDialog.Dismiss(true);
			}, PanelCommonDialog.TitleType.CommonBase, "フレンド申請",
			"自分自身を検索することはできません。",
			true, false
			);
		_cmnDialog.SetOKButtonTxt("OK");

		return;
	}

	// 検索処理
	SequenceManager.ShowProgressIcon(true);
	DataManager.accessor.searchFriend(
		(DP_RESULT res, FriendInfo info) => {
			// The progress icon is hidden before the destroyed check so it is cleared even if the
			// panel is gone.
			SequenceManager.ShowProgressIcon(false);

			if(this == null)
			{
				DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
				return;
			}

			if( res == DP_RESULT.OK )
			{
				DebugUtils.Assert( info != null, "フレンド情報が異常です" );
				_foundFriendInfo = info;
				
				// The result item is created once, at y = 164 in the list, and later searches
				// re-initialize it instead of adding another.
				if( _targetItem == null )
				{
					GameObject listItem = NGUITools.AddChild(_friendList.gameObject, Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject);
					listItem.transform.localPosition = new Vector3(0.0f, 164.0f, 0.0f);
					_targetItem = listItem.GetComponent<FriendListItem>();
				}
				_targetItem.Initialize( info, gameObject, SeqFriend.PageType.Search, _texManager, _root3D );
			}
			else
			{
				// GetFriendErrMsg maps the failure code to a message, with "申請" as the operation
				// name.
				_cmnDialog = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject).GetComponent<PanelCommonDialog>();
					_cmnDialog.SetCommonDialog(
						(bool result) => {
							if(this == null)
							{
								DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
								return;
							}
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							_cmnDialog.Dismiss(true);
						}, PanelCommonDialog.TitleType.CommonBase, "フレンド申請",
						SeqFriend.GetFriendErrMsg( res, "申請" ),
						true, false
						);
				_cmnDialog.SetOKButtonTxt("OK");
			}
		},
		_inputID.text
		);
}


/// <summary>
/// Opens a dialog at z = -2 for a request to _foundFriendInfo. If the friend count equals the
/// maximum, only an OK notice is shown; otherwise a Yes/No dialog sends the pressed button to
/// RequestCallback on this object by method name.
/// </summary>
public void Accept( FriendListItem item )
{
	GameObject obj = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
	obj.transform.localPosition = new Vector3(0.0f, -50.0f, -2.0f);
	_cmnDialog = obj.GetComponent<PanelCommonDialog>();

	// Should check counts in my list.
	if( ( DataManager.user.player.friendCnt ) == DataManager.user.player.friendMax )
	{
		_cmnDialog.SetCommonDialog( 
			( bool res ) => {
				if(this == null)
				{
					DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
					return;
				}
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_cmnDialog.Dismiss(true);
				},
				PanelCommonDialog.TitleType.CommonBase, "フレンド申請",
				"あなたのフレンド数が上限に達しているため\n申請できませんでした。", true, false
			); 
		_cmnDialog.SetOKButtonTxt("OK");
	}
	else
	{
		_cmnDialog.SetCommonDialog( gameObject, "RequestCallback",
		                           PanelCommonDialog.TitleType.CommonBase, "フレンド申請", _foundFriendInfo.name + "さんに申請を送ります。\nよろしいですか？",
		                           true, true
		                           );
		_cmnDialog.SetOKButtonTxt("はい");
		_cmnDialog.SetCancelButtonTxt("いいえ");
	} 

}

public void Reject( FriendListItem item )
{
	// Acts only while the panel is in; it removes the found-player item.
	if( !_isPanelIn ) return;

	Destroy( _targetItem.gameObject );
}

void OnClickReviewButton()
{
	// Until the review-present flag is set, a press requests the "review" incentive, and the flag
	// is set only when that request returns OK; once it is set, the press just opens the store
	// page.
	if( !DataManager.user.player.CheckClientFlag(USER_FLAGS.GET_REVIEW_PRESENT) )
	{
		// プレゼントボックスが一杯の場合の処理
		if( DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum )
		{
			// With more presents than SeqMap.presentBoxWarningNum, the player must confirm first,
			// because the message warns that old items may be lost.
			checkPresentBoxRecommend();
		}
		else
		{
			// インセンティブ処理
			SequenceManager.ShowProgressIconNonBlock(true);
			DataManager.accessor.getIncentive(
				( DP_RESULT res ) => {
					SequenceManager.ShowProgressIconNonBlock(false);
					if( res == DP_RESULT.OK  )
					{
						DataManager.accessor.updateUserFlag((DP_RESULT r)=>{},
						                                    USER_FLAGS.GET_REVIEW_PRESENT);}},
				"review");
			
			// アウトリンク
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			// The store page opens at once, without waiting for the incentive reply.
			Application.OpenURL( AppInit.StoreURL );
		}
	}
	else
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		Application.OpenURL( AppInit.StoreURL );
	}
}

void OnClickCopyID()
{
	SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
	// Copies the raw open_id inside a short phrase, not the separator-formatted label.
	NativePlugin.SetClipBoard("ID:"+DataManager.user.player.open_id + "です！");
}

/// <summary>
/// Receives the pressed button's name from the dialog built in Accept and compares it with "はい",
/// the text Accept puts on the OK button, so the two must change together. Both branches destroy
/// the found-player item and dismiss the confirm dialog.
/// </summary>
public void RequestCallback( string buttonName )
{
	if( buttonName == "はい" )
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		SequenceManager.ShowProgressIcon(true);

		DataManager.accessor.friendCommand( 
			( DP_RESULT result ) =>
		{
			if(this == null)
			{
				DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
				return;
			}
			SequenceManager.ShowProgressIcon(false);

			Destroy( _targetItem.gameObject );
			// The confirm dialog is dismissed before _cmnDialog is replaced by the result dialog;
			// in the other order, the reference to it would be lost.
			_cmnDialog.Dismiss(true);

			GameObject obj = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_cmnDialog = obj.GetComponent<PanelCommonDialog>();
			_cmnDialog.SetOKButtonTxt("OK");

			if( result == DP_RESULT.OK )
			{
				_cmnDialog.SetCommonDialog( 
					( bool res ) => {
						if(this == null)
						{
							DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
							return;
						}
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_cmnDialog.Dismiss(true);
						},
						PanelCommonDialog.TitleType.CommonBase, "フレンド申請",
						"このプレイヤーにフレンド申請を送りました", true, false
					);
			}
			else
			{
				_cmnDialog.SetCommonDialog( 
					( bool res ) => {
						if(this == null)
						{
							DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
							return;
						}
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_cmnDialog.Dismiss(true);
						},
						PanelCommonDialog.TitleType.CommonBase, "フレンド申請",
						SeqFriend.GetFriendErrMsg( result, "申請" ), true, false
					);
			}

		}, FRIEND_OPERATION.OFFER, _foundFriendInfo.uid );
	}
	else
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Destroy(_targetItem.gameObject);
		_cmnDialog.Dismiss(true);
	}

}


/// <summary>
/// プレゼントボックスの小言
/// </summary>
void checkPresentBoxRecommend()
{
	// Yes runs the same incentive request and store link as OnClickReviewButton; No only plays the
	// cancel sound.
	GameObject obj = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
	PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();
	string msg = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
	msg += "\n";
	msg += "レビューを書いて精霊石を獲得すると\n";
	msg += "古いアイテムが失われる可能性があります。\n";
	msg += "\n";
	msg += "プレゼントボックスを整理せずに\n";
	msg += "レビューを記入しますか？";

	dialog.SetCommonDialog(
		(bool sel) =>
		{
			if (this == null)
			{
				DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
				return;
			}

			// The dialog is dismissed first whichever button was pressed; clearing the captured
			// variable drops the lambda's reference to it.
			dialog.Dismiss(true);
			dialog = null;
			if (sel)
			{
				// インセンティブ処理
				SequenceManager.ShowProgressIconNonBlock(true);
				DataManager.accessor.getIncentive(
					(DP_RESULT res) =>
					{
						SequenceManager.ShowProgressIconNonBlock(false);
						if (res == DP_RESULT.OK)
						{
							DataManager.accessor.updateUserFlag((DP_RESULT r) => { }, USER_FLAGS.GET_REVIEW_PRESENT);
						}
					}, "review");

				// アウトリンク
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				Application.OpenURL(AppInit.StoreURL);
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
		},
		PanelCommonDialog.TitleType.None, string.Empty,
		msg, true, true);

	dialog.SetOKButtonTxt("はい");
	dialog.SetCancelButtonTxt("いいえ");
}

}
