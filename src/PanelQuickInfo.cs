/*
 * Quick-info overlay with three tabs: normal missions, event missions and player data, sliding in
 * and out with a tween. BringIn sets the static onShow flag, shows the fade and the panel,
 * switches tab and plays the tween forward. Dismiss plays it in reverse. TweenEventReceiver runs
 * at the end of the tween and sets _state to Stay or resets everything. Update handles the Android
 * back key and keeps the event tab's enabled state in sync. Mission tabs map to _panelMission by
 * InfoType, while PlayerData is handled by _playerInfo.
 */
using UnityEngine;

public class PanelQuickInfo : MonoBehaviour
{
	public UITweener _tweenPanel;		//パネルのTweener(クイック情報\)

	public GameObject _fadeBG;			//フェードの背景

	public GameObject _touchBlock;

	public PanelGameInfo _gameInfo;
	/// <summary>
	/// Indexed by (int)InfoType, so slot 0 is normal missions and slot 1 is event missions.
	/// </summary>
	public PanelMissionBase[] _panelMission;
	public PanelPlayerInfo _playerInfo;

	public UIButton _tabEventMission;

	public GameObject _openPlayerData;	//【エモ】プレイヤー情報ページへ
	public GameObject _openMissionData; //【エモ】ミッション情報ページへ

	public enum InfoType
	{
		NormalMission,
		EventMission,
		PlayerData,
		Max,
	}

	enum PanelTweenState
	{
		In,
		Stay,
		Out,
		Max
	}

	/// <summary>
	/// Max means no tab has been shown yet, so the first SwitchTab has nothing to dismiss.
	/// </summary>
	private InfoType _curInfoType;
	/// <summary>
	/// In while the tween enters, Stay once it is fully shown, Out while it leaves, and Max when
	/// hidden.
	/// </summary>
	private PanelTweenState _state;

	/// <summary>
	/// -1 means there is no mission to scroll to after the panel slides in.
	/// </summary>
	private int _focusMissionId;

    /// <summary>
    /// Static, so its value is shared by every instance; Start resets it to false.
    /// </summary>
    public static bool onShow = false;

    /// <summary>
    /// Set to true by UpdateMission; nothing in this class clears it.
    /// </summary>
    public bool _updateMissionIcon {get;set;}

	// Use this for initialization
	void Start ()
	{
		_curInfoType = InfoType.Max;

        onShow = false;

		_fadeBG.SetActive(false);
		_tweenPanel.cachedGameObject.SetActive(false);
		_touchBlock.SetActive(false);

		_focusMissionId = -1;

        _updateMissionIcon = false;

		UpdateMission();

		_state = PanelTweenState.Max;
	}

	/// <summary>
	/// Paired with OnDisable, which removes the same handlers, so re-enabling the object does not
	/// subscribe them twice.
	/// </summary>
	void OnEnable()
	{
		if (_openPlayerData != null)
		{
			UIEventListener.Get(_openPlayerData).onClick += OnClick_PlayerInfo;
		}

		if (_openMissionData != null)
		{
			UIEventListener.Get(_openMissionData).onClick += OnClick_MissionInfo;
		}
	}

	void OnDisable()
	{
		if (_openPlayerData != null)
		{
			UIEventListener.Get(_openPlayerData).onClick -= OnClick_PlayerInfo;
		}

		if (_openMissionData != null)
		{
			UIEventListener.Get(_openMissionData).onClick -= OnClick_MissionInfo;
		}
	}

	// Update is called once per frame
	void Update ()
	{
        // The back key closes the panel only if no mission panel reports an effect still playing.
        if (onShow && SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
        {//Android端末のBackキー
            //演出中でない
            bool isPlaying = false;
            for (int i = 0; i < _panelMission.Length; ++i)
            {
                if (_panelMission[i].IsEffectPlaying())
                {
                    isPlaying = true;
                    break;
                }
            }

            if (!isPlaying)
            {
                Dismiss();
            }
        }

        // Polled each frame while shown, except while the event tab is the current tab, so that
        // tab is never disabled while it is in use.
        if (onShow && _curInfoType != InfoType.EventMission)
        {
            bool openEv = _panelMission[(int)InfoType.EventMission].IsMissionOpen();
            if(_tabEventMission.isEnabled != openEv)
            {
                _tabEventMission.isEnabled = openEv;
            }
        }
	}

    public void UpdateMission()
    {
		DataManager.missionlist.UpdateMission();
		DataManager.missionlist.UpdateRepeatMission();
		_gameInfo.UpdateMissionStatus();
		_updateMissionIcon = true;
    }

	/// <summary>
	/// パネルを表示する
	/// </summary>
	public void BringIn()
	{
		// Reopens the last tab used; before any tab has been shown this passes Max.
		BringIn(_curInfoType);
	}

	/// <summary>
	/// パネルを表示する
	/// </summary>
	public void BringIn(InfoType type)
	{
		BringIn(type, -1);
	}

	/// <summary>
	/// パネルを表示する
	/// </summary>
	public void BringIn(InfoType type, int focus)
	{
		onShow = true;
		_focusMissionId = focus;

		_fadeBG.SetActive(true);
		_tweenPanel.cachedGameObject.SetActive(true);

		//イベントミッションが開始しているか
		bool openEvent = _panelMission[(int)InfoType.EventMission].IsMissionOpen();
		_tabEventMission.isEnabled = openEvent;
		// Asking for the event tab while no event is open falls back to normal missions.
		if (type == InfoType.EventMission && !openEvent)
		{//イベント外
			type = InfoType.NormalMission;
		}

		SwitchTab(type);

		_tweenPanel.Play(true);
		_state = PanelTweenState.In;
	}

	/// <summary>
	/// パネルを非表示する
	/// </summary>
	public void Dismiss()
	{
        // Ignored while not shown. For a mission tab, the list is reset and item buttons are
        // disabled before the reverse tween starts.
        if(!onShow) return;
		if(_curInfoType != InfoType.PlayerData)
		{
			_panelMission[(int)_curInfoType].ResetList();
			_panelMission[(int)_curInfoType].SetItemButtonEnabled(false);
		}

		_tweenPanel.Play(false);
		_state = PanelTweenState.Out;
	}

	/// <summary>
	/// パネルを非表示にする
	/// 同時にフェードを終了する
	/// </summary>
	public void SetPanelOut()
	{
		// Unlike Dismiss, this hides the fade at once and neither checks onShow nor resets the
		// mission list.
		_fadeBG.SetActive(false);

		_tweenPanel.Play(false);
		_state = PanelTweenState.Out;
	}

	/// <summary>
	/// パネルが表示中か取得する
	/// </summary>
	/// <returns></returns>
	public bool IsPanelIn()
	{
		// True only after the forward tween has finished.
		return _state == PanelTweenState.Stay;
	}

	/// <summary>
	/// タッチブロックのOn/Off
	/// </summary>
	/// <param name="enable"></param>
	public void SetTouchBlock(bool enable)
	{
		_touchBlock.SetActive(enable);
	}

	/// <summary>
	/// パネルを切り替える
	/// </summary>
	void SwitchTab(InfoType type)
	{
		// The old tab is dismissed only if one was shown and it differs from the new one; choosing
		// the same tab just calls its BringIn again.
		if (_curInfoType != InfoType.Max && _curInfoType != type)
		{
			if (_curInfoType == InfoType.PlayerData)
			{
				_playerInfo.Dismiss();
			}
			else
			{
				_panelMission[(int)_curInfoType].Dismiss();
			}
		}

		_curInfoType = type;
		if (type != InfoType.Max)
		{
			if (type == InfoType.PlayerData)
			{
				_playerInfo.BringIn();
			}
			else
			{
				_panelMission[(int)type].BringIn();
			}
		}
	}

	/// <summary>
	/// タブが選択された
	/// </summary>
	/// <param name="obj"></param>
	void OnTapTab(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		string objName = obj.name;
		if (objName == "Tab_PlayerInfo")
		{
			SwitchTab(InfoType.PlayerData);
		}
		else if (objName == "Tab_MissionNormal")
		{
			SwitchTab(InfoType.NormalMission);
		}
		else if (objName == "Tab_MissionEvent")
		{
			SwitchTab(InfoType.EventMission);
		}
	}

	void OnTapClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		Dismiss();
	}

	void TweenEventReceiver()
	{
		// Runs when the tween ends. After a forward play it scrolls to the focused mission and
		// enters Stay.
		if (_tweenPanel.direction == AnimationOrTween.Direction.Forward)
		{
			if (_focusMissionId >= 0)
			{
				_panelMission[(int)_curInfoType].ShowMissionItem(_focusMissionId);
			}

			_state = PanelTweenState.Stay;
		}
		else
		{
			// After a reverse play, the panel object is deactivated only if onShow was already
			// false; then onShow is cleared, the fade is hidden and the state returns to Max.
			if (!onShow)
			{
				_tweenPanel.cachedGameObject.SetActive(false);
			}
            onShow = false;
			_fadeBG.SetActive(false);

			_state = PanelTweenState.Max;
		}
	}

	void OnTapBG()
	{
		// Taps on the background are ignored mid-tween, so Dismiss runs only from the Stay state.
		if (_state != PanelTweenState.Stay)
		{//演出中は何もしない
			return;
		}

		Dismiss();
	}

	/// <summary>
	/// プレイヤー情報表示ボタンが押された
	/// </summary>
	/// <param name="go"></param>
	void OnClick_PlayerInfo(GameObject go)
	{
		// Both header buttons do nothing during the tutorial.
		if (SequenceManager.IsTutorial()) return;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if (onShow)
		{
			Dismiss();
		}
		else
		{
			BringIn(InfoType.PlayerData);
		}
	}

	/// <summary>
	/// ミッション情報表示ボタンが押された
	/// </summary>
	/// <param name="go"></param>
	void OnClick_MissionInfo(GameObject go)
	{
		if (SequenceManager.IsTutorial()) return;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if (onShow)
		{
			Dismiss();
		}
		else
		{
			// Opens the event tab when an event is open and either it has a cleared mission or
			// normal missions have none. For example, an open event with no cleared event missions
			// but a cleared normal mission opens the normal tab.
			InfoType type = InfoType.NormalMission;
			bool openEvent = _panelMission[(int)InfoType.EventMission].IsMissionOpen();

			if (openEvent)
			{//イベント中
				bool existCleared = _panelMission[(int)InfoType.EventMission].IsExistClearedMission();
				if (existCleared)
				{//クリアしているものがあるなら、イベントを開く
					type = InfoType.EventMission;
				}
				else
				{
					bool existNormalCleared = _panelMission[(int)InfoType.NormalMission].IsExistClearedMission();
					if (!existNormalCleared)
					{//通常のものがクリアしていないなら、イベントを開く
						type = InfoType.EventMission;
					}
				}
			}

			BringIn(type);
		}
	}

	void SelectPresent()
	{
		// Plays the confirm sound and switches to the "Present" sequence.
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		SequenceManager.ChangeSequence("Present");
	}
}
