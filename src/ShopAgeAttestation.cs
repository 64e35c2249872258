/*
 * Runs an age-check dialog flow as a state machine polled by Update. setStart moves from None to
 * Start. Each frame AgeAttestation acts only when _State differs from _preState, so each state's
 * dialog is built once, and dialog callbacks drive the next state. Start explains the rule, Input
 * shows a year and month picker, and Check asks for confirmation. Verify sends the birthday with
 * setBirthday and moves to Wait; the server result sets End or Error. Callers poll isWait, isEnd
 * and isError. reset dismisses any open dialog and returns to None.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopAgeAttestation : MonoBehaviour
{
    public enum AgeAttestationState
    {
        None = 0,
        Start,          // 説明表示
        Input,          // 年齢入力
        Check,          // 入力確認
        Verify,         // 通信前処理
        Wait,           // 通信待ち
        End,            // 登録完了
        Error,          // 登録失敗

        Max
    }

    /// <summary>
    /// The years offered run from 1900 to the server's current year; YEAR_INIT is only used to
    /// choose the default picker index.
    /// </summary>
    private readonly int YEAR_START = 1900;
    private readonly int YEAR_INIT = 1990;
    private readonly int MONTH_START = 1;
    private readonly int MONTH_END = 12;

    private int         _nowYear;                   // 現在年
    /// <summary>
    /// These strings feed the picker and setBirthday; a list index is the offset from the start
    /// value, so index 0 is "1900" and "1".
    /// </summary>
    private List<string> _YearList = new List<string>();    // 調整する年数
    private List<string> _MonthList = new List<string>();    // 調整する月数

    public GameObject   _parent;                                    // 親オブジェクト
    private AgeAttestationState _State = AgeAttestationState.None;          // ステート
    private AgeAttestationState _preState = AgeAttestationState.None;        // 前回ステート

    private int _curYearIdx;
    private int _curMonthIdx;

    private PanelCommonDialog _dialogCommon;
    private PanelAgeAttestation _dialogAge;

    // --------------------------------------------------------------
    // Start & Update

    void Awake()
    {
        _State = AgeAttestationState.None;
        _preState = AgeAttestationState.None;

        // Server time is used, so if the server's year is Y the list holds Y - 1899 entries.
        DateTime nowDate = DataManager.getDateTime(DataManager.getServerTime());

        _nowYear = nowDate.Year;
        for (int i = YEAR_START; i <= _nowYear; i++)
        {
            _YearList.Add(i.ToString());
        }
        for (int i = MONTH_START; i <= MONTH_END; i++)
        {
            _MonthList.Add(i.ToString());
        }
        // Default selection: 1990 - 1900 = 90, which is "1990"; 1 - 1 = 0, which is "1".
        _curYearIdx = YEAR_INIT - YEAR_START;
        _curMonthIdx = MONTH_START - 1;
    }

    void Update()
    {
        AgeAttestation();
    }

    // --------------------------------------------------------------
    // Method

    /*
        初期
        ステート開始
    */
    public void setStart()
    {
        // Nothing appears until Update sees Start differ from _preState.
        _State = AgeAttestationState.Start;
    }



    public bool isWait()
    {
        return (_State == AgeAttestationState.Wait);
    }

    public bool isEnd()
    {
        return (_State == AgeAttestationState.End);
    }

    public bool isError()
    {
        return (_State == AgeAttestationState.Error);
    }


    /// <summary>
    /// Clearing both states makes a later setStart build the Start dialog again.
    /// </summary>
    public void reset()
    {
        if (_dialogCommon != null)
        {
            _dialogCommon.Dismiss(true);
            _dialogCommon = null;
        }
        if (_dialogAge != null)
        {
            _dialogAge.Dismiss(true);
            _dialogAge = null;
        }
        _State = AgeAttestationState.None;
        _preState = AgeAttestationState.None;

    }


    /// <summary>
    /// Sets _preState before building anything; callbacks later change _State, and the next frame
    /// builds that state's dialog.
    /// </summary>
    private void AgeAttestation()
    {
        if (_State == AgeAttestationState.None)
        {
            return;
        }

        // 状態が変わっていなかったら
        if (_State == _preState)
        {
            return;
        }
        _preState = _State;

        GameObject obj = null;
        // Input uses the age picker panel, Verify and Wait create no panel, and every other state
        // uses the common dialog.
        if (_State == AgeAttestationState.Input)
        {
            // パネル初期化
            obj = NGUITools.AddChild( _parent, Resources.Load( "2D/Prefab/Common/Panel_AgeAttestation")  as GameObject);
            _dialogAge = obj.GetComponent<PanelAgeAttestation>();
            // If the component is missing this returns with _preState already updated, so this
            // state is not tried again.
            if (obj == null || _dialogAge == null) return;
        }
        else if (_State != AgeAttestationState.Verify && _State != AgeAttestationState.Wait)
        {
            // パネル初期化
            obj = NGUITools.AddChild( _parent, Resources.Load( "2D/Prefab/Common/Panel_Common")  as GameObject);
            _dialogCommon = obj.GetComponent<PanelCommonDialog>();
            if (obj == null || _dialogCommon == null) return;
        }

        if (obj != null) obj.transform.localPosition = new Vector3(0f, 0f, -40f);

        string characterTxt = string.Empty;
        string textarea = string.Empty;
        switch (_State)
        {
            case AgeAttestationState.Start:
                characterTxt += "年齢認証\n";
                textarea += "有料アイテムを購入するには年齢認証が必要です。\n";
                textarea += "1ヶ月あたりの限度額は" + NGUIFontColorTag.red + "13歳未満[-]が" + NGUIFontColorTag.red + "5,000円[-]。\n";
                textarea += NGUIFontColorTag.red + "20歳未満[-]が" + NGUIFontColorTag.red + "20,000円[-]です。\n";
                textarea += "\n";
                textarea += "未成年の方は保護者の同意を得てください。\n";
                textarea += "この登録は一度のみで次回以降は不要です。\n";
                textarea += "また、登録情報は年齢認証以外には使用しません。";
                break;
            case AgeAttestationState.Input:
                characterTxt += "年齢認証\n";
                textarea += NGUIFontColorTag.red + "生年月を入力してください。[-]\n";
                textarea += "\n";
                break;
            case AgeAttestationState.Check:
                characterTxt += "年齢認証確認\n";
                // Shows the picked year and month strings taken from the stored indices.
                textarea += NGUIFontColorTag.red + _YearList[_curYearIdx] + "[-]年 " + NGUIFontColorTag.red + _MonthList[_curMonthIdx] + "[-]月\n";
                textarea += "で、よろしいですか？";
                break;
            case AgeAttestationState.End:
                characterTxt += "年齢認証完了\n";
                textarea += "ありがとうございます。\n";
                textarea += "年齢認証を完了しました。\n";
                textarea += "引き続きゲームをお楽しみ\n";
                textarea += "ください。";
                break;
        }

        if (_State == AgeAttestationState.Check)
        {
            // Yes moves to Verify; No returns to Input, which builds a new picker at the previous
            // choices.
            _dialogCommon.SetCommonDialog((sel) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)   return;

                _dialogCommon.Dismiss(true);
                _dialogCommon = null;
                if (sel)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_FIX");
                    _State = AgeAttestationState.Verify;
                }
                else
                {
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                    // The state check means the callback does nothing if the state has changed
                    // since the dialog opened, for example by reset.
                    if (_State == AgeAttestationState.Check)
                    {
                        _State = AgeAttestationState.Input;
                    }
                }

            }, PanelCommonDialog.TitleType.CommonBase, characterTxt, textarea, true, true);
            _dialogCommon.SetOKButtonTxt("はい");
            _dialogCommon.SetCancelButtonTxt("いいえ");
        }
        else if (_State == AgeAttestationState.Input)
        {
            _dialogAge.SetCommonDrumDialog((sel) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)   return;

                // The indices are read before Dismiss and kept even on cancel, so the next picker
                // opens at the last choice.
                _curYearIdx = _dialogAge.getSelectButtonTxt(PanelAgeAttestation.SelectIndex.First);
                _curMonthIdx = _dialogAge.getSelectButtonTxt(PanelAgeAttestation.SelectIndex.Second);
                _dialogAge.Dismiss(true);
                _dialogAge = null;
                if (sel)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_FIX");
                    if (_State == AgeAttestationState.Input)
                    {
                        _State = AgeAttestationState.Check;
                    }
                }
                else
                {
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                    if (_State == AgeAttestationState.Input)
                    {
                        _State = AgeAttestationState.Start;
                    }
                }
            }, PanelAgeAttestation.TitleType.CommonBase, characterTxt, textarea, true, false, true, true, _YearList, _MonthList, _curYearIdx, _curMonthIdx);
            _dialogAge.SetOKButtonTxt("ＯＫ");
        }
        else if (_State == AgeAttestationState.Verify)
        {
            // Wait is set before the request, so next frame's Wait branch does nothing and isWait
            // reports true until the callback runs.
            _State = AgeAttestationState.Wait;

            SequenceManager.ShowProgressIcon(true);
            // The callback sets End or Error; End differs from Wait, so the next frame shows the
            // completion dialog.
            DataManager.accessor.setBirthday((res) =>
            {
                SequenceManager.ShowProgressIcon(false);
                if (res == DP_RESULT.OK)
                {
                    _State = AgeAttestationState.End;
                }
                else
                {
                    _State = AgeAttestationState.Error;
                }

            }, _YearList[_curYearIdx], _MonthList[_curMonthIdx]);
        }
        else if (_State == AgeAttestationState.Wait)
        {
        }
        else
        {
            // Pressing OK on Start moves to Input; on End nothing changes, so isEnd stays true for
            // the caller.
            _dialogCommon.SetCommonDialog((sel) =>
            {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null)   return;

                _dialogCommon.Dismiss(true);
                _dialogCommon = null;
                if (sel)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_FIX");
                    if (_State == AgeAttestationState.Start)
                    {
                        _State = AgeAttestationState.Input;
                    }
                    else if (_State == AgeAttestationState.Input)
                    {
                        _State = AgeAttestationState.Check;
                    }
                    else if (_State == AgeAttestationState.Check)
                    {
                        _State = AgeAttestationState.End;
                    }
                    else if (_State == AgeAttestationState.End)
                    {
                        // 何もない
                    }
                }
            }, PanelCommonDialog.TitleType.CommonBase, characterTxt, textarea, true, false);
            _dialogCommon.SetOKButtonTxt("ＯＫ");
        }
    }
}
