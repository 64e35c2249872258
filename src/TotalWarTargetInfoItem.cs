/*
 * Shows one target entry's eneset_text in a label and can show, hide or destroy itself.
 */
using UnityEngine;

public class TotalWarTargetInfoItem : MonoBehaviour 
{
    // ターゲット情報Item表示Widget
    public UILabel _targetInfo = null;


    // Use this for initialization
    void Awake () 
	{
	    
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

    //---------------------------------------------------------------------
    // カスタムメソッド
    //---------------------------------------------------------------------
    public void Initialize(TotalWarTargetInfo info)
    {
        // Only eneset_text is read from the info.
        _targetInfo.text = info.eneset_text;
    }

    public void DestroyItem()
    {
        gameObject.SetActive(false);
        NGUITools.Destroy(gameObject);
    }


    // 表示オン
    public void BringIn()
    {
        gameObject.SetActive(true);
    }

    // 表示オフ
    public void Dismiss()
    {
        gameObject.SetActive(false);
    }
}
