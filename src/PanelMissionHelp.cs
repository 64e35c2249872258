/*
 * Shows a help popup. BringIn tweens in a character and a dialog sized to fit the text, and
 * Dismiss plays both tweens backwards. If help is already open, the dialog shrinks, its text is
 * replaced in the dialog tween's end callback, and it grows again. _isPanelIn tracks whether the
 * popup counts as shown, and _infoState marks a pending text swap.
 */
using UnityEngine;


public class PanelMissionHelp : MonoBehaviour
{
  #region Serialize

  public TweenPosition _tweenPilica;
  public TweenScale _tweenDialog;

  public Transform _dialogBase;
  public UILabel _txtDialog;

  #endregion


  #region Define

  enum InfoState
  {
    InfoButton = 0,
    SwitchToText,
    InfoTxt,

    Max,
  }

  #endregion

  #region Private & Protected Valiables

  private string _helpTxt = null;
  private bool _isPanelIn = false;
  readonly float _minDialogX = 300f;
  readonly float _maxDialogX = 780f;

  #endregion

  #region NonPublic

  InfoState _infoState = InfoState.Max;

  void Awake()
  {
    _isPanelIn = false;
    _infoState = InfoState.Max;


    // Both tweens start at their start pose and disabled, and the character stays hidden until the
    // first BringIn.
    _tweenPilica.ResetForward();
    _tweenPilica.enabled = false;

    _tweenDialog.ResetForward();
    _tweenDialog.enabled = false;

    _tweenPilica.cachedGameObject.SetActive(false);
  }

  void Update()
  {

  }

  // ポップアップのイン
  public void BringIn(string txt)
  {
    _helpTxt = txt;

    // Already shown, so only the dialog plays backwards; EndTweenDialog then swaps the text and
    // plays it forward.
    if (_isPanelIn)
    {
      _infoState = InfoState.SwitchToText;

      _tweenDialog.delay = 0f;
      _tweenDialog.Play(false);
    }
    else
    {
      SetHelpText();

      _tweenPilica.cachedGameObject.SetActive(true);

      _tweenPilica.enabled = true;
      _tweenPilica.Play(true);

      _tweenDialog.enabled = true;
      // The dialog starts 0.1 seconds after the character.
      _tweenDialog.delay = 0.1f;
      _tweenDialog.Play(true);

      _isPanelIn = true;
    }
  }

  // ポップアップのアウト
  public void Dismiss()
  {
    if (!_isPanelIn)
    {
      return;
    }

    _isPanelIn = false;
    _tweenPilica.Play(false);
    _tweenDialog.delay = 0f;
    _tweenDialog.Play(false);
  }

  public bool IsHelpIn()
  {
    return _isPanelIn;
  }

  /**
   * @fn    void SetHelpText()
   *
   * @brief ヘルプ情報の表示を開始する
   */
  void SetHelpText()
  {
    // テキスト初期化
    _txtDialog.cachedGameObject.SetActive(true);

    // Turns escaped "\n" sequences into real line breaks before layout.
    string str = _helpTxt.Replace("\\n", "\n");
    _txtDialog.text = str;

    char[] splitter = { '\r', '\n' };
    string[] lines = _txtDialog.processedText.Split(splitter);
    
    // ポップアップのスケールを決める
    Transform trans = _txtDialog.cachedTransform;
    Vector3 scale = _dialogBase.localScale;
    Vector3 txtPos = trans.localPosition;

    // Height is 70 for one line, otherwise line height times (lines − 2) plus 75. For example,
    // line height 24 and 4 lines gives 123.
    if (lines.Length < 2)
    {
      scale.y = 70f;
    }
    else
    {
      scale.y = trans.localScale.y * (lines.Length - 2) + 75f;
    }

    // 横幅の比較
    float maxWidth = 0;
    
    for (int i = 0; i < lines.Length; i++)
    {
      float width = PanelCommonDialog.GetMaxTxtWidth(_txtDialog, lines[i]);
      if( width > maxWidth )
      {
        maxWidth = width;
      }
    }

    // バックグラウンド幅決定
    maxWidth += 70f;

    // Width is the widest line plus 70, clamped to 300–780. For example, a widest line of 150
    // gives 300.
    if (maxWidth < _minDialogX)
    {
      maxWidth = _minDialogX;
    }
    else if ( maxWidth > _maxDialogX)
    {
      maxWidth = _maxDialogX;
    }
    scale.x = maxWidth;

    _dialogBase.localScale = scale;


    // 説明文位置調整
    if (lines.Length > 1)
    {
      txtPos.y = 93f;
    }
    else
    {
      txtPos.y = 82f;
    }
    trans.localPosition = txtPos;

    _infoState = InfoState.InfoTxt;
  }

  // ピリカのトゥイーン終了コールバック
  void EndTweenPilica()
  {
    // Only after a backward run are both tweens disabled and the character hidden.
    if (_tweenPilica.direction != AnimationOrTween.Direction.Forward)
    {
      // 描画を止める
      _tweenPilica.enabled = false;
      _tweenDialog.enabled = false;
      _tweenPilica.cachedGameObject.SetActive(false);
    }
  }

  // ダイアログのトゥイーン終了コールバック
  void EndTweenDialog()
  {
    // After a backward run, it applies a pending text swap and then plays the dialog forward.
    if (_tweenDialog.direction != AnimationOrTween.Direction.Forward)
    {
      if (_infoState == InfoState.SwitchToText)
      {
        // テキストを差し替える
        SetHelpText();
      }

      // パネルを広げる
      _tweenDialog.Play(true);
    }
  }

  #endregion

}
