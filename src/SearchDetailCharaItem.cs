/*
 * Drives one card slot in a scrolling list of characters and materials. Initialize resets the
 * slot's state and passes the member data to SetCardInfo, which fills in the rarity frames, job
 * icon, name, cost, HP, attack and level, or hides the slot when there is no card. Card and
 * supporter textures come from the shared CardResourceManager: SetCardTex shows a dummy texture at
 * once, asks the manager to load the real one, and a coroutine polls until it can swap it in.
 * Update turns the collider off while the slot lies outside the scroll borders and loops the
 * selection arrow animation by hand. The select-state and arrow prefabs are created on first use
 * and destroyed in DeleteResource.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The slot's GameObject must also carry a Collider and a UIButtonColor, because Awake and the
/// collider methods fetch both with GetComponent.
/// </summary>
public class SearchDetailCharaItem : MonoBehaviour
{
	/// <summary>
	/// Root of the visible card contents; while it is inactive, SetCardTex and both texture
	/// coroutines leave the textures untouched.
	/// </summary>
	public GameObject _nullItemRoot;

	public UITexture _spriteCard;

	public UISprite _cardFrameTop;

	public UISprite _cardFrameBtm;

	public UISprite _jobIcon;

	public UISprite _rarityStar;

	public UIFilledSprite _growthGage;

	/// <summary>
	/// Projected growth fill set by setGrowthGageUpdate; Awake zeroes it so a new slot shows no
	/// projection.
	/// </summary>
	public UIFilledSprite _growthGageUpdate;

	public UILabel _name;

	public UILabel _cost;

	public UILabel _lv;

	public UILabel _lvShadow;

	public UILabel _hp;

	public UILabel _attack;

	public UIButton _supporterBtn;

	public Transform _spBtnBase;

	public GameObject _supporterIcon;

	public UITexture _supporterTex;

	public UIButton _btnInfo;

	public GameObject _nullCardData;

	public GameObject _nullCardItem;

	public GameObject _nullSelectState;

	public GameObject _nullSelectArrow;

	public GameObject _nullSearchUp;

	public GameObject _nullEventAbility;

	public Animation _eventAbilityAnimation;

	/// <summary>
	/// Receives the BringInCardList message when the card is tapped.
	/// </summary>
	private GameObject _parent;

	private int _index;

	private Transform _myTrans;

	private GameObject _myGameObject;

	private PartyManager.MemberData _memData;

	/// <summary>
	/// Card texture name built from the card ID in SetCardInfo; while it is empty SetCardTex
	/// requests no card texture.
	/// </summary>
	private string _texName;

	/// <summary>
	/// Supporter icon texture name; while it is empty no icon is loaded, and SetSupporterBtn shows
	/// the button only if the icon object is already active.
	/// </summary>
	private string _supTexName;

	/// <summary>
	/// -1 means no party position; Initialize and SetCardInfo both reset it to -1.
	/// </summary>
	private int _partyIdx;

	/// <summary>
	/// Value returned by GetCost. It includes the supporter's cost when supporter stats were added,
	/// and it is 0 for material cards and empty slots.
	/// </summary>
	private int _costVal;

	/// <summary>
	/// Created by SetSelectArrow the first time an arrow is shown, and destroyed by DeleteResource.
	/// </summary>
	private GameObject _selectArrow;

	private UISprite _arrowSwitchParty;

	private AnimationClip _arrowAnimClip;

	/// <summary>
	/// Created by SetSelectState the first time a state other than None is set.
	/// </summary>
	private CardSelectState _selectState;

	/// <summary>
	/// True for a character card flagged Encount. Such a card stays greyed out even after
	/// SetSelectState returns to a neutral state.
	/// </summary>
	private bool _isMeetChara;

	/// <summary>
	/// Receives OnButtonSelect, together with this slot, after the fade transition.
	/// </summary>
	private GameObject _listPanel;

	private CardResourceManager _resourceManager;

	/// <summary>
	/// When set, its pickup flag alone decides the search-up marker, and the home, job and weapon
	/// matching is skipped.
	/// </summary>
	private SearchMaterialList _searchListData;

	private UIButtonColor _btnColor;

	private static readonly string[] _txtTag = new string[] { "1st", "2nd", "3rd", "4th" };

	private readonly Color _colorParty = new Color(1f, 0.4f, 0.4f, 1f);

	private readonly Color _colorSub = new Color(0.388f, 0.557f, 0.502f, 1f);

	private readonly Color _colorNew = new Color(1f, 0f, 0.314f, 1f);

	private readonly Color _colorLock = new Color(1f, 0.667f, 0.231f, 1f);

	/// <summary>
	/// Tint given to the card texture when the card cannot be chosen; white restores it.
	/// </summary>
	private readonly Color _colorDisabled = new Color(0.392f, 0.392f, 0.392f, 1f);

	/// <summary>
	/// Heights used by SetItemForSale: the normal layout puts the data block at 37 and the card at
	/// 60, and the sale layout moves the data to 130 and the card item to 81.
	/// </summary>
	private readonly float _normalDataPosY = 37f;

	private readonly float _normalCardPosY = 60f;

	private readonly float _sellDataPosY = 130f;

	private readonly float _sellCardItemPosY = 81f;

	/// <summary>
	/// A name longer than 7 characters has its x scale reduced from 30 so the label stays about 7
	/// characters wide; a 10-character name gets 30 * 7 / 10 = 21.
	/// </summary>
	private readonly int _maxNameTxtNum = 7;

	private readonly float _defNameFontSize = 30f;

	private readonly float _maxRingTxtWidth = 55f;

	private UITexture _dummyIconTex;

	/// <summary>
	/// Scroll borders in world x. The check in Update runs only when left is non-zero and right is
	/// positive, so leaving both at 0 turns it off.
	/// </summary>
	private float _scrollBorderLeft;

	private float _scrollBorderRight;

	private bool _isSupBase;

	public void SetIndex(int index)
	{
		_index = index;
	}

	public int GetIndex()
	{
		return _index;
	}

	public GameObject cachedGameObject => _myGameObject;

	public Transform cachedTransform => _myTrans;

	/// <summary>
	/// Caches the transform and GameObject, and hides the event-ability and search-up markers
	/// before any data arrives.
	/// </summary>
	private void Awake()
	{
		_myTrans = base.transform;
		_myGameObject = base.gameObject;
		_btnColor = cachedGameObject.GetComponent<UIButtonColor>();
		_resourceManager = null;
		_memData = null;
		_isSupBase = false;
		_growthGageUpdate.fillAmount = 0f;
		_nullEventAbility.SetActive(value: false);
		_nullSearchUp.SetActive(value: false);
	}

	public void Initialize(GameObject parent, CardResourceManager manager, GameObject owner, PartyManager.MemberData memberData, SearchMaterialList listData)
	{
		Initialize(parent, manager, owner, memberData, addSupPara: false, listData);
	}

	/// <summary>
	/// Clears every per-slot field before SetCardInfo runs, so a reused slot keeps nothing from its
	/// previous card. The manager may be null, in which case SetCardInfo hides the textures instead
	/// of loading them.
	/// </summary>
	public void Initialize(GameObject parent, CardResourceManager manager, GameObject owner, PartyManager.MemberData memberData, bool addSupPara, SearchMaterialList listData)
	{
		_parent = parent;
		_resourceManager = manager;
		_listPanel = owner;
		_searchListData = listData;
		_memData = null;
		_texName = string.Empty;
		_supTexName = string.Empty;
		_partyIdx = -1;
		_costVal = 0;
		_cost.text = string.Empty;
		_selectArrow = null;
		_arrowSwitchParty = null;
		_selectState = null;
		_scrollBorderLeft = 0f;
		_scrollBorderRight = 0f;
		_arrowAnimClip = null;
		_isMeetChara = false;
		_isSupBase = false;
		SetCardInfo(memberData, addSupPara);
	}

	public void SetAnimation()
	{
		// Rewinds the clip so each call plays it from the start; a clip with this name must exist
		// on the Animation component.
		_eventAbilityAnimation.GetComponent<Animation>()["EventAbilityEff_Party"].time = 0f;
		_eventAbilityAnimation.Play();
	}

	public void SetScrollBorder(float left, float right)
	{
		_scrollBorderLeft = left;
		_scrollBorderRight = right;
	}

	/// <summary>
	/// Runs every frame. It switches the collider as the slot crosses the scroll borders, then
	/// advances the arrow animation.
	/// </summary>
	private void Update()
	{
		if (Mathf.Abs(_scrollBorderLeft) > 0f && _scrollBorderRight > 0f)
		{
			float x = _myTrans.position.x;
			// The collider is switched only when its state has to change, so EnableCollider runs
			// once per border crossing. With borders -300 and 300, a slot moving from x 290 to 310
			// loses its collider at 310.
			if (base.GetComponent<Collider>().enabled)
			{
				if (x < _scrollBorderLeft || x > _scrollBorderRight)
				{
					EnableCollider(enable: false);
				}
			}
			else if (!base.GetComponent<Collider>().enabled && x >= _scrollBorderLeft && x <= _scrollBorderRight)
			{
				EnableCollider(enable: true);
			}
		}
		if (_selectArrow != null && _selectArrow.activeSelf)
		{
			// Taking real time modulo the clip length loops the arrow animation, and it keeps
			// moving even when the time scale is 0.
			float time = Time.realtimeSinceStartup % _arrowAnimClip.length;
			_arrowAnimClip.SampleAnimation(_selectArrow, time);
		}
	}

	public void SetCardInfo(PartyManager.MemberData memberData)
	{
		SetCardInfo(memberData, addSupPara: false);
	}

	/// <summary>
	/// Clears both markers first so they never carry over. A null member or a null card hides the
	/// slot but still stores the member, so GetMemberData returns it.
	/// </summary>
	public void SetCardInfo(PartyManager.MemberData memberData, bool addSupPara)
	{
		_nullEventAbility.SetActive(value: false);
		_nullSearchUp.SetActive(value: false);
		if (memberData == null || memberData._cardInfo == null)
		{
			HideItem();
			_memData = memberData;
			_partyIdx = -1;
			_costVal = 0;
			_isSupBase = false;
			return;
		}
		CardInfo cardInfo = memberData._cardInfo;
		int iD = cardInfo.ID;
		// An ID of 0 or below counts as no card and takes the hide branch at the end.
		if (iD > 0)
		{
			_nullItemRoot.SetActive(value: true);
			if (cardInfo.type == CardType.Chara)
			{
				charaParameter chara = DataManager.chara.get(iD);
				DebugUtils.Assert(chara != null, "charaParameter == NULL! id = " + iD);
				SetRarity(chara.rarity);
				_jobIcon.cachedGameObject.SetActive(value: true);
				// The job type is formatted as two digits, so job 3 selects main_gui_icon_type_03.
				_jobIcon.spriteName = $"main_gui_icon_type_{(int)chara.jobtype:D2}";
				_costVal = chara.cost;
				int hp = cardInfo.HP;
				int atk = cardInfo.ATK;
				bool supAdded = false;
				// Supporter stats are added only when asked for and a supporter character is set;
				// if either lookup fails, the plain values are shown.
				if (addSupPara && memberData._supporterCharaId > 0)
				{
					charaParameter supChara = DataManager.chara.get(memberData._supporterCharaId);
					CardInfo supCard = DataManager.user.player.GetCardInfoByIndex(memberData._supporterCardIdx);
					if (supChara != null && supCard != null)
					{
						_costVal += supChara.sup_cost;
						float atkUp = 0f;
						float hpUp = 0f;
						// Whether the base and supporter characters share a home is one input to
						// the rate lookup.
						bool isEqualHome = chara.home == supChara.home;
						PartyManager.GetSupParaUpRate(supCard, isEqualHome, out atkUp, out hpUp);
						int atkPercent = (int)atkUp;
						int hpPercent = (int)hpUp;
						// The supporter's ATK rate scales the attack value and its HP rate the hit
						// points. Rates are cut to whole percents first: with ATK 1000 and an ATK
						// rate of 12.7, attack gains 1000 * 12 / 100 = 120.
						atkUp = (float)atk * atkPercent / 100f;
						hpUp = (float)hp * hpPercent / 100f;
						atk += (int)atkUp;
						hp += (int)hpUp;
						// Boosted values are wrapped in the green colour tag and closed with [-],
						// so only these numbers are tinted.
						_cost.text = NGUIFontColorTag.green + _costVal + "[-]";
						_hp.text = NGUIFontColorTag.green + hp + "[-]";
						_attack.text = NGUIFontColorTag.green + atk + "[-]";
						supAdded = true;
					}
				}
				if (!supAdded)
				{
					_cost.text = _costVal.ToString();
					_hp.text = hp.ToString();
					_attack.text = atk.ToString();
				}
				_name.text = memberData._cardName;
				_lv.text = cardInfo.LevelPerMaxText(isColored: true);
				_lvShadow.text = cardInfo.LevelPerMaxText(isColored: false);
				// The experience values are divided as floats. If next_exp is 0, the division
				// yields infinity or NaN instead of throwing.
				_growthGage.fillAmount = (float)cardInfo.disp_exp / cardInfo.next_exp;
			}
			else
			{
				// Material cards show a rarity and a name, and character materials also show a job
				// icon. A failed lookup falls back to one star and an empty name.
				if (cardInfo.type == CardType.CharaReinforce)
				{
					charaReinParam reinforce = DataManager.chara.getReinforce(iD);
					if (reinforce == null)
					{
						SetRarity(1);
						_jobIcon.cachedGameObject.SetActive(value: false);
						_name.text = string.Empty;
					}
					else
					{
						SetRarity(reinforce.rarity);
						_jobIcon.cachedGameObject.SetActive(value: true);
						_jobIcon.spriteName = $"main_gui_icon_type_{(int)reinforce.jobtype:D2}";
						_name.text = memberData._cardName;
					}
				}
				else if (cardInfo.type == CardType.WeaponEvolve)
				{
					weaponEvolve evolve = DataManager.weapon.getEvolve(iD);
					if (evolve == null)
					{
						SetRarity(1);
						_name.text = string.Empty;
					}
					else
					{
						SetRarity(evolve.rarity);
						_name.text = memberData._cardName;
					}
					_jobIcon.cachedGameObject.SetActive(value: false);
				}
				else if (cardInfo.type == CardType.WeaponReinforce)
				{
					weaponReinforce weaponReinforce = DataManager.weapon.getReinforce(iD);
					if (weaponReinforce == null)
					{
						SetRarity(1);
						_name.text = string.Empty;
					}
					else
					{
						SetRarity(weaponReinforce.rarity);
						_name.text = memberData._cardName;
					}
					_jobIcon.cachedGameObject.SetActive(value: false);
				}
				else if (cardInfo.type == CardType.CharaLimitBreak)
				{
					charaLimitBreakParam limitBreak = DataManager.chara.getLimitBreak(iD);
					if (limitBreak == null)
					{
						SetRarity(1);
						_jobIcon.cachedGameObject.SetActive(value: false);
						_name.text = string.Empty;
					}
					else
					{
						SetRarity(limitBreak.rarity);
						_jobIcon.cachedGameObject.SetActive(value: true);
						_jobIcon.spriteName = $"main_gui_icon_type_{(int)limitBreak.jobtype:D2}";
						_name.text = memberData._cardName;
					}
				}
				// Every non-character card, including types not listed above, shows dashes and an
				// empty gauge and counts as cost 0.
				_costVal = 0;
				_cost.text = "-";
				_lv.text = "-";
				_lvShadow.text = "-";
				_hp.text = "-";
				_attack.text = "-";
				_growthGage.fillAmount = 0f;
			}
			if (_jobIcon.cachedGameObject.activeSelf)
			{
				_jobIcon.MakePixelPerfect();
			}
			// Only the x scale changes, so a long name is squeezed sideways while its height stays
			// the same.
			Vector3 localScale = _name.cachedTransform.localScale;
			if (_name.text.Length > _maxNameTxtNum)
			{
				localScale.x = _defNameFontSize * _maxNameTxtNum / _name.text.Length;
			}
			else
			{
				localScale.x = _defNameFontSize;
			}
			_name.cachedTransform.localScale = localScale;
			_partyIdx = -1;
			// Encount characters are greyed out and lose button colouring; SetSelectState later
			// respects this flag.
			if (cardInfo.type == CardType.Chara && cardInfo.flag == CardFlag.Encount)
			{
				_isMeetChara = true;
				_btnColor.enabled = false;
				_spriteCard.color = _colorDisabled;
			}
			else
			{
				_isMeetChara = false;
				_btnColor.enabled = true;
				_spriteCard.color = Color.white;
			}
			if (cardInfo.IsEventAbility())
			{
				_nullEventAbility.SetActive(value: true);
			}
			// The texture name pads the ID to five digits, so ID 123 gives cha_2d_tanz_00123.
			_texName = $"cha_2d_tanz_{iD:D5}";
			// Without a resource manager the textures are hidden, because the loading path in
			// SetCardTex calls the manager.
			if (_resourceManager != null)
			{
				SetCardTex(show: true);
			}
			else
			{
				SetCardTex(show: false);
			}
		}
		else
		{
			HideItem();
			_costVal = 0;
		}
		_memData = memberData;
		_isSupBase = false;
	}

	public void SetNewTag(bool set)
	{
	}

	/// <summary>
	/// Shows the search-up marker only when set is true and the area has pick-up data. Without list
	/// data, the card must pass every filter among home, job type and weapon type, where -1 means
	/// any, and a pick-up with all three at -1 marks nothing.
	/// </summary>
	public void SetSearchUpUpTag(bool set, int areaId)
	{
		bool active = false;
		if (set)
		{
			CardInfo cardInfo = null;
			if (_memData != null)
			{
				cardInfo = _memData._cardInfo;
			}
			PickUpArea pickUpData = DataManager.search.getPickUpData(areaId);
			if (pickUpData != null)
			{
				if (_searchListData != null)
				{
					active = _searchListData.pickup;
				}
				else
				{
					charaParameter cp = DataManager.chara.get(cardInfo.ID);
					weaponParameter wp = DataManager.weapon.get(cardInfo.weaponid);
					// For example, a pick-up with home 2, job type -1 and weapon type 5 marks a
					// card from home 2 whose weapon type is 5, whatever its job.
					if (pickUpData.home == -1 && pickUpData.jobtype == -1 && pickUpData.weapontype == -1)
					{
						active = false;
					}
					else if (cp.home == pickUpData.home || pickUpData.home == -1)
					{
						if ((int)cp.jobtype == pickUpData.jobtype || pickUpData.jobtype == -1)
						{
							if ((int)wp.type == pickUpData.weapontype || pickUpData.weapontype == -1)
							{
								active = true;
							}
						}
					}
				}
			}
		}
		_nullSearchUp.SetActive(active);
	}

	public int GetPartyIdx()
	{
		return _partyIdx;
	}

	public bool IsPickUp()
	{
		return _nullSearchUp.activeSelf;
	}

	public void SetSupporterBtn(bool show)
	{
		SetSupporterBtn(show, enable: true);
	}

	/// <summary>
	/// The button appears only when requested and a supporter icon exists, either as a texture name
	/// or as an already active icon object; a disabled request with no texture name is hidden as
	/// well. When the button is shown but disabled, the icon is tinted grey.
	/// </summary>
	public void SetSupporterBtn(bool show, bool enable)
	{
		bool flag = show;
		if (show)
		{
			if (!enable && _supTexName.Length == 0)
			{
				flag = false;
			}
			if (_supTexName.Length == 0 && !_supporterIcon.activeSelf)
			{
				flag = false;
			}
			_supporterBtn.cachedGameObject.SetActive(flag);
			if (flag)
			{
				_supporterBtn.isEnabled = enable;
				_supporterBtn.UpdateColor(enable, immediate: true);
				if (enable)
				{
					_supporterTex.color = Color.white;
				}
				else
				{
					_supporterTex.color = Color.gray;
				}
			}
		}
		else
		{
			_supporterBtn.cachedGameObject.SetActive(value: false);
		}
	}

	public void SetSelectState(CardSelectState.SelectState state)
	{
		SetSelectState(state, string.Empty);
	}

	public void SetSelectState(CardSelectState.SelectState state, string msg)
	{
		SetSelectState(state, msg, setMsgBase: false);
	}

	/// <summary>
	/// The neutral states (None, the other-party and searcher states with their supporter forms,
	/// the expedition state and Max) leave the card selectable unless it is an Encount character.
	/// Any other state greys the card and turns off button colouring.
	/// </summary>
	public void SetSelectState(CardSelectState.SelectState state, string msg, bool setMsgBase)
	{
		// The state prefab is loaded from Resources and placed under _nullSelectState only on the
		// first request for a state other than None, so None never creates it.
		if (state != CardSelectState.SelectState.None && _selectState == null)
		{
			GameObject gameObject = NGUITools.AddChild(_nullSelectState, Resources.Load("2D/Prefab/Party/SelectState") as GameObject);
			gameObject.name = "SelectState";
			_selectState = gameObject.GetComponent<CardSelectState>();
		}
		if (_selectState != null)
		{
			_selectState.SetState(state, msg, setMsgBase);
			if (state != CardSelectState.SelectState.None && state != CardSelectState.SelectState.InOtherParty && state != CardSelectState.SelectState.InOtherPartySupporter && state != CardSelectState.SelectState.InExpeditionrParty && state != CardSelectState.SelectState.InSearcher && state != CardSelectState.SelectState.InSearcherSupporter && state != CardSelectState.SelectState.Max)
			{
				_btnColor.enabled = false;
				_spriteCard.color = _colorDisabled;
			}
		}
		if (state == CardSelectState.SelectState.None || state == CardSelectState.SelectState.InOtherParty || state == CardSelectState.SelectState.InOtherPartySupporter || state == CardSelectState.SelectState.InExpeditionrParty || state == CardSelectState.SelectState.InSearcher || state == CardSelectState.SelectState.InSearcherSupporter || state == CardSelectState.SelectState.Max)
		{
			if (_isMeetChara)
			{
				_btnColor.enabled = false;
				_spriteCard.color = _colorDisabled;
			}
			else
			{
				_btnColor.enabled = true;
				_spriteCard.color = Color.white;
			}
		}
	}

	public void SetItemForPresentBox()
	{
		_btnInfo.cachedGameObject.SetActive(value: false);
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
		Vector3 localPosition = _myTrans.localPosition;
		localPosition.x = posX;
		_myTrans.localPosition = localPosition;
	}

	/// <summary>
	/// Reports None while no state object has been created.
	/// </summary>
	public CardSelectState.SelectState GetSelectState()
	{
		if (_selectState == null)
		{
			return CardSelectState.SelectState.None;
		}
		return _selectState.GetSelectState();
	}

	/// <summary>
	/// The arrow prefab is loaded once. Its clip is cached for Update and its Narabikae child
	/// sprite for the swap icon; Leader uses sprite 02, Switch uses 01, and None hides the child.
	/// </summary>
	public void SetSelectArrow(bool show, SwitchArrowType type)
	{
		if (show && _selectArrow == null)
		{
			_selectArrow = NGUITools.AddChild(_nullSelectArrow, Resources.Load("2D/Prefab/Party/SelectArrow") as GameObject);
			_selectArrow.name = "SelectArrow";
			_arrowAnimClip = _selectArrow.GetComponent<Animation>().clip;
			Transform transform = _selectArrow.transform.FindChild("Narabikae");
			_arrowSwitchParty = transform.gameObject.GetComponent<UISprite>();
		}
		if (_selectArrow != null)
		{
			_selectArrow.SetActive(show);
			if (show && type != SwitchArrowType.None)
			{
				_arrowSwitchParty.cachedGameObject.SetActive(value: true);
				if (type == SwitchArrowType.Leader)
				{
					_arrowSwitchParty.spriteName = "main_gui_narabikae_02";
				}
				else
				{
					_arrowSwitchParty.spriteName = "main_gui_narabikae_01";
				}
			}
			else
			{
				_arrowSwitchParty.cachedGameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Sale mode sets the card texture's height to 60 - 81 = -21, the normal card height minus the
	/// item offset, and hides the info button; the other branch restores 37, 0 and 60 and shows the
	/// button again.
	/// </summary>
	public void SetItemForSale(bool set)
	{
		if (set)
		{
			Vector3 localPosition = _nullCardData.transform.localPosition;
			localPosition.y = _sellDataPosY;
			_nullCardData.transform.localPosition = localPosition;
			localPosition = _nullCardItem.transform.localPosition;
			localPosition.y = _sellCardItemPosY;
			_nullCardItem.transform.localPosition = localPosition;
			localPosition = _spriteCard.cachedTransform.localPosition;
			localPosition.y = _normalCardPosY - _sellCardItemPosY;
			_spriteCard.cachedTransform.localPosition = localPosition;
			_btnInfo.cachedGameObject.SetActive(value: false);
		}
		else
		{
			Vector3 localPosition = _nullCardData.transform.localPosition;
			localPosition.y = _normalDataPosY;
			_nullCardData.transform.localPosition = localPosition;
			localPosition = _nullCardItem.transform.localPosition;
			localPosition.y = 0f;
			_nullCardItem.transform.localPosition = localPosition;
			localPosition = _spriteCard.cachedTransform.localPosition;
			localPosition.y = _normalCardPosY;
			_spriteCard.cachedTransform.localPosition = localPosition;
			_btnInfo.cachedGameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// When showing, a texture whose name already matches is simply re-enabled. Otherwise the dummy
	/// is shown at once, a load is requested only if the manager does not hold the texture yet, and
	/// a coroutine swaps in the real one. This path calls the manager, so it must not be null here.
	/// </summary>
	public void SetCardTex(bool show)
	{
		if (show)
		{
			if (_texName.Length > 0 && _nullItemRoot.activeSelf)
			{
				if (_spriteCard.mainTexture != null && _spriteCard.mainTexture.name == _texName)
				{
					_spriteCard.enabled = true;
				}
				else
				{
					_spriteCard.enabled = false;
					_spriteCard.mainTexture = _resourceManager.GetDummyTanzTex();
					_spriteCard.enabled = true;
					if (!_resourceManager.IsExist(_texName))
					{
						_resourceManager.LoadTanzakuTexture(_texName);
					}
					// Started by name so OnDestroy can stop it with StopCoroutine using the same
					// name.
					StartCoroutine("SetTexture");
				}
			}
			if (_supTexName.Length > 0 && _nullItemRoot.activeSelf)
			{
				if (_supporterTex.mainTexture != null && _supporterTex.mainTexture.name == _supTexName)
				{
					_supporterTex.enabled = true;
				}
				else
				{
					_supporterTex.enabled = false;
					_supporterTex.mainTexture = _resourceManager.GetDummyIconTex();
					_supporterTex.enabled = true;
					if (!_resourceManager.IsExist(_supTexName))
					{
						_resourceManager.LoadIconTexture(_supTexName);
					}
					StartCoroutine("SetSupporterTexture");
				}
			}
		}
		else
		{
			_spriteCard.enabled = false;
			_supporterTex.enabled = false;
		}
	}

	/// <summary>
	/// Also switches the info button, so it cannot be pressed while the slot is outside the
	/// borders.
	/// </summary>
	public void EnableCollider(bool enable)
	{
		base.GetComponent<Collider>().enabled = enable;
		_btnInfo.isEnabled = enable;
	}

	public void EnableItem()
	{
		if (!_nullItemRoot.activeSelf)
		{
			_nullItemRoot.SetActive(value: true);
		}
		base.GetComponent<Collider>().enabled = true;
		_btnInfo.isEnabled = true;
		SetCardTex(show: true);
	}

	/// <summary>
	/// Turns off input, sets the select state to None, hides the arrow and drops both textures. The
	/// state and arrow objects stay alive for reuse.
	/// </summary>
	public void DisableItem()
	{
		base.GetComponent<Collider>().enabled = false;
		_btnInfo.isEnabled = false;
		SetSelectState(CardSelectState.SelectState.None);
		SetSelectArrow(show: false, SwitchArrowType.None);
		_spriteCard.enabled = false;
		_spriteCard.mainTexture = null;
		_supporterTex.enabled = false;
		_supporterTex.mainTexture = null;
	}

	/// <summary>
	/// Deactivates the root only when needed, then clears input and textures through DisableItem.
	/// </summary>
	public void HideItem()
	{
		if (_nullItemRoot.activeSelf)
		{
			_nullItemRoot.SetActive(value: false);
		}
		DisableItem();
	}

	/// <summary>
	/// Unlike DisableItem, also clears the texture names and member data and destroys the state and
	/// arrow objects, so they are built again on next use.
	/// </summary>
	public void DeleteResource()
	{
		_memData = null;
		_spriteCard.enabled = false;
		_spriteCard.mainTexture = null;
		_texName = string.Empty;
		_supporterTex.enabled = false;
		_supporterTex.mainTexture = null;
		_supTexName = string.Empty;
		if (_selectState != null)
		{
			_selectState.gameObject.SetActive(value: false);
			NGUITools.Destroy(_selectState.gameObject);
			_selectState = null;
		}
		if (_selectArrow != null)
		{
			_selectArrow.SetActive(value: false);
			NGUITools.Destroy(_selectArrow);
			_selectArrow = null;
		}
	}

	/// <summary>
	/// Returns -1 when the slot holds no card.
	/// </summary>
	public int GetCharaID()
	{
		if (_memData == null || _memData._cardInfo == null)
		{
			return -1;
		}
		return _memData._cardInfo.ID;
	}

	public long GetCharaIdx()
	{
		if (_memData == null || _memData._cardInfo == null)
		{
			return -1L;
		}
		return _memData._cardInfo.idx;
	}

	public string GetCardTexName()
	{
		return _texName;
	}

	public PartyManager.MemberData GetMemberData()
	{
		return _memData;
	}

	public CardInfo GetCardInfo()
	{
		return _memData._cardInfo;
	}

	public PartyManager.CharacterType GetCharaType()
	{
		if (_memData == null)
		{
			return PartyManager.CharacterType.None;
		}
		return _memData._type;
	}

	public PartyManager.ComposeType GetComposeType()
	{
		if (_memData == null)
		{
			return PartyManager.ComposeType.None;
		}
		return _memData._composeType;
	}

	public int GetCost()
	{
		return _costVal;
	}

	/// <summary>
	/// The frame number is 3 minus the rarity index. Stars are clamped to the range 1 to 6, so
	/// rarity 8 shows main_gui_star_06 and rarity 0 shows main_gui_star_01.
	/// </summary>
	private void SetRarity(int rarity)
	{
		int frameNo = 3 - CardInfo.GetRarityIndex(rarity);
		_cardFrameTop.spriteName = $"main_gui_CharaPlateU_{frameNo:D2}";
		_cardFrameBtm.spriteName = $"main_gui_CharaPlateD_{frameNo:D2}";
		int starCount = rarity;
		if (starCount < 1)
		{
			starCount = 1;
		}
		else if (starCount > 6)
		{
			starCount = 6;
		}
		_rarityStar.spriteName = "main_gui_star_0" + starCount;
		_rarityStar.MakePixelPerfect();
	}

	public void OnDestroy()
	{
		StopCoroutine("SetTexture");
		StopCoroutine("SetSupporterTexture");
		_memData = null;
		_listPanel = null;
		UnityEngine.Object.DestroyObject(cachedGameObject);
	}

	/// <summary>
	/// Plays the confirm sound and asks the parent to bring in the card list.
	/// </summary>
	private void OnCardTap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parent.SendMessage("BringInCardList");
	}

	/// <summary>
	/// The list panel is notified only once the fade transition runs, and it receives this slot as
	/// the argument.
	/// </summary>
	private void OnButtonSelect()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SequenceManager.StartTransition(TransitionType.Fade, delegate
		{
			_listPanel.SendMessage("OnButtonSelect", this);
		});
	}

	/// <summary>
	/// Polls the manager once per frame for as long as GetTexture returns null. It then applies the
	/// texture only if the slot is still visible, so a slot hidden meanwhile keeps no texture.
	/// </summary>
	private IEnumerator SetTexture()
	{
		Texture2D tex = null;
		while (tex == null)
		{
			tex = _resourceManager.GetTexture(_texName);
			yield return null;
		}
		if (_nullItemRoot.activeSelf)
		{
			_spriteCard.enabled = false;
			_spriteCard.mainTexture = tex;
			_spriteCard.enabled = true;
		}
		yield return null;
	}

	/// <summary>
	/// Also requires the supporter button to be active before the icon is applied.
	/// </summary>
	private IEnumerator SetSupporterTexture()
	{
		Texture2D tex = null;
		while (tex == null)
		{
			tex = _resourceManager.GetTexture(_supTexName);
			yield return null;
		}
		if (_nullItemRoot.activeSelf && _supporterBtn.cachedGameObject.activeSelf)
		{
			_supporterTex.enabled = false;
			_supporterTex.mainTexture = tex;
			_supporterTex.enabled = true;
		}
		yield return null;
	}

	/// <summary>
	/// Clears the click notification for the current touch, so a drag over this slot does not also
	/// count as a tap.
	/// </summary>
	private void OnDrag()
	{
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
	}

	/// <summary>
	/// Sets the projected fill and hides the current gauge when any level is gained. The level
	/// labels then show growth text for the gained levels and limit breaks; this reads _memData, so
	/// a card must already be set.
	/// </summary>
	public void setGrowthGageUpdate(float rate, int upLvNum, int upLimitBreakNum)
	{
		_growthGageUpdate.fillAmount = rate;
		if (upLvNum > 0)
		{
			_growthGage.cachedGameObject.SetActive(value: false);
		}
		else
		{
			_growthGage.cachedGameObject.SetActive(value: true);
		}
		_lv.text = _memData._cardInfo.LevelGrowthText(isColor: true, upLvNum, upLimitBreakNum);
		_lvShadow.text = _memData._cardInfo.LevelGrowthText(isColor: false, upLvNum, upLimitBreakNum);
	}

	/// <summary>
	/// Switch and Leader select the swap sprite in SetSelectArrow; None hides it.
	/// </summary>
	public enum SwitchArrowType
	{
		None,
		Switch,
		Leader,
		Max
	}
}
