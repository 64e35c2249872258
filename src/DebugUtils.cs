using UnityEngine;

/// <summary>
/// The game's checks and error log. A failed Assert only logs, so execution goes on after it.
/// </summary>
public static class DebugUtils
{
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assert: " + message);
		}
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
