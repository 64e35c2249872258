// Stand-in for UnityEngine.Application: level loading through the frame loop's scene table, the data
// folder (GAME_DATA_PATH), the platform and the player's settings.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}

		public static string bundleIdentifier = "com.example.game";

		static string levelName = string.Empty;

		static int levelIndex = -1;

		static int levelCount;

		internal static bool isQuitting;

		public static string loadedLevelName
		{
			get { return levelName; }
		}

		internal static int loadedLevel
		{
			get { return levelIndex; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
				{
					return RuntimePlatform.WindowsPlayer;
				}
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Path.GetTempPath(), "game-data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name)
		{
			EngineLoop.QueueLevel(name, null);
		}

		public static void LoadLevelAdditive(string name)
		{
			EngineLoop.QueueLevel(name, new AsyncOperation { additive = true });
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			EngineLoop.QueueLevel(name, operation);
			return operation;
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation operation = new AsyncOperation { additive = true };
			EngineLoop.QueueLevel(name, operation);
			return operation;
		}

		internal static void SetLoadedLevel(string name)
		{
			levelName = name;
			// Counts loads from 0 whatever the level, so the third load gives 2, where Unity gives
			// the level's build index.
			levelIndex = levelCount++;
		}

		/// <summary>
		/// Sends OnApplicationQuit at once and keeps running, where Unity ends the player.
		/// </summary>
		public static void Quit()
		{
			isQuitting = true;
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
			{
				Messages.Send(behaviour, "OnApplicationQuit");
			}
		}

		/// <summary>
		/// Only written to the log; Unity opens the address.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		internal static void Reset()
		{
			levelName = string.Empty;
			levelIndex = -1;
			levelCount = 0;
			isQuitting = false;
			logCallback = null;
		}
	}
}
