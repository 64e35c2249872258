/*
 * Drives a raid boss popup that shows the boss icon, name and HP, plus one of three lists:
 * participants with their damage, a reward summary, or friends who can be asked for help. The
 * popup reports the player's button choice through a callback. InitWindow (soul select, reward,
 * log) and InitRescueCall (help request) fill the widgets through SetBossInfo, then GetAttakers or
 * GetHelperFriends, then SetButtons, size the scroll area, and call BringIn to play the tween
 * forward. Each button handler sets _decided so only the first tap counts, and it either passes a
 * SelectType to the callback or, with no callback, dismisses and destroys the window. After a
 * callback the window stays open until the caller calls Dismiss, which plays the tween backward so
 * TweenEnd can hide or destroy it, or calls EnableButtons or UpdateRescueFriendList to accept
 * input again. Raids whose isAnger() is true get the second base and gauge, extra entry or result
 * panels, and a confirmation before giving up.
 */
using System.Collections;
using UnityEngine;

public class PanelRaidBossWindow : MonoBehaviour
{
    /// <summary>
    /// Chosen by the caller of InitWindow. InitWindow's switch has no case for HelpRequest, so
    /// passing that value there only applies the short scroll layout; its list and layout are built
    /// by InitRescueCall.
    /// </summary>
    public enum RaidBossWindowType
    {
        SelectSoulNum,           //!< 挑戦するソウル数を選択
        RewardGet,                //!< 報酬受け取り
        ViewLog,                    //!< 閲覧（参加者履歴ログ）.
        HelpRequest,              //!< 助っ人依頼
        Max,
    };
    /// <summary>
    /// Values handed to the callback. Soul_3 comes from OK and OnTapCoopRaid1 in soul select.
    /// Soul_1 comes from Cancel and OnTapCoopRaid0 in soul select. AnotherFriend comes from
    /// FriendSelect, SuperSoul from SelectSuperSoul, and Close from Close or the back key.
    /// </summary>
    public enum SelectType
    {
        OK,                         //!< OK
        Cancel,				//!< Cancel.
        AnotherFriend,       //!< 助っ人フレンドを選択する
        Soul_3,                  //!< ソウル3消費
        Soul_1,                  //!< ソウル1消費
        SuperSoul,            //!< 超スキル

        Close,				//!< ×ボタン.
        Max,
    };

	private enum RaidType
	{
		Normal,
		Coop,
	}

    public UITweener		_tweener;
    public UITexture _bossIcon;
    public GameObject _nullBossName;
    public UILabel _txtBossName;
    public GameObject _nullHPGage;
    public UILabel _txtHP;
    public GameObject _nullRewardInfo;
    public UILabel _txtRewardPt;
    public GameObject _nullHelpRequest;
    public Transform _trResqueMsg;
    public GameObject _panelWindow;
    public GameObject _nullTextBase;
    public Transform _transBase;
    public Transform _transTxtBase;
    public UIDraggablePanel _scrollPanel;
    public GameObject _nullScrollTxt;
    public UILabel _scrollText_L;
    public UILabel _scrollText_R;
    public UILabel _scrollText_Time;
    public UILabel _scrollText_Top;
    public UILabel _scrollTxtLine;
    public Transform[] _nullBtnPos;
    public Transform		_btnClose;
    public Transform _soulIcon;
    public GameObject _nullBtnInfo;
    /// <summary>
    /// Disabled all together when a choice is made; EnableButtons turns them back on. FriendSelect
    /// and SelectSuperSoul are the handlers that leave these untouched or skip the _decided check.
    /// </summary>
    public UIButton[]		_button;
    public UILabel _buttonCancel;
    public UIButton _btnFriendSelect;
    public UILabel[] _btnDetail;
    public UILabel _statusUpInfo;
    public Collider _touchBlock;
    public GameObject _nullCommonDialog;
    /// <summary>
    /// Created on demand by CreateCommonDialog and set back to null by the confirmation lambdas
    /// once dismissed, so the next confirmation builds a new one.
    /// </summary>
    PanelCommonDialog _commonDialog;

    /// <summary>
    /// Index 0 is the normal raid frame and index 1 the coop (isAnger) frame; each setup path
    /// activates exactly one of them.
    /// </summary>
    public GameObject[] _nullBase;
    /// <summary>
    /// Indexed like _nullBase. SetBossInfo writes the same fill fraction to every entry, so the
    /// hidden gauge stays in step with the visible one.
    /// </summary>
    public UIFilledSprite[] _spriteHPGage;
    /// <summary>
    /// Index 0 holds the normal soul select buttons, 1 the help request buttons, and 2 the single
    /// button for reward and log views. SetButtons hides them all before showing the one for the
    /// current mode.
    /// </summary>
    public GameObject[] _nullButtonRoot;

	// 協力レイド用.
	public GameObject _nullCoopRaidEntry;
	public UILabel _labelCoopRaidSoulNum;
	public UILabel _labelCoopRaidComboNum;				// 「何コンボ中」を表示.
	public UILabel _labelCoopRaidComboAtk;		// コンボ発生中の攻撃力アップ量.
	public GameObject _nullPanelCoopRaidMessageItemList1;
	public GameObject _nullCoopRaidResult;
	public GameObject _nullPanelCoopRaidMessageItemList2;
	public UILabel _labelCoopRaidTreasureNum;
	public UILabel _labelCoopRaidCoinNum;
	public UILabel _labelCoopRaidFullPowerEffect;
	public GameObject _nullCoopRaidRequestBase;

    MapTextureManager				_texManager;
    RaidBossWindowType			_windowType;
    RaidInfo							_raidInfo;
    UIPanel							_panelScrollText;
    /// <summary>
    /// Set by InitRescueCall when the friend list is no longer than the rescue limit; SetButtons
    /// then greys out the friend select button.
    /// </summary>
    bool									_disableAnotherFriend;
    System.Action<SelectType>	_callback;
    /// <summary>
    /// Guards every handler so one tap produces one callback. It is cleared again by BringIn,
    /// SetButtons, EnableButtons and UpdateRescueFriendList.
    /// </summary>
    bool									_decided;
    /// <summary>
    /// Read by TweenEnd after a reverse tween: true destroys the GameObject, false only hides the
    /// window. Awake starts it true, the Init methods set it false, and Dismiss overwrites it.
    /// </summary>
    bool									_destroyOnDismiss;
    /// <summary>
    /// True from the moment BringIn or Dismiss starts the tween until TweenEnd runs; Update ignores
    /// the back key while it is set.
    /// </summary>
    bool									_isPlayingTween;
    /// <summary>
    /// True while the first-time super soul description is open, so the back key cannot close the
    /// window underneath it.
    /// </summary>
    bool _isShowingFirstDesc;

    /// <summary>
    /// Heights written to _transTxtBase.localScale.y: L (325) for reward and log views, S (260) for
    /// soul select and help request.
    /// </summary>
    readonly float						_txtBaseSizeL = 325f;
    readonly float						_txtBaseSizeS = 260f;
    /// <summary>
    /// Width of one soul icon; SetButtons multiplies it by the current soul count to stretch the
    /// icon strip.
    /// </summary>
    readonly float					_soulIconSize = 26f;

    readonly Color					_btnColorRed = new Color(0.81f, 0.03f, 0.21f, 1f);
    readonly Color					_btnColorGreen = new Color(0.56f, 1f, 0.24f, 1f);
    readonly Color					_txtColorRed = new Color(0.12f, 0f, 0f, 1f);
    readonly Color					_txtColorGreen = new Color(0.06f, 0.20f, 0.3f, 1f);
    /// <summary>
    /// One row of the underline column; GetAttakers and GetHelperFriends stack copies of it, one
    /// per list row.
    /// </summary>
    readonly string						_txtUnderLine = "----------------------------------------";
    /// <summary>
    /// Maximum on-screen widths for the name, rank or damage, time and HP labels. Longer text is
    /// squeezed horizontally to fit instead of wrapping.
    /// </summary>
    readonly float						_maxWidthName = 220f;
    readonly float						_maxWidthDamage = 200f;
    readonly float						_maxWidthTime = 140f;
    readonly float						_maxWidthHP = 340f;

	// ボタンの種類.
	private enum ButtonType
	{
		Entry = 0,	// レイド参戦.
		Request,	// 助っ人依頼.
		OK,			// こうげき.
	}
	
    /// <summary>
    /// Caches the UIPanel that clips the scroll text, then starts hidden with input blocking off
    /// until an Init method opens the window.
    /// </summary>
    void Awake()
    {
        _panelScrollText = _scrollPanel.cachedGameObject.GetComponent<UIPanel>();
        _panelWindow.SetActive(false);
        _scrollPanel.cachedGameObject.SetActive(false);
        _touchBlock.enabled = false;
        _decided = false;
        _destroyOnDismiss = true;
        _isPlayingTween = false;
        _isShowingFirstDesc = false;
    }

    void Update()
    {
        // The back key acts like the close button only while the window is shown, no choice is
        // pending, no tween is running, no first-time description is up, and the sequence manager
        // is not blocking input.
        if (SequenceManager.IsAndroidBack() && 
            !SequenceManager.GetBlockFlag() && 
            gameObject.activeSelf && 
            _panelWindow.activeSelf && 
            !_decided && 
            !_isPlayingTween && 
            !_isShowingFirstDesc)
        {
            // エスケープキーが押されたら閉じる
            Close();
        }
    }

    void OnDisable()
    {
        // LoadBossIcon is started by name in SetBossInfo, so it is stopped by the same name. This
        // keeps the polling from outliving the window.
        StopCoroutine("LoadBossIcon");
    }

    /// <summary>
    /// Stores the texture manager, mode, raid data and callback before any helper runs, because
    /// SetBossInfo, GetAttakers and SetButtons read these fields rather than parameters.
    /// </summary>
    public void InitWindow(MapTextureManager mapTexManager, RaidBossWindowType type, RaidInfo info, System.Action<SelectType> callback)
    {
        _panelWindow.SetActive(true);
        _scrollPanel.cachedGameObject.SetActive(true);
        _touchBlock.enabled = true;
        _texManager = mapTexManager;
        _windowType = type;
        _raidInfo = info;
        _callback = callback;

        // Each mode fills the boss header, clears or seeds the left column, then calls
        // GetAttakers. GetAttakers appends to the left text, so the left text must be reset here
        // first.
        switch (type)
        {
            case RaidBossWindowType.SelectSoulNum:
                {
                SetBossInfo();
                _scrollText_Top.cachedGameObject.SetActive(false);
                _scrollText_L.text = string.Empty;
                GetAttakers();

					_nullCoopRaidResult.SetActive(false);

					// 通常レイドと協力レイドでソウルの消費が違う.
					if (_raidInfo != null)
					{
						// Coop raids cost one soul, consume power, and show the current combo and
						// its attack and mana bonuses.
						if (_raidInfo.isAnger())	// 協力レイド.
						{
							_nullCoopRaidEntry.SetActive(true);

		                    // フルパワーを考慮した消費ソウルを計算する.
		                    int powerNow = DataManager.user.player.powerNow;
		                    // The preview clamps at zero. For example, powerNow 3 shows "(3→2)"
		                    // and powerNow 0 shows "(0→0)".
		                    int powerNext = System.Math.Max(0, (powerNow - 1));
		                    _labelCoopRaidSoulNum.text = "消費ソウル " + NGUIFontColorTag.red + 1 + "[-]" + "(" + powerNow + "→" + powerNext + ")";

							_labelCoopRaidComboNum.text = _raidInfo.combo_num + "コンボ中！";
							_labelCoopRaidComboAtk.text = "味方の攻撃力＋" + _raidInfo.anger_strength + "％\n" + "開始時マナ＋" + _raidInfo.anger_preset_mana_num;

			                // A new message list is added as a child on every call, so
			                // initialising the same window again stacks another list under the
			                // same parent.
			                Object listPrefab = Resources.Load("2D/Prefab/NetEvent/Raid/Panel_CoopRaidMessageItemList");
			                PanelCoopRaidMessageItemList itemList = NGUITools.AddChild(_nullPanelCoopRaidMessageItemList1, listPrefab as GameObject).GetComponent<PanelCoopRaidMessageItemList>();
							itemList.Initialize(info);
							
		                    // Shows the coop frame and gauge and hides the normal ones; the else
		                    // branch does the reverse.
		                    _nullBase[0].SetActive(false);
		                    _nullBase[1].SetActive(true);
		                    _spriteHPGage[0].cachedGameObject.SetActive(false);
		                    _spriteHPGage[1].cachedGameObject.SetActive(true);
						}
						else	// 通常レイド.
						{
							_nullCoopRaidEntry.SetActive(false);
							
		                    _nullBase[0].SetActive(true);
		                    _nullBase[1].SetActive(false);
		                    _spriteHPGage[0].cachedGameObject.SetActive(true);
		                    _spriteHPGage[1].cachedGameObject.SetActive(false);
						}
					}
                }
                break;
            case RaidBossWindowType.RewardGet:
                {
                    SetBossInfo();

                    // The result text goes in a top label, followed by two blank lines as a gap
                    // before the participant list.
                    string str = DataManager.raid.record.result;
                    str += "\n\n";
                    _scrollText_Top.cachedGameObject.SetActive(true);
                    _scrollText_Top.text = str;

                    string blank = string.Empty;
                    // Pads the left column with one newline fewer than the split pieces of the
                    // rendered top text, so the participant list starts below it. For example,
                    // "A\n\n" splits into three pieces, which gives two newlines.
                    if (str.Length > 0)
                    {
                        string[] args = _scrollText_Top.processedText.Split('\r', '\n');
                        for (int i = 0; i < args.Length - 1; ++i)
                        {
                            blank += "\n";
                        }
                    }
                    _scrollText_L.text = blank;
                    GetAttakers();

					_nullCoopRaidEntry.SetActive(false);
					
					// 通常レイドと協力レイドで報酬表示が違う.
					if (_raidInfo.isAnger())
					{
						_nullCoopRaidResult.SetActive(true);

						// Coop results replace the scrolling participant list with the result
						// panel, so the scroll text and its base are hidden.
						_scrollPanel.cachedGameObject.SetActive(false);
		                _nullTextBase.SetActive(false);
						
						ItemDetail[] reward = DataManager.raid._coopRaidReward;
						if (reward != null)
						{
							// When no coop reward array is stored, the treasure label keeps
							// whatever text it already had.
							_labelCoopRaidTreasureNum.text = "×" + reward.Length;
						}
						// ソウルの獲得数.
						_labelCoopRaidCoinNum.text = "＆ " + NGUIFontColorTag.red + DataManager.raid.record.result + "[-]";
						
						Object listPrefab = Resources.Load("2D/Prefab/NetEvent/Raid/Panel_CoopRaidMessageItemList");
						PanelCoopRaidMessageItemList itemList = NGUITools.AddChild(_nullPanelCoopRaidMessageItemList2, listPrefab as GameObject).GetComponent<PanelCoopRaidMessageItemList>();
						itemList.Initialize(info);

	                    _nullBase[0].SetActive(false);
	                    _nullBase[1].SetActive(true);
	                    _spriteHPGage[0].cachedGameObject.SetActive(false);
	                    _spriteHPGage[1].cachedGameObject.SetActive(true);
					}
					else	// 通常レイド.
					{
						_nullCoopRaidResult.SetActive(false);
						
						_scrollPanel.cachedGameObject.SetActive(true);
                    	_nullTextBase.SetActive(true);
						
	                    _nullBase[0].SetActive(true);
	                    _nullBase[1].SetActive(false);
	                    _spriteHPGage[0].cachedGameObject.SetActive(true);
	                    _spriteHPGage[1].cachedGameObject.SetActive(false);
					}
                }
                break;
            case RaidBossWindowType.ViewLog:
                {
                    SetBossInfo();
                    _scrollText_Top.cachedGameObject.SetActive(false);
                    _scrollText_L.text = string.Empty;
                    GetAttakers();

					_nullCoopRaidEntry.SetActive(false);
					_nullCoopRaidResult.SetActive(false);

					// 通常レイドと協力レイドで表示が違う.
					if (_raidInfo.isAnger())	// 協力レイド.
					{
						_nullBase[0].SetActive(false);
						_nullBase[1].SetActive(true);
						_spriteHPGage[0].cachedGameObject.SetActive(false);
						_spriteHPGage[1].cachedGameObject.SetActive(true);
					}
					else	// 通常レイド.
					{
						_nullBase[0].SetActive(true);
						_nullBase[1].SetActive(false);
						_spriteHPGage[0].cachedGameObject.SetActive(true);
						_spriteHPGage[1].cachedGameObject.SetActive(false);
					}
                }
                break;
        }

        // Reads the current scale, clip and bar size, changes only their y components, and writes
        // them back; x and the other fields keep their prefab values.
        Vector3 sizeTxt = _transTxtBase.localScale;
        Vector4 clipRange = _panelScrollText.clipRange;
        Vector3 barSize = _scrollPanel.verticalScrollBar.background.cachedTransform.localScale;

        // The short layout (height 260, clip centre y 35 and height 240, bar 230) leaves room for
        // the buttons. The other modes use the tall layout (325, clip 0 and 305, bar 300).
        if (type == RaidBossWindowType.SelectSoulNum || type == RaidBossWindowType.HelpRequest)
        {
            sizeTxt.y = _txtBaseSizeS;
            clipRange.y = 35f;
            clipRange.w = 240f;
            barSize.y = 230f;
        }
        else
        {
            sizeTxt.y = _txtBaseSizeL;
            clipRange.y = 0f;
            clipRange.w = 305f;
            barSize.y = 300f;
        }
        _transTxtBase.localScale = sizeTxt;
        _panelScrollText.clipRange = clipRange;
        _scrollPanel.verticalScrollBar.background.cachedTransform.localScale = barSize;

        // Rebuilds the drag collider to fit the newly set text and puts its centre on z 0, so the
        // scroll area can be dragged across the whole list.
        var col = NGUITools.AddWidgetCollider(_nullScrollTxt);
        var colcenter = col.center;
        colcenter.z = 0f;
        col.center = colcenter;

        // Runs after the content is set because it reads _windowType, _raidInfo and, for help
        // requests, _disableAnotherFriend.
        SetButtons();

        // Resets the flags a previous use may have left set, so a reused window starts idle before
        // BringIn.
        _destroyOnDismiss = false;
        _isPlayingTween = false;
        _isShowingFirstDesc = false;

        BringIn();
    }

    /// <summary>
    /// Builds the help request layout. It reuses SetBossInfo for the name and HP, then hides the
    /// icon, shows the help message and moves the widgets to fixed positions for this mode.
    /// </summary>
    public void InitRescueCall(MapTextureManager mapTexManager, RaidInfo raidinfo, FriendInfo[] friends, System.Action<SelectType> callback)
    {
        _panelWindow.SetActive(true);
        _scrollPanel.cachedGameObject.SetActive(true);
        _touchBlock.enabled = true;
        _texManager = mapTexManager;
        _windowType = RaidBossWindowType.HelpRequest;
        _raidInfo = raidinfo;
        _callback = callback;

        // SetBossInfo ends by hiding _nullHelpRequest, so that object and the icon state are set
        // again right after it.
        SetBossInfo();

        _nullHelpRequest.SetActive(true);
        _bossIcon.enabled = false;
        _bossIcon.mainTexture = null;
        _nullBossName.SetActive(true);
        _nullHPGage.SetActive(true);
        _nullRewardInfo.SetActive(false);

        // With a limit of 3, a player with 3 friends gets a disabled friend select button, while
        // one with 4 friends can choose another friend.
        int maxHelpNum = raidinfo.isAnger() ? DataManager.config.raid_anger_rescue_max : DataManager.config.raid_rescue_max;
        // 押せないようにしておくかどうか
        _disableAnotherFriend = DataManager.user.friendList.Length <= maxHelpNum;
        _scrollText_Top.cachedGameObject.SetActive(false);
        GetHelperFriends(friends);

        // ウィンドウの位置まわりをいじる
        Vector3 shortTxtScale = _transTxtBase.localScale;
        // Applies the same short layout as InitWindow's help request branch, because this path
        // bypasses InitWindow.
        shortTxtScale.y = _txtBaseSizeS;
        _transTxtBase.localScale = shortTxtScale;
        Vector4 clipRange = _panelScrollText.clipRange;
        clipRange.y = 35f;
        clipRange.w = 240f;
        _panelScrollText.clipRange = clipRange;
        Vector3 barSize = _scrollPanel.verticalScrollBar.background.cachedTransform.localScale;
        barSize.y = 230f;
        _scrollPanel.verticalScrollBar.background.cachedTransform.localScale = barSize;

        // The collider is rebuilt after GetHelperFriends has filled the columns, so it fits the
        // friend rows.
        var col = NGUITools.AddWidgetCollider(_nullScrollTxt);
        var colcenter = col.center;
        colcenter.z = 0f;
        col.center = colcenter;

        SetButtons();

        // それぞれの座標をいじる
        _btnClose.localPosition = new Vector3(270, 252, 0);
        // Fixed local positions for help request mode, moving the close button, icon, name, HP
        // gauge and message block to this mode's places.
        _bossIcon.cachedTransform.localPosition = new Vector3(-184, 167, -1);
        _nullBossName.transform.localPosition = new Vector3(-130, 186, 0);
        _nullHPGage.transform.localPosition = new Vector3(-120, 140, 0);
        _nullHelpRequest.transform.localPosition = new Vector3(0, 16, 0);
        _trResqueMsg.localPosition = new Vector3(-12, 77, -1);
        _trResqueMsg.gameObject.SetActive(true);
        // Replaces the clip set a few lines above with one wider and lower, centred at y -40 with
        // size 540 by 210.
        _scrollPanel.panel.clipRange = new Vector4(0, -40, 540, 210);
        UILabel[] labels = _scrollPanel.GetComponentsInChildren<UILabel>();
        foreach (var label in labels)
        {
            Vector3 pos = label.cachedTransform.localPosition;
            // Aligns every label inside the scroll panel: the underline label sits at y 45 and the
            // name, rank and time columns at y 60.
            pos.y = label.name == "Text_UnderLine" ? 45 : 60;
            label.cachedTransform.localPosition = pos;
        }
        _transTxtBase.localPosition = new Vector3(0, 73, 0);
        Vector3 rescueTxtScale = _transTxtBase.localScale;
        // Overrides the short height 260 set earlier with 220 for the help request layout.
        rescueTxtScale.y = 220;
        _transTxtBase.localScale = rescueTxtScale;
        _destroyOnDismiss = false;

		_nullCoopRaidEntry.SetActive(false);
		_nullCoopRaidResult.SetActive(false);
		
		if (raidinfo.isAnger())
		{
            _nullBase[0].SetActive(false);
            _nullBase[1].SetActive(true);
            _spriteHPGage[0].cachedGameObject.SetActive(false);
            _spriteHPGage[1].cachedGameObject.SetActive(true);

			// In coop help requests, Cancel and Close first ask for confirmation that the player
			// gives up the rampaging boss; this label reflects that.
			_buttonCancel.text = "あきらめる";
			_nullCoopRaidRequestBase.SetActive(true);
		}
		else
		{
            _nullBase[0].SetActive(true);
            _nullBase[1].SetActive(false);
            _spriteHPGage[0].cachedGameObject.SetActive(true);
            _spriteHPGage[1].cachedGameObject.SetActive(false);
            
            _nullCoopRaidRequestBase.SetActive(false);
        }

        BringIn();
    }

    /// <summary>
    /// Refills the friend columns after the caller has fetched a new list, for example after an
    /// AnotherFriend callback, then rebuilds the drag collider.
    /// </summary>
    public void UpdateRescueFriendList(FriendInfo[] friends)
    {
        _scrollText_Top.cachedGameObject.SetActive(false);
        GetHelperFriends(friends);

        var col = NGUITools.AddWidgetCollider(_nullScrollTxt);
        var colcenter = col.center;
        colcenter.z = 0f;
        col.center = colcenter;

        // Scrolls back to the top by moving by the negative of the current offset. For example, a
        // panel at y 120 moves by -120 and ends at 0. The spring is turned off first so it cannot
        // pull the panel back.
        _scrollPanel.DisableSpring();
        var moveVec = _scrollPanel.cachedTransform.localPosition;
        moveVec *= -1;
        _scrollPanel.MoveRelative(moveVec);
        // FriendSelect sets _decided without disabling buttons, so clearing it here is enough to
        // make the window respond again.
        _decided = false;
    }

    /// <summary>
    /// Shows the window, blocks touches behind it and plays the open tween. Input through Update
    /// stays ignored until TweenEnd clears _isPlayingTween.
    /// </summary>
    public void BringIn()
    {
        _panelWindow.SetActive(true);
		// Only normal raids turn the scroll text back on. For coop raids, the scroll panel keeps
		// the state InitWindow or InitRescueCall left, which is hidden for coop rewards.
		if (!_raidInfo.isAnger())
		{
        	_scrollPanel.cachedGameObject.SetActive(true);
		}
        _touchBlock.enabled = true;
        _tweener.Play(true);
        _isPlayingTween = true;
        _decided = false;
    }

    /// <summary>
    /// Plays the tween backward and records whether TweenEnd should destroy or only hide the window
    /// afterwards.
    /// </summary>
    public void Dismiss(bool destroy)
    {
        _tweener.Play(false);
        _isPlayingTween = true;
        _destroyOnDismiss = destroy;
    }

    /// <summary>
    /// Deactivates the GameObject before clearing references, which runs OnDisable and stops the
    /// icon coroutine before the fields are nulled.
    /// </summary>
    public void DestroyWindow()
    {
        gameObject.SetActive(false);
        _texManager = null;
        _bossIcon.mainTexture = null;
        _raidInfo = null;
        _callback = null;
        NGUITools.Destroy(gameObject);
    }

    /// <summary>
    /// Used by the confirmation dialog's "no" path to return the window to its idle state after a
    /// choice was started.
    /// </summary>
    public void EnableButtons()
    {
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = true;
        }
        _decided = false;
    }

    /// <summary>
    /// Fills the icon, name and either the HP gauge or the reward title from _raidInfo.boss_param,
    /// using the texture manager's cache or an asset bundle load for the icon.
    /// </summary>
    void SetBossInfo()
    {
        var bossParam = _raidInfo.boss_param;

        string texName = _texManager.GetIconTexName(bossParam.boss_eneid);

        // If the icon already shows a texture with this name, it is reused and no load starts.
        if (_bossIcon.mainTexture != null && _bossIcon.mainTexture.name == texName)
        {
            _bossIcon.enabled = true;
        }
        else
        {
            _bossIcon.enabled = false;

            // A texture already held by the texture manager is used at once.
            if (_texManager.IsIconTextureExists(texName))
            {
                _bossIcon.mainTexture = _texManager.GetIconTexture(texName);
                _bossIcon.enabled = true;
            }
            else
            {
                // Otherwise a placeholder is shown, the bundle load is requested, and LoadBossIcon
                // polls until the texture arrives and replaces the placeholder.
                _bossIcon.mainTexture = _texManager.GetDummyIconTex();
                _bossIcon.enabled = true;
                AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", texName);
                StartCoroutine("LoadBossIcon", texName);
            }
        }
        _nullBossName.SetActive(true);
		// Coop bosses get a "暴走" prefix and no level; normal bosses show name and level.
		if (_raidInfo.isAnger())
		{
			_txtBossName.text = "暴走" + bossParam.name;
		} 
		else
		{
			_txtBossName.text = bossParam.name + "　Lv." + bossParam.lv;
		}

        // Only a normal raid's reward view swaps the HP gauge for the reward title; coop rewards
        // still show HP.
        if (_windowType == RaidBossWindowType.RewardGet && !_raidInfo.isAnger())
        {
            _nullHPGage.SetActive(false);
            _nullRewardInfo.SetActive(true);
            _txtRewardPt.text = DataManager.raid.record.title;
        }
        else
        {
            _nullRewardInfo.SetActive(false);
            _nullHPGage.SetActive(true);

            int bossHp = bossParam.hp;
            // The label never shows a negative HP. The gauge below divides the raw hp by hpMax.
            if (bossHp < 0)
            {
                bossHp = 0;
            }

            _txtHP.text = bossHp + "/" + bossParam.hpMax;

            Vector3 hpScaleText = _txtHP.cachedTransform.localScale;
            // Width is printed width times the y scale. For example, y scale 30 and a printed
            // width of 14 give 420, which is above 340, so x becomes 30 × 340 / 420, about 24.3.
            // Shorter text restores x to y.
            var hptxtSize = _txtHP.font.CalculatePrintedSize(_txtHP.text, true, UIFont.SymbolStyle.None);
            float widthHP = hpScaleText.y * hptxtSize.x;
            if (widthHP > _maxWidthHP)
            {
                hpScaleText.x = hpScaleText.y * (_maxWidthHP / widthHP);
            }
            else
            {
                hpScaleText.x = hpScaleText.y;
            }
            _txtHP.cachedTransform.localScale = hpScaleText;

            float barValue = (float)bossParam.hp / (float)bossParam.hpMax;
            for (int i = 0; i < _spriteHPGage.Length; ++i)
            {
                _spriteHPGage[i].fillAmount = barValue;
            }
        }
        // Hidden by default; InitRescueCall turns it on again after this call.
        _nullHelpRequest.SetActive(false);
    }

    /// <summary>
    /// Shows the button group for the current mode, fills the soul select details and stretches the
    /// window base to 615, or to 620 for help requests.
    /// </summary>
    void SetButtons()
    {
        float baseLY = 615;

        for (int i = 0; i < _nullButtonRoot.Length; ++i)
        {
            _nullButtonRoot[i].SetActive(false);
        }

        // Reward and log views show only the single button group, with no soul info and no friend
        // select.
        if (_windowType == RaidBossWindowType.RewardGet || _windowType == RaidBossWindowType.ViewLog)
        {
            _nullButtonRoot[2].SetActive(true);
            _nullBtnInfo.SetActive(false);
            _btnFriendSelect.cachedGameObject.SetActive(false);
        }
        else if (_windowType == RaidBossWindowType.SelectSoulNum)
        {
			// Coop soul select shows none of the _nullButtonRoot groups.
			if (!_raidInfo.isAnger())  // 通常レイド.
			{
            	_nullButtonRoot[0].SetActive(true);
			}
            var raid = DataManager.gameinfo.raid;
            // Cost labels for the 3-soul and 1-soul attacks, with their durations taken from the
            // raid game info.
            _btnDetail[0].text = "消費ソウル3 " + raid.full_time + "秒";
            _btnDetail[1].text = "消費ソウル1 " + raid.part_time + "秒";
			if (_raidInfo.isAnger())
			{
				string buffStr = string.Empty;
				if (raid.anger_hp_up > 1)
				{
					buffStr += "HP" + raid.anger_hp_up + "倍";
				}
				if (raid.anger_atk_up > 1)
				{
	                if (buffStr.Length > 0)
	                {
	                    buffStr += "　";
	                }
					buffStr += "ATK" + raid.anger_atk_up + "倍";
				}
				_labelCoopRaidFullPowerEffect.text = buffStr;
			} 
			else
			{
	            string buffStr = string.Empty;
	            if (raid.hp_up > 1)
	            {
	                buffStr += "HP" + raid.hp_up + "倍";
	            }
	            if (raid.atk_up > 1)
	            {
	                if (buffStr.Length > 0)
	                {
	                    buffStr += "　";
	                }
	                buffStr += "ATK" + raid.atk_up + "倍";
	            }
	            _statusUpInfo.text = buffStr;
			}
			
            int powerNow = DataManager.user.player.powerNow;
            // The icon strip is scaled to one icon per soul, so 3 souls give width 78. With zero
            // souls it is hidden.
            if (powerNow > 0)
            {
                _soulIcon.gameObject.SetActive(true);
                Vector3 conScale = _soulIcon.localScale;
                conScale.x = _soulIconSize * powerNow;
                _soulIcon.localScale = conScale;
            }
            else
            {
                _soulIcon.gameObject.SetActive(false);
            }

            _nullBtnInfo.SetActive(true);
            _btnFriendSelect.cachedGameObject.SetActive(false);
        }
        else
        {
            // Help request mode shows its button group, makes the base slightly taller and shows
            // the friend select button.
            _nullButtonRoot[1].SetActive(true);
            baseLY = 620;
            var resPos = _nullBtnPos[2].localPosition;
            _btnFriendSelect.cachedGameObject.SetActive(true);
            // Friend select is disabled when InitRescueCall found no more friends than the rescue
            // limit.
            if (_disableAnotherFriend)
            {
                _btnFriendSelect.isEnabled = false;
            }
            else
            {
                _btnFriendSelect.isEnabled = true;
            }
            // Applies the enabled or disabled colour at once instead of letting it fade in.
            _btnFriendSelect.UpdateColor(_btnFriendSelect.isEnabled, true);

            _nullBtnInfo.SetActive(false);
        }

        Vector3 sizeBase = _transBase.localScale;
        sizeBase.y = baseLY;
        _transBase.localScale = sizeBase;

        _decided = false;
    }

    /// <summary>
    /// Appends the participant names to _scrollText_L after any existing lines, puts damages in
    /// _scrollText_R, and builds a matching underline column padded to a fixed number of rows.
    /// </summary>
    void GetAttakers()
    {
        string dmgGap = string.Empty;
        string underLine = string.Empty;
        int lineCount = 0;

        // ここまでにすでに改行が入っていたら調整が必要
        if (_scrollText_L.text.Length > 0)
        {
            // Each line already in the left text adds a leading newline to the damage and
            // underline columns, and counts as a row, so all three columns line up.
            string[] args = _scrollText_L.processedText.Split('\r', '\n');
            for (int i = 0; i < args.Length - 1; ++i)
            {
                dmgGap += "\n";
                underLine += "\n";
                ++lineCount;
            }
        }

        // The header takes one row. Its underline is added now, while the damage column gets no
        // entry for it, so the first damage lands on the first name's row.
        string name = "【参加者】";
        underLine += _txtUnderLine;
        ++lineCount;
		
        // A missing or empty attacker list shows one "なし" row and hides the damage and time
        // columns.
        if (_raidInfo.attacker == null || _raidInfo.attacker.Length == 0)
        {
            name += "\nなし\n";
            _scrollText_R.cachedGameObject.SetActive(false);
            _scrollText_Time.cachedGameObject.SetActive(false);
            underLine += "\n" + _txtUnderLine;
            ++lineCount;
        }
        else
        {
            // Each attacker adds one row to the name, damage and underline columns together.
            foreach (var attacker in _raidInfo.attacker)
            {
                name += "\n" + attacker.name;
                dmgGap += "\n" + attacker.damage + " ダメージ";
                underLine += "\n" + _txtUnderLine;
                ++lineCount;
            }
            _scrollText_R.cachedGameObject.SetActive(true);
            _scrollText_R.text = dmgGap;
            _scrollText_R.pivot = UIWidget.Pivot.Right;
            _scrollText_Time.cachedGameObject.SetActive(false);
        }
        // Appends rather than assigns, which keeps the top padding or earlier lines the caller put
        // in the left text.
        _scrollText_L.text += name;

        // 間が開かないように
        int lineMax = 7;
        // Soul select uses the short layout, so fewer padding rows are needed.
        if (_windowType == RaidBossWindowType.SelectSoulNum)
        {
            lineMax = 5;
        }
        // Pads the underline column to lineMax rows. For example, with no top text and 2
        // attackers, lineCount is 3, so 4 more underlines make 7 rows.
        for (int i = lineCount; i < lineMax; ++i)
        {
            underLine += "\n" + _txtUnderLine;
        }
        _scrollTxtLine.text = underLine;
    }

    /// <summary>
    /// Fills three columns (name, rank and time since last login) with one friend per row, squeezes
    /// each column to its width limit, and pads the underline column to 5 rows.
    /// </summary>
    void GetHelperFriends(FriendInfo[] friends)
    {
        // A null list returns early, so the columns keep their previous contents.
        if( null == friends )
        {
            return;
        }

        string name = string.Empty;
        string level = string.Empty;
        string time = string.Empty;
        string underLine = string.Empty;

        int count = 0;
        // Rows are joined with newlines and there is no trailing newline after the last friend.
        foreach (var friend in friends)
        {
            name += friend.name;
            level += "Rank " + friend.lv;
            time += DataManager.getDiffTime(friend.lasttime, false);
            underLine += _txtUnderLine;
            ++count;
            // Appends a newline only between friends, so the last one is not followed by an empty
            // row.
            if (count < friends.Length)
            {
                name += "\n";
                level += "\n";
                time += "\n";
                underLine += "\n";
            }
        }
        _scrollText_L.text = name;
        Vector3 nameSize = _scrollText_L.cachedTransform.localScale;
        var nameTxtSize = _scrollText_L.font.CalculatePrintedSize(_scrollText_L.text, true, UIFont.SymbolStyle.None);
        // Width uses the same rule as the HP label, scaling x down when the printed width times y
        // exceeds 220. For example, y 28 and a width of 10 give 280, so x becomes 28 × 220 / 280 =
        // 22.
        float widthName = nameSize.y * nameTxtSize.x;
        if (widthName > _maxWidthName)
        {
            nameSize.x = nameSize.y * (_maxWidthName / widthName);
        }
        else
        {
            nameSize.x = nameSize.y;
        }
        _scrollText_L.cachedTransform.localScale = nameSize;

        _scrollText_R.cachedGameObject.SetActive(true);
        _scrollText_R.text = level;
        Vector3 rankSize = _scrollText_R.cachedTransform.localScale;
        var rankTxtSize = _scrollText_R.font.CalculatePrintedSize(_scrollText_R.text, true, UIFont.SymbolStyle.None);
        float widthRank = rankSize.y * rankTxtSize.x;
        // The rank column is limited by the damage width constant (200), since it occupies the
        // same right-hand column.
        if (widthRank > _maxWidthDamage)
        {
            rankSize.x = rankSize.y * (_maxWidthDamage / widthRank);
        }
        else
        {
            rankSize.x = rankSize.y;
        }
        _scrollText_R.cachedTransform.localScale = rankSize;

        _scrollText_Time.cachedGameObject.SetActive(true);
        _scrollText_Time.text = time;
        Vector3 timeSize = _scrollText_Time.cachedTransform.localScale;
        var timeTxtSize = _scrollText_Time.font.CalculatePrintedSize(_scrollText_Time.text, true, UIFont.SymbolStyle.None);
        float widthTime = timeSize.y * timeTxtSize.x;
        if (widthTime > _maxWidthTime)
        {
            timeSize.x = timeSize.y * (_maxWidthTime / widthTime);
        }
        else
        {
            timeSize.x = timeSize.y;
        }
        _scrollText_Time.cachedTransform.localScale = timeSize;

        // Pads to 5 rows. Each padding line starts with a newline, so it follows the last friend's
        // underline.
        for (int i = count; i < 5; ++i)
        {
            underLine += "\n" + _txtUnderLine;
        }
        _scrollTxtLine.text = underLine;
    }

    /// <summary>
    /// Returns the user's full friend list as stored in DataManager.
    /// </summary>
    FriendInfo[] SamplingFriends()
    {
        return DataManager.user.friendList;
    }


    #region ComposeMessage Series
    /// <summary>
    /// Handles the main button. The first tap disables all buttons and marks the window decided. It
    /// then reports OK, or Soul_3 in soul select, or dismisses and destroys the window when there
    /// is no callback.
    /// </summary>
    void OK()
    {
        if (_decided)
        {
            return;
        }
        // The sound plays before the callback check, so it is heard even when the window just
        // closes.
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }
        // After the callback the window stays up with buttons disabled until the caller dismisses
        // it or calls EnableButtons.
        _decided = true;
        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            SelectType selectType = SelectType.OK;
            if (_windowType == RaidBossWindowType.SelectSoulNum)
            {
                selectType = SelectType.Soul_3;
            }
            _callback(selectType);
        }
    }
    /// <summary>
    /// In soul select this button is the 1-soul attack, not a cancel. In coop help requests it asks
    /// for confirmation before reporting Cancel. In other modes it reports Cancel directly.
    /// </summary>
    void Cancel()
    {
        if (_decided)
        {
            return;
        }
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }
        _decided = true;
        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            SelectType selectType = SelectType.Cancel;
            if (_windowType == RaidBossWindowType.SelectSoulNum)
            {
                SoundManager.GetSePlayer().PlaySE("SE_FIX");
                selectType = SelectType.Soul_1;

                _callback(selectType);
            }
            else if (_windowType == RaidBossWindowType.HelpRequest &&
                     _raidInfo.isAnger())
            {
				// The confirmation dialog is shared with Close. "Yes" reports Cancel, and "no"
				// closes the dialog and re-enables this window's buttons.
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                CreateCommonDialog();
                _commonDialog.SetCommonDialog(res =>
                                              {
                                                  DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                                  // Unity's == reports a destroyed object as null, so
                                                  // this stops the lambda when the window was
                                                  // destroyed while the dialog was open.
                                                  if (this == null)
                                                  {
                                                      return;
                                                  }

                                                  if (res)
                                                  {
                                                      SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

                                                      if (_commonDialog != null)
                                                      {
                                                          _commonDialog.Dismiss(true);
                                                          _commonDialog = null;
                                                      }

                                                      // The dialog is dismissed before the callback, so
                                                      // the caller never sees it still open.
                                                      _callback(SelectType.Cancel);
                                                  }
                                                  else
                                                  {
                                                      SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                                                      if (_commonDialog != null)
                                                      {
                                                          _commonDialog.Dismiss(true);
                                                          _commonDialog = null;
                                                      }

                                                      // Clears _decided and re-enables the buttons so the
                                                      // player can choose again.
                                                      EnableButtons();
                                                  }
                                              }, PanelCommonDialog.TitleType.CommonBase, "確認", "暴走した魔神と戦うのをあきらめますか？\n" + NGUIFontColorTag.red + "※暴走魔神はいなくなります。[-]", true, true);
                _commonDialog.SetOKButtonTxt("はい");
                _commonDialog.SetCancelButtonTxt("いいえ");
            }
            else
            {
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                _callback(selectType);
            }
        }
    }
    /// <summary>
    /// Coop soul select's 1-soul button. Outside soul select it reports Cancel with the cancel
    /// sound.
    /// </summary>
    void OnTapCoopRaid0()
    {
        if (_decided)
        {
            return;
        }

        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }


        _decided = true;

        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            SelectType selectType = SelectType.Cancel;
            if (_windowType == RaidBossWindowType.SelectSoulNum)
            {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				selectType = SelectType.Soul_1;
            }
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}

            _callback(selectType);
        }
    }

    /// <summary>
    /// Coop soul select's 3-soul button. Outside soul select it reports Cancel with the cancel
    /// sound.
    /// </summary>
    void OnTapCoopRaid1()
    {
        if (_decided)
        {
            return;
        }

        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }


        _decided = true;

        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            SelectType selectType = SelectType.Cancel;
            if (_windowType == RaidBossWindowType.SelectSoulNum)
            {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				selectType = SelectType.Soul_3;
            }
			else
			{
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}

            _callback(selectType);
        }
    }
    /// <summary>
    /// Has the same body as OK, so the callback receives OK (or Soul_3 in soul select) and cannot
    /// tell this button from the next two.
    /// </summary>
    void OnTapRequestFriend()
    {
        if (_decided)
        {
            return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }
        _decided = true;
        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            SelectType selectType = SelectType.OK;
            if (_windowType == RaidBossWindowType.SelectSoulNum)
            {
                selectType = SelectType.Soul_3;
            }
            _callback(selectType);
        }
    }
    /// <summary>
    /// Same behaviour as OK and OnTapRequestFriend.
    /// </summary>
    void OnTapRequestRandom()
    {
        if (_decided)
        {
            return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }
        _decided = true;
        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            SelectType selectType = SelectType.OK;
            if (_windowType == RaidBossWindowType.SelectSoulNum)
            {
                selectType = SelectType.Soul_3;
            }
            _callback(selectType);
        }
    }
    /// <summary>
    /// Same behaviour as OK and OnTapRequestFriend.
    /// </summary>
    void OnTapRequestRetire()
    {
        if (_decided)
        {
            return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }
        _decided = true;
        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            SelectType selectType = SelectType.OK;
            if (_windowType == RaidBossWindowType.SelectSoulNum)
            {
                selectType = SelectType.Soul_3;
            }
            _callback(selectType);
        }
    }

    /// <summary>
    /// Reports AnotherFriend without disabling buttons. The caller is expected to refresh through
    /// UpdateRescueFriendList, which clears _decided.
    /// </summary>
    void FriendSelect()
    {
        if (_decided)
        {
            return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        _decided = true;
        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            _callback(SelectType.AnotherFriend);
        }
    }

    /// <summary>
    /// Disables input and reports SuperSoul. The first time, the report waits until the super soul
    /// explanation shown under the parent object has been closed.
    /// </summary>
    void SelectSuperSoul()
    {
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }
        _decided = true;


        // The explanation is shown only while the user's READ_SUPER_GUTS client flag is unset.
        if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_SUPER_GUTS))
        {
            _isShowingFirstDesc = true;
            FirstDesc.ShowFirstDesc(() =>
                                    {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                {
                    return;
                }

                if (_callback == null)
                {
                    Dismiss(true);
                }
                else
                {
                    _callback(SelectType.SuperSoul);
                }
                // Cleared after the callback, so the back key stays blocked until the result has
                // been reported.
                _isShowingFirstDesc = false;
            }, eFirstDescID.SUPER_GUTS, transform.parent.gameObject, false);
            return;
        }

        if (_callback == null)
        {
            Dismiss(true);
        }
        else
        {
            _callback(SelectType.SuperSoul);
        }
    }

    /// <summary>
    /// Used by the × button and the back key. Coop help requests ask for confirmation before
    /// reporting Close, and every other mode reports Close at once.
    /// </summary>
    void Close()
    {
        if (_decided)
        {
            return;
        }
        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        for (int i = 0; i < _button.Length; ++i)
        {
            _button[i].isEnabled = false;
        }
        _decided = true;
        if (_callback == null)
        {
            Dismiss(true);
        }
        else if (_windowType == RaidBossWindowType.HelpRequest &&
                 _raidInfo.isAnger())
        {
            // Same confirmation as Cancel's coop branch, but "yes" reports Close.
            CreateCommonDialog();
            _commonDialog.SetCommonDialog(res =>
                                          {
                                              DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                                              if (this == null)
                                              {
                                                  return;
                                              }

                                              if (res)
                                              {
                                                  SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

                                                  if (_commonDialog != null)
                                                  {
                                                      _commonDialog.Dismiss(true);
                                                      _commonDialog = null;
                                                  }

                                                  _callback(SelectType.Close);
                                              }
                                              else
                                              {
                                                  SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                                                  if (_commonDialog != null)
                                                  {
                                                      _commonDialog.Dismiss(true);
                                                      _commonDialog = null;
                                                  }

                                                  EnableButtons();
                                              }
                                          }, PanelCommonDialog.TitleType.CommonBase, "確認", "暴走した魔神と戦うのをあきらめますか？\n" + NGUIFontColorTag.red + "※暴走魔神はいなくなります。[-]", true, true);
            _commonDialog.SetOKButtonTxt("はい");
            _commonDialog.SetCancelButtonTxt("いいえ");
        }
        else
        {
            _callback(SelectType.Close);
        }
    }

    /// <summary>
    /// Finds the dialog parent by name when none is assigned, then builds the common dialog once
    /// and reuses it while _commonDialog is set.
    /// </summary>
    void CreateCommonDialog()
    {
        if( null == _nullCommonDialog )
        {
            _nullCommonDialog = GameObject.Find("Null_CommonDialog");
        }

        // The confirmation lambdas set _commonDialog to null after dismissing it, so each new
        // confirmation creates a fresh instance.
        if (_commonDialog == null)
        {
            GameObject obj = (GameObject)NGUITools.AddChild(_nullCommonDialog,
                                       Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            _commonDialog = obj.GetComponent<PanelCommonDialog>();
        }
    }

    #endregion

    #region Tweener Series
    /// <summary>
    /// Runs when a tween finishes. The forward (open) direction only unlocks input; the reverse
    /// direction also hides or destroys the window as Dismiss requested.
    /// </summary>
    void TweenEnd()
    {
        _isPlayingTween = false;
        if (_tweener.direction == AnimationOrTween.Direction.Forward)
        {
            return;
        }
        // Destroy also releases references; hiding keeps the object for another BringIn or Init
        // call.
        if (_destroyOnDismiss)
        {
            DestroyWindow();
        }
        else
        {
            _panelWindow.SetActive(false);
            _scrollPanel.cachedGameObject.SetActive(false);
            _touchBlock.enabled = false;
        }
    }
    /// <summary>
    /// Polls the asset bundle manager once per frame until the requested texture is available, then
    /// puts it on the icon in place of the placeholder.
    /// </summary>
    IEnumerator LoadBossIcon(string texName)
    {
        Texture2D icon = null;
        // Keeps waiting as long as the asset is not returned; OnDisable, and DestroyWindow through
        // it, stop this loop.
        while (icon == null)
        {
            icon = AssetBundleManager.Get().GetObject(typeof(Texture2D), texName, null) as Texture2D;
            yield return null;
        }
        // The icon widget is switched off while its texture changes and switched back on
        // afterwards.
        _bossIcon.enabled = false;
        _bossIcon.mainTexture = icon;
        _bossIcon.enabled = true;
        yield return null;
    }
    #endregion
}
