using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! ライン上の敵を射撃
public class bhAttackLine : baseBehavior
{
	/// <summary>
	/// Shoots along its own lane at the first foe on it; the shot leaves once per motion in
	/// ExecActionEvent (the motion's action event, or the end of the motion), guarded by _bAttack.
	/// The bullet hits the first foe it passes.
	/// </summary>
	bool _bAttack;
	eDamageType _dmgType;

	//! コンストラクタ
	public bhAttackLine(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.AttackLine;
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

		//ジャンプ中は撃たない
		if (_chara.isJump())
		{
			return false;
		}

		// 射線上(前方、地面の端まで)の敵
		eCharaType findType = (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<Pair<CharaBehavior, float>> list = _battleManager.FindLine(_chara, findType, GroundManager.GetPosXMax(), false, false);
		if (list.Count == 0)
		{
			return false;
		}
		CharaBehavior target = list[0].Chara;

		//クリティカル計算
		BattleParam param = _chara._param;
		float critical = param.GetAbilityCritical(_chara._type, target, false, eDamageType.Normal);
		float critical_chance = critical + param.criticalRate
			 + _chara._charaStatus.GetSupportCritical()
			 + _chara._charaStatus.GetSupportCritical2();
		if (UnityEngine.Random.Range(0.0f, 1.0f) <= critical_chance)
		{
			_dmgType = eDamageType.Critical;
			_chara.SetState(eCharaState.SpShot);
		}
		else
		{
			_dmgType = eDamageType.Normal;
			_chara.SetState(eCharaState.Shot);
		}

		float atk_speed = _chara._charaStatus.GetSupportAtkSpeed() * _chara._charaStatus.GetSupportAtkSpeed2() * param.GetAbilityAtkSpeedRate();
		_chara.ResetActionTime(param.attackSpeed * atk_speed, 0);

		// 前方を向く
		_chara.charaMat.SetDirection(_chara._type);

		_bAttack = false;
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
		// Ends with the motion; the shot is forced if the motion gave no action event.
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
		float push_power = _chara._charaStatus.GetSupportAtkPushPower_long();

		WeaponKind wkind = WeaponKind.ALL;
		weaponParameter weaponPara = DataManager.weapon.get(param.weaponID);
		if (weaponPara != null)
		{
			wkind = weaponPara.type;
		}

		// Players shoot toward -x, enemies toward +x.
		float vecX = (_chara._type == eCharaType.PLAYER) ? -1f : 1f;

		// MULTIHIT の弾は射線上の全員を貫く
		int maxTarget = 1;
		if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT))
		{
			maxTarget = _battleManager.GetMemberCount((_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER, true, true, false, false);
		}

		GameObject root = new GameObject("bullet");
		root.transform.parent = _battleManager.Group_Bullet;
		GameObject shot = Object.Instantiate(_battleEffectManager.getBulletPrefab(param, wkind, _dmgType)) as GameObject;
		Bullet bullet = root.AddComponent<Bullet>();
		bullet.Initialize(
			shot,
			_chara,
			_chara._type,
			new Vector2(param.shotSpeed * vecX, 0f),
			param.normalAtk,
			attackFlag,
			push_power,
			_dmgType,
			true,
			maxTarget
		);

		_bAttack = true;
	}
}
