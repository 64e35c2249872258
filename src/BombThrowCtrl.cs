/*
 * Drives a thrown bomb from launch to explosion. initialize records damage, flags, blast radius,
 * lifetime and the landing point; Update then flies the object in a straight line for 0.5 s while
 * lifting the child BombBody in a sine arc, and afterwards waits for a trigger. An opposing
 * character touching it, or the boss line reaching its x position, detonates it at once; running
 * out of lifetime or a nearby explosion goes through reqBomb, which shakes the body for 0.5 s
 * before execBomb. execBomb damages opposing characters in range, asks nearby landed bombs in
 * BattleManager's shared bomb list to detonate, breaks nearby walls, then removes itself from that
 * list and destroys the object. While waiting, overlapping bombs push each other apart.
 */
using System.Collections.Generic;

using UnityEngine;

public class BombThrowCtrl : MonoBehaviour
{
	/// <summary>
	/// Damage and flags are held in MemShuffle wrappers and read back through Value.
	/// </summary>
	MemShuffle.ParamS_int _damage = new MemShuffle.ParamS_int(0);
	MemShuffle.ParamS_long _flag = new MemShuffle.ParamS_long(0L);
	private float _fBomBonus = 1.0f;
	private eDamageType _kDamageType = eDamageType.Skill;
	private Transform _trasform = null;
	private Transform _bodyTrans = null;
	private CharaBehavior _attacker = null;
	private float _radius = 0.0f;
	private float _lifeTime = 0.0f;
	private float _PushPower = 0.0f;
	//! マルチヒットボーナス
	private float _AtkRate = 1.0f;
	private Vector3 _startPos = Vector3.zero;
	private Vector3 _endPos = Vector3.zero;
	//! ボディの移動入る量
	private float _startH = 0.0f;
	/// <summary>
	/// This grows on every update after the attacker check, but only the first 0.5 s drive the
	/// flight.
	/// </summary>
	private float _passThrowTime = 0.0f;
	//! 存在時間経過
	private float _passLifeTime = 0.0f;
	/// <summary>
	/// Incremented only by updates that reach the end of Update; the first of these always runs
	/// inner_AdjustPosition.
	/// </summary>
	private int _nUpdateCount = 0;
	//! 他のボムの位置を変えたら立つフラグ
	private bool _bAdjust = false;

	private bool _bInit = false;
	private bool _bThrow = false;
	private bool _bBomb = false;

	//! 起爆中
	private bool _bBombReq = false;
	private float _bBombReqTimer = 0.0f;
	private Vector3 _BombBodyLocalBase = new Vector3();

	public GameObject cachedGameObject
	{
		get
		{
			// Comparing as UnityEngine.Object uses Unity's null check, so a destroyed object also
			// counts as null.
			if (_cachedGameObject == (UnityEngine.Object)null)
			{
				_cachedGameObject = gameObject;
			}
			return _cachedGameObject;
		}
	}
	private GameObject _cachedGameObject = null;
	public Transform cachedTransform
	{
		get
		{
			if (_trasform == (UnityEngine.Object)null)
			{
				_trasform = transform;
			}
			return _trasform;
		}
	}

	private void reqBomb(float rate)
	{
		_bBombReq = true;
		//! 起爆中の猶予
		_bBombReqTimer = 0.5f;
		// Rates multiply, so two chain requests with bonus 1.5 give 2.25 times the damage.
		_AtkRate *= rate;
	}

	/// <summary>
	/// The start position comes from the current transform, so the object must already be placed at
	/// the thrower, and it needs a child named BombBody.
	/// </summary>
	public void initialize(CharaBehavior attacker, eDamageType damage_type,int damage,long flag,float push_power, float rad, Vector3 pos, float lt, float bonus, int index)
	{
		_attacker = attacker;
		_damage.Value = damage;
		_flag.Value = flag;
		_radius = rad;
		_lifeTime = lt;
		_kDamageType = damage_type;

		_startPos = cachedTransform.position;
		_endPos = pos;
		// Adds up to ±0.01 on x and z, so two bombs aimed at one point rarely land on exactly the
		// same spot.
		_endPos.x += UnityEngine.Random.Range(-0.01f, 0.01f);
		_endPos.z += UnityEngine.Random.Range(-0.01f, 0.01f);
		_passThrowTime = 0.0f;
		_passLifeTime = 0.0f;

		_fBomBonus = bonus;

		_bodyTrans = cachedTransform.FindChild("BombBody");
		_startH = _bodyTrans.localPosition.y;

		_BombBodyLocalBase = _bodyTrans.localPosition;

		_AtkRate = 1.0f;

		_bInit = true;

		_bThrow = true;
		_bBomb = false;
		_bBombReq = false;

		_PushPower = push_power;
	}

	public void Update()
	{
		// Nothing runs before initialize or after detonation has started.
		if (_bInit == false || _bBomb == true)
		{
			return;
		}

		if (_attacker == (UnityEngine.Object)null || _attacker.IsAlive() == false)
		{
			// 唯一邪魔になりうる親が死んでたら消して終わり
			BattleManager.Get().deleteBombTransform(this);
			// Only this component is destroyed; the GameObject stays and is handed to a
			// ShieldBreakCtrl.
			ShieldBreakCtrl obj = cachedGameObject.AddComponent<ShieldBreakCtrl>();
			obj.InitializeBreakRand(1.0f, false, 0);

			Destroy(this);
			return;
		}

		//! 射出中は他の処理を行わない為最初に記述
		float deltaTime = Time.deltaTime;
		_passThrowTime += deltaTime;
		if (_bThrow == true)
		{
			if (_passThrowTime < 0.5f)
			{
				// 射出
				float rate = _passThrowTime / 0.5f;
				Vector3 BodyPos = _bodyTrans.localPosition;
				// The body's height follows a half sine: at rate 0.5 (0.25 s) it peaks 2 units
				// above its start, and at rates 0 and 1 it is back at the start.
				BodyPos.y = _startH + 2.0f * Mathf.Sin(Mathf.PI * rate);
				_bodyTrans.localPosition = BodyPos;
				Vector3 throwPos = _startPos + (_endPos - _startPos) * rate;

				cachedTransform.position = throwPos;
			}
			else
			{
				cachedTransform.position = _endPos;

				// 移動が終わったら強制着地
				Vector3 BodyPos = _bodyTrans.localPosition;
				BodyPos.y = _startH;
				_bodyTrans.localPosition = BodyPos;

				_bThrow = false;
			}
		}

		if (_bThrow == true)
		{
			return;
		}

		// During a battle drama, the lifetime clock and all detonation checks pause.
		if(EnemyManager.Get() != null)
		{
			if(EnemyManager.Get().isBattleDrama == true)
			{
				return;
			}
		}

		_passLifeTime += deltaTime;
		// Lifetime counts only after landing, and the request comes 0.5 s early so that the shake
		// ends on time: with lifetime 3, the request comes at 2.5 s and the explosion at about 3
		// s.
		if (_bBombReq == false && _bBomb == false && (_passLifeTime+0.5f) > _lifeTime)
		{
			reqBomb(1.0f);
			return;
		}

		BattleManager battle_manager = BattleManager.Get();
		if (battle_manager == (UnityEngine.Object)null)
		{
			return;
		}

		Vector3 pos = cachedTransform.position;

		// Bombs always target the side opposite their attacker.
		eCharaType chara_type = (_attacker._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
		List<CharaBehavior> array_chara = battle_manager.GetMemberList(chara_type, IsAlive: true);

		if (_bBombReq)
		{
			_bBombReqTimer -= deltaTime;
			if(_bBombReqTimer <= 0.0f)
			{
				// execBomb sets _bBomb and destroys the object, yet the shake below still runs on
				// this frame.
				execBomb(battle_manager, array_chara);
			}

			Vector3 BodyPos = _BombBodyLocalBase;
			BodyPos.x += UnityEngine.Random.Range(-0.04f, 0.04f);
			BodyPos.z += UnityEngine.Random.Range(-0.04f, 0.04f);
			_bodyTrans.localPosition = BodyPos;
		}
		else
		{
			foreach (CharaBehavior target in array_chara)
			{
				if (target == null || target.IsAlive() == false)
				{
					continue;
				}

				bool bBomb = false;

				// ボスライン到達
				if (battle_manager.GetBossLine() >= pos.x)
				{
					bBomb = true;
				}
				else
				{
					Vector3 pos_target = target.cachedTransform.position;

					float dist_sqr = (pos_target - pos).sqrMagnitude;
					// The contact distance is half of the scaled body radius plus 0.9: a body
					// radius of 1 with scale 1 gives 0.95.
					float div_radious = (target._param.bodyRadius * target._param.statusBodyRadius + 0.9f) * 0.5f;
					float check_pos_length = div_radious * div_radious;
					if ((dist_sqr < check_pos_length))
					{
						bBomb = true;
					}
				}

				if (bBomb)
				{
					execBomb(battle_manager, array_chara);
					break;
				}
			}
		}

		if(_nUpdateCount == 0 || _bAdjust)
		{
			inner_AdjustPosition(battle_manager, deltaTime);
		}
		_nUpdateCount++;
	}
	//! 起爆したときの処理
	private void execBomb(BattleManager battle_manager, List<CharaBehavior> chara_list)
	{
		_bBomb = true;

		Vector3 pos = cachedTransform.position;
		Vector3 cam_pos = CameraManager.Get().cachedTransform.position;

		Vector3 bodyPos = _bodyTrans.position;

		SoundManager.GetSePlayer().PlaySE("SE_TS_BOMB_01", bodyPos, 1.0f, false);

		string poolName = BattleEffectManager.getBombEffect_SPREAD(0, _attacker._param.effectFlag);
		// The effect is placed 5 units from the body toward the camera, then raised by 0.787.
		Vector3 effectPos = bodyPos + (cam_pos - bodyPos).normalized * 5.0f;
		effectPos.y += 0.787f;
		BattleEffectManager.Get().SetParticleSystem(true, poolName, effectPos, Vector3.one);

		// ボーナス適用
		int fdamage = (int)(_damage.Value * _AtkRate);
		long damage_flag = _flag.Value;
		for (int i = 0; i < chara_list.Count; i++)
		{
			CharaBehavior obj_chara = chara_list[i];
			if (obj_chara == null || obj_chara.IsAlive() == false)
			{
				continue;
			}

			bool bBomb = false;

			// ボスライン到達
			if (obj_chara._param.isBigBossType() && battle_manager.GetBossLine() >= pos.x)
			{
				bBomb = true;
			}
			else
			{
				Vector3 pos_target = obj_chara.cachedTransform.position;

				float dist_sqr = (pos_target - pos).sqrMagnitude;
				// The blast reach is half the scaled body radius plus _radius: a body radius of 1
				// with scale 1 and _radius 2 gives 2.5.
				float div_radious = obj_chara._param.bodyRadius * obj_chara._param.statusBodyRadius * 0.5f + _radius;
				float check_pos_length = div_radious * div_radious;
				if ((dist_sqr < check_pos_length))
				{
					bBomb = true;
				}
			}

			if (bBomb)
			{
				_attacker.Attack(_kDamageType, obj_chara, fdamage, _PushPower, damage_flag);
			}
		}

		// 持ってるトランスフォームから誘爆しましょー
		List<BombThrowCtrl> array_bomb_transform = battle_manager.getBombTransform();
		if (array_bomb_transform.Count > 1)
		{
			for (int i = 0; i < array_bomb_transform.Count; i++)
			{
				BombThrowCtrl obj = array_bomb_transform[i];
				if (obj == this)
				{
					continue;
				}
				// Bombs still in flight or already exploding are skipped; a bomb that already has
				// a request gets another one, which restarts its 0.5 s timer and multiplies its
				// rate again.
				if (obj._bBomb || obj._bThrow)
				{
					continue;
				}
				Vector3 pos_target = obj.cachedTransform.position;

				float dist_sqr = (pos_target - pos).sqrMagnitude;
				// Other bombs within 0.9 plus the blast radius are chained.
				float div_radious = 0.9f + _radius;
				float check_pos_length = div_radious * div_radious;
				if ((dist_sqr < check_pos_length))
				{
					obj.reqBomb(obj._fBomBonus);
				}
			}
		}

		// ノックバック君は補間の動きのせいで誘爆の誘爆ができないからなんかピンポイントな誘爆対策を打つことにする。
		List<Transform> walllist = battle_manager.getWallTransform();
		if(walllist.Count > 0)
		{
			// 横に誘爆したと判断する幅
			float threshold_w = 0.75f;
			float threshold_w_sqr = threshold_w * threshold_w;
			// Walls within 0.75 plus the blast radius are affected.
			float div_radious = threshold_w + _radius;
			float check_pos_length = div_radious * div_radious;

			// とりあえず、線形探索で
			for (int i = walllist.Count - 1; i >= 0; i--)
			{
				Transform obj = walllist[i];
				if(obj == null)
				{
					continue;
				}
				Vector3 pos_target = obj.position;
				float dist_w = (pos_target - pos).sqrMagnitude;
				if (dist_w > check_pos_length)
				{
					continue;
				}

				ObjectWall wall_obj = obj.GetComponent<ObjectWall>();
				if(wall_obj == null)
				{
					continue;
				}

				float bomb_speed = UnityEngine.Random.Range(1.1f, 2.0f);

				// 横だったら横に
				float dist_wy = pos_target.x - pos.x;
				// A wall within 0.75 on x is broken in mode 0; otherwise mode 1, with the speed
				// negated for walls on the lower-x side. For example, a wall 1.0 to the left gives
				// mode 1 with negative speed.
				if (dist_wy * dist_wy <= threshold_w_sqr)
				{
					wall_obj.setBreak(0, bomb_speed, 0.3f);
				}
				// 横じゃなかったらエネルギーを上にあげるか下
				else
				{
					if(dist_wy < 0.0f)
					{
						bomb_speed *= -1.0f;
					}
					wall_obj.setBreak(1, bomb_speed, 0.3f);
				}
			}
		}

		// The bomb leaves the shared list before it is destroyed, so later scans no longer see it.
		BattleManager.Get().deleteBombTransform(this);
		Destroy(cachedGameObject);
	}

	/// <summary>
	/// 誘爆させると位置がキモい時があるのでいじります
	/// </summary>
	private void inner_AdjustPosition(BattleManager battle_manager,float delta_time)
	{
		// Cleared first, and set again only if this call moves a bomb.
		_bAdjust = false;
		List<BombThrowCtrl> array_bomb_transform = battle_manager.getBombTransform();
		if (array_bomb_transform.Count <= 1)
		{
			return;
		}

		Vector3 pos_base = cachedTransform.position;
		for (int i = 0; i < array_bomb_transform.Count; i++)
		{
			BombThrowCtrl obj = array_bomb_transform[i];
			if(obj == null)
			{
				continue;
			}
			if (obj == this)
			{
				continue;
			}
			// Only landed bombs that are not exploding and have no pending request are moved.
			if (obj._bBomb || obj._bBombReq || obj._bThrow)
			{
				continue;
			}
			Vector3 pos_target = obj.cachedTransform.position;

			Vector3 pos_diff = pos_target - pos_base;
			float dist = pos_diff.sqrMagnitude;								//距離
			
			float div_radious = 0.9f;
			//>= 座標被り防止の距離
			if(dist >= (div_radious * div_radious))
			{
				continue;
			}
			if(dist > Mathf.Epsilon)
			{
				pos_diff = pos_diff.normalized;
			}
			else
			{
				//あまりに接近している場合。

				//完全に重なっていた場合ランダムな方向に移動させる
				int nRandom = UnityEngine.Random.Range(0, 3);

				switch (nRandom)
				{
					case 0:
					default:
						pos_diff = Vector3.right;
						break;
					case 1:
						pos_diff = Vector3.forward;
						break;
					case 2:
						pos_diff = new Vector3(1.0f, 0.0f, 1.0f);
						pos_diff = pos_diff.normalized;
						break;
				}
			}
			//ランダムの±20°回転
			float randomAngle = UnityEngine.Random.Range(-20.0f, 20.0f);
			Quaternion a_Rotation = UnityEngine.Quaternion.AngleAxis(randomAngle, Vector3.up);
			pos_diff = a_Rotation * pos_diff;

			// Both bombs move 0.5 * delta_time in opposite directions, so their separation grows
			// by about 1 unit per second.
			obj.cachedTransform.position = pos_target + (pos_diff * 0.5f * delta_time);
			cachedTransform.position = pos_base - (pos_diff * 0.5f * delta_time);

			// Both bombs are flagged, so each checks again on its next update.
			obj._bAdjust = true;
			_bAdjust = true;
		}
	}
}
