/*
 * Drives the option scene's book. Start picks either the option panel or a scenario panel and
 * opens the book cover. Each frame, Update then steps _effectState (CoverOpen, BookOpen or
 * FlipPage, then PageFadeOut, then Done) by polling the PanelBook animation state. The static
 * _skipScenario and _clearedScenario are set before the scene loads and choose which scenario page
 * appears; each is reset to Max once used. Panels are loaded from Resources under
 * _nullBookContents only when first needed, and the one not shown is deactivated. Gestures,
 * Android back and Map let the user step back or leave to the Map sequence.
 */
using UnityEngine;

public class SeqOption : MonoBehaviour
{
	public Camera _uiCam;
	public Transform _uiRoot;
	public GameObject _nullBookContents;
	public PanelBook _panelBook;
	public UIButton _btnBack;
	public GameObject _btnMap;
	public GameObject[] _sideCover;
	public GameObject _root3D;

	private PanelOption _panelOption = null;
	private PanelScenario _panelScenario = null;
	/// <summary>
	/// Max in these enums means none: no content chosen, no effect running, no scenario selected or
	/// queued.
	/// </summary>
	private ContentsType _type = ContentsType.Max;
	
	enum EffectState
	{
		CoverOpen,
		BookOpen,
		PageFadeIn,
		FlipPage,
		PageFadeOut,
		Done,
		Max
	}
	
	/// <summary>
	/// Update's switch has no case for Max or Done, so the book is idle in either state.
	/// </summary>
	private EffectState _effectState = EffectState.Max;
	private bool _enableFlick;
	private Vector2 _flickDelta;
	/// <summary>
	/// A drag starting left of this world-space x may become a back flick; for example, a root
	/// scale of 0.0025 gives -80 * 0.0025 = -0.2.
	/// </summary>
	private float _flickBorderX;

	public enum ContentsType
	{
		Option,
		Scenario,
		Max
	}

	private PanelScenario.ScenarioType _selectedScenario = PanelScenario.ScenarioType.Max;
	/// <summary>
	/// These are static so they outlive a scene change: the static setters fill them before the
	/// Option sequence loads, and Start reads them.
	/// </summary>
	static private PanelScenario.ScenarioType _skipScenario = PanelScenario.ScenarioType.Max;
	static private PanelScenario.ScenarioType _clearedScenario = PanelScenario.ScenarioType.Max;

	//------------------------------------------------------------
	void Awake()
	{
		_panelOption = null;
		_panelScenario = null;
		_type = ContentsType.Max;
		_effectState = EffectState.Max;
		_flickBorderX = 0.0f;
		_flickDelta = Vector2.zero;
		_enableFlick = false;
	}

	// Use this for initialization
	void Start ()
	{
		// The menu music plays only when the scene is not opening to show a quest clear effect.
		if (_clearedScenario == PanelScenario.ScenarioType.Max) {
			SoundManager.GetBgmPlayer().Play("BGM_MENU");
		}

		SetSideCover(false);
		_nullBookContents.SetActive(false);
		
		_selectedScenario = PanelScenario.ScenarioType.Max;
		// On the clear-effect path the pages are dark, both navigation buttons are hidden, and the
		// content goes straight to the scenario.
		if (_clearedScenario != PanelScenario.ScenarioType.Max)
		{
			_panelBook.SetPageType(PanelBook.BookPageType.Dark);
			HideSequenceButtons(true);
			_type = ContentsType.Scenario;
		}
		else
		{
			_panelBook.SetPageType(PanelBook.BookPageType.White);
			HideSequenceButtons(false);
			HideBackButton(true);

			_flickBorderX = -80.0f * _uiRoot.localScale.x;

			// A queued skip opens the scenario page instead of the option page.
			if (_skipScenario != PanelScenario.ScenarioType.Max)
			{
				_type = ContentsType.Scenario;
			}
			else
			{
				_type = ContentsType.Option;
			}
		}

		RecWrapper rec = new RecWrapper();
		if( DataManager.record.isBindLobi == false ){
			rec.CheckBindLobi();
		}

		_panelBook.OpenBookCover();
		_effectState = EffectState.CoverOpen;
	}
	
	void OnEnable()
	{
		// Handlers are added on enable and removed on disable, so the static gesture events never
		// call into a disabled or destroyed instance.
		FingerGestures.OnFingerTap += SeqOption_OnFingerTap; 
		FingerGestures.OnFingerDragBegin += SeqOption_OnFingerDragBegin; 
		FingerGestures.OnFingerDragMove += SeqOption_OnFingerDragMove; 
	}

	void OnDisable()
	{
		FingerGestures.OnFingerTap -= SeqOption_OnFingerTap; 
		FingerGestures.OnFingerDragBegin -= SeqOption_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= SeqOption_OnFingerDragMove;
	}

	//------------------------------------------------------------
	void Update ()
	{
		// Android back acts like Map only when nothing is blocking, no transition or web/common
		// panel is up, the map button is shown, the book is idle and no option or scenario effect
		// is playing.
		if (SequenceManager.IsAndroidBack()
		 && SequenceManager.GetBlockFlag() == false
		 && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max
		 && GameObject.Find("Panel_Web") == null && GameObject.Find("Panel_Common") == null
		 && _btnMap.gameObject.activeSelf
		 && (_effectState == EffectState.Done || _effectState == EffectState.Max)
		 && (_panelOption == null || _panelOption.IsSomeEffect() == false))
		{
			bool someEffect = false;
			if (_panelScenario != null && _panelScenario.IsEffectPlaying()) {
				someEffect = true;
			}
			if (!someEffect) {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				Map(null);
				return;
			}
		}

		switch(_effectState)
		{
			case EffectState.CoverOpen:
				if (_panelBook.GetBookState() == PanelBook.BookAnimState.OpenLeftSide)
				{
					// Option content is created with its left pages hidden; scenario content waits
					// in FlipPage until the book reports fade and flip done, then SetScenarioPanel
					// runs.
					if (_type == ContentsType.Option)
					{
						SetOptionPanel();
						_effectState = EffectState.BookOpen;
					}
					else
						_effectState = EffectState.FlipPage;
				}
				break;
			case EffectState.BookOpen:
				if (_panelBook.GetBookState() == PanelBook.BookAnimState.BookOpen)
				{
					if (_type == ContentsType.Option) {
						_panelOption.HideLeftPages(false);
					} else {
						// A selected scenario just reveals its left pages; with none selected,
						// which is the clear-effect path, the clear effect starts instead.
						if (_selectedScenario != PanelScenario.ScenarioType.Max) {
							_panelScenario.HideLeftPages(false);
						} else {
							_panelScenario.StartClearEffect();
						}
					}

					_panelBook.StartPageFadeOut(0.3f, 0.0f, -1.0f);
					_effectState = EffectState.PageFadeOut;
				}
				break;
			case EffectState.FlipPage:
				PanelPageEffect.PageSide currentPageFlipSide = _panelBook.GetCurrentPageFlipSide();
				// Every branch of SetOptionPanel and SetScenarioPanel moves _effectState out of
				// FlipPage, so each runs once per flip.
				if (_panelBook.IsFadeDone(currentPageFlipSide) && _panelBook.IsFlipDone())
				{
					if (_type == ContentsType.Option)
						SetOptionPanel();
					else
						SetScenarioPanel();
				}
				break;
			case EffectState.PageFadeOut:
				// Done is reached only when both page sides have finished fading.
				if (_panelBook.IsFadeDone(PanelPageEffect.PageSide.LeftSide)
					&& _panelBook.IsFadeDone(PanelPageEffect.PageSide.RightSide))
				{
					_effectState = EffectState.Done;
				}
				break;
		}
	}

	public void HideSequenceButtons(bool hide)
	{
		_btnBack.cachedGameObject.SetActive(!hide);
		_btnMap.SetActive(!hide);
	}

	public void HideBackButton(bool hide)
	{
		_btnBack.cachedGameObject.SetActive(!hide);
	}

	public void EnableBackButton(bool enable)
	{
		_btnBack.isEnabled = enable;
	}

	public void SetSideCover(bool set) {
		for (int i = 0; i < _sideCover.Length; i++) {
			_sideCover[i].SetActive(set);
		}
	}

	/// <summary>
	/// Stores the quest id on the matching panel class and queues that scenario's clear effect.
	/// Side quests whose episode info is collabo go to the collabo story. Any other quest type
	/// leaves state unchanged.
	/// </summary>
	public static void SetQuestClearEffect(QuestType type, int targetQuestID)
	{
		switch(type)
		{
		case QuestType.Main:
			PanelMainStory._targetQuestID = targetQuestID;
			_clearedScenario = PanelScenario.ScenarioType.MainStory;
			break;
		case QuestType.Side:
			EpisodeInfo info = DataManager.episode.getSideStoryEpisodeInfo(targetQuestID);
			if (info != null && info.collabo) {
				PanelCollaboStory._targetQuestID = targetQuestID;
				_clearedScenario = PanelScenario.ScenarioType.CollaboStory;
			} else {
				PanelSideStory._targetQuestID = targetQuestID;
				_clearedScenario = PanelScenario.ScenarioType.SideStory;
			}
			break;
		case QuestType.Campaign:
			PanelCampaign._targetQuestID = targetQuestID;
			_clearedScenario = PanelScenario.ScenarioType.Campaign;
			break;
		}
	}

	/// <summary>
	/// Same routing as SetQuestClearEffect, plus Event mapping to Chronicle. Inside the Option
	/// scene the live object skips at once; otherwise the sequence change lets Start pick up
	/// _skipScenario.
	/// </summary>
	public static void ShowSelectedQuest(QuestType type, int targetQuestID)
	{
		switch(type)
		{
		case QuestType.Main:
			PanelMainStory._targetQuestID = targetQuestID;
			_skipScenario = PanelScenario.ScenarioType.MainStory;
			break;
		case QuestType.Side:
			EpisodeInfo info = DataManager.episode.getSideStoryEpisodeInfo(targetQuestID);
			if (info != null && info.collabo) {
				PanelCollaboStory._targetQuestID = targetQuestID;
				_skipScenario = PanelScenario.ScenarioType.CollaboStory;
			} else {
				PanelSideStory._targetQuestID = targetQuestID;
				_skipScenario = PanelScenario.ScenarioType.SideStory;
			}
			break;
		case QuestType.Campaign:
			PanelCampaign._targetQuestID = targetQuestID;
			_skipScenario = PanelScenario.ScenarioType.Campaign;
			break;
		case QuestType.Event:
			PanelChronicle._targetEventID = targetQuestID;
			_skipScenario = PanelScenario.ScenarioType.Chronicle;
			break;
		}

		if(Application.loadedLevelName == "Option")
		{
			GameObject obj = GameObject.Find("SeqOption");
			// SendMessage reaches the private SkipScenario by its name.
			obj.SendMessage("SkipScenario");
		}
		else
		{
			SequenceManager.ChangeSequence("Option");
		}
	}

	void SkipScenario()
	{
		if (_panelScenario == null)
		{
			_nullBookContents.SetActive(true);
			GameObject tmp = NGUITools.AddChild(_nullBookContents, Resources.Load("2D/Prefab/Scenario/PanelScenario") as GameObject);
			_panelScenario = tmp.GetComponent<PanelScenario>();
		}

		// Played progress is fetched only while the option panel does not report it ready. The
		// page is shown even if the request fails, but ready is marked only on OK.
		if (_panelOption != null && _panelOption.IsScenarioReady()) {
			SetSkipScenarioPage();
		} else {
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.getUserPlayedProgress((DP_RESULT res) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// The callback can arrive after the object is destroyed, when Unity's == null
				// becomes true; returning skips all work on it.
				if (this == null) {
					return;
				}
				SetSkipScenarioPage();
				if (_panelOption != null && res == DP_RESULT.OK) {
					_panelOption.SetScenarioReady();
				}
			});
		}
	}

	private void SetSkipScenarioPage()
	{
		if (_skipScenario == PanelScenario.ScenarioType.Chronicle) {
			// A chronicle skip with no cover results clears the target event id to -1.
			if (DataManager.cover.result == null || DataManager.cover.result.Length == 0) {
				PanelChronicle._targetEventID = -1;
			}
		}

		if (_panelOption != null) {
			_panelOption.gameObject.SetActive(false);
		}
		_selectedScenario = _skipScenario;
		_panelBook.SetPageType(PanelBook.BookPageType.White);
		_panelBook.StartPageFadeIn(0.2f, 0.3f, 0.0f);
		_panelBook.FlipPage(PanelPageEffect.PageSide.RightSide, PanelBook.BookPageType.White, 0.2f);
		_effectState = EffectState.FlipPage;
		_type = ContentsType.Scenario;
		// Clearing the queue makes the next SetScenarioPanel take its plain branch with
		// _selectedScenario.
		_skipScenario = PanelScenario.ScenarioType.Max;
	}

	private void SetOptionPanel()
	{
		if(_panelOption == null)
		{
			_nullBookContents.SetActive(true);
			GameObject tmp = NGUITools.AddChild(_nullBookContents, Resources.Load("2D/Prefab/Option/PanelOption") as GameObject);
			_panelOption = tmp.GetComponent<PanelOption>();
		}
		// Initialize runs every time the option page is shown, including when an existing panel is
		// reused.
		_panelOption.Initialize(this.gameObject);

		HideBackButton(true);
		if (_panelScenario != null) {
			_panelScenario.gameObject.SetActive(false);
		}

		// While the cover is opening it only hides the left pages, and Update moves on to
		// BookOpen. Otherwise this is a return from a scenario flip and fades straight out.
		if (_effectState == EffectState.CoverOpen)
		{
			_panelOption.HideLeftPages(true);
		}
		else
		{
			_panelBook.StartPageFadeOut(0.3f, 0.0f, 0.0f);
			_effectState = EffectState.PageFadeOut;
		}
	}
	
	private void SetScenarioPanel()
	{
		if (_panelScenario == null)
		{
			_nullBookContents.SetActive(true);
			GameObject tmp = NGUITools.AddChild(_nullBookContents, Resources.Load("2D/Prefab/Scenario/PanelScenario") as GameObject);
			_panelScenario = tmp.GetComponent<PanelScenario>();
		}
		if (_panelOption != null) {
			_panelOption.gameObject.SetActive(false);
		}
		
		// Three cases: a pending clear effect, a skip queued at Start, or a scenario the user
		// chose.
		if(_clearedScenario != PanelScenario.ScenarioType.Max)
		{
			_panelScenario.SetQuestClearEffect(_clearedScenario, this, _panelBook);
			// Reset at once so the clear effect plays only once.
			_clearedScenario = PanelScenario.ScenarioType.Max;
			_effectState = EffectState.BookOpen;
		}
		else if (_skipScenario != PanelScenario.ScenarioType.Max)
		{
			_selectedScenario = _skipScenario;
			SequenceManager.ShowProgressIcon(true);
			// The scenario page is built only after played progress arrives; the state waits at
			// Max until then so Update does not send the request again.
			_effectState = EffectState.Max;
			DataManager.accessor.getUserPlayedProgress((DP_RESULT res) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				_panelScenario.InitScenario(_uiCam, this, _panelBook, _selectedScenario, _root3D);
				_panelScenario.HideLeftPages(true);

				if (_skipScenario == PanelScenario.ScenarioType.Chronicle) {
					if (DataManager.cover.result == null || DataManager.cover.result.Length == 0) {
						PanelChronicle._targetEventID = -1;
					}
				}
				_skipScenario = PanelScenario.ScenarioType.Max;
				// Entering BookOpen makes Update reveal the left pages for _selectedScenario and
				// fade out.
				_effectState = EffectState.BookOpen;
			});
		}
		else
		{
			_panelScenario.InitScenario(_uiCam, this, _panelBook, _selectedScenario, _root3D);
			HideBackButton(false);
			_btnBack.isEnabled = true;

			_panelBook.StartPageFadeOut(0.3f, 0.0f, 0.0f);
			_effectState = EffectState.PageFadeOut;
		}
	}

	/// <summary>
	/// Flips the right page and enters FlipPage; Update then calls SetScenarioPanel, which takes
	/// its plain branch.
	/// </summary>
	private void SelectScenario(PanelScenario.ScenarioType type)
	{
		_selectedScenario = type;

		_panelBook.SetPageType(PanelBook.BookPageType.White);
		_panelBook.StartPageFadeIn(0.2f, 0.3f, 0.0f);
		_panelBook.FlipPage(PanelPageEffect.PageSide.RightSide, PanelBook.BookPageType.White, 0.2f);
		_effectState = EffectState.FlipPage;

		if(_panelScenario != null)
			_panelScenario.ResetPanels();
		_type = ContentsType.Scenario;
	}

	private void SeqOption_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// A tap matters only while the book is opening; it forces the book fully open.
		if(_effectState != EffectState.BookOpen)
			return;

		_panelBook.ForceOpenBook();
	}

	private void SeqOption_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// A flick can start only while the back button is shown.
		if (!_btnBack.cachedGameObject.activeSelf)
		{
			_enableFlick = false;
			return;
		}
		if (_uiCam.ScreenToWorldPoint(fingerPos).x < _flickBorderX) 
		{
			_enableFlick = true;
			_flickDelta = Vector2.zero;
		}
		else
		{
			_enableFlick = false;
		}
	}

	private void SeqOption_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (!_enableFlick || !_btnBack.isEnabled)
			return;
		
		_flickDelta += delta;
		// A flick fires once the summed drag is over 30 to the right and more horizontal than
		// vertical; for example, deltas (12,3), (12,2) and (10,1) sum to (34,6) and call Back.
		// Clearing _enableFlick keeps it to one Back per drag.
		if (_flickDelta.x > 30.0f && Mathf.Abs(_flickDelta.x) > Mathf.Abs(_flickDelta.y))
		{
			Back();
			_enableFlick = false;
			_flickDelta += delta;
		}
	}

	//------------------------------------------------------------
	private void Back()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		// For option content, Back only plays the sound.
		if(_type == ContentsType.Scenario)
		{
			if (_panelScenario != null)
			{
				// The back button stays disabled until SetScenarioPanel's plain branch enables it
				// again.
				EnableBackButton(false);
				if (_panelScenario.GetMenuType() == PanelScenarioBase.MenuType.SelectEpisode)
				{
					// From episode selection the page flips left to the option page, and the
					// FlipPage state then calls SetOptionPanel.
					_panelBook.FlipPage(PanelPageEffect.PageSide.LeftSide, PanelBook.BookPageType.White, 0.2f);
					_panelBook.StartPageFadeIn(0.2f, 0.0f, 0.3f);
					HideBackButton(true);
					_effectState = EffectState.FlipPage;
					_type = ContentsType.Option;
				}
				_panelScenario.Back();
			}
		}
	}
	//------------------------------------------------------------
	private void OnLeaveOption(bool playSE)
	{
		if (playSE) {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
		if (_panelScenario != null) {
			_panelScenario.ResetPanels();
		}
		SequenceManager.ChangeSequence("Map");
	}
	//------------------------------------------------------------
	private void Map(GameObject obj)
	{
		// Only a button press passes a non-null object and plays the sound here; Android back
		// plays its own before calling with null.
		bool playSE = (obj != null);
		if (playSE) {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}

		if (_panelOption != null) {
			if (_panelOption.IsOnDownload()) {
				// Leaving goes ahead when the download check reports false, but when the password
				// check reports true.
				_panelOption.CheckDownloadCancel((bool res) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					if (!res) {
						OnLeaveOption(false);
					}
				});
			} else if (_panelOption.IsSettingPassword()) {
				_panelOption.CheckIssueIDCancel((bool res) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) {
						return;
					}
					if (res) {
						OnLeaveOption(false);
					}
				});
			} else {
				OnLeaveOption(false);
			}
		} else {
			OnLeaveOption(false);
		}
	}

	//------------------------------------------------------------
	public static void ClearStaticValues()
	{
		_skipScenario = PanelScenario.ScenarioType.Max;
		_clearedScenario = PanelScenario.ScenarioType.Max;
		PanelCampaign._targetQuestID = -1;
		PanelChronicle._targetEventID = -1;
		PanelMainStory._targetQuestID = -1;
	}
}
