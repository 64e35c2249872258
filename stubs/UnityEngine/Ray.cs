// Stand-in for UnityEngine.Ray: an origin and a normalised direction.
namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 origin { get; }
		public Vector3 direction { get; }

		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", origin, direction); }
	}
}
