/*
 * Shows the player's current students and lets them switch student recruitment on or off, either
 * from friends only or from anyone. Update waits until the texture manager is ready and then calls
 * Initialize once. Initialize reads the recruitment flags from DataManager.user.player and builds
 * one list item per entry in DataManager.teacher.data.studentList. A click on the recruit button
 * opens a confirm panel, and its answer reaches the server through UpdateTeacherRegist. On
 * success, showRegistResult refreshes the buttons, shows a result dialog and sends UpdateRegist to
 * the owner. BringIn and Dismiss slide the panel with its TweenPosition, and one PanelCommonDialog
 * instance is shared by every message dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelTeacherRegist : MonoBehaviour 
{
	/// <summary>
	/// Update waits for IsReady before the first Initialize, and each list item receives this
	/// manager too.
	/// </summary>
	public CardResourceManager _texManager;
	/// <summary>
	/// Set only while the confirm panel exists; the confirm callback clears it, so isOpenWindow
	/// reports whether that panel is showing.
	/// </summary>
	private PanelConfirmTeacherRegist _panelConfirmTeacherRegist;
	public UIGrid _grid;
	/// <summary>
	/// Rebuilt by CreateList, which destroys the old items first; UpdateInfo reinitializes the
	/// items in place without recreating them.
	/// </summary>
	private List<FriendListItem> _itemList;

	private bool _isOpen;
	/// <summary>
	/// Changes as soon as BringIn or Dismiss runs and guards against repeated calls; Awake starts
	/// it true, so a BringIn before the first Dismiss returns early.
	/// </summary>
	private bool _isPanelIn;
	private TweenPosition _myTweener;

	private PanelCommonDialog _commonDialog;
	public GameObject _nullCommonDialog;

	public UILabel _labelStudentNum;
	/// <summary>
	/// Indexed through RegistType: element 0 is the Off button and element 1 is the On button.
	/// </summary>
	public GameObject[] _nullButtonRegist;
	public GameObject _nullOption;
	public UILabel _labelOption;
	

	/// <summary>
	/// _accept and _option hold the current recruitment state; _initRegist and _initOption keep the
	/// values read in Initialize for IsUpdateStatus to compare against.
	/// </summary>
	private bool _accept, _option, _initRegist, _initOption;
	/// <summary>
	/// PlayerPrefs key that ShowTips sets to 1 once its dialog is closed; BringIn shows the tips
	/// while the stored value is 0, and GetInt returns 0 for a missing key.
	/// </summary>
	public static string _playerPrefsTeacherRegistInfo = "TeacherRegistInfo";

	/// <summary>
	/// Upper limit for the option label's scaled printed width, used by UpdateOption.
	/// </summary>
	private readonly float _maxWidth = 170f;

	private bool _isInitialize;
	public bool isOpenWindow()
	{
		if(_panelConfirmTeacherRegist != null)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// True when either flag differs from the snapshot taken in Initialize, e.g. _initRegist false
	/// and _accept true.
	/// </summary>
	public bool IsUpdateStatus()
	{
		if(_initRegist != _accept)
		{
			return true;
		}

		if(_initOption != _option)
		{
			return true;
		}
		return false;
	}
	public bool GetRegist()
	{
		return _accept;
	}
	public bool GetOption()
	{
		return _option;
	}

	/// <summary>
	/// Blocks a second confirm panel until the first panel's callback has run.
	/// </summary>
	private bool _isShowWindow;
	/// <summary>
	/// Receives an UpdateRegist message through SendMessage whenever a recruitment change succeeds.
	/// </summary>
	private GameObject _owner;
	private GameObject _root3D;
	public void SetOwner(GameObject owner)
	{
		_owner = owner;
	}
	public void SetRoot3D(GameObject root3D)
	{
		_root3D = root3D;
	}

	void Awake()
	{
		_isPanelIn = true;
		_myTweener = GetComponent<TweenPosition>();
		
		_itemList = new List<FriendListItem>();
		_isInitialize = false;
	}

	void Update()
	{
		// Runs Initialize once; _isInitialize stops any later frames from rebuilding the list.
		if(_texManager!=null && _texManager.IsReady() && !_isInitialize)
		{
			Initialize();
			_isInitialize = true;
		}
	}

	public void Initialize()
	{
		// Without player data the flags stay false and the buttons are left as they are, but the
		// student list is still built.
		if(DataManager.user != null && DataManager.user.player != null)
		{
			_accept = DataManager.user.player.accept_disciple;
			_option = DataManager.user.player.only_friend_disciple;
			
			_initRegist = DataManager.user.player.accept_disciple;
			_initOption = DataManager.user.player.only_friend_disciple;
			UpdateButtoun();
			UpdateOption();
		}
		CreateList();
	}

	/// <summary>
	/// Destroys the previous items before it adds new ones, so calling it twice never leaves
	/// duplicate rows in the grid.
	/// </summary>
	private void CreateList()
	{
		for(int i = 0; i < _itemList.Count; i++)
		{
			NGUITools.Destroy(_itemList[i].gameObject);
		}
		_itemList.Clear();
		if(DataManager.teacher != null && DataManager.teacher.data != null && DataManager.teacher.data.studentList != null)
		{
			FriendInfo[] studentList = DataManager.teacher.data.studentList;
			for(int i = 0; i < studentList.Length; i++)
			{
				GameObject go = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject);
				FriendListItem item = go.GetComponent<FriendListItem>();
				// Zero-padded index in the name, e.g. i = 7 gives "007_FriendListItem".
				item.name = string.Format("{0:D3}_FriendListItem", i);
				item.Initialize(studentList[i], gameObject, SeqFriend.PageType.TeacherRegist, _texManager, _root3D);
				item.SetNullCharaInfo(_nullCommonDialog);
				_itemList.Add(item);
			}
			// The count label changes only when a student list exists; otherwise it keeps its
			// previous text.
			int currentStudentNum = studentList.Length;
			int maxStudentNum = (int)daTeacher.STUDENT_NUM;
			_labelStudentNum.text = "弟子(" + currentStudentNum + "/" + maxStudentNum + ")";
		}
		_grid.Reposition();
	}

	// 募集ボタンのOn/Off
	public void OnClickRegist()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		showRegistConfirm(!_accept);
	}

	/// <summary>
	/// Exactly one of the two recruit buttons is active, and the option area is shown only while
	/// recruitment is on.
	/// </summary>
	public void UpdateButtoun()
	{
		_nullButtonRegist[(int)RegistType.Off].SetActive(!_accept);
		_nullButtonRegist[(int)RegistType.On].SetActive(_accept);

		_nullOption.SetActive(_accept);
	}

	/// <summary>
	/// Picks the label text from _option, then squeezes the label horizontally to fit. Example:
	/// scale.y 20 and printed width 10 give 200, which is over 170, so scale.x = 20 × 170 / 200 =
	/// 17. A text that fits gets scale.x equal to scale.y.
	/// </summary>
	public void UpdateOption()
	{
		if(_option)
		{
			_labelOption.text = "フレンドから募集";
		}
		else
		{
			_labelOption.text = "誰でも募集";
		}
		Vector3 scale = _labelOption.cachedTransform.localScale;
		Vector2 printSize = _labelOption.font.CalculatePrintedSize(_labelOption.text, true, UIFont.SymbolStyle.None);
		float printWidth = scale.y * printSize.x;
		if(printWidth > _maxWidth)
		{
			scale.x = scale.y * (_maxWidth / printWidth);
		}
		else
		{
			scale.x = scale.y;
		}
		_labelOption.cachedTransform.localScale = scale;			
	}

	public void showRegistConfirm(bool regist)
	{
		// A repeated click while the panel is pending does nothing; the panel's callback resets
		// this flag.
		if(_isShowWindow)
		{
			return;
		}
		_isShowWindow = true;
		if(_panelConfirmTeacherRegist == null)
		{
			GameObject go = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_ConfirmTeacherRegist") as GameObject);
			if(go != null)
			{
				_panelConfirmTeacherRegist = go.GetComponent<PanelConfirmTeacherRegist>();
			}
		}
		if(_panelConfirmTeacherRegist != null)
		{
			_panelConfirmTeacherRegist.Initialize();
			// Cancel leads to the end-recruitment confirmation only when recruitment is on. Friend
			// and Anyone both request recruitment, with the friend-only flag true or false. In
			// every case the panel is dismissed and the reference cleared, so the next call
			// creates a new panel.
			_panelConfirmTeacherRegist.BringIn((PanelConfirmTeacherRegist.ButtunType ret)=>
			{
				// A destroyed Unity object compares equal to null, so the callback stops if this
				// panel was destroyed while the dialog was open.
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null)
				{
					return;
				}
				
				_isShowWindow = false;
				switch(ret)
				{
				case PanelConfirmTeacherRegist.ButtunType.Cancel:
					if(_accept)
					{
						ShowConfirmUnregist();
					}
					break;
				case PanelConfirmTeacherRegist.ButtunType.Friend:
					UpdateTeacherRegist(true, true);
					break;
				case PanelConfirmTeacherRegist.ButtunType.Anyone:
					UpdateTeacherRegist(true, false);
					break;
				}
				_panelConfirmTeacherRegist.Dismiss(true);
				_panelConfirmTeacherRegist = null;
			});
		}
	}

	/// <summary>
	/// Confirming sends UpdateTeacherRegist(false, false); declining plays only the cancel sound
	/// and leaves the state unchanged.
	/// </summary>
	private void ShowConfirmUnregist()
	{
		CreateCommonDialog();
		string text = string.Empty;
		text += "弟子の募集を終了しますか？\n\n";
		text += NGUIFontColorTag.red + "※現在の弟子は解除されません。[-]\n";
		text += NGUIFontColorTag.red + "※募集をやめると弟子から申請が来なくなります。[-]\n";
		_commonDialog.SetCommonDialog((bool ret) =>
		                              {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null)
			{
				return;
			}
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			if(ret)
			{
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				UpdateTeacherRegist(false, false);
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, text, true, true);
		_commonDialog.SetOKButtonTxt("はい");
		_commonDialog.SetCancelButtonTxt("いいえ");
	}

	/// <summary>
	/// Shows the progress icon, then sends accept and friend to the accessor as 1 or 0.
	/// </summary>
	private void UpdateTeacherRegist(bool accept, bool friend)
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.teacherToggleAcceptance((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			// On OK the values now held in DataManager.user.player are used, so showRegistResult
			// receives the stored accept_disciple, not the value that was requested. On failure
			// only an error window with the numeric result appears, and the local flags stay as
			// they were.
			if(res == DP_RESULT.OK)
			{
				_option = DataManager.user.player.only_friend_disciple;
				showRegistResult(DataManager.user.player.accept_disciple, friend);
			}
			else
			{
				string text = "[D61900]ネットワークエラー[-]\n師匠登録に失敗しました。\n再度設定してください。" + "\n(Err: " + (int)res + ")";
                SequenceManager.SetErrorWindow((bool r) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null)
					{
						return;
					}
				}, text, "OK", null);
			}
		}, accept ? 1: 0, friend ? 1: 0);
	}

	/// <summary>
	/// sameRegist tells a change of scope from a fresh start. Example: _accept true and accept true
	/// selects the changed-range message; _accept false and accept true selects the started
	/// message.
	/// </summary>
	public void showRegistResult(bool accept, bool friend)
	{
		CreateCommonDialog();

		bool sameRegist = _accept == accept;
		_accept = accept;

		UpdateButtoun();
		string text = string.Empty;
		if(accept)
		{
			// The option label is refreshed only while recruiting, because UpdateButtoun hides the
			// option area otherwise.
			UpdateOption();
			if(sameRegist)
			{
				text += "募集の範囲を変更しました。";
			}
			else
			{
				text += "弟子の募集を開始しました。";
			}

			// Unity's implicit bool check skips the message when no owner was set or the owner was
			// destroyed.
			if(_owner)
			{
				_owner.SendMessage("UpdateRegist", true);
			}
		}
		else
		{
			text += "弟子の募集を終了しました。";

			if(_owner)
			{
				_owner.SendMessage("UpdateRegist", false);
			}
		}
		_commonDialog.SetCommonDialog((bool ret)=>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null)
			{
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
		}, PanelCommonDialog.TitleType.None, string.Empty, text, true, false);
		_commonDialog.SetOKButtonTxt("OK");
	}

	/// <summary>
	/// Shows rules text with two intervals from the teacher master settings. Either interval stays
	/// 0 if any level of that data is missing, and DataManager.getTimeText formats it.
	/// </summary>
	public void OnClickInfo()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		CreateCommonDialog();

		int teacherResetTime = 0;
		int studentResetTime = 0;
		if(DataManager.teacher != null)
		{
			if(DataManager.teacher.masterData != null)
			{
				if(DataManager.teacher.masterData.setting != null)
				{
					teacherResetTime = DataManager.teacher.masterData.setting.teacher_resetable_nologin_interval;
					studentResetTime = DataManager.teacher.masterData.setting.disciple_resetable_noplay_interval;
				}
			}
		}
			
		string text = string.Empty;
		text += "・師匠登録をしていると" + NGUIFontColorTag.red + "他プレイヤーから師匠申請を受けた場合、自動的に[-]師匠となります。\n";
		text += "・師匠側からは弟子のプレイヤーを選択することはできません。\n";
		text += "・ログインが" + DataManager.getTimeText(teacherResetTime) + "無い場合師弟関係が解除される可能性があります。\n";
		text += "・弟子がクエストを" + DataManager.getTimeText(studentResetTime) + "プレイしていない場合、解除が可能となります";
		_commonDialog.SetCommonDialog((bool ret)=>
		                              {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null)
			{
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
		}, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", text, true, false, PanelCommonDialog.TextAlignment.Left);
		_commonDialog.SetOKButtonTxt("OK");
	}

	/// <summary>
	/// Reuses the existing dialog. Each dialog callback dismisses it and sets the field to null, so
	/// the next call creates a new one.
	/// </summary>
	private void CreateCommonDialog()
	{
		if(_commonDialog == null)
		{
			GameObject go = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			go.name = "Panel_Common";
			_commonDialog = go.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// Shown from BringIn until its OK callback writes 1 under the PlayerPrefs key.
	/// </summary>
	private void ShowTips()
	{
		CreateCommonDialog();
		
		string text = "弟子を募集して師匠になりましょう！師匠になると\n";
		text += NGUIFontColorTag.green;
		text += "・弟子を応援してアイテムをゲット\n";
		text += "・弟子ががんばると精霊石などの報酬をゲット[-]\n";
		text += "などが可能になります。 \n";
		text += NGUIFontColorTag.red + "・詳しい内容は「ヘルプ」で確認ができます。[-]";
		if(_commonDialog)
		{
		_commonDialog.SetCommonDialog((bool sel)=>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null)
			{
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			PlayerPrefs.SetInt(_playerPrefsTeacherRegistInfo, 1);
		}, PanelCommonDialog.TitleType.CommonBase, "師匠について", text, true, false);
		_commonDialog.SetOKButtonTxt("OK");
		}
	}

	/// <summary>
	/// Looks each item's student up again by uid in the current teacher data. info stays null when
	/// the data, the item or its current info is missing, and that null is passed to Initialize.
	/// </summary>
	private void UpdateInfo()
	{
		for(int i = 0; i < _itemList.Count; i++)
		{
			FriendInfo info = null;
			if(DataManager.teacher != null)
			{
				if(DataManager.teacher.data != null)
				{
					if(_itemList[i] != null)
					{
						if(_itemList[i].GetFriendInfo() != null)
						{
							info = DataManager.teacher.data.GetStudentInfo(_itemList[i].GetFriendInfo().uid);
						}
					}
				}
			}			
			_itemList[i].Initialize(info, gameObject, SeqFriend.PageType.TeacherRegist, _texManager, _root3D);
			_itemList[i].SetNullCharaInfo(_nullCommonDialog);
		}
	}

	/// <summary>
	/// Sets the enabled state of each item's buttons, but only for items whose _buttons array is
	/// non-empty.
	/// </summary>
	public void SetListButtonEnabled(bool flag)
	{
		if(_itemList != null)
		{
			if(_itemList.Count > 0)
			{
				for(int i = 0; i < _itemList.Count; i++)
				{
					if(_itemList[i]._buttons != null)
					{
						if(_itemList[i]._buttons.Length > 0)
						{
							for(int j = 0; j < _itemList[i]._buttons.Length; j++)
							{
								_itemList[i]._buttons[j].GetComponent<UIButton>().isEnabled = flag;
							}
							if(_itemList[i]._btnCharaIcon != null) _itemList[i]._btnCharaIcon.isEnabled = flag;
							if(_itemList[i]._buttonTeacher  != null) _itemList[i]._buttonTeacher.GetComponent<UIButton>().isEnabled = flag;
							if(_itemList[i]._movieButton  != null) _itemList[i]._movieButton.GetComponent<UIButton>().isEnabled = flag;
							if(_itemList[i]._btnFavorite  != null) _itemList[i]._btnFavorite.isEnabled = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Slides the panel in, enables input and refreshes the rows from current data. The tips dialog
	/// appears only while the PlayerPrefs flag is 0.
	/// </summary>
	public void BringIn()
	{
		if(_isPanelIn)
		{
			return;
		}
		gameObject.SetActive(true);
		_myTweener.Play(true);
		SetListButtonEnabled(true);
		_isPanelIn = true;
		UpdateInfo();
		_nullButtonRegist[0].GetComponent<UIButton>().isEnabled = true;
		_nullButtonRegist[1].GetComponent<UIButton>().isEnabled = true;
		int showInfo = PlayerPrefs.GetInt(_playerPrefsTeacherRegistInfo);
		if(showInfo == 0)
		{
			ShowTips();
		}
	}

	/// <summary>
	/// Disables input first so nothing can be clicked while the tween plays back;
	/// TweenEventReceiver later deactivates the object.
	/// </summary>
	public void Dismiss()
	{
		if(!_isPanelIn)
		{
			return;
		}
		SetListButtonEnabled(false);
		_nullButtonRegist[0].GetComponent<UIButton>().isEnabled = false;
		_nullButtonRegist[1].GetComponent<UIButton>().isEnabled = false;
		_myTweener.Play(false);
		_isPanelIn = false;
	}

	/// <summary>
	/// When the tween ran in reverse, as after Dismiss, the object is hidden and _isOpen becomes
	/// false; after a forward run _isOpen becomes true.
	/// </summary>
	void TweenEventReceiver()
	{
		if(_myTweener.direction != AnimationOrTween.Direction.Forward)
		{
			_isOpen = false;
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

	private enum RegistType
	{
		Off = 0,
		On = 1,
	}
}
