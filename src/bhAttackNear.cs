using UnityEngine;

//! 近接攻撃
//! Strikes the nearest foe in attack reach; the hit lands once per swing (baseAttackBehavior).
public class bhAttackNear : baseAttackBehavior
{
	//! コンストラクタ
	public bhAttackNear(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.AttackNear;
	}

	public override bool CheckEntry()
	{
		//行動可能時間以内かどうか
		if (_battleManager.GetBattleTime() < _chara._actionTime)
		{
			return false;
		}

		if (_chara.isParachuting())
		{
			return false;
		}

		//ジャンプ中は攻撃しない
		if (_chara.isJump())
		{
			return false;
		}

		// The chosen target comes first, then the last one struck, then the nearest foe in reach.
		CharaBehavior target = null;
		if (_chara._enemyTarget != null)
		{
			target = _chara.GetNearEnemy(_chara._enemyTarget, 1.0f);
		}
		if (_chara._attackTarget != null && target == null)
		{
			target = _chara.GetNearEnemy(_chara._attackTarget, 1.0f);
		}
		if (target == null)
		{
			target = _chara.GetNearEnemy();
		}

		if (target == null)
		{
			return false;
		}

		//クリティカル計算
		BattleParam param = _chara._param;
		setAttackState(param.GetAbilityCritical(_chara._type, target, false, eDamageType.Normal), eCharaState.Attack, eCharaState.SpAttack);

		// The next swing waits attackSpeed seconds, shortened by the supports and the ability rate.
		resetActionTime(param.attackSpeed);

		faceTarget(target);
		_chara._attackTarget = target;
		startMotion(target);

		return true;
	}

	protected override void execAction()
	{
		BattleParam param = _chara._param;
		long attackFlag = param.attackFlag | param.weaponTypeAttackFlag;
		int atkVal = param.normalAtk;
		float push_power = _chara._charaStatus.GetSupportAtkPushPower_near();

		if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT))
		{
			// MULTIHIT strikes every foe in reach.
			_chara.UpdateNearEnemyListF(param.attackRadius * param.statusAtkRadius);
			_chara._nearEnemyList.ForEach((target) =>
			{
				_chara.Attack(_dmgType, target.Chara, atkVal, push_power, attackFlag);
			});
		}
		else
		{
			// Only the chosen foe, if it is still in reach; otherwise the character stays where it is.
			CharaBehavior target = _chara.GetNearEnemy(_targetChara, 1.0f);
			if (target)
			{
				_chara.Attack(_dmgType, target, atkVal, push_power, attackFlag);
			}
			else
			{
				_chara.ResetReturnTime();
			}
		}
	}
}
