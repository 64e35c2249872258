/*
 * Displays one present entry in a scrolling list: an icon, a title, a detail text, an optional
 * weapon-type sprite and a check mark. Initialize must run before SetPresentItem, because it
 * supplies the texture manager, the dummy icon and the parent that the icon and the tap messages
 * use. SetPresentItem fills the widgets from a PresentInfo, keeps a reference to it and writes the
 * resolved item name back into it. Taps go to the parent through SendMessage: OnClickReceive
 * passes this item, and the check box passes its new state. Update hides the content once the item
 * scrolls past ±_limitBorder.
 */
using UnityEngine;

public class PresentInfoItem : MonoBehaviour
{
	public GameObject _nullItem;		// コントロールヌル
	public GameObject _nullItemIcon;	// カードアイコンヌル
	public CommonItemIcon _commonItemIcon;	// 武器アイコン
	public UILabel _presentTitle;		// プレゼントタイトル
	public UILabel _presentInfo;		// プレゼント情報
	public GameObject _checkMark;		// チェックマーク
	public UISprite _weaponType;		// 武器タイプ
	
	private PresentInfo _info;			// プレゼント情報		：一時保存用

	private Transform _myTrans;			// 自キャッシュ
	private GameObject _myGameObject;	// 自キャッシュ
	/// <summary>
	/// Half-height of the visible band in world Y. Zero, as set in Awake, turns the check in Update
	/// off.
	/// </summary>
	private float _limitBorder;			// リスト枠上下限
	
	private readonly float _maxTextWidth = 400;	// タイトルがここを超えると押しつぶし
	private GameObject _parentObj;
	private CardResourceManager _texManager;
	private Texture2D _dummyIcon;
	private float _moveOffsetY;
	private bool _isCheckBoxEnabled;
	public GameObject cachedGameObject { get { return _myGameObject; } }
	public Transform cachedTransform { get { return _myTrans; } }

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		_myTrans = transform;
		_myGameObject = gameObject;
		_limitBorder = 0;
	}

	/// <summary>
	/// 毎フレーム
	/// </summary>
	void Update()
	{
		if( _limitBorder > 0 )
		{
			float py = _myTrans.position.y;
			// For example, with _limitBorder 1.2, an item at y 1.5 or -1.3 hides _nullItem and one
			// at 0.4 shows it. SetActive is called only when the state changes.
			if( py > _limitBorder || py < -_limitBorder )
			{
				// 枠外ではみえなくする
				if( _nullItem.activeSelf )
				{
					_nullItem.SetActive(false);
				}
			}
			else
			{
				if( !_nullItem.activeSelf )
				{
					_nullItem.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// アイテムの初期化
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize( GameObject parent, CardResourceManager texManager, Texture2D dummyIcon )
	{
		_parentObj = parent;
		_texManager = texManager;
		_dummyIcon = dummyIcon;
		
		// アイテム破棄からビューを制御するようになったので不要
		_nullItem.SetActive(true);
		
		_checkMark.SetActive( false );
		
		// 6.6.4 チェックボックス無効フラグ初期化
		_isCheckBoxEnabled = true;
	}
	
	/// <summary>
	/// リストの限界座標を指定する
	/// </summary>
	/// <param name="posY"></param>
	public void SetListLimitPos(float posY)
	{
		_nullItem.SetActive(true);
		_limitBorder = posY;
	}
	
	/// <summary>
	/// プレゼントアイテム情報を設定する
	/// </summary>
	/// <param name="presentInfo"></param>
	public void SetPresentItem(PresentInfo presentInfo)
	{
		// 参照を保存
		_info = presentInfo;
		
		TreasureKind kind = _info.data.type;
		string dataName;
		string textureName;
		
		// 情報とテクスチャの取得
		ItemTreasureBox.GetIconName(_info.data, out textureName, out dataName);
		
		// アイコンデータ差し込み
		_commonItemIcon.Initialize(kind, _info.data.id, _texManager, _dummyIcon);
		// Item icons keep their set size; every other kind is made pixel-perfect.
		if( kind != TreasureKind.item )
		{
			_commonItemIcon.MakePixelPerfect();
		}
		
		if( kind == TreasureKind.weapon_ev )
		{
			// For evolve entries, the type sprite comes from the weapon the evolution produces
			// (evol_dst). Alchemy materials get no sprite.
			weaponEvolve we = DataManager.weapon.getEvolve(_info.data.id);
			if( we.IsAlchemyMaterial() == true )
			{
				// アルケミー武器の場合は作らない
				_weaponType.cachedGameObject.SetActive(false);
			}
			else
			{
				_weaponType.cachedGameObject.SetActive(true);
				weaponParameter w = DataManager.weapon.get( we.evol_dst );
				// D2 pads the icon ID to two digits, so 7 becomes "com_WeaponIconSmall_07".
				_weaponType.spriteName = string.Format("com_WeaponIconSmall_{0:D2}",w.GetWeaponTypeIconID());
			}
		}
		else
		{
			_weaponType.cachedGameObject.SetActive(false);
		}
		
		// タイトルはデフォルト指定かアイテム名
		if( _info.title != null && _info.title.Length > 0 )
		{
			_presentTitle.text = _info.title;
		}
		else
		{
			// Uses the item name and a grouped count, for example "Potion x 12,000", with the
			// group separator taken from the current culture.
			_presentTitle.text = dataName + " x " + _info.data.val.ToString("#,0");
		}
		

		// タイトルがちょっと長ければ少し押しつぶす＆横長の武器はあらかじめ押しつぶしておく
		Vector3 scl = _presentTitle.cachedTransform.localScale;
		Vector2 size = _presentTitle.font.CalculatePrintedSize(_presentTitle.text, true, UIFont.SymbolStyle.None);
		// The printed width times the Y scale is compared with 400. For example, Y scale 20 and
		// printed width 25 give 500, so X becomes 20 × 400/500 = 16 and the title shrinks
		// horizontally. Otherwise X equals Y.
		float wid = scl.y * size.x;
		if( wid > _maxTextWidth )
		{
			scl.x = scl.y * (_maxTextWidth / wid);
		}
		else
		{
			scl.x = scl.y;
		}
		_presentTitle.cachedTransform.localScale = scl;

		_info.name = dataName;
		
		// 詳細はデフォルトかアイテム説明
		string presentDetail = _info.text.Replace("\\n", "\n");
		// The stored text holds literal backslash-n pairs, which are turned into real line breaks
		// here.
		_presentInfo.text = presentDetail;
	}
	
	public PresentInfo GetPresentInfo()
	{
		return _info;
	}
	
	/// <summary>
	/// item破棄
	/// </summary>
	public void DestroyItem()
	{
		cachedGameObject.SetActive(false);
		// DestroyImmediate removes the object in this same frame, so callers must drop their
		// reference to this item.
		DestroyImmediate(cachedGameObject);
	}
	
	/// <summary>
	/// チェックマーク状態取得
	/// </summary>
	/// <returns></returns>
	public bool IsChecked()
	{
		return _checkMark.activeSelf;
	}
	
	/// <summary>
	/// チェックマーク状態設定
	/// </summary>
	/// <param name="isChecked"></param>
	public void SetChecked(bool isChecked)
	{
		_checkMark.SetActive( isChecked );
	}
	
	/// <summary>
	/// チェックボックス操作の有効性を変更
	/// </summary>
	/// <param name="enable"></param>
	public void EnableCheckBox(bool enable)
	{
		_isCheckBoxEnabled = enable;
	}
	
	/// <summary>
	/// item受取
	/// </summary>
	public void OnClickReceive()
	{
		_parentObj.SendMessage( "OnClickReceive", this );
	}
	
	/// <summary>
	/// チェックボックス取扱
	/// </summary>
	void SetCheckBoxState()
	{
		// フラグ状態確認
		if( ! _isCheckBoxEnabled )
		{
			return;
		}
		
		// チェックマーク非表示を表示へ
		bool bShow = ! _checkMark.activeSelf;
		_checkMark.SetActive( bShow );
		
		// GetItemWindow内のチェックへ
		_parentObj.SendMessage( "OnClickCheckBox", bShow );
	}
}
