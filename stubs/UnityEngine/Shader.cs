// Stand-in for UnityEngine.Shader: shaders are art that is not here; Find gives a blank shader of
// that name, and property names get lasting ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

		public int maximumLOD = -1;

		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!propertyIds.TryGetValue(name, out id))
			{
				id = propertyIds.Count + 1;
				propertyIds[name] = id;
			}
			return id;
		}

		public static void WarmupAllShaders() { }
	}
}
