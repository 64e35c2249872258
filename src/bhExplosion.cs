using UnityEngine;

//! 敵に近づいたら自爆する
//! Once a foe is in attack reach the character blows up: every foe in reach takes its attack, and
//! it falls itself. The blast goes off once (baseAttackBehavior).
public class bhExplosion : baseAttackBehavior
{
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
		startMotion(null);

		return true;
	}

	public override bool Execute()
	{
		if (_chara.IsAlive() == false)
		{
			return true;
		}
		// Having fallen in the blast, it stays in this behaviour and picks no other this frame.
		return base.Execute() && _chara.IsAlive();
	}

	protected override void execAction()
	{
		BattleParam param = _chara._param;

		// 爆発のエフェクト
		_battleEffectManager.SetParticleSystem(BattleEffectManager.getBombEffect_SPREAD(0, param.effectFlag), _chara.cachedTransform.position + GroundManager.GetOffsetEffect(), Vector3.one);

		attackAllNear(param.attackRadius * param.statusAtkRadius, eDamageType.Normal);

		// 自爆
		CharaBehavior.AttackOther(eDamageType.Force, _chara, param.hp, 0f, 0);
	}
}
