/// <summary>
/// Holds one battle type, from a fixed set, defaulting to None.
/// </summary>
public class ClientData
{
	public enum BattleType
	{
		None = 0,
		Normal = 1,
		Raid = 2,
		Cover = 3,
		Conquest = 4,
		Totalwar = 5,
		Uzu = 6,
	}

	public BattleType battleType;
}
