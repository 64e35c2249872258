/*
 * Builds and animates one row of a mission list from either a normal or a repeating mission
 * record, filling its title, reward, progress bar, detail window and time limit according to the
 * mission's clear state. Both public initializers clear the other record and call InitItem for a
 * shared reset before filling in the row. After that, Update runs a small state machine. It hides
 * off-screen rows behind a dummy placeholder and counts down a clear effect, and the tween end
 * handlers advance the appear sequence (NewItem, Open, SlideIn, Stay) and the leave sequence
 * (Effect, SlideOut, Close, EffectEnd). The parent PanelMissionBase receives taps, help requests,
 * table repositioning, list refreshes and navigation requests.
 */
using UnityEngine;
using System;

public class MissionListItem : MonoBehaviour
{
    /// <summary>
    /// Display state chosen by the caller: Active shows progress and details, Cleared offers the
    /// reward, Finished is greyed out and ignores taps.
    /// </summary>
    public enum ClearState
    {
        Active,
        Cleared,
        Finished,
        Max,
    }

    /// <summary>
    /// Animation and visibility phase of the row; Update and the two tween end handlers move
    /// between these values.
    /// </summary>
    private enum ItemState
    {
        Open,
        SlideIn,
        Stay,
        Effect,
        EffectEnd,
        Close,
        SlideOut,
        Disabled,
        NewItem,
        Max,
    }

    // root
    public SpringPosition		_itemRoot;
    public GameObject			_nullEffect;
    /// <summary>
    /// Placeholder kept in the table while the real root is hidden; its scale tween grows or
    /// shrinks the row's slot.
    /// </summary>
    public GameObject			_dummyObj;

    public UIButton				_btnItem;
	public UIButtonOffset		_btnOffset;
	public UIButtonTween		_btnTween;

    public UISprite				_base;
    public UISprite				_icon;

    public CommonItemIcon		_commonItemIcon;

    public UILabel				_title;
    public UILabel				_subId;
    public UILabel				_success;

    /// <summary>
    /// Index 0 is the detail label used without the Go button, and index 1 the one used when the Go
    /// button is shown.
    /// </summary>
    public UILabel[]			_detail;
    public UILabel				_clearItemName;

    public GameObject			_nullSubId;
    public GameObject			_nullClearMsg;
    public GameObject			_nullProgressBar;

    public Transform			_progressBar;
    public GameObject			_nullInfoIcon;
    public GameObject			_nullTimeInfo;
    public UILabel				_txtTimeLimit;

    public UIButton				_btnGo;

    public Transform			_detailWindow;

    // private data
    private MissionDigest		_missionData;
    /// <summary>
    /// At most one of this and _missionData is non-null after initialization, which is how
    /// IsRepeatMission and GetMissionId tell the two apart.
    /// </summary>
    private RepeatMissionDigest	_repMissionData;

    //Transform
    private Transform			_myTrans;
    /// <summary>
    /// Tween on the expandable detail part; its Forward direction is read as "details shown" by
    /// Update, CloseDetail and SelectItem.
    /// </summary>
    private UITweener			_tweenTarget;
    private TweenScale			_dummyTween;

    // particle effect
    private ParticleSystem		_particle;

    // parent panel reference
    private PanelMissionBase	_parentPanel;

    // display state to handle various effect
    private ItemState			_state;

    // button info
    private int					_worldId;
    /// <summary>
    /// World, area and place of the Go destination, left at -1 unless a playable quest is found;
    /// OnClickGo refuses to navigate while the area is not positive.
    /// </summary>
    private int					_areaId;
    private int					_placeId;

    // time limit
    private int					_endTime;

    // clear state
    private ClearState			_clearState;

    // for effect coroutine
    private float				_effectTime;

    // hold true when new item is ready
    private bool				_playNewItemSE;

    // max width for title ( by pixel )
    private readonly float		_maxTitleWidth = 360.0f;

    // max width for progress bar ( by pixel )
    private readonly float		_maxProgressScale = 335.0f;

    // sprite name for base
    private readonly string		_baseNormal = "mission_buttonPlate_03";
    private readonly string		_baseClear = "mission_buttonPlate_04";

    // sprite name for icon
    private readonly string		_iconFlag = "mission_icon_flag02";
    private readonly string		_iconClown = "mission_icon_crown02";
    private readonly string		_iconDaily = "mission_icon_flag03";
    private readonly string		_iconWeekly = "mission_icon_flag04";

    // prosition for slide

    private readonly Vector3	_inPos = new Vector3(-700.0f, 0.0f, 0.0f);
    /// <summary>
    /// SlideIn starts the root at _inPos (700 units to the left) and springs it to zero, and
    /// Dismiss springs it out to this point 750 units to the right.
    /// </summary>
    private readonly Vector3	_outPos = new Vector3(750.0f, 0.0f, 0.0f);

    // mission cleared color
    private readonly Color		_lightGray = new Color(0.63f, 0.63f, 0.63f, 1.0f);

    // mission info
    private readonly float		_minDetailWindowSizeY = 80.0f;

    /// <summary>
    /// Clears the cached references so that the null checks in InitItem and CreateParticleEffect
    /// behave correctly on first use.
    /// </summary>
    void Awake()
    {
        _particle = null;
        _missionData = null;
        _repMissionData = null;
    }

    /// <summary>
    /// Shared reset for reused rows: clears the destination and time limit, enters Stay, stops any
    /// old particle, and turns the detail tween back. It also puts the root at its rest position
    /// with the spring off and restores the dummy to full scale.
    /// </summary>
    private void InitItem(PanelMissionBase parent, int idx, ClearState state)
    {
        _myTrans = transform;
        _parentPanel = parent;
        _clearState = state;

        _worldId = -1;
        _areaId = -1;
        _placeId = -1;

        _playNewItemSE = true;
        _endTime = -1;

        _state = ItemState.Stay;

        if (_particle != null)
        {
            _particle.Stop();
            _particle.gameObject.SetActive(false);
        }

        _tweenTarget = _btnTween.tweenTarget.GetComponent<UITweener>();
        _tweenTarget.Play(false);

        _itemRoot.cachedGameObject.SetActive(true);
        _itemRoot.enabled = false;
        _itemRoot.cachedTransform.localPosition = Vector3.zero;

        _dummyTween = _dummyObj.GetComponent<TweenScale>();

        _dummyTween.enabled = false;
        _dummyObj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Fills the row from a normal mission; callers pass Active, Cleared or Finished, and each
    /// state sets the button, base sprite, icon and time limit differently.
    /// </summary>
    public void Initialize(PanelMissionBase parent, int idx, MissionDigest mission, ClearState state)
    {
        _missionData = mission;
        _repMissionData = null;

        InitItem(parent, idx, state);

        _nullTimeInfo.SetActive(false);

        // 報酬
        string rewardStr = SetRewardInfo(mission.reward);

        int		maxNum = mission.max_num;
        int		curNum = mission.cur_num;

        // In the Active branch the detail text lists the valid target quests and the reward, and
        // the detail window grows with the number of quests.
        switch (_clearState)
        {
        case ClearState.Active:
            {
                _btnItem.isEnabled = true;
				_btnOffset.enabled = true;
				_btnTween.enabled = true;

                _base.color = Color.white;
                _base.spriteName = _baseNormal;
                _icon.spriteName = _iconFlag;

                _base.MarkAsChangedLite();

                _nullProgressBar.SetActive(true);
                _nullClearMsg.SetActive(false);

                // quest detail
                string	detailStr = string.Empty;
                bool	selectable = false;
                int	validCnt	= 0;

                if (	( mission.quest_id != null )
                    &&	( mission.quest_id.Length > 0 ) )
                {
                    // Quests are skipped when the quest, a positive area id, the area or the place
                    // cannot be found, so validCnt counts only quests that resolve to a real
                    // place.
                    for (int i = 0; i < mission.quest_id.Length; ++i)
                    {
                        QuestDigest quest = DataManager.quest.findDigest(mission.quest_id[i]);

                        if (quest == null)
                        {
                            continue;
                        }

                        int areaId = quest.area_id;

                        if (areaId <= 0)
                        {
                            continue;
                        }

                        daAreaInfo area = DataManager.map.getAreaInfo(areaId);

                        if (area == null)
                        {
                            continue;
                        }

                        daPlaceInfo place = area.getPlace(quest.place_id);

                        if (place == null)
                        {
                            continue;
                        }

                        // area name
                        if ( validCnt == 0 )
                        {
                            // Only the first valid quest gets the label prefix; later ones are
                            // indented with full-width spaces so the names line up beneath it.
                            detailStr += "対象クエスト：" + quest.name + "\n";
                        }
                        else
                        {
                            detailStr += "　　　　　　　" + quest.name + "\n";

                        }

                        ++validCnt;

                        // check event time
                        bool	timeCheck = ( !area.isCapped &&  place.enable );

                        // check play state
                        if ( timeCheck  &&  !selectable)
                        {
                            // ミッションで指定されている　エリアの全クエストの内から　
                            // 遊べるクエストが一つでもあれば　ボタンを押せるように
                            selectable = DataManager.quest.isPlayable( quest.quest_id );

                            // The !selectable guard means the first playable quest in an uncapped,
                            // enabled place fixes the Go destination, and later quests do not
                            // overwrite it.
                            if (selectable)
                            {
                                _worldId = area.worldId;
                                _areaId = areaId;
                                _placeId = quest.place_id;
                            }
                        }
                    }
                }

                // rewards
                if ( rewardStr.Length > 0 )
                {
                    // The reward line is added only when SetRewardInfo returned a name, so a null
                    // reward leaves it out.
                    detailStr += "報酬：" + NGUIFontColorTag.red + rewardStr + "[-] x " + mission.reward.val;
                }

                // 対象エリアが有って 時間内なら Goボタン　表示
                bool	visibleGo = ( validCnt > 0 );

                // The Go button appears when at least one target quest resolved, but stays
                // unclickable and is recoloured as disabled unless one of them was playable.
                _btnGo.cachedGameObject.SetActive( visibleGo );

                if ( visibleGo )
                {
                    _btnGo.cachedGameObject.GetComponent<Collider>().enabled = selectable;
                    _btnGo.UpdateColor( selectable, true );

                    _detail[0].cachedGameObject.SetActive(false);
                    _detail[1].cachedGameObject.SetActive(true);
                    _detail[1].text = detailStr;
                }
                else
                {
                    _detail[1].cachedGameObject.SetActive(false);
                    _detail[0].cachedGameObject.SetActive(true);
                    _detail[0].text = detailStr;
                }

                Vector3	scale = _detailWindow.localScale;

                if ( visibleGo )
                {
                    float	goSize = _minDetailWindowSizeY;

                    // The window grows by one label height per extra quest; for example, with a
                    // label scale y of 22 and three valid quests the height is 80 + 22 * 2 = 124.
                    goSize += _detail[1].cachedTransform.localScale.y * ( validCnt - 1 ) ;

                    scale.y = goSize;
                }
                else if ( validCnt > 1 )
                {
                    float	listSize = _minDetailWindowSizeY;

                    listSize += _detail[2].cachedTransform.localScale.y * ( validCnt - 1 ) * 2 ;

                    scale.y = listSize;
                }
                else
                {
                    scale.y = _minDetailWindowSizeY;
                }

                _detailWindow.localScale = scale;

                // time limit
                if (mission.end_time > 0)
                {
                    // A non-positive end_time leaves _endTime at -1, which turns off the expiry
                    // check in Update.
                    _endTime = mission.end_time;
                }
            }
            break;

        case ClearState.Cleared:
            {
                _btnItem.isEnabled = true;
				_btnOffset.enabled = true;

				// セットで enabled = falseして押せないようにする
				_btnTween.enabled = false;

                // A cleared row still takes taps (OnSelectItem sends them to RecieveReward), but
                // with the tween disabled it does not expand.
                _base.color = Color.white;
                _base.spriteName = _baseClear;
                _icon.spriteName = _iconClown;

                _base.MarkAsChangedLite();

                _nullProgressBar.SetActive(false);
                _nullClearMsg.SetActive(true);

                _clearItemName.text = rewardStr + " x " + mission.reward.val;

                // time limit ( grace period )
                if (mission.end_time > 0)
                {
                    // The grace period is added so the row stays listed until the reward can no
                    // longer be claimed, rather than vanishing at the mission's own end time.
                    _endTime = mission.end_time + DataManager.config.mission_grace_period;
                }
            }
            break;

        case ClearState.Finished:
            {
                _btnItem.isEnabled = false;
				_btnOffset.enabled = false;
				_btnTween.enabled = false;

                // A finished row is greyed out with all button parts off and keeps _endTime at -1,
                // so it never triggers a list refresh.
                _base.color = _lightGray;
                _base.spriteName = _baseNormal;
                _icon.spriteName = _iconClown;

                _base.MarkAsChangedLite();

                _nullProgressBar.SetActive(false);
                _nullClearMsg.SetActive(true);

                _clearItemName.text = "CLEAR!!";
            }
            break;
        }

        // Called after every branch because the icon sprite was just replaced, and the sprite's
        // native size may differ.
        _icon.MakePixelPerfect();

        // mission title string
        SetMissionTitle(mission.title, mission.sub_id);

        // mission info
        if (_clearState == ClearState.Active)
        {
            _success.text = "達成度：" + curNum + "/" + maxNum;

            // With no progress the bar is hidden entirely rather than drawn at zero width.
            if (curNum == 0)
            {
                _progressBar.gameObject.SetActive(false);
            }
            else
            {
                _progressBar.gameObject.SetActive(true);

                // progress bar width
                Vector3 scale = _progressBar.localScale;

                if (curNum >= maxNum)
                {
                    scale.x = _maxProgressScale;
                }
                else
                {
                    // Example: 3 of 4 gives 335 * 0.75 = 251.25. Because counts at or above the
                    // maximum are caught first, a max_num of zero with progress takes the
                    // full-width branch.
                    scale.x = _maxProgressScale * ((float)curNum / maxNum);
                }

                _progressBar.localScale = scale;
            }
            // The info icon shows only for active missions with help text, and SelectItem uses it
            // to decide whether to open help.
            bool	helpExist = ( mission.help != null && mission.help.Length > 0 );
            _nullInfoIcon.SetActive(helpExist);
        }
        else
        {
            _nullInfoIcon.SetActive(false);
        }

        _dummyObj.SetActive(false);
    }

    /// <summary>
    /// Fills the row from a repeating mission; only the Active and Cleared states are handled, and
    /// the time limit line is always visible.
    /// </summary>
    public void InitRepetMission(PanelMissionBase parent, int idx, RepeatMissionDigest mission, ClearState state)
    {
        _missionData = null;
        _repMissionData = mission;

        InitItem(parent, idx, state);

        _nullTimeInfo.SetActive(true);

        // 報酬
        string rewardStr = SetRewardInfo(mission.reward);

        int		maxNum = mission.max_num;
        int		curNum = mission.cur_num;

        switch (_clearState)
        {
        case ClearState.Active:
            {
                _btnItem.isEnabled = true;
				_btnOffset.enabled = true;
				_btnTween.enabled = true;

                _base.color = Color.white;
                _base.spriteName = _baseNormal;

                // Type 0 uses the daily flag icon and any other type uses the weekly one.
                if (mission.type == 0)
                {
                    _icon.spriteName = _iconDaily;
                }
                else
                {
                    _icon.spriteName = _iconWeekly;
                }

                _base.MarkAsChangedLite();

                _nullProgressBar.SetActive(true);
                _nullClearMsg.SetActive(false);

                // quest detail
                string detailStr = string.Empty;

                if (rewardStr.Length > 0)
                {
                    detailStr += "報酬：" + NGUIFontColorTag.red + rewardStr + "[-] x " + mission.reward.val;
                }

                // Repeating missions never show the Go button and always use the single-line
                // detail label at minimum height, so the Go destination stays at -1.
                _btnGo.cachedGameObject.SetActive(false);
                _detail[1].cachedGameObject.SetActive(false);
                _detail[0].cachedGameObject.SetActive(true);
                _detail[0].text = detailStr;

                Vector3		scale = _detailWindow.localScale;
                scale.y = _minDetailWindowSizeY;
                _detailWindow.localScale = scale;

                // time limit
                int endTime = mission.end_time;
                // The remaining time is shown until end_time while active, and until limit_time
                // once cleared; the same value goes into _endTime for the expiry refresh.
                string diffStr = DataManager.getDiffTime(endTime, true);
                _txtTimeLimit.text = "ミッション終了まで　" + diffStr;

                _endTime = mission.end_time;
            }
            break;

        case ClearState.Cleared:
            {
                _btnItem.isEnabled = true;
				_btnOffset.enabled = true;

				// セットで enabled = falseして押せないようにする
				_btnTween.enabled = false;

                _base.color = Color.white;
                _base.spriteName = _baseClear;
                _icon.spriteName = _iconClown;

                _base.MarkAsChangedLite();

                _nullProgressBar.SetActive(false);
                _nullClearMsg.SetActive(true);

                _clearItemName.text = rewardStr + " x " + mission.reward.val;

                // time limit
                int		limitTime = mission.limit_time;
                string	diffStr = DataManager.getDiffTime(limitTime, true);

                _txtTimeLimit.text = "受け取り終了まで　" + diffStr;

                _endTime = mission.limit_time;
            }
            break;
        }

        _icon.MakePixelPerfect();

        // mission title string
        SetMissionTitle(mission.title, mission.sub_id);

        // mission info
        if (_clearState == ClearState.Active)
        {
            _success.text = "達成度：" + curNum + "/" + maxNum;

            if (curNum == 0)
            {
                _progressBar.gameObject.SetActive(false);
            }
            else
            {
                _progressBar.gameObject.SetActive(true);

                // progress bar width
                Vector3 scale = _progressBar.localScale;

                if (curNum >= maxNum)
                {
                    scale.x = _maxProgressScale;
                }
                else
                {
                    scale.x = _maxProgressScale * ((float)curNum / maxNum);
                }

                _progressBar.localScale = scale;
            }
			bool	helpExist = ( mission.help != null && mission.help.Length > 0 );
            _nullInfoIcon.SetActive(helpExist);
        }
        else
        {
            _nullInfoIcon.SetActive(false);
        }

        _dummyObj.SetActive(false);
    }

    /// <summary>
    /// Sets up the reward icon and returns the display name, or an empty string when there is no
    /// reward.
    /// </summary>
    private string SetRewardInfo(ItemDetail rewardItem)
    {
        if (rewardItem == null)
        {
            _commonItemIcon.gameObject.SetActive(false);

            return string.Empty;
        }

        string iconKind;
        string rewardName;

        ItemTreasureBox.GetIconName(rewardItem, out iconKind, out rewardName);

        // 職業付与のリ引きには浸かっていることを表示する
        if (rewardItem.type == TreasureKind.chara_rf)
        {
            // For this reward kind the job type name is appended in full-width parentheses, when
            // reinforcement data exists for the id.
            charaReinParam pm = DataManager.chara.getReinforce(rewardItem.id);

            if (pm != null)
            {
                rewardName = rewardName + "（" + ItemTreasureBox._jobTypeName[(int)pm.jobtype] + "）";
            }
        }

        // An empty icon kind from GetIconName hides the common item icon instead of initializing
        // it.
        if (iconKind.Length > 0)
        {
            _commonItemIcon.gameObject.SetActive(true);
            _commonItemIcon.Initialize( rewardItem.type, rewardItem.id, null, null );
        }
        else
        {
            _commonItemIcon.gameObject.SetActive(false);
        }

        return rewardName;
    }

    /// <summary>
    /// Sets the title and subtitle, then squeezes the title horizontally so its printed width never
    /// exceeds _maxTitleWidth.
    /// </summary>
    private void SetMissionTitle(string title, string subTitle)
    {
        _title.text = title;

        if (subTitle != null && subTitle.Length > 0)
        {
            _nullSubId.SetActive(true);
            _subId.text = subTitle;
        }
        else
        {
            _nullSubId.SetActive(false);
        }

        // adjust title width
        Vector2 originalSize = _title.font.CalculatePrintedSize(title, true, UIFont.SymbolStyle.None);

        Vector3 scale = _title.cachedTransform.localScale;

        // The printed size is in font units, so it is multiplied by the vertical scale to get
        // pixels. Example: 20 units at scale 24 is 480 px, which is over 360, so scale.x becomes
        // 24 * 0.75 = 18.
        float	originalWidth = scale.y * originalSize.x;

        if (originalWidth > _maxTitleWidth)
        {
            scale.x = scale.y * (_maxTitleWidth / originalWidth);
        }
        else
        {
            scale.x = scale.y;
        }

        _title.cachedTransform.localScale = scale;
    }

    /// <summary>
    /// Per-frame driver: culls off-screen rows in Stay, counts down the clear effect, and keeps the
    /// table laid out while the dummy resizes.
    /// </summary>
    void Update()
    {
        switch (_state)
        {
        case ItemState.Stay:
            {
                // Items whose world y lies outside plus or minus the parent's border are swapped
                // for the dummy, and swapped back once they return inside it.
                float	itemOffsetY = _myTrans.position.y;
                float	borderPosY = _parentPanel.GetListBorderPosY();

                // hide and show item by screen position
                if (_itemRoot.cachedGameObject.activeSelf)
                {
                    if (itemOffsetY > borderPosY || itemOffsetY < -borderPosY)
                    {
                        // An expanded row is collapsed and its help dismissed before hiding, so no
                        // help stays open for an invisible row.
                        if (_tweenTarget.direction == AnimationOrTween.Direction.Forward)
                        {
                            _tweenTarget.Toggle();  // close
                            _parentPanel.DismissHelp();
                        }

                        if (_particle != null)
                        {
                            _particle.Stop();
                            _particle.gameObject.SetActive(false);
                        }

                        _itemRoot.cachedGameObject.SetActive(false);
                        _dummyObj.SetActive(true);
                    }
                    else
                    {
                        // update time limit
                        if (_endTime > 0 && _endTime < DataManager.getServerTime())
                        {
                            // _endTime is reset first so that the parent's list refresh is
                            // requested only once, even though Update runs every frame.
                            _endTime = -1;
                            _parentPanel.UpdateMissionList();
                        }
                    }
                }
                else
                {
                    if (itemOffsetY < borderPosY && itemOffsetY > -borderPosY)
                    {
                        _itemRoot.cachedGameObject.SetActive(true);
                        _dummyObj.SetActive(false);
                    }
                }
            }
            break;

        // When the effect duration given by the parent runs out, the row starts sliding out.
        case ItemState.Effect:
            _effectTime -= Time.deltaTime;

            if (_effectTime < 0.0f)
            {
                Dismiss();
            }

            break;

        // While the dummy scales up or down the row's height changes every frame, so the parent
        // table is repositioned continuously.
        case ItemState.Open:
        case ItemState.Close:
            _parentPanel.RepositionTable();
            break;
        }
    }

    /// <summary>
    /// Returns the id of whichever mission record is set, preferring the normal one, or -1 if the
    /// row was never initialized.
    /// </summary>
    public int GetMissionId()
    {
        if (_missionData != null)
        {
            return _missionData.id;
        }
        else if (_repMissionData != null)
        {
            return _repMissionData.id;
        }

        return -1;
    }

    public bool IsRepeatMission()
    {
        return !(_repMissionData == null);
    }

    public MissionDigest GetMissionDigest()
    {
        return _missionData;
    }

    public RepeatMissionDigest GetRepMissionDigest()
    {
        return _repMissionData;
    }

    public ItemDetail GetRewardItemDetail()
    {
        if (_missionData != null)
        {
            return _missionData.reward;
        }
        else if (_repMissionData != null)
        {
            return _repMissionData.reward;
        }

        return null;
    }

    // force close help (and base image)
    public void ResetItem()
    {
        _tweenTarget.ResetForward();
    }

    // just close help
    public void CloseDetail()
    {
        if (_tweenTarget.direction == AnimationOrTween.Direction.Forward)
        {
            _tweenTarget.Toggle();
        }
    }

    /// <summary>
    /// The object is deactivated before destruction so that it stops updating and drawing straight
    /// away.
    /// </summary>
    public void DestroyItem()
    {
        gameObject.SetActive(false);
        NGUITools.Destroy(gameObject);
    }

    /// <summary>
    /// Plays the clear sound, asks the parent to spawn the effect at the row's position flattened
    /// to z = 0, and waits the returned duration in the Effect state.
    /// </summary>
    public void SetClearEffect()
    {
        // sound effect
        SoundManager.GetSePlayer().PlaySE("SE_MISSION_CLEAR");

        Vector3 pos = _myTrans.position;
        pos.z = 0.0f;

        float effectTime = _parentPanel.SetClearEffect(pos);

        _state = ItemState.Effect;
        _effectTime = effectTime;
    }

    public bool IsEffectEnd()
    {
        return _state == ItemState.Close || _state == ItemState.EffectEnd;
    }

    /// <summary>
    /// Starts growing the dummy slot; when the dummy tween ends, TweenDummyEnd moves Open to
    /// SlideIn. playSE decides whether the sound plays once the slide finishes.
    /// </summary>
    public void BringIn(bool playSE)
    {
        _playNewItemSE = playSE;
        _state = ItemState.Open;
        _dummyTween.Play(true);
    }

    /// <summary>
    /// Springs the root off to the right; the SlideOut branch of TweenRootEnd then hides it and
    /// shrinks the dummy.
    /// </summary>
    public void Dismiss()
    {
        _state = ItemState.SlideOut;
        _dummyObj.SetActive(true);
        _itemRoot.target = _outPos;
        _itemRoot.enabled = true;
    }

    /// <summary>
    /// Prepares a new row to appear: makes sure the particle exists, hides the real root behind a
    /// full-size dummy, and waits in NewItem until BringIn is called.
    /// </summary>
    public void SetReady()
    {
        CreateParticleEffect();

        _state = ItemState.NewItem;

        _dummyObj.SetActive(true);
        _itemRoot.cachedGameObject.SetActive(false);

        _dummyObj.SetActive(true);
        _dummyObj.transform.localScale = Vector3.one;

        _dummyTween.enabled = true;
        _dummyTween.ResetForward();
    }

    public bool IsNewItem()
    {
        return _state == ItemState.NewItem;
    }

    public bool IsItemOut()
    {
        return _state == ItemState.Disabled;
    }

    public bool IsItemReady()
    {
        return _state == ItemState.Stay;
    }

    public bool IsReadyToSlideIn()
    {
        return _state == ItemState.SlideIn;
    }

    /// <summary>
    /// Does nothing unless the dummy has finished growing (state SlideIn); it then shows the root
    /// at _inPos and lets the spring bring it to zero.
    /// </summary>
    public void SlideIn()
    {
        if (_state != ItemState.SlideIn)
        {
            return;
        }

        _dummyObj.SetActive(false);
        _itemRoot.cachedGameObject.SetActive(true);
        _itemRoot.cachedTransform.localPosition = _inPos;
        _itemRoot.target = Vector3.zero;
        _itemRoot.enabled = true;
    }

    /// <summary>
    /// Forces the details open by resetting and playing the tween forward, then runs SelectItem,
    /// which sees the Forward direction and reports the row as shown.
    /// </summary>
    public void ShowItem()
    {
        if (!_tweenTarget.cachedGameObject.activeSelf)
        {
            _tweenTarget.cachedGameObject.SetActive(true);
        }

        _tweenTarget.ResetForward();
        _tweenTarget.Play(true);

        SelectItem();
    }

    /// <summary>
    /// The particle is instantiated once under _nullEffect and reused, and it starts stopped and
    /// inactive until the slide-in completes.
    /// </summary>
    private void CreateParticleEffect()
    {
        // create particle
        if (_particle == null)
        {
            GameObject effectEffect = NGUITools.AddChild(_nullEffect, Resources.Load("2D/Prefab/Map/Effect_MissionBox_kira") as GameObject) as GameObject;
            _particle = effectEffect.GetComponent<ParticleSystem>();
        }

        _particle.Stop();
        _particle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Tap handler: ignored while PanelQuickInfo.onShow is false or the mission is finished;
    /// cleared rows claim their reward and other rows toggle their details.
    /// </summary>
    private void OnSelectItem()
    {
        if (!PanelQuickInfo.onShow)
        {
            return;
        }
        if (_clearState == ClearState.Finished)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        if (_clearState == ClearState.Cleared)
        {
            _parentPanel.RecieveReward(this);
        }
        else
        {
            SelectItem();
        }
    }

    /// <summary>
    /// Treats the tween's Forward direction as "details open": it opens the mission's help when the
    /// info icon is active and otherwise dismisses any help, then reports the state to the parent.
    /// </summary>
    private void SelectItem()
    {
        bool	onShow = false;

        if (_tweenTarget.direction == AnimationOrTween.Direction.Forward)
        {
            onShow = true;

            if (_nullInfoIcon.activeSelf)
            {
                if (_missionData != null)
                {
                    _parentPanel.OnTapHelp(_missionData.help);
                }
                else if (_repMissionData != null)
                {
                    _parentPanel.OnTapHelp(_repMissionData.help);
                }
            }
            else
            {
                // close current help
                _parentPanel.DismissHelp();
            }
        }
        else
        {
            _parentPanel.DismissHelp();
        }

        _parentPanel.OnSelectMission(this, onShow);
    }

    // 基準日の翌日以降で最初に来る、求めたい曜日の日付を返します
    // day：基準となる日　wantDayOfWeek：求めたい曜日
    private static DateTime GetNearestDayOfWeek(DateTime day, DayOfWeek wantDayOfWeek)
    {
        // 基準日の曜日と求めたい曜日の差。マイナスにならないよう７で割った余りにして差分（1～7日）を求める。
        int diff = (6 - (int)day.DayOfWeek + (int)wantDayOfWeek) % 7 + 1; 
        // The result is always 1 to 7 days later. Sunday to Monday gives (6 - 0 + 1) % 7 + 1 = 1,
        // while Monday to Monday gives (6 - 1 + 1) % 7 + 1 = 7, a full week ahead.
        return day.AddDays(diff); // 求めた曜日を返します
    }

    /// <summary>
    /// Navigates only when a destination was found during initialization; the mission id is stored
    /// in the static field first so the panel can tell which mission started the trip.
    /// </summary>
    private void OnClickGo()
    {
        if (!PanelQuickInfo.onShow)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        if (_parentPanel != null && _areaId > 0 && _placeId >= 0)
        {
            PanelMissionBase._selectedQuestMission = GetMissionId();
            _parentPanel.OnClickGo(_worldId, _areaId, _placeId);
        }
    }
    
    /// <summary>
    /// Runs at the end of a root slide. Finishing a slide-in plays the optional sound, starts the
    /// particle created by SetReady and settles in Stay; finishing a slide-out hides the root and
    /// shrinks the dummy in reverse.
    /// </summary>
    void TweenRootEnd()
    {
        if (_state == ItemState.SlideIn)
        {
            if (_playNewItemSE)
            {
                SoundManager.GetSePlayer().PlaySE("SE_MISSION_CLEAR");
            }

            _particle.gameObject.SetActive(true);
            _particle.Play();
            _dummyObj.SetActive(false);

            _state = ItemState.Stay;
        }
        else if (_state == ItemState.SlideOut)
        {
            _itemRoot.cachedGameObject.SetActive(false);

            _state = ItemState.Close;
            _dummyObj.SetActive(true);
            _dummyTween.enabled = true;
            _dummyTween.ResetForward(false);
            _dummyTween.Play(false);
        }
    }

    /// <summary>
    /// Runs at the end of a dummy scale. Shrinking after Close ends in EffectEnd, which IsEffectEnd
    /// reports, and growing after Open moves to SlideIn, which IsReadyToSlideIn reports.
    /// </summary>
    void TweenDummyEnd()
    {
        if (_state == ItemState.Close)
        {
            _state = ItemState.EffectEnd;
        }
        else if (_state == ItemState.Open)
        {
            _state = ItemState.SlideIn;
        }

        // The table is re-laid out once more so the final dummy size is applied after the
        // per-frame updates stop.
        _parentPanel.RepositionTable();
    }
}
