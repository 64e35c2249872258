/*
 * Skill routines for one caster (_attacker): hitting the opposing side in melee, with bullets or
 * from the sky; buffs, regeneration, heals, curses and steel guard for allies; and a helper that
 * turns a bit pattern into a hit grid. Most one-shot routines share one pattern: they return early
 * once _bAttack is set, act when motionEnd or _bAttackReq is true, then set _bAttack and clear
 * _bAttackReq. The LOCKED_ routines instead act whenever _bAttackReq is raised, and they set
 * _bEndReq once battle time reaches _behaviorTime + _skillparam3. Multi-call routines keep state
 * between calls in fields: _initFlag, _targetList, _backPosition, _timeCounter, _bSeHit and
 * _targetBehaviorList. Damage is usually floor(getBasicSkillAttack(...) * _skillparam1), and the
 * target side is the opposite of _type.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

// スキルの計算を記述するリーフ
// 攻撃計算とか回復計算とか
public partial class bhSkillUtil {

    /// <summary>
	/// Skillを使用しているcharaを中心にダメージを与える
    /// </summary>
    internal void Exec_DAMAGED_ATTACK(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
    {
        // Once _bAttack is set this returns at once, so the hits, blow-away damage and buff below
        // happen a single time until the caller resets _bAttack.
        if (_bAttack) return;

		// Fires on whichever comes first: the end of the motion or a raised attack request.
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// ターゲットは反対陣営
			eCharaType target = (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;

			// ダメージはスキルパラメータの威力*レベル補正+
			int hp = _attacker._param.hpMax;
			// Damage scales with the caster's own max HP rather than its attack. For example,
			// hpMax 1000, _skillparam1 0.2 and basicDamage 1.5 give floor(300) = 300.
			float basicDamage = getBasicSkillAttack (false);
			// Captured here for the blow-away damage further down.
			float sAtk = statusAtk;
			int damage = Mathf.FloorToInt (hp * _skillparam1 * basicDamage);

			// A target count of zero or less falls back to one. The count is passed to Attack as a
			// cap; it does not shorten the loop.
			int maxTarget = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			// _skillparam2 is passed to FindNear together with the opposing side. Each returned
			// pair's Chara gets the same damage.
			List<Pair<CharaBehavior,float>> list = BattleManager.Get ().FindNear (_attacker, target, _skillparam2);

			// Skill-derived flags and weapon-type flags are merged with a bitwise OR, so either
			// source can enable a flag.
			long attackFlag = AttackSkill_AttackFlag (_attacker, skillflag, false) | weaponTypeAttackFlag;
			// Every listed chara is attacked with zero knockback. Null entries are skipped so that
			// a missing chara does not stop the loop.
			for (int i = 0; i < list.Count; i++) { // ダメージを与えるモード。ターゲットは上限人数につく
				Pair<CharaBehavior,float> p = list [i];
				CharaBehavior chara = p.Chara;
				if (chara == null) {
					continue;
				}
				// ダメージ
				_attacker.Attack (eDamageType.Skill, 
					chara, 
					damage, 
					0f, 
					attackFlag,
					null,
					false, 
					maxTarget
				);

			}

			{
				// A non-zero _skillparam3 enables an extra Force damage. The Epsilon comparison
				// treats values this small as zero.
				float dspd = _skillparam3;
				//吹き飛ばし
				if (Mathf.Abs (dspd) > UnityEngine.Mathf.Epsilon) {
					// For example, hp 1000, _skillparam3 0.1, _skillChainRate 1.2 and sAtk 1 give
					// floor(120) = 120. It goes through the static AttackOther with the caster
					// passed as its argument.
					int dam = Mathf.FloorToInt (hp * _skillparam3 * _skillChainRate * sAtk);
					CharaBehavior.AttackOther (eDamageType.Force, _attacker, dam, 0f, 0);
				}
			}

			// The timed buff/debuff block runs only when at least one of skillparam4, skillparam5
			// or skillparam6 is non-zero.
			if (Mathf.Abs (skillparam4) > UnityEngine.Mathf.Epsilon ||
				Mathf.Abs (skillparam5) > UnityEngine.Mathf.Epsilon ||
				Mathf.Abs (skillparam6) > UnityEngine.Mathf.Epsilon) {

				// バフ・デバフ
				CharaStatus.TimePowerUpData addSupportEffectParam = new CharaStatus.TimePowerUpData ();
				// skillparam4, skillparam5 and skillparam6 become the attack, defense and move
				// parts of the timed effect.
				addSupportEffectParam._attack = skillparam4;
				addSupportEffectParam._defense = skillparam5;
				addSupportEffectParam._move = skillparam6;

				// skillparam0 serves as the effect's duration.
				float supportTime = skillparam0;

				// The effect is applied to the caster itself and is tagged with
				// SKILL_TYPE.DAMAGED_ATTACK.
				_attacker._charaStatus.setSupport2 (
					_attacker, 
					null, 
					0, 
					ABILITY_TYPE.NONE,
					SKILL_TYPE.DAMAGED_ATTACK,
					addSupportEffectParam, 
					supportTime, 
					true
				);
			}

			// Setting _bAttack makes the early return fire on later calls. Clearing _bAttackReq
			// stops the same request from triggering again.
			_bAttack = true;
			_bAttackReq = false;
		}
    }

    /// <summary>
	/// Skillを使用しているcharaが弾で攻撃する
    /// </summary>
    internal void Exec_DAMAGED_SHOOT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
    {
        // Same once-only guard as the melee variant: only one bullet is fired until _bAttack is
        // reset.
        if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// ダメージはスキルパラメータの威力*レベル補正+
			int hp = _attacker._param.hpMax;
			float sAtk = statusAtk;
			float basicDamage = getBasicSkillAttack (false);
			// Uses the same HP-based formula as DAMAGED_ATTACK, floor(hpMax * _skillparam1 *
			// basicDamage).
			int damage = Mathf.FloorToInt (hp * _skillparam1 * basicDamage);

			// The bullet's effect prefab name is derived from the caster's parameters.
			string shotName = BattleEffectManager.Get().getBulletName_ShootNormal(_attacker._param);

			// Players shoot toward negative x and enemies toward positive x. vecX multiplies
			// shotSpeed to give the bullet's velocity.
			float vecX = (_type == eCharaType.PLAYER) ? -1f : 1f;
			// Passes true as the last argument here, whereas the melee version passes false, so
			// the resulting flags may differ.
			long attackFlag = AttackSkill_AttackFlag (_attacker, skillflag, true) | weaponTypeAttackFlag;
			// MULTIHITがあれば_nSkillTargetNum,なければ1
			int maxTarget = 1;
			// The skill's target count is used only when the MULTIHIT flag is present. Otherwise
			// the bullet is initialised with a cap of one.
			if (Constants.GetAttackFlag (attackFlag, ATTACK_FLAG.MULTIHIT)) {
				maxTarget = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			}

			// 念のためマネージャーの配下に
			GameObject ggg = new GameObject("bullet");
			// An empty holder object is parented under Group_Bullet. The Bullet component goes on
			// the holder, and the loaded effect instance is handed to it.
			ggg.transform.parent = BattleManager.Get().Group_Bullet;
			// Loads the prefab from Resources under "Effect/". The 'as' cast yields null when the
			// loaded asset is not a GameObject.
			GameObject shot = Object.Instantiate (Resources.Load ("Effect/" + shotName)) as GameObject;
			Bullet bullet = ggg.AddComponent<Bullet> ();
			bullet.Initialize (
				 shot,
				_attacker,
				_type,
				new Vector2 (_attacker._param.shotSpeed * vecX, 0f),
				damage,
				attackFlag,
				0.0f,
				eDamageType.Skill,
				true,
				maxTarget
			);

			// When isBitBossRandomZLine returns true, the bullet keeps the caster's x and y, but
			// its z is replaced with randomLinePosZ().
			if (_attacker._param.isBitBossRandomZLine ()) {
				Vector3 initPos = _attacker.cachedTransform.position;
				initPos.z = randomLinePosZ();
				bullet.setPosition (initPos);
			}

			{
				// Same blow-away step as in DAMAGED_ATTACK, driven by _skillparam3.
				float dspd = _skillparam3;
				// 吹き飛ばし
				if (Mathf.Abs (dspd) > UnityEngine.Mathf.Epsilon) {
					// For example, hp 800, _skillparam3 0.05, chain rate 1 and sAtk 2 give
					// floor(80) = 80 Force damage.
					int dam = Mathf.FloorToInt (hp * _skillparam3 * _skillChainRate * sAtk);
					CharaBehavior.AttackOther (eDamageType.Force, _attacker, dam, 0f, 0);
				}
			}

			if (Mathf.Abs (skillparam4) > UnityEngine.Mathf.Epsilon ||
			    Mathf.Abs (skillparam5) > UnityEngine.Mathf.Epsilon ||
			    Mathf.Abs (skillparam6) > UnityEngine.Mathf.Epsilon) {

				// バフ・デバフ
				CharaStatus.TimePowerUpData addSupportEffectParam = new CharaStatus.TimePowerUpData ();
				addSupportEffectParam._attack = skillparam4;
				addSupportEffectParam._defense = skillparam5;
				addSupportEffectParam._move = skillparam6;

				float supportTime = skillparam0;

				// Same self-buff as DAMAGED_ATTACK, tagged instead with SKILL_TYPE.DAMAGED_SHOOT.
				_attacker._charaStatus.setSupport2 (
					_attacker, 
					null, 
					0, 
					ABILITY_TYPE.NONE,
					SKILL_TYPE.DAMAGED_SHOOT,
					addSupportEffectParam, 
					supportTime, 
					true
				);
			}

			_bAttack = true;
			_bAttackReq = false;
		}
    }

    /// <summary>
	/// Skillを使用しているcharaに補助効果と毒を付加
    /// </summary>
    internal void Exec_DAMAGED_SUPPORT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
    {
        // Applies at most once per activation, through the usual _bAttack guard.
        if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// サポートスキルの効果
			float power = _skillparam2 * _skillChainRate * statusAtk;

			// The support is applied to the caster, with _skillparam1 * _skillChainRate as the
			// first rate and _skillparam3 as the last argument.
			_attacker._charaStatus.SetSupport (_attacker, 
				_skillparam1 * _skillChainRate,
				0f, 
				skillflag,
				0,
				0f,
				0f,
				0f,
				0f,
				_skillparam3
			);
			// The poison count is _skillparam3 divided by 4.2 and truncated, with 4.2 also passed
			// alongside. For example, _skillparam3 of 10 gives 2, and anything under 4.2 gives 0.
			_attacker._charaStatus.SetPoison (_attacker, 
				(int)(_skillparam3 / 4.2f), 
				power, 
				4.2f,
				0, 
				true);
			//毒状態を付加

			_bAttack = true;
			// Clears the request after _bAttack is set, matching the other one-shot skills.
			_bAttackReq = false;
		}

    }
    /// <summary>
	/// Skillを使用しているcharaが
	/// 攻撃（前）
	/// 自分の足元からskillparam2の前方、幅skillparam3の範囲で判定する
    /// </summary>
    internal void Exec_ATTACK_FRONT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
    {
        // A single frontal sweep per activation.
        if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// 前
			float vecX = (_type == eCharaType.PLAYER) ? -1f : 1f;	

			// ターゲットは反対陣営
			eCharaType target = (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
			// 攻撃力はスキルパラメータの威力*レベル補正+
			float basicDamage = getBasicSkillAttack (true);
			// Unlike the DAMAGED_ variants, this damage does not involve max HP: it is
			// floor(basicDamage * _skillparam1).
			int damage = Mathf.FloorToInt (basicDamage * _skillparam1);

			int maxTarget = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			// Every member of the opposing side is checked against a box in front of the caster.
			// This differs from a nearest-enemy search.
			List<CharaBehavior> list = BattleManager.Get().GetMemberList (target, true, false,true,false);

			long attackFlag = AttackSkill_AttackFlag (_attacker, skillflag, false) | weaponTypeAttackFlag;
			// The caster's push power is added to the _skillparam4 knockback for every hit.
			float atkDist = _attacker._charaStatus.GetSupportAtkPushPower_near();
			float knockback = _skillparam4;
			Vector3 attackerPos = _attacker.cachedTransform.position;

			for(int i=0; i<list.Count; i++) { // ダメージを与えるモード。ターゲットは上限人数につく
				CharaBehavior chara = list[i];
				if (chara == null)  continue;

				//rangeは自分の前X（skillparam2）で判定

				Vector3 charaPos = chara.cachedTransform.position;

				// Multiplying by vecX makes positive x mean "in front". For example, a player at
				// x=10 with vecX -1 and an enemy at x=7 give (7-10)*-1 = 3 ahead.
				float x = (charaPos.x - attackerPos.x) * vecX;
				// The sideways distance is absolute, so the box is symmetric in z.
				float z = Mathf.Abs (charaPos.z - attackerPos.z);
				//アタッカーとチャラの距離は、xaが-1なら左方向ならプラス、右方向ならマイナス　Zは絶対値
				float radius = chara._param.bodyRadius * chara._param.statusBodyRadius;	// 半径１.５程度なんだがどうしようか（バランス）

				// attPos.x-radius から とattPos.x+skillparam2+radius の間
				if(-radius <= x && x <= _skillparam2 + radius && 
						z <= _skillparam3 * 0.5f  + radius) {
					// A hit needs body overlap with a box running from one radius behind to
					// _skillparam2+radius ahead, and half of _skillparam3 plus radius sideways.
					// For example, radius 1.5, _skillparam2 4 and _skillparam3 2 give x in [-1.5,
					// 5.5] and z ≤ 2.5.
					_attacker.Attack (eDamageType.Skill, 
						chara,
						damage, 
						knockback + atkDist, 
						attackFlag,
						null,
						false,
						maxTarget);
				}
			}
			// Set even when no chara was inside the box, so the skill still counts as done.
			_bAttack = true; 
			_bAttackReq = false;
		}
    }

    /// <summary>
    /// Skillを使用しているchara以外の味方全員を補助
    /// </summary>
    internal void Exec_LOCKED_SUPPORT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
    {
        // This has no _bAttack guard. The buff is re-applied each time a new request is raised
        // during the skill.
        if (_bAttackReq) {
            _bAttackReq = false;
            // Targets the caster's own side.
            List<CharaBehavior> el = BattleManager.Get().GetMemberList(_type, true, false, true, false);
			// The list is narrowed in place according to _iparam0.
			checkJobFlag(ref el, _iparam0);
			// The caster is removed, so only other allies receive this buff.
			el.Remove (_attacker);
            // Both the attack and guard rates are scaled by the chain rate. Move, critical and
            // attack speed come from _skillparam4 to _skillparam6 unscaled.
            float attackSupportRate = this._skillparam1 * _skillChainRate;
            float guardSupportRate = this._skillparam2 * _skillChainRate;
            long skillFlag = this.skillflag;
            float move = _skillparam4;
            float critical = _skillparam5;
            float atk_speed = _skillparam6;

            Exec_LOCKED_SUPPORT_common(el, attackSupportRate, guardSupportRate, skillFlag,move,critical,atk_speed);

            //効果音。１回鳴ればいい
            if (_bSeHit == false) {
                // _bSeHit is a shared field, so the start sound plays once per use even if several
                // requests arrive.
                SoundManager.GetSePlayer().PlaySE("SE_HISSATSU_START_01",
                    _attacker.cachedTransform.position,
                    1.0f, false);
                _bSeHit = true;
            }
        }
        // 最大尺終了
        if (BattleManager.Get().GetBattleTime() >= (_attacker._behaviorTime + _skillparam3)) {
            // Checked on every call, independently of requests. For example, a _behaviorTime of 12
            // and _skillparam3 of 5 end the skill once battle time reaches 17.
            _bEndReq = true;
        }
    }


    /// <summary>
    /// ターゲットタイプで選んだ味方を補助
    /// </summary>
    internal void Exec_LOCKED_SUPPORT_TARGET(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
    {
        if (_bAttackReq) {
            _bAttackReq = false;

            bool bAlive;

            eCharaType ctype = _type;

            // skillparam0 is stored as a float and is truncated to an int before being cast to
            // TARGET_TYPE.
            TARGET_TYPE ttype = (TARGET_TYPE)(int)skillparam0;

            List<CharaBehavior> list = BattleManager.Get()
                .GetMemberList(
                    ctype,
                    ttype,
                    _attacker,
                    null,
                    out bAlive);
			// Same _iparam0 filtering as in LOCKED_SUPPORT.
			checkJobFlag(ref list, _iparam0);

			float atkRate = _skillparam1 * _skillChainRate;
			float grdRate = _skillparam2 * _skillChainRate;
			long skillFlag = skillflag;
            float move = _skillparam4;
            float critical = _skillparam5;
            float atk_speed = _skillparam6;
            // Unlike LOCKED_SUPPORT, the caster is not removed, so it is buffed whenever the
            // target type selects it.
            Exec_LOCKED_SUPPORT_common(list, atkRate, grdRate, skillFlag,move,critical,atk_speed);

            //効果音。１回鳴ればいい
            if (_bSeHit == false) {
                // Plays only once, through the shared _bSeHit flag.
                SoundManager.GetSePlayer().PlaySE("SE_HISSATSU_START_01",
                    _attacker.cachedTransform.position,
                    1.0f, false);
                _bSeHit = true;
            }
        }
        // 最大尺終了
        if (BattleManager.Get().GetBattleTime() >= (_attacker._behaviorTime + _skillparam3)) {
            // Ends on the same time limit as the other LOCKED_ skills: _behaviorTime +
            // _skillparam3.
            _bEndReq = true;
        }

    }

	/// <summary>
	/// Shared by both LOCKED_SUPPORT variants. It gives every non-null chara the same support,
	/// sourced from the caster, with the caster's current animation length plus one second as the
	/// final argument.
	/// </summary>
	private void Exec_LOCKED_SUPPORT_common(List<CharaBehavior> charaList, float attack_rate, float gurd_rate, long skill_flag,float move,float critical,float atk_speed)
    {
        for (int i = 0; i < charaList.Count; ++i) {
            CharaBehavior chara = charaList[i];
            if (chara == null) continue;
            // Each call applies one SetSupport with the given rates and flag. The zero arguments
            // are passed through unchanged.
            chara._charaStatus.SetSupport(
                _attacker, 
				attack_rate, 
				gurd_rate, 
                skill_flag,
                0,
				move,
				critical,
                atk_speed,
                0f,
                _attacker._animState.length + 1f
            );
        }
    }

    /// <summary>
    /// Skillを使用しているcharaの敵全員を妨害（幻惑、力抜く など）
    /// </summary>
    internal void Exec_LOCKED_CURSE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
    {
        if (_bAttackReq) {
            // skillflag is read before the request is cleared and is used as the curse flag for
            // every target.
            long curseFlag = this.skillflag;
            _bAttackReq = false;
            // 敵すべてを妨害
            eCharaType type = (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
            // Every member of the opposing side is a target, with no range check.
            List<CharaBehavior> el = BattleManager.Get().GetMemberList(type, true, false, true, false);

            for (int i = 0; i < el.Count; ++i) {
                CharaBehavior chara = el[i];
                if (chara == null) continue;
                // Each enemy is cursed with the same fixed extra arguments (false, 1f, false).
                this.exec_curse(chara, curseFlag, false,1f,false);
            }

            //効果音。１回鳴ればいい
            if (_bSeHit == false) {
                SoundManager.GetSePlayer().PlaySE("SE_HISSATSU_START_01",
                    _attacker.cachedTransform.position,
                    1.0f, false);
                _bSeHit = true;
            }

        }
        // 最大尺終了
        if (BattleManager.Get().GetBattleTime() >= (_attacker._behaviorTime + _skillparam3)) {
            // Same time-based end as the other LOCKED_ skills.
            _bEndReq = true;
        }
    }

    /// <summary>
	/// Skillを使用しているcharaの味方全員にリジェネを付加
    /// </summary>
    /// <param name="target">回復対象</param>
    internal void Exec_REGENERATION(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, bhSkill.eHealTarget target)
    {
        // The regeneration is handed out once per activation.
        if (_bAttack) return;
        if (motionEnd || _bAttackReq) {
            List<CharaBehavior> el = BattleManager.Get().GetMemberList(_type, true, false, true, false);
			checkJobFlag(ref el, _iparam0);

			// ヒールスキルの屬性乗算チェック
			float powHeal = 0f;
			long healskillflag = skillflag;
			// HealSkill_HealFlag returns the adjusted heal flag and fills powHeal through its out
			// parameter. Both are passed to every ally.
			healskillflag = HealSkill_HealFlag (_attacker, healskillflag, out powHeal);

            // _skillparam3 is truncated to an int frame count, so 7.9 becomes 7.
            int frame = (int)_skillparam3;
            float basicHeal = getBasicSkillAttack(true);
            // For example, basicHeal 120 and _skillparam1 0.5 give floor(60) = 60 per tick.
            int heal = Mathf.FloorToInt(basicHeal * _skillparam1);
            float interval = _skillparam2;

            for (int i = 0; i < el.Count; ++i) {
                CharaBehavior chara = el[i];
                if (chara == null) continue;
				// The caster is not removed from the list, so it also gets regeneration if it
				// passes the job filter.
				chara._charaStatus.SetRegeneration(frame, interval, heal, healskillflag, powHeal, _attacker);
            }
            _bAttack = true;
            _bAttackReq = false;
            // Plays once, together with the single application above.
            SoundManager.GetSePlayer().PlaySE("SE_MAGIC_CURE_01");
        }
    }
	/// <summary>
	/// Kind_ATTACK_HIGHJUMPの計算部
	/// ジャンプする、居場所を覚えておく。
	/// </summary>
	/// <param name="motionEnd">モーションEND</param>
	/// <param name="_bAttack">攻撃してたらtrue</param>
	/// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	/// <param name="_bEndReq">終了リクエストたったらtrue</param>
	internal void Exec_ATTACK_HIGHJUMP(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// 飛ぶ
		if (_initFlag == false) {
			// Runs only on the first call. _targetList stores the indices of charas already hit
			// and is emptied for this jump.
			_targetList.Clear ();
			Transform trans = _attacker.cachedTransform;
			// The jump goes _skillparam2 units forward: negative x for players, positive x for
			// enemies.
			float vecX = (_type == eCharaType.PLAYER) ? -_skillparam2 : _skillparam2;
			Vector3 pos = trans.position;
			// The start position is stored before the offset so that the return jump can come back
			// to it.
			_backPosition = pos;	// 記憶しておくよ
			pos.x += vecX;
			float left = GroundManager.GetPosXMin ();
			float right = GroundManager.GetPosXMax ();
			// For a big-boss enemy, the right limit is pulled in by the boss line distance so the
			// landing point stays inside it.
			if (this._type == eCharaType.ENEMY && this._attacker._param.isBigBossType ()) {
				// ボスいる場合は引く
				float dist = BattleManager.Get().GetBossLineDist();
				right -= dist;
			}

			// The landing x is clamped into the ground's bounds. For example, with bounds -10..10,
			// a target of 13 becomes 10.
			if (pos.x < left) {
				pos.x = left;
			} else if (pos.x > right) {
				pos.x = right;
			}
				

			float animTime = _attacker._animState.length;
			// Both jump arguments derive from the animation length. A length of 2 gives 1.5 and
			// 16.
			_attacker.setJump (animTime - 0.5f, animTime * 8f, ref pos, null);
			// Prevents the jump from restarting on later calls.
			_initFlag = true;
		}

		// 自分もジャンプ中を終えたら次の動作
		if (_attacker.isJump() == false && !_bAttack) {
			//攻撃
			if (!_bAttack) {
				// たたきつけ

				float rng = skillparam4;
				// When skillparam4 is below Epsilon, the normal attack radius is used. For
				// example, rng 0, attackRadius 2 and statusAtkRadius 1.5 give 3. Otherwise it is
				// rng * statusAtkRadius.
				float fAtkRadius = ((rng < Mathf.Epsilon) ? (_attacker._param.attackRadius* _attacker._param.statusAtkRadius) : rng * _attacker._param.statusAtkRadius);
				_attacker._isLastNormalAttack = true;
				// Refreshes _nearEnemyList around the landing point before the slam is resolved.
				_attacker.UpdateNearEnemyListF(fAtkRadius);
				if (_attacker._nearEnemyList.Count > 0) {
					float basicDamage = getBasicSkillAttack(true);
					int damage = Mathf.FloorToInt(basicDamage * _skillparam1);
					long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
					float atkDist = _attacker._charaStatus.GetSupportAtkPushPower_near();
					// With MULTIHIT, every nearby enemy is struck. Without it, only the first list
					// entry is struck.
					if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT) == true) { // ダメージを与えるモード。ターゲットは上限人数につく
						int maxTarget = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;

						for (int i = 0; i  < _attacker._nearEnemyList.Count; i++) {
							Pair<CharaBehavior,float> p = _attacker._nearEnemyList[i];
							CharaBehavior chara = p.Chara;
							if (chara == null) {
								continue;
							}

							float knockback = _skillparam3;
							// The _targetList index check stops any chara from being struck twice
							// during this jump.
							if (_targetList.IndexOf (chara._index) < 0) {
								_attacker.Attack (eDamageType.Skill, chara, damage, knockback + atkDist, attackFlag, null, false, maxTarget);
								_targetList.Add (chara._index);
							}
						}

					} else {
					// 複数攻撃じゃない場合は一番近い敵
						CharaBehavior chara = _attacker._nearEnemyList[0].Chara;
						// The first entry of _nearEnemyList is used. It gets the _skillparam3
						// knockback plus push power, with no target cap argument.
						if (chara != null) {
							_attacker.Attack (eDamageType.Skill, chara, damage, _skillparam3 + atkDist, attackFlag);
						}
					}
					// A hit gives a stronger shake than the 0.2 used when the slam lands on
					// nothing.
					CameraManager.Get ().SetShake (1f, 1f);

				} else {
					CameraManager.Get ().SetShake (1f, 0.2f);
				}

				// Set before the return jump starts, so the slam cannot repeat while the caster is
				// in the air.
				_bAttack = true;

				// 戻る。位置は記憶しておいた戻る
				_attacker.setJump (0.5f, 1f, ref _backPosition, null);
			}
		} else if (_attacker.isJump() == false) {
			// Once the return jump has also finished, the skill requests its end.
			if (_bAttack == true) {
				// 終了
				_bEndReq = true;
			}
		}
	}

	/// <summary>
	/// charaが周囲の味方を回復させる。
	/// </summary>
	/// <param name="motionEnd">モーションEND</param>
	/// <param name="_bAttack">攻撃してたらtrue</param>
	/// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	/// <param name="_bEndReq">終了リクエストたったらtrue</param>
	/// <param name="bSoundTiming">バフサウンドを出すタイミングならtrue。つまり時間を確保した間隔セットしてくれって</param>
	internal void Exec_LOCKED_HEAL(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq, ref bool bSoundTiming)
	{
		// A countdown driven by the battle's delta time. Each time it reaches zero, one heal pulse
		// fires.
		_timeCounter -= BattleManager.GetDeltaTime();
		if (_timeCounter <= 0f) {
			// The reset to _skillparam2 means pulses repeat every _skillparam2 seconds. For
			// example, a value of 1.5 gives a pulse every 1.5 seconds.
			_timeCounter = _skillparam2;
			// This is only ever set true here. Clearing it is left to the caller.
			bSoundTiming = true;

			// ヒールスキルの屬性乗算チェック
			long healskillflag = skillflag;
			float powHeal = 0f;
			// Recomputed on every pulse, so the flag and powHeal follow the caster's current
			// state.
			healskillflag = HealSkill_HealFlag (_attacker, healskillflag, out powHeal);

			// 味方をhealで計算
			List<CharaBehavior> list = BattleManager.Get().GetMemberList(_type, true, false, true, false);
			checkJobFlag(ref list, _iparam0);
			float basicHeal = getBasicSkillAttack(true);
			// The same heal amount is computed once per pulse and used for every ally.
			int heal = Mathf.FloorToInt(basicHeal * _skillparam1);
			for (int i = 0; i < list.Count; ++i) {
				CharaBehavior chara = list[i];
				if (chara == null) continue;
				// The caster heals others but never itself.
				if (chara != this._attacker) {
					chara.Heal(heal, healskillflag, powHeal, true, _attacker, eDamageType.Skill);
				}
			}
		}
		// 最大尺終了
		if (BattleManager.Get().GetBattleTime() >= (_attacker._behaviorTime + _skillparam3)) {
			// Ends on the time limit _behaviorTime + _skillparam3, whatever pulse is pending.
			_bEndReq = true;
		}
	}

	/// <summary>
	/// 空から攻撃
	/// </summary>
	/// <param name="motionEnd">モーションEND</param>
	/// <param name="_bAttack">攻撃してたらtrue</param>
	/// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	internal void Exec_FALL_AREA(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		// After the strike coroutine has started, later calls do nothing.
		if (_bAttack) return;

		// Starts on the first call, without waiting for motionEnd or _bAttackReq.
		if (_initFlag == false) {
			// まず攻撃してきたってフラグ
			_attacker._isLastNormalAttack = true;
			BattleParam param = _attacker._param;
			_initFlag = true;

			// 魔法エフェクト
			int effectFlag = param.effectFlag;
			// When str0 is empty, _skillparam6 picks the effect: 0 gives the normal air-strike
			// effect, and any other value gives the thunderbolt one. A non-empty str0 is prefixed
			// with "Prefab/".
			string effectMagicEffectStr = this.str0;
			if (string.IsNullOrEmpty (effectMagicEffectStr)) {
				// なんかの系統やな
				int mf2 = (int)_skillparam6;
				if (mf2 == 0) {
					effectMagicEffectStr = getAirStrike_MagicEffName (effectFlag);
				} else {
					effectMagicEffectStr = getAirStrike_MagicEffNameThunderbolt (effectFlag);
				}
			} else {
				// str魔法のパスをくだされ
				effectMagicEffectStr = "Prefab/" + effectMagicEffectStr;
			}
				

			// The strike centre is _skillparam3 units in front of the caster.
			float vecX = (_type == eCharaType.PLAYER) ? -_skillparam3 : _skillparam3;

			Vector3 pos = _attacker.cachedTransform.position;
			pos.x += vecX;

			float left = GroundManager.GetPosXMin ();
			float right = GroundManager.GetPosXMax ();
			// The centre is clamped to the ground's x range so the strike never lands off the
			// field.
			if (pos.x < left) {
				pos.x = left;
			} else if (pos.x > right) {
				pos.x = right;
			}

			// ターゲット数
			int maxTarget = (this._nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			// The coroutine runs on the caster's MonoBehaviour, so it depends on the caster
			// staying active.
			_attacker.StartCoroutine (AirAreaStrike (
				pos,
				0f,
				effectMagicEffectStr,
				maxTarget));
			// _bAttackReq is not cleared here. Only _bAttack blocks further calls.
			_bAttack = true;
		}

	}


	/// <summary>
	/// 目の前に空から攻撃
	/// </summary>
	/// <param name="motionEnd">モーションEND</param>
	/// <param name="_bAttack">攻撃してたらtrue</param>
	/// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	internal void Exec_SHOOT_FRONT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			// AttackStateと似ては居る
			_attacker._isLastNormalAttack = true;
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag;
			// The ISAIRSTRIKE flag is added to whatever the skill and weapon flags produced.
			attackFlag = Constants.AddAttackFlag(attackFlag, ATTACK_FLAG.ISAIRSTRIKE);	// 当るのだ

			// ターゲットは反対陣営
			eCharaType target = (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
			// 攻撃力はスキルパラメータの威力*レベル補正+
			float basicDamage = getBasicSkillAttack(true);
			int damage = Mathf.FloorToInt(basicDamage * _skillparam1);

			// The strike centre lies _skillparam2 in front of the caster.
			float vecX = (_type == eCharaType.PLAYER) ? -_skillparam2 : _skillparam2;

			Vector3 pos = _attacker.cachedTransform.position;
			pos.x += vecX;

			float up = GroundManager.GetPosZMin ();
			float dn = GroundManager.GetPosZMax ();
			// z is forced to the middle of the ground's depth range, so the strip is centred
			// across the field.
			pos.z = (up + dn) * 0.5f;
			float left = GroundManager.GetPosXMin ();
			float right = GroundManager.GetPosXMax ();
			if (pos.x < left) {
				pos.x = left;
			} else if (pos.x > right) {
				pos.x = right;
			}


			List<CharaBehavior> list = BattleManager.Get().GetMemberList(target, true, false,true,false);

			//効果音とか
			float shotImageDelay = 0f;
			float attackTiming = _skillparam3;
			int heroFlg = _attacker._param.effectFlag;
			// A _skillparam4 below Epsilon, including negative values, falls back to a spear
			// length of 1.5.
			float spearLength = (_skillparam4 < Mathf.Epsilon) ? 1.5f : _skillparam4;
			string str = getAirStrike_ArrowEffName(_attacker._param); // 雨矢は固定と言う風聞

			// ターゲット数
			int maxTarget = (this._nSkillTargetNum > 0) ? _nSkillTargetNum : 1;

			// 遷移がちょっと遅いので、第一陣					
			for(int i=0; i<list.Count; i++) { // ダメージを与えるモード。ターゲットは上限人数につく
				CharaBehavior chara = list[i];
				if (chara == null)  continue;

				Transform tr = chara.cachedTransform;

				// Distances are measured from the strip centre, not from the caster.
				float x = Mathf.Abs (tr.position.x - pos.x);
				float z = Mathf.Abs(tr.position.z - pos.z);
				// エフェクトと判定の一致
				float radius = chara._param.bodyRadius * chara._param.statusBodyRadius * 0.5f;
				float zz = GroundManager.groundDepth;
				// A hit requires x < halfBodyRadius + spearLength/2 and z < halfBodyRadius + 0.75
				// * groundDepth. For example, body radius 1, spear length 3 and depth 4 give x < 2
				// and z < 3.5.
				if (x < (radius + spearLength * 0.5f) && z < (radius + 1.5f * zz * 0.5f)) {
					// アタック
					_attacker.StartCoroutine(AirStrike(
						chara,
						damage,
						attackFlag,
						attackTiming, // バランスよくしてくだされ
						shotImageDelay,
						str,
						maxTarget,
						0f));
					// Each struck target's effect starts 0.07 seconds after the previous one.
					shotImageDelay += 0.07f;
				}
			}

			// ここから２陣は、エフェクト位置だけ指定して撃つ
			/// --------------------------------------------------------------------------					
			// 範囲は1.5ずつ
			int i_spearCountEffect = Mathf.Max(1, (int)(spearLength / 1.5f));
			// The effect columns are centred on pos.x. For example, a spear length of 4.5 gives 3
			// columns at pos.x-1.5, pos.x and pos.x+1.5.
			Vector3 spearEffP0 = new Vector3(pos.x - (i_spearCountEffect - 1)* 1.5f * 0.5f, pos.y, pos.z);
			// Each column places three effects lowered by 0.5 in y, at z offsets of -1, -2.5 and
			// +0.5 from the centre.
			for(int k=0; k<i_spearCountEffect; k++) {
				// 辺ベクトルは1.5fずつ伸びてゆく
				Vector3 vec1 = spearEffP0;
				vec1.x += k * 1.5f;

				Vector3 vec2 = new Vector3 (vec1.x, vec1.y-0.5f, vec1.z - 1f * 1);
				_attacker.StartCoroutine(AirStrikePosition(vec2, heroFlg, shotImageDelay, str));
				// Delays rise by 0.1 after the first two effects of a column only. The third
				// effect shares its delay with the next column's first.
				shotImageDelay += 0.1f;
				// もう一つ
				Vector3 vec3 = new Vector3 (vec1.x, vec1.y-0.5f, vec1.z - 1f - 1.5f * 1);
				_attacker.StartCoroutine(AirStrikePosition(vec3, heroFlg, shotImageDelay, str));
				shotImageDelay += 0.1f;
				Vector3 vec4 = new Vector3 (vec1.x, vec1.y-0.5f, vec1.z - 1f + 1.5f * 1);
				// Effect-only strikes: these carry no damage arguments.
				_attacker.StartCoroutine(AirStrikePosition(vec4, heroFlg, shotImageDelay, str));
			}

			_bAttack = true;
			_bAttackReq = false;
		}
	}

	// 1チェンネルは左から右へ、6チャンネルは上から下へかいな

	public static bool[][] makeFieldBitArea(int field_area, int x, int z, bool bEdge) {
		// The grid has groundDepth rows of groundWidth cells and is indexed as [z][x].
		int depth = GroundManager.groundDepth;
		int width = GroundManager.groundWidth;

		bool[][] ret = new bool[depth][];
		for (int i = 0; i < ret.Length; i++) {
			ret [i] = new bool[width];
		}

		// Allocation lives in this overload; the filling logic is shared with the ref overload.
		makeFieldBitArea (ref ret, field_area, x, z, bEdge);

		return ret;
	}
	/// <summary>
	/// Marks cells from a 6-wide, 3-deep pattern held in the low 18 bits of field_area, centred on
	/// (x, z). Every cell is cleared first.
	/// </summary>
	public static void makeFieldBitArea(ref bool[][] ret, int field_area, int x, int z, bool bEdge) {
		int depth = GroundManager.groundDepth;
		int width = GroundManager.groundWidth;

		// あたり判定の作成
		for (int i = 0; i < ret.Length; i++) {
			// Clearing makes reused arrays safe to refill with a new pattern.
			for (int k = 0; k < ret[i].Length; k++) {
				ret [i] [k] = false;
			}
		}
		int szX = x;
		int szZ = z;
		// The incoming x and z are the centre. The pattern's corner sits 3 columns left and 1 row
		// back, so a centre of (5, 2) gives a corner of (2, 1).
		x = szX - 3;
		z = szZ - 1;	// zが最小値の計算

		// xzが真ん中来てるので、左上を求める
		if (bEdge) {
			// With bEdge, the whole 6x3 block is shifted to stay inside the grid. For example,
			// width 10 with centre x 9 gives a corner of 6, which is then moved to 4.
			if (x < 0) {
				x = 0;
			}
			if (x + 6 > width) {
				x = width - 6;
			}
			if (z < 0) {
				z = 0;
			}
			if (z + 3 > depth) {
				z = depth - 3;
			}
		}

		// Bit i maps to column i%6 and row i/6 relative to the corner. The loop stops early once
		// no set bits remain. For example, 0b1000001 marks the corner and the cell one row below
		// it.
		for(int i=0; field_area != 0 && i<18; i++) {
			int bitB = field_area & 0x01;
			field_area >>= 1;
			if (bitB != 0) {
				int xx = i % 6 + x;
				int zz = i / 6 + z;
				// Cells falling outside the grid are dropped rather than wrapped.
				if (0 <= zz && zz < ret.Length &&
					0 <= xx && xx < ret[zz].Length) {
					ret [zz] [xx] = true;
				}
			}
		}
	}

	/// <summary>
	/// 空からゾーンなエフェクト
	/// </summary>
	/// <param name="motionEnd">モーションEND</param>
	/// <param name="_bAttack">攻撃してたらtrue</param>
	/// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	internal void Exec_SNIPE_AREA(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// AttackStateと似ては居る
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag;
			attackFlag = Constants.AddAttackFlag(attackFlag, ATTACK_FLAG.ISAIRSTRIKE);	// 当るのだ

			// ターゲットは反対陣営
			eCharaType target = (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
			// 攻撃力はスキルパラメータの威力*レベル補正+
			float basicDamage = getBasicSkillAttack(true);
			int damage = Mathf.FloorToInt(basicDamage * _skillparam1);

			// The shared _targetBehaviorList is filled fresh here and cleared again at the end, so
			// no entries survive this call.
			_targetBehaviorList.Clear();
			BattleManager.Get().GetMemberList(_targetBehaviorList, target, true, false, true, false);
			List<CharaBehavior> list = _targetBehaviorList;


			//効果音とか
			float shotImageDelay = 0f;
			float attackTiming = _skillparam3;
			// _skillparam2 is truncated to the 18-bit pattern that makeFieldBitArea uses.
			int bitPointNumber = (int) _skillparam2;
			int heroFlg = _attacker._param.effectFlag;
			// ０矢 １剣 ２槍 ３雷
			string str = string.Empty;
			// _skillparam4 selects the effect: 0 arrow, 1 slash, 2 spear, 3 thunder. Any other
			// value leaves str empty.
			int di = (int)_skillparam4;
			if (di == 0) {
				str = getAirStrike_ArrowEffName (_attacker._param); // 雨矢は固定と言う風聞
			} else if (di == 1) {
				str = getAirStrike_SlashEffName(heroFlg);
			} else if (di == 2) {
				str = getAirStrike_SpearEffName(heroFlg);
			} else if (di == 3) {
				str = getAirStrike_ThunderEffName(heroFlg);
			}

			// 攻撃者の位置を中心に範囲を作る
			Vector3 atkPos = _attacker.cachedTransform.position;
			// The caster's grid cell is clamped so the pattern centre is always a valid cell.
			int atkPointX = Mathf.Clamp(GroundManager.GetGroundX(atkPos.x), 0, GroundManager.groundWidth - 1);
			int atkPointZ = Mathf.Clamp(GroundManager.GetGroundZ(atkPos.z), 0, GroundManager.groundDepth - 1);
			// The pattern is edge-clamped, so the whole 6x3 area stays on the grid around the
			// caster.
			bool[][] bitPoint = makeFieldBitArea(bitPointNumber, atkPointX, atkPointZ, true);	// boolをそろえよう
			// A zero pattern yields an all-false grid of the same size. It records which cells
			// already had a target struck.
			bool[][] checkPoint = makeFieldBitArea(0, 0, 0, true);	// boolをそろえよう
			// ターゲットの人が法陣内にいる判定で出す。誰もいなかったら、法陣を形成する

			// ターゲット数
			int maxTarget = (this._nSkillTargetNum > 0) ? _nSkillTargetNum : 1;

			for(int i=0; i<list.Count; i++) { // ダメージを与えるモード。ターゲットは上限人数につく
				CharaBehavior chara = list[i];
				if (chara == null)  continue;
				// フィールド上に来ているかどうかの判定
				bool bIns = false;
				Vector3 chpos = chara.cachedTransform.position;
				int charaX = GroundManager.GetGroundX (chpos.x);
				int charaZ = GroundManager.GetGroundZ (chpos.z);
				// The bounds checks come before the lookup, so charas outside the grid are skipped
				// without an index error.
				if (0 <= charaZ && 0 <= charaX && 
					charaZ < bitPoint.Length && charaX < bitPoint [charaZ].Length
					&& bitPoint[charaZ][charaX]) {
					// The occupied cell is marked so the effect-only pass below does not cover it
					// again.
					checkPoint [charaZ] [charaX] = true;
					bIns = true;
				}

				if (bIns) {
					// 攻撃
					_attacker.StartCoroutine(AirStrike(
						chara,
						damage,
						attackFlag,
						attackTiming, // バランスよくしてくだされ
						shotImageDelay,
						str,
						maxTarget,
						0f));
					// Struck targets are staggered by 0.05 seconds. The effect-only pass continues
					// from the same accumulated delay.
					shotImageDelay += 0.05f;
				}
			}

			// 誰もいない場所はエフェクトだけ発動させる
			for(int z=0; z<GroundManager.groundDepth; z++) {
				for(int x = 0; x < GroundManager.groundWidth; x++) {
					// Pattern cells with no struck target get only a visual strike, staggered by
					// 0.03 seconds.
					if (bitPoint[z][x] == true && checkPoint[z][x] == false) {
						Vector3 vv = GroundManager.GetPos (x, z);
						_attacker.StartCoroutine (AirStrikePosition (vv, heroFlg, shotImageDelay, str));
						shotImageDelay += 0.03f;
					}
				}
			}
			// Leaves the shared list empty for the next user.
			_targetBehaviorList.Clear();
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルを使用しているcharaを無敵化
	/// </summary>
	/// <param name="motionEnd">モーションEND</param>
	/// <param name="_bAttack">攻撃してたらtrue</param>
	/// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	/// <param name="_bEndReq">終了リクエストたったらtrue</param>
	internal void Exec_STEEL_GUARD(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			// The guard duration is _skillparam3 scaled by the chain rate. For example, 4 seconds
			// at a 1.5 rate gives 6.
			float time = _skillparam3 * _skillChainRate;
			// Any non-zero _skillparam2, after truncation, switches to the whole team. This
			// includes the caster, since it is not removed from the list.
			bool isTeam = ((int)_skillparam2 != 0) ? true : false;	// 味方対象ならtrue
			if (isTeam) {
				// 味方全員対象
	            List<CharaBehavior> el = BattleManager.Get().GetMemberList(_type, true, false, true, false);
				// パラメータを弄る
	            for (int i = 0; i < el.Count; ++i) {
	                CharaBehavior chara = el[i];
	                if (chara == null) continue;
					chara._charaStatus.SetSteelGuard(time);
	            }
			} else {
				_attacker._charaStatus.SetSteelGuard(time);
			}

			_bAttack = true;
			_bAttackReq = false;
			// The skill ends as soon as the guard is applied.
			_bEndReq = true;
		}
	}

	/// <summary>
	/// 呪いの魔法弾をうて
	/// </summary>
	/// <param name="motionEnd">モーションEND</param>
	/// <param name="_bAttack">攻撃してたらtrue</param>
	/// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	internal void Exec_SHOOT_CURSE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// 攻撃力はスキルパラメータの威力*レベル補正+
			float basicDamage = getBasicSkillAttack(true);
			int damage = Mathf.FloorToInt(basicDamage * _skillparam1);

			BattleParam prm = _attacker._param;
			float vecX = (_type == eCharaType.PLAYER)? -1f : 1f;	// 左向きなら左に撃つ

			string shotName = BattleEffectManager.Get().getBulletName_ShootNormal(prm);
			// str0 can override the default bullet name through CheckOverrideEffectName.
			shotName = BattleEffectManager.CheckOverrideEffectName(shotName, this.str0);

			GameObject ggg = new GameObject("bullet");
			ggg.transform.parent = BattleManager.Get().Group_Bullet;
			GameObject shot = Object.Instantiate (Resources.Load ("Effect/" + shotName)) as GameObject;
			Bullet bullet = ggg.AddComponent<Bullet> ();

			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			// The CURSE flag is always added, on top of the skill and weapon flags.
			attackFlag = Constants.AddAttackFlag(attackFlag, ATTACK_FLAG.CURSE);

		// MULTIHITがあれば_nSkillTargetNum,なければ1
			int maxTarget = 1;
			// As in DAMAGED_SHOOT, the target count matters only with MULTIHIT.
			if (Constants.GetAttackFlag (attackFlag, ATTACK_FLAG.MULTIHIT)) {
				maxTarget = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			}
			bullet.Initialize (shot,
				_attacker,
				_type,
				new Vector2(prm.shotSpeed * vecX, 0f),
				damage,
				attackFlag,
				0f,
				eDamageType.Skill,
				true,
				maxTarget);

			// This uses isBigBossType, not the check in DAMAGED_SHOOT, to decide whether the
			// bullet's z comes from randomLinePosZ.
			if (_attacker._param.isBigBossType ()) {
				// 大きくて全域弾なら一列になる
				Vector3 initPos = _attacker.cachedTransform.position;
				initPos.z = randomLinePosZ ();
				bullet.setPosition (initPos);
			}

			_bAttack = true;
			_bAttackReq = false;
		}

	}

	/// <summary>
	/// 呪い攻撃
    /// </summary>
    /// <param name="motionEnd">モーションEND</param>
    /// <param name="_bAttack">攻撃してたらtrue</param>
    /// <param name="_bAttackReq">攻撃リクエスト来てたらtrue</param>
	internal void Exec_ATTACK_CURSE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// Always uses the normal attack radius, scaled by the status multiplier.
			float fAtkRadius = _attacker._param.attackRadius * _attacker._param.statusAtkRadius;
			_attacker.UpdateNearEnemyListF(fAtkRadius);
			// With no enemy in range, nothing is struck, but the skill is still marked as done
			// below.
			if (_attacker._nearEnemyList.Count > 0) {
				float basicDamage = getBasicSkillAttack(true);
				int damage = Mathf.FloorToInt(basicDamage * _skillparam1);
				long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
				// The CURSE flag is added after the skill and weapon flags are combined.
				attackFlag = Constants.AddAttackFlag(attackFlag, ATTACK_FLAG.CURSE);
				float atkDist = _attacker._charaStatus.GetSupportAtkPushPower_near();

				bool bMultiHit = Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT);
				if (bMultiHit == true) {
					// ダメージを与えるモード。ターゲットは上限人数につく
					// ターゲット数
					int maxTarget = (this._nSkillTargetNum > 0) ? _nSkillTargetNum : 1;

					for (int i = 0; i < _attacker._nearEnemyList.Count; i++) {
						Pair<CharaBehavior,float> p = _attacker._nearEnemyList[i];
						CharaBehavior chara = p.Chara;
						if (chara == null) {
							continue;
						}

						// There is no _targetList check here, so duplicate entries in the near
						// list would each be attacked.
						_attacker.Attack(eDamageType.Skill, chara, damage, atkDist, attackFlag, null, false, maxTarget);
					}
				} else {
					// Without MULTIHIT, the target comes from GetTargetEnemy rather than the near
					// list.
					CharaBehavior chara = GetTargetEnemy(_attacker);			
					if (chara != null) {
						float ext=  chara.cachedTransform.position.x - _attacker.cachedTransform.position.x;
						// The caster turns only when the x gap exceeds 0.01. A target on the left
						// (ext < 0) gives the PLAYER facing, which matches players shooting toward
						// negative x.
						if (Mathf.Abs(ext) > 0.01f) {
							// 左右判定はあり
							_attacker.charaMat.SetDirection( (ext< 0) ? eCharaType.PLAYER : eCharaType.ENEMY);
						}
						_attacker.Attack(eDamageType.Skill, chara, damage, atkDist, attackFlag);
					}

				}
			}
			// Set whether or not any enemy was near, so the skill does not retry.
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：ATTACK_HIGHJUMP2。param2 前方へ跳び、着地点の半径 param4(0なら通常攻撃の半径)の相手全員を叩いて戻る
	/// </summary>
	internal void Exec_ATTACK_HIGHJUMP2(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// Until _initFlag is set, only jumpForward runs, and the call returns before any slam
		// logic.
		if (_initFlag == false) {
			jumpForward(_skillparam2);
			return;
		}
		// Landing, striking and returning are delegated, with _skillparam4 as the radius argument.
		slamAndReturn(_skillparam4, ref _bAttack, ref _bEndReq);
	}

	/// <summary>
	/// スキルタイプ：DAMAGED_ATTACK_ALL。ダメージを受けたら、自分の最大HP x param1 のダメージを相手全員に与える
	/// </summary>
	internal void Exec_DAMAGED_ATTACK_ALL(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// The damage is HP-based, as in DAMAGED_ATTACK, and is computed once for all targets.
			int damage = Mathf.FloorToInt(_attacker._param.hpMax * _skillparam1 * getBasicSkillAttack(false));
			// Every member of the opposing side is a target, regardless of distance.
			List<CharaBehavior> list = BattleManager.Get().GetMemberList(opponentType(), true, false, true, false);
			// _skillparam3 is passed to attackList along with the merged skill and weapon flags.
			attackList(list, damage, _skillparam3, AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag);
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：STEEL_GUARD_MOVE。param3 の TARGET_TYPE で選んだ param1 体(武器 skillflag で絞る)を param2 秒鉄壁にする。自分は行動を続ける
	/// </summary>
	internal void Exec_STEEL_GUARD_MOVE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// The guard is applied once per activation, but the end check below runs on every call.
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			// _skillparam3 selects which allies are candidates.
			List<CharaBehavior> list = getTargetFriends(_skillparam3);
			// The candidates are narrowed by the weapon bits in skillflag before the random pick.
			checkWeaponFlag(ref list, skillflag);
			// A random subset of _skillparam1 members, truncated to an int, is kept.
			list = pickRandom(list, (int)_skillparam1);
			for (int i = 0; i < list.Count; ++i) {
				// Each chosen ally gets _skillparam2 * _skillChainRate seconds of steel guard.
				list[i]._charaStatus.SetSteelGuard(_skillparam2 * _skillChainRate);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
		// The end request depends only on motionEnd, so the skill can end whether or not the guard
		// was applied.
		if (motionEnd) _bEndReq = true;
	}
}
