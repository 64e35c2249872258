/*
 * Drives one footer menu button. A tap switches to the game sequence named by the discriminant
 * string, sends a message to the parent, or, for "Party", toggles a sub menu built from a prefab
 * in Initialize. While the sub menu is open, the button is disabled and a blocking collider is
 * shown. The parent is told through "CheckAndSetSubMenuFilterEnable" each time the sub menu opens
 * or closes. Initialize must run first, because taps and sub menu calls use the parent it stores.
 */
using UnityEngine;

public class FooterMenuItem : MonoBehaviour
{
	public UIButton			_button;
	public MenuEventPop		_eventPop;

	public GameObject		_subMenuBase;
	public GameObject		_subMenuArrow;
	public GameObject		_subMenuRoot;
	public Collider			_blockFilter;

	private FooterSubMenu	_footerSubMenu = null;

	private GameObject _parent;
	private string _discriminantValue;

	/// <summary>
	/// Both colors are the same opaque gray, 90 of 255 per channel.
	/// </summary>
	private static readonly Color DefaultDisableColor = new Color(90.0f / 255.0f, 90.0f / 255.0f, 90.0f / 255.0f, 1);
	private static readonly Color PressedColor = new Color(90.0f / 255.0f, 90.0f / 255.0f, 90.0f / 255.0f, 1);

	private static readonly float BaseSubMenuPositionY = 265.0f;
	private static readonly float EventPopSubMenuPositionDiffY = 32.0f;

	public void Initialize(GameObject parent, string discriminantStr)
	{
		_parent = parent;
		_discriminantValue = discriminantStr;

		_blockFilter.gameObject.SetActive(false);

        // Resets the sub menu base to y 265 on each call.
        if (_subMenuBase != null) {
            Vector3 v = _subMenuBase.transform.localPosition;
            v.y = BaseSubMenuPositionY;
            _subMenuBase.transform.localPosition = v;
        }

        // The _footerSubMenu check keeps a repeated Initialize from creating a second sub menu.
        // The new sub menu starts hidden, along with its base.
        if ( _subMenuBase != null && _subMenuRoot != null && _footerSubMenu == null ) {
            GameObject subMenu = NGUITools.AddChild(_subMenuRoot, Resources.Load("2D/Prefab/Map/Null_FooterSubMenu") as GameObject);
            _footerSubMenu = subMenu.GetComponent<FooterSubMenu>();

            if (_footerSubMenu != null) {

                _footerSubMenu.Initialize(parent);
                _footerSubMenu.gameObject.SetActive( false );
                _subMenuBase.SetActive( false );
            }
        }
	}

	public void SetButtonEnable(bool enable)
	{
		if (enable)
		{
			_button.isEnabled = true;
			_button.UpdateColor(true, true);
		}
		else
		{
			_button.isEnabled = false;
			_button.UpdateColor(false, true);
		}
	}

	public BoxCollider GetButtonCollider()
	{
		return _button.GetComponent<BoxCollider>();
	}

	public FooterSubMenu GetSubMenu()
	{
		return _footerSubMenu;
	}

	public void SetEventPopActive(bool active)
	{
		SetEventPopActive(active, string.Empty);
	}

	public void SetEventPopActive(bool active, string text)
	{
		_eventPop.gameObject.SetActive(active);
		_eventPop.SetText(text);

		// The offset is relative, so every call with active true lifts the arrow and the sub menu
		// another 32 units.
		if (active && _footerSubMenu != null) {
			Vector3 v1 = _subMenuArrow.transform.localPosition;
			v1.y += EventPopSubMenuPositionDiffY;
			_subMenuArrow.transform.localPosition = v1;

			Vector3 v2 = _footerSubMenu.transform.localPosition;
			v2.y += EventPopSubMenuPositionDiffY;
			_footerSubMenu.transform.localPosition = v2;
		}
	}

	public bool IsEventPop()
	{
		return _eventPop.isActiveAndEnabled;
	}

	public void OpenSubMenu()
	{
        if ( IsThereSubMenu() == false ) {
            return;
        }

		// The pressed color becomes the disabled tint, so the button reads as held down while its
		// sub menu is open.
		_button.disabledColor = PressedColor;
		_button.isEnabled = false;

		_blockFilter.gameObject.SetActive(true);

		_subMenuArrow.SetActive(true);
		_subMenuBase.SetActive(true);

		if (_footerSubMenu != null) {
			_footerSubMenu.gameObject.SetActive(true);
		}

		_parent.SendMessage("CheckAndSetSubMenuFilterEnable", true);
	}

	public void CloseSubMenu()
	{
        if ( IsThereSubMenu() == false ) {
            return;
        }

		_button.isEnabled = true;
		_button.disabledColor = DefaultDisableColor;

		_blockFilter.gameObject.SetActive(false);

		if (_footerSubMenu != null) {
			_footerSubMenu.gameObject.SetActive(false);
		}

		_subMenuBase.SetActive(false);
		_subMenuArrow.SetActive(false);

		_parent.SendMessage("CheckAndSetSubMenuFilterEnable", false);
	}

	public bool IsSubMenuOpen()
	{
        if ( IsThereSubMenu() == false ) {
            return false;
        }

		// The sub menu counts as open only when both the base object and the sub menu component
		// are active.
		return _subMenuBase.activeSelf && _footerSubMenu.isActiveAndEnabled;
	}

	private void OnTapMenu()
	{
		// A disabled button is ignored unless the block filter is up. That is the case while the
		// sub menu is open, so a second tap reaches the Party branch and closes the sub menu.
		if (!_button.isEnabled && !_blockFilter.gameObject.activeSelf)
		{
			return;
		}

		if (_discriminantValue == "Information")
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_parent.SendMessage("ShowWebByMessageMenu");
		}
		else if (_discriminantValue == "SearchMaterial" || _discriminantValue == "Alchemy")
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			// The BGM fades out over 0.5 seconds, unless the menu BGM is already playing, which is
			// left running.
			if (SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU")
			{
				SoundManager.GetBgmPlayer().FadeOut(0.5f);
			}

			// Sending StopAllCoroutines to the parent halts the coroutines of its behaviours
			// before the sequence changes.
			_parent.SendMessage("StopAllCoroutines");
			SequenceManager.ChangeSequence(_discriminantValue, TransitionType.FadeWait);
		}
		else if( _discriminantValue == "Lottery" )
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			if (SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU")
			{
				SoundManager.GetBgmPlayer().FadeOut(0.5f);
			}
			SeqLottery.SetGlobalMode();
			_parent.SendMessage("StopAllCoroutines");
			SequenceManager.ChangeSequence(_discriminantValue);
		}
		else if (_discriminantValue == "Compose")
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			if (SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU")
			{
				SoundManager.GetBgmPlayer().FadeOut(0.5f);
			}
			_parent.SendMessage("StopAllCoroutines");

			SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
			SequenceManager.ChangeSequence(_discriminantValue);
		}
		else if (_discriminantValue == "Party")
		{

            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            if ( IsSubMenuOpen() ) {
                CloseSubMenu();
            }
            else {
                OpenSubMenu();
            }
		}
		else
		{
			// Any other value is used directly as the sequence name.
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			if (SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU")
			{
				SoundManager.GetBgmPlayer().FadeOut(0.5f);
			}
			_parent.SendMessage("StopAllCoroutines");
			SequenceManager.ChangeSequence(_discriminantValue);
		}
	}

    private bool IsThereSubMenu() {

        // All three references must be set for any sub menu call to take effect.
        if ( _subMenuBase == null || _subMenuRoot == null || _footerSubMenu == null ) {
            return false;
        }

        return true;
    }
}
