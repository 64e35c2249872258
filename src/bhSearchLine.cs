/*
 * Finds a lane holding opposing characters for a character whose own lane has none. Every active,
 * visible, living opposing character is counted into its lane, and any lane where another
 * character not of that type stands in this character's grid X is marked blocked. A candidate lane
 * from GroundManager.GetRandomLine is taken only if it holds opponents and is not blocked. The
 * move sets _isMoveReq, which makes this and the other lane behaviors refuse entry until Execute
 * arrives and clears it. A berserker instead runs along its lane toward X = groundWidth.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 自身が使いやすいライン(自分の後ろに人がいないFreeなレーン)に移動する行動
/// </summary>
public class bhSearchLine : baseBehavior
{
    //コンストラクタ
    public bhSearchLine(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.SearchLine;
    }

    //--------------------------------------------------------
    // 実行可能かどうかのチェック
    //--------------------------------------------------------
    public override bool CheckEntry()
    {
        // 発進できるようになったか
        if (_battleManager.GetBattleTime() < _chara._walkTime)
        {
            return false;
        }

        // 反撃中
        if (_chara._isCounterReq)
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
	        // Both arrays are indexed by GroundZ, so lanes must lie in 0 to groundDepth - 1.
	        int[] freeLinesZ = new int[GroundManager.groundDepth];
	        bool[] ngLinesZ = new bool[GroundManager.groundDepth];       // 自分がX列に行けないならtrue

	        int  currentLineX = _chara.GroundX();
	        int  currentLineZ = _chara.GroundZ();

	        eCharaType findType = (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
	        List<CharaBehavior> list = _battleManager.GetAllCharaList();
	        list.ForEach(delegate(CharaBehavior chr) {
	            if (chr._type == findType)
	            {
	                if (chr._isActive && chr._isVisible && chr.IsAlive())
	                {
	                    freeLinesZ[chr.GroundZ()]++;
	                }
	            }
	            else
	            {
	                //自分自身
	                if (_chara == chr) return;

	                // Only characters in this character's own column block a lane.
	                if (chr.GroundX() == currentLineX)
	                {
	                    ngLinesZ[chr.GroundZ()] = true;
	                }
	            }
	        });

	        // Opponents in the current lane mean no move is needed.
	        if (currentLineZ < GroundManager.groundDepth && freeLinesZ[currentLineZ] > 0)
	        {
	            return false;
	        }

	        // 空いているレーンに向かう
	        int dir = GroundManager.GetRandomLine(currentLineZ, 2);
	        // A failed pick just returns false, and a later check may draw another lane. With
	        // counts {0, 2, 1}, lane 0 current and lane 1 drawn and unblocked, the character moves
	        // to lane 1.
	        if (freeLinesZ[dir] != 0 && !ngLinesZ[dir])
	        {
	            _chara._moveTarget = GroundManager.GetPos(_chara.GroundX(), dir);
	            _chara.SetState(eCharaState.Walk);

				// Blocks other move behaviors until Execute clears it on arrival.
				_chara._isMoveReq    = true;

	            return true;
	        }
		} else {

			// 狂戦士状態ならこっち。
			// いったん右端に全力ダッシュ。

			// 自身の視野に敵キャラがいれば先にそちらを攻撃するので待つ。
			if (_chara.GetNearEnemy() != null) {
            	return false;
			}

			// Line を走る
			if (_chara.GroundX() < GroundManager.groundWidth) {
				Vector3 nextTarget =  GroundManager.GetPos( GroundManager.groundWidth, _chara.GroundZ() );
				_chara._moveTarget	  = nextTarget;
				// Also set as _returnTarget so the character does not turn back.
				_chara._returnTarget  = nextTarget;
				_chara.SetState(eCharaState.Walk);
				return true;
			}
		}

        return false;
    }

    //--------------------------------------------------------
    //  実行
    //--------------------------------------------------------
    public override bool Execute()
    {
        //--------------------
        //  移動
        //--------------------
        if( _chara.MoveTo(_chara._moveTarget,false) < 0.02f)
        {
            _chara._moveTarget = _chara.cachedTransform.position;
            _chara._returnTarget = _chara.cachedTransform.position;
            // Releases the move lock set in CheckEntry.
            _chara._isMoveReq = false;
            return true;
        }

        return false;
    }

}
