/// <summary>
/// Bullet sound-effect choice: NORMAL is 0, NONE is 1.
/// </summary>
public enum BULLET_SE_TYPE
{
	NORMAL,
	NONE,
}
