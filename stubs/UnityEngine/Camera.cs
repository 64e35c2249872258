// Stand-in for UnityEngine.Camera: keeps its settings and does the real projection maths between
// world, viewport and screen points (perspective or orthographic); renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		float fixedAspect;

		public Camera() { cameras.Add(this); }

		// the enabled cameras of active objects
		public static Camera[] allCameras
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				return cameras.FindAll(c => c.isActiveAndEnabled).ToArray();
			}
		}
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		// width over height of the view unless set by hand
		public float aspect
		{
			get
			{
				if (fixedAspect > 0f) return fixedAspect;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { fixedAspect = value; }
		}

		// half the view's width and height at the given distance (perspective) or in world units (orthographic)
		Vector2 HalfExtents(float distance)
		{
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		// screen point to world: x, y in pixels, z the distance in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3(((position.x - r.x) / r.width - 0.5f) * 2f * half.x, ((position.y - r.y) / r.height - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			return new Vector3(r.x + (local.x / half.x * 0.5f + 0.5f) * r.width, r.y + (local.y / half.y * 0.5f + 0.5f) * r.height, local.z);
		}
		// from the near plane through the screen point (along the view axis when orthographic)
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}
}
