/*
 * A menu button that tints its label for enabled or disabled state and, when tapped, plays a sound
 * and sends a message to the object given to Initialize. _discriminantValue picks the message for
 * "Party", "Sell" or "Compose"; any other value only plays the sound.
 */
using UnityEngine;

public class SceneSwitchButton : MonoBehaviour {

	public string _discriminantValue;

	public UIButton _button;
	public UILabel _label;

	private GameObject _baseGameObj = null;		// メッセージを投げるゲームオブジェクト

	private Color _labelEnableColor;
	private Color _labelUnableColor;

	public enum LabelColorType {
		MapSubMenu = 0,
		PartyMenuWindow,
	}

	/// <summary>
	/// Must be called before any tap, since _baseGameObj stays null until then.
	/// </summary>
	public virtual void Initialize(GameObject baseGameObj, LabelColorType type) {
		_baseGameObj = baseGameObj;
		PrepareButtonColor(type);
	}

	private void PrepareButtonColor(LabelColorType type) {
		switch (type) {
			case LabelColorType.MapSubMenu:
				_labelEnableColor = new Color(1.0f, 227.0f / 255.0f, 139.0f / 255.0f);			// #FFE38B
				_labelUnableColor = new Color(165.0f / 255.0f, 137.0f / 255.0f, 49.0f / 255.0f);	// #A58931

				break;
			case LabelColorType.PartyMenuWindow:
				_labelEnableColor = new Color(1.0f, 1.0f, 1.0f);
				_labelUnableColor = new Color(127.0f / 255.0f, 99.0f / 255.0f, 11.0f / 255.0f);

				break;
			// Unknown types fall back to the PartyMenuWindow colors.
			default:
				_labelEnableColor = new Color(1.0f, 1.0f, 1.0f);
				_labelUnableColor = new Color(127.0f / 255.0f, 99.0f / 255.0f, 11.0f / 255.0f);

				break;
		}
	}

	/// <summary>
	/// Label color and isEnabled change together, so the label always matches the button state.
	/// </summary>
	public void SetEnable(bool enable) {
		if (enable) {
			_label.color = _labelEnableColor;
		} else {
			_label.color = _labelUnableColor;
		}
		_button.isEnabled = enable;
	}

	public BoxCollider GetButtonCollider() {
		return _button.GetComponent<BoxCollider>();
	}

	private void OnTapButton() {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		if(_discriminantValue == "Party")
		{
			_baseGameObj.SendMessage("OnTapButton_Party");
		}
		else if(_discriminantValue == "Sell")
		{
			_baseGameObj.SendMessage("OnTapButton_Sell");
		}
		else if(_discriminantValue == "Compose")
		{
			_baseGameObj.SendMessage("OnTapButton_Compose");
		}
	}
}
