/*
 * Lone advance: when no enemy is near and every ally returned by GetMemberList has the STOP move
 * type, or the character is berserk, the character walks toward the column at groundWidth on its
 * own row, stopping on arrival or when an enemy comes near.
 */
using System.Collections.Generic;
using UnityEngine;
using chUtils;

//! 送りの前進
public class bhMoveAlone : baseBehavior
{
	
	//! コンストラクタ
	public bhMoveAlone(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.MoveAlone;
	}

	public override bool CheckEntry()
	{
		//行動可能時間以内かどうか
		if( _battleManager.GetBattleTime() < _chara._walkTime)
		{
			return false;
		}

		if (_chara.isParachuting())
		{
			return false;
		}
		
		//近くに敵がいるかどうか
		if(_chara.GetNearEnemy() != null)
		{
			return false;
		}
		
		bool all_stop = true;
		
		//味方が全員停止中か
		List<CharaBehavior> members = _battleManager.GetMemberList(_chara._type, true, false, true, false);
		foreach( CharaBehavior member in members )
		{
			if(member._param.moveType != MOVE_TYPE.STOP)
			{
				all_stop = false;
				break;
			}
		}
		
		if( all_stop || _chara._berserk )
		{
			_chara._moveTarget = GroundManager.GetPos( GroundManager.groundWidth, _chara.GroundZ() );
			_chara.SetState(eCharaState.Walk);
			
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

		//移動目標に向かう
		if( _chara.MoveTo( _chara._moveTarget, false ) < 0.02f )
		{	// 移動終了
			// 移動に利用していた相手方向は反映しない
			_chara._moveTarget = _chara.cachedTransform.position;
			
			//行動終了
			return true;
		}
		
		//近くで敵が見えたら攻撃
		if(_chara.GetNearEnemy() != null)
		{
			// Ends the walk as soon as an enemy is near, even mid-route.
			return true;
		}

		return false;
	}
}
