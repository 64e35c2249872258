/*
 * Stores daDrama entries in lists keyed by integer id, each list sorted by chapter, and keeps them
 * on disk as gzip-compressed JSON in "drama.data5" under the documents path. The constructor loads
 * the file. add merges an entry and, by default, saves the whole store. getVersion reads the
 * server-time stamp that add put on each chapter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using Ionic.Zlib;

public class dramaDataBase
{
	private Dictionary<int,List<daDrama>> dramaDB;

	public dramaDataBase()
	{
		Load();
	}

	public void add(daDrama drama, bool isSave = true)
	{
		if(dramaDB == null) {
			return;
		}

		// The stamp returned by getVersion is the server time of the last add for that chapter. A
		// chapter never added gives 0.
		drama.ver = DataManager.getServerTime();

		if(!dramaDB.ContainsKey(drama.dramaID)) {
			List<daDrama> desc = new List<daDrama>();
			desc.Add(drama);
			dramaDB.Add(drama.dramaID,desc);
		}
		else {
			List<daDrama> list = dramaDB[drama.dramaID];
			bool update = false;
			for(int i = 0; i < list.Count ; i++) {
				// For an existing chapter, only the non-null parts overwrite the stored entry,
				// while ver is always refreshed. A new chapter is appended, and the list is then
				// sorted by chapter again.
				if(list[i].chapter == drama.chapter) {
					if(drama.charaList != null) {
						list[i].charaList = drama.charaList;
					}
					if(drama.opening != null) {
						list[i].opening = drama.opening;
					}
					if(drama.ending != null) {
						list[i].ending = drama.ending;	
					}
					list[i].ver = drama.ver;
					update = true;
				}
			}
			
			if(!update) {
				list.Add(drama);	
			}			
			list.Sort(delegate(daDrama x,daDrama y) {
				return x.chapter - y.chapter;
			});
		}

		// データの保存
		if(isSave) Save();
	}

	// ドラマの取得
	public List<daDrama> findDrama(int questID)
	{
		if(dramaDB.ContainsKey(questID))
		{
			return dramaDB[questID];
		}

		return null;
	}

	// Verの取得
	public int getVersion(int questID,int chapter) {
		List<daDrama> list = findDrama(questID);
		if(list == null) return 0;
		for(int i = 0; i < list.Count; i++) {
			if(list[i].chapter == chapter) {
				return list[i].ver;
			}
		}
		return 0;
	}


	public void Save()
	{
		try {
			// The whole dictionary is serialized again on every save. Failures are logged, not
			// thrown.
			string fileName = FileLoader.GetDocumentsPath() + "/drama.data5";
			string text = Json.Serialize(dramaDB);
			byte[] bytes = GZipStream.CompressString(text);
			NativePlugin.WriteBinary(fileName, bytes);
		}
		catch(Exception e) {
			DebugUtils.LogError("daDrama.Save Exception: " + e.ToString());
		}
	}

	private void Load()
	{
		string fileName = FileLoader.GetDocumentsPath() + "/drama.data5";
		// The dictionary is replaced with an empty one before any check, so every early return
		// still leaves a usable, empty store.
		dramaDB = new Dictionary<int,List<daDrama>>();
		if(!File.Exists(fileName)) return;
		byte[] bytes = NativePlugin.ReadBinary(fileName);
		if(bytes == null) {
			DebugUtils.LogError("daDrama.Load() file load error. "+dramaDB);
			return;
		}

		string str = null;
		try {
			str = GZipStream.UncompressString(bytes);
			if(str == null) {
				DebugUtils.LogError("daDrama.Load() error Ionic.Zlib.GZipStream.UncompressString(). ");
				return;
			}
		}
		catch(Exception e) {
			DebugUtils.LogError("daDrama.Load Exception: " + e.ToString());
		}
		object data = Json.Deserialize(str);
		Dictionary<string, object> dic = data as Dictionary<string, object>;
		if(data == null || dic == null) {
			DebugUtils.LogError("daDrama.Load() data is null. data:"+data + "dic:" + dic);
			return;
		}


		int index = 0;
		bool error = false;
		// Keys are the integer ids stored as JSON strings and parsed back with int.Parse. If any
		// value is not a list, the loop stops and the whole store is reset to empty below.
		foreach(KeyValuePair<string, object> key in dic)
		{
			List<object> list = key.Value as List<object>;
			if(list == null)
			{
				DebugUtils.LogError("daDrama.Load() List<object> is null. index:" + index + " "+ key.ToString());
				error = true;
				break;
			} 

			List<daDrama> descList = new List<daDrama>();
			foreach(object desc in list)
			{
				daDrama drama = new daDrama();
				Json.ToObject(drama, desc);
				descList.Add(drama);
			}
			descList.Sort(delegate(daDrama x,daDrama y) {
				return x.chapter - y.chapter;
			});

			dramaDB.Add(int.Parse(key.Key),descList);
			index++;
		}

		if(error) {
			DebugUtils.LogError("daDrama.Load() data load error.");
			dramaDB = new Dictionary<int,List<daDrama>>();
		}

	}




}
