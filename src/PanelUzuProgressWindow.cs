/*
 * Shows a player's progress toward the point rewards of one lap as a gauge. The marker position
 * and the gauge width are both scaled so that the cycle's maximum points map to 588 units.
 * Initialize places one reward marker per reward item through SetRewards and marks each as got or
 * not, using the next reward number for the current points. A gain is animated in three steps:
 * SetAddGaugePoint computes the target and the duration, StartAction sets _playAction, and Update
 * moves the value each frame through SetGaugePointAndItemState. The window opens and closes with a
 * scale tween, and _tweenPlaying blocks Close until TweenScaleFinish clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelUzuProgressWindow : MonoBehaviour
{
	//=========================================================================
	private const float GaugeScaleXMax = 588f;

	//=========================================================================
	[SerializeField]
	private GameObject _backFilter;
	[SerializeField]
	private UIButton _exitButton;
	[SerializeField]
	private TweenScale _windowTweenScale;
	[SerializeField]
	private GameObject _nullStartPosObj;
	[SerializeField]
	private GameObject _nullMiddlePosObj;
	[SerializeField]
	private GameObject _nullLastPosObj;
	[SerializeField]
	private GameObject _nowPointPos;
	[SerializeField]
	private UILabel _nowPointLabel;
	[SerializeField]
	private UISlicedSprite _gauge;
	[SerializeField]
	private UILabel _untilRewardPtLabel;

	//=========================================================================
	private GameObject _parent;
	/// <summary>
	/// Only handed on to each reward marker's Initialize.
	/// </summary>
	private CardResourceManager _resourceManager;
	private UzuMasterData _uzuMaster;
	private UzuMasterPointReward _pointRewards;
	/// <summary>
	/// Reward markers keyed by reward index; key -1 is the start marker at the left end of the
	/// gauge.
	/// </summary>
	private Dictionary<int, UzuRewardPoint> _rewardPointDic;

	/// <summary>
	/// True from the start of an open or close tween until TweenScaleFinish, and Close is ignored
	/// while it is set.
	/// </summary>
	private bool _tweenPlaying;

	/// <summary>
	/// Value at which the running gauge animation starts; Update interpolates from here to
	/// _targetPoint.
	/// </summary>
	private int _startPoint;
	/// <summary>
	/// Last value shown, clamped to the cycle maximum; SetAddGaugePoint adds to it.
	/// </summary>
	private int _nowPoint;
	private int _targetPoint;

	private bool _playAction;
	/// <summary>
	/// Animation length in seconds set by SetAddGaugePoint; _timer counts up toward it.
	/// </summary>
	private float _targetTimer;
	private float _timer;


	//=========================================================================
	public void
	Initialize(GameObject parent, CardResourceManager resourceManager,
		  UzuMasterData uzuMaster, int lap, int point)
	{
		// Setting _parent also lets Update run the gauge animation, which is skipped while _parent
		// is null.
		_parent = parent;

		_resourceManager = resourceManager;

		_uzuMaster = uzuMaster;

		_playAction = false;
		// The exit button stays hidden until BringIn chooses whether to show it.
		_exitButton.cachedGameObject.SetActive(false);

		_pointRewards = uzuMaster.GetOneCyclePointReward(lap);

		UzuMasterPointRewardItem[] rewardList = _pointRewards.reward_list;
		if (rewardList == null) {
			DebugUtils.Assert(false, "報酬データが設定されていません");
			return;
		}

		// Markers are built before the states below are set, because the loop walks the dictionary
		// SetRewards fills.
		SetRewards(rewardList, _pointRewards.GetOneCyclePointMax());

		int nextRewardIndex = _pointRewards.GetNextRewardNo(point);

		// Markers numbered below the next reward have been reached: they show as got and dimmed,
		// and the rest show bright. When the next reward number is -1, every marker falls into the
		// else branch.
		foreach (KeyValuePair<int, UzuRewardPoint> data in _rewardPointDic) {
			 UzuRewardPoint rewardPoint = data.Value;
			 if (nextRewardIndex != -1 &&
				  nextRewardIndex > rewardPoint.No) {
				  rewardPoint.SetGet(true, false);
				  rewardPoint.SetBright(false);
			 }
			 else {
				  rewardPoint.SetGet(false, false);
				  rewardPoint.SetBright(true);
			 }
		}

		_startPoint = point;
		// The int and float points match here, so the gauge starts without any fraction.
		SetGaugePoint(_pointRewards, point, point);
	}

	//-------------------------------------------------------------------------
	public void
	BringIn(bool filter, bool exitFlag, bool tweenPlay)
	{
		_backFilter.SetActive(filter);
		_exitButton.cachedGameObject.SetActive(exitFlag);

		// Both branches end in a forward play; when no tween play is requested,
		// ResetForward(false) runs first.
		if (tweenPlay) {
			_windowTweenScale.Play(true);
			_tweenPlaying = true;
		}
		else {
			_windowTweenScale.ResetForward(false);
			_windowTweenScale.Play(true);
			_tweenPlaying = true;
		}
	}

	//-------------------------------------------------------------------------
	public void
	Close(bool tweenPlay)
	{
		if (_tweenPlaying) {
			return;
		}

		// The cancel sound plays only when a close actually begins, not when the early return
		// above is taken.
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

		if (tweenPlay) {
			_tweenPlaying = true;
			_windowTweenScale.Play(false);
		}
		else {
			_windowTweenScale.ResetForward(true);
			_windowTweenScale.Play(false);
			_tweenPlaying = true;
		}
	}

	//-------------------------------------------------------------------------
	void
	Update()
	{
		// The Android back key closes the window only when the exit button is visible and no tween
		// is running.
		if (SequenceManager.IsAndroidBack()) {
			if (!_tweenPlaying &&
				_exitButton.isActiveAndEnabled) {
				Close(true);
			}
		}

		if (_parent != null) {
			if (_playAction) {
				_timer += Time.deltaTime;

				// Progress runs linearly from 0 toward 1. For example, from 800 to 1000 over 0.6
				// s, at _timer 0.3 the ratio is 0.5 and point is 900.
				float roat = _timer / _targetTimer;
				float actionPoint = (_targetPoint-_startPoint) * roat;

				int point = (int)actionPoint + _startPoint;
				// The int value ends the animation and stops the looped sound once the target is
				// reached, so the last frame shows exactly _targetPoint.
				if (point >= _targetPoint) {
					_playAction = false;

					point = _targetPoint;

					SoundManager.GetSePlayer().Stop("SE_EXP_UP");
				}

				// The float value is kept apart from the truncated int so the gauge and marker
				// move smoothly while the label shows whole points.
				float fPoint = actionPoint + _startPoint;
				if (fPoint >= _targetPoint) {
					fPoint = _targetPoint;
				}

				SetGaugePointAndItemState(
					 _pointRewards, point, fPoint,
					 true, true);
			}
		}
	}

	//-------------------------------------------------------------------------
	void
	SetGaugePoint(UzuMasterPointReward pointRewards,
			int point, float fPoint)
	{
		// The int value is clamped to the maximum for the label and _nowPoint; fPoint is not
		// clamped here.
		int pointMax = pointRewards.GetOneCyclePointMax();

		if (point > pointMax) {
			point = pointMax;
		}

		_nowPoint = point;

		// With pointMax 1000 and fPoint 250, the marker sits at 588 × 250 / 1000 = 147.
		float posX =
			pointMax != 0 ?
				GaugeScaleXMax * fPoint / pointMax :
				0.0f;

		Vector3 nowPointPos = _nowPointPos.transform.localPosition;
		nowPointPos.x = posX;
		_nowPointPos.transform.localPosition = nowPointPos;

		_nowPointLabel.text = point + "pt";

		float lastScale =
			pointMax != 0 ?
				GaugeScaleXMax * fPoint / pointMax :
				0.0f;
		// At zero width the gauge sprite is deactivated rather than scaled to 0, and it is
		// reactivated once the width becomes positive.
		if (lastScale <= 0) {
			if (_gauge.isActiveAndEnabled) {
				_gauge.cachedGameObject.SetActive(false);
			}
		}
		else {
			if (!_gauge.isActiveAndEnabled) {
				_gauge.cachedGameObject.SetActive(true);
			}
			Vector3 scale = _gauge.cachedTransform.localScale;
			scale.x = lastScale;
			_gauge.cachedTransform.localScale = scale;
		}

		// Remaining points to the next reward's border; it shows 0pt when no next reward item
		// exists.
		int nextBorder = 0;
		UzuMasterPointRewardItem rewardItem = pointRewards.GetNextRewardItem(point);
		if (rewardItem != null) {
			nextBorder = rewardItem.border - point;
		}
		_untilRewardPtLabel.text = nextBorder + "pt";
	}

	//-------------------------------------------------------------------------
	public int
	SetAddGaugePoint(UzuMasterPointReward pointRewards, int addPoint)
	{
		// Moves _targetPoint to _nowPoint + addPoint, capped at the cycle maximum, and returns the
		// part that does not fit. With max 1000, now 800 and add 300: target is 1000, remain is
		// 100, and the 200 used gives 0.2 × 3 = 0.6 s, so a full cycle takes 3 s.
		int remain = 0;

		int pointMax = pointRewards.GetOneCyclePointMax();

		int max = pointMax - _nowPoint;

		_targetPoint = _nowPoint + addPoint;

		int addPoint2 = addPoint;

		if (addPoint > max) {
			remain = addPoint - max;
			_targetPoint = pointMax;
			addPoint2 = max;
		}

		float roat = (float)addPoint2 / (float)pointMax;
		_targetTimer  = roat * 3f;
		_timer = 0;

		return remain;
	}

	//-------------------------------------------------------------------------
	public void
	StartAction()
	{
		// Nothing starts unless SetAddGaugePoint produced a positive duration and target.
		if (_targetTimer > 0 &&
			_targetPoint > 0) {
			_playAction = true;

			SoundManager.GetSePlayer().PlaySE("SE_EXP_UP", 1.0f, true);
		}
	}

	//-------------------------------------------------------------------------
	public void
	StopAction()
	{
		_playAction = false;

		SoundManager.GetSePlayer().Stop("SE_EXP_UP");
	}

	//-------------------------------------------------------------------------
	void
	SetGaugePointAndItemState(UzuMasterPointReward pointRewards, int point,
			float fPoint, bool getFlag, bool brightFlag)
	{
		// The gauge is updated first; afterwards markers are re-marked against the point's next
		// reward number, and the second SetGet argument is true here, unlike at setup.
		SetGaugePoint(pointRewards, point, fPoint);

		int nextRewardIndex = _pointRewards.GetNextRewardNo(point);

		foreach (KeyValuePair<int, UzuRewardPoint> ite in _rewardPointDic) {
			var rewardPoint = ite.Value;
			// When no next reward exists (-1), only the marker whose Point equals the cycle
			// maximum is marked as got.
			if (nextRewardIndex != -1) {
				bool regist =
					 nextRewardIndex > rewardPoint.No;
				if (getFlag) {
					rewardPoint.SetGet(regist, true);
				}
				if (brightFlag) {
					rewardPoint.SetBright(!regist);
				}
			}
			else if (rewardPoint.Point ==
				pointRewards.GetOneCyclePointMax()) {
				if (getFlag) {
					rewardPoint.SetGet(true, true);
				}
				if (brightFlag) {
					rewardPoint.SetBright(false);
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	void
	SetRewards(UzuMasterPointRewardItem[] rewardList, int pointMax)
	{
		// rewardList must hold at least one item, because the last element is read without a
		// check.
		int length = rewardList.Length;

		if (_rewardPointDic == null) {
			_rewardPointDic = new Dictionary<int, UzuRewardPoint>();
		}

		GameObject obj = null;
		UzuRewardPoint script = null;

		// The start marker is created only once. Initialize runs only when it was just created,
		// because script is still null otherwise.
		if (!_rewardPointDic.ContainsKey(-1)) {
			obj = NGUITools.AddChild(_nullStartPosObj,
				(Resources.Load("2D/Prefab/Uzu/UzuRewardPoint")
					  as GameObject));

			if (obj != null) {
				obj.name = "UzuRewardPoint_00";
				script = obj.GetComponent<UzuRewardPoint>();
				if (script != null) {
					_rewardPointDic.Add(-1, script);
				}
			}
		}
		if (script != null) {
			script.Initialize(
				_resourceManager
				);
		}

		int index = 0;
		// Middle markers are the items before the last. Each one is placed at x = 588 × border /
		// pointMax, and its name uses index+1 in two digits, so index 0 gives UzuRewardPoint_01.
		for (index = 0; index < length - 1; index++) {
			// Clearing script each pass makes sure only markers created in this pass are
			// initialized.
			script = null;
			UzuMasterPointRewardItem rewardItem = rewardList[index];
			if (!_rewardPointDic.ContainsKey(index)) {
				obj = NGUITools.AddChild(_nullMiddlePosObj,
					(Resources.Load("2D/Prefab/Uzu/UzuRewardPoint")
						  as GameObject));
				if (obj != null) {
					float posX =
						GaugeScaleXMax * rewardItem.border / pointMax;
					Vector3 pos = obj.transform.localPosition;
					pos.x = posX;
					obj.transform.localPosition = pos;

					obj.name = "UzuRewardPoint_" +
						(index + 1).ToString("D2");
					script = obj.GetComponent<UzuRewardPoint>();
					if (script != null) {
						_rewardPointDic.Add(index, script);
					}
				}
			}
			if (script != null) {
				script.Initialize(
					 _resourceManager,
					 index, false,
					 rewardItem.type,
					 rewardItem.id,
					 rewardItem.val,
					 rewardItem.border
					 );
			}
		}

		// The last item goes under _nullLastPosObj with no x offset, and it is initialized with
		// true where middle ones pass false.
		int lastIndex = length - 1;
		script = null;
		UzuMasterPointRewardItem lastRewardItem = rewardList[lastIndex];
		if (!_rewardPointDic.ContainsKey(lastIndex)) {
			obj = NGUITools.AddChild(
				_nullLastPosObj, (Resources.Load(
					 "2D/Prefab/Uzu/UzuRewardPoint") as GameObject));

			if (obj != null) {
				obj.name = "UzuRewardPoint_" +
					(lastIndex + 1).ToString("D2");
				script = obj.GetComponent<UzuRewardPoint>();
				if (script != null) {
					_rewardPointDic.Add(lastIndex, script);
				}
			}
		}
		if (script != null) {
			script.Initialize(
				_resourceManager,
				lastIndex, true,
				lastRewardItem.type,
				lastRewardItem.id, lastRewardItem.val,
				lastRewardItem.border
				);
		}
	}

	//-------------------------------------------------------------------------
	void
	OnTapClose()
	{
		Close(true);
	}

	//-------------------------------------------------------------------------
	void
	TweenScaleFinish()
	{
		// Only the end of a Reverse (closing) tween hides the filter and tells the parent, through
		// RewardWindowCloseFinish, that closing is done.
		if (_windowTweenScale.direction ==
			  AnimationOrTween.Direction.Reverse) {
			_backFilter.SetActive(false);
			_parent.SendMessage("RewardWindowCloseFinish");
		}

		_tweenPlaying = false;
	}

	//-------------------------------------------------------------------------
	public bool
	IsAction()
	{
		return _playAction;
	}

	//-------------------------------------------------------------------------
	public void
	UpdateNewReward(int newLap, int point)
	{
		// Switches the rewards to a new lap. All markers are rebuilt, because SetRewards skips
		// keys already in the dictionary.
		_pointRewards = _uzuMaster.GetOneCyclePointReward(newLap);

		UzuMasterPointRewardItem[] rewardList = _pointRewards.reward_list;
		if (rewardList == null) {
			DebugUtils.Assert(false, "報酬データが設定されていません");
			return;
		}

		ClearReward();
		SetRewards(rewardList, _pointRewards.GetOneCyclePointMax());

		int nextRewardIndex = _pointRewards.GetNextRewardNo(point);

		foreach (KeyValuePair<int, UzuRewardPoint> data in _rewardPointDic) {
			UzuRewardPoint rewardPoint = data.Value;
			if (nextRewardIndex != -1 && nextRewardIndex > rewardPoint.No) {
				rewardPoint.SetGet(true, false);
				rewardPoint.SetBright(false);
			}
			else {
				rewardPoint.SetGet(false, false);
				rewardPoint.SetBright(true);
			}
		}

		// A new lap restarts the base value; _targetPoint is left as it was.
		_startPoint = point;
		SetGaugePoint(_pointRewards, point, point);
		// If an animation is still running, the looped gain sound is started again.
		if (_playAction) {
			SoundManager.GetSePlayer().PlaySE("SE_EXP_UP", 1.0f, true);
		}
	}

	//-------------------------------------------------------------------------
	void ClearReward()
	{
		if (_rewardPointDic != null) {
			foreach (KeyValuePair<int, UzuRewardPoint> data in _rewardPointDic) {
				 // Destroying the marker objects and clearing the dictionary lets SetRewards
				 // create every marker again.
				 NGUITools.Destroy(data.Value.gameObject);
			}
			_rewardPointDic.Clear();
		}
	}
}
