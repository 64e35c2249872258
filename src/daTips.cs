/*
 * Holds the tips list and fills it from deserialized data in three ways. FromObject builds it from
 * a raw MiniJSON list, daTips_J.ToObject replaces it from typed entries, and daTips_J.AddToObject
 * merges typed entries into it by index. TipsInfo_J mirrors the fields of one tip and copies them
 * onto an sTipsInfo.
 */
using System.Collections.Generic;

public class daTips
{
	public sTipsInfo[] tipsList = null;

	public daTips()
	{
	}

	public void clear()
	{
		this.tipsList = null;
	}

	public void FromObject(object data)
	{
		// Data that is not a List<object> leaves tipsList untouched; an element that is not a
		// dictionary is passed on as null.
		List<object> datalist = data as List<object>;
		if (datalist != null)
		{
			this.tipsList = new sTipsInfo[datalist.Count];
			for( int i=0; i<datalist.Count; i++ )
			{
				var jdata = datalist[i] as Dictionary<string, object>;
				tipsList[i] = new sTipsInfo();
				tipsList[i].FromObject(jdata);
			}
		}
	}
}

public class TipsInfo_J
{
	public int index;
	public bool raid;
	public bool raidanger;
	public bool cover;
	public bool mission;
	public bool fixedhelper;
	public bool casino;
	public bool conquest;
	public bool bigfield;
	public bool totalwar;
	public bool uzu;
	public int[] disp_block;
	public int[] eneset;
	public int[] town;
	public int[] area;
	public string text;

	public void ToObject(sTipsInfo obj)
	{
		obj.index = this.index;
		obj.raid = this.raid;
		obj.raidanger = this.raidanger;
		obj.cover = this.cover;
		obj.mission = this.mission;
		obj.fixedhelper = this.fixedhelper;
		obj.casino = this.casino;
		obj.conquest = this.conquest;
		obj.bigfield = this.bigfield;
		obj.totalwar = this.totalwar;
		obj.uzu = this.uzu;
		// These arrays are shared by reference with the source, not copied.
		obj.disp_block = this.disp_block;
		obj.eneset = this.eneset;
		obj.town = this.town;
		obj.area = this.area;
		obj.text = this.text;
	}
}

public class daTips_J
{
	public TipsInfo_J[] tips;

	public void ToObject(daTips obj)
	{
		// Null tips leave the existing list; otherwise the list is replaced entirely.
		if(this.tips == null) return;
		obj.tipsList = new sTipsInfo[this.tips.Length];
		for (int i=0; i<this.tips.Length; i++)
		{
			obj.tipsList[i] = new sTipsInfo();
			this.tips[i].ToObject(obj.tipsList[i]);
		}
	}

	public void AddToObject(daTips obj)
	{
		if (this.tips != null && this.tips.Length > 0)
		{
			// A missing list is treated as empty, so the first merge also works.
			if (obj.tipsList == null)
				obj.tipsList = new sTipsInfo[0];

			// Removals and additions go to a copy, so obj.tipsList keeps the old entries for
			// matching until the end.
			List<sTipsInfo> tips = new List<sTipsInfo>(obj.tipsList);
			for (int i=0; i<this.tips.Length; i++)
			{
				int index = this.tips[i].index;
				// Each old tip with the same index is dropped before the new one is appended; e.g.
				// old [1, 2] merged with [2, 3] gives [1, new 2, 3]. Matching is only against the
				// old list, so two incoming tips with the same index are both kept.
				for(int j=0; j<obj.tipsList.Length; j++)
				{
					if (index == obj.tipsList[j].index)
					{
						tips.Remove(obj.tipsList[j]);
					}
				}

				sTipsInfo addTips = new sTipsInfo
				{
					index = this.tips[i].index,
					raid = this.tips[i].raid,
					raidanger = this.tips[i].raidanger,
					cover = this.tips[i].cover,
					mission = this.tips[i].mission,
					fixedhelper = this.tips[i].fixedhelper,
					casino = this.tips[i].casino,
					conquest = this.tips[i].conquest,
					bigfield = this.tips[i].bigfield,
					totalwar = this.tips[i].totalwar,
					uzu = this.tips[i].uzu,
					disp_block = this.tips[i].disp_block,
					eneset = this.tips[i].eneset,
					town = this.tips[i].town,
					area = this.tips[i].area,
					text = this.tips[i].text,
				};
				tips.Add(addTips);
			}

			obj.tipsList = tips.ToArray();
		}
	}
}
