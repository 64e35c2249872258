// Stand-in for UnityEngine.AnimationClip: a named clip with a length; it moves nothing when sampled.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Default;

		// the clip holds no curves here, so sampling leaves the object where it is
		public void SampleAnimation(GameObject go, float time) { }
	}
}
