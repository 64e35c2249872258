/*
 * Opens in-game web pages from a menu list. OnSelectMenu turns the number after the last
 * underscore of the pressed object's name into a page type. SelectWebPage creates the web dialog
 * from a prefab on first use, picks title and URL, and shows it. The dialog's callback dismisses
 * it and clears the reference, so the next selection creates a new dialog.
 */
using UnityEngine;
using System;

public class PanelWebLinks : MonoBehaviour {

	//** 変 数 ****************************************************

	/// メニューリスト.
	public UIDraggablePanel _panelMenu;

	PanelWebDialog _webDialog;

	/// Webページタイプ.
	private enum WebPageType
	{
		/// お知らせ.
		Information,
		/// お問い合わせ.
		Inquiry,
		/// 利用規約.
		Agreement,
		/// クレジット.
		Credit,
		/// 権利表記.
		license,
		/// 個数.
		Max,
	}

	//***********************************************************

	void Awake()
	{
		_webDialog = null;
	}

	/// 初期化.
	public void Initialize()
	{
		// Resets the scroll list to its start without the spring animation.
		_panelMenu.DisableSpring();
		_panelMenu.ResetPosition();
	}

	/// Webページ 選択.
	private void SelectWebPage(WebPageType type)
	{
		if(_webDialog == null)
		{
			GameObject obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
			obj.name = "Panel_Web";
			_webDialog = obj.GetComponent<PanelWebDialog>();
		}
		// A type with no case, such as Max, keeps this title and an empty URL.
		string title = "お知らせ";
		string url = string.Empty;
		switch(type) {
		case WebPageType.Information:
			title = "お知らせ";
			url = DataManager.accessor.getWebURL("web/info");
			break;
		case WebPageType.Inquiry:
			title = "お問い合わせ";
			url = DataManager.accessor.getWebURL("web/support/faq");
			break;
		case WebPageType.Agreement:
			title = "利用規約";
			url = DataManager.accessor.getWebURL("web/support/article");
			break;
		case WebPageType.Credit:
			title = "クレジット";
			url = DataManager.accessor.getWebURL("web/support/credit");
			break;
		case WebPageType.license:
			title = "権利表記";
			url = DataManager.accessor.getWebURL("web/support/license");
			break;
		}
		_webDialog.SetWebViewDialog((bool sel) => { 
			// The callback can run after this object is destroyed; Unity's null check then stops
			// it touching the dialog.
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null)
			{
				return;
			}
			if(_webDialog == null)
			{
				return;
			}
			_webDialog.Dismiss(true);
			_webDialog = null;
		}, title, url);
	}

	/// メニュー 選択.
	private void OnSelectMenu(GameObject obj)
	{
		string objName = obj.name;
		string typeText = objName.Substring(objName.LastIndexOf('_') + 1);
		int typeNum = 0;
		// A failed parse leaves 0, so an unreadable suffix opens Information.
		int.TryParse(typeText, out typeNum);
		WebPageType type = (WebPageType)typeNum;

		// SE.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		SelectWebPage(type);
	}
}
