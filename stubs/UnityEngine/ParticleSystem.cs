// Stand-in for UnityEngine.ParticleSystem: keeps its settings and play state; a system that does
// not loop plays for its start delay, duration and particle lifetime, then stops. Nothing is emitted.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop;
		public float startDelay;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startRotation;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public float playbackSpeed = 1f;

		bool playing;
		bool paused;
		float startedAt;
		float pausedAt;

		public float time
		{
			get
			{
				if (!playing) return 0f;
				float elapsed = ((paused ? pausedAt : Time.time) - startedAt) * playbackSpeed - startDelay;
				return loop ? Mathf.Repeat(elapsed, duration) : Mathf.Clamp(elapsed, 0f, duration);
			}
		}

		public bool isPlaying
		{
			get
			{
				if (playing && !paused && !loop && (Time.time - startedAt) * playbackSpeed > startDelay + duration + startLifetime) playing = false;
				return playing && !paused;
			}
		}
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !isPlaying && !paused; } }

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
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.playing = false;
				system.paused = false;
			}
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				if (system.isPlaying)
				{
					system.paused = true;
					system.pausedAt = Time.time;
				}
		}
		public void Clear() { }
		public void Clear(bool withChildren) { }

		// fast-forwards by t seconds and leaves the system paused there, like the engine
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				float now = Time.time;
				if (restart || !system.playing) system.startedAt = now;
				system.startedAt -= t / Mathf.Max(system.playbackSpeed, 0.0001f);
				system.playing = true;
				system.paused = true;
				system.pausedAt = now;
			}
		}
	}
}
