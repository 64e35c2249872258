/*
 * Holds one drama's character list, opening and ending lines and battle line groups, and checks
 * whether the drama can be played.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class daDrama
{
	public int					dramaID;
	public int					chapter;
	public string[]				charaList;
	public string[]				opening;
	public string[]				ending;
	public List<string>[]		battle;
	public int					ver;

	/// <summary>
	/// Builds battle with one List per inner JSON array; if the outer conversion gives null, battle
	/// keeps its previous value.
	/// </summary>
	public void CreateBattleDrama(System.Object obj)
	{
		System.Object[] objs = Json.ToObjectArray2<System.Object>(obj);
		if (objs != null){
			battle = new List<string>[objs.Length];
			
			for (int i = 0; i < objs.Length; i++){
				string[] list = Json.ToObjectArray<string[]>(objs[i]);
				battle[i] = new List<string>(list.Length);
				for (int j = 0; j < list.Length; j++){
					battle[i].Add(list[j]);
				}
			}
		}
	}

	/// <summary>
	/// The drama is playable when charaList has entries and at least one of opening, ending or
	/// battle is non-empty.
	/// </summary>
	public bool isExecutable()
	{
		if (charaList == null || charaList.Length == 0)	return false;
		if (opening == null || opening.Length == 0){
			if (ending == null || ending.Length == 0){
				if (battle == null || battle.Length == 0){
					return false;
				}
			}
		}

		return true;
	}

	/*
	＞　伴侶情報取得APIで重要なのは、過去のハウジング中のドラマ再生機能です。その際は、既知のシナリオIDで検索した時に、下記のような文字列が返ってくる場合があります

	"opening" : ["empty01"],
	"ending" : ["empty02"],
	＞一定の判定方法を教えていただきたいです
	*/
	public bool isExecutableForRecord()
	{
		if (charaList == null || charaList.Length == 0)	return false;
		bool op = false, ed = false;

		if (opening != null && opening.Length > 0){
			op = opening[0].StartsWith("empty");
		} else {
			op = true;
		}

		if (ending != null && ending.Length > 0){
			ed = ending[0].StartsWith("empty");
		} else {
			ed = true;
		}

		// Battle is ignored here, and a section counts only if its first entry does not start with
		// "empty", so opening ["empty01"] with ending ["empty02"] gives false.
		if (opening == null || opening.Length == 0 || op){
			if (ending == null || ending.Length == 0 || ed){
				return false;
			}
		}

		return true;
	}
}
