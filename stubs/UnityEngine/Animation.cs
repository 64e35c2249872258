// Stand-in for UnityEngine.Animation (legacy): keeps the clip states and their play time so that
// isPlaying turns false once a clip that plays once has run its length; it moves nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;

		// a clip the component does not hold is a blank one (its art is not here), added when first named
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in states)
					if (state.name == name) return state;
				if (name == null) return null;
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
			RemoveClip(newName);
			AddState(newClip, newName);
		}
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
		public AnimationClip GetClip(string name)
		{
			foreach (AnimationState state in states)
				if (state.name == name) return state.clip;
			return null;
		}
		public int GetClipCount() { return states.Count; }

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

		string DefaultName() { return clip != null ? clip.name : null; }

		public bool Play() { return Play(DefaultName()); }
		public bool Play(string animation)
		{
			AnimationState target = animation != null ? this[animation] : null;
			if (target == null) return false;
			foreach (AnimationState state in states)
				if (state != target && state.layer == target.layer) state.enabled = false;
			if (!target.enabled) target.time = 0f;
			target.enabled = true;
			target.weight = 1f;
			return true;
		}
		public bool Play(PlayMode mode) { return Play(DefaultName()); }
		public bool Play(string animation, PlayMode mode) { return Play(animation); }

		// nothing is blended here: fading in amounts to playing
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }

		// queued behind the clips playing now: starts at once when nothing plays, else waits its turn
		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return queue == QueueMode.PlayNow ? PlayNow(animation) : PlayQueued(animation); }
		public AnimationState PlayQueued(string animation)
		{
			if (!isPlaying) return PlayNow(animation);
			float remaining = 0f;
			foreach (AnimationState state in states)
				if (state.enabled) remaining = Mathf.Max(remaining, state.speed > 0f ? (state.length - state.time) / state.speed : 0f);
			AnimationState queued = this[animation];
			queued.enabled = true;
			queued.time = -remaining;
			return queued;
		}
		AnimationState PlayNow(string animation)
		{
			Play(animation);
			return this[animation];
		}

		public void Stop()
		{
			foreach (AnimationState state in states)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}
		public void Stop(string name)
		{
			foreach (AnimationState state in states)
				if (state.name == name)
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

		public IEnumerator GetEnumerator() { return new List<AnimationState>(states).GetEnumerator(); }
	}
}
