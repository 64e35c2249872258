/*
 * Drives one level button in a stage bar. Initialize stores the owner, the level and whether it is
 * open, writes the level number into the label, widens the ring for a boss level and starts in the
 * unenabled look. SetSelected then picks one of three looks from the open flag and the selected
 * flag. Only the enabled look lets a tap pass through OnTapStageLv to the owner. ShowEffect spawns
 * an opening effect and marks the level open, so the next SetSelected can show it as enabled or
 * selected.
 */
using UnityEngine;

public class PanelUzuStage : MonoBehaviour
{
    private static readonly Color VoltexUnenableColor = Color.white;
    /// <summary>
    /// Enabled ring color; it has the same RGB as the bar's boss mark enable color.
    /// </summary>
    private static readonly Color VoltexEnableColor = new Color(219.0f / 255.0f, 13.0f / 255.0f, 255.0f / 255.0f, 1.0f);

    private static readonly Color NumberFontEnableColor = new Color(175.0f / 255.0f, 0.0f / 255.0f, 177.0f / 255.0f, 1.0f);
    private static readonly Color NumberFontUnenableColor = Color.black;
    private static readonly Color NumberFontSelectedColor = Color.black;

    /// <summary>
    /// Local X scale of the ring sprite. Boss levels are drawn 1.5 times wider (150 against 100),
    /// and Y is left as the prefab sets it.
    /// </summary>
    private const float NormalScaleVoltexX = 100.0f;
    private const float BossScaleVoltexX = 150.0f;
    private enum DispState
    {
        State_Unenable,
        State_Enable,
        Stage_Selected,
    }

    /* エディタ設定項目 */
    [SerializeField] private UISprite _voltexSprite;
    [SerializeField] private UILabel _numberLabel;
    [SerializeField] private GameObject _nullEffect;

    /* 内部値 */
    private UzuStageOpenEffect _stageOpenEffect = null;
    private GameObject _parent = null;
    private UzuStageLv _stageLv;
    private DispState _state;    
    private bool _opened;

    public UzuStageLv StageLv
    {
        get
        {
            return _stageLv;
        }
    }

    /// <summary>
    /// Only State_Enable counts, so a level already shown as selected sends nothing when tapped
    /// again.
    /// </summary>
    public bool IsSelectable()
    {
        return(_state == DispState.State_Enable);
    }

    public void Initialize(GameObject parent, UzuStageLv stageLv, bool isBoss, bool isOpened)
    {
        _parent = parent;
        _stageLv = stageLv;
        _opened = isOpened;
        int num = (int)stageLv;
        // The label shows the enum's integer value with at least one digit, e.g. a value of 3
        // prints "3".
        _numberLabel.text = num.ToString("D1");
        SetBoss(isBoss);
        // Every level starts unenabled whatever isOpened is; the visible state comes only from a
        // later SetSelected call.
        SetState(DispState.State_Unenable);
    }

    private void SetBoss(bool isBoss)
    {
        // Vector3 is a struct, so the scale is read, edited and written back as a whole.
        Vector3 scale = _voltexSprite.cachedTransform.localScale;
        scale.x = isBoss ? BossScaleVoltexX : NormalScaleVoltexX;
        _voltexSprite.cachedTransform.localScale = scale;
    }

    private void SetState(DispState state)
    {
        switch (state)
        {
        case DispState.State_Unenable:
            _voltexSprite.spriteName = "main_gui_Uzu_TUM_OFF";
            _voltexSprite.color = VoltexUnenableColor;
            _numberLabel.color = NumberFontUnenableColor;
            break;

        case DispState.State_Enable:
            _voltexSprite.spriteName = "main_gui_Uzu_TUM_OFF";
            _voltexSprite.color = VoltexEnableColor;
            _numberLabel.color = NumberFontEnableColor;
            break;

        case DispState.Stage_Selected:
            _voltexSprite.spriteName = "main_gui_Uzu_TUMCho";
            _voltexSprite.color = Color.white;
            _numberLabel.color = NumberFontSelectedColor;
            break;

        default:
            break;
        }

        _state = state;
    }

    public void SetSelected(bool selected)
    {
        // A closed level stays unenabled even when selected is true, so it can neither look
        // selected nor pass taps on.
        if (_opened)
        {
            if (selected)
            {
                SetState(DispState.Stage_Selected);
            }
            else
            {
                SetState(DispState.State_Enable);
            }
        }
        else
        {
            SetState(DispState.State_Unenable);
        }
    }

    /* ボタン呼び出し */
    private void OnTapStageLv()
    {
        if(IsSelectable())
        {
            // The bar passes its own object as parent, so this reaches
            // PanelUzuStageBar.CallOnTapStageLv. SendMessage without options logs an error if no
            // receiver exists.
            _parent.SendMessage("CallOnTapStageLv", _stageLv);
        }
    }

    public void ShowEffect()
    {
        // Each call loads and adds a new effect instance and overwrites _stageOpenEffect.
        GameObject prefab = Resources.Load<GameObject>("Effect/Prefab/Uzu_EnergyBall_a_Dark");
        var eff     = NGUITools.AddChild(_nullEffect, prefab);
        _stageOpenEffect = eff.GetComponent<UzuStageOpenEffect>();
        _stageOpenEffect.Initialize("SE_UZU_STAGE_OPEN_FLASH");
        _stageOpenEffect.ShowEffect();
        // The look does not change here; it is refreshed only by the next SetSelected.
        _opened = true;
    }

}
