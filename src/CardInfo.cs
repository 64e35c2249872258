/*
 * Models one card: a character or a character-reinforce, limit-break, weapon-evolve or
 * weapon-reinforce item, with helpers for display text, sell value, event bonuses and weapon BP
 * bonuses. Static data is looked up in the DataManager tables by card ID and type; the card itself
 * keeps only per-user state. ATK, HP and ID are held in MemShuffle.ParamS_int holders, with plain
 * obsolete copies used only for saving. Loading needs a fixed order: the received plain fields,
 * then update() to move them into the holders and convert weapon_bp into weaponBP. Saving uses
 * createSaveData() before serializing and restoreSaveData() after.
 */
using UnityEngine;

// カードデータ定義クラス
public class CardInfo{
	public CardFlag	flag;
	public CardType	type;																// cardTypeが入る
	public long	idx;																	// DBインデックス
	/// <summary>
	/// ATK and HP below read and write these holders through Value; the plain atk and hp fields are
	/// not kept in sync except by the save/restore methods.
	/// </summary>
	private MemShuffle.ParamS_int	_Atk = new MemShuffle.ParamS_int(0);				// カードの攻撃力
	private MemShuffle.ParamS_int	_Hp = new MemShuffle.ParamS_int(0);					// カードのHP
	public int ATK { get { return _Atk.Value; } set { _Atk.Value = value; } }
	public int HP { get { return _Hp.Value; } set { _Hp.Value = value; } }
	private MemShuffle.ParamS_int	_ID = new MemShuffle.ParamS_int(0);						// キャラID
	/// <summary>
	/// Both get and set assert when the ID is in none of the five master tables checked by isExist,
	/// but the value is still returned or stored after the assert.
	/// </summary>
	public int	ID { get { 
			int id = _ID.Value;
			if(false == isExist(id)) { DebugUtils.Assert((false), "存在しないCardIDです:" + id); }
			return id;
		}
		set { 
			if(false == isExist(value)) { DebugUtils.Assert((false), "存在しないCardIDです:" + value); }
			_ID.Value = value;
		}
	}

	// 便利変数、マスターから計算するので、残して置く場合は必ず代入する
	[System.ObsoleteAttribute("直接使っちゃダメです", false)] public int	id;												// caraCommonParamのcidが入る：テバレし易いのでidプロパティを削除し、ポストデータ復帰直前にのみidに値を代入する
	/// <summary>
	/// Like id above, hp and atk carry values only while received data waits for update() or while
	/// save data is built by createSaveData(); restoreSaveData() and update() set them back to
	/// zero.
	/// </summary>
	[System.ObsoleteAttribute("直接使っちゃダメです", false)] public int	hp;												// カードのHP:_Hpを使用
	[System.ObsoleteAttribute("直接使っちゃダメです", false)] public int	atk;												// カードの攻撃力:_Atkを使用
	// ポストで取得
	public int	lv;																		// レベル
	public int	limit_break;															// 限界突破
	public int	exp;																	// 経験値
	public int	disp_exp;																// 経験値表示用
	public int	next_exp;																// 次のLVの時の経験値
	public int	exp_up_id;																// 経験値アイテムID
	public int	exp_up_time;															// 経験値アイテムの取得時間
	public int	add_exp;																// 経験値の増加（表示時のみ、ポストに含まれず）
	public int[] skilllv = null;														// スキルレベル
	public int[] skillid = null;														// スキルID
	public long	supporterIdx = 0;														// サポータのIDX
	public int currentWeapon;
	public WeaponData[] weaponReserve;
	public int[] bp =null;																// BP配置
	public int	weaponid;																// キャラクターが持っている武器ID ユーザが持つ武器IDが入っているので注意
	public int	weaponlv;																// 武器の強化レベル
	// 計算して出す
	public int	weaponAttack;															// 武器の攻撃BP
	public int	weaponCritical;															// 武器のクリティカルBP
	public int	weaponGuard;															// 武器の防御BP
	// ユーザキャラが持つデータ
	// 武器
	public int	sellPrice;																// コイン売却額
	public bool	is_new = false;															// 新規獲得か
	public bool locked;																	// ロックされているかどうか
	public int	lockedWeapon;															// 武器をロックされているかどうか
	public daDrama drama;																// ドラマデータ
	/// <summary>
	/// weapon_bp is the received form, whose cells list bp_id integers; update() converts it into
	/// weaponBP and then sets weapon_bp to null, so weaponBP is what the getters below read.
	/// </summary>
	public WeaponBP_J[] weapon_bp = null;												// BP配置
	public WeaponBP[] weaponBP = null;													// BP配置
	// Constructor
	public CardInfo() {
	}
	/// <summary>
	/// Builds a card not yet owned by the user from master data: the ID is set first (asserting
	/// that it exists), then only the Chara type fills in level, stats, weapon and skill levels.
	/// </summary>
	public CardInfo(int cid, CardType getType) {
		ID		 = cid;
		// -1 marks the card as unowned; notOwnedCard tests exactly this value.
		idx		 = -1;
		type	 = getType;
		switch(getType) {
			// type 0
			case CardType.Chara:
				charaParameter charP = DataManager.chara.get(cid);
				if(null == charP) { DebugUtils.Assert(false, "カード情報の取得ミス cid:" + cid + ", Type:" + getType.ToString()); }
				lv 			= 1;
				exp 		= 0;			// 次のレベルになるまで必要な経験値
				disp_exp	= 0;
				next_exp	= 10000;
				HP			= charP.inihp;
				ATK			= charP.iniap;
				weaponid 	= charP.weaponid;
				weaponlv	= 1;
				currentWeapon = 0;
				limit_break = 0;
				// スキル
				skilllv = new int[charP.skillid.Length];
				// A skill slot whose master ID is negative gets -1; of the valid slots, the first
				// starts at level 1 and the others at 0. Example: skillid {5, 7, -1} gives skilllv
				// {1, 0, -1}.
				for(int j = 0; j < skilllv.Length; j++) { skilllv[j] = charP.skillid[j] >= 0 ? ((0 == j) ? 1 : 0) : -1; }
				break;
			// The non-character types only check that their master row exists; no stats or levels
			// are filled in.
			case CardType.CharaReinforce:
				charaReinParam reP = DataManager.chara.getReinforce(cid);
				if(null == reP) { DebugUtils.Assert(false, "カード情報の取得ミス cid:" + cid + ", Type:" + getType.ToString()); }
				break;

			case CardType.CharaLimitBreak:
				charaLimitBreakParam lbP = DataManager.chara.getLimitBreak(cid);
				if(null == lbP) { DebugUtils.Assert(false, "カード情報の取得ミス cid:" + cid + ", Type:" + getType.ToString()); }
				break;

			case CardType.WeaponEvolve:
				weaponEvolve weP = DataManager.weapon.getEvolve(cid);
				if(null == weP) { DebugUtils.Assert(false, "カード情報の取得ミス cid:" + cid + ", Type:" + getType.ToString()); }
				break;

			case CardType.WeaponReinforce:
				weaponReinforce wrfP = DataManager.weapon.getReinforce(cid);
				if(null == wrfP) { DebugUtils.Assert(false, "カード情報の取得ミス cid:" + cid + ", Type:" + getType.ToString()); }
				break;

			// An unknown type is logged, not asserted, and the card keeps only ID, idx and type.
			default:
				DebugUtils.LogError("カードタイプが特定できません cid:" + cid + ", Type" + getType.ToString());
				break;
		}
	}
	
	// データが更新されるかどうか
	public bool needUpdate() {
		// Reads the obsolete id field, so the result is true only while received data waits for
		// update(), which is the method that clears id back to zero.
		if(id != 0 && isExist(id)) { return true; }
		return false;
	}
	
	/// <summary>
	/// Highest level reachable after every limit break the master allows; each break adds 5.
	/// Example: maxlv 50 with master limit_break 4 gives 70.
	/// </summary>
	public int maxlv_limit {
		get {
			charaParameter charP = DataManager.chara.get(ID);
			if(null == charP) { DebugUtils.Assert(false, "キャラマスターが取得出来ません cid:" + ID); }
			return charP.maxlv + ((int)charP.limit_break * 5);
		}
	}

	/// <summary>
	/// Same formula using the card's own break count. Example: maxlv 50 and limit_break 2 gives 60.
	/// </summary>
	public int maxlv_now {
		get {
			charaParameter charP = DataManager.chara.get(ID);
			if(null == charP) { DebugUtils.Assert(false, "キャラマスターが取得出来ません cid:" + ID); }
			return charP.maxlv + (limit_break * 5);
		}
	}
	
	// クローンが欲しい場合
	public CardInfo  DeepCopy() {
		// Copies through the ID, HP and ATK properties, so the new card gets its own holders
		// filled with the same values, and the ID setter asserts again.
		CardInfo src = new CardInfo();
		src.flag		= flag;
		src.type		= type;
		src.idx			= idx;
		src.ID			= ID;
		src.lv			= lv;
		src.limit_break	= limit_break;
		src.exp			= exp;
		src.disp_exp	= disp_exp;
		src.next_exp	= next_exp;
		src.HP			= HP;
		src.ATK			= ATK;
		// Array fields such as skilllv, skillid, bp and weaponReserve are assigned, so the copy
		// and the source share those arrays; only weaponBP gets new cells below.
		src.skilllv		= skilllv;
		src.skillid		= skillid;
		src.supporterIdx= supporterIdx;
		src.weaponid	= weaponid;
		src.weaponlv	= weaponlv;
		src.weaponAttack=weaponAttack;
		src.weaponCritical = weaponCritical;
		src.weaponGuard	= weaponGuard;
		src.weaponReserve = weaponReserve;
		src.bp			= bp;
		src.currentWeapon = currentWeapon;
		src.sellPrice	= sellPrice;
		src.currentWeapon = currentWeapon;
		src.weaponReserve = weaponReserve;
		// Each WeaponBP cell is rebuilt field by field, so changing the copy's BP layout does not
		// change the source.
		src.weaponBP = null;
		if(weaponBP != null) {
			src.weaponBP = new WeaponBP[weaponBP.Length];
			for(int i = 0; i < src.weaponBP.Length; i++) {
				src.weaponBP[i] = new WeaponBP();
				var target = weaponBP[i];
				var dest = src.weaponBP[i];
				dest.bpID0	= target.bpID0;
				dest.bpID1	= target.bpID1;
				dest.bpID2	= target.bpID2;
			}
		}
		return src;
	}
	
	// 初期データ作成
	public void update () {
		// update() needs the received id to be non-zero; a second call after it has already run
		// finds id at 0 and returns without changing anything.
		if(id == 0) {
			DebugUtils.LogError("CharaIDは既に設定済みですよ！");
			return;
		}
		// The plain values are saved to locals and zeroed before being written through the
		// properties, so afterward only the holders carry them.
		int tmp_id = id;
		id	= 0;
		int tmp_hp = hp;
		hp	= 0;
		int tmp_atk = atk;
		atk	= 0;
		ID	= tmp_id;
		ATK	= tmp_atk;
		HP	= tmp_hp;

		// Any existing weaponBP is replaced; when weapon_bp is null the card ends with no BP
		// layout, and the getters then return their defaults.
		weaponBP = null;
		if(weapon_bp != null) {
			weaponBP = new WeaponBP[weapon_bp.Length];
			for(int i = 0; i < weapon_bp.Length; i++) {
				var senderCell = weapon_bp[i];
				WeaponBP cell = new WeaponBP();
				weaponBP[i] = cell;
				if(senderCell.bp_id != null) {
					for(int j = 0; j < senderCell.bp_id.Length; j++) {
						// Only indexes 0 to 2 of bp_id are used; extra entries are ignored, and
						// missing ones leave the WeaponBP field at its default.
						if(j == 0) {				cell.bpID0 = (WeaponParamType)senderCell.bp_id[j];
						} else if(j == 1) {			cell.bpID1 = (WeaponParamType)senderCell.bp_id[j];
						} else if(j == 2) {			cell.bpID2 = (WeaponParamType)senderCell.bp_id[j];
						}
					}
				}
			}
		}
		// Clearing the received array stops a later call from rebuilding weaponBP from stale data.
		weapon_bp = null;
	}

	public void createSaveData() {
		// Copies the holder values into the plain fields so the card can be serialized;
		// restoreSaveData() reverses this once serializing is done.
		id = _ID.Value;
		hp = _Hp.Value;
		atk = _Atk.Value;
	}
	public void restoreSaveData() {
		// Moves the plain values back into the holders and zeroes the plain fields, leaving the
		// same state update() produces.
		_ID.Value	= id;
		_Hp.Value	= hp;
		_Atk.Value	= atk;
		id			= 0;
		hp			= 0;
		atk			= 0;
	}

	public void newParamS() {
		// Replaces all three holders with new ones at zero; the previous ATK, HP and ID values are
		// not carried over.
		_Atk		= new MemShuffle.ParamS_int(0);
		_ID			= new MemShuffle.ParamS_int(0);
		_Hp			= new MemShuffle.ParamS_int(0);
	}

	public bool notOwnedCard {
		get {
			// True only for cards built by the master constructor or any other card whose idx is
			// still -1.
			return idx == -1;
		}
	}
	
    #region Static methods
    /// <summary>
    /// Groups rarity into three bands. Example: 5 gives 2, 3 gives 1, and 1 or 2 gives 0.
    /// </summary>
    public static int GetRarityIndex(int ratity) {
        if (ratity > 3) { return 2; }
        if (ratity > 2) { return 1; }
        return 0;
    }

    /// <summary>
    /// Returns true as soon as any of the five tables has a row for the id, in the order character,
    /// reinforce, limit break, weapon evolve, weapon reinforce, so an id found in more than one
    /// table is still just true.
    /// </summary>
    public static bool isExist(int id){
        {
            charaParameter ary = DataManager.chara.get(id);
            if (null != ary)                            return true;
        }
        {
            charaReinParam ary = DataManager.chara.getReinforce(id); 
            if (null != ary)                            return true;
        }
        {
            charaLimitBreakParam ary = DataManager.chara.getLimitBreak(id);
            if (null != ary)                            return true;
        }
        {
            weaponEvolve ary = DataManager.weapon.getEvolve(id);
            if (null != ary)                            return true;
        }
        {
            weaponReinforce ary = DataManager.weapon.getReinforce(id);
            if (null != ary)                            return true;
        }
		return false;
	}

	public int rarity {
		get {
			// Only the table that matches the card type is checked; an unknown type or a missing
			// row returns 0.
			switch(type){
                case CardType.Chara: {
				        charaParameter chara = DataManager.chara.get(ID);
				        if (null != chara) { return chara.rarity; }
                    }
                    break;
                case CardType.CharaReinforce: {
				        charaReinParam chara = DataManager.chara.getReinforce(ID);
				        if (null != chara) { return chara.rarity; }
			        }
                    break;
                case CardType.CharaLimitBreak: {
			            charaLimitBreakParam chara = DataManager.chara.getLimitBreak(ID);
				        if (null != chara) { return   chara.rarity; }
			        }
                    break;
                case CardType.WeaponEvolve: {
			            weaponEvolve wp = DataManager.weapon.getEvolve(ID);
				        if (null != wp) { return   wp.rarity; }
			        }
                    break;
                case CardType.WeaponReinforce: {
			            weaponReinforce wrp = DataManager.weapon.getReinforce(ID);
				        if (null != wrp) { return   wrp.rarity; }
			        }
                    break;
            }
			return 0;
		}
	}

	/// <summary>
	/// カードをリング（売却ポイントで他のアイテムへ交換する）。
	/// </summary>
	public int GetRingEquvalent() {
		// A non-negative ring value on the master row wins; otherwise the config table for the
		// card type is indexed by rarity when it is in range, and anything else returns 0.
		switch(type){
			case CardType.Chara: {
				charaParameter chara = DataManager.chara.get(ID);
				if(null != chara) {
					if(0 <= chara.ring){ return chara.ring; }
					int cnt = DataManager.config.sell_ring.chara.Length;
					// Example: chara.ring is -1, rarity is 2 and the config chara table has 4
					// entries, so the result is sell_ring.chara[2]; with rarity 4 the check fails
					// and 0 is returned.
					if(0 < cnt && rarity < cnt){ return DataManager.config.sell_ring.chara[rarity]; }
				}
			} break;
			case CardType.CharaReinforce: {
				charaReinParam chara = DataManager.chara.getReinforce(ID);
				if(null != chara) {
					if(0 <= chara.ring){ return chara.ring; }
					int cnt = DataManager.config.sell_ring.chara_rf.Length;
					if(0 < cnt && rarity < cnt){ return DataManager.config.sell_ring.chara_rf[rarity]; }
				}
			} break;
			case CardType.CharaLimitBreak: {
				charaLimitBreakParam chara = DataManager.chara.getLimitBreak(ID);
				if(null != chara) {
					if(0 <= chara.ring){ return chara.ring; }
					int cnt = DataManager.config.sell_ring.chara_lb.Length;
					if(0 < cnt && rarity < cnt){ return DataManager.config.sell_ring.chara_lb[rarity]; }
				}
			} break;
			case CardType.WeaponEvolve: {
				weaponEvolve wp = DataManager.weapon.getEvolve(ID);
				if(null != wp) {
					if(0 <= wp.ring){ return wp.ring; }
					int cnt = DataManager.config.sell_ring.weapon_ev.Length;
					if(0 < cnt && rarity < cnt){ return DataManager.config.sell_ring.weapon_ev[rarity]; }
				}
			} break;
			case CardType.WeaponReinforce: {
				weaponReinforce wrp = DataManager.weapon.getReinforce(ID);
				if(null != wrp) {
					if(0 <= wrp.ring){ return wrp.ring; }
					int cnt = DataManager.config.sell_ring.weapon_rf.Length;
					if(0 < cnt && rarity < cnt){ return DataManager.config.sell_ring.weapon_rf[rarity]; }
				}
			} break;
		}
		return 0;
	}


	/// <summary>
	/// キャラの限界突破込みの、レベル欄の文字列に使う
	/// </summary>
	public string LevelPerMaxText(bool isColored) {
		// Non-character cards have no level, so a fixed placeholder is returned.
		if(type != CardType.Chara) { return "--/--"; }
		string str = lv.ToString();
		string strMax = maxlv_now.ToString();
		if(isColored) {
			charaParameter chara = DataManager.chara.get(ID);
			// Coloring applies only when the master allows limit breaks: a card at or past the
			// master count gets the first tag, a partly broken card gets the other tag, and an
			// unbroken card stays plain.
			if(0 < chara.limit_break) {
				if(chara.limit_break <= limit_break) {
					strMax = "[FF0000]" + strMax + "[-]";
				}else
				if(0 < limit_break) {
					strMax = "[14F05A]" + strMax + "[-]";
				}
			}
		}
		return str + "/" + strMax;
	}


	/// <summary>
	/// キャラの成長予想の、レベル欄の文字列に使う
	/// </summary>
	public string LevelGrowthText(bool isColor, int lvUpNum, int limitBreakNum) {
		if(type != CardType.Chara) { return "--/--"; }
		// Example: lv 55 and maxlv_now 60 with lvUpNum 10 and limitBreakNum 0 gives 65, which is
		// clamped to 60 for "60/60"; with limitBreakNum 1 the max becomes 65 and the text is
		// "65/65".
		int lvFinal = lv + lvUpNum;
		int lvMaxFinal = maxlv_now + limitBreakNum * 5;
		if(lvMaxFinal < lvFinal) { lvFinal = lvMaxFinal; }		// マックスを超えたら表示上はマックス値に設定する
		string lstr = lvFinal.ToString();
		string lMaxstr = lvMaxFinal.ToString();
		if(isColor) {
			charaParameter chara = DataManager.chara.get(ID);
			if(0 < lvUpNum) { lstr = "[FF0000]" + lstr + "[-]"; }
			if(0 < chara.limit_break) {
				// Any planned break, or a card already at the master count, uses the first tag on
				// the max; only a partly broken card with no planned break gets the other tag.
				if(0 < limitBreakNum || chara.limit_break <= limit_break) {
					lMaxstr = "[FF0000]" + lMaxstr + "[-]";
				}else
				if(0 < limit_break) {
					lMaxstr = "[14F05A]" + lMaxstr + "[-]";
				}
			}
		}
		return lstr + "/" + lMaxstr; 
	}


	/// <summary>
	/// Returns the same clamped level that LevelGrowthText shows, as a number, or 0 for
	/// non-character cards.
	/// </summary>
	public int LevelGrowthLv(int lvUpNum, int limitBreakNum) {
		if(type != CardType.Chara) { return 0; }
		int lvFinal = lv + lvUpNum;
		int lvMaxFinal = maxlv_now + limitBreakNum * 5;
		if(lvMaxFinal < lvFinal) { lvFinal = lvMaxFinal; }		// マックスを超えたら表示上はマックス値に設定する
		return lvFinal;
	}


	/// <summary>
	/// Adds 5 per planned break to maxlv_now, with no clamp against the master's limit_break count.
	/// </summary>
	public int LevelGrowthMaxLv(int limitBreakNum) {
		if(type != CardType.Chara) { return 0; }
		int lvMaxFinal = maxlv_now + limitBreakNum * 5;
		return lvMaxFinal;
	}
	
	public int expUpTime {
		get {
			// Time left on the experience item, in the units of getServerTime; it goes negative
			// once exp_up_time has passed.
			return exp_up_time - DataManager.getServerTime();
		}
	}
	
	public bool isExpUp {
		get {
			bool result = false;
			// Zero remaining counts as expired.
			if(expUpTime > 0) {
				result = true;
			}
			return result;
		}
	}
	
    public bool IsRaidAbility(){
        // First path: the equipped weapon's skill, found through the weapon master, must target
        // the current raid by param0 while that raid is open.
        weaponParameter weaponParam = DataManager.weapon.get(this.weaponid);
        skillParameter skillParam = null;
        if(weaponParam != null){
            skillParam = DataManager.skill.get(weaponParam.skill);
        }
        // Skill IDs of 0 or below are skipped even when a skill row exists for them.
        if(skillParam != null && weaponParam.skill > 0){     // 武器IDで０が来る可能性も有る為
            if(skillParam.ability == ABILITY_TYPE.TargetRaidID || skillParam.ability == ABILITY_TYPE.RaidIDPlus){
                int raidId = (int)skillParam.param0;
                RaidEvent raid = DataManager.gameinfo.raid;
                if(raid != null && raid.raid_id == raidId && raid.isOpen){
                    return true;
                }
            }
        }
		// Second path: a card listed in the raid's sp_cards counts when the skill attached to that
		// listing passes the same raid check as the weapon skill.
		if( DataManager.gameinfo.raid != null && DataManager.gameinfo.raid.sp_cards != null && DataManager.gameinfo.raid.sp_cards.Length > 0 ){
			for( int idx = 0; idx < DataManager.gameinfo.raid.sp_cards.Length; idx++ ){
				if( this.ID == DataManager.gameinfo.raid.sp_cards[idx].cid ){
		            skillParameter sp_skillParam = DataManager.skill.get(DataManager.gameinfo.raid.sp_cards[idx].skill_id);
		            if(sp_skillParam.ability == ABILITY_TYPE.TargetRaidID || sp_skillParam.ability == ABILITY_TYPE.RaidIDPlus){
		                int raidId = (int)sp_skillParam.param0;
		                RaidEvent raid = DataManager.gameinfo.raid;
		                if(raid != null && raid.raid_id == raidId && raid.isOpen){
		                    return true;
		                }
		            }
				}
			}
		}
		return false;
	}

    public bool IsCoverAbility(){
        // True when the weapon skill is EventPointUp and its param0 matches the open cover event,
        // or, below, when the card ID is in that open event's sp_cards, with no skill check on
        // that path.
        weaponParameter weaponParam = DataManager.weapon.get(this.weaponid);
        skillParameter skillParam = null;
        if(weaponParam != null){
            skillParam = DataManager.skill.get(weaponParam.skill);
        }
        if(skillParam != null && weaponParam.skill > 0 && skillParam.ability == ABILITY_TYPE.EventPointUp){
            int coverId = (int)skillParam.param0;
            CoverEvent cover = DataManager.gameinfo.cover;
            if(cover != null && cover.cover_id == coverId && cover.isOpen){
                return true;
            }
        }
		// 対象カバーイベントのスペシャルカード?
        if(DataManager.gameinfo != null){
            CoverEvent cover = DataManager.gameinfo.cover;
        	if(cover != null){
	        	if(cover.isOpen && cover.sp_cards != null){
	        		for(int i=0;i<cover.sp_cards.Length;i++){
	        			if(cover.sp_cards[i] == this.ID){
							return true;	
						}
					}
				}
			}	
		}
		return false;
	}
	
	//征服カードですか？
    public bool IsConquestAbility(){
        // Only the weapon skill is checked: a ToubatsuID skill whose param0 equals the current
        // conquest event's suicide_id while that event is open.
        weaponParameter weaponParam = DataManager.weapon.get(this.weaponid);
        skillParameter skillParam = null;
        if(weaponParam != null){
            skillParam = DataManager.skill.get(weaponParam.skill);
        }
        if(skillParam != null && weaponParam.skill > 0 && skillParam.ability == ABILITY_TYPE.ToubatsuID){
            int toubatsuID = (int)skillParam.param0;
            ConquestEvent ev = DataManager.conquest.getCurrentCoquestEventData();
            if(ev != null && ev.suicide_id == toubatsuID && ev.isOpen){
                return true;
            }
        }
		return false;
	}

    public bool IsUzuAbility(){
		// Only character cards with a selected Uzu entry can qualify; the weapon skill is checked
		// first, then each of the card's own skills.
		if(type != CardType.Chara) return false;

		UzuSelectedInfo selectInfo = DataManager.Uzu.GetSelectedUzuInfo();
		if(selectInfo == null)return false;

        weaponParameter weaponParam = DataManager.weapon.get(this.weaponid);
        skillParameter skillParam = null;
        if(weaponParam != null){
            skillParam = DataManager.skill.get(weaponParam.skill);
        }
        if(skillParam != null && weaponParam.skill > 0){
            int uzuId = selectInfo._uzuId;
            if(skillParam.ability == ABILITY_TYPE.UzuID){
                int targetUzuTypeId = (int)skillParam.param0;
				// A param0 of -1 matches any selected Uzu ID.
				if(targetUzuTypeId == -1 || uzuId == targetUzuTypeId){
					return true;
				}
            }
        }

		int[] abilityIDs = this.skillid;
		if(abilityIDs != null){
			int uzuId = selectInfo._uzuId;
			for(int n=0;n<abilityIDs.Length;n++){
				skillParameter subSkill = DataManager.skill.get(abilityIDs[n]);
				// The card's own skills are checked as well as the weapon skill; ids with no skill
				// row are skipped.
				if(subSkill != null && subSkill.ability == ABILITY_TYPE.UzuID){
					int targetUzuTypeId = (int)subSkill.param0;
					if(targetUzuTypeId == -1 || uzuId == targetUzuTypeId){
						return true;
					}
				}
			}
		}

		return false;
	}

	public int getUzuAbilityPoint(){
		if(type != CardType.Chara)return 0;

		UzuSelectedInfo selectInfo = DataManager.Uzu.GetSelectedUzuInfo();
		if(selectInfo == null)return 0;

		// Sums param1 of every matching UzuID skill, with the same rules as IsUzuAbility. Example:
		// a weapon skill with param1 3 and one card skill with param1 2 give 5; a skill ID listed
		// twice is counted twice.
		int point = 0;
		
        weaponParameter weaponParam = DataManager.weapon.get(this.weaponid);
        skillParameter skillParam = null;
        if(weaponParam != null){
            skillParam = DataManager.skill.get(weaponParam.skill);
        }
        if(skillParam != null && weaponParam.skill > 0){
            int uzuId = selectInfo._uzuId;
            if(skillParam.ability == ABILITY_TYPE.UzuID){
                int targetUzuTypeId = (int)skillParam.param0;
				if(targetUzuTypeId == -1 || uzuId == targetUzuTypeId){
					point += (int)skillParam.param1;
				}
            }
        }

		int[] abilityIDs = this.skillid;
		if(abilityIDs != null){
			int uzuId = selectInfo._uzuId;
			for(int n=0;n<abilityIDs.Length;n++){
				skillParameter subSkill = DataManager.skill.get(abilityIDs[n]);
				if(subSkill != null && subSkill.ability == ABILITY_TYPE.UzuID){
					int targetUzuTypeId = (int)subSkill.param0;
					if(targetUzuTypeId == -1 || uzuId == targetUzuTypeId){
						point += (int)subSkill.param1;
					}
				}
			}
		}
		return point;
	}
	
    public bool IsEventAbility(){
        // Checks run in order raid, cover, conquest, Uzu, and the first true result returns.
        if(IsRaidAbility()){
            return true;
        }
        if(IsCoverAbility()){
            return true;
        }
        if(IsConquestAbility()){
            return true;
        }
		if(IsUzuAbility()){
			return true;
		}
        return false;
    }

    public WeaponParamType getWeaponType0(){
        int idx = currentWeapon;
        WeaponParamType result = getWeaponType0(idx);
        return result;
    }
    public WeaponParamType getWeaponType0(int index){
        // With no usable BP cell, the three slot getters return Atk_Bonus, Cri_Bonus and Def_Bonus
        // in turn; the overloads without an index read the cell at currentWeapon.
        WeaponParamType result = WeaponParamType.Atk_Bonus;
        if(weaponBP != null && weaponBP.Length > index){
            WeaponBP bp = weaponBP[index];
            if(bp != null){
                // A cell whose bpID0 is None counts as having no custom layout; the getters for
                // slots 1 and 2 also test bpID0.
                if(bp.bpID0 != WeaponParamType.None){
                    result = bp.bpID0;
                }
            }
        }
        return result;
    }

    public WeaponParamType getWeaponType1(){
        int idx = currentWeapon;
        WeaponParamType result = getWeaponType1(idx);
        return result;
    }
    public WeaponParamType getWeaponType1(int index){
        WeaponParamType result = WeaponParamType.Cri_Bonus;
        if(weaponBP != null && weaponBP.Length > index){
            WeaponBP bp = weaponBP[index];
            if(bp != null){
                if(bp.bpID0 != WeaponParamType.None){
                    result = bp.bpID1;
                }
            }
        }
        return result;
    }

    public WeaponParamType getWeaponType2(){
        int idx = currentWeapon;
        WeaponParamType result = getWeaponType2(idx);
        return result;
    }
    public WeaponParamType getWeaponType2(int index){
        WeaponParamType result = WeaponParamType.Def_Bonus;
        if(weaponBP != null && weaponBP.Length > index){
            WeaponBP bp = weaponBP[index];
            if(bp != null){
                if(bp.bpID0 != WeaponParamType.None){
                    result = bp.bpID2;
                }
            }
        }
        return result;
    }

	public void getWeaponTypeAll(out WeaponParamType type0, out WeaponParamType type1, out WeaponParamType type2){
        int idx = currentWeapon;
        getWeaponTypeAll(idx, out type0, out type1, out type2);
    }
	public void getWeaponTypeAll(int index, out WeaponParamType type0, out WeaponParamType type1, out WeaponParamType type2){
        // Defaults are set first so the out values are always assigned, even when the index is out
        // of range or the cell is null.
        type0 = WeaponParamType.Atk_Bonus;
        type1 = WeaponParamType.Cri_Bonus;
        type2 = WeaponParamType.Def_Bonus;
        if(weaponBP != null && weaponBP.Length > index){
            WeaponBP bp = weaponBP[index];
            if(bp != null){
                if(bp.bpID0 != WeaponParamType.None){
					type0 = bp.bpID0;
					type1 = bp.bpID1;
					type2 = bp.bpID2;
                }
            }
        }
	}

    public bool isSpWeapon(){
        int idx = currentWeapon;
        bool result = isSpWeapon(idx);
        return result;
    }
    public bool isSpWeapon(int index){
        // True under exactly the condition that makes the slot getters return the cell's own
        // values instead of the defaults.
        bool result = false;
        if(weaponBP != null && weaponBP.Length > index){
            WeaponBP bp = weaponBP[index];
            if(bp != null){
                if(bp.bpID0 != WeaponParamType.None){
                    result = true;
                }
            }
        }
        return result;
    }
    #endregion
    #region Static method

    //カードにキャラ武器BPを掛け合わせて武器からATKボーナスで得られる実値を返す
    public static int GetWeaponAtk(CardInfo info){
        if(info == null){
            return 0;
        }
        // Per BP point, a slot adds 100, 130 or 170 for Atk_Bonus, Atk_BonusPlus or
        // Atk_BonusPlus2nd; slots of any other type add nothing.
        int normal = 100;
        int plus = 130;
        int plus_2nd = 170;

        weaponParameter weaponData = DataManager.weapon.get(info.weaponid);
        //武器データなし
        if(weaponData == null) return 0;

        WeaponParamType type;
        WeaponParamType type2;
        WeaponParamType type3;
        // Slot types come from the weapon master, not from the card's weaponBP layout; the
        // master's three types pair with weaponAttack, weaponCritical and weaponGuard in that
        // order.
        type = (WeaponParamType)weaponData.type_atk;
        type2 = (WeaponParamType)weaponData.type_cri;
        type3 = (WeaponParamType)weaponData.type_grd;

        int bonus = 0;
        // Example: type_atk Atk_Bonus with weaponAttack 3 adds 300, and type_cri Atk_BonusPlus
        // with weaponCritical 2 adds 260, for 560 in total.
        if(type == WeaponParamType.Atk_Bonus){
            bonus += info.weaponAttack * normal;
        }
        if(type2 == WeaponParamType.Atk_Bonus){
            bonus += info.weaponCritical * normal;
        }
        if(type3 == WeaponParamType.Atk_Bonus){
            bonus += info.weaponGuard * normal;
        }
        //以下、武器が高性能の時用に加算
        if(type == WeaponParamType.Atk_BonusPlus){
            bonus += info.weaponAttack * plus;
        }
        if(type2 == WeaponParamType.Atk_BonusPlus){
            bonus += info.weaponCritical * plus;
        }
        if(type3 == WeaponParamType.Atk_BonusPlus){
            bonus += info.weaponGuard * plus;
        }

		if(type == WeaponParamType.Atk_BonusPlus2nd){
            bonus += info.weaponAttack * plus_2nd;
        }
        if(type2 == WeaponParamType.Atk_BonusPlus2nd){
            bonus += info.weaponCritical * plus_2nd;
        }
        if(type3 == WeaponParamType.Atk_BonusPlus2nd){
            bonus += info.weaponGuard * plus_2nd;
        }

        return bonus;
    }

    //カードにキャラ武器BPを掛け合わせて武器からHPボーナスで得られる実値を返す
    public static int GetWeaponHP(CardInfo info){
        if(info == null){
            return 0;
        }
        // Per BP point, a slot adds 60, 80 or 100 for Shield_MaxHp, Shield_MaxHpPlus or
        // Shield_MaxHpPlus2nd; the pairing of master slot types with BP fields is the same as in
        // GetWeaponAtk.
        int normal = 60;
        int plus = 80;
        int plus_2nd = 100;

        weaponParameter weaponData = DataManager.weapon.get(info.weaponid);
        //武器データなし
        if(weaponData == null) return 0;
        
        WeaponParamType type;
        WeaponParamType type2;
        WeaponParamType type3;
        type = (WeaponParamType)weaponData.type_atk;
        type2 = (WeaponParamType)weaponData.type_cri;
        type3 = (WeaponParamType)weaponData.type_grd;

        int bonus = 0;
        // Example: type_grd Shield_MaxHpPlus with weaponGuard 4 adds 320; a null card or a weapon
        // ID with no master row returns 0.
        if(type == WeaponParamType.Shield_MaxHp){
            bonus += info.weaponAttack * normal;
        }
        if(type2 == WeaponParamType.Shield_MaxHp){
            bonus += info.weaponCritical * normal;
        }
        if(type3 == WeaponParamType.Shield_MaxHp){
            bonus += info.weaponGuard * normal;
        }
        //以下、武器が高性能の時用に加算
        if(type == WeaponParamType.Shield_MaxHpPlus){
            bonus += info.weaponAttack * plus;
        }
        if(type2 == WeaponParamType.Shield_MaxHpPlus){
            bonus += info.weaponCritical * plus;
        }
        if(type3 == WeaponParamType.Shield_MaxHpPlus){
            bonus += info.weaponGuard * plus;
        }

		if(type == WeaponParamType.Shield_MaxHpPlus2nd){
            bonus += info.weaponAttack * plus_2nd;
        }
        if(type2 == WeaponParamType.Shield_MaxHpPlus2nd){
            bonus += info.weaponCritical * plus_2nd;
        }
        if(type3 == WeaponParamType.Shield_MaxHpPlus2nd){
            bonus += info.weaponGuard * plus_2nd;
        }
        return bonus;
    }
    #endregion
}
