/*
 * Picks and shows a quest's reward icon on one NGUI sprite. Awake builds a static table, once for
 * all instances, that maps each IconType to an atlas and a sprite name. It uses the atlases
 * assigned to whichever instance wakes first. SetIcon runs a fixed order of checks on the quest
 * type and the reward box data to choose one IconType. It then looks that type up in the table,
 * swaps the sprite, rescales it to a fixed height, and applies color and visibility. SetIcon
 * relies on Awake having filled the table, and it records the chosen type for GetIconType and
 * IsEnable.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardItemIcon : MonoBehaviour
{
    #region SerializeField
    /// <summary>
    /// Target sprite: SetIcon changes its atlas, sprite name, local scale, color and enabled state.
    /// </summary>
    public UISprite _itemIcon;
    /// <summary>
    /// These atlases are read only by the Awake that first builds the shared table, so on any later
    /// instance they play no part in lookups.
    /// </summary>
    public UIAtlas _mapAtlas;
    public UIAtlas _item1Atlas;
    public UIAtlas _item2Atlas;
    #endregion

    #region Private Attribute
    /// <summary>
    /// Last type that SetIcon applied successfully. It is None after Awake and stays as it is when
    /// SetIcon finds nothing to show or the lookup fails.
    /// </summary>
    private IconType _iconType;
    #endregion

    #region Const
        /// <summary>
        /// Height that SetIcon gives the sprite's local scale; the width follows the sprite's own
        /// aspect ratio.
        /// </summary>
        private const float IconScaleY = 64f;
    #endregion

    /// <summary>
    /// Max must stay last. Awake asserts that the table holds exactly (int)Max entries, one for
    /// each value from None up to the one before Max, so a new value needs a matching Add in Awake.
    /// </summary>
    public enum IconType
    {
        None = 0,
        AbilityArousal,

        TreasureBox_Normal,
        TreasureBox_Silver,
        TreasureBox_Gold,
        TreasureBoxOpen_Normal,
        TreasureBoxOpen_Silver,
        TreasureBoxOpen_Gold,

        Arcana_Normal,
        Arcana_Silver,
        Arcana_Gold,

        Stone,
        Gold,
        FortuneRing,

        Stamina,
        Stamina_Super,
        Stamina_Cut,

        GutsFruit,
        GutsFruit_Super,
        RevivalFruit,

        Coin_Arcana,
        Coin_Raid,
        Coin_Casino,
        Coin_Gacha,

        Point_Story,
        Point_Conquest,

        Ticket_Premium,
        Ticket_SP,
        Ticket_ChangeSSR,
        Ticket_ChangeSSR2,
        Ticket_Campaign,

        Statue,
        Statue_Gold,

        Whisle,
        Whisle_Gold,

        LessonBook,
        LessonBook_Gold,

        Drug_Red,
        Drug_Green,
        Drug_Blue,

        SoulPiece,
        UzuChallengeRecover,

        Max,
    }

    /// <summary>
    /// Holder for two values that cannot be changed after construction; in the table, First is the
    /// atlas and Second is the sprite name.
    /// </summary>
    public class Pair<T1, T2>
    {
        public T1 First { get; private set; }
        public T2 Second { get; private set; }
        public Pair(T1 first, T2 second)
        {
            this.First = first;
            this.Second = second;
        }
    }

    #region Dictionary
    /// <summary>
    /// Shared by all instances and built once; it is null until the first Awake runs.
    /// </summary>
    private static Dictionary<IconType, Pair<UIAtlas, string>> _iconComboDic = null;
    #endregion

    #region MonoBehaviour Methods
    void Awake()
    {
        _iconType = IconType.None;

        // Only the first instance to wake fills the table, so its atlas fields decide the atlas
        // used by every instance's lookups afterward.
        if (_iconComboDic == null)
        {
            // Dictionary.Add throws on a repeated key, so each IconType can appear once. The table
            // is built in a local and assigned at the end, so if an Add throws, the static stays
            // null and the next Awake tries again.
            var pack = new Dictionary<IconType, Pair<UIAtlas, string>>();

            // None is stored with a null pair only to keep the count equal to (int)Max. SetIcon
            // never looks None up, because each branch that sets setDone also picks a non-None
            // type.
            pack.Add(IconType.None, null);
            pack.Add(IconType.AbilityArousal, new Pair<UIAtlas, string>(_mapAtlas, "main_gui_icon_skill_01"));

            pack.Add(IconType.TreasureBox_Normal, new Pair<UIAtlas, string>(_mapAtlas, "btl_gui_tresure_info_01"));
            pack.Add(IconType.TreasureBox_Silver, new Pair<UIAtlas, string>(_mapAtlas, "btl_gui_tresure_info_02"));
            pack.Add(IconType.TreasureBox_Gold, new Pair<UIAtlas, string>(_mapAtlas, "btl_gui_tresure_info_03"));
            pack.Add(IconType.TreasureBoxOpen_Normal, new Pair<UIAtlas, string>(_mapAtlas, "btl_gui_tresuer_info_01_open"));
            pack.Add(IconType.TreasureBoxOpen_Silver, new Pair<UIAtlas, string>(_mapAtlas, "btl_gui_tresuer_info_02_open"));
            pack.Add(IconType.TreasureBoxOpen_Gold, new Pair<UIAtlas, string>(_mapAtlas, "btl_gui_tresuer_info_03_open"));

            pack.Add(IconType.Arcana_Normal, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_arcana_01"));
            pack.Add(IconType.Arcana_Silver, new Pair<UIAtlas, string>(_mapAtlas, "main_gui_icon_arcana_M_02"));
            pack.Add(IconType.Arcana_Gold, new Pair<UIAtlas, string>(_mapAtlas, "main_gui_icon_arcana_M_03"));

            pack.Add(IconType.Stone, new Pair<UIAtlas, string>(_mapAtlas, "main_gui_icon_stone_M_01"));

            pack.Add(IconType.Gold, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_coin_01"));
            pack.Add(IconType.FortuneRing, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_ring_01"));

            pack.Add(IconType.Stamina, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_stamina_01"));
            pack.Add(IconType.Stamina_Super, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_stamina_02"));
            pack.Add(IconType.Stamina_Cut, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_cutstamina_01"));

            pack.Add(IconType.GutsFruit, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_guts_01"));
            pack.Add(IconType.GutsFruit_Super, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_guts_02"));
            pack.Add(IconType.RevivalFruit, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_revival_01"));

            pack.Add(IconType.Coin_Arcana, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_coin_02"));
            pack.Add(IconType.Coin_Raid, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_coin_03"));
            pack.Add(IconType.Coin_Casino, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_coin_04"));
            pack.Add(IconType.Coin_Gacha, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_coin_05"));

            pack.Add(IconType.Point_Story, new Pair<UIAtlas, string>(_mapAtlas, "btl_gui_tresure_info_05"));
            pack.Add(IconType.Point_Conquest, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_hornor"));

            pack.Add(IconType.Ticket_Premium, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_ticket_01"));
            pack.Add(IconType.Ticket_SP, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_ticket_03"));
            pack.Add(IconType.Ticket_ChangeSSR, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_ticket_05"));
            pack.Add(IconType.Ticket_ChangeSSR2, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_ticket_06"));
            pack.Add(IconType.Ticket_Campaign, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_ticket_04"));

            pack.Add(IconType.Statue, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_Bless_00"));
            pack.Add(IconType.Statue_Gold, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_Bless_01"));

            pack.Add(IconType.Whisle, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_awake"));
            pack.Add(IconType.Whisle_Gold, new Pair<UIAtlas, string>(_item1Atlas, "main_gui_icon_awakegold"));

            pack.Add(IconType.LessonBook, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_scroll_00"));
            pack.Add(IconType.LessonBook_Gold, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_scroll_01"));

            pack.Add(IconType.Drug_Red, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_bottle_00"));
            pack.Add(IconType.Drug_Blue, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_bottle_01"));
            pack.Add(IconType.Drug_Green, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_bottle_02"));

            pack.Add(IconType.SoulPiece, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_soulpeace"));

            pack.Add(IconType.UzuChallengeRecover, new Pair<UIAtlas, string>(_item2Atlas, "main_gui_icon_challenge_01"));

            _iconComboDic = pack;
        }
        // Holds when each value below Max has one entry; adding an IconType before Max without a
        // matching Add above makes this assertion fail.
        Debug.Assert(_iconComboDic.Count == (int)IconType.Max);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Overload that unpacks a quest digest; a null digest leaves the icon untouched.
    /// </summary>
    public void SetIcon(QuestDigest questDigest, bool isClosed)
    {
        if (questDigest == null) return;
        SetIcon(questDigest.quest_id, questDigest.reward_data, questDigest.type, isClosed);
    }

    /// <summary>
    /// Chooses one icon by trying groups in order, each gated by setDone so the first match wins.
    /// The order is: the ability icon for a Chara quest without a usable box, then the specific
    /// held reward (only when isClosed is true), then the box tier. If nothing matches, it returns
    /// before touching the sprite, so the previous icon, color and stored type remain.
    /// </summary>
    public void SetIcon(int questId, RewardBoxData rewardBoxData, QuestType questType, bool isClosed)
    {
        bool setDone = false;
        IconType iconType = IconType.None;
        Color iconColor = Color.white;
        bool isEnable = false;
        RewardBoxData rewardBox = rewardBoxData;

        //-----------------------------------
        // 能力開放

        if (!setDone)
        {
            // The box counts as absent when the data is null, its box is 0, or its box is
            // TreasureType.Max. Only then, and only for a Chara quest, is the ability icon chosen:
            // white when isClosed is true, gray otherwise.
            if (rewardBox == null || rewardBox.box == 0 || rewardBox.box == TreasureType.Max)
                if (questType == QuestType.Chara)
                {
                    iconType = IconType.AbilityArousal;
                    iconColor = (isClosed == true) ? Color.white : Color.gray;
                    isEnable = true;
                    setDone = true;
                }
        }

        //-----------------------------------
        // 保持報酬

        // そもそも開いてなきゃ、いらない情報なので
        if (!setDone && isClosed)
        {
            // チケット
            if (rewardBox != null && rewardBox.type == TreasureBoxType.item)
            {
                // Ticket ids of an item reward. Any other item id leaves setDone false, so the id
                // reaches the general item switch further down.
                if (rewardBox.id == (int)TreasureItemType.Ticket_Premium)
                {
                    iconType = IconType.Ticket_Premium;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
                else if (rewardBox.id == (int)TreasureItemType.Ticket_Campaign)
                {
                    iconType = IconType.Ticket_Campaign;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
                else if (rewardBox.id == (int)TreasureItemType.Ticket_SP)
                {
                    iconType = IconType.Ticket_SP;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
                else if (rewardBox.id == (int)TreasureItemType.Ticket_ChangeSSR)
                {
                    iconType = IconType.Ticket_ChangeSSR;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
                else if (rewardBox.id == (int)TreasureItemType.Ticket_ChangeSSR2)
                {
                    iconType = IconType.Ticket_ChangeSSR2;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
                else if((int)TreasureItemType.RaidTicket_Start <= rewardBox.id && rewardBox.id  < (int)TreasureItemType.RaidTicket_End)
                {
                    // Ids from RaidTicket_Start up to, but not including, RaidTicket_End share the
                    // SP ticket icon; RaidTicket_End itself falls outside the range.
                    iconType = IconType.Ticket_SP;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
            }
            // 魔法石
            if (!setDone && rewardBox != null && rewardBox.type == TreasureBoxType.stone)
            {
                // Any stone reward uses one icon whatever its box or id.
                iconType = IconType.Stone;
                iconColor = Color.white;
                isEnable = true;
                setDone = true;
            }
            // ポイント
            if (!setDone && rewardBox != null && rewardBox.type == TreasureBoxType.event_point)
            {
                // An event point reward shows the story point icon, the same one the item switch
                // uses for Point_Story.
                iconType = IconType.Point_Story;
                iconColor = Color.white;
                isEnable = true;
                setDone = true;
            }       
            // カード
            if (!setDone && rewardBox != null && rewardBox.type == TreasureBoxType.card)
            {
                // A card reward's icon follows its box tier. Any other tier leaves setDone false;
                // the item switch is then skipped because the type is card, and the box-tier step
                // matches only these same three tiers, so nothing is shown.
                if (rewardBox.box == TreasureType.Normal)
                {
                    iconType = IconType.Arcana_Normal;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
                else if (rewardBox.box == TreasureType.Silver)
                {
                    iconType = IconType.Arcana_Silver;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
                else if (rewardBox.box == TreasureType.Gold)
                {
                    iconType = IconType.Arcana_Gold;
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
            }

            // 汎用報酬アイテム開封結果
            if (!setDone && rewardBox != null && rewardBox.type == TreasureBoxType.item)
            {
                // Item ids not listed here leave iconType at None, since the default case only
                // catches the raid ticket range. setDone then stays false, and the box-tier step
                // below decides the icon.
                switch ((TreasureItemType)rewardBox.id)
                {
                    case TreasureItemType.Stamina: iconType = IconType.Stamina; break;
                    case TreasureItemType.Stamina_Super: iconType = IconType.Stamina_Super; break;
                    case TreasureItemType.Stamina_Cut: iconType = IconType.Stamina_Cut; break;
                    case TreasureItemType.Apple: iconType = IconType.GutsFruit; break;
                    case TreasureItemType.Orange: iconType = IconType.GutsFruit_Super; break;
                    case TreasureItemType.Mikan: // ミカン
                    case TreasureItemType.Gooseberry: iconType = IconType.RevivalFruit; break;
                    case TreasureItemType.Ticket_Premium: iconType = IconType.Ticket_Premium; break;
                    case TreasureItemType.Ticket_Campaign: iconType = IconType.Ticket_Campaign; break;
                    case TreasureItemType.Ticket_SP: iconType = IconType.Ticket_SP; break;
                    case TreasureItemType.Ticket_ChangeSSR: iconType = IconType.Ticket_ChangeSSR; break;
                    case TreasureItemType.Ticket_ChangeSSR2: iconType = IconType.Ticket_ChangeSSR2; break;
                    case TreasureItemType.Gold: iconType = IconType.Gold; break;
                    case TreasureItemType.Coin_Arcana: iconType = IconType.Coin_Arcana; break;
                    case TreasureItemType.Coin_Raid: iconType = IconType.Coin_Raid; break;
                    case TreasureItemType.Coin_Casino: iconType = IconType.Coin_Casino; break;
                    case TreasureItemType.Coin_Gacha: iconType = IconType.Coin_Gacha; break;
                    case TreasureItemType.Ring: iconType = IconType.FortuneRing; break;
                    case TreasureItemType.Point_Story: iconType = IconType.Point_Story; break;
                    case TreasureItemType.Stutue_Remain: // 達人の石像（絆ボーナスの大きさを保存用）
                    case TreasureItemType.Stutue_Normal: iconType = IconType.Statue; break;
                    case TreasureItemType.Stutue_Rare: iconType = IconType.Statue_Gold; break;
                    case TreasureItemType.Whistle_Remain: iconType = IconType.Whisle; break;
                    case TreasureItemType.Whistle_Rare: iconType = IconType.Whisle_Gold; break;
                    // All three book grades share one icon, and the three rare grades below
                    // likewise share the gold one.
                    case TreasureItemType.Book_Up:
                    case TreasureItemType.Book_Middle:
                    case TreasureItemType.Book_Down: iconType = IconType.LessonBook; break;
                    case TreasureItemType.Book_Up_Rare:
                    case TreasureItemType.Book_Middle_Rare:
                    case TreasureItemType.Book_Down_Rare: iconType = IconType.LessonBook_Gold; break;
                    case TreasureItemType.Drug_Red: iconType = IconType.Drug_Red; break;
                    case TreasureItemType.Drug_Green: iconType = IconType.Drug_Green; break;
                    case TreasureItemType.Drug_Blue: iconType = IconType.Drug_Blue; break;
                    case TreasureItemType.SoulPiece: iconType = IconType.SoulPiece; break;
                    case TreasureItemType.UzuChallengeRecover: iconType = IconType.UzuChallengeRecover; break;
                    default:
                        // 迷宮回復SPチケット・コンテンツ用も該当
                        if ((int)TreasureItemType.RaidTicket_Start <= rewardBox.id && rewardBox.id < (int)TreasureItemType.RaidTicket_End)
                            iconType = IconType.Ticket_SP;
                        break;
                }

                // None here means no case matched, so color and visibility stay unset and later
                // steps may still choose.
                if (iconType != IconType.None)
                {
                    iconColor = Color.white;
                    isEnable = true;
                    setDone = true;
                }
            }
        }

        //-----------------------------------
        // 開封報酬

        if (!setDone && rewardBox != null)
        {
            // Reached for any reward type when nothing above matched, which includes every case
            // where isClosed is false. The closed or open box sprite of the tier is chosen from
            // isClosed.
            if (rewardBox.box == TreasureType.Normal)
            {
                iconType = (isClosed == true) ? IconType.TreasureBox_Normal : IconType.TreasureBoxOpen_Normal;
                iconColor = Color.white;
                isEnable = true;
                setDone = true;
            }
            else if (rewardBox.box == TreasureType.Silver)
            {
                iconType = (isClosed == true) ? IconType.TreasureBox_Silver : IconType.TreasureBoxOpen_Silver;
                iconColor = Color.white;
                isEnable = true;
                setDone = true;
            }
            else if (rewardBox.box == TreasureType.Gold)
            {
                iconType = (isClosed == true) ? IconType.TreasureBox_Gold : IconType.TreasureBoxOpen_Gold;
                iconColor = Color.white;
                isEnable = true;
                setDone = true;
            }
        }

        //-----------------------------------

        if (setDone == false)
            return;

        Pair<UIAtlas, string> pair = null;
        // A failed lookup leaves the sprite, its scale, color, visibility and the stored type all
        // unchanged.
        if (_iconComboDic.TryGetValue(iconType, out pair))
        {
            _itemIcon.atlas = pair.First;
            _itemIcon.spriteName = pair.Second;
            // The ratio below is read from the local scale that this call leaves, after the new
            // atlas and sprite name are set.
            _itemIcon.MakePixelPerfect();

            Vector3 scale = _itemIcon.transform.localScale;
            // Keeps the width-to-height ratio while fixing the height at IconScaleY. For example,
            // a scale of 96 by 48 gives a ratio of 2 and becomes 128 by 64.
            float origSocre = scale.x / scale.y;
            scale.y = IconScaleY;
            scale.x = scale.y * origSocre;
            _itemIcon.transform.localScale = scale;

            // Color and visibility are applied only after a successful lookup, and the chosen type
            // is recorded last.
            SetIconColor(iconColor);
            SetIconEnable(isEnable);
            _iconType = iconType;
        }
    }

    /// <summary>
    /// True once a real icon type has been applied. It reads only _iconType, so it does not reflect
    /// SetIconEnable or the sprite's enabled flag.
    /// </summary>
    public bool IsEnable()
    {
        return (_iconType != IconType.None && _iconType != IconType.Max);
    }

    public IconType GetIconType()
    {
        return _iconType;
    }

    /// <summary>
    /// Toggles only the sprite component; the stored type and IsEnable are unaffected.
    /// </summary>
    public void SetIconEnable(bool enable)
    {
        _itemIcon.enabled = enable;
    }

    public void SetIconColor(Color color)
    {
        // SetIcon passes white here, or gray for the ability icon when isClosed is false.
        _itemIcon.color = color;
    }
    #endregion
}
