/*
 * Runs a result cut-in that shows a message and a character image loaded from an asset bundle,
 * then waits for a tap to report back through a callback. Initialize sets the text and texture
 * name, starts the CutIn sequence and requests the texture. Update reveals the character and plays
 * its animation about 0.83 s later. The first tap skips the animations to their end. A later tap
 * plays a sound and calls the callback given to BringIn with true. Dismiss plays the tween
 * backwards so that TweenEventReceiver can destroy the object, if destruction was requested.
 */
using UnityEngine;
using System.Collections;

public class PanelResultCutIn : MonoBehaviour {

    public UITweener _tweener;
	public UITweener _tweener0;
	public GameObject _touchBlock;
	public UILabel _Message;
	public GameObject _chara;

	public Animation _anim;

    private enum Sequense
    {
        None,
        CutIn,
        End,
		Max
    };

	/// <summary>
	/// Resets the per-sequence timer so each step measures time from its own start.
	/// </summary>
	private void SetSequence(Sequense seq)
	{
		_seq = seq;
		_sequenseTime = 0;
	}
	[SerializeField]
    private System.Action<bool> _callback;
    private bool _destroy;

	private bool _bSkip;
	/// <summary>
	/// Counts down in Update; while it is positive, a tap after a skip is ignored.
	/// </summary>
	private float _skipTime;

	private Sequense _seq;
	private float _sequenseTime;

	public UITexture[] _AssetBundleTexture;
	private bool _assetBundleReady;
	/// <summary>
	/// Holds one name per _AssetBundleTexture slot, in the same order; Initialize overwrites the
	/// first name.
	/// </summary>
	private string[] _assetBundleName = new string[]{
		"cha_2d_whole_00003",
	};

	private enum AssetBundleType
	{
		Chara,

		Max,
	}

    public void Awake()
    {
        _callback = null;
        _destroy = false;
		_bSkip = false;
		_skipTime = 0;
    }

	public void Update()
	{
		float dt = Time.deltaTime;

		_sequenseTime += dt;
		_skipTime -= dt;

		switch (_seq)
		{
		case Sequense.None:
			break;

		case Sequense.CutIn:
			{
				// The character stays hidden until this delay has passed since the sequence began.
				if (_sequenseTime > 0.8333333f)
				{
					_chara.SetActive(true);
					_anim.Play();
					SetSequence(Sequense.End);
				}
			}
			break;

		case Sequense.End:
			break;

		case Sequense.Max:
			break;
		}
	}

    public void Initialize(string message,string filename)
    {
		_Message.text = message;
		// This must happen before RequestAssetBundle, which reads the name.
		_assetBundleName[0] = filename;

        SetSequence(Sequense.CutIn);

		_chara.SetActive(false);

		RequestAssetBundle();
    }

	private void RequestAssetBundle()
	{
		_assetBundleReady = false;
		AssetBundleManager abManager = AssetBundleManager.Get();
		for (int i = 0; i < _assetBundleName.Length; ++i)
		{
			// A texture the manager already holds is shown at once; otherwise a high-priority load
			// is requested and the slot stays disabled, so the coroutine knows to wait for it.
			Texture2D objTex = abManager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;
			if (objTex == null)
			{
				string bundle = "Bundle/Trimmed_Whole";
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), bundle, _assetBundleName[i], AssetBundleManager.ePriority.High, false, true);
				_AssetBundleTexture[i].enabled = false;
			}
			else
			{
				_AssetBundleTexture[i].mainTexture = objTex;
				_AssetBundleTexture[i].enabled = true;
				_AssetBundleTexture[i].MarkAsChangedLite();
			}
		}
		StartCoroutine("LoadAssetBundle");
	}

	private IEnumerator LoadAssetBundle()
	{
		AssetBundleManager abManager = AssetBundleManager.Get();
		Texture2D objTex = null;
		for (int i = 0; i < _assetBundleName.Length; ++i)
		{
			if (_AssetBundleTexture[i].enabled)
			{
				// 読み込み済みテクスチャ
				continue;
			}
			objTex = null;
			// Polls once per frame until the manager returns the texture, with no timeout.
			while (objTex == null)
			{
				objTex = abManager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;
				yield return null;
			}
			_AssetBundleTexture[i].mainTexture = objTex;
			_AssetBundleTexture[i].enabled = true;
			_AssetBundleTexture[i].MarkAsChangedLite();
		}
		_assetBundleReady = true;
		yield return null;
	}

	public void OnDestroy()
	{
		// Stopped by name, matching the string passed to StartCoroutine.
		StopCoroutine("LoadAssetBundle");
	}

    public void BringIn(System.Action<bool> callback)
    {
        _callback = callback;
    }

    public void Dismiss(bool destroy)
    {
        _touchBlock.SetActive(false);
        _tweener.Play(false);
        _destroy = destroy;
    }

    void TweenEventReceiver()
    {
        if (!_destroy)
        {
            return;
        }

        // Destroys only after the backward play that Dismiss started, not after the forward entry
        // tween.
        if (_tweener.direction != AnimationOrTween.Direction.Forward)
        {
            gameObject.SetActive(false);
            NGUITools.Destroy(gameObject);
        }
    }

	public void OnTap()
	{
		bool bSkip = skipAnim();
		if (bSkip)
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			return;
		}

		// Blocks the callback for 0.3 s after a skip during End, so one quick double tap does not
		// both skip and continue.
		if (_skipTime > 0)
		{
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_callback(true);
	}

	public bool skipAnim()
	{
		// A skip happens at most once per instance.
		if (_bSkip)
		{
			return false;
		}

		switch (_seq)
		{
			case Sequense.CutIn:
				{
					// If the tap comes before the delayed reveal, the character is shown and its
					// animation started right away.
					if (!_anim.isPlaying)
					{
						_chara.SetActive(true);
						_anim.Play();
						SetSequence(Sequense.End);
					}
					_tweener.ResetForward(false);
					_tweener0.ResetForward(false);
					
					AnimationClip clip = _anim.clip;
					float endTime = clip.length;
					string name = clip.name;
					AnimationState state = _anim[name];
					// Setting the state time to the clip length jumps the animation to its final
					// pose.
					state.time = endTime;

					_bSkip = true;
					return true;
				}

			case Sequense.End:
				{
					if (_anim.isPlaying)
					{
						_tweener.ResetForward(false);
						_tweener0.ResetForward(false);

						AnimationClip clip = _anim.clip;
						float endTime = clip.length;
						string name = clip.name;
						AnimationState state = _anim[name];
						state.time = endTime;

						_skipTime = 0.3f;
						_bSkip = true;
						return true;
					}
				}
				break;
		}

		return false;
	}
}
