using UnityEngine;

/// <summary>
/// Banner that shows the fixed event-active text on start.
/// </summary>
public class TotalWarBannerItem : MonoBehaviour
{
	public GameObject _items;
	public UILabel _labelText;


    // Use this for initialization
    void Start()
    {
		_labelText.text = "依頼発生中！！";
    }

    // Update is called once per frame
    void Update()
    {
    }
}
