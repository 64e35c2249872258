/*
 * Plays the cut-in shown when a rampaging raid boss appears, then waits for a tap to close.
 * Initialize fills the boss labels from the owned raid info, starts every animation, enters
 * WindowIn and loads two banner textures. Update polls the state: once all animations stop, it
 * goes to ShowTipsIn if the one-time tip has never been shown, or else to Wait. ShowTipsIn opens
 * the tip dialog after 0.3 s, and its OK button leads to Wait. Wait subscribes the tap handler,
 * and a later tap moves to WindowOut, which unsubscribes and calls the BringIn callback with
 * false, so BringIn must have set it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelCoopRaidCutIn : MonoBehaviour
{
	public enum SequenceType
	{
		None = 0,
		WindowIn,
		Wait,
		WindowOut,
        ShowTipsIn,
        ShowTipsWait,
		Max,
	};

    public enum TipsType
    {
        CoopRaid = 0,
        Max,
    };

    private enum AssetBundleType
    {
		EventChara = 0,
		EventCharaEff,
		Max,
	}


    public UITweener _tweener;

    public UnityEngine.GameObject _touchBlock;

    /// <summary>
    /// Set by BringIn and invoked with false on entering WindowOut, with no null check.
    /// </summary>
    private System.Action<bool> _callback;

    /// <summary>
    /// Set by Dismiss; TweenEventReceiver destroys the panel only when it is true.
    /// </summary>
    private bool _destroy;

    private bool _selected;

    private SequenceType _currentType;
    private SequenceType _lastType;
    /// <summary>
    /// Seconds since the last real state change; Update adds to it each frame and ChangeSequence
    /// resets it.
    /// </summary>
    private float _sequenceCounter;

    public UILabel _labelMessage;

    public UILabel _labelHP;

    public UILabel[] _labelName;

    public Animation[] _anim;

    public UITexture[] _AssetBundleTexture;

    /// <summary>
    /// Parallel to _assetBundlePath and _AssetBundleTexture, all indexed by the same i, so the
    /// texture array needs at least this many entries.
    /// </summary>
    private string[] _assetBundleName =
    {
        "RaidBossCutin",
        "RaidBossCutin"
    };

    private string[] _assetBundlePath =
    {
        "Bundle/RaidBanner",
        "Bundle/RaidBanner"
    };
    
    /// <summary>
    /// Set false when loading starts and true when LoadAssetBundle has filled every slot.
    /// </summary>
    private bool _assetBundleReady;

    public GameObject _nullCommonDialog;

    private PanelCommonDialog _commonDialog;

    /// <summary>
    /// Key prefix for the tip flag; the TipsType number is appended, so CoopRaid uses
    /// "PanelCoopRaidCutIn0", and a stored 1 means the tip was shown.
    /// </summary>
    public static string _playerPrefs = "PanelCoopRaidCutIn";

	void Awake()
	{	
        _callback = null;
		_destroy = false;
		_selected = false;

        _currentType = SequenceType.None;
        _lastType = SequenceType.None;
	}

    void Update()
    {
        // The counter runs in every state, but the timed checks only matter after ChangeSequence
        // has zeroed it.
        _sequenceCounter += Time.deltaTime;

        switch (_currentType)
        {
            case SequenceType.None:
            break;
            case SequenceType.WindowIn:
            {
                bool result = false;
                // Stays in WindowIn while any animation is still playing; all of them must have
                // finished before moving on.
                for (int i = 0; i < _anim.Length; i++)
                {
                    if (_anim[i].isPlaying)
                    {
                        result = true;
                    }
                }
                if(result == false)
                {
                    if(IsShowTips(TipsType.CoopRaid) == true)
                    {
                        ChangeSequence(SequenceType.ShowTipsIn, 0);
                    }
                    else
                    {
                        ChangeSequence(SequenceType.Wait, 0);
                    }
                }
            }
            break;
            case SequenceType.Wait:
            break;
            case SequenceType.WindowOut:
            {
                //何もしない
            }
            break;
            case SequenceType.ShowTipsIn:
            {
                // Waits 0.3 s after entering ShowTipsIn before opening the dialog; moving to
                // ShowTipsWait right away stops it opening twice.
                if(_sequenceCounter > 0.3f)
                {
                    ShowTips(TipsType.CoopRaid);
                    ChangeSequence(SequenceType.ShowTipsWait, 0);
                }
            }
            break;
            case SequenceType.ShowTipsWait:
            break;
            case SequenceType.Max:
            break;
            default:
            break;
        }
    }	


    public void Initialize()
    {
        // Any null along raid, owned info or boss parameters leaves the matching labels as they
        // were; the animations and loading still run.
        if (DataManager.raid != null)
        {
            RaidInfo info = DataManager.raid.GetOwnedInfo();
            if (info != null)
            {
                if (info.boss_param != null)
                {
                    _labelHP.text = "HP" + info.boss_param.hpMax;
                    charaParameter link = DataManager.chara.get(info.boss_param.boss_eneid);
                    if(link != null)
                    {
                        for(int i = 0; i < _labelName.Length; i++)
                        {
                            _labelName[i].text = "暴走"+ link.name;
                        }
                    }
                }
                _labelMessage.text = info.boss_comment;
            }
        }

        for (int i = 0; i < _anim.Length; i++)
        {
            _anim[i].Play();
        }

        // Entering WindowIn here is what lets Update start watching the animations.
        ChangeSequence(SequenceType.WindowIn, 0);

        RequestAssetBundle();
    }

    void RequestAssetBundle()
    {
        _assetBundleReady = false;
        AssetBundleManager manager = AssetBundleManager.Get();
        for (int i = 0; i < _assetBundleName.Length; i++)
        {
            // A texture already held by the manager is shown at once. Otherwise a high-priority
            // load is queued and the widget stays hidden until LoadAssetBundle finds it.
            Texture2D tex = manager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;
            if (tex == null)
            {
                AssetBundleManager.Get().LoadRequest(typeof(Texture2D), _assetBundlePath[i], _assetBundleName[i], AssetBundleManager.ePriority.High, false, true);
                _AssetBundleTexture[i].enabled = false;
                _AssetBundleTexture[i].cachedGameObject.SetActive(false);
            }
            else
            {
                _AssetBundleTexture[i].mainTexture = tex;
                _AssetBundleTexture[i].enabled = true;
                _AssetBundleTexture[i].MarkAsChangedLite();
                _AssetBundleTexture[i].cachedGameObject.SetActive(true);
            }
        }
        // Started by name so that OnDestroy can stop it by the same name.
        StartCoroutine("LoadAssetBundle");
    }

    IEnumerator LoadAssetBundle()
    {
        AssetBundleManager bundleManager = AssetBundleManager.Get();
        Texture2D Tex = null;
        for (int i = 0; i < _assetBundleName.Length; i++)
        {
            // Slots filled synchronously in RequestAssetBundle stay enabled and are skipped.
            if (_AssetBundleTexture[i].enabled == true)
                continue;

            Tex = null;
            // Polls once per frame until the manager returns the texture. Slots are handled in
            // order, so a later slot waits for every earlier one.
            while (Tex == null)
            {
                Tex = bundleManager.GetObject(typeof(Texture2D), _assetBundleName[i], null) as Texture2D;

                yield return null;
            }
            _AssetBundleTexture[i].mainTexture = Tex;
            _AssetBundleTexture[i].enabled = true;
            _AssetBundleTexture[i].MarkAsChangedLite();
            _AssetBundleTexture[i].cachedGameObject.SetActive(true);
           
        }
        _assetBundleReady = true;
        yield return null;
    }

    void OnDestroy()
    {
        StopCoroutine("LoadAssetBundle");
    }

    public void ChangeSequence(SequenceType type, int param)
    {
        // Re-entering the current state does nothing: the counter keeps running and the tap
        // handler is not subscribed a second time.
        if (_currentType == type)
        {
            return;
        }

        _lastType = _currentType;
        _currentType = type;

        _sequenceCounter = 0f;

        switch (_currentType)
        {
            case SequenceType.None:
            break;
            case SequenceType.WindowIn:
            break;
            case SequenceType.Wait:
            {
                //タップ有効
                FingerGestures.OnFingerTap += PanelCoopRaidCutIn_OnFingerTap;
                SequenceManager.ShowTouchPlease(true);
            }
            break;
            case SequenceType.WindowOut:
            {
                FingerGestures.OnFingerTap -= PanelCoopRaidCutIn_OnFingerTap;
                SequenceManager.ShowTouchPlease(false);
                // Reports false to the caller of BringIn; a null callback here would throw.
                _callback(false);
            }
            break;
            case SequenceType.ShowTipsIn:
            break;
            case SequenceType.ShowTipsWait:
            break;
            case SequenceType.Max:
            break;
            default:
            break;
        }
    }

	public void BringIn(System.Action<bool> callback)
    {
        _callback = callback;
		// ResetForward restarts the tween from its start so each BringIn plays the full forward
		// motion.
		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;
	}

	public void Dismiss(bool destroy)
	{
        _touchBlock.SetActive(false);
		_tweener.Play(false);
		// The destroy choice is only acted on by TweenEventReceiver once the reverse tween reports
		// back.
		_destroy = destroy;
	}

	private void TweenEventReceiver()
	{
		// With Dismiss(false) the panel is only hidden by the tween and can be brought in again.
		if (!_destroy) return;

		// A non-forward direction means the tween was played in reverse by Dismiss, so the panel
		// is deactivated and then destroyed.
		if (_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}


	private void PanelCoopRaidCutIn_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
        if (_selected) return;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        switch (_currentType)
        {
            case SequenceType.None:
            break;
            case SequenceType.WindowIn:
            break;
            case SequenceType.Wait:
            {
                // Taps within 0.1 s of entering Wait are ignored; the SE above still plays for
                // them.
                if (_sequenceCounter > 0.1f)
                {
                    ChangeSequence(SequenceType.WindowOut, 0);
                }
            }
            break;
            case SequenceType.WindowOut:
            break;
            case SequenceType.Max:
            break;
            default:
            break;
        }
	}

    void CreateCommonDialog()
    {
        // Falls back to finding the dialog parent by name when it was not assigned in the scene.
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }
        // Creates at most one dialog per panel until the field is cleared.
        if (_commonDialog == null)
        {
            GameObject go = NGUITools.AddChild(_nullCommonDialog,
                Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = go.GetComponent<PanelCommonDialog>();
        }
    }

    public bool IsShowTips(TipsType type)
    {
        string key = _playerPrefs + (int)type;
        // GetInt returns 0 for a key that was never written, so the tip counts as unshown until
        // ShowTips stores 1.
        int value = PlayerPrefs.GetInt(key);
        if(value == 0)
        {
            return true;
        }
        return false;
    }

    public bool ShowTips(TipsType type)
    {
        string key = _playerPrefs + (int)type;
        // Nothing opens when the tip was already shown or a dialog is already open; the method
        // then returns false.
        if (IsShowTips(type) && _commonDialog == null)
        {
            var caption = string.Empty;
            var message = string.Empty;
            switch (type)
            {
                case TipsType.CoopRaid:
                {
                    caption += "暴走魔神を倒せ！";
                    message += "『魔神』を倒すと、暴走して襲ってくることがあるよ。\n";
                    message += "『暴走魔神』はとても手強い！\n";
                    message += "仲間と協力して豪華な撃破報酬をゲットしよう！\n";
                    message += "\n";
                    message += NGUIFontColorTag.red + "※詳しくはイベント情報を見てみよう！[-]";
                }
                break;
                case TipsType.Max:
                default:
                    break;
            }
            CreateCommonDialog();
            _commonDialog.SetCommonDialog(
                delegate (bool res)
            {
                // Unity's overloaded null check is true after the panel object was destroyed, so
                // the callback stops before touching its fields.
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }

                // Only the OK result is handled: it moves to Wait, which subscribes the tap
                // handler, then closes and forgets the dialog.
                if(res == true)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                    if (_commonDialog != null)
                    {
                        ChangeSequence(SequenceType.Wait, 0);
                        _commonDialog.Dismiss(true);
                        _commonDialog = null;
                    }
                }
            }, 
            PanelCommonDialog.TitleType.CommonBase,
            caption,
            message,
            true,
            false);


            _commonDialog.SetOKButtonTxt("OK");
            
            // The flag is written as soon as the dialog opens, so the tip is not shown again even
            // if the app closes before OK.
            PlayerPrefs.SetInt(key, 1);
            return true;
        }
        return false;
    }
}
