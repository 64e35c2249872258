/*
 * Walks this character toward the opposing character with the lowest hp. CheckEntry first rejects
 * the move while walk time has not been reached, while parachuting, while a move request is
 * pending or while attacking. After that, it picks one of three plans. A non-berserk character
 * that is not long-attack heads for the weakest character's cell. A long-attack character only
 * switches to that character's lane and keeps its own X. A berserk character runs along its lane
 * toward X = GroundManager.groundWidth. Execute then drives the walk each call, using m_weakChara
 * and m_ResearchTime carried over from CheckEntry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 弱いキャラがいるレーンに移動する行動_弱い人
/// </summary>
public class bhMoveWeak : baseBehavior
{
    #region memberParams

		/// <summary>
		/// 移動対象の弱いキャラ
		/// </summary>
		private	CharaBehavior m_weakChara					= null;

		/// <summary>
		/// 弱いキャラを再検索するまでの時間
		/// </summary>
		private	float m_ResearchTime						= 0;		// [sec]

    #endregion

    //コンストラクタ
    public bhMoveWeak(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.MoveWeak;
    }

    /// <summary>
    /// ベースの行動状態をクリアする
    /// </summary>
    public override void ClearBaseBehavior()
    {
		m_weakChara							= null;
        base.ClearBaseBehavior();
    }

    #region methods

		//--------------------------------------------------------
        /// <summary>
        /// 弱いキャラを探す
        /// </summary>
        /// <returns></returns>
		private	CharaBehavior	searchWeakChara()
		{
			// weakLife only means something once weakChara is set, so the null check below lets
			// the first eligible character win whatever its hp.
			CharaBehavior 	weakChara	= null;

			// 敵キャラの種類
			eCharaType targetType 		= (_chara._type == eCharaType.PLAYER)?eCharaType.ENEMY:eCharaType.PLAYER;

			List<CharaBehavior> targetList = _battleManager.GetAllCharaList(targetType);
			int weakLife = 0;

			targetList.ForEach(delegate(CharaBehavior chr) {
				if(	chr != null && chr._isActive && chr._isVisible && chr.IsAlive() ) {
					// Strict comparison keeps the earliest of equal-hp characters: for hp 30, 20,
					// 20 the first 20 is kept.
					if( weakChara == null || weakLife > chr._param.hp ) {
						weakChara = chr;
						weakLife  = chr._param.hp;
					}
				}
			});

			// Null when the list has no active, visible, living character.
			return weakChara;
		}


		//--------------------------------------------------------
        // public：
        // 実行可能かどうかのチェック
        //--------------------------------------------------------
        public override bool CheckEntry()
        {
            // 発進できるようになったか
            if (_battleManager.GetBattleTime() < _chara._walkTime)
            {
                return false;
            }

            //パラシュート降下中
            if (_chara.isParachuting())
            {
                return false;
            }

			// 移動命令されて移動完了するまではキャラ入れ替え禁止
			if( _chara._isMoveReq ) {
                return false;
			}

            if (_chara.GetState() == eCharaState.Attack)
            {
                //ガード中
                return false;
            }

			// バーサーカー状態でなければデフォルトのAI処理。
			if( !_chara._berserk ) {

				if( _chara._param.battleType != BATTLE_TYPE.LONG_ATTACK ) {
		            CharaBehavior targetChar = searchWeakChara();
					if( targetChar != null ) {
						m_weakChara = targetChar;
						// Execute counts this down by frame delta, so the first re-search comes
						// after three seconds.
						m_ResearchTime = 3;

						Vector3 targetCharPos = GroundManager.GetPos( m_weakChara.GroundX(), m_weakChara.GroundZ() );
						_chara._moveTarget    = targetCharPos;
						_chara.SetState(eCharaState.Walk);
						return true;
					}
				} else {
					CharaBehavior targetChar = searchWeakChara();
					// Only a different lane triggers a move, and the target keeps this character's
					// own X. That shifts lanes without closing distance, and m_weakChara stays
					// unset on this path.
					if( targetChar != null && targetChar.GroundZ() != _chara.GroundZ()	) {

						Vector3 targetCharPos = GroundManager.GetPos( _chara.GroundX(), targetChar.GroundZ() );
						_chara._moveTarget    = targetCharPos;
						_chara.SetState(eCharaState.Walk);
						return true;
					}
				}
			} else {

				// 狂戦士状態ならこっち。

				// 自身の視野に敵キャラがいれば先にそちらを攻撃するので待つ。
				if (_chara.GetNearEnemy() != null) {
                	return false;
				}

				// Line を走る
				if (_chara.GroundX() < GroundManager.groundWidth) {
					// Sets _returnTarget as well so the character does not turn back to an older
					// spot.
					Vector3 nextTarget =  GroundManager.GetPos( GroundManager.groundWidth, _chara.GroundZ() );
					_chara._moveTarget	  = nextTarget;
					_chara._returnTarget  = nextTarget;
					_chara.SetState(eCharaState.Walk);
					return true;
				}
			}

            // Reached when no target was found, the long-attack target shares the lane, or a
            // berserker is already at or past groundWidth.
            return false;
        }


		//--------------------------------------------------------
        //  実行
        //--------------------------------------------------------
        public override bool Execute()
        {
            // Returning true ends the behavior.
            if (!_chara.IsAlive())
            {
                //もう死んでるやん
                return true;
            }

			if( _chara._param.battleType == BATTLE_TYPE.LONG_ATTACK ) {
		        // Once MoveTo's result is under 0.02f the move counts as done, and both targets
		        // are pinned to the current position so nothing walks on toward the old spot.
		        if (_chara.MoveTo(_chara._moveTarget,false) < 0.02f)
		        {
		            _chara._moveTarget = _chara.cachedTransform.position;
		            _chara._returnTarget = _chara.cachedTransform.position;
		
		            return true;
		        }
			} else {

				// 「弱いキャラを狙う」処理。
				bool bResearch = false;
				m_ResearchTime -= BattleManager.GetDeltaTime();
				if( m_ResearchTime <= 0 ) {
					// 時間が経過したので再検索
					bResearch = true;
				}

				// A lost or dead target forces a search regardless of the timer.
				if( m_weakChara == null || !m_weakChara.IsAlive() ) {
					bResearch = true;
				}

				if( bResearch ) {
		            CharaBehavior newTarget = searchWeakChara();
					// A search returning the same character leaves the timer at or below zero, so
					// the search repeats on every later call until the result changes; a new
					// target restarts it at one second.
					if( newTarget != null && m_weakChara != newTarget ) {
						m_weakChara = newTarget;

						Vector3 targetCharPos = GroundManager.GetPos( m_weakChara.GroundX(), m_weakChara.GroundZ() );
						_chara._moveTarget    = targetCharPos;
						_chara.SetState(eCharaState.Walk);
						m_ResearchTime = 1;
					}
				}

				if( m_weakChara != null ) {
					// Follows the target's live transform rather than the cell stored in
					// _moveTarget, so a moving target is tracked.
					Vector3 targetPos = m_weakChara.cachedTransform.position;
					
		            if (_chara.MoveTo(targetPos,false) < 0.02f)
		            {
		                _chara._moveTarget = _chara.cachedTransform.position;
		                _chara._returnTarget = _chara.cachedTransform.position;
						// Cleared on arrival so the next CheckEntry or search starts fresh.
						m_weakChara		   = null;
		
		                return true;
		            }

				} else {
					// 弱いキャラが見つからなければ終了
					m_weakChara	      = null;
					// Ends when no eligible character remains.
					return true;
				}
			}

            // Keeps running for another frame.
            return false;
        }

    #endregion

}
