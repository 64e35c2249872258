/*
 * Shows a modal recording-settings panel with two pairs of mutually exclusive choices: full record
 * versus story excluded, and with versus without commentary. The choices are restored from
 * PlayerPrefs and saved back there. SetDialog loads the saved choices, activates the panel and
 * plays its tween forward, while Dismiss plays the tween in reverse. When the tween ends,
 * TweenEventReceiver either enables OK and Cancel or hides the panel and optionally destroys it.
 * OK starts recording through the record wrapper and Cancel stops a running recording; either one
 * sends a message to the target object at most once per opening, and the Android back key maps
 * onto them while no tween is playing.
 */
using UnityEngine;
using System;

/// <summary>
/// パネルRecordSetting
/// </summary>
public class PanelRecordSetting : MonoBehaviour
{

	/// <summary> Panel_Record_Setting に付けられているTweenのゲームオブジェクト </summary>
	public GameObject _nullPanel = null;
	public UISprite _fadeBG = null;
	public Collider _touchBlock = null;

	public Transform _nullButtons;
	public UIButton _buttonOK;
	public UIButton _buttonCancel;
	public UIButton _buttonFullRecord;
	public UIButton _buttonExceptStory;
	public UIButton _buttonCommentary;
	public UIButton _buttonNoCommentary;
	public UILabel _fullRecordTxt;
	public UILabel _exceptStoryTxt;
	public UILabel _commentaryTxt;
	public UILabel _noCommentaryTxt;

	// 一覧表示
	public Transform	_nullScrollTxtBox;
	public Transform	_txtBase;

	/// <summary> ボタン画像 </summary>
	private readonly string[] _spriteName = new string[] { "gui_button01", "gui_button01a" };
	/// <summary> カラー </summary>
	private readonly Color _colDisable   = new Color(0.19f, 0.07f, 0.0f, 1.0f);
	private readonly Color _colEnable = new Color(0.23f, 0.23f, 0.23f, 1.0f);
				
	/// <summary>
	/// Fetched from DataManager.record in Awake; OK starts recording and Cancel stops it through
	/// this wrapper.
	/// </summary>
	private RecWrapper	_reqWrapper	= null;

	/// <summary>MapTextureManager</summary>
	private MapTextureManager			_texManager = null;
	private UITweener _panelTweener = null;
	private GameObject _target = null;
	private Action<bool> _callback = null;
	private SimpleTexBanner _texBanner = null;
	private string _okButtonTxt = "";
	private string _cancelButtonTxt = "";
	private bool _androidBackCancel = true;
	private bool _destroyOnDismiss = false;
	/// <summary>
	/// Set by the first OK or Cancel after SetDialog, so repeated clicks or back presses cannot
	/// send a second result.
	/// </summary>
	private bool _decided = false;
	/// <summary>
	/// True from SetDialog or Dismiss until TweenEventReceiver runs; Update ignores the back key
	/// meanwhile.
	/// </summary>
	private bool _isPlayingTween = false;
	private bool _isFullRecord = false;
	private bool _isCommentary = false;
	private bool _isExceptStory = false;
	public static Vector2	_defaultWindowSize = new Vector2(700f, 550f); /// <summary>デフォルトウィンドウサイズ</summary
	
	private void Awake()
	{
		_destroyOnDismiss = false;
		_decided = false;
		_panelTweener = _nullPanel.GetComponent<UITweener>();
		_texBanner = null;
		_okButtonTxt = "OK";
		_cancelButtonTxt = "CANCEL";
		_isFullRecord = true;
		_isExceptStory = false;
		_isCommentary = false;
		_androidBackCancel = true;
		_isPlayingTween = false;
		_reqWrapper = DataManager.record.getRecWrapper();
		// Awake ends with Dismiss, so the panel starts with its reverse tween playing and OK and
		// Cancel disabled until SetDialog opens it.
		Dismiss();
	}
	
	/// <summary>
	/// アンドロイドの戻るボタン取得
	/// </summary>
	private void Update()
	{
		if (SequenceManager.IsAndroidBack() == true && SequenceManager.GetBlockFlag() == false
				&& _nullPanel.activeSelf == true && _isPlayingTween == false) {
			// Back means Cancel whenever the cancel button is shown and _androidBackCancel is set;
			// if Cancel is shown but disabled, the press does nothing rather than falling through
			// to OK.
			if (_buttonCancel.cachedGameObject.activeSelf == true && _androidBackCancel == true) {
				if (_buttonCancel.isEnabled == true) {
					Cancel();
				}
			}
			else {
				if (_buttonOK.cachedGameObject.activeSelf == true && _buttonOK.isEnabled == true) {
					OK();
				}
			}
		}
	}
	
	/// <summary>
	/// フェードイン・アウト指定
	/// </summary>
	public void EnableFadeBG(bool enable)
	{
		_fadeBG.enabled = enable;
	}
	
	/// <summary>
	/// CommonDialog_back_flashのTweenを行うかを設定する
	/// </summary>
	public void EnableTweener(bool flag)
	{
		if (flag == true) {
			_panelTweener.Reset();
		}
		else {
			// With tweening switched off, the panel's scale is forced to one so it shows at full
			// size without the tween.
			Vector3	scale = _nullPanel.transform.localScale;
					scale = Vector3.one;
			_nullPanel.transform.localScale = scale;
		}
		
		_panelTweener.enabled = flag;
	}
	
	public void SetDialog(GameObject targetObj)
	{

		_texManager = null;
		_target = targetObj;
		_callback = null;
		_isFullRecord = false;
		_isCommentary = false;
		_isExceptStory = false;

		// GetInt returns 0 for a missing key, so only a stored 1 selects story-excluded or
		// commentary, and 0 or 2 select the other option; the false argument restores the choice
		// without the touch sound, and each call writes the value back.
		int settingDramaMode = PlayerPrefs.GetInt("RecordDramaCut");
		int settingCommentary = PlayerPrefs.GetInt("RecordWithCommentary");

		if (settingDramaMode == 1)
		{
			ExceptStory(false);
		}
		else
		{
			FullRecord(false);
		}

		if (settingCommentary == 1)
		{
			Commentary(false);
		}
		else
		{
			NoCommentary(false);
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_nullPanel.SetActive(true);
		// Cleared on every opening so that exactly one later OK or Cancel is accepted.
		_decided = false;
		_fadeBG.enabled = true;
		_touchBlock.enabled = true;
		_panelTweener.Play(true);
		_destroyOnDismiss = false;
		_isPlayingTween = true;
	}
	
	public void Dismiss()
	{
		Dismiss(false);
	}

	public void Dismiss(bool destroy)
	{
		// Both buttons stay disabled until a forward tween finishes and TweenEventReceiver enables
		// them again.
		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;
		_fadeBG.enabled = false;
		_panelTweener.Play(false);
		_destroyOnDismiss = destroy;
		_isPlayingTween = true;
	}

	public bool IsDialogClosed()
	{
		return (!_nullPanel.activeSelf);
	}

	private void OK()
	{
		if (_decided == true) {
			return;
		}
		
		_decided = true;

		// Only the commentary choice is passed here; the story choice is left to callers through
		// isExceptStory, isFullRecord or the saved preference.
		_reqWrapper.StartRecoding(_isCommentary, 2);
		DataManager.record.isStarted = true;

		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;

		// The target receives RecordStart by SendMessage; this method does not dismiss the panel
		// itself.
		if (_target != null) {
			_target.SendMessage("RecordStart");
		}
	}

	private void Cancel()
	{
		if (_decided == true) {
			return;
		}
		
		_decided = true;

		// Only a recording that is already running is stopped and has its progress cleared before
		// RecordCancel is sent.
		if(_reqWrapper.isRecording())
		{
			_reqWrapper.StopRecoding();
			DataManager.record.ClearProgress();
		}

		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;

		if (_target != null) {
			_target.SendMessage("RecordCancel");
		}
	}
	
	public bool isFullRecord()
	{
		return _isFullRecord;
	}

	public bool isExceptStory()
	{
		return _isExceptStory;
	}

	public bool isCommentary()
	{
		return _isCommentary;
	}

	/// <summary>
	/// The parameterless overloads play the touch sound; SetDialog uses the bool forms with false
	/// to restore saved choices silently.
	/// </summary>
	private void FullRecord()
	{
		FullRecord(true);
	}

	private void ExceptStory()
	{
		ExceptStory(true);
	}

	private void Commentary()
	{
		Commentary(true);
	}

	private void NoCommentary()
	{
		NoCommentary(true);
	}

	private void FullRecord(bool isSE)
	{
		if (isSE)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}

		// The chosen option's button is disabled and the other enabled, so each pair behaves like
		// a radio button; RecordDramaCut stores 2 for full record and 1 for story excluded.
		_buttonFullRecord.isEnabled   = false;
		_buttonExceptStory.isEnabled  = true;
		_exceptStoryTxt.color = _colEnable;
		_fullRecordTxt.color = _colDisable;

		_isFullRecord = true;
		_isExceptStory = false;

		PlayerPrefs.SetInt("RecordDramaCut", 2);
	}

	private void ExceptStory(bool isSE = true)
	{
		if (isSE)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}

		_buttonFullRecord.isEnabled   = true;
		_buttonExceptStory.isEnabled  = false;
		_exceptStoryTxt.color = _colDisable;
		_fullRecordTxt.color = _colEnable;

		_isFullRecord = false;
		_isExceptStory = true;

		PlayerPrefs.SetInt("RecordDramaCut", 1);
	}

	private void Commentary(bool isSE = true)
	{
		if (isSE)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}

		// RecordWithCommentary stores 1 for commentary and 2 for none, which matches the check in
		// SetDialog.
		_buttonCommentary.isEnabled   = false;
		_buttonNoCommentary.isEnabled  = true;
		_commentaryTxt.color = _colDisable;
		_noCommentaryTxt.color = _colEnable;

		_isCommentary = true;

		PlayerPrefs.SetInt("RecordWithCommentary", 1);
	}

	private void NoCommentary(bool isSE = true)
	{
		if (isSE)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}

		_buttonCommentary.isEnabled   = true;
		_buttonNoCommentary.isEnabled  = false;
		_commentaryTxt.color = _colEnable;
		_noCommentaryTxt.color = _colDisable;

		_isCommentary = false;

		PlayerPrefs.SetInt("RecordWithCommentary", 2);
	}
	
	private void TweenEventReceiver()
	{
		_isPlayingTween = false;

		// Forward direction means the opening tween finished, so only buttons whose objects are
		// active get enabled.
		if (_panelTweener.direction == AnimationOrTween.Direction.Forward) {
			if (_buttonOK.cachedGameObject.activeSelf == true) {
				_buttonOK.isEnabled = true;
			}
			if (_buttonCancel.cachedGameObject.activeSelf == true) {
				_buttonCancel.isEnabled = true;
			}
		}
		else {
			// Reverse direction means closing finished: the panel, fade and touch blocker are
			// switched off. If destroy was requested the whole object is destroyed; otherwise the
			// button texts and the back-key setting return to their defaults for the next opening.
			_nullPanel.SetActive(false);
			_fadeBG.enabled = false;
			_touchBlock.enabled = false;
			
			if (_texBanner != null) {
				_texBanner.gameObject.SetActive(false);
				Destroy(_texBanner.gameObject);
				_texBanner = null;
			}
			
			if (_destroyOnDismiss == true) {
				_target = null;
				gameObject.SetActive(false);
				NGUITools.Destroy(gameObject);
			}
			else {
				_okButtonTxt = "OK";
				_cancelButtonTxt = "Cancel";
				_androidBackCancel	= true;
			}
		}
	}
}
