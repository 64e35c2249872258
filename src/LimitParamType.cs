/// <summary>
/// Three int values, only, under and over, as 0 to 2; MAX is 3.
/// </summary>
public enum LimitParamType : int
{
	only,
	under,
	over,
	MAX
}
