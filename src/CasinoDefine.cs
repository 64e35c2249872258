/// <summary>
/// カジノゲーム定義
/// </summary>
public enum CasinoGame
{
	HighAndLow,		// ハイ＆ロウ
	CasinoRace,		// カジノレース
	ComingSoon,		// Coming soon...
}

/// <summary>
/// カジノ種類
/// </summary>
public enum CasinoType
{
    /// <summary>
    /// Max is 2, the count of casino types.
    /// </summary>
    Normal,		// 通常カジノ
    Preson,		// プレゾンカジノ
    Max,
}
