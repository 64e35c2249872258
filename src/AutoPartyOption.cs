/// <summary>
/// Holds an auto party sort type and two cost border values.
/// </summary>
public class AutoPartyOption
{
	public enum SortType
	{
		SortType_None,
		SortType_Total,
		SortType_Atk,
		SortType_Hp,
	}
		
	public int	type;		//	ソートタイプ
	public int	cost_border1;
	public int	cost_border2;
}
