/*
 * Runs a reward presentation as a state machine that Update advances one step per frame. Awake
 * reads the shared result from DataManager, notes whether points, a reward box and soul pieces
 * were earned, and picks the first stage from SeqStartMode. Each Start state activates and
 * initializes one panel, then moves to its Wait state, which polls until that panel finishes and
 * picks the next stage. Taps go to the current Wait state's panel, and the run ends by switching
 * the global sequence to Reward or Map.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeqUzuReward : MonoBehaviour
{
	public enum StartMode
	{
		Point,		//	他画面からの遷移
		TemmaGauge,	//	魂のかけら登場だけ
	};

	// 動作(FSM)
	enum Sequense
	{
		None = 0,		// なし
		StartPoint,		// ガチャポイントの表示開始
		WaitPoint,		// ガチャポイントの表示終了
		StartBox,		// 宝箱表示開始
		WaitBox,		// 宝箱表示終了
		StartSoulPiece,	// 魂のかけら表示開始
		WaitSoulPiece,	// 魂のかけら表示終了
		SceneChange,	// 遷移開始
		End,			// 終了
		Max
	};

	[SerializeField]
	PanelGetUzuPoint	_getPoint = null;		//	ガチャポイントカウンター
	[SerializeField]
	PanelGetUzuReward	_getReward = null;		//	宝箱演出処理
	[SerializeField]
	PanelGetUzuSoulEffect	_soulEffect = null;	//	魂のかけら演出
	[SerializeField]
	PanelGetUzuBand		_getBand = null;		//	獲得アーツバンド

	CardResourceManager _resourceManager = null;

	/// <summary>
	/// Starts at None, where Update does nothing; Awake moves it to a start stage in either start
	/// mode.
	/// </summary>
	Sequense	_seq = Sequense.None;
	UzuResultInfo	_resultInfo	= null;	//	詳細結果情報

	bool		_isPoint = false;
	bool		_isReward = false;
	bool		_isSoulPiece = false;

	//=====================================================================================================
	#region public variables.
	public static StartMode SeqStartMode { get; set; }
	public static string RewardFinishNextSceneName { get; set; }
	#endregion// public variables.
	//=====================================================================================================

	//-------------------------------------------------------------------------------------
	/*!
	 * @brief	Sequence切り替え
	 * @param[in]	seq		次シーケンスの値
	 */
	void SetSequence( Sequense seq )
	{
		_seq = seq;
	}


	//-------------------------------------------------------------------------------------
	/*!
	 * @brief	開始直後の１回だけ通る場所
	 */
	void Awake()
	{
		_resourceManager = GetComponent<CardResourceManager>();
		_resultInfo	= DataManager.Uzu._uzuResultInfo;
		// Creates the list when it is absent, so the later Clear and Count calls have an object to
		// work on.
		if( _resultInfo.TemmaCardInfoList == null )
		{
			_resultInfo.TemmaCardInfoList = new List<CardInfo>();
		}

		_isPoint = _resultInfo.uzu_result.IsGetPoint();
		_isReward = _resultInfo.uzu_result.IsGetReward();
		_isSoulPiece = _resultInfo.uzu_result.IsGetSoulPiece();

		// SeqStartMode is static and read here, so it must be set before Awake. Point mode clears
		// leftover rare cards and walks points, box, then soul piece, skipping stages not earned;
		// no points but a reward starts at StartBox. TemmaGauge mode goes to the soul piece stage
		// or straight to the scene change and leaves the list as it is, so any cards already in it
		// go to Reward at SceneChange.
		if( SeqStartMode == StartMode.Point )
		{
			_resultInfo.TemmaCardInfoList.Clear();


			if(_isPoint)
			{
				SetSequence( Sequense.StartPoint );
			}
			else
			if( _isReward )
			{
				SetSequence( Sequense.StartBox );
			}
			else
			if( _isSoulPiece )
			{
				//	命石かけら遷移
				SetSequence( Sequense.StartSoulPiece );
			}
			else
			{
				//	即遷移
				SetSequence( Sequense.SceneChange );
			}
		}
		else
		if( SeqStartMode == StartMode.TemmaGauge )
		{
			//	魂のかけら登場だけ
			if( _isSoulPiece )
			{
				//	命石かけら遷移あり
				SetSequence( Sequense.StartSoulPiece );
			}
			else
			{
				//	即遷移
				SetSequence( Sequense.SceneChange );
			}
		}
	}


	//-------------------------------------------------------------------------------------
	/*!
	 * @brief	有効になった直後に呼ばれる。
	 */
	void OnEnable()
	{
		// The tap event is static, so subscribing here and unsubscribing in OnDisable stop it from
		// calling into a disabled component.
		FingerGestures.OnFingerTap += Reward_OnFingerTap;
	}


	//-------------------------------------------------------------------------------------
	/*!
	 * @brief	無効になった直後に呼ばれる。
	 */
	void OnDisable()
	{
		FingerGestures.OnFingerTap -= Reward_OnFingerTap;
	}


	//-------------------------------------------------------------------------------------
	/*!
	 * @brief	更新
	 */
	void Update()
	{
		switch( _seq )
		{
		case Sequense.None:
			{

			}
			break;
		case Sequense.StartPoint:
			{
				_getPoint.gameObject.SetActive( true );
				_getReward.gameObject.SetActive( false );
				_soulEffect.gameObject.SetActive( false );
				_getBand.Initialize();
				_getBand.ShowBand();
				// The last argument is true only when neither a box nor a soul-piece stage
				// follows; the box stage passes a similar flag for the soul piece.
				_getPoint.Initialize( gameObject, _resourceManager, _getBand, _resultInfo, (_isReward==false)&&(_isSoulPiece==false) );
				SetSequence( Sequense.WaitPoint );
			}
			break;
		case Sequense.WaitPoint:
			{
				// Advances only after both the band animation and the point counter have finished.
				if( !_getBand.IsAnimationPlay() && _getPoint.IsFinished() )
				{
					if( _isReward )
					{
						SetSequence( Sequense.StartBox );
					}
					else
					if( _isSoulPiece )
					{
						//	魂のかけら演出入る
						SetSequence( Sequense.StartSoulPiece );
					}
					else
					{
						//	アーツ確認へ
						SetSequence( Sequense.SceneChange );
					}
				}
			}
			break;
		case Sequense.StartBox:
			{
				_getPoint.gameObject.SetActive( false );
				_getReward.gameObject.SetActive( true );
				_soulEffect.gameObject.SetActive( false );

				_getReward.Initialize( _getBand, _resultInfo.uzu_result, (_isSoulPiece==false) );
				SetSequence( Sequense.WaitBox );
			}
			break;
		case Sequense.WaitBox:
			{
				if( !_getBand.IsAnimationPlay() && _getReward.IsFinished() )
				{
					{
						//---------------------------------------------------------
						//	Temma向けレアカード表示用変数
						//---------------------------------------------------------
						List<CardInfo> bossarcLists	= _resultInfo.uzu_result.GetBossArcana();
						// The boss cards are stored on the shared result, where SceneChange reads
						// them.
						List<CardInfo> bossLists = SeqReward.GetListWithIndex(bossarcLists);
						_resultInfo.TemmaCardInfoList = bossLists;

						//---------------------------------------------------------
						//	ガチャ対象カードの表示
						//---------------------------------------------------------
						List<CardInfo> infoList = _resultInfo.uzu_result.GetPointOrFirstArcana();
						List<CardInfo> cardInfos = SeqReward.GetListWithIndex( infoList );

						// If any point or first-time cards exist, they become SeqReward's new-card
						// list and the sequence jumps to Reward, ending this machine. Otherwise
						// the flow continues to the soul piece stage or the scene change.
						if( (cardInfos != null)&&(cardInfos.Count >0) )
						{
							SeqReward.ClearNewCardList();
							SeqReward.CreateNewCardList();

							foreach( var info in cardInfos )
							{
								SeqReward.AddCardList( info );
							}

							//	命石かけら出る前にガチャ結果出ると帰ってこれないので
							if( _isSoulPiece )
							{
								SeqReward._isReturnUzuResult = true;
							}

							SequenceManager.ChangeSequence( "Reward" );

							SetSequence( Sequense.End );
						}
						else
						{
							if( _isSoulPiece )
							{
								//	魂のかけら演出入る
								SetSequence( Sequense.StartSoulPiece );
							}
							else
							{
								//	アーツ確認へ
								SetSequence( Sequense.SceneChange );
							}
						}

					}
				}
			}
			break;
		case Sequense.StartSoulPiece:
			{
				// Hides the band and the other panels, so only the soul effect is shown.
				_getBand.gameObject.SetActive( false );
				_getPoint.gameObject.SetActive( false );
				_getReward.gameObject.SetActive( false );
				_soulEffect.gameObject.SetActive( true );

				_soulEffect.Initialize( _resourceManager, _resultInfo );

				SetSequence( Sequense.WaitSoulPiece );
			}
			break;
		case Sequense.WaitSoulPiece:
			{
				if( _soulEffect.IsFinished() )
				{
					SetSequence( Sequense.SceneChange );
				}
			}
			break;
		case Sequense.SceneChange:
			{
				SequenceManager.ShowTouchPlease( false );

				//---------------------------------------------------
				//	Temma向けレアカード表示の指定がある場合
				//---------------------------------------------------
				List<CardInfo> temmaList	= _resultInfo.TemmaCardInfoList;
				// A non-empty rare-card list goes to Reward with those cards; an empty one goes to
				// Map.
				if( (temmaList != null)&&( temmaList.Count >0 ) )
				{
					SeqReward.ClearNewCardList();
					SeqReward.CreateNewCardList();

					foreach( var info in temmaList )
					{
						SeqReward.AddCardList( info );
					}

					SequenceManager.ChangeSequence( "Reward" );
				}
				else
				{
					SequenceManager.ChangeSequence( "Map" );
				}
				// End is idle, so the scene change is requested only once.
				SetSequence( Sequense.End );
			}
			break;
		case Sequense.End:
			{

			}
			break;
		}
	}

	//----------------------------------------------------------------------------------------
	/*!
	 * @brief	リワードのタップ
	 * @param[in]	fingerIndex		指の情報
	 * @param[in]	fingerPos		指座標
	 */
	void Reward_OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{
		// Only the three Wait states react; taps during Start states, SceneChange and End are
		// ignored.
		switch( _seq )
		{
		case Sequense.None:
			break;
		case Sequense.StartPoint:
			break;
		case Sequense.WaitPoint:
			_getPoint.TapScreen();
			break;
		case Sequense.StartBox:
			break;
		case Sequense.WaitBox:
			_getReward.TapScreen();
			break;
		case Sequense.StartSoulPiece:
			break;
		case Sequense.WaitSoulPiece:
			_soulEffect.TapScreen();
			break;
		default:
			break;
		}
	}

};
