/*
 * Chooses effect prefab paths from effect flags, keeps positions inside the ground area, and runs
 * skill coroutines that show an effect, wait, and then damage opposing characters found in a row,
 * a column, a radius or a rectangle. It also holds static filters and a sort for character lists,
 * and applies status ailments in exec_curse. The coroutines share instance state: _attacker,
 * _type, the _skillparam values, _skillChainRate, skillflag, weaponTypeAttackFlag and _bSeHit.
 * Each coroutine that deals damage checks again that _attacker is non-null and alive after its
 * waits, because the attacker can die or be destroyed in the meantime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using chUtils;

public partial class bhSkillUtil
{
    /// <summary>
    /// Returns the thunderbolt prefab for the first flag that matches, tested in the order BLIND,
    /// SLOW, POISON, ICE, FIRE. Because the chain is if/else, a flag with both ICE and BLIND set
    /// gives the Dark variant, and a flag with none of these set gives Nml.
    /// </summary>
    internal static string getAirStrike_ThunderEffName(int flag)
    {
        string text = "Prefab/BtEffect_SP_Thunderbolt_01_Nml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            text = "Prefab/BtEffect_SP_Thunderbolt_01_Dark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            text = "Prefab/BtEffect_SP_Thunderbolt_01_Slow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            text = "Prefab/BtEffect_SP_Thunderbolt_01_Poison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            text = "Prefab/BtEffect_SP_Thunderbolt_01_Ice";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            text = "Prefab/BtEffect_SP_Thunderbolt_01_Fire";
        }
        return text;
    }

    /// <summary>
    /// Uses the same flag priority as the thunderbolt getter (BLIND, SLOW, POISON, ICE, FIRE,
    /// otherwise Nml), so the beam and its muzzle flash from getLaserFireEffName get the same
    /// variant when given the same flag.
    /// </summary>
    internal static string getLaserEffName(int flag)
    {
        string text = "Prefab/BtEffect_SP_LaserBeam_a_Nml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            text = "Prefab/BtEffect_SP_LaserBeam_a_Dark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            text = "Prefab/BtEffect_SP_LaserBeam_a_Slow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            text = "Prefab/BtEffect_SP_LaserBeam_a_Poison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            text = "Prefab/BtEffect_SP_LaserBeam_a_Ice";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            text = "Prefab/BtEffect_SP_LaserBeam_a_Fire";
        }
        return text;
    }

    internal static string getLaserFireEffName(int flag)
    {
        string text = "Prefab/BtEffect_SP_MagicFlash_a_Nml";
        if (Constants.GetEffectFlag(flag, EFFECT_FLAG.BLIND))
        {
            text = "Prefab/BtEffect_SP_MagicFlash_a_Dark";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.SLOW))
        {
            text = "Prefab/BtEffect_SP_MagicFlash_a_Slow";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.POISON))
        {
            text = "Prefab/BtEffect_SP_MagicFlash_a_Poison";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.ICE))
        {
            text = "Prefab/BtEffect_SP_MagicFlash_a_Ice";
        }
        else if (Constants.GetEffectFlag(flag, EFFECT_FLAG.FIRE))
        {
            text = "Prefab/BtEffect_SP_MagicFlash_a_Fire";
        }
        return text;
    }

    internal static string getShootAlert_MakerEffectName(int flag)
    {
        string text = "Prefab/BE_TargetSight_a";
        return text;
    }

    internal static string getShootAlert_BulletEffectName(int flag)
    {
        string text = "Prefab/BE_HighExplosive_a";
        return text;
    }

    internal static string getShootAlert_BurstEffectName(int flag)
    {
        string text = "Prefab/BE_FireGeyser";
        return text;
    }

    /// <summary>
    /// Clamps x to [0.1, 1.5*groundWidth-0.1] and z to [0.1, 1.5*groundDepth-0.1], leaving y
    /// unchanged. For example, with groundWidth 10 the bounds are 0.1 and 14.9, so x 20 becomes
    /// 14.9 and x -3 becomes 0.1. Vector3 is a struct, so the caller only sees the result through
    /// the return value.
    /// </summary>
    internal static Vector3 checkPosRange(Vector3 pos)
    {
        if (pos.x < 0.1f)
        {
            pos.x = 0.1f;
        }
        else if (pos.x > 1.5f * (float)GroundManager.groundWidth - 0.1f)
        {
            pos.x = 1.5f * (float)GroundManager.groundWidth - 0.1f;
        }
        if (pos.z < 0.1f)
        {
            pos.z = 0.1f;
        }
        else if (pos.z > 1.5f * (float)GroundManager.groundDepth - 0.1f)
        {
            pos.z = 1.5f * (float)GroundManager.groundDepth - 0.1f;
        }
        return pos;
    }

    /// <summary>
    /// Plays a breath effect on ground row depth beside the attacker and waits 0.5 s. It then hits
    /// each opposing character whose GroundZ equals depth, whatever its x position.
    /// </summary>
    private IEnumerator BombLineH(int depth)
    {
        // The sign puts the effect on the negative-x side of the attacker when _type is ENEMY and
        // on the positive-x side otherwise. bDirForward below flips the same way.
        float dir_scale = ((_type == eCharaType.ENEMY) ? (-1f) : 1f);
        Vector3 effpos = GroundManager.GetPos(0, depth);
        float offset = 0f;
        // Attackers that are not big bosses get 2 extra units of spacing. For example, attacker x
        // 5 and bodyRadius 1 on the player side gives 5+(1+2)*1 = 8; on the enemy side it gives
        // 5-3 = 2.
        if (!_attacker._param.isBigBossType())
        {
            offset = 2f;
        }
        effpos.x = _attacker.cachedTransform.position.x + (_attacker._param.bodyRadius + offset) * dir_scale;
        int effectFlag = _attacker._param.effectFlag;
        // Poison is the default. The flag priority here is ICE, FIRE, POISON, BLIND, SLOW, which
        // differs from the order used by the static getters above.
        string effName = "Prefab/BtEffect_EN_BreathDD_Poison";
        if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.ICE))
        {
            effName = "Prefab/BtEffect_EN_BreathDD_Ice";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.FIRE))
        {
            effName = "Prefab/BtEffect_EN_BreathDD_Fire";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.POISON))
        {
            effName = "Prefab/BtEffect_EN_BreathDD_Poison";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.BLIND))
        {
            effName = "Prefab/BtEffect_EN_BreathDD_Dark";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.SLOW))
        {
            effName = "Prefab/BtEffect_EN_BreathDD_Slow";
        }
        bool bDirForward = _type != eCharaType.ENEMY;
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, effpos + GroundManager.GetOffsetEffect(), Vector3.one, bDirForward);
        yield return new WaitForSeconds(0.5f);
        // Unity's overloaded == treats a destroyed attacker as null. If the attacker is gone or
        // dead after the wait, the effect has already played but no damage is dealt.
        if (!(_attacker == null) && _attacker.IsAlive())
        {
            eCharaType target_type = ((_type != eCharaType.ENEMY) ? eCharaType.ENEMY : eCharaType.PLAYER);
            float basic_skill_attack = getBasicSkillAttack(true);
            // The damage is floored. For example, a basic attack of 123 with _skillparam1 1.5
            // gives 184.5, which becomes 184. Push power is _skillparam2 scaled by the chain rate.
            int atkVal = Mathf.FloorToInt(basic_skill_attack * _skillparam1);
            float push_power = _skillparam2 * _skillChainRate;
            long skill_flag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
            List<CharaBehavior> targetList = BattleManager.Get().GetMemberList(target_type, bStone: true, bSkipStop: true, bSkipSleep: true);
            for (int i = 0; i < targetList.Count; i++)
            {
                CharaBehavior charaBehavior = targetList[i];
                if (charaBehavior == null)
                {
                    continue;
                }
                if (charaBehavior.GroundZ() == depth)
                {
                    _attacker.Attack(eDamageType.Skill, charaBehavior, atkVal, push_power, skill_flag);
                }
            }
        }
    }

    /// <summary>
    /// Plays a breath effect starting at the back row (groundDepth-1) of column x and waits 0.5 s.
    /// It then hits opposing characters whose x lies within 0.75 of that column, at any depth.
    /// </summary>
    private IEnumerator BombLineV(int x)
    {
        int start_z = GroundManager.groundDepth - 1;
        Vector3 effpos = GroundManager.GetPos(x, start_z);
        int effectFlag = _attacker._param.effectFlag;
        string effName = "Prefab/BtEffect_EN_BreathB_Poison";
        if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.ICE))
        {
            effName = "Prefab/BtEffect_EN_BreathB_Ice";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.FIRE))
        {
            effName = "Prefab/BtEffect_EN_BreathB_Fire";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.POISON))
        {
            effName = "Prefab/BtEffect_EN_BreathB_Poison";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.BLIND))
        {
            effName = "Prefab/BtEffect_EN_BreathB_Dark";
        }
        else if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.SLOW))
        {
            effName = "Prefab/BtEffect_EN_BreathB_Slow";
        }
        bool bDirForward = _type != eCharaType.ENEMY;
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, effpos + GroundManager.GetOffsetEffect(), Vector3.one, bDirForward);
        yield return new WaitForSeconds(0.5f);
        if (!(_attacker == null) && _attacker.IsAlive())
        {
            eCharaType target_type = ((_type != eCharaType.ENEMY) ? eCharaType.ENEMY : eCharaType.PLAYER);
            float basic_skill_attack = getBasicSkillAttack(true);
            int atkVal = Mathf.FloorToInt(basic_skill_attack * _skillparam1);
            float push_power = _skillparam2 * _skillChainRate;
            long skill_flag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
            List<CharaBehavior> targetList = BattleManager.Get().GetMemberList(target_type, bStone: true, bSkipStop: true, bSkipSleep: true);
            for (int i = 0; i < targetList.Count; i++)
            {
                CharaBehavior charaBehavior = targetList[i];
                if (charaBehavior == null)
                {
                    continue;
                }
                // effpos holds the plain ground position, because the effect offset was added only
                // inside the SetParticleSystem argument. For example, with column x 6.0, a
                // character at 6.7 is hit and one at 6.8 is not.
                if (Mathf.Abs(charaBehavior.cachedTransform.position.x - effpos.x) <= 0.75f)
                {
                    _attacker.Attack(eDamageType.Skill, charaBehavior, atkVal, push_power, skill_flag);
                }
            }
        }
    }

    /// <summary>
    /// Records the target's position before the delay. If the target becomes null before the effect
    /// plays, the effect still appears at the last known spot. The hit lands 0.4 s after the effect
    /// starts.
    /// </summary>
    private IEnumerator AirStrike(CharaBehavior target, int atkVal, long atkFlag, float push_power, float delay, string effName, int target_num, float start_time = 0f)
    {
        Vector3 attack_pos = Vector3.zero;
        if (target != null)
        {
            attack_pos = target.cachedTransform.position;
        }
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // Uses the live position if the target still exists; otherwise it falls back to the
        // recorded position.
        Vector3 effpos = ((!(target == null)) ? target.cachedTransform.position : attack_pos);
        effpos = (GroundManager.GetOffsetEffect() + effpos);
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, effpos, Vector3.one, start_time);
        yield return new WaitForSeconds(0.4f);
        if (!(_attacker == null) && _attacker.IsAlive())
        {
            // The attacker's support push power is added to the given push power for this single
            // hit.
            float ppower = _attacker._charaStatus.GetSupportAtkPushPower_long();
            _attacker.Attack(eDamageType.Skill, target, atkVal, push_power + ppower, atkFlag, null, false, target_num);
        }
    }

    /// <summary>
    /// Fires a homing projectile effect at the target. After 0.4 s it explodes at the target's
    /// current position, or at its last position where it was seen alive, and damages every
    /// opposing character within radius _skillparam4.
    /// </summary>
    private IEnumerator AirStrike_BombMagic(CharaBehavior target_chara, int atkVal, long atkFlag, float push_power, float delay, string effName, string explosionName, int target_num)
    {
        Vector3 attack_pos = Vector3.zero;
        if (target_chara != null)
        {
            attack_pos = target_chara.cachedTransform.position;
        }
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // The position is refreshed only while the target is alive, so a dead target leaves the
        // strike at the last point where it was seen alive.
        attack_pos = ((!(target_chara == null) && target_chara.IsAlive()) ? target_chara.cachedTransform.position : attack_pos);
        Vector3 eff_offset = GroundManager.GetOffsetEffect();
        Vector3 effpos = attack_pos + eff_offset;
        Transform eff_obj = BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, effpos, Vector3.one);
        if (eff_obj != null)
        {
            // HomingEffect3 receives the target transform (or null) and the same ground effect
            // offset used to place the projectile.
            HomingEffect3 scrpt = eff_obj.gameObject.AddComponent<HomingEffect3>();
            scrpt.init((target_chara != null) ? target_chara.cachedTransform : null, eff_offset);
        }
        yield return new WaitForSeconds(0.4f);
        // Samples the position again after the flight time so the explosion and its damage radius
        // are centred where the target is now.
        attack_pos = ((!(target_chara == null) && target_chara.IsAlive()) ? target_chara.cachedTransform.position : attack_pos);
        eff_offset = GroundManager.GetOffsetEffect();
        effpos = attack_pos + eff_offset;
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, explosionName, effpos, Vector3.one);
        if (!(_attacker == null) && _attacker.IsAlive())
        {
            eCharaType target_type = ((_type != eCharaType.ENEMY) ? eCharaType.ENEMY : eCharaType.PLAYER);
            // The original target is not singled out here: it is hit only if it lies inside the
            // radius, like any other character.
            List<Pair<CharaBehavior, float>> enemyList = BattleManager.Get().FindNearPosition(_attacker, target_type, attack_pos, _skillparam4);
            if (enemyList != null && enemyList.Count > 0)
            {
                for (int i = 0; i < enemyList.Count; i++)
                {
                    Pair<CharaBehavior, float> pair = enemyList[i];
                    CharaBehavior target = pair.Chara;
                    if (target == null)
                    {
                        continue;
                    }
                    _attacker.Attack(eDamageType.Skill, target, atkVal, push_power, atkFlag, null, false, target_num);
                }
            }
        }
    }

    /// <summary>
    /// Plays an area effect at attack_pos, waits 1.8 s, then collects opposing characters. When
    /// both size rates are 1 it uses a circle of radius _skillparam2; otherwise it uses a rectangle
    /// of _skillparam2*xrate by _skillparam2*zrate. Each character it finds takes one hit.
    /// </summary>
    private IEnumerator AirAreaStrike(Vector3 attack_pos, float delay, string effName, int target_num)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, attack_pos, Vector3.one);
        yield return new WaitForSeconds(1.8f);
        if (!(_attacker == null) && _attacker.IsAlive())
        {
            // A rate of zero counts as 1, so an unset _skillparam4 or _skillparam5 keeps that axis
            // at its base size.
            float xrate = _skillparam4;
            float zrate = _skillparam5;
            if (Mathf.Abs(xrate) <= Mathf.Epsilon)
            {
                xrate = 1f;
            }
            if (Mathf.Abs(zrate) <= Mathf.Epsilon)
            {
                zrate = 1f;
            }
            eCharaType target_type = ((_type != eCharaType.ENEMY) ? eCharaType.ENEMY : eCharaType.PLAYER);
            List<Pair<CharaBehavior, float>> list = null;
            // When both rates are 1 it falls back to the radius search instead of the rectangle
            // test.
            if (Mathf.Abs(xrate - 1f) <= Mathf.Epsilon && Mathf.Abs(zrate - 1f) <= Mathf.Epsilon)
            {
                list = BattleManager.Get().FindNearPosition(_attacker, target_type, attack_pos, _skillparam2);
            }
            else
            {
                // For example, _skillparam2 4 with xrate 2 and zrate 0.5 gives an area 8 wide and
                // 2 deep centred on attack_pos.
                float area_width = _skillparam2 * xrate;
                float area_depth = _skillparam2 * zrate;
                list = new List<Pair<CharaBehavior, float>>();
                List<CharaBehavior> memberList = BattleManager.Get().GetMemberList(target_type, bStone: true, bSkipStop: false, bSkipSleep: true);
                for (int i = 0; i < memberList.Count; i++)
                {
                    CharaBehavior charaBehavior = memberList[i];
                    if (charaBehavior == null)
                    {
                        continue;
                    }
                    Vector3 position = charaBehavior.cachedTransform.position;
                    // The effective body radius is the base radius scaled by the status
                    // multiplier, and it widens the rectangle test on both axes.
                    float body_radius = charaBehavior._param.bodyRadius * charaBehavior._param.statusBodyRadius;
                    // A character passes the x test if it lies within body_radius of either edge
                    // or between the edges. For example, attack x 10 and width 8 give edges 6 and
                    // 14; with radius 0.5, x 14.4 passes, 14.6 fails, and 5.7 passes.
                    float pos_xn = attack_pos.x - area_width * 0.5f;
                    float diff_xn = Mathf.Abs(position.x - pos_xn);
                    if (diff_xn > body_radius)
                    {
                        float pos_xf = attack_pos.x + area_width * 0.5f;
                        float diff_xf = Mathf.Abs(position.x - pos_xf);
                        if (diff_xf > body_radius)
                        {
                            // Max and Min keep the between-edges test correct even when a negative
                            // rate reverses the edges.
                            float max_x = Mathf.Max(pos_xn, pos_xf);
                            float min_x = Mathf.Min(pos_xn, pos_xf);
                            if (max_x < position.x || min_x > position.x)
                            {
                                continue;
                            }
                        }
                    }
                    // The z test mirrors the x test around attack_pos.z with area_depth. A
                    // character must pass both tests to be added.
                    float pos_zu = attack_pos.z + area_depth * 0.5f;
                    float diff_zu = Mathf.Abs(position.z - pos_zu);
                    if (diff_zu > body_radius)
                    {
                        float pos_zb = attack_pos.z - area_depth * 0.5f;
                        float diff_zb = Mathf.Abs(position.z - pos_zb);
                        if (diff_zb > body_radius)
                        {
                            float max_z = Mathf.Max(pos_zu, pos_zb);
                            float min_z = Mathf.Min(pos_zu, pos_zb);
                            if (max_z < position.z || min_z > position.z)
                            {
                                continue;
                            }
                        }
                    }
                    // The distance slot is set to 0 because only the character is read later.
                    list.Add(new Pair<CharaBehavior, float>(charaBehavior, 0f));
                }
            }
            if (list != null)
            {
                float basic_skill_attack = getBasicSkillAttack(true);
                int atkVal = Mathf.FloorToInt(basic_skill_attack * _skillparam1);
                // Unlike the other strikes, push power here is only the attacker's support push,
                // because _skillparam2 is used as the area size.
                float ppower = _attacker._charaStatus.GetSupportAtkPushPower_long();
                long skill_flag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
                for (int j = 0; j < list.Count; j++)
                {
                    Pair<CharaBehavior, float> pair = list[j];
                    CharaBehavior target = pair.Chara;
                    if (target == null)
                    {
                        continue;
                    }
                    _attacker.Attack(eDamageType.Skill, target, atkVal, ppower, skill_flag, null, false, target_num);
                }
                // The shake's second argument is 1 when at least one character was found and 0.2
                // when none was; the shake still runs for an empty area.
                if (list.Count > 0)
                {
                    CameraManager.Get().SetShake(1f, 1f);
                }
                else
                {
                    CameraManager.Get().SetShake(1f, 0.2f);
                }
            }
            // The hit sound plays only while _bSeHit is false. Setting it true stops later strikes
            // on this instance from replaying the sound while the flag stays set.
            if (!_bSeHit)
            {
                SoundManager.GetSePlayer().PlaySE("SE_HISSATSU_HIT_01", _attacker.cachedTransform.position);
                _bSeHit = true;
            }
        }
    }

    /// <summary>
    /// Plays only the effect, after the optional delay, with no damage. This overload starts the
    /// effect at time 0; the other overload takes the start time as a parameter.
    /// </summary>
    private IEnumerator AirStrikePosition(Vector3 pos, int effect_flag, float delay, string effName)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, pos, Vector3.one, 0f);
    }

    private IEnumerator AirStrikePosition(Vector3 pos, int effect_flag, float delay, string effName, float start_time)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, pos, Vector3.one, start_time);
    }

    /// <summary>
    /// Plays the entry effect at once at the grid cell. After the delay it creates the summon
    /// there, but only if the summoner is still alive.
    /// </summary>
    private IEnumerator SummonCreate(float delay, int cid, int xi, int zi, CharaBehavior attacker)
    {
        Vector3 pos = GroundManager.GetPos(xi, zi);
        Vector3 eff_pos = pos + GroundManager.GetOffsetEffect();
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, "Prefab/EnemyIn01", eff_pos, Vector3.one, bDirForward: true);
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (!(attacker == null) && attacker.IsAlive())
        {
            CharaBehavior chara = EnemyManager.Get().GenerateSummonEnemy(cid, xi, zi, attacker);
            if (!(chara == null))
            {
                // Places the new character at the plain ground position, without the effect
                // offset. Giving the same point as its move target makes it start without moving
                // away.
                chara.cachedTransform.position = pos;
                chara.RequestMoveTarget(pos);
            }
        }
    }

    /// <summary>
    /// The main target takes atkVal as a direct hit. Other opposing characters within bomb_radius
    /// of the explosion take atkVal0. The projectile homes for 0.4 s, as in AirStrike_BombMagic.
    /// </summary>
    private IEnumerator AirStrike_Bomb(CharaBehavior target_chara, int atkVal, int atkVal0, long atkFlag, float push_power, float delay, string effName, string explosionName, string seName, float effect_start_time, float bomb_radius)
    {
        Vector3 attack_pos = Vector3.zero;
        if (target_chara != null)
        {
            attack_pos = target_chara.cachedTransform.position;
        }
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        attack_pos = ((!(target_chara == null) && target_chara.IsAlive()) ? target_chara.cachedTransform.position : attack_pos);
        Vector3 eff_offset = GroundManager.GetOffsetEffect();
        Vector3 effpos = attack_pos + eff_offset;
        Transform eff_obj = BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, effName, effpos, Vector3.one, effect_start_time);
        if (eff_obj != null)
        {
            HomingEffect3 scrpt = eff_obj.gameObject.AddComponent<HomingEffect3>();
            scrpt.init((target_chara != null) ? target_chara.cachedTransform : null, eff_offset);
        }
        yield return new WaitForSeconds(0.4f);
        // The direct hit happens only if the target is still alive after the flight; otherwise the
        // explosion uses its last known position.
        bool bTargetValid = !(target_chara == null) && target_chara.IsAlive();
        attack_pos = (bTargetValid ? target_chara.cachedTransform.position : attack_pos);
        eff_offset = GroundManager.GetOffsetEffect();
        effpos = attack_pos + eff_offset;
        BattleEffectManager.Get().SetParticleSystem(bHighPriority: true, explosionName, effpos, Vector3.one);
        if (bTargetValid)
        {
            _attacker.Attack(eDamageType.Skill, target_chara, atkVal, push_power, atkFlag);
        }
        if (!(_attacker == null) && _attacker.IsAlive())
        {
            eCharaType target_type = ((_type != eCharaType.ENEMY) ? eCharaType.ENEMY : eCharaType.PLAYER);
            List<Pair<CharaBehavior, float>> enemyList = BattleManager.Get().FindNearPosition(_attacker, target_type, attack_pos, bomb_radius);
            if (enemyList != null && enemyList.Count > 0)
            {
                for (int i = 0; i < enemyList.Count; i++)
                {
                    Pair<CharaBehavior, float> pair = enemyList[i];
                    CharaBehavior target = pair.Chara;
                    if (target == null)
                    {
                        continue;
                    }
                    // Skips the main target by reference, so it is not damaged a second time by
                    // the splash.
                    if (!(target == target_chara))
                    {
                        _attacker.Attack(eDamageType.Skill, target, atkVal0, push_power, atkFlag);
                    }
                }
            }
        }
        // The sound plays only when a name is given, and _bSeHit is set in that case whatever its
        // previous value.
        if (!string.IsNullOrEmpty(seName))
        {
            SoundManager.GetSePlayer().PlaySE(seName, _attacker.cachedTransform.position);
            _bSeHit = true;
        }
    }

    /// <summary>
    /// flag is a bit mask indexed by job type: bit (1 &lt;&lt; jobType) keeps that job. For
    /// example, flag 0b101 keeps jobs 0 and 2 and drops job 1. A flag of 0 keeps every entry, and
    /// null entries are always kept.
    /// </summary>
    public static void checkJobFlag(ref List<CharaBehavior> charaList, int flag)
    {
        if (flag == 0)
        {
            return;
        }
        // The loop runs backwards so that removing an element does not shift entries the loop has
        // yet to visit.
        for (int i = charaList.Count - 1; i >= 0; i--)
        {
            CharaBehavior charaBehavior = charaList[i];
            if (charaBehavior == null)
            {
                continue;
            }
            int jobType = (int)charaBehavior._param.jobType;
            if ((flag & (1 << jobType)) == 0)
            {
                charaList.Remove(charaBehavior);
            }
        }
    }

    /// <summary>
    /// Filters only when flag has some bit inside the weapon mask. A character stays if its
    /// weaponTypeAttackFlag shares any bit with the full flag. Null entries stay.
    /// </summary>
    public static void checkWeaponFlag(ref List<CharaBehavior> charaList, long flag)
    {
        if ((flag & Constants.sAttackFlagWeaponMask) == 0L)
        {
            return;
        }
        for (int i = charaList.Count - 1; i >= 0; i--)
        {
            CharaBehavior charaBehavior = charaList[i];
            if (!(charaBehavior == null))
            {
                long weaponTypeAttackFlag = charaBehavior._param.weaponTypeAttackFlag;
                if ((flag & weaponTypeAttackFlag) == 0L)
                {
                    charaList.Remove(charaBehavior);
                }
            }
        }
    }

    /// <summary>
    /// A home of 0 keeps every entry. Otherwise only characters whose parameter home equals the
    /// given value remain, and null entries stay.
    /// </summary>
    public static void checkHome(ref List<CharaBehavior> charaList, int home)
    {
        if (home != 0)
        {
            for (int i = charaList.Count - 1; i >= 0; i--)
            {
                CharaBehavior charaBehavior = charaList[i];
                if (!(charaBehavior == null))
                {
                    charaParameter chara_param = charaBehavior._param.getCharaParameter();
                    int chara_home = chara_param.home;
                    if (chara_home != home)
                    {
                        charaList.Remove(charaBehavior);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves characters whose job matches the flag to the front and keeps the relative order within
    /// each group. For example, [A match, B, C match] becomes [A, C, B]. Null entries go with the
    /// non-matching group, and a flag of 0 leaves the list unchanged.
    /// </summary>
    public static void sortJobFlag(ref List<CharaBehavior> charaList, int flag)
    {
        if (flag != 0)
        {
            List<CharaBehavior> list = new List<CharaBehavior>();
            for (int i = charaList.Count - 1; i >= 0; i--)
            {
                CharaBehavior charaBehavior = charaList[i];
                if (charaBehavior == null)
                {
                    continue;
                }
                if (Constants.GetJobFlag(flag, charaBehavior._param.jobType))
                {
                    // Walking backwards while inserting at index 0 rebuilds the matching
                    // characters in their original order.
                    list.Insert(0, charaBehavior);
                    charaList.RemoveAt(i);
                }
            }
            list.AddRange(charaList.ToArray());
            // The caller's variable now points to the new list. The old list object keeps only the
            // non-matching entries, because of the RemoveAt calls above.
            charaList = list;
        }
    }

    /// <summary>
    /// Returns false and applies nothing when the target has steel guard or zero damage; otherwise
    /// it returns true. Each ailment flag set in chara_skill_flag is applied on its own, so one
    /// call can apply several. Whether each ailment takes hold is left to the CharaStatus setters,
    /// which receive the resist mask.
    /// </summary>
    private bool exec_curse(CharaBehavior chr, long chara_skill_flag, bool bDefaultTime, float fDefaultRate, bool forceEffect)
    {
        bool result = false;
        CharaStatus charaStatus = chr._charaStatus;
        if (!charaStatus.isSteelGuard() && !charaStatus.isDamageZero())
        {
            // The resist mask starts from the target's support resistances. Big bosses also resist
            // SILENT, MINIMUM and MAXIMUM, and every ExtraGuard ability ORs in its own flag.
            long regist = charaStatus.GetSupportRegist();
            if (chr._param.isBigBossType())
            {
                regist = Constants.AddAttackFlag(regist, ATTACK_FLAG.SILENT);
                regist = Constants.AddAttackFlag(regist, ATTACK_FLAG.MINIMUM);
                regist = Constants.AddAttackFlag(regist, ATTACK_FLAG.MAXIMUM);
            }
            List<skillParameter> abilityList = chr._param.GetAbilityList(ABILITY_TYPE.ExtraGuard);
            if (abilityList != null && abilityList.Count > 0)
            {
                for (int i = 0; i < abilityList.Count; i++)
                {
                    skillParameter ability = abilityList[i];
                    if (!(ability == null))
                    {
                        regist |= ability.flag;
                    }
                }
            }
            // When bDefaultTime is false, durations are the attacker's current animation length
            // plus 1 s. Otherwise each ailment uses its own base time multiplied by fDefaultRate.
            float length = _attacker._animState.length;
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.FREEZE))
            {
                if (bDefaultTime)
                {
                    // Default freeze lasts 10*fDefaultRate, so a rate of 0.5 gives 5 s.
                    float f_time = 10f * fDefaultRate;
                    charaStatus.SetStop(_attacker, f_time, regist, forceEffect);
                }
                else
                {
                    charaStatus.SetStop(_attacker, length + 1f, regist, forceEffect);
                }
            }
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.POISON))
            {
                if (bDefaultTime)
                {
                    // The count is truncated and at least 1. For example, rate 0.05 gives 15*0.05
                    // = 0.75, which becomes 0 and is then raised to 1.
                    int count = (int)(15f * fDefaultRate);
                    if (count <= 0)
                    {
                        count = 1;
                    }
                    charaStatus.SetPoison(_attacker, count, 0.05f, 4.2f, regist, forceEffect);
                }
                else
                {
                    // Counts how many whole 4.2 s steps fit into length+1, with a minimum of 1.
                    // For example, length 9 gives 10/4.2 = 2.38, so the count is 2; length 2.2
                    // gives 0.76, which is raised to 1. This branch passes length instead of 4.2
                    // as the fourth argument.
                    int count = (int)((length + 1f) / 4.2f);
                    if (count <= 0)
                    {
                        count = 1;
                    }
                    charaStatus.SetPoison(_attacker, count, 0.05f, length, regist, forceEffect);
                }
            }
            // Crackup uses the same count and timing rules as poison in both branches.
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.CRACKUP))
            {
                if (bDefaultTime)
                {
                    int count = (int)(15f * fDefaultRate);
                    if (count <= 0)
                    {
                        count = 1;
                    }
                    charaStatus.SetCrackup(_attacker, count, 0.05f, 4.2f, regist, forceEffect);
                }
                else
                {
                    int count = (int)((length + 1f) / 4.2f);
                    if (count <= 0)
                    {
                        count = 1;
                    }
                    charaStatus.SetCrackup(_attacker, count, 0.05f, length, regist, forceEffect);
                }
            }
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.SLOW))
            {
                if (bDefaultTime)
                {
                    // Default slow and blind last 60*fDefaultRate. Slow also passes a fixed 0.5 as
                    // its first value.
                    float f_time2 = 60f * fDefaultRate;
                    charaStatus.SetSlow(_attacker, 0.5f, f_time2, regist, forceEffect);
                }
                else
                {
                    charaStatus.SetSlow(_attacker, 0.5f, length + 1f, regist, forceEffect);
                }
            }
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.BLIND))
            {
                if (bDefaultTime)
                {
                    float f_time3 = 60f * fDefaultRate;
                    charaStatus.SetBlind(_attacker, f_time3, regist, forceEffect);
                }
                else
                {
                    charaStatus.SetBlind(_attacker, length + 1f, regist, forceEffect);
                }
            }
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.BONE))
            {
                if (bDefaultTime)
                {
                    // Default bone and silent last 30*fDefaultRate.
                    float f_time4 = 30f * fDefaultRate;
                    charaStatus.SetBone(_attacker, f_time4, regist, forceEffect);
                }
                else
                {
                    charaStatus.SetBone(_attacker, length + 1f, regist, forceEffect);
                }
            }
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.SILENT))
            {
                if (bDefaultTime)
                {
                    float f_time5 = 30f * fDefaultRate;
                    charaStatus.SetSilent(_attacker, f_time5, regist, forceEffect);
                }
                else
                {
                    charaStatus.SetSilent(_attacker, length + 1f, regist, forceEffect);
                }
            }
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.MINIMUM))
            {
                if (bDefaultTime)
                {
                    // Default minimum and maximum last 20*fDefaultRate. These two setters take no
                    // forceEffect argument.
                    float f_time6 = 20f * fDefaultRate;
                    charaStatus.SetMinimum(_attacker, f_time6, regist);
                }
                else
                {
                    charaStatus.SetMinimum(_attacker, length + 1f, regist);
                }
            }
            if (Constants.GetAttackFlag(chara_skill_flag, ATTACK_FLAG.MAXIMUM))
            {
                if (bDefaultTime)
                {
                    float f_time7 = 20f * fDefaultRate;
                    charaStatus.SetMaximum(_attacker, f_time7, regist);
                }
                else
                {
                    charaStatus.SetMaximum(_attacker, length + 1f, regist);
                }
            }
            result = true;
        }
        return result;
    }
}
