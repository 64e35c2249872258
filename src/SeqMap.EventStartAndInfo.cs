/*
 * Starts the special quest kinds (casino, time attack, conquest, total war and uzu) once a helper
 * and party are chosen, and builds or refreshes the event panels and icons shown on the map. Each
 * Exec method follows the same path: set _state to Max, show the progress icon, turn the selected
 * helper into a uid and helper type, clear _selectedQuestId and record stamina in _staminaPre.
 * Conquest, total war and uzu then send an entry request; on OK the callback moves to DecAP, and
 * on error it shows an error window whose callback sends the player back. UpdateMapDispStatus
 * refreshes the map icons, and the Init methods create their panels from prefabs the first time
 * and reuse them after that. AsyncReceiver and checkRefreshTmpData share the static
 * _nextTmpUpdateTime, which sets when temporary data is refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class SeqMap : MonoBehaviour
{
    /// <summary>
    /// Runs the casino quest. When a status-up item is in effect, the start is delayed behind a
    /// confirmation dialog: OK runs the same start as the else branch, and Cancel returns to helper
    /// selection. Otherwise the quest starts at once.
    /// </summary>
    private void ExecCasino()
    {
        if (DataManager.user.player.onStatusUpAffect)
        {
            this.CreateCommonDialog();
            this._commonDialog.SetCommonDialog(delegate (bool result)
            {
                // In Unity, this == null is true once the component has been destroyed, so the
                // callback stops before touching a dead object.
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }
                this.DismissCommonDialog("SE_TOUCH");
                if (result)
                {
                    // Max is set before the request so the sequence leaves SelectHelper while
                    // ExecQuest_sub runs.
                    this._state = SeqMap.MapSeqState.Max;
                    SequenceManager.ShowProgressIcon(true);
                    // Helper encoding: uid -1 and type 0 when no helper is chosen; type 1 for a
                    // teacher, 2 for a student, and 0 for any other helper. Teacher is checked
                    // first, so a helper marked as both is sent as 1.
                    int uid = -1;
                    int helperType = 0;
                    if (DataManager.battle.selectedHelper != null)
                    {
                        uid = DataManager.battle.selectedHelper.uid;
                        if (DataManager.battle.selectedHelper.isTeacher)
                        {
                            helperType = 1;
                        }
                        else if (DataManager.battle.selectedHelper.isStudent)
                        {
                            helperType = 2;
                        }
                    }
                    SeqMap._selectedQuestId = -1;
                    // Stamina before the start, kept so a later step can tell whether the entry
                    // used stamina.
                    this._staminaPre = DataManager.user.player.staminaNow;
                    // Hands off to ExecQuest_sub with DecAP, the same state the other Exec methods
                    // set after a successful entry.
                    this.ExecQuest_sub(this._selectedQuest.type, this._selectedQuest.quest_id, uid, helperType, DataManager.battle.partyIdx, SeqMap.MapSeqState.DecAP);
                }
                else
                {
                    this._state = SeqMap.MapSeqState.SelectHelper;
                    // Cancel keeps the helper panel open and resets its buttons so the player can
                    // choose again.
                    this._panelHelperSelect.resetButtons();
                }
            }, PanelCommonDialog.TitleType.None, string.Empty, "アイテム使用中のため、タイムアタックの\n自己記録が更新されません。", true, true);
            this._commonDialog.SetOKButtonTxt("始める！");
            this._commonDialog.SetCancelButtonTxt("やめる");
        }
        else
        {
            this._state = SeqMap.MapSeqState.Max;
            SequenceManager.ShowProgressIcon(true);
            int uid = -1;
            int helperType = 0;
            if (DataManager.battle.selectedHelper != null)
            {
                uid = DataManager.battle.selectedHelper.uid;
                if (DataManager.battle.selectedHelper.isTeacher)
                {
                    helperType = 1;
                }
                else if (DataManager.battle.selectedHelper.isStudent)
                {
                    helperType = 2;
                }
            }
            SeqMap._selectedQuestId = -1;
            this._staminaPre = DataManager.user.player.staminaNow;
            this.ExecQuest_sub(this._selectedQuest.type, this._selectedQuest.quest_id, uid, helperType, DataManager.battle.partyIdx, SeqMap.MapSeqState.DecAP);
        }
    }

    /// <summary>
    /// Same flow as ExecCasino: a confirmation dialog first when a status-up item is in effect, a
    /// direct start otherwise.
    /// </summary>
    private void ExecTimeAttack()
    {
        if (DataManager.user.player.onStatusUpAffect)
        {
            this.CreateCommonDialog();
            this._commonDialog.SetCommonDialog(delegate (bool result)
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }
                this.DismissCommonDialog("SE_TOUCH");
                if (result)
                {
                    this._state = SeqMap.MapSeqState.Max;
                    SequenceManager.ShowProgressIcon(true);
                    int uid = -1;
                    int helperType = 0;
                    if (DataManager.battle.selectedHelper != null)
                    {
                        uid = DataManager.battle.selectedHelper.uid;
                        if (DataManager.battle.selectedHelper.isTeacher)
                        {
                            helperType = 1;
                        }
                        else if (DataManager.battle.selectedHelper.isStudent)
                        {
                            helperType = 2;
                        }
                    }
                    SeqMap._selectedQuestId = -1;
                    this._staminaPre = DataManager.user.player.staminaNow;
                    this.ExecQuest_sub(this._selectedQuest.type, this._selectedQuest.quest_id, uid, helperType, DataManager.battle.partyIdx, SeqMap.MapSeqState.DecAP);
                }
                else
                {
                    this._state = SeqMap.MapSeqState.SelectHelper;
                    this._panelHelperSelect.resetButtons();
                }
            }, PanelCommonDialog.TitleType.None, string.Empty, "アイテム使用中のため、タイムアタックの\n自己記録が更新されません。", true, true);
            this._commonDialog.SetOKButtonTxt("始める！");
            this._commonDialog.SetCancelButtonTxt("やめる");
        }
        else
        {
            this._state = SeqMap.MapSeqState.Max;
            SequenceManager.ShowProgressIcon(true);
            int uid = -1;
            int helperType = 0;
            if (DataManager.battle.selectedHelper != null)
            {
                uid = DataManager.battle.selectedHelper.uid;
                if (DataManager.battle.selectedHelper.isTeacher)
                {
                    helperType = 1;
                }
                else if (DataManager.battle.selectedHelper.isStudent)
                {
                    helperType = 2;
                }
            }
            SeqMap._selectedQuestId = -1;
            this._staminaPre = DataManager.user.player.staminaNow;
            this.ExecQuest_sub(this._selectedQuest.type, this._selectedQuest.quest_id, uid, helperType, DataManager.battle.partyIdx, SeqMap.MapSeqState.DecAP);
        }
    }

    /// <summary>
    /// Sends a conquest entry built from the current subjugation id, the chosen base, the party,
    /// the helper and the fullAttack and bravery flags. It moves to DecAP on success, or shows an
    /// error window whose OK decides where the player goes.
    /// </summary>
    private void ExecConquest()
    {
        this._state = SeqMap.MapSeqState.Max;
        SequenceManager.ShowProgressIcon(true);
        int uid = -1;
        int helperType = 0;
        if (DataManager.battle.selectedHelper != null)
        {
            uid = DataManager.battle.selectedHelper.uid;
            if (DataManager.battle.selectedHelper.isTeacher)
            {
                helperType = 1;
            }
            else if (DataManager.battle.selectedHelper.isStudent)
            {
                helperType = 2;
            }
        }
        SeqMap._selectedQuestId = -1;
        this._staminaPre = DataManager.user.player.staminaNow;
        DataManager.accessor.conquestEntry(delegate (DP_RESULT result)
        {
            // The progress icon is hidden before the destroyed check, so it is cleared even if the
            // map no longer exists.
            SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
                return;
            }
            if (result == DP_RESULT.OK)
            {
                // These static flags ask the town and area map panels to play their quest and
                // route-open effects the next time they are shown.
                PanelTown._setQuestEffect = true;
                PanelAreaMap._setRouteOpenEffect = true;
                SoundManager.GetBgmPlayer().FadeOut(0.3f);
                this._state = SeqMap.MapSeqState.DecAP;
                this._counter = 0f;
                // _counter is 0 unless the entry actually lowered stamina. In that case the game
                // info panel is shown and _counter starts at 1.5. For example, stamina 40 before
                // and 30 after gives 1.5; stamina unchanged gives 0.
                if (DataManager.user.player.staminaNow < this._staminaPre)
                {
                    this._gameInfo.SetActive(true);
                    this._counter = 1.5f;
                }
            }
            else
            {
                // During the tutorial an error does not show a window; an exception with the
                // message ReturnToTitle is thrown instead.
                if (SequenceManager.IsTutorial())
                {
                    throw new Exception("ReturnToTitle");
                }
                string text;
                if (result == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                {
                    text = "討伐戦イベントは終了しました。\nホームに戻ります。";
                }
                else if (result == DP_RESULT.ERR_SUBJUGATION_INVALID_ASSIGNMENT)
                {
                    text = "このパーティはこの戦場で戦闘を行えません。\nもう一度選びなおしてください。";
                }
                else if (result == DP_RESULT.ERR_SUBJUGATION_INVALID_DECK_ID)
                {
                    text = "討伐戦パーティに設定されていないパーティが選択されました。\nもう一度選びなおしてください。";
                }
                else if (result == DP_RESULT.ERR_SUBJUGATION_BRAVELY_TIME_EXPIRED)
                {
                    text = "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥが終了しました。\n一度マップ画面に戻ります。";
                }
                else if (result == DP_RESULT.ERR_CARD_COST_OVER)
                {
                    text = "パーティコストが総コストを超えています。\n総コストに合わせて\nパーティを編成してください。";
                }
                else if (result == DP_RESULT.ERR_DEPATURED_CARD_USED)
                {
                    text = "探索中のキャラクターが含まれています。\nパーティを確認後\nもう一度選びなおしてください。";
                }
                else
                {
                    // Any other error shows the numeric DP_RESULT value in the message, so a
                    // result of 12 ends with "(Err:12)".
                    int num = (int)result;
                    text = "[D61900]ネットワークエラー[-]\nクエストのプレイに失敗しました。\nもう一度選びなおしてください。\n(Err:" + num + ")";
                }
                SequenceManager.SetErrorWindow(delegate (bool res)
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                    {
                        return;
                    }
                    // After OK, each error goes a different way. Event finished goes to the world
                    // map. BRAVELY time expired reloads the map and keeps the current area and
                    // town. Cost over returns to helper selection with a cost warning. Every other
                    // error, including invalid assignment and deck, closes helper selection.
                    if (result != DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
                    {
                        if (result != DP_RESULT.ERR_SUBJUGATION_BRAVELY_TIME_EXPIRED)
                        {
                            if (result != DP_RESULT.ERR_CARD_COST_OVER)
                            {
                                this.CloseHelperSelect();
                            }
                            else if (this._panelHelperSelect != null)
                            {
                                this._panelHelperSelect.resetButtons();
                                this._panelHelperSelect.setCostWarning(true);
                                this._state = SeqMap.MapSeqState.SelectHelper;
                            }
                        }
                        else
                        {
                            // A started recording is stopped and its progress cleared before the
                            // map reloads. This branch does not check isCanceled.
                            if (DataManager.record.isStarted)
                            {
                                if (DataManager.record.getRecWrapper().isRecording())
                                {
                                    DataManager.record.getRecWrapper().StopRecoding();
                                }
                                DataManager.record.ClearProgress();
                            }
                            SequenceManager.ChangeSequence("Map");
                        }
                    }
                    else
                    {
                        // For a finished event, a recording is cleared only when it was started
                        // and not canceled.
                        if (DataManager.record.isStarted && !DataManager.record.isCanceled)
                        {
                            if (DataManager.record.getRecWrapper().isRecording())
                            {
                                DataManager.record.getRecWrapper().StopRecoding();
                            }
                            DataManager.record.ClearProgress();
                        }
                        // Area and town -1 with the World map type make the reloaded Map sequence
                        // open on the world map, away from the finished event.
                        SeqMap._currentAreaID = -1;
                        SeqMap._currentTownID = -1;
                        SeqMap._currentMapType = SeqMap.MapType.World;
                        SequenceManager.ChangeSequence("Map");
                    }
                }, text, "OK", null);
            }
        }, DataManager.conquest.data.subjugation_id, DataManager.conquest.execCurrent.base_id, DataManager.battle.partyIdx, uid, helperType, DataManager.conquest.fullAttack, DataManager.conquest.bravery);
    }

    /// <summary>
    /// Sends a total war entry for the selected target with the helper and party. On failure, every
    /// error clears the selected target and reloads the map at area level.
    /// </summary>
    private void ExecTotalWar()
    {
        this._state = SeqMap.MapSeqState.Max;
        SequenceManager.ShowProgressIcon(true);
        int uid = -1;
        int helperType = 0;
        if (DataManager.battle.selectedHelper != null)
        {
            uid = DataManager.battle.selectedHelper.uid;
            if (DataManager.battle.selectedHelper.isTeacher)
            {
                helperType = 1;
            }
            else if (DataManager.battle.selectedHelper.isStudent)
            {
                helperType = 2;
            }
        }
        SeqMap._selectedQuestId = -1;
        this._staminaPre = DataManager.user.player.staminaNow;
        DataManager.accessor.totalWarEntry(delegate (DP_RESULT result)
        {
            SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
                return;
            }
            if (result == DP_RESULT.OK)
            {
                PanelTown._setQuestEffect = true;
                PanelAreaMap._setRouteOpenEffect = true;
                SoundManager.GetBgmPlayer().FadeOut(0.3f);
                this._state = SeqMap.MapSeqState.DecAP;
                this._counter = 0f;
                if (DataManager.user.player.staminaNow < this._staminaPre)
                {
                    this._gameInfo.SetActive(true);
                    this._counter = 1.5f;
                }
            }
            else
            {
                if (SequenceManager.IsTutorial())
                {
                    throw new Exception("ReturnToTitle");
                }
                string text;
                // Expired and closed states share one message. The ring-expired case adds a red
                // note built with NGUIFontColorTag.red and closed by the [-] tag.
                if (result == DP_RESULT.ERR_TOTALWAR_STATE_EXPIRED || result == DP_RESULT.ERR_TOTALWAR_STATE_CLOSE)
                {
                    text = "依頼の有効時間を過ぎたため、\n挑戦することができませんでした。";
                }
                else if (result == DP_RESULT.ERR_TOTALWAR_STATE_EXPIRED_RING)
                {
                    text = "依頼の有効時間を過ぎたため、\n";
                    text += "挑戦することができませんでした。\n";
                    text = text + NGUIFontColorTag.red + "※リングは消費していません[-]";
                }
                else if (result == DP_RESULT.ERR_ITEM_LACK)
                {
                    text = "リングが不足しているため、\n";
                    text += "挑戦することができませんでした。\n";
                }
                else
                {
                    int num = (int)result;
                    text = "[D61900]ネットワークエラー[-]\nクエストのプレイに失敗しました。\nもう一度選びなおしてください。\n(Err:" + num + ")";
                }
                SequenceManager.SetErrorWindow(delegate (bool res)
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                    {
                        return;
                    }
                    // Target id -1 clears the total war selection, so the player must pick a
                    // target again after the Area map reloads.
                    DataManager.totalwar.clientData.selected_target_id = -1;
                    SeqMap._currentMapType = SeqMap.MapType.Area;
                    SequenceManager.ChangeSequence("Map");
                }, text, "OK", null);
            }
        }, this._selectedTotalWarTargetInfo.target_id, uid, helperType, DataManager.battle.partyIdx);
    }

    /// <summary>
    /// Sends an entry for the selected uzu, built from its id, schedule id and stage number plus
    /// the helper and party. On failure it either leaves the uzu or only closes helper selection,
    /// depending on the error.
    /// </summary>
    private void ExecUzu()
    {
        this._state = SeqMap.MapSeqState.Max;
        SeqMap._selectedQuestId = -1;
        SequenceManager.ShowProgressIcon(true);
        int uid = -1;
        int helperType = 0;
        if (DataManager.battle.selectedHelper != null)
        {
            uid = DataManager.battle.selectedHelper.uid;
            if (DataManager.battle.selectedHelper.isTeacher)
            {
                helperType = 1;
            }
            else if (DataManager.battle.selectedHelper.isStudent)
            {
                helperType = 2;
            }
        }
        SeqMap._selectedQuestId = -1;
        this._staminaPre = DataManager.user.player.staminaNow;
        DataManager.accessor.uzuEntry(delegate (DP_RESULT result)
        {
            SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
                return;
            }
            if (result == DP_RESULT.OK)
            {
                PanelTown._setQuestEffect = true;
                PanelAreaMap._setRouteOpenEffect = true;
                SoundManager.GetBgmPlayer().FadeOut(0.3f);
                this._state = SeqMap.MapSeqState.DecAP;
                this._counter = 0f;
                // Unlike conquest and total war, which activate the whole game info object, uzu
                // calls ShowInfoPanelOnly.
                if (DataManager.user.player.staminaNow < this._staminaPre)
                {
                    this._gameInfo.ShowInfoPanelOnly();
                    this._counter = 1.5f;
                }
            }
            else
            {
                if (SequenceManager.IsTutorial())
                {
                    throw new Exception("ReturnToTitle");
                }
                string text;
                // The three not-found results share one message with an error number. The later
                // window callback routes them the same way.
                if (result == DP_RESULT.ERR_UZU_DIFFERENT_SCHEDULE_ID)
                {
                    text = "深淵の渦は消えてしまったようだ…";
                }
                else if (result == DP_RESULT.ERR_UZU_SHORT_UZU_KEY_COUNT)
                {
                    text = "クエストに出発できませんでした。";
                }
                else if (result == DP_RESULT.ERR_UZU_NOT_FOUND_UZU_DATA || result == DP_RESULT.ERR_UZU_NOT_FOUND_UZU_SCHEDLE || result == DP_RESULT.ERR_UZU_NOT_FOUND_UZU_STAGE_DATA)
                {
                    int num = (int)result;
                    text = "深淵の渦が存在しません。ホーム画面に戻ります。\n(Err:" + num + ")";
                }
                else
                {
                    int num = (int)result;
                    text = "[D61900]ネットワークエラー[-]\nクエストのプレイに失敗しました。\nもう一度選びなおしてください。\n(Err:" + num + ")";
                }
                SequenceManager.SetErrorWindow(delegate (bool res)
                {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                    {
                        return;
                    }
                    // When the schedule has changed, the map reloads at area level if an area is
                    // current (_currentAreaID above 0), and at world level otherwise. The town is
                    // always cleared, and the uzu selection is dropped in both DataManager and
                    // _selectedUzu.
                    if (result == DP_RESULT.ERR_UZU_DIFFERENT_SCHEDULE_ID)
                    {
                        SeqMap._currentTownID = -1;
                        if (SeqMap._currentAreaID > 0)
                        {
                            SeqMap._currentMapType = SeqMap.MapType.Area;
                        }
                        else
                        {
                            SeqMap._currentMapType = SeqMap.MapType.World;
                        }
                        DataManager.Uzu.ClearSelectedUzuInfo();
                        this._selectedUzu = null;
                        SequenceManager.ChangeSequence("Map");
                    }
                    else if (result == DP_RESULT.ERR_UZU_NOT_FOUND_UZU_DATA || result == DP_RESULT.ERR_UZU_NOT_FOUND_UZU_SCHEDLE || result == DP_RESULT.ERR_UZU_NOT_FOUND_UZU_STAGE_DATA)
                    {
                        // When uzu data is missing, area and town are both cleared so the reload
                        // always lands on the world map.
                        SeqMap._currentAreaID = -1;
                        SeqMap._currentTownID = -1;
                        SeqMap._currentMapType = SeqMap.MapType.World;
                        DataManager.Uzu.ClearSelectedUzuInfo();
                        this._selectedUzu = null;
                        SequenceManager.ChangeSequence("Map");
                    }
                    else
                    {
                        // Other errors keep the current map and only close helper selection.
                        this.CloseHelperSelect();
                    }
                }, text, "OK", null);
            }
        }, this._selectedUzu._uzuId, this._selectedUzu._scheduleId, uid, helperType, DataManager.battle.partyIdx, this._selectedUzu._stageNo);
    }

    /// <summary>
    /// Refreshes the map overlays on every call: stamina first, then raid, exp-bonus, cover and
    /// conquest icons, the cover status panel and the conquest effect flags. On the world map only
    /// stamina is updated.
    /// </summary>
    private void UpdateMapDispStatus()
    {
        this._gameInfo.UpdateMapDispStatus(this._staminaDisp);
        if (SeqMap._currentMapType == SeqMap.MapType.World)
        {
            return;
        }
        if (!TutorialManager.IsTutorial() && DataManager.gameinfo.raid.isOpen)
        {
            // flag is true once server time has reached the raid close time. It decides whether a
            // new-boss effect may start and whether an unlisted raid icon is kept.
            bool flag = DataManager.getServerTime() >= DataManager.gameinfo.raid.close;
            // When the raid list is enabled or this is the raid town, the icon is created. An
            // event item is made if there is a new owned boss, or if no raid is active and the
            // effect has not been shown yet; otherwise an active raid just shows the button.
            if (DataManager.raid.listEnable || SeqMap.isRaidTown)
            {
                this.CreateRaidBossIcon();
                if (DataManager.raid.hasNewOwnedBoss() || (!DataManager.raid.active && !this._showRaidBossEffect))
                {
                    // The effect flag is set only for a new owned boss before the raid closes.
                    // Once it is true, an inactive raid no longer takes the event-item path.
                    if (DataManager.raid.hasNewOwnedBoss() && !flag)
                    {
                        this._showRaidBossEffect = true;
                    }
                    this.CreateRaidEventItem();
                }
                else if (DataManager.raid.active)
                {
                    this._raidBossIcon.ShowButton(true);
                }
            }
            else if (!flag)
            {
                this.CreateRaidBossIcon();
                this._raidBossIcon.ShowButton(true);
            }
            else if (this._raidBossIcon != null)
            {
                this._raidBossIcon.ShowButton(false);
                NGUITools.Destroy(this._raidBossIcon.gameObject);
                this._raidBossIcon = null;
            }
        }
        else if (this._raidBossIcon != null)
        {
            this._raidBossIcon.ShowButton(false);
            NGUITools.Destroy(this._raidBossIcon.gameObject);
            this._raidBossIcon = null;
        }
        if (!TutorialManager.IsTutorial() && DataManager.navigation.data.exp_bonus != null && DataManager.navigation.data.exp_bonus.isValid())
        {
            // The exp-up icon is created only outside every event town and event area, and only
            // while the map is in AreaMap or SelectQuest.
            if (!SeqMap.isConquestTown && !SeqMap.isCasinoTown && !SeqMap.isRaidTown && !SeqMap.isCoverEventArea && !SeqMap.isTotalWarTown && !SeqMap.isUzuTown && (this._state == SeqMap.MapSeqState.AreaMap || this._state == SeqMap.MapSeqState.SelectQuest))
            {
                this.CreateExpUpIcon();
            }
        }
        else if (this._expUpIcon != null)
        {
            this._expUpIcon.gameObject.SetActive(false);
        }
        if (!TutorialManager.IsTutorial() && DataManager.gameinfo.cover.isPlayable)
        {
            this.CreateCoverIcon();
        }
        if (!TutorialManager.IsTutorial() && DataManager.conquest.isConquestPlayable())
        {
            // closeTime defaults to one second after now, so without event data isClosed is false.
            // With server time 1000, closeTime is 1001 and 1000 >= 1001 is false.
            int closeTime = DataManager.getServerTime() + 1;
            if (DataManager.conquest.getCurrentCoquestEventData() != null)
            {
                closeTime = DataManager.conquest.getCurrentCoquestEventData().close;
            }
            bool isClosed = DataManager.getServerTime() >= closeTime;
            if (SeqMap.isConquestTown)
            {
                this.CreateConquestIcon();
                this._conquestIcon.ShowButton(true);
                this._conquestIcon.SetInactiveMode(false);
                // This branch runs only in the conquest town, so the argument is always false here
                // and the icon button is disabled while inside.
                this._conquestIcon.SetButtonActive(!SeqMap.isConquestTown);
                if (DataManager.conquest.isDusk() || this._panelTown == null || this._showConquestEffect || this._isSelectConquest)
                {
                    // During dusk, a playing BGM_FIELD_TOUBATU_01 track with volume above 0.6 is
                    // faded through FadeOut(1f, 0.3f). Once the volume is at or below 0.6, the
                    // fade is not started again.
                    if (DataManager.conquest.isDusk() && SoundManager.GetBgmPlayer().IsPlaying("BGM_FIELD_TOUBATU_01") && SoundManager.GetBgmPlayer().GetCurrentVolume() > 0.6)
                    {
                        SoundManager.GetBgmPlayer().FadeOut(1f, 0.3f);
                    }
                }
            }
            else if (!isClosed)
            {
                this.CreateConquestIcon();
                this._conquestIcon.ShowButton(true);
                this._conquestIcon.SetInactiveMode(true);
            }
            else if (this._conquestIcon != null && !SeqMap.isConquestTown)
            {
                this._conquestIcon.ShowButton(false);
                NGUITools.Destroy(this._conquestIcon.gameObject);
                this._conquestIcon = null;
            }
        }
        else
        {
            int closeTime = DataManager.getServerTime() + 1;
            if (DataManager.conquest.getCurrentCoquestEventData() != null)
            {
                closeTime = DataManager.conquest.getCurrentCoquestEventData().close;
            }
            bool isClosed = DataManager.getServerTime() >= closeTime;
            // When conquest is not playable, the icon is removed only once the event's close time
            // has passed and the player is outside the conquest town.
            if (isClosed && this._conquestIcon != null && !SeqMap.isConquestTown)
            {
                this._conquestIcon.ShowButton(false);
                NGUITools.Destroy(this._conquestIcon.gameObject);
                this._conquestIcon = null;
            }
        }
        // The cover status panel is updated only while it is visible, and it is hidden once the
        // cover event is no longer open.
        if (this._areaCompState != null && this._areaCompState.gameObject.activeSelf)
        {
            if (DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.isOpen)
            {
                this.ShowCoverStatus();
            }
            else
            {
                this._areaCompState.gameObject.SetActive(false);
            }
        }
        if (SeqMap.isConquestTown)
        {
            if (DataManager.conquest.isConquestPlayable())
            {
                // These flags are read again from conquest data on every call, except
                // _showConquestRare, which stays true once it is set.
                this._showConquestEffect = DataManager.conquest.isExpedition();
                this._showConquestBattleEnd = DataManager.conquest.getPreBattleBaseId();
                if (!this._showConquestRare)
                {
                    this._showConquestRare = DataManager.conquest.isRareEffect();
                }
            }
            else if (this._areaConquestState != null && !SeqMap.isConquestTown)
            {
                this._areaConquestState.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Creates the cover progress panel from its prefab on first use, or reactivates it. It then
    /// sets victory points, and the info button is hidden in the raid town.
    /// </summary>
    private void InitCoverInfo()
    {
        if (this._areaCompState == null)
        {
            GameObject gameObject = NGUITools.AddChild(this._nullAreaCompItem, Resources.Load("2D/Prefab/NetEvent/Panel_Travel_Window") as GameObject);
            this._areaCompState = gameObject.GetComponent<AreaCompState>();
            // Fever info is hidden and the event name set only when the panel is first created;
            // reactivation skips both.
            this._areaCompState.HideFeverInfo();
            this._areaCompState.Initialize(DataManager.gameinfo.cover.name);
        }
        else
        {
            this._areaCompState.gameObject.SetActive(true);
        }
        this._areaCompState.SetVictoryPoint(DataManager.cover.point, DataManager.cover.next);
        if (SeqMap.isRaidTown)
        {
            this._areaCompState.HideInfoButton(true);
        }
        else
        {
            this._areaCompState.HideInfoButton(false);
        }
    }

    /// <summary>
    /// Does nothing until InitCoverInfo has created the panel. Fever info is shown only while cover
    /// is playable, a fever mode is active and _showCoverFeverEffect is false.
    /// </summary>
    private void ShowCoverStatus()
    {
        if (this._areaCompState == null)
        {
            return;
        }
        this._areaCompState.SetVictoryPoint(DataManager.cover.point, DataManager.cover.next);
        if (DataManager.gameinfo.cover.isPlayable)
        {
            FeverType feverType = DataManager.cover.feverMode;
            if (this._showCoverFeverEffect || feverType == FeverType.None)
            {
                this._areaCompState.HideFeverInfo();
            }
            else
            {
                this._areaCompState.SetFeverInfo(DataManager.cover.fever.type, DataManager.cover.timeLeft);
            }
        }
        else
        {
            this._areaCompState.HideFeverInfo();
        }
    }

    /// <summary>
    /// Creates the total war panel on first use, then always activates it and initializes it again
    /// with this map and the given target, so a second call changes the target.
    /// </summary>
    private void InitTotalWarInfo(int TargetID)
    {
        if (this._panelTotalWar == null)
        {
            GameObject gameObject = NGUITools.AddChild(this._nullTotalWarEvent, Resources.Load("2D/Prefab/NetEvent/Panel_TotalWar") as GameObject);
            this._panelTotalWar = gameObject.GetComponent<PanelTotalWar>();
        }
        this._panelTotalWar.setAllActive(true);
        this._panelTotalWar.Initialize(this, TargetID);
    }

    /// <summary>
    /// Sets up the casino info panel for the normal or prison casino town. A prison casino town
    /// whose place has no quest list returns before any panel is created.
    /// </summary>
    private void InitCasinoInfo()
    {
        // The normal casino town skips the quest-list check. Its quests are read without a null
        // check below.
        if (SeqMap.isNormalCasinoTown)
        {
        }
        else if (SeqMap.isPresonCasinoTown && DataManager.map.getAreaInfo(SeqMap._prisonCasinoAreaID).getPlace(SeqMap._prisonCasinoTownID).getQuests() == null)
        {
            return;
        }
        // The panel is created outside both town checks, so in a town that is neither casino it is
        // still created and shown, only its ticket count is set, and it is not initialized.
        if (this._casinoInfo == null)
        {
            GameObject gameObject = NGUITools.AddChild(this._nullCasinoInfo, Resources.Load("2D/Prefab/NetEvent/Panel_Casino") as GameObject);
            this._casinoInfo = gameObject.GetComponent<CasinoInfo>();
        }
        int itemCode = 15;
        this._casinoInfo.gameObject.SetActive(true);
        if (SeqMap.isNormalCasinoTown)
        {
            // The normal casino hides the info button before Initialize; the prison casino shows
            // it after Initialize.
            this._casinoInfo.HideInfoButton(true);
            this._casinoInfo.Initialize(base.gameObject, DataManager.map.getAreaInfo(SeqMap._casinoAreaID).getPlace(SeqMap._casinoTownID).getQuests());
        }
        else if (SeqMap.isPresonCasinoTown)
        {
            this._casinoInfo.Initialize(base.gameObject, DataManager.map.getAreaInfo(SeqMap._prisonCasinoAreaID).getPlace(SeqMap._prisonCasinoTownID).getQuests());
            this._casinoInfo.HideInfoButton(false);
        }
        this._casinoInfo.SetTicketNum(DataManager.user.player.GetItemNum((ItemCode)itemCode));
    }

    /// <summary>
    /// Shows the conquest info panel with the current event name and first-clear reward, but only
    /// once there is a playable event. Both early returns apply only in the conquest town.
    /// </summary>
    private void InitConquestInfo()
    {
        // Before the panel exists it is not created in the conquest town when the event is missing
        // or not playable, or when there is no current expedition.
        if (this._areaConquestState == null && ((DataManager.conquest.getCurrentCoquestEventData() != null && !DataManager.conquest.getCurrentCoquestEventData().isPlayable) || (DataManager.conquest.getCurrentCoquestEventData() == null || DataManager.conquest.getCurrentExpenditionData() == null)) && SeqMap.isConquestTown)
        {
            return;
        }
        // Once the panel exists, a missing or unplayable event hides it. A missing expedition does
        // not hide it here.
        if (this._areaConquestState != null && ((DataManager.conquest.getCurrentCoquestEventData() != null && !DataManager.conquest.getCurrentCoquestEventData().isPlayable) || DataManager.conquest.getCurrentCoquestEventData() == null) && SeqMap.isConquestTown)
        {
            this._areaConquestState.gameObject.SetActive(false);
            return;
        }
        if (this._areaConquestState == null)
        {
            GameObject gameObject = NGUITools.AddChild(this._nullConquestInfo, Resources.Load("2D/Prefab/NetEvent/Panel_ConquestInfo") as GameObject);
            this._areaConquestState = gameObject.GetComponent<AreaConquestState>();
        }
        else
        {
            this._areaConquestState.gameObject.SetActive(true);
        }
        // The event name stays empty when there is no event data, for example when the method runs
        // outside the conquest town.
        string eventName = string.Empty;
        if (DataManager.conquest.getCurrentCoquestEventData() != null)
        {
            eventName = DataManager.conquest.getCurrentCoquestEventData().name;
        }
        FirstClearReward firstClearRwd = DataManager.conquest.getCurrentFirstClearReward();
        this._areaConquestState.Initialize(eventName, firstClearRwd);
        if (SeqMap.isRaidTown)
        {
            this._areaConquestState.HideInfoButton(true);
        }
        else
        {
            this._areaConquestState.HideInfoButton(false);
        }
    }

    /// <summary>
    /// Creates the uzu panel once and then shows it for the uzu selected on the map. When that
    /// selection is no longer valid at the current server time, the town ejects the player through
    /// OustUzu and the panel is not shown.
    /// </summary>
    private void InitUzu()
    {
        if (this._uzu == null)
        {
            GameObject gameObject = NGUITools.AddChild(this._nullUzu, Resources.Load("2D/Prefab/Uzu/Panel_Uzu") as GameObject);
            // The panel is used only if the prefab was created. Without it the method does
            // nothing.
            if (gameObject != null)
            {
                this._uzu = gameObject.GetComponent<PanelUzu>();
            }
        }
        if (this._uzu != null)
        {
            int mapSelectedUzuId = DataManager.Uzu.MapSelectedUzuId;
            int mapSelectedScheduleId = DataManager.Uzu.MapSelectedScheduleId;
            int mapSelectedAreaId = DataManager.Uzu.MapSelectedAreaId;
            int serverTime = DataManager.getServerTime();
            if (!DataManager.Uzu.IsValid(mapSelectedUzuId, mapSelectedScheduleId, mapSelectedAreaId, serverTime))
            {
                this._panelTown.OustUzu();
                return;
            }
            UzuUserData uzuUser = DataManager.Uzu.GetUzuUser(mapSelectedUzuId);
            // When the player's last schedule differs from the selected one, cleared progress is
            // reset for the new schedule before the panel is initialized.
            if (uzuUser != null && uzuUser.last_schedule_id != mapSelectedScheduleId)
            {
                uzuUser.ResetCleared(mapSelectedScheduleId);
            }
            this._uzu.gameObject.SetActive(true);
            this._uzu.Initialize(this._panelTown, this._panelTown.MapTexManager, mapSelectedUzuId, mapSelectedAreaId, mapSelectedScheduleId);
        }
    }

    /// <summary>
    /// A coroutine that refreshes temporary data forever. It checks once a second whether
    /// _nextTmpUpdateTime has passed, and allows only one request at a time.
    /// </summary>
    private IEnumerator AsyncReceiver()
    {
        bool isExec = true;
        // The interval is read once when the coroutine starts. With an interval of 300 and server
        // time 1000, the first refresh is due after 1300.
        int interval = DataManager.gameinfo.TmpDataRefreshInterval;
        SeqMap._nextTmpUpdateTime = DataManager.getServerTime() + interval;
        for (;;)
        {
            if (isExec)
            {
                yield return new WaitForSeconds(1f);
                // The comparison is strict: with a due time of 1300, the refresh fires at server
                // time 1301 or later.
                if (SeqMap._nextTmpUpdateTime < DataManager.getServerTime())
                {
                    // While the request is out, isExec is false, so the loop only yields a frame
                    // at a time and sends nothing else.
                    isExec = false;
                    DataManager.accessor.refreshTmpData(delegate (DP_RESULT result)
                    {
                        // The callback ignores the result: a failed refresh still schedules the
                        // next one a full interval later.
                        isExec = true;
                        SeqMap._nextTmpUpdateTime = DataManager.getServerTime() + interval;
                    });
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Brings the refresh forward when about 30% of the interval has passed since it was scheduled.
    /// Setting the due time to 0 makes the AsyncReceiver coroutine send a request on its next
    /// check.
    /// </summary>
    private void checkRefreshTmpData()
    {
        // The division is integer and runs before the multiply. With an interval of 300 it gives
        // 30 × 7 = 210, so with the next refresh due at 1300, num is 1090 and any server time
        // after 1090 forces a refresh. An interval of 15 gives 7, not 10.5.
        int num = SeqMap._nextTmpUpdateTime - DataManager.gameinfo.TmpDataRefreshInterval / 10 * 7;
        if (num < DataManager.getServerTime())
        {
            SeqMap._nextTmpUpdateTime = 0;
        }
    }
}
