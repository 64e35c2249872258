/*
 * Hosts one embedded web view, found by its GameObject name, and turns messages sent from the page
 * into game navigation. CreateWebViewInstance destroys any earlier view, builds a GameObject
 * carrying both WebViewer and WebViewObject, sets the session id cookie when a session exists,
 * loads the URL and keeps the parent object in static state. Each message from the page is split
 * at the first '?' into a command and an '&'-separated query. The parent is told about the command
 * through SendMessage, and then the switch changes the game sequence, loads a new page, or sets
 * flags the parent can poll. The view is hidden each frame while the transition state is 0, and it
 * is destroyed on any scene load other than Lottery or Reward.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Ionic.Zlib;
using Ionic.Zip;

public class WebViewer : MonoBehaviour {

	/// <summary>
	/// Receives the "WebView"+command messages and the Exchange request. It is static, so it
	/// outlives each view and keeps the last parent given. Nothing in this class clears it.
	/// </summary>
	static GameObject _parent = null;

	/// <summary>
	/// Set only by GoScenario, and never cleared in this class.
	/// </summary>
	public bool _closeReq = false;
	/// <summary>
	/// Refreshed from the view on FinishLoad and forced true by a CanGoBack message. Only
	/// FinishLoad can turn it back to false.
	/// </summary>
	public bool _canGoBack = false;
	/// <summary>
	/// Set on LoadError as well as FinishLoad, so anything waiting for the page stops waiting even
	/// when the load failed. It is never reset here.
	/// </summary>
	public bool _finishLoad = false;

	/// <summary>
	/// Blocks a second GoUzu while the opening request is in flight. The request callback clears it
	/// on both the error path and the success path.
	/// </summary>
	public bool _uzuLoading = false;

	/// <summary>
	/// The window's x and y become the first two margins, and its far edges become the last two.
	/// For example, Rect(10,20,300,400) gives margins 10,20,310,420.
	/// </summary>
	public static GameObject CreateWebViewInstance(Rect window, string url, GameObject parent)
	{
		// Lookups go by the name "WebViewObject", so an older view would clash with the new one.
		// Unity defers destruction to the end of the frame, so a name lookup in the same frame may
		// still return the old object.
		GameObject.Destroy( FindWebViewInstance(null, false));

		// Create GameObject
		var o = new GameObject("WebViewObject");
		WebViewer webViewer = o.AddComponent<WebViewer>();
		// Init hands the WebViewer's WebViewCallback to the view, so page messages are handled by
		// the component created alongside it.
		WebViewObject webViewObject = o.AddComponent<WebViewObject>();

		// Setup WebView
		webViewObject.Init (webViewer.WebViewCallback, true, AppInit.userAgent);
		webViewObject.SetMargins ((int)window.x, (int)window.y, (int)(window.x + window.width), (int)(window.y + window.height));

		// The sid cookie is set only when both session and accessor exist; otherwise the page
		// loads without it.
		if( DataManager.session != null && DataManager.accessor != null ) {
			string cookie = "sid";
			string cookieValue = DataManager.session.sid;
			string path = "/";
			string domain = DataManager.accessor.provider.ServerDomain;

			// WebViews shares the same NSHTTPCookieStrage
			webViewObject.SetCookie( cookie, cookieValue, path, domain);
		}

		// The URL is loaded after the cookie is set, so the first request can carry it.
		webViewObject.LoadURL(url);
		webViewObject.SetVisibility(true);

		// The parent is stored after the view exists. Later callbacks route SendMessage to it.
		_parent = parent;

		return o;
	}


	/// <summary>
	/// Looks the view up by name, so only the first object with that name is destroyed.
	/// </summary>
	public static void DestroyWebViewInstance()
	{
		// すでにインスタンスがある場合破棄
		GameObject webviewObj = GameObject.Find("WebViewObject");
		if(webviewObj)
		{
			GameObject.Destroy(webviewObj);
		}
	}


	/// <summary>
	/// Returns the first object named "WebViewObject", or null. A non-null parent replaces the
	/// stored parent whenever the object is found, even if the visibility check then returns null.
	/// </summary>
	public static GameObject FindWebViewInstance(GameObject parent, bool visibleOnly)
	{
		GameObject webviewObj = GameObject.Find("WebViewObject");

		if( webviewObj )
		{
			if( parent != null ){
				_parent = parent;
			}

			if( visibleOnly ) {
				WebViewObject w = webviewObj.GetComponent<WebViewObject>();
				if( w == null || !w.GetVisibility() ){
					webviewObj = null;
				}
			}
		}

		return webviewObj;
	}


	void Update()
	{
		// Only hides the view; nothing here shows it again once the state changes.
		if( SequenceManager.GetTransitionState() == 0 ){
			if( base.GetComponent<WebViewObject>().GetVisibility() ){
				base.GetComponent<WebViewObject>().SetVisibility(false);
			}
		}
	}


	void OnLevelWasLoaded(int level){
		string loadedLevelName = Application.loadedLevelName;

		// Any scene other than these two removes the view, so it survives only into the Lottery
		// and Reward scenes.
		if( loadedLevelName != "Lottery" &&  loadedLevelName != "Reward" ){
			// 消す
			GameObject.Destroy( base.gameObject );
		}
	}


	/// <summary>
	/// Loads only into a visible view found by name. If the view is hidden, the navigation is
	/// dropped.
	/// </summary>
	void UpdateURL(string url)
	{
		GameObject webviewObj = FindWebViewInstance(null, true);

		if( webviewObj != null )
		{
			WebViewObject w = webviewObj.GetComponent<WebViewObject>();
			if( w != null ){
				w.LoadURL(url);
			}
		}
	}

	/// <summary>
	/// Example: "GoGacha?area=3&amp;place=1" gives the command "GoGacha" and the param
	/// "area=3&amp;place=1". Every query case splits pairs on '=' and skips any pair that doesn't
	/// split into exactly two parts.
	/// </summary>
	void WebViewCallback(string msg)
	{
		string command = string.Empty;
		string param = string.Empty;
		int pos = msg.IndexOf('?');

		// The test is pos > 0, so a message starting with '?' (pos 0) is used whole as the command
		// and matches no case.
		if( pos > 0 ){
			command = msg.Substring(0, pos);
			param = msg.Substring( msg.IndexOf('?') + 1);
		}else{
			command = msg;
			param = string.Empty;
		}

		if( _parent != null ){
			// The parent hears every command before the switch runs, e.g. "WebViewGoShop" with the
			// param. DontRequireReceiver means a parent without that method gives no error.
			_parent.SendMessage("WebView" + command, param, SendMessageOptions.DontRequireReceiver);
		}

		switch( command ){
		case "GoPresent":
			SequenceManager.ChangeSequence("Present");
			break;
		case "GoParty":
			SequenceManager.ChangeSequence("Party");
			break;
		case "GoCompose":
			SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
			SequenceManager.ChangeSequence("Compose");
			break;
		// A failed int.TryParse writes 0 to its output, so "area=abc" leaves areaId at 0 and fails
		// the check below.
		case "GoGacha":
			{
				// 地名ID取得
				int areaId = -1;
				int placeId = -1;
				string[] operand = param.Split('&');
				if( operand != null ){
					for( int i = 0; i < operand.Length; i++ ){
						string[] value = operand[i].Split('=');
						if( value.Length == 2 ){
							if( value[0] == "area" ){
								int.TryParse(value[1], out areaId);
							}else if( value[0] == "place" ){
								int.TryParse(value[1], out placeId);
							}
						}
					}
				}

				// 検証
				bool success = false;
				// The area id must be positive, but place 0 is allowed. If the area is missing,
				// disabled or capped, or the place is missing or disabled, global mode is chosen
				// instead, and Lottery is entered in every case.
				if( areaId > 0 && placeId >= 0 ){
					daAreaInfo areaInfo = DataManager.map.getAreaInfo(areaId);
					if( areaInfo != null && areaInfo.enable && areaInfo.isCapped == false ){
						daPlaceInfo placeInfo = areaInfo.getPlace(placeId);
						if( placeInfo != null && placeInfo.enable ){
							SeqLottery.SetAreaPlaceMode(areaId, placeId);
							success = true;
						}
					}
				}
				if( !success ){
					SeqLottery.SetGlobalMode();
				}
				SequenceManager.ChangeSequence("Lottery");
			}
			break;
		case "GoRing":
			{
				// A missing type stays 0 and an unparseable one becomes 0. Any integer is then
				// cast to RingMode as is.
				int type = 0;
				string[] operand = param.Split('&');
				if( operand != null ){
					for( int i = 0; i < operand.Length; i++ ){
						string[] value = operand[i].Split('=');
						if( value.Length == 2 ){
							if( value[0] == "type" ){
								int.TryParse(value[1], out type);
							}
						}
					}
				}

				SeqLottery.SetRingMode( (SeqLottery.RingMode)type );
				SequenceManager.ChangeSequence("Lottery");
			}
			break;
		case "GoHornorShop":
			SeqLottery.SetConquestShopMode();
			SequenceManager.ChangeSequence("Lottery");
			break;
		case "GoFriend":
			SequenceManager.ChangeSequence("Friend");
			break;
		case "GoShop":
			SequenceManager.ChangeSequence("Shop");
			break;
		case "GoMenu":
			SequenceManager.ChangeSequence("Option");
			break;
		case "GoWeb":
			// The param is passed to OpenURL exactly as received, without unescaping.
			Application.OpenURL(param);
			break;

		case "GoWebView":
			{
				// The param is treated as a path for getWebURL, and the result goes through
				// UpdateURL, so it reaches only a visible view.
				string url = DataManager.accessor.getWebURL(param);
				UpdateURL(url);
			}
			break;
		case "GoRaid":
			{
				string url = DataManager.accessor.getWebURL("web/raid");
				UpdateURL(url);
			}
			break;
		case "GoCover":
			{
				string url = DataManager.accessor.getWebURL("web/cover");
				UpdateURL(url);
			}
			break;
		case "GoSubjugation":
			{
				string url = DataManager.accessor.getWebURL("web/subjugation");
				UpdateURL(url);
			}
			break;
		case "GoScenario":
			{
				// シナリオクエストに移動する
				int scenarioId = -1;
				string[] operand = param.Split('&');
				foreach( var line in operand ){
					string[] value = line.Split('=');
					if( value.Length == 2 ){
						if( value[0] == "id" ){
							int.TryParse(value[1], out scenarioId);
						}
					}
				}

				// scenarioId stays -1 when no id pair is present and is passed on unchanged.
				SeqOption.ShowSelectedQuest(QuestType.Event, scenarioId);
				// シナリオポップアップを消す
				_closeReq = true;
			}
			break;
		// Uses fixed ids: world 1, area 1, town 0. The keys "LastFrom1" and "LastTo1" follow the
		// "LastFrom"+areaId pattern used below, with area 1.
		case "GoSPQuest":
			// 特別クエストのマップに飛ぶ
			SeqMap._currentMapType = SeqMap.MapType.Town;
			SeqMap._currentWorldID = 1;
			SeqMap._currentAreaID  = 1;
			SeqMap._currentTownID  = 0;
			PlayerPrefs.SetInt("WorldId", 1);
			PlayerPrefs.SetInt("LastFrom1" , 0);
			PlayerPrefs.SetInt("LastTo1"   , -1);
			SequenceManager.ChangeSequence("Map");
			break;
		case "GoCasino":
			{
				// エリア情報、街情報を取得する
				daAreaInfo areaInfo = DataManager.map.getAreaInfo( SeqMap._casinoAreaID );
				// In the checks that follow, break leaves the whole switch, so a failed check
				// changes no map state.
				if( areaInfo == null ){
					DebugUtils.Assert(false, "カジノエリアの情報が取得できません");
					break;
				}

				daPlaceInfo townInfo = areaInfo.getPlace( SeqMap._casinoTownID );
				if( townInfo == null ){
					DebugUtils.Assert(false, "カジノタウンの情報が取得できません");
					break;
				}

				// 場所が解放されていない
				if( townInfo.enable == false ){
					SequenceManager.SetErrorWindow( (bool res) => {
					}, "まだカジノに到達していません\nクエストをクリアしてカジノを目指そう！", "OK");
					break;
				}

				// 解放されているクエストがない
				if( townInfo.getQuests() == null || townInfo.getQuests().Length == 0 ){
					SequenceManager.SetErrorWindow( (bool res) => {}, "現在カジノは準備中です\n次回の開催をお待ちください", "OK");
					break;
				}

				SeqMap._currentMapType = SeqMap.MapType.Town;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID  = SeqMap._casinoAreaID;
				SeqMap._currentTownID  = SeqMap._casinoTownID;
				PlayerPrefs.SetInt("WorldId", 1);
				// The keys are built from the area id; area 5 with town 2 stores LastFrom5=2 and
				// LastTo5=-1.
				PlayerPrefs.SetInt("LastFrom" + SeqMap._casinoAreaID  , SeqMap._casinoTownID);
				PlayerPrefs.SetInt("LastTo" + SeqMap._casinoAreaID    , -1);
				SequenceManager.ChangeSequence("Map");
			}
			break;
		case "GoSpecifiedArea":
			{
				// 指定エリアに飛ぶ
				int areaId  = -1;
				int placeId = -1;
				string[] operand = param.Split('&');
				foreach( var line in operand ){
					string[] value = line.Split('=');
					if( value.Length == 2 ){
						if( value[0] == "area" ){
							int.TryParse(value[1], out areaId);
						}
						if( value[0] == "place" ){
							int.TryParse(value[1], out placeId);
						}
					}
				}

				// エリア情報、街情報を取得する
				daAreaInfo areaInfo = DataManager.map.getAreaInfo( areaId );
				// The parsed ids are not range-checked here; missing ids stay -1 and depend on the
				// lookups returning null.
				if( areaInfo == null ){
					DebugUtils.Assert(false, "エリアの情報が取得できません");
					break;
				}

				daPlaceInfo townInfo = areaInfo.getPlace( placeId );
				if( townInfo == null ){
					DebugUtils.Assert(false, "街の情報が取得できません");
					break;
				}

				// 場所が解放されていない
				if( townInfo.enable == false ){
					SequenceManager.SetErrorWindow( (bool res) => {
					}, "指定の場所に到達していません", "OK");
					break;
				}

				SeqMap._currentMapType = SeqMap.MapType.Town;
				// The world comes from the area's data, not the fixed world 1 used by the casino
				// and special quest jumps.
				SeqMap._currentWorldID = areaInfo.worldId;
				SeqMap._currentAreaID  = areaId;
				SeqMap._currentTownID  = placeId;
				PlayerPrefs.SetInt("WorldId", areaInfo.worldId);
				PlayerPrefs.SetInt("LastFrom" + areaId.ToString(), placeId);
				PlayerPrefs.SetInt("LastTo"   + areaId.ToString(), -1);
				SequenceManager.ChangeSequence("Map");
			}
			break;
		case "GoSpecifiedAreaOrMap":
			{
				// 指定エリアに飛ぶ
				int areaId  = -1;
				int placeId = -1;
				string[] operand = param.Split('&');
				foreach( var line in operand ){
					string[] value = line.Split('=');
					if( value.Length == 2 ){
						if( value[0] == "area" ){
							int.TryParse(value[1], out areaId);
						}
						if( value[0] == "place" ){
							int.TryParse(value[1], out placeId);
						}
					}
				}

				// エリア情報、街情報を取得する
				daAreaInfo areaInfo = DataManager.map.getAreaInfo(areaId);
				if( areaInfo == null ){
					DebugUtils.Assert(false, "エリアの情報が取得できません");
					break;
				}

				daPlaceInfo townInfo = areaInfo.getPlace(placeId);
				// A missing or locked town falls back to the area map. In that path, the town id
				// and the LastFrom/LastTo keys are left untouched.
				if( townInfo == null ){
					// 該当街情報がない場合はエリアマップに飛ばす
					SeqMap._currentMapType = SeqMap.MapType.Area;
					SeqMap._currentWorldID = areaInfo.worldId;
					SeqMap._currentAreaID  = areaId;
					PlayerPrefs.SetInt("WorldId", areaInfo.worldId);
					SequenceManager.ChangeSequence("Map");
					break;
				}

				// 場所が解放されていない場合はエリアマップに飛ばす
				if (townInfo.enable == false){
					SeqMap._currentMapType = SeqMap.MapType.Area;
					SeqMap._currentWorldID = areaInfo.worldId;
					SeqMap._currentAreaID  = areaId;
					PlayerPrefs.SetInt("WorldId", areaInfo.worldId);
					SequenceManager.ChangeSequence("Map");
					break;
				}

				SeqMap._currentMapType = SeqMap.MapType.Town;
				SeqMap._currentWorldID = areaInfo.worldId;
				SeqMap._currentAreaID  = areaId;
				SeqMap._currentTownID  = placeId;
				PlayerPrefs.SetInt("WorldId", areaInfo.worldId);
				PlayerPrefs.SetInt("LastFrom" + areaId.ToString(), placeId);
				PlayerPrefs.SetInt("LastTo"   + areaId.ToString(), -1);
				SequenceManager.ChangeSequence("Map");
			}
			break;
		case "GoUzu":
			{
				if( _uzuLoading ){
					break;
				}
				int uzuId = -1;
				int scId = -1;
				int areaId  = -1;
				string[] operand = param.Split('&');
				foreach( var line in operand ){
					string[] value = line.Split('=');
					if( value.Length == 2 ){
						if( value[0] == "uzid" ){
							int.TryParse(value[1], out uzuId);
						}
						if( value[0] == "scid" ){
							int.TryParse(value[1], out scId);
						}
						if( value[0] == "area" ){
							int.TryParse(value[1], out areaId);
						}
					}
				}

				UzuMasterData uzuMaster = DataManager.Uzu.GetUzuMaster( uzuId );
				if( uzuMaster == null ){
					DebugUtils.Assert(false, "深淵の渦の情報が取得できません  ID:" + uzuId + " scID:" + scId + " area:" + areaId);
					break;
				}

				UzuMasterSchedule schedule = uzuMaster.GetMasterSchedule( scId );
				if( schedule == null ){
					DebugUtils.Assert(false, "深淵の渦のスケジュールデータが取得できません  ID:" + uzuId + " scID:" + scId + " area:" + areaId);
				}

				// エリア情報、街情報を取得する
				daAreaInfo areaInfo = DataManager.map.getAreaInfo( areaId );
				if( areaInfo == null ){
					DebugUtils.Assert(false, "エリア情報が取得できません  ID:" + uzuId + " scID:" + scId + " area:" + areaId);
					break;
				}

				// 場所が解放されていない
				if( areaInfo.enable == false ){
					SequenceManager.SetErrorWindow( (bool res) => {
						// Unity destroyed objects compare equal to null, so the dialog callback
						// gives up if the viewer is gone before the player answers.
						if( this == null){
							return;
						}
						base.GetComponent<WebViewObject>().Reload();
					}, "指定の場所に到達していません", "OK");
					break;
				}

				// 期間外
				if( DataManager.Uzu.IsValid( uzuId, scId, areaId, DataManager.getServerTime()) == false ){
					SequenceManager.SetErrorWindow( (bool res) => {
						if( this == null){
							return;
						}
						base.GetComponent<WebViewObject>().Reload();
					}, "選択された深淵の渦は現在発生していません", "OK");
					break;
				}

				// 最後に参加した深淵の渦とスケジュールを更新
				DataManager.Uzu.MapSelectedUzuId = uzuId;
				DataManager.Uzu.MapSelectedScheduleId = scId;
				DataManager.Uzu.MapSelectedAreaId = areaId;

				SeqMap._currentMapType = SeqMap.MapType.Town;
				SeqMap._currentTownID = SeqMap._uzuTownID;
				UzuUserData userData = DataManager.Uzu.GetUzuUser( uzuId );

				// No user record for this id means a first entry. The view is hidden, then the
				// opening drama is fetched and played in Event, which returns to Map.
				if( userData == null ){
					// 新規参加の場合

					_uzuLoading = true;

					// ガチャを消す
					base.GetComponent<WebViewObject>().SetVisibility(false);

					SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.getUzuOpening( (DP_RESULT res, daDrama dramaData) => {
						SequenceManager.ShowProgressIcon(false);
						// The assert reports, and the null test below keeps the callback from
						// touching a destroyed component.
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if( this == null ){
							return;
						}
						if( res != DP_RESULT.OK ){
							_uzuLoading = false;

							// 表示を戻す
							base.GetComponent<WebViewObject>().SetVisibility(true);

							// The error text includes the numeric DP_RESULT value.
							SequenceManager.SetErrorWindow( (bool r) => {}, "エラーが発生したため深淵の渦に入れませんでした。\n(Err:" + (int)res + ")", "OK");
							return;
						}

						_uzuLoading = false;

						SeqEvent.SetDramaInfo(dramaData, "Map");
						SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
					}, uzuId);
				}else{
					// 参加済みの場合
					SeqMap._currentMapType = SeqMap.MapType.Town;
					SeqMap._currentTownID = SeqMap._uzuTownID;
					SequenceManager.ChangeSequence("Map");
				}
			}
			break;
		case "GoExplorer":
			SequenceManager.ChangeSequence("SearchMaterial");
			break;

		case "StartLoadWithRequest":
			{
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			}
			break;
		case "FinishLoad":
			// 戻れるか
			_canGoBack = base.GetComponent<WebViewObject>().CanGoBack();
			// ロード完了
			_finishLoad = true;
			break;
		case "CanGoBack":
			// 戻れる
			_canGoBack = true;
			break;
		case "LoadError":
			// ロード完了させる
			_finishLoad = true;

			// エラーが発生した
			SequenceManager.SetErrorWindow( (bool res) => {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null ){
					return;
				}
				if( res ){
					// リトライ
					base.GetComponent<WebViewObject>().Reload();
				}
			}, "[D61900]サーバとの通信に失敗しました[-]\n\n電波状況を確認し、改善されない場合は\nサーバが混み合っている可能性があります。\n時間をあけて再度お試しください。", "リトライ", "あきらめる");
			break;
		case "CopyClipboard":
			{
				// クリップボードコピー
				if( param.Length > 0 ){
					bool dialog = false;
					string cpStr = string.Empty;

					string[] operand = param.Split('&');
					foreach( var line in operand ){
						// A raw '=' inside the text makes the pair split into more than two parts,
						// so it is skipped; an escaped "%3D" is kept and unescaped.
						string[] value = line.Split('=');
						if( value.Length == 2 ){
							if( value[0] == "text" ){
								cpStr = System.Uri.UnescapeDataString(value[1]);
							}
							if( value[0] == "dialog" ){
								// Any value other than "0", including an empty one, turns the
								// dialog on.
								dialog = (value[1] != "0") ? true : false;
							}
						}
					}

					// コピー
					NativePlugin.SetClipBoard(cpStr);

					// ダイアログを表示
					if( dialog ){
						SequenceManager.SetErrorWindow( (bool res) => {}, "コピーしました", "OK");
					}
				}	
			}
			break;
		case "CompMapEvent":
			{
				// The ended message appears only between event_end and dist_end. Past dist_end,
				// the code falls through to the playable check.
				if(DataManager.gameinfo.cover.event_end < DataManager.getServerTime() &&  DataManager.gameinfo.cover.dist_end > DataManager.getServerTime()) {
					SequenceManager.SetErrorWindow( (bool res) => {}, "戦の年代記イベントは終了しました", "OK");
					break;
				}
				// The area id is read before any request, so the nested callbacks use the value
				// from when the command arrived.
				int areaId = DataManager.gameinfo.cover.area_id;
				// If the player cannot play, the command does nothing.
				if( DataManager.cover.isPlayable ) {
					// A negative point is handled by refreshing the data and playing the opening
					// drama first. Otherwise the player goes straight to the area map.
					if(DataManager.cover.point < 0) {
						SequenceManager.ShowProgressIcon(true);
						DataManager.accessor.updateCoverData( (DP_RESULT ret) => {
							// On failure, only the progress icon is cleared, and the view stays
							// where it was.
							if( ret != DP_RESULT.OK ){
								SequenceManager.ShowProgressIcon(false);
								return;
							}
							DataManager.accessor.getCoverOpeninng( (DP_RESULT res, daDrama dramaData) => {
								SequenceManager.ShowProgressIcon(false);
								DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
								if( this == null ){
									return;
								}
								if( res != DP_RESULT.OK ){
									return;
								}

								SeqEvent.SetDramaInfo(dramaData, "Map");
								SeqMap._currentAreaID = areaId;
								SeqMap._lastAreaID = -1;
								SeqMap._currentMapType = SeqMap.MapType.Area;
								SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
							});
						});
					} else {
						SeqMap._currentAreaID = areaId;
						SeqMap._lastAreaID = -1;
						SeqMap._currentMapType = SeqMap.MapType.Area;
						SequenceManager.ChangeSequence("Map");
					}
				}
			}
			break;
		case "Exchange":
			{
				// 交換
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

				// The first slot receives every pair except text, rejoined with '&'; the second
				// receives the unescaped text.
				string[] addData = {"",""};
				string[] operand = param.Split('&');
				List<string> param2 = new List<string>();

				string text = string.Empty;
				string type = string.Empty;
				string page = string.Empty;
				// Pairs keep their original order and escaping. Pairs that don't split into two
				// parts are kept as they stand.
				foreach( var line in operand ){
					string[] value = line.Split('=');
					if( value.Length == 2 ){
						if( value[0] == "text" ){
							text = System.Uri.UnescapeDataString(value[1]);
						}else if( value[0] == "type" ){
							type = System.Uri.UnescapeDataString(value[1]);
							param2.Add(line);
						}else if( value[0] == "page" ){
							page = System.Uri.UnescapeDataString(value[1]);
							param2.Add(line);
						}else{
							param2.Add(line);
						}
					}else{
						param2.Add(line);
					}
				}

				// Example: "text=Hi%20there&type=2&page=1" gives "type=2&page=1" and "Hi there".
				addData[0] = string.Join("&", param2.ToArray());
				addData[1] = text;

				// 確認ダイアログ
				_parent.SendMessage("CheckWebRequest", addData);
			}
			break;
		}
	}
}
