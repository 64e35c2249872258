// Stand-in for UnityEngine.Random: pseudo-random numbers from one shared generator.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();
		static int currentSeed;

		public static int seed
		{
			get { return currentSeed; }
			set { currentSeed = value; generator = new System.Random(value); }
		}

		// 0..1, both ends included
		public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

		// float range: min and max both included
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// int range: min included, max excluded (min when max <= min)
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }

		public static Quaternion rotation { get { return Quaternion.AngleAxis(Range(0f, 360f), onUnitSphere); } }
	}
}
