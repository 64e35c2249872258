/*
 * Drives one row of a time-attack quest list. InitTimeAttackItem fills the labels from a
 * TimeAttackData record and from the quest digest found by its quest id, then sets the icon, limit
 * badge, big-field marker, reward time ranges, best time and mission icon. Update keeps asking for
 * the icon texture until it arrives and, while the stage label has text, swaps the difficulty and
 * stage tweens every three seconds. Execute and SelectMissionIcon report to the parent object
 * given at init by SendMessage. The mission icon runs through SetMissionIcon,
 * SetMissionClearEffect and EffectTweenEnd, which calls SetMissionIcon again;
 * _playMissionClearEffect freezes the refresh while the effect plays.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// イベントリストの制御
/// </summary>
public class TimeAttackListItem : MonoBehaviour {

	public UISprite _baseSprite = null;
	public UITexture _iconTex = null;
	public UILabel _questName = null;
	public UILabel _questLv = null;
	public UILabel _questStage = null;
	public UILabel _timeBest = null;
	public UILabel _timeGold = null;
	public UILabel _timeSilver = null;
	public UILabel _apValue = null;
	public GameObject _missionIcon = null;
	public GameObject _missionIconEffect = null;
	public GameObject _nullMissionNo = null;
	public UILabel _txtMissionNo = null;
	public TweenTransform _missionEffectTween = null;
	public GameObject _missionEffect = null;
	public GameObject _nullLimitedIcon = null;
	public LimitedQuestIcon _limitedQuestIcon = null;
	public GameObject _nullBigField = null;
	public TweenScale _tweenStage = null;
	public TweenScale _tweenStageAttension = null;
	public TweenScale _tweenDifficulty = null;
	public TweenScale _tweenDifficultyAttension = null;

	/// <summary>
	/// Which of the two alternating displays is shown now; Update flips it each time the counter
	/// reaches stageDipsCount.
	/// </summary>
	private enum DispSubType {
		Difficulty,
		Stage,
		Max
	};

	private readonly string		_activeFrame = "main_gui_raid_list_01";
	private TimeAttackData _timeAttackData = null;
	private QuestDigest _questDigest = null;				///< 詳細なデータ
	private GameObject _parentObj = null;
	private MapTextureManager _texManager = null;
	private string _iconTexName = "";						///< アイコン画像名
	private bool _setIcon = false;
	private int _missionId = -1;
	private bool _playMissionClearEffect = false;
	/// <summary>
	/// Seconds that the difficulty or the stage display stays up before Update runs the tweens the
	/// other way.
	/// </summary>
	private static readonly float stageDipsCount = 3.0f;
	private float _fDispCounter = 0.0f;
	private DispSubType _dispSubType = DispSubType.Difficulty;

	/// <summary>
	/// Pink tint for the AP label, used when the AP bonus multiplier is below 1, meaning the quest
	/// costs less than its base stamina.
	/// </summary>
	private static readonly Color TextBonusColor = new Color(1.0f, 0.5f, 0.5f, 1.0f);

	//-------------------------------------------------------------------------
	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake() {
		_setIcon = false;
		_missionId = -1;
		// The mission icons stay hidden until SetMissionIcon decides a mission applies.
		_missionIcon.SetActive(false);
		_missionIconEffect.SetActive(false);
		_playMissionClearEffect = false;
		_fDispCounter = 0.0f;
		_dispSubType = DispSubType.Difficulty;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// イベント時の更新処理
	/// </summary>
	void Update() {
		// _setIcon only becomes true at the end of InitTimeAttackItem, so _texManager is set
		// before this runs; the flag clears only once a non-null texture comes back.
		if (_setIcon == true) {
			Texture2D tex = _texManager.GetIconTexture(_iconTexName);
			if (tex != null) {
				_iconTex.enabled = false;
				_iconTex.mainTexture = (Texture)tex;
				_iconTex.enabled = true;
				_setIcon = false;
			}
		}

		// With an empty stage label the counter never moves and the difficulty display stays.
		// Example: after 3.0 s in Difficulty the tweens play forward and the state becomes Stage;
		// 3.0 s later they play in reverse.
		if(string.IsNullOrEmpty(_questStage.text) == false) {
			_fDispCounter += Time.deltaTime;
			if(_fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Difficulty) {
				_tweenDifficulty.Play(true);
				_tweenDifficultyAttension.Play(true);
				_tweenStage.Play(true);
				_tweenStageAttension.Play(true);
				_fDispCounter = 0.0f;
				_dispSubType = DispSubType.Stage;
			}
			else if (_fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Stage) {
				_tweenDifficulty.Play(false);
				_tweenDifficultyAttension.Play(false);
				_tweenStage.Play(false);
				_tweenStageAttension.Play(false);
				_fDispCounter = 0.0f;
				_dispSubType = DispSubType.Difficulty;
			}
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// クエスト情報の取得
	/// </summary>
	public QuestDigest GetQuestDigest() {
		return _questDigest;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// クエスト情報の更新
	/// </summary>
	public void InitTimeAttackItem(MapTextureManager mapTexManager, GameObject parent, TimeAttackData timeAttackData) {

		// テクスチャデータ取得
		_texManager = mapTexManager;
		// 親オブジェクト
		_parentObj = parent;

		_timeAttackData = timeAttackData;

		// Update uses this name to poll for the texture, while the lines below load a fixed name
		// at once.
		_iconTexName = _texManager.GetIconTexName(MapTextureManager._iconIdCasino);

		_questName.text = _timeAttackData.quest_name;
		_questLv.text = _timeAttackData.quest_lv.ToString();
		_questStage.text = _timeAttackData.quest_stage;

		// Later lines use this digest without a null check, so the quest id must have a digest.
		_questDigest = DataManager.quest.getDigestProgress(_timeAttackData.quest_id);

		float apBonus = DataManager.various.GetAPBonus(_timeAttackData.quest_id);
		// The cast truncates: stamina 15 with bonus 0.5 gives 7.5, shown as 7 in the bonus colour.
		int nAP_Value = (int)(_questDigest.stamina * apBonus);
		if (apBonus < 1.0f)
			_apValue.color = TextBonusColor;
		else
			_apValue.color = Color.white;
		_apValue.text = nAP_Value.ToString();

		_iconTex.enabled = false;
		_iconTex.mainTexture = (Texture)_texManager.GetIconTexture("QI_casino01");
		if (_iconTex.mainTexture == null)
		{
			// Falls back to the dummy icon so the widget never shows an empty texture.
			_iconTex.mainTexture = (Texture)_texManager.GetDummyIconTex();
		}
		_iconTex.enabled = true;

		// このBattleLimitが設定されているか
		if (_questDigest.entry_limited == null) {
			// 条件なし
			if (_nullLimitedIcon.activeSelf) {
				_nullLimitedIcon.SetActive(false);
			}
			// SetLimitedQuestIcon hides the icon texture, so this branch shows it again.
			if (!_iconTex.cachedGameObject.activeSelf) {
				_iconTex.cachedGameObject.SetActive(true);
			}
		}
		else {
			// 条件あり
			SetLimitedQuestIcon();
		}

		// The marker follows the field type of the current step. A null array or a step past its
		// end hides the marker rather than reading out of range.
		int nStep = _questDigest.stepCurrent;
		if (_questDigest.field_type != null &&
			nStep < _questDigest.field_type.Length &&
			_questDigest.field_type[nStep] > 0) {
			_nullBigField.SetActive(true);
		}
		else {
			_nullBigField.SetActive(false);
		}

		// An empty icon name leaves Update with no texture to poll for.
		_setIcon = (_iconTexName.Length > 0);

		SetTimeAttackRange();
		SetClearTime();

		// SetMissionIcon returns early while this flag is set, so it is cleared before the
		// refresh.
		_playMissionClearEffect = false;
		_missionId = -1;
		SetMissionIcon();
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// クリアタイムの設定
	/// </summary>
	private void SetTimeAttackRange() {

		int nBaseTime = 0;
		int nMaxTime = 0;

		// Times are stored in hundredths of a second and integer division drops the fraction:
		// gold_time 4550 gives "0～45秒", and silver_time 6099 then gives "45～60秒".
		nMaxTime = (_questDigest.casino_reward.gold_time / 100) ;
		_timeGold.text = nBaseTime + "～" + nMaxTime + "秒";

		nBaseTime = (_questDigest.casino_reward.gold_time / 100);
		nMaxTime = (_questDigest.casino_reward.silver_time / 100);
		_timeSilver.text = nBaseTime + "～" + nMaxTime + "秒";
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// クリアタイム情報の設定
	/// </summary>
	private void SetClearTime() {

		// best_time is in hundredths: 12345 splits into 123 and 45 and shows "123.45sec". Anything
		// over 999 seconds is capped to the fixed text.
		int nTimeBest	= (_timeAttackData.best_time / 100);
		int nTimeFlac	= (_timeAttackData.best_time % 100);

		if (nTimeBest > 999) {
			_timeBest.text = "999.99sec";
			_baseSprite.spriteName = _activeFrame;
		}
		else if (nTimeBest > 0 || nTimeFlac > 0) {
			_timeBest.cachedGameObject.SetActive(true);
			_timeBest.text = nTimeBest.ToString();
			_timeBest.text += ".";
			_timeBest.text += nTimeFlac.ToString("00");
			_timeBest.text += "sec";
			_baseSprite.spriteName = _activeFrame;
		}
		else if (_timeBest.cachedGameObject.activeSelf) {
			_timeBest.cachedGameObject.SetActive(true);
			_timeBest.text = string.Format("--.--");
			_baseSprite.spriteName = _activeFrame;
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// アイテムDESTROY
	/// </summary>
	public void DestroyItem()
	{
		// Deactivating first hides the row at once, before the destroy takes effect.
		this.gameObject.SetActive(false);
		NGUITools.Destroy(this.gameObject);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// アイテムを現す
	/// </summary>
	public void BringIn()
	{
		gameObject.SetActive(true);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// アイテムを消す
	/// </summary>
	public void Dismiss()
	{
		gameObject.SetActive(false);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// スクロールビューのアイテム選択
	/// </summary>
	private void Execute()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// The cast relies on mainTexture having been set from GetIconTexture or the dummy texture.
		_texManager.SetSelectedQuestIcon((Texture2D)_iconTex.mainTexture);
		_parentObj.SendMessage("SelectTimeAttack", _questDigest);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// ミッションアイコン演出の終了
	/// </summary>
	private void EffectTweenEnd() {
		// The flag must be false before SetMissionIcon runs, or it would return at once and the
		// icon would stay hidden.
		_missionEffectTween.cachedGameObject.SetActive(false);
		_missionEffect.SetActive(false);
		_missionIcon.SetActive(false);
		_missionIconEffect.SetActive(false);
		_playMissionClearEffect = false;
		// ループ処理
		SetMissionIcon();
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// ミッションアイコンの選択
	/// </summary>
	private void SelectMissionIcon() {
		// Taps are ignored when no mission icon is shown or while the clear effect is playing.
		if (_missionIcon.activeSelf == false ||
			_playMissionClearEffect == true) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_parentObj.SendMessage("ShowMissionInfo", _missionId);
	}

	public int GetMissionId() {
		return _missionId;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// ミッション更新処理.
	/// </summary>
	public void SetMissionIcon() {
		// Skipping the refresh keeps _missionId pointing at the cleared mission while its effect
		// plays.
		if (_playMissionClearEffect) {
			return;
		}
		// Each lookup gives a mission id, or a negative value when this quest has no mission in
		// that status.
		int missionIdChallenge = DataManager.missionlist.IsMissionExist(_questDigest.quest_id, MissionStatus.Challenge);
		int missionIdCleared = DataManager.missionlist.IsMissionExist(_questDigest.quest_id, MissionStatus.Cleared);
		MissionDigest missionDigest = null;
		bool bMissionOn = false;
		// 演出アイコンの設定
		if (missionIdCleared >= 0) {
			missionDigest = DataManager.missionlist.GetDigestProgress(missionIdCleared);
			// A cleared mission takes the effect path only when PanelTown._setQuestEffect is set,
			// the last played quest is this one, and the mission is in the last challenged list.
			if (missionDigest != null && PanelTown._setQuestEffect == true
				&& DataManager.quest.lastPlayedQuest != null && DataManager.quest.lastPlayedQuest.quest_id == _questDigest.quest_id) {
				List<MissionDigest> missions = DataManager.missionlist.lastChallengedMission;
				if (missions != null) {
					for (int i = 0; i < missions.Count; i++) {
						if (missions[i].id == missionDigest.id) {
							bMissionOn = true;
							_playMissionClearEffect = true;
							_missionId = missionIdCleared;
							break;
						}
					}
				}
			}
		}
		// 通常アイコンの設定
		if (bMissionOn == false && missionIdChallenge >= 0) {
			// A pending challenge mission is shown only when no clear effect was chosen above.
			missionDigest = DataManager.missionlist.GetDigestProgress(missionIdChallenge);
			if (missionDigest != null) {
				bMissionOn = true;
				_missionId = missionIdChallenge;
			}
		}

		_missionIcon.SetActive(bMissionOn);
		// The halo is switched off here and may come back on at once through
		// ResetMissionFlgAnimation.
		_missionIconEffect.SetActive(false);
		bool bNullMissionNo = false;
		if (bMissionOn) {
			ResetMissionFlgAnimation();

			//ミッション番号の設定
			if (missionDigest != null &&
				missionDigest.sub_id != null &&
				missionDigest.sub_id.Length > 0) {
				bNullMissionNo = true;
				_txtMissionNo.text = missionDigest.sub_id;
			}
		}

		// The number badge shows only for a mission with a non-empty sub_id.
		_nullMissionNo.SetActive(bNullMissionNo);
		// 演出終了
		_missionEffectTween.cachedGameObject.SetActive(false);
		_missionEffect.SetActive(false);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// ミッションアイコン演出の開始
	/// </summary>
	public bool SetMissionClearEffect() {

		// Returns false unless SetMissionIcon marked this row for the clear effect.
		if (_missionIcon.activeSelf == false || _playMissionClearEffect == false) {
			return false;
		}

		// 演出開始
		_missionIconEffect.SetActive(true);
		_missionEffectTween.cachedGameObject.SetActive(true);
		_missionEffect.SetActive(true);
		// Without a PanelTown on the parent, the effect objects are shown but the tween is not
		// played, and the call still returns true.
		PanelTown panelTown = _parentObj.GetComponent<PanelTown>();
		if (panelTown != null) {
			_missionEffectTween.to = panelTown.GetEffectTargetTrans();
			_missionEffectTween.ResetForward();
			_missionEffectTween.Play(true);
		}
		return true;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// ミッションアイコンを一旦消して再生させる（選択時のアニメションの為）
	/// </summary>
	public void ResetMissionFlgAnimation() {

		if (_missionIcon.activeSelf == false || _missionId < 0) {
			return;
		}

		// The halo marks the mission that PanelMissionBase has selected.
		if (PanelMissionBase._selectedQuestMission == _missionId && _missionIconEffect.activeSelf == false) {
			//演出が無い場合のみ動かす
			_missionIconEffect.SetActive(true);
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// 特殊クエストアイコンの設定 
	/// </summary>
	private void SetLimitedQuestIcon() {
		// A limited quest shows the limit badge in place of the plain icon texture.
		if (!_nullLimitedIcon.activeSelf) {
			_nullLimitedIcon.SetActive(true);
		}
		if (_iconTex.cachedGameObject.activeSelf) {
			_iconTex.cachedGameObject.SetActive(false);
		}
		// ここで条件毎で処理を分岐
		// 限定タイプがtotal(0)だったらキャラのコストで条件判断
		if (_questDigest.entry_limited.category == LimitBattleType.cost) {
			_limitedQuestIcon.SetLimitedTotalCost(_questDigest);
		}
		// 限定タイプがレアリティだったらレアリティで条件判断
		if (_questDigest.entry_limited.category == LimitBattleType.rarity) {
			_limitedQuestIcon.SetLimitedRarity(_questDigest);
		}
		// 限定タイプが職業だったら職業で条件判断
		if (_questDigest.entry_limited.category == LimitBattleType.job) {
			_limitedQuestIcon.SetLimitedJob(_questDigest);
		}
		// 限定タイプがキャラ毎のコストの場合
		if (_questDigest.entry_limited.category == LimitBattleType.characost) {
			_limitedQuestIcon.SetLimitedCharacterCost(_questDigest);
		}
		// 限定タイプが出身国だったら出身国で条件判断
		if (_questDigest.entry_limited.category == LimitBattleType.home) {
			_limitedQuestIcon.SetLimitedHome(_questDigest);
		}
		_limitedQuestIcon.SetLimitStyleSprite(_questDigest);
	}

}
