/*
 * Shows an embedded web view filling the screen below an NGUI title bar and handles exchange
 * requests coming from the page. SetWebViewDialog records either a target object and message name
 * or a callback, which OnClose uses to report closing, and then sizes and opens the view. A
 * request reaching CheckWebRequest tears the view down and asks for confirmation. If the present
 * box is over its warning limit it warns first, then runs the exchange on the server, reports the
 * outcome and rebuilds the view from the request parameters. _commonDialog is set while one of
 * these dialogs is open, which also suspends the Android back key.
 */
using UnityEngine;
using System;

public class PanelWebDialog : MonoBehaviour
{
	public Camera					_uiCam;
	public UITweener				_panelTweener;
	public Transform				_nullTopLeft;
	public Transform				_nullBtmRight;
	public UIPanel					_Panel_BG;
	public Transform				_nullTitleTrans;
	public Transform				_titleBarTrans;
	public UIButton					_closeButton;
	public UIButton					_backButton;
	public UIButton					_reloadButton;
	public UILabel					_titleLabel;
	public UILabel					_txtMessage;
	public GameObject				_nullCommonDialog;
	private PanelCommonDialog		_commonDialog;

	private GameObject				_webViewObject;
	private WebViewer				_webViewer;

	private GameObject _target = null;
	private string _function = "";
	private Action<bool> _callback = null;
	private bool _destroyOnDismiss = false;
	public static Vector2	_defaultWindowSize = new Vector2(700f, 550f); /// <summary>デフォルトウィンドウサイズ</summary

	private void Awake()
	{
		_destroyOnDismiss = false;
		_reloadButton.cachedGameObject.SetActive(false);
		_backButton.cachedGameObject.SetActive(false);

		Dismiss();
	}
	
	/// <summary>
	/// 起動時
	/// </summary>
	private void Start()
	{
	}
	
	/// <summary>
	/// アンドロイドの戻るボタン取得
	/// </summary>
	private void Update()
	{
		// The back key goes to page navigation when the back button is shown, otherwise to close,
		// and is ignored while a common dialog is open.
		if (SequenceManager.IsAndroidBack() == true && SequenceManager.GetBlockFlag() == false && _commonDialog == null) {
			if (_backButton.cachedGameObject.activeSelf == true) {
				if (_backButton.isEnabled == true) {
					OnBack(null);
					return;
				}
			}
			else if (_closeButton.cachedGameObject.activeSelf == true) {
				if (_closeButton.isEnabled == true) {
					OnClose(null);
					return;
				}
			}
		}

		// The viewer is polled every frame: a close request from the page closes the dialog, and
		// the back button is shown only when the page can go back.
		if (_webViewer != null) {
			if (_webViewer._closeReq) {
				OnClose(null);
			}
			_backButton.cachedGameObject.SetActive(_webViewer._canGoBack);
		}
	}

	public void SetWebViewDialog(GameObject targetObj, string function, string title, string url)
	{
		_target = targetObj;
		_function = function;
		_callback = null;
		CreateWebViewWindow(title, url);
	}

	public void SetWebViewDialog(Action<bool> callback, string title, string url)
	{
		_target = null;
		_function = string.Empty;
		_callback = callback;
		CreateWebViewWindow(title, url);
	}

	public void Dismiss()
	{
		Dismiss(false);
	}

	public void Dismiss(bool destroy)
	{
		// The viewer is destroyed at once, while the panel itself leaves through its reverse
		// tween.
		_panelTweener.Play(false);
		_destroyOnDismiss = destroy;
		if(_webViewObject != null){
			Destroy(_webViewObject);
			_webViewObject = null;
			_webViewer = null;
		}
	}

	private void OnClose(GameObject button)
	{
		if (_webViewer != null) {
			// Closing is refused while the viewer reports _uzuLoading.
			if (_webViewer._uzuLoading) {
				return;
			}
		}

		// Both notification forms are tried, though SetWebViewDialog sets only one; afterwards the
		// buttons are disabled so further presses and back-key events are ignored, and this method
		// does not dismiss the panel.
		if(_target != null && _function.Length > 0){
			_target.SendMessage(_function);
		}

		if (_callback != null) {
			_callback(false);
		}

		_closeButton.isEnabled = false;
		_backButton.isEnabled = false;

		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
	}

	private void OnBack(GameObject button)
	{
		if(_webViewObject == null){
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		_webViewObject.SendMessage("Back", SendMessageOptions.DontRequireReceiver);
	}

	private void OnReload(GameObject button)
	{
		if(_webViewObject == null){
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		_webViewObject.SendMessage("Reload", SendMessageOptions.DontRequireReceiver);
	}

	private void TweenEventReceiver()
	{
		if (_panelTweener.direction == AnimationOrTween.Direction.Forward) {
		}else{
			// After the reverse tween the object is destroyed if Dismiss(true) asked for it, and
			// otherwise only deactivated.
			if (_destroyOnDismiss == true) {
				_target = null;
				NGUITools.Destroy(gameObject);
			}
			else {
				gameObject.SetActive(false);
			}
		}
	}

	void CreateWebViewWindow(string titleLabel, string url)
	{

		NGUIRootCustom uiroot = GetComponent<NGUIRootCustom>();
		uiroot.CalcUIScale();

		// The view spans a virtual screen that keeps UIRoot's manual height and the device aspect
		// ratio; for a 1920x1080 screen and height 640, tW is 640*1920/1080 = 1137 after integer
		// division.
		int w, h;
		int tH = GetComponent<UIRoot>().manualHeight;
		int tW = tH * Screen.width / Screen.height;
		int baseHeight = tH;

		w = tW;
		h = tH;

		// Layout follows the 68-unit title bar: the title null sits at h/2 - 34 so the bar meets
		// the top edge, and the clip range is 20 units shorter than h.
		_Panel_BG.clipRange	= new Vector4(0, 0, w, h - 20);
		_nullTitleTrans.localPosition = new Vector3(0, h / 2 - 34, 0);
		_titleBarTrans.localScale = new Vector3(w, 68, 1);
		_closeButton.cachedTransform.localPosition = new Vector3(w / 2 - 50 + 10, 0, 0);
		_backButton.cachedTransform.localPosition = new Vector3(-w / 2 + 50, 0, 0);
		

		_titleLabel.text = string.Empty;
		_panelTweener.Reset();
		gameObject.SetActive(true);
		_closeButton.isEnabled = true;
		_txtMessage.enabled = false;

		// Since w equals tW and baseHeight equals tH, left is 0 and top is just the bar height;
		// scaling to pixels with 1080/640 = 1.6875 gives y = 114.75 and height (640 - 68 - 14) *
		// 1.6875 = 941.625.
		int left = (tW - w) / 2;
		int top = (tH - baseHeight) / 2 + 68;

		float scaleW = (float)Screen.width / (float)tW;
		float scaleH = (float)Screen.height / (float)tH;
		float dstX = left * scaleW;
		float dstY = top * scaleH;

		float dstW = w * scaleW;
		float dstH = (baseHeight - 68.0f - 14.0f) * scaleH;
		Rect  displayRect = new Rect (dstX, dstY, dstW, dstH);

		_webViewObject = WebViewer.CreateWebViewInstance(displayRect, url, gameObject);
		_webViewer = _webViewObject.GetComponent<WebViewer>();
		_panelTweener.Play(true);
		_destroyOnDismiss = false;
	}

	void CheckWebRequest(string[] paramData)
	{
		// paramData[0] is the request's key=value parameter string joined by '&', and paramData[1]
		// is the confirmation text, whose backslash-n sequences become line breaks.
		string param = paramData[0];
		string mes = paramData[1];

		// The viewer is destroyed and both buttons disabled while dialogs are up; the cancel and
		// result paths later rebuild it through DisplayWebView(true, param).
		DisplayWebView(false, param);

		_backButton.isEnabled = false;
		_closeButton.isEnabled = false;

		CreateCommonDialog();
		PanelCommonDialog.TitleType type = PanelCommonDialog.TitleType.CommonBase;
		string title = "交換確認";
		string comment = mes.Replace("\\n", "\n");

		_commonDialog.SetCommonDialog((result) => {
			// AssertInfo
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
			// Unity's overloaded == treats a destroyed object as null, so the callback returns if
			// this panel was destroyed while the dialog was open.
			if(this == null)
			{
				return;
			}

			_commonDialog.Dismiss(true);
			_commonDialog = null;

			if (result) {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");

				int presentCnt = DataManager.user.player.presentCnt;
				int checkPresentCnt = SeqMap.presentBoxWarningNum;
				// With more presents than SeqMap.presentBoxWarningNum, an extra warning dialog
				// comes before the exchange.
				if (presentCnt > checkPresentCnt) {
					checkPresentBoxRecommend(param);
				} else {
					ExecWebRequest(param);
				}
			}else{
				_backButton.isEnabled = true;
				_closeButton.isEnabled = true;

				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

				DisplayWebView(true, param);
			}
		}, type, title, comment, true, true);
		_commonDialog.SetOKButtonTxt("はい");
		_commonDialog.SetCancelButtonTxt("いいえ");
	}

	void ExecWebRequest(string param)
	{
		SeqReward.ClearNewCardList();
		string action = "exchange";
		// Only the unescaped type value matters here: "item" switches the wording to items, and
		// any other value or a missing key keeps the default; pairs that do not split into exactly
		// two parts are skipped.
		string[] paramCols = param.Split('&');
		string type = string.Empty;
		string disp = "アルカナ";
		foreach (string paramCol in paramCols) {
			string[] paramColCols = paramCol.Split('=');
			if (paramColCols.Length == 2) {
				if (paramColCols[0] == "type") {
					type = Uri.UnescapeDataString(paramColCols[1]);					
				}				
			}
		}
		if (type == "item") {
			disp = "アイテム";
		}



		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.execGacha((result) => {
			SequenceManager.ShowProgressIcon(false);

			// AssertInfo
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
			if(this == null)
			{
				return;
			}
			
			// Once the server answers, the buttons are enabled again before the result is
			// examined.
			_backButton.isEnabled = true;
			_closeButton.isEnabled = true;

			if (result == DP_RESULT.OK) {
				CreateCommonDialog();
				_commonDialog.SetCommonDialog((ret) => {
					// AssertInfo
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
					if(this == null)
					{
						return;
					}

					_commonDialog.Dismiss(true);
					_commonDialog = null;
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					DisplayWebView(true, param);
				}, PanelCommonDialog.TitleType.None, string.Empty, disp + "がプレゼントボックスに送られました。", true, false);
			}else if(SequenceManager.IsTutorial()){
				throw new Exception("ReturnToTitle");
			}else {
				string errText = string.Empty;
				// ERR_EXCHANGE_FINISHED gets an expiry message; any other failure shows a generic
				// message with the numeric result code appended.
				if (result == DP_RESULT.ERR_EXCHANGE_FINISHED) {
					errText = "交換期限を過ぎているので\n交換できません";
				} else {
					errText = "[D61900]通信に失敗しました[-]\n時間をおいて再度実行してください\n(Err:" + ((int)result) + ")";
				}
				SequenceManager.SetErrorWindow((result2) => {
					// AssertInfo
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
					if(this == null)
					{
						return;
					}

					DisplayWebView(true, param);
				}, errText, "OK", null);
			}
		}, param, action);
	}
	private void CreateCommonDialog()
	{
		// ダイアログ作成
		if (_commonDialog == null){
			//資源から生成
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/" + "Panel_Common_Web") as GameObject);
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}
	void checkPresentBoxRecommend(string param)
	{
		CreateCommonDialog();

		string[] paramCols = param.Split('&');
		string type = string.Empty;
		string disp = "アルカナ";
		foreach (string paramCol in paramCols) {
			string[] paramColCols = paramCol.Split('=');
			if (paramColCols.Length == 2) {
				if (paramColCols[0] == "type") {
					type = Uri.UnescapeDataString(paramColCols[1]);					
				}				
			}
		}
		if (type == "item") {
			disp = "アイテム";
		}
		string mes = "";
		mes = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
		mes += "\n";
		mes += disp + "を獲得すると\n";
		mes += "古いアイテムが失われる可能性があります。\n";
		mes += "\n";
		mes += "プレゼントボックスを整理せずに\n";
		mes += "アルカナを獲得しますか？";

		_commonDialog.SetCommonDialog((sel) => {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
			if(this == null)
			{
				return;
			}

			_commonDialog.Dismiss(true);
			_commonDialog = null;

			// Yes goes straight to the exchange; no restores the buttons and rebuilds the web
			// view.
			if (sel) {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				ExecWebRequest(param);
			} else {
				_backButton.isEnabled = true;
				_closeButton.isEnabled = true;

				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

				DisplayWebView(true, param);
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, mes, true, true);
		_commonDialog.SetOKButtonTxt("はい");
		_commonDialog.SetCancelButtonTxt("いいえ");
	}

	void DisplayWebView(bool enable, string param)
	{
		if (enable == false) {
			if(_webViewObject != null){
				Destroy(_webViewObject);
				_webViewObject = null;
				_webViewer = null;
			}
		}else{
			// shop_id 2 and 4 map to their own web paths and any other value to the default
			// exchange path, and a non-empty page is appended; for example, shop_id=4&page=3 loads
			// the web/exchange2 URL with ?page=3.
			string[] paramCols = param.Split('&');
			string page = string.Empty;
			string shopid = string.Empty;
			foreach (string paramCol in paramCols) {
				string[] paramColCols = paramCol.Split('=');
				if (paramColCols.Length == 2) {
					if (paramColCols[0] == "page") {
						page = Uri.UnescapeDataString(paramColCols[1]);
					}
					if (paramColCols[0] == "shop_id") {
						shopid = Uri.UnescapeDataString(paramColCols[1]);
					}
				}
			}

			string mode = string.Empty;
			if(shopid == "2"){
				mode = "web/casino/shop";
			}else if(shopid == "4"){
				mode = "web/exchange2";
			}else{
				mode = "web/exchange";
			}

			_destroyOnDismiss = false;
			_reloadButton.cachedGameObject.SetActive(false);
			_backButton.cachedGameObject.SetActive(false);
			// Dismiss destroys any remaining viewer and starts the reverse tween, which
			// CreateWebViewWindow then resets and plays forward.
			Dismiss();

			string titleLabel = "交換所";
			string url = DataManager.accessor.getWebURL(mode);

			if(page.Length > 0){
				url = url + "?page=" + page;
			}

			CreateWebViewWindow(titleLabel, url);
		}
	}
}
