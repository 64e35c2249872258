using UnityEngine;
using System.Collections.Generic;
using System;


public class SystemWindow : MonoBehaviour
{
	/// <summary>
	/// エラーウィンドウが表示されているか
	/// </summary>
	public static bool isWindowExist {
		// Stays true while a dialog is open or any request is still waiting in the queue, so
		// callers can hold back their own input until the whole chain has been shown.
		get { return _onShow || _windowList.Count > 0; }
	}
	private static Queue<WindowElement> _windowList = new Queue<WindowElement>();
	/// <summary>
	/// Set when the first dialog opens and cleared only when the queue is found empty after a
	/// dialog closes; every later request is queued rather than drawing a second window.
	/// </summary>
	private static bool _onShow = false;

	/// <summary>
	/// ウィンドウを表示するトゥイーン
	/// </summary>
	public UITweener _tweenPanel;
	/// <summary>
	/// ウィンドウのベース
	/// </summary>
	public UISprite _base;
	/// <summary>
	/// メッセージ
	/// </summary>
	public UILabel _message;
	/// <summary>
	/// OK用ボタンのテキスト
	/// </summary>
	public UILabel _okMsg;
	/// <summary>
	/// Cancel用ボタンのテキスト
	/// </summary>
	public UILabel _cancelMsg;
	/// <summary>
	/// ボタンエリアのアンカー
	/// </summary>
	public GameObject _nullButton;
	/// <summary>
	/// items配置用のアンカー
	/// </summary>
	public Transform _nullItems;
	/// <summary>
	/// OKボタン
	/// </summary>
	public UIButton _btnOK;
	/// <summary>
	/// Cancelボタン
	/// </summary>
	public UIButton _btnCancel;

	/// <summary>
	/// 呼び出し元への返事用
	/// </summary>
	Action<bool> _callback;
	/// <summary>
	/// ウィンドウ表示用のWebViewを非表示にしたかどうか
	/// </summary>
	bool _webHide;
	/// <summary>
	/// 選択は行われたかどうか
	/// </summary>
	bool _decided;
	/// <summary>
	/// トゥイーンの再生中かどうか
	/// </summary>
	bool _isPlayingTween;


	void Awake()
	{
		_isPlayingTween = false;
	}


	// Frame update
	void Update()
	{
		// The back key maps to Cancel when that button is shown, otherwise to OK, and it is
		// ignored while the open or close tween runs.
		if (SequenceManager.IsAndroidBack()) {
			if (_isPlayingTween) {
				return;
			}
			if (_btnCancel.cachedGameObject.activeSelf) {
				if (_btnCancel.isEnabled) {
					Cancel();
				}
			}
			else if (_btnOK.cachedGameObject.activeSelf && _btnOK.isEnabled) {
				Execute();
			}
		}
	}


	void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}


	/// <summary>
	/// 文字数を半角計算
	/// </summary>
	/// <returns>半角文字数</returns>
	/// <param name="str">Content</param>
	int CountWidth(string str)
	{
		int length = 0;
		char[] chs = str.ToCharArray();
		foreach (char tmpCh in chs) {
			// Any char above 128 counts as two half-width units, so "aあ" gives 3.
			if (tmpCh > 128) {
				++ length;
			}
			++ length;
		}
		return length;
	}


	/// <summary>
	/// エラーウィンドウのサイズをコンテンツに合わせる 改行対応
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="withButton">If set to <c>true</c> with button.</param>
	void setWindowSize(string message, bool withButton)
	{
		// The longest-line count is never read after this loop; the width comes from the measured
		// text below.
		int maxCount = 10;	// 最低10文字幅
		string[] contents = message.Replace("\\n", "\n").Split('\n');
		foreach (string tmpContent in contents) {
			int wordLength = tmpContent.Length;
			if (maxCount < wordLength) {
				maxCount = wordLength;
			}
		}

		// With a 300 px line, px is 360 and the base is 440 wide, then raised to the 550 minimum;
		// the result always falls between 550 and 850.
		float px = PanelCommonDialog.GetMaxTxtWidth(_message, message) + 60f;
		// Height is one line slot, the label scale plus 5, for each line split on a newline.
		float py = (_message.cachedTransform.localScale.y + 5f) * contents.Length; // _message.cachedTransform.localScale.y == 文字サイズ

		Vector3 baseSize = new Vector3(px + 80, py + 70, 1);
		if (px > baseSize.x) {
			baseSize.x = px;
		}
		if (baseSize.x < 550) {
			baseSize.x = 550;
		}
		if (baseSize.x > 850) {
			baseSize.x = 850;
		}

		if (withButton) {	// ボタンが有れば高さを調整
			baseSize.y += 60;
		}

		_base.cachedTransform.localScale = baseSize;
		_message.lineWidth = (int)px + 60;

		Vector3 anchorPositon = _nullItems.localPosition;	// ベース高さの半分の位置
		anchorPositon.y = baseSize.y / 2f;
		_nullItems.localPosition = anchorPositon;

		Vector3 messagePosition = _message.cachedTransform.localPosition;	// メッセージの高さを調整
		messagePosition.y = -40;
		_message.cachedTransform.localPosition = messagePosition;
		// A literal backslash-n is turned into a line break, as the sizing above also counted it.
		_message.text = message.Replace("\\n", "\n");

		if (withButton) {
			Vector3 buttonPos = _nullButton.transform.localPosition;
			// The buttons sit 40 below the message's top, which is also at -40, past all its
			// lines.
			buttonPos.y = -40 - py - 40;
			_nullButton.transform.localPosition = buttonPos;
		}
	}


	/// <summary>
	/// エラーウィンドウを呼ぶ(他クラス用)
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="message">Message.</param>
	/// <param name="okButton">Ok button.</param>
	/// <param name="cancelButton">Cancel button.</param>
	public static void SetErrorWindow(Action<bool> callback, string message, string okButton, string cancelButton)
	{
		if (!_onShow) {
			// Every window, including the ones made from the queue later, is kept across scene loads.
			GameObject window = Instantiate(Resources.Load("2D/Prefab/System/SystemWindow")) as GameObject;
			window.name = "SystemWindow";
			DontDestroyOnLoad(window);
			SystemWindow win = window.GetComponent<SystemWindow>();
			win.ShowErrorWindow(new WindowElement(callback, message, okButton, cancelButton));
		}
		else {
			_windowList.Enqueue(new WindowElement(callback, message, okButton, cancelButton));
		}
	}


	/// <summary>
	/// エラーウィンドウを閉じてリストを確認する
	/// </summary>
	/// <param name="org">, this.</param>
	public static void CheckNextWindow(SystemWindow org)
	{
		// Clearing the parameter has no effect on the caller's reference.
		org = null;
		if (_windowList.Count > 0) {
			WindowElement nextElem = _windowList.Dequeue();
			GameObject window = Instantiate(Resources.Load("2D/Prefab/System/SystemWindow")) as GameObject;
			window.name = "SystemWindow";
			DontDestroyOnLoad(window);
			SystemWindow win = window.GetComponent<SystemWindow>();
			win.ShowErrorWindow(nextElem);
		}
		else {
			_onShow = false;
		}
	}


	/// <summary>
	/// エラーウィンドウボタン有効時
	/// </summary>
	/// <param name="elem">Window element.</param>
	void ShowErrorWindow(WindowElement elem)
	{
		_onShow = true;
		_callback = elem.callback;

		bool withButton = true;
		// With both labels null the window shows no button, so only the caller or the tween can
		// close it.
		if (elem.okButton == null && elem.cancelButton == null) {
			withButton = false;
		}

		setWindowSize(elem.message, withButton);

		// ボタンが同時に無効になっても構わない
		if (elem.okButton == null) {
			_btnOK.cachedGameObject.SetActive(false);
			// With OK hidden, Cancel moves to the centre; the next branch does the same for OK.
			_btnCancel.cachedTransform.localPosition = Vector3.zero;
		}
		if (elem.cancelButton == null) {
			_btnCancel.cachedGameObject.SetActive(false);
			_btnOK.cachedTransform.localPosition = Vector3.zero;
		}

		if (elem.okButton != null) {
			_btnOK.cachedGameObject.SetActive(true);
			_btnOK.isEnabled = true;
			_okMsg.text = elem.okButton;
		}

		if (elem.cancelButton != null) {
			_btnCancel.cachedGameObject.SetActive(true);
			_btnCancel.isEnabled = true;
			_cancelMsg.text = elem.cancelButton;
		}

		// Scene input stays off until the close tween ends.
		SequenceManager.EnableInput(false);

		_webHide = false;
		// The web view draws over the UI, so it is hidden here and made visible again only if this
		// window hid it.
		GameObject webViewerObj = WebViewer.FindWebViewInstance(null, true);
		if (webViewerObj != null) {
			_webHide = true;
			webViewerObj.SendMessage("SetVisibility", false, SendMessageOptions.DontRequireReceiver);
		}
	}


	/// <summary>
	/// 「はい」を選択した場合。
	/// </summary>
	void Execute()
	{
		// Guards against a button press and the back key both firing in one dialog.
		if (_decided) {
			return;
		}
		_btnOK.isEnabled = false;
		_decided = true;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		if (_callback != null) {
			// The callback runs before the close tween, so it may open another dialog, which is
			// queued while this one is still showing.
			_callback(true);
		}

		_tweenPanel.Play(false);
		_isPlayingTween = true;

		var webViewerObj = WebViewer.FindWebViewInstance(null, false);
		if (webViewerObj != null && _webHide) {
			webViewerObj.SendMessage("SetVisibility", true, SendMessageOptions.DontRequireReceiver);
		}
	}


	/// <summary>
	/// 「いいえ」を選択した場合。
	/// </summary>
	void Cancel()
	{
		if (_decided) {
			return;
		}
		_btnCancel.isEnabled = false;
		_decided = true;

		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		if (_callback != null) {
			_callback(false);
		}

		_tweenPanel.Play(false);
		_isPlayingTween = true;

		var webViewerObj = WebViewer.FindWebViewInstance(null, false);
		if (webViewerObj != null && _webHide) {
			webViewerObj.SendMessage("SetVisibility", true, SendMessageOptions.DontRequireReceiver);
		}
	}


	/// <summary>
	/// Called when the tween ends; the forward direction is opening, the other is closing.
	/// </summary>
	void TweenEventReceiver()
	{
		_isPlayingTween = false;

		if (_tweenPanel.direction == AnimationOrTween.Direction.Forward) {
			SequenceManager.EnableInput(false);
			return;
		}
		
		SequenceManager.EnableInput(true);
		gameObject.SetActive(false);
		UnityEngine.Object.Destroy(gameObject);
		// The next queued dialog is shown only after this one is destroyed.
		CheckNextWindow(this);
	}


	/// <summary>
	/// ウィンドウに表示するデータ用
	/// </summary>
	class WindowElement
	{
		public Action<bool> callback;
		public string message;
		public string okButton;
		public string cancelButton;

		public WindowElement(Action<bool> _cb, string _msg, string _ok, string _cancel) {
			callback = _cb;
			message = _msg;
			okButton = _ok;
			cancelButton = _cancel;
		}
	}
}
