/*
 * Server JSON form of a character master record, with the same fields as charaParameter. ToObject
 * copies every field onto an object the caller has already created, so nothing is allocated here
 * except an empty skill array when needed.
 */
using System;

/// <summary>
/// キャラクターマスターの１件分（サーバーのJSON形式）.
/// </summary>
[Serializable]
public class charaParameter_J
{
	public int cid;
	public string name = string.Empty;
	public string title = string.Empty;
	public string profile = string.Empty;
	public string illustrator = string.Empty;
	public string voice_artist = string.Empty;
	public JOB_TYPE jobtype;
	public int rarity;
	public int cost;
	public int sup_cost;
	public int inihp;
	public int iniap;
	public int maxlv;
	public int limit_break;
	public int weaponid;
	public int[] skillid;
	public string skillname = string.Empty;
	public string skilltext = string.Empty;
	public int skill_cost;
	public int sup1;
	public int sup2;
	public int home;
	public int place;
	public bool is_enemy;
	public bool disp_quest;
	public int first_quest;
	public int ring = -1;
	public int master_flag;
	public int bgm;
	public string spmotname = string.Empty;
	public string chargemotion = string.Empty;
	public float charge;
	public string str0 = string.Empty;
	public string str1 = string.Empty;
	public int pattern0;
	public int pattern1;
	public int pattern2;
	public int pattern3;
	public int pattern4;
	public int pattern5;
	public int pattern6;
	public int pattern7;
	public int pattern8;

	public void ToObject(charaParameter obj)
	{
		obj.cid = cid;
		// Strings are copied as references, so a null from the JSON passes through as null.
		obj.name = name;
		obj.title = title;
		obj.profile = profile;
		obj.illustrator = illustrator;
		obj.voice_artist = voice_artist;
		obj.jobtype = jobtype;
		obj.rarity = rarity;
		obj.cost = cost;
		obj.sup_cost = sup_cost;
		obj.inihp = inihp;
		obj.iniap = iniap;
		obj.maxlv = maxlv;
		obj.limit_break = limit_break;
		obj.weaponid = weaponid;
		// A missing skill list becomes an empty array, so readers of skillid need no null check; a
		// present array is shared, not copied.
		obj.skillid = (skillid != null) ? skillid : new int[0];
		obj.skillname = skillname;
		obj.skilltext = skilltext;
		obj.skill_cost = skill_cost;
		obj.sup1 = sup1;
		obj.sup2 = sup2;
		obj.home = home;
		obj.place = place;
		obj.is_enemy = is_enemy;
		obj.disp_quest = disp_quest;
		obj.first_quest = first_quest;
		obj.ring = ring;
		obj.master_flag = master_flag;
		obj.bgm = bgm;
		obj.spmotname = spmotname;
		obj.chargemotion = chargemotion;
		obj.charge = charge;
		obj.str0 = str0;
		obj.str1 = str1;
		// Pattern IDs are copied as they are; 0 stays 0 and is skipped as an unused slot when boss
		// patterns are picked.
		obj.pattern0 = pattern0;
		obj.pattern1 = pattern1;
		obj.pattern2 = pattern2;
		obj.pattern3 = pattern3;
		obj.pattern4 = pattern4;
		obj.pattern5 = pattern5;
		obj.pattern6 = pattern6;
		obj.pattern7 = pattern7;
		obj.pattern8 = pattern8;
	}
}
