/*
 * Runs a lottery and exchange screen as a small state machine over a server-hosted web view.
 * Static mode setters, called before the scene starts, choose which server page the view opens.
 * Start then picks a tutorial drama, a one-time event or the lottery panel, and Update advances
 * the current state each frame. Pages in the web view call back through the WebView* methods.
 * These strip a text parameter and confirm through CheckWebRequest, then ExecWebRequest asks the
 * server to run the request, and Execute fades out before Update switches to the Reward sequence.
 * Background textures crossfade per world while a tween slides the fortune teller, and
 * _currentState gates most entry points.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeqLottery : MonoBehaviour {
    // ----------------------------------------
    // 定数
    private const string SE_TOUCH = "SE_TOUCH";
    private const string SE_FIX = "SE_FIX";

    /// <summary>
    /// The -1 ids mean no area or place is selected: GetBarID then returns 0, and DisplayWebView
    /// leaves the area and place query off the gacha URL.
    /// </summary>
    private const int INVALID_AREAID = -1;
    private const int INVALID_PLACEID = -1;

	/// <summary>
	/// These values only serve as tags compared by equality in RefreshUpperMenu and DisplayWebView;
	/// no arithmetic is done with them.
	/// </summary>
	private const int WEBVIEW_TOP   = 0;	// クエスト情報、確認
	private const int WEBVIEW_POINT = -2;	// 征服ポイント
	private const int WEBVIEW_RING   = -1;	// 指輪ガチャ、確認
	private const int WEBVIEW_BAR	 =  1;	// 報酬情報、単発確認、11連確認(ｽﾄｰﾝ使用)

    /// <summary>
    /// Index into _BgTexArr, used when the area is unknown and when returning to the top pages.
    /// </summary>
    private const int BGID_COMMON = 0;
    /// <summary>
    /// ChangeBgImpl gives the current background the larger z and every other background the
    /// smaller one.
    /// </summary>
    private const float BGBACK_Z = 3f;
    private const float BGFRONT_Z = 2f;
    /// <summary>
    /// Seconds, assigned to the TweenColor duration of the incoming background in ChangeBG.
    /// </summary>
    private const float BGCROSSFADE_TIME = 0.5f;

    /// <summary>
    /// AreaPlace only matters when the gacha URL is built, where it allows the area and place query
    /// to be appended.
    /// </summary>
    private enum ExecMode {
        Global,
        AreaPlace,
    }

    /// <summary>
    /// Picks the state query on the token URL in DisplayWebView: RingItem gives item, RingGacha
    /// gives gacha, and any other value gives chara.
    /// </summary>
    public enum RingMode {
        RingTop,
        RingItem,
        RingGacha,
        Max,
    }

    // ----------------------------------------
    private enum SeqState
    {
        /// <summary>
        /// Values of _currentState; Idle is the state that button handlers accept, and the web view
        /// callbacks also accept TutorialLot.
        /// </summary>
        None,
        PreEvent,
        WaitTransition,
        Idle,
        StoneStore,
        GachaCheck,
        Effect,
        Tutorial,
        TutorialLot,
        FirstDesc,
        SelectBar,
        WaitLoadHtml,
        End,
        Max,
    }

    /// <summary>
    /// Chooses the dialog title and button labels in CheckWebRequest and which flags reach
    /// ExecWebRequest; Purchase opens the store instead of calling the server.
    /// </summary>
    private enum WebRequestType
    {
        Gacha,
        Purchase,
        TokenCard,
        TokenItem,
        SbjTokenCard,
        SbjTokenItem,
		Other,
        Max,
    }

    // NGUI側から取得
    // ----------------------------------------
    public GameObject _panelLottery;
    public PanelLotteryEvent _panelEvent;
    public GameObject _nullTutorial;

    public GameObject _shopButton;
    public GameObject _reloadButton;
    public UIButton _backBtn;
    public UIButton _selectBarBtn;
    public UIButton _ringBtn;
    public UIButton _gachaTopBtn;
    public UIButton _reloadBtn;

    public Camera _uiCamera;
    public Transform _nullWebTopLeft;
    public Transform _nullWebBottomRight;

    // ガチャ情報表示用
    public UILabel[] _cardNumTxt;
    public UILabel[] _arcanaPt;
    public UILabel[] _soulStone;
    public UILabel[] _fortuneRing;
    public UILabel[] _labelGachaCoin;

    public TweenPosition _fortuneTeller;
    public FadeObject _fader;

    public UITexture _townBgTex;            // QuestMapでの _BgTexArr[0] の写し ロード完了待ちに使う
    /// <summary>
    /// Indexed by background id, so it needs an entry for every id GetBgIdFromArea can return (0, 1
    /// and 2 when the area data is valid).
    /// </summary>
    public UITexture[] _BgTexArr;
    public PanelSelectBar _panelSelectBar;

    // ----------------------------------------
    private string _lotteryURL;
    /// <summary>
    /// When true, DisplayWebView(true) reloads an existing view instead of only showing it; it is
    /// set again after a purchase and after an item exchange so the page reflects new counts.
    /// </summary>
    private bool _firstOpenWebView;
    private PanelCommonDialog _commonDialog;
    /// <summary>
    /// Frames left before Update re-enables the reload button; it counts down once per frame.
    /// </summary>
    private int _reloadCount;

    /// <summary>
    /// Static so the mode chosen before the scene loads survives into this instance. Each Impl
    /// setter writes all five fields. If no setter has run, the fields keep their defaults of 0,
    /// Global and RingTop, and area 0 is not treated as invalid.
    /// </summary>
    private static int _webViewType;
    private static ExecMode _execMode;
    private static int _areaID;
    private static int _placeID;
    private static RingMode _ringMode;

    private readonly Color _bgColNormal = new Color( 1f, 1f, 1f, 1.0f );
    /// <summary>
    /// Set when ChangeBG targets the background already shown; Update then waits for the forward
    /// fortune teller tween to stop and plays it backward, because no crossfade runs in that case.
    /// </summary>
    private bool _MoveFortuneTellerWithoutBgCrossfade;

    /// <summary>
    /// Counts cached by UpdateInfo; OnShopClose compares the soul stone count before and after
    /// refreshing to decide whether to reload the page.
    /// </summary>
    int _numSoulStone = 0;
    int _numArcanaPoint = 0;

    PanelCoinShop _coinShop;
    PanelTutorialDialog _panelTutorial;
    GameObject _panelTutorialGacha;
    /// <summary>
    /// True while the tutorial panel is still loading textures; the Tutorial state starts the drama
    /// only after it clears.
    /// </summary>
    bool _waitLoad;
    int _curBgId;
    SeqState _currentState;

    /// <summary>
    /// Hiding the view only drops this reference. DisplayWebView(true) gets the same object back
    /// through FindWebViewInstance, because DontDestroyOnLoad keeps it alive.
    /// </summary>
    GameObject _webViewObject;

    // QuestMapSequenceからのみ呼ぶこと
    // ==================================================
    // globalモードで指定する（ランキングから遷移時などに使用）
    public static void SetGlobalMode()
    {
        SetGlobalModeImpl();
    }

    // areaPlaceモードで指定する（地図から遷移時などに使用）
    public static void SetAreaPlaceMode( int areaID, int placeID )
    {
        SetAreaPlaceModeImpl(areaID, placeID);
    }

    // 指輪交換の場合にモードを指定する
    public static void SetRingMode()
    {
        SetRingModeImpl( RingMode.RingTop );
    }

    public static void SetRingMode( RingMode mode )
    {
        SetRingModeImpl(mode);
    }

    // 征圧ショップの場合にモードを指定
    public static void SetConquestShopMode()
    {
        SetConquestShopModeImpl();
    }

    // モードを設定したとき同じく設定されるパラメータ ==================================================
    private static void SetGlobalModeImpl()
    {
        // Resets area and place to invalid, so the gacha URL built later carries no query.
        _webViewType = WEBVIEW_TOP;
        _execMode = ExecMode.Global;
        _placeID = INVALID_PLACEID;
        _areaID = INVALID_AREAID;
        _ringMode = RingMode.RingTop;
    }

    private static void SetAreaPlaceModeImpl( int areaID, int placeID )
    {
        // WEBVIEW_BAR leaves all three upper menu buttons enabled, and the stored ids let
        // DisplayWebView add the area and place query.
        _webViewType = WEBVIEW_BAR;
        _execMode = ExecMode.AreaPlace;
        _placeID = placeID;
        _areaID = areaID;
        _ringMode = RingMode.RingTop;
    }

    private static void SetRingModeImpl( RingMode mode )
    {
        // The ring pages use Global execution with invalid ids, so the only page choice left is
        // _ringMode.
        _webViewType = WEBVIEW_RING;
        _execMode = ExecMode.Global;
        _placeID = INVALID_PLACEID;
        _areaID = INVALID_AREAID;
        _ringMode = mode;
    }

    private static void SetConquestShopModeImpl()
    {
        // Conquest point page; like WEBVIEW_BAR, it disables no upper menu button in
        // RefreshUpperMenu.
        _webViewType = WEBVIEW_POINT;
        _execMode = ExecMode.Global;
        _placeID = INVALID_PLACEID;
        _areaID = INVALID_AREAID;
        _ringMode = RingMode.RingTop;
    }

    // ==================================================
    // Use this for initialization
    void Awake()
    {
        // Awake runs before Start, so the shop button is hidden here when purchase is off; Start
        // hides it again during the tutorial.
        if( !DataManager.gameinfo.settings.purchase )
        {
            _shopButton.SetActive( false );
        }

        _firstOpenWebView = true;
    }

    void Start()
    {
        SoundManager.GetBgmPlayer().Play( "BGM_MENU" );
        _waitLoad = false;
        _commonDialog = null;
        _reloadCount = 0;

        // In the tutorial, every navigation control is hidden or disabled, so the drama can only
        // move forward.
        if ( SequenceManager.IsTutorial() )
        {
            InitTutorial();
            _shopButton.SetActive( false );
            _reloadButton.SetActive( false );
            _backBtn.isEnabled = false;
            _backBtn.UpdateColor( false, true );
            _gachaTopBtn.gameObject.SetActive( false );
            _ringBtn.gameObject.SetActive( false );
            _selectBarBtn.gameObject.SetActive( false );

        }else
        {
            _panelTutorial = null;

            // エリア場所によってイベントを分岐
            int type = 1;
            int barID = GetBarID(_areaID, _placeID);
            if ( SequenceManager.GetLastSequenceName() == "Map" )
            {
                type = PlayerPrefs.GetInt("FirstTimeGachaFlg_" + barID);
            }

		    // 占い師イベント
            if ( type == 0 )
            {
                PlayerPrefs.SetInt("FirstTimeGachaFlg_" + barID, 1);

                InitEvent();
            }else
            {
                // Passing true hides the web view and waits in WaitTransition until the scene
                // transition finishes.
                InitLottery(true);
            }
        }

        _coinShop = null;

        // Runs after the branches above, and uses the static area id chosen by the mode setters.
        InitBgTexture();
    }

    // Update is called once per frame
    private void Update()
    {
        switch( _currentState )
        {
        // When the event ends, InitLottery without waiting shows the web view at once, and the
        // fortune teller tween plays forward.
        case SeqState.PreEvent:
            if ( _panelEvent.IsEventEnd() )
            {
                // 看板表示に変更
                InitLottery();
                _fortuneTeller.Play(true);
            }
            break;

        case SeqState.WaitTransition:
            // TransitionState.Max is the value treated here as the transition having finished.
            if ( SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max )
            {
                // 見えるようになる
                DisplayWebView(true);
            }
            break;

        case SeqState.Idle:
            // Android back is honoured only in Idle, so it cannot leave the screen during a
            // dialog, load or transition.
            if ( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() )
            {
                Back();
            }
            break;

        case SeqState.WaitLoadHtml:
            // WaitLoadHtml ends only when the WebViewer reports _finishLoad; with no view or no
            // WebViewer, the state stays as it is.
            if ( _webViewObject != null )
            {
                WebViewer webViewer = _webViewObject.GetComponent<WebViewer>();
                if ( webViewer != null )
                {
                    if ( webViewer._finishLoad )
                    {
                        _currentState = SeqState.Idle;
                    }
                }
            }
            break;

        case SeqState.Effect:
            // Execute activates the fader. Once its fade completes, the sequence changes, and End
            // stops this branch from running twice.
            if ( _fader.gameObject.activeSelf )
            {
                // 看板が切り替わりフェードアウト完了したらシーケンスお切り替え
                if ( _fader.isDone() )
                {
                    /* チュートリアル終了処理 */
                    if ( SequenceManager.IsTutorial() )
                    {
                        TutorialManager.NextChapter();
                    }

                    SoundManager.GetBgmPlayer().FadeOut( 0.5f );

                    SequenceManager.ChangeSequence("Reward", TransitionType.Fade);
                    _currentState = SeqState.End;
                }
            }
            break;

        case SeqState.Tutorial:
            // The drama starts only after the tutorial panel reports its textures ready; until
            // then this branch polls every frame.
            if ( _waitLoad )
            {
                // NGUI側で読み込み中
                if ( _panelTutorial.IsTextureReady() )
                {
                    // ロード終了を受けてイベント開始依頼
                    _waitLoad = false;
                    _panelTutorial.StartEvent(this.gameObject);
                }
            }else
            {
                // チュートリアル終了判定系
                if ( _panelTutorial.IsEnd() )
                {
                    // Only the FortuneTellerComment step leaves the scene's drama. State Max then
                    // matches no case, so Update does nothing further with the tutorial.
                    TutorialManager.TutorialStep step = TutorialManager.GetCurrentTutorialStep();
                    if ( step == TutorialManager.TutorialStep.FortuneTellerComment )
                    {
                        /* ここで占い師さんの登場シーンが終了するため抜ける。
                         * ガチャに関するチュートリアルが終えられるのは(1)ガチャの完了
                         * (2)ガチャをしない、を明示的に選んだ場合のみとなる。*/
                        _currentState = SeqState.Max;
                        TutorialManager.NextTutorialSequence(true);

                    }else
                    {
                        // チュートリアルは先に進める
                        TutorialManager.NextChapter();

                        // 会話レイヤーを非表示にする
                        _panelTutorial.HidePanel( true );
                    }
                }
            }
            break;

        case SeqState.TutorialLot:
        default:
            break;
        }

        // ガチャ予定地からくる占い師の飛び込みと、背景側のクロスフェードが完了したら占い師を移動させ始める
        if ((_MoveFortuneTellerWithoutBgCrossfade == true)
         &&  (_fortuneTeller.enabled == false)) {
            // A disabled tween has stopped; the backward play happens only after a forward run,
            // and clearing the flag first keeps it from repeating.
            if (_fortuneTeller.direction == AnimationOrTween.Direction.Forward) {
                _MoveFortuneTellerWithoutBgCrossfade = false;
                _fortuneTeller.Play( false );
            }
        }

        // ガチャ再読み込みのディレイ処理
        if ( _reloadCount > 0 )
        {
            // OnClickReload sets 30, so the reload button stays disabled for about 30 frames after
            // each press.
            --_reloadCount;

        }else
        {
            _reloadBtn.isEnabled = true;
        }
    }

    // ----------------------------------------
    void OnDestroy()
    {
        // Runs as the screen is torn down, freeing assets no longer referenced and forcing a
        // garbage collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    // エリアの場所からバーIDを取得
    private int GetBarID(int areaID, int placeID)
    {
        // 0 is returned for invalid ids and for failed lookups alike, so 0 serves as the fallback
        // key in PlayerPrefs and as the event id.
        if (areaID == INVALID_AREAID || placeID == INVALID_PLACEID)
        {
            return 0;
        }

        // エリア情報配列から対象を取得
        daAreaInfo area = DataManager.map.getAreaInfo(areaID);
        if (area == null)
        {
            return 0;
        }

        // 場所IDから対象のバー情報を取得
        daPlaceInfo place = area.getPlace(placeID);
        if (place == null)
        {
            return 0;
        }

        return place.gacha;
    }

    // 上部メニューの更新
    private void RefreshUpperMenu(int curWebViewType)
    {
        // Enables all three buttons and then disables the one for the page shown; WEBVIEW_BAR and
        // WEBVIEW_POINT disable none, and the bar select button is never disabled here.
        _selectBarBtn.isEnabled = true;
        _ringBtn.isEnabled = true;
        _gachaTopBtn.isEnabled = true;
        if(curWebViewType == WEBVIEW_TOP)
        {
            _gachaTopBtn.isEnabled = false;
        }else if(curWebViewType == WEBVIEW_RING)
        {
            _ringBtn.isEnabled = false;
        }
    }

    // WebViewの表示切り替え
    private void DisplayWebView(bool enable)
    {
        if(enable == true)
        {
            // Reuses a view that survived from before, so the server page is not created twice.
            _webViewObject = WebViewer.FindWebViewInstance(this.gameObject, false);
            if ( _webViewObject != null )
            {
                _webViewObject.SendMessage("SetVisibility", true, SendMessageOptions.DontRequireReceiver);

                // 1回目のロードは直に呼ばれるので
                if ( _firstOpenWebView )
                {
				    // ReloadWeb also moves the state to WaitLoadHtml, so input waits for the fresh
				    // load.
				    ReloadWeb();

                }else
                {
                    // リロード終了待ち、とならないように
                    _currentState = SeqState.Idle;
                }
            }else
            {

    		    // WebViewを新規作成する
        	    Vector3 p1 = _uiCamera.WorldToScreenPoint(_nullWebTopLeft.position);
		        // Screen-space corners of the two anchor transforms, which set the view's
		        // rectangle.
		        Vector3 p2 = _uiCamera.WorldToScreenPoint(_nullWebBottomRight.position);

                // The URL is rebuilt from the server host every time a view is created, by the
                // same page choice as the mode fields.
                _lotteryURL = string.Empty;

                // チュートリアル中の場合
                if ( SequenceManager.IsTutorial() )
                {
                    _lotteryURL = DataManager.accessor.provider.ServerHost;
                    _lotteryURL += "/web/gacha/tutorial";

		        }else if(_webViewType == WEBVIEW_RING)
                {
                    // 指輪ガチャの場合
			        string relURL = "/web/token";

			        // The state query follows _ringMode, e.g. RingItem gives
			        // "/web/token?state=item".
			        if(_ringMode == RingMode.RingItem){
				        relURL += "?state=item";
			        }else if(_ringMode == RingMode.RingGacha){
				        relURL += "?state=gacha";
			        }else{
				        relURL += "?state=chara";
			        }

			        _lotteryURL = DataManager.accessor.provider.ServerHost;
                    _lotteryURL += relURL;

		        }else if(_webViewType == WEBVIEW_POINT)
                {
                    // 征服ポイントの場合
			        string relURL = "/web/sbjtoken";

			        _lotteryURL = DataManager.accessor.provider.ServerHost;
                    _lotteryURL += relURL;

		        }else
                {
                    _lotteryURL = DataManager.accessor.provider.ServerHost;

                    // バー場所の場合
			        _lotteryURL += "/web/gacha";
			        // The query is added only in AreaPlace mode with both ids valid, e.g. area 5
			        // and place 2 give "/web/gacha?area=5&place=2".
			        if(_execMode == ExecMode.AreaPlace && _areaID != INVALID_AREAID && _placeID != INVALID_PLACEID){
				        _lotteryURL += "?area=" + _areaID + "&place=" + _placeID;
			        }
                }

                // Screen coordinates count y from the bottom, while the rect counts from the top.
                // With a screen height of 960, a top-left y of 800 and a bottom-right y of 100,
                // the rect gets y = 160 and height = 700.
                float side = Screen.height;
                _webViewObject = WebViewer.CreateWebViewInstance( new Rect( p1.x, side - p1.y, p2.x - p1.x, p1.y - p2.y), _lotteryURL, this.gameObject );
                // The view outlives scene changes, which is why Back destroys it explicitly while
                // other paths only hide it.
                DontDestroyOnLoad(_webViewObject);
                // A newly created view loads its URL at once, so the state waits for that load
                // before accepting input.
                _currentState = SeqState.WaitLoadHtml;
            }

            // 1回は表示された
            _firstOpenWebView = false;
        }else
        {
            // Only the reference is dropped; the object stays alive and can be found again later.
            if ( _webViewObject != null )
            {
                _webViewObject.SendMessage("SetVisibility", false, SendMessageOptions.DontRequireReceiver);
                _webViewObject = null;
            }
        }
    }

    private void DestroyWebView()
    {
        // Needed because DontDestroyOnLoad would otherwise keep the view after leaving the scene.
        Destroy(_webViewObject);
        _webViewObject = null;
    }

    private void InitLottery()
    {
        InitLottery(false);
    }

    private void InitLottery( bool waitTransition )
    {
        // While the store is open nothing is rebuilt, which is why OnShopClose sets Idle before
        // calling this.
        if( _currentState == SeqState.StoneStore )
        {
            return;
        }

        _panelLottery.SetActive(true);
        _panelEvent.gameObject.SetActive(false);

        // ガチャの場合
        if(SequenceManager.IsTutorial() == false)
        {
            // With no area selected, world 1 is passed to the bar selector.
            int worldId = 1;
            if(_areaID != INVALID_AREAID)
            {
                daAreaInfo areaInfo = DataManager.map.getAreaInfo(_areaID);
                worldId = areaInfo.worldId;
            }

            // バー選択
            _panelSelectBar.Init( this.gameObject, worldId, _areaID, _placeID );
            _panelSelectBar.Close();

            RefreshUpperMenu(_webViewType);

            // 登場前はなし
            if ( waitTransition )
            {
                DisplayWebView(false);
                _currentState = SeqState.WaitTransition;

            }else
            {
                DisplayWebView(true);
            }

       }else
        {
            // チュートリアル中の場合
            // 引くガチャの場合
            if ( _panelTutorialGacha == null )
            {
                // The tutorial gacha panel is created once and later only reactivated; its button
                // sends OnClickTutorialGacha to this object.
                _panelTutorialGacha = NGUITools.AddChild(_panelLottery, Resources.Load("2D/Prefab/Lottery/Null_tut_gacha") as GameObject);

                UIButtonMessage buttonMessage = _panelTutorialGacha.GetComponentInChildren<UIButtonMessage>();
		        buttonMessage.target = this.gameObject;
                buttonMessage.functionName = "OnClickTutorialGacha";
		    }else
            {
                _panelTutorialGacha.SetActive(true);
            }
            // Touch blocking is lifted so the tutorial gacha button can be pressed, and
            // TutorialLot lets the web view callbacks through.
            _panelTutorial.EnableTouchBlock(false);
            _currentState = SeqState.TutorialLot;
		}

        // Runs on every path, so the labels reflect the player's current counts after returning
        // from a dialog or the store.
        UpdateInfo();
	}

	private void InitStoneStore()
    {
        // The web view is hidden while the store is open; the store is created once and reused.
        _panelLottery.SetActive(true);
        _panelEvent.gameObject.SetActive(false);
        DisplayWebView(false);

        if ( _coinShop == null )
        {
            GameObject work = NGUITools.AddChild(_panelLottery, Resources.Load("2D/Prefab/Shop/Null_CoinShop") as GameObject );
            work.name = "Null_CoinShop";

            _coinShop = work.GetComponent<PanelCoinShop>();
        }
        // The close callback is registered on each open, so closing always returns through
        // OnShopClose.
        _coinShop.setCloseCallback(this.gameObject, "OnShopClose");
        _coinShop.BringIn();

		_currentState = SeqState.StoneStore;
    }

    private void InitEvent()
    {
        _panelLottery.SetActive(false);
        _panelEvent.gameObject.SetActive(true);

        // バーコンがあるとズレるので一旦しまう
        _panelSelectBar.Close();

        // 占い師さんの飛び込み演出を入りと出にするため座標を設定
        Vector3 dest = _fortuneTeller.cachedTransform.localPosition;
        Vector3 from = dest;
        from.x = 0f;
        _fortuneTeller.from = from;
        _fortuneTeller.to = dest;

        //  内部変数にのみ代入し、座標は移す
        _fortuneTeller.cachedTransform.localPosition = from;

	    int barID = GetBarID(_areaID, _placeID);

        // GetBarID gives 0 when no valid bar is selected, and that value is passed to the event.
        _panelEvent.StartEvent(barID);

        _currentState = SeqState.PreEvent;
    }

    private void InitTutorial()
    {
        // The chapter number is passed to LoadDramaData as a string along with the drama text.
        int chapterNo = TutorialManager.GetCurrentChapterNo();

        // ドラマ部分
	    GameObject work = NGUITools.AddChild( _nullTutorial, Resources.Load("2D/Prefab/Tutorial/Panel_Tutorial") as GameObject );
	    _panelTutorial = work.GetComponent<PanelTutorialDialog>();
	    _panelTutorial.EnableTouchBlock(true);
        _panelLottery.SetActive(false);	    // ガチャ
        _panelEvent.gameObject.SetActive(false);
        _fortuneTeller.cachedGameObject.SetActive(false);   // 初期状態で休眠
        _panelSelectBar.Close();

        TextAsset ta = Resources.Load("Data/Drama/main0-Cv01") as TextAsset;
	    _panelTutorial.LoadDramaData( ta.text, chapterNo.ToString() );

        // 以下非同期動作でロード開始のみ
        _waitLoad = true;
        // Update's Tutorial case picks up from here by polling IsTextureReady.
        _currentState = SeqState.Tutorial;
    }

    private void UpdateInfo()
    {
        PlayerInfo player = DataManager.user.player;

        // カード枚数
        foreach( UILabel label in _cardNumTxt )
        {
            // {0,3} right-aligns to width 3: 45 cards with a maximum of 200 read " 45/200枚".
            label.text = string.Format("{0,3}/{1,3}枚",player.card.Length, player.cardMax);
        }

        // アルカナポイント
        _numArcanaPoint = player.gachaPt;
        foreach( UILabel label in _arcanaPt )
        {
            // "#,0" groups thousands, so 12345 reads "12,345".
            label.text = _numArcanaPoint.ToString("#,0");
        }

        // ソウルストーン数
        _numSoulStone = player.soulStone;
        foreach( UILabel label in _soulStone )
        {
            label.text = _numSoulStone.ToString("#,0") + " 個";
        }

        // 運命の指輪
        int num = player.GetItemNum( ItemCode.RING_01 );
        foreach( UILabel label in _fortuneRing )
        {
            label.text = num.ToString("#,0") + " 個";
        }

        // コイン片
        num = player.GetItemNum( ItemCode.STONE_PIECE );
        // Every label bound to the gacha coin item gets the same formatted count.
        for (int nCounter = 0; nCounter < _labelGachaCoin.Length; ++nCounter)
        {
            _labelGachaCoin[nCounter].text = num.ToString("#,0");
        }
    }

    /* [背景]切り替え [関連] GachaList */

    // 内部背景切り替え
    private void InitBgTexture(){
        // _curBgId must be set before ChangeBgImpl, because ChangeBgImpl picks the visible texture
        // by _curBgId.
        _curBgId = GetBgIdFromArea(_areaID);
        ChangeBgImpl(_curBgId);
    }

    // ------------------------------------------------------------
    private void SetPointerIcon(string keyword)
    {
        // Hides the drama panel, places its pointer at a fixed position and then builds the
        // lottery panel.
        _panelTutorial.HidePanel();

	    Vector2 pointer_pos = new Vector2(-277f, -18f);
	    _panelTutorial.SetPointer(pointer_pos, false);
        InitLottery();
    }

    private void OnClickTutorialGacha()
	{
		// The message is percent-encoded here and decoded again in WebViewGacha, which strips the
		// text pair; tutorial=1 stays in the forwarded parameters.
		string text = System.Uri.EscapeUriString( "ノーマルガチャを引きますか？" );
		string param = "tutorial=1&text=" + text;
		WebViewGacha(param);
	}


    // ボタンイベント
    // ----------------------------------------
    private void Back()
    {
        // Moving to End first stops Update from taking another back press while the sequence
        // changes.
        _currentState = SeqState.End;
        SoundManager.GetSePlayer().PlaySE(SE_FIX);

        // The view is destroyed rather than hidden because DontDestroyOnLoad would carry it into
        // the Map scene.
        DestroyWebView();

        string nextSeq = "Map";

        // 戻るのでフェードなし
        SequenceManager.ChangeSequence(nextSeq);
    }

    private void OnClickReload()
    {
        SoundManager.GetSePlayer().PlaySE( SE_TOUCH );
        _reloadBtn.isEnabled = false;
        // Update counts this down once per frame and re-enables the button at 0.
        _reloadCount = 30;

		// ダイアログが出ている場合は消す
		if ( _commonDialog != null ) {
			// Reloading would leave an open confirmation dialog stale, so it is dismissed and its
			// reference cleared for CreateCommonDialog.
			_commonDialog.Dismiss();
			_commonDialog = null;
		}

        ReloadWeb();
	}

    private void ReloadWeb()
    {
		if ( _webViewObject != null ) {
			// The _finishLoad flag is reset so WaitLoadHtml waits for the new load; otherwise the
			// flag left true by the previous load would end the wait at once.
			_webViewObject.SendMessage("Reload", SendMessageOptions.DontRequireReceiver);
            _currentState = SeqState.WaitLoadHtml;
            WebViewer webViewer = _webViewObject.GetComponent<WebViewer>();
            if ( webViewer != null )
            {
                webViewer._finishLoad = false;
            }
		}else
        {
            // With no view held, DisplayWebView finds or creates one.
            DisplayWebView(true);
        }
    }

    // ストア起動
    private void Shop()
    {
        // The store opens only from Idle, so it cannot stack on a dialog or a pending load.
        if ( _currentState != SeqState.Idle )
        {
            return;
        }

		InitStoneStore();
		SoundManager.GetSePlayer().PlaySE( SE_TOUCH );
	}

	private void OnShopClose()
    {
        // Idle must be set first, or InitLottery would return early on the StoneStore guard.
        _currentState = SeqState.Idle;
        // InitLottery refreshes _numSoulStone through UpdateInfo; if 100 stones become 150 after a
        // purchase, the page is reloaded.
        int tmp = _numSoulStone;

        InitLottery();

        // ソウルストーン数が変わっていた場合は再読込する
        if ( tmp != _numSoulStone ) {
            // InitLottery has already re-shown the view, so ReloadWeb reloads that existing view.
            _firstOpenWebView = true;
            ReloadWeb();
        }
    }

    /* ------[WebView関係]------ */

    // WebView接続処理
    // ----------------------------------------
    private void ProcViewerLoadURL(string relURL)
    {
	    // Does nothing without a view. Otherwise it loads host plus path and resets _finishLoad so
	    // WaitLoadHtml waits for this page.
	    if(_webViewObject != null){
		    _lotteryURL = DataManager.accessor.provider.ServerHost;
            _lotteryURL += relURL;
		    WebViewObject webObj = _webViewObject.GetComponent<WebViewObject>();
		    webObj.LoadURL(_lotteryURL);
            _currentState = SeqState.WaitLoadHtml;
            WebViewer webViewer = _webViewObject.GetComponent<WebViewer>();
            if ( webViewer != null )
            {
                webViewer._finishLoad = false;
            }
	    }
    }

    private void ProcViewerSetVisibility(bool b)
    {
	    // Shows or hides the view without changing the held reference or the state.
	    if(_webViewObject != null){
		    _webViewObject.SendMessage("SetVisibility", b, SendMessageOptions.DontRequireReceiver);
	    }
    }

    // WebLotteryと同じチェック
    private bool IsAcceptOnClick()
    {
        // Both a held view and the Idle state are required, since the handlers below load pages
        // through that view.
        if ( _currentState != SeqState.Idle )
        {
            return false;
        }

        if( _webViewObject == null )
        {
            return false;
        }

        return true;
    }

    // ----------------------------------------
    // バー選択を開く
    private void OnClickSelectBar()
    {
        if( IsAcceptOnClick() == false )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE(SE_TOUCH);

        // バーの選択肢を表示するパネルの表示＆初期化処理が終わってない場合は処理を行わない
        if ( !_panelSelectBar._IsInitEnd )
        {
            return;
        }

        // SelectBar blocks the other handlers until OnClickBack or OnClickBar returns to Idle or a
        // load.
        _currentState = SeqState.SelectBar;
        _panelSelectBar.Open();

        ProcViewerSetVisibility(false);
    }

    // インゲーム「指輪交換所」
    private void OnClickRing()
    {
        if( IsAcceptOnClick() == false )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE(SE_FIX);

        // 指輪交換所の場合
        RingMode mode = RingMode.RingTop;
        // Resets the static mode so a later page build opens the ring top rather than a bar page.
        SetRingModeImpl(mode);

        _panelSelectBar.DisableBarCursor();
        RefreshUpperMenu(WEBVIEW_RING);
        ChangeBGToTop();      // 背景を戻す

        PlayerInfo player = DataManager.user.player;
        // On the first visit a description is shown and then the token page loads; after the flag
        // is set, the page loads directly.
        if ( !player.CheckClientFlag( USER_FLAGS.READ_FORTUNE_RING ) )
        {
            OpenDescRingExchange();
        }else{
            ProcViewerLoadURL("/web/token");
        }
    }

    // 地図画面「ガチャトップ」
    private void OnClickTop()
    {
        if( IsAcceptOnClick() == false )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE(SE_FIX);

        // エリア選択モード解除（引かれた場所からの復帰対策）
        SetGlobalModeImpl();

        _panelSelectBar.DisableBarCursor();
        RefreshUpperMenu(WEBVIEW_TOP);
        ChangeBGToTop();      // 背景を戻す

        // The global reset above also clears the area ids, so the URL carries no area query.
        ProcViewerLoadURL("/web/gacha");
    }

    // バー選択を閉じる
    private void OnClickBack()
    {
        // Closing without choosing restores the hidden view and input.
        _panelSelectBar.Close();

        ProcViewerSetVisibility(true);

        _currentState = SeqState.Idle;
    }

    // バー選択
    private void OnClickBar(BarIconItem info)
    {
        SoundManager.GetSePlayer().PlaySE(SE_FIX);

        int areaID = info.GetAreaID();
        int placeID = info.GetPlaceID();
        int gachaID = info.GetGachaID();

        // 選択中と異なる場所の場合は引数から作る
	    if ( areaID != _areaID || placeID != _placeID )
        {
            // A different location loads its page before the mode is switched to it; the same
            // location only returns to Idle without reloading.
            ProcViewerLoadURL("/web/gacha?area="+areaID+"&place="+placeID);

            SetAreaPlaceModeImpl(areaID, placeID);

            RefreshUpperMenu(WEBVIEW_BAR);
            // Switches to the world background of the chosen area; the same background only moves
            // the fortune teller.
            ChangeBGByArea(areaID);                 // 背景切り替え

        }else{
            _currentState = SeqState.Idle;
        }

        // ProcViewerLoadURL already set WaitLoadHtml for a new page, so showing the view here does
        // not end the wait.
        _panelSelectBar.Close();

        ProcViewerSetVisibility(true);
    }

    // ----------------------------------------
    private void CheckWebRequest(string param, string text, WebRequestType type)
    {
        // Accepted only from Idle or TutorialLot; GachaCheck then blocks repeats until the dialog
        // resolves.
        if ( _currentState != SeqState.Idle && _currentState != SeqState.TutorialLot )
        {
            return;
        }

        // The view is hidden while the dialog is open, and InitLottery or DisplayWebView bring it
        // back afterwards.
        DisplayWebView(false);

        // チュートリアル中の場合はパネル非表示
        if ( SequenceManager.IsTutorial() && _panelTutorial != null )
        {
            _panelTutorial.HidePanel();
        }

        _currentState = SeqState.GachaCheck;

        CreateCommonDialog();

        // Only gacha requests get a titled dialog; the other types show a bare message.
        PanelCommonDialog.TitleType titleType = PanelCommonDialog.TitleType.CommonBase;
        string titleText = "ガチャ確認";
        if ( type != WebRequestType.Gacha )
        {
            titleType = PanelCommonDialog.TitleType.None;
            titleText = string.Empty;
        }

        // Replaces the two characters backslash and n with a newline, so escaped breaks sent by
        // the page render as line breaks.
        string messageText = text.Replace("\\n", "\n");
        _commonDialog.SetCommonDialog(
			(bool result) => {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );		// プラットフォーム依存性あり
				// Unity's equality on a destroyed object compares equal to null, so the callback
				// stops if the screen was torn down before the answer.
				if( this == null ) { return; }
				
			    _commonDialog.Dismiss();        // うっかり解除忘れて次シーンで表示されていてひどい目にあいました
				_commonDialog = null;

				if (result)
				{
                    SoundManager.GetSePlayer().PlaySE(SE_FIX);

					// A confirmed purchase opens the store locally and makes no server request
					// here.
					if( type == WebRequestType.Purchase )
					{
						InitStoneStore();

					}else
					{
                        // The flags come from the type: Gacha sets isGacha, TokenCard sets
                        // isTokenCard, SbjTokenCard sets both subjugation and card, SbjTokenItem
                        // sets subjugation only, and TokenItem sets none.
                        bool isGacha = false;
                        bool isTokenCard = false;
                        bool isSubjugation = false;

						if( type == WebRequestType.Gacha )
						{
							isGacha = true;

						}else if( type == WebRequestType.TokenCard )
						{
                            isTokenCard = true;

						}else if( type == WebRequestType.SbjTokenCard )
						{
							isSubjugation = true;
                            isTokenCard = true;

						}else if( type == WebRequestType.SbjTokenItem )
						{
							isSubjugation = true;
						}

                        // カード獲得時にプレゼントボックスに空きがない事を警告する
						if(isGacha == true || isTokenCard == true)
						{
							int cardNum = DataManager.user.player.card.Length;		// カード枚数取得
							int cardMax = DataManager.user.player.cardMax;		// ｶｰﾄﾞ所持数上限取得
                            // Both conditions are needed for the warning. With 200 cards out of
                            // 200 and presentCnt above SeqMap.presentBoxWarningNum, the extra
                            // dialog appears first; otherwise the request runs at once.
                            bool isOverCardMax = (cardNum >= cardMax) ? true : false;
							int presentNum = DataManager.user.player.presentCnt;		// ﾌﾟﾚｾﾞﾝﾄ数
                            bool isOverPresentMax = (presentNum > SeqMap.presentBoxWarningNum) ? true : false;

							if(isOverCardMax == true && isOverPresentMax == true)
							{
                                checkPresentBoxRecommend(param, isGacha, isSubjugation);    // ｱﾙｶﾅ獲得時のｶｰﾄﾞ枚数警告

                            }else
                            {
								ExecWebRequest(param, isGacha, isSubjugation);
							}
						}else
						{
							ExecWebRequest(param, isGacha, isSubjugation);
						}
					}
				}else
				{
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

					// Cancelling rebuilds the panel, which shows the web view again outside the
					// tutorial.
					InitLottery();
				}
			}, titleType, titleText, messageText, true, !SequenceManager.IsTutorial()
		);

        // 表示ボタンは種類によって変更する
        if ( type == WebRequestType.Gacha )
        {
            // The cancel label is set only outside the tutorial, matching the last argument passed
            // to SetCommonDialog above.
            _commonDialog.SetOKButtonTxt( "ガチャる！" );

            if ( !SequenceManager.IsTutorial() )
            {
                _commonDialog.SetCancelButtonTxt( "やめる" );
            }

        }else
        {
		    _commonDialog.SetOKButtonTxt( "はい" );
            _commonDialog.SetCancelButtonTxt( "いいえ" );
        }
	}

	private void ExecWebRequest(string param, bool isGacha, bool isSubjugation)
	{
        // Hidden again here because this method is also reached from the present box warning.
        DisplayWebView(false);      // 問答無用で消去する

        // The callback decides by SeqReward.GetCardListNum, so the list is cleared before the
        // request.
        SeqReward.ClearNewCardList();

        // チュートリアル中の場合はパネル非表示
        if ( SequenceManager.IsTutorial() && _panelTutorial != null )
        {
            _panelTutorial.HidePanel();
        }

        // The server type name: gacha, or for exchanges sbjtoken when subjugation is set and token
        // otherwise.
        string tokenTypeName = "gacha";
        if (isGacha == false)
        {
            if (isSubjugation == true)
            {
                tokenTypeName = "sbjtoken";
            }else
            {
                tokenTypeName = "token";
            }
        }

		// GachaCheck keeps every handler and callback out while the request is in flight.
		_currentState = SeqState.GachaCheck;
        SequenceManager.ShowProgressIcon(true);

		DataManager.accessor.execGacha(
			(DP_RESULT result) => {
                SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );		// プラットフォーム依存性あり
				if( this == null ) { return; }
				
				if (result == DP_RESULT.OK)
				{
                    // Any new card goes to the reward effect; isGacha is forwarded to SeqReward.
                    if ( SeqReward.GetCardListNum() > 0 )
                    {
					    Execute(isGacha);

				    }else
                    {
                        // An exchange that adds no new card shows a notice, then reopens the view
                        // with a reload and refreshes the counts.
                        if ( !isGacha )
                        {
                            // ガチャ以外で新規入手が０（ガチャコインで交換した品目が既にプレゼントボックスに存在していた場合）
                            CreateCommonDialog();
                            _commonDialog.SetCommonDialog(ret => {
                                DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );		// プラットフォーム依存性あり
                                if( this == null ) { return; }
				                
                                _commonDialog.Dismiss();
				                _commonDialog = null;

                                _firstOpenWebView = true;
                                DisplayWebView( true );
                                UpdateInfo();
                            }, PanelCommonDialog.TitleType.None, string.Empty, "アイテムと交換しました", true, false);

                        }else
                        {
                            // ガチャを引いたのにカードなし
                            DebugUtils.LogError( "ガチャを引いたのにカードがなにも得られてません。" );
                        }
                    }
				}else
				{
                    if ( SequenceManager.IsTutorial() )
                    {
				        // In the tutorial a failed request throws instead of showing the retry
				        // message.
				        throw new System.Exception( "ReturnToTitle" );

                    }else
                    {
					    // The result code is cast to int and appended, and the bracket tags colour
					    // the first line in NGUI markup.
					    string message = "[D61900]通信に失敗しました[-]\n再読込ボタンをタッチして\n画面の更新を行ってください\n(Err:" + (int)result + ")";

					    SequenceManager.SetErrorWindow(res =>
						    {
                                DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );		// プラットフォーム依存性あり
                                if( this == null ) { return; }
				                
							    // エラーダイアログ閉じたら選択前に戻す
							    InitLottery();
						    }, message, "OK", null);
                    }
                }
            }, param, tokenTypeName);
	}

    // [演出系]
    // 許諾済みの動作をスムーズに開始する（演出開始まで）
    private void Execute(bool isGacha)
    {
        // Fades from transparent black to black over 0.3 seconds; Update's Effect case waits for
        // completion before changing sequence.
        _fader.gameObject.SetActive(true);
        _fader.FadeStart(0.3f, new Color(0f, 0f, 0f, 0f), Color.black, false);

        _currentState = SeqState.Effect;
        // Tells the reward sequence whether this was a gacha draw or an exchange.
        SeqReward._isLottery = isGacha;
    }

    // WebViewから経由で依頼する処理----------------------------------
    // CheckWebRequestと同じ
    private bool IsAcceptWebViewCallback()
    {
        // The same gate as CheckWebRequest, so a callback that passes here is not dropped there.
        if ( _currentState != SeqState.Idle && _currentState != SeqState.TutorialLot )
        {
            return false;
        }

        return true;
    }

    /* ------[WebView通知関数]------ */
    private void WebViewGacha(string param)
    {
        if ( IsAcceptWebViewCallback() == false )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE(SE_TOUCH);

        // Splits on the & character. For "id=3&text=Hi%20x&n=1" the message becomes "Hi x" and
        // "id=3&n=1" is forwarded. A pair with a second = splits into more than two parts and is
        // kept unchanged.
        string[] kvs = param.Split("&"[0]);
        List<string> pairs = new List<string>();

        string messageText = string.Empty;

        foreach (string kv in kvs)
        {
			string[] pair = kv.Split("="[0]);
            if (pair.Length == 2 && pair[0] == "text")
            {
                messageText = System.Uri.UnescapeDataString(pair[1]);
            }else
            {
                pairs.Add(kv);
            }
        }
        CheckWebRequest(string.Join("&", pairs.ToArray()), messageText, WebRequestType.Gacha);
    }

    private void WebViewPurchase(string param)
    {
        if ( IsAcceptWebViewCallback() == false )
        {
            return;
        }

        // Parsed exactly like WebViewGacha; only the request type differs, so confirming opens the
        // store.
        SoundManager.GetSePlayer().PlaySE(SE_TOUCH);

        string[] kvs = param.Split("&"[0]);
        List<string> pairs = new List<string>();

        string messageText = string.Empty;

        foreach (string kv in kvs)
        {
			string[] pair = kv.Split("="[0]);
            if (pair.Length == 2 && pair[0] == "text")
            {
                messageText = System.Uri.UnescapeDataString(pair[1]);
            }else
            {
                pairs.Add(kv);
            }
        }
        CheckWebRequest(string.Join("&", pairs.ToArray()), messageText, WebRequestType.Purchase);
	}

    private void WebViewToken(string param)
    {
        if ( IsAcceptWebViewCallback() == false )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE(SE_TOUCH);

        string[] kvs = param.Split("&"[0]);
        List<string> pairs = new List<string>();

        string messageText = string.Empty;
        string typeText = string.Empty;

        // Defaults to TokenCard when no type pair arrives. The listed type names count as cards
        // and any other as an item; if several type pairs arrive, the last decides. The type pair
        // stays in the forwarded parameters.
        WebRequestType commonType = WebRequestType.TokenCard;

        foreach (string kv in kvs)
        {
			string[] pair = kv.Split("="[0]);
            if (pair.Length == 2 && pair[0] == "text")
            {
                messageText = System.Uri.UnescapeDataString(pair[1]);

            }else if(pair.Length == 2 && pair[0] == "type")
            {
                typeText = System.Uri.UnescapeDataString(pair[1]);
                if( typeText == "card" || typeText == "chara_rf" || typeText == "weapon_rf" || typeText == "weapon_ev" || typeText == "chara_lb" )
                {
                    commonType = WebRequestType.TokenCard;
                }else
                {
                    commonType = WebRequestType.TokenItem;
                }

                pairs.Add(kv);
            }else
            {
                pairs.Add(kv);
            }
        }
		CheckWebRequest(string.Join("&", pairs.ToArray()), messageText, commonType);
    }

    private void WebViewGoSbjToken(string param)
    {
        // Switches to the conquest point page; param is not read and no sound is played.
        if ( IsAcceptWebViewCallback() == false )
        {
            return;
        }

        // 征服ポイントの場合
        SetConquestShopModeImpl();

        _panelSelectBar.DisableBarCursor();
        RefreshUpperMenu(WEBVIEW_POINT);
        ChangeBGToTop();      // 背景を戻す

        ProcViewerLoadURL("/web/sbjtoken");
    }

    private void WebViewSbjToken(string param)
    {
        if ( IsAcceptWebViewCallback() == false )
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE(SE_TOUCH);

        string[] kvs = param.Split("&"[0]);
        List<string> pairs = new List<string>();

        string messageText = string.Empty;
        string typeText = string.Empty;

        // Same parsing as WebViewToken, but mapped to the subjugation request types.
        WebRequestType commonType = WebRequestType.SbjTokenCard;

        foreach (string kv in kvs)
        {
			string[] pair = kv.Split("="[0]);
            if (pair.Length == 2 && pair[0] == "text")
            {
                messageText = System.Uri.UnescapeDataString(pair[1]);

            }else if(pair.Length == 2 && pair[0] == "type")
            {
                typeText = System.Uri.UnescapeDataString(pair[1]);
                if( typeText == "card" || typeText == "chara_rf" || typeText == "weapon_rf" || typeText == "weapon_ev" || typeText == "chara_lb" )
                {
                    commonType = WebRequestType.SbjTokenCard;
                }else
                {
                    commonType = WebRequestType.SbjTokenItem;
                }

                pairs.Add(kv);
            }else
            {
                pairs.Add(kv);
            }
        }
        CheckWebRequest(string.Join("&", pairs.ToArray()), messageText, commonType);
    }

    // [説明系]
    private void OpenDescRingExchange()
    {
		// DisplayWebView(false) drops the view reference, so the callback first re-acquires it
		// with DisplayWebView(true); without that, ProcViewerLoadURL would find no view and do
		// nothing.
		DisplayWebView(false);
        _currentState = SeqState.FirstDesc;

        FirstDesc.ShowFirstDesc( () => {
            DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );		// プラットフォーム依存性あり
			if( this == null ) { return; }
			
			DisplayWebView( true );
            ProcViewerLoadURL("/web/token");

        }, eFirstDescID.FORTUNE_RING, _panelLottery, false );
    }

// 変更イベント関係
// ----------------------------------------
    private int GetBgIdFromArea( int areaId )
    {
        // Unknown areas fall back to the common background. World 1 gives 1, and any world of 2 or
        // more gives 2.
        daAreaInfo areaInfo = DataManager.map.getAreaInfo(areaId);
        if (areaInfo == null)
        {
            return BGID_COMMON;
        }

        int worldId = areaInfo.worldId;
        if ( worldId >= 2 )
        {
            // 2章以降は同じ背景
            worldId = 2;
        }

        return worldId;
    }

    private void ChangeBGByArea( int areaId )
    {
        int tgt = GetBgIdFromArea(areaId);
        ChangeBG(tgt);
    }

    // トップに戻る
    private void ChangeBGToTop()
    {
        ChangeBG(BGID_COMMON);
    }

    private void ChangeBG( int bgId )
    {
        // With no crossfade to wait for, the flag lets Update return the fortune teller once its
        // forward tween stops.
        if (bgId == _curBgId) {
            // ガチャ予定地からくる占い師の飛び込みと、背景側のクロスフェードが完了したら占い師を移動させ始める
            _MoveFortuneTellerWithoutBgCrossfade = true;
            MoveFortuneTeller();
            return;
        }


        UITexture futureTex = _BgTexArr[bgId];
        futureTex.gameObject.SetActive(true);
        // The incoming texture starts invisible and is raised to full alpha by the tween below.
        futureTex.alpha = 0f;

        // ----------------------------------------
        // クロスフェード再生準備
        TweenColor tween = futureTex.GetComponent<TweenColor>();

        Color fromColor = _bgColNormal;
        Color toColor = _bgColNormal;
        fromColor.a = 0f;
        toColor.a = 1f;

        // フェード元色
        tween.from = fromColor;
        // フェード先色
        tween.to = toColor;

        tween.duration = BGCROSSFADE_TIME;

        // A tween last played forward is reset so it starts again from the from-colour instead of
        // its finished state.
        if( tween.direction == AnimationOrTween.Direction.Forward )
        {
            tween.Reset();
        }
        tween.Play(true);

        // ----------------------------------------
        // 占い師さんを中央に持ってくる
        MoveFortuneTeller();

        // Updated after starting the fade; the previous texture stays active until ChangeBgImpl
        // runs from TweenBgEnd.
        _curBgId = bgId;
    }

    private void MoveFortuneTeller()
    {
        // ----------------------------------------
        // 占い師さんを中央に持ってくる
        Vector3 dest = _fortuneTeller.cachedTransform.localPosition;
        // Only x changes, from 320 to 850, while y and z keep the placed position.
        Vector3 from = dest;
        from.x = +320f;
        _fortuneTeller.from = from;

        Vector3 to = dest;
        to.x = +850f;
        _fortuneTeller.to = to;

        // 以前の値をクリアしておく
        if( _fortuneTeller.direction == AnimationOrTween.Direction.Forward )
        {
            _fortuneTeller.Reset();
        }

        _fortuneTeller.Play(true);
    }

    private void TweenBgEnd()
    {
        // After the crossfade, only _curBgId stays active at full alpha, and the teller tween
        // plays back.
        ChangeBgImpl(_curBgId);
        _fortuneTeller.Play(false);
    }

    // 内部背景切り替え
    private void ChangeBgImpl(int bgId){

        // 一瞬チラつくとマズいので雑でも一括
        for( int i = 0; i < _BgTexArr.Length; ++i )
        {
            // Every texture is set in the same pass, so the current one is active at alpha 1 and
            // every other one is inactive at alpha 0.
            float alpha = 0.0f;
            bool activity = false;
            float height = 0.0f;

            if ( i == _curBgId )
            {
                alpha = 1.0f;
                activity = true;
                height = BGBACK_Z;

            }else
            {
                alpha = 0.0f;
                activity = false;
                height = BGFRONT_Z;
            }

            // 現在の背景以外を非表示
            UITexture tex = _BgTexArr[i];
            tex.alpha = alpha;
            tex.gameObject.SetActive(activity);

            Transform tr = tex.transform;     // 自身のTransform取得
            Vector3 pos = tr.localPosition;     // 自身のPosition取得
            pos.z = height;             // 位置をセット
            tr.localPosition = pos;     // 自身のTransformに位置を適用
        }
    }

    private void checkPresentBoxRecommend( string param, bool isGacha, bool isSubjugation )
    {
        // Warns before a draw that could add cards while both the card count and the present box
        // are over their limits; yes runs the request and no returns to the panel.
        CreateCommonDialog();
        string text = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
        text += "\n";
        text += "アルカナを獲得すると\n";
        text += "古いアイテムが失われる可能性があります。\n";
        text += "\n";
        text += "プレゼントボックスを整理せずに\n";
        text += "アルカナを獲得しますか？";

        _commonDialog.SetCommonDialog(
			(bool sel) => {
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );		// プラットフォーム依存性あり
				if( this == null ) { return; }
				
                _commonDialog.Dismiss();
				_commonDialog = null;

				if (sel)
				{
                    SoundManager.GetSePlayer().PlaySE(SE_FIX);
					ExecWebRequest(param, isGacha, isSubjugation);

				}else
				{
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					InitLottery();
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, text, true, true
		);

		_commonDialog.SetOKButtonTxt("はい");
        _commonDialog.SetCancelButtonTxt( "いいえ" );
	}

    private void CreateCommonDialog()
    {
        // Only one dialog exists at a time; each handler dismisses it and clears the field, so the
        // next call creates a fresh one.
        if ( _commonDialog == null )
        {
            GameObject go = NGUITools.AddChild(_panelLottery, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
            _commonDialog = go.GetComponent<PanelCommonDialog>();
        }
    }
}
