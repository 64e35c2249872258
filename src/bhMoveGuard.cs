/*
 * Moves a character toward the nearest opponent standing left of the territory column groundWidth
 * - playerAreaWidth, or, when berserk, walks it along its row to column groundWidth. CheckEntry
 * chooses the target or destination and sets Walk. Execute chases until the target is cleared,
 * crosses the line, or MoveTo returns under 1.4, or for berserk until arrival.
 */
using UnityEngine;
using System.Collections.Generic;

public class bhMoveGuard : baseBehavior
{
    CharaBehavior _target;

    public bhMoveGuard(CharaBehavior chr)
        : base(chr)
    {
        mode = eBehaviorMode.MoveGuard;
    }

    public override void ClearBaseBehavior()
    {
        // Drops the chased reference before the base clearing runs.
        _target = null;

        base.ClearBaseBehavior();
    }
    public override bool CheckEntry()
    {
        if (_battleManager.GetBattleTime() < _chara._walkTime)
        {
            return false;
        }

        if ( _chara.isParachuting() )
        {
            return false; 
        }


        if (_chara.GetNearEnemy() != null )
        {
            return false;
        }

        if (!_chara._berserk)
        {
            _target = null;
            float metric = 0f;

            // Opponents whose column is below this value count as intruders; the nearest by
            // squared distance becomes _target, and the null check lets the first one replace the
            // zero starting metric.
            int territoryX = GroundManager.groundWidth - GroundManager.playerAreaWidth;

            eCharaType type = _chara._type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER;
            List<CharaBehavior> list = _battleManager.GetMemberList(type, true, true, true, true);
            
            
            for (int i = 0; i < list.Count; i++ )
            {
                CharaBehavior charaBehavior = list[i];

                int gx = charaBehavior.GroundX();
                if (gx < territoryX)
                {
                    float sqrMagnitude = (_chara.cachedTransform.position - charaBehavior.cachedTransform.position).sqrMagnitude;
                    if (_target == null || sqrMagnitude < metric)
                    {
                        _target = charaBehavior;
                        metric = sqrMagnitude;
                    }
                }
            }

            if (_target != null)
            {
                _chara.SetState(eCharaState.Walk);
                return true;
            }
        }
        else
        {
            // Berserk path: stores the row's far-edge point as both move and return target, which
            // Execute reads back.
            if (_chara.GroundX() < GroundManager.groundWidth)
            {
                Vector3 target = GroundManager.GetPos(GroundManager.groundWidth , _chara.GroundZ());
                _chara._moveTarget = target;
                _chara._returnTarget = target;

                _chara.SetState(eCharaState.Walk);
                return true;
            }
        }

        return false;
    }

    public override bool Execute()
    {
        if (!_chara.IsAlive())
        {
            return true;
        }
        if (!_chara._berserk)
        {
            // The chase ends once the target is missing or has reached the territory column or
            // beyond.
            int territoryX = GroundManager.groundWidth - GroundManager.playerAreaWidth;

            if (_target == null || _target.GroundX() >= territoryX)
            {
                return true;
            }

            Vector3 _pos = _target.cachedTransform.position;
            BATTLE_TYPE type = _chara._param.battleType;

            // 長距離攻撃タイプならX座標を合わせない
            if (type == BATTLE_TYPE.LONG_ATTACK)
            {
                _pos.x = _chara.cachedTransform.position.x;
            }

            if (_chara.MoveTo(_pos, false) < 1.4f)
            {
                return true;
            }
        }
        else
        {
            // On arrival, move and return targets are reset to the current position and _isMoveReq
            // is cleared.
            if (_chara.MoveTo(_chara._moveTarget, false) < 0.02f)
            {
                _chara._moveTarget = _chara.cachedTransform.position;
                _chara._returnTarget = _chara.cachedTransform.position;
                _chara._isMoveReq = false;
                return true;
            }
        }
        return false;
    }

}
