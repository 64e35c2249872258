/*
 * Runs a dialog in which the player picks how many ItemCode.COIN_04 items to buy with gold
 * (ItemCode.COIN_01), priced at DataManager.config.casino_coin_price each. Holding plus or minus
 * sets a direction through OnPressCoin. Update then steps the count by 10 to the power of the
 * digit chosen with the arrow buttons, clamps it between zero and the exchange limit, and
 * refreshes labels and button states each frame; OnReleaseCoin ends the hold. BringIn shows the
 * panel and stores the callback that OK or cancel calls once. Dismiss plays the tween backwards,
 * and TweenEventReceiver destroys the object when asked.
 */
using System;
using UnityEngine;

public class PanelCoinExchange : MonoBehaviour {

	// 汎用ボタン.
	public UITweener	_tweener;					// トゥイーナー.
	public GameObject	_touchBlock;				// タッチブロック.

	/// <summary>
	/// Set only by BringIn; OnTapOK passes true and OnTapCancel passes false.
	/// </summary>
	private Action<bool>	_callback	= null;		// コールバック.
	/// <summary>
	/// Set by Dismiss; TweenEventReceiver destroys the object only while this is true.
	/// </summary>
	private bool			_destroy	= false;	// 破棄フラグ.
	/// <summary>
	/// Stops OK or cancel from firing the callback more than once per showing; BringIn clears it
	/// and SetSelected can change it.
	/// </summary>
	private bool			_selected	= false;	// 選択中かどうか.

	public UILabel			_labelTitle;			// タイトルラベル.
	public UILabel			_labelDescription;		// 説明文ラベル.
	public UILabel			_labelInfomation;	// 注意書きラベル.
	public UILabel 			_labelCurrentCoinNum;	// 所持カジ研コイン枚数ラベル.
	public UILabel 			_labelPurchaseCoinNum;	// 購入カジ研コイン枚数ラベル.
	public UILabel 			_labelCurrentGold;	// 所持金数ラベル.
	public UILabel 			_labelPurchaseGold;	// 〇G数ラベル.
	public UILabel 			_labelButton01;			// 購入ボタンラベル.
	public UILabel 			_labelButton02;			// やめるボタンラベル.
	public UIButton 		_buttonOK;				// OKボタン.
	public UIButton 		_buttonCancel;				// Cancelボタン.
	public UIButton 		_buttonPlus;			// +ボタン.
	public UIButton 		_buttonMinus;			// -ボタン.
	public UIButton[]		_arrows;				// 矢印ボタン.
	public UILabel 			_labelTradeRate;		// 交換レートラベル.

	/// <summary>
	/// +1 while plus is held, -1 while minus is held, 0 when idle; any nonzero value makes Update
	/// count.
	/// </summary>
	private int				_addDirection	= 0;	// 加算方向.
	private int				_purchaseCoinNum	= 0;	// 購入枚数.
	private int				_purchaseGoldNum	= 0;// 交換Gold数.
	/// <summary>
	/// Number of steps applied in the current hold; 0 makes Update apply the next step at once.
	/// </summary>
	private int				_pressCnt	= 0;		// 押下カウント.
	private float			_lastCountTime	= 0f;	// 前回カウント.
	/// <summary>
	/// Seconds that Update has added up during the current hold.
	/// </summary>
	private float			_pressTime		= 0f;	// 押下カウント.
	private double			_countRate		= 1.0f;	// 加算レート.
	public GameObject		_currentBase;		// 現在アクティブベース.
	/// <summary>
	/// Digit index from 0 to 4 chosen with the arrows; the step is 10^index, so 0 gives 1 and 4
	/// gives 10000.
	/// </summary>
	private int				_currentFigure	= 0;	// 現在表示中の桁.

	private readonly float			_countTiming		= 0.1f;		// カウントタイミング.
	/// <summary>
	/// The highlight x position is 144 - 44 * digit, so digit 2 gives 56.
	/// </summary>
	private readonly float			_cellSize			= 44.0f;	// 数字の間隔スケール.
	private readonly int			_defaultPosition_X	= 144;		// デフォルト位置.
	private readonly Color			_maxColor   		= new Color(1.0f,0.65f,0.0f);	// 限界をむかえた場合の文字色 

	// 共通ダイアログ.
	private PanelCommonDialog	_commonDialog;

	// 共通ダイアログ生成ターゲット.
	private GameObject 			_nullCommonDialog;	

	/// <summary>
	/// 現在のリピート情報.
	/// </summary>
	private PressRpeatData	_currentRepeatData {
		// Scans from the last entry back and returns the first whose _startCnt is at most
		// _pressCnt; for example _pressCnt 20 picks the entry starting at 19 with rate 100.
		get{
			for(int i = _pressRepeatList.Length-1; i >= 0;i--){
				if(_pressRepeatList [i]._startCnt <= _pressCnt){
					return _pressRepeatList [i];
				}
			}

			return null;
		}
	}

	private PressRpeatData[]	_pressRepeatList	= new PressRpeatData[]{
		new PressRpeatData(){ _timing = 0.1f,_rate = 1,		_startCnt = 0 },
		new PressRpeatData(){ _timing = 0.1f,_rate = 10,	_startCnt = 10 },
		new PressRpeatData(){ _timing = 0.1f,_rate = 100,	_startCnt = 19 },
		new PressRpeatData(){ _timing = 0.1f,_rate = 1000,	_startCnt = 28 }
	};


	#region カスタムメソッド

	private void Awake() {
		// 初期化.
		_callback	= null;
		_destroy	= false;
		_selected	= false;
		_addDirection		= 0;
		_purchaseGoldNum	= 0;
		_purchaseCoinNum		= 0;
		_pressTime	= 0f;
	}

	private void Update(){
		// Androidの場合.
		if ( SequenceManager.IsAndroidBack() && 
		     SequenceManager.GetBlockFlag() == false &&
		     _callback != null &&
		     _tweener.direction == AnimationOrTween.Direction.Forward ){
			// The Android back key cancels only while a callback is set, the tween is shown
			// forward and no block flag is up.
			this.OnTapCancel();
		}

		// カウント処理中ならば.
		if (_addDirection != 0) {

			// 加算レートを取得.
			_countRate = Math.Pow (10, _currentFigure);

			// カウントタイミングの場合.
			if (_pressTime - _lastCountTime > _countTiming || _pressCnt == 0) {
				
				// 加算処理.
				_purchaseCoinNum += _addDirection * (int)_countRate;
				// A step runs on the first frame of a hold and then whenever more than 0.1 s has
				// passed since the last one; with digit 1 and price 100, plus adds 10 coins and
				// 1000 gold.
				_purchaseGoldNum += _addDirection * DataManager.config.casino_coin_price * (int)_countRate;
				
				// 加算の場合.
				if(_addDirection > 0){
					// SEを再生.
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				}else{
					// 減算の場合.
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}

				// 限界数をこえる時.
				if (_purchaseCoinNum + DataManager.user.player.GetItemNum (ItemCode.COIN_04) >= DataManager.config.casino_coin_exchange_limit) {
					// 購入数を規定値で上書き.
					_purchaseCoinNum = DataManager.config.casino_coin_exchange_limit - DataManager.user.player.GetItemNum (ItemCode.COIN_04);
					// Caps held plus purchase at the limit and recomputes the gold; with limit
					// 1000 and 950 held, a purchase of 1000 becomes 50. The hold is then ended.
					_purchaseGoldNum = _purchaseCoinNum * DataManager.config.casino_coin_price;

					// 購入数表示を限界色に変更
					_labelPurchaseCoinNum.color = _maxColor;

					// リピートボタンを無効に.
					// 未処理のボタンを解除する.
					OnReleaseCoin (_buttonPlus.cachedGameObject);
				}else if(_purchaseCoinNum + DataManager.user.player.GetItemNum (ItemCode.COIN_04) < DataManager.config.casino_coin_exchange_limit){ 	// その他
					// Under the limit the count label goes back to white.
					_labelPurchaseCoinNum.color = new Color(1.0f,1.0f,1.0f);
				}
				// 購入数がマイナスになる場合
				if (_purchaseCoinNum < 0 || _purchaseGoldNum < 0) {
					// 数量を0にリセット.
					_purchaseCoinNum = 0;
					// A step below zero resets both values and ends the hold; for example 5 minus
					// 10 gives -5, which becomes 0.
					_purchaseGoldNum = 0;
					// リピートボタンを無効に.
					// 未処理のボタンを解除する.
					OnReleaseCoin (_buttonMinus.cachedGameObject);
				}

				// 購入数更新
				if(_labelPurchaseCoinNum.text != this.GetDispCoinNum(_purchaseCoinNum)){
					// 最大値を超えないように調整
					if(_purchaseCoinNum + DataManager.user.player.GetItemNum (ItemCode.COIN_04) >= DataManager.config.casino_coin_exchange_limit){
						// Clamps again before the label is written.
						_purchaseCoinNum = DataManager.config.casino_coin_exchange_limit - DataManager.user.player.GetItemNum (ItemCode.COIN_04);
					}

					// The label is rewritten only when its text would change.
					_labelPurchaseCoinNum.text = this.GetDispCoinNum (_purchaseCoinNum);
				}
				
				// 交換Gold数更新.
				if( _labelPurchaseGold.text != _purchaseGoldNum.ToString("#,0")+"G"  ){
					// 不足分の数値表示を赤くする.
					if( _purchaseGoldNum > DataManager.user.player.GetItemNum (ItemCode.COIN_01) ){
						// Gold held turns red when the cost exceeds it.
						this._labelCurrentGold.text = NGUIFontColorTag.red + DataManager.user.player.GetItemNum (ItemCode.COIN_01).ToString("#,0")+"G";
					}else{
						this._labelCurrentGold.text = DataManager.user.player.GetItemNum (ItemCode.COIN_01).ToString("#,0")+"G";
					}

					// Cost is shown with thousands separators and a G suffix.
					this._labelPurchaseGold.text = _purchaseGoldNum.ToString("#,0")+"G";
				}

				
				// 押下回数インクリメント.
				_pressCnt++;
				
				// 前回カウントタイミングを記録.
				_lastCountTime = _pressTime;
				
			}
			
			// カウント用経過時間インクリメント.
			_pressTime += Time.deltaTime;
			
		}

		// 購入決定
		if(_purchaseCoinNum <= 0){
			// These button checks run every frame, whether or not a hold is active.
			if (_buttonOK.isEnabled) {
				// OK stays off until at least one item is chosen.
				_buttonOK.isEnabled = false;
			}
		}else{
			if (_buttonOK.isEnabled == false) {
				_buttonOK.isEnabled = true;
			}
		}

		// マイナスボタンエラー処理
		if (_purchaseCoinNum <= 0 && _buttonMinus.isEnabled) {
			// Turning minus off at zero also ends any hold still running on it.
			_buttonMinus.isEnabled = false;
			// 未処理のボタンを解除する.
			OnReleaseCoin (_buttonMinus.cachedGameObject);

		}else if(_purchaseCoinNum > 0 && _buttonMinus.isEnabled == false){
			_buttonMinus.isEnabled = true;
		}

		// プラスボタンエラー処理
		if ( _purchaseCoinNum + DataManager.user.player.GetItemNum (ItemCode.COIN_04) >= DataManager.config.casino_coin_exchange_limit && _buttonPlus.isEnabled) {
			// Plus turns off once held plus purchase reaches the limit, and its hold ends.
			_buttonPlus.isEnabled = false;
			// 未処理のボタンを解除する.
			OnReleaseCoin (_buttonPlus.cachedGameObject);
		} else if ( _purchaseCoinNum + DataManager.user.player.GetItemNum (ItemCode.COIN_04) < DataManager.config.casino_coin_exchange_limit && _buttonPlus.isEnabled == false) {
			_buttonPlus.isEnabled = true;
		}
		
		
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize() {

		// 8桁以上の場合は7桁の上限値を入れる.
		int currentCoin = DataManager.user.player.GetItemNum(ItemCode.COIN_04);
		// The cap affects only the label; limit checks use the real count.
		if( currentCoin > 9999999 ){
			currentCoin = 9999999;
		}
		
		_labelTitle.text = "カジノコイン購入";
		_labelDescription.text = "購入する枚数を選択してください。";
		// The limit value is read from the config.
		_labelInfomation.text = "※所持カジノコインが"+ DataManager.config.casino_coin_exchange_limit +"枚を上回る場合は購入できません。";
		_labelCurrentCoinNum.text = currentCoin.ToString();
		_labelPurchaseCoinNum.text = this.GetDispCoinNum(_purchaseCoinNum);
		_labelCurrentGold.text = DataManager.user.player.GetItemNum (ItemCode.COIN_01).ToString("#,0")+"G";
		_labelPurchaseGold.text = _purchaseGoldNum.ToString("#,0")+"G";
		_labelTradeRate.text = DataManager.config.casino_coin_price.ToString("#,0")+"G";
		_labelButton01.text = "購入";
		_labelButton02.text = "やめる";

		// カレントベース位置を更新.
		Vector3 localPosition = _currentBase.transform.localPosition;
		// Moves the highlight onto the currently chosen digit.
		localPosition.x = _defaultPosition_X - (_cellSize * _currentFigure);
		_currentBase.transform.localPosition = localPosition;

		// 矢印ボタンを初期化.
		_arrows[0].isEnabled = true;
		// Arrow 0 raises the digit and arrow 1 lowers it.
		_arrows [1].isEnabled = false;

		// プラスボタンを初期化.
		if(DataManager.user.player.GetItemNum (ItemCode.COIN_04) < DataManager.config.casino_coin_exchange_limit){
			// Plus is usable only while the held count is below the limit.
			_buttonPlus.isEnabled = true;
		}else{
			_buttonPlus.isEnabled = false;
		}

		// The purchase starts at zero, so minus and OK begin disabled.
		_buttonMinus.isEnabled = false;
		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = true;
		
		_countRate = 1.0f;

	}

	/// <summary>
	/// キャンセルタップ時の動作
	/// </summary>
	private void OnTapCancel() {

		// 選択中の場合.
		if( _selected ){ return; }
		
		// 選択中フラグをON.
		_selected = true;
		
		// SEを再生.
		SoundManager.GetSePlayer().PlaySE ("SE_CANCEL");
		
		// コールバック実行.
		_callback(false);
		
	}
	
	/// <summary>
	/// OKボタン押下時の動作.
	/// </summary>
	private void OnTapOK() {

		// 選択中の場合
		if( _selected ){ return; }
		
		// 選択中フラグをON.
		_selected = true;
		
		// SEを再生.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// コールバック実行.
		_callback(true);
	}

	/// <summary>
	///  表示開始
	/// </summary>
	/// <param name="callback">executed that callback at time of bring in end</param>
	public void BringIn(Action<bool> callback) {
		
		// コールバック取得.
		if (callback != null) {
			// A null callback keeps the one stored earlier.
			_callback = callback;
		}
		
		// タッチブロックを表示.
		_touchBlock.SetActive (true);

		// トゥイーナーを再生.
		_tweener.ResetForward();
		// ResetForward followed by Play(true) restarts the show animation from its start.
		_tweener.Play(true);

		// 選択フラグクリア.
		_selected	= false;
		
	}
	
	/// <summary>
	///  表示終了
	/// </summary>
	/// <param name="destroy">destroy that object</param>
	public void Dismiss( bool destroy ) {

		// タッチブロックを非表示.
		_touchBlock.SetActive(false);

		// トゥイーナーを再生.
		_tweener.Play(false);
			
		// ダイアログ破棄フラグを設定.
		_destroy = destroy;

	}

	/// <summary>
	/// イベントレシーバ
	/// </summary>
	private void TweenEventReceiver(){
		
		// 破棄フラグがONでないならば.
		if (_destroy == false) {
			// Tween events do nothing unless Dismiss asked for destruction.
			return;
		}
		
		// トゥイーナー状態が開始でなければ.
		if (_tweener.direction != AnimationOrTween.Direction.Forward) {
			// 自オブジェクトを非アクティブ化.
			this.gameObject.SetActive(false);
			
			// 破棄.
			NGUITools.Destroy(this.gameObject);
			
		}
	}


	/// <summary>
	/// カウント増減ボタンを押しっぱなしで処理
	/// </summary>
	/// <param name="obj">Object.</param>
	private void OnPressCoin(GameObject obj){
		
		// +ボタン.
		this._addDirection		= 1;

		// -ボタンの場合.
		if(obj.name == "Button_minus"){
			// Only an object named "Button_minus" counts down; any other sender counts up.
			this._addDirection	= -1;
		}

	}

	/// <summary>
	/// ボタン押下解除時の動作.
	/// </summary>
	/// <param name="obj">ボタン情報</param>
	private void OnReleaseCoin(GameObject obj) {
		// Clearing _pressCnt and the timers makes the next press step at once.
		_addDirection = 0;
		_pressCnt = 0;
		_lastCountTime = 0f;
		_pressTime = 0f;
	}

	/// <summary>
	/// 矢印ボタンを押下
	/// </summary>
	/// <param name="obj">Object.</param>
	private void OnClickArrow(GameObject obj){

		// SEを再生.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// アローIDに応じて加算式を変える.
		if(obj.name == "ButtnArrow_L"){
			// "ButtnArrow_L" moves to a higher digit, capped at 4, where arrow 0 is switched off.
			_currentFigure++;
			if(_currentFigure >= 4){
				_currentFigure = 4;
				this._arrows[0].isEnabled = false;
			}else{
				this._arrows[1].isEnabled = true;
			}
		}else{
			// Any other arrow moves to a lower digit, floored at 0, where arrow 1 is switched off.
			_currentFigure--;
			if(_currentFigure <= 0){
				_currentFigure = 0;
				this._arrows[1].isEnabled = false;
			}else{
				this._arrows[0].isEnabled = true;
			}
		}

		// 加算レートを更新.
		_countRate = Math.Pow (10, _currentFigure);

		// カレントベース位置を更新.
		Vector3 localPosition = _currentBase.transform.localPosition;
		// Uses the same highlight formula as Initialize.
		localPosition.x = _defaultPosition_X - (_cellSize * _currentFigure);
		_currentBase.transform.localPosition = localPosition;
	}

	/// <summary>
	/// 1桁ずつスペース区切りにして返す
	/// </summary>
	/// <returns>The disp coin num.</returns>
	/// <param name="num">Number.</param>
	private string GetDispCoinNum(int num) {
		// Builds five space-separated groups; 1234 gives "0 1 2 3 4". The first group is num /
		// 10000, so 123456 gives "12 3 4 5 6".
		string viewNumStr = string.Empty;

		viewNumStr = (num / 10000).ToString()	+ " ";
		viewNumStr = viewNumStr	+ (num % 10000 / 1000).ToString()	+ " ";
		viewNumStr = viewNumStr	+ (num % 1000 / 100).ToString()		+ " ";
		viewNumStr = viewNumStr	+ (num % 100 / 10).ToString()		+ " ";
		viewNumStr = viewNumStr	+ (num % 10).ToString();

		return viewNumStr;
	}

	#endregion

	#region アクセサ

	/// <summary>
	/// 現在のカジ研コインの購入枚数を取得.
	/// </summary>
	/// <returns>The current coin number.</returns>
	public int GetCurrentCoinNum(){
		// The count built up through Update's steps and clamps.
		return _purchaseCoinNum;
	}
	
	/// <summary>
	/// 現在の交換カジ研コインの必要ゴールド数を取得.
	/// </summary>
	/// <returns>The current gold number.</returns>
	public int GetCurrentGoldNum(){
		// Kept in step with the coin count as count times price.
		return _purchaseGoldNum;
	}

	#endregion

	#region 選択中かどうか

	/// <summary>
	/// タップ処理認証フラグを設定
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void SetSelected(bool flag){
		// Lets a caller allow OK or cancel again after the callback has run.
		_selected = flag;
	}

	#endregion

	#region 処理をやめるダイアログを生成

	/// <summary>
	/// 処理をやめるダイアログを生成
	/// </summary>
	private void CreateCommonDialog(){

		// ターゲットが取れてない場合.
		if( _nullCommonDialog == null ){
			// ヘッダー用ダイアログ生成ターゲットを取得.
			_nullCommonDialog	= GameObject.Find("Null_CommonDialog");
		}

		// 通知ダイアログ生成
		if( _commonDialog == null ){
			// Loads the common dialog prefab under the object named "Null_CommonDialog"; the
			// result is cached, so it is created only once.
			GameObject	obj	= NGUITools.AddChild(_nullCommonDialog,Resources.Load ("2D/Prefab/Common/Panel_Common") as GameObject);
			obj.name		= "Panel_Common";		

			// 共通ダイアログを取得.
			_commonDialog	= obj.GetComponent<PanelCommonDialog>();
		}
		
	}
	#endregion
}
