using UnityEngine;

/// <summary>
/// 挨拶弟子リストのアイテム
/// </summary>

public class CheerStudentItem : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
