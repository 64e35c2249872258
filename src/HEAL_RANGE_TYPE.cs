/// <summary>
/// Two int shapes: CIRCLE at 0 and SQUARE at 1.
/// </summary>
public enum HEAL_RANGE_TYPE : int
{
	CIRCLE,
	SQUARE
}
