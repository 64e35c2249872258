/*
 * Drives one selectable button in a filter or sort list: it tracks a selected flag, swaps the
 * button sprite to match, and reports taps to a parent object by SendMessage with its index.
 * Initialize resets the item and clears the parent callback, so SetParentObj must come after it.
 * When dragging is enabled with a positive border, Update hides the button while the item's world
 * y lies outside plus or minus that border. Long labels are squeezed horizontally to a fixed
 * width.
 */
using UnityEngine;

public class FilterSelItem : MonoBehaviour
{
	public enum FilterItemType
	{
		SortItem,
		NormalFilter,
		VoiceFilter,
		IllustFilter,
		Max
	}

	public UISprite _baseSprite;

	public UILabel _filterTxt;

	public GameObject _nullBtn;

	public UISprite _icon;

	private Transform _myTrans;

	private UIDragPanelContents _dragItem;

	private UIButton _button;

	private GameObject _parent;

	private string _funcName;

	private int _idx;

	private bool _isSelected;

	/// <summary>
	/// Half-height in world units of the visible list area; 0 turns off the visibility check in
	/// Update.
	/// </summary>
	private float _listBorder;

	private bool _isButtonMode;

	/// <summary>
	/// Picks which selected sprite is used; it does not change how a tap toggles the selection.
	/// </summary>
	private bool _toggle;

	/// <summary>
	/// Largest on-screen label width, measured as printed width times the label's y scale.
	/// </summary>
	private readonly float _maxTitleWidth = 150f;

	private readonly string _btnActive = "gui_button01";

	private readonly string _btnSelected = "gui_button01a";

	private readonly string _btnToggleSelected = "gui_button02a";

	private void Awake()
	{
		_dragItem = _nullBtn.GetComponent<UIDragPanelContents>();
		if (_dragItem != null)
		{
			_dragItem.enabled = false;
		}
		_button = _nullBtn.GetComponent<UIButton>();
		// The button stays hidden until Initialize shows it.
		_nullBtn.SetActive(value: false);
		_myTrans = base.transform;
		_listBorder = 0f;
		_isButtonMode = false;
		_toggle = false;
	}

	private void Update()
	{
		if (_dragItem != null && _dragItem.enabled && _listBorder > 0f)
		{
			float y = _myTrans.position.y;
			// Toggling activeSelf only on a change avoids calling SetActive every frame.
			if (y > _listBorder || y < 0f - _listBorder)
			{
				if (_nullBtn.activeSelf)
				{
					_nullBtn.SetActive(value: false);
				}
			}
			else if (!_nullBtn.activeSelf)
			{
				_nullBtn.SetActive(value: true);
			}
		}
	}

	public void Initialize(FilterItemType type, int idx, string txt, float buttonScaleX = 0f, bool forceWrite = false)
	{
		_nullBtn.SetActive(value: true);
		if (_dragItem != null)
		{
			_dragItem.enabled = false;
		}
		_parent = null;
		_funcName = string.Empty;
		_idx = idx;
		// Normal filters keep their existing label unless forceWrite is set; other types write the
		// text only when it is non-empty.
		if ((type != FilterItemType.NormalFilter && txt.Length > 0) || forceWrite)
		{
			SetFilterTxt(txt);
		}
		_isSelected = false;
		SetButtonSprite();
		// Zero or less keeps the base sprite's current width.
		if (buttonScaleX > 0f)
		{
			Vector3 localScale = _baseSprite.cachedTransform.localScale;
			localScale.x = buttonScaleX;
			_baseSprite.cachedTransform.localScale = localScale;
		}
	}

	public void SetParentObj(GameObject obj, string funcName, bool toggle)
	{
		_parent = obj;
		_funcName = funcName;
		_toggle = toggle;
	}

	public void SetIcon(string spriteName)
	{
		if (!string.IsNullOrEmpty(spriteName))
		{
			_icon.cachedGameObject.SetActive(value: true);
			_icon.spriteName = spriteName;
		}
		else
		{
			_icon.cachedGameObject.SetActive(value: false);
		}
	}

	public void EnableDrag(bool enable, float listBorder)
	{
		if (!(_dragItem == null))
		{
			_dragItem.enabled = enable;
			_listBorder = listBorder;
		}
	}

	public void SetButtonEnable(bool isEnabled)
	{
		if (_button != null)
		{
			_button.isEnabled = isEnabled;
		}
	}

	public void SetSelectState(bool selected)
	{
		_isSelected = selected;
		SetButtonSprite();
	}

	public void SetSelectEnabled(bool enabled)
	{
		_button.isEnabled = enabled;
	}

	public int GetIdx()
	{
		return _idx;
	}

	public bool IsFilterSelected()
	{
		return _isSelected;
	}

	public string GetFilterTxt()
	{
		return _filterTxt.text;
	}

	private void SetFilterTxt(string txt)
	{
		_filterTxt.text = txt;
		Vector2 vector = _filterTxt.font.CalculatePrintedSize(txt, encoding: true, UIFont.SymbolStyle.None);
		Vector3 localScale = _filterTxt.cachedTransform.localScale;
		float num = localScale.y * vector.x;
		if (num > _maxTitleWidth)
		{
			// Shrinks only x to fit; for example, y scale 20 with printed width 10 gives 200, so x
			// becomes 20*150/200 = 15.
			localScale.x = localScale.y * (_maxTitleWidth / num);
		}
		else
		{
			localScale.x = localScale.y;
		}
		_filterTxt.cachedTransform.localScale = localScale;
	}

	private void SetButtonSprite()
	{
		if (_isSelected)
		{
			if (_toggle)
			{
				_baseSprite.spriteName = _btnToggleSelected;
			}
			else
			{
				_baseSprite.spriteName = _btnSelected;
			}
		}
		else
		{
			_baseSprite.spriteName = _btnActive;
		}
	}

	private void OnSelectFilter()
	{
		// A tap flips the selection, so a second tap deselects the item and plays the cancel
		// sound.
		_isSelected = !_isSelected;
		SetButtonSprite();
		if (_isSelected)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
		if (_parent != null && _funcName.Length > 0)
		{
			// The parent receives this item's index; no receiver is required, and nothing is sent
			// without a parent and a method name.
			_parent.SendMessage(_funcName, _idx, SendMessageOptions.DontRequireReceiver);
		}
	}
}
