// Stand-in for UnityEngine.ParticleSystem: keeps its settings and play state; once played it runs
// for its start delay, duration and particle lifetime, then stops. Nothing is emitted.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public float startDelay;
		public float startLifetime = 5f;
		public float startRotation;
		public Color startColor = Color.white;
		public bool enableEmission = true;

		bool playing;
		bool paused;
		float startedAt;
		float pausedAt;

		public bool isPlaying
		{
			get
			{
				if (playing && !paused && Time.time - startedAt > startDelay + duration + startLifetime) playing = false;
				return playing && !paused;
			}
		}
		public bool isPaused { get { return paused; } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.paused) system.startedAt += Time.time - system.pausedAt;
				else if (!system.isPlaying) system.startedAt = Time.time;
				system.playing = true;
				system.paused = false;
			}
		}
		public void Stop()
		{
			foreach (ParticleSystem system in Systems(true))
			{
				system.playing = false;
				system.paused = false;
			}
		}

		// fast-forwards to t seconds after a fresh start and leaves the system paused there, like the engine
		public void Simulate(float t)
		{
			foreach (ParticleSystem system in Systems(true))
			{
				system.startedAt = Time.time - t;
				system.pausedAt = Time.time;
				system.playing = true;
				system.paused = true;
			}
		}
	}
}
