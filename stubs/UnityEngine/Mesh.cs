// Stand-in for UnityEngine.Mesh: vertices, uvs, normals and the index lists of each sub-mesh,
// with bounds and normals computed from them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] meshVertices = new Vector3[0];
		readonly List<int[]> subMeshes = new List<int[]>();
		readonly List<MeshTopology> topologies = new List<MeshTopology>();
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;

		public Mesh() { }

		public Vector3[] vertices
		{
			get { return (Vector3[])meshVertices.Clone(); }
			set
			{
				meshVertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return meshVertices.Length; } }
		public int subMeshCount { get { return subMeshes.Count; } }

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				for (int i = 0; i < subMeshes.Count; i++)
					if (topologies[i] == MeshTopology.Triangles) all.AddRange(subMeshes[i]);
				return all.ToArray();
			}
			set
			{
				subMeshes.Clear();
				topologies.Clear();
				SetIndices(value, MeshTopology.Triangles, 0);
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
		public MeshTopology GetTopology(int submesh) { return topologies[submesh]; }
		public int[] GetIndices(int submesh) { return (int[])subMeshes[submesh].Clone(); }
		public int[] GetTriangles(int submesh)
		{
			return submesh < subMeshes.Count && topologies[submesh] == MeshTopology.Triangles ? (int[])subMeshes[submesh].Clone() : new int[0];
		}

		public void RecalculateBounds()
		{
			if (meshVertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(meshVertices[0], Vector3.zero);
			foreach (Vector3 v in meshVertices) b.Encapsulate(v);
			bounds = b;
		}

		// each vertex gets the normalised sum of the faces around it (area weighted)
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[meshVertices.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = meshVertices[tris[i]], b = meshVertices[tris[i + 1]], c = meshVertices[tris[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				sums[tris[i]] += face;
				sums[tris[i + 1]] += face;
				sums[tris[i + 2]] += face;
			}
			for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
			normals = sums;
		}

		public void Optimize() { }

		public void Clear()
		{
			meshVertices = new Vector3[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
			colors = new Color[0];
			subMeshes.Clear();
			topologies.Clear();
			RecalculateBounds();
		}
	}
}
