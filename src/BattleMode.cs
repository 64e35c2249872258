/// <summary>
/// 戦闘モード
/// </summary>
public enum BattleMode
{
	/// <summary>
	/// Quest is 0, the default value.
	/// </summary>
	Quest,      // クエスト
	RaidBoss,   // レイドボス
	Conquest,   // 軍団戦
	TotalWar,   // 総力戦
	Uzu,		// 渦
}
