// Stand-in for UnityEngine.Input: no keyboard, mouse, touch screen or gyroscope is attached, so
// nothing is ever pressed or touched.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97,
		D = 100,
		Mouse0 = 323
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;

		public Vector2 position;

		public Vector2 deltaPosition;

		public float deltaTime;

		public int tapCount;

		public TouchPhase phase;
	}

	public sealed class Gyroscope
	{
		public bool enabled;

		public Vector3 rotationRateUnbiased
		{
			get { return Vector3.zero; }
		}

		public Vector3 rotationRate
		{
			get { return Vector3.zero; }
		}
	}

	public static class Input
	{
		static readonly Gyroscope gyroscope = new Gyroscope();

		public static Gyroscope gyro
		{
			get { return gyroscope; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public static bool GetKey(KeyCode key)
		{
			return false;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

	}
}
