/*
 * Drives one card slot in the alchemy material list. SetCardInfo fills the labels, rarity frames,
 * weapon icon and name width from a member's card data, or hides the slot when there is no card.
 * The card picture comes from the CardResourceManager: SetCardTex shows a placeholder, asks for
 * the named texture if it is absent, and the SetTexture coroutine swaps the real one in once it
 * arrives. Initialize must run first so the manager and panels are set. Update then enables the
 * collider only while the slot lies inside the scroll borders, and taps, selection and removal are
 * forwarded to the parent, list panel or alchemy panel.
 */
using UnityEngine;
using System.Collections;

public class AlchemyMaterialItem : MonoBehaviour
{
	public GameObject _nullItemRoot = null;
	public UITexture _spriteCard = null;
	public UISprite _cardFrameTop = null;
	public UISprite _cardFrameBtm = null;
	public UISprite _weaponIcon = null;
	public UISprite _rarityStar = null;
	public UILabel _name = null;
	public UILabel _cost = null;
	public UILabel _lv = null;
	public UILabel _lvShadow = null;
	public UILabel _hp = null;
	public UILabel _attack = null;
	public GameObject _nullCardData = null;
	public GameObject _nullCardItem = null;

	private GameObject _parent = null;
	private int _index = 0;
	/// <summary>
	/// Cached in Awake so Update and the position helpers avoid repeated component lookups.
	/// </summary>
	private Transform _myTrans = null;
	private GameObject _myGameObject = null;
	private PartyManager.MemberData _memberData = null;
	private string _texName = string.Empty;
	/// <summary>
	/// Every assignment shown sets this to -1, and GetPartyIdx returns it.
	/// </summary>
	private int _partyIdx = -1;
	private int _costVal = 0;
	/// <summary>
	/// True for a Chara card flagged Encount. SetCardInfo and SetSelectState read it to keep such
	/// cards dimmed, with their button colour effect off.
	/// </summary>
	private bool _isMeetChara = false;
	/// <summary>
	/// Grey at about 39% brightness, used to tint encounter-only cards.
	/// </summary>
	private readonly Color _colorDisabled = new Color(100f/255f, 100f/255f, 100f/255f);
	private readonly float _normalDataPosY = 37.0f;
	private readonly float _normalCardPosY = 60.0f;
	/// <summary>
	/// Sale-layout offsets used by SetItemForSale in place of the normal Y values above.
	/// </summary>
	private readonly float _sellDataPosY = 130.0f;
	private readonly float _sellCardItemPosY = 81.0f;
	/// <summary>
	/// Names longer than this many characters get a narrower X scale in SetCardInfo.
	/// </summary>
	private readonly int _maxNameTxtNum = 7;
	private readonly float _defNameFontSize = 30.0f;
	private GameObject _listPanel = null;
	private CardResourceManager _resourceManager = null;
	private UIButtonColor _btnColor = null;
	/// <summary>
	/// Both borders stay 0 until SetScrollBorder is called, and Update does nothing while they are
	/// unset.
	/// </summary>
	private float _scrollBorderLeft = 0.0f;
	private float _scrollBorderRight = 0.0f;
	private PanelAlchemy _panelAlchemy = null;
	private int _rarity = 0;

	public void SetIndex(int index){ _index = index; }
	public int GetIndex(){ return _index; }

	public GameObject cachedGameObject { get { return _myGameObject; } }
	public Transform cachedTransform { get { return _myTrans; } }

	void Awake()
	{
		_myTrans = transform;
		_myGameObject = gameObject;
		_btnColor = cachedGameObject.GetComponent<UIButtonColor>();
		_resourceManager = null;
		_memberData = null;
	}

	public void Initialize(PanelAlchemy panelAlchemy, GameObject parent, CardResourceManager manager, GameObject owner, PartyManager.MemberData memberData)
	{
		// Same as the full overload, without the supporter bonus.
		Initialize(panelAlchemy, parent, manager, owner, memberData, false);
	}

	/// <summary>
	/// Resets per-slot state before SetCardInfo so a reused slot keeps no old cost, texture name or
	/// borders. The cost label is cleared here because the no-card path of SetCardInfo never writes
	/// it.
	/// </summary>
	public void Initialize(PanelAlchemy panelAlchemy, GameObject parent, CardResourceManager manager, GameObject owner, PartyManager.MemberData memberData, bool addSupPara)
	{
		_panelAlchemy = panelAlchemy;
		_parent = parent;
		_resourceManager = manager;
		_listPanel = owner;
		_memberData = null;
		_texName = string.Empty;
		_partyIdx = -1;
		_costVal = 0;
		_cost.text = string.Empty;
		_scrollBorderLeft = 0.0f;
		_scrollBorderRight = 0.0f;
		_isMeetChara = false;
		SetCardInfo( memberData, addSupPara );
	}

	public void SetScrollBorder(float left, float right)
	{
		_scrollBorderLeft = left;
		_scrollBorderRight = right;
	}

	/// <summary>
	/// Compares the slot's world X with the borders, so items scrolled out of the visible range
	/// stop taking touches. The collider is switched only when its current state disagrees with the
	/// position.
	/// </summary>
	void Update()
	{
		if( Mathf.Abs( _scrollBorderLeft ) > 0.0f && _scrollBorderRight > 0.0f ) {
			// 境界値がセットされているときだけ。
			float curX = _myTrans.position.x;
			if( GetComponent<Collider>().enabled == true ) {
				if( curX < _scrollBorderLeft || curX > _scrollBorderRight ) {
					EnableCollider(false);
				}
			} else if( GetComponent<Collider>().enabled == false ) {
				if( curX >= _scrollBorderLeft && curX <= _scrollBorderRight ) {
					EnableCollider(true);
				}
			}
		}
	}

	public void SetCardInfo( PartyManager.MemberData memberData )
	{
		SetCardInfo( memberData, false );
	}

	/// <summary>
	/// A null member or card info hides the slot, but the member is still stored. An ID of 0 or
	/// less also hides it, and any positive ID fills the card.
	/// </summary>
	public void SetCardInfo( PartyManager.MemberData memberData, bool addSupPara )
	{
		if( ( null == memberData ) || ( null == memberData._cardInfo ) ) {
			// カードなし
			HideItem();
			_memberData = memberData;
			_partyIdx = -1;
			_costVal = 0;
		}
		else {
			CardInfo cardInfo = memberData._cardInfo;
			int id = cardInfo.ID;
			if (id > 0) {
				_nullItemRoot.SetActive (true);
				if (CardType.Chara == cardInfo.type) {
					// キャラのデータ
					charaParameter chara = DataManager.chara.get( id );
					if( chara == null ) {
						DebugUtils.Assert( false, "charaParameter == NULL! id = " + id );
					}

					SetRarity(chara.rarity);

					_weaponIcon.cachedGameObject.SetActive(false);

					_costVal = chara.cost;

					int hp = cardInfo.HP;
					int attack = cardInfo.ATK;

					bool supEff = false;
					// The supporter bonus applies only when requested and when both the
					// supporter's character data and card are found. Otherwise the plain values
					// are shown.
					if( addSupPara && memberData._supporterCharaId > 0 ) {
						charaParameter supChara = DataManager.chara.get( memberData._supporterCharaId );
						CardInfo supCard = DataManager.user.player.GetCardInfoByIndex( memberData._supporterCardIdx );
						if( supChara != null && supCard != null ) {
							_costVal += supChara.sup_cost;

							float supParaAtk;
							float supParaHp;
							// Whether the two characters share the same home value changes the
							// rates GetSupParaUpRate returns.
							bool homeFlag = ( chara.home == supChara.home );
							PartyManager.GetSupParaUpRate( supCard, homeFlag, out supParaAtk, out supParaHp );
							// Rates are truncated to whole percents before use. For example,
							// attack 1000 with a rate of 15.7 gives 15, adds 150, and shows 1150
							// in green.
							int supParaAtkVal = (int)supParaAtk;
							int supParaHpVal = (int)supParaHp;
							
							supParaAtk = attack * supParaAtkVal / 100.0f;
							supParaHp = hp * supParaHpVal / 100.0f;
							attack += (int)supParaAtk;
							hp += (int)supParaHp;
							
							_cost.text = NGUIFontColorTag.green + _costVal.ToString() + "[-]";
							_hp.text = NGUIFontColorTag.green + hp.ToString() + "[-]";
							_attack.text = NGUIFontColorTag.green + attack.ToString() + "[-]";
							supEff = true;
						}
					}

					// No supporter bonus was applied, so the cost and stats are shown uncoloured.
					if( false == supEff ) {
						_cost.text = _costVal.ToString();
						_hp.text = hp.ToString();
						_attack.text = attack.ToString();
					}

					_name.text = memberData._cardName;
					_lv.text = cardInfo.LevelPerMaxText( true );
					_lvShadow.text = cardInfo.LevelPerMaxText( false );
				}
				else {
					// Non-character cards show rarity and name only. When the data row for the ID
					// is missing, rarity falls back to 1 and the name is left empty.
					if( CardType.CharaReinforce == cardInfo.type ) {
						charaReinParam charInfo = DataManager.chara.getReinforce(id);
						if( charInfo == null ) {
							SetRarity(1);
							_weaponIcon.cachedGameObject.SetActive( false );
							_name.text = string.Empty;
						}
						else {
							SetRarity(charInfo.rarity);
							_weaponIcon.cachedGameObject.SetActive( false );
							_name.text = memberData._cardName;
						}
					}
					else if( CardType.WeaponEvolve == cardInfo.type ) {
						weaponEvolve evolveInfo = DataManager.weapon.getEvolve(id);
						if( evolveInfo == null ) {
							SetRarity(1);
							_name.text = string.Empty;
						}
						else {
							SetRarity(evolveInfo.rarity);
							_name.text = memberData._cardName;
						}
						
						// 進化先の武器タイプ
						if(evolveInfo != null) {
							_weaponIcon.cachedGameObject.SetActive( true );
							
							weaponParameter wp = DataManager.weapon.get( evolveInfo.evol_dst );
							_weaponIcon.spriteName = string.Format( "com_WeaponIconSmall_{0:D2}", wp.GetWeaponTypeIconID() );
						}
					}
					else if( CardType.WeaponReinforce == cardInfo.type ) {
						weaponReinforce reinforce = DataManager.weapon.getReinforce(id);
						if( reinforce == null ) {
							SetRarity(1);
							_name.text = string.Empty;
						}
						else {
							SetRarity(reinforce.rarity);
							_name.text = memberData._cardName;
						}
						_weaponIcon.cachedGameObject.SetActive( false );
					}
					else if( CardType.CharaLimitBreak == cardInfo.type ) {
						charaLimitBreakParam reinforce = DataManager.chara.getLimitBreak(id);
						if( reinforce == null ) {
							SetRarity(1);
							_weaponIcon.cachedGameObject.SetActive( false );
							_name.text = string.Empty;
						}
						else {
							SetRarity(reinforce.rarity);
							_weaponIcon.cachedGameObject.SetActive( false );
							_name.text = memberData._cardName;
						}
					}

					// Stats do not apply to material cards, so cost is 0 and every stat label
					// shows a dash.
					_costVal = 0;
					_cost.text = "-";
					_lv.text = "-";
					_lvShadow.text = "-";
					_hp.text = "-";
					_attack.text = "-";
				}

				// 武器の種類のサイズ、種類を変える
				if( _weaponIcon.cachedGameObject.activeSelf ) {
					_weaponIcon.MakePixelPerfect();
					Vector3 scale = _weaponIcon.cachedTransform.localScale;
					scale.x *= 0.83f;
					scale.y *= 0.83f;
					_weaponIcon.cachedTransform.localScale = scale;
				}

				// 名前の長さが[_maxNameTxtNum]文字数を超えていれば自動で縮める
				Vector3 nameScale = _name.cachedTransform.localScale;
				if( _name.text.Length > _maxNameTxtNum ) {
					// フォントサイズを下げる
					nameScale.x = _defNameFontSize * _maxNameTxtNum / _name.text.Length;
				} else {
					// フォントサイズを上げる
					nameScale.x = _defNameFontSize;
				}
				_name.cachedTransform.localScale = nameScale;

				_partyIdx = -1;

				// Encounter-only characters are dimmed and lose the button colour effect.
				if( CardType.Chara == cardInfo.type
				 && CardFlag.Encount == cardInfo.flag ) {
					_isMeetChara = true;
					_btnColor.enabled = false;
					_spriteCard.color = _colorDisabled;
				}
				else {
					_isMeetChara = false;
					_btnColor.enabled = true;
					_spriteCard.color = Color.white;
				}

				if (cardInfo.IsEventAbility())
				{
				}

				// The texture name is built from the card ID padded to five digits, e.g. ID 42
				// gives the suffix 00042. Without a resource manager, the picture is hidden.
				_texName = string.Format( "cha_2d_tanz_{0:D5}", id );
				if( null != _resourceManager ) {
					SetCardTex( true );
				}
				else {
					SetCardTex( false );
				}
			}
			else {
				// カードなし
				HideItem();
				_costVal = 0;
			}
			_memberData = memberData;
		}
	}
	
	public void SetNewTag(bool set){
	}

	public int GetPartyIdx()
	{
		return _partyIdx;
	}

	public void SetSelectState(CardSelectState.SelectState state)
	{
		SetSelectState(state, string.Empty, false);
	}

	public void SetSelectState(CardSelectState.SelectState state, string msg)
	{
		SetSelectState( state, msg, false );
	}

	/// <summary>
	/// Only the listed states reapply the normal or dimmed look. Any other state leaves the
	/// appearance unchanged.
	/// </summary>
	public void SetSelectState( CardSelectState.SelectState state, string msg, bool setMsgBase )
	{
		if( CardSelectState.SelectState.None == state
		 || CardSelectState.SelectState.InOtherParty == state
		 || CardSelectState.SelectState.InOtherPartySupporter == state
		 || CardSelectState.SelectState.InExpeditionrParty == state
		 || CardSelectState.SelectState.Max == state ) {
			if( _isMeetChara ) {
				_btnColor.enabled = false;
				_spriteCard.color = _colorDisabled;
			}
			else {
				_btnColor.enabled = true;
				_spriteCard.color = Color.white;
			}
		}
	}

	public float GetCurrentPosX()
	{
		return _myTrans.position.x;
	}
	
	public float GetLocalPositionX()
	{
		return _myTrans.localPosition.x;
	}
	
	public void SetLocalPositionX(float posX)
	{
		Vector3 pos = _myTrans.localPosition;
		pos.x = posX;
		_myTrans.localPosition = pos;
	}

	/// <summary>
	/// The sale layout moves the data and item rows to fixed Y values. The card's Y becomes 60 - 81
	/// = -21.
	/// </summary>
	public void SetItemForSale( bool set )
	{
		if( set ) {
			// 変更したときの下の欄の座標 - 売却する時の下の欄の座標
			Vector3 pos = _nullCardData.transform.localPosition;
			pos.y = _sellDataPosY;
			_nullCardData.transform.localPosition = pos;

			pos = _nullCardItem.transform.localPosition;
			pos.y = _sellCardItemPosY;
			_nullCardItem.transform.localPosition = pos;

			// 変更したときのカードの座標 - 売却する時のカードの座標
			pos = _spriteCard.cachedTransform.localPosition;
			pos.y = _normalCardPosY - _sellCardItemPosY;
			_spriteCard.cachedTransform.localPosition = pos;
		}
		else {
			Vector3 pos = _nullCardData.transform.localPosition;
			pos.y = _normalDataPosY;
			_nullCardData.transform.localPosition = pos;

			pos = _nullCardItem.transform.localPosition;
			pos.y = 0.0f;
			_nullCardItem.transform.localPosition = pos;

			pos = _spriteCard.cachedTransform.localPosition;
			pos.y = _normalCardPosY;
			_spriteCard.cachedTransform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Loads only when there is a texture name and the slot root is active. If the current texture
	/// already has that name, it is just re-enabled. Passing false hides the picture but keeps its
	/// texture.
	/// </summary>
	public void SetCardTex(bool show)
	{
		if( show ) {
			if(( _texName.Length > 0 ) && _nullItemRoot.activeSelf) {
				if( _spriteCard.mainTexture != null
				 && _spriteCard.mainTexture.name == _texName ) {
					_spriteCard.enabled = true;
				}
				else {
					_spriteCard.enabled = false;
					// The placeholder is visible while the real texture loads.
					_spriteCard.mainTexture = _resourceManager.GetDummyTanzTex();
					_spriteCard.enabled = true;
					
					if( !_resourceManager.IsExist( _texName ) ) {
						_resourceManager.LoadTanzakuTexture( _texName );
					}
					// Started by name so OnDestroy can stop it by the same name.
					StartCoroutine("SetTexture");
				}
			}
		} else {
			_spriteCard.enabled = false;
		}
	}
	
	public void EnableCollider(bool enable)
	{
		GetComponent<Collider>().enabled=enable;
	}
	
	public void EnableItem()
	{
		if (_nullItemRoot.activeSelf == false)
		{
			_nullItemRoot.SetActive (true);
		}
		GetComponent<Collider>().enabled=true;
		SetCardTex(true);
	}
	
	/// <summary>
	/// Clears the texture, so the next EnableItem goes through SetCardTex and loads it again.
	/// </summary>
	public void DisableItem()
	{
		GetComponent<Collider>().enabled=false;
		SetSelectState(CardSelectState.SelectState.None);

		_spriteCard.enabled = false;
		_spriteCard.mainTexture = null;
	}
	
	public void HideItem()
	{
		if (_nullItemRoot.activeSelf == true)
		{
			_nullItemRoot.SetActive(false);
		}
		DisableItem();
	}
	
	/// <summary>
	/// With the texture name cleared, SetCardTex does nothing until SetCardInfo builds a new name.
	/// </summary>
	public void DeleteResource()
	{	
		_memberData = null;
		_spriteCard.enabled = false;
		_spriteCard.mainTexture = null;
		_texName = string.Empty;
	}
	
	public CardInfo GetCardInfo()
	{
		return _memberData._cardInfo;
	}
		
	/// <summary>
	/// The frame index runs opposite to the rarity index (3 minus it). The star count is clamped to
	/// 1-6, so rarity 9 shows 6 stars, and the clamped value is what GetRarity returns.
	/// </summary>
	void SetRarity( int rarity )
	{
		// カードの上側のフレーム
		int rareIdx = 3 - CardInfo.GetRarityIndex( rarity );
		_cardFrameTop.spriteName = string.Format( "main_gui_CharaPlateU_{0:D2}", rareIdx );
		_cardFrameBtm.spriteName = string.Format( "main_gui_CharaPlateD_{0:D2}", rareIdx );
		
		// レアリティ
		int star = Mathf.Clamp( rarity, 1, 6 );
		_rarity = star;
		_rarityStar.spriteName = "main_gui_star_0" + star;
		_rarityStar.MakePixelPerfect();		
	}

	public int GetRarity()
	{
		return _rarity;
	}

	/// <summary>
	/// Stops the name-started coroutines so none run after this object is gone.
	/// </summary>
	public void OnDestroy()
	{
		StopCoroutine("SetTexture");
		StopCoroutine("SetSupporterTexture");
		_memberData = null;
		_listPanel = null;
		DestroyObject( cachedGameObject );
	}

	void OnCardTap()
	{
		SoundManager.GetSePlayer().PlaySE ("SE_FIX");
		_parent.SendMessage ("BringInCardList");
	}

	void OnButtonSelect()
	{
		SoundManager.GetSePlayer().PlaySE ("SE_TOUCH");
		// The list panel is told about the selection only after the fade transition starts its
		// callback, and this item is passed along.
		SequenceManager.StartTransition (TransitionType.Fade,
		(System.Action) delegate()
		{
				_listPanel.SendMessage("OnButtonSelect", this);
		});
		

	}
	/// <summary>
	/// Polls the manager once per frame until the texture exists. The texture is applied only if
	/// the slot root is still active by then.
	/// </summary>
	private IEnumerator SetTexture()
	{
		Texture2D tex = null;
		while( tex == null ){
			tex = _resourceManager.GetTexture( _texName );
			yield return null;
		}

		// Spriteにセットする
		if (_nullItemRoot.activeSelf == true)
		{
			_spriteCard.enabled = false;
			_spriteCard.mainTexture = tex;
			_spriteCard.enabled = true;
		}
		
		yield return null;
	}

	/// <summary>
	/// Cancels the pending click so a drag over the slot is not treated as a tap.
	/// </summary>
	private void OnDrag()
	{
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
	}

	/// <summary>
	/// The material is removed from the alchemy panel by the card's index.
	/// </summary>
	private void Remove()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		long cardIdx = _memberData._cardInfo.idx;
		_panelAlchemy.RemoveSelectedMaterial( cardIdx );
	}
}
