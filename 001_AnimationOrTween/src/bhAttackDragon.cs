using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! 大型ボス(ドラゴン)のなぎ払い攻撃
public class bhAttackDragon : baseBehavior
{
	/// <summary>
	/// A big boss reaches from the edge of its body: every foe within its attack radius of the
	/// body is swept by one blow, which lands once per motion in ExecActionEvent, guarded by
	/// _bAttack.
	/// </summary>
	bool _bAttack;
	eDamageType _dmgType;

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

		eCharaType findType = (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<Pair<CharaBehavior, float>> list = _battleManager.FindNear(_chara, findType, reach());
		if (list.Count == 0)
		{
			return false;
		}

		//クリティカル計算
		BattleParam param = _chara._param;
		float critical_chance = param.criticalRate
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

		float atk_speed = _chara._charaStatus.GetSupportAtkSpeed() * _chara._charaStatus.GetSupportAtkSpeed2() * param.GetAbilityAtkSpeedRate();
		_chara.ResetActionTime(param.attackSpeed * atk_speed, 0);

		_bAttack = false;
		_chara._attackTarget = list[0].Chara;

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

		// 当たる瞬間に届いている相手すべて
		BattleParam param = _chara._param;
		long attackFlag = param.attackFlag | param.weaponTypeAttackFlag;
		int atkVal = param.normalAtk;
		float push_power = _chara._charaStatus.GetSupportAtkPushPower_near();
		eCharaType findType = (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<Pair<CharaBehavior, float>> list = _battleManager.FindNear(_chara, findType, reach());
		for (int i = 0; i < list.Count; i++)
		{
			_chara.Attack(_dmgType, list[i].Chara, atkVal, push_power, attackFlag);
		}
		_bAttack = true;
	}
}
