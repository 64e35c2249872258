/// <summary>
/// コンプカードフラグ
/// </summary>
public enum CardFlag
{
	/// <summary>
	/// Normal is 0 and is the default value.
	/// </summary>
	Normal,
	Encount,
}

/// <summary>
/// コンプカードタイプ
/// </summary>
public enum CardType
{
    Chara = 0,
    WeaponEvolve,
    WeaponReinforce,
    CharaReinforce,
    CharaLimitBreak,
}
