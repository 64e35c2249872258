/*
 * Filters the text of the sibling UIInput when it is submitted, keeping only the characters the
 * chosen Validation mode allows and writing the result back. Start hooks OnSubmit and loads the
 * Chronicle character set from a Resources text asset, so it must run before any submit.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class NGUIInputValidatorCustom : MonoBehaviour
{
	public enum Validation
	{
        None,
		Numbers,        // 数字
		Alphanumeric,   // 英数字
        Chronicle,      // クロニクルフォント
	}

	public Validation logic;
    
	UIInput mText;
    char[] _fontCharList;

	void Start ()
	{
		mText = GetComponent<UIInput>();
		mText.onSubmit = OnSubmit;
        
        TextAsset txt = Resources.Load("Data/SystemFontTxt") as TextAsset;
        _fontCharList = txt.text.ToCharArray();
        
	}

	void OnSubmit (string inputString)
	{
		if (logic == Validation.None || !enabled) return;
		string s = "";
		
		if (logic == Validation.Numbers)
		{
			foreach (char c in inputString.ToCharArray())
			{
				if (c >= '0' && c <= '9') 
                    s += c;
			}
		}
		else 
		if (logic == Validation.Alphanumeric)
		{
			foreach (char c in inputString.ToCharArray())
			{
				if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9') s += c;
			}
		}
        else 
        if (logic == Validation.Chronicle)
        {
            // A character is kept if it appears anywhere in the loaded text; each input character
            // scans the whole list.
            foreach (char c in inputString.ToCharArray())
            {
                foreach (var z in _fontCharList)
                {
                    if (z.Equals(c))
                    {
                        s += c;
                        break;
                    }
                }
			}
        }

		// The text is rewritten only when something was removed, e.g. "a1b2" in Numbers mode
		// becomes "12".
		if (!inputString.Equals(s))
		{
			mText.text = s;
		}
	}
}
