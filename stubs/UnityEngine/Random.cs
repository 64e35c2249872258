// Stand-in for UnityEngine.Random: pseudo-random numbers from one shared generator.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		// 0..1, both ends included
		public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

		// float range: min and max both included
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// int range: min included, max excluded (min when max <= min)
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
	}
}
