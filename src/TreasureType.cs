/// <summary>
/// None at 0, three tiers at 1 to 3, and Max at 4.
/// </summary>
public enum TreasureType : int
{
	None,
	Normal,
	Silver,
	Gold,
	Max
}
