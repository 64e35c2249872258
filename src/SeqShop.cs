/*
 * Runs the shop screen. Start requests shop data, then builds a list of purchasable rows from
 * DataManager.shop.list, plus an optional free-offer row, and `_state` decides how the Android
 * back key is handled. Choosing an item opens a quantity drum roll, then a confirmation dialog,
 * then the purchase request. Choosing the slot expansion opens a confirm dialog and then calls
 * extendCardBox. Every async callback checks `this == null` before touching fields, and successful
 * server results rebuild the list and refresh the stone count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeqShop : MonoBehaviour
{
	public UILabel _stoneNum;
	public UITable _listTable;
	public GameObject _UITop;
	public UITweener _tweener;
	public GameObject _PurchaseStone;
	public GameObject _nullSaleInfo;
	public GameObject _PurchaseExpand;
	public UITexture _shopBg;
	public TweenAlpha _fadeBg;

	/// <summary>
	/// Rows created by InitializeShopItem. They are destroyed and recreated on every rebuild, and
	/// Update polls each one for timer expiry.
	/// </summary>
	private List<GameObject> _itemObjList = new List<GameObject>();
	/// <summary>
	/// Created on the first OnSelectCoinShop and reused for every later opening.
	/// </summary>
	private PanelCoinShop _coinShop;
	/// <summary>
	/// Set by OnSelectItem. OnDecideNum reads its price, title and goods_id, and the
	/// purchase-success callback increases its bought count.
	/// </summary>
	private ShopItemDesc _currentItem;
	/// <summary>
	/// Non-null only while the quantity drum roll is open. Update uses this, together with a null
	/// `_cmnDialog`, to route the back key to OnDecideNum(null).
	/// </summary>
	private DrumRoll _drumRoll;
	/// <summary>
	/// Holds the dialog opened by the error, failure and expansion flows. The purchase confirmation
	/// and its result dialogs use locals instead, so this stays null during that flow.
	/// </summary>
	private PanelCommonDialog _cmnDialog;
	/// <summary>
	/// goods_id given to the synthesized free-offer row so OnSelectItem can tell it apart from
	/// server items.
	/// </summary>
	private readonly int _NOAH_ITEM_ID = -100;
	/// <summary>
	/// Slots added per expansion. It is also used to hide the expansion button: with card_limit 200
	/// and cardMax 196, 196 + 5 = 201 &gt; 200, so the button is hidden.
	/// </summary>
	private readonly int _expandNum = 5;
	
	/// <summary>
	/// Update reacts to the back key only in Select and BuyCheck. Init and StoneShop ignore it, and
	/// Exit makes OnClickMap a no-op.
	/// </summary>
	private enum eState
	{
		Init,
		Select,
		StoneShop,
		BuyCheck,
		Exit,
	}
	private eState _state;
	/// <summary>
	/// Set true by LoadBGTexture once the background texture has been applied.
	/// </summary>
	private bool _isLoadBg = false;

	// Use this for initialization
	void Start ()
	{
		// Start sets up the idle state, then fires checkShopItem. UpdateStoneNum at the end runs
		// before that callback arrives.
		SoundManager.GetBgmPlayer().Play("BGM_MENU");

		// Lays out whatever children the table already has before any rows are created.
		_listTable.Reposition();

		SequenceManager.ShowProgressIcon(true);
		_state = eState.Init;
		_cmnDialog = null;
		// Fade stays off until LoadBGTexture has assigned the texture.
		_fadeBg.enabled = false;
		_isLoadBg = false;
		//リソースを取りにいく
		DataManager.accessor.checkShopItem((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;

			// NOT_MODIFIED is treated like OK, so the list is built from the shop data already
			// held in DataManager.
			if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED)
			{	//処理継続
				InitializeShopItem();
				_tweener.Play(true);
				// On a first visit the guide is shown and `_state` stays Init, blocking the back
				// key until the guide's callback sets Select.
				if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_SHOP_GUIDE))
				{
					_state = eState.Select;
				}
				else
				{
					SetFirstShopInfo();
				}
			}
			else
			{
					// On any other result, a one-button dialog appears. Closing it sets Select and
					// calls OnClickMap, which changes to the Map sequence and marks Exit.
					GameObject cmnDialogObj = NGUITools.AddChild(_UITop, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
					_cmnDialog = cmnDialogObj.GetComponent<PanelCommonDialog>();
					_cmnDialog.SetCommonDialog((bool r) =>
					                           {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) return;

						_cmnDialog.Dismiss(true);
						_state = eState.Select;
						OnClickMap();
					}, PanelCommonDialog.TitleType.None, string.Empty, "ショップの情報が取得できませんでした。\n元の画面に戻ります", true, false);
					_cmnDialog.SetOKButtonTxt("OK");
			}
		});
		
		UpdateStoneNum();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The back key counts only when input isn't blocked and the loading transition is in its
		// Max state.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() &&
		    SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)
		{
			if (_state == eState.Select)
			{
				OnClickMap();
				return;
			}
			else if (_state == eState.BuyCheck)
			{	
				// In BuyCheck, the back key only acts while the drum roll is open and no dialog
				// is. Passing null makes OnDecideNum treat it as a cancel.
				if (_cmnDialog == null && _drumRoll != null)
				{	//購入数取得中
					OnDecideNum(null);
					return;
				}
			}
		}

		//蘇生のタイマー破棄チェック
		bool invalidCheck = false;
		// Each row advances its countdown every frame. The rebuild waits until after the loop
		// because InitializeShopItem clears `_itemObjList`, which would break the enumeration.
		foreach (GameObject g in _itemObjList)
		{
			ShopListItem i = g.GetComponent<ShopListItem>();
			if (!i.UpdateTimeLeft()) invalidCheck = true;
		}
		if (invalidCheck) InitializeShopItem();
	}

	//商品の初期化
	void InitializeShopItem()
	{
		//アイテム表示の初期化
		foreach (GameObject itemObj in _itemObjList)
		{
			// DestroyImmediate removes old rows within this call, so the Reposition at the end
			// lays out only the new rows.
			DestroyImmediate(itemObj);
		}
		_itemObjList.Clear();

		// The stone purchase button is hidden when purchasing is disabled or no purchase data
		// exists. Otherwise `_nullSaleInfo` is always set inactive.
		if (!DataManager.gameinfo.settings.purchase || DataManager.shop.purchase == null)
		{	//課金購入できない
			_PurchaseStone.SetActive(false);
		}
		else
		{	//精霊石入手情報の表示制御
			//現時点では情報無しは存在しない
			bool isChildState = false;

			_nullSaleInfo.SetActive(isChildState);
		}

		// Hides the expansion button once one more expansion would pass config.card_limit. Nothing
		// here makes it active again.
		if (DataManager.config.card_limit < DataManager.user.player.cardMax + _expandNum)
		{
			_PurchaseExpand.SetActive(false);
		}

		// `i` counts created rows only, so indexes stay contiguous: entries [enabled, disabled,
		// enabled] get indexes 0 and 1.
		int i = 0;
		int enableList = DataManager.shop.list.Length;
		GameObject createdObj = null;
		ShopItemDesc item = null;
		
		GameObject table = _listTable.gameObject;
		GameObject prefab = null;
		for (int j = 0; j < enableList; j++)
		{
			item = DataManager.shop.list[j];
			if (item.enable)
			{
				// The prefab is loaded at most once per rebuild, and only when a row is actually
				// needed.
				if (prefab == null)
				{
					prefab = Resources.Load("2D/Prefab/Shop/ShopListItem") as GameObject;
				}
				createdObj = NGUITools.AddChild(table, prefab);
				ShopListItem prefabItem = createdObj.GetComponent<ShopListItem>();
				prefabItem.Initialize(i, item, gameObject);
				_itemObjList.Add(createdObj);
				++i;
			}
		}

		// The free-offer row is appended after all server rows, using the next index, with price 0
		// and limit, start and end all -1.
		if (NoahUnity.Noah.Instance != null && NoahUnity.Noah.Instance.GetOfferFlag())
		{	//Noahカード
			ShopItemDesc noahItem = new ShopItemDesc();
			noahItem.title = "無料でゲット！";
			noahItem.text = "ゲームを遊んで[00ff00]精霊石[-]をもらおう！";
			noahItem.price = 0;
			noahItem.limit = -1;
			noahItem.start = -1;
			noahItem.end = -1;
			noahItem.goods_id = _NOAH_ITEM_ID;
			noahItem.img = ItemTreasureBox._fairyStone;
			if (prefab == null)
			{
				prefab = Resources.Load("2D/Prefab/Shop/ShopListItem") as GameObject;
			}
			createdObj = NGUITools.AddChild(table, prefab);
			ShopListItem noahPrefabItem = createdObj.GetComponent<ShopListItem>();
			noahPrefabItem.Initialize(i, noahItem, gameObject);
			_itemObjList.Add(createdObj);
			++i;
		}

		_listTable.Reposition();
	}
	
	void OnSelectCoinShop()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The close callback is named by string and sent to this object's OnCloseCoinShop.
		// StoneShop state blocks the back key while the panel is open.
		if (_coinShop == null)
		{
			GameObject UIPrefab = NGUITools.AddChild(_UITop, Resources.Load("2D/Prefab/Shop/Null_CoinShop") as GameObject);
			_coinShop = UIPrefab.GetComponent<PanelCoinShop>();
		}
		_coinShop.setCloseCallback(this.gameObject, "OnCloseCoinShop");
		_coinShop.BringIn();
		_state = eState.StoneShop;
	}
	
	void OnCloseCoinShop()
	{
		// The stone total may have changed in the coin shop, so the list and the count are
		// refreshed.
		InitializeShopItem();
		UpdateStoneNum();
		_state = eState.Select;
	}
	
	void UpdateStoneNum()
	{
		// "#,0" groups thousands, so 12345 shows as "x 12,345".
		_stoneNum.text = "x " + DataManager.user.player.soulStone.ToString("#,0");
	}

	void OnSelectArcanaSlot()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// BuyCheck is set before the stone check, and the shortage dialog's callback restores
		// Select.
		_state = eState.BuyCheck;
		// Requires at least one stone, the cost shown in the confirmation message.
		if (0 < DataManager.user.player.soulStone)
		{
			int nowSlotNum = DataManager.user.player.cardMax;
			int expSlotNum = DataManager.user.player.cardMax + _expandNum;
		
			string message = NGUIFontColorTag.green + "精霊石" + NGUIFontColorTag.Close
								+ "１個を使用して\nアルカナ所持枠を拡張します\n"
								+ nowSlotNum + "枚　→　" + NGUIFontColorTag.red + expSlotNum + "枚"
								+ NGUIFontColorTag.Close + "\n\nよろしいですか？";
			
			GameObject obj = NGUITools.AddChild(_UITop, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_cmnDialog = obj.GetComponent<PanelCommonDialog>();
		
			// OnExpand receives the label of the pressed button.
			_cmnDialog.SetCommonDialog(this.gameObject, "OnExpand", PanelCommonDialog.TitleType.None, string.Empty,
			                           message, true, true);
			
			_cmnDialog.SetOKButtonTxt("拡張する");
			_cmnDialog.SetCancelButtonTxt("やめる");
		}
		else
		{
			ErrorStoneShortage();
		}
	}

	/// <summary>
	/// Opens a caution dialog and stores it in `_cmnDialog`. Its callback clears `_cmnDialog` and
	/// returns to Select. It is reached from slot expansion, from an ERR_PURCHASE_LACK result and
	/// from the price check in OnDecideNum.
	/// </summary>
	void ErrorStoneShortage()
	{
		GameObject obj = NGUITools.AddChild(_UITop, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_cmnDialog = obj.GetComponent<PanelCommonDialog>();
		
		_cmnDialog.SetCommonDialog((bool res) =>
		                           {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;

			_cmnDialog.Dismiss(true);
			_cmnDialog = null;
			_state = eState.Select;
		}, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", "精霊石が不足しています", true, false);

		_cmnDialog.SetOKButtonTxt("OK");
	}

	//拡張ダイアログ
	void OnExpand(string buttonName)
	{
		_cmnDialog.Dismiss(true);
		_cmnDialog = null;
		// Cancel is detected by comparing against the cancel label set in OnSelectArcanaSlot, so
		// the two strings must stay identical.
		if (buttonName == "やめる")
		{

			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

			_state = eState.Select;
			return;
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}

		//通信処理
		SequenceManager.ShowProgressIcon(true);
		// On OK, the stone count and list are refreshed, and the message reads cardMax after the
		// server update.
		DataManager.accessor.extendCardBox((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;

			if (res == DP_RESULT.OK)
			{//拡張成功
				UpdateStoneNum();
				InitializeShopItem();
				GameObject cmnDialogObj = NGUITools.AddChild(_UITop, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
				_cmnDialog = cmnDialogObj.GetComponent<PanelCommonDialog>();
				_cmnDialog.SetCommonDialog((bool r) =>
				                           {
				                           DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				                           if (this == null) return;

					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

					_cmnDialog.Dismiss(true);
					_cmnDialog = null;
					_state = eState.Select;
				}, PanelCommonDialog.TitleType.None, string.Empty, "アルカナ所持枠を最大" + DataManager.user.player.cardMax + "枚まで拡張しました！", true, false);
				_cmnDialog.SetOKButtonTxt("OK");
				
			}
			else if (res == DP_RESULT.ERR_USER_OVER_CARD_MAX_LIMIT)
			{//キャパオーバー
				string errMes = string.Empty;
				errMes = "アルカナ所持枠が最大値に達しています。";
				
				GameObject errDialogObj = NGUITools.AddChild(_UITop, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
				_cmnDialog = errDialogObj.GetComponent<PanelCommonDialog>();
				_cmnDialog.SetCommonDialog((bool ret) =>
				                           {
				                           DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				                           if (this == null) return;

					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

					_cmnDialog.Dismiss(true);
					_cmnDialog = null;
					_state = eState.Select;
				}, PanelCommonDialog.TitleType.None, string.Empty, errMes, true, false);
				_cmnDialog.SetOKButtonTxt("OK");
				
			}
			else if (res == DP_RESULT.ERR_PURCHASE_LACK)
			{//エラー：精霊石不足
				// A shortage reported by the server reuses the same dialog as the local check.
				ErrorStoneShortage();
			}
			else
			{//拡張失敗
				GameObject errDialogObj = NGUITools.AddChild(_UITop, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
				_cmnDialog = errDialogObj.GetComponent<PanelCommonDialog>();
				_cmnDialog.SetCommonDialog((bool r) =>
				                           {
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				                           DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				                           if (this == null) return;

					_cmnDialog.Dismiss(true);
					_cmnDialog = null;
					_state = eState.Select;
				}, PanelCommonDialog.TitleType.None, string.Empty, "エラーが発生したため\n拡張出来ませんでした", true, false);
				
				_cmnDialog.SetOKButtonTxt("OK");
			}

		});


	}
	
	void OnSelectItem(ShopItemDesc item)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// For the free-offer row, if presentCnt exceeds SeqMap.presentBoxWarningNum, a warning
		// dialog comes first. Otherwise the offer wall opens directly with the session uid.
		if (item.goods_id == _NOAH_ITEM_ID)
		{	//広告表示
			if(SeqMap.presentBoxWarningNum < DataManager.user.player.presentCnt){
				checkPresentBoxRecommend();
			}else{
				NoahUnity.Noah.Instance.Offer(DataManager.session.uid.ToString(),
				                              NoahUnity.Noah.Orientation.PORTRAIT_WALL,
				                              null);
			}
			
		}
		else
		{
			List<string> purchaseList = new List<string>();
			purchaseList.Add("購入しない");
			// Ten choices by default. A limited item offers only what remains: limit 3 with 1
			// bought gives 2. A remaining count of zero or less adds nothing, leaving just the
			// first entry.
			int rollCount = 10;
			if (item.limit > 0)
			{	//回数限定あり
				rollCount = item.limit - item.bought;
			}
			for (int i = 1; i <= rollCount ; i++)
			{
				purchaseList.Add(i.ToString() + "個購入する");
			}
			
			GameObject drumRollObj = NGUITools.AddChild(_UITop.gameObject,Resources.Load("2D/Prefab/Common/Panel_DrumRoll") as GameObject);
			drumRollObj.transform.localPosition = new Vector3(-70f,0,0);;
			_drumRoll = drumRollObj.GetComponent<DrumRoll>();
			// Index 0 is the "don't buy" entry, so a selected index equals the quantity.
			_drumRoll.Initialize(purchaseList,0,this.gameObject,"OnDecideNum");
			_drumRoll.BringIn();
			
			_currentItem = item;
			_state = eState.BuyCheck;
		}
	}
	
	//購入確認
	void OnDecideNum(DrumRollItem selectElem)
	{
		// Clearing `_drumRoll` first stops Update from routing later back presses here.
		_drumRoll.Dismiss(true);
		_drumRoll = null;
		
		// A null element (back key) or index 0 is a cancel.
		if (selectElem != null && selectElem.GetIndex() > 0)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			
			int numPurchase = selectElem.GetIndex();
			// Example: 3 × price 50 = 150, compared against soulStone before anything is sent.
			int totalPrice = numPurchase * _currentItem.price;
		
			if (numPurchase * _currentItem.price > DataManager.user.player.soulStone)
			{//エラー：精霊石不足
				ErrorStoneShortage();
			}
			else
			{
				string message = "精霊石" + totalPrice.ToString() + "個を使用して\n" +
											"[009900]" + _currentItem.title + "[-]を\n" +
											"[009900]" + numPurchase.ToString() + "個 [-]購入します。\n\nよろしいですか？";
				// 購入確認ダイアログボックス作成
				string yes = "購入する";
				string no = "やめる";
				GameObject obj = NGUITools.AddChild(_UITop.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
				PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();
				// A local dialog is used, so while it is open Update sees both `_cmnDialog` and
				// `_drumRoll` null and ignores the back key.
				dialog.SetCommonDialog((bool result) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;

					dialog.Dismiss(true);
					if (result)
					{
						SoundManager.GetSePlayer().PlaySE("SE_FIX");
						SequenceManager.ShowProgressIcon(true);
						// 本購入処理
						DataManager.accessor.purchaseShopItem((DP_RESULT res) => {
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null) return;

							if(res == DP_RESULT.OK)
							{	//購入成功
								GameObject finishedDialogObj = NGUITools.AddChild(_UITop.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
								PanelCommonDialog finishedDialog = finishedDialogObj.GetComponent<PanelCommonDialog>();
								finishedDialog.SetCommonDialog((bool result2) => {
									DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
									if (this == null) return;

									// bought rises only when the success dialog is closed,
									// followed by another rebuild with the new count.
									_currentItem.bought += numPurchase;
									InitializeShopItem();
									SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
									finishedDialog.Dismiss(true);
									_state = eState.Select;
								}, PanelCommonDialog.TitleType.CommonBase, "確認", "購入しました", true, false);
							}
							else
							{
								GameObject errFinishedDialogObj = NGUITools.AddChild(_UITop.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
								PanelCommonDialog finishedDialog = errFinishedDialogObj.GetComponent<PanelCommonDialog>();
								string errMessage = string.Empty;
								// Two result codes get specific wording; every other code gets the
								// generic reason.
								switch (res)
								{
								case DP_RESULT.ERR_SHOP_NOT_SELL:
									errMessage = "現在販売していないため\n";
									break;
								case DP_RESULT.ERR_SHOP_OVER_LIMIT:
									errMessage = "販売数上限に達したため\n";
									break;
								default:
									errMessage = "エラーが発生したため\n";
									break;
								}
								errMessage += "購入出来ませんでした";
								finishedDialog.SetCommonDialog((bool result2) => {
									DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
									if (this == null) return;

									SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
									finishedDialog.Dismiss(true);
									_state = eState.Select;
								}, PanelCommonDialog.TitleType.CommonBase, "確認", errMessage, true, false);
							}
							// Runs for every result: it hides the icon, refreshes stones and
							// rebuilds the list immediately, before any result dialog is closed.
							SequenceManager.ShowProgressIcon(false);
							UpdateStoneNum();
							InitializeShopItem();
						}, _currentItem.goods_id, numPurchase);
					}
					else
					{
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
						_state = eState.Select;
					}
				}, PanelCommonDialog.TitleType.None, string.Empty, message, true, true);
				dialog.SetOKButtonTxt(yes);
				dialog.SetCancelButtonTxt(no);
			}
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			_state = eState.Select;
		}
	}
	
	void OnClickMap()
	{
		// The Exit guard keeps ChangeSequence from running twice on repeated back presses.
		if (_state == eState.Exit) return;
		
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		SequenceManager.ChangeSequence("Map");
		
		_state = eState.Exit;
	}

	// ショップ説明
	void SetFirstShopInfo()
	{
		// The guide's close callback is what moves the screen from Init to Select.
		FirstDesc.ShowFirstDesc(() => {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;

			_state = eState.Select;
		}, eFirstDescID.SHOP_GUIDE, _UITop, true);
	}
	
	void checkPresentBoxRecommend()
	{
		GameObject obj = NGUITools.AddChild(_UITop.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();
		obj.transform.localPosition = new Vector3(0,0,-40);
		
		
		string boxMessege = NGUIFontColorTag.red + "プレゼントボックスが一杯です！" + NGUIFontColorTag.Close + "\n";
		boxMessege += "\n";
		boxMessege += "特典を受け取ると\n";
		boxMessege += "古いアイテムが失われる可能性があります。\n";
		boxMessege += "\n";
		boxMessege += "プレゼントボックスを整理せずに\n";
		boxMessege += "レビューを記入しますか？";
		// "Yes" opens the offer wall and "no" only closes the dialog. `_state` is left unchanged
		// either way.
		dialog.SetCommonDialog((bool sel) =>
		                       {
			
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;
			
			dialog.Dismiss(true);
			dialog = null;
			if (sel)
			{
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				NoahUnity.Noah.Instance.Offer(DataManager.session.uid.ToString(),
				                              NoahUnity.Noah.Orientation.PORTRAIT_WALL,
				                              null);
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
		},
		                       PanelCommonDialog.TitleType.None,
		                       string.Empty,
		                       boxMessege,
		                       true,true);
		dialog.SetOKButtonTxt("はい");
		dialog.SetCancelButtonTxt("いいえ");
	}

	private IEnumerator LoadBGTexture()
	{
		AssetBundleManager texManager = AssetBundleManager.Get();
		Texture2D tmp = null;
		// Polls the asset bundle manager once per frame until the texture is available, with no
		// limit on the number of attempts.
		while (tmp == null)
		{
			tmp = texManager.GetObject(typeof(Texture2D), "EventBG_16", null) as Texture2D;
			yield return null;
		}

		yield return null;
		// The texture is swapped while the widget is disabled, then marked changed and re-enabled
		// before the fade starts.
		_shopBg.enabled = false;
		_shopBg.mainTexture = tmp;
		_shopBg.MarkAsChangedLite();
		_shopBg.enabled = true;
		_isLoadBg = true;
		_fadeBg.enabled = true;

		yield return null;
	}
}
