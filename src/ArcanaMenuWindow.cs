/*
 * Runs a popup menu whose buttons in _items are indexed by ButtonType order. BringIn shows the
 * window and its touch blocker, then plays the scale tween forward. Dismiss disables the buttons,
 * hides the blocker and plays the tween in reverse. TweenEventFinished deactivates the object only
 * after that reverse play ends.
 */
using UnityEngine;

public class ArcanaMenuWindow : MonoBehaviour
{
	public GameObject _touchBlock;
	public TweenScale _tweenScale;
	public SceneSwitchButton[] _items;
	public UIButton _closeButton;

	public enum ButtonType
	{
		Party,
		Compose,
		Sell,
	}

	//------------------------------------------------------------
	public void Initialize(GameObject parent)
	{
		foreach(SceneSwitchButton item in _items)
		{
			if(item != null)
				item.Initialize(parent, SceneSwitchButton.LabelColorType.PartyMenuWindow);
		}
	}

	//------------------------------------------------------------
	public void SetButtonEnable(bool enable)
	{
		if(_items != null)
		{
			foreach(SceneSwitchButton item in _items)
			{
				if(item != null)
					item.SetEnable(enable);
			}
		}
	}

	//------------------------------------------------------------
	public void SetButtonEnable(ButtonType type, bool enable)
	{
		// The enum value is the array index, so Party is 0, Compose 1 and Sell 2; an index at or
		// past the array length is ignored.
		int index = (int)type;
		if(index < _items.Length)
		{
			SceneSwitchButton item = _items[index];
			if(item != null)
				item.SetEnable(enable);
		}
	}

	//------------------------------------------------------------
	public void BringIn()
	{
		this.gameObject.SetActive(true);
		_touchBlock.SetActive(true);
		_tweenScale.ResetForward();
		_tweenScale.Play(true);
	}

	//------------------------------------------------------------
	public void Dismiss(bool noEffect = false)
	{
		SetButtonEnable(false);
		_touchBlock.SetActive(false);

		if (noEffect) {
			_tweenScale.Reset();
		}
		_tweenScale.Play(false);
	}

	//------------------------------------------------------------
	void TweenEventFinished()
	{
		// Only the closing (reverse) play deactivates the window; a finished opening play leaves
		// it shown.
		if(_tweenScale.direction != AnimationOrTween.Direction.Forward)
			this.gameObject.SetActive(false);
	}

	//------------------------------------------------------------
	public bool IsOpen()
	{
		// The window stays active until the closing tween ends, so this is still true while the
		// window shrinks away.
		return isActiveAndEnabled;
	}

	//------------------------------------------------------------
	void OnTapCloseButton()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		// Dismiss disables every button at once, so further taps cannot act during the close.
		Dismiss();
	}
}
