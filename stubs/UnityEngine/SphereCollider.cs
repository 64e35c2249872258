// Stand-in for UnityEngine.SphereCollider: a sphere given by centre and radius in local space.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}
}
