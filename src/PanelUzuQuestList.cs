/*
 * Shows the stage list as a vertical UIGrid with one item per master stage, and moves the
 * selection one or more rows at a time. The selected stage is held in
 * DataManager.Uzu.SelectedStageNo and saved to PlayerPrefs on each move. A move tweens the grid by
 * cellHeight per stage and scales the old and new items. The up and down arrows and vertical drags
 * both start moves, and _tweenPlaying blocks further input until TweenMoveFinish tells the parent
 * to resync. BringInStages reveals newly opened stages with staggered delays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelUzuQuestList : MonoBehaviour
{
	//=========================================================================
	[SerializeField]
	private UISprite _selectedFrame;
	[SerializeField]
	private UIGrid _questGrid;
	[SerializeField]
	private TweenPosition _gridTween;
	[SerializeField]
	private GameObject _arrowUp;
	[SerializeField]
	private GameObject _arrowDown;


	//=========================================================================
	private GameObject _parent;

	private UzuMasterData _uzuMaster;
	private List<UzuMasterStage> _masterStageList;

	/// <summary>
	/// List items keyed by stage number; PlayTween and BringInStages read from it without checking
	/// that the key exists.
	/// </summary>
	private Dictionary<int, UzuListItem> _listItemDic;

	private bool _tweenPlaying;

	/// <summary>
	/// Set by OnFingerDragBegin when a drag starts on an allowed collider, and cleared after one
	/// move.
	/// </summary>
	private bool _enableFlick;
	private Vector2 _flickStartPos;


	//=========================================================================
	public bool
	IsTweenPlaying {
		 get {
			 return _tweenPlaying;
		 }
	}


	//=========================================================================
	void
	Awake()
	{
		// Created here, before any Initialize call, so repeated Initialize calls add only stages
		// not yet present.
		_listItemDic = new Dictionary<int, UzuListItem>();

		_tweenPlaying = false;
	}

	//-------------------------------------------------------------------------
	public void
	Initialize(GameObject parent, MapTextureManager mapTexManager,
		  UzuMasterData uzuMaster, int selectedStageNo,
		  UzuUserData userData, UzuUserData newUserData,
		  List<UzuMasterStage> masterStageList)
	{
		_parent = parent;

		_uzuMaster = uzuMaster;
		_masterStageList = masterStageList;

		_enableFlick = false;
		_flickStartPos = Vector2.zero;

		if (_masterStageList != null) {
			foreach (UzuMasterStage masterStage in _masterStageList) {
				// Item names use the stage in three digits, so stage 5 gives
				// UzuListItem_005(Clone).
				if (!_listItemDic.ContainsKey(masterStage.stage)) {
					GameObject listItemObj =
						NGUITools.AddChild(
							_questGrid.gameObject,
							Resources.Load(
								"2D/Prefab/Uzu/UzuListItem")
							as GameObject);
					if (listItemObj != null) {
						listItemObj.name =	"UzuListItem_" +
							masterStage.stage.ToString("D3") + "(Clone)";

						UzuListItem listItem =
							listItemObj.GetComponent<UzuListItem>();
						if (listItem != null) {
							listItem.Initialize(this.gameObject,
								mapTexManager,
								uzuMaster.name, uzuMaster.boss_id,
								masterStage, userData, newUserData);

							UzuListItem.State listItemState =
								 UzuListItem.State.Show;
							// A stage above the previous user's cleared level starts hidden, so
							// BringInStages can reveal it later.
							if (masterStage.cleared_lv >
								userData.cleared_lv) {
								 listItemState =
									 UzuListItem.State.Hide;
							}

							listItem.SetState(listItemState);

							_listItemDic.Add(masterStage.stage, listItem);
						}
					}
				}
			}

			_questGrid.Reposition();
		}
		// The highlight follows the stored selection, not the selectedStageNo argument.
		foreach (KeyValuePair<int, UzuListItem> data in _listItemDic) {
			data.Value.SetSelected(
				data.Key == DataManager.Uzu.SelectedStageNo);
		}
	}

	//-------------------------------------------------------------------------
	public void
	ResetArrowEnable(int selectedStageNo)
	{
		// With no stages or a single stage, neither arrow is shown.
		if ((_masterStageList == null) ||
			(_masterStageList.Count <= 1)) {
			_arrowUp.SetActive(false);
			_arrowDown.SetActive(false);
			return;
		}

		int uzuId = DataManager.Uzu.NowUzuId;
		int uzuScheduleId = DataManager.Uzu.NowUzuScheduleId;

		UzuUserData uzuUser =
			DataManager.Uzu.GetUzuUser(uzuId);
		int stageNoMax =
			DataManager.Uzu.GetSelecteableStageNoMax(uzuId, uzuScheduleId,
				uzuUser);

		UzuMasterContentData masterContent =
			DataManager.Uzu.GetMasterContent(DataManager.Uzu.NowUzuId,
				DataManager.Uzu.NowUzuScheduleId);

		// Up is hidden at the highest selectable stage, and down is hidden at the content's lowest
		// stage.
		bool upEnable =
			(stageNoMax != selectedStageNo);
		bool downEnable =
			(masterContent.GetStageNoMin() != selectedStageNo);

		_arrowUp.SetActive(upEnable);
		_arrowDown.SetActive(downEnable);
	}

	//-------------------------------------------------------------------------
	public void
	SetSelected(int stageNo)
	{
		// Jumps the grid without a tween: with cellHeight 100, stage 3 sets y to 200. The chosen
		// item is scaled to 1.1, every other item to 1.0.
		float posY = _questGrid.cellHeight * (stageNo - 1);
		Vector3 gridPos = _questGrid.transform.localPosition;
		gridPos.y = posY;
		_questGrid.transform.localPosition = gridPos;

		foreach (KeyValuePair<int, UzuListItem> data in _listItemDic) {
			UzuListItem item = data.Value;
			Vector3 itemScale = item.transform.localScale;
			if (data.Key == stageNo) {
				itemScale.x = 1.1f;
				itemScale.y = 1.1f;

				item.SetSelected(true);
			}
			else {
				itemScale.x = 1.0f;
				itemScale.y = 1.0f;

				item.SetSelected(false);
			}
			item.transform.localScale = itemScale;
		}

		ResetArrowEnable(stageNo);
	}

	//-------------------------------------------------------------------------
	void
	OnTapArrow(GameObject obj)
	{
		if (_tweenPlaying) {
			return
				;
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int directionNo = 1;
		// The arrow's object name picks the direction: Scroll_Down moves back one stage, any other
		// name moves forward.
		if (obj.name == "Scroll_Down") {
			directionNo = -1;
		}
		MoveQuestList(directionNo);
	}

	//-------------------------------------------------------------------------
	public void
	MoveQuestByStageNo(int nextStageNo, float moveTime = 0.2f)
	{
		// Jumps straight to a stage, and the tween distance is the difference. Going from 2 to 5
		// moves the grid 3 cells.
		int preStageNo = DataManager.Uzu.SelectedStageNo;

		DataManager.Uzu.SelectedStageNo = nextStageNo;
		int newStageNo = DataManager.Uzu.SelectedStageNo;

		int uzuId = _uzuMaster.uzu_id;
		string wordStageNo = daUzu.GetPlayerPrefsSelectedStageWord(uzuId);
		PlayerPrefs.SetInt(wordStageNo, DataManager.Uzu.SelectedStageNo);

		ResetArrowEnable(DataManager.Uzu.SelectedStageNo);

		PlayTween(newStageNo - preStageNo, preStageNo, newStageNo, moveTime);
	}


	//=========================================================================
	void
	MoveQuestList(int direction, float moveTime = 0.2f)
	{
		int preStageNo = DataManager.Uzu.SelectedStageNo;

		if (direction > 0) {
			// The new number is read back from DataManager instead of being computed here.
			DataManager.Uzu.SelectedStageNo++;
		}
		else {
			DataManager.Uzu.SelectedStageNo--;
		}
		int newStageNo = DataManager.Uzu.SelectedStageNo;

		int uzuId = _uzuMaster.uzu_id;
		string wordStageNo = daUzu.GetPlayerPrefsSelectedStageWord(uzuId);
		PlayerPrefs.SetInt(wordStageNo, DataManager.Uzu.SelectedStageNo);

		ResetArrowEnable(DataManager.Uzu.SelectedStageNo);

		PlayTween(direction, preStageNo, newStageNo, moveTime);
	}

	//-------------------------------------------------------------------------
	void
	PlayTween(int directionNo, int preStageNo, int newStageNo,
		  float moveTime = 0.2f)
	{
		_gridTween.duration = moveTime;
		// The tween starts from the grid's current y and ends cellHeight × directionNo away.
		_gridTween.from.y = _questGrid.transform.localPosition.y;
		_gridTween.to.y = _gridTween.from.y + (_questGrid.cellHeight * directionNo);
		_gridTween.Reset();

		// Both stage numbers must be keys in _listItemDic, or the indexer throws.
		UzuListItem preItem = _listItemDic[preStageNo];
		preItem.SetScaleTween(false);
		UzuListItem newItem = _listItemDic[newStageNo];
		newItem.SetScaleTween(true);

		_gridTween.Play(true);
		preItem.PlayScaleTween(true);
		newItem.PlayScaleTween(true);

		// Cleared in TweenMoveFinish; until then arrows and flicks are ignored.
		_tweenPlaying = true;
	}

	//-------------------------------------------------------------------------
	void
	SelectUzuQuest()
	{
		_parent.SendMessage("SelectUzuQuest");
	}

	//-------------------------------------------------------------------------
	void
	TweenMoveFinish()
	{
		// The parent resyncs both panels to the stored selection through UpdateStageNo.
		_parent.SendMessage("UpdateStageNo");

		_tweenPlaying = false;
	}

	//-------------------------------------------------------------------------
	public void
	SlideNextStage()
	{
		MoveQuestList(1);
	}

	//-------------------------------------------------------------------------
	public void
	BringInStages(List<int> newStageNoList)
	{
		if (newStageNoList == null) {
			 return;
		}

		bool playSound = false;
		int bringInNo = 0;

		// Each stage waits 0.2 s longer than the one before (0, 0.2, 0.4 s for three stages). Only
		// the first one plays the sound effect.
		foreach (int stageNo in newStageNoList) {
			UzuListItem uzuListItem = _listItemDic[stageNo];

			bool bringIn = true;
			bool playSe = false;
			if (!playSound) {
				playSound = true;
				playSe = true;
			}

			uzuListItem.BringIn(bringIn, (bringInNo * 0.2f), playSe);

			bringInNo++;
		}
	}

	//-------------------------------------------------------------------------
	public bool
	IsSomeEffectPlaying()
	{
		foreach (KeyValuePair<int, UzuListItem> data in _listItemDic) {
			UzuListItem item = data.Value;
			if (item.IsEffectPlaying()) {
				return true;
			}
		}

		return false;
	}


	//=========================================================================
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps the handlers from running while
		// the panel is disabled.
		FingerGestures.OnFingerDragBegin +=
						OnFingerDragBegin;

		FingerGestures.OnFingerDragMove +=
						OnFingerDragMove;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -=
						OnFingerDragBegin;

		FingerGestures.OnFingerDragMove -=
						OnFingerDragMove;
	}

	//-------------------------------------------------------------------------
	void OnFingerDragBegin(int fingerIndex,
		Vector2 fingerPos, Vector2 startPos)
	{
		var hit = UICamera.lastHit;

		if (hit.collider == null) {
			_enableFlick = false;
			return;
		}

		string name = hit.collider.name;

		if (hit.collider == null) {
			_enableFlick = false;
			return;
		}

		// A flick may start only on a collider named Null_Button, Scroll_Up or Scroll_Down, or one
		// whose name is null.
		if (name != null &&
			name != "Null_Button" &&
			name != "Scroll_Up" &&
			name != "Scroll_Down") {
			_enableFlick = false;
			return;
		}

		_enableFlick = true;
		_flickStartPos = fingerPos;
	}

	//-------------------------------------------------------------------------
	void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (!_enableFlick) {
			return;
		}

		if (_tweenPlaying) {
			return;
		}

		// The distance is measured from where the drag began, not from the previous frame.
		float deltaY = fingerPos.y - _flickStartPos.y;

		int nowStageNo = DataManager.Uzu.SelectedStageNo;
		int uzuId = DataManager.Uzu.NowUzuId;
		int uzuScheduleId = DataManager.Uzu.NowUzuScheduleId;
		UzuUserData uzuUserData = DataManager.Uzu.GetUzuUser(uzuId);
		int stageNoMax = DataManager.Uzu.GetSelecteableStageNoMax(
			uzuId, uzuScheduleId, uzuUserData);
		UzuMasterContentData content =
			DataManager.Uzu.GetMasterContent(
				DataManager.Uzu.NowUzuId,
				DataManager.Uzu.NowUzuScheduleId);

		// An upward drag is ignored at the lowest stage, and a downward or zero drag is ignored at
		// the highest selectable stage.
		if (content.GetStageNoMin() >= nowStageNo &&
			deltaY > 0) {
			return;
		}

		if (nowStageNo >= stageNoMax &&
			deltaY <= 0) {
			return;
		}

		// The drag must pass 10 units before acting. A downward drag moves to the next stage and
		// an upward drag to the previous one, and only one step is taken per drag.
		if (Mathf.Abs(deltaY) > 10) {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

			int directionNo = 1;
			if (deltaY < 0) {
				directionNo = 1;
			}
			else {
				directionNo = -1;
			}

			MoveQuestList(directionNo);

			_enableFlick = false;
		}
	}
}
