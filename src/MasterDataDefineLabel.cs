/// <summary>
/// マスターデータの定義ラベル. CardType の値は CardType と同じ番号.
/// </summary>
public class MasterDataDefineLabel
{
	public enum CardType
	{
		CHARACTOR = 0,
	}
}
