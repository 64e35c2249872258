/*
 * Keeps the client's quest catalogue and the player's quest progress. createQuestDigest2 builds
 * the static digests once from per-type server lists and then indexes each character's first meet
 * quest by area and place. Server responses pass through clearCurrent, updateCurrent and
 * removeCurrent into a pending list. updateMap runs only after isQuestUpdated is set: it pins
 * pending quests to map places and routes, then copies the pending list into the current list that
 * findCurrent and getDigestProgress read. enterQuest and exitQuest record the quest being played
 * and, on a final-step win, add it to the finished set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

#region CLASS daQuest

public class daQuest
{
	public bool hasCampaignPresent { get; set; }

	public bool isRouteOpenQuest { get; private set; }
	
	public bool isQuestUpdated{ get; set; }
	
	/// <summary>
	/// Catalogue keyed by quest id; isQuestExist and findDigest read only this table, and on a
	/// duplicate id the first digest loaded is kept.
	/// </summary>
	Dictionary<int, QuestDigest> _questDigestList;
	/// <summary>
	/// Meet quest ids grouped by the (area_id, place_id) pair of the quest's digest.
	/// </summary>
	Dictionary<KeyValuePair<int, int>, List<int>> _dicMeetQuestList;
	/// <summary>
	/// Snapshot of _questNextList taken by updateMap; progress lookups read this table, so server
	/// changes show up here only after updateMap runs.
	/// </summary>
	Dictionary<int, QuestCurrent> _questCurrentList;
	/// <summary>
	/// Pending quest state, edited by each server response before updateMap publishes it.
	/// </summary>
	Dictionary<int, QuestCurrent> _questNextList;
	List<int> _newChampaignQuestList;
	
	QuestDigest _nextMainQuest;
	QuestDigest _lastPlayedQuest;
	/// <summary>
	/// -999 stands for no quest cleared since the last enterQuest.
	/// </summary>
	int _lastClearedQuestID;
	/// <summary>
	/// Finished quest ids grouped by the integer quest type they were recorded with.
	/// </summary>
	Dictionary<int, List<int>> _questFinished;
	FixedHelperData _curFixHelper;			//今回固定助っ人のデータ
	
	/// <summary>
	/// Only the catalogue tables are created here; the progress tables stay null until
	/// ClearProgress runs, so ClearProgress must be called before any progress method.
	/// </summary>
	public daQuest()
	{
		clear();
	}

	public void ClearProgress(){
		_questCurrentList = new Dictionary<int, QuestCurrent>();
		_questNextList = new Dictionary<int, QuestCurrent>();
		_questFinished = new Dictionary<int, List<int>>();
		_newChampaignQuestList = new List<int>();
		_lastPlayedQuest = null;
		_nextMainQuest = null;
		_lastClearedQuestID = -999;
		_curFixHelper = null;
		hasCampaignPresent = false;
	}
	
	public void clear()
	{
		_questDigestList = new Dictionary<int, QuestDigest>();
		_dicMeetQuestList = new Dictionary<KeyValuePair<int, int>, List<int>>();
	}
	
	/// <summary>
	/// 新規追加されたキャンペーンリストをクリア
	/// </summary>
	public void clearNewChampaignQuestList(){
		_newChampaignQuestList.Clear();
	}
	
	/// <summary>
	/// 新規追加されたキャンペーンリストを取得
	/// </summary>
	/// <returns></returns>
	public List<int> getNewCampaignQuestList(){
		return _newChampaignQuestList;
	}
	
	/// <summary>
	/// クエストタイプ取得
	/// </summary>
	public QuestType getType(int qid){
		QuestDigest digest = findDigest(qid);
		if(digest == null){
			return QuestType.None;
		}
		return digest.type;
	}

	/// <summary>
	/// A quest is playable only when it has a digest and appears in either the current or the
	/// pending list.
	/// </summary>
	public bool isPlayable(int questID){
		if(isQuestExist(questID)){
			if(_questCurrentList.ContainsKey(questID) || _questNextList.ContainsKey(questID)){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// 指定キャラクターの技能クエスト
	/// </summary>
	/// <param name="charaID"></param>
	/// <returns></returns>
	public QuestDigest[] findAppendSkill(int charaID){
		List<QuestDigest> result = new List<QuestDigest>();
		foreach(KeyValuePair<int, QuestDigest> dic in _questDigestList){
			if(dic.Value.append_skill != null && dic.Value.append_skill.cid == charaID){
				result.Add(dic.Value);
			}
		}
		// Sorted ascending by append_skill.idx, because the comparer subtracts the indices; for
		// example idx 2 sorts before idx 5.
		result.Sort(CompareBySkillIndex);
		return result.ToArray();
	}
	
	/// <summary>
	/// 技能の習得順でソートする処理
	/// </summary>
	static int CompareBySkillIndex(QuestDigest a, QuestDigest b) {
		return a.append_skill.idx - b.append_skill.idx;
	}
	/// <summary>
	/// キャラクター専用・キャンペーンクエストで新たにプレイ可能になったクエストの一覧を返す
	/// </summary>
	/// <returns></returns>
	public List<QuestDigest> getCharaQuestDiff(){
		// Keeps pending quests that are not yet in the current list, so only quests added since
		// the last updateMap are returned, limited to the Chara and Campaign types.
		List<QuestDigest> result = new List<QuestDigest>();
		foreach(KeyValuePair<int, QuestCurrent> dic in _questNextList){
			if(_questCurrentList.ContainsKey(dic.Key)){
				continue;
			}
			QuestDigest digest = findDigest(dic.Key);
			if(digest == null){
				continue;
			}
			if(digest.type == QuestType.Chara || QuestType.Campaign == digest.type){
				result.Add(digest);
			}
		}
		return result;
	}

	// クエストのダイジェスト情報を作成
	public void createQuestDigest(List<object> questAllList)
	{
		createQuestDigest2(questAllList);
	}


	// クエストのダイジェスト情報を作成
	public void createQuestDigest2(List<object> questAllList)
	{
		int counter = 0;
		// The position of each inner list sets the type of its digests, so the outer list's order
		// must match the QuestType values; for example the list at i = 1 becomes (QuestType)1.
		for(int i = 0; i < questAllList.Count; ++i)
		{
			List<object> _questList = questAllList[i] as List<object>;
			
			QuestDigest[] questList = new QuestDigest[ _questList.Count ];

			for(int q=0; q<questList.Length; q++){
				questList[q] = new QuestDigest();
				Dictionary<string, object> qd = _questList[q] as Dictionary<string, object>;
				questList[q].InitializeData( qd );
			}
			
			if(questList != null){
				foreach(QuestDigest dig in questList){
					// counter runs across all inner lists, so the thread yields at digest 0, 800,
					// 1600 and so on, not once per list.
					if(counter % 800 == 0){
						System.Threading.Thread.Sleep(0);
					}
					counter++;
				
					if(dig != null){
						dig.type = (QuestType)i;
						
						// A repeated quest_id keeps the first digest; the later one is still given
						// a type and checked, but it is not stored.
						if(!_questDigestList.ContainsKey(dig.quest_id)){
							_questDigestList.Add(dig.quest_id, dig);
						}
						
						// Enemy-set chapters and route treasures are counted together. If both are
						// empty, an error is logged, but the digest stays in the catalogue.
						int chapterCount = dig.chapter_list.Length;
						if(dig.route_treasure != null){
							chapterCount += dig.route_treasure.Length;
						}
						if(chapterCount == 0){
							DebugUtils.LogError("クエスト上にエネセットor宝が何もない模様!! QuestID:" + dig.quest_id);
						}
					}
				}
			}
		}

		// Must run after every digest is stored, because each meet quest's area and place come
		// from findDigest.
		createMeetQuestList();
	}
	
	/// <summary>
	/// いつか出会うキャラクター専用のリストを作成
	/// </summary>
	void createMeetQuestList(){
		int counter = 0;
		daCharacter charaManager = DataManager.chara;
		// Only characters with disp_quest and a first episode take part, and only the first quest
		// of that episode is indexed.
		for(int i = 0, max = charaManager.charainfoLength; i < max; i++){
			charaParameter param = charaManager.charaInfoIndex(i);
			if(!param.disp_quest){ continue; }

			EpisodeInfo[] episodes = DataManager.episode.getCharaEpisode(param.cid);
			if(episodes == null){ continue; }
			
			EpisodeInfo episode = episodes[0];
			if(episode == null){
				DebugUtils.LogError("出会いキャラ設定なのにエピソードが設定されていません CID:" + param.cid + "(" + param.name + ")の「いつか出会う」");
				continue;
			}
			
			// Yields every 500 characters that get past the episode checks.
			if(counter % 500 == 0){
				System.Threading.Thread.Sleep(0);
			}
			counter++;
			
			if(episode.quest != null && episode.quest.Length > 0){
				int qid = episode.quest[0];
				QuestDigest qd = findDigest(qid);
				// A missing digest is reported and the character gets no meet quest.
				if(qd == null){
					DebugUtils.Assert(false, "クエストダイジェスト情報取得失敗 id:" + qid + " CID:" + param.cid + "(" + param.name + ")の「いつか出会う」");
					continue;
				}
				
				// Characters whose meet quests share a place append to one shared list.
				KeyValuePair<int, int> mapLocation = new KeyValuePair<int, int>(qd.area_id, qd.place_id);
				List<int> meetQuestList = null;
				if(_dicMeetQuestList.ContainsKey(mapLocation)){
					meetQuestList = _dicMeetQuestList[mapLocation];
				}
				else{
					meetQuestList = new List<int>();
					_dicMeetQuestList.Add(mapLocation, meetQuestList);
				}

				meetQuestList.Add(qid);
			}
		}
	}
	
	/// <summary>
	/// Returns the stored list itself, or null when the place has no meet quests.
	/// </summary>
	public List<int> getMeetQuestList(int areaID, int placeID){
		KeyValuePair<int, int> mapLocation = new KeyValuePair<int, int>(areaID, placeID);
		if(_dicMeetQuestList.ContainsKey(mapLocation)){
			return _dicMeetQuestList[mapLocation];
		}
		return null;
	}

	/// <summary>
	/// 消滅したクエストを削除
	/// </summary>
	/// <param name="type"></param>
	public void clearCurrent(RES_TYPE type)
	{
		// Only pending entries with a digest are considered. MAIN_QUEST_LIST drops Main and Sub
		// quests, CHARA_QUEST_LIST drops Chara and Campaign quests, and any other response type
		// drops every remaining type.
		List<int> removeQid = new List<int>();
		foreach(KeyValuePair<int, QuestCurrent> dic in _questNextList){
			if(isQuestExist(dic.Key)) {
				if(type == RES_TYPE.MAIN_QUEST_LIST) {				
					if(dic.Value.type == QuestType.Main
					   ||dic.Value.type == QuestType.Sub){
						removeQid.Add(dic.Key);
					}
				}
				else if(type == RES_TYPE.CHARA_QUEST_LIST) {
					if(dic.Value.type == QuestType.Chara || dic.Value.type == QuestType.Campaign){
						removeQid.Add(dic.Key);
					}
				}
				else{
					if(dic.Value.type != QuestType.Main && dic.Value.type != QuestType.Sub &&
					   dic.Value.type != QuestType.Chara && dic.Value.type != QuestType.Campaign)
					{
						removeQid.Add(dic.Key);
					}
				}
			}
		}
		// Ids are gathered first and removed afterwards, because a Dictionary cannot be changed
		// while it is being enumerated.
		foreach(int qid in removeQid){
			_questNextList.Remove(qid);
		}
	}

	/// <summary>
	/// Quests with no digest are skipped. Unknown ids are added, and known ids are overwritten in
	/// place. The current list holds the same QuestCurrent objects after updateMap copies the
	/// dictionary, so in-place updates show there too.
	/// </summary>
	public void updateCurrent(RES_TYPE type, List<object> quests)
	{
		foreach(object q in quests){
			QuestCurrent cq = new QuestCurrent();
			Json.ToObject(cq, q);
			if(cq == null){
				continue;
			}
			if(!isQuestExist(cq.id)){
				continue;
			}
			
			if(!_questNextList.ContainsKey(cq.id)){
				_questNextList.Add(cq.id, cq);
				
				// Only a campaign quest seen for the first time can enter the new-campaign list,
				// so repeated responses do not add it twice; the second index returned must equal
				// 1.
				if(type == RES_TYPE.CHARA_QUEST_LIST && cq.type == QuestType.Campaign){
					int int1 = 0;
					int int2 = 0;
					DataManager.episode.getCampaginIndex(cq.id, out int1, out int2);
					if(int2 == 1){
						_newChampaignQuestList.Add(cq.id);
					}
				}
			}
			else{
				Json.ToObject(_questNextList[cq.id], q);
			}
		}
	}

	/// <summary>
	/// 離脱したクエストを削除し、
	/// 最後に進行したクエストであれば進捗を進めます
	/// </summary>
	/// <param name="type">Quest type.</param>
	/// <param name="quests">Quests.</param>
	public void removeCurrent(RES_TYPE type, List<object> quests)
	{
		// Each removed quest leaves the pending list. If it is the last played quest and is in the
		// current list, its stepNow moves forward by one, and a negative value is first clamped to
		// 0, so -1 becomes 1 and 2 becomes 3.
		QuestCurrent[] removeList = Json.ToObjectArray2<QuestCurrent>(quests);
		for(int i=0; i<removeList.Length; i++){
			QuestCurrent removeQuest = removeList[i];
			
			if(isQuestExist(removeQuest.id))
			{
				if(_questNextList.ContainsKey(removeQuest.id)){
					_questNextList.Remove(removeQuest.id);
				}
				
				if(_lastPlayedQuest != null && _lastPlayedQuest.quest_id == removeQuest.id){
					if(_questCurrentList.ContainsKey(removeQuest.id)){
						if(_questCurrentList[removeQuest.id].stepNow < 0){
							_questCurrentList[removeQuest.id].stepNow = 0;
						}
						_questCurrentList[removeQuest.id].stepNow++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 次の本クエストの情報
	/// </summary>
	public QuestDigest nextMainQuest{ 
		get {return _nextMainQuest;}
	}
	
	/// <summary>
	/// 最後に進行したクエスト情報
	/// </summary>
	public QuestDigest lastPlayedQuest{ 
		get {return _lastPlayedQuest;}
	}
	
	/// <summary>
	/// 最後にクリアに成功したクエストID
	/// </summary>
	public int lastClearedQuestID{
		get { return _lastClearedQuestID; }
	}

	public FixedHelperData curFixHelper{
		get{ return _curFixHelper; }
		set{ _curFixHelper = value; }
	}

	/// <summary>
	/// クエストを開始する
	/// </summary>
	/// <param name="questID">
	/// 基本はクエストID
	/// ただしマルチプレイクエストかつやられちゃった場合は固有IDを指定する
	/// </param>
	public void enterQuest(int questID)
	{
		// Cleared on every entry, so lastClearedQuestID only reports a clear made after this call.
		_lastClearedQuestID = -999;
		// -1 means leaving a quest: the played quest, the mission record and the fixed helper are
		// all cleared, and no mission is saved.
		if(questID == -1) {
			_lastPlayedQuest = null;
			
			// ミッションの受付リストから調べる情報を削除しておく
			DataManager.missionlist.ClearLastChallengedMission();
			_curFixHelper = null;			//固定助っ人名クリア
			return;
		}
		
		// Stores the progress-merged digest returned by getDigestProgress, not the catalogue
		// entry.
		_lastPlayedQuest = getDigestProgress(questID);
		if(_lastPlayedQuest == null){
			// A missing digest is reported; no quest is entered and lastPlayedQuest stays null.
			DebugUtils.Assert(false, "スタートするクエストのダイジェストが見つかりません。 qid:" + questID);
			return;
		}
		
		if(_lastPlayedQuest.chapter_step < 0){
			_lastPlayedQuest.chapter_step = 0;
		}
		
		//現エリアの解放情報のみもつ（上位OSからは更新しない）
		isRouteOpenQuest = false;
		if(_lastPlayedQuest.isRouteQuest)
		{
			//lefrom,toが取得できなかった場合対応
			daAreaInfo areaInfo = DataManager.map.getAreaInfo(_lastPlayedQuest.area_id);
			if(areaInfo != null)
			{
				// True only when the route's from place is already enabled and its to place is
				// not; if the area is missing, the value stays false.
				isRouteOpenQuest = 
					areaInfo.getPlace(_lastPlayedQuest.from).enable
					&& !areaInfo.getPlace(_lastPlayedQuest.to).enable
						;
			}
		}
		
		// ミッションの受付用に最終受注クエストIDを保存しておく
		DataManager.missionlist.SaveLastChallengedQuestMission(questID);
	}

	/// <summary>
	/// クエストを終了する
	/// </summary>
	/// <param name="res">Res.</param>
	public void exitQuest(BattleResult res)
	{
		// Counts as a clear only on a win at the final step; for example, with stepMax 3 the quest
		// must be at stepCurrent 2.
		if(res == BattleResult.WIN && _lastPlayedQuest != null && _lastPlayedQuest.stepCurrent + 1 == _lastPlayedQuest.stepMax){
			_lastClearedQuestID = _lastPlayedQuest.quest_id;
			//type追加するまで時間がかかるので、クリアした時点のタイプを記録
			AddFinishedQuest((int)_lastPlayedQuest.type, _lastPlayedQuest.quest_id );
		}
	}

	/// <summary>
	/// マップ地点にクエストを紐付けする
	/// </summary>
	public void updateMap()
	{
		// Does nothing unless a response has set isQuestUpdated, so map bindings are rebuilt only
		// once per update.
		if(!isQuestUpdated){ return; }
		// 状況が変わっているのでリセット
		DataManager.map.clearQuestCurrent();
		_nextMainQuest = null;
		// If several pending Main quests exist, the last one enumerated becomes nextMainQuest.
		foreach(KeyValuePair<int, QuestCurrent> dic in _questNextList){
			QuestDigest digest = findDigest(dic.Key);
			if(digest != null) {
				//Assert不要。宿泊情報とクエスト情報の不整合時にNullになる
				if(digest.type == QuestType.Main){
					_nextMainQuest = getDigestProgress(dic.Key);
				}
				daAreaInfo areaInfo = DataManager.map.getAreaInfo(digest.area_id);
				//Assert不要。宿泊情報とクエスト情報の不整合時にNullになる
				if(areaInfo == null){ continue; }
				if(digest.kind == QuestKind.Place){
					daPlaceInfo placeInfo = areaInfo.places.Find(delegate(daPlaceInfo it){return it.placeId == digest.place_id;});
					//Assert不要。宿泊情報とクエスト情報の不整合時にNullになる
					if(placeInfo != null){
						placeInfo.addQuest(digest.quest_id);
					}
				}
				else if(digest.kind == QuestKind.Route){
					daRouteInfo routeInfo = areaInfo.routes.Find(delegate(daRouteInfo it){return it.from == digest.from && it.to == digest.to;});
					//Assert不要。宿泊情報とクエスト情報の不整合時にNullになる
					if(routeInfo != null){
						routeInfo.setQuest(digest.quest_id);
					}
				}
				else{
					DebugUtils.Assert(false, "クエストの種類が異常");
				}
			}
		}
		
		// Publishes the pending state. From here on, getCharaQuestDiff returns nothing until new
		// ids arrive.
		_questCurrentList = new Dictionary<int, QuestCurrent>(_questNextList);
		
		// 次のタスクのためにリセット
		isQuestUpdated = false;
	}

	/// <summary>
	/// IDのクエストが実際に有効化調べます
	/// </summary>
	/// <returns><c>true</c>, if quest exist was ised, <c>false</c> otherwise.</returns>
	/// <param name="questId">Quest identifier.</param>
	public bool isQuestExist(int questId)
	{
		return _questDigestList.ContainsKey(questId);
	}

	/// <summary>
	/// IDのダイジェスト情報を持ってくる
	/// </summary>
	/// <returns>null or Digest.</returns>
	/// <param name="questId">Quest identifier.</param>
	public QuestDigest findDigest(int questId)
	{
		QuestDigest result = null;
		if(_questDigestList.ContainsKey(questId)){
			result = _questDigestList[questId];
		}
		return result;
	}

	/// <summary>
	/// IDのダイジェスト情報を進捗情報込みで持ってくる
	/// </summary>
	/// <returns>null or Digest.</returns>
	/// <param name="questId">Quest identifier.</param>
	public QuestDigest getDigestProgress(int questId)
	{
		QuestDigest result = null;
		if(_questDigestList.ContainsKey(questId)){
			result = _questDigestList[questId].DeepCopy();
			
			QuestCurrent cq = findCurrent(questId);
			if(cq != null){
				// The shown step is stepNow plus treasure; for example, stepNow 2 and treasure 1
				// give chapter_step 3.
				result.chapter_step = cq.stepNow + cq.treasure;

				// The time window is copied only when either bound is non-zero, creating the flag
				// objects when needed.
				if(cq.start > 0 || cq.end > 0){
					if(result.flag == null){ result.flag = new QuestDigestFlag(); }
					if(result.flag.time == null){ result.flag.time = new QDFlagTime(); }
					
					result.flag.time.start = cq.start;
					result.flag.time.end = cq.end;
				}

				// Every repeat treasure starts closed, and then only the indices listed by the
				// server are opened.
				if(result.eneset_treasure != null){
					for(int i = 0;i < result.eneset_treasure.Length;i ++){
						result.eneset_treasure[i].isClosed = true;
					}
					if(cq.treasure_idx != null){
						if(result.eneset_treasure.Length < cq.treasure_idx.Length){
							DebugUtils.LogError("繰り返し報酬情報が一致しません: QuestID:" + cq.id + 
								"EnesetTreasure:" + result.eneset_treasure.Length + " :" + cq.treasure_idx.Length);
						}
						for(int i = 0;i < cq.treasure_idx.Length;i ++){
							int treasureIdx = cq.treasure_idx[i];
							// An index past the end is logged and skipped; for example, with 3
							// treasures, index 4 leaves all the others as they are.
							if(treasureIdx < result.eneset_treasure.Length){
								result.eneset_treasure[ treasureIdx ].isClosed = false;
							}
							else{
								DebugUtils.LogError("繰り返し報酬情報が範囲外です Idx:" + treasureIdx + "/Max:" + result.eneset_treasure.Length);
							}
						}
					}
				}
			}
		}
		
		return result;
	}



	/// <summary>
	/// IDのクエスト情報を持ってくる
	/// </summary>
	/// <returns>null or QuestCurrent.</returns>
	/// <param name="questId">Quest identifier.</param>
	public QuestCurrent findCurrent(int questId)
	{
		if(_questCurrentList.ContainsKey(questId)){
			return _questCurrentList[questId];
		}
		return null;
	}

	/// <summary>
	/// TYPEで進行中のクエスト情報を持ってくる
	/// </summary>
	/// <returns>null or array.</returns>
	/// <param name="type">Type.</param>
	public QuestCurrent[] getAllQuest(QuestType type)
	{
		List<QuestCurrent> result = new List<QuestCurrent>();
		foreach(KeyValuePair<int, QuestCurrent> dic in _questCurrentList){
			if(dic.Value.type == type){
				// A quest qualifies with no window (start and end both 0) or when start <= now <
				// end, so the end second itself is excluded.
				int nowTime = DataManager.getServerTime();
				if((dic.Value.start == 0 && dic.Value.end == 0) ||
				//↓時刻を間違えている方はDataManagerに他の時刻関係を追加してください
				   (dic.Value.start <= nowTime && nowTime < dic.Value.end))
				{
					result.Add(dic.Value);
				}
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// 終了したクエストをチェック
	/// </summary>
	/// <param name="data">完了したクエスト</param>
	public void CheckQuestFinished(object data){
		List<object> dataList = data as List<object>;
		// Replaces the finished set on every call. An entry without quest_id is stored as id -1
		// under type -1.
		_questFinished.Clear();
		foreach(object d in dataList){
			Dictionary<string, object> h = d as Dictionary<string, object>;
			int qid = -1;
			int type = -1;
			if(h.ContainsKey("quest_id")){
				qid = int.Parse (h["quest_id"].ToString());
				type = int.Parse (h["type"].ToString());
			}
			AddFinishedQuest( type ,qid );
		}
	}
	
	/// <summary>
	/// Creates the list for a type on its first id; the same id can be stored more than once.
	/// </summary>
	private void AddFinishedQuest(int type,int qid){
		if(!_questFinished.ContainsKey(type)){
			List<int> b = new List<int>();
			b.Add(qid);
			_questFinished.Add(type,b);
		}else{
			_questFinished[ type ].Add(qid);
		}
	}
	/// <summary>
	/// 終了したクエストを指定で判定
	/// </summary>
	/// <param name="qid">判定したいクエストID</param>
	/// <returns>判定したいクエストが終わっていた場合true、終わってない場合はfalse</returns>	
	public bool isCleared(int qid){
		// Searches every type's list, so the type a quest was recorded under does not matter.
		foreach(KeyValuePair<int, List<int> > pair in _questFinished){
			if(pair.Value.Contains(qid)){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// 固定助っ人存在チェック
	/// </summary>
	/// <param name="qid"></param>
	/// <returns></returns>
	public bool IsExistFixedHelper(int qid){
		QuestDigest qd = getDigestProgress( qid );
		if(qd == null){
			return false;
		}
		return qd.isExistFixedHelper;
	}
	
	//---------------------------------------------
	/// <summary>
	/// 固定助っ人のデータ取得
	/// </summary>
	/// <param name="qid">クエストID</param>
	/// <returns></returns>
	public FixedHelperData GetFixedHelperData(int qid){
		FixedHelperData fhd = null;
		QuestDigest qd = getDigestProgress( qid );
		if(qd == null){
			return null;			//クエストない
		}
		// When the quest offers a choice of helpers, the helper held in
		// DataManager.quest.curFixHelper is returned; otherwise the digest supplies its own fixed
		// helper.
		if(qd.helpers != null){
			//助っ人選択がある場合
			fhd = DataManager.quest.curFixHelper;
		}else{
			//無しの場合
			fhd = qd.getFixedHelperData();
		}
		return fhd;
	}
}

#endregion
