/*
 * Shows one gacha location as a clickable icon. Initialize relies on the sprite cached in Awake
 * from the button's tween target. It picks that sprite from the place's gacha number and enables
 * the button only when both the area and the place allow it. Clicks are forwarded to the parent's
 * SelectBar handler.
 */
using UnityEngine;

public class BarIconItem : MonoBehaviour
{
	public UIButton _btnIcon;

	private Transform _myTrans;

	private UISprite _spriteIcon;

	private daPlaceInfo _placeInfo;

	private bool _isGachaOpen;

	private GameObject _parentObj;

	private void Awake()
	{
		_myTrans = base.transform;
		GameObject tweenTarget = _btnIcon.tweenTarget;
		_spriteIcon = tweenTarget.GetComponent<UISprite>();
		_placeInfo = null;
		_isGachaOpen = false;
	}

	private void Update()
	{
	}

	public void Initialize(daPlaceInfo placeInfo, GameObject parent, Vector3 pos)
	{
		_placeInfo = placeInfo;
		_parentObj = parent;
		_isGachaOpen = false;
		// The gacha number is zero-padded to three digits, so gacha 7 looks up GachaTown_007; if
		// the atlas lacks that sprite, the GachaTown_000 sprite is used.
		string text = "GachaTown_" + _placeInfo.gacha.ToString("d3");
		if (_spriteIcon.atlas.GetSprite(text) == null)
		{
			text = "GachaTown_000";
		}
		_spriteIcon.spriteName = text;
		_spriteIcon.MakePixelPerfect();
		daAreaInfo areaInfo = DataManager.map.getAreaInfo(_placeInfo.areaId);
		if (areaInfo != null && areaInfo.enable && !areaInfo.isCapped && _placeInfo.enable)
		{
			_isGachaOpen = true;
		}
		_btnIcon.isEnabled = _isGachaOpen;
		_btnIcon.UpdateColor(_isGachaOpen, true);
		_myTrans.localPosition = pos;
	}

	public void SetEnable(bool enable)
	{
		_btnIcon.isEnabled = enable;
		_btnIcon.UpdateColor(enable, true);
	}

	public Vector3 GetIconPositionLocal()
	{
		return _myTrans.localPosition;
	}

	public bool IsGachaOpen()
	{
		return _isGachaOpen;
	}

	public int GetAreaID()
	{
		return _placeInfo.areaId;
	}

	public int GetPlaceID()
	{
		return _placeInfo.placeId;
	}

	public int GetGachaID()
	{
		return _placeInfo.gacha;
	}

	private void OnClickBar()
	{
		// DontRequireReceiver lets a parent without SelectBar ignore the click.
		_parentObj.SendMessage("SelectBar", this, SendMessageOptions.DontRequireReceiver);
	}
}
