/// <summary>
/// Eleven int movement kinds from NONE at 0 to AVOID2 at 10, with MAX at 11.
/// </summary>
public enum MOVE_TYPE : int
{
	NONE,
	WALK,
	AROUND,
	STOP,
	WRAP,
	AVOID,
	WEAK,
	GUARD,
	BOSS,
	BOSS2,
	AVOID2,
	MAX
}
