// Stand-in for UnityEngine.RenderTexture: a texture a camera renders into; it keeps its size.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			textureWidth = width;
			textureHeight = height;
		}
	}
}
