/*
 * Turns server replies into client state and wraps many game API calls around that step. A reply's
 * "body" is walked recursively, and each record dictionary goes to processServerData, which reads
 * its type and proc and writes into the DataManager stores, using processCardList, mergeFriends
 * and mergeIds to merge lists. Each public API method builds a request path, sometimes with a
 * WWWForm, and starts a provider coroutine. Its callback reads the result with getAPIResult,
 * dispatches the reply, applies any extra keys and then calls the caller's callback. The battle
 * entry calls share processBattleEntry, which loads the battleInfo block, takes hashes through
 * NativePlugin and feeds the embedded character data back through dispatchServerData before the
 * battle is started.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public partial class DataAccessor : MonoBehaviour
{
	/**
	 * サーバーから帰ってきたデータを分配する。
	 */
	public List<RES_TYPE> dispatchServerData(Dictionary<string, object> data)
	{
		// Without a body key nothing is dispatched and the caller gets null, not an empty list;
		// getHelperList handles that null the same way as a reply with no HELP_LIST record.
		if (!data.ContainsKey("body")) {
			return null;
		}
		// The recursion starts with no list, so dispatchServerDataReEnt creates the one list that
		// every record's outcome is appended to.
		return dispatchServerDataReEnt(data["body"], null);
	}

	/// <summary>
	/// Walks a body of any nesting depth. Lists are descended element by element with the same
	/// result list passed down, and each dictionary is one record whose RES_TYPE or error code is
	/// appended. For example, a body [rec1, [rec2, rec3]] yields three entries in that order. Any
	/// other value, including a scalar or a null element, only logs an error and adds nothing.
	/// </summary>
	private List<RES_TYPE> dispatchServerDataReEnt(object data, List<RES_TYPE> res)
	{
		// Only the top call passes null, so the list is created once; recursive calls pass it back
		// in and append to the same instance.
		List<RES_TYPE>	result	= (res == null) ? (new List<RES_TYPE>()) : res;
		if (data is List<object>) {
			List<object>	lst	= data as List<object>;
			for (int i=0; i<lst.Count; i++) {
				object	o	= lst[i];
				dispatchServerDataReEnt(o, result);
			}
		}
		else if (data is Dictionary<string, object>) {
			Dictionary<string, object>	o	= data as Dictionary<string, object>;
			// processServerData returns the record's type on success or an error code such as
			// DATA_ERROR, so the list can mix both kinds of value.
			result.Add(processServerData(o));
		}
		else {
			DebugUtils.LogError("[DispatchServerData] Data Empty!!");
		}
		return result;
	}

	/**
	 * サーバーデータ1件を各マネージャーに渡す。
	 * 1件は {"type":RES_TYPE, "proc":RES_PROC(省略時はREPLACE), "data":内容, "validtime":リストの有効期限(省略可)}。
	 * REPLACEは置き換え、OVERRIDEとAPPENDは同じものを更新して無いものを足し、REMOVEは取り除く。
	 */
	private RES_TYPE processServerData(Dictionary<string, object> record)
	{
		// Both type and data are required; a record missing either is rejected before any store is
		// touched.
		if (!record.ContainsKey("type") || !record.ContainsKey("data")) {
			DebugUtils.LogError("[processServerData] type/data がありません");
			return RES_TYPE.DATA_ERROR;
		}
		// The numeric type is cast without a range check; a value that matches no case below falls
		// to default and returns TYPE_ERROR.
		RES_TYPE	type	= (RES_TYPE)Json.ToConvertInt32(record["type"]);
		// proc defaults to REPLACE when absent. Only values from REPLACE through REMOVE in enum
		// order pass the check; any other number returns PROC_ERROR before data is read.
		RES_PROC	proc	= record.ContainsKey("proc") ? (RES_PROC)Json.ToConvertInt32(record["proc"]) : RES_PROC.REPLACE;
		if (proc < RES_PROC.REPLACE || proc > RES_PROC.REMOVE) {
			return RES_TYPE.PROC_ERROR;
		}
		object			data		= record["data"];
		// A single object is wrapped into a one-element list so that list-based handlers always
		// see the same shape; for example data {"item_id":5,"cnt":2} becomes a list of one entry.
		// A null data also becomes a one-element list holding null.
		List<object>	list		= (data as List<object>) ?? new List<object> { data };
		// -1 becomes the expiry when the record omits validtime, and the friend, offered and
		// helper cases store it as is.
		int				validtime	= record.ContainsKey("validtime") ? Json.ToConvertInt32(record["validtime"]) : -1;
		daUser			user		= DataManager.user;
		// An empty PlayerInfo is created first so every case below can write through user.player
		// without a null check.
		if (user.player == null) {
			user.player = new PlayerInfo();
		}
		switch (type) {
		case RES_TYPE.USER_DATA:
		case RES_TYPE.USER_PARAM:
		case RES_TYPE.TMP_DATA:
			// These three types all copy their fields into the same PlayerInfo object instead of
			// replacing it, and proc is not consulted.
			Json.ToObject(user.player, data);
			break;
		case RES_TYPE.CARD_LIST:
			processCardList(proc, Json.ToObjectArray2<CardInfo>(list));
			break;
		case RES_TYPE.ITEM_LIST:
			// REPLACE starts from an empty item array; other procs keep the existing array and set
			// counts through SetItemNum. REMOVE passes a count of 0 for each listed item.
			if (proc == RES_PROC.REPLACE || user.player.item == null) {
				user.player.item = new PlayerItemData[0];
			}
			foreach (PlayerItemData item in Json.ToObjectArray2<PlayerItemData>(list)) {
				user.player.SetItemNum((ItemCode)item.item_id, proc == RES_PROC.REMOVE ? 0 : item.cnt);
			}
			break;
		case RES_TYPE.STONE_CNT:
			// The stone count is read straight from data, whatever proc says.
			user.player.soulStone = Json.ToConvertInt32(data);
			break;
		case RES_TYPE.GET_CARD_ID:
			// mergeIds keeps each listed ID at most once and moves re-sent IDs to the end of the
			// list.
			user.player.ownedCard = mergeIds(proc, user.player.ownedCard, Json.ToObjectArray2<int>(list));
			break;
		case RES_TYPE.USER_DECK:
			// The new deck is seeded with the player's current form index before the reply's
			// fields are applied, and update is told whether the record is a full replace.
			PartyDeck	deck	= new PartyDeck();
			deck.nowFormIdx	= user.player.nowFormIdx;
			Json.ToObject(deck, data);
			deck.update(proc == RES_PROC.REPLACE);
			user.player.deck = deck;
			break;
		case RES_TYPE.PRESENT_LIST:
			// The present list is replaced whatever proc says, and presentCnt is recomputed from
			// the new length.
			user.player.presentList = Json.ToObjectArray2<PresentInfo>(list);
			user.player.presentCnt = user.player.presentList.Length;
			break;
		case RES_TYPE.PURCHASE_CHECK:
			user.purchaseHistory = new PurchaseHistory();
			Json.ToObject(user.purchaseHistory, data);
			break;
		case RES_TYPE.FRIEND_LIST:
			// Friends are merged by uid. The expiry is overwritten even with -1 when the record
			// omits validtime, and relationships are rechecked against the merged list.
			user.friendList = mergeFriends(proc, user.friendList, list);
			user.FriendListExpire = validtime;
			user.CheckRelationship();
			break;
		case RES_TYPE.FRIEND_OFFERED_LIST:
			// offereds follows the merged list's length after each record.
			user.offeredList = mergeFriends(proc, user.offeredList, list);
			user.offereds = user.offeredList.Length;
			user.OfferedListExpire = validtime;
			break;
		case RES_TYPE.HELP_LIST:
			// The helper master list uses the same uid merge, and its valid time is later compared
			// with the server time in getHelperList.
			DataManager.battle.helperMaster = mergeFriends(proc, DataManager.battle.helperMaster, list);
			DataManager.battle.helperValidTime = validtime;
			break;
		case RES_TYPE.GAME_DATA:
			Json.ToObject(DataManager.gameinfo, data);
			break;
		case RES_TYPE.PLACE_LIST:
		case RES_TYPE.EVENT_PLACE_LIST:
			// Both place list types pass the wrapped list to the same flag update, without
			// reference to proc.
			DataManager.map.updatePlaceFlag(list);
			break;
		case RES_TYPE.MAIN_QUEST_LIST:
		case RES_TYPE.CHARA_QUEST_LIST:
		case RES_TYPE.OTHER_QUEST_LIST:
			// REPLACE clears this type's current entries and then still runs updateCurrent, so the
			// list is rebuilt from the record; REMOVE only removes. isQuestUpdated is set in every
			// case.
			if (proc == RES_PROC.REPLACE) {
				DataManager.quest.clearCurrent(type);
			}
			if (proc == RES_PROC.REMOVE) {
				DataManager.quest.removeCurrent(type, list);
			} else {
				DataManager.quest.updateCurrent(type, list);
			}
			DataManager.quest.isQuestUpdated = true;
			break;
		case RES_TYPE.MISSION_LIST:
			// Missions follow the same clear, then remove or update pattern as the quest lists,
			// with their own updated flag.
			if (proc == RES_PROC.REPLACE) {
				DataManager.missionlist.ClearCurrent(type);
			}
			if (proc == RES_PROC.REMOVE) {
				DataManager.missionlist.RemoveCurrent(type, list);
			} else {
				DataManager.missionlist.UpdateCurrent(type, list);
			}
			DataManager.missionlist.isMissionUpdated = true;
			break;
		case RES_TYPE.REPEAT_MISSION_LIST:
			if (proc == RES_PROC.REPLACE) {
				DataManager.missionlist.ClearRepeatCurrent(type);
			}
			if (proc == RES_PROC.REMOVE) {
				// Unlike the other mission lists, the repeat mission handlers receive the raw data
				// object, not the wrapped list.
				DataManager.missionlist.RemoveRepeatCurrent(type, data);
			} else {
				DataManager.missionlist.UpdateRepeatCurrent(type, data);
			}
			DataManager.missionlist.isRepMissionUpdated = true;
			break;
		case RES_TYPE.RAID_BOSS_LIST:
			// REMOVE deletes the listed bosses one by one by boss_id; every other proc replaces
			// the whole raid list and stamps its update time with the server time.
			if (proc == RES_PROC.REMOVE) {
				foreach (RaidInfo info in Json.ToObjectArray2<RaidInfo>(list)) {
					DataManager.raid.removeRaidInfo(info.boss_id);
				}
			} else {
				DataManager.raid.raidEventList = Json.ToObjectArray2<RaidInfo>(list);
				DataManager.raid.SetListUpdateTime(DataManager.getServerTime());
			}
			break;
		case RES_TYPE.RAID_USER_DATA:
			Json.ToObject(DataManager.raid, data);
			break;
		case RES_TYPE.EVENT_USER_DATA:
			Json.ToObject(DataManager.cover, data);
			break;
		case RES_TYPE.ROULETTE_LIST:
			DataManager.casino.time_attack.SetResult(type, list);
			break;
		case RES_TYPE.CASINO_DATA:
			Json.ToObject(DataManager.casino.casino_data, data);
			break;
		case RES_TYPE.CONQUEST_USER_DATA:
			DataManager.conquest.data = new ConquestData();
			Json.ToObject(DataManager.conquest.data, data);
			break;
		case RES_TYPE.CONQUEST_BASE_DATA:
			DataManager.conquest.conquestEventList = Json.ToObjectArray2<ConquestParam>(list);
			break;
		case RES_TYPE.CONQUEST_PARTY_DATA:
			// The conquest party deck is filled from data, and update is told whether the record
			// is a full replace.
			ConquestPartyDeck	conquestDeck	= new ConquestPartyDeck();
			Json.ToObject(conquestDeck, data);
			conquestDeck.update(proc == RES_PROC.REPLACE);
			break;
		case RES_TYPE.TOTALWAR_USER_DATA:
			DataManager.totalwar.data = new TotalWarData();
			Json.ToObject(DataManager.totalwar.data, data);
			break;
		case RES_TYPE.TOTALWAR_TARGET_DATA:
			DataManager.totalwar.targetdata = new TotalWarTargetData();
			DataManager.totalwar.targetdata.setData(list);
			break;
		case RES_TYPE.SEARCH_MATERIAL_USER_DATA:
			DataManager.search.explorer_list = Json.ToObjectArray2<SearchMaterialList>(list);
			break;
		case RES_TYPE.NAVIGATION_DATA:
			DataManager.navigation.data = new NavigationData();
			Json.ToObject(DataManager.navigation.data, data);
			break;
		case RES_TYPE.STUDENT_DATA:
			DataManager.teacher.data.studentList = mergeFriends(proc, DataManager.teacher.data.studentList, list);
			DataManager.teacher.data.CreateResetableStudentList();
			user.CheckRelationship();
			break;
		case RES_TYPE.TEACHER_DATA:
			// REMOVE clears the teacher. Otherwise the list goes through mergeFriends with REPLACE
			// and no current array, so UpdateCard runs, and the first entry becomes the teacher.
			// SetFriendTeacher then gets 0 on removal or that teacher's uid.
			DataManager.teacher.data.teacherInfo = (proc == RES_PROC.REMOVE) ? null : mergeFriends(RES_PROC.REPLACE, null, list)[0];
			user.SetFriendTeacher(proc == RES_PROC.REMOVE ? 0 : DataManager.teacher.data.teacherInfo.uid);
			break;
		case RES_TYPE.UZU_DATA:
			DataManager.Uzu.uzuUser = Json.ToObjectArray2<UzuUserData>(list);
			break;
		default:
			// Unknown types are logged and reported as TYPE_ERROR in place of the type.
			DebugUtils.LogError("[processServerData] 不明なtype:" + type);
			return RES_TYPE.TYPE_ERROR;
		}
		// Returning the type lets callers such as getHelperList check which record types a reply
		// carried.
		return type;
	}

	// 所持カードの置き換え・更新・追加・削除。追加カードは報酬リストに積む(まとめ受け取り中は開いてあるリストへ、それ以外は新しいリストへ)
	private void processCardList(RES_PROC proc, CardInfo[] cards)
	{
		// update runs on every received card before any merge, including cards that are about to
		// be removed.
		PlayerInfo	player	= DataManager.user.player;
		foreach (CardInfo card in cards) {
			card.update();
		}
		// REPLACE installs the received array as is; nothing counts as added and _addCardArray
		// keeps its previous value.
		if (proc == RES_PROC.REPLACE) {
			player.card = cards;
			return;
		}
		List<CardInfo>	added	= new List<CardInfo>();
		foreach (CardInfo card in cards) {
			// For the other procs each card is either removed by idx or offered to SetCardInfo. A
			// card that SetCardInfo does not accept, or any card when the player has no card array
			// yet, is added and recorded as newly gained.
			if (proc == RES_PROC.REMOVE) {
				player.RemoveCard(card.idx);
			}
			else if (player.card == null || !player.SetCardInfo(card)) {
				player.AddCard(card);
				added.Add(card);
			}
		}
		// A new reward card list is opened only when cards were added and _presentCardMergeMode is
		// off; in merge mode the added cards join the list that is already open.
		if (added.Count > 0 && !_presentCardMergeMode) {
			SeqReward.CreateNewCardList();
		}
		// When nothing was added, AddCardList is never called.
		added.ForEach(SeqReward.AddCardList);
		// _addCardArray holds only this call's additions, and is empty after a REMOVE or an
		// update-only record.
		_addCardArray = added.ToArray();
	}

	// 友達形式のリストの置き換え・更新・削除(uidで照合)
	private FriendInfo[] mergeFriends(RES_PROC proc, FriendInfo[] current, List<object> list)
	{
		// REPLACE or a null current starts from empty, otherwise from a copy of current. Each
		// incoming entry first removes every entry with its uid, then, unless proc is REMOVE, gets
		// UpdateCard and is added at the end. Example: current [A(1), B(2)] with OVERRIDE [B'(2),
		// C(3)] gives [A, B', C]; REMOVE [B(2)] gives [A].
		List<FriendInfo>	result	= new List<FriendInfo>((proc == RES_PROC.REPLACE || current == null) ? new FriendInfo[0] : current);
		foreach (FriendInfo info in Json.ToObjectArray2<FriendInfo>(list)) {
			result.RemoveAll((FriendInfo f) => f.uid == info.uid);
			if (proc != RES_PROC.REMOVE) {
				info.UpdateCard();
				result.Add(info);
			}
		}
		return result.ToArray();
	}

	// IDリストの置き換え・追加・削除
	private static int[] mergeIds(RES_PROC proc, int[] current, int[] ids)
	{
		// The same rule for plain ints, except that List.Remove drops only the first match.
		// Example: current [3,5,7] with APPEND [5,9] gives [3,7,5,9]; REMOVE [5] gives [3,7];
		// REPLACE [5] gives [5].
		List<int>	result	= new List<int>((proc == RES_PROC.REPLACE || current == null) ? new int[0] : current);
		foreach (int id in ids) {
			result.Remove(id);
			if (proc != RES_PROC.REMOVE) {
				result.Add(id);
			}
		}
		return result.ToArray();
	}

	//===========================================================================

	// チュートリアルの進行
	public void proceedTutorialWithName(Action<DP_RESULT> resultCallBack, int step, string userName, string heroName)
	{
		CheckInstance();

		String	request	= "/tutorial?tid=" + step;
		if (userName != null) {
			// Names are percent-escaped so spaces, ampersands or non-ASCII text stay inside one
			// query value; a null name leaves its parameter out.
			request	+= "&name=" + Uri.EscapeDataString(userName);
		}
		if (heroName != null) {
			request	+= "&hero=" + Uri.EscapeDataString(heroName);
		}

		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);
			// The reply is dispatched before the tutorial value is read, so the check sees any
			// player update from this same reply; a value above 256 calls FinishTutorial.
			if (DataManager.user.player.tutorial > 256) {
				TutorialManager.FinishTutorial();
			}

			// The callback gets the getAPIResult value, although dispatch ran whatever that result
			// was.
			resultCallBack(result);
		}));
	}

	// チュートリアルの進行（名前指定を伴わないもの）
	public void proceedTutorial(Action<DP_RESULT> resultCallBack, int step)
	{
		CheckInstance();

		// Same flow as proceedTutorialWithName, with only tid in the query.
		String	request	= "/tutorial?tid=" + step;

		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);
			if (DataManager.user.player.tutorial > 256) {
				TutorialManager.FinishTutorial();
			}

			resultCallBack(result);
		}));
	}

	// チュートリアルで先に落とすファイル("dir/name.ext")の一覧
	public void getTutorialBundleFiles(Action<DP_RESULT, List<string>> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/tutorial/bundle_files", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT		result	= getAPIResult(dic);
			List<string>	files	= new List<string>();
			// Files are collected only on OK with a files key, each entry turned into its string
			// form; otherwise the callback gets an empty list, never null.
			if (result == DP_RESULT.OK && dic.ContainsKey("files")) {
				foreach (object file in dic["files"] as List<object>) {
					files.Add(file.ToString());
				}
			}
			resultCallBack(result, files);
		}));
	}

	//===========================================================================

	// 日付更新処理
	public void checkDayProceed(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		// The request comes from the provider's own checkDayProceed, not callAPI, and the reply is
		// dispatched whatever the result.
		StartCoroutine(_provider.checkDayProceed((object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			
			DP_RESULT	result	= getAPIResult(dic);
			
			dispatchServerData(dic);
			
			resultCallBack(result);
		}));
	}

	// 再ログイン指示中かどうか。
	public bool isNeedRelogin()
	{
		// Passes the provider's answer straight through; no local state is kept.
		return _provider.isNeedRelogin();
	}

    //===========================================================================

	// 講師情報の更新
	public void UpdateTeacherData(Dictionary<string, object> result)
	{
		// Does nothing unless the reply, the teacher store and its data all exist. Each key is
		// handled on its own, so a reply may carry any subset, and UpdateCard runs at the end even
		// when no key matched.
		if (result != null && DataManager.teacher != null && DataManager.teacher.data != null) {
			if (result.ContainsKey("reset_by_teacher")) {
				// An existing lostTeacherInfo is reused and written over; the PlayerPrefs flag is
				// set to 1 each time a reset_by_teacher key arrives.
				if (DataManager.teacher.data.lostTeacherInfo == null) {
					DataManager.teacher.data.lostTeacherInfo = new FriendInfo();
				}
				Json.ToObject(DataManager.teacher.data.lostTeacherInfo, result["reset_by_teacher"]);
				DataManager.teacher.data.lostTeacherInfo.UpdateCard();
				PlayerPrefs.SetInt(SeqMap._playerPrefsStudentOpenInfo, 1);
			}
			if (result.ContainsKey("not_cheered")) {
				// The flags are parsed from their string form; bool.Parse takes "True" or "False"
				// in any case and throws on any other text.
				DataManager.teacher.data.not_cheered = bool.Parse(result["not_cheered"].ToString());
			}
			if (result.ContainsKey("graduate_thanks_pending")) {
				DataManager.teacher.data.graduate_thanks_pending = bool.Parse(result["graduate_thanks_pending"].ToString());
			}
			if (result.ContainsKey("rankup_presesnt_not_sent")) {
				DataManager.teacher.data.CreateRankupPresentList(result["rankup_presesnt_not_sent"]);
			}
			if (result.ContainsKey("disciple_reward_not_sent")) {
				DataManager.teacher.data.disciple_reward_not_sent = bool.Parse(result["disciple_reward_not_sent"].ToString());
			}
			if (result.ContainsKey("lost_student")) {
				DataManager.teacher.data.CreateLostStudentList(result["lost_student"]);
			}
			if (result.ContainsKey("get_student")) {
				DataManager.teacher.data.CreateGetStudentList(result["get_student"]);
			}
			if (result.ContainsKey("teacher_reward")) {
				DataManager.teacher.data.CreateRewardDataList(result["teacher_reward"]);
			}
			if (result.ContainsKey("student_achievement")) {
				DataManager.teacher.data.CreateAchivementDataList(result["student_achievement"]);
			}
			DataManager.teacher.data.UpdateCard();
		}
	}

	// プレイヤー・講師情報の取得
	public void updateAllData(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/user/all_data", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);

			// The reply is dispatched whatever the result, and then the new campaign quest list
			// and the normal and event new-mission lists are cleared.
			dispatchServerData(dic);
			DataManager.quest.clearNewChampaignQuestList();
			DataManager.missionlist.ClearNewMissionList(MissionType.NormalMission);
			DataManager.missionlist.ClearNewMissionList(MissionType.EventMission);

			// クリア済み情報は、countで保持しているので、serverDataを更新した後にチェックする。
			if (dic.ContainsKey("finished_quest")) {
				DataManager.quest.CheckQuestFinished(dic["finished_quest"]);
			}

			// Teacher keys are applied last, after dispatch has handled any STUDENT_DATA or
			// TEACHER_DATA records in the same reply.
			UpdateTeacherData(dic);

			resultCallBack(result);
		}));
	}

	// 師匠候補一覧の取得
	public void teacherCandidateList(Action<DP_RESULT> resultCallBack, int num)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/teacher/candidate?num=" + num, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			// Candidates come from the extra candidate key; each gets UpdateCard, then
			// RemoveFriendInTeacherCandidate runs on the new list. Without the key the previous
			// list stays.
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				if (dic.ContainsKey("candidate")) {
					DataManager.teacher.data.teacherCandidateList = Json.ToObjectArray2<FriendInfo>(dic["candidate"]);
					foreach (FriendInfo info in DataManager.teacher.data.teacherCandidateList) {
						info.UpdateCard();
					}
					DataManager.teacher.data.RemoveFriendInTeacherCandidate();
				}
			}
			resultCallBack(result);
		}));
	}

	// A request whose successful reply is dispatched to the managers, then handed to onOK if given.
	private void callDispatchAPI(string path, Action<DP_RESULT> resultCallBack, Action<Dictionary<string, object>> onOK = null)
	{
		// On OK the reply is dispatched before onOK runs, so handlers such as UpdateTeacherData
		// see the refreshed stores; on any other result neither runs and only resultCallBack is
		// called.
		CheckInstance();
		StartCoroutine(_provider.callAPI(path, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				if (onOK != null) {
					onOK(dic);
				}
			}
			resultCallBack(result);
		}));
	}

	// 師匠への弟子入り
	public void teacherApply(Action<DP_RESULT> resultCallBack, int teacherID)
	{
		// teacherThanksGraduate, teacherThanksAchievement and both reset calls follow this same
		// pattern, with UpdateTeacherData as the OK handler.
		callDispatchAPI("/teacher/apply?tid=" + teacherID, resultCallBack, UpdateTeacherData);
	}

	// 弟子の受け入れ設定(accept, friendは1か0)
	public void teacherToggleAcceptance(Action<DP_RESULT> resultCallBack, int accept, int friend)
	{
		CheckInstance();
		// accept and friend go into the query as given, and teacher keys are not applied from this
		// reply.
		StartCoroutine(_provider.callAPI("/teacher/acceptance?accept=" + accept + "&friend=" + friend, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
			}
			resultCallBack(result);
		}));
	}

	// 師匠の卒業へのお礼
	public void teacherThanksGraduate(Action<DP_RESULT> resultCallBack, bool friend)
	{
		callDispatchAPI("/teacher/thanks_graduate?friend=" + (friend ? 1 : 0), resultCallBack, UpdateTeacherData);
	}

	// 師匠の行き止まりへのお礼
	public void teacherThanksAchievement(Action<DP_RESULT> resultCallBack, int lv)
	{
		callDispatchAPI("/teacher/thanks_achievement?lv=" + lv, resultCallBack, UpdateTeacherData);
	}

	// 弟子の日々の達成報酬の送信
	public void teacherRewardsDailyAchievement(Action<DP_RESULT> resultCallBack, string rewardJSON)
	{
		CheckInstance();
		// The reward JSON is sent as a form field, not in the query string, and the form is passed
		// to callAPI after the callback.
		WWWForm	form	= new WWWForm();
		form.AddField("reward", rewardJSON);
		StartCoroutine(_provider.callAPI("/teacher/rewards_daily", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				UpdateTeacherData(dic);
				// cheer_reward is stored only when clientData exists, and a fresh ItemDetail
				// replaces any earlier reward before the fields are copied in.
				if (dic.ContainsKey("cheer_reward") && DataManager.teacher.clientData != null) {
					DataManager.teacher.clientData.cheer_reward = new ItemDetail();
					Json.ToObject(DataManager.teacher.clientData.cheer_reward, dic["cheer_reward"]);
				}
			}
			resultCallBack(result);
		}, form));
	}

	// 弟子の状況の確認。消えた弟子と戻った弟子の一覧が入る
	public void teacherConfirmDisciple(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/teacher/confirm_disciple", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				UpdateTeacherData(dic);
				if (dic.ContainsKey("lost_student")) {
					DataManager.teacher.data.CreateLostStudentList(dic["lost_student"]);
				}
				if (dic.ContainsKey("get_student")) {
					DataManager.teacher.data.CreateGetStudentList(dic["get_student"]);
				}
			}
			resultCallBack(result);
		}));
	}

	// 師匠からの師弟関係の解除
	public void teacherResetFromTeacher(Action<DP_RESULT> resultCallBack, int studentID)
	{
		callDispatchAPI("/teacher/reset_student?sid=" + studentID, resultCallBack, UpdateTeacherData);
	}

	// 弟子からの師弟関係の解除
	public void teacherResetFromStudent(Action<DP_RESULT> resultCallBack)
	{
		callDispatchAPI("/teacher/reset_teacher", resultCallBack, UpdateTeacherData);
	}

	// 弟子から師匠への応援。報酬は cheer_reward に入る
	public void teacherCheerByDisciple(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/teacher/cheer", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				UpdateTeacherData(dic);
				if (dic.ContainsKey("cheer_reward") && DataManager.teacher.clientData != null) {
					DataManager.teacher.clientData.cheer_reward = new ItemDetail();
					Json.ToObject(DataManager.teacher.clientData.cheer_reward, dic["cheer_reward"]);
				}
			}
			resultCallBack(result);
		}));
	}

	// ユーザーフラグの更新
	public void updateUserFlag(Action<DP_RESULT> resultCallBack, USER_FLAGS flag)
	{
		CheckInstance();
		// The flag is ORed into clientFlag before the request, so the local value changes whatever
		// the reply, and the server receives the whole accumulated mask. Example: clientFlag 5
		// with flag 2 sends flag=7.
		DataManager.user.player.clientFlag |= (int)flag;
		// callAPI_ErrorIgnore is used here, and the reply is dispatched whatever the result.
		StartCoroutine( _provider.callAPI_ErrorIgnore("/user/set_flag?flag=" + DataManager.user.player.clientFlag, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);

			resultCallBack(result);
		}));
	}

	// オプションフラグの更新
	public void updateOptionFlag(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		// Sends the optionFlag already set on the player; this method does not change it.
		StartCoroutine( _provider.callAPI_ErrorIgnore("/user/set_option?flag=" + DataManager.user.player.optionFlag, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			dispatchServerData(dic);

			resultCallBack(result);
		}));
	}

	// 応援リストを取得
	public void getHelperList(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		// Cached helpers are reused while helperMaster exists and helperValidTime is not behind
		// the server time. If, after updateHelperList, more than HelperMinimum helpers remain, the
		// callback gets ERR_API_NOT_MODIFIED and no request is made. Example: with HelperMinimum
		// 3, four helpers skip the call, but exactly three go to the server.
		if( DataManager.battle.helperMaster != null && DataManager.battle.helperValidTime >= DataManager.getServerTime() )
		{
			DataManager.battle.updateHelperList();
			if( DataManager.battle.helper.Length > DataManager.battle.HelperMinimum ){
				resultCallBack( DP_RESULT.ERR_API_NOT_MODIFIED );
				return;
			}
		}

		StartCoroutine(_provider.callAPI("/user/help", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			DP_RESULT					result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				// An OK reply with no HELP_LIST record becomes ERR_NOT_FOUND and clears the helper
				// array.
				List<RES_TYPE>	lst	= dispatchServerData(dic);
				if (lst != null && lst.Contains(RES_TYPE.HELP_LIST)) {
					DataManager.battle.updateHelperList();
				} else {
					result = DP_RESULT.ERR_NOT_FOUND;
					DataManager.battle.helper = null;
				}
			}
			resultCallBack(result);
		}, null, ErrorRetry.Normal, null));
	}

	// トレジャー取得を試みる
	public void getTreasure(Action<DP_RESULT> resultCallBack, QuestType questType, int questID)
	{
		CheckInstance();

		// クエストに入るときは必ず次に取得を試みるトレジャーを切り替える
		DataManager.quest.enterQuest(questID);

		String	request	= "/quest/treasure?type=" + (int)questType + "&qid=" + questID;
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				ItemDetail	detail	= null;
				// lastRouteTreasure is set to null when an OK reply has no treasure key, so no
				// earlier treasure carries over.
				if (dic.ContainsKey("treasure")) {
					detail	= new ItemDetail();
					Json.ToObject(detail, dic["treasure"]);
				}
				// 取得したトレジャーの情報を放り込んでおく
				DataManager.map.lastRouteTreasure	= detail;
			}

			resultCallBack(result);
		}));
	}

	// バトルエントリー
	public void questEntry(Action<DP_RESULT> resultCallBack, QuestType questType, Int32 questID, Int32 helperID, Int32 helperType, int partyIdx = 0)
	{
		CheckInstance();

		string	request	= string.Empty;
		// In the tutorial only tid is sent, taken from the player's tutorial value; questType,
		// questID and the helper arguments are not used.
		if (SequenceManager.IsTutorial()) {
			// チュートリアルの場合は/quest/entryではない。
			request	= "/tutorial/entry?tid=" + DataManager.user.player.tutorial;
		}
		else {
			request	= "/quest/entry?type=" + (int)questType + "&qid=" + questID + "&fid=" + helperID + "&htype=" + helperType;
			// oc=1 is added when no offeredCount is cached or its validtime is behind the server
			// time.
			if( DataManager.user.offeredCount == null || DataManager.getServerTime() > DataManager.user.offeredCount.validtime )
			{
				request	= request + "&oc=1";
			}
			// hcid is added only when there is no helper array and the current quest has a fixed
			// helper.
			if (DataManager.battle.helper == null && DataManager.quest.curFixHelper != null) {
				request	= request + "&hcid=" + DataManager.quest.curFixHelper.cid;
			}
		}

		// pt is appended in both branches, so the tutorial request also carries the party index.
		request = request + "&pt=" + partyIdx;

		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				// The reply is dispatched before processBattleEntry, and processBattleEntry's
				// return value replaces the OK result. A reply without battleInfo, or without its
				// eneset, chara or timestamp, therefore reaches the callback as
				// ERR_BATTLE_ENTRY_FAILURE, while the steps below, including battle.start, still
				// run.
				dispatchServerData(dic);
				// 共通の処理
				result	= processBattleEntry(dic);

				// クエスト情報の更新
				QuestCurrent	quest	= DataManager.quest.findCurrent(questID);
				// tryCount and waveMax come from the quest's current record when there is one;
				// otherwise they keep their earlier values.
				if (quest != null) {
					DataManager.battle.tryCount	= quest.continue_count;
					DataManager.battle.waveMax	= quest.wave;
				}

				// デフォルトドラマの復元
				DataManager.battle.drama	= null;
				// The drama is cleared first so a reply without one leaves no drama from a
				// previous battle; a battle sub-entry is built separately through
				// CreateBattleDrama.
				if (dic.ContainsKey("drama")) {
					DataManager.battle.drama = new daDrama();
					object mJsonObject = dic[ "drama" ];
					Json.ToObject( DataManager.battle.drama, mJsonObject );
					var dramaDic = mJsonObject as Dictionary<string,object>;
					if( dramaDic != null && dramaDic.ContainsKey("battle") )
					{
						DataManager.battle.drama.CreateBattleDrama( dramaDic["battle"] );
					}
				}

				// stmRefillTime falls back to the current server time when the reply omits it, and
				// a given value is parsed from its string form.
				int timestamp = DataManager.getServerTime();
				if( dic.ContainsKey("stmRefillTime") ){
					timestamp = int.Parse( dic["stmRefillTime"].ToString() );
				}
				DataManager.user.player.stmRefillTime = timestamp;
				// The quest is marked as entered just before the battle starts in Quest mode.
				DataManager.quest.enterQuest(questID);
				DataManager.battle.start(BattleMode.Quest);
			}

			resultCallBack(result);
		}));
	}

	// バトルエントリー
	public void raidEntry(Action<DP_RESULT> resultCallBack, Int32 bossID, Int32 power, Int32 helperID, Int32 helperType, int partyIdx )
	{
		CheckInstance();

		// bossID and power are sent as bid and use, followed by the helper and party parameters.
		string	request	= "/raid/entry?bid=" + bossID + "&use=" + power + "&fid=" + helperID + "&htype=" + helperType;
		request = request + "&pt=" + partyIdx;

		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				// Here processBattleEntry's return value is not read, so the callback gets the API
				// result.
				dispatchServerData(dic);

				// 共通の処理
				processBattleEntry(dic);

				// デフォルトドラマの復元
				DataManager.battle.drama	= null;
				if (dic.ContainsKey("drama")) {
					DataManager.battle.drama = new daDrama();
					object mJsonObject = dic[ "drama" ];
					Json.ToObject( DataManager.battle.drama, mJsonObject );
					var dramaDic = mJsonObject as Dictionary<string,object>;
					if( dramaDic != null && dramaDic.ContainsKey("battle") )
					{
						DataManager.battle.drama.CreateBattleDrama( dramaDic["battle"] );
					}
				}

				// クエスト扱いで退避（参加してるクエストではないので-1）しておく
				DataManager.quest.enterQuest(-1);

				// レイドでコンボ開始したときはこの情報をリセットする
				DataManager.raid.clientData.last_combo_num = DataManager.raid.execCurrent.combo_num;
				// These last-seen combo, anger and mana values are copied from execCurrent after
				// dispatch, so any values that this reply's records put there are the ones saved.
				DataManager.raid.clientData.last_anger_strength = DataManager.raid.execCurrent.anger_strength;
				DataManager.raid.clientData.last_present_mana_cnt = DataManager.raid.execCurrent.anger_preset_mana_num;
				
				DataManager.battle.start(BattleMode.RaidBoss);
			}

			resultCallBack(result);
		}));
	}

	// バトルエントリー
	public void conquestEntry(Action<DP_RESULT> resultCallBack,
		Int32 conqID, Int32 baseID, Int32 partyIdx, Int32 helperID, Int32 helperType, Int32 fullAttack, Int32 brave )
	{
		CheckInstance();

		// All seven parameters go straight into the query, and this drama is copied without a
		// battle sub-entry.
		string	request	=
			"/subjugation/entry?jid=" + conqID + "&bid=" + baseID + "&pt=" + partyIdx +
			"&fid=" + helperID + "&htype=" + helperType + "&full=" + fullAttack + "&brave=" + brave;
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				// 共通の処理
				processBattleEntry(dic);
				
				// デフォルトドラマの復元
				DataManager.battle.drama	= null;
				if (dic.ContainsKey("drama")) {
					DataManager.battle.drama = new daDrama();
					Json.ToObject(DataManager.battle.drama, dic["drama"]);
				}
				
				// クエスト扱いで退避（参加してるクエストではないので-1）しておく
				DataManager.quest.enterQuest(-1);
				
				DataManager.battle.start(BattleMode.Conquest);
			}
			
			resultCallBack(result);
		}));
	}

	//============================================
	// 総力戦
	//============================================

	public void totalWarAccept( Action<DP_RESULT> resultCallBack, bool isRing )
	{
		CheckInstance();
		
		// isRing is sent as ring=1 or ring=0.
		string	request	= "/totalwar/accept?ring=" + ( (isRing)?1:0 );
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
			}
			resultCallBack(result);
		}));
	}

	public void totalWarEntry(Action<DP_RESULT> resultCallBack, int targetID,
		Int32 helperID, Int32 helperType, int partyIdx)
	{
		CheckInstance();
		
		string	request	= "/totalwar/entry?tid=" + targetID + "&fid=" + helperID + "&htype=" + helperType + "&pt=" + partyIdx;
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
				// 共通の処理
				processBattleEntry(dic);
				
				// デフォルトドラマの復元
				DataManager.battle.drama	= null;
				if (dic.ContainsKey("drama")) {
					DataManager.battle.drama = new daDrama();
					Json.ToObject(DataManager.battle.drama, dic["drama"]);
				}
				
				// クエスト扱いで退避（参加してるクエストではないので-1）しておく
				DataManager.quest.enterQuest(-1);
								
				DataManager.battle.start( BattleMode.TotalWar );
			}
			
			resultCallBack(result);
		}));
	}

	//============================================
	// カジノ
	//============================================

	// Raceバトルエントリー
	public void casinoRaceEntry(Action<DP_RESULT> resultCallBack, int[] lane_num, int[] race_bets )
	{
		CheckInstance();

		String	request	= "/casino/raceentry";
		WWWForm	form	= new WWWForm();
		// Each lane number and each bet is added as a repeated field under the same name, in array
		// order.
		for ( int num = 0; num < lane_num.Length; num++ )
		{
			form.AddField("lane_num", lane_num[num] );
		}
		for ( int num = 0; num < race_bets.Length; num++ )
		{
			form.AddField("race_bets", race_bets[num] );
		}
		StartCoroutine(_provider.callAPI(request,
		(object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			DP_RESULT	result	= getAPIResult(dic);

			// SetResult receives the whole reply after it has been dispatched.
			if (result == DP_RESULT.OK) 
			{
				// casino_raceエントリーの結果はupdateData中に全て含まれるはず
				dispatchServerData(dic);

				// カジノレースをやっている記録
				DataManager.casino._CasinoRaceData.SetResult(dic);
			}

			resultCallBack(result);
		},
		form
		));
	}

	// カジノのRaceリスト取得
	public void getCasinoRaceList(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		
		string	request	= "/casino/raceselect";
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				// pickup is read here without a key check, while limit is replaced only when it is
				// present and not null.
				dispatchServerData(dic);
				// ピックアップ情報の更新
				DataManager.search.pickup = Json.ToObjectArray<PickUpArea[]>( dic["pickup"]);
				// リミットアラート情報の更新
				if( dic.ContainsKey("limit") && dic["limit"] != null )
				{
					DataManager.search.limit = Json.ToObjectArray<SearchLimitItem[]>( dic["limit"]);
				}
			}
			resultCallBack(result);
		}));
	}

	// カジノのレースの結果
	public void casinoRaceResult( Action< DP_RESULT, daBattleEarning > resultCallBack )
	{
		CheckInstance();
		
		string	request	= "/casino/raceresult";
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			
			DP_RESULT	result	= getAPIResult(dic);
			// resultCallBack is given a null earning.
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
			}
			resultCallBack(result, null);
		}));
	}

	//===========================================================================
	// MemoCraft API
	//===========================================================================
	public void createWeapon(Action<DP_RESULT> resultCallBack, int key_material_id,
		List<UseMaterialData> slot1Materials, List<UseMaterialData> slot2Materials, List<UseMaterialData> slot3Materials )
	{
		CheckInstance();

		String	request	= "/create_weap/create?key_material_id=" + key_material_id;

		WWWForm	form	= new WWWForm();
		string	strJson	= string.Empty;

		// The slot JSON is built by hand with keys "1" to "3", each holding exactly three {id,num}
		// entries. Missing positions are padded with id 0 and num 0, and materials beyond the
		// third are not sent. Example: slot 1 with one material of id 12 and num 2 gives
		// [{"id":12,"num":2},{"id":0,"num":0},{"id":0,"num":0}].
		strJson += "{";

		strJson += "\"1\":[";
		for ( int n = 0; n < 3; n++ )
		{
			// The comma goes before every entry but the first, so no trailing comma appears.
			if ( n != 0 )
			{
				strJson += ",";
			}
			if ( n < slot1Materials.Count )
			{
				UseMaterialData item = slot1Materials[n];
				strJson += "{\"id\":" + item.material_id + ",\"num\":" + item.use_num + "}";
			}
			else
			{
				strJson += "{\"id\":0,\"num\":0}";
			}
		}
		// The first two slot arrays end with a comma before the next key; the last one closes
		// without it.
		strJson += "],";

		strJson += "\"2\":[";
		for ( int n = 0; n < 3; n++ )
		{
			if ( n != 0 )
			{
				strJson += ",";
			}
			if ( n < slot2Materials.Count )
			{
				UseMaterialData item = slot2Materials[n];
				strJson += "{\"id\":" + item.material_id + ",\"num\":" + item.use_num + "}";
			}
			else
			{
				strJson += "{\"id\":0,\"num\":0}";
			}
		}
		strJson += "],";

		strJson += "\"3\":[";
		for ( int n = 0; n < 3; n++ )
		{
			if ( n != 0 )
			{
				strJson += ",";
			}
			if ( n < slot3Materials.Count )
			{
				UseMaterialData item = slot3Materials[n];
				strJson += "{\"id\":" + item.material_id + ",\"num\":" + item.use_num + "}";
			}
			else
			{
				strJson += "{\"id\":0,\"num\":0}";
			}
		}
		strJson += "]";

		strJson += "}";

		// The JSON travels as the slot form field, while key_material_id stays in the query.
		form.AddField( "slot", strJson );
		StartCoroutine( _provider.callAPI( request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
			}
			resultCallBack(result);
		}, form));

	}

	//===========================================================================
	// 探索関連のAPI
	//===========================================================================

	// 探索リストの取得
	public void getSearchList(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		
		string	request	= "/explorer/list";
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				// pickup and limit are each replaced only when the key is present and not null, so
				// earlier values survive a reply without them.
				dispatchServerData(dic);
				// ピックアップ情報の更新
				if( dic.ContainsKey("pickup") && dic["pickup"] != null )
				{
					DataManager.search.pickup = Json.ToObjectArray<PickUpArea[]>( dic["pickup"]);
				}
				// リミットアラート情報の更新
				if( dic.ContainsKey("limit") && dic["limit"] != null )
				{
					DataManager.search.limit = Json.ToObjectArray<SearchLimitItem[]>( dic["limit"]);
				}
			}
			resultCallBack(result);
		}));
	}

	// 探索を開始する explorer/entry
	public void searchEntry(Action<DP_RESULT> resultCallBack, int listID, int AreaID, long cardIdx, int searchTime, int helper1, int helper2, int pickup )
	{
		CheckInstance();
		
		// searchTime is sent as interval; helper1 and helper2 are appended only when above 0, so 0
		// or a negative id sends no helper.
		string	request	= "/explorer/entry?explorer_idx=" + listID + "&location_id=" + AreaID + "&card_idx=" + cardIdx + "&pickup=" + pickup + "&interval=" + searchTime;

		if( helper1 > 0 ){
			request += "&helper1=" + helper1;
		}
		if( helper2 > 0 ){
			request += "&helper2=" + helper2;
		}
		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
			}
			resultCallBack(result);
		}));
	}

	// 探索の結果を取得する explorer/result
	public void searchResult( Action<DP_RESULT> resultCallBack, int listID )
	{
		CheckInstance();
		
		string	request	= "/explorer/result?explorer_idx=" + listID;

		// The card's state is copied with DeepCopy before the request, so the state before the
		// search survives the dispatch in the callback that may refresh the card list.
		long	cardIdx = DataManager.search.getSearchList( listID ).card_idx;
		CardInfo one_before = DataManager.user.player.GetCardInfoByIndex( cardIdx ).DeepCopy();

		StartCoroutine(_provider.callAPI( request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);

				// The reward array is replaced from explorer_reward, while earns and help_text are
				// copied into existing objects, created when missing.
				DataManager.search.explorer_reward = Json.ToObjectArray<SearchMaterialResult[]>(dic["explorer_reward"]);
				if( dic.ContainsKey( "earns" ) )
				{
					if( DataManager.search._expData == null ){
						DataManager.search._expData = new SearchResultExpData();
					}
					Json.ToObject( DataManager.search._expData, dic[ "earns" ] );
				}
				// 絆情報の更新
				if (dic.ContainsKey("help_text")) {
					if( DataManager.search._helpData == null ){
						DataManager.search._helpData = new SearchResultFriend();
					}
					Json.ToObject( DataManager.search._helpData, dic[ "help_text" ] );
				}
				if (dic.ContainsKey("result_text")) {
					if( DataManager.search._rewardText == null ){
						DataManager.search._rewardText = string.Empty;
					}
					// result_text is stored in its string form.
					DataManager.search._rewardText = dic[ "result_text" ].ToString();
				}
				// キャラレベルアップ関連
				CardInfo	new_info	= DataManager.user.player.GetCardInfoByIndex( cardIdx );
				CharaResultInfo	res	= new CharaResultInfo();
				// Create compares the copy taken before the request with the card as it stands
				// after dispatch; checkNewBondQuest then adjusts res by reference before it is
				// stored.
				res.Create( one_before, new_info );

				checkNewBondQuest( ref res );
				DataManager.search._charaResult = res;
			}
			resultCallBack(result);
		}));
	}

	// 探索時間短縮のため天命石を使う search_finish
	public void searchUseStone(Action<DP_RESULT> resultCallBack, int listID )
	{
		CheckInstance();
		string	request	= "/explorer/finish?explorer_idx=" + listID;
		StartCoroutine(_provider.callAPI( request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
			}
			resultCallBack(result);
		}));
	}

	// 探索を派遣したキャラを探索を取り消し再度選抜するexplorer/cancel
	public void searchCancel(Action<DP_RESULT> resultCallBack, int listID)
	{
		CheckInstance();
		string	request	= "/explorer/cancel?explorer_idx=" + listID;
		StartCoroutine(_provider.callAPI( request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;
			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				dispatchServerData(dic);
			}
			resultCallBack(result);
		}));
	}

	//===========================================================================
	// 滋魔界関連
	//===========================================================================
	// バトルエントリー
	public void uzuEntry(Action<DP_RESULT> resultCallBack, int uzuId, int scheduleId, int helperId, int helperType, int partyIdx, int uzuStage)
	{
		CheckInstance();

		string	request	= string.Empty;

		// The uzu, schedule, helper and stage values go into the query, with the party index
		// appended after.
		request	= "/uzu/entry?uzid=" + uzuId +
				  "&scid=" + scheduleId +
				  "&fid=" + helperId + "&htype=" + helperType +
				  "&st=" + uzuStage;

		request = request + "&pt=" + partyIdx;

		StartCoroutine(_provider.callAPI(request, (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);
			if (result == DP_RESULT.OK) {
				// As in questEntry, processBattleEntry's return value replaces the result that the
				// callback receives.
				dispatchServerData(dic);
				// 共通の処理
				result	= processBattleEntry(dic);

				// デフォルトドラマの復元
				DataManager.battle.drama	= null;
				if (dic.ContainsKey("drama")) {
					DataManager.battle.drama = new daDrama();
					object mJsonObject = dic[ "drama" ];
					Json.ToObject( DataManager.battle.drama, mJsonObject );
					var dramaDic = mJsonObject as Dictionary<string,object>;
					if( dramaDic != null && dramaDic.ContainsKey("battle") )
					{
						DataManager.battle.drama.CreateBattleDrama( dramaDic["battle"] );
					}
				}

				// クエスト扱いで退避（参加してるクエストではないので-1）しておく
				DataManager.quest.enterQuest(-1);

				DataManager.battle.start( BattleMode.Uzu );
			}

			resultCallBack(result);
		}));
	}



	//===========================================================================
	// 各種common処理
	//===========================================================================

	DP_RESULT processBattleEntry( Dictionary<string, object> result )
	{
		// Starts as ERR_BATTLE_ENTRY_FAILURE and becomes OK only when battleInfo holds eneset,
		// chara and timestamp; otherwise only the chance flag is set.
		DP_RESULT	res	= DP_RESULT.ERR_BATTLE_ENTRY_FAILURE;
		
		// ディレクションフラグ。 
		if (result.ContainsKey("chanceCutIn")) {
			// chanceCutIn is cast directly to bool, so it has to arrive as a JSON boolean; when
			// absent the flag is reset to false.
			bool	bDirection	= (bool)result["chanceCutIn"];
			DataManager.battle.isChanceDirection = bDirection;
		}
		else {
			DataManager.battle.isChanceDirection = false;
		}

		if (result.ContainsKey("battleInfo")) {
			// 	無理やり生成して、body部を一回中から出す
			Dictionary<string, object>	wrapper	= result["battleInfo"] as Dictionary<string,object>;
			if (wrapper.ContainsKey("eneset") && wrapper.ContainsKey("chara") && wrapper.ContainsKey("timestamp") ) {

				// The three values are taken as strings. eneset and chara carry JSON text that is
				// parsed again below, and the same strings are hashed together with the timestamp.
				string	strEn	= wrapper[ "eneset"     ].ToString();
				string	strCh	= wrapper[ "chara"      ].ToString();
				string	strTi	= wrapper[ "timestamp"  ].ToString();

				// ネイティブ側のアシスト用にバトル情報を送る準備

				// バトルキャラ請求部分はnativeにわたす場合Json.Serializeできないエラーが起きるのでがんばって消す
				wrapper.Remove( "eneset" );
				// The removal happens before the wrapper is copied into DataManager.battle below,
				// so that copy never receives these two fields.
				wrapper.Remove( "chara" );

				object	jsoEn		= MiniJSON.Json.Deserialize( strEn );
				DataManager.battle.eneset	= MiniJSON.Json.ToObjectArray2<EnesetList>( jsoEn );


				// Hashコードの取得
				DataManager.battle.lastEnesetHash	= NativePlugin.GetHashEn( strEn, strTi );
				// Each hash is computed from the exact string received together with the same
				// timestamp string.
				DataManager.battle.lastCharaSetHash	= NativePlugin.GetHashCh( strCh, strTi );

				// The chara text is wrapped as {"body": ...} so it can go through
				// dispatchServerData like a normal reply; for example, chara text [rec] becomes
				// {"body":[rec]}. Each record it contains is applied to its store just as in any
				// other reply.
				Dictionary<string, object>	d	= Json.Deserialize("{\"body\":" + strCh + "}") as Dictionary<string,object>;

				// 強引だけど、ここでキャラデータを更新する
				dispatchServerData(d);

				// ルール情報の登録(クラスを合わせるため手動でオブジェクトを生成する)
				if( wrapper.ContainsKey("rule") ){
					// rule goes through daBattleRule_J and its ToObject into a new daBattleRule,
					// and is then removed so the copy of battleInfo below does not set rule
					// directly.
					object o = wrapper[ "rule" ];
					if( o != null ){
						daBattleRule_J tmp = new daBattleRule_J();
						Json.ToObject( tmp, o );
						DataManager.battle.rule = new daBattleRule();
						tmp.ToObject( DataManager.battle.rule );
					}
					wrapper.Remove( "rule" );
				}

				// バトル本体情報の登録
				Json.ToObject( DataManager.battle, result["battleInfo"] );

				// The condition hash and object are cleared first so a battle without conditions
				// drops those of the previous one; conditions is turned into text, hashed, and
				// parsed again.
				DataManager.battle.lastConditionHash = null;
				DataManager.battle.condition = null;
				if( wrapper.ContainsKey("conditions") && wrapper[ "conditions" ] != null ){
					string strDu	= wrapper[ "conditions" ].ToString();
					DataManager.battle.lastConditionHash = NativePlugin.GetHashCd( strDu, strTi );

					object o = Json.Deserialize( wrapper[ "conditions" ].ToString() );
					if( o != null ){
						daBattleCondition_J tmp = new daBattleCondition_J();
						DataManager.battle.condition = new daBattleCondition();
						Json.ToObject( tmp, o );
						tmp.ToObject( DataManager.battle.condition );
					}
				}

				// 現在選択中のヘルパーのデータ更新
				if( DataManager.battle.selectedHelper != null ){
					// The selected helper is pointed at the matching entry in the freshly
					// dispatched friend list, with helperMaster as the fallback. Within a list the
					// last uid match wins, and with no match the old object stays.
					int		uid		= DataManager.battle.selectedHelper.uid;
					FriendInfo	selected	= null;
					if( DataManager.user.friendList != null ){
						foreach( FriendInfo fi in DataManager.user.friendList ){
							if( uid == fi.uid ){
								selected	= fi;
							}
						}
					}
					if( selected == null && DataManager.battle.helperMaster != null ){
						foreach( FriendInfo fi in DataManager.battle.helperMaster ){
							if( uid == fi.uid ){
								selected	= fi;
							}
						}
					}
					if( selected != null ) {
						DataManager.battle.selectedHelper = selected;
					}
				}

				// バトル中ネットワーク断のために、敵構成の退避
				BattleDataManager.SetEnemyList( DataManager.battle.id, DataManager.battle.eneset );

				// OK is set only after the enemy set has been saved through BattleDataManager
				// under the battle id.
				res	= DP_RESULT.OK;
			}
		}

		return res;
	}

	public void battleReady(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		// Only the result is passed on; this reply is not dispatched.
		StartCoroutine(_provider.callAPI("/quest/ready", (object data) =>
		{
			Dictionary<string, object>	dic	= data as Dictionary<string, object>;

			DP_RESULT	result	= getAPIResult(dic);

			resultCallBack(result);
		}));
	}

	/**
	 * 秘神のみを含んだトレジャーBOXかどうかを判定する
	 */
	private bool isAlcana( ItemDetail[] detail )
	{
		// Returns true at the first entry whose type is one of the five listed TreasureKind
		// values, for example an array whose second entry is weapon_ev; a null or empty array
		// gives false.
		if( detail != null ){
			int len = detail.Length;
			for( int i=0; i<len; ++i ){
				TreasureKind	kind	= detail[ i ].type;
				if( kind == TreasureKind.card ||
				    kind == TreasureKind.chara_rf ||
				    kind == TreasureKind.weapon_rf ||
				    kind == TreasureKind.weapon_ev ||
				    kind == TreasureKind.chara_lb ){
					return true;
				}
			}
		}

		return false;
	}
}
