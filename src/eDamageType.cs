/// <summary>
/// Seven int damage kinds numbered 0 to 6, with Normal first.
/// </summary>
public enum eDamageType : int
{
	Normal,
	Skill,
	Critical,
	Guard,
	Counter,
	Force,
	Miss
}
