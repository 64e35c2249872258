/*
 * Each frame, copies color into the main material colour of this object's mesh or skinned-mesh
 * renderer, starting once in Awake.
 */
using UnityEngine;

public class MaterialAnimator : MonoBehaviour {
	public Color color;
	private MeshRenderer _mesh;
	private SkinnedMeshRenderer _skinMesh;
	
	void Awake() {
		_mesh = GetComponent<MeshRenderer>();
		_skinMesh = GetComponent<SkinnedMeshRenderer>();
		Update();
	}

	void Update () {
		if (_mesh != null) {
			_mesh.material.color = color;
		}
		if (_skinMesh != null) {
			_skinMesh.material.color = color;
		}
	}
}
