/*
 * Plays a dialogue script picked by bar ID from the LotteryEvent drama text, revealing each entry
 * step by step in Update. StartEvent loads the script and SetEvent prepares one entry. A tap
 * either finishes the current text at once, clears the short wait after it, or advances, until the
 * list ends and IsEventEnd turns true. Taps are heard only while the component is enabled.
 */
using UnityEngine;

public class PanelLotteryEvent : MonoBehaviour
{
	public UILabel _dialogTxt;

	public GameObject _nextIcon;

	private EventParser.QuestData _eventData;

	private int _curEventIdx;

	private string _curDialogTxt;

	private int _curOffset;

	private float _counter;

	private float _tapCounter;

	private bool _isEventDone;

	private void Awake()
	{
		_eventData = null;
		// Starting as done keeps Update and taps idle until StartEvent.
		_isEventDone = true;
	}

	private void OnEnable()
	{
		FingerGestures.OnFingerTap += LotteryEvent_OnFingerTap;
	}

	private void OnDisable()
	{
		FingerGestures.OnFingerTap -= LotteryEvent_OnFingerTap;
	}

	private void Update()
	{
		if (_isEventDone)
		{
			return;
		}
		if (_tapCounter > 0f)
		{
			_tapCounter -= Time.deltaTime;
		}
		if (_curOffset >= _curDialogTxt.Length)
		{
			if (!_nextIcon.activeSelf)
			{
				_nextIcon.SetActive(true);
			}
		}
		else if (_counter <= 0f)
		{
			string shown = _curDialogTxt.Substring(0, _curOffset);
			if (_curOffset == 0)
			{
				shown = string.Empty;
			}
			string[] lines = _curDialogTxt.Substring(_curOffset).Split(new char[2] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			string chunk = string.Empty;
			// Text opening with '[' is copied whole with no delay: three characters when the
			// second is '-', otherwise up to eight; a three-character '[-' line also gets a line
			// break.
			if (lines[0].Length > 0 && lines[0][0] == '[')
			{
				if (lines[0].Length > 1 && lines[0][1] == '-')
				{
					chunk = lines[0].Substring(0, System.Math.Min(3, lines[0].Length));
					if (lines[0].Length == 3)
					{
						chunk += System.Environment.NewLine;
					}
				}
				else
				{
					chunk = lines[0].Substring(0, System.Math.Min(8, lines[0].Length));
				}
				_counter = 0f;
			}
			else
			{
				// Plain text advances EventPlayer._msgAddNum characters per step; when the rest of
				// the line fits, it is all taken plus a line break, since Split dropped the
				// original separators.
				int chunkLength = EventPlayer._msgAddNum;
				string lineEnd = string.Empty;
				if (lines[0].Length <= chunkLength)
				{
					chunkLength = lines[0].Length;
					lineEnd = System.Environment.NewLine;
				}
				chunk = lines[0].Substring(0, chunkLength) + lineEnd;
				_counter = EventPlayer._msgWaitTimeFast;
			}
			shown += chunk;
			_curOffset += chunk.Length;
			EventPlayer.rubiTextUpdate(ref _curDialogTxt, ref _curOffset, ref shown);
			_dialogTxt.text = shown;
		}
		else
		{
			_counter -= Time.deltaTime;
		}
	}

	private void OnDestroy()
	{
		_eventData = null;
	}

	public void StartEvent(int barID)
	{
		_isEventDone = false;
		TextAsset textAsset = Resources.Load("Data/Drama/LotteryEvent") as TextAsset;
		EventParser eventParser = new EventParser(textAsset.text);
		_eventData = eventParser.GetQuestData(barID.ToString());
		// Bar IDs without their own script fall back to entry "0".
		if (_eventData._tag == "empty")
		{
			_eventData = eventParser.GetQuestData("0");
		}
		_curEventIdx = 0;
		SetEvent();
	}

	public bool IsEventEnd()
	{
		return _isEventDone;
	}

	private void SetEvent()
	{
		_dialogTxt.text = string.Empty;
		string dialog = _eventData._eventList[_curEventIdx]._dialog;
		dialog = dialog.Replace("※※※※※※", DataManager.user.player.heroName);
		_curDialogTxt = dialog;
		_curOffset = 0;
		_counter = 0f;
		_tapCounter = EventPlayer._tapWaitTime;
		_nextIcon.SetActive(false);
	}

	private void LotteryEvent_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (!_isEventDone)
		{
			if (_curOffset < _curDialogTxt.Length)
			{
				_dialogTxt.text = _curDialogTxt;
				_curOffset = _curDialogTxt.Length;
				// Clearing the wait here means the next tap advances.
				_tapCounter = -1f;
				_nextIcon.SetActive(true);
			}
			else if (_tapCounter > 0f)
			{
				// While the wait set in SetEvent still runs, a tap on finished text only clears
				// it; the following tap advances.
				_tapCounter = -1f;
			}
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_curEventIdx++;
				if (_curEventIdx >= _eventData._eventList.Count)
				{
					_isEventDone = true;
					_nextIcon.SetActive(false);
				}
				else
				{
					SetEvent();
				}
			}
		}
	}
}
