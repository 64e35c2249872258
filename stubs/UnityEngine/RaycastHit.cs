// Stand-in for UnityEngine.RaycastHit: what a ray struck.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
