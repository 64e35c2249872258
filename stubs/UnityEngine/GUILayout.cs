// Stand-in for UnityEngine.GUILayout (immediate-mode debug GUI): lays out nothing and is never clicked.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal readonly float value;

		internal GUILayoutOption(float value)
		{
			this.value = value;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption(height);
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void Space(float pixels)
		{
		}

		/// <summary>
		/// Never clicked here, so always false; Unity returns true in the frame the button is
		/// clicked.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}
	}
}
