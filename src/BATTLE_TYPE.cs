/// <summary>
/// Lists battle behaviour kinds, NONE at zero and MAX after the last.
/// </summary>
public enum BATTLE_TYPE
{
	NONE = 0,
	SHORT_ATTACK,
	LONG_ATTACK,
	HEAL,
	EXPLOSION,
	MUTATE,
	MANA_BREAK,
	LONG_MANA_BREAK,
	MAX,
}
