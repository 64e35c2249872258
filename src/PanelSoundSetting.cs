/*
 * Drives a settings panel for sound volumes, push notification toggles, drama and battle speed, a
 * swap mode choice and a collaboration BGM toggle. Awake loads the three volumes from PlayerPrefs
 * into the sliders and their 0–10 labels. Start mirrors the player's option flags into
 * PlayerPrefs, lays out the groups, restores speeds and swap mode, then sets _bInit. The slider,
 * speed and swap handlers check _bInit, so the values assigned during setup play no sound and save
 * nothing. Each on/off pair shows the current choice by disabling that button. OnDisable stops any
 * preview voice and calls SaveSetting, which stores the volumes and sends the option flags to the
 * server.
 */
using UnityEngine;
using System;

public class PanelSoundSetting : MonoBehaviour {

	public Transform _nullSoundSetting;		//音系;
	public Transform _nullPushSetting;		//プッシュ通知設定;
	public UISlider _volBGM;
	public UISlider _volSE;
	public UISlider _volVoice;
	public UILabel _volBGMLabel;
	public UILabel _volSELabel;
	public UILabel _volVoiceLabel;

	// プッシュ通知設定
	public Transform _nullPushInfo;
	public Transform _nullPushAp;
	public Transform _nullPushRaid;
	public Transform _nullPushSearch;
	public Transform _nullPushTeacher;

	public UIButton[] _btnPushInfo;
	public UIButton[] _btnPushAp;
	public UIButton[] _btnPushRaid;
	public UIButton[] _btnPushSearch;
	public UIButton[] _btnPushTeacher;

	public UILabel[] _labelPushInfo;
	public UILabel[] _labelPushAp;
	public UILabel[] _labelPushRaid;
	public UILabel[] _labelPushSearch;
	public UILabel[] _labelPushTeacher;

	public UILabel[] _labelCollaboBGM;

	//**************
	//ドラマ速度とバトル速度
	public UISlider _sliderDramaSpeed;
	public UILabel _labelDramaSpeed;
	public UISlider _sliderBattleSpeed;
	public UILabel _labelBattleSpeed;

	//*******************************
	//設定関連ボタン
	public UIButton[] _btnChangeSetting;
	public UIButton[] _btnCollaboBGM;

	//***********



	bool _bInit;
	bool _bFirst;
	/// <summary>
	/// Volume as an integer step 0–10 (slider value times ten, rounded); a handler acts only when
	/// the step changes, so 0.52 and 0.54 both give 5 and the second event does nothing.
	/// </summary>
	int _curBGMVol;
	int _curSEVol;
	int _curVoiceVol;
	/// <summary>
	/// Swap mode stored under "BST_SWAP"; its integer value also indexes _btnChangeSetting.
	/// </summary>
	DragMarker.ePlayerSwapMode _curSwapMode;
	/// <summary>
	/// Preview voice from the voice slider, kept so the next preview or OnDisable can stop and
	/// destroy it.
	/// </summary>
	SePlayer.SEPoolCtrl _currentVoice;

	/// <summary>
	/// Label tint for the button of the current choice (disabled) versus the selectable one.
	/// </summary>
	readonly Color _colDisable = new Color(0.19f, 0.07f, 0.0f, 1.0f);
	readonly Color _colEnable = new Color(0.23f, 0.23f, 0.23f, 1.0f);

	/// <summary>
	/// Clip IDs preloaded in Start and picked at random for the voice preview, formatted as
	/// "VOICE_" plus five digits.
	/// </summary>
	int[] voiceId = new int[] { 81037, 81039, 81040, 81041, 81042, 81043, 81044 };

	void Awake()
	{
		_bInit = false;

		_currentVoice = null;

		// 各音量初期化.;
		_curBGMVol = 10;
		_curSEVol = 10;
		_curVoiceVol = 10;
		// GetFloat without a default returns 0 for a missing key, so on first run every volume
		// shows 0.
		float bgmVol = PlayerPrefs.GetFloat("BGMVol");
		float seVol = PlayerPrefs.GetFloat("SEVol");
		float voiceVol = PlayerPrefs.GetFloat("VoiceVol");
		_volBGM.sliderValue = bgmVol;
		_volSE.sliderValue = seVol;
		_volVoice.sliderValue = voiceVol;
		// Label step from slider value, e.g. 0.73 gives 7.3, rounded to 7.
		_curBGMVol = (int)Mathf.Round(bgmVol * 10);
		_curSEVol = (int)Mathf.Round(seVol * 10);
		_curVoiceVol = (int)Mathf.Round(voiceVol * 10);
		_volBGMLabel.text = _curBGMVol.ToString();
		_volSELabel.text = _curSEVol.ToString();
		_volVoiceLabel.text = _curVoiceVol.ToString();
	}

	// Use this for initialization
	void Start()
	{
		// The player's option flags are the source; they are copied into PlayerPrefs as 1/0 so
		// both stores agree when the panel opens.
		bool pushEnable = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY);
		bool pushRecover = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER);
		bool pushRaid = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE);
		bool pushSearch = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_SEARCH_FINISH);
        bool pushTeacher = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_TEACHER);
		PlayerPrefs.SetInt("PushEnable", pushEnable ? 1 : 0);
		PlayerPrefs.SetInt("PushRecover", pushRecover ? 1 : 0);
		PlayerPrefs.SetInt("PushRaid", pushRaid ? 1 : 0);
		PlayerPrefs.SetInt("PushSearch", pushSearch ? 1 : 0);
		PlayerPrefs.SetInt("PushTeacher", pushTeacher ? 1 : 0);

		// Sound group sits at the origin and the push group 240 units below it.
		_nullSoundSetting.localPosition = Vector3.zero;
		_nullPushSetting.localPosition = new Vector3(0.0f, -240.0f, 0.0f);
		_nullPushInfo.gameObject.SetActive(true);
		_nullPushInfo.localPosition = Vector3.zero;
		_nullPushAp.localPosition = Vector3.zero;
		_nullPushRaid.localPosition = Vector3.zero;
		_nullPushSearch.localPosition = Vector3.zero;
		_nullPushTeacher.localPosition = Vector3.zero;

		// Each call disables the button matching the stored state and tints its label.
		SetPushInfoSetting(pushEnable);
		SetPushRecoverSetting(pushRecover);
		SetPushRaidSetting(pushRaid);
		SetPushSearchSetting(pushSearch);
        SetPushTeacherSetting(pushTeacher);

		// UpdateColor refreshes the button tint at once after isEnabled was changed above.
		for (int i = 0; i < 2; i++)
		{
			_btnPushAp[i].UpdateColor(_btnPushAp[i].isEnabled, true);
			_btnPushRaid[i].UpdateColor(_btnPushRaid[i].isEnabled, true);
			if(_nullPushInfo.gameObject.activeSelf)
			{
				_btnPushInfo[i].UpdateColor(_btnPushInfo[i].isEnabled, true);
			}
		}

		// Requests every preview clip from the voice bundle ahead of time so the voice slider can
		// play one.
		foreach (int id in voiceId)
		{
			string r = string.Format("VOICE_{0:D5}", id);
			AssetBundleManager.Get().LoadRequest(typeof(AudioClip), "Bundle/Voice", r);
		}

		EventPlayer.SpeedType dramaSpeed = GetDramaSpeed();
		// Drama slider value is the speed's integer value halved, so 0, 1 and 2 sit at 0, 0.5 and
		// 1.
		_sliderDramaSpeed.sliderValue = (int)dramaSpeed / 2.0f;
		SetDramaSpeedText(dramaSpeed);

		float battleSpeed = GetBattleSpeed();
		// Battle slider spans speeds 1.5 to 3.0; the default 2.0 gives (2.0 - 1.5) / 1.5, about
		// 0.333.
		_sliderBattleSpeed.sliderValue = (battleSpeed - 1.5f) / 1.5f;
		int battleValue = (int)(battleSpeed * 10.0f);
		setSpeedText(battleValue);

		// A missing key yields 0, the first swap mode value.
		_curSwapMode = (DragMarker.ePlayerSwapMode)PlayerPrefs.GetInt("BST_SWAP");
		ChangeSetting(_curSwapMode);
		// Marks the stored mode's checkbox as checked when it starts.
		UICheckbox checkBox = _btnChangeSetting[ (int)_curSwapMode ].GetComponent<UICheckbox>();
		checkBox.startsChecked = true;


		// Only a stored 1 turns collaboration BGM on; missing or other values mean off.
		bool collaboSetting = false;
		if(PlayerPrefs.GetInt("CollaboBGMSetting") == 1)
		{
			collaboSetting = true;
		}
		SetCollaboBGMSetting(collaboSetting);

		for (int i = 0; i < 2; i++)
		{
			_btnCollaboBGM[i].UpdateColor(_btnCollaboBGM[i].isEnabled, true);
		}
		
		// From here the handlers treat changes as user input.
		_bInit = true;
	}

	/// <summary>
	/// Runs whenever the panel is deactivated, so each close releases the preview voice and saves.
	/// </summary>
	void OnDisable()
	{
		if(_currentVoice != null)
		{
			_currentVoice.Stop();
			_currentVoice.ReqDestroy();
			_currentVoice = null;
		}
		SaveSetting();
	}

	// スライダー変更イベント.;
	public void OnBGMSliderChange(float vol)
	{
		// The raw slider value, not the rounded step, goes to the BGM player.
		int bgmVol = (int)Mathf.Round(vol * 10);
		if(_bInit && _curBGMVol != bgmVol)
		{
			_curBGMVol = (int)Mathf.Round(vol * 10);
			_volBGMLabel.text = _curBGMVol.ToString();
			_volBGM.sliderValue = vol;
			SoundManager.GetBgmPlayer().SetUserBGMVolume(vol);
		}
	}
	
	public void OnSESliderChange(float vol)
	{
		int seVol = (int)Mathf.Round(vol * 10);
		if(_bInit && _curSEVol != seVol)
		{
			_curSEVol = seVol;
			_volSELabel.text = _curSEVol.ToString();
			_volSE.sliderValue = vol;
			SoundManager.GetSePlayer().SetUserSEVolume(vol);
			// Plays the touch sound as a sample at the new SE volume.
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH", 1.0f, false);
		}
	}
	
	public void OnVoiceSliderChange(float vol)
	{
		int voiceVol = (int)Mathf.Round(vol * 10);
		if(_bInit && _curVoiceVol != voiceVol)
		{
			_curVoiceVol = voiceVol;
			_volVoiceLabel.text = _curVoiceVol.ToString();
			_volVoice.sliderValue = vol;
			SoundManager.GetSePlayer().SetUserVoiceVolume(vol);

			// Picks a random preview clip; any previous preview is stopped and destroyed first so
			// only one plays.
			int vid = voiceId[ UnityEngine.Random.Range(0, voiceId.Length) ];
			string s = string.Format("VOICE_{0:D5}", vid);
			if(_currentVoice != null)
			{
				_currentVoice.Stop();
				_currentVoice.ReqDestroy();
				_currentVoice = null;
			}
			// AutoDestroy(false) leaves the clip alive; this panel releases it itself on the next
			// change or in OnDisable.
			_currentVoice = SoundManager.GetSePlayer().PlayVoice(s, Vector3.zero, 1.0f);
			if(_currentVoice != null)
				_currentVoice.AutoDestroy(false);
		}
	}
	
	// ドラマ速度設定取得.;
	EventPlayer.SpeedType GetDramaSpeed()
	{
		// Missing key gives 0.
		int type = PlayerPrefs.GetInt("DramaSpeed", 0);
		return ((EventPlayer.SpeedType)type);
	}
	
	// ドラマ速度設定.;
	void SetDramaSpeed(EventPlayer.SpeedType type)
	{
		// Saves and plays the touch sound only after init and on a real change; the label is
		// updated in every case.
		if(_bInit && GetDramaSpeed() != type)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			PlayerPrefs.SetInt("DramaSpeed", (int)type);
			PlayerPrefs.Save();
		}
		SetDramaSpeedText(type);
	}
	
	// バトル速度設定取得.;
	float GetBattleSpeed()
	{
		// Missing key gives 2.0.
		float type = PlayerPrefs.GetFloat("BSpeed", 2.0f);
		return (float)type;
	}
	
	// バトル速度設定.;
	void SetBattleSpeed(float speed)
	{
		// Exact float compare works because OnSpeedSliderChange snaps to tenths, so repeated
		// events at the same tenth give the same value and skip saving.
		if(_bInit && GetBattleSpeed() != speed)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			PlayerPrefs.SetFloat("BSpeed", speed);
			PlayerPrefs.Save();
		}

		int value = (int)(speed * 10.0f);
		setSpeedText(value);
	}
	// ドラマ速度スライダー操作.;
	public void OnDramaSpeedSliderChange(float vol)
	{
		// Truncates to a step: 0 gives 0, 0.5 gives 1, 1.0 gives 2, and 0.49 still gives 0.
		int dramaSpeed = (int)(vol / (1.0f/2.0f));
		SetDramaSpeed((EventPlayer.SpeedType)dramaSpeed);
	}
	
	public void OnSpeedSliderChange(float vol)
	{
		// Maps 0–1 to 1.5–3.0 and truncates to tenths, e.g. 0.5 gives 2.25, then 22, then about
		// 2.2.
		float speed = vol * (1.5f) + 1.5f;
		int speedValue = (int)(speed * 10.0f);
		float resultSpeedValue = speedValue * 0.1f;
		SetBattleSpeed(resultSpeedValue);
	}

	// ドラマ速度テキスト設定.;
	void SetDramaSpeedText(EventPlayer.SpeedType type)
	{
		// Values outside the three cases leave the label unchanged.
		switch(type)
		{
		case EventPlayer.SpeedType.Normal:
			_labelDramaSpeed.text = "標準";
			break;
		case EventPlayer.SpeedType.Fast:
			_labelDramaSpeed.text = "速い";
			break;
		case EventPlayer.SpeedType.Fastest:
			_labelDramaSpeed.text = "最速";
			break;
		}
	}
	
	// バトル速度テキスト設定.;
	void setSpeedText(int vol)
	{
		if(_labelBattleSpeed == null)
		{
			return;
		}
		// Splits tenths into whole and decimal digit: 25 shows "2.5倍速", 30 shows "3倍速".
		int spdFirst = (int)(vol / (int)10);
		int spdSecond = (int)(vol % 10);
		if(spdSecond == 0)
		{
			string speed = string.Format("{0}倍速", spdFirst);
			_labelBattleSpeed.text = speed;
		}
		else
		{
			string speed = string.Format("{0}.{1}倍速", spdFirst, spdSecond);
			_labelBattleSpeed.text = speed;
		}
	}


	// 設定切替.;
	void ChangeSetting(DragMarker.ePlayerSwapMode index)
	{
		// Saves and plays sound only after init and on a real change; buttons are refreshed in
		// every case.
		if(_bInit && _curSwapMode != index)
		{
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			PlayerPrefs.SetInt("BST_SWAP", (int)index);
			PlayerPrefs.Save();
			_curSwapMode = index;
		}
		
		for(int i = 0; i < _btnChangeSetting.Length; i++)
		{
			_btnChangeSetting[i].isEnabled = true;
		}
		// The selected mode's button is disabled to mark it; its integer value must be within the
		// array.
		_btnChangeSetting[(int)index].isEnabled = false;
	}
	
	// スワップ設定.
	public void OnChangeSetting0(bool enable)
	{
		// Checkbox callbacks fire on uncheck too; only the newly checked one acts.
		if(!enable)
			return;
		ChangeSetting(DragMarker.ePlayerSwapMode.kUse);
	}
	
	// スワップ設定なし.
	public void OnChangeSetting1(bool enable)
	{
		if(!enable)
			return;
		ChangeSetting(DragMarker.ePlayerSwapMode.kNoUse);
	}
	
	// プレイヤー左側設定
	public void OnChangeSetting2(bool enable)
	{
		if(!enable)
			return;
		ChangeSetting(DragMarker.ePlayerSwapMode.kNoUse_EnemyPos);
	}


	//プッシュ通知情報設定
	void SetPushInfoSetting(bool pushInfo)
	{
		// Index 0 is the "on" button and 1 the "off" button; the one for the current state is
		// disabled and dimmed.
		int value = 0;
		if(pushInfo == false)
		{
			value = 1;
		}
		for(int i = 0; i < 2; i++)
		{
			if(i == value)
			{
				_btnPushInfo[i].isEnabled = false;
				_labelPushInfo[i].color = _colDisable;
			}
			else
			{
				_btnPushInfo[i].isEnabled = true;
				_labelPushInfo[i].color = _colEnable;
			}
		}
	}


	//プッシュ通知ＡＰ設定
	void SetPushRecoverSetting(bool pushAp)
	{
		int value = 0;
		if(pushAp == false)
		{
			value = 1;
		}
		for(int i = 0; i < 2; i++)
		{
			if(i == value)
			{
				_btnPushAp[i].isEnabled = false;
				_labelPushAp[i].color = _colDisable;
			}
			else
			{
				_btnPushAp[i].isEnabled = true;
				_labelPushAp[i].color = _colEnable;
			}
		}
	}

	//プッシュ通知レイド設定
	void SetPushRaidSetting(bool pushRaid)
	{
		int value = 0;
		if(pushRaid == false)
		{
			value = 1;
		}
		for(int i = 0; i < 2; i++)
		{
			if(i == value)
			{
				_btnPushRaid[i].isEnabled = false;
				_labelPushRaid[i].color = _colDisable;
			}
			else
			{
				_btnPushRaid[i].isEnabled = true;
				_labelPushRaid[i].color = _colEnable;
			}
		}
	}

	//プッシュ通知探索設定
	void SetPushSearchSetting(bool pushSearch)
	{
		int value = 0;
		if(pushSearch == false)
		{
			value = 1;
		}
		for(int i = 0; i < 2; i++)
		{
			if(i == value)
			{
				_btnPushSearch[i].isEnabled = false;
				_labelPushSearch[i].color = _colDisable;
			}
			else
			{
				_btnPushSearch[i].isEnabled = true;
				_labelPushSearch[i].color = _colEnable;
			}
		}
	}

	//プッシュ通知教師設定
	void SetPushTeacherSetting(bool pushTeacher)
	{
		int value = 0;
		if(pushTeacher == false)
		{
			value = 1;
		}
		for(int i = 0; i < 2; i++)
		{
			if(i == value)
			{
				_btnPushTeacher[i].isEnabled = false;
				_labelPushTeacher[i].color = _colDisable;
			}
			else
			{
				_btnPushTeacher[i].isEnabled = true;
				_labelPushTeacher[i].color = _colEnable;
			}
		}
	}

	//********************
	//お知らせプッシュ通知
	void SelectPushInfo(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string objName = obj.name;
		// Reads the text after the last underscore of the pressed object's name; a suffix of "2"
		// means off, any other means on.
		objName = objName.Substring(objName.LastIndexOf('_') + 1);
		bool isEnable = true;
		if(objName == "2")
			isEnable = false;
		SetPushInfoSetting(isEnable);
		// Only sets the flag locally; SaveSetting later sends the flags to the server.
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY, isEnable);
		PlayerPrefs.SetInt("PushEnable", isEnable ? 1 : 0);
	}

	//AP回復
	void SelectPushAP(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string objName = obj.name;
		objName = objName.Substring(objName.LastIndexOf('_') + 1);
		bool isEnable = true;
		if(objName == "2")
			isEnable = false;
		SetPushRecoverSetting(isEnable);
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, isEnable);
		PlayerPrefs.SetInt("PushRecover", isEnable ? 1 : 0);
	}

	//レイド
	void SelectPushRaid(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string objName = obj.name;
		objName = objName.Substring(objName.LastIndexOf('_') + 1);
		bool isEnable = true;
		if(objName == "2")
			isEnable = false;
		SetPushRaidSetting(isEnable);
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE, isEnable);
		PlayerPrefs.SetInt("PushRaid", isEnable ? 1 : 0);
	}

	//探索
	void SelectPushSearch(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string objName = obj.name;
		objName = objName.Substring(objName.LastIndexOf('_') + 1);
		bool isEnable = true;
		if(objName == "2")
			isEnable = false;
		SetPushSearchSetting(isEnable);
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_SEARCH_FINISH, isEnable);
		PlayerPrefs.SetInt("PushSearch", isEnable ? 1 : 0);
	}

	//コラボした作品のBGM
	void SelectCollaboBGM(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string objName = obj.name;
		objName = objName.Substring(objName.LastIndexOf('_') + 1);
		bool isEnable = true;
		if(objName == "2")
			isEnable = false;
		SetCollaboBGMSetting(isEnable);
		// Stored in PlayerPrefs only; no option flag is sent for this setting.
		PlayerPrefs.SetInt("CollaboBGMSetting", isEnable ? 1 : 0);
	}

	//教師通知
	void SelectPushTeacher(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		string objName = obj.name;
		objName = objName.Substring(objName.LastIndexOf('_') + 1);
		bool isEnable = true;
		if(objName == "2")
			isEnable = false;
		SetPushTeacherSetting(isEnable);
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_TEACHER, isEnable);
		PlayerPrefs.SetInt("PushTeacher", isEnable ? 1 : 0);
	}
	
	/// 設定を保存する.
	public void SaveSetting()
	{
		// Without an accessor nothing is saved, volumes included.
		if(DataManager.accessor == null)
			return;
		
		// Raw slider values, read back by Awake next time.
		PlayerPrefs.SetFloat("BGMVol", _volBGM.sliderValue);
		PlayerPrefs.SetFloat("SEVol", _volSE.sliderValue);
		PlayerPrefs.SetFloat("VoiceVol", _volVoice.sliderValue);
		PlayerPrefs.Save();

		// The progress icon stays until the server callback runs, whatever the result.
		SequenceManager.ShowProgressIconNonBlock(true);
		DataManager.accessor.updateOptionFlag((DP_RESULT res) =>{
			SequenceManager.ShowProgressIconNonBlock(false);
		});
	}

	//コラボ作品のBGMの設定
	void SetCollaboBGMSetting(bool collaboSetting)
	{
		// Same on/off pattern as the push settings: index 0 on, 1 off.
		int value = 0;
		if(collaboSetting == false)
		{
			value = 1;
		}
		for(int i = 0; i < 2; i++)
		{
			if(i == value)
			{
				_btnCollaboBGM[i].isEnabled = false;
				_labelCollaboBGM[i].color = _colDisable;
			}
			else
			{
				_btnCollaboBGM[i].isEnabled = true;
				_labelCollaboBGM[i].color = _colEnable;
			}
		}
	}
}
