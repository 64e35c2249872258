/*
 * Holds one quest's summary data and answers questions about it: how far the player has
 * progressed, whether the quest is complete, whether it is inside its time window, and which
 * helper characters join it. InitializeData fills the fields from a dictionary produced by
 * MiniJSON, and DeepCopy builds a second instance from an existing one. The progress and helper
 * members all read chapter_step, chapter_cnt and chapter_list through stepCurrent and
 * currentChapterIdx. Because currentChapterIdx indexes chapter_list, chapter_list must be loaded
 * before these members are read while chapter_step is below chapter_cnt. QuestCurrent is the
 * player's progress record for a quest; isLastChapter obtains it from
 * DataManager.quest.findCurrent.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class QuestDigest
{
	/**
	「クエストダイジェストのデータ」
	
	**/
	//ゲーム用
	public string name;
	public QuestType type;
	public QuestKind kind;
	public QuestKindPrm kind_prm;
	public QuestDigestFlag flag;
	public QDAppendSkill append_skill;

	public int quest_id;
	public int area_id;
	public int place_id;
	public int stamina;
	public int chapter_cnt;
	public int chapter_step;
	public int step;
	public int difficulty;			//難易度

	public int from;
	public int to;

	public int[] chapter_list;
	public string[] relation;
	public int[]	relation_id;

	public RewardBoxData	reward_data;
	public ItemDetail		reward;			//クリア報酬

	public ItemDetail[]		eneset_treasure;//本日発見！

	public TreasureList[]	route_treasure;	//宝箱を見つけた表示用

	public string icon;
	public bool	is_infinite;

	public int			wave_cnt;
	public FixedHelperData[]	fixed_help;
	public SPGuest[]	helpers;

	public bool disable_continue;

	public bool	is_casino;
	public int  casino_coin;
	public CasinoRewardData casino_reward;

	public LimitBattleData	entry_limited;
	public int[]		bg_list;
	public int[]		field_type;
	public int			sort;

	public bool			pickup;

	public QuestDigest() {}
	/// <summary>
	/// The copy is only partly deep. All array fields not rebuilt below keep pointing at the same
	/// arrays as the source, so editing an element through either instance shows in both:
	/// chapter_list, relation, route_treasure, bg_list and field_type. Only reward,
	/// eneset_treasure, fixed_help and helpers get new objects.
	/// </summary>
	public QuestDigest	DeepCopy(){
		QuestDigest instance = new QuestDigest();
		// Basicタイプのコピー
		instance.name		= name;
		instance.type		= type;
		instance.kind		= kind;
		instance.kind_prm	= kind_prm;
		instance.flag		= flag;
		instance.append_skill=append_skill;

		instance.quest_id		= quest_id;
		instance.area_id		= area_id;
		instance.place_id		= place_id;
		instance.stamina		= stamina;
		instance.chapter_cnt	= chapter_cnt;
		instance.chapter_step	= chapter_step;
		instance.step			= step;
		instance.difficulty	= difficulty;
		instance.from			= from;
		instance.to			= to;
		instance.chapter_list	= chapter_list;

		instance.relation		= relation;

		instance.reward_data	= reward_data;

		instance.icon			= icon;
		instance.is_infinite	= is_infinite;
		instance.wave_cnt		= wave_cnt;

		instance.casino_coin	= casino_coin;
		instance.casino_reward	= casino_reward;

		instance.is_casino		= is_casino;
		instance.entry_limited	= entry_limited;

		instance.bg_list		= bg_list;
		instance.field_type		= field_type;

		instance.sort			= sort;

		instance.pickup			= pickup;

		// 複雑なデータはDeepコピーを行う
		// ItemDetail
		if( reward != null ){
			instance.reward				= new ItemDetail();
			instance.reward.treasure	= reward.treasure;
			instance.reward.type		= reward.type;
			instance.reward.id			= reward.id;
			instance.reward.val			= reward.val;
			instance.reward.isClosed	= reward.isClosed;
		}

		// Every element must be non-null, because each one is read without a check. InitializeData
		// always creates a non-null object for each entry.
		if( eneset_treasure != null ){
			instance.eneset_treasure	= new ItemDetail[eneset_treasure.Length];
			for( int i = 0 ; i < eneset_treasure.Length ; ++i ){
				instance.eneset_treasure[i] = new ItemDetail();
				instance.eneset_treasure[i].treasure  = eneset_treasure[i].treasure;
				instance.eneset_treasure[i].type	  = eneset_treasure[i].type;
				instance.eneset_treasure[i].id		  = eneset_treasure[i].id;
				instance.eneset_treasure[i].val		  = eneset_treasure[i].val;
				instance.eneset_treasure[i].isClosed  = eneset_treasure[i].isClosed;
			}
		}

		// The TreasureList array is shared with the source, not rebuilt.
		instance.route_treasure = route_treasure;

		if( fixed_help != null )
		{
			instance.fixed_help	= new FixedHelperData[fixed_help.Length];
			for( int i = 0 ; i < fixed_help.Length ; ++i )
			{
				// Null slots are kept rather than dropped, so slot i still belongs to chapter
				// index i, as currentChapterIdx expects.
				if( fixed_help[i] == null )
				{
					instance.fixed_help[i] = null;
				}
				else
				{
					instance.fixed_help[i] = new FixedHelperData();
					instance.fixed_help[i].cid	= fixed_help[i].cid;
					instance.fixed_help[i].lv	= fixed_help[i].lv;
					instance.fixed_help[i].hp	= fixed_help[i].hp;
					instance.fixed_help[i].atk	= fixed_help[i].atk;
					// skillflag starts as null and is only rebuilt, element by element, when the
					// source has one. A null array stays null in the copy.
					instance.fixed_help[i].skillflag = null;
					if( fixed_help[i].skillflag != null ){
						instance.fixed_help[i].skillflag	= new bool[fixed_help[i].skillflag.Length];
						for( int j = 0 ; j < fixed_help[i].skillflag.Length ; ++j )
						{
							instance.fixed_help[i].skillflag[j]	= fixed_help[i].skillflag[j];
						}
					}
					instance.fixed_help[i].helper_comment = fixed_help[i].helper_comment;
					instance.fixed_help[i].enable_act = fixed_help[i].enable_act;
				}
			}
		}

		if (helpers != null) {
			instance.helpers = new SPGuest[helpers.Length];
			for (int i = 0; i < helpers.Length; ++i) {
				if (helpers[i] == null) {
					instance.helpers [i] = null;
				} else {
					instance.helpers [i] = new SPGuest ();
					// Each non-null guest must have a non-null _helperData, and its entries are
					// read without null checks.
					instance.helpers[i]._helperData = new FixedHelperData[helpers[i]._helperData.Length];

					for (int j = 0; j < helpers[i]._helperData.Length; j++) {
						instance.helpers [i]._helperData [j] = new FixedHelperData ();
						instance.helpers [i]._helperData [j].cid = helpers [i]._helperData [j].cid;
						instance.helpers [i]._helperData [j].lv = helpers [i]._helperData [j].lv;
						instance.helpers [i]._helperData [j].hp = helpers [i]._helperData [j].hp;
						instance.helpers [i]._helperData [j].atk = helpers [i]._helperData [j].atk;
						instance.helpers [i]._helperData [j].skillflag = null;
						if (helpers [i]._helperData [j].skillflag != null) {
							instance.helpers [i]._helperData [j].skillflag = new bool[helpers [i]._helperData [j].skillflag.Length];
							for (int h = 0; h < helpers [i]._helperData [j].skillflag.Length; ++h) {
								instance.helpers [i]._helperData [j].skillflag [h] = helpers [i]._helperData [j].skillflag [h];
							}
						}
						instance.helpers [i]._helperData [j].helper_comment = helpers [i]._helperData [j].helper_comment;
						instance.helpers [i]._helperData [j].enable_act = helpers [i]._helperData [j].enable_act;
					}
				}
			}
		}

		instance.disable_continue = disable_continue;

		return instance;
	}

	/// <summary>
	/// Adds the number of route treasure stops to the chapter count. For example, 3 chapters and 2
	/// route_treasure entries give 5.
	/// </summary>
	public int stepMax{
		get{
			return chapter_cnt + (route_treasure!=null ? route_treasure.Length : 0);
		}
	}
	/// <summary>
	/// A negative chapter_step marks a new quest (see isNewQuest). It counts here as step 0.
	/// </summary>
	public int stepCurrent{
		get{
			return (chapter_step < 0 ? 0 : chapter_step);
		}
	}

	/// <summary>
	/// While stepCurrent is below chapter_cnt, chapter_list maps the step to a 1-based chapter
	/// number, which is converted to a 0-based index. For example, chapter_list {1,1,2} with
	/// chapter_step 2 gives 1. Once all chapters are passed, the last index is returned. When
	/// chapter_cnt is 0 this gives -1, which the helper members clamp to 0.
	/// </summary>
	public int currentChapterIdx
	{
		get{
			if( this.stepCurrent >= this.chapter_cnt )
			{
				return (this.chapter_cnt - 1);
			}
			return ( this.chapter_list[this.stepCurrent] - 1 );
		}
	}

	/// <summary>
	/// The largest value in chapter_list is compared with the player's current chapter. For
	/// example, chapter_list {1,2,3} with stepNow 3 gives true. The result is false when there is
	/// no progress record, and also when chapter_list holds no positive value and the record's
	/// chapter is not 0.
	/// </summary>
	public bool	isLastChapter(){
		int max = 0;
		foreach(int chapter in this .chapter_list){
			if( max < chapter ) {
				max = chapter;
			}
		}
		QuestCurrent current = DataManager.quest.findCurrent(this.quest_id);
		if (current != null)
		{
			int curChapter = current.current_chapter;
			return curChapter == max;
		}
		return false;
	}

	/// <summary>
	/// When eneset_treasure exists, the quest counts as complete once none of its entries is still
	/// closed; an empty array counts as complete. Otherwise progress must reach stepMax. For
	/// example, 3 chapters, 2 route chests and chapter_step 5 give true.
	/// </summary>
	public bool isComplete
	{
		get{
			if( this.eneset_treasure != null ){
				for( int i = 0 ; i < this.eneset_treasure.Length ; ++i ){
					if( eneset_treasure[i].isClosed ){
						return false;
					}
				}
				return true;
			}else{
				return (this.stepCurrent == this.stepMax);
			}
		}
	}

	/// <summary>
	/// A route quest is any quest with a positive from or to value.
	/// </summary>
	public bool isRouteQuest
	{
		get{
			return (from > 0 || to > 0);
		}
	}

	public bool isNewQuest
	{
		get{
			return (chapter_step < 0);
		}
	}

	/// <summary>
	/// A bound of 0 or less means that side of the window is unset. The quest counts as time
	/// limited as soon as either bound is positive.
	/// </summary>
	public bool isTimeLimited{
		get{
			return flag != null && flag.time != null && (flag.time.start > 0 || flag.time.end > 0);
		}
	}

	/// <summary>
	/// The window includes start and excludes end. For example, with start 100 and end 200, a
	/// server time of 199 passes and 200 fails. Quests that are not time limited always pass.
	/// </summary>
	public bool isTimeExecutable{
		get{
			if( !isTimeLimited ){
				return true;
			}

			// 期間内ならOK
			if( flag.time.start <= DataManager.getServerTime() && flag.time.end > DataManager.getServerTime() ){
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// True when the current chapter has either a non-empty guest list in helpers or a non-null
	/// slot in fixed_help. Guests are checked first. A negative chapter index is clamped to 0 so
	/// that an empty chapter_cnt still reads slot 0.
	/// </summary>
	public bool isExistFixedHelper
	{
		get{
			if( this.fixed_help == null && this.helpers == null )
			{
				return false;
			}

			int		chapter = this.currentChapterIdx;
			if( chapter < 0 )		chapter = 0;

			if( null != this.helpers 
				&& chapter < this.helpers.Length
				&& null != this.helpers[chapter]
				&& null != this.helpers[chapter]._helperData 
				&& 0 < this.helpers[chapter]._helperData.Length ){
				return true;
			}

			if( this.fixed_help != null 
				&& chapter < this.fixed_help.Length
				&& this.fixed_help[chapter] != null )
			{
				return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Returns only the fixed_help entry for the current chapter. It returns null when
	/// isExistFixedHelper was true only because of guest helpers.
	/// </summary>
	public FixedHelperData getFixedHelperData()
	{
		if (this.isExistFixedHelper)
		{
			int		chapter = this.currentChapterIdx;
			if( chapter < 0 )		chapter = 0;

			if( this.fixed_help != null && chapter < this.fixed_help.Length && this.fixed_help[chapter] != null )
			{
				return this.fixed_help[chapter];
			}
		}

		return null;
	}

	/// <summary>
	/// Counts only the guest entries in helpers for the current chapter; fixed_help entries are
	/// never counted here.
	/// </summary>
	public int getHelpersNum()
	{
		if (this.isExistFixedHelper)
		{
			int		chapter = this.currentChapterIdx;
			if( chapter < 0 )		chapter = 0;

			// Reached also when only fixed_help has data for this chapter; then there are no guest
			// helpers to count.
			if( this.helpers == null || chapter >= this.helpers.Length || this.helpers[chapter] == null || this.helpers[chapter]._helperData == null )		return 0;
			return this.helpers[chapter]._helperData.Length;
		}

		return 0;
	}

	//ヘルパー情報をすべて返す
	public FixedHelperData[] getHelpersData()
	{
		if ( this.isExistFixedHelper ) 
		{
			int		chapter = this.currentChapterIdx;
			if( chapter < 0 )		chapter = 0;
			// Same condition as getHelpersNum: the true result may come from fixed_help alone.
			if( this.helpers == null || chapter >= this.helpers.Length || this.helpers[chapter] == null )		return null;
			// Returns the stored array itself, not a copy, so a caller that edits it changes this
			// digest. The result is null when the guest slot has no _helperData.
			return this.helpers[chapter]._helperData;
		}
		return null;
	}

	//指定ヘルパー情報を返す
	public FixedHelperData getHelpersData( int idx )
	{
		if ( this.isExistFixedHelper) 
		{
			int		chapter = this.currentChapterIdx;
			if( chapter < 0 )		chapter = 0;

			if( this.helpers == null || chapter >= this.helpers.Length || this.helpers[chapter] == null || this.helpers[chapter]._helperData == null )		return null;
			// An idx at or past the end of the guest array returns null instead of throwing.
			if( idx >= helpers[chapter]._helperData.Length )		return null;
			return this.helpers[chapter]._helperData[idx];
		}
		return null;
	}

	/// <summary>
	/// Only keys present in dic overwrite fields, so a missing key keeps whatever value the field
	/// already had. Calling this twice therefore merges the data. Nested objects are filled by
	/// Json.ToObject into new instances.
	/// </summary>
	public void InitializeData( Dictionary<string,object> dic )
	{
		if( dic.ContainsKey("name") ){
			name = Json.ToConvertString(dic["name"]);
		}
		if( dic.ContainsKey("type") ){
			type = Json.ToConvertEnum<QuestType>(dic["type"]);
		}
		if( dic.ContainsKey("kind") ){
			kind = Json.ToConvertEnum<QuestKind>(dic["kind"]);
		}
		if( dic.ContainsKey("kind_prm") ){
			kind_prm = Json.ToConvertEnum<QuestKindPrm>(dic["kind_prm"]);
		}
		if( dic.ContainsKey("flag") ){
			flag = new QuestDigestFlag();
			Json.ToObject(flag, dic["flag"]);
		}
		if( dic.ContainsKey("append_skill") )
		{
			append_skill = new QDAppendSkill();
			Json.ToObject(append_skill, dic["append_skill"]);
		}
		if (dic.ContainsKey("quest_id")){
			quest_id = Json.ToConvertInt32(dic["quest_id"]);
		}
		if (dic.ContainsKey("area_id")){
			area_id = Json.ToConvertInt32(dic["area_id"]);
		}
		if (dic.ContainsKey("place_id")){
			place_id = Json.ToConvertInt32(dic["place_id"]);
		}
		if (dic.ContainsKey("stamina")){
			stamina = Json.ToConvertInt32(dic["stamina"]);
		}
		if (dic.ContainsKey("chapter_cnt")){
			chapter_cnt = Json.ToConvertInt32(dic["chapter_cnt"]);
		}
		if (dic.ContainsKey("chapter_step")){
			chapter_step = Json.ToConvertInt32(dic["chapter_step"]);
		}
		if (dic.ContainsKey("step")){
			step = Json.ToConvertInt32(dic["step"]);
		}
		if (dic.ContainsKey("difficulty")){
			difficulty = Json.ToConvertInt32(dic["difficulty"]);
		}
		if (dic.ContainsKey("from")){
			from = Json.ToConvertInt32(dic["from"]);
		}
		if (dic.ContainsKey("to")){
			to = Json.ToConvertInt32(dic["to"]);
		}
		if (dic.ContainsKey("chapter_list")){
			// The as-cast yields null for any value that is not a list, and the field is then left
			// unchanged.
			List<object> list = dic["chapter_list"] as List<object>;
			if( list != null ){
				chapter_list = new int[list.Count];
				for( int i = 0 ; i < chapter_list.Length ; ++i ){
					chapter_list[i] = Json.ToConvertInt32(list[i]);
				}
			}
		}
		if (dic.ContainsKey("relation")){
			List<object> list = dic["relation"] as List<object>;
			if( list != null ){
				relation = new string[list.Count];
				for( int i = 0 ; i < relation.Length ; ++i ){
					relation[i] = Json.ToConvertString(list[i]);
				}
			}
		}
		if (dic.ContainsKey("relation_id")){
			List<object> list = dic["relation_id"] as List<object>;
			if( list != null ){
				relation_id = new int[list.Count];
				for( int i = 0 ; i < relation_id.Length ; ++i ){
					relation_id[i] = Json.ToConvertInt32(list[i]);
				}
			}
		}
		if( dic.ContainsKey("reward_data") ){
			reward_data = new RewardBoxData();
			Json.ToObject(reward_data, dic["reward_data"]);
		}
		if (dic.ContainsKey("reward")){
			reward = new ItemDetail();
			Json.ToObject(reward, dic["reward"]);
		}
		if (dic.ContainsKey("eneset_treasure")){
			List<object> list = dic["eneset_treasure"] as List<object>;
			if( list != null ){
				eneset_treasure = new ItemDetail[list.Count];
				for( int i = 0 ; i < eneset_treasure.Length ; ++i ){
					eneset_treasure[i] = new ItemDetail();
					Json.ToObject(eneset_treasure[i], list[i]);
				}
			}
		}
		if (dic.ContainsKey("route_treasure")){
			List<object> list = dic["route_treasure"] as List<object>;
			if( list != null ){
				route_treasure = new TreasureList[list.Count];
				for( int i = 0 ; i < route_treasure.Length ; ++i ){
					route_treasure[i] = new TreasureList();
					Json.ToObject(route_treasure[i], list[i]);
				}
			}
		}
		if (dic.ContainsKey("icon")){
			icon = Json.ToConvertString(dic["icon"]);
		}
		if (dic.ContainsKey("is_infinite") ){
			is_infinite = Json.ToConvertBool(dic["is_infinite"]);
		}
		if (dic.ContainsKey("wave_cnt") ){
			wave_cnt = Json.ToConvertInt32(dic["wave_cnt"]);
		}
		if (dic.ContainsKey("fixed_help") ){
			List<object> list = dic["fixed_help"] as List<object>;
			if( list != null ){
				//要素がnullなら、listごと無しにした方が、後続参照でnullチェッ 処理が1つで済む
				bool		exist_data = false;
				foreach( object temp_helper_data in list )
				{
					if( null != temp_helper_data )		exist_data = true;
				}

				// If every element is null, for example [null, null], fixed_help is not assigned
				// and keeps its earlier value. The Count check adds nothing, because exist_data
				// can only be true for a non-empty list.
				if( exist_data && 0 < list.Count )
				{
					// Null entries stay as null slots, so each index still lines up with a chapter
					// index.
					fixed_help = new FixedHelperData[list.Count];
					for( int i = 0 ; i < fixed_help.Length ; ++i ){
						if(list[i] != null ){
							fixed_help[i] = new FixedHelperData();
							Json.ToObject(fixed_help[i], list[i]);
						}
					}
				}
			}
		}
		// ゲストヘルパー
		if( dic.ContainsKey("helpers") ){
			List<object> list = dic["helpers"] as List<object>;
			if( list != null ){
				// Null entries leave null slots, so helpers[i] still belongs to chapter index i.
				helpers = new SPGuest[ list.Count ];
				for( int i = 0 ; i < list.Count ; ++i ){
					if( list[i] != null ){
						helpers[i] = new SPGuest();
						// Each entry is itself an array of helper objects: all the guests for one
						// chapter.
						FixedHelperData[] joinSupporter = Json.ToObjectArray2<FixedHelperData>(list[i]);
						helpers[i]._helperData = joinSupporter;
					}
				}
			}
		}
		if (dic.ContainsKey("disable_continue")){
			disable_continue = Json.ToConvertBool(dic["disable_continue"]);
		}
		if (dic.ContainsKey("is_casino")){
			is_casino = Json.ToConvertBool(dic["is_casino"]);
		}
		if (dic.ContainsKey("casino_coin")){
			casino_coin = Json.ToConvertInt32(dic["casino_coin"]);
		}
		// An explicit null value is skipped here, leaving casino_reward unchanged.
		if (dic.ContainsKey("casino_reward") && dic["casino_reward"] != null) {
			casino_reward = new CasinoRewardData();
			Json.ToObject(casino_reward, dic["casino_reward"]);
		}

		if (dic.ContainsKey("entry_limited")){
			entry_limited = new LimitBattleData();
			MiniJSON.Json.ToObject(entry_limited,  dic["entry_limited"]);
		}
		if( dic.ContainsKey("bg_list") )
		{
			List<object>	list = dic[ "bg_list" ] as List<object>;
			if( list != null )
			{
				this.bg_list = new int[ list.Count ];
				for( int i = 0; i < this.bg_list.Length; ++i )
				{
					this.bg_list[ i ] = Json.ToConvertInt32( list[ i ] );
				}
			}
		}
		if( dic.ContainsKey("field_type") )
		{
			List<object>	list = dic[ "field_type" ] as List<object>;
			if( list != null )
			{
				this.field_type = new int[ list.Count ];
				for( int i = 0; i < this.field_type.Length; ++i )
				{
					this.field_type[ i ] = Json.ToConvertInt32( list[ i ] );
				}
			}
		}
		if( dic.ContainsKey("sort") )
		{
			sort = Json.ToConvertInt32( dic[ "sort" ] );
		}

		if( dic.ContainsKey("pickup") )
		{
			pickup = Json.ToConvertBool( dic[ "pickup" ] );
		}

	}
}


/// <summary>
/// The player's progress for one quest. isLastChapter looks it up by quest id through
/// DataManager.quest.findCurrent.
/// </summary>
public class QuestCurrent
{
	public int id;
	public QuestType type;
	public int stepNow;
	public int treasure;
	public bool isNew;
	public int[]	treasure_idx;
	public int start;
	public int end;
	public int time_record;
	public int continue_count;
	public int wave;

	// curいずれのままに対応できるように
	public int current_chapter {
		get {
			// A negative stepNow counts as chapter 0, the same clamping that stepCurrent applies.
			return stepNow < 0 ? 0 : stepNow;
		}
	}

	public int	disable_lobi_start;
	public int	disable_lobi_end;
	/// <summary>
	/// True only while the server time lies inside the window, which includes disable_lobi_start
	/// and excludes disable_lobi_end. For example, a start of 100 and an end of 200 cover times 100
	/// to 199. When both values are 0 the result is always false.
	/// </summary>
	public bool	is_disable_lobi{
		get{
			int now = DataManager.getServerTime();
			return (this.disable_lobi_start <= now && this.disable_lobi_end > now);
		}
	}
	public CasinoPayOut	casino_pay_out;

	public QuestCurrent() {}
}
