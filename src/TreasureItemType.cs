/// <summary>
/// Item ids a reward box carries. Items held in the player's bag take their ItemCode value; the
/// SP tickets from RaidTicket_Start up to, not including, RaidTicket_End.
/// </summary>
public enum TreasureItemType : int
{
	Stamina = ItemCode.STAMINA_01,
	Apple = ItemCode.GUTS_01,
	Mikan = ItemCode.REVIVAL_01,
	Stamina_Super = ItemCode.STAMINA_02,
	Orange = ItemCode.GUTS_02,
	Gooseberry = ItemCode.REVIVAL_02,
	Ticket_Premium = ItemCode.TICKET_01,
	Ticket_Campaign = ItemCode.TICKET_02,
	Ticket_SP = ItemCode.TICKET_03,
	Gold = ItemCode.COIN_01,
	Coin_Arcana = ItemCode.COIN_02,
	Coin_Raid = ItemCode.COIN_03,
	Ring = ItemCode.RING_01,
	Stutue_Normal = ItemCode.STATUE_01,
	Coin_Gacha = ItemCode.COIN_04,
	Stamina_Cut = ItemCode.STAMINA_03,
	Point_Story = ItemCode.HORNOR_01,
	Whistle_Remain = ItemCode.PIPE_01,
	Whistle_Rare = ItemCode.PIPE_02,
	Drug_Red = ItemCode.ATK_UP_01,
	Drug_Green = ItemCode.DEF_UP_01,
	Drug_Blue = ItemCode.SPD_UP_01,
	Book_Up = ItemCode.COST_UP_SILVER_01,
	Book_Middle = ItemCode.COST_UP_SILVER_02,
	Book_Down = ItemCode.COST_UP_SILVER_03,
	Book_Up_Rare = ItemCode.COST_UP_GOLD_01,
	Book_Middle_Rare = ItemCode.COST_UP_GOLD_02,
	Book_Down_Rare = ItemCode.COST_UP_GOLD_03,
	Ticket_ChangeSSR = ItemCode.TICKET_04,
	SoulPiece = ItemCode.SOUL_PIECE,
	UzuChallengeRecover = ItemCode.UZU_CHALLENGE_RECOVER,
	Ticket_ChangeSSR2 = ItemCode.TICKET_05,
	// Kept apart from the bag items: the casino coin and the statue kinds the reward box alone
	// names.
	Coin_Casino = 100,
	Stutue_Rare,
	Stutue_Remain,
	RaidTicket_Start = ItemCode.SP_TICKET_01,
	RaidTicket_End = ItemCode.SP_TICKET_MAX
}
