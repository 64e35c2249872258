using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CharaBehavior : MonoBehaviour, ICharaMotionEvent
{
    public void Attack(eDamageType damageType, CharaBehavior target, int damage, float pushPower, long attackFlag, Bullet bullet, bool bNoSkillShock, int target_num)
    {
        if (target == null)
        {
            return;
        }

        _param.incAttackNum(damageType);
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
                float sum = 0.0f;
                long flag = 0;
                // The shared buffer is cleared before every GetAbilityList call, so results from
                // an earlier ability type never mix into this list.
                _listSkillParameterListBuf.Clear();
                _param.GetAbilityList(_listSkillParameterListBuf, ABILITY_TYPE.HighCritical);
                // This list aliases the shared buffer, so it is only valid until the next Clear or
                // GetAbilityList call.
                List<skillParameter> criticalAbillityList = _listSkillParameterListBuf;
                if (criticalAbillityList.Count > 0)
                {
                    for (int i = 0; i < criticalAbillityList.Count; i++)
                    {
                        skillParameter sp = criticalAbillityList[i];
                        float param0 = sp.param0;
                        {
                            long val = sp.flag;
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
                float status_cr_dmg_rate  = _charaStatus.GetSupportCriticalDmgRate2();
                // All critical terms are summed into one multiplier, not chained. For example, 100
                // damage with a total of 2.3 + 0.2 + 0.1 becomes floor(260) = 260.
                damage = Mathf.FloorToInt(damage * (total_rate + sum + param_cr_dmg_rate + status_cr_dmg_rate));
            }

            _listSkillParameterListBuf.Clear();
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
                        int job = sp.iParam0;
                        int mana_num = (int)sp.param2;
                        // A param3 of 0 selects isCurrentManaJob_or and any other value selects
                        // isCurrentManaJob_and. The mana condition is checked before the random
                        // roll, so no roll is spent when it fails.
                        bool is_and = (int)sp.param3 == 0 ? true : false;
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
        if (AbilityAttackFlag != 0)
        {
            attackFlag |= AbilityAttackFlag;
        }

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

        _charaStatus.CalcAttack(ref damageType, ref damage, ref attackFlag, this, target);

        //スキル以外
        if (damageType != eDamageType.Skill)
        {
            //アビリティフラグ
            _listSkillParameterListBuf.Clear();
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
            if (Constants.GetAttackFlag(_param.weaponFlag, ATTACK_FLAG.ICE))
            {
                // When both elements end up set, the weapon's own element wins: an ice weapon
                // keeps ICE and drops FIRE, any other weapon keeps FIRE and drops ICE.
                attackFlag &= ~(1L << (int)ATTACK_FLAG.FIRE);
            }
            else
            {
                attackFlag &= ~(1L << (int)ATTACK_FLAG.ICE);
            }
        }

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
            Transform effect = this.cachedTransform.FindChild("BtEffect_SP_PowerUp");

            if (effect != null)
            {
                Destroy(effect.gameObject);
                effect = null;
            }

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
            _battleManager.Mission_damageValue(effectiveDamage);
        }
        
        //ミュータント付与
        if(IsAvailableCopy()
            &&target._type == eCharaType.ENEMY && target.IsAlive() && damageType != eDamageType.Skill 
            && !target.isMutated() && !target.isMutating())
        {
            var copy_skill = target._param.GetAbility(ABILITY_TYPE.Mutate);

            if (copy_skill != null)
            {
                float time = copy_skill.param1;
                float copyHP = copy_skill.param2;
                float reflectRate = copy_skill.param3;
                float copyDuration = copy_skill.param4;
                //ミュータントアビリティ
                skillParameter AbilityValue = target._param.GetAbility(ABILITY_TYPE.MutateAutoskill);
                target.setMutate(this, time, copyHP, reflectRate, copyDuration, AbilityValue);
                dispExclamation();
            }
        }

        // 被攻撃ミュータント
        if (_type == eCharaType.ENEMY && target.IsAlive() && target.IsAvailableCopy() && !isMutated() && !isMutating())
        {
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
            int huntNum = (int)huntabillity.param0;

            // Hunt drain applies only once the target has been attacked at least huntNum times by
            // the given hunt type.
            int huntCount = target.countHuntAttacked(huntType);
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
            Heal(stealValue, 0, 0.0f, false, this, eDamageType.Normal);
        }

        // The power drain runs only when the hit actually landed damage.
        if (effectiveDamage > 0)
        {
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

                for (var current = _attackerList.First; null != current; current = current.Next)
                {
                    var item = current.Value;

                    if (item._attacker == attacker)
                    {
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

    internal BattleParam _param;                        //!< キャラのパラメータ
    internal eCharaType _type;                          //!< 味方か敵か
    internal CharaStatus _charaStatus;                  //!< 状態異常・支援などのステータス
    internal int _index;                                //!< 味方・敵の通し番号
    internal uint attackVal;                            //!< 与えたダメージの合計
    private BattleManager _battleManager;
    private PlayerManager _playerManager;
    private GroundManager _groundManager;
    private InterfaceManager _interfaceManager;
    private readonly List<skillParameter> _listSkillParameterListBuf = new List<skillParameter>();
    private readonly LinkedList<cAttackedData> _attackerList = new LinkedList<cAttackedData>();
    private bool _isCounterAttack;                      //!< 反撃中か
    private float _counterRate = 0.5f;                  //!< 反撃時のダメージ倍率
    private CharaBehavior _AbilityHuntTarget;           //!< ハントアビリティの対象
    private CharaBehavior _PreAbilityHuntTarget;        //!< 前回のハントアビリティの対象

    //! 自分を攻撃したキャラの記録
    private class cAttackedData
    {
        internal CharaBehavior _attacker;
        internal float _time;
        internal JOB_TYPE _jobType;
    }

    internal Transform cachedTransform { get { return transform; } }
}
