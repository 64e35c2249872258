using UnityEngine;

//! 勝利リザルトの振舞い。キャラはリザルトの並び位置(SetTargetPosition)へ跳んで勝ちポーズのまま待つ
public class exResult : baseBehavior
{
	const float JUMP_TIME = 0.5f;	//!< 並び位置までの跳躍時間

	Vector3 _targetPos;
	bool _bJump;

	public exResult(CharaBehavior chr) : base(chr)
	{
		mode = eBehaviorMode.exResult;
	}

	//! pos へ跳ぶ
	public void SetTargetPosition(Vector3 pos)
	{
		_targetPos = pos;
		_bJump = true;
	}

	public override bool CheckEntry()
	{
		return true;
	}

	public override bool Execute()
	{
		_onProcess = true;
		if (_bJump)
		{
			_bJump = false;
			_chara.setJump(JUMP_TIME, 1.5f, ref _targetPos);
			return true;
		}
		if (_chara.GetState() != eCharaState.Win && !_chara.isJump())
		{
			_chara.SetState(eCharaState.Win);
		}
		return true;
	}
}
