/*
 * Moves an arrow forward for lifeTime seconds, then leaves it in place for setTime seconds before
 * it destroys itself. It checks for hits every frame in both phases. Each hit's damage depends on
 * how many hits the arrow has already recorded.
 */
using UnityEngine;

//! 拡散する矢(SHOOT_SPREAD)。前へ飛んで lifeTime 秒でその場に刺さり、setTime 秒置かれる。
//! 全 totalNum 本のうち最初の keepNum 本は damage、残り(消える矢)は damageDisappear で当たる
public class SpreadBullet : Bullet
{
	int _damageKeep;
	int _damageDisappear;
	float _lifeTime;
	int _keepNum;
	int _totalNum;
	float _setTime;
	string _setEffName;
	bool _isSet;

	void Awake()
	{
		base.Awake();
	}

	public void Initialize(GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, int damageDisappear, long attackflag, float lifeTime, eDamageType dmgtype, int keepNum, float totalNum, float setTime, string setEffName)
	{
		// MULTIHIT is added to the caller's attack flags. totalNum is truncated to an int and
		// raised to at least 1, so 0.5 passes 1.
		Initialize(effectObj, parent, mytype, vel, damage, Constants.AddAttackFlag(attackflag, ATTACK_FLAG.MULTIHIT), 0.0f, dmgtype, true, Mathf.Max(1, (int)totalNum));
		_damageKeep = damage;
		_damageDisappear = damageDisappear;
		_lifeTime = lifeTime;
		_keepNum = keepNum;
		_totalNum = (int)totalNum;
		_setTime = setTime;
		_setEffName = setEffName;
	}

	void FixedUpdate()
	{
		float deltaTime = BattleManager.GetDeltaTime();
		if (!_isSet) {
			// The second velocity component drives the z axis, so the arrow travels on the ground
			// plane.
			cachedTransform.Translate(_velocity.x * deltaTime, 0, _velocity.y * deltaTime);
			_lifeTime -= deltaTime;
			if (_lifeTime <= 0.0f) {
				_isSet = true;
				// Runs once, on the frame the arrow switches to set, at its position then.
				if (!string.IsNullOrEmpty(_setEffName)) {
					BattleEffectManager.Get().SetParticleSystem(_setEffName, cachedTransform.position, Vector3.one);
				}
			}
		} else {
			_setTime -= deltaTime;
			if (_setTime <= 0.0f) {
				_OnDestroy();
				Destroy(cachedGameObject);
				// Returning here skips the hit check on the frame the arrow is destroyed.
				return;
			}
		}
		// 何本目の矢が当たるかでダメージが変わる
		_damage.Value = (_hitList.Count < _keepNum) ? _damageKeep : _damageDisappear;
		checkBulletCollision();
	}
}
