/*
 * A victory behavior that always accepts entry and never finishes. Execute marks it as in process
 * and returns false on each call, and SetTargetPosition places the character and sets the Win
 * state.
 */
using UnityEngine;

//! 勝利リザルトの振舞い。キャラをリザルトの並び位置(SetTargetPosition)に立たせ、勝ちポーズのまま待たせる
public class exResult : baseBehavior
{
	public exResult(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.exResult;
	}

	//! pos に立たせて勝ちポーズにする(並び位置はフィールドの外なので跳躍の着地補正はかけない)
	public void SetTargetPosition(Vector3 pos)
	{
		_chara.cachedTransform.position = pos;
		_chara.SetState(eCharaState.Win);
	}

	public override bool CheckEntry()
	{
		return true;
	}

	//! 終わらない(リザルトの間ずっと続く)
	public override bool Execute()
	{
		_onProcess = true;
		return false;
	}
}
