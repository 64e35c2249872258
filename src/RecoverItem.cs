/*
 * Sets up one row in a recovery item list. It counts how many of the item, or soul stones, the
 * player owns, picks the icon atlas and name, and makes the button touchable only when that count
 * reaches the required count. It then writes an info text and a required-count text chosen by item
 * and use type. The getters read the ItemDetail built in Initialize, so they need Initialize to
 * have run. Touching the row sends SelectItem with this component to the parent.
 */
using UnityEngine;


public class RecoverItem : MonoBehaviour 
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
    private bool _isFeverTime;
    private int _reqNum;

    private readonly Color _infoCol = new Color(0.31f, 0.06f, 0.06f,1);

    private void Awake()
    {
        _parentObj = null;
        _itemInfo = null;
    }

    private void Update()
    {
    }

    public void Initialize( GameObject parentObj, PanelRecoverSelect.ItemUseType useType ,TreasureKind itemType, int id )
    {
        // The required count defaults to 1.
        Initialize( parentObj,useType,itemType,id,1 );
    }

    public void Initialize( GameObject parentObj, PanelRecoverSelect.ItemUseType useType ,TreasureKind itemType, int id , int reqNum)
    {
        _parentObj = parentObj;
        _reqNum = reqNum;

        int num = 0;
        // Soul stones come from the player's stone total; every other kind is looked up by casting
        // id to ItemCode.
        if( itemType == TreasureKind.stone )
        {
            num = (int)DataManager.user.player.soulStone;
        }
        else
        {
            num = (int) DataManager.user.player.GetItemNum( (ItemCode) id );
        }

        _itemInfo = new ItemDetail();
        _itemInfo.treasure = TreasureType.None;
        _itemInfo.type = itemType;
        _itemInfo.id = id;
        _itemInfo.val = num;
        _itemInfo.isClosed = false;
        _itemInfo.fever = 0.0f;

        // アイテムアイコン
        string iconName = string.Empty;
        string itemName = string.Empty;
        ItemTreasureBox.GetIconName( _itemInfo, out iconName, out itemName );

        // Item sprites are taken from the second atlas when it has them; other items and every
        // non-item kind use the first atlas.
        if( _itemInfo.type == TreasureKind.item && _iconAtlas2.GetSprite( iconName ) != null )
        {
            _itemIcon.atlas = _iconAtlas2;
        }
        else
        {
            _itemIcon.atlas = _iconAtlas1;
        }

        _itemIcon.spriteName = iconName;
        _itemIcon.MakePixelPerfect();
        _itemName.text = itemName;

        // 所持数
        _itemNum.text = num.ToString() + "個";
        bool active = true;
        // For example, owning 2 with reqNum 3 disables the button.
        if( num < _reqNum )
        {
            active = false;
        }

        //////////////////////
        // フィーバーチケットの判定(フィーバー中ならOFF。フィーバー外ならタッチ不能)
        _isFeverTime = false;
        // STAMINA_02 also needs an open cover event; when it is open, _isFeverTime records whether
        // fever is running, which FeverParam returns as 1 or 0.
        if( itemType == TreasureKind.item && id == (int)ItemCode.STAMINA_02)
        {
            if( DataManager.cover != null && DataManager.cover.isOpen )
            {
                // フィーバー中か否か
                _isFeverTime = ( DataManager.cover.feverMode != FeverType.None );
            }
            else
            {
                // isOpenがOffの場合はボタンを消灯
                active = false;
            }

            
        }

        _btnItem.isEnabled = active;
        _btnItem.UpdateColor( active, true );

        ///////// テキスト部分の処理
        string infoText = string.Empty;
        string reqText = string.Empty;

        if ( itemType == TreasureKind.item && id == (int)ItemCode.STAMINA_02)
        {
            // STAMINA_02 text: a fever extension note while fever runs; an out-of-period note when
            // the cover is missing or not playable and enough tickets are owned; otherwise empty.
            bool isFever = ( DataManager.cover != null && DataManager.cover.feverMode != FeverType.None );
            if( isFever )
            {
                infoText = "FEVER TIME の時間が延びる";
                _txtInfo.color = Color.red;
            }
            else
            {
                if( DataManager.cover == null || !(DataManager.cover.isPlayable) )
                {
                    if( num >= _reqNum )    // 未使用時はもてるアイテムから計算注意
                    {
                        infoText = "イベント期間外です";
                        _txtInfo.color = Color.red;
                    }
                }
            }
        }
        else if ( itemType == TreasureKind.item && id == (int)ItemCode.STATUE_01) // 像チェンジ
        {
            // Builds "消費数 x ", then a color tag that depends on active, then the count closed by
            // the [-] tag; reqNum 2 ends in "2[-]".
            reqText = "消費数 x ";
            if( active )
            {
                reqText += "[FF0000]";
            }
            else
            {
                reqText += NGUIFontColorTag.red;
            }
            reqText += _reqNum.ToString() + "[-]";
        }
        else if( useType == PanelRecoverSelect.ItemUseType.Conquest )
        {
            if( itemType == TreasureKind.item && id == (int)ItemCode.PIPE_02)
            {
                infoText = "BRAVELY TIMEが発動する";
            }
            else
            {
                infoText = "ブレイブを３回復する";
                reqText = "消費数 x ";
                if( active )
                {
                    reqText += "[FF0000]";
                }
                else
                {
                    reqText += NGUIFontColorTag.red;
                }
                reqText = reqText + _reqNum.ToString() + "[-]";
            }

            _txtInfo.color = _infoCol;
        }
        else if( useType == PanelRecoverSelect.ItemUseType.Raid )
        {
            if( itemType == TreasureKind.item && id == (int)ItemCode.GUTS_02)
            {
                infoText = "ソウルを全回復する";
            }
            else
            {
                infoText = "ソウルを３回復する";
            }
            _txtInfo.color = _infoCol;
        }
        else if ( useType == PanelRecoverSelect.ItemUseType.Uzu )
        {
            // In Uzu mode only soul stones show a required count; other items get no text, only
            // the info color.
            if ( itemType == TreasureKind.stone )
            {
                reqText = "消費数 x ";
                if( active )
                {
                    reqText += "[FF0000]";
                }
                else
                {
                    reqText += NGUIFontColorTag.red;
                }
                reqText = reqText + _reqNum.ToString() + "[-]";
            }
            else if(itemType == TreasureKind.item && id == (int)(ItemCode.RING_01)){
                // うずたんの指輪ならなし
            }

            _txtInfo.color = _infoCol;
        }

        _txtInfo.text = infoText;
        _txtUseNum.text = reqText;

        Vector3 adjPos = _nullItemName.localPosition;
        // With neither text, the name is moved down 10 units; otherwise it sits at y 0.
        if( infoText.Length >0 || reqText.Length>0 )
        {
            adjPos.y = 0;
        }
        else
        {
            adjPos.y = -10.0f;
        }
        _nullItemName.localPosition = adjPos;
    }

    public bool IsEnabled()
    {
        // Checks only for at least one owned, whatever reqNum is, so it can differ from the
        // button's enabled state.
        return( _itemInfo.val > 0 );
    }

    public TreasureKind GetItemType()
    {
        return( _itemInfo.type );
    }

    public ItemCode GetItemCode()
    {
        return( (ItemCode)_itemInfo.id );
    }

    public int GetItemId()
    {
        return (_itemInfo.id);
    }

    public string GetItemName()
    {
        // Returns the name written to the label in Initialize.
        return( _itemName.text );
    }

    public int FeverParam()
    {
        return( _isFeverTime ? 1 : 0 );
    }
    #region CALLBACK_METHODS

    private void SelectItem()
    {
        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

        // Sent without DontRequireReceiver, so Unity reports an error if the parent has no
        // SelectItem handler.
        _parentObj.SendMessage( "SelectItem",this);
    }

    #endregion // CALLBACK_METHODS
}
