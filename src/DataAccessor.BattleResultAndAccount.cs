/*
 * Sends battle results, raid, mission, recovery and account requests to the game server as
 * `_provider` API coroutines, and applies each JSON reply to the shared `DataManager` state. Most
 * methods follow one pattern. They call `CheckInstance`, build a query path (sometimes with a
 * `WWWForm`) and start the coroutine. In the callback they cast the reply to a dictionary, turn it
 * into a `DP_RESULT` with `getAPIResult`, store it with `dispatchServerData` and then invoke the
 * caller's callback. `battleResult` is the largest path: it snapshots the player with `DeepCopy`,
 * picks an endpoint by `BattleMode`, and afterwards `processBattleEarning` compares the snapshot
 * with the updated player.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public partial class DataAccessor : MonoBehaviour
{
	/// <summary>
	/// Claims the raid record for `bossID`. Only an OK reply rebuilds `DataManager.raid.record`,
	/// refreshes the owned boss and replaces the co-op reward list. The caller's callback runs for
	/// every result with the code from `getAPIResult`.
	/// </summary>
	public void setRaidRecord(Action<DP_RESULT> resultCallBack, int bossID)
	{
		CheckInstance();

		string param = "/raid/record?bid=" + bossID;
		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);
			if (ret == DP_RESULT.OK)
			{
				// レイドイベント参加コイン報酬処理
				if (retDict.ContainsKey("reward"))
				{
					var rewardList = Json.ToObjectArray2<ItemDetail>(retDict["reward"]);
					// When `isAlcana` accepts the reward list, merge mode is switched on and a new
					// card list is prepared, so the flag is already set while `dispatchServerData`
					// runs below. The flag is cleared again at the end of the OK branch.
					if (isAlcana(rewardList))
					{
						_presentCardMergeMode = true;
						SeqReward.CreateNewCardList();
					}
				}
				// サーバから返却された値を保存する
				dispatchServerData(retDict);
				if (DataManager.raid != null)
				{
					// This is the same list-time reset done after rescue, give-up and raid battle
					// replies; `updateRaidInfo` decides through `isNeedUpdateList` whether to
					// request the list again.
					DataManager.raid.SetListUpdateTime(0);
				}

				// A fresh `RaidRecord` replaces the previous one, so any field the reply lacks
				// stays at its default instead of carrying over; `defeatBonus` is only filled when
				// "text" is present.
				DataManager.raid.record = new RaidRecord();
				if (retDict.ContainsKey("result"))
				{
					DataManager.raid.record.result = retDict["result"] as string;
				}
				else
				{
					// A missing "result" is logged and stored as an empty string, so readers of
					// the record get a non-null value.
					DebugUtils.LogError("レイドボス撃破時の内訳詳細情報がありません");
					DataManager.raid.record.result = string.Empty;
				}
				if (retDict.ContainsKey("title"))
				{
					DataManager.raid.record.title = retDict["title"] as string;
				}
				else
				{
					DebugUtils.LogError("レイドボス撃破時の報酬合計情報がありません");
					// A missing "title" is logged and replaced by a fixed default label.
					DataManager.raid.record.title = "ボス 撃破報酬";
				}
				if (retDict.ContainsKey("text"))
				{
					DataManager.raid.record.defeatBonus = retDict["text"] as string;
				}

				if (retDict.ContainsKey("raid"))
				{
					var raid = retDict["raid"] as Dictionary<string, object>;
					// The boss is only refreshed when "boss_eneid" exists; "lv" is read alongside
					// it and both are parsed from their text form as ints.
					if (raid.ContainsKey("boss_eneid"))
					{
						int enemyID = int.Parse(raid["boss_eneid"].ToString());
						int bossLv = int.Parse(raid["lv"].ToString());
						bool angerFlg = false;
						// "anger_flg" is optional and defaults to false; `bool.Parse` accepts the
						// "True"/"False" text produced by `ToString` on a boxed bool.
						if (raid.ContainsKey("anger_flg"))
						{
							angerFlg = bool.Parse(raid["anger_flg"].ToString());
						}
						DataManager.raid.setOwnedBoss(enemyID, bossLv, angerFlg);
					}
				}
				// The co-op reward list is cleared first, so a reply without "reward" leaves it
				// empty instead of holding the previous boss's rewards.
				DataManager.raid.clearCoopRaidReward();
				if (retDict.ContainsKey("reward"))
				{
					DataManager.raid._coopRaidReward = Json.ToObjectArray2<ItemDetail>(retDict["reward"]);
				}
				_presentCardMergeMode = false;
			}
			// Also reached for non-OK results, in which case none of the record, boss or reward
			// state above was touched.
			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	/// <summary>
	/// レイドボスへの協力要請
	/// </summary>
	/// <param name="resultCallBack"></param>
	/// <param name="bossID"></param>
	/// <param name="memberList"></param>
	public void callRaidRescue(Action<DP_RESULT> resultCallBack, int bossID, int[] memberList)
	{
		CheckInstance();

		// Each member id becomes its own `fid` parameter. For example, `bossID` 7 with members {3,
		// 9} gives `/raid/call?bid=7&fid=3&fid=9`, and a null array sends only `bid`.
		string param = "/raid/call?bid=" + bossID;
		if (memberList != null)
		{
			for (int i = 0; i < memberList.Length; i++)
			{
				param += "&fid=" + memberList[i];
			}
		}
		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);

			// Unlike `setRaidRecord`, the reply is dispatched and the raid list time reset
			// whatever result `getAPIResult` returned.
			dispatchServerData(retDict);
			if (DataManager.raid != null)
			{
				DataManager.raid.SetListUpdateTime(0);
			}

			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	/// <summary>
	/// レイドボスのあきらめ
	/// </summary>
	/// <param name="resultCallBack"></param>
	/// <param name="bossID"></param>
	public void callRaidGiveup(Action<DP_RESULT> resultCallBack, int bossID)
	{
		CheckInstance();

		// The give-up request carries only the boss id; the reply handling matches the rescue
		// call, with dispatch and list-time reset done for any result.
		string param = "/raid/give_up?bid=" + bossID;
		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);

			dispatchServerData(retDict);
			if (DataManager.raid != null)
			{
				DataManager.raid.SetListUpdateTime(0);
			}

			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	/// <summary>
	/// 参加して討伐中のレイドボス一覧を取得する
	/// </summary>
	/// <param name="resultCallBack"></param>
	public void updateRaidInfo(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();

		// Answers `ERR_API_NOT_MODIFIED` at once, without a request, when raid data exists and
		// `isNeedUpdateList` reports no refresh is due. When `DataManager.raid` is null, the list
		// is requested.
		if (DataManager.raid != null && !DataManager.raid.isNeedUpdateList())
		{
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		}

		// This read-only list fetch passes `ErrorRetry.Normal` rather than the `Infinite` mode
		// used by the claim and result calls.
		StartCoroutine(_provider.callAPI("/raid/list", (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);

			dispatchServerData(retDict);

			resultCallBack(ret);
		},
		null, ErrorRetry.Normal, null
		));
	}

	/// <summary>
	/// 参加して引っ張り抜いたレイドボス一覧を取得する
	/// </summary>
	/// <param name="resultCallBack"></param>
	public void removeRaidInfo(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();

		// Skips the request with `ERR_API_NOT_MODIFIED` when there is no raid data or
		// `raidEventList` is null or empty, so the pulled list is only asked for while at least
		// one raid event is held.
		if (DataManager.raid == null || DataManager.raid.raidEventList == null || DataManager.raid.raidEventList.Length == 0)
		{
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		}

		StartCoroutine(_provider.callAPI("/raid/pulled_list", (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);

			dispatchServerData(retDict);

			resultCallBack(ret);
		},
		null, ErrorRetry.Normal, null
		));
	}



	/// <summary>
	/// Claims a mission reward; the reply is stored only on OK, and the callback receives the
	/// result code in every case.
	/// </summary>
	public void setMissionRecord(Action<DP_RESULT> resultCallBack, int missionID)
	{
		CheckInstance();

		string param = "/mission/get_reward?mission_id=" + missionID;
		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);
			if (ret == DP_RESULT.OK)
			{
				// サーバから返却された値を保存する
				dispatchServerData(retDict);
			}
			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	/// <summary>
	/// 期間限定ミッションのボーナス受け取りAPIを呼ぶ
	/// </summary>
	/// <param name="resultCallBack"></param>
	/// <param name="missionId"></param>
	/// <param name="type"></param>
	/// <param name="crnt"></param>
	/// <param name="limit_time"></param>
	public void setRepeatMissionRecord(Action<DP_RESULT> resultCallBack, int missionId, int type, int crnt, int limit_time)
	{
		CheckInstance();

		// All four values go into the query as given; for example, `missionId` 5, `type` 1, `crnt`
		// 3 and `limit_time` 0 give
		// `/repeat_mission/get_reward?mission_id=5&type=1&crnt=3&limit_time=0`.
		string param = "/repeat_mission/get_reward?mission_id=" + missionId + "&type=" + type + "&crnt=" + crnt + "&limit_time=" + limit_time;
		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);
			if (ret == DP_RESULT.OK)
			{
				// サーバから返却された値を保存する
				dispatchServerData(retDict);
			}
			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	/// <summary>
	/// Builds the result-screen data from a battle reply plus the player snapshot taken before the
	/// request. Every caller here runs `dispatchServerData` first, so the "now" values read from
	/// `DataManager.user.player` reflect the reply while `playerPrev` holds the earlier state. The
	/// result is also stored in `DataManager.battle.earning` before being returned.
	/// </summary>
	private daBattleEarning processBattleEarning(object data, PlayerInfo playerPrev)
	{
		var retDict = data as Dictionary<string, object>;
		daBattleEarning result = new daBattleEarning();
		// 貰ったもの
		if (retDict.ContainsKey("earns"))
		{
			// "earns" is copied onto the result object's matching fields through `Json.ToObject`.
			Json.ToObject(result, retDict["earns"]);
		}

		// スタミナ回復情報
		if (retDict.ContainsKey("recovery_val"))
		{
			result.recoverAP = int.Parse(retDict["recovery_val"].ToString());
		}

		// ランダムドロップ
		if (retDict.ContainsKey("random_reward"))
		{
			result.randomDropItem = new RandomDropItem();
			Json.ToObject(result.randomDropItem, retDict["random_reward"]);
		}

		// Only a `quest_reward` whose id is 10 sets this adjuster. Its val is subtracted from the
		// current money below: money 1500 after the reply with a val of 200 gives `nowMoney` 1300.
		int moneyAdjuster = 0;
		// クエスト報酬
		if (retDict.ContainsKey("quest_reward"))
		{
			ItemDetail itemDetail = new ItemDetail();
			Json.ToObject(itemDetail, retDict["quest_reward"]);
			if (itemDetail.id == 10)
			{
				moneyAdjuster = itemDetail.val;
			}
		}

		// Any battle result resets the raid list time, not only raid battles.
		if (DataManager.raid != null)
		{
			DataManager.raid.SetListUpdateTime(0);
		}

		// `UpdateTeacherData` is fed the same reply dictionary before the player values are
		// compared.
		UpdateTeacherData(retDict);

		// プレイヤー情報の処理
		result.prevLv = playerPrev.lv;
		result.nowLv = DataManager.user.player.lv;

		result.prevFriendMax = playerPrev.friendMax;
		result.nowFriendMax = DataManager.user.player.friendMax;

		// 経験値温存後の値で EXP バーを表現する
		int prevDispExp = playerPrev.disp_exp;
		int prevNextExp = playerPrev.next_exp;
		int nowDispExp = DataManager.user.player.disp_exp;
		int nowNextExp = DataManager.user.player.next_exp;

		// A `next_exp` of 0 becomes 1 to avoid dividing by zero. For example, `disp_exp` 300 with
		// `next_exp` 1200 gives a rate of 0.25 and `expToNext` 900. With `disp_exp` 50 and
		// `next_exp` 0, the rate is 50 before clamping and `expToNext` is 1 - 50 = -49.
		if (nowNextExp == 0) { nowNextExp = 1; }
		if (prevNextExp == 0) { prevNextExp = 1; }

		result.nowExpRate = ((float)nowDispExp / (float)nowNextExp);
		result.prevExpRate = ((float)prevDispExp / (float)prevNextExp);

		result.expToNext = nowNextExp - nowDispExp;
		// Rates are capped at 1 so the bar never overflows; there is no lower clamp.
		if (result.nowExpRate > 1f) { result.nowExpRate = 1f; }
		if (result.prevExpRate > 1f) { result.prevExpRate = 1f; }

		result.prevStamina = playerPrev.staminaMax;
		result.nowStamina = DataManager.user.player.staminaMax;

		result.prevCost = playerPrev.costMax;
		result.nowCost = DataManager.user.player.costMax;

		// マネーのクエスト報酬を含める調整
		result.prevMoney = playerPrev.money;
		result.nowMoney = DataManager.user.player.money - moneyAdjuster;

		int index = 0;
		PartyForm partyForm = null;
		{
			// Conquest battles take their party from the conquest data by `partyIdx`. Every other
			// mode indexes the pre-battle snapshot's forms, so the party is read as it was before
			// the reply.
			if (DataManager.battle.getBattleMode() == BattleMode.Conquest)
			{
				partyForm = DataManager.conquest.GetPartyForm(DataManager.battle.partyIdx);
			}
			else
			{
				partyForm = playerPrev.forms[DataManager.battle.partyIdx];
			}
		}
		// The array is sized for every slot and later shrunk to `index`. Empty slots (-1) skip the
		// increment, while a card missing from the current player still advances `index` and
		// leaves a null entry.
		int charaLength = partyForm.mainForm.Length + partyForm.subForm.Length;
		result.chara = new CharaResultInfo[charaLength];

		foreach (long cardIndex in partyForm.mainForm)
		{
			if (cardIndex == -1L) { continue; }

			// Each character entry pairs the card from the snapshot with the same card index in
			// the updated player, so `Create` can compare before and after.
			CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(cardIndex);
			if (cardInfo != null)
			{
				result.chara[index] = new CharaResultInfo();
				result.chara[index].Create(playerPrev.GetCardInfoByIndex(cardIndex), cardInfo);
				checkNewBondQuest(ref result.chara[index]);
			}
			++index;
		}

		foreach (long cardIndex in partyForm.subForm)
		{
			if (cardIndex == -1L) { continue; }

			CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(cardIndex);
			if (cardInfo != null)
			{
				result.chara[index] = new CharaResultInfo();
				result.chara[index].Create(playerPrev.GetCardInfoByIndex(cardIndex), cardInfo);
				checkNewBondQuest(ref result.chara[index]);
			}
			++index;
		}

		// Keeps the first `index` entries. For example, a main form {5, -1, 8} and a sub form {-1}
		// allocate 4 slots and end with `index` 2, so the array shrinks to 2.
		Array.Resize<CharaResultInfo>(ref result.chara, index);

		DataManager.battle.earning = result;

		return result;
	}

	/// <summary>
	/// 絆クエストが解放されているかをチェックする
	/// ランク2以上で絆Qが解放される
	/// </summary>
	/// <param name="info"></param>
	private void checkNewBondQuest(ref CharaResultInfo info)
	{
		// Looks for quest differences whose episode id matches this character and whose flag lists
		// the character with lv above 1. The `break` leaves only the flag loop, so when several
		// quests match, `newOpenedQuest` ends up as the last one. It is reset to null first, so no
		// match shows no quest.
		var questDiffs = DataManager.quest.getCharaQuestDiff();
		info.newOpenedQuest = null;
		for (int i = 0; i < questDiffs.Count; i++)
		{
			var questDef = questDiffs[i];
			EpisodeDesc _self = DataManager.episode.getEpisodeDesc(questDef.quest_id);
			if (_self.id == info.charaID)
			{
				if (questDef.flag != null && questDef.flag.chara != null)
				{
					for (int j = 0; j < questDef.flag.chara.Length; j++)
					{
						var flagChara = questDef.flag.chara[j];
						if ((flagChara.cid == info.charaID) && (flagChara.lv > 1))
						{
							info.newOpenedQuest = questDef;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Overload for callers without finish details. It sends `lossTime` "0.0" and false for both
	/// finish flags; these only reach the query for wins in quest, conquest and total war modes.
	/// </summary>
	public void battleResult(Action<DP_RESULT, daBattleEarning> resultCallBack, BattleResult battleResult, string exInfo, int battleTime)
	{
		this.battleResult(resultCallBack, battleResult, "0.0", false, false, exInfo, battleTime);
	}

	public void battleResult(Action<DP_RESULT, daBattleEarning> resultCallBack, BattleResult battleResult, string lossTime, bool noDeadFinish, bool skillFinish, string exInfo, int battleTime)
	{
		CheckInstance();

		// The client battle type is cleared as soon as the result is sent, before any reply and
		// whatever the outcome.
		DataManager.clientData.battleType = ClientData.BattleType.None;

		BattleMode mode = DataManager.battle.getBattleMode();

		// The deep copy is taken before any request so `processBattleEarning` can compare
		// pre-battle values with those read after `dispatchServerData`.
		PlayerInfo playerPrev = DataManager.user.player.DeepCopy();
		daBattleEarning earning = null;

		// One form carries the hashes and extra data to whichever endpoint the mode selects; the
		// Uzu branch adds no mission or ds fields to it.
		WWWForm form = new WWWForm();
		if (DataManager.battle.lastEnesetHash != null)
		{
			// The enemy set hash is normalized together with the current server time in
			// milliseconds before it is added.
			long timeSec = DataManager.getServerTimeMsec();
			string nEh = NativePlugin.normalizeEnesetHash(DataManager.battle.lastEnesetHash, timeSec);
			form.AddField("eh", nEh);
		}
		if (DataManager.battle.lastCharaSetHash != null)
		{
			form.AddField("ch", DataManager.battle.lastCharaSetHash);
		}
		if (DataManager.battle.lastConditionHash != null)
		{
			form.AddField("ec", DataManager.battle.lastConditionHash);
		}

		// Extra battle data from the native plugin is only sent when it is non-empty.
		string exBattleData = NativePlugin.getBatleExData();
		if (!string.IsNullOrEmpty(exBattleData))
		{
			form.AddField("exb", exBattleData);
		}

		if (mode == BattleMode.Quest)
		{
			// When there is no last played quest, `qid` 0 is sent.
			int qid = 0;
			if (DataManager.quest != null && DataManager.quest.lastPlayedQuest != null)
			{
				qid = DataManager.quest.lastPlayedQuest.quest_id;
			}
			// For example, quest 120, a win, battle time 95, `lossTime` "0.0", no deaths and a
			// skill finish give `/quest/result?qid=120&res=(win value)&bt=95&time=0.0&d=1&s=1`,
			// followed by the cc, wc and wn parts.
			string param = "/quest/result?qid=" + qid + "&res=" + (int)battleResult + "&bt=" + battleTime;
			if (battleResult == BattleResult.WIN)
			{
				param += "&time=" + lossTime + "&d=" + (noDeadFinish ? 1 : 0) + "&s=" + (skillFinish ? 1 : 0);
			}
			// `cc` is sent only when `tryCount` is positive and `wc` only when `waveMax` is zero
			// or more, while `wn` is appended every time.
			if (DataManager.battle.tryCount > 0)
			{
				param += "&cc=" + DataManager.battle.tryCount;
			}
			if (DataManager.battle.waveMax >= 0)
			{
				param += "&wc=" + DataManager.battle.waveMax;
			}
			param += "&wn=" + DataManager.battle._BattleWave.Value;

			if (exInfo != null && exInfo.Length > 0)
			{
				form.AddField("mission", exInfo);
			}
			// The ds field is only added when its value is nonzero.
			int currentDisrupt = DataManager.battle._BattleDS.Value;
			if (currentDisrupt != 0)
			{
				form.AddField("ds", currentDisrupt.ToString());
			}

			// `earning` is captured by the lambda and stays null unless the reply is OK, so result
			// callbacks receive null on failure.
			StartCoroutine(_provider.callAPI(param, (object _callback) =>
				{
					var retDict = _callback as Dictionary<string, object>;
					DP_RESULT ret = getAPIResult(retDict);

					if (ret == DP_RESULT.OK)
					{
						// 猛火モード
						if (retDict.ContainsKey("fever"))
						{
							DataManager.cover.setFeverMode(retDict["fever"].ToString());
						}

						// サーバから返却された値を保存する
						dispatchServerData(retDict);

						// Called after dispatch so the updated player is compared with
						// `playerPrev`.
						earning = processBattleEarning(retDict, playerPrev);

						// レイドボス討伐状況の更新
						if (retDict.ContainsKey("raid"))
						{
							var raid = retDict["raid"] as Dictionary<string, object>;
							if (raid.ContainsKey("boss_eneid"))
							{
								int enemyID = int.Parse(raid["boss_eneid"].ToString());
								int bossLv = int.Parse(raid["lv"].ToString());
								bool angerFlg = false;
								if (raid.ContainsKey("anger_flg"))
								{
									angerFlg = bool.Parse(raid["anger_flg"].ToString());
								}
								DataManager.raid.setOwnedBoss(enemyID, bossLv, angerFlg);
							}
						}
						// クエスト報酬の反映
						if (retDict.ContainsKey("quest_reward") && DataManager.quest.lastPlayedQuest != null)
						{
							ItemDetail itemDetail = new ItemDetail();
							Json.ToObject(itemDetail, retDict["quest_reward"]);
							itemDetail.treasure = DataManager.quest.lastPlayedQuest.reward_data.box;
							DataManager.quest.lastPlayedQuest.reward = itemDetail;
						}
						// キャンペーンプレゼントが存在するか
						DataManager.quest.hasCampaignPresent = false;
						if (retDict.ContainsKey("campaign_present"))
						{
							// 存在する
							DataManager.quest.hasCampaignPresent = true;
						}
						// キャラセリフ情報
						if (retDict.ContainsKey("message_info"))
						{
							// The result speech is only passed on when a `BattleManager` exists
							// and the reply has both "text" and "image".
							BattleManager bm = BattleManager.Get();
							if (bm != null)
							{
								var message_info = retDict["message_info"] as Dictionary<string, object>;
								if (message_info.ContainsKey("text") && message_info.ContainsKey("image"))
								{
									string resultsMessage = message_info["text"] as string;
									string setResultCharacter = message_info["image"] as string;
									bm.setResultCharacter(setResultCharacter, resultsMessage);
								}
							}
						}

						// Quest exit happens only after an OK reply; failed sends leave the quest
						// state as it was.
						DataManager.quest.exitQuest(battleResult);
					}
					resultCallBack(ret, earning);
				},
				form, ErrorRetry.Infinite, null
				)
			   );
		}
		else if (mode == BattleMode.RaidBoss)
		{
			// Each treasure owner index becomes its own `t` parameter; owners [0, 2] add
			// `&t=0&t=2` after `damage`.
			string param = "/raid/result"
				+ "?bid=" + DataManager.raid.execCurrent.boss_id
				+ "&res=" + (int)battleResult
				+ "&damage=" + DataManager.battle.raidDamage;
			if (DataManager.battle.treasureOwnerIndex != null)
			{
				int[] list = DataManager.battle.treasureOwnerIndex.ToArray();
				if (list != null)
				{
					foreach (int index in list)
					{
						param += "&t=" + index;
					}
				}
			}
			if (exInfo != null && exInfo.Length > 0)
			{
				form.AddField("mission", exInfo);
			}
			int currentDisrupt = DataManager.battle._BattleDS.Value;
			if (currentDisrupt != 0)
			{
				form.AddField("ds", currentDisrupt.ToString());
			}

			// Raid handling sets the speech line before dispatching, and follows dispatch with a
			// list-time reset instead of the boss, quest reward and quest exit steps of quest
			// mode.
			StartCoroutine(_provider.callAPI(param, (object _callback) =>
				{
					var retDict = _callback as Dictionary<string, object>;
					DP_RESULT ret = getAPIResult(retDict);

					if (ret == DP_RESULT.OK)
					{
						// 猛火モード
						if (retDict.ContainsKey("fever"))
						{
							DataManager.cover.setFeverMode(retDict["fever"].ToString());
						}

						if (retDict.ContainsKey("message_info"))
						{
							BattleManager bm = BattleManager.Get();
							if (bm != null)
							{
								var message_info = retDict["message_info"] as Dictionary<string, object>;
								if (message_info.ContainsKey("text") && message_info.ContainsKey("image"))
								{
									string resultsMessage = message_info["text"] as string;
									string setResultCharacter = message_info["image"] as string;
									bm.setResultCharacter(setResultCharacter, resultsMessage);
								}
							}
						}

						// サーバから返却された値を保存する
						dispatchServerData(retDict);
						if (DataManager.raid != null)
						{
							DataManager.raid.SetListUpdateTime(0);
						}

						earning = processBattleEarning(retDict, playerPrev);
					}
					resultCallBack(ret, earning);
				},
				 form, ErrorRetry.Infinite, null
				)
			   );
		}
		else if (mode == BattleMode.Conquest)
		{
			// Conquest sends the current subjugation and base ids with the wave count; `cc` and
			// the win details are appended below on the same terms as quest mode.
			string param = "/subjugation/result"
						+ "?res=" + (int)battleResult
						+ "&jid=" + DataManager.conquest.data.subjugation_id
					   + "&bid=" + DataManager.conquest.execCurrent.base_id
						   + "&wc=" + DataManager.battle._BattleWave.Value
						   + "&bt=" + battleTime;

			if (DataManager.battle.tryCount > 0)
			{
				param += "&cc=" + DataManager.battle.tryCount;
			}
			if (battleResult == BattleResult.WIN)
			{
				param += "&time=" + lossTime + "&d=" + (noDeadFinish ? 1 : 0) + "&s=" + (skillFinish ? 1 : 0);
			}
			if (exInfo != null && exInfo.Length > 0)
			{
				form.AddField("mission", exInfo);
			}
			int currentDisrupt = DataManager.battle._BattleDS.Value;
			if (currentDisrupt != 0)
			{
				form.AddField("ds", currentDisrupt.ToString());
			}

			StartCoroutine(_provider.callAPI(param, (object _callback) =>
				{
					var retDict = _callback as Dictionary<string, object>;
					DP_RESULT ret = getAPIResult(retDict);

					if (ret == DP_RESULT.OK)
					{
						// 遠征報酬計算用に現在クリア済みの拠点数を再取得する
						DataManager.conquest.setPreReachedExpeditionCnt();

						// サーバから返却された値を保存する
						dispatchServerData(retDict);

						earning = processBattleEarning(retDict, playerPrev);

						if (retDict.ContainsKey("subjugation_reward"))
						{
							var subjugation_reward = retDict["subjugation_reward"] as Dictionary<string, object>;
							// `subjugation_reward` must carry "id", "val" and "treasure"; each is
							// parsed as an int and passed on together.
							int subjugation_id = int.Parse(subjugation_reward["id"].ToString());
							int increase_val = int.Parse(subjugation_reward["val"].ToString());
							int treasure_id = int.Parse(subjugation_reward["treasure"].ToString());
							DataManager.conquest.setRewardPoint(subjugation_id, increase_val, treasure_id);
						}

						if (retDict.ContainsKey("first_clear_reward"))
						{
							ItemDetail itemDetail = new ItemDetail();
							Json.ToObject(itemDetail, retDict["first_clear_reward"]);
							// The first-clear reward's id, val, type and treasure are handed to
							// the conquest data as separate values.
							DataManager.conquest.setRewardItem(itemDetail.id, itemDetail.val, itemDetail.type, itemDetail.treasure);
						}

						if (retDict.ContainsKey("total_point_reward_text"))
						{
							DataManager.conquest.total_point_reward_text = retDict["total_point_reward_text"].ToString();
						}
						// キャラセリフ情報
						if (retDict.ContainsKey("message_info"))
						{
							BattleManager bm = BattleManager.Get();
							if (bm != null)
							{
								var message_info = retDict["message_info"] as Dictionary<string, object>;
								if (message_info.ContainsKey("text") && message_info.ContainsKey("image"))
								{
									string resultsMessage = message_info["text"] as string;
									string setResultCharacter = message_info["image"] as string;
									bm.setResultCharacter(setResultCharacter, resultsMessage);
								}
							}
						}

						// The finished base id is recorded last, and only for an OK reply.
						DataManager.conquest.setPreBattleBaseId(DataManager.conquest.execCurrent.base_id);
					}
					resultCallBack(ret, earning);
				},
				 form, ErrorRetry.Infinite, null
				)
			   );
		}
		else if (mode == BattleMode.TotalWar)
		{
			// Total war sends only the result and selected target, plus win details; `exInfo`,
			// `tryCount` and the wave values are not included in this mode.
			string param = "/totalwar/result"
			   + "?res=" + (int)battleResult
			   + "&tid=" + DataManager.totalwar.clientData.selected_target_id;

			if (battleResult == BattleResult.WIN)
			{
				param += "&time=" + lossTime + "&d=" + (noDeadFinish ? 1 : 0) + "&s=" + (skillFinish ? 1 : 0);
			}
			int currentDisrupt = DataManager.battle._BattleDS.Value;
			if (currentDisrupt != 0)
			{
				form.AddField("ds", currentDisrupt.ToString());
			}

			StartCoroutine(_provider.callAPI(param, (object _callback) =>
			{
				var retDict = _callback as Dictionary<string, object>;
				DP_RESULT ret = getAPIResult(retDict);

				if (ret == DP_RESULT.OK)
				{
					// 猛火モード
					if (retDict.ContainsKey("fever"))
					{
						DataManager.cover.setFeverMode(retDict["fever"].ToString());
					}

					// サーバから返却された値を保存する
					dispatchServerData(retDict);

					earning = processBattleEarning(retDict, playerPrev);

					// レイドボス討伐状況の更新
					if (retDict.ContainsKey("raid"))
					{
						var raid = retDict["raid"] as Dictionary<string, object>;
						if (raid.ContainsKey("boss_eneid"))
						{
							int enemyID = int.Parse(raid["boss_eneid"].ToString());
							int bossLv = int.Parse(raid["lv"].ToString());
							bool angerFlg = false;
							if (raid.ContainsKey("anger_flg"))
							{
								angerFlg = bool.Parse(raid["anger_flg"].ToString());
							}
							DataManager.raid.setOwnedBoss(enemyID, bossLv, angerFlg);
						}
					}
					// クエスト報酬の反映
					if (retDict.ContainsKey("quest_reward") && DataManager.quest.lastPlayedQuest != null)
					{
						ItemDetail itemDetail = new ItemDetail();
						Json.ToObject(itemDetail, retDict["quest_reward"]);
						itemDetail.treasure = DataManager.quest.lastPlayedQuest.reward_data.box;
						DataManager.quest.lastPlayedQuest.reward = itemDetail;
					}
					// キャンペーンプレゼントが存在するか
					DataManager.quest.hasCampaignPresent = false;
					if (retDict.ContainsKey("campaign_present"))
					{
						// 存在する
						DataManager.quest.hasCampaignPresent = true;
					}
					// キャラセリフ情報
					if (retDict.ContainsKey("message_info"))
					{
						BattleManager bm = BattleManager.Get();
						if (bm != null)
						{
							var message_info = retDict["message_info"] as Dictionary<string, object>;
							if (message_info.ContainsKey("text") && message_info.ContainsKey("image"))
							{
								string resultsMessage = message_info["text"] as string;
								string setResultCharacter = message_info["image"] as string;
								bm.setResultCharacter(setResultCharacter, resultsMessage);
							}
						}
					}

					DataManager.quest.exitQuest(battleResult);
					// After an OK result the selected target is cleared to -1.
					DataManager.totalwar.clientData.selected_target_id = -1;
				}
				resultCallBack(ret, earning);
			},
				form, ErrorRetry.Infinite, null
				)
				);
		}
		else if (mode == BattleMode.Uzu)
		{
			// Uzu results carry only the result and the selected uzu id in the query; the form
			// holds just the hash and extra data fields.
			UzuSelectedInfo selectInfo = DataManager.Uzu.GetSelectedUzuInfo();
			string param = "/uzu/result"
				+ "?res=" + (int)battleResult
				+ "&uzid=" + selectInfo._uzuId;

			StartCoroutine(_provider.callAPI(param, (object _callback) =>
				{
					var retDict = _callback as Dictionary<string, object>;
					DP_RESULT ret = getAPIResult(retDict);

					if (ret == DP_RESULT.OK)
					{
						// The result holder is created on first use and then reused. `uzu_result`
						// is replaced only when the reply carries it, so a reply without it leaves
						// the previous value in place.
						if (DataManager.Uzu._uzuResultInfo == null) DataManager.Uzu._uzuResultInfo = new UzuResultInfo();
						if (retDict.ContainsKey("uzu_result"))
						{
							UzuBattleResultData uzuBattleResult = new UzuBattleResultData();
							Json.ToObject(uzuBattleResult, retDict["uzu_result"]);
							DataManager.Uzu._uzuResultInfo.uzu_result = uzuBattleResult;
						}
						UzuSelectedInfo uzuInfo = DataManager.Uzu.GetSelectedUzuInfo();
						// The Uzu user is read before `dispatchServerData` and again after it,
						// filling `PreResultUzuUser` and `NewResultUzuUser` for the result
						// display.
						UzuUserData preResultUser = DataManager.Uzu.GetUzuUser(uzuInfo._uzuId);
						DataManager.Uzu._uzuResultInfo.UzuId = uzuInfo._uzuId;
						DataManager.Uzu._uzuResultInfo.ScheduleId = uzuInfo._scheduleId;
						DataManager.Uzu._uzuResultInfo.StageNo = uzuInfo._stageNo;
						DataManager.Uzu._uzuResultInfo.PreResultUzuUser = preResultUser;
						DataManager.Uzu._uzuResultInfo.IsStageAppeared = false;
						// サーバから返却された値を保存する
						dispatchServerData(retDict);

						UzuUserData resultUser = DataManager.Uzu.GetUzuUser(uzuInfo._uzuId);
						DataManager.Uzu._uzuResultInfo.NewResultUzuUser = resultUser;
						earning = processBattleEarning(retDict, playerPrev);
					}
					resultCallBack(ret, earning);
				},
				 form, ErrorRetry.Infinite, null
				)
				);
		}
		else
		{
			// For any other mode no request is made and `resultCallBack` is never invoked.
			DebugUtils.Assert(false, "Invalid Battle Mode");
		}

		// Runs right after the coroutine starts, not when the reply arrives; the enemy set hash
		// was already read into the form above.
		NativePlugin.DisposeEnesetData();
	}

	/// <summary>
	/// The first provided name opens the query with "?" and the second joins with "&amp;". Both
	/// give `/user/rename?name=A&amp;hero=B`, only `heroName` gives `/user/rename?hero=B`, and
	/// neither sends the bare path. Names are escaped with `EscapeDataString`.
	/// </summary>
	public void playerRename(Action<DP_RESULT> resultCallBack, string userName, string heroName)
	{
		CheckInstance();

		string param = "/user/rename";
		bool isAddParamSplit = true;
		if (userName != null || heroName != null)
		{
			if (userName != null)
			{
				param += "?name=" + Uri.EscapeDataString(userName);
				isAddParamSplit = false;
			}
			if (heroName != null)
			{
				param += (isAddParamSplit ? "?" : "&") + "hero=" + Uri.EscapeDataString(heroName);
			}
		}

		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);

			// サーバから返却された値を保存する
			dispatchServerData(retDict);

			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	public void updateComment(Action<DP_RESULT> resultCallBack, string comment)
	{
		CheckInstance();

		// A null comment sends `/user/recomment` with no query.
		string param = "/user/recomment";
		if (comment != null && comment != null)
		{
			param += "?comment=" + Uri.EscapeUriString(comment);
		}

		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);

			// サーバから返却された値を保存する
			dispatchServerData(retDict);

			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	// インセンティブ(レビューなど)の報酬の受け取り
	public void getIncentive(Action<DP_RESULT> resultCallBack, string kind)
	{
		CheckInstance();
		// This and the following account calls use the `callAPI` overload without form or retry
		// arguments; here the reply is dispatched for any result.
		StartCoroutine(_provider.callAPI("/user/incentive?kind=" + kind, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);
			resultCallBack(result);
		}));
	}

	// 生年月の登録(購入制限の年齢確認)
	public void setBirthday(Action<DP_RESULT> resultCallBack, string year, string month)
	{
		CheckInstance();
		// Year and month go into the query as the given strings; the reply is dispatched for any
		// result.
		StartCoroutine(_provider.callAPI("/user/birthday?year=" + year + "&month=" + month, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);
			resultCallBack(result);
		}));
	}

	// 引き継ぎIDの取得。"account" が DataManager.user.account に入る
	public void getTransAccount(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/user/trans_account", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			// An OK reply without "account" is turned into `ERR_NOT_FOUND`. The caller only sees
			// OK when `DataManager.user.account` was replaced by a freshly parsed `UserAccount`.
			if (result == DP_RESULT.OK) {
				if (dic.ContainsKey("account")) {
					DataManager.user.account = new UserAccount();
					Json.ToObject(DataManager.user.account, dic["account"]);
				} else {
					result = DP_RESULT.ERR_NOT_FOUND;
				}
			}
			resultCallBack(result);
		}));
	}

	// 引き継ぎパスワードの設定。有効期限は "account" で返る
	public void setTransPassword(Action<DP_RESULT> resultCallBack, string password)
	{
		CheckInstance();
		// The password travels in the form body rather than the query string.
		WWWForm	form	= new WWWForm();
		form.AddField("pass", password);
		StartCoroutine(_provider.callAPI("/user/trans_password", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			// The reply is merged into the existing `DataManager.user.account`, which
			// `getTransAccount` is the method here that creates.
			if (result == DP_RESULT.OK && dic.ContainsKey("account")) {
				Json.ToObject(DataManager.user.account, dic["account"]);
			}
			resultCallBack(result);
		}, form));
	}

	// アカウントの引き継ぎ。成功すると引き継いだアカウントのUUIDがこの端末のものになる
	public void transAccount(Action<DP_RESULT> resultCallBack, string id, string password)
	{
		CheckInstance();
		WWWForm	form	= new WWWForm();
		form.AddField("id", id);
		form.AddField("pass", password);
		StartCoroutine(_provider.callAPI("/user/trans", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			// The device UUID is replaced only when the reply is OK and contains "uuid"; nothing
			// else from the reply is dispatched.
			if (result == DP_RESULT.OK && dic.ContainsKey("uuid")) {
				NativePlugin.SetUuid(dic["uuid"].ToString());
			}
			resultCallBack(result);
		}, form));
	}

	// NoahIDの登録
	public void sendNoahID(Action<DP_RESULT> resultCallBack, string noahID)
	{
		CheckInstance();
		// Uses `callAPI_ErrorIgnore` and never dispatches the reply; only the result code reaches
		// the caller.
		StartCoroutine(_provider.callAPI_ErrorIgnore("/user/noah?nid=" + noahID, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			resultCallBack(result);
		}));
	}

	// LobiのExIDの発行。暗号化したExIDと初期化ベクトルは DataManager.record に入る
	public void requestExID(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/lobi/exid", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				// Both "exid" and "iv" must be present; otherwise an OK reply is reported as
				// `ERR_NOT_FOUND` and neither record setter runs.
				if (dic.ContainsKey("exid") && dic.ContainsKey("iv")) {
					DataManager.record.setEncriptedExid(dic["exid"].ToString());
					DataManager.record.setInitialVector(dic["iv"].ToString());
				} else {
					result = DP_RESULT.ERR_NOT_FOUND;
				}
			}
			resultCallBack(result);
		}));
	}

	// Lobiに登録したExIDの確定
	public void sendLobiExID(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		// Confirms the registered exid; the reply is dispatched whatever the result.
		StartCoroutine(_provider.callAPI("/lobi/set_exid", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);
			resultCallBack(result);
		}));
	}

	// Lobiへの投稿の結果(status_code)の送信
	public void sendLobiPost(Action<DP_RESULT> resultCallBack, int statusCode)
	{
		CheckInstance();
		// The status code goes into the query as given, and the reply is dispatched for any
		// result.
		StartCoroutine(_provider.callAPI("/lobi/post?status=" + statusCode, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);
			resultCallBack(result);
		}));
	}

	// ATOMのリワードの確認。表示する文言は "message" で返る
	public void checkATOMReward(Action<DP_RESULT, string> resultCallBack, string code)
	{
		CheckInstance();
		// The code is escaped with `EscapeDataString`. The message stays null unless the reply is
		// OK and carries "message".
		StartCoroutine(_provider.callAPI("/atom/reward?code=" + Uri.EscapeDataString(code), (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			string		message	= null;
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				if (dic.ContainsKey("message")) {
					message = dic["message"].ToString();
				}
			}
			resultCallBack(result, message);
		}));
	}

	// イベントバナーの取得。"banner" が DataManager.gameinfo.banner に入る
	public void getEventBanner(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/event/banner", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				if (dic.ContainsKey("banner")) {
					// The banner array is replaced only when the key is present, after the rest of
					// the reply has been dispatched.
					DataManager.gameinfo.banner = Json.ToObjectArray2<BannerInfo>(dic["banner"]);
				}
			}
			resultCallBack(result);
		}));
	}

	/// <summary>
	/// A `qid` or `bid` of -1 leaves that parameter out; `qid` 15 with `bid` -1 gives
	/// `/user/continue?type=(type as int)&amp;qid=15`. This call goes through
	/// `callAPI_NoMasterCheck`.
	/// </summary>
	public void battleContinue(Action<DP_RESULT> resultCallBack, int qid, int bid, ITEMUSE_TYPE type)
	{
		CheckInstance();

		string param = "/user/continue?type=" + (int)type + (qid != -1 ? "&qid=" + qid : string.Empty) + (bid != -1 ? "&bid=" + bid : string.Empty);
		StartCoroutine(_provider.callAPI_NoMasterCheck(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);

			// サーバから返却された値を保存する
			dispatchServerData(retDict);

			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	/// <summary>
	/// AP回復情報のセット
	/// </summary>
	/// <param name="resultCallBack"></param>
	/// <param name="type"></param>
	public void recoverAP(Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int useItemID, int useItemNum)
	{
		CheckInstance();

		// パラメータ生成
		string param = "/user/recover_ap?type=" + ((int)type);
		// `item_id` is only sent for `USE_ITEM`, and `use_cnt` only when that item id is 16.
		if (type == ITEMUSE_TYPE.USE_ITEM) {
			param += "&item_id=" + useItemID;
			if(useItemID == 16) {
				// 20130606 章重ならないアイテム選択実装にともない「スペシャル回復の水」を複数消費させるケースは無くなったが、
				// サーバ仕様的に今回追加した「より豪華な回復の水」6つが「スペシャル回復の水」の数１つとして振り替えられるため（AP量は６つ分）、
				// 一応パラメータを残しておく。
				// また、回復は通常回復0+必要数1つのみなのでサーバでのCatch等は行っていないが、
				// 2つ以上指定された場合でも回復量は通常回復0+選択必要数量1では変化ないので担保する必要がない点も明記しておく。
				param += "&use_cnt=" + useItemNum;
			}
		}

		// Recovery replies are stored only when the result is OK.
		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);
			if (ret == DP_RESULT.OK)
			{
				// サーバから返却された値を保存する
				dispatchServerData(retDict);
			}
			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	/// <summary>
	/// BP回復情報のセット
	/// </summary>
	/// <param name="resultCallBack"></param>
	/// <param name="type"></param>
	public void recoverBP(Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int itemId)
	{
		CheckInstance();

		// パラメータ生成
		string item_params = string.Empty;
		// As with AP, the item id is only appended when an item is used; other types send just the
		// type.
		if (type == ITEMUSE_TYPE.USE_ITEM) {
			item_params = "&item_id=" + itemId.ToString();
		}

		string param = "/user/recover_bp?type=" + ((int)type) + item_params;

		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);
			if (ret == DP_RESULT.OK)
			{
				// サーバから返却された値を保存する
				dispatchServerData(retDict);
			}
			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	public void recoverCP(Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int itemId, int useNum)
	{
		CheckInstance();

		// パラメータ生成
		string item_params = string.Empty;
		if (type == ITEMUSE_TYPE.USE_ITEM)
		{
			item_params = "&item_id=" + itemId.ToString();
		}

		string jidParams = string.Empty;

		// When no current conquest event data exists, `jid` is empty, giving
		// `/subjugation/recover_cp?jid=&type=...`; `use_cnt` is sent in every case. The event data
		// getter is called twice, once to test and once to read.
		if (DataManager.conquest.getCurrentCoquestEventData() != null)
		{
			jidParams = DataManager.conquest.getCurrentCoquestEventData().subjugation_id.ToString();
		}

		string param = "/subjugation/recover_cp?jid=" +
			jidParams
			+ "&type=" + ((int)type) + item_params + "&use_cnt=" + useNum;

		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);
			if (ret == DP_RESULT.OK)
			{
				// サーバから返却された値を保存する
				dispatchServerData(retDict);
			}
			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}

	public void recoverChallengeKey(Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int itemId)
	{
		CheckInstance();

		// パラメータ生成
		string item_params = string.Empty;
		if (type == ITEMUSE_TYPE.USE_ITEM)
		{
			item_params = "&item_id=" + itemId.ToString();
		}

		// Challenge key recovery uses the `recover_uzu` path with the same optional `item_id` rule
		// as the BP call.
		string param = "/user/recover_uzu?type=" + ((int)type) + item_params;

		StartCoroutine(_provider.callAPI(param, (object _callback) =>
		{
			var retDict = _callback as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(retDict);
			if (ret == DP_RESULT.OK)
			{
				// サーバから返却された値を保存する
				dispatchServerData(retDict);
			}
			resultCallBack(ret);
		},
		null, ErrorRetry.Infinite, null
		));
	}
}
