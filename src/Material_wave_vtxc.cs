/*
 * Feeds nine wave settings and a tint colour from the inspector into the material of this object's
 * MeshRenderer and/or SkinnedMeshRenderer. Awake caches each renderer's own material instance and
 * runs Update once. Update then writes all ten values every frame, so runtime changes to the
 * fields take effect on the next frame.
 */
using UnityEngine;

public class Material_wave_vtxc : MonoBehaviour
{
	/// <summary>
	/// All wave fields default to 0, so the material receives zeros until they are set in the
	/// inspector or from code.
	/// </summary>
	public float XWaveLength;
	public float XWaveAmplitude;
	public float XWaveSpeed;
	public float YWaveLength;
	public float YWaveAmplitude;
	public float YWaveSpeed;
	public float WaveTaper;
	public float WaveStep;
	public float WaveOffset;
	public Color Color = new Color(1f, 1f, 1f, 1f);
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
			_meshMaterial = _mesh.material;
		}
		if (_skinMesh != null)
		{
			_skinMeshMaterial = _skinMesh.material;
		}
		Update();
	}

	private void Update()
	{
		if (_meshMaterial != null)
		{
			// Property names must match the shader's. The skinned branch below writes the
			// identical set.
			_meshMaterial.SetFloat("_WvLenX", XWaveLength);
			_meshMaterial.SetFloat("_WvAmpX", XWaveAmplitude);
			_meshMaterial.SetFloat("_WvSpdX", XWaveSpeed);
			_meshMaterial.SetFloat("_WvLenY", YWaveLength);
			_meshMaterial.SetFloat("_WvAmpY", YWaveAmplitude);
			_meshMaterial.SetFloat("_WvSpdY", YWaveSpeed);
			_meshMaterial.SetFloat("_WvTap", WaveTaper);
			_meshMaterial.SetFloat("_WvStep", WaveStep);
			_meshMaterial.SetFloat("_WvOffs", WaveOffset);
			_meshMaterial.SetColor("_Color", Color);
		}
		if (_skinMeshMaterial != null)
		{
			_skinMeshMaterial.SetFloat("_WvLenX", XWaveLength);
			_skinMeshMaterial.SetFloat("_WvAmpX", XWaveAmplitude);
			_skinMeshMaterial.SetFloat("_WvSpdX", XWaveSpeed);
			_skinMeshMaterial.SetFloat("_WvLenY", YWaveLength);
			_skinMeshMaterial.SetFloat("_WvAmpY", YWaveAmplitude);
			_skinMeshMaterial.SetFloat("_WvSpdY", YWaveSpeed);
			_skinMeshMaterial.SetFloat("_WvTap", WaveTaper);
			_skinMeshMaterial.SetFloat("_WvStep", WaveStep);
			_skinMeshMaterial.SetFloat("_WvOffs", WaveOffset);
			_skinMeshMaterial.SetColor("_Color", Color);
		}
	}
}
