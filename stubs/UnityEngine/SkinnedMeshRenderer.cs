// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer of a skinned mesh; draws nothing here.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
