/// <summary>
/// アイテムの所有数管理用のデータ構造.
/// </summary>
public class PlayerItemData
{
	public int item_id; //アイテムID
	public int cnt; //所持数
	
	public PlayerItemData()
	{
		item_id = 0;
		cnt = 0;
	}
	
	public PlayerItemData( int item_code, int item_cnt )
	{
		item_id = item_code;
		cnt = item_cnt;
	}

	/// <summary>
	/// ディープコピー関数.
	/// </summary>
	/// <returns>PlayerItemData</returns>
	public PlayerItemData DeepCopy()
	{
		// Both fields are ints, so copying them gives a fully independent object.
		return new PlayerItemData()
		{
			item_id = this.item_id,
			cnt = this.cnt,
		};
	}
}
