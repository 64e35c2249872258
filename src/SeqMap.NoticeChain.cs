/*
 * Shows the map screen's pop-up notices one at a time, using the `_notifyMode` field as the
 * current step. `CheckNotification` reads that step and does one of two things: it opens the
 * step's panel, or it sets `_notifyMode` to a fixed next step and calls itself again, so several
 * empty steps can be passed in one call. `NextNotifyMode` moves to the following enum value, or to
 * None during a tutorial. The show methods and their close callbacks use it to continue the chain.
 * The teacher methods create their panels lazily under `_nullCommonDialog`, call the server
 * through `DataManager.accessor`, and clear flags in `DataManager.teacher` so the same notice's
 * condition no longer holds.
 */
using System;
using System.Linq;
using System.Collections.Generic;


using UnityEngine;
using ContentId = System.Int32;


public partial class SeqMap : MonoBehaviour 	
{
	/// <summary>
	/// Shows one rank-up reward per panel. When the panel closes, the unshown rewards are written
	/// back to `earning.rankup_reward`. If any remain, the mode is set back to
	/// `TeacherDiscHisReward`, so the next check shows the next reward.
	/// </summary>
	private void showRankupReward()
	{
		// The panel is created once and kept in the field. The close callback sets the field to
		// null, so the next reward gets a freshly created panel.
		if (_panelDiscHisReward == null)
		{
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_Disc_His_reward") as GameObject);
			_panelDiscHisReward = obj.GetComponent<PanelDiscHisReward>();
		}

		if (DataManager.battle != null && DataManager.battle.earning != null &&
		    DataManager.battle.earning.rankup_reward != null)
		{
			RankupReward rankupData = null;
			// The array is copied into a queue so the first entry can be taken off and the
			// remainder turned back into an array after the panel closes.
			Queue<RankupReward> rewardQueue = new Queue<RankupReward>(DataManager.battle.earning.rankup_reward);
			
			if (rewardQueue != null)
			{
				// `Dequeue` throws on an empty queue. The `TeacherDiscHisReward` step only calls
				// this method when the array has at least one entry.
				rankupData = rewardQueue.Dequeue();
			}
			
			_panelDiscHisReward.Initialize(rankupData);
			_panelDiscHisReward.BringIn((ret) =>
			{
                // Unity's overloaded `==` reports a destroyed component as null. The callback can
                // fire after this object is gone, so it stops before touching any fields.
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null) { return; }

				_panelDiscHisReward.Dismiss(true);
				_panelDiscHisReward = null;
				
				// Example: with three rewards, the first is shown here and an array of the other
				// two is stored. After the last one, `ToArray` stores an empty array, and the
				// check below moves on.
				DataManager.battle.earning.rankup_reward = rewardQueue.ToArray();
				
				if (DataManager.battle.earning.rankup_reward != null &&
				    DataManager.battle.earning.rankup_reward.Length > 0)
				{
					// Re-entering the same step makes `CheckNotification` call this method again
					// for the next stored reward.
					_notifyMode = NotifyMode.TeacherDiscHisReward;
				}
				else
				{
					_notifyMode = NextNotifyMode();
				}
			});
		}

		// This runs as soon as `BringIn` returns, while the panel may still be open. It also runs
		// when no reward data exists.
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Handles a teacher who can be released. The panel's result chooses between asking the server
	/// to end the relation and falling back to cheering the teacher through `CheerTeacher`.
	/// </summary>
	private void showReleaseTeacher()
	{
		if (_panelReleaseConnection01 == null)
		{
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_ReleaseConnection01") as GameObject);
			_panelReleaseConnection01 = obj.GetComponent<PanelReleaseConnection01>();
		}

		// These conditions repeat the ones the `TeacherTeacherNotLogin` step checks before
		// choosing this method.
		if (_panelReleaseConnection01 != null && DataManager.teacher != null && DataManager.teacher.data != null &&
		    DataManager.teacher.data.not_cheered &&
		    DataManager.teacher.data.IsTeacherResetable())
		{
			FriendInfo teacherInfo = DataManager.teacher.data.teacherInfo;

			_panelReleaseConnection01.Initialize(teacherInfo, true);
			_panelReleaseConnection01.BringIn((ret) =>
			{
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null) { return; }

				_panelReleaseConnection01.Dismiss(true);
				_panelReleaseConnection01 = null;

				// A true result sends the reset request. Any other result cheers the teacher
				// instead.
				if (ret)
				{
					// The flag is cleared before the request is sent, so it stays cleared even if
					// the server call fails.
					DataManager.teacher.data.not_cheered = false;
					// The progress icon is turned off as the first step of the response callback,
					// before the destroyed-object check, so it is hidden in every case.
					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.teacherResetFromStudent((ret2) =>
					{
						SequenceManager.ShowProgressIcon(false);
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) { return; }

						if (ret2 == DP_RESULT.OK)
						{
							// `CreateCommonDialog` fills `_commonDialog`. While that field is
							// non-null, `CheckNotification` returns early, so the chain pauses
							// until the OK handler clears it.
							CreateCommonDialog();

							string txt = "新しい師匠を探して旅を続けよう！\n";
							txt += NGUIFontColorTag.red + "※申請はフレンド画面で行うことができます。[-]";
							_commonDialog.SetCommonDialog((sel) =>
							{
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if (this == null) { return; }

                                SoundManager.GetSePlayer().PlaySE("SE_FIX");
                                _commonDialog.Dismiss();
                                _commonDialog = null;

								// The local teacher reference is dropped only after a successful
								// reset and after the player closes the dialog.
								DataManager.teacher.data.teacherInfo = null;

								_notifyMode = NextNotifyMode();
							},
							PanelCommonDialog.TitleType.CommonBase,
							"師弟関係を解除しました",
							txt,
							true, false);

							_commonDialog.SetOKButtonTxt("OK");
						}
						else
						{
							string txt;
							
							// A reject result gets its own message. Any other failure shows the
							// network error text with the numeric result code appended, for
							// example "(Err: 5)" when the enum value is 5.
							if (ret2 == DP_RESULT.ERR_TEACHER_RESET_REJECT)
							{
								txt = "師匠が応援していたため、\n師弟関係の解除に失敗しました。";
							}
							else
							{
								txt = "[D61900]ネットワークエラー[-]\n師弟関係の解除に失敗しました。" + "\n(Err: " + (int)ret2 + ")";
							}

							SystemWindow.SetErrorWindow((res) =>
							{
                                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                if (this == null) { return; }

								_notifyMode = NextNotifyMode();
							},
							txt, "OK", null);
						}
					});
				}
				else
				{
					CheerTeacher();
				}
			});
		}

		// As in the other show methods, the mode advances right after the panel is opened, or
		// straight away when the conditions fail.
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Shown when the teacher exists but is not resettable. Whatever the panel returns, closing it
	/// leads to `CheerTeacher`.
	/// </summary>
	private void showTeacherNotLogin()
	{
		if (_panelTeacherNotLogin == null)
		{
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_T_not_login") as GameObject);
			_panelTeacherNotLogin = obj.GetComponent<PanelTeacherNotLogin>();
		}
		
		// `teacherInfo` is required here because the panel is initialised with it.
		if (_panelTeacherNotLogin != null && DataManager.teacher != null && DataManager.teacher.data != null &&
		    DataManager.teacher.data.teacherInfo != null)
		{
			FriendInfo teacherInfo = DataManager.teacher.data.teacherInfo;
			
			_panelTeacherNotLogin.Initialize(teacherInfo);
			_panelTeacherNotLogin.BringIn((ret) =>
			{
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null) { return; }

				_panelTeacherNotLogin.Dismiss(true);
				_panelTeacherNotLogin = null;

				CheerTeacher();
			});
		}
		
		// Runs whether or not the panel was opened.
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Sends a cheer request to the teacher and shows the coin reward panel on success or an error
	/// window on failure. Each path advances `_notifyMode` only from its close callback, and this
	/// method does not advance it itself.
	/// </summary>
	public void CheerTeacher()
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.teacherCheerByDisciple((ret2) =>
		{
			SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) { return; }

			if (ret2 == DP_RESULT.OK)
			{
				if (_panelGetAlcanaCoin == null)
				{
					GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_GetAlcanaCoin") as GameObject);
					_panelGetAlcanaCoin = obj.GetComponent<PanelGetAlcanaCoin>();
				}

				if (_panelGetAlcanaCoin != null)
				{
					// The coin amount shown defaults to 0 when the client data or its
					// `cheer_reward` entry is missing.
					int coin = 0;
					
					if (DataManager.teacher.clientData != null &&
					    DataManager.teacher.clientData.cheer_reward != null)
					{
						coin = DataManager.teacher.clientData.cheer_reward.val;
					}
					
					_panelGetAlcanaCoin.Initialize("師匠に呼びかけました！", coin, false);
					_panelGetAlcanaCoin.BringIn((ret3) =>
					{
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) { return; }

						_panelGetAlcanaCoin.Dismiss(true);
						_panelGetAlcanaCoin = null;

						// Clearing `not_cheered` makes the `TeacherTeacherNotLogin` step skip the
						// teacher on later checks.
						DataManager.teacher.data.not_cheered = false;
						
						_notifyMode = NextNotifyMode();
					});
				}
			}
			else
			{
				// A reject result also clears the flag, so that result is not retried as a cheer.
				// Every failure still gets the same network error text with the code.
				if (ret2 == DP_RESULT.ERR_TEACHER_RESET_REJECT)
				{
					DataManager.teacher.data.not_cheered = false;
				}
				
				string txt = "[D61900]ネットワークエラー[-]\n師匠を励ますのに失敗しました。" + "\n(Err: " + (int)ret2 + ")";
				
				SystemWindow.SetErrorWindow((res) =>
				{
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null) { return; }

					_notifyMode = NextNotifyMode();
				},
				txt, "OK", null);
			}
		});
	}

	/// <summary>
	/// Shows the whirlpool (Uzu) feature introduction once. Closing the panel stores a flag in
	/// `PlayerPrefs`, which the `UzuOpenInfo` step reads to skip it afterwards.
	/// </summary>
	private void showUzuOpenInfo()
	{
		if( _panelUzuOpenInfo == null )
		{
			var loadObj = Resources.Load( "2D/Prefab/Uzu/Panel_UzuOpenInfo" ) as GameObject;
			var obj = NGUITools.AddChild( _nullCommonDialog, loadObj );
			_panelUzuOpenInfo = obj.GetComponent<PanelUzuOpenInfo>();
		}

		if (_panelUzuOpenInfo != null )
		{
			_panelUzuOpenInfo.Initialize();
			_panelUzuOpenInfo.BringIn( (mode) =>
			{
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null) { return; }

				_panelUzuOpenInfo.Dismiss(true);
				_panelUzuOpenInfo = null;
				_notifyMode = NextNotifyMode();
                // The stored 1 makes `PlayerPrefs.GetInt(_playerPrefsUzuOpenInfo, 0)` non-zero,
                // which fails the `uzuOpen == 0` test in `CheckNotification`.
                PlayerPrefs.SetInt( _playerPrefsUzuOpenInfo, 1 );
			});

		}

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// True only when the cut-in date check passes and the `totalwar` client data still has its
	/// cut-in flag set. Short-circuit evaluation means the client data is read only after the date
	/// check succeeds.
	/// </summary>
	private bool IsCutin()
	{
		if (IsEnableTotalWarCutInDate() && DataManager.totalwar.clientData.cutin)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Runs one step of the notice chain. Each case either opens its notice, leaving the mode for
	/// that show method or its callback to advance, or sets the next mode and recurses. It stops
	/// when a notice is opened or the mode reaches None. None has no case, so a call in that state
	/// does nothing beyond resetting the login-bonus flag.
	/// </summary>
	private void CheckNotification()
	{
		// While a common dialog, the quick-info panel or an unfinished town conquest result is on
		// screen, no new notice starts. The one exception is the purchase-check wait, which keeps
		// being polled.
		if(_commonDialog != null || PanelQuickInfo.onShow || (_panelTown != null && !_panelTown.isConquestResultEnd()))
		{
			if (_notifyMode == NotifyMode.PurchaseCheckShow)
			{
				waitPurchaseCheck();
			}

			return;
		}

		// Reaching None ends a full pass, so the flag recording that a login bonus was shown is
		// reset for the next pass.
		if (_notifyMode == NotifyMode.None)
		{
			_bAfterLoginBonus = false;
		}
		
		switch (_notifyMode)
		{
		case NotifyMode.CheckEntry:
			// The tutorial-end flag is cleared before the message opens, so the message appears
			// only once.
			if (TutorialManager._showTutorialEndMsg)
			{
				TutorialManager._showTutorialEndMsg = false;
				showTutorialEndMsg();
			}
			else
			{
				_notifyMode = NotifyMode.PurchaseCheck;
				CheckNotification();
			}
			break;

		case NotifyMode.PurchaseCheck:
			// A positive count of pending store purchases opens the purchase check. Otherwise the
			// chain goes on to the app-update check.
			if (PurchasePlugin.GetPurchaseItemNum() > 0)
			{
				showPurchaseCheck();
			}
			else
			{
				_notifyMode = NotifyMode.ApplicationUpdate;
				CheckNotification();
			}
			break;
			
		case NotifyMode.ApplicationUpdate:
			if (AppInit.needSoftUpdate)
			{
				showNeedAppUpdate();
			}
			else
			{
				_notifyMode = NotifyMode.MasterDataUpdate;
				CheckNotification();
			}
			break;
			
		case NotifyMode.MasterDataUpdate:
			// An invalid master data version shows the update notice instead of continuing.
			if (DataManager.MasterDataVersionValid == false)
			{
				this.showUpdateMasterData( true );
			}
			else
			{
				_notifyMode = NotifyMode.APRecover;
				CheckNotification();
			}
			break;
			
		case NotifyMode.APRecover:
			if (DataManager.battle.earning != null &&
			    DataManager.battle.earning.recoverAP > 0)
			{
				showRecoverAPSkill();
			}
			else
			{
				_notifyMode = NotifyMode.RandomDropItem;
				CheckNotification();
			}
			break;

		case NotifyMode.RandomDropItem:
			if (DataManager.battle.earning != null && DataManager.battle.earning.randomDropItem != null && 
			    DataManager.battle.earning.randomDropItem.val > 0)
			{
				showRandomDropItem();
			}
			else
			{
				_notifyMode = NotifyMode.SpecialNews;
				CheckNotification();
			}
			break;

		case NotifyMode.SpecialNews:
			if (DataManager.gameinfo.information != null)
			{
				// `GetInt` returns 0 when the key is absent. The news is shown whenever the stored
				// value differs from the current `information.time`.
				int checkInfo = PlayerPrefs.GetInt("SpecialInformation");
				if (checkInfo != DataManager.gameinfo.information.time)
				{
					showSpecialNews();
				}
				else
				{
					_notifyMode = NotifyMode.LoginNews;
					CheckNotification();
				}
			}
			else
			{
				_notifyMode = NotifyMode.LoginNews;
				CheckNotification();
			}
			break;

		case NotifyMode.LoginNews:
			if (DataManager.session.news != null)
			{
				showLoginNews();
			}
			else
			{
				_notifyMode = NotifyMode.OldLoginBonus;
				CheckNotification();
			}
			break;

		case NotifyMode.OldLoginBonus:
			if (DataManager.session.old_login_bonus != null &&
			    DataManager.session.clientData.old_login_bonus_done == false)
			{
			    showOldLoginBonus();
				// The old and current login bonus steps set this flag. The `MissionInfo` and
				// `CheckFileDownload` steps later read it.
				_bAfterLoginBonus = true;
			}
			else
			{
				_notifyMode = NotifyMode.LoginBonus;
				CheckNotification();
			}
			break;

		case NotifyMode.LoginBonus:
			if (DataManager.session.login_bonus != null &&
			    DataManager.session.clientData.login_bonus_done == false)
			{
				showLoginBonus();
				_bAfterLoginBonus = true;
			}
			else
			{
				_notifyMode = NotifyMode.EventLoginBonus;
				CheckNotification();
            }
			break;

		case NotifyMode.EventLoginBonus:
			if (DataManager.session.login_bonus != null && DataManager.session.login_bonus.event_bonus != null &&
			    DataManager.session.clientData.event_bonus_done == false)
			{
				showEventLoginBonus();
			}
			else
			{
				_notifyMode = NotifyMode.ReturnLoginBonus;
				CheckNotification();
			}
			break;
		
		case NotifyMode.ReturnLoginBonus:
			if (DataManager.session.login_bonus != null && DataManager.session.login_bonus.return_bonus != null &&
			    DataManager.session.clientData.return_bonus_done == false)
			{
				showReturnLoginBonus();
			}
			else
			{
				_notifyMode = NotifyMode.MissionInfo;
				CheckNotification();
			}
			break;

		case NotifyMode.MissionInfo:
			// Mission info is only offered in a pass where a login bonus was shown.
			if (_bAfterLoginBonus)
			{
				showMissionInfo();
			}
			else
			{
				_notifyMode = NotifyMode.HelpBonus;
				CheckNotification();
			}
			break;

		case NotifyMode.HelpBonus:
			if (DataManager.session.help_bonus != null)
			{
				showHelpBonus();
			}
			else
			{
				_notifyMode = NotifyMode.ATOMReward;
				CheckNotification();
			}
			break;
		
		case NotifyMode.ATOMReward:
			if (ATOMUtil.CheckScheme())
			{
				checkATOMReward();
			}
			else
			{
				_notifyMode = NotifyMode.MainStoryCapCheck;
				CheckNotification();
			}
			break;
			
		case NotifyMode.MainStoryCapCheck:
			if (isCappedQuestOpened())
			{
				showCappedQuestOpened();
			}
			else
			{
				_notifyMode = NotifyMode.SupporterOpenInfo;
				CheckNotification();
			}
			break;

		case NotifyMode.SupporterOpenInfo:
		{
			// A stored 0, which is also the default for a missing key, means this introduction has
			// not been recorded as shown.
			int supporterOpen = PlayerPrefs.GetInt("SupporterOpen");
			if (supporterOpen == 0 && PartyManager.IsSupporterSkillOpen())
			{
				showSupporterOpenInfo();
			}
			else
			{
				_notifyMode = NotifyMode.SearchAreaOpenInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.SearchAreaOpenInfo:
		{
			int searchAreaOpen = PlayerPrefs.GetInt("SearchAreaOpen");
			if (searchAreaOpen == 0 && DataManager.search.isSearchMaterialOpen())
			{
				showSearchAreaOpenInfo();
			}
			else
			{
				_notifyMode = NotifyMode.MFOpenInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.MFOpenInfo:
		{
			// The media factory notice is due when all main quests are done or the next main
			// quest's episode index is above 10. It is shown only if the `MFWorldOpen` key is
			// still 0.
			bool bMediaFactoryOpen = false;

			int mfWorldOpen = PlayerPrefs.GetInt("MFWorldOpen");

			QuestDigest mainQuest = DataManager.quest.nextMainQuest;

			if (mainQuest == null)
			{
				// メインクエストを全て終了したなら表示する
				bMediaFactoryOpen = true;
			}
			else
			{
				EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(mainQuest.quest_id);
				// Example: an episode index of 11 makes the area open, while an index of 10 or a
				// missing `episodeDesc` leaves it closed.
				if (episodeDesc != null && episodeDesc.index > 10)
				{
					// 次のメインクエストが（ゲートウェイ4 10話以降）なら表示する
					bMediaFactoryOpen = true;
				}
			}

			if (bMediaFactoryOpen && mfWorldOpen == 0)
			{
				showMediaFactoryAreaOpenInfo();
			}
			else
			{
				_notifyMode = NotifyMode.AlchemyOpenInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.AlchemyOpenInfo:
		{
			int alchemyOpen = PlayerPrefs.GetInt(_playerPrefsAlchemyOpenInfo);
			if (alchemyOpen == 0 && DataManager.alchemy != null && DataManager.alchemy.IsAlchemyOpen())
			{
				showAlchemyOpenInfo();
			}
			else
			{
				_notifyMode = NotifyMode.NewMissionInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.NewMissionInfo:
		{
			bool newMission = DataManager.missionlist.IsExistNewMission(MissionType.NormalMission);
			bool newEvent = DataManager.missionlist.IsExistNewMission(MissionType.EventMission);
			
			if (newMission || newEvent)
			{
				showNewMissionAdded(newMission, newEvent);
			}
			else
			{
				_notifyMode = NotifyMode.CampaignClearPresent;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.CampaignClearPresent:
		{
			if (DataManager.quest.hasCampaignPresent)
			{
				// The flag is cleared before the present is shown, so it is offered once.
				DataManager.quest.hasCampaignPresent = false;
				showCampaignClearPresent();
			}
			else
			{
				_notifyMode = NotifyMode.NewCampaignInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.NewCampaignInfo:
		{
			// The new campaign quests are copied into `_newCampaignQuestList`, and the
			// `NewCampaignInfoLoop` step works from that copy.
			_newCampaignQuestList = new List<int>(DataManager.quest.getNewCampaignQuestList());
			
			if (_newCampaignQuestList == null || _newCampaignQuestList.Count == 0)
			{
				_notifyMode = NotifyMode.ReviewRequestInfo;
				CheckNotification();
			}
			else
			{
				// A non-empty list moves to the next enum value without recursing. The loop step
				// then takes effect on the next call.
				_notifyMode = NextNotifyMode();
			}
			break;
		}

		case NotifyMode.NewCampaignInfoLoop:
		{
			// The loop step repeats while the list has entries. Once it is empty, the stored list
			// in `DataManager.quest` is cleared and the chain branches on whether
			// `READ_CHAIN_QUEST` is set.
			if (_newCampaignQuestList.Count == 0)
			{
				DataManager.quest.clearNewChampaignQuestList();

				if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_CHAIN_QUEST) == false)
				{
					_notifyMode = NotifyMode.FirstCampaginInfo;
					CheckNotification();
				}
				else
				{
					_notifyMode = NotifyMode.ReviewRequestInfo;
					CheckNotification();
				}
			}
			else
			{
				showNewCampaignShow();
			}
			break;
		}

		case NotifyMode.FirstCampaginInfo:
		{
			// This step has no condition. It is reached only from the loop step when
			// `READ_CHAIN_QUEST` is unset.
			showFirstCampaignInfo();
			break;
		}

		case NotifyMode.ReviewRequestInfo:
		{
			if (DataManager.gameinfo.settings.review &&
				    DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_REVIEW_OFFER) == false)
			{
				int questID = DataManager.quest.lastClearedQuestID;

				if (DataManager.episode.isLastEpisode(questID))
				{
					QuestDigest questDigest = DataManager.quest.findDigest(questID);
					EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(questID);

					// The review request is offered only when the last cleared quest ends a
					// main-quest episode whose index is 0, the server enables it and the user has
					// not read it.
					if (questDigest.type == QuestType.Main && episodeDesc.index == 0)
					{
						// The user flag is sent with an empty callback, so the result is ignored.
						// The `break` below leaves the switch and skips the fall-through to the
						// exp bonus step.
						DataManager.accessor.updateUserFlag((r) => { }, 
						                                    USER_FLAGS.READ_REVIEW_OFFER);
						showReviewRequestInfo();
						break;
					}
				}
			}

			_notifyMode = NotifyMode.FirstExpBonusInfo;
			CheckNotification();
			break;
		}

		case NotifyMode.FirstExpBonusInfo:
		{
			int expBonusInfoDate = PlayerPrefs.GetInt("ExpBonusInfoDate");
			
			// Example: with a stored date of 0 and a bonus end of 1000, the notice shows and 1000
			// is stored. Next time, 1000 > 1000 fails, so it is skipped until a later end value
			// arrives.
			if (DataManager.navigation != null &&
			    DataManager.navigation.data != null && DataManager.navigation.data.exp_bonus != null &&
			    DataManager.navigation.data.exp_bonus.end > expBonusInfoDate) {
				showExpBonusInfo();
				PlayerPrefs.SetInt("ExpBonusInfoDate", DataManager.navigation.data.exp_bonus.end);
			} else {
				_notifyMode = NotifyMode.FirstExpBonusFinishInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.FirstExpBonusFinishInfo:
		{
			int expBonusInfoDate       = PlayerPrefs.GetInt("ExpBonusInfoDate");
			int expBonusInfoFinishDate = PlayerPrefs.GetInt("ExpBonusInfoFinishDate");
			int isBiginer              = PlayerPrefs.GetInt("isBiginer");
			
			// Example: with a stored bonus end of 1000, a finish date of 0, `isBiginer` 1 and
			// server time 1200, the end has passed, so the notice shows. Finish is then set to
			// 1000 and `isBiginer` to 0.
			if (isBiginer == 1 && expBonusInfoDate > expBonusInfoFinishDate && expBonusInfoDate < DataManager.getServerTime())
			{
				showExpBonusFinishInfo();
				PlayerPrefs.SetInt("ExpBonusInfoFinishDate", expBonusInfoDate);
				PlayerPrefs.SetInt("isBiginer", 0);
			}
			else
			{
				_notifyMode = NotifyMode.CoverPtPresent;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.CoverPtPresent:
		{
			if (DataManager.cover != null && DataManager.cover.text != null && DataManager.cover.text.Length > 0)
			{
				showCoverPtPresent();
			}
			else
			{
				_notifyMode = NotifyMode.TotalWarAdvanceInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TotalWarAdvanceInfo:
		{
			if (DataManager.gameinfo.totalWar != null)
			{
				int totalWarID = DataManager.gameinfo.totalWar.totalwar_id;

				if (totalWarID > 0 && 
					totalWarID != PlayerPrefs.GetInt("TotalWarID"))
				{
					// The dates are compared by year, month and day, not by timestamp, so
					// `showTotalWarProgressInfo` gets true on any time during the start day.
					DateTime now = DataManager.getDateTime(DataManager.getServerTime());
					DateTime date = DataManager.getDateTime(DataManager.gameinfo.totalWar.event_start);

					// 日付の比較なので注意
					if ((now.Year != date.Year) ||
						(now.Month != date.Month) ||
						(now.Day != date.Day))
					{
						showTotalWarProgressInfo(false);
					}
					else
					{
						// 開始日
						showTotalWarProgressInfo(true);
					}

					// Storing the ID shows this notice once for each total war ID.
					PlayerPrefs.SetInt("TotalWarID", totalWarID);
				}
				else
				{
					_notifyMode = NotifyMode.TotalWarAppeared;
					CheckNotification();
				}
			}
			else
			{
				_notifyMode = NotifyMode.TotalWarAppeared;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TotalWarAppeared:
		{
			if (DataManager.gameinfo.totalWar != null)
			{
				if (DataManager.totalwar.clientData.cutin)
				{
					CreateTotalWarCutIn();
					// The cut-in flag is cleared after the cut-in is created, so it plays once.
					DataManager.totalwar.clientData.cutin = false;
				}
				else
				{
					_notifyMode = NotifyMode.ConquestPtPresent;
					CheckNotification();
				}
			}
			else
			{
				_notifyMode = NotifyMode.ConquestPtPresent;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.ConquestPtPresent:
		{
			if (DataManager.conquest != null && DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0 && DataManager.conquest.isConquestPlayable())
			{
				showConquestPtPresent();
			}
			else
			{
				_notifyMode = NotifyMode.UzuOpenInfo;
				CheckNotification();
			}
			break;
		}


		case NotifyMode.UzuOpenInfo:
		{
			// The notice requires the stored flag to still be 0, the feature to be open, and at
			// least one whirlpool to be present at the current server time.
			int uzuOpen = PlayerPrefs.GetInt( _playerPrefsUzuOpenInfo, 0 );
			bool isUzuOpen = daUzu.IsUzuOpen();
			bool isUzuAppear = false;

			if( DataManager.Uzu != null )
			{
				isUzuAppear = DataManager.Uzu.IsSomeUzuAppear( DataManager.getServerTime() );
			}

			if (uzuOpen == 0 &&  isUzuOpen && isUzuAppear )
			{
				showUzuOpenInfo();
			}
			else
			{
				_notifyMode = NotifyMode.SearchEnd;
				this.CheckNotification();
			}
			break;
		}

		case NotifyMode.SearchEnd:
		{
			if (_showSearchEnd)
			{
				ShowSearchEndEffect();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherOpenInfo;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherOpenInfo:
		{
			int teacherOpenInfo = PlayerPrefs.GetInt(_playerPrefsTeacherOpenInfo);
			if (teacherOpenInfo == 0 &&
			    DataManager.teacher != null && DataManager.teacher.data != null && DataManager.teacher.data.IsTeacherCandidate())
			{
				showTeacherOpenInfo();
			}
			else
			{
				_notifyMode = NotifyMode.StudentOpenInfo;
				CheckNotification();
			}
			break;
		}
		case NotifyMode.StudentOpenInfo:
		{
			int studentOpenInfo = PlayerPrefs.GetInt(_playerPrefsStudentOpenInfo);
			if (studentOpenInfo == 0 &&
			    DataManager.user != null && DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.IsStudentCandidate() && DataManager.teacher.data.teacherInfo == null &&
			    DataManager.teacher.data.lostTeacherInfo == null)
			{
				showStudentOpenInfo();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherLostStudent;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherLostStudent:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.lostStudentList != null &&
			    DataManager.teacher.data.lostStudentList.Count > 0)
			{
				showLostStudent();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherGetStudent;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherGetStudent:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.getStudentList != null &&
			    DataManager.teacher.data.getStudentList.Count > 0)
			{
				showGetStudent();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherStudentAchievementT;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherStudentAchievementT:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null && DataManager.teacher.data.IsTeacherCandidate() &&
			    DataManager.teacher.data.achivementDataList != null &&
			    DataManager.teacher.data.achivementDataList.Count > 0)
			{
				showStudentAchievementT();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherReleaseStudent;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherReleaseStudent:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.disciple_reward_not_sent &&
			    DataManager.teacher.data.resetableStudentList != null &&
			    DataManager.teacher.data.resetableStudentList.Count > 0)
			{
				showReleaseStudent();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherStudentProgress;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherStudentProgress:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.disciple_reward_not_sent &&
			    DataManager.teacher.data.studentList != null && DataManager.teacher.data.studentList.Length > 0)
			{
				showStudentProgress();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherDiscHisReward;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherDiscHisReward:
		{
			if (DataManager.battle != null && DataManager.battle.earning != null &&
			    DataManager.battle.earning.rankup_reward != null &&
			    DataManager.battle.earning.rankup_reward.Length > 0)
			{
				showRankupReward();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherStudentAchievementS;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherStudentAchievementS:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.teacherInfo != null &&
			    (DataManager.teacher.data.graduate_thanks_pending || DataManager.teacher.data.hasRankupPresentList()))
			{
				showStudentAchievementS();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherGetRewardItem;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherGetRewardItem:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.rewardDataList != null && DataManager.teacher.data.rewardDataList.Count > 0)
			{
				showGetRewardItem();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherLostTeacher;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherLostTeacher:
		{
			if (DataManager.teacher != null && DataManager.teacher.data != null && 
			    DataManager.teacher.data.IsLostTeacher())
			{
				showLostTeacher();
			}
			else
			{
				_notifyMode = NotifyMode.TeacherTeacherNotLogin;
				CheckNotification();
			}
			break;
		}

		case NotifyMode.TeacherTeacherNotLogin:
			if (DataManager.teacher != null && DataManager.teacher.data != null &&
			    DataManager.teacher.data.not_cheered &&
			    DataManager.teacher.data.IsExistTeacher())
			{
				// A resettable teacher gets the release dialog, while any other existing teacher
				// gets the not-logged-in panel. Both end by cheering unless the relation is reset.
				if (DataManager.teacher.data.IsTeacherResetable())
				{
					showReleaseTeacher();
				}
				else
				{
					showTeacherNotLogin();
				}
			}
			else
			{
				_notifyMode = NotifyMode.CheckFileDownload;
				CheckNotification();
			}
			break;
		case NotifyMode.CheckFileDownload:
			if (_bAfterLoginBonus)
			{
				// "Weapon" is passed as the only tag to `getNonExistFileList`, whose result is the
				// list of missing files counted below.
				List<string> fileAlreadyExproreTags = new List<string>();
				fileAlreadyExproreTags = new List<string>();
				fileAlreadyExproreTags.Add("Weapon");
				List<string> targeNameList = DataManager.file.getNonExistFileList(null, fileAlreadyExproreTags, null, false);
				
				// A bulk download is suggested only after a login bonus and when more than 30
				// files are missing. For example, 31 missing files shows it and 30 does not.
				if (targeNameList.Count > 30)
				{
					showFileDownloadRecommend();
				}
				else
				{
					// This is the last step. Setting None without recursing ends the pass, and the
					// next call resets `_bAfterLoginBonus`.
					_notifyMode = NotifyMode.None;
				}
			}
			else
			{
				_notifyMode = NotifyMode.None;
			}
			break;
		}
	}

	/// <summary>
	/// Returns the step after the current one. During a tutorial it returns None, which stops the
	/// chain.
	/// </summary>
	private NotifyMode NextNotifyMode()
	{
		if (SequenceManager.IsTutorial())
		{
			return NotifyMode.None;
		}

		// The pre-increment changes `_notifyMode` itself and returns the new value. The order of
		// the `NotifyMode` values therefore sets the order of the steps, and callers that assign
		// the result store the same value again.
		return ++_notifyMode;
	}
}
