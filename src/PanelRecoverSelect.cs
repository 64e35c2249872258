/*
 * Shows a window listing recovery items for one of four shortage kinds, builds a confirmation
 * message for the chosen item, and reports the player's decision to a sequence object by
 * SendMessage. Initialize fills the rows and sizes the window, BringIn plays the open tween, and
 * the end of that tween moves _state to Update. Only in that state do SelectItem and OnTapClose
 * act. Choosing an item dismisses the window and opens a common dialog whose callback either sends
 * the matching Recover message or reopens the list through ReturnToSelect. The close tween's end
 * hides the window and returns _state to Max.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelRecoverSelect : MonoBehaviour
{
	public enum ItemUseType
	{
		Normal,
		Raid,
		Conquest,
		Uzu,
		Max
	}

	/// <summary>
	/// Window lifecycle: Max when idle or hidden, Open while the open tween plays, Update once it
	/// has finished and input is accepted, Close while the close tween plays.
	/// </summary>
	private enum SelectState
	{
		Update,
		Open,
		Close,
		Max
	}

	public GameObject _touchBlock;

	public Transform _nullWindow;

	public Transform _transBase;

	public UIGrid _nullList;

	public UILabel _infoMsg;

	private List<RecoverItem> _itemList;

	private PanelCommonDialog _commonDialog;

	private GameObject _seqObj;

	private TweenScale _tweenWindow;

	private PanelRecoverSelect.ItemUseType _useType;

	private RecoverItem _selectedItem;

	private bool _isFeverTime;

	/// <summary>
	/// Amount of the resource the pending action needs; the current AP or brave is subtracted from
	/// it to get the shortage.
	/// </summary>
	private int _useVal;

	/// <summary>
	/// Number of items to consume, derived per type in Initialize and shown in the confirmation
	/// text; it stays 1 when no shortage rule applies.
	/// </summary>
	private int _reqNum;

	private PanelRecoverSelect.SelectState _state;

	/// <summary>
	/// Vertical window position and base height pairs, picked by row count in Initialize: SS for
	/// one row, S for two, M for three, L for four or more.
	/// </summary>
	private readonly float _windowPosSS = -170f;

	private readonly float _windowPosS = -120f;

	private readonly float _windowPosM = -30f;

	private readonly float _windowPosL = 10f;

	private readonly float _baseSizeSS = 218f;

	private readonly float _baseSizeS = 338f;

	private readonly float _baseSizeM = 468f;

	private readonly float _baseSizeL = 578f;

	private void Awake()
	{
		this._seqObj = null;
		this._itemList = null;
		this._commonDialog = null;
		this._selectedItem = null;
		this._isFeverTime = false;
		this._useVal = 0;
		this._reqNum = 0;
		this._state = PanelRecoverSelect.SelectState.Max;
		// The open and close tween sits on _nullWindow; its cachedTransform and cachedGameObject
		// are what Initialize positions and BringIn shows.
		this._tweenWindow = this._nullWindow.GetComponent<TweenScale>();
		this._touchBlock.SetActive(false);
	}

	private void Update()
	{
		// The Android back key closes the window only after Initialize has set a sequence object
		// and while the window is active with its tween set forward; OnTapClose still ignores it
		// until opening has finished.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && this._seqObj != null && this._tweenWindow.direction == AnimationOrTween.Direction.Forward && this._tweenWindow.cachedGameObject.activeSelf)
		{
			this.OnTapClose();
		}
	}

	public void Initialize(GameObject seqObj, PanelRecoverSelect.ItemUseType type, int useVal)
	{
		this._seqObj = seqObj;
		this._useType = type;
		this._useVal = useVal;
		// Default of one item; the Normal, Conquest and Uzu paths below may overwrite it.
		this._reqNum = 1;
		// Four rows by default for Normal, three for Raid and Conquest, one for Uzu; the count
		// also picks the window size below.
		int itemCount = 4;
		if (type == PanelRecoverSelect.ItemUseType.Raid)
		{
			itemCount = 3;
		}
		else if (type == PanelRecoverSelect.ItemUseType.Conquest)
		{
			itemCount = 3;
		}
		else if (type == PanelRecoverSelect.ItemUseType.Uzu)
		{
			itemCount = 1;
		}
		this.CreateItemList(itemCount);
		if (type == PanelRecoverSelect.ItemUseType.Uzu)
		{
			this._infoMsg.text = daUzu.ChallengeKeyName + "が不足しています！\n使用するアイテムを選んでください。";
			int itemNum = DataManager.user.player.GetItemNum(ItemCode.UZU_CHALLENGE_RECOVER);
			// The Uzu row is filled only when the player holds at least the configured number of
			// recovery items, and that number then becomes _reqNum.
			if (itemNum >= DataManager.Uzu.ChallengeItemUseNum)
			{
				this._reqNum = DataManager.Uzu.ChallengeItemUseNum;
				this._itemList[0].Initialize(base.gameObject, type, TreasureKind.item, 35, this._reqNum);
			}
		}
		else
		{
			// Row 0 holds the stone option for every non-Uzu type; Conquest initializes it again
			// below with a count.
			this._itemList[0].Initialize(base.gameObject, type, TreasureKind.stone, 0);
			switch (type)
			{
			case PanelRecoverSelect.ItemUseType.Normal:
			{
				this._infoMsg.text = "ＡＰが不足しています！\n使用するアイテムを選んでください。";
				this._itemList[1].Initialize(base.gameObject, type, TreasureKind.item, 1);
				// Ceiling division of the AP shortage by the per-item recovery amount. With useVal
				// 30, staminaNow 5 and cut_stamina_recover 10, the shortage 25 gives 2, plus 1 for
				// the remainder, so _reqNum is 3. Only the row with item code 16 receives that
				// count.
				int staminaShortage = useVal - DataManager.user.player.staminaNow;
				this._reqNum = staminaShortage / DataManager.config.cut_stamina_recover;
				if (staminaShortage % DataManager.config.cut_stamina_recover > 0)
				{
					this._reqNum++;
				}
				this._itemList[2].Initialize(base.gameObject, type, TreasureKind.item, 16, this._reqNum);
				this._itemList[3].Initialize(base.gameObject, type, TreasureKind.item, 4);
				break;
			}
			case PanelRecoverSelect.ItemUseType.Raid:
				this._infoMsg.text = "ソウルが不足しています！\n使用するアイテムを選んでください。";
				this._itemList[1].Initialize(base.gameObject, type, TreasureKind.item, 2);
				this._itemList[2].Initialize(base.gameObject, type, TreasureKind.item, 5);
				break;
			case PanelRecoverSelect.ItemUseType.Conquest:
			{
				this._infoMsg.text = "ブレイブが不足しています！\n使用するアイテムを選んでください。";
				// Same ceiling division with a fixed 3 per item: useVal 10 and braveNow 2 give a
				// shortage of 8, 8 / 3 = 2 with remainder 2, so _reqNum is 3.
				int braveShortage = useVal - DataManager.conquest.braveNow;
				this._reqNum = braveShortage / 3;
				if (braveShortage % 3 > 0)
				{
					this._reqNum++;
				}
				this._itemList[0].Initialize(base.gameObject, type, TreasureKind.stone, 0, this._reqNum);
				this._itemList[1].Initialize(base.gameObject, type, TreasureKind.item, 18, this._reqNum);
				this._itemList[2].Initialize(base.gameObject, type, TreasureKind.item, 19);
				break;
			}
			}
		}
		Vector3 localPosition = this._nullWindow.localPosition;
		Vector3 localScale = this._transBase.localScale;
		// For example, three rows set the base height to 468 and the window y to -30.
		if (itemCount == 1)
		{
			localScale.y = this._baseSizeSS;
			localPosition.y = this._windowPosSS;
		}
		else if (itemCount == 2)
		{
			localScale.y = this._baseSizeS;
			localPosition.y = this._windowPosS;
		}
		else if (itemCount == 3)
		{
			localScale.y = this._baseSizeM;
			localPosition.y = this._windowPosM;
		}
		else
		{
			localScale.y = this._baseSizeL;
			localPosition.y = this._windowPosL;
		}
		this._transBase.localScale = localScale;
		this._tweenWindow.cachedTransform.localPosition = localPosition;
		// Clears the selection and parks _state at Max, so nothing is selectable until BringIn
		// runs and the open tween completes.
		this._selectedItem = null;
		this._isFeverTime = false;
		this._state = PanelRecoverSelect.SelectState.Max;
	}

	public void BringIn()
	{
		// The touch blocker goes up before the tween, so taps behind the window are caught while
		// it opens.
		this._touchBlock.SetActive(true);
		this._tweenWindow.cachedGameObject.SetActive(true);
		// Restarting from the forward start lets a reopened window, as after ReturnToSelect,
		// animate from the beginning again.
		this._tweenWindow.ResetForward();
		this._tweenWindow.Play(true);
		this._state = PanelRecoverSelect.SelectState.Open;
	}

	public void Dismiss()
	{
		// Plays the tween in reverse; when it ends, TweenEventReceiver hides the window and resets
		// _state to Max.
		this._tweenWindow.Play(false);
		this._touchBlock.SetActive(false);
		this._state = PanelRecoverSelect.SelectState.Close;
	}

	public int GetItemUseNum()
	{
		return this._reqNum;
	}

	/// <summary>
	/// Rows are built only once. When _itemList already has rows, the call returns and the existing
	/// rows keep their number, whatever num is passed. Each row is a RecoverItem prefab instance
	/// added under _nullList and named with its index.
	/// </summary>
	private void CreateItemList(int num)
	{
		if (this._itemList != null && this._itemList.Count > 0)
		{
			return;
		}
		this._itemList = new List<RecoverItem>();
		GameObject prefab = Resources.Load("2D/Prefab/Map/RecoverItem") as GameObject;
		for (int i = 0; i < num; i++)
		{
			GameObject itemObj = NGUITools.AddChild(this._nullList.gameObject, prefab);
			itemObj.name = "RecoverItem_" + i;
			RecoverItem component = itemObj.GetComponent<RecoverItem>();
			this._itemList.Add(component);
		}
	}

	/// <summary>
	/// Runs only while _state is Update, so a second tap during the close tween is dropped. It
	/// dismisses the list and remembers the item for the dialog callback. It builds the
	/// confirmation text from the use type for stones and from the item code for other items, then
	/// hands it to UseRecoverItem.
	/// </summary>
	private void SelectItem(RecoverItem item)
	{
		if (this._state != PanelRecoverSelect.SelectState.Update)
		{
			return;
		}
		this.Dismiss();
		this._selectedItem = item;
		ItemCode itemCode = item.GetItemCode();
		if (item.GetItemType() == TreasureKind.stone)
		{
			string text = string.Empty;
			// The Uzu stone text quotes the configured use and recovery counts instead of a single
			// stone.
			if (this._useType == PanelRecoverSelect.ItemUseType.Uzu)
			{
				text = text + NGUIFontColorTag.green + "精霊石[-]を" + NGUIFontColorTag.red + DataManager.Uzu.ChallengeItemUseNum + "[-]個使用すると\n";
				text = text + daUzu.ChallengeKeyName + "が" + DataManager.Uzu.ChallengeItemRecoverNum + "回復する。\n";
				text += "\n";
				text = text + NGUIFontColorTag.green + "精霊石[-]を" + NGUIFontColorTag.red + DataManager.Uzu.ChallengeItemUseNum + "[-]個使用しますか？";
			}
			else
			{
				text = text + NGUIFontColorTag.green + "精霊石[-]を" + NGUIFontColorTag.red + "１[-]個使うと\n";
				if (this._useType == PanelRecoverSelect.ItemUseType.Raid)
				{
					text += "ソウルが３回復するよ。\n\n";
				}
				else if (this._useType == PanelRecoverSelect.ItemUseType.Conquest)
				{
					text += "ブレイブが３回復するよ。\n";
				}
				else
				{
					text += "APを全回復させることができるよ。\n\n";
				}
				// Only the Conquest stone text shows _reqNum as the stone count; Raid and Normal
				// ask about stone use without a count.
				if (this._useType == PanelRecoverSelect.ItemUseType.Conquest)
				{
					text = text + NGUIFontColorTag.green + "精霊石[-]を" + NGUIFontColorTag.red + this._reqNum + "[-]個使用しますか？\n";
				}
				else
				{
					text = text + NGUIFontColorTag.green + "精霊石[-]を使用しますか？\n";
				}
				if (this._useType == PanelRecoverSelect.ItemUseType.Raid)
				{
					int powerNow = DataManager.user.player.powerNow;
					int powerMax = DataManager.user.player.powerMax;
					text = text + "（現在のソウル " + powerNow + "/" + powerMax + "）";
				}
				else if (this._useType == PanelRecoverSelect.ItemUseType.Conquest)
				{
					int braveNow = DataManager.conquest.braveNow;
					int cmdMax = DataManager.conquest.getCoquestEventData().cmdMax;
					text = text + "（現在のブレイブ " + braveNow + "/" + cmdMax + "）";
				}
				else
				{
					int staminaNow = DataManager.user.player.staminaNow;
					int staminaMax = DataManager.user.player.staminaMax;
					text = text + "（現在のAP " + staminaNow + "/" + staminaMax + "）";
				}
			}
			this.UseRecoverItem(text);
		}
		else
		{
			// Reset before each message, so the flag is true only for a stamina item 02 selected
			// during Fever or GreatFever.
			this._isFeverTime = false;
			string itemMsg = "使用すると、";
			if (itemCode == ItemCode.STAMINA_01 || itemCode == ItemCode.STAMINA_03)
			{
				itemMsg += "APが回復する不思議な実。\n\n";
			}
			else if (itemCode == ItemCode.STAMINA_02)
			{
				itemMsg += "APが回復し\n";
				itemMsg += "FEVER TIME の発生または延長ができる\n";
				itemMsg += "超不思議な実。\n\n";
				itemMsg = itemMsg + NGUIFontColorTag.red + "※APは最大値の2倍まで回復できますが\n";
				itemMsg += "それ以上は回復しません。[-]\n\n";
			}
			else if (itemCode == ItemCode.GUTS_01)
			{
				itemMsg += "ソウルが３回復する不思議な実。\n\n";
			}
			else if (itemCode == ItemCode.PIPE_01)
			{
				itemMsg += "ブレイブが３回復する不思議な笛。\n\n";
			}
			else if (itemCode == ItemCode.PIPE_02)
			{
				itemMsg = itemMsg + NGUIFontColorTag.red + "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ[-]が発動します。\n";
				itemMsg += "ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ中は\n";
				itemMsg += "・ブレイブを消費せずに討伐に挑戦でき、\n\u3000常に全力攻撃が可能\n";
				itemMsg += "・バトルで獲得する名誉ポイントが増加\n";
				itemMsg += "・ボーナス拠点の出現率が上昇\n";
				itemMsg += "・ＢＲＡＶＥＬＹ\u3000ＴＩＭＥ終了後、ブレイブが全回復\n\n";
			}
			else if (itemCode == ItemCode.UZU_CHALLENGE_RECOVER)
			{
				itemMsg = itemMsg + daUzu.ChallengeKeyName + "が" + DataManager.Uzu.ChallengeItemRecoverNum + "回復する不思議な宝玉\n\n";
			}
			else
			{
				itemMsg += "ソウルが全回復する超不思議な実。\n\n";
			}
			if (itemCode == ItemCode.STAMINA_02)
			{
				if (DataManager.cover.feverMode == FeverType.GreatFever)
				{
					itemMsg = itemMsg + NGUIFontColorTag.red + "GREAT FEVER TIME 中！[-]\n";
					this._isFeverTime = true;
				}
				else if (DataManager.cover.feverMode == FeverType.Fever)
				{
					itemMsg = itemMsg + NGUIFontColorTag.red + "FEVER TIME 中！[-]\n";
					this._isFeverTime = true;
				}
			}
			// The " x count" form appears for stamina item 03, for pipe 01 under Conquest, and for
			// the Uzu item only when more than one is required.
			if (itemCode == ItemCode.STAMINA_03)
			{
				itemMsg = itemMsg + NGUIFontColorTag.green + item.GetItemName() + " x " + this._reqNum + " [-]を使用しますか？\n";
			}
			else if (this._useType == PanelRecoverSelect.ItemUseType.Conquest && itemCode == ItemCode.PIPE_01)
			{
				itemMsg = itemMsg + NGUIFontColorTag.green + item.GetItemName() + " x " + this._reqNum + " [-]を使用しますか？\n";
			}
			else if (itemCode == ItemCode.UZU_CHALLENGE_RECOVER && this._reqNum > 1)
			{
				itemMsg = itemMsg + NGUIFontColorTag.green + item.GetItemName() + " x " + this._reqNum + " [-]を使用しますか？\n";
			}
			else
			{
				itemMsg = itemMsg + NGUIFontColorTag.green + item.GetItemName() + "[-]を使用しますか？\n";
			}
			// The trailing status line shows AP for stamina items, brave for pipes, nothing for
			// the Uzu item, and soul for anything else.
			if (itemCode == ItemCode.STAMINA_01 || itemCode == ItemCode.STAMINA_02 || itemCode == ItemCode.STAMINA_03)
			{
				int staminaNow2 = DataManager.user.player.staminaNow;
				int staminaMax2 = DataManager.user.player.staminaMax;
				itemMsg = itemMsg + "（現在のAP " + staminaNow2 + "/" + staminaMax2 + "）";
			}
			else if (itemCode == ItemCode.PIPE_01 || itemCode == ItemCode.PIPE_02)
			{
				int braveNow2 = DataManager.conquest.braveNow;
				int cmdMax2 = DataManager.conquest.getCoquestEventData().cmdMax;
				itemMsg = itemMsg + "（現在のブレイブ " + braveNow2 + "/" + cmdMax2 + "）";
			}
			else if (itemCode != ItemCode.UZU_CHALLENGE_RECOVER)
			{
				int powerNow2 = DataManager.user.player.powerNow;
				int powerMax2 = DataManager.user.player.powerMax;
				itemMsg = itemMsg + "（現在のソウル " + powerNow2 + "/" + powerMax2 + "）";
			}
			this.UseRecoverItem(itemMsg);
		}
	}

	/// <summary>
	/// Creates or reuses the common dialog, registers the confirmation callback and relabels its OK
	/// and cancel buttons.
	/// </summary>
	private void UseRecoverItem(string msg)
	{
		this.CreateCommonDialog();
		this._commonDialog.SetCommonDialog(delegate(bool sel)
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null, so
			// the callback stops if the panel was destroyed while the dialog was open.
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
			{
				return;
			}
			this._commonDialog.Dismiss(true);
			// Dropping the reference makes CreateCommonDialog build a fresh dialog the next time a
			// confirmation is needed.
			this._commonDialog = null;
			if (sel)
			{
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				ItemCode itemCode = this._selectedItem.GetItemCode();
				// Branch order matters: stones come first, then stamina items 02 and 03 by item
				// code whatever the use type, and only then does the use type pick the message for
				// the remaining items.
				if (this._selectedItem.GetItemType() == TreasureKind.stone)
				{
					if (this._useType == PanelRecoverSelect.ItemUseType.Raid)
					{
						this._seqObj.SendMessage("RecoverSoul", SeqMap.RecoverSoulItem.Use_Stone);
					}
					else if (this._useType == PanelRecoverSelect.ItemUseType.Conquest)
					{
						this._seqObj.SendMessage("RecoverBrave", SeqMap.DawnItem.Use_Stone);
					}
					else if (this._useType == PanelRecoverSelect.ItemUseType.Uzu)
					{
						this._seqObj.SendMessage("RecoverChallengeKey", SeqMap.RecoverChallengeKeyItem.Use_Stone);
					}
					else
					{
						this._seqObj.SendMessage("RecoverAP", SeqMap.RecoverApItem.Use_Stone);
					}
				}
				else if (itemCode == ItemCode.STAMINA_02)
				{
					this._seqObj.SendMessage("UseItem", this._selectedItem);
				}
				else if (itemCode == ItemCode.STAMINA_03)
				{
					// The shortage is recomputed at confirmation time because AP may have changed
					// since Initialize. If no shortage is left, the use is cancelled. If the
					// required count changed, the list is rebuilt so the player confirms the new
					// count. Only an unchanged count sends the recovery.
					int shortage = this._useVal - DataManager.user.player.staminaNow;
					int useNum = 0;
					if (shortage > 0)
					{
						useNum = shortage / DataManager.config.cut_stamina_recover;
						if (shortage % DataManager.config.cut_stamina_recover > 0)
						{
							useNum++;
						}
					}
					if (useNum <= 0)
					{
						SequenceManager.SetErrorWindow(delegate(bool isOK)
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}
							this._seqObj.SendMessage("RecoverAPCancel");
						}, "すでにＡＰが回復しているため、\nカットスタ実は使用しませんでした。", "OK", null);
					}
					else if (useNum != this._reqNum)
					{
						SequenceManager.SetErrorWindow(delegate(bool isOK)
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}
							this.ReturnToSelect();
						}, "ＡＰが回復して、必要消費数が変わったため、\nもう一度選択してください。", "OK", null);
					}
					else
					{
						this._seqObj.SendMessage("RecoverAP", SeqMap.RecoverApItem.Use_Stamina_03);
					}
				}
				else if (this._useType == PanelRecoverSelect.ItemUseType.Raid)
				{
					if (itemCode == ItemCode.GUTS_01)
					{
						this._seqObj.SendMessage("RecoverSoul", SeqMap.RecoverSoulItem.Use_Guts_01);
					}
					else
					{
						this._seqObj.SendMessage("RecoverSoul", SeqMap.RecoverSoulItem.Use_Guts_02);
					}
				}
				else if (this._useType == PanelRecoverSelect.ItemUseType.Conquest)
				{
					if (itemCode == ItemCode.PIPE_01)
					{
						this._seqObj.SendMessage("RecoverBrave", SeqMap.DawnItem.Use_Pipe_01);
					}
					else
					{
						this._seqObj.SendMessage("RecoverBrave", SeqMap.DawnItem.Use_Pipe_02);
					}
				}
				else if (this._useType == PanelRecoverSelect.ItemUseType.Uzu)
				{
					this._seqObj.SendMessage("RecoverChallengeKey", SeqMap.RecoverChallengeKeyItem.Use_ChallengeRecover);
				}
				else
				{
					this._seqObj.SendMessage("RecoverAP", SeqMap.RecoverApItem.Use_Stamina_01);
				}
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				// Cancelling reinitializes and reopens the same list rather than ending the flow.
				this.ReturnToSelect();
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
		this._commonDialog.SetOKButtonTxt("使う");
		this._commonDialog.SetCancelButtonTxt("やめる");
	}

	/// <summary>
	/// Sends a dawn request as stone or item use, chosen by the selected row's kind, with the item
	/// code as an int. On any result other than OK, it maps the known error codes to a message and
	/// shows it in an error window; any other error shows an empty text.
	/// </summary>
	private void UseDawnItem(string msg)
	{
		ITEMUSE_TYPE type = ITEMUSE_TYPE.USE_STONE;
		int itemCode = (int)this._selectedItem.GetItemCode();
		if (this._selectedItem.GetItemType() == TreasureKind.stone)
		{
			type = ITEMUSE_TYPE.USE_STONE;
		}
		else if (this._selectedItem.GetItemType() == TreasureKind.item)
		{
			type = ITEMUSE_TYPE.USE_ITEM;
		}
		DataManager.accessor.conquestDawn(delegate(DP_RESULT res)
		{
			SequenceManager.ShowProgressIcon(false);
			if (res == DP_RESULT.OK)
			{
				return;
			}
			string text = string.Empty;
			if (type == ITEMUSE_TYPE.USE_STONE && res == DP_RESULT.ERR_PURCHASE_LACK)
			{
				text = "精霊石が不足しています。\nもう一度選びなおしてください。";
			}
			else if (type == ITEMUSE_TYPE.USE_ITEM && res == DP_RESULT.ERR_ITEM_LACK)
			{
				text = "目覚めの笛が不足しています。\nもう一度選びなおしてください。";
			}
			else if (res == DP_RESULT.ERR_SUBJUGATION_ALREADY_DAYTIME)
			{
				text = "既に朝を迎えているため\nアイテムを使用しませんでした。";
			}
			else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED || res == DP_RESULT.ERR_SUBJUGATION_NON_EXIST_STATUS)
			{
				text = "討伐戦イベントが終了しています。\nもう一度選びなおしてください。";
			}
			SequenceManager.SetErrorWindow(delegate(bool callback)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}
			}, text, "OK", null);
		}, type, itemCode);
	}

	/// <summary>
	/// Reapplies the stored sequence object, type and value, so the row contents, _reqNum and
	/// window size are recalculated, then opens the window again.
	/// </summary>
	public void ReturnToSelect()
	{
		this.Initialize(this._seqObj, this._useType, this._useVal);
		this.BringIn();
	}

	/// <summary>
	/// Like SelectItem, acts only in the Update state. Clears the selection, closes the window and
	/// sends the cancel message for the use type, with Normal falling back to the AP cancel.
	/// </summary>
	private void OnTapClose()
	{
		if (this._state != PanelRecoverSelect.SelectState.Update)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		this._selectedItem = null;
		this.Dismiss();
		if (this._useType == PanelRecoverSelect.ItemUseType.Raid)
		{
			this._seqObj.SendMessage("RecoverSoulCancel");
		}
		else if (this._useType == PanelRecoverSelect.ItemUseType.Conquest)
		{
			this._seqObj.SendMessage("RecoverBraveCancel");
		}
		else if (this._useType == PanelRecoverSelect.ItemUseType.Uzu)
		{
			this._seqObj.SendMessage("RecoverChallengeKeyCancel");
		}
		else
		{
			this._seqObj.SendMessage("RecoverAPCancel");
		}
	}

	/// <summary>
	/// Reads the tween direction to tell the end of opening from the end of closing: forward
	/// enables selection, while the reverse hides the window and returns _state to Max.
	/// </summary>
	private void TweenEventReceiver()
	{
		if (this._tweenWindow.direction == AnimationOrTween.Direction.Forward)
		{
			this._state = PanelRecoverSelect.SelectState.Update;
		}
		else
		{
			this._tweenWindow.cachedGameObject.SetActive(false);
			this._state = PanelRecoverSelect.SelectState.Max;
		}
	}

	/// <summary>
	/// The dialog prefab is instantiated beside this panel under its parent, not inside it, and
	/// only when no dialog is currently held.
	/// </summary>
	private void CreateCommonDialog()
	{
		if (this._commonDialog == null)
		{
			GameObject dialogObj = NGUITools.AddChild(base.transform.parent.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			dialogObj.name = "Panel_Common";
			this._commonDialog = dialogObj.GetComponent<PanelCommonDialog>();
		}
	}
}
