/*
 * Shows one material card on the compose screen. SetResourceInfo stores the MemberData, writes the
 * level labels and shows a dummy icon while it requests the real one from the CardResourceManager
 * given to Initialize. SetCharaIcon later either re-enables an icon that is already applied or
 * starts SetCharaIconTex, which polls each frame until the texture arrives. Select and Remove pass
 * the card's idx back to the SeqCompose target.
 */
using UnityEngine;
using System.Collections;

using static PartyManager;

public class ItemComposeResource : MonoBehaviour {
	
	public UITexture 			_charaTex;
	
	public UILabel				_txtLv;			///< Lvのラベル
	public UILabel				_txtLvS;
	public UILabel				_txtLvNum;		///< Lvの値
	public UILabel				_txtLvNumS;
	
	private CardResourceManager	_texManager;
	private SeqCompose			_seqCompose;
	private string				_iconName;
	private MemberData			_memberData;

	private void Awake()
	{
		_iconName	= string.Empty;
		_seqCompose = null;
		_memberData	= null;
	}

	private void OnDisable() {
		// Stops by name, matching the string form used to start the coroutine.
		StopCoroutine("SetCharaIconTex");
	}
	
	/// <summary>
	/// Must run before any icon work, because it stores the manager that SetResourceInfo uses.
	/// </summary>
	public void Initialize(CardResourceManager texManager, SeqCompose target, MemberData memData) {
		_texManager	= texManager;
		_seqCompose	= target;
		
		SetResourceInfo(memData);
	}
	
	public void SetCharaIcon() {
		// The icon is current when the applied texture's name equals _iconName, so only the
		// texture is re-enabled.
		if (_charaTex.mainTexture != null && _iconName == _charaTex.mainTexture.name) {
			_charaTex.enabled = true;
		} else {
		  	StartCoroutine("SetCharaIconTex");
		}
	}

	public void SetResourceInfo(MemberData memData) {
		_memberData	= memData;
		
		// Null hides the item and clears the icon name, so the next card always reloads its icon.
		if (memData == null) {
			gameObject.SetActive(false);
			_iconName = string.Empty;
			_charaTex.mainTexture = null;
			return;
		}
		
		CardInfo card	= memData._cardInfo;
		gameObject.SetActive(true);

		// Lv表示
		if((int)card.type == (int)MasterDataDefineLabel.CardType.CHARACTOR)
		{
			_txtLv.text = "Lv.";
			_txtLvS.text = "Lv.";
			_txtLvNum.text  = "" + card.lv;
			_txtLvNumS.text = "" + card.lv;

			// 数値の長さを取得して
			Vector3 scale = _txtLvNum.cachedTransform.localScale;
			Vector2 size = _txtLvNum.font.CalculatePrintedSize(_txtLvNum.text, true, UIFont.SymbolStyle.None);
			// Printed width of the number in local units. Example: scale.y 22 and printed width
			// 1.5 give 33, so each Lv. label sits 33 left of its number; the S labels reuse the
			// same width.
			float digitWidth = scale.y * size.x;

			// その長さ分左側にLv  を表示する
			Vector3 pos = _txtLv.cachedTransform.localPosition;
			Vector3 numPos = _txtLvNum.cachedTransform.localPosition;
			pos.x = numPos.x - digitWidth;
			_txtLv.cachedTransform.localPosition = pos;

			pos = _txtLvS.cachedTransform.localPosition;
			numPos = _txtLvNumS.cachedTransform.localPosition;
			pos.x = numPos.x - digitWidth;
			_txtLvS.cachedTransform.localPosition = pos;
		}
		else
		{
			_txtLv.text = string.Empty;
			_txtLvS.text = string.Empty;
			_txtLvNum.text = string.Empty;
			_txtLvNumS.text = string.Empty;
		}

		// 新しいアイコン
		string newIconName = string.Format("cha_2d_icon_{0:D5}", card.ID);

		// A load is requested only when the icon changes; the dummy texture shows until
		// SetCharaIcon applies the loaded one.
		if (newIconName != _iconName) {
			_texManager.LoadIconTexture(newIconName);
			_iconName			= newIconName;
			_charaTex.enabled	= false;
			_charaTex.mainTexture	= _texManager.GetDummyIconTex();
			_charaTex.enabled	= true;
		}
	}

	/// <summary>
	/// These getters read _memberData and need SetResourceInfo to have been called with non-null
	/// data.
	/// </summary>
	public CardInfo GetCardInfo() {
		return _memberData._cardInfo;
	}
	
	public string GetCharaIconName() {
		return _iconName;
	}

	public int GetRarity() {
		return _memberData.GetRarity();
	}
	
	public bool IsPartyMember() {
		if (_memberData._type == CharacterType.Member || _memberData._type == CharacterType.Sub) {
			return true;
		}
		else {
			return false;
		}
	}
	
	public CardType GetCardType() {
		return _memberData._cardInfo.type;
	}
	
	public int GetCardID() {
		return _memberData._cardInfo.ID;
	}
	
	public void DisableItem() {
		gameObject.SetActive(false);
	}
	
	private void Select() {
		if (_memberData == null) {
			return;
		}
		
		_seqCompose.SelectResourceCard(_memberData._cardInfo.idx);
	}
	
	private void Remove() {
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

		long cardIdx			= _memberData._cardInfo.idx;
		_seqCompose.RemoveResourceCard(cardIdx);
	}
	
	private IEnumerator SetCharaIconTex() {
		Texture2D tex 	= null;

		// Calls GetTexture once per frame until it returns a texture.
		while (tex == null) {
			tex = _texManager.GetTexture(_iconName);
			yield return null;
		}
		
		_charaTex.enabled = false;
		_charaTex.mainTexture	= tex;
		_charaTex.enabled = true;
		yield return null;
	}
	
}
