/*
 * Shoots along the character's own lane. CheckEntry waits for the action time and declines while
 * parachuting or jumping. It then asks the battle manager for foes on the line up to the far
 * ground edge, and the first entry becomes the target. Entering sets the critical state and the
 * attack pace, turns the character forward and starts the motion. At the action event, execAction
 * spawns a Bullet under the bullet group that moves along x at shotSpeed and carries the normal
 * attack, the combined attack flags and the long-range push power.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! ライン上の敵を射撃
//! Shoots along its own lane at the first foe on it; the shot leaves once per motion
//! (baseAttackBehavior). The bullet hits the first foe it passes.
public class bhAttackLine : baseAttackBehavior
{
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
		List<Pair<CharaBehavior, float>> list = _battleManager.FindLine(_chara, enemyType, GroundManager.GetPosXMax(), false, false);
		// With no foe on the line the behaviour is not entered, so the action time is not reset
		// and later behaviours still get their chance this frame.
		if (list.Count == 0)
		{
			return false;
		}
		CharaBehavior target = list[0].Chara;

		//クリティカル計算
		BattleParam param = _chara._param;
		setAttackState(param.GetAbilityCritical(_chara._type, target, false, eDamageType.Normal), eCharaState.Shot, eCharaState.SpShot);

		resetActionTime(param.attackSpeed);

		// 前方を向く
		_chara.charaMat.SetDirection(_chara._type);

		_chara._attackTarget = target;
		startMotion(null);

		return true;
	}

	protected override void execAction()
	{
		BattleParam param = _chara._param;
		// The character's own flags and its weapon type's flags are ORed, so a MULTIHIT from
		// either source makes the shot pierce.
		long attackFlag = param.attackFlag | param.weaponTypeAttackFlag;
		float push_power = _chara._charaStatus.GetSupportAtkPushPower_long();

		// wkind stays ALL when weaponID has no weapon data; either way it is passed to
		// getBulletPrefab to pick the prefab.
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
			// A piercing shot may hit up to as many foes as the battle manager counts with these
			// flags.
			maxTarget = _battleManager.GetMemberCount(enemyType, true, true, false, false);
		}

		// An empty root object carries the Bullet component and hangs under the bullet group; the
		// instantiated prefab is handed to Initialize together with it.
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
	}
}
