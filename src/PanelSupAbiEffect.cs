/*
 * Plays a support-ability banner through a small state machine. SetEffectIn plays the clip, Update
 * freezes it at 2.0 s once it passes 1.5 s, and SetEffectOut plays on from there until the clip
 * stops. InitSupAbiEffect fills the labels and resets the pose, and IsEffecIn and IsEffectEnd
 * report the Stay and Max states.
 */
using UnityEngine;

public class PanelSupAbiEffect : MonoBehaviour
{	
	public Animation _effectAnim = null;
	public UILabel _abiName = null;
	public UILabel _abiInfo = null;

	enum AnimState
	{
		In,		// 登場
		Stay,	// キープ
		Out,	// 退場
		Max,	// なにもしていない状態
	}
	AnimState _curState = AnimState.Max;

	private void Update()
	{
		if (_curState == AnimState.In) {
			var state = _effectAnim["SupAbi_Active"];
			if (state != null) {
				if (state.time >= 1.5f) {
					_effectAnim.Stop();
					_effectAnim.clip.SampleAnimation(_effectAnim.gameObject, 2.0f);
					_curState = AnimState.Stay;
				}
			}
		}
		else if (_curState == AnimState.Out) {
			if (_effectAnim.isPlaying == false) {
				_curState = AnimState.Max;
			}
		}
	}

	public void InitSupAbiEffect(supAbilityParameter ability)
	{
		_abiName.text = ability.name;
		string text = ability.text.Replace("\\n", "\n");
		_abiInfo.text = text;
		
		// 日本語禁則処理チェック
		string checkInfo = _abiInfo.processedText;
		checkInfo = StringExtensions.ReProcessText(checkInfo);
		// If reprocessing for Japanese line-break rules changed the wrapped text, the line width
		// grows by 70% of the label's x scale and the reprocessed text is used; for example, scale
		// 24 adds 16 after the int cast.
		if (_abiInfo.processedText != checkInfo) {
			// 禁則処理を検出したので折り返し幅を挿入
			_abiInfo.lineWidth += (int)(_abiInfo.cachedTransform.localScale.x * 0.7f);
			_abiInfo.text = checkInfo;
		}
		
		_effectAnim.clip.SampleAnimation(_effectAnim.gameObject, 0.0f);
		_curState = AnimState.Max;
	}

	public void SetEffectIn()
	{
		_effectAnim.Play();
		_curState = AnimState.In;
	}

	public void SkipInAnim()
	{
		_effectAnim.Stop();
		_effectAnim.clip.SampleAnimation(_effectAnim.gameObject, 2.0f);
		_curState = AnimState.Stay;
	}

	public void SetEffectOut()
	{
		bool fromStay = (_curState == AnimState.Stay);
		_effectAnim.Play();
		var state = _effectAnim["SupAbi_Active"];
		// Only when leaving Stay does playback jump to 2.0 s, the pose that SkipInAnim and Update
		// freeze on.
		if (fromStay && state != null) {
			state.time = 2.0f;
		}
		_curState = AnimState.Out;
	}

	public bool IsEffecIn()
	{
		return _curState == AnimState.Stay;
	}
	public bool IsEffectEnd()
	{
		return _curState == AnimState.Max;
	}
}
