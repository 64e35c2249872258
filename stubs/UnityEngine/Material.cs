// Stand-in for UnityEngine.Material: a shader and the property values set on it, kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Shader shader;
		public string[] shaderKeywords = new string[0];
		// the renderer this material was copied for by Renderer.material(s)
		internal Renderer instanceOwner;

		// a blank placeholder for a material asset that is not here (Resources.Load)
		Material() { }

		/// <summary>
		/// Every property map starts empty here, so a fresh material reads zero for each color and
		/// offset, a scale of one and no texture until a value is set, whereas Unity starts a new
		/// material from its shader's default property values.
		/// </summary>
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			floats = new Dictionary<string, float>(mat.floats);
			colors = new Dictionary<string, Color>(mat.colors);
			vectors = new Dictionary<string, Vector4>(mat.vectors);
			textures = new Dictionary<string, Texture>(mat.textures);
			offsets = new Dictionary<string, Vector2>(mat.offsets);
			scales = new Dictionary<string, Vector2>(mat.scales);
			shaderKeywords = (string[])mat.shaderKeywords.Clone();
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture
		{
			get { Texture value; textures.TryGetValue("_MainTex", out value); return value; }
			set { textures["_MainTex"] = value; }
		}
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		// without the shader's property list, a property counts as there once a value was set on it
		public bool HasProperty(string propertyName)
		{
			return floats.ContainsKey(propertyName) || colors.ContainsKey(propertyName) || vectors.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color value; colors.TryGetValue(propertyName, out value); return value; }
		public void SetVector(string propertyName, Vector4 value) { vectors[propertyName] = value; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 value; offsets.TryGetValue(propertyName, out value); return value; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 value;
			return scales.TryGetValue(propertyName, out value) ? value : Vector2.one;
		}
	}
}
