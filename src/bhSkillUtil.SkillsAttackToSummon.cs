#pragma warning disable 0168

using UnityEngine;
using System;
using System.Collections.Generic;

using chUtils;

public partial class bhSkillUtil {

// 通常攻撃を実行
// @param	motionEnd		モーションが終了しているかどうか
// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_ATTACK_NORMAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		// Once the caller has set _bAttack, later frames do nothing until the caller resets it, so
		// the hit lands only once per activation.
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			// This is set before any target check, so it is set even when no enemy is in range.
			_attacker._isLastNormalAttack = true;
			
			// Effective reach is the base radius scaled by the status multiplier, e.g. 2 × 1.5 = 3
			// units.
			float attackRadius = _attacker._param.attackRadius * _attacker._param.statusAtkRadius;
			// Refreshes _attacker._nearEnemyList, which both branches below read. If the list is
			// empty, nothing is hit, but the flags at the end are still set.
			_attacker.UpdateNearEnemyListF( attackRadius );
			if( _attacker._nearEnemyList.Count > 0 ) {
				// ダメージ計算
				float atkValue = getBasicSkillAttack( true );
				// Truncated toward negative infinity, e.g. atkValue 150 × _skillparam1 0.75 =
				// 112.5 gives 112 damage.
				int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );

				// Weapon bits are OR-ed onto the skill bits, so the weapon's attack properties
				// travel with every hit.
				long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, true )
					| weaponTypeAttackFlag;
				// ダメージ演出を行なう
				
				float supportPower = _attacker._charaStatus.GetSupportAtkPushPower_near();
				// With MULTIHIT, every near enemy is struck. Otherwise one target is chosen and
				// the character turns to face it.
				if( Constants.GetAttackFlag(attackFlag,ATTACK_FLAG.MULTIHIT) ) {
					// A target count of zero or below is treated as 1 before it is passed to
					// Attack as its last argument.
					int nTargetNum = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
					float pushForce = _skillparam3;

					for( int i = 0; i < _attacker._nearEnemyList.Count; ++i ) {
						var find = _attacker._nearEnemyList[i];
						if( find.Chara == null ) {
							continue;
						}
						// Knockback is _skillparam3 plus the near-range support push, e.g. 2 + 0.5
						// = 2.5.
						_attacker.Attack(eDamageType.Skill, find.Chara, CullAttack, pushForce + supportPower, attackFlag, null, false, nTargetNum);
					}
				}else{
					CharaBehavior targetChara = null;
					// Big-boss attackers pick a random enemy. All others use GetTargetEnemy.
					if( _attacker._param.isBigBossType() ){
						// 最終はロジックを変えない//最終BOSSの場合
						targetChara = GetTargetEnemyRandom( _attacker );//ランダムで決める
					}else{
						targetChara = GetTargetEnemy( _attacker );
					}

					if( targetChara != null ) {
						float dir_check_dist = targetChara.cachedTransform.position.x - _attacker.cachedTransform.position.x;
						// The 0.01 dead zone keeps the facing unchanged when both characters stand
						// at almost the same x.
						if( Mathf.Abs(dir_check_dist) > 0.01f ) {
							// A target at lower x selects the PLAYER facing value, and a target at
							// higher x selects the ENEMY value.
							_attacker.charaMat.SetDirection( (dir_check_dist<0.0f) ? eCharaType.PLAYER : eCharaType.ENEMY );
						}
						_attacker.Attack( eDamageType.Skill, targetChara, CullAttack,	_skillparam3 + supportPower, attackFlag );
					}
				}
			}

			// Set whether or not anything was hit, so a missed swing still ends the skill.
			_bAttack = true;
			_bAttackReq = false;
		}
	}

// 通常攻撃を実行(スキルパラメータの指定に従い複数回の攻撃を実行するタイプ)
// @param	motionEnd		モーションが終了しているかどうか
// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_ATTACK_REPEAT( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		// There is no _bAttack guard here. Repetition is limited only by the _timeCounter and
		// _numCounter checks below.
		if( motionEnd || _bAttackReq ) {
			// The timer counts down by the frame delta. A hit fires when it reaches zero, and the
			// timer is then reloaded with the interval _skillparam2.
			_timeCounter -= BattleManager.GetDeltaTime (); 
			// _skillparam3 is the hit count, truncated, e.g. 3.9 becomes 3.
			int   count = (int)_skillparam3;
			
			// Hits stop once _numCounter passes count. With count 3, the call that raises
			// _numCounter from 3 to 4 is the last hit and sets _isLastNormalAttack.
			if( _numCounter <= count && _timeCounter <= 0f ) {
				_timeCounter = _skillparam2;
				++_numCounter;
				if( _numCounter > count ) {
					_attacker._isLastNormalAttack = true;
				}

				// ダメージ計算
				float atkValue = getBasicSkillAttack( true );
				int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
				float radius = _attacker._param.attackRadius * _attacker._param.statusAtkRadius;
				_attacker.UpdateNearEnemyListF( radius );
				if( _attacker._nearEnemyList.Count > 0 ) {
					long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, true ) | weaponTypeAttackFlag;
					
					// ダメージ演出を行なう
					float supportPower = _attacker._charaStatus.GetSupportAtkPushPower_near();
					if( Constants.GetAttackFlag(attackFlag,ATTACK_FLAG.MULTIHIT) ) {
						// The per-skill target count is multiplied by the hit count, e.g. 2
						// targets × 3 hits = 6.
						int nTargetNum = _nSkillTargetNum * count;
						
						for( int i = 0; i < _attacker._nearEnemyList.Count; ++i ) {
							var find = _attacker._nearEnemyList[i];
							if( find.Chara == null ) {
								continue;
							}
							// Knockback is only the support push, because _skillparam3 is used as
							// the hit count in this skill.
							_attacker.Attack(eDamageType.Skill, find.Chara, CullAttack, supportPower, attackFlag, null, false, nTargetNum);
						}
					}else{
						CharaBehavior targetChara = GetTargetEnemy( _attacker );
						if( targetChara != null ) {
							float dir_check_dist = targetChara.cachedTransform.position.x - _attacker.cachedTransform.position.x;
							if( Mathf.Abs(dir_check_dist) > 0.01f ) {
								_attacker.charaMat.SetDirection( (dir_check_dist<0.0f) ? eCharaType.PLAYER : eCharaType.ENEMY );
							}
							// The hit count is passed as the target number for the single-target
							// case.
							_attacker.Attack( eDamageType.Skill, targetChara, CullAttack, supportPower, attackFlag, null, false, count );
						}
					}
				}
			}
		}
	}

//--------------------------
// 
// @param	motionEnd		モーションが終了しているかどうか
// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_ATTACK_DASH( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		//とりあえずダッシュして敵が居たら通常攻撃を実行
		if( motionEnd || _bAttackReq ) {
			Transform transform = _attacker.cachedTransform;
			// The dash goal is computed once per activation: _skillparam2 units toward lower x for
			// players and toward higher x for enemies. _initFlag keeps later frames from moving
			// the goal.
			if( !_initFlag ) {
				float speed = _type == eCharaType.PLAYER ? -_skillparam2 : _skillparam2;
				_moveGoal = transform.position;
				_moveGoal.x += speed;
				
				_initFlag = true;
			}
			
			Vector3 pos = transform.position;
			Vector3 next = pos;
			// Each call covers 10% of the remaining gap, scaled by battle speed. A 5-unit gap at
			// speed 1 gives a 0.5 step, so the goal is approached ever more slowly.
			next.x = transform.position.x + (_moveGoal.x - transform.position.x) * 0.1f * BattleManager.Get().GetBattleSpeed();
			_attacker.MoveTo( next, true );

			if( !_bAttack ) {
				// Hits are only checked while more than 0.2 units remain to the goal. Near the end
				// of the dash, no attack is made.
				if( Mathf.Abs(_moveGoal.x - transform.position.x) > 0.2f ) {
					// ２体以上の同時攻撃
					List<chUtils.Pair<CharaBehavior,float>> charaList = new List<Pair<CharaBehavior, float>>();
					// The search uses pos, the position taken before this frame's move.
					_attacker.UpdateNearEnemyListF2(charaList, pos );

					if( charaList.Count > 0 ) {
						_attacker._isLastNormalAttack = true;

						// ダメージ計算
						float atkValue = getBasicSkillAttack( true );
						int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
						
						long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, true );
 						attackFlag |= weaponTypeAttackFlag;
						
						float supportPower = _attacker._charaStatus.GetSupportAtkPushPower_near();
						// With MULTIHIT, _bAttack stays false, so enemies met later along the dash
						// can still be hit.
						if( Constants.GetAttackFlag(attackFlag,ATTACK_FLAG.MULTIHIT) ) {
							int nTargetNum = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
							float pushForce = _skillparam3;
							
							for( int i = 0; i < charaList.Count; ++i ) {
								var find = charaList[i];
								if( find.Chara == null ) {
									continue;
								}
								
								// _targetList holds the _index of every character already hit, so
								// each one takes damage only once per dash.
								if (_targetList.IndexOf(find.Chara._index) > -1) {
									continue;
								}

								_attacker.Attack(eDamageType.Skill, find.Chara, CullAttack, pushForce + supportPower, attackFlag, null, false, nTargetNum);
								_targetList.Add(find.Chara._index);
							}
						}else{
							// Without MULTIHIT, only the first entry of the list is struck, and
							// _bAttack then ends the hitting for this dash.
							var target = charaList[0].Chara;
							if( target != null ) {
								_attacker.Attack( eDamageType.Skill, target, CullAttack, _skillparam3 + supportPower, attackFlag );
							}
							_bAttack = true;
						}


					}	
				}
			}
		}
	}
	
// エリア攻撃
// @param	motionEnd		モーションが終了しているかどうか
// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_ATTACK_AREA( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;

			// Targets are always the opposing side of the caster.
			eCharaType targetType = _type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
			
			// ダメージ計算
			float atkValue = getBasicSkillAttack( true );
			int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
			
			int nTargetNum = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;

			// The area centre is shifted _skillparam4 units to the player's front side: e.g. 2
			// gives (-2,0,0) for a player and (2,0,0) for an enemy.
			Vector3 center = _type == eCharaType.PLAYER
				? Vector3.left  * _skillparam4
				: Vector3.right * _skillparam4;
			// Everyone on the target side within radius _skillparam2 of the shifted centre is
			// collected.
			List<Pair<CharaBehavior, float>> targetChara = BattleManager.Get().FindNearPosition( _attacker, targetType, _attacker.cachedTransform.position + center, _skillparam2 );
			
			float supportPower = _attacker._charaStatus.GetSupportAtkPushPower_near() ;
			float pushForce = _skillparam3;
			// Unlike the melee skills, false is passed as the third argument when building the
			// flags.
			long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, false ) | weaponTypeAttackFlag;
			// Every character found is hit, whether or not MULTIHIT is set.
			for( int i = 0; i < targetChara.Count; ++i ) {
				var find = targetChara[i];
				if( find.Chara == null ) {
					continue;
				}
				
				_attacker.Attack(eDamageType.Skill, find.Chara, CullAttack, pushForce + supportPower, attackFlag, null, false, nTargetNum);
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	// 敵味方に広範囲に通常攻撃
	// キャラを中心にエリア攻撃したい時に使用するスキル
	// @param	motionEnd		モーションが終了しているかどうか
	// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
	// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_ATTACK_ALL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			// The battlefield type picks the targeting rule below. On any other field type nobody
			// is hit, but the skill still completes.
			BattleManager.eBattleFieldType type = GroundManager.Get()._kBattleFieldType;
			
			_attacker._isLastNormalAttack = true;
			
			eCharaType targetType = _type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
			
			// ダメージ計算
			float atkValue = getBasicSkillAttack( true );
			int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
			
			int nTargetNum = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			List<CharaBehavior> targetChara = BattleManager.Get().GetMemberList( targetType, true, false, true, false );//敵味方
			// This skill uses the long-range support push, while the melee skills use the
			// near-range one.
			float supportPower = _attacker._charaStatus.GetSupportAtkPushPower_long();
			// Knockback is scaled by the chain rate, e.g. 2 × 1.5 = 3.
			float pushForce = _skillparam3 * _skillChainRate;
			long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, false ) | weaponTypeAttackFlag;
			
			if( type == BattleManager.eBattleFieldType.kBattle0508A ) {
				// 全員を対象とする
				for( int i = 0; i < targetChara.Count; ++i ) {
					CharaBehavior chara = targetChara[i];
					if( chara == null ) {
						continue;
					}
					_attacker.Attack(eDamageType.Skill, chara, CullAttack, pushForce + supportPower, attackFlag, null, false, nTargetNum);
				}
			}else if( type == BattleManager.eBattleFieldType.kBattle0508C ) {
				// 攻撃位置から移動できる場所であれば対象とする
				var groundNo = _attacker.cachedTransform.position;
				// The attacker's cell is clamped onto the grid, e.g. an x that maps to -1 becomes
				// column 0.
				int sx = Mathf.Clamp(GroundManager.GetGroundX(groundNo.x), 0, GroundManager.groundWidth - 1);
				int sz = Mathf.Clamp(GroundManager.GetGroundZ(groundNo.z), 0, GroundManager.groundDepth - 1);
				
				// Builds a per-cell boolean map around the attacker's cell. Only targets whose
				// cell is true are hit below.
				var areaArray = makeFieldBitArea(262143, sx, sz, true);	// all

				for( int i = 0; i < targetChara.Count; ++i ) {
					CharaBehavior chara = targetChara[i];
					if( chara == null ) {
						continue;
					}
					var pos = chara.cachedTransform.position;
					var x = GroundManager.GetGroundX(pos.x);
					var z = GroundManager.GetGroundZ(pos.z);
					// A target standing outside the map's bounds is skipped rather than indexing
					// past the arrays.
					if (z >= 0 && x >= 0 && z < areaArray.Length && x < areaArray[z].Length) {
						if (areaArray[z][x]) {
							_attacker.Attack(eDamageType.Skill, chara, CullAttack, pushForce + supportPower, attackFlag, null, false, nTargetNum);
						}
					}
				}
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	// 飛び道具を1つ前方に射出する(基本の攻撃力ｘ係数)
	// @param	motionEnd		モーションが終了しているかどうか
	// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
	// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_SHOOT_NORMAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			// ダメージ計算
			float atkValue = getBasicSkillAttack( true );
			int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
			// Sets the sign of the bullet's x velocity: players fire toward lower x and enemies
			// toward higher x.
			float strength = _type == eCharaType.PLAYER ? -1f : 1f;
			
			long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, true ) | weaponTypeAttackFlag;
			int targetNum = 1;
			// Only MULTIHIT bullets may strike more than one unit.
			if( Constants.GetAttackFlag(attackFlag,ATTACK_FLAG.MULTIHIT) ) {
				targetNum = _nSkillTargetNum > 0 ? _nSkillTargetNum : 1;
			}
			
			// 方向を向く攻撃弾を出す
			GameObject root = new GameObject ("bullet");
			root.transform.parent = BattleManager.Get().Group_Bullet;
			GameObject obj = null;
			string BulletName = BattleEffectManager.Get().getBulletName_ShootNormal( _attacker._param );
			var str0 = this.str0;
			// A non-empty str0 replaces the effect chosen by the effect manager with a prefab
			// path, e.g. "Prefab/" + str0.
			if (!string.IsNullOrEmpty(str0)) {
				BulletName = "Prefab/" + str0;
			}
			// Golem attackers get an empty object in place of an effect.
			if(_attacker._param.genderType == GENDER_TYPE.Golem) {
				obj = new GameObject("GolemShootNormal");
			}else{
				obj = BattleEffectManager.Get().CreateEffectObject( BulletName );
			}
			Bullet bullet = root.AddComponent<Bullet>();
			float pushForce = _skillparam3 * _skillChainRate;
			// Velocity is the attacker's shotSpeed along x with the side's sign, e.g. 8 for an
			// enemy and -8 for a player.
			bullet.Initialize(obj, _attacker, _type, new Vector2( _attacker._param.shotSpeed * strength, 0.0f ), CullAttack, attackFlag, pushForce, eDamageType.Skill, true, targetNum);
			// After Initialize, these attackers have the bullet's z moved to a random lane.
			if (_attacker._param.isBitBossRandomZLine()) {
				var posq = _attacker.cachedTransform.position;
				posq.z = randomLinePosZ();
				bullet.setPosition(posq);
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	// 飛び道具を1体後方にいるユニットのところに出す
	// @param	motionEnd		モーションが終了しているかどうか
	// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
	// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_SHOOT_BACK( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack )	return;
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			// ダメージ計算
			float atkValue = getBasicSkillAttack( true );
			int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
			
			long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, false ) | weaponTypeAttackFlag;
			// Marks the hit as an air strike in addition to the skill and weapon bits.
			attackFlag = Constants.AddAttackFlag(attackFlag, ATTACK_FLAG.ISAIRSTRIKE);
			
			eCharaType targetType = _type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
			// These two flags pass FindLine the caster's side.
			bool isTeam = _type == eCharaType.ENEMY;
			bool isEnemy = _type == eCharaType.PLAYER;
			Vector3 pos = _attacker.cachedTransform.position;
			// The search line uses a random z lane for these attackers, the same rule used for
			// bullets.
			if (_attacker._param.isBitBossRandomZLine()) {
				pos.z = randomLinePosZ();
			}
			// 射線上にいる敵の位置を取得する
			List<Pair<CharaBehavior, float>> targetChara = BattleManager.Get().FindLine( _attacker, targetType, 
				pos,
				100f, isTeam, isEnemy );

			if( targetChara.Count > 0 ) {
				// The last entry of the list returned by FindLine is the one struck.
				CharaBehavior targetEnemy = targetChara[targetChara.Count-1].Chara;
				if( targetEnemy != null ) {
					string EffectResource = getAirStrike_ArrowEffName( _attacker._param );
					// The strike runs as a coroutine on the attacker, with one repetition.
					_attacker.StartCoroutine( AirStrike( targetEnemy, CullAttack, attackFlag, 0f, 0f, EffectResource, 1, 0f ));
				}
				
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	// 飛び道具の空爆を東西南北のランダムな方向(基本の攻撃力ｘ係数)
	// @param	motionEnd		モーションが終了しているかどうか
	// @param	_bAttack		通常攻撃が最後まで実行し終わっているかどうか
	// @param	_bAttackReq		通常攻撃のリクエストが来ているかどうか
	internal void Exec_SHOOT_RANDOM( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack )  return;
		
		if( motionEnd || _bAttackReq ) {
			_timeCounter -= BattleManager.GetDeltaTime();
			int count = (int)_skillparam3;
			
			// Uses the same countdown and hit-counter scheme as Exec_ATTACK_REPEAT, with
			// _skillparam2 as the interval and _skillparam3 as the count.
			if( _numCounter <= count && _timeCounter <= 0f ) {
				_timeCounter = _skillparam2;
				++_numCounter;
				if( _numCounter > count ) {
					_attacker._isLastNormalAttack = true;
				}
			
				// ダメージ計算
				float atkValue = getBasicSkillAttack( true );
				int CullAttack = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
				
				long attackFlag = AttackSkill_AttackFlag( _attacker, skillflag, false ) | weaponTypeAttackFlag;
				attackFlag = Constants.AddAttackFlag(attackFlag, ATTACK_FLAG.ISAIRSTRIKE);
				
				eCharaType targetType = _type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
				
				// 全ての敵候補を取得して、その中からランダムに１体を選ぶ
				List<CharaBehavior> targetChara = BattleManager.Get().GetMemberList( targetType, true, false, true, false );
				
				if( targetChara.Count > 0 ) {
					// The integer overload excludes the maximum, so idx is 0 to Count-1.
					int idx = UnityEngine.Random.Range( 0, targetChara.Count );
					CharaBehavior targetEnemy = targetChara[ idx ];
					
					string EffectResource = getAirStrike_ArrowEffName( _attacker._param );
					// Count is passed as the AirStrike repetition argument on every firing.
					_attacker.StartCoroutine( AirStrike( targetEnemy, CullAttack, attackFlag, 0f, 0f, EffectResource, count, 0f ));
				}
			}
		}
	}
	
	// 味方に壁を生成する
	internal void Exec_CREATE_WALL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;

			// カベは味方に対してのみ作成する
			int     repeats  = (int)skillparam3;
			float   lifetime = _skillparam2 * _skillChainRate;
			BattleManager bm = BattleManager.Get();
			float baseHpRate = skillparam1;
			// A rate of zero or below falls back to 10.
			if( baseHpRate < Mathf.Epsilon ) {
				baseHpRate = 10f;
			}
			// Wall HP is the rate times the chain rate, truncated, e.g. 10 × 1.5 = 15.
			int baseHp = (int)( baseHpRate * _skillChainRate );
			if( repeats == 0 ) {
				// 前方
				int addx = _type == eCharaType.PLAYER ? -1 : 1;
				// The cell one step ahead: lower x for players, higher x for enemies.
				int cx = _attacker.GroundX() + addx;
				int cz = _attacker.GroundZ();
				if( _attacker._param.isBigBossType() ) {//最終キャラは上下段でランダム
					// Big-boss casters put the wall on a random line instead of their own z.
					cz = randomLine();
				}
				// A null owner is passed here. Exec_ATTACK_WALL passes the attacker instead.
				bhSkill.makeWallObject( bm, cx, cz, lifetime, baseHp, null );
			}else{
				// area 制限を考慮するエリアサイズ
				Vector3 center = _attacker.cachedTransform.position;
				int sx = Mathf.Clamp(GroundManager.GetGroundX(center.x), 0, GroundManager.groundWidth - 1);
				int sz = Mathf.Clamp(GroundManager.GetGroundZ(center.z), 0, GroundManager.groundDepth - 1);
				// false leaves the caster's own cell out of the wall area.
				var areaArray = makeFieldBitArea((int)repeats, sx, sz, false);
				for( int z = 0; z < areaArray.Length; ++z ) {
					var array = areaArray[z];
					for( int x = 0; x < array.Length; ++x ) {
						var flag = array[x];
						if( flag ) {
							// Loop indices are used directly as grid coordinates, so z is the row
							// and x is the column.
							bhSkill.makeWallObject( bm, x, z, lifetime, baseHp, null );
						}
					}
				}
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	// 敵に壁生成＋ダメージを与える
	internal void Exec_ATTACK_WALL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			_attacker._isLastNormalAttack = true;
			
			int     repeats  = (int)skillparam3;
			float   lifetime = _skillparam2 * _skillChainRate;
			BattleManager bm = BattleManager.Get();
			float baseHpRate = skillparam1;
			if( baseHpRate < Mathf.Epsilon ) {
				baseHpRate = 10f;
			}
			int baseHp = (int)( baseHpRate * _skillChainRate );
			if( repeats == 0 ) {
				// 前方
				int addx = _type == eCharaType.PLAYER ? -1 : 1;
				int cx = _attacker.GroundX() + addx;
				int cz = _attacker.GroundZ();
				if( _attacker._param.isBigBossType() ) {//最終キャラは上下段でランダム
					cz = randomLine();
				}
				// Passing _attacker as owner is the only difference from Exec_CREATE_WALL on this
				// path.
				bhSkill.makeWallObject( bm, cx, cz, lifetime, baseHp, _attacker );
			}else{
				// A nonzero skillparam4 lets the caster's own cell receive a wall.
				bool includeSelf = (int)skillparam4 == 0 ? false : true;
				// area 制限を考慮するエリアサイズ
				Vector3 center = _attacker.cachedTransform.position;
				int sx = Mathf.Clamp(GroundManager.GetGroundX(center.x), 0, GroundManager.groundWidth - 1);
				int sz = Mathf.Clamp(GroundManager.GetGroundZ(center.z), 0, GroundManager.groundDepth - 1);
				var areaArray = makeFieldBitArea((int)repeats, sx, sz, includeSelf);
				for( int z = 0; z < areaArray.Length; ++z ) {
					var array = areaArray[z];
					for( int x = 0; x < array.Length; ++x ) {
						var flag = array[x];
						if( flag ) {
							bhSkill.makeWallObject( bm, x, z, lifetime, baseHp, _attacker );
						}
					}
				}
			}
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	// HP回復
	internal void Exec_HEAL( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq,
	                        bhSkill.eHealTarget target, bhSkill.eHealMode mode, SKILL_TYPE skill_type )
	{
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			BattleManager bm = BattleManager.Get();
			// ターゲットの決定
			List<CharaBehavior> charaList = new List<CharaBehavior>();
			switch( target ) {
			case bhSkill.eHealTarget.All:
				charaList = bm.GetMemberList( _type, true, false, true, false );
				// Members are filtered by the job mask in _iparam0.
				checkJobFlag( ref charaList, _iparam0 );
				break;
				
			case bhSkill.eHealTarget.Own:
				charaList.Add( _attacker );
				break;
				
			case bhSkill.eHealTarget.Rand: {
				List<CharaBehavior> memberList = bm.GetMemberList( _type, true, false, true, false );
				checkJobFlag( ref memberList, _iparam0 );
				if( memberList.Count > 0 ) {
					// One member is picked at random from the filtered list. An empty list leaves
					// charaList empty.
					charaList.Add( memberList[UnityEngine.Random.Range(0,memberList.Count)] );
				}
			}
				break;
				
			case bhSkill.eHealTarget.Weak: {
				CharaBehavior weakTarget  = null;
				float lowestLifePercent = 1f;
				List<CharaBehavior> targetList = bm.GetMemberList( _type, true, false, true, false );
				checkJobFlag( ref targetList, _iparam0 );
				for( int i = 0; i < targetList.Count; ++i ) {
					var find = targetList[i];
					if( find == null ) {
						continue;
					}
					// The first non-null member is always taken as the starting candidate, so
					// lowestLifePercent's initial 1 never blocks it.
					bool isUpdate = ( weakTarget == null );
					// HP ratio: hp 40 with inv_hpMax 0.01 gives 0.4.
					float nowLifePercent = find._param.hp * find._param.inv_hpMax;
					if( !isUpdate && nowLifePercent < lowestLifePercent ) {
						isUpdate = true;
					}
					// On a tie, players prefer the member at lower x and enemies the one at higher
					// x. E.g. two allies at 0.4, at x=-2 and x=1: a player heals the one at -2.
					if( !isUpdate && nowLifePercent == lowestLifePercent ) {
						if( _type == eCharaType.PLAYER ) {
							if( find.cachedTransform.position.x < weakTarget.cachedTransform.position.x ) {
								isUpdate = true;
							}
						}else
						if( _type == eCharaType.ENEMY ) {
							if( find.cachedTransform.position.x > weakTarget.cachedTransform.position.x ) {
								isUpdate = true;
							}
						}
					}
					if( isUpdate ) {
						weakTarget = find;
						lowestLifePercent = nowLifePercent;
					}
				}
				// weakTarget stays null when no valid member exists. Exec_HEAL_common skips null
				// entries.
				charaList.Add(weakTarget);
			}
				break;
			}

			// HP回復の実行
			Exec_HEAL_common( charaList, mode, skill_type );
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	internal void Exec_HEAL_TARGET(
		bool motionEnd,
		ref bool _bAttack, 
		ref bool _bAttackReq,
	                               TARGET_TYPE target, bhSkill.eHealMode mode, int target_num, bool jobCheck, int jobparam, bool weaponCheck, long weaponflag, SKILL_TYPE skill_type )
	{
		if( _bAttack )	return;
		
		if( motionEnd || _bAttackReq ) {
			// A count of 0 becomes 1. A negative count disables trimming, because of the > 0 check
			// below.
			if( target_num == 0 ) {
				target_num = 1;
			}
			bool global_search;
			// When GetMemberList reports a global search, the list is left untrimmed.
			List<CharaBehavior> charaList = BattleManager.Get().GetMemberList( _attacker._type, target, _attacker, null, out global_search );
			if( jobCheck ) {
				checkJobFlag( ref charaList, jobparam );
			}
			if( weaponCheck ) {
				checkWeaponFlag( ref charaList, weaponflag );
			}
			if( !global_search && target_num > 0 ) {
				// Only the first target_num entries are kept, e.g. 5 found with target_num 2 keeps
				// entries 0 and 1.
				if( charaList.Count > target_num ) {
					List<CharaBehavior> nc = new List<CharaBehavior>();
					for( int i = 0; i < target_num; i++ ) {
						nc.Add(charaList[i]);
					}
					charaList = nc;
				}
			}
			
			// HP回復の実行
			Exec_HEAL_common( charaList, mode, skill_type );
			
			_bAttack = true;
			_bAttackReq = false;
		}
	}
	
	// 共通のHP回復処理
	internal void Exec_HEAL_common( List<CharaBehavior> charaList, bhSkill.eHealMode mode, SKILL_TYPE skill_type )
	{
		long healFlag = skillflag;
		float regTime = (float)0;

		if( mode == bhSkill.eHealMode.Life
		   || mode == bhSkill.eHealMode.LifeAndSupport_Attack
		   || mode == bhSkill.eHealMode.LifeAndSupport_Defense
		   || mode == bhSkill.eHealMode.LifeAndSupport_Strength ) {
			// Only the modes that restore HP run the flags through HealSkill_HealFlag, which also
			// reports a regeneration time.
			healFlag = HealSkill_HealFlag( _attacker, healFlag, out regTime );
		}
			
		float supportTime = 0f;
		// Picks which parameter holds the support duration for this skill type. Other types leave
		// it 0.
		switch( skill_type )
		{
			case SKILL_TYPE.HEAL_OWN:
			case SKILL_TYPE.HEAL_ALL:
			{
				supportTime = skillparam2;
			}
			break;
			case SKILL_TYPE.HEAL_WEAK:
			{
				supportTime = skillparam5;
			}
			break;
			case SKILL_TYPE.HEAL_POWER:
			case SKILL_TYPE.HEAL_DEFENSE:
			{
				supportTime = skillparam4;
			}
			break;
			case SKILL_TYPE.HEAL_STRENGTH:
			{
				supportTime = skillparam5;
			}
			break;
		}
		// The longer of the two times wins, e.g. 3 from the flags and 5 from the parameter gives
		// 5.
		if( regTime < supportTime ) {
			regTime = supportTime;
		}
		
		for( int i = 0; i < charaList.Count; ++i ) {
			CharaBehavior chara = charaList[i];
			if( chara == null ) {
				continue;
			}
			
			switch( mode ) {
			case bhSkill.eHealMode.Life: {
				float atkValue = getBasicSkillAttack( true );
				// Heal amount uses the same formula as attack damage, e.g. 150 × 0.5 = 75.
				int field = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
				chara.Heal( field, healFlag, regTime, true, _attacker, eDamageType.Skill );
				// ヒールサポート(もしくは攻撃サポート)を発生させる
				if( skill_type == SKILL_TYPE.HEAL_WEAK )
				{
					// The HEAL_WEAK buff is applied only when either buff strength is nonzero.
					if( Mathf.Abs(_skillparam2) > Mathf.Epsilon || Mathf.Abs(_skillparam3) > Mathf.Epsilon ) {//_skillparam2 _skillparam3が攻撃バフ力とデフバフカの0判定
						chara._charaStatus.SetSupport( _attacker, _skillparam2, _skillparam3, 0, 0, 0, 0, 0, 0, _skillparam4 ); // _skillparam4=支援タイム
					}
				}
			}
				break;
				
			case bhSkill.eHealMode.Support:
			{
				// Strengths are scaled by the chain rate. Durations are not.
				float supportParamA = _skillparam1 * _skillChainRate;
				float supportParamB = _skillparam2 * _skillChainRate;
				float supportParamC = _skillparam6 * _skillChainRate;
				float supportTimeA = _skillparam4;
				float supportTimeB = _skillparam5;
				float supportTimeC = _skillparam3;
				chara._charaStatus.SetSupport( _attacker, supportParamA, supportParamB, healFlag, 0, supportParamC, 0, supportTimeA, supportTimeB, supportTimeC );
			}
				break;
				
			case bhSkill.eHealMode.Addition: // supportparamC = 0 のサポート
			{
				float supportParamA = _skillparam1 * _skillChainRate;
				float supportParamB = _skillparam2 * _skillChainRate;
				float supportTimeA = _skillparam4;
				float supportTimeB = _skillparam5;
				float supportTimeC = _skillparam3;
				// healFlag goes in the fifth argument here, not the fourth as in Support, and the
				// third strength is 0.
				chara._charaStatus.SetSupport( _attacker, supportParamA, supportParamB, 0, healFlag, 0, 0, supportTimeA, supportTimeB, supportTimeC );
			}
				break;
				
			case bhSkill.eHealMode.Shield: {
				// Shield amount is scaled by the chain rate, and _skillparam2 is truncated to an
				// integer.
				chara._charaStatus.SetShield( _skillparam1 * _skillChainRate, healFlag, (int)_skillparam2 );
			}
				break;
				
			case bhSkill.eHealMode.LifeAndSupport_Attack: {
				float atkValue = getBasicSkillAttack( true );
				int field = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
				chara.Heal( field, healFlag, regTime, true, _attacker, eDamageType.Skill );
				// Attack buff _skillparam2 for _skillparam3 seconds, after the heal.
				chara._charaStatus.SetSupport( _attacker, _skillparam2, 0, 0, 0, 0, 0, 0, 0, _skillparam3 );
			}
				break;
				
			case bhSkill.eHealMode.LifeAndSupport_Defense: {
				float atkValue = getBasicSkillAttack( true );
				int field = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
				chara.Heal( field, healFlag, regTime, true, _attacker, eDamageType.Skill );
				// Same as the attack variant, but the buff goes to the second strength slot.
				chara._charaStatus.SetSupport( _attacker, 0, _skillparam2, 0, 0, 0, 0, 0, 0, _skillparam3 );
			}
				break;
				
			case bhSkill.eHealMode.LifeAndSupport_Strength: {
				float atkValue = getBasicSkillAttack( true );
				int field = (int)Mathf.FloorToInt( atkValue * _skillparam1 );
				chara.Heal( field, healFlag, regTime, true, _attacker, eDamageType.Skill );
				// Applies both strengths, with _skillparam4 as the duration.
				chara._charaStatus.SetSupport( _attacker, _skillparam2, _skillparam3, 0, 0, 0, 0, 0, 0, _skillparam4 );
			}
				break;
				
			case bhSkill.eHealMode.SupportTarget:
			{
				float supportParamA = _skillparam1 * _skillChainRate;
				float supportParamB = _skillparam2 * _skillChainRate;
				float supportTimeA = _skillparam3;
				// _skillparam4 is passed as the first time argument, and the third time is
				// _skillparam3.
				chara._charaStatus.SetSupport( _attacker, supportParamA, supportParamB, healFlag, 0, 0, 0, _skillparam4, 0, supportTimeA );
			}
				break;
			
			case bhSkill.eHealMode.SupportPlus://味方に攻撃力、防御力、移動速度、攻撃速度を増加付与
			{
				float supportTimePlus = _skillparam3;
				var data = new CharaStatus.TimePowerUpData();
				// Attack and defense scale with the chain rate. Movement and attack speed do not.
				data._attack      = skillparam0 * _skillChainRate;
				data._move        = skillparam2;
				data._defense     = skillparam1 * _skillChainRate;
				data._atkSpeedUp = skillparam4;
				chara._charaStatus.setSupport2( _attacker, null, 0, ABILITY_TYPE.NONE, skill_type, data, supportTimePlus, true );
				
				// 攻撃弱体化
				long curse_flag = skillflag & ~Constants.sAttackFlagWeaponMask;
				if( curse_flag != 0 ) {
					exec_curse(chara, curse_flag, true, 1f, true);	// タイプが変化するプロパティの弱体化は現状１ターン固定で100％成功
				}
			}
				break;
			}
		}
	}

	
	// 指定された対象にHP回復のステータス上昇を与える
	// データが無いものは自分の値を使用する
	// @param	healRate	回復量指定(0.0fの場合　自分の基礎攻撃力ｘ係数)
	// @param	healFlag	回復する効果
	// @param	regTime		回復時間
	internal void ExecHealToTarget( List<CharaBehavior> charaList, float healRate, long healFlag, float regTime )
	{
		long healTmpFlag = healFlag;
		float healRegTime = (float)0;
		// Flags and regeneration time come from HealSkill_HealFlag. The regTime argument only sets
		// a minimum.
		healTmpFlag = HealSkill_HealFlag( _attacker, healTmpFlag, out healRegTime );
		
		if( healRegTime < regTime ) {
			healRegTime = regTime;
		}
		
		// 回復
		float atkValue = getBasicSkillAttack( true );
		// One amount is used for every target, e.g. 200 × 1.2 = 240.
		int field = (int)Mathf.FloorToInt( atkValue * healRate );
		for( int i = 0; i < charaList.Count; ++i ) {
			CharaBehavior chara = charaList[i];
			chara.Heal( field, healTmpFlag, healRegTime, true, _attacker, eDamageType.Skill );
		}
	}


	//味方召還
	void Exec_SUMMON_sub( ref bool[][] area_array, bool motionEnd, bool _bAttackReq, int attacker_x, int attacker_z, int cid, int area ) {
		// Refills the shared area_array through ref for this area code around the attacker's cell.
		makeFieldBitArea( ref area_array, area, attacker_x, attacker_z, true );
		for(int i2 = 0; i2 < area_array.Length;i2++) {
			for(int i3 = 0; i3 < area_array[i2].Length; i3++) {
				if( area_array[i2][i3] == false ) {
					continue;
				}
				// Each true cell starts a SummonCreate coroutine with a 1.5 delay, using the
				// column i3 as x and the row i2 as z.
				_attacker.StartCoroutine( SummonCreate(1.5f, cid, i3, i2, _attacker));
			}
		}
	}
	internal void Exec_SUMMON( bool motionEnd, ref bool _bAttack, ref bool _bAttackReq )
	{
		if( _bAttack ) return;
		if( motionEnd || _bAttackReq ) {
			// Only enemy casters summon. For players, the flags are just set.
			if( _type == eCharaType.ENEMY ) {
				Vector3 center = _attacker.cachedTransform.position;
				int sx = Mathf.Clamp(GroundManager.GetGroundX(center.x), 0, GroundManager.groundWidth - 1);
				int sz = Mathf.Clamp(GroundManager.GetGroundZ(center.z), 0, GroundManager.groundDepth - 1);
				// This array is reused by all three summon slots. Each call to Exec_SUMMON_sub
				// refills it.
				var area_array = makeFieldBitArea( 0, 0, 0, true);
				{
					// Slot 1 reads its unit id from skillparam1 and its area code from
					// skillparam2. Slots 2 and 3 use parameters 3/4 and 5/6.
					int cid   = (int)skillparam1;
					int area = (int)skillparam2;
					Exec_SUMMON_sub( ref area_array, motionEnd, _bAttackReq, sx, sz, cid, area );
				}
				{
					int cid   = (int)skillparam3;
					int area = (int)skillparam4;
					Exec_SUMMON_sub( ref area_array, motionEnd, _bAttackReq, sx, sz, cid, area );
				}
				{
					int cid   = (int)skillparam5;
					int area = (int)skillparam6;
					Exec_SUMMON_sub( ref area_array, motionEnd, _bAttackReq, sx, sz, cid, area );
				}
			}
			
			// _initFlag is set after summoning, whichever side cast the skill.
			_initFlag = true;
			if( motionEnd || _bAttackReq ) {// モーション終了 or 強制発動フラグが立っていたら、発動成功という事でフラグ立てて終了。
				_bAttack = true;
				_bAttackReq = false;
			}
		}
	}
}
