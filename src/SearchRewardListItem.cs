/*
 * Fills one material reward row. It looks up the icon and text for the result's item kind, id and
 * amount, and picks an atlas. It builds a name with a count suffix that depends on the item kind.
 * It can tint the label by the result's color code, then sets the label's scale by text length.
 */
using UnityEngine;

public class SearchRewardListItem : MonoBehaviour
{
	private GameObject _parentObj;
	
	public UILabel _itemName;
	
	public UISprite _itemIcon;
	
	public UIAtlas _iconAtlas1;
	
	public UIAtlas _iconAtlas2;
	
	private SearchMaterialResult _rewardItem;
	
	private readonly Vector3 _largeTextSize = new Vector3(48f, 52f, 1f);
	
	private readonly Vector3 _middleTextSize = new Vector3(42f, 52f, 1f);
	
	private readonly Vector3 _smallTextSize = new Vector3(36f, 52f, 1f);
	
	private void Awake()
	{
		this._itemName.text = string.Empty;
	}
	
	private void Update()
	{
	}
	
	public void Initialize(GameObject parent, SearchMaterialResult reward)
	{
		this._parentObj = parent;
		this._rewardItem = reward;
		TreasureKind item_type = this._rewardItem.item_type;
		int item_id = this._rewardItem.item_id;
		int item_val = this._rewardItem.item_val;
		string text = string.Empty;
		string spriteName = string.Empty;
		ItemTreasureBox.GetIconName(item_type, item_id, item_val, out spriteName, out text);
		// The second atlas is used only for item kinds whose sprite it contains; otherwise the
		// first atlas is used.
		if (item_type == TreasureKind.item && this._iconAtlas2.GetSprite(spriteName) != null)
		{
			this._itemIcon.atlas = this._iconAtlas2;
		}
		else
		{
			this._itemIcon.atlas = this._iconAtlas1;
		}
		this._itemIcon.enabled = false;
		this._itemIcon.spriteName = spriteName;
		this._itemIcon.enabled = true;
		// After the sprite change the icon is made pixel perfect and then scaled to 80%.
		this._itemIcon.MakePixelPerfect();
		Vector3 localScale = this._itemIcon.cachedTransform.localScale;
		localScale *= 0.8f;
		this._itemIcon.cachedTransform.localScale = localScale;
		string label = string.Empty;
		string suffix = string.Empty;
		// Item id 10 shows the amount first, with no suffix.
		if (item_type == TreasureKind.item && item_id == 10)
		{
			label = item_val.ToString() + text;
			suffix = string.Empty;
		}
		else if (item_type == TreasureKind.item && (item_id == 11 || item_id == 12 || item_id == 15 || item_id == 20))
		{
			label = text + item_val.ToString();
			suffix = "枚";
		}
		else if (item_type == TreasureKind.chara_rf)
		{
			charaReinParam reinforce = DataManager.chara.getReinforce(item_id);
			// A missing reinforce entry leaves the label empty.
			if (reinforce != null)
			{
				label = string.Concat(new object[]
				{
					text,
					"(",
					ItemTreasureBox._jobTypeName[(int)reinforce.jobtype],
					")"
				});
				// As with other kinds, a "×amount" suffix is added only when the amount is above
				// 1.
				if (item_val > 1)
				{
					suffix = "×" + item_val.ToString();
				}
			}
		}
		else
		{
			label = text;
			if (item_val > 1)
			{
				suffix = "×" + item_val.ToString();
			}
		}
		// Color code 3 gives a yellow label and code 2 a light blue one. Both append to the
		// label's current text, which Awake clears. Any other code keeps the existing colour.
		if (this._rewardItem.color == 3)
		{
			this._itemName.color = new UnityEngine.Color(1f, 0.937f, 0f, 1f);
			this._itemName.text = this._itemName.text + label + suffix;
		}
		else if (this._rewardItem.color == 2)
		{
			this._itemName.color = new UnityEngine.Color(0.623f, 0.937f, 1f, 1f);
			this._itemName.text = this._itemName.text + label + suffix;
		}
		else
		{
			this._itemName.text = label + suffix;
		}
		// For example, a 10-character name is 9 or more but under 12, so it gets the middle scale
		// of 42.
		if (this._itemName.text.Length < 9)
		{
			this._itemName.cachedTransform.localScale = this._largeTextSize;
		}
		else if (this._itemName.text.Length < 12)
		{
			this._itemName.cachedTransform.localScale = this._middleTextSize;
		}
		else
		{
			this._itemName.cachedTransform.localScale = this._smallTextSize;
		}
	}
}
