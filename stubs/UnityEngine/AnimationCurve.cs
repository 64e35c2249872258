// Stand-in for UnityEngine.AnimationCurve and Keyframe: a curve through keys, evaluated with the
// engine's cubic Hermite segments (tangents per key); outside the keys it holds the end values.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		readonly List<Keyframe> keyList = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			keyList.AddRange(keys);
			keyList.Sort((a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			if (keyList.Count == 0) return 0f;
			if (time <= keyList[0].time) return keyList[0].value;
			if (time >= keyList[keyList.Count - 1].time) return keyList[keyList.Count - 1].value;
			int i = 1;
			while (keyList[i].time < time) i++;
			Keyframe k0 = keyList[i - 1], k1 = keyList[i];
			float dt = k1.time - k0.time;
			// an infinite tangent means a step: the value holds until the next key
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
