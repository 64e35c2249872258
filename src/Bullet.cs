/*
 * Each physics step moves the bullet by its velocity on battle time, then sweeps from the last
 * position to the new one for hits; Update removes bullets that leave the ground grid. Hits go
 * through the shooter's Attack while it lives, else CharaBehavior.AttackOther. A heal bullet heals
 * allies along the same sweep before damage is dealt. _hitList keeps any character from being hit
 * or healed twice. Subclasses hook _OnDestroy and may drive their own movement, calling
 * setPosition and checkBulletCollision.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

//! 弾の基本クラス
/*!
velocity(x:横 y:奥行き)の向きにまっすぐ飛び、通り過ぎた相手に当たる。
MULTIHIT の弾は targetNum 体まで貫き、それ以外は最初の相手に当たって消える。
フィールドの外へ出ると消える。
*/
public class Bullet : MonoBehaviour
{
	protected Transform cachedTransform;
	protected GameObject cachedGameObject;

	protected GameObject _myEffect;								//!< 弾のエフェクト
	protected WeakReferenceGeneric<CharaBehavior> _parentChara;	//!< 撃ったキャラ
	protected eCharaType _myType;								//!< 撃った側
	protected Vector2 _velocity;								//!< 速度(x:横 y:奥行き)
	protected float zn = 0.1f;									//!< 当たりの奥行きの半分
	protected MemShuffle.ParamS_int _damage = new MemShuffle.ParamS_int(0);
	/// <summary>
	/// Multiplied into the damage after each hit and truncated: at 0.8, 100 becomes 80, then 64.
	/// </summary>
	protected float _decRate = 1.0f;							//!< 1体に当たるごとのダメージ減衰率
	protected long _attackFlag;
	protected float _pushPower;
	protected eDamageType _dmgType;
	/// <summary>
	/// Healed allies go here too and count toward the pierce limit.
	/// </summary>
	protected List<CharaBehavior> _hitList = new List<CharaBehavior>();	//!< 当たり済みのキャラ
	protected bool _bStopMultihit;								//!< 貫通を止める(反射されたなど)
	protected int _nSkillTargetNum = 1;							//!< 貫通して当たる数

	/// <summary>
	/// Start of the next sweep.
	/// </summary>
	Vector3 _prePos;
	bool _bHeal;
	float _healRate;
	int _healJobFlag;
	long _healFlag;
	float _healRegistTime;
	TARGET_TYPE _healTarget;

	public int Damage { get { return _damage.Value; } }
	public Vector2 Velocity { get { return _velocity; } }
	public float PushPower { get { return _pushPower; } }
	public GameObject effect { get { return _myEffect; } }

	protected void Awake()
	{
		cachedTransform = transform;
		cachedGameObject = gameObject;
	}

	public void Initialize(GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, long attackflag, float pushPower, eDamageType dmgtype, bool bShotSE, int targetNum = 1)
	{
		cachedTransform.position = parent.cachedTransform.position;
		// The first sweep starts at the shooter.
		_prePos = cachedTransform.position;

		_myEffect = effectObj;
		Transform childTrans = _myEffect.transform;
		childTrans.parent = cachedTransform;
		childTrans.localPosition = GroundManager.GetOffsetEffect();
		// The effect is turned 180° around y for bullets moving +x.
		if (vel.x > 0) {
			childTrans.Rotate(new Vector3(0, 180.0f, 0));
		}

		_parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
		_myType = mytype;
		_velocity = vel;
		_damage.Value = damage;
		_attackFlag = Constants.AddAttackFlag(attackflag, ATTACK_FLAG.ISBULLET);
		_pushPower = pushPower;
		_dmgType = dmgtype;
		_nSkillTargetNum = targetNum;

		if (bShotSE) {
			bool magic = Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.ISMAGIC);
			string key;
			if (_myType == eCharaType.PLAYER) {
				key = magic ? "SE_MAGIC_SHOT_01" : "SE_ARROW_SHOT_01";
			} else {
				key = magic ? "SE_MAGIC_SHOT_02" : "SE_ARROW_SHOT_02";
			}
			SoundManager.GetSePlayer().PlaySE(key, cachedTransform.position, 1.0f, false);
		}
	}

	public void setPosition(Vector3 pos)
	{
		cachedTransform.position = pos;
		_prePos = pos;
	}

	//! 通り道の味方(target の側、job_flag のジョブ)を回復し、heal_flag の状態異常を治す弾にする
	public void setHealParam(bool bHeal, float heal_rate, int job_flag, long heal_flag, float regist_time, TARGET_TYPE target)
	{
		_bHeal = bHeal;
		_healRate = heal_rate;
		_healJobFlag = job_flag;
		_healFlag = heal_flag;
		_healRegistTime = regist_time;
		_healTarget = target;
	}

	//! 反射されたので、これ以上貫通しない
	public void StopMultihit()
	{
		_bStopMultihit = true;
	}

	protected CharaBehavior parentChara
	{
		// Null once the shooter is gone.
		get { return (_parentChara != null && _parentChara.IsAlive) ? _parentChara.Target : null; }
	}

	//! pre_pos から pos へ進む間に触れた相手(hit_list のキャラは除く)を近い順に
	protected List<Pair<CharaBehavior, float>> UpdateTargetList(Vector3 pre_pos, Vector3 pos, List<CharaBehavior> hit_list, float margin, float depth)
	{
		List<Pair<CharaBehavior, float>> list = new List<Pair<CharaBehavior, float>>();
		eCharaType enemy = (_myType == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<CharaBehavior> members = BattleManager.Get().GetMemberList(enemy, true, true, false, false);
		// The swept x span padded by body radius plus margin: pre 2, now 2.5, radius 0.5 and
		// margin 0.1 give 1.4 to 3.1.
		float xmin = Mathf.Min(pre_pos.x, pos.x);
		float xmax = Mathf.Max(pre_pos.x, pos.x);
		for (int i = 0; i < members.Count; i++) {
			CharaBehavior chara = members[i];
			if (hit_list != null && hit_list.Contains(chara)) {
				continue;
			}
			Vector3 cpos = chara.cachedTransform.position;
			float radius = chara._param.bodyRadius * chara._param.statusBodyRadius + margin;
			if (cpos.x < xmin - radius || cpos.x > xmax + radius) {
				continue;
			}
			if (Mathf.Abs(cpos.z - pos.z) > depth + radius) {
				continue;
			}
			// The sort key is x distance from the sweep start.
			list.Add(new Pair<CharaBehavior, float>(chara, Mathf.Abs(cpos.x - pre_pos.x)));
		}
		list.Sort(StaticCharaUtils.CompareFindListInstance);
		return list;
	}

	//! 弾が chara に触れているか
	protected bool IsHitTarget(CharaBehavior chara)
	{
		Vector3 pos = cachedTransform.position;
		Vector3 cpos = chara.cachedTransform.position;
		float radius = chara._param.bodyRadius * chara._param.statusBodyRadius;
		// No margin here, unlike the sweep.
		return Mathf.Abs(cpos.x - pos.x) <= radius && Mathf.Abs(cpos.z - pos.z) <= zn + radius;
	}

	void attack(CharaBehavior target)
	{
		CharaBehavior parent = parentChara;
		if (parent != null) {
			parent.Attack(_dmgType, target, _damage.Value, _pushPower, _attackFlag, this, false, _nSkillTargetNum);
		} else {
			CharaBehavior.AttackOther(_dmgType, target, _damage.Value, _pushPower, _attackFlag);
		}
	}

	//! 前回の位置から今の位置までに触れた相手に当てる。当たり終わった弾は消える
	protected void checkBulletCollision()
	{
		Vector3 pos = cachedTransform.position;
		// Heal runs before damage on the same segment.
		if (_bHeal) {
			healCollision(_prePos, pos);
		}
		List<Pair<CharaBehavior, float>> enemyList = UpdateTargetList(_prePos, pos, _hitList, 0.1f, zn);
		// Updated before any return, so the next sweep starts from here.
		_prePos = pos;
		if (enemyList.Count == 0) {
			return;
		}
		// Reset so only a StopMultihit during this frame's attacks ends the bullet.
		_bStopMultihit = false;
		if (Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.MULTIHIT)) {
			for (int i = 0; i < enemyList.Count; i++) {
				attack(enemyList[i].Chara);
				_hitList.Add(enemyList[i].Chara);
				_damage.Value = (int)(_damage.Value * _decRate);
				// Example: targetNum 3 with two targets this frame keeps the bullet flying; a
				// third next frame ends it.
				if (_bStopMultihit || _hitList.Count >= _nSkillTargetNum) {
					break;
				}
			}
			if (!_bStopMultihit && _hitList.Count < _nSkillTargetNum) {
				return;
			}
		} else {
			// Without MULTIHIT only the nearest target is hit.
			CharaBehavior target = enemyList[0].Chara;
			attack(target);
			_hitList.Add(target);
			// A shot-through bullet flies on when its target fell.
			if (!_bStopMultihit && Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.SHOT_THROUGH) && !target.IsAlive()) {
				_damage.Value = (int)(_damage.Value * _decRate);
				return;
			}
		}
		_OnDestroy();
		Destroy(cachedGameObject);
	}

	void healCollision(Vector3 pre_pos, Vector3 pos)
	{
		CharaBehavior parent = parentChara;
		bool isGroup;
		List<CharaBehavior> friends = BattleManager.Get().GetMemberList(_myType, _healTarget, parent, null, out isGroup);
		// Filtered by job flag; each ally is healed once per bullet, by the floored share of
		// hpMax: 1000 × 0.15 gives 150.
		bhSkillUtil.checkJobFlag(ref friends, _healJobFlag);
		float xmin = Mathf.Min(pre_pos.x, pos.x);
		float xmax = Mathf.Max(pre_pos.x, pos.x);
		for (int i = 0; i < friends.Count; i++) {
			CharaBehavior chara = friends[i];
			if (_hitList.Contains(chara)) {
				continue;
			}
			Vector3 cpos = chara.cachedTransform.position;
			float radius = chara._param.bodyRadius * chara._param.statusBodyRadius;
			if (cpos.x < xmin - radius || cpos.x > xmax + radius || Mathf.Abs(cpos.z - pos.z) > zn + radius) {
				continue;
			}
			_hitList.Add(chara);
			chara.Heal(Mathf.FloorToInt(chara._param.hpMax * _healRate), _healFlag, _healRegistTime, true, parent, eDamageType.Skill);
		}
	}

	void FixedUpdate()
	{
		float deltaTime = BattleManager.GetDeltaTime();
		// Velocity y moves along z; a paused battle gives 0 delta, so the bullet stays put.
		cachedTransform.Translate(_velocity.x * deltaTime, 0, _velocity.y * deltaTime);
		checkBulletCollision();
	}

	void Update()
	{
		if (cachedGameObject == null) {
			return;
		}
		int offsetx = GroundManager.GetGroundX(cachedTransform.position.x);
		int offsetz = GroundManager.GetGroundZ(cachedTransform.position.z);
		// x cells -1 to width+1 and z cells -2 to depth+1 survive; with width 10 that is x cells
		// -1 to 11.
		if (offsetx <= -2 || offsetx >= GroundManager.groundWidth + 2 || offsetz <= -3 || offsetz >= GroundManager.groundDepth + 2) {
			_OnDestroy();
			Destroy(cachedGameObject);
		}
	}

	//! 消える前の後片付け
	internal virtual void _OnDestroy()
	{
	}
}
