/*
 * Keeps the first Camera on layer 9 in Camera.allCameras, gives it orthographic size 320, and
 * destroys the Camera component of every other layer-9 camera.
 */
using UnityEngine;

public class GUICameraScript : MonoBehaviour {
	void Start () {
		int cameraNo = 0;
		foreach (Camera cam in Camera.allCameras) {
			if (cam.gameObject.layer != 9) {
				continue;
			}
			
			cameraNo++;
			if (cameraNo == 1) {
				const float SIZE = 320.0f;
				float orthographicSize = SIZE;
				cam.orthographicSize = orthographicSize;
			}
			else {
				Destroy(cam);
			}
		}
	}
}
