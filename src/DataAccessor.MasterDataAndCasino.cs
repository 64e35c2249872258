/*
 * Loads server master tables into DataManager stores and issues casino and debug API calls. Most
 * master loaders start a coroutine on _provider.masterDataGet with a table name and the locally
 * held version, check the API result and an expected response key, and often clear the target
 * store on the main thread. They then convert the JSON on a new thread and pass that thread to the
 * caller, who can join it to wait for the conversion. getMasterData applies this pattern to the
 * later tables, and deleteDefaultData_SupporterAbility is handed to masterDataGet as a per-entry
 * default filter built on the sub helpers. Casino and debug calls go through _provider.callAPI,
 * feed the response to dispatchServerData, and update casino state before the callback runs.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Threading;



public partial class DataAccessor : MonoBehaviour
{

	//---------------------------------------------------------------------
	// サポータースキル処理
	public void getMasterSupporterAbility( Action<DP_RESULT, Thread> resultCallBack )
	{
		// CheckInstance runs before the coroutine is started, as in most entry points here.
		CheckInstance();
		// Unlike the other master loaders, this call also passes
		// deleteDefaultData_SupporterAbility as a filter along with the table name and the version
		// held in gameinfo.
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			// subThread stays null whenever the result is not OK or the key is missing, so the
			// callback gets a null thread on every failure path and callers must check for it
			// before joining.
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			// Conversion happens only on OK; any other result still reaches the callback
			// unchanged.
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				if( json.ContainsKey( "supporterskill" ) == true )				// サポータースキルマスターの存在をチェック
				{
					// The store is cleared on the main thread before the worker starts, so the
					// worker fills an empty store; readers should wait for the returned thread, or
					// they may see a partly built list.
					DataManager.superterAbility.clear();
					// A collection is forced after clearing so the previous table's objects can be
					// reclaimed before the new one is built.
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// Parsing goes through the intermediate daSupporterAbility_J:
							// Json.ToObject fills it from the whole response, its ToObject copies
							// into the DataManager store, and SortList then orders that store.
							daSupporterAbility_J datJson = new daSupporterAbility_J();
							Json.ToObject( datJson, json );
							datJson.ToObject( DataManager.superterAbility);
							DataManager.superterAbility.SortList();
						}
						catch( System.Exception ex )
						{ 
							// Exceptions are caught inside the worker and only logged, so a
							// conversion failure does not change the result already handed to the
							// callback, and the store may be left partly filled.
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					// The thread is started before the callback is invoked, so the caller always
					// receives a running (or finished) thread, never an unstarted one.
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					// A response that is OK but lacks the table key is downgraded to
					// ERR_DATA_MISMATCH, and no thread is created.
					DebugUtils.LogError( "サポータースキル情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			// The callback runs right after Start, usually before conversion has finished; the
			// thread is the only handle for waiting on it.
			resultCallBack.Invoke( result, subThread );
		}, "supporterskill", DataManager.gameinfo.version.supporterskill, deleteDefaultData_SupporterAbility ) );
	}

	// サポータースキル不要項目のフィルタ
	void deleteDefaultData_SupporterAbility(Dictionary<string, object> dic )
	{
		// The filter edits the response dictionary in place before conversion; responses without
		// the key are left untouched.
		if( dic.ContainsKey( "supporterskill" ) == true )				// サポータースキルマスターの存在をチェック
		{
			object obj = dic[ "supporterskill" ];
			// The as-cast yields null for a value that is not a list, and the null and empty
			// checks then skip the loop.
			List<object> list = obj as List<object>;

			if( list != null && list.Count > 0 ){
				// Each entry is cast with as, so a non-dictionary entry becomes null, and the
				// Int32 and Int64 helpers return at once on a null dictionary.
				for(int i=0;i<list.Count;i++){
					
					//Dictionaryチェック
					Dictionary<string, object> _dicOne = list[i] as Dictionary<string, object>;

					//string
					deleteDefaultData_sub_string( _dicOne, "name" , string.Empty );
					// Text fields are passed with an empty default, numeric fields with zero, so
					// only keys whose values match these defaults are candidates for removal.
					deleteDefaultData_sub_string( _dicOne, "text" , string.Empty );

					//float
					deleteDefaultData_sub_float( _dicOne, "param0" , (float)0 );
					// Every param key from param0 to param6 is checked against 0f; each one is
					// checked on its own.
					deleteDefaultData_sub_float( _dicOne, "param1" , (float)0 );
					deleteDefaultData_sub_float( _dicOne, "param2" , (float)0 );
					deleteDefaultData_sub_float( _dicOne, "param3" , (float)0 );
					deleteDefaultData_sub_float( _dicOne, "param4" , (float)0 );
					deleteDefaultData_sub_float( _dicOne, "param5" , (float)0 );
					deleteDefaultData_sub_float( _dicOne, "param6" , (float)0 );

					//int
					deleteDefaultData_sub_Int32( _dicOne, "iParam0" , 0 );

					//long
					deleteDefaultData_sub_Int64( _dicOne, "flag" , (long)0 );

					// With default 0, sub_Int32 removes abi keys holding 0, 0L, 0f, false, null,
					// "" or "0" (for example abi2 = "0" is dropped) and keeps abi2 = 3 or "03".
					deleteDefaultData_sub_Int32( _dicOne, "abi0" , 0 );
					deleteDefaultData_sub_Int32( _dicOne, "abi1" , 0 );
					deleteDefaultData_sub_Int32( _dicOne, "abi2" , 0 );
					deleteDefaultData_sub_Int32( _dicOne, "abi3" , 0 );

				}

			}

		}
	}



	//---------------------------------------------------------------------
	// 拠点リスト
	public void getMasterHomeList( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// The existence check looks for "homelist" in the response, which matches the
				// table name passed to masterDataGet.
				if( json.ContainsKey( "homelist" ) == true )		// マスターの存在をチェック
				{
					// home is cleared before the worker starts, as with the supporter skill
					// loader.
					DataManager.home.clear();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// The whole response, not the "homelist" subtree, is passed to
							// Json.ToObject, so home is matched against top-level response keys.
							Json.ToObject( DataManager.home, json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "所属地名情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, "homelist", DataManager.gameinfo.version.homelist ) );
	}




	//---------------------------------------------------------------------
	// 征服戦データ
	public void getMasterConquestData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// The response key "subjugation_expedition_info" differs from the table name
				// "subjugationexpeditioninfo" sent in the request, so the two strings must be
				// changed together.
				if( json.ContainsKey( "subjugation_expedition_info" ) == true )		// マスターの存在をチェック
				{
					DataManager.conquest.clearMaster();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// ToObjectArray2 builds a new array from the subtree and assigns it to
							// the field, replacing whatever clearMaster left there only once
							// conversion succeeds; on an exception the field keeps its cleared
							// state.
							DataManager.conquest.subjugation_expedition_info = Json.ToObjectArray2<ConquestExpenditionData>( json[ "subjugation_expedition_info" ] );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "討伐戦ステージ情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, "subjugationexpeditioninfo", DataManager.gameinfo.version.subjugationexpeditioninfo ) );
	}



	//---------------------------------------------------------------------
	// 武器作成マスター
	public void getMasterCreateWeapon( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				if( json.ContainsKey( "create_weap" ) == true )		// マスターの存在をチェック
				{
					// clearMaster releases the old recipes before the double collection below.
					DataManager.weaponRecipe.clearMaster();
					GC.Collect();
					// Waiting for finalizers between two collections lets the second Collect
					// reclaim objects that were only freed once their finalizers ran.
					GC.WaitForPendingFinalizers();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// Only the "create_weap" subtree is handed to the converter, unlike
							// loaders that pass the whole response.
							Json.ToObject( DataManager.weaponRecipe, json[ "create_weap" ] );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "武器作成マスターが異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );

		}, "create_weap", DataManager.gameinfo.version.create_weap ) );
	}


	//-------------------------------------------------------------------------
	// 探索マスター
	public void getMasterSearchMaterialData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( (System.Object data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// No clear step precedes this conversion, so search is filled on top of its
				// current contents.
				if( json.ContainsKey( "explorer_info" ) == true )		// マスターの存在をチェック
				{
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// Both this loader and the area loader below write into the same
							// DataManager.search object, each from its own full response.
							Json.ToObject( DataManager.search, json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "探索情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, "explorerinfo", DataManager.gameinfo.version.explorerinfo ) );
	}

	//-------------------------------------------------------------------------
	// 探索エリアマスター
	public void getMasterSearchMaterialAreaData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( System.Object data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// The area table is checked under "explorer_location" but requested as
				// "explorerlocation".
				if( json.ContainsKey( "explorer_location" ) == true )		// マスターの存在をチェック
				{
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// As with the explorer_info loader, the whole response goes into
							// search with no prior clear.
							Json.ToObject( DataManager.search, json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "探索エリア情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, "explorerlocation", DataManager.gameinfo.version.explorerlocation ) );
	}




	//---------------------------------------------------------------------
	// 武器錬金
	public void getMasterAlchemyData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				if( json.ContainsKey( "weapon_compose" ) == true )		// 武器錬金情報の存在をチェック
				{
					// No clear precedes this conversion, unlike the event alchemy loader, which
					// clears its store first.
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// alchemy is filled from the whole response, so its fields map to
							// top-level keys such as "weapon_compose".
							Json.ToObject( DataManager.alchemy, json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "武器錬金情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );

		}, "weaponcompose", DataManager.gameinfo.version.weaponcompose ) );
	}


	//-------------------------------------------------------------------------
	// 武器錬金(イベント限定)マスター
	public void getMasterAlchemyEventData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( System.Object data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				if( json.ContainsKey( "weapon_compose_event" ) == true )		// 武器錬金情報の存在をチェック
				{
					// ClearMaster is called on the main thread before the double collection, the
					// same order as the other clearing loaders.
					DataManager.alchemyEvent.ClearMaster();
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							Json.ToObject( DataManager.alchemyEvent, json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "武器錬金イベント情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, "weaponcomposeevent", DataManager.gameinfo.version.weaponcomposeevent ) );
	}



	//---------------------------------------------------------------------
	// 師弟関係のマスター情報
	public void getMasterTeacherData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				if( json.ContainsKey( "teacher_disciple" ) == true )		// 師弟関係のマスター情報の存在をチェック
				{
					DataManager.teacher.ClearMaster();
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// If masterData is null when the worker runs, a new MasterTeacherData
							// is created so the subtree below always has a target.
							if( DataManager.teacher.masterData == null )
							{
								DataManager.teacher.masterData = new MasterTeacherData();
							}
							// Only the "teacher_disciple" subtree is converted into masterData.
							Json.ToObject( DataManager.teacher.masterData, json[ "teacher_disciple" ] );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "師弟関係のマスター情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );

		}, "teacherdisciple", DataManager.gameinfo.version.teacherdisciple ) );
	}



	//---------------------------------------------------------------------
	// コラボイベントのマスター情報
	public void getMasterCollabo( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// The response key "place_event_bg" is checked although the table is requested as
				// "eventplace".
				if( json.ContainsKey( "place_event_bg" ) == true )		// コラボイベントのマスター情報の存在をチェック
				{
					DataManager.collabo.ClearMaster();
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// A new array replaces masterData once conversion finishes.
							DataManager.collabo.masterData = Json.ToObjectArray2<CollaboInfo>( json[ "place_event_bg" ] );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "コラボイベントのマスター情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );

		}, "eventplace", DataManager.gameinfo.version.eventplace ) );
	}



	//---------------------------------------------------------------------
	// 各種のマスター情報
	public void getMasterVarious( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// The check covers only "quest_event", and there is no clear step;
				// various.ToObject receives just that subtree.
				if( json.ContainsKey( "quest_event" ) == true )		// 各種のマスター情報の存在をチェック
				{
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							DataManager.various.ToObject( json[ "quest_event" ] );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "クエストイベント情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );

		}, "various", DataManager.gameinfo.version.various ) );
	}



	//---------------------------------------------------------------------
	// メニューのイベントバッジ
	public void getMasterEventBadgeData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				if( json.ContainsKey( "event_badge" ) == true )			// メニューのイベントバッジの存在をチェック
				{
					// The badge store is cleared before the double collection, and the worker then
					// fills it from the whole response.
					DataManager.eventBadge.ClearMaster();
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							Json.ToObject( DataManager.eventBadge, json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "メニューのイベントバッジ情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, "eventbadge", DataManager.gameinfo.version.eventbadge ) );
	}



	//---------------------------------------------------------------------
	// カジノ
	public void getMasterCasinoInfo( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// Either casino section is enough. The error is set only when both "casino_race"
				// and "high_and_low" are missing.
				if( (!json.ContainsKey("casino_race") ) && (!json.ContainsKey("high_and_low") ) )
				{
					// The JSON object is concatenated into the log line along with the error text.
					DebugUtils.LogError( "カジノ情報が異常です -" + json.ToString() );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
				else
				{
					// Here the collection runs before ClearMaster, the reverse of the order in the
					// other clearing loaders.
					GC.Collect();
					DataManager.casino.ClearMaster();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// The whole response is passed, so CreateMaster chooses which casino
							// sections to read.
							DataManager.casino.CreateMaster( json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
			}
			// The callback is invoked directly rather than through Invoke; the effect is the same.
			resultCallBack( result , subThread );
		}, "casinoinfo", DataManager.gameinfo.version.casinoinfo ));
	}

	/// <summary>
	/// Buys casino coins through a GET query; num sets both the quantity and the computed price.
	/// </summary>
	public void exchangeCasinoCoin( Action<DP_RESULT> resultCallBack, int num )
	{
		CheckInstance();

		// Price is num times config.casino_coin_price; for example num 5 with a coin price of 100
		// sends val=5 and price=500, so config must be loaded first for a real price.
		string to = "/exchange?kind=casino_shop&type=item&id=15&val="
			+num+"&price="+(num * DataManager.config.casino_coin_price)+"&shop_id=3";

		// No form is sent (null), and ErrorRetry.Infinite is passed as the retry mode for this
		// request.
		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			// Server data is dispatched before the callback, so state updated from the response is
			// already in place when the caller reacts.
			dispatchServerData( json );
			resultCallBack( result );
		},null, ErrorRetry.Infinite, null )));
	}



	/// <summary>
	/// Fetches a race table by tournament id and hands the raw response to the caller.
	/// </summary>
	public void getCasinoRacerData( Action<DP_RESULT, Dictionary<string, object> > resultCallBack, int id)
	{
		CheckInstance();

		string to = "/casino/racetable?tournament_id=" + id;

		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			// A null callback is allowed here; the response is still dispatched.
			if( resultCallBack != null ){ resultCallBack( result, json ); }
		},null, ErrorRetry.Infinite, null )));
	}

	/// <summary>
	/// The race id goes in the query string, while the bet string travels as the POST form field
	/// "bet_info".
	/// </summary>
	public void entryCasinoRacer( Action<DP_RESULT , Dictionary<string, object>> resultCallBack , int id , string bet )
	{
		CheckInstance();

		string to = "/casino/raceentry?race_id=" + id;
		UnityEngine.WWWForm form = new UnityEngine.WWWForm();
		form.AddField( "bet_info" , bet );

		// Passing the form, rather than null, is what sets the bet_info field on this request.
		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			if( resultCallBack != null ){ resultCallBack( result, json ); }
		},form, ErrorRetry.Infinite, null )));

	}

	/// <summary>
	/// Requests the result of a finished race by race id; the caller gets both the result code and
	/// the raw response.
	/// </summary>
	public void finishCasinoRace( Action<DP_RESULT , Dictionary<string, object>> resultCallBack , int id )
	{
		CheckInstance();

		string to = "/casino/raceresult?race_id=" + id;

		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			if( resultCallBack != null ){ resultCallBack( result, json ); }
		},null, ErrorRetry.Infinite, null )));
	}

	/// <summary>
	/// Enters a high-and-low game for a deck id and stage.
	/// </summary>
	public void entryCasinoHighAndLow( Action<DP_RESULT> resultCallBack , int id , int stage )
	{
		CheckInstance();

		string to = "/casino/entry_hal?deck_id=" + id  + "&stage=" + stage;

		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			// ContainsKey runs regardless of the result; the high-and-low data is updated only
			// when "entry" is present, and otherwise keeps its previous values.
			if( json.ContainsKey("entry") )
			{
				// The whole response is mapped into the shared _CasinoHighAndLowData object.
				Json.ToObject(DataManager.casino._CasinoHighAndLowData, json);
			}
			resultCallBack( result );
		},null, ErrorRetry.Infinite, null )));
	}

	/// <summary>
	/// high is sent as an integer query parameter alongside deck id and stage.
	/// </summary>
	public void startCasinoHighAndLow(Action<DP_RESULT> resultCallBack , int id , int stage , int high )
	{
		CheckInstance();

		string to = "/casino/start_hal?deck_id=" + id  + "&stage=" + stage + "&high=" + high;

		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			// The high-and-low data is refreshed only when the response carries "game_result".
			if( json.ContainsKey("game_result") )
			{
				Json.ToObject(DataManager.casino._CasinoHighAndLowData, json);
			}
			resultCallBack( result );
		},null, ErrorRetry.Infinite, null )));
	}

	public void endCasinoHighAndLow(Action<DP_RESULT> resultCallBack , int id , int stage )
	{
		CheckInstance();

		string to = "/casino/end_hal?deck_id=" + id  + "&stage=" + stage;

		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			// The high-and-low state is cleared on every response, whatever the result code.
			DataManager.casino._CasinoHighAndLowData.ClearData();
			resultCallBack( result );
		},null, ErrorRetry.Infinite, null )));
	}

	public void startCasinoRoulette(Action<DP_RESULT> resultCallBack )
	{
		CheckInstance();

		string to = "/casino/roulette";

		StartCoroutine(( _provider.callAPI( to, ( data ) => {
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			// casino_data is updated only when "lot_data" is present; the whole response is mapped
			// into it.
			if( json.ContainsKey("lot_data") )
			{
				Json.ToObject( DataManager.casino.casino_data, json ); 
			}
			resultCallBack( result );
		},null, ErrorRetry.Infinite, null )));
	}



	//---------------------------------------------------------------------
	// 深淵の渦
	public void getMasterUzuData( Action<DP_RESULT, Thread> resultCallBack )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// Both "uzu" and "stage" must be present; either one missing gives
				// ERR_DATA_MISMATCH.
				if( json.ContainsKey( "uzu" ) == true && json.ContainsKey( "stage" ) == true )		// マスターの存在をチェック
				{
					DataManager.Uzu.ClearMaster();
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// The table is requested as "uzuinfo" with the gameinfo version field
							// uzu, and the whole response fills DataManager.Uzu.
							Json.ToObject( DataManager.Uzu, json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					DebugUtils.LogError( "深淵の渦情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, "uzuinfo", DataManager.gameinfo.version.uzu ) );
	}




	//---------------------------------------------------------------------
	// マスター共通: key のマスターを取得し、dataKey があれば別スレッドで convert に渡す
	private void getMasterData( Action<DP_RESULT, Thread> resultCallBack, string key, int version, string dataKey, Action<Dictionary<string, object>> convert )
	{
		CheckInstance();
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Thread subThread = null;
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// Only dataKey is checked; convert receives the whole response and picks the parts
				// it needs.
				if( json.ContainsKey( dataKey ) == true )		// マスターの存在をチェック
				{
					// This shared path has no clear step, so a convert delegate that must start
					// from an empty store has to clear it itself, as the repeat mission loader
					// does.
					GC.Collect();
					// 変換作業はいったん別スレッドに処理させる
					subThread = new Thread( new ThreadStart( ( ) => { 
						try
						{
							// convert runs on the worker thread, so it must not touch APIs that
							// are limited to the main thread.
							convert( json );
						}
						catch( System.Exception ex )
						{ 
							DebugUtils.LogError( "Exception message:" + ex.Message + "\n stack:" + ex.StackTrace );
						}
					} ) );
					subThread.Start();
					// 確実にスレッドを開始させるために実行権を譲る
					Thread.Sleep( 0 );
				}
				else
				{
					// The error text is built from key, so the log names the requested table.
					DebugUtils.LogError( key + " のマスター情報が異常です" );
					result = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack.Invoke( result, subThread );
		}, key, version ) );
	}

	// 定数設定(毎回取得する)
	public void getConstConfig( Action<DP_RESULT, Thread> resultCallBack )
	{
		// config uses version 0 instead of a gameinfo field, and only the "config" subtree is
		// mapped.
		getMasterData( resultCallBack, "config", 0, "config", ( json ) => Json.ToObject( DataManager.config, json[ "config" ] ) );
	}

	// ダウンロードファイル一覧
	public void getMasterFileList2( Action<DP_RESULT, Thread> resultCallBack )
	{
		// The file list is built by file.FromObject from the "bundleinfo" subtree on a worker
		// thread.
		getMasterData( resultCallBack, "bundleinfo", DataManager.gameinfo.version.bundleinfo, "bundleinfo", ( json ) => DataManager.file.FromObject( json[ "bundleinfo" ] ) );
	}

	// ダウンロードファイル一覧(一括ダウンロード用。いつも最新を取得する)
	public void getMasterFileList( Action<DP_RESULT> resultCallBack, ErrorRetry retry )
	{
		// This variant uses callAPI with a caller-chosen retry mode and converts on the coroutine
		// callback itself, so no thread is returned.
		CheckInstance();
		StartCoroutine( _provider.callAPI( "/master/bundleinfo", ( data ) =>
		{
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			if( result == DP_RESULT.OK )
			{
				// A missing key passes null to FromObject while the result stays OK.
				DataManager.file.FromObject( json.ContainsKey( "bundleinfo" ) ? json[ "bundleinfo" ] : null );
			}
			resultCallBack( result );
		}, null, retry, null ) );
	}

	// キャラクター
	public void getMasterCharaInfo( Action<DP_RESULT, Thread> resultCallBack )
	{
		// Characters go through the intermediate daCharacter_J, which is then copied into chara
		// and sorted.
		getMasterData( resultCallBack, "charainfo", DataManager.gameinfo.version.charainfo, "charainfo", ( json ) => {
			daCharacter_J datJson = new daCharacter_J();
			Json.ToObject( datJson, json );
			datJson.ToObject( DataManager.chara );
			DataManager.chara.SortList();
		} );
	}

	// エピソード
	public void getMasterEpisodeData( Action<DP_RESULT, Thread> resultCallBack )
	{
		// createEpisodeList receives the whole response.
		getMasterData( resultCallBack, "episodeinfo", DataManager.gameinfo.version.episodeinfo, "episodeinfo", ( json ) => DataManager.episode.createEpisodeList( json ) );
	}

	// キャラクターのモーション
	public void getMasterMotionList( Action<DP_RESULT, Thread> resultCallBack )
	{
		getMasterData( resultCallBack, "motionlist", DataManager.gameinfo.version.motionlist, "motionlist", ( json ) => DataManager.motionlist.ToObject( json[ "motionlist" ] ) );
	}

	// 武器(weaponlist, evolve, reinforce がそろっていること)
	public void getMasterWeaponList( Action<DP_RESULT, Thread> resultCallBack )
	{
		// weapon is filled from the whole response, so it reads the sibling keys named in the
		// comment above, then it is sorted.
		getMasterData( resultCallBack, "weaponlist", DataManager.gameinfo.version.weaponlist, "weaponlist", ( json ) => {
			Json.ToObject( DataManager.weapon, json );
			DataManager.weapon.SortList();
		} );
	}

	// スキル
	public void getMasterSkillList( Action<DP_RESULT, Thread> resultCallBack )
	{
		// Skills use the intermediate daSkill_J the same way, ending with a sort of
		// DataManager.skill.
		getMasterData( resultCallBack, "skilllist", DataManager.gameinfo.version.skilllist, "skilllist", ( json ) => {
			daSkill_J datJson = new daSkill_J();
			Json.ToObject( datJson, json );
			datJson.ToObject( DataManager.skill );
			DataManager.skill.SortList();
		} );
	}

	// アイテム
	public void getMasterItemList( Action<DP_RESULT, Thread> resultCallBack )
	{
		getMasterData( resultCallBack, "itemlist", DataManager.gameinfo.version.itemlist, "itemlist", ( json ) => Json.ToObject( DataManager.item, json ) );
	}

	// ワールド・エリア・場所
	public void getMasterPlaceInfo( Action<DP_RESULT, Thread> resultCallBack )
	{
		// The world info subtree is cast to a dictionary; a non-dictionary value reaches
		// createAreaInfo as null.
		getMasterData( resultCallBack, "worldinfo", DataManager.gameinfo.version.worldinfo, "worldinfo", ( json ) => DataManager.map.createAreaInfo( json[ "worldinfo" ] as Dictionary<string, object> ) );
	}

	// クエスト(種類ごとのリストのリスト)。キャラクターとエピソードの後に読む
	public void getMasterQuestData( Action<DP_RESULT, Thread> resultCallBack )
	{
		getMasterData( resultCallBack, "questdigest", DataManager.gameinfo.version.questdigest, "questdigest", ( json ) => {
			// The same list object is passed to both the quest digest builder and the episode
			// merge, in that order.
			List<object> questAllList = json[ "questdigest" ] as List<object>;
			DataManager.quest.createQuestDigest( questAllList );
			DataManager.episode.mergeQuestInfo( questAllList );
		} );
	}

	// ミッション
	public void getMasterMissionData( Action<DP_RESULT, Thread> resultCallBack )
	{
		getMasterData( resultCallBack, "missionlist", DataManager.gameinfo.version.missionlist, "missionlist", ( json ) => DataManager.missionlist.CreateMissionList( json[ "missionlist" ] ) );
	}

	// 繰り返しミッション
	public void getMasterRepeatMissionData( Action<DP_RESULT, Thread> resultCallBack )
	{
		getMasterData( resultCallBack, "repeatmissionlist", DataManager.gameinfo.version.repeatmissionlist, "repeatmissionlist", ( json ) => {
			// Repeat missions are cleared inside the worker right before they are rebuilt, because
			// getMasterData itself never clears.
			DataManager.missionlist.clearRepeatMission();
			DataManager.missionlist.CreateRepeatMissionList( json[ "repeatmissionlist" ] );
		} );
	}

	// 図鑑
	public void getMasterBookData( Action<DP_RESULT, Thread> resultCallBack )
	{
		getMasterData( resultCallBack, "booklist", DataManager.gameinfo.version.booklist, "booklist", ( json ) => Json.ToObject( DataManager.booklist, json ) );
	}

	// バトル背景
	public void getMasterBattleInfo( Action<DP_RESULT, Thread> resultCallBack )
	{
		getMasterData( resultCallBack, "battleinfo", DataManager.gameinfo.version.battleinfo, "battleinfo", ( json ) => {
			DataManager.battleinfo.ToObject( json[ "battleinfo" ] );
			DataManager.battleinfo.SortList();
		} );
	}

	// ボスの行動・スキル
	public void getMasterBossInfo( Action<DP_RESULT, Thread> resultCallBack )
	{
		// The table is requested as "bossinfo", but the response must contain "bosspattern".
		getMasterData( resultCallBack, "bossinfo", DataManager.gameinfo.version.bossinfo, "bosspattern", ( json ) => {
			daBattleBossParameter_J datJson = new daBattleBossParameter_J();
			Json.ToObject( datJson, json );
			datJson.ToObject( DataManager.bossparameter );
			DataManager.bossparameter.SortList();
		} );
	}



	//---------------------------------------------------------------------
	// 課金 -デバッグ版
	public void debugPurchase( Action<DP_RESULT> resultCallBack, int stoneNum )
	{
		CheckInstance();
		// stoneNum is appended to the query as add_cnt, and the response is dispatched before the
		// callback.
		StartCoroutine( _provider.callAPI( "/dev/debug_user/add_stone?add_cnt=" + stoneNum, ( data ) =>
		{
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );

			resultCallBack.Invoke( result );
	}, null, ErrorRetry.Infinite, null ) );
	}




	//---------------------------------------------------------------------
	// チュートリアルスキップ
	public void debugTutorialSkip(Action<DP_RESULT> resultCallBack, int step)
	{
		CheckInstance();
		// step is passed as a query parameter, and the callback gets only the result code.
		StartCoroutine( _provider.callAPI( "/dev/debug_user/skip_tutorial?step=" + step, ( data ) =>
		{
			Dictionary<string, object> json = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult( json );
			dispatchServerData( json );
			resultCallBack.Invoke( result );
		}, null, ErrorRetry.Infinite, null ) );
	}




	//---------------------------------------------------------------------
	// クエストのマスター情報 -デバッグ版
	public void getDebugQuestMaster(Action<DP_RESULT, QuestMaster[]> resultCallBack)
	{
		// The parse runs synchronously in the coroutine callback with version 0, and no thread is
		// returned.
		StartCoroutine( _provider.masterDataGet( ( data ) =>
		{
			Dictionary<string, object> json = data as Dictionary<string, object>;
			// result starts as OK rather than coming from getAPIResult, so only the presence of
			// "questinfo" decides the outcome.
			DP_RESULT result = DP_RESULT.OK;
			QuestMaster[] quest = null;
			if( json.ContainsKey( "questinfo" ) == true )								// クエストのマスター情報の存在をチェック
			{
				List<object> questList = json[ "questinfo" ] as List<object>;
				// The array is sized to the list, so each index matches the entry at the same
				// position.
				quest = new QuestMaster[ questList.Count ];
				for( int i = 0; i < questList.Count; i++ )
				{
					Dictionary<string, object> dic = questList[i] as Dictionary<string, object>;
					quest[i] = new QuestMaster();
					Json.ToObject( quest[i], dic );
					if (quest [i].drama != null) {
						// dramadata gets one row per name in chapter_list; rows stay null when the
						// raw "drama" dictionary has no data for that chapter.
						int chapterNum = quest [i].drama.chapter_list.Length;
						quest [i].drama.dramadata = new string[chapterNum][];
						int j = 0;
						foreach (string s in quest[i].drama.chapter_list) {
							if (dic.ContainsKey ("drama")) {
								Dictionary<string, object> dic_drama = dic ["drama"] as Dictionary<string, object>;
								if (dic_drama.ContainsKey ("chapter_data_list")) {
									Dictionary<string, object> chapter_data_list = dic_drama ["chapter_data_list"] as Dictionary<string, object>;
									// Chapter lines are read from the raw dictionary by chapter
									// name, because Json.ToObject does not fill dramadata.
									if (chapter_data_list.ContainsKey (s)) {
										List<object> lines = chapter_data_list [s] as List<object>;
                                        
										quest[i].drama.dramadata[j] = new string[lines.Count];
										for (int k = 0; k < lines.Count; k++) {
											// Lines are cast with as, so a non-string line is
											// stored as null.
											quest [i].drama.dramadata [j] [k] = lines[k] as string;	
										}
									}
								}
							}
							// j advances even for skipped chapters, which keeps rows aligned: with
							// chapter_list ["a","b"] and data only for "b", row 0 stays null and
							// row 1 is filled.
							j++;
						}
					}
				}
			}
			else
			{
                // Without "questinfo", quest stays null and the callback gets ERR_DATA_MISMATCH.
                DebugUtils.LogError( "クエスト情報が異常です" );
				result = DP_RESULT.ERR_DATA_MISMATCH;
			}

			//メインスレッドでセットor呼ぶ関数
			resultCallBack.Invoke( result , quest );
		}, "questinfo", 0 ) );
	}


	//---------------------------------------------------------------------
	// フィルタ
	private static void deleteDefaultData_sub_Int32(Dictionary<string, object> dic, string strKey , int defaultValue )
	{
		// A null dictionary or a missing key leaves the dictionary unchanged.
		if(dic == null || !dic.ContainsKey( strKey )) return;

		//存在する
		object obj = dic[ strKey ];
		// A null value is treated as 0, so with default 0 a key holding null is removed.
		if( obj == null ) obj =  0;

		// The comparison branches on the runtime type of the parsed value, and any type not
		// listed, such as double, reaches the empty else and the key is kept.
		System.Type t = obj.GetType();

		if( t == typeof( Int32 ) ){
			Int32 value = (Int32)obj;
			if( (value).CompareTo( defaultValue ) == 0 ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( String ) ){
			string value = (string)obj;
			// Strings are removed when empty or equal to the formatted default; with default 0,
			// "0" and "" are removed but "00" is kept.
			if( string.IsNullOrEmpty(value) || value == string.Format("{0}",defaultValue)  ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( Int64 ) ){
			Int64 value = (Int64)obj;
			if( (value).CompareTo( (Int64)defaultValue ) == 0 ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( float ) ){
			float value = (float)obj;
			if( (value).CompareTo( (float)defaultValue ) == 0 ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( Boolean ) ){
			Boolean value = (Boolean)obj;
			// A nonzero default maps to true and zero maps to false; with default 0, false is
			// removed and true is kept.
			if( (value).CompareTo( ( ( defaultValue ) == 0 ? false : true ) ) == 0 ){
				dic.Remove( strKey );
			}
		}else{
		}
	}
	private static void deleteDefaultData_sub_Int64(Dictionary<string, object> dic, string strKey , Int64 defaultValue )
	{
		// Same early return as the Int32 helper, for a null dictionary or a missing key.
		if(dic == null || !dic.ContainsKey( strKey )) return;
		
		//存在する
		object obj = dic[ strKey ];
		// Null is replaced with 0L so the Int64 branch below compares it with the default.
		if( obj == null ) obj =  0L;
		
		System.Type t = obj.GetType();
	
		if( t == typeof( Int32 ) ){
			Int32 value = (Int32)obj;
			// Int32 values are widened to Int64 before comparison, so 0 matches a default of 0L.
			if( defaultValue.CompareTo( (Int64)value ) == 0 ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( String ) ){
			string value = (string)obj;
			if( string.IsNullOrEmpty(value) || value == string.Format("{0}",defaultValue)  ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( Int64 ) ){
			Int64 value = (Int64)obj;
			if( value.CompareTo( defaultValue ) == 0 ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( float ) ){
			float value = (float)obj;
			// The float is cast to Int64, which truncates toward zero: with default 0, a value of
			// 0.5f becomes 0 and the key is removed.
			if( defaultValue.CompareTo( (Int64)value ) == 0 ){
				dic.Remove( strKey );
			}
		}else if( t == typeof( Boolean ) ){
			Boolean value = (Boolean)obj;
			// Boolean values are checked against false for a zero default and true otherwise, as
			// in the Int32 helper.
			if( (value).CompareTo( ( ( defaultValue ) == 0L ? false : true ) ) == 0 ){
				dic.Remove( strKey );
			}
		}else{
		}
	}
}
