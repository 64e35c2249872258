// Stand-in for UnityEngine.AudioSource: keeps its settings and play state (Play, Pause, Stop) and
// the play position (time);
// a clip that does not loop counts as playing until its length has passed. Nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float spatialBlend;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public Audio.AudioMixerGroup outputAudioMixerGroup;

		bool playing;
		bool paused;
		float startedAt;

		public bool isPlaying
		{
			get
			{
				if (!playing || paused || clip == null) return false;
				if (!loop && (Time.time - startedAt) * Mathf.Abs(pitch) > clip.length) playing = false;
				return playing;
			}
		}

		public float time
		{
			get { return playing ? Mathf.Max(0f, (Time.time - startedAt) * Mathf.Abs(pitch)) : 0f; }
		}

		public void Play()
		{
			playing = true;
			paused = false;
			startedAt = Time.time;
		}
		public void PlayDelayed(float delay)
		{
			Play();
			startedAt += delay;
		}
		public void Pause() { paused = playing; }
		public void Stop()
		{
			playing = false;
			paused = false;
		}
	}
}
