/*
 * A Unity component that builds one party's member, sub-member and helper icons as PartyCharaItem
 * children under a UIGrid, and works out whether that party may be sent out. One of the two
 * Initialize overloads sets the helper tag from either a FriendInfo helper or a FixedHelperData SP
 * guest and packs a HelperData. It then hands off to InitPartyData, which loads the party form,
 * creates or reuses the item objects, sums cost or rate, and sets the limit, cost and search entry
 * flags. Update runs every frame: it switches the info panels for the battle type and power-up
 * state, and re-checks the cost flag against the stored _totalCost. The remaining public methods
 * forward to the items InitPartyData made, so Initialize must run first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//====================================================================================================
/// <summary>
/// パーティーチェック項目クラス
/// </summary>
//====================================================================================================
public class PartyCheckItem : MonoBehaviour {
	//----------------------------------------------------------------------------------------------------
	// 定数／列挙
	//----------------------------------------------------------------------------------------------------
	/// <summary>ヘルパータグ中央位置</summary>
	private readonly float HELPER_TAG_POS_CENTER = 124.0f;

	/// <summary>ヘルパータグ右位置</summary>
	private readonly float HELPER_TAG_POS_RIGHT = 375.0f;

	/// <summary>ヘルパータイプ</summary>
	private enum HelperType {
		Normal,
		Teacher,
		Student,

		Max
	}

	/// <summary>ヘルパータグの色</summary>
	private readonly Color COL_FRIEND		= new Color( 0.41f, 1.0f, 0.0f, 1.0f );
	/// <summary>
	/// Guest tag colour, set by the FriendInfo overload of Initialize when the helper is neither
	/// teacher, student nor friend.
	/// </summary>
	private readonly Color COL_GUEST		= new Color( 0.0f, 1.0f, 0.75f, 1.0f );
	/// <summary>
	/// SP guest tag colour, set only by the FixedHelperData overload of Initialize.
	/// </summary>
	private readonly Color COL_SP_GUEST		= new Color( 1.0f, 0.0f, 0.93f, 1.0f );

	/// <summary>メッセージ</summary>
	private readonly string HELPER_FRIEND_INFO		= "フレンド以外は必殺技・アビリティが使えません";
	/// <summary>
	/// Shown by the SP guest overload; the friend message above is shown for plain guests only.
	/// </summary>
	private readonly string HELPER_SP_GUEST_INFO	= "ＳＰゲストは必殺技・アビリティが使えます";

	// パーティ名の最大横幅
	private readonly float MAX_NAME_WIDTH = 180.0f;

	// グレー表示
	private readonly Color _colorGray = new Color( 0.5f, 0.5f, 0.5f, 1.0f );

	//----------------------------------------------------------------------------------------------------
	/// <summary>メンバー変数定義</summary>
	//----------------------------------------------------------------------------------------------------
	private struct HelperData {
		/// <summary>
		/// Built as a local value by each Initialize overload and passed by value to InitPartyData;
		/// _supCid stays -1 and _showSupporter false unless the helper is a teacher, student or
		/// friend.
		/// </summary>
		public int				_cid;			// ヘルパーID
		public int				_lv;			// ヘルパーLv
		public int				_supCid;		// サポーターID
		public bool				_showSupporter;	// サポーター表示
		public CardInfo			_cardInfo;		// カードデータ
	}

	/// <summary>
	/// Every PartyCharaItem is created as a child of this grid's object, and InitPartyData calls
	/// Reposition once all of them are set up.
	/// </summary>
	public UIGrid				_gridCharaItem;			// キャラアイテム親
	/// <summary>
	/// Only its local x is changed, by SetBigFieldMode, to one of the two position constants.
	/// </summary>
	public Transform			_helperTag;				// ヘルパータグ

	/// <summary>
	/// Hidden in big field battles and shown otherwise by SetBigFieldMode.
	/// </summary>
	public GameObject			_nullSubItems;			// サブキャラ無し
	/// <summary>
	/// Toggled by Initialize and then every frame by Update; shown for guests and SP guests, whose
	/// info text explains ability use.
	/// </summary>
	public GameObject			_nullHelperInfo;		// ヘルパー情報無し
	public GameObject			_nullPowerUpInfo;		// パワーアップ情報無し
	/// <summary>
	/// Exactly one of the normal and power-up bases is active after each Update: power-up while a
	/// status effect is on outside Uzu battles, normal otherwise.
	/// </summary>
	public GameObject			_nullBaseNormal;		// 親ベース通常
	public GameObject			_nullBasePowerUp;		// 親ベースパワーアップ

	/// <summary>
	/// Text and colour are set only in the friend, plain guest and SP guest branches of Initialize.
	/// </summary>
	public UILabel				_helperTypeTxt;			// ヘルパータイプ名文字列
	public UILabel				_helperInfoTxt;			// ヘルパー情報文字列
	public UILabel				_upInfoTxt;				// パワーアップ情報文字列
	/// <summary>
	/// Three markers: index 1 is the teacher marker and index 2 the student marker; index 0 is lit
	/// for friends and SP guests. Initialize turns all three off, then lights at most one.
	/// </summary>
	public GameObject[]			_nullHeleperStatus;		// ヘルパー状態表示
	/// <summary>
	/// Both labels receive the same party name and the same scale in InitPartyData, so at least two
	/// elements are needed.
	/// </summary>
	public UILabel[]			_txtPartyNo;			// パーティ番号文字列
	public UILabel				_txtPartyCost;			// パーティーコスト文字列
	/// <summary>
	/// Both labels show the same 1-based page text built in InitPartyData.
	/// </summary>
	public UILabel[]			_txtPage;				// キャラ切り替えページ文字列

	/// <summary>
	/// Passed on to every PartyCharaItem.Initialize call along with _texManager.
	/// </summary>
	private GameObject			_parent;				// 親
	private MapTextureManager	_texManager;			// テクスチャマネージャー
	/// <summary>
	/// Both lists grow lazily in InitPartyData and are reused on later calls, so items are created
	/// only once per slot.
	/// </summary>
	private List<PartyCharaItem>_mainPartyItem;			// メインキャラアイテム
	private List<PartyCharaItem>_subPartyItem;			// サブキャラアイテム
	/// <summary>
	/// Created on the first InitPartyData call and reused afterwards.
	/// </summary>
	private PartyCharaItem		_helperItem;			// ヘルパーアイテム
	/// <summary>
	/// Null for SP guests. Update, CheckEventAbility and the Uzu rate bonus treat null as a helper
	/// without enabled abilities.
	/// </summary>
	private FriendInfo			_helperInfo;			// ヘルパーデータ
	/// <summary>
	/// Selects the party form and party name, and gives the page number as _partyIdx + 1.
	/// </summary>
	private int					_partyIdx;				// 派遣パーティIndex
	private bool				_isLimitEntryOK;		// 派遣条件OK?
	private bool				_isSearchEntryOK;		// 探索派遣条件OK?
	/// <summary>
	/// Total cost of members and supporters saved by InitPartyData, so Update can re-test it
	/// against the cost cap each frame.
	/// </summary>
	private int					_totalCost;				// 派遣条件
	private bool				_isCostEntryOK;			// 派遣条件
	/// <summary>
	/// When true, InitPartyData reads the party form and name from the conquest data instead of the
	/// player's mission parties.
	/// </summary>
	private bool				_isConquest = false;	// しらみつぶし？

	//==============================================================================
	// 標準メソッド
	//==============================================================================
	//----------------------------------------------------------------------------------------------------
	/// <summary>初期処理</summary>
	//----------------------------------------------------------------------------------------------------
	void Awake() {
		// Awake runs before any Initialize call, so the lists exist when InitPartyData reads their
		// Count; the capacities only presize them.
		_texManager		= null;
		_mainPartyItem	= new List<PartyCharaItem>( Constants.MAX_FIELD_CHARA_NUM );
		_subPartyItem	= new List<PartyCharaItem>( Constants.MAX_SUB_CHARA_NUM );
		_helperItem		= null;

		_partyIdx		= 0;
		_isLimitEntryOK	= false;
		_isSearchEntryOK = false;
		_isCostEntryOK = false;
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>更新処理</summary>
	//----------------------------------------------------------------------------------------------------
	void Update() {
		// うずまき錬成所ではパワーアップの効果は発動しない
		ClientData.BattleType	battleType = DataManager.clientData.battleType;
		// Three exclusive branches: Uzu battles come first, so the power-up display is suppressed
		// there even while status effects are active. Each SetActive is guarded by activeSelf so
		// the state changes only when needed on a per-frame call.
		if ( battleType == ClientData.BattleType.Uzu ) {
			if ( !_nullBaseNormal.activeSelf ) {
				_nullBaseNormal.SetActive( true );
			}
			if ( _nullBasePowerUp.activeSelf ) {
				_nullBasePowerUp.SetActive( false );
			}
			if ( _nullHelperInfo.activeSelf ) {
				_nullHelperInfo.SetActive( false );
			}
			if ( !_nullPowerUpInfo.activeSelf ) {
				_nullPowerUpInfo.SetActive( true );
			}

			// Fixed notice that four power-up items have no effect in this battle type.
			string	powerUpInfo = "※[疾風の薬][活力の薬][闘志の薬][祝福の像]の効果は発動しません";
			_upInfoTxt.text = powerUpInfo;
		}
		// パワーアップ補正状態
		else if ( DataManager.user.player.onStatusUpAffect ) {
			if ( _nullBaseNormal.activeSelf ) {
				_nullBaseNormal.SetActive( false );
			}
			if ( !_nullBasePowerUp.activeSelf ) {
				_nullBasePowerUp.SetActive( true );
			}

			if ( _nullHelperInfo.activeSelf ) {
				_nullHelperInfo.SetActive( false );
			}
			if ( !_nullPowerUpInfo.activeSelf ) {
				_nullPowerUpInfo.SetActive( true );
			}

			// Joins up to three timed effects (ATK, HP, speed) in that order, with a run of spaces
			// between entries.
			string	powerUpInfo = string.Empty;

			if ( DataManager.user.player.onAtkUpAffect ) {
				int		remainTimeAtk	= DataManager.user.player.AtkUpAffectTime;
				// Remaining seconds become minutes and seconds. For example, 125 gives min 2 and
				// sec 5, and "{0,2}:{1:D2}" yields " 2:05": minutes are padded to width 2 and
				// seconds zero-filled to two digits.
				int		min				= remainTimeAtk / 60;
				int		sec				= remainTimeAtk % 60;
				string	strtime			= string.Format ( "{0,2}:{1:D2}", min, sec );
				
				powerUpInfo += "ATK UP! " + "あと" + strtime;
			}

			if ( DataManager.user.player.onHpUpAffect ) {
				int		remainTimeHp	= DataManager.user.player.HpUpAffectTime;
				int		min				= remainTimeHp / 60;
				int		sec				= remainTimeHp % 60;
				string	strtime			= string.Format ( "{0,2}:{1:D2}", min, sec );
				
				// The separator is added only when an earlier effect has already written text.
				if ( powerUpInfo.Length > 0 ) {
					powerUpInfo += "        ";
				}
				powerUpInfo += "HP UP! " + "あと" + strtime;
			}

			if ( DataManager.user.player.onSpdUpAffect ) {
				int		remainTimeSpd	= DataManager.user.player.SpdUpAffectTime;
				int		min				= remainTimeSpd / 60;
				int		sec				= remainTimeSpd % 60;
				string	strtime			= string.Format ( "{0,2}:{1:D2}", min, sec );

				if ( powerUpInfo.Length > 0 ) {
					powerUpInfo += "        ";
				}
				powerUpInfo += "移動速度 UP! " + "あと" + strtime;
			}

			_upInfoTxt.text = powerUpInfo;
		} else {
			if ( !_nullBaseNormal.activeSelf ) {
				_nullBaseNormal.SetActive( true );
			}
			if ( _nullBasePowerUp.activeSelf ) {
				_nullBasePowerUp.SetActive( false );
			}
			// The helper info panel is hidden only for a helper whose abilities are enabled; a
			// null _helperInfo (SP guest) keeps it shown.
			if ( _helperInfo != null && _helperInfo.IsEnableAbility() ) {
				if ( _nullHelperInfo.activeSelf ) {
					_nullHelperInfo.SetActive( false );
				}
				if ( _nullPowerUpInfo.activeSelf ) {
					_nullPowerUpInfo.SetActive( false );
				}
			}else {
				if ( !_nullHelperInfo.activeSelf ) {
					_nullHelperInfo.SetActive( true );
				}
				if ( _nullPowerUpInfo.activeSelf ) {
					_nullPowerUpInfo.SetActive( false );
				}
			}
			_upInfoTxt.text = string.Empty;
		}

		// Same cost cap rule as in InitPartyData; the two must stay in step. With the cost-up
		// effect and costMax 40 against a limited cost of 35, the cap is 41. With costMax 30, the
		// cap rises to the limited cost of 35.
		int		costMax = DataManager.user.player.costMax;
		if ( DataManager.user.player.onCostUpAffect ) {
			if ( DataManager.user.player.costMax >= DataManager.user.player.limited_param.cost.val ) {
				costMax = DataManager.user.player.costMax + 1;
			}else {
				costMax = DataManager.user.player.limited_param.cost.val;
			}
		}

		// Re-evaluated every frame, so the flag follows cap changes such as the cost-up effect
		// ending, without rebuilding the party.
		if ( _totalCost > costMax ) {
			_isCostEntryOK = false;
		}else {
			_isCostEntryOK = true;
		}
	}

	//==============================================================================
	// カスタムメソッド
	//==============================================================================
	//----------------------------------------------------------------------------------------------------
	/// <summary>初期化</summary>
	/// <param name="parent">Parent.</param>
	/// <param name="texManager">Tex manager.</param>
	/// <param name="partyIdx">パーティIndex</param>
	/// <param name="helper">助っ人データ</param>
	/// <param name="limitData">制限データ</param>
	/// <param name="isBigFieldBattle">ビッグフィールドバトルフラグ</param>
	//----------------------------------------------------------------------------------------------------
	public void Initialize ( GameObject parent, MapTextureManager texManager, int partyIdx, FriendInfo helper, LimitBattleData limitData, bool isBigFieldBattle, bool isConquest ) {
		// The helper must be non-null, since helper.card is read directly below.
		_parent			= parent;
		_texManager		= texManager;
		_partyIdx		= partyIdx;
		_helperInfo		= helper;
		_isConquest		= isConquest;

		// All five struct fields are assigned before the struct is passed on, as C# definite
		// assignment requires for a local struct.
		HelperData	helperData;
		helperData._cid				= helper.card.ID;
		helperData._lv				= helper.card.lv;
		helperData._supCid			= -1;
		helperData._showSupporter	= false;
		helperData._cardInfo		= helper.card;
		// All markers are cleared first, so only the branch taken below decides which one shows.
		_nullHeleperStatus[0].SetActive( false );
		_nullHeleperStatus[1].SetActive( false );
		_nullHeleperStatus[2].SetActive( false );
		// Checked in order teacher, student, friend, so a helper with several flags takes the
		// first match. Only these three get a supporter shown and count toward the Uzu helper
		// bonus.
		if(helper.isTeacher){
			_nullHeleperStatus[1].SetActive( true );
			helperData._supCid			= helper.sup_cid;
			helperData._showSupporter	= true;
			// Teacher and student branches leave _helperTypeTxt unchanged and only hide the info
			// panel.
			_nullHelperInfo.SetActive( false );
		}else if(helper.isStudent){
			_nullHeleperStatus[2].SetActive( true );
			helperData._supCid			= helper.sup_cid;
			helperData._showSupporter	= true;
			_nullHelperInfo.SetActive( false );
		}else if ( helper.isFriend ) {
			// フレンドの場合、サポーター表示を行う
			_nullHeleperStatus[0].SetActive( true );

			helperData._supCid			= helper.sup_cid;
			helperData._showSupporter	= true;

			// フレンドタグ
			_helperTypeTxt.text = "フレンド";
			_helperTypeTxt.color = COL_FRIEND;
			_nullHelperInfo.SetActive( false );
		} else {
			// ゲストタグ
			_helperTypeTxt.text = "ゲスト";
			_helperTypeTxt.color = COL_GUEST;
			// Only plain guests get the info panel with the friend-only ability message.
			_nullHelperInfo.SetActive( true );

			// ゲストアビリティダウン情報
			_helperInfoTxt.text = HELPER_FRIEND_INFO;
		}

		// Shared setup continues with the packed helper data.
		InitPartyData ( helperData, limitData, isBigFieldBattle );
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>初期化</summary>
	/// <param name="parent">Parent.</param>
	/// <param name="texManager">Tex manager.</param>
	/// <param name="partyIdx">パーティIndex</param>
	/// <param name="spGuest">助っ人データ</param>
	/// <param name="limitData">制限データ</param>
	/// <param name="isBigFieldBattle">ビッグフィールドバトルフラグ</param>
	//----------------------------------------------------------------------------------------------------
	public void Initialize ( GameObject parent, MapTextureManager texManager, int partyIdx, FixedHelperData spGuest, LimitBattleData limitData, bool isBigFieldBattle, bool isConquest ) {
		// Mirrors the other overload, but clearing _helperInfo makes the helper count as a
		// non-friend for the Uzu bonus and skips it in CheckEventAbility.
		_parent			= parent;
		_texManager		= texManager;
		_partyIdx		= partyIdx;
		_isConquest		= isConquest;
		_helperInfo		= null;

		// ヘルパーＩＤデータ
		_helperTypeTxt.text	= "SPゲスト";
		_helperTypeTxt.color = COL_SP_GUEST;
		_nullHelperInfo.SetActive( true );

		// ヘルパーアビリティアップ情報
		_helperInfoTxt.text	= HELPER_SP_GUEST_INFO;

		HelperData	helperData;
		helperData._cid				= spGuest.cid;
		// The SP guest has no level, so -1 is stored both here and on the new card. _helperInfo is
		// cleared in this overload.
		helperData._lv				= -1;
		helperData._supCid			= -1;
		helperData._showSupporter	= false;
		// A fresh CardInfo is built from the cid alone, typed as a character card, since the SP
		// guest data supplies no card of its own.
		helperData._cardInfo		= new CardInfo( spGuest.cid, CardType.Chara );
		helperData._cardInfo.lv		= -1;
		// The SP guest lights the same status marker as a friend.
		_nullHeleperStatus[0].SetActive( true );
		_nullHeleperStatus[1].SetActive( false );
		_nullHeleperStatus[2].SetActive( false );

		InitPartyData ( helperData, limitData, isBigFieldBattle );
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>初期化</summary>
	/// <param name="helper">助っ人データ</param>
	/// <param name="limitData">制限データ</param>
	/// <param name="isBigFieldBattle">ビッグフィールドバトルフラグ</param>
	//----------------------------------------------------------------------------------------------------
	private void InitPartyData ( HelperData helper, LimitBattleData limitData, bool isBigFieldBattle ) {
		// All three flags start false, so they stay false until each check below has run.
		_isLimitEntryOK		= false;
		_isCostEntryOK		= false;
		_isSearchEntryOK	= false;

		_txtPartyNo[0].cachedGameObject.SetActive( true );
		_txtPartyNo[1].cachedGameObject.SetActive( true );
		// The name depends on _isConquest and _partyIdx and is shared by both labels.
		string	partyName			= PartyManager.GetPartyName( (_isConquest ? PartyManager.PartyType.CONQUEST : PartyManager.PartyType.MISSION), _partyIdx );
		_txtPartyNo[0].text			= partyName;
		_txtPartyNo[1].text			= partyName;

		// 名前の横幅が長い場合は横に縮める(見た目を緩くする)
		Vector3	localScale			= _txtPartyNo[0].cachedTransform.localScale;
		Vector2	printedSize			= _txtPartyNo[0].font.CalculatePrintedSize( _txtPartyNo[0].text, true, UIFont.SymbolStyle.None );
		float	nameWidth			= localScale.y * printedSize.x;
		if ( nameWidth > MAX_NAME_WIDTH ) {
			localScale.x			= localScale.y * (MAX_NAME_WIDTH / nameWidth);
		} else {
			localScale.x			= localScale.y;
		}
		_txtPartyNo[0].cachedTransform.localScale	= localScale;
		_txtPartyNo[1].cachedTransform.localScale	= localScale;

		PartyForm		partyForm;
		if(_isConquest){
			partyForm = DataManager.conquest.GetPartyForm ( _partyIdx );;
		}else{
			partyForm = DataManager.user.player.GetPartyForm ( _partyIdx );
		}
		// Collects main and sub members only, without supporters or helper, for CheckLimitEntry.
		List<charaParameter>	partyList	= new List<charaParameter> ();

		// サポーター開放フラグ
		bool					isOpenSkill	= PartyManager.IsSupporterSkillOpen ();

		CardInfo				cardInfo	= null;
		CardInfo				supCardInfo	= null;
		charaParameter			charaData	= null;
		charaParameter			supCharaData	= null;
		int						cid			= -1;
		int						supCid		= -1;
		// Both sums are always built, but only one is shown: cost normally, rate when an Uzu
		// selection exists.
		int						totalCost	= 0;
		int						totalUzu	= 0;
		int						homeRate	= 0;
		UzuSelectedInfo			selectInfo	= null;
		ClientData.BattleType	battleType	= DataManager.clientData.battleType;
		// selectInfo is set only in Uzu battles with a selection; later code uses its non-null
		// state as the Uzu switch.
		if ( battleType == ClientData.BattleType.Uzu ) {
			selectInfo = DataManager.Uzu.GetSelectedUzuInfo();
			if ( selectInfo != null ) {
				homeRate = selectInfo._homeRate;
			}
		}

		GameObject				prefab		= Resources.Load ( "2D/Prefab/Map/PartyCharaItem" ) as GameObject;
		GameObject				obj			= null;
		PartyCharaItem			item		= null;

		// itemIdx numbers item names in the order they are processed; helperIdx is chosen after
		// the main loop.
		int						itemIdx		= 0;
		int						helperIdx	= 0;

		//----------------------------------------------------------------------------------------------------
		// メインパーティ
		//----------------------------------------------------------------------------------------------------
		int		mainPartyItemNum			= _mainPartyItem.Count;
		// Walks every main slot. New items are created only when the list is shorter than the slot
		// count. Slots past the form's length are renamed but not re-initialized.
		for ( int mainIdx = 0; mainIdx < Constants.MAX_FIELD_CHARA_NUM; mainIdx++ ) {
			// 表示オブジェクト準備
			if ( mainIdx >= mainPartyItemNum ) {
				obj		= NGUITools.AddChild ( _gridCharaItem.gameObject, prefab );
				item	= obj.GetComponent<PartyCharaItem> ();
				_mainPartyItem.Add ( item );
			}else {
				item	= _mainPartyItem [mainIdx];
			}
			item.name	= string.Format ( "PartyCharaItem_{0:D2}", itemIdx++ );

			cardInfo	= null;
			supCardInfo	= null;
			cid			= -1;
			supCid		= -1;
			if ( partyForm.mainForm != null && partyForm.mainForm.Length > mainIdx ) {
				// The form stores card indices, which are turned into the player's CardInfo.
				cardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.mainForm [mainIdx] );
				if ( cardInfo != null ) {
					cid			= cardInfo.ID;
					charaData	= DataManager.chara.get ( cid );
					if ( charaData != null ) {
						partyList.Add ( charaData );
						totalCost	+= charaData.cost;
					}

					// Rate adds homeRate for each member whose home matches the selection, plus
					// the card's Uzu ability points. With homeRate 10, two matching members and
					// one ability worth 5, the total is 25, shown as 25%.
					if ( selectInfo != null ) {
						if ( selectInfo._home == charaData.home ) {
							totalUzu += homeRate;
						}
						if ( cardInfo.IsUzuAbility () ) {
							totalUzu += cardInfo.getUzuAbilityPoint ();
						}
					}
					
					// A supporter index above 0 marks a filled slot; its sup_cost adds to the
					// total.
					if ( isOpenSkill && partyForm.supMainForm != null && partyForm.supMainForm [mainIdx] > 0 ) {
						supCardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.supMainForm [mainIdx] );
						if ( supCardInfo != null ) {
							supCid		= supCardInfo.ID;
							supCharaData = DataManager.chara.get ( supCid );
							if ( supCharaData != null ) {
								totalCost	+= supCharaData.sup_cost;
							}
						}
					}
				}

				// supCid stays -1 when there is no supporter; the helper item below gets true for
				// the last argument instead of false.
				item.Initialize ( _parent, _texManager, cardInfo, supCid, isOpenSkill, false );
			}
		}

		//----------------------------------------------------------------------------------------------------
		// サブパーティ
		//----------------------------------------------------------------------------------------------------
		if ( isBigFieldBattle ) {
			helperIdx	= Constants.MAX_FIELD_CHARA_NUM + Constants.MAX_SUB_CHARA_NUM;
		}else {
			helperIdx	= itemIdx;
			itemIdx++;
		}
		int		subPartyItemNum			= _subPartyItem.Count;
		for ( int subIdx = 0; subIdx < Constants.MAX_SUB_CHARA_NUM; subIdx++ ) {
			// 表示オブジェクト準備
			if ( subIdx >= subPartyItemNum ) {
				obj		= NGUITools.AddChild ( _gridCharaItem.gameObject, prefab );
				item	= obj.GetComponent<PartyCharaItem> ();
				_subPartyItem.Add ( item );
			} else {
				item	= _subPartyItem [subIdx];
			}
			item.name	= string.Format ( "PartyCharaItem_{0:D2}", itemIdx++ );

			cardInfo	= null;
			supCardInfo	= null;
			cid			= -1;
			supCid		= -1;
			if ( partyForm.subForm != null && partyForm.subForm.Length > subIdx ) {
				cardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.subForm [subIdx] );
				if ( cardInfo != null ) {
					cid			= cardInfo.ID;
					charaData	= DataManager.chara.get ( cid );
					if ( charaData != null ) {
						partyList.Add ( charaData );
						totalCost	+= charaData.cost;
					}

					// Unlike the main loop, ability points are added even without a selection;
					// they change only totalUzu, which is not shown then.
					if ( selectInfo != null && selectInfo._home == charaData.home ) {
						totalUzu += homeRate;
					}
					if ( cardInfo.IsUzuAbility () ) {
						totalUzu += cardInfo.getUzuAbilityPoint ();
					}

					if ( isOpenSkill && partyForm.supSubForm != null && partyForm.supSubForm [subIdx] > 0 ) {
						supCardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.supSubForm [subIdx] );
						if ( supCardInfo != null ) {
							supCid		= supCardInfo.ID;
							supCharaData = DataManager.chara.get ( supCid );
							if ( supCharaData != null ) {
								totalCost	+= supCharaData.sup_cost;
							}
						}
					}
				}

				item.Initialize ( _parent, _texManager, cardInfo, supCid, isOpenSkill, false );
			}
		}

		//----------------------------------------------------------------------------------------------------
		// 助っ人
		//----------------------------------------------------------------------------------------------------
		if ( _helperItem == null ) {
			obj				= NGUITools.AddChild ( _gridCharaItem.gameObject, prefab );
			_helperItem		= obj.GetComponent<PartyCharaItem> ();
		}
		_helperItem.name	= string.Format ( "PartyCharaItem_{0:D2}", helperIdx );
		_helperItem.Initialize ( _parent, _texManager, helper._cardInfo, helper._supCid, helper._showSupporter, true );

		// 助っ人のパワーアップ　みんチャラは助っ人でもパワーアッポ一つ
		if ( selectInfo != null ) {
			// フレンド助っ人のみ有効
			if ( _helperInfo != null && ( _helperInfo.isFriend || _helperInfo.isTeacher || _helperInfo.isStudent ) ) {
				charaParameter			helperCharaData	= DataManager.chara.get ( helper._cardInfo.ID );
				if ( selectInfo._home == helperCharaData.home ) {
					totalUzu += homeRate;
				}
				if ( helper._cardInfo.IsUzuAbility () ) {
					totalUzu += helper._cardInfo.getUzuAbilityPoint ();
				}
			}
		}

		// レイアウト再計算
		_gridCharaItem.Reposition ();

		//----------------------------------------------------------------------------------------------------
		// 共通項目
		//----------------------------------------------------------------------------------------------------
		// ビッグフィールド
		SetBigFieldMode( isBigFieldBattle );

		// コスト
		if ( selectInfo == null ) {
			_txtPartyCost.text		= "総コスト：" + totalCost;
		} else {
			_txtPartyCost.text		= "総倍率：" + totalUzu + "%";
		}

		// キャラ切り替えページ
		int		page				= _partyIdx + 1;
		_txtPage[0].text			= page + "/" + PartyManager._maxPartySetNum;
		_txtPage[1].text			= page + "/" + PartyManager._maxPartySetNum;

		// コスト制限
		int		costMax				= DataManager.user.player.costMax;
		if ( DataManager.user.player.onCostUpAffect ) {
			if ( DataManager.user.player.costMax >= DataManager.user.player.limited_param.cost.val ) {
				costMax = DataManager.user.player.costMax + 1;
			}else {
				costMax = DataManager.user.player.limited_param.cost.val;
			}
		}
		// Stored for the per-frame check in Update.
		_totalCost	= totalCost;

		if ( _totalCost > costMax ) {
			_isCostEntryOK = false;
		}else {
			_isCostEntryOK = true;
		}

		// 派遣条件
		if ( limitData != null ) {
			_isLimitEntryOK	= CheckLimitEntry ( limitData, totalCost, partyList );
		}else {
			_isLimitEntryOK	= true;
		}

		// 探索派遣条件
		if ( DataManager.search.explorer_list != null && _isLimitEntryOK && _isCostEntryOK ) {
			_isSearchEntryOK = true;

			// For each main item with a card, every explorer entry is compared; the first conflict
			// clears the flag and stops both loops.
			for ( int mainIdx = 0; mainIdx < _mainPartyItem.Count; mainIdx++ ) {
				if ( _mainPartyItem[mainIdx] == null || _mainPartyItem[mainIdx].getCardInfo () == null ) {
					continue;
				}
				
				for ( int i = 0; i < DataManager.search.explorer_list.Length; i++  ) {
					if ( DataManager.search.explorer_list[i] == null ) {
						continue;
					}

					// The explorer's card index is resolved to a card ID, and both sides to source
					// character IDs.
					int cardID_check = DataManager.user.player.GetCardIDByIndex( DataManager.search.explorer_list[i].card_idx );
					int srcID_now = DataManager.chara.getSrcCharaId( _mainPartyItem[mainIdx].getCardInfo().ID );
					int srcID_check = DataManager.chara.getSrcCharaId( cardID_check );

					// The same card instance, matched by index, is already out exploring.
					if ( _mainPartyItem[mainIdx].getCardInfo().idx == DataManager.search.explorer_list[i].card_idx ) {
						// カードIDが一致する場合エラー
						_isSearchEntryOK = false;
						break;
					} else if ( srcID_now > 0 && srcID_check > 0 && srcID_now == srcID_check
								|| ( _mainPartyItem[mainIdx].getCardInfo().ID == cardID_check
								|| _mainPartyItem[mainIdx].getCardInfo().ID == srcID_check
								|| srcID_now == cardID_check ) ) {
						// 突き合わせたキャラ or 突き合わせたキャラから派生したキャラが派遣済みの場合は派遣不可
						_isSearchEntryOK = false;
						break;
					}
					
					// サポーターが派遣済みの場合は派遣不可
					if ( isOpenSkill && partyForm.supMainForm != null && partyForm.supMainForm[mainIdx] > 0 ) {
						supCardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.supMainForm [mainIdx] );
						if ( supCardInfo != null ) {
							if ( supCardInfo.idx == DataManager.search.explorer_list[i].card_idx ) {
								_isSearchEntryOK = false;
								break;
							}

							cardID_check = DataManager.user.player.GetCardIDByIndex( DataManager.search.explorer_list[i].card_idx );
							srcID_now = DataManager.chara.getSrcCharaId( supCardInfo.ID );
							srcID_check = DataManager.chara.getSrcCharaId( cardID_check );

							if ( srcID_now > 0 && srcID_check > 0 && srcID_now == srcID_check
									|| ( supCardInfo.ID == cardID_check
									|| supCardInfo.ID == srcID_check
									|| srcID_now == cardID_check ) ) {
								// 突き合わせたキャラ or 突き合わせたキャラから派生したキャラが派遣済みの場合は派遣不可
								_isSearchEntryOK = false;
								break;
							}
						}
					}
				}

				// Stops the outer loop once any conflict is found.
				if ( !_isSearchEntryOK ) {
					break;
				}
			}

			// Sub members are checked only if every main member passed.
			if ( _isSearchEntryOK ) {
				for ( int subIdx = 0; subIdx < _subPartyItem.Count; subIdx++ ) {
					if ( _subPartyItem[subIdx] == null || _subPartyItem[subIdx].getCardInfo () == null ) {
						continue;
					}
					
					for ( int i = 0; i < DataManager.search.explorer_list.Length; i++  ) {
						if ( DataManager.search.explorer_list[i] == null ) {
							continue;
						}

						int cardID_check = DataManager.user.player.GetCardIDByIndex( DataManager.search.explorer_list[i].card_idx );
						int srcID_now = DataManager.chara.getSrcCharaId( _subPartyItem[subIdx].getCardInfo().ID );
						int srcID_check = DataManager.chara.getSrcCharaId( cardID_check );

						if ( _subPartyItem[subIdx].getCardInfo().idx == DataManager.search.explorer_list[i].card_idx ) {
							// カードIDが一致する場合エラー
							_isSearchEntryOK = false;
							break;
						} else if ( srcID_now > 0 && srcID_check > 0 && srcID_now == srcID_check
									|| ( _subPartyItem[subIdx].getCardInfo().ID == cardID_check
									|| _subPartyItem[subIdx].getCardInfo().ID == srcID_check
									|| srcID_now == cardID_check ) ) {
							// 突き合わせたキャラ or 突き合わせたキャラから派生したキャラが派遣済みの場合は派遣不可
							_isSearchEntryOK = false;
							break;
						}
						
						// サポーターが派遣済みの場合は派遣不可
						if ( isOpenSkill && partyForm.supSubForm != null && partyForm.supSubForm[subIdx] > 0 ) {
							supCardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.supSubForm [subIdx] );
							if ( supCardInfo != null ) {
								if ( supCardInfo.idx == DataManager.search.explorer_list[i].card_idx ) {
									_isSearchEntryOK = false;
									break;
								}

								cardID_check = DataManager.user.player.GetCardIDByIndex( DataManager.search.explorer_list[i].card_idx );
								srcID_now = DataManager.chara.getSrcCharaId( supCardInfo.ID );
								srcID_check = DataManager.chara.getSrcCharaId( cardID_check );

								if ( srcID_now > 0 && srcID_check > 0 && srcID_now == srcID_check
										|| ( supCardInfo.ID == cardID_check
										|| supCardInfo.ID == srcID_check
										|| srcID_now == cardID_check ) ) {
									// 突き合わせたキャラ or 突き合わせたキャラから派生したキャラが派遣済みの場合は派遣不可
									_isSearchEntryOK = false;
									break;
								}
							}
						}
					}

					if ( !_isSearchEntryOK ) {
						break;
					}
				}
			}
		}else {
			_isSearchEntryOK	= true;
		}

		// Runs after all items are initialized, so each item checks its own abilities.
		CheckEventAbility ();
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>アビリティ制限確認</summary>
	//----------------------------------------------------------------------------------------------------
	public void CheckEventAbility () {
		// Unity's object-to-bool test skips null and destroyed items.
		for ( int mainIdx = 0; mainIdx < _mainPartyItem.Count; mainIdx++ ) {
			if ( _mainPartyItem[mainIdx] )
			{
				_mainPartyItem[mainIdx].CheckEventAbility ();
			}
		}

		for ( int subIdx = 0; subIdx < _subPartyItem.Count; subIdx++ ) {
			if ( _subPartyItem[subIdx] )
			{
				_subPartyItem[subIdx].CheckEventAbility ();
			}
		}

		// The helper is checked only with a FriendInfo whose abilities are enabled; SP guests are
		// skipped.
		if ( _helperItem && _helperInfo != null && _helperInfo.IsEnableAbility () )
		{
			_helperItem.CheckEventAbility ();
		}
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>ビッグフィールドモードの変更</summary>
	/// <param name="set">if set to <c>true</c> set.</param>
	//----------------------------------------------------------------------------------------------------
	private void	SetBigFieldMode ( bool set ) {
		if ( set ) {
			_nullSubItems.SetActive ( false );	// ビッグフィールド戦はサブユニット格納場なし
		} else {
			_nullSubItems.SetActive ( true );	// 通常戦はサブユニット格納場あり
		}

		// ヘルパータグ位置
		Vector3		helperTagLocalPos = _helperTag.localPosition;
		if ( set ) {
			helperTagLocalPos.x = HELPER_TAG_POS_RIGHT;
		} else {
			helperTagLocalPos.x = HELPER_TAG_POS_CENTER;
		}
		_helperTag.localPosition	= helperTagLocalPos;
	}


	//----------------------------------------------------------------------------------------------------
	/// <summary>キャラクターアイコン設定</summary>
	//----------------------------------------------------------------------------------------------------
	public void	SetCharaIcon () {
		// No null checks: this expects InitPartyData to have filled the lists and created
		// _helperItem.
		for ( int mainIdx = 0; mainIdx < _mainPartyItem.Count; mainIdx++ ) {
			_mainPartyItem [mainIdx].SetCharaIcon ();
		}

		for ( int subIdx = 0; subIdx < _subPartyItem.Count; subIdx++ ) {
			_subPartyItem [subIdx].SetCharaIcon ();
		}

		_helperItem.SetCharaIcon ();
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>設定されているインデックスのゲッター</summary>
	//----------------------------------------------------------------------------------------------------
	public int GetPartyIdx () {
		return _partyIdx;
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>派遣条件ゲッター</summary>
	//----------------------------------------------------------------------------------------------------
	public bool IsLimitEntryOK () {
		// Set by InitPartyData from CheckLimitEntry; true when there is no limit data.
		return _isLimitEntryOK;
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>派遣条件ゲッター</summary>
	//----------------------------------------------------------------------------------------------------
	public bool IsSearchEntryOK () {
		// True also when there is no explorer list or an earlier flag failed.
		return _isSearchEntryOK;
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>派遣条件ゲッター</summary>
	//----------------------------------------------------------------------------------------------------
	public bool IsCostEntryOK () {
		// Unlike the other flags, this one is refreshed every frame by Update.
		return _isCostEntryOK;
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>[mat]アイテム処理用.経験値
	/// </summary>
	//----------------------------------------------------------------------------------------------------
	public void setUseItem(StrengthItem item){
		 // Forwards to main and sub items only; the helper never receives the item.
		 for ( int i = 0; i < _mainPartyItem.Count; i++ )
		{
			_mainPartyItem [i].setUseItem( item );
		}
		for ( int i = 0; i < _subPartyItem.Count; i++ )
		{
			_subPartyItem [i].setUseItem( item );
		}
	}
	/// <summary>[mat]アイテム処理用.経験値
	/// 選択状態リセット
	/// </summary>
	public void resetUseItem(){
		for ( int i = 0; i < _mainPartyItem.Count; i++ )
		{
			_mainPartyItem [i].resetUseItem();
		}
		for ( int i = 0; i < _subPartyItem.Count; i++ )
		{
			_subPartyItem [i].resetUseItem();
		}
	}
	/// <summary>[mat]アイテム処理用.経験値
	/// アイテム使用時の可能確認
	/// </summary>
	public bool isSelectItem(){
		// True if any main or sub item reports a selection; false when both lists are empty.
		bool ret = false;
		for ( int i = 0; i < _mainPartyItem.Count; i++ )
		{
			ret |= _mainPartyItem [i].isSelectItem();
		}
		for ( int i = 0; i < _subPartyItem.Count; i++ )
		{
			ret |= _subPartyItem [i].isSelectItem();
		}
		return ret;
	}
	/// <summary>[mat]アイテム処理用.経験値
	/// アイテム使用時の非選択キャラのグレー表示
	/// </summary>
	public void enableSelectItem(bool flag){
		// When enabled, each item takes one of three states in this order: card at its current max
		// level is disabled, greyed and labelled; item with no icon set is disabled with the label
		// hidden; otherwise it is enabled.
		if(flag)
		{
			for ( int i = 0; i < _mainPartyItem.Count; i++ )
			{
				if(_mainPartyItem [i].getCardInfo() != null && _mainPartyItem[i].getCardInfo().maxlv_now == _mainPartyItem[i].getCardInfo().lv){
					_mainPartyItem [i].setButtonEnable(false);
					_mainPartyItem[i]._charaIconLong.color = _colorGray;
					_mainPartyItem [i]._txtUseItemInfo.text = "LvMAXのため\n使用できません";
					_mainPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(true);
				}else if(!_mainPartyItem [i].isSetCharaIcon()){
					_mainPartyItem [i].setButtonEnable(false);
					_mainPartyItem[i]._charaIconLong.color = new Color(1,1,1,1);
					_mainPartyItem [i]._txtUseItemInfo.text = String.Empty;
					_mainPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(false);
				}else{
					_mainPartyItem [i].setButtonEnable(true);
					_mainPartyItem[i]._charaIconLong.color = new Color(1,1,1,1);
					_mainPartyItem [i]._txtUseItemInfo.text = String.Empty;
					_mainPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(false);
				}
			}
			for ( int i = 0; i < _subPartyItem.Count; i++ )
			{
				if(_subPartyItem [i].getCardInfo() != null && _subPartyItem[i].getCardInfo().maxlv_now == _subPartyItem[i].getCardInfo().lv){
					_subPartyItem [i].setButtonEnable(false);
					_subPartyItem[i]._charaIconLong.color = _colorGray;
					_subPartyItem [i]._txtUseItemInfo.text = "LvMAXのため\n使用できません";
					_subPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(true);
				}else if(!_subPartyItem [i].isSetCharaIcon()){
					_subPartyItem [i].setButtonEnable(false);
					_subPartyItem[i]._charaIconLong.color = new Color(1,1,1,1);
					_subPartyItem [i]._txtUseItemInfo.text = String.Empty;
					_subPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(false);
				}else{
					_subPartyItem [i].setButtonEnable(true);
					_subPartyItem[i]._charaIconLong.color = new Color(1,1,1,1);
					_subPartyItem [i]._txtUseItemInfo.text = String.Empty;
					_subPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(false);
				}
			}
			// The helper is always greyed with its own message, and its button state is not
			// touched.
			_helperItem._charaIconLong.color = _colorGray;
			_helperItem._txtUseItemInfo.text = "助っ人のため\n使用できません";
			_helperItem._txtUseItemInfo.cachedGameObject.SetActive(true);
		}else{
			// When disabled, all colours and labels are restored and every main and sub button is
			// turned off through setButtonEnable(false).
			for ( int i = 0; i < _mainPartyItem.Count; i++ )
			{
				_mainPartyItem [i]._charaIconLong.color = new Color(1,1,1,1);
				_mainPartyItem [i].setButtonEnable(flag);
				_mainPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(false);
			}
			for ( int i = 0; i < _subPartyItem.Count; i++ )
			{
				_subPartyItem [i]._charaIconLong.color = new Color(1,1,1,1);
				_subPartyItem [i].setButtonEnable(flag);
				_subPartyItem [i]._txtUseItemInfo.cachedGameObject.SetActive(false);
			}
			_helperItem._charaIconLong.color = new Color(1,1,1,1);
			_helperItem._txtUseItemInfo.cachedGameObject.SetActive(false);
		}
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>派遣条件確認(パーティコスト)</summary>
	/// <param name="limitData">Limit data.</param>
	/// <param name="partyForm">Party form.</param>
	//----------------------------------------------------------------------------------------------------
	private bool CheckCharaCost ( LimitBattleData limitData, PartyForm partyForm ) {
		// サポーター開放フラグ
		bool					isOpenSkill	= PartyManager.IsSupporterSkillOpen ();

		// Tests each slot on its own: member cost plus supporter sup_cost must not exceed the
		// border. With border 20, a member costing 15 with a supporter costing 6 gives 21 and
		// fails. Empty slots count 0 and pass.
		CardInfo				cardInfo	= null;
		CardInfo				supCardInfo	= null;
		int						cid			= -1;
		int						supCid		= -1;
		charaParameter			charaData	= null;
		charaParameter			supCharaData = null;

		// メンバー
		for ( int mainIdx = 0; mainIdx < Constants.MAX_FIELD_CHARA_NUM; mainIdx++ ) {
			int		cost		= 0;
			cardInfo			= null;
			supCardInfo			= null;
			cid					= -1;
			supCid				= -1;
			charaData			= null;
			supCharaData		= null;

			if ( partyForm.mainForm != null && partyForm.mainForm.Length > mainIdx ) {
				cardInfo	= DataManager.user.player.GetCardInfoByIndex ( partyForm.mainForm [mainIdx] );
				if ( cardInfo != null ) {
					cid			= cardInfo.ID;
					charaData	= DataManager.chara.get ( cid );
					if ( charaData != null ) {
						cost	+= charaData.cost;
					}

					if ( isOpenSkill && partyForm.supMainForm != null && partyForm.supMainForm [mainIdx] > 0 ) {
						supCardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.supMainForm [mainIdx] );
						if ( supCardInfo != null ) {
							supCid		= supCardInfo.ID;
							supCharaData = DataManager.chara.get ( supCid );
							if ( supCharaData != null ) {
								cost	+= supCharaData.sup_cost;
							}
						}
					}
				}
			}

			if ( cost > limitData.param.border ) {
				return	false;
			}
		}

		// サブ
		for ( int subIdx = 0; subIdx < Constants.MAX_SUB_CHARA_NUM; subIdx++ ) {
			int		cost		= 0;
			cardInfo			= null;
			supCardInfo			= null;
			cid					= -1;
			supCid				= -1;
			charaData			= null;
			supCharaData		= null;

			if ( partyForm.subForm != null && partyForm.subForm.Length > subIdx ) {
				cardInfo	= DataManager.user.player.GetCardInfoByIndex ( partyForm.subForm [subIdx] );
				if ( cardInfo != null ) {
					cid			= cardInfo.ID;
					charaData	= DataManager.chara.get ( cid );
					if ( charaData != null ) {
						cost	+= charaData.cost;
					}

					if ( isOpenSkill && partyForm.supSubForm != null && partyForm.supSubForm [subIdx] > 0 ) {
						supCardInfo		= DataManager.user.player.GetCardInfoByIndex ( partyForm.supSubForm [subIdx] );
						if ( supCardInfo != null ) {
							supCid		= supCardInfo.ID;
							supCharaData = DataManager.chara.get ( supCid );
							if ( supCharaData != null ) {
								cost	+= supCharaData.sup_cost;
							}
						}
					}
				}
			}
			if ( cost > limitData.param.border ) {
				return	false;
			}
		}

		return	true;
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>派遣条件確認</summary>
	/// <param name="limitData">Limit data.</param>
	/// <param name="totalCost">Total cost.</param>
	/// <param name="partyList">Party list.</param>
	//----------------------------------------------------------------------------------------------------
	private bool CheckLimitEntry ( LimitBattleData limitData, int totalCost, List<charaParameter> partyList ) {
		// Any category not listed falls through to true. Every member rule passes on an empty
		// party list.
		switch ( limitData.category ) {
		//-----------------------------------------------
		case LimitBattleType.cost:
			// The whole party's cost must not exceed the border.
			if ( totalCost > limitData.param.border ) {
				return false;
			}
			break;
		//-----------------------------------------------
		case LimitBattleType.rarity:
			// With compare set to only, every member must match the rarity exactly; otherwise no
			// member may exceed it.
			for ( int i = 0; i < partyList.Count; i++ ) {
				if ( limitData.param.compare == LimitParamType.only ) {
					// 含む
					if ( partyList [i].rarity != limitData.param.rarity ) {
						return false;
					}
				} else{
					// 以下
					if ( partyList [i].rarity > limitData.param.rarity ) {
						return false;
					}
				}
			}
			break;
		//-----------------------------------------------
		case LimitBattleType.job:
			// Each member's job type must appear in enable_jobs; one unmatched member fails the
			// party.
			bool	isMatch = false;
			for ( int i = 0; i < partyList.Count; i++ ) {
				isMatch = false;
				for ( int j = 0; j < limitData.param.enable_jobs.Length; j++ ) {
					if ( ( int )partyList [i].jobtype == limitData.param.enable_jobs [j] ) {
						isMatch = true;
					}
				}
				if ( !isMatch ) {
					return false;
				}
			}
			break;
		//-----------------------------------------------
		case LimitBattleType.characost:
			// Member cost is compared with the border: it must be equal for only, no more for
			// under, and at least the border for any other compare value.
			for ( int i = 0; i < partyList.Count; i++ ) {
				if ( limitData.param.compare == LimitParamType.only ) {
					// 含む
					if ( partyList [i].cost != limitData.param.border ) {
						return false;
					}
				} else if ( limitData.param.compare == LimitParamType.under ) {
					// 以下
					if ( partyList [i].cost > limitData.param.border ) {
						return false;
					}
				} else{
					// 以上
					if ( partyList [i].cost < limitData.param.border ) {
						return false;
					}
				}
			}
			break;
		//-----------------------------------------------
		case LimitBattleType.home:
			// Each member's home must be one of the allowed homes.
			for ( int i = 0; i < partyList.Count; i++ ) {
				bool	match = false;
				for ( int j = 0; j < limitData.param.home.Length; j++ ) {
					if ( partyList [i].home == limitData.param.home [j] ) {
						match = true;
					}
				}

				if ( !match ) {
					return false;
				}
			}
			break;
		}

		return	true;
	}

	//----------------------------------------------------------------------------------------------------
	/// <summary>PowerUp情報の表示をＯＮＯＦＦ</summary>
	//----------------------------------------------------------------------------------------------------
	public void setDispExpUpInfo(bool flag){
		// Forwards to main and sub items only; the helper item is not changed.
		for ( int mainIdx = 0; mainIdx < _mainPartyItem.Count; mainIdx++ ) {
			_mainPartyItem [mainIdx].setDispExpUpInfo(flag);
		}

		for ( int subIdx = 0; subIdx < _subPartyItem.Count; subIdx++ ) {
			_subPartyItem [subIdx].setDispExpUpInfo(flag);
		}
	}
}
