/// <summary>
/// Two int mission kinds, 0 and 1, with Max at 2.
/// </summary>
public enum MissionType : int
{
	NormalMission,
	EventMission,
	Max
}
