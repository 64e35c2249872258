// Stand-in for UnityEngine.Input: no keyboard, mouse, touch screen or gyroscope is attached, so
// nothing is ever pressed.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		D = 100
	}

	public sealed class Gyroscope
	{
		public bool enabled;

		public Vector3 rotationRateUnbiased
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

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}
	}
}
