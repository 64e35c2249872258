// Stand-in for UnityEngine.MeshFilter: holds a mesh (a blank one when none was given).
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh held;

		public Mesh mesh
		{
			get
			{
				if (held == null) held = new Mesh();
				return held;
			}
			set { held = value; }
		}
	}
}
