/*
 * Plain data holders; QuestMaster pairs quest identifiers, name and type with a daDramaMaster.
 */
using UnityEngine;

public class daDramaMaster
{
	public string[][] dramadata;
	public string[] chapter_list;
	public string[] chara_data_list;

	public daDramaMaster()
	{
	}
}

public class QuestMaster
{
	public daDramaMaster drama;
	public string name;
	public int type;
	public int quest_id;
	public int place_id;
}
