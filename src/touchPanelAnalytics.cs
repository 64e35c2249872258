using UnityEngine;

public class touchPanelAnalytics : MonoBehaviour {
	
	private UnityEngine.GUILayoutOption buttonWidth;
	private UnityEngine.GUILayoutOption buttonHeight;

	// Use this for initialization
	void Start () {
		// Layout sizes are built once at start, not on each GUI pass.
		buttonWidth = GUILayout.Width(300);
		buttonHeight = GUILayout.Height(60);	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
