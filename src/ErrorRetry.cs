/// <summary>
/// Gives four named int values; only Infinite is negative, at -1.
/// </summary>
public enum ErrorRetry : int
{
	Infinite = -1,
	Never = 0,
	Normal = 3,
	Long = 10
}
