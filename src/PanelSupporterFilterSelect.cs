/*
 * A filter and sort panel for supporters, built on FilterSelectBase. CreatePanel must run first:
 * it builds the sort and normal filter buttons and decides whether the kizuna filter list exists.
 * Initialize then restores a saved tab, filter selection and sort. The Get* methods read the
 * current choices back out. Update links two sets of buttons: while the 同職業 filter is selected,
 * normal filter items 3 to 7 are cleared and disabled. The close and execute buttons report back
 * to the parent through SendMessage.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelSupporterFilterSelect : FilterSelectBase
{
    public FilterButtonList _filterKizunaList;

    private PartyManager.SupportSortType _curSortType;
    /// <summary>
    /// Set in CreatePanel. When false, every kizuna read and reset is skipped, and kizuna results
    /// are empty.
    /// </summary>
    private bool _kizunaFilterVisible;

    /// <summary>
    /// Runs every frame. The label table and _normalFilterItems are assumed to share indices, so
    /// the item at the 同職業 label's position controls the others.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < PartyManager._supportFilterTypeTxt.Length; i++)
        {
            if (PartyManager._supportFilterTypeTxt[i] == "同職業" && _normalFilterItems[i] != null)
            {
                if (_normalFilterItems[i].IsFilterSelected())
                {
                    // Items 3 to 7 (five buttons) are cleared as well as disabled, so their
                    // selection cannot stay set alongside that filter.
                    for (int j = 3; j < 8; j++)
                    {
                        if (_normalFilterItems[j] != null)
                        {
                            _normalFilterItems[j].SetSelectState(false);
                            _normalFilterItems[j].SetButtonEnable(false);
                        }
                    }
                }
                else
                {
                    // Re-enabling does not bring back selections that were cleared while the
                    // buttons were disabled.
                    for (int j = 3; j < 8; j++)
                    {
                        if (_normalFilterItems[j] != null)
                        {
                            _normalFilterItems[j].SetButtonEnable(true);
                        }
                    }
                }
            }
        }
    }

    public void CreatePanel(GameObject parent, string funcName, PartyManager partyManager)
    {
        _parent = parent;
        _funcName = funcName;

        InitializeSort(true);
        InitializeNormalFilter(new List<string>(PartyManager._supportFilterTypeTxt), true, false);

        // The kizuna list is built only if supporter skills are open; otherwise it is hidden and
        // stays unused.
        if (PartyManager.IsSupporterSkillOpen())
        {
            _kizunaFilterVisible = true;
            Dictionary<int, string> sparam = skillParameter.GetKizunaFilterIndexNameList();
            _filterKizunaList.Initialize(sparam, true, true);
        }
        else
        {
            _kizunaFilterVisible = false;
            _filterKizunaList.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Requires CreatePanel to have run first.
    /// </summary>
    public void Initialize(PartyManager.FilterCategoryType tabType, List<int> selectedFilter, List<int> kizunaFilter, PartyManager.SupportSortType selectedSort)
    {
        // Clears every filter before the saved selection is applied, so nothing is left over from
        // the previous use.
        SetFilterTab(tabType);

        // A saved selection is applied only on the normal tab. Other tabs keep the reset state.
        if ((selectedFilter != null && selectedFilter.Count > 0) ||
            (kizunaFilter != null && kizunaFilter.Count > 0))
        {
            switch (tabType)
            {
                case PartyManager.FilterCategoryType.Filter_Normal:
                    SetAssignedImtesState(selectedFilter, _normalFilterItems, true);

                    // Each saved kizuna index is switched on one by one. They are ignored when the
                    // kizuna list is hidden.
                    if (_kizunaFilterVisible && kizunaFilter != null)
                    {
                        for (int i = 0; i < kizunaFilter.Count; i++)
                        {
                            _filterKizunaList.SetButtonEnable(kizunaFilter[i]);
                        }
                    }
                    break;
                case PartyManager.FilterCategoryType.Filter_Voice:
                case PartyManager.FilterCategoryType.Filter_Illust:
                case PartyManager.FilterCategoryType.Filter_Home:
                    break;
            }
        }
        // The sort is restored even when no filter was passed in.
        SelectSort(selectedSort);
    }

    /// <summary>
    /// Returns the indices of the selected normal filter items. For example, if items 0 and 4 are
    /// selected, the result is [0, 4]. Any tab other than the normal one gives an empty list.
    /// </summary>
    public List<int> GetSelectedFilter()
    {
        List<int> list = new List<int>();
        switch (_curTabType)
        {
            case PartyManager.FilterCategoryType.Filter_Normal:
                for (int i = 0; i < _normalFilterItems.Length; i++)
                {
                    if (_normalFilterItems[i] == null)
                    {
                        // A missing item is skipped and adds no index.
                        continue;
                    }
                    else if (_normalFilterItems[i].IsFilterSelected())
                    {
                        list.Add(i);
                    }
                }
                break;
            case PartyManager.FilterCategoryType.Filter_Voice:
            case PartyManager.FilterCategoryType.Filter_Illust:
            case PartyManager.FilterCategoryType.Filter_Home:
                break;
        }
        return list;
    }

    /// <summary>
    /// Gives a new empty list rather than null when the kizuna list is hidden or the tab is not the
    /// normal one.
    /// </summary>
    public List<int> GetSelectedFilterKizuna()
    {
        if(_kizunaFilterVisible && _curTabType == PartyManager.FilterCategoryType.Filter_Normal)
        {
            return _filterKizunaList.GetSelectedIndexList();
        }
        else
        {
            return new List<int>();
        }
    }

    private void SelectSort(int idx)
    {
        SelectSort((PartyManager.SupportSortType)idx);
    }

    /// <summary>
    /// Exactly one sort button is selected, the one whose index equals the enum value. If the value
    /// is out of range, none is selected, but the type is still stored.
    /// </summary>
    public void SelectSort(PartyManager.SupportSortType type)
    {
        int selIdx = (int)type;

        for (int i = 0; i < _sortItems.Length; i++)
        {
            if (i == selIdx)
            {
                _sortItems[i].SetSelectState(true);
            }
            else
            {
                _sortItems[i].SetSelectState(false);
            }
        }

        _curSortType = type;
    }

    public PartyManager.SupportSortType GetSelectedSort()
    {
        return _curSortType;
    }

    /// <summary>
    /// Resetting comes before switching the panel, so the new tab always opens with nothing
    /// selected.
    /// </summary>
    private void SetFilterTab(PartyManager.FilterCategoryType type)
    {
        ResetAllFilterItems();
        SwitchFilterPanel(type);
    }

    private void ResetAllFilterItems()
    {
        ResetNormalFilterItems();

        if (_kizunaFilterVisible)
        {
            _filterKizunaList.SetResetAll();
        }
    }

    /// <summary>
    /// Only BtnTabVoice leads to the home category. BtnTabChara and any other name fall back to the
    /// normal filter.
    /// </summary>
    private void SelectTab(GameObject obj)
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        if (obj.name == "BtnTabChara")
        {
            SetFilterTab(PartyManager.FilterCategoryType.Filter_Normal);
        }
        else if (obj.name == "BtnTabVoice")
        {
            SetFilterTab(PartyManager.FilterCategoryType.Filter_Home);
        }
        else
        {
            SetFilterTab(PartyManager.FilterCategoryType.Filter_Normal);
        }
    }

    /// <summary>
    /// Clears the filters but leaves the sort choice as it is.
    /// </summary>
    protected override void OnTapDefault()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        ResetAllFilterItems();
    }

    protected override void OnTapClose()
    {
        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        // DontRequireReceiver means the message is dropped without error if the parent has no
        // handler for it.
        _parent.SendMessage("DismissSortPanel", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Calls the handler whose name was stored in CreatePanel. The selection is not passed along;
    /// the receiver must read it through the Get* methods.
    /// </summary>
    protected override void OnTapExec()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        _parent.SendMessage(_funcName, SendMessageOptions.DontRequireReceiver);
    }
}
