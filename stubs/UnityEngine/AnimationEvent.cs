// Stand-in for UnityEngine.AnimationEvent: a function that a clip calls on its object's scripts when
// it plays past the event's time.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
	}
}
