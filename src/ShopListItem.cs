/*
 * Fills one row of the shop list from a ShopItemDesc and forwards clicks to the parent object.
 * Initialize picks the icon from _iconAtlas2 first, then _iconAtlas1, and shows "----" for any
 * unset end time, limit or price. It stores the parent and desc for later use. UpdateTimeLeft
 * refreshes the period label and reports whether the item is still active. OnClickItem sends
 * "OnSelectItem" with the desc to the parent.
 */
using UnityEngine;

public class ShopListItem : MonoBehaviour
{
    public UISprite _itemSprite;
    public UITexture _itemTexture;
    public UILabel _itemTitle;
    public UILabel _itemText;
    public UILabel _itemPeriod;
    public UILabel _itemRemain;
    public UILabel _itemPrice;

    public UIAtlas _iconAtlas1;
    public UIAtlas _iconAtlas2;

    private GameObject _parentObject;
    private ShopItemDesc _itemDesc;


    //
    //=====================================================================================
    public void Initialize(int idx, ShopItemDesc desc, GameObject parent)
    {
        // D3 pads the index to three digits: 7 becomes "ShopListItem_007".
        gameObject.name = string.Format("ShopListItem_{0:D3}", idx);

        // Checking _iconAtlas2 first means a sprite name found in both atlases uses _iconAtlas2.
        if (_iconAtlas2.GetSprite(desc.img) != null)
        {
            _itemTexture.cachedGameObject.SetActive(false);
            _itemSprite.cachedGameObject.SetActive(true);
            _itemSprite.atlas = _iconAtlas2;
            _itemSprite.spriteName = desc.img;
            _itemSprite.MakePixelPerfect();
        }
        else if (_iconAtlas1.GetSprite(desc.img) != null)
        {
            _itemTexture.cachedGameObject.SetActive(false);
            _itemSprite.cachedGameObject.SetActive(true);
            _itemSprite.atlas = _iconAtlas1;
            _itemSprite.spriteName = desc.img;
            _itemSprite.MakePixelPerfect();
        }

        _itemTitle.text = desc.title;

        // Turns literal backslash-n pairs in the description into real line breaks.
        string desp = desc.text.Replace("\\n", "\n");
        _itemText.text = desp;

        // A negative end means no time limit.
        if (desc.end >= 0)
        {
            _itemPeriod.text = DataManager.getDiffTime(desc.end, true);
        }
        else
        {
            _itemPeriod.text = "----";
        }

        if (desc.limit >= 0)
        {
            // Remaining count is limit minus bought: limit 10 with 3 bought shows 7.
            _itemRemain.text = "残り" + (desc.limit - desc.bought) + "個";
        }
        else
        {
            _itemRemain.text = "----";
        }

        // A price of 0 or less shows dashes instead of a price.
        if (desc.price > 0)
        {
            _itemPrice.text = "精霊石" + desc.price + "個";
        }
        else
        {
            _itemPrice.text = "----";
        }

        _parentObject = parent;
        _itemDesc = desc;
    }

    /// <summary>
    /// Returns false before Initialize and true for items with no end; otherwise it returns whether
    /// the end is still later than server time, so the caller can tell when an item has expired.
    /// </summary>
    public bool UpdateTimeLeft()
    {
        if (_itemDesc == null)
        {
            return false;
        }

        if (_itemDesc.end >= 0)
        {
            _itemPeriod.text = DataManager.getDiffTime(_itemDesc.end, true);
            return ((_itemDesc.end - DataManager.getServerTime()) > 0);
        }

        return true;
    }

    public void OnClickItem()
    {
        // Sends the stored desc, so the parent receives the same object passed to Initialize.
        _parentObject.SendMessage("OnSelectItem", _itemDesc);
    }
}
