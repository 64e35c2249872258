/*
 * Orbits a point that BitBulletCtrl keeps updating; hidden until the delay ends, then shown on the
 * ring and hitting what it passes.
 */
using UnityEngine;

//! キャラの周りを回るビット弾。BitBulletCtrl が回転の中心・半径・角度を毎フレーム渡す
/*!
delay 秒たつまでは出てこない。回りながら触れた相手に当たる。
*/
public class BitBullet : Bullet
{
	internal float delay;				//!< 出てくるまでの時間
	internal float baseRotValue;		//!< 輪の中での自分の角度(度)
	internal float RotRadius;			//!< 回転半径
	internal Vector3 basePosition;		//!< 回転の中心
	internal float RotValue;			//!< 輪全体の回転角(度)
	internal int BitBulletState;		//!< BitBulletCtrl の状態(2以上で射出済み)

	void Awake()
	{
		// Bullet.Awake caches the transform and GameObject that all later code uses.
		base.Awake();
	}

	public void Initialize(GameObject effectObj, CharaBehavior parent, eCharaType mytype, int damage, long attackflag, float pushPower, eDamageType dmgtype)
	{
		cachedTransform.position = parent.cachedTransform.position;
		_myEffect = effectObj;
		Transform childTrans = _myEffect.transform;
		childTrans.parent = cachedTransform;
		childTrans.localPosition = GroundManager.GetOffsetEffect();
		_myEffect.SetActive(false);

		_parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
		_myType = mytype;
		_damage.Value = damage;
		_attackFlag = Constants.AddAttackFlag(attackflag, ATTACK_FLAG.ISBULLET);
		_pushPower = pushPower;
		_dmgType = dmgtype;
	}

	void FixedUpdate()
	{
		if (delay > 0.0f) {
			delay -= BattleManager.GetDeltaTime();
			return;
		}
		// Example: a 90° base plus a 30° ring angle is 120°, so radius 2 puts it at (-1, 0, 1.73)
		// from the center.
		float rad = (baseRotValue + RotValue) * Mathf.Deg2Rad;
		Vector3 pos = basePosition + new Vector3(Mathf.Cos(rad), 0.0f, Mathf.Sin(rad)) * RotRadius;
		if (!_myEffect.activeSelf) {
			_myEffect.SetActive(true);
			// setPosition also sets the sweep start, so the first visible frame does not sweep
			// from the spawn point, and no hit is checked that frame.
			setPosition(pos);
			return;
		}
		cachedTransform.position = pos;
		checkBulletCollision();
	}
}
