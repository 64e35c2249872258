/*
 * Builds a horizontal, draggable list of quest icons for one map place. InitDigest reuses the
 * QuestDigestItem objects already held in _questIcons, creates more from a prefab when needed, and
 * destroys any surplus. For each quest it picks a texture and a sort prefix from the quest's type,
 * then asks MapTextureManager to create all needed textures in one batch and resizes the grid's
 * BoxCollider to fit. BringIn shows the panel and re-lays out the grid, and DestroyItems empties
 * the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelQuestDigest : MonoBehaviour
{
    public GameObject _nullPanel;

    public UILabel _placeName;
    public UIDraggablePanel _dragPanel;
    public UIGrid _listGrid;

    /// <summary>
    /// Icon pool kept across InitDigest calls; entry i always shows digestList[i].
    /// </summary>
    private List<QuestDigestItem> _questIcons;

    private BoxCollider _dragCollider;

    // Use this for initialization
    void Awake()
    {
        _questIcons = new List<QuestDigestItem>();

        // The as-cast yields null if the grid's collider is not a BoxCollider, and the resize in
        // InitDigest reads it unchecked.
        _dragCollider = _listGrid.GetComponent<Collider>() as BoxCollider;
    }

    public void InitDigest(MapTextureManager texManager, daPlaceInfo placeInfo)
    {
        //地域名
        _placeName.text = placeInfo.name;

        //クエスト情報
        QuestDigest[] digestList = placeInfo.getQuests();

        // The pool size before this call decides which icons are reused, which are created and
        // which are destroyed afterwards.
        int iconListCount = _questIcons.Count;
        int iconCount = 0;
        // A null quest list counts as zero quests, so every existing icon is destroyed below.
        if (digestList != null)
        {
            iconCount = digestList.Length;
        }

        GameObject newObj = null;
        QuestDigestItem newItem = null;
        // Each quest adds exactly one entry to one of these two lists, so the quest count bounds
        // their combined size.
        List<int> reqTextureIds = new List<int>(iconCount);
		List<string> reqFixedNameIds = new List<string>(iconCount);
        int hTextureId = 0;
        bool bChara = false;
        int i1, i2;
        int sortId = 0;
        bool dyCollabo = false;

        string tex_name;
        GameObject parent = _listGrid.gameObject;
        GameObject preloadObj = null;

        for ( int i = 0 ; i < iconCount ; ++i )
        {
            if (i >= iconListCount)
            {
                // The prefab is loaded at most once per call, and only when new icons are needed.
                if (preloadObj == null)
                {
                    preloadObj = Resources.Load("2D/Prefab/Map/QuestIcon") as GameObject;
                }
                newObj = NGUITools.AddChild(parent, preloadObj);
                newItem = newObj.GetComponent<QuestDigestItem>();
                _questIcons.Add(newItem);
            }
            else
            {
                newItem = _questIcons[i];
            }

            // Reset per quest. bChara stays true for every type except a Chara quest whose card is
            // not owned.
            bChara = true;
            i1 = -1;
            i2 = -1;
            dyCollabo = false;

            // Branch order matters: a casino Other quest is caught before the plain Other branch,
            // and anything not matched falls to is_infinite and then Free. sortId is Main 0, Side
            // 1, Campaign 2, owned Chara 3, Event 4, Other 5, infinite 6, free 7, unowned Chara 9.
            if (digestList[i].type == QuestType.Main)
            {
                hTextureId = MapTextureManager._iconIdMain;
                var info = DataManager.episode.getEpisodeDesc(digestList[i].quest_id);
                // Converted to 1-based values, so index 0 and step 2 give i1 = 1 and i2 = 3.
                i1 = info.index + 1;
				i2 = info.step + 1;
                sortId = 0;
            }
            else if (digestList[i].type == QuestType.Side)
            {
                hTextureId = MapTextureManager._iconIdSide;
                sortId = 1;
                var info = DataManager.episode.getEpisodeDesc(digestList[i].quest_id);
                var infoSide = DataManager.episode.getSideStoryEpisodeInfo(digestList[i].quest_id);
                // Uses the last two digits of the episode id, so id 1203 gives i1 = 4.
                i1 = info.id%100 + 1;
				i2 = info.step + 1;
                dyCollabo = infoSide.collabo;
            }
            else if ( digestList[i].type == QuestType.Campaign )
            {
                hTextureId = MapTextureManager._iconIdChain;
                sortId = 2;
                DataManager.episode.getCampaginIndex(digestList[i].quest_id, out i1, out i2);
            }
			else if (digestList[i].type == QuestType.Other && digestList[i].is_casino == true)
			{
				hTextureId = MapTextureManager._iconIdCasino;
				sortId = 5;
			}
            else if (digestList[i].type == QuestType.Other)
            {
                hTextureId = MapTextureManager._iconIdSpQuest;
                sortId = 5;
            }
            else if (digestList[i].type == QuestType.Chara)          //Daily/Weekly
            {
                var info = DataManager.episode.getEpisodeDesc(digestList[i].quest_id);
                // Chara quests use the episode id both as the texture id and for the
                // card-ownership check.
                hTextureId = info.id;
                bChara = DataManager.user.player.IsOwnedCard(hTextureId);
                if (bChara)
                {
                    sortId = 3;
                }
                else
                {
                    sortId = 9;
                }
            }
            else if (digestList[i].type == QuestType.Event && digestList[i].eneset_treasure == null)
            {
                sortId = 4;
                hTextureId = MapTextureManager._iconIdEvent;
            }
            else if (digestList[i].is_infinite)
            {
                sortId = 6;
                hTextureId = MapTextureManager._iconIdChallenge;
            }
            else
            {
                sortId = 7;
                hTextureId = MapTextureManager._iconIdFree;
            }

            // Texture priority: the custom icon name if icon is non-null and that file exists
            // under "Town"; else the quest-id name (42 gives "QI_000042"); else the limit icon if
            // entry_limited is set; else the type's icon.
            string icon_name = "QI_" + digestList[i].icon;
            string fixed_name = string.Format("QI_{0:D6}", digestList[i].quest_id);
            if (digestList[i].icon != null && DataManager.file.isServerFileExists("Town", icon_name))
            {
                reqFixedNameIds.Add(icon_name);
                tex_name = icon_name;
            }
            else if (DataManager.file.isServerFileExists("Town", fixed_name))
            {
                reqFixedNameIds.Add(fixed_name);
                tex_name = fixed_name;
            }
            else if (digestList[i].entry_limited != null)
            {
                reqTextureIds.Add(MapTextureManager._iconIdLimit);
                tex_name = texManager.GetIconTexName(MapTextureManager._iconIdLimit);
            }
            else
            {
                reqTextureIds.Add(hTextureId);
                tex_name = texManager.GetIconTexName(hTextureId);
            }

            // For example, sortId 3 at position 12 gives "03_QuestIcon_0012", so sorting by name
            // groups icons by sortId first.
            newItem.gameObject.name = string.Format("{0:D2}_QuestIcon_{1:D4}", sortId, i);
            newItem.Initialize(texManager, tex_name, bChara, i1, i2, dyCollabo);
        }

        // Since every quest adds one request, this batch call is skipped only when there are no
        // quests.
        if ( reqTextureIds.Count > 0 || reqFixedNameIds.Count > 0)
        {//テクスチャ取得要求
			texManager.CreateIconTextures(reqTextureIds, reqFixedNameIds);
        }

        //不要になったアイテムを破棄
        for ( int i = iconListCount-1; i >= iconCount; --i )
        {
            // The loop runs from the end so that RemoveAt never shifts an index still to be
            // visited.
            _questIcons[i].DestroyItem();
            _questIcons.RemoveAt(i);
        }

        // Width is cellWidth × count, and centre x sits midway between the first and last cell.
        // With cellWidth 100 and 5 icons, size x = 500 and centre x = 200. With no icons the
        // collider keeps its old size.
        if ( iconCount > 0 )
        {//ボックスコライダーの調整
            Vector3 newCenter = _dragCollider.center;
            Vector3 newSize = _dragCollider.size;

            newSize.x = _listGrid.cellWidth * iconCount;
            newCenter.x = _listGrid.cellWidth * ((iconCount-1)/2.0f);
            _dragCollider.center = newCenter;
            _dragCollider.size = newSize;
        }
    }

    public void DestroyItems()
    {
        foreach ( QuestDigestItem item in _questIcons )
        {
            item.DestroyItem();
        }
        _questIcons.Clear();
    }

    public void BringIn()
    {
        _nullPanel.SetActive(true);

        // Repositioning and resetting the scroll happen only when there are icons to lay out.
        if ( _questIcons.Count > 0 )
        {
            _listGrid.Reposition();
            _dragPanel.DisableSpring();
            _dragPanel.ResetPosition();
        }
    }

    public void Dismiss()
    {
        _nullPanel.SetActive(false);
    }

    public bool IsPanelIn()
    {
        // Reports only whether the panel object is active.
        return _nullPanel.activeSelf;
    }

    void Close()
    {
        // Plays the cancel sound and then hides the panel.
        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

        Dismiss();
    }

}
