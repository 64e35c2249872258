// Stand-in for UnityEngine.Collider: a physics shape that can be switched on and off; nothing collides.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}
}
