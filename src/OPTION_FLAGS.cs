/// <summary>
/// Single-bit values from 1 to 16 that combine into one int bitmask.
/// </summary>
public enum OPTION_FLAGS : int
{
	NOTIFY_RAID_RESCUE = 1,
	USE_PUSH_NOTIFY = 2,
	NOTIFY_FULL_RECOVER = 4,
	NOTIFY_SEARCH_FINISH = 8,
	NOTIFY_TEACHER = 0x10
}
