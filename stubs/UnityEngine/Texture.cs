// Stand-in for UnityEngine.Texture: the base of texture assets; it keeps its size.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int textureWidth;
		protected int textureHeight;

		public virtual int width { get { return textureWidth; } set { textureWidth = value; } }
		public virtual int height { get { return textureHeight; } set { textureHeight = value; } }
	}
}
