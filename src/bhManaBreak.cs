/*
 * Mana break: with at least one mana stored and no enemy near, the character walks to a ground
 * column chosen from the mana count, then repeats a SpAttack there. _state steps through 0 (set
 * the move target), 1 (wait for arrival, then start attacking) and 2 (attacking), and Execute sets
 * it back to 0 when an enemy appears, mana runs out or the character leaves the column or z band.
 * ExecActionEvent shakes the mana panel and deals one mana damage per hit.
 */
using UnityEngine;
using chUtils;

//! マナブレイク
public class bhManaBreak : baseBehavior
{
	int _state;
	
	//! コンストラクタ
	public bhManaBreak(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.ManaBreak;
		_state = 0;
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

		//攻撃中、ダメージ中は止める
		eCharaState state = _chara.GetState();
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
		
		//マナの埋まり具合
		PanelManaGage manaGage = InterfaceManager.Get().GetManaGagePanel();
		int manaNum = manaGage.GetCurrentManaNum();
		
		//マナが一つでも貯まっているか
		if(manaNum <= 0)
		{
			return false;
		}

		//近くに敵がいれば行わない
		if(_chara.GetNearEnemy() != null)
		{
			return false;
		}
		
		//床なら移動する
		if(_state == 0)
		{
			//移動
			_chara._isMoveReq = true;
			//Manaブレイクを理由にして移動
			_chara._isMoveManaBreak = true;
			int breakGroundX = getBreakGroundX(manaNum);
			_chara._moveTarget = GroundManager.GetPos(breakGroundX, 0);
			// The target is the column's position at row 0, offset 0.71 on x, with z fixed at 0.2,
			// inside the 0.15 to 0.25 band checked later.
			_chara._moveTarget.x += 0.71f;
			_chara._moveTarget.z = 0.2f;
			
			_state++;
			
			// Returns false so entry waits for a later call, after the move has begun.
			return false;
		}
		else if(_state == 1)
		{
			//目的地が変わったら更新
			int breakGroundX = getBreakGroundX(manaNum);
			Vector3 pos = _chara.cachedTransform.position;
			if(GroundManager.GetGroundX(pos.x) != breakGroundX)
			{
				_chara._moveTarget = GroundManager.GetPos(breakGroundX, 0);
				_chara._moveTarget.x += 0.71f;
				_chara._moveTarget.z = 0.2f;
			}

			if(_chara._moveTarget.z <= 0.25f && _chara._moveTarget.z >= 0.15f)
			{
				Vector3 sub = _chara._moveTarget - pos;
				//止まった
				if(sub.sqrMagnitude < 0.25f * 0.0025f)
				{
					//攻撃に動作を切り替える
					_chara.SetState(eCharaState.SpAttack);
					_animetionTime = _chara._animState.length;
					_chara._isMoveManaBreak = false;

					_state++;
					
					return true;
				}
			}
			else
			{
				// If the target z has left the 0.15 to 0.25 band, the break is abandoned without
				// entering.
				_chara._isMoveManaBreak = false;
				
				_state++;
				
				return false;
			}
		}
		
		return false;
	}
	
	public override bool Execute()
	{
		if (_chara.IsAlive() == false)
		{
			return true;
		}
		
		//近くで敵が見えたら終了
		if(_chara.GetNearEnemy() != null)
		{
			_state = 0;
			return true;
		}
		
		//マナの埋まり具合
		PanelManaGage manaGage = InterfaceManager.Get().GetManaGagePanel();
		int manaNum = manaGage.GetCurrentManaNum();
		
		//マナが一つも無くなったら終了
		if(manaNum <= 0)
		{
			_state = 0;
			return true;
		}
	
		//アニメーションが終了していたさらに状態を更新する
		_animetionTime -= BattleManager.GetDeltaTime();
		if(_animetionTime <= 0)
		{
			//床が異なる場合終了
			int breakGroundX = getBreakGroundX(manaNum);
			Vector3 pos = _chara.cachedTransform.position;
			// Rechecked on every loop because the mana count, and so the chosen column, can change
			// between attacks.
			if(GroundManager.GetGroundX(pos.x) != breakGroundX || pos.z > 0.25f || pos.z < 0.15f)
			{
				_state = 0;
				return true;
			}
			
			_chara.SetState(eCharaState.SpAttack);
			_animetionTime = _chara._animState.length;
		}
		
		return false;
	}
	
	private int getBreakGroundX(int mana_num)
	{
		int breakGroundX = 0;
		// On the kBattle0508C field, 7 or more mana gives column 0, 4 to 6 gives column 1 and
		// fewer gives column 2; elsewhere 4 or fewer gives 1, else 0. E.g. 5 mana gives 1 there
		// and 0 elsewhere.
		if(_groundManager && _groundManager._kBattleFieldType == BattleManager.eBattleFieldType.kBattle0508C)
		{
			if(mana_num >= 7)
			{
				breakGroundX = 0;
			}
			else if(mana_num >= 4)
			{
				breakGroundX = 1;
			}
			else
			{
				breakGroundX = 2;
			}
		}
		else
		{
			breakGroundX = (mana_num <= 4 ? 1 : 0);
		}
		
		return breakGroundX;
	}
	
	
	public override void ExecActionEvent()
	{
		//インパクトなりフレームなり該当するようであれば浮動ダメージ処理を行う
		Vector3 pos = _chara.cachedTransform.position;
		// Only hits at z 0.25 or below affect the mana panel.
		if(pos.z <= 0.25f)
		{
			//画面を揺らす
			PanelManaGage panel = InterfaceManager.Get().GetManaGagePanel();
			panel.shakeManaPanel(1f, 18f);
			
			//ダメージ処理
			panel.addManaDamage(1);
		}
	}
}
