/*
 * Drives one gem icon on a clear screen: Initialize hides the fill unless the icon starts Filled
 * and sets draw depths by slot, SetFillEffect reveals the fill with its animation only for a
 * Target icon, and isEffectDone reports when that animation has stopped.
 */
using UnityEngine;

public class ClearJemIcon : MonoBehaviour
{
	public enum JemPosType
	{
		Left = 0,
		Center,
		Right,

		Max,
	}

	public enum IconState
	{
		Filled = 0,
		Empty,
		Target,

		Max,
	}

	public UISprite _fillIcon;
	public UISprite _iconBase;
	public GameObject _nullEffect;
	
	private Animation _effectAnim;
	private IconState _state;


	// Use this for initialization
	public void Initialize(IconState state, JemPosType posType)
	{
		_effectAnim = gameObject.GetComponent<Animation>();
		_effectAnim.enabled = false;

		_nullEffect.SetActive(false);

		if ( state != IconState.Filled ) {
			_fillIcon.enabled = false;
		}

		// The center icon gets depths 7 and 8, above the side icons' 5 and 6, so it draws on top
		// of them.
		if ( posType == JemPosType.Center ) {
			_iconBase.depth = 7;
			_fillIcon.depth = 8;
		} else {
			_iconBase.depth = 5;
			_fillIcon.depth = 6;
		}

		_state = state;
	}

	public void SetFillEffect()
	{
		if ( _state != IconState.Target ) {
			return;
		}

		_fillIcon.enabled = true;
		_effectAnim.enabled = true;
		_effectAnim.Play();
		_nullEffect.SetActive(true);
	}

	public bool isEffectDone() {
		if ( _effectAnim.enabled ) {
			return !_effectAnim.isPlaying;
		}
		return true;
	}

	void PlaySE()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CHARA_QUEST_CLEAR");
	}
}
