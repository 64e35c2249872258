/*
 * Carries out a move order. The behaviour is entered whenever _isMoveReq is set and the character
 * is not parachuting, and it sets the Walk state. Each frame it steps toward _moveTarget. Once the
 * distance is within 0.02, it clears the order and switches to Wait.
 */
using UnityEngine;

/// <summary>
/// 移動命令(RequestMoveTarget)された場所に移動する行動
/// </summary>
public class bhMoveToTarget : baseBehavior
{
    //コンストラクタ
    public bhMoveToTarget(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.MoveToTarget;
    }

    //--------------------------------------------------------
    // 実行可能かどうかのチェック
    //--------------------------------------------------------
    public override bool CheckEntry()
    {
        //パラシュート降下中
        if (_chara.isParachuting())
        {
            return false;
        }

        // 移動命令が無ければ何もしない
        if (!_chara._isMoveReq)
        {
            return false;
        }

        _chara.SetState(eCharaState.Walk);
        return true;
    }

    //--------------------------------------------------------
    //  実行
    //--------------------------------------------------------
    public override bool Execute()
    {
        // A fallen character ends the behaviour with the order still pending.
        if (!_chara.IsAlive())
        {
            return true;
        }

        // The request is cleared on arrival, so the other move behaviours may enter again.
        if (_chara.MoveTo(_chara._moveTarget, false) < 0.02f)
        {
            _chara._isMoveReq = false;
            _chara.SetState(eCharaState.Wait);
            return true;
        }

        return false;
    }
}
