/*
 * Lists each student's progress and builds the reward request for those students. Initialize
 * creates one StudentProgressItem per entry in the teacher's student list, then sets the text and
 * button according to whether any student is still pending and whether any reward is available
 * now. After Initialize, callers can read GetEnableStudent and GetRewardJSONStr, which walks the
 * same items. BringIn, OnTapOK, Dismiss and TweenEventReceiver form the show, confirm-once, hide
 * and destroy cycle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PanelStudentProgress : MonoBehaviour
{
    public UITweener _tweener;
    public GameObject _touchBlock;
    private Action<bool> _callback;
    private bool _destroy;
    private bool _selected;

    public UIGrid _grid;
    private List<StudentProgressItem> _itemList;
    public UILabel _labelText1;
    public UILabel _labelButton;
    /// <summary>
    /// Cached by Initialize; GetEnableStudent returns false before Initialize runs.
    /// </summary>
    private bool _isEnableStudent;

    private CardResourceManager _texManager;
    private Texture2D _dummyIcon;

    // 報酬取得用
    public string GetRewardJSONStr()
    {
        StringBuilder sb = new StringBuilder();

        //category 0:成長レポートで受け取る
        //category 1:ダイレクトに付与する
        //json配列で作成
        sb.Append("[");
        // Items with no friend info, or whose relation was established today, are left out.
        // Example: uid 10, table 3, index 2 with a positive history sum gives
        // [{"uid":10,"tid":3,"idx":2,"category":0}]; with nothing included the result is [].
        for (int i = 0; i < _itemList.Count; i++)
        {
            FriendInfo info = _itemList[i].GetFriendInfo();
            if (info != null)
            {
                int category = 1;
                if (info.achievement_hist != null)
                {
                    // A missing history, or a sum of zero or less, picks category 1.
                    category = info.achievement_hist.GetSum() > 0 ? 0 : 1;
                }
                if (!info.established_on_today)
                {
                    // A length of 1 means only the opening bracket is written, so the first object
                    // gets no leading comma.
                    sb.Append((sb.Length == 1) ? "{" : ",{");
                    sb.Append(""+"\"uid\":" + info.uid + ",");
                    sb.Append("\"tid\":" + _itemList[i].GetTableID() + ",");
                    sb.Append("\"idx\":" + _itemList[i].GetCurrentIndex() + ",");
                    sb.Append("\"category\":" + category);
                    sb.Append("}");
                }
            }
        }
        sb.Append("]");

        return sb.ToString();
    }

    public bool GetEnableStudent()
    {
        return _isEnableStudent;
    }

    void Awake()
    {
        _callback = null;
        _destroy = false;
        _selected = false;

        // Created here so CreateList and GetRewardJSONStr can use it before any item exists.
        _itemList = new List<StudentProgressItem>();
    }

    void Update()
    {

    }

    public void Initialize()
    {
        _texManager = gameObject.GetComponent<CardResourceManager>() as CardResourceManager;
        _dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;

        CreateList();

        // With no pending student the explanatory text is hidden and the button reads OK; with
        // pending students but no current reward, only the text is hidden.
        _isEnableStudent = isEnableStudent();
        if (!_isEnableStudent)
        {
            _labelText1.cachedGameObject.SetActive(false);
            _labelButton.text = "OK";
        }
        else if (!isActiveStudent())
        {
            _labelText1.cachedGameObject.SetActive(false);
        }
    }

    // 既に報酬を受け取り後の場合は、別ダイアログを表示する。
    // (trueは、まだ報酬を受け取っていないユーザーがいる)
    private bool isEnableStudent()
    {
        if (DataManager.teacher != null &&
            DataManager.teacher.data != null &&
            DataManager.teacher.data.studentList != null)
        {
            FriendInfo[] students = DataManager.teacher.data.studentList;
            for (int i = 0; i < students.Length; i++)
            {
                // Any student whose relation was not established today is enough to return true.
                if (!students[i].established_on_today)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // 現在受けられる報酬があるかどうか判断する
    private bool isActiveStudent()
    {
        if (DataManager.teacher != null &&
            DataManager.teacher.data != null &&
            DataManager.teacher.data.studentList != null)
        {
            foreach (FriendInfo info in DataManager.teacher.data.studentList)
            {
                if (info.achievement_hist != null)
                {
                    // A student counts only if their history sum is positive and the master data
                    // has a reward list for their table_id.
                    if (info.achievement_hist.GetSum() > 0)
                    {
                        if (DataManager.teacher.masterData.GetRewardList(info.table_id) != null)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    private void CreateList()
    {
        // Items from an earlier call are destroyed first, so Initialize can be repeated without
        // duplicates.
        for (int i = 0; i < _itemList.Count; i++)
        {
            NGUITools.Destroy(_itemList[i].gameObject);
        }
        _itemList.Clear();

        if (DataManager.teacher != null &&
                DataManager.teacher.data != null &&
                DataManager.teacher.data.studentList != null)
        {
            FriendInfo[] students = DataManager.teacher.data.studentList;
            for (int i = 0; i < students.Length; i++)
            {
                GameObject friendListItem;
                friendListItem = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Friend/Teacher/StudentProgressItem") as GameObject);
                StudentProgressItem item = friendListItem.GetComponent<StudentProgressItem>();
                // The zero-padded index keeps item names in list order, for example
                // 007_StudentProgressItem.
                item.name = string.Format("{0:D3}_StudentProgressItem", i);

                item.Initialize(students[i], _texManager, _dummyIcon);
                _itemList.Add(item);
            }
        }
        // Runs even for an empty list, laying out the grid after the rebuild.
        _grid.Reposition();
    }

    void OnTapOK()
    {
        if (_selected)
        {
            return;
        }
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // This panel has no cancel path; the callback always receives true.
        _callback(true);
    }

    public void BringIn(Action<bool> callback)
    {
        _callback = callback;
        _tweener.ResetForward();
        _tweener.Play(true);
        _selected = false;
    }

    public void Dismiss(bool destroy)
    {
        _touchBlock.SetActive(false);
        _tweener.Play(false);
        _destroy = destroy;
    }

    void TweenEventReceiver()
    {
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
