using UnityEngine;

public class touchPanel : MonoBehaviour {

	private UnityEngine.GUILayoutOption buttonWidth;
	private UnityEngine.GUILayoutOption buttonHeight;
	private int spaceHeight;

	// Use this for initialization
	void Start () {
		buttonWidth = GUILayout.Width(300);
		buttonHeight = GUILayout.Height(60);	
		spaceHeight = 10;
	}
	
	private string cvId = "207";
	private string adId = "ad43721890";
		

	// Update is called once per frame
	void Update () {
	}
		
	void OnGUI () {
		GUILayout.BeginArea (new Rect (10, 10, 410, 450));
		
		// conversionタグ送信
		if (GUILayout.Button ("sendConversion", buttonWidth, buttonHeight)) {
			Debug.Log("start sendConversion");
			#if UNITY_ANDROID || UNITY_IOS
			FoxPlugin.sendConversion("http://www.yahoo.co.jp");
			#endif
		}
		
		GUILayout.Space (spaceHeight);
		
		GUILayout.BeginHorizontal ();
		cvId = GUILayout.TextField(cvId, GUILayout.Width(200), GUILayout.Height(30));
		adId = GUILayout.TextField(adId, GUILayout.Width(200), GUILayout.Height(30));
		GUILayout.EndHorizontal();
		
		GUILayout.Space (spaceHeight);
		
		// LTVタグ送信
		if (GUILayout.Button ("sendLtv", buttonWidth, buttonHeight)) {
			Debug.Log("start sendLtv");
			#if UNITY_ANDROID || UNITY_IOS
			FoxPlugin.sendLtv(int.Parse(cvId), adId);
			#endif
		}
		
		GUILayout.Space (spaceHeight);
		
		if (GUILayout.Button ("sendLtv parm add", buttonWidth, buttonHeight)) {
			Debug.Log("start sendLtv parm add");
			#if UNITY_ANDROID || UNITY_IOS
			FoxPlugin.addParameter("parmsample", "val4317289");
			adId = "436278194632718";
			FoxPlugin.sendLtv(int.Parse(cvId), adId);
			#endif
		}
		
		GUILayout.Space (spaceHeight);
		
		if (GUILayout.Button ("sendLtv parm add", buttonWidth, buttonHeight)) {
			Debug.Log("start sendLtv parm add two");
			#if UNITY_ANDROID || UNITY_IOS
			FoxPlugin.addParameter("parmsample2", "valtu9rqhtugiqr");
			FoxPlugin.addParameter("parmsample3", "val437151");
			adId = "5734829";
			FoxPlugin.sendLtv(int.Parse(cvId), adId);
			#endif
		}
		
		GUILayout.EndArea ();
	}

}
