/*
 * Copies the character id and skill id from this deserialised form into a SpecialCharaInfo.
 */
using MiniJSON;

public class SpecialCharaInfo_J
{
	public int cid;
	public int skill_id;

	public SpecialCharaInfo_J()
	{
	}

	//	Serialize用のデータを反映
	public void ToObject( SpecialCharaInfo obj )
	{
		obj.cid = this.cid;
		obj.skill_id = this.skill_id;
	}
}
