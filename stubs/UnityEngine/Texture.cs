// Stand-in for UnityEngine.Texture: the base of texture assets; it keeps its size and sampling settings.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int textureWidth;
		protected int textureHeight;
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;

		public virtual int width { get { return textureWidth; } set { textureWidth = value; } }
		public virtual int height { get { return textureHeight; } set { textureHeight = value; } }
	}
}
