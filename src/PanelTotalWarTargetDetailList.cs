/*
 * Shows the targets of one difficulty as a three-card carousel. The middle card is the current
 * target, and the outer two hold its neighbours in that difficulty's list, wrapping at both ends.
 * Initialize builds and binds the cards, BringIn plays the opening tween, and TweenEventReceiver
 * hooks the drag handlers when the tween reports forward. A drag or arrow tap rebinds all three
 * cards around the new target and springs the view back to the middle card. OK or cancel calls the
 * caller's callback once, and Dismiss reverses the tween so TweenEventReceiver can destroy the
 * panel on the reverse pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelTotalWarTargetDetailList : MonoBehaviour
{
    /// <summary>
    /// Number of cards built. SetIndex and FlickList treat card 1, the middle one, as the current
    /// target.
    /// </summary>
    private const int ITEM_NUM = 3;

	public UITweener _tweener = null;
	public GameObject _touchBlock = null;
    public SpringPanel _springPanel = null;
    public UIGrid _grid = null;

    public TweenScale _tweenMessage = null;

	/// <summary>
	/// Set by BringIn. OnTapOk and OnTapCancel invoke it without a null check, so BringIn must run
	/// before either of them.
	/// </summary>
	private Action<bool> _callback = null;
	private bool _destroy = false;

    /// <summary>
    /// Latches on the first OK or cancel, so the callback fires at most once per instance.
    /// </summary>
    private bool _selected = false;

    private int _difficulty = 0;

	private List<PanelTotalWarTargetDetail> _targetDetailList = null;

    private bool _enableFlick = false;
    private Vector2 _flickStartPos = Vector2.zero;
    private bool _disableInput = false;

    private int _curIndex = 0;

    /// <summary>
    /// Grid cell width read in Awake. A content x of -n * cellSizeX shows card n.
    /// </summary>
    private float cellSizeX;

    private bool _isSpringPanel = false;

    private PanelTotalWarTargetSelect _parent = null;

    public PanelTotalWarTargetSelect Parent
    {
        get { return _parent; }
        set { _parent = value; }
    }

	public TotalWarTargetInfo GetInfo()
	{
        // After SetIndex, card 1 always holds the current target, so this needs Initialize to have
        // run.
        PanelTotalWarTargetDetail item = _targetDetailList[1];
        return item.GetInfo();
	}

	// Use this for initialization
	void Awake () 
	{
        _enableFlick = false;
        _flickStartPos = Vector2.zero;
        _disableInput = false;

        _curIndex = 0;

        cellSizeX = _grid.cellWidth;

        _isSpringPanel = false;

		_callback = null;
		_destroy = false;

		_targetDetailList = new List<PanelTotalWarTargetDetail>();

	}

    void OnEnable()
    {
    }

    void OnDisable()
    {
        // The drag handlers are added in TweenEventReceiver and removed here.
        FingerGestures.OnFingerDragBegin -= TotalWarTargetDetailList_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= TotalWarTargetDetailList_OnFingerDragMove;
    }


	// Update is called once per frame
	void Update () 
	{
		
		if( SequenceManager.IsAndroidBack () && !SequenceManager.GetBlockFlag() )
		{
			// The back key cancels only after BringIn and while the panel is open or opening
			// (tweener forward).
			if(_callback != null && _tweener.direction == AnimationOrTween.Direction.Forward)
			{
                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				OnTapCancel();
			}
		}
	}

	public void DestroyItems()
	{
		for(int i = 0; i < _targetDetailList.Count; i++)
		{
			PanelTotalWarTargetDetail item = _targetDetailList[i];
		}
		_targetDetailList.Clear();
	}

	/// <summary>
	/// Takes the difficulty from info and instantiates ITEM_NUM cards under the grid. It then binds
	/// them around info's position in that difficulty's list and snaps the view to card 1.
	/// </summary>
	public void Initialize( TotalWarTargetInfo info )
    {
        _difficulty = info.difficulty;

        PanelTotalWarTargetDetail panel = null;

        GameObject prefab = null;
        GameObject obj = null;

        TotalWarTargetInfo[] infoList = DataManager.totalwar.targetdata.targetInfo[_difficulty];

        for (int i = 0; i < ITEM_NUM; i++)
        {

            if (prefab == null)
            {
                // The prefab is loaded once and reused for every card.
                prefab = (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_TotalWarTargetDetail");
            }
            obj = NGUITools.AddChild(_grid.gameObject, prefab);
            obj.name = String.Format("{0:D3}_Panel_TotalWarTargetDetail", i);
            panel = obj.GetComponent<PanelTotalWarTargetDetail>();

            _targetDetailList.Add(panel);
        }

        SetIndex(GetIndex(info));

        SetList(1);
	}

    /// <summary>
    /// Finds info by target_id in the current difficulty's list and returns its position, or 0 if
    /// it is absent.
    /// </summary>
    private int GetIndex(TotalWarTargetInfo info)
    {
        TotalWarTargetInfo[] infoList = DataManager.totalwar.targetdata.targetInfo[_difficulty];

        for (int i = 0; i < infoList.Length; i++)
        {
            if (info.target_id == infoList[i].target_id)
            {
                return i;
            }

        }
        return 0;
    }

    private void SetIndex(int index)
    {
        TotalWarTargetInfo[] infoList = DataManager.totalwar.targetdata.targetInfo[_difficulty];

        for (int i = 0; i < _targetDetailList.Count; i++)
        {
            // Card i shows entry index + i - 1, so card 1 shows the index itself. With 5 entries,
            // index 0 gives cards 4, 0, 1, and index 4 gives 3, 4, 0.
            int infoIndex = index + i - 1;
            if (infoIndex < 0)
            {
                infoIndex = infoList.Length - 1;
            }
            if (infoIndex >= infoList.Length)
            {
                infoIndex = 0;
            }

            PanelTotalWarTargetDetail panel = _targetDetailList[i];

            panel.Initialize(infoList[infoIndex]);
        }
    }

	public void BringIn(Action<bool> callback)
	{
		_callback = callback;
		// Restarts the tween from its beginning every time the panel is brought in.
		_tweener.ResetForward ();
		_tweener.Play (true);

        // SE再生
		SoundManager.GetSePlayer().PlaySE("SE_IRAI_WINDOW_01");
	}

	/// <summary>
	/// Hides the touch blocker and reverses both tweens, the message tween with no delay. It also
	/// records whether the reverse pass should destroy the panel.
	/// </summary>
	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive (false);
		_tweener.Play (false);

        _tweenMessage.delay = 0.0f;
        _tweenMessage.Play(false);

		_destroy = destroy;

	}


	void TweenEventReceiver()
	{
		if(_tweener.direction == AnimationOrTween.Direction.Forward)
		{
            // Handlers are added on every forward report.
            FingerGestures.OnFingerDragBegin  += TotalWarTargetDetailList_OnFingerDragBegin;
            FingerGestures.OnFingerDragMove += TotalWarTargetDetailList_OnFingerDragMove;
		}

		if(!_destroy)
		{
			return;
		}

		// Destroys only on the reverse pass, and only when Dismiss asked for it.
		if(_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}


    private void TotalWarTargetDetailList_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        // A flick can start only when there is more than one card, input is enabled, the UI
        // camera's last hit has a collider, and the finger is at y 180 or above.
        if (_targetDetailList.Count <= 1 || _disableInput)
        {
            _enableFlick = false;
            return;
        }
        RaycastHit hit = UICamera.lastHit;
        if (hit.collider == null)
        {
            _enableFlick = false;
            return;
        }
        // スクロールビュー描画域より上の場合はスワイプさせない
        if (fingerPos.y < 180f)
        {
            _enableFlick = false;
            return;
        }

        _enableFlick = true;
        _flickStartPos = fingerPos;
    }

    private void TotalWarTargetDetailList_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        if (!_enableFlick)
        {
            return;
        }

        float dx = fingerPos.x - _flickStartPos.x;
        // Each drag takes one step. Once horizontal travel exceeds 10 px, the sign of dx picks the
        // direction and the flick is disabled until the next drag begins. For example, start x 300
        // and now 312 give dx 12, which calls FlickList(12) and moves to the previous target.
        if (Mathf.Abs(dx) > 10f)
        {
            FlickList((int)dx);
            _enableFlick = false;
        }
    }


    private void SetList(int index)
    {
        // Clamps to the card range and snaps instantly by setting both the position and the spring
        // target.
        index = Mathf.Max(0, Mathf.Min(_targetDetailList.Count - 1, index));
        _curIndex = index;

        GameObject gameObject = _springPanel.cachedGameObject;

        Vector3 pos = _springPanel.cachedTransform.localPosition;
        pos.x = -1f * _curIndex * cellSizeX;
        _springPanel.cachedTransform.localPosition = pos;

        _springPanel.target = pos;
    }


    private void FlickList(int direction)
    {
        // Flicks are ignored while the parent reports a common dialog.
        if (_parent.isCommonDialog())
        {
            return;
        }

        int index = 0;
        // A positive direction (drag right or left arrow) picks the previous card, anything else
        // the next one. With _curIndex held at 1, the pick is card 0 or card 2.
        if (direction > 0)
        {
            index = _curIndex - 1;
        }
        else
        {
            index = _curIndex + 1;
        }

        if (index < 0)
        {
            index = _targetDetailList.Count - 1;
        }
        else if (index >= _targetDetailList.Count)
        {
            index = 0;
        }

        PanelTotalWarTargetDetail panel = _targetDetailList[index];

        // Rebinds all three cards around the picked card's target, so that target moves into card
        // 1.
        SetIndex(GetIndex(panel.GetInfo()));

        // カード一枚分ずらす
        _curIndex = 1;
        // The spring always returns to card 1. The jump below first shows the old target in its
        // new slot, so the slide looks continuous.
        Vector3 pos = _springPanel.cachedTransform.localPosition;
        pos.x = -1f * cellSizeX;
        _springPanel.target = pos;
        _springPanel.enabled = true;
        // TotalWarTargetDetailList_OnFinished unsubscribes itself when the slide ends.
        _springPanel.onFinished += TotalWarTargetDetailList_OnFinished;
        _isSpringPanel = true;

        // After stepping back, the old target sits in card 2, so the content jumps to -2 *
        // cellSizeX and springs to card 1. After stepping forward, it sits in card 0 at x 0.
        if (direction > 0)
        {
            GameObject gameObject = _springPanel.cachedGameObject;

            Vector3 localPosition = _springPanel.cachedTransform.localPosition;
            localPosition.x = -2 * cellSizeX;
            _springPanel.cachedTransform.localPosition = localPosition;
        }
        else
        {
            GameObject gameObject = _springPanel.cachedGameObject;

            Vector3 localPosition = _springPanel.cachedTransform.localPosition;
            localPosition.x = -0 * cellSizeX;
            _springPanel.cachedTransform.localPosition = localPosition;
        }

        // SE再生
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
    }

    public void TotalWarTargetDetailList_OnFinished()
    {
        _springPanel.onFinished -= TotalWarTargetDetailList_OnFinished;
        _isSpringPanel = false;
    }

	public void OnTapLeft()
	{
		// The left arrow behaves like a rightward drag and moves to the previous target.
		FlickList(1);
	}

	public void OnTapRight()
	{
		FlickList(-1);
	}

	public void OnTapCancel()
	{
        if (_selected)
            return;

        _selected = true;

		SoundManager.GetSePlayer().PlaySE("SE_IRAI_WINDOW_02");
		// False tells the caller the choice was cancelled.
		_callback(false);
	}

	public void OnTapOk()
	{
        if (_selected)
            return;

        _selected = true;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// True tells the caller to read GetInfo for the chosen target.
		_callback(true);
	}

}
