/*
 * Builds and shows the list of weapon recipes whose key material the player currently holds, so
 * one can be picked for weapon creation. Initialize reads the saved sort and filter from
 * PlayerPrefs and passes them to InitList. InitList destroys the old rows, collects the owned
 * recipes, sorts and filters them, and instantiates one row per recipe under the grid. The filter
 * window opened by BringSortList reports back through ExecFilterSort, which saves the choices and
 * rebuilds the list the same way. Row taps forward to the parent PanelCreateWeapon unless input is
 * blocked while the filter window is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelSelectKeyMaterial : MonoBehaviour
{
    public UIGrid _grid;
    public GameObject _nullSortWindow;

    /// <summary>
    /// After InitList, row i shows _recepeList[i]. DestroyAll empties both lists together.
    /// </summary>
    private List<KeyMaterialListItem> _listItems;
    private List<WeaponRecipeData> _recepeList;

    private PanelMaterialFilter _panelMaterialFilter;
    private PartyManager.SortType _curSort;
    /// <summary>
    /// Holds PanelMaterialFilter.FilterType values stored as ints. An empty list means no
    /// filtering.
    /// </summary>
    private List<int> _curFilter;
    /// <summary>
    /// True while the filter window is open. Row taps are ignored until the window's callback
    /// clears it.
    /// </summary>
    private bool _disableInput;

    /// <summary>
    /// PlayerPrefs keys for the persisted sort type and filter list.
    /// </summary>
    private readonly string PREF_SORT = "KeyMaterialSort";
    private readonly string PREF_FILTER = "KeyMaterialFilter";
    
    private PanelCreateWeapon _parent;

    /// <summary>
    /// Must be set before any key tap, because OnTapKey and OnTapKeyInfo dereference it.
    /// </summary>
    public PanelCreateWeapon Parent
    {
        get { return _parent; }
        set { _parent = value; }
    }

	// Use this for initialization
	void Awake ()
    {
        _listItems = new List<KeyMaterialListItem>();
        _recepeList = new List<WeaponRecipeData>();
        _disableInput = false;
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    /// <summary>
    /// Destroys every row object and clears both lists so a rebuild starts empty. InitList calls it
    /// first.
    /// </summary>
    public void DestroyAll()
    {
        for (int i = 0; i < _listItems.Count; i++)
        {
            KeyMaterialListItem listItem = _listItems[i];
            NGUITools.Destroy(listItem.gameObject);
        }
        _listItems.Clear();
        _recepeList.Clear();
    }

    public void Initialize()
    {
        InitList(LoadSort(), LoadFilterList());
    }

    /// <summary>
    /// Rebuilds the list in a fixed order: collect the recipes with an owned key material, sort
    /// them, filter them, then create one row per remaining recipe.
    /// </summary>
    private void InitList(PartyManager.SortType sort, List<int> filter)
    {
        DestroyAll();

        _curSort = sort;
        _curFilter = filter;

        int maxNum = DataManager.weaponRecipe.GetWeaponRecipeNum();
        for (int i = 0; i < maxNum; i++)
        {
            WeaponRecipeData data = DataManager.weaponRecipe.GetWeaponRecipeData(i);
            // A recipe whose key material count is zero, including one with no key material at
            // all, never reaches the list.
            if (GetItemNum(data) > 0)
            {
                _recepeList.Add(data);
            }
        }

        // ソート
        switch (sort)
        {
            // Sort types with an empty case keep the order in which DataManager returns recipes.
            // Only values not named in the switch fall through to the ID comparer.
            case PartyManager.SortType.Default:
                break;
            case PartyManager.SortType.GetOrder:
                break;
            case PartyManager.SortType.HP_High:
                break;
            case PartyManager.SortType.Atk_High:
                break;
            case PartyManager.SortType.CardNum:
                _recepeList.Sort(CompareNumDscending);
                break;
            case PartyManager.SortType.Name:
                _recepeList.Sort(CompareNameDscending);
                break;
            case PartyManager.SortType.Rarity_High:
                _recepeList.Sort(CompareRarityDscending);
                break;
            case PartyManager.SortType.Rarity_Low:
                _recepeList.Sort(CompareRarityAscending);
                break;
            case PartyManager.SortType.Cost_High:
                break;
            case PartyManager.SortType.Cost_Low:
                break;
            case PartyManager.SortType.Lv_High:
                break;
            case PartyManager.SortType.Lv_Low:
                break;
            case PartyManager.SortType.Max:
                break;
            default:
                _recepeList.Sort(CompareIDAscending);
                break;
        }

        for (int i = 0; i < _recepeList.Count; i++)
        {
            WeaponRecipeData recepe = _recepeList[i];
            // Removing at i shifts the next recipe into slot i, so i is stepped back to test that
            // slot again. For example, with A, B, C and B rejected, C moves to index 1 and is
            // checked next.
            if (!CheckFilter(_recepeList[i], filter))
            {
                _recepeList.RemoveAt(i);
                i--;
                continue;
            }
        }

        GameObject obj = null;
        GameObject child = null;
        for (int i = 0; i < _recepeList.Count; i++)
        {
            // The prefab is loaded once, on the first remaining recipe, and then reused. With no
            // recipes nothing is loaded.
            if (obj == null)
            {
                obj = Resources.Load("2D/Prefab/Blacksmith/KeyMaterialListItem") as GameObject;
            }

            child = NGUITools.AddChild(_grid.gameObject, obj);
            // Row names carry the zero-padded list index, so index 7 gives
            // "007_KeyMaterialListItem" and the names compare as text in sorted order.
            child.name = string.Format("{0:D3}_KeyMaterialListItem", i);

            KeyMaterialListItem item = child.GetComponent<KeyMaterialListItem>();
            item.Initialize(gameObject, _recepeList[i]);
            _listItems.Add(item);
        }

        // Repositioning after all children are added lays out the grid once for the final set of
        // rows.
        _grid.Reposition();
    }

    /// <summary>
    /// Counts how many of the recipe's key material item the player holds. A key material ID or
    /// item ID of -1, or a missing material entry, yields 0.
    /// </summary>
    private static int GetItemNum(WeaponRecipeData recipeData)
    {
        int keyMaterialID = recipeData.key_material_id;
        if (keyMaterialID != -1)
        {
            WeaponMaterialData matData = DataManager.weaponRecipe.GetMaterialData(keyMaterialID);
            if (matData != null)
            {
                int itemID = matData.item_id;
                if (itemID != -1)
                {
                    return DataManager.user.player.GetItemNum((ItemCode)itemID);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Values within the rarity group are alternatives, as are values within the weapon-kind group,
    /// but a recipe must match each group that is present. An empty filter passes everything, and
    /// values outside both groups are ignored. For example, {Rarity1, Weapon2} passes a rarity-5
    /// axe and rejects a rarity-5 sword.
    /// </summary>
    private bool CheckFilter(WeaponRecipeData recipeData, List<int> filter)
    {
        if (filter.Count == 0)
            return true;

        // The filter flags record that a group was requested. The check flags record that the
        // recipe matched some value in that group.
        bool filterRarity = false;
        bool filterKind = false;
        bool checkRarity = false;
        bool checkKind = false;

        // Weapon1 through Weapon9 index this array in order, with Weapon1 at index 0.
        WeaponKind[] kindList = 
            new WeaponKind[]
            {
                WeaponKind.SWORD,
                WeaponKind.AXE,
                WeaponKind.MACE,
                WeaponKind.BOW,
                WeaponKind.EVIL,
                WeaponKind.HOLY,
                WeaponKind.FIST,
                WeaponKind.GUN,
                WeaponKind.RIFLE
            };

        for (int i = 0; i < filter.Count; i++)
        {
            PanelMaterialFilter.FilterType type = (PanelMaterialFilter.FilterType)filter[i];
            switch (type)
            {
                case PanelMaterialFilter.FilterType.Rarity1:
                case PanelMaterialFilter.FilterType.Rarity2:
                case PanelMaterialFilter.FilterType.Rarity3:
                case PanelMaterialFilter.FilterType.Rarity4:
                case PanelMaterialFilter.FilterType.Rarity5:
                    // Given consecutive enum values, Rarity1 stands for rarity 5 and each later
                    // member for one less. For example, Rarity3 gives 5 - 2 = 3.
                    if (recipeData.GetWeaponRarity() == 5 - ((int)type - (int)PanelMaterialFilter.FilterType.Rarity1))
                    {
                        checkRarity = true;
                    }

                    filterRarity = true;
                    break;
                case PanelMaterialFilter.FilterType.Weapon1:
                case PanelMaterialFilter.FilterType.Weapon2:
                case PanelMaterialFilter.FilterType.Weapon3:
                case PanelMaterialFilter.FilterType.Weapon4:
                case PanelMaterialFilter.FilterType.Weapon5:
                case PanelMaterialFilter.FilterType.Weapon6:
                case PanelMaterialFilter.FilterType.Weapon7:
                case PanelMaterialFilter.FilterType.Weapon8:
                case PanelMaterialFilter.FilterType.Weapon9:

                    // The offset from Weapon1 indexes kindList, so Weapon4 selects BOW.
                    if (recipeData.GetWeaponKind() == kindList[(int)type - (int)PanelMaterialFilter.FilterType.Weapon1])
                    {
                        checkKind = true;
                    }
                    filterKind = true;
                    break;
                default:
                    break;
            }

        }

        // A requested group with no match rejects the recipe.
        if (filterRarity && !checkRarity)
            return false;
        if (filterKind && !checkKind)
            return false;


        return true;
    }

    /// <summary>
    /// Both branches subtract key material IDs, so the result is ascending by key material ID. IDs
    /// 12 and 30 give -18, which places 12 first.
    /// </summary>
    private static int CompareIDAscending(WeaponRecipeData a, WeaponRecipeData b)
    {
        int aRarity = a.key_material_id;
        int bRarity = b.key_material_id;

        if (aRarity == bRarity)
        {
            return a.key_material_id - b.key_material_id;
        }
        return aRarity - bRarity;
    }

    /// <summary>
    /// Orders by higher held count first, with equal counts ordered by ascending key material ID.
    /// Counts 3 and 5 give -1 * (3 - 5) = 2, so the recipe with 5 comes first.
    /// </summary>
    private static int CompareNumDscending(WeaponRecipeData a, WeaponRecipeData b)
    {
        int aNum = GetItemNum(a);
        int bNum = GetItemNum(b);

        if (aNum == bNum)
        {
            return a.key_material_id - b.key_material_id;
        }
        return -1 * (aNum - bNum);
    }

    /// <summary>
    /// Orders by string.CompareTo on the weapon names, so the name that compares lower goes first.
    /// </summary>
    private static int CompareNameDscending(WeaponRecipeData a, WeaponRecipeData b)
    {
        string aName = a.GetWeaponName();
        string bName = b.GetWeaponName();

        int rarity = aName.CompareTo(bName);

        return rarity;
    }

    /// <summary>
    /// Orders by higher rarity first, with ties broken by ascending key material ID. Rarities 2 and
    /// 4 give -1 * (2 - 4) = 2, so the rarity-4 recipe leads.
    /// </summary>
    private static int CompareRarityDscending(WeaponRecipeData a, WeaponRecipeData b)
    {
        int aRarity = a.GetWeaponRarity();
        int bRarity = b.GetWeaponRarity();

        if (aRarity == bRarity)
        {
            return a.key_material_id - b.key_material_id;
        }
        return -1 * (aRarity - bRarity);
    }

    /// <summary>
    /// Orders by lower rarity first, with the same key material ID tie-break.
    /// </summary>
    private static int CompareRarityAscending(WeaponRecipeData a, WeaponRecipeData b)
    {
        int aRarity = a.GetWeaponRarity();
        int bRarity = b.GetWeaponRarity();

        if (aRarity == bRarity)
        {
            return a.key_material_id - b.key_material_id;
        }
        return aRarity - bRarity;
    }

    /// <summary>
    /// Fades the screen and, inside the transition callback, returns the parent to its Root
    /// sequence and hands it the chosen recipe.
    /// </summary>
    public void OnTapKey(WeaponRecipeData data)
    {
        if (_disableInput)
            return;

        SequenceManager.StartTransition(TransitionType.Fade,
            ()=>{
                _parent.ChangeSequence(PanelCreateWeapon.SequenceType.Root,0);
                _parent.SetKeyMaterial(data);
            });
    }

    public void OnTapKeyInfo(WeaponRecipeData data)
    {
        if (_disableInput)
            return;

        // SendMessage calls every OnTapKeyInfo method on the parent's GameObject components,
        // passing the recipe.
        _parent.gameObject.SendMessage("OnTapKeyInfo", data);
    }

    /// <summary>
    /// Creates the filter window under _nullSortWindow on first use and reuses it afterwards. Each
    /// opening preloads the saved sort and filter, and input stays blocked until the window reports
    /// back.
    /// </summary>
    private void BringSortList()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        if (_panelMaterialFilter == null)
        {
            GameObject exSortObj = NGUITools.AddChild(_nullSortWindow, Resources.Load("2D/Prefab/Blacksmith/Panel_MaterialFilter") as GameObject);
            _panelMaterialFilter = exSortObj.GetComponent<PanelMaterialFilter>();
        }
        if (_panelMaterialFilter != null)
        {
            _panelMaterialFilter.Initialize(gameObject, LoadSort(), LoadFilterList());
            _disableInput = true;
            _panelMaterialFilter.BringIn(ret =>
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so the callback stops if this panel was destroyed while the window was open.
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)
                    return;

                // A true result applies the window's choices. A false result leaves the list as it
                // was.
                _panelMaterialFilter.Dismiss(true);
                _disableInput = false;
                if (ret)
                {
                    ExecFilterSort();
                }
                else
                {
                }
            }
            );
        }
    }

    /// <summary>
    /// Reads the selections from the filter window, so that window must already exist. The
    /// selections are saved before the rebuild so that later Initialize calls and window openings
    /// start from them.
    /// </summary>
    public void ExecFilterSort()
    {
        PartyManager.SortType sort = _panelMaterialFilter.GetSelectedSort();
        List<int> filterIdxList = _panelMaterialFilter.GetSelectedFilter();

        SaveSort(sort);
        SaveFilterList(filterIdxList);

        InitList(sort, filterIdxList);
    }

    private void SaveSort(PartyManager.SortType sort)
    {
        PlayerPrefs.SetInt(PREF_SORT, (int)sort);
    }

    /// <summary>
    /// Without a saved key the sort is Default, which leaves recipes in data order.
    /// </summary>
    private PartyManager.SortType LoadSort()
    {
        int sortInt = (int)PartyManager.SortType.Default;
        if (PlayerPrefs.HasKey(PREF_SORT))
        {
            sortInt = PlayerPrefs.GetInt(PREF_SORT, (int)PartyManager.SortType.Rarity_High);
        }

        return (PartyManager.SortType)sortInt;
    }

    /// <summary>
    /// Each value is written with a leading comma, so [2, 5] becomes ",2,5". A null or empty list
    /// saves an empty string.
    /// </summary>
    private void SaveFilterList(List<int> idxList)
    {
        string idxString = string.Empty;
        if (idxList != null && idxList.Count > 0)
        {
            for (int i = 0; i < idxList.Count; i++)
            {
                idxString += "," + idxList[i].ToString();
            }
        }

        PlayerPrefs.SetString(PREF_FILTER, idxString);
    }

    private List<int> LoadFilterList()
    {
        List<int> list = new List<int>();

        if (PlayerPrefs.HasKey(PREF_FILTER))
        {
            string idxString = PlayerPrefs.GetString(PREF_FILTER);
            if (idxString != null && idxString.Length > 0)
            {
                // Splitting ",2,5" yields "", "2" and "5". Starting the loop at index 1 skips the
                // empty first piece left by the leading comma.
                string[] parse = idxString.Split(new char[] { ',' });
                if (parse != null && parse.Length > 0)
                {
                    string test = parse[0];
                    int result = 0;
                    for (int i = 1; i < parse.Length; i++)
                    {
                        // A piece that fails to parse is added as 0, because TryParse sets result
                        // to 0 on failure.
                        int.TryParse(parse[i], out result);
                        list.Add(result);
                    }
                }
            }
        }

        return list;
    }
	
}
