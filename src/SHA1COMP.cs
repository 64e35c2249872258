/// <summary>
/// Three int outcomes: SUM_OK at 0, SUM_ERROR at 1 and NOT_INLIST at 2.
/// </summary>
public enum SHA1COMP : int
{
	SUM_OK,
	SUM_ERROR,
	NOT_INLIST
}
