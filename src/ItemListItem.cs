/*
 * Shows one item row in a list: InitItem or InitSoulStone fills the icon, name, count label and
 * base sprite, and marks whether the row is tappable and whether its "usable" highlight shows.
 * Update then runs every frame. When SetListLimitPos has set a border, it hides rows scrolled
 * outside that border, and it clears the highlight once CheckUsability stops passing for the
 * stored item. OnTapItem, which nothing in this class calls, plays a sound and forwards the row to
 * _parentObj by SendMessage. It also turns the button off until EnableButton turns it back on.
 */
using UnityEngine;

public class ItemListItem : MonoBehaviour 
{
	//表示範囲外で非表示にする子オブジェクトを設定する
	public GameObject _nullItem;
	
	//ボタン系だったら点滅するタイプの設定
	public UISprite _itemBaseSprite;
	public GameObject _useLabel;
	
	public UISprite _itemIcon;
	public UILabel _itemName;
	public UILabel _itemNum;

	public UIAtlas _iconAtlas1;
	public UIAtlas _iconAtlas2;

	/// <summary>
	/// Receives the "OnTapItem" message. While it is null, taps are ignored.
	/// </summary>
	private GameObject _parentObj;
	private int _itemId = -1;
	private int _itemCount = 0;
	private bool _isSoulStone = false;
	private bool _isUsable = false;
	/// <summary>
	/// Gate for OnTapItem. Init methods set it, a tap clears it, and EnableButton sets it from
	/// outside.
	/// </summary>
	private bool _isButtonActive = false;

	private Transform _myTrans;
	private Collider _myCollider;
	/// <summary>
	/// Half-height of the visible band in world Y. A value of zero or below turns the visibility
	/// check off.
	/// </summary>
	private float _limitBorder = 0.0f;

	private readonly string _itemBaseNormal = "main_gui_window_21";
	private readonly string _itemBaseButton = "main_gui_window_21a";
	
	
	void Awake()
	{
		_myTrans = this.transform;
		_myCollider = this.gameObject.GetComponent<Collider>();
		_parentObj = null;
		_itemId = -1;
		_itemCount = 0;
		_isUsable = false;
		_limitBorder = 0.0f;
	}


	void Update()
	{
		//領域制限がかかっているならば周期的にチェックする
		if ( _limitBorder > 0.0f ) {
			float posY = _myTrans.position.y;
			if ( posY > _limitBorder || posY < -_limitBorder ) {
				if ( _nullItem.activeSelf ) {
					_nullItem.SetActive( false );
					_myCollider.enabled = false;
				}
			} else {
				if (!( _nullItem.activeSelf )) {
					_nullItem.SetActive( true );
					_myCollider.enabled = true;
				}
			}
		}

		// Re-checked every frame against live player data, so the highlight goes off as soon as,
		// for example, stamina reaches its maximum. It never turns back on here, only through
		// InitItem.
		if ( _isUsable ) {
			//常時チェックするし、管理しているデータが点滅しないものにかわったらチェックを外す
			bool useable = CheckUsability( (ItemCode)_itemId, _itemCount );
			if ( !useable ) {
				_useLabel.SetActive( false );
				_isUsable = false;	
			}
		}
	}


	//アイテムサムネイルをセットする関数
	//ここでは、パネルの見た目を変えるくらいとする
	public void InitItem( GameObject parentObj , int itemId , int itemNum ) 
	{
		_parentObj = parentObj;

		_itemId = itemId;
		_itemCount = itemNum;
		
		//IDが不正だとわかったときは、名前と個数は空文字列として終了する
		if ( itemId <= 0 || itemId >= 7000) {
			_itemBaseSprite.spriteName = _itemBaseNormal;
			_itemBaseSprite.MakePixelPerfect();
			_itemIcon.enabled = false;
			_itemName.text = string.Empty;
			_itemNum.text = string.Empty;
			
			_isButtonActive = false;
			return;
		}
		
		//アイテムIDから、どのアイコンを参照するか、パネル名はどういうネーミングなのかを取得する。
		string iconName = string.Empty;
		string panelName = string.Empty;
		ItemTreasureBox.GetIconName( TreasureKind.item , _itemId , itemNum , out iconName , out panelName );

        // Item 14 with the statue effect active gets " ×N" added to its name when N is above zero.
        // In place of a count it shows the remaining effect time, wrapped in a colour tag and its
        // closing [-].
        if ((DataManager.user.player.onStatueAffect) && (_itemId == 14))
        {
            if (itemNum > 0)
            {
                panelName = panelName + "　×" + itemNum.ToString("#,0");
            }
			_itemName.text = panelName;
			AdjustLabelFontSizeWide( _itemName );
            string effectTime = DataManager.getDiffTime(DataManager.user.player.StatueAffectTime, true);
            _itemNum.text = "[44FF66]" + effectTime + "[-]";
        }
		else if (_itemId == 15)
		{
			_itemName.text = panelName;
			AdjustLabelFontSizeWide( _itemName );
			// Only the displayed count is capped at 9,999,999; _itemCount keeps the original
			// value. "#,0" groups digits, so 1234567 shows as ×1,234,567.
			if( itemNum >= 9999999 )
			{
				itemNum = 9999999;
			}
			_itemNum.text = "×" + itemNum.ToString("#,0");
		}
		else 
		{
			_itemName.text = panelName;
			AdjustLabelFontSizeWide( _itemName );
			_itemNum.text = "×" + itemNum.ToString("#,0");
		}

		//このアイテム画像は、どっちのアトラスにあるかによって、チェックを加える
		//２つ目のアトラスにあった場合はそちらを使い、なければ１つ目のアトラスを使う。
		if ( _iconAtlas2.GetSprite( iconName ) != null )
		{ 
			_itemIcon.atlas = _iconAtlas2;
		}
		else
		{
			_itemIcon.atlas = _iconAtlas1;
		}
		_itemIcon.spriteName = iconName;
		_itemIcon.MakePixelPerfect();
		
		//石、チケットの回復系は、UL画面で、すぐ使えるために点滅させられる
		//石の獲得系は、とりあえず、使えるものとして点滅させる。
		_isUsable = false;
		
		// This first group is tappable and is also checked for immediate use. The second group is
		// tappable only, and includes IDs 1001 to 1017 (1018 is excluded). Every other valid ID
		// gets the plain base and cannot be tapped.
		if ( _itemId == 1 || _itemId == 4 || _itemId == 16
		  || _itemId == 2 || _itemId == 5 || _itemId == 18 || _itemId == 19
		  || _itemId == 14 ) {
			_isButtonActive = true;
			_itemBaseSprite.spriteName = _itemBaseButton;
			_itemBaseSprite.MakePixelPerfect();
			
			_isUsable = CheckUsability( (ItemCode)_itemId, itemNum );
		} else if ( _itemId == 3 || _itemId == 6 || _itemId == 7 || _itemId == 8 || _itemId == 9
		         || _itemId == 32 || _itemId == 36 || _itemId == 13 || _itemId == 15
		         || _itemId == 17 || _itemId == 20 || _itemId == 23 || _itemId == 24 || _itemId == 25
		         || _itemId == 26 || _itemId == 27 || _itemId == 28 || _itemId == 29 || _itemId == 30
		         || _itemId == 31 || _itemId == 21 || _itemId == 22 || _itemId == 35
			     || ( 1001 <= _itemId && _itemId < 1018 )
		) {
			_isButtonActive = true;
			_itemBaseSprite.spriteName = _itemBaseButton;
			_itemBaseSprite.MakePixelPerfect();
		} else {
			_isButtonActive = false;
			_itemBaseSprite.spriteName = _itemBaseNormal;
			_itemBaseSprite.MakePixelPerfect();
		}
		
		
		//UI上の点滅のありなしは、チケットと石だけとなる	
		_useLabel.SetActive( _isUsable );
		
		// Cleared so that IsSoulStone reports false after a row that used InitSoulStone is reused
		// for a normal item.
		_isSoulStone = false;
	}
	
	/// <summary>
	/// Shows the row and enables its collider straight away. From then on, Update decides
	/// visibility each frame against ±posY.
	/// </summary>
	public void SetListLimitPos( float posY )
	{
		_nullItem.SetActive( true );
		_myCollider.enabled = true;
		_limitBorder = posY;
	}

	
	//魂の欠片のサムネイルをセットする
	public void InitSoulStone( GameObject parentObj , int stoneNum ) 
	{
		_parentObj = parentObj;
		
		//アイテムIDは(-1)とする
		_itemId = -1;
		_itemIcon.spriteName = ItemTreasureBox._fairyStone;
		_itemIcon.MakePixelPerfect();
		
		//アイテム名を決定する。
		_itemName.text = ItemTreasureBox._fairyStoneName;
		AdjustLabelFontSizeWide( _itemName );
		
		//所持数を表示する。
		_itemNum.text = "×" + stoneNum.ToString("#,0");
		
		_isButtonActive = true;
		_itemBaseSprite.spriteName = _itemBaseButton;
		_itemBaseSprite.MakePixelPerfect();
		
		_useLabel.SetActive( false );
		
		_isSoulStone = true;
	}
		
	public bool IsSoulStone()
	{
		return _isSoulStone;
	}
	
	//--------------------------------------------------------------------------------------------
	//other
	
	//アイテムIDをもらう
	public int GetItemId() 
	{
		return _itemId;
	}
	
	//使えるかどうかをもらう
	public bool IsUseable() 
	{
		return _isUsable;
	}
	
	public void EnableButton( bool enable ) 
	{
		_isButtonActive = enable;
	}

	//------------------------------------------------------------------------------------------------
	//private

	//さっとアイテムを使えるかどうか
	private bool CheckUsability( ItemCode item , int itemNum )
	{
		switch ( item ) {
		case ItemCode.STAMINA_03:
		case ItemCode.STAMINA_01:
			//スタミナチャージは、いくつでもタップさせて減らすことができるときにしか表示しない。
			int staminaCount = DataManager.user.player.staminaNow;
			int staminaMax = DataManager.user.player.staminaMax;
			if ( staminaCount < staminaMax ) {
				return true;
			} 
			return false;
		// Usable when stamina is below maximum and the cover is open. It is also usable during any
		// fever mode, even at full stamina.
		case ItemCode.STAMINA_02:
			//スタミナフルチャージは、スタミナが満たされていない状態でカバーが開いていれば使える
			//さらに、スタミナが満たされている状態でもフィーバータイム中ならば使える
			int fbStaminaCount = DataManager.user.player.staminaNow;
			int fbStaminaMax = DataManager.user.player.staminaMax;
			if ( fbStaminaCount < fbStaminaMax && DataManager.cover != null && DataManager.cover.isOpen ) {
				return true;
			} 
			else if ( DataManager.cover != null && DataManager.cover.feverMode != UserCoverData.FeverStatus.NONE ) {
				return true;
			}
			return false;
		case ItemCode.GUTS_01:
		case ItemCode.GUTS_02:
			//根性も回数が減っている時だけ
			int powerCount = DataManager.user.player.powerNow;
			int powerMax = DataManager.user.player.powerMax;
			if ( powerCount < powerMax ) {
				return true;
			}
			return false;
		case ItemCode.PIPE_01:
			//レイド戦用、パイプ上限が満ちてない時
			if ( DataManager.conquest != null && DataManager.conquest.isConquestPlayable() ) {
				int braveNow = DataManager.conquest.braveNow;
				// The default limit of 6 applies when there is no current event data. For example,
				// braveNow 5 with no event gives 5 < 6, so it is usable.
				int braveMax = 6;
				if ( DataManager.conquest.getCurrentCoquestEventData() != null ) {
					braveMax = DataManager.conquest.getCurrentCoquestEventData().cmdMax;
				}
				if ( braveNow < braveMax) {
					return true;
				}
			}
			return false;
		case ItemCode.PIPE_02:
			//レイド戦用、パイプ上限が満ちてない時
			if ( DataManager.conquest != null && DataManager.conquest.isConquestPlayable() ) {
				return true;
			}
			return false;

		case ItemCode.STATUE_01:
			//祝進の白像
            if (itemNum > 0)
            {
                return true;
            }
            return false;
		}
		return false;
	}
	
	private void OnTapItem()//tap
	{
		if ( _parentObj == null || !_isButtonActive ) return;
		//タップ音を鳴らす
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// Cleared before notifying the parent so that repeated taps are ignored until
		// EnableButton(true) is called.
		_isButtonActive = false;
		_parentObj.SendMessage( "OnTapItem", this );
	}

	/// <summary>
	/// Squeezes only the X scale so the text fits lineWidth. Example: lineWidth 200, printed width
	/// 250, scale.y 1 gives expect 250 &gt; 200, so scale.x becomes 0.8. Text that fits gets
	/// scale.x equal to scale.y.
	/// </summary>
	private void AdjustLabelFontSizeWide( UILabel label )
	{
		int wide = label.lineWidth;
		Vector2 size = label.font.CalculatePrintedSize( label.text, true, UIFont.SymbolStyle.None );

		Vector3 scale = label.cachedTransform.localScale;
		float expect = scale.y * size.x;
		if( expect > wide )
		{
			scale.x = scale.y * ((float)wide / expect);
		}
		else
		{
			scale.x = scale.y;
		}

		label.cachedTransform.localScale = scale;
	}
}
