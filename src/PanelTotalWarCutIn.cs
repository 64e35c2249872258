/*
 * Shows a cut-in overlay that loads one character texture from an asset bundle on Awake. It keeps
 * the character hidden for a third of a second, then shows it and plays its animation once. OK and
 * cancel taps, and the Android back button while the tweener faces forward, go to the callback set
 * by BringIn. Dismiss plays the tween in reverse, and a Dismiss(true) lets TweenEventReceiver
 * destroy the object once the tween is no longer playing forward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PanelTotalWarCutIn : MonoBehaviour
{

	public UITweener		_tweener = null;
	public GameObject		_touchBlock = null;
	public GameObject		_chara;
	public Animation		_anim;

	private System.Action< bool >	_callback = null;
	private bool					_destroy = false;

	private enum AssetBundleType
	{
		Chara = 0,

		Max
	}
	private string[] _assetBundleName = new string[]
	{
		"cha_2d_whole_00003"
	};
	
	private string[] _assetBundlePath = new string[]
	{
		"Bundle/Trimmed_Whole"
	};

	public UITexture[] _AssetBundleTexture;
	private bool _assetBundleReady = false;

	//====================================
	//シーケンス
	//====================================
	enum Sequense
	{
		None = 0 ,			// 処理無し
		CutIn ,				// 演出
		
		End , 				// 最後

		Max
	}
	
	Sequense		_seq;

	private void SetSequence( Sequense seq )
	{
		// Resetting the timer makes each state measure its time from its own entry.
		_seq = seq;
		_sequenseTime = 0.0f;
	}

	private void Awake()
	{
		_callback = null;
		_destroy = false;

		SetSequence( Sequense.CutIn );

		_chara.SetActive(false);

		RequestAssetBundle();
	}

	float 			_sequenseTime;

	private void Update()
	{
		_sequenseTime += Time.deltaTime;
		switch( _seq )
		{
		case Sequense.None:
			break;

		case Sequense.CutIn:
			// The timer starts from zero in Awake, so the character appears about 0.33 seconds
			// after creation. Moving to End makes this run only once.
			if( _sequenseTime > (1.0f / 3.0f) )
			{
				_chara.SetActive(true);
				_anim.Play();

				SetSequence( Sequense.End );
			}
			break;
		case Sequense.End:
			break;
		case Sequense.Max:
			break;
		}

		// アンドロイドBack処理
		if (SequenceManager.IsAndroidBack() &&
			!SequenceManager.GetBlockFlag())
		{
			// Back does nothing until BringIn has set a callback, and it acts only while the
			// tweener direction is Forward.
			if (_callback != null)
			{
				if (_tweener.direction == AnimationOrTween.Direction.Forward)
				{
					// アンドロイドのバックCancel処理が流用できる
					SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
					OnTapCancel();
				}
			}
		}
	}

	//====================================
	// 外部からの API
	//====================================
	public void Initialize(SeqMap seqMap)
	{

	}
	
	public void BringIn( System.Action< bool > callback )
	{
		_callback = callback;
	}

	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		// The flag is read later by TweenEventReceiver, so Dismiss(false) only hides the overlay
		// and keeps the object.
		_destroy = destroy;
	}

	private void TweenEventReceiver()
	{
		if (!_destroy)
		{
			return;
		}


		// Destroys the object only when the tweener is not playing forward, which is the reverse
		// play started by Dismiss.
		if (_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}

	//====================================
	// UI のコールバック
	//====================================
	
	public void OnTapCancel()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		// BringIn must have set the callback first, because this invokes it without a null check.
		_callback(false);
	}


	public void OnTapOk()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		_callback(true);
	}

	//====================================
	// AssetBundle のローディング
	//====================================
	private void RequestAssetBundle()
	{
		_assetBundleReady = false;

		for ( int i = 0; i < _assetBundleName.Length; ++ i )
		{
			AssetBundleManager.Get().LoadRequest(
				typeof( Texture2D ),
				_assetBundlePath[i],
				_assetBundleName[i],
				AssetBundleManager.ePriority.High,
				false,
				true
				);
		}
		StartCoroutine( "LoadAssetBundle" );
	}
	
	//====================================
	// AssetBundle のローディング完了待ち
	//====================================
	private IEnumerator LoadAssetBundle()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D	tex = null;

		for ( int i = 0; i < _assetBundleName.Length; ++ i )
		{
			tex = null;
			// Polls once per frame until the bundle manager returns the texture.
			while(tex == null)
			{
				tex = bundleManager.GetObject( typeof( Texture2D ) , _assetBundleName[i] , null ) as Texture2D;
				yield return null;
			}
			
			// Needs _AssetBundleTexture to have at least one element for each bundle name, because
			// there is no length check here.
			if ( _AssetBundleTexture[i] != null )
			{
				_AssetBundleTexture[i].mainTexture = tex;
				_AssetBundleTexture[i].enabled = true;
				_AssetBundleTexture[i].MarkAsChangedLite();
			}
		}
		_assetBundleReady = true;
		yield return null;
	}

	//====================================
	// デストラクタ
	//====================================
	private void OnDestroy()
	{
		// Stops the polling by the same name that RequestAssetBundle used to start it.
		StopCoroutine( "LoadAssetBundle" );
	}
}
