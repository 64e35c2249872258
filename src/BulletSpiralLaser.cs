/*
 * Fires a laser beam made of a chain of points released from the emitter one per time gap and
 * drawn through a LineRenderer. Each point slides along x at a fixed speed while swinging in z
 * along a sine. Initialize builds every point up front and addBullet releases them one by one, so
 * the first _bulletNowNum nodes of _PointList are the fired ones. FixedUpdate advances points and
 * tests hits, while Update culls points that leave the ground and trims the list through
 * update_line, which resizes the line and its texture window. The object destroys itself once
 * firing has ended and no fired point remains.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;


public class BulletSpiralLaser : Bullet
{
	LineRenderer _lineRenderer;
	/// <summary>
	/// One point of the beam, positioned relative to the bullet's transform. _fBRate is the point's
	/// fraction along the full beam. _bEnable starts false for points with _bNoColli set, and
	/// update_line treats disabled points as removable.
	/// </summary>
	[System.Serializable]
	class cPBullet
	{
		internal bool _bNoColli;
		internal bool _bEnable;
		internal float _lifeTime;
		internal float	_xspeed;
		internal float	_zlength;
		internal float	_radspeed;
		internal Vector3	_position;
		internal float	_fBRate;

		internal List<CharaBehavior>	_hitList;

		internal MemShuffle.ParamS_int _damage			= new MemShuffle.ParamS_int(0);
	}

	/// <summary>
	/// Holds all pnum points in firing order; only the first _bulletNowNum nodes are fired, and the
	/// rest wait for addBullet.
	/// </summary>
	LinkedList<cPBullet>	_PointList = new LinkedList<cPBullet>();
	/// <summary>
	/// Extra point drawn as the last vertex while firing; its position stays at zero, so that
	/// vertex sits on the emitter.
	/// </summary>
	cPBullet _PointDummy;

	float _lifeTime=0f;
	float _bulletPassTime;
	float _bulletGap;
	int	  _bulletAddNum;
	int	  _bulletNowNum;
	int	  _bulletLastVertexNum;
	int	  _bulletMax;
	float _bulletWidth1;
	float _bulletWidth2;
	float _bulletWidth;
	/// <summary>
	/// Time needed to release every point, gap * pnum; the width pulse in FixedUpdate spans this
	/// interval.
	/// </summary>
	float _bulletAllLife;

	Vector3	_offset;
	GameObject _FireEffect;
	bool	_bForceFinish;
	bool	_bForceUpdateLine;
	bool	_bMove = true;

	SePlayer.SEPoolCtrl _LaserSeCtrl;

	Material _lineMaterial;
	Vector2	_lineTextureScale;
	Vector2	_lineTextureOffset;

	/// <summary>
	/// True once every point has been released or forceStop ran; after that no points are added and
	/// the emitter vertex is dropped.
	/// </summary>
	internal bool BulletAllFire
	{
		get
		{
			return _bForceFinish || _bulletAddNum >= _bulletMax;
		}
	}
	/// <summary>
	/// Ends emission early by removing the unfired nodes past the first _bulletNowNum and forcing
	/// update_line to rebuild the line without the emitter vertex; fired points keep flying until
	/// they are trimmed.
	/// </summary>
	internal void forceStop()
	{
		_bForceFinish = true;
		_bForceUpdateLine = true;
		deleteFireEffect();

		LinkedListNode<cPBullet> node = _PointList.First;
		int vnum = 0;
		while (node!=null)
		{
			LinkedListNode<cPBullet> next = node.Next;
			if (vnum >= _bulletNowNum) {
				_PointList.Remove(node);
			}
			vnum++;
			node = next;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		base.Awake();
	}

	public void Initialize(CharaBehavior parent, eCharaType mytype, int damage, long attackflag, float pushPower, eDamageType dmgtype,
	                       float xspeed, float zlen, float rspeed, int pnum, float gap, float width1, float width2, Vector3 offset,
	                       int colli, GameObject fire_effect, bool bMove)
	{
		_bMove = bMove;
		_FireEffect = fire_effect;
		_lineRenderer	= GetComponent<LineRenderer>();

		_lineMaterial		= _lineRenderer.material;

		_lineTextureScale	= _lineMaterial.GetTextureScale("_MainTex");
		_lineTextureOffset	= _lineMaterial.GetTextureOffset("_MainTex");

		_parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
		_lifeTime = 0f;
		_dmgType = dmgtype;
		_myType = mytype;
		_damage.Value = damage;
		_attackFlag = attackflag;
		_pushPower = pushPower;
		zn = width1 * 0.5f;
		_decRate = 1f;
		_bulletPassTime = 0f;
		_bulletGap = gap;
		_bulletAddNum = 0;
		_bulletNowNum = 0;
		_bulletMax = pnum;
		_bulletWidth1 = width1;
		_bulletWidth2 = width2;
		_bulletAllLife = _bulletGap * pnum;
		_offset = offset;

		// Players fire toward -x and enemies toward +x; the sign of _velocity.x sets the direction
		// of every point's x speed.
		if (mytype == eCharaType.PLAYER) {
			_velocity = new Vector2(-1, 0);
		} else if (mytype == eCharaType.ENEMY) {
			_velocity = new Vector2(1, 0);
		}

		_PointList = new LinkedList<cPBullet>();
		for (int i = 0; i < pnum; i++) {
			cPBullet pp = new cPBullet();
			// With colli = 3, points 0, 3, 6 and so on take part in collision, and the others
			// start disabled.
			pp._bNoColli = (i % colli == 0)?(false):(true);
			pp._bEnable = (pp._bNoColli)?(false):(true);

			pp._lifeTime = 0f;
			pp._xspeed		= xspeed * _velocity.x;
			pp._zlength = zlen;
			pp._radspeed = rspeed * Mathf.Deg2Rad;
			// Fraction of the beam from 0 for the first point to 1 for the last; with pnum = 5
			// this gives 0, 0.25, 0.5, 0.75, 1.
			pp._fBRate = ((float)i) / ((float)(pnum-1));
			if (Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.MULTIHIT)) {
				pp._hitList = new List<CharaBehavior>();
			}
			pp._damage.Value = damage;

			_PointList.AddLast(pp);
		}

		cPBullet pd = new cPBullet();
		pd._bEnable = true;
		pd._lifeTime = 0f;
		pd._xspeed		= xspeed * _velocity.x;
		pd._zlength = zlen;
		pd._radspeed = rspeed * Mathf.Deg2Rad;
		pd._fBRate = 1f;
		pd._damage.Value = damage;
		pd._position = Vector3.zero;
		_PointDummy = pd;

		_attackFlag = Constants.AddAttackFlag(_attackFlag, ATTACK_FLAG.ISBULLET);

		if (_FireEffect != null) {
            Transform childTrans = _FireEffect.transform;
            childTrans.parent = cachedTransform;
			childTrans.localPosition = Vector3.zero;

			Vector3 effectPos = childTrans.position;
			// The effect is moved 0.2 toward -z and shifted by the same ground effect offset that
			// is added to the line vertices.
			effectPos.z -= 0.2f;
			childTrans.position = effectPos + GroundManager.GetOffsetEffect();
		}

		// Releases the first point and draws it at once, so the line is valid before the first
		// FixedUpdate.
		addBullet();
		update_pos(false, 0f);

		if (_LaserSeCtrl == null)
		{
			SePlayer sePlayer = SoundManager.GetSePlayer();
			string key		= "SE_MAGIC_LAZOR_01";
			AudioClip clip	= sePlayer.GetSE(key);
			Vector3 position= cachedTransform.position;
			// This sound loops and is kept alive until delete_LaserSe fades it; the second sound
			// plays once.
			_LaserSeCtrl = sePlayer.PlaySoundEffect(clip, key, position, 1f, true, 1f);
			if (_LaserSeCtrl != null)
				_LaserSeCtrl.AutoDestroy(false);
			
			sePlayer.PlaySE("SE_MAGIC_LAZOR_02", position, 1f, false);
		}
	}
	/// <summary>
	/// Fades the looping sound and lets its controller destroy itself; clearing the field makes
	/// later calls do nothing.
	/// </summary>
	void delete_LaserSe()
	{
		if (_LaserSeCtrl == null)
			return;

		if (_LaserSeCtrl != null)
		{
			_LaserSeCtrl.Fade(1f, 0f, 0.5f, true);
			_LaserSeCtrl.AutoDestroy(true);
			_LaserSeCtrl = null;
		}
	}

	void deleteFireEffect()
	{
		if (_FireEffect != null) {
			Destroy(_FireEffect);
			_FireEffect = null;
		}
	}

	/// <summary>
	/// Releases the next point. The vertex count is the number of fired points plus one emitter
	/// vertex while firing. The texture scale shows the fired share of the beam: with _bulletMax =
	/// 5 and one point fired, scale x = (1 + 1 - 1) / 4 = 0.25. The texture offset x is the first
	/// point's _fBRate.
	/// </summary>
	void addBullet()
	{
		if (BulletAllFire)
			return;

		_bulletAddNum++;
		_bulletNowNum ++;

		int dummypos = 1;
		if (_bulletAddNum >= _bulletMax)
			dummypos = 0;

		// The fire effect is removed as the last point is about to be released.
		if (_bulletAddNum >= _bulletMax-1) {
			deleteFireEffect();
		}

		if ((_bulletMax > 1) && (_bulletNowNum + dummypos > 1)) {
			float bRate = ((float)(_bulletNowNum + dummypos - 1)) / ((float)(_bulletMax - 1));

			_lineTextureScale.x		= bRate;
			_lineMaterial.SetTextureScale("_MainTex", _lineTextureScale);

			LinkedListNode<cPBullet> firstNode = _PointList.First;
			if (firstNode!=null) {
				cPBullet firstBullet = firstNode.Value;
				_lineTextureOffset.x	= firstBullet._fBRate;
				_lineMaterial.SetTextureOffset("_MainTex", _lineTextureOffset);
			}
		}

		_bulletLastVertexNum = _bulletNowNum + dummypos;
		_lineRenderer.SetVertexCount(_bulletLastVertexNum);
	}

	void FixedUpdate ()
	{
		bool pauseFlag = BattleManager.Get().IsPause();
		// A battle drama counts as a pause, and the looping sound pauses and resumes along with
		// it.
		pauseFlag = pauseFlag || (EnemyManager.Get() != null && EnemyManager.Get().isBattleDrama);

		if (_LaserSeCtrl != null)
		{
			if (pauseFlag && _LaserSeCtrl.isPlay())			_LaserSeCtrl.Pause();
			else if (!pauseFlag && !_LaserSeCtrl.isPlay())	_LaserSeCtrl.Play();
		}
		if (pauseFlag)
			return;

		float deltaTime = BattleManager.GetDeltaTime();

		_lifeTime += deltaTime;
		_bulletPassTime += deltaTime;

		// At most one point is released per step; whatever is left of _bulletPassTime carries over
		// to the next step.
		if (_bulletPassTime >= _bulletGap) {
			_bulletPassTime -= _bulletGap;

			addBullet();
		}
		update_pos(true, deltaTime);
		// The width follows a half sine from width1 to width2 and back over the firing time: at
		// half of _bulletAllLife, sin = 1 and the width equals width2. zn, half the width, is the
		// depth used in hit tests.
		if (_lifeTime < _bulletAllLife) {
			float sinf = Mathf.Sin(Mathf.PI * (_lifeTime/_bulletAllLife));
			_bulletWidth = _bulletWidth1 + (_bulletWidth2 - _bulletWidth1) * sinf;
			zn = _bulletWidth * 0.5f;
			_lineRenderer.SetWidth(_bulletWidth, _bulletWidth);
		} else {
			zn = _bulletWidth1 * 0.5f;
			_lineRenderer.SetWidth(_bulletWidth1, _bulletWidth1);
		}
	}

	/// <summary>
	/// Places every fired point and writes it into the line. With bUpadte false it only redraws:
	/// time does not advance, the beam does not follow the parent and no hits are tested.
	/// </summary>
	void update_pos(bool bUpadte, float delta_time)
	{
		CharaBehavior chara = null;

		if (bUpadte) {
			if (_parentChara != null) {
				chara = _parentChara.Target;
				// Once the parent is gone, chara stays null, so the beam stops following and no
				// longer tests hits.
				if (chara == null || !chara.IsAlive()) {
					chara = null;
					_parentChara = null;
					if (_hitList != null) {
						_hitList.Clear();
						_hitList = null;
					}
				}
				if (chara != null && _bMove) {
					Vector3 pos = cachedTransform.position;
					// The emitter always tracks the parent's z, but tracks its x only while still
					// firing.
					pos.z = chara.cachedTransform.position.z + _offset.z;
					if (!BulletAllFire) {
						pos.x = chara.cachedTransform.position.x + _offset.x;
					}
					cachedTransform.position = pos;
				}
			}
		}

		Vector3 offsetEffect = GroundManager.GetOffsetEffect();

		if (_bulletNowNum > 0) {
			Vector3 pos = cachedTransform.position;

			LinkedListNode<cPBullet> node = _PointList.First;
			int vnum = 0;

			bool upd = false;

			while (node!=null) {
				LinkedListNode<cPBullet> next = node.Next;

				cPBullet pb = node.Value;

				Vector3 pre_pos = pb._position;
				// A disabled head point stops advancing, which pins the beam's tip where it hit;
				// update_line drops it once the next point's lifetime catches up.
				if ((vnum == 0 && pb._bEnable) || (vnum != 0))
				{
					if (bUpadte)
						pb._lifeTime += delta_time;
					Vector3 newPosition = Vector3.zero;
					newPosition.x = pb._xspeed * pb._lifeTime;
					newPosition.y = 0;
					// Each point moves by its own lifetime t: x = xspeed * t and z = zlength *
					// sin(radspeed * t). Later points therefore trace the same path behind earlier
					// ones.
					newPosition.z = pb._zlength * Mathf.Sin(pb._radspeed * pb._lifeTime);
					pb._position = newPosition;
				}

				_lineRenderer.SetPosition(vnum, pb._position + offsetEffect);

				if (bUpadte && chara!=null && pb._bEnable && !pb._bNoColli) {
					// Tests the segment from the point's previous position to its new one, both in
					// world space.
					bool b = checkCollision(pb, chara, pre_pos + pos, pb._position + pos);
					if (b) {
						pb._bEnable = false;
						upd = true;
					}
				}

				vnum++;
				if (vnum >= _bulletNowNum)
					break;

				node = next;
			}

			// update_line may change the vertex count and, in that case, redraws by calling this
			// method again with bUpadte false.
			if (upd)
				update_line();

			if (!BulletAllFire) {
				// The emitter vertex comes right after the fired points, at index _bulletNowNum.
				if (_bulletLastVertexNum > 0)
					_lineRenderer.SetPosition(_bulletLastVertexNum-1, _PointDummy._position + offsetEffect);
			}

			if (_LaserSeCtrl != null)
			{
				// The looping sound follows the first point.
				LinkedListNode<cPBullet> n = _PointList.First;
				if (n != null)
				{
					cPBullet pb = n.Value;
					if (pb != null)
					{
						Vector3 position = pb._position + cachedTransform.position;
						_LaserSeCtrl._srcTransform.position = position;
					}
				}
			}
		}
	}

	/// <summary>
	/// Attacks targets found along the segment. It returns true only when the single-hit branch
	/// struck a target, which makes update_pos disable the point. On the multihit path the point
	/// stays enabled, each target joins the hit lists (bullet._hitList is passed to
	/// UpdateTargetList), and damage is scaled by _decRate after each hit.
	/// </summary>
	bool checkCollision(cPBullet bullet, CharaBehavior cb, Vector3 pre_pos, Vector3 pos)
	{
		bool	checked_first = false;

		List<Pair<CharaBehavior,float>> enemyList = base.UpdateTargetList(pre_pos, pos, bullet._hitList, 0.1f, zn);

		if (Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.MULTIHIT)) {
			_bStopMultihit = false;

			for (int i = 0; i < enemyList.Count; i++) {
				Pair<CharaBehavior,float> pair = enemyList[i];
				if (pair.Chara == null)
					continue;

				float supportAtkPushPower = cb._charaStatus.GetSupportAtkPushPower_long();
				cb.Attack(_dmgType, pair.Chara, bullet._damage.Value, _pushPower + supportAtkPushPower,
				          _attackFlag, this, false, _nSkillTargetNum);
				
				if (_hitList != null)	_hitList.Add(pair.Chara);
				if (bullet._hitList != null)	bullet._hitList.Add(pair.Chara);
				
				bullet._damage.Value = (int)(bullet._damage.Value * _decRate);
				
				checked_first = false;
				
				if (_bStopMultihit)
					break;
			}
		} else {
			if (enemyList.Count > 0) {
				_bStopMultihit = false;

				CharaBehavior ccc = enemyList[0].Chara;
				if (ccc!=null) {
					float supportAtkPushPower = cb._charaStatus.GetSupportAtkPushPower_long();

					cb.Attack(_dmgType, ccc, bullet._damage.Value, _pushPower + supportAtkPushPower, _attackFlag, this);
					
					checked_first = true;
				}

				if (! _bStopMultihit) {
					// With shot-through, a target killed by this hit goes into _hitList and the
					// point's damage is scaled by _decRate.
					bool bShotThrough = Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.SHOT_THROUGH);
					if (bShotThrough && ccc!=null && !ccc.IsAlive()) {
						_hitList.Add(ccc);
						
						bullet._damage.Value = (int)(bullet._damage.Value * _decRate);
					}
				}
			}
		}

		return checked_first;
	}

	/// <summary>
	/// Disables fired points whose ground column falls outside -1 to groundWidth + 1, then trims
	/// them through update_line.
	/// </summary>
	void Update()
	{
		if (_bulletNowNum > 0) {
			Vector3 pos = cachedTransform.position;

			LinkedListNode<cPBullet> node = _PointList.First;
			int vnum = 0;

			while (node!=null) {
				LinkedListNode<cPBullet> next = node.Next;

				cPBullet pb = node.Value;
				if (pb._bEnable) {
					Vector3 bpos = pb._position;

					int offset = GroundManager.GetGroundX(bpos.x + pos.x);

					if (offset <= (-2) || offset >= GroundManager.groundWidth+2) {
						pb._bEnable = false;
					}
				}
				vnum++;
				if (vnum >= _bulletNowNum)
					break;

				node = next;
			}

			update_line();
		}

		if (!BulletAllFire) {
			// Emission stops once the parent is gone or the battle leaves the Battle sequence.
			if (_parentChara==null || !_parentChara.IsAlive || BattleManager.Get().GetBattleSequence() != BattleManager.eBattleSeq.Battle) {
				forceStop();
			}
		}

		bool delete = false;
		// The object is destroyed only after emission has ended and every fired point has been
		// trimmed.
		if (BulletAllFire && _bulletNowNum <= 0)
			delete = true;

		if (delete) {
			delete_LaserSe();
			Destroy(cachedGameObject);
		}
	}

	/// <summary>
	/// Trims disabled points from both ends of the fired prefix. If the count changed or a rebuild
	/// was forced, it resizes the line and texture window as addBullet does and then redraws.
	/// </summary>
	void update_line()
	{
		int BeforeBulletNum = _bulletNowNum;
		{
			LinkedListNode<cPBullet> node = _PointList.First;
			while (node!=null) {
				LinkedListNode<cPBullet> next = node.Next;

				cPBullet pb = node.Value;
				// Head pass: a disabled head is removed when the next point is also disabled, or
				// when the next point's lifetime has reached the frozen head's, meaning it has
				// arrived at the same spot. Example: the head hits at t = 0.5 while the next point
				// is at 0.4; about 0.1 later the head is removed. The first point that must stay
				// ends the pass.
				if (!pb._bEnable) {
					LinkedListNode<cPBullet> nodeMae = next;
					if (nodeMae!=null) {
						cPBullet pbMae = nodeMae.Value;

						bool bEraseFlag = false;
						if (!pb._bEnable && !pbMae._bEnable) {
							bEraseFlag = true;
						} else if (!pb._bEnable) {
							if (pb._lifeTime <= pbMae._lifeTime){
								bEraseFlag = true;
							}
						}
						if (bEraseFlag) {
							_PointList.Remove(node);
							_bulletNowNum--;
						}
						else{
							break;
						}
					} else {
						if (!pb._bEnable) {
							_PointList.Remove(node);
							_bulletNowNum--;
						}
						else{
							break;
						}
					}
				} else {
					break;
				}

				node = next;
			}
		}

		{
			// Tail pass: it starts at the last fired node, skipping unfired ones. A disabled tail
			// point is removed if the point before it is also disabled, or if it is the only point
			// left.
			LinkedListNode<cPBullet> node = _PointList.Last;
			for (int i = _PointList.Count; i > _bulletNowNum && node != null; i--)
				node = node.Previous;
			while (node!=null) {
				LinkedListNode<cPBullet> next = node.Previous;

				cPBullet pb = node.Value;
				if (!pb._bEnable) {
					LinkedListNode<cPBullet> nodeAto = next;
					if (nodeAto!=null) {
						cPBullet pbAto = nodeAto.Value;

						if (!pb._bEnable && !pbAto._bEnable) {
							_PointList.Remove(node);
							_bulletNowNum--;
						}
						else{
							break;
						}
					} else {
						if (!pb._bEnable) {
							_PointList.Remove(node);
							_bulletNowNum--;
						}
						else{
							break;
						}
					}
				} else {
					break;
				}

				node = next;
			}
		}

		if (BeforeBulletNum != _bulletNowNum || _bForceUpdateLine) {
			_bForceUpdateLine = false;

			int dummypos = 1;
			// Once firing is over, the emitter vertex is no longer counted.
			if (BulletAllFire)
				dummypos = 0;
			
			if ((_bulletMax > 1) && (_bulletNowNum + dummypos > 1)) {
				float bRate = ((float)(_bulletNowNum + dummypos - 1)) / ((float)(_bulletMax - 1));

				_lineTextureScale.x		= bRate;
				_lineMaterial.SetTextureScale("_MainTex", _lineTextureScale);

				LinkedListNode<cPBullet> firstNode = _PointList.First;
				if (firstNode!=null) {
					cPBullet firstBullet = firstNode.Value;

					// Offsetting by the first remaining point's _fBRate keeps every surviving
					// point on the same texture position after the head is trimmed.
					_lineTextureOffset.x	= firstBullet._fBRate;
					_lineMaterial.SetTextureOffset("_MainTex", _lineTextureOffset);
				}
			}
			
			_bulletLastVertexNum = _bulletNowNum + dummypos;
			_lineRenderer.SetVertexCount(_bulletLastVertexNum);

			update_pos(false, 0f);
		}
	}
}
