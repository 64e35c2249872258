/*
 * Runs an options screen whose pages are child panels held in _nullPanels, indexed by OptionType.
 * SelectMenu turns a clicked menu object's name into an OptionType. It may first ask whether to
 * abandon a running download or password setup. ChangeMenu then hides the previous page through
 * RemovePrevPanel, opens the new page (most load their prefab on first use), stores _curType and
 * refreshes the frame highlights. _curType is the shared state read by RemovePrevPanel,
 * SetSelectBase and the busy checks. Name editing validates input, converts it to full-width and
 * sends a rename request, reporting through common dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Kayac.Lobi.SDK;


public class PanelOption : MonoBehaviour
{
	/// <summary>
	/// Page to open on the next Initialize call instead of the top page. Max means none, and
	/// Initialize puts it back to Max after opening it once. Because it is static, it can be set
	/// before this panel exists.
	/// </summary>
	public static OptionType _initialPage = OptionType.Max;

	/// <summary>
	/// The numeric values are indexes into _nullPanels and _menuFrame, and SelectMenu parses them
	/// from the suffix of a menu object's name, so reordering members changes all three mappings.
	/// </summary>
	public enum OptionType
	{
		Scenario,
		CharaList,
		ItemList,
		RecordSetting,
		SoundSetting,
		Help,
		NameChange,
		WebLink,
		OfficialWeb,
		IssueID,
		Download,
		Title,
		Top,
		Max,
	}

	/// <summary>
	/// Page roots indexed by (int)OptionType; the entry at Top is the top page.
	/// </summary>
	public GameObject[] _nullPanels;
	public UISprite[] _menuFrame;
	public UIInput _inputUserName;
	public UIInput _inputHeroName;
	public UIButton _btnChangeName;
	public UIGrid _menuListGrid;
	/// <summary>
	/// Menu entries indexed by OptionType; Awake hides the Title entry.
	/// </summary>
	public GameObject[] _objMenus;
	public GameObject _topTxt;

	public GameObject _nullLeftPages;
	public GameObject _nullCommonDialog;

	private GameObject _parentObj = null;

	/// <summary>
	/// Page currently shown. Help and OfficialWeb open outside this panel, so they leave it at Top.
	/// </summary>
	private OptionType _curType;

    private PanelWebDialog _webDialog;
	private PanelItemList _panelItemList;
	private PanelRecordOption _panelRecordOption;
	private PanelSoundSetting _panelSoundSetting;
	private PanelDownload _panelDownload;
	private PanelIssueID _panelIssueID;
	private PanelScenarioTop _panelScenarioMenu;
	private PanelWebLinks _panelWebLink;

	/// <summary>
	/// Last accepted input text, restored when a field is submitted empty.
	/// </summary>
	private string _tmpUserName;
	private string _tmpHeroName;

	/// <summary>
	/// True once played progress has loaded or SetScenarioReady was called; the Scenario and
	/// CharaList pages skip their network fetch while it is true.
	/// </summary>
	private bool _isScenarioReady;

	private readonly string _selFrame = "main_gui_sel_box_03";
	private readonly string _normalFrame = "main_gui_sel_box_03a";

	// Use this for initialization
	void Awake()
	{
		_parentObj = null;
		_panelItemList = null;
		_panelRecordOption = null;
		_panelSoundSetting = null;
		_panelDownload = null;
		_panelIssueID = null;
		_panelScenarioMenu = null;
		_panelWebLink = null;
		_isScenarioReady = false;

		_curType = OptionType.Top;

		// Hides the Title entry; Reposition then lets the grid close the gap it leaves.
		_objMenus[(int)(OptionType.Title)].SetActive(false);

		_menuListGrid.Reposition();
	}

	void Start()
	{
		_inputHeroName.text = DataManager.user.player.heroName;
		_inputUserName.text = DataManager.user.player.name;

		// Seeds the fallbacks used by OnSubmitUser and OnSubmitHero with the stored names.
		_tmpUserName = _inputUserName.text;
		_tmpHeroName = _inputHeroName.text;
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void Initialize(GameObject parentObj)
	{
		_parentObj = parentObj;

		gameObject.SetActive(true);

		// Keeps the page open before this call so a Scenario page can be reopened below after the
		// reset to Top.
		OptionType prevType = _curType;

		_curType = OptionType.Top;

		// Only the root at the Top index stays active, together with the top text.
		for(int i = 0; i < _nullPanels.Length; i++)
		{
			if(i == (int)_curType)
			{
				_nullPanels[i].SetActive(true);
				_topTxt.SetActive(true);
			}
			else { _nullPanels[i].SetActive(false); }
		}

		if(_initialPage != OptionType.Max)
		{
			// A requested initial page wins over reopening Scenario and is used only once.
			ChangeMenu(_initialPage);
			_initialPage = OptionType.Max;
		}
		else
		{
			if(prevType== OptionType.Scenario)
			{
				_topTxt.SetActive(false);

				SetScenarioMenu();
				_curType = OptionType.Scenario;
			}
		}

		SetSelectBase();
	}

	public void HideLeftPages(bool hide)
	{
		_nullLeftPages.SetActive(!hide);
	}

	public void SetScenarioReady()
	{
		_isScenarioReady = true;
	}

	public bool IsScenarioReady()
	{
		return _isScenarioReady;
	}

	private void SetSelectBase()
	{
		// The frame whose index equals _curType's value gets the selected sprite and every other
		// frame gets the normal one; MakePixelPerfect resizes each frame to its new sprite.
		for(int i = 0; i < _menuFrame.Length; i++)
		{
			if(i == (int)_curType)
			{
				_menuFrame[i].spriteName = _selFrame;
			}
			else
			{
				_menuFrame[i].spriteName = _normalFrame;
			}

			_menuFrame[i].MakePixelPerfect();
		}
	}

	private bool isValidName(string name)
	{
		// 全半角空白が入っていないことを確認します
		string replaced = name.Replace(" ", string.Empty);
		// Strips half-width and full-width spaces so a name made only of spaces counts as empty.
		replaced = replaced.Replace("　", string.Empty);
		if (replaced.Length <= 0 || name.Length > 6)
		{
			// 不正な文字列、あるいは空の文字列が入力されている場合
			return false;
		}
		return true;
	}

	public void ReqNameChange()
	{
		// Converting before the comparison makes a half-width retype of the current name count as
		// unchanged.
		_inputUserName.text = _inputUserName.text.ToZenkaku();
		_inputHeroName.text = _inputHeroName.text.ToZenkaku();

		// With nothing changed there is no sound and no request, and the button stays enabled.
		if(DataManager.user.player.heroName == _inputHeroName.text && DataManager.user.player.name == _inputUserName.text)
		{
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// The button stays disabled until the error dialog closes or a successful response
		// arrives.
		_btnChangeName.isEnabled = false;
		if(!isValidName(_inputHeroName.text) || !isValidName(_inputUserName.text))
		{
			SetNameErrorDialog(true);
			return;
		}

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.playerRename((DP_RESULT result) =>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			// Unity's overloaded equality makes a destroyed component compare equal to null, so
			// the callback stops if the panel was destroyed during the request.
			if(this == null) {  return; }

			SequenceManager.ShowProgressIcon(false);

			// 失敗時の処理
			if(result != DP_RESULT.OK)
			{
				// On failure both fields go back to the stored names.
				_inputUserName.text = DataManager.user.player.name;
				_inputHeroName.text = DataManager.user.player.heroName;

				// A server-side invalid-name result shows the name-rules message; any other
				// failure shows the generic error.
				SetNameErrorDialog(result == DP_RESULT.ERR_USER_INVALID_NAME);

				return;
			}
			// The local player data is updated only after the server accepts the rename.
			DataManager.user.player.name = _inputUserName.text;
			DataManager.user.player.heroName = _inputHeroName.text;

			string Msg = "ユーザー名を『"+_inputUserName.text+"』\n";
			Msg += "主人公名を『"+_inputHeroName.text+"』に変更しました！";
			SetCommonDialog(Msg);

			// Lobi連携
			LobiCoreAPIBridge.UpdateUserName(this.name, "DummyLobiSignupWithBaseNameCallback", _inputUserName.text);

			_btnChangeName.isEnabled = true;
		}, _inputUserName.text ,_inputHeroName.text);
	}

	// UnityでILしか生成しないため、Lobi側から呼び出されるメソッドは定義しておかないというエラーがでないように
	// しておく。
	private void DummyLobiSignupWithBaseNameCallback(string message)
	{
	}

	private void SetScenarioMenu()
	{
		// The scenario panel is created once under its page root and reused on later visits.
		if( _panelScenarioMenu == null)
		{
			GameObject obj = NGUITools.AddChild(_nullPanels[(int)OptionType.Scenario], Resources.Load("2D/Prefab/Scenario/PanelScenarioTop") as GameObject);
			_panelScenarioMenu = obj.GetComponent<PanelScenarioTop>();
		}

		// Played progress is fetched until a request succeeds. The scenario panel is shown and
		// initialized only after a successful fetch, so it always sees _isScenarioReady as true.
		if(!_isScenarioReady)
		{
			SequenceManager.ShowProgressIcon(true);

			DataManager.accessor.getUserPlayedProgress((DP_RESULT res) =>
			{
				SequenceManager.ShowProgressIcon(false);

				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null) {  return; }

				if(res != DP_RESULT.OK)
				{
					// A failed fetch returns the screen to the top state, so the Scenario entry is
					// no longer highlighted.
					_topTxt.SetActive(true);
					_curType = OptionType.Top;
					SetSelectBase();
					return;
				}

				_isScenarioReady = true;
				_nullPanels[(int)OptionType.Scenario].SetActive(true);
				_panelScenarioMenu.Initialize(_parentObj,_isScenarioReady);
			});
		}
		else
		{
			_nullPanels[(int)OptionType.Scenario].SetActive(true);
			_panelScenarioMenu.Initialize(_parentObj,_isScenarioReady);
		}
	}

	private void SetCharaMenu()
	{
		// Same progress fetch as the scenario page. The parent then switches to the
		// character scenario view instead of this panel showing a page.
		if(!_isScenarioReady)
		{
			SequenceManager.ShowProgressIcon(true);

			DataManager.accessor.getUserPlayedProgress((DP_RESULT res) =>
			{
				SequenceManager.ShowProgressIcon(false);

				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null) {  return; }

				if(res != DP_RESULT.OK)
				{
					_topTxt.SetActive(true);
					_curType = OptionType.Top;
					SetSelectBase();
					return;
				}

				_isScenarioReady = true;
				// The parent shows the character view through SendMessage; this panel's CharaList
				// root is never activated.
				_parentObj.SendMessage("SelectScenario",PanelScenario.ScenarioType.Character);
			});
		}
		else
		{
			_parentObj.SendMessage("SelectScenario",PanelScenario.ScenarioType.Character);
		}
	}

	private void SetItemList()
	{
		_nullPanels[(int)OptionType.ItemList].SetActive(true);

		if(_panelItemList == null)
		{
			GameObject obj = NGUITools.AddChild(_nullPanels[(int)OptionType.ItemList], Resources.Load("2D/Prefab/Option/Panel_ItemList") as GameObject);
			_panelItemList = obj.GetComponent<PanelItemList>();
		}

		_panelItemList.InitItemList();
	}

	private void SetRecordSetting()
	{
		_nullPanels[(int)OptionType.RecordSetting].SetActive(true);

		_curType = OptionType.RecordSetting;

		// Initialize runs only when the panel is first created, not on every visit.
		if( _panelRecordOption == null)
		{
			GameObject obj = NGUITools.AddChild(_nullPanels[(int)OptionType.RecordSetting], Resources.Load("2D/Prefab/Option/PanelRecordSetting") as GameObject);
			_panelRecordOption = obj.GetComponent<PanelRecordOption>();
			_panelRecordOption.Initialize(gameObject);
		}
	}

	private void SetSoundSetting()
	{
		_nullPanels[(int)OptionType.SoundSetting].SetActive(true);

		_curType = OptionType.SoundSetting;

		if( _panelSoundSetting == null)
		{
			GameObject obj = NGUITools.AddChild(_nullPanels[(int)OptionType.SoundSetting], Resources.Load("2D/Prefab/Option/PanelSoundSetting") as GameObject);
			_panelSoundSetting = obj.GetComponent<PanelSoundSetting>();
		}
	}

	private void SetHelp()
	{
        if (_webDialog == null)
        {
            // Instantiated without a parent, so the web dialog sits outside this panel's
            // hierarchy.
            GameObject obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
            obj.name = "Panel_Web";
            _webDialog = obj.GetComponent<PanelWebDialog>();
        }

        string WebTitle = "ヘルプ";
        string url = DataManager.accessor.getWebURL("web/help");
        
        _webDialog.SetWebViewDialog((bool sel) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if(this == null) {  return; }

            if (_webDialog == null)
            {
                return;
            }
            _webDialog.Dismiss(true);
            // Clearing the reference makes the next Help visit build a fresh dialog.
            _webDialog = null;
        }, WebTitle, url);
	}

	private void SetWebLinkList()
	{
		_nullPanels[(int)OptionType.WebLink].SetActive(true);
		_curType = OptionType.WebLink;

		if( _panelWebLink == null)
		{
			GameObject obj = NGUITools.AddChild(_nullPanels[(int)OptionType.WebLink], Resources.Load("2D/Prefab/Option/Panel_WebPageList") as GameObject);
			_panelWebLink = obj.GetComponent<PanelWebLinks>();
		}

		_panelWebLink.Initialize();
	}

	private void SetDownload()
	{
		_nullPanels[(int)OptionType.Download].SetActive(true);

		if(_panelDownload == null)
		{
			GameObject obj = NGUITools.AddChild(_nullPanels[(int)OptionType.Download], Resources.Load("2D/Prefab/Option/PanelDownload") as GameObject);

			_panelDownload = obj.GetComponent<PanelDownload>();
		}

		// The first-time explanation appears only while the download-read flag is unset.
		if(!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_DATA_DOWNLOAD))
		{
			// 初回説明
			FirstDesc.ShowFirstDesc(()=>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null) {  return; }
			}, eFirstDescID.DATA_DOWNLOAD, _nullCommonDialog, false);
		}
	}

	private void SetIssueID()
	{
		_nullPanels[(int)OptionType.IssueID].SetActive(true);

		if( _panelIssueID == null)
		{
			GameObject obj = NGUITools.AddChild(_nullPanels[(int)OptionType.IssueID], Resources.Load("2D/Prefab/Option/PanelIssueID") as GameObject);
			_panelIssueID = obj.GetComponent<PanelIssueID>();
		}

		_panelIssueID.Initialize();
	}

	private void RemovePrevPanel(OptionType type)
	{
		// Pages in the listed set replace the whole top page. Any other target (Scenario,
		// CharaList, Help, OfficialWeb, Title) keeps the top page root visible but hides the top
		// text.
		if(_curType == OptionType.Top)
		{
			if(type == OptionType.ItemList || type == OptionType.RecordSetting || type == OptionType.SoundSetting
			|| type == OptionType.NameChange || type == OptionType.IssueID || type == OptionType.Download
			|| type == OptionType.WebLink)
			{
				_nullPanels[(int)OptionType.Top].SetActive(false);
			}
			else
			{
				_topTxt.SetActive(false);
			}
		}
		else
		{
			// Leaving a non-top page always deactivates its root first.
			_nullPanels[(int)_curType].SetActive(false);

			if(type == OptionType.ItemList || type == OptionType.RecordSetting || type == OptionType.SoundSetting
			|| type == OptionType.NameChange || type == OptionType.IssueID || type == OptionType.Download
			|| type == OptionType.WebLink)
			{
				_nullPanels[(int)OptionType.Top].SetActive(false);
			}
			else
			{
				_nullPanels[(int)OptionType.Top].SetActive(true);
				_topTxt.SetActive(false);
			}
		}
	}

	public bool IsOnDownload()
	{
		// _panelDownload is not null whenever _curType is Download because SetDownload creates it,
		// and && skips the access otherwise.
		return _curType == OptionType.Download && _panelDownload.onDownload;
	}

	public bool IsSettingPassword()
	{
		return _curType == OptionType.IssueID && _panelIssueID.IsInProgress();
	}

	private IEnumerator WaitFrame(Action<bool> callback)
	{
		// Polls once per frame until no asset-bundle load requests remain, then reports false so
		// the caller changes page.
		while(0 < AssetBundleManager.Get().GetLoadRequestNum())
		{
			yield return new WaitForEndOfFrame();
		}
		callback(false);
	}

	public void CheckDownloadCancel(Action<bool> callback)
	{
		GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();

		string Msg = "一括ダウンロードを中断しますか？\n";
		Msg += "※中断しても途中から再開できます。\n";

		panel.SetCommonDialog((bool res)=>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {  return; }

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss(true); panel=null;
			// A true result keeps the download running and the current page.
			if(res)
			{
				callback(true);
			}
			else
			{
				// On the other button the download panel's Download is called, and the menu change
				// waits in WaitFrame for pending loads.
				_panelDownload.Download();
				StartCoroutine(WaitFrame(callback));
			}
		},PanelCommonDialog.TitleType.None,string.Empty,Msg,true,true);

		panel.SetOKButtonTxt("続ける");
		panel.SetCancelButtonTxt("中断する");
	}

	public void CheckIssueIDCancel(Action<bool> callback)
	{
		GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();

		string Msg = "パスワードの設定が完了していませんが\n";
		Msg += "よろしいですか？";

		panel.SetCommonDialog((bool res)=>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {  return; }

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss(true); panel=null;
			if(res)
			{
				// Confirming cancels the issue first; the result is then passed on, and only true
				// lets SelectMenu change page.
				_panelIssueID.CancelIssue();
			}
			callback(res);
		},PanelCommonDialog.TitleType.None,string.Empty,Msg,true,true);

		panel.SetOKButtonTxt("はい");
		panel.SetCancelButtonTxt("いいえ");
	}

	public void SelectMenu(GameObject obj)
	{
		// The index is the text after the last underscore; for "Menu_3" it is 3 (RecordSetting). A
		// suffix that fails to parse leaves idx at 0, which is Scenario.
		string[] menuName = obj.name.Split('_');

		int idx;

		int.TryParse(menuName[menuName.Length-1],out idx);

		OptionType selectType = (OptionType)idx;
		// Re-selecting the page already shown does nothing.
		if(_curType == selectType) { return; }

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// A running download or password setup must be confirmed before leaving; each dialog calls
		// ChangeMenu only on its own leave answer.
		if(IsOnDownload())
		{
			CheckDownloadCancel((bool ret)=>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null) {  return; }
				if(!ret)
				{
					ChangeMenu(selectType);
				}
			});
		}
		else if(IsSettingPassword())
		{
			CheckIssueIDCancel((bool ret) =>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if(this == null) {  return; }
				if(ret)
				{
					ChangeMenu(selectType);
				}
			});
		}
		else
		{
			ChangeMenu(selectType);
		}
	}

	public void UnsupportedLobiRec()
	{
		GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();

		string Msg = "録画機能対象外の端末のため、\n";
		Msg += "使用することが出来ません。";

		panel.SetCommonDialog((bool res)=>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {  return; }

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss(true); panel=null;
		},PanelCommonDialog.TitleType.None,string.Empty,Msg,true,false);

		panel.SetOKButtonTxt("OK");
	}

	private void ChangeMenu(OptionType nextMenu)
	{
		// The previous page must be hidden while _curType still names it, so this runs before any
		// Set method changes _curType.
		RemovePrevPanel(nextMenu);

		switch( nextMenu )
		{
			case OptionType.Scenario :
                SetScenarioMenu();
				break;
			case OptionType.CharaList :
				SetCharaMenu();
				break;
			case OptionType.ItemList :
				SetItemList();
				break;
			case OptionType.RecordSetting :
				SetRecordSetting();
				break;
			case OptionType.SoundSetting :
				SetSoundSetting();
				break;
			case OptionType.Help :
				SetHelp();
                // Help opens as a separate dialog, so the selection stays on Top.
                _curType = OptionType.Top;
				break;
			case OptionType.NameChange :
				_nullPanels[(int)nextMenu].SetActive(true);
				break;
			case OptionType.WebLink:
				SetWebLinkList();
				break;
			case OptionType.OfficialWeb :
				Application.OpenURL("http://official.example/members/");
				// Nothing opens inside this panel, so the top text and Top selection are restored.
				_topTxt.SetActive(true);
				_curType = OptionType.Top;
				break;
			case OptionType.IssueID :
				SetIssueID();
				break;
			case OptionType.Download :
				SetDownload();
				break;
			case OptionType.Title:
				// Fades the music over half a second while switching to the title sequence.
				SoundManager.GetBgmPlayer().FadeOut(0.5f);
				SequenceManager.ChangeSequence("TitleTop");
				break;
		}

		// Help and OfficialWeb already set _curType to Top above; every other case records the new
		// page here.
		if(nextMenu != OptionType.OfficialWeb
        && nextMenu != OptionType.Help)
		{
			_curType = nextMenu;
		}


		SetSelectBase();
	}

	private void SetNameErrorDialog(bool isInvalidName)
	{
		GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();

		string message;
		if (isInvalidName)
		{
			// 不正な名前を入力
			message = "入力された名前は、使用できません。\n※名前は最大６文字です。絵文字や\n特殊な文字は、使用できません。";
		}
		else
		{
			// 多分通信障害
			message = "エラーが発生しました。\nもう一度設定してください。";
		}

		panel.SetCommonDialog((bool ret)=>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {  return; }

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss(true); panel=null;

			// On close, only a field that still fails validation is reset to its stored name, so
			// valid edits survive a server error.
			if(!isValidName(_inputHeroName.text))
			{
				_inputHeroName.text = DataManager.user.player.heroName;
			}
			if(!isValidName(_inputUserName.text))
			{
				_inputUserName.text = DataManager.user.player.name;
			}
			// Re-enables the button that ReqNameChange disabled before validating.
			_btnChangeName.isEnabled = true;

		},PanelCommonDialog.TitleType.None,string.Empty,message,true,false);

		panel.SetOKButtonTxt("OK");
	}

	private void SetCommonDialog(string msg)
	{
		GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();

		panel.SetCommonDialog((bool ret)=>
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {  return; }

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss(true); panel=null;
		},PanelCommonDialog.TitleType.None,string.Empty,msg,true,false);

		panel.SetOKButtonTxt("OK");
	}

	private void OnSubmitUser(string inputTxt)
	{
		// An empty submit restores the last accepted text.
		if(string.IsNullOrEmpty(inputTxt))
		{
			_inputUserName.text = _tmpUserName;
		}
		else
		{
			// Non-empty input is converted to full-width and becomes the new fallback.
			inputTxt = inputTxt.ToZenkaku();

			_inputUserName.text = inputTxt;
			_tmpUserName = inputTxt;
		}
	}

	private void OnSubmitHero(string inputTxt)
	{
		// Same handling as OnSubmitUser, for the hero name field.
		if(string.IsNullOrEmpty(inputTxt))
		{
			_inputHeroName.text = _tmpHeroName;
		}
		else
		{
			inputTxt = inputTxt.ToZenkaku();

			_inputHeroName.text = inputTxt;
			_tmpHeroName = inputTxt;
		}
	}

	public bool IsSomeEffect()
	{
		bool bRet = false;
		// True only when the item list has been created and reports fever time.
		if(_panelItemList != null && _panelItemList.IsShowFeverTime())
		{
			bRet = true;
		}

		return bRet;
	}
}
