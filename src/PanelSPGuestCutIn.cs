/*
 * Plays a guest character cut-in: the Update state machine loads a full-body texture by the
 * helper's cid, plays the start animation, pops a message balloon and waits for one touch. It then
 * plays the end animation, passes the helper data to a caller-named method on the sequence object
 * and destroys itself. Initialize must run before the first Update, because the Init state reads
 * _helperData.
 */
using System;
using UnityEngine;

public class PanelSPGuestCutIn : MonoBehaviour
{
	private enum AnimState
	{
		Init,
		Loading,
		In,
		Loop,
		Out,
		Max
	}

	public Collider _fadeBG;

	public GameObject _nullSpGuestInfo;

	public GameObject _nullSpGuestMessage;

	public Animation _animation;

	public TweenScale _tweenBaloon;

	public UITexture _charaTexture;

	public UILabel _infoMsg;

	private GameObject _sequenceObj;

	private string _funcName;

	private FixedHelperData _helperData;

	private PanelSPGuestCutIn.AnimState _animState;

	private bool _isTouch;

	private void Awake()
	{
		this._nullSpGuestMessage.SetActive(false);
		this._fadeBG.enabled = true;
		this._isTouch = false;
		this._helperData = null;
		this._animState = PanelSPGuestCutIn.AnimState.Init;
	}

	public void Initialize(FixedHelperData data, GameObject seqObj, string funcName)
	{
		this._sequenceObj = seqObj;
		this._funcName = funcName;
		this._helperData = data;
		string text = this._helperData.helper_comment;
		// The comment text can hold a literal backslash-n sequence, which is replaced here with a
		// real line break.
		this._infoMsg.text = text.Replace("\\n", "\n");
		this._fadeBG.enabled = true;
		this._animState = PanelSPGuestCutIn.AnimState.Init;
	}

	private void Update()
	{
		switch (this._animState)
		{
		case PanelSPGuestCutIn.AnimState.Init:
			SequenceManager.ShowProgressIcon(false);
			// The asset name pads the cid to five digits, so cid 42 requests "cha_2d_whole_00042".
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Trimmed_Whole", string.Format("cha_2d_whole_{0:D5}", this._helperData.cid));
			this._animState = PanelSPGuestCutIn.AnimState.Loading;
			break;
		case PanelSPGuestCutIn.AnimState.Loading:
		{
			// Polled every frame until the bundle yields the texture, which is swapped in while
			// the widget is disabled and then shown in opaque white.
			Texture2D texture2D = AssetBundleManager.Get().GetObject(typeof(Texture2D), string.Format("cha_2d_whole_{0:D5}", this._helperData.cid), null) as Texture2D;
			if (texture2D != null)
			{
				SequenceManager.ShowProgressIcon(false);
				this._charaTexture.enabled = false;
				this._charaTexture.mainTexture = texture2D;
				this._charaTexture.enabled = true;
				this._charaTexture.color = new Color(1f, 1f, 1f, 1f);
				this._animation.Play("Search_CutIn_01_Start");
				this._animState = PanelSPGuestCutIn.AnimState.In;
			}
			break;
		}
		case PanelSPGuestCutIn.AnimState.In:
			// Once the start clip passes 0.2 seconds, the balloon is shown and its tween started;
			// the activeSelf check keeps this from repeating each frame.
			if (this._animation["Search_CutIn_01_Start"].time > 0.2f && !this._nullSpGuestMessage.activeSelf)
			{
				this._nullSpGuestMessage.SetActive(true);
				this._tweenBaloon.Play(true);
			}
			break;
		case PanelSPGuestCutIn.AnimState.Out:
			if (!this._animation.IsPlaying("Search_CutIn_01_End"))
			{
				// The callback is skipped when no sequence object is set or the method name is
				// empty; the panel is destroyed either way.
				if (this._sequenceObj != null && this._funcName.Length > 0)
				{
					this._sequenceObj.SendMessage(this._funcName, this._helperData);
				}
				this._sequenceObj = null;
				this._animState = PanelSPGuestCutIn.AnimState.Max;
				base.gameObject.SetActive(false);
				NGUITools.Destroy(base.gameObject);
			}
			break;
		}
	}

	/// <summary>
	/// Only the forward end of the balloon tween moves to Loop, where touches are accepted; the
	/// reverse played from OnTouch changes nothing here.
	/// </summary>
	private void FinishTweenBaloon()
	{
		if (this._tweenBaloon.direction == AnimationOrTween.Direction.Forward)
		{
			SequenceManager.ShowTouchPlease(true);
			this._animState = PanelSPGuestCutIn.AnimState.Loop;
		}
	}

	private void OnTouch()
	{
		if (this._animState != PanelSPGuestCutIn.AnimState.Loop)
		{
			return;
		}
		// _isTouch ensures the touch is handled only once, so the end animation and callback start
		// a single time.
		if (this._isTouch)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		this._isTouch = true;
		SequenceManager.ShowTouchPlease(false);
		this._tweenBaloon.Play(false);
		this._animation.Play("Search_CutIn_01_End");
		this._animState = PanelSPGuestCutIn.AnimState.Out;
	}
}
