/// <summary>
/// Three states, Idle, Searching and End, as 0 to 2, with Max at 3.
/// </summary>
public enum SearchMaterialState : int
{
	Idle,
	Searching,
	End,
	Max
}
