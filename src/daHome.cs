/*
 * Holds home-region master data. find does a linear search by id, GetName falls back to a
 * placeholder when the id is not found, and GetIndexNameList builds a dictionary from id to name
 * covering only the regions of the player's owned characters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HomeDesc
{
	public int		home_id;
	public string	name;
}

public class daHome
{
	public HomeDesc[] homelist = null;

	/// <summary>
	/// Drops the list, so find logs an error and returns null until homelist is set again.
	/// </summary>
	public void clear()
	{
		homelist = null;
	}
	
	public HomeDesc find(int id)
	{
		if ( homelist == null ){
			DebugUtils.LogError("homelist master == null");
			return null;
		}
		
		// Linear scan; the first entry with a matching id wins.
		for ( int i = 0; i < homelist.Length; ++i ){
			if ( homelist[i].home_id == id ){
				return homelist[i];
			}
		}
		return null;
	}

	//	地方名
	public string GetName( int id )
	{
		HomeDesc homedesc = find(id);

		if( homedesc == null ) {
			// Fixed placeholder text for an unknown region.
			return "この地域";
		}
		return( homedesc.name );
	}

	// 地方インデックスと地方名の辞書
	public static Dictionary<int, string> GetIndexNameList(){
		// Works over a copy of the owned card list, so the loop does not run directly over the
		// player's collection.
		Dictionary<int, string> list = new Dictionary<int, string>();
		Dictionary<int, string> homeList = new Dictionary<int, string>();

		// ユーザの所持キャラクターを走査し、重複しない地方名辞書を作る
		List<int> copyOwnedCard = new List<int>( DataManager.user.player.ownedCard );
		foreach( int cardId in copyOwnedCard ){
			charaParameter charaParam = DataManager.chara.get( cardId );
			int homeId = charaParam.home;
			HomeDesc homeDesc = DataManager.home.find( homeId );
			// Characters whose region has no entry are skipped. For a repeated region, the first
			// name seen is kept.
			if( homeDesc != null ){
				bool isAnchor = homeList.ContainsKey( homeDesc.home_id );
				if( ! isAnchor ){
					homeList.Add( homeId, homeDesc.name );
				}
			}
		}

		// 地方辞書をソートして地方インデックス辞書を作成する
		IEnumerable<KeyValuePair<int,string>> sortHomeList = homeList.OrderBy( p => p.Key );
		foreach( KeyValuePair<int,string> kvPair in sortHomeList ){
			list.Add( kvPair.Key , kvPair.Value );
		}
		return list;
	}
}
