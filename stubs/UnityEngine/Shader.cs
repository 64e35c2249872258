// Stand-in for UnityEngine.Shader: shaders are art that is not here; Find gives a blank shader of
// that name.
namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public static void WarmupAllShaders() { }
	}
}
