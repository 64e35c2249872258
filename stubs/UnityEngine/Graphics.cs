// Stand-in for UnityEngine.Graphics: drawing calls; nothing is drawn here.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
