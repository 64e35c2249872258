/*
 * Runs a group of skill actions, each called again and again by the caller with a motion-end flag
 * and with ref flags the caller owns. The one-shot skills wait until the motion ends or an attack
 * is requested, fire once, then set _bAttack and clear _bAttackReq so later calls do nothing. The
 * staged skills step the shared _skillStatus counter and use _timeCounter for timed gaps. The
 * repeating skills count hits in _numCounter. LOCKED_MAGNET keeps a MagnetUtil between calls.
 * Damage is mostly the basic skill attack times a skill parameter, floored, and X directions flip
 * sign for enemies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class bhSkillUtil
{

	/// <summary>
	/// Fires one FloatingBullet from the attacker's body edge toward a point _skillparam2 ahead,
	/// once per use.
	/// </summary>
	internal void Exec_SHOOT_SET (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) {
			return;
		}

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			float attack = getBasicSkillAttack (true);
			int iDamage = Mathf.FloorToInt (attack* _skillparam1 );
            float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;
            string effectStr = "Prefab/BtEffect_NM_MagicFloating";
			// Both offsets are negated for enemies. offsetX is the travel distance and offsetFromX
			// is the scaled body radius; for a player with bodyRadius 1, statusBodyRadius 1.2 and
			// _skillparam2 5 at x 0, the shot goes from x 1.2 to x 5.
			float offsetX = (_type == eCharaType.ENEMY) ? -_skillparam2 : _skillparam2;
            BattleParam bossBattleParam = _attacker._param;
			float offsetFromX = (_type == eCharaType.ENEMY) ? - bossBattleParam.bodyRadius * bossBattleParam.statusBodyRadius : bossBattleParam.bodyRadius * bossBattleParam.statusBodyRadius;
            Vector3 effectFromPos = _attacker.cachedTransform.position;
            // Bosses set to random Z lines fire from a random lane depth, and the start and target
            // points share that Z.
            if(_attacker._param.isBitBossRandomZLine()){
                effectFromPos.z = randomLinePosZ();
            }
			// The target is built before the body offset is added, so the travel distance is
			// measured from the attacker's centre, not from its body edge.
			Vector3 effectToPos = new Vector3 (effectFromPos.x + offsetX, effectFromPos.y, effectFromPos.z);
			effectFromPos.x += offsetFromX;
			// Unlike offsetX, addMoveX is not signed: it is 1.5 times _skillparam2 whichever side
			// fires.
			float addMoveX = _skillparam2 * 1.5f;
			
			long atkFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			
			GameObject bulletObj = new GameObject ("bullet");
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
			GameObject effectObj = (GameObject)GameObject.Instantiate (Resources.Load ("Effect/" + effectStr));
			var floatingBullet = bulletObj.AddComponent <FloatingBullet>();
			// The base lifetime of 1.5 is scaled by the chain rate, so a rate of 2 gives 3.
			float lifeTime = 1.5f * _skillChainRate;
			floatingBullet.Initialize (effectObj, _attacker, _type, new Vector2( bossBattleParam.shotSpeed * sign, 0 ), iDamage, atkFlag, lifeTime, eDamageType.Skill, effectFromPos, effectToPos, _skillparam3, addMoveX);
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// Spawns bits that circle either the attacker or chosen members, n bits per target.
	/// </summary>
	internal void Exec_MAGIC_CIRCLE (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) {
			return;
		}

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			float attack = getBasicSkillAttack (true);
            int iDamage = Mathf.FloorToInt(attack * _skillparam1);
			GameObject effectObj = BattleEffectManager.getBullet_MAGIC_CIRCLE(_attacker._param);
			float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;

			long atkFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			// GUARDABLE is added on top of the skill and weapon flags, for the bits only.
			atkFlag = Constants.AddAttackFlag(atkFlag, ATTACK_FLAG.GUARDABLE);

			// The count is truncated from _skillparam2 and kept at 1 or more: 2.7 gives 2, and 0
			// or -3 gives 1.
			int n = (int)_skillparam2;
			if (n <= 0)
				n = 1;

			bool outBoss;
			// Candidate members come from the target type in skillparam6 and are then filtered by
			// checkJobFlag with _iparam0.
			var members = BattleManager.Get().GetMemberList(this._type, (TARGET_TYPE)this.skillparam6, _attacker, null, out outBoss);
			checkJobFlag(ref members, this._iparam0);

			// skillparam7 picks the mode: 0 circles the attacker only, a positive value is the
			// number of target slots, and a negative value uses one slot per listed member.
			int targetNum = (int)this.skillparam7;

			var baseChara = _attacker;
			// Every BitBulletCtrl built by this skill gets the same radius, lifetime and velocity,
			// with the X speed from _skillparam3 flipped for enemies.
			float bitRadius = _skillparam4;
			float lifeTime = _skillparam5;
			Vector2 bitVelocity = new Vector2(_skillparam3 * sign, 0);

            //自分の周りにだけビットを出す
            if (targetNum == 0)
            {
				//現在のビットを削除
				if (baseChara.BitBulletCtrl != null)
				{
					// The old bits are thrown before a new controller is made, so the attacker
					// ends up with only this cast's n bits, each added with no delay.
					baseChara.BitBulletCtrl.throwBitBullet();
				}
				baseChara.createBitBulletCtrl(bitRadius, lifeTime, bitVelocity, baseChara);

				for (int i=0; i<n; i++)
				{
					//Bitの発射
					GameObject bulletObj = new GameObject("bullet");
					bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
					var bit = bulletObj.AddComponent<BitBullet>();
					var effInst = UnityEngine.Object.Instantiate(effectObj) as GameObject;
					bit.Initialize(effInst, baseChara, this._type, iDamage, atkFlag, 0.0f, eDamageType.Skill);
					baseChara.BitBulletCtrl.addBitBullet(bit, 0.0f);
				}
			}
			//複数の対象の周りにビットを出す
			else
			{
				if (targetNum < 0)
					targetNum = members.Count;

				//毎回対象を変える
				int loop = 0;
				// The scan walks the list cyclically and counts every step in loop. A living
				// member may be taken more than once when slots outnumber living members. Dead or
				// null entries are skipped, and the scan stops at the first dead entry met after
				// 10 steps. Example: [A alive, B dead] with 3 slots gives steps A, B, A, B, A, so
				// A's controller is rebuilt three times and A fills all three slots.
				int targetCount = 0;
				List<CharaBehavior> targets = new List<CharaBehavior>();
				if (members != null && members.Count > 0)
				{
					int i = 0;
					while (true)
					{
						loop++;
						var chara = members[(i % members.Count)];
						bool flag = (chara != null && chara.IsAlive());
						if(!flag)
                        {
							if (loop > 10)
								break;
							else
							{
								i++;
								continue;
							}
						}

						//現在のビットを削除
						if (chara.BitBulletCtrl != null)
						{
							// Each chosen member's old bits are thrown and a fresh controller is
							// made, owned by the attacker (baseChara), before the member is
							// recorded.
							chara.BitBulletCtrl.throwBitBullet();
						}
						chara.createBitBulletCtrl(bitRadius, lifeTime, bitVelocity, baseChara);
						targets.Add(chara);

						targetCount++;
						if (targetCount >= targetNum)
							break;

						i++;
					}
				}
				// If no living member was found, the bits circle the attacker instead. The
				// attacker's BitBulletCtrl is not rebuilt on this path, so an existing controller
				// is used as it stands, and one is created only when missing.
				if(targets.Count <= 0)
                {
					if (baseChara.BitBulletCtrl == null)
					{
						baseChara.createBitBulletCtrl(bitRadius, lifeTime, bitVelocity, baseChara);
					}
					targets.Add(baseChara);
				}

				// Each slot gets n bits on targets[i % targets.Count], added with a 0.1 delay. In
				// the fallback case every slot goes to the attacker, so 3 slots with n 2 put 6
				// bits on it.
				for (int i = 0; i < targetNum; i++)
				{
					var target = targets[(i % targets.Count)];
					for (int j = 0; j < n; j++)
					{
						//Bitの発射
						GameObject bulletObj = new GameObject("bullet");
						bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
						var bit = bulletObj.AddComponent<BitBullet>();
						var effInst = UnityEngine.Object.Instantiate(effectObj) as GameObject;
						bit.Initialize(effInst, baseChara, this._type, iDamage, atkFlag, 0.0f, eDamageType.Skill);
						target.BitBulletCtrl.addBitBullet(bit, 0.1f);
					}
                }
            }
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// Starts a bomb coroutine on one ground row (_skillparam3 0) or on one column (any other
	/// value). _skillparam4 picks the row or column: 0 means automatic, and k means a fixed choice.
	/// </summary>
	internal void Exec_ATTACK_BREATH (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) {
			return;
		}

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;

			int attackType = (int)this._skillparam3;
			int type = (int)this._skillparam4;
			if (attackType == 0)
			{
				//タイプ0 : 横に大きく攻撃
				int line = 0;

				// A fixed choice k maps to row k-1, so 3 gives row 2. The clamp keeps the row in
				// 0..groundDepth-1, so with a depth of 2 that becomes row 1.
				if (type == 0)
				{
					line = randomLine();
				}
				else
				{
					line = type - 1;
				}
				if(line<0)
				{
					line = 0;
				}
				else if(line>=GroundManager.groundDepth)
				{
					line = GroundManager.groundDepth - 1;
				}
				// The coroutine runs on the attacker's MonoBehaviour, so Unity stops it if that
				// object is destroyed or deactivated.
				_attacker.StartCoroutine (BombLineH (line));
			}
			else
			{
				//タイプ1 : 縦に大きく攻撃

				//攻撃対象の計算
				int left = 0;
				// left and right bound the columns the random pick may use, starting as the whole
				// ground width.
				int right = GroundManager.groundWidth -1;
				// In automatic mode the range covers every column past a barrier column, behind it
				// for enemies and ahead of it for players. A big boss with a positive boss line
				// uses that line as the barrier, and otherwise the attacker's own column is used.
				// Example: a player in column 3 with width 10 gets columns 4..9.
				if (type == 0)
				{
					bool bAlreadyCalcLine = false;
					if (_attacker._param.isBigBossType())
					{
						float bossLine = BattleManager.Get().GetBossLine();
						if (bossLine > 0)
						{
							int barrierX = GroundManager.GetGroundX(bossLine);
							if(this._type == eCharaType.ENEMY)
							{
								right = barrierX - 1;
							}
							else
							{
								left = barrierX + 1;
							}
							bAlreadyCalcLine = true;
						}
					}
					if(!bAlreadyCalcLine)
					{
						Vector3 pos = _attacker.cachedTransform.position;
						int barrierX = GroundManager.GetGroundX(pos.x);

						if (this._type == eCharaType.ENEMY)
						{
							right = barrierX - 1;
						}
						else
						{
							left = barrierX + 1;
						}
					}
				}
				else
				{
                    // A fixed choice k targets the single column exactly k columns from the
                    // barrier, toward the opponents. Example: an enemy in column 3 with k 2 gets
                    // column 1.
                    bool bAlreadyCalcLine = false;
					if (_attacker._param.isBigBossType())
					{
						float bossLine = BattleManager.Get().GetBossLine();
						if (bossLine > 0)
						{
							int barrierX = GroundManager.GetGroundX(bossLine);
							if(this._type == eCharaType.ENEMY)
							{
								left = barrierX - (type - 1 + 1);
								right = left;
							}
							else
							{
								right = barrierX + (type - 1 + 1);
								left = right;
							}
							bAlreadyCalcLine = true;
						}
					}
					if(!bAlreadyCalcLine)
					{
						Vector3 pos = _attacker.cachedTransform.position;
						int barrierX = GroundManager.GetGroundX(pos.x);
						
						if (this._type == eCharaType.ENEMY)
						{
							left = barrierX - (type - 1 + 1);
							right = left;
						}
						else
						{
							right = barrierX + (type - 1 + 1);
							left = right;
						}
					}
				}

				// Both bounds are clamped to the ground. An enemy in column 0 in automatic mode
				// has right -1, which is clamped to 0, so column 0 is used.
				if (left < 0)
				{
					left = 0;
				}
				else if (left >= GroundManager.groundWidth)
				{
					left = GroundManager.groundWidth - 1;
				}

				if (right < 0)
				{
					right = 0;
				}
				else if (right >= GroundManager.groundWidth)
				{
					right = GroundManager.groundWidth - 1;
				}
				// Random.Range with ints excludes its maximum, so right+1 makes the right column
				// possible.
				int targetX = UnityEngine.Random.Range(left, right+1);
				
				_attacker.StartCoroutine(BombLineV(targetX));
			}

			_bAttack = true;
			_bAttackReq = false;
		}
	}


	/// <summary>
	/// スキルタイプ：ARMOR_BREAK
	/// 		param1    :攻撃力
	/// 		param2    :攻撃力(強撃)
	/// 		param3    :強撃の範囲(X)
	/// 		param4    :強撃の範囲(Z)
	/// 		param5    :PUSH力加算(強撃)
	/// </summary>
	/// <param name="motionEnd">If set to <c>true</c> motion end.</param>
	/// <param name="_bAttack">If set to <c>true</c> b attack.</param>
	/// <param name="_bAttackReq">If set to <c>true</c> b attack REQ.</param>
	/// <param name="_bEndReq">If set to <c>true</c> b end REQ.</param>
	internal void Exec_ARMOR_BREAK (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// Stage 0 lands the first hit and records the targets, stage 1 waits 1.0, stage 2 lands
		// the strong hit around each recorded target, and stage 3 or later waits 0.3 before asking
		// the caller to end.
		switch (_skillStatus) {
		case 0:
			if (motionEnd || _bAttackReq) {
				// The search radius is attackRadius scaled by statusAtkRadius, which
				// UpdateNearEnemyListF uses to refresh _nearEnemyList.
				float chkRange = _attacker._param.attackRadius * _attacker._param.statusAtkRadius;
				_attacker.UpdateNearEnemyListF (chkRange);

				//攻撃対象が存在するか？
				if (_attacker._nearEnemyList.Count > 0) {

					// The first hit uses _skillparam1 and the attacker's near support push power.
					float attack = getBasicSkillAttack (true);
					int iDamage = Mathf.FloorToInt (attack * _skillparam1);

					long atkFlag = AttackSkill_AttackFlag (_attacker, skillflag, true) | weaponTypeAttackFlag;

					float supPower = _attacker._charaStatus.GetSupportAtkPushPower_near ();
					// With MULTIHIT, every non-null near enemy is hit and recorded, passing a
					// target count of at least 1. Otherwise only the GetTargetEnemy pick is used.
					if (Constants.GetAttackFlag (atkFlag, ATTACK_FLAG.MULTIHIT)) {

						int target_num = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
						for (int i = 0; i < _attacker._nearEnemyList.Count; i++) {
							chUtils.Pair<CharaBehavior, float> pair = _attacker._nearEnemyList [i];
							CharaBehavior cb = pair.Chara;
							if (cb == null) {
								continue;
							}
							_attacker.Attack (eDamageType.Skill, cb, iDamage, supPower, atkFlag, null, false, target_num);
							_targetBehaviorList.Add (cb);
						}
					}
					else {
						CharaBehavior cb = GetTargetEnemy (_attacker);
						if (cb != null) {
							_attacker.Attack (eDamageType.Skill, cb, iDamage, supPower, atkFlag);
							_targetBehaviorList.Add (cb);
						}
					}
					_timeCounter = 1.0f;
					_skillStatus++;
				}
				// This check runs even when enemies were near. If none was recorded the skill ends
				// at once, and status 10000 falls into the default case, which only counts
				// _timeCounter down.
				if (_targetBehaviorList.Count <= 0) {
					_bEndReq = true;
					_skillStatus = 10000;			//消しておく
				}
			}
			break;

		case 1:
			// The gap is measured in battle delta time, so the 1.0 set in stage 0 follows the
			// battle clock.
			_timeCounter -= BattleManager.GetDeltaTime ();	//次の攻撃を行うまでの時間を作る
			if (_timeCounter <= 0.0f) {
				_timeCounter = 0.0f;
				_skillStatus++;
			}
			break;

		case 2:
            // Stage 2 runs in a single call. Its damage comes from _skillparam2 and its push is
            // the fixed _skillparam5, not the attacker's support push.
            _attacker._isLastNormalAttack = true;

			long atkFlag2 = AttackSkill_AttackFlag (_attacker, skillflag, true) | weaponTypeAttackFlag;

			float skillAttack = getBasicSkillAttack (true);
			int iDamage2 = Mathf.FloorToInt(skillAttack * _skillparam2);
            float supPower2 = _skillparam5;

			// The splash effect follows the attacker's own effect flags, taking the first match in
			// the order ice, fire, poison, blind, slow, and the normal one if none match.
			int selfDebuff = _attacker._param.effectFlag;
			string effectStr = "Prefab/BtEffect_SP_Shoutei_Nml";
			if (Constants.GetEffectFlag (selfDebuff, EFFECT_FLAG.ICE)) {
				effectStr = "Prefab/BtEffect_SP_Shoutei_Ice";
			} else if (Constants.GetEffectFlag (selfDebuff, EFFECT_FLAG.FIRE)) {
				effectStr = "Prefab/BtEffect_SP_Shoutei_Fire";
			} else if (Constants.GetEffectFlag (selfDebuff, EFFECT_FLAG.POISON)) {
				effectStr = "Prefab/BtEffect_SP_Shoutei_Poison";
			} else if (Constants.GetEffectFlag (selfDebuff, EFFECT_FLAG.BLIND)) {
				effectStr = "Prefab/BtEffect_SP_Shoutei_Dark";
			} else if (Constants.GetEffectFlag (selfDebuff, EFFECT_FLAG.SLOW)) {
				effectStr = "Prefab/BtEffect_SP_Shoutei_Slow";
			}

			float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;

			// The splash checks every member of the opposing side, skipping those already recorded
			// so they are not hit twice by the splash.
			eCharaType enemyType = (_type == eCharaType.ENEMY) ? eCharaType.PLAYER : eCharaType.ENEMY;
			var outerMembers = BattleManager.Get().GetMemberList (enemyType , true, false, true, false);

			float xBuffer = _skillparam3;
			float zBuffer = _skillparam4;


			for (int i = 0; i < _targetBehaviorList.Count; i++) {
				CharaBehavior tmpCharaBehavior = _targetBehaviorList [i];
				if (tmpCharaBehavior == null) {
					continue;
				}
				
				Vector3 basePos = tmpCharaBehavior.cachedTransform.position;
				// The base point is pushed from the target's centre to its body edge, facing away
				// from the attacker, by the target's scaled body radius.
				basePos.x += sign * (tmpCharaBehavior._param.bodyRadius * tmpCharaBehavior._param.statusBodyRadius);

				//他にも対象がいれば、次はそっちを狙う
				for (int k = 0; k < outerMembers.Count; k++) {
					CharaBehavior tmpCharaBehavior2 = outerMembers [k];

					if (tmpCharaBehavior2 == null) {
						continue;
					}
					if (_targetBehaviorList.Contains(tmpCharaBehavior2)) {
						continue;
					}

					Vector3 pos2 = tmpCharaBehavior2.cachedTransform.position;
					// The tolerance is half of the other character's scaled body radius. The Z
					// test below uses the same tolerance.
					float rangeX2 = tmpCharaBehavior2._param.bodyRadius * tmpCharaBehavior2._param.statusBodyRadius * 0.5f;
	
					float centerX = basePos.x;
					float distX = Mathf.Abs(pos2.x - centerX);
					// The X test passes if the character is within tolerance of the base point or
					// of the far point (base plus xBuffer forward), or lies between them. Example:
					// base 2, xBuffer 3, tolerance 0.5: x 4 passes, and x 5.6 fails because it is
					// 0.6 past 5.
					if (distX > rangeX2)
					{
						float fanX = basePos.x + sign * xBuffer;
						float fandistX = Mathf.Abs(pos2.x - fanX);
						if (fandistX > rangeX2)
						{
							//この範囲にキャラの中心にあったら次の狙い対象
							float max = Mathf.Max(centerX, fanX);
							float min = Mathf.Min(centerX, fanX);
							if (max >= pos2.x && min <= pos2.x)
							{
							}
							else {
								continue;
							}
						}
					}

					// The Z band is centred on the base Z, running from half of zBuffer behind it
					// to half ahead, and is checked the same way as X.
					float centerZ = basePos.z + zBuffer * 0.5f;

					float distZ = Mathf.Abs(pos2.z - centerZ);
					if (distZ > rangeX2)
					{
						float fanZ = basePos.z - zBuffer * 0.5f;
						float fandistZ = Mathf.Abs(pos2.z - fanZ);
						if (fandistZ > rangeX2)
						{
							//この範囲にキャラの中心にあったら次の狙い対象
							float max = Mathf.Max(centerZ, fanZ);
							float min = Mathf.Min(centerZ, fanZ);
							if (max >= pos2.z && min <= pos2.z)
							{
							}
							else {
								continue;
							}
						}
					}
					
					// The splash runs once per recorded target, so a character inside the areas of
					// two recorded targets is hit twice.
					_attacker.Attack (eDamageType.Skill, tmpCharaBehavior2, iDamage2, supPower2, atkFlag2);
				}

				// The effect plays on each recorded target even if it has died, but only living
				// ones take the strong hit themselves.
				BattleEffectManager.Get ().SetParticleSystem (true, effectStr, tmpCharaBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), Vector3.one);

				if(!tmpCharaBehavior.IsAlive())
				{
					continue;
				}

				_attacker.Attack(eDamageType.Skill, tmpCharaBehavior, iDamage2, supPower2, atkFlag2);
			}

			_timeCounter = 0.3f;
			_skillStatus++;
			break;


		case 3:
		default:
			_timeCounter -= BattleManager.GetDeltaTime ();			
			if (_timeCounter <= 0.0f) {
				_timeCounter = 0.0f;
				_bEndReq = true;
			}
			break;
		}

	}

	/// <summary>
	/// スキルタイプ：KNUCKLE_RUSH
	/// 		param1    :攻撃力
	/// 		param2    :AttackSpan
	/// 		param3    :攻撃回数(これを超えると強攻撃)
	/// 		param4    :攻撃力(強攻撃)
	/// 		param5    :PUSH力加算(強撃)
	/// </summary>
	/// <param name="motionEnd">If set to <c>true</c> motion end.</param>
	/// <param name="_bAttack">If set to <c>true</c> b attack.</param>
	/// <param name="_bAttackReq">If set to <c>true</c> b attack req.</param>
	/// <param name="_bEndReq">If set to <c>true</c> b end REQ.</param>
	internal void Exec_KNUCKLE_RUSH (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// Each call after the trigger drains _timeCounter. Each time it runs out, it is reset to
		// _skillparam2 and one hit lands. From a counter of 0 with numLimit 3, hits 1 to 3 are
		// normal and hit 4 is the strong one, after which the counter check stops further hits.
		if (motionEnd || _bAttackReq) {
			_timeCounter -= BattleManager.GetDeltaTime ();	//次の攻撃を行うまでの時間を作る
			int numLimit = (int)_skillparam3;

			if (_numCounter <= numLimit) {
				if (_timeCounter <= 0.0f) {
					_timeCounter = _skillparam2;
					_numCounter++;

					if (_numCounter > numLimit) {
						_attacker._isLastNormalAttack = true;
					}

					bool bCounterAttack = (_numCounter > numLimit);

					//リズムに合わせて音をつけるため、ここで武器に沿ってSEを切り替える
					WeaponKind weaponKind = (_attacker._param.WeaponParam == null) ? WeaponKind.OTHER : _attacker._param.WeaponParam.type;

					switch(weaponKind)
					{
					case WeaponKind.FIST:
						string strSe = "SE_PUNCH3";

						//最後の攻撃音だけ変更
						if(bCounterAttack)
						{
							strSe = "SE_PUNCH_UPPER";
						}
						_attacker._damageSE = strSe;
						break;
					}
					float attack = getBasicSkillAttack (true);
					int iDamage = Mathf.FloorToInt (attack * _skillparam1);

					float supPower = _attacker._charaStatus.GetSupportAtkPushPower_near ();

					float add_supPower = 0.0f;

					// The strong hit uses _skillparam4 for damage and adds _skillparam5 to the
					// push.
					if (bCounterAttack) {
						iDamage = Mathf.FloorToInt (attack * _skillparam4);
						add_supPower = _skillparam5;
					}

                    float chkRange = _attacker._param.attackRadius * _attacker._param.statusAtkRadius;
					_attacker.UpdateNearEnemyListF (chkRange);
					if (_attacker._nearEnemyList.Count > 0) {

						long atkFlag = AttackSkill_AttackFlag (_attacker, skillflag, true) | weaponTypeAttackFlag;

						if (Constants.GetAttackFlag (atkFlag, ATTACK_FLAG.MULTIHIT)) {
							// The multi-hit target count is _nSkillTargetNum times numLimit, so it
							// is 0 if either is 0.
							int target_num = _nSkillTargetNum * numLimit;
							for (int i = 0; i < _attacker._nearEnemyList.Count; i++) {
								chUtils.Pair<CharaBehavior, float> pair = _attacker._nearEnemyList [i];
								CharaBehavior cb = pair.Chara;
								if (cb == null) {
									continue;
								}
								_attacker.Attack (eDamageType.Skill, cb, iDamage, add_supPower + supPower, atkFlag, null, false, target_num);
							}
						}
						else {
							CharaBehavior cb = GetTargetEnemy (_attacker);
							if (cb != null) {
								//1体に対して攻撃を繰り返す
								float moveX = cb.cachedTransform.position.x - _attacker.cachedTransform.position.x;
								// The attacker turns to face the single target unless they are
								// within 0.01 on X, which avoids flipping on equal positions.
								if (Mathf.Abs (moveX) > 0.01f) {
									_attacker.charaMat.SetDirection ((moveX < 0.0f) ? eCharaType.ENEMY : eCharaType.PLAYER);
								}
								
								_attacker.Attack (eDamageType.Skill, cb, iDamage, add_supPower + supPower, atkFlag, null, false, numLimit);
							}
						}
					}

					_attacker._damageSE = null;

				}
			}
		}
	}

	/// <summary>
	/// スキルタイプ：SHOOT_REPEAT	
	/// 		param1    :攻撃力
	/// 		param2    :攻撃間隔
	/// 		param3    :攻撃回数
	/// </summary>
	/// <param name="motionEnd">If set to <c>true</c> motion end.</param>
	/// <param name="_bAttack">If set to <c>true</c> b attack.</param>
	/// <param name="_bAttackReq">If set to <c>true</c> b attack req.</param>
	/// <param name="_bEndReq">If set to <c>true</c> b end REQ.</param>
	internal void Exec_SHOOT_REPEAT (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq, ref bool bSoundTiming)
	{
		// The counter works as in KNUCKLE_RUSH, but each tick fires a Bullet and raises
		// bSoundTiming. After the shot that takes the counter past numLimit, the skill asks to
		// end, so from 0 with a limit of 3 it fires 4 shots, all with the same damage.
		if (motionEnd || _bAttackReq) {
			_timeCounter -= BattleManager.GetDeltaTime ();	//次の攻撃を行うまでの時間を作る
			int numLimit = (int)_skillparam3;

			if (_numCounter <= numLimit) {
				if (_timeCounter <= 0.0f) {
					_timeCounter = _skillparam2;
					_numCounter++;

					if (_numCounter > numLimit) {
						_attacker._isLastNormalAttack = true;
					}
					bSoundTiming = true;

					bool bCounterAttack = (_numCounter > numLimit);

					float attack = getBasicSkillAttack (true);
					int iDamage = Mathf.FloorToInt (attack * _skillparam1);
					float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;

					long atkFlag = AttackSkill_AttackFlag (_attacker, skillflag, true) | weaponTypeAttackFlag;

					int target_num = 1;
					if (Constants.GetAttackFlag (atkFlag, ATTACK_FLAG.MULTIHIT)) {
						target_num = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
					}

					GameObject bulletObj = new GameObject ("bullet");
					bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
					string effectStr = string.Empty;
					// Metal gender types use a fixed bullet prefab. Others ask the effect manager,
					// and either name can then be replaced through str0.
					if (_attacker._param.genderType == GENDER_TYPE.Metal) {
						//mainだけ特殊処理
						effectStr = "Prefab/BE_Ballet_Tank_SubGun_a";
					} else {
						effectStr = BattleEffectManager.Get().getBulletName_ShootNormal(_attacker._param);
					}
					
					//この中で新しく作る必要がある場合は上書きする
					effectStr = BattleEffectManager.CheckOverrideEffectName(effectStr, this.str0);
					
					GameObject effectObj = (GameObject)GameObject.Instantiate (Resources.Load ("Effect/" + effectStr));
					Bullet bullet = bulletObj.AddComponent <Bullet> ();
					bullet.Initialize (effectObj, this._attacker, this._type, new Vector2 (this._attacker._param.shotSpeed * sign, 0), iDamage, atkFlag, 0.0f, eDamageType.Skill, true, target_num);

					if (_attacker._param.isBitBossRandomZLine()) {
						Vector3 pos = _attacker.cachedTransform.position;
						pos.z = randomLinePosZ();
						bullet.setPosition(pos);
					}

					if (bCounterAttack) {
						_bEndReq = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// スキルタイプ：LOCKED_MAGNET
	/// 磁力勇者の強攻撃
	/// 
	/// 		param1    :持続時間
	/// 		param2    :半径
	/// 		param3    :効果範囲
	/// 		param4    :攻撃力(TargetNum)
	/// 		param5    :PUSH力
	/// </summary>
	/// <param name="motionEnd">If set to <c>true</c> motion end.</param>
	/// <param name="_bAttack">If set to <c>true</c> b attack.</param>
	/// <param name="_bAttackReq">If set to <c>true</c> b attack.</param>
	/// <param name="_bEndReq">If set to <c>true</c> b end.</param>
	internal void Exec_LOCKED_MAGNET (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq	)
	{
		// The magnet is built on the first triggered call with the attacker's transform, body
		// radius, facing and parameters, then updated on every triggered call after that.
		if (motionEnd || _bAttackReq) {
			if (!_initFlag) {
				_initFlag = true;

				_magnetClass = new MagnetUtil (
					MagnetUtil.eType.kCircle,
					_attacker.cachedTransform, 
					_attacker._param.bodyRadius, 
					_type,
					_skillparam2,
					_skillparam3,
					(int)_skillparam4,
					_iparam0,
					_skillparam5,
					_attacker.charaMat.GetDirection());

				_magnetClass.Start ();
			}

			if (_magnetClass != null) {
				_magnetClass.MagnetUpdate ();
			}

			//一回だけ「吸い込み」ＳＥを鳴らす
			if (!_bSeHit) {
				// _bSeHit keeps this sound to a single play for as long as the flag stays set.
				SoundManager.GetSePlayer().PlaySE ("SE_HISSATSU_START_01", _attacker.cachedTransform.position, 1.0f, false);
				_bSeHit = true;
			}

		}

		//持続時間を過ぎると効果を終了する
		if (BattleManager.Get().GetBattleTime() >= _attacker._behaviorTime + _skillparam1)
		{
			// The time limit is checked on every call, even before the trigger. With _behaviorTime
			// 10 and _skillparam1 3, the magnet ends and the skill asks to end once the battle
			// time reaches 13.
			if (_magnetClass != null) {
				_magnetClass.End ();
				_magnetClass = null;
			}
			_bEndReq = true;
		}
	}

	/// <summary>
	/// スキルタイプ：SHOOT_SPREAD
	/// 		param0    :攻撃力(消えていない矢)
	/// 		param1    :消えていない矢の本数
	/// 		param2    :全体の本数
	/// 		param3    :設置秒数
	/// 		param4    :弾の消滅時間
	/// 		param5    :攻撃力(消えてる矢)
	/// </summary>
	internal void Exec_SHOOT_SPREAD (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) {
			return;
		}

		if (motionEnd || _bAttackReq) {

			_attacker._isLastNormalAttack = true;
			float attack = getBasicSkillAttack (true);
			// Arrows that disappear use _skillparam5 only when it is above Epsilon. Otherwise they
			// share the main damage, so attack 100 with _skillparam0 1.2 and _skillparam5 0 gives
			// 120 for both.
			int iDamage = Mathf.FloorToInt (attack * _skillparam0);
			int iDamageDisappear = iDamage;
			if (_skillparam5 > Mathf.Epsilon) {
				iDamageDisappear = Mathf.FloorToInt (attack * _skillparam5);
			}

			string effect = BattleEffectManager.CheckOverrideEffectName(BattleEffectManager.Get().getBulletName_ShootNormal(_attacker._param),this.str0);
			float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;

			long atkFlag = AttackSkill_AttackFlag (_attacker, skillflag, true) | weaponTypeAttackFlag;

			GameObject bulletObj = new GameObject ("bullet");
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
			GameObject effectObj = BattleEffectManager.Get().CreateEffectObject(effect);
			var bullet = bulletObj.AddComponent<SpreadBullet> ();

			float lifeTime = _skillparam4;
			// SpreadBullet gets the arrow count, total count and placement time from _skillparam1
			// to _skillparam3, along with str1.
			bullet.Initialize (effectObj, 
			                   this._attacker, 
			                   this._type, 
			                   new Vector2 (this._attacker._param.shotSpeed * sign, 0), 
			                   iDamage, 
			                   iDamageDisappear, 
			                   atkFlag, 
			                   lifeTime, eDamageType.Skill, (int)_skillparam1, _skillparam2, _skillparam3, this.str1);

			if (_attacker._param.isBitBossRandomZLine()) {
				Vector3 pos = _attacker.cachedTransform.position;
				pos.z = randomLinePosZ();
				bullet.setPosition(pos);
			}

			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：ATTACK_THROW。掴んで投げ飛ばす.
	/// 
	/// 		param1    :攻撃力
	/// 		param2    :移動距離
	/// </summary>
	/// <param name="motionEnd">If set to <c>true</c> motion end.</param>
	/// <param name="_bAttack">If set to <c>true</c> b attack.</param>
	/// <param name="_bAttackReq">If set to <c>true</c> b attack.</param>
	/// <param name="_bEndReq">If set to <c>true</c> b end.</param>
	internal void Exec_ATTACK_THROW (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{


		// Stage 0 grabs an enemy, stage 1 throws and damages it on the next trigger, and stage 2
		// ends when the motion ends.
		switch (_skillStatus) {
		case 0:

			if (motionEnd || _bAttackReq) {
				float chkRange = _attacker._param.attackRadius * _attacker._param.statusAtkRadius;
				_attacker.UpdateNearEnemyListF (chkRange);

				//攻撃対象が存在するか？
				if (_attacker._nearEnemyList.Count > 0) {

					// The attacker's state changes as soon as any enemy is near, even if none of
					// them can be grabbed.
					_attacker.SetState (eCharaState.Skill, 0, 0.5f);

					CharaBehavior cb = null;
					// The first near enemy, in list order, that is not already thrown, jumping,
					// mutating, resurrecting or steel-guarded is grabbed.
					for (int i = 0; i < _attacker._nearEnemyList.Count; i++) {
						chUtils.Pair<CharaBehavior, float> pair = _attacker._nearEnemyList [i];
						CharaBehavior checkCb = pair.Chara;
						if (checkCb == null) {
							continue;
						}
						//取得条件
						if (!checkCb.isThrown () && !checkCb.isJump () && !checkCb.isMutating () && !checkCb.isResurrecting () && !checkCb._charaStatus.isSteelGuard ()) {
							cb = checkCb;
							break;
						}

					}

					if (cb != null) {


						Transform mainWeaponTransform = _attacker.charaMotionEvent.getMainWeaponTransform ();
						cb.startThrown (mainWeaponTransform, _attacker);

						// The request is cleared so that stage 1 waits for the next motion end or
						// a new request instead of firing in the same call.
						_bAttackReq = false;

						_throwCharaBehavior = cb;
						_skillStatus++;
					} else {
						_bEndReq = true;
					}

				} else {
					_bEndReq = true;
				}
			}
			break;
		case 1:
			if (motionEnd || _bAttackReq) {
                _attacker._isLastNormalAttack = true;

                // The throw advances before damage is dealt. The hit uses the raw skillflag
                // without the weapon or skill flag merge, with _skillparam2 as push.
                _throwCharaBehavior.nextThrown ();

				float attack = getBasicSkillAttack (true);
				int iDamage = Mathf.FloorToInt (attack * _skillparam1);
				float supPush = _skillparam2;

				_attacker.Attack (eDamageType.Skill, _throwCharaBehavior, iDamage, supPush, skillflag);
				_skillStatus++;
			}
			break;

		
		case 2:
			// Only the motion end finishes this stage, and an attack request is ignored here.
			if (motionEnd) {
				_bEndReq = true;
			}
			break;
		}
	}

	/// <summary>
	/// スキルタイプ：SHOOT_DOUBLE	縦に２つ撃つ
	/// 		param1    :攻撃力
	/// 		param3    :寿命
	/// </summary>
	/// <param name="motionEnd">If set to <c>true</c> motion end.</param>
	/// <param name="_bAttack">If set to <c>true</c> b attack.</param>
	/// <param name="_bAttackReq">If set to <c>true</c> b attack.</param>
	internal void Exec_SHOOT_DOUBLE (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		// Fires two Bullets at once, 1.5 in front of and 1.5 behind the attacker on Z.
		if (_bAttack) {
			return;
		}

		if (motionEnd || _bAttackReq) {

			_attacker._isLastNormalAttack = true;
			float attack = getBasicSkillAttack (true);
			int iDamage = Mathf.FloorToInt (attack * _skillparam1);

			string effect = BattleEffectManager.Get().getBulletName_ShootNormal (_attacker._param);

			float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;

			//スキル用のエフェクト
			string effectStr = this.str0;
			// A non-empty str0 replaces the normal bullet effect with that prefab.
			if (!String.IsNullOrEmpty(effectStr))
			{
				effect = "Prefab/" + effectStr;
			}

			long atkFlag = AttackSkill_AttackFlag (_attacker, skillflag, true) | weaponTypeAttackFlag;

			int target_num = 1;
			if (Constants.GetAttackFlag (atkFlag, ATTACK_FLAG.MULTIHIT)) {
				target_num = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			}
			
			float lifeTime = _skillparam3 * _skillChainRate;

			for (int i = 0; i < 2; i++) {
				GameObject bulletObj = new GameObject ("bullet");
				GameObject effectObj = null;
				// Golem gender types get an empty GameObject instead of an effect.
				if (_attacker._param.genderType == GENDER_TYPE.Golem) {
					effectObj = new GameObject ("GolemShootNormal");
				} else {
					effectObj = BattleEffectManager.Get ().CreateEffectObject (effect);
				}
				bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
				var bullet = bulletObj.AddComponent <Bullet> ();
				bullet.Initialize (effectObj, this._attacker, this._type, new Vector2 (this._attacker._param.shotSpeed * sign, 0), iDamage, atkFlag, lifeTime, eDamageType.Skill, true, target_num);

				Vector3 pos = _attacker.cachedTransform.position;
				pos.z += (i == 0) ? 1.5f : -1.5f;
				bullet.setPosition(pos);
			}

			_bAttack = true;
			_bAttackReq = false;
		}
	}


	/// <summary>
	/// スキルタイプ：SHOOT_HEAL
	/// 		param1    :攻撃力
	/// 		param2    :回復量
	/// 		param3    :寿命	//撃ってから消えるまで
	/// 		param4    :対象種別
	/// </summary>
	/// <param name="motionEnd">If set to <c>true</c> motion end.</param>
	/// <param name="_bAttack">If set to <c>true</c> b attack.</param>
	/// <param name="_bAttackReq">If set to <c>true</c> b attack.</param>
	internal void Exec_SHOOT_HEAL (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		// Fires one bullet that carries both damage and healing.
		if (_bAttack) {
			return;
		}

		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			float attack = getBasicSkillAttack (true);
			int iDamage = Mathf.FloorToInt (attack * _skillparam1);

			string effect = BattleEffectManager.Get().getBulletName_ShootNormal (_attacker._param);

			//撃ったキャラが撃つ方向に向きを合わせる
			float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;

			//バッドステータスのフラグを分け、弾は回復だけの対象にする
			long atkFlag = skillflag;
			// Bad-status bits are split off, so the hit flags lack them and the bullet's heal
			// settings get them instead. With a mask of 0011 binary, a flag of 1011 becomes 1000
			// for hits and 0011 for the heal.
			long atkHealFlag = atkFlag & (~Constants.sAttackFlagBadStatusMask);
			long atkEffectFlag = atkFlag & Constants.sAttackFlagBadStatusMask;

			atkFlag = AttackSkill_AttackFlag (_attacker, atkHealFlag, true) | weaponTypeAttackFlag;
						
			int target_num = 1;
			if (Constants.GetAttackFlag (atkFlag, ATTACK_FLAG.MULTIHIT)) {
				target_num = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			}
			TARGET_TYPE target_type = (TARGET_TYPE)this.skillparam4;
			
			GameObject bulletObj = new GameObject ("bullet");
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
			GameObject effectObj = null;
			if (_attacker._param.genderType == GENDER_TYPE.Golem) {
				effectObj = new GameObject ("GolemShootNormal");
			} else {
				effectObj = (GameObject)GameObject.Instantiate (Resources.Load ("Effect/" + effect));
			}
			var bullet = bulletObj.AddComponent<Bullet> ();
			
			float lifeTime = _skillparam3 * _skillChainRate;
			bullet.Initialize (effectObj, this._attacker, this._type, new Vector2 (this._attacker._param.shotSpeed * sign, 0), iDamage, atkFlag, lifeTime, eDamageType.Skill, true, target_num);
			// The heal amount is _skillparam2 and the target type comes from skillparam4. _iparam0
			// and skillparam5 are passed along as they stand.
			bullet.setHealParam (true, _skillparam2, this._iparam0, atkEffectFlag, this.skillparam5, target_type);

			if (_attacker._param.isBitBossRandomZLine()) {
				Vector3 pos = _attacker.cachedTransform.position;
				pos.z = randomLinePosZ();
				bullet.setPosition(pos);
			}

			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：DAMAGE_AREA
	/// 
	/// param0    :攻撃力
	/// param1    :効果の拡大量
	/// param2    :範囲（下2桁：前方、次の2桁：高さ、その次の2桁：後方。各0.1単位）
	/// param3    :効果の間隔
	/// param4    :範囲の拡大量
	/// param5    :PUSH力
	/// param6    :PUSH力(ヒット時)
	/// param7    :エフェクトの発生間隔
	/// </summary>
	internal void Exec_DAMAGE_AREA (bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		// Attaches a damage-line object to the attacker, set up from decimal-packed range values.
		if (_bAttack) {
			return;
		}
		if (motionEnd || _bAttackReq) {

			_attacker._isLastNormalAttack = true;
			int sign = (_type == eCharaType.ENEMY) ? -1 : 1;

			// The range is decimal-packed in 0.1 units. Example: 50812 gives ahead 12 → 1.2,
			// height 508 % 100 = 8 → 0.8, back 5 → 0.5. Ahead only sets the local offset, while
			// back and height go to the effect.
			int param = (int)_skillparam2;
			float ahead_area_limit = (param % 100) * 0.1f;
            float back_area_limit = Mathf.Abs((param / 10000) % 100 * 0.1f);
			float height_area_limit = Mathf.Abs((param / 100) % 100 * 0.1f);
			float area_up_range = _skillparam4;
			float effect_up_range = _skillparam1;
			int effect_related_time = (int)_skillparam3;
			float effect_span = _skillparam7;

			string effectStr = this.str0;
			string effectBackStr = this.str1;

			GameObject effectPrefab = null;
			GameObject effectBackPrefab = null;
			// An empty effect name leaves that prefab null, and the null is passed on.
			if (!String.IsNullOrEmpty(effectStr))
			{
				//前方エフェクト
				effectPrefab = BattleEffectManager.Get().LoadPrefab("Prefab/" + effectStr, "Effect", "BattleEffect");
			}
			if (!String.IsNullOrEmpty(effectBackStr))
			{
				//後方エフェクト
				effectBackPrefab = BattleEffectManager.Get().LoadPrefab("Prefab/" + effectBackStr, "Effect", "BattleEffect");
			}
			
			
			float attack = getBasicSkillAttack (true);
			int iDamage = Mathf.FloorToInt (attack * _skillparam0);
			float supporPush = _skillparam5;
			float supporPushHit = _skillparam6;
			
			long atkFlag = skillflag;
			
			//既にあるものは消していく
			Transform bef = _attacker.cachedTransform.FindChild("BtEffect_DamageLine");
			// Only the first child with this name is removed. Unity's Destroy is deferred, so the
			// old object stays until the end of the frame while the new one, with the same name,
			// is added.
			if (bef != null)
			{
				GameObject.Destroy(bef.gameObject);
			}
			
			GameObject obj = (GameObject)GameObject.Instantiate (Resources.Load ("Effect/Prefab/BtEffect_DamageLine"));
			if (obj != null) {
				var eff = obj.GetComponent<BtEffect_DamageLine> ();
				eff.Initialize (
					back_area_limit, height_area_limit,
					area_up_range, effect_up_range,
					iDamage, //攻撃力
					supporPush,
					supporPushHit,
					effect_related_time,
					atkFlag,
					effect_span,
					effectPrefab, effectBackPrefab, _attacker);
				Transform transform = obj.transform;
				transform.name = "BtEffect_DamageLine";
				transform.parent = _attacker.cachedTransform;
				// Being parented to the attacker, the line follows it, placed ahead by the front
				// range in its facing direction and slightly below.
				transform.localPosition = new Vector3 (ahead_area_limit * sign, -0.025f, 0f);
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;
			}

			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：CHARGE_SPREAD。溜めを放すと前方へ _nSkillTargetNum 発の弾を奥行き方向に広げて撃ち、モーションが終わったら終了
	/// param1:攻撃力 param2:広がる速さ param3:PUSH力
	/// </summary>
	internal void Exec_CHARGE_SPREAD(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// Once, on trigger, fires num shots with offsets spread evenly around 0: num 3 with
		// _skillparam2 2 gives -2, 0 and 2, and num 2 gives -1 and 1.
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			_attacker._isLastNormalAttack = true;
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			int num = Mathf.Max(1, _nSkillTargetNum);
			for (int i = 0; i < num; ++i) {
				shootForward(damage, attackFlag, _skillparam3 * _skillChainRate, (i - (num - 1) * 0.5f) * _skillparam2);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
		// Ending depends only on the motion end, so a trigger and an end in the same call fire and
		// then end at once.
		if (motionEnd) _bEndReq = true;
	}
}
