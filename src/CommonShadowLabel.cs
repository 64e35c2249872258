/*
 * Writes the same text to a label and its shadow label, skipping either one that is not assigned.
 */
using UnityEngine;

/**
	シェイドを持つラベル
*/

public class CommonShadowLabel : MonoBehaviour
{
		//ラベル
	[SerializeField]
	private UILabel _label = null;

		//シェイドラベル
	[SerializeField]
	private UILabel _labelShadow = null;
		
	public void SetText(string text)
	{
		if( _label != null ){
			_label.text = text;
		}
		
		if( _labelShadow != null ){
			_labelShadow.text = text;
		}
	}
}
