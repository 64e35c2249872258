/*
 * Sends player actions and queries to the game server and folds the replies back into client
 * state. Each public method builds an API path, sometimes with a WWWForm body, and starts a
 * coroutine on _provider. The reply callback casts the response to a dictionary, gets a DP_RESULT
 * from getAPIResult, passes the dictionary to dispatchServerData (in some methods only on OK),
 * reads any extra keys, and then calls the caller's callback. Several methods answer
 * ERR_API_NOT_MODIFIED at once, with no request, while their DataManager cache is still valid.
 * State is shared through DataManager, SeqReward's new-card list, _presentCardMergeMode,
 * _addCardArray and _nowTransactionID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// サーバーアクセスへのインタフェース
/// </summary>
public partial class DataAccessor : MonoBehaviour
{
    // --------------------------------------------------------------------
    // 勇者覚醒
    // --------------------------------------------------------------------
    public void entryBraveryTime( Action<DP_RESULT> resultCallBack )
	{
		// CheckInstance runs before any request is built, as in the other request methods here.
		CheckInstance();
        // jobsId stays empty when no conquest event is running, so the request goes out as
        // "/subjugation/brave?jid=" with nothing after the equals sign.
        string jobsId = string.Empty;

        if(DataManager.conquest.getCurrentCoquestEventData() != null)
        {
            jobsId = DataManager.conquest.getCurrentCoquestEventData().subjugation_id.ToString();
        }

		string param = "/subjugation/brave?jid=" + jobsId;
		// The lambda runs only when the coroutine delivers a response, so resultCallBack fires
		// asynchronously. The server data is dispatched only on OK, but the caller is told the
		// result either way.
		StartCoroutine(_provider.callAPI(param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult(dict);

			if (result == DP_RESULT.OK) {
				dispatchServerData(dict);
			}

			resultCallBack(result);
		}));
	}

    // --------------------------------------------------------------------
    // 討伐戦
    // --------------------------------------------------------------------
	// 開催中の討伐戦のID(無ければ空)
	private string currentConquestID()
	{
		// Gives the same jid rule as entryBraveryTime with a single lookup: the current event's
		// subjugation_id as a string, or an empty string when no event is running.
		ConquestEvent	current	= DataManager.conquest.getCurrentCoquestEventData();
		return (current != null) ? current.subjugation_id.ToString() : string.Empty;
	}

	// 討伐戦に入れるかの確認
	public void conquestCheck(Action<DP_RESULT> resultCallBack)
	{
		callDispatchAPI("/subjugation/check?jid=" + currentConquestID(), resultCallBack);
	}

	// 遠征の開始(部隊と段階の決定)
	public void conquestTry(Action<DP_RESULT> resultCallBack, int conqID, int stage, int brave)
	{
		// Unlike the other conquest calls, the event ID comes from the caller rather than the
		// current event. For example, conqID 12, stage 3 and brave 1 give
		// "/subjugation/try?jid=12&st=3&brave=1".
		callDispatchAPI("/subjugation/try?jid=" + conqID + "&st=" + stage + "&brave=" + brave, resultCallBack);
	}

	// 次のターンへ進む
	public void conquestProceed(Action<DP_RESULT> resultCallBack, int brave)
	{
		callDispatchAPI("/subjugation/proceed?jid=" + currentConquestID() + "&brave=" + brave, resultCallBack);
	}

	// 経過ターンを送って夜明けまで待機する
	public void execConquestPrepare(Action<DP_RESULT> resultCallBack)
	{
		callDispatchAPI("/subjugation/prepare?jid=" + currentConquestID(), resultCallBack);
	}

	// 経過ターンを送って撤退する
	public void execConquestWithdraw(Action<DP_RESULT> resultCallBack)
	{
		callDispatchAPI("/subjugation/withdraw?jid=" + currentConquestID(), resultCallBack);
	}

	// 天命石かアイテムで夜明けを早める
	public void conquestDawn(Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int itemID)
	{
		CheckInstance();
		// The enum is sent as its numeric value. item_id is appended only for USE_ITEM, so with
		// any other type itemID is ignored.
		string param = "/subjugation/dawn?jid=" + currentConquestID() + "&type=" + (int)type;
		if (type == ITEMUSE_TYPE.USE_ITEM) {
			param += "&item_id=" + itemID;
		}
		// This overload passes ErrorRetry.Infinite, where most calls in this file use the default
		// retry or ErrorRetry.Normal.
		StartCoroutine(_provider.callAPI(param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT result = getAPIResult(dict);

			if (result == DP_RESULT.OK) {
				dispatchServerData(dict);
			}

			resultCallBack(result);
		}, null, ErrorRetry.Infinite, null));
	}

    // --------------------------------------------------------------------
	/// <summary>
	/// ガチャ、合成、進化
	/// </summary>
	/// <returns>
	/// DP_RESULT	結果
	/// </returns>
	/// <param name="resultCallBack">Result call back.</param>
	/// <param name="param">Parameter.</param>
	/// <param name="apiString">API string.</param>
	public void execGacha(Action<DP_RESULT> resultCallBack, string param, string apiString )
    {
        CheckInstance();

		string apiParam;
		// The tutorial case is found by a substring search of the whole param string. For example,
		// "gid=5&tutorial=1" matches, and then apiString and the rest of param are discarded.
		int tutorialGachaIndex = param.IndexOf("tutorial=1");
		if( tutorialGachaIndex >= 0)
		{
			// In the tutorial the server is driven by the player's current tutorial step rather
			// than by the gacha parameters.
			apiParam = "/tutorial?tid=" + DataManager.user.player.tutorial;
		}
		else
		{
			// For example, apiString "gacha/draw" and param "gid=3" would give
			// "/gacha/draw?gid=3".
			apiParam = "/" + apiString + "?" + param;
		}
        StartCoroutine(
			_provider.callAPI( apiParam, (data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
                DP_RESULT res = getAPIResult(dict);
                if (res == DP_RESULT.OK)
                {
                    dispatchServerData(dict);
                    
					// Cards from present_card_list are read after dispatch. The reward list is
					// recreated first, so the list holds only this response's cards.
					if(dict.ContainsKey("present_card_list"))
					{
						List<object> obj = dict["present_card_list"] as List<object>;
						SeqReward.CreateNewCardList();
						foreach( Dictionary<string,object> dic in obj)
						{
							// Entries without "cid" are skipped. type defaults to 0 and is_new to
							// false. Each value goes through ToString and then Parse, so it can
							// arrive as a JSON number, a boolean or a string.
							if(dic.ContainsKey("cid"))
							{
								int cid = int.Parse(dic["cid"].ToString());
								int type = 0;
								if(dic.ContainsKey("type"))
								{
									type = int.Parse(dic["type"].ToString());
								}
								bool is_new = false;
								if(dic.ContainsKey("is_new"))
								{
									is_new = bool.Parse(dic["is_new"].ToString());
								}
								SeqReward.AddCardList( new CardInfo(cid, (CardType)type) {is_new = is_new} );
							}
						}
					}
				}
				
                resultCallBack(res);
            })
        );
    }

    // --------------------------------------------------------------------
    public void execCompose(Action<DP_RESULT> resultCallBack, long baseidx, long[] materials, int expup_id)
    {
        CheckInstance();

		// The snapshot is taken before the request so that composeInfo can compare the card's
		// pre-compose state with the state read after the response is dispatched.
		CardInfo before = DataManager.user.player.GetCardInfoByIndex(baseidx).DeepCopy();

		string param;
		// In the tutorial, baseidx, materials and expup_id are not sent, and the asserts below are
		// skipped.
		if( SequenceManager.IsTutorial() == true)
		{
			param = "/tutorial?tid=" + DataManager.user.player.tutorial;
		}
		else
		{
			DebugUtils.Assert(baseidx != 0, "無効なCardIndexが指定されました:" + baseidx );
			param = "/card/compose?ba=" + baseidx;
	        foreach (long n in materials)
	        {
				DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
				// Each material adds its own "mt" key. For example, baseidx 10, materials {21, 22}
				// and expup_id 0 give "/card/compose?ba=10&mt=21&mt=22&expup_id=0".
				param += "&mt=" + n;
	        }
			param += "&expup_id=" + expup_id;
		}
		StartCoroutine(
			_provider.callAPI( param, (data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
                DP_RESULT res = getAPIResult(dict);

				if (res == DP_RESULT.OK)
                {
                  dispatchServerData(dict);

					// The card is read again after dispatchServerData, so "after" reflects
					// whatever this response applied.
					CardInfo after = DataManager.user.player.GetCardInfoByIndex(baseidx);
					CharaResultInfo composeInfo = new CharaResultInfo();
					composeInfo.Create( before, after);
					//---< ここで初めて絆クエストの開放判定のフラグが建つので解放リクエストを行う
					checkNewBondQuest( ref composeInfo );
					
                    // When the response has no "success" key, successMode falls back to 0.
                    if (dict.ContainsKey("success"))
                    {
                        composeInfo.successMode = int.Parse(dict["success"].ToString());
                    }
                    else
                    {
                        composeInfo.successMode = 0;
                    }
                    
                    // The result info is stored on the player before the updated card is written
                    // back with SetCardInfo.
                    DataManager.user.player.composeInfo = composeInfo;
					DataManager.user.player.SetCardInfo ( after );
                }

                resultCallBack(res);
            })
        );
    }

    // --------------------------------------------------------------------
    public void ExecAlchemy(Action<DP_RESULT> resultCallBack, long[] materials, int eventId)
	{
        CheckInstance();
		
        // The counter i puts "&" between materials but not before the first. For example, {4, 9}
        // gives "/weapon/compose?mt=4&mt=9", and an empty array leaves just "/weapon/compose?".
        string param = "/weapon/compose";
		param += "?";
		int i = 0;
		foreach (long n in materials){
			DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
			if (i != 0){
                param += "&";
            }
            param += "mt=" + n;
            i++;
		}
		daAlchemyEvent alchemyEvent = DataManager.alchemyEvent;
		// eid is sent only when alchemy event data exists and eventId is nonzero. Otherwise the
		// compose goes out with no event.
		if( alchemyEvent != null && eventId != 0 ){
            param += "&eid=" + eventId;
		}
		StartCoroutine(
			_provider.callAPI( param, (data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult(dict);

				if (res == DP_RESULT.OK){
					// The new-card list is cleared before this response is dispatched, so it does
					// not carry entries from an earlier request.
					SeqReward.ClearNewCardList();
					dispatchServerData(dict);
					if ((dict != null) && dict.ContainsKey("effect_id") ){
                        SeqReward.AlchemyEffectPattern = int.Parse(dict["effect_id"].ToString());
					}
                    // isEventWeapon is reset to false when the key is absent, so a value from a
                    // previous alchemy does not persist.
                    bool bool_isEventWeapon = false;
                    if ((dict != null) && dict.ContainsKey("is_event_weapon") ){
                        bool_isEventWeapon = bool.Parse(dict["is_event_weapon"].ToString());
                    }
                    if( alchemyEvent != null ){
                        alchemyEvent.isEventWeapon = bool_isEventWeapon;
                    }
				}

				resultCallBack(res);
			})
		);
	}

	// --------------------------------------------------------------------
	public void setParties (Action<DP_RESULT> resultCallBack, int mainIdx, PartyForm[] forms, long[] lockCards, long[] unlockCards, string changeWeaponInfo, bool isConquest) {
		// The tutorial branch ignores every party argument. Unlike the branch below, it dispatches
		// the response whatever the result.
		CheckInstance();
		string apiParam = string.Empty;
		if( SequenceManager.IsTutorial() == true)
		{
			apiParam = "/tutorial?tid=" + DataManager.user.player.tutorial;
			StartCoroutine(_provider.callAPI( apiParam, (data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult(dict);
				
				dispatchServerData(dict);

				resultCallBack(res);
			}));
		}
		else
		{
            // The conquest parties endpoint takes no index, while the normal endpoint carries the
            // main party index as "pt".
            if (isConquest) {
                apiParam = "/subjugation/parties";
            } else {
                apiParam = "/user/parties?pt=" + mainIdx;
            }
			
            WWWForm form = new WWWForm();

            // The loop count comes from the stored party list, not from the forms argument, so
            // forms must have at least that many entries.
            int formLength = DataManager.user.player.forms.Length;

            if (isConquest) {
                formLength = DataManager.conquest.forms.Length;
            }

			// Each slot is compared with its stored copy, and only changed slots are written to
			// the form. The main slot is always sent.
			for (int i = 0; i < formLength; i++) {

				bool isChanged = false;
				PartyForm olds = DataManager.user.player.GetPartyForm (i);

                if (isConquest) {
                    olds = DataManager.conquest.GetPartyForm(i);
                }

				PartyForm news = forms [i];
				if (i == mainIdx) {
					isChanged = true;
				}
				else {
					// The arrays are compared element by element up to the stored lengths, so each
					// new array must be at least as long as its old counterpart.
					for (int j = 0; j < olds.mainForm.Length; j++) {
						if (olds.mainForm[j] != news.mainForm [j]) {
							isChanged = true;
							break;
						}
					}
					for (int j = 0; j < olds.subForm.Length; j++) {
						if (olds.subForm [j] != news.subForm [j]) {
							isChanged = true;
							break;
						}
					}			
					for (int j = 0; j < olds.supMainForm.Length; j++) {
						if (olds.supMainForm [j] != news.supMainForm [j]) {
							isChanged = true;
							break;
						}
					}
					for (int j = 0; j < olds.supSubForm.Length; j++) {
						if (olds.supSubForm [j] != news.supSubForm [j]) {
							isChanged = true;
							break;
						}
					}
				}
                
				if(isChanged) {
					// A first main entry of -1 marks the slot as empty. Only "m{i}" = "-1" is
					// sent, and none of the slot's other lists are.
					if (news.mainForm [0] == -1) {
						form.AddField ("m" + i, "-1");
					} else {
						// The main and sub lists skip -1 entries, while the support lists below
						// send every value. For example, slot 2 with mainForm {5, -1, 7} adds m2=5
						// and m2=7.
						foreach (long n in news.mainForm) {
							DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
							if (n != -1) {
								form.AddField ("m" + i, n.ToString ());
							}

						}

						foreach (long n in news.subForm) {
							DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
							if (n != -1){
								form.AddField ("s" + i, n.ToString ());
							}
						}
				
						foreach (long n in news.supMainForm) {
							DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
							form.AddField ("sm" + i, n.ToString ());
						}
					
						foreach (long n in news.supSubForm) {
							DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
							form.AddField ("ss" + i, n.ToString ());
						}
					}
				}
			}
			
			// Lock and unlock changes go out as repeated "lk" and "ul" fields in the same request.
			// A null array or -1 entries add nothing.
			if (lockCards != null) {
				foreach (long n in lockCards) {
					DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
					if(n != -1){
						form.AddField ("lk", n.ToString ());
					}
				}
			}
	
			if (unlockCards != null) {
				foreach (long n in unlockCards) {
					DebugUtils.Assert(n != 0, "無効なCardIndexが指定されました:" + n );
					if (n != -1){
						form.AddField ("ul", n.ToString ());
					}
				}
			}
			// The weapon change string is sent only when it is non-empty.
			if (changeWeaponInfo != null && changeWeaponInfo.Length > 0) {
				form.AddField ("cw", changeWeaponInfo);
			}

			// The form goes to callAPI as its third argument. The response is dispatched even when
			// the result is not OK.
			StartCoroutine(_provider.callAPI( apiParam, (data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult(dict);
				
                dispatchServerData(dict);

				resultCallBack(res);
			}, form));
		}
	}
	
    // --------------------------------------------------------------------
    public void sellCard (Action<DP_RESULT> resultCallBack, long[] cardList) {
		
		CheckInstance();

		string param = "/card/sell";

		WWWForm form = new WWWForm();
		// A null cardList sends an empty form. Entries of -1 are skipped, and each other card
		// becomes one repeated "c" field.
		if (cardList != null) {
			long c = 0;
			for (int i = 0; i < cardList.Length; i++) {
				c = cardList[i];
				DebugUtils.Assert(c != 0, "無効なCardIndexが指定されました:" + c );
				if (c != -1) {
					form.AddField ("c", c.ToString ());
				}
			}
		}

		StartCoroutine(
			_provider.callAPI(param, (data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult(dict);

				if (res == DP_RESULT.OK) {
					dispatchServerData(dict);
				}

				resultCallBack(res);
			}, form)
		);
	}

    // --------------------------------------------------------------------
	public void extendCardBox (Action<DP_RESULT> resultCallBack) {

		CheckInstance();
		
		StartCoroutine(
			_provider.callAPI(
				"/card/extend",
				(data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult(dict);

					if (res == DP_RESULT.OK) {
						dispatchServerData(dict);
					}

					resultCallBack(res);
				}
			)
		);
	}

    // --------------------------------------------------------------------
	public void useItem(Action<DP_RESULT> resultCallBack, int itemID, long param) {
		CheckInstance();
		
		// For example, itemID 4 and param 1000 give "/item/use?item=4&prm=1000".
		string apiParam = "/item/use?item=" + itemID + "&prm=" + param;
		
		StartCoroutine(_provider.callAPI( apiParam, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);
			
			if (res == DP_RESULT.OK) {
                        dispatchServerData(dict);
                        
				// When the reply has a "fever" entry, its string form goes to the cover data's
				// fever mode after the general dispatch.
				if (dict.ContainsKey("fever")) {
					DataManager.cover.setFeverMode(dict["fever"].ToString());
				}
			}

			resultCallBack(res);
		}));
	}

	// --------------------------------------------------------------------
	public void checkStoneItem(Action<DP_RESULT,StoneShopInfo[]> resultCallBack)
	{
		CheckInstance();
		
		// This uses the provider's dedicated checkStoneItem coroutine instead of callAPI. If
		// "itemlist" is absent, the callback gets whatever itemlist holds on a freshly constructed
		// daStoneShopItem.
		StartCoroutine(_provider.checkStoneItem((data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			dispatchServerData(dict);
			daStoneShopItem item = new daStoneShopItem();
			if( dict.ContainsKey("itemlist") ){
				Json.ToObject(item,dict);
			}

			resultCallBack(res,item.itemlist);
		}));
	}

	// --------------------------------------------------------------------
	public void checkStoneList(Action<DP_RESULT> resultCallBack)
	{
		// The os parameter is fixed in the path, not taken from the platform.
		string apiParam = "/shop/purchase?os=android";
		
		CheckInstance();
		
		StartCoroutine(_provider.callAPI( apiParam, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			if (res == DP_RESULT.OK)
			{
				dispatchServerData(dict);
				
				if( dict.ContainsKey("purchase") ){
					// DataManager.shop is filled from the whole response, and only when it
					// contains "purchase".
					Json.ToObject(DataManager.shop,dict);
				}
			}
			resultCallBack(res);
		}));
	}
	
	// --------------------------------------------------------------------
	// ショップ
	// --------------------------------------------------------------------
	
	public void checkShopItem(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		// This is a cache check. For example, with validtime 1000 and a server time of 900, the
		// callback gets ERR_API_NOT_MODIFIED synchronously and no request is made.
		if (DataManager.shop.validtime > DataManager.getServerTime()) {
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		}
		
		string param = "/shop/list?os=android";
		StartCoroutine(_provider.callAPI( param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

            dispatchServerData(dict);
			if( dict.ContainsKey("list") ){
				Json.ToObject(DataManager.shop,dict);
			}

			// A missing validtime is zeroed so the cache check above fails on the next call, as
			// long as the server time is positive.
			if (!dict.ContainsKey("validtime")) {
				DataManager.shop.validtime = 0;
			}
			resultCallBack(res);
		}, null, ErrorRetry.Normal));
	}

	// --------------------------------------------------------------------
	public void purchaseShopItem(Action<DP_RESULT> resultCallBack, int item , int num )
	{
		CheckInstance();
		
		string apiParm = "/shop/buy?g="+item + "&c=" +num;
		StartCoroutine(_provider.callAPI( apiParm, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

            dispatchServerData(dict);

			resultCallBack(res);
		}));
	}

	// --------------------------------------------------------------------
	public void friendCommand(Action<DP_RESULT> resultCallBack, FRIEND_OPERATION ope,int FriendID)
	{
		CheckInstance();
		
		// The enum's numeric value indexes this array, so FRIEND_OPERATION must be ordered accept,
		// release, offer. For example, value 2 with FriendID 5 gives "/friend/offer?fid=5".
		string[] operation = {"accept","release","offer"};
		
		string param = "/friend/"+ operation[(int)ope] +"?fid=" + FriendID ;

		StartCoroutine(_provider.callAPI( param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

            dispatchServerData(dict);

			resultCallBack(res);
		}));
	}

	public void friendRemoveOffer(Action<DP_RESULT> resultCallBack, int[] fidArray)
	{
		CheckInstance();

		string param = "/friend/remove_offer";
		// The first ID gets "?" and the rest get "&". For example, {3, 8} gives
		// "/friend/remove_offer?fid=3&fid=8", and an empty array sends the bare path.
		for (int i = 0; i < fidArray.Length; i++) {
			param += (i == 0 ? "?" : "&") + "fid=" + fidArray[i];
		}

		StartCoroutine(_provider.callAPI( param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			dispatchServerData(dict);

			resultCallBack(res);
		}));
	}

	public void getFriendList (Action<DP_RESULT> resultCallBack, bool infinite) {
		
		CheckInstance();

		// A refetch happens when the list is missing, its length differs from the player's friend
		// count, or the expiry time has passed. For example, 10 cached friends with friendCnt 11
		// forces a request.
		bool invalid =
			(DataManager.user.friendList == null) ||
				(DataManager.user.friendList.Length != DataManager.user.player.friendCnt) ||
				(DataManager.getServerTime () > DataManager.user.FriendListExpire);

		if (!invalid) {
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		}

		StartCoroutine(_provider.callAPI("/friend/list", (data) => {
            Dictionary<string, object> dict = data as Dictionary<string, object>;
            DP_RESULT res = getAPIResult(dict);

            // Even an OK response becomes ERR_NOT_FOUND when dispatch reports no FRIEND_LIST.
            // updateFriendList runs only when that list arrived.
            List<RES_TYPE> results = dispatchServerData(dict);
            if (results != null && results.Contains(RES_TYPE.FRIEND_LIST))
			{
				DataManager.search.updateFriendList();
			}
			else
			{
				res = DP_RESULT.ERR_NOT_FOUND;
			}

			// The infinite flag chooses between the two retry modes for this request.
			resultCallBack(res);
		}, null, infinite ? ErrorRetry.Infinite : ErrorRetry.Normal));
	}

	/// <summary>
	/// 対戦終了後のオファー
	/// </summary>
	public void friendOfferAfterBattle(Action<DP_RESULT> resultCallBack, int FriendID)
	{
		CheckInstance();
		
		string param = "/friend/offer?fid=" + FriendID ;
		// This goes through callAPI_ErrorIgnore rather than callAPI, unlike the plain offer in
		// friendCommand, but it handles the reply the same way.
		StartCoroutine(_provider.callAPI_ErrorIgnore( param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			dispatchServerData(dict);
	
			resultCallBack(res);
		}));
	}

	// --------------------------------------------------------------------
	
	public void friendOfferedCount(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		
		StartCoroutine(_provider.callAPI("/friend/offered_cnt",(data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			dispatchServerData(dict);
			resultCallBack(res);
					
		}, null, ErrorRetry.Normal));
	}
	
	public void getFriendOfferedList(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();
		
		bool invalid = false;
		
		// With no cached list a request is always made. Otherwise it is made when either expiry
		// has passed or the offered count no longer matches the cached list length. The
		// offeredCount checks are skipped when offeredCount is null.
		if (DataManager.user.offeredList == null){
			invalid = true;
		}else{
			int now = DataManager.getServerTime();
			invalid = ( (now > DataManager.user.OfferedListExpire) 
   					 || ( (DataManager.user.offeredCount != null) && (now > DataManager.user.offeredCount.validtime) ) 
   				       || ( (DataManager.user.offeredCount != null) && (DataManager.user.offeredCount.cnt != DataManager.user.offeredList.Length) ) );
		}
    		    
		if (!invalid) {
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		}


		StartCoroutine(_provider.callAPI("/friend/offered",(data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
            
            List<RES_TYPE> results = dispatchServerData(dict);
			// The then-block is empty on purpose. Only a missing FRIEND_OFFERED_LIST changes the
			// result, to ERR_NOT_FOUND.
			if( results != null && results.Contains( RES_TYPE.FRIEND_OFFERED_LIST ) )
			{
			}else{
				res = DP_RESULT.ERR_NOT_FOUND;
			}
			resultCallBack(res);
			
		}, null, ErrorRetry.Normal));
	}
			
	
	// --------------------------------------------------------------------
	// 検索
	// --------------------------------------------------------------------
	
	public void searchFriend(Action<DP_RESULT, FriendInfo> resultCallBack, string FriendID)
	{
		CheckInstance();
		
		string param = "/friend/search?oid=" + FriendID ;
		
		StartCoroutine(_provider.callAPI( param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

            dispatchServerData(dict);

			FriendInfo ret = null;
			// Without a "friend" entry the callback gets a null FriendInfo and
			// ERR_FRIEND_NON_EXIST_REQUEST_UID, whatever getAPIResult returned. card.update runs
			// after the JSON fill.
			if( dict.ContainsKey("friend") ){
				ret = new FriendInfo();
				Json.ToObject(ret,dict["friend"]);
				ret.card.update();
			}else{
				res = DP_RESULT.ERR_FRIEND_NON_EXIST_REQUEST_UID;
			}
			resultCallBack(res,ret);
		}, null, ErrorRetry.Normal));
	}
	
	// --------------------------------------------------------------------
	/// <summary>
	/// プレイヤーに紐づいたプレゼント一覧を取得する
	/// </summary>
	/// <param name="resultCallBack">Result call back.</param>
	public void getPresentList (Action<DP_RESULT> resultCallBack) {
		
		CheckInstance();

		StartCoroutine(_provider.callAPI(
			"/present/list",
				(data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				DP_RESULT result = getAPIResult(dict);
				dispatchServerData(dict);

				resultCallBack(result);
			}, null, ErrorRetry.Normal
		));
	}
	
	/// <summary>
	/// プレゼント内容を受け取る
	/// </summary>
	/// <param name="resultCallBack">Result call back.</param>
	/// <param name="getList">取得するプレゼントIDリスト</param>
	public void receivePresent (Action<DP_RESULT> resultCallBack, long[] getList) {
		
		CheckInstance();

		// The first ID gets "?" and the rest get "&". For example, {11, 12} gives
		// "/present/recv?p=11&p=12".
		bool first = true;
		string param = "/present/recv";
		foreach (long id in getList) {
			param += (first ? "?" : "&") + "p=" + id;
			first = false;
		}
		StartCoroutine(_provider.callAPI(
			param,
				(data) => {
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				DP_RESULT result = getAPIResult(dict);

				if (result == DP_RESULT.OK) {
					// When several presents are received, merge mode is set and the reward list
					// recreated before dispatch. If no cards were gathered into _addCardArray, the
					// list is cleared, and the assert checks that no CARD_LIST came back.
					if (getList.Length > 1 ) {
						_presentCardMergeMode = true;
						SeqReward.CreateNewCardList ();
						List<RES_TYPE> results = dispatchServerData (dict);
						if (_addCardArray == null || _addCardArray.Length == 0) {
							DebugUtils.Assert(!results.Contains(RES_TYPE.CARD_LIST), "カードリストを取得したのにカードが積まれてません。");
							SeqReward.ClearNewCardList ();
						}
					} else {
						dispatchServerData(dict);
					}
					// Merge mode is turned off after either branch, so later dispatches run
					// unmerged. It is only ever set inside this OK path.
					_presentCardMergeMode = false;
				}
				resultCallBack(result);
			}
		));
	}
	
	// --------------------------------------------------------------------
	public void refreshTmpData(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();

		// This is the error-ignoring variant of the request. The result and dispatch are still
		// passed on as usual.
		StartCoroutine(_provider.callAPI_ErrorIgnore( "/tmp", (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			dispatchServerData(dict);
			resultCallBack(res);
		}));
	}

	// --------------------------------------------------------------------
	// イベント
	// --------------------------------------------------------------------
	public void updateCoverData(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();

		StartCoroutine(_provider.callAPI( "/event/data", (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			dispatchServerData(dict);
			resultCallBack(res);
		}));
	}

	public void getCoverOpeninng(Action<DP_RESULT, daDrama> resultCallBack)
	{
		CheckInstance();

		StartCoroutine(_provider.callAPI( "/event/opening", (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			daDrama drama = null;
			dispatchServerData(dict);
			// The drama is built only on OK with a "drama" key. Otherwise the callback gets null
			// alongside the result.
			if (res == DP_RESULT.OK && dict.ContainsKey("drama")) {
				drama = new daDrama();
				Json.ToObject(drama, dict["drama"]);
			}
			resultCallBack(res, drama);
		}));
	}

	public void getCoverDrama(Action<DP_RESULT, daDrama> resultCallBack, int eventid, int mode)
	{
		CheckInstance();

		// Mode 0 selects the opening drama and any other value the ending. For example, eventid 7
		// and mode 1 give "/event/ending_drama?id=7".
		string param = "/event/" + (mode == 0 ? "opening" : "ending") + "_drama?id=" + eventid;
		StartCoroutine(_provider.callAPI( param, (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			daDrama drama = null;
			dispatchServerData(dict);
			if (res == DP_RESULT.OK && dict.ContainsKey("drama")) {
				drama = new daDrama();
				Json.ToObject(drama, dict["drama"]);
			}
			resultCallBack(res, drama);
		}));
	}

	public void getUzuOpening(Action<DP_RESULT, daDrama> resultCallBack, int uzuId)
	{
		CheckInstance();

		string param = "/uzu/opening?uzid=" + uzuId;
		StartCoroutine(_provider.callAPI( param, (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			daDrama drama = null;
			dispatchServerData(dict);
			// This variant also checks dict for null before looking up "drama".
			if (res == DP_RESULT.OK && dict != null && dict.ContainsKey("drama")) {
				drama = new daDrama();
				Json.ToObject(drama, dict["drama"]);
			}
			resultCallBack(res, drama);
		}));
	}

	// --------------------------------------------------------------------
	// シナリオ
	// --------------------------------------------------------------------
	public void reportScenarioPlay(int qid, string dramaName, int skipped)
	{
		CheckInstance();

		// The request is fire-and-forget: the response lambda is empty and nothing reports back.
		// The quest type comes from DataManager.quest and is sent as its numeric value.
		string param = "/quest/skip?type=" + (int)DataManager.quest.getType(qid) + "&qid=" + qid + "&c=" + dramaName + "&b=" + skipped;
		StartCoroutine(_provider.callAPI_ErrorIgnore( param, (data) => {
		}));
	}

	public void getDramaData(Action<DP_RESULT, List<daDrama>> resultCallBack, int qid)
	{
		CheckInstance();

		string param = "/quest/drama?type=" + (int)DataManager.quest.getType(qid) + "&qid=" + qid;
		StartCoroutine(_provider.callAPI( param, (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			// The callback always gets a list, which is empty when the result is not OK or
			// "drama_list" is absent.
			List<daDrama> dramaList = new List<daDrama>();
			if (res == DP_RESULT.OK && dict.ContainsKey("drama_list")) {
				List<object> list = dict["drama_list"] as List<object>;
				foreach (object obj in list) {
					daDrama drama = new daDrama();
					Dictionary<string,object> dic = obj as Dictionary<string,object>;
					int chapter = -1;
					if (dic.ContainsKey("chapter") && dic.ContainsKey("drama")) {
						// Entries missing "chapter" or "drama" are skipped. The server's chapter
						// is 1-based and is stored 0-based, so chapter 1 becomes 0. dramaID is set
						// to the quest ID.
						chapter = int.Parse(dic["chapter"].ToString()) - 1;
						Json.ToObject(drama, dic["drama"]);
						if (drama != null) {
							drama.chapter = chapter;
							drama.dramaID = qid;
							dramaList.Add(drama);
						}
					}
				}
			}
			resultCallBack(res, dramaList);
		}, null, ErrorRetry.Normal));
	}

	// --------------------------------------------------------------------
	// 図鑑
	// --------------------------------------------------------------------
	public void getUserPlayedProgress(Action<DP_RESULT> resultCallBack)
	{
		CheckInstance();

		StartCoroutine(_provider.callAPI( "/user/book", (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			if (res == DP_RESULT.OK) {
				dispatchServerData(dict);
				// After dispatch, each optional section goes to its own handler only when its key
				// is present: finished quests, cover list and card progress.
				if (dict.ContainsKey("finished_quest")) {
					DataManager.quest.CheckQuestFinished(dict["finished_quest"]);
				}
				if (dict.ContainsKey("cover_list")) {
					DataManager.cover.GetResult(dict["cover_list"]);
				}
				if (dict.ContainsKey("card_list")) {
					DataManager.user.player.CheckCardProgress(dict["card_list"]);
				}
			}
			resultCallBack(res);
		}, null, ErrorRetry.Normal));
	}

	// --------------------------------------------------------------------
	// 課金
	// --------------------------------------------------------------------
	public void stonePurchase(Action<DP_RESULT> resultCallBack, bool isAndroid,string transactionID, string receipt, string signature)
	{
		CheckInstance();

		// The purchase uses the provider's stonePurchase coroutine, passing the platform flag,
		// transaction ID, receipt and signature. The reply is dispatched whatever the result.
		StartCoroutine(_provider.stonePurchase( (data) => {
			Dictionary<string,object> dict = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(dict);
			dispatchServerData(dict);
			resultCallBack(res);
		},isAndroid,transactionID,receipt,signature));
	}

	private void FinishPurchase(string transactionId)
	{
		// A transaction whose request is still in flight is rejected. The stored ID is cleared in
		// the callback, so the same ID can be processed again once the first attempt ends.
		if(_nowTransactionID == transactionId)
		{
			DebugUtils.LogError("同じトランザクションIDのレシートを処理しようとしたので無視します！"+transactionId);
			return;
		}
		_nowTransactionID = transactionId;

		// An OK result and ERR_PURCHASE_ALREADY_INSERTED both finish the transaction with the
		// plugin and report success. Any other result only marks the purchase failed and leaves
		// the transaction unfinished.
		DataManager.accessor.stonePurchase( (DP_RESULT res) =>{
				if(res == DP_RESULT.OK)
				{
					PurchasePlugin.FinishTransaction( transactionId );
					PurchaseDelegate.SetPurchaseStatus( PurchaseDelegate.ePurchaseStatus.PurchaseSuccess );
				}else if(res == DP_RESULT.ERR_PURCHASE_ALREADY_INSERTED)
				{
					PurchasePlugin.FinishTransaction( transactionId );
					PurchaseDelegate.SetPurchaseStatus( PurchaseDelegate.ePurchaseStatus.PurchaseSuccess );
				}else{
					PurchaseDelegate.SetPurchaseStatus( PurchaseDelegate.ePurchaseStatus.PurchaseFailed );
				}
				_nowTransactionID = string.Empty;
			},true,transactionId,PurchasePlugin.GetReceipt( transactionId ),PurchasePlugin.GetSignature( transactionId ));
	}

	/// <summary>
	/// 現在装備している武器の情報を変更する
	/// </summary>
	public void changeCurrentWeapon(Action<DP_RESULT> resultCallBack, long cardIdx, int changeCurWeaponIdx)
	{
		CheckInstance();

		// For example, cardIdx 30 and changeCurWeaponIdx 1 give "/user/weapons?i=30&n=1".
		string param = "/user/weapons?i=" + cardIdx + "&n=" + changeCurWeaponIdx;

		StartCoroutine(_provider.callAPI(param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			if (res == DP_RESULT.OK) {
				dispatchServerData(dict);
			}
			
			resultCallBack(res);
		}));
	}

	/// <summary>
	/// カードロック状態変更
	/// </summary>
	public void changeCardLockState(Action<DP_RESULT> resultCallBack, long[] lockCards, long[] unlockCards)
	{
		CheckInstance();

		string param = "/user/card_lock";

		WWWForm form = new WWWForm();
		if (lockCards != null) {
			for (int i = 0; i < lockCards.Length; i++) {
				// Here any non-positive index is skipped, a stricter rule than the -1 check used
				// by setParties and sellCard.
				DebugUtils.Assert( lockCards[i] > 0, "無効なCardIndexが指定されました: " + lockCards[i] );
				if (lockCards[i] > 0) {
					form.AddField ("lk", lockCards[i].ToString ());
				}
			}
		}
		if (unlockCards != null) {
			for (int i = 0; i < unlockCards.Length; i++) {
				DebugUtils.Assert( unlockCards[i] > 0, "無効なCardIndexが指定されました:" + unlockCards[i] );
				if (unlockCards[i] > 0) {
					form.AddField ("ul", unlockCards[i].ToString ());
				}
			}
		}

		StartCoroutine(_provider.callAPI(param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			if (res == DP_RESULT.OK) {
				dispatchServerData(dict);
			}
			
			resultCallBack(res);
		}, form));
	}

	/// <summary>
	/// 装備中の武器のロック状態変更
	/// </summary>
	public void changeWeaponLockState(Action<DP_RESULT> resultCallBack, long cardIdx, int lockState)
	{
		CheckInstance();

		string param = "/user/weapon_lock?i=" + cardIdx + "&l=" + lockState;

		StartCoroutine(_provider.callAPI(param, (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			if (res == DP_RESULT.OK) {
				dispatchServerData(dict);
			}
			
			resultCallBack(res);
		}));
	}

	/// <summary>
	/// フレンドのロック状態変更
	/// </summary>
	public void changeFriendLockState(Action<DP_RESULT> resultCallBack, int[] lockFriends, int[] unlockFriends)
	{
		CheckInstance();

		WWWForm form = new WWWForm();
		// A null array is treated as empty through ??, so either list can be omitted and the other
		// is still sent.
		foreach (int uid in lockFriends ?? new int[0]) {
			form.AddField ("lk", uid.ToString ());
		}
		foreach (int uid in unlockFriends ?? new int[0]) {
			form.AddField ("ul", uid.ToString ());
		}

		StartCoroutine(_provider.callAPI("/friend/lock", (data) => {
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(dict);

			if (res == DP_RESULT.OK) {
				dispatchServerData(dict);
			}
			
			resultCallBack(res);
		}, form));
	}
}
