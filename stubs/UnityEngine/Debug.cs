// Stand-in for UnityEngine.Debug: logs to the console (warnings and errors to stderr) and hands each
// message to the callback set by Application.RegisterLogCallback.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(TextWriter writer, string prefix, string message, string stackTrace, LogType type)
		{
			writer.WriteLine(prefix + message);
			if (Application.logCallback != null)
			{
				// With no trace given, the callback gets the .NET Environment.StackTrace of this
				// call, so its frames and format are those of .NET, not the engine's log trace.
				Application.logCallback(message, stackTrace ?? Environment.StackTrace, type);
			}
		}

		public static void Log(object message)
		{
			Write(Console.Out, string.Empty, message == null ? "Null" : message.ToString(), null, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write(Console.Error, "Warning: ", message == null ? "Null" : message.ToString(), null, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write(Console.Error, "Error: ", message == null ? "Null" : message.ToString(), null, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
			if (Application.logCallback != null)
			{
				Application.logCallback(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
			}
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(Console.Error, "Error: ", "Assertion failed", null, LogType.Assert);
			}
		}
	}
}
