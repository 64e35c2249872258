using UnityEngine;

/// <summary>
/// 何もすることが無いので待機する行動(優先順の最後に置かれる)
/// </summary>
public class bhWait : baseBehavior
{
    //コンストラクタ
    public bhWait(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.Wait;
    }

    //--------------------------------------------------------
    // 実行可能かどうかのチェック
    //--------------------------------------------------------
    public override bool CheckEntry()
    {
        // Always enters; the wait motion is only started when another state ended, so it is not
        // restarted every frame.
        if (_chara.GetState() != eCharaState.Wait)
        {
            _chara.SetState(eCharaState.Wait);
        }
        return true;
    }

    //--------------------------------------------------------
    //  実行
    //--------------------------------------------------------
    public override bool Execute()
    {
        // One frame at a time, so that every behaviour before this one is checked again next frame.
        return true;
    }
}
