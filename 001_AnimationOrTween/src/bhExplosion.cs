using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! 敵に近づいたら自爆する
public class bhExplosion : baseBehavior
{
	/// <summary>
	/// Once a foe is in attack reach the character blows up: every foe in reach takes its attack,
	/// and it falls itself. The blast goes off once, in ExecActionEvent, guarded by _bExplode.
	/// </summary>
	bool _bExplode;

	//! コンストラクタ
	public bhExplosion(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.Explosion;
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

		//近くに敵がいるかどうか
		if (_chara.GetNearEnemy() == null)
		{
			return false;
		}

		_chara.SetState(eCharaState.Attack);
		_bExplode = false;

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
		if (_animetionTime <= 0 || !_chara.isStatePlaying(_chara.GetState()))
		{
			ExecActionEvent();
			// Having fallen in the blast, it stays in this behaviour and picks no other this frame.
			return _chara.IsAlive();
		}
		return false;
	}

	public override void ExecActionEvent()
	{
		if (_bExplode)
		{
			return;
		}
		_bExplode = true;

		BattleParam param = _chara._param;
		long attackFlag = param.attackFlag | param.weaponTypeAttackFlag;
		float push_power = _chara._charaStatus.GetSupportAtkPushPower_near();

		// 爆発のエフェクト
		_battleEffectManager.SetParticleSystem(BattleEffectManager.getBombEffect_SPREAD(0, param.effectFlag), _chara.cachedTransform.position + GroundManager.GetOffsetEffect(), Vector3.one);

		eCharaType findType = (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<Pair<CharaBehavior, float>> list = _battleManager.FindNear(_chara, findType, param.attackRadius * param.statusAtkRadius);
		for (int i = 0; i < list.Count; i++)
		{
			_chara.Attack(eDamageType.Normal, list[i].Chara, param.normalAtk, push_power, attackFlag);
		}

		// 自爆
		CharaBehavior.AttackOther(eDamageType.Force, _chara, param.hp, 0f, 0);
	}
}
