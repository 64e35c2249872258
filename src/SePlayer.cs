/*
 * Plays sound effects and voices through a pool of child AudioSources: a fixed array filled in
 * Awake, plus an extra list that grows whenever every fixed slot is busy. Sound-effect clips are
 * looked up by binary search in the sorted serialized list, then in a sorted runtime cache, then
 * in the "Bundle/SE" asset bundle, then in Resources; clips found in the last two are inserted
 * into the cache. Each Update steps the sequential name queue, pauses looping sources while
 * timeScale is zero and resumes them afterwards, then steps fades and releases slots that have
 * finished or were asked to stop. Per-pool use counts must change exactly when a slot's _bUse flag
 * does, because the loops skip a pool whose count is zero. Awake must run before any play call,
 * since it builds the pool and the search key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * SePlayer.cs
 * SE/Voice再生部
 * プール型で管理
 * Bundle/SE 内のSEを再生
 */
public class SePlayer : MonoBehaviour , IComparer<SePlayer.AudioClipWrapData>
{
	/// <summary>
	/// Pairs a lookup name with its clip; used both for the serialized search list and for the
	/// runtime cache, each kept sorted by _name.
	/// </summary>
	[System.Serializable]
	public class AudioClipWrapData
	{
		public string _name;
		public AudioClip _clip;
	};

	/**
  	* ユーザSEボリュームのセット
  	*/
	public void SetUserSEVolume(float vol)
	{
		_userSEVolume = vol;
	}
	public void SetUserVoiceVolume(float vol)
	{
		_userVoiceVolume = vol;
	}
	public float GetUserSEVolume()
	{
		return _userSEVolume;
	}
	public float GetUserVoiceVolume()
	{
		return _userVoiceVolume;
	}


	/// <summary>
	/// Compares entries by ordinal comparison of _name. Awake's sort and both binary searches use
	/// this comparer, so all of them must share the same ordering or lookups miss. Ordinal order
	/// compares char codes, so "B" (66) sorts before "a" (97).
	/// </summary>
	int System.Collections.Generic.IComparer<SePlayer.AudioClipWrapData >.Compare (SePlayer.AudioClipWrapData x, SePlayer.AudioClipWrapData y)
	{
		int r = string.CompareOrdinal(x._name , y._name );
		return r;
	}

	//	ポーリング管理(内部静的配列/起動時1回だけ生成) : 再生する頻度が高く,メモリに余裕があるケース=第一ポーリング
	public class SEPoolCtrl
	{
		//	使用中フラグ
		public bool	_bUse;
		//	ある条件になったら自動で破棄するフラグ
		public bool _bAutoDestroy = true;
		//	Destroy要求
		public bool _bReqStop = false;

		//	フェード中かどうか
		public bool	_bFade = false;
		/// <summary>
		/// When set, a finished fade stops the source and requests release, but only if
		/// _bAutoDestroy is still true.
		/// </summary>
		public bool	_bFadeDest = false;

		/// <summary>
		/// The source, its GameObject and its Transform are created together by makeSEPoolObj and
		/// reused across plays; only ClearExSEPoolObj destroys them, and only for the extra list.
		/// </summary>
		public AudioSource		_srcAudioSource;
		public GameObject		_srcGameObjerct;
		public Transform		_srcTransform;

		//	フェード管理
		public float	_fFadeStartVol;
		public float	_fFadeEndVol;
		/// <summary>
		/// Seconds elapsed in the current fade; update_fade advances it and each Fade call resets
		/// it.
		/// </summary>
		public float	_fFadeTimeCount;
		public float	_fFadeTime;

		/// <summary>
		/// Name given when the slot was last started; Stop(name) and GetSESource match against it,
		/// and it is reset to empty when the slot is released.
		/// </summary>
		public string	_playName = string.Empty;

		/// <summary>
		/// Passing false keeps the slot from being reclaimed when a non-looping clip ends, and
		/// keeps Stop, StopAll and a destroying fade from releasing it; searchPoolFreeObj sets it
		/// back to true when the slot is reused.
		/// </summary>
		public void AutoDestroy( bool flag )
		{
			_bAutoDestroy = flag;
		}
		//	停止
		public void Stop()
		{
			if ( _bUse && _srcAudioSource != null )
			{
				_srcAudioSource.Stop ();
			}
		}
		//	再生
		public void Play()
		{
			if ( _bUse && _srcAudioSource != null )
			{
				_srcAudioSource.Play ();
			}
		}
		//	停止リクエスト
		public void ReqDestroy()
		{
			if ( _bUse && _srcAudioSource != null )
			{
				// The slot is released by the next updatePoolObj pass, which honours _bReqStop
				// even when _bAutoDestroy is false.
				_bReqStop = true;
				_srcAudioSource.Stop ();
			}
		}
		//	PAUSE
		public void Pause()
		{
			if ( _bUse && _srcAudioSource != null )
			{
				_srcAudioSource.Pause ();
			}
		}
		//	再生状態を取得する
		public bool isPlay()
		{
			if ( _bUse && _srcAudioSource != null )
			{
				return _srcAudioSource.isPlaying;
			}
			return false;
		}

		//	フェード
		//	----------
		//	start : フェード開始ボリューム設定値(0.0f〜1.0f)
		//	end : フェード終了ボリューム設定値(0.0f〜1.0f)
		//	time : フェードにかかる時間(sec)
		//	dest : フェード終了時に自身を破棄
		public void Fade( float start_vol , float end_vol , float time , bool dest )
		{
			// The volume is not applied here; the first update_fade call sets exactly start_vol,
			// because its rate is computed from zero elapsed time.
			_bFade = true;
			_fFadeStartVol = start_vol;
			_fFadeEndVol = end_vol;
			_fFadeTime = time;
			_fFadeTimeCount = 0.0f;
			_bFadeDest = dest;
		}
		public void Fade( float end_vol , float time , bool dest )
		{
			_bFade = true;
			// Starts from the source's current volume, which already includes the user volume and
			// manner-mode muting; end_vol is applied as given.
			_fFadeStartVol = Volume();
			_fFadeEndVol = end_vol;
			_fFadeTime = time;
			_fFadeTimeCount = 0.0f;
			_bFadeDest = dest;
		}
		//	ボリューム取得
		public float Volume()
		{
			if ( _srcAudioSource == null )
			{
				return 0.0f;
			}
			return _srcAudioSource.volume;
		}

		/// <summary>
		/// Called by updatePoolObj each frame while _bFade is set. The rate uses the elapsed time
		/// from before this frame's delta is added. Example: start 1, end 0, time 0.5 s, 60 fps:
		/// frame 1 gives rate 0 and volume 1, and around frame 31 the rate reaches 1, giving volume
		/// 0 and ending the fade.
		/// </summary>
		public void update_fade( float delta_time )
		{
			if ( _srcAudioSource == null )
			{
				return;
			}

			float time_rate = 1.0f;
			// A fade time at or below Epsilon, including zero, gives rate 1, so the end volume is
			// applied and the fade ends on the first call.
			if ( _fFadeTime > Mathf.Epsilon )
			{
				time_rate = _fFadeTimeCount / _fFadeTime;
			}

			_fFadeTimeCount += delta_time;
			if ( time_rate >= 1.0f )
			{
				// When a destroying fade ends, _bReqStop is set, and updatePoolObj checks that
				// flag right after this call, so the slot is freed in the same pass.
				_bFade = false;
				//	終了時に破棄
				if ( _bFadeDest && _bAutoDestroy )
				{
					_srcAudioSource.Stop();
					_bReqStop = true;
				}
			}
			//	フェード計算
			float vol = _fFadeStartVol + ( _fFadeEndVol - _fFadeStartVol ) * time_rate;
			//	設定
			_srcAudioSource.volume = vol;
		}
	};

	/// <summary>
	/// Sorted in Awake with this class as comparer. Entries must stay in that order for GetSEData's
	/// binary search.
	/// </summary>
	public AudioClipWrapData[] _seSearchList;
	/// <summary>
	/// One reusable key whose _name is overwritten before each binary search, so a lookup allocates
	/// nothing.
	/// </summary>
	AudioClipWrapData _searchObj;
	/// <summary>
	/// Kept sorted by inserting at the complement of BinarySearch's result in GetSE; only
	/// flashCacheSEData empties it.
	/// </summary>
	List<AudioClipWrapData > _seCacheList = new List<AudioClipWrapData > ();

	/// <summary>
	/// Names that loadSEData only requests for download; they are not added to _seSearchList, so
	/// GetSE reaches them through its cache and bundle fallbacks.
	/// </summary>
	public string[] _seDownloadList;
	/// <summary>
	/// Used only as the source of the mixer group given to each pooled AudioSource.
	/// </summary>
	public AudioSource	_audio_source;

	/// <summary>
	/// Names waiting for sequential play; Update plays one at a time, and _counter holds the
	/// seconds left until the next.
	/// </summary>
	Queue<string>		_seQueue;
	bool				_playQueue;
	float				_counter;

	Transform	_myTrans;
	/// <summary>
	/// Records that Update has already paused loops for a zero timeScale, so PauseAll and ResumeAll
	/// each run once per transition.
	/// </summary>
	bool		_isPause	= false;

	//	プーリング管理
	float					_userSEVolume = 1.0f;
	/// <summary>
	/// The play methods and SetSEVolume multiply requested volumes by the SE factor; PlayVoice uses
	/// the voice factor.
	/// </summary>
	float					_userVoiceVolume = 1.0f;

	//	管理していたもの
	SEPoolCtrl[]			_AudioSourceList0 = new SEPoolCtrl[ 24 ];
	//	追加して生成したもの
	List<SEPoolCtrl>		_AudioSourceList1 = new List<SEPoolCtrl>();
	/// <summary>
	/// Number of slots with _bUse set in each pool. Once the fixed count reaches the array length,
	/// searchPoolFreeObj takes slots from the extra list.
	/// </summary>
	int						_AudioSourceList0UseNum;
	int						_AudioSourceList1UseNum;

	/*
	 * SEプール用オブジェクト作成
	 */
	SEPoolCtrl makeSEPoolObj()
	{
		//  オブジェクトも作る
		GameObject obj = new GameObject( "-SEPool" );

		Transform trans = obj.transform;
		trans.parent = _myTrans;
		trans.localPosition = Vector3.zero;

		//	AudioSource作る
		AudioSource aud = obj.AddComponent<AudioSource> ();
    	aud.clip = null;
    	aud.volume = 1.0f;
		aud.loop = false;

		//  しょうがないので距離を離れても音が小さくならないように
		aud.rolloffMode = AudioRolloffMode.Linear;                  //  ロールオフをリニアに指定
		aud.minDistance = 10000.0f;                                 //  とても遠くでも音が聴こえるので完全に聞こえなくなる事は無い
		aud.maxDistance = 100000.0f;                                //  最大でもとても遠くまで音が聴こえる

		aud.pitch = 1.0f;
		aud.playOnAwake = false;
		// Copies mixer routing from _audio_source, which must therefore be assigned before Awake;
		// extra slots made later take the group current at that time.
		aud.outputAudioMixerGroup = _audio_source.outputAudioMixerGroup;

		// New controls start unused; searchPoolFreeObj or Awake decides which pool holds them.
		SEPoolCtrl ctrl = new SEPoolCtrl();
		ctrl._bUse = false;
		ctrl._srcAudioSource = aud;		//	ともにすぐ参照して使いますので
		ctrl._srcGameObjerct = obj;		//	Destroy用
		ctrl._srcTransform = trans;

		//	フェード管理
		ctrl._bFade = false;
		ctrl._bFadeDest = false;
		ctrl._fFadeStartVol = 0.0f;
		ctrl._fFadeEndVol = 0.0f;
		ctrl._fFadeTimeCount = 0.0f;
		ctrl._fFadeTime = 0.0f;

		ctrl._playName = string.Empty;

		return ctrl;
	}
	//	加算して生成したものを全てDestroyする
	public void ClearExSEPoolObj()
	{
		// Destroy takes effect at the end of the frame. A control still held by a caller then
		// refers to a destroyed source, and its null-guarded methods do nothing.
		_AudioSourceList1UseNum = 0;
		for ( int i = 0 ; i < _AudioSourceList1.Count ; i++ )
		{
			SEPoolCtrl ctrl = _AudioSourceList1[ i ];
			if ( ctrl._srcGameObjerct != null )
			{
				Destroy( ctrl._srcGameObjerct );
			}
		}

		_AudioSourceList1.Clear ();
	}

	// Use this for initialization
	void Awake()
	{
		//	検索用配列を昇順に並び替える
		System.Array.Sort<AudioClipWrapData >( _seSearchList , this );

		//	検索用
		_searchObj = new AudioClipWrapData();
		if ( _searchObj != null )
		{
			_searchObj._name = string.Empty;
		}

		_seQueue = new Queue<string>();
		_playQueue = false;
		_counter = 0.0f;
		_myTrans = transform;
		_isPause = false;

		_userSEVolume = 1.0f;
		_userVoiceVolume = 1.0f;

		ClearExSEPoolObj();

		//	SEPlayer配下にある余分なものを全て削除する
		int num = _myTrans.childCount;
		Transform trans = null;
		// Walks the children from last to first and destroys those present before the fixed slots
		// are built; the count was read first, so the children created below are not included.
		for ( int i = num-1 ; i >= 0 ; i-- )
		{
			//	Transform
			trans = _myTrans.GetChild ( i );
			if ( trans != null )
			{
				Destroy ( trans.gameObject );
			}
		}
		// Every fixed slot is created up front; the array size sets how many sounds play before
		// the extra list grows.
		_AudioSourceList0UseNum = 0;
		for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
		{
			SEPoolCtrl ctrl = makeSEPoolObj();
			_AudioSourceList0[ i ] = ctrl;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Queued names play at volume 1.0 through PlayAudioClip2D, so the user SE volume factor is
		// not applied, though manner mode still mutes them.
		if ( _playQueue )
		{
			if ( _counter <= 0.0f )
			{
				string name = _seQueue.Dequeue();

				AudioClip clip = GetSE( name );
				
				if ( clip != null )
				{
					PlayAudioClip2D( clip , name , 1.0f , false );
					// The wait equals the clip length, for example 0.8 s before the next name. A
					// missing clip leaves _counter at 0, so the next name is tried on the
					// following frame.
					_counter = clip.length;
				}

				if (_seQueue.Count == 0)
				{
					_playQueue = false;
				}
			}
			else
			{
				// The counter uses scaled deltaTime, so the queue stalls while timeScale is 0.
				_counter -= Time.deltaTime;
			}
		}


		float tscale = Time.timeScale;
		// A timeScale of 0 or below counts as paused; only looping sources are paused, so one-shot
		// sounds run to their end.
		if ( tscale <= 0.0f && ! _isPause )
		{
			_isPause = true;
			PauseAll ();
		}
		if ( tscale > 0.0f && _isPause )
		{
			_isPause = false;
			ResumeAll ();
		}
		updatePoolObj();
	}
		
	// 1回再生	
	public float PlaySE(string name)
	{
		// Overloads without a position forward to PlaySE2D with pitch 1; those with a position go
		// to the 3D version.
		return PlaySE2D( name , 1.0f , false , 1.0f );
	}

	// 1回再生(ボリューム指定)	
	public float PlaySE(string name, float volume)
	{
		return PlaySE2D( name , volume , false , 1.0f );
	}

	// ループ再生	
	public float PlaySE(string name, float volume, bool loop)
	{
		return PlaySE2D( name , volume , loop , 1.0f );
	}

	// ピッチ制御可能	
	public float PlaySE(string name, float volume, bool loop, float pitch)
	{
		return PlaySE2D( name , volume , loop , pitch );
	}

	public float PlaySE(string name, Vector3 position)
	{
		return PlaySE (name, position, 1.0f, false);
	}

	public float PlaySE(string name, Vector3 position, float volume, bool loop)
	{
		return PlaySE (name, position, volume, loop, 1.0f);
	}

	/*
	 * 3D空間で再生するAudioSource
	 */
	public float PlaySE( string name, Vector3 position, float volume, bool loop , float pitch)
	{
		// Example: volume 0.5 with a user SE volume of 0.6 plays at 0.3. A result of zero or less,
		// or an unknown name, returns 0 without playing; otherwise the clip length in seconds is
		// returned.
		float vol = volume * _userSEVolume;
		if ( vol <= 0.0f )
		{
			return 0.0f;
		}

		AudioClip clip = GetSE( name );
		
		if ( clip == null )
		{
			return 0.0f;
		}
		PlayAudioClip3D( clip , name , position , vol , loop , pitch );

		return clip.length;
	}

	/*
	 * 2D空間で再生するAudioSource
	 */
	public float PlaySE2D( string name, float volume, bool loop , float pitch)
	{
		float vol = volume * _userSEVolume;
		if ( vol <= 0.0f )
		{
			return 0.0f;
		}

		AudioClip clip = GetSE( name );
		
		if ( clip == null )
		{
			return 0.0f;
		}
		PlayAudioClip2D( clip , name , vol , loop , pitch );

		return clip.length;
	}

	/// <summary>
	/// Uses the same volume gating as PlaySE but takes a loaded clip and returns the slot, so the
	/// caller can fade it, stop it or keep it with AutoDestroy(false); clipname is stored for
	/// Stop(name) and GetSESource.
	/// </summary>
	public SEPoolCtrl PlaySoundEffect( AudioClip clip , string clipname , Vector3 position, float volume, bool loop, float pitch)
	{
		float vol = volume * _userSEVolume;
		if ( vol <= 0.0f )
		{
			return null;
		}
		if ( clip == null )
		{
			return null;
		}
		SEPoolCtrl ctrl = PlayAudioClip3D( clip , clipname , position , vol , loop , pitch );
		return ctrl;
	}
	public SEPoolCtrl PlaySoundEffect2D( AudioClip clip , string clipname , float volume, bool loop, float pitch)
	{
		float vol = volume * _userSEVolume;
		if ( vol <= 0.0f )
		{
			return null;
		}
		if ( clip == null )
		{
			return null;
		}
		SEPoolCtrl ctrl = PlayAudioClip2D( clip , clipname , vol , loop , pitch );

		return ctrl;
	}

	/**
	 * プール内にあるSE再生中AudioSourceを取得する
	 */
	public SEPoolCtrl GetSESource( string name )
	{
		// Searches the fixed pool, then the extra list, and returns the first in-use slot with
		// that name; if several slots play the same name, only one of them is returned.
		if ( _AudioSourceList0UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList0[ i ];
				if ( ctrl._bUse && ctrl._playName == name )
				{
					return ctrl;
				}
			}
		}
		if ( _AudioSourceList1UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList1.Count ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList1[ i ];
				if ( ctrl._bUse && ctrl._playName == name )
				{
					return ctrl;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The manner-mode flag is read from SoundManager's BgmPlayer on every call; when it is set,
	/// the source's volume becomes 0.
	/// </summary>
	public void SetSEVolume(AudioSource src , float volume)
	{
		if (SoundManager.GetBgmPlayer().IsMannerMode())
		{
			volume = 0.0f;
		}
		src.volume = volume * _userSEVolume;
	}

	public void AddSEQueue(string name)
	{
		// Adding while a queue is playing discards the remaining names and stops the queue, so the
		// new name starts a fresh list that waits for PlaySEQueue.
		if (_playQueue)
		{
			_seQueue.Clear();
			_playQueue = false;
		}

		_seQueue.Enqueue(name);
	}

	public void PlaySEQueue()
	{
		// An empty queue does nothing; a zero counter makes the first name play on the next
		// Update.
		if (_seQueue.Count > 0)
		{
			_playQueue = true;
			_counter = 0.0f;
		}
	}

	/// <summary>
	/// Use counts are left unchanged, and updatePoolObj never auto-releases a looping source, so
	/// paused loops keep their slots.
	/// </summary>
	public void PauseAll()
	{
		//	プール内にあるループSEを一時停止
		if ( _AudioSourceList0UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList0[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}

				AudioSource src = ctrl._srcAudioSource;
				if ( src != null && src.loop )
				{
					src.Pause ();
				}
			}
		}
		if ( _AudioSourceList1UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList1.Count ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList1[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}
				
				AudioSource src = ctrl._srcAudioSource;
				if ( src != null && src.loop)
				{
					src.Pause ();
				}
			}
		}
	}
	public void ResumeAll()
	{
		//	プール内にあるループSEを再開
		if ( _AudioSourceList0UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList0[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}
				
				AudioSource src = ctrl._srcAudioSource;
				if ( src != null && src.loop)
				{
					src.Play ();
				}
			}
		}
		if ( _AudioSourceList1UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList1.Count ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList1[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}
				
				AudioSource src = ctrl._srcAudioSource;
				if ( src != null && src.loop)
				{
					src.Play ();
				}
			}
		}
	}
	
	
	/*
	 * SEを停止する
	 */
	public void Stop( string name )
	{
		//	プール内にある指定SEを停止
		if ( _AudioSourceList0UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList0[ i ];
				// Every matching in-use slot in both pools is stopped. Slots with _bAutoDestroy
				// false stay reserved with their name, so their control can call Play again.
				if ( ! ctrl._bUse || ctrl._playName != name )
				{
					continue;
				}
				
				AudioSource src = ctrl._srcAudioSource;
				if ( src != null )
				{
					src.Stop ();
					if ( ctrl._bAutoDestroy )
					{
						src.clip = null;
						ctrl._bUse = false;
						ctrl._playName = string.Empty;
						_AudioSourceList0UseNum--;

					}
				}
			}
		}
		if ( _AudioSourceList1UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList1.Count ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList1[ i ];
				if ( ! ctrl._bUse || ctrl._playName != name )
				{
					continue;
				}
				
				AudioSource src = ctrl._srcAudioSource;
				if ( src != null)
				{
					src.Stop ();
					if ( ctrl._bAutoDestroy )
					{
						src.clip = null;
						ctrl._bUse = false;
						ctrl._playName = string.Empty;
						_AudioSourceList1UseNum--;
					}
				}
			}
		}
	}
	/*
	 * 再生済みのSE全てを停止する
	 */
	public void StopAll()
	{
		// Each in-use slot is stopped; only those with _bAutoDestroy true also drop their clip and
		// name and are released.
		if ( _AudioSourceList0UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList0[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}
				
				AudioSource src = ctrl._srcAudioSource;
				if ( src != null )
				{
					src.Stop ();
					if ( ctrl._bAutoDestroy )
					{
						src.clip = null;
					}
				}
				if ( ctrl._bAutoDestroy )
				{
					ctrl._bUse = false;
					ctrl._playName = string.Empty;
					_AudioSourceList0UseNum--;
				}
			}
		}
		if ( _AudioSourceList1UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList1.Count ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList1[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}
				
				AudioSource src = ctrl._srcAudioSource;
				if ( src != null)
				{
					src.Stop ();
					if ( ctrl._bAutoDestroy )
					{
						src.clip = null;
					}
				}
				if ( ctrl._bAutoDestroy )
				{
					ctrl._bUse = false;
					ctrl._playName = string.Empty;
					_AudioSourceList1UseNum--;
				}
			}
		}
	}

	/// <summary>
	/// Requests "Bundle/SE" downloads for search-list entries that have no clip and for every name
	/// in _seDownloadList. finishLoadSEData attaches clips to search-list entries afterwards.
	/// </summary>
	public void loadSEData()
	{
		AssetBundleManager mgr = AssetBundleManager.Get();
		//	配置しているSE
		foreach ( AudioClipWrapData ls in _seSearchList )
		{
			if ( ls._clip == null )
			{
				//load this asset.
				mgr.DownloadRequest(typeof(AudioClip), "Bundle/SE", ls._name, AssetBundleManager.ePriority.Normal, false);
			}
		}

		//	ダウンロードリストに設定されているSE
		foreach ( string name in _seDownloadList )
		{
			//load this asset.
			mgr.DownloadRequest(typeof(AudioClip), "Bundle/SE", name, AssetBundleManager.ePriority.Normal, false);
		}
	}
	/**
  	*	SE 読み込み関連処理終了
  	*/
	public void finishLoadSEData()
	{
		AssetBundleManager mgr = AssetBundleManager.Get();
		foreach ( AudioClipWrapData ls in _seSearchList )
		{
			// Fills only entries that are still empty; a null result leaves the entry empty, so
			// GetSE falls back to its cache, bundle and Resources lookups.
			if ( ls._clip == null )
			{
				//load this asset.
				AudioClip clip = mgr.GetObjectImmediate(typeof(AudioClip), ls._name, "Bundle/SE") as AudioClip;
				ls._clip = clip;
			}
		}
	}
	/**
  	*	読み込んだSEの開放
  	*/
	public void flashCacheSEData()
	{
		// Clears only the cache list; search-list clips and clips on playing sources stay
		// referenced.
		_seCacheList.Clear ();
	}

	public AudioClip GetSE(string name)
	{
		AudioClip clip = null;
		AudioClipWrapData data = GetSEData ( name );
		if ( data != null )
		{
			clip = data._clip;
		}

		//	検索で発見してくるAssetBundle外のものも格納する。
		//	キャッシュ済であれば、それを利用する。
		bool bSearchCache = false;
		// Holds BinarySearch's result. A negative value is the complement of the insertion point:
		// with cache ["a","c"], "b" yields -2, and ~(-2) = 1 inserts it between them, keeping the
		// order.
		int index = 0;
		//	キャッシュにないようなら
		if( clip == null )
		{
			_searchObj._name = name;
			// Reached only when the search list gave no clip; bSearchCache marks that index is a
			// valid insertion point.
			int idx = _seCacheList.BinarySearch ( _searchObj , this );
			bSearchCache = true;
			index = idx;
			//	発見
			if ( idx >= 0 )
			{
				clip = _seCacheList[idx]._clip;
			}
		}

		//	AssetBundle
		if ( clip == null )
		{
			AssetBundleManager mgr = AssetBundleManager.Get();
			clip = mgr.GetObjectImmediate(typeof(AudioClip), name, "Bundle/SE") as AudioClip;
			//	キャッシュに追加
			if ( clip != null && bSearchCache && index < 0 )
			{
				AudioClipWrapData w = new AudioClipWrapData();
				w._name = name;
				w._clip = clip;
				_seCacheList.Insert ( ~index , w );

				bSearchCache = false;
				index = 0;
			}
			
		}
		//	リソースから直接
		if( clip == null )
		{
			// The path is "Sound/SE/" plus the name, so "x" loads "Sound/SE/x".
			clip = Resources.Load("Sound/SE/"+name) as AudioClip;
			//	キャッシュに追加
			if ( clip != null && bSearchCache && index < 0 )
			{
				AudioClipWrapData w = new AudioClipWrapData();
				w._name = name;
				w._clip = clip;
				_seCacheList.Insert ( ~index , w );
				
				bSearchCache = false;
				index = 0;
			}
		}

		// Null when no lookup found the clip; the play methods then play nothing.
		return clip;
	}
	AudioClipWrapData GetSEData(string name)
	{
		_searchObj._name = name;
		// Depends on Awake's sort with this same comparer; returns the entry or null.
		int count = System.Array.BinarySearch( _seSearchList , _searchObj , this );
		if ( count >= 0 )
		{
			return _seSearchList[ count ];
		}
		return null;
	}

	public SEPoolCtrl PlayVoice(string name, Vector3 position, float volume)
	{
		// Loads the voice from "Bundle/Voice" on every call, with no cache. A null result passes
		// through the cast, and the call then returns null.
		AudioClip clip = (AudioClip)( AssetBundleManager.Get().GetObjectImmediate(typeof(AudioClip), name, "Bundle/Voice") );
		return PlayVoice(clip, name, position, volume, 1.0f);
	}

	public SEPoolCtrl PlayVoice(string name, Vector3 position, float volume, float pitch)
	{
		AudioClip clip = (AudioClip)( AssetBundleManager.Get().GetObjectImmediate(typeof(AudioClip), name, "Bundle/Voice") );
		return PlayVoice(clip, name, position, volume, pitch);
	}

	/// <summary>
	/// position is not passed on; voices play in 2D, never loop, and use the user voice volume.
	/// </summary>
	public SEPoolCtrl PlayVoice(AudioClip clip , string clipname , Vector3 position, float volume, float pitch)
	{
		float vol = volume * _userVoiceVolume;
		if ( vol <= 0.0f )
		{
			return null;
		}
		if ( clip == null )
		{
			return null;
		}
		return PlayAudioClip2D ( clip , clipname , vol , false , pitch );
	}

	SEPoolCtrl PlayAudioClip3D( AudioClip clip , string clipname , Vector3 position, float volume, bool loop)
	{
		return PlayAudioClip3D (clip, clipname, position, volume, loop, 1.0f);
	}

	SEPoolCtrl PlayAudioClip2D( AudioClip clip , string clipname , float volume, bool loop)
	{
		return PlayAudioClip2D( clip , clipname , volume , loop , 1.0f );
	}

	/// <summary>
	/// searchPoolFreeObj may return null, and this method then returns null. Manner mode plays at
	/// volume 0 instead of skipping, so the slot stays occupied and the name can still be found.
	/// spatialBlend 0 makes the sound ignore distance.
	/// </summary>
	SEPoolCtrl PlayAudioClip2D( AudioClip clip , string clipname , float volume, bool loop , float pitch )
	{
		if ( clip == null )
		{
			return null;
		}

		if (SoundManager.GetBgmPlayer().IsMannerMode())
		{
			volume = 0.0f;
		}

		SEPoolCtrl ctrl = searchPoolFreeObj();
		if ( ctrl != null && ctrl._srcAudioSource != null )
		{
			ctrl._bUse = true;
			//	SourceとObjectは一緒に使っているので,作りの段階でnullになってない限りは大丈夫
			GameObject src_obj = ctrl._srcGameObjerct;
			AudioSource src = ctrl._srcAudioSource;
			if ( src_obj != null && src != null )
			{
				ctrl._srcTransform.localPosition = Vector3.zero;
				ctrl._playName = clipname;
				src.clip = clip;
				src.volume = volume;
				src.loop = loop;
				src.pitch = pitch;
				src.spatialBlend = 0.0f;
				src.Play();

				return ctrl;
			}
		}

		return null;
	}

	SEPoolCtrl PlayAudioClip3D( AudioClip clip , string clipname , Vector3 position, float volume, bool loop , float pitch )
	{
		if ( clip == null )
		{
			return null;
		}

		if (SoundManager.GetBgmPlayer().IsMannerMode())
		{
			volume = 0.0f;
		}

		SEPoolCtrl ctrl = searchPoolFreeObj();
		if ( ctrl != null && ctrl._srcAudioSource != null )
		{
			ctrl._bUse = true;
			//	SourceとObjectは一緒に使っているので,作りの段階でnullになってない限りは大丈夫
			GameObject src_obj = ctrl._srcGameObjerct;
			AudioSource src = ctrl._srcAudioSource;
			if ( src_obj != null && src != null )
			{
				// localPosition places the sound relative to the player's own transform, and
				// spatialBlend 1 gives full 3D attenuation.
				ctrl._srcTransform.localPosition = position;
				ctrl._playName = clipname;
				src.clip = clip;
				src.volume = volume;
				src.loop = loop;
				src.pitch = pitch;
				src.spatialBlend = 1.0f;
				src.Play();
				
				return ctrl;
			}
		}
		
		return null;
	}


	/// <summary>
	/// While the fixed count is below the array length, this takes the first free fixed slot;
	/// otherwise it reuses a free extra slot or appends a new one. Example: 24 fixed slots and 2
	/// extra slots all busy create a third, giving counts 24 and 3. The extra list grows until
	/// ClearExSEPoolObj runs.
	/// </summary>
	SEPoolCtrl searchPoolFreeObj()
	{
		//	管理していたもの
		SEPoolCtrl ctrl = null;
		if ( _AudioSourceList0UseNum >= _AudioSourceList0.Length )
		{
			//	加算して生成したもの
			if ( _AudioSourceList1UseNum < _AudioSourceList1.Count )
			{
				for (  int i = 0 ; i < _AudioSourceList1.Count ; i++ )
				{
					SEPoolCtrl ec = _AudioSourceList1[ i ];
					if ( ec._bUse )
					{
						continue;
					}
					ctrl = ec;
					_AudioSourceList1UseNum++;
					break;
				}
			}
			if ( ctrl == null )
			{
				SEPoolCtrl new_ctrl = makeSEPoolObj();
				_AudioSourceList1.Add( new_ctrl );

				_AudioSourceList1UseNum++;

				ctrl = new_ctrl;
			}
		}
		else
		{
			//	管理内から探す
			for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
			{
				SEPoolCtrl ec = _AudioSourceList0[ i ];
				if ( ec._bUse )
				{
					continue;
				}
				ctrl = ec;
				_AudioSourceList0UseNum++;
				break;
			}
		}

		if ( ctrl != null )
		{
			// Clears the stop request, auto-destroy and fade flags from the slot's previous use;
			// callers then set clip, volume, loop and pitch.
			ctrl._bReqStop = false;
			ctrl._bAutoDestroy = true;
			//	フェード初期化
			ctrl._bFade = false;
		}
		return ctrl;
	}

	
	/*
	 * SEプール更新用
	 * Destroyリクエスト済,再生終了したもののAudioSource情報を空けておく
	 */
	void updatePoolObj()
	{
		// Scaled deltaTime, so fades freeze while timeScale is 0.
		float delta_time = Time.deltaTime;

		if ( _AudioSourceList0UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList0.Length ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList0[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}
				// The fade step runs before the release check, so a destroying fade frees its slot
				// in the same pass.
				if ( ctrl._bFade )
				{
					ctrl.update_fade( delta_time );
				}
				AudioSource fsrc = ctrl._srcAudioSource;
				bool bDestroy = false;
				//	破棄リクエスト条件成立
				if ( ctrl._bReqStop )
				{
					bDestroy = true;
				}
				else if ( ctrl._bAutoDestroy && ! fsrc.loop && ! fsrc.isPlaying  )
				{
					// A non-looping source paused through SEPoolCtrl.Pause reports isPlaying false
					// and is released on this pass. Looping sources are freed only by _bReqStop,
					// Stop or StopAll.
					bDestroy = true;
				}

				if ( bDestroy )
				{
					ctrl._bUse = false;
					ctrl._playName = string.Empty;
					fsrc.clip = null;
					_AudioSourceList0UseNum--;
				}
			}
		}
		if ( _AudioSourceList1UseNum > 0 )
		{
			for ( int i = 0 ; i < _AudioSourceList1.Count ; i++ )
			{
				SEPoolCtrl ctrl = _AudioSourceList1[ i ];
				if ( ! ctrl._bUse )
				{
					continue;
				}
				if ( ctrl._bFade )
				{
					ctrl.update_fade( delta_time );
				}
				
				AudioSource fsrc = ctrl._srcAudioSource;
				bool bDestroy = false;
				//	破棄リクエスト条件成立
				if ( ctrl._bReqStop )
				{
					bDestroy = true;
				}
				else if ( ctrl._bAutoDestroy && ! fsrc.loop && ! fsrc.isPlaying  )
				{
					bDestroy = true;
				}
				
				if ( bDestroy )
				{
					ctrl._bUse = false;
					ctrl._playName = string.Empty;
					fsrc.clip = null;
					_AudioSourceList1UseNum--;
				}
			}
		}
	}
}
