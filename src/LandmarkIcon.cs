using UnityEngine;

public class LandmarkIcon : MonoBehaviour
{
    /// <summary>
    /// Minus one marks an icon with no uzu; IsUzu needs both this and the schedule sentinel below
    /// to be replaced with real ids.
    /// </summary>
    private const int InvalidUzuId = -1;
    private const int InvalidScheduleId = -1;

    public UISprite _sprite;
    public UISprite _labelBase;
    public UILabel _labelName;
    public UILabel _questNum;
    public GameObject _nullEventEffect;
    public Transform _nullIcon;
    public Transform _nullCounter;
    public Transform _nullNext;
    public Transform _nullBar;

    public UIAtlas _iconAtlas1;
    public UIAtlas _iconAtlas2;
    public UIAtlas _iconAtlas3;

	public UzuTimeLeft _timeLeft;

    public enum OpenState
    {
        Open = 0,
        InfoOnly,
        Closed,
		Uzu,
        Max
    }

    private GameObject _parentObj;
    private UIDragObject _dragObj;
    private daPlaceInfo _placeInfo;
    private OpenState _curState;
    private GameObject _nextIcon;

    /// <summary>
    /// This dark grey tint is applied to the sprite in the InfoOnly state, while the label base
    /// uses Color.gray.
    /// </summary>
    private readonly Color _disabledColor = new Color(0.353f, 0.353f, 0.353f, 1f);

    private int _uzuId;
    private int _uzuScheduleId;

    public int UzuId
    {
        get
        {
            return _uzuId;
        }
    }

    public int UzuScheduleId
    {
        get
        {
            return _uzuScheduleId;
        }
    }

    private void Awake()
    {
        // The drag component sits on the sprite's own object, so Awake must run before Initialize
        // enables it or sets its target.
        _dragObj = _sprite.cachedGameObject.GetComponent<UIDragObject>();
        _nextIcon = null;
        _nullEventEffect.SetActive(false);
    }

    private void Update()
    {
        // Uzu icons spin by lowering the z angle 0.5 degrees each frame, so the spin speed follows
        // the frame rate.
        if ( IsUzu() && _sprite.gameObject.activeSelf )
        {
            Vector3 localAngle = _sprite.transform.eulerAngles;
            localAngle.z -= 0.5f;
            if ( localAngle.z <= -180f )
                localAngle.z = 180f;

            _sprite.transform.eulerAngles = localAngle;
        }
    }

    public void Initialize(GameObject parent, daPlaceInfo info, Transform dragTarget, int uzuId = InvalidUzuId, int uzuScheduleId = InvalidScheduleId)
    {
        _parentObj = parent;
        _placeInfo = info;
        _uzuId = uzuId;
        _uzuScheduleId = uzuScheduleId;

        // In the tutorial the map cannot be dragged from an icon; otherwise dragging the icon
        // moves dragTarget.
        if(SequenceManager.IsTutorial())
        {
            _dragObj.enabled = false;
        }
        else
        {
            _dragObj.enabled = true;
            _dragObj.target = dragTarget;
        }

        SetLabel(info.name);
        // SetLandmarkType and the gacha bar toggle must come before AdjustPosition. Layout reads
        // the pixel-perfect sprite scale, the type-91 icon scale and whether the bar is active.
        SetLandmarkType(info.icon);
        SetQuestNum(info.notifications);

        if (info.gacha > 0)
        {
            _nullBar.gameObject.SetActive(true);
        }
        else
        {
            _nullBar.gameObject.SetActive(false);
        }
        

        AdjustPosition();

        // A disabled place is InfoOnly. An enabled place with any uzu id becomes Uzu, even without
        // a schedule id, though it then does not spin. This method never chooses Closed.
        OpenState newState = OpenState.InfoOnly;

        if (info.enable)
        {
            if (_uzuId != InvalidUzuId)
            {
                newState = OpenState.Uzu;
            }
            else
            {
                newState = OpenState.Open;
            }
        }

        SetState(newState);
    }

    /// <summary>
    /// Only the next-marker object is destroyed here. GetID and SetNextIcon read _placeInfo, so
    /// they need a fresh Initialize afterwards.
    /// </summary>
    public void DestroyIcon()
    {
        if (_nextIcon != null)
        {
            _nextIcon.SetActive(false);
            NGUITools.Destroy(_nextIcon);
            _nextIcon = null;
        }

        _parentObj = null;
        _placeInfo = null;
    }

    public void SetLandmarkType(int type)
    {
        // Type 0 hides the sprite and returns, leaving the atlas, sprite name and scale as they
        // were.
        if (type == 0)
        {
            _sprite.enabled = false;
            return;
        }

        _sprite.enabled = true;

        // Types 1–17 use atlas 1, 18–32 use atlas 2, and above 32 use atlas 3. The exceptions are
        // 90, which falls to atlas 2, and 91, which falls to atlas 1.
        if(type > 32 && type != 90 && type != 91)
        {
            _sprite.atlas = _iconAtlas3;
        }
        else if(type > 17 && type != 91)
        {
            _sprite.atlas = _iconAtlas2;
        }
        else
        {
            _sprite.atlas = _iconAtlas1;
        }

        // The type is zero-padded to two digits, so type 5 looks up "map_icon_05".
        _sprite.spriteName = string.Format("map_icon_{0:D2}", type);
        _sprite.MakePixelPerfect();

        if (type == 91)
        {
            _nullIcon.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        }
    }

    public void SetLabel(string txt)
    {
        _labelName.text = txt;
        float width = 130;
        // Labels of up to four characters get the base width of 130. Each extra character adds the
        // label's x scale: six characters at scale 20 give 130 + 40 = 170. txt must not be null.
        if (txt.Length > 4)
        {
            width += _labelName.cachedTransform.localScale.x * (txt.Length - 4);
        }
        Vector3 scale = _labelBase.cachedTransform.localScale;
        scale.x = width;
        _labelBase.cachedTransform.localScale = scale;
    }

    public void SetQuestNum(int num)
    {
        // A count of zero hides the whole badge container (the label's parent), not just the text.
        if (num == 0)
        {
            _questNum.cachedTransform.parent.gameObject.SetActive(false);
        }
        else
        {
            _questNum.cachedTransform.parent.gameObject.SetActive(true);
            _questNum.text = num.ToString();
        }
    }

    public void SetEventEffect(bool enable)
    {
        _nullEventEffect.SetActive(enable);
    }

    public void SetState(OpenState state)
    {
        // Closed and Max change no colours here but are still stored as the current state.
        switch (state)
        {
            // 通常
            case OpenState.Open:
                _sprite.color = Color.white;
                _labelBase.color = Color.white;
                break;

            // 表示のみ
            case OpenState.InfoOnly:
                _sprite.color = _disabledColor;
                _labelBase.color = Color.gray;
                break;
            case OpenState.Uzu:
                _sprite.color = Color.white;
                _labelBase.color = Color.white;
                break;
        }

        _curState = state;
    }

    public void SetNextIcon(bool set, GameObject _rootObj)
    {
        if (set)
        {
            // The marker prefab is loaded and parented under _rootObj only once, then reactivated
            // on later calls. Its name carries the area and place ids, so Initialize must have run
            // first.
            if (_nextIcon == null)
            {
                _nextIcon = NGUITools.AddChild(_rootObj, Resources.Load("2D/Prefab/Map/Null_NextIcon") as GameObject);
                _nextIcon.name = "NextIcon_" + _placeInfo.areaId + "_" + _placeInfo.placeId;
            }
            else
            {
                _nextIcon.SetActive(true);
            }

            // The marker is placed at the world position of _nullNext, which AdjustPosition has
            // already moved.
            _nextIcon.transform.position = _nullNext.position;
        }
        else
        {
            if (_nextIcon != null)
            {
                _nextIcon.SetActive(false);
                NGUITools.Destroy(_nextIcon);
                _nextIcon = null;
            }
        }
    }

    public OpenState GetState()
    {
        return _curState;
    }

    public int GetID()
    {
        return _placeInfo.placeId;
    }

    public daPlaceInfo GetPlaceInfo()
    {
        return _placeInfo;
    }

    public bool IsNextMainPlace()
    {
        // This is true only while a marker exists and is active; SetNextIcon(false) destroys the
        // marker rather than hiding it.
        return _nextIcon != null && _nextIcon.gameObject.activeSelf;
    }

    private void AdjustPosition()
    {
        Vector3 position;

        Vector3 scale = _nullIcon.localScale;
        // Sizes combine the sprite scale with the icon scale. A 100x80 sprite at scale 1 gives
        // half-width 50 and half-height 40, so the icon goes to y 20, the counter to (40, 50), the
        // bar to (-40, 50) and the next point to y 40.
        float height = _sprite.cachedTransform.localScale.y * scale.y;
        float width = _sprite.cachedTransform.localScale.x * scale.x;
        float half1 = height / 2f;
        float half2 = width / 2f;

        position = _nullIcon.localPosition;
        position.y = half1 - 20f;
        _nullIcon.localPosition = position;

        position = _nullCounter.localPosition;
        position.x = half2 - 10f;
        position.y = half1 + 10f;
        _nullCounter.localPosition = position;

        if (_nullBar.gameObject.activeSelf)
        {
            position = _nullBar.localPosition;
            position.x = -half2 + 10f;
            position.y = half1 + 10f;
            _nullBar.localPosition = position;
        }

        position = _nullNext.localPosition;
        position.y = _nullCounter.localPosition.y - 10f;
        _nullNext.localPosition = position;
    }

    /// <summary>
    /// Tap plays the touch sound and passes this icon to the parent's SelectTown handler. No error
    /// is raised if the parent has no such handler.
    /// </summary>
    private void Tap()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        _parentObj.SendMessage("SelectTown", this,SendMessageOptions.DontRequireReceiver);
    }

    private bool IsUzu()
    {
        return UzuId != InvalidUzuId && UzuScheduleId != InvalidScheduleId;
    }
}
