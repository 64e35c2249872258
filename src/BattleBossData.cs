/*
 * Holds the boss pattern and boss skill tables and finds entries in them by id.
 * daBattleBossParameter_J carries the parsed arrays, and its ToObject copies each element into a
 * new runtime object in the target. Lookups binary-search arrays ordered by patternid or skillid.
 * SortList must therefore run after the arrays are filled and before getBossPattern or getBosSkill
 * is used. clear drops both tables.
 */
using System.Collections.Generic;

//---daBattleBossParameter---
public class daBattleBossParameter : IComparer<BattleBossPattern>, IComparer<BattleBossSkill>
{
    internal BattleBossPattern[] bosspattern = null;
    internal BattleBossSkill[] bossskill = null;
    int IComparer<BattleBossPattern>.Compare(BattleBossPattern x, BattleBossPattern y)
    {
        return x.patternid.CompareTo(y.patternid);
    }
    int IComparer<BattleBossSkill>.Compare(BattleBossSkill x, BattleBossSkill y)
    {
        return x.skillid.CompareTo(y.skillid);
    }

	/// <summary>
	/// Reusable search keys. Only the id is set before each binary search, so the lock in each
	/// lookup stops two concurrent calls from overwriting each other's id.
	/// </summary>
	BattleBossPattern _SearchObject_bosspattern = new BattleBossPattern();
	BattleBossSkill _SearchObject_bossskill = new BattleBossSkill();
	
	public BattleBossPattern[] getPatternList()
	{
		return bosspattern;
	}
	
	public BattleBossSkill[] getSkillList()
	{
       return bossskill;
	}

    public void clear()
    {
        bosspattern = null;
        bossskill = null;
    }

    public BattleBossPattern getBossPattern(int id)
    {
		if(bosspattern == null) return null;

		lock(_SearchObject_bosspattern){
			_SearchObject_bosspattern.patternid = id;
			// A negative index means the id is absent. With duplicate ids, any one matching entry
			// may be returned.
			int index = System.Array.BinarySearch(bosspattern, _SearchObject_bosspattern, this);
			if(0 <= index)
				return bosspattern[index];
		}
		return null;
    }

    public BattleBossSkill getBosSkill(int id)
    {
		if(bossskill == null) return null;

		lock(_SearchObject_bossskill){
			_SearchObject_bossskill.skillid = id;
			int index = System.Array.BinarySearch(bossskill, _SearchObject_bossskill, this);
			if(0 <= index)
				return bossskill[index];
		}
		return null;
    }

    public void SortList(){
		if(bosspattern != null){
			System.Array.Sort(bosspattern, this);
		}
		if(bossskill != null){
			System.Array.Sort(bossskill, this);
		}
	}
}

//---daBattleBossParameter_J---
public class daBattleBossParameter_J
{
	public BattleBossPattern_J[] bosspattern = null;
	public BattleBossSkill_J[] bossskill = null;

	public void ToObject(daBattleBossParameter obj)
	{
		// A null or empty source array leaves the target field as it was rather than clearing it.
		if(bosspattern != null && bosspattern.Length > 0){
			obj.bosspattern = new BattleBossPattern[bosspattern.Length];
			for(int i=0; i<bosspattern.Length; i++){
				obj.bosspattern[i] = new BattleBossPattern();
				bosspattern[i].ToObject(obj.bosspattern[i]);
			}
		}
		if(bossskill != null && bossskill.Length > 0){
			obj.bossskill = new BattleBossSkill[bossskill.Length];
			for(int i=0; i<bossskill.Length; i++){
				obj.bossskill[i] = new BattleBossSkill();
				bossskill[i].ToObject(obj.bossskill[i]);
			}
		}
	}
}
