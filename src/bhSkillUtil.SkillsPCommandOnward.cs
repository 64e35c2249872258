/*
 * Runs the per-frame handlers for many skill types on the shared bhSkillUtil state. Most handlers
 * follow one pattern: they return while _bAttack is set, and fire once when motionEnd or
 * _bAttackReq arrives. When they fire they set _bAttack and clear _bAttackReq, and some also raise
 * _bEndReq. Exec_PCOMMAND is different: on its first call it decodes up to ten packed float
 * parameters into a move, homing, jump or wait command on the attacker's cPCommandParam, then
 * steps that command every frame until it ends. State such as _initFlag, _bSeHit, _ManaIcon,
 * _timeCounter, _magnetClass and _backPosition carries across frames. The CSDX handlers share the
 * helper methods that follow opponentType.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class bhSkillUtil
{
	/// <summary>
	/// Runs in two phases. The first call, while _initFlag is false, decodes the parameters into
	/// paramwork. Every call after that either ends at once, runs a wait timer, or steps the
	/// movement through Exec_PCOMMAND_sub_move_update.
	/// </summary>
	internal void Exec_PCOMMAND(bool motionEnd, ref bool _bEndReq)
	{
		// paramwork belongs to the attacker and keeps its values across frames, so the settings
		// decoded on the first call drive every later update.
		CharaBehavior.cPCommandParam	paramwork = _attacker.getPCommandParamWork();
		// Starts true so that calls after the first pass skip the immediate-end check below. Only
		// the init pass resets it to false, and it becomes true again only when a decoded code
		// asks for movement or a wait.
		bool	bMove = true;
		bool	bPause = false;

		if (_initFlag == false)
		{
			paramwork.initialize();
			bMove = false;
			_initFlag = true;
			// Each of the ten parameters carries one packed code, and they are handled in order.
			// Later codes can depend on earlier ones: code 20 reads the position saved by code 1
			// or 2, and code 31 reads the list filled by code 30.
			float[] workparam = {_skillparam0, _skillparam1, _skillparam2, _skillparam3, _skillparam4, _skillparam5, _skillparam6, _skillparam7, _skillparam8, _skillparam9};

			bool bAddPos = false;			// 現在位置に減算する
			bool bAddPosGround = false; 	// 現在位置に減算する※グラウンドベース
			Vector3 AddPos = Vector3.zero;	// 移動量
			float	movetmp = 0f;

			foreach (float workfloat in workparam)
			{
				// The sign is kept apart because the digits come from the absolute value. Only
				// codes 22 to 27 use the sign, as the direction of their offset.
				bool bpositive = ((workfloat >= 0) ? true : false);
				float workAbs = Mathf.Abs(workfloat);
				// The absolute value is truncated to an int and split into three two-digit fields.
				// For example, 221503 gives b1 = 22, b2 = 15 and b3 = 3, and any fraction is
				// dropped. An unused parameter of 0 gives b1 = 0, which matches no case, so it is
				// ignored.
				int b1 = ((int)workAbs / 10000) % 100;
				int b2 = ((int)workAbs / 100) % 100;
				int b3 = ((int)workAbs / 1) % 100;

				switch (b1)
				{
				case 1:
					// Code 1 saves the current position clamped by checkPosRange. Code 2 also
					// projects that position onto the ground before saving it.
					Vector3 setpos = checkPosRange(_attacker.cachedTransform.position);
					paramwork.setSavePos(setpos);
					break;
				case 2:
					Vector3 setpos2 = checkPosRange(_attacker.cachedTransform.position);
					setpos2 = GroundManager.GetGroundPos(setpos2);
					paramwork.setSavePos(setpos2);
					break;

				case 10://移動パラメータ（時間）
					// Code 10 sets a move time of b2 tenths of a second, and b3 == 1 sets
					// _bMoveDirFix. For example, 100501 gives 0.5 s with the flag set.
					paramwork.setMoveTime(b2 * 0.1f);
					paramwork._bMoveDirFix = (b3 == 1) ? true : false;
					break;
				case 11://移動パラメータ（速度）
					// Code 11 sets a move speed of b2 * 0.1 instead of a time, and reads b3 for
					// the direction flag in the same way as code 10.
					paramwork.setMoveSpeed(b2 * 0.1f);
					paramwork._bMoveDirFix = (b3 == 1) ? true : false;
					break;
				case 12://移動時のジャンプ
					paramwork._bMoveJump = true;
					// Code 12 only marks the move as a jump. The value b2 * 0.1 is kept in movetmp
					// and passed to setJump after the loop.
					movetmp = b2 * 0.1f;
					break;
				case 20://相対移動（位置取得済み地点への移動）
					bMove = true;
					// Moves to the saved position. This relies on code 1 or 2 appearing earlier in
					// the list.
					paramwork._endPos = paramwork._savePos;
					break;
				case 21://絶対加算移動（指定地点への移動）
					bMove = true;
					// Sets bAddPosGround but clears bAddPos. The grid cell (b2, b3) therefore
					// stays the target unless a later code 22 to 27 sets bAddPos again, in which
					// case the offset block after the loop replaces it.
					bAddPosGround = true;
					bAddPos = false;
					Vector3 setAddPos = GroundManager.GetPos(b2, b3);
					paramwork._endPos = setAddPos;
					break;
				case 22://相対加算移動（現在位置から距離分移動）
					bMove = true;
					float xDir = (bpositive == true) ? 1f : -1f;
					bAddPos = true;
					// Codes 22 and 23 add b2 tenths along x or z to the current position, signed
					// by the raw parameter. For example, 220800 gives +0.8 on x and -220800 gives
					// -0.8. Offsets from several codes add up on separate axes.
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
					// Codes 24 and 25 offset from the ground position in steps of 1.5 per unit of
					// b2, so 240200 gives +3.0 on x. Codes 26 and 27 use steps of 0.15. Once any
					// of these codes sets bAddPosGround it stays set, so every accumulated offset
					// in the list is measured from the ground position.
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
						// Code 30 selects the opposing side by default. b3 == 1 widens the choice
						// to ALL, and b3 == 2 flips it to the attacker's own side. b2 is cast to
						// TARGET_TYPE, and the list is stored for code 31 while bOver is
						// discarded.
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
						List<CharaBehavior> workList = BattleManager.Get().GetMemberList(ctype, ttype, _attacker, null, out bOver);

						paramwork._listCharaList = workList;
					}
					break;
				case 31://Homingに従うパラメータをセット
					{
						CharaBehavior HomingChara = null;
						// Takes the entry at _nHomingIndex and advances the index, so repeated
						// code 31 entries step through the list. The guards cover a null list, an
						// empty list and an index past the end.
						if (paramwork._listCharaList != null && paramwork._listCharaList.Count > 0 && paramwork._listCharaList.Count > paramwork._nHomingIndex)
						{
							HomingChara = paramwork._listCharaList[paramwork._nHomingIndex];
							paramwork._nHomingIndex++;
						}

						if (HomingChara == null)
						{
							// With no target left, the command is forced to finish. If a saved
							// position exists, the mover heads back to the _startPos from before
							// this pass, because _startPos is overwritten only later, in the move
							// setup.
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

								// With b2 0 the offset puts the end point on the attacker's side
								// of the target, one scaled body radius away. For example, with
								// the attacker at larger x, the end point is target.x + r. With b2
								// 1 the end point goes to the far side instead.
								if (b2 == 0 || b2 == 1)//ターゲット基点
								{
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
									// For other b2 values the offset follows the target's facing
									// direction instead of where the attacker stands, and b2 == 3
									// flips the sign.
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
									// Against a big boss, the x offset is replaced outright by the
									// boss line distance plus the attacker's own scaled body
									// radius, whatever b2 chose above.
									float linedist = BattleManager.Get().GetBossLineDist();
									paramwork._HomingOffset.x = linedist + _attacker._param.bodyRadius * _attacker._param.statusBodyRadius;
								}

								paramwork._endPos = paramwork._HomingChara.cachedTransform.position + paramwork._HomingOffset;

								// b3 selects the movement axes: 0 keeps both, 1 moves only along z
								// by keeping the attacker's x, and 2 moves only along x by keeping
								// its z.
								paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kXZ;
								if (b3 == 1)
								{
									paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kZ;
								}
								else if (b3 == 2)
								{
									paramwork._moveAxis = CharaBehavior.cPCommandParam.eMoveAxis.kX;
								}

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
					// Code 32 is a timed wait of b2 tenths of a second. It sets both bMove and
					// bPause, so the command does not end on the first frame.
					bPause = true;
					paramwork.setWaitTime(b2 * 0.1f);
					break;
				case 33://Homing対象取得
					// Code 33 rewinds the homing index, so the next code 31 starts again from the
					// first listed character.
					paramwork._nHomingIndex = 0;
					break;
				case 40://残像
					{
						// Code 40 starts afterimages using two tenths-based values taken from b2
						// and b3. Code 41 stops them.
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

			// The accumulated offset is applied after the loop, so it replaces any end point set
			// earlier by code 20, 21 or 31 whenever bAddPos is set.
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

			if (bMove == true)
			{
				// Each newly decoded move restarts its timer and measures the move from where the
				// attacker stands now.
				paramwork._fMovePassTime = 0f;
				paramwork._startPos = _attacker.cachedTransform.position;

				if (paramwork._bMoveTimeType == false)
				{
					// A speed-based move with no usable speed falls back to a 0.5 s timed move.
					if (paramwork._fMoveParam_speed <= Mathf.Epsilon)
					{
						paramwork.setMoveTime(0.5f);
					}
				}

				// The end point is clamped before the distance is measured, so the derived speed
				// matches the path the attacker can actually travel.
				paramwork._endPos = checkPosRange(paramwork._endPos);
				Vector3 dist = paramwork._endPos - paramwork._startPos;
				float setmag = dist.magnitude;

				// A timed move is turned into a speed of distance divided by time; for example,
				// 3.0 units in 0.5 s gives a speed of 6. A zero time gives -1, which the update
				// treats as having no speed. A zero distance uses the attacker's normal moveSpeed.
				if (paramwork._bMoveTimeType == true)
				{
					if (setmag > Mathf.Epsilon)
					{
						if (paramwork._fMoveParam_time <= Mathf.Epsilon)
						{
							paramwork._fMoveParam_speed = -1f;
						}
						else
						{
							paramwork._fMoveParam_speed = setmag / paramwork._fMoveParam_time;
						}
					}
					else
					{
						paramwork._fMoveParam_speed = _attacker._param.moveSpeed;
					}
				}

				if (paramwork._bMoveJump == true)
				{
					// The jump lasts as long as the timed move, or 0.3 s for a speed-based move,
					// plus 0.001 s. The value from code 12 is passed as the second argument, and
					// setJump receives _endPos by reference.
					float max_time = paramwork._fMoveParam_time;
					if (paramwork._bMoveTimeType == false)
					{
						max_time = 0.3f;
					}
					_attacker.setJump((max_time + 0.001f), movetmp, ref paramwork._endPos, null, 0.001f, 0f);
				}
			}
		}

		//完全に遷移する
		if (bMove == false && bPause == false)
		{
			// Only the first pass can reach here with both flags false, for example when the list
			// only saved a position, collected a homing list or toggled afterimages. In that case
			// the command ends in the same frame.
			_bEndReq = true;
			return;
		}

		//移動更新
		if (paramwork._bWaitTimeType == true)
		{
			// In wait mode the elapsed time is compared with _fMoveParam_time, and the command
			// ends once that time is reached.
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
	/// Advances the move by one frame. Each call adds to the elapsed time, refreshes a homing end
	/// point, applies the axis lock, moves or turns the attacker, and raises _bEndReq when the
	/// move's end condition is met.
	/// </summary>
	private void	Exec_PCOMMAND_sub_move_update(CharaBehavior.cPCommandParam paramwork, ref bool _bEndReq)
	{
		float deltaTime = BattleManager.GetDeltaTime();
		paramwork._fMovePassTime += deltaTime;

		Vector3	nowpos = _attacker.cachedTransform.position;
		Vector3	endpos = Vector3.zero;
		// A homing move (other than a jump) follows the target's current position plus the fixed
		// offset, clamped, and writes the result back to _endPos. A jump keeps the end point that
		// was handed to setJump.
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

		// The locked axis takes the attacker's current value, so the move never changes it.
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
			// A jump moves on its own, so only the facing is set here, and only when _bMoveDirFix
			// is true. The attacker faces ENEMY when the target lies at smaller x and PLAYER
			// otherwise.
			if (paramwork._bMoveDirFix == true)
			{
				//移動時の向きだけ合わせる。
				float aaa = endpos.x - _attacker.cachedTransform.position.x;
				_attacker.charaMat.SetDirection((aaa < 0) ? eCharaType.ENEMY : eCharaType.PLAYER);
			}
		}
		else
		{
			// A speed at or below epsilon, which includes the -1 from a zero move time, uses the
			// MoveTo_Speed variant with true and 1f. Otherwise the computed speed is passed. In
			// both calls the last argument is the inverse of _bMoveDirFix.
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

		// A timed move ends once its time has run out. A speed-based move ends when the position
		// from before this frame's step lies within the attacker's scaled body radius of the end
		// point. For example, a radius of 0.5 times 1.2 gives 0.6, and squared distances are
		// compared with 0.36.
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
			if (mag <= need * need)
			{
				_bEndReq = true;
			}
		}
	}
	/// <summary>
	/// Throws a bomb once. A BombThrowCtrl is attached and registered with BattleManager, and its
	/// landing x is the attacker's x moved by _skillparam2 and clamped to the ground range.
	/// _bAttack is set even when no bomb model is created, so the throw is not retried.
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
				// When (int)_type is 0 the throw distance is negated, so that side throws toward
				// -x.
				float xdist = ((int)_type == 0) ? -_skillparam2 : _skillparam2;
				float throwTime = skillparam3;
				float animSpeed = skillparam4;
				float knockBack = skillparam5;

				// An animation speed of zero or less falls back to 1.
				if (animSpeed <= Mathf.Epsilon)
				{
					animSpeed = 1f;
				}

				float baseAttack = getBasicSkillAttack(true);
				long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;

				// The damage is floor(base attack * _skillparam0); for example, 120 * 1.5 gives
				// 180.
				int effectDamage = Mathf.FloorToInt(baseAttack*attackRate);
				
				BombThrowCtrl btc = bomb.AddComponent<BombThrowCtrl>();
				// The registration index is obtained before initialize and then passed into it.
				int bombTransformIndex = BattleManager.Get().addBombTransform(btc);

				Vector3 setpos = _attacker.cachedTransform.position;
				setpos.x += xdist;
				float minpos = GroundManager.GetPosXMin();
				float maxpos = GroundManager.GetPosXMax();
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
	/// Stops the attacker's current spiral lasers, then creates two from one prefab. The first is
	/// 0.1 below the attacker and owns the fire effect. The second is 0.1 above with the speed
	/// negated, so it turns the other way. Both are registered with the attacker, so the next
	/// stopBulletSpiralLaser call can halt them.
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

			// The effect prefabs are loaded from the Effect folder through Resources.Load, using
			// names chosen by the attacker's effectFlag.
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
			// A hit interval of 0 becomes 1.
			if (eff_hit_interval == 0)
			{
				eff_hit_interval = 1;
			}

			Vector3 posAdjust = Vector3.zero;
			// Both lasers start attackRadius in front of the attacker. The offset is negative x
			// when (int)_type is 0, and the same offset is also passed to Initialize.
			posAdjust.x = ((int)_type == 0) ? - _attacker._param.attackRadius : _attacker._param.attackRadius;
			// The damage multiplier here is _skillparam1, held in eff_dist.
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
			BulletScriptLeft.Initialize(_attacker, _type, eff_damage_left, attackFlag, 0f, eDamageType.Skill, eff_maxscale, -eff_speed, eff_speed2, eff_type, eff_time, 0.5f, 0.5f, posAdjust, eff_hit_interval, null, true);
			_attacker.addBulletSpiralLaser(BulletScriptLeft);

			_bAttack = true;
			_bAttackReq = false;
		}
	}
	/// <summary>
	/// Replaces any current spiral lasers with a single laser. Its effect names can be overridden
	/// by str0 and str1, and it is created through BattleEffectManager. Rotation speeds are passed
	/// as 0, _skillparam4 and _skillparam5 go into the later slots that the dual spiral fills with
	/// 0.5, and the hit interval is fixed at 1.
	/// </summary>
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

			// CenterStop is true when _skillparam2 truncates to 0.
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
	/// Curses opposing characters chosen by the TARGET_TYPE in _skillparam1. When GetMemberList
	/// reports bOver, every listed character is cursed. Otherwise the loop stops after _skillparam4
	/// calls to exec_curse have returned true, so failed curses do not use up the count. For
	/// example, with _skillparam4 = 2 it stops at the second success.
	/// </summary>
	internal void Exec_TARGET_CURSE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq) 
	{
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			// The flags are set before the target search, so the skill fires once even if the list
			// turns out empty.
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
	/// Unlike TARGET_CURSE, this runs on every call that carries _bAttackReq and is not stopped by
	/// _bAttack. The sound plays once, guarded by _bSeHit. The end check runs on every call and
	/// ends the skill once the battle time reaches _behaviorTime + _skillparam3 seconds.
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

	/// <summary>
	/// Strikes only the first character returned for the TARGET_TYPE in _skillparam2. The attack
	/// flag is built from the false variant and gets ISAIRSTRIKE added. The strike runs as an
	/// AirStrike coroutine on the attacker.
	/// </summary>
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
					// _skillparam3 values 0 to 3 choose the arrow, slash, spear or thunder effect;
					// any other value leaves the name empty. A non-empty str0 replaces the name
					// with a path under Prefab.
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
	/// On the first call, creates a mana icon at the attacker's screen position, shown with a
	/// random element. Every 0.5 s it rolls a new element, so the icon appears to cycle. When the
	/// skill fires, the icon's current element decides the outcome. If the element is among the
	/// active mana, a BulletMana carrying the icon is fired. If not, the icon is destroyed and mana
	/// is produced on the field instead.
	/// </summary>
	internal void Exec_MANA_PRESENT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack)
		{
			return;
		}

		if (_initFlag == false)
		{
			// _initFlag is set before the panel check, so a missing panel means the icon is never
			// created and later calls skip the icon update.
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
			// The icon's local z is reset to the panel's DefaultZ after makeIcon places it.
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
			// The flags are set before the panel check, so the skill is spent even if the panel is
			// missing when it fires.
			_bAttack = true;
			_bAttackReq = false;
			PanelManaGage panelMana = (InterfaceManager.Get() == null) ? null : InterfaceManager.Get().GetManaGagePanel();
			if (panelMana == null)
			{
				return;
			}
			ELEMENT_TYPE_FLAG calc = _ManaIcon.GetElementTypeFlag();

			List<ELEMENT_TYPE> setList = BattleManager.Get().GetActiveManaList(true);
			if (ManaIcon.isManaContains(calc, setList) == true)
			{
				_attacker._isLastNormalAttack = true;

				//攻撃力を持った追跡弾を放ちます。
				float baseAttack = getBasicSkillAttack(true);
				int effectDamage = Mathf.FloorToInt(baseAttack * _skillparam1);

				// lr is -1 when (int)_type is 0 and sets the sign of the bullet's x velocity,
				// shotSpeed * lr.
				float lr = ((int)_type == 0) ? -1f : 1f;

				long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;

				int nMultiHitMax = 1;
				if (Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT))
				{
					// With MULTIHIT set, the bullet can hit _nSkillTargetNum characters, or at
					// least 1.
					nMultiHitMax = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
				}

				//弾の発射口となるオブジェクトを作成
				GameObject bullet = new GameObject("bullet");
				bullet.transform.parent = BattleManager.Get().Group_Bullet;

				GameObject SkillBulletObj = new GameObject("SkillBullet");
				BulletMana BulletScript = bullet.AddComponent<BulletMana>();

				// The bullet's lifetime, _skillparam3, is scaled by the chain rate.
				float deleteTime = _skillparam3 * _skillChainRate;

				BulletScript.Initialize(SkillBulletObj, _attacker, _type, new Vector2((_attacker._param.shotSpeed * lr), 0f), effectDamage, attackFlag, deleteTime, eDamageType.Skill, true, nMultiHitMax, _ManaIcon);

				if(_attacker._param.isBigBossType() == true)
				{
					Vector3 setpos = _attacker.cachedTransform.position;
					// A big boss fires the bullet from a random z line rather than its own z.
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

	internal void Exec_LOCKED_MAGNET_LINE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// The magnet is created once, on the first call that has motionEnd or _bAttackReq, and
		// then updated on each such call. The time check below runs on every call. After
		// _skillparam1 seconds from _behaviorTime it calls End, clears the magnet and requests the
		// end.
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
			if (_magnetClass != null)
			{
				_magnetClass.End();
				_magnetClass = null;
			}
			_bEndReq = true;
		}
	}

	/// <summary>
	/// Puts a reactive heal on friends chosen by the TARGET_TYPE in _skillparam3 and filtered by
	/// the job flags in _iparam0. Only the first non-null character is healed unless GetMemberList
	/// reports bOver, in which case every listed character is healed. The heal range is floor(base
	/// * _skillparam1) to floor(base * _skillparam4).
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
			// HealSkill_HealFlag returns the element flag and gives the effect rate through its
			// out parameter. Both are passed to each setReactiveHeal call.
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

	/// <summary>
	/// Starts a field change once. A negative duration from _skillparam4 skips it, while the flags
	/// are still set. _skillparam0 selects the pattern, and non-zero _skillparam1 and _skillparam2
	/// turn on forceLock and groundPattern. The camera position and the attacker's ScopeObject
	/// position are passed along.
	/// </summary>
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

	//----------------------------------------------------------
	// CSDX スキルの共通処理

	//! 相手側の陣営
	private eCharaType opponentType()
	{
		// PLAYER maps to ENEMY, and every other type maps to PLAYER.
		return (_type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
	}

	//! side の生きているキャラのうち center から radius 以内のもの(近い順)
	private List<CharaBehavior> findInCircle(eCharaType side, Vector3 center, float radius)
	{
		// Keeps the order FindNearPosition returns and drops entries whose Chara is null.
		List<CharaBehavior> list = new List<CharaBehavior>();
		var near = BattleManager.Get().FindNearPosition(_attacker, side, center, radius);
		for (int i = 0; i < near.Count; ++i) {
			if (near[i].Chara != null) list.Add(near[i].Chara);
		}
		return list;
	}

	//! rangeXXYY(百の位から上:半径、下2桁:前方距離。各0.1単位)の円の中心。前方は -x(範囲表示と同じ)
	private Vector3 getCircleXXYY(float rangeXXYY, out float radius)
	{
		// For example, 1530 gives a radius of 1530 / 100 = 15, divided by 10, which is 1.5. The
		// forward distance is 1530 % 100 = 30, divided by 10, which is 3.0. The centre is then at
		// x - 3.0, clamped to the ground. Any fraction of the parameter is dropped by the int
		// cast.
		radius = (int)rangeXXYY / 100 / 10.0f;
		Vector3 pos = _attacker.cachedTransform.position;
		pos.x = GroundManager.ClampPosX(pos.x - (int)rangeXXYY % 100 / 10.0f);
		return pos;
	}

	//! side の生きているキャラのうち xxyyzzv の矩形に入るもの
	private List<CharaBehavior> findInRectXXYYZZV(eCharaType side, int xxyyzzv)
	{
		// The rectangle is built relative to the attacker, with a flag telling ConvXXYYZZVtoRect
		// whether the attacker is a PLAYER. CheckHitList_Rect then removes from the list, in
		// place, every character outside it.
		Rect rect = BattleHitUtil.ConvXXYYZZVtoRect(xxyyzzv, _attacker.cachedTransform.position, _type == eCharaType.PLAYER);
		List<CharaBehavior> list = BattleManager.Get().GetMemberList(side, true, false, true, false);
		BattleHitUtil.CheckHitList_Rect(ref list, ref rect, 1.0f);
		return list;
	}

	//! list の相手にスキル攻撃する
	private void attackList(List<CharaBehavior> list, int damage, float push, long attackFlag)
	{
		// Every Attack call receives the same maximum target count, _nSkillTargetNum, or 1 when
		// that is zero or less. Null entries are skipped.
		int maxTarget = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
		for (int i = 0; i < list.Count; ++i) {
			if (list[i] == null) continue;
			_attacker.Attack(eDamageType.Skill, list[i], damage, push, attackFlag, null, false, maxTarget);
		}
	}

	//! 前方へ通常の弾を1発撃つ(vz は奥行き方向の速さ)
	private Bullet shootForward(int damage, long attackFlag, float push, float vz)
	{
		// The bullet moves toward -x for a PLAYER at shotSpeed and at vz along the second axis.
		// Its effect name can be overridden by str0. With MULTIHIT it can hit _nSkillTargetNum
		// characters, or at least 1.
		float sign = (_type == eCharaType.PLAYER) ? -1.0f : 1.0f;
		GameObject root = new GameObject("bullet");
		root.transform.parent = BattleManager.Get().Group_Bullet;
		string name = BattleEffectManager.CheckOverrideEffectName(BattleEffectManager.Get().getBulletName_ShootNormal(_attacker._param), this.str0);
		Bullet bullet = root.AddComponent<Bullet>();
		int targetNum = Constants.GetAttackFlag(attackFlag, ATTACK_FLAG.MULTIHIT) ? Mathf.Max(1, _nSkillTargetNum) : 1;
		bullet.Initialize(BattleEffectManager.Get().CreateEffectObject(name), _attacker, _type, new Vector2(_attacker._param.shotSpeed * sign, vz), damage, attackFlag, push, eDamageType.Skill, true, targetNum);
		return bullet;
	}

	//! 前方 distance の位置(地面内)へ跳ぶ。跳んだ後は _initFlag が立つ
	private void jumpForward(float distance)
	{
		// Saves the starting point in _backPosition so that slamAndReturn can jump back to it. The
		// landing x is clamped to the ground. The jump lasts 0.5 s less than the current animation
		// and receives eight times the animation length as its second argument.
		Vector3 pos = _attacker.cachedTransform.position;
		_backPosition = pos;
		pos.x = GroundManager.ClampPosX(pos.x + ((_type == eCharaType.PLAYER) ? -distance : distance));
		float animTime = _attacker._animState.length;
		_attacker.setJump(animTime - 0.5f, animTime * 8f, ref pos, null);
		_initFlag = true;
	}

	//! 着地したら radius(0なら通常攻撃の半径)以内の相手全員を叩き、元の位置へ戻る。戻り終えたら終了
	private void slamAndReturn(float radius, ref bool _bAttack, ref bool _bEndReq)
	{
		// Each call waits while the attacker is in the air. The first landing hits opponents and
		// starts the jump back with _bAttack set. The next landing, back at the start, requests
		// the end.
		if (_attacker.isJump()) return;
		if (_bAttack) {
			_bEndReq = true;
			return;
		}
		_attacker._isLastNormalAttack = true;
		// A radius of 0 means the attacker's normal attackRadius. Either radius is then scaled by
		// statusAtkRadius.
		float rng = (radius < Mathf.Epsilon) ? _attacker._param.attackRadius : radius;
		List<CharaBehavior> list = findInCircle(opponentType(), _attacker.cachedTransform.position, rng * _attacker._param.statusAtkRadius);
		int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
		long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
		// The push is _skillparam3 plus the attacker's near-range support push power.
		attackList(list, damage, _skillparam3 + _attacker._charaStatus.GetSupportAtkPushPower_near(), attackFlag);
		// The camera shakes with 1 when at least one character was hit and with 0.2 otherwise.
		CameraManager.Get().SetShake(1f, (list.Count > 0) ? 1f : 0.2f);
		_bAttack = true;
		_attacker.setJump(0.5f, 1f, ref _backPosition, null);
	}

	//! skillparam 値を TARGET_TYPE で選んだ味方(職業 _iparam0 で絞る)
	private List<CharaBehavior> getTargetFriends(float targetType)
	{
		bool isGroup;
		// The group flag from GetMemberList is discarded. The list is then filtered by the job
		// flags in _iparam0.
		List<CharaBehavior> list = BattleManager.Get().GetMemberList(_type, (TARGET_TYPE)(int)targetType, _attacker, null, out isGroup);
		checkJobFlag(ref list, _iparam0);
		return list;
	}

	//! list からランダムに num 体(num が0以下か足りなければ全員)
	private static List<CharaBehavior> pickRandom(List<CharaBehavior> list, int num)
	{
		// Always works on a copy, so the caller's list is not changed. A num of zero or less, or
		// one at least the list size, returns every entry in its original order. Otherwise it
		// picks entries without replacement, so no character is chosen twice; from 5 characters
		// with num 2, exactly 2 different ones come back.
		List<CharaBehavior> rest = new List<CharaBehavior>(list);
		if (num <= 0 || num >= rest.Count) return rest;
		List<CharaBehavior> ret = new List<CharaBehavior>();
		while (ret.Count < num) {
			int idx = Random.Range(0, rest.Count);
			ret.Add(rest[idx]);
			rest.RemoveAt(idx);
		}
		return ret;
	}

	//----------------------------------------------------------

	/// <summary>
	/// スキルタイプ：MAGIC_RANDOM。範囲内(param5 が0なら全体)の相手からランダムに選んで魔法を落とす
	/// param1:攻撃力 param3:PUSH力 param5:範囲(下2桁:前方、次の2桁:奥行き、その次の2桁:横幅。各0.1単位)
	/// </summary>
	internal void Exec_MAGIC_RANDOM(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		// The packed range is read as follows. For example, 151020 gives a forward distance of 20
		// → 2.0, a rectangle height of 10 → 1.0 and a width of 15 → 1.5. The rectangle is centred
		// 2.0 ahead on x, which is -x for a PLAYER. A range of 0 keeps every living opponent.
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			List<CharaBehavior> list = BattleManager.Get().GetMemberList(opponentType(), true, false, true, false);
			int flags = (int)_skillparam5;
			if (flags != 0) {
				float sign = (_type == eCharaType.PLAYER) ? -1.0f : 1.0f;
				Vector3 center = _attacker.cachedTransform.position + Vector3.right * (sign * (flags % 100 * 0.1f));
				Rect rect = new Rect(center.x, center.z, (flags / 10000) % 100 * 0.1f, (flags / 100) % 100 * 0.1f);	// x,y は中心
				BattleHitUtil.CheckHitList_Rect(ref list, ref rect, 1.0f);
			}
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			long attackFlag = Constants.AddAttackFlag(AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag, ATTACK_FLAG.ISAIRSTRIKE);
			// From the candidates in range, _nSkillTargetNum targets are picked at random (at
			// least 1). Each strike is delayed 0.1 s more than the one before, and every strike is
			// passed the number of targets picked.
			List<CharaBehavior> targets = pickRandom(list, (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1);
			string effName = getAirStrike_MagicEffName(_attacker._param.effectFlag);
			for (int i = 0; i < targets.Count; ++i) {
				_attacker.StartCoroutine(AirStrike(targets[i], damage, attackFlag, _skillparam3, i * 0.1f, effName, targets.Count));
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：MANA_CYCLE。自分の職業のマナを param1 個作る
	/// </summary>
	internal void Exec_MANA_CYCLE(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			// Produces (int)_skillparam1 mana of the element tied to the attacker's job. A value
			// of 0 or less produces none.
			PanelManaGage panel = InterfaceManager.Get().GetManaGagePanel();
			ELEMENT_TYPE_FLAG manaType = ManaIcon.transELEMENT_TYPE_FLAG(Constants.GetJobMana(_attacker._param.jobType));
			for (int i = 0; i < (int)_skillparam1; ++i) {
				panel.ProduceMana(manaType);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：HIGHJUMP_TARGET。前方へ跳んで着地点の周りを叩き、元の位置へ戻る
	/// param1:攻撃力 param3:PUSH力 param5:下2桁が跳ぶ距離、次の2桁が半径(各0.1単位)
	/// </summary>
	internal void Exec_HIGHJUMP_TARGET(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// For example, 1530 jumps 3.0 forward and slams with a radius of 1.5. The first call only
		// starts the jump, and every later call goes through slamAndReturn.
		int flags = (int)_skillparam5;
		if (_initFlag == false) {
			jumpForward(flags % 100 * 0.1f);
			return;
		}
		slamAndReturn((flags / 100) % 100 * 0.1f, ref _bAttack, ref _bEndReq);
	}

	/// <summary>
	/// スキルタイプ：SHOOT_ALERT。param1 のマス範囲にいる相手全員に、param2 秒後に上から攻撃する
	/// param0:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_SHOOT_ALERT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			Vector3 pos = _attacker.cachedTransform.position;
			// The attacker's grid cell is clamped into the field before the area is built.
			// makeFieldBitArea returns rows indexed [z][x].
			int gx = Mathf.Clamp(GroundManager.GetGroundX(pos.x), 0, GroundManager.groundWidth - 1);
			int gz = Mathf.Clamp(GroundManager.GetGroundZ(pos.z), 0, GroundManager.groundDepth - 1);
			bool[][] area = makeFieldBitArea((int)_skillparam1, gx, gz, true);
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam0);
			long attackFlag = Constants.AddAttackFlag(AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag, ATTACK_FLAG.ISAIRSTRIKE);
			List<CharaBehavior> list = BattleManager.Get().GetMemberList(opponentType(), true, false, true, false);
			for (int i = 0; i < list.Count; ++i) {
				Vector3 cpos = list[i].cachedTransform.position;
				int x = GroundManager.GetGroundX(cpos.x);
				int z = GroundManager.GetGroundZ(cpos.z);
				// Opponents whose cell falls outside the area array, or whose cell is false, are
				// skipped. Each of the others gets an AirStrike after _skillparam2 seconds, passed
				// the count of all opponents rather than the count actually hit.
				if (z < 0 || x < 0 || z >= area.Length || x >= area[z].Length || !area[z][x]) continue;
				_attacker.StartCoroutine(AirStrike(list[i], damage, attackFlag, _skillparam3, _skillparam2, getShootAlert_BurstEffectName(_attacker._param.effectFlag), list.Count));
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：SET_AREA。param2 の円に援護射撃の地点を置く
	/// param0:攻撃力 param1:PUSH力 param3:撃つ間隔 param4:撃つ回数 param5:置いておく秒数 param6:撃ち方(FIRE_TYPE)
	/// </summary>
	internal void Exec_SET_AREA(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			float radius;
			// Places a CoveringFirePoint on the circle decoded from _skillparam2, passing the same
			// centre and radius twice. It is registered with BattleManager.
			Vector3 pos = getCircleXXYY(_skillparam2, out radius);
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam0);
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag;
			GameObject obj = new GameObject("CoveringFirePoint");
			CoveringFirePoint point = obj.AddComponent<CoveringFirePoint>();
			point.initialize(_attacker, eDamageType.Skill, opponentType(), damage, attackFlag, _skillparam1, pos, radius, pos, radius, _skillparam3, (int)_skillparam4, _skillparam5, (CoveringFirePoint.FIRE_TYPE)(int)_skillparam6, this.str1, this.str2);
			BattleManager.Get().addFirePointTransform(point);
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：MODE_LAUNCHER。param0 の円の中の相手全員を撃ち、モーションが終わったら終了
	/// param1:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_MODE_LAUNCHER(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// Fires once, but the end check runs on every call, so a motionEnd call can both fire and
		// end. A non-empty str2 plays a particle effect at the circle centre.
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			_attacker._isLastNormalAttack = true;
			float radius;
			Vector3 pos = getCircleXXYY(_skillparam0, out radius);
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			if (!string.IsNullOrEmpty(this.str2)) {
				BattleEffectManager.Get().SetParticleSystem(true, "Prefab/" + this.str2, pos, Vector3.one);
			}
			attackList(findInCircle(opponentType(), pos, radius), damage, _skillparam3, attackFlag);
			_bAttack = true;
			_bAttackReq = false;
		}
		if (motionEnd) _bEndReq = true;
	}

	/// <summary>
	/// スキルタイプ：ECHO_AREA。param2 の円に、中で受けた攻撃を範囲の相手へ響かせるエリアを置く
	/// param1:響かせる割合 param3:置いておく秒数 param4:響く間隔 iparam1:響き方
	/// </summary>
	internal void Exec_ECHO_AREA(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// Places an EchoArea on the circle from _skillparam2, with its rate, _skillparam1, scaled
		// by the chain rate. Like MODE_LAUNCHER, it ends on motionEnd.
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			float radius;
			Vector3 pos = getCircleXXYY(_skillparam2, out radius);
			GameObject obj = new GameObject("EchoArea");
			EchoArea area = obj.AddComponent<EchoArea>();
			area.initialize(_attacker, eDamageType.Skill, opponentType(), _skillparam1 * _skillChainRate, pos, radius, _skillparam3, _skillparam4, skillflag, skillflag1, _iparam1, this.str0);
			BattleManager.Get().addEchoAreaTransform(area);
			_bAttack = true;
			_bAttackReq = false;
		}
		if (motionEnd) _bEndReq = true;
	}

	/// <summary>
	/// スキルタイプ：HEAL_UNION。味方全員の HP を合わせ、同じ割合にならしてから回復する
	/// </summary>
	internal void Exec_HEAL_UNION(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// Pools the HP of the chosen friends. For example, with 50/100 and 150/200 the pool is
		// 200/300, so each character is set to hpMax * 200 / 300, giving 66 and 133, with a
		// minimum of 1. The sums are kept as long values. A total hpMax of 0 skips the levelling
		// before Exec_HEAL_common heals the list.
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			List<CharaBehavior> list = getTargetFriends((float)TARGET_TYPE.GROUP_ALL);
			long hp = 0, hpMax = 0;
			for (int i = 0; i < list.Count; ++i) {
				hp += list[i]._param.hp;
				hpMax += list[i]._param.hpMax;
			}
			for (int i = 0; i < list.Count && hpMax > 0; ++i) {
				list[i]._param.hp = Mathf.Max(1, (int)(list[i]._param.hpMax * hp / hpMax));
			}
			Exec_HEAL_common(list, bhSkill.eHealMode.Life, SKILL_TYPE.HEAL_UNION);
			_bAttack = true;
			_bAttackReq = false;
		}
		if (motionEnd) _bEndReq = true;
	}

	/// <summary>
	/// スキルタイプ：ADD_FUNNEL。自分の周りに param2 個のビットを回す
	/// param1:攻撃力 param3:ビットの速さ param4:回る半径 param5:ビットの寿命
	/// </summary>
	internal void Exec_ADD_FUNNEL(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			// Rebuilds the bits around the attacker itself.
			addFunnel(_attacker);
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：ADD_FUNNEL2。param6 の TARGET_TYPE で選んだ味方それぞれの周りにビットを回す(数などは ADD_FUNNEL と同じ)
	/// </summary>
	internal void Exec_ADD_FUNNEL2(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			// Rebuilds the bits around each friend chosen by the TARGET_TYPE in _skillparam6 and
			// filtered by job. The attacker still owns every bit for damage.
			List<CharaBehavior> list = getTargetFriends(_skillparam6);
			for (int i = 0; i < list.Count; ++i) {
				addFunnel(list[i]);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	//! chara の周りのビットを作り直す
	private void addFunnel(CharaBehavior chara)
	{
		// Any existing bits are thrown off before a new controller is created, so the bits are
		// replaced rather than added to. max(1, _skillparam2) bits are made, each from its own
		// copy of the magic-circle effect, with GUARDABLE added to the attack flag. Their speed
		// along x is _skillparam3 * sign, where sign is -1 for ENEMY.
		float sign = (_type == eCharaType.ENEMY) ? -1.0f : 1.0f;
		int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
		long attackFlag = Constants.AddAttackFlag(AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag, ATTACK_FLAG.GUARDABLE);
		GameObject effectObj = BattleEffectManager.getBullet_MAGIC_CIRCLE(_attacker._param);
		if (chara.BitBulletCtrl != null) {
			chara.BitBulletCtrl.throwBitBullet();
		}
		chara.createBitBulletCtrl(_skillparam4, _skillparam5, new Vector2(_skillparam3 * sign, 0), _attacker);
		for (int i = 0; i < Mathf.Max(1, (int)_skillparam2); ++i) {
			GameObject bulletObj = new GameObject("bullet");
			bulletObj.transform.parent = BattleManager.Get().Group_Bullet;
			BitBullet bit = bulletObj.AddComponent<BitBullet>();
			bit.Initialize(UnityEngine.Object.Instantiate(effectObj) as GameObject, _attacker, _type, damage, attackFlag, 0.0f, eDamageType.Skill);
			chara.BitBulletCtrl.addBitBullet(bit, 0.0f);
		}
	}

	/// <summary>
	/// スキルタイプ：CHANGE_FORM。param0 秒のあいだ str0 のモデルに変身し、通常攻撃を param1 回増やして param2 倍にする
	/// param3:スキル終了で戻る(0以外) param4:武器を隠す種類 param5:弾のSE str1:変身エフェクト str2:弾のエフェクト
	/// </summary>
	internal void Exec_CHANGE_FORM(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			// Passes _SkillType to ChangeForm, so the form change records which skill type started
			// it.
			_attacker._charaStatus.ChangeForm(_skillparam0, this.str0, (int)_skillparam1, _skillparam2, (int)_skillparam3 != 0, (int)_skillparam4, this.str1, this.str2, (BULLET_SE_TYPE)(int)_skillparam5, _SkillType, _iparam0);
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：CHANGE_FORM2。CHANGE_FORM と同じ変身(変身2として記録される)
	/// </summary>
	internal void Exec_CHANGE_FORM2(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		// Only the _SkillType seen by ChangeForm differs from CHANGE_FORM.
		Exec_CHANGE_FORM(motionEnd, ref _bAttack, ref _bAttackReq);
	}

	/// <summary>
	/// スキルタイプ：INTERVAL_FALL。相手全体から選んだ数だけ、param2 秒ずつずらして上から落とす
	/// param1:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_INTERVAL_FALL(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			long attackFlag = Constants.AddAttackFlag(AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag, ATTACK_FLAG.ISAIRSTRIKE);
			// Here _nSkillTargetNum is passed to pickRandom directly, so a value of 0 or less
			// strikes every living opponent. The strikes are spaced i * _skillparam2 seconds
			// apart.
			List<CharaBehavior> targets = pickRandom(BattleManager.Get().GetMemberList(opponentType(), true, false, true, false), _nSkillTargetNum);
			string effName = getAirStrike_ArrowEffName(_attacker._param);
			for (int i = 0; i < targets.Count; ++i) {
				_attacker.StartCoroutine(AirStrike(targets[i], damage, attackFlag, _skillparam3, i * _skillparam2, effName, targets.Count));
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：SHOOT_SEMTEX。一番近い相手に爆弾を付け、param2 秒後に半径 param4 で爆発させる
	/// param0:付けた相手への攻撃力 param1:爆発の攻撃力 param3:PUSH力 str1:爆発エフェクト
	/// </summary>
	internal void Exec_SHOOT_SEMTEX(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// Targets the character returned by GetTargetEnemy. AirStrike_Bomb receives the
			// _skillparam1 damage before the _skillparam0 damage, with _skillparam2 as the delay
			// and _skillparam4 as the blast radius. _bAttack is set even when there is no target.
			CharaBehavior target = GetTargetEnemy(_attacker);
			if (target != null) {
				float atk = getBasicSkillAttack(true);
				long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
				string effName = BattleEffectManager.CheckOverrideEffectName(BattleEffectManager.Get().getBulletName_ShootNormal(_attacker._param), this.str0);
				_attacker.StartCoroutine(AirStrike_Bomb(target, Mathf.FloorToInt(atk * _skillparam1), Mathf.FloorToInt(atk * _skillparam0), attackFlag, _skillparam3, _skillparam2, effName, this.str1, "SE_TS_BOMB_01", 0f, _skillparam4));
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：FLAG_ATTACK。param5 の円の中(0なら全体)の相手全員を攻撃する
	/// param1:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_FLAG_ATTACK(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			List<CharaBehavior> list;
			// A non-zero _skillparam5 limits the hit to the circle it encodes; 0 hits every living
			// opponent.
			if (Mathf.Abs(_skillparam5) > Mathf.Epsilon) {
				float radius;
				Vector3 pos = getCircleXXYY(_skillparam5, out radius);
				list = findInCircle(opponentType(), pos, radius);
			} else {
				list = BattleManager.Get().GetMemberList(opponentType(), true, false, true, false);
			}
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			attackList(list, damage, _skillparam3, AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag);
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：SHOOT_CHAIN。一番近い相手から、次々にその相手に一番近い相手へ連鎖して当てる。1体ごとにダメージが param2 倍になる
	/// param1:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_SHOOT_CHAIN(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// Chains greedily. Each step takes, from the opponents not yet hit, the one closest to
			// the previous hit, starting from the attacker, and removes it. The damage keeps its
			// fraction between steps and is floored only per hit. For example, 100 with
			// _skillparam2 0.8 gives 100, 80 and 64. Each hit is delayed 0.2 s more than the one
			// before.
			List<CharaBehavior> rest = BattleManager.Get().GetMemberList(opponentType(), true, false, true, false);
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			float damage = getBasicSkillAttack(true) * _skillparam1;
			string effName = getAirStrike_MagicEffNameThunderbolt(_attacker._param.effectFlag);
			int num = (_nSkillTargetNum > 0) ? _nSkillTargetNum : 1;
			Vector3 from = _attacker.cachedTransform.position;
			for (int n = 0; n < num && rest.Count > 0; ++n) {
				CharaBehavior next = rest[0];
				for (int i = 1; i < rest.Count; ++i) {
					if ((rest[i].cachedTransform.position - from).sqrMagnitude < (next.cachedTransform.position - from).sqrMagnitude) next = rest[i];
				}
				rest.Remove(next);
				_attacker.StartCoroutine(AirStrike(next, Mathf.FloorToInt(damage), attackFlag, _skillparam3, n * 0.2f, effName, num));
				from = next.cachedTransform.position;
				damage *= _skillparam2;
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：CHARGE_SHOOT。溜めを放すと前方へ弾を撃ち、モーションが終わったら終了
	/// param1:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_CHARGE_SHOOT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			_attacker._isLastNormalAttack = true;
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			// Fires one bullet straight ahead with no second-axis speed. Its push is _skillparam3
			// scaled by the chain rate.
			shootForward(damage, AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag, _skillparam3 * _skillChainRate, 0.0f);
			_bAttack = true;
			_bAttackReq = false;
		}
		if (motionEnd) _bEndReq = true;
	}

	/// <summary>
	/// スキルタイプ：SHOOT_YOYO。行って止まって戻るヨーヨーを投げる
	/// param1:攻撃力 param2:速さ param3:加速度 param4～6:行き・止まり・戻りの攻撃倍率 param8:止まる秒数 param9:当たり直しの間隔
	/// iparam1:投げ直す回数 str1:当たりエフェクト
	/// </summary>
	internal void Exec_SHOOT_YOYO(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			// Only the direction (sign, 0) is given as the velocity. The speed and acceleration
			// come from _skillparam2 and _skillparam3 inside BulletYoYo.
			float sign = (_type == eCharaType.PLAYER) ? -1.0f : 1.0f;
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			GameObject root = new GameObject("bullet");
			root.transform.parent = BattleManager.Get().Group_Bullet;
			string name = BattleEffectManager.CheckOverrideEffectName(BattleEffectManager.Get().getBulletName_ShootNormal(_attacker._param), this.str0);
			BulletYoYo yoyo = root.AddComponent<BulletYoYo>();
			yoyo.Initialize(BattleEffectManager.Get().CreateEffectObject(name), _attacker, _type, new Vector2(sign, 0.0f), damage, attackFlag, 0.0f, eDamageType.Skill,
				_skillparam2, _skillparam3, this.str1, _skillparam4, _skillparam5, _skillparam6, _skillparam8, _skillparam9, _iparam1);
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：CHARGE_FRONT。溜めを放すと param0 の矩形(XXYYZZV)の中の相手全員に体当たりし、モーションが終わったら終了
	/// param1:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_CHARGE_FRONT(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			_attacker._isLastNormalAttack = true;
			int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
			// Attacks every opponent inside the rectangle packed in _skillparam0, with the push
			// scaled by the chain rate.
			attackList(findInRectXXYYZZV(opponentType(), (int)_skillparam0), damage, _skillparam3 * _skillChainRate, AttackSkill_AttackFlag(_attacker, skillflag, false) | weaponTypeAttackFlag);
			_bAttack = true;
			_bAttackReq = false;
		}
		if (motionEnd) _bEndReq = true;
	}

	/// <summary>
	/// スキルタイプ：SUPPORT_AREA。param9 の矩形(XXYYZZ)の中の味方を補助する
	/// param1:攻撃倍率 param2:防御倍率 param3:秒数 param4:移動 param5:クリティカル param6:攻撃速度
	/// </summary>
	internal void Exec_SUPPORT_AREA(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			// _skillparam9 is multiplied by 10 to make an XXYYZZV value whose last digit is 0. The
			// friends inside are filtered by job, and their attack and defence rates are scaled by
			// the chain rate.
			List<CharaBehavior> list = findInRectXXYYZZV(_type, (int)_skillparam9 * 10);
			checkJobFlag(ref list, _iparam0);
			for (int i = 0; i < list.Count; ++i) {
				list[i]._charaStatus.SetSupport(_attacker, _skillparam1 * _skillChainRate, _skillparam2 * _skillChainRate, skillflag, 0, _skillparam4, _skillparam5, _skillparam6, 0f, _skillparam3);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：ENCHANT_GUTS。param3 の TARGET_TYPE で選んだ param2 体に根性を付ける(倒れる攻撃を受けても HP の param0 倍で残り、param1 秒無敵)
	/// str0:根性のエフェクト
	/// </summary>
	internal void Exec_ENCHANT_GUTS(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			// The guts HP is floor(hpMax * _skillparam0) with a minimum of 1. For example, hpMax
			// 500 with 0.2 gives 100.
			List<CharaBehavior> list = pickRandom(getTargetFriends(_skillparam3), (int)_skillparam2);
			for (int i = 0; i < list.Count; ++i) {
				list[i]._charaStatus.SetEnchantGuts(Mathf.Max(1, Mathf.FloorToInt(list[i]._param.hpMax * _skillparam0)), _skillparam1, this.str0);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：MAKE_AREA。ダメージを感知するエリアを置く。param3 が0なら自分の1マス前、それ以外はそのマス範囲(param4 が0以外なら端まで)
	/// param0:響かせる割合 param1:置いておく秒数 param2:響く間隔 str0:エリアのエフェクト
	/// </summary>
	internal void Exec_MAKE_AREA(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			// The row is clamped into the field. With _skillparam3 at 0, a single cell one column
			// in front (x - 1) is used, moved past walls. Otherwise each area cell is moved past
			// walls and kept only if the resulting column lies in [0, frontLine). Each kept cell
			// gets an EchoArea with a radius of 0.75.
			int my_z = Mathf.Clamp(_attacker.GroundZ(), 0, GroundManager.groundDepth - 1);
			List<Vector3> cells = new List<Vector3>();
			int create_flag = (int)_skillparam3;
			if (create_flag == 0) {
				cells.Add(GroundManager.GetPos(Exec_MAKE_AREA_sub_PositionAdjust(_attacker.GroundX() - 1, my_z), my_z));
			} else {
				int my_x = Mathf.Clamp(_attacker.GroundX(), 0, GroundManager.groundWidth - 1);
				bool[][] area = makeFieldBitArea(create_flag, my_x, my_z, (int)_skillparam4 != 0);
				for (int z = 0; z < area.Length; ++z) {
					for (int x = 0; x < area[z].Length; ++x) {
						int ax = Exec_MAKE_AREA_sub_PositionAdjust(x, z);
						if (area[z][x] && ax >= 0 && ax < GroundManager.frontLine) cells.Add(GroundManager.GetPos(ax, z));
					}
				}
			}
			for (int i = 0; i < cells.Count; ++i) {
				EchoArea echo = new GameObject("EchoArea").AddComponent<EchoArea>();
				echo.initialize(_attacker, eDamageType.Skill, opponentType(), _skillparam0, cells[i], 0.75f, _skillparam1, _skillparam2, skillflag, skillflag1, _iparam1, this.str0);
				BattleManager.Get().addEchoAreaTransform(echo);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// MAKE_AREA のマスの列 x を、壁のあるマスを避けて前(x の小さい方)へずらす
	/// </summary>
	internal static int Exec_MAKE_AREA_sub_PositionAdjust(int x, int z)
	{
		// Recurses toward smaller x until it finds a column with no wall in row z. With walls at
		// columns 4 and 3, an input of 4 returns 2. The result can go below 0.
		List<Transform> walls = BattleManager.Get().getWallTransform();
		for (int i = 0; i < walls.Count; ++i) {
			Vector3 pos = walls[i].position;
			if (GroundManager.GetGroundX(pos.x) == x && GroundManager.GetGroundZ(pos.z) == z) {
				return Exec_MAKE_AREA_sub_PositionAdjust(x - 1, z);
			}
		}
		return x;
	}

	/// <summary>
	/// スキルタイプ：SHOOT_PRIORITY。まだ param の状態異常になっていない相手を優先して1体に弾を当てる
	/// param1:攻撃力 param3:PUSH力
	/// </summary>
	internal void Exec_SHOOT_PRIORITY(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq)
	{
		// Strikes the first listed opponent that is not yet in the skillflag bad state. If every
		// opponent already has it, the target from GetTargetEnemy is used instead. _bAttack is set
		// even when there is no target.
		if (_bAttack) return;
		if (motionEnd || _bAttackReq) {
			_attacker._isLastNormalAttack = true;
			long attackFlag = AttackSkill_AttackFlag(_attacker, skillflag, true) | weaponTypeAttackFlag;
			List<CharaBehavior> list = BattleManager.Get().GetMemberList(opponentType(), true, false, true, false);
			CharaBehavior target = null;
			for (int i = 0; i < list.Count && target == null; ++i) {
				if (!list[i]._charaStatus.isBadState(skillflag)) target = list[i];
			}
			if (target == null) target = GetTargetEnemy(_attacker);
			if (target != null) {
				int damage = Mathf.FloorToInt(getBasicSkillAttack(true) * _skillparam1);
				_attacker.StartCoroutine(AirStrike(target, damage, attackFlag, _skillparam3, 0f, getAirStrike_ArrowEffName(_attacker._param), 1));
			}
			_bAttack = true;
			_bAttackReq = false;
		}
	}

	/// <summary>
	/// スキルタイプ：REFLECTION_BARRIER。param6 の TARGET_TYPE で選んだ param4 体(本拠地 param5 で絞る)に、受けたデバフを反射するバリアを張る
	/// param0:近距離の反射率 param1:遠距離の反射率 param2:防御倍率 param3:反射回数 param7:反射の間隔
	/// </summary>
	internal void Exec_REFLECTION_BARRIER(bool motionEnd, ref bool _bAttack, ref bool _bAttackReq, ref bool _bEndReq)
	{
		// The friends are filtered in order: by TARGET_TYPE and job in getTargetFriends, then by
		// home through _skillparam5, then reduced to a random _skillparam4 of them. The skill ends
		// on motionEnd.
		if (!_bAttack && (motionEnd || _bAttackReq)) {
			List<CharaBehavior> list = getTargetFriends(_skillparam6);
			checkHome(ref list, (int)_skillparam5);
			list = pickRandom(list, (int)_skillparam4);
			for (int i = 0; i < list.Count; ++i) {
				list[i]._charaStatus.setReflectionGuard(_skillparam0, _skillparam1, _skillparam2, (int)_skillparam3, _skillparam7, skillflag, skillflag1);
			}
			_bAttack = true;
			_bAttackReq = false;
		}
		if (motionEnd) _bEndReq = true;
	}
}
