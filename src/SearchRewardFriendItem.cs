/*
 * Fills one reward row for a helper or helpee reward. It takes the item kind, id and amount from
 * the matching side of the result and looks up the icon name and text. It picks an atlas, then
 * builds the row's name label with a count suffix that depends on the item kind. Finally it sets
 * the label's scale by text length.
 */
using UnityEngine;

public class SearchRewardFriendItem : MonoBehaviour
{
	private GameObject _parentObj;
	
	public UILabel _helperText;
	
	public UILabel _itemName;
	
	public UISprite _itemIcon;
	
	public UIAtlas _iconAtlas1;
	
	public UIAtlas _iconAtlas2;
	
	private SearchResultFriend _rewardItem;
	
	private readonly Vector3 _largeTextSize = new Vector3(48f, 52f, 1f);
	
	private readonly Vector3 _middleTextSize = new Vector3(42f, 52f, 1f);
	
	private readonly Vector3 _smallTextSize = new Vector3(36f, 52f, 1f);
	
	private void Awake()
	{
		this._itemName.text = string.Empty;
		this._helperText.text = string.Empty;
	}
	
	private void Update()
	{
	}
	
	/// <summary>
	/// A type of 0 selects the helper side; any other value selects the helpee side.
	/// </summary>
	public void Initialize(GameObject parent, SearchResultFriend reward, int type)
	{
		this._parentObj = parent;
		this._rewardItem = reward;
		TreasureKind kind = TreasureKind.card;
		int id = 0;
		int val = 0;
		if (type == 0)
		{
			this._helperText.text = this._rewardItem.helper_text;
			kind = this._rewardItem.helper_item.type;
			id = this._rewardItem.helper_item.id;
			val = this._rewardItem.helper_item.val;
		}
		else
		{
			this._helperText.text = this._rewardItem.helpee_text;
			kind = this._rewardItem.helpee_item.type;
			id = this._rewardItem.helpee_item.id;
			val = this._rewardItem.helpee_item.val;
		}
		string text = string.Empty;
		string spriteName = string.Empty;
		ItemTreasureBox.GetIconName(kind, id, val, out spriteName, out text);
		// Only item kinds whose sprite exists in the second atlas use it; everything else falls
		// back to the first atlas.
		if (kind == TreasureKind.item && this._iconAtlas2.GetSprite(spriteName) != null)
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
		// The icon is sized to its sprite's pixels and then shrunk to 80%.
		this._itemIcon.MakePixelPerfect();
		Vector3 localScale = this._itemIcon.cachedTransform.localScale;
		localScale *= 0.8f;
		this._itemIcon.cachedTransform.localScale = localScale;
		string label = string.Empty;
		string suffix = string.Empty;
		// Item id 10 puts the amount before the text, with no suffix.
		if (kind == TreasureKind.item && id == 10)
		{
			label = val.ToString() + text;
			suffix = string.Empty;
		}
		else if (kind == TreasureKind.item && (id == 11 || id == 12 || id == 15 || id == 20))
		{
			label = text + val.ToString();
			suffix = "枚";
		}
		else if (kind == TreasureKind.chara_rf)
		{
			charaReinParam reinforce = DataManager.chara.getReinforce(id);
			// If no reinforce data exists for the id, the label stays empty.
			if (reinforce != null)
			{
				label = string.Concat(new object[]
				{
					text,
					"(",
					ItemTreasureBox._jobTypeName[(int)reinforce.jobtype],
					")"
				});
				if (val > 1)
				{
					suffix = "×" + val.ToString();
				}
			}
		}
		else
		{
			label = text;
			if (val > 1)
			{
				suffix = "×" + val.ToString();
			}
		}
		this._itemName.text = label + suffix;
		// Names under 9 characters use the widest glyph scale (48), names of 9–11 use 42, and 12
		// or more use 36.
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
