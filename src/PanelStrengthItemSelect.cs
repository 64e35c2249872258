/*
 * Shows a slide-in window that lists the player's boost items, lets the player pick one, and
 * passes the choice to a sequence object. Initialize builds one row per owned item and sizes the
 * window to fit. BringIn and Dismiss play the window tween forward or back, and TweenEventReceiver
 * then sets _state to Update (input allowed) or Max (idle). SelectItem closes the window and opens
 * a confirmation dialog through UseItem. OK forwards the item to _seqObj through SendMessage, and
 * Cancel rebuilds and reopens the list through ReturnToSelect, so Initialize must run before
 * anything else.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelStrengthItemSelect : MonoBehaviour {

	/*-- 定数宣言 ---------------- */
	private readonly float _windowPosSS = -160f;
	private readonly float _windowPosS = -100f;
	private readonly float _windowPosM = -30f;
	private readonly float _windowPosL = 10f;
	private readonly float _baseSizeSS = 238.0f;
	private readonly float _baseSizeS = 358.0f;
	private readonly float _baseSizeM = 478.0f;
	private readonly float _baseSizeL = 578.0f;
	/// <summary>
	/// Only Update accepts input; SelectItem and OnTapClose return at once in Open, Close or Max.
	/// </summary>
	private enum SelectState {
		Update = 0,
		Open,		//開いている途中
		Close,		//閉じている途中
		Max
	}
	/// <summary>
	/// Chooses which owned items Initialize offers, and is passed on to each row.
	/// </summary>
	public enum StrengthItemUseType {
		PartyCheck = 0,
		MaxCostUp,
		Max
	}

	/*-- メンバ変数 ---------------- */
	public GameObject _touchBlock			= null;
	public Transform _nullWindow			= null;
	public Transform _transBase				= null;
	public UITable _nullList				= null;		//UITable
	public UILabel _infoMsg					= null;

	private List<StrengthItem> _itemList	= null;
	private PanelCommonDialog _commonDialog	= null;
	private GameObject _seqObj				= null;
	private TweenPosition _tweenWindow		= null;
	private StrengthItem _selectedItem		= null;
	private bool _isFeverTime				= false;	//StaminaItemを選択したとき、FEVER中か
	private int _useVal						= 0;		//回復する値
	private int _reqNum 					= 0;		//UseStrengthItemでサーバに送るID
	private SelectState _state				= SelectState.Max;
	private StrengthItemUseType _useType	= StrengthItemUseType.PartyCheck;



	/********************************************/
	/* イベント                                */
	/********************************************/

	void Awake() {
		// _nullWindow must carry a TweenPosition, because every later open, close and state check
		// reads _tweenWindow.
		_seqObj = null;
		_itemList = null;
		_commonDialog = null;
		_selectedItem = null;
		_isFeverTime = false;
		_useVal = 0;
		_reqNum = 0;
		_state = SelectState.Max;
		_tweenWindow = _nullWindow.GetComponent<TweenPosition>();
		_touchBlock.SetActive(false);
	}

	void Update() {
		// The back button acts only while a sequence object is set and the window is active and
		// tweened forward. OnTapClose also requires Update, so a press during the opening
		// animation is ignored.
		if(SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag()) {		//アンドロイドの戻るボタンを走査

			if(_seqObj != null && _tweenWindow.direction == AnimationOrTween.Direction.Forward && _tweenWindow.cachedGameObject.activeSelf) {
				OnTapClose();
			}
		}
	}

	/********************************************/
	/* 機能                                    */
	/********************************************/
	public void Initialize(GameObject seqObj, StrengthItemUseType type, int useVal) {
		_seqObj = seqObj;
		_useType = type;
		_useVal = useVal;

		// Reset to 1 on every call, so GetItemUseNum always returns 1 after setup.
		_reqNum = 1;

		List<int> useItem = new List<int>();	//アイテム格納用
		int cntItemTypeNum = 0;					//アイテム種類数のカウンタ

		// The order of the checks below is the order of the rows. The cost-up branch adds fixed
		// numbers rather than ItemCode values. STAMINA_02 is offered only when
		// SeqMap.isCoverEventArea is true. cntItemTypeNum always equals useItem.Count.
		if(type == StrengthItemUseType.MaxCostUp) {
			//どのアイテムを表示するかカウント(処理簡略化のためベタで記述)
			if(DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_01) > 0) { useItem.Add(26); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_02) > 0) { useItem.Add(27); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.COST_UP_SILVER_03) > 0) { useItem.Add(28); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_01) > 0) { useItem.Add(29); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_02) > 0) { useItem.Add(30); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.COST_UP_GOLD_03) > 0) { useItem.Add(31); cntItemTypeNum++; }
		
		}
		else {		//通常はパーティ確認時の処理

			//どのアイテムを表示するかパーティ編成チェック呼出し時にカウント
			if(SeqMap.isCoverEventArea == true) {
				if(DataManager.user.player.GetItemNum(ItemCode.STAMINA_02) > 0) { useItem.Add((int)ItemCode.STAMINA_02); cntItemTypeNum++; }
			}
			if(DataManager.user.player.GetItemNum(ItemCode.EXP_UP_01) > 0) { useItem.Add((int)ItemCode.EXP_UP_01); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.ATK_UP_01) > 0) { useItem.Add((int)ItemCode.ATK_UP_01); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.DEF_UP_01) > 0) { useItem.Add((int)ItemCode.DEF_UP_01); cntItemTypeNum++; }
			if(DataManager.user.player.GetItemNum(ItemCode.SPD_UP_01) > 0) { useItem.Add((int)ItemCode.SPD_UP_01); cntItemTypeNum++; }
		}

		//リストの生成
		if(_itemList != null && _itemList.Count > 0) {		//リストが生成済みの時、リストを削除する
			for(int i=0; i < _itemList.Count; i++) {
				NGUITools.Destroy(_itemList[i].gameObject);
			}
			_itemList.Clear();
			_itemList = null;
		}

		// A count of 0 gives an empty list, and the loop below then does nothing.
		CreateItemList(cntItemTypeNum);

		_infoMsg.text = "使用するアイテムを選んでください。";

		// Row i gets useItem[i]; this relies on CreateItemList having made exactly cntItemTypeNum
		// rows.
		for(int i=0; i < cntItemTypeNum; i++) {
			_itemList[i].Initialize(this.gameObject, type, TreasureKind.item, useItem[i]);
		}

		Vector3 windowPos = _nullWindow.localPosition;
		Vector3 baseSize = _transBase.localScale;

		//アイテムの種類によってウィンドウの高さを変更
		if(cntItemTypeNum == 1) {
			baseSize.y = _baseSizeSS;
			windowPos.y = _windowPosSS;
		}
		else if(cntItemTypeNum == 2) {
			baseSize.y = _baseSizeS;
			windowPos.y = _windowPosS;
		}
		else if(cntItemTypeNum == 3) {
			baseSize.y = _baseSizeM;
			windowPos.y = _windowPosM;
		}
		else {
			baseSize.y = _baseSizeL;
			windowPos.y = _windowPosL;
		}

		_transBase.localScale = baseSize;
		// Only the tween's target changes here; x and z keep the current local position. The new
		// height takes effect on the next BringIn.
		_tweenWindow.to.Set(windowPos.x, windowPos.y, windowPos.z);

		_selectedItem = null;
		_isFeverTime = false;
		_nullList.Reposition();
		// Max keeps input blocked until BringIn's forward tween has finished.
		_state = SelectState.Max;
	}

	/// <summary>
	/// ResetForward before Play(true) makes the tween replay from its start. The state stays Open
	/// until TweenEventReceiver sees the forward direction.
	/// </summary>
	public void BringIn() {
		_touchBlock.SetActive(true);
		_tweenWindow.cachedGameObject.SetActive(true);
		_tweenWindow.ResetForward();	//ディレクションを正に
		_tweenWindow.Play(true);
		_nullList.Reposition();
		_state = SelectState.Open;
	}

	/// <summary>
	/// Close blocks further picks and taps while the window slides out; TweenEventReceiver hides it
	/// when the reverse tween ends.
	/// </summary>
	public void Dismiss() {
		_tweenWindow.Play(false);		//ディレクションを逆に
		_touchBlock.SetActive(false);
		_state = SelectState.Close;		//閉じている途中にする
	}

	public int GetItemUseNum() {
		return _reqNum;
	}

	/// <summary>
	/// The prefab is loaded on each build, and each row is added under _nullList and named by its
	/// index.
	/// </summary>
	private void CreateItemList(int num) {
		if(_itemList != null && _itemList.Count > 0) return;	//リストが既にあった場合はなにもしない

		_itemList = new List<StrengthItem>();

		GameObject obj = Resources.Load("2D/Prefab/Map/StrengthItem") as GameObject;
		GameObject work = null;
		StrengthItem script = null;
		for(int i=0; i < num; i++) {
			work = NGUITools.AddChild(_nullList.gameObject, obj);
			work.name = "StrengthItem_"+i;
			script = work.GetComponent<StrengthItem>();
			_itemList.Add(script);
		}
	}

	/// <summary>
	/// Dismiss runs first, so the state becomes Close and a second tap cannot pick another item
	/// while the dialog is up. Stone items get one fixed message; all other items get a message
	/// built from their item code.
	/// </summary>
	private void SelectItem(StrengthItem item) {
		if(_state != SelectState.Update) {return;}	//操作可でなければリターン
		Dismiss();
		_selectedItem = item;
		ItemCode itemCode = item.GetItemCode();

		if(item.GetItemType() == TreasureKind.stone) {	//ストーン強化用アイテム
			string msg = "アイテムを１個使うと\n";
			msg += "なんか強くなることができるよ。\n\n";
			msg += "アイテムをを使用しますか？\n";
			UseItem(msg);
		}
		else {
			//param設定
			_isFeverTime = false;
			string msg = "使用すると、";
			if(		itemCode == ItemCode.EXP_UP_01 ||
					itemCode == ItemCode.EXP_UP_02	)					{ msg += "２時間、APを消費するクエストの\n"; msg += "キャラクター経験値が上昇する不思議な像。\n\n"; }
			else if(itemCode == ItemCode.ATK_UP_01 )					{ msg += "１０分間パーティ全員の\n"; msg += "ATKが上昇する不思議な薬。\n\n"; msg += "※効果時間中は、一部のクエストの\n記録が更新されません。\n\n"; }
			else if(itemCode == ItemCode.DEF_UP_01 )					{ msg += "１０分間パーティ全員の\n"; msg += "HPが上昇する不思議な薬。\n\n"; msg += "※効果時間中は、一部のクエストの\n記録が更新されません。\n\n"; }
			else if(itemCode == ItemCode.SPD_UP_01 )					{ msg += "１０分間パーティ全員の\n"; msg += "移動速度が上昇する不思議な薬。\n\n"; msg += "※効果時間中は、一部のクエストの\n記録が更新されません。\n\n"; }
			else if(itemCode == ItemCode.STAMINA_02 ) {
				msg += "APが回復し\n";
				msg += "FEVER TIME の発生または延長ができる\n";
				msg += "超不思議な実。\n\n";
				// The NGUI colour tag opens red, and "[-]" on the next line closes it.
				msg += "" +NGUIFontColorTag.red+ "※APは最大値の2倍まで回復できますが\n";
				msg += "それ以上は回復しません。[-]\n\n";

				if(DataManager.cover.feverMode == FeverType.GreatFever) { msg += "" +NGUIFontColorTag.red+ "GREAT FEVER TIME 中！[-]\n"; }
				else if(DataManager.cover.feverMode == FeverType.Fever) { msg += "" +NGUIFontColorTag.red+ "FEVER TIME 中！[-]\n"; }
			}
			else if(itemCode == ItemCode.COST_UP_SILVER_01 ||
					itemCode == ItemCode.COST_UP_SILVER_02 ||
					itemCode == ItemCode.COST_UP_SILVER_03)				{ if(DataManager.user.player.costMax < 70) {		//パーティの最大コストが７０未満のとき、コスト増加ではなく、７０に設定される
																					// With costMax 65 and SILVER_02, the 7-day "set to
																					// 70" line is chosen. With costMax 70 or more, the
																					// "+1" lines below are chosen instead. The gold
																					// branch does the same with 110.
																					if(		itemCode == ItemCode.COST_UP_SILVER_01)	{ msg += "３日間、パーティの最大コストが７０になる\n"; }
																					else if(itemCode == ItemCode.COST_UP_SILVER_02)	{ msg += "７日間、パーティの最大コストが７０になる\n"; }
																					else											{ msg += "３０日間、パーティの最大コストが７０になる\n"; }
																				}
																				else {
																					if(		 itemCode == ItemCode.COST_UP_SILVER_01)	{ msg += "３日間、パーティの最大コストが１増える\n"; }
																					else if(itemCode == ItemCode.COST_UP_SILVER_02)	{ msg += "７日間、パーティの最大コストが１増える\n"; }
																					else											{ msg += "３０日間、パーティの最大コストが１増える\n"; }
																				}
																				msg += "不思議な巻物。\n\n"; }
			else if(itemCode == ItemCode.COST_UP_GOLD_01 ||
					itemCode == ItemCode.COST_UP_GOLD_02 ||
					itemCode == ItemCode.COST_UP_GOLD_03)				{ if(DataManager.user.player.costMax < 110) {		//パーティの最大コストが１１０未満のとき、コスト増加ではなく、１１０に設定される
																					if(		itemCode == ItemCode.COST_UP_GOLD_01)	{ msg += "３日間、パーティの最大コストが１１０になる\n"; }
																					else if(itemCode == ItemCode.COST_UP_GOLD_02)	{ msg += "７日間、パーティの最大コストが１１０になる\n"; }
																					else											{ msg += "３０日間、パーティの最大コストが１１０になる\n"; }
																				}
																				else {
																					if(		 itemCode == ItemCode.COST_UP_GOLD_01)	{ msg += "３日間、パーティの最大コストが１増える\n"; }
																					else if(itemCode == ItemCode.COST_UP_GOLD_02)	{ msg += "７日間、パーティの最大コストが１増える\n"; }
																					else											{ msg += "３０日間、パーティの最大コストが１増える\n"; }
																				}
																				msg += "不思議な巻物。\n\n"; }
			else														{ msg += "いいことが起こる不思議なアイテム。\n\n"; }
			// EXP items end with a prompt to pick a character; every other item ends by asking to
			// use its name, shown in green.
			if(		itemCode == ItemCode.EXP_UP_01 ||
					itemCode == ItemCode.EXP_UP_02	)					{ msg += "使用するキャラクターを選んでください。"; }
			else															{ msg +="" + NGUIFontColorTag.green + item.GetItemName() + "[-]を使用しますか？"; }

			//他のアイテム発動状態でアイテムを使用しようとしたとき、警告メッセージを挿入する
			//アップ中のアイテムを上書きしようとした際、その旨の行をメッセージに追記する
			if(		itemCode == ItemCode.COST_UP_SILVER_01 ||
					itemCode == ItemCode.COST_UP_SILVER_02 ||
					itemCode == ItemCode.COST_UP_SILVER_03 ||
					itemCode == ItemCode.COST_UP_GOLD_01 ||
					itemCode == ItemCode.COST_UP_GOLD_02 ||
					itemCode == ItemCode.COST_UP_GOLD_03 ||
					itemCode == ItemCode.COST_UP_BIGINNER)				{ if(DataManager.user.player.onCostUpAffect == true) {
																					// Builds an ItemDetail for the cost item already in
																					// effect, only so that GetIconName returns its
																					// display type name for the overwrite warning.
																					ItemDetail detail = new ItemDetail();
																						detail.treasure	= TreasureType.None;
																						detail.type		= TreasureKind.item;
																						detail.id		= DataManager.user.player.limited_param.cost.item_id;
																						detail.val		= 1;
																						detail.isClosed	= false;
																						detail.fever	= 0.0f;
																					string name = string.Empty;
																					string disp_type_name = string.Empty;
																					ItemTreasureBox.GetIconName(detail, out name, out disp_type_name);
																					msg += "" + NGUIFontColorTag.red + "\n※現在使用中の" + disp_type_name + "の効果が上書きされます。[-]";
																				}
			}
			else if(itemCode == ItemCode.STAMINA_02) {	//AP回復アイテムを使用するとき、現在のAPをメッセージに追記する
				// Appends the current and maximum AP, so the player can see how much recovery the
				// 2x cap allows.
				int apNow			= DataManager.user.player.staminaNow;
				int apMax			= DataManager.user.player.staminaMax;
				msg += "\n（現在のAP "+apNow+"/"+apMax+"）\n";
			}

			// A warning is added only when the general status flag and the flag for the selected
			// item's stat are both set.
			if(DataManager.user.player.onStatusUpAffect == true) {
				if(		itemCode == ItemCode.ATK_UP_01 &&
						DataManager.user.player.onAtkUpAffect == true) {
					msg += "" + NGUIFontColorTag.red + "\n※現在使用中の闘志の薬の効果が上書きされます。[-]";
				}
				else if(itemCode == ItemCode.DEF_UP_01 &&
						DataManager.user.player.onHpUpAffect == true) {
					msg += "" + NGUIFontColorTag.red + "\n※現在使用中の活力の薬の効果が上書きされます。[-]";
				}
				else if(itemCode == ItemCode.SPD_UP_01 &&
						DataManager.user.player.onSpdUpAffect == true) {
					msg += "" + NGUIFontColorTag.red + "\n※現在使用中の疾風の薬の効果が上書きされます。[-]";
				}
			}
			UseItem(msg);
		}
	}

	/// <summary>
	/// The callback dismisses the dialog and clears _commonDialog, so IsConfirmWindowOpen turns
	/// false and the next UseItem creates a new dialog.
	/// </summary>
	private void UseItem(string msg) {
		CreateCommonDialog();
		_commonDialog.SetCommonDialog( (bool sel) => {
			// A destroyed Unity object compares equal to null, so the callback stops if this panel
			// was destroyed while the dialog was open.
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if(this == null) {
				return;
			}
			_commonDialog.Dismiss(true);
			_commonDialog = null;

			if(sel) {		//OK
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				ItemCode selectedCode = _selectedItem.GetItemCode();
				//経験値アップ像はまずキャラクタを先に選ばなければならない。
				if(selectedCode == ItemCode.EXP_UP_01 ||
					selectedCode == ItemCode.EXP_UP_02) {
					// EXP items go to target selection first; every other item is sent to be used
					// at once.
					_seqObj.SendMessage("SelectExpUpTarget", _selectedItem);
				}
				else {
					_seqObj.SendMessage("UseStrengthItem", _selectedItem);
				}
			}
			else {			//Cancel
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				// Cancel rebuilds the list from the current item counts and slides the window back
				// in.
				ReturnToSelect();
			}
		}, PanelCommonDialog.TitleType.None, "", msg, true, true);

		// Labels are set after SetCommonDialog on the dialog it just set up. EXP items get a yes
		// label because OK only moves on to picking a character.
		string okTxt = "使う";
		ItemCode itemCode = _selectedItem.GetItemCode();
		if(		itemCode == ItemCode.EXP_UP_01 ||
				itemCode == ItemCode.EXP_UP_02	) { okTxt = "はい"; }
		_commonDialog.SetOKButtonTxt( okTxt );
		_commonDialog.SetCancelButtonTxt( "やめる");
	}

	/// <summary>
	/// Re-runs Initialize with the stored arguments, so rows reflect the items the player holds
	/// now, then reopens the window.
	/// </summary>
	public void ReturnToSelect() {
		Initialize (_seqObj, _useType, _useVal);
		BringIn();
	}

	/// <summary>
	/// Clears the selection, closes the window and tells the sequence object the pick was
	/// cancelled.
	/// </summary>
	private void OnTapClose() {
		if(_state != SelectState.Update) {return;}	//操作可でなければリターン
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_selectedItem = null;
		Dismiss();
		_seqObj.SendMessage("UseStrengthItemCancel");
	}

	/********************************************/
	/* TweenEventReceiver							*/
	/********************************************/
	private void TweenEventReceiver() {
		// Forward means the opening tween has ended. Otherwise the closing tween has ended, so the
		// window is hidden and set idle, which is what IsClose checks for.
		if(_tweenWindow.direction == AnimationOrTween.Direction.Forward) {
			_state = SelectState.Update;	//操作可にする
		}
		else {
			_tweenWindow.cachedGameObject.SetActive(false);
			_state = SelectState.Max;		//待機中にしておく
		}
	}

	private void CreateCommonDialog() {
		if(_commonDialog == null) {
			// The dialog is created under this panel's parent and reused for as long as
			// _commonDialog stays set.
			GameObject obj = NGUITools.AddChild(this.transform.parent.gameObject, (Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject));
			obj.name = "Panel_Common";
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// True only once the opening tween has finished. While the window is opening or closing, both
	/// IsOpen and IsClose return false.
	/// </summary>
	public bool IsOpen() {
		if(_tweenWindow.cachedGameObject.activeSelf == true &&
			_state == SelectState.Update) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only after the closing tween has hidden the window and reset the state to Max; right
	/// after Initialize alone, it also depends on the window being inactive.
	/// </summary>
	public bool IsClose() {
		if(_tweenWindow.cachedGameObject.activeSelf == false &&
			_state == SelectState.Max) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True from the first UseItem call until the dialog callback clears the reference.
	/// </summary>
	public bool IsConfirmWindowOpen() {
		return (_commonDialog != null);
	}
}
