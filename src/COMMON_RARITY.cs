/// <summary>
/// Card rarity as the star count the masters give. The alchemy gold table runs from RARITY_SRARE
/// to RARITY_FINESR, one step a rarity.
/// </summary>
public enum COMMON_RARITY : int
{
	RARITY_SRARE = 2,
	RARITY_SSRARE = 3,
	RARITY_SSSRARE = 4,
	RARITY_FINESR = 5
}
