/*
 * Shows one card strip in a card list or party slot. SetCardInfo fills labels, frames and icons
 * from a member's card and character data. Textures load through the card resource manager,
 * showing a dummy texture until polling coroutines find the real one. Owners call Initialize
 * first, then optional setters for lock, BGM, party tag, selection state, arrow, sell layout and
 * tags. Taps and button presses go to the parent object by SendMessage with this strip as
 * argument, so a parent without a handler raises no error. Update disables input outside the
 * scroll borders and drives the select arrow animation by hand.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// カード一覧・パーティ枠の１枚（短冊）. 押されると親に OnCardTap / OnButtonSelect / OnLockSelect /
/// OnSupporterSelect をこの項目付きで送る.
/// </summary>
public class CardListItem : MonoBehaviour
{
	public GameObject _nullItemRoot;
	public UITexture _spriteCard;
	public UISprite _cardFrameTop;
	public UISprite _cardFrameBtm;
	public UISprite _jobIcon;
	public UISprite _rarityStar;
	public UIFilledSprite _growthGage;
	public UIFilledSprite _growthGageUpdate;
	public UILabel _name;
	public UILabel _cost;
	public UILabel _lv;
	public UILabel _lvShadow;
	public UILabel _hp;
	public UILabel _attack;
	public UILabel _txtPartyTag;
	public UISprite _partyTagBase;
	public UILabel _txtSellPrice;
	public UIButton _lockBtn;
	public UISprite _lockIcon;
	public UIButton _supporterBtn;
	public GameObject _supporterIcon;
	public UITexture _supporterTex;
	public UIButton _btnInfo;
	public UIButton _btnSelect;
	public GameObject _nullCardData;
	public GameObject _nullCardItem;
	public GameObject _nullSelectState;
	public GameObject _nullSelectArrow;
	public GameObject _nullSearchUp;
	public GameObject _nullNewTag;
	public GameObject _nullExpUpTag;
	public GameObject _nullBgmIcon;
	public GameObject _nullEventAbility;
	public Animation _eventAbilityAnimation;

	public enum SwitchArrowType
	{
		None,
		Switch,
		Leader,
		Max
	}

	private GameObject _parent;
	private int _index;
	private Transform _myTrans;
	private GameObject _myGameObject;
	private PartyManager.MemberData _memData;
	private string _texName;
	private string _supTexName;
	private int _partyIdx;
	private int _costVal;
	private int _sellPrice;
	private int _ringEquivalence;
	/// <summary>
	/// Remembered so that SetCardInfo and OnLockButton can redraw the lock button with the same
	/// visibility as before.
	/// </summary>
	private bool _showLock;
	/// <summary>
	/// Remembered so that SetCardInfo can reapply the BGM icon setting for the new card.
	/// </summary>
	private bool _showBgm;
	private GameObject _selectArrow;
	private UISprite _arrowSwitchParty;
	private AnimationClip _arrowAnimClip;
	private CardSelectState _selectState;
	/// <summary>
	/// True for a character card flagged Encount; such a strip stays grayed in every select state.
	/// </summary>
	private bool _isMeetChara;
	private CardResourceManager _resourceManager;
	private UIButtonColor _btnColor;
	/// <summary>
	/// When both borders are 0, Update skips the border check.
	/// </summary>
	private float _scrollBorderLeft;
	private float _scrollBorderRight;
	/// <summary>
	/// Set by SetupSupporterBase. While true, taps on the card are not forwarded to the parent;
	/// Initialize and SetCardInfo clear it.
	/// </summary>
	private bool _isSupBase;

	/// <summary>
	/// Indexed by party slot: 0 to 3 give 1st to 4th, and 4 and 5 both give Sub.
	/// </summary>
	private static readonly string[] _txtTag = new string[] { "1st", "2nd", "3rd", "4th", "Sub", "Sub" };
	private readonly Color _colorParty = new Color(1f, 0.4f, 0.4f, 1f);
	private readonly Color _colorSub = new Color(0.388f, 0.557f, 0.502f, 1f);
	private readonly Color _colorLock = new Color(1f, 0.667f, 0.231f, 1f);
	private readonly Color _colorDisabled = new Color(0.392f, 0.392f, 0.392f, 1f);
	/// <summary>
	/// Vertical layout positions: the normal values are used in the usual list, and the sell values
	/// are used by SetItemForSale.
	/// </summary>
	private readonly float _normalDataPosY = 37f;
	private readonly float _normalCardPosY = 60f;
	private readonly float _sellDataPosY = 130f;
	private readonly float _sellCardItemPosY = 81f;
	/// <summary>
	/// Names longer than 7 characters are squeezed horizontally from the default scale of 30; see
	/// SetCardInfo.
	/// </summary>
	private readonly int _maxNameTxtNum = 7;
	private readonly float _defNameFontSize = 30f;

	public GameObject cachedGameObject {
		get { return _myGameObject; }
	}

	public Transform cachedTransform {
		get { return _myTrans; }
	}

	public void SetIndex(int index)
	{
		_index = index;
	}

	public int GetIndex()
	{
		return _index;
	}

	/// <summary>
	/// Caches the transform, GameObject and button color, and hides every optional tag so a fresh
	/// strip shows none of them.
	/// </summary>
	private void Awake()
	{
		_myTrans = transform;
		_myGameObject = gameObject;
		_btnColor = _myGameObject.GetComponent<UIButtonColor>();
		_resourceManager = null;
		_memData = null;
		_isSupBase = false;
		_growthGageUpdate.fillAmount = 0f;
		_nullEventAbility.SetActive(false);
		_nullSearchUp.SetActive(false);
		_nullNewTag.SetActive(false);
		_nullExpUpTag.SetActive(false);
		_nullBgmIcon.SetActive(false);
	}

	public void Initialize(CardResourceManager manager, GameObject parent, PartyManager.MemberData memberData)
	{
		Initialize(manager, parent, memberData, false);
	}

	/// <summary>
	/// viewParty ならサポーターの分を足した能力値を出す
	/// </summary>
	public void Initialize(CardResourceManager manager, GameObject parent, PartyManager.MemberData memberData, bool viewParty)
	{
		// Awake has not run yet if the strip is set up while its object is inactive; calling it
		// here fills the cached references used below.
		if (_myGameObject == null) {
			Awake();
		}
		_parent = parent;
		_resourceManager = manager;
		// Resets every per-card field so a strip reused for another card keeps nothing from the
		// previous one.
		_memData = null;
		_texName = string.Empty;
		_supTexName = string.Empty;
		_partyIdx = -1;
		_costVal = 0;
		_cost.text = string.Empty;
		_selectState = null;
		_scrollBorderLeft = 0f;
		_scrollBorderRight = 0f;
		_isMeetChara = false;
		_isSupBase = false;
		SetCardInfo(memberData, viewParty);
	}

	public void SetAnimation()
	{
		_eventAbilityAnimation.Play();
	}

	public void SetScrollBorder(float left, float right)
	{
		_scrollBorderLeft = left;
		_scrollBorderRight = right;
	}

	private void Update()
	{
		// 左右の境界の外に出た短冊は押せなくする
		if (Mathf.Abs(_scrollBorderLeft) > 0f && _scrollBorderRight > 0f) {
			// Runs only when the left border is nonzero and the right border is positive. The
			// collider is enabled while the world x lies between them, and it is touched only when
			// that changes.
			float x = _myTrans.position.x;
			bool inside = x >= _scrollBorderLeft && x <= _scrollBorderRight;
			if (GetComponent<Collider>().enabled != inside) {
				EnableCollider(inside);
			}
		}
		if (_selectArrow != null && _selectArrow.activeSelf && _arrowAnimClip != null) {
			// The clip is sampled by real time modulo its length, so the arrow keeps looping even
			// while game time is paused or scaled.
			float time = Time.realtimeSinceStartup % _arrowAnimClip.length;
			_arrowAnimClip.SampleAnimation(_selectArrow, time);
		}
	}

	/// <summary>
	/// サポーター一覧用. ベースと職業・所属が同じならその印を出す
	/// </summary>
	public void SetCardInfo(PartyManager.MemberData memberData, JOB_TYPE baseJobType, int baseHomeId)
	{
		SetCardInfo(memberData, false);
		charaParameter chara = (memberData != null) ? memberData._charaParam : null;
		if (chara != null) {
			// A gray job icon marks a job different from the base card's job; the party color on
			// the name marks the same home.
			_jobIcon.color = (chara.jobtype == baseJobType) ? Color.white : Color.gray;
			_name.color = (chara.home == baseHomeId) ? _colorParty : Color.white;
		}
	}

	public void SetCardInfo(PartyManager.MemberData memberData, bool viewParty)
	{
		_nullEventAbility.SetActive(false);
		_nullSearchUp.SetActive(false);
		_nullExpUpTag.SetActive(false);
		_sellPrice = 0;
		_ringEquivalence = 0;
		_supTexName = string.Empty;
		_supporterIcon.SetActive(false);
		// A missing card or an ID of 0 or less hides the strip. memberData is still stored, so
		// GetMemberData returns it.
		if (memberData == null || memberData._cardInfo == null || memberData._cardInfo.ID <= 0) {
			HideItem();
			_memData = memberData;
			_partyIdx = -1;
			_costVal = 0;
			_isSupBase = false;
			return;
		}
		CardInfo cardInfo = memberData._cardInfo;
		int id = cardInfo.ID;
		_nullItemRoot.SetActive(true);
		if (cardInfo.type == CardType.Chara) {
			charaParameter chara = DataManager.chara.get(id);
			// A Chara card must have character data, because the next lines dereference it.
			DebugUtils.Assert(chara != null, "charaParameter == NULL! id = " + id);
			SetRarity(chara.rarity);
			SetJob(chara.jobtype);
			_costVal = chara.cost;
			int hp = cardInfo.HP;
			int atk = cardInfo.ATK;
			bool boosted = false;
			if (memberData._supporterCharaId > 0) {
				// The texture name is the supporter's character id padded to five digits, e.g. 42
				// gives cha_2d_icon_00042.
				_supTexName = string.Format("cha_2d_icon_{0:D5}", memberData._supporterCharaId);
				_supporterIcon.SetActive(true);
			}
			// パーティ表示ではサポーターのコストと上昇分を足す
			if (viewParty && memberData._supporterCharaId > 0) {
				charaParameter supChara = DataManager.chara.get(memberData._supporterCharaId);
				CardInfo supCard = DataManager.user.player.GetCardInfoByIndex(memberData._supporterCardIdx);
				if (supChara != null && supCard != null) {
					_costVal += supChara.sup_cost;
					float atkUp;
					float hpUp;
					// The rates are percentages and are truncated to whole numbers before use. For
					// example, atk 1000 with atkUp 15.7 uses 15, adding 150 for 1150.
					PartyManager.GetSupParaUpRate(supCard, chara.home == supChara.home, out atkUp, out hpUp);
					atk += (int)((float)atk * (int)atkUp / 100f);
					hp += (int)((float)hp * (int)hpUp / 100f);
					// Boosted values are wrapped in a green color tag, and the closing [-]
					// restores the previous color.
					_cost.text = NGUIFontColorTag.green + _costVal + "[-]";
					_hp.text = NGUIFontColorTag.green + hp + "[-]";
					_attack.text = NGUIFontColorTag.green + atk + "[-]";
					boosted = true;
				}
			}
			// Plain values are shown outside party view, or when supporter character or card data
			// is missing.
			if (!boosted) {
				_cost.text = _costVal.ToString();
				_hp.text = hp.ToString();
				_attack.text = atk.ToString();
			}
			_lv.text = cardInfo.LevelPerMaxText(true);
			_lvShadow.text = cardInfo.LevelPerMaxText(false);
			// The fill is shown experience over next-level experience, e.g. 30 of 120 gives 0.25.
			// A next_exp of 0 gives an empty gauge instead of a division by zero.
			_growthGage.fillAmount = (cardInfo.next_exp != 0) ? (float)cardInfo.disp_exp / cardInfo.next_exp : 0f;
		}
		else {
			int rarity = cardInfo.rarity;
			// Non-character cards fall back to rarity 1 when theirs is 0 or less. Their job icon
			// is hidden unless a reinforce or limit-break entry sets it again below.
			SetRarity((rarity > 0) ? rarity : 1);
			_jobIcon.cachedGameObject.SetActive(false);
			if (cardInfo.type == CardType.CharaReinforce) {
				charaReinParam rein = DataManager.chara.getReinforce(id);
				if (rein != null) { SetJob(rein.jobtype); }
			}
			else if (cardInfo.type == CardType.CharaLimitBreak) {
				charaLimitBreakParam lb = DataManager.chara.getLimitBreak(id);
				if (lb != null) { SetJob(lb.jobtype); }
			}
			_costVal = 0;
			_cost.text = "-";
			_lv.text = "-";
			_lvShadow.text = "-";
			_hp.text = "-";
			_attack.text = "-";
			_growthGage.fillAmount = 0f;
		}
		_name.text = memberData._cardName;
		Vector3 scale = _name.cachedTransform.localScale;
		// Long names keep a fixed total width. For example, 10 characters give a horizontal scale
		// of 30 * 7 / 10 = 21, while 7 or fewer keep 30.
		scale.x = (_name.text.Length > _maxNameTxtNum) ? _defNameFontSize * _maxNameTxtNum / _name.text.Length : _defNameFontSize;
		_name.cachedTransform.localScale = scale;
		_sellPrice = cardInfo.sellPrice;
		_ringEquivalence = cardInfo.GetRingEquvalent();
		_partyIdx = -1;
		// 出会っただけのキャラクターは灰色
		_isMeetChara = cardInfo.type == CardType.Chara && cardInfo.flag == CardFlag.Encount;
		// A disabled button color stops the press tint, so an Encount card shows no press
		// feedback.
		_btnColor.enabled = !_isMeetChara;
		_spriteCard.color = _isMeetChara ? _colorDisabled : Color.white;
		_nullEventAbility.SetActive(cardInfo.IsEventAbility());
		_texName = string.Format("cha_2d_tanz_{0:D5}", id);
		_memData = memberData;
		_isSupBase = false;
		// Reapplies the last lock and BGM visibility to the new card, then starts loading textures
		// only when a resource manager is set.
		SetLockState(_showLock);
		SetBGMState(_showBgm);
		SetCardTex(_resourceManager != null);
	}

	private void SetJob(JOB_TYPE job)
	{
		_jobIcon.cachedGameObject.SetActive(true);
		_jobIcon.spriteName = string.Format("main_gui_icon_type_{0:D2}", (int)job);
		_jobIcon.MakePixelPerfect();
	}

	private void SetRarity(int rarity)
	{
		// The frame sprite number is 3 minus the rarity index, written with two digits.
		int num = 3 - CardInfo.GetRarityIndex(rarity);
		_cardFrameTop.spriteName = string.Format("main_gui_CharaPlateU_{0:D2}", num);
		_cardFrameBtm.spriteName = string.Format("main_gui_CharaPlateD_{0:D2}", num);
		// The star sprite uses the rarity clamped to 1..6, so rarity 8 shows main_gui_star_06.
		_rarityStar.spriteName = "main_gui_star_0" + Mathf.Clamp(rarity, 1, 6);
		_rarityStar.MakePixelPerfect();
	}

	/// <summary>
	/// パーティでの位置の札. idx は主力 0-3、控え 4-5
	/// </summary>
	public void SetPartyTag(PartyManager.CharacterType type, int idx, bool isMainParty)
	{
		_partyIdx = idx;
		// The tag is shown only for Party or Sub types with an index inside the six tags; any
		// other index hides it, but _partyIdx still records it.
		bool show = (type == PartyManager.CharacterType.Party || type == PartyManager.CharacterType.Sub) && idx >= 0 && idx < _txtTag.Length;
		_partyTagBase.cachedGameObject.SetActive(show);
		if (show) {
			// Leader replaces 1st only for slot 0 of the main party.
			_txtPartyTag.text = (type == PartyManager.CharacterType.Party && idx == 0 && isMainParty) ? "Leader" : _txtTag[idx];
			_partyTagBase.color = (type == PartyManager.CharacterType.Party) ? _colorParty : _colorSub;
		}
	}

	public int GetPartyIdx()
	{
		return _partyIdx;
	}

	public void SetNewTag(bool set)
	{
		_nullNewTag.SetActive(set);
	}

	/// <summary>
	/// ロックボタンを出すか. ロック中のカードは色で示す
	/// </summary>
	public void SetLockState(bool show)
	{
		_showLock = show;
		// The lock color follows the card's flag even while the button is hidden.
		bool locked = _memData != null && _memData._cardInfo != null && _memData._cardInfo.locked;
		_lockBtn.cachedGameObject.SetActive(show && _memData != null && _memData._cardInfo != null);
		_lockIcon.color = locked ? _colorLock : Color.white;
	}

	/// <summary>
	/// BGMを持つキャラクターの印を出すか
	/// </summary>
	public void SetBGMState(bool show)
	{
		_showBgm = show;
		charaParameter chara = (_memData != null) ? _memData._charaParam : null;
		_nullBgmIcon.SetActive(show && chara != null && chara.bgm > 0);
	}

	/// <summary>
	/// 経験値アップ期間の対象キャラクターか
	/// </summary>
	public bool IsExpUpChara()
	{
		CharaExpUpInfo info = GetExpUpInfo();
		if (info == null || _memData == null || _memData._cardInfo == null || info.cids == null) {
			return false;
		}
		int now = DataManager.getServerTime();
		// The period is half-open: it runs from start up to but not including end, and the card ID
		// must also appear in cids.
		return info.start <= now && now < info.end && Array.IndexOf(info.cids, _memData._cardInfo.ID) >= 0;
	}

	public CharaExpUpInfo GetExpUpInfo()
	{
		return DataManager.gameinfo.expup;
	}

	public void SetExpUpTag(bool set)
	{
		_nullExpUpTag.SetActive(set && IsExpUpChara());
	}

	public void SetSearchUpUpTag(bool set, int areaId)
	{
		bool active = false;
		if (set && _memData != null && _memData._charaParam != null) {
			PickUpArea pickUp = DataManager.search.getPickUpData(areaId);
			weaponParameter wp = DataManager.weapon.get(_memData._cardInfo.weaponid);
			// A value of -1 in a field means any value. If all three fields are -1 there is no
			// pickup condition and the tag stays off; otherwise each set field must match the
			// home, job and weapon type.
			if (pickUp != null && !(pickUp.home == -1 && pickUp.jobtype == -1 && pickUp.weapontype == -1)) {
				active = (pickUp.home == -1 || _memData._charaParam.home == pickUp.home)
					&& (pickUp.jobtype == -1 || (int)_memData._charaParam.jobtype == pickUp.jobtype)
					&& (pickUp.weapontype == -1 || (wp != null && (int)wp.type == pickUp.weapontype));
			}
		}
		_nullSearchUp.SetActive(active);
	}

	public void SetSupporterBtn(bool show)
	{
		SetSupporterBtn(show, true);
	}

	public void SetSupporterBtn(bool show, bool enable)
	{
		// Only character cards get the supporter button.
		bool active = show && _memData != null && _memData._cardInfo != null && _memData._cardInfo.type == CardType.Chara;
		_supporterBtn.cachedGameObject.SetActive(active);
		if (active) {
			_supporterBtn.isEnabled = enable;
			_supporterTex.color = enable ? Color.white : Color.gray;
		}
	}

	/// <summary>
	/// サポーター選択画面の上に出すベースの短冊にする
	/// </summary>
	public void SetupSupporterBase()
	{
		_isSupBase = true;
		_btnInfo.cachedGameObject.SetActive(false);
		_lockBtn.cachedGameObject.SetActive(false);
		// The supporter button stays only when this card has a supporter icon name.
		_supporterBtn.cachedGameObject.SetActive(_supTexName.Length > 0);
		_partyTagBase.cachedGameObject.SetActive(false);
	}

	public void SetSelectButtonState(bool selecting)
	{
		_btnSelect.cachedGameObject.SetActive(true);
		_btnSelect.isEnabled = !selecting;
	}

	public void SetSelectState(CardSelectState.SelectState state)
	{
		SetSelectState(state, string.Empty);
	}

	public void SetSelectState(CardSelectState.SelectState state, string msg)
	{
		SetSelectState(state, msg, false);
	}

	public void SetSelectState(CardSelectState.SelectState state, string msg, bool setMsgBase)
	{
		// The state prefab is created on the first state other than None and reused after that, so
		// None alone never creates it.
		if (state != CardSelectState.SelectState.None && _selectState == null) {
			GameObject obj = NGUITools.AddChild(_nullSelectState, Resources.Load("2D/Prefab/Party/SelectState") as GameObject);
			obj.name = "SelectState";
			_selectState = obj.GetComponent<CardSelectState>();
		}
		if (_selectState != null) {
			_selectState.SetState(state, msg, setMsgBase);
		}
		// 選べない状態は灰色、選べる状態は出会っただけのキャラクター以外は元の色
		bool selectable = state == CardSelectState.SelectState.None || state == CardSelectState.SelectState.InOtherParty
			|| state == CardSelectState.SelectState.InOtherPartySupporter || state == CardSelectState.SelectState.InExpeditionrParty
			|| state == CardSelectState.SelectState.InSearcher || state == CardSelectState.SelectState.InSearcherSupporter
			|| state == CardSelectState.SelectState.Max;
		// Max also counts as selectable here. An Encount character is grayed even in a selectable
		// state.
		bool gray = !selectable || _isMeetChara;
		_btnColor.enabled = !gray;
		_spriteCard.color = gray ? _colorDisabled : Color.white;
	}

	public CardSelectState.SelectState GetSelectState()
	{
		if (_selectState == null) {
			return CardSelectState.SelectState.None;
		}
		return _selectState.GetSelectState();
	}

	public void SetSelectArrow(bool show, SwitchArrowType type)
	{
		// The arrow prefab is created once. Its sprite is the child named Narabikae when present,
		// otherwise the arrow root's own sprite.
		if (show && _selectArrow == null) {
			_selectArrow = NGUITools.AddChild(_nullSelectArrow, Resources.Load("2D/Prefab/Party/SelectArrow") as GameObject);
			_selectArrow.name = "SelectArrow";
			_arrowAnimClip = _selectArrow.GetComponent<Animation>().clip;
			Transform child = _selectArrow.transform.Find("Narabikae");
			_arrowSwitchParty = (child != null) ? child.gameObject.GetComponent<UISprite>() : _selectArrow.GetComponent<UISprite>();
		}
		if (_selectArrow != null) {
			_selectArrow.SetActive(show);
			bool showSwitch = show && type != SwitchArrowType.None;
			_arrowSwitchParty.cachedGameObject.SetActive(showSwitch);
			if (showSwitch) {
				_arrowSwitchParty.spriteName = (type == SwitchArrowType.Leader) ? "main_gui_narabikae_02" : "main_gui_narabikae_01";
			}
		}
	}

	public void SetItemForPresentBox()
	{
		_btnInfo.cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// 売却一覧の表示にする. canSell なら売却額を出す
	/// </summary>
	public void SetItemForSale(bool set, bool canSell)
	{
		Vector3 pos = _nullCardData.transform.localPosition;
		// The sell layout lifts the data and the item, and moves the card sprite to 60 - 81 = -21
		// instead of 60.
		pos.y = set ? _sellDataPosY : _normalDataPosY;
		_nullCardData.transform.localPosition = pos;
		pos = _nullCardItem.transform.localPosition;
		pos.y = set ? _sellCardItemPosY : 0f;
		_nullCardItem.transform.localPosition = pos;
		pos = _spriteCard.cachedTransform.localPosition;
		pos.y = set ? _normalCardPosY - _sellCardItemPosY : _normalCardPosY;
		_spriteCard.cachedTransform.localPosition = pos;
		_btnInfo.cachedGameObject.SetActive(!set);
		SetSellPrice(set && canSell);
	}

	public void SetSellPrice(bool show)
	{
		_txtSellPrice.cachedGameObject.SetActive(show);
		// The price is grouped by thousands, e.g. 12345 gives 12,345G.
		_txtSellPrice.text = show ? _sellPrice.ToString("#,0") + "G" : string.Empty;
	}

	public int GetSellPrice()
	{
		return _sellPrice;
	}

	public int GetRingEquivarence()
	{
		return _ringEquivalence;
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

	public void SetCardTex()
	{
		SetCardTex(true);
	}

	public void SetCardTex(bool show)
	{
		// Without a resource manager nothing can be loaded, so both textures are hidden.
		if (!show || _resourceManager == null) {
			_spriteCard.enabled = false;
			_supporterTex.enabled = false;
			return;
		}
		if (_texName.Length > 0 && _nullItemRoot.activeSelf) {
			// If the right texture is already shown, it is simply enabled. Otherwise the dummy is
			// shown, a load is requested unless the manager already has the texture, and
			// SetTexture polls for it.
			if (_spriteCard.mainTexture != null && _spriteCard.mainTexture.name == _texName) {
				_spriteCard.enabled = true;
			}
			else {
				_spriteCard.mainTexture = _resourceManager.GetDummyTanzTex();
				_spriteCard.enabled = true;
				if (!_resourceManager.IsExist(_texName)) {
					_resourceManager.LoadTanzakuTexture(_texName);
				}
				// Started by name so that OnDestroy can stop it by name.
				StartCoroutine("SetTexture");
			}
		}
		if (_supTexName.Length > 0 && _nullItemRoot.activeSelf) {
			if (_supporterTex.mainTexture != null && _supporterTex.mainTexture.name == _supTexName) {
				_supporterTex.enabled = true;
			}
			else {
				_supporterTex.mainTexture = _resourceManager.GetDummyIconTex();
				_supporterTex.enabled = true;
				if (!_resourceManager.IsExist(_supTexName)) {
					_resourceManager.LoadIconTexture(_supTexName);
				}
				StartCoroutine("SetSupporterTexture");
			}
		}
	}

	public void EnableCollider(bool enable)
	{
		GetComponent<Collider>().enabled = enable;
		// The info button follows the collider, so both turn off together.
		_btnInfo.isEnabled = enable;
	}

	public void EnableItem()
	{
		if (!_nullItemRoot.activeSelf) {
			_nullItemRoot.SetActive(true);
		}
		EnableCollider(true);
		SetCardTex(true);
	}

	private void HideItem()
	{
		_nullItemRoot.SetActive(false);
		EnableCollider(false);
		// Clears the select state and arrow, and drops both textures so a reused strip cannot show
		// the old card.
		SetSelectState(CardSelectState.SelectState.None);
		SetSelectArrow(false, SwitchArrowType.None);
		_spriteCard.enabled = false;
		_spriteCard.mainTexture = null;
		_supporterTex.enabled = false;
		_supporterTex.mainTexture = null;
	}

	public int GetCharaID()
	{
		if (_memData == null || _memData._cardInfo == null) {
			return -1;
		}
		return _memData._cardInfo.ID;
	}

	public PartyManager.MemberData GetMemberData()
	{
		return _memData;
	}

	public CardInfo GetCardInfo()
	{
		return (_memData != null) ? _memData._cardInfo : null;
	}

	public PartyManager.CharacterType GetCharaType()
	{
		return (_memData != null) ? _memData._type : PartyManager.CharacterType.None;
	}

	public PartyManager.ComposeType GetComposeType()
	{
		return (_memData != null) ? _memData._composeType : PartyManager.ComposeType.None;
	}

	public int GetCost()
	{
		return _costVal;
	}

	public void setGrowthGageUpdate(float rate, int upLvNum, int upLimitBreakNum)
	{
		_growthGageUpdate.fillAmount = rate;
		// The base gauge hides once the preview reaches at least one level.
		_growthGage.cachedGameObject.SetActive(upLvNum <= 0);
		// The level labels show the preview after upLvNum levels and upLimitBreakNum limit breaks.
		_lv.text = _memData._cardInfo.LevelGrowthText(true, upLvNum, upLimitBreakNum);
		_lvShadow.text = _memData._cardInfo.LevelGrowthText(false, upLvNum, upLimitBreakNum);
	}

	public void OnDestroy()
	{
		StopCoroutine("SetTexture");
		StopCoroutine("SetSupporterTexture");
		_memData = null;
	}

	private void OnCardTap()
	{
		// Taps on the supporter base strip are not forwarded.
		if (_parent != null && !_isSupBase) {
			_parent.SendMessage("OnCardTap", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnButtonSelect()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		if (_parent != null) {
			_parent.SendMessage("OnButtonSelect", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// ロックボタン. カードのロックを切り替えて親に知らせる
	/// </summary>
	private void OnLockButton()
	{
		if (_memData == null || _memData._cardInfo == null) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The flag flips on the card data itself, and the parent is told afterwards through
		// OnLockSelect.
		_memData._cardInfo.locked = !_memData._cardInfo.locked;
		SetLockState(_showLock);
		if (_parent != null) {
			_parent.SendMessage("OnLockSelect", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnSupporterButton()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		if (_parent != null) {
			_parent.SendMessage("OnSupporterSelect", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private IEnumerator SetTexture()
	{
		Texture2D tex = null;
		// Polls every frame until the manager returns the texture, and keeps waiting for as long
		// as it is missing.
		while (tex == null) {
			tex = _resourceManager.GetTexture(_texName);
			yield return null;
		}
		// The texture is applied only if the strip is still shown, since HideItem may have run in
		// the meantime.
		if (_nullItemRoot.activeSelf) {
			_spriteCard.mainTexture = tex;
			_spriteCard.enabled = true;
		}
	}

	private IEnumerator SetSupporterTexture()
	{
		Texture2D tex = null;
		while (tex == null) {
			tex = _resourceManager.GetTexture(_supTexName);
			yield return null;
		}
		// The supporter texture also requires the supporter button to be visible.
		if (_nullItemRoot.activeSelf && _supporterBtn.cachedGameObject.activeSelf) {
			_supporterTex.mainTexture = tex;
			_supporterTex.enabled = true;
		}
	}

	private void OnDrag()
	{
		// Cancels the click for the dragged touch, so scrolling the list does not tap the card.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
	}
}
