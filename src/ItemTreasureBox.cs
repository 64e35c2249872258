/*
 * Shows one reward item as a treasure box that opens with an animation. GetIconName maps a reward
 * kind and id to a sprite name and a display name. Initialize uses that mapping, sets the labels
 * for count, coin type, points, fever or bravely, and picks the box clip from the treasure type.
 * StartAnimation only arms a delayed start, which Update carries out once the delay has run down.
 * SkipAnimation jumps to the final frame, and IsAnimationEnd lets callers poll for completion.
 * While the component is enabled, a finger tap inside a fixed time window skips the middle of the
 * clip.
 */
using UnityEngine;

public class ItemTreasureBox : MonoBehaviour
{
    public GameObject _nullItem;
    public UISprite _itemSprite;
    public CommonItemIcon _commonItemIcon;
	public UISprite _coinType;
    public UILabel _getNum;
    public UILabel _itemNum;
    public GameObject _getPt;
    public GameObject _getNumTxt;
    public GameObject _nullFever;
    public GameObject _Fever;
    public GameObject _greatFever;
	public GameObject _nullBravely;
	
    public Animation _animation;
    public GameObject _fadeBG;
    public UILabel _itemText;

    static public readonly string _fairyStone = "main_gui_icon_stone_01";
    static public readonly string _achievePt = "main_gui_icon_achievement_01";
    /// <summary>
    /// For TreasureKind.item, GetIconName indexes this table directly by item id, for ids 1 to
    /// Length-1. Slot 0 is never read, and several ids share a sprite. The trailing comments name
    /// the ItemCode each slot is meant to match, so adding a slot anywhere but the end shifts every
    /// later id onto the wrong icon. Ids from 1001 to 1017 never reach this table.
    /// </summary>
    static public readonly string[] _itemIconName =  {
        string.Empty
      , "main_gui_icon_stamina_01"	//$ ItemCode.RECOVER_SP_01
      , "main_gui_icon_guts_01"		//$ ItemCode.RECOVER_GUTS_01
      , "main_gui_icon_revival_01"	//$ ItemCode.RECOVER_REVIVE
      , "main_gui_icon_stamina_02"	//$ ItemCode.RECOVER_SP_02
      , "main_gui_icon_guts_02"		//$ ItemCode.RECOVER_GUTS_02
      , "main_gui_icon_revival_01"	//$ ItemCode.RECOVER_REVIVE_2
      , "main_gui_icon_ticket_01"	//$ ItemCode.TICKET_NORMAL
      , "main_gui_icon_ticket_04"	//$ ItemCode.TICKET_EXP
      , "main_gui_icon_ticket_03"	//$ ItemCode.TICKET_SP // こいつは直で参照しているのでここは任意
      , "main_gui_icon_coin_01" 	//$ ItemCode.COIN_01
      , "main_gui_icon_coin_02" 	//$ ItemCode.COIN_02
      , "main_gui_icon_coin_03" 	//$ ItemCode.COIN_03
      , "main_gui_icon_ring_01" 	//$ ItemCode.RING_00
      , "main_gui_icon_Bless_00"	//$ ItemCode.BLESS_01
      , "main_gui_icon_coin_04" 	//$ ItemCode.COIN_04
      , "main_gui_icon_cutstamina_01" //$ ItemCode.REDUCE_ENERGY_TIME_BONUS
      , "main_gui_icon_hornor"		//$ ItemCode.HONOR
      , "main_gui_icon_awake"		//$ ItemCode.AWAKE
      , "main_gui_icon_awakegold"	//$ ItemCode.AWAKE_GOLD
      , "main_gui_icon_coin_05" 	//$ ItemCode.COIN_05
      , "main_gui_icon_Bless_00"	//$ ItemCode.BLESS_00
      , "main_gui_icon_Bless_01"	//$ ItemCode.BLESS_01
      , "main_gui_icon_bottle_00"	//$ ItemCode.APOTION_1
      , "main_gui_icon_bottle_02"	//$ ItemCode.APOTION_1S
      , "main_gui_icon_bottle_01"	//$ ItemCode.APOTION_2
      , "main_gui_icon_scroll_00"	//$ ItemCode.CLOCHE_1
      , "main_gui_icon_scroll_00"	//$ ItemCode.CLOCHE_1S
      , "main_gui_icon_scroll_00"	//$ ItemCode.CLOCHE_2
      , "main_gui_icon_scroll_01"	//$ ItemCode.WELLS_1
      , "main_gui_icon_scroll_01"	//$ ItemCode.WELLS_1S
      , "main_gui_icon_scroll_01"	//$ ItemCode.WELLS_2
      , "main_gui_icon_ticket_05"	//$ ItemCode.SELL_TICKET
      , "main_gui_icon_scroll_01"	//$ ItemCode.SELL_SCROLL
      , "main_gui_icon_soulpeace"	//$ ItemCode.SOULPIECE
      , "main_gui_icon_challenge_01"	//$ challengePoint
      , "main_gui_icon_ticket_06"  // $ ItemCode.LEVER_ARTS
    };
    /// <summary>
    /// Sprite shared by every item id in the 1001–1017 range.
    /// </summary>
    static public readonly string _spTicketIconName = "main_gui_icon_ticket_03";

    static public readonly string _fairyStoneName = "精霊石";
    static public readonly string _achievePtName = "戦功ポイント";
    static public readonly string[] _jobTypeName = {
            "戦"
            , "弓"
            , "魔"
            , "僧"
            , "騎"
            , "ALL"
        };

    /// <summary>
    /// Fever, great fever and bravely are all children of _nullFever. The caller must set
    /// _greatFever after this, as Initialize does.
    /// </summary>
    private void dispFever()
    {
        this._nullFever.SetActive(true);
        this._Fever.SetActive(true);
        this._nullBravely.SetActive(false);
    }

    /// <summary>
    /// Bravely reuses the same _nullFever container, so it first turns off both fever children to
    /// keep the two displays from showing together.
    /// </summary>
    private void dispBravely()
    {
        this._nullFever.SetActive(true);
        this._Fever.SetActive(false);
        this._greatFever.SetActive(false);
        this._nullBravely.SetActive(true);
    }

    /// <summary>
    /// Disabling the shared parent hides fever, great fever and bravely at once without changing
    /// their own active flags.
    /// </summary>
    private void hideFeverBravely()
    {
        this._nullFever.SetActive(false);
    }

    /// <summary>
    /// _getItem is the item given to Initialize. _playAnim means a start is armed but not yet
    /// played. _counter is the seconds left before that start. _stopOnTap lets one tap skip ahead.
    /// _animName is the clip picked by Initialize.
    /// </summary>
    private ItemDetail _getItem;
    private bool _setBG;
    private bool _playAnim;
    private bool _stopOnTap;
    private string _animName;
    private float _counter;
    private bool _isConquestFirstReward;

    public void Awake()
    {
        // The item stays hidden until the box animation actually starts.
        this._nullItem.SetActive(false);
        this._getItem = null;
        this._setBG = false;
        this._playAnim = false;
        this._stopOnTap = false;
        this._animName = string.Empty;
        this._counter = 0.0f;
        this._isConquestFirstReward = false;
    }

    /// <summary>
    /// Once an armed start's delay reaches zero, this shows the item, applies the background
    /// choice, plays the clip with its opening sound, and disarms. For example, a delay of 0.5 at
    /// 60 fps plays about 30 frames later, and a delay of 0 plays on the next frame. Because the
    /// counter also keeps falling while nothing is armed, StartAnimation must always overwrite it.
    /// </summary>
    public void Update()
    {
        if (this._playAnim && (this._counter <= 0.0f))
        {
            this._nullItem.SetActive(true);
            this._fadeBG.SetActive(this._setBG);
            this._animation.Play(this._animName);
            this._playAnim = false;
            SoundManager.GetSePlayer().PlaySE("SE_TAKARA_OPEN");
        }
        else
        {
            this._counter -= Time.deltaTime;
        }
    }

    public void OnEnable()
    {
        // Removal in OnDisable works with a new delegate instance because delegates compare equal
        // by target and method. This keeps a disabled box from reacting to taps.
        FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler(this.TreasureBox_OnFingerTap);
    }

    public void OnDisable()
    {
        FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler(this.TreasureBox_OnFingerTap);
    }

    /// <summary>
    /// Wraps the raw values in a throwaway ItemDetail, with a Normal treasure, not closed and fever
    /// 0, so that both overloads share one mapping.
    /// </summary>
    static public void GetIconName(TreasureKind type, int id, int val, out string iconName, out string itemName)
    {
        iconName = string.Empty;
        itemName = string.Empty;
        ItemDetail item = new ItemDetail();
        item.treasure = TreasureType.Normal;
        item.type = type;
        item.id = id;
        item.val = val;
        item.isClosed = false;
        item.fever = 0;
        GetIconName(item, out iconName, out itemName);
    }

    /// <summary>
    /// For arcana kinds, the looked-up record's rarity index plus one must be between 1 and 3. For
    /// example, index 2 gives "main_gui_icon_arcana_03" and the record's own name. Index 3 gives 4
    /// and is rejected. When the lookup returns null or the rarity is out of range, iconName stays
    /// empty and itemName keeps the generic kind label. Initialize treats the empty iconName as
    /// "hide the icon".
    /// </summary>
    static public void GetIconName(ItemDetail item, out string iconName, out string itemName)
    {
        iconName = string.Empty;
        itemName = string.Empty;

		switch (item.type)
		{
			case TreasureKind.card:
				itemName = "アルカナ";
        		charaParameter chara = DataManager.chara.get(item.id);
        		if (chara != null) {
            		int rarityNo = (int)chara.GetRarityIndex() + 1;
        	    	if ((rarityNo > 0) && (rarityNo < 4))
    	        	{
	            	    iconName = "main_gui_icon_arcana_0" + rarityNo;
					    itemName = chara.name;
	        	    }
        		}
				break;
			case TreasureKind.chara_rf:
				itemName = "成長のアルカナ";
		        charaReinParam ch = DataManager.chara.getReinforce(item.id);
		        if (ch != null) 
		        {
		            int rarityNo = (int)ch.GetRarityIndex() + 1;
		            if ((rarityNo > 0) && (rarityNo < 4))
		            {
		                iconName = "main_gui_icon_arcana_0" + rarityNo;
					    itemName = ch.name;
		            }
		        }
				break;
			case TreasureKind.weapon_rf:
				itemName = "武器強化アルカナ";
	        	weaponReinforce weaReinforce = DataManager.weapon.getReinforce(item.id);
			    if (weaReinforce != null) 
			    {
				    int rarityNo = (int)weaReinforce.GetRarityIndex() + 1;
				    if ((rarityNo > 0) && (rarityNo < 4))
				    {
				        iconName = "main_gui_icon_arcana_0" + rarityNo;
					    itemName = weaReinforce.name;
				    }
			    }
				break;
			case TreasureKind.weapon_ev:
				itemName = "武器進化アルカナ";
	        	weaponEvolve weaEvolve = DataManager.weapon.getEvolve(item.id);	//進化は名前のIDさえ取れれば良い
			    if (weaEvolve != null) 
			    {
				    int rarityNo = (int)weaEvolve.GetRarityIndex() + 1;
				    if ((rarityNo > 0) && (rarityNo < 4))
				    {
				        iconName = "main_gui_icon_arcana_0" + rarityNo;
					    itemName = weaEvolve.name;
				    }
			    }
			    break;
			case TreasureKind.chara_lb:
				itemName = "限界突破アルカナ";
	        	charaLimitBreakParam limitBreak = DataManager.chara.getLimitBreak(item.id);
		        if (limitBreak != null) 
		        {
		            int rarityNo = (int)limitBreak.GetRarityIndex() + 1;
		            if ((rarityNo > 0) && (rarityNo < 4))
		            {
		                iconName = "main_gui_icon_arcana_0" + rarityNo;
		                itemName = limitBreak.name;
		            }
		        }
				break;
			case TreasureKind.item:
	            // The 1001–1017 range is tested first because those ids are far past the end of
	            // _itemIconName. An id of 0 or below, or one at or past the table length outside
	            // that range, leaves both outputs empty.
	            if ((1001 <= item.id)
                 && (item.id < 1018))
	            {
                    iconName = _spTicketIconName;
	                itemName = DataManager.item.GetName(item.id);
	            }
	            else if ((item.id > 0) 
	                && (item.id < _itemIconName.Length))
	            {
	                iconName = _itemIconName[item.id];
	                itemName = DataManager.item.GetName(item.id);
				}
				break;
			case TreasureKind.event_point:
				iconName = _achievePt;
				itemName = _achievePtName;
				break;
			case TreasureKind.stone:
	            iconName = _fairyStone;
	            itemName = _fairyStoneName;
				break;
			case TreasureKind.gold:
				iconName = "main_gui_icon_coin_01";
				itemName = "ゴールド";
				break;
			// Unknown kinds are logged, and the non-empty "UNKNOWN" name makes Initialize show the
			// icon rather than hide it.
			default:
				DebugUtils.LogError("未知のアイテムが排出されたみたいです type:"+ (int)item.type);
				iconName = "UNKNOWN"; //明らかなエラーを出すべくUNKNOWNを入れる
				itemName = "不明なアイテム";
				break;
		}
    }

    public void Initialize(ItemDetail item)
    {
        this.Initialize(item, false, false);
    }

    /// <summary>
    /// setBG sets whether the fade background is shown now and when the animation starts. isUzu
    /// prefixes the clip name with "Uzu_". Call setConquestFirstReward before this if it is needed,
    /// because the stone count check below reads that flag.
    /// </summary>
    public void Initialize(ItemDetail item, bool setBG, bool isUzu)
    {
        this._getItem = item;
        string iconName;
        string itemName;

        ItemTreasureBox.GetIconName(item, out iconName, out itemName);

        // iconName is only used as a show or hide switch. The common icon builds its own look from
        // the item's type and id.
        if (iconName.Length == 0) {
            this._commonItemIcon.gameObject.SetActive(false);
        } else {
            this._commonItemIcon.gameObject.SetActive(true);
            this._commonItemIcon.Initialize(item.type, item.id, null, null);
        }

        // Only COIN_01 to COIN_04 items take this branch. Each one shows its own text sprite and
        // the amount in _getNum, and hides the fever, bravely and item-count displays.
        if (item.type == TreasureKind.item && 
            (item.id == (int)ItemCode.COIN_01 ||
             item.id == (int)ItemCode.COIN_02 ||
             item.id == (int)ItemCode.COIN_03 ||
             item.id == (int)ItemCode.COIN_04)) {

            switch ((ItemCode)item.id) {
                case ItemCode.COIN_01: 
                    this._coinType.cachedGameObject.SetActive (true);
                    this._coinType.spriteName = "com_gui_Tbox_Text01";
                    this._coinType.MakePixelPerfect ();
                    break;
                case ItemCode.COIN_02: 
                    this._coinType.cachedGameObject.SetActive (true);
                    this._coinType.spriteName = "com_gui_Tbox_Text02";
					this._coinType.MakePixelPerfect ();
                    break;
                case ItemCode.COIN_03: 
                    this._coinType.cachedGameObject.SetActive (true);
                    this._coinType.spriteName = "com_gui_Tbox_Text03";
                    this._coinType.MakePixelPerfect ();
                    break;
                case ItemCode.COIN_04:
					this._coinType.cachedGameObject.SetActive(true);
					this._coinType.spriteName = "com_gui_Tbox_Text07";
					this._coinType.MakePixelPerfect();
					break;
            }
            
            this._getNumTxt.SetActive(true);
            this._getNum.cachedGameObject.SetActive(true);
            this._getNum.text = item.val.ToString();
            this._getPt.SetActive(false);
			this.hideFeverBravely ();
            this._itemNum.cachedGameObject.SetActive(false);
        }
        else if (item.type == TreasureKind.event_point)
        {
            this._getPt.SetActive(true);
            this._getNum.cachedGameObject.SetActive(true);
            this._getNum.text = item.val.ToString();

            //フィーバー中はGETの下にFEVER!!を表示する
            if (item.fever > 0)
            {
                this.dispFever();

                // Great fever shows only when the cover info exists and the item's fever is above
                // its normal_fever. For example, normal_fever 1 with fever 2 shows great fever,
                // while fever 1 shows plain fever.
                if ((DataManager.gameinfo.cover != null) &&
                        (item.fever > DataManager.gameinfo.cover.normal_fever))
                {
                    this._greatFever.SetActive(true);
                }
                else
                {
                    this._greatFever.SetActive(false);
                }
            }
            else
            {
                this.hideFeverBravely();
            }

            this._coinType.cachedGameObject.SetActive (false);
            this._getNumTxt.SetActive(false);
            this._itemNum.cachedGameObject.SetActive(false);
        }
        else
        {
            this._coinType.cachedGameObject.SetActive(false);
            this._getNumTxt.SetActive(false);
            this._getNum.cachedGameObject.SetActive(false);
			this.hideFeverBravely ();
            this._getPt.SetActive(false);

            // The item-count label appears in three cases. The first is a TreasureKind.item with
            // more than one unit. The second is stones with more than one unit, only when the
            // conquest first-reward flag is set. The third is soul pieces at any amount. The
            // suffix depends on the id: tickets, COIN_04 and SP tickets use "枚", HORNOR_01 uses
            // "pts", and everything else uses "個".
            if (item.type == TreasureKind.item && item.val > 1)
            {
                this._itemNum.cachedGameObject.SetActive(true);
                if (item.id == (int)ItemCode.TICKET_01 ||
                    item.id == (int)ItemCode.TICKET_02 ||
                    item.id == (int)ItemCode.TICKET_03 ||
                    item.id == (int)ItemCode.TICKET_04 ||
                    item.id == (int)ItemCode.TICKET_05 ||
                    item.id == (int)ItemCode.COIN_04 ||
                    ((1001 <= item.id) && (item.id < 1018)))
                {
                    this._itemNum.text = item.val + "枚獲得";
                }
                else if (item.id == (int)ItemCode.HORNOR_01)
                {
                    this._itemNum.text = item.val + "pts獲得";
                }
                else
                {
                    this._itemNum.text = item.val + "個獲得";
                }
            }
            else if ((this._isConquestFirstReward == true) && (item.type == TreasureKind.stone) && (item.val > 1))
            {
                this._itemNum.cachedGameObject.SetActive(true);
                this._itemNum.text = item.val + "個獲得";
            }
            else if ((item.type == TreasureKind.item) && (item.id == (int)ItemCode.SOUL_PIECE))
            {
                this._itemNum.cachedGameObject.SetActive(true);
                this._itemNum.text = item.val + "個獲得";
            }
            else
            {
                this._itemNum.cachedGameObject.SetActive(false);
            }

            // hideFeverBravely ran earlier in this branch, so dispBravely turns the shared
            // container back on.
            if(item.bravely > 0) //Bravely表示
            {
                this.dispBravely();
            }
        }

        this._fadeBG.SetActive(setBG);
        this._setBG = setBG;

        // An unset (0) or Max treasure type is replaced with Normal, and the replacement is
        // written back into the given item.
        if ((item.treasure == 0)
            || (item.treasure == TreasureType.Max)) {
            item.treasure = TreasureType.Normal;
        }

        // The clip number is the treasure value minus one, padded to two digits. For example, a
        // treasure value of 3 gives "TreasurBox02", or "Uzu_TreasurBox02" when isUzu is true.
        int animationNo = (int)item.treasure - 1;
        this._animName = (isUzu == false ? string.Empty : "Uzu_") + string.Format("TreasurBox{0:D2}", animationNo);
        // Re-initializing cancels any armed start, so StartAnimation has to be called after
        // Initialize.
        this._playAnim = false;

        if (item.type == TreasureKind.item)
        {
            // For SP tickets, the name is cut just before "ＳＰチケット" and only the part before it is
            // shown, tinted light yellow. If that text is not in the name, the whole name is
            // shown. For non-item kinds, _itemText is left exactly as it was.
            if ((1001 <= item.id)
                && (item.id < 1018))
            {
                this._itemText.cachedGameObject.SetActive(true);

                string temp = itemName;
                int index = temp.IndexOf("ＳＰチケット");
                if (index >= 0)
                {
                    temp = temp.Substring(0, index);
                }
                this._itemText.text = temp;
                this._itemText.color = new Color(1.0f, 1.0f, 0.5f, 1.0f);
            }
            else
            {
                this._itemText.text = string.Empty;
                this._itemText.cachedGameObject.SetActive(false);
            }
        }

        // Stopping here keeps the box at rest until an armed start plays it.
        this._animation.Stop();
    }

    public ItemDetail GetTreasureItem()
    {
        return this._getItem;
    }

    public void StartAnimation(float delay)
    {
        this.StartAnimation(delay, true);
    }

    /// <summary>
    /// This only arms the start; Update plays the clip once the delay runs out. stopOnTap allows a
    /// single tap-to-skip while the clip plays.
    /// </summary>
    public void StartAnimation(float delay, bool stopOnTap)
    {
        this._playAnim = true;
        this._counter = delay;
        this._stopOnTap = stopOnTap;
        return;
    }

    /// <summary>
    /// A start that is still pending is played at once, without the opening sound. The clip is then
    /// moved to its last frame and sampled so the final pose shows immediately. The clip must exist
    /// under _animName, which Initialize sets.
    /// </summary>
    public void SkipAnimation()
    {
        if (this._playAnim)
        {
            this._nullItem.SetActive(true);
            this._fadeBG.SetActive(this._setBG);
            this._animation.Play(this._animName);
            this._playAnim = false;
        }

        // アニメーションが最後まで飛ぶように
        AnimationState ani = this._animation[this._animName];
        ani.time = ani.length;
        this._animation.Sample();
    }

    public bool IsAnimationEnd()
    {
        // A start that is armed but still waiting counts as not finished, even though nothing is
        // playing yet.
        if (this._playAnim == true)
        {
            return false;
        }

        return !this._animation.isPlaying;
    }

    /// <summary>
    /// Only a tap while the clip time is strictly between 0.317 and 2.183 seconds moves it to
    /// 2.183, and this happens at most once per start. Taps outside that window leave the skip
    /// available.
    /// </summary>
    private void TreasureBox_OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        if (this._stopOnTap == false)
        {
            return;
        }
        if (this._animation.isPlaying == false)
        {
            return;
        }
        if ((this._animation[this._animName].time > 0.317f)
            && (this._animation[this._animName].time < 2.183f))
        {
            this._animation[this._animName].time = 2.183f;
            this._stopOnTap = false;
        }
    }

    /// <summary>
    /// Read only by Initialize's stone count check, so this must be set before Initialize.
    /// </summary>
    public void setConquestFirstReward(bool flag)
    {
        this._isConquestFirstReward = flag;
        return;
    }
}
