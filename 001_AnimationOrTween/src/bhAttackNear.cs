using UnityEngine;

//! 近接攻撃
public class bhAttackNear : baseBehavior
{
	/// <summary>
	/// Strikes the nearest foe in attack reach; the hit lands once per swing in ExecActionEvent
	/// (the motion's action event, or the end of the motion), guarded by _bAttack.
	/// </summary>
	bool _bAttack;
	CharaBehavior _targetChara;
	eDamageType _dmgType;

	//! コンストラクタ
	public bhAttackNear(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.AttackNear;
	}

	public override void ClearBaseBehavior()
	{
		_targetChara = null;
		base.ClearBaseBehavior();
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
		float critical = param.GetAbilityCritical(_chara._type, target, false, eDamageType.Normal);
		float critical_chance = critical + param.criticalRate
			 + _chara._charaStatus.GetSupportCritical()
			 + _chara._charaStatus.GetSupportCritical2();
		if (UnityEngine.Random.Range(0.0f, 1.0f) <= critical_chance)
		{
			_dmgType = eDamageType.Critical;
			_chara.SetState(eCharaState.SpAttack);
		}
		else
		{
			_dmgType = eDamageType.Normal;
			_chara.SetState(eCharaState.Attack);
		}

		// The next swing waits attackSpeed seconds, shortened by the supports and the ability rate.
		float atk_speed = _chara._charaStatus.GetSupportAtkSpeed() * _chara._charaStatus.GetSupportAtkSpeed2() * param.GetAbilityAtkSpeedRate();
		_chara.ResetActionTime(param.attackSpeed * atk_speed, 0);

		float x_len = target.cachedTransform.position.x - _chara.cachedTransform.position.x;
		if (Mathf.Abs(x_len) > 0.01f)
		{
			_chara.charaMat.SetDirection(x_len < 0 ? eCharaType.PLAYER : eCharaType.ENEMY);
		}

		_bAttack = false;
		_targetChara = target;
		_chara._attackTarget = target;

		//モーション終了で終了させる
		_animetionTime = _chara._animState.length;

		return true;
	}

	public override bool Execute()
	{
		if (_chara.IsAlive() == false)
		{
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
		if (_bAttack)
		{
			return;
		}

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
		_bAttack = true;
		_targetChara = null;
	}

	public override void finishTask()
	{
		base.finishTask();
		_targetChara = null;
	}
}
