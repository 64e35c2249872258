/*
 * Runs the teacher-and-student notices that the map screen shows one after another, with each
 * method handling the notice kind selected by _notifyMode. Most notices lazily load a panel prefab
 * under _nullCommonDialog, show it, and in the panel's close callback dismiss and forget the panel
 * before choosing the next mode. Several take one entry off a queue in DataManager.teacher.data
 * and keep the same mode while that queue still holds entries; otherwise they move on with
 * NextNotifyMode(). Some closes first send a request through DataManager.accessor and show a
 * result dialog, coin panel or error window. The thanks path runs from showStudentAchievementS to
 * SendThanksAchievement or SendThanksGraduate, which also update local teacher, friend and helper
 * state.
 */
using UnityEngine;
using System;
using Ionic.Zlib;

public partial class SeqMap : MonoBehaviour
{
	#region Modes
	/// <summary>
	/// Shows the teacher-selection panel only to a player for whom IsStudentCandidate() holds; for
	/// anyone else the mode advances at once. Unlike the queue-driven notices, _notifyMode is not
	/// touched here while the panel is open. It changes only when the panel or the follow-up dialog
	/// closes.
	/// </summary>
	private void showSelectTeacher()
	{
		if ((DataManager.teacher != null) && (DataManager.teacher.data != null) && DataManager.teacher.data.IsStudentCandidate()) {
			if (_panelSelectTeacher == null) {
				// The panel is created once and reused until a close callback sets the field back
				// to null, so the next call loads a fresh instance.
				GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_SelectTeacher") as GameObject);
				_panelSelectTeacher = obj.GetComponent<PanelSelectTeacher>();
			}

			if (_panelSelectTeacher != null) {
				_panelSelectTeacher.Initialize();
				_panelSelectTeacher.BringIn(delegate(bool ret)
				{
					// Unity's overloaded == reports a destroyed MonoBehaviour as null, so a
					// callback that arrives after the map object is gone returns here without
					// touching its fields. Every callback below repeats this guard.
					DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}

					_panelSelectTeacher.Dismiss(true);
					_panelSelectTeacher = null;

					//表示完了フラグ立てる
					PlayerPrefs.SetInt(SeqMap._playerPrefsStudentOpenInfo, 1);

					// ret true means the player went on with an application. Otherwise a dialog
					// explains that an application can still be made from the friend screen, and
					// the mode advances only when that dialog is closed.
					if (ret) {
						//受け付けた場合
						_notifyMode = NextNotifyMode();
					}
					else {
						//YESだけど師匠申請画面を閉じた場合
						CreateCommonDialog();
						String txt = "師匠への申請は、フレンド画面から行うことができます。\n";
						txt += "師匠を探す場合は、メニュー内のフレンド画面より\n";
						txt += "「師匠を探す」を選択してください。";
						_commonDialog.SetCommonDialog(delegate(bool sel)
						{
							DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
							if (this == null) {
								return;
							}

							SoundManager.GetSePlayer().PlaySE("SE_FIX");

							_commonDialog.Dismiss(true);
							_commonDialog = null;

							_notifyMode = NextNotifyMode();
						}, PanelCommonDialog.TitleType.CommonBase, "師匠申請について", txt, true, false);
						_commonDialog.SetOKButtonTxt("OK");
					}
				});		
			}
		}
		else {
			_notifyMode = NextNotifyMode();
		}
	}

	/// <summary>
	/// Shows one entry from lostStudentList per call. The close callback reselects
	/// TeacherLostStudent while entries remain, so three queued students mean three passes through
	/// this method, each ending with the queue one shorter.
	/// </summary>
	private void showLostStudent()
	{
		if (_panelLostStudent == null) {
			GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_LostStudent") as GameObject);
			_panelLostStudent = obj.GetComponent<PanelLostStudent>();
		}

		if ((_panelLostStudent != null) && (DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.lostStudentList != null) && (DataManager.teacher.data.lostStudentList.Count > 0)) {
			FriendInfo	info = DataManager.teacher.data.lostStudentList.Dequeue();

			_panelLostStudent.Initialize(info);
			_panelLostStudent.BringIn(delegate(bool ret)
			{
				DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}

				_panelLostStudent.Dismiss(true);
				_panelLostStudent = null;

				if (DataManager.teacher.data.lostStudentList.Count > 0) {
					_notifyMode = NotifyMode.TeacherLostStudent;
				}
				else {
					_notifyMode = NextNotifyMode();
				}
			});
		}
		// Reached right after BringIn returns, or when nothing was queued. _notifyMode therefore
		// advances immediately, and the close callback assigns it again when the panel is
		// dismissed. The same ending appears in the other queue-driven methods.
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Same one-entry-per-pass loop as showLostStudent, driven by getStudentList and re-entered
	/// through TeacherGetStudent.
	/// </summary>
	private void showGetStudent()
	{
		if (_panelGetStudent == null) {
			GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_GetStudent") as GameObject);
			_panelGetStudent = obj.GetComponent<PanelGetStudent>();
		}

		if ((_panelGetStudent != null) && (DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.getStudentList != null) && (DataManager.teacher.data.getStudentList.Count > 0)) {
			FriendInfo	info = DataManager.teacher.data.getStudentList.Dequeue();

			_panelGetStudent.Initialize(info);
			_panelGetStudent.BringIn(delegate(bool ret)
			{
				DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}

				_panelGetStudent.Dismiss(true);
				_panelGetStudent = null;

				if (DataManager.teacher.data.getStudentList.Count > 0) {
					_notifyMode = NotifyMode.TeacherGetStudent;
				}
				else {
					_notifyMode = NextNotifyMode();
				}
			});
		}
		_notifyMode = NextNotifyMode();
	}

	//------------------------------------------------------
	// 師匠の成果
	//------------------------------------------------------
	private void showStudentAchievementT()
	{
		// Shows one entry from achivementDataList per pass. Accepting the panel sends a friend
		// offer to that entry's user, and the queue continues the same way whether the offer
		// succeeds, fails or is declined.
		if (_panelStudentAchievementT == null) {
			GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_StudentAchievementT") as GameObject);
			_panelStudentAchievementT = obj.GetComponent<PanelStudentAchievementT>();
		}

		if ((_panelStudentAchievementT != null) && (DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.achivementDataList != null) && (DataManager.teacher.data.achivementDataList.Count > 0)) {
			// The dequeued entry is captured by the callbacks below, so its name and uid stay
			// available after it has left the queue.
			TeacherRewardData	achivementData = DataManager.teacher.data.achivementDataList.Dequeue();

			_panelStudentAchievementT.Initialize(achivementData);
			_panelStudentAchievementT.BringIn(delegate(bool ret)
			{
				DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}

				_panelStudentAchievementT.Dismiss(true);
				_panelStudentAchievementT = null;

				if(ret) {
					// The progress icon covers the request. The callback hides it before the
					// destroyed-object check, so the icon is cleared even if the map is gone.
					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.friendCommand(delegate(DP_RESULT result)
					{
						SequenceManager.ShowProgressIcon(false);

						DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}

						// On OK, the dialog names the user who was sent the offer.
						if (result == DP_RESULT.OK) {
							CreateCommonDialog();
							String titleStr = achivementData.user_info.name + "さんにフレンド申請を送りました";
							_commonDialog.SetCommonDialog(delegate(bool sel)
							{
								DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
								if (this == null) {
									return;
								}

								SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

								_commonDialog.Dismiss(true);
								_commonDialog = null;

								if (DataManager.teacher.data.achivementDataList.Count > 0) {
									_notifyMode = SeqMap.NotifyMode.TeacherStudentAchievementT;
								}
								else {
									_notifyMode = NextNotifyMode();
								}
							}, PanelCommonDialog.TitleType.CommonBase, "フレンド申請", titleStr, true, false);
							_commonDialog.SetOKButtonTxt("OK");
						}
						else {
							// On failure, the dialog body comes from SeqFriend.GetFriendErrMsg for
							// the returned result. Closing it continues the queue just like the
							// success branch.
							CreateCommonDialog();
							String titleStr = achivementData.user_info.name + "さんにフレンド申請を送りました";
							_commonDialog.SetCommonDialog(delegate(bool sel)
							{
								DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
								if (this == null) {
									return;
								}

								SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

								_commonDialog.Dismiss(true);
								_commonDialog = null;

								if (DataManager.teacher.data.achivementDataList.Count > 0) {
									_notifyMode = SeqMap.NotifyMode.TeacherStudentAchievementT;
								}
								else {
									_notifyMode = NextNotifyMode();
								}
							}, PanelCommonDialog.TitleType.CommonBase, "フレンド申請", SeqFriend.GetFriendErrMsg(result, "申請"), true, false);
							_commonDialog.SetOKButtonTxt("OK");
						}
					}, FRIEND_OPERATION.OFFER, achivementData.user_info.uid);
				}
				else {
					// Declining sends no request and goes straight to the queue check.
					if (DataManager.teacher.data.achivementDataList.Count > 0) {
						_notifyMode = SeqMap.NotifyMode.TeacherStudentAchievementT;
					}
					else {
						_notifyMode = NextNotifyMode();
					}
				}
			});
		}
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Offers, one entry of resetableStudentList at a time, to end the relationship with that
	/// student. Accepting sends teacherResetFromTeacher with the student's uid.
	/// </summary>
	private void showReleaseStudent()
	{
		if (_panelReleaseConnection01 == null) {
			GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_ReleaseConnection01") as GameObject);
			_panelReleaseConnection01 = obj.GetComponent<PanelReleaseConnection01>();
		}

		if ((_panelReleaseConnection01 != null) && (DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.resetableStudentList != null) && (DataManager.teacher.data.resetableStudentList.Count > 0)) {
			FriendInfo	info = DataManager.teacher.data.resetableStudentList.Dequeue();

			_panelReleaseConnection01.Initialize(info, false);
			_panelReleaseConnection01.BringIn(delegate(bool ret)
			{
				DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}

				_panelReleaseConnection01.Dismiss(true);
				_panelReleaseConnection01 = null;

				// ret false skips the request and just continues with any remaining resettable
				// students.
				if (ret) {
					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.teacherResetFromTeacher(delegate(DP_RESULT ret2)
					{
						SequenceManager.ShowProgressIcon(false);

						DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}

						if (ret2 == DP_RESULT.OK) {
							CreateCommonDialog();
							String msg = "師弟関係を解除しました";
							_commonDialog.SetCommonDialog(delegate(bool sel)
							{
								DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
								if (this == null) {
									return;
								}

								SoundManager.GetSePlayer().PlaySE("SE_FIX");

								_commonDialog.Dismiss(true);
								_commonDialog = null;

								// The local ReleaseStudent(info.uid) runs only after the server
								// accepted the reset and the success dialog was closed. On any
								// error the local data for this student is left as it was.
								DataManager.teacher.data.ReleaseStudent(info.uid);
								if (DataManager.teacher.data.resetableStudentList.Count > 0) {
									_notifyMode = NotifyMode.TeacherReleaseStudent;
								}
								else {
									_notifyMode = NextNotifyMode();
								}
							}, PanelCommonDialog.TitleType.None, String.Empty, msg, true, false);
							_commonDialog.SetOKButtonTxt("OK");
						}
						else {
							String errMsg;

							// ERR_TEACHER_RESET_REJECT gets its own message (the student started a
							// battle). Every other code is shown as a network error with the
							// numeric result appended after "Err:".
							if (ret2 == DP_RESULT.ERR_TEACHER_RESET_REJECT) {
								//弟子がバトルに挑戦したため、師弟関係の解除に失敗しました。
								errMsg = "弟子がバトルに挑戦したため、\n師弟関係の解除に失敗しました。";
							}
							else {
								//ネットワークエラー
								//師弟関係の解除に失敗しました。
								errMsg = "[D61900]ネットワークエラー[-]\n師弟関係の解除に失敗しました。\n(Err: " + (int)ret2 + ")";
							}

							SystemWindow.SetErrorWindow(delegate(bool res)
							{
								DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
								if (this == null) {
									return;
								}

								// After an error the loop still moves on to the next queued
								// student, because this one was already dequeued.
								if (DataManager.teacher.data.resetableStudentList.Count > 0) {
									_notifyMode = NotifyMode.TeacherReleaseStudent;
								}
								else {
									_notifyMode = NextNotifyMode();
								}
							},
							errMsg, "OK", null);
						}
					}, info.uid);
				}
				else {
					if (DataManager.teacher.data.resetableStudentList.Count > 0) {
						_notifyMode = NotifyMode.TeacherReleaseStudent;
					}
					else {
						_notifyMode = NextNotifyMode();
					}
				}
			});
		}
		_notifyMode = NextNotifyMode();
	}


	//------------------------------------------------------
	// 弟子の成果
	//------------------------------------------------------
	private void showStudentProgress()
	{
		// Has no queue. The panel collects a reward JSON string and whether a student can be
		// cheered, and its close sends both through one teacherRewardsDailyAchievement call.
		if (_panelStudentProgress == null) {
			GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_StudentProgress") as GameObject);
			_panelStudentProgress = obj.GetComponent<PanelStudentProgress>();
		}

		if (_panelStudentProgress != null) {
			_panelStudentProgress.Initialize();
			_panelStudentProgress.BringIn(delegate(bool ret)
			{
				DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}

				// Both values are read before Dismiss because the panel reference is cleared on
				// the next lines.
				String	rewardJSONStr = _panelStudentProgress.GetRewardJSONStr();
				bool	isEnableStudent = _panelStudentProgress.GetEnableStudent();

				_panelStudentProgress.Dismiss(true);
				_panelStudentProgress = null;

				SequenceManager.ShowProgressIcon(true);
				DataManager.accessor.teacherRewardsDailyAchievement(delegate(DP_RESULT ret2)
				{
					SequenceManager.ShowProgressIcon(false);

					DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}

					if (ret2 == DP_RESULT.OK) {
						// On OK, the coin panel appears only when isEnableStudent is set;
						// otherwise the pending flag is cleared and the mode advances without any
						// panel.
						if (isEnableStudent) {
							if (_panelGetAlcanaCoin == null) {
								GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_GetAlcanaCoin") as GameObject);
								_panelGetAlcanaCoin = obj.GetComponent<PanelGetAlcanaCoin>();
							}

							if (_panelGetAlcanaCoin != null) {
								// The coin amount stays 0 when clientData or its cheer_reward is
								// missing.
								int	num = 0;
								if ((DataManager.teacher.clientData != null) && (DataManager.teacher.clientData.cheer_reward != null)) {
									num = DataManager.teacher.clientData.cheer_reward.val;
								}

								String msg = String.Empty;
								// The plural message is used when studentList has more than one
								// element. With a null list or a single student the singular form
								// is shown.
								if ((DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.studentList != null) && (DataManager.teacher.data.studentList.Length > 1)) {
									msg = "弟子たちを応援しました！";
								}
								else {
									msg = "弟子を応援しました！";
								}

								_panelGetAlcanaCoin.Initialize(msg, num, false);
								_panelGetAlcanaCoin.BringIn(delegate(bool ret3)
								{
									DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
									if (this == null) {
										return;
									}
									_panelGetAlcanaCoin.Dismiss(true);
									_panelGetAlcanaCoin = null;

									// disciple_reward_not_sent is cleared only on the OK paths.
									// After a network error it stays set.
									DataManager.teacher.data.disciple_reward_not_sent = false;

									_notifyMode = NextNotifyMode();
								});
							}
						}
						else {
							DataManager.teacher.data.disciple_reward_not_sent = false;
							_notifyMode = NextNotifyMode();
						}
					}
					else if (ret2 == DP_RESULT.ERR_TEACHER_WRONG_DATE) {
						// ERR_TEACHER_WRONG_DATE means the day changed before sending.
						// teacherConfirmDisciple is then called whatever happens, and the mode
						// goes to TeacherLostStudent instead of NextNotifyMode. An error window
						// comes first only when a student could be cheered.
						if (isEnableStudent) {
							//日付が変更されたため、送ることができませんでした。
							SystemWindow.SetErrorWindow(delegate(bool res)
							{
								DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
								if (this == null) {
									return;
								}

								SequenceManager.ShowProgressIcon(true);
								DataManager.accessor.teacherConfirmDisciple(delegate(DP_RESULT ret3)
								{
									SequenceManager.ShowProgressIcon(false);

									DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
									if (this == null) {
										return;
									}
									_notifyMode = NotifyMode.TeacherLostStudent;
								});
							},
							"日付が変更されたため、送ることができませんでした。", "OK", null);
						}
						else {
							SequenceManager.ShowProgressIcon(true);
							DataManager.accessor.teacherConfirmDisciple(delegate(DP_RESULT ret3)
							{
								SequenceManager.ShowProgressIcon(false);

								DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
								if (this == null) {
									return;
								}
								_notifyMode = NotifyMode.TeacherLostStudent;
							});
						}
					}
					else {
						// Any other result shows a network error with its numeric code, then
						// advances.
						SystemWindow.SetErrorWindow(delegate(bool res)
						{
							DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
							if (this == null) {
								return;
							}
							_notifyMode = NextNotifyMode();
						},
						"[D61900]ネットワークエラー[-]\n通信に失敗しました。\n(Err: " + (int)ret2 + ")", "OK", null);
					}
				}, rewardJSONStr);
			});
		}
		_notifyMode = NextNotifyMode();
	}
	#endregion Modes

	#region Methods
	//------------------------------------------------------
	// 退職確認
	//------------------------------------------------------
	private void showLostTeacher()
	{
		// The dialog body stays empty when there is no lostTeacherInfo; otherwise it names the
		// departed teacher.
		CreateCommonDialog();
		String lastStr = String.Empty;
		if ((DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.lostTeacherInfo != null)) {
			FriendInfo	info = DataManager.teacher.data.lostTeacherInfo;			
			lastStr = info.name + "師匠が去ってしまいました…。\n";

			// The red line urging the player to find a new teacher is appended only when
			// IsStudentCandidate() holds.
			if (DataManager.teacher.data.IsStudentCandidate()) {
				lastStr = lastStr + NGUIFontColorTag.red + "新しい師匠を見つけて、冒険を続けよう！";
			}
		}

		_commonDialog.SetCommonDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

			_commonDialog.Dismiss(true);
			_commonDialog = null;

			// Clearing lostTeacherInfo keeps this notice from being raised again.
			// showSelectTeacher is then called directly and applies its own candidate check.
			DataManager.teacher.data.lostTeacherInfo = null;
			showSelectTeacher();
		}, PanelCommonDialog.TitleType.CommonBase, "師弟関係が解除されました", lastStr, true, false);
		_commonDialog.SetOKButtonTxt("OK");

		// The mode advances while the dialog is still open; the close path calls showSelectTeacher
		// without choosing a mode itself.
		_notifyMode = NextNotifyMode();
	}

	//------------------------------------------------------
	// 受け取るアイテム
	//------------------------------------------------------
	private void showGetRewardItem()
	{
		// Same one-entry-per-pass loop, driven by rewardDataList and re-entered through
		// TeacherGetRewardItem.
		if (_panelGetRewaradItem == null) {
			GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_GetRewardItem") as GameObject);
			_panelGetRewaradItem = obj.GetComponent<PanelGetRewaradItem>();
		}

		if ((_panelGetRewaradItem != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.rewardDataList != null) && (DataManager.teacher.data.rewardDataList.Count > 0)) {
			TeacherRewardData	info = DataManager.teacher.data.rewardDataList.Dequeue();

			_panelGetRewaradItem.Initialize(info);
			_panelGetRewaradItem.BringIn(delegate(bool ret)
			{
				DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}

				_panelGetRewaradItem.Dismiss(true);
				_panelGetRewaradItem = null;

				if (DataManager.teacher.data.rewardDataList.Count > 0) {
					_notifyMode = NotifyMode.TeacherGetRewardItem;
				}
				else {
					_notifyMode = NextNotifyMode();
				}
			});
		}
		_notifyMode = NextNotifyMode();
	}
	//------------------------------------------------------
	// 師匠の行き止まりでお礼送信
	//------------------------------------------------------
	private void SendThanksAchievement(int lv)
	{
		// Sends thanks for reaching lv, which is the rank that showStudentAchievementS took from
		// rankupPresesntList. That entry is already gone from the queue whatever the result.
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.teacherThanksAchievement(delegate(DP_RESULT ret)
		{
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}

			if (ret == DP_RESULT.OK) {
				if (_panelGetAlcanaCoin == null) {
					GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_GetAlcanaCoin") as GameObject);
					_panelGetAlcanaCoin = obj.GetComponent<PanelGetAlcanaCoin>();
				}

				if (_panelGetAlcanaCoin != null) {
					int	num = 0;
					// As in showStudentProgress, the coin amount falls back to 0 when cheer_reward
					// is missing.
					if ((DataManager.teacher.clientData != null) && (DataManager.teacher.clientData.cheer_reward != null)) {
						num = DataManager.teacher.clientData.cheer_reward.val;
					}
					_panelGetAlcanaCoin.Initialize("師匠へお礼を送りました！", num, false);
					_panelGetAlcanaCoin.BringIn(delegate(bool ret2)
					{
						DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						_panelGetAlcanaCoin.Dismiss(true);
						_panelGetAlcanaCoin = null;

						//行き止まりで達成したときも卒業報酬決定・参考賞渡していないかチェック
						if ((DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.teacherInfo != null)) {
							// With teacherInfo present, graduation thanks still pending or another
							// rank-up entry queued reselects TeacherDiscHisReward. In every other
							// case the mode advances.
							if (DataManager.teacher.data.graduate_thanks_pending || DataManager.teacher.data.hasRankupPresentList()) {
								_notifyMode = NotifyMode.TeacherDiscHisReward;
							}
							else {
								_notifyMode = NextNotifyMode();
							}
						}
						else {
							_notifyMode = NextNotifyMode();
						}
					});
				}
			}
			else {
				// On failure an error window is shown and the mode advances.
				SystemWindow.SetErrorWindow(delegate(bool res)
				{
					DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					_notifyMode = NextNotifyMode();
				},
				"[D61900]ネットワークエラー[-]\n通信に失敗しました。\n(Err: " + (int)ret + ")", "OK", null);
			}
		}, lv);
	}
	//------------------------------------------------------
	// 師匠の卒業でお礼送信
	//------------------------------------------------------
	private void SendThanksGraduate(bool friend)
	{
		// friend is the result of the graduation panel. It is sent with teacherThanksGraduate and
		// also passed to the coin panel.
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.teacherThanksGraduate(delegate(DP_RESULT ret)
		{
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}

			if (ret == DP_RESULT.OK) {
				if (_panelGetAlcanaCoin == null) {
					GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_GetAlcanaCoin") as GameObject);
					_panelGetAlcanaCoin = obj.GetComponent<PanelGetAlcanaCoin>();
				}

				if (_panelGetAlcanaCoin != null) {
					int	num = 0;
					if ((DataManager.teacher.clientData != null) && (DataManager.teacher.clientData.cheer_reward != null)) {
						num = DataManager.teacher.clientData.cheer_reward.val;
					}

					_panelGetAlcanaCoin.Initialize("師匠へお礼を送りました！", num, friend);
					_panelGetAlcanaCoin.BringIn(delegate(bool ret2)
					{
						DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						_panelGetAlcanaCoin.Dismiss(true);
						_panelGetAlcanaCoin = null;

						// Clears the pending graduation thanks and teacherInfo locally before the
						// friend list is fetched again.
						DataManager.teacher.data.graduate_thanks_pending = false;

						// フレンドリスト更新
						DataManager.teacher.data.teacherInfo = null;

						// The cached friend list is dropped and marked expired (-1) only when it
						// holds at least one entry.
						if ((DataManager.user != null) && (DataManager.user.friendList != null) && (DataManager.user.friendList.Length > 0)) {
							DataManager.user.friendList = null;
							DataManager.user.FriendListExpire = -1;
						}

						DataManager.accessor.getFriendList(delegate(DP_RESULT result)
						{
							SequenceManager.ShowProgressIcon(false);

							if (result == DP_RESULT.OK) {
								// Marks the helper list as expired when a helper is set, before
								// getHelperList fetches it again.
								if(DataManager.battle.helperMaster != null){
									DataManager.battle.helperValidTime = -1;
								}
								DataManager.accessor.getHelperList(delegate(DP_RESULT res)
								{
									SequenceManager.ShowProgressIcon(false);

									if (res == DP_RESULT.OK) {
										// teacherInfo was set to null above, so
										// TeacherDiscHisReward is chosen only if the refresh
										// assigned it again. Every failure along this chain simply
										// advances.
										if ((DataManager.teacher != null) && (DataManager.teacher.data != null) && (DataManager.teacher.data.teacherInfo != null)) {
											if (DataManager.teacher.data.graduate_thanks_pending || DataManager.teacher.data.hasRankupPresentList()) {
												_notifyMode = SeqMap.NotifyMode.TeacherDiscHisReward;
											}
											else {
												_notifyMode = NextNotifyMode();
											}
										}
										else {
											_notifyMode = NextNotifyMode();
										}
									}
									else {
										_notifyMode = NextNotifyMode();
									}
								});
								// The icon is shown right after each request is issued, and that
								// request's callback hides it again.
								SequenceManager.ShowProgressIcon(true);

							}
							else {
								_notifyMode = NextNotifyMode();
							}
						}, true);
						SequenceManager.ShowProgressIcon(true);
					});
				}
			}
			else {
				SystemWindow.SetErrorWindow(delegate(bool res)
				{
					DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					_notifyMode = NextNotifyMode();
				},
				"[D61900]ネットワークエラー[-]\n通信に失敗しました。\n(Err: " + (int)ret + ")", "OK", null);
			}
		}, friend);
	}

	/// <summary>
	/// Picks which thanks notice to show. A queued rank-up entry is dequeued and shown as a Normal
	/// achievement with that rank. Otherwise a graduation notice is shown using graduate_rank from
	/// master data, which stays 0 when the setting is missing.
	/// </summary>
	private void showStudentAchievementS()
	{
		if (_panelStudentAchievementS == null) {
			GameObject	obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Friend/Teacher/Panel_StudentAchievementS") as GameObject);
			_panelStudentAchievementS = obj.GetComponent<PanelStudentAchievementS>();
		}

		if ((_panelStudentAchievementS != null) && (DataManager.teacher != null) && (DataManager.teacher.data != null)) {
			FriendInfo 	friend = DataManager.teacher.data.teacherInfo;
			bool 		rankup = DataManager.teacher.data.hasRankupPresentList();
			int 		rank = 0;

			if(rankup) {
				//行き止まり参考賞の場合
				rank = DataManager.teacher.data.rankupPresesntList.Dequeue();
				_panelStudentAchievementS.Initialize(friend, TeacherRewardData.AchivementType.Normal, rank);
			}
			else {
				if ((DataManager.teacher.masterData != null) && (DataManager.teacher.masterData.setting != null)) {
					rank = DataManager.teacher.masterData.setting.graduate_rank;
				}
				_panelStudentAchievementS.Initialize(friend, TeacherRewardData.AchivementType.Graduatiton, rank);
			}

			_panelStudentAchievementS.BringIn(delegate(bool ret)
			{
				DebugUtils.Assert(this != null,	"Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}

				_panelStudentAchievementS.Dismiss(true);
				_panelStudentAchievementS = null;

				// rankup and rank are captured when the panel opens, so the close sends the thanks
				// type that was displayed.
				if (rankup) {
					SendThanksAchievement(rank);
				}
				else {
					// The panel's bool result becomes the friend flag for the graduation thanks.
					SendThanksGraduate(ret);
				}
			});
		}
		// The mode advances at once; SendThanksAchievement or SendThanksGraduate sets it again
		// after its request completes.
		_notifyMode = NextNotifyMode();
	}
	#endregion Methods
}
