/*
 * Places a temporary firing point that repeatedly spawns delayed bullets at a fixed position.
 * initialize stores the damage settings and creates a range marker, loaded from an asset bundle
 * when one is listed and from Resources otherwise, then scales it and parents it under this
 * object. FixedUpdate adds battle delta time and fires through ShootDelayBullet each time the
 * interval has passed and IsEnableAttack agrees. When the shot count reaches its maximum, or a
 * positive time limit runs out, the point unregisters from BattleManager and destroys itself.
 */
using UnityEngine;
using System;

public class CoveringFirePoint : MonoBehaviour
{

    private Transform _trasform;
    /// <summary>
    /// Looks up gameObject on first access and returns the stored reference after that.
    /// </summary>
    public GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null)
            {
                _cachedGameObject = gameObject;
            }
            return _cachedGameObject;
        }
    }
    public Transform cachedTransform
    { get { if (_trasform == null) _trasform = transform; return _trasform; } }

    private Transform _bodyTrans;

    /// <summary>
    /// FixedUpdate sets this to null once the attacker dies, so bullets fired after that get a null
    /// attacker.
    /// </summary>
    private CharaBehavior _attacker = null;
    public CharaBehavior attcker
    {
        get { return _attacker; }
    }

    private float _PushPower = 0.0f;
    private eCharaType _targetType;
    private eCharaType _myType;
    private Vector3 _pos;
    private float _radius;

    private float _interval = 0;

    private Vector3 _searchPos;
    private float _searchRadius;
    private int _maxFireCount = 0;
    private int _fireCount = 0;
    /// <summary>
    /// Set back to 0 on each shot, so any time past the interval is dropped rather than carried
    /// into the next shot.
    /// </summary>
    private float _passTime = 0;
    private float _timeLimit = 0;

    /// <summary>
    /// Fixed at 0.5 in initialize and passed to every bullet as its delay.
    /// </summary>
    private float _delay = 0;


    MemShuffle.ParamS_int _damage = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_long _flag = new MemShuffle.ParamS_long(0);

    private eDamageType _kDamageType = eDamageType.Skill;
    private FIRE_TYPE _fireType;

    private GameObject _fireMaker;

    public enum FIRE_TYPE
    {
        AUTO,
        IN_ENEMY,

    }

    private string _bulletEffName;
    private string _burstEffName;
    private GameObject _cachedGameObject;

    public void initialize(CharaBehavior attacker, eDamageType damage_type, eCharaType targetType, int damage, long flag, float push_power, Vector3 pos, float rad, Vector3 searchPos, float searchRadius, float interval, int fireCount, float timeLimit, FIRE_TYPE fireType, string bulletEffName, string burstEffName,
        string makerName0 = "BE_CautionRing_a_blue", string makerName1 = "BE_CautionRing_a_red")
    {
        _attacker = attacker;

        _damage.Value = damage;
        _flag.Value = flag;

        this._radius = rad;

        _kDamageType = damage_type;

        this._targetType = targetType;
        this._PushPower = push_power;
        this._pos = pos;

        this._searchPos = searchPos;
        this._searchRadius = searchRadius;

        this._myType = _attacker._type;

        this._maxFireCount = fireCount;
        this._interval = interval;

        _fireType = fireType;
        _timeLimit = timeLimit;
        _bulletEffName = bulletEffName;
        _burstEffName = burstEffName;

        string makerName = string.Empty;
        // makerName0 is used when the targets are ENEMY, and makerName1 for any other target type.
        if (targetType == eCharaType.ENEMY)
        {
            makerName = makerName0;
        }
        else
        {
            makerName = makerName1;
        }

        makerName = "Effect/Prefab/" + makerName;
        //スキルエフェクトのアセットバンドル化
        string bundleName = System.IO.Path.GetFileNameWithoutExtension(makerName);
        bool isEffectBundle = BattleManager.Get().isAssetBundleLoadEffect(bundleName) || DataManager.file.isServerFileExists("BattleEffect", bundleName);
        if (isEffectBundle)
        {
            UnityEngine.Object effectObject = AssetBundleManager.Get().GetObjectImmediate(typeof(GameObject), bundleName, "Bundle/BattleEffect");
            // If the bundle lookup returns null, no marker is created, and there is no fallback to
            // Resources.
            if(effectObject != null)
            {
                _fireMaker = (GameObject)Instantiate(effectObject);
            }
        }
        else
        {
            _fireMaker = (GameObject)Instantiate(Resources.Load(makerName));
        }
        // 範囲表示
        if (_fireMaker != null)
        {
            _fireMaker.SetActive(true);
            // X and Z are scaled by the search radius and Y stays 1, so the marker's footprint
            // grows with the radius.
            _fireMaker.transform.localScale = new Vector3(this._searchRadius, 1.0f, _searchRadius);
            _fireMaker.transform.parent = cachedTransform;
            _fireMaker.transform.localPosition = _searchPos;
        }

        _delay =  0.5f;
    }

    // Update
    public void FixedUpdate()
    {
        if (_attacker == null || !_attacker.IsAlive())
            _attacker = null;

        var dtime = BattleManager.GetDeltaTime(); _passTime += dtime;
        // With an interval of 1.0 and steps of 0.02, a shot fires on the 50th step. In IN_ENEMY
        // mode time keeps building while no target is inside, so the shot fires on the first step
        // a target enters.
        if (_passTime >= _interval && IsEnableAttack())
        {
            _fireCount++;
            _passTime = 0;

            ShootDelayBullet();
        }

        // This check runs after firing, so the last shot and the teardown happen in the same step.
        if (_fireCount >= _maxFireCount)
        {
            BattleManager.Get().deleteFirePointTransform(this);
            if (_fireMaker != null)
            {
                // The marker is detached so it is not destroyed with this object and can stay
                // visible for 0.7 seconds.
                _fireMaker.transform.parent = null;
                Destroy(_fireMaker, 0.7f);
                _fireMaker = null;
            }

            Destroy(cachedGameObject);
            return;
        }

        // A limit at or below epsilon means there is no time limit.
        if (_timeLimit > Mathf.Epsilon)//時間制限あり
        {
            _timeLimit -= dtime;
            if (_timeLimit <= 0)
            {
                BattleManager.Get().deleteFirePointTransform(this);
                Destroy(cachedGameObject);
            }
            return;
        }
    }

    //攻撃を継続できるかのベリファイ
    public bool IsEnableAttack()
    {
        switch (_fireType)
        {
            case FIRE_TYPE.AUTO:
                {
                    return true;
                }
            case FIRE_TYPE.IN_ENEMY:
                {
                    return IsInEnemy();
                }
        }

        return true;
    }

    //設置されている地点に敵がいるかのベリファイ
    public bool IsInEnemy()
    {
        var _target_list = BattleManager.Get().GetMemberList(_targetType);
        // With no list, or an empty one, there is nothing to hit, so IN_ENEMY mode holds fire.
        if (_target_list == null || _target_list.Count <= 0) return false;

        Vector3 checkPos = this._searchPos;

        for (int i = 0; i < _target_list.Count; i++)
        {
            CharaBehavior target = _target_list[i];
            if (target == null) continue;

            var tp = target.cachedTransform.position;
            
            var tmpDist = (tp - checkPos).sqrMagnitude;
            // The search radius is widened by a fraction of the target's body size. For example, 2
            // × 1 × 0.2 + 3 = 3.4. Both sides are compared squared, so no square root is needed.
            float rad = target._param.bodyRadius * target._param.statusBodyRadius * 0.2f + _searchRadius;
            if (tmpDist < rad * rad)
            {
                return true;
            }
        }
        return false;
    }

    private void ShootDelayBullet()
    {
        var bulletobj = new GameObject("bullet_delay");
        var bullet = bulletobj.AddComponent<BulletDelay>();
        bulletobj.transform.parent = BattleManager.Get().Group_Bullet;

		// The damage and flag values are read back from their wrapped fields, and the bullet is
		// placed at _pos rather than at the search position.
		bullet.Initialize(null, _attacker, this._pos, _myType, 0, 0, _damage.Value, _flag.Value, _PushPower, eDamageType.Skill, _delay, _bulletEffName, _burstEffName, true, false, "SE_TS_BOMB_01");

        //着弾範囲の設定
        bullet.SetAttackRange_Circle(this._pos, this._radius);
    }
}
