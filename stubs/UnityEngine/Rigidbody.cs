// Stand-in for UnityEngine.Rigidbody: keeps its velocity; nothing is simulated.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}
}
