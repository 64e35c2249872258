/// <summary>
/// Twelve int weapon kinds, numbered 0 to 11 in declaration order.
/// </summary>
public enum WeaponKind : int
{
	SWORD,
	AXE,
	MACE,
	BOW,
	EVIL,
	HOLY,
	OTHER,
	ALL,
	FIST,
	GUN,
	RIFLE,
	SHIELD
}
