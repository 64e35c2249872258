/*
 * Serves as the base for attack behaviours. Subclasses put their hit in execAction and use the
 * helpers here for the critical roll, the next-action delay, turning to face the target, and
 * hitting every enemy nearby. Whether the hit comes from an action event or from the motion
 * ending, it reaches execAction only through ExecActionEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! 攻撃モーション一回の振舞い(近接・射撃・なぎ払い・変異・回復・自爆)の基底
/*!
CheckEntry でモーションを始め(startMotion)、Execute はモーションの終わりまで待つ。
当たりはモーション一回に一度、execAction で出る: モーションのアクションイベント(ExecActionEvent)か、
それが来ないままモーションが終わった時。_bAttack がそれを守る。
*/
public class baseAttackBehavior : baseBehavior
{
	protected bool _bAttack;					//!< このモーションの当たりを出したか
	protected CharaBehavior _targetChara;		//!< 当たりの時の相手(当たりを出すまで)
	protected eDamageType _dmgType;				//!< クリティカル判定の結果

	//! コンストラクタ
	public baseAttackBehavior(CharaBehavior chr) : base(chr)
	{
	}

	public override void ClearBaseBehavior()
	{
		// Clearing the target means a reused behaviour does not keep a stale character.
		_targetChara = null;
		base.ClearBaseBehavior();
	}

	//! 相手方の種類
	protected eCharaType enemyType
	{
		get { return (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER; }
	}

	//! クリティカル判定(abilityCritical はアビリティの分)。当たれば spState、外れれば state のモーションにする
	protected void setAttackState(float abilityCritical, eCharaState state, eCharaState spState)
	{
		BattleParam param = _chara._param;
		// The ability chance, the base rate and both support bonuses are summed. For example, 0.05
		// + 0.1 + 0 + 0 gives 0.15, so a roll of 0.12 is critical.
		float critical_chance = abilityCritical + param.criticalRate
			 + _chara._charaStatus.GetSupportCritical()
			 + _chara._charaStatus.GetSupportCritical2();
		// Random.Range over floats can return 1.0, so a total of 1 or more is always critical.
		if (UnityEngine.Random.Range(0.0f, 1.0f) <= critical_chance)
		{
			_dmgType = eDamageType.Critical;
			_chara.SetState(spState);
		}
		else
		{
			_dmgType = eDamageType.Normal;
			_chara.SetState(state);
		}
	}

	//! 次の行動まで interval 秒。サポートとアビリティの攻撃速度の倍率で縮む
	protected void resetActionTime(float interval)
	{
		// The interval is scaled by the product of the three multipliers. For example, 2.0 × 0.9 ×
		// 1.0 × 0.8 gives 1.44 seconds.
		float atk_speed = _chara._charaStatus.GetSupportAtkSpeed() * _chara._charaStatus.GetSupportAtkSpeed2() * _chara._param.GetAbilityAtkSpeedRate();
		_chara.ResetActionTime(interval * atk_speed, 0);
	}

	//! 相手の方を向く(横に 0.01 以内なら向きを変えない)
	protected void faceTarget(CharaBehavior target)
	{
		float x_len = target.cachedTransform.position.x - _chara.cachedTransform.position.x;
		if (Mathf.Abs(x_len) > 0.01f)
		{
			// A target to the left, with a negative offset, passes PLAYER; any other target passes
			// ENEMY.
			_chara.charaMat.SetDirection(x_len < 0 ? eCharaType.PLAYER : eCharaType.ENEMY);
		}
	}

	//! モーションを始める。target は当たりの時に使う相手(当たりの時に探すなら null)
	protected void startMotion(CharaBehavior target)
	{
		_bAttack = false;
		_targetChara = target;

		//モーション終了で終了させる
		_animetionTime = _chara._animState.length;
	}

	//! 体から radius 以内の相手すべてに通常攻撃を当てる
	protected void attackAllNear(float radius, eDamageType dmgType)
	{
		BattleParam param = _chara._param;
		// Character and weapon-type flags are combined with OR into a single flag set.
		long attackFlag = param.attackFlag | param.weaponTypeAttackFlag;
		float push_power = _chara._charaStatus.GetSupportAtkPushPower_near();
		List<Pair<CharaBehavior, float>> list = _battleManager.FindNear(_chara, enemyType, radius);
		for (int i = 0; i < list.Count; i++)
		{
			// Each character FindNear returns takes the normal attack value with the same push
			// power and flags.
			_chara.Attack(dmgType, list[i].Chara, param.normalAtk, push_power, attackFlag);
		}
	}

	public override bool Execute()
	{
		if (_chara.IsAlive() == false)
		{
			// A dead character ends the behaviour without landing its hit.
			return true;
		}
		_animetionTime -= BattleManager.GetDeltaTime();
		// Ends with the motion; the hit is forced if the motion gave no action event.
		if (_animetionTime <= 0 || !_chara.isStatePlaying(_chara.GetState()))
		{
			ExecActionEvent();
			return true;
		}
		return false;
	}

	public override void ExecActionEvent()
	{
		// The guard keeps execAction to one call per motion, even when the action event and the
		// motion's end both arrive.
		if (_bAttack)
		{
			return;
		}
		_bAttack = true;
		execAction();
		// The target is released right after the hit, because it is only needed until then.
		_targetChara = null;
	}

	//! このモーションの当たり(一度だけ呼ばれる)
	protected virtual void execAction()
	{
	}

	public override void finishTask()
	{
		base.finishTask();
		// The target is cleared after the base finish as well, so a stopped behaviour holds no
		// character.
		_targetChara = null;
	}
}
