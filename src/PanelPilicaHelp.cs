/*
 * Shows a helper pop-up that spins through the currently active mana elements like a slot reel and
 * then hands one mana to the mana gauge. SetHelpPilica fetches the element list from BattleManager
 * and starts the entry clip with the stay clip queued behind it. Update then moves the state from
 * In to Move (sliding left), to Stay (waiting for room in the gauge), and to Out (waiting for the
 * exit clip to end before deactivating). ReleaseMana is the one path that produces mana and starts
 * the exit, reached from Stay or from an early tap. A separate message prefab is created on first
 * use and hidden once its own animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelPilicaHelp : MonoBehaviour
{
	public UISprite _spriteMana;
	public GameObject _rootObj;

	private Transform _thisTrans;
	private Animation _animation;
	/// <summary>
	/// Slot candidates; each BattleManager query assigns a new list reference here instead of
	/// refilling the old one.
	/// </summary>
	private List<ELEMENT_TYPE> _flagList;
	/// <summary>
	/// Index into _flagList of the icon now shown; ReleaseMana gives out this element if it is
	/// still active.
	/// </summary>
	private int _curManaIdx;
	private AnimState _state;
	private float _manaCounter;
	private PanelManaGage _manaGage;
	private GameObject _pilicaMsg;
	private UILabel _msgTxt;
	private bool _isPilicaMsgPlaying;

	private static readonly string[] _animName = { "PilicaHelp_In", "PilicaHelp_stay", "PilicaHelp_Out" };
	/// <summary>
	/// Indexed by (int)ELEMENT_TYPE, so every element value used must fall within these five
	/// entries.
	/// </summary>
	private static readonly string[] _manaIconName = {
		"btl_gui_jem_blue_03",
		"btl_gui_jem_green_03",
		"btl_gui_jem_purple_03",
		"btl_gui_jem_red_03",
		"btl_gui_jem_yellow_03"
	};
	/// <summary>
	/// Seconds each icon stays up before the slot advances.
	/// </summary>
	private readonly float _slotSpeed = 0.4f;
	private readonly float _moveTargetX = -220.0f;
	/// <summary>
	/// Slide speed in units per second; starting from x = 0, the panel reaches -220 after 5.5 s.
	/// </summary>
	private readonly float _moveSpeed = 40.0f;

	enum AnimState
	{
		In = 0,
		Move,
		Stay,
		Out,
		/// <summary>
		/// Max is the idle, hidden state: Update runs no state logic and IsPilicaHelpEnd reports
		/// true.
		/// </summary>
		Max
	}

	public void Awake()
	{
		_thisTrans = transform;
		_flagList = new List<ELEMENT_TYPE>();
		_animation = _rootObj.GetComponent<Animation>();
		_rootObj.SetActive(false);
		_state = AnimState.Max;
		_isPilicaMsgPlaying = false;
		_manaGage = InterfaceManager.Get().GetManaGagePanel();
	}

	public void Update()
	{
		//ピリカメッセージの再生が終わったら非表示に
		if(_isPilicaMsgPlaying) {
			if(!_pilicaMsg.GetComponent<Animation>().isPlaying) {
				_pilicaMsg.GetComponent<Animation>().Stop();
				_pilicaMsg.SetActive(false);
				_isPilicaMsgPlaying = false;
			}
		}

		switch(_state)
		{
		case AnimState.In:
			// The stay clip was queued behind the entry clip, so once it plays the entry is over.
			if(_animation.IsPlaying(_animName[1])) {
				_state = AnimState.Move;
			}
			break;

		case AnimState.Move:
			Vector3 pos = _thisTrans.localPosition;
			pos.x -= _moveSpeed * Time.deltaTime;
			_thisTrans.localPosition = pos;

			if(pos.x <= _moveTargetX) {
				_state = AnimState.Stay;
			}
			break;

		case AnimState.Stay:
			// Releases as soon as the gauge has room; while the gauge is full the pop-up keeps
			// waiting here.
			if(_manaGage.GetCurrentManaNum() < _manaGage.GetMaxManaNum()) {
				ReleaseMana();
			}
			break;

		case AnimState.Out:
			if(!_animation.isPlaying) {
				_animation.Stop();
				_rootObj.SetActive(false);
				_state = AnimState.Max;
			}
			break;
		}

		// The slot keeps spinning until the exit starts, so the icon stays fixed during Out.
		if(_state == AnimState.In || _state == AnimState.Move || _state == AnimState.Stay) {
			//マナ切替スロット
			_manaCounter += Time.deltaTime;
			if(_manaCounter >= _slotSpeed) {
				// Wraps around the list: with 3 elements, index 2 advances to (2+1)%3 = 0.
				_curManaIdx = (_curManaIdx + 1) % _flagList.Count;
				ELEMENT_TYPE flag = _flagList[_curManaIdx];
				_spriteMana.spriteName = _manaIconName[(int)flag];
				_manaCounter = 0.0f;
			}
		}
	}

	public void OnDestroy()
	{
		if(_pilicaMsg != null) {
			_pilicaMsg.GetComponent<Animation>().Stop();
		}
		if(_rootObj != null) {
			_rootObj.GetComponent<Animation>().Stop();
		}
		_state = AnimState.Max;
		_isPilicaMsgPlaying = false;

		_thisTrans = null;
		_flagList = null;
		_animation = null;
		_pilicaMsg = null;
		_msgTxt = null;
		_manaGage = null;
	}

	public void SetHelpPilica()
	{
		_flagList.Clear();
		_flagList = BattleManager.Get().GetActiveManaList(false);

		//1つも付与枠がないなら非表示
		if(_flagList.Count <= 0) {
			HidePilica();
			return;
		}

		// The slot starts on a random element.
		_curManaIdx = UnityEngine.Random.Range(0, _flagList.Count);
		ELEMENT_TYPE flag = _flagList[_curManaIdx];
		_spriteMana.spriteName = _manaIconName[(int)flag];
		_spriteMana.enabled = true;

		_thisTrans.localPosition = Vector3.zero;
		_rootObj.SetActive(true);
		// Samples frame 0 before playing so the first rendered frame shows the entry pose, not the
		// pose the object was left in.
		_animation.GetClip(_animName[0]).SampleAnimation(_rootObj, 0.0f);
		_animation.Play(_animName[0]);
		_animation.CrossFadeQueued(_animName[1]);
		_state = AnimState.In;
		_manaCounter = 0.0f;
	}

	public bool IsPilicaHelpEnd()
	{
		return (_state == AnimState.Out || _state == AnimState.Max);
	}

	public void SetPilicaOut()
	{
		// Does nothing when already hidden, so a call after HidePilica does not replay the exit.
		if(!_rootObj.activeSelf) { return; }

		_spriteMana.enabled = false;	//退場後、すぐSetActive Falseすると一瞬表示されるので
		_animation.CrossFade(_animName[2]);
		_state = AnimState.Out;

		if(_pilicaMsg != null) {
			_pilicaMsg.GetComponent<Animation>().Stop();
			_pilicaMsg.SetActive(false);
			_isPilicaMsgPlaying = false;
		}
	}

	public void HidePilica()
	{
		_animation.Stop();
		_rootObj.SetActive(false);
		if(_pilicaMsg != null) {
			_pilicaMsg.GetComponent<Animation>().Stop();
			_pilicaMsg.SetActive(false);
			_isPilicaMsgPlaying = false;
		}
		_state = AnimState.Max;
	}

	public void SetPilicaMsg(string msg)
	{
		if(_pilicaMsg == null) {
			// The message panel is created once as a sibling under this object's parent and reused
			// afterwards; its first UILabel, inactive ones included, gets the text.
			_pilicaMsg = NGUITools.AddChild(transform.parent.gameObject, Resources.Load("2D/Prefab/Battle/Panel_PilicaMessage") as GameObject);
			var label = _pilicaMsg.GetComponentsInChildren<UILabel>(true);
			_msgTxt = label[0];
		} else {
			_pilicaMsg.SetActive(true);
		}

		if(_msgTxt != null && _pilicaMsg != null) {
			_msgTxt.text = msg;
			_pilicaMsg.GetComponent<Animation>().clip.SampleAnimation(_pilicaMsg, 0.0f);
			_pilicaMsg.GetComponent<Animation>().Play();
			_isPilicaMsgPlaying = true;
		}
	}

	private void ReleaseMana()
	{
		ELEMENT_TYPE flag = _flagList[_curManaIdx];

		//再度リストアップした時に付与を開始する瞬間で操作されたときはさらにランダム選択
		_flagList.Clear();
		_flagList = BattleManager.Get().GetActiveManaList(false);
		if(_flagList.Count == 0) {
			SetPilicaOut();
			return;
		}
		// If the shown element stopped being active in the meantime, a random active one is given
		// instead.
		if(!_flagList.Contains(flag)) {
			int idx = UnityEngine.Random.Range(0, _flagList.Count);
			flag = _flagList[idx];
		}

		// The mana starts from the icon's world position on its way into the gauge.
		_manaGage.ProduceManaFromGUI(ManaIcon.transELEMENT_TYPE_FLAG(flag), _spriteMana.cachedTransform.position);
		_spriteMana.enabled = false;
		_animation.CrossFade(_animName[2]);
		_state = AnimState.Out;
	}

	private void OnTapMana()
	{
		// Taps count only during the slide; in Stay the release happens by itself once the gauge
		// has room.
		if(_state != AnimState.Move) { return; }
		if(_manaGage.GetCurrentManaNum() == _manaGage.GetMaxManaNum()) { return; }
		ReleaseMana();
	}
}
