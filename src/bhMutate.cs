using UnityEngine;

//! 変異した姿(写した相手)で近くの敵を攻撃する
//! Only while mutated: the character strikes the nearest foe in reach with the attack of the one
//! it copied, times the copy's attack rate, at the copied one's pace. The hit lands once per
//! motion (baseAttackBehavior).
public class bhMutate : baseAttackBehavior
{
	int _atkVal;

	//! コンストラクタ
	public bhMutate(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.Mutate;
	}

	public override bool CheckEntry()
	{
		//行動可能時間以内かどうか
		if (_battleManager.GetBattleTime() < _chara._actionTime)
		{
			return false;
		}

		// 変異が終わるまでは何もしない
		if (!_chara.isMutated())
		{
			return false;
		}

		CharaBehavior target = _chara.GetNearEnemy();
		if (target == null)
		{
			return false;
		}

		// The copied one's attack and pace; its own when the copied one is gone.
		CharaBehavior source = _chara.GetMutateChara();
		BattleParam param = (source != null) ? source._param : _chara._param;
		_atkVal = Mathf.FloorToInt(param.normalAtk * _chara.GetMutateAttackRate());

		_chara.SetState(eCharaState.Attack);
		_chara.ResetActionTime(param.attackSpeed * _chara._charaStatus.GetSupportAtkSpeed() * _chara._charaStatus.GetSupportAtkSpeed2(), 0);

		faceTarget(target);
		_chara._attackTarget = target;
		startMotion(target);

		return true;
	}

	protected override void execAction()
	{
		CharaBehavior target = _chara.GetNearEnemy(_targetChara, 1.0f);
		if (target)
		{
			BattleParam param = _chara._param;
			_chara.Attack(eDamageType.Normal, target, _atkVal, _chara._charaStatus.GetSupportAtkPushPower_near(), param.attackFlag | param.weaponTypeAttackFlag);
		}
	}
}
