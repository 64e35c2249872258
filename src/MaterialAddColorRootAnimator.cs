/*
 * Each frame, sets addColor as the _AddColor property on every MeshRenderer and
 * SkinnedMeshRenderer at or below this object, inactive ones included.
 */
using UnityEngine;

public class MaterialAddColorRootAnimator : MonoBehaviour {
	public Color addColor;
	private MeshRenderer[] _meshs;
	private SkinnedMeshRenderer[] _skinMeshs;
	
	void Awake() {
		ResetMaterial();
	}
	
	/// <summary>
	/// The renderer arrays are gathered only here, so call this again after renderers are added
	/// below this object.
	/// </summary>
	public void ResetMaterial() {
		_meshs = GetComponentsInChildren<MeshRenderer>(true);
		_skinMeshs = GetComponentsInChildren<SkinnedMeshRenderer>(true);
		Update();
	}

	void Update () {
		if (_meshs != null) {
			foreach( MeshRenderer mesh in _meshs ) {
				if (mesh != null) {
					mesh.material.SetColor("_AddColor", addColor);
				}
			}
		}
		if (_skinMeshs != null) {
			foreach (SkinnedMeshRenderer skinMesh in _skinMeshs) {
				if (skinMesh != null) {
					skinMesh.material.SetColor("_AddColor", addColor);
				}
			}
		}
	}
}
