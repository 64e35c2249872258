// Stands in for NGUI 2.x dragging: UIDraggablePanel (moves a clipped panel's contents, keeps them
// within the clip area and its scroll bars in step), UIDragPanelContents (passes drags on to the
// panel), UIDragObject (moves a target), SpringPanel and SpringPosition (ease a panel or an object
// to a target position over frame time).
using UnityEngine;

public class UIDraggablePanel : NGUIBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>The axes the contents move along.</summary>
	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public float scrollWheelFactor = 0.25f;
	public bool restrictWithinPanel = true;
	/// <summary>Where ResetPosition puts the contents: 0,0 shows their top left.</summary>
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public OnDragFinished onDragFinished;
	/// <summary>Set to put the contents back at relativePositionOnReset on the next LateUpdate.</summary>
	public bool repositionClipping = false;
	/// <summary>Whether a touch is holding the contents.</summary>
	public bool mPressed = false;

	UIPanel mPanel;
	float mScroll = 0f;
	bool mIgnoreCallbacks = false;
	bool mShouldMove = true;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// <summary>The contents' bounds in the panel's local space.</summary>
	internal Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	void Start()
	{
		UpdateScrollbars();
		if (horizontalScrollBar != null) horizontalScrollBar.onChange += OnScrollBar;
		if (verticalScrollBar != null) verticalScrollBar.onChange += OnScrollBar;
	}

	void OnScrollBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.scrollValue : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.scrollValue : 0f;
		SetDragAmount(x, y, false);
	}

	/// <summary>Moves the contents by relative (panel units) and the clip area the other way.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
		UpdateScrollbars();
	}

	/// <summary>Stops a spring that is moving the panel.</summary>
	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>Shows the part of the contents at x, y (0..1 from the top left).</summary>
	internal void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 cr = panel.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float bottom = b.min.y + hy, top = b.max.y - hy;
		Vector3 move = Vector3.zero;
		if (scale.x != 0f) move.x = cr.x - Mathf.Lerp(left, right, x);
		if (scale.y != 0f) move.y = cr.y - Mathf.Lerp(top, bottom, y);
		mIgnoreCallbacks = !updateScrollbars;
		MoveRelative(move);
		mIgnoreCallbacks = false;
	}

	/// <summary>Puts the contents back at relativePositionOnReset.</summary>
	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	/// <summary>Sets the scroll bars from where the contents stand in the clip area.</summary>
	internal void UpdateScrollbars()
	{
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
			SetBar(horizontalScrollBar, b.size.x, cr.z, (cr.x - cr.z * 0.5f) - b.min.x, b.max.x - (cr.x + cr.z * 0.5f));
		if (verticalScrollBar != null)
			SetBar(verticalScrollBar, b.size.y, cr.w, b.max.y - (cr.y + cr.w * 0.5f), (cr.y - cr.w * 0.5f) - b.min.y);
		mIgnoreCallbacks = false;
	}

	static void SetBar(UIScrollBar bar, float contentSize, float viewSize, float before, float after)
	{
		if (contentSize <= viewSize || contentSize <= 0f)
		{
			bar.barSize = 1f;
			bar.scrollValue = 0f;
			return;
		}
		float hidden = contentSize - viewSize;
		bar.barSize = viewSize / contentSize;
		bar.scrollValue = Mathf.Clamp01(before / hidden);
	}

	/// <summary>Brings the contents back inside the clip area, at once or with a spring.</summary>
	internal bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		Vector2 min = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f);
		Vector2 max = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
		Vector2 offset = NGUIMath.ConstrainRect(new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.max.y), min, max);
		Vector3 constraint = new Vector3(scale.x != 0f ? offset.x : 0f, scale.y != 0f ? offset.y : 0f, 0f);
		if (constraint.sqrMagnitude <= 0f) return false;
		if (instant) MoveRelative(constraint);
		else SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		return true;
	}

	/// <summary>A touch holds or lets go of the contents; letting go keeps them in bounds.</summary>
	internal void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		mPressed = pressed;
		if (pressed)
		{
			DisableSpring();
			return;
		}
		if (restrictWithinPanel) RestrictWithinBounds(false);
		if (onDragFinished != null) onDragFinished();
	}

	/// <summary>A held touch moved by delta (panel units): the contents follow along their axes.</summary>
	internal void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed || !gameObject.activeInHierarchy) return;
		MoveRelative(Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale));
	}

	/// <summary>The scroll wheel (or a scroll button) turned by delta.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || scrollWheelFactor == 0f) return;
		DisableSpring();
		mShouldMove = true;
		if (Mathf.Sign(mScroll) != Mathf.Sign(delta)) mScroll = 0f;
		mScroll += delta * scrollWheelFactor;
	}

	/// <summary>Repositions when asked; turns scrolling into movement, fading it out, and keeps the
	/// contents in bounds.</summary>
	void LateUpdate()
	{
		if (repositionClipping)
		{
			repositionClipping = false;
			SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
		}
		if (mScroll == 0f || !mShouldMove) return;
		float delta = Time.unscaledDeltaTime;
		MoveRelative(scale * (-mScroll * 500f * delta));
		mScroll *= 1f - NGUIMath.SpringFactor(20f, delta);
		if (Mathf.Abs(mScroll) < 0.0001f)
		{
			mScroll = 0f;
			if (restrictWithinPanel) RestrictWithinBounds(false);
		}
		else if (restrictWithinPanel) RestrictWithinBounds(true);
	}
}

/// <summary>Passes the presses and drags on its object to a draggable panel.</summary>
public class UIDragPanelContents : NGUIBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed) { if (enabled && draggablePanel != null) draggablePanel.Press(pressed); }

	void OnDrag(Vector2 delta) { if (enabled && draggablePanel != null) draggablePanel.Drag(delta); }

	void OnScroll(float delta) { if (enabled && draggablePanel != null) draggablePanel.Scroll(delta); }
}

/// <summary>Moves its target by the drags on its object.</summary>
public class UIDragObject : NGUIBehaviour
{
	public Transform target;
	public Vector3 scale = Vector3.one;

	bool mPressed = false;

	void OnPress(bool pressed) { if (enabled) mPressed = pressed; }

	void OnDrag(Vector2 delta)
	{
		if (!enabled || !mPressed || target == null) return;
		target.localPosition += Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
	}
}

/// <summary>Eases a draggable panel's contents to target, moving the clip area with them.</summary>
public class SpringPanel : NGUIBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;
	UIDraggablePanel mDrag;

	void Start()
	{
		mPanel = GetComponent<UIPanel>();
		mDrag = GetComponent<UIDraggablePanel>();
	}

	void Update()
	{
		Transform trans = transform;
		Vector3 before = trans.localPosition;
		Vector3 after = Vector3.Lerp(before, target, NGUIMath.SpringFactor(strength, Time.unscaledDeltaTime));
		bool finished = (after - target).magnitude < 0.01f;
		if (finished) after = target;
		trans.localPosition = after;
		Vector3 offset = after - before;
		if (mPanel != null)
		{
			Vector4 cr = mPanel.clipRange;
			cr.x -= offset.x;
			cr.y -= offset.y;
			mPanel.clipRange = cr;
		}
		if (mDrag != null) mDrag.UpdateScrollbars();
		if (finished)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>Gets or adds the spring on go and starts it toward pos.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}
}

/// <summary>Eases its object to target (local, or world when worldSpace).</summary>
public class SpringPosition : NGUIBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	void Update()
	{
		Transform trans = transform;
		Vector3 before = worldSpace ? trans.position : trans.localPosition;
		Vector3 after = Vector3.Lerp(before, target, NGUIMath.SpringFactor(strength, Time.deltaTime));
		bool finished = (after - target).magnitude < 0.001f;
		if (finished) after = target;
		if (worldSpace) trans.position = after;
		else trans.localPosition = after;
		if (!finished) return;
		enabled = false;
		if (onFinished != null) onFinished();
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Gets or adds the spring on go and starts it toward the local position pos.</summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}
}
