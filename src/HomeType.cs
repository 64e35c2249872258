/// <summary>
/// One named value, None, fixed at 99 instead of 0.
/// </summary>
public enum HomeType : int
{
	None = 99
}
