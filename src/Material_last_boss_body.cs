/*
 * Each frame, writes the public fields into named shader properties on this object's mesh and
 * skinned-mesh materials. Awake fetches each renderer's material once and applies the values
 * straight away, so the first rendered frame already has them. Both materials get the same
 * seventeen values, and a renderer that is absent is skipped.
 */
using UnityEngine;

public class Material_last_boss_body : MonoBehaviour {
	/// <summary>
	/// Fields with no initialiser, such as this one, SpiralPower, MonoColor and BlinkOffset, start
	/// at 0.
	/// </summary>
	public float VertexBroken;
	public float SpiralAngle = 3f;
	public float SpiralBaseDistance = 5f;
	public float SpiralPower;
	public float SpiralWaveSpeed = 5f;
	public float SpiralWaveLength = 4f;
	public float SpiralWaveArc = 1f;
	public float MonoColor;
	public float BrightnessColor = 1f;
	public Color UserMultipleColor = new Color (1f, 1f, 1f, 1f);
	public Color UserAddColor = new Color (0f, 0f, 0f, 1f);
	public float EdgeIntencity = 1f;
	public float EdgePower = 1f;
	public Color EdgeColor = new Color (0f, 0f, 0f, 1f);
	public float BlinkSpeed = 1f;
	public float BlinkScale = 1f;
	public float BlinkOffset;
	
	private MeshRenderer _mesh;
	private SkinnedMeshRenderer _skinMesh;
	/// <summary>
	/// Filled once in Awake. Reading Renderer.material gives this renderer its own material
	/// instance, so these values change only this object and not others that share the material
	/// asset.
	/// </summary>
	private Material _meshMaterial;
	private Material _skinMeshMaterial;
	
	void Awake() {
		_mesh = GetComponent<MeshRenderer>();
		_skinMesh = GetComponent<SkinnedMeshRenderer>();
		if (_mesh != null) {
			_meshMaterial = _mesh.material;
		}
		if (_skinMesh != null) {
			_skinMeshMaterial = _skinMesh.material;
		}
		// Applies the values once at once instead of waiting for the first Update.
		Update();
	}
	
	void Update () {
		// Each string must match a property name in the shader for its field to have an effect.
		// All seventeen are written every frame whether or not they changed.
		if (_meshMaterial != null) {
			_meshMaterial.SetFloat("_VtB", VertexBroken);
			_meshMaterial.SetFloat("_SpAng", SpiralAngle);
			_meshMaterial.SetFloat("_SpDist", SpiralBaseDistance);
			_meshMaterial.SetFloat("_SpPow", SpiralPower);
			_meshMaterial.SetFloat("_SpWSpeed", SpiralWaveSpeed);
			_meshMaterial.SetFloat("_SpWLength", SpiralWaveLength);
			_meshMaterial.SetFloat("_SpWArc", SpiralWaveArc);
			_meshMaterial.SetFloat("_MonoColor", MonoColor);
			_meshMaterial.SetFloat("_BrColor", BrightnessColor);
			_meshMaterial.SetColor("_UserColor", UserMultipleColor);
			_meshMaterial.SetColor("_UserAddColor", UserAddColor);
			_meshMaterial.SetFloat("_EdgeInt", EdgeIntencity);
			_meshMaterial.SetFloat("_EdgePow", EdgePower);
			_meshMaterial.SetColor("_EdgeColor", EdgeColor);
			_meshMaterial.SetFloat("_BlkSpeed", BlinkSpeed);
			_meshMaterial.SetFloat("_BlkScale", BlinkScale);
			_meshMaterial.SetFloat("_BlkOffset", BlinkOffset);
		}
		// Gets the same values as the mesh material, so an object with both renderer types shows
		// them the same.
		if (_skinMeshMaterial != null) {
			_skinMeshMaterial.SetFloat("_VtB", VertexBroken);
			_skinMeshMaterial.SetFloat("_SpAng", SpiralAngle);
			_skinMeshMaterial.SetFloat("_SpDist", SpiralBaseDistance);
			_skinMeshMaterial.SetFloat("_SpPow", SpiralPower);
			_skinMeshMaterial.SetFloat("_SpWSpeed", SpiralWaveSpeed);
			_skinMeshMaterial.SetFloat("_SpWLength", SpiralWaveLength);
			_skinMeshMaterial.SetFloat("_SpWArc", SpiralWaveArc);
			_skinMeshMaterial.SetFloat("_MonoColor", MonoColor);
			_skinMeshMaterial.SetFloat("_BrColor", BrightnessColor);
			_skinMeshMaterial.SetColor("_UserColor", UserMultipleColor);
			_skinMeshMaterial.SetColor("_UserAddColor", UserAddColor);
			_skinMeshMaterial.SetFloat("_EdgeInt", EdgeIntencity);
			_skinMeshMaterial.SetFloat("_EdgePow", EdgePower);
			_skinMeshMaterial.SetColor("_EdgeColor", EdgeColor);
			_skinMeshMaterial.SetFloat("_BlkSpeed", BlinkSpeed);
			_skinMeshMaterial.SetFloat("_BlkScale", BlinkScale);
			_skinMeshMaterial.SetFloat("_BlkOffset", BlinkOffset);
		}
	}
}
