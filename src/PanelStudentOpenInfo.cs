/*
 * Shows a notice stating the rank below which a player may choose a teacher, and returns the
 * player's yes or no through the callback passed to BringIn. OK and cancel share one guard, so
 * only the first tap after BringIn reaches the callback. Dismiss plays the tween back, and
 * TweenEventReceiver destroys the panel when asked.
 */
using System;
using UnityEngine;

public class PanelStudentOpenInfo : MonoBehaviour
{
    public UITweener _tweener;
    public GameObject _touchBlock;
    private Action<bool> _callback;
    private bool _destroy;
    private bool _selected;

    public UILabel _labelText;

    void Awake()
    {
        _callback = null;
        _destroy = false;
        _selected = false;
    }

    void Update()
    {
        // The Android back key confirms here, calling OnTapOK rather than OnTapCancel.
        if (SequenceManager.IsAndroidBack() &&
            !SequenceManager.GetBlockFlag() && 
            _callback != null && 
            _tweener.direction == AnimationOrTween.Direction.Forward)
        {
            OnTapOK();
        }
    }

    public void Initialize()
    {
        // The text falls back to Rank 0 when the teacher master setting is not loaded.
        int graduate_rank = 0;
        if (DataManager.teacher != null &&
            DataManager.teacher.masterData != null &&
            DataManager.teacher.masterData.setting != null)
        {
            graduate_rank = DataManager.teacher.masterData.setting.graduate_rank;
        }
        _labelText.text = "Rank" + graduate_rank + "未満のプレイヤーは\n他のプレイヤーを一人選び、師匠にすることができます。";
    }

    void OnTapOK()
    {
        if (_selected)
        {
            return;
        }
        // Set before the callback so a second tap, from either button, is dropped until BringIn
        // clears it.
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        _callback(true);
    }

    void OnTapCancel()
    {
        if (_selected)
        {
            return;
        }
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

        _callback(false);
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
