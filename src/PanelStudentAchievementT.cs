/*
 * Shows a reward popup for a teacher–student achievement. Initialize fills a friend plate, an item
 * icon, texts, and a frame chosen by the reward category. BringIn then stores the callback and
 * plays the tween in. A tap, or the Android back key where it is allowed, calls OnTapOK, which
 * reports at most once per BringIn whether the add-friend checkbox was ticked. Dismiss plays the
 * tween back, and TweenEventReceiver destroys the panel if Dismiss asked for it.
 */
using System;
using UnityEngine;

public class PanelStudentAchievementT : MonoBehaviour
{
    public UITweener _tweener;
    public GameObject _touchBlock;
    /// <summary>
    /// Set by BringIn; Update reacts to the back key only once this is non-null.
    /// </summary>
    private Action<bool> _callback;
    private bool _destroy;
    /// <summary>
    /// Guards OnTapOK so the callback runs once per BringIn; BringIn clears it again.
    /// </summary>
    private bool _selected;

    public UILabel _labelTitle;
    public GameObject _nullFriendInfoPlate;
    public CommonItemIcon _commonItemIcon;
    public UILabel _labelItem;
    public UISprite _spriteTitleBase;
    /// <summary>
    /// Index 0 is the frame for rewards of other categories and index 1 the frame for category 1;
    /// OnTapOK reads index 1 to tell which layout is shown.
    /// </summary>
    public GameObject[] _nullFrame;

    public UILabel _labelItemName;
    public UILabel _labelComment;
    /// <summary>
    /// Index 0 holds the checkbox shown when the sender is not yet a friend; index 1 is shown
    /// instead when they are, or while the friend list loads.
    /// </summary>
    public GameObject[] _nullCheckBox;
    public UICheckbox _checkBox;

    private FriendInfoPlate _friendInfoPlate;
    private CardResourceManager _texManager;
    private Texture2D _dummyIcon;
    /// <summary>
    /// False for category 1 rewards, so the back key cannot close that dialog and the player must
    /// tap OK.
    /// </summary>
    private bool _enableBack;

    private enum CheckBoxType
    {
        Active = 0,
        Inactive,
    }

    // コメントの一行当りの最大幅
    readonly float _maxTextWidth0 = 450f;
    readonly float _maxTextWidth1 = 480f;

    void Awake()
    {
        _callback = null;
        _destroy = false;
        _selected = false;
    }

    void Update()
    {
        // The back key counts as OK only while the tween is playing or has played forward, so a
        // panel on its way out ignores it.
        if (_enableBack &&
            SequenceManager.IsAndroidBack() &&
            !SequenceManager.GetBlockFlag() &&
            _callback != null &&
            _tweener.direction == AnimationOrTween.Direction.Forward)
        {
            OnTapOK();
        }
    }

    public void Initialize(TeacherRewardData rewardData)
    {
        // Any missing piece of reward data leaves the panel unfilled rather than partly built.
        if (rewardData == null)
        {
            return;
        }
        if (rewardData.user_info == null)
        {
            return;
        }
        if (rewardData.user_info.card == null)
        {
            return;
        }
        if (rewardData.rewardItem == null)
        {
            return;
        }
        // The card is refreshed before the friend plate reads it.
        if (rewardData.user_info.card.needUpdate())
        {
            rewardData.user_info.card.update();
        }

        _texManager = gameObject.GetComponent<CardResourceManager>() as CardResourceManager;
        _dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;

        //----------------------------------------
        // フレンド情報
        //----------------------------------------
        if (_friendInfoPlate == null)
        {
            // The plate is created under its anchor only on the first call; later Initialize calls
            // reuse it.
            GameObject go = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
            _friendInfoPlate = go.GetComponent<FriendInfoPlate>();
        }
        if (_friendInfoPlate != null)
        {
            _friendInfoPlate.Initialize(rewardData.user_info);
        }

        //----------------------------------------
        // 共通報酬文章、報酬アイテムアイコン、名前
        //----------------------------------------
        ItemDetail item = rewardData.rewardItem.item;
        _commonItemIcon.Initialize(item.type, item.id, _texManager, _dummyIcon);
        if (rewardData.rewardItem.texts != null)
        {
            var texts = rewardData.rewardItem.texts;
            // texts[0] feeds the comment label and texts[1] the title; a null entry keeps the
            // label's current text.
            if (texts[0] != null)
            {
                _labelComment.text = texts[0];
            }
            if (texts[1] != null)
            {
                _labelTitle.text = texts[1];
            }

            // ラベルの幅調整
            Vector3 scale = _labelComment.cachedTransform.localScale;
            // Width is measured at the label's vertical scale, and only the horizontal scale
            // shrinks when it exceeds the limit. Example: scale.y 30 and a printed width of 20
            // give 600, which is over 450, so scale.x = 30 * 450 / 600 = 22.5; at 450 or less
            // scale.x is reset to 30.
            Vector2 size = _labelComment.font.CalculatePrintedSize(
                    _labelComment.text, true, UIFont.SymbolStyle.None);
            float textWidth = scale.y * size.x;
            if (textWidth > _maxTextWidth0)
            {
                scale.x = scale.y * (_maxTextWidth0 / textWidth);
            }
            else
            {
                scale.x = scale.y;
            }
            _labelComment.cachedTransform.localScale = scale;

            // ラベルの幅調整
            Vector3 scale1 = _labelTitle.cachedTransform.localScale;
            // Same horizontal squeeze for the title, against the 480 limit.
            Vector2 size1 = _labelTitle.font.CalculatePrintedSize(
                    _labelTitle.text, true, UIFont.SymbolStyle.None);
            float textWidth1 = scale1.y * size1.x;
            if (textWidth1 > _maxTextWidth1)
            {
                scale1.x = scale1.y * (_maxTextWidth1 / textWidth1);
            }
            else
            {
                scale1.x = scale1.y;
            }
            _labelTitle.cachedTransform.localScale = scale1;
        }

        _labelItemName.text = ItemDetail.GetItemName(item);

        // Category 1 shows the second frame with a red title base, blocks the back key and offers
        // the add-friend checkbox; any other category shows the first frame with a green base.
        if(rewardData.rewardItem.category == 1)
        {
            _enableBack = false;
            _nullFrame[0].SetActive(false);
            _nullFrame[1].SetActive(true);
            _spriteTitleBase.color = new Color(1f, 0f, 0f, 1f);

            // With the friend list already loaded the checkbox state is set at once; otherwise the
            // checkbox stays hidden while the list is fetched.
            if(DataManager.user != null && DataManager.user.friendList != null)
            {
                UpdateCheckBox(rewardData.user_info);
            }
            else
            {
                _nullCheckBox[0].SetActive(false);
                _nullCheckBox[1].SetActive(true);

                SequenceManager.ShowProgressIcon(true);
                DataManager.accessor.getFriendList((DP_RESULT ret) =>
                {
                    SequenceManager.ShowProgressIcon(false);
                    // The panel may be destroyed before the reply arrives; Unity's overloaded ==
                    // makes a destroyed component compare equal to null.
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null)
                    {
                        return;
                    }
                    // A not-modified reply means the cached list is current, so it is treated like
                    // success; other results leave the checkbox hidden.
                    if (ret == DP_RESULT.OK || ret == DP_RESULT.ERR_API_NOT_MODIFIED)
                    {
                        UpdateCheckBox(rewardData.user_info);
                    }
                }, true);
            }
        }
        else
        {
            _enableBack = true;
            _nullFrame[0].SetActive(true);
            _nullFrame[1].SetActive(false);
            _spriteTitleBase.color = new Color(0f, 1f, 0f, 1f);
        }
    }

    /// <summary>
    /// Shows the checkbox only when info.uid is not already a friend; reads DataManager.user, so
    /// the friend list must be loaded.
    /// </summary>
    public void UpdateCheckBox(FriendInfo info)
    {
        if (DataManager.user.isFriend(info.uid))
        {
            _nullCheckBox[0].SetActive(false);
            _nullCheckBox[1].SetActive(true);
        }
        else
        {
            _nullCheckBox[0].SetActive(true);
            _nullCheckBox[1].SetActive(false);
        }
    }

    void OnTapOK()
    {
        if (_selected)
        {
            return;
        }
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // The checkbox value is passed only in the category 1 layout with the checkbox visible;
        // every other case reports false.
        if (_nullFrame[1].activeSelf && _nullCheckBox[0].activeSelf)
        {
            _callback(_checkBox.isChecked);
        }
        else
        {
            _callback(false);
        }
    }

    public void BringIn(Action<bool> callback)
    {
        _callback = callback;
        // ResetForward restarts the tween from its start, so a panel reused after Dismiss plays in
        // again.
        _tweener.ResetForward();
        _tweener.Play(true);
        _selected = false;
    }

    public void Dismiss(bool destroy)
    {
        // The touch block is hidden as the exit tween starts; destroy decides whether
        // TweenEventReceiver later removes the object.
        _touchBlock.SetActive(false);
        _tweener.Play(false);
        _destroy = destroy;
    }

    void TweenEventReceiver()
    {
        // Only a panel dismissed with true is removed, and only once its tween runs in reverse; a
        // forward finish is ignored.
        if (_destroy == false)
        {
            return;
        }
        if (_tweener.direction != AnimationOrTween.Direction.Forward)
        {
            this.gameObject.SetActive(false);
            NGUITools.Destroy(this.gameObject);
        }
    }
}
