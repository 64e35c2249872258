using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! 大型ボス(ドラゴン)のなぎ払い攻撃
//! A big boss reaches from the edge of its body: every foe within its attack radius of the body
//! is swept by one blow, which lands once per motion (baseAttackBehavior).
public class bhAttackDragon : baseAttackBehavior
{
	//! コンストラクタ
	public bhAttackDragon(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.AttackDragon;
	}

	//! 体の端から攻撃半径までの距離
	float reach()
	{
		BattleParam param = _chara._param;
		return param.bodyRadius * param.statusBodyRadius + param.attackRadius * param.statusAtkRadius;
	}

	public override bool CheckEntry()
	{
		//行動可能時間以内かどうか
		if (_battleManager.GetBattleTime() < _chara._actionTime)
		{
			return false;
		}

		List<Pair<CharaBehavior, float>> list = _battleManager.FindNear(_chara, enemyType, reach());
		if (list.Count == 0)
		{
			return false;
		}

		//クリティカル計算(アビリティの分はない)
		setAttackState(0.0f, eCharaState.Attack, eCharaState.SpAttack);

		resetActionTime(_chara._param.attackSpeed);

		_chara._attackTarget = list[0].Chara;
		startMotion(null);

		return true;
	}

	protected override void execAction()
	{
		// 当たる瞬間に届いている相手すべて
		attackAllNear(reach(), _dmgType);
	}
}
