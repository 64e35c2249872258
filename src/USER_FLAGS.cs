/// <summary>
/// Each value is a distinct single bit from 1 up to 0x200000, so all twenty-two flags fit in one
/// int and each can be tested with bitwise AND.
/// </summary>
public enum USER_FLAGS : int
{
	READ_MEET_QUEST = 1,
	READ_CHARA_QUEST = 2,
	READ_LVUP_QUEST = 4,
	READ_CHAIN_QUEST = 8,
	READ_RAID_SYSTEM = 0x10,
	READ_LIMIT_BREAK = 0x20,
	READ_WEAPON_EVOLVE = 0x40,
	READ_WEAPON_REINFORCE = 0x80,
	READ_CHAIN_COMBO = 0x100,
	READ_SHOP_GUIDE = 0x200,
	READ_SCENARIO_GUIDE = 0x400,
	READ_USER_LVUP = 0x800,
	READ_NAKAMAP = 0x1000,
	READ_FORTUNE_RING = 0x2000,
	READ_DATA_DOWNLOAD = 0x4000,
	READ_WEAPON_REIN_OVER_100 = 0x8000,
	READ_REVIEW_OFFER = 0x10000,
	GET_REVIEW_PRESENT = 0x20000,
	READ_SUPER_GUTS = 0x40000,
	READ_MEET_EVENT = 0x80000,
	READ_REVIVAL_ITEM = 0x100000,
	READ_LIMIT_BREAK_CARD = 0x200000
}
