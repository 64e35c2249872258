/*
 * Drives one row of a casino selection list in an NGUI panel. One of three InitCasinoItem
 * overloads fills the row from quest-based casino data, High and Low data or race data. Each
 * overload records the game type and the parent object and hides the parts that type does not use.
 * A tap later goes through Execute, which sends the chosen data to the parent with SendMessage.
 * Update swaps in the icon texture once the texture manager returns it, and while a stage text is
 * set it alternates the difficulty and stage tweens every three seconds. For quest rows, the
 * mission icon and the entry-limit badge are built from the quest digest and the mission list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CasinoListItem : MonoBehaviour {
	public UISprite		_baseSprite;
	public UISprite		_ticketSprite;
	public UITexture	_iconTex;
	public UILabel		_QuestName;
	public UILabel		_QuestLv;
	public UILabel		_QuestStage;
	public UILabel		_TicketNum;
	public UILabel		_RaceBet;
	public UILabel		_timeBest;
	public UILabel		_timeGold;
	public UILabel		_timeSilver;
	public GameObject	_nullMissionIcon;
	public GameObject	_nullLvIcon;
	public GameObject	_nullBestTime;
	public GameObject	_nullTartgetTime;
	public GameObject	_nullCasinoCoin;
	public GameObject	_nullStage;
	public GameObject	_nullInfo;
	public GameObject	_nullCasinoRaceInfo;

	public GameObject	_missionIcon;
	public GameObject	_missionIconEffect;
	public GameObject	_nullMissionNo;
	public UILabel		_txtMissionNo;
	public TweenTransform	_missionEffectTween;		// ミッションクリア演出に使うブラー付き白丸のTween
	public GameObject	_missionEffect;				// ミッションクリア演出に使う白丸と文字のオブジェクト
	/// <summary>
	/// Set only by the CasinoData overload; setTime reads best_time from it, so setTime needs this
	/// row to have been built from CasinoData.
	/// </summary>
	public CasinoData	_casinoData = null;
	public CasinoHighAndLowData	_casinoHighAndLowData = null;
	public CasinoRaceData _casinoRaceData = null;
	public UILabel		_textInfo;

	/// <summary>
	/// Looked up from DataManager only in the CasinoData overload. SetMissionIcon,
	/// SetMissionClearEffect and ResetMissionFlgAnimation return early while it is null.
	/// </summary>
	private QuestDigest	_questDigest = null;
	/// <summary>
	/// Receives the SelectCasino and ShowMissionInfo messages, and supplies the PanelTown component
	/// used by the clear effect.
	/// </summary>
	private GameObject 	_parentObj = null;
	private CasinoGame	_gameType;

	private MapTextureManager _texManager = null;
	/// <summary>
	/// Name of the texture Update keeps polling for while _setIcon is true; _setIcon is cleared
	/// once a texture comes back.
	/// </summary>
	private string		_iconTexName = null;
	private bool		_setIcon = false;

	/// <summary>
	/// -1 means no mission; otherwise it is the mission list index picked by SetMissionIcon and
	/// sent to the parent by SelectMissionIcon.
	/// </summary>
	private int			_missionId = -1;
	/// <summary>
	/// True from the moment SetMissionIcon picks a just-cleared mission until EffectTweenEnd runs.
	/// While it is set, taps on the mission icon are ignored and SetMissionIcon does nothing.
	/// </summary>
	private bool		_playMissionClearEffect = false;

	// マスタデータ表示用
	public GameObject	_nullLimitedIcon;			//自体はNULLだけど;icon_baseとコストを管理する親？
	public UISprite		_limitedIconBase;			//リサイズ用アイコンbase
	public GameObject	_costRegulation;			//コスト制限親	
	public UILabel		_costNum;					//コストの数値
	public UILabel		_costShadow;				//コストの数値影
	public GameObject	_rareRegulation;			//レア度制限親
	public UISprite		_rare;						//レア度
	public GameObject	_jobRegulation;				//職設定親
	public GameObject	_jobCategory1;				//1枚設定
	public UISprite		_jobCat1First;				//職業の状態
	public GameObject	_jobCategory2;				//2枚設定
	public UISprite		_jobCat2First;				//職業の状態
	public UISprite		_jobCat2Second;				//職業の状態

	public UISprite		_limitedCompare;			//インvs以下
	public GameObject	_nullLimitCharaCost;		//自体はNULLだけどコスト制限用フレームギミック
	public UILabel		_limitCharaCostNum;			//コスト値設定
	public UILabel		_limitCharaCostNumShadow;	//コスト値設定影
	public GameObject	_nullLimitHome;				//ホームタウンフレームギミック
	public UILabel[]	_limitHome;					//ホーム名
	public UILabel[]	_limitHomeShadow;				//ホーム名

	public GameObject 	_nullBigField;				// 3フィールド以上のクエストにおいて表示するアイコン用のオブジェクト。
	// 難易度、ステージの表示を切り替える見せ方のために使用する。
	public TweenScale _tweenStage;					//ステージの拡大縮小用
	public TweenScale _tweenStageAttension;			//ステージの透明度制御用
	public TweenScale _tweenDifficulty;				//難易度の拡大縮小用
	public TweenScale _tweenDifficultyAttension;	//難易度の透明度制御用

	/// 表示文字を切り替える時間
	private static readonly float stageDipsCount	= 3.0f;
	/// <summary>
	/// Seconds since the last difficulty/stage switch. Update compares it against stageDipsCount (3
	/// s) and resets it to zero at each switch.
	/// </summary>
	private float			_fDispCounter;

	/// <summary>
	/// Update only toggles between Difficulty and Stage.
	/// </summary>
	private enum DispSubType {
		Difficulty,
		Stage,
		MAX
	}

	private CasinoListItem.DispSubType _dispSubType;
	
	/// <summary>
	/// Sprite name that setTime gives the row's base frame whenever it writes a best time.
	/// </summary>
	private readonly string	_activeFrame = "main_gui_raid_list_01";
	private readonly string	_finishedFrame = "main_gui_raid_list_02";
	private readonly string _ticketTexName = "main_gui_icon_ticket_03";

	private readonly Color	_colorBlue = new Color(80.0f / 255.0f, 45.0f / 255.0f, 1.0f, 1.0f);
	private readonly Color	_colorRed = new Color(1.0f, 25.0f / 255.0f, 200.0f / 255.0f, 1.0f);
	private readonly Color 	_txtColOutline = new Color(12.0f/255.0f, 0.0f/255.0f, 138.0f/255.0f, 1.0f);
	private readonly Color	_txtCol = new Color(217.0f/255.0f, 219.0f/255.0f, 243.0f/255.0f, 1.0f);

	//自分のGameobject保管用
	private GameObject	_myGameObject;
	/// <summary>
	/// Cached in Awake so that DestroyItem, BringIn and Dismiss can use it; it is null before Awake
	/// runs.
	/// </summary>
	public GameObject	cachedGameObject { get { return _myGameObject; } }
	//自分のTransform保管用
	private Transform	_transform;
	public Transform	cachedTransform { get { return _transform; } }

	// Use this for initialization
	void Awake () {
		// The mission icons start hidden, and the display cycle starts on Difficulty, so the first
		// switch in Update plays the tweens forward.
		_myGameObject = this.gameObject;
		_transform = this.transform;

		_setIcon = false;
		_missionId = -1;
		_missionIcon.SetActive(false);
		_missionIconEffect.SetActive(false);
		_playMissionClearEffect = false;
		_fDispCounter			= 0.0f;
		_casinoHighAndLowData = null;
		_casinoRaceData = null;
		_dispSubType = CasinoListItem.DispSubType.Difficulty;
	}
	
	// Update is called once per frame
	void Update () {
		// The icon may not be loaded when the row is initialised, so Update polls each frame until
		// GetIconTexture returns non-null. The UITexture is disabled around the swap, as in the
		// Init methods.
		if (_setIcon) {
			Texture2D iconTex = _texManager.GetIconTexture(_iconTexName);
			if ( iconTex != null) {
				_iconTex.enabled = false;
				_iconTex.mainTexture = iconTex;
				_iconTex.enabled = true;
				_setIcon = false;
			}
		}
		// ステージの説明と難易度の見せ方 
		// Tweenとかで処理しようとしたけど処理がかなり難しかったので速度は遅いかもしれないが
		// 力技で表示を行う
		if( _QuestStage.text != null && _QuestStage.text.Length > 0) {
			// Timeが経過していくと表示のメソッドを切り替える処理
			_fDispCounter += Time.deltaTime;
			// Every 3 s the row flips. From Difficulty it plays all four tweens forward and moves
			// to Stage; from Stage it plays them in reverse and returns to Difficulty. At 60 fps
			// the counter reaches 3.0 after about 180 frames. The cycle runs only while
			// _QuestStage has text, which the CasinoData overload fills from quest_stage.
			if( CasinoListItem.stageDipsCount <= _fDispCounter && CasinoListItem.DispSubType.Difficulty == _dispSubType) {
				// 難易度の拡大表示と透明時間短をPlayする
				_tweenDifficulty.Play(true);
				_tweenDifficultyAttension.Play(true);
				_tweenStage.Play(true);
				_tweenStageAttension.Play(true);

				_fDispCounter = 0.0f;
				_dispSubType = CasinoListItem.DispSubType.Stage;
			}
			else if( CasinoListItem.stageDipsCount <= _fDispCounter && CasinoListItem.DispSubType.Stage == _dispSubType) {
				// 難易度のPlayを解除して表示をNoneにする
				_tweenDifficulty.Play(false);
				_tweenDifficultyAttension.Play(false);
				// ステージの表示Playを解除して表示のNoneを行う
				_tweenStage.Play(false);
				_tweenStageAttension.Play(false);
				_fDispCounter = 0.0f;
				_dispSubType = CasinoListItem.DispSubType.Difficulty;
			}
		}
	}

	/// <summary>
	/// Null for rows that were not built from CasinoData.
	/// </summary>
	public QuestDigest GetQuestDigest() {
		return _questDigest;
	}

	/// <summary>
	/// Copies the name, level, stage and ticket count, then looks up the quest digest by quest id.
	/// The digest drives the entry-limit badge, the multi-field marker, the target and best times,
	/// and the mission icon. The lookup must return a digest, because the later steps use it
	/// without a null check. _gameType is set to CasinoRace, so Execute sends the digest.
	/// </summary>
	public void InitCasinoItem( MapTextureManager mapTexManager, GameObject parent, CasinoData data ) {
		_texManager = mapTexManager;
		_parentObj = parent;
		_casinoData = data;
		_gameType = CasinoGame.CasinoRace;

		_iconTexName = _texManager.GetIconTexName(MapTextureManager._iconIdCasino);

		_QuestName.text = _casinoData.quest_name;
		_QuestLv.text = _casinoData.quest_lv.ToString();
		_QuestStage.text = _casinoData.quest_stage;
		// For example, ticket_num 3 shows "×3".
		_TicketNum.text = "×" + _casinoData.ticket_num;

		//以降はQuestDigestを元に参照
		_questDigest = DataManager.quest.getDigestProgress(_casinoData.quest_id);

		_iconTex.enabled = false;
		// Shows a fixed casino texture at once, falling back to the manager's dummy texture. The
		// name from GetIconTexName is loaded later by Update when it is non-empty.
		_iconTex.mainTexture = _texManager.GetIconTexture("QI_casino01");
		if (_iconTex.mainTexture == null) {
			_iconTex.mainTexture = _texManager.GetDummyIconTex();
		}
		_iconTex.enabled = true;

		// With no entry limit, the plain quest icon is shown and the badge hidden. Otherwise
		// setLimitedQuestIcon shows the badge and hides the icon.
		if (_questDigest.entry_limited == null)
		{
			if (_nullLimitedIcon.activeSelf)
			{
				_nullLimitedIcon.SetActive(false);
			}

			if (!_iconTex.cachedGameObject.activeSelf)
			{
				_iconTex.cachedGameObject.SetActive(true);
			}
		}
		else
		{
			setLimitedQuestIcon();
		}

		//フィールド数の描写
		int currentStep = _questDigest.stepCurrent;
		// The marker shows only when field_type has an entry for the current step and that entry
		// is positive. For example, with field_type {0, 2}, stepCurrent 1 shows it, while
		// stepCurrent 2 hides it because the index is out of range.
		if (_questDigest.field_type != null &&
		    currentStep < _questDigest.field_type.Length &&
		    _questDigest.field_type[currentStep] > 0)
		{
			_nullBigField.SetActive(true);
		}
		else
		{
			_nullBigField.SetActive(false);
		}

		// An empty name leaves the fallback texture in place for good.
		if (_iconTexName.Length <= 0) {
			_setIcon = false;
		} else {
			_setIcon = true;
		}
		// setTime needs both _casinoData and _questDigest, which the lines above have set.
		setTime();

		_nullInfo.SetActive(false);
		_nullCasinoRaceInfo.SetActive(false);

		// SetMissionIcon returns immediately while _playMissionClearEffect is true, so the flag is
		// cleared first.
		_playMissionClearEffect = false;
		_missionId = -1;
		SetMissionIcon();
	}

	/// <summary>
	/// Shows the High and Low text and entry fee and hides every quest-only part. _questDigest is
	/// not assigned here.
	/// </summary>
	public void InitCasinoItem( MapTextureManager mapTexManager, GameObject parent, CasinoHighAndLowData data ) {
		_texManager = mapTexManager;
		_parentObj = parent;
		_casinoHighAndLowData = data;
		_gameType = CasinoGame.HighAndLow;

		_iconTexName = _texManager.GetIconTexName(MapTextureManager._iconIdCasino);

		_iconTex.enabled = false;
		_iconTex.mainTexture = _texManager.GetIconTexture("QI_casino01");
		if (_iconTex.mainTexture == null) {
			_iconTex.mainTexture = _texManager.GetDummyIconTex();
		}
		_iconTex.enabled = true;
		_iconTex.cachedGameObject.SetActive(true);
		_QuestName.text = _casinoHighAndLowData.text;

		if (_iconTexName.Length <= 0) {
			_setIcon = false;
		} else {
			_setIcon = true;
		}

		// For example, entry_fee 10 shows "×10".
		_TicketNum.text = "×" + _casinoHighAndLowData.entry_fee;

		_nullMissionIcon.SetActive(false);
		_nullBestTime.SetActive(false);
		_nullLvIcon.SetActive(false);
		_nullTartgetTime.SetActive(false);
		_nullStage.SetActive(false);
		_nullInfo.SetActive(false);
		_nullBigField.SetActive(false);
		_nullLimitedIcon.SetActive(false);
		_nullCasinoRaceInfo.SetActive(false);

		_playMissionClearEffect = false;
		_missionId = -1;
	}

	/// <summary>
	/// Shows the tournament name and minimum bet, turns on the race info group and hides the
	/// quest-only parts. Game type CasinoRace together with a non-null _casinoRaceData makes
	/// Execute send the race data.
	/// </summary>
	public void InitCasinoItem(MapTextureManager mapTexManager, GameObject parent, CasinoRaceData data)
	{
		_texManager = mapTexManager;
		_parentObj = parent;
		_casinoRaceData = data;
		_gameType = CasinoGame.CasinoRace;
		
		_iconTexName = _texManager.GetIconTexName(MapTextureManager._iconIdCasino);
		
		_iconTex.enabled = false;
		_iconTex.mainTexture = _texManager.GetIconTexture("QI_casino01");
		if (_iconTex.mainTexture == null)
		{
			_iconTex.mainTexture = _texManager.GetDummyIconTex();
		}

		_iconTex.enabled = true;
		_iconTex.cachedGameObject.SetActive(true);
		_QuestName.text = _casinoRaceData.tournament_name;
		
		if (_iconTexName.Length <= 0)
		{
			_setIcon = false;
		}
		else
		{
			_setIcon = true;
		}

		// For example, bet_min 5 shows "1BET: 5枚".
		_RaceBet.text = "1BET: " + _casinoRaceData.bet_min + "枚";

		_nullMissionIcon.SetActive(false);
		_nullBestTime.SetActive(false);
		_nullLvIcon.SetActive(false);
		_nullTartgetTime.SetActive(false);
		_nullStage.SetActive(false);
		_nullInfo.SetActive(false);
		_nullCasinoRaceInfo.SetActive(true);
		_nullBigField.SetActive(false);
		_nullLimitedIcon.SetActive(false);
		
		_playMissionClearEffect = false;
		_missionId = -1;
	}

	//時間設定
	private void setTime() {
		// Times are stored in hundredths of a second and truncated to whole seconds. Gold is shown
		// as 0 to gold_time/100, and silver as gold_time/100 to silver_time/100. For example,
		// gold_time 4550 and silver_time 6000 give "0～45秒" and "45～60秒".
		int ses = 0;
		int mis = 0;
		mis = _questDigest.casino_reward.gold_time / 100;

		_timeGold.text = ses + "～" + mis + "秒";

		ses = _questDigest.casino_reward.gold_time / 100;
		mis = _questDigest.casino_reward.silver_time / 100;

		_timeSilver.text = ses + "～" + mis + "秒";

		// The best time splits into whole seconds and hundredths: 12345 gives ses 123 and mis 45,
		// shown as "123.45sec". Above 999 s the text is "999.99sec". At zero, "--.--" is written
		// only if the label is already active; otherwise the label and frame are left as they
		// were.
		ses = _casinoData.best_time / 100;
		mis = _casinoData.best_time % 100;

		if ( ses > 999) {
			_timeBest.text = "999.99sec";
			_baseSprite.spriteName = _activeFrame;
		}
		else if ( ses > 0 || mis > 0) {
			_timeBest.cachedGameObject.SetActive ( true );
			_timeBest.text = ses.ToString();
			_timeBest.text += ".";
			// The "00" format pads the hundredths, so 1205 shows "12.05sec".
			_timeBest.text += mis.ToString("00");
			_timeBest.text += "sec";
			_baseSprite.spriteName = _activeFrame;
		}else if ( _timeBest.cachedGameObject.activeSelf ) {
			_timeBest.cachedGameObject.SetActive ( true );
			_timeBest.text = string.Format("--.--");
			_baseSprite.spriteName = _activeFrame;
		}
	}

	/// <summary>
	/// Destroies the item.
	/// </summary>
	public void DestroyItem() {
		// Deactivates the row before handing it to NGUITools.Destroy.
		cachedGameObject.SetActive(false);
		NGUITools.Destroy(cachedGameObject);
	}

	//表示
	public void BringIn()
	{
		cachedGameObject.SetActive(true);
	}
	
	//非表示
	public void Dismiss() {
		// Destroys the row with DestroyObject without deactivating it first, unlike DestroyItem.
		DestroyObject(cachedGameObject);
	}

	/// <summary>
	/// High and Low, race or quest data is sent to the parent; a row built from CasinoData has its
	/// game type set to CasinoRace and sends its quest digest, since no race data is set.
	/// </summary>
	private void Execute() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Hands the shown texture to the texture manager before notifying the parent. The cast
		// requires mainTexture to be a Texture2D.
		_texManager.SetSelectedQuestIcon( (Texture2D)_iconTex.mainTexture );
		if( CasinoGame.HighAndLow == _gameType )
		{
			_parentObj.SendMessage("SelectCasino", _casinoHighAndLowData );
		}else if( CasinoGame.CasinoRace == _gameType )
		{
			_parentObj.SendMessage("SelectCasino", _casinoRaceData != null ? _casinoRaceData : _questDigest );
		}
	}

	//登場時演出終了演出終了
	private void EffectTweenEnd() {
		// Runs when the clear-effect tween ends. It hides the effect objects and clears the
		// playing flag, so the SetMissionIcon call that follows is no longer blocked and can
		// re-evaluate the icon.
		_missionEffectTween.cachedGameObject.SetActive( false );
		_missionEffect.SetActive( false );
		_missionIcon.SetActive( false );
		_missionIconEffect.SetActive( false );
		_playMissionClearEffect = false;
		SetMissionIcon();
	}

	//ミッションアイコン押したよ
	private void SelectMissionIcon() {
		//アイコンが表示されてないときと演出中には動かさない
		if ( !_missionIcon.activeSelf || _playMissionClearEffect ) {
			return;
		}

		// Reached only when the icon is visible and no clear effect is playing. The parent
		// receives the stored mission index.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		_parentObj.SendMessage( "ShowMissionInfo", _missionId );
	}

	public int GetMissionId() {
		return _missionId;
	}

	/// <summary>
	/// Picks the mission the icon stands for. A cleared mission wins only when all of these hold:
	/// PanelTown._setQuestEffect is set, this quest was the last one played, and the mission is in
	/// lastChallengedMission. That case also arms the clear effect. A negative result from
	/// IsMissionExist is treated as no mission.
	/// </summary>
	public void SetMissionIcon() {
		if ( _playMissionClearEffect || _questDigest == null ) {
			return;
		}

		int challenge = DataManager.missionlist.IsMissionExist ( _questDigest.quest_id, MissionStatus.Challenge );
		int cleared = DataManager.missionlist.IsMissionExist ( _questDigest.quest_id, MissionStatus.Cleared );
		MissionDigest mission = null;
		bool active = false;
		if ( cleared >= 0 ) {
			mission = DataManager.missionlist.GetDigestProgress( cleared );
			if ( mission != null && PanelTown._setQuestEffect && DataManager.quest.lastPlayedQuest != null && DataManager.quest.lastPlayedQuest.quest_id == _questDigest.quest_id ) {		//登場演出か
				List<MissionDigest> missions = DataManager.missionlist.lastChallengedMission;
				if ( missions != null ) {
					for ( int cnt = 0; cnt < missions.Count; ++ cnt ) {
						if ( missions[cnt].id == mission.id ) {
							active = true;
							_playMissionClearEffect = true;
							_missionId = cleared;
							break;
						}
					}
				}
			}
		}
		// Falls back to a Challenge mission when no clear effect was chosen. If neither is found,
		// _missionId keeps its previous value, but the icon is hidden.
		if ( !active && challenge >= 0 ) {
			mission = DataManager.missionlist.GetDigestProgress ( challenge );
			if ( mission != null ) {
				active = true;
				_missionId = challenge;
			}
		}

		_missionIcon.SetActive ( active );
		_missionIconEffect.SetActive ( false );
		bool nullNo = false;
		if ( active ) {
			// Restores the highlight if the mission panel currently has this mission selected.
			ResetMissionFlgAnimation();
			// The number badge shows only for a non-empty sub_id.
			if ( mission != null && mission.sub_id != null && mission.sub_id.Length > 0 ) {
				nullNo = true;
				_txtMissionNo.text = mission.sub_id;
			}
		}
		_nullMissionNo.SetActive ( nullNo );
		// The effect objects always end hidden here; SetMissionClearEffect turns them on later.
		_missionEffectTween.cachedGameObject.SetActive ( false );
		_missionEffect.SetActive ( false );
	}

	/// <summary>
	/// Starts the effect armed by SetMissionIcon and reports whether it did. If the parent has no
	/// PanelTown, the effect objects are still shown and true is returned, but the tween is not
	/// started.
	/// </summary>
	public bool SetMissionClearEffect() {
		if ( !_missionIcon.activeSelf || !_playMissionClearEffect || _questDigest == null ) {
			return false;
		}
		_missionIconEffect.SetActive ( true );
		_missionEffectTween.cachedGameObject.SetActive ( true );
		_missionEffect.SetActive ( true );
		PanelTown town = _parentObj.GetComponent<PanelTown>();
		if ( town != null ) {
			_missionEffectTween.to = town.GetEffectTargetTrans();
			_missionEffectTween.ResetForward();
			_missionEffectTween.Play(true);
		}
		return true;
	}

	//下シオリが再表示された時にアニメーションを再スタートさせる
	public void ResetMissionFlgAnimation() {
		// Does nothing for a hidden icon, a negative mission id or a missing digest.
		if ( !_missionIcon.activeSelf || _missionId < 0 || _questDigest == null ) {
			return;
		}

		if ( PanelMissionBase._selectedQuestMission == _missionId && !_missionIconEffect.activeSelf ) {
			_missionIconEffect.SetActive ( true );
		}
	}

	/// <summary>
	/// Builds the entry-limit badge from entry_limited. Each of cost, rarity, job, character cost
	/// and home shows its own group and hides the others; any other category leaves the groups as
	/// they were. The compare sprite is then chosen.
	/// </summary>
	private void setLimitedQuestIcon() {
		if( !_nullLimitedIcon.activeSelf ) {
			_nullLimitedIcon.SetActive( true );
		}

		//クエストアイコンを非表示
		if( _iconTex.cachedGameObject.activeSelf ) {
			_iconTex.cachedGameObject.SetActive( false );
		}

		if ( _questDigest.entry_limited.category == LimitBattleType.cost ) {
			_costRegulation.SetActive( true );
			_rareRegulation.SetActive( false );
			_jobRegulation.SetActive( false );
			_nullLimitCharaCost.SetActive( false );
			_nullLimitHome.SetActive( false );
			// The border value goes to both the label and its shadow.
			_costNum.text = _questDigest.entry_limited.param.border.ToString();
			_costShadow.text = _questDigest.entry_limited.param.border.ToString();
		}

		if( _questDigest.entry_limited.category == LimitBattleType.rarity ) {
			_costRegulation.SetActive( false );
			_rareRegulation.SetActive( true );
			_jobRegulation.SetActive( false );
			_nullLimitCharaCost.SetActive( false );
			_nullLimitHome.SetActive( false );
			// For example, rarity 3 gives the sprite "com_Logo_rareLevel_03".
			string ransyu = "com_Logo_rareLevel_0";
			ransyu += _questDigest.entry_limited.param.rarity.ToString();
			_rare.spriteName = ransyu;
			_rare.MakePixelPerfect();
		}

		if ( _questDigest.entry_limited.category == LimitBattleType.job ) {
			_costRegulation.SetActive( false );
			_rareRegulation.SetActive( false );
			_jobRegulation.SetActive( true );
			_nullLimitCharaCost.SetActive( false );
			_nullLimitHome.SetActive( false );
			// One allowed job shows that job's icon. Four allowed shows the single id from 0 to 4
			// that is absent. Two shows both ids. Three shows the first two absent ids in the
			// two-icon layout. Five or more also enables the two-icon layout, but neither inner
			// case sets its sprites.
			if ( _questDigest.entry_limited.param.enable_jobs.Length == 1 ) {
				_jobCategory1.SetActive( true );
				_jobCategory2.SetActive( false );
				string syokugyou = "com_JobIconBig_0";
				int job = _questDigest.entry_limited.param.enable_jobs[0];
				syokugyou += job.ToString();
				_jobCat1First.spriteName = syokugyou;
				_jobCat1First.MakePixelPerfect();
			} else if ( _questDigest.entry_limited.param.enable_jobs.Length == 4 ) {
				_jobCategory1.SetActive( true );
				_jobCategory2.SetActive( false );
				string syokugyou = "com_JobIconBig_0";
				// 逆職業IDを持つか
				for ( int cnt_A = 0; cnt_A < 5; ++cnt_A ) {
					bool bSame = false;
					for ( int cnt_B = 0; cnt_B < _questDigest.entry_limited.param.enable_jobs.Length; ++cnt_B ) {
						if ( _questDigest.entry_limited.param.enable_jobs[cnt_B] == cnt_A ) {
							bSame = true;
							break;
						}
					}
					if ( !bSame ) {
						syokugyou += cnt_A.ToString();
						break;
					}
				}
				_jobCat1First.spriteName = syokugyou;
				_jobCat1First.MakePixelPerfect();
			} else if ( _questDigest.entry_limited.param.enable_jobs.Length >= 2 ) {
				_jobCategory1.SetActive( false );
				_jobCategory2.SetActive( true );
				string syokugyou = string.Empty;
				if ( _questDigest.entry_limited.param.enable_jobs.Length == 2 ) {
					for ( int cnt = 0; cnt < _questDigest.entry_limited.param.enable_jobs.Length; ++cnt ) {
						syokugyou = "com_JobIconBig_0";
						int job = _questDigest.entry_limited.param.enable_jobs[cnt];
						syokugyou += job.ToString();
						if ( cnt == 0 ) {
							_jobCat2First.spriteName = syokugyou;
							_jobCat2First.MakePixelPerfect();
						} else if ( cnt == 1 ) {
							_jobCat2Second.spriteName = syokugyou;
							_jobCat2Second.MakePixelPerfect();
						}
					}
				} else if ( _questDigest.entry_limited.param.enable_jobs.Length == 3 ) {
					// careful counts the absent ids found so far. For example, enable_jobs {1,2,4}
					// yields 0 and then 3, which fill the first and second icons.
					int careful = 0;
					// 逆
					for ( int cnt_A = 0; cnt_A < 5; ++cnt_A ) {
						syokugyou = "com_JobIconBig_0";
						bool bSame = false;
						for ( int cnt_B = 0; cnt_B < _questDigest.entry_limited.param.enable_jobs.Length; ++cnt_B ) {
							if ( _questDigest.entry_limited.param.enable_jobs[cnt_B] == cnt_A ) {
								bSame = true;
								break;
							}
						}
						if ( !bSame ) {
							syokugyou += cnt_A.ToString();
							if ( careful == 0 ) {
								_jobCat2First.spriteName = syokugyou;
								_jobCat2First.MakePixelPerfect();
								careful ++;
							} else if ( careful == 1 ) {
								_jobCat2Second.spriteName = syokugyou;
								_jobCat2Second.MakePixelPerfect();
								break;
							}
						}
					}
				}
			}
		}

		if ( _questDigest.entry_limited.category == LimitBattleType.characost ) {
			_costRegulation.SetActive( false );
			_rareRegulation.SetActive( false );
			_jobRegulation.SetActive( false );
			_nullLimitCharaCost.SetActive( true );
			_nullLimitHome.SetActive( false );
			// The character cost border goes to both the label and its shadow.
			_limitCharaCostNum.text = _questDigest.entry_limited.param.border.ToString();
			_limitCharaCostNumShadow.text = _questDigest.entry_limited.param.border.ToString();
		}

		if ( _questDigest.entry_limited.category == LimitBattleType.home ) {
			_costRegulation.SetActive( false );
			_rareRegulation.SetActive( false );
			_jobRegulation.SetActive( false );
			_nullLimitCharaCost.SetActive( false );
			_nullLimitHome.SetActive( true );
			// With one town id, or a second id of 0, the single name goes in the second label.
			// That label is moved to y 15 and scaled so that its printed width times the y scale
			// stays within 110, and the first label is cleared. For example, a printed width of 3
			// at y scale 50 gives 150, so x becomes 50 × 110/150 ≈ 36.7. An unknown town shows an
			// empty name.
			if ( _questDigest.entry_limited.param.home.Length == 1 || _questDigest.entry_limited.param.home[1] == 0 ) {
				string tw = string.Empty;
				HomeDesc town = DataManager.home.find( _questDigest.entry_limited.param.home[0] );
				if ( town != null ) {
					tw = town.name;
				}
				_limitHome[1].text = tw;
				_limitHomeShadow[1].text = tw;
				Vector3 pos = _limitHome[1].cachedTransform.localPosition;
				pos.y = 15.0f;
				_limitHome[1].cachedTransform.localPosition = pos;
				_limitHomeShadow[1].cachedTransform.localPosition = pos;
				Vector3 sca = _limitHome[1].cachedTransform.localScale;
				sca.y = 50.0f;
				Vector2 siz = _limitHome[1].font.CalculatePrintedSize(_limitHome[1].text, true, UIFont.SymbolStyle.None);
				float conX = sca.y * siz.x;
				if ( conX > 110.0f) {
					sca.x = sca.y * (110.0f/conX);
				}
				_limitHome[1].cachedTransform.localScale = sca;
				_limitHomeShadow[1].cachedTransform.localScale = sca;
				_limitHome[0].text = string.Empty;
				_limitHomeShadow[0].text = string.Empty;
			} else {
				// Otherwise each label gets the name for the matching index in param.home, so
				// param.home needs at least as many entries as _limitHome. Unknown towns give an
				// empty name, and null labels are skipped.
				for ( int cnt = 0; cnt < _limitHome.Length; ++ cnt ) {
					string tw = string.Empty;
					HomeDesc town = DataManager.home.find( _questDigest.entry_limited.param.home[cnt] );
					if ( town != null ) {
						tw = town.name;
					}
					if ( _limitHome[cnt] != null ) {
						_limitHome[cnt].text = tw;
					}
					if ( _limitHomeShadow[cnt] != null ) {
						_limitHomeShadow[cnt].text = tw;
					}
				}
			}
		}

		// Non-home categories pick the sprite by param.compare. Cost always takes the IkaGentei
		// sprite, even when compare is only. A job list of three or four takes Fuka instead of
		// Gentei. Any unmatched compare value clears the sprite. Home always shows the shozoku
		// sprite.
		if ( _questDigest.entry_limited.category != LimitBattleType.home ) {
			if ( _questDigest.entry_limited.param.compare == LimitParamType.only &&
				 _questDigest.entry_limited.category != LimitBattleType.cost ) {
				string ichi = "com_Logo_Gentei_01";
				if ( _questDigest.entry_limited.category == LimitBattleType.job ) {
					if ( _questDigest.entry_limited.param.enable_jobs.Length == 4 ||
						 _questDigest.entry_limited.param.enable_jobs.Length == 3 ) {
						ichi = "com_Logo_Fuka_01";
					}
				}
				_limitedCompare.spriteName = ichi;
				_limitedCompare.MakePixelPerfect();
			} else if ( _questDigest.entry_limited.param.compare == LimitParamType.under ||
				        _questDigest.entry_limited.category == LimitBattleType.cost ) {
				string except = "com_Logo_IkaGentei_01";
				_limitedCompare.spriteName = except;
				_limitedCompare.MakePixelPerfect();
			} else if ( _questDigest.entry_limited.param.compare == LimitParamType.over ) {
				string over = "com_logo_ijyougentei";
				_limitedCompare.spriteName = over;
				_limitedCompare.MakePixelPerfect();
			} else {
				string nan = string.Empty;
				_limitedCompare.spriteName = nan;
				_limitedCompare.MakePixelPerfect();
			}

		} else {
			string syozoku = "com_logo_shozoku";
			_limitedCompare.spriteName = syozoku;
			_limitedCompare.MakePixelPerfect();
		}
	}
}
