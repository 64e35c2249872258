/*
 * Fills and animates a popup showing at most one current daily mission (type 0) and one weekly
 * mission (type 1). Slot 0 of each parallel UI array holds the daily mission and slot 1 the weekly
 * one. Initialize must run first to fill the labels, and BringIn then stores the callback and
 * plays the scale tween forward. While the tween faces forward, an OK tap or the Android back key
 * plays a sound and calls the callback with true. Dismiss plays the tween backward, and
 * TweenEventReceiver destroys the panel only if Dismiss was given true.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PanelMissionInfo : MonoBehaviour {

	public TweenScale _tweener;
	public GameObject _touchBlock;
	public GameObject _nullDaily;
	public GameObject _nullWeekly;
	/// <summary>
	/// Index 0 of each of these arrays is the daily slot and index 1 the weekly slot.
	/// </summary>
	public NGUIColorInheritance[] _colorInherit;
	public GameObject[] _nullProgressBar;
	public GameObject[] _nullClearBar;
	public UISprite[] _baseSprite;
	public UILabel[] _missionTitle;
	public UILabel[] _missionReward;
	public UILabel[] _successNum;
	public Transform[] _progressBar;
	
	private Action<bool> _callback = null;

	private bool _destroy = false;

	/// <summary>
	/// Limit for the title's width, measured as scale.y times the printed width from the font.
	/// </summary>
	private readonly float _maxTitleWidth = 340.0f;
	/// <summary>
	/// Full-length x scale of a progress bar, used when the current count reaches the maximum.
	/// </summary>
	private readonly float _maxProgressScale = 335.0f;
	private readonly string _baseNormal = "mission_buttonPlate_03";
	private readonly string _baseClear = "mission_buttonPlate_04";

	private void Awake() {
		_callback = null;
		_destroy = false;
	}

	private void Update() {
		// for Android Back-Key
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag()) {
			// Acts only after BringIn has stored a callback and while the tween is set forward,
			// meaning the panel is shown or opening.
			if (_callback != null && _tweener.direction == AnimationOrTween.Direction.Forward) {
				OnTapOK();
			}
		}
    }
	
    public void Initialize(List<RepeatMissionDigest> repMission) {
		_nullDaily.SetActive(false);
		_nullWeekly.SetActive(false);

		int missionCount = 0;
		string spriteName = string.Empty;
		string reward = string.Empty;

		for (int i = 0; i < repMission.Count; i++) {
			// Takes the first type-0 mission whose time window contains the server time; the break
			// ignores any later matches.
			if (repMission[i].type != 0) continue;
			if (IsTodaysMission(repMission[i]) == false) continue;

			_nullDaily.SetActive(true);
			_missionTitle[0].text = repMission[i].title;
			
			// A mission whose reward is taken gets a gray plate, the clear bar and no reward text;
			// any other status shows progress and the reward.
			if (repMission[i].status == MissionStatus.GotReward) {
				_colorInherit[0].enabled = true;
				_nullProgressBar[0].SetActive(false);
				_nullClearBar[0].SetActive(true);
				_missionReward[0].text = string.Empty;
				_baseSprite[0].color = Color.gray;
			} else {
				_colorInherit[0].enabled = false;
				SetProgressBar(0, repMission[i].cur_num, repMission[i].max_num);
				ItemTreasureBox.GetIconName(repMission[i].reward, out spriteName, out reward);
				_missionReward[0].text = "報酬：" + NGUIFontColorTag.red + reward + "[-] x " + repMission[i].reward.val;
				_baseSprite[0].color = Color.white;
			}

			// Only Challenge uses the normal plate; every other status, including GotReward, uses
			// the clear plate.
			if (repMission[i].status == MissionStatus.Challenge) {
				_baseSprite[0].spriteName = _baseNormal;
			} else {
				_baseSprite[0].spriteName = _baseClear;
			}

			missionCount++;
			break;
		}

		for (int i = 0; i < repMission.Count; i++) {
			if (repMission[i].type != 1) continue;
			if (IsTodaysMission(repMission[i]) == false) continue;

			_nullWeekly.SetActive(true);
			_missionTitle[1].text = repMission[i].title;
			if (repMission[i].status == MissionStatus.GotReward) {
				_colorInherit[1].enabled = true;
				_nullProgressBar[1].SetActive(false);
				_nullClearBar[1].SetActive(true);
				_missionReward[1].text = string.Empty;
				_baseSprite[1].color = Color.gray;
			} else {
				_colorInherit[1].enabled = false;
				SetProgressBar(1, repMission[i].cur_num, repMission[i].max_num);
				ItemTreasureBox.GetIconName(repMission[i].reward, out spriteName, out reward);
				_missionReward[1].text = "報酬：" + NGUIFontColorTag.red + reward + "[-] x " + repMission[i].reward.val;
				_baseSprite[1].color = Color.white;
			}

			if (repMission[i].status == MissionStatus.Challenge) {
				_baseSprite[1].spriteName = _baseNormal;
			} else {
				_baseSprite[1].spriteName = _baseClear;
			}

			missionCount++;
			break;
		}

		// With neither slot filled, the titles are left unscaled.
		if (missionCount == 0) return;

		// Reduce Title if too wide
		for (int i = 0; i < _missionTitle.Length; i++) {
			if (_missionTitle[i].text.Length <= 0) continue;

			// Squeezes only x. For example, with scale.y 1 and a printed width of 425, width 425
			// exceeds 340, so scale.x becomes 340/425 = 0.8; shorter titles get x reset to y.
			Vector2 size = _missionTitle[i].font.CalculatePrintedSize(_missionTitle[i].text, true, UIFont.SymbolStyle.None);
			Vector3 scale = _missionTitle[i].cachedTransform.localScale;
			float width = scale.y * size.x;
			if (width > _maxTitleWidth) {
				scale.x = scale.y * (_maxTitleWidth / width);
			} else {
				scale.x = scale.y;
			}
			_missionTitle[i].cachedTransform.localScale = scale;
		}
	}

	public void BringIn(Action<bool> callback) {
		_callback = callback;
		_tweener.ResetForward();
		_tweener.Play(true);
	}

	/// <summary>
	/// Hides the touch block and reverses the tween; the destroy flag is read later by
	/// TweenEventReceiver.
	/// </summary>
	public void Dismiss(bool destroy) {
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		_destroy = destroy;
	}

	private void SetProgressBar(int idx, int curNum, int maxNum) {
		_nullProgressBar[idx].SetActive(true);
		_nullClearBar[idx].SetActive(false);

		int cur_num = curNum;
		// The label clamps the shown count to the maximum, so 7 of 5 reads 5/5. The bar's scale
		// uses the unclamped value.
		if (cur_num > maxNum) cur_num = maxNum;
		_successNum[idx].text = "達成度：" + cur_num + "/" + maxNum;

		// A count of zero hides the bar entirely rather than drawing a zero-width bar.
		if (curNum == 0) {
			_progressBar[idx].gameObject.SetActive(false);
			return;
		} else {
			_progressBar[idx].gameObject.SetActive(true);
		}
		
		Vector3 scale = _progressBar[0].localScale;

		// Checked before dividing, so a maximum of 0 with a positive count gives a full bar. For
		// example, 3 of 4 gives 335 * 0.75 = 251.25.
		if (curNum >= maxNum) {
			scale.x = _maxProgressScale;
		} else {
			scale.x = _maxProgressScale * ((float)curNum / (float)maxNum);
		}
		
		_progressBar[idx].localScale = scale;		
	}
	
	private bool IsTodaysMission(RepeatMissionDigest mission) {
		int serverTime = DataManager.getServerTime();
		// The window is half-open: a mission is current from start_time up to but not including
		// end_time.
		if (mission.start_time <= serverTime && mission.end_time > serverTime) {
			return true;
		} else {
			return false;
		}
	}

	private void OnTapOK() {
		if (_tweener.direction == AnimationOrTween.Direction.Forward) {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_callback(true);
		}
	}

	/// <summary>
	/// Destroys the panel only when Dismiss(true) was called and the tween runs in reverse. The
	/// object is deactivated before NGUITools.Destroy.
	/// </summary>
	private  void TweenEventReceiver() {
		if (_destroy != true) return;
		if (_tweener.direction != AnimationOrTween.Direction.Forward) {
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}
}
