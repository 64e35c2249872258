/*
 * Holds the world map: areas contain places (panels) and routes between pairs of places.
 * createAreaInfo builds this tree from the worldinfo JSON, and updatePlaceFlag switches areas and
 * places on from the player's progress. Quests are attached to places by id, and to routes through
 * applyQuestInfo and setQuest. The events and notifications counts then add up from places and
 * routes to areas. Route geometry and playability come from the positions and enable flags of the
 * two end places.
 */
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

/// <summary>
/// A route joins places from and to inside one area, and may hold one current quest with its step
/// layout.
/// </summary>
public class daRouteInfo
{
	public int		areaId		= 0;
	public int		from		= 0;
	public int		to			= 0;

	public int		battleBg;
	public QuestType questType;

	//	area情報を取得
	public void getPathInfo(out UnityEngine.Vector3 _from, out UnityEngine.Vector3 _to, out float _dist, out float _rot)
	{
		// The area must exist, since getPlace is called on it directly. If either place is
		// missing, all outputs stay zero.
		daAreaInfo areainfo = DataManager.map.getAreaInfo(areaId);
		daPlaceInfo pFrom = areainfo.getPlace(from);
		daPlaceInfo pTo   = areainfo.getPlace(to);

		_dist = _rot = 0;
		_from = _to = UnityEngine.Vector3.zero;

		if (pFrom != null && pTo != null)
		{
			_from = pFrom.getPos();
			_to   = pTo.getPos();

			// _dist is the straight-line length between the two place positions.
			_dist = (_to - _from).magnitude;

			float dx  = _to.x - _from.x;
			float dy  = _to.y - _from.y;
			// Atan only covers -90 to 90 degrees, so a leftward route gets 180 added. For example,
			// from (0,0) to (-1,1): atan(-1) gives -45, plus 180 gives 135.
			float rad = UnityEngine.Mathf.Atan(dy / dx);

			// Converts radians to degrees.
			_rot = rad * 57.29578f;
			if (_to.x < _from.x)
				_rot += 180.0f;
		}
	}

	/// <summary>
	/// A value of -1 means no quest. A new instance starts at 0, which counts as set until
	/// clearQuestCurrent runs.
	/// </summary>
	private int		_currentQuest;

	private int		_steps		= 0;
	private int		_stepNow	= 0;
	/// <summary>
	/// One entry per step along the route. It is built by applyQuestInfo and read by getStepType.
	/// </summary>
	private RouteStepType[] _stepType = null;
	
	//	クエスト情報をクリア
	public void clearQuestCurrent()
	{
		_currentQuest = -1;
		questType = QuestType.None;
	}

	public int events
	{
		// A route has at most one event: its current quest.
		get { return _currentQuest >= 0 ? 1 : 0; }
	}

	public int notifications
	{
		get {
			if (_currentQuest < 0)
				return 0;
			QuestType t = questType;
			// Only campaign, main and side quests raise a notification.
			if ( t == QuestType.Campaign || t == QuestType.Main || t == QuestType.Side ){
				return 1; 
			}
			return 0;
		}
	}

	//	遊べるかどうか
	public bool enable
	{
		get
		{
			// The route is playable only when both end places exist and both are enabled.
			daAreaInfo areainfo = DataManager.map.getAreaInfo(areaId);
			daPlaceInfo pFrom = areainfo.getPlace(from);
			daPlaceInfo pTo   = areainfo.getPlace(to);

			if (pFrom == null || pTo == null)
				return false;

			if (pFrom.enable && pTo.enable)
				return true;
			return false;
		}
	}
	
	public int steps
	{
		get { return _currentQuest >= 0 ? _steps : 0; }
	}
	public int stepNow
	{
		// Reads progress from the quest digest every time, not from a stored value.
		get { return _currentQuest >= 0 ? this.getQuest().stepCurrent : 0; }
	}
	public RouteStepType getStepType(int idx)
	{
		if ( _stepType == null ){
			return RouteStepType.None;
		}
		// idx must be in the range 0 to steps - 1.
		DebugUtils.Assert((0 <= idx && idx < _stepType.Length), "Index out of range");
		return _stepType [idx];
	}

	/// <summary>
	/// Builds the step table: one step per chapter, plus one per route treasure. A treasure is
	/// placed right after the chapter whose 0-based index equals its pre value. A chapter value of
	/// 0 becomes a Chapter step, and any other value becomes a Battle step.
	/// </summary>
	public void applyQuestInfo(int nextQuestID)
	{
		_currentQuest = nextQuestID;
		QuestDigest q = DataManager.quest.getDigestProgress(_currentQuest);

		// If no digest is found, _steps becomes 0, but any older _stepType array is kept.
		_steps = 0;
		if (q != null) {
			_steps += q.chapter_list.Length;
			if (q.route_treasure != null)
				_steps += q.route_treasure.Length;
			DebugUtils.Assert((_steps > 0), "ルート上にクエスト/宝が何もないですよ ID:" + q.quest_id);

			int chp = 0;
			int tre = 0;

			_stepType = new RouteStepType[_steps];
			for (int i= 0; i < _steps; i++) {
				// Example: chapter_list [0, 5] with one treasure at pre 0 gives steps = 3 and the
				// layout Chapter, Treasure, Battle.
				_stepType [i]   = q.chapter_list [chp] == 0 ? RouteStepType.Chapter : RouteStepType.Battle;
				if (q.route_treasure != null && q.route_treasure.Length > tre) {
					if (chp == q.route_treasure [tre].pre) {
						// The extra ++i fills the next slot with the treasure and skips it on the
						// next pass.
						_stepType [++i] = RouteStepType.Treasure;
						++tre;
					}
				}
				++chp;
			}
		}
	}
	public QuestDigest getQuest()
	{
		return DataManager.quest.getDigestProgress(_currentQuest);
	}
	public void setQuest( int questID )
	{
		// Unknown quest ids are ignored. Otherwise the route keeps at most one quest, chosen by
		// type priority and id.
		QuestDigest newDigest = DataManager.quest.findDigest(questID);
		if( newDigest != null )
		{
			if( _currentQuest >= 0 )
			{
				QuestDigest nowDigest = DataManager.quest.findDigest( _currentQuest );
				if( nowDigest.type == newDigest.type )
				{
					// Same type: the smaller id is kept. With current 120 and new 130, nothing
					// changes; with current 130 and new 120, 120 is applied.
					questID = ( nowDigest.quest_id < newDigest.quest_id ) ? nowDigest.quest_id : newDigest.quest_id;	// IDは大きい方が次クエスト
					if( _currentQuest == questID ) {
						return;
					}
				}
				else if( newDigest.type == QuestType.Main )
				{
					// The types differ here, so nowDigest is never Main at this point, and the new
					// main quest is the one applied.
					questID = ( nowDigest.type == QuestType.Main ) ? nowDigest.quest_id : newDigest.quest_id;		// メインはメイン優先で上書き
					if( _currentQuest == questID ) {
						return;
					}
				}
				else if( nowDigest.type == QuestType.Main )
				{
					// A main quest already on the route is never replaced by a quest of another
					// type.
					return;
				}
			}
			// Also reached when nothing was set before, or when the two quests are of different
			// non-main types.
			applyQuestInfo( questID );
		}
	}
	
	public void debugInfo()
	{
	}
}

public class daWorldInfo
{
	public int id;
	public string name;
	public string text;
};

public class daCharaPlace
{
	public int id;
	public string name;
}

public class daPlaceBGInfo
{
	public int id;
	public int x;
	public int y;
	public int ofs_x;
	public int ofs_y;
};

/// <summary>
/// A panel on an area map: its position, enable flag and the ids of quests placed on it.
/// </summary>
public class daPlaceInfo
{
	public int		areaId	= 0;
	public int		placeId	= 0;

	public string	name;
	public bool		enable	= false;
	public int		icon	= 0;
	public float	x		= 0.0f;
	public float	y		= 0.0f;
	public int		gacha	= 0;

	public int		bg		= 0;
	public int		battleBg;

	/// <summary>
	/// Quest ids added through addQuest. Duplicates are kept and counted more than once.
	/// </summary>
	private List<int> _current;

	public daPlaceInfo()
	{
		_current = new List<int>();
	}

	/*
		INT count event info.
	 */
	public int events
	{
		get { return _current == null ? 0 : _current.Count; }
	}

	/*
		INT count new event info.
	 */
	public int notifications
	{
		get{
			if ( _current == null ){
				return 0;
			}
			int num = 0;
			foreach( int q in _current ){
				// Ids with no digest are skipped rather than counted.
				QuestDigest digest = DataManager.quest.findDigest(q);
				if ( digest != null ){
					if ( digest.type == QuestType.Campaign ||
						 digest.type == QuestType.Main ||
						 digest.type == QuestType.Side ){
						++num;
					}
				}
			}
			return num;
		}
	}

	public daPlaceBGInfo getBGInfo()
	{
		return DataManager.map.getBgInfo(bg);
	}

	public UnityEngine.Vector3 getPos()
	{
		return new UnityEngine.Vector3(x, y, 1.0f);
	}
	
	public QuestDigest[] getQuests()
	{
		// Starts with the placed quests that can run at the current time, then adds meet quests
		// for this area and place.
		List<int> psQuestList = new List<int>();

		foreach(int q in _current)
		{
			QuestDigest qDigest = DataManager.quest.getDigestProgress(q);

			// Every placed id must resolve to a progress digest.
			if(qDigest.isTimeExecutable)
			{
				psQuestList.Add (q);
			}
		}

        List<int> meetQuestList = DataManager.quest.getMeetQuestList (areaId, placeId);
        if(meetQuestList != null)
        {
            foreach( int meetQuestId in meetQuestList )
            {
                if( psQuestList.Contains(meetQuestId) == false )
                {
                    EpisodeDesc meetQuestEpisodeDesc = DataManager.episode.getEpisodeDesc( meetQuestId );
                    // A meet quest is added only if it is not already listed and the player does
                    // not own the card with its episode id.
                    if( DataManager.user.player.IsOwnedCard( meetQuestEpisodeDesc.id ) == false )
                    {
                        psQuestList.Add( meetQuestId );
                    }
                }
			}
		}

        int refleshQuestCnt = psQuestList.Count;
		if (refleshQuestCnt > 0) {
			QuestDigest[] refreshQuestDigests = new QuestDigest[refleshQuestCnt];
			for(int i = 0; i < refleshQuestCnt; i++) {
				refreshQuestDigests[i] = DataManager.quest.getDigestProgress(psQuestList[i]);
			}

			return refreshQuestDigests;
		}
		// Returns null rather than an empty array when no quest qualifies.
		return null;
	}

	//	クエスト情報をリセット
	public void clearQuestCurrent()
	{
		_current.Clear();
	}
	
	public void addQuest(int questID)
	{
		_current.Add(questID);
	}
	
	public void debugInfo()
	{
	}
}

/// <summary>
/// A map area: its places and routes, the level and time gate in isCapped, and counts summed over
/// its children.
/// </summary>
public class daAreaInfo {
	public int		areaId	= 0;
	public string	name;
	public int		sx		= 0;
	public int		sy		= 0;
	public string	tex;
	public bool		enable	= false;

	public List<daPlaceInfo>	places = new List<daPlaceInfo>();
	public List<daRouteInfo>	routes = new List<daRouteInfo>();

	public int		rank	=  0;
	public int		open;

	public int		worldId = 0;
	public int		xpos    = 0;
	public int		ypos    = 0;
	public int		icon    = 0;
	public int		chara   = 0;

	//	地域が開いているかどうか
	public bool isCapped
	{
		get{
			// Capped while the player's level is below rank.
			if ( DataManager.user.player.lv < rank ){
				return true;
			}
			// A negative open time keeps the area capped forever. Otherwise it opens once server
			// time reaches open.
			if( open < 0 || open > DataManager.getServerTime() ){
				return true;
			}
			return false;
		}
	}

	/*
		INT count event info.
	*/
	public int events
	{
		get{	
			int count = 0;
			// Adds up place events (their quest counts) and route events (0 or 1 each).
			foreach( daPlaceInfo place in places ){
				count += place.events;
			}
			foreach( daRouteInfo route in routes ){
				count += route.events;
			}
			return count;
		}
	}
	
	/*
		INT count new event info.
	*/
	public int notifications
	{
		get{
			int count = 0;
			foreach( daPlaceInfo place in places ){
				count += place.notifications;
			}
			foreach( daRouteInfo route in routes ){
				count += route.notifications;
			}
			return count;
		}
	}

	public void clearQuestCurrent()
	{
		// Resets the quest state of every place and route in this area.
		foreach(daPlaceInfo i in places)
			i.clearQuestCurrent();
		foreach(daRouteInfo i in routes)
			i.clearQuestCurrent();
	}
	
	public bool isExistPlace( int placeId ){
		return( getPlace( placeId ) != null );
	}
	
	//	パネル情報を取得
	public daPlaceInfo getPlace(int placeId)
	{
		foreach(daPlaceInfo p in places)
		{
			if(p.placeId == placeId)
				return p;
		}
		return null;
	}
	
	public UnityEngine.Vector3 getLandmarkPos(int placeId)
	{
		daPlaceInfo pi = this.getPlace(placeId);
		if(pi != null)
			return pi.getPos();
		return UnityEngine.Vector3.zero;
	}

	public daRouteInfo getRoute( int from, int to )
	{
		// Routes have no direction: a route stored as 3 to 7 is also found for 7 to 3.
		foreach( daRouteInfo route in routes )
		{
			if( route.from == from && route.to == to )
				return route;
			if( route.from == to && route.to == from )
				return route;
		}
		
		return null;
	}
	
	public void debugInfo()
	{
	}
}

/// <summary>
/// Holds all map master data and reaches areas, backgrounds, worlds and character places through
/// linear-search getters.
/// </summary>
public class daMap
{	
	/// <summary>面エリア基本情報</summary>
	private daAreaInfo[]		_areas		 = null;
	/// <summary>各パネル背景情報</summary>
	private daPlaceBGInfo[]		_placeBG	 = null;
	/// <summary>世界情報</summary>
	private daWorldInfo[]		_worlds		 = null;
	/// <summary>
	/// Character place ids and names. getCharaPlaceName returns an empty string for an unknown id.
	/// </summary>
	private daCharaPlace[]		_charaPlace	 = null;

	/// <summary>ルートの宝を取ったとき、その中身の情報</summary>
	public ItemDetail lastRouteTreasure = null;

	//	クリア
	public void clear()
	{
		_areas		 = null;
		_placeBG	 = null;
		_worlds		 = null;
		_charaPlace	 = null;
		lastRouteTreasure = null;
	}

	//	進行状況をクリア
	public void ClearProgress()
	{
		// Needs createAreaInfo to have run. Only the enable flags and quest assignments are reset;
		// the master data stays.
		foreach( daAreaInfo area in _areas ) {
			area.enable = false;
			foreach( daPlaceInfo pi in area.places ) {
				pi.enable = false;
			}
		}
		this.clearQuestCurrent();
	}

	//	エリア一覧
	public daAreaInfo[] getAreas()
	{
		return this._areas;
	}

	public daWorldInfo[] getWorlds()
	{
		return this._worlds;
	}
	
	public daWorldInfo getWorldInfo(int worldId)
	{
		if ( _worlds != null ){
			for(int i = 0 ; i < _worlds.Length ; ++i ){
				if ( _worlds[i].id == worldId ){
					return _worlds[i];
				}
			}
		}
		return null;
	}
	
	public daCharaPlace[] getCharaPlaceList()
	{
		return this._charaPlace;
	}
	
	public string getCharaPlaceName( int id )
	{
		if ( _charaPlace != null ){
			for(int i = 0 ; i < _charaPlace.Length ; ++i ){
				if ( _charaPlace[i].id == id ){
					return _charaPlace[i].name;
				}
			}
		}
		return string.Empty;
	}

	//	エリア数
	public int areas
	{
		// Needs areas to be loaded; unlike getAreaInfo, this does not check for null.
		get { return getAreas().Length; }
	}

	//	指定エリア情報取得
	public daAreaInfo getAreaInfo(int idArea)
	{
		if ( _areas != null ){
			foreach( daAreaInfo a in _areas) {
				if( a.areaId == idArea ) {
					return a;
				}
			}
		}
		return null;
	}

	public daPlaceBGInfo getBgInfo(int bgID)
	{
		if ( _placeBG != null ){
			foreach( daPlaceBGInfo i in _placeBG) {
				if( i.id == bgID ) {
					return i;
				}
			}
		}
		return null;
	}

	// worldinfo読み込み
	public void createAreaInfo(Dictionary<string, object> worldinfo)
	{
		// Each of the six keys is read as a list. These are the JSON tables the map is built from.
		List<object> t_area			= worldinfo["area"] as List<object>;
		List<object> t_place		= worldinfo["place"] as List<object>;
		List<object> t_route		= worldinfo["route"] as List<object>;
		List<object> t_placebg		= worldinfo["place_bg"] as List<object>;
		List<object> t_worlds		= worldinfo["world"] as List<object>;
		List<object> t_charaplace	= worldinfo["chara_place"] as List<object>;

		_areas = Json.ToObjectArray2<daAreaInfo>(t_area);
		daPlaceInfo[] placeInfo = Json.ToObjectArray2<daPlaceInfo>(t_place);
		daRouteInfo[] routeInfo = Json.ToObjectArray2<daRouteInfo>(t_route);

		// Places and routes are appended to the lists their areas already hold, matched by areaId.
		// Entries with no matching area are dropped.
		foreach (daAreaInfo a in _areas)
		{
			foreach (daPlaceInfo p in placeInfo)
			{
				if (a.areaId == p.areaId)
					a.places.Add(p);
			}

			foreach (daRouteInfo r in routeInfo)
			{
				if (a.areaId == r.areaId)
					a.routes.Add(r);
			}
		}
		// パネル背景情報
		if ( t_placebg.Count > 0 )		this._placeBG	 = Json.ToObjectArray2<daPlaceBGInfo>(t_placebg);
		// 世界情報
		if ( t_worlds.Count > 0 )	this._worlds  = Json.ToObjectArray2<daWorldInfo>(t_worlds);
		// As with place_bg and world, an empty table leaves the earlier array unchanged instead of
		// clearing it.
		if ( t_charaplace.Count > 0 )	this._charaPlace  = Json.ToObjectArray2<daCharaPlace>(t_charaplace);
	}

	//	クエスト情報をクリア
	public void clearQuestCurrent()
	{
		// Passes the reset down through areas to every place and route.
		foreach(daAreaInfo i in _areas)
			i.clearQuestCurrent();
	}

	// エリア情報の更新
	public void updatePlaceFlag(List<object> places) {
		if(_areas == null) {
			DebugUtils.LogError("daMap.updatePlaceFlag / Area情報がありません");
			return;
		}
		// One progress entry per area: the area id and the ids of its enabled places.
		PlaceCurrent[] currents = Json.ToObjectArray2<PlaceCurrent>(places);

		foreach(daAreaInfo area in _areas)
		{
			// どのJSONがどのエリアか分からないのでサーチする
			int currentIndex = -1;
			// If several entries share an area id, the last one found is used.
			for(int i = 0 ; i < currents.Length ; ++i) {
				if(currents[i].area_id == area.areaId) {
					currentIndex = i;
				}
			}
			if(currentIndex >= 0 && currentIndex < currents.Length) {
				if(currents[currentIndex] != null) {
					// 該当エリアの全敗地フラグをON/OFF
					area.enable = (currents[currentIndex].place_id.Length > 0);

					// 該当エリア内のパネルフラグをON/OFF
					foreach(daPlaceInfo placeInfo in area.places)
					{
						// Only places that are not yet enabled are updated, so this call switches
						// places on and never off. The area flag, by contrast, is set outright
						// from whether the entry lists any place.
						if(placeInfo.enable == false) {
							placeInfo.enable = (currentIndex >= 0 && currents[currentIndex].place_id.Contains(placeInfo.placeId));
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Progress row read from JSON: an area id and its enabled place ids.
	/// </summary>
	private class PlaceCurrent {
		public int area_id;
		public int[] place_id;
		public PlaceCurrent() {
			area_id = 0;
			place_id = null;
		}
	}
}
