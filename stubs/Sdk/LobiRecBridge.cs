// Stand-in for the Lobi REC SDK's LobiRecBridge (game-play recording and the Lobi post and play
// views). This machine has no screen recorder and no Lobi views: recording is not supported, so
// nothing is ever captured or paused, and no view opens.
namespace Kayac.Lobi.SDK
{
	public static class LobiRecBridge
	{
		public static bool IsSupported()
		{
			return false;
		}

		public static void SetMicEnable(bool enabled)
		{
		}

		public static void SetMicVolume(float volume)
		{
		}

		public static void SetGameSoundVolume(float volume)
		{
		}

		public static void SetCapturePerFrame(int frame)
		{
		}

		public static void StartCapturing()
		{
		}

		public static void StopCapturing()
		{
		}

		public static void StopCapturingWithCallback(string gameObjectName, string callbackMethodName)
		{
		}

		public static bool IsCapturing()
		{
			return false;
		}

		public static bool IsPaused()
		{
			return false;
		}

		public static void PauseCapturing()
		{
		}

		public static void ResumeCapturing()
		{
		}

		public static void RegisterDismissingPostVideoViewNotification(string gameObjectName, string callbackMethodName)
		{
		}

		public static void PresentLobiPost(string title, string postDescrition, long score, string category, string metaJson)
		{
		}

		public static void PresentLobiPlay()
		{
		}

		public static void PresentLobiPlay(string userExid, string category, bool letsplay, string metaJson)
		{
		}
	}
}
