// Stand-in for UnityEngine.MeshFilter: holds a mesh; `mesh` gives this filter its own copy of the
// shared mesh the first time it is asked for, like the engine.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh shared;
		bool instanced;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; instanced = false; }
		}

		public Mesh mesh
		{
			get
			{
				if (shared == null) shared = new Mesh();
				else if (!instanced) shared = Copy(shared);
				instanced = true;
				return shared;
			}
			set { shared = value; instanced = true; }
		}

		static Mesh Copy(Mesh source)
		{
			Mesh copy = new Mesh();
			copy.name = source.name + " Instance";
			copy.vertices = source.vertices;
			copy.uv = (Vector2[])source.uv.Clone();
			copy.normals = (Vector3[])source.normals.Clone();
			copy.colors = (Color[])source.colors.Clone();
			for (int i = 0; i < source.subMeshCount; i++) copy.SetIndices(source.GetIndices(i), source.GetTopology(i), i);
			copy.bounds = source.bounds;
			return copy;
		}
	}
}
