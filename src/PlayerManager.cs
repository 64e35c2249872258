/*
 * Runs the player side of a battle: it builds asset load requests for the party and helper, spawns
 * party, helper and support units onto grid cells, and answers the battle's questions about
 * party-wide abilities. GenerateParty spawns the units and grants starting mana. It then calls
 * PartyAbilityHPCheck and PartyAbilityCheck, and the flags that PartyAbilityCheck sets let most
 * ability queries and hooks skip their member walk when no member holds a relevant ability.
 * FixedUpdate counts down the unit switch and skill chain timers and rebuilds the FieldJobType
 * mask that the union job and field job checks read. ExecSkill keeps the chain list of unit
 * indexes that the chain time and cost cut queries consult. ExecResult, SetExperience and
 * ClearExperience drive the result screen, and every method relies on the manager references that
 * Start caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーマネージャクラス
/// </summary>
public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// The single static instance that Get returns. Awake stores only the first instance, while
	/// OnDestroy sets it back to null on whichever instance is destroyed, so after that Get returns
	/// null until another PlayerManager wakes.
	/// </summary>
	private static PlayerManager _mgr = null;

	/// <summary>
	/// Read-only view of the job mask that FixedUpdate rebuilds on each tick. Between ticks it can
	/// still include a unit that has just died or been swapped out, because nothing else in this
	/// class rewrites it.
	/// </summary>
	internal int FieldJobType
	{
		get
		{
			return _FieldJobType;
		}
	}
	int _numLeft;					// 残りユニット数
	/// <summary>
	/// Counter handed out as each spawned unit's _index and used in its object name, then
	/// incremented. Party, helper and support units all draw from it, and ContinueParty sets it
	/// back to 0 before regenerating the party.
	/// </summary>
	int _idx;						// ユニットのIDを増やすためのカウンタ
	/// <summary>
	/// Seconds left until a requested switch is carried out. RequestSwitch sets it to 1 and
	/// FixedUpdate subtracts the battle delta time, acting once when it crosses zero; at zero or
	/// below nothing counts down.
	/// </summary>
	float _switchTimer;				// プレイヤーチェンジタイマー
	/// <summary>
	/// Raised by FixedUpdate when a switch really swaps two units, and returned by GetSwitchFlag.
	/// Nothing in this class lowers it again, so once true it stays true for this manager's
	/// lifetime.
	/// </summary>
	bool _switchFlag;				// プレイヤーチェンジフラグ（カメラワーク用）
	/// <summary>
	/// Unit that leaves the field in a pending switch. It stays set until the timer expires, so
	/// IsSwitch can report it and FixedUpdate can stop the blink that RequestSwitch started on it.
	/// </summary>
	CharaBehavior _charaFront;		// プレイヤーチェンジ前のキャラクタ
	/// <summary>
	/// Unit that should enter the field in a pending switch. When the timer expires it must be
	/// alive and inactive, or the request is dropped.
	/// </summary>
	CharaBehavior _charaBack;		// プレイヤーチェンジ後のキャラクタ
	/// <summary>
	/// Time left for the current skill chain. ExecSkill sets it to 15 on each player skill,
	/// FixedUpdate counts it down, and GetSkillChainTime reports it to units that could still join
	/// the chain.
	/// </summary>
	float _skillTimer;				// スキルチェインタイマー
	/// <summary>
	/// Only stored and returned through the skillFinish property; no method in this class reads it.
	/// </summary>
	bool _skillFinish;				// スキル終了フラグ
	
	/// <summary>
	/// Unit indexes (_index) of the players whose skills form the running chain, in firing order.
	/// An index never appears twice, because ExecSkill clears the list before adding a unit that is
	/// already in it.
	/// </summary>
	List<int> _skillChain = new List<int>();	// スキル間のリスト

	// 永続的なアセットバンドルリソースを参照カウント参照するために記憶しておいて、start->destroy時に解放する
	List<string> _loadCacheList = null;

	/// <summary>
	/// Reused member buffers, one for each method that fills them: PartyAbilityHPCheck,
	/// PartyAbilityCheck and ExecWaveBonus. Each method clears its own buffer before filling it, so
	/// the lists are reused across calls without carrying stale members.
	/// </summary>
	private List<CharaBehavior> _listMemberListBuf_PartyAbilityHPCheck = new List<CharaBehavior>();
	private List<CharaBehavior> _listMemberListBuf_PartyAbilityCheck = new List<CharaBehavior>();
	private List<CharaBehavior> _listMemberListBuf_ExecWaveBonus = new List<CharaBehavior>();

    /// <summary>
    /// True once any member holds one of the stat ability types listed in PartyAbilityCheck. While
    /// it is false, GetAbilityAttack, GetAbilityWalkSpeed and GetAbilityDefence return 1.0 without
    /// walking the party.
    /// </summary>
    bool _bHaveParamUpAbility = false;
    /// <summary>
    /// Gate for ExecWaveBonus. GenerateParty clears this flag and the one above before spawning
    /// units, and PartyAbilityCheck, called at the end of GenerateParty, rebuilds both from the new
    /// party.
    /// </summary>
    bool _bhaveWaveBonusAbility = false;
    /// <summary>
    /// Gate for the three party ability hooks checkKillPartyAbility, checkExecSkillPartyAbility and
    /// checkSkillPartyAbility. It only applies when the attacker is a player; for other attacker
    /// types the hooks run whatever this flag holds.
    /// </summary>
    bool _bHaveSkillPartyAbility = false;
    /// <summary>
    /// When false, GetAbilityCritical skips the party walk and returns 0, the lower bound of its
    /// clamp.
    /// </summary>
    bool _bHaveCriticalUpAbility = false;
    /// <summary>
    /// When false, GetAbilityCriticalDmg skips the party walk and returns 0.
    /// </summary>
    bool _bHaveCriticalDmgUpAbility = false;
    /// <summary>
    /// When false, GetAbilityAttackFlag returns 0, which adds no target flags.
    /// </summary>
    bool _bHaveAttackFlagAbility = false;
    /// <summary>
    /// When false, checkAbilityManaPower returns before looking at any member.
    /// </summary>
    bool _bHaveAbilityManaPower = false;
    bool _bHaveSuperSkillAbility = false;
    /// <summary>
    /// Starts at 0, so FieldJobType reports an empty field until the first FixedUpdate has run
    /// after the units are spawned.
    /// </summary>
    int _FieldJobType = 0;
    /// <summary>
    /// Mana count kept in a MemShuffle.ParamS_int rather than a plain int. The SkillUsedMana
    /// property reads and writes it only through Value, and nothing else in this class touches it.
    /// </summary>
    MemShuffle.ParamS_int _SkillUsedMana = new MemShuffle.ParamS_int(0);
    internal int SkillUsedMana
    {
        get
        {
            return _SkillUsedMana.Value;
        }
        set
        {
            _SkillUsedMana.Value = value;
        }
    }

	/// <summary>
	/// Callback shape used by ExecAutoMotionTargeType. isAllTarget is false when only the ability
	/// holder is affected, and true when the call comes from the loop over every living member.
	/// </summary>
	private delegate void MapObjectBaseLoopFunc(CharaBehavior target, bool isAllTarget);

	//-------------------------------------毎回変わるパラメータ-----------------------
	BattleManager _battleManager;
	/// <summary>
	/// These manager references are filled in Start and cleared in OnDestroy. GenerateParty,
	/// FixedUpdate and the ability queries use them without null checks, so they rely on Start
	/// having run first.
	/// </summary>
	InterfaceManager _interfaceManager;
	GroundManager _groundManager;

	// 起動
	public void Awake()
	{
		// Only the first instance registers itself. A later PlayerManager still resets its own
		// counter, but Get keeps returning the earlier instance until that instance is destroyed.
		if (_mgr == null)
		{
			_mgr = this;
		}

		_idx = 0;
	}

	/// <summary>
	/// Returns the registered instance, or null before any Awake and after OnDestroy. ExecSkill and
	/// CompFieldJobType call this instead of using this, so they act on whichever instance is
	/// registered.
	/// </summary>
	public static PlayerManager Get()
	{
		return _mgr;
	}

	// 最初のフレームの前に呼ばれる
	public void Start()
	{
		// The three managers are looked up only here, so every later use goes through these cached
		// fields.
		_battleManager = BattleManager.Get();
		_interfaceManager = InterfaceManager.Get();
		_groundManager = GroundManager.Get();
	}

	// 破棄
	public void OnDestroy()
	{
		// Clears the static instance unconditionally, so Get returns null after any PlayerManager
		// is destroyed. The cached manager references are dropped with it.
		_mgr = null;
		_battleManager = null;
		_interfaceManager = null;
		_groundManager = null;
	}
	// 自分のターンで必ず呼ばれるアップデート
	public void FixedUpdate()
	{
		// The enemy manager is fetched on every tick. If there is none, the drama check is skipped
		// and the player update runs.
		EnemyManager enemyMgr = EnemyManager.Get();
		// Nothing below runs while an enemy battle drama plays, so the switch timer and the skill
		// chain timer both pause.
		if (enemyMgr != null && enemyMgr.isBattleDrama)
		{
			return;
		}

		// プレイヤーチェンジ処理
		if (_switchTimer > 0.0f)
		{
			// Counts down with BattleManager.GetDeltaTime, the same clock as the skill chain timer
			// below. A tick that crosses zero runs the expiry block exactly once, because the
			// timer stays at or below zero afterwards.
			_switchTimer -= BattleManager.GetDeltaTime();
			if (_switchTimer <= 0.0f)
			{
				// The blink started by RequestSwitch is turned off before the swap checks, so it
				// ends whether or not the swap goes ahead.
				if (_charaFront != null)
				{
					_charaFront.charaMat.SetBlink2(false);
				}

				// The swap happens only if the front unit is still on the field and the back unit
				// is alive and waiting. If either condition fails when the timer runs out, the
				// request is dropped without a swap.
				if (_charaFront != null && _charaFront.IsAlive() && _charaFront._isActive &&
					_charaBack != null && _charaBack.IsAlive() && _charaBack._isActive == false)
				{
					// The outgoing unit is deactivated and the incoming one activated before the
					// job mask is rebuilt further down in this same tick. The mask therefore
					// already counts the incoming unit, and the UpdateSub loop starts updating the
					// outgoing one.
					_charaFront.SetActive(false);
					_charaBack.SetActive(true);
					// The incoming unit is placed at depth row 1 of the far column, then sent to
					// the outgoing unit's return target.
					_charaBack.cachedTransform.position = GroundManager.GetPos(GroundManager.groundWidth, 1);

					// The incoming unit inherits the outgoing unit's _returnTarget and is sent
					// straight to it from the spawn point set above.
					_charaBack._returnTarget = _charaFront._returnTarget;
					_charaBack.RequestMoveTarget(_charaFront._returnTarget, true, false);
					_switchFlag = true;
				}
				// The pair is always cleared once the timer expires, so IsSwitch returns false
				// afterwards whether or not the swap happened.
				_charaFront = null;
				_charaBack = null;
			}
		}
		// スキルチェインタイマー
		if (_skillTimer > 0.0f)
		{
			_skillTimer -= BattleManager.GetDeltaTime();
			if (_skillTimer <= 0.0f)
			{
				// チェイン終了
				_skillChain.Clear();
			}
		}

		// The mask is cleared before it is rebuilt, so a unit that died or was swapped out stops
		// counting from this tick onward.
		_FieldJobType = 0;
		List<CharaBehavior> charaList = _battleManager.GetAllCharaList(eCharaType.PLAYER);
		for (int ix = 0; ix < charaList.Count; ix++)
		{
			CharaBehavior chr = charaList[ix];
			if (chr == null || !chr._isActive || !chr.IsAlive())
			{
				continue;
			}
			// This rebuilds the mask of jobs on the field every tick, from active living players
			// only. For example, jobs 0 and 3 on the field give 0b1001. GetAbilityAttack,
			// GetAbilityWalkSpeed, GetAbilityDefence and CompFieldJobType read it through
			// FieldJobType.
			_FieldJobType |= (1 << (int)chr._param.jobType);
		}

		// Only inactive living players get UpdateSub here; active ones are not updated in this
		// loop.
		for (int ix = 0; ix < charaList.Count; ix++)
		{
			CharaBehavior chr = charaList[ix];
			if (chr == null || chr._isActive == true || !chr.IsAlive())
			{
				continue;
			}
			chr.UpdateSub();
		}
	}

	/// <summary>
	/// 必要なアセットを返却する
	/// </summary>
	/// <returns></returns>
	public List<CharacterFactory.cLoadRequestData> RequestAssetBundle()
	{
		// all_rareDataList gathers only the party's requests and feeds the static keep list.
		// new_partner_info_request_list gathers both the party's and the helper's requests, and it
		// is the list that is returned.
		List<CharacterFactory.cLoadRequestData> all_rareDataList = new List<CharacterFactory.cLoadRequestData>();
		List<CharacterFactory.cLoadRequestData> new_partner_info_request_list = new List<CharacterFactory.cLoadRequestData>();

		// プレイヤーのアセットをロードキューに追加
		long[] myparty;
		// Conquest battles read the party from conquest data, and every other mode uses the
		// player's own saved party. Either way, DataManager.battle.partyIdx selects which party.
		if (DataManager.battle.getBattleMode() == BattleMode.Conquest)
		{
			// コンクエストの場合
			myparty = DataManager.conquest.GetParty(DataManager.battle.partyIdx);
		}
		else
		{
			// コンクエスト以外の場合
			myparty = DataManager.user.player.GetParty(DataManager.battle.partyIdx);
		}
		// Each entry is a card index. Entries that resolve to no CardInfo are skipped, so empty
		// slots add no requests.
		for (int ix = 0; ix < myparty.Length; ix++)
		{
			CardInfo info = DataManager.user.player.GetCardInfoByIndex(myparty[ix]);
			if (info != null)
			{
				// The third argument is true for party members and false for both helper paths
				// below. Each result list goes into both collections, so party assets are kept and
				// also returned.
				List<CharacterFactory.cLoadRequestData> rareDataList = CharacterFactory.LoadCharacter(info.ID, info.weaponid, true, eCharaType.PLAYER, false);

				all_rareDataList.AddRange(rareDataList);

				new_partner_info_request_list.AddRange(rareDataList);
			}
		}

		// 永続的にキャッシュするリソースはリストにして解放しない
		_loadCacheList = CharacterFactory.getFullPathList(all_rareDataList);
		// Party assets are kept in the static cache; the helper's assets are loaded but not added
		// to the keep list.
		AssetBundleManager.Get().ReleaseStaticWithIgnoreList(_loadCacheList);

		// ヘルプキャラクタの追加
		// クエストの挑戦に使ったフレンドヘルプがある場合
		FixedHelperData fhd = null;
		// A fixed helper lookup needs a last played quest. Without one, only the selected helper
		// can add requests.
		if (DataManager.quest.lastPlayedQuest != null)
		{
			fhd = DataManager.quest.GetFixedHelperData(DataManager.quest.lastPlayedQuest.quest_id);
		}

		// A fixed helper takes priority over the selected helper, and only one of them adds
		// requests. The fixed helper is loaded by chara id with weapon id -1 instead of a card's
		// weapon id.
		if (fhd != null)
		{
			// 固定ヘルプキャラがいる場合
			List<CharacterFactory.cLoadRequestData> rareDataList = CharacterFactory.LoadCharacter(fhd.cid, -1, false, eCharaType.PLAYER, false);
			new_partner_info_request_list.AddRange(rareDataList);
		}
		else if (DataManager.battle.selectedHelper != null)
		{
			// その他、通常ヘルプキャラの場合
			CardInfo info = DataManager.battle.selectedHelper.card;
			List<CharacterFactory.cLoadRequestData> rareDataList = CharacterFactory.LoadCharacter(info.ID, info.weaponid, false, eCharaType.PLAYER, false);
			new_partner_info_request_list.AddRange(rareDataList);
		}

		// Party requests come first, followed by the requests of at most one helper.
		return new_partner_info_request_list;
	}

    /// <summary>
    /// バトル開始時のパーティのHP増減アビリティチェック
    /// </summary>
    private void PartyAbilityHPCheck()
    {
		// Clearing first keeps members from an earlier call out of the buffer before GetMemberList
		// fills it.
		_listMemberListBuf_PartyAbilityHPCheck.Clear();
		_battleManager.GetMemberList(_listMemberListBuf_PartyAbilityHPCheck, eCharaType.PLAYER, false, false, true, false);

        BattleMode battle_mode = DataManager.battle.getBattleMode();
        bool bIsConquest = (battle_mode == BattleMode.Conquest);
        bool bIsRaidIDUp = (DataManager.gameinfo.raid != null && battle_mode == BattleMode.RaidBoss);
        // This HP adjustment only applies in conquest battles, or in raid boss battles where raid
        // data exists.
        if (!bIsConquest && !bIsRaidIDUp)
        {
            return;
        }

        // Every member is paired with every member, itself included. i picks the recipient whose
        // HP may change, and j picks the holder whose abilities are read. With four members that
        // is sixteen pair checks.
        for (int i = 0; i < _listMemberListBuf_PartyAbilityHPCheck.Count; i++)
        {
            CharaBehavior chr = _listMemberListBuf_PartyAbilityHPCheck[i];
            BattleParam chr_battle_param = chr._param;

			// 共闘キャラかどうかを判定するにゃ
            for (int j = 0; j < _listMemberListBuf_PartyAbilityHPCheck.Count; j++)
            {
                CharaBehavior member_chr = _listMemberListBuf_PartyAbilityHPCheck[j];
				
                if (bIsConquest)
                {
                    // コンクエストの場合
                    int suicide_id = DataManager.conquest.getCurrentSuicideId();
                    // Only abilities whose param0 equals the current conquest event id apply; the
                    // id is fetched again for each pair.
                    PartyAbilityHPCheck_sub(chr_battle_param, member_chr, ABILITY_TYPE.ToubatsuID, suicide_id);
                }
                if (bIsRaidIDUp)
                {
                    // IDレイドの場合
                    int raid_id = DataManager.gameinfo.raid.raid_id;
                    // Raid abilities match on the current raid id instead. Conquest and raid boss
                    // are different modes, so at most one of these two calls runs for a pair.
                    PartyAbilityHPCheck_sub(chr_battle_param, member_chr, ABILITY_TYPE.RaidIDPlus, raid_id);
                }
            }
        }
    }
    /// <summary>
    /// Multiplies the recipient's max HP by param4 for each of the holder's entries of one ability
    /// type, when the entry's event id matches and its target rule picks the recipient.
    /// cb_battle_param is the recipient and chr is the holder.
    /// </summary>
    private void PartyAbilityHPCheck_sub(BattleParam cb_battle_param, CharaBehavior chr, ABILITY_TYPE ability_type, int event_id)
    {
        if (!chr._param.haveAbility(ability_type))
        {
            return;
        }

        List<skillParameter> ability_list = chr._param.GetAbilityList(ability_type);
        if (ability_list.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < ability_list.Count; i++)
        {
            skillParameter skill_param = ability_list[i];

            // アビリティの対象イベントが一致しているか
            int target_event_id = (int)skill_param.param0;
            // param0 is cast to int before the compare, so a stored 12.7 matches event id 12.
            if (event_id != target_event_id)
            {
                continue;
            }

            // param4 is the HP multiplier and param5 is the target mode. A mode of 0 means the
            // holder only, and any other value means the job or weapon filter below.
            float target_rate = skill_param.param4;
            int target_type = (int)skill_param.param5;
            bool isTarget = false;
            if (target_type == 0)
            {
                // 自分自身
                if (cb_battle_param == chr._param)
                {
                    isTarget = true;
                }
            }
            else
            {
                // 対象ジョブ、武器が一致しているか
                int job_flag = skill_param.iParam0;
                // A non-zero job flag decides on its own. The weapon flag is read only when the
                // job flag is 0, and a weapon flag of 0 then matches every recipient.
                if (job_flag != 0)
                {
                    isTarget = Constants.GetJobFlag(job_flag, cb_battle_param.jobType);
                }
                else
                {
                    long weapon_flag = skill_param.flag;
                    // Example: weapon flag 0b0100 against a recipient weapon flag 0b0110 overlaps
                    // in bit 2, so the recipient qualifies.
                    isTarget = ((weapon_flag == 0) || (weapon_flag & cb_battle_param.weaponTypeAttackFlag) != 0);
                }
            }

            if (isTarget)
            {
                // 対象だったら倍率を適用する
                if (target_rate <= Mathf.Epsilon) { target_rate = 1.0f; }

                // A param4 of 0 or below is treated as 1.0. That leaves max HP as it was, but
                // still refills current HP to it.
                int chr_hp = cb_battle_param.hpMax;
                // The product is truncated toward zero: 1234 × 1.1 is 1357.4, which gives 1357.
                int add_hp = (int)(chr_hp * target_rate);
                // The new maximum HP is at least 1, so inv_hpMax never divides by zero.
                if (add_hp <= 0) { add_hp = 1; } //最低　１　は保証する
                // This overwrites both max HP and current HP, so the character starts the battle
                // full at the new value. It runs once per matching holder, so the factors
                // multiply. For example, 1000 × 1.5 × 1.5 gives 2250.
                cb_battle_param.hpMax = add_hp;
                cb_battle_param.hp = add_hp;
                cb_battle_param.inv_hpMax = 1.0f / (float)add_hp;
            }
        }
    }

	/// <summary>
	/// パーティのアビリティ一括チェック
	/// </summary>
	public void  PartyAbilityCheck()
	{
		// Every flag is cleared first, so the result reflects only the members present now, and an
		// ability that has left the party stops counting.
		_bHaveParamUpAbility = false;
        _bhaveWaveBonusAbility = false;
        _bHaveSkillPartyAbility = false;
        _bHaveCriticalUpAbility = false;
        _bHaveCriticalDmgUpAbility = false;
        _bHaveAttackFlagAbility = false;
        _bHaveAbilityManaPower = false;
        _bHaveSuperSkillAbility = false;

		_listMemberListBuf_PartyAbilityCheck.Clear();
		// The member list is fetched with the same arguments as in PartyAbilityHPCheck, so both
		// checks see the same set of units.
		_battleManager.GetMemberList(_listMemberListBuf_PartyAbilityCheck, eCharaType.PLAYER, false, false, true, false);

		// Each block below runs only until one member sets its flag. Later members skip the
		// haveAbility calls for that flag.
		for (int i = 0; i < _listMemberListBuf_PartyAbilityCheck.Count; i++)
		{
			CharaBehavior cb = _listMemberListBuf_PartyAbilityCheck[i];
            //パラメータ増減アビリティのチェック
            if (!_bHaveParamUpAbility)
            {
                BattleParam cb_param = cb._param;
                // Any of these types makes the three stat queries do their full walk. RaidIDPlus
                // and ToubatsuID are included because GetAbilityAttack reads them through
                // GetAbilityAttack_sub.
                if (cb_param.haveAbility(ABILITY_TYPE.PartyUp) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthJob) ||
                    cb_param.haveAbility(ABILITY_TYPE.Backup) ||
                    cb_param.haveAbility(ABILITY_TYPE.UnionJob) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthWeapon) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthHome) ||
                    cb_param.haveAbility(ABILITY_TYPE.RaidIDPlus) ||
                    cb_param.haveAbility(ABILITY_TYPE.ToubatsuID) ||
                    cb_param.haveAbility(ABILITY_TYPE.TargetStageAll) ||
                    cb_param.haveAbility(ABILITY_TYPE.ManaSlotUp) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthJob2))
                {
                    _bHaveParamUpAbility = true;
                }
            }

            //ウェーブボーナスアビリティのチェック振り分け
            if (!_bhaveWaveBonusAbility)
            {
                BattleParam cb_param = cb._param;
                // Besides the listed types, haveWaveBonusAbility lets BattleParam report further
                // wave bonus abilities of its own.
                if (cb_param.haveAbility(ABILITY_TYPE.WaveHealAll) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveUp) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveHeal) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveHealOne) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveSupport) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveSupportAll) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveHealTarget) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveScrapConvert) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveShield) ||
                    cb_param.haveAbility(ABILITY_TYPE.WaveManaGet) ||
                    cb_param.haveWaveBonusAbility())
                {
                    _bhaveWaveBonusAbility = true;
                }
            }

            //スキル関連アビリティのチェック
            if (!_bHaveSkillPartyAbility)
            {
                BattleParam cb_param = cb._param;
                // havePartyAbility lets BattleParam add its own party abilities to the listed
                // skill types.
                if (cb_param.haveAbility(ABILITY_TYPE.AutoMotion) ||
                    cb_param.haveAbility(ABILITY_TYPE.ChainCostCut) ||
                    cb_param.haveAbility(ABILITY_TYPE.AutoMotionEnemyCount) ||
                    cb_param.haveAbility(ABILITY_TYPE.AutoMotionFieldJob) ||
                    cb_param.haveAbility(ABILITY_TYPE.AddSuperSkill) ||
                    cb_param.haveAbility(ABILITY_TYPE.SuperSkillSupport) ||
                    cb_param.havePartyAbility())
                {
                    _bHaveSkillPartyAbility = true;
                }
            }

            //クリティカル確率向上アビリティのチェック
            if (!_bHaveCriticalUpAbility)
            {
                BattleParam cb_param = cb._param;
                // These are exactly the types GetAbilityCritical adds chance from. Backup counts
                // through the benched branch, and the rest count through active members.
                if (cb_param.haveAbility(ABILITY_TYPE.Backup) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthWeapon) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthHome) ||
                    cb_param.haveAbility(ABILITY_TYPE.TargetStageAll) ||
                    cb_param.haveAbility(ABILITY_TYPE.ManaSlotUp) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthJob2))
                {
                    _bHaveCriticalUpAbility = true;
                }
            }

            //クリティカルダメージUPアビリティのチェック
            if (!_bHaveCriticalDmgUpAbility)
            {
                BattleParam cb_param = cb._param;
                // These three are the only types GetAbilityCriticalDmg sums, so any other ability
                // leaves crit damage at 0.
                if (cb_param.haveAbility(ABILITY_TYPE.TargetStageAll) ||
                    cb_param.haveAbility(ABILITY_TYPE.ManaSlotUp) ||
                    cb_param.haveAbility(ABILITY_TYPE.StrengthJob2))
                {
                    _bHaveCriticalDmgUpAbility = true;
                }
            }

            //攻撃対象フラグ変更のチェック
            if (!_bHaveAttackFlagAbility)
            {
                BattleParam cb_param = cb._param;
                // StrengthHome is the only ability GetAbilityAttackFlag reads.
                if (cb_param.haveAbility(ABILITY_TYPE.StrengthHome))
                {
                    _bHaveAttackFlagAbility = true;
                }
            }

            //マナ技の威力向上アビリティのチェック
            if (!_bHaveAbilityManaPower)
            {
                BattleParam cb_param = cb._param;
                // ManaPower is the ability checkAbilityManaPower looks for.
                if (cb_param.haveAbility(ABILITY_TYPE.ManaPower))
                {
                    _bHaveAbilityManaPower = true;
                }
            }
            
            //スーパースキルアビリティ所有のチェック
            if (!_bHaveSuperSkillAbility)
            {
                BattleParam cb_param = cb._param;
                if (cb_param.haveAbility(ABILITY_TYPE.SuperSkillSupport))
                {
                    _bHaveSuperSkillAbility = true;
                }
            }
		}
		// The buffer is emptied again so it holds no member references between calls.
		_listMemberListBuf_PartyAbilityCheck.Clear();
	}

	// プレイヤーキャラクタ生成
	public void GenerateParty(bool isContinue)
	{
		// Only the kBattle0508C field places support units on the grid and gives them the entry
		// behaviour. Every other field type leaves bAllyFrontPos false.
		BattleManager.eBattleFieldType battleFieldType = _groundManager._kBattleFieldType;
		bool bAllyFrontPos = false;
		switch (battleFieldType)
		{
		case BattleManager.eBattleFieldType.kBattle0508C:
			bAllyFrontPos = true;
			break;
		default:
			bAllyFrontPos = false;
			break;
		}

		int groundWidth = GroundManager.groundWidth;
		int groundDepth = GroundManager.groundDepth;

		// occuArr is sized by playerAreaWidth and indexed by column minus frontLine. Every column
		// used in the slot tables must therefore fall between frontLine and frontLine +
		// playerAreaWidth - 1.
		int playerAreaWidth = GroundManager.playerAreaWidth;
		int frontLine       = GroundManager.frontLine;

		// プレイヤーの初期配置
		int[][] posWarriorArr = new int[7][];
		int[][] posArcherArr  = new int[7][];
		int[][] posHealerArr  = new int[7][];
		// Each table lists seven [column, row] slots for one job group, in order of preference.
		// Warriors start at frontLine, archers at the last column, and healers one column in from
		// it. Depth 3 uses rows 0 to 2, and any other depth is laid out for rows 0 to 4.
		if (groundDepth == 3)
		{
			// 奥行き3マス
			posWarriorArr[0] = new int[] { frontLine + 0, 1 }; // 中央
			posWarriorArr[1] = new int[] { frontLine + 0, 2 };
			posWarriorArr[2] = new int[] { frontLine + 0, 0 };
			posWarriorArr[3] = new int[] { frontLine + 1, 1 };
			posWarriorArr[4] = new int[] { frontLine + 1, 2 };
			posWarriorArr[5] = new int[] { frontLine + 1, 0 };
			posWarriorArr[6] = new int[] { frontLine + 2, 1 };

			// フロント、バックの弓
			posArcherArr[0] = new int[] { groundWidth - 1, 1 }; //後方、中央
			posArcherArr[1] = new int[] { groundWidth - 1, 0 };
			posArcherArr[2] = new int[] { groundWidth - 1, 2 };
			posArcherArr[3] = new int[] { groundWidth - 2, 1 };
			posArcherArr[4] = new int[] { groundWidth - 2, 0 };
			posArcherArr[5] = new int[] { groundWidth - 2, 2 };
			posArcherArr[6] = new int[] { groundWidth - 3, 1 };

			// フロント、バックの回復
			posHealerArr[0] = new int[] { groundWidth - 2, 1 };
			posHealerArr[1] = new int[] { groundWidth - 2, 0 };
			posHealerArr[2] = new int[] { groundWidth - 2, 2 };
			posHealerArr[3] = new int[] { groundWidth - 3, 0 };
			posHealerArr[4] = new int[] { groundWidth - 3, 2 };
			posHealerArr[5] = new int[] { groundWidth - 3, 1 };
			posHealerArr[6] = new int[] { groundWidth - 1, 1 };
		}
		else
		{
			// 奥行き5マス
			posWarriorArr[0] = new int[] { frontLine + 0, 2 }; // 中央
			posWarriorArr[1] = new int[] { frontLine + 0, 3 };
			posWarriorArr[2] = new int[] { frontLine + 0, 1 };
			posWarriorArr[3] = new int[] { frontLine + 0, 4 };
			posWarriorArr[4] = new int[] { frontLine + 0, 0 };
			posWarriorArr[5] = new int[] { frontLine + 1, 4 };
			posWarriorArr[6] = new int[] { frontLine + 1, 0 };

			posArcherArr[0] = new int[] { groundWidth - 1, 2 };
			posArcherArr[1] = new int[] { groundWidth - 1, 1 };
			posArcherArr[2] = new int[] { groundWidth - 1, 3 };
			posArcherArr[3] = new int[] { groundWidth - 1, 0 };
			posArcherArr[4] = new int[] { groundWidth - 1, 4 };
			posArcherArr[5] = new int[] { groundWidth - 2, 0 };
			posArcherArr[6] = new int[] { groundWidth - 2, 4 };

			posHealerArr[0] = new int[] { groundWidth - 2, 2 };
			posHealerArr[1] = new int[] { groundWidth - 2, 1 };
			posHealerArr[2] = new int[] { groundWidth - 2, 3 };
			posHealerArr[3] = new int[] { groundWidth - 2, 0 };
			posHealerArr[4] = new int[] { groundWidth - 2, 4 };
			posHealerArr[5] = new int[] { groundWidth - 1, 0 };
			posHealerArr[6] = new int[] { groundWidth - 1, 4 };
		}

		// Every cell starts false. The party loop marks the cells it uses, and on kBattle0508C the
		// support loop marks its cells in the same array, so supports avoid party cells.
		bool[][] occuArr = new bool[playerAreaWidth][]; // プレイヤー/敵エリアを通して、占有されたセルがあればtrueが設定されている
		for (int ix = 0; ix < playerAreaWidth; ix++)
		{
			occuArr[ix] = new bool[groundDepth];
		}

		// Every spawned unit, party or support, is parented under the battle manager's character
		// group.
		Transform tmpTransform = _battleManager.Group_Chara;

		// パーティのユニットを生成
		bool isConquest = false;
		PartyForm pform = null;
		if (DataManager.battle.getBattleMode() == BattleMode.Conquest)
		{
			// コンクエストの場合
			isConquest = true;
			pform = DataManager.conquest.GetPartyForm(DataManager.battle.partyIdx);
		}
		else
		{
			// コンクエスト以外の場合
			pform = DataManager.user.player.GetPartyForm(DataManager.battle.partyIdx);
		}
		// supMainForm and supSubForm are read at the same indexes as mainForm and subForm, so each
		// must be at least as long as its partner.
		long[] mainForm = pform.mainForm;
		long[] subForm = pform.subForm;

		// Only these two flags are cleared here. PartyAbilityCheck, which runs at the end, clears
		// and rebuilds all of them.
		_bHaveParamUpAbility = false;
        _bhaveWaveBonusAbility = false;

		PanelCharaInfo panelInfo = _interfaceManager.GetCharaInfo();

        PanelManaGage panelManaGage = _interfaceManager.GetManaGagePanel();

        DebugUtils.Assert(mainForm != null, "Start Party Not Assigned");

		FixedHelperData fhd = null;
		charaParameter fhChr = null;
		// The fixed helper is used only when its chara data also resolves. If fhChr is null, the
		// extra iteration falls back to the selected helper.
		if (DataManager.quest.lastPlayedQuest != null)
		{
			fhd = DataManager.quest.GetFixedHelperData(DataManager.quest.lastPlayedQuest.quest_id);
		}

		if (fhd != null)
		{
			fhChr = DataManager.chara.get(fhd.cid);
		}

		// The extra last iteration places the helper: the fixed helper first if one exists,
		// otherwise the selected friend, and none is placed if neither exists.
		for (int ix = 0; ix < mainForm.Length + 1; ix++)
		{
			CardInfo cinfo = null;
			bool isHelper = false;
			bool isFriend = false;
			bool isTeacher = false;
			bool isStudent = false;
			bool isFixedHelper = false;
			FriendInfo friendInfo = null;
			if (ix == mainForm.Length)
			{
				if (fhd != null && fhChr != null)
				{
					isHelper = true;
					isFriend = true;
					isFixedHelper = true;
					// makeCardInfo builds the fixed helper's card. The loop below then takes its
					// skill ids from the chara data through skillflag, rather than from a player
					// card.
					cinfo = fhd.makeCardInfo();
					if (fhd.skillflag != null)
					{
						cinfo.skillid = new int[fhd.skillflag.Length];
						// Skill flag index j maps to skill slot j-1, so flag 0 is never read.
						// Slots with the flag off stay at 0.
						for (int j = 1; j < fhd.skillflag.Length; j++)
						{
							// Example: flags {false, true, false, true} with chara skills {10, 20,
							// 30, 40} give skill ids {20, 0, 40, 0}.
							int skill = 0;
							// A chara with fewer skills than flags contributes 0 for the missing
							// indexes.
							if (fhChr.skillid.Length > j)
							{
								skill = fhChr.skillid[j];
							}
							if (fhd.skillflag[j])
							{
								cinfo.skillid[j - 1] = skill;
							}
						}
					}
				}
				else if (DataManager.battle.selectedHelper != null)
				{
					// The selected helper's own flags decide the friend, teacher and student
					// values that CreatePlayer receives.
					friendInfo = DataManager.battle.selectedHelper;
					cinfo = DataManager.battle.selectedHelper.card;
					isHelper = true;
					isFriend = DataManager.battle.selectedHelper.isFriend;
					isTeacher = DataManager.battle.selectedHelper.isTeacher;
					isStudent = DataManager.battle.selectedHelper.isStudent;
				}
				else
				{
					continue;
				}
			}
			else
			{
				// Main entries that resolve to no card are skipped, so they take no grid cell and
				// no index.
				cinfo = DataManager.user.player.GetCardInfoByIndex(mainForm[ix]);
				if (cinfo == null)
				{
					continue;
				}
                // The supporter index from the form is written onto the card info before
                // CreatePlayer reads it.
                cinfo.supporterIdx = pform.supMainForm[ix];
			}

			BattleParam param = new BattleParam();
			param.CreatePlayer(cinfo, isHelper, isFriend, isTeacher, isStudent, isFixedHelper, friendInfo);

			// 生成座標決定
			int[] gparam;
			// posPower walks forward through the chosen table. WARRIOR and SHIELD share the
			// warrior slots, HEALER uses the healer slots, and every other job uses the archer
			// slots.
			int[][] posArr = posWarriorArr; // 指定する座標テーブル
			int posPower = 0; // 修正を行う座標番号
			{
				if (param.jobType == JOB_TYPE.WARRIOR ||
					param.jobType == JOB_TYPE.SHIELD)
				{
					posArr = posWarriorArr;
				}
				else if (param.jobType == JOB_TYPE.HEALER)
				{
					posArr = posHealerArr;
				}
				else
				{
					// デフォルトでposArcherArrを適用
					posArr = posArcherArr;
				}
				// Slot X is stored as an absolute column, and subtracting frontLine gives the
				// index into occuArr.
				int dispX = posArr[posPower][0] - frontLine;
				int dispY = posArr[posPower][1];
				// The walk goes through the job's preset slots until it finds a free cell. If all
				// 7 slots are taken, indexing goes past the table.
				while (occuArr[dispX][dispY])
				{
					posPower += 1;
					dispX = posArr[posPower][0] - frontLine;
					dispY = posArr[posPower][1];
				}
			}
			// The chosen cell is marked so that any later unit treats it as taken, whatever its
			// job. On kBattle0508C this includes support units.
			occuArr[posArr[posPower][0] - frontLine][posArr[posPower][1]] = true;
			gparam = posArr[posPower];

			// The name uses the current _idx, so the first unit created is "Chara #0".
			GameObject gmd = CharacterFactory.CreateCharacterByParam(eCharaType.PLAYER, param, "Chara #" + _idx, gparam[0], gparam[1]);
			gmd.transform.parent = tmpTransform;

			// プロパティの初期化
			CharaBehavior tmp = gmd.GetComponent<CharaBehavior>();
			// _index is the id the skill chain tracks, so it must be unique among all spawned
			// units. Party, helper and support units all take it from the same counter.
			tmp._index = _idx;
			// The ManaSlotUp checks in the stat queries read this back link as
			// param.myCharaBehavior. GetAbilityAttackFlag also uses it to find the unit's side.
			param.myCharaBehavior = tmp;
			_idx += 1;

			// バトルマネージャにPlayerを追加
			_battleManager.addCharaBehavior(tmp, true);

			// The info panel shows the first unit created, unless a unit was already showing in
			// it.
			if (panelInfo.GetCurrentChara() == null)
			{
				panelInfo.BringPanelIn(tmp);
			}

			// Party and helper units enter with the appear-from-right behaviour.
			tmp.SetExBehaviorMode(eBehaviorMode.exAppearRight);
		}

		// On a continue, the mana list refresh is skipped on kBattle0508C. The scrap removal and
		// the super skill gauge below run on every field type.
		if (isContinue && !bAllyFrontPos)
		{
			panelManaGage.RefreshManaList();
		}

		if (isContinue)
        {
            panelManaGage.RemoveScrapMana();
        }

        if (isContinue)
        {
            // コンティニューならスーパースキルゲージをセットするにゃ
            List<CharaBehavior> list = _battleManager.GetMemberList(eCharaType.PLAYER, true, false, true, false);
            foreach (CharaBehavior chr in list)
            {
                if (chr == null || chr._param == null || !chr._param.HasSuperSkillAbility()) continue;

                // On continue, super skill holders restart with the gauge set to 1000.
                chr._param.sskillGauge = 1000;
            }
        }

		// A null subForm means the party has no support units, and nothing below runs for
		// supports.
		if (subForm != null)
		{
			// サポートキャラがいれば生成
			for (int ix = 0; ix < subForm.Length; ix++)
			{
                // A negative index ends the support list.
                if (subForm[ix] < 0)
				{
					break;
				}

				int groundWidth2 = GroundManager.groundWidth;
				int groundDepth2 = 1;

				// パラメータ初期化
				BattleParam param = new BattleParam();
				CardInfo cinfo = DataManager.user.player.GetCardInfoByIndex(subForm[ix]);
				if (cinfo == null)
				{
					continue;
				}
				cinfo.supporterIdx = pform.supSubForm[ix];
				param.CreatePlayer(cinfo, false, false, false, false, false, null);

				// Support units get grid slots only on this field type. Otherwise they are created
				// at the far column, row 1.
				if (bAllyFrontPos)
				{
                    // 生成座標決定
					int[] gparam;
					int[][] posArr = posWarriorArr;
					int posPower = 0;
					{
						if (param.jobType == JOB_TYPE.WARRIOR ||
							param.jobType == JOB_TYPE.SHIELD)
						{
							posArr = posWarriorArr;
						}
						else if (param.jobType == JOB_TYPE.HEALER)
						{
							posArr = posHealerArr;
						}
						else
						{
							// デフォルトでposArcherArrを適用
							posArr = posArcherArr;
						}
						int dispX = posArr[posPower][0] - frontLine;
						int dispY = posArr[posPower][1];
						while (occuArr[dispX][dispY])
						{
							posPower += 1;
							dispX = posArr[posPower][0] - frontLine;
							dispY = posArr[posPower][1];
						}
					}
					occuArr[posArr[posPower][0] - frontLine][posArr[posPower][1]] = true;
					gparam = posArr[posPower];
					groundWidth2 = gparam[0];
					groundDepth2 = gparam[1];
				}

				// Support units take the next _idx values, so their indexes follow those of the
				// party and the helper.
				GameObject gmd2 = CharacterFactory.CreateCharacterByParam(eCharaType.PLAYER, param, "Chara #" + _idx, groundWidth2, groundDepth2);
				gmd2.transform.parent = tmpTransform;
				// プロパティの初期化
				CharaBehavior tmp2 = gmd2.GetComponent<CharaBehavior>();
				tmp2._index = _idx;
				param.myCharaBehavior = tmp2;
				_idx += 1;
				// バトルマネージャにサポートキャラを追加
				_battleManager.addCharaBehavior(tmp2, bAllyFrontPos);

				// addCharaBehavior above receives bAllyFrontPos for support units, where party
				// units pass true. Only on kBattle0508C do support units get the entry behaviour.
				if (bAllyFrontPos)
				{
					tmp2.SetExBehaviorMode(eBehaviorMode.exAppearRight);
				}
			}
		}

		{
			// Preset mana is granted only in conquest battles whose rule sets preset_mana to 1. It
			// applies only on a fresh start, because the continue branch below ignores it.
			bool mana_grant_preset_setting = false;

			daBattleRule rule = DataManager.battle.rule;
			if (isConquest == true)
			{
				if (rule != null && rule.preset_mana == 1) //マナプレゼントがONであるという条件
				{
					mana_grant_preset_setting = true;
				}
			}

			// cbs is read after every unit has been added, so the job mask and the mana grants
			// cover all active living players spawned above.
			List<CharaBehavior> cbs = _battleManager.GetAllCharaList(eCharaType.PLAYER);
			int job_flag = 0;
			for (int ix = 0; ix < cbs.Count; ix++)
			{
				CharaBehavior chr = cbs[ix];
				if (chr == null || !chr.IsAlive() || !chr._isActive)
				{
					continue;
				}

				JOB_TYPE jobType = chr._param.jobType;
				// The job index is masked to 0..31, so the shift stays inside an int. FixedUpdate
				// builds the same kind of mask without this mask.
				job_flag |= (1 << ((int)jobType & 0x1F));
			}

			// On a continue, each active unit that can use skills produces one mana of its job.
			// ManaGet abilities are applied only on a fresh start.
			for (int ix = 0; ix < cbs.Count; ix++)
			{
				CharaBehavior cb = cbs [ix];
				if (cb == null || !cb.IsAlive() || !cb._isActive)
				{
					continue;
				}

				if (isContinue)
				{
					if (cb._param.IsEnableUseSkill)
					{
						ELEMENT_TYPE_FLAG manaType = ManaIcon.transELEMENT_TYPE_FLAG( Constants.GetJobMana(cb._param.jobType) );
						panelManaGage.ProduceMana (manaType);
					}
				}
				else
				{
					// 初期アビリティで一度きりのマナ生成
					if (mana_grant_preset_setting == true && cb._param.IsEnableUseSkill)
					{
						ELEMENT_TYPE_FLAG manaType = ManaIcon.transELEMENT_TYPE_FLAG( Constants.GetJobMana(cb._param.jobType) );
						panelManaGage.ProduceMana (manaType);
					}

					// 初期マナ増加アビリティの適用
					List<skillParameter> skillManaGetList = cb._param.GetAbilityList (ABILITY_TYPE.ManaGet);
					if (skillManaGetList.Count > 0)
					{
						// The delegate captures cb and job_flag from the surrounding loop, and it
						// runs once for each ManaGet entry the unit holds.
						skillManaGetList.ForEach(delegate(skillParameter skillManaGet)
						{
							ELEMENT_TYPE_FLAG baseManaType = ManaIcon.transELEMENT_TYPE_FLAG(Constants.GetJobMana(cb._param.jobType));

							// 基礎アビリティ
							int basicCount = (int)skillManaGet.param0;
							// Example: param0 2.0 produces two mana of the holder's own job.
							for( int ij=0; ij<basicCount; ++ij )
							{
								panelManaGage.ProduceMana (baseManaType);
							}

							// 自ジョブ条件のアビリティ
							int jobFlag = skillManaGet.iParam0;
							// This applies only when every job in the ability's flag is on the
							// field. A flag of 0 always passes, because 0 & x == 0.
							if( (jobFlag & job_flag) == jobFlag )
							{
								// Example: jobFlag 0b0101 with param1 2, and jobs 0 and 2 both on
								// the field, produces two mana of job 0's type and two of job 2's.
								int manaCount = (int)skillManaGet.param1;
								// Walks the job bits from bit 0 upward, and bit n is read as
								// JOB_TYPE n. The loop runs at least six times even after jix
								// reaches zero, so jcn always covers jobs 0 to 5.
								for( int jix = jobFlag, jcn=0; jix != 0 || jcn < 6; jix >>= 1, ++jcn )
								{
									if ((jix & 1) != 0)
									{
										JOB_TYPE job_type = (JOB_TYPE)jcn;
										ELEMENT_TYPE_FLAG manaType = ManaIcon.transELEMENT_TYPE_FLAG( Constants.GetJobMana( job_type ) );
										
										// マナカウント分簡易生成（ActiveManaCountに含めない）
										for( int ic=0; ic<manaCount; ++ic )
										{
											panelManaGage.ProduceMana (manaType);
										}
									}
								}
							}
							
							// ステージ変動アビリティ
							int target_area = (int)skillManaGet.param3;
							if( target_area != 0 )
							{
								// param3 packs up to three area ids in two-digit groups. For
								// example, 70512 gives 12, 5 and 7, and each one is tested as a
								// background bit.
								int areaFlag1 = (target_area / 1) % 100;
								int areaFlag2 = (target_area / 100) % 100;
								int areaFlag3 = (target_area / 10000) % 100;

								int stageId = _groundManager.GetStageNo();
								int battleBgFlag = DataManager.battleinfo.GetBgFlag(stageId);
								bool isHit = false;
								
								// Example: ids 12, 5 and 7 hit when bit 12, 5 or 7 of the
								// background flags is set. An id of 0 is never tested.
								isHit |= (areaFlag1 != 0 && (battleBgFlag & (1 << areaFlag1)) != 0);
								isHit |= (areaFlag2 != 0 && (battleBgFlag & (1 << areaFlag2)) != 0);
								isHit |= (areaFlag3 != 0 && (battleBgFlag & (1 << areaFlag3)) != 0);

								// 条件一致
								if( isHit )
								{
									// マナカウント分簡易生成（ActiveManaCountに含めない）
									int manaCount = (int)skillManaGet.param2;
									// param2 is the count for a stage hit, and the mana produced
									// is the holder's own job mana.
									for( int ic=0; ic<manaCount; ++ic )
									{
										panelManaGage.ProduceMana (baseManaType);
									}
								}
							}

							// 回数指定ジョブ条件のアビリティ
							int JobFlag = skillManaGet.iParam1;
							if( JobFlag != 0 )
							{
								// ジョブ回数追加処理
								ELEMENT_TYPE_FLAG e_mana_type = 0;
								// All listed jobs are merged into one combined mana flag, which is
								// produced param4 times.
								for( int jix = JobFlag, jcn=0; jix != 0 || jcn < 6; jix >>= 1, ++jcn )
								{
									if ((jix & 1) != 0)
									{
										JOB_TYPE job_type = (JOB_TYPE)jcn;
										ELEMENT_TYPE_FLAG manaType = ManaIcon.transELEMENT_TYPE_FLAG( Constants.GetJobMana( job_type ) );
										e_mana_type |= manaType;
									}
								}
								// Example: JobFlag 0b0011 merges the mana of jobs 0 and 1 into one
								// flag, and param4 3 produces that combined mana three times.
								int count = (int)skillManaGet.param4;
								// マナカウント分簡易生成（ActiveManaCountに含めない） この場合はマナアイコンがいっぱいになれば生成が止まる仕様
								for( int ic=0; ic<count; ++ic )
								{
									panelManaGage.ProduceMana (e_mana_type);
								}
							}
						});
					}
				}
			}
		}

        // NOTE: IDバトルではランダムマナを生成させてみる
        daBattleRule rule_for_anger = DataManager.battle.rule;
        // Anger raids produce random mana on both a fresh start and a continue, because this check
        // sits outside the isContinue branches.
        if (rule_for_anger != null && _battleManager.isAngerRaid)
        {
			panelManaGage.ProduceRandomMana(rule_for_anger.anger_preset_mana_num);
		}

        // The HP check must run after all units are added, because it edits the max HP of the
        // members created above.
        PartyAbilityHPCheck();

		// パーティのアビリティの一括チェック
		PartyAbilityCheck();
	}

	/// <summary>
	/// Produces one mana of a random active element at a world position. Nothing happens when the
	/// active list is empty.
	/// </summary>
	public void GenerateManaBonus(Vector3 pos)
	{
		List<ELEMENT_TYPE> activeList = _battleManager.GetActiveManaList(false);
		if (activeList.Count > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so ix lands on each list
			// element with equal chance.
			int ix = UnityEngine.Random.Range(0, activeList.Count);
			ELEMENT_TYPE_FLAG etype = ManaIcon.transELEMENT_TYPE_FLAG(activeList[ix]);
			_interfaceManager.GetManaGagePanel().ProduceManaFromField(etype, pos);
		}
	}

	/// <summary>
    /// 味方キャラのアビリティによるマナスロットの増加速度の増加補正値を取得する
    /// </summary>
    /// <returns></returns>
    public float getManaSlotSpeedRate()
    {
        // Example: living players with Concentration param0 0.8 and 0.6 give 0.6. Benched players
        // count too, because only IsAlive is checked.
        float rate = 1.0f;
        List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.PLAYER);
        for (int ix = 0; ix < list.Count; ix++)
        {
            CharaBehavior chr = list[ix];
            if (chr != null && chr.IsAlive())
            {
                skillParameter skill_param = chr._param.GetAbility_Param0(ABILITY_TYPE.Concentration, null, false);

                // The lowest Concentration value across living players wins. The rate starts at
                // 1.0, so values of 1 or more are ignored.
                if (skill_param != null && rate > skill_param.param0)
                {
                    rate = skill_param.param0;
                }
            }
        }
        return rate;
    }

    /// <summary>
    /// 味方のマルチジョブアビリティによるジョブマナ類生成判定を行う
    /// </summary>
    /// <returns></returns>
    public void getMultiMana(List<ELEMENT_TYPE_FLAG> flagList, List<ELEMENT_TYPE> activeFlagList)
    {
        // Results are appended to flagList rather than returned. activeFlagList is the set of mana
        // already active, and each combined mana must match it.
        List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.PLAYER);
        for (int ix = 0; ix < list.Count; ix++)
        {
            CharaBehavior chr = list[ix];
            if (chr != null && chr.IsAlive())
            {
                BattleParam param = chr._param;
                List<skillParameter> skillList = param.GetAbilityList(ABILITY_TYPE.MultiMana);
                for (int lx = 0; lx < skillList.Count; lx++)
                {
                    skillParameter skill_param = skillList[lx];
                    // The float overload of Random.Range includes both ends. So param0 1.0 always
                    // passes, and 0 passes only on an exact 0 roll.
                    float rand = UnityEngine.Random.Range(0.0f, 1f);
                    // Each MultiMana ability rolls on its own, and the combined mana is added only
                    // if it matches a mana already active.
                    if(rand <= skill_param.param0)
                    {
                        //アイコンタイプ情報を構築して、所持アイコンリストと比較
                        int bit = skill_param.iParam0;
                        ELEMENT_TYPE_FLAG manaType = 0;
                        // Only bits 0 to 4 of the job mask are read as jobs.
                        for( int mix = 0; mix < 5; ++mix )
                        {
                            if ((bit & (1 << mix)) != 0)
                            {
                                // Example: iParam0 0b00101 merges the mana of jobs 0 and 2 into
                                // one flag.
                                ELEMENT_TYPE elemType = Constants.GetJobMana((JOB_TYPE)mix);
                                manaType = ManaIcon.addELEMENT_TYPE_FLAG( manaType, elemType );
                            }
                        }
                        if (manaType != 0 && ManaIcon.isManaContains(manaType, activeFlagList))
                        {
                            flagList.Add(manaType);
                        }
                    }
                }
            }
        }
    }

    public void ExecWaveBonus()
    {
        // The flag is set by PartyAbilityCheck, so wave bonuses do nothing until GenerateParty has
        // run.
        if (!_bhaveWaveBonusAbility)
        {
            return;
        }

		_listMemberListBuf_ExecWaveBonus.Clear();
		_battleManager.GetMemberList(_listMemberListBuf_ExecWaveBonus, eCharaType.PLAYER, true, false, true, false);

        int upHP_scrap_total = 0;
        PanelManaGage ManaPanel = _interfaceManager._panelManaGage;

        for (int i = 0; i < _listMemberListBuf_ExecWaveBonus.Count; i++)
        {
			// Each member runs its own wave bonus before its party heals, so members later in the
			// list heal a party that earlier members have already healed.
			CharaBehavior cb = _listMemberListBuf_ExecWaveBonus[i];
            //個人別ウェーブ後動作の実行
            cb.ExecWaveBonus();
            //ＨＰ全体回復系アビリティの実行
            List<skillParameter> skill_params = cb._param.GetAbilityList(ABILITY_TYPE.WaveHealAll);
            for (int sx = 0; sx < skill_params.Count; sx++)
            {
                skillParameter skill_param = skill_params[sx];
                for (int jx = 0; jx < _listMemberListBuf_ExecWaveBonus.Count; jx++)
                {
					CharaBehavior tcb = _listMemberListBuf_ExecWaveBonus[jx];

                    // Every member in the list is healed, the holder included, by param0 of that
                    // member's own max HP. Max HP 900 with param0 0.2 heals 180.
                    int heal_hp = (int)(tcb._param.hpMax * skill_param.param0);
                    tcb.Heal(heal_hp, 0, 0, false, cb, eDamageType.Normal);
                }
            }

            //ＨＰ最小を回復系アビリティの実行
            skill_params = cb._param.GetAbilityList(ABILITY_TYPE.WaveHealOne);
            for (int sx = 0; sx < skill_params.Count; sx++)
            {
                skillParameter skill_param = skill_params[sx];
                CharaBehavior tcb = null;
                for (int jx = 0; jx < _listMemberListBuf_ExecWaveBonus.Count; jx++)
                {
					CharaBehavior _tcb = _listMemberListBuf_ExecWaveBonus[jx];
					// Picks the living member with the lowest current HP fraction (hp times
					// inv_hpMax); on a tie the earlier member in the list keeps the heal, because
					// only a strictly lower fraction replaces it.
					if (tcb == null || tcb._param.hp * tcb._param.inv_hpMax > _tcb._param.hp * _tcb._param.inv_hpMax)
                    {
                        tcb = _tcb;
                    }
                }
                if (tcb != null)
                {
                    // The heal is sized from the chosen member's max HP, not from the holder's.
                    int heal_hp = (int)(tcb._param.hpMax * skill_param.param0);
                    tcb.Heal(heal_hp, 0, 0, false, cb, eDamageType.Normal);
                }
            }
            //ウェーブ終了ボーナス　ＨＰ対象回復
            skill_params = cb._param.GetAbilityList(ABILITY_TYPE.WaveHealTarget);
            for (int sx = 0; sx < skill_params.Count; sx++)
            {
                skillParameter skill_param = skill_params[sx];
                // The target list comes from the holder's side, and isRange reports whether the
                // count limit below applies.
                eCharaType chrType = cb._type;
                TARGET_TYPE target_char = (TARGET_TYPE)(int)skill_param.param3;
                int skill_jobs = skill_param.iParam0;
                long skill_weapon = skill_param.flag;
                int skill_home = (int)skill_param.param2;
                // param1 is the heal count, param3 is cast to TARGET_TYPE and param2 to a home id.
                // iParam0 is the job filter and flag is the weapon filter.
                int count = (int)skill_param.param1;
                bool isRange;
                List<CharaBehavior> tlist = _battleManager.GetMemberList(chrType, target_char, cb, null, out isRange);
                // The job, weapon and home filters narrow tlist through ref, one after another,
                // before any heal is given.
                bhSkillUtil.checkJobFlag(ref tlist, skill_jobs);
                bhSkillUtil.checkWeaponFlag(ref tlist, skill_weapon);
                bhSkillUtil.checkHome(ref tlist, skill_home);

                int heal_count = 0;
                
                for (int jx = 0; jx < tlist.Count; jx++) 
                {
                    CharaBehavior tcb = tlist[jx];
                    int heal_hp = (int)(tcb._param.hpMax * skill_param.param0);
					tcb.Heal (heal_hp, 0, 0, false, cb, eDamageType.Normal);
                    // When the target set is a range, everyone in it is healed. Otherwise the heal
                    // stops after param1 targets, in list order.
                    if (!isRange)
                    {
                        heal_count += 1;
                        // Example: param1 2 heals the first two members left after filtering. A
                        // param1 of 0 or below still heals one member before stopping, because the
                        // count is checked after the heal.
                        if (heal_count >= count)
                        {
                            break;
                        }
                    }
                }
            }

            //ウェーブ終了ボーナス　スクラップマナ変換
            skill_params = cb._param.GetAbilityList(ABILITY_TYPE.WaveScrapConvert);
			// Boss mode is checked once per member, and it adds param4 in both branches below.
			bool isBossMode = false;
			if ((EnemyManager.Get() != null) && (EnemyManager.Get().IsBossMode()))
			{
				isBossMode = true;
			}
            for (int sx = 0; sx < skill_params.Count; sx++)
            {
                skillParameter skill_param = skill_params[sx];
                // A single roll per ability decides whether the param1 extra is added, whichever
                // branch runs after it.
                bool isPlus = (UnityEngine.Random.Range(0f, 1f) <= skill_param.param2);
                // When param3 is 0, the ability adds to the scrap-break total (for example base 2,
                // plus 1 on the param2 roll, plus 1 in boss mode, gives 4). Otherwise it converts
                // that many scrap mana one at a time.
                if ((int)skill_param.param3 == 0)
                {
					int upHP = (int)skill_param.param0;
					if (isPlus)
					{
                    	upHP += (int)skill_param.param1;
					}
					if (isBossMode)
					{
						upHP += (int)skill_param.param4;
					}
                    upHP_scrap_total += upHP;
                }
                else
                {
                    // Example: param0 2, plus param1 1 on a winning roll, gives three single
                    // conversions. When the roll is lost it gives two.
                    int scrapMana = (int)skill_param.param0;
					if (isPlus)
					{
                    	scrapMana += (int)skill_param.param1;
					}
					if (isBossMode)
					{
						scrapMana += (int)skill_param.param4;
					}
                    if (scrapMana > 0)
                    {
                        int jobFlag = skill_param.iParam0;
                        // A job flag of 0 means every mana job.
                        if (jobFlag == 0) { jobFlag = Constants.sJobFlagAllManaJob; }
                        // Only jobs that the flag allows and that GetActiveJobList(false) reports
                        // as active can be picked. They are added in a fixed order.
                        List<JOB_TYPE> job_list = new List<JOB_TYPE>();
                        List<JOB_TYPE> eff_jobs = _battleManager.GetActiveJobList(false);
                        if (Constants.GetJobFlag(jobFlag, JOB_TYPE.WARRIOR) && eff_jobs.Contains(JOB_TYPE.WARRIOR))
                        {
                            job_list.Add(JOB_TYPE.WARRIOR);
                        }
                        if (Constants.GetJobFlag(jobFlag, JOB_TYPE.ARCHERY) && eff_jobs.Contains(JOB_TYPE.ARCHERY))
                        {
                            job_list.Add(JOB_TYPE.ARCHERY);
                        }
                        if (Constants.GetJobFlag(jobFlag, JOB_TYPE.WIZARD) && eff_jobs.Contains(JOB_TYPE.WIZARD))
                        {
                            job_list.Add(JOB_TYPE.WIZARD);
                        }
                        if (Constants.GetJobFlag(jobFlag, JOB_TYPE.HEALER) && eff_jobs.Contains(JOB_TYPE.HEALER))
                        {
                            job_list.Add(JOB_TYPE.HEALER);
                        }
                        if (Constants.GetJobFlag(jobFlag, JOB_TYPE.SHIELD) && eff_jobs.Contains(JOB_TYPE.SHIELD))
                        {
                            job_list.Add(JOB_TYPE.SHIELD);
                        }

                        // Each unit of scrap is converted separately, so each one draws its own
                        // random job.
                        for (int mx = 0; mx < scrapMana; mx++)
                        {
							// Mana from a scrap conversion defaults to the holder's own job. It
							// changes to a random job only when an allowed job is active on the
							// field.
							int manaType = 1 << (int)cb._param.jobType;   
                            if( job_list.Count > 0 )
                            {
                                // The int overload of Random.Range excludes its upper bound, so
                                // every listed job can be drawn.
                                JOB_TYPE job_type = job_list[UnityEngine.Random.Range(0, job_list.Count)];
                                manaType = 1 << (int)job_type;
                            }
							// manaType is a one-bit mask, 1 << job, passed as an int with a count
							// of 1 and the holder's position.
							ManaPanel.ConvertScrapMana(manaType, 1, cb, cb.cachedTransform.position);
                        }
                    }
                }
            }
        }

        // All the break amounts from the party are summed, so breakMana runs once per wave rather
        // than once per ability.
        if (upHP_scrap_total > 0)
        {
            ManaPanel.breakMana(ELEMENT_TYPE.SCRAP, upHP_scrap_total);
        }

		// This assumes EnemyManager exists here, because Get() is not checked for null. The wave
		// mana hooks run only after all heals and scrap handling for this wave are done.
		int currentWave = EnemyManager.Get().GetCurrentWave();
		for (int i = 0; i < _listMemberListBuf_ExecWaveBonus.Count; i++)
		{
			CharaBehavior cb = _listMemberListBuf_ExecWaveBonus[i];

			//Hookの変わりウェーブボーナスマナ実行にゃ
			cb._param.OnExecWaveBonusAbilityWaveManaGet(currentWave);
		}

		// The buffer is emptied so no member references stay held until the next wave.
		_listMemberListBuf_ExecWaveBonus.Clear();
	}

	// 攻撃力増減アビリティ
	public float GetAbilityAttack(BattleParam param, CharaBehavior target, bool notCalc, eDamageType damageType)
	{
		// Every matching ability multiplies atk, so the result is a product of factors starting at
		// 1.0. For example, a 1.2 weapon boost and a 1.1 home boost give 1.32.
		float atk = 1.0f;

		// Without any stat abilities in the party, the result is always the neutral factor 1.0.
		if (!_bHaveParamUpAbility) { return atk; }

		List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.PLAYER);

		// partyup is the unit's own PartyUp entry. When the unit holds none, no ally's PartyUp can
		// raise it; when it holds one, the factor is applied once after the loop.
		skillParameter partyup = param.GetAbility_Param1(ABILITY_TYPE.PartyUp, null, true);
		bool isPartyOnce = false;

        List<CharaBehavior> union_job_chr_list = null;
        // job_bit is the raw job index, used as 1 << job_bit against each ability's job mask.
        int job_bit = (int)param.jobType;
        BattleMode battle_mode = DataManager.battle.getBattleMode();
        bool bIsConquest = (battle_mode == BattleMode.Conquest);//コンクエストであるか
        bool bIsRaidIDUp = (DataManager.gameinfo.raid != null && battle_mode == BattleMode.RaidBoss);//IDレイドであるか
        for (int ix = 0; ix < list.Count; ix++)
		{
			CharaBehavior chr = list[ix];
			if (chr == null || !chr.IsAlive())
			{
				continue;
			}

			// Active members contribute through the field abilities in this branch. Benched
			// members contribute only through Backup, in the else branch.
			if (chr._isActive)
			{
                // 合体アビリティ
                bool isUnionJob = chr._param.haveAbility(ABILITY_TYPE.UnionJob);
                if (isUnionJob)
                {
                    if (union_job_chr_list == null)
                    {
                        union_job_chr_list = new List<CharaBehavior>(list.Count);
                    }
                    union_job_chr_list.Add(chr);
                }

				// Party-wide StrengthJob and PartyUp boosts ignore the unit's own abilities. The
				// weapon, home, stage, slot and StrengthJob2 checks below apply to the unit itself
				// too.
				if (param != chr._param)
				{
					//自分はパーティ効果の対象外
					skillParameter jobup = chr._param.GetAbility_Param1(ABILITY_TYPE.StrengthJob, null, true);
					// Example: job 2 and iParam0 0b0110 share bit 2, so param1 multiplies atk.
					if (jobup != null && ((1 << job_bit) & jobup.iParam0) != 0)
					{
						atk *= jobup.param1;
					}
					if (partyup != null)
					{
						skillParameter partyupTmp = chr._param.GetAbility_Param1(ABILITY_TYPE.PartyUp, null, true);
						// PartyUp is applied at most once, and only when another active member
						// holds the same skill id. For example, two holders of the same skill each
						// get one param1 factor, not two.
						if (partyupTmp != null && partyup.skillid == partyupTmp.skillid)
						{
							isPartyOnce = true;
						}
					}
				}
                List<skillParameter> weaponList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthWeapon);
                if (weaponList.Count > 0)
                {
                    long my_weapon_flag = param.weaponTypeAttackFlag;
                    for( int pa=0; pa < weaponList.Count; ++pa )
                    {
                        skillParameter weaponup = weaponList[pa];
                        if (weaponup == null)
                        {
                            continue;
                        }
                        bool checkSelf = ((int)weaponup.param0 == 1);
                        bool isTarget = false;
                        // A StrengthWeapon ability reaches its own holder only when param0 is 1.
                        // Other members always qualify, as long as the weapon flags overlap.
                        if (param != chr._param || (checkSelf && param == chr._param))
                        {
                            isTarget = true;
                        }
                        if (isTarget)
                        {
                            long skill_weaponflag = weaponup.flag;
                            // Here a weapon flag of 0 matches no unit, because the AND is then 0.
                            // Backup, by contrast, treats a flag of 0 as no restriction.
                            if ((my_weapon_flag & skill_weaponflag) == (long)0)
                            {
                                isTarget = false;
                            }
                        }
                        if (isTarget)
                        {
                            atk *= weaponup.param1;
                        }
                    }
                }
                List<skillParameter> homeList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthHome);
                if (homeList.Count > 0)
                {
                    // The home compared is the target unit's chara home, not the holder's.
                    charaParameter calcChr = param.getCharaParameter();
                    int calcHome = calcChr.home;
                    JOB_TYPE my_job_type = param.jobType;
                    for( int ha=0; ha < homeList.Count; ++ha )
                    {
                        skillParameter homeup = homeList[ha];
                        if (homeup == null)
                        {
                            continue;
                        }
                        bool isTarget = false;
                        int skill_home_param = (int)homeup.param0;
                        int skill_jobflag = homeup.iParam0;
                        // The home must match exactly, while a job flag of 0 leaves every job
                        // eligible.
                        if (skill_home_param == calcHome)
                        {
                            if (skill_jobflag == 0 || Constants.GetJobFlag(skill_jobflag, my_job_type))
                            {
                                isTarget = true;
                            }
                        }
                        if (isTarget)
                        {
                            atk *= homeup.param1;
                        }
                    }
                }
                List<skillParameter> stageList = chr._param.GetAbilityList(ABILITY_TYPE.TargetStageAll);
                if (stageList.Count > 0)
                {
					int stageId = _groundManager.GetStageNo();
					int battleBgFlag = DataManager.battleinfo.GetBgFlag(stageId);
					for (int cx = 0; cx < stageList.Count; cx++)
					{
                        skillParameter stageup = stageList[cx];
						if (stageup == null)
						{
							continue;
						}
                        // param0 names the stage condition checked by BattleParam.IsTargetStage,
                        // and param1 is the factor. Each passing entry multiplies once.
                        if (!BattleParam.IsTargetStage((int)stageup.param0))
                        {
							continue;
                        }
						atk *= stageup.param1;
					}
                }
                List<skillParameter> manaSlotList = chr._param.GetAbilityList(ABILITY_TYPE.ManaSlotUp);
                if (manaSlotList.Count > 0)
                {
                    for (int slot_x = 0; slot_x < manaSlotList.Count; slot_x++)
                    {
                        skillParameter manaSlotUp = manaSlotList[slot_x];
                        if (manaSlotUp == null) { continue; }
                        if (!BattleParam.IsAbilityTarget((int)manaSlotUp.param0, param.myCharaBehavior, chr)) { continue; }

                        float slot_rate = BattleParam.GetManaSlotUpRate(manaSlotUp);
                        // ManaSlotUp's bonus grows linearly. For example, param1 0.2 and a slot
                        // rate 0.5 give a factor of 1.1.
                        float slot_power = 1f + (manaSlotUp.param1 * slot_rate);
                        atk *= slot_power;
                    }
                }
                //取得アビリティ経由　ＡＴＫ増減アビリティ
                if (chr._param.haveAbility(ABILITY_TYPE.StrengthJob2))
                {
                    // Unlike StrengthJob, StrengthJob2 can reach the holder itself when param0 is
                    // not 0. Every listed entry multiplies, not just one.
                    List<skillParameter> list_skillJobStrength = chr._param.GetAbilityList( ABILITY_TYPE.StrengthJob2 );
                    if (list_skillJobStrength.Count > 0)
                    {
                        for (int cx2 = 0; cx2 < list_skillJobStrength.Count; cx2++)
                        {
                            skillParameter param_skillJobStrength = list_skillJobStrength[cx2];
                            if (param_skillJobStrength == null)
                            {
                                continue;
                            }
                            //ターゲットが自分の時にはatkUpJob2は無効
                            if( (int)param_skillJobStrength.param0 == 0 && param == chr._param )
                            {
                                continue;
                            }
                            //ジョブ指定がある場合は
                            if (((1 << job_bit) & param_skillJobStrength.iParam0) == 0)
                            {
                                continue;
                            }
                            atk *= param_skillJobStrength.param1;
                        }
                    }
                }


                // Event abilities are checked per active member, so every active holder's matching
                // entries multiply in.
                if (bIsConquest)
                {
                    // コンクエストの場合
                    int suicide_id = DataManager.conquest.getCurrentSuicideId();
                    GetAbilityAttack_sub( ref atk, param, target, notCalc, damageType, chr, ABILITY_TYPE.ToubatsuID, suicide_id );
                }
                if (bIsRaidIDUp)
                {
                    // IDレイドの場合
                    int raid_id = DataManager.gameinfo.raid.raid_id;
                    GetAbilityAttack_sub(ref atk, param, target, notCalc, damageType, chr, ABILITY_TYPE.RaidIDPlus, raid_id);
                }
			}
			else
			{
                // バックアップアビリティ
                List<skillParameter> skillBackup = chr._param.GetAbilityList(ABILITY_TYPE.Backup);
                // Backup reads the target's home, job and weapon. A 0 in any of the three filters
                // means no restriction.
                charaParameter tchr = param.getCharaParameter();
                int tHome = tchr.home;
                JOB_TYPE tJob = param.jobType;
                long weapon_flag = param.weaponTypeAttackFlag;
                for( int ba=0; ba < skillBackup.Count; ++ba )
                {
                    skillParameter backup = skillBackup[ba];
                    int skill_home = (int)backup.param0;
                    if (skill_home != 0 && skill_home != tHome)
                    {
                        continue;
                    }
                    int skill_job = backup.iParam0;
                    if (skill_job != 0 && !Constants.GetJobFlag(skill_job, tJob))
                    {
                        continue;
                    }
                    long skill_weaponflag = backup.flag;
                    if (skill_weaponflag != (long)0 && (skill_weaponflag & weapon_flag) == (long)0)
                    {
                        continue;
                    }
                    // Example: a benched holder with param1 1.1 and all filters at 0 raises every
                    // unit's attack by 10 percent.
                    atk *= backup.param1;
                }
			}
		}
		if (isPartyOnce)
		{
			atk *= partyup.param1;
		}
        // 自ジョブにのみ影響アビリティの適用
        if (union_job_chr_list != null && union_job_chr_list.Count > 0)
        {
            for (int ix = 0; ix < union_job_chr_list.Count; ix++)
            {
                CharaBehavior chr = union_job_chr_list[ix];
                // Only the first UnionJob entry of each holder, as GetAbility_Param1 returns it,
                // is considered.
                skillParameter skill_param = chr._param.GetAbility_Param1(ABILITY_TYPE.UnionJob, null, true);
                if (skill_param != null)
                {
                    int job_flag = skill_param.iParam0;
                    if ((job_flag & (1 << job_bit)) != 0)
                    {
                        // UnionJob needs every job in its flag to be on the field. After that, the
                        // count of active members with those jobs must reach param0.
                        if ((job_flag & this.FieldJobType) == job_flag)
                        {
                            // Example: job_flag 0b0011 with param0 3 needs jobs 0 and 1 both on
                            // the field, and at least three active living members with either job.
                            int target_num = (int)skill_param.param0;
                            int cnt = 0;
                            for (int jx = 0; jx < list.Count; jx++)
                            {
                                CharaBehavior tchr = list[jx];
                                if (tchr == null || !tchr.IsAlive())
                                {
                                    continue;
                                }
                                if (!tchr._isActive)
                                {
                                    continue;
                                }
                                if (((1 << (int)tchr._param.jobType) & job_flag) != 0)
                                {
                                    cnt += 1;
                                }
                            }

                            if (cnt >= target_num)
                            {
                                atk *= skill_param.param1;
                            }
                        }
                    }
                }
            }
        }
		return atk;
	}

	/// <summary>
	/// Multiplies rate by param3 for each of the holder's entries of one type whose param0 equals
	/// event_id and whose target rule selects param.
	/// </summary>
	private void GetAbilityAttack_sub( ref float rate, BattleParam param, CharaBehavior target, bool notCalc, eDamageType damageType, CharaBehavior chr, ABILITY_TYPE ability_type, int event_id )
	{
		if (!chr._param.haveAbility(ability_type))
		{
			return;
		}

		List<skillParameter> ability_list = chr._param.GetAbilityList(ability_type);
		if (ability_list.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < ability_list.Count; i++)
		{
            skillParameter skill_param = ability_list[i];

			if (event_id != (int)skill_param.param0)
			{
				continue;
			}
			
			// Attack reads param3 as its multiplier, while PartyAbilityHPCheck reads param4 from
			// the same entries.
			float target_rate = skill_param.param3;
			int target_type = (int)skill_param.param5;
            bool isTarget = false;
            // When param5 is 0, only the holder itself is affected. Otherwise the job flag
            // decides, then the weapon flag, and a weapon flag of 0 matches everyone.
            if (target_type == 0)
            {
                // 自分自身
                if (param == chr._param)
                {
                    isTarget = true;
                }
            }
            else
            {
                // 対象ジョブ、武器が一致しているか
                int job_flag = skill_param.iParam0;
                if (job_flag != 0)
                {
                    isTarget = Constants.GetJobFlag(job_flag, param.jobType);
                }
                else
                {
                    long weapon_flag = skill_param.flag;
                    isTarget = ((weapon_flag == 0) || (weapon_flag & param.weaponTypeAttackFlag) != (long)0);
                }
            }

			if (isTarget)
			{
				// 対象だったら倍率を適用する
				if (target_rate <= Mathf.Epsilon) { target_rate = 1.0f; }
				// A param3 of 0 or below counts as 1.0, so an entry that only raises HP leaves
				// attack unchanged.
				rate = rate * target_rate;
			}
		}
	}

	// 移動速度アビリティ
	public float GetAbilityWalkSpeed(BattleParam param)
	{
		// Follows the same walk as GetAbilityAttack, but reads param2 from each ability as the
		// factor. This path has no event-id abilities.
		float rate = 1.0f;

		if (!_bHaveParamUpAbility) { return rate; }

		List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.PLAYER);

		// The speed PartyUp factor comes from GetAbility_Param2, and the same skill-id match with
		// an active ally decides whether it applies.
		skillParameter partyup = param.GetAbility_Param2(ABILITY_TYPE.PartyUp, null, true);
		bool isPartyOnce = false;

        List<CharaBehavior> union_job_chr_list = null;
        int job_bit = (int)param.jobType;
        for (int ix = 0; ix < list.Count; ix++)
		{
			CharaBehavior chr = list[ix];
			if (chr == null || !chr.IsAlive())
			{
                continue;
			}

			if (chr._isActive)
			{
                // 合体アビリティ
                bool isUnionJob = chr._param.haveAbility(ABILITY_TYPE.UnionJob);
                if (isUnionJob)
                {
                    if (union_job_chr_list == null)
                    {
                        union_job_chr_list = new List<CharaBehavior>(list.Count);
                    }
                    union_job_chr_list.Add(chr);
                }

				if (param != chr._param)
				{
					//自分はパーティ効果の対象外
					skillParameter jobup = chr._param.GetAbility_Param2(ABILITY_TYPE.StrengthJob, null, true);
					
					if (jobup != null && ((1 << job_bit) & jobup.iParam0) != 0)
					{
						rate *= jobup.param2;
					}
					if (partyup != null)
					{
						skillParameter partyupTmp = chr._param.GetAbility_Param2(ABILITY_TYPE.PartyUp, null, true);
						if (partyupTmp != null && partyup.skillid == partyupTmp.skillid)
						{
							isPartyOnce = true;
						}
					}
				}
                List<skillParameter> weaponList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthWeapon);
                if (weaponList.Count > 0)
                {
                    long my_weapon_flag = param.weaponTypeAttackFlag;
                    for( int pa=0; pa < weaponList.Count; ++pa )
                    {
                        skillParameter weaponup = weaponList[pa];
                        if (weaponup == null)
                        {
                            continue;
                        }
                        bool checkSelf = ((int)weaponup.param0 == 1);
                        bool isTarget = false;
                        if (param != chr._param || (checkSelf && param == chr._param))
                        {
                            isTarget = true;
                        }
                        if (isTarget)
                        {
                            long skill_weaponflag = weaponup.flag;
                            if ((my_weapon_flag & skill_weaponflag) == (long)0)
                            {
                                isTarget = false;
                            }
                        }
                        if (isTarget)
                        {
                            rate *= weaponup.param2;
                        }
                    }
                }
                List<skillParameter> homeList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthHome);
                if (homeList.Count > 0)
                {
                    charaParameter calcChr = param.getCharaParameter();
                    int calcHome = calcChr.home;
                    JOB_TYPE my_job_type = param.jobType;
                    for( int ha=0; ha < homeList.Count; ++ha )
                    {
                        skillParameter homeup = homeList[ha];
                        if (homeup == null)
                        {
                            continue;
                        }
                        bool isTarget = false;
                        int skill_home_param = (int)homeup.param0;
                        int skill_jobflag = homeup.iParam0;
                        if (skill_home_param == calcHome)
                        {
                            if (skill_jobflag == 0 || Constants.GetJobFlag(skill_jobflag, my_job_type))
                            {
                                isTarget = true;
                            }
                        }
                        if (isTarget)
                        {
                            rate *= homeup.param2;
                        }
                    }
                }
                List<skillParameter> stageList = chr._param.GetAbilityList(ABILITY_TYPE.TargetStageAll);
                if (stageList.Count > 0)
                {
					int stageId = _groundManager.GetStageNo();
					int battleBgFlag = DataManager.battleinfo.GetBgFlag(stageId);
					for (int cx = 0; cx < stageList.Count; cx++)
					{
                        skillParameter stageup = stageList[cx];
						if (stageup == null)
						{
							continue;
						}
                        if (!BattleParam.IsTargetStage((int)stageup.param0))
                        {
							continue;
                        }
						rate *= stageup.param2;
					}
                }
                List<skillParameter> manaSlotList = chr._param.GetAbilityList(ABILITY_TYPE.ManaSlotUp);
                if (manaSlotList.Count > 0)
                {
                    for (int slot_x = 0; slot_x < manaSlotList.Count; slot_x++)
                    {
                        skillParameter manaSlotUp = manaSlotList[slot_x];
                        if (manaSlotUp == null) { continue; }
                        if (!BattleParam.IsAbilityTarget((int)manaSlotUp.param0, param.myCharaBehavior, chr)) { continue; }

                        float slot_rate = BattleParam.GetManaSlotUpRate(manaSlotUp);
                        // For speed, the ManaSlotUp factor uses param2: param2 0.1 with a slot
                        // rate of 2 gives 1.2.
                        float slot_power = 1f + (manaSlotUp.param2 * slot_rate);
                        rate *= slot_power;
                    }
                }
                //取得アビリティ経由　移動速度増減アビリティ
                if (chr._param.haveAbility(ABILITY_TYPE.StrengthJob2))
                {
                    List<skillParameter> list_skillJobStrength = chr._param.GetAbilityList( ABILITY_TYPE.StrengthJob2 );
                    if (list_skillJobStrength.Count > 0)
                    {
                        for (int cx2 = 0; cx2 < list_skillJobStrength.Count; cx2++)
                        {
                            skillParameter param_skillJobStrength = list_skillJobStrength[cx2];
                            if (param_skillJobStrength == null)
                            {
                                continue;
                            }
                            //ターゲットが自分の時にはatkUpJob2は無効
                            if( (int)param_skillJobStrength.param0 == 0 && param == chr._param )
                            {
                                continue;
                            }
                            //ジョブ指定がある場合は
                            if (((1 << job_bit) & param_skillJobStrength.iParam0) == 0)
                            {
                                continue;
                            }
                            rate *= param_skillJobStrength.param2;
                        }
                    }
                }
			}
			else
			{
				// バックアップアビリティ
                List<skillParameter> skillBackup = chr._param.GetAbilityList(ABILITY_TYPE.Backup);
                charaParameter tchr = param.getCharaParameter();
                int tHome = tchr.home;
                JOB_TYPE tJob = param.jobType;
                long weapon_flag = param.weaponTypeAttackFlag;
                for( int ba=0; ba < skillBackup.Count; ++ba )
                {
                    skillParameter backup = skillBackup[ba];
                    int skill_home = (int)backup.param0;
                    if (skill_home != 0 && skill_home != tHome)
                    {
                        continue;
                    }
                    int skill_job = backup.iParam0;
                    if (skill_job != 0 && !Constants.GetJobFlag(skill_job, tJob))
                    {
                        continue;
                    }
                    long skill_weaponflag = backup.flag;
                    if (skill_weaponflag != (long)0 && (skill_weaponflag & weapon_flag) == (long)0)
                    {
                        continue;
                    }
                    rate *= backup.param2;
                }
			}
		}
		if (isPartyOnce)
		{
			rate *= partyup.param2;
		}
        // 自ジョブにのみ影響アビリティの適用
        if (union_job_chr_list != null && union_job_chr_list.Count > 0)
        {
            for (int ix = 0; ix < union_job_chr_list.Count; ix++)
            {
                CharaBehavior chr = union_job_chr_list[ix];
                skillParameter skill_param = chr._param.GetAbility_Param2(ABILITY_TYPE.UnionJob, null, true);
                if (skill_param != null)
                {
                    int job_flag = skill_param.iParam0;
                    if ((job_flag & (1 << job_bit)) != 0)
                    {
                        if ((job_flag & this.FieldJobType) == job_flag)
                        {
                            int target_num = (int)skill_param.param0;
                            int cnt = 0;
                            for (int jx = 0; jx < list.Count; jx++)
                            {
                                CharaBehavior tchr = list[jx];
                                if (tchr == null || !tchr.IsAlive())
                                {
                                    continue;
                                }
                                if (!tchr._isActive)
                                {
                                    continue;
                                }
                                if (((1 << (int)tchr._param.jobType) & job_flag) != 0)
                                {
                                    cnt += 1;
                                }
                            }

                            if (cnt >= target_num)
                            {
                                rate *= skill_param.param2;
                            }
                        }
                    }
                }
            }
        }
		return rate;
	}

	// 防御力増減アビリティ
	public float GetAbilityDefence(BattleParam param, CharaBehavior target, bool notCalc, eDamageType damageType)
	{
		// Follows the same walk as GetAbilityAttack, but reads param3 from each ability as the
		// factor. There are no event-id abilities here either.
		float dfc = 1.0f;

		if (!_bHaveParamUpAbility) { return dfc; }

		List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.PLAYER);

		// The defence lookups pass false as their last argument, while attack and speed pass true.
		// The three paths are not identical.
		skillParameter partyup = param.GetAbility_Param3(ABILITY_TYPE.PartyUp, null, false);
		bool isPartyOnce = false;

        List<CharaBehavior> union_job_chr_list = null;
        int job_bit = (int)param.jobType;
        for (int ix = 0; ix < list.Count; ix++)
		{
			CharaBehavior chr = list[ix];
			if (chr == null || !chr.IsAlive())
			{
				continue;
			}

			if (chr._isActive)
			{
                // 合体アビリティ
                bool isUnionJob = chr._param.haveAbility(ABILITY_TYPE.UnionJob);
                if (isUnionJob)
                {
                    if (union_job_chr_list == null)
                    {
                        union_job_chr_list = new List<CharaBehavior>(list.Count);
                    }
                    union_job_chr_list.Add(chr);
                }

				if (param != chr._param)
				{
					//自分はパーティ効果の対象外
					skillParameter jobup = chr._param.GetAbility_Param3(ABILITY_TYPE.StrengthJob, null, false);
					
					if (jobup != null && ((1 << job_bit) & jobup.iParam0) != 0)
					{
						dfc *= jobup.param3;
					}
					if (partyup != null)
					{
						skillParameter partyupTmp = chr._param.GetAbility_Param3(ABILITY_TYPE.PartyUp, null, false);
						if (partyupTmp != null && partyup.skillid == partyupTmp.skillid)
						{
							isPartyOnce = true;
						}
					}
				}
                List<skillParameter> weaponList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthWeapon);
                if (weaponList.Count > 0)
                {
                    long my_weapon_flag = param.weaponTypeAttackFlag;
                    for( int pa=0; pa < weaponList.Count; ++pa )
                    {
                        skillParameter weaponup = weaponList[pa];
                        if (weaponup == null)
                        {
                            continue;
                        }
                        bool checkSelf = ((int)weaponup.param0 == 1);
                        bool isTarget = false;
                        if (param != chr._param || (checkSelf && param == chr._param))
                        {
                            isTarget = true;
                        }
                        if (isTarget)
                        {
                            long skill_weaponflag = weaponup.flag;
                            if ((my_weapon_flag & skill_weaponflag) == (long)0)
                            {
                                isTarget = false;
                            }
                        }
                        if (isTarget)
                        {
                            dfc *= weaponup.param3;
                        }
                    }
                }
                List<skillParameter> homeList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthHome);
                if (homeList.Count > 0)
                {
                    charaParameter calcChr = param.getCharaParameter();
                    int calcHome = calcChr.home;
                    JOB_TYPE my_job_type = param.jobType;
                    for( int ha=0; ha < homeList.Count; ++ha )
                    {
                        skillParameter homeup = homeList[ha];
                        if (homeup == null)
                        {
                            continue;
                        }
                        bool isTarget = false;
                        int skill_home_param = (int)homeup.param0;
                        int skill_jobflag = homeup.iParam0;
                        if (skill_home_param == calcHome)
                        {
                            if (skill_jobflag == 0 || Constants.GetJobFlag(skill_jobflag, my_job_type))
                            {
                                isTarget = true;
                            }
                        }
                        if (isTarget)
                        {
                            dfc *= homeup.param3;
                        }
                    }
                }
                List<skillParameter> stageList = chr._param.GetAbilityList(ABILITY_TYPE.TargetStageAll);
                if (stageList.Count > 0)
                {
					int stageId = _groundManager.GetStageNo();
					int battleBgFlag = DataManager.battleinfo.GetBgFlag(stageId);
					for (int cx = 0; cx < stageList.Count; cx++)
					{
                        skillParameter stageup = stageList[cx];
						if (stageup == null)
						{
							continue;
						}
                        if (!BattleParam.IsTargetStage((int)stageup.param0))
                        {
							continue;
                        }
						dfc *= stageup.param3;
					}
                }
                List<skillParameter> manaSlotList = chr._param.GetAbilityList(ABILITY_TYPE.ManaSlotUp);
                if (manaSlotList.Count > 0)
                {
                    for (int slot_x = 0; slot_x < manaSlotList.Count; slot_x++)
                    {
                        skillParameter manaSlotUp = manaSlotList[slot_x];
                        if (manaSlotUp == null) { continue; }
                        if (!BattleParam.IsAbilityTarget((int)manaSlotUp.param0, param.myCharaBehavior, chr)) { continue; }

                        float slot_rate = BattleParam.GetManaSlotUpRate(manaSlotUp);
                        float slot_power = 1f + (manaSlotUp.param3 * slot_rate);
                        dfc *= slot_power;
                    }
                }
                //取得アビリティ経由　防御力増減アビリティ
                if (chr._param.haveAbility(ABILITY_TYPE.StrengthJob2))
                {
                    List<skillParameter> list_skillJobStrength = chr._param.GetAbilityList( ABILITY_TYPE.StrengthJob2 );
                    if (list_skillJobStrength.Count > 0)
                    {
                        for (int cx2 = 0; cx2 < list_skillJobStrength.Count; cx2++)
                        {
                            skillParameter param_skillJobStrength = list_skillJobStrength[cx2];
                            if (param_skillJobStrength == null)
                            {
                                continue;
                            }
                            //ターゲットが自分の時にはatkUpJob2は無効
                            if( (int)param_skillJobStrength.param0 == 0 && param == chr._param )
                            {
                                continue;
                            }
                            //ジョブ指定がある場合は
                            if (((1 << job_bit) & param_skillJobStrength.iParam0) == 0)
                            {
                                continue;
                            }
                            dfc *= param_skillJobStrength.param3;
                        }
                    }
                }
			}
			else
			{
                // バックアップアビリティ
                List<skillParameter> skillBackup = chr._param.GetAbilityList(ABILITY_TYPE.Backup);
                charaParameter tchr = param.getCharaParameter();
                int tHome = tchr.home;
                JOB_TYPE tJob = param.jobType;
                long weapon_flag = param.weaponTypeAttackFlag;
                for( int ba=0; ba < skillBackup.Count; ++ba )
                {
                    skillParameter backup = skillBackup[ba];
                    int skill_home = (int)backup.param0;
                    if (skill_home != 0 && skill_home != tHome)
                    {
                        continue;
                    }
                    int skill_job = backup.iParam0;
                    if (skill_job != 0 && !Constants.GetJobFlag(skill_job, tJob))
                    {
                        continue;
                    }
                    long skill_weaponflag = backup.flag;
                    if (skill_weaponflag != (long)0 && (skill_weaponflag & weapon_flag) == (long)0)
                    {
                        continue;
                    }
                    dfc *= backup.param3;
                }
			}
		}
		if (isPartyOnce)
		{
			dfc *= partyup.param3;
		}
        // 自ジョブにのみ影響アビリティの適用
        if (union_job_chr_list != null && union_job_chr_list.Count > 0)
        {
            for (int ix = 0; ix < union_job_chr_list.Count; ix++)
            {
                CharaBehavior chr = union_job_chr_list[ix];
                skillParameter skill_param = chr._param.GetAbility_Param3(ABILITY_TYPE.UnionJob, null, false);
                if (skill_param != null)
                {
                    int job_flag = skill_param.iParam0;
                    if ((job_flag & (1 << job_bit)) != 0)
                    {
                        if ((job_flag & this.FieldJobType) == job_flag)
                        {
                            int target_num = (int)skill_param.param0;
                            int cnt = 0;
                            for (int jx = 0; jx < list.Count; jx++)
                            {
                                CharaBehavior tchr = list[jx];
                                if (tchr == null || !tchr.IsAlive())
                                {
                                    continue;
                                }
                                if (!tchr._isActive)
                                {
                                    continue;
                                }
                                if (((1 << (int)tchr._param.jobType) & job_flag) != 0)
                                {
                                    cnt += 1;
                                }
                            }

                            if (cnt >= target_num)
                            {
                                dfc *= skill_param.param3;
                            }
                        }
                    }
                }
            }
        }
        return dfc;
    }

	// クリティカル発生率アビリティ
	public float GetAbilityCritical(BattleParam param)
	{
		// These are additive chances, not factors, so they start at 0 and are summed into c at the
		// end.
		float c = 0.0f;
		float w = 0.0f;
		float h = 0.0f;
        float s = 0.0f;
        float job4 = 0.0f;
        float job5 = 0.0f;

        //クリティカル確率向上アビリティが存在
        if (_bHaveCriticalUpAbility)
        {
            List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.PLAYER);
            long teamWeaponFlag = param.weaponTypeAttackFlag;
            charaParameter calcChr = param.getCharaParameter();
            int calcHome = calcChr.home;
            // job_flag here is the job index, not a mask. It is shifted below the same way job_bit
            // is in the stat queries.
            int job_flag = (int)param.jobType;
            for (int ix = 0; ix < list.Count; ix++)
            {
                CharaBehavior chr = list[ix];
                // Dead members are not filtered out here, unlike in the attack path, so a dead
                // holder's abilities still count.
                if (chr == null) { continue; }

                if (chr._isActive)
                {
                    List<skillParameter> weaponList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthWeapon);
                    if (weaponList.Count > 0)
                    {
                        for( int pa=0; pa < weaponList.Count; ++pa )
                        {
                            skillParameter weaponup = weaponList[pa];
                            if (weaponup == null)
                            {
                                continue;
                            }
                            bool checkSelf = ((int)weaponup.param0 == 1);
                            bool isTarget = false;
                            if (param != chr._param || (checkSelf && param == chr._param))
                            {
                                isTarget = true;
                            }
                            if (isTarget)
                            {
                                long skill_weaponflag = weaponup.flag;
                                if ((teamWeaponFlag & skill_weaponflag) == (long)0)
                                {
                                    isTarget = false;
                                }
                            }
                            if (isTarget)
                            {
                                // Weapon entries add param4 to w, and home and Backup entries add
                                // to h. Stage, slot and StrengthJob2 entries add straight to c.
                                w += weaponup.param4;
                            }
                        }
                    }
                    List<skillParameter> homeList = chr._param.GetAbilityList(ABILITY_TYPE.StrengthHome);
                    if (homeList.Count > 0)
                    {
                        JOB_TYPE my_job_type = param.jobType;
                        for( int ha=0; ha < homeList.Count; ++ha )
                        {
                            skillParameter homeup = homeList[ha];
                            if (homeup == null)
                            {
                                continue;
                            }
                            bool isTarget = false;
                            int skill_home_param = (int)homeup.param0;
                            int skill_jobflag = homeup.iParam0;
                            if (skill_home_param == calcHome)
                            {
                                if (skill_jobflag == 0 || Constants.GetJobFlag(skill_jobflag, my_job_type))
                                {
                                    isTarget = true;
                                }
                            }
                            if (isTarget)
                            {
                                h += homeup.param4;
                            }
                        }
                    }
                    List<skillParameter> stageList = chr._param.GetAbilityList(ABILITY_TYPE.TargetStageAll);
                    if (stageList.Count > 0)
                    {
						int stageId = _groundManager.GetStageNo();
						int battleBgFlag = DataManager.battleinfo.GetBgFlag(stageId);
						for (int cx = 0; cx < stageList.Count; cx++)
						{
                            skillParameter stageup = stageList[cx];
							if (stageup == null)
							{
								continue;
							}
                            if (!BattleParam.IsTargetStage((int)stageup.param0))
                            {
								continue;
                            }
							c += stageup.param4;
						}
                    }
                    List<skillParameter> manaSlotList = chr._param.GetAbilityList(ABILITY_TYPE.ManaSlotUp);
                    if (manaSlotList.Count > 0)
                    {
                        for (int slot_x = 0; slot_x < manaSlotList.Count; slot_x++)
                        {
                            skillParameter manaSlotUp = manaSlotList[slot_x];
                            if (manaSlotUp == null) { continue; }
                            if (!BattleParam.IsAbilityTarget((int)manaSlotUp.param0, param.myCharaBehavior, chr)) { continue; }

                            float slot_rate = BattleParam.GetManaSlotUpRate(manaSlotUp);
                            float add_value = manaSlotUp.param4 * slot_rate; //割合ではなく単純な加算なのでこのような計算式になる
                            c += add_value;
                        }
                    }
                    //取得アビリティ経由　クリティカル率増減アビリティ
                    if (chr._param.haveAbility(ABILITY_TYPE.StrengthJob2))
                    {
                        List<skillParameter> list_skillJobStrength = chr._param.GetAbilityList( ABILITY_TYPE.StrengthJob2 );
                        if (list_skillJobStrength.Count > 0)
                        {
                            for (int cx2 = 0; cx2 < list_skillJobStrength.Count; cx2++)
                            {
                                skillParameter param_skillJobStrength = list_skillJobStrength[cx2];
                                if (param_skillJobStrength == null)
                                {
                                    continue;
                                }
                                //ターゲットが自分の時にはatkUpJob2は無効
                                if( (int)param_skillJobStrength.param0 == 0 && param == chr._param )
                                {
                                    continue;
                                }
                                //ジョブ指定がある場合は
                                if (((1 << job_flag) & param_skillJobStrength.iParam0) == 0)
                                {
                                    continue;
                                }
                                c += param_skillJobStrength.param4;
                            }
                        }
                    }
                }
                else
                {
                    List<skillParameter> skillBackup = chr._param.GetAbilityList(ABILITY_TYPE.Backup);
                    charaParameter tchr = param.getCharaParameter();
                    int tHome = tchr.home;
                    JOB_TYPE tJob = param.jobType;
                    long weapon_flag = param.weaponTypeAttackFlag;
                    for( int ba=0; ba < skillBackup.Count; ++ba )
                    {
                        skillParameter backup = skillBackup[ba];
                        int skill_home = (int)backup.param0;
                        if (skill_home != 0 && skill_home != tHome)
                        {
                            continue;
                        }
                        int skill_job = backup.iParam0;
                        if (skill_job != 0 && !Constants.GetJobFlag(skill_job, tJob))
                        {
                            continue;
                        }
                        long skill_weaponflag = backup.flag;
                        if (skill_weaponflag != (long)0 && (skill_weaponflag & weapon_flag) == (long)0)
                        {
                            continue;
                        }
                        // Backup's crit bonus is summed into h along with the home entries.
                        h += backup.param4;
                    }
                }
            }
        }
		// Only w, h and c are ever added to; s, job4 and job5 stay at 0.
		c += w + h + s + job4 + job5;
		// The total crit chance is clamped to the range 0 to 0.5.
		if (c > 0.5f)
		{
			// Example: 0.3 from weapons plus 0.4 from a home boost is capped to 0.5.
			c = 0.5f;
		}
		else if (c < 0.0f)
		{
			c = 0.0f;
		}
		return c;
	}

	// クリティカルダメージ倍率上昇アビリティ
	public float GetAbilityCriticalDmg(BattleParam param)
	{
		// Sums param5 from the stage, mana slot and StrengthJob2 entries of active members. Unlike
		// in GetAbilityCritical, benched members add nothing here.
		float c = 0.0f;

        if (_bHaveCriticalDmgUpAbility)
        {
		    List<CharaBehavior> list = _battleManager.GetAllCharaList(eCharaType.PLAYER);
		    int stageId = _groundManager.GetStageNo();
		    int battleBgFlag = DataManager.battleinfo.GetBgFlag(stageId);
			// This is also a job index, not a mask, and it is shifted as 1 << job_flag below.
			int job_flag = (int)param.jobType;
            for (int ix = 0; ix < list.Count; ix++)
            {
                CharaBehavior chr = list[ix];
                if (chr == null) { continue; }

                if (chr._isActive)
                {
                    List<skillParameter> stageList = chr._param.GetAbilityList(ABILITY_TYPE.TargetStageAll);
                    if (stageList.Count > 0)
                    {
                        for (int cx = 0; cx < stageList.Count; cx++)
                        {
                            skillParameter stageup = stageList[cx];
                            if (stageup == null)
                            {
                                continue;
                            }
                            //強化対象ステージであるかどうか
                            if (!BattleParam.IsTargetStage((int)stageup.param0))
                            {
                                continue;
                            }
                            c += stageup.param5;
                        }
                    }
                    List<skillParameter> manaSlotList = chr._param.GetAbilityList(ABILITY_TYPE.ManaSlotUp);
                    if (manaSlotList.Count > 0)
                    {
                        for (int slot_x = 0; slot_x < manaSlotList.Count; slot_x++)
                        {
                            skillParameter manaSlotUp = manaSlotList[slot_x];
                            if (manaSlotUp == null) { continue; }
                            if (!BattleParam.IsAbilityTarget((int)manaSlotUp.param0, param.myCharaBehavior, chr)) { continue; }

                            float slot_rate = BattleParam.GetManaSlotUpRate(manaSlotUp);
                            float add_value = manaSlotUp.param5 * slot_rate; //割合ではなく単純な加算なのでこのような計算式になる
                            c += add_value;
                        }
                    }
                    //取得アビリティ経由　クリティカルダメージ増減アビリティ
                    if (chr._param.haveAbility(ABILITY_TYPE.StrengthJob2))
                    {
                        List<skillParameter> list_skillJobStrength = chr._param.GetAbilityList( ABILITY_TYPE.StrengthJob2 );
                        if (list_skillJobStrength.Count > 0)
                        {
                            for (int cx2 = 0; cx2 < list_skillJobStrength.Count; cx2++)
                            {
                                skillParameter param_skillJobStrength = list_skillJobStrength[cx2];
                                if (param_skillJobStrength == null)
                                {
                                    continue;
                                }
                                //ターゲットが自分の時にはatkUpJob2は無効
                                if( (int)param_skillJobStrength.param0 == 0 && param == chr._param )
                                {
                                    continue;
                                }
                                //ジョブ指定がある場合は
                                if (((1 << job_flag) & param_skillJobStrength.iParam0) == 0)
                                {
                                    continue;
                                }
                                c += param_skillJobStrength.param5;
                            }
                        }
                    }
                }
            }
        }
		// The extra crit damage is clamped to the range -1 to 2.
		if (c > 2.0f)
		{
			// Example: 1.5 and 0.8 sum to 2.3, which is cut to 2.0.
			c = 2.0f;
		}
		else if (c < -1.0f)
		{
			c = -1.0f;
		}
		return c;
	}

    // 攻撃対象フラグ変更アビリティ
    public long GetAbilityAttackFlag(BattleParam param, CharaBehavior target, eDamageType damageType)
	{
        // Returns a bit set of extra target flags, made by ORing the flag of every StrengthHome
        // entry whose roll succeeds. A result of 0 leaves targeting unchanged.
        long ret = (long)0;

        if (_bHaveAttackFlagAbility)
        {
            charaParameter calcChr = param.getCharaParameter();
            int calcHome = calcChr.home;
            // Members come from the unit's own side through param.myCharaBehavior._type, so
            // myCharaBehavior must already be set.
            List<CharaBehavior> list = _battleManager.GetAllCharaList(param.myCharaBehavior._type);
            for (int ix = 0; ix < list.Count; ix++)
            {
                CharaBehavior cb = list[ix];
                if (cb == null)
                {
                    continue;
                }
                if (!cb._isActive)
                {
                    continue;
                }
                if (!cb.IsAlive())
                {
                    continue;
                }
                List<skillParameter> skillList = cb._param.GetAbilityList(ABILITY_TYPE.StrengthHome);
                if (skillList.Count > 0)
                {
                    JOB_TYPE my_job_type = param.jobType;
                    for (int cx = 0; cx < skillList.Count; cx++)
                    {
                        skillParameter skill_param = skillList[cx];
                        if (skill_param == null)
                        {
                            continue;
                        }
                        bool isTarget = false;
                        int skill_home_param = (int)skill_param.param0;
                        int skill_jobflag = skill_param.iParam0;
                        if (skill_home_param == calcHome)
                        {
                            if (skill_jobflag == 0 || Constants.GetJobFlag(skill_jobflag, my_job_type))
                            {
                                isTarget = true;
                            }
                        }
                        if (isTarget)
                        {
                            float rate = 0.0f;
                            // The chance of adding the target flag depends on the damage type:
                            // param7 for skill hits, param6 for criticals, and param5 otherwise.
                            // All the hits are ORed together.
                            switch (damageType)
                            {
                                case eDamageType.Skill:
                                    rate = skill_param.param7;
                                    break;
                                case eDamageType.Critical:
                                    rate = skill_param.param6;
                                    break;
                                default:
                                    rate = skill_param.param5;
                                    break;
                            }

                            // 一定確率で攻撃対象フラグ変更
                            float rand = UnityEngine.Random.Range(0f, 1f);
                            // The float Random.Range includes 1, so a rate of 1 always passes and
                            // a rate below 0 never does.
                            if (rand <= rate)
                            {
                                long skill_flag = skill_param.flag;
                                ret |= skill_flag;
                            }
                        }
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Moves probability between three prize rates passed by reference. Each ManaLot holder shifts
    /// weight from prize1 to prize2 and prize3.
    /// </summary>
    public void GetAbilityManaLotRate(ref float prize1, ref float prize2, ref float prize3)
	{
		// Each holder is handled separately, so two holders both add their best values.
		List<CharaBehavior> cblst = _battleManager.GetMemberList(eCharaType.PLAYER, true, false, true, false);
        float prizeRate1 = prize1;
        float prizeRate2 = prize2;
        float prizeRate3 = prize3;

		int stageId = _groundManager.GetStageNo();
		int battleBgFlag = DataManager.battleinfo.GetBgFlag(stageId);

		for (int ix = 0; ix < cblst.Count; ix++)
		{
			CharaBehavior cb = cblst[ix];
			if (!cb._param.haveAbility(ABILITY_TYPE.ManaLot))
			{
				continue;
			}
            List<skillParameter> skillList = cb._param.GetAbilityList(ABILITY_TYPE.ManaLot);

			// max1 and max2 track the highest param0 and param1 over the holder's entries. I1 and
			// I2 track the highest param2 and param3 among the entries whose areas match the
			// stage.
			float max1 = 0.0f;
			float max2 = 0.0f;
            float I1 = 0.0f;
            float I2 = 0.0f;
            skillParameter m1List = null;
            skillParameter m2List = null;
            skillParameter I1List = null;
            skillParameter I2List = null;

            for (int ix2 = 0; ix2 < skillList.Count; ix2++)
			{
				skillParameter skill_param = skillList[ix2];
				if (skill_param == null)
				{
					continue;
				}

                float rate1 = skill_param.param0;
				float rate2 = skill_param.param1;
				// The first entry always fills an empty slot, even with a negative rate, because
				// the null check comes first.
				if (m1List == null || max1 < rate1)
				{
					max1 = rate1;
					m1List = skill_param;
				}
				if (m2List == null || max2 < rate2)
				{
					max2 = rate2;
					m2List = skill_param;
				}

                float irate1 = skill_param.param2;
                float irate2 = skill_param.param3;
				int area_type1 = (int)skill_param.param4;
				int area_type2 = (int)skill_param.param5;
				int area_type3 = (int)skill_param.param6;
                // Each non-zero area type N sets bit N of a mask. For example, types 3 and 5 give
                // 0b101000, and it matches if any bit overlaps the stage background flags.
                int area_params = ((area_type1>0?1<<area_type1:0) | (area_type2>0?1<<area_type2:0) | (area_type3>0?1<<area_type3:0));
                if ((battleBgFlag & area_params) != 0)
				{
                    if (I1List == null || I1 < irate1)
                    {
                        I1 = irate1;
                        I1List = skill_param;
                    }
                    if (I2List == null || I2 < irate2)
                    {
                        I2 = irate2;
                        I2List = skill_param;
                    }
				}
			}

			if (m1List != null || m2List != null || I1List != null || I2List != null)
			{
                // Example: prize rates 0.7, 0.2 and 0.1 with max1 0.05, max2 0.02 and no area
                // match end as 0.63, 0.25 and 0.12.
                prizeRate2 += max1;
                prizeRate3 += max2;
                prizeRate2 += I1;
                prizeRate3 += I2;
                // Whatever is added to the 2nd and 3rd prizes comes out of the 1st, so the three
                // rates keep their sum. Only each holder's single highest value per slot is used.
                prizeRate1 -= ((max1 + max2 + I1 + I2));
			}
		}
        prize1 = prizeRate1;
        prize2 = prizeRate2;
        prize3 = prizeRate3;
	}

	/// <summary>
	/// Runs each living member's kill hook on the attacker's side. A null attacker does nothing,
	/// and so does a player attacker when PartyAbilityCheck found no party skill ability.
	/// </summary>
	internal void checkKillPartyAbility(CharaBehavior attacker, CharaBehavior target)
	{
		if(attacker == null)
			return;

        if (attacker._type == eCharaType.PLAYER && !_bHaveSkillPartyAbility)
            return;

		List<CharaBehavior> cblst = _battleManager.GetMemberList(attacker._type, true, false, true, false);

        foreach (CharaBehavior chr in cblst)
		{
			if (chr == null || !chr.IsAlive())
            {
                continue;
            }
            //Hookの変わりに共通パーティアビリティ処理を実行
            chr._param.OnKilledAbilityCommon(target, attacker);
		}
	}

	/// <summary>
	/// ExecSkill calls this after adding the caster to the chain, with chainNum from
	/// GetSkillChainNum. Each living member on the caster's side may start a chain cost cut and
	/// then runs its skill hook.
	/// </summary>
	internal void checkExecSkillPartyAbility(CharaBehavior attacker, int chainNum)
    {
        if (attacker == null) { return; }

        if (attacker._type == eCharaType.PLAYER && !_bHaveSkillPartyAbility) { return; }

        List<CharaBehavior> cblst = _battleManager.GetMemberList(attacker._type, true, false, true, false);

        foreach (CharaBehavior chr in cblst)
		{
			if (chr == null || !chr.IsAlive())
            {
                continue;
            }

            // The chain cost cut starts only for units not already in the current chain.
            if (!isSkillChained(chr))
            {
                chr._param.StartAbilityChainConstCut(attacker, chainNum);
            }

            //Hookの変わりのスキル共通パーティアビリティ呼び出し
            chr._param.OnExecSkillAbilityCommon(attacker, chainNum, isSkillChained(chr));
        }
    }

	/// <summary>
	/// When a skill uses useMana mana, this applies the AutoMotion, AutoMotionFieldJob and
	/// AutoMotionEnemyCount abilities of every living member on the caster's side. It then runs
	/// each member's super skill support hook.
	/// </summary>
	internal void checkSkillPartyAbility(CharaBehavior attacker, int useMana)
	{
		if(attacker == null)
			return;

        if (attacker._type == eCharaType.PLAYER && !_bHaveSkillPartyAbility)
            return;

		List<CharaBehavior> cblst = _battleManager.GetMemberList(attacker._type, true, false, true, false);

        // jobbit is the caster's job index. An AutoMotion entry with a non-zero iParam0 needs that
        // bit set.
        int jobbit = (int)(attacker._param.jobType);

        foreach (CharaBehavior chr in cblst)
		{
			if (chr == null || !chr.IsAlive())
            {
                continue;
            }

            List<skillParameter> skillList = chr._param.GetAbilityList(ABILITY_TYPE.AutoMotion);
            for (int ix = 0; ix < skillList.Count; ix++)
			{
				skillParameter skill_param = skillList[ix];

                int rjob = skill_param.iParam0;
                if (rjob != 0 && ((rjob & (1 << jobbit)) == 0))
                {
                    continue;
                }
                // Targets 0 and 2 buff only the holder, and targets 1 and 3 buff every living
                // member. Other values pass the checks but apply nothing in this block.
                int _target = (int)skill_param.param0;
                // Targets 2 and 3 skip the ability when the holder itself cast the skill.
                if ((_target == 2 || _target == 3) && attacker == chr)
                {
                    continue;
                }
                int mana_type = (int)skill_param.param7;
                // param7 holds a mode and a value packed together. A tens digit of 0 means the
                // mana used must equal it, 1 means at least, and 2 means at most. For example, 13
                // needs 3 or more mana. Any other tens digit skips the ability.
                int mana_a = mana_type / 10;
                int mana_b = mana_type % 10;
                if (mana_a != 0 || mana_b != 0)
                {
                    if (mana_a == 0)
                    {
                        if (mana_b != useMana) continue;
                    }
                    else if (mana_a == 1)
                    {
                        if (mana_b > useMana) continue;
                    }
                    else if (mana_a == 2)
                    {
                        if (mana_b < useMana) continue;
                    }
                    else
                    {
                        continue;
                    }
                }

                // AutoMotion leaves the plain attack rate at 0 and splits its boost into normal
                // attack and skill attack.
                float up_rate_attack = 0f;
                float up_rate_attackNormal = skill_param.param1;
                float up_rate_attackSkill = skill_param.param2;
                float up_rate_move = skill_param.param3;
                float up_rate_defense = skill_param.param4;
                float time = skill_param.param6;

                CharaStatus.TimePowerUpData tdata = new CharaStatus.TimePowerUpData();
                tdata._attack = up_rate_attack;
                tdata._attackNormal = up_rate_attackNormal;
                tdata._attackSkill = up_rate_attackSkill;
                tdata._move = up_rate_move;
                tdata._defense = up_rate_defense;

                if (_target == 0 || _target == 2)
                {
                    // FloorToInt rounds down, so max HP 950 with param5 0.05 heals 47.
                    int addHP = UnityEngine.Mathf.FloorToInt(chr._param.hpMax * skill_param.param5);
                    if (addHP > 0)
                    {
                        chr.Heal(addHP, 0, 0, false, chr, eDamageType.Normal);
                    }

                    chr._charaStatus.setSupport2(chr, skill_param, skill_param.skillid, skill_param.ability, SKILL_TYPE.NONE, tdata, time, false);
                }
                else if (_target == 1 || _target == 3)
                {
                    foreach (CharaBehavior tchr in cblst)
                    {
                        if (tchr == null || !tchr.IsAlive())
                        {
                            continue;
                        }
                        int addHP = UnityEngine.Mathf.FloorToInt(tchr._param.hpMax * skill_param.param5);
                        if (addHP > 0)
                        {
                            tchr.Heal(addHP, 0, 0, false, chr, eDamageType.Normal);
                        }

                        // The holder is passed as the source even when another member receives the
                        // buff.
                        tchr._charaStatus.setSupport2(chr, skill_param, skill_param.skillid, skill_param.ability, SKILL_TYPE.NONE, tdata, time, false);
                    }
                }
            }

            skillList = chr._param.GetAbilityList(ABILITY_TYPE.AutoMotionFieldJob);
            for (int ix = 0; ix < skillList.Count; ix++)
			{
				skillParameter skill_param = skillList[ix];

                // param1 0 selects the OR test, which passes if any listed job is on the field.
                // Any other value selects the AND test, which needs all of them.
                if (!CompFieldJobType(chr._type, skill_param.iParam0, (int)skill_param.param1 == 0))
                {
                    continue;
                }
                
                int _target = (int)skill_param.param0;
                if (!isEnableAutoMotionTargetType(_target, attacker, chr))
                {
                    continue;
                }

                CharaStatus.TimePowerUpData tdata = new CharaStatus.TimePowerUpData();
                tdata._attack = 0;
                // Field job buffs also carry a crit value from param4, take their heal rate from
                // param7, and use param8 as their time.
                tdata._attackNormal = skill_param.param2;
                tdata._attackSkill = skill_param.param3;
				tdata._critical = skill_param.param4;
                tdata._move = skill_param.param5;
                tdata._defense = skill_param.param6;
				float time = skill_param.param8;

                ExecAutoMotionTargeType(_target, chr, cblst, (CharaBehavior targetChara, bool isAllTarget) => 
                {
                    int addHP = UnityEngine.Mathf.FloorToInt(targetChara._param.hpMax * skill_param.param7);
                    if (addHP > 0)
                    {
                        targetChara.Heal(addHP, 0, 0, false, chr, eDamageType.Normal);
                    }

                    targetChara._charaStatus.setSupport2(chr, skill_param, skill_param.skillid, skill_param.ability, SKILL_TYPE.NONE, tdata, time, false);
                } );
            }

            skillList = chr._param.GetAbilityList(ABILITY_TYPE.AutoMotionEnemyCount);
            if (skillList != null && skillList.Count > 0)
            {
                // Counts living members on the opposing side: a player holder counts enemies, and
                // any other holder counts players.
                List<CharaBehavior> eList = _battleManager.GetMemberList(chr._type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER, true, false, true, false);
                int e_count = (eList != null) ? eList.Count : 0;
                
                foreach (skillParameter skill_param in skillList)
                {
                    // Example: param1 3 with four enemies applies, and the boost grows per enemy,
                    // so param3 0.1 with param6 0.05 gives attack 0.3.
                    if ((int)skill_param.param1 <= e_count)
                    {
                        int _target = (int)skill_param.param0;
                        if (!isEnableAutoMotionTargetType(_target, attacker, chr))
                        {
                            continue;
                        }

                        CharaStatus.TimePowerUpData tdata = new CharaStatus.TimePowerUpData();
                        tdata._attack = (skill_param.param3 + (skill_param.param6 * e_count));
                        tdata._move = (skill_param.param4 + (skill_param.param7 * e_count));
                        tdata._defense = (skill_param.param5 + (skill_param.param8 * e_count));
                        tdata._atkSpeedUp = skill_param.param9;
                        tdata._flagUp = skill_param.flag;

                        ExecAutoMotionTargeType(_target, chr, cblst, (CharaBehavior targetChara, bool isAllTarget) => 
                        {
                            // These buffs use param2 as their time and pass true as the last
                            // setSupport2 argument, where AutoMotion passes false.
                            targetChara._charaStatus.setSupport2(chr, skill_param, skill_param.skillid, skill_param.ability, SKILL_TYPE.NONE, tdata, skill_param.param2, true);
                        } );
                    }
                }
            }

            // Hookの変わりにスーパースキル支援のアビリティを実行
            chr._param.OnUseSkillAbilitySuperSkill(attacker);
		}
	}

    /// <summary>
    /// Targets 0 and 1, and any value above 4, always pass.
    /// </summary>
    private bool isEnableAutoMotionTargetType(int targetType, CharaBehavior attacker, CharaBehavior abilityHolder)
    {
        // Target 4 is the opposite: it fires only when the holder itself cast the skill.
        if ((targetType == 2 || targetType == 3) && (attacker == abilityHolder)) // 自分の時は、2,3は効果を防ぐ　4は逆
        {
            return false;
        }
        else if (targetType == 4 && (attacker != abilityHolder))
        {
            return false;
        }
        return true;
    }

    private void ExecAutoMotionTargeType(int targetType, CharaBehavior abilityHolder, List<CharaBehavior> allChara, MapObjectBaseLoopFunc execFunc)
    {
        // Targets 0, 2 and 4 affect only the holder; any other value affects every living member
        // in the list.
        if (targetType == 0 || targetType == 2 || targetType == 4)
        {
            execFunc(abilityHolder, false);
        }
        else
        {
            foreach (CharaBehavior targetChara in allChara)
            {
                if (targetChara == null || !targetChara.IsAlive()) { continue; }

                execFunc(targetChara, true);
            }
        }
    }

    /// <summary>
    /// Tests a job mask against the field job mask of the holder's side. A mask of 0 always passes.
    /// </summary>
    private bool CompFieldJobType(eCharaType chrType, int param_job, bool isCompTypeOR)
    {
        if (param_job == 0)
        {
            return true;
        }

        // For non-player types, this uses the enemy manager's job mask.
        int field_job = ((int)chrType == (int)eCharaType.PLAYER) ? Get().FieldJobType : EnemyManager.Get().FieldJobType;

        // Example: param_job 0b0110 against field 0b0010 passes the OR test but fails the AND
        // test.
        if (isCompTypeOR)
        {
            if ((param_job & field_job) != 0)
            {
                return true;
            }
        }
        else
        {
            if ((param_job & field_job) == param_job)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// When a mana icon is used, each active living ManaPower holder whose job flag covers the
	/// icon's element gets a timed buff and, if its values are set, a heal over time. Only the
	/// holder itself is buffed.
	/// </summary>
	internal void checkAbilityManaPower(ELEMENT_TYPE_FLAG icon_type)
	{
        if (!_bHaveAbilityManaPower)
        {
            return;
        }

		List<CharaBehavior> mlst = _battleManager.GetAllCharaList(eCharaType.PLAYER);
		for (int ix = 0; ix < mlst.Count; ix++)
		{
			CharaBehavior mtemp = mlst[ix];
			if (mtemp == null) { continue; }
			if (!mtemp._isActive) { continue; }
			if (!mtemp.IsAlive()) { continue; }

			List<skillParameter> skillList = mtemp._param.GetAbilityList(ABILITY_TYPE.ManaPower);
			if (skillList.Count > 0)
			{
				for (int ix2 = 0; ix2 < skillList.Count; ix2++)
				{
					skillParameter skill_param = skillList[ix2];
					if (skill_param == null)
					{
						continue;
					}

                    int job_flag = skill_param.iParam0;
				    bool isTarget = false;

				    // The pairs are red with warrior, yellow with archery, purple with wizard,
				    // green with healer and blue with shield. A job flag of 0 accepts any of them.
				    if (ManaIcon.checkElementType(icon_type, ELEMENT_TYPE.RED) &&
					    (job_flag == 0 || Constants.GetJobFlag(job_flag, JOB_TYPE.WARRIOR)))
				    {
						isTarget = true;
				    }
				    else if (ManaIcon.checkElementType(icon_type, ELEMENT_TYPE.YELLOW) &&
					    (job_flag == 0 || Constants.GetJobFlag(job_flag, JOB_TYPE.ARCHERY)))
				    {
						isTarget = true;
				    }
				    else if (ManaIcon.checkElementType(icon_type, ELEMENT_TYPE.PURPLE) &&
					    (job_flag == 0 || Constants.GetJobFlag(job_flag, JOB_TYPE.WIZARD)))
				    {
						isTarget = true;
				    }
				    else if (ManaIcon.checkElementType(icon_type, ELEMENT_TYPE.GREEN) &&
					    (job_flag == 0 || Constants.GetJobFlag(job_flag, JOB_TYPE.HEALER)))
				    {
						isTarget = true;
					}
				    else if (ManaIcon.checkElementType(icon_type, ELEMENT_TYPE.BLUE) &&
					    (job_flag == 0 || Constants.GetJobFlag(job_flag, JOB_TYPE.SHIELD)))
				    {
						isTarget = true;
					}

                    if (isTarget)
					{
						//エンチャント処理
				        float atkRate = skill_param.param0;
						float atkSkillRate = skill_param.param1;
						float moveRate = skill_param.param2;
						float dfcRate = skill_param.param3;
						float crt = skill_param.param7;
                        float manaCrtDmg = skill_param.param8;
						float time = skill_param.param6;
                        // The buff is set only when at least one of its six values differs from 0
                        // by Epsilon or more.
                        if (UnityEngine.Mathf.Abs(atkRate) >= UnityEngine.Mathf.Epsilon ||
                            UnityEngine.Mathf.Abs(atkSkillRate) >= UnityEngine.Mathf.Epsilon ||
                            UnityEngine.Mathf.Abs(dfcRate) >= UnityEngine.Mathf.Epsilon ||
                            UnityEngine.Mathf.Abs(moveRate) >= UnityEngine.Mathf.Epsilon ||
                            UnityEngine.Mathf.Abs(crt) >= UnityEngine.Mathf.Epsilon ||
                            UnityEngine.Mathf.Abs(manaCrtDmg) >= UnityEngine.Mathf.Epsilon)
                        {
						    CharaStatus.TimePowerUpData tdata = new CharaStatus.TimePowerUpData();
						    tdata._attackNormal = atkRate;
						    tdata._attackSkill = atkSkillRate;
						    tdata._defense = dfcRate;
						    tdata._move = moveRate;
						    tdata._critical = crt;
						    tdata._criticalDmgRate = manaCrtDmg;
						    mtemp._charaStatus.setSupport2(mtemp, skill_param, skill_param.skillid, skill_param.ability, SKILL_TYPE.NONE, tdata, time, true);
						}

                        // 回復
                        float up_healHP = skill_param.param4;
                        float heal_time = skill_param.param5;
                        // The heal needs both a rate and a heal time. Max HP 1000 with param4 0.02
                        // gives an addHP of 20.
                        if (UnityEngine.Mathf.Abs(up_healHP) >= UnityEngine.Mathf.Epsilon &&
                            UnityEngine.Mathf.Abs(heal_time) >= UnityEngine.Mathf.Epsilon)
                        {
                            int addHP = (int)(mtemp._param.hpMax * up_healHP);
                            mtemp._charaStatus.setTimeHeal(mtemp, skill_param, skill_param.skillid, skill_param.ability, SKILL_TYPE.NONE, addHP, heal_time, time, true);
                        }
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes every player unit, resets the numbering and rebuilds the party in continue mode,
	/// which produces mana per job and skips ManaGet abilities.
	/// </summary>
	public void ContinueParty()
	{
		List<CharaBehavior> cblst = _battleManager.GetMemberList(eCharaType.PLAYER, false, false, false, false);
		cblst.ForEach(delegate(CharaBehavior cb)
		{
			_battleManager.deleteCharaBehavior(cb, true);
		});
		// The id counter is reset so regenerated units reuse the indexes from the start.
		_idx = 0;
		GenerateParty(true);
	}

	// 交代
	public void RequestSwitch(CharaBehavior front, CharaBehavior back)
	{
		// After this second ends, FixedUpdate completes the swap.
		_switchTimer = 1f;     // 交代は1秒かかる
		_charaFront = front;
		_charaBack = back;
        // front is dereferenced at once, so it must not be null. A second request before the timer
        // ends replaces the pair and restarts the full second.
        _charaFront.charaMat.SetBlink2(true);
	}

	// 交代が可能ならtrueを返す
	public bool IsEnableSwitch()
	{
		// This always returns false, so switching is never offered.
		return false;
	}

	public bool IsSwitch(CharaBehavior chr)
	{
		// With no switch pending both fields are null, so a null chr also returns true.
		return (chr == _charaFront || chr == _charaBack);
	}

	/// <summary>
	/// Only player casters are handled; for any other type this does nothing.
	/// </summary>
	public void ExecSkill(CharaBehavior chara, bool isUsedExRes)
	{
		if (chara._type == eCharaType.PLAYER)
		{
			// チェインリストに登録
			_skillTimer = 15f;
			// A unit that is already in the chain starts a new chain, so the same unit can never
			// raise the chain count.
			if (_skillChain.Contains(chara._index))
			{
				_skillChain.Clear();
			}
			_skillChain.Add(chara._index);
			// The chain index is capped at 4, so SKILLCHAIN_TABLE needs at least 5 entries. For
			// example, a third distinct unit gives Count 3, so index 2.
			int skillChainNum = Mathf.Min(_skillChain.Count - 1, 4);
			float scale = Constants.SKILLCHAIN_TABLE[skillChainNum];
			// Mission counting and the damage scale both use the same capped chain index.
			_battleManager.Mission_countChain(skillChainNum);
			chara.RequestSkill(scale, isUsedExRes);
			// スキルチェインパーティアビリティチェック
			Get().checkExecSkillPartyAbility(chara, GetSkillChainNum());
			// フック
			chara._param.DeleteReqAbilityChainConstCut();
		}
	}

	public int GetSkillChainNum()
	{
		// This returns the chain length counting the current skill, capped at 5. It is one more
		// than the index used for the scale above.
		return Mathf.Min(_skillChain.Count, 5);
	}

	public float GetSkillChainTime(CharaBehavior chara)
	{
		float ret = 0f;
		// Only units not yet in a running chain see the time left; units already in it, or any
		// unit when the chain is empty, get 0.
		if (_skillChain.Count > 0 && !_skillChain.Contains(chara._index))
		{
			ret = _skillTimer;
		}
		return ret;
	}

	public bool isSkillChained(CharaBehavior chara)
	{
		bool ret = false;
		if (_skillChain.Contains(chara._index))
		{
			ret = true;
		}
		return ret;
	}

	public int GetDeadNum()
	{
		int num = 0;
		List<CharaBehavior> cblst = _battleManager.GetMemberList(eCharaType.PLAYER, false, false, false, false);
		cblst.ForEach(delegate(CharaBehavior chr)
		{
			if (!chr.IsAlive()) num++;
		});
		return num;
	}

	// スキル終了
	public bool skillFinish
	{
		get { return _skillFinish; }
		set { _skillFinish = value; }
	}

	//交代したかを返す
	public bool GetSwitchFlag()
	{
		return _switchFlag;
	}

	/// <summary>
	/// Lines every player unit up for the result screen. Each unit is activated, shown and reset,
	/// then sent to a slot placed relative to the camera.
	/// </summary>
	public void ExecResult()
	{
		// posIndex advances only for non-helpers, so helpers take no result slot.
		int posIndex = 0;
		List<CharaBehavior> cblst = _battleManager.GetMemberList(eCharaType.PLAYER, false, false, false, false);
		Vector3 basic_camera_pos = CameraManager.getBasicCameraPos();
		Vector3 now_camera_pos = CameraManager.Get().cachedTransform.position;
		Quaternion rotq = CameraManager.getForwardRotationFromBasicCamera();
		cblst.ForEach(delegate(CharaBehavior chr)
		{
			// Benched units are first moved to the middle row of the far column, so they walk into
			// the result line from the field edge.
			if (!chr._isActive) chr.cachedTransform.position = GroundManager.GetPos(GroundManager.groundWidth, GroundManager.groundDepth/2);
			chr.jumpForceEnd();
			chr.SetActive(true);
			chr.SetVisible(true);
			chr._marker.SetVisible(false);
			chr._charaStatus.ResetStatus(true);
			Transform tmp = chr.cachedTransform.FindChild("Scope");
			if (tmp != null) tmp.gameObject.SetActive(false);
			chr._statusGage.SetActive(false);
			// The cast relies on SetExBehaviorMode returning the exResult behaviour for this mode.
			exResult tpResult = (exResult)chr.SetExBehaviorMode(eBehaviorMode.exResult);

			Vector3 vec = new Vector3(6.9f, 10.0f, -7.5f);
			if(!chr._param.isHelper)
			{
				// Non-helpers take result slots, three in the back row and then the front row, 1.6
				// apart. Helpers share one fixed spot.
				if( posIndex < 3 )
				{
					// Example: posIndex 2 gives x 5.3 on the back row, and posIndex 4 gives x 4.5
					// on the front row.
					vec = new Vector3(2.1f + 1.6f * posIndex, 10.0f, -7.5f);
				}
				else
				{
					vec = new Vector3(2.9f + 1.6f * ( posIndex - 3 ), 8.9f, -5.8f);
				}
				posIndex += 1;
			}

			// The layout is built relative to the basic camera, so it is moved by the current
			// camera's offset and rotation.
			Vector3 subPos = vec - basic_camera_pos;
			subPos = rotq * subPos;
			vec = now_camera_pos + subPos;

			tpResult.SetTargetPosition(vec);
		});
	}

	/// <summary>
	/// Shows experience gains on party members' gauges. When any gaining member was already capped,
	/// it sends homing effects from each capped unit to each uncapped one.
	/// </summary>
	public void SetExperience(daBattleEarning earning)
	{
		if (earning == null || earning.chara == null)
		{
			return;
		}

		List<CharaBehavior> cblst = _battleManager.GetMemberList(eCharaType.PLAYER, false, false, false, false);
		CharaTexManager charaTexMgr = _interfaceManager.GetCharaTexManager();
        PlayerInfo player_info = DataManager.user.player;

        // The first pass only decides whether any gaining non-helper is capped, and it creates
        // both lists when one is found.
        bool bIsLvMaxList = false;
        List<CharaBehavior> lv_max_list = null;
        List<CharaBehavior> no_lv_max_list = null;
		for (int ix = 0; ix < earning.chara.Length; ix++)
		{
			CharaResultInfo result = earning.chara[ix];
			for (int lx = 0; lx < cblst.Count; lx++)
			{
				CharaBehavior chr = cblst[lx];
				if (result != null && chr != null && chr._param.cardIndex == result.cardIdx && !chr._param.isHelper && earning.chara_exp > 0)
				{
                    // A unit counts as capped when it is at max level and neither its level nor
                    // its progress changed.
                    bool create_flg = (result.prev.lv + result.prev.expRate == result.now.lv + result.now.expRate && result.now.maxlv == result.now.lv);
					if (create_flg)
					{
                        bIsLvMaxList = true;
                        break;
					}
				}
			}
            if (bIsLvMaxList)
            {
                lv_max_list = new List<CharaBehavior>();
                no_lv_max_list = new List<CharaBehavior>();
                break;
            }
		}

		foreach (CharaResultInfo info in earning.chara)
		{
			cblst.ForEach(delegate(CharaBehavior cb)
			{
				// Helpers, and rewards with no character experience, are skipped here as in the
				// first pass.
				if (info != null && cb != null && cb._param.cardIndex == info.cardIdx && !cb._param.isHelper
					&& earning.chara_exp > 0)
				{
					cb._statusGage.SetActive(true);
					string exp_up_text = string.Empty;

                    bool bIsMaxLvMAx = (info.prev.lv + info.prev.expRate == info.now.lv + info.now.expRate && info.now.maxlv == info.now.lv);
                    if (!bIsMaxLvMAx)
                    {
                        // A statue exp multiplier above 1 replaces the plus text with the
                        // multiplier, shown with one decimal, so rate 1.5 shows x1.5.
                        if (player_info.onStatueAffect && player_info.exp_up.rate > 1f)
						{
							exp_up_text = "EXP[ff8000]x" + String.Format("{0:f1}[-]", player_info.exp_up.rate);
						}
						else
						{
                        	exp_up_text = "EXP+" + info.addExp;
						}
                        if (no_lv_max_list != null)
                        {
                            //経験値増加有りリストを作成
                            no_lv_max_list.Add(cb);
                        }
                    }
                    else
                    {
                        if (lv_max_list != null)
                        {
                            lv_max_list.Add(cb);
                        }
                    }
                    cb._statusGage.SetExperience(info.prev.lv + info.prev.expRate, info.now.lv + info.now.expRate, exp_up_text, bIsMaxLvMAx);
					info.charaTex = charaTexMgr.GetBodyTexture(cb._param.cid);
				}
			});
		}

        if (bIsLvMaxList)
        {
            for (int ix = 0; ix < lv_max_list.Count; ix++)
            {
                CharaBehavior chr = lv_max_list[ix];
                Vector3 start_pos = chr.BodyTransform.position;
                start_pos += chr.BodyTransform.up * chr._bodySphereColliderRadius;
                // Every capped unit sends one effect to every uncapped gainer, so two capped and
                // three gaining units make six effects.
                for (int lx = 0; lx < no_lv_max_list.Count; lx++)
                {
                    CharaBehavior echr = no_lv_max_list[lx];
                    Transform start_trans = BattleEffectManager.Get().SetParticleSystem(true, "Prefab/BtEffect_SP_MagicHoming_Nml2", start_pos, Vector3.one, false, false);
                    if (start_trans != null)
                    {
                        HomingEffect2 comp = start_trans.gameObject.AddComponent<HomingEffect2>();
                        // target_pos is an offset along the receiver's up axis, passed together
                        // with the receiver's body transform.
                        Vector3 target_pos = echr.BodyTransform.up * echr._bodySphereColliderRadius;
                        // Only effects from the first capped unit carry the hit callback, so each
                        // receiver shows the bonus text only once.
                        if (ix == 0)
                        {
                            comp.InitializeTime(new HomingEffect2.hit_callback_func(lvmax_bonus_delegate), echr, echr.BodyTransform, target_pos, 0.7f, 2f);
                        }
                        else
                        {
                            comp.InitializeTime(null, null, echr.BodyTransform, target_pos, 0.7f, 2f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hit callback for the first capped unit's effects; obj is the receiving unit given to
    /// InitializeTime.
    /// </summary>
    private void lvmax_bonus_delegate(System.Object obj)
    {
        var chr = obj as CharaBehavior;
        if (chr == null) { return; }
        chr._statusGage.SetResultText( "LvMax Bonus", Color.cyan );
    }

	/// <summary>
	/// 経験値取得後、クリアを行うタイミングで呼び出される
	/// </summary>
	public void ClearExperience()
	{
		// Clears the damage text on each player's status gauge, over the same member set that
		// SetExperience used.
		List<CharaBehavior> cblst = _battleManager.GetMemberList(eCharaType.PLAYER, false, false, false, false);
		for (int ix = 0; ix < cblst.Count; ix++)
		{
			CharaBehavior chr = cblst [ix];
			chr._statusGage.clearTextDamage ();
		}
	}
}
