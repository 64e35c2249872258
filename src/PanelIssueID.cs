/*
 * Shows the account's transfer ID and lets the user set a transfer password through two input
 * fields and a decide button. Start fetches the account from the server when it is not loaded yet,
 * and _onLoad keeps Update idle until that succeeds. SetFirstPassword validates the first entry
 * and SetSecondPassword compares the second. Update enables the decide button only when _updateBtn
 * is set and both entries match at 6 to 12 characters. Decide checks both fields again and sends
 * the password, and ShowIssueOK reports the new expiry and resets the form.
 */
using UnityEngine;

public class PanelIssueID : MonoBehaviour
{
	public UILabel _txtID;
	public UILabel _passValidTime;
	public UIInput _firstPass;
	public UIInput _secondPass;
	public UIButton _btnDecide;
	public UIButton _btnCopyID;
	public UISlicedSprite _firstPassBG;
	public UISlicedSprite _secondPassBG;

	/// <summary>
	/// Placeholder for the first field. setInfo replaces it when a still-valid password exists, and
	/// Initialize reuses whatever value it holds.
	/// </summary>
	string firstPassDefault = "半角英数字6文字以上12文字以内";
	private string _password1;
	private string _password2;
	private bool _inProgress;
	private bool _updateBtn;
	private bool _onLoad;
	// Use this for initialization
	void Start () {
		_inProgress = false;
		_txtID.text = "取得中…";
		_btnCopyID.isEnabled = false;
		_passValidTime.text = string.Empty;
		Initialize();
		//引き継ぎIDがまだ作成されていなかったら自分で作る
		//作成されたらスタートしていた内容をキャンセルする
		_onLoad = DataManager.user.account == null? true: false;
		//ローディング開始
		if(_onLoad){
			SequenceManager.ShowProgressIcon(true);
			// On failure _onLoad stays true, so Update stays idle while both inputs and the copy
			// button stay disabled.
			DataManager.accessor.getTransAccount((DP_RESULT res) => {
				SequenceManager.ShowProgressIcon(false);
				if (res == DP_RESULT.OK)
				{
					setInfo();
					_onLoad = false;
				}
				else
				{
					// エラーメッセージ
					_txtID.text = "取得エラー";
					_btnCopyID.isEnabled = false;
					_firstPass.enabled = false;
					_secondPass.enabled = false;
					
					SystemWindow.SetErrorWindow((System.Action<bool>)((ret) => {
						return;
					}), "引き継ぎのための情報が取得できませんでした。\n現在このIDは引き継ぎできません。\n(Err:" + (int)res + ")", "OK", null);
				}
			});	
		}
		else
		{
			setInfo();
		}
	}
	
	/// <summary>
	/// Sets the info.
	/// </summary>
	void setInfo()
	{
		_txtID.text = DataManager.user.account.account;
		_btnCopyID.isEnabled = true;
		int validTime = DataManager.user.account.pass_validtime;
		// A value of 0 or less shows nothing. A future time shows the expiry and switches the
		// placeholder, and a past time shows the expired notice.
		if(validTime > 0)
		{
			if(validTime > DataManager.getServerTime())
			{
				_passValidTime.text = "現在設定されているパスワードは\n"+DataManager.getTimeString(validTime, false)+" まで有効です。";
				firstPassDefault = "設定済 (タップで再設定可能)";
				_firstPass.label.password = false;
				_firstPass.label.text = firstPassDefault;
			}
			else
			{
				_passValidTime.text = NGUIFontColorTag.red + "現在のパスワードは期限切れです。[-]\n再度設定してください。";
			}
		}
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize()
	{
		// Resets the form. The first field is active and unmasked so its placeholder is readable,
		// the second is disabled and greyed, and the decide button stays off until _updateBtn is
		// set again.
		_firstPass.label.password = false;
		_firstPass.label.text = firstPassDefault;
		_firstPass.enabled = true;
		_secondPass.label.password = false;
		_secondPass.label.text = string.Empty;
		_secondPass.enabled = false;
		_btnDecide.isEnabled = false;
		_password1 = string.Empty;
		_password2 = string.Empty;
		_firstPassBG.color = new Color(1,1,1,1);
		_secondPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
		_updateBtn = false;
	}

	/// <summary>
	/// Determines whether this instance is in progress.
	/// </summary>
	public bool IsInProgress()
	{
		return _inProgress;
	}
	/// <summary>
	/// Cancels the issue.
	/// </summary>
	public void CancelIssue()
	{
		_inProgress = false;
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		if(_onLoad)
			return;
		// Highlights whichever field is selected. If both report selected, the first field's
		// colors are applied last and win.
		if(_secondPass.selected){
			_firstPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
			_secondPassBG.color = new Color(1,1,1,1);
		}
		if(_firstPass.selected){
			_firstPassBG.color = new Color(1,1,1,1);
			_secondPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
		}
		if(!_updateBtn)
			return;
		// Only length and equality are checked here; Decide re-runs the full character check
		// before sending.
		if(_password1.Length >= 6 && _password1.Length <= 12 && _password1 == _password2){
			_btnDecide.isEnabled = true;
		}
		else{
			_btnDecide.isEnabled = false;
			
		}
	}
	
	/// <summary>
	/// Sets the first password.
	/// </summary>
	void SetFirstPassword()
	{
		_inProgress = true;
		_password1 = _firstPass.text;
		// Accepts only ASCII letters and digits, 6 to 12 long. For example, abcd1234 passes, while
		// abc12 (too short) or abc-123 fails and disables the second field and the button.
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(_password1, "^[a-zA-Z0-9]+$");
		if (m.Success && _password1.Length >= 6 && _password1.Length <= 12)
		{
			_firstPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
			_secondPassBG.color = new Color(1,1,1,1);
			_secondPass.enabled = true;
			// The confirmation prompt is written only when the two entries differ, so a second
			// entry that already matches is kept.
			if(_password1 != _password2)
			{
				_secondPass.label.password = false;
				_secondPass.label.text = "確認のため再入力してください";
			}
		}else {
			_secondPass.enabled = false;
			_btnDecide.isEnabled = false;
			_updateBtn = false;
			SetCommonDialog(string.Empty,
			                "パスワードは、半角英数字\n"+NGUIFontColorTag.red+"6文字以上、12文字以内[-]で\n設定してください。");
		}
	}
	
	/// <summary>
	/// Sets the password of the second.
	/// </summary>
	void SetSecondPassword()
	{
		_inProgress = true;
		_password2 = _secondPass.text;
		// A match sets _updateBtn, which lets Update enable the decide button on the next frame.
		if(_password2 != _password1)
		{
			SetCommonDialog(string.Empty, "パスワードが一致しません。\nもう一度入力してください。");
			_updateBtn = false;
		}
		else{
			_firstPassBG.color = new Color(1,1,1,1);
			_secondPassBG.color = new Color(1,1,1,1);
			_updateBtn = true;
		}
	}

	/// <summary>
	/// Decide this instance.
	/// </summary>
	void Decide()
	{
		// Both fields are read again rather than relying on the cached values, and any failure
		// resets the form through Initialize.
		_password1 = _firstPass.text;
		_password2 = _secondPass.text;
		if(_password2 != _password1)
		{
			SetCommonDialog(string.Empty, "パスワードが一致しません。\nもう一度入力してください。");
			Initialize();
			return;
		}

		if(!System.Text.RegularExpressions.Regex.IsMatch(_password1, "^[a-zA-Z0-9]+$") || _password1.Length < 6 || _password1.Length > 12)
		{
			SetCommonDialog(string.Empty,
			                "パスワードは、半角英数字\n"+NGUIFontColorTag.red+"6文字以上、12文字以内[-]で\n設定してください。");
			Initialize();
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// Inputs and the button stay locked while the request is pending. Initialize unlocks them
		// on error, or the dialog's OK does so after success.
		_firstPass.enabled = false;
		_secondPass.enabled = false;
		_btnDecide.isEnabled = false;
		_updateBtn = false;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.setTransPassword( (DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null )
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				ShowIssueOK();
			}
			else
			{
				SetCommonDialog(string.Empty, "エラーのためパスワードが設定できませんでした。\nもう一度入力してください。");
				Initialize();
			}
		},_password1);
	}
	/// <summary>
	/// Copies the ID.
	/// </summary>
	private void CopyID()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Copies the account ID, after a fixed label prefix, to the device clipboard.
		NativePlugin.SetClipBoard( "チェインクロニクル引き継ぎID："+DataManager.user.account.account );
	}

	/// <summary>
	/// Shows the issue OK dialog.
	/// </summary>
	private void ShowIssueOK()
	{
		// The expiry shown is read from the account's pass_validtime. Closing the dialog reruns
		// Initialize and setInfo, so the form then shows the new expiry.
		_inProgress = false;
		string timeVal = "[000000]" + DataManager.getTimeString(DataManager.user.account.pass_validtime, false) + "[-]";
		string msg = "引き継ぎ用パスワードの設定を行いました。\n他端末でアカウントを引き継いでプレイする場合は\n移行先の端末にアプリをダウンロードして\nタイトル画面の「引き継ぎ」メニューから\nこのID・パスワードを入力してください。\n\n"+NGUIFontColorTag.red+"※このパスワードは "+ timeVal +" まで有効です。\n引き継ぎ成功後、このパスワードは無効となります。[-]";
		GameObject prefab = Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject;
		GameObject kPanelObj = NGUITools.AddChild( this.transform.parent.gameObject, prefab );
		kPanelObj.name = "Panel_Common";
		PanelCommonDialog panel = kPanelObj.GetComponent<PanelCommonDialog>();
		
		//前面に持ってくる
		Vector3 vec = kPanelObj.transform.localPosition;
		vec.z = -5;
		kPanelObj.transform.localPosition = vec;
		panel.SetCommonDialog(  ( System.Action<bool> )( (ret) => {
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null )
			{
				return;
			}
			//OKボタンが押された場合
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss( true );
			panel = null;
			Initialize();
			setInfo();
			_firstPass.enabled=true;
		} ), PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", msg, true , false );
		panel.SetOKButtonTxt("OK");
	}
	/// <summary>
	/// Sets the common dialog.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="msg">Message.</param>
	private void SetCommonDialog( string title, string msg)
	{
		GameObject kPanelObj = NGUITools.AddChild( this.transform.parent.gameObject, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
		kPanelObj.name = "Panel_Common";
		PanelCommonDialog panel = kPanelObj.GetComponent<PanelCommonDialog>();
		//前面に持ってくる
		Vector3 vec = kPanelObj.transform.localPosition;
		vec.z = -5;
		kPanelObj.transform.localPosition = vec;
		panel.SetCommonDialog(  ( System.Action<bool> )( (ret) => {
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null )
			{
				return;
			}
			//OKボタンが押された場合
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			panel.Dismiss( true );
			panel = null;
		} ), title == string.Empty ? PanelCommonDialog.TitleType.None : PanelCommonDialog.TitleType.TextOnly, title, msg, true , false );
		panel.SetOKButtonTxt("OK");
	}
}
