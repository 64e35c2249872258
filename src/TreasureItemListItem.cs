/*
 * Shows one received reward in a list. Initialize uses the card view for card-type rewards and the
 * item view for items, stones and event points, which are ready at once. A card texture comes from
 * AssetBundleManager immediately if already loaded, or else by polling in LoadCharaCard. The owner
 * can poll IsTextureReady and IsAnimationEnd; tween and progress-bar callbacks set the latter.
 * DestroyCard stops loading, hides the item and releases the texture by name.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 貰ったアイテム一覧のアイテムリスト
/// </summary>
public class TreasureItemListItem : MonoBehaviour {

	public GameObject		_nullCard;
	public GameObject		_nullItem;
	public CommonItemIcon	_commonItemIcon;

	public UITexture		_charaCard;

	public UILabel			_labelNum;
	public UILabel			_labelItem;

	private GameObject		_ownerObject;				///< 管理者のゲームオブジェクト
	private ItemDetail		_getItem;					///< もらったもの
	private Texture2D		_loadedTex;
	private string			_texName;
	private bool 			_isTextureReady;			///< テクスチャーの準備が出来たかどうか

	private bool			_isAnimationEnd;			///< Animationの終了チェック用
	public bool IsAnimationEnd() { return _isAnimationEnd; }
	public void SetAnimationEnd(bool isEnd) {
		// Each call moves the item one unit along z and marks its animation finished.
		Vector3 vec = transform.localPosition;
		vec.z++;
		transform.localPosition = vec;

		_isAnimationEnd = true;
	}

	public bool IsTextureReady() { return _isTextureReady; }
	public void SetDepth(int depth) {
		_charaCard.depth		= depth;
		_commonItemIcon.SetDepth(depth);
	}

	#region MonoBehaviour

	private void Awake() {
		_getItem		= null;
		_loadedTex		= null;
		_texName		= string.Empty;
	}

	#endregion

	#region Public funciton

	/// <summary>
	/// 初期化 - カード
	/// </summary>
	public void Initialize(GameObject owner, ItemDetail itemDetail, bool reverse) {
		// With reverse set, the reward shows as a bare item icon with no count or name label.
		_ownerObject				= owner;
		_getItem					= itemDetail;
		AssetBundleManager bundleManager	= AssetBundleManager.Get();

		if(reverse)
		{
			_nullCard.SetActive(false);
			_nullItem.SetActive(true);
			_commonItemIcon.Initialize(itemDetail.type, itemDetail.id, null, null);
			_labelNum.cachedGameObject.SetActive(false);
			_labelItem.cachedGameObject.SetActive(false);
			_isTextureReady		= true;
		}
		else
		{
		switch(itemDetail.type)
		{
			case TreasureKind.card:			// カードをもらった
			case TreasureKind.chara_rf:		// 所持数上限がアップしたので、カードが貰えた
			case TreasureKind.weapon_rf:	// 武器リフレッシュキャラ
			case TreasureKind.weapon_ev:	// 武器進化キャラ
			case TreasureKind.chara_lb:		// リミットブレイク成功により、所持数上限がアップしたので、カードが貰えた
		{
				_nullCard.SetActive(true);
				_nullItem.SetActive(false);
				
				// Card rewards use the full-size card bundle; the name pads the ID to five digits,
				// so ID 7 gives cha_2d_card_00007.
				string path			= "Bundle/Card_OrgSize";
				_texName = string.Format("cha_2d_card_{0:D5}", itemDetail.id);

				_loadedTex = bundleManager.GetObject(typeof(Texture2D), _texName, null) as Texture2D;
				// If the texture is not loaded yet, the code requests it and hides the card until
				// LoadCharaCard applies it.
				if (_loadedTex == null) {
					// テクスチャーのロード開始
					bundleManager.LoadRequest(typeof(Texture2D), path, _texName);
					StartCoroutine("LoadCharaCard");

					_charaCard.enabled	= false;
					_isTextureReady		= false;
				}
				else {
					// すでにロードされているならそのまま使う
					SetCardTexture();
				}
		}
				break;
			case TreasureKind.item:			// アイテム
		case TreasureKind.stone:		// ダイヤ
		case TreasureKind.event_point:	// イベントポイント

				_nullCard.SetActive(false);
				_nullItem.SetActive(true);
			_commonItemIcon.Initialize(itemDetail.type, itemDetail.id, null, null);
			// The count shows only above one, with thousands separators: 12345 gives ×12,345.
			if(1 < itemDetail.val)
			{
				_labelNum.text = "×" + string.Format("{0:#,##0}", itemDetail.val);
			}
			else
			{
				_labelNum.text = string.Empty;
			}

			_charaCard.enabled	= false;
				_isTextureReady		= true;

			// アイテムの場合は追加で名前表示(SPの場合は挙動が異なる)
			if((itemDetail.type == TreasureKind.item) && (DataManager.item != null))
			{
				// Item IDs 1001 through 1017 get a yellow name label, cut before the first
				// occurrence of substr when present; other items hide the label. Non-item rewards,
				// or missing item data, leave the label untouched.
				if(1001 <= itemDetail.id && itemDetail.id < 1018)
				{
					string name = DataManager.item.GetName(itemDetail.id);
					_labelItem.cachedGameObject.SetActive(true);
					string name2 = name;
					const string substr = "ＳＰチケット";
					int index = name2.IndexOf(substr);
					if(index >= 0)
					{
						name2 = name2.Substring(0, index);
					}
					_labelItem.text = name2;
					_labelItem.color = new Color(1f, 1f, 0.5f, 1f);
				}
				else
				{
					_labelItem.text = string.Empty;
					_labelItem.cachedGameObject.SetActive(false);
				}
			}

				break;

			default:
				break;
		}
		}

		// Reset for each new reward, so the owner waits for this reward's animation.
		_isAnimationEnd = false;
	}

	/// <summary>
	/// カードの解放 - カードのテクスチャも解放
	/// </summary>
	public void DestroyCard() {
		// Stops polling first, so LoadCharaCard cannot apply a texture after it is cleared.
		StopCoroutine("LoadCharaCard");

		gameObject.SetActive(false);

		_loadedTex = null;
		if (_charaCard != null) {
			_charaCard.mainTexture = null;
		}

		// Release it from AssetBundleManager
		if(AssetBundleManager.Get() != null)
		{
			AssetBundleManager.Get().ReleaseObject(typeof(Texture2D), _texName);
		}
	}

	/// <summary>
	/// ほんとにもらったリソースを取得
	/// </summary>
	public ItemDetail GetTreasureItem() { return _getItem; }

	/// <summary>
	/// キャラカードのテクスチャをセットする
	/// </summary>
	public void SetCardTexture() {
		// Also called directly from Initialize when the texture is already loaded.
		_charaCard.enabled			= true;
		_charaCard.mainTexture	= _loadedTex;		// テクスチャーをセットする

		_isTextureReady				= true;
	}

	#endregion

	#region Coroutine

	private IEnumerator LoadCharaCard() {

		AssetBundleManager bundleManager	= AssetBundleManager.Get();

		_loadedTex = null;
		while (_loadedTex == null) {
			_loadedTex = bundleManager.GetObject(typeof(Texture2D), _texName, null) as Texture2D;
			yield return null;
		}

		SetCardTexture();
		yield return null;
	}

	#endregion

	#region UIProgressBar callback

	public void OnTreasureBoxFinished() {
		SetAnimationEnd(true);
	}

	#endregion

	#region UITweener callback

	public void OnFinished() {
		SetAnimationEnd(true);
	}

	public void TweenPlay() {
		// Plays every UITweener on this object forward.
		UITweener[] tweens	= GetComponents<UITweener>();
		for(int i = 0; i < tweens.Length; ++i) {
			tweens[i].Play(true);
		}
	}

	#endregion
}
