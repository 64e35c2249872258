/*
 * Explains the rank needed to become a teacher and asks the player to confirm or cancel, with a
 * button that opens a web help dialog. While that dialog is open, _isInfoOpen blocks OK and
 * cancel; the web dialog's callback dismisses it and clears the flag. The usual BringIn, Dismiss
 * and TweenEventReceiver cycle shows and removes the panel.
 */
using System;
using UnityEngine;

public class PanelTeacherOpenInfo : MonoBehaviour
{
    public UITweener _tweener;
    public GameObject _touchBlock;
    private Action<bool> _callback;
    private bool _destroy;
    private bool _selected;

    public UILabel _labelText;

    /// <summary>
    /// True from OnTapInfo until the web dialog's callback runs.
    /// </summary>
    private bool _isInfoOpen;

    void Awake()
    {
        _callback = null;
        _destroy = false;
        _selected = false;

        _isInfoOpen = false;
    }

    void Update()
    {
        // Here the back key cancels, but OnTapCancel still ignores it while the help dialog is
        // open.
        if (SequenceManager.IsAndroidBack() &&
            !SequenceManager.GetBlockFlag() && 
            _callback != null && 
            _tweener.direction == AnimationOrTween.Direction.Forward)
        {
            OnTapCancel();
        }
    }

    public void Initialize()
    {
        int teacher_eligible_level = 0;
        if (DataManager.teacher != null &&
            DataManager.teacher.masterData != null &&
            DataManager.teacher.masterData.setting != null)
        {
            teacher_eligible_level = DataManager.teacher.masterData.setting.teacher_eligible_level;
        }
        // Falls back to Rank 0 when the teacher master setting is not loaded.
        _labelText.text = "Rank" + teacher_eligible_level + "以上のプレイヤーは、師匠となり弟子プレイヤーを募集できます。";
    }

    void OnTapOK()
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

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        _callback(true);
    }

    void OnTapCancel()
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

        _callback(false);
    }

    void OnTapInfo()
    {
        if (_isInfoOpen)
        {
            return;
        }
        // _selected is checked but not set, so OK and cancel stay available after the help dialog
        // closes.
        if (_selected)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        _isInfoOpen = true;

        GameObject obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
        obj.name = "Panel_Web";
        PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog>();
        string titleText = "【師匠登録の注意事項】";
        // The callback closes the help dialog whatever it reports, clears _isInfoOpen and marks
        // news as shown in the session.
        webDialog.SetWebViewDialog(delegate(bool sel)
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
                return;
            }
            webDialog.Dismiss(true);
            webDialog = null;
            _isInfoOpen = false;
            DataManager.session.setNewsShown();
        }, titleText, DataManager.accessor.getWebURL2("help/about_teacher.html"));
    }

    public void BringIn(Action<bool> callback)
    {
        _callback = callback;
        _tweener.ResetForward();
        _tweener.Play(true);
        _selected = false;
    }

    public void Dismiss(bool destroy)
    {
        _touchBlock.SetActive(false);
        _tweener.Play(false);
        _destroy = destroy;
    }

    void TweenEventReceiver()
    {
        if (_destroy == false)
        {
            return;
        }
        if (_tweener.direction != AnimationOrTween.Direction.Forward)
        {
            this.gameObject.SetActive(false);
            NGUITools.Destroy(this.gameObject);
        }
    }
}
