/*
 * Fills one row of a coin purchase list and can add a sale banner with a live countdown.
 * Initialize sets the labels and points the row's UIButtonMessage at the given target and
 * function. It also resets the base height and hides the sale widgets. SetSaleInfo shows those
 * widgets, grows the base by 40 and appends the remaining time. It also narrows the label to fit
 * 480 units. Update refreshes the countdown and disables the button once the end time passes
 * server time.
 */
using UnityEngine;

public class ShopCoinItem : MonoBehaviour
{
    public UILabel _itemName;
    public UILabel _extraItem;
    public UILabel _itemPrice;
    public UILabel _saleInfo;
    public GameObject _saleIcon;
    public Transform _transBase;
    public Transform _transSaleBase;
    public UISlicedSprite _backGround;

    private UIButton _btnItem;
    private string _saleMsg;
    private int    _saleEndTime;

    /// <summary>
    /// Base height without a sale banner, applied as the base's localScale.y.
    /// </summary>
    private readonly float _defBaseHeight = 107;
    private readonly float _maxCommentWidth = 480f;

    private GameObject _myGameObject;
    public GameObject cachedGameObject
    {
        get { return _myGameObject; }
    }

    private Transform _myTransform;
    public Transform cachedTransform
    {
        get { return _myTransform; }
    }

    void Awake()
    {
        _myTransform = transform;
        _myGameObject = gameObject;
        // Cached in Awake, so Initialize and SetSaleInfo rely on Awake having run.
        _btnItem = cachedGameObject.GetComponent<UIButton>();
    }

    public void Initialize(int idx, StoneShopInfo item, GameObject target, string funcName)
    {
        cachedGameObject.name = "ShopItem_" + idx;
        _itemName.text = item.name;
        _itemPrice.text = item.price;
        _extraItem.text = item.bonus;

        UIButtonMessage btnMessage = cachedGameObject.GetComponent<UIButtonMessage>();
        btnMessage.target = target;
        btnMessage.functionName = funcName;

        // ベースの初期化
        Vector3 scale = _transBase.localScale;
        // This reset is needed because SetSaleInfo adds to the height: two SetSaleInfo calls
        // without Initialize give 107 + 40 + 40 = 187.
        scale.y = _defBaseHeight;
        _transBase.localScale = scale;

        _saleIcon.SetActive(false);
        _saleInfo.cachedGameObject.SetActive(false);
        _transSaleBase.gameObject.SetActive(false);
        _saleMsg = string.Empty;
        _saleEndTime = 0;
        _btnItem.isEnabled = true;
    }

    // おすすめ情報セット
    public void SetSaleInfo(string info, int time)
    {
        _saleIcon.SetActive(true);
        _saleInfo.cachedGameObject.SetActive(true);
        _transSaleBase.gameObject.SetActive(true);
        _saleEndTime = time;
        _btnItem.isEnabled = true;

        float appendHeight = 40;
        _saleMsg = info;
        string msg = info;
        // A time of 0 or less shows no countdown, and Update skips the row.
        if (time > 0)
        {
            string diffTime = DataManager.getDiffTime(time, true);
            msg += " [FFFF00]" + diffTime + "[-]";
        }

        // 高さを追加
        Vector3 scale = _transBase.localScale;
        scale.y += appendHeight;
        _transBase.localScale = scale;
        // 情報のセット
        _saleInfo.text = msg;

        // 文字の縮小処理
        // 文字のサイズを取得
        Vector2 size = _saleInfo.font.CalculatePrintedSize(msg, true, UIFont.SymbolStyle.None);
        Vector3 textScale = _saleInfo.cachedTransform.localScale;
        // The label's drawn width is its x scale times the printed size; if it exceeds 480 the
        // scale is multiplied by 480/width. Example: scale 1 and printed width 600 give 600, so
        // the scale becomes 0.8 and the width 480.
        float width = textScale.x * size.x;
        // 横サイズがセット幅をオーバーしていたら
        if (width > _maxCommentWidth)
        {
            // 倍率がきちんと入っていればいいので直接代入
            textScale.x = textScale.x * (_maxCommentWidth / width);
        }

        _saleInfo.cachedTransform.localScale = textScale;
    }

    // おすすめ残り時間の更新
    void Update()
    {
        // Once the button is disabled this stops running, so the ended text stays in place.
        if (_saleInfo.cachedGameObject.activeSelf && _saleEndTime > 0 && _btnItem.isEnabled)
        {
            string time = string.Empty;
            if (_saleEndTime < DataManager.getServerTime())
            {
                _btnItem.isEnabled = false;
                time = NGUIFontColorTag.red + "期間終了[-]";
            }
            else
            {
                time = "[FFFF00]" + DataManager.getDiffTime(_saleEndTime, true) + "[-]";
            }
            // Rebuilt from _saleMsg each frame, so the time text is replaced rather than appended.
            _saleInfo.text = _saleMsg + "  " + time;
        }
    }
}
