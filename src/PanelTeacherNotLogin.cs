/*
 * Shows a teacher's profile in a FriendInfoPlate and waits for OK, which the Android back key also
 * triggers. BringIn stores the callback and plays the tween in, and OnTapOK calls it with true
 * once. Dismiss plays the tween out, and TweenEventReceiver destroys the panel when asked.
 */
using System;
using UnityEngine;

public class PanelTeacherNotLogin : MonoBehaviour
{
    public UITweener _tweener;
    public GameObject _touchBlock;
    private Action<bool> _callback;
    private bool _destroy;
    private bool _selected;

    public GameObject _nullFriendInfoPlate;
    private FriendInfoPlate _friendInfoPlate;

    void Awake()
    {
        _callback = null;
        _destroy = false;
        _selected = false;
    }

    void Update()
    {
        if (SequenceManager.IsAndroidBack() &&
            !SequenceManager.GetBlockFlag() &&
            _callback != null &&
            _tweener.direction == AnimationOrTween.Direction.Forward)
        {
            OnTapOK();
        }
    }

    public void Initialize(FriendInfo info)
    {
        // The plate is created under its anchor only on the first call and reused afterwards.
        if (_friendInfoPlate == null)
        {
            GameObject go = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
            _friendInfoPlate = go.GetComponent<FriendInfoPlate>();
        }
        if (_friendInfoPlate != null)
        {
            _friendInfoPlate.Initialize(info);
        }
    }

    void OnTapOK()
    {
        if (_selected)
        {
            return;
        }
        // Set before the callback so a second tap or back press cannot call it again until BringIn
        // resets it.
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        _callback(true);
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
        // The touch block is hidden as the exit tween starts; destroy decides whether the panel is
        // removed when the tween ends in reverse.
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
