// Stand-in for UnityEngine.Mesh: vertices, uvs and the index lists of each sub-mesh, with bounds
// computed from the vertices.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] meshVertices = new Vector3[0];
		readonly List<int[]> subMeshes = new List<int[]>();
		readonly List<MeshTopology> topologies = new List<MeshTopology>();
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])meshVertices.Clone(); }
			set
			{
				meshVertices = (Vector3[])value.Clone();
				bounds = new Bounds(meshVertices.Length > 0 ? meshVertices[0] : Vector3.zero, Vector3.zero);
				foreach (Vector3 v in meshVertices) bounds.Encapsulate(v);
			}
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			while (subMeshes.Count <= submesh)
			{
				subMeshes.Add(new int[0]);
				topologies.Add(MeshTopology.Triangles);
			}
			subMeshes[submesh] = (int[])indices.Clone();
			topologies[submesh] = topology;
		}
		public int[] GetTriangles(int submesh)
		{
			return submesh < subMeshes.Count && topologies[submesh] == MeshTopology.Triangles ? (int[])subMeshes[submesh].Clone() : new int[0];
		}

		// normals only matter for drawing, which is not done here
		public void RecalculateNormals() { }
		public void Optimize() { }
	}
}
