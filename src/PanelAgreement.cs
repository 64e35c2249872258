/*
 * Shows a terms-of-use panel, lets the user accept, decline or open the terms page, and reports
 * the choice to the sequence object. The choice is sent as a bool (true for accept) in a
 * "CloseAgreementMessage" SendMessage. _isDecided stops a second choice once one has been made;
 * only closing the web dialog clears it. _isPlayingTween keeps the Android back key inactive while
 * the panel animates. After the closing tween, TweenEventReceiver destroys the panel.
 */
using UnityEngine;

public class PanelAgreement : MonoBehaviour
{
	public UITweener _tweenPanel;

    public UIButton _btnCancel;
    public UIButton _btnGameStart;
    public UIButton _btnNotice;

    /// <summary>
    /// Set by Initialize; Decline and Accept both call SendMessage on it, so Initialize must run
    /// before either.
    /// </summary>
    private GameObject    _seqObj      = null;

    private PanelWebDialog _webDialog  = null;
    /// <summary>
    /// Set by Decline, Accept and ShowAgreement; cleared only by the web dialog's close callback,
    /// so after accepting or declining every later action is ignored.
    /// </summary>
    private bool           _isDecided  = false;
    private bool           _isPlayingTween = false;

    // ----------------------------------------------------

	void Start() 
    {
        _webDialog = null;
        _isDecided = false;
        _isPlayingTween = false;
	}

	public void Initialize( GameObject seqObj ) 
    {
        _seqObj = seqObj;

        // The open tween plays forward; _isPlayingTween stays true until TweenEventReceiver clears
        // it.
        _tweenPanel.Play(true);
        _isPlayingTween = true;
	}

    /*
        Updateメソッド.
     */
    void Update()
    {
        // The back key counts as declining only when the sequence isn't blocked and no tween is
        // running; Decline's own _isDecided check stops repeats.
        if (SequenceManager.IsAndroidBack() &&
            !SequenceManager.GetBlockFlag() &&
            _isPlayingTween == false )
        {
            Decline();
        }
    }


    // private method -----------
    private void EnableInputs(bool enable)
    {
        _btnCancel.isEnabled = enable;
        _btnGameStart.isEnabled = enable;
        _btnNotice.isEnabled = enable;
    }

    /// <summary>
    /// Plays the closing (reverse) tween, tells the sequence object false and locks the buttons;
    /// the panel is destroyed later, when the reverse tween reports in TweenEventReceiver.
    /// </summary>
    private void Decline()
    {
        if (_isDecided)     return;

        // 利用規約に同意せず終了

        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

        _tweenPanel.Play(false);
        _isPlayingTween = true;

        _seqObj.SendMessage("CloseAgreementMessage", false);
        this.EnableInputs(false);
        _isDecided = true;
    }

    /// <summary>
    /// Same steps as Decline with a different sound, but the sequence object is told true.
    /// </summary>
    private void Accept()
    {
        if (_isDecided)     return;

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _tweenPanel.Play(false);
        _isPlayingTween = true;

        _seqObj.SendMessage("CloseAgreementMessage", true);
        this.EnableInputs(false);
        _isDecided = true;
    }

    // 利用規約ページ表示処理
    private void ShowAgreement()
    {
        if (_isDecided)     return;

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // Loads and creates the web dialog prefab; the buttons are locked and _isDecided set while
        // it is open, so the back key's Decline call returns at its guard.
        GameObject dialogObj =
            Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
        dialogObj.name = "Panel_Web";
        _webDialog = dialogObj.GetComponent<PanelWebDialog>();
        this.EnableInputs(false);
        _isDecided = true;

        string fReqStr = DataManager.accessor.getWebURL("web/support/article");
        // Unity reports a destroyed component as null, so the callback exits if the panel is gone;
        // otherwise it dismisses the dialog, re-enables the buttons and clears _isDecided so the
        // user can choose again.
        _webDialog.SetWebViewDialog( (sel) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)   return;
            if (_webDialog == null) return;

            _webDialog.Dismiss(true);
            _webDialog = null;
            this.EnableInputs(true);
            _isDecided = false;
        }, "利用規約", fReqStr);
    }

    /// <summary>
    /// Clears the tween flag; after Play(false) the direction is not Forward, so this branch runs
    /// only once the closing tween has reported and then removes the panel.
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
