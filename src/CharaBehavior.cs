/*
 * Runs one battle character: it scales outgoing hits by ability lists and statuses, applies
 * incoming damage and heals to HP, and drives per-frame movement, jumps, throws, mutation timers
 * and behavior selection. An attack flows from Attack through critical, skill and manager flag
 * passes, CharaStatus.CalcAttack, element resolution and the weapon bonus into the target's
 * private Attacked, whose returned damage then drives mutation, HP drain and power drain. Ability
 * lookups in Attack share one reusable list buffer, which each pass clears, fills and reads before
 * the next pass reuses it. _param must be assigned before Start, which reads it to create the
 * behavior list, and Update does nothing until Start has created _charaStatus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CharaBehavior : MonoBehaviour, ICharaMotionEvent
{
    /// <summary>
    /// Entry point for a hit. It counts the attack and records this attacker on the target, and
    /// only then builds the damage. The steps are critical multipliers, skill flag rolls, manager
    /// flags, the ability rate, counter scaling, CalcAttack, non-skill extra flags, the fire/ice
    /// conflict and the flat weapon attack. The target's Attacked applies the hit, and its result
    /// feeds the post-hit effects.
    /// </summary>
    public void Attack(eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag, Bullet bullet, bool bNoSkillShock, int target_num)
    {
        // A null target returns before incAttackNum and addAttackerList, so nothing is counted or
        // recorded for that call.
        if (target == null)
        {
            return;
        }

        _param.incAttackNum(damageType);
        // The attacker is recorded before any damage is worked out. Because of this, the Hunt
        // check later in this same call already counts this attacker, and the entry is refreshed
        // even when the target ends up taking 0 damage.
        target.addAttackerList(damageType, this);

        //クリティカル判定
        if (damageType == eDamageType.Critical)
        {
            // Base critical multiplier. Each HighCritical ability adds only its excess over this
            // base, so two abilities with param0 2.0 and 1.8 give 1.5 + 0.5 + 0.3 = 2.3 before the
            // ability and status rates are added.
            float total_rate = 1.5f;

            //ハイクリティカル
            {
                // sum collects each HighCritical ability's excess over the base, and flag collects
                // the OR of their flag bits.
                float sum = 0.0f;
                long flag = 0;
                // The shared buffer is cleared before every GetAbilityList call, so results from
                // an earlier ability type never mix into this list.
                _listSkillParameterListBuf.Clear();
                _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.HighCritical);
                // This list aliases the shared buffer, so it is only valid until the next Clear or
                // GetAbilityList call.
                List<skillParameter> criticalAbillityList = _listSkillParameterListBuf;
                // With no HighCritical abilities, sum stays 0 and attackFlag is unchanged, so only
                // the base, ability and status critical rates apply.
                if (criticalAbillityList.Count > 0)
                {
                    for (int i = 0; i < criticalAbillityList.Count; i++)
                    {
                        skillParameter sp = criticalAbillityList[i];
                        float param0 = sp.param0;
                        {
                            long val = sp.flag;
                            // The flags are combined with OR, so two abilities sharing a bit add
                            // nothing extra.
                            flag |= val;
                        }

                        sum += (param0 - 1.5f);
                    }
                    attackFlag = attackFlag | flag;
                }
                _listSkillParameterListBuf.Clear();

                // 加算分のダメージ照り増し値の総計
                // _param.CriticalOnAttackRate   クリティカルアビリティ照り増し                クリティカルダメージ増加
                // _charaStatus.charaStatus.supportCriticalDmgRate スキルによる照り増し値  (1.0f加算済)クリティカルダメージ減少
                float param_cr_dmg_rate   = _param.GetAbilityCriticalDmgRate(_type, target, false, damageType);
                // The status critical rate is added into the same multiplier as the ability
                // critical rate rather than applied as a separate factor.
                float status_cr_dmg_rate  = _charaStatus.GetSupportCriticalDmgRate2();
                // All critical terms are summed into one multiplier, not chained. For example, 100
                // damage with a total of 2.3 + 0.2 + 0.1 becomes floor(260) = 260.
                damage = Mathf.FloorToInt(damage * (total_rate + sum + param_cr_dmg_rate + status_cr_dmg_rate));
            }

            _listSkillParameterListBuf.Clear();
            // CriticalFlag abilities only run on critical hits and are read from the buffer right
            // after the HighCritical pass has cleared it.
            _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.CriticalFlag);
            List<skillParameter> Abillity_list = _listSkillParameterListBuf;
            for(int ite = 0; ite < Abillity_list.Count; ++ite)
            {
                skillParameter param = Abillity_list[ite];
                // Each CriticalFlag ability rolls independently. A param0 of 1 or more always
                // triggers and 0 or less almost never does, because Random.Range(0f, 1f) can
                // return both ends.
                if (UnityEngine.Random.Range(0f, 1f) <= param.param0)
                {
                    float attack_add = param.param1;
                    attackFlag = attackFlag | param.flag;
                    // Push power stacks per triggered ability. For example, two triggered
                    // abilities with param1 0.5 raise pushPower by 1.0.
                    pushPower += attack_add;
                }
            }
            _listSkillParameterListBuf.Clear();
        }

        // The ArtsFlag and ManaArtsFlag rolls for skill hits are skipped entirely while
        // isAbilityAttackFlagSkill_OW is true.
        if (damageType == eDamageType.Skill && !_param.isAbilityAttackFlagSkill_OW())
        {
            _listSkillParameterListBuf.Clear();
            _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.ArtsFlag);
            List<skillParameter> arts_list = _listSkillParameterListBuf;
            if (arts_list != null && arts_list.Count > 0)
            {
                for (int i = 0; i < arts_list.Count; i++)
                {
                    skillParameter sp = arts_list[i];
                    // Null entries are skipped. A non-null entry adds its flag bits and its param1
                    // push only when its roll succeeds.
                    if (sp != null && UnityEngine.Random.Range(0f, 1f) <= sp.param0)
                    {
                        float attack_add = sp.param1;
                        attackFlag = attackFlag | sp.flag;
                        pushPower += attack_add;
                    }
                }
            }
            _listSkillParameterListBuf.Clear();

            _listSkillParameterListBuf.Clear();
            _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.ManaArtsFlag);
            List<skillParameter> mana_arts_list = _listSkillParameterListBuf;
            if(mana_arts_list != null && mana_arts_list.Count > 0)
            {
                for (int i = 0; i < mana_arts_list.Count; i++)
                {
                    skillParameter sp = mana_arts_list[i];
                    if (sp != null)
                    {
                        // job comes from iParam0, and the required mana count is param2 truncated
                        // toward zero, so 2.9 becomes 2.
                        int job = sp.iParam0;
                        int mana_num = (int)sp.param2;
                        // A param3 of 0 selects isCurrentManaJob_or and any other value selects
                        // isCurrentManaJob_and. The mana condition is checked before the random
                        // roll, so no roll is spent when it fails.
                        bool is_and = (int)sp.param3 == 0 ? true : false;
                        // The mana gauge panel is fetched once per ManaArtsFlag entry and asked
                        // for the current mana state at the time of this hit.
                        PanelManaGage mana_panel = _interfaceManager.GetManaGagePanel();
                        bool is_mana = is_and ? mana_panel.isCurrentManaJob_or(job, mana_num) : mana_panel.isCurrentManaJob_and(job, mana_num);
                        if (is_mana && UnityEngine.Random.Range(0f, 1f) <= sp.param0)
                        {
                            float attack_add = sp.param1;
                            attackFlag = attackFlag | sp.flag;
                            pushPower += attack_add;
                        }
                    }
                }
            }
            _listSkillParameterListBuf.Clear();
        }

        // Manager-supplied flags are merged after the critical and skill flags. A zero result
        // leaves attackFlag unchanged.
        long AbilityAttackFlag = _playerManager.GetAbilityAttackFlag(_param, target, damageType);
        // The manager can set flags based on the target and damage type, and its result is ORed in
        // after all ability rolls of the critical and skill passes.
        if (AbilityAttackFlag != 0)
        {
            attackFlag |= AbilityAttackFlag;
        }

        // The normal ability rate multiplies whatever the critical pass produced. For example, 260
        // damage at a rate of 1.2 becomes floor(312.0) = 312.
        float abilityAtkRate = _param.GetAbilityAttack(_type, target, false, damageType);

        //ノーマルのアビリティ
        damage = Mathf.FloorToInt(damage * abilityAtkRate);

        //反撃の場合ダメージ半減
        if (_isCounterAttack)
        {
            // Counter scaling comes after the ability rate and before CalcAttack. CalcAttack can
            // still change the damage type, the damage and the flags by reference.
            damage = Mathf.FloorToInt(damage * _counterRate);
        }

        // CalcAttack may rewrite damageType. The critical and skill passes above saw the original
        // type, while the ExtraFlag, mutation and drain checks below see the rewritten one.
        _charaStatus.CalcAttack(ref damageType, ref damage, ref attackFlag, this, target);

        //スキル以外
        if (damageType != eDamageType.Skill)
        {
            //アビリティフラグ
            _listSkillParameterListBuf.Clear();
            // ExtraFlag abilities only add flag bits. Unlike the critical and arts rolls, they
            // never raise pushPower.
            _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.ExtraFlag);
            List<skillParameter> ExtraFlagList = _listSkillParameterListBuf;
            for(int ite = 0; ite < ExtraFlagList.Count; ++ite)
            {
                skillParameter param = ExtraFlagList[ite];
                if (UnityEngine.Random.Range(0f, 1f) <= param.param0)
                {
                    attackFlag |= param.flag;
                }
            }
            _listSkillParameterListBuf.Clear();
        }

        //火と氷とが両方ある場合は片方の効果を削る。
        //ALLも入れると判定が面倒なので、効果としてALLは使わないことで対応することにしました。
        if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.FIRE) &&
            Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.ICE))
        {
            // Only the weapon's own ICE bit decides which element survives, no matter which pass
            // set FIRE or ICE.
            if (Constants.GetAttackFlag(_param.weaponFlag, ATTACK_FLAG.ICE))
            {
                // When both elements end up set, the weapon's own element wins: an ice weapon
                // keeps ICE and drops FIRE, any other weapon keeps FIRE and drops ICE.
                attackFlag &= ~(1L << (int)ATTACK_FLAG.FIRE);
            }
            else
            {
                // The mask clears only the single ICE bit and leaves every other flag set.
                attackFlag &= ~(1L << (int)ATTACK_FLAG.ICE);
            }
        }

        // The weapon attack is added after counter scaling, so a counter halves the multiplied
        // damage but not the weapon bonus. For example, 312 × 0.5 = 156, plus a weapon attack of
        // 50, gives 206.
        int weaponAtk = _param.weaponAtk;
        // The weapon attack is a flat addition made after every multiplier.
        damage = damage + weaponAtk;
        // Everything after this point uses the damage the target reports as taken, not the damage
        // that was sent.
        int effectiveDamage = target.Attacked(damageType, this, damage, pushPower, attackFlag, bullet, bNoSkillShock, 0);
        // A negative effectiveDamage would wrap around when cast to uint.
        attackVal += (uint)effectiveDamage;

        //アビリティによる攻撃力
        if (_AbilityHuntTarget != null && _AbilityHuntTarget != _PreAbilityHuntTarget)
        {
            // Any existing power-up effect child is destroyed first, so at most one copy hangs
            // under this character. The replacement gets the same name so the next lookup finds
            // it.
            Transform effect = this.cachedTransform.FindChild("BtEffect_SP_PowerUp");

            if (effect != null)
            {
                Destroy(effect.gameObject);
                effect = null;
            }

            // The effect is placed at this character's position plus the ground effect offset and
            // sized to the body scale. It is then parented so it moves with the character.
            effect = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerUp", this.cachedTransform.position + GroundManager.GetOffsetEffect(), this.BodyTransform.localScale);
            if (effect != null)
            {
                effect.name = "BtEffect_SP_PowerUp";
                effect.parent = this.cachedTransform;
            }
        }

        //ダメージ値記録(miss含む)
        if(target._type == eCharaType.ENEMY)
        {
            // Mission damage is recorded only for hits on enemy-type targets, using the damage the
            // target reported.
            _battleManager.Mission_damageValue(effectiveDamage);
        }
        
        //ミュータント付与
        if(IsAvailableCopy()
            &&target._type == eCharaType.ENEMY && target.IsAlive() && damageType != eDamageType.Skill 
            && !target.isMutated() && !target.isMutating())
        {
            // The Mutate ability is read from the target. The target becomes a copy of this
            // attacker, with param1 to param4 passed as time, copyHP, reflectRate and duration.
            var copy_skill = target._param.GetAbility(ABILITY_TYPE.Mutate);

            if (copy_skill != null)
            {
                float time = copy_skill.param1;
                float copyHP = copy_skill.param2;
                float reflectRate = copy_skill.param3;
                float copyDuration = copy_skill.param4;
                //ミュータントアビリティ
                skillParameter AbilityValue = target._param.GetAbility(ABILITY_TYPE.MutateAutoskill);
                // setMutate also resets the target's HP to max(1, floor(hpMax × copyHP)). For
                // example, hpMax 1000 with copyHP 0.3 leaves the target at 300 HP.
                target.setMutate(this, time, copyHP, reflectRate, copyDuration, AbilityValue);
                dispExclamation();
            }
        }

        // 被攻撃ミュータント
        if (_type == eCharaType.ENEMY && target.IsAlive() && target.IsAvailableCopy() && !isMutated() && !isMutating())
        {
            // This reverse case needs this character to be an enemy type that is not mutating or
            // mutated, and needs the hit target to be alive and copyable.
            var attackmutate_skill = this._param.GetAbility(ABILITY_TYPE.AttackMutate);

            if (attackmutate_skill != null)
            {
                int conditionType = (int)attackmutate_skill.param5;
                bool isAllow = false;

                // param5 sets which hits allow a reverse mutation: 0 for non-skill hits only, 1
                // for skill hits only, 2 for both. Any other value never allows it.
                if (damageType == eDamageType.Skill)
                {
                    if (conditionType == 1 || conditionType == 2)
                    {
                        isAllow = true;
                    }
                }
                if (damageType != eDamageType.Skill)
                {
                    if (conditionType == 0 || conditionType == 2)
                    {
                        isAllow = true;
                    }
                }

                if (isAllow)
                {
                    float time =         attackmutate_skill.param1;
                    float copyHP =       attackmutate_skill.param2;
                    float reflectRate =  attackmutate_skill.param3;
                    float copyDuration = attackmutate_skill.param4;
                    skillParameter AbilityValue = this._param.GetAbility(ABILITY_TYPE.MutateAutoskill);
                    // Here this enemy is the one being mutated, copying the target that was hit.
                    // The homing effect then flies from the target back to this character.
                    setMutate(target, time, copyHP, reflectRate, copyDuration, AbilityValue);
                    target.dispExclamation();

                    // The homing effect is spawned at the target's position with unit scale.
                    Transform effect = BattleEffectManager.Get().SetParticleSystem(true, "Prefab/BtEffect_SP_MagicHoming_Nml2", target.cachedTransform.position, Vector3.one, false, false);
                    if(effect != null)
                    {
                        HomingEffect homingEffect = effect.gameObject.AddComponent<HomingEffect>();

                        homingEffect.InitializeTime
                        (
                            null,
                            null,
                            this,
                            0.45f, // time
                            0f // speed
                        );
                    }
                }
            }
        }

        //吸収
        int stealValue = 0;

        // StealHP drain runs for every damage type and every hit, including hits reported as 0
        // damage, which then drain nothing.
        _listSkillParameterListBuf.Clear();
        _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.StealHP);
        List<skillParameter> listStealHP = _listSkillParameterListBuf;
        for (int i = 0; i < listStealHP.Count; i++)
        {
            skillParameter stealHPAbillity = listStealHP[i];
            // StealHP takes its normal, critical and skill rates from param0, param1 and param2 in
            // that order. Hunt takes them from param5, param6 and param7.
            float param0 = stealHPAbillity.param0;
            float param1 = stealHPAbillity.param1;
            float param2 = stealHPAbillity.param2;
            // Each ability's drain is floored on its own before summing. For example, two
            // abilities with a 0.05 rate on 99 damage give 4 + 4 = 8, not floor(9.9) = 9.
            stealValue += Attake_StealHp(stealHPAbillity, target, damageType, effectiveDamage, param2, param1, param0);
        }
        _listSkillParameterListBuf.Clear();

        //対象指定HP吸収
        _listSkillParameterListBuf.Clear();
        _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.Hunt);
        List<skillParameter> listHunt = _listSkillParameterListBuf;
        for (int i = 0; i < listHunt.Count; i++)
        {
            skillParameter huntabillity = listHunt[i];
            int huntType = huntabillity.iParam0;
            // huntNum is param0 truncated toward zero, and huntType is matched against the job
            // types stored in the target's attacker records.
            int huntNum = (int)huntabillity.param0;

            // Hunt drain applies only once the target has been attacked at least huntNum times by
            // the given hunt type.
            int huntCount = target.countHuntAttacked(huntType);
            // countHuntAttacked counts attacker entries whose recorded job equals huntType. Each
            // attacker has at most one entry, so this is a number of distinct attackers, not of
            // hits.
            if (huntCount >= huntNum)
            {
                stealValue += Attake_StealHp(huntabillity, target, damageType, effectiveDamage, huntabillity.param7, huntabillity.param6, huntabillity.param5);
            }
        }
        _listSkillParameterListBuf.Clear();

        // Drain from every StealHP and Hunt ability is totalled into a single heal. A total of
        // zero or less heals nothing.
        if (stealValue > 0)
        {
            // The drain goes through Heal with this character as healer. Heal cut blocks it, and
            // heal reverse turns it into damage to this character.
            Heal(stealValue, 0, 0.0f, false, this, eDamageType.Normal);
        }

        // The power drain runs only when the hit actually landed damage.
        if (effectiveDamage > 0)
        {
            // The buffer is cleared so the power drain call starts from an empty shared list.
            _listSkillParameterListBuf.Clear();
            _param.OnAttackAbilityPowerDrain(target, damageType);
        }

    }

    /// <summary>
    /// Picks one rate by damage type and floors rate × dmg. For example, a 0.15 rate on 99 damage
    /// steals 14. Counter and other types use the normal rate.
    /// </summary>
    private int Attake_StealHp(skillParameter skillParam, CharaBehavior target, eDamageType damageType, int dmg, float skillStealRate, float criticalStealRate, float normalStealRate)
    {
        int StealHp = 0;
        if (damageType == eDamageType.Skill)
        {
            // Skill hits use only the skill rate. For example, a skill rate of 0.2 on 150 damage
            // drains floor(30.0) = 30.
            StealHp += Mathf.FloorToInt(skillStealRate * dmg);
        }
        else if (damageType == eDamageType.Critical)
        {
            StealHp += Mathf.FloorToInt(criticalStealRate * dmg);
        }
        else
        {
            StealHp += Mathf.FloorToInt(normalStealRate * dmg);
        }
        
        return StealHp;
    }

    // スキルのように直接叩き込む場合
    public static void AttackOther(eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag)
    {
        // A direct hit with no attacker. It skips attack counting, attacker records, all ability
        // multipliers, the weapon bonus and drain, and passes a null attacker into the target's
        // status calculations.
        target.Attacked
        (
            damageType,
            null,
            damage,
            pushPower,
            attackFlag,
            0
        );
    }

    /// <summary>
    /// Same direct path, but forwards the caller's effDmgFlag instead of 0.
    /// </summary>
    public static void AttackOther(eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag, int effDmgFlag)
    {
        target.Attacked
        (
            damageType,
            null,
            damage,
            pushPower,
            attackFlag,
            effDmgFlag
        );
    }

    /// <summary>
    /// Only Normal, Critical, Skill and Counter hits are tracked. Each attacker appears in the list
    /// at most once: a repeat hit resets that attacker's timer instead of adding a new entry.
    /// </summary>
    private void addAttackerList(eDamageType damageType, CharaBehavior attacker)
    {
        // A null attacker, as used by AttackOther, is never recorded.
        if (attacker != null)
        {

            if (damageType == eDamageType.Normal ||
                damageType == eDamageType.Critical ||
                damageType == eDamageType.Skill ||
                damageType == eDamageType.Counter
                )

            {
                // すでにいたら、時刻をリフレッシュする or listからremoveして今入れる。
                cAttackedData attackerBuf = null;

                // Linear search by reference. The first matching entry is reused and the search
                // stops there.
                for (var current = _attackerList.First; null != current; current = current.Next)
                {
                    var item = current.Value;

                    if (item._attacker == attacker)
                    {
                        // Resetting _time to 0 restarts the age that UpdateSub adds to every
                        // frame.
                        item._time = 0f;
                        attackerBuf = item;
                        break;
                    }
                }

                if (attackerBuf == null)
                {
                    attackerBuf = new cAttackedData();
                    attackerBuf._attacker = attacker;
                    attackerBuf._time = 0f;
                    // The job type is captured only when the entry is created and is not refreshed
                    // on later hits.
                    attackerBuf._jobType = attacker._param.jobType;
                    // New entries go to the end, so the list keeps attackers in order of their
                    // first recorded hit.
                    _attackerList.AddLast(attackerBuf);
                }
            }
        }
    }

    // 基本的に他Chara、及びオブジェクト以外(マジックブレット,Drain等)から利用されるAttacked
    private int Attacked(eDamageType damageType, CharaBehavior attacker, int damage, float pushPower, long attackFlag, int effDmgFlag)
    {
        // Forwards with no bullet and with skill shock allowed.
        int effectiveDamage = Attacked(damageType, attacker, damage, pushPower, attackFlag, null, false, effDmgFlag);
        return effectiveDamage;
    }

    /// <summary>
    /// Must be set before Start runs, because Start reads bodyRadius, moveType and battleType from
    /// it, and IsAlive treats a null value as dead.
    /// </summary>
    internal BattleParam _param;                        //!< キャラのパラメータ
    internal eCharaType _type;                          //!< 味方か敵か
    internal CharaStatus _charaStatus;                  //!< 状態異常・支援などのステータス
    internal int _index;                                //!< 味方・敵の通し番号
    /// <summary>
    /// Adds up the damage that targets reported taking from this character's Attack calls.
    /// </summary>
    internal uint attackVal;                            //!< 与えたダメージの合計
    private BattleManager _battleManager;
    private PlayerManager _playerManager;
    private GroundManager _groundManager;
    private InterfaceManager _interfaceManager;
    /// <summary>
    /// The one list reused by every ability lookup in Attack. Any list variable taken from it stays
    /// valid only until the next Clear or GetAbilityList call.
    /// </summary>
    private readonly List<skillParameter> _listSkillParameterListBuf = new List<skillParameter>();
    /// <summary>
    /// Filled by addAttackerList, aged by UpdateSub and read by countHuntAttacked.
    /// </summary>
    private readonly LinkedList<cAttackedData> _attackerList = new LinkedList<cAttackedData>();
    private bool _isCounterAttack;                      //!< 反撃中か
    /// <summary>
    /// Applied in Attack only while _isCounterAttack is true. For example, 300 damage becomes
    /// floor(150.0) = 150.
    /// </summary>
    private float _counterRate = 0.5f;                  //!< 反撃時のダメージ倍率
    private CharaBehavior _AbilityHuntTarget;           //!< ハントアビリティの対象
    private CharaBehavior _PreAbilityHuntTarget;        //!< 前回のハントアビリティの対象

    //! 自分を攻撃したキャラの記録
    private class cAttackedData
    {
        internal CharaBehavior _attacker;
        /// <summary>
        /// Seconds since this attacker's last recorded hit. It is reset on each hit and increased
        /// every UpdateSub.
        /// </summary>
        internal float _time;
        internal JOB_TYPE _jobType;
    }

    /// <summary>
    /// Returns the component's transform on every access rather than a stored copy.
    /// </summary>
    internal Transform cachedTransform { get { return transform; } }

    internal StatusGage _statusGage;                    //!< 頭上のステータス表示
    internal CharaMarker _marker;                       //!< 足元のマーカー
    /// <summary>
    /// UpdateNearEnemyListF replaces this list wholesale with the manager's result.
    /// </summary>
    internal List<chUtils.Pair<CharaBehavior, float>> _nearEnemyList = new List<chUtils.Pair<CharaBehavior, float>>();	//!< 近い敵(近い順)
    internal Vector3 _moveTarget;                       //!< 移動目標
    internal Vector3 _returnTarget;                     //!< 戻る位置
    internal CharaBehavior _enemyTarget;                //!< 指定された攻撃対象
    internal CharaBehavior _enemyTargetSub;             //!< 指定された攻撃対象(補助)
    internal CharaBehavior _attackTarget;               //!< 直前の攻撃対象
    internal bool _isActive = true;                     //!< 戦場に出ているか(控えは false)
    internal bool _isVisible = true;                    //!< 表示中か
    internal bool _isLastNormalAttack;                  //!< 直前の攻撃が通常攻撃か
    internal bool _isMoveReq;                           //!< 移動のリクエスト
    internal bool _isCounterReq;                        //!< 反撃のリクエスト
    internal bool _isDownReq;                           //!< ダウン中
    internal bool _isMoveManaBreak;                     //!< マナブレイクへの移動中
    internal bool _berserk;                             //!< 暴走中
    internal bool _skillRequest;                        //!< スキル発動のリクエスト
    internal bool _skillUsedExRes;                      //!< スキルに追加リソースを使ったか
    internal bool _bNearBullet;                         //!< 近くに弾があるか
    internal float _fNearBulletLen;                     //!< 近くの弾までの距離
    internal float _skillChainRate = 1.0f;              //!< スキルチェインの倍率
    internal float _walkTime;                           //!< この時刻まで歩かない
    internal float _actionTime;                         //!< この時刻まで次の行動をしない
    internal float _behaviorTime;                       //!< 今の振舞いを始めた時刻
    internal float _bodySphereColliderRadius;           //!< 体のコライダーの元の半径
    internal SphereCollider sphereCollider;             //!< 体の当たり判定
    internal Vector3 _bodyLocalPosition;                //!< 体の元のローカル位置
    internal string _damageSE;                          //!< 被ダメージSE
    internal eCharaState _state = eCharaState.None;     //!< 今の状態
    /// <summary>
    /// Set by reqState and applied by Update after UpdateSub, so the change takes effect one Update
    /// later.
    /// </summary>
    private eCharaState _reqState = eCharaState.None;   //!< 次のフレームに移る状態
    internal AnimationState _animState;                 //!< 再生中のモーション
    private string _animName;                           //!< 再生中のモーションの名前
    internal Animation charaAnim;                       //!< モデルのアニメーション
    internal bhSkillUtil skillUtil;                     //!< 実行中のスキル
    internal BitBulletCtrl BitBulletCtrl;               //!< 周りを回るビット
    internal bool isSkillAction;                        //!< スキル実行中か
    internal bool isSkillAccumulate;                    //!< スキルの溜め中か
    internal bool isGutsInvincibility;                  //!< 根性で無敵中か
    internal int SuperArmorDamage;                      //!< スーパーアーマー中に受けたダメージ
    private sJumpWork _jumpWork;
    private sMutateWork _mutateWork;
    private sResurrectWork _resurrectWork;
    private sShadowImageWork _shadowImageWork;
    private sThrownWork _thrownWork;
    private readonly cPCommandParam _pCommandParam = new cPCommandParam();
    private readonly List<TouchPanelCallbackData> _listTouchPanelCallback = new List<TouchPanelCallbackData>();
    private readonly List<BulletSpiralLaser> _listBulletSpiralLaser = new List<BulletSpiralLaser>();
    private readonly List<baseBehavior> _behaviorList = new List<baseBehavior>();
    /// <summary>
    /// Indexed by eCharaDispBodyType. Lower indices take priority in SetEnableDispBodyType.
    /// </summary>
    private readonly Transform[] _dispBodies = new Transform[(int)eCharaDispBodyType.Num];
    private readonly bool[] _enableDispBody = new bool[(int)eCharaDispBodyType.Num];

    /// <summary>
    /// Falls back to unit scale when no body transform is known.
    /// </summary>
    internal Vector3 bodyLocalScale { get { return BodyTransform != null ? BodyTransform.localScale : Vector3.one; } }
    //! キャラに付いている照準("Scope")。なければキャラ自身
    internal Transform ScopeObject
    {
        get
        {
            // Uses the child named Scope when one exists and otherwise the character's root
            // transform.
            Transform scope = cachedTransform.FindChild("Scope");
            return (scope != null) ? scope : cachedTransform;
        }
    }
    //! 地面からの高さ
    internal float JumpHeight { get { return cachedTransform.position.y; } }

    internal bool charaAnimationEnable
    {
        // Reports enabled when there is no Animation component. The setter does nothing in that
        // case.
        get { return charaAnim == null || charaAnim.enabled; }
        set { if (charaAnim != null) { charaAnim.enabled = value; } }
    }

    void Awake()
    {
        _battleManager = BattleManager.Get();
        _playerManager = PlayerManager.Get();
        _groundManager = GroundManager.Get();
        _interfaceManager = InterfaceManager.Get();
        charaAnim = GetComponentInChildren<Animation>();
        sphereCollider = GetComponentInChildren<SphereCollider>();
        // With no body already assigned, the first child is used, or the root when there are no
        // children. Its local position is saved so later bodies made by initializeBody start at
        // the same offset.
        if (BodyTransform == null) { BodyTransform = cachedTransform.childCount > 0 ? cachedTransform.GetChild(0) : cachedTransform; }
        _bodyLocalPosition = BodyTransform.localPosition;
        _dispBodies[(int)eCharaDispBodyType.Default] = BodyTransform;
    }

    void Start()
    {
        // Creating _charaStatus here is what allows Update to run, since Update returns early
        // while it is null.
        _charaStatus = new CharaStatus(this);
        _moveTarget = _returnTarget = cachedTransform.position;
        charaMat = GetComponentInChildren<CharaMaterial>();
        if (charaMat != null) { charaMat.InitDirection(_type); }
        _marker = gameObject.AddComponent<CharaMarker>();
        _statusGage = InterfaceManager.CreateStatusGage();
        _statusGage.transform.parent = cachedTransform;
        _bodySphereColliderRadius = _param.bodyRadius;
        sBehaviorMode[] modes = Constants._BehaviorModeArray;
        for (int i = 0; i < modes.Length; i++)
        {
            // Only the first entry matching this character's type, move type and battle type is
            // used, because of the break. Its mode order becomes the priority order Update
            // searches.
            if (modes[i]._charaType == _type && modes[i]._moveType == _param.moveType && modes[i]._battleType == _param.battleType)
            {
                for (int m = 0; m < modes[i]._modeArray.Length; m++)
                {
                    baseBehavior bh = createBehavior(modes[i]._modeArray[m]);
                    // Modes that createBehavior does not know return null and are left out of the
                    // list.
                    if (bh != null) { _behaviorList.Add(bh); }
                }
                break;
            }
        }
        // Entering Wait also plays its motion through SetState.
        SetState(eCharaState.Wait);
    }

    //! 振舞いの種類から振舞いを作る(この版にない振舞いは null)
    private baseBehavior createBehavior(eBehaviorMode mode)
    {
        // Each case builds a new behavior bound to this character. Unlisted modes give null, which
        // callers must handle.
        switch (mode)
        {
        case eBehaviorMode.Skill: return new bhSkill(this);
        case eBehaviorMode.MoveToPlayer: return new bhMoveToPlayer(this);
        case eBehaviorMode.MoveAlone: return new bhMoveAlone(this);
        case eBehaviorMode.MoveWrap: return new bhMoveWrap(this);
        case eBehaviorMode.MoveWeak: return new bhMoveWeak(this);
        case eBehaviorMode.MoveGuard: return new bhMoveGuard(this);
        case eBehaviorMode.MoveAvoid2: return new bhMoveAvoid2(this);
        case eBehaviorMode.SaveField: return new bhSaveField(this);
        case eBehaviorMode.SearchLine: return new bhSearchLine(this);
        case eBehaviorMode.JumpAttack: return new bhJumpAttack(this);
        case eBehaviorMode.JumpSkip: return new bhJumpSkip(this);
        case eBehaviorMode.ManaBreak: return new bhManaBreak(this);
        case eBehaviorMode.MoveToTarget: return new bhMoveToTarget(this);
        case eBehaviorMode.MoveToEnemy: return new bhMoveToEnemy(this);
        case eBehaviorMode.MoveAvoid: return new bhMoveAvoid(this);
        case eBehaviorMode.AttackNear: return new bhAttackNear(this);
        case eBehaviorMode.AttackLine: return new bhAttackLine(this);
        case eBehaviorMode.AttackDragon: return new bhAttackDragon(this);
        case eBehaviorMode.Heal: return new bhHeal(this);
        case eBehaviorMode.Explosion: return new bhExplosion(this);
        case eBehaviorMode.Wait: return new bhWait(this);
        case eBehaviorMode.Mutate: return new bhMutate(this);
        case eBehaviorMode.ExAttack: return new bhExAttack(this);
        case eBehaviorMode.exResult: return new exResult(this);
        default: return null;
        }
    }

    void Update()
    {
        // Inactive characters skip everything, including status timers, attacker aging, jumps and
        // mutation.
        if (_charaStatus == null || !_isActive) { return; }
        UpdateSub();
        if (_reqState != eCharaState.None)
        {
            SetState(_reqState);
            _reqState = eCharaState.None;
        }
        float delta_time = BattleManager.GetDeltaTime();
        updateJump(delta_time);
        updateThrown(delta_time);
        updateMutate(delta_time);
        // The count only advances while the shadow image is on, because of the && short-circuit.
        // It ends once the accumulated time reaches _fTime.
        if (_shadowImageWork._bShadowImage && (_shadowImageWork._fTimeCount += delta_time) >= _shadowImageWork._fTime) { endShadowImage(); }
        if (charaMotionEvent != null && _animState != null) { charaMotionEvent.Update(_animState.time); }
        // Jump, throw and mutation timers above still run for dead characters and outside the
        // Battle sequence. Only the down handling and the behavior logic below are skipped.
        if (!IsAlive() || _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle || _charaStatus.isStop()) { return; }

        // ダウン中は _downTime が尽きるまで動かない
        if (_isDownReq)
        {
            if (_state != eCharaState.Stun) { SetState(eCharaState.Stun); }
            // The down timer drains by frame time. For example, 1.0 second at 0.02 per frame lasts
            // 50 frames before returning to Wait.
            _charaStatus._downTime -= delta_time;
            if (_charaStatus._downTime > 0.0f) { return; }
            _isDownReq = false;
            SetState(eCharaState.Wait);
        }

        // 実行中の振舞いを続け、終わったら入れる振舞いを前から探す
        if (_behavior != null && _behavior.Execute())
        {
            // A true result from Execute means the behavior has finished, so it is finalised and
            // dropped before a new one is chosen.
            _behavior.finishTask();
            _behavior = null;
        }
        // A pending skill request can replace a running non-skill behavior, but only if its
        // Interrupted call returns true. Interrupted is not called when the first two conditions
        // fail.
        if (_behavior == null || (_skillRequest && _behavior.mode != eBehaviorMode.Skill && _behavior.Interrupted()))
        {
            _behavior = null;
            // The first behavior whose CheckEntry succeeds wins, so the order from Start decides
            // priority. If none succeeds, _behavior stays null until the next frame.
            for (int i = 0; i < _behaviorList.Count; i++)
            {
                if (_behaviorList[i].CheckEntry())
                {
                    _behavior = _behaviorList[i];
                    _behaviorTime = _battleManager.GetBattleTime();
                    break;
                }
            }
        }
    }

    //! ステータスの時間経過と、攻撃してきたキャラの記録の経過時間
    internal void UpdateSub()
    {
        // Status parameters are updated before attacker ages, so status logic in the same frame
        // sees the previous ages.
        _charaStatus.UpdateParameter();
        _charaStatus.UpdateParameterFrame();
        float delta_time = BattleManager.GetDeltaTime();
        for (var current = _attackerList.First; null != current; current = current.Next)
        {
            current.Value._time += delta_time;
        }
    }

    internal bool IsAlive()
    {
        return _param != null && _param.hp > 0;
    }

    //! 攻撃を受ける。防御と状態で減らしたダメージを HP から引き、受けたダメージを返す
    private int Attacked(eDamageType damageType, CharaBehavior attacker, int damage, float pushPower, long attackFlag, Bullet bullet, bool bNoSkillShock, int effDmgFlag)
    {
        // Dead targets, targets still inside a jump's no-damage window and guts-invincible targets
        // take nothing and report 0. Attack then drains nothing and skips the power drain for that
        // hit.
        if (!IsAlive() || _jumpWork._nNoDamage > 0.0f || isGutsInvincibility)
        {
            return 0;
        }
        long resistFlag = 0;
        float dmgRate = 1.0f;
        float dmgRate2 = 1.0f;
        long defenseFlag = 0;
        int defenseValue = 0;
        _charaStatus.CalcAttackedPre(ref damage, ref attackFlag, ref resistFlag, ref dmgRate, ref dmgRate2, ref defenseFlag, ref defenseValue, damageType, attacker, this);
        // Both rates multiply before a single floor. For example, 362 × 0.8 × 0.9 = 260.64 becomes
        // 260.
        damage = Mathf.FloorToInt(damage * dmgRate * dmgRate2);
        // Super armor damage adds up the full damage while a skill runs, even the part beyond
        // remaining HP.
        if (isSkillAction) { SuperArmorDamage += damage; }
        // HP stops at 0, but the full damage is still returned. For example, 100 HP hit for 260
        // drops to 0 and reports 260.
        _param.hp = Mathf.Max(0, _param.hp - damage);
        _charaStatus.CalcAttackedPost(damage, pushPower, attackFlag, resistFlag, isSkillAction, attacker, damageType);
        if (_statusGage != null && damage > 0) { _statusGage.AddTextDamage(damage, (damageType == eDamageType.Critical) ? Color.yellow : Color.white); }
        if (!IsAlive())
        {
            // The early return above means only the hit that takes HP to 0 runs the kill handling,
            // and later hits on a dead character return 0.
            SetState(eCharaState.Dead);
            _playerManager.checkKillPartyAbility(attacker, this);
        }
        return damage;
    }

    public void Attack(eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag)
    {
        // Convenience overload with no bullet, skill shock allowed and a target_num of 0.
        Attack(damageType, target, damage, pushPower, attackFlag, null, false, 0);
    }

    public void Attack(eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag, Bullet bullet)
    {
        Attack(damageType, target, damage, pushPower, attackFlag, bullet, false, 0);
    }

    //! 回復する。回復反転中はダメージになり、回復カット中は回復しない
    internal void Heal(int value, long healFlag, float healRegistTime, bool bSkill, CharaBehavior healer, eDamageType damageType)
    {
        // Dead characters cannot be healed, so a reversed heal cannot hit them either.
        if (!IsAlive()) { return; }
        _charaStatus.CalcHeal(healFlag, healRegistTime);
        if (_charaStatus.isHealCut()) { return; }
        // Under heal reverse the value is negated and then clamped to 0..hpMax. For example, 50 HP
        // receiving a reversed 80 heal drops to 0 and enters Dead.
        if (_charaStatus.isHealReverse()) { value = -value; }
        _param.hp = Mathf.Clamp(_param.hp + value, 0, _param.hpMax);
        // Positive heals show in green. Reversed heals show their absolute value in white.
        if (_statusGage != null && value != 0) { _statusGage.AddTextDamage(Mathf.Abs(value), (value > 0) ? Color.green : Color.white); }
        if (!IsAlive()) { SetState(eCharaState.Dead); }
    }

    //! ハントの職業 huntType で自分を攻撃したキャラの数
    internal int countHuntAttacked(int huntType)
    {
        int count = 0;
        for (var current = _attackerList.First; null != current; current = current.Next)
        {
            // Matches the job type stored when the attacker was first recorded, not the attacker's
            // current job.
            if ((int)current.Value._jobType == huntType) { count++; }
        }
        return count;
    }

    //! ミラー(コピー)できるキャラか
    internal bool IsAvailableCopy()
    {
        // Requires being alive and not carrying the NOTCOPY action flag in Aparam.
        return IsAlive() && !Constants.GetActionFlag(_param.Aparam, ACTION_FLAG.NOTCOPY);
    }

    //! ウェーブ終了時の自分への回復(Wave中回復と友情属性の回復、最大HPの param0 倍)
    internal void ExecWaveBonus()
    {
        // WaveHeal and ArtsHealFlag abilities each heal separately. For example, hpMax 1000 with
        // param0 0.1 heals (int)100.0 = 100 per ability, truncated toward zero.
        List<skillParameter> list = _param.GetAbilityList(ABILITY_TYPE.WaveHeal);
        list.AddRange(_param.GetAbilityList(ABILITY_TYPE.ArtsHealFlag));
        for (int i = 0; i < list.Count; i++)
        {
            Heal((int)(_param.hpMax * list[i].param0), 0, 0.0f, false, this, eDamageType.Normal);
        }
    }

    //! ----- 状態とモーション -----

    internal static string getCharaMotionStateName(eCharaMotionState state)
    {
        // The motion name is the enum member's text.
        return state.ToString();
    }

    internal static string GetSkillVoiceName(charaParameter param, BattleBossPattern pattern)
    {
        return param.SkillVoice;
    }

    internal eCharaState GetState() { return _state; }

    //! 状態を変え、その状態のモーションを再生する
    internal void SetState(eCharaState state)
    {
        // Plays the state's first motion with a 0.1 second cross-fade.
        SetState(state, 0, 0.1f);
    }

    //! motionNo が1以上なら、その状態の別のモーション(atk2 のような2つ目以降)を fadeTime 秒で切り替えて再生する
    internal void SetState(eCharaState state, int motionNo, float fadeTime)
    {
        _state = state;
        // Enum.Parse throws ArgumentException if eCharaMotionState has no member named Motion plus
        // the state name.
        string motionName = getCharaMotionStateName((eCharaMotionState)Enum.Parse(typeof(eCharaMotionState), "Motion" + state));
        // A motionNo of 1 appends "2" to the name, 2 appends "3", and 0 or less uses the base
        // name.
        playMotion((motionNo > 0) ? motionName + (motionNo + 1) : motionName, fadeTime);
    }

    //! 次のフレームで状態を変える
    internal void reqState(eCharaState state) { _reqState = state; }

    //! 名前で指定したモーションを再生する状態
    internal void SetExtraState(string motionName, float fadeTime)
    {
        // Extra marks a state driven by an arbitrary motion name rather than a mapped state.
        _state = eCharaState.Extra;
        playMotion(motionName, fadeTime);
    }

    private void playMotion(string motionName, float fadeTime)
    {
        // Without an Animation the state still changes, but _animState and _animName keep their
        // previous values.
        if (charaAnim == null) { return; }
        charaAnim.CrossFade(motionName, fadeTime);
        _animState = charaAnim[motionName];
        _animName = motionName;
    }

    internal bool isStatePlaying(eCharaState state)
    {
        // True only while the state matches and the last motion started through playMotion is
        // still playing.
        return _state == state && isMotionPlaying(_animName);
    }

    internal bool isMotionPlaying(string motionName)
    {
        return charaAnim != null && charaAnim.IsPlaying(motionName);
    }

    internal eBehaviorMode GetBehaviorMode()
    {
        // Base stands for having no current behavior.
        return (_behavior != null) ? _behavior.mode : eBehaviorMode.Base;
    }

    //! 特別な振舞い(登場・結果など)に切り替える。この版にない振舞いなら今の振舞いを止めるだけ
    internal baseBehavior SetExBehaviorMode(eBehaviorMode mode)
    {
        // The current behavior is interrupted and its return value ignored. An unknown mode leaves
        // _behavior null, and Update later picks from the normal list.
        if (_behavior != null) { _behavior.Interrupted(); }
        _behavior = createBehavior(mode);
        _behaviorTime = _battleManager.GetBattleTime();
        return _behavior;
    }

    internal void SetActive(bool flag)
    {
        // The foot marker's visibility follows the active flag.
        _isActive = flag;
        if (_marker != null) { _marker.SetVisible(flag); }
    }

    internal void SetVisible(bool flag)
    {
        _isVisible = flag;
        // Every renderer under this character is toggled, which includes child effects parented to
        // it.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++) { renderers[i].enabled = flag; }
    }

    //! 表示する体の種類を切り替える(骨 > 変身 > 変異 > 通常の順に優先)
    internal void SetEnableDispBodyType(eCharaDispBodyType type, bool enable)
    {
        // Default is forced on each call so there is always a fallback body.
        _enableDispBody[(int)type] = enable;
        _enableDispBody[(int)eCharaDispBodyType.Default] = true;
        bool shown = false;
        for (int i = 0; i < (int)eCharaDispBodyType.Num; i++)
        {
            // The lowest-index body that is both enabled and present is shown and all others are
            // hidden. For example, with Default and Mutate enabled, whichever has the lower index
            // is shown.
            bool show = !shown && _enableDispBody[i] && _dispBodies[i] != null;
            if (_dispBodies[i] != null) { _dispBodies[i].gameObject.SetActive(show); }
            shown |= show;
        }
    }

    internal void initializeBoneBody() { initializeBody(eCharaDispBodyType.Bone, "Bone"); }

    internal void initializeChangeFormBody(string modelName, int motionId) { initializeBody(eCharaDispBodyType.ChangeForm, modelName); }

    private void initializeBody(eCharaDispBodyType type, string modelName)
    {
        // A body with the same name is reused. Otherwise the old one is destroyed and an empty,
        // inactive object is created at the saved body offset.
        if (_dispBodies[(int)type] != null && _dispBodies[(int)type].name == modelName) { return; }
        if (_dispBodies[(int)type] != null) { Destroy(_dispBodies[(int)type].gameObject); }
        Transform body = new GameObject(modelName).transform;
        body.parent = cachedTransform;
        body.localPosition = _bodyLocalPosition;
        body.localScale = Vector3.one;
        body.gameObject.SetActive(false);
        _dispBodies[(int)type] = body;
    }

    //! ----- 行動の要求と時間 -----

    internal void RequestSkill(float chainRate, bool isUsedExRes)
    {
        // Stored here and acted on by Update, where a skill request can interrupt a non-skill
        // behavior.
        _skillRequest = true;
        _skillChainRate = chainRate;
        _skillUsedExRes = isUsedExRes;
    }

    //! 新しく発動したスキルに、Chainループ率増加(param0)を足す
    internal void execSkill_ability()
    {
        List<skillParameter> list = _param.GetAbilityList(ABILITY_TYPE.ExtraChainRate);
        // Each ExtraChainRate ability adds its param0. For example, 1.0 with abilities of 0.2 and
        // 0.1 gives 1.3.
        for (int i = 0; i < list.Count; i++) { _skillChainRate += list[i].param0; }
    }

    internal void RequestMoveTarget(Vector3 pos, bool bReturn = true, bool bNow = false)
    {
        _moveTarget = pos;
        // With bReturn false, only the move target changes and the return position is kept.
        if (bReturn) { _returnTarget = pos; }
        _isMoveReq = true;
        // bNow moves at once by calling MoveTo with warp, so the character is placed on pos at
        // once (clamped to the ground).
        if (bNow) { MoveTo(pos, true); }
    }

    internal void RequestEnemyTarget(CharaBehavior target, bool bMain, bool bSub)
    {
        // Main and sub targets are set independently, so both flags can assign the same character.
        if (bMain) { _enemyTarget = target; }
        if (bSub) { _enemyTargetSub = target; }
    }

    //! 次の攻撃まで time 待つ(delay はそれに足す回数分の待ち)
    internal void ResetActionTime(float time, int delay)
    {
        // The wait is multiplied by 1 + delay. For example, time 2 with delay 1 sets the next
        // action 4 seconds from now.
        _actionTime = _battleManager.GetBattleTime() + time * (1 + delay);
    }

    internal void SetActionTime(float time)
    {
        _actionTime = _battleManager.GetBattleTime() + time;
    }

    //! 戻る位置を今の位置にする
    internal void ResetReturnTime()
    {
        _returnTarget = cachedTransform.position;
    }

    internal cPCommandParam getPCommandParamWork() { return _pCommandParam; }

    internal void deleteAllListener(eTouchPanelCallbackType type)
    {
        // Removes every registered callback of that type and keeps the others.
        _listTouchPanelCallback.RemoveAll(data => data._type == type);
    }

    //! ----- 索敵 -----

    private eCharaType enemyType { get { return (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER; } }

    //! range 以内の敵を近い順に _nearEnemyList に入れる
    internal void UpdateNearEnemyListF(float range)
    {
        // The list is replaced by the manager's result for the opposite side within range.
        _nearEnemyList = _battleManager.FindNear(this, enemyType, range);
    }

    //! pos から攻撃半径以内の敵を list に足す
    internal void UpdateNearEnemyListF2(List<chUtils.Pair<CharaBehavior, float>> list, Vector3 pos)
    {
        // Appends to the caller's list without clearing it, using the scaled attack radius around
        // pos.
        list.AddRange(_battleManager.FindNearPosition(this, enemyType, pos, _param.attackRadius * _param.statusAtkRadius));
    }

    //! 攻撃半径以内でいちばん近い敵
    internal CharaBehavior GetNearEnemy()
    {
        // The radius is attackRadius × statusAtkRadius, and the first entry is the nearest enemy
        // found.
        UpdateNearEnemyListF(_param.attackRadius * _param.statusAtkRadius);
        return (_nearEnemyList.Count > 0) ? _nearEnemyList[0].Chara : null;
    }

    //! target が攻撃半径の rate 倍以内にいれば target
    internal CharaBehavior GetNearEnemy(CharaBehavior target, float rate)
    {
        // Searches the target's own side within the rate-scaled radius and returns the target only
        // if it appears in the results.
        if (target == null || !target.IsAlive()) { return null; }
        List<chUtils.Pair<CharaBehavior, float>> list = _battleManager.FindNear(this, target._type, _param.attackRadius * _param.statusAtkRadius * rate);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Chara == target) { return target; }
        }
        return null;
    }

    //! ----- 移動 -----

    internal int GroundX() { return GroundManager.GetGroundX(cachedTransform.position.x); }
    internal int GroundZ() { return GroundManager.GetGroundZ(cachedTransform.position.z); }

    //! 自分の歩く速さで target に向かう。bWarp ならすぐ target に置く。残りの距離を返す
    internal float MoveTo(Vector3 target, bool bWarp)
    {
        // Walking speed is the base move speed scaled by the status move rate.
        return MoveTo_Speed(target, bWarp, _param.moveSpeed * _charaStatus.calcMoveRate(), true);
    }

    internal float MoveTo_Speed(Vector3 target, bool bWarp, float speed, bool bChangeDir)
    {
        Vector3 pos = cachedTransform.position;
        Vector3 move = target - pos;
        float step = speed * BattleManager.GetDeltaTime();
        // Without warp, the move is capped at one frame's step. For example, speed 3 with a 0.02
        // frame time moves at most 0.06.
        if (!bWarp && move.magnitude > step) { move = move.normalized * step; }
        // Facing changes only when there is horizontal movement. A move with negative x uses the
        // PLAYER direction.
        if (bChangeDir && charaMat != null && Mathf.Abs(move.x) > Mathf.Epsilon)
        {
            charaMat.SetDirection((move.x < 0) ? eCharaType.PLAYER : eCharaType.ENEMY);
        }
        MoveCore(move, false);
        return Vector3.Distance(cachedTransform.position, target);
    }

    //! move だけ動かす。bFree でなければ地面の中に収める
    internal void MoveCore(Vector3 move, bool bFree)
    {
        Vector3 pos = cachedTransform.position + move;
        if (!bFree)
        {
            // x and z are clamped to the ground. Height is never clamped here.
            pos.x = GroundManager.ClampPosX(pos.x);
            pos.z = GroundManager.ClampPosZ(pos.z);
        }
        cachedTransform.position = pos;
    }

    //! 壁(地面の端)にめり込んでいたら押し戻す
    internal void checkPushWall()
    {
        // A zero move still runs the clamp, pushing the character back inside the ground bounds.
        MoveCore(Vector3.zero, false);
    }

    //! ----- ジャンプ -----

    internal void setJump(float time, float height)
    {
        Vector3 pos = cachedTransform.position;
        // Jumps in place, landing where it started.
        setJump(time, height, ref pos, null);
    }

    //! time 秒で高さ height の放物線を描いて target(targetChara があればその位置)へ跳ぶ。target は地面の中に収める
    internal void setJump(float time, float height, ref Vector3 target, CharaBehavior targetChara = null, float noDamageTime = 0.0f, float startRate = 0.0f)
    {
        // The clamped target is written back through ref, so the caller sees the actual landing
        // point.
        target.x = GroundManager.ClampPosX(target.x);
        target.z = GroundManager.ClampPosZ(target.z);
        _jumpWork._bJump = true;
        _jumpWork._bSetjumpTarget = true;
        // The minimum of Mathf.Epsilon keeps updateJump from dividing by zero when time is 0.
        _jumpWork._fJumpAllTime = Mathf.Max(time, Mathf.Epsilon);
        // startRate lets a jump begin partway along its arc. For example, 0.5 starts at the peak.
        _jumpWork._fJumpPassTime = _jumpWork._fJumpAllTime * startRate;
        _jumpWork._fJumpMaxHeight = height;
        _jumpWork._posJumpStart = cachedTransform.position;
        _jumpWork._posJumpTarget = target;
        _jumpWork._targetChara = targetChara;
        // Attacked ignores damage while this value stays above 0, and updateJump counts it down.
        _jumpWork._nNoDamage = noDamageTime;
    }

    internal bool isJump() { return _jumpWork._bJump; }

    //! ジャンプを今の着地点で終える
    internal void jumpForceEnd()
    {
        if (!_jumpWork._bJump) { return; }
        // Setting elapsed time to the full time and updating with 0 snaps the character to the
        // landing point and ends the jump.
        _jumpWork._fJumpPassTime = _jumpWork._fJumpAllTime;
        updateJump(0.0f);
    }

    private void updateJump(float delta_time)
    {
        if (!_jumpWork._bJump) { return; }
        _jumpWork._nNoDamage -= delta_time;
        _jumpWork._fJumpPassTime += delta_time;
        _jumpWork._fJumpRate = Mathf.Clamp01(_jumpWork._fJumpPassTime / _jumpWork._fJumpAllTime);
        // While a target character is set, the landing point follows that character every frame.
        Vector3 target = (_jumpWork._targetChara != null) ? _jumpWork._targetChara.cachedTransform.position : _jumpWork._posJumpTarget;
        Vector3 pos = Vector3.Lerp(_jumpWork._posJumpStart, target, _jumpWork._fJumpRate);
        // The height follows sin(π × rate) and peaks at rate 0.5. For example, height 2 at rate
        // 0.25 is about 1.41.
        pos.y += _jumpWork._fJumpMaxHeight * Mathf.Sin(Mathf.PI * _jumpWork._fJumpRate);
        cachedTransform.position = pos;
        if (_jumpWork._fJumpRate >= 1.0f)
        {
            _jumpWork._bJump = false;
            // Landing also ends the no-damage window at once.
            _jumpWork._nNoDamage = 0.0f;
        }
    }

    //! ----- 変異・復活・持ち上げ・残像・落下傘 -----

    //! source を写した姿に time 秒かけて変わり、duration 秒その姿でいる(HP は最大の copyHP 倍)
    internal void setMutate(CharaBehavior source, float time, float copyHP, float reflectRate, float duration, skillParameter autoSkill)
    {
        _mutateWork._bMutate = true;
        _mutateWork._playerCharaBehavior = source;
        _mutateWork._fMutateAllTime = time;
        _mutateWork._fMutatePassTime = 0.0f;
        // The duration argument is stored in _fHP and reflectRate in _fAttack. updateMutate and
        // GetMutateAttackRate read them back.
        _mutateWork._fHP = duration;
        _mutateWork._fAttack = reflectRate;
        _mutateWork._autoSkill = autoSkill;
        // Counts how many times this character has been set to mutate.
        _mutateWork._nCount++;
        // HP is reset, not added to, and never drops below 1.
        _param.hp = Mathf.Max(1, Mathf.FloorToInt(_param.hpMax * copyHP));
        SetEnableDispBodyType(eCharaDispBodyType.Mutate, true);
    }

    private void updateMutate(float delta_time)
    {
        if (!_mutateWork._bMutate) { return; }
        _mutateWork._fMutatePassTime += delta_time;
        // A zero or negative mutate time makes the rate 1 at once, so the character counts as
        // mutated right away.
        _mutateWork._fMutateRate = (_mutateWork._fMutateAllTime > 0.0f) ? Mathf.Clamp01(_mutateWork._fMutatePassTime / _mutateWork._fMutateAllTime) : 1.0f;
        // The mutation lasts for the change time plus the stored duration, then the mutated body
        // is turned off.
        if (_mutateWork._fMutatePassTime >= _mutateWork._fMutateAllTime + _mutateWork._fHP)
        {
            _mutateWork._bMutate = false;
            SetEnableDispBodyType(eCharaDispBodyType.Mutate, false);
        }
    }

    /// <summary>
    /// Mutating and mutated are mutually exclusive phases of the same active mutation, split at a
    /// rate of 1.
    /// </summary>
    internal bool isMutating() { return _mutateWork._bMutate && _mutateWork._fMutateRate < 1.0f; }
    internal bool isMutated() { return _mutateWork._bMutate && _mutateWork._fMutateRate >= 1.0f; }
    //! 写した相手と、変異した姿の攻撃の倍率
    internal CharaBehavior GetMutateChara() { return _mutateWork._playerCharaBehavior; }
    internal float GetMutateAttackRate() { return _mutateWork._fAttack; }
    internal bool isResurrecting() { return _resurrectWork._bResurrect; }

    //! この版には落下傘で降りてくる登場がない
    internal bool isParachuting() { return false; }

    //! 変異させたことを示す「！」を頭上に出す
    internal void dispExclamation()
    {
        // Shows "!" in yellow above the head when a status gauge exists.
        if (_statusGage != null) { _statusGage.SetResultText("!", Color.yellow); }
    }

    //! parent(持ち上げたキャラの武器)に持ち上げられる
    internal void startThrown(Transform parent, CharaBehavior parentBehavior)
    {
        _thrownWork._bThrown = true;
        _thrownWork._kState = sThrownWork.eThrowState.kGrasped;
        // While grasped, updateThrown snaps this character to the parent transform each frame.
        _thrownWork._parentTransform = parent;
        _thrownWork._parentBehavior = parentBehavior;
    }

    //! 投げられて、0.5秒で元の地面に落ちる
    internal void nextThrown()
    {
        _thrownWork._kState = sThrownWork.eThrowState.kThrown;
        // The fall starts from wherever the character was held when thrown.
        _thrownWork._thrownStart = cachedTransform.position;
        _thrownWork._thrownPassTime = 0.0f;
        _thrownWork._thrownAllTime = 0.5f;
    }

    internal bool isThrown() { return _thrownWork._bThrown; }

    private void updateThrown(float delta_time)
    {
        if (!_thrownWork._bThrown) { return; }
        if (_thrownWork._kState == sThrownWork.eThrowState.kGrasped)
        {
            // A destroyed or missing parent leaves the character where it was, still grasped.
            if (_thrownWork._parentTransform != null) { cachedTransform.position = _thrownWork._parentTransform.position; }
            return;
        }
        _thrownWork._thrownPassTime += delta_time;
        float rate = Mathf.Clamp01(_thrownWork._thrownPassTime / _thrownWork._thrownAllTime);
        // Falls straight from the release point down to the ground position below it over 0.5
        // seconds, then clears the thrown state.
        Vector3 ground = GroundManager.GetGroundPos(_thrownWork._thrownStart);
        cachedTransform.position = Vector3.Lerp(_thrownWork._thrownStart, ground, rate);
        _thrownWork._bThrown = rate < 1.0f;
    }

    //! time 秒のあいだ、dispTime 秒ごとの残像を出す
    internal void startShadowImage(float time, float dispTime)
    {
        // Only the total time is checked in Update. The display interval is stored for other code.
        _shadowImageWork._bShadowImage = true;
        _shadowImageWork._fTimeCount = 0.0f;
        _shadowImageWork._fTime = time;
        _shadowImageWork._fDispTime = dispTime;
    }

    internal void endShadowImage() { _shadowImageWork._bShadowImage = false; }
    internal bool isShadowImage() { return _shadowImageWork._bShadowImage; }

    //! ----- 弾 -----

    internal void addBulletSpiralLaser(BulletSpiralLaser laser) { _listBulletSpiralLaser.Add(laser); }

    internal void stopBulletSpiralLaser()
    {
        for (int i = 0; i < _listBulletSpiralLaser.Count; i++)
        {
            // Null lasers are skipped, and the list is emptied even if some were already gone.
            if (_listBulletSpiralLaser[i] != null) { _listBulletSpiralLaser[i].forceStop(); }
        }
        _listBulletSpiralLaser.Clear();
    }

    //! 周りを半径 rotRadius で回るビットの親を作る。射出すると半径 2 倍に広がり、lifeTime 秒で一周する
    internal void createBitBulletCtrl(float rotRadius, float lifeTime, Vector2 velocity, CharaBehavior attacker)
    {
        GameObject obj = new GameObject("BitBulletCtrl");
        obj.transform.parent = _battleManager.transform;
        BitBulletCtrl = obj.AddComponent<BitBulletCtrl>();
        // The bits orbit at rotRadius, with twice that as the second radius. The angular speed is
        // 360 / lifeTime degrees, so a lifeTime of 2 gives 180, and the epsilon guard avoids
        // dividing by zero.
        BitBulletCtrl.initialize(this, attacker, velocity, rotRadius, rotRadius * 2.0f, 360.0f / Mathf.Max(lifeTime, Mathf.Epsilon));
    }
}
