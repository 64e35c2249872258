/*
 * Each frame, writes six wave values and a colour into the shader properties of this object's mesh
 * and skinned-mesh materials. Both materials are fetched once in Awake and written straight away,
 * so the first frame already uses the inspector values.
 */
using UnityEngine;

public class Material_spiral_vtxc : MonoBehaviour {
	/// <summary>
	/// The six wave fields have no initialiser and start at 0; only Color has a start value, white.
	/// </summary>
	public float WaveAngle;
	public float WaveBaseDistance;
	public float WavePower;
	public float WaveSpeed;
	public float WaveLength;
	public float WaveArc;
	public Color Color = new Color (1f, 1f, 1f, 1f);
	
	private MeshRenderer _mesh;
	private SkinnedMeshRenderer _skinMesh;
	private Material _meshMaterial;
	/// <summary>
	/// Cached in Awake; reading .material there gives this renderer its own instance, so other
	/// objects sharing the material asset are untouched.
	/// </summary>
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
		Update();
	}
	
	void Update () {
		// Skipped when this object has no MeshRenderer; the property names must match the shader.
		if (_meshMaterial != null) {
			_meshMaterial.SetFloat("_WvAng", WaveAngle);
			_meshMaterial.SetFloat("_WvDist", WaveBaseDistance);
			_meshMaterial.SetFloat("_WvPow", WavePower);
			_meshMaterial.SetFloat("_WvSpeed", WaveSpeed);
			_meshMaterial.SetFloat("_WvLength", WaveLength);
			_meshMaterial.SetFloat("_WvArc", WaveArc);
			_meshMaterial.SetColor("_Color", Color);
		}
		if (_skinMeshMaterial != null) {
			_skinMeshMaterial.SetFloat("_WvAng", WaveAngle);
			_skinMeshMaterial.SetFloat("_WvDist", WaveBaseDistance);
			_skinMeshMaterial.SetFloat("_WvPow", WavePower);
			_skinMeshMaterial.SetFloat("_WvSpeed", WaveSpeed);
			_skinMeshMaterial.SetFloat("_WvLength", WaveLength);
			_skinMeshMaterial.SetFloat("_WvArc", WaveArc);
			_skinMeshMaterial.SetColor("_Color", Color);
		}
	}
}
