/*
 * Each frame copies its UILabel's colour alpha into effectColor, so the outline or shadow fades
 * with the text.
 */
using UnityEngine;

public class InheritAlphaToLabelEffect : MonoBehaviour {
	void Start () {}

	void Update () {
		UILabel label = GetComponent<UILabel> ();
		if (label != null) {
			Color color = label.effectColor;
			color.a = label.color.a;
			label.effectColor = color;
		}
	}
}
