using UnityEngine;

/// <summary>
/// The event balloon over a footer menu button. An empty text keeps the label the prefab shows.
/// </summary>
public class MenuEventPop : MonoBehaviour
{
	public UILabel _txtPop;

	public void SetText(string text)
	{
		if (string.IsNullOrEmpty(text)) {
			return;
		}
		_txtPop.text = text;
	}
}
