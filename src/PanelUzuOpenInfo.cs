/*
 * Shows the first-time notice for the uzu feature. Initialize fills the text with the required
 * rank, and BringIn stores a callback and plays the tween forward. The OK button or the Android
 * back key then answers the callback once, with true or false. An info button opens a how-to web
 * dialog, and while it is open the OK, cancel and info paths are all blocked. Dismiss plays the
 * tween back, and the tween event destroys the object only when Dismiss asked for it.
 */
using System;
using UnityEngine;

/// <summary>
/// 初見通知画面
/// </summary>
public class PanelUzuOpenInfo : MonoBehaviour
{
    [SerializeField]
    private UITweener _tweener = null;

    [SerializeField]
    private GameObject _touchBlock = null;

    [SerializeField]
    private UILabel _labelText = null;

    private Action<bool> _callback = null;
    private bool _destroy = false;
    private bool _selected = false;
    private bool _isInfoOpen = false;


    /// <summary>
    /// 起動時
    /// </summary>
    private void Awake()
    {
        // All flags start cleared; no answer is possible until BringIn sets a callback.
        _callback = null;
        _destroy = false;
        _selected = false;
        _isInfoOpen = false;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        // Back is handled only when the global block flag is off, BringIn has set a callback and
        // the tween is playing forward, so a closing panel ignores it.
        if (SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false)
        {
            if (_callback != null)
            {
                if (_tweener.direction == AnimationOrTween.Direction.Forward)
                {
                    Cancel();
                }
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        int openUserRank = daUzu.UzuOpenUserRank;
        // [FF0000] and [-] are NGUI color markup that show the rank number in red.
        string openMessage = "Rank[FF0000]" + openUserRank + "[-]以上のプレイヤーは、" +
            "『深淵の渦』と呼ばれる\n強大な敵を相手にしたバトルに挑戦することが可能になります。\n\n" +
            "『深淵の渦』は一定期間、どこかのエリアに出現します。\n" +
            "バトルに挑戦し、超強力なアルカナを手に入れましょう！";
        _labelText.text = openMessage;
    }

    /// <summary>
    /// OKボタンが押された場合の処理
    /// </summary>
    private void OnTapOK()
    {
        // _isInfoOpen blocks answers while the web dialog is up, and _selected lets the callback
        // fire only once per BringIn.
        if (_isInfoOpen)
        {
            return;
        }
        if (_selected)
        {
            return;
        }

        _selected = true;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // Relies on _callback set by BringIn.
        _callback(true);
    }

    /// <summary>
    /// キャンセルがあった場合の処理
    /// </summary>
    private void Cancel()
    {
        if (_isInfoOpen)
        {
            return;
        }
        if (_selected)
        {
            return;
        }

        _selected = true;
        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        // Same guards as OK, but answers false with the cancel sound.
        _callback(false);
    }

    /// <summary>
    /// インフォボタンが押された場合の処理
    /// </summary>
    private void OnTapInfo()
    {
        if (_isInfoOpen)
        {
            return;
        }
        if (_selected)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        // Set before the dialog is created; only the dialog's callback clears it again.
        _isInfoOpen = true;
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
        if (obj != null)
		{
			obj.name = "Panel_Web";
			PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog>();
			var title = "【深淵の渦の遊び方】";
			webDialog.SetWebViewDialog((sel) =>
                                       {
                                           DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                           if (this == null)
                                           {
                                               return;
                                           }

                                           // WebViewダイアログクローズ
										   webDialog.Dismiss(true);
										   webDialog = null;
                                           // Clearing the flag lets OK, cancel and info work again
                                           // once the dialog is closed.
                                           _isInfoOpen = false;
                                           // 「ニュースを見た」と記録する
                                           DataManager.session.setNewsShown();
                                       }
                                       , title
									   , DataManager.accessor.getWebURL2(daUzu.WebURLOnlyHowToUse)
                                   );
        }
    }
    
    /// <summary>
    /// BringIn
    /// </summary>
    public void BringIn(System.Action<bool> callback)
    {
        // Resets _selected so each bring-in allows one new answer; ResetForward makes the tween
        // start from its beginning.
        _callback = callback;
        _touchBlock.SetActive(true);
        _tweener.ResetForward();
        _tweener.Play(true);
        _selected = false;
    }

    /// <summary>
    /// Dismiss
    /// </summary>
    /// <param name="destroy">閉じた後に破棄するかどうか</param>
    public void Dismiss(bool destroy)
    {
        _touchBlock.SetActive(false);
        _tweener.Play(false);
        // The destroy request is only stored here; TweenEventReceiver removes the object later.
        _destroy = destroy;
    }

    /// <summary>
    /// TweenCallBack
    /// </summary>
    private void TweenEventReceiver()
    {
        // Destroys only after Dismiss(true) and only when the tween direction is not Forward, so
        // an event raised while opening leaves the panel alive.
        if (_destroy)
        {
            if (_tweener.direction != AnimationOrTween.Direction.Forward)
            {
                gameObject.SetActive(false);
                NGUITools.Destroy(gameObject);
            }
        }
    }
}
