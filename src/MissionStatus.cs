/// <summary>
/// Four int statuses numbered 0 to 3, followed by Max at 4.
/// </summary>
public enum MissionStatus : int
{
	None,
	Challenge,
	Cleared,
	GotReward,
	Max
}
