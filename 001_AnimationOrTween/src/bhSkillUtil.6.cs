using UnityEngine;
using System.Collections.Generic;

public partial class bhSkillUtil
{
	/// <summary>
	/// Runs one scripted move step. The first call decodes up to ten packed float params into the
	/// move plan; every call then advances the move or wait until _bEndReq is set.
	/// </summary>
	internal void Exec_PCOMMAND(bool motionEnd, ref bool _bEndReq)
	{
		CharaBehavior.cPCommandParam	paramwork = _attacker.getPCommandParamWork();
		bool	bMove = true;
		bool	bPause = false;

		if (_initFlag == false)
		{
			paramwork.initialize();
			bMove = false;
			_initFlag = true;
			// Each param packs three two-digit fields: b1 = command, b2 = amount, b3 = option.
			// Only the sign is read separately, as a direction. Example: -220015 gives b1=22,
			// b2=0, b3=15 with a negative direction; -221500 gives b1=22, b2=15, so a move of -1.5
			// in x.
			float[] workparam = {_skillparam0, _skillparam1, _skillparam2, _skillparam3, _skillparam4, _skillparam5, _skillparam6, _skillparam7, _skillparam8, _skillparam9};

			// The Japanese comment says "subtract"; the code adds AddPos to the base position
			// after the loop.
			bool bAddPos = false;			// 現在位置に減算する
			bool bAddPosGround = false; 	// 現在位置に減算する※グラウンドベース
			Vector3 AddPos = Vector3.zero;	// 移動量
			float	movetmp = 0f;

			foreach (float workfloat in workparam)
			{
				bool bpositive = ((workfloat >= 0) ? true : false);
				float workAbs = Mathf.Abs(workfloat);
				// Fractions are truncated by the int cast, and values of 1,000,000 or more lose
				// their top digits through % 100.
				int b1 = ((int)workAbs / 10000) % 100;
				int b2 = ((int)workAbs / 100) % 100;
				int b3 = ((int)workAbs / 1) % 100;

				switch (b1)
				{
				case 1:
					Vector3 setpos = checkPosRange(_attacker.cachedTransform.position);
					paramwork.setSavePos(setpos);
					break;
				case 2:
					Vector3 setpos2 = checkPosRange(_attacker.cachedTransform.position);
					// Command 2 saves the ground-level point under the current position instead of
					// the raw position.
					setpos2 = GroundManager.GetGroundPos(setpos2);
					paramwork.setSavePos(setpos2);
					break;

				case 10://移動パラメータ（時間）
					paramwork.setMoveTime(b2 * 0.1f);
					// Commands 10 and 11 both set the same direction-lock flag, so whichever runs
					// last wins.
					paramwork._bMoveDirFix = (b3 == 1) ? true : false;
					break;
				case 11://移動パラメータ（速度）
					paramwork.setMoveSpeed(b2 * 0.1f);
					paramwork._bMoveDirFix = (b3 == 1) ? true : false;
					break;
				case 12://移動時のジャンプ
					paramwork._bMoveJump = true;
					// The jump height is only held here. It is used after the loop, and only when
					// a move is also requested.
					movetmp = b2 * 0.1f;
					break;
				case 20://相対移動（位置取得済み地点への移動）
					bMove = true;
					// This uses whatever _savePos holds at this point, so a save command (1 or 2)
					// must come earlier in the param list.
					paramwork._endPos = paramwork._savePos;
					break;
				case 21://絶対加算移動（指定地点への移動）
					bMove = true;
					bAddPosGround = true;
					// An absolute target overrides any earlier relative offset. A later relative
					// command (22 to 27) turns bAddPos back on and replaces _endPos.
					bAddPos = false;
					Vector3 setAddPos = GroundManager.GetPos(b2, b3);
					paramwork._endPos = setAddPos;
					break;
				case 22://相対加算移動（現在位置から距離分移動）
					bMove = true;
					float xDir = (bpositive == true) ? 1f : -1f;
					bAddPos = true;
					AddPos.x = xDir * b2 * 0.1f;
					break;
				case 23://相対加算移動（現在位置から距離分移動）
					bMove = true;
					float zDir = (bpositive == true) ? 1f : -1f;
					bAddPos = true;
					AddPos.z = zDir * b2 * 0.1f;
					break;
				case 24://相対加算移動・ステージ位置基点・X方向
					bAddPosGround = true;
					bMove = true;
					float xDir2 = (bpositive == true) ? 1f : -1f;
					bAddPos = true;
					// Stage-based steps scale b2 by 1.5 per unit. Commands 26 and 27 scale it by
					// 0.15 per unit for fine adjustment; for example b2=10 moves 1.5.
					AddPos.x = xDir2 * b2 * 1.5f;
					break;
				case 25://相対加算移動・ステージ位置基点・Z方向
					bAddPosGround = true;
					bMove = true;
					float zDir2 = (bpositive == true) ? 1f : -1f;
					bAddPos = true;
					AddPos.z = zDir2 * b2 * 1.5f;
					break;
				case 26://相対加算移動・ステージ位置基点・X方向・微調整
					bAddPosGround = true;
					bMove = true;
					float xDir3 = (bpositive == true) ? 1f : -1f;
					bAddPos = true;
					AddPos.x = xDir3 * b2 * 0.1f * 1.5f;
					break;
				case 27://相対加算移動・ステージ位置基点・Z方向・微調整
					bAddPosGround = true;
					bMove = true;
					float zDir3 = (bpositive == true) ? 1f : -1f;
					bAddPos = true;
					AddPos.z = zDir3 * b2 * 0.1f * 1.5f;
					break;

				case 30://Homing対象取得
					{
						// By default the search targets the opposing side. Option 1 targets
						// everyone; option 2 flips back to the attacker's own side.
						eCharaType ctype = (_type == eCharaType.ENEMY) ? eCharaType.PLAYER : eCharaType.ENEMY;
						if (b3 == 1)
						{
							ctype = eCharaType.ALL;
						}
						else if (b3 == 2)
						{
							ctype = (ctype == eCharaType.ENEMY) ? eCharaType.PLAYER : eCharaType.ENEMY;
						}
						TARGET_TYPE ttype = (TARGET_TYPE)b2;
						bool bOver;
						// The list is kept in paramwork so that later command-31 entries can walk
						// through it by _nHomingIndex.
						List<CharaBehavior> workList = BattleManager.Get().GetMemberList(ctype, ttype, _attacker, null, out bOver);

						paramwork._listCharaList = workList;
					}
					break;
				case 31://Homingに従うパラメータをセット
					{
						CharaBehavior HomingChara = null;
						// Each command 31 takes the next target in the list. Once the list is used
						// up it ends the move, or returns to the start position if a position was
						// saved.
						if (paramwork._listCharaList != null && paramwork._listCharaList.Count > 0 && paramwork._listCharaList.Count > paramwork._nHomingIndex)
						{
							HomingChara = paramwork._listCharaList[paramwork._nHomingIndex];
							paramwork._nHomingIndex++;
						}

						if (HomingChara == null)
						{
							paramwork._bForceFinish = true;
							if (paramwork._bSavePos == true)
							{
								bMove = true;
								paramwork._endPos = paramwork._startPos;
							}
						}
						else
						{
							bMove = true;
							paramwork._bPosHomingChara = true;
							paramwork._HomingChara = HomingChara;

							if (paramwork._HomingChara != null)
							{
								BattleParam param = paramwork._HomingChara._param;

								if (b2 == 0 || b2 == 1)//ターゲット基点
								{
									// b2 0 or 1 puts the attacker on the near or far side of the
									// target. Which side counts as near depends on the relative x
									// positions, and the gap is the target's scaled body radius.
									float aaa = (b2 == 1) ? -1f : 1f;
									Vector3 attackerpos = _attacker.cachedTransform.position;
									Vector3 targetpos = paramwork._HomingChara.cachedTransform.position;

									if (attackerpos.x > targetpos.x)
									{
										paramwork._HomingOffset = new Vector3(aaa * param.bodyRadius * param.statusBodyRadius, 0, 0);
									}
									else
									{
										paramwork._HomingOffset = new Vector3(aaa * -param.bodyRadius * param.statusBodyRadius, 0, 0);
									}
								}
								else//自分基点
								{
									// b2 2 or 3 picks the side from the target's facing instead of
									// from the attacker's position.
									float aaa = (b2 == 3) ? -1f : 1f;

									if (paramwork._HomingChara.charaMat.GetDirection() == eCharaType.ENEMY)
									{
										paramwork._HomingOffset = new Vector3(aaa *  -param.bodyRadius * param.statusBodyRadius, 0, 0);
									}
									else
									{
										paramwork._HomingOffset = new Vector3(aaa *  param.bodyRadius * param.statusBodyRadius, 0, 0);
									}
								}

								if (paramwork._HomingChara._param.isBigBossType() == true)
								{
									float linedist = BattleManager.Get().GetBossLineDist();
									// Against a big boss the x offset is replaced by the boss line
									// distance plus the attacker's own radius. This happens
									// regardless of b2.
									paramwork._HomingOffset.x = linedist + _attacker._param.bodyRadius * _attacker._param.statusBodyRadius;
								}

								paramwork._endPos = paramwork._HomingChara.cachedTransform.position + paramwork._HomingOffset;

								paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kXZ;
								if (b3 == 1)
								{
									paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kZ;
								}
								else if (b3 == 2)
								{
									paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kX;
								}

								// Axis locking freezes the component that is not moving at the
								// attacker's current value. The same lock is applied again on
								// every update.
								if (paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kZ)
								{
									paramwork._endPos.x = _attacker.cachedTransform.position.x;
								}
								else if (paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kX)
								{
									paramwork._endPos.z = _attacker.cachedTransform.position.z;
								}

							}
						}
					}
					break;
				case 32://必要時間
					bMove = true;
					// The pause flag keeps the command running even when no move is set up; the
					// update then counts the wait time.
					bPause = true;
					paramwork.setWaitTime(b2 * 0.1f);
					break;
				case 33://Homing対象取得
					paramwork._nHomingIndex = 0;
					break;
				case 40://残像
					{
						float f1 = (b2 * 0.1f);
						float f2 = (b3 * 0.1f);
						_attacker.startShadowImage(f1, f2);
					}
					break;
				case 41:
					_attacker.endShadowImage();
					break;
				}
			}

			if (bAddPos == true)
			{
				if (bAddPosGround == true)
				{
					Vector3 addbase = GroundManager.GetGroundPos(_attacker.cachedTransform.position);
					paramwork._endPos = addbase + AddPos;
				}
				else
				{
					paramwork._endPos = _attacker.cachedTransform.position + AddPos;
				}
			}

			// Moves are sized here so that time-based moves arrive on schedule. A speed move that
			// has neither a time nor a speed gets a default time of 0.5 s.
			if (bMove == true)
			{
				paramwork._fMovePassTime = 0f;
				paramwork._startPos = _attacker.cachedTransform.position;

				if (paramwork._bMoveTimeType == false)
				{
					if (paramwork._fMoveParam_speed <= Mathf.Epsilon)
					{
						paramwork.setMoveTime(0.5f);
					}
				}

				paramwork._endPos = checkPosRange(paramwork._endPos);
				Vector3 dist = paramwork._endPos - paramwork._startPos;
				float setmag = dist.magnitude;

				if (paramwork._bMoveTimeType == true)
				{
					if (setmag > Mathf.Epsilon)
					{
						if (paramwork._fMoveParam_time <= Mathf.Epsilon)
						{
							// A zero time with a real distance gives speed -1. The update treats a
							// speed of 0 or less as the MoveTo_Speed mode with flag true and 1f.
							paramwork._fMoveParam_speed = -1f;
						}
						else
						{
							paramwork._fMoveParam_speed = setmag / paramwork._fMoveParam_time;
						}
					}
					else
					{
						// When there is no distance, the character's own move speed is used, so
						// that time-based moves still end on the timer.
						paramwork._fMoveParam_speed = _attacker._param.moveSpeed;
					}
				}

				if (paramwork._bMoveJump == true)
				{
					float max_time = paramwork._fMoveParam_time;
					if (paramwork._bMoveTimeType == false)
					{
						// Speed-based jumps have no time of their own and always last 0.3 s.
						max_time = 0.3f;
					}
					// 0.001 is added so the jump outlasts the move timer, and the jump may adjust
					// _endPos through ref.
					_attacker.setJump((max_time + 0.001f), movetmp, ref paramwork._endPos, null, 0.001f, 0f);
				}
			}
		}

		//完全に遷移する
		if (bMove == false && bPause == false)
		{
			// Ends at once when the params asked for neither a move nor a pause.
			_bEndReq = true;
			return;
		}

		//移動更新
		if (paramwork._bWaitTimeType == true)
		{
			float deltaTime = BattleManager.GetDeltaTime();
			paramwork._fMovePassTime += deltaTime;
			if (paramwork._fMovePassTime >= paramwork._fMoveParam_time)
			{
				_bEndReq = true;
			}
		}
		else
		{
			Exec_PCOMMAND_sub_move_update(paramwork, ref _bEndReq);
		}
	}
	/// <summary>
	/// Advances one frame of a move and sets _bEndReq when the move is complete: on the timer for
	/// time-based moves, or within the body radius for speed-based moves.
	/// </summary>
	private void	Exec_PCOMMAND_sub_move_update(CharaBehavior.cPCommandParam paramwork, ref bool _bEndReq)
	{
		float deltaTime = BattleManager.GetDeltaTime();
		paramwork._fMovePassTime += deltaTime;

		Vector3	nowpos = _attacker.cachedTransform.position;
		Vector3	endpos = Vector3.zero;
		// A homing target is followed every frame, but not while jumping, because the jump arc was
		// fixed to the _endPos chosen at the start.
		if (paramwork._bMoveJump == false && paramwork._bPosHomingChara == true && paramwork._HomingChara != null)
		{
			endpos = paramwork._HomingChara.cachedTransform.position + paramwork._HomingOffset;
			endpos = checkPosRange(endpos);
			paramwork._endPos = endpos;
		}
		else
		{
			endpos = paramwork._endPos;
		}

		if (paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kZ)
		{
			endpos.x = nowpos.x;
		}
		else if (paramwork._moveAxis == CharaBehavior.cPCommandParam.eMoveAxis.kX)
		{
			endpos.z = nowpos.z;
		}

		//移動
		if (paramwork._bMoveJump == true)
		{
			if (paramwork._bMoveDirFix == true)
			{
				//移動時の向きだけ合わせる。
				float aaa = endpos.x - _attacker.cachedTransform.position.x;
				_attacker.charaMat.SetDirection((aaa < 0) ? eCharaType.ENEMY : eCharaType.PLAYER);
			}
		}
		else
		{
			bool bWaitMoveTo = ((paramwork._fMoveParam_speed <= Mathf.Epsilon) ? true : false);
			if (bWaitMoveTo == true)
			{
				_attacker.MoveTo_Speed(endpos, true, 1f, (paramwork._bMoveDirFix == false));
			}
			else
			{
				_attacker.MoveTo_Speed(endpos, false, paramwork._fMoveParam_speed, (paramwork._bMoveDirFix == false));
			}
		}

		if (paramwork._bMoveTimeType == true)
		{
			if (paramwork._fMovePassTime >= paramwork._fMoveParam_time)
			{
				_bEndReq = true;
			}
		}
		else
		{
			Vector3 dist = endpos - nowpos;
			float mag = dist.sqrMagnitude;
			float need = _attacker._param.bodyRadius * _attacker._param.statusBodyRadius;
			// Squared distances are compared to avoid a square root. Arrival means being within
			// one scaled body radius of the end point.
			if (mag <= need * need)
			{
				_bEndReq = true;
			}
		}
	}
	/// <summary>
	/// Throws one bomb on the motion end or on a request. _bAttack blocks any further throws during
	/// this skill.
	/// </summary>
	internal void Exec_BOMB_THROW(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack)
		{
			return;
		}
		if (motionEnd || _bAttackReq)
		{
			int SeType = 0;
			if (_type == eCharaType.ENEMY)
			{
				SeType = 1;
			}

			GameObject bomb = CharacterFactory.createBombModel(SeType);
			if (bomb != null)
			{
				Transform bombTransform = bomb.transform;

				bombTransform.position = _attacker.cachedTransform.position;
				bombTransform.parent = BattleManager.Get().Group_Other;

				float attackRate = _skillparam0;
				float effectRadius = skillparam1;
				// Type 0 throws toward negative x.
				float xdist = ((int)_type == 0) ? -_skillparam2 : _skillparam2;
				float throwTime = skillparam3;
				float animSpeed = skillparam4;
				float knockBack = skillparam5;

				if (animSpeed <= Mathf.Epsilon)
				{
					animSpeed = 1f;
				}

				float baseAttack = getBasicSkillAttack(true);
				long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;

				int effectDamage = Mathf.FloorToInt(baseAttack*attackRate);
				
				BombThrowCtrl btc = bomb.AddComponent<BombThrowCtrl>();
				int bombTransformIndex = BattleManager.Get().addBombTransform(btc);

				Vector3 setpos = _attacker.cachedTransform.position;
				setpos.x += xdist;
				float minpos = GroundManager.GetPosXMin();
				float maxpos = GroundManager.GetPosXMax();
				// The landing x is clamped to the ground's x range so the bomb never lands off the
				// stage.
				if (setpos.x < minpos)
				{
					setpos.x = minpos;
				}
				else if (setpos.x > maxpos)
				{
					setpos.x = maxpos;
				}
				btc.initialize(_attacker, eDamageType.Skill, effectDamage, attackFlag, knockBack, effectRadius, setpos, throwTime, animSpeed, bombTransformIndex);
			}

			_bAttack = true;
			_bAttackReq = false;
		}
	}
	/// <summary>
	/// Fires two spiral lasers that turn in opposite directions, one just below and one just above
	/// the attacker. Any running spiral lasers are stopped first.
	/// </summary>
	internal void Exec_DUAL_SPIRAL(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			_attacker.stopBulletSpiralLaser();

			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			float baseAttack = getBasicSkillAttack(true);

			Transform BulletTransform = BattleManager.Get().Group_Bullet;

			//エフェクトの選定
			int AttackType = _attacker._param.effectFlag;

			string sub_eff_name = "Effect/" + getLaserEffName(AttackType);
			string sub_fire_eff_name = "Effect/" + getLaserFireEffName(AttackType);

			GameObject bullet_original = Resources.Load(sub_eff_name) as GameObject;
			GameObject eff_fire_original = Resources.Load(sub_fire_eff_name) as GameObject;


			int eff_type = (int)_skillparam0;
			float eff_maxscale = _skillparam3;
			float eff_speed = _skillparam4;
			float eff_speed2 = _skillparam5;
			float eff_time = _skillparam6;

			float eff_dist = _skillparam1;
			int eff_hit_interval = (int)_skillparam2;
			// A hit interval of 0 is raised to 1.
			if (eff_hit_interval == 0)
			{
				eff_hit_interval = 1;
			}

			Vector3 posAdjust = Vector3.zero;
			posAdjust.x = ((int)_type == 0) ? - _attacker._param.attackRadius : _attacker._param.attackRadius;
			// This damage rate comes from _skillparam1, the same param as eff_dist.
			int eff_damage = Mathf.FloorToInt(baseAttack*eff_dist);

			GameObject bullet_instance = GameObject.Instantiate(bullet_original) as GameObject;
			GameObject eff_fire_instance = GameObject.Instantiate(eff_fire_original) as GameObject;
			Transform workTransform = bullet_instance.transform;
			workTransform.parent = BulletTransform;
			Vector3 setpos = _attacker.cachedTransform.position;
			setpos.x += posAdjust.x;
			setpos.y -= 0.1f;
			workTransform.position = setpos;
			workTransform.localRotation = Quaternion.identity;
			workTransform.localScale = Vector3.one;

			BulletSpiralLaser BulletScript1 = bullet_instance.AddComponent<BulletSpiralLaser>();
			BulletScript1.Initialize(_attacker, _type, eff_damage, attackFlag, 0f, eDamageType.Skill, eff_maxscale, eff_speed, eff_speed2, eff_type, eff_time, 0.5f, 0.5f, posAdjust, eff_hit_interval, eff_fire_instance, true);
			_attacker.addBulletSpiralLaser(BulletScript1);

			//反対周りのレーザー
			int eff_damage_left = Mathf.FloorToInt(baseAttack*eff_dist);

			GameObject bullet_instance_Left = GameObject.Instantiate(bullet_original) as GameObject;
			Transform workTransformLeft = bullet_instance_Left.transform;
			workTransformLeft.parent = BulletTransform;
			Vector3 setpos_left = _attacker.cachedTransform.position;
			setpos_left.x += posAdjust.x;
			setpos_left.y += 0.1f;
			workTransformLeft.position = setpos_left;
			workTransformLeft.localRotation = Quaternion.identity;
			workTransformLeft.localScale = Vector3.one;
			BulletSpiralLaser BulletScriptLeft = bullet_instance_Left.AddComponent<BulletSpiralLaser>();
			// The second laser passes a negated speed and no fire effect, so the muzzle effect is
			// created only once.
			BulletScriptLeft.Initialize(_attacker, _type, eff_damage_left, attackFlag, 0f, eDamageType.Skill, eff_maxscale, -eff_speed, eff_speed2, eff_type, eff_time, 0.5f, 0.5f, posAdjust, eff_hit_interval, null, true);
			_attacker.addBulletSpiralLaser(BulletScriptLeft);

			_bAttack = true;
			_bAttackReq = false;
		}
	}
	internal void Exec_SHOOT_LASER(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			_attacker.stopBulletSpiralLaser();

			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			float baseAttack = getBasicSkillAttack(true);

			Transform BulletTransform = BattleManager.Get().Group_Bullet;

			//エフェクトの選定
			int AttackType = _attacker._param.effectFlag;

			string sub_eff_name = BattleEffectManager.CheckOverrideEffectName(getLaserEffName(AttackType), str0);
			string sub_fire_eff_name = BattleEffectManager.CheckOverrideEffectName(getLaserFireEffName(AttackType), str1);

			int eff_type = (int)_skillparam0;
			float eff_maxscale = _skillparam3;
			float eff_speed = _skillparam4;
			float eff_speed2 = _skillparam5;
			float eff_time = _skillparam6;

			// A param of 0 means the laser stops at the center.
			bool CenterStop = (((int)_skillparam2 == 0) ? true : false);

			int eff_damage = Mathf.FloorToInt(baseAttack * _skillparam1);

			GameObject bullet_instance = BattleEffectManager.Get().CreateEffectObject(sub_eff_name);
			GameObject eff_fire_instance = BattleEffectManager.Get().CreateEffectObject(sub_fire_eff_name);
			Transform workTransform = bullet_instance.transform;

			workTransform.parent = BulletTransform;
			Vector3 setpos = _attacker.cachedTransform.position;
			Vector3 posAdjust = Vector3.zero;
			posAdjust.x = ((int)_type == 0) ? - _attacker._param.attackRadius : _attacker._param.attackRadius;
			setpos.x += posAdjust.x;
			workTransform.position = setpos;
			workTransform.localRotation = Quaternion.identity;
			workTransform.localScale = Vector3.one;

			BulletSpiralLaser BulletScript1 = bullet_instance.AddComponent<BulletSpiralLaser>();
			BulletScript1.Initialize(_attacker, _type, eff_damage, attackFlag, 0f, eDamageType.Skill, eff_maxscale, 0f, 0f, eff_type, eff_time, eff_speed, eff_speed2, posAdjust, 1, eff_fire_instance, CenterStop);
			_attacker.addBulletSpiralLaser(BulletScript1);

			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// Curses opposing characters, up to skillparam4 of them. When the target type covers everyone
	/// (bOver), every character is cursed.
	/// </summary>
	internal void Exec_TARGET_CURSE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq) 
	{
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			_bAttack = true;
			_bAttackReq = false;

			// 暗黒属性の正反対の攻撃対象
			eCharaType anti_type = (_type == eCharaType.ENEMY) ? eCharaType.PLAYER : eCharaType.ENEMY; ;

			// 暗黒属性のキャラを取得
			bool bOver;
			TARGET_TYPE ttype = (TARGET_TYPE)((int)(skillparam1));
			List<CharaBehavior> targetList = BattleManager.Get().GetMemberList(anti_type, ttype, _attacker, null, out bOver);

			// 全体攻撃の場合は全てのキャラに適用させるため、数値は無視する
			int max = bOver ? -1 : (int)(skillparam4);

			long curseflag = skillflag;
			float effect_time = skillparam2;

			int current = 0;
			for (int i = 0; i < targetList.Count; i++)
			{
				CharaBehavior chr = targetList[i];

				if (chr == null)
				{
					continue;
				}

				// 変身した場合はもう魅了がかからない
				bool bnone = exec_curse(chr, curseflag, true, effect_time, true);

				if (!bOver)
				{
					// 引数数値分攻撃したらbreak
					if (bnone == true)
					{
						current++;
						// Only curses that exec_curse reports as applied count toward the limit.
						if (current >= max)
						{
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies a held curse when requested and ends the skill once _skillparam3 seconds of battle
	/// time have passed since the behavior started.
	/// </summary>
	internal void Exec_LOCKED_TARGET_CURSE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq) 
	{
		if (_bAttackReq)
		{
			_bAttackReq = false;

			// 暗黒属性の正反対の攻撃対象
			eCharaType anti_type = (_type == eCharaType.ENEMY) ? eCharaType.PLAYER : eCharaType.ENEMY; ;

			// 暗黒属性のキャラを取得
			bool bOver;
			TARGET_TYPE ttype = (TARGET_TYPE)((int)(skillparam1));
			List<CharaBehavior> targetList = BattleManager.Get().GetMemberList(anti_type, ttype, _attacker, null, out bOver);

			// 全体攻撃の場合は全てのキャラに適用させるため、数値は無視する
			int max = bOver ? -1 : (int)(skillparam4);

			long curseflag = skillflag;

			int current = 0;
			for (int i = 0; i < targetList.Count; i++)
			{
				CharaBehavior chr = targetList[i];

				if (chr == null)
				{
					continue;
				}

				// 変身した場合はもう魅了がかからない
				bool bnone = exec_curse(chr, curseflag, false, 1f, false);

				if (!bOver)
				{
					// 引数数値分攻撃したらbreak
					if (bnone == true)
					{
						current++;
						if (current >= max)
						{
							break;
						}
					}
				}
			}

			if (_bSeHit == false)
			{
				SoundManager.GetSePlayer().PlaySE("SE_HISSATSU_START_01", _attacker.cachedTransform.position, 1.0f, false);
				_bSeHit = true;
			}
		}

		if ((BattleManager.Get().GetBattleTime()) >= (_attacker._behaviorTime + _skillparam3))
		{
			_bEndReq = true;
		}
	}

	internal void Exec_SHOOT_TARGET(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq) 
	{
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			_bAttackReq = false;
			_bAttack = true;

			// 暗黒属性の正反対の攻撃対象
			eCharaType anti_type = (_type == eCharaType.ENEMY) ? eCharaType.PLAYER : eCharaType.ENEMY; ;

			// 魔法攻撃力取得
			float baseAttack = getBasicSkillAttack(true);
			int effectDamage = Mathf.FloorToInt(baseAttack * _skillparam1);

			// The false flag gives a physical-attack base; the air-strike flag is added on top.
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag;	// 物理攻撃の基底
			attackFlag = Constants.AddAttackFlag(attackFlag, ATTACK_FLAG.ISAIRSTRIKE);						// 避けられない

			// 暗黒属性のキャラを取得
			bool bOver;
			TARGET_TYPE ttype = (TARGET_TYPE)((int)(_skillparam2));
			List<CharaBehavior> targetList = BattleManager.Get().GetMemberList(anti_type, ttype, _attacker, null, out bOver);
			if(targetList.Count > 0)
			{
				// 先頭のキャラおy使用、他は無視する
				CharaBehavior target = targetList[0];
				if(target != null)
				{
					// 矢エフェクト
					int AttackType = _attacker._param.effectFlag;
					string airstrikeArrowEffectName = string.Empty;
					int nEffectType = (int)_skillparam3;
					if (nEffectType == 0)
						airstrikeArrowEffectName = getAirStrike_ArrowEffName(_attacker._param);
					else if (nEffectType == 1)
						airstrikeArrowEffectName = getAirStrike_SlashEffName(AttackType);
					else if (nEffectType == 2)
						airstrikeArrowEffectName = getAirStrike_SpearEffName(AttackType);
					else if (nEffectType == 3)
						airstrikeArrowEffectName = getAirStrike_ThunderEffName(AttackType);
					
					string customPath = str0;
					// A non-empty str0 overrides the chosen effect prefab path.
					if (!string.IsNullOrEmpty(customPath))
					{
						airstrikeArrowEffectName = "Prefab/" + customPath;
					}

					// 空中から矢を出して攻撃する
					_attacker.StartCoroutine(AirStrike(target, effectDamage, attackFlag, 0f, 0f, airstrikeArrowEffectName, 1, 0f));
				}
			}
		}
	}

	/// <summary>
	/// Shows an element orb that cycles at random every 0.5 s until the attack fires. A matching
	/// active element shoots a mana bullet; otherwise the orb is destroyed and given back as field
	/// mana.
	/// </summary>
	internal void Exec_MANA_PRESENT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack)
		{
			return;
		}

		if (_initFlag == false)
		{
			_initFlag = true;
			PanelManaGage panelMana = (InterfaceManager.Get() == null) ? null : InterfaceManager.Get().GetManaGagePanel();
			if(panelMana == null)
			{
				return;
			}

			//ランダムで属性玉を決める
			ELEMENT_TYPE EleType = (ELEMENT_TYPE)(Random.Range(0, 6));

			//UI移動で位置反映
			Vector3 setpos = CameraManager.Get().GetPositionWorldToGui(_attacker.cachedTransform.position);
			_ManaIcon = panelMana.makeIcon(ManaIcon.transELEMENT_TYPE_FLAG(EleType), setpos, false);

			//Zが何故か変わるので戻しておく
			Vector3 setpos2 = _ManaIcon.cachedTransform.localPosition;
			setpos2.z = panelMana.DefaultZ;
			_ManaIcon.cachedTransform.localPosition = setpos2;

			//角度調整で属性がブレて見えるように
			_timeCounter = 0.5f;
		}

		//属性玉の更新
		if (_ManaIcon != null)
		{
			_timeCounter -= BattleManager.GetDeltaTime();
			if(_timeCounter <= 0f)
			{
				_timeCounter = 0.5f;

				//ランダムで属性玉を決める
				ELEMENT_TYPE EleType = (ELEMENT_TYPE)(Random.Range(0, 6));
				_ManaIcon.chageManaType(ManaIcon.transELEMENT_TYPE_FLAG(EleType));
			}
		}

		if (motionEnd || _bAttackReq)
		{
			_bAttack = true;
			_bAttackReq = false;
			PanelManaGage panelMana = (InterfaceManager.Get() == null) ? null : InterfaceManager.Get().GetManaGagePanel();
			if (panelMana == null)
			{
				return;
			}
			// This assumes the icon was made during init. If init exited early because there was
			// no panel, this path also exits at the panel check.
			ELEMENT_TYPE_FLAG calc = _ManaIcon.GetElementTypeFlag();

			List<ELEMENT_TYPE> setList = BattleManager.Get().GetActiveManaList(true);
			if (ManaIcon.isManaContains(calc, setList) == true)
			{
				_attacker._isLastNormalAttack = true;

				//攻撃力を持った追跡弾を放ちます。
				float baseAttack = getBasicSkillAttack(true);
				int effectDamage = Mathf.FloorToInt(baseAttack * _skillparam1);

				float lr = ((int)_type == 0) ? -1f : 1f;

				long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;

				int nMultiHitMax = 1;
				if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT))
				{
					// Multi-hit bullets may hit the skill's target count, with at least 1.
					nMultiHitMax = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
				}

				//弾の発射口となるオブジェクトを作成
				GameObject bullet = new GameObject("bullet");
				bullet.transform.parent = BattleManager.Get().Group_Bullet;

				GameObject SkillBulletObj = new GameObject("SkillBullet");
				BulletMana BulletScript = bullet.AddComponent<BulletMana>();

				// The bullet's lifetime is scaled by the chain rate.
				float deleteTime = _skillparam3 * _skillChainRate;

				BulletScript.Initialize(SkillBulletObj, _attacker, _type, new Vector2((_attacker._param.shotSpeed * lr), 0f), effectDamage, attackFlag, deleteTime, eDamageType.Skill, true, nMultiHitMax, _ManaIcon);

				if(_attacker._param.isBigBossType() == true)
				{
					Vector3 setpos = _attacker.cachedTransform.position;
					setpos.z = randomLinePosZ();
					BulletScript.setPosition(setpos);
				}
			}
			else
			{
				//ミスした場合
				GameObject.Destroy(_ManaIcon.cachedGameObject);
				panelMana.ProduceManaFromField(calc, _attacker.cachedTransform.position, true);
			}
		}
	}

	/// <summary>
	/// Pulls targets into a line while the motion or request is active, and ends the pull after
	/// _skillparam1 seconds of battle time.
	/// </summary>
	internal void Exec_LOCKED_MAGNET_LINE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		if (motionEnd || _bAttackReq)
		{
			if (_initFlag == false)
			{
				_initFlag = true;

				_magnetClass = new MagnetUtil(MagnetUtil.eType.kLine,
					_attacker.cachedTransform, _attacker._param.bodyRadius, _type, _skillparam2, _skillparam3,
					(int)_skillparam4, _iparam0, _skillparam5, _attacker.charaMat.GetDirection());
				_magnetClass.Start();
			}

			if (_magnetClass != null)
			{
				_magnetClass.MagnetUpdate();
			}

			if (_bSeHit == false)
			{
				SoundManager.GetSePlayer().PlaySE("SE_HISSATSU_START_01", _attacker.cachedTransform.position, 1.0f, false);
				_bSeHit = true;
			}
		}

		if ((BattleManager.Get().GetBattleTime()) >= (_attacker._behaviorTime + _skillparam1))
		{
			// End is called before the reference is cleared, so a pull that has started is always
			// stopped.
			if (_magnetClass != null)
			{
				_magnetClass.End();
				_magnetClass = null;
			}
			_bEndReq = true;
		}
	}

	/// <summary>
	/// Adds a delayed heal to allies filtered by the job flags: only the first valid target, or all
	/// of them when bOver.
	/// </summary>
	internal void Exec_REACTIVE_HEAL(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			_bAttack = true;
			_bAttackReq = false;
			bool bOver;
			List<CharaBehavior> healTargetList = BattleManager.Get().GetMemberList(_type, (TARGET_TYPE)(int)skillparam3, _attacker, null, out bOver);

			// フラグにしていした条件で攻撃先のリスト作る
			checkJobFlag(ref healTargetList, _iparam0);

			int maxTarget = bOver ? -1 : 1;

			float baseAttack = getBasicSkillAttack(true);
			int healPointMin = Mathf.FloorToInt(baseAttack * _skillparam1);
			int healPointMax = Mathf.FloorToInt(baseAttack * _skillparam4);

			long skillFlag = _skillflag.Value;
			int healTypeNo = (int)_skillparam2;

			// 属性
			long HealElement = 0;
			float EffectRate = 0f;
			HealElement = HealSkill_HealFlag(_attacker, HealElement, out EffectRate);

			int count = 0;
			for (int i = 0; i < healTargetList.Count; i++)
			{
				CharaBehavior heal = healTargetList[i];

				if (heal == null)
				{
					continue;
				}

				heal._charaStatus.setReactiveHeal(_attacker, healPointMin, healPointMax, skillFlag, healTypeNo, HealElement, EffectRate, true);

				if (!bOver)
				{
					// プレイヤー、敵に攻撃対象を制限する場合はここで一旦触れる数を数える
					count++;
					if (count >= maxTarget)
					{
						break;
					}
				}
			}

			if (_bSeHit == false)
			{
				SoundManager.GetSePlayer().PlaySE("SE_MAGIC_CURE_01", _attacker.cachedTransform.position, 1.0f, false);
				_bSeHit = true;
			}
		}
	}

	internal void Exec_FIELD_CHANGE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			_bAttack = true;
			_bAttackReq = false;

			int duration = (int)skillparam4;
			// A negative duration skips the field change completely.
			if (duration >= 0)
			{
				float time = skillparam5;

				Vector3 posA = _attacker.ScopeObject.position;

				GroundManager.eFieldChangePattern pattern = (GroundManager.eFieldChangePattern)((int)skillparam0);
				bool forceLock = ((int)skillparam1 == 0) ? false : true;
				bool groundPattern = ((int)skillparam2 == 0) ? false : true;

				GroundManager ground = GroundManager.Get();
				CameraManager cm = CameraManager.Get();
				ground.startChangeField(pattern, duration, time, cm.cachedTransform.position, posA, _attacker, forceLock, groundPattern);
			}
		}
	}
}
