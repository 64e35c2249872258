/*
 * Filter and sort picker for a card list, built on FilterSelectBase. CreatePanel must run first:
 * it stores the object and method to call back, and builds the sort items, the normal filter items
 * from PartyManager's filter texts and the home list from daHome's index names. Initialize then
 * picks a tab and restores earlier selections and the sort, and InitCardTypeFilter hides the
 * filters that do not apply to a given list. The getters report the user's choices. The tap
 * handlers play a sound, then reset the filters, close, or confirm by sending a message to the
 * stored parent.
 */
using System.Collections.Generic;

using UnityEngine;

public class PanelSearchFilterSelect : FilterSelectBase
{
    public FilterButtonList _filterHomeList;

    private Transform _rootTrans;
    private PartyManager.SortType _curSortType;

    void Awake()
    {
        var rootObj = GameObject.Find("UI_Root");
        _rootTrans = rootObj.transform;
    }

    public void CreatePanel(GameObject parent, string funcName, PartyManager partyManager)
    {
        _parent = parent;
        _funcName = funcName;

        InitializeSort(true);

        var filterNormalList = new List<string>(PartyManager._filterTypeTxt);
        InitializeNormalFilter(filterNormalList, true, false);

        var indexNameList = daHome.GetIndexNameList();
        _filterHomeList.Initialize(indexNameList, true, false);
    }

    /// <summary>
    /// Restores a previous state. Switching tab clears every item first, so only the lists passed
    /// in end up selected.
    /// </summary>
    public void Initialize(PartyManager.FilterCategoryType tabType, List<int> selectedFilter, List<int> selectedHomeFilter, PartyManager.SortType selectedSort)
    {
        SetFilterTab(tabType);

        // Either selection list may be null; the Normal branch only reads
        // selectedHomeFilter when it is not null.
        if ((selectedFilter != null && selectedFilter.Count > 0) || (selectedHomeFilter != null && selectedHomeFilter.Count > 0))
        {
            // Only the Normal tab restores selections, including the home list shown there; on the
            // Home tab both lists stay cleared.
            switch(tabType)
            {
                case PartyManager.FilterCategoryType.Filter_Normal:
                SetAssignedImtesState(selectedFilter, _normalFilterItems, true);
                for (int i = 0; selectedHomeFilter != null && i < selectedHomeFilter.Count; i++)
                {
                    _filterHomeList.SetButtonEnable(selectedHomeFilter[i]);
                }
                break;

                case PartyManager.FilterCategoryType.Filter_Home:
                break;
            }
        }

        // The sort is applied whether or not any filter was passed.
        SelectSort(selectedSort);
    }

    // 不要フィルター削除
    public void InitCardTypeFilter(PartyManager.ListType listType)
    {
        // Filter types 0 to 6 are shown first, so the hiding below starts from a fully visible set
        // on each call.
        for (int i = 0; i < 7; i++ )
        {
            SetNormalFilterVisible((PartyManager.FilterType)i, true);
        }

        var invisibleIndex = new List<PartyManager.FilterType>();
        switch(listType)
        {
            case PartyManager.ListType.Party_Select:
            case PartyManager.ListType.Compose_Base:
            case PartyManager.ListType.Material_Seacher:
                // Types 0 to 4 are added to the hidden list while 5 and 6 stay shown, before the
                // supporter-skill check below.
                for (int i = 0; i < 7; i++)
                {
                    if (i != 5 &&
                        i != 6)
                    {
                        invisibleIndex.Add( (PartyManager.FilterType)i );
                    }
                }

                bool supporterSkillOpen = PartyManager.IsSupporterSkillOpen();
                if(! supporterSkillOpen )
                {
                    invisibleIndex.Add( PartyManager.FilterType.NoKizuna );
                }
                break;

            case PartyManager.ListType.Party_Other:
                invisibleIndex.Add(PartyManager.FilterType.LimitBreak);
                invisibleIndex.Add( PartyManager.FilterType.NoKizuna );
                break;
            case PartyManager.ListType.Compose_Resource:
                invisibleIndex.Add(PartyManager.FilterType.NotSatori);
                invisibleIndex.Add(PartyManager.FilterType.NoKizuna);
                break;
            // Alchemy, like any list type without a case here, leaves all seven types visible.
            case PartyManager.ListType.Alchemy:
                break;
            case PartyManager.ListType.Selling:
            case PartyManager.ListType.CheckSelling:
            case PartyManager.ListType.PresentBoxSelling:
                invisibleIndex.Add(PartyManager.FilterType.LimitBreak);
                invisibleIndex.Add(PartyManager.FilterType.NoKizuna);
                break;
        }

        foreach (PartyManager.FilterType i in invisibleIndex) 
        {
            SetNormalFilterVisible(i, false);
        }
    }

    /// <summary>
    /// Returns indices into the normal filter items in ascending order, e.g. with items 1 and 4
    /// selected the result is [1, 4]. The Home tab always yields an empty list.
    /// </summary>
    public List<int> GetSelectedFilter()
    {
        var selectedFilters = new List<int>();
        
        switch (_curTabType)
        {
            case PartyManager.FilterCategoryType.Filter_Normal:
                for (int i = 0; i < _normalFilterItems.Length; i++)
                {
					// A missing item is skipped, so it adds no index to the result.
					if (_normalFilterItems[i] == null)
					{
						continue;
					}
					else
					{
						if (_normalFilterItems[i].IsFilterSelected())
						{
							selectedFilters.Add(i);
						}
					}
                }
                break;

            case PartyManager.FilterCategoryType.Filter_Home:
                break;
        }

        return selectedFilters;
    }

    /// <summary>
    /// The home list belongs to the Normal tab, so its selection is returned only there; any other
    /// tab gives a new empty list.
    /// </summary>
    public List<int> GetSelectedFilterHome()
    {
        if (_curTabType == PartyManager.FilterCategoryType.Filter_Normal)
            return _filterHomeList.GetSelectedIndexList();
        else
            return new List<int>();
    }

    /// <summary>
    /// Returns the display text of each selected normal filter; the Home tab yields an empty list.
    /// </summary>
    public List<string> GetSelectedFilterTxt()
    {
        var selectTxt = new List<string>();
        
        switch (_curTabType)
        {
            case PartyManager.FilterCategoryType.Filter_Normal:
                for (int i = 0; i < _normalFilterItems.Length; i++)
                {
					// As in GetSelectedFilter, missing items are skipped here, so text entries
					// line up one-to-one with those indices.
					if ( _normalFilterItems[i] == null)
					{
						continue;
					}

                    if (_normalFilterItems[i].IsFilterSelected())
                    {
                        selectTxt.Add(_normalFilterItems[i].GetFilterTxt());
                    }
                }
                break;

            case PartyManager.FilterCategoryType.Filter_Home:
                break;
        }

        return selectTxt;
    }

    /// <summary>
    /// Casts the raw index to a sort type; for a value outside the enum no sort item matches.
    /// </summary>
    void SelectSort(int idx)
    {
        SelectSort((PartyManager.SortType)idx);
    }

    /// <summary>
    /// Marks exactly one item as selected, the one whose index equals the enum value. For example,
    /// value 2 selects item 2 and deselects the rest. An out-of-range value deselects all items but
    /// is still stored.
    /// </summary>
    public void SelectSort(PartyManager.SortType type)
    {
        int idx = (int)type;

        for (int i = 0; i < _sortItems.Length; i++)
        {
            if (i == idx)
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

    /// <summary>
    /// Returns the value last stored by SelectSort, not a reading of the item states.
    /// </summary>
    public PartyManager.SortType GetSelectedSort()
    {
        return _curSortType;
    }

    /// <summary>
    /// A tab switch always clears both filter lists before showing the new panel.
    /// </summary>
    void SetFilterTab(PartyManager.FilterCategoryType type)
    {
        ResetAllFilterItems();

        SwitchFilterPanel(type);
    }

    void ResetAllFilterItems()
    {
        ResetNormalFilterItems();

        _filterHomeList.SetResetAll();
    }

    /// <summary>
    /// Any button name other than the two checked falls back to the Normal tab.
    /// </summary>
    void SelectTab(GameObject obj)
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
    /// Resets the filters only; the current sort is left as it is.
    /// </summary>
    protected override void OnTapDefault()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        ResetAllFilterItems();
    }

    protected override void OnTapClose()
    {
        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

        // Closing sends a fixed method name, separate from the confirm callback stored by
        // CreatePanel.
        _parent.SendMessage("DismissSortPanel", SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnTapExec()
    {
        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        // Confirming calls the method name stored by CreatePanel on the parent, and
        // DontRequireReceiver avoids an error if the parent lacks it.
        _parent.SendMessage(_funcName, SendMessageOptions.DontRequireReceiver);
    }
}
