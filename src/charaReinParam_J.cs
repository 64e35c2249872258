/*
 * Holds one reinforcement material record in server form, and ToObject copies each of its seven
 * fields onto an existing charaReinParam. ring starts at -1, and both strings start empty rather
 * than null.
 */
using System;

/// <summary>
/// キャラクター強化素材マスターの１件分（サーバーのJSON形式）.
/// </summary>
[Serializable]
public class charaReinParam_J
{
	public int exp;
	public int id;
	public JOB_TYPE jobtype;
	public string name = string.Empty;
	public string profile = string.Empty;
	public int rarity;
	public int ring = -1;

	public void ToObject(charaReinParam obj)
	{
		obj.exp = exp;
		obj.id = id;
		obj.jobtype = jobtype;
		obj.name = name;
		obj.profile = profile;
		obj.rarity = rarity;
		obj.ring = ring;
	}
}
