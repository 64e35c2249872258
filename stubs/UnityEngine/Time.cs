// Stand-in for UnityEngine.Time: the frame loop's clock.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;

		public static float fixedDeltaTime = 0.02f;

		static float frameDeltaTime;

		internal static bool inFixedStep;

		// Inside FixedUpdate the step is the fixed one, as in Unity.
		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; }
		}

		public static float unscaledDeltaTime { get; private set; }

		public static float time { get; private set; }

		public static float unscaledTime { get; private set; }

		// The frames' unscaled time: the loop's frames stand for real time.
		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameDeltaTime = step * timeScale;
			unscaledDeltaTime = step;
			unscaledTime += step;
			realtimeSinceStartup += step;
			time += frameDeltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			frameDeltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
