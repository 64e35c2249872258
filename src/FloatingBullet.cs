/*
 * A bullet that first rises along a straight line without hitting anything, then flies at its
 * velocity and hits targets until it has gone far enough or lived too long.
 */
using UnityEngine;

//! 浮かんでから飛ぶ魔法弾(SHOOT_SET)。from から to へ floatTime 秒かけて浮かび(この間は当たらない)、
//! そこから速度 velocity で to の先 addMoveX まで飛んで相手に当たる。lifeTime 秒で消える
public class FloatingBullet : Bullet
{
	Vector3 _from;
	Vector3 _to;
	float _floatTime;
	float _addMoveX;
	float _lifeTime;
	float _passTime;

	void Awake()
	{
		base.Awake();
	}

	public void Initialize(GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, long attackflag, float lifeTime, eDamageType dmgtype, Vector3 from, Vector3 to, float floatTime, float addMoveX)
	{
		// The base lifetime is 0; this class counts its own lifetime in FixedUpdate.
		Initialize(effectObj, parent, mytype, vel, damage, attackflag, 0.0f, dmgtype, true);
		_from = from;
		_to = to;
		_floatTime = floatTime;
		_addMoveX = addMoveX;
		_lifeTime = lifeTime;
		_passTime = 0.0f;
		setPosition(from);
	}

	void FixedUpdate()
	{
		float deltaTime = BattleManager.GetDeltaTime();
		_passTime += deltaTime;
		if (_passTime >= _lifeTime) {
			_OnDestroy();
			Destroy(cachedGameObject);
			return;
		}
		if (_passTime < _floatTime) {
			// Halfway through floatTime, the bullet sits halfway from from to to.
			setPosition(Vector3.Lerp(_from, _to, _passTime / _floatTime));
			return;
		}
		// The velocity's y drives world z, so the bullet keeps the height it rose to.
		cachedTransform.position += new Vector3(_velocity.x, 0.0f, _velocity.y) * deltaTime;
		checkBulletCollision();
		if (cachedGameObject != null && Mathf.Abs(cachedTransform.position.x - _to.x) >= _addMoveX) {
			_OnDestroy();
			Destroy(cachedGameObject);
		}
	}
}
