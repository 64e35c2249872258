/// <summary>
/// NONE at 0, three ability kinds at 1 to 3, and MAX at 4.
/// </summary>
public enum SUP_ABILITY_TYPE : int
{
	NONE,
	SupNoJobAddAbility,
	SupAddAbility,
	SupParamUp,
	MAX
}
