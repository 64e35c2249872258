// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer of a skinned mesh; draws nothing here.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
	}
}
