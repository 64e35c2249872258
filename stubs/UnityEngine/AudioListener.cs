// Stand-in for UnityEngine.AudioListener: the ear of the scene. Nothing is played out loud here,
// so the spectrum of what it hears is silence.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			System.Array.Clear(samples, 0, samples.Length);
		}
	}
}
