/*
 * Drives the weapon alchemy screen as a state machine stepped each frame in Update. Start builds
 * the party manager, a hidden card list, the background texture request and an optional event
 * character. Initialize moves to Load, where Update waits for the background and panel bundle,
 * then picks a gate (alchemy disabled, not unlocked, first-visit explanation, event character)
 * before reaching AlchemyTop. ChangeState swaps the visible UI groups for the top panel, material
 * selection and card info. The single _dialog field tracks the open common dialog and blocks the
 * Android back button while set. Confirming materials leads to ExecAlchemy, which exits to the
 * reward sequence or reports the error.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlchemyBase : MonoBehaviour {
    // 武器錬金関係
    public static readonly int _maxAlchemyMaterialNum = 5;

    /// <summary>
    /// PlayerPrefs key for the first-visit explanation; the explanation is shown whenever the
    /// stored value is not FirstEnterRegistryNo, so a missing key (read as 0) shows it and saving 2
    /// suppresses it afterwards.
    /// </summary>
    private const string FirstEnterRegistryName = "AlchemyFirstIn";
    private const int FirstEnterRegistryNo = 2;
    /// <summary>
    /// PlayerPrefs key holding the last event character comment number shown; a comment is replayed
    /// only when the current number differs from this one.
    /// </summary>
    private const string EventFirstEnterRegistryName = "AlchemyEventFirstIn";

    // 背景画像関係
    private const string AlchemyBundleName = "Bundle/Town";
    /// <summary>
    /// Requested from AlchemyBundleName in Start and polled in the Load state until it is
    /// available.
    /// </summary>
    private const string BackgroundTextureName = "TownBG_6001";

    public Camera _camera;
    public PanelAlchemy _panelAlchemy;
    public GameObject _nullSelectWeapon;
    public GameObject _nullCharaInfo;
    public PanelCardList _panelCardList;
    public GameObject _panelButtons;
    public GameObject _selectNumInfo;
    public UILabel _selectNumInfoLabel;
    public UIButton _selectDecideButton;
    public UIButton _selectSwitchButton;
    public UIButton _selectMapButton;
    public GameObject _nullEventCharacter;
    public GameObject _nullCommonDialog;
    public GameObject _sideCoverL;
    public GameObject _sideCoverR;
    public GameObject _root3D;

    public SeqAlchemy Parent { get; set; }
    /// <summary>
    /// Update's switch advances through these; WaitDialog and WaitEventDispEnd do nothing
    /// themselves and only move on when a dialog callback or the character message finishes.
    /// </summary>
    private enum State {
        WaitInit        = 0,
        Load            = 1,

        WaitDialog      = 2,    // ダイアログが返ってくるまで

        EventDisp       = 3,    // イベント用キャラ表示
        WaitEventDispEnd = 4,   // 演出表示終了待ち

        AlchemyTopStart = 5,
        AlchemyTop      = 6,
        SelectWeapon    = 7,
        CharaInfo       = 8,
        End             = 9,
    };
    /// <summary>
    /// Stays WaitInit until Initialize is called, so Update does no loading before then.
    /// </summary>
    private State _state = State.WaitInit;

    private PartyManager _partyManager = null;
    private CharaInfo _charaInfo = null;
    private PanelCommonDialog _dialog   = null;

    /// <summary>
    /// False until material selection is first opened; the first entry builds the card list, later
    /// entries only refresh the selected count.
    /// </summary>
    private bool _createdCardList = false;

    private Animation   _selectNumInfoAnimation;
    private CharacterMessage _characterMessage  = null;
    /// <summary>
    /// Passed to PanelAlchemy.StartExec; becomes true when either the first-visit explanation or
    /// the event character was shown before the top screen.
    /// </summary>
    private bool        _charaEnter             = false;        // キャラが登場済みか

    /// <summary>
    /// True only when an event character message was created and its Initialize returned true; when
    /// false, EventDisp skips straight to AlchemyTopStart.
    /// </summary>
    private bool        _charaMessageFlag       = false;        // 初期化成功したか

    //--------------------------------------------------
    // Unity
    //--------------------------------------------------
	void Start () {
        _createdCardList = false;

        // _state already starts as WaitInit, so this returns at ChangeState's equality check
        // without changes.
        ChangeState(State.WaitInit);

        _partyManager	= new PartyManager(false);
        _charaInfo      = null;

        _characterMessage = null;
        _charaEnter     = false;

        _selectNumInfoAnimation = _selectNumInfo.GetComponent<Animation>();

        // The card list is prepared hidden with sorting disabled; it is brought in only when
        // material selection starts, and its tween events arrive at DoneTweenCharaList.
        _panelCardList.InitCardList(this.gameObject, _partyManager, PartyManager.ListType.Alchemy, false);
        _panelCardList.SetTweenEventReceiver(this.gameObject, "DoneTweenCharaList");
        _panelCardList.Dismiss();
        _panelCardList.SetSortButtonEnable(false);

        // ※テクスチャを読んで背景にするだけなので、AssetBundle削除タイミングはすぐに
        AssetBundleManager.Get().LoadRequest(typeof(Texture2D), AlchemyBundleName, BackgroundTextureName);

        // Cleared first so that no current event, or an event without a character comment, leaves
        // the character sequence disabled.
        _charaMessageFlag = false;
        daAlchemyEvent data = DataManager.alchemyEvent;
        if (data != null) {
            if (data.IsEventCharaComment()) {
                // The character message is instantiated only for events with a character comment;
                // GetAlchemyBundlePath(false) gives the character bundle and (true) the effect
                // bundle.
                GameObject localObj = NGUITools.AddChild(_nullEventCharacter, Resources.Load("2D/Prefab/Alchemy/CharacterMessage") as GameObject);
                _characterMessage = localObj.GetComponent<CharacterMessage>();

                string charaPath    = data.GetAlchemyBundlePath(false);
                string effectPath   = data.GetAlchemyBundlePath(true);
                string charaTexture = data.GetEventCharaCommentTextureName();
                _charaMessageFlag   = _characterMessage.Initialize(charaPath, effectPath, charaTexture);
            }
        }
    }

    // カードリスト整理が終了
    public void DoneTweenCharaList() {
        // Finishes the pending screen transition once the card list tween reports, but only in
        // SelectWeapon or AlchemyTop; tweens in any other state are ignored.
        if (_state == State.SelectWeapon) {
            SequenceManager.FinishTransition();
        } else if (_state == State.AlchemyTop) {
            SequenceManager.FinishTransition();
        }
    }

    void Update() {
        // Android 戻るボタン
        //ホームボタン回避フィルタ
        if (
            SequenceManager.IsAndroidBack()
            && !SequenceManager.GetBlockFlag()
            && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max
            && !IsShowingDialog()
            ) {
            // キャラコメント表示中ではない
            if ((_characterMessage == null) ||
                ( _characterMessage != null && !_characterMessage.IsShow() )) {
                // WEBビュー表示中でない
                if ((_panelAlchemy == null) || (_panelAlchemy != null && !_panelAlchemy.IsWebOpen()) ) {
                    // ソートウィンドウが開いている場合のみ、素材を処理しない
                    if (!_panelCardList.IsSortListIn()) {
                        // The early returns below keep the state switch from running on the same
                        // frame as a back action.
                        if (_state == State.SelectWeapon) {
                            // 素材選択中
                            if (_selectSwitchButton.isEnabled) {
                                // もどるボタンを処理
                                OnTapBack();
                                return;
                            } else if (_selectDecideButton.isEnabled) {
                                // けっていボタンを処理
                                OnTapDecide();
                                return;
                            }
                        } else if (_state == State.CharaInfo && _charaInfo != null ) {
                            _charaInfo.Back();
                            return;
                        }

                        // マップボタンが押せる状態 = CharaInfoやCardSelectが表示されていない
                        if (_panelAlchemy._mapButton.isEnabled) {
                            SoundManager.GetSePlayer().PlaySE("SE_FIX");
                            Parent.EndAlchemy();
                            return;
                        }
                    }
                }
            }
        }

        switch (_state) {
        case State.WaitInit:
            break;
        case State.Load:
            // Polled every frame; nothing happens until the panel reports its asset bundle ready
            // and the background texture can be fetched.
            Texture2D backTexture = AssetBundleManager.Get().GetObject(typeof(Texture2D), BackgroundTextureName, null) as Texture2D;
            if (_panelAlchemy != null && _panelAlchemy.IsAssetBundleReady() && backTexture != null ) {
                SequenceManager.FinishTransition();
                _panelAlchemy.Initialize(_partyManager, backTexture);

                // The gates below are checked in order: alchemy disabled by game info, then
                // neither normal alchemy nor the anomaly event open, then the first visit,
                // otherwise the event character step.
                AlchemyEventData eventData = DataManager.alchemyEvent.GetNowAlchemyEventData();
                _panelAlchemy.SetEventData(eventData);

                // たまにしか来ないので、錬金画面チュートリアルをココに入れる
                int rno = PlayerPrefs.GetInt(FirstEnterRegistryName);

                // 武器錬金無効なのであればカット
                if (DataManager.gameinfo.weaponcompose != null && DataManager.gameinfo.weaponcompose.IsAlchemyDisabled()) {
                    // Each blocking gate turns panel input off and resets its display before
                    // opening a dialog whose callback leaves through Parent.EndAlchemy, so End is
                    // never left from here.
                    _panelAlchemy.SetUsableActive(false);
                    _panelAlchemy.ResetAlchemyPanelDisplay(true);
                    NotPlayableAlchemy();
                    _state = State.End;
                } else if (!DataManager.alchemy.IsAlchemyOpen() && !DataManager.alchemyEvent.IsAnomalyOpen()) {
                    _panelAlchemy.SetUsableActive(false);
                    _panelAlchemy.ResetAlchemyPanelDisplay(true);
                    NotEnterAlchemy();
                    _state = State.End;
                } else if (rno != FirstEnterRegistryNo) {
                    _panelAlchemy.SetUsableActive(false);
                    _panelAlchemy.ResetAlchemyPanelDisplay(true);
                    // Marks the character as already entered so StartExec treats the screen as
                    // introduced by the explanation.
                    _charaEnter = true;

                    // The callback saves the first-visit flag and moves on to EventDisp;
                    // WaitDialog is assigned after the call and holds Update until the player
                    // closes the dialog.
                    ExplainAlchemy((ret)=>{
                        PlayerPrefs.SetInt(FirstEnterRegistryName, FirstEnterRegistryNo);
                        _state = State.EventDisp;
                    });
                    _state = State.WaitDialog;
                } else {
                    // キャラ演出タイミングを調べる
                    _state = State.EventDisp;
                }
            }
            break;
        case State.WaitDialog:  break;  // ダイアログ待ち

        // The character is shown only when its message initialised, a current event exists, it is
        // a SpecialEvent, it has a comment, and the comment number differs from the saved one; any
        // other case goes straight to AlchemyTopStart.
        case State.EventDisp: {
            bool bMatch = false;
            if (_charaMessageFlag) {
                daAlchemyEvent events = DataManager.alchemyEvent;
                AlchemyEventData data = events.GetNowAlchemyEventData();
                if (data != null) {
                    if (data.IsEvent(AlchemyEventData.EventType.SpecialEvent)) {
                        _panelAlchemy.SetUsableActive(false);
                        _panelAlchemy.ResetAlchemyPanelDisplay(true);

                        bool isCharaComment     = events.IsEventCharaComment();
                        int lastCharaCommentNo  = PlayerPrefs.GetInt(EventFirstEnterRegistryName);
                        int commentNo           = events.GetEventCharaCommentNo();
                        if (isCharaComment && (lastCharaCommentNo != commentNo)) {
                            // The number is saved before showing, so each comment number plays
                            // once even if the screen is left during the presentation.
                            PlayerPrefs.SetInt(EventFirstEnterRegistryName, commentNo);

                            // キャラ表示
                            if (_characterMessage != null) {
                                // When the presentation ends the message is dismissed, which is
                                // what WaitEventDispEnd waits for through IsShow.
                                _characterMessage.BringIn((ret)=>{
                                    // Unity reports a destroyed component as equal to null, so the
                                    // callback returns if this screen was destroyed while the
                                    // character was showing.
                                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                    if (this == null) {
                                        return;
                                    }
                                    // 演出終了次第はける
                                    _characterMessage.Dismiss();
                                }, events.GetEventCharaCommentContents());
                            }

                            // Set even when _characterMessage is null; WaitEventDispEnd then
                            // passes straight through on the next frame.
                            _state  = State.WaitEventDispEnd;
                            bMatch  = true;
                        }
                    }
                }
            }

            if (bMatch == false) {
                // 何もなければそのままゲーム進行
                _state = State.AlchemyTopStart;
            }
            break;
        }

        case State.WaitEventDispEnd:
            // Once the message is hidden its object is destroyed and the field cleared, so later
            // back-button checks treat it as absent.
            if ((_characterMessage == null) || (_characterMessage != null && !_characterMessage.IsShow()) ) {
                if (_characterMessage != null) {
                    NGUITools.Destroy(_characterMessage.gameObject);
                    _characterMessage = null;
                }
                _charaEnter = true;
                _state = State.AlchemyTopStart;
            }
            break;
        
        // A one-frame step that enables the panel and starts it; AlchemyTop is assigned directly,
        // so ChangeState's AlchemyTop visibility block does not run on this path.
        case State.AlchemyTopStart:
            if (_panelAlchemy != null) {
                _panelAlchemy.SetUsableActive(true);
                _panelAlchemy.StartExec(_charaEnter);
                _panelAlchemy.ResetAlchemyPanelDisplay(true);
            }
            _state = State.AlchemyTop;
            break;
        
        case State.AlchemyTop:  break;
        
        // 武器選びの処理
        case State.SelectWeapon: {
            // Rebuilt each frame from the list's selected count, giving text such as 2/5 followed
            // by the selecting caption.
            int cardNum = _panelCardList.GetSelectedCardNum();

            string numText = cardNum + "/" + _maxAlchemyMaterialNum + "枚\n";
            numText += "選択中";
            _selectNumInfoLabel.text = numText;
            {
                // Keeps the label within 110 units wide by shrinking only x: with scale.y 20 and a
                // printed width of 7, 20 × 7 = 140 exceeds 110, so scale.x becomes 20 × 110 / 140
                // ≈ 15.7; narrower text keeps x equal to y.
                Vector3 scale = _selectNumInfoLabel.cachedTransform.localScale;
                Vector2 printedSize = _selectNumInfoLabel.font.CalculatePrintedSize(_selectNumInfoLabel.text, true, UIFont.SymbolStyle.None);
                float printedWidth = scale.y * printedSize.x;
                if (printedWidth > 110f) {
                    scale.x = scale.y * (110f / printedWidth);
                } else {
                    scale.x = scale.y;
                }
                _selectNumInfoLabel.cachedTransform.localScale = scale;
            }
            bool isWeaponEnabled = (cardNum > 0);
            // Button states are only driven while the decide button is visible; after a decide or
            // back tap it is hidden and left alone.
            if (_selectDecideButton.cachedGameObject.activeSelf) {
                _selectDecideButton.isEnabled   = ( isWeaponEnabled);
                _selectSwitchButton.isEnabled   = (!isWeaponEnabled);
            }

            // At the cap the indicator plays its animation (started only if not already playing,
            // so it isn't restarted each frame) and turns red; below it the animation is stopped
            // and rewound to its first frame and the colour returns to white.
            if (cardNum >= _maxAlchemyMaterialNum) {
                if (_selectNumInfo.activeSelf && !_selectNumInfoAnimation.isPlaying) {
                    _selectNumInfoAnimation.Play();
                }
                _selectNumInfoLabel.color = Color.red;
            } else {
                if (_selectNumInfo.activeSelf && _selectNumInfoAnimation.isPlaying) {
                    _selectNumInfoAnimation.Stop();
                    _selectNumInfoAnimation.clip.SampleAnimation(_selectNumInfo, 0f);
                }
                _selectNumInfoLabel.color = Color.white;
            }
            }
            break;

        case State.CharaInfo:   break;

        case State.End:
            break;
        }
    }

    private enum DialogType {
        None   	= 0,
        AlchemyAble,
    }
    /// <summary>
    /// Destroys the card info view that ShowCardInfo created on demand.
    /// </summary>
    private void OnDestroy() {
        if (_charaInfo != null) {
            _charaInfo.Destroy();
            _charaInfo = null;
        }
    }

    // SequenceManagerからの初期化
    public void Initialize() {
        // Entering Load starts the per-frame polling for the background and panel bundle.
        ChangeState(State.Load);
    }

    // 状態遷移
    private void ChangeState(State state) {
        // Re-entering the current state returns at once, so visibility setup and card list
        // creation do not repeat; only AlchemyTop, SelectWeapon and CharaInfo have side effects.
        if (_state == state) {
            return;
        }
        _state = state;

        switch (state) {
        case State.WaitInit:    break;
        case State.Load:        break;

        case State.AlchemyTop:
            _panelAlchemy.gameObject.SetActive(true);
            _panelButtons.SetActive(false);
            _selectNumInfo.SetActive(false);
            _selectDecideButton.cachedGameObject.SetActive(false);
            _selectSwitchButton.cachedGameObject.SetActive(false);
            _selectMapButton.cachedGameObject.SetActive(false);
            _sideCoverL.SetActive(false);
            _sideCoverR.SetActive(false);
            _panelCardList.SetSortButtonEnable(false);
            break;
        
        case State.SelectWeapon:
            _panelAlchemy.gameObject.SetActive(false);
            _panelButtons.SetActive(true);
            _selectNumInfo.SetActive(true);
            _selectDecideButton.cachedGameObject.SetActive(true);
            _selectSwitchButton.cachedGameObject.SetActive(true);
            _selectMapButton.cachedGameObject.SetActive(true);
            _sideCoverL.SetActive(true);
            _sideCoverR.SetActive(true);
            _panelCardList.SetSortButtonEnable(true);

            // The count indicator is rewound to its first frame so selection always starts from
            // its resting pose.
            _selectNumInfoAnimation.Stop();
            _selectNumInfoAnimation.clip.SampleAnimation(_selectNumInfo, 0f);

            InitializeSelectWeapons();
            break;
        
        case State.CharaInfo:
            // Only the weapon selection node is hidden; OnClickExit shows it again and returns to
            // SelectWeapon.
            _nullSelectWeapon.SetActive(false);
            break;
        }
    }

    // ダイアログ関連
    private bool IsShowingDialog() {
        // _dialog is non-null exactly while one of this class's common dialogs is open; each of
        // their callbacks dismisses it and sets the field back to null.
        return (_dialog != null);
    }

    private void InitializeSelectWeapons() {
        // The card list is built once for the main party; later entries only refresh the selected
        // count before bringing the list in.
        if (!_createdCardList) {
            _createdCardList = true;
            _panelCardList.CreateCardList(PartyManager.ListType.Alchemy, _partyManager.MainPartyIdx);
        } else {
            _panelCardList.UpdateSelectedCardNum();
        }
        _panelCardList.BringIn();
    }

    public void ShowCardInfo(CardInfo card) {
        ShowCardInfo(card, CharaInfo.SideMenuType.Alchemy);
    }
    /// <summary>
    /// The card info view is created from its prefab on first use and reused; if the prefab has no
    /// CharaInfo the method returns without a state change. Initialize receives the menu type of
    /// that first call only, later calls pass it to Show.
    /// </summary>
    public void ShowCardInfo(CardInfo card, CharaInfo.SideMenuType type) {
        if (_charaInfo == null) {
            GameObject localObj = NGUITools.AddChild(_nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
            localObj.name = "UI_Root_CharaInfo";
            CharaInfo[] infoList = localObj.GetComponentsInChildren<CharaInfo>(true);
            if (infoList != null && infoList.Length > 0) {
                _charaInfo = infoList[0];
                _charaInfo.Initialize(_camera, this.gameObject, type, _root3D);

            } else {
                _charaInfo = null;
                return;
            }
        }
        ChangeState(State.CharaInfo);
        _charaInfo.Show(card, type);
    }
    /// <summary>
    /// Clearing the card's compose type to None drops it from the selection, and refreshing the
    /// count lets the SelectWeapon label reflect it on the next frame.
    /// </summary>
    public void LockChanged(CardInfo card) {
        // ★該当カードのロック状態を変更
        _partyManager.ChangeTypeCompose(card, PartyManager.ComposeType.None);
        _panelCardList.UpdateSelectedCardNum();
    }

	/// <summary>
	/// Leaves card info for selection; ChangeState to SelectWeapon runs InitializeSelectWeapons
	/// again, which refreshes the count and brings the existing list back in.
	/// </summary>
	private void OnClickExit() {
        _nullSelectWeapon.SetActive(true);
        _panelCardList.ResetCardState();
        ChangeState(State.SelectWeapon);
	}

    // マップボタンが押された
    private void OnClickMap() {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        Parent.EndAlchemy();
    }

    // 素材選択が完了した
    private void OnTapDecide() {
        // The decide, switch and indicator objects are hidden at once so a second tap or the back
        // button cannot trigger this again during the fade; the state change waits for the
        // transition callback.
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _selectSwitchButton.cachedGameObject.SetActive(false);

        _selectNumInfoAnimation.Stop();
        _selectNumInfoAnimation.clip.SampleAnimation(_selectNumInfo, 0f);
        _selectNumInfo.SetActive(false);
        _selectDecideButton.cachedGameObject.SetActive(false);

        SequenceManager.StartTransition(TransitionType.FadeWait, delegate{
            if (_panelCardList.IsPanelIn()) {
                _panelCardList.Dismiss();
            }
            // The chosen materials are kept; the top panel is shown again with its display reset
            // using false rather than the true used elsewhere.
            ChangeState(State.AlchemyTop);
            _panelAlchemy.ResetAlchemyPanelDisplay(false);
        });
    }
    private void OnTapBack() {
        // Same sequence as OnTapDecide except for the cancel sound.
        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        _selectSwitchButton.cachedGameObject.SetActive(false);

        _selectNumInfoAnimation.Stop();
        _selectNumInfoAnimation.clip.SampleAnimation(_selectNumInfo, 0f);
        _selectNumInfo.SetActive(false);
        _selectDecideButton.cachedGameObject.SetActive(false);

        SequenceManager.StartTransition(TransitionType.FadeWait, delegate{
            if (_panelCardList.IsPanelIn()) {
                _panelCardList.Dismiss();
            }
            ChangeState(State.AlchemyTop);
            _panelAlchemy.ResetAlchemyPanelDisplay(false);
        });
    }

    // 素材選択へ
    public void OnTapMaterials() {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        // After the fade, SelectWeapon brings in the card list, and DoneTweenCharaList finishes
        // the transition when that tween reports.
        SequenceManager.StartTransition(TransitionType.Fade, delegate {
            ChangeState(State.SelectWeapon);
        });
    }

    // 錬金確認用のダイアログ
    public void ConfirmAlchemy(List<AlchemyMaterialItem> itemList) {
        DebugUtils.Assert(_dialog == null, "既に何かのCommonDialogを表示中！");
        // Collects each material's card idx for the request; any rarity above 2 sets the caution
        // flag, so rarities 1, 2 and 3 keep the caution title and add the red warning line.
        List<long> itemIdxList = new List<long>();
        bool bCaution = false;
        foreach (var item in itemList) {
            itemIdxList.Add(item.GetCardInfo().idx);
            int rare = item.GetRarity();
            if (rare > 2) {
                bCaution = true;
            }
        }

        GameObject localObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        _dialog = localObj.GetComponent<PanelCommonDialog>();

        PanelCommonDialog.TitleType titleType   = PanelCommonDialog.TitleType.Texture;
        string                      title       = "com_gui_Caption_Caution";
        string                      message     = string.Empty;
        bool                        isCancel    = true;
        string                      okLabel     = "はい";

        // Always ends as AlchemyAble, so a yes answer always calls ExecAlchemy.
        DialogType dialogType = DialogType.None;
        dialogType = DialogType.AlchemyAble;
        message += " 武器錬金を行います。\n";
        // NeedMoney is formatted with group separators, so 12000 shows as 12,000G, wrapped in an
        // NGUI red colour tag closed by [-].
        message += "消費ゴールド：" + NGUIFontColorTag.red + _panelAlchemy.NeedMoney.ToString("#,0") + "G[-]\n\n";
        if (bCaution) {
            message += NGUIFontColorTag.red + "レア以上のアルカナが素材に含まれています！[-]\n\n";
        } else {
            titleType = PanelCommonDialog.TitleType.None;
            title = string.Empty;
        }
        message += "よろしいですか？\n";

        _dialog.SetCommonDialog(delegate(bool ret){
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) {
                return;
            }
            // The dialog is dismissed and cleared before ExecAlchemy so the result handlers can
            // open a new dialog in _dialog.
            _dialog.Dismiss(true);
            _dialog = null;
            if (ret) {
                SoundManager.GetSePlayer().PlaySE("SE_FIX");

                if (dialogType == DialogType.AlchemyAble) {
                    ExecAlchemy(itemIdxList);
                }
            } else {
                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
            }
        },      titleType, title, message, true, isCancel);
        _dialog.SetOKButtonTxt(okLabel);
        if (isCancel) {
            _dialog.SetCancelButtonTxt("いいえ");
        }
    }

    // 錬金通信、武器は1つ
    private void ExecAlchemy(List<long> itemIdxList) {
        // The progress icon covers the request and is hidden first in the result callback,
        // whatever the result.
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.ExecAlchemy(delegate(DP_RESULT result) {
            SequenceManager.ShowProgressIcon(false);
            if (result == DP_RESULT.OK) {
                // On success, cards marked as Resource are removed from the party manager before
                // leaving for the Reward sequence.
                _partyManager.RemoveComposedCards(PartyManager.ComposeType.Resource);
                Parent.ExitSeqAlchemy("Reward", TransitionType.Fade, true);
            }
            else {
                if(SequenceManager.IsTutorial()){
                    // During the tutorial any failure throws an exception with the message
                    // ReturnToTitle instead of showing a dialog.
                    throw new System.Exception("ReturnToTitle");
                }
                
                if (result == DP_RESULT.ERR_ALCHEMY_EVENT_FINISHED) {
                    // 期間終わった
                    GameObject localObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
                    _dialog = localObj.GetComponent<PanelCommonDialog>();

                    string message = string.Empty;
                    message += "イベント期間が終了しました。\n";
                    message += "一度マップ画面に戻ります。\n";
                    // Whichever button closes it, the callback leaves through Parent.EndAlchemy,
                    // so the player is returned to the map after the event ends.
                    _dialog.SetCommonDialog(delegate(bool ret){
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) {
                            return;
                        }
                        _dialog.Dismiss(true);
                        _dialog = null;
                        if (ret) {
                            SoundManager.GetSePlayer().PlaySE("SE_FIX");
                        } else {
                            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                        }
                        Parent.EndAlchemy();
                    },      PanelCommonDialog.TitleType.TextOnly, string.Empty, message, false, true);
                    _dialog.SetCancelButtonTxt("とじる");

                } else if (result == DP_RESULT.ERR_ALCHEMY_EVENT_STARTED || result == DP_RESULT.ERR_ALCHEMY_EVENT_CHANGED) {
                    // ズレてた
                    GameObject localObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
                    _dialog = localObj.GetComponent<PanelCommonDialog>();

                    string message = string.Empty;
                    message += "イベント情報が更新されました。\n";
                    message += "一度マップ画面に戻ります。\n";
                    // As for a finished event, closing this dialog always leaves through
                    // Parent.EndAlchemy.
                    _dialog.SetCommonDialog(delegate(bool ret){
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) {
                            return;
                        }
                        _dialog.Dismiss(true);
                        _dialog = null;
                        if (ret) {
                            SoundManager.GetSePlayer().PlaySE("SE_FIX");
                        } else {
                            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                        }
                        Parent.EndAlchemy();
                    },      PanelCommonDialog.TitleType.TextOnly, string.Empty, message, false, true);
                    _dialog.SetCancelButtonTxt("とじる");

                } else {
                    // エラー
                    SequenceManager.SetErrorWindow(delegate(bool res) {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) {
                            return;
                        }
                    }, "エラーが発生したため錬金できませんでした。\n(Err:)", "OK", null);
                }
            }
        }, itemIdxList.ToArray(), _panelAlchemy.GetEventId());
    }

    // 遊べない
    public void NotPlayableAlchemy() {
        // Closing this OK dialog clears _dialog and leaves through Parent.EndAlchemy.
        string message = string.Empty;
        message += "コンテンツ開始までしばらくお待ちください。\n";

        CreateOkDialog(PanelCommonDialog.TitleType.None, string.Empty, message, (ret)=>{
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) {
                return;
            }
            _dialog.Dismiss();
            _dialog = null;
            Parent.EndAlchemy();
        });
    }
    // 遊べるがまだ早い
    public void NotEnterAlchemy() {
        // Shown when alchemy is not yet unlocked; closing it also clears _dialog and leaves
        // through Parent.EndAlchemy.
        string message = string.Empty;
        message += "『武器錬金』は、２部１章をクリアすると開放されます。\n";

        CreateOkDialog(PanelCommonDialog.TitleType.None, string.Empty, message, (ret)=>{
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) {
                return;
            }
            _dialog.Dismiss();
            _dialog = null;
            Parent.EndAlchemy();
        });
    }

    // 武器錬金の説明
    public void ExplainAlchemy(System.Action<bool> action) {
        // The callback clears _dialog and then always passes true to action, which Update uses to
        // save the first-visit flag.
        string message = string.Empty;
        message += "武器進化アルカナ５枚を素材にして、\n";
        message += "新しい武器進化アルカナを作成できます。\n";
        message += "素材を選択してください。\n";

        CreateOkDialog(PanelCommonDialog.TitleType.CommonBase, "武器を作ろう！", message, (ret)=>{
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) {
                return;
            }
            _dialog.Dismiss();
            _dialog = null;
            action(true);
        });
    }

    /// <summary>
    /// Asserts no dialog is open, then builds one from the common panel prefab; the wrapper only
    /// forwards to a non-null action, so each action must dismiss the dialog and clear _dialog
    /// itself.
    /// </summary>
    private void CreateOkDialog(PanelCommonDialog.TitleType type, string title, string message, System.Action<bool> action) {
        DebugUtils.Assert(_dialog == null, "既に何かのCommonDialogを表示中！");

        GameObject localObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        _dialog = localObj.GetComponent<PanelCommonDialog>();
        _dialog.SetCommonDialog(delegate(bool ret) {
            if (action != null) {
                action(ret);
            }
        }, type, title, message, true, false);
        _dialog.SetOKButtonTxt("OK");
    }
}
