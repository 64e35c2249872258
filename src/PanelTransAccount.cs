/*
 * Panel where the user enters an ID and password to take over an existing account. SetID and
 * SetPassword keep the fields and the stored strings in sync. They enable the start button only
 * when both values pass the length and letters-and-digits checks. StartGame opens a common dialog
 * and sends the pair through DataManager.accessor.transAccount. On success, pressing OK closes the
 * panel and resets tutorial prefs, and the sequence object is told true. On failure the dialog
 * shows a message for that result code, then re-enables input with the start button off. Cancel,
 * also reached through the Android back key, tells the sequence object false. The panel destroys
 * itself after its closing tween.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class PanelTransAccount : MonoBehaviour
{
    public UITweener    _tweenPanel;

    public UIInput      _inputID;
    public UIInput      _inputPassword;
    public UIButton     _btnCancel;
    public UIButton     _btnGameStart;
    public UILabel      _labelStart;

    /// <summary>
    /// Receives "CloseTransAccountPanel"; set by Initialize, which must run before Cancel or
    /// StartGame.
    /// </summary>
    private GameObject  _seqObj     = null;

    /// <summary>
    /// Kept equal to the input fields' text by SetID and SetPassword, and sent to the server
    /// unchanged.
    /// </summary>
    private string      _id         = "";
    private string      _password   = "";
    private bool        _isDecided  = false;
    private bool        _isPlayingTween = false;


    // ----------------------------------------------------

	void Start() 
    {
	}

	public void Initialize( GameObject seqObj ) 
    {
        _seqObj     = seqObj;
        _id         = string.Empty;
        _password   = string.Empty;
        // The start button stays off until SetID or SetPassword finds both values valid.
        _btnGameStart.isEnabled = false;
        _labelStart.color = Color.gray;
        _isDecided  = false;

        _tweenPanel.Play(true);
        _isPlayingTween = true;
	}

    /*
        Updateメソッド.
     */
    void Update()
    {
        // Also requires the cancel button to be on, so the back key is ignored while the request
        // or its result dialog is up (EnableInputs(false)).
        if (SequenceManager.IsAndroidBack() &&
            !SequenceManager.GetBlockFlag() &&
            _isPlayingTween == false &&
            _btnCancel.isEnabled == true)
        {
            Cancel();
        }
    }


    // private method -----------
    private void EnableInputs( bool enable )
    {
        _btnCancel.isEnabled = enable;
        _btnGameStart.isEnabled = enable;
        _inputID.enabled = enable;
        _inputPassword.enabled = enable;

        // Only enabling clears _isDecided; when disabling, Cancel and StartGame set it themselves.
        if (enable)
        {
            _isDecided = false;
        }
    }

    /// <summary>
    /// The ID needs at least 6 characters with no upper limit; the password needs 6 to 12; both
    /// must be only ASCII letters and digits. Example: ID "abc123" with password "pass1" (5
    /// characters) keeps the button off, "pass12" turns it on, and "pass_12" fails the pattern.
    /// </summary>
    private void SetID(string input)
    {
        _inputID.text = input;
        _id = input;
        if (_id.Length >= 6 && _password.Length >= 6 && _password.Length <= 12)
        {
            Match idMatch = Regex.Match(_id, "^[a-zA-Z0-9]+$");
            Match passMatch = Regex.Match(_password, "^[a-zA-Z0-9]+$");

            if (idMatch.Success && passMatch.Success)
            {
                _btnGameStart.isEnabled = true;
                _labelStart.color = Color.white;
            }
            else
            {
                _btnGameStart.isEnabled = false;
                _labelStart.color = Color.gray;
            }
        }
        else
        {
            _btnGameStart.isEnabled = false;
            _labelStart.color = Color.gray;
        }
    }

    /// <summary>
    /// Runs the same check as SetID, so the button reflects both values whichever field changed
    /// last.
    /// </summary>
    private void SetPassword(string input)
    {
        _inputPassword.text = input;
        _password = input;
        if (_id.Length >= 6 && _password.Length >= 6 && _password.Length <= 12)
        {
            Match idMatch = Regex.Match(_id, "^[a-zA-Z0-9]+$");
            Match passMatch = Regex.Match(_password, "^[a-zA-Z0-9]+$");

            if (idMatch.Success && passMatch.Success)
            {
                _btnGameStart.isEnabled = true;
                _labelStart.color = Color.white;
            }
            else
            {
                _btnGameStart.isEnabled = false;
                _labelStart.color = Color.gray;
            }
        }
        else
        {
            _btnGameStart.isEnabled = false;
            _labelStart.color = Color.gray;
        }
    }


    /// <summary>
    /// Locks the inputs and sets _isDecided so StartGame can't also run, then plays the closing
    /// tween and reports false.
    /// </summary>
    private void Cancel()
    {
        if (_isDecided) return;

        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

        this.EnableInputs(false);

        _tweenPanel.Play(false);
        _isPlayingTween = true;

        _isDecided = true;
        _seqObj.SendMessage("CloseTransAccountPanel", false);
    }

    private void StartGame()
    {
        if (_isDecided) return;

        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        this.EnableInputs(false);

        // The result dialog is created before the request as a sibling of this panel, at local z
        // -3.
        GameObject obj = NGUITools.AddChild(transform.parent.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();
        Vector3 pos = obj.transform.localPosition;
        pos.z = -3;
        obj.transform.localPosition = pos;

        _isDecided = true;

        // サーバーへ処理を依頼
        SequenceManager.ShowProgressIcon(true);
        // The inputs stay locked during the request and until the result dialog's button is
        // pressed.
        DataManager.accessor.transAccount(
            (res) =>
            {
                SequenceManager.ShowProgressIcon(false);

                // 成功した場合
                if (res == DP_RESULT.OK)
                {
                    // Only this success callback closes the panel; tutorial prefs are reset before
                    // the sequence object is told true.
                    panel.SetCommonDialog((ret) =>
                    {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null)   return;

                        panel.Dismiss(true);
                        panel = null;

                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

                        _tweenPanel.Play(false);
                        _isPlayingTween = true;

                        TutorialManager.InitPlayerPrefs();
                        _seqObj.SendMessage("CloseTransAccountPanel", true);
                    },
                    PanelCommonDialog.TitleType.None,
                    string.Empty,
                    "アカウントの引き継ぎに成功しました。\n以前のデータでゲームを再開します。",
                    true, false);
                    panel.SetOKButtonTxt("OK");
                }
                else
                {
                    // The default message shows the numeric result code; the wrong-credentials
                    // case keeps the code, while the expired and already-taken-over messages drop
                    // it.
                    string msg = "アカウントの引き継ぎエラーが発生しました。\nもう一度入力してください。\n" + "(Err:" + (int)res + ")";

                    if (res == DP_RESULT.ERR_USER_INVALID_PASSWORD ||
                        res == DP_RESULT.ERR_USER_NON_EXIST_ACCOUNT)
                    {
                        msg = "IDもしくはパスワードが違います。\nもう一度入力してください。\n" + "(Err:" + (int)res + ")";
                    }
                    else if (res == DP_RESULT.ERR_USER_EXPIRED_PASSWORD)
                    {
                        msg = "このID・パスワードは期限切れのため使用出来ません。\nもう一度引き継ぎIDの発行からやりなおしてください。";
                    }
                    else if (res == DP_RESULT.ERR_USER_ALREADY_TAKEOVER)
                    {
                        msg = "このIDは既に引き継ぎ済みのため使用出来ません。\nもう一度引き継ぎIDの発行からやりなおしてください。" ;
                    }

                    panel.SetCommonDialog((ret) =>
                    {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null)   return;

                        panel.Dismiss(true);
                        panel = null;

                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

                        // EnableInputs(true) turns the start button on and clears _isDecided; the
                        // next two lines turn the button off again, so the user must edit a field
                        // to pass validation again.
                        this.EnableInputs(true);
                        _btnGameStart.isEnabled = false;
                        _labelStart.color = Color.gray;
                    },
                    PanelCommonDialog.TitleType.Texture,
                    "com_gui_Caption_Caution",
                    msg,
                    true, false);
                    panel.SetOKButtonTxt("OK");
                }
            },
            _id,
            _password
        );
    }

    /// <summary>
    /// After Play(false) the direction is no longer Forward, so the panel is removed only once its
    /// closing tween has reported.
    /// </summary>
    void TweenEventReceiver()
    {
        _isPlayingTween = false;
        if (_tweenPanel.direction != AnimationOrTween.Direction.Forward)
        {
            _seqObj = null;
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
