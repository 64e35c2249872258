// Stand-in for UnityEngine.RaycastHit: what a ray struck.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
	}
}
