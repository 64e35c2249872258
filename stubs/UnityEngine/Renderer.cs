// Stand-in for UnityEngine.Renderer: holds the materials and render settings; draws nothing.
// Like the engine, `material`/`materials` hand out this renderer's own copies of its materials.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		public bool enabled = true;
		public bool receiveShadows = true;
		public bool useLightProbes = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		public Rendering.ReflectionProbeUsage reflectionProbeUsage = Rendering.ReflectionProbeUsage.BlendProbes;

		public Material material
		{
			get
			{
				if (shared.Length == 0) shared = new Material[] { new Material((Shader)null) };
				return materials[0];
			}
			set { shared = new Material[] { value }; }
		}
		// a material made for another renderer (this one's original, when it was copied) is copied again
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
					if (shared[i] != null && shared[i].instanceOwner != this) shared[i] = Instance(shared[i]);
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])value.Clone(); }
		}

		Material Instance(Material source)
		{
			Material copy = new Material(source);
			copy.name = source.name + " (Instance)";
			copy.instanceOwner = this;
			return copy;
		}

		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
}
