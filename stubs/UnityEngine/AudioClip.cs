// Stand-in for UnityEngine.AudioClip: a sound asset with its length; no samples are held.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}
}
