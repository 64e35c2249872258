/// <summary>
/// Sequential int values 0 to 2, not separate bit positions.
/// </summary>
public enum POWERUP_FLAG : int
{
	NONE,
	NO_DEAD,
	GUARD_BULLET
}
