/*
 * Drives a speech panel whose clip is chosen by mode: Alchemy plays AlchemyMessage and every other
 * mode plays YggdMessage01. Initialize must run before AnimationPlay or GetAnimationState so the
 * clip name is set; a null texture or message leaves the current one shown.
 */
using UnityEngine;

public class PanelGachaMessage : MonoBehaviour
{
	public enum Mode
	{
		None,
		Gacha,
		Alchemy,
		Max
	}

	private const string AnimationYggd = "YggdMessage01";

	private const string AnimationEventChara = "AlchemyMessage";

	public Animation _animation;

	public UITexture _charaTexture;

	public UILabel _speakLabel;

	private string _playAnimationName;

	public void Initialize(Mode mode, Texture2D charaTexture = null, string message = null)
	{
		_playAnimationName = AnimationYggd;
		if (mode == Mode.Alchemy)
		{
			_playAnimationName = AnimationEventChara;
		}
		if (charaTexture != null)
		{
			_charaTexture.mainTexture = charaTexture;
		}
		if (message != null)
		{
			_speakLabel.text = message;
		}
	}

	public void Reset()
	{
		// Poses the object at time zero of the Animation's default clip, not of the chosen one.
		_animation.clip.SampleAnimation(_animation.gameObject, 0f);
	}

	public void AnimationPlay()
	{
		_animation.Play(_playAnimationName);
	}

	public AnimationState GetAnimationState()
	{
		return _animation[_playAnimationName];
	}
}
