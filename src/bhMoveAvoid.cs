using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 相手の少ないレーンを選んで前進する行動(相手を避けて進む)
/// </summary>
public class bhMoveAvoid : bhMoveToPlayer
{
    Vector3 _target;

    //コンストラクタ
    public bhMoveAvoid(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.MoveAvoid;
    }

    //--------------------------------------------------------
    // 実行可能かどうかのチェック
    //--------------------------------------------------------
    public override bool CheckEntry()
    {
        // 前進と同じ時(発進できる、降下中でない、視界に敵がいない、奥の端に着いていない)に歩き出し、
        // 向かうレーンだけを選び直す
        if (!base.CheckEntry())
        {
            return false;
        }

        // Counts the opponents ahead on each lane: at greater X for ENEMY units, at lesser X for
        // players.
        int[] count = new int[GroundManager.groundDepth];
        int myGX = _chara.GroundX();
        int myLine = _chara.GroundZ();
        eCharaType type = (_chara._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
        List<CharaBehavior> list = _battleManager.GetMemberList(type, true, true, true, true);
        for (int i = 0; i < list.Count; i++)
        {
            int gx = list[i].GroundX();
            int gz = list[i].GroundZ();
            bool ahead = (_chara._type == eCharaType.ENEMY) ? gx >= myGX : gx <= myGX;
            if (ahead && gz >= 0 && gz < count.Length)
            {
                count[gz]++;
            }
        }

        // The emptiest lane wins; on a tie the nearer lane, so the unit keeps its own lane when
        // nothing is gained.
        int line = myLine;
        for (int z = 0; z < count.Length; z++)
        {
            if (count[z] < count[line] || (count[z] == count[line] && Mathf.Abs(z - myLine) < Mathf.Abs(line - myLine)))
            {
                line = z;
            }
        }

        _target = GroundManager.GetPos(GroundManager.groundWidth, line);
        _chara._moveTarget = _target;
        _chara._returnTarget = _target;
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

        // 近くで敵が見えたら攻撃
        if (_chara.GetNearEnemy() != null)
        {
            return true;
        }

        // The unit first steps sideways into the lane, then heads for the far edge of it.
        Vector3 myPos = _chara.cachedTransform.position;
        if (Mathf.Abs(myPos.z - _target.z) > 0.02f)
        {
            _chara.MoveTo(new Vector3(myPos.x, 0f, _target.z), false);
            return false;
        }

        if (_chara.MoveTo(_target, false) < 0.02f)
        {
            return true;
        }
        return false;
    }
}
