// Stand-in for UnityEngine.AudioSettings: the output device's mixing rate.
namespace UnityEngine
{
	public static class AudioSettings
	{
		public static int outputSampleRate = 44100;
	}
}
