// Stand-in for UnityEngine.LineRenderer: keeps its points and widths; draws nothing.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public float startWidth = 1f;
		public float endWidth = 1f;
		public bool useWorldSpace = true;

		public int positionCount
		{
			get { return positions.Length; }
			set { System.Array.Resize(ref positions, value); }
		}

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}
}
