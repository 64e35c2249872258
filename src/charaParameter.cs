/*
 * One character master record: identity and texts, job and rarity, costs, starting stats, skill
 * and supporter references, where the character is met, skill motion names and nine boss pattern
 * IDs. When a default boss pattern is chosen, the pattern fields are read as IDs, and 0 marks an
 * unused slot. The voice name properties are built from cid, and the rarity index is derived from
 * rarity.
 */
using System;

/// <summary>
/// キャラクターマスターの１件分.
/// </summary>
public class charaParameter
{
	// 合成で同じキャラクターにしか使えない特別なキャラクターのID. マスターに定めが無いので -1（該当なし）
	public static readonly int HERO_CID = -1;
	public static readonly int HERO_CID_2 = -1;
	public static readonly int FINA_CID = -1;

	public int cid;						// キャラクターID
	public string name = string.Empty;	// 名前
	public string title = string.Empty;	// 称号
	public string profile = string.Empty;
	public string illustrator = string.Empty;
	public string voice_artist = string.Empty;
	public JOB_TYPE jobtype;			// 職業
	public int rarity;					// レア度
	public int cost;					// コスト
	public int sup_cost;				// サポーター時のコスト
	public int inihp;					// 初期HP
	public int iniap;					// 初期攻撃力
	public int maxlv;					// 最大レベル
	public int limit_break;				// 限界突破の上限
	public int weaponid;				// 初期武器
	/// <summary>
	/// Empty but never null when filled by charaParameter_J.ToObject.
	/// </summary>
	public int[] skillid;				// スキルID
	public string skillname = string.Empty;
	public string skilltext = string.Empty;
	public int skill_cost;
	public int sup1;					// サポーターアビリティ
	public int sup2;
	public int home;					// 所属
	public int place;					// 出会う場所（負なら出会わない）
	public bool is_enemy;
	public bool disp_quest;				// いつか出会うに出すか
	public int first_quest;
	public int ring = -1;				// リング（-1ならレア度から決める）
	public int master_flag;
	public int bgm;
	public string spmotname = string.Empty;
	public string chargemotion = string.Empty;	// スキルの溜めモーション
	public float charge;						// 溜め時間
	public string str0 = string.Empty;			// スキルのモーション名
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

	/// <summary>
	/// 出会い時のボイス名.
	/// </summary>
	public string FirstVoice {
		// {0:D5} pads cid to five digits, so cid 42 gives VOICE_00042_1.
		get { return string.Format("VOICE_{0:D5}_1", cid); }
	}

	/// <summary>
	/// スキル発動時のボイス名.
	/// </summary>
	public string SkillVoice {
		get { return string.Format("VOICE_{0:D5}_2", cid); }
	}

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex( rarity );
	}
}
