/*
 * Keeps episode master data in an array of lists, one slot per numeric QuestType.
 * createEpisodeList builds it from the "episodeinfo" entries and sorts each list by group id.
 * mergeQuestInfo then fills section titles from per-type quest lists. The query methods walk the
 * lists, groups, sections and quest ids to map a quest id to its section, position, display
 * numbers or last-episode status. Every query indexes _episodeMaster, so createEpisodeList must
 * run first and again after clear().
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using MiniJSON;

/// <summary>
/// Result of getEpisodeDesc: step is the zero-based position of the quest in its section, and index
/// is the section's position in its group, except for Side quests, where it is the group id.
/// </summary>
public class EpisodeDesc {
	public string name;
	public int index;
	public int step;
	public int id;								// group to指定するマスターID（スタンプ表示にて使用）

	// 前半(1)/後半(2)の取得
	public int getPart() {
		int part = 1;
		if(index + 1 > 10) {
			part = 2;
		}
		return part;
	}
}

public class EpisodeInfo {
	public string name;							// キャラクター名/エピソード名
	public int[] quest;
	public string[] title;						// クエスト名
	public bool collabo;						// コラボエピソードか

	/// <summary>
	/// A missing key or a value that is not a list leaves the field unchanged, which is null on a
	/// fresh instance. Each element is converted through the Json helpers.
	/// </summary>
	public void InitializeData(Dictionary<string, object> dic) {
		if(dic.ContainsKey("name")) {
			name = Json.ToConvertString(dic["name"]);
		}
		if(dic.ContainsKey("quest")) {
			List<object> quests = dic["quest"] as List<object>;
			if(quests != null) {
				quest = new int[quests.Count];
				for(int i=0;i<quests.Count;i++) {
					quest[i] = Json.ToConvertInt32(quests[i]);
				}
			}
		}
		if(dic.ContainsKey("title")) {
			List<object> titles = dic["title"] as List<object>;
			if(titles != null) {
				title = new string[titles.Count];
				for(int i=0;i<titles.Count;i++) {
					title[i] = Json.ToConvertString(titles[i]);
				}
			}
		}

	}
}

public class EpisodeList {
	public int id;							// 共通のグループID
	public QuestType type;					// クエストの種類（リストが多次元配列の場合、クエストの種類順にして時短）
											// 0:キャラ 1:キャンペーン 2:メイン
	public EpisodeInfo[] episode;
	public bool collabo;					// コラボエピソード

	// 一時保存
	public bool hide;						// まだ時間が来ていないエピソード

	/// <summary>
	/// "collabo" has to be read before "episode", because each EpisodeInfo copies the flag when it
	/// is created. An episode entry that is not a dictionary still gets an EpisodeInfo, but its
	/// quest and title stay null.
	/// </summary>
	public void InitializeData(Dictionary<string, object> dic) {
		if(dic.ContainsKey("id")) {
			id = Json.ToConvertInt32(dic["id"]);
		}
		if(dic.ContainsKey("type")) {
			type = Json.ToConvertEnum<QuestType>(dic["type"]);
		}
		if(dic.ContainsKey("collabo")) {
			collabo = Json.ToConvertBool(dic["collabo"]);
		}
		if(dic.ContainsKey("hide")) {
			hide = Json.ToConvertBool(dic["hide"]);
		}
		if(dic.ContainsKey("episode")) {
			List<object> lst = dic["episode"] as List<object>;
			if(lst != null) {
				episode = new EpisodeInfo[lst.Count];
				for(int i=0;i<lst.Count;i++) {
					episode[i] = new EpisodeInfo();
					episode[i].collabo = collabo;
					Dictionary<string, object> ep = lst[i] as Dictionary<string, object>;
					if(ep != null) {
						episode[i].InitializeData(ep);
					}
				}
			}
		}
	}
}


// エピソード情報のデータベース
public class daEpisode
{

	// 説明リスト（キャラ=0/キャンペーン=1/メイン=2）
	private List<EpisodeList>[] _episodeMaster;

	/*************************************************************************
	 * Methods
	 **************************************************************************/
	public void clear()
	{
		if(_episodeMaster!=null){
			_episodeMaster.Initialize();
		}
		_episodeMaster = null;
	}

	// キャラ名を返却
	public EpisodeInfo[] getCharaEpisode(int charaid){
		// Returns the first group with a matching id. An empty episode array gives null, the same
		// as no match.
		foreach(EpisodeList ep in _episodeMaster[(int)QuestType.Chara]){
			if(ep.id == charaid){
				return (ep.episode.Length>0)?ep.episode:null;
			}
		}

		return null;
	}

	// キャンペーン情報の取得
	public EpisodeList[] getCampaginEpisode(){
		return _episodeMaster[(int)QuestType.Campaign].ToArray();
	}
	
	// キャンペーン情報内での進行状況を返却
	public int getCampaginEpisodeNumber( int questID ) {
		
		// num is the 1-based position of questID in the section that holds it, and it resets for
		// each section. For quests [11,12,13] and questID 12, num ends at 2. The isExit checks
		// break out of all three loops.
		int num = 0;
		EpisodeList[] episodeMaster = _episodeMaster[(int)QuestType.Campaign].ToArray();
		bool isExit = false;

		// 探索
		for(int i=0;i<episodeMaster.Length;i++){																										// エピソード
			for(int j=0;j<episodeMaster[i].episode.Length;j++){																									// セクション
				num = 0;
				for(int k=0;k<episodeMaster[i].episode[j].quest.Length;k++){																							// サブセクション
					
					num++;
					
					// 見つかった
					if(episodeMaster[i].episode[j].quest[k] == questID){
						isExit = true;
						break;
					}
					
					// キャンペーンクエストに含まれていない
					if(isExit){
						break;	
					}
				}
				
				// 見つかった
				if(isExit){
					break;	
				}
			}
			if(isExit) break;
		}
		
		return num;
	}
	
	// キャンペーン内のエピソード情報を返却
	public EpisodeInfo getCampaginEpisodeInfo( int questID ) {
		
		// Returns the section whose quest array contains questID, or null if none does.
		EpisodeInfo questEpisode = null;
		EpisodeList[] episodeMaster = _episodeMaster[(int)QuestType.Campaign].ToArray();
		bool isExit = false;
		
		// 探索
		for(int i=0;i<episodeMaster.Length;i++){																										// エピソード
			for(int j=0;j<episodeMaster[i].episode.Length;j++){																									// セクション/サブセクション
				for(int k=0;k<episodeMaster[i].episode[j].quest.Length;k++){
					
					// 見つかった
					if(episodeMaster[i].episode[j].quest[k] == questID){
						questEpisode = episodeMaster[i].episode[j];
						isExit = true;
						break;
					}
					
					// キャンペーンクエストに含まれていない
					if(isExit){
						break;	
					}
				}
				
				// 見つかった
				if(isExit){
					break;	
				}
			}
		}
		
		return questEpisode;
	}

	// サイドストーリー情報の取得
	public EpisodeList[] getSideStoryEpisode(){
		// Keeps the Side groups that are not collaborations. getCollaboStoryEpisode keeps the
		// rest, so each Side group lands in exactly one of the two.
		List<EpisodeList> result = new List<EpisodeList> ();
		List<EpisodeList> all = _episodeMaster[(int)QuestType.Side];
		for(int i=0;i<all.Count;i++) {
			if(all[i].collabo == false){
				result.Add(all[i]);
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// Same 1-based position count as getCampaginEpisodeNumber, taken over the Side slot.
	/// </summary>
	public int getSideStoryNumber( int questID ) {
		
		int num = 0;
		EpisodeList[] episodeMaster = _episodeMaster[(int)QuestType.Side].ToArray();
		bool isExit = false;
		
		// 探索
		for(int i=0;i<episodeMaster.Length;i++){																										// エピソード
			for(int j=0;j<episodeMaster[i].episode.Length;j++){																									// セクション/サブセクション

				num = 0;
				for(int k=0;k<episodeMaster[i].episode[j].quest.Length;k++){
					
					num++;
					
					// 見つかった
					if(episodeMaster[i].episode[j].quest[k] == questID){
						isExit = true;
						break;
					}
					
					// キャンペーンクエストに含まれていない
					if(isExit){
						break;	
					}
				}
				
				// 見つかった
				if(isExit){
					break;	
				}
			}
			if(isExit) break;
		}
		
		return num;
	}
	
	// サイドストーリー内のエピソード情報を返却
	public EpisodeInfo getSideStoryEpisodeInfo( int questID ) {
		
		EpisodeInfo questEpisode = null;
		EpisodeList[] episodeMaster = _episodeMaster[(int)QuestType.Side].ToArray();
		bool isExit = false;
		
		// 探索
		for(int i=0;i<episodeMaster.Length;i++){																										// エピソード
			for(int j=0;j<episodeMaster[i].episode.Length;j++){																									// セクション/サブセクション
				// The loop condition skips sections whose quest array is null.
				for(int k=0;episodeMaster[i].episode[j].quest != null && k<episodeMaster[i].episode[j].quest.Length;k++){
					
					// 見つかった
					if(episodeMaster[i].episode[j].quest[k] == questID){
						questEpisode = episodeMaster[i].episode[j];
						isExit = true;
						break;
					}
					
					// キャンペーンクエストに含まれていない
					if(isExit){
						break;	
					}
				}
				
				// 見つかった
				if(isExit){
					break;	
				}
			}
		}
		
		return questEpisode;
	}

	public EpisodeList[] getCollaboStoryEpisode() {
		List<EpisodeList> result = new List<EpisodeList> ();
		List<EpisodeList> all = _episodeMaster[(int)QuestType.Side];
		for(int i=0;i<all.Count;i++) {
			if(all[i].collabo){
				result.Add(all[i]);
			}
		}
		return result.ToArray();
	}
	
	// セクション、サブセクションの表示番号の取得
	public void getCampaginIndex( int qid, out int episodeIdx, out int questIdx ) {
		// Both outputs stay 0 for an unknown quest. Otherwise episodeIdx is the group id and
		// questIdx is step+1, so step 2 gives 3.
		episodeIdx = 0;
		questIdx = 0;
		EpisodeDesc desc = getEpisodeDesc(qid);
		if(desc != null) {
			episodeIdx = desc.id;
			questIdx = desc.step+1;
		}
	}

	// メインクエスト情報の取得
	public EpisodeInfo[] getMainEpisode() {
		// Main story sections come only from the first group in the Main slot.
		return _episodeMaster[(int)QuestType.Main][0].episode;
	}

	public EpisodeInfo getMainEpisodeInfo( int episodeID ) {
		EpisodeList all = _episodeMaster[(int)QuestType.Main][0];
		// episodeID is a position in that section array, not a master id. Anything out of range
		// gives null.
		if(episodeID < 0 || episodeID >= all.episode.Length) {
			return null;
		}
		return all.episode[episodeID];
	}

	// クエストが最終話かどうか
	public bool isLastEpisode(int questid){
		// A quest is the last episode if it is the final entry of any section in any type. Null
		// quest arrays are skipped, and the last > 0 check skips empty ones.
		foreach(List<EpisodeList> lst in _episodeMaster){
			for(int i=0;i<lst.Count;i++){
				for(int j=0;j<lst[i].episode.Length; j++){
					if(lst[i].episode[j].quest == null) continue;
					int last = lst[i].episode[j].quest.Length;
					if(last > 0 && lst[i].episode[j].quest[last-1] == questid){
						return true;
					}
				}
			}
		}
		return false;
	}


	// クエストIDから情報へのインスタンスの取得
	public EpisodeDesc getEpisodeDesc(int questid){
		// The quest digest decides which type slot is searched. A quest with no digest, or with no
		// list in its slot, gives null.
		QuestDigest dig = DataManager.quest.findDigest(questid);
		if(dig == null) return null;

		EpisodeDesc desc = null;
		if(_episodeMaster[(int)dig.type] != null){
			foreach(EpisodeList ep in _episodeMaster[(int)dig.type]){
				for(int i=0;i<ep.episode.Length;i++){
					for(int j=0;ep.episode[i].quest != null && j<ep.episode[i].quest.Length;j++){
						if(ep.episode[i].quest[j] == questid){
							desc = new EpisodeDesc();
							desc.id = ep.id;
							desc.name = ep.episode[i].name;
							if(dig.type == QuestType.Side){
								desc.index = ep.id;
							}
							else {
								desc.index = i;
							}
							desc.step = j;
							break;
						}
					}
				}
			}
		}
		return desc;
	}

	// クエストからメインストーリーのエピソード表示位置の取得
	// 0:invalid 1:前半 2:後半
	public int getMainBlockNo(int questid) {
		// Sections 0–9 are block 1 and sections from 10 on are block 2. 0 means the quest is not
		// in the main story.
		EpisodeInfo[] eplist = getMainEpisode();
		if(eplist == null) return 0;
		for(int i=0;i<eplist.Length;i++) {
			if(eplist[i].quest == null) continue;
			for(int j=0;j<eplist[i].quest.Length;j++) {
				if(eplist[i].quest[j] == questid) {
					if(i < 10) return 1;
					else       return 2;
				}
			}
		}
		return 0;
	}

	// 作成
	public void createEpisodeList(object data) {
		// The first pass sizes the array from the highest "type" present (highest 2 gives 3
		// slots). The size is then raised to at least Side+1, so the Side queries always find a
		// list.
		Dictionary<string, object> dic = data as Dictionary<string, object> ;
		List<object> infoList = dic["episodeinfo"] as List<object>;
		// テーブルの種類の上限を調べる
		int max = 0;
		for(int i=0;i<infoList.Count;i++) {
			object one = infoList[i];
			Dictionary<string, object> dd = one as Dictionary<string, object> ;
			// This unboxing cast works only if the parsed "type" is stored as an int.
			int t = (int)dd["type"];
			if(max < t+1) max = t+1;
		}
		if(max < (int)QuestType.Side+1) max = (int)QuestType.Side+1;

		_episodeMaster = new List<EpisodeList>[max];
		for(int i=0;i<_episodeMaster.Length;i++) {
			_episodeMaster[i] = new List<EpisodeList>();
		}

		for(int i=0;i<infoList.Count;i++){
			object one = infoList[i];
			Dictionary<string, object> dd = one as Dictionary<string, object> ;
			EpisodeList e = new EpisodeList();
			if(dd.ContainsKey("id") == false) {
				DebugUtils.Assert(false,"EpisodeType が指定されていません");
			}
			// Entries go into the slot named by their "type", so slot order equals the numeric
			// QuestType.
			int type = (int)dd["type"];

			e.InitializeData(dd);

			if(_episodeMaster[type] != null) {
				_episodeMaster[type].Add(e);
			}
		}

		for(int i=0;i<_episodeMaster.Length; i++){
			// Sorts each list by ascending id; the difference of two ids decides the order.
			_episodeMaster[i].Sort(delegate(EpisodeList a,EpisodeList b){
				return a.id - b.id;
			});
		}
	}

	// ロード時にクエスト情報を割り当てる　処理負荷大なので缶バッジ表示時のみ
	public void mergeQuestInfo(List<object> questAllList) {
		// questAllList[i] must be the quest list for type slot i. Each quest id in a section is
		// found by a linear scan of that list. A match without "name" gets "No Name", and a quest
		// with no match keeps a null title. Every 200 sections, Thread.Sleep(0) gives up the rest
		// of the time slice.
		int cnt = 0;
		for(int i=0;i<_episodeMaster.Length;i++) {
			List<object> questList = questAllList[i] as List<object>;
			List<EpisodeList> episodeMaster = _episodeMaster[i];
			foreach(EpisodeList epiInfo in episodeMaster){			// エピソード
				foreach(EpisodeInfo epInfo in epiInfo.episode){			// シナリオ
					// Any earlier titles, including ones set by EpisodeInfo.InitializeData, are
					// replaced by a new array sized to the section's quests.
					epInfo.title = new string[epInfo.quest.Length];
					cnt++;
					if(cnt > 200) {
						cnt = 0;
						Thread.Sleep(0);
					}
					for(int j=0;j<epInfo.quest.Length;j++) {		// クエスト
						for(int k=0;k<questList.Count;k++) {
							Dictionary<string, object> dic = questList[k] as Dictionary<string, object>;
							if(!dic.ContainsKey("quest_id")) continue;
							int qid = (int)dic["quest_id"];
							if(epInfo.quest[j] == qid) {
								if(dic.ContainsKey("name")) {
									epInfo.title[j] = (string)dic["name"];
								}
								else {
									epInfo.title[j] = "No Name";
								}
							}
						}
					}
				}
			}
		}
	}
}
