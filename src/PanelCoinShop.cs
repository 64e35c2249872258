/*
 * Runs a coin-purchase panel as a state machine in _state that Update polls every frame. BringIn
 * opens the panel. When the opening tween finishes, TweenEventReceiver refreshes the server
 * product list if it is stale and starts the store product download. Update builds the item list
 * once the download completes and moves to Select. A tapped item reaches Select, which runs age
 * verification if needed; toBuy then checks the monthly limit and the present box before calling
 * PurchaseDelegate.Buy. Update follows the purchase status to EndPurchase, shows a result dialog,
 * and calls Dismiss, whose closing tween hides the object and notifies the parent.
 */
#define _USE_FOX_

using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelCoinShop : MonoBehaviour
{
	//-------------------------------------------------------------------------------
    // インスペクター設定.
	//-------------------------------------------------------------------------------
	public UITweener _panelTweener;
	public UIDraggablePanel _panelItemList;
	public UITable _listRoot;
	/// <summary>
	/// Enabled in BringIn and disabled in Dismiss, so it blocks touches only while the panel is
	/// open.
	/// </summary>
	public Collider  _touchBlock;

	//-------------------------------------------------------------------------------
    /* enum.
	 */
	//-------------------------------------------------------------------------------
	public enum PanelState
	{
		Open = 0,
		Close,
		CheckItem,
		CheckItem1,
		CheckItem2,
		ShopError,
		Select,
		Purchasing,
		PurchasingWait,
		EndPurchase,

		Max,
	}

	//-------------------------------------------------------------------------------
    /* パブリック メンバ.
	 */
	//-------------------------------------------------------------------------------

	// 外部から取得する情報.
    private int _selectedIdx;
	/// <summary>
	/// Update and TweenEventReceiver both branch on this value. Neither handles CheckItem1,
	/// ShopError or Max, so those states wait for a callback or an external change.
	/// </summary>
	private PanelState _state;

	//-------------------------------------------------------------------------------
    /* プライベート メンバ.
	 */
	//-------------------------------------------------------------------------------

	// 一覧.
	private List<ShopCoinItem> _itemListNormal;
    /// <summary>
    /// Sale and normal rows are pooled separately, so CreateList reuses each kind only for entries
    /// of the same kind.
    /// </summary>
    private List<ShopCoinItem> _itemListSale;
	/// <summary>
	/// Indexed by _selectedIdx; each row's name ends in its index here, which is how a tap maps
	/// back to an entry.
	/// </summary>
	private StoneShopInfo[] _items;

	// 年齢認証.
	public ShopAgeAttestation _ageAttestation;

	// 現在のコイン数.
	public UILabel _currentCoin;
	// 銭湯の合間にお待ちください.
	public UILabel _pleaseWait;
	/// <summary>
	/// Elapsed time for the blinking wait label; reset when the product download completes.
	/// </summary>
	private float _pleaseWaitTimer;

	// オブジェクトタップ時、メッセージを送信するオブジェクト.
	private GameObject _parent;
	// オブジェクトタップ時、送信するメッセージ.
	private string _closeCallBackFunc;

	// ダイアログ.
	private PanelCommonDialog _dialog;

	// サウンド.
	private float _curBGMVolume;

	private void Awake( )
	{
		// 選択アイテム.
		_selectedIdx = -1;

		// 一覧.
		_itemListNormal = new List<ShopCoinItem>( );
        _itemListSale = new List<ShopCoinItem>();
		_items = null;

		// サウンド.
		_curBGMVolume = SoundManager.GetBgmPlayer( ).GetCurrentVolume( );

		// 初期化.
		Dismiss();
		_pleaseWait.cachedGameObject.SetActive(false);

		_parent = null;
		_closeCallBackFunc = string.Empty;
		
		_state = PanelState.Close;
	}

	// リスト.
	private void CreateList( )
	{
		// 生成.
		_listRoot.gameObject.SetActive( true );
		
		// アイテムのPrefabアタッチ.
		GameObject instance = null;
        ShopCoinItem go = null;
        int ni = 0, si = 0;

        GameObject pfList = _listRoot.gameObject;
		GameObject prefab = null;

        // i indexes _items, while ni and si count the rows consumed from each pool. Example: items
        // normal, sale, normal with one pooled normal row and no sale rows: i=0 reuses normal[0],
        // i=1 creates sale[0], i=2 creates normal[1], ending with ni=2 and si=1.
        for( int i = 0; i < _items.Length; i++ )
        {
            if (!_listRoot.gameObject.activeInHierarchy)
            {
                go.cachedGameObject.SetActive(true);
            }

            if (_items[i].isSaleItem)
            {
                if (si < _itemListSale.Count)
                {
                    // リストから使い回す場合.
                    go = _itemListSale[si];
                }
                else
                {
                    // 新規生成する場合.
                    if (prefab == null)
                    {
                        // Loaded lazily, at most once per call, and shared by both branches
                        // because both use the same prefab.
                        prefab = Resources.Load("2D/Prefab/Shop/CoinButton2") as GameObject;
                    }
                    instance = NGUITools.AddChild(pfList, prefab);
                    go = instance.GetComponent<ShopCoinItem>();
                    _itemListSale.Add(go);
                }
                // Passes this object and the handler name Select; Select reads the index back from
                // the row name set below.
                go.Initialize(i, _items[i], this.gameObject, "Select");
                // Sale info is applied only when the item is on sale now or its end value is zero.
                if (_items[i].onSaleNow || _items[i].end == 0)
                {
                    go.SetSaleInfo(_items[i].sale, _items[i].end);
                }

                si++;
            }
            else
            {
                if (ni < _itemListNormal.Count)
                {
                    // リストから使い回す場合.
                    go = _itemListNormal[ni];
                }
                else
                {
                    // 新規生成する場合.
                    if (prefab == null)
                    {
                        prefab = Resources.Load("2D/Prefab/Shop/CoinButton2") as GameObject;
                    }
                    instance = NGUITools.AddChild(pfList, prefab);
                    go = instance.GetComponent<ShopCoinItem>();
                    _itemListNormal.Add(go);
                }
                go.Initialize(i, _items[i], this.gameObject, "Select");

                ni++;
            }
			// 購入可能かチェックし、ボタンの状態を変える.
			if(!checkPurchase(_items[i].serverPrice) && DataManager.user.player.CheckBirth()){
				UIButton btn = go.GetComponent<UIButton>();
				if( btn != null){
					if( btn.enabled == true){
						btn.enabled = false;
					}
				}
				go._backGround.color = new Color(0.1f, 0.37f, 0.5f, 1.0f);
			} else {
				UIButton btn = go.GetComponent<UIButton>();
				if( btn != null){
					if( btn.enabled == false){
						btn.enabled = true;
					}
				}
				go._backGround.color = new Color(0.2f, 0.75f, 1.0f, 1.0f);
			}
			
			// Prefabのオブジェクト名決定.
			go.cachedGameObject.name = string.Format( "ShopItem_{0:D2}", i );
		}
		
		// 使い回したリストのアイテムのうち、使わない分を削除.
		if( ni < _itemListNormal.Count )
		{
			// Walks backward from the end so removals don't shift the indices still to visit.
			// DestroyImmediate removes the surplus rows before ResetListPosition repositions the
			// table.
			for( int i = _itemListNormal.Count-1; i >= ni; --i )
			{
				ShopCoinItem destroy = _itemListNormal[i];
				_itemListNormal.Remove( destroy );
				destroy.cachedGameObject.SetActive( false );
				GameObject.DestroyImmediate( destroy.cachedGameObject );
			}
		}
        if (si < _itemListSale.Count)
        {
            for (int i = _itemListSale.Count - 1; i >= si; --i)
            {
                ShopCoinItem destroy = _itemListSale[i];
                _itemListSale.Remove(destroy);
                destroy.cachedGameObject.SetActive(false);
                GameObject.DestroyImmediate(destroy.cachedGameObject);
            }
        }

        // リストのポジションをリセット.
        ResetListPosition();

		// 選択アイテムをリセット.
		_selectedIdx = -1;
	}


	// 更新.
	void Update( )
	{
		// Androidの戻るボタン.
		if( SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false && this.gameObject.activeSelf == true && _state == PanelState.Select)
		{
			// The back button closes only in Select; OnTapClose ignores other states anyway. An
			// age check in progress is reset so it doesn't resume on the next open.
			OnTapClose();
			if( !DataManager.user.player.CheckBirth()){
				_ageAttestation.reset();
			}
			return;
		}



		switch( _state ){
		case PanelState.Open:
			break;
		case PanelState.CheckItem:
			_pleaseWaitTimer += Time.deltaTime;
			{
				// a = |cos(2t)| stays in [0,1], so alpha runs from 0.3 to 1.3 with a period of
				// about 1.57 seconds. For example, t=0 gives 1.3 and t≈0.785 gives 0.3.
				float a = Mathf.Abs( Mathf.Cos( 2f * _pleaseWaitTimer ) );
				_pleaseWait.color = new Color( 0, 0, 0, 0.3f + a );
			}
			break;
		case PanelState.CheckItem2:
			_pleaseWaitTimer += Time.deltaTime;
			
			{
				float a = Mathf.Abs( Mathf.Cos( 2f * _pleaseWaitTimer ) );
				_pleaseWait.color = new Color( 0, 0, 0, 0.3f + a );
			}
			
			// Stays in CheckItem2, keeping the label blinking, until the store download reports
			// completion.
			if (PurchaseDelegate.IsDownloadComplete()) {
				_pleaseWait.cachedGameObject.SetActive(false);
				_pleaseWaitTimer = 0;

				// 購入アイテム更新.
				var stoneShop = new List<StoneShopInfo>();
				foreach(var item in DataManager.shop.purchase.list){
					// Keeps only server items for which the store returned a title. The display
					// price comes from the store, while serverPrice is what the limit check uses.
					if(PurchaseDelegate.GetTitle(item.id) != null){
						StoneShopInfo info = new StoneShopInfo();
						info.itemid = item.id;
						info.name = PurchaseDelegate.GetTitle(item.id);
						info.price = PurchaseDelegate.GetPrice(item.id);
						info.serverPrice = item.price;
						info.itemnum = 1;
						info.foxid = item.fox;
						info.sale = item.sale;
						info.end = item.end;
						info.bonus = item.bonus;
						stoneShop.Add(info);
					}
				}
				_items = stoneShop.ToArray();

				SequenceManager.ShowProgressIcon( false );
				// An empty list leads to ShopError, which Update ignores; the error window's
				// callback then closes the panel.
				if( _items != null && _items.Length > 0 ){
					CreateList();
					_state = PanelState.Select;
				} else {
					// 取得済みアイテム情報.
					SequenceManager.SetErrorWindow( delegate(bool res){
						// 閉じる.
						Dismiss();
					}, "現在、精霊石は購入できません。", "OK", null);
					_state = PanelState.ShopError;
				}
			}
			break;
		case PanelState.Select:
			// 年齢チェック
			if( !DataManager.user.player.CheckBirth()){
				if( _ageAttestation.isEnd()){
					// 生年月日が設定された場合 -> リストへ.
					_ageAttestation.reset();
					toBuy();
				} else if( _ageAttestation.isError()){
					// エラー時
					_ageAttestation.reset();
					_state = PanelState.EndPurchase;
				}
			}
			break;
		case PanelState.Purchasing:
			// PURCHASE means the store purchase went through but is not committed yet. Any status
			// other than PROCESSING ends the flow.
			if( PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.PURCHASE){
				// 購入完了状態なので、トランザクションのCommit処理を発行.
				_state = PanelState.PurchasingWait;
				PurchaseDelegate.ExecTransactionCommit();
			}
			else if( PurchaseDelegate.GetPurchaseStatus() != PurchaseDelegate.ePurchaseStatus.PROCESSING)
			{
				// 購入処理が終わっている.
				_state = PanelState.EndPurchase;
			}
			break;
		case PanelState.PurchasingWait:
			// CommitTransaction() の通信処理が終了するのを待つ状態.
			if( PurchasePlugin.isIAPError() == true){
				// IAPでエラー発生.
				_state = PanelState.EndPurchase;
			}
			else if( PurchaseDelegate.GetCommitingNum() <= 0 )
			{
				// ストーンが増えた.
				_state = PanelState.EndPurchase;
			}
			else if (PurchaseDelegate.GetPurchaseStatus () == PurchaseDelegate.ePurchaseStatus.ERROR) {
				_state = PanelState.EndPurchase;
			}
			break;
		case PanelState.EndPurchase:
			// 購入後処理.
			_state = PanelState.Max;
			SequenceManager.ShowProgressIcon( false );

			string message;
			var status = PurchaseDelegate.GetPurchaseStatus();
			if (status == PurchaseDelegate.ePurchaseStatus.COMPLETE)
			{
				message = "ご購入ありがとうございます！";
			}
			else if (status == PurchaseDelegate.ePurchaseStatus.ERROR)
			{
				message = "購入処理にエラーが発生しました。\n「各種お知らせ」よりお問い合わせください。";
			}
			else
			{
				if( PurchasePlugin.isIAPError() == true ){
					// エラー内容によって変化.
					string narrMessage = PurchasePlugin.getIAPErrorMessage();
					int narrCode = PurchasePlugin.getIAPErrorCode();
					int narrCodeResponse = PurchasePlugin.getIAPErrorCodeResponse();
					int narrTotal = PurchasePlugin.getIAPErrorTotal();
					// Clears the stored IAP error after its codes are read, so a later purchase
					// doesn't report it again.
					PurchasePlugin.clearIAPError(); // エラー解消.

					// The shown code joins three numbers with hyphens, e.g. codes 1, 2 and 3 give
					// "1-2-3".
					message = "購入処理にエラーが発生した可能性があります。\nしばらくプレイしても購入処理が反映されない場合、\n下記エラーコードを添えて\n「各種お知らせ」よりお問い合わせください。"+
						"\n"+"エラーコード:"+narrCode+"-"+narrCodeResponse+"-"+narrTotal;
				}
				else
				{
					message = "購入できませんでした";
				}
			}
			
			// Placed at z -20; the confirmation dialogs use -40.
			GameObject dialog = NGUITools.AddChild( this.gameObject, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			dialog.transform.localPosition = new Vector3( 0f, 0f, -20f );
			_dialog = dialog.GetComponent<PanelCommonDialog>();
			_dialog.SetCommonDialog( delegate( bool resultTmp ) 
			                        {
				// Unity overloads == so that a destroyed component compares equal to null; the
				// callback bails out if the panel was destroyed while the dialog was open.
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				// 商品毎の処理.
				if (PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.COMPLETE) {
					// 購入成功.
					// 不正チェック用のフォックスユーザー機能.
					FoxSupport.PurchaseStone(_items[_selectedIdx].foxid, _items[_selectedIdx].price);
				}
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_dialog.Dismiss(true);
				_dialog = null;
				
				Dismiss();
			}, PanelCommonDialog.TitleType.None, string.Empty, message, true, false );
			break;
		}
	}

	//---------------------------------------------------------------------------
	/* 画面の開閉制御.
	 */	
	//---------------------------------------------------------------------------
	public void BringIn( )
	{
		// Open makes the opening tween's finish event start the product check in
		// TweenEventReceiver.
		_state = PanelState.Open;
		this.gameObject.SetActive( true );
		
		// パネルの展開演出.
		_panelTweener.Play( true );

		// サウンド.
		SoundManager.GetBgmPlayer( ).FadeOut( 1f, false );

		// 所持コイン数.
		_currentCoin.text = "所持精霊石 " + DataManager.user.player.soulStone.ToString("#,0") + " 個";
		// 銭湯の合間にお待ちください.
		_pleaseWait.cachedGameObject.SetActive(true);
		_touchBlock.enabled = true;
	}

    // オブジェクトをタップした際に親の関数を呼び出す.
	public void setCloseCallback(GameObject parent, string funcName){
		_parent = parent;
		_closeCallBackFunc = funcName;
	}
	
	/// <summary>
	/// Setting Close makes the closing tween's finish event deactivate the object and notify the
	/// parent.
	/// </summary>
	public void Dismiss( )
	{
		// 消して.
		_state = PanelState.Close;

		// サウンド.
		SoundManager.GetBgmPlayer( ).FadeIn( 1f, 0f, _curBGMVolume );

		_touchBlock.enabled = false;
		
		_listRoot.gameObject.SetActive( false );
		_panelTweener.Play( false );
	}
	
	private void OnTapClose( )
	{
		// Ignoring taps outside Select keeps the panel from closing during loading or a purchase.
		if( _state != PanelState.Select )
		{
			return;
		}

		SoundManager.GetSePlayer( ).PlaySE( "SE_CANCEL" );
		Dismiss();
	}
	
	//---------------------------------------------------------------------------
	/* アイテム選択後の情報取得制御.
	 */
	//---------------------------------------------------------------------------
	public PanelState GetPanelState( )
	{
		// Lets other code poll progress, e.g. to notice Purchasing or Close.
		return _state;
	}

	public int GetSelectedIdx( )
	{
		// -1 when nothing is selected or the row name could not be parsed.
		return _selectedIdx;
	}

	//--------------------------------------------------------------------------
	/* キャラクター/アイテムが選択された場合.
	 */
	//--------------------------------------------------------------------------
	private void Select( GameObject obj )
	{
		// 名前の末尾 "_##" から引き数を判別.
		string name = obj.name;
		// Takes the text after the last underscore, so "ShopItem_07" yields "07". TryParse returns
		// true on success; on failure the index is set to -1.
		name = name.Substring( name.LastIndexOf( '_' ) + 1 );
		bool isError = Int32.TryParse( name, out _selectedIdx );
		if( !isError )
		{
			_selectedIdx = -1;
		}
		SoundManager.GetSePlayer( ).PlaySE( "SE_TOUCH" );


		// 年齢確認がされているか.
		if (!DataManager.user.player.CheckBirth()) {
			// 未設定なら年齢認証画面.
			_ageAttestation.setStart();
		} else {
			// リストへ.
			toBuy();
		}
	}

	//---------------------------------------------------------------------------
	/* トゥイーナーからのイベント通知.
	 */
	//---------------------------------------------------------------------------
	private void TweenEventReceiver( )
	{
		// Receives both the opening and the closing tween's finish event, and tells them apart by
		// _state.
		switch( _state )
		{
		case PanelState.Open:

			// チェック開始して.

			// 銭湯の合間にお待ちください.
			_state = PanelState.CheckItem;
			SequenceManager.ShowProgressIcon(true);

			// Refetches when there is no cached list or its validtime is earlier than server time;
			// otherwise it downloads store products straight away. CheckItem1 waits for the server
			// callback, which moves to CheckItem2.
			if (DataManager.shop.purchase == null || DataManager.shop.purchase.validtime < DataManager.getServerTime()) {
				DataManager.accessor.checkStoneList( delegate(DP_RESULT res) {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					PurchaseDelegate.DownloadProducts( DataManager.shop.purchase.GetItems() );
					_state = PanelState.CheckItem2;
				});
				_state = PanelState.CheckItem1;
			} else {
				PurchaseDelegate.DownloadProducts( DataManager.shop.purchase.GetItems() );
				_state = PanelState.CheckItem2;
			}
			break;

		case PanelState.Close:
			// 消して.
			this.gameObject.SetActive( false );

			// パネルを閉じたらメッセージを送信する.
			if( _parent != null && !String.IsNullOrEmpty(_closeCallBackFunc) ){
				_parent.SendMessage(_closeCallBackFunc, SendMessageOptions.DontRequireReceiver);
			}
			break;
		}
	}
	
	//---------------------------------------------------------------------------
	/* リストのポジションリセット用.
	 */
	//---------------------------------------------------------------------------
	private void ResetListPosition( )
	{
		// Lays out the table, then moves the draggable panel by the negative of its local
		// position, returning it to the origin. For example, a panel at (0,-250,0) moves by
		// (0,250,0).
		_listRoot.Reposition( );

		Vector3 offsetPos = _panelItemList.cachedTransform.localPosition;
		offsetPos *= -1.0f;
		_panelItemList.MoveRelative( offsetPos );
	}

	//---------------------------------------------------------------------------
	/* 各タップ時の挙動.
	 */
	//---------------------------------------------------------------------------
	private void OnTapPaymentRule( )
	{
		// Plays the touch sound and opens the payment rules page in the external browser.
		SoundManager.GetSePlayer( ).PlaySE( "SE_TOUCH" );

		Application.OpenURL( "http://shop.example/members/trade/index.html" ); 
	}

	// 購入処理へ.
	private void toBuy(){
		// The order matters: the monthly limit is checked first, then the present-box warning for
		// items on sale now, and only then does the purchase start.
		if(!checkPurchase(_items[_selectedIdx].serverPrice)){
			// 購入制限エラー.
			dispPurchaseLimit();
		} else if(_items[_selectedIdx].onSaleNow && DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum) {
			// プレゼント付き商品購入時にプレゼントボックスに空きがない時は確認ダイアログを表示する.
			checkPresentBoxRecommend();
		} else {
			_state = PanelState.Purchasing;
			PurchaseDelegate.Buy( _items[_selectedIdx].itemid );
			SequenceManager.ShowProgressIcon( true );
		}
	}

	// プレゼント付き商品購入時にプレゼントボックスに空きがない時は確認ダイアログを表示する.
	private void checkPresentBoxRecommend() {
		// ダイアログ作成.
		GameObject dialog = NGUITools.AddChild( this.gameObject, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
		// "Yes" starts the purchase directly. "No" goes to EndPurchase, which shows a result
		// dialog and closes the panel.
		PanelCommonDialog dialogScr = dialog.GetComponent<PanelCommonDialog>();
		dialog.transform.localPosition = new Vector3( 0f, 0f, -40f );
		string line1 = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
		string line2 = "\n";
		string line3 = "プレゼントつき精霊石を購入すると\n";
		string line4 = "古いアイテムが失われる可能性があります。\n";
		string line5 = "\n";
		string line6 = "プレゼントボックスを整理せずに\n";
		string line7 = "プレゼントつき精霊石を購入しますか？";
		string line = line1 + line2 + line3 + line4 + line5 + line6 + line7;
		dialogScr.SetCommonDialog( delegate( bool sel ) {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			// ダイアログを解除する.
			dialogScr.Dismiss(true);
			dialogScr = null;

			// 精霊石が選択されている時.
			if( sel == true ){
				// 決定ボタンを押した時は購入する.
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				_state = PanelState.Purchasing;
				PurchaseDelegate.Buy( _items[_selectedIdx].itemid );
				SequenceManager.ShowProgressIcon( true );
			} else {
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				_state = PanelState.EndPurchase;
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, line, true, true );
		dialogScr.SetOKButtonTxt("はい");
		dialogScr.SetCancelButtonTxt("いいえ");
	}

	// 購入制限チェック.
	private bool checkPurchase( int price ){
		// Stays false when no birth date is set, so every price counts as blocked until age
		// verification is done.
		bool can_purchase = false;
		
		// チェック.
		if( DataManager.user.player.CheckBirth() ){
			// 年齢
			purchaseRegulation[] tmp = DataManager.config.purchase_regulation;
			int minVal = 99999;
			DateTime time = DataManager.getDateTime(DataManager.getServerTime());
			
			int idx = 0;
			// Age is the year difference, minus one when the current month is before the birth
			// month. A birth month equal to the current month counts as already past.
			int age = time.Year - int.Parse(DataManager.user.player.birth_year);
			if( time.Month < int.Parse(DataManager.user.player.birth_month)){
				age = age-1;
			}
			bool chk = false;
			
			for (int j = 0; j < tmp.Length; j++) {
				// Picks the regulation with the smallest age above the user's age. Example: age 15
				// with entries for 13 and 20 selects the 20 entry. When several entries have the
				// same age, the later one wins.
				if( age < tmp[j].age && minVal >= tmp[j].age ){
					minVal = tmp[j].age;
					idx = j;
					chk = true;
				}
			}
			if( chk == true ) {
				// 切り替える.
				bool datechk = false;
				// yyyy,MM
				string yearMonth = time.Year.ToString() + time.Month.ToString().PadLeft(2, '0');
				// 二つに判別
				int tmpA = 0;
				int tmpB = 0;
				bool convA = int.TryParse( yearMonth, out tmpA);
				bool convB = int.TryParse( DataManager.user.purchaseHistory.year_month, out tmpB );
				if( convA && convB && yearMonth != null ){
					// 今より前なら
					if( tmpA > tmpB ){
						datechk = true;
					}
				}
				// 月あたりの制限.
				int inAmount = DataManager.user.purchaseHistory.amount;
				// The purchase is allowed if the price fits the remaining limit, or if the history
				// is from an earlier month, in which case the old amount is ignored. Example:
				// limit 20000, amount 18000, price 3000 fails, because 3000 exceeds 2000. If no
				// regulation matches, the else branch allows the purchase.
				if(price <= tmp[idx].limit - inAmount || datechk == true ){
					can_purchase = true;
				}
			} else {
				can_purchase = true;
			}
		}
		return can_purchase;
	}

	// 購入制限に引っかかっている.
	private void dispPurchaseLimit(){
		// 「購入限度額に達しており、ご利用いただけません」
		GameObject dialog = NGUITools.AddChild( this.gameObject, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
		// OK-only dialog. _state stays Select, so the user can pick another item afterwards.
		PanelCommonDialog dialogScr = dialog.GetComponent<PanelCommonDialog>();
		dialog.transform.localPosition = new Vector3( 0f, 0f, -40f );
		string line1 = NGUIFontColorTag.red + "年齢認証エラー[-]\n";
		string line2 = "\n";
		string line3 = "お客様の年齢における当月のご利用金額が\n";
		string line4 = "限度額に達しているため、ご利用いただけません。\n";
		string line5 = "\n";
		string line6 = "1ヶ月あたりの限度額は"+NGUIFontColorTag.red+"13歳未満[-]が"+NGUIFontColorTag.red+"5,000円[-]、\n";
		string line7 = NGUIFontColorTag.red+"20歳未満[-]が"+NGUIFontColorTag.red+"20,000円[-]です。\n";
		string line = line1 + line2 + line3 + line4 + line5 + line6 + line7;
		dialogScr.SetCommonDialog( delegate( bool sel ) {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			// ダイアログを解除する.
			dialogScr.Dismiss(true);
			dialogScr = null;
		}, PanelCommonDialog.TitleType.None, string.Empty, line, true, false );
		dialogScr.SetOKButtonTxt("はい");
	}
}
