/*
 * Runs a gacha presentation as a state machine in Update: a touch animation with a sound effect,
 * then the main effect animation, then a wait for that animation to end. Start must run first,
 * because it caches the touch Animation and the "GachaAuthor01" state that Update and the tap
 * handler both read. A tap during the main stage jumps that state's time to 3.9 seconds, the point
 * Update watches for, so both routes reach Fade. IsEffectEnd lets a caller poll for the end.
 */
using UnityEngine;

public class PanelGachaEffect : MonoBehaviour {
	public GameObject _nullGachaTouch;
	public GameObject _nullGachaEffect;
	public Animation _animEffect;
	
	enum EffectState{
		TouchEffect = 0,
		GachaEffect,
		Fade,
		Max,
	}
	/// <summary>
	/// Moves TouchEffect → GachaEffect → Fade → Max. Update has no case for Max, so the machine
	/// stays there.
	/// </summary>
	EffectState _effectState;
	Animation _animTouch;
	AnimationState _animState;
	/// <summary>
	/// エフェクトを開始します
	/// </summary>
	private void Start () {
		_animTouch = _nullGachaTouch.GetComponent<Animation>();
		_animState = _animEffect["GachaAuthor01"];
		_nullGachaTouch.SetActive(true);
		_nullGachaEffect.SetActive(false);
		_animTouch.Play();
		SoundManager.GetSePlayer().PlaySE("SE_GACHA_01");
		
		_effectState = EffectState.TouchEffect;
	}
	/// <summary>
	/// エフェクトの再生
	/// </summary>
	private void Update(){
		switch(_effectState){
		case EffectState.TouchEffect:
			if(!_animTouch.isPlaying){
				_animTouch.Stop();
				_nullGachaTouch.SetActive(false);
				_nullGachaEffect.SetActive(true);
				_effectState = EffectState.GachaEffect;
			}
			break;
		case EffectState.GachaEffect:
			if( _animState.time >= 3.9f){
				_effectState = EffectState.Fade;
			}
			break;
		case EffectState.Fade:
			if(!_animEffect.isPlaying){
				SoundManager.GetSePlayer().StopAll();
				_effectState = EffectState.Max;
			}
			break;
		}
	}
	/// <summary>
	/// 有効になった際のイベント追加
	/// </summary>
	private void OnEnable(){
		FingerGestures.OnFingerTap += GachaEffect_OnFingerTap;
	}
	/// <summary>
	/// 無効になった際のイベント解除
	/// </summary>
	private void OnDisable(){
		_animEffect.Stop();
		// The handler is added in OnEnable and removed here, so a disabled panel stops reacting to
		// taps.
		FingerGestures.OnFingerTap -= GachaEffect_OnFingerTap;
	}

	public bool IsEffectEnd(){
		return _effectState == EffectState.Max;
	}
	
	/// <summary>
	/// ユーザー操作：タップ
	/// </summary>
	/// <param name="fingerIndex"></param>
	/// <param name="fingerPos"></param>
	private void GachaEffect_OnFingerTap(int fingerIndex, Vector2 fingerPos){

		switch(_effectState){
		case EffectState.GachaEffect:
			_animState.time = 3.9f;
			_effectState = EffectState.Fade;
			break;
		}	
	}
}
