/*
 * Places and styles one area marker on a map from a daAreaInfo record: its position, atlas and
 * sprite, name label, quest counter, locked or capped state, and a rotating Uzu effect. Initialize
 * runs the setters in a fixed order. SetLabel, SetQuestNum and the tap collider read the sprite
 * scale that MakePixelPerfect sets in SetIcon, and UpdateUzuState reads the _isOpen flag that
 * SetCap computes. A tap sends SelectArea, with this object, to the parent given to Initialize.
 * SetNextIcon adds its marker only when SetCap left the area open.
 */
using UnityEngine;

public class AreaIcon : MonoBehaviour
{
	private void Awake()
	{
		this._nextIcon = null;
		this._areaInfo = null;
		this._isOpen = false;
	}

	public void Initialize(GameObject parent, daAreaInfo info)
	{
		this._parentObj = parent;
		this._areaInfo = info;
		Vector3 localPosition = base.transform.localPosition;
		localPosition.x = info.xpos;
		localPosition.y = info.ypos;
		base.transform.localPosition = localPosition;
		this.SetIcon(info.icon);
		this.SetLabel(info.name);
		this.SetQuestNum(info.notifications);
		this.SetCap(info);
		this.UpdateUzuState();
	}

	public void Destroy()
	{
		base.gameObject.SetActive(false);
		NGUITools.Destroy(base.gameObject);
	}

	private void Update()
	{
		if (this._uzuEffect.gameObject.activeSelf)
		{
			Vector3 eulerAngles = this._uzuEffect.transform.eulerAngles;
			// Turns the effect 0.5 degrees each frame while it is visible, so the spin speed
			// follows the frame rate.
			eulerAngles.z -= 0.5f;
			if (eulerAngles.z <= -180f)
			{
				eulerAngles.z = 180f;
			}
			this._uzuEffect.transform.eulerAngles = eulerAngles;
		}
	}

	public void SetIcon(int type)
	{
		// Type 0 means no icon: the sprite is hidden and the collider is left as it was.
		if (type == 0)
		{
			this._sprite.enabled = false;
			return;
		}
		this._sprite.enabled = true;
		// Types above 32 use atlas 3, types 18 to 32 use atlas 2, and types 17 and below use atlas
		// 1. Type 90 falls through to atlas 2 and type 91 to atlas 1. Example: 40 goes to atlas 3,
		// 20 to atlas 2, and 5 to atlas 1.
		if (type > 32 && type != 90 && type != 91)
		{
			this._sprite.atlas = this._iconAtlas3;
		}
		else if (type > 17 && type != 91)
		{
			this._sprite.atlas = this._iconAtlas2;
		}
		else
		{
			this._sprite.atlas = this._iconAtlas1;
		}
		// D2 pads the number to two digits, so type 5 becomes map_icon_05.
		this._sprite.spriteName = string.Format("map_icon_{0:D2}", type);
		this._sprite.MakePixelPerfect();
		Transform cachedTransform = this._sprite.cachedTransform;
		BoxCollider boxCollider = (BoxCollider)this._btnIcon.cachedGameObject.GetComponent<Collider>();
		Vector3 size = boxCollider.size;
		// The collider takes the sprite's pixel size plus 30 units of height. With the center at
		// -15, all of the extra 30 units lie below the sprite.
		size.x = cachedTransform.localScale.x;
		size.y = cachedTransform.localScale.y + 30f;
		boxCollider.size = size;
		Vector3 center = boxCollider.center;
		center.x = 0f;
		center.y = -15f;
		boxCollider.center = center;
	}

	public void SetLabel(string txt)
	{
		this._labelName.text = txt;
		Vector3 localPosition = this._nullName.localPosition;
		// Puts the name at the sprite's bottom edge. Example: a sprite 80 high gives y = -40.
		localPosition.y = -1f * (this._sprite.cachedTransform.localScale.y / 2f);
		this._nullName.localPosition = localPosition;
	}

	public void SetQuestNum(int num)
	{
		if (num == 0)
		{
			this._questNum.cachedTransform.parent.gameObject.SetActive(false);
		}
		else
		{
			this._questNum.cachedTransform.parent.gameObject.SetActive(true);
			this._questNum.text = num.ToString();
		}
		Vector3 localPosition = this._nullCounter.localPosition;
		// Puts the counter a quarter of the sprite height above center. Example: a sprite 80 high
		// gives y = 20.
		localPosition.y = this._sprite.cachedTransform.localScale.y / 4f;
		this._nullCounter.localPosition = localPosition;
	}

	public void SetCap(daAreaInfo info)
	{
		bool flag = info.enable;
		bool isCapped = info.isCapped;
		Vector3 localScale = this._btnIcon.cachedTransform.localScale;
		Color defaultColor = Color.white;
		// Only areas that are both enabled and capped are checked further. An open time below zero
		// or still in the future hides the area as locked. A player level below the required rank
		// keeps the area tappable but grey, with a key icon showing the rank.
		if (flag && isCapped)
		{
			if (info.open < 0 || info.open > DataManager.getServerTime())
			{
				flag = false;
			}
			else if (info.rank > DataManager.user.player.lv)
			{
				defaultColor = this._disabledColor;
				this.SetKeyIcon(info.rank);
			}
		}
		if (flag)
		{
			this._nullName.gameObject.SetActive(true);
			this._btnIcon.defaultColor = defaultColor;
			localScale = Vector3.one;
		}
		else
		{
			this._nullName.gameObject.SetActive(false);
			// An unavailable area shrinks to half scale and loses its name and collider.
			localScale.x = 0.5f;
			localScale.y = 0.5f;
		}
		this._btnIcon.cachedGameObject.GetComponent<Collider>().enabled = flag;
		this._btnIcon.UpdateColor(flag, true);
		this._btnIcon.cachedTransform.localScale = localScale;
		// True only for enabled areas that are not capped. A capped area therefore counts as not
		// open even when it is tappable.
		this._isOpen = (flag && !isCapped);
	}

	public void SetNextIcon()
	{
		if (!this._isOpen)
		{
			return;
		}
		this._nextIcon = NGUITools.AddChild(this._nullNext.gameObject, Resources.Load("2D/Prefab/Map/Null_NextIcon") as GameObject);
		this._nextIcon.name = "NextIcon";
		Vector3 localPosition = this._nullNext.localPosition;
		// Y is half the sprite height minus 70. Example: a sprite 200 high gives y = 30.
		localPosition.y = this._sprite.cachedTransform.localScale.y / 2f - 70f;
		this._nullNext.localPosition = localPosition;
	}

	public bool IsAreaOpen()
	{
		return this._isOpen;
	}

	private void SetKeyIcon(int rank)
	{
		GameObject gameObject = NGUITools.AddChild(this._btnIcon.cachedGameObject, Resources.Load("2D/Prefab/Map/Null_CapIcon") as GameObject);
		// The rank goes into the first UILabel found, including inactive ones. The icon sits 5
		// units above the sprite's bottom edge.
		UILabel[] componentsInChildren = gameObject.GetComponentsInChildren<UILabel>(true);
		componentsInChildren[0].text = rank.ToString();
		Vector3 localPosition = this._sprite.cachedTransform.localPosition;
		Vector3 localPosition2 = gameObject.transform.localPosition;
		localPosition2.x = localPosition.x;
		localPosition2.y = localPosition.y - this._sprite.cachedTransform.localScale.y / 2f + 5f;
		gameObject.transform.localPosition = localPosition2;
	}

	private void Tap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// DontRequireReceiver means no error is raised if the parent has no SelectArea method.
		this._parentObj.SendMessage("SelectArea", base.gameObject, SendMessageOptions.DontRequireReceiver);
	}

	public void UpdateUzuState()
	{
		if (daUzu.IsUzuOpen())
		{
			this._uzuEffect.cachedGameObject.SetActive(DataManager.Uzu.IsAppear(this._areaInfo.areaId));
			// The effect is greyed for areas that SetCap did not mark as open.
			this._uzuEffect.color = ((!this._isOpen) ? this._disabledColor : Color.white);
		}
		else
		{
			this._uzuEffect.cachedGameObject.SetActive(false);
		}
	}

	public UIButton _btnIcon;

	public UISprite _sprite;

	public UILabel _labelName;

	public UILabel _questNum;

	public Transform _nullName;

	public Transform _nullCounter;

	public Transform _nullNext;

	public UIAtlas _iconAtlas1;

	public UIAtlas _iconAtlas2;

	public UIAtlas _iconAtlas3;

	public UITexture _uzuEffect;

	private GameObject _parentObj;

	private GameObject _nextIcon;

	private daAreaInfo _areaInfo;

	private bool _isOpen;

	/// <summary>
	/// Grey tint shared by level-locked buttons and by the Uzu effect on areas that are not open.
	/// </summary>
	private readonly Color _disabledColor = new Color(0.35f, 0.35f, 0.35f, 1f);
}
