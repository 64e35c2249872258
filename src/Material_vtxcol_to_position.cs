/*
 * Writes VtxColorToPosition into the "_VtxMove" float of this object's mesh or skinned-mesh
 * material every frame. It uses per-renderer material instances cached in Awake, and Awake also
 * calls Update once so the value applies immediately.
 */
using UnityEngine;

public class Material_vtxcol_to_position : MonoBehaviour
{
	public float VtxColorToPosition;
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
			_meshMaterial.SetFloat("_VtxMove", VtxColorToPosition);
		}
		if (_skinMeshMaterial != null)
		{
			_skinMeshMaterial.SetFloat("_VtxMove", VtxColorToPosition);
		}
	}
}
