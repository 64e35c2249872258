using System;
using UnityEngine;

/// <summary>
/// Plays a fever announcement panel in three stages: an intro clip, a looping clip that waits for
/// input, and an outro. After the outro it notifies a caller and destroys itself. Initialize starts
/// the intro, and Update switches from In to Loop when the clip ends and shows the touch prompt.
/// FinishEffect works only during Loop and plays the outro. Update then sends funcName to seqObj
/// once and removes the panel.
/// </summary>
public class PanelFeverEffect : MonoBehaviour
{
	private void Awake()
	{
		// The background collider stays off until Initialize enables it.
		this._fadeBG.enabled = false;
	}

	public void Initialize(FeverType type, string msg, GameObject seqObj, string funcName)
	{
		this._sequenceObj = seqObj;
		this._funcName = funcName;
		if (type == FeverType.GreatFever)
		{
			this._nullNormalFever.SetActive(false);
			this._nullGreatFever.SetActive(true);
		}
		else
		{
			this._nullGreatFever.SetActive(false);
			this._nullNormalFever.SetActive(true);
		}
		string text = "FIVER TIME 開始！\nおめでとうございます！！";
		if (msg != null && msg.Length > 0)
		{
			text = msg;
		}
		// Turns literal backslash-n sequences in the message into real line breaks.
		this._infoMsg.text = text.Replace("\\n", "\n");
		this._fadeBG.enabled = true;
		base.GetComponent<Animation>().Play("Fever_start");
		this._animState = PanelFeverEffect.AnimState.In;
	}

	private void Update()
	{
		PanelFeverEffect.AnimState animState = this._animState;
		if (animState == PanelFeverEffect.AnimState.In)
		{
			if (!base.GetComponent<Animation>().isPlaying)
			{
				base.GetComponent<Animation>().Play("Fever_roop");
				this._animState = PanelFeverEffect.AnimState.Loop;
				SequenceManager.ShowTouchPlease(true);
			}
		}
		else if (animState == PanelFeverEffect.AnimState.Out)
		{
			if (!base.GetComponent<Animation>().isPlaying)
			{
				// An empty funcName skips the callback.
				if (this._sequenceObj != null && this._funcName.Length > 0)
				{
					this._sequenceObj.SendMessage(this._funcName, SendMessageOptions.DontRequireReceiver);
				}
				this._sequenceObj = null;
				// Max marks the panel as finished, so neither branch of Update runs again.
				this._animState = PanelFeverEffect.AnimState.Max;
				base.gameObject.SetActive(false);
				NGUITools.Destroy(base.gameObject);
			}
		}
	}

	private void FinishEffect()
	{
		if (this._animState != PanelFeverEffect.AnimState.Loop)
		{
			return;
		}
		SequenceManager.ShowTouchPlease(false);
		base.GetComponent<Animation>().Play("Fever_end");
		this._animState = PanelFeverEffect.AnimState.Out;
	}

	public GameObject _nullNormalFever;

	public GameObject _nullGreatFever;

	public Collider _fadeBG;

	public UILabel _infoMsg;

	private GameObject _sequenceObj;

	private string _funcName;

	private PanelFeverEffect.AnimState _animState;

	/// <summary>
	/// Stages in the order they play. Max is the finished state.
	/// </summary>
	private enum AnimState
	{
		In,
		Loop,
		Out,
		Max
	}
}
