/*
 * Pushes spiral, lighting, colour and edge settings from the inspector into the material of this
 * object's MeshRenderer and/or SkinnedMeshRenderer. Awake caches each renderer's material once.
 * Update then copies every public field into it under a fixed shader property name each frame, so
 * runtime edits show on the next frame. Both branches write the same fifteen properties. A
 * renderer missing at Awake is skipped for the component's lifetime.
 */
using UnityEngine;

public class Material_the_black_body : MonoBehaviour
{
	public float MonoColor;
	public float SpiralAngle = 3f;
	public float SpiralBaseDistance = 3f;
	public float SpiralPower = 2f;
	public float SpiralWaveSpeed = 5f;
	public float SpiralWaveLength = 8f;
	public float SpiralWaveArc = 1f;
	public Vector3 LightVector = new Vector3(-1f, 1f, 1f);
	public Color LightColor = new Color(1f, 1f, 1f, 1f);
	public Color ShadowColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public float BrightnessColor = 1f;
	public Color UserMultipleColor = new Color(1f, 1f, 1f, 1f);
	public Color UserAddColor = new Color(0f, 0f, 0f, 1f);
	public float EdgeIntencity = 1f;
	public Color EdgeColor = new Color(0f, 0f, 0f, 1f);
	/// <summary>
	/// Set in Awake. Either may stay null when that component is absent, and Update then skips the
	/// matching branch.
	/// </summary>
	private MeshRenderer _mesh;
	private SkinnedMeshRenderer _skinMesh;
	private Material _meshMaterial;
	private Material _skinMeshMaterial;

	private void Awake()
	{
		_mesh = GetComponent<MeshRenderer>();
		_skinMesh = GetComponent<SkinnedMeshRenderer>();
		if (_mesh != null)
		{
			// Reading .material gives this renderer its own material instance, so the writes below
			// do not change the shared asset.
			_meshMaterial = _mesh.material;
		}
		if (_skinMesh != null)
		{
			_skinMeshMaterial = _skinMesh.material;
		}
		// Applies the field values as soon as the component wakes instead of waiting for the first
		// Update tick.
		Update();
	}

	private void Update()
	{
		if (_meshMaterial != null)
		{
			// Each string must match a property name in the material's shader. Values are resent
			// every frame whether or not they changed.
			_meshMaterial.SetFloat("_SpAng", SpiralAngle);
			_meshMaterial.SetFloat("_SpDist", SpiralBaseDistance);
			_meshMaterial.SetFloat("_Sppow", SpiralPower);
			_meshMaterial.SetFloat("_SpWSpeed", SpiralWaveSpeed);
			_meshMaterial.SetFloat("_SpWLength", SpiralWaveLength);
			_meshMaterial.SetFloat("_SpWArc", SpiralWaveArc);
			_meshMaterial.SetVector("_LtVector", LightVector);
			_meshMaterial.SetColor("_LtColor", LightColor);
			_meshMaterial.SetColor("_SdColor", ShadowColor);
			_meshMaterial.SetFloat("_MonoColor", MonoColor);
			_meshMaterial.SetFloat("_BrColor", BrightnessColor);
			_meshMaterial.SetColor("_UserColor", UserMultipleColor);
			_meshMaterial.SetColor("_UserAddColor", UserAddColor);
			_meshMaterial.SetFloat("_EdgeInt", EdgeIntencity);
			_meshMaterial.SetColor("_EdgeColor", EdgeColor);
		}
		if (_skinMeshMaterial != null)
		{
			_skinMeshMaterial.SetFloat("_SpAng", SpiralAngle);
			_skinMeshMaterial.SetFloat("_SpDist", SpiralBaseDistance);
			_skinMeshMaterial.SetFloat("_Sppow", SpiralPower);
			_skinMeshMaterial.SetFloat("_SpWSpeed", SpiralWaveSpeed);
			_skinMeshMaterial.SetFloat("_SpWLength", SpiralWaveLength);
			_skinMeshMaterial.SetFloat("_SpWArc", SpiralWaveArc);
			_skinMeshMaterial.SetVector("_LtVector", LightVector);
			_skinMeshMaterial.SetColor("_LtColor", LightColor);
			_skinMeshMaterial.SetColor("_SdColor", ShadowColor);
			_skinMeshMaterial.SetFloat("_MonoColor", MonoColor);
			_skinMeshMaterial.SetFloat("_BrColor", BrightnessColor);
			_skinMeshMaterial.SetColor("_UserColor", UserMultipleColor);
			_skinMeshMaterial.SetColor("_UserAddColor", UserAddColor);
			_skinMeshMaterial.SetFloat("_EdgeInt", EdgeIntencity);
			_skinMeshMaterial.SetColor("_EdgeColor", EdgeColor);
		}
	}
}
