/*
 * Dodge behavior: when a bullet is flagged near within 3.0 and the character is free (past walk
 * time, not countering, parachuting, jumping, in a busy state or a skill action), it starts a
 * jump.
 */
using UnityEngine;
using chUtils;

//! 弾がきたらジャンプして回避
public class bhJumpSkip : baseBehavior
{
	//! コンストラクタ
	public bhJumpSkip(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.JumpSkip;
	}
	
	public override bool CheckEntry()
	{
		//行動可能時間以内かどうか
		if( _battleManager.GetBattleTime() < _chara._walkTime)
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

		//攻撃中、ダメージ中は止める
		eCharaState state = _chara.GetState();
		// Attacking, damaged, dead, won and skill states all block the dodge; other states fall
		// through.
		switch (state)
		{
			//死亡中、攻撃中(一度に何回も攻撃させない)、ダメージ中
			case eCharaState.Attack:
			case eCharaState.SpAttack:
			case eCharaState.Shot:
			case eCharaState.SpShot:
			case eCharaState.Guard:
			case eCharaState.Stun:
			case eCharaState.ColliHit:
			case eCharaState.DamageS:
			case eCharaState.DamageL:
			case eCharaState.Dead:
			case eCharaState.Win:
			case eCharaState.Skill:
			case eCharaState.SkillAccumulate:
			case eCharaState.Extra:
				return false;
		}

		if(_chara.isSkillAction)
		{
			return false;
		}

		//ジャンプを行う
		if( _chara._bNearBullet && _chara._fNearBulletLen < 3.0f )
		{
			_chara.setJump( 0.55f, 1.5f );

			return true;
		}

		return false;
	}
	
	public override bool Execute()
	{
		// Ends at once; the jump set in CheckEntry carries on without this behavior.
		return true;
	}
}
