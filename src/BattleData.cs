/*
 * Holds the battle background table, filled through Json.ToObjectArray2, and looks entries up by
 * id. ToObject replaces the array, SortList orders it by id, and get, GetBgFlag and GetBgName
 * binary-search it using one shared search object. SortList must therefore follow each ToObject.
 */
using System.Collections.Generic;
using MiniJSON;

public class BattleBG
{
	public enum eBGFlag
	{
		kNoChange = 0,
	};

	public int id;
	public int flag;
	public int change_flag;
	public string bg_name = string.Empty;
	public string effect_s = string.Empty;
	public string effect_l = string.Empty;
}

//---daBattleInfo---
public class daBattleInfo : IComparer<BattleBG>
{
	BattleBG[] _battleBgList = null;

	/// <summary>
	/// Reused search key; only its id is set before each lookup.
	/// </summary>
	BattleBG _SearchObject_BattleBG = new BattleBG();

	int IComparer<BattleBG>.Compare(BattleBG x,BattleBG y)
	{
		return x.id.CompareTo(y.id);
	}

	public void ToObject(object data)
	{
		_battleBgList = Json.ToObjectArray2<BattleBG>(data);
	}

	public void SortList(){
		if(_battleBgList != null){
			System.Array.Sort(_battleBgList, this);
		}
	}

	public BattleBG get(int id)
	{
		if(_battleBgList == null) return null;

		_SearchObject_BattleBG.id = id;
		int index = System.Array.BinarySearch(_battleBgList, _SearchObject_BattleBG, this);
		if(0 <= index)return _battleBgList[index];

		return null;
	}
	
	/// <summary>
	/// Returns 0 both when the id is missing and when the entry's flag is 0, which equals
	/// kNoChange.
	/// </summary>
	public int GetBgFlag(int id)
	{
		if(_battleBgList == null) return 0;

		_SearchObject_BattleBG.id = id;
		int index = System.Array.BinarySearch(_battleBgList, _SearchObject_BattleBG, this);
		if(0 <= index)return _battleBgList[index].flag;
		
		return 0;
	}
	
	public string GetBgName(int id)
	{
		if(_battleBgList == null) return string.Empty;

		_SearchObject_BattleBG.id = id;
		int index = System.Array.BinarySearch(_battleBgList, _SearchObject_BattleBG, this);
		if(0 <= index)return _battleBgList[index].bg_name ?? string.Empty;
		
		return string.Empty;
	}
}
