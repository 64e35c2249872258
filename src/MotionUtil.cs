/*
 * Initialize records the current local scale, then Update lerps from it to one and sets the mode
 * back to None when done, so later frames do nothing.
 */
using UnityEngine;

//! トランスフォームを時間をかけて動かす補助。ResetScale はスケールを time 秒で1に戻す
public class MotionUtil : MonoBehaviour
{
	public enum eUtilMode
	{
		None,
		ResetScale,		//!< スケールを元(1)に戻す
	}

	eUtilMode _mode = eUtilMode.None;
	float _time;
	float _passTime;
	Vector3 _startScale;

	public void Initialize(eUtilMode mode, float time)
	{
		_mode = mode;
		_time = time;
		_passTime = 0.0f;
		_startScale = transform.localScale;
	}

	void Update()
	{
		if (_mode != eUtilMode.ResetScale) {
			return;
		}
		_passTime += Time.deltaTime;
		// Rate is elapsed over duration, clamped to 0..1, and a zero or negative time jumps
		// straight to 1; with time 0.5, the scale is halfway after 0.25 seconds.
		float rate = (_time > 0.0f) ? Mathf.Clamp01(_passTime / _time) : 1.0f;
		transform.localScale = Vector3.Lerp(_startScale, Vector3.one, rate);
		if (rate >= 1.0f) {
			_mode = eUtilMode.None;
		}
	}
}
