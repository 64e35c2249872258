/*
 * Plays the post-battle win result screen as a frame-driven state machine. SetResult stores the
 * earnings, decides whether the experience and gold part runs, and enters the first state. After
 * that, Update calls the Exec method for the current _state each frame, and a finger tap calls the
 * matching Skip method, which zeroes timers or jumps animations to their end. Each Init method
 * sets up visuals and counters and then switches _state, so the steps chain from character
 * experience through logo, level-ups, friend request, user experience, bonuses, gold, treasure
 * boxes and treasure gold until Done. The gold fields carry values from one step to the next.
 */
using UnityEngine;

using Ionic.Zip;

/// <summary>
/// 勝利演出画面Root.
/// </summary>
public class PanelResultWin : MonoBehaviour
{
	public GameObject _nullWinPlate;			//!< 勝利ロゴのプレート.
	public GameObject _nullHelperPlate;			//!< 助っ人表示のプレート.
	public GameObject _nullResultPlate;			//!< リザルトロゴのプレート.
	public GameObject[] _nullResultPanel;		//!< リザルトパネル.
	public GameObject _nullExpToNext;			//!< 次のレベルまでの経験値表示.
	public GameObject _nullHelperItem;			//!< 助っ人情報アイテムの親.
	public GameObject _nullHelperWindow;		//!< フレンド申請の土台Prefabの場所
	public GameObject _nullInfoRankExp;			//!< ﾕｰｻﾞｰ経験値追加演出のNull
	public GameObject _nullInfoCharaExp;		//!< キャラ経験値追加演出のNull

	public UILabel _experience;					//!< exp
	public UILabel _expToNext;					//!< Next Exp
	public UILabel _getGold;					//!< GetGold
	public UILabel _currentGold;				//!< CurrentGold
	public UILabel _treasureGold;				//!< TreasureCurrentGold
	public UIFilledSprite _gageSprite;			//!< ｹﾞｰｼﾞ

	public Animation _LogoAnimation;			//!< WIN/LOSEのﾛｺﾞAnimation
	public GameObject[] _bonusObjectOn;			//!< 初めてボーナス
	public GameObject[] _bonusObjectOff;		//!< 初めてボーナス
	public UISprite[] _bonusTitle;				//!< ボーナス画像
	public UITweener[] _bonusTweener;			//!< ボーナスTween
	public UILabel _bonusUpText;				//!< +% UP
	public GameObject _bonusUpObject;			//!< +% UP Object
	public Transform _helperRing;				//!< 助っ人のリング
	
	/// <summary>
	/// Source of every value shown; SetResult assigns it, and most steps read it without a null
	/// check, so SetResult must come first.
	/// </summary>
	private daBattleEarning      _battleEarnings;

	/// <summary>
	/// Set in SetResult; after the friend-request step, false goes straight to the treasure step
	/// and true goes to the result logo and gold count.
	/// </summary>
	private bool          _enableResultSeq = false;			//!< 演出が走るか
	/// <summary>
	/// When false, no gold is counted in the user step, and the treasure step ends at Done without
	/// showing boxes.
	/// </summary>
	private bool          _bOpenTresure;					//!< 宝箱演出を行うか
	
	/// <summary>
	/// States run roughly in this order, though several are skipped depending on the data. Max is
	/// the idle value set in Awake, and neither Update nor the tap handler has a case for Max or
	/// Done, so nothing runs in those.
	/// </summary>
	private enum ResultDispState
	{
		Init,
		WinLogo,
		ExpChara,
		LvUpChara,
		ReqFriendPre,
		ReqFriend,
		ResultLogo,
		ExpUser,
		BonusUser,
		GoldUser,
		LvUpUser,
		OpenTreasure,
		GoldTreasure,
		Done,

		Max,
	};
	/// <summary>
	/// Selects both the per-frame Exec method in Update and the Skip method used on tap.
	/// </summary>
	private ResultDispState _state;								//!< 現在の状態.
	/// <summary>
	/// Countdown in seconds, set by Init or Skip methods and decreased by Time.deltaTime in the
	/// Exec methods.
	/// </summary>
	private float               _counter = 0f;					//!< 時間管理.

	/// <summary>
	/// Sub-step within BonusUser only, 0 to 6.
	/// </summary>
	private int      _step         = 0;						//!< 状態の段階.
	private bool     _isTimeUp     = false;					//!< 時間切.

	/// <summary>
	/// Experience stored as level plus fraction, so the integer part is the level and the
	/// fractional part is the gauge fill.
	/// </summary>
	private float    _curExpRate   = 0f;
	private float    _tgtExpRate   = 0f;
	/// <summary>
	/// Rate per second chosen so the gauge reaches the target in about one second.
	/// </summary>
	private float    _expAddSpeed  = 0f;

	/// <summary>
	/// _curGold is the displayed total, _tgtGold the value it counts toward, and _addGold the
	/// displayed gain; all three are shared by the user-gold and treasure steps.
	/// </summary>
	private int      _curGold      = 0;
	private int      _tgtGold      = 0;
	private int      _addGold      = 0;
	private int      _bonus_cnt    = 0;						//!< ボーナス取得数
	private float    _goldAddSpeed = 0f;

	/// <summary>
	/// While true, ExecReqFriendPre waits before opening the friend dialog.
	/// </summary>
	private bool     _pauseReqFriend = false;					//!< フレンド申請一時停止フラグ.

	/// <summary>
	/// Background tint and helper highlight tint passed to GroundManager.SetColorMode during the
	/// friend request.
	/// </summary>
	private Color    _bgColor   = new Color(0.2f, 0.2f, 0.2f, 1f);
	private Color    _charaColor= new Color(0.4f, 0.4f, 0.4f, 1f);
	
	/// <summary>
	/// Index of the next entry in _battleEarnings.chara to check for a level-up.
	/// </summary>
	private int 								   _lvUpCharaCnt	= 0;		//!< キャラクタレベルアップチェック用カウンタ
	/// <summary>
	/// Non-null while a character level-up panel is on screen; ExecLvUpChara waits for it to
	/// finish.
	/// </summary>
	private PanelLvUpChara						   _lvUpChara		= null;		//!< キャラクタレベルアップチェック用.

	private PanelCommonDialog                      _cmnDialog   = null;		//!< 共通ダイアログ.
	private HelperInfoItem                         _helperItem  = null;		//!< 助っ人情報アイテム.

	private PanelLvUpUser        _lvUpUser;					//!< ユーザーレベルアップウインドウオブジェクト
	private ItemTreasureBox[]    _treasure = null;			//!< 宝箱.

	private bool IsEnableRankExpBonus
	{
		// True only for a comeback or newcomer bonus with a positive rank_exp in the navigation
		// data; it controls the rank-experience info display.
		get { return _battleEarnings != null && (_battleEarnings.is_comeback_exp_up || _battleEarnings.is_newcomer_exp_up) &&
				HasExpBonusData && DataManager.navigation.data.exp_bonus.rank_exp > 0; }
	}

	private bool IsEnableCharaExpBonus
	{
		get { return _battleEarnings != null && (_battleEarnings.is_comeback_exp_up || _battleEarnings.is_newcomer_exp_up) &&
				HasExpBonusData && DataManager.navigation.data.exp_bonus.chara_exp > 0; }
	}

	private bool HasExpBonusData
	{
		// Null guard on the navigation chain, used by both bonus checks before they read
		// exp_bonus.
		get { return (DataManager.navigation != null && DataManager.navigation.data != null && DataManager.navigation.data.exp_bonus != null); }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		// Hides all plates until their step turns them on; _state becomes Max so Update ignores
		// this component until SetResult.
		_nullWinPlate.SetActive( false );
		_nullHelperPlate.SetActive( false );
		_nullResultPlate.SetActive( false );
		_nullResultPanel[0].SetActive( false );
		_nullResultPanel[1].SetActive( false );
		_nullInfoCharaExp.SetActive( false );
		_nullInfoRankExp.SetActive( false );

		_state          = ResultDispState.Max;
		_counter        = 0.0f;
		_bonus_cnt      = 0;
		_pauseReqFriend = false;
	}

	void OnEnable()
	{
		// The tap subscription follows the component's enabled state; removal with a new delegate
		// works because C# delegates compare by target and method.
		FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler(OnFingerTap);
	}

	void OnDisable()
	{
		FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler(OnFingerTap);
	}

	void OnDestroy()
	{
		// Drops the earnings reference when the panel is destroyed.
		_battleEarnings = null;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		// ReqFriendPre and ReqFriend only run while a friend request is shown; the Max and Done
		// states have no case here.
		switch( _state )
		{
			case ResultDispState.Init:			ExecInit();				break;
			case ResultDispState.WinLogo:		ExecWinLogo();			break;
			case ResultDispState.ExpChara:			ExecExpChara();			break;
			case ResultDispState.LvUpChara:			ExecLvUpChara();		break;
			case ResultDispState.ReqFriend:		ExecReqFriend();		break;
			case ResultDispState.ReqFriendPre:	ExecReqFriendPre();		break;
			case ResultDispState.ResultLogo:	ExecResultLogo();		break;
			case ResultDispState.ExpUser:		ExecExpUser();			break;
			case ResultDispState.BonusUser:		ExecBonusUser();		break;
			case ResultDispState.GoldUser:		ExecGoldUser();			break;
			case ResultDispState.LvUpUser:		ExecLvUpUser();			break;
			case ResultDispState.OpenTreasure:	ExecOpenTreasure();		break;
			case ResultDispState.GoldTreasure:	ExecGoldTreasure();		break;
		}
	}

	/// <summary>
	/// 指が触れた時.
	/// </summary>
	/// <param name="fingerIndex">Finger index.</param>
	/// <param name="fingerPos">Finger position.</param>
	void OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{
		// ReqFriendPre, ReqFriend and LvUpUser have no skip, so a tap does nothing while the
		// dialog or the user level-up panel is up.
		switch( _state )
		{
			case ResultDispState.Init:			SkipInit();				break;
			case ResultDispState.WinLogo:		SkipWinLogo();			break;
			case ResultDispState.ExpChara:			SkipExpChara();			break;
			case ResultDispState.LvUpChara:			SkipLvUpChara();		break;
			case ResultDispState.ResultLogo:	SkipResultLogo();		break;
			case ResultDispState.ExpUser:		SkipExpUser();			break;
			case ResultDispState.BonusUser:		SkipBonusUser();		break;
			case ResultDispState.GoldUser:		SkipGoldUser();			break;
			case ResultDispState.OpenTreasure:	SkipOpenTreasure();		break;
			case ResultDispState.GoldTreasure:	SkipGoldTreasure();		break;
		}
	}

	/// <summary>
	/// 助っ人のリング更新
	/// </summary>
	private void UpdateHelperRing()
	{
		// Places the ring one unit above the helper's body in world space, projects that point
		// into GUI space, and flattens z so the ring stays on the UI plane.
		Vector3 pos = BattleManager.Get().FindHelper().BodyTransform.position;
		pos.y += 1f;
		
		Vector3 posToGui = CameraManager.Get().GetPositionWorldToGui(pos);
		posToGui.z = 0f;
		
		_helperRing.transform.position = posToGui;
	}

	/// <summary>
	/// 演出初期化初期化.
	/// </summary>
	private void InitInit()
	{
		// Resets the ground colour. After that, a time-up result jumps straight to the friend
		// request, zero character experience starts at the win logo, and otherwise the character
		// experience step starts after a one-second wait.
		GroundManager.Get().SetColorMode( GroundManager.eBgColorMode.Normal, _bgColor, Color.white, 0f, null );

		if( _isTimeUp == true )
		{
			InitReqFriendPre();
		}
		else if( _battleEarnings.chara_exp <= 0 ){
			InitWinLogo();
		} else {
			_state   = ResultDispState.Init;
			_counter = 1.0f;
		}
	}
	/// <summary>
	/// 演出初期化更新.
	/// </summary>
	private void ExecInit()
	{
		// Counts down the one-second wait set in InitInit.
		_counter -= Time.deltaTime;
		
		if( _counter <= 0f )
		{
			InitExpChara();
		}
	}
	private void SkipInit()
	{
		// Zeroing the counter and then running Exec makes the tap advance within the same frame.
		_counter = 0f;
		ExecInit();
	}

	/// <summary>
	/// Applies the earned character experience through PlayerManager and plays the growth sound for
	/// 1.5 seconds.
	/// </summary>
	private void InitExpChara()
	{
		// 経験値の反映.
		PlayerManager.Get().SetExperience( _battleEarnings );

		_state   = ResultDispState.ExpChara;
		_counter = 1.5f;	// 時間が長いので増やす.
		SoundManager.GetSePlayer().PlaySE( "SE_GROWUP_01" );

		// 経験値ボーナスの表示
		if (IsEnableCharaExpBonus) {
			_nullInfoCharaExp.SetActive( true );
		}
	}

	private void ExecExpChara()
	{
		_counter -= Time.deltaTime;
		
		if( _counter <= 0f )
		{
			// Closes a common dialog if one exists before the logo step.
			if( _cmnDialog != null )
			{
				_cmnDialog.Dismiss();
			}
			
			InitWinLogo();

		}
	}
	private void SkipExpChara()
	{
		_counter = 0f;
		ExecExpChara();
	}

	/// <summary>
	/// ロゴ表示演出
	/// </summary>
	private void InitWinLogo()
	{
		_nullWinPlate.SetActive( true );
		_LogoAnimation.Play( "Result_LogoWin_In" );

		_state   = ResultDispState.WinLogo;
		_counter = 2.5f;	// 時間長いので増やす
	}
	private void ExecWinLogo()
	{
		_counter -= Time.deltaTime;

		// Waits for both the logo clip to stop and the 2.5 second timer to run out.
		if( !_LogoAnimation.isPlaying && _counter <= 0f )
		{
			// The level-up check only runs when characters gained experience; otherwise it goes to
			// the friend-request decision.
			if (_battleEarnings.chara_exp > 0)
			{
				InitLvUpChara();	// キャラクタ経験値表示の次にLvアップ演出
			}
			else
			{
				InitReqFriendPre();
			}
		}
	}
	
	private void SkipWinLogo()
	{
		// Sets the clip to its last frame and samples it, so the final pose shows at once;
		// ExecWinLogo then moves on once the animation is no longer playing.
		AnimationState state = _LogoAnimation[ "Result_LogoWin_In" ];
		state.time = state.length;
		_LogoAnimation.Sample();
		_counter = 0f;
		ExecWinLogo();
	}

	/// <summary>
	/// キャラクタレベルアップ演出
	/// </summary>
	private void InitLvUpChara()
	{
		// Hides the character bonus info and plays the logo's exit clip before the per-character
		// checks begin.
		if (IsEnableCharaExpBonus) {
			_nullInfoCharaExp.SetActive( false );
		}
		_nullWinPlate.SetActive( true );
		_LogoAnimation.Play( "Result_LogoWin_Out" );
		
		_state   = ResultDispState.LvUpChara;
		_counter = 2f;	// 時間長いので増やす
		_lvUpCharaCnt = 0; // カウンタ初期化
	}

	/// <summary>
	/// Handles at most one character per frame and waits on each spawned panel. For example, with
	/// three characters where only the second levelled: frame 1 checks index 0 and sets the count
	/// to 1; frame 2 spawns a panel for index 1 and sets the count to 2; once that panel reports
	/// done it is destroyed; the next frame checks index 2; the frame after that finds the count is
	/// 3 and moves to the friend request.
	/// </summary>
	private void ExecLvUpChara()
	{
		// 勝利演出アニメ中は何もしない
		if( _LogoAnimation.isPlaying )
		{

		} else {
			// ポインタにレベルアップウィンドウが入っていたら次のキャラを検査する
			if (_lvUpChara == null)
			{
				// まだ演出するキャラはいるかカウント

				if (_battleEarnings.chara != null && _battleEarnings.chara.Length > _lvUpCharaCnt)
				{
					// プレイヤーのレベルアップをチェックする
					var chara = _battleEarnings.chara[_lvUpCharaCnt];

					// Entries missing prev or now data are passed over but still counted.
					if (chara != null && chara.prev != null && chara.now != null )					
					{
						// レベルアップしてるかMaxLvが上昇してる場合は演出
						if( chara.prev.lv != chara.now.lv ||
							chara.prev.maxlv != chara.now.maxlv )
						{
							// A panel is created only when the level or the maximum level changed.
							GameObject obj = NGUITools.AddChild( gameObject, Resources.Load("2D/Prefab/Common/Panel_LvUpChara") as GameObject);
							_lvUpChara = obj.GetComponent<PanelLvUpChara>();

							_lvUpChara.SetLevelUpInfo( _battleEarnings.chara[ _lvUpCharaCnt ] );

						}
					}
					// Advances even when no panel was spawned, so every entry is checked once.
					_lvUpCharaCnt++;
				} else {
					// 表示するキャラいない
					InitReqFriendPre();
				}
			} else {
				// レベルアップ演出終了？
				if (_lvUpChara.IsDone())
				{
					// 終了してるのでオブジェクトを破壊
					Destroy( _lvUpChara.gameObject );
					// Clearing the reference lets the next frame check the next character.
					_lvUpChara = null;
				}
			}
		}
	}

	private void SkipLvUpChara()
	{
		// Only the exit clip can be skipped; an open level-up panel is left to finish on its own.
		if( _LogoAnimation.isPlaying )
		{
			AnimationState state = _LogoAnimation[ "Result_LogoWin_Out" ];
			state.time = state.length;
			_LogoAnimation.Sample();
		}
	}
	
	private void InitReqFriendPre()
	{
		if (IsEnableCharaExpBonus) {
			_nullInfoCharaExp.SetActive( false );
		}
		// Every path out of the character steps passes here, so the win plate is hidden before the
		// friend request or the next step.
		_nullWinPlate.SetActive( false );

		// フレンド申請可能か判定する
		if (DataManager.battle.selectedHelper != null &&
		    DataManager.battle.selectedHelper.isFriend == false &&
		    DataManager.battle.selectedHelper.isStudent == false &&
		    DataManager.battle.selectedHelper.isTeacher == false &&
		    DataManager.user.player.friendCnt < DataManager.user.player.friendMax &&
		    !BattleManager.Get().isNPCBattle) {

			// Pauses an active recording that has not been cancelled.
			if (DataManager.record.isStarted == true && DataManager.record.isCanceled == false) {
				DataManager.record.getRecWrapper().Pause();
				_pauseReqFriend = true;
			}

			_nullHelperPlate.SetActive( true );
			
			GameObject obj = NGUITools.AddChild( _nullHelperItem, Resources.Load( "2D/Prefab/Map/HelperInfoItem" ) as GameObject );
			_helperItem = obj.GetComponent<HelperInfoItem>();
			
			_helperItem.InitHelperItem( gameObject, DataManager.battle.selectedHelper, true );
			
			GroundManager.Get().SetColorMode( GroundManager.eBgColorMode.Normal, _bgColor, _charaColor, 0.0f, BattleManager.Get().FindHelper() );

			// The wait flag is then taken from BattleManager; ExecReqFriendPre holds until
			// SetStartReqFriend clears it or the recorder reports it is paused.
			_pauseReqFriend = BattleManager.Get().IsWaitReqFriend();
			_state   = ResultDispState.ReqFriendPre;
		} else if( !_enableResultSeq ) {
			InitOpenTreasure();
		} else {
			InitResultLogo();
		}	
	}

	private void ExecReqFriendPre()
	{
		// A paused recorder also releases the wait.
		if( DataManager.record.getRecWrapper().isPause() )
		{
			_pauseReqFriend = false;
		}
		
		if( _pauseReqFriend == false )
		{
			InitReqFriend();
		}

		// Keeps the ring over the helper every frame while waiting.
		UpdateHelperRing();
	}

	private void InitReqFriend()
	{
		GameObject obj = NGUITools.AddChild( _nullHelperWindow, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject);
		_cmnDialog = obj.GetComponent<PanelCommonDialog>();
		
		// The dialog gets this object and the method name OnReqFriend; OnReqFriend compares its
		// message with the OK label set just below.
		_cmnDialog.SetCommonDialog( gameObject, "OnReqFriend", PanelCommonDialog.TitleType.TextOnly,
		                            "助っ人してくれたプレイヤーと\nフレンドになろう！",
		                            "フレンドになるといいこといっぱい！\n"+"フレンド申請しますか？", true, true );
		
		_cmnDialog.SetOKButtonTxt( "はい" );
		_cmnDialog.SetCancelButtonTxt( "いいえ" );
		
		// Turns off the dialog's own background fade; the ground colour mode already dims the
		// scene.
		_cmnDialog.EnableFadeBG( false );
		

		_state = ResultDispState.ReqFriend;
	}
	/// <summary>
	/// Stays here with no timer or skip; only the dialog's OnReqFriend callback leaves this state.
	/// </summary>
	private void ExecReqFriend()	{

		UpdateHelperRing();
	}

	private void OnReqFriend( string msg )
	{
		// The friend offer is sent without waiting for the reply; its callback only hides the
		// progress icon, and the sequence moves on at once.
		if( msg == "はい" )
		{
			// フレンド申請履歴を送る
			SequenceManager.ShowProgressIconNonBlock(true);
			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

			DataManager.accessor.friendOfferAfterBattle( ( r ) =>
			                                            {
				SequenceManager.ShowProgressIconNonBlock(false);
			}, DataManager.battle.selectedHelper.uid );

		} else {
			// 申請しない
			SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		}
		
		_cmnDialog.Dismiss();
		// Removes the helper card and restores normal character colour before the next step.
		Destroy( _helperItem.cachedGameObject );

		GroundManager.Get().SetColorMode( GroundManager.eBgColorMode.Normal, _bgColor, Color.white, 0f, BattleManager.Get().FindHelper()  );

		// Both branches resume a paused recording; they differ only in the next step.
		if( !_enableResultSeq )
		{
			// Record再開
			if (DataManager.record.getRecWrapper().isPause()) {
				DataManager.record.getRecWrapper().ResumeRecording();
			}
			
			// 次の演出シーケンス
			InitOpenTreasure();
		} else {

			// Record再開
			if (DataManager.record.getRecWrapper().isPause()) {
				DataManager.record.getRecWrapper().ResumeRecording();
			}
			
			// 次の演出シーケンス
			InitResultLogo();
		}
	}


	/// <summary>
	/// ロゴ表示.
	/// </summary>
	private void InitResultLogo()
	{
		// Hides the helper plate and shows the result plate, whose Animation this step then waits
		// on.
		_nullHelperPlate.SetActive( false );
		_nullResultPlate.SetActive( true );
		
		_state   = ResultDispState.ResultLogo;
	}

	/// <summary>
	/// ロゴ表示更新.
	/// </summary>
	private void ExecResultLogo()
	{
		// No timer here; the step ends once the plate's animation stops playing.
		if( !_nullResultPlate.GetComponent<UnityEngine.Animation>().isPlaying ) {
			InitExpUser();
		}
	}

	/// <summary>
	/// 演出をスキップ.
	/// </summary>
	private void SkipResultLogo()
	{
		Animation anim = _nullResultPlate.GetComponent<UnityEngine.Animation>();
		// Jumps the result logo clip to its end so the next check can go straight on to the user
		// experience step.
		AnimationState state = anim[ "Result_LogoResult00" ];
		state.time = state.length;
		anim.Sample();
		_counter = 0f;
		ExecResultLogo();
	}

	/// <summary>
	/// ユーザー経験値演出
	/// </summary>
	private void InitExpUser()
	{
		_nullResultPanel[0].SetActive( true );
		_bonusUpObject.SetActive(false);
		_nullExpToNext.SetActive( false );

		_state          = ResultDispState.ExpUser;
		_counter        = 0.5f;

		// Example: prevLv 5 with prevExpRate 0.25 gives 5.25; nowLv 6 with nowExpRate 0.5 gives
		// 6.5. The speed is then 1.25 per second, and the gauge starts at fill 0.25.
		_curExpRate     = _battleEarnings.prevExpRate + _battleEarnings.prevLv;		// ついでに整数部取り出し
		_tgtExpRate     = _battleEarnings.nowExpRate  + _battleEarnings.nowLv;		// ついでに整数部取り出し
		_expAddSpeed    = ( _tgtExpRate - _curExpRate ) / 1f;

		_experience.text = "獲得経験値　+" + _battleEarnings.exp;
		_gageSprite.fillAmount = ( _curExpRate - (int)_curExpRate );

		if( _curExpRate < _tgtExpRate )
		{
			SoundManager.GetSePlayer().PlaySE( "SE_EXP_UP", 1f, true );
		}

		// A negative expToNext means the level cap, shown as MAX.
		if( _battleEarnings.expToNext < 0 )
		{
			_expToNext.text = "[FFFF00]MAX[-]";
		} else {
			_expToNext.text = "あと " + string.Format( "{0,5}", _battleEarnings.expToNext );
		}

		// ゴールド初期化
		_curGold        = _battleEarnings.prevMoney;
		// Example: prevMoney 1000, nowMoney 1500 and bonus_gold 100 give 1400. One treasure entry
		// of type item, id 10 and val 200 lowers that to 1200, so _addGold is 200. bonus_gold is
		// added later, in bonus step 3.
		_tgtGold        = _battleEarnings.nowMoney - _battleEarnings.bonus_gold;				// 報酬のゴールドは除外
		// 宝箱で手に入れたゴールドも除外
		if (_battleEarnings.treasure != null && _bOpenTresure) {
			for (int i = 0; i < _battleEarnings.treasure.Length; i++) {
				if (_battleEarnings.treasure [i].type == TreasureKind.item &&
				    _battleEarnings.treasure [i].id == 10) {
					_tgtGold -= _battleEarnings.treasure [i].val;
				}
			}
		}

		// Without treasure opening, the target equals the start, so the gain shown is zero.
		if (!_bOpenTresure) {
			_tgtGold = _curGold;
		}

		_addGold        = _tgtGold - _curGold;

		_getGold.text    = "獲得ゴールド　+" + _addGold.ToString( "#,0" ) + "G";
		_currentGold.text= _curGold.ToString( "#,0" ) + "G";

		// ユーザー経験値関連のRank増加演出の表示
		if (IsEnableRankExpBonus) {
			_nullInfoRankExp.SetActive( true );
		}
	}
	private void ExecExpUser()
	{
		// Fills the gauge by the per-second speed; the fill uses only the fractional part, so
		// passing a whole level wraps it back to the start.
		if( _curExpRate < _tgtExpRate )
		{
			float deltaTime  = Time.deltaTime;
			float addExp     = _expAddSpeed * deltaTime;
			float prevExpRate= _curExpRate;
			_curExpRate += addExp;

			// Also ends when a frame has time but the step is too small to change the float, so
			// the loop cannot stall short of the target.
			if( _curExpRate >= _tgtExpRate || ( Mathf.Abs( deltaTime ) > Mathf.Epsilon && ( Mathf.Abs( addExp ) < Mathf.Epsilon || prevExpRate == _curExpRate ) ) )	// Smartphone native対応
			{
				_curExpRate = _tgtExpRate;
				_counter = 1f;

				SoundManager.GetSePlayer().Stop( "SE_EXP_UP" );
			}
			
			_gageSprite.fillAmount = ( _curExpRate - (int)_curExpRate );
		}
		else
		{
			// After the gauge is full, shows the next-level text and waits one second before the
			// bonus step.
			_nullExpToNext.SetActive( true );
			
			_counter -= Time.deltaTime;

			if( _counter <= 0.0f )
			{
				InitBonusUser();
			}
		}
	}
	private void SkipExpUser()
	{
		// The first tap completes the gauge and the second one ends the one-second wait.
		if( _curExpRate < _tgtExpRate )
		{
			_curExpRate = _tgtExpRate;
			_counter = 1f;

			SoundManager.GetSePlayer().Stop( "SE_EXP_UP" );

			_gageSprite.fillAmount = ( _curExpRate - (int)_curExpRate );
		}
		else
		{
			_counter = 0f;
		}
	}

	/// <summary>
	/// 初勝利ボーナス演出初期化.
	/// </summary>
	private void InitBonusUser()
	{
		// The bonus step runs _step from 0 with no wait.
		_state = ResultDispState.BonusUser;
		_counter = 0f;
		_step = 0;
	}
	/// <summary>
	/// 初勝利ボーナス演出更新.
	/// </summary>
	private void ExecBonusUser()
	{
		// A positive counter is a pause between sub-steps; each sub-step sets it before moving on.
		if( _counter > 0f )
		{
			_counter -= Time.deltaTime;
		} else {
			switch( _step )
			{
			// Steps 0 to 2 light or grey out each of the three bonus rows in turn and count the
			// lit ones for the percentage.
			case 0:								// 初回
				if( _battleEarnings.bonus.t == true ) {
					_bonusObjectOn[0].SetActive( true );
					_bonusObjectOff[0].SetActive( false );
					_bonusTitle[0].color = Color.white;
					_bonusTweener[0].enabled = true;
					SoundManager.GetSePlayer().PlaySE( "SE_RESULT_BONUS" );
					_bonus_cnt++;
				} else {
					_bonusObjectOn[0].SetActive( false );
					_bonusObjectOff[0].SetActive( true );
					_bonusTitle[0].color = Color.gray;
				}
				
				_counter = 0.3f;
				_step++;
				break;
				
			case 1:								// デイリー
				if( _battleEarnings.bonus.d == true ) {
					_bonusObjectOn[1].SetActive( true );
					_bonusObjectOff[1].SetActive( false );
					_bonusTitle[1].color = Color.white;
					_bonusTweener[1].enabled = true;
					SoundManager.GetSePlayer().PlaySE( "SE_RESULT_BONUS" );
					_bonus_cnt++;
				} else {
					_bonusObjectOn[1].SetActive( false );
					_bonusObjectOff[1].SetActive( true );
					_bonusTitle[1].color = Color.gray;
				}
				
				_counter = 0.3f;
				_step++;
				break;
				
			case 2:								// フレンド
				if( _battleEarnings.bonus.s == true ) {
					_bonusObjectOn[2].SetActive( true );
					_bonusObjectOff[2].SetActive( false );
					_bonusTitle[2].color = Color.white;
					_bonusTweener[2].enabled = true;
					SoundManager.GetSePlayer().PlaySE( "SE_RESULT_BONUS" );
					_bonus_cnt++;
				} else {
					_bonusObjectOn[2].SetActive( false );
					_bonusObjectOff[2].SetActive( true );
					_bonusTitle[2].color = Color.gray;
				}
				
				_counter = 0.5f;
				_step++;
				break;
				
			case 3:								// ボーナスの計算
				_tgtGold += _battleEarnings.bonus_gold;
				// Speed chosen so the bonus gold counts up in about one second.
				_goldAddSpeed = _battleEarnings.bonus_gold / 1.0f ;
				
				// The percent banner and count-up run only when there is bonus gold and a gain
				// above zero; otherwise it jumps to step 6.
				if( _battleEarnings.bonus_gold > 0 && _addGold > 0 )
				{
					// Example: one bonus gives 30, two give 60, and three give 90 + 10 = 100.
					int bonusParcent = (30 * _bonus_cnt) + (_bonus_cnt == 3 ? 10 : 0);
					_bonusUpText.text = bonusParcent.ToString()+"%UP!";
					_bonusUpObject.SetActive(true);
					SoundManager.GetSePlayer().PlaySE( "SE_RESULT_BONUS_PERCENT" );
					_counter = 0.5f;
					_step++;
				}
				else
				{
					_counter = 0;
					_step = 6;
				}
				
				
				break;
			case 4:
				// Starts the looping count sound one frame before the counting begins.
				SoundManager.GetSePlayer().PlaySE( "SE_MONEY_COUNT", 1f, true );
				_step++;

				break;
			case 5:
				// Adds at least 1 per frame so a low speed or a short frame still finishes.
				_addGold += Mathf.Max( 1, (int)( _goldAddSpeed * Time.deltaTime ) );

				// Caps the shown gain at the full difference, which now includes the bonus.
				if( _addGold >= _tgtGold - _curGold )
				{
					_addGold = _tgtGold - _curGold;

					SoundManager.GetSePlayer().Stop( "SE_MONEY_COUNT" );
					
					_counter = 1f;
					_step++;
				}
				_getGold.text    = "獲得ゴールド　+" + _addGold.ToString( "#,0" ) + "G";
				
				break;
				
			case 6:
				
				// Speed chosen so the current total counts up to the target in about one second.
				_goldAddSpeed = ( _tgtGold - _curGold ) / 1.0f;
				
				InitGoldUser();
				break;
			}
		}
	}
	/// <summary>
	/// 演出をスキップ.
	/// </summary>
	private void SkipBonusUser()
	{
		_counter = 0f;

		// During the count, a tap jumps the gain to its final value; the next step-5 frame then
		// stops the sound and advances.
		if( _step == 5 && _addGold < _tgtGold - _curGold )
		{
			_addGold = _tgtGold - _curGold;
		}
	}

	/// <summary>
	/// ユーザー・ゴールド演出.
	/// </summary>
	private void InitGoldUser()
	{
		// The counter is only used after the count-up reaches the target.
		_state = ResultDispState.GoldUser;
		_counter = 1f;
		
		if( _curGold < _tgtGold )
		{
			SoundManager.GetSePlayer().PlaySE( "SE_MONEY_COUNT", 1f, true );
		}
	}
	
	/// <summary>
	/// ユーザー・ゴールド演出.
	/// </summary>
	private void ExecGoldUser()
	{
		if( _curGold < _tgtGold )
		{
			// Adds at least 1 per frame, as in the bonus count.
			_curGold += Mathf.Max( 1, (int)( _goldAddSpeed * Time.deltaTime ) );

			if( _curGold >= _tgtGold )
			{
				_curGold = _tgtGold;
				_counter = 1f;

				SoundManager.GetSePlayer().Stop( "SE_MONEY_COUNT" );
			}

			_currentGold.text= _curGold.ToString( "#,0" ) + "G";
		} else {
			_counter -= Time.deltaTime;
			
			if( _counter <= 0f )
			{
				InitLvUpUser();
			}
		}
	}
	/// <summary>
	/// 演出をスキップ.
	/// </summary>
	private void SkipGoldUser()
	{
		if( _curGold < _tgtGold )
		{
			_curGold = _tgtGold;
			_counter = 1f;
			
			SoundManager.GetSePlayer().Stop( "SE_MONEY_COUNT" );

			_currentGold.text= _curGold.ToString( "#,0" ) + "G";
		}
		else
		{
			_counter = 0;			
		}
	}

	/// <summary>
	/// ユーザーレベルアップ演出
	/// </summary>
	private void InitLvUpUser()
	{
		// The level-up panel shows only when the user level changed; otherwise it goes straight to
		// the treasure step.
		if( _battleEarnings.prevLv != _battleEarnings.nowLv )
		{
			_nullResultPlate.SetActive( false );
			_nullResultPanel[0].SetActive( false );
			
			if (IsEnableRankExpBonus) {
				_nullInfoRankExp.SetActive( false );
			}
			
			_state = ResultDispState.LvUpUser;

			GameObject obj = NGUITools.AddChild( gameObject, Resources.Load("2D/Prefab/Common/Panel_LvUpUser") as GameObject);
			_lvUpUser = obj.GetComponent<PanelLvUpUser>();

			_lvUpUser.SetLevelUpInfo(_battleEarnings);
		}
		else
		{
			InitOpenTreasure();
		}
	}

	private void ExecLvUpUser()
	{
		// Waits for the panel to report done, then destroys it and goes on.
		if (_lvUpUser.IsDone()) {
			Destroy (_lvUpUser.gameObject);
			_lvUpUser = null;
			InitOpenTreasure ();
		}
	}

	/// <summary>
	/// 宝箱開封.
	/// </summary>
	private void InitOpenTreasure()
	{
		// Runs on every path into the treasure step or Done, after the experience displays are
		// finished.
		PlayerManager.Get().ClearExperience();
		
		// Boxes show only when there is treasure and opening was requested; otherwise the sequence
		// ends.
		if( _battleEarnings.treasure != null && _battleEarnings.treasure.Length > 0 && _bOpenTresure)
		{
			// 宝箱の表示.
			_state = ResultDispState.OpenTreasure;
			
			_nullResultPlate.SetActive( false );
			_nullHelperPlate.SetActive( false );
			_nullResultPanel[0].SetActive( false );
			_nullResultPanel[1].SetActive( true );

			if (IsEnableRankExpBonus) {
				_nullInfoRankExp.SetActive( false );
			}

			// Starts from the final money, subtracts the val of each entry with id 10, and later
			// counts back up to nowMoney.
			_curGold        = _battleEarnings.nowMoney;
			_tgtGold        = _curGold;
			
			int cnt = _battleEarnings.treasure.Length;
			// Example: 3 boxes use spacing 280 and centre 280, giving x = -280, 0 and 280; 5 boxes
			// use spacing 250 at scale 0.8, giving x = -500 to 500.
			float offset = ( cnt < 4 ? 280f : 250f );
			
			float centerPos = ( cnt - 1 ) * 0.5f * offset;
			Vector3 scale = ( cnt < 4 ? Vector3.one : new Vector3( 0.8f, 0.8f, 0.8f ) );
			
			_treasure = new ItemTreasureBox[ cnt ];
			for( int i = 0; i < cnt; ++i )
			{
				ItemDetail detail = _battleEarnings.treasure[i];
				
				GameObject obj = NGUITools.AddChild( gameObject, Resources.Load("2D/Prefab/Common/Panel_TreasureBox") as GameObject);
				Transform tran = obj.transform;
				tran.localPosition = new Vector3( offset * i - centerPos, 70f, -10f );
				tran.localScale = scale;
				_treasure[ i ] = obj.GetComponent<ItemTreasureBox>();
				// Entries of kind gold are not allowed as box contents.
				DebugUtils.Assert( detail.type != TreasureKind.gold, "ドロップアイテムとしてGOLDは使えません" );
				_treasure[ i ].Initialize( detail );
				if( detail.id == 10 )
				{
					_curGold -= detail.val;
				}	
				// Staggers the box animations by 0.15 seconds each.
				_treasure[ i ].StartAnimation( 0.15f * i );
			}
			
			_treasureGold.text = _curGold.ToString( "#,0" ) + "G";
			
			_goldAddSpeed = ( _tgtGold - _curGold ) / 1f;
			_counter = 1f;
		} else {
			// 終わる
			_state = ResultDispState.Done;
		}
	}

	private void ExecOpenTreasure()
	{
		// 宝箱が全開か
		bool isAllEnd = true;
		// Every box must finish its animation before the one-second countdown starts.
		for( int i = 0; i < _treasure.Length; ++i )
		{
			if( !_treasure[ i ].IsAnimationEnd() ) 
			{
				isAllEnd = false;
			}
		}

		if( isAllEnd )
		{
			_counter -= Time.deltaTime;
			
			if( _counter <= 0f )
			{
				// Destroys all boxes before the treasure gold count.
				for( int i = 0; i < _treasure.Length; ++i )
				{ 
					Destroy( _treasure[ i ].gameObject );
					_treasure[ i ] = null;
				}
				InitGoldTreasure();
			}
		}
	}

	/// <summary>
	/// 演出スキップ（宝箱）
	/// </summary>
	private void SkipOpenTreasure()
	{
		// 宝箱演出なしの時は何もしない
		if (!_bOpenTresure)
			return;

		// On tap, finishes only the boxes still animating.
		for( int i = 0; i < _treasure.Length; ++i )
		{
			if( !_treasure[ i ].IsAnimationEnd() ) 
			{
				_treasure[ i ].SkipAnimation();
			}
		}
	}

	/// <summary>
	/// 宝箱ゴールド演出
	/// </summary>
	private void InitGoldTreasure()
	{
		// Sounds only when there is gold to count.
		_state = ResultDispState.GoldTreasure;
		_counter = 1f;
		
		if( _curGold < _tgtGold )
		{
			SoundManager.GetSePlayer().PlaySE( "SE_MONEY_COUNT", 1f, true );
		}
	}
	
	/// <summary>
	/// 宝箱ゴールド演出
	/// </summary>
	private void ExecGoldTreasure()
	{
		if( _curGold < _tgtGold )
		{
			// Adds at least 1 per frame, as in the other gold counts.
			_curGold += Mathf.Max( 1, (int)( _goldAddSpeed * Time.deltaTime ) );
			
			if( _curGold >= _tgtGold )
			{
				_curGold = _tgtGold;
				_counter = 1f;
				
				SoundManager.GetSePlayer().Stop( "SE_MONEY_COUNT" );
			}
			
			_treasureGold.text = _curGold.ToString( "#,0" ) + "G";
		} else {
			_counter -= Time.deltaTime;
			
			if( _counter <= 0f )
			{
				// Done is what IsDone reports to the caller.
				_state = ResultDispState.Done;
			}
		}
	}
	private void SkipGoldTreasure()
	{
		if( _curGold < _tgtGold )
		{
			_curGold = _tgtGold;
			_counter = 1f;
			
			SoundManager.GetSePlayer().Stop( "SE_MONEY_COUNT" );
			
			_treasureGold.text = _curGold.ToString( "#,0" ) + "G";
		}
		else
		{
			_counter = 0;			
		}
	}

	/// <summary>
	/// Entry point. It must be called once before anything runs, and it starts the first state
	/// right away.
	/// </summary>
	public void SetResult( daBattleEarning earning, bool timeup, bool bOpenTresure )
	{
		_battleEarnings = earning;
		_bOpenTresure   = bOpenTresure;
		_isTimeUp = timeup;

		// gold の総獲得数を計算
		int diffGold = _battleEarnings.nowMoney - _battleEarnings.prevMoney;
		// 宝箱で手に入れたゴールドを除く
		if (_battleEarnings.treasure != null && _bOpenTresure) {
			// The total gain leaves out entries of type item with id 10 when treasure opening is
			// requested.
			for (int i = 0; i < _battleEarnings.treasure.Length; i++) {
				if (_battleEarnings.treasure [i].type == TreasureKind.item &&
					_battleEarnings.treasure [i].id == 10) {
					diffGold -= _battleEarnings.treasure [i].val;
				}
			}
		}

		// Uzu
		BattleMode battleMode = DataManager.battle.getBattleMode();
		if( battleMode == BattleMode.Uzu )
		{
			UzuResultInfo uzuInfo = DataManager.Uzu._uzuResultInfo;
			if( uzuInfo != null && uzuInfo.uzu_result != null )
			{
				UzuBattleResultData uzuResult = uzuInfo.uzu_result;
				// In Uzu battles, the reward total for item id 10 from the result info is
				// subtracted as well.
				int itemGoldNum = uzuResult.GetRewardTotalNum( TreasureKind.item, 10 );

				diffGold -= itemGoldNum;
			}
		}

		// Example: exp 0 with diffGold 50 still turns the sequence on; exp 0 with diffGold 0
		// leaves it off.
		if( _battleEarnings.exp > 0 || diffGold > 0 )
		{
			_enableResultSeq = true;
		}

		// Without treasure opening the sequence is always off, whatever was gained.
		if( bOpenTresure == false )
		{
			_enableResultSeq = false;
		}
		
		InitInit();
	}
	
	/// <summary>
	/// 完了したかどうかを取得.
	/// </summary>
	/// <returns>完了したかどうか.</returns>
	public bool IsDone()
	{
		// Polled by the owner to learn when the presentation has finished.
		return _state == ResultDispState.Done;
	}

	/// <summary>
	/// フレンド申請を開始する.
	/// </summary>
	public void SetStartReqFriend()
	{
		// Releases the wait in ReqFriendPre so the friend dialog opens on the next frame.
		_pauseReqFriend = false;
	}
}
