/*
 * Shows one reward entry: the item name as a title squeezed to fit 160 units, the item icon, and a
 * comment supplied by the caller. The index and item are kept for the getters.
 */
using UnityEngine;

/// <summary>
/// 生徒報酬画面のアイテム.
/// </summary>
public class StudentRewardItem : MonoBehaviour 
{
	private ItemDetail 	_itemDetail;		// このアイテムが持つアイテムそのもの.
	private int			_index;

	public UILabel 			_labelTitle;		// タイトル.
	public UILabel 			_labelComment;		// 説明.

	public	CommonItemIcon	_commonItemIcon;	// キャラを表示する.

	private readonly float _maxTextWidth = 160.0f;

	/// <summary>
	/// Indexの取得.
	/// </summary>
	/// <returns>Index.</returns>
	public int GetIndex()
	{
		return _index;
	}

	/// <summary>
	/// アイテムを取得.
	/// </summary>
	/// <returns>アイテム情報.</returns>
	public ItemDetail GetItemDetail()
	{
		return _itemDetail;
	}

	// Use this for initialization
	private void Start () 
	{
	}
	
	// Update is called once per frame
	private void Update () 
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize(int index, ItemDetail itemDetail, string comment, CardResourceManager texManager, Texture2D dummyIcon)
	{
		_index = index;
		_itemDetail = itemDetail;
		// Index and item are stored before the null check, so with a null item GetItemDetail
		// returns null and the labels keep their previous text.
		if( itemDetail == null )
		{
			return;
		}
        //アイコン・タイトル
        _labelTitle.text = ItemDetail.GetItemName(itemDetail);
        Vector3 titleScale = _labelTitle.cachedTransform.localScale;
        Vector2 size = _labelTitle.font.CalculatePrintedSize( _labelTitle.text, true, UIFont.SymbolStyle.None );
        float calcedWidth = titleScale.y * size.x;
        // Example: scale.y 1 and a printed width of 200 exceed 160, so X becomes 160/200 = 0.8; a
        // fitting title resets X to Y.
        if( calcedWidth > _maxTextWidth )
        {
            titleScale.x = titleScale.y * ( _maxTextWidth / calcedWidth );
        }
        else
        {
            titleScale.x = titleScale.y;
        }
        _labelTitle.cachedTransform.localScale = titleScale;


        _commonItemIcon.Initialize( itemDetail.type , itemDetail.id, texManager, dummyIcon );


		_labelComment.text = comment;
	}
}
