/*
 * Builds the column of level buttons for the current schedule and keeps their highlighting and the
 * boss mark in step with the selected stage number. Initialize keeps the first master stage per
 * level and adds one PanelUzuStage per new level under the grid. It opens levels up to one past
 * the user's cleared level, centres the grid and applies the stored selection. Taps return from
 * each child through CallOnTapStageLv, which turns the level into a stage number and forwards it
 * to the parent as SelectStageLv. ShowOpenEffect plays a level's opening effect and updates the
 * boss-open flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelUzuStageBar : MonoBehaviour
{
    private static readonly Color MarkUnenableColor = Color.white;
    private static readonly Color MarkEnableColor = new Color(219.0f / 255.0f, 13.0f / 255.0f, 255.0f / 255.0f, 1.0f);
    private enum MarkState
    {
        MarkState_Unenable,
        MarkState_Enable,
        MarkStage_Selected,
    }

    /* エディタ設定項目 */
    [SerializeField] private UIGrid _grid;
    [SerializeField] private UISprite _bossMark;

    /* 内部値 */
    private GameObject _parent = null;
    private Dictionary<UzuStageLv, PanelUzuStage> _uzuStageDic;
    /// <summary>
    /// Decides between the enabled and unenabled boss mark whenever the selected stage is not the
    /// boss.
    /// </summary>
    private bool _bossOpen;

    private void Awake()
    {
        // Created in Awake so Initialize can fill it; on a repeated Initialize, levels already
        // built are skipped.
        _uzuStageDic = new Dictionary<UzuStageLv, PanelUzuStage>();
    }

    public void Initialize(GameObject parent, List<UzuMasterStage> masterStageList, UzuUserData uzuUser)
    {
        if (masterStageList == null) { return; }
        _parent = parent;
        // The first entry per level wins, and later master stages with the same lv are ignored.
        Dictionary<UzuStageLv, UzuMasterStage> stageDic = new Dictionary<UzuStageLv, UzuMasterStage>();
        foreach(var masterStage in masterStageList)
        {
            var lv = masterStage.lv;
            if (!stageDic.ContainsKey(lv))
            {
                stageDic.Add(lv, masterStage);
            }
        }
        foreach(var st in stageDic)
        {
            if (!_uzuStageDic.ContainsKey(st.Key))
            {
                var masterStage = st.Value;
                GameObject prefab = Resources.Load<GameObject>("2D/Prefab/Uzu/UzuStage");
                var obj = NGUITools.AddChild(_grid.gameObject, prefab);
                if (obj != null)
                {
                    // Names the clone by level padded to three digits, e.g. level 7 becomes
                    // UzuStage_007(Clone).
                    obj.name = "UzuStage_" + ((int)st.Key).ToString("D3") + "(Clone)";
                    var com = obj.GetComponent<PanelUzuStage>();
                    if (com != null)
                    {
                        // A level is open when it is at most one above the cleared level. With
                        // cleared_lv 2, levels 1 to 3 open and level 4 stays closed.
                        bool open = ((int)uzuUser.cleared_lv + 1) >= (int)st.Key;
                        // Children get this bar's object as their parent, so their taps arrive at
                        // CallOnTapStageLv here rather than at _parent.
                        com.Initialize(this.gameObject, st.Key, masterStage.boss_flag, open);
                        _uzuStageDic.Add(st.Key, com);
                    }
                }
            }
        }

        int count = _uzuStageDic.Count;
        if (count > 0)
        {
            float cellHeight = _grid.cellHeight;
            // Moves the grid up by half the span between the first and last cell centres so the
            // column is centred. For example, 5 stages with cellHeight 80 give 80 / 2 * 4 = 160,
            // and one stage gives 0.
            float shiftHeight = cellHeight / 2.0f * (float)(count - 1);
            var pos = _grid.transform.localPosition;
            pos.y = shiftHeight;
            _grid.transform.localPosition = pos;
        }
        _grid.Reposition();

        _bossOpen = uzuUser.IsLastLvOpen();
        // The first highlight comes from the stage number stored in DataManager.
        SetSelected(DataManager.Uzu.SelectedStageNo);
    }

    public void SetSelected(int stageNo)
    {
        var uzu = DataManager.Uzu;
        var uzuId = uzu.NowUzuId;
        var sceduleId = uzu.NowUzuScheduleId;
        // Turns the stage number into a level through the current uzu and schedule. If that level
        // has no button, nothing changes, including the boss mark.
        var stageId = uzu.GetMasterStageId(uzuId, sceduleId);
        var targetLv = uzu.GetStageLv(stageId, stageNo);
        if (!_uzuStageDic.ContainsKey(targetLv))
        {
            return;
        }

        foreach(var stage in _uzuStageDic)
        {
            var com = stage.Value;
            // Only the matching level gets true, but a child that is not open still shows as
            // unenabled.
            com.SetSelected(stage.Key == targetLv);
        }

        // The boss mark shows selected when the chosen stage is the boss; otherwise _bossOpen
        // picks enabled or unenabled.
        bool isBoss = uzu.IsBoss(stageId, stageNo);
        if(isBoss)
        {
            SetMarkState(MarkState.MarkStage_Selected);
        }
        else if (_bossOpen)
        {
            SetMarkState(MarkState.MarkState_Enable);
        }
        else
        {
            SetMarkState(MarkState.MarkState_Unenable);
        }
    }

    private void SetMarkState(MarkState state)
    {
        switch (state)
        {
            case MarkState.MarkState_Unenable:
                _bossMark.spriteName = "main_gui_Uzu_TMM";
                _bossMark.color = MarkUnenableColor;
                break;

            case MarkState.MarkState_Enable:
                _bossMark.spriteName = "main_gui_Uzu_TMM";
                _bossMark.color = MarkEnableColor;
                break;

            case MarkState.MarkStage_Selected:
                _bossMark.spriteName = "main_gui_Uzu_TMCho";
                _bossMark.color = Color.white;
                break;

            default:
                break;
        }
    }

    /* ボタン呼び出し */
    private void CallOnTapStageLv(UzuStageLv stageLv)
    {
        var uzu = DataManager.Uzu;
        var uzuId = uzu.NowUzuId;
        var sceduleId = uzu.NowUzuScheduleId;
        var stageId = uzu.GetMasterStageId(uzuId, sceduleId);
        var selectedNo = uzu.SelectedStageNo;
        var selectedLv = uzu.GetStageLv(stageId, selectedNo);
        // Compares against the stored selection, so tapping the current level plays no sound and
        // sends no message.
        if (selectedLv == stageLv)
        {
            return; //タップした当該切断難易度が選択中のものと同じ場合は無反応にする。
        }
        var content = DataManager.Uzu.GetMasterContent(uzuId, sceduleId);
        // The parent receives a stage number, not a level; SetSelected converts it back with
        // GetStageLv.
        var stageNo = content.GetStageNoByStageLv(stageLv);
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        // SendMessage without options logs an error if _parent has no receiver.
        _parent.SendMessage("SelectStageLv", stageNo);
    }

    public void ShowOpenEffect(int stageId, UzuStageLv stageLv)
    {
        if(!_uzuStageDic.ContainsKey(stageLv))
        {
            return;
        }

        var content = DataManager.Uzu.GetMasterContent(stageId);
        bool isBoss = content.IsBossByStageLv(stageLv);

        // _bossOpen takes whatever IsBossByStageLv returns for this level. The mark itself is
        // redrawn only at the next SetSelected.
        _bossOpen = isBoss;
        _uzuStageDic[stageLv].ShowEffect();
    }
}
