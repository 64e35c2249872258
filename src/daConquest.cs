/*
 * Holds the conquest's state: progress and bases from the server, expedition blocks from master
 * data, party forms, the brave timer, values noted before a battle, and the reward shown after it.
 * Most queries first resolve the event through getCurrentCoquestEventData, which prefers the event
 * matching data.subjugation_id and otherwise takes the first open one. Block queries chain event
 * to expedition data to the block that contains an expedition count. Callers record counts through
 * the setPre methods before a battle, and isExpedition compares them with the new data afterwards.
 * ClearProgress resets progress and reward but keeps forms and master data.
 */
using System;

/// <summary>
/// 「討伐戦」の管理.
/// data（進行状況）、conquestEventList（今のブロックの拠点）、forms（討伐戦の編成、ConquestPartyDeck.update が書く）は
/// サーバーの返事から、subjugation_expedition_info はマスターから入る. 開催情報は DataManager.gameinfo.subjugation.
/// </summary>
public class daConquest
{
	public ConquestData data = null;
	public ConquestParam[] conquestEventList = null;
	public ConquestExpenditionData[] subjugation_expedition_info = null;
	public string total_point_reward_text = string.Empty;

	// 編成（枠の大きさは主力4・控え2・サポーター4と2）
	public long[] mainForm = new long[] { -1, -1, -1, -1 };
	public long[] subForm = new long[] { -1, -1 };
	public long[] supportersMain = new long[] { -1, -1, -1, -1 };
	public long[] supportersSub = new long[] { -1, -1 };
	/// <summary>
	/// One PartyForm per party set, indexed by partyIdx; a base's deck_id refers to this same
	/// index.
	/// </summary>
	public PartyForm[] forms;
	public int nowFormIdx = 0;

	public ConquestParam execCurrent = null;	// 出撃する拠点
	public int fullAttack = 0;					// 総攻撃か(1)
	public int useBraveNum = 0;					// 次に進むのに要るブレイブ

	/// <summary>
	/// -1 means no base has been recorded.
	/// </summary>
	private int _preBattleBaseId = -1;
	private int _preEnemyNum = 0;
	/// <summary>
	/// -1 means not recorded; isExpedition then depends on _isExpedition alone.
	/// </summary>
	private int _preExpeditionCnt = -1;
	private int _preReachedExpeditionCnt = -1;
	private bool _isExpedition = false;

	private int _rewardPointId = 0;
	private int _rewardPoint = 0;
	private int _rewardTreasure = 0;
	private int _rewardItemId = 0;
	private int _rewardItemNum = 0;
	private TreasureKind _rewardItemType = TreasureKind.item;
	private TreasureType _rewardBoxType = TreasureType.None;

	public daConquest()
	{
		// Every slot starts at -1, so GetParty on a fresh form returns an empty array.
		forms = new PartyForm[PartyManager._maxPartySetNum];
		for (int i = 0; i < forms.Length; i++) {
			forms[i] = new PartyForm();
			forms[i].mainForm = new long[] { -1, -1, -1, -1 };
			forms[i].subForm = new long[] { -1, -1 };
			forms[i].supMainForm = new long[] { -1, -1, -1, -1 };
			forms[i].supSubForm = new long[] { -1, -1 };
		}
	}

	public void clearMaster()
	{
		subjugation_expedition_info = null;
	}

	/// <summary>
	/// 進行中のデータをクリア
	/// </summary>
	public void ClearProgress()
	{
		data = null;
		conquestEventList = null;
		execCurrent = null;
		fullAttack = 0;
		useBraveNum = 0;
		_preBattleBaseId = -1;
		_isExpedition = false;
		// forms, nowFormIdx, subjugation_expedition_info and the recorded counts other than the
		// base id are left as they are.
		resetRewardItem();
		setRewardPoint(0, 0, 0);
	}

	//=====================================================================
	// 開催

	/// <summary>
	/// 参加中（無ければ開催中）の討伐戦
	/// </summary>
	public ConquestEvent getCurrentCoquestEventData()
	{
		ConquestEvent[] events = DataManager.gameinfo.subjugation;
		if (events == null) {
			return null;
		}
		// The joined event is chosen even when it is no longer open; only without a match does the
		// first open event in array order win.
		if (data != null) {
			foreach (ConquestEvent ev in events) {
				if (ev != null && ev.subjugation_id == data.subjugation_id) { return ev; }
			}
		}
		foreach (ConquestEvent ev in events) {
			if (ev != null && ev.isOpen) { return ev; }
		}
		return null;
	}

	/// <summary>
	/// 開催中か、これから開催の討伐戦
	/// </summary>
	public ConquestEvent getCoquestEventData()
	{
		ConquestEvent current = getCurrentCoquestEventData();
		// When the subjugation list is null this returns current, which is then null as well.
		if (current != null || DataManager.gameinfo.subjugation == null) {
			return current;
		}
		foreach (ConquestEvent ev in DataManager.gameinfo.subjugation) {
			if (ev != null && !ev.isAfter) { return ev; }
		}
		return null;
	}

	public bool isConquestPlayable()
	{
		ConquestEvent ev = getCurrentCoquestEventData();
		return ev != null && ev.isPlayable;
	}

	public int getConquestStartDate()
	{
		ConquestEvent ev = getCurrentCoquestEventData();
		return (ev != null) ? ev.event_start : 0;
	}

	public int getConquestEndDate()
	{
		ConquestEvent ev = getCurrentCoquestEventData();
		return (ev != null) ? ev.event_end : 0;
	}

	public int getLastExpenditionNum()
	{
		ConquestEvent ev = getCurrentCoquestEventData();
		return (ev != null) ? ev.last_boss_expedition_cnt : 0;
	}

	public int getCurrentSuicideId()
	{
		ConquestEvent ev = getCurrentCoquestEventData();
		return (ev != null) ? ev.suicide_id : 0;
	}

	//=====================================================================
	// ブロック（マスター）

	public ConquestExpenditionData getCurrentExpenditionData()
	{
		ConquestEvent ev = getCurrentCoquestEventData();
		if (ev == null || subjugation_expedition_info == null) {
			return null;
		}
		foreach (ConquestExpenditionData exp in subjugation_expedition_info) {
			// First entry with the event's subjugation_id; later duplicates are ignored.
			if (exp != null && exp.subjugation_id == ev.subjugation_id) { return exp; }
		}
		return null;
	}

	/// <summary>
	/// 探索済み数が入るブロックの番号. 無ければ -1
	/// </summary>
	public int getBlockNum(int expeditionCnt)
	{
		ConquestExpenditionData exp = getCurrentExpenditionData();
		if (exp == null || exp.blocks == null) {
			return -1;
		}
		for (int i = 0; i < exp.blocks.Length; i++) {
			// Both ends are inclusive, and the first matching block wins. For example, blocks
			// 1..10 and 11..20 give 0 for count 10, 1 for count 11 and -1 for count 0.
			if (exp.blocks[i].start_expedition_cnt <= expeditionCnt && expeditionCnt <= exp.blocks[i].end_expedition_cnt) {
				return i;
			}
		}
		return -1;
	}

	public ConquestBlockData getCurrentBlock(int expeditionCnt)
	{
		int num = getBlockNum(expeditionCnt);
		// The expedition data is looked up again here, so it must not change between the two
		// calls.
		return (num >= 0) ? getCurrentExpenditionData().blocks[num] : null;
	}

	public int getCurrentBlockNum()
	{
		// Without progress data the count is taken as 0.
		return getBlockNum((data != null) ? data.expedition_cnt : 0);
	}

	/// <summary>
	/// 今の探索済み数で得られる初回クリア報酬
	/// </summary>
	public FirstClearReward getCurrentFirstClearReward()
	{
		ConquestExpenditionData exp = getCurrentExpenditionData();
		if (exp == null || exp.first_clear_reward == null || data == null) {
			return null;
		}
		foreach (FirstClearReward reward in exp.first_clear_reward) {
			// Only a reward whose num equals the current expedition count matches exactly;
			// otherwise the result is null.
			if (reward != null && reward.num == data.expedition_cnt) { return reward; }
		}
		return null;
	}

	//=====================================================================
	// 拠点

	public ConquestParam findConquestParam(int baseId)
	{
		if (conquestEventList == null) {
			return null;
		}
		foreach (ConquestParam param in conquestEventList) {
			if (param != null && param.base_id == baseId) { return param; }
		}
		return null;
	}

	/// <summary>
	/// 出撃する拠点と総攻撃かを決める
	/// </summary>
	public void execConquestTarget(ConquestParam target, int isFullAttack)
	{
		execCurrent = target;
		fullAttack = isFullAttack;
	}

	private bool IsCleared(ConquestParam param)
	{
		// Only WIN_BATTLE counts as cleared; every other status counts as still open.
		return param.status == (int)User_conquestMap.ConquestStatus.WIN_BATTLE;
	}

	/// <summary>
	/// 攻略していない拠点の数
	/// </summary>
	public int getNotClearNum()
	{
		int num = 0;
		if (conquestEventList != null) {
			foreach (ConquestParam param in conquestEventList) {
				if (param != null && !IsCleared(param)) { num++; }
			}
		}
		return num;
	}

	/// <summary>
	/// 全ての拠点を攻略したか
	/// </summary>
	public bool isTurnEnd()
	{
		// A null or empty base list gives false, not "all cleared".
		return conquestEventList != null && conquestEventList.Length > 0 && getNotClearNum() == 0;
	}

	/// <summary>
	/// どの拠点もターン終了していないか
	/// </summary>
	public bool isAllNotEnd()
	{
		if (conquestEventList != null) {
			foreach (ConquestParam param in conquestEventList) {
				if (param != null && param.turn_end) { return false; }
			}
		}
		return true;
	}

	/// <summary>
	/// 夜（ターン終了して夜明けを待つ間）か
	/// </summary>
	public bool isDusk()
	{
		// Dusk begins as soon as any single base has turn_end; a null base list is never dusk.
		return !isAllNotEnd();
	}

	/// <summary>
	/// 攻略していないレア拠点の数
	/// </summary>
	public int getRareBatlteNum()
	{
		int num = 0;
		if (conquestEventList != null) {
			foreach (ConquestParam param in conquestEventList) {
				if (param != null && param.rare && !IsCleared(param)) { num++; }
			}
		}
		return num;
	}

	public bool isRareBatlte()
	{
		return getRareBatlteNum() > 0;
	}

	/// <summary>
	/// 残っているのがレア拠点だけか
	/// </summary>
	public bool isRareBatlteOnly()
	{
		int notClear = getNotClearNum();
		// For example, 3 bases left and all 3 rare gives true; 0 bases left gives false.
		return notClear > 0 && notClear == getRareBatlteNum();
	}

	/// <summary>
	/// 今の探索でレアが出たか
	/// </summary>
	public bool isRareEffect()
	{
		// The rare effect needs a rare expedition recorded at the current count and at least one
		// uncleared rare base.
		return data != null && data.rare_expedition != null && data.rare_expedition.expedition_cnt == data.expedition_cnt && isRareBatlte();
	}

	//=====================================================================
	// 戦闘前後の記録

	public int getPreBattleBaseId()
	{
		return _preBattleBaseId;
	}

	public void setPreBattleBaseId(int baseId)
	{
		_preBattleBaseId = baseId;
	}

	public void setPreEnemyNum()
	{
		_preEnemyNum = getNotClearNum();
	}

	public void setPreExpeditionCnt()
	{
		_preExpeditionCnt = (data != null) ? data.expedition_cnt : -1;
	}

	public void setPreReachedExpeditionCnt()
	{
		_preReachedExpeditionCnt = (data != null) ? data.reached_expedition_cnt : -1;
	}

	/// <summary>
	/// 前に記録してから探索が進んだ（次のブロックへ遠征した）か
	/// </summary>
	public bool isExpedition()
	{
		if (_isExpedition) {
			return true;
		}
		// Progress means the count grew since it was recorded, e.g. recorded 4 and now 5. A
		// recorded -1 never counts as progress.
		return data != null && _preExpeditionCnt >= 0 && data.expedition_cnt > _preExpeditionCnt;
	}

	public void setExpedition(bool expedition)
	{
		_isExpedition = expedition;
		if (!expedition) {
			// Clearing the flag also records the current count, so the same advance is not
			// reported again.
			setPreExpeditionCnt();
		}
	}

	//=====================================================================
	// ブレイブ

	public int braveFillTime {
		// Seconds until brave is full again; 0 or less once that time has passed.
		get { return (data != null) ? data.cmdRefillTime - DataManager.getServerTime() : 0; }
	}

	/// <summary>
	/// 今のブレイブ. 全回復の時刻から recovery_time ごとに１ずつ戻して数える（PlayerInfo.staminaNow と同じ数え方）
	/// </summary>
	public int braveNow {
		get {
			ConquestEvent ev = getCurrentCoquestEventData();
			if (ev == null) {
				return 0;
			}
			int now = ev.cmdMax;
			int diff = braveFillTime;
			if (diff > 0 && ev.recovery_time > 0) {
				// For example, with cmdMax 5, recovery_time 600 and 1300 seconds left: 1300 / 600
				// = 2 with remainder 100, so 5 - 2 - 1 = 2. With 1200 seconds left it is 3. With
				// no time left, or recovery_time 0, it is cmdMax.
				now = ev.cmdMax - (diff / ev.recovery_time);
				if ((diff % ev.recovery_time) != 0) {
					now--;
				}
			}
			return now;
		}
	}

	/// <summary>
	/// ブレイブタイムの残り秒
	/// </summary>
	public int braveryTime {
		get { return (data != null) ? data.bravely_time - DataManager.getServerTime() : 0; }
	}

	public bool isbraveryTime {
		get { return braveryTime > 0; }
	}

	/// <summary>
	/// 出撃に送るブレイブタイム中か(1)
	/// </summary>
	public int bravery {
		get { return isbraveryTime ? 1 : 0; }
	}

	//=====================================================================
	// 編成

	public int CurrentPartyIdx()
	{
		return nowFormIdx;
	}

	public PartyForm GetPartyForm(int partyIdx)
	{
		// An out-of-range index gives null instead of throwing; callers below must handle that.
		if (partyIdx < 0 || partyIdx >= forms.Length) {
			return null;
		}
		return forms[partyIdx];
	}

	/// <summary>
	/// 編成の主力・控えのカード（空きと持っていないカードは除く）
	/// </summary>
	public long[] GetParty(int partyIdx)
	{
		PartyForm form = GetPartyForm(partyIdx);
		if (form == null) {
			return null;
		}
		// The array is sized for every main and sub slot and trimmed to the kept count by
		// Array.Resize. Supporter slots are not included. A slot is kept only when it is not -1
		// and the player still has the card.
		long[] ret = new long[form.mainForm.Length + form.subForm.Length];
		int cnt = 0;
		foreach (long[] slots in new long[][] { form.mainForm, form.subForm }) {
			foreach (long idx in slots) {
				if (idx != -1 && DataManager.user.player.GetCardIDByIndex(idx) >= 0) {
					ret[cnt++] = idx;
				}
			}
		}
		Array.Resize(ref ret, cnt);
		return ret;
	}

	private ConquestParam FindDeckBase(int partyIdx)
	{
		if (conquestEventList == null) {
			return null;
		}
		foreach (ConquestParam param in conquestEventList) {
			// The first uncleared base using this deck marks the party as sent out; cleared bases
			// free it.
			if (param != null && param.deck_id == partyIdx && !IsCleared(param)) { return param; }
		}
		return null;
	}

	/// <summary>
	/// 拠点に出撃中の編成か
	/// </summary>
	public bool isExpeditionParty(int partyIdx)
	{
		return FindDeckBase(partyIdx) != null;
	}

	/// <summary>
	/// 今選んでいる拠点とは別の町の拠点に出撃中の編成か
	/// </summary>
	public bool isExpeditionOtherField(int partyIdx)
	{
		ConquestParam param = FindDeckBase(partyIdx);
		// With no base selected, any party that has been sent out counts as being on another
		// field.
		return param != null && (execCurrent == null || param.subjugation_town_id != execCurrent.subjugation_town_id);
	}

	/// <summary>
	/// 編成のメンバーが出撃中のほかの編成にもいるか
	/// </summary>
	public bool isExpenditionPartyMember(int partyIdx)
	{
		PartyForm form = GetPartyForm(partyIdx);
		if (form == null) {
			return false;
		}
		for (int i = 0; i < forms.Length; i++) {
			// The party itself and parties that have not been sent out are skipped; i is always in
			// range, so GetParty(i) is never null here.
			if (i == partyIdx || !isExpeditionParty(i)) { continue; }
			foreach (long idx in GetParty(i)) {
				// GetParty never returns -1, so empty slots in this form cannot match.
				if (Array.IndexOf(form.mainForm, idx) >= 0 || Array.IndexOf(form.subForm, idx) >= 0) {
					return true;
				}
			}
		}
		return false;
	}

	//=====================================================================
	// 報酬

	public void setRewardPoint(int pointId, int point, int treasure)
	{
		_rewardPointId = pointId;
		_rewardPoint = point;
		_rewardTreasure = treasure;
	}

	public int getRewardPointId()	{ return _rewardPointId; }
	public int getRewardPoint()		{ return _rewardPoint; }
	public int getTreasureTyupe()	{ return _rewardTreasure; }

	public void setRewardItem(int id, int num, TreasureKind type, TreasureType boxType)
	{
		_rewardItemId = id;
		_rewardItemNum = num;
		_rewardItemType = type;
		_rewardBoxType = boxType;
	}

	public void resetRewardItem()
	{
		// Item kind with box type None marks "no reward item".
		setRewardItem(0, 0, TreasureKind.item, TreasureType.None);
	}

	public int getRewardItemId()				{ return _rewardItemId; }
	public int getRewardItemNum()				{ return _rewardItemNum; }
	public TreasureKind getRewardItemType()		{ return _rewardItemType; }
	public TreasureType getRewardBoxType()		{ return _rewardBoxType; }
}
