/*
 * Each frame, sets the main material colour of every MeshRenderer and SkinnedMeshRenderer at or
 * below this object, inactive ones included, to color.
 */
using UnityEngine;

public class MaterialRootAnimator : MonoBehaviour {
	public Color color;
	private MeshRenderer[] _meshs;
	private SkinnedMeshRenderer[] _skinMeshs;
	
	void Awake() {
		ResetMaterial();
	}
	
	public void ResetMaterial() {
		_meshs = GetComponentsInChildren<MeshRenderer>(true);
		_skinMeshs = GetComponentsInChildren<SkinnedMeshRenderer>(true);
		Update();
	}

	void Update () {
		if (_meshs != null) {
			foreach( MeshRenderer mesh in _meshs ) {
				// Renderers destroyed since ResetMaterial compare equal to null and are skipped
				// until the arrays are gathered again.
				if (mesh != null) {
					mesh.material.color = color;
				}
			}
		}
		if (_skinMeshs != null) {
			foreach (SkinnedMeshRenderer skinMesh in _skinMeshs) {
				if (skinMesh != null) {
					skinMesh.material.color = color;
				}
			}
		}
	}
}
