/*
 * Drives the total-war menu panel. Start reads the cached event data and the server time, then
 * picks the message panel, AP gauge, AP info block and request count to show. It also starts
 * texture loading, and the banner's completion reveals the reward hint. Update calls UpdateTime,
 * which about once a second ends the screen if the event closed, resets the counters when the day
 * differs from the one stored in PlayerPrefs, refreshes the remaining request time and switches to
 * the closed message near midnight. Taps share the _isDecide flag and lead into Accept, while
 * _panelCommon holds whichever dialog is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PanelTotalWarMenu : MonoBehaviour
{
	/// <summary>
	/// Values index _nullMessageContent in SetMessageStatus, so that array must hold the message
	/// objects in the order Disable, Enable, Ring, End.
	/// </summary>
	private enum MessageStatus
	{
		Disable,
		Enable,
		Ring,
		End,
	};

	/// <summary>
	/// Values index _nullAPInfo; Start and UpdateDate toggle only the first three entries.
	/// </summary>
	private enum APType
	{
		RestO_StockX	= 0,
		RestO_StockO	= 1,
		RestX_StockO	= 2,
		RestX_StockX	= 3,
	};

	private enum RewardStatus
	{
		Continious		= 0,
		ContiniousDone	= 1,
		Etc				= 2,
	};

	/// <summary>
	/// PlayerPrefs key for the last seen day, stored as year*10000+month*100+day; ShowChangeDate
	/// and UpdateTime compare today against it.
	/// </summary>
	public static string  _playerPrefs  = "MenuTotalWarExpered";
    /// <summary>
    /// PlayerPrefs key for the event ID saved with that day, so the day-change notice appears only
    /// while the same event is running.
    /// </summary>
    public static string  _playerPrefs2 = "MenuTotalWarID";
	public GameObject	_nullReward;
	public GameObject[]	_nullRewardText;
	public GameObject	_nullTotalWarPrize;
	public GameObject	_nullTotalWarTargetInfo;
	public GameObject	_nullCommonDialog;
	public GameObject	_nullMessage;
	public GameObject	_nullInfoIcon;
	public UILabel		_labelText;
	public UILabel		_labelTextDisable;
	public InheritTweenAlpha _inheritTweenAlpha;
	public UILabel		_labelTime;	
	public GameObject[]	_nullMessageContent;
	public UILabel[]	_labelLimitTime;
	public GameObject	_nullAPInfoRoot;
	public GameObject[]	_nullAPInfo;
	public UIFilledSprite[]	_spriteAP;
	public UILabel[]	_labelAP;
	public UILabel[]	_labelStockNum;

	/// <summary>
	/// Set by UpdateDate after the counters are reset, which stops UpdateTime from resetting them
	/// again while this panel lives.
	/// </summary>
	private bool 		_expire;
	private int			_lastUpdate;
	private MessageStatus _status;
	private PanelCommonDialog _panelCommon;
	private bool 		_isDecide;
	private bool 		_isInfoOpen;
	/// <summary>
	/// Keeps the event-ended error window to a single opening even though UpdateTime keeps running
	/// every second.
	/// </summary>
	private bool 		_close;
	/// <summary>
	/// Pending day-change notice; Update shows it through the parent once no common dialog is open.
	/// </summary>
	private bool		_showChangeDate;

	/// <summary>
	/// Seconds accumulated toward the next once-per-second pass of UpdateTime.
	/// </summary>
	private float _counter;
	private float _counterInfoIcon;

	// アセットバンドル
	enum AssetBundleType
	{
		Banner,
		Max
	}
	/// <summary>
	/// Entry 0 is overwritten with the configured banner image in Start; indexes line up with
	/// _assetBundlePath and _AssetBundleTexture.
	/// </summary>
	string[] _assetBundleName = {
		"field_board",
		"special_reward_icon",
	};
	string[] _assetBundlePath = {
		"Bundle/Banner",
		"Bundle/TotalWar",
	};

	public UITexture[] _AssetBundleTexture;
	private bool _assetBundleReady = false;

	private PanelTotalWar _parent = null;
	public PanelTotalWar Parent{ set{_parent = value;} get{return _parent;} }

	// initialize.
	public void Initialize()
	{
		// Reparents the message object under the parent's tweener so it animates with the parent;
		// since it no longer sits under this object, OnDestroy destroys it explicitly.
		_nullMessage.transform.parent = _parent._tweener.cachedTransform;
	}

	// Use this for initialization
	void Start()
	{
		_panelCommon = null;
		_isInfoOpen = false;

		_expire = false;
		_close = false;
		_showChangeDate = false;
		int expireTime  = DataManager.totalwar.data.expired_at;
		int currentTime = DataManager.getServerTime();
		// Seconds left until the request expires; negative once expired, while an expireTime of 0
		// is treated as no request.
		int limitTime   = expireTime - currentTime;

		// The reset runs before the counters are read below, so an expired request makes every
		// later branch see zero requests, no pending request and no ring.
		if( expireTime > 0 && limitTime < 0 )
		{
			UpdateDate();
		}

		int  request_cnt   = DataManager.totalwar.data.request_cnt;
		bool ring_enabled  = DataManager.totalwar.data.ring_enabled;
		bool pending	  = DataManager.totalwar.data.pending;
		bool reward_earned = DataManager.totalwar.data.reward_earned;
		int continue_num   = DataManager.gameinfo.totalWar.event_days;
		int ring_num	  = DataManager.gameinfo.totalWar.token_cnt_per_request;
		int nextAPBorder   = DataManager.totalwar.data.next_border_ap;
        int usingAP        = DataManager.totalwar.data.consumed_ap;
		int stockNum	  = DataManager.totalwar.data.remain_request_cnt;


		// See SetAP for the fallback used when the border is zero or less.
		SetAP( usingAP, nextAPBorder );

		// アセットバンドルファイルリストのセット
		_assetBundleName[0] = DataManager.gameinfo.totalWar.banner_image;

		// 報酬表示は一度消しておく
		for( int i = 0; i < _nullRewardText.Length; ++i )
		{
			_nullRewardText[i].gameObject.SetActive(false);
		}
		_nullReward.gameObject.SetActive(false);

		_inheritTweenAlpha.SetEnabled(false);

		// 受注中で期限内
		if( ( request_cnt > 0 || pending ) && limitTime > 0 )
		{
			SetMessageStatus( MessageStatus.Enable );
		}
		// 営業時間外
		else if( IsClose() )
		{
			SetMessageStatus( MessageStatus.End );
		}
		// フォーチュンリング使用を促す
		else if(ring_enabled && limitTime > 0)
		{
			SetMessageStatus( MessageStatus.Ring );
			_parent.ShowTips(PanelTotalWar.TipsType.Ring);
		}
		else
		{
			SetMessageStatus( MessageStatus.Disable );
		}
		// The start of the closed period comes from close_interval; 15 gives the label
		// 23:45～23:59.
		_labelTime.text = GetCloseTimeString() + "～23:59";

		_isDecide = false;
		// Starting well above one second makes the first UpdateTime calls run their checks at
		// once, one pass per frame until the counter drains below one.
		_counter = 10f;

		// 日付が変更されましたメッセージ
		ShowChangeDate();

		// 時間を見て状態を変える
		UpdateTime();


		// 情報ボタンは一度閉じておく
		_nullInfoIcon.SetActive( false );
		_counterInfoIcon = 0.0f;


		// SetReward and the fade-in wait until the banner texture has loaded.
		RequestAssetBundle();

		// 行動ポイント消費
		// 初回ログインはデータが初期化されているのでこの情報が正しくない場合
		if( DataManager.totalwar.data == null || DataManager.totalwar.data.totalwar_id == -1 || DataManager.totalwar.data.is_first_time )
		{
			_nullAPInfoRoot.SetActive( true );
			_nullAPInfo[ (int)APType.RestO_StockX ].SetActive(true);
			_nullAPInfo[ (int)APType.RestO_StockO ].SetActive(false);
			_nullAPInfo[ (int)APType.RestX_StockO ].SetActive(false);
		}
		else
		{
			// 複数ある場合もしくは１つ以上ストックがある場合は、継続
			if( request_cnt > 0 || pending && limitTime > 0  )
			{
				// && binds tighter than || in the condition above, so any open request selects
				// this branch and pending counts only before expiry; with no stock the
				// RestX_StockO entry shows, otherwise RestO_StockO.
				if( stockNum == 0 )
				{
					_nullAPInfoRoot.SetActive( true );
					_nullAPInfo[ (int)APType.RestO_StockX ].SetActive(false);
					_nullAPInfo[ (int)APType.RestO_StockO ].SetActive(false);
					_nullAPInfo[ (int)APType.RestX_StockO ].SetActive(true);
				}
				else
				{
					_nullAPInfoRoot.SetActive( true );
					_nullAPInfo[ (int)APType.RestO_StockX ].SetActive(false);
					_nullAPInfo[ (int)APType.RestO_StockO ].SetActive(true);
					_nullAPInfo[ (int)APType.RestX_StockO ].SetActive(false);
				}
			}
			// ストックが０個で、切り替わった場合は非表示
			else if( stockNum == 0 && limitTime > 0 )
			{
				// Reached with no open request, no stock and an unexpired request: the whole AP
				// info block is hidden.
				_nullAPInfoRoot.SetActive( false );
				_nullAPInfo[ (int)APType.RestO_StockX ].SetActive(false);
				_nullAPInfo[ (int)APType.RestO_StockO ].SetActive(false);
				_nullAPInfo[ (int)APType.RestX_StockO ].SetActive(false);
			}
			// その他（ストックが１個以上切り替わった場合表示）
			else 
			{
                _nullAPInfoRoot.SetActive( true );
				_nullAPInfo[ (int)APType.RestO_StockX ].SetActive(true);
				_nullAPInfo[ (int)APType.RestO_StockO ].SetActive(false);
				_nullAPInfo[ (int)APType.RestX_StockO ].SetActive(false);
			}
		}

		for( int i = 0; i < _labelStockNum.Length; ++i )
		{
			// Counts open requests plus one for a pending ring request; 2 requests with
			// ring_enabled and pending shows 3.
			_labelStockNum[i].text = "発生中依頼：" + (request_cnt + (ring_enabled && pending ? 1 : 0) );
		}
	}
	
    // Update is called once per frame
	void Update () 
	{
		
		// 定期的に時間を更新
		UpdateTime();

		// ダイアログが無ければ日付が変更されたメッセージを出す
		if( _showChangeDate && !_parent.isCommonDialog() )
		{
			// Cleared right after showing, so the notice appears once per detected day change.
			_parent.ShowChangeDate();
			_showChangeDate = false;
		}
	}

	private void ShowChangeDate()
	{
		int currentTime = DataManager.getServerTime();
		DateTime currentDT = DataManager.getDateTime( currentTime );

		// Packs the date into one comparable integer: year Y, month 3, day 5 gives Y*10000+305.
		int date = ( currentDT.Year * 10000 ) + ( currentDT.Month * 100 ) + ( currentDT.Day );
		// A missing key reads as 0, so the first run always counts as a new day.
		int lastDate = PlayerPrefs.GetInt( _playerPrefs );

	
		if( date != lastDate )
		{
            int gameinfoID = DataManager.gameinfo.totalWar.totalwar_id;
            int totalwarID = PlayerPrefs.GetInt(_playerPrefs2);

            // 総力戦のIDが違ったら日付変更メッセージを出さない
            if (DataManager.totalwar.data != null)
            {
                // When the stored ID differs, as on a first run or under a new event, the day is
                // recorded silently without the notice.
                if (gameinfoID == totalwarID)
                {
                    _showChangeDate = true;
                }
            }
            // Both values are saved whether or not the notice is shown, so this branch fires once
            // per day and per event.
            PlayerPrefs.SetInt(_playerPrefs, date);
			PlayerPrefs.SetInt(_playerPrefs2, gameinfoID);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Resets the cached request, ring and AP counters to start-of-day values and sets _expire;
	/// callers refresh the labels afterwards.
	/// </summary>
	private void UpdateDate()
	{
		// ０時になっていたらクエストの結果を変更
		DataManager.totalwar.data.request_cnt = 0;
		DataManager.totalwar.data.pending     = false;
		DataManager.totalwar.data.ring_enabled  = false;

		int newAP = 0;
		DataManager.totalwar.data.consumed_ap    = newAP;
		// After a reset the next border is the rest border, the same value SetAP falls back to for
		// returning players.
		DataManager.totalwar.data.next_border_ap = DataManager.gameinfo.totalWar.rest_border_ap;

		int continuousStatus = DataManager.totalwar.data.GetContinuousStatus();
		
		// 一応変更しておく
		_nullAPInfoRoot.SetActive( true );
		// Shows the RestO_StockX entry, the one Start picks for the default case.
		_nullAPInfo[ (int)APType.RestO_StockX ].SetActive(true);
		_nullAPInfo[ (int)APType.RestO_StockO ].SetActive(false);
		_nullAPInfo[ (int)APType.RestX_StockO ].SetActive(false);

		_expire = true;
	}

	/// <summary>
	/// Labels show the AP left before the border and the sprites fill by the consumed share,
	/// clamped to 0..1; nowAP 30 and maxAP 100 give 70 and 0.3.
	/// </summary>
	private void SetAP( int nowAP, int maxAP )
	{
		if( maxAP > 0 )
		{
			for( int i = 0; i < _labelAP.Length; ++i)
			{
				_labelAP[i].text = string.Empty + ( maxAP - nowAP );
			}

			for( int i = 0; i < _spriteAP.Length; ++i)
			{
				_spriteAP[i].fillAmount = Mathf.Max( 0.0f, Mathf.Min( 1.0f, (float)nowAP/(float)maxAP ));
			}
		}
		else
		{
			// A border of zero or less is replaced by the first-time border for new players and by
			// the rest border otherwise, and the division below uses that value.
			if( DataManager.totalwar.data == null || DataManager.totalwar.data.totalwar_id == -1 || DataManager.totalwar.data.is_first_time  )
			{
				maxAP = DataManager.gameinfo.totalWar.first_border_ap;
			}
			else
			{
				maxAP = DataManager.gameinfo.totalWar.rest_border_ap;
			}
			for( int i = 0; i < _labelAP.Length; ++i)
			{
				_labelAP[i].text = string.Empty + ( maxAP - nowAP );
			}

			for( int i = 0; i < _spriteAP.Length; ++i)
			{
				_spriteAP[i].fillAmount = Mathf.Max( 0.0f, Mathf.Min( 1.0f, (float)nowAP/(float)maxAP ));
			}
		}
	}

	private void SetMessageStatus( MessageStatus status )
	{
		// _lastUpdate is the server time that ChangeDay compares against.
		_status = status;
		_lastUpdate = DataManager.getServerTime();
		for( int i = 0; i < _nullMessageContent.Length; ++i )
		{
			_nullMessageContent[i].SetActive(false);
		}
		_nullMessageContent[ (int)status ].SetActive(true);
	}

	private void UpdateTime()
	{
		_counter += Time.deltaTime;
		// Runs once per frame at most and drains one second per pass, so a long frame is caught up
		// over the following frames rather than skipped.
		if( _counter > 1.0f )
		{
			_counter -= 1.0f;

			// 止める
			if( !DataManager.gameinfo.totalWar.isOpen() )
			{
				if( !_close )
				{
					if( _panelCommon != null )
					{
						_panelCommon.Dismiss( true );
						_panelCommon = null;
					}
					
					string message = "イベントは終了しました。";
					SequenceManager.SetErrorWindow((res)=>
					{
						// The callback may run after this panel was destroyed; Unity's overloaded
						// null check on this catches that case.
						DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
						if( this == null )
						{
							return;
						}
						SeqMap._currentMapType = SeqMap.MapType.Area;
						SequenceManager.ChangeSequence("Map");
					}, message , "OK", null);
					
					_close = true;
				}
			}
			else
			{
				// 0時を越えている
				// 総力戦イベントは0時が境で発生する
				int currentTime = DataManager.getServerTime();
				DateTime currentDT = DataManager.getDateTime( currentTime );

				int date = ( currentDT.Year * 10000 ) + ( currentDT.Month * 100 ) + ( currentDT.Day );
				int lastDate = PlayerPrefs.GetInt( _playerPrefs );

				// 日付が違う
				// 有効期限切れで更新済みの場合は処理しない
				if( date != lastDate && !_expire )
				{
					UpdateDate();

					// ０時以降はメッセージ１つ固定になる
					SetMessageStatus( MessageStatus.Disable );

					// Reads the border and AP that UpdateDate just reset, so the gauge shows a
					// fresh day.
					int nextAPBorder = DataManager.totalwar.data.next_border_ap;
					int usingAP      = DataManager.totalwar.data.consumed_ap;
					SetAP( usingAP, nextAPBorder );

					SetReward();
					
					// ０時に消えてしまう状態にする
					if( _panelCommon != null )
					{
						_panelCommon.Dismiss( true );
						_panelCommon = null;
					}
	
					ShowChangeDate();
				}

				int expireTime = DataManager.totalwar.data.expired_at;
				int limitTime = expireTime - currentTime;
				
				// 依頼の残り時間を表示する
				if( expireTime > 0 && limitTime >= 0 )
				{
					int second = limitTime % 60;
					int minute = ( limitTime / 60 ) % 60;
					int hour   = ( limitTime / 60 / 60 ) % 60;

					DateTime dt = DataManager.getDateTime( expireTime );

					for( int i = 0; i < _labelLimitTime.Length; ++i )
					{
						_labelLimitTime[i].text = "依頼有効時間　あと" + string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second );
					}
				}
				

				// 営業時間外になったら、メッセージを変更する
				if( IsClose() )
				{
					// Disable and Ring close any open ring dialog and switch to End; Enable and
					// End are left as they are.
					switch( _status )
					{
						case MessageStatus.Disable:							
						case MessageStatus.Ring:
							if( _panelCommon != null )
							{
								_panelCommon.Dismiss(true);
								_panelCommon = null;
							}
							SetMessageStatus( MessageStatus.End );
						break;
						
						case MessageStatus.Enable:
						case MessageStatus.End:
						break;
					}
				}
			}
		}
	}

	// 日付が変わっているかチェック
	private bool ChangeDay()
	{
		// Returns true when the server date differs from the day of the last SetMessageStatus
		// call.
		int currentTime = DataManager.getServerTime();
		
		DateTime currentDT = DataManager.getDateTime( currentTime );
		DateTime lastDT = DataManager.getDateTime( _lastUpdate );
		
		if( currentDT.Year != lastDT.Year
		   || currentDT.Month != lastDT.Month
		   || currentDT.Day != lastDT.Day )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Builds the HH:MM start of the closed period by subtracting close_interval minutes from
	/// midnight; 15 gives 23*3600+45*60 seconds, printed as 23:45.
	/// </summary>
	private string GetCloseTimeString()
	{
		// 終了前からゲームも止まる
		// 　終了時間はオペレーターさんが設定
		int INTERVAL_CLOSE_TIME = DataManager.gameinfo.totalWar.close_interval;

		// 閉まる時間計算
		int closeHour = 23 ;
		int closeMinute = 60 - INTERVAL_CLOSE_TIME ;
		int closeSecond = 0 ;

		int currentSeconds = (closeHour * 60 * 60) + (closeMinute * 60) + closeSecond ;
		int s = currentSeconds % 60;
		int m = ( currentSeconds / 60 ) % 60;
		int h = ( currentSeconds / 60 / 60 ) % 60;
		
		return string.Format("{0:D2}:{1:D2}", h, m );
	}

	// 設定時間を越えているか
	private bool IsClose()
	{
		// 終了前からゲームも止まる
		// 　終了時間はオペレーターさんが設定
		int INTERVAL_CLOSE_TIME = DataManager.gameinfo.totalWar.close_interval;

		// 閉まる時間計算
		int currentTime = DataManager.getServerTime();
		
		DateTime currentDT = DataManager.getDateTime( currentTime );
		// 23時59分59秒で０に行かない
		int closeHour = 23 - currentDT.Hour;
		int closeMinute = 59 - currentDT.Minute;
		int closeSecond = 59 - currentDT.Second;
		
		// Counts the seconds left until 23:59:59 and reports closed once they fall below
		// close_interval minutes minus one; with 30, 23:30:00 leaves 1799 and is open, while
		// 23:30:01 leaves 1798 and is closed.
		int currentSeconds = (closeHour * 60 * 60) + (closeMinute * 60) + closeSecond ;
		int s = currentSeconds % 60;
		int m = ( currentSeconds / 60 ) % 60;
		int h = ( currentSeconds / 60 / 60 ) % 60;
		
		if( currentSeconds < INTERVAL_CLOSE_TIME * 60 - 1 )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Queues a high-priority texture load for each bundle and hides its texture until
	/// LoadAssetBundle assigns it; the coroutine is started by name so OnDestroy can stop it by the
	/// same name.
	/// </summary>
	void RequestAssetBundle()
	{
		_assetBundleReady = false;
		for(int i=0;i<_assetBundleName.Length;i++)
		{
			AssetBundleManager.Get().LoadRequest(
				typeof(Texture2D),
				_assetBundlePath[i],		 // path
				_assetBundleName[i], 	 // assetBundleName
				AssetBundleManager.ePriority.High,
				false,
                true);
			_AssetBundleTexture[i].gameObject.SetActive(false);
		}
		StartCoroutine("LoadAssetBundle");
	}

	// 切り替えて表示する
	IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D tex = null;
		for(int i=0;i<_assetBundleName.Length;i++)
		{
			tex = null;
			// Polls once per frame until the manager returns the texture, so the entries finish in
			// array order.
			while(tex == null)
			{
				tex = bundleManager.GetObject(		typeof(Texture2D),
													_assetBundleName[i] ) as Texture2D;
				yield return 0;
			}
			if(tex != null)
			{
				_AssetBundleTexture[i].mainTexture = tex;
				_AssetBundleTexture[i].enabled = true;

				_AssetBundleTexture[i].MarkAsChangedLite();
				_AssetBundleTexture[i].gameObject.SetActive(true);

				// バナーの読み込み後に報酬を表示する
				if( i == (int)AssetBundleType.Banner )
				{
					// The reward hint and the fade-in wait for the banner, so they appear together
					// with it.
					SetReward();

					_inheritTweenAlpha.SetEnabled(true);
				}
			}
		}
		_assetBundleReady = true;
		yield return 0;
	}

	void OnDestroy()
	{
		// Stops the polling coroutine before the message object goes away.
		StopCoroutine("LoadAssetBundle");
		
		// The message object was reparented in Initialize, so it is destroyed here or it would
		// outlive this panel.
		Destroy( _nullMessage );
		_nullMessage = null;
	}

	/// <summary>
	/// Picks the reward hint from the continuous status; Default becomes Update or First depending
	/// on whether today is the event's start day.
	/// </summary>
	private void SetReward()
	{
		// 報酬確認
		int continuousStatus = DataManager.totalwar.data.GetContinuousStatus();

		// 状態が無い場合は総力戦の初日かどうかで決める
		if( continuousStatus == (int)TotalWarData.ContinuousStatus.Default )
		{
			DateTime currentDT = DataManager.getDateTime( DataManager.getServerTime() );

			DateTime totalWarDT = DataManager.getDateTime( DataManager.gameinfo.totalWar.event_start );
			if( currentDT.Year != totalWarDT.Year
				||  currentDT.Month != totalWarDT.Month
				||  currentDT.Day != totalWarDT.Day )
			{
				continuousStatus = (int)TotalWarData.ContinuousStatus.Update;
			}
			else
			{	
				continuousStatus = (int)TotalWarData.ContinuousStatus.First;
			}
		}
		// Statuses without a case, such as First and Update, leave the reward objects as they are:
		// hidden unless an earlier call showed them.
		switch( (TotalWarData.ContinuousStatus)continuousStatus )
		{
			case TotalWarData.ContinuousStatus.Continuous:
				_nullReward.SetActive(true);
				_nullRewardText[0].SetActive(true);
				_nullRewardText[1].SetActive(false);
				_nullRewardText[2].SetActive(false);
				_labelText.text = "よし、いっちょよろしく頼む！";
			break;
			
			case TotalWarData.ContinuousStatus.ContinuousDone:
				_nullReward.SetActive(true);
				_nullRewardText[0].SetActive(false);
				_nullRewardText[1].SetActive(true);
				_nullRewardText[2].SetActive(false);
			break;
			
			case TotalWarData.ContinuousStatus.NoContinuous:
				_nullReward.SetActive(true);
				_nullRewardText[0].SetActive(false);
				_nullRewardText[1].SetActive(false);
				_nullRewardText[2].SetActive(true);
			break;

			case TotalWarData.ContinuousStatus.GetReward:
				_nullReward.SetActive(false);
			break;

			case TotalWarData.ContinuousStatus.Chance:
				_nullReward.SetActive(true);
				_nullRewardText[0].SetActive(true);
				_nullRewardText[1].SetActive(false);
				_nullRewardText[2].SetActive(false);
				_labelText.text = "今日はなにか起きる気がするぜ";
				break;
		}
	}

	private void CreateCommonDialog()
	{
		// Only one dialog exists at a time; a tap while one is open does nothing, and _isDecide
		// stays set until that dialog closes.
		if( _panelCommon == null )
		{
			// コモンダイアログを作成
			GameObject commonDialog = NGUITools.AddChild( _nullCommonDialog, (GameObject)Resources.Load( "2D/Prefab/Common/Panel_Common" ) );
			commonDialog.name = "Panel_Common";
			_panelCommon = commonDialog.GetComponent<PanelCommonDialog>();
			
			// The text states the rings one request costs and the rings the player owns.
			int num = DataManager.gameinfo.totalWar.token_cnt_per_request;
			int ringNum = DataManager.user.player.GetItemNum( ItemCode.RING_01 );
			string str = string.Empty;

			str += "フォーチュンリング"+num+"個を消費して\n";
			str += "追加で依頼を受けることができます。\n";
			str += "\n";
			str += "（現在のリング所持数："+ringNum+"個）\n";
			str += NGUIFontColorTag.red + "※リングはバトル開始時に消費されます" + NGUIFontColorTag.close;

			
			string okStr = "OK";
			string cancelStr = "キャンセル";

			_panelCommon.SetCommonDialog( (ret)=>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}
				// _panelCommon is cleared before Accept runs, so that a ring shortage there can
				// open the error dialog, which needs it null.
				_panelCommon.Dismiss( true );
				_panelCommon = null;
				if( ret )
				{
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					Accept( true );
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_isDecide = false;
				}
			}, PanelCommonDialog.TitleType.None,
			   string.Empty, 
			   str, 
			   true, cancelStr.Length > 0 );
			
			_panelCommon.SetOKButtonTxt( okStr );
			_panelCommon.SetCancelButtonTxt( cancelStr );
			
		}
	}
	
	private void CreateCommonDialogRingError()
	{
		if( _panelCommon == null )
		{
			// コモンダイアログを作成
			GameObject commonDialog = NGUITools.AddChild( _nullCommonDialog, (GameObject)Resources.Load( "2D/Prefab/Common/Panel_Common" ) );
			commonDialog.name = "Panel_Common";
			_panelCommon = commonDialog.GetComponent<PanelCommonDialog>();
			
			string str = string.Empty;
			str += "フォーチュンリングが不足しているため\n";
			str += "依頼を受注できません。\n";
			
			string okStr = "OK";
			// An empty cancel text makes the last argument false, so the dialog shows only OK.
			string cancelStr = string.Empty;

			_panelCommon.SetCommonDialog( (ret)=>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}
				_panelCommon.Dismiss( true );
				_panelCommon = null;
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				// Re-enables taps once the player acknowledges the shortage.
				_isDecide = false;

			}, PanelCommonDialog.TitleType.None,
			   string.Empty, 
			   str, 
			   true, cancelStr.Length > 0 );
			
			_panelCommon.SetOKButtonTxt( okStr );
			_panelCommon.SetCancelButtonTxt( cancelStr );
			
		}
	}
	
	private void Accept( bool isRing )
	{
		if( isRing )
		{
			int num = DataManager.gameinfo.totalWar.token_cnt_per_request;
			int ringNum = DataManager.user.player.GetItemNum( ItemCode.RING_01 );
			// With too few rings the error dialog opens and the server is not called; _isDecide
			// stays set until the dialog is acknowledged.
			if( num > ringNum )
			{
				CreateCommonDialogRingError();
				return;
			}
		}
		
		// A pending request was already accepted on the server, so only the screen changes.
		if( DataManager.totalwar.data.pending )
		{
			// もう受けている場合、画面の移動のみ（サーバーは叩かない）
			_parent.ChangeSequence( PanelTotalWar.SequenceType.TargetSelect, 0 );
		}
		else
		{
			// クエストを受けていなかったら、クエストを受けてから画面移動
			SequenceManager.ShowProgressIcon(true);
			// isRing tells the server whether rings pay for the request; the progress icon is
			// hidden before the destroyed-panel check so it never stays up.
			DataManager.accessor.totalWarAccept( (ret)=>
			{
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}
				if( ret == DP_RESULT.OK )
				{
					_parent.ChangeSequence( PanelTotalWar.SequenceType.TargetSelect, 0 );
				}
				else
				{
					string str;
					if( ret == DP_RESULT.ERR_TOTALWAR_STATE_EXPIRED || ret == DP_RESULT.ERR_TOTALWAR_STATE_CLOSE )
					{
						str = "依頼の有効時間を過ぎたため、\n受注することができませんでした。";
					}
					else if( ret == DP_RESULT.ERR_TOTALWAR_CLOSE_TIME )
					{
						str = "現在、依頼が発生しない時間帯のため、\n依頼を受注することができませんでした。";
					}
					else if( ret == DP_RESULT.ERR_TOTALWAR_REQUEST_EXIST || ret == DP_RESULT.ERR_TOTALWAR_REQUEST_NOT_EXIST
						|| ret == DP_RESULT.ERR_TOTALWAR_STATE_NOT_EXIST || ret == DP_RESULT.ERR_TOTALWAR_ILLEGAL_STATE )
					{
						// State conflicts are not handled here and are raised as an exception with
						// the message ReturnToTitle.
						throw new Exception("ReturnToTitle");
					}
					else
					{
						str = "[D61900]ネットワークエラー[-]\nクエストのプレイに失敗しました。\nもう一度選びなおしてください。\n(Err:" + (int)ret + ")";
					}
					SequenceManager.SetErrorWindow((res)=>
					{
						DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
						if( this == null )
						{
							return;
						}
						SeqMap._currentMapType = SeqMap.MapType.Area;
						SequenceManager.ChangeSequence("Map");
					}, str, "OK", null);
					// Errors that reach the window re-enable taps; the window itself then sends
					// the player to the map.
					_isDecide = false;
				}
			}, isRing );
		}
	}

	//
	// メッセージ
	public void SetActiveMessage()
	{
		_nullMessage.SetActive(true);
	}
	
	public void SetInactiveMessage()
	{
		_nullMessage.SetActive(false);
	}

	public void OnTapNext()
	{
		// _isDecide blocks repeated taps until the accept flow or a dialog resets it.
		if( _isDecide )
		{
			return;
		}
		_isDecide = true;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // A failed card check by the parent cancels the tap and re-enables input.
        if (!_parent.CheckCardNum())
		{
			_isDecide = false;

			return;
		}
		Accept( false );
	}
	public void OnTapRing()
	{
		if( _isDecide )
		{
			return;
		}
		_isDecide = true;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if (!_parent.CheckCardNum())
		{
			_isDecide = false;
			return;
		}

		// Accept runs only after the player confirms the ring dialog.
		CreateCommonDialog();
	}

	private void OnTapInfo()
	{
		// ２重起動させない
		if( _isInfoOpen )
		{
			return;
		}
		// Also ignored while an accept or a dialog is in progress.
		if( _isDecide )
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		_isInfoOpen = true;
		
		// 情報ページを開く
		GameObject		obj 		 = GameObject.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		obj.name					 = "Panel_Web";
		PanelWebDialog	webDialog	 = obj.GetComponent<PanelWebDialog>();
		string			strHelpTitle = "【総力戦イベント情報！】";
		// The callback closes the web view, allows the info page to open again and marks the news
		// as shown.
		webDialog.SetWebViewDialog((sel)=>
		{
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null )
			{
				return;
			}
			if( webDialog == null )
			{
				return;
			}
			webDialog.Dismiss(true);
			webDialog = null;
			_isInfoOpen	= false;
				
			DataManager.session.setNewsShown();
		}, strHelpTitle, DataManager.accessor.getWebURL2("totalwar"));
	}
}
