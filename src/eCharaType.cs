/// <summary>
/// MAX is explicitly 2, so MAX and ALL share the same value.
/// </summary>
public enum eCharaType : int
{
	PLAYER,
	ENEMY,
	ALL,
	MAX = 2
}
