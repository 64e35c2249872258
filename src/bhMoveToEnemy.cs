/*
 * Walks the character toward a foe it was told to aim at, preferring the main target over the sub
 * target and clearing either one that has fallen. CheckEntry declines before the walk time, while
 * parachuting, while a move order is pending, or when the target is already in reach. Otherwise it
 * sets the Walk state. Execute then moves toward the target each frame. It ends when the character
 * or the target falls, or when the target is reached, and in that last case it pins the move and
 * return targets where the character stopped.
 */
using UnityEngine;

/// <summary>
/// 狙う敵(RequestEnemyTarget で指定された相手)の攻撃範囲まで移動する行動
/// </summary>
public class bhMoveToEnemy : baseBehavior
{
    /// <summary>
    /// Chosen in CheckEntry and read by Execute and isReached; set back to null when the target is
    /// already in reach at entry.
    /// </summary>
    CharaBehavior _target;

    //コンストラクタ
    public bhMoveToEnemy(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.MoveToEnemy;
    }

    public override void ClearBaseBehavior()
    {
        // Drops the foe reference before the base clears its own references.
        _target = null;
        base.ClearBaseBehavior();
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

        //パラシュート降下中
        if (_chara.isParachuting())
        {
            return false;
        }

        // 移動命令されて移動完了するまでは動かない
        if (_chara._isMoveReq)
        {
            return false;
        }

        // A fallen target is dropped, so the character goes back to its own choices.
        if (_chara._enemyTarget != null && !_chara._enemyTarget.IsAlive())
        {
            _chara._enemyTarget = null;
        }
        if (_chara._enemyTargetSub != null && !_chara._enemyTargetSub.IsAlive())
        {
            _chara._enemyTargetSub = null;
        }

        _target = (_chara._enemyTarget != null) ? _chara._enemyTarget : _chara._enemyTargetSub;
        if (_target == null)
        {
            return false;
        }

        // 既に攻撃できるなら移動しない
        if (isReached())
        {
            _target = null;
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
        if (!_chara.IsAlive())
        {
            return true;
        }

        //目的地消失
        if (_target == null || !_target.IsAlive())
        {
            _chara.ResetReturnTime();
            return true;
        }

        if (isReached())
        {
            // Both the move and the return targets are set to the current position, so the
            // character halts at the spot where the target came in reach.
            _chara._moveTarget = _chara.cachedTransform.position;
            _chara._returnTarget = _chara.cachedTransform.position;
            return true;
        }

        Vector3 pos = _target.cachedTransform.position;

        // 長距離攻撃タイプならX座標を合わせず、相手のラインの中央に入る
        if (_chara._param.battleType == BATTLE_TYPE.LONG_ATTACK)
        {
            // Keeping its own x means a long-range unit only shifts sideways into the centre of
            // the target's lane.
            pos.x = _chara.cachedTransform.position.x;
            pos.z = GroundManager.GetPosZ(_target.GroundZ());
        }

        _chara.MoveTo(pos, false);
        return false;
    }

    // Long-range units reach the target in the middle of its lane, the others within their
    // attack radius.
    bool isReached()
    {
        if (_chara._param.battleType == BATTLE_TYPE.LONG_ATTACK)
        {
            return Mathf.Abs(_chara.cachedTransform.position.z - GroundManager.GetPosZ(_target.GroundZ())) < 0.02f;
        }
        return _chara.GetNearEnemy(_target, 1.0f) != null;
    }
}
