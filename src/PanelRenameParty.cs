/*
 * A dialog for renaming a party. It loads the stored name into a text input, checks the edit, and
 * saves it through PartyManager. _tmpText keeps the name as it was when the dialog opened; it is
 * used to detect changes and to restore the input. BringIn stores the close callback and plays the
 * tween forward. Every close path goes through OnTapOK, which fires the callback only while the
 * dialog is open. Dismiss then plays the tween backwards, and when it ends, TweenEventReceiver
 * destroys the object if asked to.
 */
using System;
using System.Text;
using UnityEngine;

public class PanelRenameParty : MonoBehaviour
{
    public TweenScale _tweener;
    public GameObject _touchBlock;
    public GameObject _nullCommonDialog;

    /// <summary>
    /// Set by BringIn. OnTapOK calls it without a null check, so BringIn must run before any rename
    /// or cancel action.
    /// </summary>
    private System.Action<bool> _callback;
    private bool _destroy;

    public UILabel _title;
    public UIInput _input;
    /// <summary>
    /// The name as loaded, compared with the input to detect an edit and used to refill an empty
    /// submission.
    /// </summary>
    private string _tmpText;
    private PartyManager.PartyType _partyType;
    private int _partyIndex;

    void Awake()
    {
        _callback = null;
        _destroy = false;
    }

    /// <summary>
    /// The hardware back key acts as cancel, but only after BringIn and while the open tween is
    /// playing forward.
    /// </summary>
    void Update()
    {
        if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
        {
            if(_callback != null)
            {
                if (_tweener.direction == AnimationOrTween.Direction.Forward)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                    OnTapOK();
                }
            }
        }
    }

    public void Initialize(PartyManager.PartyType partyType, int partyIndex)
    {
        _partyType  = partyType;
        _partyIndex = partyIndex;
        _input.text = PartyManager.GetPartyName(_partyType, _partyIndex);
        _tmpText    = _input.text;

        // A Conquest party gets a prompt that asks for a unit name; every other type is asked for
        // a party name.
        if(_partyType == PartyManager.PartyType.Conquest)
        {
            _title.text = "部隊名を入力してください";
        }
        else
        {
            _title.text = "パーティ名を入力してください";
        }
    }

    private void SetErrorDialog( bool isInvalidName )
    {
        // The dialog is created as a child of _nullCommonDialog from a Resources prefab.
        GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
        obj.name = "Panel_Common";
        PanelCommonDialog _commonDialog = obj.GetComponent<PanelCommonDialog>();

        string strError;
        if (isInvalidName)
        {
            strError = "入力された名前は、使用できません。\n※名前は最大６文字です。";
        }
        else
        {
            strError = "エラーが発生しました。\nもう一度設定してください。";
        }

        // On OK, the dialog closes. If the input is still invalid, the stored name is restored
        // into the input and into _tmpText.
        _commonDialog.SetCommonDialog((_flg) => 
        {
            DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
            // A destroyed Unity object compares equal to null, so this stops the handler if the
            // panel was destroyed while the dialog was open.
            if (this == null) return;

            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            _commonDialog.Dismiss(true);
            _commonDialog = null;

            if (!isValid(_input.text))
            {
                _input.text = PartyManager.GetPartyName(_partyType, _partyIndex);
                _tmpText = _input.text;
            }
        }
        , PanelCommonDialog.TitleType.None, string.Empty, strError, true, false);
        _commonDialog.SetOKButtonTxt("OK");
    }

    /// <summary>
    /// Spaces, both half-width and full-width, are removed only for the emptiness test. The length
    /// limit counts the raw string. For example, "   " is rejected because nothing is left, and a
    /// seven-character name is rejected even if it contains spaces.
    /// </summary>
    private bool isValid( string str )
    {
        string chk = str.Replace(" ", string.Empty);
        chk = chk.Replace("　", string.Empty);

        return (chk.Length > 0) && (str.Length <= 6);
    }

    public void RenameParty()
    {
        // An unchanged name skips validation and saving and just closes the dialog.
        if (_tmpText != _input.text)
        {
            if (!isValid(_input.text))
            {
                SetErrorDialog(true);
                return;
            }

            PartyManager.SetPartyName(_partyType, _partyIndex, _input.text);
        }

        SoundManager.GetSePlayer().PlaySE("SE_FIX");
        OnTapOK();
    }

    public void CancelRename()
    {
        SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        OnTapOK();
    }

    /// <summary>
    /// ResetForward rewinds the tween, so every open starts from the beginning.
    /// </summary>
    public void BringIn(System.Action<bool> callback)
    {
        _callback = callback;
        _tweener.ResetForward();
        _tweener.Play(true);
        _input.enabled = true;
    }

    public void Dismiss(bool destroy)
    {
        _touchBlock.SetActive(false);
        _tweener.Play(false);
        _input.enabled = false;
        // Read later by TweenEventReceiver to decide whether to destroy the object once the close
        // tween ends.
        _destroy = destroy;
    }

    /// <summary>
    /// Closing is ignored while the tween runs in reverse, so repeated taps during the close do not
    /// fire the callback again. The callback always receives true.
    /// </summary>
    private void OnTapOK()
    {
        if (_tweener.direction == AnimationOrTween.Direction.Forward)
        {
            _callback(true);
        }
    }

    private void TweenEventReceiver()
    {
        if (!_destroy) return;

        // Destroys the object only after a reverse tween ends, and only when Dismiss was called
        // with destroy set to true.
        if(_tweener.direction != AnimationOrTween.Direction.Forward)
        {
            gameObject.SetActive(false);
            NGUITools.Destroy(gameObject);
        }
    }

    /// <summary>
    /// An empty submission puts back the name the dialog opened with instead of leaving the field
    /// blank.
    /// </summary>
    private void OnSubmit(string inputTxt)
    {
        if(string.IsNullOrEmpty(inputTxt))
        {
            _input.text = _tmpText;
        }
        else
        {
            _input.text = inputTxt;
        }
    }

    private static string ToBase64(string s)
    {
        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
    }

    private static string FromBase64(string s)
    {
        return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(s));
    }
}
