/*
 * Delays a hit until a countdown ends. The bullet is placed at its landing point and counts down
 * its delay each physics step. Then it plays the burst effect and sound there, hits every opposing
 * character inside a circle, and destroys itself. Initialize must come first;
 * SetAttackRange_Circle may follow to move or resize the circle before the countdown ends.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! 時間差で着弾する弾。delay 秒後に着弾位置で炸裂し、攻撃範囲(円)の相手にまとめて当たって消える
public class BulletDelay : Bullet
{
	Vector3 _targetPos;
	float _delay;
	string _burstEffName;
	string _seName;
	Vector3 _rangeCenter;
	float _rangeRadius;

	void Awake()
	{
		base.Awake();
	}

	//! effectObj は飛んでいる間の見た目(null なら bulletEffName から作る)、pos は着弾位置
	public void Initialize(GameObject effectObj, CharaBehavior parent, Vector3 pos, eCharaType mytype, float velX, float velZ, int damage, long attackflag, float pushPower, eDamageType dmgtype, float delay, string bulletEffName, string burstEffName, bool bShotSE, bool bMultihit, string seName)
	{
		if (effectObj == null) {
			// If no object is passed in, an empty GameObject is used when no effect name is given;
			// otherwise one is made from the effect name.
			effectObj = string.IsNullOrEmpty(bulletEffName) ? new GameObject("bullet_delay_effect") : BattleEffectManager.Get().CreateEffectObject(bulletEffName);
		}
		Initialize(effectObj, parent, mytype, new Vector2(velX, velZ), damage, bMultihit ? Constants.AddAttackFlag(attackflag, ATTACK_FLAG.MULTIHIT) : attackflag, pushPower, dmgtype, bShotSE);
		setPosition(pos);
		_targetPos = pos;
		_delay = delay;
		_burstEffName = burstEffName;
		_seName = seName;
		// The circle is centred on the landing point, and its radius stays 0 until
		// SetAttackRange_Circle sets it.
		_rangeCenter = pos;
	}

	//! 炸裂時に当たる範囲(center を中心に半径 radius)
	public void SetAttackRange_Circle(Vector3 center, float radius)
	{
		_rangeCenter = center;
		_rangeRadius = radius;
	}

	void FixedUpdate()
	{
		// The countdown uses the battle's delta time. For example, a 0.5 s delay at 0.02 s per
		// step bursts after about 25 steps.
		_delay -= BattleManager.GetDeltaTime();
		if (_delay > 0.0f) {
			return;
		}
		Burst();
	}

	void Burst()
	{
		if (!string.IsNullOrEmpty(_burstEffName)) {
			BattleEffectManager.Get().SetParticleSystem(_burstEffName, _targetPos, Vector3.one);
		}
		if (!string.IsNullOrEmpty(_seName)) {
			SoundManager.GetSePlayer().PlaySE(_seName, _targetPos);
		}
		eCharaType enemy = (_myType == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<Pair<CharaBehavior, float>> list = BattleManager.Get().FindNearPosition(parentChara, enemy, _rangeCenter, _rangeRadius);
		CharaBehavior parent = parentChara;
		for (int i = 0; i < list.Count; i++) {
			if (parent != null) {
				parent.Attack(_dmgType, list[i].Chara, _damage.Value, _pushPower, _attackFlag, this, false, list.Count);
			} else {
				CharaBehavior.AttackOther(_dmgType, list[i].Chara, _damage.Value, _pushPower, _attackFlag);
			}
		}
		_OnDestroy();
		Destroy(cachedGameObject);
	}
}
