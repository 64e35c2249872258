// Stand-in for UnityEngine.Animation (legacy): keeps the clip states and their play time so that
// isPlaying turns false once a clip that plays once has run its length, and a clip's events are sent
// to the object's scripts as it plays past them; it moves nothing.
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
			if (!target.enabled) Restart(target);
			target.enabled = true;
			return true;
		}

		// a clip started from its beginning: its events are sent again as it plays
		void Restart(AnimationState state)
		{
			state.time = 0f;
			state.nextEvent = 0;
			state.ranOut = false;
			if (state.clip.eventsInOrder.Length > 0 && !withEvents.Contains(this)) withEvents.Add(this);
		}

		// the animations playing clips with events, sent each frame after Update as the engine does
		static readonly List<Animation> withEvents = new List<Animation>();

		// sends each event that a playing clip has passed (all that are left once it ran to its end) to
		// the scripts on its object
		internal static void SendEvents()
		{
			foreach (Animation animation in withEvents.ToArray())
			{
				bool pending = false;
				foreach (AnimationState state in animation ? animation.states.ToArray() : new AnimationState[0])
				{
					AnimationEvent[] events = state.clip.eventsInOrder;
					bool playing = state.enabled;
					float time = playing ? state.time : state.ranOut ? float.MaxValue : float.MinValue;
					while (state.nextEvent < events.Length && events[state.nextEvent].time <= time && animation.gameObject.activeInHierarchy)
						animation.gameObject.SendMessage(events[state.nextEvent++].functionName);
					if (!playing) state.nextEvent = events.Length;
					pending |= state.nextEvent < events.Length;
				}
				if (!pending) withEvents.Remove(animation);
			}
		}

		internal static void ClearEvents() { withEvents.Clear(); }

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
			Restart(queued);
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
