/*
 * Handles the map scene's recovery flows: spending soul stones or items to restore AP, soul, brave
 * and challenge keys, expanding the card box, and reacting when the coin shop closes. Each action
 * clears _shopPurchased, shows the progress icon, sends one DataManager.accessor request, then
 * hides the icon in the callback and branches on the DP_RESULT code. On success the interrupted
 * step resumes (UseAP, UseSoul, SelectConquestStage, UseChallengeRecover or
 * ResetHelperSelectButtons) and _shopPurchased is set. On failure a window appears whose button
 * either retries or calls the matching cancel. All dialogs share the single _commonDialog field,
 * so each is created with CreateCommonDialog before being filled, and the selection panels are
 * cached and rebuilt only when their list type changes.
 */
using UnityEngine;

public partial class SeqMap : MonoBehaviour
{
	//クエスト画面へのコインショブ
	private void OnCoinShopClose()
	{
		// The stone count is read after the shop closes, so a purchase made there is already
		// counted. With any stones held, the current mode's shortage check runs again; otherwise
		// that mode's cancel path is taken.
		int stone = DataManager.user.player.soulStone;

		if (_modeCoinShop == CoinShopMode.MODE_STAMINA) {
			if (stone > 0) {
				// The AP needed is the quest stamina times its bonus, truncated by the int cast:
				// stamina 15 with a bonus of 0.5 gives 7.5, so 7 is checked.
				float bonus_ap = DataManager.various.GetAPBonus(_selectedQuest.quest_id);
				int ap = (int)(_selectedQuest.stamina * bonus_ap);
				CheckAP (ap);
			} else {
				RecoverAPCancel ();
			}

		} else if (_modeCoinShop == CoinShopMode.MODE_BRAVE) {
			if (stone > 0) {
				CheckBrave();

			} else {
				RecoverBraveCancel ();
			}
		
		} else if (_modeCoinShop == CoinShopMode.MODE_CHALLENGEKEY) {
			if(stone > 0) {
				//再チェック
				bool _isZeroCrystals = IsEnoughUzuChallengeKey(_selectedUzu._needUzuKey);

				// The variable holds the enough-keys result; when it is false the keys still fall
				// short after the shop, so the shortage notice is shown again.
				if (_isZeroCrystals == false) {
					//再チェックでも足りないと出た場合の処理
					NotEnoughUzuChallengeKey(_selectedUzu._needUzuKey);
				}
			} else {
				RecoverChallengeKeyCancel();
			}
		}else {
			// Every mode not matched above, MODE_SOUL included, ends in the soul check or its
			// cancel.
			if (stone > 0) {
				CheckSoul ();
			} else {
				RecoverSoulCancel ();
			}
		}
	}

	//カードボックス最大値拡張
	private void ExpandCardMaxNum()
	{
		CreateCommonDialog();
		// With no stones the player is offered the shop if the game settings allow purchasing, or
		// told of the shortage if not; with stones a confirmation describing the expansion is
		// shown.
		int stone = DataManager.user.player.soulStone;
		if (stone <= 0)
		{
			//ストーンが足りない == 商品画面へ


			if (DataManager.gameinfo.settings.purchase)
			{
				// 課金禁止でない == 商品画面へ
				_commonDialog.SetCommonDialog((bool r) =>
				{
					//r==true : YES, false : NO
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					// Unity's overloaded equality makes this true once the component has been
					// destroyed while the dialog was open, so the callback stops before touching
					// scene objects.
					if (this == null)
					{
						return;
					}
					DismissCommonDialog();

					if (r)
					{
						//YES : 商品画面
						SoundManager.GetSePlayer().PlaySE("SE_FIX");
						CoinShop(CoinShopMode.MODE_CARD_EXPAND);
					}
					else
					{
						// NO : 何もしない
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					}
				},
					PanelCommonDialog.TitleType.None, string.Empty,
					"精霊石が足りません。\n精霊石を購入しますか？", true, true);
				_commonDialog.SetOKButtonTxt("はい");
				_commonDialog.SetCancelButtonTxt("いいえ");
			}
			else
			{
				//課金禁止なので不正な状態に。とエラーを出す。
				ErrorStoneShortage();
			}
		}
		else
		{
			int beforeMax = DataManager.user.player.cardMax;
			// The preview just adds 5 to the current maximum for display, so 100 shows as "100枚 →
			// 105枚"; the success dialog reads cardMax again after the server call.
			int gauntMe = beforeMax + 5;
			string msg = NGUIFontColorTag.green + "精霊石[-]１個を使用して\nアルカナ所持枠を拡張します\n" +
					beforeMax + "枚　→　" + NGUIFontColorTag.red + gauntMe + "枚[-]\n" +
					"（所持精霊石 " + stone + "個）\n\nよろしいですか？";

			_commonDialog.SetCommonDialog((bool sel) => {
				//sel==true:YES, false:NO
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}
				DismissCommonDialog();

				if (sel)
				{
					//YESなので、確認処理。
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					SequenceManager.ShowProgressIcon(true);
					// The callback captures msg and overwrites it for the over-limit notice
					// instead of building a new variable.
					DataManager.accessor.extendCardBox((DP_RESULT res) =>
					{
						SequenceManager.ShowProgressIcon(false);
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						if (res == DP_RESULT.OK)
						{
							//拡張成功、ダイアログを閉じて終了する
							CreateCommonDialog();
							//１つボタンが『ＯＫ』なだけの標準ウィンドウを出す
							_commonDialog.SetCommonDialog((bool r) =>
							{
								DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
								if (this == null)
								{
									return;
								}
								DismissCommonDialog();
							},
								PanelCommonDialog.TitleType.None, string.Empty,
								"アルカナ所持枠を最大" + DataManager.user.player.cardMax + "枚まで拡張しました！", true, false);
							_commonDialog.SetOKButtonTxt("OK");
						}
						else if (res == DP_RESULT.ERR_USER_OVER_CARD_MAX_LIMIT)
						{
							//処理はエラーなんだけど、拡張を行ったと仮定するとカードが多すぎるという問題を踏まえた再案内を行う
							msg = "アルカナ所持枠が上限を超えています。\n\n";
							msg += "合成/売却をしてアルカナを減らしてください";

							CreateCommonDialog();
							_commonDialog.SetCommonDialog((bool ret) =>
							{
								DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
								if (this == null)
								{
									return;
								}
								DismissCommonDialog();
								// The Compose sequence's static open mode is set before the
								// sequence change, so the player lands on its main screen to merge
								// or sell cards.
								SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
								SequenceManager.ChangeSequence("Compose");
							},
								PanelCommonDialog.TitleType.None, string.Empty,
								msg, true, false);
							_commonDialog.SetOKButtonTxt("合成/売却");

						}
						else
						{
							//ストーンが足りてないっぽい
							ErrorStoneShortage();
						}
					});
				}
				else
				{
					//NO. 処理する必要なし
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
			},
				PanelCommonDialog.TitleType.None, string.Empty,
				msg, true, true);
			_commonDialog.SetOKButtonTxt("拡張する");
			_commonDialog.SetCancelButtonTxt("やめる");
		}

	}

	#region Item Back Recover

	private void UseItem(RecoverItem item)
	{
		// The flag is cleared up front and set only after an OK result, so callers can tell
		// whether this use went through.
		_shopPurchased = false;
		SequenceManager.ShowProgressIcon(true);

		// The item's id is sent with 0 as the last argument; the callback closes the item dialog
		// before acting on the result.
		DataManager.accessor.useItem(res =>
		{
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}

			DismissCommonDialog();

			if (res == DP_RESULT.OK)
			{
				// Only STAMINA_02, and only when cover data exists, gets FEVER handling. An active
				// fever effect plays ShowCoverFeverEffect; otherwise a notice explains the
				// outcome, and its OK button resumes UseAP in the map state that matches the
				// current map type.
				if (item.GetItemCode() == ItemCode.STAMINA_02 &&
					DataManager.cover != null)
				{
					if (DataManager.cover.hasFeverEffect())
					{
						ShowCoverFeverEffect(true);
					}
					else
					{
						// FEVER無し

						//超スタミナの実のときは、特殊処理が必要
						CreateFeverTimeSupportDialog((bool r) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}
							DismissCommonDialog();

							// The state is restored before UseAP, so the AP flow continues from
							// the area map or from the quest list, whichever the player came from.
							if (_currentMapType == MapType.Area)
							{
								_state = MapSeqState.AreaMap;
								UseAP();
							}
							else
							{
								_state = MapSeqState.SelectQuest;
								UseAP();
							}
						});
					}
				}
				else
				{
					UseAP();
				}
				// This runs right after the branches above, so when the FEVER notice is shown the
				// flag is already set before the player presses OK.
				_shopPurchased = true;
			}
			else if (res == DP_RESULT.ERR_USER_FULL_STAMINA)
			{
				// An empty item name falls back to a generic word so the message never shows a
				// blank.
				string itemName = item.GetItemName();
				if (itemName.Length <= 0)
				{
					// 名前がゲットできない場合は、ふわっとした名前で代用するしかない。
					itemName = "アイテム";
				}

				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}
					// AP is already full, so the quest proceeds without the item and UseAP is
					// called as on success.
					UseAP();

				}, "すでにＡＰが全回復しているため、\n"
				+ itemName + "は使用しませんでした。");
			}
			else
			{
				string str = "エラーが発生しました。\n再度選択してみてください"
					+ "\n(Err:" + (int)res + ")";

				// A FEVER-finished result gets its own text. Every other result names the item and
				// asks the player to choose again.
				if (res == DP_RESULT.ERR_ITEM_FEVER_FINISHED)
				{
					// 超スタミナの実がFEVERに対応したときの処理。
					str = "FEVER TIMEが終了したため、\n"
					+ "超スタミナの実は使用しませんでした。";
				}
				else
				{
					string itemName = item.GetItemName();
					if (itemName.Length <= 0)
					{
						// 名前がゲットできない場合は、ふわっとした名前で代用するしかない。
						itemName = "アイテム";
					}

					// それ以外のときは、一応文句を書いておこう
					str = itemName + "を使用できませんでした。\n" +
					"もう一度選択してください";
				}

				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					//上で解説してるアイテム選択に戻る
					float bonus_ap = DataManager.various.GetAPBonus(_selectedQuest.quest_id);
					int ap = (int)(_selectedQuest.stamina * bonus_ap);
					CheckAP(ap);

				}, str);
			}
		}, item.GetItemId(), 0);
	}

	//APを回復
	private void RecoverAP(RecoverApItem recoverItem)
	{
		_shopPurchased = false;
		// The defaults pay with one stone (id 1, count 1). Use_Stamina_01 only switches the type
		// to item use and keeps id 1 and count 1. Use_Stamina_03 takes id 16 and the count chosen
		// in the recover panel. Any other value keeps the stone defaults.
		string itemName = "精霊石";
		ITEMUSE_TYPE type = ITEMUSE_TYPE.USE_STONE;
		int itemId = 1;
		int itemNum = 1;
		if (recoverItem == RecoverApItem.Use_Stamina_01)
		{
			itemName = "スタミナの実";
			type = ITEMUSE_TYPE.USE_ITEM;
		}
		else if (recoverItem == RecoverApItem.Use_Stamina_03)
		{
			itemName = "カットスタ実";
			type = ITEMUSE_TYPE.USE_ITEM;
			itemId = 16;
			itemNum = _panelRecoverSelect.GetItemUseNum();
		}

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.recoverAP(res =>
		{
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}

			DismissCommonDialog();

			if (res == DP_RESULT.OK)
			{
				// Success goes straight to UseAP, without the FEVER check that UseItem performs.
				UseAP();
				_shopPurchased = true;
			}
			else if (res == DP_RESULT.ERR_USER_FULL_STAMINA)
			{
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					UseAP();

				}, "すでにＡＰが全回復しているため、\n" + itemName + "は使用しませんでした。", "OK");
			}
			else if (res == DP_RESULT.ERR_TOO_MANY_RECOVER_ITEM)
			{
				// As the message says, AP changed while choosing, so the needed count no longer
				// matches; RecoverAPCancel sends the player back to choose again.
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					RecoverAPCancel();

				}, "ＡＰが回復して、必要消費数が変わったため、\n"
				+ "もう一度選択してください。", "OK");
			}
			else
			{
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					RecoverAPCancel();

				}, itemName + "が使えなかったため、\n" + "ＡＰの回復ができませんでした。\n"
				+ "もう一度選択してください", "OK");
			}
		}, type, itemId, itemNum);
	}

	#endregion

	#region Item Back Soul

	//魂を回復
	private void RecoverSoul(RecoverSoulItem item)
	{
		_shopPurchased = false;
		// The type defaults to item use. Use_Stone switches to stones, Use_Guts_01 uses id 2, and
		// any other value uses id 5. No count is sent, unlike RecoverAP.
		ITEMUSE_TYPE type = ITEMUSE_TYPE.USE_ITEM;
		int itemId = 0;
		string itemName = string.Empty;
		if (item == RecoverSoulItem.Use_Stone)
		{
			type = ITEMUSE_TYPE.USE_STONE;
			itemName = "精霊石";
		}
		else if (item == RecoverSoulItem.Use_Guts_01)
		{
			itemId = 2;
			itemName = "気合の実";
		}
		else
		{
			itemId = 5;
			itemName = "超気合の実";
		}

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.recoverBP(res =>
		{
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}

			// Unlike the AP paths, this callback does not dismiss the common dialog before
			// branching.
			if (res == DP_RESULT.OK)
			{
				UseSoul();
				_shopPurchased = true;
			}
			else if (res == DP_RESULT.ERR_USER_FULL_POWER)
			{
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					// Full soul means the quest can continue, so UseSoul runs as on success.
					UseSoul();

				}, "すでにソウルが全回復しているため、\n" + itemName + "は使用しませんでした。", "OK");
			}
			else
			{
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					RecoverSoulCancel();

				}, itemName + "が使えなかったため、\n" + "ソウルの回復ができませんでした。\n"
				+ "もう一度選択してください", "OK");
			}
		}, type, itemId);
	}

	#endregion

	#region Item Back Brave

	/// <summary>
	/// Chooses how brave is restored. Max equals the number of real entries, 3, and is not itself a
	/// choice.
	/// </summary>
	public enum DawnItem
	{
		//精霊石、目覚めの笛、目覚めの黄金笛
		Use_Stone = 0,
		Use_Pipe_01 = 1,
		Use_Pipe_02 = 2,
		Max
	}
	//ブレイブを回復
	private void RecoverBrave(DawnItem item)
	{
		_shopPurchased = false;
		// Stones and Use_Pipe_01 use the count chosen in the recover panel. Any other value is
		// treated as the item with id 19 and keeps a count of 1.
		int itemNum = 1;
		ITEMUSE_TYPE type = ITEMUSE_TYPE.USE_ITEM;
		int itemId = 0;
		string itemName = string.Empty;
		if (item == DawnItem.Use_Stone)
		{
			type = ITEMUSE_TYPE.USE_STONE;
			itemName = "精霊石";
			itemNum = _panelRecoverSelect.GetItemUseNum();
		}
		else if (item == DawnItem.Use_Pipe_01)
		{
			itemId = 18;
			itemName = "目覚めの笛";
			itemNum = _panelRecoverSelect.GetItemUseNum();
		}
		else
		{
			itemId = 19;
			itemName = "目覚めの黄金笛";
		}

		SequenceManager.ShowProgressIcon(true);
		// Id 19 does not go through recoverCP. It starts the timed bravery mode through
		// entryBraveryTime, which takes no type, id or count.
		if (itemId == 19)
		{
			DataManager.accessor.entryBraveryTime(res =>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}

				if (res == DP_RESULT.OK)
				{
					SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
					// The remaining seconds are split into minutes and seconds, with minutes
					// padded to width 2 and seconds to two digits: 125 becomes " 2：05".
					int t = DataManager.conquest.braveryTime;
					int m = t / 60;
					int s = t % 60;
					string str = string.Format("{0,2}：{1:D2}", m, s);
					string text = "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥが発動しました！\n";
					text += "この間に討伐戦をどんどん進めましょう！\n\n";
					text += "残りＢＲＡＶＥＬＹ\u3000ＴＩＭＥ\u3000" + str;

					CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool ok) =>
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						// Only the OK button continues. The dialog is dismissed and the field
						// nulled by hand, not through DismissCommonDialog, and then stage
						// selection opens.
						if (ok)
						{
							_commonDialog.Dismiss(true);
							_commonDialog = null;
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

							SelectConquestStage();
							_shopPurchased = true;
						}
					},
						PanelCommonDialog.TitleType.CommonBase, "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ開始！",
						text, true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
				else if (res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED)
				{
					// The cancel is called before the notice is built, and the notice's button
					// only closes the dialog.
					RecoverBraveCancel();

					CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool ok) =>
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					},
					PanelCommonDialog.TitleType.None, string.Empty,
					"討伐戦イベントの参加条件を満たしていません。\n指定のクエストをクリアして\n討伐戦の参加条件を満たしてください。",
					true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
				else if (res == DP_RESULT.ERR_SUBJUGATION_CP_OVER_FLOW)
				{
					// Handled like the case above; here the message asks the player to choose
					// again because the needed amount changed.
					RecoverBraveCancel();

					CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool ok) =>
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					},
					PanelCommonDialog.TitleType.None, string.Empty,
					"ブレイブが回復して、必要消費数が変わったため\n"
					+ "もう一度選択してください。",
					true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
				else
				{
					SequenceManager.SetErrorWindow(isOK =>
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						RecoverBraveCancel();

					}, itemName + "が使えなかったため、\n" + "ブレイブの回復ができませんでした。"
					+ "\nもう一度選択してください", "OK");
				}
			});
		}
		else
		{
			// Stones and the other pipe go through recoverCP with the type, id and count set
			// above.
			DataManager.accessor.recoverCP(res =>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}

				if (res == DP_RESULT.OK)
				{
					SelectConquestStage();
					_shopPurchased = true;
				}
				else if (res == DP_RESULT.ERR_SUBJUGATION_FULL_CP)
				{
					// Unlike the full-AP and full-soul cases, a full brave gauge cancels instead
					// of continuing.
					SequenceManager.SetErrorWindow(isOK =>
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						RecoverBraveCancel();

					}, "すでにブレイブが全回復しているため、\n" + itemName + "は使用しませんでした。", "OK");
				}
				else
				{
					SequenceManager.SetErrorWindow(isOK =>
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						RecoverBraveCancel();

					}, itemName + "が使えなかったため、\n" + "ブレイブの回復ができませんでした。"
					+ "\nもう一度選択してください", "OK");
				}
			}, type, itemId, itemNum);
		}
	}
	#endregion

	#region Item Back RecoverChallengeKey

	private void RecoverChallengeKey(RecoverChallengeKeyItem item)
	{
		_shopPurchased = false;
		// Use_ChallengeRecover uses id 35 and reads its display name from the item table. Any
		// other non-stone value leaves id 0, item use and an empty name.
		ITEMUSE_TYPE type = ITEMUSE_TYPE.USE_ITEM;
		int itemId = 0;
		string itemName = string.Empty;
		if (item == RecoverChallengeKeyItem.Use_Stone)
		{
			type = ITEMUSE_TYPE.USE_STONE;
			itemName = "精霊石";
		}
		else if (item == RecoverChallengeKeyItem.Use_ChallengeRecover)
		{
			itemId = 35;
			itemName = DataManager.item.GetName(itemId);
		}

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.recoverChallengeKey(res =>
		{
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}

			if (res == DP_RESULT.OK)
			{
				UseChallengeRecover();
				_shopPurchased = true;
			}
			else if (res == DP_RESULT.ERR_UZU_KEY_MAX)
			{
				// The keys are already full, so UseChallengeRecover continues as on success.
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					UseChallengeRecover();
				}, "すでに" + daUzu.ChallengeKeyName + "が全回復しているため、\n" + itemName + "は使用しませんでした。", "OK");
			}
			else if (res == DP_RESULT.ERR_UZU_RESET_UZU_KEY)
			{
				//間に合わなかったのでリセット
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}
					// Inside the vortex the town id is not valid, so it is cleared, and the map
					// type falls back to World when the current area is missing or disabled, before
					// the Map sequence reloads.
					_currentTownID = -1;      //深淵の渦の中では不正な状態のためIDをクリア
					daAreaInfo areaInfo = DataManager.map.getAreaInfo(_currentAreaID);
					_currentMapType = (areaInfo != null && areaInfo.enable ? MapType.Area : MapType.World);

					// The selected vortex is cleared both in DataManager and in this sequence
					// before the Map sequence starts again.
					DataManager.Uzu.ClearSelectedUzuInfo();
					_selectedUzu = null;

					SequenceManager.ChangeSequence("Map");
				}, "深淵の渦は消えてしまったようだ…\n\nアイテムは使用できませんでした。\n");
			}
			else
			{
				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					RecoverChallengeKeyCancel();

				}, itemName + "が使えなかったため、\n" + daUzu.ChallengeKeyName + "の回復ができませんでした。\n" + "もう一度選択してください", "OK");
			}
		}, type, itemId);
	}
	#endregion

	//ストーンが足りない場合、課金可能or不可能で、画面が異なる
	private void ErrorStoneShortage()
	{
		CreateCommonDialog();
		// The text gains a shop hint only when purchasing is enabled. The OK button just closes
		// the dialog with SE_TOUCH.
		string desc = "精霊石が足りません。";
		if (DataManager.gameinfo.settings.purchase)
		{
			desc += "\n精霊石はショップにて購入できます。";
		}

		_commonDialog.SetCommonDialog((bool res) =>   //resは使用しないです
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			DismissCommonDialog("SE_TOUCH");
		},

		PanelCommonDialog.TitleType.None, string.Empty,
			desc, true, false);

		_commonDialog.SetOKButtonTxt("OK");
	}

	private void CreateRecoverSelect(PanelRecoverSelect.ItemUseType type)
	{
		//生成して、破壊していた場合は生成する。

		//ダイアログが空ではない、リセタイミングになっている
		if (_panelRecoverSelect != null && _ListType != type)
		{
			// The panel is kept between uses and rebuilt only when a different list type is
			// requested. It is hidden first because NGUITools.Destroy defers the actual removal in
			// play mode.
			_panelRecoverSelect.gameObject.SetActive(false);
			NGUITools.Destroy(_panelRecoverSelect.gameObject);
			_panelRecoverSelect = null;
		}
		if (_panelRecoverSelect == null)
		{
			//解説から、ダイアログを生成
			_ListType = type;
			// A fresh panel is instantiated from the prefab under _nullCommonDialog, and _ListType
			// records the type it was built for.
			GameObject dlg = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Map/Panel_RecoverSelect") as GameObject);
			_panelRecoverSelect = dlg.GetComponent<PanelRecoverSelect>();
		}
	}

	private void SelectDawnItem()
	{
		CreateRecoverSelect(PanelRecoverSelect.ItemUseType.Conquest);
		// The panel is built for the conquest type, given the number of brave points the conquest
		// needs, and then brought in.
		_panelRecoverSelect.Initialize(
			this.gameObject,
			PanelRecoverSelect.ItemUseType.Conquest,
			DataManager.conquest.useBraveNum
		);
		_panelRecoverSelect.BringIn();
	}

	#region ItemUsePanle
	//生成して、破壊していた場合は生成する。
	private void CreateStrengthSelect(PanelStrengthItemSelect.StrengthItemUseType type)
	{
		// Uses the same caching as CreateRecoverSelect, keyed on _strengthListType and using the
		// strength prefab.
		if (_panelStrengthSelect != null && _strengthListType != type)
		{
			_panelStrengthSelect.gameObject.SetActive(false);
			NGUITools.Destroy(_panelStrengthSelect.gameObject);
			_panelStrengthSelect = null;
		}
		if (_panelStrengthSelect == null)
		{
			_strengthListType = type;
			GameObject dlg = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Map/Panel_StrengthSelect") as GameObject);
			_panelStrengthSelect = dlg.GetComponent<PanelStrengthItemSelect>();
		}
	}

	private void SelectStrengthItem()
	{
		CreateStrengthSelect(PanelStrengthItemSelect.StrengthItemUseType.PartyCheck);
		// The party-check panel is opened with 1 as its count argument.
		_panelStrengthSelect.Initialize(
			this.gameObject,
			PanelStrengthItemSelect.StrengthItemUseType.PartyCheck,
			1
		);
		_panelStrengthSelect.BringIn();
	}

	//アイテムを使い、もし使用できた場合、StrengthにEXP付与
	private void UseStrengthItem(StrengthItem item)
	{
		_shopPurchased = false;
		SequenceManager.ShowProgressIcon(true);

		// Follows UseItem's flow, but most paths end by resetting the helper selection buttons
		// instead of continuing a quest, and the FEVER effect receives false where UseItem passes
		// true.
		DataManager.accessor.useItem(res =>
		{
			SequenceManager.ShowProgressIcon(false);

			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}

			DismissCommonDialog();

			if (res == DP_RESULT.OK)
			{
				if (item.GetItemCode() == ItemCode.STAMINA_02 &&
					DataManager.cover != null)
				{
					if (DataManager.cover.hasFeverEffect())
					{
						ShowCoverFeverEffect(false);
					}
					else
					{
						// FEVER無し

						//超スタミナの実のときは、特殊処理が必要
						CreateFeverTimeSupportDialog((bool r) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}

							DismissCommonDialog();
							ResetHelperSelectButtons();
						});
					}
				}
				else
				{
					ResetHelperSelectButtons();
				}
				_shopPurchased = true;
			}
			else if (res == DP_RESULT.ERR_USER_FULL_STAMINA)
			{
				string itemName = item.GetItemName();
				if (itemName.Length <= 0)
				{
					// 名前がゲットできない場合は、ふわっとした名前で代用するしかない。
					itemName = "アイテム";
				}

				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					// Full AP here runs UseAP before the buttons are reset.
					UseAP();
					ResetHelperSelectButtons();

				}, "すでにＡＰが全回復しているため、\n"
				+ itemName + "は使用しませんでした。");
			}
			else
			{
				string str = "エラーが発生しました。\n再度選択してみてください"
					+ "\n(Err:" + (int)res + ")";

				if (res == DP_RESULT.ERR_ITEM_FEVER_FINISHED)
				{
					// 超スタミナの実がFEVERに対応したときの処理。
					str = "FEVER TIMEが終了したため、\n"
					+ "超スタミナの実は使用しませんでした。";
				}
				else
				{
					string itemName = item.GetItemName();
					if (itemName.Length <= 0)
					{
						// 名前がゲットできない場合は、ふわっとした名前で代用するしかない。
						itemName = "アイテム";
					}

					// それ以外のときは、一応文句を書いておこう
					str = itemName + "を使用できませんでした。\n" +
					"もう一度選択してください";
				}

				SequenceManager.SetErrorWindow(isOK =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					//上で解説してるアイテム選択に戻る
					float bonus_ap = DataManager.various.GetAPBonus(_selectedQuest.quest_id);
					int ap = (int)(_selectedQuest.stamina * bonus_ap);
					CheckAP(ap);
					ResetHelperSelectButtons();

				}, str);
			}
		}, item.GetItemId(), 0);
	}

	private void CreateFeverTimeSupportDialog(System.Action<bool> callback)
	{
		string buf = string.Empty;
		// The text depends on whether the cover event is still open: while it runs, an extension
		// notice; otherwise an AP-recovered notice with red lines saying no FEVER time will occur.
		// The caller's callback goes straight to the dialog, so the caller must dismiss it.
		if (DataManager.cover.isOpen)
		{
			//イベント期間内の場合は、延長した旨のテキストを表示する
			buf = "FEVER TIME を延長しました";
		}
		else
		{
			buf = "AP を回復しました\n";
			buf += NGUIFontColorTag.red + "イベント期間が終了したため[-]\n";
			buf += NGUIFontColorTag.red + "FEVER TIME は発生しません[-]\n";
		}

		CreateCommonDialog();
		_commonDialog.SetCommonDialog(callback,
			PanelCommonDialog.TitleType.None, string.Empty,
						buf, true, false);
		_commonDialog.SetOKButtonTxt("OK");
	}
	#endregion

	//アイテムリストからキャラ選択に戻る
	private void ResetHelperSelectButtons()
	{
		// The null check lets this be called when no helper panel exists.
		if (_panelHelperSelect != null)
		{
			_panelHelperSelect.resetButtons();
		}
	}

	//アイテム選択で選択したキャラクターに応じて、特性EXP加算などを実行する。
	private void SelectExpUpTarget (StrengthItem item) {

		// There is no null check here, so the helper panel must exist before an item target is
		// chosen.
		_panelHelperSelect.SelectItemTarget (item);
	}

	//強化アイテム選択のキャンセル
	//スキル使用サポート選択のキャンセルと共用している
	private void UseStrengthItemCancel() {

		// Like SelectExpUpTarget, this requires _panelHelperSelect to be set.
		_panelHelperSelect.resetButtons ();
	}

    //共通ダイアログを開いているかどうかを判断する処理。
    //エリア移動ボタンを押したタイミングで、共通ダイアログが開いていた場合、
    //雑魚を何体出して、次の画面に行くといった情報が欠如することになるので、一時的に制御をかけている。
    public bool IsOpenCommonWindow()
    {
        // Only whether the field is set is checked, so paths that null it by hand, as RecoverBrave
        // does, count as closed.
        return (_commonDialog != null);
    }

	/// <summary>
	/// Holds five public int fields and has no behaviour of its own.
	/// </summary>
	private class lobiCollbackElement
	{
		public int try_post;
		public int twitter_share;
		public int facebook_share;
		public int youtube_share;
		public int nicovideo_share;
	}

	/// <summary>
	/// Selects which recovery OnCoinShopClose resumes. MAX equals the number of real modes, 5.
	/// </summary>
	private enum CoinShopMode
	{
		MODE_STAMINA = 0,
		MODE_SOUL = 1,
		MODE_BRAVE = 2,
		MODE_CARD_EXPAND = 3,
		MODE_CHALLENGEKEY = 4,
		MAX = 5,
	}
}
