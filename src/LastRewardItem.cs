/*
 * Shows one reward entry. Initialize stores an index and an item detail, which the getters return
 * later. It then builds the title label from the item's name, its quantity and a unit suffix, and
 * passes the type and id to the shared icon component.
 */
using UnityEngine;

public class LastRewardItem : MonoBehaviour 
{
	private ItemDetail _itemDetail;
	private int _index;

	public UILabel _labelTitle;

	public CommonItemIcon _commonItemIcon;

	public int GetIndex()
	{
		return _index;
	}

	public ItemDetail GetItemDetail()
	{
		return _itemDetail;
	}

	private void Start () 
	{

	}

	private void Update () 
	{
	
	}

	public void Initialize(int index, ItemDetail itemDetail, CardResourceManager texManager, Texture2D dummyIcon)
	{
		_index = index;
		_itemDetail = itemDetail;

		// The index and detail are stored even when the detail is null, but in that case the label
		// and icon keep whatever they showed before.
		if(itemDetail == null)
		{
			return ;
		}

		//ラベルの設定
		string iconName = string.Empty;
		string itemName = string.Empty;
		ItemTreasureBox.GetIconName(itemDetail.type, itemDetail.id, itemDetail.val, out iconName, out itemName);

		//アイテム名
		string postfix = string.Empty;
		// Card-like kinds, stones and event points get fixed suffixes, item kinds look up their
		// unit by id, and any other kind gets no suffix.
		switch(itemDetail.type)
		{
		case TreasureKind.card:
		case TreasureKind.chara_rf:
		case TreasureKind.weapon_rf:
		case TreasureKind.weapon_ev:
		case TreasureKind.chara_lb:
			postfix = "枚";
			break;

		case TreasureKind.item:
			postfix = DataManager.item.GetUnit(itemDetail.id);
			break;
			
		case TreasureKind.stone:
			postfix = "個";
			break;

		case TreasureKind.event_point:
			postfix = "pt";
			break;

		default:
			break;
		}

		// For example, an event_point reward named "X" with val 30 shows "X 30pt".
		_labelTitle.text = itemName + " " + itemDetail.val + postfix;

		//UItextureの設定
		_commonItemIcon.Initialize(itemDetail.type, itemDetail.id, texManager, dummyIcon);
	}
}
