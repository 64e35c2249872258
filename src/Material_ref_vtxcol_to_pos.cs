/*
 * Each frame, copies two colours and three floats into the shader properties of this object's mesh
 * and skinned-mesh materials. The materials are fetched once in Awake and written straight away,
 * and an absent renderer is skipped.
 */
using UnityEngine;

public class Material_ref_vtxcol_to_pos : MonoBehaviour {
	public float RefTexUMove;
	public float RefTexUOffset;
	public float VtxColorToPosition;
	
	public Color MultipleColor = new Color (1f, 1f, 1f, 1f);
	/// <summary>
	/// Starts with every channel at zero, alpha included, while MultipleColor starts white.
	/// </summary>
	public Color AddColor = new Color (0f, 0f, 0f, 0f);
	
	private MeshRenderer _mesh;
	private SkinnedMeshRenderer _skinMesh;
	private Material _meshMaterial;
	/// <summary>
	/// Cached in Awake; reading .material there gives this renderer its own material instance.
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
		if (_meshMaterial != null) {
			// Property names must match the shader's; the two materials get identical values.
			_meshMaterial.SetColor("_Color", MultipleColor);
			_meshMaterial.SetColor("_AddColor", AddColor);
			_meshMaterial.SetFloat("_TexUMove", RefTexUMove);
			_meshMaterial.SetFloat("_TexUOffs", RefTexUOffset);
			_meshMaterial.SetFloat("_VtxMove", VtxColorToPosition);
		}
		if (_skinMeshMaterial != null) {
			_skinMeshMaterial.SetColor("_Color", MultipleColor);
			_skinMeshMaterial.SetColor("_AddColor", AddColor);
			_skinMeshMaterial.SetFloat("_TexUMove", RefTexUMove);
			_skinMeshMaterial.SetFloat("_TexUOffs", RefTexUOffset);
			_skinMeshMaterial.SetFloat("_VtxMove", VtxColorToPosition);
		}
	}
}
