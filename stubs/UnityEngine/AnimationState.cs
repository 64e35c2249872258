// Stand-in for UnityEngine.AnimationState: the play state of one clip inside an Animation
// (time, speed, wrap mode, enabled); its time runs on with Time.time while enabled, and the clip's
// events are sent as it passes them.
namespace UnityEngine
{
	public class AnimationState
	{
		readonly Animation owner;
		float stateTime;
		float syncedAt;
		bool stateEnabled;

		// the clip's events not yet sent since it was last started, and whether it ran to its end
		internal int nextEvent;
		internal bool ranOut;

		internal readonly string name;
		internal readonly AnimationClip clip;
		public float speed = 1f;
		public WrapMode wrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
		}

		public float length { get { return clip.length; } }

		internal bool enabled
		{
			get { Advance(); return stateEnabled; }
			set { Advance(); stateEnabled = value; }
		}

		public float time
		{
			get { Advance(); return stateTime; }
			set { Advance(); stateTime = value; }
		}

		// brings the time up to the engine clock; a clip that plays once stops (and rewinds) at its end,
		// seen from the next frame on
		void Advance()
		{
			float now = Time.time;
			if (stateEnabled && owner.enabled && now != syncedAt)
			{
				stateTime += (now - syncedAt) * speed;
				WrapMode mode = wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
				if (mode == WrapMode.Once && (speed >= 0f ? stateTime >= length : stateTime <= 0f))
				{
					stateEnabled = false;
					stateTime = 0f;
					ranOut = true;
				}
			}
			syncedAt = now;
		}
	}
}
