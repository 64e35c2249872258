// Stand-in for UnityEngine.AudioSource: keeps its settings and play state (Play, Pause, Stop);
// a clip that does not loop counts as playing until its length has passed. Nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float spatialBlend;
		public int priority = 128;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public Audio.AudioMixerGroup outputAudioMixerGroup;

		bool playing;
		bool paused;
		float startedAt;
		float pausedAt;

		float Elapsed { get { return ((paused ? pausedAt : Time.time) - startedAt) * Mathf.Abs(pitch); } }

		public float time
		{
			get
			{
				if (!playing || clip == null) return 0f;
				return loop && clip.length > 0f ? Mathf.Repeat(Elapsed, clip.length) : Mathf.Min(Elapsed, clip.length);
			}
			set { startedAt = (paused ? pausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f); }
		}

		public bool isPlaying
		{
			get
			{
				if (!playing || paused) return false;
				if (clip == null) return false;
				if (!loop && Elapsed > clip.length) playing = false;
				return playing;
			}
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
		public void PlayOneShot(AudioClip oneShot) { }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
		public void Pause()
		{
			if (!playing || paused) return;
			paused = true;
			pausedAt = Time.time;
		}
		public void UnPause()
		{
			if (!paused) return;
			startedAt += Time.time - pausedAt;
			paused = false;
		}
		public void Stop()
		{
			playing = false;
			paused = false;
		}
	}
}
