// Stand-in for UnityEngine.BoxCollider: a box given by centre and size in local space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
