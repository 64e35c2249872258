/*
 * Plays a scenario drama chapter by chapter through a child EventPlayer, using a state machine
 * advanced in Update. PlayEventDrama fetches a single cover drama, and PlayQuestDrama uses locally
 * stored drama data or fetches and stores it from the server. Both fill _dramaData, start at
 * chapter 0, and call InitDramaData. InitDramaData picks the opening scene or, failing that, the
 * ending scene (named with an E suffix) for the current chapter, and skips chapters it cannot
 * play. Update waits for resources, starts playback, and after each scene moves on through a fade
 * transition until the state becomes Done, which IsDramaDone reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PanelDrama : MonoBehaviour
{
	/// <summary>
	/// Update acts only in TextureLoading and PlayingDrama. In the other states, including Max
	/// (idle) and FadeWait (during a transition), it does nothing until a callback or InitDramaData
	/// changes the state.
	/// </summary>
	private enum DramaState
	{
		DramaLoading,
		TextureLoading,
		PlayingDrama,
		NextDrama,
		FadeWait,
		Done,
		Max
	}

	private dramaDataBase _dramaDB;
	private EventPlayer _eventPlayer;

	DramaState _dramaState;
	List<daDrama> _dramaData;
	/// <summary>
	/// Index into _dramaData of the chapter now being prepared or played.
	/// </summary>
	int _curChapter;
	/// <summary>
	/// True while the scene being played is the current chapter's ending, so the next finish moves
	/// to the following chapter.
	/// </summary>
	bool _isEnding;


	void Awake()
	{
		_dramaDB = null;
		_eventPlayer = null;
		// Max leaves Update idle until a play method runs.
		_dramaState = DramaState.Max;

		_dramaData = new List<daDrama>();
		_curChapter = 0;
		_isEnding = false;
	}


	void Update()
	{
		switch ( _dramaState ) {

		case DramaState.DramaLoading:
			break;

		case DramaState.TextureLoading:
			// Playback starts only when character textures, background textures and other
			// resources all report ready. Until then, this state repeats every frame.
			if ( false == _eventPlayer.IsCharaTexReady() ||
				 false == _eventPlayer.IsBgTexReady() ||
				 false == _eventPlayer.IsResourceReady() )
			{
				break;
			}

			SequenceManager.ShowLoadingIcon( false );
			SequenceManager.FinishTransition();

			_eventPlayer.StartEvent();
			_dramaState = DramaState.PlayingDrama;
			break;

		case DramaState.PlayingDrama:

			if ( false == _eventPlayer.IsDone() ) {
				break;
			}

			// 終エピ再生処理
			if( _isEnding ) {
				// An ending has just finished, so this chapter is complete.
				_curChapter++;
				_isEnding = false;
			}
			else {
				//	終エピが存在したら再生する
				if ( null != _dramaData[_curChapter].ending && 0 < _dramaData[_curChapter].ending.Length ) {
					_isEnding = true;

					// Ending scenes use the chapter number with an E suffix, for example chapter 2
					// plays 2E.
					string chapName = _curChapter.ToString();
					chapName += "E";
					
					// The state is FadeWait until the fade callback re-initializes the player and
					// switches to TextureLoading.
					_dramaState = DramaState.FadeWait;
					SequenceManager.StartTransition( 
						TransitionType.FadeWait,
						()=>
						{
							_eventPlayer.Initialize( chapName );
							_dramaState = DramaState.TextureLoading;
                            if ( !_eventPlayer.IsCharaTexReady()
                                || !_eventPlayer.IsBgTexReady()
                                || !_eventPlayer.IsResourceReady() ) {
                                SequenceManager.ShowLoadingIcon( true );
                            }
						}
					);
					break;
				}

				// 次のチャプターへ進む
				_curChapter++;
			}

			// The run ends when the chapters are used up or the next chapter, or its opening, is
			// null. Otherwise that chapter is prepared during a fade.
			if ( _curChapter >= _dramaData.Count || null == _dramaData[_curChapter] || null == _dramaData[_curChapter].opening ) {
				_dramaState = DramaState.Done;
			}
			else {
				_dramaState = DramaState.FadeWait;
				SequenceManager.StartTransition( 
					TransitionType.FadeWait,
					()=>
					{
						InitDramaData();	
					}
				);
			}
			break;
		}
	}


	public void PlayEventDrama( int eventID, int mode )
	{
		// 再生機生成
		if ( null == _eventPlayer ) {
			// The player is created once from the Null_Event prefab and reused by later calls.
			GameObject drama = NGUITools.AddChild( gameObject, Resources.Load( "2D/Prefab/Event/Null_Event" ) as GameObject );
			drama.name = "EventPlayer";
			_eventPlayer = drama.GetComponent<EventPlayer>();
		}

		_dramaData.Clear();

		_dramaState = DramaState.DramaLoading;
		SequenceManager.ShowProgressIcon( true );
		DataManager.accessor.getCoverDrama( 
			( DP_RESULT res, daDrama drama ) =>
			{
				SequenceManager.ShowProgressIcon( false );

				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				// Unity's == reports true for a destroyed object, so the callback stops if this
				// panel was destroyed while the request was pending.
				if ( this == null ) {
					return;
				}

				gameObject.SetActive( true );

				if ( DP_RESULT.OK != res )
				{
					string message = "[D61900]ネットワークエラー[-]\n" + "戦の年代記イベントの情報を取得できませんでした。" + "\n(Err:" + (int)res + ")";
					SequenceManager.SetErrorWindow(
						( bool r ) => 
						{
							// On a network error, the state becomes Done only when the error
							// window is closed.
							_dramaState = DramaState.Done;
						}, 
						message,
						"OK",
						null
					);
				}
				else
				{
					_dramaData.Add( drama );
					// A cover drama is a single entry, so playback starts at chapter 0 of a
					// one-item list.
					_curChapter = 0;
					_isEnding = false;
					// ストーリー再生準備へ
					InitDramaData();
				}
			},
			eventID,
			mode
		);
	}


	//	ストーリー再生開始
	public void PlayQuestDrama( int questID, bool isNewComer )
	{
		// A new dramaDataBase is created on every call, and local lookups and saves go through it.
		_dramaDB = new dramaDataBase();

		// 再生機生成
		if (_eventPlayer == null)
		{
			GameObject lastDrama = NGUITools.AddChild( gameObject, Resources.Load( "2D/Prefab/Event/Null_Event" ) as GameObject );
			lastDrama.name = "EventPlayer";
			_eventPlayer = lastDrama.GetComponent<EventPlayer>();
		}

		_dramaData.Clear();

		// ローカルストレージを確認
		List<daDrama> localDrama = _dramaDB.findDrama( questID );
		QuestDigest digest = DataManager.quest.getDigestProgress( questID );
		// The check below tests digest for null before reading chapter_list, so a missing digest
		// leads to a server fetch rather than an exception.
		DebugUtils.Assert( null != digest, "クエストダイジェストが引けないとか無いはずですよ！" );

		// イベントシナリオかつ存在チェック
		bool check = false;
		// For Free quests, any stored chapter without an opening marks the local data as unusable.
		if ( null != localDrama &&
			null != digest &&
		   	digest.kind_prm == QuestKindPrm.Free )
		{
			for ( int i=0; i<localDrama.Count; i++ )
			{
				daDrama daDrama = localDrama[i];
				if ( daDrama.opening == null ) {
					check = true;
					break;
				}
			}
		}

		// 保存データがなければ、サーバから取得
		if ( null == localDrama ||
			 null == digest ||
			 digest.chapter_list.Length != localDrama.Count ||
			 check )
		{
			_dramaState = DramaState.DramaLoading;
			SequenceManager.ShowProgressIcon( true );
			// The server is used when there is no local data, no digest, a chapter count different
			// from the digest's chapter_list, or the Free-quest check above failed.
			DataManager.accessor.getDramaData( 
				( DP_RESULT res, List<daDrama> dramaList ) =>
				{
					SequenceManager.ShowProgressIcon( false );

					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if ( this == null ) {
						return;
					}
					
					if ( DP_RESULT.OK != res )
					{
						SequenceManager.SetErrorWindow(
							( bool ret )=>
							{
								_dramaState = DramaState.Done;
							},
							"エラーが発生したため、\nドラマデータが取得できませんでした\n(Err:" + (int)res + ")",
							"OK",
							null
						);
					}
					else
					{
						foreach ( daDrama drama in dramaList )
						{
							// Only non-null dramas that pass isExecutable are stored and played.
							// The store is saved once, after the whole list.
							if ( null != drama &&
								 drama.isExecutable() )
							{
								_dramaDB.add( drama, false );
								_dramaData.Add( drama );
							}
						}

						_dramaDB.Save();

						gameObject.SetActive( true );
						
						_curChapter = 0;
						_isEnding = false;
						// ストーリー再生準備へ
						InitDramaData();
						
						// For new players, a fixed background is set only if preparing the first
						// chapter did not set one.
						if( isNewComer && false == _eventPlayer.IsBgSet() ) {
							_eventPlayer.SetBgTexture( 16 );
						}
					}
				},
				questID
			);
		}
		else {
			// Local data matching the digest is played directly without a network request.
			_dramaData = localDrama;
			gameObject.SetActive( true );
			
			_curChapter = 0;
			_isEnding = false;
			// ストーリー再生準備へ
			InitDramaData();
			
			if( isNewComer && false == _eventPlayer.IsBgSet() ) {
				_eventPlayer.SetBgTexture( 16 );
			}
		}
	}

	
	public bool IsDramaDone()
	{
		// Only Done counts as finished. Idle (Max) and loading states return false.
		return ( _dramaState == DramaState.Done );
	}


	// 再生章データの初期化
	private void InitDramaData()
	{
		// A missing list or a chapter past the end ends the run immediately.
		if ( null == _dramaData || _dramaData.Count <= _curChapter ) {
			DebugUtils.Assert( false, "Invalid drama data! _dramaData == NULL or chapter count <= chapter no" );
			_dramaState = DramaState.Done;
			return;
		}

		_eventPlayer.LoadDramaData( _dramaData[_curChapter] );

		string chapName = _curChapter.ToString();

		//	開始エピが存在したら再生する
        if ( ( null == _dramaData[_curChapter].opening ) || ( 0 == _dramaData[_curChapter].opening.Length ) )
        {
            //	開始エピがなく終エピが存在したら再生する
            if ((null != _dramaData[_curChapter].ending) && (0 < _dramaData[_curChapter].ending.Length))
            {
				// A chapter with no opening but an ending plays its ending scene directly, marked
				// as the ending so the next finish advances.
				_isEnding = true;
				chapName += "E";
            }
            else
            {
                // なければスルー
                _curChapter++;
                // A chapter with neither scene is skipped. The recursion moves forward one chapter
                // per call, so its depth is at most the number of chapters left.
                if(_curChapter >= _dramaData.Count)
                {
                    _dramaState = DramaState.Done;
                    return;
                }
                else
                {
                    InitDramaData();
                    return;
                }
            }
		}

		// Initialize's result decides the path: true waits for textures, and false falls back to
		// the ending or skips the chapter.
		bool ret = _eventPlayer.Initialize( chapName );
		if ( true == ret ) {
			_dramaState = DramaState.TextureLoading;

			// The loading icon is shown only when something is still loading. Update hides it once
			// everything is ready.
			if ( false == _eventPlayer.IsCharaTexReady() ||
				 false == _eventPlayer.IsBgTexReady() ||
				 false == _eventPlayer.IsResourceReady() )
			{
				SequenceManager.ShowLoadingIcon( true );
			}
		}
		else {

			// 終了エピ再生済みかチェック
			if( _isEnding || null == _dramaData[_curChapter].ending ||
							 0 >= _dramaData[_curChapter].ending.Length ) {
				// If the failed scene was already the ending, or there is no ending, the chapter
				// is skipped. For example, a failed 3E sets _isEnding back to false and moves to
				// chapter 4.
				_isEnding = false;

				// 次のオブジェクトへ
				_curChapter++;
				if(_curChapter >= _dramaData.Count)
				{
					_dramaState = DramaState.Done;
					return;
				}
				else
				{
					InitDramaData();
					return;
				}
			}

			chapName += "E";

			// A failed opening falls back to this chapter's ending scene.
			ret = _eventPlayer.Initialize( chapName );

			if ( true == ret ) {
				// 次回ドラマは必ず終わる
				_isEnding = true;

				_dramaState = DramaState.TextureLoading;

				if ( false == _eventPlayer.IsCharaTexReady() ||
						false == _eventPlayer.IsBgTexReady() ||
						false == _eventPlayer.IsResourceReady() )
				{
					SequenceManager.ShowLoadingIcon( true );
				}
			} else {

				// 次のオブジェクトへ
				_curChapter++;
				if(_curChapter >= _dramaData.Count)
				{
					_dramaState = DramaState.Done;
					return;
				}
				else
				{
					InitDramaData();
					return;
				}
			}
		}
	}


	public void ExitEvent()
	{
		// シーン終了時のリソースアンロードを兼ねて
		if ( null != _eventPlayer ) {
			_eventPlayer.UnloadResources();
		}

		// Max stops Update from touching the player after its resources are unloaded.
		_dramaState = DramaState.Max;
	}
}
