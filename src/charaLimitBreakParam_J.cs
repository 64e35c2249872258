/*
 * Holds one limit-break material record as read from the server's JSON and copies it into a
 * charaLimitBreakParam through ToObject. Scalar and string fields are assigned directly. The rare
 * gacha character list is handed over through InitializeData, and only when the JSON carried one.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 限界突破素材マスターの１件分（サーバーのJSON形式）.
/// </summary>
[Serializable]
public class charaLimitBreakParam_J
{
	public int id;
	public int start_time;
	public int end_time;
	public JOB_TYPE jobtype;
	public int cid1;
	public int cid2;
	public int cid3;
	public int cid4;
	public int cid5;
	public int cid6;
	public int cid7;
	public int cid8;
	public int cid9;
	public int cid10;
	public string name = string.Empty;
	public int[] rare_gacha_cids;
	public string profile = string.Empty;
	public int rarity;
	public int ring = -1;

	public void ToObject(charaLimitBreakParam obj)
	{
		obj.id = id;
		obj.start_time = start_time;
		obj.end_time = end_time;
		obj.jobtype = jobtype;
		obj.cid1 = cid1;
		obj.cid2 = cid2;
		obj.cid3 = cid3;
		obj.cid4 = cid4;
		obj.cid5 = cid5;
		obj.cid6 = cid6;
		obj.cid7 = cid7;
		obj.cid8 = cid8;
		obj.cid9 = cid9;
		obj.cid10 = cid10;
		obj.name = name;
		obj.profile = profile;
		obj.rarity = rarity;
		obj.ring = ring;
		// レアガチャ対象は設定用のプロパティが無いので、辞書経由で渡す
		if (rare_gacha_cids != null) {
			List<object> cids = new List<object>();
			foreach (int cid in rare_gacha_cids) {
				// Each ID is widened to long before boxing, so the dictionary holds long values,
				// not int.
				cids.Add((long)cid);
			}
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["rare_gacha_cids"] = cids;
			// When rare_gacha_cids is null, InitializeData is not called and obj keeps whatever it
			// held for that list.
			obj.InitializeData(dic);
		}
	}
}
