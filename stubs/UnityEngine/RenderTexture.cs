// Stand-in for UnityEngine.RenderTexture: a texture a camera renders into; it keeps its settings.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTextureFormat format;
		bool created;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			textureWidth = width;
			textureHeight = height;
			this.depth = depth;
			this.format = format;
		}
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public bool Create() { created = true; return true; }
		public void Release() { created = false; }
		public bool IsCreated() { return created; }
	}
}
