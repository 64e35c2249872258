/// <summary>
/// Sixteen record categories, numbered 0 to 15, with MAX at 16.
/// </summary>
public enum RecordCategory : int
{
	MAIN_STORY,
	SIDE_STORY,
	CHAIN_STORY,
	EVENT_QUEST,
	RAID,
	COVER,
	CONQUEST,
	CASINO,
	TOTAL_WAR,
	CHARA_QUEST,
	CHALLENGE_QUEST,
	MONTHLY_QUEST,
	DAY_OF_THE_WEEK_QUEST,
	FREE_QUEST,
	ROOT_QUEST,
	UZU,
	MAX
}
