/*
 * Throws a projectile that travels out from its parent, slows to a stop, may linger, and is then
 * pulled back to the parent, dealing damage scaled by a rate for each phase. FixedUpdate drives
 * the TO_TARGET, WAIT, RETURN state machine and tests hits on every step. Reaching the parent
 * again either relaunches the projectile, while _reshootCount stays non-negative, or ends it.
 * Initialize registers the bullet with BattleManager, _OnDestroy unregisters it, and Update
 * destroys it when it drifts off the ground.
 */
using UnityEngine;


public class BulletYoYo : Bullet
{
	float	_moveSpeedInit;
	Vector3	_velocityInit;
	float	_moveSpeed;
	float	_accel;
	string	_hitEffect;
	/// <summary>
	/// _atkBase holds the initial damage; the three rates scale it in TO_TARGET, WAIT and RETURN
	/// respectively.
	/// </summary>
	float	_atkBase = 1.0f;
	float	_atkRateTo = 1.0f;
	float	_atkRateWait = 1.0f;
	float	_atkRateReturn = 1.0f;

	float	_waitTime = 2.0f;
	float	_waitingTime;
	float	_resetTime;
	/// <summary>
	/// In WAIT the hit list is cleared every _resetInterval, so targets inside the yoyo are hit
	/// again.
	/// </summary>
	float	_resetInterval;
	int		_reshootCount;

	enum STATE
	{
		TO_TARGET,
		WAIT,
		RETURN,
	}
	STATE	_state;

	// Use this for initialization
	void Awake ()
	{
		base.Awake();
	}

	public void Initialize(GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, long attackflag, float pushPower, eDamageType dmgtype,
	                       float moveSpeed, float accel, string hitEffect, float atkRateTo, float atkRateWait, float atkRateReturn,
	                       float waitTime, float resetInterval, int reshootCount)
	{
		// Starts on the parent. The effect rides along as a child and is turned 180 degrees in y
		// when thrown toward +x.
		cachedTransform.position = parent.cachedTransform.position;

		_myEffect = effectObj;
		Transform childTrans = _myEffect.transform;
		childTrans.parent = cachedTransform;
		childTrans.localPosition = GroundManager.GetOffsetEffect();

		_parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
		_myType			= mytype;
		_velocity		= vel;
		_velocityInit	= vel;
		zn			= 0.1f;
		_damage.Value = damage;
		_decRate		= 1.0f;
		_attackFlag		= attackflag;
		_pushPower		= pushPower;
		_dmgType		= dmgtype;
		_moveSpeed		= moveSpeed;
		_moveSpeedInit	= moveSpeed;
		_accel			= accel;
		_hitEffect		= hitEffect;
		_atkBase		= damage;
		_atkRateTo		= atkRateTo;
		_atkRateWait	= atkRateWait;
		_atkRateReturn	= atkRateReturn;
		_waitTime		= waitTime;
		_resetInterval	= resetInterval;
		_reshootCount	= reshootCount;

		if (vel.x > 0) {
			childTrans.Rotate(new Vector3(0, 180.0f, 0));
		}

		_attackFlag	= Constants.AddAttackFlag(_attackFlag, ATTACK_FLAG.ISBULLET);

		string key;
		if (_myType == eCharaType.PLAYER) {
			if (Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.ISMAGIC))
				key			= "SE_MAGIC_SHOT_01";
			else
				key			= "SE_ARROW_SHOT_01";
		}
		else {
			if (Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.ISMAGIC))
				key			= "SE_MAGIC_SHOT_02";
			else
				key			= "SE_ARROW_SHOT_02";
		}
		SoundManager.GetSePlayer().PlaySE(key, cachedTransform.position, 1.0f, false);

		BattleManager.Get().addContRemoveBullet(this);
	}

	void FixedUpdate ()
	{
		float deltaTime = BattleManager.GetDeltaTime();

		CharaBehavior parentChara = null;
		if (_parentChara != null && _parentChara.Target != null && _parentChara.IsAlive) {
			parentChara = _parentChara.Target;
		}

		// Distance for this step under constant acceleration, v*dt + a*dt²/2. It turns negative
		// once the speed is negative, which reverses the movement along _velocity.
		float pass = _moveSpeed * deltaTime + 0.5f * _accel * deltaTime * deltaTime;

		switch (_state) {
		case STATE.TO_TARGET:
			{
				_moveSpeed += _accel * deltaTime;

				cachedTransform.Translate(_velocity.x * pass, 0, _velocity.y * pass);

				// When the outward speed runs out, push power is dropped and the hit list is
				// cleared so targets can be hit again in the next phase; a zero wait goes straight
				// to RETURN.
				if (_moveSpeed <= 0) {
					_pushPower	= 0;

					if (_waitTime > Mathf.Epsilon)	_state = STATE.WAIT;
					else							_state = STATE.RETURN;

					if (_hitList!=null) {
						_hitList.Clear();
					}
				}
			}
			break;
		case STATE.WAIT:
			{
				_waitingTime += deltaTime;
				_resetTime += deltaTime;
				if (_resetTime >= _resetInterval) {
					_resetTime -= _resetInterval;
					if (_hitList!=null) {
						_hitList.Clear();
					}
				}

				if (_waitingTime >= _waitTime) {
					_resetTime = 0f;
					_waitingTime = 0f;
					_state = STATE.RETURN;
				}
			}
			break;
		case STATE.RETURN:
			{
				if (parentChara != null) {
					// _velocity becomes the unit vector pointing away from the parent. With
					// _moveSpeed negative, pass is negative, so the yoyo moves toward the parent.
					// The step is capped at the normalized length of one unit.
					Vector3 vvv = parentChara.cachedTransform.position - cachedTransform.position;
					_velocity.x = vvv.x;
					_velocity.y = vvv.z;
					_velocity.Normalize();
					_velocity = -_velocity;
					if(pass * pass >= _velocity.sqrMagnitude){
						pass = Mathf.Sign(pass) * _velocity.magnitude;
					}
				}
			
				_moveSpeed += _accel * deltaTime;

				cachedTransform.Translate(_velocity.x * pass, 0, _velocity.y * pass);

				// Reaching the parent while moving back either relaunches from the parent with the
				// initial speed and direction, or ends the yoyo. With _reshootCount = 1, the first
				// return relaunches (count becomes 0) and the second ends it (count becomes -1).
				if (parentChara!=null && _moveSpeed < 0) {
					if (IsHitTarget(parentChara)) {
						_reshootCount--;
						if (_reshootCount >= 0) {
							_velocity		= _velocityInit;
							_moveSpeed		= _moveSpeedInit;
							
							_state = STATE.TO_TARGET;
							
							if (_hitList!=null) {
								_hitList.Clear();
							}
							transform.position = parentChara.cachedTransform.position;
						}
						else{
							// Emission stops and the effect is detached so its particles outlive
							// the bullet; the effect is destroyed after the longest particle
							// lifetime.
							float elapse = 0.0f;
							ParticleSystem[] pss = _myEffect.GetComponentsInChildren<ParticleSystem>();
							foreach (ParticleSystem ps in pss) {
								ps.enableEmission = false;
								elapse = Mathf.Max(elapse, ps.startLifetime);
							}
							_myEffect.transform.parent = cachedTransform.parent;
							
							_OnDestroy();
							
							Destroy(_myEffect, elapse);
							Destroy(cachedGameObject);
						}
					}
				}
			}
			break;
		}
		// Damage is recomputed on every step from the current phase.
		_damage.Value = (int)(_atkBase * GetAtkRate(_state));
		checkBulletCollision();

	}

	float GetAtkRate(STATE state)
	{
		switch (state) {
		case STATE.TO_TARGET:	return _atkRateTo;
		case STATE.WAIT:		return _atkRateWait;
		case STATE.RETURN:		return _atkRateReturn;
		}
		
		return 1.0f;
	}

	void Update()
	{
		// The x limit depends on the initial throw direction: -2 or less for a positive velocity,
		// groundWidth + 1 or more otherwise. In z the yoyo must stay within -2 through groundDepth
		// + 1.
		int offsetx = GroundManager.GetGroundX(cachedTransform.position.x);

		if ((_velocityInit.x > 0 && offsetx <= (-2)) || (_velocityInit.x <= 0 && offsetx >= GroundManager.groundWidth+1)) {
			_parentChara = null;
			if (_hitList!=null) {
				_hitList.Clear();
				_hitList = null;
			}
			_OnDestroy();
			Destroy(cachedGameObject);

			return;
		}

		int offsetz = GroundManager.GetGroundZ(cachedTransform.position.z);

		if (offsetz <= (-3) || offsetz >= GroundManager.groundDepth+2) {
			_parentChara = null;
			if (_hitList!=null) {
				_hitList.Clear();
				_hitList = null;
			}
			_OnDestroy();
			Destroy(cachedGameObject);

			return;
		}
	}

	internal override void _OnDestroy()
	{
		BattleManager.Get().removeContRemoveBullet(this);
	}

}
