using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial's drama window. LoadDramaData reads a drama script and picks the section tagged with
/// the chapter number; once the character pictures are loaded (IsTextureReady), StartEvent plays it
/// line by line for a listener. A dialogue line types itself out and waits for a tap on the panel;
/// a tutorial command line acts at once: execSeqCommand, setPointer and disableInputExcept call the
/// listener's SequenceCommand, SetPointerIcon and DisableInputExcept with the line's text, hold calls
/// HoldTutorialDrama and stops until ResumeTutorialEvent, waitOnTap stops until a tap. IsEnd is true
/// once every line of the section has been played.
/// </summary>
public class PanelTutorialDialog : MonoBehaviour
{
	public GameObject _touchBlock;
	public GameObject _nullDialog;
	public UILabel _charaName;
	public UILabel _dialogTxt;
	public GameObject _nextIcon;
	public UITexture _charaTex;
	public GameObject _pointer;
	public UILabel _title;
	public GameObject _fadeBG;

	/// "※※※※※※" in a script stands for the player's name, as in the story player.
	private const string PlayerNameTag = "※※※※※※";

	private EventParser _eventParser;
	private EventParser.QuestData _questData;
	private int _currentIdx;
	private bool _isStarted;
	private bool _isEnd;
	private bool _isHolding;
	private bool _waitTap;
	private bool _isTexReady;
	private GameObject _listener;
	private string _playerName;
	private string _currentTxt;
	private int _currentOffset;
	private float _counter;
	private Vector3 _pointerPos;
	private readonly List<Texture2D> _loadedTex = new List<Texture2D>();

	void Awake()
	{
		// No pointer until the script sets one.
		HidePointer();
	}

	void OnDestroy()
	{
		StopCoroutine("LoadCharaTexture");
	}

	public void LoadDramaData(string dramaText, string chapter)
	{
		_eventParser = new EventParser(dramaText);
		_questData = _eventParser.GetQuestData(chapter);
		_currentIdx = 0;
		_isStarted = false;
		_isEnd = false;
		_isHolding = false;
		_waitTap = false;
		_currentTxt = string.Empty;
		SetPlayerName();

		List<string> texNames = new List<string>();
		foreach (int charaID in _eventParser.GetCharaList()) {
			string texName = string.Format("cha_2d_whole_{0:D5}", charaID);
			if (GetCharaTexture(texName) == null && !texNames.Contains(texName)) {
				texNames.Add(texName);
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Trimmed_Whole", texName, AssetBundleManager.ePriority.High, false, false);
			}
		}
		_isTexReady = texNames.Count == 0;
		if (!_isTexReady) {
			StartCoroutine("LoadCharaTexture", texNames);
		}
	}

	public bool IsTextureReady()
	{
		return _isTexReady;
	}

	public void StartEvent(GameObject listener)
	{
		_listener = listener;
		_isStarted = true;
		Proceed();
	}

	public void ResumeTutorialEvent()
	{
		if (!_isStarted) {
			return;
		}
		_isHolding = false;
		_waitTap = false;
		Proceed();
	}

	public bool IsEnd()
	{
		return _isEnd;
	}

	public void EnableTouchBlock(bool enable)
	{
		_touchBlock.SetActive(enable);
	}

	public void HidePanel()
	{
		_nullDialog.SetActive(false);
		_charaTex.enabled = false;
		HidePointer();
	}

	/// With hideAll the touch block goes too, so nothing of the tutorial is left on the screen.
	public void HidePanel(bool hideAll)
	{
		HidePanel();
		if (hideAll) {
			EnableTouchBlock(false);
		}
	}

	/// The pointer stands at pos in panel units; next to the bar button it keeps 20 units to the
	/// left, at the close button it points from the right, and turned it points from below.
	public void SetPointer(Vector2 pos, bool hasBar = false, bool hasClose = false, bool isTurned = false)
	{
		_pointerPos = new Vector3(hasBar ? pos.x - 20f : pos.x, pos.y, _pointer.transform.localPosition.z);
		_pointer.transform.localPosition = _pointerPos;
		_pointer.transform.localScale = new Vector3(hasClose ? -1f : 1f, isTurned ? -1f : 1f, 1f);
		_pointer.SetActive(true);
	}

	public void HidePointer()
	{
		_pointer.SetActive(false);
	}

	public Vector3 GetPointerLocalPosition()
	{
		return _pointerPos;
	}

	public void SetPlayerName()
	{
		_playerName = "プレーヤー名";
		if (DataManager.user != null && DataManager.user.player != null) {
			_playerName = DataManager.user.player.heroName;
			if (_playerName == null || _playerName.Length == 0) {
				_playerName = "●●●●●●";
			}
		}
	}

	void Update()
	{
		// Types the current line out one character per interval; a colour tag such as "[FFCC00]"
		// comes in whole, and furigana is kept closed the way the story player keeps it.
		if (_currentOffset >= _currentTxt.Length) {
			return;
		}
		_counter -= Time.deltaTime;
		if (_counter > 0f) {
			return;
		}
		_counter = EventPlayer._msgWaitTime;
		int tagEnd = (_currentTxt[_currentOffset] == '[') ? _currentTxt.IndexOf(']', _currentOffset) : -1;
		_currentOffset = (tagEnd > 0) ? tagEnd + 1 : _currentOffset + 1;
		string dialog = _currentTxt.Substring(0, _currentOffset);
		EventPlayer.rubiTextUpdate(ref _currentTxt, ref _currentOffset, ref dialog);
		_dialogTxt.text = dialog;
		_nextIcon.SetActive(_currentOffset >= _currentTxt.Length);
	}

	/// A tap on the panel first shows the whole line, then goes on to the next.
	private void OnTap()
	{
		if (!_waitTap) {
			return;
		}
		if (_currentOffset < _currentTxt.Length) {
			_currentOffset = _currentTxt.Length;
			_dialogTxt.text = _currentTxt;
			_nextIcon.SetActive(true);
			return;
		}
		_waitTap = false;
		Proceed();
	}

	private void Proceed()
	{
		while (!_isHolding && !_waitTap) {
			if (_currentIdx >= _questData._eventList.Count) {
				_isEnd = true;
				return;
			}
			EventParser.EventItem item = _questData._eventList[_currentIdx++];
			EventParser.Tutorial_CommandType command = _eventParser.IsTutorialCommand(item._charaNickName);
			if (command == EventParser.Tutorial_CommandType.Max) {
				ShowDialog(item);
				_waitTap = true;
			}
			else {
				ExecTutorialCommand(command, item._dialog);
			}
		}
	}

	private void ExecTutorialCommand(EventParser.Tutorial_CommandType command, string param)
	{
		switch (command) {
		case EventParser.Tutorial_CommandType.SetWindowPosition:
			float y;
			if (float.TryParse(param, out y)) {
				Vector3 pos = _nullDialog.transform.localPosition;
				pos.y = y;
				_nullDialog.transform.localPosition = pos;
			}
			break;
		case EventParser.Tutorial_CommandType.ExecSeqCommand:
			_listener.SendMessage("SequenceCommand", param, SendMessageOptions.DontRequireReceiver);
			break;
		case EventParser.Tutorial_CommandType.SetTutorialTitle:
			_title.text = param;
			break;
		case EventParser.Tutorial_CommandType.SetPointer:
			_listener.SendMessage("SetPointerIcon", param, SendMessageOptions.DontRequireReceiver);
			break;
		case EventParser.Tutorial_CommandType.HoldDrama:
			_isHolding = true;
			_listener.SendMessage("HoldTutorialDrama", param, SendMessageOptions.DontRequireReceiver);
			break;
		case EventParser.Tutorial_CommandType.WaitOnTap:
			_waitTap = true;
			break;
		case EventParser.Tutorial_CommandType.DisableInputExcept:
			_listener.SendMessage("DisableInputExcept", param, SendMessageOptions.DontRequireReceiver);
			break;
		case EventParser.Tutorial_CommandType.EnableTouchBlock:
			EnableTouchBlock(IsOn(param));
			break;
		case EventParser.Tutorial_CommandType.EnableFadeBG:
			_fadeBG.SetActive(IsOn(param));
			break;
		}
	}

	private static bool IsOn(string param)
	{
		return param != "false" && param != "0";
	}

	private void ShowDialog(EventParser.EventItem item)
	{
		_nullDialog.SetActive(true);
		string charaName = item._charaNickName;
		if (charaName == PlayerNameTag) {
			charaName = _playerName;
		}
		_charaName.text = (charaName == "null") ? string.Empty : charaName;

		Texture2D tex = GetCharaTexture(string.Format("cha_2d_whole_{0:D5}", item._charaID));
		_charaTex.enabled = (tex != null && item._charaNickName != "null");
		if (tex != null) {
			_charaTex.mainTexture = tex;
		}

		_currentTxt = item._dialog.Replace(PlayerNameTag, _playerName);
		_currentOffset = 0;
		_counter = 0f;
		_dialogTxt.text = string.Empty;
		_nextIcon.SetActive(false);
	}

	private Texture2D GetCharaTexture(string texName)
	{
		foreach (Texture2D tex in _loadedTex) {
			if (tex.name == texName) {
				return tex;
			}
		}
		return null;
	}

	private IEnumerator LoadCharaTexture(List<string> texNames)
	{
		foreach (string texName in texNames) {
			Texture2D tex = null;
			while (tex == null) {
				tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), texName) as Texture2D;
				yield return null;
			}
			_loadedTex.Add(tex);
		}
		_isTexReady = true;
	}
}
