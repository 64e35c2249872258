// Stand-in for UnityEngine.Audio.AudioMixerGroup: the mixer group an AudioSource sends to.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
