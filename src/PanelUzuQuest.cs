/*
 * Runs the stage select screen and plays the stage-unlock sequence after a result. One Initialize
 * overload takes a result: it records which stages match the new cleared level and starts with the
 * previous user's state. The other takes the current user only and goes straight to Wait in
 * Update. Update steps a timed state machine: it waits for the screen transition, slides the list
 * to the next stage, brings in the new stages, then shows a banner effect. Touch on the parent is
 * disabled for the whole sequence. The class also relays SendMessage calls between its two child
 * panels and the parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelUzuQuest : MonoBehaviour
{
	 //=========================================================================
	 private enum State {
		 None,
		 Init,
		 WaitFade,
		 WaitFadeInterval,
		 QuestMove,
		 QuestMoveInterval,
		 BringIn,
		 BringInInterval,
		 Wait
	 }

	 //=========================================================================
	 [SerializeField]
	 private GameObject _nullStageBar;
	 [SerializeField]
	 private GameObject _nullQuestList;
	 [SerializeField]
	 private GameObject _nullStageOpenEffect;

	 //=========================================================================
	 State _state;

	 private GameObject _parent;

	 private MapTextureManager _mapTexManager;

	 private UzuMasterData _uzuMaster;
	 private List<UzuMasterStage> _masterStageList;

	 private int _selectedStageNo;

	 private UzuUserData _preUzuUser;
	 private UzuUserData _nowUzuUser;

	 /// <summary>
	 /// Stage numbers whose cleared_lv equals the new user's cleared_lv; these are brought in
	 /// during the sequence.
	 /// </summary>
	 private List<int> _newStageNoList;

	 //=========================================================================
	 private PanelUzuStageBar _uzuStageBar;
	 private PanelUzuQuestList _uzuQuestList;
	 private UzuNewStageNotice _stageOpenEffect;

	 /// <summary>
	 /// Countdown in seconds used by the Interval and BringIn states.
	 /// </summary>
	 private float _timingTimer;


	 //=========================================================================
	 public void
	 Initialize(GameObject parent, MapTextureManager mapTexManager,
		   UzuMasterData uzuMaster, int selectedStageNo,
		   UzuResultInfo uzuResultInfo,
		   List<UzuMasterStage> masterStageList)
	 {
		 _parent = parent;

		 _mapTexManager = mapTexManager;

		 _uzuMaster = uzuMaster;

		 _preUzuUser = uzuResultInfo.PreResultUzuUser;
		 _nowUzuUser = uzuResultInfo.NewResultUzuUser;

		 // Built only by this overload; the user-only path never reaches the states that use it.
		 _newStageNoList = new List<int>();
		 foreach (UzuMasterStage masterStage in masterStageList) {
			 if (_nowUzuUser.cleared_lv == masterStage.cleared_lv) {
				 _newStageNoList.Add(masterStage.stage);
			 }
		 }

		 _selectedStageNo = selectedStageNo;
		 _masterStageList = masterStageList;

		 // Panels are created on the next Update, not here.
		 _state = State.Init;
	 }

	 //-------------------------------------------------------------------------
	 public void
	 Initialize(GameObject parent, MapTextureManager mapTexManager,
		   UzuMasterData uzuMaster, int selectedStageNo,
		   UzuUserData userData,
		   List<UzuMasterStage> masterStageList)
	 {
		 _parent = parent;

		 _mapTexManager = mapTexManager;

		 _uzuMaster = uzuMaster;

		 _preUzuUser = null;
		 _nowUzuUser = userData;

		 _selectedStageNo = selectedStageNo;
		 _masterStageList = masterStageList;

		 _state = State.Init;
	 }

	 //=========================================================================
	 void
	 Update()
	 {
		 switch (_state) {
		 case State.None:
			 break;

		 case State.Init:
			 // A previous user means a result is shown: panels start from the old state and touch
			 // stays off until BringInInterval ends.
			 if (_preUzuUser != null) {
				 _parent.SendMessage("SetAllTouchEnable", false);
				 CreatePanels(_preUzuUser, _nowUzuUser);
				 _state = State.WaitFade;
			 }
			 else {
				 CreatePanels(_nowUzuUser, _nowUzuUser);
				 _state = State.Wait;
			 }
			 break;

		 case State.WaitFade:
			 // The sequence does not start until the loading transition reports Max.
			 if (SequenceManager.GetTransitionState()
				   == LoadingTransition.TransitionState.Max) {
				 _timingTimer = 0.2f;
				 _state = State.WaitFadeInterval;
			 }
			 break;

		 case State.WaitFadeInterval:
			 _timingTimer -= Time.deltaTime;
			 if (_timingTimer <= 0) {
				 // Moves the list one stage forward and starts the stage bar's open effect for the
				 // selected stage.
				 _uzuQuestList.SlideNextStage();

				 int uzuId = DataManager.Uzu.NowUzuId;
				 int uzuScheduleId = DataManager.Uzu.NowUzuScheduleId;
				 int masterStageId =
					 DataManager.Uzu.GetMasterStageId(uzuId, uzuScheduleId);

				 UzuStageLv stageLv = DataManager.Uzu.GetStageLv(
					 masterStageId, DataManager.Uzu.SelectedStageNo);

				 _uzuStageBar.ShowOpenEffect(masterStageId, stageLv);

				 _state = State.QuestMove;
			 }
			 break;

		 case State.QuestMove:
			 if (!_uzuQuestList.IsTweenPlaying) {
				 _timingTimer = 0.2f;
				 _state = State.QuestMoveInterval;
			 }
			 break;

		 case State.QuestMoveInterval:
			 _timingTimer -= Time.deltaTime;
			 if (_timingTimer <= 0) {
				 {
					 int uzuId = DataManager.Uzu.NowUzuId;
					 int uzuScheduleId = DataManager.Uzu.NowUzuScheduleId;
					 int masterStageId =
						 DataManager.Uzu.GetMasterStageId(uzuId,	uzuScheduleId);

					 int stageNo = DataManager.Uzu.SelectedStageNo;
					 // Boss stages get a longer wait (1.2 s instead of 0.7 s) before the banner
					 // appears.
					 if (DataManager.Uzu.IsBoss(masterStageId, stageNo)) {
						_timingTimer = 1.2f;
					 }
					 else {
						 _timingTimer = 0.7f;
					 }
				 }

				 // New stages start their staggered bring-in now; the BringIn state only waits out
				 // the timer.
				 _uzuQuestList.BringInStages(_newStageNoList);

				_state = State.BringIn;
			 }
			 break;

		 case State.BringIn:
			 _timingTimer -= Time.deltaTime;
			 if (_timingTimer <= 0) {
				 ShowStageOpenBandEffect();

				 _timingTimer = 0.5f;

				 _state = State.BringInInterval;
			 }
			 break;

		 case State.BringInInterval:
			 _timingTimer -= Time.deltaTime;
			 // Touch is restored only after the timer has run out and CallFinishStageOpenEffect
			 // has cleared _stageOpenEffect.
			 if (_timingTimer <= 0 && _stageOpenEffect == null) {
				 _parent.SendMessage("SetAllTouchEnable", true);
				 _state = State.Wait;
			 }
			 break;

		 case State.Wait:
			break;
		 }
	 }

	 //-------------------------------------------------------------------------
	 void
	 CreatePanels(UzuUserData uzuUser, UzuUserData newUzuUser)
	 {
		 // Each panel is created once and then reinitialized on every call. It receives this
		 // object as its parent, so its messages arrive here.
		 if (_uzuStageBar == null) {
			 GameObject panelStageBar =
				 NGUITools.AddChild(
					 _nullStageBar,
					 Resources.Load(
						 "2D/Prefab/Uzu/Panel_UzuStageBar")
					 as GameObject);
			 if (panelStageBar != null) {
				 _uzuStageBar =
					 panelStageBar.GetComponent<PanelUzuStageBar>();
			 }
		 }
		 if (_uzuStageBar != null) {
			 _uzuStageBar.Initialize(this.gameObject,
					 _masterStageList, uzuUser);
			 _uzuStageBar.SetSelected(_selectedStageNo);
		 }

		 if (_uzuQuestList == null) {
			 GameObject panelQuestList =
				 NGUITools.AddChild(
					 _nullQuestList, Resources.Load(
						 "2D/Prefab/Uzu/Panel_UzuQuestList")
					 as GameObject);
			 if (panelQuestList != null) {
				 _uzuQuestList =
					 panelQuestList.GetComponent<PanelUzuQuestList>();
			 }
		 }
		 if (_uzuQuestList != null) {
			 // The list gets both users so its items can tell what changed between them.
			 _uzuQuestList.Initialize(this.gameObject, _mapTexManager,
					   _uzuMaster, _selectedStageNo,
					   uzuUser, newUzuUser, _masterStageList);
			 _uzuQuestList.SetSelected(_selectedStageNo);
		 }
	 }

	 //-------------------------------------------------------------------------
	 public void
	 SetSelectedStageNo(int stageNo)
	 {
		 if (_uzuStageBar != null) {
			 _uzuStageBar.SetSelected(stageNo);
		 }

		 if (_uzuQuestList != null) {
			 _uzuQuestList.SetSelected(stageNo);
		 }
	 }

	 //-------------------------------------------------------------------------
	 void
	 UpdateStageNo()
	 {
		 // Called by the list through SendMessage when a move tween ends; it syncs both panels to
		 // the stored selection.
		 SetSelectedStageNo(DataManager.Uzu.SelectedStageNo);
	 }

	 //-------------------------------------------------------------------------
	 void
	 SelectUzuQuest()
	 {
		 // Forwards the list's selection message to the parent.
		 _parent.SendMessage("SelectUzuQuest");
	 }

	 //-------------------------------------------------------------------------
	 void
	 SelectStageLv(int stageNo)
	 {
		 _uzuQuestList.MoveQuestByStageNo(stageNo);
	 }

	 //-------------------------------------------------------------------------
	 void
	 ShowStageOpenBandEffect()
	 {
		// The effect reports its end by calling CallFinishStageOpenEffect on this object.
		if (_stageOpenEffect == null) {
			 GameObject effecObj =
				 NGUITools.AddChild(
					 _nullStageOpenEffect,
					 Resources.Load(
						 "2D/Prefab/Uzu/UzuNewStageNotice")
					 as GameObject);
			 _stageOpenEffect = effecObj.GetComponent<UzuNewStageNotice>();
		 }
		 if (_stageOpenEffect != null) {
			 _stageOpenEffect.Initialize(this.gameObject,
				 "CallFinishStageOpenEffect");

			 _stageOpenEffect.Show();
		 }
	 }

	 //-------------------------------------------------------------------------
	 void
	 CallFinishStageOpenEffect()
	 {
		 if (_stageOpenEffect != null) {
			 _stageOpenEffect.Dismiss();
			// Clearing the field is what lets BringInInterval move on to Wait.
			_stageOpenEffect = null;
		 }
	 }

}
