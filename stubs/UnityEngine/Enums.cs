// Stand-in for the engine's plain enumerations used by rendering, audio and animation calls.
namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }
	public enum FFTWindow { BlackmanHarris = 5 }
	public enum TextureFormat { ARGB32 = 5, RGB565 = 7 }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum MeshTopology { Triangles = 0 }
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1 }
	public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1 }
}
