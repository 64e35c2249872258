using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Conquest window for picking the stage (expedition count) to go to, or, as StageClear, telling
/// the stage just cleared with its rewards before the pick. Stages run from 1 to one past the
/// furthest reached; the stage in view is kept in PlayerPrefs "ConquestStageNum". The choice goes
/// to the parent as SelectConquestStage(stage) or SelectConquestBack.
/// </summary>
public class PanelConquestStageSelect : MonoBehaviour
{
	public enum eWindowType
	{
		StageSelect = 0,
		StageClear,
		Max,
	}

	public GameObject _nullRoot;
	public UITweener _tweener;
	public UISprite _titleIcon;
	public UILabel _stageNum;
	public UILabel _stageTitle;
	public UILabel _braveCost;
	public UIButton _btnPrev;
	public UIButton _btnNext;
	public GameObject _nullClear;
	public UILabel _clearStageNum;
	public UISprite[] _rewardIcon;
	public UILabel[] _rewardNum;

	private GameObject _parent;
	private MapTextureManager _mapTexManager;
	private eWindowType _type;
	private int _currentStage;
	private int _stageMax;
	private bool _decided;
	private bool _isPlayingTween;
	private bool _destroyOnDismiss;
	private bool _isDone;

	private void Update()
	{
		// The back key acts like the back button.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag()) {
			OnTapBack();
		}
	}

	public void InitWindow(GameObject parent, MapTextureManager mapTexManager, eWindowType type, string titleIconName, List<ItemDetail> rewardItem, int viewMinStageNum)
	{
		_parent = parent;
		_mapTexManager = mapTexManager;
		_type = type;
		_titleIcon.spriteName = titleIconName;
		_stageMax = DataManager.conquest.data.reached_expedition_cnt + 1;

		// The clear window shows the stage cleared and what it gave; both windows then offer the pick.
		_nullClear.SetActive(type == eWindowType.StageClear);
		if (type == eWindowType.StageClear) {
			_clearStageNum.text = "STAGE " + DataManager.conquest.data.expedition_cnt.ToString();
			for (int i = 0; i < _rewardIcon.Length; i++) {
				bool show = rewardItem != null && i < rewardItem.Count && rewardItem[i].val > 0;
				_rewardIcon[i].gameObject.SetActive(show);
				_rewardNum[i].gameObject.SetActive(show);
				if (!show) {
					continue;
				}
				string iconName;
				string itemName;
				ItemTreasureBox.GetIconName(rewardItem[i], out iconName, out itemName);
				_rewardIcon[i].spriteName = iconName;
				_rewardNum[i].text = "×" + rewardItem[i].val.ToString();
			}
			SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
		}
		SetStage(viewMinStageNum);
		BringIn();
	}

	public void BringIn()
	{
		_nullRoot.SetActive(true);
		_tweener.Play(true);
		_isPlayingTween = true;
		_decided = false;
		_isDone = false;
	}

	public void Dismiss()
	{
		_tweener.Play(false);
		_isPlayingTween = true;
		_destroyOnDismiss = true;
	}

	public bool IsDone()
	{
		return _isDone;
	}

	public void setEnableButton(bool flag)
	{
		_decided = !flag;
	}

	public int getCurrentStage()
	{
		return _currentStage;
	}

	public int getCurrentBlockNum()
	{
		return DataManager.conquest.getBlockNum(_currentStage);
	}

	private void SetStage(int stage)
	{
		_currentStage = Mathf.Clamp(stage, 1, _stageMax);
		PlayerPrefs.SetInt("ConquestStageNum", _currentStage);
		_stageNum.text = "STAGE " + _currentStage.ToString();
		ConquestBlockData block = DataManager.conquest.getCurrentBlock(_currentStage);
		_stageTitle.text = (block != null) ? block.title : string.Empty;
		_braveCost.text = (block != null) ? block.occurrence_cnt.ToString() : "-";
		_btnPrev.isEnabled = _currentStage > 1;
		_btnNext.isEnabled = _currentStage < _stageMax;
	}

	private void OnTapPrev()
	{
		if (_decided || _isPlayingTween) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SetStage(_currentStage - 1);
	}

	private void OnTapNext()
	{
		if (_decided || _isPlayingTween) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SetStage(_currentStage + 1);
	}

	private void OnTapDecide()
	{
		if (_decided || _isPlayingTween) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_decided = true;
		_parent.SendMessage("SelectConquestStage", _currentStage);
	}

	private void OnTapBack()
	{
		if (_decided || _isPlayingTween) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_decided = true;
		_parent.SendMessage("SelectConquestBack");
	}

	private void TweenEnd()
	{
		_isPlayingTween = false;
		// The result part ends once the window has come in.
		_isDone = true;
		if (_tweener.direction == AnimationOrTween.Direction.Forward) {
			return;
		}
		if (_destroyOnDismiss) {
			gameObject.SetActive(false);
			_mapTexManager = null;
			NGUITools.Destroy(gameObject);
		}
		else {
			_nullRoot.SetActive(false);
		}
	}
}
