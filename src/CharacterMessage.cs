/*
 * Shows a character cut-in with a message box. BringIn starts the open tween and the in-animation,
 * and Update moves the sequence from CutIn to Disp once the animation stops. Initialize loads the
 * character texture on its own: it uses an already loaded bundle object or requests one, falling
 * back to a default bundle when the file is not on the server. LoadAssetBundle then waits for that
 * texture. Once Disp is reached, a tap or the Android back key calls the callback given to
 * BringIn. Dismiss plays the closing tween, and TweenEventReceiver deactivates the object when the
 * reverse tween ends.
 */
using UnityEngine;
using System.Collections;

public class CharacterMessage : MonoBehaviour
{
	private const string DefaultCharacterBundleName = "cha_2d_whole_13001";

	public GameObject _base;
    public UITweener _tweenerA;
    public UITweener _tweenerB;
    public GameObject _touchBlock;
    public UILabel _message;
  	public GameObject _characterObj;
  	public Animation _charaAnimation;
	
	private bool _isShow = false;
	private System.Action<bool> _callback = null;
	/// <summary>
	/// Awake is the only place shown that clears this flag, so after one skip, later taps skip
	/// nothing and go straight to the callback.
	/// </summary>
	private bool _bSkip = false;	
	private bool _isDismiss = false;
	private enum Sequense
	{
		None = 0,
		CutIn,
		Disp,
		Dismiss,
		End,
		Max
	}
	private Sequense _seq = Sequense.None;
	
	private void SetSequence(Sequense seq)
	{
		_seq = seq;
	}
	
	void Awake()
	{
		_callback = null;
		_bSkip = false;
		_isDismiss = false;
        _isShow = false;
		_base.SetActive(false);
	}

	void Update()
	{
		// The back key is honoured only in Disp, so it cannot fire during the cut-in.
		if( SequenceManager.IsAndroidBack() ) {
			if( Sequense.Disp == _seq ) {	// 表示が完了してからの操作を受け付ける。
				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_callback( true );
			}
		}
		switch(_seq)
		{
		case Sequense.None:
			break;
		case Sequense.CutIn:
          	if(!_charaAnimation.isPlaying)
           	{
           		SetSequence(Sequense.Disp);
           	}
			break;
		case Sequense.Disp:
			break;
		case Sequense.Dismiss:
			break;
		case Sequense.End:
			break;
		}
	}

	////////////////////////////////////////////
	// テクスチャ読み込み系
	////////////////////////////////////////////
	public UITexture _assetBundleTexture = null;
	private string _assetBundleShortPath = null;
	private string _assetBundleLongPath = null;
	private string _assetBundleName = null;
	private bool _assetBundleReady = false;
	
	/// <summary>
	/// Returns true only when a load was requested for the given file. It returns false when the
	/// texture was already loaded or the default bundle was used.
	/// </summary>
	public bool Initialize(string shortPath, string longPath, string fileName)
	{
		_assetBundleTexture.mainTexture = null;
		_assetBundleTexture.enabled = false;
		_assetBundleShortPath = shortPath;
		_assetBundleLongPath = longPath;
		_assetBundleName = fileName;
		bool ret = RequestAssetBundle();
		return ret;
	}

	private bool RequestAssetBundle()
	{
		bool ret = false;
		_assetBundleReady = false;

		AssetBundleManager bundleManager = AssetBundleManager.Get();

		Texture2D tex = (bundleManager.GetObject(typeof(Texture2D), _assetBundleName) as Texture2D);
		if( null == tex )
		{
			if (DataManager.file.isServerFileExists(_assetBundleShortPath, _assetBundleName))
			{
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), _assetBundleLongPath,
				                                     _assetBundleName,
				                                     AssetBundleManager.ePriority.High,
				                                     false, true);
				
				_assetBundleTexture.enabled = false;
				
				ret = true;
			}
			else
			{
				// The field is overwritten so LoadAssetBundle waits for the default texture
				// instead.
				_assetBundleName = DefaultCharacterBundleName;
				
				if (DataManager.file.isServerFileExists("Blacksmith", _assetBundleName))
				{
					AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Blacksmith",
					                                     _assetBundleName,
					                                     AssetBundleManager.ePriority.High,
					                                     false, true);
					
					_assetBundleTexture.enabled = false;
				}
			}
		}
		else
		{
			_assetBundleTexture.mainTexture = tex;
			_assetBundleTexture.enabled = true;
			_assetBundleTexture.MarkAsChangedLite();
		}
		
		
		// Started in every case. When the texture is already shown, it only marks the bundle as
		// ready.
		StartCoroutine("LoadAssetBundle");
		
		return ret;
	}

	IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		
		Texture2D tex = null;
		// A disabled texture means it was not yet available, so poll each frame until the bundle
		// manager returns it.
		if (_assetBundleTexture.enabled == false)
		{
			tex = null;
			while (tex == null)
			{
				tex = (bundleManager.GetObject(typeof(Texture2D), _assetBundleName) as Texture2D);
				yield return null;
			}
			
			_assetBundleTexture.mainTexture = tex as Texture2D;
			_assetBundleTexture.enabled = true;
			_assetBundleTexture.MarkAsChangedLite();
		}		
		
		_assetBundleReady = true;
		
		yield return null;
	}

	private void OnDestroy()
	{
		StopCoroutine("LoadAssetBundle");
	}

	////////////////////////////////////////////
	
	public bool IsShow()
	{
		return _isShow;
	}
		
	public void BringIn( System.Action<bool> callback, string message )
	{
		_isDismiss = false;
        _isShow = true;
        _message.text = message;
		_base.SetActive(true);
        _tweenerA.Play(true);
		_charaAnimation.Play("Alchemy_CharacterMessage_In");
		SetSequence(Sequense.CutIn);
		_callback = callback;
    }

    public void Dismiss()
    {
      	SetSequence(Sequense.Dismiss);
      
		_tweenerA.Play(false);
		_charaAnimation.Play("Alchemy_CharacterMessage_Out");
    }
	
	// アニメーション終了時に呼ばれるイベントレシーバ。
	public void TweenEventReceiver()
	{
		if( _tweenerA.direction != AnimationOrTween.Direction.Forward ) {
			// 帰りのアニメーションが終了した
			SetSequence(Sequense.End);
			_touchBlock.SetActive( false );
			this.gameObject.SetActive( false );
			_isShow = false;
		}
	}
	
	public void OnTap()
	{
		// A tap that skips the cut-in only plays the sound, and the callback waits for a later
		// tap.
		bool bSkip = SkipAnimation();
		if (bSkip)
		{
			SoundManager.GetSePlayer().PlaySE ("SE_FIX");
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE ("SE_FIX");
		_callback (true);
	}

	/// <summary>
	/// During CutIn this jumps both tweens and the current clip to their end, by setting the state
	/// time to the clip length. It returns false in any other state, or once a skip has happened.
	/// </summary>
	public bool SkipAnimation()
	{
		if (_bSkip) return false;
      
      switch(_seq)
      {
        case Sequense.CutIn:
          // キャラクター演出を終了させる。
          if( !_charaAnimation.isPlaying ) {
          	// キャラクター演出再生中でないのなら実行する。
			_characterObj.SetActive(true);
            _charaAnimation.Play();
            SetSequence (Sequense.End);
          }
          
          _tweenerA.ResetForward( false );
          _tweenerB.ResetForward( false );
          
          AnimationClip clip = _charaAnimation.clip;
          float endTime = clip.length;
          string animationName = clip.name;
          AnimationState state = _charaAnimation[animationName];
          state.time = endTime;
          
          _bSkip = true;
          return true;
        case Sequense.Disp:
          break;
        case Sequense.Dismiss:
          break;
        case Sequense.End:
          break;
      }

      return false;
    }
}
