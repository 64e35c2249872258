/*
 * Shows the player's teacher in a sliding panel. Update waits until the texture manager reports
 * ready, then runs Initialize once to fill the teacher entry, the help text and three list items.
 * BringIn and Dismiss play a TweenPosition forward and back. TweenEventReceiver records when the
 * slide finishes, and IsPanelOpen reports that finished state.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelTeacherInfo : MonoBehaviour
{
    public CardResourceManager _texManager;
    public UIGrid _grid;
    private List<FriendListItem> _itemList;

    private bool _isOpen;
    /// <summary>
    /// Starts true, so BringIn does nothing until Dismiss has run once.
    /// </summary>
    private bool _isPanelIn;
    private TweenPosition _myTweener;

    private PanelCommonDialog _commonDialog;
    public GameObject _nullCommonDialog;

    public FriendListItem _friendListItem;
    public UILabel _labelText;

    /// <summary>
    /// Lets Update call Initialize only once, on the first frame the texture manager is ready.
    /// </summary>
    private bool _isInitialize;

    private GameObject _root3D;
    /// <summary>
    /// _root3D is read by Initialize and UpdateInfo, so a value set later reaches the teacher entry
    /// only on the next BringIn.
    /// </summary>
    public void SetRoot3D(GameObject root3D)
    {
        _root3D = root3D;
    }

    void Awake()
    {
        _isPanelIn = true;
        _myTweener = GetComponent<TweenPosition>();

        _itemList = new List<FriendListItem>();
        _isOpen = false;

        _isInitialize = false;
    }

    void Update()
    {
        if (_texManager != null &&
            _texManager.IsReady() &&
            !_isInitialize)
        {
            Initialize();
            _isInitialize = true;
        }
    }

    public void Initialize()
    {
        if (DataManager.teacher != null &&
            DataManager.teacher.data != null &&
            DataManager.teacher.data.teacherInfo != null)
        {
            // 師匠
            _friendListItem.Initialize(
                    DataManager.teacher.data.teacherInfo,
                    this.gameObject,
                    SeqFriend.PageType.TeacherInfo,
                    _texManager,
                    _root3D);
            _friendListItem.SetNullCharaInfo(_nullCommonDialog);
        }

        // Stays 0 when the master setting is missing; getTimeText2 formats it into the help text.
        int teacher_resetable_nologin_interval = 0;
        if (DataManager.teacher != null &&
            DataManager.teacher.masterData != null &&
            DataManager.teacher.masterData.setting != null)
        {
            teacher_resetable_nologin_interval = DataManager.teacher.masterData.setting.teacher_resetable_nologin_interval;
        }
        _labelText.text = "・師匠から" + DataManager.getTimeText2(teacher_resetable_nologin_interval) + "以上応援がなかった場合、師弟関係を解除することができます。\n・詳しい内容は画面右側にある「ヘルプ」で確認することができます。";

        CreateList();
    }

    private void CreateList()
    {
        for (int i = 0; i < _itemList.Count; i++)
        {
            NGUITools.Destroy(_itemList[i].gameObject);
        }
        _itemList.Clear();

        // Three items are created and named but not filled with data here; UpdateInfo only
        // refreshes their time text.
        for (int i = 0; i < 3; i++)
        {
            GameObject friendListItem;
            friendListItem = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Friend/FriendlListItem") as GameObject);
            FriendListItem item = friendListItem.GetComponent<FriendListItem>();
            item.name = string.Format("{0:D3}_FriendListItem", i);
            _itemList.Add(item);
        }
        _grid.Reposition();
    }

    private void UpdateInfo()
    {
        if (DataManager.teacher != null &&
            DataManager.teacher.data != null &&
            DataManager.teacher.data.teacherInfo != null)
        {
            // 師匠
            _friendListItem.Initialize(
                    DataManager.teacher.data.teacherInfo,
                    this.gameObject,
                    SeqFriend.PageType.TeacherInfo,
                    _texManager,
                    _root3D);
            _friendListItem.SetNullCharaInfo(_nullCommonDialog);
        }
        // 時間表記だけ更新したかったので
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].UpdateTime();
        }
    }

    public void BringIn()
    {
        if (_isPanelIn)
        {
            return;
        }
        // The object is activated first, since a finished reverse tween leaves it inactive.
        this.gameObject.SetActive(true);
        _myTweener.Play(true);
        UpdateInfo();
        _isPanelIn = true;
    }

    public void Dismiss()
    {
        if (!_isPanelIn)
        {
            return;
        }
        _myTweener.Play(false);
        _isPanelIn = false;
    }

    void TweenEventReceiver()
    {
        // A reverse finish hides the panel and marks it closed; a forward finish marks it open.
        if (_myTweener.direction != AnimationOrTween.Direction.Forward)
        {
            _isOpen = false;
            this.gameObject.SetActive(false);
        }
        else
        {
            _isOpen = true;
        }
    }

    public bool IsPanelOpen()
    {
        // Unlike _isPanelIn, this changes only when the tween finishes, not when BringIn or
        // Dismiss is called.
        return _isOpen;
    }
}
