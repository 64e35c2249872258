/*
 * Runs the result screen after a character compose. It waits for the card texture, and for the
 * whole-body texture when a level or weapon change happened, then plays the card effect and the
 * result panel. After that it chains optional level-up, weapon-upgrade and weapon-failure displays
 * before returning to the Compose sequence. Update advances the state when each effect reports
 * done; a tap skips a running effect, or in Wait moves on to the next display. Weapon models are
 * requested in Start, and the weapon display does not begin until CheckBundleLoadNum sees all
 * loads finish.
 */
using UnityEngine;
using System.Collections;

public class SeqComposeResult : MonoBehaviour
{
	public Camera _cam2d;
	public PanelComposeEffect _composeEffect;
	public GameObject _nullCharaLvUp;
	public GameObject _nullWeaponUp;

	private PanelLvUpChara _panelCharaLvUp;
	private PanelWeaponEffect _panelWeaponEffect;
	private PanelCommonDialog _commonDialog;

	/// <summary>
	/// Order matters: Update and the tap handler treat any state at or past Done as finished, and
	/// ExitSequence sets Max.
	/// </summary>
	enum SeqState
	{
		WaitLoad = 0,
		CardEffect,
		ComposeResult,
		Wait,
		CharaLvUp,
		WeaponLvUp,
		WeaopnLvUpFailed,

		Done,
		Max,
	};

	/// <summary>
	/// Seconds a state must have run before a tap is accepted.
	/// </summary>
	private readonly float _effectWaitTime = 0.5f;

	private SeqState _state;
	private bool _isCardTexReady;
	private bool _isCharaWholeReady;
	private float _counter;

	private CharaResultInfo _charaResult;
	private bool _isCharaLvUp;
	private bool _isWeaponChanged;
	private bool _isWeaponUp;
	private bool _isWeaponUpFailed;
	private bool _isModelLoading;


	// for CharaComposeResult...
	public static int _resourceCharaNum = 0;
	public static int[] _resourceCharaRarity = new int[10];


	// Use this for initialization
	void Awake()
	{
		_panelCharaLvUp = null;
		_panelWeaponEffect = null;
		_charaResult = null;
	}

	// Use this for initialization
	void Start()
	{
		_state = SeqState.WaitLoad;
		// Starts negative and does not advance during WaitLoad; it is set to 0 when the card
		// effect begins.
		_counter = -1.0f;

		_isCharaLvUp = false;
		_isWeaponChanged = false;
		_isWeaponUp = false;
		_isWeaponUpFailed = false;

		// fetch the results....
		_charaResult = DataManager.user.player.composeInfo;

		// Must run before the texture checks below, because it sets the flags that decide whether
		// the whole-body texture is needed, and it starts the weapon model loads.
		CheckLvUp();

		// check card...
		_isCardTexReady = false;
		LoadCardTexture();

		// check whole body
		_isCharaWholeReady = true;

		if ( _isCharaLvUp || _isWeaponUp || _isWeaponChanged )
		{
			_isCharaWholeReady = false;
			LoadCharaWholeTexture();
		}
	}

	// Update is called once per frame
	void Update()
	{
		if ( _state >= SeqState.Done ) {
			return;
		}

		if ( _state != SeqState.WaitLoad ) {
			_counter += Time.deltaTime;
		}

		switch( _state ) {
		case SeqState.WaitLoad:
		{
			if ( _isCardTexReady && _isCharaWholeReady ) 
			{
				_composeEffect.StartEffect();
				_counter = 0.0f;
				SequenceManager.FinishTransition();
				_state = SeqState.CardEffect;
			}
			break;
		}

		case SeqState.CardEffect:
		{
			if ( _composeEffect.IsEffectDone() ) {
				StartResult();
			}
			break;
		}

		case SeqState.ComposeResult:
		{
			if ( _composeEffect.IsResultDone() ) {
				_state = SeqState.Wait;
				SequenceManager.ShowTouchPlease(true);
			}
			break;
		}

		case SeqState.CharaLvUp:
		{
			if ( _panelCharaLvUp.IsDone() ) {
				GoNextEffect();
			}
			break;
		}

		case SeqState.WeaponLvUp:
		{
			if ( _panelWeaponEffect.IsEffectDone() ) {
				_state = SeqState.Wait;
				SequenceManager.ShowTouchPlease(true);
			}
			break;
		}
		default:
			break;
		}
	}

	/// <summary>
	/// The tap handler is subscribed only while this component is enabled.
	/// </summary>
	void OnEnable() {
		FingerGestures.OnFingerTap += ComposeResult_OnFingerTap;
	}
	
	void OnDisable() {
		FingerGestures.OnFingerTap -= ComposeResult_OnFingerTap;
	}

	void CheckLvUp()
	{
		CharaLvInfo prevInfo = _charaResult.prev;
		CharaLvInfo nowInfo  = _charaResult.now;

		_isCharaLvUp = false;
		// The level-up display is chosen when either the level or the max level rose, e.g. lv
		// 10→12 or maxlv 50→55.
		if ( ( nowInfo.lv - prevInfo.lv ) > 0 ||
			( nowInfo.maxlv - prevInfo.maxlv ) > 0 ) {
			_isCharaLvUp = true;
		}

		_isWeaponChanged = false;
		_isWeaponUp = false;
		_isWeaponUpFailed = false;
		if ( prevInfo.weaponid != nowInfo.weaponid ) {
			_isWeaponChanged = true;
		}
		if ( prevInfo.attackOpt < nowInfo.attackOpt ||
			prevInfo.criticalOpt < nowInfo.criticalOpt ||
			prevInfo.guardOpt < nowInfo.guardOpt ) {
			_isWeaponUp = true;
		}
		// Failure is flagged when reinforcement was attempted and no weapon option rose; with a
		// weapon change too, it is shown after the weapon display.
		if ( SeqCompose._weaponReinforce && (!_isWeaponUp) ) {
			_isWeaponUpFailed = true;
		}

		// When the weapon changed, both the old and new models are requested; _isModelLoading
		// stays true until CheckBundleLoadNum sees no pending requests.
		if ( _isWeaponChanged || _isWeaponUp ) {
			if ( prevInfo.weaponid != nowInfo.weaponid ) {
				CharacterFactory.LoadWeapon(prevInfo.weaponid, false, false);
			}
			CharacterFactory.LoadWeapon(nowInfo.weaponid, false, false);
			_isModelLoading = true;
			StartCoroutine("CheckBundleLoadNum");
		} else {
			_isModelLoading = false;
		}
	}

	void LoadCardTexture() {
		AssetBundleManager assetMgr = AssetBundleManager.Get();
		string bundlePath = "Bundle/Card_OrgSize";

		// charaID is zero-padded to five digits, e.g. 12 gives "cha_2d_card_00012"; LoadTexture
		// relies on "card" appearing in this name.
		string texName = string.Format("cha_2d_card_{0:D5}", _charaResult.charaID);
		assetMgr.LoadRequest(typeof(Texture2D), bundlePath, texName);
		StartCoroutine("LoadTexture", texName);
	}

	void LoadCharaWholeTexture() {
		AssetBundleManager assetMgr = AssetBundleManager.Get();
		string bundlePath = "Bundle/Trimmed_Whole";

		string texName = string.Format("cha_2d_whole_{0:D5}", _charaResult.charaID);
		assetMgr.LoadRequest(typeof(Texture2D), bundlePath, texName);
		StartCoroutine("LoadTexture", texName);
	}

	void StartResult() 
	{
		_composeEffect.StartResult(_charaResult.prev, _charaResult.now);
		
		// If the result has already finished, the ComposeResult state is skipped and the next
		// display starts at once.
		if ( _composeEffect.IsResultDone() ) {
			GoNextEffect();
		} else {
			_state = SeqState.ComposeResult;
			_counter = 0.0f;
		}
	}

	void StartCharaLvUp()
	{
		_composeEffect.gameObject.SetActive(false);

		if ( _panelCharaLvUp == null ) 
		{
			GameObject nullLvUp = NGUITools.AddChild( _nullCharaLvUp, Resources.Load("2D/Prefab/Common/Panel_LvUpChara") as GameObject );
			_panelCharaLvUp = nullLvUp.GetComponent<PanelLvUpChara>();
		}
		
		_panelCharaLvUp.SetLevelUpInfo(_charaResult);

		_state = SeqState.CharaLvUp;
		_counter = 0.0f;
		// Clearing the flag makes the next GoNextEffect move past the level-up display.
		_isCharaLvUp = false;
	}

	void StartWeaponLvUp()
	{
		_composeEffect.gameObject.SetActive(false);

		// Tells the weapon effect whether the level-up panel already existed from an earlier
		// display.
		bool isReuse = true;
		if ( _panelCharaLvUp == null ) 
		{
			GameObject nullLvUp = NGUITools.AddChild( _nullCharaLvUp, Resources.Load("2D/Prefab/Common/Panel_LvUpChara") as GameObject );
			_panelCharaLvUp = nullLvUp.GetComponent<PanelLvUpChara>();
			isReuse = false;
		}
		_panelCharaLvUp.HideInfoPanel();
		_panelCharaLvUp.SetCharaTex((Texture2D)_charaResult.charaTex);

		if ( _panelWeaponEffect == null ) 
		{
			GameObject nullWeaponUp = NGUITools.AddChild( _nullWeaponUp, Resources.Load("2D/Prefab/Compose/Null_WeaponUp") as GameObject );
			_panelWeaponEffect = nullWeaponUp.GetComponent<PanelWeaponEffect>();
		}
		_panelWeaponEffect.Initialize( _cam2d, _charaResult, isReuse );
		
		_state = SeqState.WeaponLvUp;
		_counter = 0.0f;
		_isWeaponChanged = false;
		_isWeaponUp = false;
	}

	// 武器強化失敗表示
	void StartWeaponFailInfo() {
		if ( _panelWeaponEffect != null ) {
			_panelWeaponEffect.HideModel(true);
		}

		// 表示
		GameObject nullWeaponFail = NGUITools.AddChild( _nullWeaponUp, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
		_commonDialog = nullWeaponFail.GetComponent<PanelCommonDialog>();
		_commonDialog.SetCommonDialog
		(
			(ret) => {
				// The callback can run after this component is destroyed, and Unity's overloaded
				// == then reports it as null.
				if( this == null ) {
					DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");
					return;
				}
				
				_commonDialog.Dismiss();
				_commonDialog = null;
				
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				ExitSequence();
				return;
			},
			PanelCommonDialog.TitleType.Texture,
			"com_gui_Caption_Fail",
			"武器の強化に失敗しました",
			true,
			false
		);
		_commonDialog.SetOKButtonTxt("OK");
		
		_state = SeqState.WeaopnLvUpFailed;
		_counter = 0.0f;
		_isWeaponUpFailed = false;
	}

	/// <summary>
	/// Picks the next display in a fixed priority: level-up, weapon, failure, then exit. Each Start
	/// method clears its own flag, so repeated calls walk down the chain. While weapon models are
	/// still loading, nothing changes: in CharaLvUp, Update calls this again each frame the panel
	/// reports done, and in Wait a later tap retries.
	/// </summary>
	void GoNextEffect()
	{
		SequenceManager.ShowTouchPlease(false);

		if ( _isCharaLvUp ) {
			StartCharaLvUp();
		} else if ( _isWeaponChanged || _isWeaponUp ) {
			if ( _isModelLoading == false ) {
				StartWeaponLvUp();
			}
		} else if ( _isWeaponUpFailed ) {
			StartWeaponFailInfo();
		} else {
			ExitSequence();
		}
	}

	void ExitSequence()
	{
		// Max is past Done, so Update and the tap handler do nothing from here on.
		_state = SeqState.Max;

		if ( _panelCharaLvUp != null ) {
			_panelCharaLvUp.enabled = false;
		}
		SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
		SequenceManager.ChangeSequence("Compose");
	}

	void ComposeResult_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if ( _state == SeqState.WaitLoad || _state >= SeqState.Done ) {
			return;
		}
		// Ignores taps in the first 0.5 seconds of each state, so one tap cannot skip two phases
		// at once.
		if ( _counter < _effectWaitTime ) {
			return;
		}

		switch( _state ) {
		case SeqState.CardEffect:
		{
			_composeEffect.StopEffect();
			StartResult();
			break;
		}
		case SeqState.ComposeResult:
		{
			_composeEffect.StopResult();
			SequenceManager.ShowTouchPlease(true);
			_state = SeqState.Wait;
			break;
		}
		case SeqState.WeaponLvUp:
		{
			_panelWeaponEffect.StopResult();
			SequenceManager.ShowTouchPlease(true);
			_state = SeqState.Wait;
			break;
		}

		case SeqState.Wait:
		{
			// Stops any sound effects still playing before the next display starts.
			SoundManager.GetSePlayer().StopAll();			
			GoNextEffect();
			break;
		}
		default:
			break;
		}
	}

	IEnumerator LoadTexture(string texName) {
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		
		Texture2D tex = null;
		// Polls once per frame, with no time limit, until the bundle returns the texture.
		while( tex == null ) {
			tex = bundleManager.GetObject(typeof(Texture2D), texName, null) as Texture2D;
			yield return null;
		}
		
		// セット
		if ( texName.Contains("card") ) {
			_composeEffect.SetCardTexture(tex);
			_isCardTexReady = true;
		} else {
			// Stored on the result for StartWeaponLvUp, which passes it to the level-up panel.
			_charaResult.charaTex = tex;
			_isCharaWholeReady = true;
		}

		yield return null;
	}

	IEnumerator CheckBundleLoadNum() {
		// 各武器モデルが終わるまで
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		// Starts at 1 so the loop polls at least once, then waits until GetLoadRequestNum reports
		// zero.
		int reqLoadNum = 1;
		while ( reqLoadNum > 0 ) {
			reqLoadNum = bundleManager.GetLoadRequestNum();
			yield return null;
		}

		_isModelLoading = false;

		yield return null;
	}
}
