// Stands in for NGUI 2.x buttons and their helpers: UIButtonColor, UIButton, UIImageButton,
// UIButtonOffset, UIButtonScale, UIButtonTween, UIButtonMessage, UIEventListener and UICheckbox.
// They react to the messages NGUI's event system sends to the touched object (OnPress, OnHover,
// OnClick, OnDoubleClick), which the player or a test delivers with SendMessage.
using AnimationOrTween;
using UnityEngine;

/// <summary>Tints its target's widget while hovered or pressed.</summary>
public class UIButtonColor : NGUIBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public float duration = 0.2f;

	protected Color mColor;
	protected bool mStarted = false;
	protected bool mHighlighted = false;

	/// <summary>The colour shown when neither hovered nor pressed.</summary>
	public Color defaultColor
	{
		get { if (!mStarted) Init(); return mColor; }
		set { if (!mStarted) Init(); mColor = value; }
	}

	protected virtual void Start()
	{
		if (!mStarted) Init();
	}

	protected virtual void OnEnable()
	{
		if (mStarted && mHighlighted) OnHover(true);
	}

	protected virtual void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null)
			{
				tc.color = mColor;
				tc.enabled = false;
			}
		}
	}

	protected void Init()
	{
		mStarted = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) mColor = widget.color;
		else
		{
			Renderer ren = tweenTarget.GetComponent<Renderer>();
			mColor = ren != null && ren.material != null ? ren.material.color : Color.white;
		}
		OnEnable();
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) Init();
		if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (mHighlighted ? hover : mColor));
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mStarted) Init();
		if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
		mHighlighted = isOver;
	}
}

/// <summary>A button that can be switched off: off, it ignores touches and shows disabledColor.
/// The switch is its collider when it has one.</summary>
public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	bool mEnabled = true;

	/// <summary>
	/// Without a collider, this stub keeps the state in mEnabled and still updates the colour.
	/// NGUI's UIButton reports false in that case and its setter does nothing.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			if (isEnabled == value) return;
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			UpdateColor(value, false);
		}
	}

	protected override void OnEnable()
	{
		if (isEnabled) base.OnEnable();
		else UpdateColor(false, true);
	}

	protected override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

	protected override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }

	/// <summary>Turns the target to the default or the disabled colour, at once or over a short tween.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (tweenTarget == null && mStarted) return;
		if (!mStarted) Init();
		if (tweenTarget == null) return;
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate)
		{
			tc.color = c;
			tc.enabled = false;
		}
	}
}

/// <summary>Swaps its target sprite between normal, hover and pressed sprites.</summary>
public class UIImageButton : NGUIBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mEnabled = true;

	/// <summary>
	/// As with UIButton, a missing collider makes this stub fall back to mEnabled, whereas NGUI
	/// reports disabled and ignores the setter.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			if (isEnabled == value) return;
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			UpdateImage();
		}
	}

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	void OnEnable() { UpdateImage(); }

	void UpdateImage()
	{
		if (target == null) return;
		target.spriteName = isEnabled ? normalSprite : (string.IsNullOrEmpty(disabledSprite) ? normalSprite : disabledSprite);
		target.MakePixelPerfect();
	}

	void OnHover(bool isOver)
	{
		if (!isEnabled || target == null) return;
		target.spriteName = isOver ? hoverSprite : normalSprite;
		target.MakePixelPerfect();
	}

	void OnPress(bool pressed)
	{
		if (pressed) { if (target != null) { target.spriteName = pressedSprite; target.MakePixelPerfect(); } }
		else UpdateImage();
	}
}

/// <summary>Shifts its target while hovered or pressed.</summary>
public class UIButtonOffset : NGUIBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = Vector3.zero;
	public Vector3 pressed = new Vector3(2f, -2f);
	public float duration = 0.2f;

	Vector3 mPos;
	bool mStarted = false;
	bool mHighlighted = false;

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mPos = tweenTarget.localPosition;
	}

	void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenPosition tc = tweenTarget.GetComponent<TweenPosition>();
			if (tc != null)
			{
				tc.position = mPos;
				tc.enabled = false;
			}
		}
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		TweenPosition.Begin(tweenTarget.gameObject, duration, isPressed ? mPos + pressed : (mHighlighted ? mPos + hover : mPos));
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		TweenPosition.Begin(tweenTarget.gameObject, duration, isOver ? mPos + hover : mPos);
		mHighlighted = isOver;
	}
}

/// <summary>Scales its target while hovered or pressed.</summary>
public class UIButtonScale : NGUIBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 mScale;
	bool mStarted = false;
	bool mHighlighted = false;

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenScale tc = tweenTarget.GetComponent<TweenScale>();
			if (tc != null)
			{
				tc.scale = mScale;
				tc.enabled = false;
			}
		}
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : (mHighlighted ? Vector3.Scale(mScale, hover) : mScale));
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale);
		mHighlighted = isOver;
	}
}

/// <summary>Plays the tweens of one group on its target when triggered.</summary>
public class UIButtonTween : NGUIBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren = false;
	public GameObject eventReceiver;
	public string callWhenFinished;

	UITweener[] mTweens;

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed))
			Play(trigger != Trigger.OnPress || isPressed);
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnHover || (trigger == Trigger.OnHoverTrue && isOver) || (trigger == Trigger.OnHoverFalse && !isOver))
			Play(trigger != Trigger.OnHover || isOver);
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Play(true); }

	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Play(true); }

	void OnSelect(bool isSelected)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnSelect || (trigger == Trigger.OnSelectTrue && isSelected) || (trigger == Trigger.OnSelectFalse && !isSelected))
			Play(trigger != Trigger.OnSelect || isSelected);
	}

	void Update()
	{
		if (disableWhenFinished == DisableCondition.DoNotDisable || mTweens == null) return;
		bool isFinished = true, properDirection = true;
		foreach (UITweener tw in mTweens)
		{
			if (tw == null || tw.tweenGroup != tweenGroup) continue;
			if (tw.enabled) { isFinished = false; break; }
			if ((int)tw.direction != (int)disableWhenFinished) properDirection = false;
		}
		if (isFinished)
		{
			if (properDirection) tweenTarget.SetActive(false);
			mTweens = null;
		}
	}

	/// <summary>Plays the group forward (or as playDirection says), or in reverse.</summary>
	public void Play(bool forward)
	{
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			go.SetActive(true);
		}
		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		if (mTweens.Length == 0)
		{
			if (disableWhenFinished != DisableCondition.DoNotDisable) go.SetActive(false);
			return;
		}
		if (playDirection == Direction.Reverse) forward = !forward;
		foreach (UITweener tw in mTweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (!tw.enabled && !forward && tw.tweenFactor == 0f && playDirection != Direction.Toggle) continue;
			if (playDirection == Direction.Toggle) tw.Toggle();
			else tw.Play(forward);
			if (resetOnPlay) tw.Reset();
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				tw.eventReceiver = eventReceiver;
				tw.callWhenFinished = callWhenFinished;
			}
		}
	}
}

/// <summary>Sends functionName (with this object as argument) to its target when triggered.</summary>
public class UIButtonMessage : NGUIBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Passes the events its object receives on to delegates.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public object parameter;
	/// <summary>
	/// This stub forwards only clicks and presses. NGUI's UIEventListener also has delegates for
	/// hover, select, drag, drop, scroll, key, input and submit, and those events do nothing here.
	/// </summary>
	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	/// <summary>The listener on go, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>A checkbox: a click flips it and shows or hides its check sprite; a change is sent
/// to eventReceiver's functionName.</summary>
public class UICheckbox : NGUIBehaviour
{
	public UISprite checkSprite;
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value); }
	}

	void Awake()
	{
		mChecked = !startsChecked;
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }

	/// <summary>
	/// This stub has no radio group (NGUI's radioButtonRoot) and no onStateChange delegate, so
	/// checking one box never unchecks others, and a change is reported only through SendMessage.
	/// </summary>
	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state) return;
		mChecked = state;
		if (checkSprite != null) TweenAlpha.Begin(checkSprite.gameObject, 0.15f, mChecked ? 1f : 0f);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}
