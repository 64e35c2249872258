/// <summary>
/// Three int values: Drama at 0, Free at 1 and Battle at 2.
/// </summary>
public enum QuestKindPrm : int
{
	Drama,
	Free,
	Battle
}
