/*
 * Keeps a working copy of every party form and edits it through a change target, a list item
 * naming one slot. Member edits compact the form so members fill the front slots, and supporters
 * move with them. It also keeps the compose or sell choice per card index, and the lock and weapon
 * changes measured against a snapshot taken at construction. List getters build MemberData from
 * the player's cards in MakeList, then filter and stable-sort them; the last list built is kept so
 * that selection changes show on it. Filter and sort settings sit in static arrays per list type,
 * are made lazily by InitSortType and are mirrored to PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// パーティ編成とカード一覧（合成・売却・探索・錬金の選択）を管理する.
/// 編成は作業用の写しを持ち、保存（DataAccessor.setParties）までユーザーデータを変えない.
/// 一覧の並び替え・絞り込みの設定は一覧の種類ごとに PlayerPrefs に保存する.
/// </summary>
public class PartyManager
{
	/// <summary>
	/// カード一覧の種類. 値は設定配列の添字（Supporter は 8）.
	/// </summary>
	public enum ListType
	{
		/// <summary>
		/// Each value's number indexes _filterNames and the static setting arrays, so a new value
		/// needs a name at the same position.
		/// </summary>
		Party_Select,
		Party_Other,
		Compose_Base,
		Compose_Resource,
		Selling,
		CheckSelling,
		PresentBoxSelling,
		Material_Seacher,
		Supporter,
		Alchemy,
		Max
	}

	/// <summary>
	/// 並び順. 値は並び替えボタンの並び順、TypeNum 以上はボタンの無い並び.
	/// </summary>
	public enum SortType
	{
		Default,
		GetOrder,
		Rarity_High,
		Rarity_Low,
		Lv_High,
		Lv_Low,
		Atk_High,
		HP_High,
		Cost_High,
		Cost_Low,
		Name,
		Total_Evaluation,
		/// <summary>
		/// Orders cards by how many copies of the same card ID the list holds, most first.
		/// </summary>
		CardNum,
		TypeNum,
		Max
	}

	/// <summary>
	/// 絞り込みボタン. 0から6がカードの種別（BaseFilterNum個）、続いて職業、レア度、武器種.
	/// レア度５は職業の終わり、武器種の先頭はレア度の終わりと同じ位置になる.
	/// </summary>
	public enum FilterType
	{
		/// <summary>
		/// The numbers also index _filterTypeTxt: 0-6 card kinds, 7-11 jobs, 12-16 rarities, 17-25
		/// weapon kinds and 26 NoKizuna, 27 labels in all.
		/// </summary>
		Chara,
		Reinforce,
		LimitBreak,
		Weapon,
		NotSatori,
		Guild,
		Kizuna,
		BaseFilterNum,
		Job_Warrior = BaseFilterNum,
		Job_Archer,
		Job_Wizard,
		Job_Healer,
		Job_Shield,
		FilterType_JobEnd,
		Rarity_5 = FilterType_JobEnd,
		Rarity_4,
		Rarity_3,
		Rarity_2,
		Rarity_1,
		FilterType_RarityEnd,
		Weapon_Type0 = FilterType_RarityEnd,
		Weapon_Type1,
		Weapon_Type2,
		Weapon_Type3,
		Weapon_Type4,
		Weapon_Type5,
		Weapon_Type6,
		Weapon_Type7,
		Weapon_Type8,
		/// <summary>
		/// Although it is placed after the weapon kinds, FilterGroup puts it in the card-kind
		/// group, so it is ORed with Chara through Kizuna.
		/// </summary>
		NoKizuna,
		Max
	}

	/// <summary>
	/// Decides how a filter index list is read: Normal as FilterType buttons, Voice and Illust as
	/// positions in the name lists. The home list applies only under Normal and Home.
	/// </summary>
	public enum FilterCategoryType
	{
		Filter_Normal,
		Filter_Voice,
		Filter_Illust,
		Filter_Home,
	}

	/// <summary>
	/// サポーター一覧のドラムロールの絞り込み.
	/// </summary>
	public enum SupportFilterType
	{
		ALL,
		SAME_JOB,
		SAME_HOME,
		Max
	}

	public enum SupportSortType
	{
		Total_Evaluation,
		Atk_High,
		HP_High,
		COST_DESC,
		Max
	}

	public enum CharacterType
	{
		None,
		Party,
		Sub,
		SP,
		/// <summary>
		/// Has the same value as Party, so both names compare equal.
		/// </summary>
		Member = Party,
	}

	public enum ComposeType
	{
		None,
		Base,
		Resource,
		Sell,
	}

	public enum PartyType
	{
		Normal,
		Conquest,
		/// <summary>
		/// These aliases share values with Normal and Conquest, so casting to int gives the same
		/// party-name key.
		/// </summary>
		MISSION = Normal,
		CONQUEST = Conquest,
	}

	/// <summary>
	/// 一覧・編成の１枚分.
	/// 編成から取り出したものは編成の枠を覚えていて、SetSupporter で編成のサポーターも変わる.
	/// </summary>
	public class MemberData
	{
		public CardInfo _cardInfo;
		public CharacterType _type;
		public ComposeType _composeType = ComposeType.None;
		public string _cardName = string.Empty;
		public charaParameter _charaParam;
		public charaLimitBreakParam _cLBParam;
		/// <summary>
		/// Stays -1 unless SetSupporter resolves the index to an owned card.
		/// </summary>
		public long _supporterCardIdx = -1;
		public int _supporterCharaId = 0;

		/// <summary>
		/// Stays null for members not taken from a form, which turns off the write-back.
		/// </summary>
		private long[] _supForm = null;		// サポーターを書き戻す編成の配列
		private int _supSlot = -1;

		/// <summary>
		/// Only the five handled card types get a name and parameters; any other type keeps an
		/// empty name.
		/// </summary>
		public MemberData(CardInfo card, CharacterType type, long supporterIdx)
		{
			_cardInfo = card;
			_type = type;
			if (card != null) {
				switch (card.type) {
				case CardType.Chara:
					_charaParam = DataManager.chara.get(card.ID);
					if (_charaParam != null) { _cardName = _charaParam.name; }
					break;
				case CardType.CharaReinforce: {
						charaReinParam rein = DataManager.chara.getReinforce(card.ID);
						if (rein != null) { _cardName = rein.name; }
					}
					break;
				case CardType.CharaLimitBreak:
					_cLBParam = DataManager.chara.getLimitBreak(card.ID);
					if (_cLBParam != null) { _cardName = _cLBParam.name; }
					break;
				case CardType.WeaponEvolve: {
						weaponEvolve ev = DataManager.weapon.getEvolve(card.ID);
						if (ev != null) { _cardName = ev.name; }
					}
					break;
				case CardType.WeaponReinforce: {
						weaponReinforce rf = DataManager.weapon.getReinforce(card.ID);
						if (rf != null) { _cardName = rf.name; }
					}
					break;
				}
			}
			// Runs before BindSupporterSlot, so building a member never writes into a form.
			SetSupporter(supporterIdx);
		}

		/// <summary>
		/// GetMembers and GetLeaderData bind the working form's supporter array here, so later
		/// SetSupporter calls edit the party in place.
		/// </summary>
		internal void BindSupporterSlot(long[] supForm, int slot)
		{
			_supForm = supForm;
			_supSlot = slot;
		}

		/// <summary>
		/// サポーターのカードを設定する. 0以下で解除
		/// </summary>
		public void SetSupporter(long cardIdx)
		{
			// An index of 0 or below, or one no card has, clears the supporter: the fields fall
			// back to -1 and 0, and -1 is written back.
			CardInfo sup = (cardIdx > 0) ? DataManager.user.player.GetCardInfoByIndex(cardIdx) : null;
			_supporterCardIdx = (sup != null) ? cardIdx : -1;
			_supporterCharaId = (sup != null) ? sup.ID : 0;
			// The range check lets an unbound member, whose slot is -1, skip the write.
			if (_supForm != null && _supSlot >= 0 && _supSlot < _supForm.Length) {
				_supForm[_supSlot] = _supporterCardIdx;
			}
		}

		public int GetRarity()
		{
			return (_cardInfo != null) ? _cardInfo.rarity : 0;
		}
	}

	//=====================================================================
	// 設定

	public static int _maxPartySetNum = 10;				// 編成の数
	/// <summary>
	/// The minimum level a card needs to count as a supporter, both for the stat bonus and in
	/// ResetSupporterMember.
	/// </summary>
	public static int _supporterReqLv = 40;				// サポーターになれるキャラクターのレベル
	/// <summary>
	/// GetPartyName indexes this directly, so party indexes must stay within 0-9.
	/// </summary>
	public static readonly string[] _noStr = { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10" };

	// 一覧の種類ごとの保存名（PlayerPrefsのキー）
	public static readonly string[] _filterNames = {
		"PartySelect", "PartyOther", "ComposeBase", "ComposeResource", "Selling",
		"CheckSelling", "PresentBoxSelling", "MaterialSearcher", "Supporter", "Alchemy",
	};

	public static readonly string[] _filterTypeTxt = {
		"キャラ", "強化素材", "限界突破", "武器", "未覚醒", "ギルド", "絆あり",
		"戦士", "弓使い", "魔法使い", "僧侶", "騎士",
		"★5", "★4", "★3", "★2", "★1",
		"斬", "打", "突", "弓", "魔", "聖", "拳", "銃", "槍",
		"絆なし",
	};

	/// <summary>
	/// The positions are the codes GetSupporterList reads: 0 same home, 1 same job, 2 kizuna, 3-7
	/// the jobs in _filterJob order.
	/// </summary>
	public static readonly string[] _supportFilterTypeTxt = {
		"同所属", "同職業", "絆あり", "戦士", "弓使い", "魔法使い", "僧侶", "騎士",
	};
	/// <summary>
	/// Labels in SupportFilterType order.
	/// </summary>
	public static readonly string[] _supFilterTxt = { "全て", "同職業", "同所属" };
	/// <summary>
	/// Labels in SupportSortType order.
	/// </summary>
	public static readonly string[] _supSortTxt = { "総合評価順", "攻撃力順", "HP順", "コスト順" };

	// 一覧の種類ごとの絞り込み・並び順（InitSortTypeで初期化、Load/Saveで更新）
	public static FilterCategoryType[] _cardFilterCategory = null;
	/// <summary>
	/// FilterType numbers or name-list positions, depending on the list type's category.
	/// </summary>
	public static List<int>[] _cardFilterIdx = null;
	public static List<int>[] _cardFilterHomeIdx = null;
	/// <summary>
	/// The saved voice or illustrator names; their positions in _cardFilterIdx are worked out again
	/// from the current name lists.
	/// </summary>
	public static List<string>[] _cardFilterTxt = null;
	public static SortType[] _cardSortType = null;

	/// <summary>
	/// A static flag, so it holds across PartyManager instances until ResetSortWeaponChanged clears
	/// it.
	/// </summary>
	private static bool _sortWeaponChanged = false;
	/// <summary>
	/// Static and shared by all instances; GetSupporterList takes the target's home and job from it
	/// for the same-home and same-job codes.
	/// </summary>
	private static MemberData _supportTarget = null;

	// 武器種の絞り込みボタン順の WeaponKind
	private static readonly WeaponKind[] _filterWeaponKind = {
		WeaponKind.SWORD, WeaponKind.AXE, WeaponKind.MACE, WeaponKind.BOW, WeaponKind.EVIL,
		WeaponKind.HOLY, WeaponKind.FIST, WeaponKind.GUN, WeaponKind.RIFLE,
	};
	/// <summary>
	/// The index is the job button minus Job_Warrior, or the supporter filter code minus 3.
	/// </summary>
	private static readonly JOB_TYPE[] _filterJob = {
		JOB_TYPE.WARRIOR, JOB_TYPE.ARCHERY, JOB_TYPE.WIZARD, JOB_TYPE.HEALER, JOB_TYPE.SHIELD,
	};

	//=====================================================================
	// 状態

	private bool _isConquest;
	private PartyForm[] _forms;					// 作業用の編成
	/// <summary>
	/// Index into _forms; it differs from the saved one after ResetMainPartyList, which
	/// IsFormationChanged detects.
	/// </summary>
	private int _mainPartyIdx;
	/// <summary>
	/// The slot that PutCard and RemoveFromParty edit is found from this item's party position and
	/// character type.
	/// </summary>
	private CardListItem _changeTarget = null;
	/// <summary>
	/// Set by each put or remove attempt, including ones that fail.
	/// </summary>
	private CardListItem _preChangeTarget = null;
	/// <summary>
	/// Maps card index to its choice; None is never stored, since choosing None removes the key.
	/// </summary>
	private Dictionary<long, ComposeType> _composeState = new Dictionary<long, ComposeType>();
	private List<MemberData> _listed = new List<MemberData>();	// 最後に作った一覧(選択状態を映す)
	private HashSet<long> _lockedCards = new HashSet<long>();	// 最後に保存したロック状態
	/// <summary>
	/// Maps card index to the chosen weapon; a later call for the same card overwrites the earlier
	/// one.
	/// </summary>
	private Dictionary<long, int> _weaponChange = new Dictionary<long, int>();
	/// <summary>
	/// Holds only cards whose weapon lock was changed; other cards take their current lock in
	/// makeChangeWeaponForm.
	/// </summary>
	private Dictionary<long, int> _weaponLockChange = new Dictionary<long, int>();
	private List<string> _voiceList = new List<string>();
	private List<string> _illustList = new List<string>();
	private List<int> _homeList = new List<int>();
	/// <summary>
	/// The three change flags are set by edits and cleared only by their ClearChangedFlg methods.
	/// </summary>
	private bool _changedParty = false;
	private bool _changedOther = false;
	private bool _changedSupporter = false;

	/// <summary>
	/// Filled by IsLockMemberChanged with the cards locked since the snapshot.
	/// </summary>
	public long[] setLocked = null;
	public long[] setUnlocked = null;

	public PartyManager(bool isConquest)
	{
		_isConquest = isConquest;
		PartyForm[] src = isConquest ? DataManager.conquest.forms : DataManager.user.player.forms;
		_forms = new PartyForm[_maxPartySetNum];
		for (int i = 0; i < _forms.Length; i++) {
			// A missing form, or one without mainForm, becomes an empty form, so all
			// _maxPartySetNum slots can be edited.
			PartyForm form = (src != null && i < src.Length && src[i] != null && src[i].mainForm != null) ? src[i] : null;
			_forms[i] = (form != null) ? form.DeepCopy() : EmptyForm();
		}
		// Conquest forms and the normal player forms each have their own current-party index.
		_mainPartyIdx = isConquest ? DataManager.conquest.CurrentPartyIdx() : DataManager.user.player.nowFormIdx;
		// Takes the lock snapshot that IsLockMemberChanged compares against.
		GetCurLockedCards();
	}

	private static PartyForm EmptyForm()
	{
		PartyForm form = new PartyForm();
		// -1 marks an empty slot. Four main and two sub slots, each matched by a supporter slot at
		// the same position.
		form.mainForm = new long[] { -1, -1, -1, -1 };
		form.subForm = new long[] { -1, -1 };
		form.supMainForm = new long[] { -1, -1, -1, -1 };
		form.supSubForm = new long[] { -1, -1 };
		return form;
	}

	public int MainPartyIdx {
		get { return _mainPartyIdx; }
	}

	/// <summary>
	/// 保存する編成
	/// </summary>
	public PartyForm[] setForm {
		get { return _forms; }
	}

	//=====================================================================
	// 設定（静的）

	public static string GetPartyName(PartyType type, int index)
	{
		// For example, type Conquest with index 2 reads the key "PartyName1_2", with a default
		// made from _noStr[2], "03".
		string def = "パーティ" + _noStr[index];
		return PlayerPrefs.GetString("PartyName" + (int)type + "_" + index, def);
	}

	public static void SetPartyName(PartyType type, int index, string name)
	{
		PlayerPrefs.SetString("PartyName" + (int)type + "_" + index, name);
	}

	/// <summary>
	/// 絆（サポーター）機能が開放されているか. チュートリアル中は開放されない
	/// </summary>
	public static bool IsSupporterSkillOpen(bool checkTutorial = true)
	{
		// Passing false skips the tutorial check, and then the method returns true.
		if (checkTutorial && SequenceManager.IsTutorial()) {
			return false;
		}
		return true;
	}

	public static void SetSupportTarget(MemberData target)
	{
		_supportTarget = target;
	}

	public static MemberData GetSupporterTarget()
	{
		return _supportTarget;
	}

	/// <summary>
	/// サポーターによる攻撃力・HPの上昇率(%). レベルが _supporterReqLv 未満なら上がらない.
	/// レベル１につき0.1%、所属が同じなら倍.
	/// </summary>
	public static void GetSupParaUpRate(CardInfo supporter, bool sameHome, out float atkRate, out float hpRate)
	{
		// Example: level 50 with the same home gives 50 * 0.1 * 2 = 10 for both rates; level 39
		// stays 0, because 40 is required.
		atkRate = 0f;
		hpRate = 0f;
		if (supporter == null || supporter.lv < _supporterReqLv) {
			return;
		}
		float rate = supporter.lv * 0.1f * (sameHome ? 2f : 1f);
		atkRate = rate;
		hpRate = rate;
	}

	/// <summary>
	/// 一覧の種類ごとの設定を既定値に戻す
	/// </summary>
	public static void InitSortType()
	{
		// One entry per ListType, ten in all, indexed by the enum value.
		int num = (int)ListType.Max;
		_cardFilterCategory = new FilterCategoryType[num];
		_cardFilterIdx = new List<int>[num];
		_cardFilterHomeIdx = new List<int>[num];
		_cardFilterTxt = new List<string>[num];
		_cardSortType = new SortType[num];
		for (int i = 0; i < num; i++) {
			_cardFilterCategory[i] = FilterCategoryType.Filter_Normal;
			_cardFilterIdx[i] = new List<int>();
			_cardFilterHomeIdx[i] = new List<int>();
			_cardFilterTxt[i] = new List<string>();
			_cardSortType[i] = SortType.Default;
		}
	}

	public static void SetSortWeaponChanged()
	{
		_sortWeaponChanged = true;
	}

	public static bool IsSortWeaponChanged()
	{
		return _sortWeaponChanged;
	}

	public static void ResetSortWeaponChanged()
	{
		_sortWeaponChanged = false;
	}

	/// <summary>
	/// 限界突破カードがベースのキャラクターに使えるか.
	/// 対象キャラクターの指定があればその中に、無ければ職業が合えば使える. レアガチャ限定ならその対象のみ
	/// </summary>
	public static bool IsMatchLimitBreakCard(CardInfo baseCard, charaLimitBreakParam lbParam)
	{
		if (baseCard == null || lbParam == null) {
			return false;
		}
		// A card limited to the rare gacha must match that target before any other rule is
		// checked.
		if (!lbParam.IsMatchRareGacha(baseCard.ID)) {
			return false;
		}
		// cid entries of 0 or below are unused. If any real cid exists, only those IDs match; job
		// matching is used only when there is none.
		bool hasCid = false;
		foreach (int cid in lbParam.cid) {
			if (cid <= 0) { continue; }
			hasCid = true;
			if (cid == baseCard.ID) { return true; }
		}
		if (hasCid) {
			return false;
		}
		charaParameter chara = DataManager.chara.get(baseCard.ID);
		// ALMIGHTY limit-break cards match any job; a base card with no character parameters never
		// matches.
		return chara != null && (lbParam.jobtype == JOB_TYPE.ALMIGHTY || lbParam.jobtype == chara.jobtype);
	}

	//=====================================================================
	// 並び替え・絞り込みの保存

	private static string PrefKey(ListType type, bool isConquest, string name)
	{
		// Example: Selling in conquest with name "Sort" gives "ConquestSellingSort"; without
		// conquest the prefix is left out.
		return (isConquest ? "Conquest" : string.Empty) + _filterNames[(int)type] + name;
	}

	private static string JoinList<T>(List<T> list)
	{
		string str = string.Empty;
		if (list != null) {
			// Each value carries a leading comma, so [3, 5] becomes ",3,5"; SplitIntList drops the
			// empty first part.
			foreach (T v in list) { str += "," + v; }
		}
		return str;
	}

	private static List<int> SplitIntList(string str)
	{
		List<int> list = new List<int>();
		// Empty parts and non-numbers are dropped, so a damaged string gives a shorter list rather
		// than an error.
		foreach (string s in str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
			int v;
			if (int.TryParse(s, out v)) { list.Add(v); }
		}
		return list;
	}

	public void SaveCardSortType(ListType type, bool isConquest, SortType sort)
	{
		// The static arrays are made on first use, so these methods work before InitSortType has
		// been called.
		if (_cardSortType == null) { InitSortType(); }
		_cardSortType[(int)type] = sort;
		PlayerPrefs.SetInt(PrefKey(type, isConquest, "Sort"), (int)sort);
	}

	public SortType LoadCardSortType(ListType type, bool isConquest)
	{
		if (_cardSortType == null) { InitSortType(); }
		// With no saved value the order is Default.
		SortType sort = (SortType)PlayerPrefs.GetInt(PrefKey(type, isConquest, "Sort"), (int)SortType.Default);
		_cardSortType[(int)type] = sort;
		return sort;
	}

	/// <summary>
	/// 絞り込みボタン・所属の選択を保存する
	/// </summary>
	public void SaveCardFilterList(ListType type, bool isConquest, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		if (_cardFilterIdx == null) { InitSortType(); }
		_cardFilterCategory[(int)type] = category;
		// Copies are stored, so later changes to the caller's lists do not reach the saved
		// settings.
		_cardFilterIdx[(int)type] = (filter != null) ? new List<int>(filter) : new List<int>();
		_cardFilterHomeIdx[(int)type] = (filterHome != null) ? new List<int>(filterHome) : new List<int>();
		_cardFilterTxt[(int)type] = new List<string>();
		PlayerPrefs.SetInt(PrefKey(type, isConquest, "Category"), (int)category);
		PlayerPrefs.SetString(PrefKey(type, isConquest, "Filter"), JoinList(filter));
		PlayerPrefs.SetString(PrefKey(type, isConquest, "Home"), JoinList(filterHome));
		// The text key from a previous name-based save is removed, leaving only the keys of this
		// form of filter.
		PlayerPrefs.DeleteKey(PrefKey(type, isConquest, "Text"));
	}

	public void SaveCardFilterList(ListType type, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		// The conquest flag is taken from SeqParty._isConquestParty.
		SaveCardFilterList(type, SeqParty._isConquestParty, category, filter, filterHome);
	}

	/// <summary>
	/// 声優・イラストレーターの選択を名前で保存する
	/// </summary>
	public void SaveCardFilterList(ListType type, bool isConquest, FilterCategoryType category, List<string> filterTxt)
	{
		if (_cardFilterIdx == null) { InitSortType(); }
		_cardFilterCategory[(int)type] = category;
		_cardFilterTxt[(int)type] = (filterTxt != null) ? new List<string>(filterTxt) : new List<string>();
		// The positions come from the current _voiceList or _illustList, so a name missing from
		// them gets no index but stays in _cardFilterTxt.
		_cardFilterIdx[(int)type] = TextToIndex(category, _cardFilterTxt[(int)type]);
		_cardFilterHomeIdx[(int)type] = new List<int>();
		PlayerPrefs.SetInt(PrefKey(type, isConquest, "Category"), (int)category);
		// Names are joined with tabs, since names could contain commas.
		PlayerPrefs.SetString(PrefKey(type, isConquest, "Text"), string.Join("\t", _cardFilterTxt[(int)type].ToArray()));
		PlayerPrefs.DeleteKey(PrefKey(type, isConquest, "Filter"));
		PlayerPrefs.DeleteKey(PrefKey(type, isConquest, "Home"));
	}

	/// <summary>
	/// 保存した絞り込みを読み込む. 声優・イラストレーターは今の一覧での番号にして返す
	/// </summary>
	public List<int> LoadCardFilterList(ListType type, bool isConquest)
	{
		if (_cardFilterIdx == null) { InitSortType(); }
		// With nothing saved, category 0 (Filter_Normal) is used.
		FilterCategoryType category = (FilterCategoryType)PlayerPrefs.GetInt(PrefKey(type, isConquest, "Category"), 0);
		_cardFilterCategory[(int)type] = category;
		if (category == FilterCategoryType.Filter_Voice || category == FilterCategoryType.Filter_Illust) {
			string txt = PlayerPrefs.GetString(PrefKey(type, isConquest, "Text"), string.Empty);
			_cardFilterTxt[(int)type] = new List<string>(txt.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries));
			// CreateVoiceActorList or CreateGraphicDesignerList must have run first; otherwise
			// every saved name is dropped from the index list.
			_cardFilterIdx[(int)type] = TextToIndex(category, _cardFilterTxt[(int)type]);
		}
		else {
			_cardFilterTxt[(int)type] = new List<string>();
			_cardFilterIdx[(int)type] = SplitIntList(PlayerPrefs.GetString(PrefKey(type, isConquest, "Filter"), string.Empty));
		}
		return _cardFilterIdx[(int)type];
	}

	public List<int> LoadCardFilterHomeList(ListType type, bool isConquest)
	{
		if (_cardFilterHomeIdx == null) { InitSortType(); }
		// The home list is saved only by the button form of SaveCardFilterList; otherwise this
		// gives an empty list.
		_cardFilterHomeIdx[(int)type] = SplitIntList(PlayerPrefs.GetString(PrefKey(type, isConquest, "Home"), string.Empty));
		return _cardFilterHomeIdx[(int)type];
	}

	private List<int> TextToIndex(FilterCategoryType category, List<string> names)
	{
		List<string> src = (category == FilterCategoryType.Filter_Voice) ? _voiceList : _illustList;
		List<int> result = new List<int>();
		foreach (string name in names) {
			// Example: with _voiceList ["A", "B"], the names ["B", "X"] give [1]; the unknown "X"
			// is skipped.
			int idx = src.IndexOf(name);
			if (idx >= 0) { result.Add(idx); }
		}
		return result;
	}

	//=====================================================================
	// 声優・イラストレーター・所属の一覧

	public void CreateVoiceActorList(ref List<MemberData> cards)
	{
		_voiceList = CollectNames(cards, true);
	}

	public void CreateGraphicDesignerList(ref List<MemberData> cards)
	{
		_illustList = CollectNames(cards, false);
	}

	public void CreateCharaHomeList(ref List<MemberData> cards)
	{
		_homeList = new List<int>();
		foreach (MemberData m in cards) {
			if (m._charaParam != null && !_homeList.Contains(m._charaParam.home)) {
				_homeList.Add(m._charaParam.home);
			}
		}
		_homeList.Sort();
	}

	private static List<string> CollectNames(List<MemberData> cards, bool voice)
	{
		List<string> list = new List<string>();
		if (cards == null) { return list; }
		foreach (MemberData m in cards) {
			if (m._charaParam == null) { continue; }
			string name = voice ? m._charaParam.voice_artist : m._charaParam.illustrator;
			// Null, empty and repeated names are skipped, and the list is sorted ordinally, so the
			// same cards always give the same positions.
			if (!string.IsNullOrEmpty(name) && !list.Contains(name)) {
				list.Add(name);
			}
		}
		list.Sort(StringComparer.Ordinal);
		return list;
	}

	public List<string> GetVoiceActorList()
	{
		return _voiceList;
	}

	public List<string> GetGraphicDesignerList()
	{
		return _illustList;
	}

	//=====================================================================
	// 一覧

	private List<MemberData> MakeList(int partyIdx, Predicate<CardInfo> match)
	{
		List<MemberData> list = new List<MemberData>();
		CardInfo[] cards = DataManager.user.player.card;
		if (cards == null) { return list; }
		foreach (CardInfo card in cards) {
			if (card == null || (match != null && !match(card))) { continue; }
			// With a negative partyIdx every card is typed None; otherwise party membership comes
			// from the working form.
			CharacterType type = (partyIdx >= 0) ? GetCharaType(partyIdx, card.idx) : CharacterType.None;
			MemberData m = new MemberData(card, type, -1);
			ComposeType ct;
			// The compose or sell choice is carried over, so rebuilding a list keeps the selection
			// marks.
			if (_composeState.TryGetValue(card.idx, out ct)) { m._composeType = ct; }
			list.Add(m);
		}
		// Each list build replaces _listed, including the supporter list, and ChangeTypeCompose
		// updates only this last list.
		_listed = list;
		return list;
	}

	/// <summary>
	/// 絞り込んで並べる
	/// </summary>
	private List<MemberData> FilterSort(List<MemberData> list, SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		// Filtering runs first, so sorting works only on the cards left.
		List<MemberData> result = list.FindAll(m => IsMatchFilter(m, category, filter, filterHome));
		SortList(result, sort);
		return result;
	}

	/// <summary>
	/// 絞り込みに合うか. 同じ種類（カード種別・職業・レア度・武器種）のボタンはどれか、種類同士は全てに合うこと
	/// </summary>
	private bool IsMatchFilter(MemberData m, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		charaParameter chara = m._charaParam;
		// The home filter applies only under Normal and Home; a card without character parameters
		// fails it.
		if (filterHome != null && filterHome.Count > 0 && (category == FilterCategoryType.Filter_Normal || category == FilterCategoryType.Filter_Home)) {
			if (chara == null || !filterHome.Contains(chara.home)) { return false; }
		}
		if (filter == null || filter.Count == 0) {
			return true;
		}
		switch (category) {
		case FilterCategoryType.Filter_Voice:
		case FilterCategoryType.Filter_Illust: {
				if (chara == null) { return false; }
				List<string> names = (category == FilterCategoryType.Filter_Voice) ? _voiceList : _illustList;
				string name = (category == FilterCategoryType.Filter_Voice) ? chara.voice_artist : chara.illustrator;
				foreach (int idx in filter) {
					// An index outside the current name list is ignored, so indexes saved against
					// an older list cannot match anything.
					if (idx >= 0 && idx < names.Count && names[idx] == name) { return true; }
				}
				return false;
			}
		case FilterCategoryType.Filter_Normal:
			// Buttons in one group are ORed and groups are ANDed. Example: Chara, Weapon and
			// Job_Archer keep cards that are (Chara or Weapon) and (Archer or Almighty).
			bool[] groupUsed = new bool[4];
			bool[] groupHit = new bool[4];
			foreach (int idx in filter) {
				int group = FilterGroup((FilterType)idx);
				// Max or larger values fall in no group and are ignored.
				if (group < 0) { continue; }
				groupUsed[group] = true;
				groupHit[group] |= IsMatchFilterType(m, (FilterType)idx);
			}
			for (int g = 0; g < groupUsed.Length; g++) {
				if (groupUsed[g] && !groupHit[g]) { return false; }
			}
			return true;
		}
		// The Home category has no buttons of its own here; it passes once the home check above is
		// met.
		return true;
	}

	private static int FilterGroup(FilterType type)
	{
		if (type < FilterType.BaseFilterNum || type == FilterType.NoKizuna) { return 0; }
		if (type < FilterType.FilterType_JobEnd) { return 1; }
		if (type < FilterType.FilterType_RarityEnd) { return 2; }
		if (type < FilterType.NoKizuna) { return 3; }
		return -1;
	}

	private static bool IsMatchFilterType(MemberData m, FilterType type)
	{
		CardInfo card = m._cardInfo;
		charaParameter chara = m._charaParam;
		switch (type) {
		case FilterType.Chara:		return card.type == CardType.Chara;
		case FilterType.Reinforce:	return card.type == CardType.CharaReinforce;
		case FilterType.LimitBreak:	return card.type == CardType.CharaLimitBreak;
		case FilterType.Weapon:		return card.type == CardType.WeaponEvolve || card.type == CardType.WeaponReinforce;
		// Keeps cards whose limit break has not reached the character's limit; cards without
		// character parameters never match.
		case FilterType.NotSatori:	return chara != null && card.limit_break < chara.limit_break;
		case FilterType.Guild:		return chara != null && chara.home > 0;
		case FilterType.Kizuna:		return chara != null && chara.sup1 > 0;
		case FilterType.NoKizuna:	return chara != null && chara.sup1 <= 0;
		}
		if (type < FilterType.FilterType_JobEnd) {
			JOB_TYPE job = _filterJob[type - FilterType.Job_Warrior];
			// ALMIGHTY cards match every job button.
			return GetJob(m) == job || GetJob(m) == JOB_TYPE.ALMIGHTY;
		}
		if (type < FilterType.FilterType_RarityEnd) {
			// Example: Rarity_4 is 13, so it tests rarity 5 - (13 - 12) = 4.
			return m.GetRarity() == 5 - (type - FilterType.Rarity_5);
		}
		// Example: Weapon_Type2 is 19, index 2, so it matches MACE; kind ALL matches every weapon
		// button.
		WeaponKind kind = _filterWeaponKind[type - FilterType.Weapon_Type0];
		int weaponType = GetWeaponKind(card);
		return weaponType == (int)kind || weaponType == (int)WeaponKind.ALL;
	}

	private static JOB_TYPE GetJob(MemberData m)
	{
		// Falls back through limit-break and reinforce parameters; MAX is not in _filterJob, so
		// such cards match no job button.
		if (m._charaParam != null) { return m._charaParam.jobtype; }
		if (m._cLBParam != null) { return m._cLBParam.jobtype; }
		if (m._cardInfo.type == CardType.CharaReinforce) {
			charaReinParam rein = DataManager.chara.getReinforce(m._cardInfo.ID);
			if (rein != null) { return rein.jobtype; }
		}
		return JOB_TYPE.MAX;
	}

	private static int GetWeaponKind(CardInfo card)
	{
		// A character card is judged by its equipped weapon; any other type gives -1 and matches
		// no weapon button.
		if (card.type == CardType.Chara) {
			weaponParameter wp = DataManager.weapon.get(card.weaponid);
			return (wp != null) ? (int)wp.type : -1;
		}
		if (card.type == CardType.WeaponReinforce) {
			weaponReinforce rf = DataManager.weapon.getReinforce(card.ID);
			return (rf != null) ? (int)rf.type : -1;
		}
		return -1;
	}

	private static int GetCost(MemberData m)
	{
		// Non-character cards cost 0, so the cost sorts put them last (Cost_High) or first
		// (Cost_Low).
		return (m._charaParam != null) ? m._charaParam.cost : 0;
	}

	/// <summary>
	/// 並び替え. 同じ値なら入手の新しい順. Max は並べ替えない
	/// </summary>
	private void SortList(List<MemberData> list, SortType sort)
	{
		if (sort == SortType.Max) {
			return;
		}
		Dictionary<int, int> num = null;
		// Counts copies per card ID. Example: three cards of ID 7 and one of ID 3 put all ID 7
		// cards first, then those with fewer copies.
		if (sort == SortType.CardNum) {
			num = new Dictionary<int, int>();
			foreach (MemberData m in list) {
				int n;
				num.TryGetValue(m._cardInfo.ID, out n);
				num[m._cardInfo.ID] = n + 1;
			}
		}
		Comparison<MemberData> cmp = (a, b) => {
			CardInfo ca = a._cardInfo;
			CardInfo cb = b._cardInfo;
			int r = 0;
			switch (sort) {
			case SortType.Default:
				// Default is rarity high to low, then ID ascending, then level high to low.
				r = cb.rarity.CompareTo(ca.rarity);
				if (r == 0) { r = ca.ID.CompareTo(cb.ID); }
				if (r == 0) { r = cb.lv.CompareTo(ca.lv); }
				break;
			case SortType.Rarity_High:	r = cb.rarity.CompareTo(ca.rarity); break;
			case SortType.Rarity_Low:	r = ca.rarity.CompareTo(cb.rarity); break;
			case SortType.Lv_High:		r = cb.lv.CompareTo(ca.lv); break;
			case SortType.Lv_Low:		r = ca.lv.CompareTo(cb.lv); break;
			case SortType.Atk_High:		r = cb.ATK.CompareTo(ca.ATK); break;
			case SortType.HP_High:		r = cb.HP.CompareTo(ca.HP); break;
			case SortType.Cost_High:	r = GetCost(b).CompareTo(GetCost(a)); break;
			case SortType.Cost_Low:		r = GetCost(a).CompareTo(GetCost(b)); break;
			case SortType.Name:			r = string.CompareOrdinal(a._cardName, b._cardName); break;
			case SortType.Total_Evaluation: r = (cb.ATK + cb.HP).CompareTo(ca.ATK + ca.HP); break;
			case SortType.CardNum:
				r = num[cb.ID].CompareTo(num[ca.ID]);
				if (r == 0) { r = ca.ID.CompareTo(cb.ID); }
				break;
			}
			// Falls back to card index, higher first, so no two distinct cards tie.
			return (r != 0) ? r : cb.idx.CompareTo(ca.idx);
		};
		StableSort(list, cmp);
	}

	/// <summary>
	/// 同じ順位なら元の順を保つ並び替え
	/// </summary>
	private static void StableSort(List<MemberData> list, Comparison<MemberData> cmp)
	{
		// Array.Sort is not stable, so each item's first position is the last key that breaks
		// ties.
		MemberData[] array = list.ToArray();
		int[] order = new int[array.Length];
		for (int i = 0; i < order.Length; i++) { order[i] = i; }
		Array.Sort(order, (x, y) => {
			int r = cmp(array[x], array[y]);
			return (r != 0) ? r : x.CompareTo(y);
		});
		list.Clear();
		foreach (int i in order) { list.Add(array[i]); }
	}

	public List<MemberData> GetAllCards(SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		// Uses the main party to mark members, with no card-type restriction.
		return FilterSort(MakeList(_mainPartyIdx, null), sort, category, filter, filterHome);
	}

	public List<MemberData> GetPartySelectMember(int partyIdx, SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		// Only character cards can join a party, so only they are listed.
		return FilterSort(MakeList(partyIdx, c => c.type == CardType.Chara), sort, category, filter, filterHome);
	}

	public List<MemberData> GetOtherMember(int partyIdx, SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		return FilterSort(MakeList(partyIdx, null), sort, category, filter, filterHome);
	}

	public List<MemberData> GetComposeBaseList(SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		return FilterSort(MakeList(_mainPartyIdx, c => c.type == CardType.Chara), sort, category, filter, filterHome);
	}

	/// <summary>
	/// 素材にできるカード（ベースに選んだカード以外）
	/// </summary>
	public List<MemberData> GetComposeResourceList(SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		// The one card chosen as base is left out, so it cannot also be a resource.
		return FilterSort(MakeList(_mainPartyIdx, c => GetComposeType(c.idx) != ComposeType.Base), sort, category, filter, filterHome);
	}

	public List<MemberData> GetSearchBaseList(SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		return FilterSort(MakeList(_mainPartyIdx, c => c.type == CardType.Chara), sort, category, filter, filterHome);
	}

	/// <summary>
	/// 錬金の素材にできる武器進化カード
	/// </summary>
	public List<MemberData> GetAlchemyMaterialList(SortType sort, FilterCategoryType category, List<int> filter)
	{
		// Only weapon-evolve cards whose evolve data marks them as alchemy material pass; no home
		// filter is used.
		return FilterSort(MakeList(_mainPartyIdx, c => {
			if (c.type != CardType.WeaponEvolve) { return false; }
			weaponEvolve ev = DataManager.weapon.getEvolve(c.ID);
			return ev != null && ev.IsAlchemyMaterial();
		}), sort, category, filter, null);
	}

	public List<MemberData> GetPresentItemList(List<MemberData> list, SortType sort, FilterCategoryType category, List<int> filter, List<int> filterHome)
	{
		// Filters and sorts a list the caller supplies, without MakeList, so _listed is left
		// unchanged.
		return FilterSort(list, sort, category, filter, filterHome);
	}

	/// <summary>
	/// サポーターにできるキャラクター（パーティの主力・控え以外）.
	/// filter は _supportFilterTypeTxt の番号（同所属・同職業・絆あり・職業）、kizunaFilter は絆アビリティの種別
	/// </summary>
	public List<MemberData> GetSupporterList(SupportSortType sort, List<int> filter, List<int> kizunaFilter, int partyIdx)
	{
		// With no support target set, the same-home and same-job codes reject nothing.
		charaParameter baseChara = (_supportTarget != null) ? _supportTarget._charaParam : null;
		List<MemberData> list = MakeList(partyIdx, c => c.type == CardType.Chara);
		list = list.FindAll(m => {
			// Cards already in the party's main or sub slots cannot be supporters.
			if (m._type != CharacterType.None || m._charaParam == null) { return false; }
			if (filter != null) {
				List<JOB_TYPE> jobs = new List<JOB_TYPE>();
				foreach (int f in filter) {
					if (f == 0 && baseChara != null && m._charaParam.home != baseChara.home) { return false; }
					if (f == 1 && baseChara != null && m._charaParam.jobtype != baseChara.jobtype) { return false; }
					if (f == 2 && m._charaParam.sup1 <= 0) { return false; }
					// Job codes are ORed with each other and ANDed with the other codes; codes
					// past the jobs are ignored.
					if (f >= 3 && f - 3 < _filterJob.Length) { jobs.Add(_filterJob[f - 3]); }
				}
				if (jobs.Count > 0 && !jobs.Contains(m._charaParam.jobtype)) { return false; }
			}
			if (kizunaFilter != null && kizunaFilter.Count > 0) {
				// A card passes if any of its kizuna ability's four skills has any of the chosen
				// skill-type flags; unknown flag numbers are ignored.
				supAbilityParameter abi = DataManager.superterAbility.get(m._charaParam.sup1);
				if (abi == null) { return false; }
				bool hit = false;
				foreach (int id in new int[] { abi.abi0, abi.abi1, abi.abi2, abi.abi3 }) {
					skillParameter skill = DataManager.skill.get(id);
					if (skill == null) { continue; }
					foreach (int k in kizunaFilter) {
						if (k >= 0 && k < skill.skillTypeFlag.Length && skill.skillTypeFlag[k]) { hit = true; }
					}
				}
				if (!hit) { return false; }
			}
			return true;
		});
		Comparison<MemberData> cmp = (a, b) => {
			int r = 0;
			switch (sort) {
			// Total evaluation is ATK + HP, highest first.
			case SupportSortType.Total_Evaluation:	r = (b._cardInfo.ATK + b._cardInfo.HP).CompareTo(a._cardInfo.ATK + a._cardInfo.HP); break;
			case SupportSortType.Atk_High:			r = b._cardInfo.ATK.CompareTo(a._cardInfo.ATK); break;
			case SupportSortType.HP_High:			r = b._cardInfo.HP.CompareTo(a._cardInfo.HP); break;
			// Sorts by supporter cost, not member cost.
			case SupportSortType.COST_DESC:			r = b._charaParam.sup_cost.CompareTo(a._charaParam.sup_cost); break;
			}
			return (r != 0) ? r : b._cardInfo.idx.CompareTo(a._cardInfo.idx);
		};
		StableSort(list, cmp);
		return list;
	}

	//=====================================================================
	// 合成・売却の選択

	private ComposeType GetComposeType(long cardIdx)
	{
		ComposeType type;
		return _composeState.TryGetValue(cardIdx, out type) ? type : ComposeType.None;
	}

	/// <summary>
	/// カードの選択状態を変える. ベースは１枚だけ
	/// </summary>
	public void ChangeTypeCompose(CardInfo card, ComposeType type)
	{
		if (card == null) { return; }
		// Removes any earlier base first, so at most one card is ever the base.
		if (type == ComposeType.Base) {
			List<long> bases = new List<long>();
			foreach (KeyValuePair<long, ComposeType> pair in _composeState) {
				if (pair.Value == ComposeType.Base) { bases.Add(pair.Key); }
			}
			foreach (long idx in bases) { _composeState.Remove(idx); }
		}
		if (type == ComposeType.None) {
			_composeState.Remove(card.idx);
		}
		else {
			_composeState[card.idx] = type;
		}
		// Copies the new choices onto the last list built, so shown items update without a
		// rebuild.
		foreach (MemberData m in _listed) { m._composeType = GetComposeType(m._cardInfo.idx); }
	}

	private MemberData[] GetComposed(ComposeType type)
	{
		List<MemberData> list = new List<MemberData>();
		foreach (KeyValuePair<long, ComposeType> pair in _composeState) {
			if (pair.Value != type) { continue; }
			// Cards no longer owned are skipped but stay in _composeState.
			CardInfo card = DataManager.user.player.GetCardInfoByIndex(pair.Key);
			if (card == null) { continue; }
			MemberData m = new MemberData(card, GetCharaType(_mainPartyIdx, card.idx), -1);
			m._composeType = type;
			list.Add(m);
		}
		return list.ToArray();
	}

	public MemberData[] GetComposeResources()
	{
		return GetComposed(ComposeType.Resource);
	}

	public int GetComposeResourceNum()
	{
		// Builds the whole array just to count it, so every call looks up each selected card.
		return GetComposed(ComposeType.Resource).Length;
	}

	public MemberData[] GetSellingCards()
	{
		return GetComposed(ComposeType.Sell);
	}

	public int GetSellingCardNum()
	{
		return GetComposed(ComposeType.Sell).Length;
	}

	public bool IsSellingCard(long cardIdx)
	{
		return GetComposeType(cardIdx) == ComposeType.Sell;
	}

	/// <summary>
	/// 素材・売却にしたカードを所持カードから消す
	/// </summary>
	public void RemoveComposedCards(ComposeType type)
	{
		List<long> removed = new List<long>();
		// Keys are gathered first, because removing from a dictionary while iterating it throws.
		foreach (KeyValuePair<long, ComposeType> pair in _composeState) {
			if (pair.Value == type) { removed.Add(pair.Key); }
		}
		foreach (long idx in removed) {
			_composeState.Remove(idx);
			// Also removes the cards from the player's card list.
			DataManager.user.player.RemoveCard(idx);
		}
	}

	public void ResetComposeState()
	{
		_composeState.Clear();
	}

	//=====================================================================
	// デッキ・探索への登録

	private static bool ContainsIdx(long[] form, long idx)
	{
		// Index 0 or below never matches, so empty -1 slots are never found.
		return form != null && idx > 0 && Array.IndexOf(form, idx) >= 0;
	}

	private static bool ExistInForms(PartyForm[] forms, long idx, bool supporter)
	{
		if (forms == null) { return false; }
		foreach (PartyForm form in forms) {
			if (form == null) { continue; }
			if (supporter ? (ContainsIdx(form.supMainForm, idx) || ContainsIdx(form.supSubForm, idx))
			              : (ContainsIdx(form.mainForm, idx) || ContainsIdx(form.subForm, idx))) {
				return true;
			}
		}
		return false;
	}

	public bool ExistInAnyPartyDeck(long idx)
	{
		// Reads the player's saved forms, not the working copy, so unsaved edits are not seen.
		return ExistInForms(DataManager.user.player.forms, idx, false);
	}

	public bool ExistInAnySupporterDeck(long idx)
	{
		return ExistInForms(DataManager.user.player.forms, idx, true);
	}

	public bool ExistInConquestPartyDeck(long idx)
	{
		return ExistInForms(DataManager.conquest.forms, idx, false);
	}

	public bool ExistInConquestSupporterDeck(long idx)
	{
		return ExistInForms(DataManager.conquest.forms, idx, true);
	}

	/// <summary>
	/// 探索に出ているカードか
	/// </summary>
	public bool ExistInSearch(long idx)
	{
		SearchMaterialList[] list = DataManager.search.explorer_list;
		if (list == null) { return false; }
		foreach (SearchMaterialList s in list) {
			// Null entries in the explorer list are skipped.
			if (s != null && s.card_idx == idx) { return true; }
		}
		return false;
	}

	/// <summary>
	/// 遠征中の討伐隊にいるキャラクターか
	/// </summary>
	public bool isExpendition(int charaId)
	{
		for (int i = 0; i < _forms.Length; i++) {
			// Uses the working forms with an exact character ID; same-character variants are not
			// counted.
			if (DataManager.conquest.isExpeditionParty(i) && IsExistInParty(i, charaId, false)) {
				return true;
			}
		}
		return false;
	}

	//=====================================================================
	// ロック・武器

	/// <summary>
	/// 今のロック状態を保存済みとして覚える
	/// </summary>
	public void GetCurLockedCards()
	{
		_lockedCards.Clear();
		CardInfo[] cards = DataManager.user.player.card;
		if (cards == null) { return; }
		foreach (CardInfo card in cards) {
			// Only locked cards are recorded; a card missing from the snapshot counts as unlocked.
			if (card != null && card.locked) { _lockedCards.Add(card.idx); }
		}
	}

	public bool IsLockedCard(long idx)
	{
		return _lockedCards.Contains(idx);
	}

	/// <summary>
	/// 保存済みからロックを変えたカードを setLocked / setUnlocked に集める
	/// </summary>
	public bool IsLockMemberChanged()
	{
		List<long> locked = new List<long>();
		List<long> unlocked = new List<long>();
		CardInfo[] cards = DataManager.user.player.card;
		if (cards != null) {
			foreach (CardInfo card in cards) {
				if (card == null) { continue; }
				bool before = _lockedCards.Contains(card.idx);
				// Example: card 5 was unlocked in the snapshot and is locked now, so it goes to
				// setLocked; the reverse goes to setUnlocked.
				if (card.locked && !before) { locked.Add(card.idx); }
				if (!card.locked && before) { unlocked.Add(card.idx); }
			}
		}
		setLocked = locked.ToArray();
		setUnlocked = unlocked.ToArray();
		return locked.Count > 0 || unlocked.Count > 0;
	}

	public void AddWeaponChangeList(long cardIdx, int currentWeapon)
	{
		_weaponChange[cardIdx] = currentWeapon;
	}

	public void AddWeaponLockChangeList(long cardIdx, int currentWeapon, int lockedWeapon)
	{
		// Also records the weapon, so every lock change is sent with a weapon entry.
		_weaponChange[cardIdx] = currentWeapon;
		_weaponLockChange[cardIdx] = lockedWeapon;
	}

	public bool IsLockWeaponChanged()
	{
		return _weaponLockChange.Count > 0;
	}

	/// <summary>
	/// 装備変更の送信文字列 "カード番号:装備番号:武器ロック" を "," でつなぐ. 変更が無ければ空
	/// </summary>
	public string makeChangeWeaponForm()
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<long, int> pair in _weaponChange) {
			int lockedWeapon;
			// Without a lock change, the card's current lock is sent, or 0 if the card is gone.
			// Example: card 12 with weapon 3 and lock 0 gives "12:3:0".
			if (!_weaponLockChange.TryGetValue(pair.Key, out lockedWeapon)) {
				CardInfo card = DataManager.user.player.GetCardInfoByIndex(pair.Key);
				lockedWeapon = (card != null) ? card.lockedWeapon : 0;
			}
			list.Add(pair.Key + ":" + pair.Value + ":" + lockedWeapon);
		}
		return string.Join(",", list.ToArray());
	}

	//=====================================================================
	// 編成

	public long[] GetMainMemberArray(int partyIdx)		{ return _forms[partyIdx].mainForm; }
	/// <summary>
	/// These return the working arrays themselves, so writes through them change the form.
	/// </summary>
	public long[] GetSubMemberArray(int partyIdx)		{ return _forms[partyIdx].subForm; }
	public long[] GetSupMainMemberArray(int partyIdx)	{ return _forms[partyIdx].supMainForm; }
	public long[] GetSupSubMemberArray(int partyIdx)	{ return _forms[partyIdx].supSubForm; }

	private List<MemberData> GetMembers(int partyIdx, bool main)
	{
		List<MemberData> list = new List<MemberData>();
		long[] form = main ? _forms[partyIdx].mainForm : _forms[partyIdx].subForm;
		long[] sup = main ? _forms[partyIdx].supMainForm : _forms[partyIdx].supSubForm;
		for (int i = 0; i < form.Length; i++) {
			// Empty slots and unknown cards are skipped, so list positions do not have to match
			// slot positions.
			CardInfo card = (form[i] > 0) ? DataManager.user.player.GetCardInfoByIndex(form[i]) : null;
			if (card == null) { continue; }
			MemberData m = new MemberData(card, main ? CharacterType.Party : CharacterType.Sub, sup[i]);
			// Binding to the slot lets a supporter change on this member write straight into the
			// working form.
			m.BindSupporterSlot(sup, i);
			list.Add(m);
		}
		return list;
	}

	/// <summary>
	/// 主力の４人（空きは詰める）
	/// </summary>
	public List<MemberData> GetPartyMember(int partyIdx)
	{
		return GetMembers(partyIdx, true);
	}

	/// <summary>
	/// 控えの２人
	/// </summary>
	public List<MemberData> GetSubMember(int partyIdx)
	{
		return GetMembers(partyIdx, false);
	}

	public int GetPartyMemberNum(int partyIdx)
	{
		// Builds every member just to count them; only slots holding an owned card count.
		return GetMembers(partyIdx, true).Count;
	}

	public int GetSubMemberNum(int partyIdx)
	{
		return GetMembers(partyIdx, false).Count;
	}

	/// <summary>
	/// メインパーティのリーダー
	/// </summary>
	public MemberData GetLeaderData()
	{
		// The leader is main slot 0; an empty slot or unknown card gives null.
		long idx = _forms[_mainPartyIdx].mainForm[0];
		CardInfo card = (idx > 0) ? DataManager.user.player.GetCardInfoByIndex(idx) : null;
		if (card == null) { return null; }
		MemberData m = new MemberData(card, CharacterType.Party, _forms[_mainPartyIdx].supMainForm[0]);
		m.BindSupporterSlot(_forms[_mainPartyIdx].supMainForm, 0);
		return m;
	}

	public MemberData GetMemberDataFromIndex(long cardIdx, int partyIdx)
	{
		foreach (MemberData m in GetMembers(partyIdx, true)) {
			if (m._cardInfo.idx == cardIdx) { return m; }
		}
		foreach (MemberData m in GetMembers(partyIdx, false)) {
			if (m._cardInfo.idx == cardIdx) { return m; }
		}
		CardInfo card = DataManager.user.player.GetCardInfoByIndex(cardIdx);
		// A card outside the party is returned unbound, typed None, with no supporter.
		return (card != null) ? new MemberData(card, CharacterType.None, -1) : null;
	}

	public MemberData GetMainMemberDataFromIndex(long cardIdx)
	{
		return GetMemberDataFromIndex(cardIdx, _mainPartyIdx);
	}

	public CharacterType GetCharaType(int partyIdx, long cardIdx)
	{
		// Main slots are checked before sub slots.
		if (ContainsIdx(_forms[partyIdx].mainForm, cardIdx)) { return CharacterType.Party; }
		if (ContainsIdx(_forms[partyIdx].subForm, cardIdx)) { return CharacterType.Sub; }
		return CharacterType.None;
	}

	/// <summary>
	/// 主力での位置. いなければ -1
	/// </summary>
	public int GetMainPartyIdx(int partyIdx, long cardIdx)
	{
		return (cardIdx > 0) ? Array.IndexOf(_forms[partyIdx].mainForm, cardIdx) : -1;
	}

	/// <summary>
	/// 控えでの位置（主力の枠の後ろから数える）. いなければ -1
	/// </summary>
	public int GetSubPartyIdx(int partyIdx, long cardIdx)
	{
		int pos = (cardIdx > 0) ? Array.IndexOf(_forms[partyIdx].subForm, cardIdx) : -1;
		// Example: with four main slots, sub position 1 gives 5; GetTargetSlot turns it back into
		// sub slot 1.
		return (pos >= 0) ? _forms[partyIdx].mainForm.Length + pos : -1;
	}

	public int GetPartyMaxCost()
	{
		return DataManager.user.player.nowMaxCost();
	}

	/// <summary>
	/// 主力・控えのコストとサポーターのコストの合計
	/// </summary>
	public int GetTotalPartyCost(int partyIdx)
	{
		int cost = 0;
		PartyForm form = _forms[partyIdx];
		long[][] members = { form.mainForm, form.subForm };
		long[][] sups = { form.supMainForm, form.supSubForm };
		for (int k = 0; k < members.Length; k++) {
			for (int i = 0; i < members[k].Length; i++) {
				cost += CardCost(members[k][i], false);
				// Supporter arrays are read at the member's slot, so they must be as long as the
				// member arrays.
				cost += CardCost(sups[k][i], true);
			}
		}
		return cost;
	}

	private static int CardCost(long idx, bool supporter)
	{
		CardInfo card = (idx > 0) ? DataManager.user.player.GetCardInfoByIndex(idx) : null;
		charaParameter chara = (card != null) ? DataManager.chara.get(card.ID) : null;
		if (chara == null) { return 0; }
		// Unknown cards or cards without character parameters add 0.
		return supporter ? chara.sup_cost : chara.cost;
	}

	private int CardCharaId(long idx)
	{
		CardInfo card = (idx > 0) ? DataManager.user.player.GetCardInfoByIndex(idx) : null;
		return (card != null) ? card.ID : 0;
	}

	/// <summary>
	/// 同じキャラクター（同キャラクター扱いの別IDを含む）か
	/// </summary>
	public bool IsSameCharacter(int charaId1, int charaId2)
	{
		if (charaId1 <= 0 || charaId2 <= 0) { return false; }
		// IDs of 0 or below never match, so empty slots are never the same character.
		return DataManager.chara.getSrcCharaId(charaId1) == DataManager.chara.getSrcCharaId(charaId2);
	}

	private bool MatchChara(long idx, int charaId, bool sameChara)
	{
		int id = CardCharaId(idx);
		// Empty slots give ID 0 and never match.
		return id > 0 && (sameChara ? IsSameCharacter(id, charaId) : id == charaId);
	}

	private bool ExistChara(long[] form, int charaId, bool sameChara)
	{
		foreach (long idx in form) {
			if (MatchChara(idx, charaId, sameChara)) { return true; }
		}
		return false;
	}

	/// <summary>
	/// パーティの主力・控えにいるか. sameChara なら同キャラクター扱いも含める
	/// </summary>
	public bool IsExistInParty(int partyIdx, int charaId, bool sameChara)
	{
		return ExistChara(_forms[partyIdx].mainForm, charaId, sameChara) || ExistChara(_forms[partyIdx].subForm, charaId, sameChara);
	}

	public bool IsExistSameCharaInSupporter(int partyIdx, int charaId, bool sameChara)
	{
		return ExistChara(_forms[partyIdx].supMainForm, charaId, sameChara) || ExistChara(_forms[partyIdx].supSubForm, charaId, sameChara);
	}

	public bool IsExistInSupporter(int partyIdx, long cardIdx)
	{
		return ContainsIdx(_forms[partyIdx].supMainForm, cardIdx) || ContainsIdx(_forms[partyIdx].supSubForm, cardIdx);
	}

	public bool IsExistInOtherParty(int charaId, int partyIdx)
	{
		for (int i = 0; i < _forms.Length; i++) {
			// Compares exact character IDs only, leaving out same-character variants.
			if (i != partyIdx && IsExistInParty(i, charaId, false)) { return true; }
		}
		return false;
	}

	public bool IsExistInOtherPartySupporter(int partyIdx, int charaId)
	{
		for (int i = 0; i < _forms.Length; i++) {
			if (i != partyIdx && IsExistSameCharaInSupporter(i, charaId, false)) { return true; }
		}
		return false;
	}

	/// <summary>
	/// キャラクターがいるパーティの番号. 残りは -1
	/// </summary>
	public int[] getInPartyIdx(int charaId)
	{
		// Matches are packed at the front. Example: with ten forms and matches in parties 1 and 4,
		// the result is [1, 4, -1, ...].
		return FindParties(i => IsExistInParty(i, charaId, false));
	}

	public int[] getInPartySupporterIdx(int charaId)
	{
		return FindParties(i => IsExistSameCharaInSupporter(i, charaId, false));
	}

	private int[] FindParties(Predicate<int> match)
	{
		int[] result = new int[_forms.Length];
		int n = 0;
		for (int i = 0; i < _forms.Length; i++) {
			result[i] = -1;
		}
		for (int i = 0; i < _forms.Length; i++) {
			if (match(i)) { result[n++] = i; }
		}
		return result;
	}

	/// <summary>
	/// サポーターにこのカードを付けているメンバー
	/// </summary>
	public MemberData GetSupporterBase(int partyIdx, long supporterCardIdx)
	{
		foreach (MemberData m in GetMembers(partyIdx, true)) {
			// Matches on supporter card index; main members are checked before sub members.
			if (m._supporterCardIdx == supporterCardIdx) { return m; }
		}
		foreach (MemberData m in GetMembers(partyIdx, false)) {
			if (m._supporterCardIdx == supporterCardIdx) { return m; }
		}
		return null;
	}

	/// <summary>
	/// ほかのパーティでこのキャラクターをサポーターにしているメンバー
	/// </summary>
	public MemberData GetOtherPartySupporterBase(int partyIdx, int charaId)
	{
		for (int i = 0; i < _forms.Length; i++) {
			if (i == partyIdx) { continue; }
			foreach (MemberData m in GetMembers(i, true)) {
				// Matches on exact character ID, skipping partyIdx; an empty supporter has ID 0.
				if (m._supporterCharaId == charaId) { return m; }
			}
			foreach (MemberData m in GetMembers(i, false)) {
				if (m._supporterCharaId == charaId) { return m; }
			}
		}
		return null;
	}

	public void SetChangeTarget(CardListItem target)
	{
		_changeTarget = target;
	}

	public CardListItem GetChangeTarget()
	{
		return _changeTarget;
	}

	public CardListItem GetPreChangeTarget()
	{
		return _preChangeTarget;
	}

	/// <summary>
	/// 入れ替え先の枠（主力か控えか、位置）
	/// </summary>
	private bool GetTargetSlot(int partyIdx, out long[] form, out long[] sup, out int slot)
	{
		form = null;
		sup = null;
		slot = -1;
		if (_changeTarget == null) { return false; }
		int pos = _changeTarget.GetPartyIdx();
		// A sub target's position may count from past the main slots, as GetSubPartyIdx gives; for
		// example, 5 with four main slots becomes sub slot 1.
		if (_changeTarget.GetCharaType() == CharacterType.Sub) {
			form = _forms[partyIdx].subForm;
			sup = _forms[partyIdx].supSubForm;
			slot = (pos >= _forms[partyIdx].mainForm.Length) ? pos - _forms[partyIdx].mainForm.Length : pos;
		}
		else {
			form = _forms[partyIdx].mainForm;
			sup = _forms[partyIdx].supMainForm;
			slot = pos;
		}
		// False for out-of-range positions, so callers never index past the array.
		return slot >= 0 && slot < form.Length;
	}

	private bool PutCard(int partyIdx, CardInfo card, long supporterIdx)
	{
		long[] form;
		long[] sup;
		int slot;
		// Recorded before any check, so a failed attempt still replaces the previous target.
		_preChangeTarget = _changeTarget;
		if (card == null || !GetTargetSlot(partyIdx, out form, out sup, out slot)) {
			return false;
		}
		// Putting the card that is already in the slot changes nothing and returns false.
		if (form[slot] == card.idx) {
			return false;
		}
		// 同じパーティの別の枠にいれば、そこには入れ替え先のカードを入れる
		PartyForm f = _forms[partyIdx];
		long[][] forms = { f.mainForm, f.subForm };
		long[][] sups = { f.supMainForm, f.supSubForm };
		// If the card already sits elsewhere in this party, the slots swap. Example: main
		// [A,B,C,-1] with sups [a,b,c,-1], target 0, put C with supporter c gives [C,B,A,-1] and
		// [c,b,a,-1].
		for (int k = 0; k < forms.Length; k++) {
			int pos = Array.IndexOf(forms[k], card.idx);
			if (pos >= 0) {
				forms[k][pos] = form[slot];
				// An empty target slot swaps in as empty, with no supporter.
				sups[k][pos] = (form[slot] > 0) ? sup[slot] : -1;
			}
		}
		form[slot] = card.idx;
		// From a list item the supporter is -1, so the slot is left without one; from a MemberData
		// it carries that member's supporter.
		sup[slot] = supporterIdx;
		Compact(f);
		_changedParty = true;
		_changedOther = true;
		return true;
	}

	/// <summary>
	/// 入れ替え先の枠にカードを入れる
	/// </summary>
	public bool ChangeTypeParty(int partyIdx, CardListItem listItem)
	{
		return PutCard(partyIdx, listItem.GetCardInfo(), -1);
	}

	public bool ChangeTypeParty(int partyIdx, MemberData member)
	{
		return PutCard(partyIdx, member._cardInfo, member._supporterCardIdx);
	}

	/// <summary>
	/// 入れ替え先の枠を空ける
	/// </summary>
	public bool RemoveFromParty(int partyIdx)
	{
		long[] form;
		long[] sup;
		int slot;
		_preChangeTarget = _changeTarget;
		// Removing from an empty slot fails and leaves the flags unchanged.
		if (!GetTargetSlot(partyIdx, out form, out sup, out slot) || form[slot] <= 0) {
			return false;
		}
		form[slot] = -1;
		sup[slot] = -1;
		Compact(_forms[partyIdx]);
		_changedParty = true;
		_changedOther = true;
		return true;
	}

	/// <summary>
	/// パーティからキャラクターを全て外す
	/// </summary>
	public bool RemoveFromPartyAll(int partyIdx, int charaId)
	{
		bool changed = false;
		PartyForm f = _forms[partyIdx];
		long[][] forms = { f.mainForm, f.subForm };
		long[][] sups = { f.supMainForm, f.supSubForm };
		for (int k = 0; k < forms.Length; k++) {
			for (int i = 0; i < forms[k].Length; i++) {
				// Compares exact character IDs, clearing every copy in both main and sub together
				// with their supporters.
				if (MatchChara(forms[k][i], charaId, false)) {
					forms[k][i] = -1;
					sups[k][i] = -1;
					changed = true;
				}
			}
		}
		// Compacts even when nothing matched, which leaves an already compact form unchanged.
		Compact(f);
		_changedParty |= changed;
		_changedOther |= changed;
		return changed;
	}

	/// <summary>
	/// 主力・控えを前に詰める（一覧は前から順に並べるので空きを残さない）. サポーターも一緒に動かす
	/// </summary>
	private static void Compact(PartyForm form)
	{
		// Moves filled slots forward with their supporters. Example: [-1,B,-1,D] with [-1,b,-1,d]
		// becomes [B,D,-1,-1] and [b,d,-1,-1].
		long[][] forms = { form.mainForm, form.subForm };
		long[][] sups = { form.supMainForm, form.supSubForm };
		for (int k = 0; k < forms.Length; k++) {
			int n = 0;
			for (int i = 0; i < forms[k].Length; i++) {
				if (forms[k][i] <= 0) { continue; }
				long idx = forms[k][i];
				long sup = sups[k][i];
				// Clears before writing, so when a slot moves onto itself (i equal to n) the value
				// is written back, not erased.
				forms[k][i] = -1;
				sups[k][i] = -1;
				forms[k][n] = idx;
				sups[k][n] = sup;
				n++;
			}
		}
	}

	public bool RemoveFromPartySupporterAll(int partyIdx, int charaId)
	{
		bool changed = false;
		// Only supporter slots change, so no compaction is needed and only the supporter flag is
		// set.
		foreach (long[] sup in new long[][] { _forms[partyIdx].supMainForm, _forms[partyIdx].supSubForm }) {
			for (int i = 0; i < sup.Length; i++) {
				if (MatchChara(sup[i], charaId, false)) {
					sup[i] = -1;
					changed = true;
				}
			}
		}
		_changedSupporter |= changed;
		return changed;
	}

	/// <summary>
	/// メインパーティを変える
	/// </summary>
	public void ResetMainPartyList(int partyIdx)
	{
		if (_mainPartyIdx != partyIdx) {
			_mainPartyIdx = partyIdx;
			// Choosing the current main party again leaves the flag unchanged.
			_changedOther = true;
		}
	}

	/// <summary>
	/// 編成を写す. 写し元が空なら写さない
	/// </summary>
	public bool CopyPartyToTarget(int dest, int source)
	{
		// Copying onto itself, or from a form that is not enabled, fails.
		if (dest == source || !_forms[source].isEnable) {
			return false;
		}
		// A deep copy, so the two parties can then be edited separately.
		_forms[dest] = _forms[source].DeepCopy();
		_changedParty = true;
		_changedOther = true;
		return true;
	}

	/// <summary>
	/// 付けられなくなったサポーター（メンバーより低いレベル、パーティにいる、同じキャラクター）を外す
	/// </summary>
	public bool ResetSupporterMember()
	{
		bool changed = false;
		for (int p = 0; p < _forms.Length; p++) {
			PartyForm f = _forms[p];
			long[][] forms = { f.mainForm, f.subForm };
			long[][] sups = { f.supMainForm, f.supSubForm };
			for (int k = 0; k < forms.Length; k++) {
				for (int i = 0; i < sups[k].Length; i++) {
					if (sups[k][i] <= 0) { continue; }
					CardInfo sup = DataManager.user.player.GetCardInfoByIndex(sups[k][i]);
					// A supporter is cleared if its card is gone, its slot has no member, its
					// level is below 40, the same character is in the party, or it is the member's
					// own character.
					bool invalid = sup == null || forms[k][i] <= 0 || sup.lv < _supporterReqLv
						|| IsExistInParty(p, sup.ID, true) || IsSameCharacter(CardCharaId(forms[k][i]), sup.ID);
					if (invalid) {
						sups[k][i] = -1;
						changed = true;
					}
				}
			}
		}
		return changed;
	}

	/// <summary>
	/// Each flag stays set until its own Clear method is called; saving does not clear it.
	/// </summary>
	public bool IsPartyMemberChanged()		{ return _changedParty; }
	public void ClearChangedFlgParty()		{ _changedParty = false; }
	public bool IsOtherMemberChanged()		{ return _changedOther; }
	public void ClearChangedFlgOther()		{ _changedOther = false; }
	public bool IsSupporterChanged()		{ return _changedSupporter; }
	public void ClearChangedFlgSupporter()	{ _changedSupporter = false; }

	/// <summary>
	/// 保存済みの編成・メインパーティから変わったか
	/// </summary>
	public bool IsFormationChanged()
	{
		PartyForm[] src = _isConquest ? DataManager.conquest.forms : DataManager.user.player.forms;
		// A different main party counts as a change even when every form is equal.
		int main = _isConquest ? DataManager.conquest.CurrentPartyIdx() : DataManager.user.player.nowFormIdx;
		if (main != _mainPartyIdx) { return true; }
		for (int i = 0; i < _forms.Length; i++) {
			// A missing saved form is compared as an empty form, matching how the constructor
			// filled that slot.
			PartyForm org = (src != null && i < src.Length && src[i] != null && src[i].mainForm != null) ? src[i] : EmptyForm();
			if (!SameArray(org.mainForm, _forms[i].mainForm) || !SameArray(org.subForm, _forms[i].subForm)
				|| !SameArray(org.supMainForm, _forms[i].supMainForm) || !SameArray(org.supSubForm, _forms[i].supSubForm)) {
				return true;
			}
		}
		return false;
	}

	private static bool SameArray(long[] a, long[] b)
	{
		// Both arrays must be non-null; a length difference counts as a change.
		if (a.Length != b.Length) { return false; }
		for (int i = 0; i < a.Length; i++) {
			if (a[i] != b[i]) { return false; }
		}
		return true;
	}
}
