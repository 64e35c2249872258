/// <summary>
/// 戦闘の結果
/// </summary>
public enum BattleResult
{
	/// <summary>
	/// LOSE is 0, so an unset result reads as a loss.
	/// </summary>
	LOSE,	//!< 負け
	WIN,	//!< 勝ち
	TIMEUP,	//!< 時間切れ
}
