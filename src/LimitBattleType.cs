/// <summary>
/// Five int limit kinds numbered 0 to 4, with MAX at 5.
/// </summary>
public enum LimitBattleType : int
{
	cost,
	job,
	rarity,
	characost,
	home,
	MAX
}
