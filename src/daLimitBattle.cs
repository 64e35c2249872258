using UnityEngine;

/**
 * 制約バトル情報（各クエスト毎の情報）
 */
public class LimitBattleParam {
	public int border;					// 基準
	public LimitParamType compare;		// 比較
	/// <summary>
	/// Read only for the restriction category.
	/// </summary>
	public int rarity;					// レアリティ restrictionの時のみ指定
	public int[] enable_jobs;			// 職業
	public int[] home;			// 出身
}

/**
 * 制約バトル情報
 */
public class LimitBattleData {
	public LimitBattleType category;	// カテゴリ
	public LimitBattleParam param;		// パラメータ
}
