/*
 * Drives a copy screen that shows two pageable party lists, a source and a destination, and copies
 * one party's formation over another once the user confirms. Initialize stores the parent menu and
 * party data and starts both lists on the same party. Update then refreshes the arrows, the
 * main-party markers and the name and page labels every frame. OK runs CheckTargetParty, which
 * either opens an error dialog or asks the user to confirm. Only a confirmed answer sends a Copy
 * message to the parent object. The _decide flag is shared by OK, Cancel and the dialog callbacks
 * so that one press produces one action.
 */
using UnityEngine;

public class PartyMenuCopy : MonoBehaviour
{
	public UIButton[] _buttons;

	public GameObject _nullBaseList		= null;
	public GameObject _nullTargetList	= null;

	public PanelPartyCopyList _basePartyList	= null;
	public PanelPartyCopyList _targetPartyList	= null;

	public GameObject _baseArrowL	= null;
	public GameObject _baseArrowR	= null;
	public GameObject _targetArrowL = null;
	public GameObject _targetArrowR = null;

	public UILabel _txtBasePartyName	= null;
	public UILabel _txtTargetPartyName	= null;

	public UILabel _txtBasePageNum		= null; 
	public UILabel _txtTargetPageNum	= null; 

	public GameObject _nullCommonDialog	= null;

	public GameObject[] _nullMainIcon	= null;

	public GameObject _selectArrow		= null;

	private int		_partyIndex		= 0;
	private PartyManager _partyManager	= null;
	private PanelPartyList _partyList	= null;

	private GameObject _parentObj		= null;

	/// <summary>
	/// Set by OK and Cancel so that repeated presses are ignored while a result is pending. The
	/// dialog callbacks in CheckTargetParty clear it again so the user can retry.
	/// </summary>
	private bool	_decide				= false;

	/// <summary>
	/// Becomes true once the user confirms a copy. From then on Update ignores the Android back
	/// key, so Cancel cannot run on top of the pending Copy message.
	/// </summary>
	private bool	_isCopy				= false;

	private PanelCommonDialog	_commonDialog	= null;
	
	void Awake(){
		 _parentObj		= null;

		_selectArrow.SetActive(true);
	}

	void Update(){
		// The back key acts as Cancel only under four conditions: the sequence is not blocked, the
		// loading transition is idle (state Max), no dialog is open, and no copy is pending.
		if(SequenceManager.IsAndroidBack() == true &&
		   SequenceManager.GetBlockFlag() == false &&
		   SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max &&
		   _commonDialog == null &&
		   !_isCopy
		){
			Cancel();
		}

		#region 矢印の表示制御
		if(_basePartyList != null){
			if(_baseArrowL.activeSelf == true && _basePartyList.getCurrentPartyIndex() == 0){
				if(_baseArrowL.activeSelf == true){
				}
			}
			else{
				if(!_baseArrowL.activeSelf){
					_baseArrowL.SetActive(true);
				}
			}

			if(_basePartyList.getCurrentPartyIndex() == PartyManager._maxPartySetNum - 1){
				if(_baseArrowR.activeSelf == true){
				}
			}
			else{
				if(!_baseArrowR.activeSelf){
					_baseArrowR.SetActive(true);
				}
			}
		}

		if(_targetPartyList != null){
			if(_targetArrowL.activeSelf == true && _targetPartyList.getCurrentPartyIndex() == 0){
				if(_targetArrowL.activeSelf == true){
				}
			}
			else{
				if(!_targetArrowL.activeSelf){
					_targetArrowL.SetActive(true);
				}
			}
			
			if(_targetPartyList.getCurrentPartyIndex() == PartyManager._maxPartySetNum - 1){
				if(_targetArrowR.activeSelf == true){
				}
			}
			else{
				if(!_targetArrowR.activeSelf){
					_targetArrowR.SetActive(true);
				}
			}
		}
		#endregion
		
		#region 派遣✕の表示
		// Shows a marker on whichever list, source (slot 0) or destination (slot 1), is currently
		// showing the main party.
		if(_basePartyList.getCurrentPartyIndex() == _partyManager.MainPartyIdx){
			_nullMainIcon[0].SetActive(true);
		}
		else{
			_nullMainIcon[0].SetActive(false);
		}
		
		if(_targetPartyList.getCurrentPartyIndex() == _partyManager.MainPartyIdx){
			_nullMainIcon[1].SetActive(true);
		}
		else{
			_nullMainIcon[1].SetActive(false);
		}
		#endregion
		
		#region パーティ名・ページ数の表示
		if(_basePartyList != null){
			int bIndex = _basePartyList.getCurrentPartyIndex();
			
			// The party type is 1 for conquest parties and 0 otherwise, so names come from the
			// matching set.
			_txtBasePartyName.text = "コピー元：" + PartyManager.GetPartyName((PartyManager.PartyType)(SeqParty._isConquestParty ? 1 : 0), bIndex);
			
			// Pages are shown one-based: party index 0 with _maxPartySetNum 10 displays "1/10".
			int nIndex = bIndex + 1;
			_txtBasePageNum.text = nIndex + "/" + PartyManager._maxPartySetNum;
		}
		
		if(_targetPartyList != null){
			int tIndex = _targetPartyList.getCurrentPartyIndex();
			
			_txtTargetPartyName.text = "上書き先：" + PartyManager.GetPartyName((PartyManager.PartyType)(SeqParty._isConquestParty ? 1 : 0), tIndex);
			
			int nIndex = tIndex + 1;
			_txtTargetPageNum.text = nIndex + "/" + PartyManager._maxPartySetNum;
		}
		#endregion
	}

	/// <summary>
	/// Resets the menu for a new visit: it stores the parent, the manager and the list, and clears
	/// _decide.
	/// </summary>
	public void Initialize(
		GameObject		parent,
		PartyManager	manager,
		PanelPartyList	partyList,
		int				partyIdx
	){
		
		_parentObj		= parent;
		_partyManager	= manager;
		_partyList		= partyList;
		_partyIndex		= partyIdx;

		_decide			= false;

		// Every button starts disabled and stays that way until setEnableButton(true) is called.
		for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
			_buttons[bIdx].isEnabled = false;
		}
		
		#region パーティリストの初期化
		// Both lists are initialized with the same partyIdx. Pressing OK without paging either
		// list therefore reaches the "same party" branch of CheckTargetParty.
		_basePartyList.Initialize(
			gameObject,
			_partyManager,
			_partyList,
			partyIdx
		);
		
		_targetPartyList.Initialize(
			gameObject,
			_partyManager,
			_partyList,
			partyIdx
		);
		#endregion

	}

	public void setEnableButton(bool flag){
		if(flag){
			for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
				_buttons[bIdx].isEnabled = true;
			}
		}
		else{
			for(int bIdx = 0;bIdx < _buttons.Length;bIdx++){
				_buttons[bIdx].isEnabled = false;
			}
		}
	}

	void OK(){
		if(_decide){
			return;
		}
		
		_decide = true;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
		// Navigation back to Top happens only when CheckTargetParty returns true. Otherwise
		// _decide is cleared so OK can be pressed again.
		if(CheckTargetParty() == true){
			_parentObj.SendMessage("setNextScene",PanelPartyMenu.WindowType.Top);
		}
		else{
			_decide = false;
		}
	}

	void Cancel(){
		if(_decide){
			return;
		}
		
		_decide = true;

		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_parentObj.SendMessage("setNextScene",PanelPartyMenu.WindowType.Top);
	}

	/// <summary>
	/// Checks the current source and destination in a fixed order: empty or unsortied source
	/// outside conquest, then identical indexes, then a disabled conquest source or a destination
	/// on expedition. If none of these match, it asks for confirmation. Each case opens the shared
	/// dialog, and the real outcome is handled in that dialog's callback.
	/// </summary>
	public bool CheckTargetParty(){
		bool ret = false;

		int baseIndex = _basePartyList.getCurrentPartyIndex();
		int targetIndex = _targetPartyList.getCurrentPartyIndex();

		string title = string.Empty;
		string message = string.Empty;
		// Outside conquest, a source whose first main slot is -1 is rejected. The message depends
		// on whether either of the first two sub slots still holds a member.
		if(!SeqParty._isConquestParty && _partyManager.GetMainMemberArray(baseIndex)[0] == -1L){
			if(_partyManager.GetSubMemberArray(baseIndex)[0] > 0L || _partyManager.GetSubMemberArray(baseIndex)[1] > 0L){
				message += "出撃パーティが設定されていないため\n上書きできません。";
			}
			else{
				message += "コピー元が空のため上書きできません。";
			}

			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool res) => {
					// Unity's overloaded == reports a destroyed component as null. The callback
					// may fire after this menu was torn down, so it returns early in that case.
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null)
						return;
					
					_decide = false;

					if(res == true) {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						
						if(_commonDialog != null){
							_commonDialog.Dismiss(true);
							_commonDialog = null;
						}

						ret = false;
					}
					return;
				},
				PanelCommonDialog.TitleType.None,
				title,
				message,
				true,
				false
			);
			
			_commonDialog.SetOKButtonTxt("OK");
		}
		else if(baseIndex == targetIndex){
			// Copying a party onto itself is refused.
			message += "コピー元と上書き先のパーティが同じです。";

			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool res) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null)
						return;
					
					_decide = false;

					if(res == true) {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						
						if(_commonDialog != null){
							_commonDialog.Dismiss(true);
							_commonDialog = null;
						}

						ret = false;
					}
					return;
				},
				PanelCommonDialog.TitleType.None,
				title,
				message,
				true,
				false
			);
			
			_commonDialog.SetOKButtonTxt("OK");
		}
		else if(
			SeqParty._isConquestParty &&
			(
				!DataManager.conquest.GetPartyForm(baseIndex).isEnable ||
				DataManager.conquest.isExpeditionParty(targetIndex)
			)
		){
			// Messages are chosen in priority order: an empty source, then a source without a main
			// formation, then an expedition destination.
			if(!DataManager.conquest.GetPartyForm(baseIndex).isEnable && _partyManager.GetSubMemberArray(baseIndex)[0] == -1) {
				message += "コピー元が空のため上書きできません。";
			}
			else if(DataManager.conquest.GetPartyForm(baseIndex).mainForm[0] <= 0 && _partyManager.GetSubMemberArray(baseIndex)[0] == -1) {
				message += "出撃パーティが設定されていないため\n上書きできません。";
			}
			else if(DataManager.conquest.isExpeditionParty(targetIndex)) {
				message += "上書き先が遠征中の部隊のため\n上書きできません。";
			}
			
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool res) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null)
						return;
					
					_decide = false;

					if(res == true) {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						
						if(_commonDialog != null){
							_commonDialog.Dismiss(true);
							_commonDialog = null;
						}

						ret = false;
					}
					return;
				},
				PanelCommonDialog.TitleType.None,
				title,
				message,
				true,
				false
			);

			_commonDialog.SetOKButtonTxt("OK");
		}
		else{
			// All checks passed. The confirmation names both parties using the same
			// conquest-or-normal party type as the labels in Update.
			string baseName = PartyManager.GetPartyName((PartyManager.PartyType)(SeqParty._isConquestParty ? 1 : 0), baseIndex);
			string targetName = PartyManager.GetPartyName((PartyManager.PartyType)(SeqParty._isConquestParty ? 1 : 0), targetIndex);

			message += "「" + baseName + "」で" + "「" + targetName + "」を上書きします。\n" +	"よろしいですか？";

			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool res) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null)
						return;
					
					// The dialog is dismissed before the result is acted on, so isCommonDialog is
					// false by the time Copy is sent.
					if(_commonDialog != null){
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					}
					
					_decide = false;
					
					if(res == true) {
						_isCopy = true;
						
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						
						// The parent receives the source index first and the destination second;
						// for example, copying party 0 onto party 2 sends {0, 2}.
						int[] indexes = new int[2]{
							baseIndex,
							targetIndex,
						};
						
						_parentObj.SendMessage("Copy",indexes);
					}
					else {
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
						ret = false;
					}
					return;
				},
				PanelCommonDialog.TitleType.None,
				title,
				message,
				true,
				true
			);
			
			// Unlike the error dialogs, this one passes true for its last argument and labels both
			// buttons as yes and no.
			_commonDialog.SetOKButtonTxt("はい");
			_commonDialog.SetCancelButtonTxt("いいえ");
		}

		return ret;
	}

	/// <summary>
	/// If no dialog parent was assigned, it looks one up by name. It creates the dialog prefab only
	/// when none is currently held, so a dialog that is already open is reused.
	/// </summary>
	private void CreateCommonDialog(){
		if(_nullCommonDialog == null){
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		if(_commonDialog == null) {
			GameObject objDlg = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = objDlg.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// Lets callers know whether a dialog is currently held by this menu.
	/// </summary>
	public bool isCommonDialog(){
		return _commonDialog != null;
	}
}
