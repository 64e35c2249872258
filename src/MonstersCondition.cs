/// <summary>
/// Five ordered levels from Worst at 0 to Best at 4, with Max at 5.
/// </summary>
public enum MonstersCondition : int
{
	Worst,
	Bad,
	Normal,
	Good,
	Best,
	Max
}
