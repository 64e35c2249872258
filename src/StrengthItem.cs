/*
 * One selectable item row in a boost-item picker. The parent panel calls Initialize first, which
 * reads the owned count, resolves the icon and name, enables or disables the button, and fills the
 * description. The getters then report the stored item, and a selection notifies the parent by
 * message.
 */
using UnityEngine;

public class StrengthItem : MonoBehaviour
{
	public UIButton _btnItem;

	public UISprite _itemIcon;

	public Transform _nullItemName;

	public UILabel _itemName;

	public UILabel _itemNum;

	public UILabel _txtInfo;

	public UILabel _txtUseNum;

	public UIAtlas _iconAtlas1;

	public UIAtlas _iconAtlas2;

	private GameObject _parentObj;

	private ItemDetail _itemInfo;

	/// <summary>
	/// This colour is assigned but never read in this class. Red is what gets applied to the info
	/// label.
	/// </summary>
	private readonly Color _infoCol = new Color(0.31f, 0.06f, 0.06f, 1f);

	private bool _isFeverTime;

	private int _reqNum;

	private void Awake()
	{
		_parentObj = null;
		_itemInfo = null;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Shorthand for a required count of one.
	/// </summary>
	public void Initialize(GameObject parentObj, PanelStrengthItemSelect.StrengthItemUseType useType, TreasureKind itemType, int id)
	{
		Initialize(parentObj, useType, itemType, id, 1);
	}

	public void Initialize(GameObject parentObj, PanelStrengthItemSelect.StrengthItemUseType useType, TreasureKind itemType, int id, int reqNum)
	{
		_parentObj = parentObj;
		_reqNum = reqNum;
		int num = 0;
		// The count for a stone row comes from the soulStone total. Every other kind is looked up
		// by id as an ItemCode.
		num = ((itemType != TreasureKind.stone) ? DataManager.user.player.GetItemNum((ItemCode)id) : DataManager.user.player.soulStone);
		_isFeverTime = false;
		_itemInfo = new ItemDetail();
		_itemInfo.treasure = TreasureType.None;
		_itemInfo.type = itemType;
		_itemInfo.id = id;
		_itemInfo.val = num;
		_itemInfo.isClosed = false;
		_itemInfo.fever = 0f;
		string iconName = string.Empty;
		string name = string.Empty;
		// The ItemDetail exists only to resolve the icon and name. Its val keeps the owned count
		// for IsEnabled.
		ItemTreasureBox.GetIconName(_itemInfo, out iconName, out name);
		// An item icon uses the second atlas only if that atlas actually contains the sprite.
		// Otherwise the first atlas is used.
		if (_itemInfo.type == TreasureKind.item && _iconAtlas2.GetSprite(iconName) != null)
		{
			_itemIcon.atlas = _iconAtlas2;
		}
		else
		{
			_itemIcon.atlas = _iconAtlas1;
		}
		_itemIcon.spriteName = iconName;
		_itemIcon.MakePixelPerfect();
		_itemName.text = name;
		_itemNum.text = num.ToString() + "個";
		bool isEnabled = true;
		// The button is disabled when the owned count is below reqNum. For example, owning 2 with
		// reqNum 3 disables it, while owning 3 enables it.
		if (num < _reqNum)
		{
			isEnabled = false;
		}
		else if (id == 4 && (DataManager.cover == null || !DataManager.cover.isPlayable))
		{
			isEnabled = false;
		}
		_btnItem.isEnabled = isEnabled;
		_btnItem.UpdateColor(isEnabled, true);
		string infoText = string.Empty;
		string useNumText = string.Empty;
		if (itemType == TreasureKind.item)
		{
			if (id == 26)
			{
				// For ids 26 to 31 the wording depends on costMax. For example, at 65 the id 26
				// text names a cap raised to 70, while at 70 or above it names a rise of 1. Ids 29
				// to 31 use 110 as the threshold instead.
				infoText = ((DataManager.user.player.costMax < 70) ? "3日間、コスト上限が70にUP！" : "3日間、コスト上限が1増加！");
			}
			else if (id == 27)
			{
				infoText = ((DataManager.user.player.costMax < 70) ? "7日間、コスト上限が70にUP！" : "7日間、コスト上限が1増加！");
			}
			else if (id == 28)
			{
				infoText = ((DataManager.user.player.costMax < 70) ? "30日間、コスト上限が70にUP！" : "30日間、コスト上限が1増加！");
			}
			else if (id == 29)
			{
				infoText = ((DataManager.user.player.costMax < 110) ? "3日間、コスト上限が110にUP！" : "3日間、コスト上限が1増加！");
			}
			else if (id == 30)
			{
				infoText = ((DataManager.user.player.costMax < 110) ? "7日間、コスト上限が110にUP！" : "7日間、コスト上限が1増加！");
			}
			else if (id == 31)
			{
				infoText = ((DataManager.user.player.costMax < 110) ? "30日間、コスト上限が110にUP！" : "30日間、コスト上限が1増加！");
			}
			else if (id == 23)
			{
				infoText = "パーティ全体のATKがUP！";
			}
			else if (id == 24)
			{
				infoText = "パーティ全体のHPがUP！";
			}
			else if (id == 25)
			{
				infoText = "パーティ全体の移動速度がUP！";
			}
			else if (id == 21)
			{
				infoText = "指定キャラクターの獲得経験値UP！";
			}
			else if (id == 22)
			{
				infoText = "指定キャラクターの獲得経験値UP！";
			}
			else if (id == 4)
			{
				infoText = ((DataManager.cover == null || !DataManager.cover.isPlayable) ? "イベント期間外です" : "AP回復とフィーバータイムが発生！");
			}
			// Every item-kind row gets red text, even an id with no description.
			_txtInfo.color = Color.red;
		}
		_txtInfo.text = infoText;
		_txtUseNum.text = useNumText;
		Vector3 localPosition = _nullItemName.localPosition;
		// The name holder sits at y 0 when there is info text, and drops to y -10 when there is
		// none.
		if (infoText.Length > 0 || useNumText.Length > 0)
		{
			localPosition.y = 0f;
		}
		else
		{
			localPosition.y = -10f;
		}
		_nullItemName.localPosition = localPosition;
	}

	/// <summary>
	/// This only checks that at least one is owned and ignores reqNum. So with reqNum 3 and 2 owned
	/// it returns true even though the button was disabled.
	/// </summary>
	public bool IsEnabled()
	{
		// Calling this before Initialize throws, because Awake sets _itemInfo to null.
		return _itemInfo.val > 0;
	}

	public TreasureKind GetItemType()
	{
		return _itemInfo.type;
	}

	public ItemCode GetItemCode()
	{
		return (ItemCode)_itemInfo.id;
	}

	public int GetItemId()
	{
		return _itemInfo.id;
	}

	public string GetItemName()
	{
		return _itemName.text;
	}

	public int FeverParam()
	{
		// _isFeverTime is only ever set to false in this class, so this returns 0.
		return _isFeverTime ? 1 : 0;
	}

	private void SelectItem()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// This passes the row itself so the parent can read the item through the getters. It needs
		// Initialize to have set _parentObj.
		_parentObj.SendMessage("SelectItem", this);
	}
}
