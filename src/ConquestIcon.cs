using UnityEngine;

/// <summary>
/// Map header icon for the conquest event: a button that forwards taps to the map, dimmed while the
/// event cannot be entered, with an information balloon the map hides when it moves on.
/// </summary>
public class ConquestIcon : MonoBehaviour
{
	public GameObject _nullInfomation;
	public GameObject _effect;
	public Animation _animation;

	private GameObject _parentObj;
	private UIButton _buttonIcon;
	private bool _isInactiveMode;

	void Awake()
	{
		_buttonIcon = gameObject.GetComponent<UIButton>();
		_isInactiveMode = false;
	}

	public void Initialize(GameObject parent)
	{
		ShowButton(true);
		_parentObj = parent;
		ShowInfomation(false);
		SetButtonActive(true);
	}

	public void ShowButton(bool show)
	{
		if (gameObject.activeSelf == show) {
			return;
		}
		gameObject.SetActive(show);
	}

	public void SetButtonActive(bool active)
	{
		if (!gameObject.activeSelf || _buttonIcon.isEnabled == active) {
			return;
		}
		_buttonIcon.isEnabled = active;
	}

	public void SetInactiveMode(bool inactive)
	{
		_effect.SetActive(!inactive && _buttonIcon.isEnabled);
		if (!inactive) {
			_animation.Play();
		}
		else {
			_animation.Stop();
		}
		_isInactiveMode = inactive;
	}

	public void ShowInfomation(bool show)
	{
		_nullInfomation.SetActive(show && !_isInactiveMode);
	}

	private void Select()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		ShowInfomation(false);
		_parentObj.SendMessage("SelectConquest", SendMessageOptions.DontRequireReceiver);
	}
}
