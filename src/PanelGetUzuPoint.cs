using UnityEngine;

/// <summary>
/// The point stage of the uzu result: shows the points gained and counts the total up from the
/// points held before the battle; a tap finishes the count at once. As the last stage it waits for a
/// tap, otherwise it ends after a short pause once the band animation has stopped.
/// </summary>
public class PanelGetUzuPoint : MonoBehaviour
{
	private const float CountTime = 1.0f;
	private const float WaitTime = 1.5f;

	[SerializeField]
	private UILabel _addPoint = null;
	[SerializeField]
	private UILabel _totalPoint = null;
	[SerializeField]
	private GameObject _nullLevelUp = null;

	private PanelGetUzuBand _getBand;
	private bool _isResultLast;
	private bool _isLevelUp;
	private int _prePoint;
	private int _newPoint;
	private float _timer;
	private bool _isTouch;
	private Sequense _seq = Sequense.None;

	private enum Sequense
	{
		None,
		CountPoint,
		WaitPoint,
		WaitTouch,
		WaitAnimation,
		End,
	}

	public void Initialize(GameObject parent, CardResourceManager resourceManager, PanelGetUzuBand getBand, UzuResultInfo resultInfo, bool isResultLast)
	{
		_getBand = getBand;
		_isResultLast = isResultLast;

		_prePoint = (resultInfo.PreResultUzuUser != null) ? resultInfo.PreResultUzuUser.point : 0;
		_newPoint = (resultInfo.NewResultUzuUser != null) ? resultInfo.NewResultUzuUser.point : _prePoint + resultInfo.GetPoint();
		_addPoint.text = "+" + resultInfo.GetPoint().ToString() + "pt";
		_totalPoint.text = _prePoint.ToString() + "pt";
		_nullLevelUp.SetActive(false);
		_isLevelUp = resultInfo.IsLevelUp();

		_timer = 0f;
		_isTouch = false;
		_seq = Sequense.CountPoint;
	}

	public bool IsFinished()
	{
		return _seq == Sequense.End;
	}

	public void TapScreen()
	{
		if (_seq == Sequense.CountPoint || _seq == Sequense.WaitTouch) {
			_isTouch = true;
		}
	}

	private void Update()
	{
		switch (_seq)
		{
		case Sequense.CountPoint:
			_timer += Time.deltaTime;
			if (_isTouch || _timer >= CountTime) {
				_totalPoint.text = _newPoint.ToString() + "pt";
				_nullLevelUp.SetActive(_isLevelUp);
				_isTouch = false;
				_timer = 0f;
				if (_isResultLast) {
					SequenceManager.ShowTouchPlease(true);
					_seq = Sequense.WaitTouch;
				}
				else {
					_seq = Sequense.WaitPoint;
				}
				break;
			}
			int point = _prePoint + (int)((_newPoint - _prePoint) * (_timer / CountTime));
			_totalPoint.text = point.ToString() + "pt";
			break;
		case Sequense.WaitPoint:
			_timer += Time.deltaTime;
			if (_timer > WaitTime) {
				_seq = Sequense.WaitAnimation;
			}
			break;
		case Sequense.WaitTouch:
			if (_isTouch) {
				SequenceManager.ShowTouchPlease(false);
				_seq = Sequense.End;
			}
			break;
		case Sequense.WaitAnimation:
			if (!_getBand.IsAnimationPlay()) {
				_seq = Sequense.End;
			}
			break;
		}
	}
}
