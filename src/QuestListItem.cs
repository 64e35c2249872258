/*
 * Drives one row of a quest list. InitQuestItem fills every label, sprite and icon from a
 * QuestDigest and from DataManager state. Update then does the per-frame work: it retries texture
 * loads through SetQuestIcon while _setIcons is set, steps the clear-effect state machine, counts
 * down time limits, swaps the difficulty and stage labels, and switches colliders by the row's
 * world position. Reveal effects need a fixed order of calls: InitQuestItem marks slots in
 * _effectFlg, SetStepEffect builds one hidden effect object per marked slot, and PlayStepEffect
 * starts the countdown that Update consumes. Execute, SelectMissionIcon and ShowDetail play the
 * touch sound and report back to the parent object, mostly through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestListItem : MonoBehaviour {

    /// <summary>
    /// Panel background. Its sprite name is picked by quest type in InitQuestItem, and its colour
    /// turns gray when the quest cannot be played.
    /// </summary>
    public UISprite _baseSprite;
    public UITexture _IconTex;
    public UILabel _episodeNum;
    public UILabel _titleTxt;
    public UILabel _difficulty;
    public UILabel _stage;
    public TweenScale _tweenStage;
    public TweenScale _tweenStageAt;
    public GameObject _difficult_icon;
    public GameObject _nullDifficulty;
    public TweenScale _tweenDifficulty;
    public TweenScale _tweenDifficultyAt;
    public UILabel _apVal;
    /// <summary>
    /// Step or treasure icon per slot. Its length sets the size of _effectFlg, _compIconName and
    /// _compIconAtlas in Awake, and _itemTexture and _clearIconTex are indexed with the same slot
    /// number, so they need at least as many entries.
    /// </summary>
    public UISprite[] _clearIcon;
    public UITexture[] _itemTexture;
    public UITexture[] _clearIconTex;
    public GameObject _nullClearEffect;
    /// <summary>
    /// Reward display configured by SetTreasureBoxType. Whether it is enabled also decides whether
    /// _bonusLogo can show.
    /// </summary>
    public RewardItemIcon _rewardIcon;
    public UISprite _bonusLogo;
    public UISprite _newIcon;
    public UIAtlas _mapAtlas;
    public UIAtlas _itemAtlas;
    /// <summary>
    /// Kept disabled while InitQuestItem changes colours, and re-enabled as the last step of that
    /// method.
    /// </summary>
    public NGUIColorInheritance _inheritColor;
    public GameObject _nullBigField;
    public GameObject _nullCheckBox;
    public GameObject _nullWaveInfo;
    public UILabel[] _txtWaveNum;
    public GameObject _missionIcon;
    public GameObject _missionIconEffect;
    public GameObject _nullMissionNo;
    public UILabel _txtMissionNo;
    public TweenTransform _missionEffectTween;
    public GameObject _missionEffect;
    /// <summary>
    /// Enabled and disabled together by UpdateCollider. GetBtnCollider returns the first entry,
    /// cast with "as", so it returns null if that entry is not a BoxCollider.
    /// </summary>
    public Collider[] _colliders;
    public GameObject _nullExtraInfoR;
    public GameObject[] _infoBaseR;  // 0:普通 1:Info2つ分
    public GameObject _nullTimeLimit;
    public GameObject _nullContinueNum;
    public GameObject _noContinueTxt;
    public UILabel[] _txtTimeLeft;  //出現位置が異なる為2ラベル。表示されてる方を使用する
    public UILabel[] _txtContinueNum;
    public GameObject _nullExtraInfoL;
    public TweenScale _tweenExtraTxt;
    public UILabel[] _extraInfoTxt;  //出現位置が異なる為2ラベル。表示されてる方を使用する
    public UILabel _collaboStoryTag;   // 飛び出すシリーズアイコンのコラボシリーズタグ
    public UILabel _collaboStoryTag_2; // シリーズエピソードナンバーのコラボタグ
    /// <summary>
    /// _iconAtlas2 is searched first for an item sprite, and this atlas is the fallback when the
    /// sprite name is not found there.
    /// </summary>
    public UIAtlas _iconAtlas1;
    public UIAtlas _iconAtlas2;

    // クエスト詳細
    public GameObject _nullLimitedIcon;
    public UISprite _limitedIconBase;
    // コスト制限
    public GameObject _costRegulation;
    public UILabel _costNum;
    public UILabel _costShadow;
    // レア制限
    public GameObject _rareRegulation;
    public UISprite _rare;
    // 職業制限
    public GameObject _jobRegulation;
    public GameObject _jobCategory1;
    public UISprite _jobCat1First;
    public GameObject _jobCategory2;
    public UISprite _jobCat2First;
    public UISprite _jobCat2Second;
    // 制限タイプ
    public UISprite _limitedCompare;
    // コストキャラタイプ
    public GameObject _nullLimitCharaCost;
    public UILabel _limitCharaCostNum;
    public UILabel _limitCharaCostNumShadow;
    // ホーム制限
    public GameObject _nullLimitHome;
    public UILabel[] _limitHome;
    public UILabel[] _limitHomeShadow;

    public GameObject _nullPickUp;
    /// <summary>
    /// List-row hit area. InitQuestItem switches it between the default and pickup geometry.
    /// </summary>
    public BoxCollider _colliderList;

    /// <summary>
    /// Parent for the detail dialog. It is found by name on first use in CreateCommonDialog and
    /// kept afterwards.
    /// </summary>
    private GameObject	    _nullCommonDialog	= null;
    private PanelCommonDialog _commonDialog     = null;
    private bool            _isShowDetail       = false; // 詳細フラグ
    
    private Transform       _myTrans            = null;
    /// <summary>
    /// Supplies quest and card icon textures by name, plus a dummy texture shown while a real one
    /// is not yet available.
    /// </summary>
    private MapTextureManager _mapTexManager    = null;
    private GameObject      _parentObj          = null;
    /// <summary>
    /// Quest data for the row. Update and SetQuestIcon read it, so InitQuestItem has to run before
    /// the time-limit panel or a quest icon name can be active.
    /// </summary>
    private QuestDigest     _questDigest        = null;
    /// <summary>
    /// Empty means no quest icon is waiting. SetQuestIcon looks up the texture by this name each
    /// time it runs.
    /// </summary>
    private string          _questIconName      = null;
    /// <summary>
    /// World-space y limits used by UpdateCollider. A row whose transform is above _borderTop or
    /// below _borderBtm loses its colliders.
    /// </summary>
    private readonly float _borderTop = 1.2f;
    private readonly float _borderBtm = -1.4f;

    /// <summary>
    /// Per-slot name waiting to be drawn once loaded or revealed. An empty string means nothing is
    /// pending for that slot.
    /// </summary>
    private string[]    _compIconName       = null;
    /// <summary>
    /// Tells Update and SetQuestIcon whether the pending name in the same slot is a card texture or
    /// an atlas sprite.
    /// </summary>
    private AtlasType[] _compIconAtlas      = null;
    /// <summary>
    /// Box that item sprites are fitted into. Only x and y are used for fitting, and InitFreeQuest
    /// also assigns it as a whole local scale.
    /// </summary>
    private readonly Vector3 _compIconSize  = new Vector3 (32.0f, 32.0f, 1.0f);

    /// <summary>
    /// Effect objects made by SetStepEffect, one for each slot flagged in _effectFlg, kept in slot
    /// order.
    /// </summary>
    private List<GameObject> _objClearEffect    = null;
    /// <summary>
    /// Marks slots that get a reveal effect. SetQuestIcon skips a flagged slot until Update clears
    /// its flag.
    /// </summary>
    private bool[] _effectFlg       = null;
    /// <summary>
    /// Set when this quest was cleared in the play just finished. It lengthens each effect wait by
    /// 0.2 s, makes Update tell the parent after the effect, and makes Execute ignore taps.
    /// </summary>
    private bool   _cleared         = false;

    /// <summary>
    /// False when the quest is locked, not yet open or expired. Execute then ignores taps, and
    /// SetTreasureBoxType uses it for the logo colour.
    /// </summary>
    private bool  _isPlayable = true;
    /// <summary>
    /// While true, Update calls SetQuestIcon every frame. SetQuestIcon clears it once every pending
    /// texture has loaded.
    /// </summary>
    private bool  _setIcons = false;

    /// <summary>
    /// Max means idle. IsEffectPlaying reports true in Waiting and Playing.
    /// </summary>
    private ClearEffectState _effectState = ClearEffectState.Max;
    /// <summary>
    /// Seconds left in the current Waiting or Playing phase, counted down by Time.deltaTime.
    /// </summary>
    private float _counter = 0.0f;

    /// <summary>
    /// Texts rotated in the left extra-info panel. Only TweenExtraTxt reads it after setup.
    /// </summary>
    private List<string> _extraInfoList = null;
    private int _curInfoIdx = 0;   //表示している製薬情報表示のインデックス

    /// <summary>
    /// Holds the index returned by DataManager.missionlist.IsMissionExist, not a mission's own id.
    /// A value of -1 means the row has no mission.
    /// </summary>
    private int _missionId = -1;
    /// <summary>
    /// While true, SetMissionIcon leaves the icon as it is and SelectMissionIcon ignores taps.
    /// </summary>
    private bool _playMissionClearEffect = false;
    
    /// <summary>
    /// Outline colours for the AP label. Red goes with the 02 panel, blue with the 01 panel and
    /// green with the 03 panel.
    /// </summary>
    private readonly Color _txtEffColRed    = new Color (1.0f, 0.0f, 0.0f, 0.678f);
    private readonly Color _txtEffColGreen  = new Color (0.0f, 1.0f, 0.0f, 0.678f);
    private readonly Color _txtEffColBlue   = new Color (0.0f, 0.0f, 1.0f, 0.678f);
    /// <summary>
    /// AP text colour when the AP multiplier is below 1.
    /// </summary>
    private readonly Color _txtColBonus     = new Color( 1.0f, 0.50f, 0.50f, 1.0f);
    /// <summary>
    /// Alpha for step slots that are not yet filled.
    /// </summary>
    private readonly float _disabledAlpha = 0.784f;

    /// <summary>
    /// Phases of the step and treasure reveal effect that Update steps through.
    /// </summary>
    private enum ClearEffectState {
        Waiting,
        Playing,
        Max
    };

    /// <summary>
    /// Seconds each of the difficulty and stage labels stays on screen before the tweens swap them.
    /// </summary>
    private static readonly float stageDipsCount = 3.0f;
    private float _fDispCounter = 0.0f;

    /// <summary>
    /// Which of the difficulty or stage labels is currently shown. MAX is never assigned here.
    /// </summary>
    private enum DispSubType
    {
        Difficulty,
        Stage,
        MAX,
    }
    private DispSubType _dispSubType = DispSubType.Difficulty;   

    /// <summary>
    /// Only Item and Card are assigned to slots. Card means a texture loaded by name, and Max marks
    /// a slot with nothing pending.
    /// </summary>
    private enum AtlasType {
        Map,
        Item,
        Card,
        Max
    };
    /// <summary>
    /// Map-atlas sprites for a filled step, an empty step and an unopened treasure box.
    /// </summary>
    private readonly string _stepFill = "main_gui_Progress_Fill_01";
    private readonly string _stepEmpty = "main_gui_Progress_Empty_01";
    private readonly string _unknownBox = "main_gui_ItemQ_01";

    /// <summary>
    /// Default and pickup geometry for _colliderList. Both have their right edge at x = -3 (for
    /// example -268 + 530/2 and -308 + 610/2), so the pickup variant only reaches 80 units further
    /// to the left.
    /// </summary>
    private static readonly Vector3 defaultListCenter = new Vector3(-268.0f, 0.0f, -1.0f);
    private static readonly Vector3 defaultListSize = new Vector3(530.0f, 184.0f, 0.0f);

    private static readonly Vector3 pickupListCenter = new Vector3(-308.0f, 0.0f, -1.0f);
    private static readonly Vector3 pickupListSize = new Vector3(610.0f, 184.0f, 0.0f);

    //クエスト詳細情報
    private enum ItemIcon
    {
        TreasureBox_Normal,   //宝箱（銅）
        TreasureBox_Silver,   //宝箱（銀）
        TreasureBox_Gold,     //宝箱（金）
        TreasureBoxOpen_Normal,   //開いた宝箱（銅）
        TreasureBoxOpen_Silver,   //開いた宝箱（銀）
        TreasureBoxOpen_Gold,     //開いた宝箱（金）
        AbilityArousal,    //能力解放
        Stone,             //解放石
        Arcana_Normal,     //アルカナチップ（銅）
        Arcana_Silver,     //アルカナチップ（銀）
        Arcana_Gold,       //アルカナチップ（金）
        Max,
    }
    /// <summary>
    /// One sprite name per ItemIcon value before Max, in the same order, so a value cast to int can
    /// index this array.
    /// </summary>
    private readonly string[] IconSpriteName = new string[] { "btl_gui_tresure_info_01",
                                                        "btl_gui_tresure_info_02",
                                                        "btl_gui_tresure_info_03",
                                                        "btl_gui_tresuer_info_01_open",
                                                        "btl_gui_tresuer_info_02_open",
                                                        "btl_gui_tresuer_info_03_open",
                                                        "main_gui_icon_skill_01",
                                                        "main_gui_icon_stone_M_01",
                                                        string.Empty,   //アルカナ
                                                        "main_gui_icon_arcana_M_02",
                                                        "main_gui_icon_arcana_M_03",
                                                         };

    //--------------------------------------------------------------------------------
    // 初期化.
    //--------------------------------------------------------------------------------
    void Awake ()
    {
        // Cached because UpdateCollider reads the position every frame.
        _myTrans = transform;

        _effectState = ClearEffectState.Max;
        _counter = 0.0f;
        _fDispCounter = 0.0f;
        _dispSubType = DispSubType.Difficulty;

        _objClearEffect = new List<GameObject>();

        // These arrays take their size from _clearIcon, so _clearIcon must already be assigned
        // when Awake runs.
        _effectFlg = new bool[_clearIcon.Length];

        _questIconName = string.Empty;

        _compIconName = new string[_clearIcon.Length];
        _compIconAtlas = new AtlasType[_clearIcon.Length];

        // エクストラ情報
        _extraInfoList = null;

        // Stays off until InitQuestItem has set all colours.
        _inheritColor.enabled = false;

        _setIcons = false;

        _commonDialog = null;
        _isShowDetail = false;
        _missionId = -1;
    }

    //--------------------------------------------------------------------------------
    // 更新.
    //--------------------------------------------------------------------------------
    void Update ()
    {
        // Runs before anything else, so the row can only be touched while it is inside the visible
        // band.
        UpdateCollider ();

        // Set by InitQuestItem and again whenever a card texture was not ready, so texture loading
        // is retried each frame until everything has arrived.
        if( _setIcons ){
            SetQuestIcon ();
        }

        switch( _effectState ){
        case ClearEffectState.Waiting:
            // Step effects fire after the delay given to PlayStepEffect. Each flagged slot resets
            // the counter to 0.3 s, or 0.5 s when the quest was just cleared. The Playing state
            // then waits that long before telling the parent.
            _counter -= Time.deltaTime;
            if( _counter <= 0.0f ){
                Vector3		pos;
                Transform	trans;

                // effIdx counts only flagged slots, while i walks every slot. The two only meet
                // when all slots are flagged.
                int effIdx = 0;
                Texture2D tex = null;
                for( int i = 0; i < _effectFlg.Length; ++i ){
                    if( _effectFlg[i] == false ){
                        continue;
                    }
                    // _objClearEffect holds one object per true entry in _effectFlg, in index
                    // order, as built by SetStepEffect. effIdx therefore walks both lists
                    // together. Flags set after SetStepEffect would run past the end of the list.
                    _objClearEffect[effIdx].SetActive( true );
                    _counter = 0.3f;
                    if( _cleared == true ){
                        _counter += 0.2f;
                    }
                    float lifetime = _objClearEffect[effIdx].GetComponent<Animation>().clip.length;
                    // Each effect object is destroyed after its animation clip length, so the list
                    // can be cleared right after this loop.
                    Destroy( _objClearEffect[effIdx], lifetime );
                    effIdx++;

                    // A non-empty _compIconName means a reward revealed by the effect. An empty
                    // one means a quest step that has just been filled in.
                    if( _compIconName[i].Length > 0 ){
                        // A card reward replaces the sprite with a texture. Other rewards are
                        // drawn from an atlas or a material texture.
                        if( _compIconAtlas[i] == AtlasType.Card ){
                            _clearIcon[i].cachedGameObject.SetActive(false);
                            _clearIconTex[i].cachedGameObject.SetActive(true);
                            _clearIconTex[i].enabled = false;
                            tex = _mapTexManager.GetIconTexture( _compIconName[i] );
                            if( tex != null ){
                                _clearIconTex[i].mainTexture = tex;
                                // The pending name is cleared only once the texture has loaded. If
                                // it has not loaded yet, a dummy texture is shown and _setIcons
                                // lets SetQuestIcon try again on later frames.
                                _compIconName[i] = string.Empty;
                            }else{
                                _clearIconTex[i].mainTexture = _mapTexManager.GetDummyIconTex();
                                _setIcons = true;
                            }
                            _clearIconTex[i].enabled = true;
                        }else{
                            // Only InitFreeQuest stores a non-empty pending name, and it runs only
                            // when eneset_treasure is non-null, so this array exists and covers
                            // slot i.
                            ItemDetail[] itemAry = _questDigest.eneset_treasure;
                            string spriteName = string.Empty;
                            string intensityQ = string.Empty;
                            // The sprite name returned here is used only to choose the atlas. The
                            // displayed name is the _compIconName value stored by InitFreeQuest
                            // from the same call.
                            ItemTreasureBox.GetIconName( itemAry[i], out spriteName, out intensityQ );
                            // Item ids from 5000 to 6999 are weapon materials. They are drawn as a
                            // texture loaded from Resources, not as an atlas sprite.
                            if( itemAry[i].type == TreasureKind.item && 5000 <= itemAry[i].id && itemAry[i].id <= 6999 )
                            {
                                _itemTexture[i].cachedGameObject.SetActive(true);
                                _clearIcon[i].cachedGameObject.SetActive(false);
                                // The material record supplies the Resources path of the texture
                                // to show in place of the sprite.
                                WeaponMaterialData	materialData = DataManager.weaponRecipe.GetMaterialDataByItemID(itemAry[i].id);
                                Texture2D			itemTex = Resources.Load(materialData.GetFilePath()) as Texture2D;
                                _itemTexture[i].mainTexture = itemTex;
                            }else{
                                // Sprites are looked up in _iconAtlas2 first, and _iconAtlas1 is
                                // the fallback.
                                if( _iconAtlas2.GetSprite( spriteName ) != null ){
                                    _clearIcon[i].atlas = _iconAtlas2;
                                }else{
                                    _clearIcon[i].atlas = _iconAtlas1;
                                }
                                _itemTexture[i].cachedGameObject.SetActive(false);
                                _clearIcon[i].cachedGameObject.SetActive(true);
                                _clearIcon[i].spriteName = _compIconName[i];
                                _clearIcon[i].enabled = true;
                                _clearIcon[i].MakePixelPerfect();
                                Vector3 size = _clearIcon[i].cachedTransform.localScale;
                                float raito = 0.0f;
                                // The icon is scaled so its longer side fits the 32-unit box while
                                // keeping its aspect ratio. For example, 64x32 becomes 32x16.
                                raito = ( size.y > size.x ) ? size.y : size.x;
                                size.x = _compIconSize.x * ( size.x / raito );
                                size.y = _compIconSize.y * ( size.y / raito );
                                _clearIcon[i].cachedTransform.localScale = size;
                            }
                            // The revealed icon moves to z -1, while the closed-box placeholder
                            // sat at z 0 in InitFreeQuest.
                            trans = _clearIcon[i].cachedTransform;
                            pos = trans.localPosition;
                            pos.z = -1.0f;
                            trans.localPosition = pos;
                        }
                    }else{
                        // A step slot whose effect fires changes from the empty sprite at reduced
                        // alpha to the filled sprite at full alpha.
                        _clearIcon[i].spriteName = _stepFill;
                        _clearIcon[i].MakePixelPerfect();
                        _clearIcon[i].alpha = 1.0f;
                    }

                    // Clearing the flag lets SetQuestIcon handle any card texture in this slot
                    // that is still loading.
                    _effectFlg[i] = false;
                }
                // The objects are already scheduled for destruction, so the references are dropped
                // to prepare the list for the next SetStepEffect.
                _objClearEffect.Clear();
                // _counter now holds the wait set by the last flagged slot, 0.3 s or 0.5 s, which
                // Playing then counts down.
                _effectState = ClearEffectState.Playing;
            }
            break;
        case ClearEffectState.Playing:
            _counter -= Time.deltaTime;
            if( _counter <= 0.0f ){
                if( _cleared == true ){
                    // The parent is told about the clear only after the effect has finished
                    // playing.
                    _parentObj.SendMessage( "SetClearEffect" );
                }
                // Returning to Max makes IsEffectPlaying report false.
                _effectState = ClearEffectState.Max;
            }
            break;
        }
        
        if( _nullExtraInfoR.activeSelf && _nullTimeLimit.activeSelf )
        {
            string timeStr;
            // The remaining seconds are worked out again every frame while the time-limit box is
            // shown. Once the end time has passed, the row becomes unplayable and grey without
            // waiting for the next InitQuestItem.
            int secLeft = _questDigest.flag.time.end - DataManager.getServerTime();
            if( secLeft < 0 ){
                _isPlayable = false;
    
                _newIcon.enabled = false;
                _baseSprite.color = Color.gray;

                timeStr = "受付終了";
            }else{
                timeStr = DataManager.getDiffTime( _questDigest.flag.time.end, true );
            }

            // Both labels get the same text because either one may be the one on screen.
            int len = _txtTimeLeft.Length;
            for( int i = 0; i < len; ++i )
            {    
                _txtTimeLeft[i].text = timeStr;
            }
        }
        
        // When a stage name exists, the difficulty and stage labels swap every 3 seconds through
        // the paired tweens. With an empty stage, the difficulty stays shown.
        if (_stage.text != null && _stage.text.Length > 0)
        {
            _fDispCounter += Time.deltaTime;
            // Both branches need at least 3 s on the counter. For example, the stage shows after 3
            // s, the difficulty returns 3 s later, and the counter restarts at each swap.
            if(_fDispCounter >= stageDipsCount && (int)_dispSubType  == (int)DispSubType.Difficulty )
            {
                _tweenDifficulty.Play(true);
                _tweenDifficultyAt.Play(true);
                _tweenStage.Play(true);
                _tweenStageAt.Play(true);
                _fDispCounter = 0.0f;
                _dispSubType = DispSubType.Stage;
            }
            else if (_fDispCounter >= stageDipsCount && _dispSubType == DispSubType.Stage)
            {
                _tweenDifficulty.Play(false);
                _tweenDifficultyAt.Play(false);
                _tweenStage.Play(false);
                _tweenStageAt.Play(false);
                _fDispCounter = 0.0f;
                _dispSubType = DispSubType.Difficulty;
            }
        }
    }

    /// <summary>
    /// Resets and fills the row for one quest. The component can be reused, so each visual element
    /// that other quests may change is set again here. Callers use SetStepEffect and PlayStepEffect
    /// afterwards to run any reveal effects this marks.
    /// </summary>
    public void InitQuestItem( MapTextureManager texManager, GameObject parent, QuestDigest data )
    {
        // Kept for later use by Update, SetQuestIcon, the effects and the SendMessage calls.
        _mapTexManager = texManager;
        _parentObj = parent;
        _questDigest = data;
        _cleared = false;

        // Cancels any reveal that was still pending from a previous quest.
        _effectState = ClearEffectState.Max;
        // When the stage label was showing, the tweens are played in reverse so the layout matches
        // the Difficulty state set next.
        if( _dispSubType == DispSubType.Stage ){
            _tweenDifficulty.Play(false);
            _tweenDifficultyAt.Play(false);
            _tweenStage.Play(false);
            _tweenStageAt.Play(false);
        }
        _dispSubType = DispSubType.Difficulty;
        _fDispCounter = 0.0f;
        _inheritColor.enabled = false;
        // Colour and playability are reset because earlier branches for another quest may have
        // grayed the row.
        _baseSprite.color = Color.white;
        _isPlayable = true;
        
        //NEWアイコン
        _newIcon.enabled = data.isNewQuest;

        // _nullPickUp is optional. Without it, the row always gets the default collider geometry.
        if( _nullPickUp != null && data.pickup )
        {
            _nullPickUp.gameObject.SetActive( true );
            _colliderList.center = pickupListCenter;
            _colliderList.size = pickupListSize;
        }
        else
        {
            if( _nullPickUp != null )
            {
                _nullPickUp.gameObject.SetActive( false );
            }
            _colliderList.center = defaultListCenter;
            _colliderList.size = defaultListSize;
        }

        _titleTxt.text = data.name;
        
        // Multiplier for the quest's stamina cost.
        float ap = DataManager.various.GetAPBonus( data.quest_id );
        // The AP bonus multiplies the stamina and the result is truncated. For example, stamina 15
        // at 0.5 gives 7. A multiplier below 1 shows the cost in the bonus colour.
        int apVal = (int)(data.stamina * ap );
        if( ap < 1.0f )
        {
            _apVal.color = _txtColBonus;
        }
        else
        {
            _apVal.color = Color.white;
        }
        _apVal.text = apVal.ToString();
        
        // The difficulty text set here can be cleared again further down for an unowned free
        // quest.
        _difficulty.text = data.difficulty.ToString ();

        //ステージ名
        if( data.stepCurrent >= 0 ){
             int step = data.stepCurrent;
            // stepCurrent indexes bg_list and field_type. Both are bounds-checked because they can
            // be shorter than the step count.
            if( data.bg_list != null && step < data.bg_list.Length)
            {
                _stage.text = DataManager.battleinfo.GetBgName(data.bg_list[step]);
            }
            else
            {
                _stage.text = string.Empty;
            }
            //大戦場クエストか
            if (data.field_type != null && step < data.field_type.Length && data.field_type[step] > 0)
            {
                // Shows the big-field marker when the field type for the current step is above 0.
                _nullBigField.SetActive(true);
            }
            else
            {
                _nullBigField.SetActive(false);
            }
        }else{
            // With no current step there is no stage name, so Update never swaps the labels.
            _stage.text = string.Empty;
            _nullBigField.SetActive(false);
        }

        //ごにょり
        Vector3 localScale = _difficulty.cachedTransform.localScale;
        // Difficulty text longer than two characters is squeezed horizontally (x scale 30 instead
        // of 38).
        if (_difficulty.text.Length > 2)
        {
            localScale.x = 30.0f;
        }
        else
        {
            localScale.x = 38.0f;
        }
        _difficulty.cachedTransform.localScale = localScale;
        // Re-shown because the unowned free-quest branch hides it.
        _difficult_icon.SetActive(true);

        // Defaults for normal quests. The infinite-quest branch swaps the check box for the wave
        // display.
        _nullCheckBox.SetActive (true );
        _nullWaveInfo.SetActive (false );
        // Per-slot reveal state is reset here because this component can be reused for another
        // quest.
        for( int i = 0; i < _compIconName.Length; ++i ){
            _effectFlg[i] = false;
            _compIconName[i] = string.Empty;
            _compIconAtlas[i] = AtlasType.Max;
        }
        // Step quests and quests without treasure keep the closed treasure look.
        bool isClosedTreasure = true;

        if( data.eneset_treasure != null ){
            // Treasure quests show treasure slots, and their return value decides the open or
            // closed look.
            isClosedTreasure = InitFreeQuest( data );
        }else{
            // chapter_cnt is the number of step slots to show, and stepCurrent is the number
            // already reached.
            int num = data.chapter_cnt;
            int actionNum = data.stepCurrent;   // 進行中のクエストのみ有効表示
            int prevActionNum = actionNum;
            // For the quest that was just cleared, every step is shown and only the last one is
            // animated. For example, with chapter_cnt 5, steps 0 to 3 are filled and step 4 gets
            // the effect.
            if( data.quest_id == DataManager.quest.lastClearedQuestID ){
                actionNum = num;        // クリア時は、演出で使用するので、この時のみ表示数を上書き
                prevActionNum = num - 1;    // クリアした時は、最後のstepしか表示しない
                _cleared = true;
            }else if( PanelTown._setQuestEffect && 
                    DataManager.quest.lastPlayedQuest != null &&
                    DataManager.quest.lastPlayedQuest.quest_id == data.quest_id ){
                // When returning from a played quest, steps before the earlier progress are drawn
                // filled. The effect then marks step actionNum-1 when progress has moved forward.
                prevActionNum = DataManager.quest.lastPlayedQuest.stepCurrent;
            }
            // Example: returning from play with an earlier stepCurrent of 2 and a new one of 3
            // fills slots 0 and 1, leaves slot 2 empty, and flags slot 2. Update later fills slot
            // 2 when the effect fires.
            for( int i = 0; i < _clearIcon.Length; ++i ){
                // Step rows never use card textures, so they are hidden.
                _clearIconTex[i].cachedGameObject.SetActive(false);

                // Slots beyond chapter_cnt are hidden.
                if( i >= num ){
                    _clearIcon[i].cachedGameObject.SetActive(false);
                }else{
                    _clearIcon[i].cachedGameObject.SetActive(true);
                    _clearIcon[i].enabled = false;
                    _clearIcon[i].atlas = _mapAtlas;
                    if( i < prevActionNum ){
                        _clearIcon[i].spriteName = _stepFill;
                        _clearIcon[i].alpha = 1.0f;
                    }else{
                        _clearIcon[i].spriteName = _stepEmpty;
                        _clearIcon[i].alpha = _disabledAlpha;
                    }
                    _clearIcon[i].enabled = true;

                    _clearIcon[i].MakePixelPerfect();
                }
            }

            // Only the newest step gets the effect. This needs actionNum to be at most
            // _clearIcon.Length, or the index goes out of range.
            if( prevActionNum < actionNum ){
                _effectFlg[(actionNum-1)] = true;
            }
        }

        // Both info panels start hidden. The infinite-quest, time-limit and extra-info branches
        // below turn them on as needed.
        _nullExtraInfoL.SetActive( false );
        _nullExtraInfoR.SetActive( false );


        _collaboStoryTag.cachedGameObject.SetActive(false);
        _collaboStoryTag_2.cachedGameObject.SetActive(false);
        // A dummy texture shows until SetQuestIcon finds the real icon loaded.
        _IconTex.enabled = false;
        _IconTex.mainTexture = _mapTexManager.GetDummyIconTex();
        _IconTex.enabled = true;
        // Hides a limited-entry panel left over from an earlier quest when this one has no entry
        // limit.
        if (_nullLimitedIcon.activeSelf && data.entry_limited == null)
        {
            _nullLimitedIcon.SetActive(false);
        }
        
        // Starts per-frame icon polling in Update, even when no icon name ends up being set.
        _setIcons = true;
		_questIconName = string.Empty;
        {
            string condIconName = string.Empty;
            // Icon priority is the explicit data.icon file, then the file named by the zero-padded
            // quest id (for example, quest 123 gives "QI_000123"), then the limited-entry icon.
            // After that comes the type default set below when the name is still empty.
            string questIcon = string.Format("QI_{0:D6}", data.quest_id);
			// data.icon takes only the "QI_" prefix, unlike the zero-padded id name.
			if( data.icon != null ){
            	condIconName = "QI_" + data.icon;
			}
            // Both candidate files are checked with the server file list under "Town" before they
            // are chosen.
            if( condIconName.Length > 0 && DataManager.file.isServerFileExists( "Town", condIconName ) ){
                _questIconName = condIconName;
            }else if( DataManager.file.isServerFileExists( "Town", questIcon ) ){
                _questIconName = questIcon;
            }else if (data.entry_limited != null)
            {
                _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdLimit);
            }
        }

        if( data.type == QuestType.Main ){
            _baseSprite.spriteName = "main_gui_QuestPanel_02";
            _apVal.effectColor = _txtEffColRed;
            if( _questIconName.Length == 0 ){
                _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdMain );
            }

            // Episode number labels are 1-based. For example, index 3 with step 1 shows "4-2".
            EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc( data.quest_id );
            int step = (episodeDesc.index+1);
            int stepSub = episodeDesc.step+1;

            // Main episodes past index 10 are numbered from 1 again, so index 11 shows as 1-x.
            if (step > 10)//10は章1終端エピソードID
            {
                step -= 10;
            }

            _episodeNum.cachedGameObject.SetActive(true);
            _episodeNum.text = step + "-" + stepSub;

        }else if( data.type == QuestType.Side ){
            _baseSprite.spriteName = "main_gui_QuestPanel_02";
            _apVal.effectColor = _txtEffColRed;
            if( _questIconName.Length == 0 ){
                _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdSide );
            }
            
            EpisodeInfo info = DataManager.episode.getSideStoryEpisodeInfo( data.quest_id );
            EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc( data.quest_id );
            
            // Side-story episode numbers come from the last two digits of the episode id. For
            // example, id 2305 with step 0 gives "6-1".
            int step = (episodeDesc.id % 100)+1;
            int stepSub = episodeDesc.step+1;
            

            _episodeNum.cachedGameObject.SetActive(true);

            // A collaboration episode shows only the step number, with the label moved and
            // enlarged next to the collaboration tag.
            if(info.collabo)
            {
                _collaboStoryTag_2.cachedGameObject.SetActive(true);
                _episodeNum.cachedTransform.localPosition = new Vector3(-445.0f,-20.0f,-2.0f);
                _episodeNum.cachedTransform.localScale = new Vector3(70.0f,70.0f,1.0f);

                _episodeNum.text = stepSub.ToString();
            }
            else
            {
                _collaboStoryTag_2.cachedGameObject.SetActive(false);

                _episodeNum.text = step +"-"+stepSub;
            }
        }else if( data.type == QuestType.Free ){
            EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc( data.quest_id );
            // For free quests the episode description's id is used as a card id, both for the icon
            // and for the ownership check.
            int card_id = episodeDesc.id;

            _baseSprite.spriteName = "main_gui_QuestPanel_01";
            _apVal.effectColor = _txtEffColBlue;
            if( _questIconName.Length == 0 ){
                // A card id above 0 uses that card's icon. Otherwise the generic free icon is
                // used.
                if( card_id > 0 ){
                    _questIconName = _mapTexManager.GetIconTexName( card_id );
                }else{
                    _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdFree );
                }
            }

            _episodeNum.cachedGameObject.SetActive(false);

            // Free quests tied to a card the player does not own are greyed out, cannot be played,
            // and hide their title, difficulty and stage.
            if( DataManager.user.player.IsOwnedCard( card_id ) == false ){
                _isPlayable = false;
                _baseSprite.color = Color.gray;

                _titleTxt.text = "？？？ （いつか出会う）";
                _difficult_icon.SetActive(false);
                _difficulty.text = string.Empty;
                _stage.text = string.Empty;
            }
        }else if( data.type == QuestType.Campaign ){
            _baseSprite.spriteName = "main_gui_QuestPanel_01";
            _apVal.effectColor = _txtEffColBlue;
            if( _questIconName.Length == 0 ){
                _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdChain );
            }

            int majorNum = 0, minorNum = 0;
            // The campaign index lookup fills both parts of the "major-minor" label.
            DataManager.episode.getCampaginIndex( data.quest_id, out majorNum, out minorNum );

            _episodeNum.cachedGameObject.SetActive(true);
            _episodeNum.text = majorNum + "-" + minorNum;
        }else if( data.type == QuestType.Event && data.eneset_treasure == null ){
            _baseSprite.spriteName = "main_gui_QuestPanel_02";
            _apVal.effectColor = _txtEffColRed;
            if( _questIconName.Length == 0 ){
                _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdEvent );
            }

            _episodeNum.cachedGameObject.SetActive(false);
        }else{
            _baseSprite.spriteName = "main_gui_QuestPanel_03";
            _apVal.effectColor = _txtEffColGreen;
            _episodeNum.cachedGameObject.SetActive(false);

            if( data.is_infinite ){
                if( _questIconName.Length == 0 ){
                    _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdChallenge );
                }

                _nullCheckBox.SetActive(false);
                _nullWaveInfo.SetActive(true);
                // The current run state gives the wave reached and the continue count.
                QuestCurrent qCurrent = DataManager.quest.findCurrent( data.quest_id );
                DebugUtils.Assert( data.wave_cnt > 0, "無限クエストなのに、ウェーブ数が取得できていません！" );
                int wave_num = data.wave_cnt;
                int wave_cnt = qCurrent.wave;
                // continue_count is shown less one. A result of 0 turns the wave text red and
                // shows the no-continue label. A negative result hides the right info panel.
                int cont_count = qCurrent.continue_count -1;
                string waveStr = wave_cnt.ToString() + "/" + wave_num.ToString();
                
                if (cont_count == 0)
                {
                    // The NGUI colour tags make only this label red when no continues remain. For
                    // example, continue_count 1 gives cont_count 0.
                    _txtWaveNum[0].text = "[FF0000]" + waveStr + "[-]";
                }
                else
                {
                    _txtWaveNum[0].text = waveStr;
                }

                _txtWaveNum[1].text = waveStr;

                // Example: continue_count 3 shows 2 continues, while continue_count 1 shows the
                // no-continue label instead of a number.
                if( cont_count >= 0 )
                {
                    _nullExtraInfoR.SetActive( true );
                    _nullTimeLimit.SetActive( false );

                    //継続回数を残している
                    string contStr = string.Empty;
                    if( cont_count > 0 )
                    {
                        _noContinueTxt.SetActive( false );
                        _nullContinueNum.SetActive( true );
                        
                        contStr = cont_count.ToString();
                    }
                    else
                    {
                        _nullContinueNum.SetActive( false );
                        _noContinueTxt.SetActive( true );
                    }

                    // Both labels get the text since either may be the one displayed. It is empty
                    // when no continues remain.
                    _txtContinueNum[0].text = contStr;
                    _txtContinueNum[1].text = contStr;
                }

            }else{
                // Non-infinite quests here use the special-quest icon for QuestType.Other and the
                // free icon for everything else.
                if( _questIconName.Length == 0 ){
                    if( data.type == QuestType.Other ){
                        _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdSpQuest );
                    }else{
                        _questIconName = _mapTexManager.GetIconTexName( MapTextureManager._iconIdFree );
                    }
                }
            }
        }

        // 時限クエストの処理           
        if( data.isTimeLimited && !data.is_infinite )
        {
            DebugUtils.Assert (data.flag != null && data.flag.time != null, "時限クエスト情報が不正です");
            // Before its start time the quest is unplayable, but the row stays white and no time
            // panel is shown.
            if( data.flag.time.start > DataManager.getServerTime() ){
                _isPlayable = false;
            }else {

                int secLeft = _questDigest.flag.time.end - DataManager.getServerTime();
                if( secLeft >= 0 )
                {
                    _isPlayable = true;

                    // Showing this panel makes Update refresh the remaining time each frame.
                    _nullExtraInfoR.SetActive( true );
                    _nullTimeLimit.SetActive( true );
                    _nullContinueNum.SetActive( false );
                    _noContinueTxt.SetActive( false );

                }else {
                    // The gray is skipped only when this quest was the last one played, was
                    // incomplete then, and is complete now.
                    _isPlayable = false;

                    // 残時間0未満でも、最後のクエストだった場合は表示のみグレーアウトしない
                    if( DataManager.quest.lastPlayedQuest == null ||
                        DataManager.quest.lastPlayedQuest.quest_id != _questDigest.quest_id ||
                        DataManager.quest.lastPlayedQuest.isComplete == true ||
                        _questDigest.isComplete == false ) {
                        _baseSprite.color = Color.gray;
                    }
                }

            }
        }

       // エクストラ表示
        QuestEventData eventData = DataManager.various.GetQuestEventData( data.quest_id );
        bool fixhelper = data.isExistFixedHelper;       // 助っ人固定あり情報
        bool cont_n    = data.disable_continue;         // 継続不可情報
        if( eventData != null || fixhelper || cont_n ){
            
            // 表示情報の生成と順番制御
            if( eventData != null )
                _extraInfoList = eventData.GetQuestEventParamTxt();
            else
                _extraInfoList = new List<string>();

            if( fixhelper )
            {
                _extraInfoList.Add("！助っ人固定！");
            }
            if( cont_n )
            {   
                _extraInfoList.Add("！コンティニュー不可！");
            }

           // The first entry is shown right away. With more than one entry, the tween cycles them
           // through TweenExtraTxt.
           if( _extraInfoList != null && _extraInfoList.Count > 0 )
            {
                _nullExtraInfoL.SetActive( true );
                _curInfoIdx = 0;
                
                _extraInfoTxt[0].text = _extraInfoList[_curInfoIdx];
                _extraInfoTxt[1].text = _extraInfoList[_curInfoIdx];

                if( _extraInfoList.Count > 1 )
                {
                    // The tween is restarted with a 1.5 s delay, and each time it finishes
                    // TweenExtraTxt moves to the next entry.
                    _tweenExtraTxt.enabled = true;
                    _tweenExtraTxt.ResetForward();
                    _tweenExtraTxt.delay = 1.5f;
                    _tweenExtraTxt.Play( true );
                }
                else
                {
                    _tweenExtraTxt.enabled = false;
                }
            }
        }

        // クエスト詳細情報表示処理
        if( _nullExtraInfoR.activeSelf )
        {
            // The right info panel uses its narrower base when the left extra-info panel is also
            // shown.
            if( _nullExtraInfoL.activeSelf ){
                _infoBaseR[0].SetActive(false);
                _infoBaseR[1].SetActive(true);
            }else{
                _infoBaseR[0].SetActive(true);
                _infoBaseR[1].SetActive(false);
            }
        }

        //報酬情報をセットします
        SetTreasureBoxType(data,isClosedTreasure);

        // The mission flag is cleared first because SetMissionIcon does nothing while it is set.
        _playMissionClearEffect = false;
        _missionId = -1;
        SetMissionIcon ();
        // The colour inheritance is turned off during setup and turned back on only after all
        // colours have been set.
        _inheritColor.enabled = true;
    }

    /// <summary>
    /// The object is deactivated before the NGUI destroy call.
    /// </summary>
    public void DestroyItem()
    {
        gameObject.SetActive (false);
        NGUITools.Destroy (gameObject);
    }

    /// <summary>
    /// Applies any textures and sprites that are waiting in the slots and the quest icon. Anything
    /// still not loaded leaves _setIcons true so Update calls this again next frame.
    /// </summary>
    private void SetQuestIcon(){
        bool isSetComplete = true;  // 準備中の画像が無いか
        Texture2D tex = null;

        for( int i = 0; i < _clearIcon.Length; ++i ){
            // Slots still waiting for their reveal effect are skipped here, so the icon is not
            // shown before the effect plays.
            if( _compIconName[i].Length == 0 || _effectFlg[i] == true ){
                continue;
            }

            // A card texture that is still null keeps its pending name, so the next call tries
            // again.
            if( _compIconAtlas[i] == AtlasType.Card ){
                tex = _mapTexManager.GetIconTexture ( _compIconName[i] );
                if( tex == null ){
                        isSetComplete = false;
                        continue;
                }
                _clearIconTex[i].cachedGameObject.SetActive(true);
                _clearIconTex[i].enabled = false;
                _clearIconTex[i].mainTexture = tex;
                _clearIconTex[i].enabled = true;
                _compIconName[i] = string.Empty;
            }else{
                // Atlas sprites need no loading, so the pending name is applied and cleared at
                // once.
                _clearIcon[i].spriteName = _compIconName [i];
                _clearIcon[i].enabled = true;
                _clearIcon[i].cachedGameObject.SetActive(true);
                _compIconName[i] = string.Empty;
            }
        }
        
        if (_questIconName.Length > 0)
        {
            // _questIconName is kept after loading, so every later call sets the same texture
            // again.
            tex = _mapTexManager.GetIconTexture(_questIconName);
            if (tex != null)
            {
                _IconTex.enabled = false;
                _IconTex.mainTexture = tex;
                _IconTex.enabled = true;

                // A quest without an entry limit shows the plain icon. Otherwise the limit panel
                // replaces it.
                if (_questDigest.entry_limited == null)
                {
                    if (_nullLimitedIcon.activeSelf)
                    {
                        _nullLimitedIcon.SetActive(false);
                    }

                    if (!_IconTex.cachedGameObject.activeSelf)
                    {
                        _IconTex.cachedGameObject.SetActive(true);
                    }
                }
                else
                {
                    setLimitedQuestIcon();
                }
            }
            else
            {
                isSetComplete = false;
            }
        }

        // This keeps Update polling until every card texture and the quest icon have loaded.
        _setIcons = !isSetComplete;
    }

    /// <summary>
    /// Builds the hidden effect objects for slots flagged by InitQuestItem and resets the state
    /// machine to idle. It returns whether any slot needs an effect, and PlayStepEffect must follow
    /// to start them.
    /// </summary>
    public bool SetStepEffect(){
        _effectState = ClearEffectState.Max;
        _objClearEffect.Clear();

        GameObject  temp = null;
        for( int i = 0; i < _effectFlg.Length; ++i ){
            if( _effectFlg[i] == false ){
                continue;
            }
            // One hidden effect object is made per flagged slot, at that slot's position. The
            // Update Waiting state turns each one on in the same order.
            temp = NGUITools.AddChild( _nullClearEffect, (GameObject)Resources.Load( "2D/Prefab/Map/QuestClearEffect" )); 
            Vector3		pos = _clearIcon[i].cachedTransform.localPosition;
            temp.transform.localPosition = pos;
            _objClearEffect.Add (temp);
            temp.SetActive (false);
        }

        return _objClearEffect.Count > 0;
    }

    /// <summary>
    /// Starts the Waiting phase when SetStepEffect built any objects. For example, a delay of 1.0
    /// shows the effects after 1 s and tells the parent 0.5 s later when the quest was cleared.
    /// </summary>
    public bool PlayStepEffect( float delay ){
        if( _objClearEffect.Count == 0 ){
            return false;
        }

        _counter = delay;
        _effectState = ClearEffectState.Waiting;
        return true;
    }

    /// <summary>
    /// Decides whether the mission icon shows and which mission index the row refers to.
    /// </summary>
    public void SetMissionIcon()
    {
        // While the mission clear effect is playing, the icon state is kept. EffectTweenEnd calls
        // this again afterward.
        if( _playMissionClearEffect == true ){
            return;
        }

        // Both lookups return -1 when no mission with that status exists for this quest. The
        // checks below treat any value of 0 or more as found.
        int npIdx = DataManager.missionlist.IsMissionExist (_questDigest.quest_id, MissionStatus.Challenge);
        int nfIdx = DataManager.missionlist.IsMissionExist (_questDigest.quest_id, MissionStatus.Cleared);

        MissionDigest missionProgress = null;
        bool isChallengeFlagOn = false;

        // A mission that was cleared in the quest just played takes priority, so its clear effect
        // can be played. Otherwise any mission still being challenged shows the icon.
        if (nfIdx >= 0) {
            missionProgress = DataManager.missionlist.GetDigestProgress (nfIdx);
            if( missionProgress != null &&
                PanelTown._setQuestEffect &&
                DataManager.quest.lastPlayedQuest != null &&
                DataManager.quest.lastPlayedQuest.quest_id == _questDigest.quest_id ) {
                // The cleared mission only counts when its id is among the missions challenged in
                // the last play.
                List <MissionDigest>    mDig = DataManager.missionlist.lastChallengedMission;
                if( mDig != null ){
                    for( int i = 0; i < mDig.Count; ++i ){
                        if( mDig[i].id == missionProgress.id ){
                            isChallengeFlagOn = true;
                            _playMissionClearEffect = true;
                            _missionId = nfIdx;
                            break;
                        }
                    }
                }
            }
        }
        // A mission that is still being challenged is the fallback when no fresh clear was found.
        if (isChallengeFlagOn == false && npIdx >= 0) {
            missionProgress = DataManager.missionlist.GetDigestProgress (npIdx);
            if (missionProgress != null) {
                isChallengeFlagOn = true;
                _missionId = npIdx;
            }
        }
        // The glow effect starts off. ResetMissionFlgAnimation may turn it on again for the
        // selected mission.
        _missionIcon.SetActive (isChallengeFlagOn);
        _missionIconEffect.SetActive( false );
        bool isSetSubIdText = false;
        if (isChallengeFlagOn == true) {
            // The mission icon takes the place of the NEW mark.
            _newIcon.enabled = false;
            // This call relies on _missionIcon and _missionId, which are both set just above.
            ResetMissionFlgAnimation();
            if( missionProgress != null &&
                missionProgress.sub_id != null &&
                missionProgress.sub_id.Length > 0 ){
                isSetSubIdText = true;
                _txtMissionNo.text = missionProgress.sub_id;
            }
        }
        _nullMissionNo.SetActive( isSetSubIdText );

        _missionEffectTween.cachedGameObject.SetActive (false);
        _missionEffect.SetActive (false);
    }

    /// <summary>
    /// Plays the clear animation that flies the mission effect towards the target given by
    /// PanelTown. It returns false when there is no icon or no fresh clear. EffectTweenEnd hides
    /// everything again and clears the flag.
    /// </summary>
    public bool SetMissionClearEffect()
    {
        if( _missionIcon.activeSelf == false || _playMissionClearEffect == false ){
            return false;
        }

        _missionIconEffect.SetActive( true );
        _missionEffectTween.cachedGameObject.SetActive (true);
        _missionEffect.SetActive (true);
        // Without a PanelTown on the parent, the effect objects are shown but the tween is not
        // started.
        PanelTown   panelTown = _parentObj.GetComponent<PanelTown>();
        if( panelTown != null ){
            _missionEffectTween.to = panelTown.GetEffectTargetTrans();
            _missionEffectTween.ResetForward();
            _missionEffectTween.Play( true );
        }
        return true;
    }
    
    
    
    /// <summary>
    /// Turns on the icon glow when the mission panel's selected mission index matches this row's
    /// index.
    /// </summary>
    public void ResetMissionFlgAnimation()
    {
        if(_missionIcon.activeSelf == false || _missionId < 0)
        {
            return;
        }

        if (PanelMissionBase._selectedQuestMission == _missionId && _missionIconEffect.activeSelf == false) {
            _missionIconEffect.SetActive( true );
        }
    }

    public bool IsCleared() {
        return _cleared;
    }

    public void BringIn(){
        gameObject.SetActive( true );
    }
    public void Dismiss(){
        gameObject.SetActive( false );
    }

    public QuestDigest GetQuestDigest(){
        return _questDigest;
    }

    public int GetQuestID(){
        return _questDigest.quest_id;
    }

    public QuestType GetQuestType(){
        return _questDigest.type;
    }

    public int GetMissionId(){
        return _missionId;
    }

    /// <summary>
    /// True while a reveal is waiting or playing.
    /// </summary>
    public bool IsEffectPlaying(){
        return !( _effectState == ClearEffectState.Max );
    }
    
    public BoxCollider GetBtnCollider(){
        return _colliders[0] as BoxCollider;
    }

    /// <summary>
    /// Sets up treasure slots for a quest with an eneset_treasure array and flags newly opened
    /// treasures for the reveal effect. It returns false only when the quest was already complete
    /// before this play, so the treasures are drawn open.
    /// </summary>
    private bool InitFreeQuest( QuestDigest data ){
        ItemDetail[] treasureItems = data.eneset_treasure;
        // With no treasures, every slot is hidden and the closed look is kept.
        if(treasureItems == null || treasureItems.Length == 0)
        {
            for( int i = 0; i < _clearIcon.Length; ++i ){
                _clearIcon[i].cachedGameObject.SetActive(false);
                _clearIconTex[i].cachedGameObject.SetActive(false);
            }
            return true;
        }

        // 宝箱が開封済みか(trueならOpenとして描画する
        bool isClosedTreasure = true;   

        // A treasure that was closed in the previous data and is open now gets the reveal effect.
        // This indexes treasureItems with the played array's length, so both arrays need the same
        // length.
        if( PanelTown._setQuestEffect && 
            DataManager.quest.lastPlayedQuest != null &&
            DataManager.quest.lastPlayedQuest.quest_id == data.quest_id ){
            QuestDigest lastPlayedQuest = DataManager.quest.lastPlayedQuest;
            // _cleared is set only when the quest changed from incomplete to complete in this
            // play.
            if( lastPlayedQuest.isComplete == false && data.isComplete == true ){
                _cleared = true;
            }
            ItemDetail[] playedTreasureAry = lastPlayedQuest.eneset_treasure;
            if( playedTreasureAry != null ){
                for( int i = 0; i < playedTreasureAry.Length; ++i ){
                    if( playedTreasureAry[i].isClosed == true && treasureItems[i].isClosed == false ){
                        _effectFlg[i] = true;
                    }
                }
            }
        }

        // A quest that was already complete, and is not just being cleared, has its treasures
        // drawn as open.
        if( _cleared == false && data.isComplete == true )
        {
            isClosedTreasure = false;
        }


        // Each slot becomes one of three cases: hidden past the treasure count, an unknown box
        // when closed or about to be revealed, or the actual reward when already open.
        for( int i = 0; i < _clearIcon.Length; ++i ){
            _compIconName[i] = string.Empty;
            if( i >= treasureItems.Length ){
                _clearIcon[i].cachedGameObject.SetActive(false);
                _clearIconTex[i].cachedGameObject.SetActive(false);
                _itemTexture[i].cachedGameObject.SetActive(false);
            }else if( treasureItems[i].isClosed == true || _effectFlg[i] == true ){
                _itemTexture[i].cachedGameObject.SetActive(false);
                _clearIconTex[i].cachedGameObject.SetActive(false);
                _clearIcon[i].cachedGameObject.SetActive(true);
                _clearIcon[i].alpha = 1.0f;
                _clearIcon[i].enabled = false;
                _clearIcon[i].atlas = _mapAtlas;
                _clearIcon[i].spriteName = _unknownBox;
                _clearIcon[i].enabled = true;
                _clearIcon[i].MakePixelPerfect();
                Vector3 pos = _clearIcon[i].cachedTransform.localPosition;
                pos.z = 0.0f;
                _clearIcon[i].cachedTransform.localPosition = pos;
                if( _effectFlg[i] == true ){
                    if( treasureItems[i].isCardType == true ){
                        _compIconAtlas[i] = AtlasType.Card;
                        _compIconName[i] = _mapTexManager.GetIconTexName( treasureItems[i].id );
                    }else{
                        _compIconAtlas[i] = AtlasType.Item;

                        string spriteName = string.Empty;
                        string intensityQ = string.Empty;
                        ItemTreasureBox.GetIconName( treasureItems[i], out spriteName, out intensityQ );
                        _compIconName[i] = spriteName;
                    }
                }

            }else{
                // Open card rewards show the dummy texture and leave the card name pending, so
                // SetQuestIcon swaps in the real texture once it loads.
                if( treasureItems[i].isCardType == true ){
                    _itemTexture[i].cachedGameObject.SetActive(false);
                    _clearIcon[i].cachedGameObject.SetActive(false);
                    _clearIconTex[i].cachedGameObject.SetActive(true);
                    _clearIconTex[i].enabled = false;
                    _clearIconTex[i].mainTexture = _mapTexManager.GetDummyIconTex();
                    _clearIconTex[i].enabled = true;
                    _compIconAtlas[i] = AtlasType.Card;
                    _compIconName[i] = _mapTexManager.GetIconTexName( treasureItems[i].id );
                }else{
                    _clearIconTex[i].cachedGameObject.SetActive(false);
                    _clearIcon[i].alpha = 1.0f;
                    _clearIcon[i].enabled = false;
                    _compIconAtlas[i] = AtlasType.Item;
                    _clearIcon[i].atlas = _itemAtlas;

                    string spriteName = string.Empty;
                    string intensityQ = string.Empty;
                    ItemTreasureBox.GetIconName( treasureItems[i], out spriteName, out intensityQ );
                    if( treasureItems[i].type == TreasureKind.item && 5000 <= treasureItems[i].id && treasureItems[i].id <= 6999 )
                    {
                        _itemTexture[i].cachedGameObject.SetActive(true);
                        _clearIcon[i].cachedGameObject.SetActive(false);
                        WeaponMaterialData materialData = DataManager.weaponRecipe.GetMaterialDataByItemID(treasureItems[i].id);
                        Texture2D tex = Resources.Load(materialData.GetFilePath()) as Texture2D;
                        _itemTexture[i].mainTexture = tex;

                        Transform  iconTrans = _clearIcon[i].cachedTransform;
                        iconTrans.localScale = _compIconSize;
                    }else{
                        if( _iconAtlas2.GetSprite( spriteName ) != null ){
                            _clearIcon[i].atlas = _iconAtlas2;
                        }else{
                            _clearIcon[i].atlas = _iconAtlas1;
                        }
                        _itemTexture[i].cachedGameObject.SetActive(false);
                        _clearIcon[i].cachedGameObject.SetActive(true);
                        _clearIcon[i].spriteName = spriteName;
                        _clearIcon[i].enabled = true;
                        _clearIcon[i].MakePixelPerfect();
                        Vector3 size = _clearIcon[i].cachedTransform.localScale;
                        float raito = 0.0f;
                        // Fits the longer side into 32 units. For example, 20x40 becomes 16x32.
                        raito = ( size.y > size.x ) ? size.y : size.x;
                        size.x = _compIconSize.x * ( size.x / raito );
                        size.y = _compIconSize.y * ( size.y / raito );
                        _clearIcon[i].cachedTransform.localScale = size;
                    }
                    Transform  trans = _clearIcon[i].cachedTransform;
                    Vector3  pos = trans.localPosition;
                    pos.z = -1.0f;
                    trans.localPosition = pos;
                }
            }
        }

        return isClosedTreasure;
    }
 
    /// <summary>
    /// Shows or hides the reward icon and the bonus logo, then colours the logo from the treasure
    /// state and _isPlayable.
    /// </summary>
    private void SetTreasureBoxType(QuestDigest questDigest, bool isClosed)
    {
         _rewardIcon.SetIcon(questDigest, isClosed);
         
        if (!_rewardIcon.IsEnable())
        {
            _rewardIcon.SetIconEnable(false);
            _bonusLogo.enabled = false;
        }
        else
        {
            // The ability-release reward shows no bonus logo.
            if (_rewardIcon.GetIconType() == RewardItemIcon.IconType.AbilityArousal)
            {
                _bonusLogo.enabled = false;
            }
            else
            {
                _bonusLogo.enabled = true;
            }
        }
        // The bonus logo is white only while the treasure is closed and the quest can be played.
        // It is grey when the treasure is open, and otherwise follows the base colour.
        if (isClosed && _isPlayable)
        {
            _bonusLogo.color = Color.white;
        }
        else if(!isClosed)
        {
            _bonusLogo.color = Color.gray;
        }
        else
        {
            // Example: a time-limited quest before its start is unplayable but still white, so the
            // logo stays white through this branch.
            _bonusLogo.color = _baseSprite.color;
        }
    }

    private void UpdateCollider(){
        // Colliders are turned off while the item's world y is outside the range -1.4 to 1.2. This
        // stops touches on rows that have scrolled out of the visible part of the list. The
        // enabled checks avoid writing the same value every frame.
        if (_myTrans.position.y > _borderTop || _myTrans.position.y < _borderBtm) {
            for(int i=0;i<_colliders.Length;i++){
                if(_colliders[i].enabled){
                    _colliders[i].enabled = false;
                }
            }
        }else{
            for(int i=0;i<_colliders.Length;i++){
                if(!_colliders[i].enabled){
                    _colliders[i].enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Ends the mission clear animation, hides all mission visuals, then lets SetMissionIcon
    /// rebuild the icon from the current mission list.
    /// </summary>
    private void EffectTweenEnd()
    {
        _missionEffectTween.cachedGameObject.SetActive (false);
        _missionEffect.SetActive (false);
        _missionIcon.SetActive (false);
        _missionIconEffect.SetActive (false);

        _playMissionClearEffect = false;

        SetMissionIcon ();
    }

    /// <summary>
    /// Opens the mission info for this row through the parent. Taps are ignored while the clear
    /// animation plays.
    /// </summary>
    private void SelectMissionIcon()
    {
        if (_missionIcon.activeSelf == false || _playMissionClearEffect == true) {
            return;
        }

        SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
        // The value passed is the stored mission index, the same one that SelectMissionIcon and
        // ResetMissionFlgAnimation use.
        _parentObj.SendMessage ("ShowMissionInfo", _missionId);
    }


    //--------------------------------------------------------------------------------
    // 選択クエストに情報を投げる.
    //--------------------------------------------------------------------------------
    private void Execute()
    {

        SoundManager.GetSePlayer().PlaySE ("SE_TOUCH");
        // The touch sound plays even when the tap is ignored because the quest is cleared or
        // cannot be played.
        if (_cleared || !_isPlayable){
            return;
        }
        
        // The current icon texture, which may still be the dummy, is handed to the texture manager
        // before the parent receives the quest.
        _mapTexManager.SetSelectedQuestIcon( _IconTex.mainTexture as Texture2D );
        _parentObj.SendMessage( "SelectQuest", _questDigest );
    }
	
	//--------------------------------------------------------------------------------
	// 表示する情報のトゥイーン.
	//--------------------------------------------------------------------------------
	private void TweenExtraTxt()
	{
		// The tween alternates: at the end of the forward fade the text moves to the next entry
		// and fades back at once. At the end of the reverse fade it waits 1.5 s and starts forward
		// again.
		if( _tweenExtraTxt.direction == AnimationOrTween.Direction.Forward )
		{
			// Entries rotate with wrap-around. For example, with three entries index 2 goes back
			// to 0.
			_curInfoIdx++;  
			_curInfoIdx %= _extraInfoList.Count;  //順番ローテーションでTween
			
			// フェードアウト化
			_extraInfoTxt[0].text = _extraInfoList[_curInfoIdx];
			_extraInfoTxt[1].text = _extraInfoList[_curInfoIdx];
			
			// The reverse play with no delay fades the new text back in straight away.
			_tweenExtraTxt.ResetForward(false);
			_tweenExtraTxt.delay = 0;  //すぐにフェードアウトして再度表示出力 
			_tweenExtraTxt.Play( false );
		}
		else
		{  
			_tweenExtraTxt.ResetForward();
           _tweenExtraTxt.delay = 1.5f;
			_tweenExtraTxt.Play( true );  //表示内容はそのままでフェードアウトしきったもの(1.5秒待機)のフェードイン
		}
	}
    //----------------------------
	//---詳細表示
	//--------------------------------
    private void ShowDetail()
    {
        // This guard stops a second dialog from being opened. The dialog callback clears the flag.
        if (_isShowDetail){ return; }   //詳細表示中は押下無効

        _isShowDetail = true;
        
        //コモンダイアログ処理
        CreateCommonDialog();
        // The callback plays the touch sound, dismisses the dialog and drops the reference, so the
        // next ShowDetail builds a new one.
        _commonDialog.SetCommonDialog((result) => 
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            // The dialog can outlive this item, so the callback checks the Unity null before
            // touching any fields.
            if(this == null)
            {
                return;
            }
          
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            _commonDialog.Dismiss(true);
            _commonDialog = null;
            _isShowDetail = false;
        },
                                                PanelCommonDialog.TitleType.CommonBase, "クエスト詳細",
                                               "・ゴブリン\n・黒の軍勢"  ,
                                                true, false );
        _commonDialog.SetOKButtonTxt("OK");
    }
    
    //クエスト詳細情報を切り替え
    private void setLimitedQuestIcon()
    {
        /// UI要素無効化＆有効化
        if (!_nullLimitedIcon.activeSelf)
        {
            // The limit panel replaces the quest icon texture.
            _nullLimitedIcon.SetActive(true);
        }
        if (_IconTex.cachedGameObject.activeSelf)
        {
            _IconTex.cachedGameObject.SetActive(false);
        }
        
        //コスト制限
        if (_questDigest.entry_limited.category == LimitBattleType.cost)
        {
            // Each category shows its own sub-panel and hides the other four. The checks are
            // separate ifs, but category matches only one of them.
            _costRegulation.SetActive(true);
            _rareRegulation.SetActive(false);
            _jobRegulation.SetActive(false);
            _nullLimitCharaCost.SetActive(false);
            _nullLimitHome.SetActive(false);
            
            // The border value is written to both the label and its shadow.
            _costNum.text       = _questDigest.entry_limited.param.border.ToString();
            _costShadow.text    = _questDigest.entry_limited.param.border.ToString();
        }

        //レア制限
        if (_questDigest.entry_limited.category == LimitBattleType.rarity)
        {
            _costRegulation.SetActive(false);
            _rareRegulation.SetActive(true);
            _jobRegulation.SetActive(false);
            _nullLimitCharaCost.SetActive(false);
            _nullLimitHome.SetActive(false);

            // The rarity number is appended to the sprite prefix. For example, rarity 4 gives
            // "com_Logo_rareLevel_04".
            string spriteName = "com_Logo_rareLevel_0";
            spriteName += _questDigest.entry_limited.param.rarity.ToString();
            _rare.spriteName = spriteName;
            _rare.MakePixelPerfect();
        }

        //職業制限(NGUIの雑な使い方スイマセン)
        if (_questDigest.entry_limited.category == LimitBattleType.job)
        {
            _costRegulation.SetActive(false);
            _rareRegulation.SetActive(false);
            _jobRegulation.SetActive(true);
            _nullLimitCharaCost.SetActive(false);
            _nullLimitHome.SetActive(false);

            // A single allowed job shows that job's icon. For example, job 3 gives
            // "com_JobIconBig_03".
            if (_questDigest.entry_limited.param.enable_jobs.Length == 1)
            {
                _jobCategory1.SetActive(true);
                _jobCategory2.SetActive(false);

                string spriteName = "com_JobIconBig_0";
                int i = _questDigest.entry_limited.param.enable_jobs[0];
                spriteName += i.ToString();

                _jobCat1First.spriteName = spriteName;
                _jobCat1First.MakePixelPerfect();
            }
            else if(_questDigest.entry_limited.param.enable_jobs.Length == 4)

            {
                //ターゲットアイコン検索
                _jobCategory1.SetActive(true);
                _jobCategory2.SetActive(false);

                string spriteName = "com_JobIconBig_0";
                // With four allowed jobs, the icon shows the one job that is excluded. The search
                // checks job ids 0 to 4 and takes the first id missing from enable_jobs. For
                // example, enable_jobs {0,1,3,4} gives "com_JobIconBig_02". If no id from 0 to 4
                // is missing, spriteName stays at the bare prefix.
                for(int i = 0; i < 5; i ++)
                {
                    bool find = false;

                    for(int j = 0; j < _questDigest.entry_limited.param.enable_jobs.Length; j ++)
                    {
                        if (_questDigest.entry_limited.param.enable_jobs[j] == i)
                        {
                            find = true;
                            break;
                        }
                    }

                    if (!find)
                    {
                        spriteName += i.ToString();
                        break;
                    }
                }

                _jobCat1First.spriteName = spriteName;
                _jobCat1First.MakePixelPerfect();
            }
            else if (_questDigest.entry_limited.param.enable_jobs.Length >= 2)
            {
                //ターゲットアイコン検索
                _jobCategory1.SetActive(false);
                _jobCategory2.SetActive(true);

                string spriteName = "";
                // Two allowed jobs show both icons in array order. For example, {1,4} puts 01
                // first and 04 second.
                if (_questDigest.entry_limited.param.enable_jobs.Length == 2)
                {
                    for (int k = 0; k < _questDigest.entry_limited.param.enable_jobs.Length; k++)
                    {
                        spriteName = "com_JobIconBig_0";
                        int i = _questDigest.entry_limited.param.enable_jobs[k];
                        spriteName += i.ToString();

                        if (k == 0)
                        {
                            _jobCat2First.spriteName = spriteName;
                            _jobCat2First.MakePixelPerfect();
                        }
                        else if (k == 1)
                        {
                            _jobCat2Second.spriteName = spriteName;
                            _jobCat2Second.MakePixelPerfect();
                        }
                    }
                }
                else if (_questDigest.entry_limited.param.enable_jobs.Length == 3)
                {
                    int j = 0;
                    // With three allowed jobs, the two excluded ids from 0 to 4 are found in
                    // ascending order and go to the first and second sprite. For example, {0,2,4}
                    // gives the icons for 1 and 3. The compare logo then switches to the "Fuka"
                    // sprite, so the icons read as the jobs that are not allowed.
                    for (int i = 0; i < 5; i++)
                    {
                        spriteName = "com_JobIconBig_0";
                        bool find = false;

                        for (int k = 0; k < _questDigest.entry_limited.param.enable_jobs.Length; k++)
                        {
                            if (_questDigest.entry_limited.param.enable_jobs[k] == i)
                            {
                                find = true;
                                break;
                            }
                        }

                        if (!find)
                        {
                            spriteName += i.ToString();
                            
                            if (j == 0)
                            {
                                _jobCat2First.spriteName = spriteName;
                                _jobCat2First.MakePixelPerfect();
                                j++;
                            }
                            else if (j == 1)
                            {
                                _jobCat2Second.spriteName = spriteName;
                                _jobCat2Second.MakePixelPerfect();
                                break;
                            }
                        }
                    }
                }
            }
        }

        //コストキャラ制限
        if (_questDigest.entry_limited.category == LimitBattleType.characost)
        {
            _costRegulation.SetActive(false);
            _rareRegulation.SetActive(false);
            _jobRegulation.SetActive(false);
            _nullLimitCharaCost.SetActive(true);
            _nullLimitHome.SetActive(false);

            _limitCharaCostNum.text       = _questDigest.entry_limited.param.border.ToString();
            _limitCharaCostNumShadow.text = _questDigest.entry_limited.param.border.ToString();
        }

        //ホーム
        if (_questDigest.entry_limited.category == LimitBattleType.home)
        {
            _costRegulation.SetActive(false);
            _rareRegulation.SetActive(false);
            _jobRegulation.SetActive(false);
            _nullLimitCharaCost.SetActive(false);
            _nullLimitHome.SetActive(true);

            // A single home id, or a second id of 0, counts as one home. The short-circuit keeps
            // home[1] from being read when the array has only one element.
            if(_questDigest.entry_limited.param.home.Length == 1
                ||  _questDigest.entry_limited.param.home[1] == 0 )
            {
                string homeName = string.Empty;
                HomeDesc desc = DataManager.home.find(_questDigest.entry_limited.param.home[0]);
                if(desc != null)
                {
                homeName =  desc.name;
                }
                _limitHome[1].text = homeName;
                _limitHomeShadow[1].text = homeName;
                
                Vector3 labelPos = _limitHome[1].cachedTransform.localPosition;
                // The single home name sits at y 15 with a y scale of 50, and the other label is
                // emptied.
                labelPos.y = 15;
                _limitHome[1].cachedTransform.localPosition = labelPos;
                _limitHomeShadow[1].cachedTransform.localPosition = labelPos;

                Vector3 labelScale = _limitHome[1].cachedTransform.localScale;
                labelScale.y = 50.0f;
                
                // The label is shrunk horizontally only when its printed width times a y scale of
                // 50 goes past 110. For example, a printed width of 3.3 gives 165, so x becomes 50
                // * 110 / 165 ≈ 33.3. Shorter names keep the x scale the label already had.
                Vector2 size = _limitHome[1].font.CalculatePrintedSize(_limitHome[1].text, true, UIFont.SymbolStyle.None);
                float tmp = (size.x * labelScale.y);
                if( tmp > 110.0f ){
                    labelScale.x = labelScale.y * ( 110.0f / tmp);
                }
                _limitHome[1].cachedTransform.localScale = labelScale;
                _limitHomeShadow[1].cachedTransform.localScale = labelScale;

                _limitHome[0].text = string.Empty;
                _limitHomeShadow[0].text = string.Empty;
            }
            else
            {
                // The loop runs over _limitHome.Length, not the length of the home array. The
                // param.home array needs at least as many entries as there are labels.
                for(int i = 0; i < _limitHome.Length; i ++)
                {
                    string homeName = string.Empty;
                    HomeDesc desc = DataManager.home.find(_questDigest.entry_limited.param.home[i]);
                    if(desc != null)
                    {
                        homeName = desc.name;
                    }

                    if(_limitHome[i] != null)
                    {
                        _limitHome[i].text = homeName;
                    }

                    if(_limitHomeShadow[i] != null)
                    {
                        _limitHomeShadow[i].text = homeName;
                    }
                }
            }
        }

        //コンペア(複合している場合は確認中にしておく)
        if (_questDigest.entry_limited.category != LimitBattleType.home)
        {
            // Cost limits always show the "IkaGentei" logo, whatever their compare value, because
            // both this branch and the next one test category != cost. A home limit skips the
            // compare logic and uses its own logo.
            if (_questDigest.entry_limited.param.compare == LimitParamType.only && _questDigest.entry_limited.category != LimitBattleType.cost)
            {
                string spriteName = "com_Logo_Gentei_01";
                if (_questDigest.entry_limited.category == LimitBattleType.job)
                {
                    if (_questDigest.entry_limited.param.enable_jobs.Length == 4
                        || _questDigest.entry_limited.param.enable_jobs.Length == 3)
                    {
                        spriteName = "com_Logo_Fuka_01";
                    }
                }
                _limitedCompare.spriteName = spriteName;
                _limitedCompare.MakePixelPerfect();
            }
            else if (_questDigest.entry_limited.param.compare == LimitParamType.under ||
                _questDigest.entry_limited.category == LimitBattleType.cost) {
                string spriteName = "com_Logo_IkaGentei_01"; 
                _limitedCompare.spriteName = spriteName;
                _limitedCompare.MakePixelPerfect();
            }
            else if (_questDigest.entry_limited.param.compare == LimitParamType.over)
            {
                string spriteName = "com_logo_ijyougentei";
                _limitedCompare.spriteName = spriteName;
                _limitedCompare.MakePixelPerfect();
            }
            else
            {
                string spriteName = string.Empty;
                _limitedCompare.spriteName = spriteName;
                _limitedCompare.MakePixelPerfect();
            }
        }
        else{
            // A home limit always uses this logo, whatever its compare value.
            string spriteName = "com_logo_shozoku";
            _limitedCompare.spriteName = spriteName;
            _limitedCompare.MakePixelPerfect();
        }
    }
    
    /// <summary>
    /// Makes sure a dialog exists under the Null_CommonDialog object. A new one is created only
    /// when no dialog is currently held.
    /// </summary>
    private void CreateCommonDialog()
    {
        // The dialog parent is found by name once and kept for later calls.
        if (_nullCommonDialog == null)
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        if (_commonDialog == null)
        {
            // The dialog prefab is loaded from Resources and added as a child of the cached
            // parent.
            GameObject childCommonDialogObj = NGUITools.AddChild(_nullCommonDialog, (GameObject)Resources.Load("2D/Prefab/Common/Panel_Common"));
            _commonDialog = childCommonDialogObj.GetComponent<PanelCommonDialog>();
        }
    }
}
