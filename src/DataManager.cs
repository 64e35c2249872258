/*
 * Holds one shared instance of the game's data, created once by CreateInstance, which fills every
 * data accessor object and puts a DataAccessor component on a scene-independent GameObject. The
 * static properties all read through that single instance, so none of them can be used before
 * CreateInstance has run. The class also keeps a device identifier that arrives asynchronously
 * from a native plugin, stores master data version numbers in PlayerPrefs, and tracks the offset
 * between local and server clocks. Time helpers turn Unix seconds into dates shifted nine hours
 * ahead, relative-time phrases and duration text, and two loaders rebuild the tips and story data
 * from JSON text assets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/**
 * @class DataManager
 * @ingroup DataManager
 * @brief ゲームで使用するデータを管理するクラスです.
 * 
 * シングルトンとして働き、サーバーやファイルから持ってきたデータを保持します。
 * 参照したいデータに応じて、accessor(DataAccessor)やclientData(ClientData)を呼び出してください
 */


public class DataManager : ScriptableObject
{

	/// <summary>
	/// The single instance; every static accessor and setter below dereferences it, so each one
	/// needs CreateInstance to have run first.
	/// </summary>
	private static DataManager _inst = null;
	/// <summary>
	/// Carries the DataAccessor component and is marked DontDestroyOnLoad, so the component
	/// outlives scene changes.
	/// </summary>
	private static GameObject _accessorObj = null;

	private DataAccessor _accessorInst = null;
	private ClientData _clientData = null;
	private daSession _session = null;
	private daConfig _config = null;
	private daUser _user = null;
	private daFile _file = null;
	private daBattle _battle = null;
	private daCharacter _chara = null;
	private daWeapon _weapon = null;
	private daItem _item = null;
	private daSkill _skill = null;
	private daEpisode _episode = null;
	private daMap _map = null;
	private daQuest _quest = null;
	private daRaid _raid = null;
	private daCover _cover = null;
	private daConquest _conquest = null;
	private daTotalWar _totalWar = null;
	private daSearchMaterial _search = null;
	private daGameInfo _gameinfo = null;
	private daShopItem _shop = null;
	private daBookMaster _booklist = null;
	private daCharaMotion _motionlist = null;
	private daMission _missionlist = null;
	private daBattleInfo _battleinfo = null;
	private daVarious _various = null;
	private FileConfig _fileConfig = null;
	private daBattleBossParameter _bossParameter = null;
	private daSupporterAbility _superterAbility = null;
	private daHome _home = null;
	private daCasino _casino = null;
	private daTips _tips = null;
	private daReward _reward = null;
	private daWeaponRecipe _weaponRecipe = null;
	private daRecord _record = null;
	private daNavigation _navigation = null;
	private daStory _story = null;
	private daAlchemy _alchemy = null;
	private daAlchemyEvent _alchemyEvent = null;
	private daTeacher _teacher = null;
	private daCollabo _collabo = null;
	private daEventBadge _eventBadge = null;
	private daUzu _uzu = null;
	private sBattleBGM[] _BattleBGMTable = null;

	/// <summary>
	/// Local Unix seconds minus server Unix seconds; server time is derived by subtracting this
	/// from the local clock.
	/// </summary>
	private int _serverTimeDiff = 0;
	/// <summary>
	/// Filled only by the callbacks in InitUUID and IssueUUID, so it stays null until the native
	/// plugin answers.
	/// </summary>
	static string UUID = null;
	static bool EnableUUID = false;
	/// <summary>
	/// Only stored and returned here; nothing else in this class reads it.
	/// </summary>
	private static int _day_offset = 0;

	public static readonly System.DateTime unixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	/**
	* @brief データ取得関数
	*/
	public static DataAccessor accessor {
		get {
			return _inst._accessorInst;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static ClientData clientData {
		get {
			return _inst._clientData;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daConfig config {
		get {
			return _inst._config;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daUser user {
		get {
			return _inst._user;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daFile file {
	    get {
	        return _inst._file;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daSession session {
		get {
			return _inst._session;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daBattle battle {
	    get {
		
			return _inst._battle;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daGameInfo gameinfo {
		 get {
			return _inst._gameinfo;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daCharacter chara {
		get {
			return _inst._chara;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daWeapon weapon {
		get {
			return _inst._weapon;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daSkill skill {
		get {
			return _inst._skill;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daMap map {
		get {
			return _inst._map;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daEpisode episode {
	    get {
	        return _inst._episode;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daQuest quest {
		get {
			return _inst._quest;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daItem item {
	    get {
	        return _inst._item;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daRaid raid {
	    get {
	        return _inst._raid;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daCover cover {
	    get {
	        return _inst._cover;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daConquest conquest {
		get {
			return _inst._conquest;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daTotalWar totalwar {
	    get {
	        return _inst._totalWar;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daSearchMaterial search {
	    get {
	        return _inst._search;
	    }
	}
	/**
	* @brief データ取得関数
	*/
	public static daShopItem shop {
		get {
			return _inst._shop;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daBookMaster booklist {
		get {
			return _inst._booklist;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daCharaMotion motionlist {
		get {
			return _inst._motionlist;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daMission missionlist {
		get {
			return _inst._missionlist;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daBattleInfo battleinfo {
		get {
			return _inst._battleinfo;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daCasino casino {
		get {
			return _inst._casino;
		}
	}
	/**
	* @brief データ取得関数
	*/
	public static daHome home {
		get { return _inst._home; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daVarious various {
		get { return _inst._various; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daReward reward {
		get { return _inst._reward; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daWeaponRecipe weaponRecipe {
		get { return _inst._weaponRecipe; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daRecord record {
		get { return _inst._record; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daNavigation navigation {
		get { return _inst._navigation; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daStory story {
		get { return _inst._story; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daAlchemy alchemy {
		get { return _inst._alchemy; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daAlchemyEvent alchemyEvent {
		get { return _inst._alchemyEvent; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daTeacher teacher {
		get { return _inst._teacher; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daCollabo collabo {
		get { return _inst._collabo; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daEventBadge eventBadge {
		get { return _inst._eventBadge; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daUzu Uzu {
		get { return _inst._uzu; }
	}
	/**
	* @brief データ取得関数
	*/
	public static FileConfig fileConfig {
		get { return _inst._fileConfig; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daBattleBossParameter bossparameter {
		get { return _inst._bossParameter; }
	}
	/**
	* @brief データ取得関数
	*/
	public static daSupporterAbility superterAbility {
		get { return _inst._superterAbility; }
	}

	/**
	 * @brief データ取得関数
	 */
	public static daTips tips {
		get {
			return _inst._tips;
		}
	}

	/// <summary>
	/// Returns whatever array setBattleBGMTable last stored, or null if it has never been called.
	/// </summary>
	public static sBattleBGM[] battlebgmtable {
		get { return _inst._BattleBGMTable; }
	}

	/**
	 * @brief 時間オフセットをセットする
	 */
	public static void SetDayOffset(int param) {
		_day_offset = param;
	}

	/** 
	 * @brief 時間オフセットを取得する
	 */
	public static int GetDayOffset() {
		return _day_offset;
	}

	/**
	 * @brief バトルBGMテーブルをセットする
	 */
	public static void setBattleBGMTable(sBattleBGM[] table) {
		// Stores the caller's array reference rather than a copy.
		_inst._BattleBGMTable = table;
	}

	/// <summary>
	/// The check short-circuits, so a null gameinfo.version yields false instead of reaching
	/// worldinfo; only the worldinfo entry is compared with the stored version.
	/// </summary>
	public static bool MasterDataVersionValid {
		get {
			bool result = (
				gameinfo.version != null && 
				gameinfo.version.worldinfo == GetLocalMasterVersion("worldinfo")
			);

			return result;
		}
	}

	public static int GetLocalMasterVersion(string key)
	{
		// The key gets the prefix MST, so "worldinfo" is saved as "MSTworldinfo"; a key that has
		// never been saved reads as 0.
		return PlayerPrefs.GetInt("MST" + key, 0);
	}

	public static void SetLocalMasterVersion(string key, int version)
	{
		PlayerPrefs.SetInt("MST" + key, version);
	}

	/// <summary>
	/// Asks the native plugin for an existing identifier without creating one; the answer arrives
	/// later in the callback, so IsEnableUUID reports false until then.
	/// </summary>
	public static void InitUUID()
	{
		EnableUUID = false;
		NativePlugin.GetUUID( // UUIDを取得する
			false,
			(bool result, string ret_id) =>
		{
			if (result == true) { // 取得できたときはUUIDをセットする
				UUID = ret_id;
				SmartBeat.SmartBeat.addExtraData("UUID", UUID);
				SmartBeat.SmartBeat.addExtraData("NoahID", ApolloUtil.NoahID);
				EnableUUID = result;
				NativePlugin.SetUuid(UUID);
			} else { // 一旦UUIDが取得できなくても発行まではしない。エラーを表示してリトライしてもらう
				// The plugin reports maintenance by returning the text MAINTENANCE in place of an
				// identifier, and that picks the maintenance message over the connection message.
				string errmsg = (ret_id == "MAINTENANCE") ? "ただ今メンテナンス中です" :
					"インターネットに接続できませんでした。\n通信環境の良いところでリトライしてください。";
				SequenceManager.SetErrorWindow(
					(bool res) =>
					{
						// Retrying runs the whole lookup again, so the error window keeps
						// reappearing until a lookup succeeds.
						DataManager.InitUUID();
					}, errmsg, "リトライ", null
					);
			}
		});
	}

	/// <summary>
	/// Unlike InitUUID, this passes true so the plugin creates an identifier when none exists, and
	/// it stores the returned value even when result is false, showing no error window.
	/// </summary>
	public static void IssueUUID()
	{
		EnableUUID = false;
		NativePlugin.GetUUID( // UUIDを取得する 無ければ発行する
			true,
			(bool result, string ret_id) =>	{
				UUID = ret_id;
				EnableUUID = result;
			});
	}


	public static string GetUUID()
	{
		return UUID;
	}

	public static Boolean IsEnableUUID()
	{
		return EnableUUID;
	}

	public DataManager() {
		// ScriptableObject.CreateInstance runs this constructor, so clientData is ready before
		// CreateInstance builds the other accessors.
		_clientData = new ClientData ();
	}

	/**
	 * @brief
	 * シングルトンクラスのため、最初にシーンとは別に
	 * グローバルな領域に作る。
	 * 必ず一度呼ぶこと
	 */
	public static void CreateInstance() {
		// Unity's bool conversion is false both for null and for a destroyed object, so a second
		// call returns at once while the instance is alive.
		if (_inst)
			return;

		_inst = ScriptableObject.CreateInstance<DataManager>();

		// Loaded before InitUUID starts the asynchronous identifier lookup.
		_inst._fileConfig = new FileConfig("server.ini");
		InitUUID();

		/// 詳細はアクセサクラスのコメント参照
		_inst._session = new daSession();
		_inst._config = new daConfig();
		_inst._file = new daFile();
		_inst._user = new daUser ();
		_inst._map = new daMap();
		_inst._quest = new daQuest ();
		_inst._battle = new daBattle();
		_inst._chara = new daCharacter ();
		_inst._weapon = new daWeapon();
		_inst._item = new daItem();
		_inst._skill = new daSkill();
		_inst._episode = new daEpisode();
		_inst._gameinfo = new daGameInfo();
		_inst._raid = new daRaid();
		_inst._cover = new daCover();
		_inst._conquest = new daConquest();
		_inst._totalWar = new daTotalWar();
		_inst._search = new daSearchMaterial();
		_inst._shop = new daShopItem();
		_inst._booklist = new daBookMaster();
		_inst._motionlist = new daCharaMotion();
		_inst._bossParameter = new daBattleBossParameter();
		_inst._missionlist = new daMission();
		_inst._battleinfo = new daBattleInfo();
		_inst._various = new daVarious();
		_inst._superterAbility = new daSupporterAbility();
		_inst._home = new daHome();
		_inst._casino = new daCasino();
		_inst._tips = new daTips();
		_inst._reward = new daReward();
		_inst._weaponRecipe = new daWeaponRecipe();
		_inst._record = new daRecord();
		_inst._navigation = new daNavigation();
		_inst._story = new daStory();
		_inst._alchemy = new daAlchemy();
		_inst._alchemyEvent = new daAlchemyEvent();
		_inst._teacher = new daTeacher();
		_inst._collabo = new daCollabo();
		_inst._eventBadge = new daEventBadge();
		_inst._uzu = new daUzu();

		_inst._serverTimeDiff = 0;

		_accessorObj = new GameObject();
		_accessorObj.name = "DataManager Accessor";
		_accessorObj.isStatic = true;

		// The accessor depends on this GameObject; a failed AddComponent leaves the field null and
		// only raises a debug assertion.
		_inst._accessorInst = _accessorObj.AddComponent<DataAccessor>();
		if (_inst._accessorInst == null) {
			DebugUtils.Assert(false, "DataAccessor Instanciate Failed!!");
		}


		UnityEngine.Object.DontDestroyOnLoad(_accessorObj);			// シーンを遷移しても破棄しないようにする

	}

	/**
	 * @brief 強制クリア.
	 *
	 */
	public static void ClearAll() {
		// Clears only the teacher data; every other accessor keeps its contents.
		_inst._teacher.ClearAll();
	}

	/// <summary>
	/// Resets progress on nine accessors: user, map, battle, quest, raid, cover, conquest, total
	/// war and missions.
	/// </summary>
	public static void ClearProgress() {
		_inst._user.ClearProgress();
		_inst._map.ClearProgress ();
		_inst._battle.ClearProgress();
		_inst._quest.ClearProgress();
		_inst._raid.ClearProgress();
		_inst._cover.ClearProgress();
		_inst._conquest.ClearProgress();
		_inst._totalWar.ClearProgress();
		_inst._missionlist.ClearProgress();
	}

	/* サーバー時間取得
	 * @brief サーバー時間取得
	 * @return サーバー時間
	 */
	public static int getServerTime() {
		// For example, with a local clock of 1005 and a cached difference of 10, the server time
		// is 995.
		return getUnixTime() - _inst._serverTimeDiff;
	}
	
	/* サーバー時間取得（ms)
	 * @brief サーバー時間取得（ms)
	 * @return サーバー時間(ms)
	 */
	public static long getServerTimeMsec() {
		// The difference is widened to long before it is multiplied by 1000, so the product cannot
		// overflow int.
		return getUnixTimeMsec() - (long)_inst._serverTimeDiff * 1000L;
	}
	
	/* サーバー時間差取得
	 * @brief サーバー時間差取得
	 * @return サーバー時間差
	 */
	public static int getServerTimeDiff() {
		return _inst._serverTimeDiff;
	}

	/*!
	 * @brief
	 * サーバー時間の差をキャッシュしておく
	 *
	 * @param svrTime サーバーから取得した時間
	 * @return キャッシュした差
	 */
	public static int setServerTime(int svrTime) {
		// A zero from the server is replaced with the local time, which makes the difference 0 so
		// the local clock is used unchanged.
		if (svrTime == 0) {
			svrTime = getUnixTime();
		}
		// Local 1000 and server 990 give a difference of 10; a server clock ahead of the device
		// gives a negative difference.
		_inst._serverTimeDiff = getUnixTime() - svrTime;
		return _inst._serverTimeDiff;
	}

	/*!
	 * @brief
	 * UnixTime形式の時間を返す
	 *
	 * @return
	 */
	public static int getUnixTime() {
		System.TimeSpan timespan = System.DateTime.UtcNow - unixEpoch;
		// The seconds are truncated to int, so the result holds only while the current time fits
		// in a signed 32-bit value.
		return (int)timespan.TotalSeconds;
	}

	/*!
	 * @brief
	 * UnixTime形式の時間を返す(ms)
	 *
	 * @return
	 */
	public static long getUnixTimeMsec() {
		System.TimeSpan timespan = System.DateTime.UtcNow - unixEpoch;
		return (long)timespan.TotalMilliseconds;
	}

	/*!
	 * @brief
	 * udixTimeで受け取る
	 *
	 * @param dt UnixTime
	 * @return
	 */
	public static int getUnixTime(System.DateTime dt) {
		System.TimeSpan timespan = dt - unixEpoch;
		return (int)timespan.TotalSeconds;
	}

	/*!
	 * @brief
	 * UnixTimeを日本時間のDateTimeにして返す
	 *
	 * @param unixTime
	 * @return
	 */
	public static System.DateTime getDateTime(int unixTime) {
		// Seconds become ticks at 10,000,000 per second, and a fixed 9 hours (32400 seconds) is
		// added with no daylight saving; unixTime 0 gives 1970/01/01 09:00. The resulting DateTime
		// has Unspecified kind.
		DateTime dt = new System.DateTime ((((long)unixTime + 3600 * 9) * 10000000L) + unixEpoch.Ticks);
		return dt;
	}

	/// <summary>
	/// The text is zero-padded as year/month/day hour:minute, such as 1970/01/01 09:00, with :ss
	/// added only when showSecond is true.
	/// </summary>
	public static string getTimeString(int unixTime, bool showSecond) {
		DateTime dt = getDateTime (unixTime);
		string timeString = string.Format ("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}",
			                    dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
		if (showSecond) {
			timeString += string.Format (":{0:D2}", dt.Second);
		}
		return timeString;
	}

	/* 時刻差を求める
	 * @brief 時刻差を求める
	 * @param unixTime int 対象の時刻
	 * @return string 表記名
	 */
	public static string getDiffTime(int unixTime, bool isFuture) {
		int diff;
		// A positive diff means unixTime is in the past, and a negative diff means it is still
		// ahead of server time.
		diff = getServerTime() - unixTime;
 		// 普通の差は切り捨てで出るので、境界を数える。念のため未来は切り上げ
		if (diff < 0) diff -= 60;
		
		string backward;
		// For 125 seconds past, diffM is 2, giving 2分前; for 125 seconds ahead, diff is -125 and
		// then -185, so diffM is 3, giving あと3分.
		int diffM = Mathf.Abs(diff) / 60;
		// Days are used only above 1440 minutes, so exactly 1440 minutes is still shown as 24時間.
		if (diffM > 1440) {
			    backward = diffM / 1440 + "日";
		} else if (diffM >= 60) {
			    backward = diffM / 60 + "時間";
		} else {
        	backward = diffM + "分";
		}

		// A past time asked for as a future one reads あとわずか, and a future time asked for as a past
		// one reads たった今.
		if (diff >= 0) {
			if (isFuture) {
				return "あとわずか";
			} else {
				    return backward + "前";
			}
		} else {
			if (isFuture) {
			    	return "あと" + backward;
			} else {
				return "たった今";
			}
		}
	}

	/*!
	 * 秒数をテキストで表現する（日付つき）
	 *
	 * @param second 秒数
	 * @return テキスト
	 */
	public static string getTimeText(int second) {
		// An empty string comes back for 0 or negative input.
		string str = string.Empty;

		// 日
		int oneday = 24 * 60 * 60;
		// The comparisons are strict, so a value exactly equal to a unit drops to the next smaller
		// unit: 3600 gives 60分, and 60 gives 60秒.
		if (second > oneday) {
			str = str + (second / oneday).ToString() + "日";
			second = second % oneday;
		}

		// 時間
		int onehour = 60 * 60;
		if (second > onehour) {
			str = str + (second / onehour).ToString() + "時間";
			second = second % onehour;
		}

		// 分
		int onemin = 60;
		if (second > onemin) {
			str = str + (second / onemin).ToString() + "分";
			second = second % onemin;
		}

		// 秒
		if (second > 0) {
			str = str + (second).ToString() + "秒";
		}

		return str;
	}

	/*!
	 * 秒数をテキストで表現する（日付つき）
	 *
	 * @param second 秒数
	 * @return テキスト
	 */
	public static string getTimeText2(int second) {
		// Same layout as getTimeText but uses inclusive comparisons, so 3600 gives 1時間 and 3661
		// gives 1時間1分1秒; parts equal to zero are left out.
		string str = string.Empty;

		// 日
		int oneday = 24 * 60 * 60;
		if (second >= oneday) {
			str = str + (second / oneday).ToString() + "日";
			second = second % oneday;
		}

		// 時間
		int onehour = 60 * 60;
		if (second >= onehour) {
			str = str + (second / onehour).ToString() + "時間";
			second = second % onehour;
		}

		// 分
		int onemin = 60;
		if (second >= onemin) {
			str = str + (second / onemin).ToString() + "分";
			second = second % onemin;
		}

		// 秒
		if (second > 0) {
			str = str + (second).ToString() + "秒";
		}

		return str;
	}

	public static void loadTipsData(TextAsset tipsText) {
		// A missing asset returns before the tips are cleared, so the tips loaded earlier stay in
		// place.
		if (tipsText == null) {
			return;
		}

		string js = System.Text.Encoding.UTF8.GetString (tipsText.bytes);
		// The bytes are decoded as UTF-8 and parsed with MiniJSON; the top level has to be a JSON
		// object with a tips entry.
		Dictionary<string, object> data = MiniJSON.Json.Deserialize (js) as Dictionary<string, object>;
		// Clearing first means the new list replaces the old entries instead of being added to
		// them.
		DataManager.tips.clear();
		DataManager.tips.FromObject (data ["tips"]);
	}

	public static void loadStoryData(TextAsset text) {
		if (text == null) {
			return;
		}

		// Decoded the same way as the tips, but the whole parsed object is passed to the story
		// data rather than one entry.
		string js = System.Text.Encoding.UTF8.GetString (text.bytes);
		Dictionary<string, object> data = MiniJSON.Json.Deserialize (js) as Dictionary<string, object>;
		// The existing story data is cleared before the new object is applied.
		DataManager.story.clear();
		DataManager.story.ToObject(data);
	}
}
