// Stand-in for UnityEngine.LineRenderer: keeps its points; draws nothing.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		// the widths only matter for drawing
		public void SetWidth(float start, float end) { }
	}
}
