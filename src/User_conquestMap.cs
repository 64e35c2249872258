/// <summary>
/// 討伐戦マップの拠点の状態. 値はサーバーの拠点情報 status の番号（1 が攻略済み）.
/// </summary>
public class User_conquestMap
{
	public enum ConquestStatus
	{
		BEFORE_BATTLE = 0,		// 戦闘可能
		WIN_BATTLE = 1,			// 攻略完了
		PRE_BATTLE = 2,			// 出現確定
		COMMANDER_BREAK = 3,	// 指揮官暴走（ターン終了）
		REMAIN_BLAVE = 4,		// 休戦中
		NEXT_BATTLEROAD = 5,	// 出現確定の演出を終えて戦闘再開
		HELP_REQUIST = 6,		// 救援要請中
	}
}
