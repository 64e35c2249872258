/*
 * Holds and advances the battle state of one CharaBehavior: timed bad statuses, knockback, two
 * kinds of support buffs, periodic ability heals, form change, a guts enchant and a reflection
 * guard. UpdateParameter runs once per step during the Battle sequence; it counts each timer down
 * and, when one expires, calls the matching setter with zero time so the setter also undoes the
 * stat or visual change it made. Damage passes through three calls in order: CalcAttack on the
 * attacker's status scales outgoing damage and adds buff flags, CalcAttackedPre on the target
 * subtracts guard and builds resist flags and damage rates, and CalcAttackedPost applies push and
 * the bad statuses the hit carries. Getters do not read the two support lists directly:
 * SupportParamsUpdate and SupportParamsUpdate2 fold them into cached fields and must be rerun
 * whenever a list changes. UpdateParameterFrame clears the one-step scale-animation flag and is
 * meant to be called each frame after that flag has been read.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaStatus
{
    /// <summary>
    /// Indexes _healRegistTime, one slot per bad status. DOWN is 0 and the rest follow in order, so
    /// a value cast to int is a valid array index and update_HealRegist can cast an index back to
    /// this enum to pick the flag.
    /// </summary>
    enum eBadStatus
    {
        DOWN = 0,
        FREEZE,
        POISON,
        SLOW,
        BONE,
        BLIND,
        SILENT,
        CURSE,
        CRACKUP, // ガードブレーク
        MINIMUM, // 小さく
        MAXIMUM, // 大きく
    }
    /// <summary>
    /// Cached once for the class; its Length sizes _healRegistTime, so adding a member to
    /// eBadStatus also adds a cooldown slot.
    /// </summary>
    private static readonly eBadStatus[] BAD_STATUS_ENUM_ARRAY = (eBadStatus[])System.Enum.GetValues(typeof(eBadStatus));

    /// <summary>
    /// Needs parent._param to be ready, since the job type and ability lists are read from it here.
    /// Multipliers start at 1 and timers at 0 so that every getter reports "no change" until a
    /// status or support is applied.
    /// </summary>
    public CharaStatus(CharaBehavior parent)
    {
        // constructor
        _statusScale_minimum = 1.0f;
        // Minimum and maximum multipliers are combined by product in calcStatusParam, so 1 on both
        // sides means normal size and stats.
        _statusAtk_minimum = 1.0f;
        _statusMov_minimum = 1.0f;
        _statusDef_minimum = 1.0f;
        _statusBodyRadius_minimum = 1.0f;
        _statusAtkRadius_minimum = 1.0f;

        _statusScale_maximum = 1.0f;
        _statusAtk_maximum = 1.0f;
        _statusMov_maximum = 1.0f;
        _statusDef_maximum = 1.0f;
        _statusBodyRadius_maximum = 1.0f;
        _statusAtkRadius_maximum = 1.0f;

        // Cached support aggregates start neutral because GetSupportAttack and the others return
        // these fields before SupportParamsUpdate has run for the first time.
        _support_SupportAttack = 1.0f;
        _support_SupportMove = 1.0f;
        _support_SupportAtkSpeed = 1.0f;

        // Cache for the folded _supportList2 values; SupportParamsUpdate2 rewrites it and the
        // GetSupport...2 getters read from it.
        _supprotTimePowerUp = new TimePowerUpData();

        _statusScale_work_start = Vector3.one;
        _statusScale_work_end = Vector3.one;

        // Post-cure immunity timer per bad status, filled by CalcHeal and ticked by
        // update_HealRegist.
        _healRegistTime = new float[BAD_STATUS_ENUM_ARRAY.Length];

        _enchantGutsParam = new EnchantGutsParam();

        _changeFormParam = new ChangeFormParam();

        //------------
        _myBehavior = parent;
        // Stored once; GetSupportAtkPushPower_near and _long use it to split push power between
        // melee and ranged jobs.
        _myJob = parent._param.jobType;

        _pushedPower = 0;
        _pushedTime = 0;
        _pushedTimeMax = 0;
        _pushedIgnoreWall = false;

        _wallContact = false;

        _walkRate = 1.0f;

        _slowRate = 1.0f;
        _slowTime = 0.0f;

        _stopTime = 0.0f;
        _boneTime = 0.0f;
        _blindTime = 0.0f;

        _poisonTime = 0.0f;
        _poisonNum = 0;
        _poisonDamage = 0;

        _alwaysTime = 0;

        _regenerationTime = 0;
        _regenerationNum = 0;
        _regenerationValue = 0;
        _regenerationFlag = 0;
        _regenerationHealRegTime = 0;

        _silentTime = 0;
        _steelGuardTime = 0;
        _crackupTime = 0;
        _crackupNum = 0;
        _crackupDamage = 0;

        _healRevTime = 0.0f;
        _healCutTime = 0.0f;

        _minimumTime = 0.0f;
        _maximumTime = 0.0f;

        // Resets the form-change data; Clear also destroys a form effect object, which is still
        // null at this point.
        _changeFormParam.Clear();

        // Initial capacity only; both lists grow past 10 entries as supports are added.
        _supportList = new List<SupportData>(10);
        _supportList2 = new List<SupportData2>(10);
        _reactiveHealList = new List<ReactiveHealData>();

        // Must exist before the SetSlow call below, because that call reaches
        // checkAbilityBadStatusFlag, which can add entries to this list through setTimeHeal.
        _supportTimeHealList = new List<TimeHealData>();

        {
            // Neutral values for the cached totals: rate fields at 1 and critical at 0. _defense
            // at 1 makes CalcAttackedPre skip the guard2 multiplier.
            _supprotTimePowerUp._attack = 1.0f;
            _supprotTimePowerUp._attackNormal = 1.0f;
            _supprotTimePowerUp._attackSkill = 1.0f;
            _supprotTimePowerUp._move = 1.0f;
            _supprotTimePowerUp._defense = 1.0f;
            _supprotTimePowerUp._critical = 0.0f;
            _supprotTimePowerUp._flagUp = 0;
            _supprotTimePowerUp._atkSpeedUp = 1.0f;
        }

        // Zero time leaves bResist false, so SetSlow stores rate 1 and time 0 and sets the walk
        // animation speeds from calcMoveRate, putting the animation state in line with the
        // unslowed rate.
        SetSlow(null, 1.0f, 0f, 0);

        // Cleared so that the first UpdateParameter call during battle shows icons for buffs the
        // character already has.
        _firstInfo = false;

        _land_WalkRate = 1.0f;

        //----- 状態初期化
        _curseList = new List<CurseData>();
        // Creates the fire and ice weak-point lists that isWeakFire, isWeakIce and CalcWeakParam
        // read.
        InitBatStatus();

        //----- パラメーターを元に初期化
        BattleParam battle_param = _myBehavior._param;

        //回復
        _abilityHealTime = null;
        // The Heal ability list and its timers are parallel by index; each timer starts at 0, so
        // the first heal fires on the first battle update.
        _skillHealList = null;
        if (battle_param.haveAbility(ABILITY_TYPE.Heal))
        {
            List<skillParameter> healList = battle_param.GetAbilityList(ABILITY_TYPE.Heal);
            if (healList != null && healList.Count > 0)
            {
                _skillHealList = healList;
                _abilityHealTime = new float[healList.Count];
                for (int i = 0; i < _abilityHealTime.Length; ++i)
                {
                    _abilityHealTime[i] = 0.0f;
                }
            }
        }

        //ヒーロー1
        _abilityHeroOneTime = null;
        // HeroOne entries are kept only when param4, the heal rate, is non-zero; the timer array
        // then matches the filtered list index for index.
        _skillHeroOneList = null;
        if (battle_param.haveAbility(ABILITY_TYPE.HeroOne))
        {
            List<skillParameter> heroOneList = battle_param.GetAbilityList(ABILITY_TYPE.HeroOne);
            if (heroOneList != null && heroOneList.Count > 0)
            {
                _skillHeroOneList = new List<skillParameter>();

                for (int i = 0; i < heroOneList.Count; ++i)
                {
                    skillParameter param = heroOneList[i];
                    float healVal = param.param4;	//医師の[効果:体力回復]

                    if (Mathf.Abs(healVal) > Mathf.Epsilon)
                    {
                        _skillHeroOneList.Add(param);
                    }
                }

                // With nothing left after filtering the list is set back to null, and
                // UpdateParameter skips HeroOne because it needs both the list and the timers.
                if (_skillHeroOneList.Count > 0)
                {
                    _abilityHeroOneTime = new float[_skillHeroOneList.Count];
                    for (int i = 0; i < _abilityHeroOneTime.Length; ++i)
                    {
                        _abilityHeroOneTime[i] = 0.0f;
                    }
                }
                else
                {
                    _skillHeroOneList = null;
                }
            }
        }
        
        //ボス戦闘
        if (battle_param.haveAbility(ABILITY_TYPE.BossBattle))
        {
            // BossBattle abilities are read without the enable check; whether they heal is decided
            // later each step by TimeHealData.isEnableAbility, which looks at boss mode.
            List<skillParameter> paramList = battle_param.GetAbilityListNotEnableCheck(ABILITY_TYPE.BossBattle);
            if (paramList != null && paramList.Count > 0)
            {
                for (int i = 0; i < paramList.Count; ++i)
                {
                    skillParameter param = paramList[i];
                    // Both the heal rate param4 and the interval param5 must be non-zero;
                    // setTimeHeal would drop an interval at or below epsilon anyway.
                    if (Mathf.Abs(param.param4) > Mathf.Epsilon && Mathf.Abs(param.param5) > Mathf.Epsilon)
                    {
                        // The ten-argument call passes supportTime -1 and no bad status, so the
                        // entry never times out. Example: hpMax 1000 and param4 0.02 give 20 HP
                        // every param5 seconds while boss mode is on.
                        setTimeHeal(_myBehavior, param, param.skillid, ABILITY_TYPE.BossBattle, SKILL_TYPE.NONE, (int)(battle_param.hpMax * param.param4), param.param5,
                                    -1, 0, false);
                    }
                }
            }
        }
        
        //フォームアップ
        if (battle_param.haveAbility(ABILITY_TYPE.ChangeFormUp))
        {
            // ChangeFormUp uses param8 as the heal rate and param7 as the interval; the supporter
            // is this character, so isEnableAbility lets the heal run only while this character is
            // form-changed.
            List<skillParameter> paramList = battle_param.GetAbilityListNotEnableCheck(ABILITY_TYPE.ChangeFormUp);
            if (paramList != null && paramList.Count > 0)
            {
                for (int i = 0; i < paramList.Count; ++i)
                {
                    skillParameter param = paramList[i];
                    if (Mathf.Abs(param.param7) > Mathf.Epsilon && Mathf.Abs(param.param8) > Mathf.Epsilon)
                    {
                        setTimeHeal(_myBehavior, param, param.skillid, ABILITY_TYPE.ChangeFormUp, SKILL_TYPE.NONE, (int)(battle_param.hpMax * param.param8), param.param7,
                                    -1, 0, false);
                    }
                }
            }
        }
        
        //マナ保持
        _skillHoldManaList = null;
        // Same filtering as HeroOne, keeping entries whose param4 heal rate is non-zero. When none
        // remain only the timer array is nulled, which is enough to disable the update because it
        // checks both fields.
        _abilityHoldManaTime = null;
        if (battle_param.haveAbility(ABILITY_TYPE.HoldMana))
        {
            List<skillParameter> manaList = battle_param.GetAbilityList(ABILITY_TYPE.HoldMana);

            if (manaList != null && manaList.Count > 0)
            {
                _skillHoldManaList = new List<skillParameter>();

                for (int i = 0; i < manaList.Count; ++i)
                {
                    skillParameter param = manaList[i];
                    float healVal = param.param4;

                    if (Mathf.Abs(healVal) > Mathf.Epsilon)
                    {
                        _skillHoldManaList.Add(param);
                    }
                }

                if (_skillHoldManaList.Count > 0)
                {
                    _abilityHoldManaTime = new float[_skillHoldManaList.Count];
                    for (int i = 0; i < _abilityHoldManaTime.Length; ++i)
                    {
                        _abilityHoldManaTime[i] = 0.0f;
                    }
                }
                else
                {
                    _abilityHoldManaTime = null;
                }
            }
        }
    }

    /// <summary>ステータス変更中か</summary>
    internal bool isStatusScale { get { return _bStatusScale; } }
    /// <summary>ステータス変更が終了したかを（状態の切り替わり） true:1step</summary>
    internal bool isStatusScaleAnimEnd { get { return _bStatusScaleAnimEnd; } }
    /// <summary>ステータス変更時間</summary>
    internal float statusScaleAllTime { get { return _statusScaleAllTime; } }
    /// <summary>ステータス変更経過時間</summary>
    internal float statusScalePassTime { get { return _statusScalePassTime; } }
    /// <summary>ステータス最終状態の大きさ</summary>
    internal Vector3 statusScale_work_end { get { return _statusScale_work_end; } }
    /// <summary>変身中か</summary>
    internal bool isChangedForm { get { return _changeFormParam._isChangedForm; } }

    /// <summary>変身２中か</summary>
    internal bool isChangedForm2 { get { return _changeFormParam._isChangedForm && _changeFormParam._isChangedForm2; } }
    /// <summary>変身中の点滅リクエスト有効か</summary>
    internal bool isReqFlashing { get { return isChangedForm && _changeFormParam._time > 0.0f && _changeFormParam._time < 5.0f; } }

    //==============================================================================
    public void UpdateParameter()
    {
        // Nothing ticks outside the Battle sequence, so every status timer, support time and heal
        // interval is frozen until battle resumes.
        if (BattleManager.Get().GetBattleSequence() != BattleManager.eBattleSeq.Battle)
        {
            return;
        }

        // One delta for all countdowns in this call, so every timer advances by the same step.
        float delta_time = BattleManager.GetDeltaTime();

        // Knockback is active while _pushedTime is positive; CalcAttackedPost starts it at 1
        // second with _pushedTimeMax equal to it.
        if (_pushedTime > 0.0f)
        {
            // Push strength fades linearly with the remaining fraction. Example: power 10 with 0.5
            // of 1.0 s left and delta 0.016 moves 10 × 0.5 × 0.016 = 0.08 along x.
            float power_rate = _pushedTime / _pushedTimeMax;
            // Players are pushed toward positive x and all other types toward negative x.
            float power = (_myBehavior._type == eCharaType.PLAYER ? 1.0f : -1.0f) * _pushedPower * power_rate * delta_time;

            _myBehavior.MoveCore(new Vector3(power, 0.0f, 0.0f), false);

            // An ignore-wall push does not count down: it keeps going while the character touches
            // the wall and stays within 1.5 ground widths, and stops at once when either condition
            // fails.
            if (_pushedIgnoreWall)
            {
                if (_wallContact && _myBehavior.cachedTransform.position.x <= (GroundManager.groundWidth * 1.5f))
                {
                }
                else
                {
                    _pushedTime = 0.0f;
                    _pushedPower = 0.0f;
                    _pushedIgnoreWall = false;
                }
            }
            else if ((_pushedTime -= delta_time) <= 0.0f)
            {
                // A normal push ends when its time runs out; _pushedTime stays at or below zero,
                // so this block is skipped from the next step.
                _pushedPower = 0.0f;
                _pushedIgnoreWall = false;
            }

        }

        // Each timed status below follows the same rule: count down, then call its setter with
        // zero time, which clears the field and reverts side effects such as animation speed.
        if (_slowTime > 0.0f)
        {
            _slowTime -= delta_time;
            if (_slowTime <= 0.0f)
            {
                SetSlow(null, 1.0f, 0f, 0);
            }
        }

        if (_stopTime > 0.0f)
        {
            _stopTime -= delta_time;
            if (_stopTime <= 0.0f)
            {
                // SetStop with zero time turns the character's animation back on and calls
                // checkPushWall.
                SetStop(null, 0f, 0, true);
            }
        }

        if (_boneTime > 0.0f)
        {
            _boneTime -= delta_time;
            if (_boneTime <= 0.0f)
            {
                SetBone(null, 0f, 0, true);
            }
        }

        if (_blindTime > 0.0f)
        {
            _blindTime -= delta_time;
            if (_blindTime <= 0.0f)
            {
                SetBlind(null, 0f, 0, true);
            }
        }

        // Poison is counted in ticks, not time: isPoison stays true until _poisonNum reaches 0.
        if (_poisonNum > 0)
        {
            _poisonTime -= delta_time;
            // Each tick deals _poisonDamage to this character as Force damage, resets the interval
            // and spends one tick. Example: 15 ticks at 4.2 s last about 63 s, the first tick
            // coming a full interval after application. The ISPOISON flag is what CalcAttackedPre
            // and CalcAttackedPost check to keep these ticks out of the defence rate, the freeze
            // bonus and the freeze hit count.
            if (_poisonTime <= 0.0f)
            {
                //毒ダメージ
                CharaBehavior.AttackOther(eDamageType.Force, _myBehavior, _poisonDamage, 0f, Constants.AddAttackFlag(0, ATTACK_FLAG.ISPOISON));
                _poisonTime = _poisonTimeMax;
                _poisonNum--;
            }
        }

        // Guard break ticks the same way as poison; its ISCRACKUP flag also makes CalcAttackedPre
        // skip the guard subtraction.
        if (_crackupNum > 0)
        {
            _crackupTime -= delta_time;
            if (_crackupTime <= 0.0f)
            {
                //ガードブレークダメージ
                CharaBehavior.AttackOther(eDamageType.Force, _myBehavior, _crackupDamage, 0f, Constants.AddAttackFlag(0, ATTACK_FLAG.ISCRACKUP));
                _crackupTime = _crackupTimeMax;
                _crackupNum--;
            }
        }

        // Ticks heal reverse, heal cut and the weak-point lists.
        BatStatusUpdate(delta_time);

        // サポートの時間経過処理.
        {
            // First support list: shield entries (_shieldNum above 0) are spent by hits, not time,
            // and untimed entries hold -1, so only entries with time 0 or more count down. The
            // loop runs backward so Remove does not skip the next entry.
            bool bUpdate = false;
            for (int i = _supportList.Count - 1; i >= 0; --i)
            {
                SupportData data = _supportList[i];
                if (data._shieldNum <= 0 && data._supportTime >= 0.0f)
                {
                    data._supportTime -= delta_time;
                    if (data._supportTime <= 0.0f)
                    {
                        // 時間切れ.
                        _supportList.Remove(data);
                        bUpdate = true;
                    }
                }
            }
            // The cache is rebuilt once after the loop rather than once per removed entry.
            if (bUpdate)
                SupportParamsUpdate();
        }
        //--------------------------------------------------
        update_HealRegist(delta_time);

        // サポートの時間経過処理.
        {
            // Second support list: an entry is dropped when its time runs out, when the bad status
            // it is tied to is no longer active, or when its alive check fails. Untimed entries
            // hold -1 and never time out.
            bool bUpdate = false;
            for (int i = _supportList2.Count - 1; i >= 0; --i)
            {
                SupportData2 data = _supportList2[i];
                
                bool bRemoveThis = false;
                
                if (data._supportTime > 0.0f)
                {
                    data._supportTime -= delta_time;
                    if (data._supportTime <= 0.0f)
                    {
                        // 時間切れ.
                        bUpdate = true;
                        
                        bRemoveThis = true;
                    }
                }
                
                //状態異常解除チェック
                if (!bRemoveThis && data._supportIsBadStatus)
                {
                    // A bad-status-tied entry survives while at least one of its flagged statuses
                    // is active; the else-if chain stops at the first active match because one is
                    // enough.
                    long bad = data._supportBadStatus;
                    bool isEnableAbysAbility = false;
                    
                    if (Constants.GetAttackFlag(bad, ATTACK_FLAG.FREEZE) && isStop())			//石化
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.POISON) && isPoison())		//毒
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.SLOW) && isSlow())		//痺れ
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.BONE) && isBone())		//骨
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.BLIND) && isBlind())		//盲目
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.SILENT) && isSilent())		//静寂
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.CURSE) && isCurse())		//呪い
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.CRACKUP) && isCrackup())		//ガードブレーク
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.DOWN) && isDown())			//行動不能
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.MINIMUM) && isMinimum())    //小さく
                    {
                        isEnableAbysAbility = true;
                    }
                    else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.MAXIMUM) && isMaximum())    //大きく
                    {
                        isEnableAbysAbility = true;
                    }
                    
                    // None of the flagged statuses is active any more, so the entry is removed.
                    if (!isEnableAbysAbility)
                    {
                        bUpdate = true;
                        bRemoveThis = true;
                    }
                }
                
                //もし設定されている場合、中身が無効になったらデータ削除する
                if (!bRemoveThis && data._supportAliveFunc != null && !data._supportAliveFunc.IsAlive())
                {
                    // The supporter watched by the alive functor is gone or dead, so the buff it
                    // granted ends.
                    bUpdate = true;
                    bRemoveThis = true;
                }
                
                if (bRemoveThis)
                {
                    _supportList2.Remove(data);
                }
            }
            // Rebuilds the clamped totals in _supprotTimePowerUp after removals.
            if (bUpdate)
                SupportParamsUpdate2();
        }

        // SetSilent with zero time clears silence.
        if (_silentTime > 0.0f)
        {
            _silentTime -= delta_time;
            if (_silentTime <= 0.0f)
            {
                SetSilent(null, 0f, 0, false);
            }
        }

        // SetSteelGuard with zero time re-enables animation, checks the wall and removes the
        // shared shield effect unless damage zero is still active.
        if (_steelGuardTime > 0.0f)
        {
            _steelGuardTime -= delta_time;
            if (_steelGuardTime <= 0.0f)
            {
                SetSteelGuard(0f);
            }
        }

        // SetDamageZero with zero time removes the shared shield effect unless steel guard is
        // still active.
        if (_damageZeroTime > 0.0f)
        {
            _damageZeroTime -= delta_time;
            if (_damageZeroTime <= 0.0f)
            {
                SetDamageZero(0f);
            }
        }

        // SetMinimum with zero time sets the minimum multipliers back to 1 and recomputes size and
        // stats.
        if (_minimumTime > 0.0f)
        {
            _minimumTime -= delta_time;
            if (_minimumTime <= 0.0f)
            {
                SetMinimum(null, 0.0f, 0);
            }
        }

        // SetMaximum with zero time sets the maximum multipliers back to 1 and recomputes size and
        // stats.
        if (_maximumTime > 0.0f)
        {
            _maximumTime -= delta_time;
            if (_maximumTime <= 0.0f)
            {
                SetMaximum(null, 0.0f, 0);
            }
        }

        // 回復能力更新.
        BattleParam battle_param = _myBehavior._param;
        // Heal ability: each entry has its own timer; param0 is the fraction of hpMax healed and
        // param1 the interval.
        if (_skillHealList != null && _abilityHealTime != null)
        {
            for (int i = 0; i < _skillHealList.Count; ++i)
            {
                skillParameter param = _skillHealList[i];
                _abilityHealTime[i] -= delta_time;
                // Adding the interval instead of assigning it keeps overshoot, so the average rate
                // holds with uneven frame times.
                if (_abilityHealTime[i] <= 0.0f)
                {
                    //ディレイ時間
                    float waitTime = param.param1;

                    // An interval at or below epsilon falls back to 3 seconds. Example: hpMax
                    // 2000, param0 0.05, param1 0 heals 100 HP every 3 s.
                    if (waitTime <= Mathf.Epsilon)
                    {
                        waitTime = 3.0f;
                    }

                    _abilityHealTime[i] += waitTime;

	                // The heal is truncated to int, so a rate that gives less than 1 HP heals 0.
	                int healValue = (int)(battle_param.hpMax * param.param0);
	                _myBehavior.Heal(healValue, 0, 0.0f, false, _myBehavior, eDamageType.Normal);
                }
            }
        }

        //ヒーロー1
        if (_skillHeroOneList != null && _abilityHeroOneTime != null)
        {
            // HeroOne heals only while enough party members match: the same member list is used to
            // count for every entry this step.
            List<CharaBehavior> paramList = BattleManager.Get().GetMemberList(_myBehavior._type, false, false, true, false);

            for (int i = 0; i < _skillHeroOneList.Count; ++i)
            {
                skillParameter param = _skillHeroOneList[i];
                // iParam0 is the type and param8 the sub type passed to CalcCharaNum, with the
                // entry's flag.
                int type = param.iParam0;
                int type_sub = (int)param.param8;
                long paramFlag = param.flag;

                int num = BattleParam.CalcCharaNum(_myBehavior._type, type, paramFlag, type_sub, paramList);

                // param0 is the required count. Below it the timer pauses rather than resets, so
                // progress is kept until the count is met again.
                if (num >= (int)(param.param0))
                {
                    // Same timing rule as the Heal ability, with param5 as the interval (3 s when
                    // near zero) and param4 as the hpMax fraction.
                    _abilityHeroOneTime[i] -= delta_time;

                    if (_abilityHeroOneTime[i] <= 0.0f)
                    {
                        //ディレイ時間
                        float waitTime = param.param5;

                        if (waitTime <= Mathf.Epsilon)
                        {
                            waitTime = 3.0f;
                        }

                        _abilityHeroOneTime[i] += waitTime;

                        int healValue = (int)(battle_param.hpMax * param.param4);
                        _myBehavior.Heal(healValue, 0, 0.0f, false, _myBehavior, eDamageType.Normal);
                    }
                }
            }
        }
        
        //マナ保持
        if (_skillHoldManaList != null && _abilityHoldManaTime != null)
        {
            // Hold Mana heals depend on the mana gauge panel's current jobs.
            PanelManaGage manaGagePanel = InterfaceManager.Get().GetManaGagePanel();

            for (int i = 0; i < _skillHoldManaList.Count; ++i)
            {
                skillParameter param = _skillHoldManaList[i];
                int iType = param.iParam0;
                int iLvType = (int)param.param0;
                // param6 equal to 0 asks for any one match (or); any other value asks for all
                // (and). iType and iLvType are passed to the panel as they are.
                bool isOr = ((int)param.param6 == 0) ? true : false;

                //1つ以上もしくは全て揃っているかどうか
                bool isValid = isOr ? manaGagePanel.isCurrentManaJob_or(iType, iLvType) : manaGagePanel.isCurrentManaJob_and(iType, iLvType);

                // As with HeroOne, the timer only runs while the condition holds and keeps its
                // progress when it does not; param5 is the interval and param4 the hpMax fraction.
                if (isValid)
                {
                    _abilityHoldManaTime[i] -= delta_time;

                    if (_abilityHoldManaTime[i] <= 0.0f)
                    {
                        //ディレイ時間
                        float waitTime = param.param5;

                        if (waitTime <= Mathf.Epsilon)
                        {
                            waitTime = 3.0f;
                        }

                        _abilityHoldManaTime[i] += waitTime;

                        float hp = battle_param.hpMax * param.param4;
                        int healValue = (int)hp;
                        _myBehavior.Heal(healValue, 0, 0.0f, false, _myBehavior, eDamageType.Normal);
                    }
                }
            }
        }

        //サイレンス
        if (BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle)
        {
            // Invisible ability: the character is hidden only when no enemy is near, it is inside
            // the ground's X bounds, alive, and not frozen, steel guarded, mutating, resurrecting
            // or thrown; in every other case it is made visible. This is rechecked each step.
            skillParameter ability = battle_param.GetAbility(ABILITY_TYPE.Invisible, null);
            if (ability != null)
            {
                if (_myBehavior._nearEnemyList.Count <= 0
                    && GroundManager.isInboundX(_myBehavior.cachedTransform.position)
                    && _myBehavior.IsAlive() && !isStop() && !isSteelGuard() && !_myBehavior.isMutating() && !_myBehavior.isResurrecting() && !_myBehavior.isThrown())
                {
                    _myBehavior.SetVisible(false);
                }
                else
                {
                    _myBehavior.SetVisible(true);
                }
            }
        }

        // Regeneration ticks after the other heals; it heals this character with itself as the
        // source.
        updateRegeneration(delta_time);

        // Timed heals from supporters and FlagUp abilities run last in the heal group.
        updateTimeHeal(delta_time);

        // Runs on the first battle step only, showing icons for buffs already in place from story
        // chain, first-time abilities or supports.
        if (!_firstInfo)
        {
            _firstInfo = true;
            // An attack multiplier above 1 from any of these sources counts as AttackUp.
            if (battle_param.chainStoryAtk > 1.0f || battle_param.isAbilityAttackPowerUp_First() || GetSupportAttack() > 1.0f || GetSupportAttackNormal2() > 1.0f)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.AttackUp, false);
            }
            // GuardUp shows for a flat guard above 0 or for a guard2 rate below 1, since a lower
            // guard2 rate means less damage taken.
            if (battle_param.isAbilityDefencePowerUp_First() || GetSupportGuard() > 0 || GetSupportGuard2() < 1.0f)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp, false);
            }
            if (GetSupportRegist() != 0 || GetShieldRegist() != 0)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.RegistUp, false);
            }
            if (GetSupportFlag() != 0 || GetSupportFlag2() != 0)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.WeaponUp, false);
            }
            if (battle_param.isDownPerformance)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.DownPerformance, false);
            }
        }
         
        // Scale animation started by calcStatusParam, lasting _statusScaleAllTime seconds.
        if (_bStatusScale)
        {
            _statusScalePassTime += BattleManager.GetDeltaTime();
            // Progress from 0 to 1; at 1 or more the scale snaps to the end value.
            float rate = _statusScalePassTime / _statusScaleAllTime;
            // On completion the body's local position is restored and the end flag stays true
            // until UpdateParameterFrame clears it.
            if (rate >= 1.0f)
            {
                _bStatusScale = false;
                _myBehavior.cachedTransform.localScale = _statusScale_work_end;
                _myBehavior.BodyTransform.localPosition = _myBehavior._bodyLocalPosition;
                _bStatusScaleAnimEnd = true;
            }
            else
            {
                Vector3 work = _statusScale_work_start;

                // X gets a decaying wobble of amplitude (1 - rate) × 0.1 with six full cycles over
                // the run. Example: start 1, end 0.3, rate 0.5 gives 1 - 0.35 + 0.05 × sin(6π) =
                // 0.65 on x, and 0.65 on y and z.
                work.x += ((_statusScale_work_end.x - work.x) * rate) + ((1.0f - rate) * 0.1f * Mathf.Sin(Mathf.PI * 12 * rate));
                work.y += ((_statusScale_work_end.y - work.y) * rate);
                work.z += ((_statusScale_work_end.z - work.z) * rate);

                _myBehavior.cachedTransform.localScale = work;
            }
        }

        // フォームアップ制限時間処理
        if (_changeFormParam._isChangedForm && !_changeFormParam._isChangedForm2 && _changeFormParam._time >= 0.0f)
        {
            // Only the first form change kind counts down here, and only while time is 0 or more;
            // the form clears at 0.01 or below rather than exactly 0.
            _changeFormParam._time -= delta_time;
            if (_changeFormParam._time <= 0.01f)
            {
                ClearChangeForm();
            }
        }

        //ブレイブスキル効果抑制化処理
        if (_changeFormParam._isChangedForm && _changeFormParam._isChangedForm2)
        {
            //時限抑制
            if (_changeFormParam._ClearFormMode < 0 && _changeFormParam._time >= 0.0f)
            {
                // Second form change: when time runs out the current behavior mode is recorded;
                // the clear itself happens below. A negative _ClearFormMode means no clear is
                // pending.
                _changeFormParam._time -= delta_time;
                if (_changeFormParam._time <= 0.01f)
                {
                    eBehaviorMode currentMode = _myBehavior.GetBehaviorMode();
                    if (currentMode == eBehaviorMode.Wait)
                    {
                        // Wait is recorded as MAX, so the recorded value differs from Wait and a
                        // waiting character does not have to change mode before the clear below
                        // can fire.
                        currentMode = eBehaviorMode.MAX;
                    }

                    _changeFormParam._ClearFormMode = currentMode;
                }
            }

            //スキル使用中チェック
            if (_changeFormParam._ClearFormMode >= 0)
            {
                // The form clears once the character's mode differs from the recorded one and no
                // skill action is running, so a skill in progress is not cut off.
                eBehaviorMode currentMode = _myBehavior.GetBehaviorMode();

                if (currentMode != _changeFormParam._ClearFormMode && !_myBehavior.isSkillAction)
                {
                    ClearChangeForm();
                }
            }
        }
    }

    /// <summary>
    /// Clears the one-step end flag; if this is called before the flag is read, consumers miss the
    /// end of the scale animation.
    /// </summary>
    public void UpdateParameterFrame()
    {
        _bStatusScaleAnimEnd = false;
    }

    /// <summary>
    /// Combines the minimum and maximum multipliers by product into BattleParam. Example: minimum
    /// 0.3 and maximum 1.5 both active give size 0.45.
    /// </summary>
    private void calcStatusParam()
    {
        BattleParam work = _myBehavior._param;

        // Attack, move, defence, body radius and attack radius use the same product rule as size.
        work.statusAtk = _statusAtk_minimum * _statusAtk_maximum;
        work.statusMov = _statusMov_minimum * _statusMov_maximum;
        work.statusDef = _statusDef_minimum * _statusDef_maximum;
        work.statusBodyRadius = _statusBodyRadius_minimum * _statusBodyRadius_maximum;
        work.statusAtkRadius = _statusAtkRadius_minimum * _statusAtkRadius_maximum;


        //----- ステータス

        float size = _statusScale_minimum * _statusScale_maximum;
        // 当たり判定用コライダーサイズ調整
        _myBehavior.sphereCollider.radius = _myBehavior._bodySphereColliderRadius * ( 1.0f / size );

        // The sphere collider radius was divided by size above; Unity scales a collider by its
        // transform, so with the transform at size the world radius stays at the body's base
        // radius.
        Vector3 newscale = new Vector3(size, size, size);
        Vector3 currentscale = _myBehavior.cachedTransform.localScale;
        // An animation starts only when all three axes differ from the target by more than
        // epsilon; otherwise any running animation stops at once and reports its end.
        if (Mathf.Abs(newscale.x - currentscale.x) > Mathf.Epsilon && Mathf.Abs(newscale.y - currentscale.y) > Mathf.Epsilon && Mathf.Abs(newscale.z - currentscale.z) > Mathf.Epsilon)
        {
            //スケールアニメの開始
            _bStatusScale = true;
            _bStatusScaleAnimEnd = false;
            // Each size change restarts a 1.5 s animation from the current scale, so a change
            // during a running animation blends from where it is.
            _statusScaleAllTime = 1.5f;
            _statusScalePassTime = 0.0f;
            _statusScale_work_end = new Vector3(size, size, size);
            _statusScale_work_start = _myBehavior.cachedTransform.localScale;
        }
        else
        {
            // The target equals the current scale, so a running animation is cut short and
            // reported as ended.
            if (_bStatusScale == true)
            {
                _bStatusScale = false;
                _bStatusScaleAnimEnd = true;
            }
        }
    }

    // 位置やHPなどの基本パラメータ、_param以外の状態メンバーなどのリセットを行う
    public void ResetStatus(bool bResult)
    {
        // Clears both support lists; the caches are rebuilt at the end of this method, after every
        // setter below has run.
        _supportList.Clear();
        _supportList2.Clear();

        if (isSlow())
        {
            SetSlow(null, 1.0f, 0f, 0);
        }

        if (isStop())
        {
            SetStop(null, 0f, 0, true);
        }

        if (isBone())
        {
            SetBone(null, 0f, 0, true);
        }

        if (isBlind())
        {
            SetBlind(null, 0f, 0, true);
        }

        if (isPoison())
        {
            SetPoison(null, 0, 0f, 0f, 0, true);
        }

        // Regeneration is cleared unconditionally; setting num to 0 stops updateRegeneration.
        SetRegeneration(0, 0f, 0, 0, 0f, null);

        if (isSilent())
        {
            SetSilent(null, 0f, 0, true);
        }

        if (isSteelGuard())
        {
            SetSteelGuard(0f);
        }

        if (isDamageZero())
        {
            SetDamageZero(0f);
        }

        if (isCrackup())
        {
            SetCrackup(null, 0, 0f, 0f, 0, true);
        }

        if (isCurse())
        {
            SetCurse(null, 0, 0f, 0);
        }

        if (isMinimum())
        {
            SetMinimum(null, 0f, 0);
        }

        if (isMaximum())
        {
            SetMaximum(null, 0f, 0);
        }

        if (isHealReverse())
        {
            SetHealReverse(null, 0f, 0);
        }

        if (isHealCut())
        {
            SetHealCut(null, 0f, 0);
        }

        // Form change is cleared when not going to results, and in every case for the first form
        // kind; only a second form change survives a reset with bResult true.
        if (isChangedForm)
        {
            if (!bResult || (_changeFormParam != null && !_changeFormParam._isChangedForm2))
            {
                //リザルトに戻る時にブレイブスキル継続中の場合残す
                ClearChangeForm();
            }
        }

        // Removes a pending guts enchant so it does not carry into the next fight.
        if (IsEnchantedGuts())
        {
            ClearEnchantGuts();
        }

        // Clears weak-point entries and rates, then rebuilds both support caches from the
        // now-empty lists, which returns every getter to neutral.
        ResetStatus_BatStatus();
        SupportParamsUpdate();
        SupportParamsUpdate2();
    }

    //==============================================================================

    /// <summary>
    /// 攻撃された時の処理(攻撃側)
    /// </summary>
    /// <param name="damageType">ダメージ種別</param>
    /// <param name="damage">ダメージ</param>
    /// <param name="attackFlag">属性やそのほかのフラグ</param>
    /// <param name="attacker">攻撃したキャラ</param>
    /// <param name="target">攻撃された相手</param>
    public void CalcAttack(ref eDamageType damageType, ref int damage, ref long attackFlag, CharaBehavior attacker, CharaBehavior target)
    {
        //状態異常考慮
        if (_boneTime > 0.0f)
        {
            // Bone halves outgoing damage before buffs. Example: 100 with support 1.2 and normal
            // rate 1.5 becomes 50 × 1.2 × 1.5 = 90.
            damage = (int)(damage * 0.5f);
        }

        float attackRate_support = GetSupportAttack();
        float attackRate_support2 = 1.0f;
        // Skill damage skips the second-list normal-attack rate; this method applies no separate
        // skill rate.
        if (damageType != eDamageType.Skill)
        {
            attackRate_support2 = GetSupportAttackNormal2();
        }

        // Truncated to int after both rates are applied.
        damage = (int)(damage * attackRate_support * attackRate_support2);

        // Buff flags from both support lists are OR'd into the attack, so supports can add
        // attributes or bad statuses to outgoing hits.
        attackFlag |= GetSupportFlag();
        attackFlag |= GetSupportFlag2();
    }

    /// <summary>
    /// 攻撃発生前の防御力計算と防御力依存の判定
    /// </summary>
    /// <param name="damage">ダメージ値</param>
    /// <param name="attackFlag">属性やそのほかのフラグ</param>
    /// <param name="resistFlag">耐性フラグ</param>
    /// <param name="dmgRate">
    /// ダメージレート：半減の場合は1以下、倍増の場合は1以上の値
    /// 属性に依存するため先に算出しておきたい
    /// </param>
    /// <param name="dmgRate2">
    /// ダメージレート2：半減の場合は1以下、倍増の場合は1以上の値
    /// 防御力依存なので攻撃力によって変化してしまう為、特に分けた
    /// </param>
    /// <param name="FlagDefense_DamageAttackFlag">当たり判定用・防御力フラグ対応のダメージを受けた属性時に使用</param>
    /// <param name="FlagDefense_DamageValue">当たり判定用・防御力フラグ対応のダメージを受けた値時に使用</param>
    /// <param name="damageType">ダメージ種別</param>
    /// <param name="attacker">実際に攻撃したキャラ</param>
    /// <param name="target">攻撃か治療されたキャラ</param>
    public void CalcAttackedPre(ref int damage, ref long attackFlag, ref long resistFlag,
                                ref float dmgRate, ref float dmgRate2, ref long FlagDefense_DamageAttackFlag, ref int FlagDefense_DamageValue,
                                eDamageType damageType, CharaBehavior attacker, CharaBehavior target)
    {
        //状態異常考慮
        if (_boneTime > 0.0f)
        {
            // Bone raises incoming damage by half, with a floor of 1.
            damage = (int)(damage * 1.5f);

            if (damage <= 0)
            {
                damage = 1;
            }
        }


        // 防御力適用.
        if (!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP) && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.GUARD_BREAK))
        {
            // Flat guard is skipped for guard-break ticks and guard-break attacks; the bone step
            // above still applies to them.
            int guardBonus = _myBehavior._param.guardBonus;
            int guardBonus_support = GetSupportGuard();

            // Base guard plus the summed flat guard from the first support list.
            int guardTotal = guardBonus + guardBonus_support;

			//------------------------------------------------------------------------------------
			//フラグ防御
			long FlagDefense_OneFlag	= 0;
			// FlagDefense abilities are read from target, the character being hit.
			int FlagDefense_GuardNum	= 0;
			List<skillParameter> flagDefenseAbilityList = target._param.GetAbilityList(ABILITY_TYPE.FlagDefense);
			if (flagDefenseAbilityList != null && flagDefenseAbilityList.Count > 0)
			{
				long flag = attackFlag;

				for (int i = 0; i < flagDefenseAbilityList.Count; ++i)
				{
					skillParameter param = flagDefenseAbilityList[i];
					long aflag = param.flag;

					// Any overlap between the attack flags and the ability's mask counts, not a
					// full match.
					long ans_flag = flag & aflag;

					if (ans_flag != 0)
					{
						int defense_val = (int)param.param1;

						// Each matching ability adds param1 to the guard. Example: base 10,
						// support 5 and one match of 20 subtract 35, so 30 damage is clamped up to
						// 1.
						guardTotal					+= defense_val;	//※攻撃側から言われた属性マスクと防御側の属性マスクが合致したなら防御力を引く
						FlagDefense_OneFlag	|= ans_flag;
						FlagDefense_GuardNum		+= defense_val;
					}
				}

				if (FlagDefense_OneFlag != 0)
				{
					FlagDefense_DamageAttackFlag = FlagDefense_DamageAttackFlag |  FlagDefense_OneFlag;
					// Reported to the caller through the ref outputs: matched flags are OR'd in
					// and the total matched guard is subtracted from the value passed in.
					FlagDefense_DamageValue		 = FlagDefense_DamageValue		- FlagDefense_GuardNum;
				}
			}
			//------------------------------------------------------------------------------------

            damage -= guardTotal;

            // After guard, damage is at least 1 so a weak hit still lands.
            if (damage <= 0)
            {
                damage = 1;
            }

            // Guard2 is the clamped second-list defence rate from 0.5 to 2; at 1 it is skipped.
            float dmgRateSupport2 = GetSupportGuard2();

            if (Mathf.Abs(dmgRateSupport2 - 1.0f) > Mathf.Epsilon)
            {
                damage = (int)(damage * dmgRateSupport2);

                if (damage <= 0)
                {
                    damage = 1;
                }
            }
        }

        // シールド適用
        long checkFlag = GetShieldRegist();
        // Shield resist is applied after the floors of 1, so a hit whose flags overlap a shield's
        // flags does zero damage.
        if ((checkFlag & attackFlag) != 0)
        {
            damage = 0;
        }

        // 防壁系サポートスキルのチェック.
        {
            // Every shield entry loses one charge per hit, whether or not this hit's flags matched
            // its resist, and plays the barrier effect each time.
            bool bUpdate = false;
            for (int i = _supportList.Count - 1; i >= 0; --i)
            {
                if (_supportList[i]._shieldNum > 0)
                {
                    // 防壁サポートスキルは残り回数が0になるまでは無限.
                    _supportList[i]._shieldNum--;
                    // At zero charges the entry is removed; the loop runs backward so removal does
                    // not skip the next entry.
                    if (_supportList[i]._shieldNum <= 0)
                    {
                        // 使い切り.
                        _supportList.Remove(_supportList[i]);
                        bUpdate = true;
                    }

                    // シールドエフェクト
                    Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
                    Transform eff = BattleEffectManager.Get().SetParticleSystem(
                                        false, "Prefab/BtEffect_SP_BarrierShield", position, _myBehavior.BodyTransform.localScale);
                    if (eff != null)
                    {
                        eff.parent = _myBehavior.cachedTransform;
                    }
                }
            }

            if (bUpdate)
                SupportParamsUpdate();
        }

        // The resist output combines support resist with post-cure immunity from CalcHeal, so
        // statuses just cured cannot be reapplied while their timer runs.
        resistFlag = GetSupportRegist();
        resistFlag |= GetHealRegist();

        // ボスタイプ系は一部の状態異常に特別に弱い.
        if (_myBehavior._param.isBigBossType())
        {
            // For big-boss types these three flags are added to resistFlag, so SetSilent,
            // SetMinimum and SetMaximum treat them as resisted.
            resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.SILENT);
            resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.MINIMUM);
            resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.MAXIMUM);
        }

        // 属性は先に計算.
        {
            // 特殊スキル系の耐性
            skillParameter paramFire = _myBehavior._param.GetAbility(ABILITY_TYPE.Fire, null);
            // Fire and Ice abilities each add resistance to that element; ExtraGuard abilities add
            // their whole flag mask.
            skillParameter paramIce = _myBehavior._param.GetAbility(ABILITY_TYPE.Ice, null);

            // ダメージ軽減系さんマンティア用
            List<skillParameter> paramList2 = _myBehavior._param.GetAbilityList(ABILITY_TYPE.ExtraGuard);
            for (int i = 0; i < paramList2.Count; ++i)
            {
                skillParameter param = paramList2[i];
                resistFlag |= param.flag;
            }
            if (paramFire != null) resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.FIRE);
            if (paramIce != null) resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.ICE);

            //
            float defRate1 = 0.5f;
            // Default rates are 0.5 for a resisted element and 2.0 for a weak one; ResistWeakRate
            // abilities can replace either one.
            float defRate2 = 2.0f;
            // Weakness combines the base weak flags with active weak-point debuffs.
            int weakFlag = _myBehavior._param.weakFlag | GetAddWeakFlag();

            skillParameter resistWeakRate_def1 = _myBehavior._param.GetAbility_Param0(ABILITY_TYPE.ResistWeakRate, null, false);
            if (resistWeakRate_def1 != null) defRate1 = resistWeakRate_def1.param0;
            skillParameter resistWeakRate_def2 = _myBehavior._param.GetAbility_Param1(ABILITY_TYPE.ResistWeakRate, null, false);
            if (resistWeakRate_def2 != null) defRate2 = resistWeakRate_def2.param1;

            // Resistance wins over weakness through the else-if. Example: fire on a fire-weak
            // target with a weak-point rate of 0.3 multiplies dmgRate by 2.3.
            if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FIRE))
            {
                if (Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.FIRE))
                {
                    dmgRate *= defRate1;
                }
                else if (Constants.GetWeakFlag(weakFlag, WEAK_FLAG.FIRE))
                {
                    float addRate = GetFireWeakRate();
                    dmgRate *= defRate2 + addRate;
                }
            }
            if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ICE))
            {
                if (Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.ICE))
                {
                    dmgRate *= defRate1;
                }
                else if (Constants.GetWeakFlag(weakFlag, WEAK_FLAG.ICE))
                {
                    float addRate = GetIceWeakRate();
                    dmgRate *= defRate2 + addRate;
                }
            }
        }

        // 防御力依存の属性.
        {
            // Defence rates are skipped for critical hits unless the character's action flags say
            // they defend against this kind of hit.
            bool isActionDef = !(damageType == eDamageType.Critical);

            long ActionParam = _myBehavior._param.Aparam;
            // A DEFPHYSICS character still defends against a non-magic critical hit.
            if (Constants.GetActionFlag(ActionParam, ACTION_FLAG.DEFPHYSICS)		//物理属性か？
                && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISMAGIC))			//魔法ではないか？
            {
                isActionDef = true;
            }
            // A DEFMAGIC character still defends against a magic critical hit.
            if (Constants.GetActionFlag(ActionParam, ACTION_FLAG.DEFMAGIC)		//魔法属性か？
                && Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISMAGIC))			//魔法か？
            {
                isActionDef = true;
            }

            // Poison ticks, guard-break ticks and guard-break attacks never use the defence rates.
            if (isActionDef
				//----
				&& !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISPOISON)		// 毒攻撃ではない
                && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP)	// ガードブレーク攻撃ではない
                && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.GUARD_BREAK)	// ガードブレーク属性攻撃ではない
                )
            {
                if (!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISMAGIC))
                {
                    // Physical rate: defphysics × (1 - weaponPhysical), then × Resist param0 if
                    // present. Example: 0.8 and 0.25 give 0.6.
                    dmgRate2 *= _myBehavior._param.defphysics * (1.0f - _myBehavior._param.weaponPhysical);

                    skillParameter abilityResist_def1 = _myBehavior._param.GetAbility_Param0(ABILITY_TYPE.Resist, null, true);
                    if (abilityResist_def1 != null)
                    {
                        dmgRate2 *= abilityResist_def1.param0;
                    }
                }
                else
                {
                    // Magic rate: defmagic × (1 - weaponMagical), then × Resist param1 if present.
                    dmgRate2 *= _myBehavior._param.defmagic * (1.0f - _myBehavior._param.weaponMagical);

                    skillParameter abilityResist_def2 = _myBehavior._param.GetAbility_Param1(ABILITY_TYPE.Resist, null, true);
                    if (abilityResist_def2 != null)
                    {
                        dmgRate2 *= abilityResist_def2.param1;
                    }
                }
            }
        }

        // 状態異常.
        if (isStop() 
			&& !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISPOISON)		// 毒攻撃ではない
            && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP)	// ガードブレーク攻撃ではない
            )
        {
            // A frozen target takes 30% more, except from poison and guard-break ticks.
            dmgRate *= 1.3f;
        }
    }

    /// <summary>
    /// 攻撃された時の処理物理演算
    /// </summary>
    /// <param name="damage">ダメージ値</param>
    /// <param name="pushPower">吹き飛ぶ強さ</param>
    /// <param name="attackFlag">属性やそのほかのフラグ</param>
    /// <param name="registFlag">耐性フラグ</param>
    /// <param name="lockedSkill">直前にブレイブスキルを使用していたか？</param>
    /// <param name="attakcer">攻撃か治療したキャラ</param>
    /// <param name="damageType">ダメージ種別</param>
    public void CalcAttackedPost(int damage, float pushPower, long attackFlag, long registFlag, bool lockedSkill,
                                 CharaBehavior attakcer, eDamageType damageType)
    {
        // 押し戻し
        if (!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.IGNORENOTPUSH) && Constants.GetActionFlag(_myBehavior._param.Aparam, ACTION_FLAG.NOTPUSH))
        {
            // A NOTPUSH character is not pushed unless the attack carries IGNORENOTPUSH.
            pushPower = 0.0f;
        }

        // A new push starts only when there is power, no brave skill lock, and no ignore-wall push
        // already running.
        if (pushPower > 0.0f && lockedSkill == false && !_pushedIgnoreWall)
        {
            _pushedPower = pushPower;
            // Push always lasts 1 second, and the character is asked to play the DamageL state.
            _pushedTime = _pushedTimeMax = 1.0f;
            _myBehavior.reqState(eCharaState.DamageL);
            _pushedIgnoreWall = Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.IGNOREWALL);

            // LowPush and weapon weight reduce only normal pushes. Example: power 10, LowPush 0.5,
            // weight 0.2 give 10 × 0.5 × 0.8 = 4.
            if (!_pushedIgnoreWall)
            {
                skillParameter ability = _myBehavior._param.GetAbility_Param0(ABILITY_TYPE.LowPush, null, true);
                if (ability != null)
                {
                    _pushedPower *= ability.param0;
                }

                float weight = _myBehavior._param.weaponWeight;
                if (Mathf.Abs(weight) >= Mathf.Epsilon)
                {
                    _pushedPower *= (1.0f - weight);
                }
            }
        }

        //================================================================
        //ガッツ状態ならば状態異常を無効にする

        if (_myBehavior.isGutsInvincibility)
        {
            // Guts invincibility lifts freeze and returns before any bad status or attacker
            // ability hook below.
            if (isStop())
            {
                SetStop(attakcer, 0f, 0, true);
            }

            return;
        }

        //================================================================

        // 行動不能.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.DOWN))
        {
            // Durations here are fixed; each setter scales them by LowStatus and the attacker's
            // FlagAdvance, and a resisted status only shows its resisted icon.
            SetDown(attakcer, 4.0f, registFlag);
        }

        // 痺れ.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SLOW))
        {
            // Slow halves the move rate for 60 s before scaling.
            SetSlow(attakcer, 0.5f, 60.0f, registFlag);
        }

        // 石化.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FREEZE))
        {
            // Freeze lasts 10 s before scaling.
            SetStop(attakcer, 10.0f, registFlag);
        }
        else
        {
            // A hit without freeze on a frozen target spends one of the two hits SetStop allows;
            // the second such hit breaks freeze. Poison and guard-break ticks do not count.
            if (!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISPOISON)		// 毒攻撃ではない
                && !Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISCRACKUP))	// ガードブレーク攻撃ではない
            {
                if (isStop())
                {
                    subStopAtkCount(attakcer);
                }
            }
        }

        // 骨.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BONE))
        {
            // Bone lasts 30 s before scaling and is applied only to players by SetBone.
            SetBone(attakcer, 30.0f, registFlag);   //表記20秒、実質30秒
        }

        // 盲目.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BLIND))
        {
            SetBlind(attakcer, 60.0f, registFlag);
        }

        // 念の為、HP0の時は石化解除.
        if (_myBehavior._param.hp <= 0 && isStop())
        {
            // Freeze is lifted when HP reaches 0.
            SetStop(attakcer, 0f, 0);
        }

        // 毒.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.POISON))
        {
            // Poison: 15 ticks of 5% hpMax every 4.2 s before scaling.
            SetPoison(attakcer, 15, 0.05f, 4.2f, registFlag, true);
        }

        // ガードブレーク.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CRACKUP))
        {
            // Guard break uses the same tick count, rate and interval as poison.
            SetCrackup(attakcer, 15, 0.05f, 4.2f, registFlag, true);
        }

        //サイレンス
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SILENT))
        {
            // Silence lasts 30 s before scaling.
            SetSilent(attakcer, 30f, registFlag, true);	// 本来10だが上方修正
        }

        // 小さく.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MINIMUM))
        {
            // Minimum and maximum each last 20 s.
            SetMinimum(attakcer, 20.0f, registFlag);
        }

        // 大きく.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MAXIMUM))
        {
            SetMaximum(attakcer, 20.0f, registFlag);
        }

        // 回復反転. //敵専用
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.HEAL_REVERSE))
        {
            // Heal reverse and heal cut last 20 s and keep the longer of old and new time.
            SetHealReverse(attakcer, 20.0f, registFlag);
        }

        // 回復半減. //敵専用
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.HEAL_CUT))
        {
            SetHealCut(attakcer, 20.0f, registFlag);
        }

        // 弱点属性をもつスキルへの追加効果.
        if (attakcer != null)
        {
            // Both attacker hooks run after status handling and receive this character as the
            // target.
            attakcer._param.OnAttackAbilityWeakPoint(_myBehavior, damageType, registFlag);

            // ブレイブスキルへの追加効果.
            attakcer._param.OnAttackAbilitySuperSkill(_myBehavior, damage, damageType);
        }
    }

    /// <summary>
    /// 攻撃された時の処理物理演算後のインターフェース。呪い専用
    /// </summary>
    /// <param name="attacker">攻撃いたキャラ</param>
    /// <param name="attackFlag">属性やそのほかのフラグ</param>
    /// <param name="registFlag">耐性フラグ</param>
    /// <param name="damageType">ダメージ種別</param>
    public void CalcAttackedPost_Curse(CharaBehavior attacker, long attackFlag, long registFlag, eDamageType damageType)
    {
        // Curse comes only from skill damage by a known attacker carrying the CURSE flag.
        if (attacker == null
            || damageType != eDamageType.Skill)
        {
            return;
        }

        if (!Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CURSE))
        {
            return;
        }

        //================================================================
        //ガッツ状態ならば状態異常を無効にする

        if (_myBehavior.isGutsInvincibility)
        {
            // Guts invincibility blocks curse as it blocks the other statuses.
            return;
        }

        //================================================================

        // 呪い.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CURSE))
        {
            // Skill type, stack count and damage come from the attacker's skillUtil when set,
            // otherwise from its BattleParam.
            SKILL_TYPE skill_type = SKILL_TYPE.MAX;
            int curseNum = 0;
            float rate_num = 1.0f;

            if (attacker.skillUtil != null)
            {
                skill_type = attacker.skillUtil.SkillType;
                curseNum = (int)attacker.skillUtil.skillparam2;
                rate_num = attacker.skillUtil.skillparam3;
            }
            else
            {
                BattleParam param = attacker._param;
                skill_type = param.atvSkillID;
                curseNum = (int)param.skillparam2;
                rate_num = param.skillparam3;
            }

            // Only SHOOT_CURSE and ATTACK_CURSE skills curse, even if another skill carries the
            // flag.
            if (skill_type != SKILL_TYPE.SHOOT_CURSE && skill_type != SKILL_TYPE.ATTACK_CURSE)
            {
                return;
            }

            // skillparam2 becomes the stack count and skillparam3 the per-stack damage passed as a
            // float.
            SetCurse(attacker, curseNum, rate_num, registFlag);
        }
    }

    /// <summary>
    /// Walk speed ability multiplied by the slow rate. Example: 1.2 × 0.5 = 0.6.
    /// </summary>
    internal float calcMoveRate()
    {
        float rate = _myBehavior._param.GetAbilityWalkSpeed(_myBehavior._type) * _slowRate;

        return rate;
    }

    /// <summary>
    /// Extra attack count applies while either form change flag is set.
    /// </summary>
    public int GetAddAttackNum()
    {
        if (_changeFormParam._isChangedForm || _changeFormParam._isChangedForm2)
        {
            return _changeFormParam._addAttackNum;
        }

        return 0;
    }

    /// <summary>
    /// Extra attack revision applies while either form change flag is set.
    /// </summary>
    public float GetAddAttackRevision()
    {
        if (_changeFormParam._isChangedForm || _changeFormParam._isChangedForm2)
        {
            return _changeFormParam._addRevision;
        }

        return 0.0f;
    }

    // フォームチェンジ.
    public void ChangeForm(float time, string modelName, int addAttackNum, float addAttackRevision, bool useSkillEnd, int wepHideType, string effectName, string bulletEffectName, BULLET_SE_TYPE bulletSeType, SKILL_TYPE skill_type, int mot_id)
    {
        // 指定なしならtimeを0にする.
        if (System.Math.Abs(time) < Mathf.Epsilon || string.IsNullOrEmpty(modelName))
        {
            // Zero time or no model name turns form change off.
            time = 0.0f;
        }

        // Body, effect and weapon visibility change only on a transition; calling again while
        // already changed updates the values below but keeps the current body and effect.
        bool bChangedForm = !(time == 0.0f);
        if (_changeFormParam._isChangedForm != bChangedForm)
        {
            if (bChangedForm)
            {
                // Builds the form body from the model name and motion id, then shows it.
                _myBehavior.initializeChangeFormBody(modelName,mot_id);

                _myBehavior.SetEnableDispBodyType(eCharaDispBodyType.ChangeForm, true);

                // モデル変更でエフェクトの再生位置もずらす.
                if (!string.IsNullOrEmpty(effectName))
                {
                    // The form effect is parented to the character at the back offset so it
                    // follows the character.
                    _changeFormParam._effect = BattleEffectManager.Get().CreateEffectObject(effectName);
                    if (_changeFormParam._effect != null)
                    {
                        Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffectBack();
                        _changeFormParam._effect.transform.parent = _myBehavior.cachedTransform;
                        _changeFormParam._effect.transform.position = position;
                    }
                }

                // エフェクト上書き設定.
                _changeFormParam._bulletName = bulletEffectName;

                // 武器非表示処理.
                switch (wepHideType)
                {
                    // Weapon hide type 1 hides both weapons, 2 hides only the first, any other
                    // value hides none.
                    case 1:
                        _myBehavior._weaponModelCtrl1.SetHide(CharaWeaponModel.HIDE_TYPE.ChangeForm, true);
                        _myBehavior._weaponModelCtrl2.SetHide(CharaWeaponModel.HIDE_TYPE.ChangeForm, true);
                        break;

                    case 2:
                        _myBehavior._weaponModelCtrl1.SetHide(CharaWeaponModel.HIDE_TYPE.ChangeForm, true);
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Turning off hides the form body, destroys the form effect and shows both weapons
                // again.
                _myBehavior.SetEnableDispBodyType(eCharaDispBodyType.ChangeForm, false);

                if (_changeFormParam._effect != null)
                {
                    GameObject.Destroy(_changeFormParam._effect);
                    _changeFormParam._effect = null;
                }

                // 武器表示処理.
                _myBehavior._weaponModelCtrl1.SetHide(CharaWeaponModel.HIDE_TYPE.ChangeForm, false);
                _myBehavior._weaponModelCtrl2.SetHide(CharaWeaponModel.HIDE_TYPE.ChangeForm, false);
            }
        }

        // The second form flag is set only for CHANGE_FORM2 and only while changed.
        _changeFormParam._isChangedForm = bChangedForm;
        _changeFormParam._isChangedForm2 = false;

        if (bChangedForm && skill_type == SKILL_TYPE.CHANGE_FORM2)
        {
            _changeFormParam._isChangedForm2 = true;
        }

        // For the first form kind, UpdateParameter counts this time down and clears the form; for
        // the second, it only arms the mode-based clear.
        _changeFormParam._time = time;
        _changeFormParam._addAttackNum = addAttackNum;
        _changeFormParam._addRevision = addAttackRevision;
        _changeFormParam._useSkillEnd = useSkillEnd;
        _changeFormParam._effectName = effectName;
        _changeFormParam._bulletSeType = bulletSeType;
        // -1 means no clear is pending.
        _changeFormParam._ClearFormMode = (eBehaviorMode)(-1);
    }

    public void ClearChangeForm()
    {
        // Zero time and empty model name take the "off" branch of ChangeForm.
        ChangeForm(0.0f, string.Empty, 0, 0.0f, false, 0, string.Empty, string.Empty, BULLET_SE_TYPE.NORMAL, SKILL_TYPE.NONE, -1);
    }

    /// <summary>
    /// Adds time only to a form that is active and has time left; an expired or untimed form is not
    /// extended.
    /// </summary>
    public void AddChangeFormTime(float time)
    {
        // 時間付きフォームチェンジ実行中だけ有効.
        if ((!_changeFormParam._isChangedForm && !_changeFormParam._isChangedForm2) || _changeFormParam._time < Mathf.Epsilon)
        {
            return;
        }

        _changeFormParam._time += time;
    }

    /// <summary>
    /// Clears the form at skill end only when it was set up with useSkillEnd.
    /// </summary>
    public void ReqClearChangeFormeBySkillEnd()
    {
        if (_changeFormParam._isChangedForm || _changeFormParam._isChangedForm2)
        {
            if (_changeFormParam._useSkillEnd)
            {
                ClearChangeForm();
            }
        }
    }

    /// <summary>
    /// The override bullet name applies only while a form is active with time left; otherwise an
    /// empty string means no override.
    /// </summary>
    public string GetOverrideBulletName()
    {
        if ((!_changeFormParam._isChangedForm && !_changeFormParam._isChangedForm2) || _changeFormParam._time < Mathf.Epsilon)
        {
            return string.Empty;
        }

        return _changeFormParam._bulletName;
    }

    /// <summary>
    /// Returns def unless a form is active with time left.
    /// </summary>
    public BULLET_SE_TYPE GetOverrideBulletSeType(BULLET_SE_TYPE def)
    {
        if ((!_changeFormParam._isChangedForm && !_changeFormParam._isChangedForm2) || _changeFormParam._time < Mathf.Epsilon)
        {
            return def;
        }

        return _changeFormParam._bulletSeType;
    }

    /// <summary>
    /// Data for a guts enchant: whether it is set, HP to heal and invincibility time, with an
    /// effect name.
    /// </summary>
    public class EnchantGutsParam
    {
        public bool _isEnchanted;
        public int _healHp;
        public float _invincibilityTime;
        public string _effectName;
    }

    /// <summary>
    /// Stores the values; this class does not trigger the guts effect itself.
    /// </summary>
    public void SetEnchantGuts(int healHp, float invincibilityTime, string effectName)
    {
        _enchantGutsParam._isEnchanted = true;
        _enchantGutsParam._healHp = healHp;
        _enchantGutsParam._invincibilityTime = invincibilityTime;
        _enchantGutsParam._effectName = effectName;
    }

    /// <summary>
    /// ResetStatus clears the enchant when this returns true.
    /// </summary>
    public bool IsEnchantedGuts()
    {
        return _enchantGutsParam._isEnchanted;
    }

    /// <summary>
    /// Returns the live object, not a copy, so changes by the caller affect this status.
    /// </summary>
    public EnchantGutsParam GetEnchantedGutsParam()
    {
        return _enchantGutsParam;
    }

    /// <summary>
    /// Resets every field so a later check sees no enchant.
    /// </summary>
    public void ClearEnchantGuts()
    {
        _enchantGutsParam._isEnchanted = false;
        _enchantGutsParam._healHp = 0;
        _enchantGutsParam._invincibilityTime = 0.0f;
        _enchantGutsParam._effectName = string.Empty;
    }

    /// <summary>
    /// State of the current form change; _time counts down in UpdateParameter.
    /// </summary>
    private class ChangeFormParam
    {
        public bool _isChangedForm;
        public bool _isChangedForm2;
        public float _time;
        public int _addAttackNum;
        public float _addRevision;
        public bool _useSkillEnd;
        public string _effectName;
        public string _bulletName;
        public BULLET_SE_TYPE _bulletSeType;
        public GameObject _effect;
        /// <summary>
        /// Behavior mode recorded when a second form's time runs out; -1 means none.
        /// </summary>
        public eBehaviorMode _ClearFormMode;

        /// <summary>
        /// Resets the flags and numbers and destroys the effect; the effect and bullet names are
        /// left as they are.
        /// </summary>
        public void Clear()
        {
            _addRevision = 0.0f;
            _addAttackNum = 0;
            _isChangedForm = false;
            _isChangedForm2 = false;
            _time = 0.0f;
            _useSkillEnd = false;
            _bulletSeType = BULLET_SE_TYPE.NORMAL;
            _ClearFormMode = (eBehaviorMode)(-1);

            if (_effect != null)
            {
                GameObject.Destroy(_effect);
                _effect = null;
            }
        }
    }
    //==========================================================================

    //==========================================================================
    // 呪いデータ.
    private class CurseData
    {
        /// <summary>
        /// One curse stack; each SetCurse adds a separate stack, and decCurse lowers every stack's
        /// count by one.
        /// </summary>
        public int _curseNum;
        public int _curseDamage;
    }

    /// <summary>
    /// One weak-point debuff entry. A negative _time never expires; 0 or more counts down and is
    /// removed at 0 or below.
    /// </summary>
    private class _BatStatusParam
    {
        public CharaBehavior	_chara;
        public int				_abilityId;
        public float			_time;
        public float			_param;
        public int				_iparam;
    }

    /// <summary>
    /// ステータス状態増減調整パラメータ
    /// </summary>
    struct sFlagAdvanceParam
    {
        /// <summary>
        /// Rates from the attacker's FlagAdvance abilities; init sets them to 1 because a new
        /// struct starts at 0.
        /// </summary>
        internal float _timeRate;
        internal float _damageRate;
        internal float _numRate;
        internal float _modelRate;
        internal float _capabilityRate;

        internal void init()
        {
            _timeRate = 1.0f;
            _damageRate = 1.0f;
            _numRate = 1.0f;
            _modelRate = 1.0f;
            _capabilityRate = 1.0f;
        }
    }

    /// <summary>
    /// Knockback state set by CalcAttackedPost and run down in UpdateParameter.
    /// </summary>
    public float _pushedPower;
    public float _pushedTime;
    public float _pushedTimeMax;
    public bool _pushedIgnoreWall;

    /// <summary>
    /// Read by the ignore-wall push to keep pushing while in contact with the wall.
    /// </summary>
    public bool _wallContact;

    /// <summary>
    /// Walk animation speed from calcMoveRate, refreshed by SetSlow.
    /// </summary>
    public float _walkRate;

    public float _alwaysTime;

    // スキルヒール系の発生形態の時間
    float[] _abilityHealTime;
    // スキルヒール系の発生形態の配列
    List<skillParameter> _skillHealList;

    // ヒーロー1系の発生形態の時間
    float[] _abilityHeroOneTime;
    // ヒーロー1系の発生形態の配列
    List<skillParameter> _skillHeroOneList;

    //マナ保持の発生形態の時間
    float[] _abilityHoldManaTime;
    //マナ保持系の発生形態の配列
    List<skillParameter> _skillHoldManaList;

    // 陸に上がった時のみ
    public float _land_WalkRate;

    // 状態スケール.
    Vector3 _statusScale_work_start;
    /// <summary>
    /// Start and end scale of the running scale animation, with its length and elapsed time.
    /// </summary>
    Vector3 _statusScale_work_end;
    float _statusScaleAllTime;
    float _statusScalePassTime;
    /// <summary>
    /// True while the scale animation runs; the end flag is true for one step after it finishes.
    /// </summary>
    bool _bStatusScale = false;
    bool _bStatusScaleAnimEnd = false;

    /// <summary>
    /// Post-cure immunity time per eBadStatus slot.
    /// </summary>
    float[] _healRegistTime;
    /// <summary>
    /// Flags for slots whose immunity was still running at the last update_HealRegist.
    /// </summary>
    long _healRefistFlag;
    /// <summary>
    /// Longest remaining immunity at the last update_HealRegist.
    /// </summary>
    float _healRegistTimeMax;

    // 所属キャラ.
    CharaBehavior _myBehavior;

    // ジョブ.
    JOB_TYPE _myJob;

    // もし最初だけ.
    bool _firstInfo;

    // シールドエフェクト.
    Transform _SteelGuardEffect = null;

    /// <summary>
    /// The guts enchant object, created once in the constructor and reused.
    /// </summary>
    EnchantGutsParam _enchantGutsParam;
    /// <summary>
    /// Form change state, created once in the constructor.
    /// </summary>
    ChangeFormParam _changeFormParam;
    //--------------
    // 速度低下.
    public float _slowRate;

    //--------------
    // パラメトリック制御用

    float _slowTime;
    /// <summary>
    /// Freeze time left; freeze is active while it is positive.
    /// </summary>
    float _stopTime;

    // ゴゴタン用
    int _stopAtkCount;
    /// <summary>
    /// Bone and blind time left; each is active while positive.
    /// </summary>
    float _boneTime;
    float _blindTime;

    /// <summary>
    /// Time to the next poison tick, its interval, and ticks left.
    /// </summary>
    float _poisonTime;
    float _poisonTimeMax;
    int _poisonNum;

    public int _poisonDamage;

    /// <summary>
    /// Stored by SetDown; isDown reads the character's _isDownReq rather than this field.
    /// </summary>
    public float _downTime;
    /// <summary>
    /// Guard-break tick timer, interval, ticks left and per-tick damage, used like the poison
    /// fields.
    /// </summary>
    public float _crackupTime;
    public float _crackupTimeMax;
    int _crackupNum;
    public int _crackupDamage;
    // 回復反転.
    public float _healRevTime;
    // 回復半減.
    public float _healCutTime;

    //このスキルタイム
    public float _silentTime;

    // 鉄壁.
    public float _steelGuardTime;

    // 聖女モード用
    public float _damageZeroTime;

    public float _minimumTime;
    public float _maximumTime;

    /// <summary>
    /// Active curse stacks; curse is active while the list is not empty.
    /// </summary>
    private List<CurseData> _curseList;

    // BatStatus
    private List<_BatStatusParam>	_weakFireParamList;
    /// <summary>
    /// Weak-point entries per element; CalcWeakParam reduces them to _weakFireRate and
    /// _weakIceRate.
    /// </summary>
    private List<_BatStatusParam>	_weakIceParamList;

    /// <summary>
    /// Size and stat multipliers from minimum and maximum; calcStatusParam multiplies each pair.
    /// </summary>
    private float	_statusScale_minimum;
    private float	_statusAtk_minimum;
    private float	_statusMov_minimum;
    private float	_statusDef_minimum;
    private float	_statusBodyRadius_minimum;
    private float	_statusAtkRadius_minimum;
    private float	_statusScale_maximum;
    private float	_statusAtk_maximum;
    private float	_statusMov_maximum;
    private float	_statusDef_maximum;
    private float	_statusBodyRadius_maximum;
    private float	_statusAtkRadius_maximum;

    /// <summary>
    /// Highest active weak-point rate per element, added to the weak damage rate in
    /// CalcAttackedPre.
    /// </summary>
    private float _weakFireRate;
    private float _weakIceRate;

    //--------------
    //
    private List<ReactiveHealData> _reactiveHealList;
    /// <summary>
    /// A reactive heal from a supporter: spent one heal per trigger until its count runs out.
    /// </summary>
    private class ReactiveHealData
    {
        /// <summary>
        /// Supporter used as the heal source and as the key when setReactiveHeal overwrites.
        /// </summary>
        public CharaBehavior _supportChara;
        public long _AttackFlag;
        public long _HealFlag;

        /// <summary>
        /// Values are kept in MemShuffle wrappers. Setting 0 drops the wrapper and the getter then
        /// returns 0; a non-zero value updates the wrapper or makes a new one.
        /// </summary>
        private MemShuffle.ParamS_int _HealNum = new MemShuffle.ParamS_int(0);
        /// <summary>
        /// Heals left; execReactiveHeal removes the entry when this would fall to 0.
        /// </summary>
        public int HealNum { get { return _HealNum != null ? (_HealNum).Value : (int)0; }
                     set {
                         if (value == 0)
                         {
                             _HealNum = null;
                         }
                         else if (_HealNum != null)
                         {
                             (_HealNum).Value = value;
                         }
                         else
                         {
                             if (_HealNum == null) _HealNum = new MemShuffle.ParamS_int(value);
                         }
                     } }

        /// <summary>
        /// Heal used when the trigger's attack flags do not overlap _AttackFlag.
        /// </summary>
        private MemShuffle.ParamS_int _HealValue = new MemShuffle.ParamS_int(0);
        public int HealValue  { get { return _HealValue != null ? (_HealValue).Value : (int)0; }
                      set { 
                          if (value == 0)
                          {
                              _HealValue = null;
                          }
                          else if (_HealValue != null)
                          {
                              (_HealValue).Value = value;
                          }
                          else
                          {
                              if (_HealValue == null) _HealValue = new MemShuffle.ParamS_int(value);
                          }
                      } }

        /// <summary>
        /// Heal used when the trigger's attack flags overlap _AttackFlag.
        /// </summary>
        private MemShuffle.ParamS_int _HealValueFlag = new MemShuffle.ParamS_int(0);
        public int HealValueFlag  { get { return _HealValueFlag != null ? (_HealValueFlag).Value : (int)0; }
                      set {
                          if (value == 0)
                          {
                              _HealValueFlag = null;
                          }
                          else if (_HealValueFlag != null)
                          {
                              (_HealValueFlag).Value = value;
                          }
                          else
                          {
                              if (_HealValueFlag == null) _HealValueFlag = new MemShuffle.ParamS_int(value);
                          }
                      } }

        /// <summary>
        /// Passed to Heal with each reactive heal.
        /// </summary>
        private MemShuffle.ParamS_float _HealValueRegistTime = new MemShuffle.ParamS_float(0.0f);
        public float HealValueRegistTime  { get { return _HealValueRegistTime != null ? (_HealValueRegistTime).Value : (float)0.0f; }
                          set {
                              if (value == 0.0f)
                              {
                                  _HealValueRegistTime = null;
                              }
                              else if (_HealValueRegistTime != null)
                              {
                                  (_HealValueRegistTime).Value = value;
                              }
                              else
                              {
                                  if (_HealValueRegistTime == null) _HealValueRegistTime = new MemShuffle.ParamS_float(value);
                              }
                          } }
    }

    /// <summary>
    /// Heals over time, filled by setTimeHeal and run by updateTimeHeal.
    /// </summary>
    public List<TimeHealData> _supportTimeHealList;
    /// <summary>
    /// One heal-over-time entry: HealVal every _HealTime seconds while enabled.
    /// </summary>
    public class TimeHealData
    {
        public CharaBehavior _supportChara;
        public int _supportAbilityID;	//サポートの能力ID
        public ABILITY_TYPE	_supportAbilityType;	//サポートの能力
        public skillParameter _supportAbility;	//サポートの能力パラメーター
        public SKILL_TYPE _supportSkill = SKILL_TYPE.NONE;
        /// <summary>
        /// Heal interval in seconds.
        /// </summary>
        public float _HealTime = 0;
        public float _supportTime = 0;
        /// <summary>
        /// Time since the last heal; reset to 0 on each heal and while the entry is disabled.
        /// </summary>
        public float _timer;
        
        /// <summary>
        /// Same zero-drops-the-wrapper rule as ReactiveHealData.
        /// </summary>
        private MemShuffle.ParamS_int _HealVal = new MemShuffle.ParamS_int(0);
        public int HealVal { get { return _HealVal != null ? (_HealVal).Value : (int)0; }
                     set {
                        if (value == 0)
                        {
                            _HealVal = null;
                        }
                        else if (_HealVal != null)
                        {
                            (_HealVal).Value = value;
                        }
                        else
                        {
                            if (_HealVal == null) _HealVal = new MemShuffle.ParamS_int(value);
                        }
                     } }

        // 状態異常フラグ.
        public bool _supportIsBadStatus = false;
        /// <summary>
        /// Bad status flags this heal is tied to; updateTimeHeal removes the entry once none of
        /// them is active.
        /// </summary>
        public long _supportBadStatus = 0;
        
        /// <summary>
        /// Entries match on supporter, ability id, ability type and skill; setTimeHeal uses this to
        /// overwrite.
        /// </summary>
        public bool checkSame(TimeHealData data)
        {
            bool bSameData = false;
            
            bSameData = _supportChara == data._supportChara;
            bSameData = bSameData && _supportAbilityID == data._supportAbilityID;
            bSameData = bSameData && _supportAbilityType == data._supportAbilityType;
            bSameData = bSameData && _supportSkill == data._supportSkill;
            
            return bSameData;
        }
        
        /// <summary>
        /// Any positive time left enables the entry; at 0 or below the ability type decides.
        /// </summary>
        public bool isEnableAbility()
        {
            if (_supportTime > 0.0f)
            {
                return true;
            }
            
            switch (_supportAbilityType)
            {
                // Boss battle heals run only in boss mode.
                case ABILITY_TYPE.BossBattle:
                {
                    //ボス戦闘
                    if (EnemyManager.Get() != null && EnemyManager.Get().IsBossMode())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                // Form-up heals run only while the supporter is form-changed.
                case ABILITY_TYPE.ChangeFormUp:
                {
                    //フォームアップ
                    if (_supportChara != null && _supportChara._charaStatus != null && _supportChara._charaStatus.isChangedForm)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            
            return true;
        }
    }

    /// <summary>
    /// Regeneration state: time to next heal, interval, heals left, amount, flags and heal-regist
    /// time.
    /// </summary>
    public float _regenerationTime;
    public float _regenerationTimeMax;
    public int _regenerationNum;
    public int _regenerationValue;
    public long _regenerationFlag;
    public float _regenerationHealRegTime;

    //--------------
    // サポート系 : 集約済み.
    private class SupportData
    {
        /// <summary>
        /// One first-list support: attack and move are multipliers, guard is a flat value, resist
        /// and flags are masks.
        /// </summary>
        public float _attackUp;
        public int _guardUp;
        public long _registUp;
        public long _flagUp;
        public float _supportTime;
        /// <summary>
        /// Above 0 marks a shield entry spent by hits; its resist goes to GetShieldRegist instead
        /// of GetSupportRegist.
        /// </summary>
        public int _shieldNum;

        public CharaBehavior _supportChara;

        public float _moveUp;
        public float _criticalUp;
        public float _atkSpeedUp;
        public float _atkPushPower;
    };

    /// <summary>
    /// First support list, folded by SupportParamsUpdate into the _support_ fields.
    /// </summary>
    List<SupportData> _supportList;
    /// <summary>
    /// Cached totals; getters return these, so they hold until SupportParamsUpdate runs again.
    /// </summary>
    private float _support_SupportAttack;
    private int _support_SupportGuard;
    private long _support_SupportRegist;
    private long _support_ShieldFlag;
    private long _support_ShieldRegist;
    private float _support_SupportMove;
    private float _support_SupportCritical;
    private float _support_SupportAtkSpeed;
    private float _support_SupportAtkPushPower;

    //--------------
    // サポートパワーアップ系 : 集約済み.
    public class TimePowerUpData
    {
        /// <summary>
        /// In a SupportData2 entry these are offsets added to 1 or 0 by SupportParamsUpdate2; in
        /// _supprotTimePowerUp they hold the clamped totals.
        /// </summary>
        public float _attack;
        public float _attackNormal;
        public float _attackSkill;
        public float _move;
        public float _defense;
        public float _critical;
        public float _criticalDmgRate;
        public float _atkSpeedUp;
        public float _nearAtkRange;
        public long _flagUp;
        public long _powupFlag;

        /// <summary>
        /// Offsets that help: positive attack, move, critical and range, and negative defence or
        /// attack speed, since lower values there mean less damage taken and faster attacks.
        /// </summary>
        public bool isPowerUp()
        {
            bool bPowerUp = false;
            {
                bPowerUp = bPowerUp || _attack > 0.0f;
                bPowerUp = bPowerUp || _attackNormal > 0.0f;
                bPowerUp = bPowerUp || _attackSkill > 0.0f;
                bPowerUp = bPowerUp || _move > 0.0f;
                bPowerUp = bPowerUp || _defense < 0.0f;
                bPowerUp = bPowerUp || _critical > 0.0f;
                bPowerUp = bPowerUp || _criticalDmgRate > 0.0f;
				bPowerUp = bPowerUp || _atkSpeedUp < 0.0f;
                bPowerUp = bPowerUp || _nearAtkRange > 0.0f;
            }
            
            return bPowerUp;
        }

        /// <summary>
        /// Mirror of isPowerUp for offsets that hurt.
        /// </summary>
        public bool isPowerDown()
        {
            bool bPowerDown = false;
            {
                bPowerDown = bPowerDown || _attack < 0.0f;
                bPowerDown = bPowerDown || _attackNormal < 0.0f;
                bPowerDown = bPowerDown || _attackSkill < 0.0f;
                bPowerDown = bPowerDown || _move < 0.0f;
                bPowerDown = bPowerDown || _defense > 0.0f;
                bPowerDown = bPowerDown || _critical < 0.0f;
                bPowerDown = bPowerDown || _criticalDmgRate < 0.0f;
				bPowerDown = bPowerDown || _atkSpeedUp > 0.0f;
                bPowerDown = bPowerDown || _nearAtkRange < 0.0f;
            }
            
            return bPowerDown;
        }
        
        /// <summary>
        /// Any positive attack offset of the three kinds.
        /// </summary>
        public bool isPowerUpAttack()
        {
            bool bPowerUp = false;
            {
                bPowerUp = bPowerUp || _attack > 0.0f;
                bPowerUp = bPowerUp || _attackNormal > 0.0f;
                bPowerUp = bPowerUp || _attackSkill > 0.0f;
            }
            
            return bPowerUp;
        }
        
        /// <summary>
        /// A negative defence offset counts as a defence boost.
        /// </summary>
        public bool isPowerUpDefense()
        {
            bool bPowerUp = false;
            {
                bPowerUp = bPowerUp || _defense < 0.0f;
            }
            
            return bPowerUp;
        }
    }
    
    // キャラの生死監視用関数
    public class SupportAliveFuncter
    {
        /// <summary>
        /// Holds the supporter through WeakReferenceGeneric; IsAlive is false when the reference or
        /// target is gone or the target is not alive.
        /// </summary>
        internal WeakReferenceGeneric<CharaBehavior> _supportChara;
        public SupportAliveFuncter(CharaBehavior supportChara)
        {
            _supportChara = new WeakReferenceGeneric<CharaBehavior>(supportChara);
        }
        /// <summary>
        /// Virtual, so a subclass can change when a support ends.
        /// </summary>
        public virtual bool IsAlive()
        {
            if (_supportChara == null || _supportChara.Target == null || !_supportChara.Target.IsAlive())
            {
                return false;
            }
            
            return true;
        }
    }
    
    /// <summary>
    /// One second-list support: offsets in _supportData, optionally timed, tied to bad statuses or
    /// to a living supporter.
    /// </summary>
    private class SupportData2
    {
        public CharaBehavior _supportChara;
        public int _supportAbilityID;	//サポートの能力ID
        public ABILITY_TYPE	_supportAbilityType;	//サポートの能力
        public skillParameter _supportAbility;	//サポートの能力パラメーター
        public SKILL_TYPE _supportSkill = SKILL_TYPE.NONE;	//サポートのスキル
        public float _supportTime;
        public float _supportFullTime;

        public bool _supportIsBadStatus;
        public long _supportBadStatus;
        
        /// <summary>
        /// When set, UpdateParameter removes the entry once IsAlive returns false.
        /// </summary>
        public SupportAliveFuncter _supportAliveFunc;
        
        public TimePowerUpData _supportData;
        /// <summary>
        /// Same four-key match as TimeHealData, used by setSupport2 to overwrite.
        /// </summary>
        public bool checkSame(SupportData2 data)
        {
            bool bSameData = false;

            bSameData = _supportChara == data._supportChara;
            bSameData = bSameData && _supportAbilityID == data._supportAbilityID;
            bSameData = bSameData && _supportAbilityType == data._supportAbilityType;
            bSameData = bSameData && _supportSkill == data._supportSkill;
            
            return bSameData;
        }
        
        /// <summary>
        /// Looser match on supporter and skill only, used by GetSupport2 and
        /// RemoveSupport2ForSkill.
        /// </summary>
        public bool checkSame(CharaBehavior supportChara, SKILL_TYPE skillType)
        {
            bool bSameData = false;

            bSameData = _supportChara == supportChara;
            bSameData = bSameData && _supportSkill == skillType;
            
            return bSameData;
        }
    }
    /// <summary>
    /// Second support list, folded by SupportParamsUpdate2 into _supprotTimePowerUp.
    /// </summary>
    List<SupportData2> _supportList2;
    TimePowerUpData _supprotTimePowerUp;

    /// <summary>
    /// Reflection guard settings: near and far reflect rates, damage rate kept, uses left,
    /// interval, and two flag masks.
    /// </summary>
    public class ReflectionParameter
    {
        public float _refNearRate;
        public float _refFarRate;
        public float _defRate;
        public int _refRestCount;
        public float _refIntervalTime;
        public float _refIntervalCount;
        public long _refFlag0;
        public long _refFlag1;
    }
    /// <summary>
    /// Null when no reflection guard is active; execReflectionGuard sets it back to null when uses
    /// run out.
    /// </summary>
    ReflectionParameter _reflectParam;

    //--------------------------------
    // 状態異常回復.
    public void CalcHeal(long attackFlag, float regTime)
    {
        // Negative immunity time counts as none.
        if (regTime < 0.0f)
        {
            regTime = 0.0f;
        }

        // Each flagged status is cured only if active, and immunity is given only for statuses
        // that were cured.
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.DOWN) && isDown())
        {
            SetDown(null, 0f, 0, true);
            // Immunity keeps the longer of current and new time. Example: 2 s left and regTime 5
            // give 5 s.
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.DOWN] < regTime)
                _healRegistTime[(int)eBadStatus.DOWN] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SLOW) && isSlow())
        {
            SetSlow(null, 1.0f, 0f, 0, true);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.SLOW] < regTime)
                _healRegistTime[(int)eBadStatus.SLOW] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FREEZE) && isStop())
        {
            SetStop(null, 0f, 0, true);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.FREEZE] < regTime)
                _healRegistTime[(int)eBadStatus.FREEZE] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BONE) && isBone())
        {
            SetBone(null, 0f, 0, true);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.BONE] < regTime)
                _healRegistTime[(int)eBadStatus.BONE] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BLIND) && isBlind())
        {
            SetBlind(null, 0f, 0, true);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.BLIND] < regTime)
                _healRegistTime[(int)eBadStatus.BLIND] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.POISON) && isPoison())
        {
            SetPoison(null, 0, 0f, 0f, 0, true);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.POISON] < regTime)
                _healRegistTime[(int)eBadStatus.POISON] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CRACKUP) && isCrackup())
        {
            SetCrackup(null, 0, 0f, 0f, 0, true);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.CRACKUP] < regTime)
                _healRegistTime[(int)eBadStatus.CRACKUP] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SILENT) && isSilent())
        {
            SetSilent(null, 0f, 0, true);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.SILENT] < regTime)
                _healRegistTime[(int)eBadStatus.SILENT] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CURSE) && isCurse())
        {
            SetCurse(null, 0, 0f, 0);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.CURSE] < regTime)
                _healRegistTime[(int)eBadStatus.CURSE] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MINIMUM) && isMinimum())
        {
            SetMinimum(null, 0f, 0);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.MINIMUM] < regTime)
                _healRegistTime[(int)eBadStatus.MINIMUM] = regTime;
        }

        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MAXIMUM) && isMaximum())
        {
            SetMaximum(null, 0f, 0);
            if (regTime > 0.0f && _healRegistTime[(int)eBadStatus.MAXIMUM] < regTime)
                _healRegistTime[(int)eBadStatus.MAXIMUM] = regTime;
        }
    }

    /// <summary>
    /// Flags from the last update_HealRegist; CalcAttackedPre OR's them into the resist output.
    /// </summary>
    public long GetHealRegist()
    {
        return (_healRefistFlag);
    }

    /// <summary>
    /// Longest immunity remaining at the last update.
    /// </summary>
    public float GetHealRegistTimeMax()
    {
        return (_healRegistTimeMax);
    }

    /// <summary>
    /// Rebuilds the immunity flags from scratch each step.
    /// </summary>
    private void update_HealRegist(float delta_time)
    {
        _healRegistTimeMax = 0.0f;
        long registFlag = 0;

        for (int i = 0; i < _healRegistTime.Length; ++i)
        {
            // Empty slots are skipped and add no flag.
            if (_healRegistTime[i] <= 0.0f)
            {
                continue;
            }

            // A slot that hits or passes 0 this step is clamped to 0 but still flags its status
            // this step; it drops out next step.
            _healRegistTime[i] -= delta_time;
            if (_healRegistTime[i] < 0.0f)
            {
                _healRegistTime[i] = 0.0f;
            }
            else
            {
                _healRegistTimeMax = Mathf.Max(_healRegistTimeMax, _healRegistTime[i]);
            }

            // Maps the slot index back to its attack flag through the enum order.
            switch ((eBadStatus)i)
            {
                case eBadStatus.DOWN:    registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.DOWN); break;
                case eBadStatus.FREEZE:  registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.FREEZE); break;
                case eBadStatus.POISON:  registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.POISON); break;
                case eBadStatus.SLOW:    registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.SLOW); break;
                case eBadStatus.BONE:    registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.BONE); break;
                case eBadStatus.BLIND:   registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.BLIND); break;
                case eBadStatus.SILENT:  registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.SILENT); break;
                case eBadStatus.CURSE:   registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.CURSE); break;
                case eBadStatus.CRACKUP: registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.CRACKUP); break;
                case eBadStatus.MINIMUM: registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.MINIMUM); break;
                case eBadStatus.MAXIMUM: registFlag = Constants.AddAttackFlag(registFlag, ATTACK_FLAG.MAXIMUM); break;
            }
        }

        _healRefistFlag = registFlag;
    }

    //--------------------------
    public void SetSlow(CharaBehavior attacker, float rate, float time, long resistFlag, bool forceEffect = true)
    {
        // Zero or negative time skips the resist check, so a clearing call always stores its
        // values.
        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.SLOW);
            // The effect and icon play for a fresh slow or when forced; a refresh with forceEffect
            // false stays quiet.
            if (forceEffect || _slowTime <= 0.0f)
            {
                if (!bResist)
                {
                    Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
                    Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusParalysis", position, _myBehavior.BodyTransform.localScale);
                    if (eff != null)
                    {
                        eff.parent = _myBehavior.cachedTransform;
                    }
                }
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Slow, bResist);
            }

            if (!bResist)
            {
                // Duration is scaled by this character's LowStatus rate and the attacker's
                // FlagAdvance time rate, with a floor of 0.001 s. Example: 60 s × 0.5 × 1 = 30 s.
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.SLOW, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.SLOW, attacker);
                time *= lowRate * advance._timeRate;
                if (time <= 0.001f)
                {
                    time = 0.001f;
                }
            }
        }

        // A resisted slow changes nothing; otherwise the rate and time replace the current ones.
        if (!bResist)
        {
            _slowRate = rate;
            _slowTime = time;
            // Walk animation speeds follow the new move rate at once.
            _walkRate = calcMoveRate();
            _myBehavior.charaAnim[eCharaMotionState.MotionWalk.ToString()].speed = _walkRate;
            _myBehavior.charaAnim[eCharaMotionState.MotionWalkWarn.ToString()].speed = _walkRate;
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.SLOW, attacker);
        }
    }
    //--------------------------
    public void SetStop(CharaBehavior attacker, float time, long resistFlag, bool forceEffect = true)
    {
        // Same resist, icon and scaling rules as SetSlow.
        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.FREEZE);
            if (forceEffect || _stopTime <= 0.0f)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Freeze, bResist);
            }

            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.FREEZE, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.FREEZE, attacker);
                time *= lowRate * advance._timeRate;
                if (time <= 0.001f)
                {
                    time = 0.001f;
                }
            }
        }

        if (!bResist)
        {
            _stopTime = time;
            // Freeze resets to two hits; subStopAtkCount breaks it on the second non-freezing hit.
            _stopAtkCount = 2;
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.FREEZE, attacker);
        }

        // Animation is off while frozen; when freeze is not active it is turned back on and the
        // wall is checked, including after a resisted call.
        bool bAnimEnable = _stopTime <= 0.0f;
        _myBehavior.charaAnimationEnable = bAnimEnable;
        if (bAnimEnable)
        {
            _myBehavior.checkPushWall();
        }
    }

    /// <summary>
    /// Does nothing when not frozen; otherwise spends a hit and unfreezes at zero.
    /// </summary>
    public void subStopAtkCount(CharaBehavior attacker)
    {
        if (!isStop())
        {
            return;
        }

        _stopAtkCount--;
        if (_stopAtkCount <= 0)
        {
            SetStop(attacker, 0f, 0, true);
        }
    }
    //--------------------------
    public void SetBone(CharaBehavior attacker, float time, long resistFlag, bool forceEffect = true)
    {
        // 骨化はプレイヤー側のみ.
        if (_myBehavior._type != eCharaType.PLAYER)
        {
            // Bone applies to players only; other types ignore even clearing calls.
            return;
        }

        // A NOTBONE action flag adds bone to resistFlag.
        if (Constants.GetActionFlag(_myBehavior._param.Aparam, ACTION_FLAG.NOTBONE))
        {
            resistFlag = Constants.AddAttackFlag(resistFlag, ATTACK_FLAG.BONE);
        }

        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.BONE);
            if (forceEffect || _boneTime <= 0.0f)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Bone, bResist);
            }

            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.BONE, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.BONE, attacker);
                time *= lowRate * advance._timeRate;
                if (time <= 0.001f)
                {
                    time = 0.001f;
                }
            }
        }

        // Positive time builds and shows the bone body; zero hides it.
        if (!bResist)
        {
            _boneTime = time;
            if (_boneTime > 0.0f)
            {
                _myBehavior.initializeBoneBody();
                _myBehavior.SetEnableDispBodyType(eCharaDispBodyType.Bone, true);
            }
            else
            {
                _myBehavior.SetEnableDispBodyType(eCharaDispBodyType.Bone, false);
            }
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.BONE, attacker);
        }
    }
    //--------------------------
    public void SetBlind(CharaBehavior attacker, float time, long resistFlag, bool forceEffect = true)
    {
        // Same resist, icon and scaling rules as SetSlow.
        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.BLIND);
            if (forceEffect || _blindTime <= 0.0f)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Blind, bResist);
            }

            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.BLIND, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.BLIND, attacker);
                time *= lowRate * advance._timeRate;
                if (time <= 0.001f)
                {
                    time = 0.001f;
                }
            }
        }

        if (!bResist)
        {
            _blindTime = time;
            // Blind sets the material blend to 0.22 and clearing sets it back to 1.
            _myBehavior.charaMat.SetBlendRate(_blindTime > 0.0f ? 0.22f : 1.0f);
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.BLIND, attacker);
        }
    }
    //--------------------------
    public void SetPoison(CharaBehavior attacker, int num, float dmgRate, float time, long resistFlag, bool forceEffect)
    {
        // Damage per tick is a fraction of hpMax, truncated to int.
        bool bResist = false;
        int oldNum = _poisonNum;
        float hpMax = _myBehavior._param.hpMax;
        int damage = (int)(hpMax * dmgRate);

        // Resist is checked only for a real application with positive time and count.
        if (time > 0.0f && num > 0)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.POISON);
            // The effect and icon play for a fresh poison or when forced.
            if (forceEffect || _poisonNum <= 0)
            {
                if (!bResist)
                {
                    Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
                    Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", position, _myBehavior.BodyTransform.localScale);
                    if (eff != null)
                    {
                        eff.parent = _myBehavior.cachedTransform;
                    }
                }
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Poison, bResist);
            }

            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.POISON, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.POISON, attacker);
                // LowStatus and FlagAdvance scale damage here, not time. Example: hpMax 1000, 0.05
                // × 0.5 gives 25 per tick.
                dmgRate *= lowRate * advance._damageRate;
                damage = (int)(hpMax * dmgRate);
                // Tick count is scaled and truncated; both damage and count have a floor of 1.
                num = (int)(num * advance._numRate);
                if (damage <= 0)
                {
                    damage = 1;
                }
                if (num <= 0)
                {
                    num = 1;
                }
            }
        }

        if (!bResist)
        {
            _poisonNum = num;
            // Only a fresh poison sets the interval; a refresh keeps the running timer and
            // interval and replaces the tick count.
            if (oldNum <= 0)
            {
                _poisonTime = time;
                _poisonTimeMax = time;
            }

            // 重ね掛けの時は強い方を採用.
            if (oldNum > 0)
            {
                // A refresh keeps the higher of old and new damage.
                _poisonDamage = Mathf.Max(_poisonDamage, damage);
            }
            else
            {
                _poisonDamage = damage;
            }
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.POISON, attacker);
        }
    }
    //--------------------------
    public void SetCrackup(CharaBehavior attacker, int num, float dmgRate, float time, long resistFlag, bool forceEffect)
    {
        // Guard break follows the same rules as SetPoison, using its own fields and flag.
        bool bResist = false;
        int oldNum = _crackupNum;
        float hpMax = _myBehavior._param.hpMax;
        int damage = (int)(hpMax * dmgRate);

        if (time > 0.0f && num > 0)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.CRACKUP);
            if (forceEffect || _crackupNum <= 0)
            {
                if (!bResist)
                {
                    Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
                    // Guard break plays the poison effect prefab.
                    Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", position, _myBehavior.BodyTransform.localScale);
                    if (eff != null)
                    {
                        eff.parent = _myBehavior.cachedTransform;
                    }
                }
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Crackup, bResist);
            }

            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.CRACKUP, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.CRACKUP, attacker);
                dmgRate *= lowRate * advance._damageRate;
                damage = (int)(hpMax * dmgRate);
                num = (int)(num * advance._numRate);
                if (damage <= 0)
                {
                    damage = 1;
                }
                if (num <= 0)
                {
                    num = 1;
                }
            }
        }

        // A fresh guard break sets the interval; a refresh keeps it and takes the higher damage.
        if (!bResist)
        {
            _crackupNum = num;
            if (oldNum <= 0)
            {
                _crackupTime = time;
                _crackupTimeMax = time;
            }

            // 重ね掛けの時は強い方を採用.
            if (oldNum > 0)
            {
                _crackupDamage = Mathf.Max(_crackupDamage, damage);
            }
            else
            {
                _crackupDamage = damage;
            }
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.CRACKUP, attacker);
        }
    }
    //--------------------------
    public void SetSilent(CharaBehavior attacker, float time, long resistFlag, bool forceEffect)
    {
        // Same resist, icon and scaling rules as SetSlow.
        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.SILENT);
            if (_silentTime <= 0.0f || forceEffect)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Silent, bResist);
            }

            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.SILENT, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.SILENT, attacker);
                time *= lowRate * advance._timeRate;
                if (time <= 0.001f)
                {
                    time = 0.001f;
                }
            }
        }

        if (!bResist)
        {
            _silentTime = time;
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.SILENT, attacker);
        }
    }
    //--------------------------
    public void SetDown(CharaBehavior attacker, float time, long resistFlag, bool forceEffect = true)
    {
        // The icon plays only when forced, not on a quiet refresh.
        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.DOWN);
            if (forceEffect)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Down, bResist);
            }

            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.DOWN, attacker);
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.DOWN, attacker);
                time *= lowRate * advance._timeRate;
                if (time <= 0.001f)
                {
                    time = 0.001f;
                }
                // Sets the character's down request; isDown reads that request.
                _myBehavior._isDownReq = true;
            }
        }

        if (!bResist)
        {
            _downTime = time;
            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.DOWN, attacker);
        }
    }
    //--------------------------
    public void SetSteelGuard(float time)
    {
        // Steel guard stops animation while active and resumes it when cleared.
        bool bGuard = time > 0.0f;
        _steelGuardTime = time;
        _myBehavior.charaAnimationEnable = !bGuard;

        if (bGuard)
        {
            // A new guard replaces any shield effect, including one made by SetDamageZero, since
            // both use one field.
            if (_SteelGuardEffect != null)
            {
                GameObject.Destroy(_SteelGuardEffect.gameObject);
                _SteelGuardEffect = null;
            }

            Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
            _SteelGuardEffect = BattleEffectManager.Get().SetParticleSystem(true, "Prefab/BtEffect_SP_BarrierShield2", position, _myBehavior.BodyTransform.localScale, true, false);
            if (_SteelGuardEffect != null)
            {
                _SteelGuardEffect.parent = _myBehavior.cachedTransform;
            }
        }
        else
        {
            // ダメージ無効中はエフェクトを共有しているので残す.
            if (_SteelGuardEffect != null && !isDamageZero())
            {
                // Kept while damage zero is active because the two share the effect.
                GameObject.Destroy(_SteelGuardEffect.gameObject);
                _SteelGuardEffect = null;
            }
            // After the guard ends the character is checked against the wall.
            _myBehavior.checkPushWall();
        }
    }
    //--------------------------
    public void SetDamageZero(float time)
    {
        // Shares _SteelGuardEffect with SetSteelGuard; a new call replaces the effect.
        bool bZero = time > 0.0f;
        _damageZeroTime = time;

        if (bZero)
        {
            // The old effect is destroyed before a new one is made so only one exists.
            if (_SteelGuardEffect != null)
            {
                GameObject.Destroy(_SteelGuardEffect.gameObject);
                _SteelGuardEffect = null;
            }

            Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
            _SteelGuardEffect = BattleEffectManager.Get().SetParticleSystem(true, "Prefab/BtEffect_SP_BarrierShield2", position, _myBehavior.BodyTransform.localScale, true, false);
            if (_SteelGuardEffect != null)
            {
                _SteelGuardEffect.parent = _myBehavior.cachedTransform;
            }
        }
        else if (_SteelGuardEffect != null && !isSteelGuard())
        {
            GameObject.Destroy(_SteelGuardEffect.gameObject);
            _SteelGuardEffect = null;
        }
    }
    //--------------------------
    public void SetCurse(CharaBehavior attacker, int num, float damage, long resistFlag)
    {
        // A count of 0 or less removes every stack, which is how curse is cured.
        if (num <= 0)
        {
            _curseList.Clear();
            return;
        }

        // Curse has no duration here; each unresisted application adds a new stack, reduced by
        // decCurse.
        bool bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.CURSE);
        if (!bResist)
        {
            Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
            Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", position, _myBehavior.BodyTransform.localScale);
            if (eff != null)
            {
                eff.parent = _myBehavior.cachedTransform;
            }

            float dmgRate = 1.0f;
            sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.CURSE, attacker);
            float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.CURSE, attacker);
            // LowStatus and FlagAdvance scale damage; the stack count is scaled by the number rate
            // with a floor of 1.
            dmgRate *= lowRate * advance._damageRate;
            num = (int)(num * advance._numRate);
            if (num <= 0)
            {
                num = 1;
            }

            // Per-stack damage is truncated with a floor of 1.
            CurseData data = new CurseData();
            data._curseNum = num;
            data._curseDamage = (int)(damage * dmgRate);
            if (data._curseDamage <= 0)
            {
                data._curseDamage = 1;
            }
            _curseList.Add(data);

            checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.CURSE, attacker);
        }

        // The icon shows on every application, marked as resisted when it was.
        _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.Curse, bResist);
    }
    //--------------------------
    public void SetMinimum(CharaBehavior attacker, float time, long resistFlag)
    {
        // A resisted call changes neither multipliers nor time.
        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.MINIMUM);
            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.MINIMUM, attacker);
                // Size is 0.3 × model rate, and attack and move use size × capability rate.
                _statusScale_minimum = 0.3f * advance._modelRate;
                _statusAtk_minimum = _statusScale_minimum * advance._capabilityRate;
                _statusMov_minimum = _statusScale_minimum * advance._capabilityRate;
                // Defence is size × (2 - capability) + 1. Example: capability 1 gives attack 0.3,
                // move 0.3 and defence 1.3.
                _statusDef_minimum = _statusScale_minimum * (2.0f - advance._capabilityRate) + 1.0f;
                _statusAtkRadius_minimum = _statusScale_minimum;
                _statusBodyRadius_minimum = _statusScale_minimum;

                // Time is scaled by LowStatus and FlagAdvance after the multipliers are set, with
                // a floor of 0.001 s.
                float lowRate = getAbilityLowStatusTimeRate(_myBehavior, ATTACK_FLAG.MINIMUM, attacker);
                time *= lowRate * advance._timeRate;
                if (time <= 0.001f)
                {
                    time = 0.001f;
                }

                // Writes the new stats to BattleParam and starts the scale animation.
                calcStatusParam();
                checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.MINIMUM, attacker);
            }
        }
        else
        {
            // Zero time sets every minimum multiplier to 1 and recomputes.
            _statusScale_minimum = 1.0f;
            _statusAtk_minimum = _statusScale_minimum;
            _statusMov_minimum = _statusScale_minimum;
            _statusDef_minimum = _statusScale_minimum;
            _statusAtkRadius_minimum = _statusScale_minimum;
            _statusBodyRadius_minimum = _statusScale_minimum;
            calcStatusParam();
        }

        // Stores time for both apply and clear; a resisted call keeps the old time.
        if (!bResist)
        {
            _minimumTime = time;
        }
    }
    //--------------------------
    public void SetMaximum(CharaBehavior attacker, float time, long resistFlag)
    {
        // A resisted call changes neither multipliers nor time.
        bool bResist = false;
        if (time > 0.0f)
        {
            bResist = Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.MAXIMUM);
            if (!bResist)
            {
                sFlagAdvanceParam advance = getAbilityFlagAdvanceParam(_myBehavior, ATTACK_FLAG.MAXIMUM, attacker);
                // Size is 1.5 × model rate and attack is size × capability rate; the duration is
                // used as given, with no LowStatus or time-rate scaling.
                _statusScale_maximum = 1.5f * advance._modelRate;
                _statusAtk_maximum = _statusScale_maximum * advance._capabilityRate;
                // Move and defence are not changed by maximum.
                _statusMov_maximum = 1.0f;
                _statusDef_maximum = 1.0f;
                _statusAtkRadius_maximum = _statusScale_maximum;
                _statusBodyRadius_maximum = _statusScale_maximum;

                calcStatusParam();
                checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.MAXIMUM, attacker);
            }
        }
        else
        {
            // Zero time sets every maximum multiplier to 1 and recomputes.
            _statusScale_maximum = 1.0f;
            _statusAtk_maximum = _statusScale_maximum;
            _statusMov_maximum = _statusScale_maximum;
            _statusDef_maximum = _statusScale_maximum;
            _statusAtkRadius_maximum = _statusScale_maximum;
            _statusBodyRadius_maximum = _statusScale_maximum;
            calcStatusParam();
        }

        if (!bResist)
        {
            _maximumTime = time;
        }
    }
    //--------------------------
    public void SetHealReverse(CharaBehavior attacker, float time, long resistFlag)
    {
        // Zero or negative time clears heal reverse at once.
        if (time <= 0.0f)
        {
            _healRevTime = 0.0f;
            return;
        }

        // A resisted call returns quietly with no icon.
        if (Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.HEAL_REVERSE))
        {
            return;
        }

        // Keeps the longer of old and new time; no LowStatus scaling.
        _healRevTime = Mathf.Max(time, _healRevTime);
        checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.HEAL_REVERSE, attacker);
        _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.HealReverse, false);

        Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
        Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", position, _myBehavior.BodyTransform.localScale);
        if (eff != null)
        {
            eff.parent = _myBehavior.cachedTransform;
        }
    }
    //--------------------------
    public void SetHealCut(CharaBehavior attacker, float time, long resistFlag)
    {
        // Same rules as SetHealReverse for heal cut.
        if (time <= 0.0f)
        {
            _healCutTime = 0.0f;
            return;
        }

        if (Constants.GetAttackFlag(resistFlag, ATTACK_FLAG.HEAL_CUT))
        {
            return;
        }

        // Keeps the longer of old and new time.
        _healCutTime = Mathf.Max(time, _healCutTime);
        checkAbilityBadStatusFlag(_myBehavior, ATTACK_FLAG.HEAL_CUT, attacker);
        _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.HealCut, false);

        Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
        Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", position, _myBehavior.BodyTransform.localScale);
        if (eff != null)
        {
            eff.parent = _myBehavior.cachedTransform;
        }
    }
    //--------------------------

    public void SetWeakPoint(CharaBehavior attacker, int abilityId, WEAK_FLAG flag, float time, float rate, long resistFlag, bool bMulti)
    {
        // Resist is checked by mapping the weak flag onto the attack resist flags.
        if (Constants.GetWeakFlagByAttackFlag(resistFlag, flag))
        {
            return;
        }

        // Stores attacker, ability id, time and rate; BatStatusUpdate removes it when the time
        // runs out.
        _BatStatusParam param = new _BatStatusParam();
        param._time = time;
        param._param = rate;
        param._iparam = (int)flag;
        param._abilityId = abilityId;
        param._chara = attacker;

        // Only fire and ice are stored; other flags still play the effect and recompute.
        switch (flag)
        {
            case WEAK_FLAG.FIRE:
                BatStatusParam_Add(_weakFireParamList, param, bMulti);
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.WeakFire, false);
                break;

            case WEAK_FLAG.ICE:
                BatStatusParam_Add(_weakIceParamList, param, bMulti);
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.WeakIce, false);
                break;
        }

        Vector3 position = _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect();
        Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_HT_StatusPoison", position, _myBehavior.BodyTransform.localScale);
        if (eff != null)
        {
            eff.parent = _myBehavior.cachedTransform;
        }

        // Weak rates are recomputed as the highest rate per element.
        CalcWeakParam();
    }

    // attackFlagが0なら全ての状態異常を対象にする.
    public bool isBadState(long attackFlag)
    {
        // Zero checks every status, so isBadState(0) is true when any bad status is active.
        bool bAll = (attackFlag == 0);

        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.DOWN)) && isDown()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FREEZE)) && isStop()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.POISON)) && isPoison()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SLOW)) && isSlow()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BONE)) && isBone()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.BLIND)) && isBlind()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.SILENT)) && isSilent()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CURSE)) && isCurse()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.CRACKUP)) && isCrackup()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MINIMUM)) && isMinimum()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MAXIMUM)) && isMaximum()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.HEAL_REVERSE)) && isHealReverse()) return true;
        if ((bAll || Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.HEAL_CUT)) && isHealCut()) return true;

        return false;
    }
    /// <summary>
    /// Status checks read the live fields; curse and weak points check list counts.
    /// </summary>
    public bool isDown() { return _myBehavior._isDownReq; }
    public bool isStop() { return _stopTime > 0.0f; }
    public bool isPoison() { return _poisonNum > 0; }
    public bool isSlow() { return _slowTime > 0.0f; }
    public bool isBone() { return _boneTime > 0.0f; }
    public bool isBlind() { return _blindTime > 0.0f; }
    public bool isSilent() { return _silentTime > 0.0f; }
    public bool isSteelGuard() { return _steelGuardTime > 0.0f; }
    public bool isDamageZero() { return _damageZeroTime > 0.0f; }
    public bool isCurse() { return _curseList.Count > 0; }
    public bool isCrackup() { return _crackupNum > 0; }

    public bool isMinimum() { return _minimumTime > 0.0f; }
    public bool isMaximum() { return _maximumTime > 0.0f; }
    public bool isHealReverse() { return _healRevTime > 0.0f; }
    public bool isHealCut() { return _healCutTime > 0.0f; }
    public bool isWeakFire() { return _weakFireParamList.Count > 0; }
    public bool isWeakIce() { return _weakIceParamList.Count > 0; }
    /// <summary>
    /// Weak-point debuffs as a weak-flag mask, combined in CalcAttackedPre with the base weakness.
    /// </summary>
    public int	GetAddWeakFlag()
    {
        int weakFlag = 0;
        if (isWeakFire())
        {
            weakFlag = Constants.AddWeakFlag(weakFlag, WEAK_FLAG.FIRE);
        }
        if (isWeakIce())
        {
            weakFlag = Constants.AddWeakFlag(weakFlag, WEAK_FLAG.ICE);
        }
        return weakFlag;
    }
    public float GetFireWeakRate() { return _weakFireRate; }
    public float GetIceWeakRate() { return _weakIceRate; }

    /// <summary>
    /// Active bad statuses as one attack flag mask.
    /// </summary>
    public long getCharaStatusAttackFlag()
    {
        long flag = 0;
        if (isDown()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.DOWN);
        if (isStop()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.FREEZE);
        if (isPoison()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.POISON);
        if (isSlow()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.SLOW);
        if (isBone()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.BONE);
        if (isBlind()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.BLIND);
        if (isSilent()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.SILENT);
        if (isCurse()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.CURSE);
        if (isCrackup()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.CRACKUP);
        if (isMinimum()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.MINIMUM);
        if (isMaximum()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.MAXIMUM);
        if (isHealReverse()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.HEAL_REVERSE);
        if (isHealCut()) flag = Constants.AddAttackFlag(flag, ATTACK_FLAG.HEAL_CUT);
        return flag;
    }

    // 時間切れのパラメータを削除し、削除があればtrueを返す.
    private bool BatStatusParam_Update(List<_BatStatusParam> paramList, float delta_time)
    {
        // Backward loop so Remove does not skip the next entry.
        bool bRemove = false;
        for (int i = paramList.Count - 1; i >= 0; --i)
        {
            _BatStatusParam param = paramList[i];
            // Negative times never count down and stay until a reset.
            if (param._time >= 0.0f)
            {
                param._time -= delta_time;
                if (param._time <= 0.0f)
                {
                    paramList.Remove(param);
                    bRemove = true;
                }
            }
        }
        return bRemove;
    }
    private void BatStatusParam_Add(List<_BatStatusParam> paramList, _BatStatusParam param, bool multi)
    {
        // 重複不可なら同じキャラの同じ能力を上書き.
        if (!multi && param._abilityId != 0 && param._chara != null)
        {
            // With multi off and a known ability id and attacker, a matching entry is replaced in
            // place instead of stacking.
            for (int i = 0; i < paramList.Count; ++i)
            {
                _BatStatusParam work = paramList[i];
                if (work._chara == param._chara && work._abilityId == param._abilityId)
                {
                    paramList[i] = param;
                    return;
                }
            }
        }
        // Otherwise the entry is appended and stacks.
        paramList.Add(param);
    }
    /// <summary>
    /// Called once from the constructor before any weak-point use.
    /// </summary>
    private void InitBatStatus()
    {
        _weakFireParamList = new List<_BatStatusParam>();
        _weakIceParamList = new List<_BatStatusParam>();
    }
    /// <summary>
    /// Clears both lists and rates, returning weakness to the base flags.
    /// </summary>
    private void ResetStatus_BatStatus()
    {
        _weakFireRate = 0.0f;
        _weakIceRate = 0.0f;
        _weakFireParamList.Clear();
        _weakIceParamList.Clear();
    }
    /// <summary>
    /// Heal reverse and cut clamp at 0 once expired.
    /// </summary>
    private void BatStatusUpdate(float delta_time)
    {
        if (_healRevTime > 0.0f)
        {
            _healRevTime -= delta_time;
            if (_healRevTime <= 0.0f)
            {
                _healRevTime = 0.0f;
            }
        }

        if (_healCutTime > 0.0f)
        {
            _healCutTime -= delta_time;
            if (_healCutTime <= 0.0f)
            {
                _healCutTime = 0.0f;
            }
        }

        // Rates are recomputed only when an entry was removed.
        bool bUpdate = false;
        bUpdate |= BatStatusParam_Update(_weakFireParamList, delta_time);
        bUpdate |= BatStatusParam_Update(_weakIceParamList, delta_time);
        if (bUpdate)
        {
            CalcWeakParam();
        }
    }
    /// <summary>
    /// Each element takes its highest rate, not the sum. Example: fire entries 0.3 and 0.5 give
    /// 0.5.
    /// </summary>
    private void CalcWeakParam()
    {
        _weakFireRate = 0.0f;
        _weakIceRate = 0.0f;

        // Starting from 0 means no entries leaves the rate at 0.
        for (int i = _weakFireParamList.Count - 1; i >= 0; --i)
        {
            _weakFireRate = Mathf.Max(_weakFireRate, _weakFireParamList[i]._param);
        }

        for (int i = _weakIceParamList.Count - 1; i >= 0; --i)
        {
            _weakIceRate = Mathf.Max(_weakIceRate, _weakIceParamList[i]._param);
        }
    }
    /// <summary>
    /// Each stack loses one; stacks at 0 are removed, and curse ends when none remain.
    /// </summary>
    public void decCurse()
    {
        for (int i = _curseList.Count - 1; i >= 0; --i)
        {
            CurseData data = _curseList[i];
            data._curseNum--;
            if (data._curseNum <= 0)
            {
                _curseList.Remove(data);
            }
        }
    }
    /// <summary>
    /// Total of all stack counts.
    /// </summary>
    public int getCurseNum()
    {
        int num = 0;
        for (int i = 0; i < _curseList.Count; ++i)
        {
            CurseData data = _curseList[i];
            num += data._curseNum;
        }
        return num;
    }

    /// <summary>
    /// Largest single stack count.
    /// </summary>
    public int getCurseMaxNum()
    {
        int num = 0;
        for (int i = 0; i < _curseList.Count; ++i)
        {
            CurseData data = _curseList[i];
            if (num < data._curseNum)
                num = data._curseNum;
        }
        return num;
    }

    /// <summary>
    /// Sum of every stack's damage.
    /// </summary>
    public int getCurseDamage()
    {
        int dmg = 0;
        for (int i = 0; i < _curseList.Count; ++i)
        {
            CurseData data = _curseList[i];
            dmg += data._curseDamage;
        }
        return dmg;
    }
    //----------------------------------------
    private static float getAbilityLowStatusTimeRate(CharaBehavior my_behavior, ATTACK_FLAG flag, CharaBehavior attacker)
    {
        // Starts at 1 and each matching LowStatus ability adds param0 - 1.
        float defRate = 1.0f;
        BattleParam my_param = my_behavior._param;

        // カスいけどじゃあいいや.
        List<skillParameter> paramList = my_param.GetAbilityList(ABILITY_TYPE.LowStatus);
        // Example: two abilities 0.8 and 0.7 give 1 - 0.2 - 0.3 = 0.5; a weapon value of 0.1
        // lowers it to 0.4.
        if (paramList != null && paramList.Count != 0)
        {

            for (int i = 0; i < paramList.Count; ++i)
            {
                skillParameter param = paramList[i];
                if (param == null)
                {
                    continue;
                }

                if (Constants.GetAttackFlag(param.flag, flag))
                {
                    defRate += param.param0 - 1f;
                }
            }
        }

        // A weapon bad-status value is subtracted directly from the rate.
        float weapon = my_param.weaponBadStatus;
        if (Mathf.Abs(weapon) >= Mathf.Epsilon)
        {
            defRate -= weapon;
        }

        // The rate has a floor of 0; the setters then give durations a floor of 0.001 s.
        if (defRate < 0.0f)
            defRate = 0.0f;

        return defRate;
    }

    /// <summary>
    /// Rolls the attacker's FlagAdvance abilities for this status and may add a FlagAdvancePlus
    /// support to this target; with no attacker every rate stays 1.
    /// </summary>
    private static sFlagAdvanceParam getAbilityFlagAdvanceParam(CharaBehavior my_behavior, ATTACK_FLAG flag, CharaBehavior attacker)
    {
        // init is needed because a new struct starts with every rate at 0.
        sFlagAdvanceParam resultParam;
        resultParam = new sFlagAdvanceParam();
        resultParam.init();

        if (attacker != null)
        {
            BattleParam param = attacker._param;

            List<skillParameter> paramList = param.GetAbilityList(ABILITY_TYPE.FlagAdvance);
            if (paramList != null && paramList.Count != 0)
            {
                for (int i = 0; i < paramList.Count; ++i)
                {
                    skillParameter advanceParam = paramList[i];
                    if (advanceParam == null)
                    {
                        continue;
                    }
                    // An ability applies when its flag includes this status and param6 matches the
                    // target type.
                    if (Constants.GetAttackFlag(advanceParam.flag, flag)
                        && BattleParam.IsTargetType((int)advanceParam.param6, my_behavior, attacker))
                    {
                        // 確率.
                        float prat = advanceParam.param0;
                        // param0 is the chance; each success multiplies all five rates by param1
                        // to param5. Example: param0 0.3 and param1 2 double time about 30% of the
                        // time.
                        if (UnityEngine.Random.Range(0.0f, 1.0f) <= prat)
                        {
                            resultParam._timeRate *= advanceParam.param1;
                            resultParam._damageRate *= advanceParam.param2;
                            resultParam._numRate *= advanceParam.param3;
                            resultParam._modelRate *= advanceParam.param4;
                            resultParam._capabilityRate *= advanceParam.param5;
                        }
                    }
                }
            }

            // サポート2のパワーアップがあればここで処理する.
            List<skillParameter> paramList2 = param.GetAbilityList(ABILITY_TYPE.FlagAdvancePlus);
            // FlagAdvancePlus rolls the same way and, on success, gives this target a second-list
            // support.
            if (paramList2 != null && paramList2.Count != 0)
            {
                for (int i = 0; i < paramList2.Count; ++i)
                {
                    skillParameter cParam = paramList2[i];
                    if (cParam == null)
                    {
                        continue;
                    }

                    long paramFlag = cParam.flag;
                    if (Constants.GetAttackFlag(paramFlag, flag) && BattleParam.IsTargetType((int)cParam.param5, my_behavior, attacker))
                    {
                        // 効果発動.スキル情報はダミーデータで参照無し.
                        float prat = cParam.param0;
                        if (UnityEngine.Random.Range(0.0f, 1.0f) <= prat)
                        {
            				// Offsets: param1 attack, param2 defence, param3 move, param4 attack
            				// speed.
            				TimePowerUpData powerUpData = new TimePowerUpData();
                            powerUpData._attack = cParam.param1;
                            powerUpData._move = cParam.param3;
                            powerUpData._defense = cParam.param2;
                            powerUpData._atkSpeedUp = cParam.param4;
                            // Tied to the ability's flag mask, so the support ends once none of
                            // those statuses is active; bMultiCheck true makes a repeat roll
                            // overwrite instead of stack.
                            my_behavior._charaStatus.setSupport2(attacker, cParam, cParam.skillid, cParam.ability, SKILL_TYPE.NONE, powerUpData, paramFlag, true);
                        }
                    }
                }
            }
        }

        return resultParam;
    }

    /// <summary>
    /// When a status setter runs, each of this character's FlagUp abilities whose flag includes
    /// that status adds a heal-over-time.
    /// </summary>
    private static void checkAbilityBadStatusFlag(CharaBehavior my_behavior, ATTACK_FLAG flag, CharaBehavior attacker)
    {
        List<skillParameter> paramList = my_behavior._param.GetAbilityList(ABILITY_TYPE.FlagUp);
        if (paramList != null && paramList.Count != 0)
        {
            int hpmax = my_behavior._param.hpMax;
            for (int i = 0; i < paramList.Count; ++i)
            {
                skillParameter up_param = paramList[i];
                if (up_param == null)
                {
                    continue;
                }

                // Heal is param4 × hpMax every param5 seconds.
                int healVal = (int)(hpmax * up_param.param4);	//回復量
                float healTime = up_param.param5;	//回復間隔
                long upflag = up_param.flag;	//フラグ

                if (Constants.GetAttackFlag(upflag, flag))
                {
                    // Tied to the FlagUp flag mask, so updateTimeHeal removes it once none of
                    // those statuses is active; bMultiCheck true overwrites a repeat.
                    my_behavior._charaStatus.setTimeHeal(my_behavior, up_param, up_param.skillid, up_param.ability, SKILL_TYPE.NONE,
                                healVal, healTime, upflag, true);
                }
            }
        }
    }
    //----------------------------------------

    //----------------------------------------
    //回復反射や回復カットパッシブ用の処理
    public void setReactiveHeal(CharaBehavior supportChara, int heal_value, int heal_value_flag, long attackFlag,
            int heal_num, long heal_flag, float healRegTime, bool bMultiCheck)
    {
        // With bMultiCheck an entry from the same supporter is overwritten; otherwise a new entry
        // is added.
        bool bAdd = true;
        ReactiveHealData data = null;
        if (bMultiCheck)
        {
            for (int i = 0; i < _reactiveHealList.Count; ++i)
            {
                ReactiveHealData work = _reactiveHealList[i];
                if (work._supportChara == supportChara)
                {
                    data = work;
                    bAdd = false;
                    break;
                }
            }
        }

        if (data == null)
        {
            data = new ReactiveHealData();
        }

        if (data != null)
        {
            data._supportChara = supportChara;
            data.HealNum = heal_num;
            data.HealValue = heal_value;
            data.HealValueFlag = heal_value_flag;
            data._AttackFlag = attackFlag;
            data._HealFlag = heal_flag;
            data.HealValueRegistTime = healRegTime;
        }

        // Only new entries are added; an overwritten one is already in the list.
        if (bAdd)
        {
            _reactiveHealList.Add(data);
        }

        // 発動エフェクト.
        Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_Heal",
                        _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myBehavior.BodyTransform.localScale);
        if (eff != null)
        {
            eff.parent = _myBehavior.cachedTransform;
        }
    }
    /// <summary>
    /// Each trigger runs every entry once.
    /// </summary>
    public void execReactiveHeal(long attackFlag, CharaBehavior attacker, eDamageType damageType)
    {
        if (_reactiveHealList.Count <= 0)
        {
            return;
        }        

        bool bHeal = false;
        for (int i = _reactiveHealList.Count - 1; i >= 0; --i)
        {
            ReactiveHealData data = _reactiveHealList[i];
            // The flag heal is used when the trigger's attack flags overlap the entry's flags.
            int healValue = ((data._AttackFlag & attackFlag) == 0) ? data.HealValue : data.HealValueFlag;
            int healNum = data.HealNum;
            // Count is lowered here and the entry is removed when it reaches 0. Example: HealNum 3
            // heals on three triggers.
            healNum--;

            _myBehavior.Heal(healValue, data._HealFlag, data.HealValueRegistTime, false, data._supportChara, eDamageType.Skill);
            bHeal = true;

            // 回数を一つ減らして、０以下なら削除
            if (healNum <= 0)
            {
                _reactiveHealList.Remove(data);
            }
            else
            {
                data.HealNum = healNum;
            }
        }

        // The sound plays once per trigger, not per entry.
        if (bHeal)
        {
            SoundManager.GetSePlayer().PlaySE("SE_MAGIC_CURE_02", _myBehavior.cachedTransform.position, 1.0f, false);
        }
    }

    //----------------------------------------
    //時間経過で回復
    public void setTimeHeal(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, int heal_value, float heal_time, float supportTime, bool bMultiCheck)
    {
        // Timed heal with no bad status tie.
        setTimeHeal(supportChara, supportAbility, abilityID, abilityType, supportSkill, heal_value, heal_time, supportTime, 0, bMultiCheck);
    }
    public void setTimeHeal(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, int heal_value, float heal_time, long supportBadStatus, bool bMultiCheck)
    {
        // Bad-status-tied heal; time 0 makes it untimed.
        setTimeHeal(supportChara, supportAbility, abilityID, abilityType, supportSkill, heal_value, heal_time, 0, supportBadStatus, bMultiCheck);
    }

    private void setTimeHeal(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, int heal_value, float heal_time, float supportTime, long supportBadStatus, bool bMultiCheck)
    {
        // An interval at or below epsilon is dropped.
        if (heal_time <= Mathf.Epsilon)
        {
            return;
        }

        // Time below epsilon becomes -1, untimed.
        if (supportTime < Mathf.Epsilon)
        {
            supportTime = -1;
        }
        TimeHealData data = new TimeHealData();
        data._supportChara = supportChara;

        data._supportAbility = supportAbility;
        data._supportAbilityID = abilityID;
        data._supportAbilityType = abilityType;
        data._supportSkill = supportSkill;
        data._supportTime = supportTime;
        data.HealVal = heal_value;
        data._HealTime = heal_time;
        data._timer = 0.0f;

        // 状態異常系.
        if (supportBadStatus != 0)
        {
            data._supportIsBadStatus = true;
            data._supportBadStatus = supportBadStatus;
        }
        
        bool bAdd = true;
        // A match on supporter, ability and skill is overwritten and its _timer kept, so a refresh
        // does not reset the next heal.
        if (bMultiCheck)
        {
            TimeHealData oldData = null;
            for (int i = 0; i < _supportTimeHealList.Count; ++i)
            {
                TimeHealData work = _supportTimeHealList[i];
                if (work.checkSame(data))
                {
                    oldData = work;
                    break;
                }
            }

            if (oldData != null)
            {
                oldData._supportChara = supportChara;
                oldData._supportAbility = supportAbility;
                oldData._supportAbilityID = abilityID;
                oldData._supportAbilityType = abilityType;
                oldData._supportSkill = supportSkill;
                oldData._supportTime = supportTime;
                oldData.HealVal = heal_value;
                oldData._HealTime = heal_time;

                // The bad status is overwritten only when the new one is non-zero.
                if (supportBadStatus != 0)
                {
                    oldData._supportIsBadStatus = true;
                    oldData._supportBadStatus = supportBadStatus;
                }
                
                data = oldData;
                bAdd = false;
            }
        }
        
        if (bAdd)
        {
            _supportTimeHealList.Add(data);
        }
    }
    public void updateTimeHeal(float delta_time)
    {
        if (_supportTimeHealList.Count <= 0)
        {
            return;
        }

        // Backward loop so Remove does not skip the next entry.
        for (int i = _supportTimeHealList.Count - 1; i >= 0; --i)
        {
            TimeHealData data = _supportTimeHealList[i];

            // 特殊効果系の有効チェック（残り時間などって前提）
            if (!data.isEnableAbility())
            {
                // A disabled entry resets its timer, so on re-enabling it waits a full interval.
                data._timer = 0.0f;
                continue;
            }
            
            // 回復処理
            data._timer += delta_time;
            
            // サポート効果が残り時間があるか
            float oldSupportTime = data._supportTime;
            // Untimed entries go further negative and never expire on time.
            data._supportTime -= delta_time;
            bool bRemove = false;
            
            // 回復チェック
            if (data._timer >= data._HealTime)
            {
                // A heal fires when the timer reaches the interval and then resets to 0, so
                // overshoot is lost. Example: time 10, interval 2 heals about five times, the last
                // heal landing before removal.
                _myBehavior.Heal(data.HealVal, 0, 0.0f, data._supportSkill != SKILL_TYPE.NONE, data._supportChara, (data._supportSkill != SKILL_TYPE.NONE) ? eDamageType.Skill : eDamageType.Normal);
                data._timer = 0.0f;
            }
            
            // サポート効果が元々あり、効果が切れて削除の場合
            if (oldSupportTime > 0f && data._supportTime <= 0.0f)
            {
                // Only entries that had time left and just ran out are removed.
                bRemove = true;
            }
            
            // 状態異常がなくなったかチェック (良し悪しあるけどとりあえず)
            if (!bRemove && data._supportIsBadStatus)
            {
                // Same rule as second-list supports: the entry ends once none of its statuses is
                // active.
                long bad = data._supportBadStatus;
                bool isEnableAbysAbility = false;
                
                if (Constants.GetAttackFlag(bad, ATTACK_FLAG.FREEZE) && isStop())			//石化
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.POISON) && isPoison())		//毒
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.SLOW) && isSlow())		//痺れ
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.BONE) && isBone())		//骨
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.BLIND) && isBlind())		//盲目
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.SILENT) && isSilent())		//静寂
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.CURSE) && isCurse())		//呪い
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.CRACKUP) && isCrackup())		//ガードブレーク
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.DOWN) && isDown())			//行動不能
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.MINIMUM) && isMinimum())    //小さく
                {
                    isEnableAbysAbility = true;
                }
                else if (Constants.GetAttackFlag(bad, ATTACK_FLAG.MAXIMUM) && isMaximum())    //大きく
                {
                    isEnableAbysAbility = true;
                }
                
                if (!isEnableAbysAbility)
                {
                    bRemove = true;
                }
            }
            
            if (bRemove)
            {
                _supportTimeHealList.Remove(data);
            }
        }
    }
    //----------------------------------------

    // リゲネ
    public void SetRegeneration(int num, float time, int val, long flag, float healRegTime, CharaBehavior chara)
    {
        // Replaces any current regeneration; timer 0 makes the first heal on the next update.
        _regenerationNum = num;
        _regenerationTime = 0.0f;
        _regenerationTimeMax = time;
        _regenerationValue = val;
        _regenerationFlag = flag;
        _regenerationHealRegTime = healRegTime;
    }

    /// <summary>
    /// Heals num times, every time-max seconds, with this character as the source.
    /// </summary>
    internal void updateRegeneration(float delta_time)
    {
        if (_regenerationNum > 0)
        {
            _regenerationTime -= delta_time;
            if (_regenerationTime <= 0.0f)
            {
            	//リゲネは敵と味方両方使用の為、キャラが自分である前提の計算
                _myBehavior.Heal(_regenerationValue, _regenerationFlag, _regenerationHealRegTime, false, _myBehavior, eDamageType.Normal);
                _regenerationTime = _regenerationTimeMax;
                _regenerationNum--;
            }
        }
    }

    //-------------------------------------------------- サポートスキル

    /// <summary>
    /// ブレイブスキル用ステータスの処理
    /// </summary>
    public void SetSupport(CharaBehavior supportChara, float attackRate, float guardRate, long registFlag, long additionFlag,
                           float moveRate, float criticalUp, float atkSpeedUp, float push_power, float supportTime)
    {
        // Only a positive time is applied.
        if (supportTime > 0.0f)
        {
            SetSupport_noCheckTime(supportChara, attackRate, guardRate, registFlag, additionFlag, moveRate, criticalUp, atkSpeedUp, push_power, supportTime);
        }
    }
    //noCheckTime 時間を最大値VAL設定とする用
    public void SetSupport_noCheckTime(CharaBehavior supportChara, float attackRate, float guardRate, long registFlag, long additionFlag,float moveRate, float criticalUp, float atkSpeedUp, float push_power, float supportTime)
    {
        // 同じキャラからの上書きなら交換.
        bool bAdd = true;

		// With a supporter, an entry from the same supporter is overwritten; a null supporter
		// always adds a new entry.
		SupportData data = null;
		if( supportChara != null	//ブレイブスキル効果重複対応：キャラがわからない場合はオリジナル式のまま、それ以外は同じ点は上書きの仕組み
		){
	        for (int i = 0; i < _supportList.Count; ++i)
	        {
	            SupportData work = _supportList[i];
	            if (work._supportChara == supportChara)
	            {
	                data = work;
	                bAdd = false;
	                break;
	            }
	        }
		}

        if (data == null)
        {
            data = new SupportData();
        }

        // Attack speed near 0 becomes 1, neutral.
        if (Mathf.Abs(atkSpeedUp) < Mathf.Epsilon)
        {
            atkSpeedUp = 1.0f;
        }
        {
            // attackRate and moveRate are offsets added to 1; guard is guardRate × own normalAtk.
            // Example: 200 × 0.1 = 20 flat guard.
            data._attackUp = 1.0f + attackRate;
            data._guardUp = (int)(_myBehavior._param.normalAtk * guardRate);
            data._registUp = registFlag;
            data._flagUp = additionFlag;
            // Time of 0 or less becomes -1, which UpdateParameter never counts down.
            data._supportTime = supportTime > 0.0f ? supportTime : -1.0f;
            data._shieldNum = 0;
            data._supportChara = supportChara;
            data._moveUp = 1.0f + moveRate;
            data._criticalUp = criticalUp;
            data._atkSpeedUp = atkSpeedUp;
            data._atkPushPower = push_power;
        }

        // Icons and effects play only for new entries.
        if (bAdd)
        {
            bool bSupportUp = false;
            bool bSupportDown = false;

            _supportList.Add(data);
            //変化量がある場合はエフェクト発動
            if (data._attackUp > 1.0f)
            {
                bSupportUp = true;
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.AttackUp, false);
            }
            else if (data._attackUp < 1.0f)
            {
                bSupportDown = true;
            }

            if (data._guardUp > 0)
            {
                bSupportUp = true;
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp, false);
            }
            else if (data._guardUp < 0)
            {
                bSupportDown = true;
            }
            if (data._registUp > 0)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.RegistUp, false);
            }
            if (data._flagUp > 0)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.WeaponUp, false);
            }

            if (data._moveUp > 1.0f)
            {
                bSupportUp = true;
            }
            else if (data._moveUp < 1.0f)
            {
                bSupportDown = true;
            }

            if (data._criticalUp > 0.0f)
            {
                bSupportUp = true;
            }
            else if (data._criticalUp < 0.0f)
            {
                bSupportDown = true;
            }

            // Attack speed below 1 counts as a boost.
            if (data._atkSpeedUp < 1.0f)
            {
                bSupportUp = true;
            }
            else if (data._atkSpeedUp > 1.0f)
            {
                bSupportDown = true;
            }

            if (bSupportUp)
            {
                // A previous effect with this name is destroyed first, so at most one of each
                // effect is on the character.
                Transform eff = _myBehavior.cachedTransform.FindChild("BtEffect_SP_PowerUp");
                if (eff != null)
                {
                    GameObject.Destroy(eff.gameObject);
                    eff = null;
                }
                eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerUp", _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myBehavior.BodyTransform.localScale);
                if (eff != null)
                {
                    eff.name = "BtEffect_SP_PowerUp";
                    eff.parent = _myBehavior.cachedTransform;
                }
            }

            if (bSupportDown)
            {
                Transform eff = _myBehavior.cachedTransform.FindChild("BtEffect_SP_PowerDown");
                if (eff != null)
                {
                    GameObject.Destroy(eff.gameObject);
                    eff = null;
                }
                eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerDown", _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myBehavior.BodyTransform.localScale);
                if (eff != null)
                {
                    eff.name = "BtEffect_SP_PowerDown";
                    eff.parent = _myBehavior.cachedTransform;
                }
            }
        }

        SupportParamsUpdate();
    }

    /// <summary>
    /// A shield entry is spent one charge per hit in CalcAttackedPre; its _supportTime stays 0
    /// because it does not expire on time.
    /// </summary>
    public void SetShield(float guardRate, long shieldFlag, int shieldCount)
    {
        SupportData data = new SupportData();
        data._attackUp = 1.0f;
        data._guardUp = (int)(_myBehavior._param.normalAtk * guardRate);
        // Its flags go to GetShieldRegist only, which zeroes damage for matching hits.
        data._registUp = shieldFlag;
        data._flagUp = 0;
        data._supportChara = null;
        data._shieldNum = shieldCount;
        data._moveUp = 1.0f;
        data._criticalUp = 0.0f;
        data._atkSpeedUp = 1.0f;
        data._atkPushPower = 0.0f;

        // Always added; shields stack.
        _supportList.Add(data);

        SupportParamsUpdate();

        if (data._guardUp > 0)
        {
            _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp, false);
        }
        if (data._registUp > 0)
        {
            _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.RegistUp, false);
        }

        // シールドエフェクト
        Transform eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_BarrierShield", _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myBehavior.BodyTransform.localScale);
        if (eff != null)
        {
            eff.parent = _myBehavior.cachedTransform;
        }
    }

    // 処理を簡略・統合化する為、一フレーム内で使用し続ける可能性あるステータス値は予め一旦だけ計算しておく
    private void SupportParamsUpdate()
    {
        // Attack and move multiply, guard and critical sum, masks OR, push sums. Example: attack
        // entries 1.2 and 1.5 give 1.8.
        _support_SupportAttack = inner_GetSupportAttack();
        _support_SupportGuard = inner_GetSupportGuard();
        _support_SupportRegist = inner_GetSupportRegist();
        _support_ShieldFlag = inner_GetSupportFlag();
        _support_ShieldRegist = inner_GetShieldRegist();
        _support_SupportMove = inner_GetSupportMove();
        _support_SupportCritical = inner_GetSupportCritical();
        _support_SupportAtkSpeed = inner_GetSupportAtkSpeed();
        _support_SupportAtkPushPower = inner_GetSupportAtkPushPower();
    }

    //サポートアタック
    public float GetSupportAttack()
    {
        // Cached; correct only after SupportParamsUpdate ran for the latest list.
        return _support_SupportAttack;
    }
    /// <summary>
    /// Product of every entry, shields included, whose attack is 1.
    /// </summary>
    private float inner_GetSupportAttack()
    {
        float attackUp = 1.0f;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            attackUp *= data._attackUp;
        }
        return attackUp;
    }

    //サポートガード
    public int GetSupportGuard()
    {
        return _support_SupportGuard;
    }
    /// <summary>
    /// Sum of flat guard from every entry, shields included.
    /// </summary>
    private int inner_GetSupportGuard()
    {
        int guardUp = 0;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            guardUp += data._guardUp;
        }
        return guardUp;
    }

    //サポートレジスト
    public long GetSupportRegist()
    {
        return _support_SupportRegist;
    }
    /// <summary>
    /// OR of resist flags from non-shield entries only.
    /// </summary>
    private long inner_GetSupportRegist()
    {
        long registUp = 0;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            if (data._shieldNum <= 0)
            {
                // もし防壁系スキルだったら、通常のサポートスキル側からは覗けないようにする.
                registUp |= data._registUp;
            }
        }
        return registUp;
    }

    //サポートフラグ
    public long GetSupportFlag()
    {
        return _support_ShieldFlag;
    }
    /// <summary>
    /// OR of buff flags from every entry.
    /// </summary>
    private long inner_GetSupportFlag()
    {
        long flagUp = 0;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            flagUp |= data._flagUp;
        }
        return flagUp;
    }

    //サポートレジスト（防壁）
    public long GetShieldRegist()
    {
        return _support_ShieldRegist;
    }
    /// <summary>
    /// OR of resist flags from shield entries only.
    /// </summary>
    private long inner_GetShieldRegist()
    {
        long registUp = 0;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            if (data._shieldNum > 0)
            {
                // 防壁系スキルだけの項目.
                registUp |= data._registUp;
            }
        }
        return registUp;
    }

    //-------------------------------------
    //サポート系使用ブレイブキャラ特殊処理型
    //サポートムーブ
    public float GetSupportMove()
    {
        return _support_SupportMove;
    }
    /// <summary>
    /// Product of move multipliers.
    /// </summary>
    private float inner_GetSupportMove()
    {
        float moveUp = 1.0f;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            moveUp *= data._moveUp;
        }

        return moveUp;
    }

    //サポートクリティカル
    public float GetSupportCritical()
    {
        return _support_SupportCritical;
    }
    /// <summary>
    /// Sum of critical offsets.
    /// </summary>
    private float inner_GetSupportCritical()
    {
        float criticalUp = 0.0f;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            criticalUp += data._criticalUp;
        }

        return criticalUp;
    }
    //サポートアタックスピードアップ
    public float GetSupportAtkSpeed()
    {
        return _support_SupportAtkSpeed;
    }
    /// <summary>
    /// Product of attack speed multipliers.
    /// </summary>
    private float inner_GetSupportAtkSpeed()
    {
        float atkSpeedUp = 1.0f;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            atkSpeedUp *= data._atkSpeedUp;
        }

        return atkSpeedUp;
    }
    //--------------------------------------
    public float GetSupportAtkPushPower()
    {
        return _support_SupportAtkPushPower;
    }
    /// <summary>
    /// Melee jobs get the push power here; ARCHERY, WIZARD and ALMIGHTY get 0.
    /// </summary>
    public float GetSupportAtkPushPower_near()
    {
        float support_power = 0.0f;

        switch (_myJob)
        {
            case JOB_TYPE.ARCHERY:
            case JOB_TYPE.WIZARD:
            case JOB_TYPE.ALMIGHTY:		//全距離アタッカーは遠距離のみ
                break;
            default:
                support_power = _support_SupportAtkPushPower;
                break;
        }

        return	support_power;
    }
    /// <summary>
    /// ARCHERY, WIZARD and ALMIGHTY get the push power here; all other jobs get 0.
    /// </summary>
    public float GetSupportAtkPushPower_long()
    {
        float support_power = 0.0f;

        switch (_myJob)
        {
            case JOB_TYPE.ARCHERY:
            case JOB_TYPE.WIZARD:
            case JOB_TYPE.ALMIGHTY:		//全距離アタッカーは遠距離のみ
                support_power = _support_SupportAtkPushPower;
                break;
            default:
                break;
        }

        return	support_power;
    }
    /// <summary>
    /// Sum of push power.
    /// </summary>
    private float inner_GetSupportAtkPushPower()
    {
        float support_power = 0.0f;
        for (int i = 0; i < _supportList.Count; ++i)
        {
            SupportData data = _supportList[i];
            support_power += data._atkPushPower;
        }

        return support_power;
    }
    //--------------------------------------
    public void setSupport2(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, TimePowerUpData supportData, float supportTime, bool bMultiCheck)
    {
        // Timed support, no bad-status tie or alive check.
        setSupport2(supportChara, supportAbility, abilityID, abilityType, supportSkill, supportData, supportTime, 0, bMultiCheck, null);
    }
    public void setSupport2(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, TimePowerUpData supportData, long supportBadStatus, bool bMultiCheck)
    {
        // Bad-status-tied support with no time limit.
        setSupport2(supportChara, supportAbility, abilityID, abilityType, supportSkill, supportData, 0, supportBadStatus, bMultiCheck, null);
    }
    public void setSupport2(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, TimePowerUpData supportData, float supportTime, bool bMultiCheck, SupportAliveFuncter aliveFunc)
    {
        // Timed support that ends when the alive check fails.
        setSupport2(supportChara, supportAbility, abilityID, abilityType, supportSkill, supportData, supportTime, 0, bMultiCheck, aliveFunc);
    }
    public void setSupport2(CharaBehavior supportChara, skillParameter supportAbility, int abilityID, ABILITY_TYPE abilityType, SKILL_TYPE supportSkill, TimePowerUpData supportData, float supportTime, long supportBadStatus, bool bMultiCheck, SupportAliveFuncter aliveFunc)
    {
        // Time below epsilon becomes -1, untimed.
        if (supportTime < Mathf.Epsilon)
        {
            supportTime = -1;
        }
        SupportData2 data = new SupportData2();
        data._supportChara = supportChara;

        data._supportAbility = supportAbility;
        data._supportAbilityID = abilityID;
        data._supportAbilityType = abilityType;
        data._supportSkill = supportSkill;
        data._supportTime = supportTime;
        data._supportFullTime = supportTime;
        data._supportAliveFunc = aliveFunc;

        // 状態異常系.
        if (supportBadStatus != 0)
        {
            data._supportIsBadStatus = true;
            data._supportBadStatus = supportBadStatus;
        }

        data._supportData = supportData;

        bool bAdd = true;


        // A match on supporter, ability and skill is overwritten in place; the alive check and bad
        // status of the old entry are kept.
        if (bMultiCheck)
        {
            SupportData2 oldData = null;
            for (int i = 0; i < _supportList2.Count; ++i)
            {
                SupportData2 work = _supportList2[i];
                if (work.checkSame(data))
                {
                    oldData = work;
                    break;
                }
            }

            if (oldData != null)
            {
                oldData._supportChara = supportChara;
                oldData._supportAbility = supportAbility;
                oldData._supportAbilityID = abilityID;
                oldData._supportAbilityType = abilityType;
                oldData._supportSkill = supportSkill;
                oldData._supportTime = supportTime;
                oldData._supportFullTime = supportTime;
                oldData._supportData = supportData;

                data = oldData;
                bAdd = false;
            }
        }

        // Icons and effects play only for new entries.
        if (bAdd)
        {
            _supportList2.Add(data);

            bool bSupportUp = false;
            bool bSupportDown = false;

            // 変化量がある場合はエフェクト発動.
            if (supportData.isPowerUpAttack())
            {
                bSupportUp = true;
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.AttackUp, false);
            }

            if (supportData.isPowerUpDefense())
            {
                bSupportUp = true;
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp, false);
            }
            if (supportData._flagUp > 0)
            {
                _myBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.WeaponUp, false);
            }

            // Effects use the offsets in supportData.
            if (bSupportUp || supportData.isPowerUp())
            {
                Transform eff = _myBehavior.cachedTransform.FindChild("BtEffect_SP_PowerUp");
                if (eff != null)
                {
                    GameObject.Destroy(eff.gameObject);
                    eff = null;
                }
                eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerUp", _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myBehavior.BodyTransform.localScale);
                if (eff != null)
                {
                    eff.name = "BtEffect_SP_PowerUp";
                    eff.parent = _myBehavior.cachedTransform;
                }
            }

            if (bSupportDown || supportData.isPowerDown())
            {
                Transform eff = _myBehavior.cachedTransform.FindChild("BtEffect_SP_PowerDown");
                if (eff != null)
                {
                    GameObject.Destroy(eff.gameObject);
                    eff = null;
                }
                eff = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerDown", _myBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myBehavior.BodyTransform.localScale);
                if (eff != null)
                {
                    eff.name = "BtEffect_SP_PowerDown";
                    eff.parent = _myBehavior.cachedTransform;
                }
            }
        }

        SupportParamsUpdate2();
    }
    /// <summary>
    /// First entry from the given supporter and skill, or null; the returned object is the live
    /// entry data.
    /// </summary>
    public TimePowerUpData GetSupport2(CharaBehavior supportChara, SKILL_TYPE supportSkill)
    {
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 work = _supportList2[i];
            if (work.checkSame(supportChara, supportSkill))
            {
                return work._supportData;
            }
        }

        return null;
    }
    /// <summary>
    /// Removes every matching entry and rebuilds the cache once if any were removed.
    /// </summary>
    public void RemoveSupport2ForSkill(CharaBehavior supportChara, SKILL_TYPE supportSkill)
    {
        bool bRemove = false;

        for (int i = _supportList2.Count - 1; i >= 0; --i)
        {
            SupportData2 work = _supportList2[i];
            if (work.checkSame(supportChara, supportSkill))
            {
                bRemove = true;
                _supportList2.RemoveAt(i);
            }
        }

        if (bRemove)
        {
            SupportParamsUpdate2();
        }
    }

    //サポートパワーアップアタックノーマルアタック
    public float GetSupportAttackNormal2()
    {
        // Cached totals from SupportParamsUpdate2.
        return _supprotTimePowerUp._attackNormal;
    }
    //サポートパワーアップアタックスキル
    public float GetSupportAttackSkill2()
    {
        return _supprotTimePowerUp._attackSkill;
    }
    //サポートムーブ
    public float GetSupportMove2()
    {
        return _supprotTimePowerUp._move;
    }
    //サポートガード
    public float GetSupportGuard2()
    {
        return _supprotTimePowerUp._defense;
    }
    //サポートクリティカル
    public float GetSupportCritical2()
    {
        return _supprotTimePowerUp._critical;
    }
    //サポートクリティカルダメージ値
    public float GetSupportCriticalDmgRate2()
    {
        return _supprotTimePowerUp._criticalDmgRate;
    }
    //サポートアタックスピードアップ率
    public float GetSupportAtkSpeed2()
    {
        return _supprotTimePowerUp._atkSpeedUp;
    }
    //サポートフラグ
    public long GetSupportFlag2()
    {
        return _supprotTimePowerUp._flagUp;
    }
    //サポートパワーアップフラグ
    public long GetSupportPowerUpFlag2()
    {
        return _supprotTimePowerUp._powupFlag;
    }
    //サポート近距離攻撃命中率
    public float GetSupportNearAtkRange()
    {
        return _supprotTimePowerUp._nearAtkRange;
    }

    // 処理を簡略・統合化する為、一フレーム内で使用し続ける可能性あるステータス値は予め一旦だけ計算しておく
    private void SupportParamsUpdate2()
    {
        // Offsets are summed onto 1 or 0 and clamped, unlike the first list's products.
        _supprotTimePowerUp._attackNormal = inner_GetSupportAttackNormal2();
        _supprotTimePowerUp._attackSkill = inner_GetSupportAttackSkill2();
        _supprotTimePowerUp._move = inner_GetSupportMove2();
        _supprotTimePowerUp._defense = inner_GetSupportGuard2();
        _supprotTimePowerUp._critical = inner_GetSupportCritical2();
        _supprotTimePowerUp._criticalDmgRate = inner_GetSupportCriticalDmgRate2();
        _supprotTimePowerUp._atkSpeedUp = inner_GetSupportAtkSpeed2();
        _supprotTimePowerUp._flagUp = inner_GetSupportFlag2();
        _supprotTimePowerUp._powupFlag = inner_GetSupportPowerUpFlag2();
        _supprotTimePowerUp._nearAtkRange = inner_GetSupportNearAtkRange();

    }

    /// <summary>
    /// 1 + sum of attack and normal-attack offsets, clamped to 0.5–2. Example: offsets 0.3, 0.5 and
    /// 0.4 give 2.2, clamped to 2.
    /// </summary>
    private float inner_GetSupportAttackNormal2()
    {
        float attackUp = 1.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            attackUp += data._supportData._attack;

            attackUp += data._supportData._attackNormal;
        }
        if (attackUp > 2.0f)
        {
            attackUp = 2.0f;
        }
        else if (attackUp < 0.5f)
        {
            attackUp = 0.5f;
        }
        return attackUp;
    }
    /// <summary>
    /// Same rule with skill-attack offsets.
    /// </summary>
    private float inner_GetSupportAttackSkill2()
    {
        float attackUp = 1.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            attackUp += data._supportData._attack;

            attackUp += data._supportData._attackSkill;
        }
        if (attackUp > 2.0f)
        {
            attackUp = 2.0f;
        }
        else if (attackUp < 0.5f)
        {
            attackUp = 0.5f;
        }
        return attackUp;
    }
    /// <summary>
    /// Move is clamped to 0.5–1.5.
    /// </summary>
    private float inner_GetSupportMove2()
    {
        float moveUp = 1.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            moveUp += data._supportData._move;
        }
        if (moveUp > 1.5f)
        {
            moveUp = 1.5f;
        }
        else if (moveUp < 0.5f)
        {
            moveUp = 0.5f;
        }
        return moveUp;
    }
    /// <summary>
    /// Defence rate clamped to 0.5–2; below 1 means less damage taken.
    /// </summary>
    private float inner_GetSupportGuard2()
    {
        float defUp = 1.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            defUp += data._supportData._defense;
        }
        if (defUp > 2.0f)
        {
            defUp = 2.0f;
        }
        else if (defUp < 0.5f)
        {
            defUp = 0.5f;
        }
        return defUp;
    }

    /// <summary>
    /// Critical sum clamped to 0–0.5.
    /// </summary>
    private float inner_GetSupportCritical2()
    {
        float critical = 0.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            critical += data._supportData._critical;
        }
        if (critical > 0.5f)
        {
            critical = 0.5f;
        }
        else if (critical < 0.0f)
        {
            critical = 0.0f;
        }
        return critical;
    }
    /// <summary>
    /// Critical damage sum clamped to -1.5 to 1.
    /// </summary>
    private float inner_GetSupportCriticalDmgRate2()
    {
        float critical = 0.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            critical += data._supportData._criticalDmgRate;
        }
        if (critical > 1.0f)
        {
            critical = 1.0f;
        }
        else if (critical < -1.5f)
        {
            critical = -1.5f;
        }
        return critical;
    }
    /// <summary>
    /// Attack speed clamped to 0.5–2.
    /// </summary>
    private float inner_GetSupportAtkSpeed2()
    {
        float atkSp = 1.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            atkSp += data._supportData._atkSpeedUp;
        }
        if (atkSp > 2.0f)
        {
            atkSp = 2.0f;
        }
        else if (atkSp < 0.5f)
        {
            atkSp = 0.5f;
        }
        return atkSp;
    }
    /// <summary>
    /// Buff flags OR'd.
    /// </summary>
    private long inner_GetSupportFlag2()
    {
        long flagUp = 0;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            flagUp |= data._supportData._flagUp;
        }
        return flagUp;
    }
    private long inner_GetSupportPowerUpFlag2()
    {
        long flagUp = 0;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            flagUp |= data._supportData._powupFlag;
        }
        return flagUp;
    }
    /// <summary>
    /// Near range sum, not clamped.
    /// </summary>
    private float inner_GetSupportNearAtkRange()
    {
        float atkRange = 0.0f;
        for (int i = 0; i < _supportList2.Count; ++i)
        {
            SupportData2 data = _supportList2[i];
            atkRange += data._supportData._nearAtkRange;
        }
        return atkRange;
    }

    /// <summary>
    /// True when a cached second-list power-up flag includes NO_DEAD.
    /// </summary>
    public bool HasNonDeadFlag()
    {
        return Constants.HasPowupFlag(GetSupportPowerUpFlag2(), POWERUP_FLAG.NO_DEAD);
    }

    //-------------------------------------
    // 所謂の覚醒付与.
    public void setReflectionGuard(float near_rate, float far_rate, float def, int count, float itime, long flag0, long flag1) {
        // Replaces any active reflection guard.
        _reflectParam = new ReflectionParameter();
        _reflectParam._refNearRate = near_rate;
        _reflectParam._refFarRate = far_rate;
        _reflectParam._defRate = def;
        _reflectParam._refRestCount = count;
        _reflectParam._refIntervalTime = itime;
        // The interval counter starts at the interval, so with a positive interval the first
        // reflect waits until updateReflectionGuard brings it to 0 or below.
        _reflectParam._refIntervalCount = itime;
        _reflectParam._refFlag0 = flag0;
        _reflectParam._refFlag1 = flag1;

        // Players get the effect turned 180°, other types face forward.
        bool bDir = _myBehavior._type == eCharaType.PLAYER ? false : true;
        reflect_effect(_myBehavior, bDir, false);
    }

    // 所謂の覚醒付与更新.
    public void updateReflectionGuard(float delta_time) {
        // Nothing to tick without a reflection guard.
        if (_reflectParam == null) {
            return;
        }

        // インターバル中じゃなかったら更新.
        if (_reflectParam._refIntervalCount > 0.0f)
        {
            // Crossing 0 sets -1, meaning ready to reflect.
            _reflectParam._refIntervalCount -= delta_time;
            if (_reflectParam._refIntervalCount <= 0.0f) {
                _reflectParam._refIntervalCount = (-1.0f);
            }
        }
    }

    // 所謂の覚醒付与実行.
    public Bullet execReflectionGuard(eDamageType damageType, CharaBehavior attacker, ref int damage,
                                             float pushPower, long attackFlag, Bullet bullet, bool bNoSkillShock, int effDmgFlag) {
        // No reflection guard, no reflection.
        if (_reflectParam == null) {
            return null;
        }

        // Force damage is never reflected; near reflection deals Force damage, so two reflection
        // guards cannot bounce a hit back and forth.
        if (damageType == eDamageType.Force) {
            return null;
        }

        // Spent guards are cleared.
        if (_reflectParam._refRestCount <= 0) {
            _reflectParam = null;
            return null;
        }

        // Still cooling down.
        if (_reflectParam._refIntervalCount > 0.0f) {
            return null;
        }

        bool bDone = false;
        Bullet ret_bullet = null;

        // 遠反射処理.
        if (_reflectParam._refFarRate > 0.0f
            && damageType != eDamageType.Skill
            && bullet != null
            && Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISBULLET)) {
            // Already reflected bullets are not reflected again.
            bool bIs_reflection = Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISREFLECTION_BULLET);
            // 跳ね返した弾は跳ね返さないように.
            bool bIs_state = isDown() || isStop() || isBone() || isSteelGuard();
            // 弾じゃなかったり、跳ね返し弾は、もう跳ね返せないように.
            // 必中攻撃もこの対象とする.
            // 無効状態も.
            if (!bIs_reflection && !bIs_state) {
                // Far reflection: non-skill bullet hits when the target is not down, frozen, bone
                // or steel guarded.
                bool bMagic = Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ISMAGIC);

                SoundManager.GetSePlayer().PlaySE(
                        "SE_BATTLE_ALERT", 1.0f, false, 4.0f);

                // Reflected bullet damage is the original bullet's damage × far rate.
                int ref_damage = (int)(bullet.Damage * _reflectParam._refFarRate);
                // The x velocity is never positive: a negative value is kept and a positive one
                // negated.
                float ref_vel_x = bullet.Velocity.x < 0 ? bullet.Velocity.x : -bullet.Velocity.x;

                GameObject owner = new GameObject("bullet");
                owner.transform.parent = BattleManager.Get().Group_Bullet;
                // Adds ref flag 1 and marks the bullet as reflected so it cannot be reflected
                // again.
                long ref_flag = attackFlag | _reflectParam._refFlag1;
                ref_flag = Constants.AddAttackFlag(ref_flag, ATTACK_FLAG.ISREFLECTION_BULLET);

                GameObject base_eff = bullet.effect;
                // The original bullet's effect is turned 180° before it is cloned.
                if (ref_vel_x < 0) {
                    base_eff.transform.Rotate(new Vector3(0.0f, 180.0f, 0.0f));
                }
                // Particle systems are advanced 1 s and played so the clone is already visible.
                GameObject eff = GameObject.Instantiate(base_eff) as GameObject;
                ParticleSystem[] psArray = eff.GetComponentsInChildren<ParticleSystem>();
                if (psArray != null && psArray.Length > 0) {
                    foreach (ParticleSystem ps in psArray) {
                        ps.Simulate(1.0f);
                        ps.Play(true);
                    }
                }

                // The new bullet is owned by this character and uses the original push power and
                // damage type.
                Bullet work_bullet = owner.AddComponent<Bullet>();
                work_bullet.Initialize(eff, _myBehavior, _myBehavior._type, new Vector2(ref_vel_x, 0.0f), ref_damage, ref_flag,
                                            bullet.PushPower, damageType, false);

                // 反射時エフェクトだけここで処理する.
                bool bDirForward = ref_vel_x > 0 ? true : false;
                // The effect faces forward only for a positive x velocity.
                reflect_effect(_myBehavior, bDirForward, bMagic);

                // 相手側の弾をぴょん.
                bullet.StopMultihit();

                // Damage taken is scaled by the guard's damage rate.
                damage = (int)(damage * _reflectParam._defRate);
                if (damage < 0) {
                    damage = 1;
                }

                // Restarts the cooldown and spends a use.
                _reflectParam._refIntervalCount = _reflectParam._refIntervalTime;
                _reflectParam._refRestCount--;

                // result.
                ret_bullet = work_bullet;

                bDone = true;
            }
        }

        // 近反射処理.
        // Bulletが存在する場合はここは実行されない.
        if (_reflectParam._refNearRate > 0.0f
            && damageType != eDamageType.Skill
            && bullet == null) {
            // Near reflection runs only when no bullet is given: it hits back the attacker with
            // Force damage of at least 1.
            int ref_damage = Mathf.Max(1, (int)(damage * _reflectParam._refNearRate));
            long ref_flag = attackFlag | _reflectParam._refFlag1;
            _myBehavior.Attack(eDamageType.Force, attacker, ref_damage, 0.0f, ref_flag);

            // The effect faces the attacker's side.
            bool bDirForward = (attacker.cachedTransform.position - _myBehavior.cachedTransform.position).x > 0 ? true : false;
            reflect_effect(_myBehavior, bDirForward, false);

            // Damage taken scaled, with the same cooldown and use cost as far reflection.
            damage = (int)(damage * _reflectParam._defRate);
            if (damage < 0) {
                damage = 1;
            }

            _reflectParam._refIntervalCount = _reflectParam._refIntervalTime;
            _reflectParam._refRestCount--;
            bDone = true;
        }

        // インターバルに抵触して処理が通らなかった場合はこないようにしている.
        if (bDone
            && _reflectParam._refFlag0 != 0
            && (_reflectParam._refFlag0 & attackFlag) != 0) {
            // When a reflection happened and the attack flags overlap ref flag 0, this hit does no
            // damage.
            damage = 0;
        }

        // 残り回数が無ければ解除.
        if (_reflectParam._refRestCount <= 0) {
            // Removes the guard once uses are spent.
            _reflectParam = null;
        }

        return ret_bullet;
    }

    /// <summary>
    /// Plays the reflection effect, replacing any earlier one.
    /// </summary>
    private static void reflect_effect(CharaBehavior behaviar, bool bDirForward, bool bMagic) {
        // Found by name so only one reflection effect is on the character.
        Transform old = behaviar.cachedTransform.FindChild("REFLECTION_EFF");
        if (old != null) {
            GameObject.Destroy(old.gameObject);
        }
        Vector3 position = behaviar.cachedTransform.position + GroundManager.GetOffsetEffect();
        // Magic reflections use a separate prefab.
        string eff_name = bMagic ? "Prefab/BtEffect_SP_BarrierShield4" : "Prefab/BtEffect_SP_BarrierShield3";
        Transform eff = BattleEffectManager.Get().SetParticleSystem(false, eff_name, position, behaviar.bodyLocalScale, 1.0f, true, true);
        if (eff != null) {
            eff.name = "REFLECTION_EFF";
            eff.parent = behaviar.cachedTransform;

            // Turned 180° when not facing forward.
            if (!bDirForward) {
                eff.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
            }
        }
    }

}
