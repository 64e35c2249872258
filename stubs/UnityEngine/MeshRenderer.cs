// Stand-in for UnityEngine.MeshRenderer: renders the mesh of its MeshFilter; draws nothing here.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
