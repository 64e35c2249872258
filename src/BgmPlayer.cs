//
// BGMプレーヤ
//
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

// サウンドクリップケース
public class BgmPlayer : MonoBehaviour
{
	// 状態
	private enum eState
	{
		Stop = 0,					// 停止中
		Play,						// 再生中
		/// <summary>
		/// Update polls the asset bundle only in this state; FadeOut moves it to LoadWait, which
		/// halts polling until FadeIn returns it to Load.
		/// </summary>
		Load,						// 読み込み中
		LoadWait,					// 読み込みが終わりそう
		/// <summary>
		/// Set when the clip name is in _soundNameList; Update then loads the clip from Resources
		/// and starts it, retrying each frame while the main clip is null.
		/// </summary>
		PlayWait,					// サウンドがロード完了していなくて再生前
	};
	public string[] _soundNameList;	// サウンド名
	public AudioSource audioMain;		// メインサウンド用
	public AudioSource audioIntro;		// イントロサウンド用
	private eState _currentState;	// 状態
	private string _currentMainName;	// メインサウンドの名前
	private string _currentIntroName;	// イントロサウンドの名前
	/// <summary>
	/// Holds the requested volume before the user volume factor is applied; SetVolume stores it so
	/// SetUserBGMVolume can reapply it.
	/// </summary>
	private float _currentVolume;	// 音量
	private float _currentSpeed;	// 再生速度
	/// <summary>
	/// Used only on the PlayWait path in Update; the Load path uses _currentVolume and
	/// _currentSpeed instead.
	/// </summary>
	private float _nextVolume;		// 次の再生の音量
	private float _nextSpeed;		// 次の再生の速度
	/// <summary>
	/// Volume change per second; Update derives the current fade volume from it and the remaining
	/// _counter.
	/// </summary>
	private float _fadeRate;		// フェードレート
	private float _counter;			// フェードカウンター
	private float _volumeTo;		// 終了音量
	/// <summary>
	/// When a fade-out to zero ends, true stops playback and false only pauses it.
	/// </summary>
	private bool _stop;				// 停止時に停止するフラグ

	private bool _fadeIn;			// フェードインフラグ
	private bool _fadeOut;			// フェードアウトフラグ
	private float _userBGMVolume = 1f;
	private bool _mannerMode;		// マナーモードか

	private bool _bBGMTableLoading;		// BGMテーブルの読み込み中

	public void SetUserBGMVolume( float vol )
	{
		_userBGMVolume = vol;
		// Reapplies the stored requested volume so the new user factor takes effect at once.
		SetVolume( _currentVolume );
	}

	public bool IsMannerMode()
	{
		return _mannerMode;
	}

	// 処理開始
	void Awake()
	{
		_currentState = eState.Stop;
		_currentMainName = null;
		_currentIntroName = null;
		_currentVolume = 1;
		_currentSpeed = 1;
		_nextVolume = 1;
		_nextSpeed = 1;
		_fadeRate = 0;
		_counter = -1;
		_volumeTo = -1;
		_stop = false;
		_userBGMVolume = 1f;
		
		// FindClip and LoadClip use Array.BinarySearch, which needs the list sorted with the same
		// default comparer.
		System.Array.Sort( _soundNameList );
		audioMain.spatialBlend = 0;
		audioIntro.spatialBlend = 0;
	}

	// 再生
	public void Play( string fileName )
	{
		Play( fileName, 1, true );
	}

	// 再生
	public void Play( string fileName, float volume, bool loop )
	{
		Play( fileName, volume, loop, 1 );
	}

	// 再生
	public void Play( string fileName, float volume, bool loop, float speed )
	{
		// A call for the name that is already current returns early, even while that name is still
		// loading.
		if( fileName == _currentMainName )
		{
			// おなじだ
			return;
		}
		if( FindClip( fileName ) == false )
		{
			// みつからないからダウンロード要求を出す
			Stop();
			// Records the names and settings and switches to Load; playback starts from Update
			// once the bundle object is available.
			RequestAssetBundle( null, fileName, volume, speed );
		}
		else
		{
			_currentMainName = fileName;
			_currentIntroName = null;
			_nextVolume = volume;
			_nextSpeed = speed;
			// Playback is deferred: Update loads the clip and starts it on the next frame.
			_currentState = eState.PlayWait;
		}
	}

	// 再生イントロ付き
	public void PlayIntroLoop( string intro, string loop, float volume )
	{
		PlayIntroLoop( intro, loop, volume, 1 );
	}

	// 再生イントロ付き
	public void PlayIntroLoop( string intro, string loop, float volume, float speed )
	{
		if( intro == _currentIntroName && loop == _currentMainName )
		{
			// おなじだ
			return;
		}
		// Unlike the single-clip overload, playback is stopped before deciding whether to
		// download.
		Stop();
		if( FindClip( intro ) == false || FindClip( loop ) == false )
		{
			// みつからないからダウンロード要求を出す
			RequestAssetBundle( intro, loop, volume, speed );
		}
		else
		{
			_currentMainName = loop;
			_currentIntroName = intro;
			_nextVolume = volume;
			_nextSpeed = speed;
			_currentState = eState.PlayWait;
		}
	}

	// 再生の実体
	private void Play( AudioClip introClip, AudioClip mainClip, float volume, bool loop, float speed )
	{		
		if( mainClip == null )
		{
			return;
		}

		// If the main clip is already playing it keeps running and only volume and pitch change,
		// so the track does not restart.
		if( IsPlaying( mainClip.name ) )
		{
			// 同じ音楽を再生中
			// フェードインだけ指示されるかもしれないので音量は再設定する
			SetVolume( volume );
			_currentVolume = volume;
			_currentSpeed = speed;
			audioMain.pitch = speed;
			if( introClip != null )
			{
				audioIntro.pitch = speed;
			}
			return;
		}

		// 停止
		Stop();

		// Stop above cleared the clips, names, fade flags and counter, so any running fade ends
		// here.
		audioMain.loop = loop;
		audioMain.clip = mainClip;
		audioMain.pitch = speed;
		if( introClip != null )
		{
			audioIntro.loop = false;
			audioIntro.clip = introClip;
			audioIntro.pitch = speed;
			audioIntro.Play();
			// The loop starts when the intro ends; the clip length is scaled by the playback speed.
			audioMain.PlayDelayed( audioIntro.clip.length / speed );
		}
		else
		{
			audioMain.Play();
		}
		SetVolume( volume );
		
		_currentState = eState.Play;
		_currentMainName = mainClip.name;
		// Names are taken from the loaded clips, so later same-name checks compare against clip
		// names.
		_currentIntroName = introClip == null ? null : introClip.name;
		_currentVolume = volume;
		_currentSpeed = speed;
	}

	/// <summary>
	/// 再生途中で速度を変更する際はこれを使ってください。
	/// </summary>
	public void changeSpeed(float speed)
	{
		// During the intro, the main source also gets the new pitch and its start is rescheduled.
		if((audioIntro != null) && (audioIntro.isPlaying))
		{
			_currentSpeed = speed;
			audioIntro.pitch = speed;
			if( audioMain != null )
			{
				audioMain.pitch = speed;
				// Example: a 12 s intro at time 4 with new speed 2 reschedules the main clip to
				// start in (12 - 4) / 2 = 4 s.
				audioMain.PlayDelayed( ( audioIntro.clip.length - audioIntro.time ) / speed );
			}
		}
		else
		if( (audioMain != null) && (audioMain.isPlaying))
		{
			_currentSpeed = speed;
			audioMain.pitch = speed;
		}
	}

	// ダウンロードのリクエストを出す
	private void RequestAssetBundle( string introName, string mainName, float volume, float speed )
	{
		if( introName != null )
		{
			// Each non-null name is requested here, even one that was found in _soundNameList.
			AssetBundleManager.Get().LoadRequest( typeof(AudioClip), "Bundle/BGM", introName, AssetBundleManager.ePriority.High, false, false );
		}
		if( mainName != null )
		{
			AssetBundleManager.Get().LoadRequest( typeof(AudioClip), "Bundle/BGM", mainName, AssetBundleManager.ePriority.High, false, false );
		}
		// Update reads these fields each frame until every needed clip is available.
		_currentState = eState.Load;
		_currentMainName = mainName;
		_currentIntroName = introName;
		_currentVolume = volume;
		_currentSpeed = speed;
	}
	
	// サウンド存在チェック
	public bool FindClip( string name )
	{
		// Null or empty names count as not found, without searching.
		if( name == null || name.Length <= 0 )
		{
			return false;
		}
		
		// サウンドファイル検索
		int num = System.Array.BinarySearch( _soundNameList, name );
		if( num >= 0 )
		{
			return true;
		}
		return false;
	}
	
	// クリップ取得
	public AudioClip LoadClip( string name )
	{
		// サウンドファイル検索
		int num = System.Array.BinarySearch( _soundNameList, name );
		if( num >= 0 )
		{
			// 再生開始
			string tmp = _soundNameList[num];
			// Loads the matched list entry from the Sound/BGM resource folder; a missing resource
			// yields null.
			AudioClip clip = Resources.Load( "Sound/BGM/"+tmp ) as AudioClip;
			if( clip != null )
			{
				return clip;
			}
		}
		return null;
	}

	// BGMが再生中か
	public bool IsPlaying()
	{
		// True while either source plays, so it also covers the intro before the main clip starts.
		return ( audioMain.isPlaying | audioIntro.isPlaying );
	}

	// BGM名BGMが再生中か
	public bool IsPlaying( string bgmName )
	{
		// Only the main source is checked, so during an intro this returns false for the loop name
		// until the delayed start.
		if(audioMain.isPlaying == true)
		{
			if(audioMain.clip != null)
			{
				if( audioMain.clip.name == bgmName )
				{
					return true;
				}
			}
		}
		return false;
	}

	// 再生中のBGM
	public string GetPlayName()
	{
		if(IsPlaying())
		{
			return audioMain.clip.name;
		}
		return null;
	}

	// 再生速度取得
	public float GetPlaySpeed()
	{
		if( IsPlaying() )
		{
			return audioMain.pitch;
		}
		return 1.0f;
	}
	
	// 音量設定
	public void SetVolume( float val )
	{
		// The effective volume is the user volume, times zero in manner mode or one otherwise,
		// times val: user 0.5 and val 0.8 give 0.4.
		audioMain.volume = _userBGMVolume * (_mannerMode?0f:1f) * val;
		audioIntro.volume = _userBGMVolume * (_mannerMode?0f:1f) * val;
		// Stores the requested value, not the effective one.
		_currentVolume = val;
	}
	
	// 音量取得
	public float GetCurrentVolume()
	{
		return _currentVolume;
	}

	// ユーザー設定の音量取得
	public float GetUserBGMVolume()
	{
		return _userBGMVolume;
	}

	// ループ設定
	public void Loop( bool loop )
	{
		audioMain.loop = loop;
	}

	// 処理停止
	public void Pause()
	{
		audioMain.Pause();
		audioIntro.Pause();
	}

	// 停止
	public void Stop()
	{
		audioMain.Stop();
		audioIntro.Stop();
		audioMain.clip = null;
		audioIntro.clip = null;
		_currentState = eState.Stop;
		_currentMainName = null;
		_currentIntroName = null;
		// Resets the requested volume to 1 and clears every fade flag and the counter.
		_currentVolume = 1;
		_fadeIn = false;
		_fadeOut = false;
		_stop = false;
		_counter = 0;
	}

	// フェードアウト開始
	public void FadeOut( float sec )
	{
		FadeOut( sec, true );
	}
	
	public void FadeOut( float sec, bool stop )
	{
		// While loading, no source plays yet, so only the target volume and state change; with
		// stop set, Stop then clears the pending load entirely.
		if( _currentState == eState.Load )
		{
			_currentVolume = 0;
			_currentState = eState.LoadWait;
			if( stop )
			{
				Stop();
			}
			return;
		}
		if( IsPlaying() == false )
		{
			return;
		}
		_counter = sec;
		// Example: volume 1 over 2 s gives a rate of 0.5 per second.
		_fadeRate = _currentVolume / _counter;
		_fadeOut = true;
		_fadeIn = false;
		_stop = stop;
		_volumeTo = 0;
	}
	
	// フェードアウト開始
	// volumeTo はフェードアウト終了後の音量。
	public void FadeOut( float sec, float volumeTo )
	{
		if( _currentState == eState.Load )
		{
			_currentVolume = volumeTo;
			_currentState = eState.LoadWait;
			return;
		}
		if( IsPlaying() == false )
		{
			return;
		}
		// This overload only fades downward; a target above the current volume is ignored.
		if( _currentVolume < volumeTo )
		{
			return;
		}
		_counter = sec;
		_fadeRate = ( _currentVolume - volumeTo ) / _counter;
		_fadeOut = true;
		_fadeIn = false;
		_stop = false;
		_volumeTo = volumeTo;
	}

	// フェードイン開始
	public void FadeIn( float sec )
	{
		// Starts from the source's effective volume, which already includes the user volume
		// factor.
		FadeIn( sec, audioMain.volume, 1 );
	}

	// フェードイン開始
	public void FadeIn( float sec, float volumeFrom )
	{
		FadeIn( sec, volumeFrom, 1 );
	}

	// フェードイン開始
	public void FadeIn( float sec, float volumeFrom, float volumeTo )
	{
		if( _currentState == eState.LoadWait )
		{
			// ロード中だったのでその続きから
			_currentState = eState.Load;
			_currentVolume = volumeTo;
			return;
		}
		if( _currentState == eState.PlayWait )
		{
			// サウンドこれからロードだからそのままでいい
			_currentVolume = volumeTo;
			return;
		}
		// Only an active track is faded; the Stop and Load states ignore the call.
		if( _currentState != eState.Play )
		{
			return;
		}

		SetVolume( volumeFrom );
		// Resumes the main source if it was paused, for example after a fade-out with stop false.
		if( audioMain.isPlaying == false )
		{
			audioMain.Play();
		}
		// A target below the start leaves the volume at volumeFrom with no fade.
		if( volumeTo < volumeFrom )
		{
			return;
		}
		_counter = sec;
		_fadeRate = ( volumeTo - volumeFrom ) / _counter;
		_fadeIn = true;
		_fadeOut = false;
		_stop = false;
		_volumeTo = volumeTo;
	}

	// 座標設定
	public void SetPosition( Vector3 pos )
	{
		this.transform.position = pos;
	}

	// 更新
	void Update()
	{
		if(_bBGMTableLoading)
		{
			update_loadBGMTable();
		}

		// The counter drives both fade directions and stops decreasing once it reaches zero or
		// below.
		if( _counter > 0 )
		{
			_counter -= Time.deltaTime;
		}
		
		if( _fadeIn == true )
		{
			// フェードインの更新
			float volume = _volumeTo;
			// Example: from 0.2 to 1 over 2 s the rate is 0.4, so with 0.5 s left the volume is 1
			// - 0.5 * 0.4 = 0.8.
			if( _counter <= 0 )
			{
				_fadeIn = false;
			}
			else
			{
				// フェードレートから現在の音量をはじき出す
				volume -= _counter * _fadeRate;
			}
			SetVolume( volume );
		}
		else if( _fadeOut == true )
		{
			// フェードアウトの更新
			if( _counter <= 0 )
			{
				// The counter can pass below zero on the last frame, so the target is set directly
				// instead of computed.
				SetVolume( _volumeTo );
				if( _volumeTo <= 0 )
				{
					if( _stop == true )
					{
						if(_currentState == eState.PlayWait) //再生前にフェードアウトが実施されていたらストップしちゃダメ。
						{
							// Sources are cleared but state and names are kept, so the pending
							// PlayWait playback still starts in the state update below.
							audioMain.Stop();
							audioIntro.Stop();
							audioMain.clip = null;
							audioIntro.clip = null;
							_currentVolume = 1;
							_fadeIn = false;
							_fadeOut = false;
							_stop = false;
							_counter = 0;
						}
						else
						{
							Stop();
						}
					}
					else
					{
						// Without stop the track is only paused, and FadeIn can resume it.
						Pause();
					}
				}
				_fadeOut = false;
			}
			else
			{
				// フェードレートから現在の音量をはじき出す
				float volume = _volumeTo + _counter * _fadeRate;
				SetVolume( volume );
			}
		}
		
		// 状態の更新
		if( _currentState == eState.Load )
		{
			// ダウンロード完了してないかな
			AudioClip clipIntro = null;
			// The main clip is required, and the intro is waited for only when a name was given.
			AudioClip clipMain = (AudioClip)AssetBundleManager.Get().GetObject(typeof(AudioClip), _currentMainName, "Bundle/BGM");
			if( _currentIntroName != null )
			{
				clipIntro = (AudioClip)AssetBundleManager.Get().GetObject(typeof(AudioClip), _currentIntroName, "Bundle/BGM");
			}
			if( clipMain != null )
			{
				// 全部ロード完了した！！
				if( _currentIntroName == null || clipIntro != null )
				{
					// 再生開始
					Play( clipIntro, clipMain, _currentVolume, true, _currentSpeed );
				}
			}
		}
		else if( _currentState == eState.PlayWait )
		{
			// サウンドがロード完了していなくて再生前なので読んだら読む
			AudioClip clipIntro = LoadClip( _currentIntroName );
			AudioClip clipMain = LoadClip( _currentMainName );
			// Loop is always true here; if the main clip fails to load, Play returns early and the
			// state stays PlayWait, so loading is retried next frame.
			Play( clipIntro, clipMain, _nextVolume, true, _nextSpeed );
		}
	}
	
	// サウンドファイルの数
	private int GetSoundNum()
	{
		return _soundNameList.Length;
	}

	///////////////////////////////////////////
	// BGMテーブルの読み込み
	public bool isBGMTableLoading()
	{
		return _bBGMTableLoading;
	}
	
	///
	/// BGMテーブルの読み込み開始
	/// 
	public void loadBGMTable()
	{
		if(_bBGMTableLoading)
		{
			return;
		}
		
		AssetBundleManager.BundleState state = AssetBundleManager.Get().GetStatus(typeof(TextAsset), "BGMTable", "Bundle/BGM");
		
		// The request is skipped when the bundle file is present and the table is already stored.
		if((state == AssetBundleManager.BundleState.FileExists) && (null!=DataManager.battlebgmtable))
		{
			// すでにロード済みでデータがあるようだ
			return;
		}
		
		AssetBundleManager.Get().LoadRequest(typeof(TextAsset), "Bundle/BGM", "BGMTable", AssetBundleManager.ePriority.Normal, true, false);
		
		// Update polls the result while this flag is set.
		_bBGMTableLoading = true;
	}
	
	private void update_loadBGMTable()
	{
		AssetBundleManager.BundleState state = AssetBundleManager.Get().GetStatus(typeof(TextAsset), "BGMTable", "Bundle/BGM");
		
		// Other states leave the flag set, so polling continues each frame.
		if(state == AssetBundleManager.BundleState.OnList)
		{
			TextAsset textFile = AssetBundleManager.Get().GetObject(typeof(TextAsset), "BGMTable", "Bundle/BGM") as TextAsset;
			
			// ファイルの中身をバイナリの配列からdictionaryに変換
			string fileStr = System.Text.Encoding.UTF8.GetString(textFile.bytes);
			// The JSON root must be an object holding a table array that converts to sBattleBGM
			// entries.
			Dictionary<string, object> result = Json.Deserialize( fileStr ) as Dictionary<string, object>;
			
			//json形式からd2なるobject形式に変換
			sBattleBGM[] fuga = Json.ToObjectArray2<sBattleBGM>(result["table"]);
			DataManager.setBattleBGMTable(fuga);
			
			// テキストファイルはもういらないのでリリース
			AssetBundleManager.Get().ReleaseObject(typeof(TextAsset), "Bundle/BGM", "BGMTable", false);
			
			_bBGMTableLoading = false;
		}
		else if(state == AssetBundleManager.BundleState.FileOutOfDate)
		{
			// ロード失敗したのでももう一度読みこませる
			AssetBundleManager.Get().LoadRequest(typeof(TextAsset), "Bundle/BGM", "BGMTable", AssetBundleManager.ePriority.Normal, true, false);
		}
	}
}
