// Stand-in for UnityEngine.Animation (legacy): keeps the clip states and their play time so that
// isPlaying turns false once a clip that plays once has run its length; it moves nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode = WrapMode.Default;

		// a clip the component does not hold (its art is not here) is added when first named: the
		// default clip when it has that name, else a blank one
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in states)
					if (state.name == name) return state;
				if (name == null) return null;
				if (clip != null && clip.name == name) return AddState(clip, name);
				AnimationClip blank = new AnimationClip();
				blank.name = name;
				return AddState(blank, name);
			}
		}

		AnimationState AddState(AnimationClip newClip, string name)
		{
			AnimationState state = new AnimationState(this, newClip, name);
			states.Add(state);
			return state;
		}

		public void AddClip(AnimationClip newClip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			AddState(newClip, newName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state == null ? null : state.clip;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states)
					if (state.enabled) return true;
				return false;
			}
		}
		public bool IsPlaying(string name)
		{
			foreach (AnimationState state in states)
				if (state.name == name) return state.enabled;
			return false;
		}

		public bool Play() { return Play(clip != null ? clip.name : null); }
		public bool Play(string animation)
		{
			AnimationState target = animation != null ? this[animation] : null;
			if (target == null) return false;
			foreach (AnimationState state in states)
				if (state != target) state.enabled = false;
			if (!target.enabled) target.time = 0f;
			target.enabled = true;
			return true;
		}

		// nothing is blended here: fading in amounts to playing
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		// queued behind the clips playing now: starts at once when nothing plays, else after the longest
		// of them has run out
		public AnimationState CrossFadeQueued(string animation)
		{
			if (!isPlaying)
			{
				Play(animation);
				return this[animation];
			}
			float remaining = 0f;
			foreach (AnimationState state in states)
				if (state.enabled) remaining = Mathf.Max(remaining, state.speed > 0f ? (state.length - state.time) / state.speed : 0f);
			AnimationState queued = this[animation];
			queued.enabled = true;
			queued.time = -remaining;
			return queued;
		}

		public void Stop()
		{
			foreach (AnimationState state in states)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}
		public void Rewind()
		{
			foreach (AnimationState state in states) state.time = 0f;
		}
		public void Rewind(string name)
		{
			foreach (AnimationState state in states)
				if (state.name == name) state.time = 0f;
		}

		// the states hold no curves, so sampling poses nothing
		public void Sample() { }
	}
}
