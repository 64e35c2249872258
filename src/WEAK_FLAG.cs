/// <summary>
/// Two sequential values, FIRE at 0 and ICE at 1, not bit flags.
/// </summary>
public enum WEAK_FLAG : int
{
	FIRE,
	ICE
}
