/*
 * Shows the base card chosen on a compose screen and previews what the selected material will
 * change on it. SetCardInfo builds or reuses one CardListItem child under _nullBaseCard and fills
 * it, while DisableItem hides it and clears _cardInfo. Later calls such as setUpdateExpInfo,
 * SetLimitBreakNotice and SetWeponUpNotice read that stored card and the remaining limit-break
 * count computed when it was set. The two first-time help popups share _showLimitBreakMsg and
 * _showWeaponReinOverMsg, so only one opens at a time and the other opens from the first one's
 * close callback.
 */
using UnityEngine;

using static PartyManager;

public class ComposeBase : MonoBehaviour 
{
	public CardResourceManager 	_texManager;

	public GameObject 			_seqObj;
	
	public GameObject			_nullBaseCard;

	public GameObject			_limitBreakIcon;
	public UILabel 				_limitBreakNum;
	
	public GameObject			_weaponEvoIcon;
	public GameObject			_weaponReinIcon;
	
	public UILabel 				_reinSuccessRateTitle;
	public UILabel 				_reinSuccessRate;
	public UILabel 				_evoName;
	public UILabel 				_evoRank;
	public UILabel 				_evoType;
	
	public UILabel 				_evoNone;
	public UILabel 				_reinNone;

	public UILabel 				_evoLock;
	public GameObject 			_levelMax;			
	
	public GameObject			_arrow01;
	public GameObject			_arrow02;
	
	public UISprite				_evoBox;
	public UISprite				_reinBox;

	public EquipWeaponInfoController _equipWeaponInfoCtr;

	public GameObject			_emptyBaseFrame;			/// カードが未選択時に表示するようのフレーム

	/// <summary>
	/// Created once by CreateBaseItem and reused for later cards; methods that forward to it, such
	/// as IsExpUpChara, need a card with a positive ID to have been set first.
	/// </summary>
	private CardListItem 		_baseItem;
	private CardInfo 			_cardInfo;

	/// <summary>
	/// Limit breaks still available to the current card, shown as the number on the limit-break
	/// icon.
	/// </summary>
	private int					_limitBreakNumLeft = 0;

	/// <summary>
	/// Set when a popup is pending or open and cleared by its close callback; IsShowingFirstDesc
	/// reads it, and so does the other popup to wait its turn.
	/// </summary>
	private bool				_showLimitBreakMsg = false;
	private bool				_showWeaponReinOverMsg = false;

	private readonly float		_maxNameWidth = 240f;

	/// <summary>
	/// Starts with no card and every optional indicator hidden until the setters turn them on.
	/// </summary>
	private void Awake()
	{
		_baseItem = null;
		_cardInfo = null;
		_limitBreakNumLeft = 0;
		_showLimitBreakMsg = false;
		_showWeaponReinOverMsg = false;

		_nullBaseCard.SetActive(false);
		_levelMax.SetActive(false);
		_limitBreakIcon.SetActive(false);
		_weaponEvoIcon.SetActive(false);
		_weaponReinIcon.SetActive(false);
		_equipWeaponInfoCtr.gameObject.SetActive(false);
	}

	/// <summary>
	/// A null card or a zero or negative ID hides the item; posIdx is passed through to the party
	/// tag.
	/// </summary>
	public void SetCardInfo(CardInfo card, CharacterType charaType, int posIdx) {

		if (card == null) {
			DisableItem();
			return;
		}
		
		// 前回と同じカードの場合は何もしない.
		if (_cardInfo != null && card.idx == _cardInfo.idx) {
			return;
		}

		_cardInfo			= card;
		
		int charaId			= card.ID;
		
		// _cardInfo is already stored at this point, so EnableItem below hides the empty frame; a
		// zero or negative ID is cleared again by DisableItem.
		if (0 < charaId) {
			// キャラID > 0
			EnableItem();

			CreateBaseItem();
			MemberData memData	= new MemberData(card, charaType, -1L);
			// カードをセット
			_baseItem.Initialize(_texManager, _seqObj, memData);

			charaParameter chara 	= DataManager.chara.get(charaId);
			// Example: character data allowing 4 limit breaks and a card already at 1 leave 3.
			_limitBreakNumLeft		= chara.limit_break - card.limit_break;
			_baseItem.SetPartyTag(CharacterType.None, posIdx, true);
			_baseItem.SetSupporterBtn(false);
			_baseItem.SetExpUpTag(true);
		}
		else {
			DisableItem();
		}
	}
	
	public void SetCardTex() {	
		if(_baseItem != null && _cardInfo != null)
		{
			_baseItem.SetCardTex(true);
		}
	}
	
	public void EnableItem() 
	{
		_nullBaseCard.SetActive(true);

		if(_cardInfo != null)
		{
			_emptyBaseFrame.SetActive(false);
		}
		else
		{
			_emptyBaseFrame.SetActive(true);
		}
	}

	public void DisableItem() {
		_nullBaseCard.SetActive(false);
		_cardInfo = null;
		_levelMax.SetActive(false);

		_emptyBaseFrame.SetActive(true);
	}
	
	/// <summary>
	/// Does nothing without a card; rate, upLvNum and limitBreakNum are the preview values handed
	/// to the growth gauge.
	/// </summary>
	public void setUpdateExpInfo(float rate, int upLvNum, int limitBreakNum, int addEXP) {
		if (_cardInfo == null) {
			return;
		}
		// MaxLvになっている場合は、EXP情報を変えない.
		if (limitBreakNum == 0 && _cardInfo.maxlv_now <= _cardInfo.lv){
			if(addEXP > 0)
			{
				_levelMax.SetActive(true);
				_baseItem.SetExpUpTag(false);
			}
			else
			{
				// ロストしたので、ＭａｘＬｖＵＰアイコンを非表示
				_levelMax.SetActive(false);
				_baseItem.SetExpUpTag(true);
			}

			// LimitBreakも伸びないので、
			_baseItem.setGrowthGageUpdate(0f, 0, 0);
		}
		else {
			_baseItem.setGrowthGageUpdate(rate, upLvNum, limitBreakNum);
			
			// レベルアップ時に最大になった場合は、MaxLvアイコンを追加.
			int addLv = _cardInfo.lv + upLvNum;
			int maxLv = _cardInfo.maxlv_now + (limitBreakNum * 5);
			if (addLv >= maxLv) {
				_levelMax.SetActive(true);
				_baseItem.SetExpUpTag(false);
			}
			else {
				_levelMax.SetActive(false);
				_baseItem.SetExpUpTag(true);
			}
		}
	}
	
	/// <summary>
	/// Either flag shows the icon with the remaining count. Only chara can open the first-time
	/// limit-break popup, and only while the user's READ_LIMIT_BREAK flag is unset.
	/// </summary>
	public void SetLimitBreakNotice(bool chara, bool alcana) {
		bool active = chara || alcana;
		
		_limitBreakIcon.SetActive(active);
		
		if(active)
		{
			_limitBreakNum.text = _limitBreakNumLeft.ToString();
		}
		
		if(chara)
		{
			if(!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_LIMIT_BREAK))
			{
				_showLimitBreakMsg = true;

				// If the weapon popup is already pending, this popup opens from that popup's close
				// callback instead.
				if(!_showWeaponReinOverMsg)
				{
					SetFirstLimitBreakInfo();
				}
			}
		}

		// The two arrows alternate: the first shows while a limit-break notice is active, the
		// second otherwise.
		_arrow01.SetActive(active);
		_arrow02.SetActive(!active);
	}
	
	/// <summary>
	/// evoParameter is non-null when an evolution material is chosen, and rein is true when a
	/// reinforcement is chosen. If either holds, a card must already be set, because _cardInfo is
	/// read.
	/// </summary>
	public void SetWeponUpNotice(weaponParameter evoParameter, bool rein, float successRate) {

		bool evoMatKind = (evoParameter != null);

		//褒美獲得武器強化(rein)していない場合にも基礎カードの剣アイコンを表示
		_weaponEvoIcon.SetActive(true);
		_weaponReinIcon.SetActive(true);

		if (evoMatKind || rein) {
			_equipWeaponInfoCtr.gameObject.SetActive(true);
			int weaponId = _cardInfo.weaponid;
			// Shift binds tighter than &, so this tests the bit for the current weapon slot in
			// lockedWeapon; slot 2 checks mask 4.
			if ((_cardInfo.lockedWeapon & 1 << _cardInfo.currentWeapon) != 0) {
				_equipWeaponInfoCtr.InitEquipWeaponInfo(weaponId, _cardInfo.currentWeapon, EquipWeaponInfoController.LockedIcon.Locked);
			}
			else {
				_equipWeaponInfoCtr.InitEquipWeaponInfo(weaponId, _cardInfo.currentWeapon, EquipWeaponInfoController.LockedIcon.UnLocked);
			}
		}
		else {
			_equipWeaponInfoCtr.gameObject.SetActive(false);
		}

		if(rein)
		{
			// Floors the rate times 100: 1.256 gives 125, shown as "125%".
			int percentage = Mathf.FloorToInt(successRate * 100f);

			_reinSuccessRate.text = percentage.ToString() + "%";

			Vector3 scale = _reinSuccessRate.cachedTransform.localScale;

			// Values above 999 have four digits, so the label is narrowed horizontally to fit.
			if(percentage > 999)
			{
				scale.x = 28f;
			}
			else
			{
				scale.x = 32f;
			}
			_reinSuccessRate.cachedTransform.localScale = scale;

			// Opens at most once per user. It needs the READ_WEAPON_REIN_OVER_100 flag unset and a
			// rate above 100 percent, and it waits while the limit-break popup is pending.
			if(!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_WEAPON_REIN_OVER_100))
			{
				if(percentage > 100)
				{
					_showWeaponReinOverMsg = true;

					if(!_showLimitBreakMsg)
					{
						SetFirstWeaponReinOver();
					}
				}
			}

			_reinSuccessRateTitle.cachedGameObject.SetActive(true);
			_reinSuccessRate.cachedGameObject.SetActive(true);
			_reinNone.cachedGameObject.SetActive(false);
			_reinNone.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
			_reinBox.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			_reinSuccessRateTitle.cachedGameObject.SetActive(false);
			_reinSuccessRate.cachedGameObject.SetActive(false);
			_reinNone.cachedGameObject.SetActive(true);
			_reinNone.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
			_reinBox.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}

		if(evoMatKind)
		{
			bool _isLocked = false;
			if ((_cardInfo.lockedWeapon & 1 << _cardInfo.currentWeapon) != 0) {
				_isLocked = true;
			}

			// A locked current weapon shows only the lock label in the evolution box.
			if(_isLocked)
			{
				_evoLock.cachedGameObject.SetActive(true);
				_evoName.cachedGameObject.SetActive(false);
				_evoRank.cachedGameObject.SetActive(false);
				_evoType.cachedGameObject.SetActive(false);
				_evoNone.cachedGameObject.SetActive(false);
			}
			else
			{ // アンロック中
				_evoName.cachedGameObject.SetActive(true);
				_evoName.text = evoParameter.name;

				// 最大が決まってるので、
				{
					// 長さ調整
					Vector3 scale = _evoName.cachedTransform.localScale;
					Vector2 size = _evoName.font.CalculatePrintedSize(_evoName.text, true, UIFont.SymbolStyle.None);

					// Keeps the name within 240 units by squeezing only x. Example: scale.y 20 and
					// printed width 15 give 300, so scale.x becomes 20 × 240 / 300 = 16; a shorter
					// name gets x equal to y.
					float oldNameWidth = scale.y * size.x;
					if(oldNameWidth > _maxNameWidth)
					{
						scale.x = scale.y * (_maxNameWidth / oldNameWidth);
					}
					else
					{
						scale.x = scale.y;
					}
					_evoName.cachedTransform.localScale = scale;
					_evoName.cachedTransform.localScale = scale;
				}

				_evoRank.cachedGameObject.SetActive(true);
				// rank and type index the CharaInfo tables directly, and the trailing [-] ends the
				// NGUI color tag opened by _rankColor.
				_evoRank.text = "Rank " + CharaInfo._rankColor[evoParameter.rank]  + CharaInfo._weaponRankName[evoParameter.rank] + "[-]";
				_evoType.cachedGameObject.SetActive(true);
				_evoType.text = "Type " + CharaInfo._weaponTypeName[(int)evoParameter.type];
				_evoNone.cachedGameObject.SetActive(false);
				_evoNone.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
				_evoBox.color = new Color(1f, 1f, 1f, 1f);
				_evoLock.cachedGameObject.SetActive(false);
			}
		}
		else
		{
			_evoName.cachedGameObject.SetActive(false);
			_evoRank.cachedGameObject.SetActive(false);
			_evoType.cachedGameObject.SetActive(false);
			_evoLock.cachedGameObject.SetActive(false);
			_evoNone.cachedGameObject.SetActive(true);
			_evoNone.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
			_evoBox.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}
	}

	/// <summary>
	/// Changes only the placeholder text shown when no evolution is possible; true means several
	/// evolution materials were picked.
	/// </summary>
	public void SetMultiEvoError(bool error) {
		if(error)
		{
			_evoNone.text = "武器進化アルカナは\n複数選択できません";
			_evoNone.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
			_evoBox.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}
		else
		{
			_evoNone.text = "武器進化アルカナが\n選択されていません";
			_evoNone.color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
			_evoBox.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}
	}

	/// <summary>
	/// Returns -1 when no card is set.
	/// </summary>
	public int GetCharaID() {
		if (_cardInfo == null) {
			return -1;
		}
		return _cardInfo.ID;
	}

	public CardInfo GetCardInfo() {
		return _cardInfo;
	}

	public bool IsExpUpChara() { return _baseItem.IsExpUpChara(); }
	public CharaExpUpInfo GetExpUpInfo() { return _baseItem.GetExpUpInfo(); }	

	public void SetExpUpIcon(bool set) {
		_baseItem.SetExpUpTag(set);
	}

	/// <summary>
	/// True while either first-time popup is waiting or open.
	/// </summary>
	public bool IsShowingFirstDesc() { return (_showLimitBreakMsg || _showWeaponReinOverMsg); }
	
	/// <summary>
	/// Loads the CardListItem prefab from Resources and parents it under _nullBaseCard only the
	/// first time.
	/// </summary>
	private void CreateBaseItem() {
		if (_baseItem == null)
		{
			GameObject cardObj 	= NGUITools.AddChild(_nullBaseCard, Resources.Load("2D/Prefab/Party/CardListItem") as GameObject);
			cardObj.name		= "CompBaseItem";
			_baseItem 			= cardObj.GetComponent<CardListItem>();
		}
	}

	private void Update() 
	{
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
		_cardInfo = null;
	}
	
	private void SetFirstLimitBreakInfo() 
	{
		// On close, clears its own flag and opens the weapon popup if that one is pending, so both
		// popups show one after the other.
		FirstDesc.ShowFirstDesc(
		() => {
			_showLimitBreakMsg = false;
			if(_showWeaponReinOverMsg)
			{
				SetFirstWeaponReinOver();
			}
		}
		, eFirstDescID.LIMIT_BREAK, _limitBreakIcon.transform.parent.gameObject, true);	// 背景Rectがあるのでparentをわたす
	}
	
	private void SetFirstWeaponReinOver()
	{
		// Mirrors SetFirstLimitBreakInfo with the roles swapped; both popups anchor to the
		// limit-break icon's parent.
		FirstDesc.ShowFirstDesc(
		() => {
			_showWeaponReinOverMsg = false;
			if(_showLimitBreakMsg)
			{
				SetFirstLimitBreakInfo();
			}
		}
		, eFirstDescID.WEAPON_REIN_OVER_100, _limitBreakIcon.transform.parent.gameObject, true);	// 背景Rectがあるのでparentをわたす
	}
	
}
