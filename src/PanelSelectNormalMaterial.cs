/*
 * Shows a popup for choosing the normal materials for one recipe slot. Initialize binds the owner
 * object, slot data and slot index, creates the fire status panel once, and opens a category.
 * SelectCategory rebuilds one row per material in that category, and UpdateMaterialNum recomputes
 * counts, limits and the fire preview from the rows. BringIn and Dismiss drive the show and hide
 * tween. A one-shot _selected flag lets only one Ok or Cancel reach the callback per opening.
 * Counts used in other slots are read from the PanelCreateWeapon on the owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelSelectNormalMaterial : MonoBehaviour
{
    public UITweener _tweener;
    public GameObject _touchBlock;
    public GameObject _nullCategory;
    public UIGrid _grid;
    public GameObject _nullFireStatus;
    public UILabel _labelTitle;
    public UILabel _materialNum;
    public UIButton _buttonReset;
    public UILabel _labelCategory;
    public GameObject[] _nullUseMaterial;
    public UILabel[] _labelUseMaterialName;
    public UILabel[] _labelUseMaterialNum;

    private int _slot;
    private WeaponRecipeSlotData _slotData;
    private List<NormalMaterialListItem> _itemList;
    private PanelFireStatus _panelFireStatus;
    private System.Action<bool> _callback;
    /// <summary>
    /// Set by Dismiss. TweenEventReceiver destroys the panel only while this is true.
    /// </summary>
    private bool _destroy;
    /// <summary>
    /// Set by the first Ok or Cancel tap and cleared by BringIn. While set, further taps and
    /// category changes are ignored.
    /// </summary>
    private bool _selected;
    private GameObject _owner;

    /// <summary>
    /// These lookups delegate to the PanelCreateWeapon on the owner and return 0 when the owner has
    /// none. _owner must first be set by Initialize.
    /// </summary>
    public int GetUseMaterialNum(int material_id)
    {
        PanelCreateWeapon parent = _owner.GetComponent<PanelCreateWeapon>();
        if (parent != null)
        {
            return parent.GetUseMaterialNum(material_id);
        }

        return 0;
    }

    public int GetUseMaterialNum(int material_id, int slot)
    {
        PanelCreateWeapon parent = _owner.GetComponent<PanelCreateWeapon>();
        if (parent != null)
        {
            return parent.GetUseMaterialNum(material_id, slot);
        }

        return 0;
    }

    public int GetUseMaterialNumExceptSlot(int material_id, int slot)
    {
        PanelCreateWeapon parent = _owner.GetComponent<PanelCreateWeapon>();
        if (parent != null)
        {
            return parent.GetUseMaterialNumExceptSlot(material_id, slot);
        }

        return 0;
    }

    public int GetPrimaryCategory(int slot)
    {
        PanelCreateWeapon parent = _owner.GetComponent<PanelCreateWeapon>();
        if (parent != null)
        {
            return parent.GetPrimaryCategory(slot);
        }

        return 0;
    }

	// Use this for initialization
	void Awake ()
    {
        _callback    = null;
        _destroy     = false;
        _selected    = false;
        _itemList    = new List<NormalMaterialListItem>();
	}

    void OnEnable()
    {
    }

	void OnDisable()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The Android back key cancels only when no global block is active, BringIn has supplied a
        // callback, and the tween direction is Forward.
        if (SequenceManager.IsAndroidBack())
        {
            if (SequenceManager.GetBlockFlag() == false)
            {
                if (_callback != null)
                {
                    if (_tweener.direction == AnimationOrTween.Direction.Forward)
                    {
                        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

                        OnTapCancel();
                    }
                }
            }
        }
	}

    public void Initialize(GameObject owner, WeaponRecipeSlotData slotData, int slot)
    { 
        _owner    = owner;
        _slotData = slotData;
        _slot     = slot;

        // The title counts slots from 1, so slot 0 shows "第1スロット".
        _labelTitle.text = "第" + (slot + 1) + "スロット";

        // The fire status panel is created and initialized with the first slot data it receives.
        // Later Initialize calls only reactivate it.
        if (_panelFireStatus == null)
        {
            GameObject obj = NGUITools.AddChild(_nullFireStatus, Resources.Load("2D/Prefab/Blacksmith/Panel_FireStatus_2") as GameObject);
            _panelFireStatus = obj.GetComponent<PanelFireStatus>();
            _panelFireStatus.Initialize(PanelFireStatus.SpriteType.Mini,_slot, _slotData);
        }
        _panelFireStatus.gameObject.SetActive(true);

        // A primary category of 0 from the parent leads to opening the slot's usable category
        // instead.
        int initIndex = this.GetPrimaryCategory( slot);
        if (initIndex == 0)
        {
            initIndex = slotData.usable_category;
        }

        SelectCategory(initIndex);
    }

    /// <summary>
    /// Replaces all rows with one per material whose category matches and whose item ID is not -1,
    /// then recalculates the totals.
    /// </summary>
    void SelectCategory(int category)
    {
        _labelCategory.text = DataManager.weaponRecipe.GetCategoryName(category);

        for (int i = 0; i < _itemList.Count; i++)
        {
            NGUITools.Destroy(_itemList[i].gameObject);
        }
        _itemList.Clear();

        for (int i = 0; i < DataManager.weaponRecipe.material.Length; i++)
        {
            WeaponMaterialData materialData = DataManager.weaponRecipe.material[i];
            int iconID = materialData.item_id;
            if (iconID != -1 && materialData.category_id == category)
            {
                GameObject obj = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Blacksmith/NormalMaterialListItem") as GameObject);
                NormalMaterialListItem item = obj.GetComponent<NormalMaterialListItem>();
                // Setting a component's name renames its GameObject, so item ID 7 gives
                // "007_NormalMaterialListItem".
                item.name = string.Format("{0:D3}_NormalMaterialListItem", iconID);
                item.Initialize(gameObject, materialData, _slot);
                _itemList.Add(item);
            }
        }

        _grid.Reposition();
        UpdateMaterialNum();
    }

    /// <summary>
    /// Recomputes the summary from the rows' use counts. For uses 2, 0 and 1 with required_num 3,
    /// kind is 2 and the total is 3. The label then reads "3/3", every row is marked at the total
    /// limit but not the kind limit, and Reset is enabled.
    /// </summary>
    public void UpdateMaterialNum()
    {
        for (int i = 0; i < _nullUseMaterial.Length; i++)
        {
            _nullUseMaterial[i].SetActive(false);
        }

        int kind = 0;
        int totalNum = 0;
        for (int i = 0; i < _itemList.Count; i++)
        {
            int num = _itemList[i].GetUseNum();
            totalNum += num;

            if (num > 0)
            {
                // Only as many kinds as there are summary rows are displayed, but kind still
                // counts every used material, so the limit check sees the true number.
                if (kind < _nullUseMaterial.Length)
                {
                    WeaponMaterialData matData = _itemList[i].GetMaterialData();

                    string resource = string.Empty;
                    string messageName = string.Empty;
                    ItemTreasureBox.GetIconName(TreasureKind.item, matData.item_id, 0, out resource, out messageName);

                    _nullUseMaterial[kind].SetActive(true);
                    _labelUseMaterialName[kind].text = messageName;
                    _labelUseMaterialNum[kind].text = num.ToString();
                }

                kind++;
            }
        }

        int max = _slotData.required_num;
        _materialNum.text = totalNum + "/" + max;
        
        // 種類数の超過
        for (int i = 0; i < _itemList.Count; i++)
        {
            // Three different materials is the kind limit, and it is applied to every row.
            _itemList[i].SetKindMax(kind >= 3);
        }

        // 総数の超過
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].SetTotalMax(totalNum >= max);
        }

        // 火力表示更新
        if (_panelFireStatus != null)
        {
            _panelFireStatus.setMaterialData(GetMaterialList());
        }

        // リセットボタン
        if (totalNum > 0)
        {
            _buttonReset.isEnabled = true;
        }
        else
        {
            _buttonReset.isEnabled = false;
        }
    }

    /// <summary>
    /// Replays the tween forward from its start and clears _selected so Ok and Cancel work again
    /// for this opening.
    /// </summary>
    public void BringIn(System.Action<bool> callback)
    {
        _callback = callback;
        _tweener.ResetForward();
        _tweener.Play(true);
        _selected = false;
    }

    /// <summary>
    /// Plays the tween in reverse. With destroy true, the panel removes itself when that reverse
    /// play raises its tween event.
    /// </summary>
    public void Dismiss(bool destroy)
    {
        _touchBlock.SetActive(false);
        _tweener.Play(false);
        _destroy = destroy;
    }

    /// <summary>
    /// Destroys the panel only after Dismiss(true) and only once the direction is no longer
    /// Forward, so the event from opening never destroys it.
    /// </summary>
    void TweenEventReceiver()
    {
        if ( _destroy == false)
        {
            return ;
        }

        if (_tweener.direction != AnimationOrTween.Direction.Forward)
        {
            gameObject.SetActive(false);
            NGUITools.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Each row with a nonzero use count becomes a UseMaterialData tagged with this slot. Rows at
    /// zero are left out, so after a full reset the list is empty.
    /// </summary>
    private List<UseMaterialData> GetMaterialList()
    {
        List<UseMaterialData> list = new List<UseMaterialData>();
        list.Clear();

        for (int i = 0; i < _itemList.Count; i++)
        {
            int useNum = _itemList[i].GetUseNum();
            
            if (useNum > 0)
            {
                WeaponMaterialData matData = _itemList[i].GetMaterialData();
                UseMaterialData data = new UseMaterialData();
                data.material_id = matData.material_id;
                data.use_num = useNum;
                data.slot = _slot;
                list.Add(data);
            }
        }

        return list;
    }
    
    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public void OnTapCancel()
    {
        if (_selected)
            return;
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_IRAI_WINDOW_02");

        // The callback from BringIn is called without a null check, so BringIn must come first.
        _callback(false);
    } 

    /// <summary>
    /// セットボタン
    /// </summary>
    public void OnTapOk()
    {
        if (_selected)
            return;
        _selected = true;

        SoundManager.GetSePlayer().PlaySE("SE_FIX");

        // The chosen materials reach the owner through SendMessage before the callback reports
        // success.
        _owner.SendMessage("SetNormalMaterial", GetMaterialList());

        _callback(true);
    }

    public void OnTapReset()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].ResetNum();
        }
    }

    /// <summary>
    /// カテゴリ0ボタン
    /// </summary>
    public void OnTapCategory0()
    {
        if (_selected)
            return;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        // Button numbers are one below the category IDs: button 0 opens category 1, up to button 3
        // opening category 4.
        SelectCategory(1);
    }

    /// <summary>
    /// カテゴリ1ボタン
    /// </summary>
    public void OnTapCategory1()
    {
        if (_selected)
            return;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        SelectCategory(2);
    }

    /// <summary>
    /// カテゴリ2ボタン
    /// </summary>
    public void OnTapCategory2()
    {
        if (_selected)
            return;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        SelectCategory(3);
    }

    /// <summary>
    /// カテゴリ3ボタン
    /// </summary>
    public void OnTapCategory3()
    {
        if (_selected)
            return;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        SelectCategory(4);
    }
}
