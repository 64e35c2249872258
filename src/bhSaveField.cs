/*
 * Chases the closest opposing character within 1.8 units on X and on Z whose JumpHeight differs
 * from this one's by at most 1.4. CheckEntry rejects the chase while countering, parachuting,
 * seeing an enemy, under a move request or holding a sub target. It then fills a reusable buffer,
 * scans it and empties it again. Execute follows the target's live position until arrival, the
 * target's death or an enemy coming into view.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 近くのキャラを探して移動する思考
/// </summary>
public class bhSaveField : baseBehavior
{
    private CharaBehavior _atkTarget;
    /// <summary>
    /// Reused by each CheckEntry rather than allocating a list per call.
    /// </summary>
    private List<CharaBehavior> _listMemberListBuf = new List<CharaBehavior>(8);

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="chr"></param>
    public bhSaveField(CharaBehavior chr)
        : base(chr)
    {
        mode = eBehaviorMode.SaveField;
    }

    /// <summary>
    /// ベースの行動状態をクリアする
    /// </summary>
    public override void ClearBaseBehavior()
    {
        _atkTarget = null;
        base.ClearBaseBehavior();
    }

    //--------------------------------------------------------
    // public

    /// <summary>
    /// 実行可能かどうかのチェック
    /// </summary>
    public override bool CheckEntry()
    {
        //反撃中
        if( _chara._isCounterReq ) {
            return false;
        }

        //パラシュート降下中
        if( _chara.isParachuting() ) {
            return false;
        }

        // キャラタイプ
        eCharaType type = ( _chara._type == eCharaType.PLAYER ) ? eCharaType.ENEMY : eCharaType.PLAYER;

        // 視界に敵がいるので中断する
        if( _chara.GetNearEnemy() != null ) {
            return false;
        }

        // 移動命令されて移動完了するまではキャラ入れ替え禁止
        if (_chara._isMoveReq)
        {
            return false;
        }

        // サブ敵キャラが対象である
        if (_chara._enemyTargetSub != null)
        {
            return false;
        }

        // キャラリスト取ってくる
        _listMemberListBuf.Clear();
        _battleManager.GetMemberList(_listMemberListBuf, type, true, true, true, true);
        List<CharaBehavior> friendList = _listMemberListBuf;

        // 対象がいない
        if (friendList.Count == 0) {
            return false;
        }

        // Reset so a target from an earlier check never survives a failed scan.
        _atkTarget = null;
        float sideLength = 1.8f;                // 追撃処理に入る距離
        // Starts at the range limit and shrinks as closer candidates are found.
        float atkTargetDistance = sideLength;   // 追撃対象距離

        Transform thisTrs = _chara.cachedTransform;
        Vector3 thisPos = thisTrs.position;

        float thisJumpHeight = _chara.JumpHeight;

        for( int i = 0; i < friendList.Count; ++i ) {
            CharaBehavior f = friendList[i];

            // パラシュート降下中のキャラクター
            if (f.isParachuting()) continue;

            // 跳躍量
            float friendJumpHeight = f.JumpHeight;
            float diffJumpHeight = thisJumpHeight - friendJumpHeight;

            // Skips characters at too different a height: 2.0 against 0.4 gives 1.6 and is
            // rejected.
            if( diffJumpHeight > 1.4f || diffJumpHeight < -1.4f ) continue;

            Transform targetTrs = f.cachedTransform;
            Vector3 targetPos = targetTrs.position;

            // X方向で近い
            if( Mathf.Abs(thisPos.x - targetPos.x) <= sideLength ) {

                // Z方向で近い
                if( Mathf.Abs(thisPos.z - targetPos.z) <= sideLength ) {

                    // より近い
                    float dist = (thisPos - targetPos).magnitude;
                    // With <=, a later character at an equal distance replaces the earlier one.
                    if (dist <= atkTargetDistance) {
                        atkTargetDistance = dist;
                        _atkTarget = f;
                    }
                }
            }
        }
        // Emptied so the buffer holds no references between calls.
        _listMemberListBuf.Clear();
        if( _atkTarget == null ) {

            // ターゲットがなければ何もせず終了
            return false;
        }


        // 移動処理
        _chara.SetState(eCharaState.Walk);

        return true;
    }

    //--------------------------------------------------------
    /// <summary>
    /// 実行
    /// </summary>
    /// <returns></returns>
    public override bool Execute()
    {
        // 視界に敵が入ったら終了
        if( _chara.GetNearEnemy() != null ) {
            // Execute relies on _atkTarget set by a successful CheckEntry.
            return true;
        }

        //目的地消失
        if (!_atkTarget.IsAlive())
        {
            // A dead target ends the chase and resets the return timer.
            _chara.ResetReturnTime();
            return true;
        }

        //--------------------
        //  移動
        //--------------------
        if (_chara.MoveTo(_atkTarget.cachedTransform.position, false) < 0.02f)
        {
            // Arrival under 0.02f ends the chase without resetting move targets.
            return true;
        }

        return false;
    }
}
