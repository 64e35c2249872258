/// <summary>
/// Defines item master entries and lookups that fall back to placeholder text when an id is not
/// found.
/// </summary>
public class ItemDesc
{
	// アイテムのID
	public int		item_id;
	// アイテムの名前
	public string	name;
	// アイテムの単位
	public string	unit;
}

public class daItem
{
	public ItemDesc[] itemlist = null;

	/** 情報をクリアする */
	public void clear(){
		itemlist = null;
	}
	
	/** 指定したIDのアイテム情報を返す */
	public ItemDesc find(int id)
	{
		// Linear scan; the first match is returned. itemlist must have been set before this is
		// called.
		for (int i= 0; i < itemlist.Length; i++) {
			if (itemlist [i].item_id == id) {
				return itemlist [i];
			}
		}

		return null;
	}

	// アイテム名
	public string GetName( int id )
	{
		ItemDesc desc = find(id);

		if( desc == null ) {
			return "このアイテム";
		}
		return( desc.name );
	}

	// アイテム単位
	public string GetUnit( int id )
	{
		ItemDesc desc = find(id);

		if( desc == null ) {
			// The unit lookup uses the same placeholder as the name lookup when the item is not
			// found.
			return "このアイテム";
		}
		return( desc.unit );
	}
}
