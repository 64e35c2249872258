/*
 * After a quest this code works out where the next main, side, campaign or event quest is and
 * shows a dialog leading the player there, and it also shows the dialogs for running short of AP,
 * soul, brave or challenge keys, a full card inventory, a full present box, and a total-war
 * cut-in. Most methods build a message and open the shared _commonDialog through
 * CreateCommonDialog. While it is open they hold _state at InfoWait, or in the cut-in's case
 * TotalWarCutInEffect. The callback then dismisses and nulls the dialog and picks the next state,
 * often SelectQuest, sometimes also calling Exit() and focusing the area map. The shortage checks
 * either open a recovery-item panel or offer the coin shop, with CoinShop recording the mode it
 * was opened for.
 */
using UnityEngine;

public partial class SeqMap : MonoBehaviour
{
	/// <summary>
	/// Runs only after a main quest, outside the tutorial, and picks one message from several
	/// cases: no next main quest, its area not yet open, player rank too low, the fixed case for
	/// quest 211015, another place in the same area, or another area. An empty message means no
	/// dialog, and quest selection resumes.
	/// </summary>
	private void InformNextMain()
	{
		// The flag is cleared before any early return, so this notice is handled once per request
		// whichever path is taken.
		_showNextMainInfo = false;
		// チュートリアル中は無視
		if (SequenceManager.IsTutorial())
		{
			this._state = MapSeqState.SelectQuest;
			return;
		}

		// 直近のクエスト取得
		QuestDigest curMain = DataManager.quest.lastPlayedQuest;
		// メインクエストを取得
		QuestDigest nextMain = DataManager.quest.nextMainQuest; 
		
		// メインクエストでない場合は遷移
		if (curMain == null || curMain.type != QuestType.Main)
		{
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		string msg = string.Empty;
		string okTxt = "OK";
		// cancelTxt is never reassigned in this method, so the dialog below is created with no
		// cancel button (its last argument is cancelTxt.Length > 0).
		string cancelTxt = string.Empty;
		// メインクエストもう全部やってたら
		if(null == nextMain)
		{
			// Quest 211015 gets the same fixed text whether or not a next main quest exists; in
			// the chain below it is tested only after the open-date and rank checks.
			if(curMain.quest_id == 211015)
			{
				msg = "第１部のメインクエストはここまでです。\n";
				msg += "次章からは第２部となります。\n";
				msg += "第２部ではユグドを飛び出し、新たな地へを向かいます。\n";
				msg += "ご期待ください！";
			}
			else
			{
				msg = "チェインクロニクル～絆の新大陸～の\n";
				msg += "メインクエストはここまでです。\n";
				msg += "遊んでいただきまして、誠にありがとうございました。\n\n";
				msg += "今冬リリース予定のチェインクロニクル第３部を\n";
				msg += "ご期待ください！";
			}
		}
		
		else
		{
			// 配信開始日時
			int open = 0;
			// 配信レベル
			int rank = 0;
			// If getAreaInfo returns null, open and rank stay 0, so the area counts as already
			// open with no rank requirement.
			daAreaInfo areaInfo = DataManager.map.getAreaInfo(nextMain.area_id);
			if (areaInfo != null)
			{
				open = areaInfo.open;
				rank = areaInfo.rank;
			}

			// 配信開始日時に達していない時
			if (open < 0 || open > DataManager.getServerTime())
			{
				// A negative open value always means not yet released; otherwise it is compared
				// with DataManager.getServerTime(), e.g. open 1000 against server time 900 gives
				// this message.
				msg = "現在遊べるメインクエストはここまでです。\n";
				msg += "次章は近日配信予定です。\n";
				msg += "配信日は決定次第、お知らせ画面にて告知いたします。\n";
				msg += "ご期待ください！";
			}
			// ランクが足りない時
			else if(rank > DataManager.user.player.lv)
			{
				// The rank is wrapped in an NGUI colour tag, closed by "[-]". With rank 50 and
				// player level 45 this branch is taken.
				msg = "次章はプレイヤーランク" + NGUIFontColorTag.green + rank + "[-]にてプレイ可能になります。\n\n";
				msg += "フリークエストやイベントクエストでランクアップして\n";
				msg += "次なる物語へと進みましょう！";
			}
			// 次のメインクエストがユグドまで3つ飛ぶ対策
			else if(curMain.quest_id == 211015)
			{
				msg = "第１部のメインクエストはここまでです。\n";
				msg += "次章からは第２部となります。\n";
				msg += "第２部ではユグドを飛び出し、新たな地へを向かいます。\n";
				msg += "ご期待ください！";
			}
			else if(curMain.area_id == nextMain.area_id)
			{
				// エリア内の移動
				if(curMain.place_id != nextMain.place_id || nextMain.isRouteQuest)
				{
					// Same area but a different place, or the next quest is a route quest: the
					// player must leave town. Same place and not a route gives no message, and
					// selection resumes directly.
					msg = "次のクエストが、別の場所で発生しました！\n";
					msg += "街を出て、次のクエストに進みましょう。";
				}
				else
				{
					this._state = MapSeqState.SelectQuest;
				}
			}
			else
			{
				// 違うエリア
				daAreaInfo area = DataManager.map.getAreaInfo(nextMain.area_id);
				// Area name in blue, place name in red. The SelectQuest set below is replaced by
				// InfoWait, because msg is non-empty.
				daPlaceInfo place = area.getPlace(nextMain.place_id);
				
				msg = "次のクエストが" + NGUIFontColorTag.blue + "『" + area.name + "』[-]の\n";
				msg += NGUIFontColorTag.red + "『" + place.name + "』[-]で発生しました！\n";
				msg += "ホーム画面から、次なるエリアへと進みましょう。";
				
				this._state = MapSeqState.SelectQuest;
			}
		}
		
		if (msg.Length > 0)
		{
			// InfoWait holds the map sequence while the dialog is open; only the callback chooses
			// the state that follows.
			this._state = MapSeqState.InfoWait;
			CreateCommonDialog();
			this._commonDialog.SetCommonDialog(delegate(bool ret) 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// Unity's overloaded == reports a destroyed MonoBehaviour as null, so this returns
				// early if SeqMap was destroyed before the dialog closed.
				if( this == null)
				{
					return;
				}
				// SE再生
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				// ダイアログ終了
				this._commonDialog.Dismiss(true);
				// Nulled so the next CreateCommonDialog call builds a fresh dialog.
				_commonDialog = null;
				if (ret)
				{
					if(nextMain != null)
					{
						// Only the same-area, different-place-or-route case acts on OK; every
						// other combination just falls back to SelectQuest.
						if(curMain.area_id == nextMain.area_id)
						{
							// エリア内の移動
							if(curMain.place_id != nextMain.place_id || nextMain.isRouteQuest)
							{
								// 遷移
								this._state = MapSeqState.SelectQuest;
								// Exit() runs after the state is set, and the area map focus is
								// set afterwards on _panelAreaMap.
								Exit();
								// エリアのFocus指定
								daAreaInfo areaInfo = DataManager.map.getAreaInfo(nextMain.area_id);
								if(nextMain.isRouteQuest)
								{
									daRouteInfo route = null;
									// For a route quest the focus goes to the destination landmark
									// of the first route whose from and to both match; if none
									// match, no focus is set.
									for(int ii = 0; ii < areaInfo.routes.Count; ++ii)
									{
										route = areaInfo.routes[ii];
										if(route.from == nextMain.from && route.to == nextMain.to)
										{
											this._panelAreaMap.SetFocus(areaInfo.getLandmarkPos(route.to));
											break;
										}
									}
								}
								else
								{
									// A place quest focuses on the landmark of its own place_id.
									this._panelAreaMap.SetFocus(areaInfo.getLandmarkPos(nextMain.place_id));
								}
						
							}
							else
							{
								// もしここに来たら不具合。遷移しておきます。
								this._state = MapSeqState.SelectQuest;
							}
						}
						// 違うエリアへ遷移
						else
						{
							// もしここに来たら不具合。遷移しておきます。
							this._state = MapSeqState.SelectQuest;
						}
					}
					// Next Mainがnullのルートが流れたらバグ
					else
					{
						// もしここに来たら不具合。遷移しておきます。
						this._state = MapSeqState.SelectQuest;
					}
				}
				else
				{
					// 遷移
					this._state = MapSeqState.SelectQuest;
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelTxt.Length > 0);
			// Button labels are applied after SetCommonDialog has built the dialog; here OK is
			// "OK" and cancel is empty.
			this._commonDialog.SetOKButtonTxt(okTxt);
			this._commonDialog.SetCancelButtonTxt(cancelTxt);
		}
		else
		{
			this._state = MapSeqState.SelectQuest;
		}
	}
	
	/// <summary>
	/// Runs after a side quest, finds the next quest in the same side or collabo episode, and if it
	/// lies at another place or in another area, tells the player where. OK also calls Exit().
	/// </summary>
	private void InfoNextSide()
	{
		_showNextSideInfo = false;
		
		// チュートリアル中は無視
		if (SequenceManager.IsTutorial())
		{
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		// 直近のクエスト取得
		QuestDigest curQuest = DataManager.quest.lastPlayedQuest;
		
		if(curQuest == null || curQuest.type != QuestType.Side)
		{
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		int nextQuestID =  -1;
		string okTxt = "OK";
		string cancelTxt = string.Empty;
	    // The current quest's episode decides both which episode list is searched (collabo or
	    // regular side) and whether the message says collabo.
	    EpisodeInfo mainEpisode = DataManager.episode.getSideStoryEpisodeInfo(curQuest.quest_id);
		// エピソード取得
		EpisodeList[] episodeList;
		if(mainEpisode.collabo)
		{
			episodeList = DataManager.episode.getCollaboStoryEpisode();
		}
		else
		{
			episodeList = DataManager.episode.getSideStoryEpisode();
		}
		
		if(null == episodeList)
		{
			return;
		}
		// Searches every episode's quest array for the current quest; the next quest is the
		// following entry. E.g. with quests {101,102,103}: current 102 gives 103, while current
		// 103 gives idx 3 >= 3, the last episode, so there is no dialog.
		for(int ii = 0; ii < episodeList.Length; ++ii)
		{
			EpisodeInfo[] episodes = episodeList[ii].episode;
			for (int jj = 0; jj < episodes.Length; ++jj)
			{
				int[] quests = episodes[jj].quest;
				for (int kk = 0; kk < quests.Length; ++kk)
				{
					// エピソード内で一致したら格納
					if (quests[kk] == curQuest.quest_id)
					{
						int idx = kk + 1;
						// 最終話扱い
						if (idx >= quests.Length)
						{
							// 遷移
							this._state = MapSeqState.SelectQuest;
							return;
						}
						nextQuestID = quests[idx];
						break;	
					}
				}
				// nextQuestID > 0 serves as the found flag that breaks the outer loops, so a quest
				// id of 0 or below is treated as not found.
				if(nextQuestID > 0)
				{
					break;
				}
			}
			if(nextQuestID > 0)
			{
				break;
			}
		}

		QuestDigest nextSide = null;
		if(nextQuestID > 0)
		{
			// If no digest exists for that id, nextSide stays null and the method returns to quest
			// selection.
			nextSide = DataManager.quest.findDigest(nextQuestID); 
		}
		if(nextSide == null)
		{
			// 遷移
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		daAreaInfo area = DataManager.map.getAreaInfo(nextSide.area_id);
		daPlaceInfo place = area.getPlace(nextSide.place_id);
		
		string msg = string.Empty;
		if(curQuest.area_id == nextSide.area_id)
		{
			// When the current quest is itself a route quest, a next quest in the same area
			// produces no message.
			if(!curQuest.isRouteQuest)
			{
				// エリア内の移動
				// 現在のplace_idと次がイコールでなかったり、ルートだったら
				if(curQuest.place_id != nextSide.place_id || nextSide.isRouteQuest)
				{
					// Within the same area only the place name is shown, in red.
					string placeName = NGUIFontColorTag.red + place.name + "[-]";
					if(mainEpisode.collabo)
					{
						msg = "次のコラボ外伝が、\n";
						msg += placeName + "で発生しました！";
					}
					else
					{
						msg = "次の外伝が、\n";
						msg += placeName + "で発生しました！";
					}
					
				}
				else
				{
					_state = MapSeqState.SelectQuest;
				}
			}
			else
			{
				_state = MapSeqState.SelectQuest;
			}
		}
		else
		{
			// For another area, the area name is shown in blue and the place name in red, each
			// inside 『』 brackets.
			string name = NGUIFontColorTag.blue + "『" + area.name + "』[-]の" + NGUIFontColorTag.red + "『" + place.name + "』[-]";
			if(mainEpisode.collabo)
			{
				msg = "次のコラボ外伝が、\n";
				msg += name + "で\n";
				msg += "発生しました！";
			}
			else
			{
				msg = "次の外伝が、\n";
				msg += name + "で\n";
				msg += "発生しました！";
			}
		}

		if (msg.Length > 0)
		{
			this._state = MapSeqState.InfoWait;
			CreateCommonDialog();
			this._commonDialog.SetCommonDialog(delegate(bool ret) 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null)
				{
					return;
				}

				// SE再生
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				// ダイアログ終了
				this._commonDialog.Dismiss(true);
				_commonDialog = null;
				
				// 遷移
				this._state = MapSeqState.SelectQuest;

				// ここから出発オッケーの場合
				if(ret)
				{
					// The state is already SelectQuest whichever button was pressed; OK
					// additionally leaves via Exit().
					Exit();
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelTxt.Length > 0);

			this._commonDialog.SetOKButtonTxt(okTxt);
			this._commonDialog.SetCancelButtonTxt(cancelTxt);
		}
		else
		{
			this._state = MapSeqState.SelectQuest;
		}
	}
	
	/// <summary>
	/// Campaign counterpart of InfoNextSide: it uses the same next-entry search over the campaign
	/// episodes and the same place/area rules, but offers only OK and never calls Exit().
	/// </summary>
	private void InfoNextChain()
	{
		_showNextChainInfo = false;
		
		// チュートリアル中は無視
		if (SequenceManager.IsTutorial())
		{
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		// 直近のクエスト取得
		QuestDigest curQuest = DataManager.quest.lastPlayedQuest;
		
		if(curQuest == null || curQuest.type != QuestType.Campaign)
		{
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		int nextQuestID =  -1;
		// エピソード取得
		EpisodeList[] episodeList = DataManager.episode.getCampaginEpisode();
		// Same lookup as in InfoNextSide: the next quest is the entry after the current one in its
		// episode, and the last entry ends the search with no dialog.
		for(int ii = 0; ii < episodeList.Length; ++ii)
		{
			EpisodeInfo[] episodes = episodeList[ii].episode;
			for (int jj = 0; jj < episodes.Length; ++jj)
			{
				int[] quests = episodes[jj].quest;
				for (int kk = 0; kk < quests.Length; ++kk)
				{
					// エピソード内で一致したら格納
					if (quests[kk] == curQuest.quest_id)
					{
						int idx = kk + 1;
						// 最終話扱い
						if (idx >= quests.Length)
						{
							// 遷移
							this._state = MapSeqState.SelectQuest;
							return;
						}
						nextQuestID = quests[idx];
						break;	
					}
				}
				if(nextQuestID > 0)
				{
					break;
				}
			}
			if(nextQuestID > 0)
			{
				break;
			}
		}

		QuestDigest nextChain = null;
		if(nextQuestID > 0)
		{
			nextChain = DataManager.quest.findDigest(nextQuestID); 
		}
		if(nextChain == null)
		{
			// 遷移
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		daAreaInfo area = DataManager.map.getAreaInfo(nextChain.area_id);
		daPlaceInfo place = area.getPlace(nextChain.place_id);
		
		string msg = string.Empty;
		if(curQuest.area_id == nextChain.area_id)
		{
			if(!curQuest.isRouteQuest)
			{
				// エリア内の移動
				// 現在のplace_idと次がイコールでなかったり、ルートだったら
				if(curQuest.place_id != nextChain.place_id || nextChain.isRouteQuest)
				{
					// Same-area case: only the place name is shown, in red.
					string placeName = NGUIFontColorTag.red + place.name + "[-]";
					msg = "次のチェインストーリーが、\n";
					msg += placeName + "で発生しました！";
				}
				else
				{
					_state = MapSeqState.SelectQuest;
				}
			}
			else
			{
				_state = MapSeqState.SelectQuest;
			}
		}
		else
		{
			// Different-area case: the area name in 「」 in blue, followed by the place name in red.
			string name = NGUIFontColorTag.blue + "「" + area.name + "」[-]の" + NGUIFontColorTag.red + place.name + "[-]";
			msg = "次のチェインストーリーが、\n";
			msg += name + "で\n";
			msg += "発生しました！";
		}

		if (msg.Length > 0)
		{
			this._state = MapSeqState.InfoWait;
			CreateCommonDialog();
			// The dialog has only OK, and closing it always returns to SelectQuest.
			this._commonDialog.SetCommonDialog(delegate(bool ret) 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null)
				{
					return;
				}
				// SE再生
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				// ダイアログ終了
				this._commonDialog.Dismiss(true);
				_commonDialog = null;
				
				// 遷移
				this._state = MapSeqState.SelectQuest;
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
			this._commonDialog.SetOKButtonTxt("OK");
		}
		else
		{
			this._state = MapSeqState.SelectQuest;
		}
	}
	
	/// <summary>
	/// After an event quest that is not a treasure quest, looks for another event quest in the same
	/// area. If the first one found is at a different place, it asks the player to leave town and
	/// focuses the map on it.
	/// </summary>
	private void InformNextCoverEvent()
	{
		_showNextCoverInfo = false;

		// InfoWait is set before any check, so every early exit below has to reset the state to
		// SelectQuest.
		this._state = MapSeqState.InfoWait;
		
		// 直近のクエスト取得
		QuestDigest curCover = DataManager.quest.lastPlayedQuest;
		// A quest with eneset_treasure set is a treasure quest and gets no notice.
		if(curCover == null || curCover.type != QuestType.Event || curCover.eneset_treasure != null)
		{
			// 遷移
			this._state = MapSeqState.SelectQuest;
			return;
		}
		// クリアしていない全カバーを取得
		QuestCurrent[] cList = DataManager.quest.getAllQuest(QuestType.Event);
		QuestDigest nextCover = null;
		bool isDifferentPlace = false;
		if(cList != null)
		{
			for(int ii = 0; ii < cList.Length; ++ii)
			{
				// 宝箱は無視
				nextCover = DataManager.quest.findDigest(cList[ii].id);
				// The first digest in cList that is in the same area, is not a treasure quest and
				// is not of kind Route decides the outcome. At the same place it means no dialog;
				// at another place it means a dialog.
				if(nextCover != null 
					&& curCover.area_id == nextCover.area_id
					&& nextCover.eneset_treasure == null 
					&& nextCover.kind != QuestKind.Route)
				{
					// 同じスポットは無視
					if(curCover.place_id == nextCover.place_id)
					{
						// 遷移
						this._state = MapSeqState.SelectQuest;
						return;
					}
					else
					{
						isDifferentPlace = true;
					}
					break;
				}
			}
		}
		// If no candidate matched, nextCover may still hold the last digest inspected, but
		// isDifferentPlace is false, so the method returns here.
		if(!isDifferentPlace)
		{
			// 遷移
			this._state = MapSeqState.SelectQuest;
			return;
		}
		
		string msg = "クエストが別の場所で発生しました！\n";
		msg += "街を出て、次のクエストに進みましょう";
		CreateCommonDialog();
		// The OK handling mirrors InformNextMain: Exit(), then focus the area map on the matching
		// route's destination or on the quest's place.
		this._commonDialog.SetCommonDialog(delegate(bool ret) 
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null)
			{
				return;
			}
			// SE再生
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			// ダイアログ終了
			this._commonDialog.Dismiss(true);
			_commonDialog = null;
			if (ret)
			{
				if(nextCover != null)
				{
					if(curCover.area_id == nextCover.area_id)
					{
						// エリア内の移動
						if(curCover.place_id != nextCover.place_id || nextCover.isRouteQuest)
						{
							// 遷移
							this._state = MapSeqState.SelectQuest;
							Exit();

							// エリアのFocus指定
							daAreaInfo areaInfo = DataManager.map.getAreaInfo(nextCover.area_id);
							if(nextCover.isRouteQuest)
							{
								daRouteInfo route = null;
								for(int ii = 0; ii < areaInfo.routes.Count; ++ii)
								{
									route = areaInfo.routes[ii];
									if(route.from == nextCover.from && route.to == nextCover.to)
									{
										this._panelAreaMap.SetFocus(areaInfo.getLandmarkPos(route.to));
										break;
									}
								}
							}
							else
							{
								this._panelAreaMap.SetFocus(areaInfo.getLandmarkPos(nextCover.place_id));
							}
						}
						else
						{
							// もしここに来たら不具合。遷移しておきます。
							this._state = MapSeqState.SelectQuest;
						}
					}
					// 違うエリアへ遷移
					else
					{
						// もしここに来たら不具合。遷移しておきます。
						this._state = MapSeqState.SelectQuest;
					}
				}
				// Next Mainがnullのルートが流れたらバグ
				else
				{
					// もしここに来たら不具合。遷移しておきます。
					this._state = MapSeqState.SelectQuest;
				}
			}
			else
			{
				// 遷移
				this._state = MapSeqState.SelectQuest;
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		this._commonDialog.SetOKButtonTxt("OK");
	}
	
	/// <summary>
	/// Yes/no dialog shown when the present box is full. Yes opens the store page and, if the
	/// review reward has not been claimed, requests it and then sets the user flag.
	/// </summary>
	private void checkPresentBoxRecommend()
	{
		CreateCommonDialog();
		
		string msg = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
		msg += "\n";
		msg += "レビューを書いて精霊石を獲得すると\n";
		msg += "古いアイテムが失われる可能性があります。\n";
		msg += "\n";
		msg += "プレゼントボックスを整理せずに\n";
		msg += "レビューを記入しますか？";
		
		this._commonDialog.SetCommonDialog(delegate(bool sel) 
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null)
			{
				return;
			}
			
			this._commonDialog.Dismiss(true);
			this._commonDialog = null;
			if (sel)
			{
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				// The store page opens before the reward request, and regardless of whether the
				// reward was already claimed.
				Application.OpenURL(AppInit.StoreURL);

				// The GET_REVIEW_PRESENT client flag stops the "review" incentive from being
				// requested again once it has been granted.
				if(!DataManager.user.player.CheckClientFlag(USER_FLAGS.GET_REVIEW_PRESENT))
				{
					SequenceManager.ShowProgressIconNonBlock(true);
					// A non-blocking progress icon covers the request and is hidden in its
					// callback whatever the result; the flag is updated only on DP_RESULT.OK, and
					// the flag update's own result is ignored.
					DataManager.accessor.getIncentive(delegate(DP_RESULT res) 
					{
						// プログレスアイコンを消す
						SequenceManager.ShowProgressIconNonBlock(false);
						if (res == DP_RESULT.OK)
						{
							// フラグ立てる
							DataManager.accessor.updateUserFlag(delegate(DP_RESULT result) {}, USER_FLAGS.GET_REVIEW_PRESENT);
						}
					}, "review");
				}
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);

		this._commonDialog.SetOKButtonTxt("はい");
		this._commonDialog.SetCancelButtonTxt("いいえ");
	}
	
	// タリア情報表示
	/// <summary>
	/// isStartday only changes the wording, adding that requests come daily.
	/// </summary>
	private void showTotalWarProgressInfo(bool isStartday)
	{
		// A single-OK dialog titled with the CommonBase title type.
		CreateCommonDialog();
		
		string msg = string.Empty;
		if(isStartday)
		{
			msg += "戦士ギルドからの依頼が始まりました！\n";
			msg += "毎日シルヴァからの依頼を受けて、\n";
			msg += "報酬を獲得しましょう！";
		}
		else
		{
			msg += "戦士ギルドからの依頼が始まりました！\n";
			msg += "シルヴァからの依頼を受けて、\n";
			msg += "報酬を獲得しましょう！";
		}
		
		// Closing plays the confirm sound, dismisses the dialog and advances _notifyMode.
		this._commonDialog.SetCommonDialog(delegate(bool ret) 
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null)
			{
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			this._commonDialog.Dismiss(true);
			_commonDialog = null;
			
			// 次の情報表示プロセスへ
			this._notifyMode = NextNotifyMode();
		}, PanelCommonDialog.TitleType.CommonBase, "イベント情報", msg, true, false);

		// NextNotifyMode is called once here, as soon as the dialog is set up, and once more in
		// the close callback.
		this._commonDialog.SetOKButtonTxt("OK");
		
		// 次の情報表示プロセスへ
		this._notifyMode = NextNotifyMode();
	}
	
	// タリアのカットイン
	/// <summary>
	/// The null guard keeps the cut-in and its sound from starting twice while one is on screen.
	/// </summary>
	private void CreateTotalWarCutIn()
	{
		if(_panelTotalWarCutIn == null)
		{
			SoundManager.GetSePlayer().PlaySE("SE_IRAI_CUTIN");

			// The cut-in prefab is loaded from Resources and added as a child of _nullEventEffect.
			GameObject go = NGUITools.AddChild(_nullEventEffect, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Panel_TotalWarCutIn") as UnityEngine.GameObject);
			_panelTotalWarCutIn = go.GetComponent<PanelTotalWarCutIn>();
			_panelTotalWarCutIn.BringIn(delegate(bool ret) 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null)
				{
					return;
				}
				// On close, the state returns to AreaMap or SelectQuest depending on the current
				// map type, and the notification sequence moves on, before ret is examined.
				_panelTotalWarCutIn.Dismiss(true);
				
				// 次の情報表示プロセス
				if(_currentMapType == MapType.Area)
				{
					this._state = MapSeqState.AreaMap;
				}
				else
				{
					this._state = MapSeqState.SelectQuest;
				}
				this._notifyMode = NextNotifyMode();
				
				if(ret)
				{
					// FadeWait holds input while the fade runs; the map switch happens inside the
					// transition callback.
					this._state = SeqMap.MapSeqState.FadeWait;
					SequenceManager.StartTransition(TransitionType.FadeWait, delegate() 
					{
						// 前のマップアイテムのDestroy
						this._panelAreaMap.DestroyMapItems();
						// Items of the previous map are destroyed first. When isTimeAttackTown is
						// set, the town panel is also torn down and any casino info object is
						// hidden.
						if(isTimeAttackTown)
						{
							this._panelTown.DestroyItems();
							this._panelTown.Dismiss(false);
							// カジノ帰り待ち時間を詰めてしまう
							if (_casinoInfo != null)
							{
								_casinoInfo.gameObject.SetActive(false);
							}
						}

						if(!isConquestTown)
						{
							this._mainMenu.BringIn();
						}

						// 保存情報の書き換え
						_currentMapType = MapType.Town;
						// The saved position becomes world 1 with the total-war area and town.
						// "LastFrom"+areaId stores the town in PlayerPrefs, and CreateMap then
						// rebuilds the map.
						_currentWorldID = 1;
						PlayerPrefs.SetInt("WorldId", _currentWorldID);
							
						_currentAreaID = _totalWarAreaID;
						_currentTownID = _totalWarTownID;

						PlayerPrefs.SetInt("LastFrom" + _currentAreaID.ToString(), _currentTownID);
							
						this.CreateMap(MapType.World);
					});
				}
			});
			
			// Set right after BringIn, so the sequence stays in the cut-in state until the
			// callback replaces it.
			this._state = MapSeqState.TotalWarCutInEffect;
		}
	}
	
	/// <summary>
	/// Returns the marker position for a route's current step as a point between the path's start
	/// and end. A 50-unit margin at each end is left out, taking scale as the path length in the
	/// same units.
	/// </summary>
	private Vector3 GetPositionOnPath(daRouteInfo route)
	{
		Vector3 StartPos, EndPos;
		float scale;
		float width;
		route.getPathInfo(out StartPos, out EndPos, out scale, out width);
		// Each step is 1/(steps+1) of the path, and now is built by adding it stepNow+1 times.
		// E.g. steps 3 and stepNow 0 give step 0.25 and now 0.25.
		float step = 1.0f / (route.steps + 1);
		
		float now = 0;
		for(int ii = 0; ii < route.stepNow + 1; ++ii)
		{
			now += step;
		}
		
		// now is 0 or less only when stepNow+1 <= 0, e.g. stepNow -1, and then the start position
		// is returned.
		if(now <= 0)
		{
			return StartPos;
		}
		
		// now reaches 1 when stepNow >= steps, and then the end position is returned without the
		// margin.
		if(now >= 1.0f)
		{
			return EndPos;
		}
		
		// Example with scale 500: length 400, and now 0.25 gives 100+50 = 150, divided by 500 =
		// 0.3, so the marker sits 30% of the way from start to end.
		float footsize = 50;
		float length = scale - footsize * 2;
		float nowOnPath = length * now;
		nowOnPath += footsize;
		nowOnPath /= scale;
		
		Vector3 direction = EndPos - StartPos;
		direction = direction * nowOnPath;
		direction += StartPos;
		// z is cleared so the marker stays on the 2D map plane.
		direction.z = 0;
		return direction;
	}
	
	/// <summary>
	/// Returns true when useVal is 0 or less or the current AP covers it. Otherwise it returns
	/// false and opens either the recovery-item panel or a dialog.
	/// </summary>
	public bool CheckAP(int useVal)
	{
		if (useVal > 0 && DataManager.user.player.staminaNow - useVal < 0)
		{
			string msg = string.Empty;
			string okTxt = string.Empty;
			string cancelTxt = string.Empty;
			_shopPurchased = false;
			
			// apMax is the larger of the stamina cap and the current stamina, so AP held above the
			// cap still counts as reachable.
			int apMax = DataManager.user.player.staminaMax;
			if(DataManager.user.player.staminaNow > apMax)
			{
				apMax = DataManager.user.player.staminaNow;
			}
			
			// 決定したクエストに必要なAPが回復しても足りない場合
			if(useVal > apMax)
			{
				// The quest costs more than apMax, so even full recovery would not be enough; only
				// an OK button is shown.
				msg = "クエストに必要な最大ＡＰが不足しています。\nもう一度選びなおしてください。";
				okTxt = "OK";
			}
			else
			{
				// 回復するのに必要な冒険のメダル数
				int sevenUse = DataManager.user.player.GetItemNum(ItemCode.STAMINA_03);
				int diff = useVal - DataManager.user.player.staminaNow;
				
				// Ceiling of diff divided by the per-item recovery gives the STAMINA_03 items
				// needed. E.g. diff 25 and recovery 10 give 2 with remainder 5, so 3 items.
				int sevenNum = diff / DataManager.config.cut_stamina_recover;
				if(diff % DataManager.config.cut_stamina_recover > 0)
				{
					sevenNum += 1;
				}
				
				int halfNum = DataManager.user.player.GetItemNum(ItemCode.STAMINA_01);
				int soulStore = DataManager.user.player.soulStone;
				int cardSevenNum = 0;
				// STAMINA_02 counts only when DataManager.cover exists and is playable.
				if(DataManager.cover != null && DataManager.cover.isPlayable)
				{
					cardSevenNum = DataManager.user.player.GetItemNum(ItemCode.STAMINA_02);
				}
				 
				// Any STAMINA_02, any STAMINA_01, any soul stones, or enough STAMINA_03 opens the
				// recovery panel with useVal; otherwise the purchase prompt is used.
				if(cardSevenNum > 0 || halfNum > 0 || soulStore > 0 || sevenUse >= sevenNum)
				{
					this.CreateRecoverSelect(PanelRecoverSelect.ItemUseType.Normal);
					this._panelRecoverSelect.Initialize(this.gameObject, PanelRecoverSelect.ItemUseType.Normal, useVal);
					this._panelRecoverSelect.BringIn();
				}
				else
				{
					// 課金に誘導する
					msg = NGUIFontColorTag.red + "ＡＰが不足しています！[-]\n\n";
					// With purchases disabled, the message has only the shortage line and a single
					// OK button.
					if (DataManager.gameinfo.settings.purchase)
					{
						msg += "ＡＰ回復のために\n精霊石を購入しますか？";
						okTxt = "購入";
						cancelTxt = "やめる";
					}
					else
					{
						okTxt = "OK";
					}
				}
			}
			
			if (msg.Length > 0)
			{
				CreateCommonDialog();
				// The purchase path runs only on OK while a cancel label exists, that is, in
				// purchase mode; every other close plays the cancel sound and calls
				// RecoverAPCancel.
				this._commonDialog.SetCommonDialog(delegate(bool sel) 
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if( this == null)
					{
						return;
					}
					// 決定のとき
					if (sel && cancelTxt.Length > 0)
					{
						// 課金
						this.CoinShop(CoinShopMode.MODE_STAMINA);
					}
					else
					{
						// キャンセル
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
						this.RecoverAPCancel();
					}
				}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelTxt != string.Empty);
				this._commonDialog.SetOKButtonTxt(okTxt);
				this._commonDialog.SetCancelButtonTxt(cancelTxt);
			}
			// false is returned even while the panel or dialog is still open; the outcome arrives
			// through those callbacks.
			return false;
		}

		return true;
	}

	/// <summary>
	/// Opens the Raid recovery panel with a count of 1 when any GUTS item or soul stone is held;
	/// otherwise it shows the soul shortage or purchase dialog.
	/// </summary>
	private void CheckSoul()
	{
		string msg = string.Empty;
		string okTxt = string.Empty;
		string cancelTxt = string.Empty;
		
		int sevenUse = DataManager.user.player.GetItemNum(ItemCode.GUTS_01);
		int sevenSpUse = DataManager.user.player.GetItemNum(ItemCode.GUTS_02);
		int soulStore = DataManager.user.player.soulStone;
		// _shopPurchased is reset before any recovery or shop flow starts.
		_shopPurchased = false;
		if(sevenUse > 0 || sevenSpUse > 0 || soulStore > 0)
		{
			this.CreateRecoverSelect(PanelRecoverSelect.ItemUseType.Raid);
			this._panelRecoverSelect.Initialize(this.gameObject, PanelRecoverSelect.ItemUseType.Raid, 1);
			this._panelRecoverSelect.BringIn();
		}
		else
		{
			// 課金に誘導する
			msg = NGUIFontColorTag.red + "ソウルが不足しています！[-]\n\n";
			if (DataManager.gameinfo.settings.purchase)
			{
				msg += "ソウル回復のために\n精霊石を購入しますか？";
				okTxt = "購入";
				cancelTxt = "やめる";
			}
			else
			{
				okTxt = "OK";
			}
		}
		
		if (msg.Length > 0)
		{
			CreateCommonDialog();
			this._commonDialog.SetCommonDialog(delegate(bool sel) 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null)
				{
					return;
				}
				// 決定のとき
				if (sel && cancelTxt.Length > 0)
				{
					// 課金
					this.CoinShop(CoinShopMode.MODE_SOUL);
				}
				else
				{
					// キャンセル
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					this.RecoverSoulCancel();
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelTxt != string.Empty);
			this._commonDialog.SetOKButtonTxt(okTxt);
			this._commonDialog.SetCancelButtonTxt(cancelTxt);
		}
	}

	/// <summary>
	/// Works out how many PIPE_01 items cover the brave shortfall. It recovers at once through
	/// SelectDawnItem when the items or stones suffice, and otherwise shows the shortage or
	/// purchase dialog.
	/// </summary>
	private void CheckBrave()
	{
		string msg = string.Empty;
		string okTxt = string.Empty;
		string cancelTxt = string.Empty;
		
		int braveUse = DataManager.user.player.GetItemNum(ItemCode.PIPE_01);
		int braveSpUse = DataManager.user.player.GetItemNum(ItemCode.PIPE_02);
		int soulStore = DataManager.user.player.soulStone;
		_shopPurchased = false;
		// useNum is the ceiling of diff/3. E.g. diff 7 gives 2 with remainder 1, so 3. Integer
		// division truncates toward zero, so diff -2 gives 0.
		int diff = DataManager.conquest.useBraveNum - DataManager.conquest.braveNow;
		// 必要数
		int useNum = diff / 3;
		if(diff % 3 > 0)
		{
			useNum += 1;
		}
		
		// Any PIPE_02 is enough by itself; PIPE_01 and soul stones must each reach useNum.
		if(braveUse >= useNum || braveSpUse > 0 || soulStore >= useNum)
		{
			// 演出なしでブレイブ回復
			SelectDawnItem();
		}
		else
		{
			// 課金に誘導する
			msg = NGUIFontColorTag.red + "ブレイブが不足しています！[-]\n\n";
			if (DataManager.gameinfo.settings.purchase)
			{
				msg += "ブレイブ回復のために\n精霊石を購入しますか？";
				okTxt = "購入";
				cancelTxt = "やめる";
			}
			else
			{
				okTxt = "OK";
			}
		}
		
		if (msg.Length > 0)
		{
			CreateCommonDialog();
			this._commonDialog.SetCommonDialog(delegate(bool sel) 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null)
				{
					return;
				}
				// 決定のとき
				if (sel && cancelTxt.Length > 0)
				{
					// 課金
					this.CoinShop(CoinShopMode.MODE_BRAVE);
				}
				else
				{
					// キャンセル
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					this.RecoverBraveCancel();
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelTxt != string.Empty);
			this._commonDialog.SetOKButtonTxt(okTxt);
			this._commonDialog.SetCancelButtonTxt(cancelTxt);
		}
	}

	/// <summary>
	/// True when useVal is 0 or less or the current challenge keys cover it; it shows no UI.
	/// </summary>
	public bool IsEnoughUzuChallengeKey(int useVal)
	{
		if (useVal > 0 && DataManager.user.player.challengeKeyNow - useVal < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shows the Uzu recovery panel when enough recovery items are held for
	/// DataManager.Uzu.ChallengeItemUseNum; otherwise it shows a single-OK dialog naming the key.
	/// </summary>
	public void NotEnoughUzuChallengeKey(int useVal)
	{
		string msg = string.Empty;
		string okTxt = string.Empty;
		string cancelTxt = string.Empty;
		_shopPurchased = false;
		
		int CountRecover = DataManager.user.player.GetItemNum(ItemCode.UZU_CHALLENGE_RECOVER);
		
		_shopPurchased = false;
		
		if(CountRecover >= DataManager.Uzu.ChallengeItemUseNum)
		{
			// 演出
			this.CreateRecoverSelect(PanelRecoverSelect.ItemUseType.Uzu);
			this._panelRecoverSelect.Initialize(this.gameObject, PanelRecoverSelect.ItemUseType.Uzu, DataManager.Uzu.ChallengeItemUseNum);
			this._panelRecoverSelect.BringIn();
		}
		else
		{
			// Closing this dialog plays the touch sound and calls RecoverChallengeKeyCancel.
			msg = daUzu.ChallengeKeyName + "が足りません。";
		}
		
		if (msg.Length > 0)
		{
			CreateCommonDialog();
			this._commonDialog.SetCommonDialog(delegate(bool sel) 
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null)
				{
					return;
				}
				// OK のとき
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				this.RecoverChallengeKeyCancel();
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
			this._commonDialog.SetOKButtonTxt("OK");
		}
	}
	/// <summary>
	/// Creates the card-limit warning panel on first use and shows it. The chosen button either
	/// switches sequence to compose or alchemy or calls ExpandCardMaxNum.
	/// </summary>
	public void SetCardNumOverWarning()
	{
		if(this._panelCardNumOver == null)
		{
			// If the prefab fails to load, go is null, the panel stays null, and nothing is shown.
			GameObject go = NGUITools.AddChild(this._nullCommonDialog, UnityEngine.Resources.Load("2D/Prefab/Common/Panel_CardNumOver") as UnityEngine.GameObject);
			if(go != null)
			{
				this._panelCardNumOver = go.GetComponent<PanelCardNumOver>();	
			}
		}
		if(this._panelCardNumOver != null)
		{
			this._panelCardNumOver.Initialize();
			this._panelCardNumOver.BringIn(delegate (PanelCardNumOver.ButtunType ret){
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if( this == null)
				{
					return;
				}
				switch(ret)
				{
				case PanelCardNumOver.ButtunType.Compose:
					// The compose scene's open mode must be set before ChangeSequence so that
					// compose opens on its main screen.
					SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
					SequenceManager.ChangeSequence("Compose");
					break;
				case PanelCardNumOver.ButtunType.Alchemy:
					SequenceManager.ChangeSequence("Alchemy", TransitionType.FadeWait);
					break;
				case PanelCardNumOver.ButtunType.Expand:
					this.ExpandCardMaxNum();
					break;
				case PanelCardNumOver.ButtunType.Max:
				default:
					break;
				}
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				this._panelCardNumOver.Dismiss(true);
				// Nulled after Dismiss so that the next warning builds a fresh panel.
				this._panelCardNumOver = null;
			});
		}
	}
	
	/// <summary>
	/// Opens the coin shop, created on first use, and registers by method name which SeqMap message
	/// it sends on close.
	/// </summary>
	private void CoinShop(CoinShopMode mode)
	{
		// The shortage dialogs' callbacks do not dismiss their own dialog, so it is dismissed here
		// first.
		this.DismissCommonDialog();
		if(this._panelCoinShop == null)
		{
			GameObject go = NGUITools.AddChild(this._nullCommonDialog, UnityEngine.Resources.Load("2D/Prefab/Shop/Null_CoinShop") as UnityEngine.GameObject);
			this._panelCoinShop = go.GetComponent<PanelCoinShop>();
		}
		
		if(mode == SeqMap.CoinShopMode.MODE_CARD_EXPAND)
		{
			// Card-expansion purchases return to ExpandCardMaxNum; every other mode returns to
			// OnCoinShopClose.
			this._panelCoinShop.setCloseCallback(this.gameObject, "ExpandCardMaxNum");
		}
		else
		{
			this._panelCoinShop.setCloseCallback(this.gameObject, "OnCoinShopClose");
		}
		this._panelCoinShop.BringIn();
		// The mode is recorded in _modeCoinShop, set after BringIn.
		this._modeCoinShop = mode;
	}

}
