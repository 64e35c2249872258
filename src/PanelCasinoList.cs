/*
 * Shows the casino games as a sliding list of cards and sends the chosen game to its parent.
 * Initialize builds the game type list, restores the last index from PlayerPrefs, offsets the grid
 * to it and creates one CasinoSelectItem per entry. Drags on the current card, arrow taps and
 * TapLeft/TapRight all go through FlickList, which moves the index and sets a slide target.
 * ListAnimation then moves the grid a little each frame and snaps it to the index when the slide
 * is done. OK reports the selection, Info opens a rules page, and Back or Dismiss hide the panel,
 * which is then destroyed by TweenEventReceiver.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelCasinoList : MonoBehaviour
{
	private enum ArrowButton
	{
		Left = 0,
		Right,
	}

	private enum ButtonType
	{
		GO = 0,
		Rule,
		Cancel,
	}

	private enum GameType
	{
		HighAndLow = 0,
		CasinoRace,
		ComingSoon,
	}

	//リストアニメーション用
	private const float _slideTime = 0.1f;

	public GameObject				_nullSelectItems;
	public UITweener				_tween;				// 移動用トゥイーン
	public UIButton[]				_buttons;
	public UIButton[]				_arrows;
	public UIGrid					_grid;
	public UILabel					_gameName;			// ゲーム名
	private GameObject				_parent;
	private PanelWebDialog			_webDialog;
	private CasinoInfo				_info;

	float cellSizeX;				//見開きページ移動量
	int[] _listIdx;					//ソート後のリストIndex
	int _curListIdx;				//現在のリストIndex
	bool _enableFlick;				//フリック有効
	Vector2 _flickStartPos;			//フリックスタート座標
	bool _isClearEffect;

	/// <summary>
	/// Signed distance of the current slide: +cellWidth toward lower indexes, -cellWidth toward
	/// higher ones, and 0 at rest. _lateTrans holds the positive distance still left.
	/// </summary>
	float _targetTrans;				//ターゲット
	float _lateTrans;				//スライド移動量
	int _warpIdx;

	bool isPanelEnable;				// 有効かどうか
	/// <summary>
	/// True when no slide is running; FlickList and OnTapArrow do nothing while it is false.
	/// </summary>
	bool isFixed;					// リスト固定状態

	int _initDivisionNum;			//編成レジ直後の編成枠数
	int _initStageNum;				//編成レジ直後のステージ数

	List<GameType> _casinoGameTypeList			= new List<GameType>();
	List<CasinoSelectItem> _casinoGameList		= new List<CasinoSelectItem>();
	bool _isInfoOpen;
	bool _isReady;
	/// <summary>
	/// Equals the number of types added in Initialize, which is also the number of cards.
	/// </summary>
	int _listMax;

	void Awake()
	{
		_curListIdx			= 0;
		_enableFlick		= false;
		_flickStartPos		= Vector2.zero;
		_webDialog			= null;
		_info				= null;
		_targetTrans		= 0.0f;
		_lateTrans			= 0.0f;
		_warpIdx			= 0;
		isPanelEnable		= true;
		isFixed				= true;
		_isClearEffect		= false;
		_isReady			= false;
		_isInfoOpen			= false;

		_casinoGameList.Clear();
	}

	void OnEnable()
	{
		FingerGestures.OnFingerDragBegin += CasinoList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += CasinoList_OnFingerDragMove;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= CasinoList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= CasinoList_OnFingerDragMove;
	}

	void Update()
	{
		ListAnimation();
		UpdateArrow();

		//ここでコミングスーンのボタンを止める
		if ( _casinoGameList[_curListIdx].GetGameType() == CasinoGame.ComingSoon )
		{
			//ここでTweenもSetCurrent（false）にしてOffにしていたのですが、コミングスーンのときだけ
			//勝手にボタン動き始めるのを回避するため、TweenはOnタッチ有効かどうかで決める。
			if ( _buttons[1].isEnabled ) _buttons[1].isEnabled = false;
			if ( _buttons[0].isEnabled ) _buttons[0].isEnabled = false;
			_casinoGameList[_curListIdx].SetActiveButton( false );

		}
		else
		{
			// This runs every frame, so for any game except ComingSoon the GO and Rule buttons (0
			// and 1 in ButtonType order) and the card collider are switched on again, whatever
			// SetButtonEnable last did; Cancel is left alone.
			if ( !_buttons[1].isEnabled ) _buttons[1].isEnabled = true;
			if ( !_buttons[0].isEnabled ) _buttons[0].isEnabled = true;
			_casinoGameList[_curListIdx].SetActiveButton( true );

		}

	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize( GameObject parent, CasinoInfo info )
	{
		_parent				= parent;
		_info				= info;
		int childNum		= PartyManager._maxPartySetNum;			// 編成画面キャラ数
		_enableFlick		= false;
		_flickStartPos		= Vector2.zero;
		
		//現在ゲーム一覧存在しませんが、新しいゲームが追加された時に備えてリストでいきます
		_casinoGameTypeList.Add( GameType.HighAndLow );
		_listMax++;
		_casinoGameTypeList.Add( GameType.CasinoRace );
		_listMax++;

		//矢印表示チェック
		if ( _listMax > 1 )
		{
			for ( int i = 0; i < _arrows.Length; i++ )
			{
				_arrows[i].cachedGameObject.SetActive( true );
			}
		}
		else
		{
			for ( int i = 0; i < _arrows.Length; i++ )
			{
				_arrows[i].cachedGameObject.SetActive( false );
			}
		}

		//前回のリスト位置
		_curListIdx = PlayerPrefs.GetInt( "CasinoCurrentSelect" );
		if ( _curListIdx >= _listMax ) _curListIdx = 0;
		// Each index shifts the grid one cell width to the left; ListAnimation snaps back to this
		// same formula after every slide.
		_grid.transform.localPosition = new Vector3( -_grid.cellWidth * _curListIdx, 120.0f, 0.0f );

		for ( int i = 0; i < _listMax; i++ )
		{
			setWindowData( i );
		}

		SetTitle();
	}

	public bool IsExitBtnActive()
	{
		return this.gameObject.activeSelf;
	}

	public void setClearEffect( bool flag )
	{
		_isClearEffect = flag;
	}
	private void CasinoList_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos )
	{
		RaycastHit hit = UICamera.lastHit;
		if ( hit.collider == null )
		{
			//タップした所にアイコンが無い。
			_enableFlick = false;
			return;
		}

		// Only colliders carrying the "CasinoSelectItem" prefix, which setWindowData gives each
		// card, can start a flick.
		string[] splitTitle = hit.collider.name.Split( '_' );
		if ( hit.collider == null || ( splitTitle[0] != null && splitTitle[0] != "CasinoSelectItem" ) )
		{
			//タップした対象がアイコン以外、フリック操作無効
			_enableFlick = false;
			return;
		}

		if ( _casinoGameList[_curListIdx] == null || !_casinoGameList[_curListIdx].IsButtonEnabled() )
		{
			//中央に無いアイコンは無効
			_enableFlick = false;
			return;
		}

		_enableFlick = true;						//フリック操作受付け
		_flickStartPos = fingerPos;					//フリックスタート座標でドラッグ開始地点保存
	}

	private void CasinoList_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		if ( !_enableFlick ) return;									//フリック操作有効ならば
		// The distance is measured from the drag start, and _enableFlick is cleared after a flick,
		// so one drag moves at most one card.
		float xDis = fingerPos.x - _flickStartPos.x;					//ドラッグ開始地点からの移動量算出


		//リストの端
		if ( _curListIdx <= 0 && (int)xDis > 0 ) return;					//左端から右移動不可

		if ( _curListIdx >= _listMax - 1 && (int)xDis <= 0 ) return;				//右端から左移動不可

		// Example: a drag from x 200 to x 185 gives an xDis of -15, which is past the 10
		// threshold, so FlickList(-15) moves to the next card.
		if ( Mathf.Abs( xDis ) > 10.0f )									//一定の移動幅超えたらリスト処理
		{
			FlickList( (int)xDis, true );									//リスト左右移動
			_enableFlick = false;                                           //フリック操作受付終了
		}
	}

	/// <summary>
	/// リストのスライド処理
	/// </summary>
	/// <param name="direction"></param>
	/// <param name="isPlaySE"></param>
	public void FlickList( int direction, bool isPlaySE )
	{
		if ( isFixed == false ) return;											//リスト動作中はFlickListが呼ばれても処理実行しない

		if ( isPlaySE )  SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// Because _targetTrans is 0 whenever isFixed is true, both branches leave it at plus or
		// minus one cell width.
		if ( direction > 0 )															//左へFlick（ポジティブ）
		{
			_targetTrans = _grid.cellWidth;												//ターゲットは左へ
			_lateTrans = _grid.cellWidth;												//現在のスライド量は「ターゲット - 現在値」

			_curListIdx--;
			if ( _curListIdx <= 0 ) _curListIdx = 0;

		}
		else                                              								//右へFlick（ネガティブ）
		{
			_targetTrans -= _grid.cellWidth;												//ターゲットは右へ
			_lateTrans = _grid.cellWidth;												//現在のスライド量は「ターゲット - 現在値」

			_curListIdx++;
			if ( _curListIdx > _listMax ) _curListIdx = _listMax;
		}

		// A card is current when its game type's integer equals the new index, which relies on the
		// cards being created in CasinoGame order.
		for ( int i = 0 ; i < _casinoGameList.Count ; i++ )
		{
			if ( (int)_casinoGameList[i].GetGameType() == _curListIdx )
			{
				_casinoGameList[i].SetCurrent( true );
			}
			else
			{
				_casinoGameList[i].SetCurrent( false );
			}
		}
	}

	private void ListAnimation()
	{
		if ( isPanelEnable )
		{
			// Example with a cellWidth of 600 and a deltaTime of 0.016: each step is 96, so
			// _lateTrans runs 600, 504 … 24. At 24 the check fails and the snap below covers the
			// rest, taking about 0.1 s in all.
			float slideTrans = _targetTrans * Time.deltaTime / _slideTime;					//スライドアニメーションの移動量設定
			bool isList = false;															//リスト処理継続判定用

			// The comparisons and _lateTrans use the step truncated to an int, while the grid
			// moves by the untruncated value.
			if ( _targetTrans > 0 && _lateTrans > (int)slideTrans ) isList = true;			//処理継続判定（左）
			else if ( _targetTrans < 0 && _lateTrans > (int)( slideTrans * -1 ) ) isList = true;		//処理継続判定（右）

			if ( isList )																	//処理継続？
			{
				isFixed = false;

				float aniTime = Time.deltaTime;												//リスト移動制御用時刻変数登録
				float fixedTime = Time.fixedDeltaTime;

				if ( _targetTrans >= 0 )													//左へ移動
				{
					_lateTrans -= (int)slideTrans;											//左移動ターゲット確定
					Vector3 temp = _grid.transform.localPosition;							//コンテンツポジション渡して
					temp.x += slideTrans;													//スライド量加算
					_grid.transform.localPosition = temp;									//コンテンツポジションに戻す
				}
				else																		//右へ移動
				{
					_lateTrans += (int)slideTrans;											//右移動ターゲット確定
					Vector3 temp = _grid.transform.localPosition;							//コンテンツポジション渡して
					temp.x += slideTrans;													//スライド量加算
					_grid.transform.localPosition = temp;									//コンテンツポジションに戻す
				}



			}
			else if ( isFixed == false )													//触られてるとき動かない
			{
				_targetTrans = 0;															//ターゲット用リセット
				_lateTrans = 0;																//スライド用リセット
				isFixed = true;																//リスト固定用フラグ

				SetTitle();																	//リスト座標矯正

				_grid.transform.localPosition = new Vector3( -_grid.cellWidth * _curListIdx, 120.0f, 0.0f );
			}
		}
	}

	/// <summary>
	/// ゲーム名更新
	/// </summary>
	private void SetTitle()
	{
		// HighAndLow is used when no card matches the index; ComingSoon leaves the label as it
		// was.
		CasinoGame gameType =  CasinoGame.HighAndLow;
		for ( int i = 0; i < _casinoGameList.Count; i++ )
		{
			if ( (int)_casinoGameList[i].GetGameType() == _curListIdx )
			{
				gameType = _casinoGameList[i].GetGameType();
				break;
			}
		}

		switch( gameType )
		{
			case CasinoGame.HighAndLow:
				_gameName.text = "ハイ＆ロー";
				break;
			case CasinoGame.CasinoRace:
				_gameName.text = "カジノレース";
				break;
			default:
				break;

		}

	}

	/// <summary>
	/// Runs every frame and overrides the arrow visibility chosen in Initialize.
	/// </summary>
	private void UpdateArrow()
	{
		if ( _curListIdx <= 0 )
		{
			_arrows[(int)ArrowButton.Left].cachedGameObject.SetActive( false );
			_arrows[(int)ArrowButton.Right].cachedGameObject.SetActive( true );
		}
		else if ( _curListIdx >= _listMax - 1 )
		{
			_arrows[(int)ArrowButton.Left].cachedGameObject.SetActive( true );
			_arrows[(int)ArrowButton.Right].cachedGameObject.SetActive( false );
		}
		else
		{
			_arrows[(int)ArrowButton.Left].cachedGameObject.SetActive( true );
			_arrows[(int)ArrowButton.Right].cachedGameObject.SetActive( true );
		}

	}

	public void BringIn()
	{
		_tween.Play( true );
	}

	public void Dismiss()
	{
		// Input is switched off before the hide tween, and any open rules dialog is closed.
		SetButtonEnable( false );
		SetPanelEnable( false );

		if ( _webDialog != null )
		{
			_webDialog.Dismiss(true);
			_webDialog = null;
		}

		_tween.Play( false );
	}

	public void setWindowData( int index )
	{
		GameObject obj = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/CasinoRoulette/CasinoSelectItem") as GameObject);
		obj.name = "CasinoSelectItem_" + index;
		CasinoSelectItem item = obj.GetComponent<CasinoSelectItem>();

		bool isReady = true;
		CasinoGame type = CasinoGame.HighAndLow;
		if ( _casinoGameTypeList[index] == GameType.HighAndLow )
		{
			type = CasinoGame.HighAndLow;
			// A closed game still gets a card, shown with its not-ready label; unknown types
			// become ComingSoon with isReady left true.
			isReady = DataManager.casino._CasinoHighAndLowData.IsOpen();
		}
		else if ( _casinoGameTypeList[index] == GameType.CasinoRace )
		{
			type = CasinoGame.CasinoRace;
			isReady = DataManager.casino._CasinoRaceData.IsOpen();
		}
		else
		{
			type = CasinoGame.ComingSoon;
		}

		item.InitData( this.gameObject, type, isReady );

		if ( index == _curListIdx ) item.SetCurrent( true );

		if ( !_casinoGameList.Contains( item ) )
		{
			_casinoGameList.Add( item );
		}
	}

	/// <summary>
	/// 右矢印タップ
	/// </summary>
	public void TapRight()
	{
		// Only the sign matters to FlickList: a negative value goes to the next card.
		FlickList( -10, true );
	}

	/// <summary>
	/// 左矢印タップ
	/// </summary>
	public void TapLeft()
	{
		FlickList( 10, true );
	}

	public bool IsFixed()
	{
		return isFixed;
	}

	void TweenEventReceiver()
	{
		//表示中なら
		if ( _tween.direction == AnimationOrTween.Direction.Forward )
		{

		}
		else
		{
			// Runs when the tween direction is not forward, as after Dismiss plays it backward.
			// The destroyed panel then compares equal to null in PanelCasinoMenu, so its next
			// SelectGame builds a new one.
			DestroyObject( this.gameObject );
		}
	}

	/// <summary>
	/// 移動
	/// </summary>
	void OK()
	{
		// Also reached when the current card's OnTapIcon sends "OK". isPanelEnable stays false
		// afterward, so later taps are ignored.
		if (!isPanelEnable || ( _info != null && _info.IsInfoOpen() ) ) return;

		isPanelEnable = false;
		SetButtonEnable( false );

		CasinoGame selGame =  CasinoGame.HighAndLow;
		for ( int i = 0; i < _casinoGameList.Count; i++ )
		{
			if ( (int)_casinoGameList[i].GetGameType() == _curListIdx )
			{
				selGame = _casinoGameList[i].GetGameType();
				break;
			}
		}

	    SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
	    // Saved under the key that Initialize reads, so the list reopens on this game.
	    PlayerPrefs.SetInt( "CasinoCurrentSelect", _curListIdx );


		_parent.SendMessage("Casino", selGame);
	}

	void Back()
	{
		if ( _info != null && _info != null && _info.IsInfoOpen() ) return;

		isPanelEnable = false;
		SetButtonEnable( false );

		Dismiss();
	}

	void Info()
	{
		// Refuses to open a second rules page, a page for ComingSoon, a page while the Rule button
		// is disabled, or a page while another info panel is open.
		if ( _isInfoOpen || !_buttons[(int)ButtonType.Rule].isEnabled || _casinoGameList[_curListIdx].GetGameType() == CasinoGame.ComingSoon || (_info != null && _info.IsInfoOpen()) ) return;
		if ( !isPanelEnable ) return;

		isPanelEnable = false;
		SetButtonEnable( false );

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		_isInfoOpen = true;
		GameObject obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		obj.name = "Panel_Web";
		_webDialog = obj.GetComponent<PanelWebDialog>();
		
		string title = string.Empty;
		string url = string.Empty;
		// The server time in milliseconds makes the URL differ on each open.
		string timeQuerry = ( "?v=" + DataManager.getServerTimeMsec().ToString() );
		// タイプ別URL
		switch( _casinoGameList[_curListIdx].GetGameType() )
		{
		case CasinoGame.HighAndLow:
			url = "/help/about_high_and_low_rule.html" + timeQuerry;
			break;
		case CasinoGame.CasinoRace:
			url = "/help/about_doll_race_rule.html" + timeQuerry;
			break;
		default:
			{
				break;
			}
		}
		
		// The callback undoes the lock taken above. The this == null check relies on Unity
		// treating a destroyed component as null.
		_webDialog.SetWebViewDialog( ( bool sel ) =>
         {
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if ( this == null )  return;
			if ( _webDialog == null )  return;
			
			_webDialog.Dismiss( true );
			_webDialog = null;
			isPanelEnable = true;
			SetButtonEnable( true );
			_isInfoOpen = false;
         }, title, DataManager.accessor.getWebURL2( url ) );

	}

	/// <summary>
	/// 矢印タップ
	/// </summary>
	/// <param name="obj"></param>
	void OnTapArrow( GameObject obj )
	{
		if ( isFixed == false ) return;
		int dir = 1;
		// Scroll_R goes to the next card, like TapRight; any other object goes to the previous
		// one.
		if ( obj.name == "Scroll_R" ) dir = -1;	//左にタップなら右へ移動
			
		FlickList( dir, true );
	}

	public void SetPanelEnable( bool flag )
	{
		isPanelEnable = flag;
	}

	public void SetButtonEnable( bool flag )
	{
		// ComingSoon forces every button and the card collider off, whatever flag is passed.
		if ( _casinoGameList[_curListIdx].GetGameType() == CasinoGame.ComingSoon )
		{
			//検査フリック中ゲーム一覧選択内ボタン動作を停止する処理
			//これを止めないと検査フリックを行った時にOKボタン、現状表示しか出来ないボタンが動作する
			for ( int i = 0; i < _buttons.Length; i++ )
			{
				_buttons[i].isEnabled = false;
			}
			_casinoGameList[_curListIdx].SetActiveButton( false );
		}
		else
		{
			for ( int i = 0; i < _buttons.Length; i++ )
			{
				_buttons[i].isEnabled = flag;
			}
			_casinoGameList[_curListIdx].SetActiveButton( flag );
		}
	}

}
