/*
 * Holds one tip, read from a MiniJSON dictionary. FromObject converts each key that is present
 * with the Json helpers and stores it in the field of the same name.
 */
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 戦闘ロード画面のヒント１件. 表示するバトルの種類のフラグと、出すブロック・敵・町・エリアの絞り込み.
/// </summary>
public class sTipsInfo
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
	/// <summary>
	/// These stay null until a dictionary supplies the key.
	/// </summary>
	public int[] disp_block;
	public int[] eneset;
	public int[] town;
	public int[] area;
	public string text;

	/// <summary>
	/// Keys missing from the dictionary leave the current value; a null dictionary changes nothing.
	/// </summary>
	public void FromObject(Dictionary<string, object> dic)
	{
		if (dic == null) {
			return;
		}
		// Keys are applied independently, so repeated calls merge. For example, reading
		// {"index":3,"raid":true} and then {"raid":false} leaves index 3 and raid false.
		if (dic.ContainsKey("index")) { index = Json.ToConvertInt32(dic["index"]); }
		if (dic.ContainsKey("raid")) { raid = Json.ToConvertBool(dic["raid"]); }
		if (dic.ContainsKey("raidanger")) { raidanger = Json.ToConvertBool(dic["raidanger"]); }
		if (dic.ContainsKey("cover")) { cover = Json.ToConvertBool(dic["cover"]); }
		if (dic.ContainsKey("mission")) { mission = Json.ToConvertBool(dic["mission"]); }
		if (dic.ContainsKey("fixedhelper")) { fixedhelper = Json.ToConvertBool(dic["fixedhelper"]); }
		if (dic.ContainsKey("casino")) { casino = Json.ToConvertBool(dic["casino"]); }
		if (dic.ContainsKey("conquest")) { conquest = Json.ToConvertBool(dic["conquest"]); }
		if (dic.ContainsKey("bigfield")) { bigfield = Json.ToConvertBool(dic["bigfield"]); }
		if (dic.ContainsKey("totalwar")) { totalwar = Json.ToConvertBool(dic["totalwar"]); }
		if (dic.ContainsKey("uzu")) { uzu = Json.ToConvertBool(dic["uzu"]); }
		// A present array key replaces the whole array; values are not merged.
		if (dic.ContainsKey("disp_block")) { disp_block = Json.ToObjectArray2<int>(dic["disp_block"]); }
		if (dic.ContainsKey("eneset")) { eneset = Json.ToObjectArray2<int>(dic["eneset"]); }
		if (dic.ContainsKey("town")) { town = Json.ToObjectArray2<int>(dic["town"]); }
		if (dic.ContainsKey("area")) { area = Json.ToObjectArray2<int>(dic["area"]); }
		if (dic.ContainsKey("text")) { text = Json.ToConvertString(dic["text"]); }
	}
}
