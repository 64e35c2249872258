/// <summary>
/// Int item codes in separate numeric bands: a dense run from 0 to 36, special tickets from 1001,
/// and two material ranges below Max at 7000.
/// </summary>
public enum ItemCode : int
{
	UNDEFINED,
	STAMINA_01,
	GUTS_01,
	REVIVAL_01,
	STAMINA_02,
	GUTS_02,
	REVIVAL_02,
	TICKET_01,
	TICKET_02,
	TICKET_03,
	COIN_01,
	COIN_02,
	COIN_03,
	RING_01,
	STATUE_01,
	COIN_04,
	STAMINA_03,
	HORNOR_01,
	PIPE_01,
	PIPE_02,
	STONE_PIECE,
	EXP_UP_01,
	EXP_UP_02,
	ATK_UP_01,
	DEF_UP_01,
	SPD_UP_01,
	COST_UP_SILVER_01,
	COST_UP_SILVER_02,
	COST_UP_SILVER_03,
	COST_UP_GOLD_01,
	COST_UP_GOLD_02,
	COST_UP_GOLD_03,
	TICKET_04,
	COST_UP_BIGINNER,
	SOUL_PIECE,
	UZU_CHALLENGE_RECOVER,
	TICKET_05,
	/// <summary>
	/// Numbering restarts here, so SP_TICKET_17 is 1017 and SP_TICKET_MAX is 1018.
	/// </summary>
	SP_TICKET_01 = 1001,
	SP_TICKET_02,
	SP_TICKET_03,
	SP_TICKET_04,
	SP_TICKET_05,
	SP_TICKET_06,
	SP_TICKET_07,
	SP_TICKET_08,
	SP_TICKET_09,
	SP_TICKET_10,
	SP_TICKET_11,
	SP_TICKET_12,
	SP_TICKET_13,
	SP_TICKET_14,
	SP_TICKET_15,
	SP_TICKET_16,
	SP_TICKET_17,
	SP_TICKET_MAX,
	MATERIAL_NORMAL = 5000,
	MATERIAL_NORMAL_MAX = 5999,
	MATERIAL_KEY = 6000,
	MATERIAL_KEY_MAX = 6999,
	Max = 7000
}
