// Stand-in for UnityEngine.Debug: logs to the console (warnings and errors to stderr), draws nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild = true;

		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
			if (Application.logCallback != null)
			{
				Application.logCallback(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
			}
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				LogError("Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				LogError("Assertion failed: " + message);
			}
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

	}
}
