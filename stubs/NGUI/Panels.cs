// Stands in for NGUI 2.x UIPanel (clipping area and alpha), UIRoot (scales the UI to the screen
// height), UICamera (its event state: the last hit and the current touch) and UIViewport (sets a
// camera's screen rectangle from two corner objects).
using UnityEngine;

public class UIPanel : NGUIBehaviour
{
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] float mAlpha = 1f;

	/// <summary>The visible area in the panel's local space: x, y its centre, z, w its width and height.</summary>
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIRoot : NGUIBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The screen height the UI is laid out for.</summary>
	int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSize) return manualHeight;
			if (scalingStyle == Scaling.FixedSizeOnMobiles &&
				(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
				return manualHeight;
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	void Update()
	{
		float height = activeHeight;
		if (height > 0f)
		{
			float size = 2f / height;
			transform.localScale = new Vector3(size, size, size);
		}
	}
}

public class UICamera : NGUIBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	/// <summary>State of the touch (or mouse) being handled.</summary>
	public class MouseOrTouch
	{
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	/// <summary>What the last event's ray hit.</summary>
	public static RaycastHit lastHit;
	/// <summary>The touch being handled; a handler may stop the click that would follow a press.</summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();
}

public class UIViewport : NGUIBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	/// <summary>Fits this camera's normalised rectangle to the screen area between the corners.</summary>
	void LateUpdate()
	{
		if (topLeft == null || bottomRight == null || sourceCamera == null || mCam == null) return;
		Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
		Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
		Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
		float size = fullSize * rect.height;
		if (rect != mCam.rect) mCam.rect = rect;
		if (mCam.orthographicSize != size) mCam.orthographicSize = size;
	}
}
