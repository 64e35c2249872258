/*
 * Drives the battle screen's shared UI state from one scene object. Other code reaches it through
 * the static Get accessor that Awake sets, then uses it to toggle input, start the special-skill
 * sequence, update the countdown label and show or remove loading and chain panels. Input gating
 * combines two layers: per-phase flags set by EnableInput, and tutorial overrides that win when
 * they block. Countdown setters arm _timeCounterEffCnt, and Update shrinks it each frame to
 * animate the label's scale pulse. A pause that arrives during a cut-in is deferred through
 * _reqPause until Update sees the cut-in end.
 */
using UnityEngine;
using System.Collections.Generic;

public class InterfaceManager : MonoBehaviour
{
  /// <summary>
  /// Selects which of the four timer backdrop objects is shown; kNONE maps to the plain
  /// _timeCounterBase, not to showing no backdrop.
  /// </summary>
  public enum BaseType
  {
    kNONE = 0,
    kGOLD,		// 金
    kSILVER,	// 銀
    kBRONZE,	// 銅
  }

  /// <summary>
  /// Singleton instance: only the first InterfaceManager to run Awake claims it, and OnDestroy
  /// clears it.
  /// </summary>
  static InterfaceManager _mgr = null;

  public DragMarker _dragMarker = null;
  public PanelBattleGUI _panelBattleGUI = null;
  public PanelCharaInfo _panelCharaInfo = null;
  public PanelManaGage _panelManaGage = null;
  public PanelSpSkillCutIn _panelSpSkillCutIn = null;

  public GameObject	_rootPanel = null;

  public Transform _transformIndicator;

  public GameObject _timeCounterObj = null;
  public UILabel _timeCounterLabel = null;

  public GameObject _timeCounterBase = null;
  public GameObject _timeCounterBaseGold = null;
  public GameObject _timeCounterBaseSilver = null;
  public GameObject _timeCounterBaseBronze = null;


  public GameObject _UIRoot = null;
  public GameObject _DummyBG = null;

  CharaTexManager _charaTexMgr;

  /// <summary>
  /// Last values passed to EnableInput; SetTutorialSPButton also overwrites the SP flag.
  /// </summary>
  bool _inputEnableTouch = false;
  bool _inputEnableMenu = false;
  bool _inputEnableSPButton = false;

  /// <summary>
  /// Tutorial overrides: while set, touch or the SP button stays off whatever EnableInput is given.
  /// </summary>
  bool _tutorialTouchOff = false;
  bool _tutorialSPButtonOff = false;

  /// <summary>
  /// Set when the app pauses during a cut-in, so Update can open the pause screen once the cut-in
  /// finishes.
  /// </summary>
  bool _reqPause = false;

  bool _isBackGround = false;

	/// <summary>
	/// Seconds left in the label pulse. Start sets the max to 0.3 and _timeCounterEffScale to the
	/// label's resting x scale.
	/// </summary>
	float _timeCounterEffCnt = 0;
	float _timeCounterEffCntMax = 0;
	float _timeCounterEffScale = 0.0f;
	Transform _timeCounterEffTransform = null;

	/// <summary>
	/// Backdrop that setBaseType treats as currently active; Awake resets it to kNONE without
	/// changing any object's active state.
	/// </summary>
	BaseType _kDispBaseType = BaseType.kNONE;
	/// <summary>
	/// Loading panel made by ShowChanceDirection or ShowTips; IsHideTips destroys it and nulls this
	/// field once it reports finished.
	/// </summary>
	BattleLoading _battleLoading = null;

	/// <summary>
	/// Deactivates the object for the old type, then activates the one for the new type, and
	/// returns false with no change when the type is already current. For example, kNONE to kGOLD
	/// hides _timeCounterBase, then shows _timeCounterBaseGold. The field update must sit between
	/// the two switches so each switch reads the right type.
	/// </summary>
	internal bool setBaseType(BaseType base_type)
	{
		if (_kDispBaseType == base_type) {
			return false;
		}

		// 何かの時は off
		switch (_kDispBaseType)
		{
		default:
			break;
		case BaseType.kNONE:
			_timeCounterBase.SetActive(false);
			break;
		case BaseType.kGOLD:
			_timeCounterBaseGold.SetActive(false);
			break;
		case BaseType.kSILVER:
			_timeCounterBaseSilver.SetActive(false);
			break;
		case BaseType.kBRONZE:
			_timeCounterBaseBronze.SetActive(false);
			break;
		}

		_kDispBaseType = base_type;

		// on
		switch (_kDispBaseType)
		{
		default:
			break;
		case BaseType.kNONE:
			_timeCounterBase.SetActive(true);
			break;
		case BaseType.kGOLD:
			_timeCounterBaseGold.SetActive(true);
			break;
		case BaseType.kSILVER:
			_timeCounterBaseSilver.SetActive(true);
			break;
		case BaseType.kBRONZE:
			_timeCounterBaseBronze.SetActive(true);
			break;
		}
		return true;
	}

	public void Awake()
	{
		// A later instance keeps the existing singleton rather than replacing it.
		if(_mgr == null) {
			_mgr = this;
		}

		_charaTexMgr = GetComponent<CharaTexManager>();

		_kDispBaseType = BaseType.kNONE;
	}

	static public InterfaceManager Get()
	{
		return _mgr;
	}

	public void Start()
	{
		// 入力禁止
		EnableInput(false, false, false, true);
		_timeCounterObj.SetActive(false);

		// The pulse starts at zero, so Update does nothing until a countdown setter raises it. The
		// resting scale is read once here and is the base of every pulse.
		_timeCounterEffCnt		= 0.0f;
		_timeCounterEffCntMax	= 0.3f;
		_timeCounterEffTransform = _timeCounterLabel.cachedTransform;
		_timeCounterEffScale	= _timeCounterEffTransform.localScale.x;

		_dragMarker.initializeDragMarker();
		_reqPause = false;
	}

	public void OnDestroy()
	{
		_mgr			= null;
		_dragMarker		= null;
		_panelBattleGUI = null;
		_panelCharaInfo = null;
		_panelManaGage	= null;
		_panelSpSkillCutIn = null;
		_transformIndicator = null;
		_timeCounterObj = null;
		_timeCounterLabel = null;
		_charaTexMgr	= null;
		_timeCounterEffTransform = null;
	}

	public void Update()
	{
		// Deferred pause from OnApplicationPause: this checks every frame and opens the pause
		// screen only after the cut-in ends, clearing the request first so it fires once.
		if(_reqPause) {
			if(_panelSpSkillCutIn.IsCutInEnd()) {
				_reqPause = false;
				_panelBattleGUI.OnPauseButton();
			}
		}

		// With max 0.3 and 0.15 seconds left, f is 0.5 and s is twice the resting scale; s starts
		// at three times and falls to the resting scale at zero. Vector3.one sets z to the same
		// value.
		if (_timeCounterEffCnt > 0.0f)
		{
			_timeCounterEffCnt = Mathf.Max(_timeCounterEffCnt - Time.deltaTime, 0.0f);

			float f = _timeCounterEffCnt / _timeCounterEffCntMax;
			float s = _timeCounterEffScale * (1.0f + f * 2.0f);

			_timeCounterEffTransform.localScale = Vector3.one * s;
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Only going into pause opens anything; resuming only clears _isBackGround.
		if(pause) {
			bool bEndCutIn = _panelSpSkillCutIn.IsCutInEnd();
			// カットイン中はポーズ解除後にポーズ画面を出す
			if(bEndCutIn) {
				_panelBattleGUI.OnPauseButton();
			}
			else {
				_reqPause = true;
			}
			_isBackGround = true;
		}
		else {	// UnPause
			_isBackGround = false;
		}
	}

	//================================================================================
	// GUI取得関数

	public PanelBattleGUI GetBattleGUI()
	{
		return _panelBattleGUI;
	}

	public PanelCharaInfo GetCharaInfo()
	{
		return _panelCharaInfo;
	}

	public PanelManaGage GetManaGagePanel()
	{
		return _panelManaGage;
	}

	public Transform GetParentIndicator()
	{
		return _transformIndicator;
	}

	public CharaTexManager GetCharaTexManager()
	{
		return _charaTexMgr;
	}

	static public StatusGage CreateStatusGage()
	{
		// Loads the gauge prefab from Resources and instantiates a new copy on every call.
		GameObject obj = Instantiate(Resources.Load("2D/Prefab/Battle/StatusGage")) as GameObject;
		StatusGage gage = obj.GetComponent<StatusGage>();
		return gage;
	}

	//================================================================================

	// 入力可能化
	public void EnableInput(bool enableTouch, bool enableMenu, bool enableSPButton, bool bResetDrag)
	{
		// The flags are stored first, then applied to the controls. The drag marker and range
		// button also respect _tutorialTouchOff, while the menu buttons follow enableMenu
		// directly. The skill button is only ever disabled here, never enabled.
		_inputEnableTouch    = enableTouch;
		_inputEnableMenu     = enableMenu;
		_inputEnableSPButton = enableSPButton;

		// Start passes true so the drag marker begins cleared.
		if(bResetDrag) {
			_dragMarker.ResetDrag();
		}

		_dragMarker.enabled = !_tutorialTouchOff && enableTouch;

		_panelBattleGUI._pauseButton.enabled = enableMenu;
		_panelBattleGUI._fastButton.enabled  = enableMenu;
		_panelBattleGUI._autoButton.enabled  = enableMenu;

		_panelBattleGUI._rangeButton.isEnabled = !_tutorialTouchOff && enableTouch;

		if (!_inputEnableSPButton || _tutorialSPButtonOff) {
			// コマンド入力不可の際はSPボタンを抑止状態に
			_panelBattleGUI._skillButton.isEnabled = false;
		}
	}

	// チュートリアル用：タッチ入力有効
	public void SetTutorialTouch(bool enable)
	{
		// Applies the override directly to the drag marker and range button, and disables the auto
		// button whatever enable is.
		_tutorialTouchOff = !enable;

		_dragMarker.enabled = enable;
		_panelBattleGUI._rangeButton.isEnabled = enable;

		_panelBattleGUI._autoButton.enabled = false;
	}

	// チュートリアル用：SPボタン有効
	public void SetTutorialSPButton(bool enable)
	{
		// This also overwrites _inputEnableSPButton, so lifting the tutorial block restores SP
		// input even if EnableInput had turned it off.
		_tutorialSPButtonOff = !enable;

		_inputEnableSPButton = enable;
		if(!enable) {
			_panelBattleGUI._skillButton.isEnabled = false;
		}

		_panelBattleGUI._autoButton.enabled = false;
	}

	// チュートリアル用：Menuボタン有効
	public void SetTutorialMenuButton(bool enable)
	{
		// Leaves _inputEnableMenu unchanged, so IsEnableInputMenu still reports the last
		// EnableInput value.
		_panelBattleGUI._pauseButton.enabled = enable;
		_panelBattleGUI._fastButton.enabled  = enable;
		_panelBattleGUI._autoButton.enabled  = false;
	}

	public bool IsEnableInputTouch()
	{
		return _inputEnableTouch;
	}
	// 画面上のメニューを操作できるか
	public bool IsEnableInputMenu()
	{
		return _inputEnableMenu;
	}
	// SPボタンを押せるか
	public bool IsEnableInputSPButton()
	{
		// Needs both the phase flag and the tutorial override to allow it.
		return _inputEnableSPButton && !_tutorialSPButtonOff;
	}

	//================================================================================

	// スキルボタンを押した
	public void OnPressSpSkill()
	{
		// A disabled collider on the range button blocks the range display; a null GUI panel or a
		// button with no BoxCollider falls through to DispSkillRange.
		if(_panelBattleGUI != null &&
		   _panelBattleGUI._rangeButton.cachedGameObject.GetComponent<BoxCollider>() != null &&
		   !_panelBattleGUI._rangeButton.cachedGameObject.GetComponent<BoxCollider>().enabled) {
			return;
		}

		_dragMarker.DispSkillRange();
	}

	// スキル発動リクエストを送る
	public void OnClickSpSkill()
	{
		// Guard chain: each failed check returns before any mana or state changes. The order is
		// disabled collider, no chara or a skill id below zero, sequence not Battle, dead, already
		// acting or requested, silent, steel guard, then the form-change restriction.
		if(_panelBattleGUI != null &&
		   _panelBattleGUI._skillButton.cachedGameObject.GetComponent<BoxCollider>() != null &&
		   !_panelBattleGUI._skillButton.cachedGameObject.GetComponent<BoxCollider>().enabled) {
			return;
		}

		CharaBehavior charaBehavior = _panelCharaInfo.GetCurrentChara();
		int spSkillID = _panelCharaInfo.GetCurrentSpSkillID();

		// スキルが選択されてない
		if(charaBehavior == null || spSkillID < 0 ) {
			return;
		}

		if (BattleManager.Get().GetBattleSequence() != BattleManager.eBattleSeq.Battle){
			return;
		}

		eCharaState charaState = charaBehavior.GetState();
		// 死んでる場合は打てないようにする
		if(charaState == eCharaState.Dead) {
			return;
		}

		if (charaBehavior.isSkillAction || charaBehavior._skillRequest)
		{
			// アクション中なのに
			return;
		}

		if(charaBehavior._charaStatus.isSilent()) {
			// 沈黙状態なら弾く
			return;
		}

		if (charaBehavior._charaStatus.isSteelGuard()){
			//スティールガード中なら弾く
			return;
		}

		// フォームチェンジ中でフォームスキル以外の単体タゲスキルなら打てなくする
		if(charaBehavior._charaStatus.isChangedForm && charaBehavior._param.IsOnlyChangeFormSkill()) {
			return;
		}

		// Mana on the current job before the skill. ExtraResourse lets a chara with zero mana fire
		// once, and marking it -1 stops a second use this frame.
		int nows = _panelManaGage.GetCurrnetJobManaNum();
		bool beExtraUse = false;
		if (nows == 0 &&
		    charaBehavior._param.haveAbility(ABILITY_TYPE.ExtraResourse) &&
		    charaBehavior._param.ExecExtraResourse == 0)
		{	// スキルを使えるが複数はない
			beExtraUse = true;
			charaBehavior._param.ExecExtraResourse = -1;	// 今フレームは使わない
		}

		PlayerManager playerMgr = PlayerManager.Get();

		// まず予約を送る
		playerMgr.ExecSkill(charaBehavior, beExtraUse);

		// GUI更新
		_panelManaGage.ExecSpSkill();

		// Mana spent comes from the gauge difference, not from a skill cost. For example, 3 before
		// and 1 after gives diff 2, which is added to the caster, to the player total and to each
		// living, active party member's tally.
		int nowe = _panelManaGage.GetCurrnetJobManaNum();
		int diff = nows - nowe;
		if (diff > 0)
		{
			// MP消費量の記録
			charaBehavior._param.SkillUsedMana += diff;
			playerMgr.SkillUsedMana += diff;

			List<CharaBehavior> pc_list = BattleManager.Get().GetAllCharaList(eCharaType.PLAYER);
			for (int i = 0; i < pc_list.Count; i++)
			{
				CharaBehavior chara = pc_list[i];
				if (chara == null || !chara.IsAlive() || !chara._isActive)
				{
					continue;
				}
				chara._param.PtSkillUsedMana += diff;
				// スキル発動によるパーティへのMP消費能力
				chara._param.OnUseSkillAbilityManaSpend(charaBehavior);
			}
		}

		// カットインタイプ
		BattleBossPattern akind = bhExAttack.think_attack(charaBehavior._param, true, false, false, false, false);

		// スキルチェイン枚数取得
		int chainNum = playerMgr.GetSkillChainNum();
		// カットイン開始
		_panelSpSkillCutIn.SetCutIn(charaBehavior._param, chainNum, akind);

		// The zoom target is offset from the caster by -1.5 on x and 0.7 on z.
		CameraManager camMgr = CameraManager.Get();
		// そのキャラにフォーカスを当てる
		camMgr.SetZoom(charaBehavior.cachedTransform.position + new Vector3(-1.5f, 0.0f, 0.7f), 2.0f);

		//カットインのSE
		SePlayer sePlayer = SoundManager.GetSePlayer ();
		sePlayer.PlaySE ("SE_HISSATSU");//必殺技発動（昔出てたカットインのSE）
		// スキルのボイスがあれば流す
		charaParameter _param = charaBehavior._param.getCharaParameter();
		// The voice plays only when both the parameter and a voice name for this cut-in kind
		// exist.
		if (_param != null)
		{
			string voi_name = CharaBehavior.GetSkillVoiceName(_param, akind);
			if (voi_name != null)
			{
				sePlayer.PlayVoice(voi_name, Vector3.zero, 1.0f);
			}
		}

		// Dims the field for the skill with two grays and a duration of 2.0, tied to the caster.
		Color bg_col = new Color(0.1f, 0.1f, 0.1f, 1.0f);
		Color ful_col = new Color(0.4f, 0.4f, 0.4f, 1.0f);
		GroundManager.Get().SetColorMode(GroundManager.eBgColorMode.SkillExec,bg_col,ful_col, 2.0f, charaBehavior);	//エクストラスキルモードにする
	}

	//================================================================================
	// Timer

	public void SetTimeCounter(float time, float pretime)
	{
		// Shows the timer on first use, and negative times display as 0.00. The red pulse fires
		// when the whole-second part drops and lands below 10. For example, pretime 10.2 to time
		// 9.98 gives 10 > 9 and 9 < 10. The label turns white again only at 10 or more.
		if(!_timeCounterObj.activeInHierarchy) {
			_timeCounterObj.SetActive(true);
		}

		_timeCounterLabel.text = time > 0.0f ? string.Format("{0:f2}", time) : "0.00";

		//  時間が減った所は赤くする
		if(((int)pretime > (int)time) && 
			 (int)time < 10) {
			_timeCounterEffCnt = _timeCounterEffCntMax;
			_timeCounterLabel.color = Color.red;
		}

		if(((int)time >= 10)) {
			_timeCounterLabel.color = Color.white;
		}
	}

	public void SetTimeCounterCasino(int ntime, int npretime, int ngold_time, int nsilver_time)
	{
		if(!_timeCounterObj.activeInHierarchy) {
			_timeCounterObj.SetActive(true);
		}

		// カジノクエストの時間UIは 00000    0.00秒
		if(ntime > 99999) {

			ntime = 99999;
		}
		else if(ntime < 0) {
			ntime = 0;
		}

		if(npretime > 99999) {

			npretime = 99999;
		}
		else if(npretime < 0) {
			npretime = 0;
		}


		// Values are in hundredths, so ntime 12345 shows as 123.45, and the 99999 clamp caps the
		// display at 999.99.
		int seconds		= ntime/100;
		int	xseconds	= ntime%100;
		_timeCounterLabel.text = string.Format("{0}.{1:D2}", seconds, xseconds);  // 00000.00秒

		// ターン減少エフェクト
		int pre_seconds = npretime/100;
		// The gold threshold is checked first, then silver. ntime is reused as the distance to
		// that threshold, and the pulse and sound play when whole seconds rose above pretime's and
		// that distance is under 300 hundredths. Times at or above both thresholds get no effect.
		if ( ntime < ngold_time )
		{	ntime = ngold_time - ntime;
			if(pre_seconds < seconds && ntime<300) {
				_timeCounterEffCnt = _timeCounterEffCntMax;
				SoundManager.GetSePlayer ().PlaySE("SE_csn_c1_1");			// 減少音
			}
		}
		// ターン減少エフェクト
		else if ( ntime < nsilver_time )
		{	ntime = nsilver_time - ntime;
			if(pre_seconds < seconds && ntime<300) {
				_timeCounterEffCnt = _timeCounterEffCntMax;
				SoundManager.GetSePlayer ().PlaySE("SE_csn_c2_1");			// 減少音
			}
		}
	}

	public void hideTimeCounter(){
		if(_timeCounterObj.activeInHierarchy) {
			_timeCounterObj.SetActive(false);
		}
	}


  // 方向指示
  public void ShowChanceDirection()
  {
    // Adds the panel under _rootPanel and keeps its BattleLoading for HideTips, ShowBattleStart
    // and IsHideTips; the dummy background is hidden once the panel exists.
    GameObject obj = NGUITools.AddChild(_rootPanel, Resources.Load("2D/Prefab/Battle/Panel_ChanceDirection") as GameObject);
    _battleLoading = obj.GetComponent<BattleLoading>();
    _battleLoading.Show(false);
    
    if(_DummyBG != null){
      _DummyBG.SetActive(false);
    }
  }

	// Tips画像
	public void ShowTips()
	{
		GameObject obj = NGUITools.AddChild(_rootPanel, Resources.Load("2D/Prefab/Battle/Panel_LoadingTips") as GameObject);
		_battleLoading = obj.GetComponent<BattleLoading>();
		_battleLoading.Show(true);
		
		if(_DummyBG != null){
			_DummyBG.SetActive(false);
		}
	}

	public void HideTips()
	{
		if(_battleLoading != null){
			_battleLoading.HideStart();
		}
	}

	public void ShowBattleStart()
	{
		if(_battleLoading != null){
			_battleLoading.ShowBattleStart();
		}
	}

	public bool IsHideTips()
	{
		// Polling check: with no panel it reports true; otherwise it returns the panel's finish
		// state and destroys the panel the first time that state is true.
		if(_battleLoading != null){
			bool ret = _battleLoading.isFInish();

			// 終わったら即消しちゃう
			if(ret){
				Destroy(_battleLoading.cachedGameObject);
				_battleLoading = null;
			}
			return ret;
		}
		return true;
	}


//BATTLE DRAMA CHAIN
  // Timer枠で検索。既に生成済みならnull以外
  public bool isDispBattleDramaChain()
  {
    // Drama chain panels are siblings of the timer under its parent and are tracked only by name:
    // the live one is __Panel_DramaChain__, and a retired one carries a destroy suffix.
    Transform tp = _timeCounterObj.transform.parent;
    Transform obj = tp.FindChild("__Panel_DramaChain__");
    if (obj != null) {
      return true;
    }
    return false;
  }

  public void startBattleDramaChain()
  {
    Transform tp = _timeCounterObj.transform.parent;

    // オブジェクトが残っていたらこの場で削除
    Transform destroy_obj = tp.FindChild("__Panel_DramaChain__destroy");
    // A retired panel still waiting on its delayed destroy is removed now, before a new one is
    // made.
    if (destroy_obj != null) {
      GameObject.Destroy(destroy_obj.gameObject);
    }

    Transform obj = tp.FindChild("__Panel_DramaChain__");
    // At most one live panel exists, so an existing one makes this a no-op.
    if (obj != null) {
      return;
    }

    GameObject pre = Resources.Load("2D/prefab/Battle/Panel_DramaChain") as GameObject;
    // Position is taken from the prefab and reapplied after AddChild, along with unit scale and no
    // rotation.
    Vector3 pv = pre.transform.localPosition;

    // 生成
    GameObject newObj = NGUITools.AddChild(tp.gameObject, pre);
    newObj.name = "__Panel_DramaChain__";

    Transform tr = newObj.transform;
    tr.localPosition = pv;
    tr.localScale = Vector3.one;
    tr.localRotation = Quaternion.identity;
  }

  // サブスレッドが終わるのにあわせて消えたりする
  public void setLifeTimeBattleDramaChain(float time)
  {
    Transform tp = _timeCounterObj.transform.parent;

    // オブジェクトがあるか探す
    Transform obj = tp.FindChild("__Panel_DramaChain__");
    if (obj == null) {
      return;
    }

    // オブジェクトの名前を変える事で管理対象から外し、次回生成に差支えないようにする
    obj.name = "__Panel_DramaChain__destroy";
    // A time under Mathf.Epsilon leaves the renamed panel in place until startBattleDramaChain or
    // destroyBattleDramaChain removes it.
    if (time < Mathf.Epsilon) {
      return;
    }

    // 期間が無いと即 Destroy で見えない
    GameObject.Destroy(obj.gameObject, time);
  }

  // 手動destory
  public void destroyBattleDramaChain()
  {
    // Removes both the retired panel and the live panel when present.
    Transform tp = _timeCounterObj.transform.parent;
    {
      Transform obj = tp.FindChild("__Panel_DramaChain__destroy");
      if (obj != null) {
        GameObject.Destroy(obj.gameObject);
      }
    }
    {
      Transform obj = tp.FindChild("__Panel_DramaChain__");
      if (obj != null) {
        GameObject.Destroy(obj.gameObject);
      }
    }
  }
}
