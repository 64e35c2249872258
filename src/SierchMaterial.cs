/*
 * Holds the exploration feature's data: plain records for areas, running explorations, pickups,
 * item limits, rewards and friend-help results. daSearchMaterial keeps arrays of these records and
 * answers lookups on them. Most queries are linear scans that skip null entries and compare times
 * against DataManager.getServerTime. daSearchMaterial also remembers when each friend uid was last
 * borrowed: Load fills this map from a gzip-compressed JSON file during construction, useHelper
 * updates it and calls Save, and updateFriendList uses it to pick up to 30 recently active friends
 * who were not borrowed too recently.
 */
using System.Collections.Generic;
using MiniJSON;
using Ionic.Zlib;
using System;
using System.IO;

/// <summary>
/// 探索情報
/// </summary>
public class SearchInfo
{
	public	int			interval_id;//探索時間ID
	public	int			time;//分
}

/// <summary>
/// タイプごとの取得期待値
/// </summary>
public class SearchType
{
	public	int		interval_id;//探索タイプ
	public	int		val;//取得得る額（未使用）
}

/// <summary>
/// アイテムのレアリティごとの取得確率
/// </summary>
public class SearchItem
{
	public	TreasureKind		type;//アイテムタイプ
	public	int		id;//id
	public	int		val;//プレゼントbox以外では使われません
	public	int		priority;//プレゼントboxで受け取る際の受け取り順
	public	int		limit;//探索1回での獲得上限
}

/// <summary>
/// 探索エリアごとのデータ
/// </summary>
public class SearchAreaData
{
	public	int					location;
	public	string				name;
	public	SearchType[]		gold;
	public	string				info;
	public	int		start;
	public	int		end;
	public	long	timestamp;
	public	SearchItem[]	get_item;
	public	QuestType	quest_type;
	public	int			quest_id;
	public	string		text;
    public	int			tab;
	public	string		img_id;
	
	
	/// <summary>
	/// An area counts as an event area only when both start and end are positive. Areas with zero
	/// or negative times are treated as non-event.
	/// </summary>
	public bool isEventArea () {
		bool ret = false;
		if(0 < start && 0 < end) {
			ret = true;
		}
		return ret;
	}
	
	/// <summary>
	/// Open means start &lt;= now &lt; end, so the area closes at the exact end second.
	/// </summary>
	public bool isEventAreaOpen () {
		bool ret = false;
		if(start <= DataManager.getServerTime() && DataManager.getServerTime() < end ) {
			ret = true;
		}
		return ret;
	}
}

public class SearchLimitItem
{
	public	int		id;//アイテムID
	public	TreasureKind		type;//アイテムタイプ
	public	int		val;//探索で入手可能な個数
}

/// <summary>
/// 探索中のデータ
/// </summary>
public class SearchMaterialList
{
	public	int		location;
	public	long	card_idx;
	public	int		end_time;
	public	int		interval;
	public	bool	pickup;
	public	int		status;
	public	int		explorer_id;//パーティ番号(0 - 2)
	
	/// <summary>
	/// Finished only once end_time is strictly earlier than server time; at the exact end second
	/// the exploration is still running.
	/// </summary>
	public bool isFinish () {
		return end_time < DataManager.getServerTime();
	}
}

/// <summary>
/// ピックアップエリアのデータ
/// </summary>
public class PickUpArea
{
	public	int		location_id;//エリアID
	public	int		home;//ホームID
	public	int		jobtype;//ジョブタイプID
	public	int		weapontype;//武器種
	public	string	text;//ピックアップ理由テキスト
}

/// <summary>
/// 探索結果のパーセンテージ
/// </summary>
public class SearchMaterialResult
{
	public	int		weight;//期待値
	public	int		category_id;//カテゴリ
	public	TreasureKind		item_type;//アイテム
	public	int		item_id;//アイテムID
	public	int		item_val;//アイテム数
	public	int		rarity;//レア度
	public	int		display;
	public	int		color;//エフェクトの種類
}

public class SearchResultExpData
{
	public int interval_id;//探索時間ID
	public int exp;//報酬経験値
}

public class SearchResultFriend
{
	public string 			helper_text;//渡す側のテキスト
	public SearchItem		helper_item;//渡す側の報酬
	public string 			helpee_text;//貰う側のテキスト
	public SearchItem		helpee_item;//貰う側の報酬
	
	/// <summary>
	/// Valid when at least one side has non-empty text and an item with a positive val. getValidNum
	/// applies the same test to each side and returns 0, 1 or 2.
	/// </summary>
	public bool isValid()
	{
		bool retval = false;
		if( helper_text != null && helper_text.Length > 0
		 && helper_item != null && helper_item.val > 0 )
		{
			retval = true;
		}
		else if( helpee_text != null && helpee_text.Length > 0
		 && helpee_item != null && helpee_item.val > 0 )
		{
			retval = true;
		}
		return retval;
	}
	
	public int getValidNum()
	{
		int retval = 0;
		if( helper_text != null && helper_text.Length > 0
		 && helper_item != null && helper_item.val > 0 )
		{
			++retval;
		}
		if( helpee_text != null && helpee_text.Length > 0
		 && helpee_item != null && helpee_item.val > 0 )
		{
			++retval;
		}
		return retval;
	}
}

/// <summary>
/// 素材探査データ
/// </summary>
public class daSearchMaterial{
	public SearchInfo[]				explorer_info;
	public SearchAreaData[]			explorer_location;
	public SearchMaterialList[]		explorer_list;
	public PickUpArea[]				pickup;
	public SearchLimitItem[]		limit;				// 探索での制限数(0が何も無い時, 3が最大)
	public SearchMaterialResult[]	explorer_reward;

	public FriendInfo[]				searchFriend;		// 探索（受け渡しのために必要な最低限の情報）
	public SearchResultExpData		_expData;
	public SearchResultFriend		_helpData;
	public CharaResultInfo			_charaResult;
	public string					_rewardText;

	/// <summary>
	///  探索隊の最大数
	/// 	@brief					探索隊の最大数を返す
	/// 	@ref
	/// 	@return	int				探索隊の最大数
	/// 	@retval	None
	/// 	@attrative
	/// </summary>
	public readonly int SearchListNum = 3;

    /// <summary>
    /// Loading the friend use times here means _FriendUseTime is never null after construction.
    /// </summary>
    public daSearchMaterial(){
		Load ();
    }

	/// <summary>
	/// 探索機能が開放されているか
	/// </summary>
	/// <returns><c>true</c>, if search material open was ised, <c>false</c> otherwise.</returns>
	public bool isSearchMaterialOpen(){
		bool isOpen = false;
		// Exploration opens only when area info 2 exists, is enabled and is not capped.
		daAreaInfo info = DataManager.map.getAreaInfo(2);
		if(null != info && true == info.enable && false == info.isCapped){
			isOpen = true;
		}
		return isOpen;
	}

	/// <summary>
	/// 探索リストを返す
	/// </summary>
	/// <returns>The search list.</returns>
	/// <param name="index">Index.</param>
	public SearchMaterialList getSearchList(int index){
		// Matches on explorer_id, not on array position. Returns null when no running exploration
		// uses that party.
		SearchMaterialList searchList = null;
		if(null != this.explorer_list){
			for(int i = 0; i < this.explorer_list.Length; ++i){
				if(null != this.explorer_list[i]){
					if(index == this.explorer_list[i].explorer_id) {
						searchList = this.explorer_list[i];
						break;
					}
				}
			}
		}
		return searchList;
	}

	/// <summary>
	/// 今回の探索で取得可能な上限を返す
	/// </summary>
	/// <returns>The current search limit item number.</returns>
	/// <param name="itemID">Item I.</param>
	/// <param name="type">Type.</param>
	public int getCurSearchLimitItemNum(int itemID, TreasureKind type){
		// Returns 0 when limit is null or when no entry matches both the id and the type.
		int num = 0;
		if(null != this.limit){
			for(int i = 0; i < this.limit.Length; ++i){
				if(itemID == this.limit[i].id && type == this.limit[i].type){
					num = this.limit[i].val;
					break;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// 有効なエリアの個数を返す
	/// </summary>
	/// <returns>The valid area number.</returns>
	public int getValidAreaNum(){
		// Counts every non-event area, plus the event areas that are currently open; closed event
		// areas are skipped.
		int num = 0;
		if(null != this.explorer_location){
			for(int i = 0; i < this.explorer_location.Length; ++i){
				if(this.explorer_location[i].isEventArea() && !this.explorer_location[i].isEventAreaOpen()) {
					continue;
				}
				++num;
			}
		}
		return num;
	}

	/// <summary>
	/// 現在の探索データを返す
	/// </summary>
	/// <returns>The current area data.</returns>
	/// <param name="areaID">Area I.</param>
	public SearchAreaData getCurrentAreaData(int areaID){
		SearchAreaData areaData = null;
		if(null != this.explorer_location){
			for(int i = 0; i < this.explorer_location.Length; ++i){
				if(null != this.explorer_location[i]){
					if(areaID == this.explorer_location[i].location) {
						areaData = this.explorer_location[i];
						break;
					}
				}
			}
		}
		return areaData;
	}

	/// <summary>
	/// ピックアップデータを返す
	/// </summary>
	/// <returns>The pick up data.</returns>
	/// <param name="areaID">Area I.</param>
	public PickUpArea getPickUpData(int areaID){
		PickUpArea pickUpArea = null;
		if(null != this.pickup){
			for(int i = 0; i < this.pickup.Length; ++i){
				if(null != this.pickup[i]){
					if(areaID == this.pickup[i].location_id){
						pickUpArea = this.pickup[i];
						break;
					}
				}
			}
		}
		return pickUpArea;
	}

	/// <summary>
	/// 有効な探索隊データかを判別。
	/// </summary>
	/// <returns><c>true</c>, if valid list was ised, <c>false</c> otherwise.</returns>
	/// <param name="idx">Index.</param>
	public bool isValidList(int idx){
		// idx is an array position and must be below the length of explorer_list. A null slot
		// counts as invalid.
		bool isValid = false;
		if(null != this.explorer_list && null != this.explorer_list[idx]){
			isValid = true;
		}
		return isValid;
	}

	/// <summary>
	/// 完了している探索隊の個数を返す
	/// </summary>
	/// <returns>The finish number.</returns>
	public int getFinishNum(){
		// Counts slots whose remaining time is negative. Null slots give 0 and are not counted,
		// and neither is a slot ending in this exact second.
		int num = 0;
		if(null != this.explorer_list && 0 < this.explorer_list.Length){
			for(int i = 0; i < this.explorer_list.Length; ++i){
				if(0 > this.getFinishTime(i)){
					++num;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// 探索もしくは輸送の完了時間を返す
	/// </summary>
	/// <returns>探索完了時間の秒数</returns>
	/// <param name="idx">Index.</param>
	public int getFinishTime(int idx){
		// Returns the seconds left; for example, end_time 1000 at server time 940 gives 60. The
		// value is negative once the end has passed, and 0 for a null list or slot.
		int time = 0;
		if(null != this.explorer_list && null != this.explorer_list[idx]){
			time = this.explorer_list[idx].end_time - DataManager.getServerTime();
		}
		return time;
	}

	/// <summary>
	/// 探索中キャラであるかを判定。
	/// </summary>
	/// <returns><c>true</c>, if searching member was ised, <c>false</c> otherwise.</returns>
	/// <param name="card_idx">Card index.</param>
	public bool isSearcher(long card_idx){
		// Compares the stored card index exactly. isSearchCharacter below also catches other cards
		// of the same character.
		bool isSearch = false;
		if(null != this.explorer_list){
			for(int i = 0; i < this.explorer_list.Length; ++i){
				if(null != this.explorer_list[i]) {
					if(card_idx == this.explorer_list[i].card_idx) {
						isSearch = true;
						break;
					}
				}
			}
		}
		return isSearch;
	}

	// 探索中のキャラクターかを判定する
	public bool isSearchCharacter(long card_idx){
		// Both cards are resolved through the player's card list, and a match by character ID or
		// by IsSameCharacter counts. Explorations whose card cannot be resolved are skipped.
		bool isSearch = false;
		PlayerInfo info = DataManager.user.player;
		if(null != info){
			CardInfo card = info.GetCardInfoByIndex(card_idx);
			if(null != this.explorer_list && null != card) {
				for(int i = 0; i < this.explorer_list.Length; ++i){
					if(null != this.explorer_list && null != this.explorer_list[i]) {
						long idx = this.explorer_list[i].card_idx;
						CardInfo sCard = info.GetCardInfoByIndex(idx);
						if(null != sCard){
							if(sCard.ID == card.ID){
								isSearch = true;
								break;
							}
							else if(this.IsSameCharacter(sCard.ID, card.ID)){
								isSearch = true;
								break;
							}
						}
					}
				}
			}
		}
		return isSearch;
	}

	/// <summary>
	/// Is same character.
	/// </summary>
	/// <returns><c>true</c>, if same character was ised, <c>false</c> otherwise.</returns>
	/// <param name="cid1">Cid1.</param>
	/// <param name="cid2">Cid2.</param>
	public bool IsSameCharacter(int cid1, int cid2){
		// Two ids match when they are equal, when one equals the other's source id, or when both
		// have equal source ids. The positive check stops two non-positive source ids from
		// matching each other.
		int sID1 = DataManager.chara.getSrcCharaId(cid1);
		int sID2 = DataManager.chara.getSrcCharaId(cid2);
		if((0 < sID1 && 0 < sID2 && sID1 == sID2) || (cid1 == cid2) || (cid1 == sID2) || (sID1 == cid2)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only stored and returned by the two methods below; no other code in this class reads it.
	/// </summary>
	int _curSearchAreaID;
	public void setCurAreaID(int area_id){
		_curSearchAreaID = area_id;
	}
	public int getCurAreaID(){
		return _curSearchAreaID;
	}

	/// <summary>
	/// リザルトのタイプ(一番良い結果の効果表示)
	/// </summary>
	/// <returns>The result type.</returns>
	public PanelSearchResult.EffectType getResultType(){
		// Color 3 returns SuperSuccess at once. Otherwise color 2 sets GreatSuccess only while the
		// current type's integer value is below 3, and any other color sets NormalSuccess only
		// while it is below 2. An empty reward list gives None.
		PanelSearchResult.EffectType type = PanelSearchResult.EffectType.None;
		if(null != this.explorer_reward && 0 < this.explorer_reward.Length){
			for(int i = 0; i < this.explorer_reward.Length; ++i){
				if(3 == this.explorer_reward[i].color){
					type = PanelSearchResult.EffectType.SuperSuccess;
					break;
				}
				else if(2 == this.explorer_reward[i].color && (int)type < 3){
					type = PanelSearchResult.EffectType.GreatSuccess;
				}
				else if((int)type < 2){
					type = PanelSearchResult.EffectType.NormalSuccess;
				}
			}
		}
		return type;
	}



	/// <summary>
	/// 自分が探索中かどうか。
	/// </summary>
	/// <returns><c>true</c>, if searching member was ised, <c>false</c> otherwise.</returns>
	/// <param name="partyIdx">Party index(0 - 2).</param>
	public bool isSearchingMember(int partyIdx){
		bool isSearching = false;
		return isSearching;
	}

	/// <summary>
	/// イベント開放中かチェック
	/// </summary>
	/// <returns><c>true</c>, if event is open, <c>false</c> otherwise.</returns>
	public bool isEventOpen(){
		bool isOpen = false;
		if(null != this.explorer_location){
			for(int i = 0; i < this.explorer_location.Length; ++i){
				if(null != this.explorer_location[i]){
					// True when the window of any location contains the server time, whatever its
					// start and end values.
					if(this.explorer_location[i].start <= DataManager.getServerTime() && this.explorer_location[i].end > DataManager.getServerTime()){
						isOpen = true;
						break;
					}
				}
			}
		}
		return isOpen;
	}

	public bool isEventArea(int areaID){
		bool isEvent = false;

		if(null != this.explorer_location){
			for(int i = 0; i < this.explorer_location.Length; ++i){
				if(null != this.explorer_location[i]){
					// Applies the same positive start and end test as SearchAreaData.isEventArea
					// to the first location with that id.
					if(this.explorer_location[i].location == areaID && 0 < this.explorer_location[i].start && 0 < this.explorer_location[i].end){
						isEvent = true;
						break;
					}
				}
			}
		}
		return isEvent;
	}

	/// <summary>
	/// updateFriendList stops after accepting this many friends.
	/// </summary>
	private int FriendUseMax = 30;									// 探索に借りられるフレンドの最大数
	private int OtherUseMax;
	public int HelperMinimum{									// 探索の借りられる最低人数
		get{ return 0; }
	}

	public void useHelper( int uid )
	{
		// Overwrites an existing use time or adds a new one, then writes the whole map to disk
		// straight away.
		int now = DataManager.getServerTime();
		if( _FriendUseTime.ContainsKey( uid ) )
		{
			_FriendUseTime[ uid ] = now;
		}
		else
		{
			_FriendUseTime.Add( uid, now );
		}

		Save();
	}

	/// <summary>
	/// 保存
	/// </summary>
	public void Save()
	{
		try
		{
			// The int keys are written as JSON object keys, so Load parses them back from strings.
			// Failures are only logged, and the in-memory map is kept.
			string value = Json.Serialize( _FriendUseTime );
			string filename = FileLoader.GetDocumentsPath() + "/search.data5";
			byte[] data = GZipStream.CompressString( value );
			NativePlugin.WriteBinary( filename, data );
		}
		catch( System.Exception e )
		{
			DebugUtils.LogError( "daSearchMaterial.Save() Exception: " + e.ToString() );
		}
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private void Load()
	{
		string filename = FileLoader.GetDocumentsPath() + "/search.data5";

		// The map is created before any check, so a missing or unreadable file leaves an empty map
		// rather than null.
		_FriendUseTime = new Dictionary<int, int>();
		if( false == System.IO.File.Exists( filename ) )
			return;

		byte[] data = NativePlugin.ReadBinary( filename );
		if( data == null )
		{
			DebugUtils.LogError( "daSearchMaterial.Load() file load error. " + filename );
			return;
		}

		string value = null;
		try
		{
			value = Ionic.Zlib.GZipStream.UncompressString( data );
			if( value == null )
			{
				DebugUtils.LogError( "daSearchMaterial.Load() error Ionic.Zlib.GZipStream.UncompressString(). " + filename );
				return;
			}
		}
		catch( System.Exception e )
		{
			DebugUtils.LogError( "daSearchMaterial.Load()Exception: " + e.ToString() );
			return;
		}

		object dsobj = Json.Deserialize( value );
		Dictionary<string, object> dic = dsobj as Dictionary<string, object>;
		if( dsobj == null || dic == null )
		{
			DebugUtils.LogError( "daSearchMaterial.Load() data is null. data:" + dsobj + "dic:" + dic );
			return;
		}

		// Any null or unparsable key or value stops the loop and replaces the map with an empty
		// one, so a partly bad file loads nothing.
		bool error = false;
		System.Exception exception = null;
		foreach( KeyValuePair<string, object> item in dic )
		{
			if( item.Key == null || item.Value == null )
			{
				DebugUtils.LogError( "daSearchMaterial.Load() value is null. item.Key:" + item.Key + " item.Value:" + item.Value );
				error = true;
				break;
			}

			int id;
			int time;
			try
			{
				id = System.Int32.Parse( item.Key );
				time = System.Int32.Parse( item.Value.ToString() );
			}
			catch( System.FormatException e )
			{
				exception = e;
				DebugUtils.LogError( "daSearchMaterial.Load() FormatExceptionl. item.Key:" + item.Key + " item.Value:" + item.Value.ToString() );
				error = true;
				break;
			}
			catch( System.OverflowException e )
			{
				exception = e;
				error = true;
				DebugUtils.LogError( "daSearchMaterial.Load() OverflowException. item.Key:" + item.Key + " item.Value:" + item.Value.ToString() );
				break;
			}

			_FriendUseTime.Add( id, time );
		}

		if( error )
		{
			DebugUtils.LogError( "daSearchMaterial.Load() load error." + filename );
			if( exception != null )
				DebugUtils.LogError( "daSearchMaterial.Load() load error Exception. \"" + exception.ToString() + "\"" );

			_FriendUseTime = new Dictionary<int, int>();
			return;
		}
	}

	/// <summary>
	///  フレンドリストのアップデート。
	/// 	@brief					フレンドリストをアップデート。
	/// 	@ref
	/// 	@return	None
	/// 	@retval	None
	/// 	@attrative
	/// 	@note					dataから使えるフレンドを随時取得しなければいけない。ポインタ関係。
	/// </summary>
	public void updateFriendList()
	{
		List<FriendInfo> temp = new List<FriendInfo>();
		int count = 0;
		int exceptionCount = 0;

		// The friend list is cloned before shuffling so the shared list keeps its order. Shuffling
		// varies which friends are picked when more than FriendUseMax qualify.
		FriendInfo[] shuffled = (FriendInfo[])DataManager.user.friendList.Clone();
		RandomExtensions.Shuffle(new System.Random(), shuffled);

		foreach (FriendInfo item in shuffled)
		{
			//なんかフレンド以外いるので
			DebugUtils.Assert(item.isFriend, "フレンドフラグが立ってないっす…");

			if( FriendUseMax <= count )
			{
				break;
			}
			
			// Friends whose last login is older than config.friend_last seconds are skipped.
			if( DataManager.getServerTime() - item.lasttime > DataManager.config.friend_last )
			{
				continue;
			}

			bool recycled = false;
			bool dirty = false;
			// A friend used less than friend_recycle seconds ago is held back unless they logged
			// in after that use. For example, with friend_recycle 3600, a use 600 seconds ago and
			// a lasttime older than that use, the friend is skipped. Otherwise the stored time is
			// removed from memory (this method does not save it) and the friend is taken.
			if( _FriendUseTime.ContainsKey( item.uid ) )
			{
				recycled = DataManager.getServerTime() - _FriendUseTime[item.uid] < DataManager.config.friend_recycle;
				dirty = _FriendUseTime[item.uid] < item.lasttime;
				if( recycled == false || dirty == true )
				{
					_FriendUseTime.Remove( item.uid );
				}
			}
			if( FriendUseMax > count )
			{
				if( recycled == false || dirty == true )
				{
					// count equals temp.Count at this point, so Insert appends.
					temp.Insert( count, item );
					++count;
				}
			}
		}

		// Friends with isFriend set come first, then the most recent lasttime. The subtraction b
		// minus a gives the descending order.
		temp.Sort((FriendInfo a, FriendInfo b) => {
			
			// 登録されているかで分類
			if (a.isFriend && !b.isFriend) return -1;
			if (!a.isFriend && b.isFriend) return 1;
			
			// 最終ログイン時間
			return (b.lasttime - a.lasttime);
		});

		searchFriend = temp.ToArray();
	}

	/// <summary>
	/// Keyed by friend uid, holding the server time at which that friend was last borrowed.
	/// </summary>
	private Dictionary<int, int> _FriendUseTime;

	/// <summary>
	/// ピックアップ対象のエリアかどうかを判別。
	/// </summary>
	/// <returns><c>true</c>, if pick up area info was gotten, <c>false</c> otherwise.</returns>
	/// <param name="areaID">Area I.</param>
	public PickUpArea getPickUpAreaInfo(int areaID){
		// The same lookup as getPickUpData, except that null entries are not skipped.
		PickUpArea area = null;
		if(null != this.pickup && 0 < this.pickup.Length){
			for(int i = 0; i < this.pickup.Length; ++i){
				if(this.pickup[i].location_id == areaID){
					area = this.pickup[i];
					break;
				}
			}
		}
		return area;
	}
}
