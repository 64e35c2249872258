/// <summary>
/// Four int operations, numbered 0 to 3 in declaration order.
/// </summary>
public enum RES_PROC : int
{
	REPLACE,
	OVERRIDE,
	APPEND,
	REMOVE
}
