/*
 * Moves this character sideways to another lane, and only acts when no enemy is in view. If the
 * nearest opposing character ahead in the same lane is SHORT_ATTACK, it hops to a lane from
 * GroundManager.GetRandomLine, at most three times in a row. Otherwise it moves into the lane of
 * the nearest opposing character in its own column, unless that one is SHORT_ATTACK. Execute walks
 * to _moveTarget, clears _isMoveReq and calls CheckEntry again on arrival, so hops can chain.
 * _retryCount is reset by a side move or by Interrupted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 他のレーンに移動する行動
/// </summary>
public class bhMoveWrap : baseBehavior
{
    /// <summary>
    /// Consecutive random hops since the last reset; caps them at three.
    /// </summary>
    private int _retryCount;

    //コンストラクタ
    public bhMoveWrap(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.MoveWrap;

        _retryCount = 0;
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

		// 移動命令されて移動完了するまではキャラ入れ替え禁止
		if( _chara._isMoveReq ) {
            return false;
		}

        if (_chara.GetState() == eCharaState.Attack)
        {
            //ガード中
            return false;
        }

        //視界に敵が表示されていたら抜ける
        if (_chara.GetNearEnemy() != null)
        {
            return false;
        }

        // キャラリスト取ってくる
        List<CharaBehavior> friendList = _battleManager.GetMemberList(
                                        (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER,
                                        true, true, true, true);
        CharaBehavior frontChara = null;    // 前にいるキャラ
        CharaBehavior sideChara  = null;    // 隣にいるキャラ
        float lengthX = 0.0f;
        float lengthZ = 0.0f;
        friendList.ForEach(delegate(CharaBehavior target) {

            if(    _chara.GroundZ() == target.GroundZ()    // 同じ列(Z方向) 
                && _chara.cachedTransform.position.x < target.cachedTransform.position.x ) { // 自分より前(X方向+)

                // 自分に一番近い前列のキャラ
                float length = target.cachedTransform.position.x - _chara.cachedTransform.position.x;

                // Keeps the smallest positive X gap: gaps 4.0 then 2.5 leave frontChara at 2.5.
                if( frontChara == null || length < lengthX || lengthX == 0.0f ) {
                    frontChara = target;
                    lengthX    = length;
                }
            }

            // Column match uses grid X, so characters in this character's own lane are candidates
            // too.
            if(    _chara.GroundX() == target.GroundX() ) {

                // 自分に一番近い隣列(Z方向)のキャラ
                float length = (float)Math.Abs( target.cachedTransform.position.z - _chara.cachedTransform.position.z );

                // A first candidate at zero Z distance sets lengthZ to 0, and no later candidate
                // can then replace it.
                if( sideChara == null || (lengthZ > 0.0f && length < lengthZ) ) {
                    sideChara = target;
                    lengthZ   = length;
                }
            }
        });

        // After three hops without a reset, only the side-lane rule below can still fire.
        if(    frontChara != null                           // 前方にキャラがいる
            && frontChara._param.battleType == BATTLE_TYPE.SHORT_ATTACK // 前方キャラが接近タイプ
		    && _retryCount < 3     ) {

            // ランダムに左右どちらかに行ってみる
            int dir = GroundManager.GetRandomLine(_chara.GroundZ(), 1);
            // Keeps the current X, so only the lane changes.
            _chara._moveTarget = GroundManager.GetPos(_chara.GroundX(), dir);
            _chara.SetState(eCharaState.Walk);

            _retryCount++;
            return true;
        }

        if (    sideChara != null                           // 隣のキャラが存在する
            && sideChara._param.battleType != BATTLE_TYPE.SHORT_ATTACK )    {// 隣のキャラが接近タイプならチェックしない
                
            // Keeps X and takes the side character's lane.
            _chara._moveTarget = GroundManager.GetPos(_chara.GroundX(), sideChara.GroundZ());
            _chara.SetState(eCharaState.Walk);

            // A side move starts a new run of up to three random hops.
            _retryCount = 0;
            return true;
        }

        return false;
    }

    //------------------------------
    // 中断
    //------------------------------
    public override bool Interrupted()
    {
        // An interruption also restarts the hop count.
        _retryCount = 0;

        return true;
    }

    //--------------------------------------------------------
    //  実行
    //--------------------------------------------------------
    public override bool Execute()
    {
        if (!_chara.IsAlive())
        {
            //もう死んでるやん
            return true;
        }

        //--------------------
        //  移動
        //--------------------
        if (    _chara.MoveTo(_chara._moveTarget,false) < 0.02f)
        {
            _chara._moveTarget = _chara.cachedTransform.position;
            _chara._returnTarget = _chara.cachedTransform.position;
            // Cleared before the re-check, because CheckEntry refuses while _isMoveReq is set.
            _chara._isMoveReq = false;

            //移動終了したので再判定
            if( !CheckEntry() )
            {
                // If the re-check succeeds it has already set a new _moveTarget, and false keeps
                // the behavior running.
                return true;
            }
        }

        return false;
    }
}
