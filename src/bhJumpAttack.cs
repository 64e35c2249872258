/*
 * Jump attack for a character: CheckEntry picks a nearby enemy, rolls normal or critical damage,
 * sets the attack state and launches a jump that may shift forward or back. Execute counts down
 * the animation time and ends on timeout or landing, calling ExecActionEvent, which hits only once
 * per jump. finishTask records the time and jump count that space out later jumps.
 */
using System;
using UnityEngine;
using chUtils;

//! ジャンプ攻撃
public class bhJumpAttack : baseBehavior
{
	bool _bOnMove;
	bool _bAttack;
	CharaBehavior _targetChara;
	eDamageType _dmgType;
	int _nJumpNum;
	float _fLastAttack_time;
	
	//! コンストラクタ
	public bhJumpAttack(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.JumpAttack;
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

		if (_chara._isCounterReq)
		{
			return false;
		}

		if (_chara.isParachuting())
		{
			return false;
		}
		
		//ジャンプ中は止める
		if (_chara.isJump())
		{
			return false;
		}

		//最後の攻撃から1.5-4.5秒ほどは待つ
		if(Time.time - _fLastAttack_time < 1.5f + UnityEngine.Random.value * 3f)
		{
			return false;
		}

		//10%の確率でスキップ
		if(UnityEngine.Random.value < 0.1f && _nJumpNum != 0)
		{
			_fLastAttack_time = Time.time;
			return false;
		}

		//近くに敵がいるかどうか
		CharaBehavior target = null;
		if(_chara._enemyTarget != null)
		{
			target = _chara.GetNearEnemy(_chara._enemyTarget, 0.6f);
		}
		if ( _chara._attackTarget != null && target == null )
		{
			target = _chara.GetNearEnemy( _chara._attackTarget, 1.0f );
		}
		if(target == null)
		{
			target = _chara.GetNearEnemy();
		}

		if (target != null)
		{
			//クリティカル計算
			BattleParam targetParam = _chara._param;
			eCharaType targetType = _chara._type;

			float critical = targetParam.GetAbilityCritical(targetType, target, false, eDamageType.Normal);
			// The summed chance is compared to a roll in 0 to 1; a total of 0.25 gives a critical,
			// using SpAttack, on about a quarter of jumps.
			float critical_chance = critical + targetParam.criticalRate
				 + _chara._charaStatus.GetSupportCritical()
				 + _chara._charaStatus.GetSupportCritical2();
			if (_chara._isCounterReq)
			{
				_dmgType = eDamageType.Normal;
				_chara.SetState(eCharaState.SpAttack);
			}
			else if (UnityEngine.Random.Range(0.0f, 1.0f) <= critical_chance)
			{
				_dmgType = eDamageType.Critical;
				_chara.SetState(eCharaState.SpAttack);
			}
			else
			{
				_dmgType = eDamageType.Normal;
				_chara.SetState(eCharaState.Attack);
			}


			float atk_speed = _chara._charaStatus.GetSupportAtkSpeed() * _chara._charaStatus.GetSupportAtkSpeed2() * _chara._param.GetAbilityAtkSpeedRate();
			_chara.ResetActionTime(1.0f * atk_speed, 0);

			float x_len = target.cachedTransform.position.x - _chara.cachedTransform.position.x;
			if (Mathf.Abs(x_len) > 0.01f)
			{
				_chara.charaMat.SetDirection(x_len < 0 ? eCharaType.PLAYER : eCharaType.ENEMY);
			}

			// Saved so Execute can restore the move request that is cleared for the jump.
			_bOnMove = _chara._isMoveReq;
			_chara._isMoveReq = false;
			_bAttack = false;
			_targetChara = target;
			_chara._attackTarget = target;

			Vector3 pos = _chara.cachedTransform.position;

			//前後 70%
			if (UnityEngine.Random.value < 0.7f)
			{
				eCharaType charaType = _chara.charaMat.GetDirection();
				float mov = 0;
				if (charaType == eCharaType.ENEMY)
				{
					mov = 1.2f;
				}
				else
				{
					mov = -1.2f;
				}

				if (UnityEngine.Random.value < 0.1f)
				{
					mov *= -1f;
				}

				pos.x += mov;
			}

			// The jump gets half the animation length while the timer gets all of it; Execute ends
			// on the timer or on landing, whichever comes first.
			_chara.setJump(_chara._animState.length * 0.5f, 1.5f, ref pos);

			//モーション終了で終了させる
			_animetionTime = _chara._animState.length;

			return true;
		}

		return false;
	}

	public override bool Execute()
	{
		if (_chara.IsAlive() == false)
		{
			return true;
		}
		_animetionTime -= BattleManager.GetDeltaTime();
		if (_animetionTime <= 0 || !_chara.isJump() )
		{
			ExecActionEvent();
			_chara._isMoveReq = _bOnMove;
			_targetChara = null;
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

		BattleParam targetParam = _chara._param;
		long attackFlag = targetParam.attackFlag | targetParam.weaponTypeAttackFlag;
		int atkVal = targetParam.normalAtk;

		//半分ダメージ
		if(targetParam.jobType == JOB_TYPE.ARCHERY ||
			targetParam.jobType == JOB_TYPE.WIZARD ) 
		{
			float rate = 0.5f;
			skillParameter param = targetParam.GetAbility_Param0( ABILITY_TYPE.InFighter );
			if( param != null )
			{
				rate = param.param0;
			}

			atkVal = (int)(atkVal * rate );
		}

		if (_chara._nearEnemyList.Count > 0)
		{
			// MULTIHIT hits every near-list entry that has a Chara; otherwise only the enemy found
			// near the chosen target within 1.0 is hit, and ResetReturnTime runs if none is found.
			if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT))
			{
				float push_power = _chara._charaStatus.GetSupportAtkPushPower_near();
				_chara._nearEnemyList.ForEach((target) =>
				{
					if (target.Chara == null)
					{
						return;
					}
					_chara.Attack(_dmgType, target.Chara, atkVal, push_power, attackFlag);
				});
			}
			else
			{
				CharaBehavior target = _chara.GetNearEnemy(_targetChara, 1.0f);

				if ( target )
				{
					float push_power = _chara._charaStatus.GetSupportAtkPushPower_near();

					_chara.Attack(_dmgType, target, atkVal, push_power, attackFlag);
				}
				else
				{
					_chara.ResetReturnTime();
				}
			}
		}
		_bAttack = true;
		_targetChara = null;
	}

	public override int Terminate()
	{
		_onProcess = false;

		return 0;
	}

	public override bool Interrupted()
	{
		_onProcess = false;
		return true;
	}

	public override void finishTask()
	{
		base.finishTask();
		_targetChara = null;
		// Starts the 1.5 to 4.5 second wait in CheckEntry and enables its random skip.
		_fLastAttack_time = Time.time;
		_nJumpNum++;
	}
}
