/*
 * Holds skill records and looks them up by skill id. daSkill_J.ToObject builds one skillParameter
 * per skillParameter_J entry, copying its fields, wrapping the sub ids and joining the split flag
 * halves. SortList must then order the array by skillid before get's binary search can find
 * entries.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

//スキルデータ
public class daSkill : IComparer<skillParameter>
{
	public skillParameter[] skilllist;
	/// <summary>
	/// A single reusable search key; get overwrites its skillid on every call, so callers share it
	/// under a lock.
	/// </summary>
	private skillParameter _SearchObject = new skillParameter();

	/// <summary>
	/// Orders only by skillid, which is the same key that SortList sorts by and that get searches
	/// for.
	/// </summary>
	int IComparer<skillParameter>.Compare(skillParameter x, skillParameter y)
	{
		return x.skillid.CompareTo(y.skillid);
	}

	public void clear() {
		skilllist = null;
	}

	public void initSkillParameter(){
	}
	
	public skillParameter get(int id) {

		if(skilllist == null){
			return null;
		}

		// The lock stops a concurrent get from changing the shared key's skillid between setting
		// it and searching.
		lock (_SearchObject) {
			_SearchObject.skillid = id;

			// The result is only valid if SortList has run since skilllist was last set. A
			// negative index means the id is absent and null is returned. If ids repeat, any one
			// of the matches may come back.
			int index = Array.BinarySearch(skilllist, _SearchObject, this);

			if (index >= 0)
			{
				return skilllist[index];
			}
		}
		return null;
	}

	public void SortList()
	{
		Array.Sort(skilllist, this);
	}
}



public class skillParameter_J {
	public int skillid;
	public string name = string.Empty;
	public string text = string.Empty;
	public ABILITY_TYPE ability;
	public float param0 = 0;
	public float param1 = 0;
	public float param2 = 0;
	public float param3 = 0;
	public float param4 = 0;
	public float param5 = 0;
	public float param6 = 0;
	public float param7 = 0;
	public float param8 = 0;
	public float param9 = 0;
	public int iParam0 = 0;
	public int iParam1 = 0;
	public long flag = 0x00000000;
	public long flag1 = 0x00000000;
	public int[] sub = null;
	public string str0 = string.Empty;
	public string str1 = string.Empty;
	public string str2 = string.Empty;
	public string str3 = string.Empty;
	public string str4 = string.Empty;
	public string str5 = string.Empty;

	public int flag0_0;
	public int flag0_1;
	public int flag1_0;
	public int flag1_1;
	
	public void ToObject(skillParameter obj)
	{
		obj.skillid = skillid;
		obj.name = name;
		obj.text = text;
		obj.ability = ability;
		obj.param0 = param0;
		obj.param1 = param1;
		obj.param2 = param2;
		obj.param3 = param3;
		obj.param4 = param4;
		obj.param5 = param5;
		obj.param6 = param6;
		obj.param7 = param7;
		obj.param8 = param8;
		obj.param9 = param9;
		obj.iParam0 = iParam0;
		obj.iParam1 = iParam1;

		// When sub is null, obj.sub is left unchanged.
		if (sub != null){
			List<MemShuffle.ParamS_int> list = new List<MemShuffle.ParamS_int>();
			foreach(int n in sub){
				MemShuffle.ParamS_int t = new MemShuffle.ParamS_int(n);
				list.Add(t);
			}
			obj.sub = list.ToArray();
		}

		obj.str0 = str0;
		obj.str1 = str1;
		obj.str2 = str2;
		obj.str3 = str3;
		obj.str4 = str4;
		obj.str5 = str5;

		// The 32-bit halves become one long, with the low half masked so its sign does not spread.
		// For example, flag0_0 = -1 and flag0_1 = 1 give 0x1FFFFFFFF.
		flag = (long)(flag0_0 & 0x00000000ffffffff) + (long)(((long)flag0_1) << 32);
		flag1 = (long)(flag1_0 & 0x00000000ffffffff) + (long)(((long)flag1_1) << 32);
		obj.flag = flag;
		obj.flag1 = flag1;

		// Runs last, after every field it may read has been set.
		obj.CalcSkillFilterType();
	}
}


public class daSkill_J {
	public skillParameter_J[] skilllist;

	public void ToObject(daSkill obj)
	{
		// The new array keeps the source order and must be sorted with SortList before get is
		// used.
		obj.skilllist = new skillParameter[skilllist.Length];
		for(int i=0;i<skilllist.Length;i++){
			obj.skilllist[i] = new skillParameter();
			skilllist[i].ToObject(obj.skilllist[i]);
		}
	}
}
