// Stand-in for UnityEngine.AudioClip: a sound asset with its length; no samples are held.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public int frequency = 44100;
		public int channels = 2;

		public int samples { get { return (int)(length * frequency); } }
	}
}
