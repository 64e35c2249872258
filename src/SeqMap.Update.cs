/*
 * Drives the map scene once per frame. The Android back key is handled first, and only when no
 * blocking panel, dialog or transition is present. After that the display status is refreshed, the
 * total-war cut-in flags are expired, and the work branches on _state. In the three map states
 * (WorldMap, AreaMap, SelectQuest), input is blocked until the fade and the panel are ready.
 * Pending screen-recording results (a cancel notice, stopping a running recording, or a
 * post-result dialog) are then resolved before queued effects or notifications, and only then is
 * the panel's own update called. The other states poll an effect or panel until it finishes, then
 * move to another state or sequence; setting _state to Max hands control away and stops all
 * further work here.
 */
using System;
using UnityEngine;

public partial class SeqMap : MonoBehaviour
{
  /// <summary>
  /// Runs every frame. The _commonDialog field and the DataManager.record flags are shared with the
  /// dialog callbacks created below, so a flag reset here decides what the next frame shows.
  /// </summary>
  private void Update()
  {
    // Max is the idle state, set just before this scene hands off to another sequence (Exec*,
    // ChangeSequence). Returning here keeps a finished hand-off from being processed again on
    // later frames.
    if (this._state == SeqMap.MapSeqState.Max)
      return;
    if (SequenceManager.IsAndroidBack())
    {
      // GameObject.Find only returns active objects, so these three panels count as open only
      // while they are active in the scene.
      GameObject webPanel = GameObject.Find("Panel_Web");
      GameObject missionInfoPanel = GameObject.Find("Panel_MissionInfo");
      GameObject expUpWindow = GameObject.Find("Panel_ExpUpWindow");
      // The back key is ignored if input is blocked, the transition state is anything other than
      // Max, quick info is showing, any common dialog or listed popup exists, or any of the three
      // found panels exists. The popup fields rely on Unity's null comparison, so destroyed panels
      // count as closed. When ignored, the rest of Update still runs normally.
      if (!SequenceManager.GetBlockFlag() && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max && (!PanelQuickInfo.onShow && !(this._commonDialog != null) && !(webPanel != null) && !(missionInfoPanel != null) && !(expUpWindow != null)) && !(this._panelTotalWarCutIn != null) && !(this._panelLoginBonus != null) && (!(this._panelEventLoginBonus != null) && !(this._panelReturnLoginBonus != null)) && (!(this._panelTeacherOpenInfo != null) && !(this._panelStudentOpenInfo != null) && (!(this._panelSelectTeacher != null) && !(this._panelLostStudent != null)) && (!(this._panelGetStudent != null) && !(this._panelStudentAchievementT != null) && (!(this._panelStudentProgress != null) && !(this._panelGetRewaradItem != null)) && (!(this._panelStudentAchievementS != null) && !(this._panelGetAlcanaCoin != null) && (!(this._panelDiscHisReward != null) && !(this._panelReleaseConnection01 != null))))) && (!(this._panelTeacherNotLogin != null) && !(this._panelUzuOpenInfo != null)))
      {
        // On the world map the first back press only closes the home select. A later press, with
        // home select closed, leaves for the title sequence.
        if (this._state == SeqMap.MapSeqState.WorldMap)
        {
          if (this._panelWorldMap.IsHomeSelectIn())
            this._panelWorldMap.DismissHomeSelect();
          else if (!PanelQuickInfo.onShow)
          {
            // Static map values are cleared before returning to the title, except during the
            // tutorial, where they are kept for the next entry.
            if (!SequenceManager.IsTutorial())
              SeqMap.ClearMapStaticValues();
            // The return below skips the rest of this frame, because the scene is being replaced.
            SequenceManager.ChangeSequence("TitleTop");
            return;
          }
        }
        else if (this._state == SeqMap.MapSeqState.AreaMap || this._state == SeqMap.MapSeqState.SelectQuest)
        {
          // The digest panel on the area map takes priority over every other back action. Closing
          // it plays the cancel sound and ends the frame.
          if (this._state == SeqMap.MapSeqState.AreaMap && this._panelAreaMap != null && this._panelAreaMap.IsDigestPanelIn())
          {
            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
            this._panelAreaMap.DismissDigestPanel();
            return;
          }
          // In a normal casino town with the casino quest list open, back is passed to the town
          // panel. There is no return, so the normal per-frame update still runs this frame.
          if (this._panelTown != null && this._panelTown.IsCasinoQuestListShow() && SeqMap.isNormalCasinoTown)
          {
            this._panelTown.OnTapBack();
          }
          else
          {
            // Back acts as the exit button only while that button is both visible and enabled.
            if (this._btnExit.cachedGameObject.activeSelf && this._btnExit.isEnabled)
            {
              UnityEngine.Debug.Log("ExitButton Enabled");
              RaycastHit hitInfo;
              // A ray is cast from the camera through the exit button's own screen position. If
              // another collider covers the button, the hit name will not match, so back does
              // nothing while the button is hidden under a panel.
              if (Physics.Raycast(this._camera.ScreenPointToRay(this._camera.WorldToScreenPoint(this._btnExit.cachedTransform.position)), out hitInfo))
              {
                if (hitInfo.collider != null)
                  UnityEngine.Debug.Log("ColliderName:" + hitInfo.collider.name);
                // The collider name must be exactly "Button_Exit"; renaming that object in the
                // scene disables exit by back key.
                if (hitInfo.collider != null && hitInfo.collider.name == "Button_Exit")
                {
                  SoundManager.GetSePlayer().PlaySE("SE_FIX");
                  this.Exit();
                  return;
                }
              }
            }
          }
        }
      }
    }
    // Runs every frame whether or not back was handled, unless a branch above returned.
    this.UpdateMapDispStatus();
    // Once the cut-in date window is over, the cached client state is reset (cutin false, unixTime
    // 0), so a stale cut-in is not shown later.
    if (!this.IsEnableTotalWarCutInDate())
    {
      DataManager.totalwar.clientData.cutin = false;
      DataManager.totalwar.clientData.unixTime = 0;
    }
    switch (this._state)
    {
      case SeqMap.MapSeqState.WorldMap:
        if (this._panelWorldMap == null)
          break;
        // Until the fade-wait transition finishes, touch is blocked and nothing else on the world
        // map is updated, including UpdateWorldMap.
        if (!SequenceManager.IsFinishTransition(TransitionType.FadeWait))
        {
          this._touchBlock.enabled = true;
          break;
        }
        this._touchBlock.enabled = false;
        PanelHome.HomeState homeState = this._panelWorldMap.GetCurrentState();
        // Recording results are handled only while home is in its Update state, in a fixed
        // priority: cancel notice, then a running recording, then a pending post result, then
        // notifications. At most one of these runs per frame.
        if (homeState == PanelHome.HomeState.Update)
        {
          RecWrapper recWrapper = DataManager.record.getRecWrapper();
          if (DataManager.record.isRecordCancel())
          {
            // isRecordCancel stays set until ClearProgress runs in the callback. This guard keeps
            // a new cancel dialog from being created on every frame while the first one is still
            // up.
            if (this._commonDialog == null)
            {
              this.CreateCommonDialog();
              // The OK callback runs later, possibly after this object is gone. It checks Unity's
              // null first, then dismisses the dialog, releases the shared _commonDialog field and
              // clears the recording progress, so isRecordCancel stops firing.
              this._commonDialog.SetCommonDialog(result =>
              {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss(true);
                this._commonDialog = null;
                DataManager.record.ClearProgress();
              }, PanelCommonDialog.TitleType.None, string.Empty, "アプリケーションが一時中断されたため、\n録画機能がキャンセルされました。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
          }
          else if (DataManager.record.isStarted)
          {
            // Both flags are reset before the wrapper calls, so the next frame does not stop the
            // recording again. The wrapper receives this object's name.
            DataManager.record.isStarted = false;
            DataManager.record.postType = PostType.Wait;
            recWrapper.StopRecoding();
            recWrapper.DismissingPost(this.name);
            recWrapper.PresentLobiPost(RecWrapper.RecordType.Battle);
          }
          else if (DataManager.record.postType != PostType.Wait)
          {
            // Each of Post and NotPost sets postType back to Wait before showing its dialog, so
            // the dialog appears once. Any other non-Wait value is left as it is and shows
            // nothing.
            if (DataManager.record.postType == PostType.Post)
            {
              DataManager.record.postType = PostType.Wait;
              this.CreateCommonDialog();
              // These post-result dialogs are nudged 3 units left in local x; the cancel dialog is
              // not moved.
              Vector3 dialogPos = this._commonDialog.transform.localPosition;
              dialogPos.x += -3f;
              this._commonDialog.transform.localPosition = dialogPos;
              this._commonDialog.SetCommonDialog(result =>
              {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                // Unlike the cancel dialog, this callback plays no sound itself. It dismisses
                // without the true argument and passes "SE_TOUCH" to DismissCommonDialog after
                // clearing the field.
                this._commonDialog.Dismiss();
                this._commonDialog = null;
                DataManager.record.ClearProgress();
                this.DismissCommonDialog("SE_TOUCH");
              }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しました。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
            else if (DataManager.record.postType == PostType.NotPost)
            {
              DataManager.record.postType = PostType.Wait;
              this.CreateCommonDialog();
              Vector3 dialogPos = this._commonDialog.transform.localPosition;
              dialogPos.x += -3f;
              this._commonDialog.transform.localPosition = dialogPos;
              this._commonDialog.SetCommonDialog(result =>
              {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss();
                this._commonDialog = null;
                DataManager.record.ClearProgress();
                this.DismissCommonDialog("SE_TOUCH");
              }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しませんでした。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
          }
          else
            this.CheckNotification();
        }
        // UpdateWorldMap runs once the fade is done, whichever recording branch ran above.
        this.UpdateWorldMap(homeState);
        break;
      case SeqMap.MapSeqState.AreaMap:
        if (this._panelAreaMap == null)
          break;
        PanelAreaMap.AreaMapState areaMapState = this._panelAreaMap.GetCurrentState();
        // The area map waits on three conditions: the fade, texture loading, and the state still
        // reading Max. While waiting, recording results are resolved only when the last played
        // quest exists and is not complete.
        if (!SequenceManager.IsFinishTransition(TransitionType.FadeWait) || this._panelAreaMap.IsLoadingTexture() || areaMapState == PanelAreaMap.AreaMapState.Max)
        {
          if (DataManager.quest.lastPlayedQuest != null && !DataManager.quest.lastPlayedQuest.isComplete)
          {
            RecWrapper recWrapper = DataManager.record.getRecWrapper();
            if (DataManager.record.isRecordCancel())
            {
              if (this._commonDialog == null)
              {
                this.CreateCommonDialog();
                this._commonDialog.SetCommonDialog(result =>
                {
                  SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                  if (this == null)
                    return;
                  this._commonDialog.Dismiss(true);
                  this._commonDialog = null;
                  DataManager.record.ClearProgress();
                }, PanelCommonDialog.TitleType.None, string.Empty, "アプリケーションが一時中断されたため、\n録画機能がキャンセルされました。", true, false);
                this._commonDialog.SetOKButtonTxt("OK");
              }
            }
            else if (DataManager.record.isStarted)
            {
              recWrapper.StopRecoding();
              recWrapper.DismissingPost(this.name);
              recWrapper.PresentLobiPost(RecWrapper.RecordType.Battle);
              DataManager.record.isStarted = false;
              DataManager.record.postType = PostType.Wait;
              // This break also skips enabling the touch block at the end of the waiting branch,
              // so the block keeps whatever value it had.
              break;
            }
            else if (DataManager.record.postType != PostType.Wait)
            {
              if (DataManager.record.postType == PostType.Post)
              {
                DataManager.record.postType = PostType.Wait;
                this.CreateCommonDialog();
                Vector3 dialogPos = this._commonDialog.transform.localPosition;
                dialogPos.x += -3f;
                this._commonDialog.transform.localPosition = dialogPos;
                this._commonDialog.SetCommonDialog(result =>
                {
                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                  if (this == null)
                    return;
                  this._commonDialog.Dismiss();
                  this._commonDialog = null;
                  DataManager.record.ClearProgress();
                  this.DismissCommonDialog("SE_TOUCH");
                }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しました。", true, false);
                this._commonDialog.SetOKButtonTxt("OK");
              }
              else if (DataManager.record.postType == PostType.NotPost)
              {
                DataManager.record.postType = PostType.Wait;
                this.CreateCommonDialog();
                Vector3 dialogPos = this._commonDialog.transform.localPosition;
                dialogPos.x += -3f;
                this._commonDialog.transform.localPosition = dialogPos;
                this._commonDialog.SetCommonDialog(result =>
                {
                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                  if (this == null)
                    return;
                  this._commonDialog.Dismiss();
                  this._commonDialog = null;
                  DataManager.record.ClearProgress();
                  this.DismissCommonDialog("SE_TOUCH");
                }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しませんでした。", true, false);
                this._commonDialog.SetOKButtonTxt("OK");
              }
            }
          }
          // Every other waiting path ends with touch blocked and skips UpdateAreaMap.
          this._touchBlock.enabled = true;
          break;
        }
        // In CheckAP the touch block is left as it was, so a block set during waiting stays on
        // through that state.
        if (areaMapState != PanelAreaMap.AreaMapState.CheckAP)
          this._touchBlock.enabled = false;
        // Once the area map is in Update, the same recording priority as the world map applies.
        // The stop branch breaks out and skips UpdateAreaMap for this frame.
        if (areaMapState == PanelAreaMap.AreaMapState.Update)
        {
          RecWrapper recWrapper = DataManager.record.getRecWrapper();
          if (DataManager.record.isRecordCancel())
          {
            if (this._commonDialog == null)
            {
              this.CreateCommonDialog();
              this._commonDialog.SetCommonDialog(result =>
              {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss(true);
                this._commonDialog = null;
                DataManager.record.ClearProgress();
              }, PanelCommonDialog.TitleType.None, string.Empty, "アプリケーションが一時中断されたため、\n録画機能がキャンセルされました。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
          }
          else if (DataManager.record.isStarted)
          {
            recWrapper.StopRecoding();
            recWrapper.DismissingPost(this.name);
            recWrapper.PresentLobiPost(RecWrapper.RecordType.Battle);
            DataManager.record.isStarted = false;
            DataManager.record.postType = PostType.Wait;
            break;
          }
          else if (DataManager.record.postType != PostType.Wait)
          {
            if (DataManager.record.postType == PostType.Post)
            {
              DataManager.record.postType = PostType.Wait;
              this.CreateCommonDialog();
              Vector3 dialogPos = this._commonDialog.transform.localPosition;
              dialogPos.x += -3f;
              this._commonDialog.transform.localPosition = dialogPos;
              this._commonDialog.SetCommonDialog(result =>
              {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss();
                this._commonDialog = null;
                DataManager.record.ClearProgress();
                this.DismissCommonDialog("SE_TOUCH");
              }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しました。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
            else if (DataManager.record.postType == PostType.NotPost)
            {
              DataManager.record.postType = PostType.Wait;
              this.CreateCommonDialog();
              Vector3 dialogPos = this._commonDialog.transform.localPosition;
              dialogPos.x += -3f;
              this._commonDialog.transform.localPosition = dialogPos;
              this._commonDialog.SetCommonDialog(result =>
              {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss();
                this._commonDialog = null;
                DataManager.record.ClearProgress();
                this.DismissCommonDialog("SE_TOUCH");
              }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しませんでした。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
          }
          else
          {
            // Queued area effects run one per frame in this order: raid boss, cover fever,
            // conquest battle end, conquest rare, next conquest, then notifications. Each break
            // skips UpdateAreaMap that frame.
            if (this._showRaidBossEffect)
            {
              this.ShowRaidBossEffect();
              break;
            }
            if (this._showCoverFeverEffect)
            {
              // Only a fever mode other than None shows the effect. None just clears the fever
              // effect flag and goes on to notifications.
              if (DataManager.cover.feverMode != FeverType.None)
              {
                this.ShowCoverFeverEffect(false);
                break;
              }
              // With fever mode None, the pending flag and the stored fever effect are both
              // cleared, so this branch is not taken again. Notifications are checked in the same
              // frame.
              this._showCoverFeverEffect = false;
              DataManager.cover.clearFeverModeEffect();
              this.CheckNotification();
              break;
            }
            // A nonzero _showConquestBattleEnd is the conquest id whose end is pending. The finish
            // window is opened only if it is not already showing, and while it shows, the
            // rare/next effects and notifications wait.
            if (this._showConquestBattleEnd > 0L || this._panelTown != null && this._panelTown.isShowConquestWindow())
            {
              if (!this._panelTown.isShowConquestWindow())
              {
                // The id is looked up again here, so the window gets the current param for that
                // conquest.
                ConquestParam conquestParam = DataManager.conquest.findConquestParam(this._showConquestBattleEnd);
                this._panelTown.ConquestBattleFinish(conquestParam);
              }
            }
            else
            {
              // The rare and next conquest effects wait while a conquest is selected in the town
              // panel.
              if (this._showConquestRare && PanelTown.GetSelectedConquestParam() == null)
              {
                this.ShowConquestRareEffect();
                break;
              }
              if (this._showConquestEffect && PanelTown.GetSelectedConquestParam() == null)
              {
                this.ShowNextConquestEffect();
                break;
              }
              this.CheckNotification();
            }
          }
        }
        // Reached after the Update-state branches that did not break, and in any ready state other
        // than Update.
        this.UpdateAreaMap(areaMapState);
        break;
      case SeqMap.MapSeqState.SelectQuest:
        if (this._panelTown == null)
          break;
        PanelTown.LandmarkState townState = this._panelTown.GetCurrentState();
        // The town also waits while its state reads RaidResult. Recording results are checked if
        // any quest or raid was last played, with no completion check at this point.
        if (!SequenceManager.IsFinishTransition(TransitionType.FadeWait) || townState == PanelTown.LandmarkState.Max || townState == PanelTown.LandmarkState.RaidResult)
        {
          if (DataManager.quest.lastPlayedQuest != null || DataManager.record.lastPlayedRaid != null)
          {
            RecWrapper recWrapper = DataManager.record.getRecWrapper();
            if (DataManager.record.isRecordCancel())
            {
              if (this._commonDialog == null)
              {
                this.CreateCommonDialog();
                this._commonDialog.SetCommonDialog(result =>
                {
                  SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                  if (this == null)
                    return;
                  this._commonDialog.Dismiss(true);
                  this._commonDialog = null;
                  DataManager.record.ClearProgress();
                }, PanelCommonDialog.TitleType.None, string.Empty, "アプリケーションが一時中断されたため、\n録画機能がキャンセルされました。", true, false);
                this._commonDialog.SetOKButtonTxt("OK");
              }
            }
            else if (DataManager.record.isStarted)
            {
              // The flag decides whether the recording keeps running. It is true only for a quest
              // with chapter_cnt > 0 that is cleared and, if a digest exists, whose digest is
              // complete; any last played raid forces it false. For example, chapter_cnt 3,
              // cleared, digest incomplete gives true & false = false, so the recording stops.
              bool flag = false;
              if (DataManager.quest.lastPlayedQuest != null)
              {
                QuestDigest digestProgress = DataManager.quest.getDigestProgress(DataManager.quest.lastPlayedQuest.quest_id);
                if (DataManager.quest.lastPlayedQuest.chapter_cnt > 0)
                  flag = DataManager.quest.isCleared(DataManager.quest.lastPlayedQuest.quest_id);
                if (digestProgress != null)
                  flag &= digestProgress.isComplete;
              }
              if (DataManager.record.lastPlayedRaid != null)
                flag = false;
              // When the recording is stopped, the break skips the touch block below. When it is
              // kept, the frame falls through and touch stays blocked.
              if (!flag)
              {
                recWrapper.StopRecoding();
                recWrapper.DismissingPost(this.name);
                recWrapper.PresentLobiPost(RecWrapper.RecordType.Battle);
                DataManager.record.isStarted = false;
                DataManager.record.postType = PostType.Wait;
                break;
              }
            }
            else if (DataManager.record.postType != PostType.Wait)
            {
              if (DataManager.record.postType == PostType.Post)
              {
                DataManager.record.postType = PostType.Wait;
                this.CreateCommonDialog();
                Vector3 dialogPos = this._commonDialog.transform.localPosition;
                dialogPos.x += -3f;
                this._commonDialog.transform.localPosition = dialogPos;
                this._commonDialog.SetCommonDialog(result =>
                {
                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                  if (this == null)
                    return;
                  this._commonDialog.Dismiss();
                  this._commonDialog = null;
                  DataManager.record.ClearProgress();
                  this.DismissCommonDialog("SE_TOUCH");
                }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しました。", true, false);
                this._commonDialog.SetOKButtonTxt("OK");
              }
              else if (DataManager.record.postType == PostType.NotPost)
              {
                DataManager.record.postType = PostType.Wait;
                this.CreateCommonDialog();
                Vector3 dialogPos = this._commonDialog.transform.localPosition;
                dialogPos.x += -3f;
                this._commonDialog.transform.localPosition = dialogPos;
                this._commonDialog.SetCommonDialog(result =>
                {
                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                  if (this == null)
                    return;
                  this._commonDialog.Dismiss();
                  this._commonDialog = null;
                  DataManager.record.ClearProgress();
                  this.DismissCommonDialog("SE_TOUCH");
                }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しませんでした。", true, false);
                this._commonDialog.SetOKButtonTxt("OK");
              }
            }
          }
          this._touchBlock.enabled = true;
          break;
        }
        this._touchBlock.enabled = false;
        // The exit button follows _disableExitButton, and the chara quest button is hidden in both
        // cases. Checking activeSelf first means SetActive is called only when the visibility
        // actually changes.
        if (this._disableExitButton)
        {
          if (this._btnExit.cachedGameObject.activeSelf)
            this._btnExit.cachedGameObject.SetActive(false);
          if (this._btnCharaQuest.cachedGameObject.activeSelf)
            this._btnCharaQuest.cachedGameObject.SetActive(false);
        }
        else
        {
          if (!this._btnExit.cachedGameObject.activeSelf)
            this._btnExit.cachedGameObject.SetActive(true);
          if (this._btnCharaQuest.cachedGameObject.activeSelf)
            this._btnCharaQuest.cachedGameObject.SetActive(false);
        }
        // In a raid town while the cover event is playable, the info button is hidden on every
        // frame that gets this far.
        if (SeqMap.isRaidTown && DataManager.gameinfo.cover != null && (DataManager.gameinfo.cover.isPlayable && this._areaCompState != null))
          this._areaCompState.HideInfoButton(true);
        // Same recording priority as the area map. Here the cover fever effect is shown whatever
        // the fever mode, and story info prompts are checked after the conquest effects.
        if (townState == PanelTown.LandmarkState.Update)
        {
          RecWrapper recWrapper = DataManager.record.getRecWrapper();
          if (DataManager.record.isRecordCancel())
          {
            if (this._commonDialog == null)
            {
              this.CreateCommonDialog();
              this._commonDialog.SetCommonDialog(result =>
              {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss(true);
                this._commonDialog = null;
                DataManager.record.ClearProgress();
              }, PanelCommonDialog.TitleType.None, string.Empty, "アプリケーションが一時中断されたため、\n録画機能がキャンセルされました。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
          }
          else if (DataManager.record.isStarted)
          {
            recWrapper.StopRecoding();
            recWrapper.DismissingPost(this.name);
            recWrapper.PresentLobiPost(RecWrapper.RecordType.Battle);
            DataManager.record.isStarted = false;
            DataManager.record.postType = PostType.Wait;
            break;
          }
          else if (DataManager.record.postType != PostType.Wait)
          {
            if (DataManager.record.postType == PostType.Post)
            {
              DataManager.record.postType = PostType.Wait;
              this.CreateCommonDialog();
              Vector3 dialogPos = this._commonDialog.transform.localPosition;
              dialogPos.x += -3f;
              this._commonDialog.transform.localPosition = dialogPos;
              this._commonDialog.SetCommonDialog(result =>
              {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss();
                this._commonDialog = null;
                DataManager.record.ClearProgress();
                this.DismissCommonDialog("SE_TOUCH");
              }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しました。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
            else if (DataManager.record.postType == PostType.NotPost)
            {
              DataManager.record.postType = PostType.Wait;
              this.CreateCommonDialog();
              Vector3 dialogPos = this._commonDialog.transform.localPosition;
              dialogPos.x += -3f;
              this._commonDialog.transform.localPosition = dialogPos;
              this._commonDialog.SetCommonDialog(result =>
              {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                  return;
                this._commonDialog.Dismiss();
                this._commonDialog = null;
                DataManager.record.ClearProgress();
                this.DismissCommonDialog("SE_TOUCH");
              }, PanelCommonDialog.TitleType.None, string.Empty, "動画を投稿しませんでした。", true, false);
              this._commonDialog.SetOKButtonTxt("OK");
            }
          }
          else
          {
            if (this._showRaidBossEffect)
            {
              this.ShowRaidBossEffect();
              break;
            }
            if (this._showCoverFeverEffect)
            {
              this.ShowCoverFeverEffect(false);
              break;
            }
            if (this._showConquestBattleEnd > 0L || this._panelTown != null && this._panelTown.isShowConquestWindow())
            {
              if (!this._panelTown.isShowConquestWindow())
              {
                ConquestParam conquestParam = DataManager.conquest.findConquestParam(this._showConquestBattleEnd);
                this._panelTown.ConquestBattleFinish(conquestParam);
              }
            }
            else
            {
              if (this._showConquestRare && PanelTown.GetSelectedConquestParam() == null)
              {
                this.ShowConquestRareEffect();
                break;
              }
              if (this._showConquestEffect && PanelTown.GetSelectedConquestParam() == null)
              {
                this.ShowNextConquestEffect();
                break;
              }
              // Info prompts are tried in the order main, chain, cover, side, and finally
              // notifications. Only the cover prompt breaks, which also skips the mission icon
              // refresh and UpdateTown for that frame.
              if (SeqMap._showNextMainInfo)
                this.InformNextMain();
              else if (SeqMap._showNextChainInfo)
                this.InfoNextChain();
              else
              {
                if (SeqMap._showNextCoverInfo)
                {
                  this.InformNextCoverEvent();
                  break;
                }
                if (SeqMap._showNextSideInfo)
                  this.InfoNextSide();
                else
                  this.CheckNotification();
              }
            }
          }
          // The refresh request is consumed by clearing the flag, so the icons are rebuilt once
          // per request, and only on frames in the Update state that reach this point.
          if (this._quickInfo._updateMissionIcon)
          {
            this._panelTown.UpdateMissionIcons();
            this._quickInfo._updateMissionIcon = false;
          }
        }
        // Runs once the town is ready, except on frames that broke out above.
        this.UpdateTown(townState);
        break;
      case SeqMap.MapSeqState.SelectHelper:
        if (this._panelHelperSelect == null)
          break;
        // The helper select panel's state is read once and drives both the mode dispatch and the
        // side cover below.
        PanelHelperSelect.eHelperSelectState state = this._panelHelperSelect.GetState();
        // On Decide, the static _execMode chooses the battle type. Each branch sets
        // PanelTown.lastMode for the return trip, and any mode not listed falls to a normal quest.
        if (state == PanelHelperSelect.eHelperSelectState.Decide)
        {
          if (SeqMap._execMode == SeqMap.TownExecMode.Raid)
          {
            DebugUtils.Assert(this._selectedRaidInfo != null, "SeqMap: Raidが選ばれているのにRaidInfoがnullです");
            PanelTown.lastMode = PanelTown.LastMode.AfterRaid;
            this.ExecRaid();
          }
          else if (SeqMap._execMode == SeqMap.TownExecMode.Casino)
          {
            DebugUtils.Assert(this._selectedQuest != null, "SeqMap: Casinoが選ばれているのに、_selectedQuestがnullです");
            PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
            this.ExecCasino();
          }
          else if (SeqMap._execMode == SeqMap.TownExecMode.Conquest)
          {
            DebugUtils.Assert(this._selectedConquest != null, "SeqMap: Conquestが選ばれているのに、_selectedConquestがnullです");
            PanelTown.lastMode = PanelTown.LastMode.AfterConquest;
            this.ExecConquest();
          }
          else if (SeqMap._execMode == SeqMap.TownExecMode.TotalWar)
          {
            DebugUtils.Assert(this._selectedTotalWarTargetInfo != null, "SeqMap: TotalWarが選ばれているのに、_selectedTotalWarTargetInfoがnullです");
            PanelTown.lastMode = PanelTown.LastMode.AfterTotalWar;
            this.ExecTotalWar();
          }
          else if (SeqMap._execMode == SeqMap.TownExecMode.TimeAttack)
          {
            DebugUtils.Assert(this._selectedQuest != null, "SeqMap: TimeAttackが選ばれているのに、_selectedQuestがnullです");
            PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
            this.ExecTimeAttack();
          }
          else if (SeqMap._execMode == SeqMap.TownExecMode.Uzu)
          {
            DebugUtils.Assert(this._selectedUzu != null, "SeqMap: Uzuが選ばれているのに、_selectedUzuがnullです");
            PanelTown.lastMode = PanelTown.LastMode.AfterUzu;
            this.ExecUzu();
          }
          else
          {
            DebugUtils.Assert(this._selectedQuest != null, "SeqMap: Questが選ばれているのに、_selectedQuestがnullです");
            PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
            this.ExecQuest();
          }
          // Max stops Update for good while the chosen Exec* call leaves the scene.
          this._state = SeqMap.MapSeqState.Max;
        }
        else if (state == PanelHelperSelect.eHelperSelectState.Exit || state == PanelHelperSelect.eHelperSelectState.Disable)
          this.CloseHelperSelect();
        // The side cover is shown only in CheckChara and turned off in every other state on every
        // frame, including Decide and Exit.
        if (state == PanelHelperSelect.eHelperSelectState.CheckChara)
        {
          this.SetSideCover(true);
          break;
        }
        this.SetSideCover(false);
        break;
      case SeqMap.MapSeqState.TreasureOpen:
        // Card-type treasure leaves for the Reward sequence with the state set to Max. Other items
        // start the item get effect and destroy the box here; _state is not changed at this point.
        if (this._treasureBox.IsAnimationEnd())
        {
          ItemDetail treasureItem = this._treasureBox.GetTreasureItem();
          if (treasureItem.isCardType)
          {
            this._touchBlock.enabled = false;
            this._selectedQuest = null;
            this._state = SeqMap.MapSeqState.Max;
            SequenceManager.ChangeSequence("Reward");
            break;
          }
          this.CreateItemGetEffect(treasureItem);
          this._treasureBox.gameObject.SetActive(false);
          NGUITools.Destroy(this._treasureBox.gameObject);
          this._treasureBox = null;
          break;
        }
        break;
      case SeqMap.MapSeqState.ItemGetEffect:
        // When the effect ends, touch is released and the scene goes back to the map the player
        // came from. Area restores AreaMap and any other map type restores SelectQuest, with the
        // panel's selection and _selectedQuest cleared.
        if (this._panelGetItem.IsEffectEnd())
        {
          this._touchBlock.enabled = false;
          this._panelGetItem.DestroyEffect();
          this._panelGetItem = null;
          if (SeqMap._currentMapType == SeqMap.MapType.Area)
          {
            this._panelAreaMap.ClearSelectedState();
            this._state = SeqMap.MapSeqState.AreaMap;
          }
          else
          {
            this._panelTown.ClearSelectedState();
            this._state = SeqMap.MapSeqState.SelectQuest;
          }
          this._selectedQuest = null;
          break;
        }
        break;
      // Update does no per-frame work for these effect states, so _state stays as it is here.
      case SeqMap.MapSeqState.RaidBossEffect:
        break;
      case SeqMap.MapSeqState.TotalWarCutInEffect:
        break;
      case SeqMap.MapSeqState.CoverFeverEffect:
        break;
      case SeqMap.MapSeqState.ConquestResultEffect:
        // After the conquest result ends, control returns to AreaMap or SelectQuest according to
        // _currentMapType.
        if (this._panelTown.isConquestResultEnd())
        {
          if (SeqMap._currentMapType == SeqMap.MapType.Area)
          {
            this._state = SeqMap.MapSeqState.AreaMap;
            break;
          }
          this._state = SeqMap.MapSeqState.SelectQuest;
          break;
        }
        break;
      case SeqMap.MapSeqState.SearchEndEffect:
        break;
      // Touch stays blocked while the town panel still reads Max. After that, the raid boss town
      // and the conquest town each switch the map type to Area and open their own selection. Any
      // other town with map type Area refreshes the two icons and builds the town map.
      case SeqMap.MapSeqState.TownAnimWait:
        if (this._panelTown == null)
          break;
        this._touchBlock.enabled = true;
        PanelTown.LandmarkState landmarkState = this._panelTown.GetCurrentState();
        if (landmarkState != PanelTown.LandmarkState.Max)
        {
          this._touchBlock.enabled = false;
          if (SeqMap._currentTownID == SeqMap._raidBossTownID)
          {
            SeqMap._currentMapType = SeqMap.MapType.Area;
            this.SelectRaidBoss();
            break;
          }
          if (SeqMap._currentTownID == SeqMap._conquestTownID)
          {
            SeqMap._currentMapType = SeqMap.MapType.Area;
            this.SelectConquestTown();
            break;
          }
          if (SeqMap._currentMapType == SeqMap.MapType.Area)
          {
            if (this._conquestIcon != null)
            {
              // The conquest icon is made tappable when conquest is playable and shown as inactive
              // otherwise.
              bool flag = DataManager.conquest.isConquestPlayable();
              this._conquestIcon.SetButtonActive(flag);
              this._conquestIcon.SetInactiveMode(!flag);
            }
            if (this._expUpIcon != null)
            {
              // The exp-up icon follows exp_bonus.isValid(), and SetActive runs only when the
              // icon's state differs.
              bool flag = DataManager.navigation.data.exp_bonus.isValid();
              if (this._expUpIcon.gameObject.activeSelf != flag)
                this._expUpIcon.gameObject.SetActive(flag);
            }
            this.CreateMap(SeqMap.MapType.Town);
            break;
          }
          break;
        }
        break;
      case SeqMap.MapSeqState.DecAP:
        // _counter counts down in seconds. num = clamp((counter - 0.5) / 0.5, 0, 1), so the shown
        // stamina slides from _staminaPre to the current stamina while counter falls from 1 to
        // 0.5, then holds. For example, pre 50, now 40, counter 0.75 gives num 0.5 and a display
        // of 40 + (int)(10 × 0.5) = 45.
        this._counter -= Time.deltaTime;
        if ((double) this._counter > 0.0)
        {
          float num = Mathf.Clamp(((float) this._counter - 0.5f) / 0.5f, 0.0f, 1f);
          this._staminaDisp = DataManager.user.player.staminaNow + (int) ((double) ((float) this._staminaPre - (float) DataManager.user.player.staminaNow) * (double) num);
          break;
        }
        // When the counter reaches zero, the display value is set to -1, the state goes to Max,
        // and the scene moves to Event if a drama is pending, otherwise to SelectBattle.
        this._staminaDisp = -1;
        this._state = SeqMap.MapSeqState.Max;
        if (DataManager.battle.hasDrama)
        {
          // A conquest battle passes the current conquest's base_id; any other battle passes the
          // drama's own id and chapter.
          if (this._selectedConquest != null)
            SeqEvent.SetDramaInfo(DataManager.conquest.execCurrent.base_id, DataManager.battle.drama, (string) null);
          else
            SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, false, DataManager.battle.drama, (string) null);
          // PlayerPrefs.GetInt returns 0 for a missing key, so the recording is paused for the
          // drama only when "RecordDramaCut" was saved as 1.
          if (DataManager.battle != null && PlayerPrefs.GetInt("RecordDramaCut") == 1)
          {
            RecWrapper recWrapper = DataManager.record.getRecWrapper();
            if (!recWrapper.isPause())
              recWrapper.Pause();
          }
          SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
          break;
        }
        SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
        break;
      case SeqMap.MapSeqState.ForceBattle:
        // Goes straight to SelectBattle with a fade wait; _state is not changed in this case.
        SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
        break;
      case SeqMap.MapSeqState.SelectCharaQuestJump:
        // The chara quest jump panel is polled until it finishes; then the player either jumps to
        // the chosen quest or the panel is closed.
        if (this._charaQuestJump.IsFinished())
        {
          if (this._charaQuestJump.IsJumpQuest())
          {
            this.SelectedCharaQuestJump();
            break;
          }
          this.CloseCharaQuestJump();
          break;
        }
        break;
    }
  }
}
