/*
 * Walks a character along its current row to column groundWidth while no enemy is near, stopping
 * as soon as one appears or the point is reached within 0.02.
 */
using UnityEngine;

public class bhMoveToPlayer : baseBehavior
{
    Vector3 _target;

    public bhMoveToPlayer(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.MoveToPlayer;
    }

    public override bool CheckEntry()
    {
        if (_battleManager.GetBattleTime() < _chara._walkTime)
        {
            return false;
        }

        if (_chara.isParachuting())
        {
            return false;
        }

        if (_chara.GetNearEnemy() != null)
        {
            return false;
        }

        if (_chara.GroundX() < GroundManager.groundWidth)
        {
            _target = GroundManager.GetPos(GroundManager.groundWidth , _chara.GroundZ());
            // The same point is stored as both move and return target on the character.
            _chara._moveTarget = _target;
            _chara._returnTarget = _target;

            _chara.SetState(eCharaState.Walk);
            return true;
        }
        return false;
    }

    public override bool Execute()
    {
        if (!_chara.IsAlive())
        {
            return true;
        }

        if (_chara.GetNearEnemy() != null)
        {
            return true;
        }

        // If the state is not Wait and isStatePlaying reports it no longer playing, the character
        // is put back into Walk before moving.
        eCharaState state = _chara.GetState();
        if (state != eCharaState.Wait)
        {
            bool ret = _chara.isStatePlaying(state);
            if (!ret)
            {
                _chara.SetState(eCharaState.Walk);
            }
        }

        if (_chara.MoveTo(_target, false) < 0.02f)
        {
            return true;
        }

        return false;
    }
}
