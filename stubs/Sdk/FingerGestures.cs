// Stand-in for the FingerGestures input SDK. Finger 0 is the mouse (or first touch as the engine
// reports it): a press sends OnFingerDown, a release that has not moved sends OnFingerTap, and a
// move past a few pixels while pressed sends OnFingerDragBegin, then OnFingerDragMove each frame
// it moves and OnFingerDragEnd on release. Nothing is sent while the component is disabled.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;

	const float DragThreshold = 5f;

	static FingerGestures instance;

	public static FingerGestures Instance
	{
		get { return instance; }
	}

	Vector2 startPos;
	Vector2 lastPos;
	bool dragging;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		if (Input.GetMouseButtonDown(0))
		{
			startPos = lastPos = pos;
			dragging = false;
			if (OnFingerDown != null) OnFingerDown(0, pos);
		}
		else if (Input.GetMouseButton(0))
		{
			if (!dragging && (pos - startPos).magnitude > DragThreshold)
			{
				dragging = true;
				if (OnFingerDragBegin != null) OnFingerDragBegin(0, pos, startPos);
			}
			if (dragging && pos != lastPos)
			{
				if (OnFingerDragMove != null) OnFingerDragMove(0, pos, pos - lastPos);
			}
			lastPos = pos;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			if (dragging)
			{
				if (OnFingerDragEnd != null) OnFingerDragEnd(0, pos);
			}
			else if (OnFingerTap != null)
			{
				OnFingerTap(0, pos);
			}
			dragging = false;
		}
	}
}
