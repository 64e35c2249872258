/*
 * Fills one ranking row with a name, a damage text and an attack-count text. It then narrows the
 * name and count labels horizontally so their printed width stays within a fixed limit. Each of
 * those labels gets an x scale equal to its y scale times the ratio of the limit to its printed
 * width, or equal to its y scale when the text already fits.
 */
using UnityEngine;

public class CoopRaidMessageItem : MonoBehaviour
{
    public UILabel _labelName;
    public UILabel _labelDamage;
    public UILabel _labelCount;

    private readonly float _maxWidthName = 220;
    private readonly float _maxWidthDamage = 200;
    private readonly float _maxWidthCount = 220;

	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Initialize(string name, int damage, int count)
    {
        _labelName.text = name;

        Vector3 localScale_Name = _labelName.cachedTransform.localScale;
		Vector2 size_Name = _labelName.font.CalculatePrintedSize(_labelName.text, true, UIFont.SymbolStyle.None);
		// Printed width in local units is the font's printed width times the y scale, since x is
		// about to be rewritten. For example, y scale 20 and printed width 15 give 300, which is
		// over 220, so x becomes 20 × 220 / 300 ≈ 14.67 and the text renders 220 wide.
		float local_x_Name = localScale_Name.y * size_Name.x;
		if (local_x_Name > _maxWidthName)
        {
			localScale_Name.x = localScale_Name.y * (_maxWidthName / local_x_Name);
            }
		else
        {
			// Resetting x to y undoes any squeeze left from an earlier, longer text on a reused
			// row.
			localScale_Name.x = localScale_Name.y;
		}
		_labelName.cachedTransform.localScale = localScale_Name;


        _labelDamage.text = damage + " ダメージ";

        _labelCount.text = "攻撃" + count + "回";
        Vector3 localScale_Count = _labelCount.cachedTransform.localScale;
		Vector2 size_Count = _labelCount.font.CalculatePrintedSize(_labelCount.text, true, UIFont.SymbolStyle.None);
		float local_x_Count = localScale_Count.y * size_Count.x;
		if (local_x_Count > _maxWidthCount)
        {
			localScale_Count.x = localScale_Count.y * (_maxWidthCount / local_x_Count);
		}
		else
        {
			localScale_Count.x = localScale_Count.y;
		}
		_labelCount.cachedTransform.localScale = localScale_Count;
	}
}
