// Stand-in for UnityEngine.Collider: a physics shape that can be switched on and off; nothing collides. Abstract, as
// no bare Collider exists in Unity: a placeholder asked for one gets the first concrete shape (a box).
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
	}
}
