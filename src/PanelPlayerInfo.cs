/*
 * Shows the player's currencies, owned-card count and remaining experience, and lets the player
 * edit a short profile comment that is sent to the server. Awake hides the panel and seeds the
 * input field from the stored comment. BringIn re-reads DataManager.user.player each time the
 * panel is shown. OnSubmitMessage converts submitted text with ToZenkaku and enables the change
 * button only while the text differs from the stored comment. ReqMessageChange validates the text
 * and calls updateComment; the reply either updates the stored comment and shows a confirmation,
 * or reverts the field and shows an error dialog.
 */
using UnityEngine;

public class PanelPlayerInfo : MonoBehaviour
{
	public GameObject _nullPanel;
	/// <summary>
	/// Indexed by ValType, so it needs at least ValType.Max (5) entries; BringIn writes and scales
	/// every one of them.
	/// </summary>
	public UILabel[] _itemNum;
	public UILabel _ownCardNum;
	public UILabel _infoRankUp;
	public UILabel _restExpVal;

    public UIInput _inputMessage;
    /// <summary>
    /// Holds the last non-empty submitted text, so an empty submit restores it instead of clearing
    /// the field.
    /// </summary>
    private string _tmpMessage;
    public UIButton _btnChangeMessage;
    public GameObject _nullCommonDialog;

    private readonly int MESSAGE_MAX = 10;

    /// <summary>
    /// Local position while shown; Dismiss moves the panel back to zero.
    /// </summary>
    private readonly Vector3 _activePos = new Vector3(0.0f, 0, -1.0f);
	private Transform _myTrans;

	/// <summary>
	/// Texts longer than this many characters get narrowed in BringIn.
	/// </summary>
	private readonly int _maxValTxtNum = 10;
	private readonly float _defValFontSize = 38.0f;

	/// <summary>
	/// The member order must match the label slots in _itemNum, and Max is their count.
	/// </summary>
	enum ValType
	{
		Stone,
		Gold,
		ArcanaCoin,
		Ring,
		Continuous,
		Max,
	}

	enum PanelTweenState
	{
		In,
		Stay,
		Out,
		Max
	}

	void Awake()
	{
		_nullPanel.SetActive(false);
		_myTrans = transform;

        // Seeds both the field and _tmpMessage from the stored comment, so an empty first submit
        // falls back to it.
        _inputMessage.text = DataManager.user.player.comment;
        _tmpMessage = _inputMessage.text;
    }

    void Start()
    {
        // The button starts disabled and is enabled only by OnSubmitMessage once the text differs
        // from the stored comment.
        _btnChangeMessage.isEnabled = false;
    }

    void Update()
	{

	}

	/// <summary>
	/// パネルを表示する
	/// </summary>
	public void BringIn()
	{
		_myTrans.localPosition = _activePos;
		_nullPanel.SetActive(true);

        int stone = DataManager.user.player.soulStone;
        int gold = DataManager.user.player.GetItemNum(ItemCode.COIN_01);
        int arcCoin = DataManager.user.player.GetItemNum(ItemCode.COIN_02);
        int ring = DataManager.user.player.GetItemNum(ItemCode.RING_01);

        int cont = DataManager.session.GetContinuousTotal();

        // The "#,0" format adds group separators and always prints at least one digit. For
        // example, 1234567 becomes "1,234,567" in cultures that group with commas.
        _itemNum[(int)ValType.Stone].text = stone.ToString("#,0");
		_itemNum[(int)ValType.Gold].text = gold.ToString("#,0");
		_itemNum[(int)ValType.ArcanaCoin].text = arcCoin.ToString("#,0");
		_itemNum[(int)ValType.Ring].text = ring.ToString("#,0");
        _itemNum[(int)ValType.Continuous].text = cont.ToString("#,0");

        {
            Vector3 newScale;
            for (int i = 0; i < (int)ValType.Max; ++i)
            {
                newScale = _itemNum[i].cachedTransform.localScale;
                // Squeezes long values horizontally by setting x scale to 38 × 10 / length; y and
                // z are untouched. For example, an 11-character text gives 380 / 11 ≈ 34.5.
                if (_itemNum[i].text.Length > _maxValTxtNum)
                {
                    newScale.x = _defValFontSize * _maxValTxtNum / (float)_itemNum[i].text.Length;
                }
                else
                {
                    newScale.x = _defValFontSize;
                }
                _itemNum[i].cachedTransform.localScale = newScale;
            }
        }

        int valOwned = DataManager.user.player.card.Length;
        int valOwnMax = DataManager.user.player.cardMax;
        _ownCardNum.text = valOwned + "/" + valOwnMax;

        // A negative next_exp shows "---"; otherwise the label shows next_exp minus disp_exp.
        if (DataManager.user.player.next_exp < 0)
        {
            _restExpVal.text = "---";
        }
        else
        {
            int valExp = DataManager.user.player.next_exp - DataManager.user.player.disp_exp;
            _restExpVal.text = valExp.ToString();
        }
	}

	/// <summary>
	/// パネルを非表示にする
	/// </summary>
	public void Dismiss()
	{
		_myTrans.localPosition = Vector3.zero;
		_nullPanel.SetActive(false);
	}

	void TweenEventReceiver()
	{

	}

    /// <summary>
    /// Valid when the text is not blank after removing half-width and full-width spaces, and the
    /// original text including spaces is at most 10 characters long. Two full-width spaces fail as
    /// blank; 11 characters fail as too long.
    /// </summary>
    private bool isValidMessage(string str)
    {
        string checkStr = str.Replace(" ", string.Empty);
        checkStr = checkStr.Replace("　", string.Empty);
        return checkStr.Length > 0 && !(str.Length > MESSAGE_MAX);
    }

    private void SetCommonDialog(string msg)
    {
        // A new dialog is instantiated from the prefab under _nullCommonDialog on every call; the
        // OK callback dismisses it.
        GameObject dlg = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        dlg.name = "Panel_Common";
        var panel = dlg.GetComponent<PanelCommonDialog>();
        panel.SetCommonDialog((ret) =>
        {
            // Unity's == null is also true for a destroyed component, so the callback stops if
            // this panel was destroyed while the dialog was open.
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            panel.Dismiss(true);
            panel = null;
        }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
        panel.SetOKButtonTxt("OK");
    }

    private void SetErrorDialog(bool isInvalid)
    {
        GameObject dlg = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        dlg.name = "Panel_Common";
        var panel = dlg.GetComponent<PanelCommonDialog>();

        string msg;
        // true selects the invalid-text message, and false selects the generic retry message.
        if (isInvalid)
        {
            msg = "入力された文字列は、使用できません。\n※コメントは最大１０文字です。絵文字や\n特殊な文字は、使用できません。";
        }
        else
        {
            msg = "エラーが発生しました。\nもう一度設定してください。";
        }
        panel.SetCommonDialog((ret) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            panel.Dismiss(true);
            panel = null;
            // After the dialog closes, text that is still invalid is replaced by the stored
            // comment, and the button is disabled either way.
            if (!isValidMessage(_inputMessage.text))
            {
                 _inputMessage.text = DataManager.user.player.comment;
            }
            _btnChangeMessage.isEnabled = false;
        }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
        panel.SetOKButtonTxt("OK");
    }

    public void ReqMessageChange()
    {
        if (_inputMessage.text == null) return;

        // Converting first means the comparison with the stored comment, and the text that is
        // sent, both use the converted form.
        _inputMessage.text = _inputMessage.text.ToZenkaku();
        // An unchanged comment returns early, without a sound and without a request.
        if (DataManager.user.player.comment == _inputMessage.text) return;

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        // Disabled before any check, so the same text cannot be sent twice while a request or
        // dialog is pending.
        _btnChangeMessage.isEnabled = false;

        if ( !isValidMessage( _inputMessage.text) )
        {
            SetErrorDialog(true);
            return;
        }

        // The progress icon stays up until the updateComment callback runs.
        SequenceManager.ShowProgressIcon(true);

        DataManager.accessor.updateComment((result) =>
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            if (this == null) return;
            SequenceManager.ShowProgressIcon(false);
            if (result == DP_RESULT.OK)
            {
                // The stored comment changes only on OK. On any other result the field reverts,
                // and only ERR_USER_INVALID_COMMENT selects the invalid-text message.
                DataManager.user.player.comment = _inputMessage.text;
                string msg = "コメントを『" + _inputMessage.text + "』に変更しました！";
                SetCommonDialog(msg);
                _btnChangeMessage.isEnabled = false;
            }
            else
            {
                _inputMessage.text = DataManager.user.player.comment;
                SetErrorDialog(result == DP_RESULT.ERR_USER_INVALID_COMMENT);
            }
        }, _inputMessage.text);
    }

    private void OnSubmitMessage(string inputTxt)
    {
        Debug.Log("OnSubmitMessage:" + inputTxt);

        // An empty or null submit restores the last good text rather than leaving the field empty.
        if (string.IsNullOrEmpty(inputTxt))
        {
            _inputMessage.text = _tmpMessage;
        }
        else
        {
            inputTxt = inputTxt.ToZenkaku();
            _inputMessage.text = inputTxt;
            _tmpMessage = inputTxt;
        }

        // Keeps the button enabled exactly when the field text differs from the stored comment.
        if (_btnChangeMessage.isEnabled)
        {
            if (DataManager.user.player.comment == _inputMessage.text)
            {
                _btnChangeMessage.isEnabled = false;
            }
        }
        else
        {
            if (DataManager.user.player.comment != _inputMessage.text)
            {
                _btnChangeMessage.isEnabled = true;
            }
        }

    }
}
