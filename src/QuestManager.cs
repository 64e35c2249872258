/*
 * Loads the quest table once from a comma-separated text resource into a static array and answers
 * lookups from it. CreateInstance must run before GetQuest or GetQuestListByTown; it passes the
 * resource text to CreateQuestList, then sets a flag so later calls return at once.
 * CreateQuestList converts each cell by QuestList._dataType and builds one QuestList per eight
 * cells, and both lookups scan in order, skipping empty slots.
 */
using UnityEngine;
using System;
using System.Collections;

//--------------------------------------------------------------
/// <summary>
/// questマネージャー
/// ゲームロジックやUI表示の為に、必要なパラメータへのアクセスを提供
/// </summary>
//--------------------------------------------------------------

public class QuestManager: ScriptableObject {
	static bool _isInstanceCreated = false;
	
	static QuestList[] _questList = null;
	
	//--------------------------------------------------------------
	/// <summary>
	/// インスタンスの生成(内部でデータのロード)
	/// </summary>
	//--------------------------------------------------------------
	public static void CreateInstance () {

		if (_isInstanceCreated) {
			return;
		}
		
		// クエストテーブル
		TextAsset txtTable = Resources.Load("Data/quest_list") as TextAsset;
		CreateQuestList(txtTable.text);
		
		// Set only after the table is built, so an exception while loading leaves the flag false
		// and a later call tries again.
		_isInstanceCreated = true;
	}
	
	//--------------------------------------------------------------
	/// <summary>
	/// IDを元にクエストを取得
	/// </summary>
	//--------------------------------------------------------------
	public static QuestList GetQuest (int id) {

		// Before CreateInstance the array is null; this asserts and returns null instead of
		// throwing.
		if (_questList == null) {
			DebugUtils.Assert(false, "_questList == null");
			return null;
		}
		
		for(int qLoop=0; qLoop<_questList.Length; qLoop++){
			if(_questList[qLoop] != null && _questList[qLoop]._id == id){
				return _questList[qLoop];
			}
		}
		
		DebugUtils.Assert(false, "QuestList(placeID = " + id + ") == null");
		return null;
	}
	
	//--------------------------------------------------------------
	/// <summary>
	/// 街IDを元にクエストを取得
	/// </summary>
	//--------------------------------------------------------------
	public static ArrayList GetQuestListByTown (int id) {
		
		// An empty list, not null, comes back when no quest's _place matches; quests keep table
		// order.
		ArrayList quests = new ArrayList();
		
		for(int qLoop=0; qLoop<_questList.Length; qLoop++){
			if(_questList[qLoop] != null && _questList[qLoop]._place == id){
				quests.Add(_questList[qLoop]);
			}
		}
		
		return quests;
	}
	
	//--------------------------------------------------------------
	/// <summary>
	/// クエストテーブル作成
	/// </summary>
	//--------------------------------------------------------------
	public static void CreateQuestList(string data)
	{
		int    dataSize = QuestList._dataSize;
	    int    typeNum  = QuestList._dataType.Length;
		
        // The array always has 27 slots; a file with fewer rows leaves the remaining slots null,
        // and the loops in GetQuest and GetQuestListByTown skip those.
        _questList  = new QuestList[dataSize];
        // Rows are split only on commas, so each row is expected to end with a comma; the next
        // row's first cell then begins with '\n', which is stripped below.
        string[]     sArray   = data.Split(',');
        int          pos      = 0;
        int          itemPos = 0;

        // One buffer is reused for every row; SetData copies its values into the new QuestList, so
        // overwriting it afterwards does not change earlier rows.
        object[]     param    = new object[typeNum];
        
        for (int i = 1; i < sArray.Length; i++) { // (0はタイトルが入っている)

			string numTmp =  sArray[i];
            int hoge = numTmp.IndexOf('\n');
            if (hoge == 0) {
                numTmp = numTmp.Substring(1);
            }            

            if (QuestList._dataType[pos] == "INT") {
                int num = 0;
				
                // A cell that is not an integer trips the assert and is stored as 0.
                bool ret = int.TryParse(numTmp , out num);
				DebugUtils.Assert(ret, "Failed to Parse = " + numTmp);
				
				param[pos] = num;
            }
			// float は使わないかも
            else if (QuestList._dataType[pos] == "FLOAT") {
                float num = 0;
                float.TryParse(numTmp , out num);			
				param[pos] = num;
            }
            else {
				param[pos] = numTmp;
            }	
			
            pos++;
            
            if (pos == typeNum) {
                pos = 0;

				_questList[itemPos] = ScriptableObject.CreateInstance(typeof(QuestList)) as QuestList;
				_questList[itemPos].SetData(param);
				itemPos++;
            }
            
            // Stops once all 27 slots are filled, so extra rows are ignored rather than
            // overrunning the array.
            if (itemPos == dataSize) {
                break;
             }
            
        }
		
	}

}
