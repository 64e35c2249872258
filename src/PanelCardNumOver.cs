/*
 * A popup shown when the arcana holding limit is hit, offering compose, weapon alchemy or frame
 * expansion. Initialize builds the message from whether the holding maximum has reached the
 * configured limit and whether alchemy is open, and it lays out two or three buttons to match.
 * BringIn stores the choice callback, plays the intro tween and re-enables input. Each button
 * handler accepts only the first tap and reports it as a ButtunType. Dismiss plays the tween
 * backward, and TweenEventReceiver destroys the panel once a dismissal with destroy set is under
 * way.
 */
using System;
using UnityEngine;

public class PanelCardNumOver : MonoBehaviour
{
    /// <summary>
    /// Values are used as indexes into _button, so the inspector array must list the compose,
    /// alchemy and expand buttons in this order. Max only counts the entries.
    /// </summary>
    public enum ButtunType {
        Compose
      , Alchemy
      , Expand
      , Max
    }

    public UITweener _tweener;
    public GameObject _touchBlock;
    /// <summary>
    /// _callback is set by BringIn. _destroy records the choice made in Dismiss. _selected blocks
    /// any further taps after the first choice.
    /// </summary>
    private Action<ButtunType> _callback;
    private bool _destroy;
    private bool _selected;

    public UILabel _labelText;
    public UIButton[] _button;

    private void Awake()
    {
        this._callback = null;
        this._destroy = false;
        this._selected = false;
    }

    private void Update()
    {
    }

    public void Initialize()
    {
        string text = string.Empty;

        bool isAlchemy = false;
        // When there is no alchemy data, the alchemy option is treated as closed.
        if (DataManager.alchemy != null)
        {
            isAlchemy = DataManager.alchemy.IsAlchemyOpen();
        }

        int maxNum = DataManager.user.player.cardMax;

        int limitNum = DataManager.config.card_limit;

        // Once cardMax has reached card_limit, the frame can no longer be expanded. Expand is
        // hidden, and compose and alchemy sit at x -120 and 120, or compose alone is centered at
        // 0.
        if ( maxNum >= limitNum)
        {
            text = "アルカナ所持枠が上限を超えています。\n\n";
            if (isAlchemy)
            {
                text += "合成/売却/武器錬金をして\nアルカナを減らしてください。\n";
            }
            else
            {
                text += "合成/売却をして\nアルカナを減らしてください。\n";
            }
            text += NGUIFontColorTag.red + "※売却は合成画面から切り替えることができます[-]";

            this._button[(int)ButtunType.Compose].cachedGameObject.SetActive(true);
            this._button[(int)ButtunType.Alchemy].cachedGameObject.SetActive(isAlchemy);
            this._button[(int)ButtunType.Expand].cachedGameObject.SetActive(false);
            if(isAlchemy){
                Vector3 pos = this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition;
                pos.x = -120.0f;
                this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition = pos;
                Vector3 pos2 = this._button[(int)ButtunType.Alchemy].cachedGameObject.transform.localPosition;
                pos2.x = 120.0f;
                this._button[(int)ButtunType.Alchemy].cachedGameObject.transform.localPosition = pos2;
            }
            else{
                Vector3 pos2 = this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition;
                pos2.x = 0.0f;
                this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition = pos2;
            }         
        }
        else
        {
            // Below the limit, expansion is offered too. The three buttons sit at x -210, 0 and
            // 210, or compose and expand sit at -120 and 120 when alchemy is closed. Only x is
            // changed in every layout.
            text = "アルカナ所持枠が不足しています。\n\n";
            text += "所持枠を拡張するか\n";
            if (isAlchemy)
            {
                text += "合成/売却/武器錬金をして\nアルカナを減らしてください。\n";
            }
            else
            {
                text += "合成/売却をして\nアルカナを減らしてください。\n";
            }
            text += NGUIFontColorTag.red + "※売却は合成画面から切り替えることができます[-]";

            this._button[(int)ButtunType.Compose].cachedGameObject.SetActive(true);
            this._button[(int)ButtunType.Alchemy].cachedGameObject.SetActive(isAlchemy);
            this._button[(int)ButtunType.Expand].cachedGameObject.SetActive(true);
            if (isAlchemy == true)
            {
                Vector3 pos = this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition;
                pos.x = -210.0f;
                this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition = pos;
                Vector3 pos2 = this._button[(int)ButtunType.Alchemy].cachedGameObject.transform.localPosition;
                pos2.x = 0.0f;
                this._button[(int)ButtunType.Alchemy].cachedGameObject.transform.localPosition = pos2;
                Vector3 pos3 = this._button[(int)ButtunType.Expand].cachedGameObject.transform.localPosition;
                pos3.x = 210.0f;
                this._button[(int)ButtunType.Expand].cachedGameObject.transform.localPosition = pos3;
            }
            else
            {
                Vector3 pos = this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition;
                pos.x = -120.0f;
                this._button[(int)ButtunType.Compose].cachedGameObject.transform.localPosition = pos;
                Vector3 pos3 = this._button[(int)ButtunType.Expand].cachedGameObject.transform.localPosition;
                pos3.x = 120.0f;
                this._button[(int)ButtunType.Expand].cachedGameObject.transform.localPosition = pos3;
            }
        }

        this._labelText.text = text;
    }

    /// <summary>
    /// The first tap locks out the other buttons until the next BringIn, so a double tap cannot
    /// report two choices.
    /// </summary>
    private void OnTapCompose()
    {
        if (this._selected)
        {
            return;
        }
        this._selected = true;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        this._callback(ButtunType.Compose);
    }

    private void OnTapAlchemy()
    {
        if (this._selected)
        {
            return;
        }
        this._selected = true;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        this._callback(ButtunType.Alchemy);
    }

    public void OnTapExpand() {
        if (this._selected) {
            return;
        }
        this._selected = true;
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        this._callback(ButtunType.Expand);
    }

    /// <summary>
    /// _selected is reset here, so the same panel can be shown again and accept a new choice.
    /// </summary>
    public void BringIn(Action<ButtunType> callback)
    {
        this._callback = callback;
        this._tweener.ResetForward();
        this._tweener.Play(true);
        this._selected = false;
    }

    public void Dismiss(bool destroy)
    {
        // Touch blocking is released as soon as the panel starts to leave.
        this._touchBlock.SetActive(false);
        this._tweener.Play(false);
        this._destroy = destroy;
    }

    /// <summary>
    /// Teardown runs only when Dismiss(true) has been requested and the tweener is no longer moving
    /// forward, meaning during or after the reverse play. With destroy set to false, the panel
    /// stays in the scene for reuse.
    /// </summary>
    private void TweenEventReceiver()
    {
        if (this._destroy == false)
        {
            return;
        }

        if (this._tweener.direction != AnimationOrTween.Direction.Forward)
        {
            this.gameObject.SetActive(false);
            NGUITools.Destroy(this.gameObject);
        }
    }
}
