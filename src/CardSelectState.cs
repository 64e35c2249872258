/*
 * Drives the overlay on a card that shows whether it can be picked and why not. `SetState` hides
 * the overlay for `None` and `Max`. For other states it picks a blue or red base sprite and either
 * a caption sprite or caption text, then puts a message on the button label (with its info base
 * shown) or on the plain info label. An empty message falls back to a default text indexed by the
 * enum value. `_curState` records the last state for `GetSelectState`, and `IsDisplayButtonObject`
 * reports whether the button form is showing.
 */
using UnityEngine;

public class CardSelectState : MonoBehaviour {

    /// <summary>
    /// Each value's integer is an index into `_stateInfoTxt`, so the order must match that array.
    /// </summary>
    public enum SelectState
    {
        Selecting = 0,
        InvalidCard,
        SameCharacter,
        CostOver,
        NeedEncount,
        DifferentWeapon,
        IsSupporter,
        InOtherParty,           //  拠点外の拠点メンバー
        InOtherPartySupporter,  //  拠点外のサポーター
        InExpeditionrParty,     //  出撃中メンバー（クエスト編成・探索）
        InSearcher,             //  探索メンバー（拠点メンバー編成・クエスト編成）
        InSearcherSupporter,    //  探索サポーター（拠点メンバー編成）
        NowSearching,           //  探索中
        None,
        Max,
    };

    /// <summary>
    /// Fifteen entries, one per enum value in declaration order; an empty entry means the state has
    /// no default message.
    /// </summary>
    private static readonly string[] _stateInfoTxt = {
                                                     "はずす",
                                                     "このアルカナは選択できません",
                                                     "同じキャラは\n登録できません",
                                                     "コストオーバーです",
                                                     "出会いクエスト\nをクリアして\n仲間にしよう！",
                                                     "この武器には\n進化できません",
                                                     "",
                                                     "",
                                                     "",
                                                     "",
                                                     "",
                                                     "",
                                                     "",
                                                     "",
                                                     "",
                                                 };

	public GameObject _nullPanel;
	public UISprite _stateBase;
	public UISprite _stateTxt;
    public UILabel _stateTxtLabel;
	public UILabel _stateInfo;
    public GameObject _infoBase;
    public UILabel _buttonLabel;

    private SelectState _curState;
	
	/// <summary>
	/// Hides the overlay, the info base and the button label, so nothing shows until `SetState` is
	/// called.
	/// </summary>
	private void Awake() {
        this._curState = SelectState.None;

		this._nullPanel.SetActive(false);
        this._infoBase.SetActive(false);
        this._buttonLabel.cachedGameObject.SetActive(false);
	}
	

	/// <summary>
	/// `msg` must not be null because its `Length` is read.
	/// </summary>
	public void SetState(SelectState state, string msg, bool setMsgBase) {
		// Only the panel is hidden here; the sprites and labels keep their last content.
		if (state == SelectState.Max || state == SelectState.None) {
            this._curState = state;
			this._nullPanel.SetActive(false);

			return;
		}

		this._nullPanel.SetActive(true);

        // Skips the redraw when the same message already shows in the same form. The test uses
        // `msg` as passed, not the default, so repeating `CostOver` with an empty `msg` still
        // redraws.
        if (this._curState == state)
        {
            if ((setMsgBase == true && this._buttonLabel.text == msg && this._infoBase.activeSelf == true) ||
                (setMsgBase == false && this._stateInfo.text == msg && this._infoBase.activeSelf == false))
            {
                return;
            }
        }

        this._curState = state;

        // Resets the caption to sprite mode; text-based branches below then disable the sprite and
        // fill the label.
        this._stateTxt.enabled = true;
        this._stateTxtLabel.text = string.Empty;

        // `Selecting` and `IsSupporter` get a blue base with a caption sprite, and the party,
        // searcher and searching states get blue with caption text. `InvalidCard`,
        // `SameCharacter`, `CostOver`, `NeedEncount` and `DifferentWeapon` fall to the red branch.
        if (state == SelectState.Selecting)
        {
			this._stateBase.spriteName = "main_gui_box_04_blue";
			this._stateTxt.spriteName = "main_gui_logo_selecet";
        }
        else if(state == SelectState.IsSupporter)
        {
            this._stateBase.spriteName = "main_gui_box_04_blue";
            this._stateTxt.spriteName = "main_gui_logo_kizuna_01";
        }
        else if(state == SelectState.InOtherParty)
        {
            this._stateBase.spriteName = "main_gui_box_04_blue";
            this._stateTxt.enabled = false;
            this._stateTxtLabel.text = "別の拠点に\n出撃中です";
        }
        else if (state == SelectState.InOtherPartySupporter)
        {
            this._stateBase.spriteName = "main_gui_box_04_blue";
            this._stateTxt.enabled = false;
            this._stateTxtLabel.text = "別の拠点に\n出撃中です";
        }
        else if(state == SelectState.InSearcher)
        {
            this._stateBase.spriteName = "main_gui_box_04_blue";
            this._stateTxt.enabled = false;
            this._stateTxtLabel.text = "パーティ\nメンバーです";
        }
        else if (state == SelectState.InSearcherSupporter)
        {
            this._stateBase.spriteName = "main_gui_box_04_blue";
            this._stateTxt.enabled = false;
            this._stateTxtLabel.text = "絆アビリティに\nセット中です";
        }
        else if (state == SelectState.InExpeditionrParty)
        {
            this._stateBase.spriteName = "main_gui_box_04_blue";
            this._stateTxt.enabled = false;
            this._stateTxtLabel.text = "出撃中メンバーが\n含まれています";
        }
        else if (state == SelectState.NowSearching)
        {
            this._stateBase.spriteName = "main_gui_box_04_blue";
            this._stateTxt.enabled = false;
            this._stateTxtLabel.text = "探索に\n派遣中です";
        }
        else {
			this._stateBase.spriteName = "main_gui_box_04_red";
			this._stateTxt.spriteName = "main_gui_logo_selecet_no";
        }
		
        // Runs on every path, including branches that disabled this sprite.
        this._stateTxt.MakePixelPerfect();

		// Example: `CostOver` with an empty `msg` takes entry 3.
		string _stateInfoMsg = (msg.Length > 0) ? msg : _stateInfoTxt[(int)state];
        // If `setMsgBase` is true but the resolved message is empty, the plain info label is used
        // instead.
        if (setMsgBase == true && _stateInfoMsg.Length > 0)
        {
            this._stateInfo.cachedGameObject.SetActive(false);
            this._buttonLabel.cachedGameObject.SetActive(true);
            this._buttonLabel.text = _stateInfoMsg;
            this._infoBase.SetActive(true);
        }
        else
        {
            this._stateInfo.cachedGameObject.SetActive(true);
            this._buttonLabel.cachedGameObject.SetActive(false);
            this._stateInfo.text = _stateInfoMsg;
            this._infoBase.SetActive(false);
        }


	}

    public SelectState GetSelectState()
    {
        return this._curState;
    }
	
    public void HideInfoText(bool hide)
    {
        // Toggles only the info label; a later `SetState` that takes the plain-label path turns it
        // back on.
        this._stateInfo.cachedGameObject.SetActive(!hide);
    }

    public void HideCaptionText(bool hide)
    {
        this._stateTxtLabel.cachedGameObject.SetActive(!hide);
    }

    public bool IsDisplayButtonObject()
    {
        // True only when the last visible `SetState` showed its message on the button label.
        if (this._nullPanel.activeSelf == true && this._infoBase.activeSelf == true)
        {
            return true;
        }

        return false;
    }
}
