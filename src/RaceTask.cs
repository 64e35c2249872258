/*
 * Plans one racer's run as four equal-distance legs with randomly weighted durations; Update hands
 * the legs one at a time to the racer's RaceMoveCtrl.
 */
using UnityEngine;
using System.Collections.Generic;

//! 走者1人分のレースの走り方。ゴールまでを区間に分け、区間ごとの移動を RaceMoveCtrl に渡す
/*!
各区間の時間は乱数で揺らすが、合計は走者のタイム(_totalTime)になる。
*/
public class RaceTask
{
	const int SectionNum = 4;		//!< 区間の数

	RaceCharacter _racer;
	List<RaceMoveCtrlA> _steps = new List<RaceMoveCtrlA>();
	int _stepIndex;

	public RaceTask(RaceCharacter racer, Vector3 goal)
	{
		_racer = racer;
		Vector3 start = racer._chara.transform.position;
		float[] weight = new float[SectionNum];
		float sum = 0.0f;
		for (int i = 0; i < SectionNum; i++) {
			weight[i] = Random.Range(0.8f, 1.2f);
			sum += weight[i];
		}
		for (int i = 0; i < SectionNum; i++) {
			RaceMoveCtrlA step = new RaceMoveCtrlA(this);
			// Leg i ends at (i+1)/4 of the way, so the last leg ends exactly on goal.
			step._pos = start + (goal - start) * ((i + 1) / (float)SectionNum);
			// Dividing by sum keeps the legs adding up to _totalTime: weights 1.0, 0.8, 1.2 and
			// 1.0 (sum 4.0) with _totalTime 20 give 5, 4, 6 and 5.
			step._moveTime = racer._totalTime * weight[i] / sum;
			step._sp = racer.getMotionSpeed();
			_steps.Add(step);
		}
	}

	//! ゴールしたか
	public bool isGoal
	{
		get { return _stepIndex >= _steps.Count && _racer._chara.moveCtrl.NowMode == RaceMoveCtrl.eMoveMode.kWait; }
	}

	//! 前の区間を走り終えたら次の区間を始める
	public void Update()
	{
		RaceMoveCtrl move = _racer._chara.moveCtrl;
		// A leg starts whenever the mover is not in kMove, so the first call starts leg one at
		// once.
		if (_stepIndex >= _steps.Count || move.NowMode == RaceMoveCtrl.eMoveMode.kMove) {
			return;
		}
		RaceMoveCtrlA step = _steps[_stepIndex++];
		step._bStart = true;
		move.setGoal_(ref step._pos, step._moveTime, step._sp);
	}
}
