/*
 * Runs the card reward screen. Other screens queue lists of received cards through the static
 * CreateNewCardList and AddCardList calls, and each visit dequeues the oldest list in Start and
 * reveals its cards one by one. Static mode flags set before loading choose an opening effect: a
 * gacha draw, alchemy, or none. Update then drives a state machine through texture loading,
 * optional rare messages, card entry and dismissal, intro dramas, and finally a single-card info
 * view or a received-card list. Finger taps and button callbacks advance the states, and the Done
 * state picks the next sequence from the previous screen's name and resets the static flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Reward cards are built fresh for every card shown. The new-comer, card info, rare message and
/// create-direction panels are built once on first use and reused after that.
/// </summary>
public class SeqReward : MonoBehaviour
{
    //------------------------------------------------------------
    // const
    //------------------------------------------------------------

    //------------------------------------------------------------
    // static property
    //------------------------------------------------------------

    public static int AlchemyEffectPattern  { get; set; }  //休眠石使用、排出リスト表示アニメパターン

    //------------------------------------------------------------
    // static public method
    //------------------------------------------------------------
    public static void AddCardList(CardInfo info)
    {
        // Cards added before any CreateNewCardList call are dropped.
        if (_lastGetCardList != null)
        {
            _lastGetCardList.Add(info);
        }
    }

    /// <summary>
    /// _lastGetCardList always names the most recently queued list. When several lists are queued,
    /// it can differ from the list Start dequeued for display. GetCardListNum, RefineList and
    /// GetListWithIndex all work on the newest one.
    /// </summary>
    public static void CreateNewCardList()
    {
        // The new list becomes the target of AddCardList and is also queued, so cards added later
        // still reach the list this screen takes.
        _lastGetCardList = new List<CardInfo>();
        _getCardListQueue.Enqueue(_lastGetCardList);
    }

    public static void ClearNewCardList()
    {
        if (_lastGetCardList != null)
        {
            // Clear empties the list object in place. When this is also the list being shown, the
            // shown list empties as well.
            _lastGetCardList.Clear();
        }
        // Queued lists that have not been shown yet are discarded as well.
        _getCardListQueue.Clear();
    }

    /// <summary>
    /// Counts only the newest list, not every queued list, and gives 0 before any list has been
    /// created.
    /// </summary>
    public static int GetCardListNum()
    {
        if( _lastGetCardList == null ) { return 0; }
        return _lastGetCardList.Count;
    }

    /// <summary>
    /// Removes from the newest list every card whose ID is not in info. A card that matches any
    /// entry by ID is kept.
    /// </summary>
    public static void RefineList(List<CardInfo> info)
    {
        if (_lastGetCardList == null) { return; }
        for (int i = 0; i < _lastGetCardList.Count; i++)
        {
            CardInfo lastCardInfo = _lastGetCardList[i];
            bool isExit = false;
            // The scan continues after a match, because only whether some entry shares the ID
            // matters.
            for (int x = 0; x < info.Count; x++)
            {
                CardInfo newInfo = info[x];
                if (newInfo.ID == lastCardInfo.ID)
                {
                    isExit = true;
                }
            }

            // Example: IDs [5, 7, 5] refined by [5]. Index 0 is kept, the 7 at index 1 is removed
            // and i drops to 0, then the loop checks the 5 that slid into index 1 and keeps it,
            // leaving [5, 5].
            if (!isExit)
            {
                _lastGetCardList.Remove(lastCardInfo);
                // Step back so the element that moved into the removed slot is checked too.
                --i;
            }
        }
    }


    /// <summary>
    /// Returns cards of the newest list whose ID appears in cardInfoList, deduplicated by idx.
    /// Either list being null gives null.
    /// </summary>
    public static List<CardInfo> GetListWithIndex(List<CardInfo> cardInfoList)
    {
        if (_lastGetCardList == null) { return null; }
        if (cardInfoList == null) { return null; }

        // Keys are idx rather than ID, so two distinct cards sharing an ID both survive, while one
        // card matched by repeated IDs is stored once. Example: cardInfoList IDs [3, 3] against
        // cards idx 10 and idx 11, both with ID 3, gives two results, not four.
        Dictionary<long, CardInfo> items_bak= new Dictionary<long, CardInfo>();
        foreach (CardInfo cardInfoList_item in cardInfoList )
        {
            foreach (CardInfo _lastGetCardList_item in _lastGetCardList)
            {
                if (cardInfoList_item.ID == _lastGetCardList_item.ID)
                {
                    // A card matched by several entries with the same ID is added once.
                    if (items_bak.ContainsKey(_lastGetCardList_item.idx)==false)
                    {
                        items_bak.Add(_lastGetCardList_item.idx, _lastGetCardList_item);
                    }
                }
            }
        }
        // The result follows the dictionary's enumeration order, which .NET does not guarantee to
        // match either input list.
        List<CardInfo> cardInfos_safe = new List<CardInfo>();
        foreach (KeyValuePair<long, CardInfo> item in items_bak)
        {
            cardInfos_safe.Add(item.Value);
        }
        return cardInfos_safe;
    }

    //------------------------------------------------------------
    // Monobehavior methods.
    //------------------------------------------------------------
    void Awake()
    {
        // The reward layer stays hidden until the opening effect finishes or SetCard runs.
        _nullReward.SetActive(false);
        // The fader is shown only for lottery visits, where Start plays it alongside the gacha
        // effect.
        if (_isLottery == false)
        {
            _fader.cachedGameObject.SetActive(false);
        }
        else
        {
            _fader.cachedGameObject.SetActive(true);
        }
        _btnCompose.cachedGameObject.SetActive(false);
        _btnAlchemy.cachedGameObject.SetActive(false);
        _btnSell.cachedGameObject.SetActive(false);
        _showComposeBtn = false;
        _showAlchemyBtn = false;
        _showSellBtn = false;
        // Name of the screen this one was entered from. Start reads it again into _lastSeq for the
        // exit decision.
        string seq = SequenceManager.GetLastSequenceName();
        // Any sequence whose name begins with "Battle" counts as coming from battle.
        bool battle = Regex.IsMatch(seq, @"^Battle.*");
        // Compose is offered outside tutorials, battle, Map and UzuReward. Alchemy and sell are
        // only offered when coming from Present.
        if (SequenceManager.IsTutorial() == false 
            && battle == false 
            && seq != "Map" 
            && seq != "UzuReward")
        {
            _showComposeBtn = true;
        }

        if (SequenceManager.IsTutorial() == false
            && battle == false
            && seq == "Present"
            && DataManager.alchemy.IsAlchemyOpen())
        {
            _showAlchemyBtn = true;
        }

        if (SequenceManager.IsTutorial() == false
            && battle == false
            && seq == "Present")
        {
            _showSellBtn = true;
        }

        // Later code builds panels and cards only while their field is null, so each starts out
        // null here.
        _gachaEffect = null;
        _panelCardInfo = null;
        _panelNewComer = null;
        _panelGetList = null;
        _panelSellList = null;
        _curRewardCard = null;
        _nextRewardCard = null;
        _rareInfoPilica = null;
        _rareInfoYggd = null;
        _partyManager = null;
        _sendToPresentBox = false;
        _showTouchScreen = false;
        // Stays true unless PreloadAlchemy starts the rare bundle coroutine, which sets it back to
        // true once its loads are found.
        _alchemyAssetBundleReady = true;
        // Max matches no case in the Update switch, so Update does nothing with the state until
        // Start or SetCard sets a real one.
        _state = SeqState.Max;
    }

    void Start()
    {
        // Sell reads the cards selected for sale from this manager.
        _partyManager = new PartyManager(false);

        // BGM停止
        SoundManager.GetBgmPlayer().Stop();
        // _lastSeq later decides the sell list, the create-direction panel and the exit screen, so
        // it is captured once here.
        _lastSeq = SequenceManager.GetLastSequenceName();
        
        // 休眠石
        if (_isAlchemy == false)
        {
            AlchemyEffectPattern = 0; //休眠石以外は初期化して無効化
        }

        // Reaching this screen with no queued list ends it at once.
        if (_getCardListQueue.Count == 0)
        {
            DebugUtils.LogError("Rewardに来たのに取得出来るカードがありません");
            // The Done branch in Update then leaves right away, choosing the next screen from
            // _lastSeq set above.
            _state = SeqState.Done;
            return;
        }
        // Each CreateNewCardList call queues one list, and each visit to this screen takes the
        // oldest one.
        _currentGetCardList = _getCardListQueue.Dequeue();

        // Side covers stay hidden while cards are revealed and are shown with the info and list
        // views.
        SetSideCover(false);
        // Hides the shine tween until Loading turns it on for the first card.
        Reset();
        // Counts cards already created by SetCard, so 0 means none yet.
        _currentCardIndex   = 0;

        // Alchemy is only kept on when the list holds at least one weapon-evolve card.
        if (_showAlchemyBtn && _currentGetCardList != null)
        {
            bool isWeaponEvolutionCard = false;
            for (int i = 0; i < _currentGetCardList.Count; i++)
            {
                if (_currentGetCardList[i].type == CardType.WeaponEvolve)
                {
                    isWeaponEvolutionCard = true;
                    break;
                }
            }

            if (isWeaponEvolutionCard)
            {
                _showAlchemyBtn = true;
            }
            else
            {
                _showAlchemyBtn = false;
            }
        }
        else
        {
            _showAlchemyBtn = false;
        }

        // Selling needs at least one card as well as the Present origin checked in Awake.
        if (_currentGetCardList != null && _currentGetCardList.Count > 0 && _showSellBtn)
        {
            _showSellBtn = true;
        }
        else
        {
            _showSellBtn = false;
        }

        // Skip is only useful when more than one card will be revealed.
        if (_currentGetCardList != null && _currentGetCardList.Count > 1)
        {
            _btnSkip.cachedGameObject.SetActive(true);
        }
        else
        {
            _btnSkip.cachedGameObject.SetActive(false);
        }

        // Chosen again for each card in Loading and CardOut through GetGachaEffectType.
        _gachaEffectType = GachaEffectType.None;

        if (_isLottery)
        {
            SequenceManager.ShowLoadingIcon(false);
            _nullReward.SetActive(false);
            // Cards are preloaded while the gacha effect plays. The GachaEffect state in Update
            // waits for IsEffectEnd before creating the first card.
            GameObject obj  = NGUITools.AddChild(_nullGachaEffect, Resources.Load("2D/Prefab/Lottery/PanelGachaEffect") as GameObject);
            _gachaEffect    = obj.GetComponent<PanelGachaEffect>();
            _fader.Play(true);

            PreloadCards();
            _state = SeqState.GachaEffect;
        }
        else if (_isAlchemy)
        {
            GameObject obj      = NGUITools.AddChild(_nullAlchemyEffect, Resources.Load("Effect/Prefab/UE_Weapon_gacha") as GameObject);
            _effectAlchemy      = obj.GetComponent<EffectAlchemy>();
            // The pattern set by the calling screen selects the alchemy effect animation.
            _effectAlchemy.Play(AlchemyEffectPattern);
            // The pattern is consumed by this one effect play, so a later alchemy visit must set
            // it again.
            AlchemyEffectPattern = 0; //休眠石以外は初期化して無効化
            PreloadCards();
            // The rare event assets load alongside the card preloads. The first card's Loading
            // state waits for both.
            PreloadAlchemy();
            _state              = SeqState.AlchemyEffect;
        }
        else
        {
            // Without an opening effect, the first card is created at once, entering
            // SetRewardCard.
            PreloadCards();
            SetCard();
        }
    }

    /// <summary>
    /// Only queues low-priority download requests and returns. Cards wait for their textures later
    /// through IsTextureReady.
    /// </summary>
    private void PreloadCards()
    {
        string path;
        string name = null;

        foreach (CardInfo cardInfo in _currentGetCardList)
        {
            int charaID = cardInfo.ID;
            path        = "Bundle/Card_OrgSize";
            // D5 pads the ID to five digits: ID 42 gives cha_2d_card_00042.
            name        = string.Format("cha_2d_card_{0:D5}", charaID);
            AssetBundleManager.Get().DownloadRequest(typeof(Texture2D), path, name,AssetBundleManager.ePriority.Low, false);

            // Character cards also need the whole-body image and a voice clip.
            if (cardInfo.type == CardType.Chara)
            {
                path = "Bundle/Trimmed_Whole";
                name = string.Format("cha_2d_whole_{0:D5}", charaID);
                AssetBundleManager.Get().DownloadRequest(typeof(Texture2D), path, name, AssetBundleManager.ePriority.Low, false);

                // カードが一枚だけの時は３Ｄデータを読み込み
                if (_currentGetCardList.Count == 1)
                {
                    CharacterFactory.LoadCharacter(charaID, cardInfo.weaponid, false, eCharaType.PLAYER, true);
                }

                //まずはファーストボイスを取得
                string voiceName;
                // Example: with no parameter for ID 42, the fallback name is VOICE_00042_1.
                charaParameter param = DataManager.chara.get(charaID);
                if (param != null)
                {
                    voiceName = param.FirstVoice;
                }
                else
                {
                    voiceName = string.Format("VOICE_{0:D5}_1", charaID);
                }
                // Card voices come from the same Bundle/Voice path that the alchemy rare voice
                // uses.
                AssetBundleManager.Get().DownloadRequest(typeof(AudioClip), 
                                                                 AlchemyVoiceAssetBundlePath, 
                                                                 voiceName, 
                                                                 AssetBundleManager.ePriority.Low, 
                                                                 false);
            }
        }
    }

    private void PreloadAlchemy()
    {
        // The flags are reset first, so the coroutine polls only for assets requested on this
        // visit.
        _rareCharaBundleLoad = false;
        _rareVoiceBundleLoad = false;
      
        daAlchemyEvent alchemyEvent = DataManager.alchemyEvent;

        // With no event data, or an event without a rare, nothing loads and
        // _alchemyAssetBundleReady stays true.
        if (alchemyEvent != null)
        {
            //レアキャラアセットバンドル読み込みリクエスト
            if (alchemyEvent.IsEventRare())
            {
                _rareCharaTextureName = alchemyEvent.GetEventRareTextureName();
                if (string.IsNullOrEmpty(_rareCharaTextureName) == false)
                {
                    //存在チェック
                    if(DataManager.file.isServerFileExists(alchemyEvent.GetAlchemyBundlePath(false),_rareCharaTextureName)==true)
                    {
                        // Existence is checked with GetAlchemyBundlePath(false) and the load uses
                        // GetAlchemyBundlePath(true). The voice check below follows the same
                        // pattern, checking with Voice and loading from Bundle/Voice.
                        AssetBundleManager.Get().LoadRequest(typeof(Texture2D),
                                                             alchemyEvent.GetAlchemyBundlePath(true),
                                                             _rareCharaTextureName,
                                                             AssetBundleManager.ePriority.Low,
                                                             false,
                                                             true);
                        // Set only after a request is made, so the coroutine never polls for an
                        // asset that was not requested.
                        _rareCharaBundleLoad = true;
                    }
                }
                _rareCharaVoiceName = alchemyEvent.GetEventRareVoiceName();
                if (string.IsNullOrEmpty(_rareCharaVoiceName) == false)
                {
                    //存在チェック
                    if(DataManager.file.isServerFileExists(AlchemyVoiceAssetBundleShortPath,_rareCharaVoiceName)==true)
                    {
                        AssetBundleManager.Get().LoadRequest(typeof(AudioClip),
                                                             AlchemyVoiceAssetBundlePath,
                                                             _rareCharaVoiceName,
                                                             AssetBundleManager.ePriority.Low,
                                                             false,
                                                             true);
                        _rareVoiceBundleLoad = true;
                    }
                }
                // Loading is marked not ready only for an event rare, so ordinary alchemy draws do
                // not wait on the coroutine.
                _alchemyAssetBundleReady = false;
                StartCoroutine("LoadAlchemyAssetBundle");
            }
        }
    }

    /// <summary>
    /// Waits for the texture, then the voice, one after the other, and only then marks the assets
    /// ready. With neither flag set, it marks them ready at once.
    /// </summary>
    private IEnumerator LoadAlchemyAssetBundle()
    {
        AssetBundleManager 	bundleManager 	= AssetBundleManager.Get();

        if (_rareCharaBundleLoad)
        {
            _rareCharaTexture2D = null;
            // The coroutine polls one frame at a time until the bundle object exists. A request
            // that never finishes keeps _alchemyAssetBundleReady false, and the Loading state
            // waits on it.
            while (_rareCharaTexture2D == null)
            {
                // The as cast yields null for a missing or differently typed object, so the loop
                // keeps polling.
                _rareCharaTexture2D = bundleManager.GetObject(typeof(Texture2D), _rareCharaTextureName, null) as Texture2D;
                yield return null;
            }
        }

        if (_rareVoiceBundleLoad)
        {
            _rareCharaAudioClip = null;
            while (_rareCharaAudioClip == null)
            {
                _rareCharaAudioClip = bundleManager.GetObject(typeof(AudioClip), _rareCharaVoiceName, null) as AudioClip;
                yield return null;
            }
        }
        _alchemyAssetBundleReady = true;
        yield return null;
    }

    void Update()
    {
        // Back is ignored while input is blocked or during a transition. Otherwise it closes the
        // top layer in order: card info, the sell list, its sort panel, then the received list.
        if (SequenceManager.IsAndroidBack()
            && !SequenceManager.GetBlockFlag()
            && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)
        {
            if (_panelCardInfo != null && !_panelCardInfo.isHide())
            {
                _panelCardInfo.Back();
            }
            else if (_panelSellList != null
                    && _panelSellList.gameObject != null
                    && _panelSellList.IsPanelIn()
                    && !_panelSellList.IsSortListIn())
            {
                OnTapSwitch();
            }
            else if (_panelSellList != null
                    && _panelSellList.gameObject != null
                    && _panelSellList.IsSortListIn())
            {
                _panelSellList.DismissSortPanel();
            }
            else if( _panelGetList != null && _panelGetList.isActiveAndEnabled == true )
            {
                _panelGetList.OnTapOK();
            }
        }
        // Each state does one step per frame. States with no case here (ViewGetList,
        // ViewCharaInfo, FadeWait, SendToPresentBox, Max) wait for a tap, button or transition
        // callback to change the state.
        switch (_state)
        {
            case SeqState.GachaEffect:
                // _gachaEffect is only built in lottery mode, the only path that sets this state.
                if (_gachaEffect.IsEffectEnd())
                {
                    _nullReward.SetActive(true);
                    _gachaEffect.gameObject.SetActive(false);

                    // Creates the first card, which moves the state to SetRewardCard.
                    SetCard();
                }
                break;
            case SeqState.AlchemyEffect:
                // _effectAlchemy is only built in alchemy mode, the only path that sets this
                // state.
                if (_effectAlchemy.IsFinish() == true)
                {
                    _nullReward.SetActive(true);
                    _effectAlchemy.gameObject.SetActive(false);
                    SetCard();
                }
                break;
            case SeqState.SetRewardCard:
                // The progress icon is shown only when the texture is not ready on the first
                // frame.
                if (_curRewardCard == null || _curRewardCard.IsTextureReady() == false)
                {
                    SequenceManager.ShowProgressIcon(true);
                }
                _state = SeqState.Loading;
                break;
            case SeqState.Loading:
                if (_curRewardCard != null && _curRewardCard.IsTextureReady())
                {
                    // In alchemy mode the first card waits for the rare bundle coroutine as well
                    // as its own texture, because GetGachaEffectType reads the loaded texture.
                    if (!_isAlchemy || (_isAlchemy && _alchemyAssetBundleReady == true))
                    {
                        SequenceManager.ShowProgressIcon(false);

                        _shineEffect.cachedGameObject.SetActive(true);
                        _shineEffect.Play(true);

                        // In lottery mode each call rolls a fresh random result, so it is made
                        // once per card and stored in _gachaEffectType.
                        _gachaEffectType = GetGachaEffectType();
                        if ((_isLottery && _gachaEffectType != GachaEffectType.None) 
                            || (_isAlchemy && _gachaEffectType == GachaEffectType.AlchemyChara))
                        {
                            SetRareGachaInfo();
                            _state = SeqState.RareInfo;
                        }
                        else if (_lastSeq == AlchemyAssetBundleShortPath)
                        {
                            // _lastSeq equal to AlchemyAssetBundleShortPath means the player came
                            // from that screen, which gets the create-direction panel before the
                            // card enters.
                            InitCreateDirection();
                            _state = SeqState.CreateDirection;
                        }
                        else
                        {
                            if(_curRewardCard != null)
                            {
                                _curRewardCard.SetCardTexture();
                                _curRewardCard.BringCardIn();
                            }
                            _state = SeqState.CardIn;
                            _showTouchScreen = true;
                        }
                    }
                }
                break;
            case SeqState.RareInfo:
                // Reset every frame. It stays null when no panel for the current effect exists.
                AnimationState anim = null;
                if (_gachaEffectType == GachaEffectType.Pilica)
                {
                    // Both counts as Pilica only for the voice branch below; the animation state
                    // comes from the Yggd panel, whose voice is the one played.
                    anim = _rareInfoPilica.GetComponent<Animation>()["PilicaMessage02"];
                }
                else if (_rareInfoYggd != null)
                {
                    anim = _rareInfoYggd.GetAnimationState();
                }

                // 喋る瞬間を狙う
                if(anim != null && _playVoice){
                    // Each voice fires once: at 0.33 seconds for Pilica, and at 0.50 for Yggd,
                    // Both and the alchemy character. SetRareGachaInfo arms _playVoice before this
                    // state begins.
                    if(_gachaEffectType == GachaEffectType.Pilica){
                        if (anim.time >= 0.33f){
                            SoundManager.GetSePlayer().PlaySE("VOICE_PILICA_01");
                            _playVoice = false;
                        }
                    }else if(_gachaEffectType == GachaEffectType.Yggd || _gachaEffectType == GachaEffectType.Both){
                        if (anim.time >= 0.50f){
                            SoundManager.GetSePlayer().PlaySE("VOICE_YGGD_01");
                            _playVoice = false;
                        }
                    }else if(_gachaEffectType == GachaEffectType.AlchemyChara && anim.time >= 0.50f){
                        daAlchemyEvent alchemyEvent = DataManager.alchemyEvent;
                        if (alchemyEvent != null)
                        {
                            string voiceName = alchemyEvent.GetEventRareVoiceName();
                            if (string.IsNullOrEmpty(voiceName) == false)
                            {
                                SoundManager.GetSePlayer().PlayVoice(voiceName, Vector3.zero, 1.0f);
                            }
                        }
                        // Cleared even when no voice name exists, so the lookup is not repeated
                        // every frame.
                        _playVoice = false;
                    }
                }

                // With no animation, the card comes in at once. Otherwise it comes in 0.7 seconds
                // into the message animation.
                if( anim == null || anim.time >= 0.7f )
                {
                    if(_curRewardCard != null)
                    {
                        _curRewardCard.SetCardTexture();
                        _curRewardCard.BringCardIn();
                    }
                    _state = SeqState.CardIn;
                    _showTouchScreen = true;
                }
                break;
            case SeqState.CreateDirection:
                // The clip state is read every frame from the panel that InitCreateDirection
                // started.
                AnimationState createDirAnim = _panelCreateDirection.GetComponent<Animation>()["CreateMessage01"];

                if (createDirAnim.time >= 0.7f)
                {
                    if(_curRewardCard != null)
                    {
                        _curRewardCard.SetCardTexture();
                        _curRewardCard.BringCardIn();
                    }

                    _state = SeqState.CardIn;
                    _showTouchScreen = true;
                }
                break;
            case SeqState.CardIn:
                // _showTouchScreen makes the touch prompt appear once per card, on the first frame
                // its entry animation is done.
                if (_showTouchScreen && _curRewardCard != null && _curRewardCard.IsCardIn())
                {
                    SequenceManager.ShowTouchPlease(true);
                    _showTouchScreen = false;
                    if (_panelCreateDirection != null)
                    {
                        // The weapon status is filled only after the card has landed.
                        _panelCreateDirection.InitWeaponStatus(_curRewardCard.GetCardInfo());
                    }
                }
                break;
            case SeqState.CardOut:
                // Nothing happens until the dismiss animation has finished.
                if (!_curRewardCard.IsCardOut()){
                    break;
                }
                if (_rareInfoPilica != null && _rareInfoPilica.activeSelf)
                {
                    _rareInfoPilica.GetComponent<Animation>().Stop();
                    _rareInfoPilica.SetActive(false);
                }
                else if (_rareInfoYggd != null && _rareInfoYggd.gameObject.activeSelf)
                {
                    _rareInfoYggd.GetComponent<Animation>().Stop();
                    _rareInfoYggd.gameObject.SetActive(false);
                }

                // The create-direction panel is stopped and hidden before the next card or view
                // appears.
                if (_panelCreateDirection != null)
                {
                    _panelCreateDirection.gameObject.GetComponent<Animation>().Stop();
                    _panelCreateDirection.gameObject.SetActive(false);
                }

                // An intro drama goes first. The card is hidden under the fade, and the new-comer
                // panel takes over.
                if (_curRewardCard.PlayIntroDrama())
                {
                    _state = SeqState.NewCommerEvent;
                    // The state changes before the fade, so this branch is not entered again on
                    // later frames. The card is hidden inside the fade callback.
                    SequenceManager.StartTransition(TransitionType.FadeWait, delegate
                    {
                        _curRewardCard.EnableCard(false);
                        _shineEffect.cachedGameObject.SetActive(false);
                        _panelNewComer.BringPanelIn();
                    });
                }
                else if (_nextRewardCard != null)
                {
                    // The swap waits here for the next card's texture; the state stays CardOut and
                    // this is checked again each frame until it is ready.
                    if (_nextRewardCard.IsTextureReady())
                    {
                        _curRewardCard.gameObject.SetActive(false);
                        _curRewardCard.DestroyCard();
                        NGUITools.Destroy(_curRewardCard.gameObject);
                        // The next card becomes the current one. A further card is only built on
                        // the next tap in CardIn.
                        _curRewardCard = _nextRewardCard;
                        _nextRewardCard = null;

                        _gachaEffectType = GetGachaEffectType();
                        // Unlike the first card, a swapped-in card only gets the rare panel in
                        // lottery mode, so an alchemy rare effect appears only on the first card.
                        if (_isLottery &&
                            _gachaEffectType != GachaEffectType.None)
                        {
                            SetRareGachaInfo();
                            _state = SeqState.RareInfo;
                        }
                        else
                        {
                            _curRewardCard.SetCardTexture();
                            _curRewardCard.BringCardIn();
                            _state = SeqState.CardIn;
                            _showTouchScreen = true;
                        }
                    }
                }
                else if (_currentGetCardList.Count == 1)
                {
                    // With a single card, the present-box notice is shown first, and its OK ends
                    // the sequence.
                    if (_sendToPresentBox)
                    {
                        ShowToPresentBoxInfo(SeqState.Done);
                    }
                    else if (!_curRewardCard.GetCardInfo().is_new && SequenceManager.GetLastSequenceName() == "Lottery")
                    {
                        // A repeat card from Lottery returns straight to the lottery without the
                        // info view.
                        _state = SeqState.Done;
                    }
                    else
                    {
                        _state = SeqState.ViewCharaInfo;
                        if (_panelCardInfo == null)
                        {
                            // If the info panel cannot be built, the sequence ends rather than
                            // showing an empty view.
                            bool success = CreateCharaInfoPanel();
                            if (!success)
                            {
                                _state = SeqState.Done;
                                return;
                            }
                        }
                        // The info view is shown inside the fade callback, with the reward card's
                        // texture and the action buttons the flags allow.
                        SequenceManager.StartTransition(TransitionType.Fade, delegate
                        {
                            _nullReward.SetActive(false);
                            SetSideCover(true);
                            _panelCardInfo.Show(_curRewardCard.GetCardInfo(), _curRewardCard.GetCardTexture());
                            if (_showComposeBtn)
                            {
                                _btnCompose.cachedGameObject.SetActive(true);
                            }
                            if (_showAlchemyBtn)
                            {
                                _btnAlchemy.cachedGameObject.SetActive(true);
                            }
                            if (_showSellBtn)
                            {
                                _btnSell.cachedGameObject.SetActive(true);
                            }
                        });
                    }
                }
                else
                {
                    // Batches go to the received list, passing through the present-box notice
                    // first when the cards are being sent there.
                    if (_sendToPresentBox)
                    {
                        ShowToPresentBoxInfo(SeqState.StartGetList);
                    }
                    else
                    {
                        _state = SeqState.StartGetList;
                    }
                }
                break;
            case SeqState.StartGetList:
                // The state changes before the transition starts, so the list panel is built
                // exactly once.
                _state = SeqState.ViewGetList;
                SequenceManager.StartTransition(TransitionType.Fade, delegate
                {
                    CreateGetListPanel();
                });
                break;
            case SeqState.SwithFadeWait:
                // The first pair means the switch happened on the received list; the second means
                // it happened on the single-card info view. The fade finishes once the panels stop
                // tweening.
                if (_panelGetList != null && _panelSellList != null)
                {
                    if (_panelGetList.isReady() && !_panelSellList.IsTweenAnimation())
                    {
                        SequenceManager.FinishTransition();
                        _state = SeqState.ViewGetList;
                    }
                }
                else if (_panelCardInfo != null && _panelSellList != null)
                {
                    // Either the info panel is already showing or the sell list has stopped
                    // tweening. Both cases end in ViewCharaInfo.
                    if (!_panelCardInfo.isHide())
                    {
                        SequenceManager.FinishTransition();
                        _state = SeqState.ViewCharaInfo;
                    }
                    else if (!_panelSellList.IsTweenAnimation())
                    {
                        SequenceManager.FinishTransition();
                        _state = SeqState.ViewCharaInfo;
                    }
                }
                break;
            case SeqState.NewCommerEvent:
                if (_panelNewComer.IsPlayingEvent())
                {
                    // The reward layer is hidden each frame while the new-comer event plays.
                    _nullReward.SetActive(false);
                }
                else if (_panelNewComer.IsDone())
                {
                    // After an intro, a batch moves on to the next card, and a single card opens
                    // its info view.
                    if (_currentGetCardList.Count > 1)
                    {
                        NextCard();
                    }
                    else
                    {
                        if (_panelCardInfo == null)
                        {
                            bool success = CreateCharaInfoPanel();
                            if (!success)
                            {
                                _state = SeqState.Done;
                                return;
                            }
                        }

                        _state = SeqState.ViewCharaInfo;
                        SequenceManager.StartTransition(TransitionType.Fade, delegate
                        {
                            _panelNewComer.HideEvent();
                            _nullReward.SetActive(false);
                            SetSideCover(true);
                            _panelCardInfo.Show(_curRewardCard.GetCardInfo(), _curRewardCard.GetCardTexture());
                            if (_showComposeBtn)
                            {
                                _btnCompose.cachedGameObject.SetActive(true);
                            }
                            if (_showAlchemyBtn)
                            {
                                _btnAlchemy.cachedGameObject.SetActive(true);
                            }
                            if (_showSellBtn)
                            {
                                _btnSell.cachedGameObject.SetActive(true);
                            }
                        });
                    }

                }
                break;
            case SeqState.GoToCompose:
            case SeqState.GoToAlchemy:
            case SeqState.Done:
                // Read once here. It drives both the tutorial branch and the battle branch below.
                bool chapterStart = DataManager.battle.hasEndingDrama;
                // In a tutorial, the tutorial manager decides the next screen. An ending drama
                // after a battle leads to the event screen and keeps the tutorial from advancing.
                if (SequenceManager.IsTutorial() && TutorialManager.IsTutorialSequence())
                {
                    bool progress = true;
                    if (Regex.IsMatch(_lastSeq, @"^Battle.*") && chapterStart)
                    {
                        // Example: at step TutorialQuest_1 the flag is false, and at every other
                        // step it is true.
                        bool isAppearEntranceMap = TutorialManager.GetCurrentTutorialStep() != TutorialManager.TutorialStep.TutorialQuest_1;
                        SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, isAppearEntranceMap,DataManager.battle.drama, null);
                        SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
                        progress = false;
                    }
                    // Runs for every tutorial exit. progress is false only when the ending drama
                    // path took over.
                    TutorialManager.NextTutorialSequence(progress);
                }
                else if (_state == SeqState.GoToCompose)
                {
                    // The web view instance is destroyed before the compose and alchemy screens
                    // load.
                    WebViewer.DestroyWebViewInstance();
                    // The open mode is a static field read by the compose screen, so it is set
                    // before the change.
                    SeqCompose._sceneOpenMode = SeqCompose.SceneOpenMode.ComposeMain;
                    SequenceManager.ChangeSequence("Compose");
                }
                else if (_state == SeqState.GoToAlchemy)
                {
                    WebViewer.DestroyWebViewInstance();
                    SequenceManager.ChangeSequence("Alchemy", TransitionType.FadeWait);
                }
                else
                {
                    // Otherwise the player returns to the screen they came from, checked in this
                    // order.
                    if (_lastSeq == "Lottery") {
                        SequenceManager.ChangeSequence("Lottery");
                    }
                    else if(_lastSeq == AlchemyAssetBundleShortPath)
                    {
                        SequenceManager.ChangeSequence(AlchemyAssetBundleShortPath);
                    }
                    else if(_lastSeq == "Present")
                    {
                        SequenceManager.ChangeSequence("Present");
                    }
                    else if (_lastSeq == "MultiReward")
                    {
                        SequenceManager.ChangeSequence("MultiReward", TransitionType.FadeWait);
                    }
                    else if (_lastSeq == "Alchemy")
                    {
                        // Alchemyから来た場合Alchemyに戻る
                        SequenceManager.ChangeSequence("Alchemy", TransitionType.FadeWait);
                    }
                    else if(_lastSeq == "UzuReward" && _isReturnUzuResult)
                    {
                        // UzuReward is returned to only when _isReturnUzuResult is set, and then
                        // opens in TemmaGauge mode. Without the flag, it falls through to the
                        // battle check and then Map.
                        SeqUzuReward.SeqStartMode = SeqUzuReward.StartMode.TemmaGauge;
                        SequenceManager.ChangeSequence("UzuReward");
                    }
                    else if (Regex.IsMatch(_lastSeq, @"^Battle.*") && chapterStart)
                    {
                        SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, true, DataManager.battle.drama, null);
                        SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
                    }
                    else
                    {
                        // Any origin not named above, including a battle without an ending drama,
                        // goes to the map.
                        SequenceManager.ChangeSequence("Map");
                    }
                }
                // These statics are cleared so the next visit starts in plain mode unless they are
                // set again. _state set to Max stops this branch from running a second time.
                _isLottery = false;
                _isAlchemy = false;
                _isReturnUzuResult = false;
                _state = SeqState.Max;

                // The list is cleared here; it is the same instance that was queued, so a
                // reference still held through _lastGetCardList sees it empty too.
                _currentGetCardList.Clear();
                break;
        }
    }

    /// <summary>
    /// SendToPresentBox has no case in Update, so the sequence holds until the dialog's OK sets
    /// nextState.
    /// </summary>
    private void ShowToPresentBoxInfo(SeqState nextState)
    {
        _state = SeqState.SendToPresentBox;
        GameObject obj = NGUITools.AddChild(_nullCommonPanel, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();
        dialog.SetCommonDialog(delegate(bool res)
        {
            // The callback may run after this object is gone, so it checks itself before touching
            // any fields.
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null)
            {
                return;
            }
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            dialog.Dismiss(true);
            // The dialog decides where to go next: Done for a single card, or the received list
            // for a batch.
            _state = nextState;
        }, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution",
            "アルカナ所持枠を超えたので\n獲得したアルカナをプレゼントボックスへ送ります",
            true, false);
        dialog.SetOKButtonTxt("OK");
    }

    void OnDestroy()
    {
        StopCoroutine("LoadAssetBundle");
    }

    void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so a disabled screen receives no
        // taps.
        FingerGestures.OnFingerTap += Reward_OnFingerTap;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerTap -= Reward_OnFingerTap;

        if (_rareInfoPilica != null)
        {
            // The Pilica message animation is stopped whenever the screen is disabled.
            _rareInfoPilica.GetComponent<Animation>().Stop();
        }
    }

    //------------------------------------------------------------
    // private method
    //------------------------------------------------------------
    private bool CreateCharaInfoPanel()
    {
        // Returns false when no CharaInfo component exists under the built or reused object.
        // Callers then end the sequence.
        GameObject charaInfoObj;
        // An existing panel is reused so the info view is never instantiated twice.
        Transform find = _nullCharaInfo.transform.FindChild("UI_Root_CharaInfo");
        if (find == null)
        {
            charaInfoObj = NGUITools.AddChild(_nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
            charaInfoObj.name = "UI_Root_CharaInfo";
        }
        else
        {
            charaInfoObj = find.gameObject;
        }
        // true includes inactive children, so a hidden panel is still found.
        CharaInfo[] panel = charaInfoObj.GetComponentsInChildren<CharaInfo>(true);
        if (panel != null && panel.Length > 0)
        {
            _panelCardInfo = panel[0];
            // Initialize runs on every call, including when the object was reused.
            _panelCardInfo.Initialize(_camera, gameObject, CharaInfo.SideMenuType.Reward, _root3D);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs inside a fade callback. It hides the card, intro and shine, shows the side covers and
    /// allowed buttons, then builds the received list from the shown cards.
    /// </summary>
    private void CreateGetListPanel()
    {
        if (_curRewardCard != null)
        {
            _curRewardCard.EnableCard(false);
        }
        if (_panelNewComer != null)
        {
            _panelNewComer.HideEvent();
        }

        _shineEffect.cachedGameObject.SetActive(false);
        _nullReward.SetActive(false);
        SetSideCover(true);

        if (_showComposeBtn)
        {
            _btnCompose.cachedGameObject.SetActive(true);
        }
        if (_showAlchemyBtn)
        {
            _btnAlchemy.cachedGameObject.SetActive(true);
        }
        if (_showSellBtn)
        {
            _btnSell.cachedGameObject.SetActive(true);
        }

        // The touch prompt and progress icon from the reveal phase are cleared for the list view.
        SequenceManager.ShowTouchPlease(false);
        SequenceManager.ShowProgressIcon(false);

        _panelGetList = NGUITools.AddChild(_nullGetList, Resources.Load("2D/Prefab/Reward/Panel_GetCardList") as GameObject).GetComponent<PanelGetCardList>();
        _panelGetList.CreateCardList(gameObject, _currentGetCardList);

        // The sell list is only built when coming from Present, and it starts dismissed until the
        // switch button brings it in.
        if (_lastSeq == "Present")
        {
            _panelSellList = NGUITools.AddChild(_nullGetList, Resources.Load("2D/Prefab/Reward/RewardCharaListPanels") as GameObject).GetComponent<PanelCardListReward>();
            _panelSellList.InitCardList(this.gameObject, PartyManager.ListType.PresentBoxSelling);
            _panelSellList.CreateCardList(PartyManager.ListType.PresentBoxSelling, _currentGetCardList);
            _panelSellList.Dismiss();
        }
    }

    /// <summary>
    /// Creates the card at _currentCardIndex. The first card after a reset becomes the current
    /// card; otherwise it is held as the next card to swap in during CardOut.
    /// </summary>
    private void SetCard()
    {
        // The voice is disarmed for every new card. SetRareGachaInfo arms it again when a rare
        // message plays.
        _playVoice = false;
        // 終了
        if(_currentGetCardList.Count == _currentCardIndex)
        {
            _state = SeqState.Done;
            DebugUtils.Assert(false, "_currentGetCardListNum:" + _currentGetCardList.Count + ",_currentIndex:"+ _currentCardIndex);
            return;
        }
        

        _nullReward.SetActive(true);
        CardInfo curCardInfo = _currentGetCardList[_currentCardIndex];
        // A card gets an intro when it is new or carries a drama.
        bool hasIntro = curCardInfo.is_new || curCardInfo.drama != null;
        bool showIntroVoice = false;
        if (hasIntro)
        {
            if (_panelNewComer == null)
            {
                GameObject newCommerObj = NGUITools.AddChild(_nullNewComer, Resources.Load("2D/Prefab/Reward/Panel_NewCommer") as GameObject);
                _panelNewComer = newCommerObj.GetComponent<PanelNewCommer>();
            }
            // InitPanel's result decides whether the card plays its intro voice.
            showIntroVoice = _panelNewComer.InitPanel(_currentGetCardList[_currentCardIndex]);
        }

        GameObject obj          = NGUITools.AddChild(_nullRewardCard, Resources.Load("2D/Prefab/Reward/RewardCard") as GameObject);
        RewardedCard rewardCard = obj.GetComponent<RewardedCard>();
        // The card receives the rarity effect anchor, the intro flags and the alchemy mode.
        rewardCard.InitCard(_currentGetCardList[_currentCardIndex], 
                            _nullRarityEffect, 
                            hasIntro, 
                            showIntroVoice,
                            _isAlchemy);

        // Skip is hidden on the last card and disabled on any card with an intro, so a skip cannot
        // jump over an intro.
        if (_btnSkip.cachedGameObject.activeSelf)
        {
            // Example: with 3 cards, building the card at index 2 hides Skip.
            if(_currentCardIndex == _currentGetCardList.Count - 1)
            {
                _btnSkip.cachedGameObject.SetActive(false);
            }
            else if (hasIntro)
            {
                _btnSkip.isEnabled = false;
            }
            else
            {
                _btnSkip.isEnabled = true;
            }
        }

        // The first card flagged notOwnedCard makes the whole batch go to the present box, and the
        // upgrade buttons stay hidden from then on.
        if (!_sendToPresentBox && _currentGetCardList[_currentCardIndex].notOwnedCard == true)
        {
            _sendToPresentBox = true;
            _showComposeBtn   = false;
            _showAlchemyBtn   = false;
        }

        // カードが一枚目ならテクスチャを貼り付けに行く
        if (_curRewardCard == null)
        {
            _state = SeqState.SetRewardCard;
            // The first card goes through SetRewardCard and Loading. DestoryCurrentCards clears
            // this field, so a card built after NextCard takes this path too.
            _curRewardCard = rewardCard;
        }
        else //2枚目以降ならロードが終わったかを見る
        {
            // Marked ready here because CardOut checks its texture before swapping it in.
            rewardCard.SetCardReady();
            _nextRewardCard = rewardCard;
        }

        // The index points one past the card just created. With 3 cards, after the first SetCard
        // it is 1, and it equals Count once the third card exists.
        _currentCardIndex++;
    }

    private void NextCard()
    {

        // When every card has been shown, more than one card goes to the received list and a
        // single card ends the sequence.
        if (_currentGetCardList.Count == _currentCardIndex)
        {
            if (_currentGetCardList.Count > 1)
            {
                _state = SeqState.ViewGetList;
                SequenceManager.StartTransition(TransitionType.Fade, delegate
                {
                    // Cards are destroyed under the fade before the list is built.
                    DestoryCurrentCards();
                    CreateGetListPanel();
                });
            }
            else
            {
                _state = SeqState.Done;
            }
        }
        else
        {
            // FadeWait has no Update case. SetCard in the fade callback sets the next state.
            _state = SeqState.FadeWait;
            SequenceManager.StartTransition(TransitionType.Fade, delegate
            {
                DestoryCurrentCards();

                if (_panelNewComer != null)
                {
                    _panelNewComer.HideEvent();
                }
                if (_panelCardInfo != null)
                {
                    // The info panel and side covers are hidden so the next card appears on the
                    // plain reveal layer.
                    _panelCardInfo.Hide();
                    SetSideCover(false);
                }
                SetCard();
            });
        }
    }

    /// <summary>
    /// Each card is hidden, torn down, destroyed and its field cleared, so the next SetCard treats
    /// its card as the first.
    /// </summary>
    private void DestoryCurrentCards()
    {
        if (_curRewardCard != null)
        {
            _curRewardCard.gameObject.SetActive(false);
            _curRewardCard.DestroyCard();
            NGUITools.Destroy(_curRewardCard.gameObject);
            _curRewardCard = null;
        }

        if (_nextRewardCard != null)
        {
            _nextRewardCard.gameObject.SetActive(false);
            _nextRewardCard.DestroyCard();
            NGUITools.Destroy(_nextRewardCard.gameObject);
            _nextRewardCard = null;
        }
    }

    private GachaEffectType GetGachaEffectType()
    {
        if (!_isLottery && !_isAlchemy)
        {
            return GachaEffectType.None;
        }

        if (_isLottery)
        {
            // 演出が出るか判定
            if (!_curRewardCard.isCharacterCard())
            {
                // Non-character cards never show a rare message.
                return GachaEffectType.None;
            }
            int rarity = _curRewardCard.GetRarity();
            // The roll is uniform over 0 to 99. Rarity 4 shows Pilica half the time. Rarity 5
            // splits Pilica and Yggd evenly. Rarity 6 gives 25% Pilica, 50% Yggd and 25% Both.
            int rand = UnityEngine.Random.Range(0, 100);
            // Example: rarity 6 with roll 60 falls in 25 to 74 and gives Yggd. Rarity 3 or 7 gives
            // None whatever the roll.
            switch (rarity)
            {
                case 4:
                    if (rand < 50)
                    {
                        return GachaEffectType.None;
                    }
                    else
                    {
                        return GachaEffectType.Pilica;
                    }
                case 5:
                    if (rand < 50)
                    {
                        return GachaEffectType.Pilica;
                    }
                    else
                    {
                        return GachaEffectType.Yggd;
                    }
                case 6:
                    if (rand < 25)
                    {
                        return GachaEffectType.Pilica;
                    }
                    else if (rand < 75)
                    {
                        return GachaEffectType.Yggd;
                    }
                    else
                    {
                        return GachaEffectType.Both;
                    }
                default:
                    return GachaEffectType.None;
            }
        }
        else if(_isAlchemy)
        {
            daAlchemyEvent alchemyEvent = DataManager.alchemyEvent;
            // The rare alchemy effect needs the texture loaded by LoadAlchemyAssetBundle; without
            // it the card is shown with no rare effect.
            if (alchemyEvent.IsEventRare())
            {
                //アセットバンドル画像はロード出来ていることが前提
                if (_rareCharaTexture2D)
                {
                    // Unity's implicit bool test is false for a null or destroyed texture.
                    return GachaEffectType.AlchemyChara;
                }
            }
            return GachaEffectType.None;
        }
        else
        {
            return GachaEffectType.None;
        }
    }

    /// <summary>
    /// Builds each message panel on first use and rewinds it on reuse, then plays it. Both plays
    /// the Pilica and Yggd panels together.
    /// </summary>
    private void SetRareGachaInfo()
    {
        if (_gachaEffectType == GachaEffectType.Pilica || _gachaEffectType == GachaEffectType.Both)
        {
            if (_rareInfoPilica == null)
            {
                _rareInfoPilica = NGUITools.AddChild(_nullRareInfo, Resources.Load("2D/Prefab/Lottery/Panel_GachaMessage_Pilica") as GameObject);
            }
            else
            {
                _rareInfoPilica.SetActive(true);
                // Reusing the panel rewinds it to frame 0 so the message plays from the start.
                _rareInfoPilica.GetComponent<Animation>().clip.SampleAnimation(_rareInfoPilica, 0);
            }
            _rareInfoPilica.GetComponent<Animation>().Play();
        }

        if (_gachaEffectType == GachaEffectType.Yggd || _gachaEffectType == GachaEffectType.Both)
        {
            if (_rareInfoYggd == null)
            {
                GameObject obj = NGUITools.AddChild(_nullRareInfo, Resources.Load("2D/Prefab/Lottery/Panel_GachaMessage_Yggd") as GameObject);
                _rareInfoYggd = obj.GetComponent<PanelGachaMessage>();
                // Gacha mode needs no texture or comment, so both are passed as null.
                _rareInfoYggd.Initialize(PanelGachaMessage.Mode.Gacha,null,null);
            }
            else
            {
                _rareInfoYggd.gameObject.SetActive(true);
                // A reused panel is reset so its message plays again from the start.
                _rareInfoYggd.Reset();
            }
            _rareInfoYggd.AnimationPlay();
        }
        
        if (_gachaEffectType == GachaEffectType.AlchemyChara && _rareCharaTexture2D != null)
        {
            // The Yggd panel is shared with the alchemy effect. If it was already built, it keeps
            // the mode and texture it was first set up with.
            if (_rareInfoYggd == null)
            {
                daAlchemyEvent alchemyEvent = DataManager.alchemyEvent;
                string commentContents = null;
                if (alchemyEvent != null)
                {
                    commentContents = alchemyEvent.GetEventRareCommentContents();
                }
                GameObject obj = NGUITools.AddChild(_nullRareInfo, Resources.Load("2D/Prefab/Lottery/Panel_GachaMessage_Yggd") as GameObject);
                _rareInfoYggd = obj.GetComponent<PanelGachaMessage>();
                // The alchemy message shows the loaded rare texture and the event's comment, which
                // stays null without event data.
                _rareInfoYggd.Initialize(PanelGachaMessage.Mode.Alchemy,_rareCharaTexture2D,commentContents);
            }
            else
            {
                _rareInfoYggd.gameObject.SetActive(true);
                _rareInfoYggd.Reset();
            }
            _rareInfoYggd.AnimationPlay();
        }

        // Arms the one-shot voice for the RareInfo state.
        _playVoice = true;
    }

    /// <summary>
    /// Built once, then only its animation is replayed for each card that reaches CreateDirection.
    /// </summary>
    private void InitCreateDirection()
    {
        if (_panelCreateDirection == null)
        {
            GameObject obj = NGUITools.AddChild(_nullCreateDirection, Resources.Load("2D/Prefab/Blacksmith/Panel_CreateDirection") as GameObject);
            _panelCreateDirection = obj.GetComponent<PanelCreateDirection>();
            _panelCreateDirection.Initialize();
        }

        _panelCreateDirection.gameObject.GetComponent<Animation>().Play();
    }

    private void Reset()
    {
        // Rewinds the shine tween before it is hidden.
        _shineEffect.Reset();
        _shineEffect.cachedGameObject.SetActive(false);
    }

    private void SetSideCover(bool set)
    {
        // Every entry of _sideCover is toggled together.
        for( int i=0; i < _sideCover.Length; ++i )
        {
            _sideCover[i].SetActive(set);
        }
    }

    /// <summary>
    /// Shows a card's info over the received list, hiding the list and the action buttons. If the
    /// panel cannot be built, the sequence ends instead.
    /// </summary>
    private void SetCharaInfoPanel(CardInfo info)
    {
        if (_panelCardInfo == null)
        {
            bool success = CreateCharaInfoPanel();
            if (!success)
            {
                _state = SeqState.Done;
                return;
            }
        }
        // Assumes the received list exists; this is called from the list view.
        _panelGetList.gameObject.SetActive(false);

        _btnCompose.cachedGameObject.SetActive(false);
        _btnAlchemy.cachedGameObject.SetActive(false);
        _btnSell.cachedGameObject.SetActive(false);

        if (_panelCardInfo != null)
        {
            // This overload gets only the card info, with no reward card texture.
            _panelCardInfo.Show(info);
        }
    }

    //------------------------------------------------------------
    // private callback
    //------------------------------------------------------------
    void Reward_OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        // Taps only matter while a card is in or during a new-comer event. Other states ignore
        // them.
        switch (_state)
        {
            case SeqState.CardIn:
                RaycastHit hit = UICamera.lastHit;
                // A tap that lands on an enabled skip button is left to the button, so the same
                // tap does not also advance or dismiss the card.
                if (hit.collider != null && hit.collider == _btnSkip.GetComponent<Collider>()
                    && _btnSkip.GetComponent<Collider>().enabled)
                {
                    break;
                }
                // The first tap during the entry animation only finishes it.
                if (!_curRewardCard.IsCardIn())
                {
                    _curRewardCard.SkipEffect();
                }
                else if (_panelCreateDirection != null && !_panelCreateDirection.IsAnimationEnd())
                {
                    // A still-playing create-direction animation is skipped next, before the card
                    // can be dismissed.
                    _panelCreateDirection.SkipAnimation();
                }
                else
                {
                    SequenceManager.ShowTouchPlease(false);
                    _showTouchScreen = false;

                    // 初回なら確認ポップアップを出す
                    if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_WEAPON_EVOLVE) && _curRewardCard.GetCardType() == CardType.WeaponEvolve)
                    {
                        // These first-time explanations keep the state at CardIn, so this tap does
                        // not dismiss the card.
                        _curRewardCard.SetFirstWeaponEvolveInfo();
                    }
                    else if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_WEAPON_REINFORCE) && _curRewardCard.GetCardType() == CardType.WeaponReinforce)
                    {
                        _curRewardCard.SetFirstWeaponReinforceInfo();
                    }
                    else if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_LIMIT_BREAK_CARD) && _curRewardCard.GetCardType() == CardType.CharaLimitBreak)
                    {
                        _curRewardCard.SetFirstLimitBreakInfo();
                    }
                    else
                    {
                        bool isIntro = _curRewardCard.PlayIntroDrama();
                        float fDismissTime = 0;
                        if (isIntro)
                        {
                            // A card with an intro drama, or the last card, leaves no next card
                            // queued, so CardOut takes the new-comer branch or the single/list
                            // branch instead of swapping.
                            _nextRewardCard = null;
                            // Dismiss delays are 0.25 seconds for an intro, 0.3 for the last card
                            // and 0.15 otherwise.
                            fDismissTime = 0.25f;
                        }
                        else if (_currentCardIndex == _currentGetCardList.Count)
                        {
                            // Example with 3 cards: the first card's tap sees index 1, builds card
                            // 2 through SetCard and leaves index 2. The third card's tap sees
                            // index 3 and takes this branch.
                            _nextRewardCard = null;
                            fDismissTime = 0.3f;
                        }
                        else
                        {
                            fDismissTime = 0.15f;
                            // The next card is created before the current one is dismissed, so its
                            // texture can load while this card animates out. CardOut swaps it in
                            // once IsTextureReady is true.
                            SetCard();
                        }

                        _curRewardCard.DismissCard(fDismissTime);
                        // CardOut then waits for IsCardOut before any swap or ending.
                        _state = SeqState.CardOut;
                    }
                }
                break;

            case SeqState.NewCommerEvent:
                if (_panelNewComer != null)
                {
                    // The new-comer panel handles the tap itself. The state changes once it
                    // reports done.
                    _panelNewComer.OnTapScreen();
                }
                break;
        }
    }

    // 通常のキャラ情報表示
    private void OnClickExit()
    {
        // _nullCover blocks input to the UI below during the change.
        _nullCover.SetActive(true);
        if (_state == SeqState.ViewGetList)
        {
            SequenceManager.StartTransition(TransitionType.Fade, delegate
            {
                _panelCardInfo.Hide();
                _panelGetList.gameObject.SetActive(true);
                if (_showComposeBtn)
                {
                    _btnCompose.cachedGameObject.SetActive(true);
                }
                if (_showAlchemyBtn)
                {
                    _btnAlchemy.cachedGameObject.SetActive(true);
                }
                if (_showSellBtn)
                {
                    _btnSell.cachedGameObject.SetActive(true);
                }
                // The cover is lifted only after the fade callback has restored the list.
                _nullCover.SetActive(false);
            });
        }
        else
        {
            // When called from a single card's info view, the index already equals Count, so
            // NextCard sets Done.
            NextCard();
        }
    }

    // 通常のキャラ情報表示（フェードなし)
    private void OnClickExitNoFade()
    {
        // Works like OnClickExit, but the panels switch at once without a fade.
        _nullCover.SetActive(true);
        if( _state == SeqState.ViewGetList )
        {
            _panelCardInfo.Hide();
            _panelGetList.gameObject.SetActive(true);
            if (_showComposeBtn)
            {
                _btnCompose.cachedGameObject.SetActive(true);
            }
            if (_showAlchemyBtn)
            {
                _btnAlchemy.cachedGameObject.SetActive(true);
            }
            if (_showSellBtn)
            {
                _btnSell.cachedGameObject.SetActive(true);
            }
            _nullCover.SetActive(false);
        }
        else
        {
            NextCard();
        }
    }

    private void ExitRewardSequence()
    {
        SequenceManager.ShowOSProgressIcon(false);
        // Done then picks the exit screen in Update.
        _state = SeqState.Done;
    }

    /// <summary>
    /// Goes to the compose screen. From a single card's info view, the panel's weapon and lock
    /// change runs first.
    /// </summary>
    private void OnTapCompose()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        SequenceManager.ShowOSProgressIcon(false);

        bool goNext = true;
        if (_panelCardInfo != null)
        {
            _panelCardInfo.StopVoice();
            // The weapon and lock change is applied only in the single-card info view, where no
            // received list exists.
            if (_panelGetList == null)
            {
                // The callback may set goNext to false; only its result, if it is already set when
                // the lambda runs, can stop the change of screen.
                _panelCardInfo.ChangeWeaponAndLock((ret) =>
                {
                    goNext = ret;
                }, false);
            }
        }

        if (goNext)
        {
            _state = SeqState.GoToCompose;
        }
    }

    /// <summary>
    /// Mirrors OnTapCompose but ends in GoToAlchemy, which opens the alchemy screen with FadeWait.
    /// </summary>
    private void OnTapAlchemy()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        SequenceManager.ShowOSProgressIcon(false);

        bool goNext = true;
        if (_panelCardInfo != null)
        {
            _panelCardInfo.StopVoice();
            if (_panelGetList == null)
            {
                _panelCardInfo.ChangeWeaponAndLock((ret) =>
                {
                    goNext = ret;
                }, false);
            }
        }

        if (goNext)
        {
            _state = SeqState.GoToAlchemy;
        }
    }

    /// <summary>
    /// Toggles between the sell list and whichever view it covered, either the received list or the
    /// single card's info, swapping them under a FadeWait transition.
    /// </summary>
    private void OnTapSwitch()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        SequenceManager.ShowOSProgressIcon(false);
        bool goNext = true;
        if (_panelCardInfo != null)
        {
            _panelCardInfo.StopVoice();
            if (_panelGetList == null)
            {
                _panelCardInfo.ChangeWeaponAndLock((ret) =>
                {
                    goNext = ret;
                }, false);
            }
        }

        if (goNext)
        {
            SequenceManager.StartTransition(TransitionType.FadeWait, delegate
            {
                // SwithFadeWait makes Update finish the transition once the panels settle.
                _state = SeqState.SwithFadeWait;
                // The sell list is built on first use if the list view did not build it.
                if (_panelSellList == null && _lastSeq == "Present")
                {
                    _panelSellList = NGUITools.AddChild(_nullGetList, Resources.Load("2D/Prefab/Reward/RewardCharaListPanels") as GameObject).GetComponent<PanelCardListReward>();
                    _panelSellList.InitCardList(this.gameObject, PartyManager.ListType.PresentBoxSelling);
                    _panelSellList.CreateCardList(PartyManager.ListType.PresentBoxSelling, _currentGetCardList);
                    _panelSellList.Dismiss();
                }

                if (_panelSellList != null)
                {
                    // In -> Out
                    if (_panelSellList.IsPanelIn())
                    {
                        if (_panelSellList.GetCurrentListType() == PartyManager.ListType.PresentBoxSelling)
                        {
                            // Leaving the sell list relabels the switch and puts the button back
                            // at y 0.
                            _btnSwichLabel.text = "売却";

                            Vector3 btnPos = _nullButtonSwitch.transform.localPosition;
                            btnPos.y = 0;
                            _nullButtonSwitch.transform.localPosition = btnPos;

                            if (_panelGetList != null)
                            {
                                if (_showAlchemyBtn)
                                {
                                    _btnAlchemy.cachedGameObject.SetActive(true);
                                }
                                if (_showComposeBtn)
                                {
                                    _btnCompose.cachedGameObject.SetActive(true);
                                }
                                if (_panelCardInfo != null)
                                {
                                    _panelCardInfo.Hide();
                                }
                                _panelGetList.BringIn();
                            }
                            else if (_panelCardInfo != null && _curRewardCard != null)
                            {
                                if (_showAlchemyBtn)
                                {
                                    _btnAlchemy.cachedGameObject.SetActive(true);
                                }
                                if (_showComposeBtn)
                                {
                                    _btnCompose.cachedGameObject.SetActive(true);
                                }
                                _panelCardInfo.Show(_curRewardCard.GetCardInfo(), _curRewardCard.GetCardTexture());
                            }
                            _panelSellList.Dismiss();
                        }
                        else if (_panelSellList.GetCurrentListType() == PartyManager.ListType.CheckSelling)
                        {
                            // In the sell check step, the switch steps back to selling instead of
                            // leaving the list.
                            _panelSellList.BackToSell();
                        }
                    }
                    // Out -> In
                    else
                    {
                        _btnSwichLabel.text = "戻る";

                        Vector3 btnPos = _nullButtonSwitch.transform.localPosition;
                        // Entering the sell list moves the switch button down to y -200 and hides
                        // the upgrade buttons.
                        btnPos.y = -200;
                        _nullButtonSwitch.transform.localPosition = btnPos;

                        if (_panelGetList != null && _panelGetList != null)
                        {
                            _panelGetList.Dismiss();
                        }
                        if (_panelCardInfo != null)
                        {
                            _panelCardInfo.Hide(true);
                        }

                        _btnAlchemy.cachedGameObject.SetActive(false);
                        _btnCompose.cachedGameObject.SetActive(false);
                        // The sell list is rebuilt from the current cards each time it comes in.
                        _panelSellList.CreateCardList(PartyManager.ListType.PresentBoxSelling, _currentGetCardList);
                        _panelSellList.BringIn();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Runs after a sale under a FadeWait transition and refreshes the views from the cards that
    /// remain.
    /// </summary>
    private void GoToNext(List<CardInfo> cardInfo)
    {
        SequenceManager.StartTransition(TransitionType.FadeWait, delegate
        {
            _state = SeqState.SwithFadeWait;
            // Once everything is sold the newest list is empty and the sequence ends. Otherwise
            // the list and sell panels are rebuilt from the remaining cards.
            if (_lastGetCardList.Count > 0)
            {
                // Alchemy stays available only while a weapon-evolve card remains among the unsold
                // cards.
                if (_showAlchemyBtn && _currentGetCardList != null)
                {
                    bool isWeaponEvolutionCard = false;
                    // The check reads _lastGetCardList while the panels below are rebuilt from
                    // _currentGetCardList. These are one list when only one list was queued.
                    for (int i = 0; i < _lastGetCardList.Count; i++)
                    {
                        if (_lastGetCardList[i].type == CardType.WeaponEvolve)
                        {
                            isWeaponEvolutionCard = true;
                            break;
                        }
                    }

                    if (isWeaponEvolutionCard)
                    {
                        _showAlchemyBtn = true;
                    }
                    else
                    {
                        _showAlchemyBtn = false;
                    }
                }
                else
                {
                    _showAlchemyBtn = false;
                }

                // これを先にしないとタップダウンのイベント送出が無視される
                DisableAllButtons(false);

                _btnSwichLabel.text = "売却";
                Vector3 btnPos      = _nullButtonSwitch.transform.localPosition;
                btnPos.y            = 0;
                _nullButtonSwitch.transform.localPosition = btnPos;
                if (_panelGetList != null)
                {
                    if (_showAlchemyBtn)
                    {
                        _btnAlchemy.cachedGameObject.SetActive(true);
                    }
                    if (_showComposeBtn)
                    {
                        _btnCompose.cachedGameObject.SetActive(true);
                    }
                    // Old list items are cleared before the list is rebuilt from the remaining
                    // cards.
                    _panelGetList.clearListItems();
                    _panelGetList.CreateCardList(this.gameObject, _currentGetCardList);
                    _panelGetList.BringIn();
                    _panelSellList.CreateCardList(PartyManager.ListType.PresentBoxSelling, _currentGetCardList);
                    _panelSellList.Dismiss();
                }
            }
            else
            {
                // Buttons are enabled again before ending, since Sell disabled them.
                DisableAllButtons(false);
                _state = SeqReward.SeqState.Done;
            }
        });
    }


    private void PlayEffect()
    {
        // Alternates the shine rotation between 0 to -180 and -181 to -359 degrees, so repeated
        // plays go the whole way round.
        if (_shineEffect.direction == AnimationOrTween.Direction.Forward)
        {
            _shineEffect.from = new Vector3(0, 0, -181);
            _shineEffect.to = new Vector3(0, 0, -359);
            // Play(false) runs the tween backwards and sets its direction to Reverse, so the next
            // call takes the other branch.
            _shineEffect.Play(false);
        }
        else
        {
            _shineEffect.from = new Vector3(0, 0, 0);
            _shineEffect.to = new Vector3(0, 0, -180);
            _shineEffect.Play(true);
        }
    }

    private void FadeEnd()
    {
        // Disables and hides the fader once its fade has played.
        _fader.enabled = false;
        _fader.cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Skip button handler. It jumps past cards without an intro and fades straight to the next
    /// card worth showing.
    /// </summary>
    private void Skip()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        SequenceManager.ShowTouchPlease(false);
        SequenceManager.ShowProgressIcon(false);
        _showTouchScreen = false;
        // Skip stops at the next character card that is new or has a drama, so intros are never
        // skipped. If none is left, the index becomes Count and NextCard goes to the list or ends.
        int i = _currentCardIndex;
        // Example: cards [A, item, new chara] with card A in give index 1. The item at 1 is passed
        // over, the loop stops at 2, and NextCard builds the new character under a fade.
        for (; i < _currentGetCardList.Count; i++)
        {
            CardInfo curCardInfo = _currentGetCardList[i];
            if (curCardInfo.type == CardType.Chara && 
                (curCardInfo.is_new || curCardInfo.drama != null))
            {
                break;
            }
        }
        _currentCardIndex = i;
        // Open rare messages and the create-direction panel are closed before moving on.
        if (_rareInfoPilica != null && _rareInfoPilica.activeSelf)
        {
            _rareInfoPilica.GetComponent<Animation>().Stop();
            _rareInfoPilica.SetActive(false);
        }
        else if (_rareInfoYggd != null && _rareInfoYggd.gameObject.activeSelf)
        {
            _rareInfoYggd.GetComponent<Animation>().Stop();
            _rareInfoYggd.gameObject.SetActive(false);
        }
        if (_panelCreateDirection != null)
        {
            _panelCreateDirection.gameObject.GetComponent<Animation>().Stop();
            _panelCreateDirection.gameObject.SetActive(false);
        }

        NextCard();
    }

    private void Sell()
    {
        PartyManager.MemberData[] sellMember = _partyManager.GetSellingCards();
        // Nothing is sold and no sound plays when no card is selected.
        if (sellMember == null || sellMember.Length == 0)
        {
            return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        // Buttons stay disabled during the sale, and GoToNext enables them again.
        DisableAllButtons(true);
        // The sell list panel performs the sale, and GoToNext refreshes the screen afterwards.
        _panelSellList.Sell();
    }

    /// <summary>
    /// Whatever happens in the tutorial check above, the second block sets the final state: every
    /// button ends disabled exactly when disable is true.
    /// </summary>
    private void DisableAllButtons(bool disable)
    {
        if (!SequenceManager.IsTutorial())
        {
            _btnCompose.isEnabled = !disable;
            _btnAlchemy.isEnabled = !disable;
            _btnSell.isEnabled = !disable;
        }
        if (disable)
        {
            _btnCompose.isEnabled = false;
            _btnAlchemy.isEnabled = false;
            _btnSell.isEnabled = false;
        }
        else
        {
            _btnCompose.isEnabled = true;
            _btnAlchemy.isEnabled = true;
            _btnSell.isEnabled = true;
        }
    }
    //------------------------------------------------------------
    // enum
    //------------------------------------------------------------
    private enum GachaEffectType
    {
        None,
        Pilica,
        Yggd,
        /// <summary>
        /// Shows both the Pilica and Yggd panels, and the Yggd voice plays.
        /// </summary>
        Both,
        AlchemyChara,	// 休眠石・レアキャラ
        Max,
    }

    private enum SeqState
    {
        GachaEffect,    // ガチャ演出中
        AlchemyEffect,  // 休眠石演出中
        SetRewardCard,  // カードテクスチャの設定
        Loading,        // テクスチャの読み込み
        RareInfo,       // レア演出
        CreateDirection, // 武器レア度解説演出
        CardIn,         // カードが出てきた
        CardOut,        // カードを消す動作中
        NewCommerEvent, // あたらしく加わる時専用
        StartGetList,   // 全員分持ってきましたの一覧
        /// <summary>
        /// Idle while the received list is shown. Buttons and callbacks move on from here.
        /// </summary>
        ViewGetList,
        ViewCharaInfo, // キャラ詳細
        FadeWait,       // 一枚のキャラの時フェードして削除 と 一覧から戻るとき
        SwithFadeWait, // 売却と切り替える時
        SendToPresentBox, // プレゼントボックスに送った、ダイアログ
        GoToCompose,
        GoToAlchemy,
        Done,
        Max,
    }

    //------------------------------------------------------------
    // public member
    //------------------------------------------------------------
    public Camera            _camera;            //設定なしで動くようにしておく
    public GameObject        _nullGachaEffect;   //ガチャ演出表示先
    public GameObject        _nullRewardCard;    //カード表示先
    public GameObject        _nullRarityEffect;  //カードレアリティエフェクト表示エリア
    public GameObject        _nullCharaInfo;     //キャラ詳細表示先
    public GameObject        _nullNewComer;      //新しく加わる時スクリプト
    public GameObject        _nullGetList;       //獲得したカードの一覧表示先
    public GameObject        _nullRareInfo;      //レアガチャメッセージ
    public GameObject        _nullCommonPanel;   // プレゼントボックスに送るポップアップ表示先
    public GameObject        _nullCreateDirection;//武器レア度解説演出表示先
    public GameObject        _nullCover;    		// すぐ裏にあるUI無効化用
    public GameObject        _nullAlchemyEffect;	// 休眠石演出表示先
    /// <summary>
    /// Fade tween shown only on lottery visits. FadeEnd hides it.
    /// </summary>
    public TweenColor        _fader;
    public GameObject        _nullReward;        // ガチャ演出が終わったら出すのでそれまでサブシーンを表示しないように
    public TweenRotation     _shineEffect;       // レアガチャエフェクト制御
    /// <summary>
    /// Shown only for batches of more than one card. It is hidden on the last card and disabled on
    /// cards with an intro.
    /// </summary>
    public UIButton          _btnSkip;
    public UIButton          _btnCompose;
    public UIButton          _btnAlchemy;
    public UIButton          _btnSell;
    public GameObject        _nullButtonSwitch;  // switch ボタン
    /// <summary>
    /// Toggled together by SetSideCover.
    /// </summary>
    public GameObject[]      _sideCover;
    /// <summary>
    /// Label of the switch button, changed as the sell list comes in or goes out.
    /// </summary>
    public UILabel           _btnSwichLabel;
    /// <summary>
    /// Passed to the info panel's Initialize.
    /// </summary>
    public GameObject        _root3D;

    /// <summary>
    /// These mode flags are static so the calling screen can set them before this one loads. They
    /// are reset in the Done state.
    /// </summary>
    public static bool       _isAlchemy;                //休眠石演出フラグ
    /// <summary>
    /// Set by the calling screen before this one loads. It selects the gacha opening effect and the
    /// lottery rare messages.
    /// </summary>
    public static bool       _isLottery;
    public static bool       _isReturnUzuResult;        // CRIエラー待ちから復帰時のみ遷移元をUzuResultにする

    //------------------------------------------------------------
    // property
    //------------------------------------------------------------
    private static Queue<List<CardInfo>> _getCardListQueue = new Queue<List<CardInfo>>();
    
    //------------------------------------------------------------
    // member valiables.
    //------------------------------------------------------------
    private PanelGachaEffect _gachaEffect;
    /// <summary>
    /// Built on first need by CreateCharaInfoPanel.
    /// </summary>
    private CharaInfo _panelCardInfo;
    private PanelNewCommer _panelNewComer;
    /// <summary>
    /// Non-null means the received list was built. OnTapCompose, OnTapAlchemy and OnTapSwitch use
    /// this to tell the list view from the single-card view.
    /// </summary>
    private PanelGetCardList _panelGetList;
    private PanelCreateDirection _panelCreateDirection;
    /// <summary>
    /// Built only when coming from Present, either with the list view or on the first switch.
    /// </summary>
    private PanelCardListReward _panelSellList;
    /// <summary>
    /// One past the last card created by SetCard. Skip moves it forward.
    /// </summary>
    private int _currentCardIndex;
    /// <summary>
    /// Null before the first SetCard and after DestoryCurrentCards.
    /// </summary>
    private RewardedCard _curRewardCard;
    /// <summary>
    /// Card built ahead while the current card is dismissed. It is null when none is waiting.
    /// </summary>
    private RewardedCard _nextRewardCard;
    private GameObject _rareInfoPilica;
    private PanelGachaMessage _rareInfoYggd; //休眠石共用
    private GachaEffectType _gachaEffectType;
    /// <summary>
    /// One-shot voice flag for the RareInfo state.
    /// </summary>
    private bool _playVoice;
    private SeqState _state;
    private string _lastSeq;
    /// <summary>
    /// Set once any card in the batch is flagged notOwnedCard. It triggers the present-box notice.
    /// </summary>
    private bool _sendToPresentBox;
    private bool _showTouchScreen;
    /// <summary>
    /// Button flags decided in Awake and narrowed in Start, SetCard and GoToNext.
    /// </summary>
    private bool _showComposeBtn;
    private bool _showAlchemyBtn;
    private bool _showSellBtn;
    
    private PartyManager _partyManager;
    
    private bool _rareCharaBundleLoad;                      //休眠石：キャラ画像のバンドル読み込み
    private bool _rareVoiceBundleLoad;                      //休眠石：ボイスのバンドル読み込み
    private string _rareCharaTextureName;
    /// <summary>
    /// Loaded by LoadAlchemyAssetBundle and required for the alchemy rare effect.
    /// </summary>
    private Texture2D _rareCharaTexture2D;
    private string _rareCharaVoiceName;
    private AudioClip _rareCharaAudioClip;
    /// <summary>
    /// In alchemy mode, Loading waits for this before showing the first card.
    /// </summary>
    private bool _alchemyAssetBundleReady;
    
    private const string AlchemyAssetBundlePath = "Bundle/Blacksmith";
    /// <summary>
    /// Also compared with _lastSeq and used as a sequence name.
    /// </summary>
    private const string AlchemyAssetBundleShortPath = "Blacksmith";
    /// <summary>
    /// Full bundle path used for voice requests. The short form below is used for existence checks.
    /// </summary>
    private const string AlchemyVoiceAssetBundlePath = "Bundle/Voice";
    private const string AlchemyVoiceAssetBundleShortPath = "Voice";
	
    private EffectAlchemy _effectAlchemy;                   //休眠石エフェクト
    
    //------------------------------------------------------------
    // static member valiables.
    //------------------------------------------------------------
    static private List<CardInfo> _lastGetCardList;                  //ガチャから出たカードを持ってくる用
    /// <summary>
    /// The list being revealed on this visit, dequeued in Start and cleared in Done. It is static,
    /// so it outlives the screen object.
    /// </summary>
    static private List<CardInfo> _currentGetCardList;
}
