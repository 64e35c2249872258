/*
 * Describes one reward entry by kind, id and amount, and builds its display label. GetItemName
 * takes the name from ItemTreasureBox.GetIconName and appends the amount and a unit chosen by
 * kind.
 */
using UnityEngine;

public class ItemDetail {
    public TreasureType treasure;
    public TreasureKind type;
    public int id;
    public int val;
    public bool isClosed = false;
    public float fever = 0f;
    public float bravely = 0f;
    public bool special = false;
    /// <summary>
    /// True for the five card-like kinds, which are the same five that get the "枚" counter in
    /// GetItemName, so the two lists should stay in step.
    /// </summary>
    public bool isCardType { 
            get {
                if (type == TreasureKind.card || type == TreasureKind.chara_rf || type == TreasureKind.weapon_rf || type == TreasureKind.weapon_ev || type == TreasureKind.chara_lb) {
                    return true;
                }
                return false;
        }
    }

    public static string GetItemName(ItemDetail itemDetail)
    {
        // A null detail yields an empty label rather than throwing.
        if (itemDetail == null) return string.Empty;

        string iconName = string.Empty;
        string itemName = string.Empty;
        // Only the name output is used here; the icon name is discarded.
        ItemTreasureBox.GetIconName(itemDetail.type, itemDetail.id, itemDetail.val, out iconName, out itemName );
        string strCnt = string.Empty;
        switch (itemDetail.type)
        {
            case TreasureKind.card: strCnt = "枚"; break;
            case TreasureKind.chara_rf: strCnt = "枚"; break;
            case TreasureKind.weapon_rf: strCnt = "枚"; break;
            case TreasureKind.weapon_ev: strCnt = "枚"; break;
            case TreasureKind.chara_lb: strCnt = "枚"; break;
            
            // Items look up their unit per item id in the item master; any kind without a case
            // keeps an empty unit.
            case TreasureKind.item: strCnt = DataManager.item.GetUnit(itemDetail.id); break;
            case TreasureKind.stone: strCnt = "個"; break;
            case TreasureKind.event_point : strCnt = "pt"; break;
        }

        // Example: a card entry with val 3 renders as its name, a space, then "3枚".
        return itemName + " " + itemDetail.val + strCnt;
    }
}
