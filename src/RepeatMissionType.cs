/// <summary>
/// Two repeat kinds, DailyMission at 0 and WeeklyMission at 1, with Max at 2.
/// </summary>
public enum RepeatMissionType : int
{
	DailyMission,
	WeeklyMission,
	Max
}
