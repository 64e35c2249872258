// Stand-in for UnityEngine.AnimationClip: a named clip with a length and its events; it moves nothing
// when sampled.
using System;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Default;
		AnimationEvent[] clipEvents = new AnimationEvent[0];

		// the clip holds no curves here, so sampling leaves the object where it is
		public void SampleAnimation(GameObject go, float time) { }

		// kept in order of time, as the clip calls them
		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])clipEvents.Clone(); }
			set
			{
				clipEvents = (AnimationEvent[])value.Clone();
				Array.Sort(clipEvents, (a, b) => a.time.CompareTo(b.time));
			}
		}

		internal AnimationEvent[] eventsInOrder { get { return clipEvents; } }
	}
}
