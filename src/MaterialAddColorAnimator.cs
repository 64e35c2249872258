/*
 * Each frame, sets addColor as the _AddColor property of this object's mesh or skinned-mesh
 * material; Awake resets it to black and applies it once.
 */
using UnityEngine;

public class MaterialAddColorAnimator : MonoBehaviour {
	public Color addColor;
	private MeshRenderer _mesh;
	private SkinnedMeshRenderer _skinMesh;
	
	void Awake() {
		addColor = Color.black;
		_mesh = GetComponent<MeshRenderer>();
		_skinMesh = GetComponent<SkinnedMeshRenderer>();
		Update();
	}

	void Update () {
		if (_mesh != null) {
			_mesh.material.SetColor("_AddColor", addColor);
		}
		if (_skinMesh != null) {
			_skinMesh.material.SetColor("_AddColor", addColor);
		}
	}
}
