/*
 * Plays a notice animation with a sound. After the clip stops, it calls the parent once by
 * SendMessage, using the function name given to Initialize. Update moves from In to Out when the
 * animation is no longer playing, and to Max after the message is sent, so the message goes out a
 * single time. Dismiss destroys the notice object.
 */
using UnityEngine;

public class UzuNewStageNotice : MonoBehaviour
{
    private enum AnimState
    {
        Init,
        In,
        Out,
        Max,
    }

    [SerializeField] private Animation _animation;

    private GameObject _parent;
    private string _finishFuncName;
    private AnimState _animState;

    void Awake()
    {
        _animState = AnimState.Init;
    }

    public void Initialize(GameObject parent, string funcName)
    {
        _parent = parent;
        _finishFuncName = funcName;
    }

    public void Show()
    {
        _animation.Play("UzuNewStageNotice");
        _animState = AnimState.In;
        SoundManager.GetSePlayer().PlaySE("SE_UZU_STAGE_OPEN_TEXT");
    }

    void Update()
    {
        switch(_animState)
        {
        case AnimState.In:
            // The state advances the first frame the clip is no longer playing, so the message is
            // sent one frame later at the earliest.
            if(!_animation.isPlaying)
            {
                _animState = AnimState.Out;
            }
            break;

        case AnimState.Out:
            // With no parent or an empty name, the state stays Out and this check repeats every
            // frame.
            if(_parent != null && _finishFuncName.Length > 0)
            {
                // DontRequireReceiver avoids an error when the parent has no such method.
                _parent.SendMessage(_finishFuncName, SendMessageOptions.DontRequireReceiver);
                _animState = AnimState.Max;
            }
            break;
        }
    }

    public void Dismiss()
    {
        NGUITools.Destroy(gameObject);
        _parent = null;
    }
}
