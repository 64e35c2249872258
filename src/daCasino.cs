/*
 * Keeps client-side casino state and the character records read from server dictionaries.
 * daCasinoRace holds the race list and the latest race entry result. daCasinoTimeAttack holds the
 * latest spin result, and its getters return fixed defaults while no result is held.
 * sameCharacter, charaLimitBreakParam and charaReinParam keep each value in ParamS_int or
 * ParamS_string wrappers and fill them only from keys present in the dictionary. isCasinoOpen
 * reads place data through DataManager.map and counts casino quests into a field that persists
 * until Clear.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using static MemShuffle;

/// <summary>
/// Holds the race list and one entry result; ClearMaster drops the list and ClearData drops the
/// result, so either can be reset without the other.
/// </summary>
public class daCasinoRace
{
	/// <summary>
	/// Written by SetResult and reset by ClearData.
	/// </summary>
	CasinoResult _result;

	/// <summary>
	/// Entries may be null, and every loop below skips them; entries are matched by tournament_id.
	/// </summary>
	public CasinoRaceData[] casino_race;

	public daCasinoRace()
	{
	}

	public void ClearMaster()
	{
		casino_race = null;
	}

	public void ClearData()
	{
		_result = null;
	}
    
    /// <summary>
    /// Entries are not removed from the array; instead end is moved to one second before server
    /// time. Every matching entry is changed, not only the first. Example: server time 1000 gives
    /// end 999. A null list returns at once.
    /// </summary>
    public void ClearRaceData(int tournament_id)
    {
        if ( casino_race == null )
        {
            return;
        }
        for ( int i = 0; i < casino_race.Length; i++)
        {
            if( casino_race[i] == null ) continue;
            if( casino_race[i].tournament_id == tournament_id)
            {
                //イベント終了データを終了時間を過去にして更新
                casino_race[i].end = DataManager.getServerTime()-1;
            }
        }
    }

	/// <summary>
	/// Returns true at the first non-null entry whose IsPlayable is true; a null or empty list
	/// gives false.
	/// </summary>
	public bool IsOpen()
	{
        bool result = false;
        if (casino_race == null)
        {
            result = false;
        }
        else if( casino_race.Length > 0 )
        {
            for(int i=0; i < casino_race.Length; i++)
            {
                if (casino_race[i] == null) continue;

                if(casino_race[i].IsPlayable())
                {
                    result = true;
                    break;
                }

            }
        }
        return result;
	}

    /// <summary>
    /// Indexing with "race_entry_result" throws KeyNotFoundException if the key is missing. _result
    /// is replaced only after mapping has finished.
    /// </summary>
    public void SetResult(Dictionary<string, object> result)
    {
        CasinoResult result_data = new CasinoResult();
        Json.ToObject(result_data, result["race_entry_result"]);
        _result = result_data;
    }

    /// <summary>
    /// Returns the first non-null entry with a matching tournament_id, or null. Later entries with
    /// the same id are never returned.
    /// </summary>
    public CasinoRaceData getCasinoRaceData( int tournament_id )
    {
        CasinoRaceData result_data = null;
        if ( casino_race == null )
        {
            return null;
        }
        for( int i = 0 ; i < casino_race.Length ; i++)
        {
            if (casino_race[i] == null) continue;
            if (casino_race[i].tournament_id == tournament_id)
            {
                result_data = casino_race[i];
                break;
            }
        }
        return result_data;
    }

}

/// <summary>
/// Result record read by the daCasinoTimeAttack getters; each array getter there falls back to an
/// eight-element default when no result is held.
/// </summary>
public class CasinoResult
{
	public int quest_id;
	public int table;
	public int index;
	public int[] reward_up_result;
	public int[] pay_out;
	public int[] pocket;
	public int[] limited;
    public bool hit;
    public int casino_reward_up_rate;

	public CasinoResult()
	{
	}
}


public class CasinoData
{
	public string quest_name = string.Empty;
	public string quest_stage = string.Empty;
	public int quest_lv;
    public int ticket_num;
    public int quest_id;
	public int valid_time;
	public int best_time;
}

public class TimeAttackData
{
	public string quest_name = string.Empty;
	public string quest_stage = string.Empty;
	public int quest_lv;
	public int ticket_num;
	public int quest_id;
	public int valid_time;
	public int best_time;
}


/// <summary>
/// Holds the latest spin result and a casino quest count. The count is added to by isCasinoOpen and
/// reset only by Clear.
/// </summary>
public class daCasinoTimeAttack
{
	CasinoResult _result;
	/// <summary>
	/// Grows on every isCasinoOpen call, so two calls without Clear between them count the same
	/// quests twice.
	/// </summary>
	int _numQuest = 0;

	public daCasinoTimeAttack()
	{
	}

	public void Clear()
	{
		_result = null;
		_numQuest = 0;
	}
	
	/// <summary>
	/// type is not read. result_data comes from new and is passed by value, so it is never null
	/// here. Each element therefore replaces the previous one, and the last element is kept. An
	/// empty list leaves the old result in place.
	/// </summary>
	public void	SetResult( RES_TYPE type, List<object> results )
	{
		foreach( object result in results ){
			CasinoResult result_data = new CasinoResult();
			Json.ToObject( result_data, result );
			if( result_data == null ){
			}else{
				_result = result_data;
			}
		}
	}

	/// <summary>
	/// This getter and the two after it return 0 when no result is held.
	/// </summary>
	public int getResultQuestID()
	{
		if( _result != null ){
			return _result.quest_id;
		}
		return 0;
	}

	public int getResultRouletteType()
	{
		if( _result != null ){
			return _result.table;
		}
		return 0;
	}

	public int getResultHitIndex()
	{
		if( _result != null ){
			return _result.index;
		}
		return 0;
	}

	/// <summary>
	/// With a result, its own array is returned, not a copy, so changes to it alter the held
	/// result; without one, a new array of eight zeros is returned.
	/// </summary>
	public int[] getCasinoUpResult()
	{
		int[] result = new int[ 8 ];
		if( _result != null ){
			return _result.reward_up_result;
		}
		return result;
	}

	public int[] getCasinoPayOut()
	{
		int[] result = new int[ 8 ];
		if( _result != null ){
			return _result.pay_out;
		}
		return result;
	}

    /// <summary>
    /// Defaults to 1 rather than 0, so a value multiplied by the rate stays the same when no result
    /// is held.
    /// </summary>
    public int getRewardUpRate()
    {
        int result = 1;
        if (_result != null)
        {
            return _result.casino_reward_up_rate;
        }
        return result;
    }

	/// <summary>
	/// The default is eight fours, one per table slot.
	/// </summary>
	public int[] getTableRate()
	{
		int[] result = new int[ 8 ]{ 4, 4, 4, 4, 4, 4, 4, 4 };
		if( _result != null ){
			return _result.pocket;
		}
		return result;
	}

	public int[] getLimitedTable()
	{
		int[] result = new int[ 8 ];
		if( _result != null ){
			return _result.limited;
		}
		return result;
	}

	/// <summary>
	/// Preson uses the prison casino IDs; Normal and any other value use the normal casino IDs.
	/// Returns true if any quest is time-executable. Only quests that are both time-executable and
	/// is_casino add to _numQuest. The loop does not break, so all of them are counted. Example:
	/// three quests, two executable and one of those casino, gives true and _numQuest plus one.
	/// </summary>
	public bool isCasinoOpen( CasinoType type )
	{
		bool result = false;
		daPlaceInfo place_info = null;
		if( type == CasinoType.Normal){
			place_info = DataManager.map.getAreaInfo( SeqMap._casinoAreaID ).getPlace( SeqMap._casinoTownID );
		}else if( type == CasinoType.Preson ){
			place_info = DataManager.map.getAreaInfo( SeqMap._prisonCasinoAreaID ).getPlace( SeqMap._prisonCasinoTownID );
		}else{
			place_info = DataManager.map.getAreaInfo( SeqMap._casinoAreaID ).getPlace( SeqMap._casinoTownID );
		}

		if( place_info.getQuests() != null && place_info.getQuests().Length > 0 ){
			QuestDigest[] quests = place_info.getQuests();
			for( int i = 0 ; i < quests.Length; i++ ){
				if( quests[i].isTimeExecutable ){
					result = true;
					if(quests[i].is_casino )
					{
						_numQuest++;
					}
				}
			}
		}
		return result;
	}
}

/// <summary>
/// InitializeData sets only keys that are present, so missing keys keep their earlier values, which
/// start at 0.
/// </summary>
public class sameCharacter
{
	private ParamS_int _cid = new ParamS_int(  0 );
	private ParamS_int _src_cid = new ParamS_int(  0 );

	public sameCharacter()
	{
	}

	public int cid {
		get {
			return _cid.Value;
		}
		set	{
			_cid.Value = value;
		}
	}

	public int src_cid {
		get {
			return _src_cid.Value;
		}
		set	{
			_src_cid.Value = value;
		}
	}

	public void InitializeData(Dictionary<string, object> dic)
	{
		if ( dic.ContainsKey( "cid" ) == true ) {
			cid = Json.ToConvertInt32( dic[ "cid" ] );
		}
		if ( dic.ContainsKey( "src_cid" ) == true ) {
			src_cid = Json.ToConvertInt32( dic[ "src_cid" ] );
		}
	}
}

/// <summary>
/// profile, rarity, ring and the rare gacha list are optional: null fields mean absent, and each
/// getter returns a sentinel instead.
/// </summary>
public class charaLimitBreakParam
{
	private ParamS_int _id = new ParamS_int(  0 );
	private ParamS_int _start_time = new ParamS_int(  0 );
	private ParamS_int _end_time = new ParamS_int(  0 );
	private ParamS_int _jobtype = new ParamS_int(  0 );
	private ParamS_int _cid1 = new ParamS_int( 0 );
	private ParamS_int _cid2 = new ParamS_int( 0 );
	private ParamS_int _cid3 = new ParamS_int( 0 );
	private ParamS_int _cid4 = new ParamS_int( 0 );
	private ParamS_int _cid5 = new ParamS_int( 0 );
	private ParamS_int _cid6 = new ParamS_int( 0 );
	private ParamS_int _cid7 = new ParamS_int( 0 );
	private ParamS_int _cid8 = new ParamS_int( 0 );
	private ParamS_int _cid9 = new ParamS_int( 0 );
	private ParamS_int _cid10 = new ParamS_int( 0 );
	private ParamS_string _name = new ParamS_string(  string.Empty );
	/// <summary>
	/// Null means no restriction; IsMatchRareGacha then accepts every character.
	/// </summary>
	private ParamS_int[] _rare_gacha_cids = null;
	private ParamS_string _profile = null;
	private ParamS_int _rarity = null;
	private ParamS_int _ring = null;

	public charaLimitBreakParam()
	{
	}

	public int id
	{
		get
		{
			return _id.Value;
		}
		set
		{
			_id.Value = value;
		}
	}

	public int start_time
	{
		get
		{
			return _start_time.Value;
		}
		set
		{
			_start_time.Value = value;
		}
	}

	public int end_time
	{
		get
		{
			return _end_time.Value;
		}
		set
		{
			_end_time.Value = value;
		}
	}

	public JOB_TYPE jobtype {
		get {
			return (JOB_TYPE) _jobtype.Value;
		}
		set	{
			_jobtype.Value = (int) value;
		}
	}

	public int cid1
	{
		get
		{
			return _cid1.Value;
		}
		set
		{
			_cid1.Value = value;
		}
	}

	public int cid2
	{
		get
		{
			return _cid2.Value;
		}
		set
		{
			_cid2.Value = value;
		}
	}

	public int cid3
	{
		get
		{
			return _cid3.Value;
		}
		set
		{
			_cid3.Value = value;
		}
	}

	public int cid4
	{
		get
		{
			return _cid4.Value;
		}
		set
		{
			_cid4.Value = value;
		}
	}

	public int cid5
	{
		get
		{
			return _cid5.Value;
		}
		set
		{
			_cid5.Value = value;
		}
	}

	public int cid6
	{
		get
		{
			return _cid6.Value;
		}
		set
		{
			_cid6.Value = value;
		}
	}

	public int cid7
	{
		get
		{
			return _cid7.Value;
		}
		set
		{
			_cid7.Value = value;
		}
	}

	public int cid8
	{
		get
		{
			return _cid8.Value;
		}
		set
		{
			_cid8.Value = value;
		}
	}

	public int cid9
	{
		get
		{
			return _cid9.Value;
		}
		set
		{
			_cid9.Value = value;
		}
	}

	public int cid10
	{
		get
		{
			return _cid10.Value;
		}
		set
		{
			_cid10.Value = value;
		}
	}

	/// <summary>
	/// Builds a new ten-element array on each read, so writing to the array does not change the
	/// object.
	/// </summary>
	public int[] cid {
		get {
			return new int[]
			{
				cid1,
				cid2,
				cid3,
				cid4,
				cid5,
				cid6,
				cid7,
				cid8,
				cid9,
				cid10,
			};
		}
	}

	/// <summary>
	/// True only when the list exists and has at least one entry.
	/// </summary>
	public bool IsRareGacha()
	{
		if( _rare_gacha_cids != null && _rare_gacha_cids.Length > 0 ){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Without a list, every charaID matches. Example: with a list of 5 and 9, charaID 9 gives true
	/// and 7 gives false.
	/// </summary>
	public bool IsMatchRareGacha( int charaID )
	{
		if( !IsRareGacha() ){
			return true;
		}

		for( int i = 0; i < _rare_gacha_cids.Length; ++i ){
			if( _rare_gacha_cids[ i ].Value == charaID ){
				return true;
			}
		}

		return false;
	}

	public string name
	{
		get
		{
			return _name.Value;
		}
		set
		{
			_name.Value = value;
		}
	}

	public string profile
	{
		get
		{
			return _profile != null ? _profile.Value : string.Empty;		// 背徳者にはprofileが無いのでnull可。
		}
		set
		{
			// Null or empty clears the field, so the getter returns string.Empty again. Otherwise
			// the existing wrapper is updated, or a new one is made.
			if( value == null || value.Length == 0 ){
				_profile = null;
			}else if( _profile != null ){
				_profile.Value = value;
			}else if( _profile == null ){
				_profile = new ParamS_string( value );
			}
		}
	}

	public int rarity
	{
		get
		{
			return _rarity != null ? _rarity.Value : 0;		// 背徳者にはrarityが無いのでnull可。
		}
		set
		{
			// 0 is the absent sentinel: setting it drops the wrapper, and the getter then returns
			// 0 again. A stored 0 and a missing rarity cannot be told apart.
			if( value == 0 ){
				_rarity = null;
			}else if( _rarity != null ){
				_rarity.Value = value;
			}else if( _rarity == null ){
				_rarity = new ParamS_int( value );
			}
		}
	}

	public int ring
	{
		get
		{
			return _ring != null ? _ring.Value : -1;	// 背徳者にはringが無いのでnull可。
		}
		set
		{
			// -1 works the same way for ring: setting it clears the field, and the getter returns
			// -1 for a missing ring.
			if( value == -1 ){
				_ring = null;
			}else if( _ring != null ){
				_ring.Value = value;
			}else if( _ring == null ){
				_ring = new ParamS_int( value );
			}
		}
	}

	public int GetRarityIndex()
	{//  背徳者でnull時のためrarityのままにしてます。
		return CardInfo.GetRarityIndex( rarity );
	}

	/// <summary>
	/// Keys that are missing keep their earlier values. Optional fields go through the setters, so
	/// sentinel values clear them.
	/// </summary>
	public void InitializeData(Dictionary<string, object> dic)
	{
		if ( dic.ContainsKey( "id" ) == true ) {
			id = Json.ToConvertInt32( dic[ "id" ] );
		}
		if ( dic.ContainsKey( "jobtype" ) == true ) {
			jobtype = Json.ToConvertEnum<JOB_TYPE>( dic[ "jobtype" ] );
		}
		if ( dic.ContainsKey( "start_time" ) == true ) {
			start_time = Json.ToConvertInt32( dic[ "start_time" ] );
		}
		if ( dic.ContainsKey( "end_time" ) == true ) {
			end_time = Json.ToConvertInt32( dic[ "end_time" ] );
		}
		if ( dic.ContainsKey( "cid1" ) == true ) {
			cid1 = Json.ToConvertInt32( dic[ "cid1" ] );
		}
		if ( dic.ContainsKey( "cid2" ) == true ) {
			cid2 = Json.ToConvertInt32( dic[ "cid2" ] );
		}
		if ( dic.ContainsKey( "cid3" ) == true ) {
			cid3 = Json.ToConvertInt32( dic[ "cid3" ] );
		}
		if ( dic.ContainsKey( "cid4" ) == true ) {
			cid4 = Json.ToConvertInt32( dic[ "cid4" ] );
		}
		if ( dic.ContainsKey( "cid5" ) == true ) {
			cid5 = Json.ToConvertInt32( dic[ "cid5" ] );
		}
		if ( dic.ContainsKey( "cid6" ) == true ) {
			cid6 = Json.ToConvertInt32( dic[ "cid6" ] );
		}
		if ( dic.ContainsKey( "cid7" ) == true ) {
			cid7 = Json.ToConvertInt32( dic[ "cid7" ] );
		}
		if ( dic.ContainsKey( "cid8" ) == true ) {
			cid8 = Json.ToConvertInt32( dic[ "cid8" ] );
		}
		if ( dic.ContainsKey( "cid9" ) == true ) {
			cid9 = Json.ToConvertInt32( dic[ "cid9" ] );
		}
		if ( dic.ContainsKey( "cid10" ) == true ) {
			cid10 = Json.ToConvertInt32( dic[ "cid10" ] );
		}
		if ( dic.ContainsKey( "name" ) == true ) {
			name = Json.ToConvertString( dic[ "name" ] );
		}
		if ( dic.ContainsKey( "profile" ) == true ) {
			profile = Json.ToConvertString( dic[ "profile" ] );
		}
		if ( dic.ContainsKey( "rarity" ) == true ) {
			rarity = Json.ToConvertInt32( dic[ "rarity" ] );
		}
		if ( dic.ContainsKey( "ring" ) == true ) {
			ring = Json.ToConvertInt32( dic[ "ring" ] );
		}
		// The list is replaced as a whole each time the key is present; an empty array makes
		// IsRareGacha false.
		if ( dic.ContainsKey( "rare_gacha_cids" ) == true ) {
			int[] rare_gacha_cids_array = Json.ToObjectArray2<int>( dic[ "rare_gacha_cids" ] );
			_rare_gacha_cids = new ParamS_int[ rare_gacha_cids_array.Length ];
			for( int i = 0; i < rare_gacha_cids_array.Length; ++i ){
				_rare_gacha_cids[ i ] = new ParamS_int( rare_gacha_cids_array[ i ] );
			}
		}
	}
}

/// <summary>
/// Unlike charaLimitBreakParam, profile and rarity are always allocated here, and only ring is
/// optional, with -1 as its sentinel.
/// </summary>
public class charaReinParam
{
	private ParamS_int _exp = new ParamS_int(  0 );
	private ParamS_int _id = new ParamS_int(  0 );
	private ParamS_int _jobtype = new ParamS_int(  0 );
	private ParamS_string _name = new ParamS_string(  string.Empty );
	private ParamS_string _profile = new ParamS_string(string.Empty);
	private ParamS_int _rarity = new ParamS_int(  0 );
	private ParamS_int _ring = null;

	public charaReinParam()
	{
	}

	public int exp
	{
		get
		{
			return _exp.Value;
		}
		set
		{
			_exp.Value = value;
		}
	}

	public int id
	{
		get
		{
			return _id.Value;
		}
		set
		{
			_id.Value = value;
		}
	}

	public JOB_TYPE jobtype {
		get {
			return (JOB_TYPE) _jobtype.Value;
		}
		set	{
			_jobtype.Value = (int) value;
		}
	}

	public string name
	{
		get
		{
			return _name.Value;
		}
		set
		{
			_name.Value = value;
		}
	}

	public string profile
	{
		get
		{
			return _profile.Value;
		}
		set
		{
			_profile.Value = value;
		}
	}

	public int rarity
	{
		get
		{
			return _rarity.Value;
		}
		set
		{
			_rarity.Value = value;
		}
	}

	/// <summary>
	/// Setting -1 clears the wrapper; any other value updates it or creates it.
	/// </summary>
	public int ring
	{
		get
		{
			return _ring != null ? _ring.Value : -1;
		}
		set
		{
			if( value == -1 ){
				_ring = null;
			}else if( _ring != null ){
				_ring.Value = value;
			}else if( _ring == null ){
				_ring = new ParamS_int( value );
			}
		}
	}

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex( rarity );
	}

	/// <summary>
	/// Sets only the fields whose keys are present; missing keys keep their earlier values.
	/// </summary>
	public void InitializeData(Dictionary<string, object> dic)
	{
		if ( dic.ContainsKey( "exp" ) == true ) {
			exp = Json.ToConvertInt32( dic[ "exp" ] );
		}
		if ( dic.ContainsKey( "id" ) == true ) {
			id = Json.ToConvertInt32( dic[ "id" ] );
		}

		if ( dic.ContainsKey( "jobtype" ) == true ) {
			jobtype = Json.ToConvertEnum<JOB_TYPE>( dic[ "jobtype" ] );
		}
		if ( dic.ContainsKey( "name" ) == true ) {
			name = Json.ToConvertString( dic[ "name" ] );
		}
		if ( dic.ContainsKey( "profile" ) == true ) {
			profile = Json.ToConvertString( dic[ "profile" ] );
		}
		if ( dic.ContainsKey( "rarity" ) == true ) {
			rarity = Json.ToConvertInt32( dic[ "rarity" ] );
		}
		if ( dic.ContainsKey( "ring" ) == true ) {
			ring = Json.ToConvertInt32( dic[ "ring" ] );
		}
	}
}
