/*
 * Shows one reusable modal dialog with a title, a message and up to two buttons, in three layouts:
 * a window sized to its content, a fixed-size window with scrolling text, or a window with an
 * image banner. A SetCommonDialog overload stores how to report the result (a SendMessage target
 * and method name, or a bool callback), then a Create method lays out the items and plays the
 * panel tween forward. OK and Cancel report once per opening. Dismiss plays the tween backward,
 * and TweenEventReceiver finishes either direction. Update maps the Android back key onto Cancel
 * or OK.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class PanelCommonDialog : MonoBehaviour
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
        Max
    }

    public enum TitleType
    {
        Texture,
        CommonBase,
        TextOnly,
        SimpleTexture,
        None,
        Max
    }

    public enum BannerPosition
    {
        Top,
        Bottom,
        None,
        Max
    }

    /// <summary>
    /// Describes an optional image banner: _path and _fileName are passed to the banner's
    /// Initialize, _text goes with them, _size.y reserves vertical space, _size.x may widen the
    /// window, and _pos picks the slot above or below the message.
    /// </summary>
    public struct BannerItem
    {
        public string _path;

        public string _fileName;

        public Vector2 _size;

        public BannerPosition _pos;

        public string _text;
    }

    public GameObject _nullPanel;

    public Transform _transBase;

    public Transform _nullItems;

    public UISprite _fadeBG;

    public Collider _touchBlock;

    public Transform _nullButtons;

    public UIButton _buttonOK;

    public UIButton _buttonCancel;

    public UILabel _txtButtonOK;

    public UILabel _txtButtonCancel;

    public UITexture _titleTex;

    public UISprite _titleSprite;

    public UILabel _titleLabel;

    public Transform _nullTitleBase;

    /// <summary>
    /// Pieces of the title plate. Index 0 is stretched to the plate width, and indexes 1 and 2 are
    /// moved to its left and right edges, so the array needs at least three entries for
    /// TitleType.CommonBase.
    /// </summary>
    public Transform[] _titleBaseItems;

    public UILabel _txtMessage;

    public Transform _nullScrollTxtBox;

    public UIPanel _scrollPanel;

    public Transform _txtBase;

    public UILabel _txtScrollMessage;

    public Transform _nullScrollBar;

    public Transform _scrollBarBase;

    public static Vector2 _defaultWindowSize = new Vector2(700f, 550f);

    private UITweener _panelTweener;

    private GameObject _target;

    /// <summary>
    /// Method name that OK and Cancel invoke on _target through SendMessage. It is empty when a
    /// callback is used instead.
    /// </summary>
    private string _function;

    private System.Action<bool> _callback;

    private SimpleTexBanner _texBanner;

    /// <summary>
    /// Text shown on the OK button, and also the argument that OK sends through SendMessage, so a
    /// receiver can tell the two buttons apart by this string.
    /// </summary>
    private string _okButtonTxt;

    private string _cancelButtonTxt;

    /// <summary>
    /// When true, the Android back key presses Cancel whenever the Cancel button is shown. When
    /// false, the back key falls through to OK.
    /// </summary>
    private bool _androidBackCancel;

    /// <summary>
    /// Read when a backward tween ends: true destroys the whole dialog object, false only hides it
    /// and resets the button texts.
    /// </summary>
    private bool _destroyOnDismiss;

    /// <summary>
    /// Set by the first OK or Cancel so that a second press, or a back key in the same frame,
    /// reports nothing. Each Create method clears it again.
    /// </summary>
    private bool _decided;

    /// <summary>
    /// True from the moment a tween is started until TweenEventReceiver runs. Update ignores the
    /// back key while it is set.
    /// </summary>
    private bool _isPlayingTween;

    /// <summary>
    /// Sets the default state and then calls Dismiss, so the dialog starts by tweening toward its
    /// closed state with both buttons disabled. _panelTweener must be fetched before Dismiss,
    /// because Dismiss plays it.
    /// </summary>
    private void Awake()
    {
        _destroyOnDismiss = false;
        _decided = false;
        _panelTweener = _nullPanel.GetComponent<UITweener>();
        _texBanner = null;
        _okButtonTxt = "OK";
        _cancelButtonTxt = "CANCEL";
        _androidBackCancel = true;
        _isPlayingTween = false;
        Dismiss();
    }

    private void Start()
    {
    }

    private void Update()
    {
        // The back key is handled only while the panel is active, no tween is running and the
        // sequence manager is not blocking input.
        if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _nullPanel.activeSelf && !_isPlayingTween)
        {
            // If Cancel is shown and mapped to back but is disabled, nothing happens. The OK
            // branch is reached only when Cancel is hidden or back is not mapped to it.
            if (_buttonCancel.cachedGameObject.activeSelf && _androidBackCancel)
            {
                if (_buttonCancel.isEnabled)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                    Cancel();
                }
            }
            else if (_buttonOK.cachedGameObject.activeSelf && _buttonOK.isEnabled)
            {
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                OK();
            }
        }
    }

    public void EnableFadeBG(bool enable)
    {
        _fadeBG.enabled = enable;
    }

    /// <summary>
    /// Passing true resets the tweener and enables it. Passing false puts the panel at its full
    /// scale of one and disables the tweener, so later Play calls on a disabled tweener leave the
    /// panel at full size.
    /// </summary>
    public void EnableTweener(bool flag)
    {
        if (flag)
        {
            _panelTweener.Reset();
        }
        else
        {
            Vector3 localScale = _nullPanel.transform.localScale;
            localScale = Vector3.one;
            _nullPanel.transform.localScale = localScale;
        }
        _panelTweener.enabled = flag;
    }

    /// <summary>
    /// Message-style overload: clears the callback so that only SendMessage reports the result, and
    /// centers the text.
    /// </summary>
    public void SetCommonDialog(GameObject targetObj, string function, TitleType titleType, string title, string message, bool okButton, bool cancelButton)
    {
        TextAlignment alignment = TextAlignment.Center;
        _target = targetObj;
        _function = function;
        _callback = null;
        CreateMsgWindow(titleType, title, message, okButton, cancelButton, alignment);
    }

    /// <summary>
    /// Callback-style overload: clears the target and method name so that only the callback reports
    /// the result.
    /// </summary>
    public void SetCommonDialog(System.Action<bool> callback, TitleType titleType, string title, string message, bool okButton, bool cancelButton)
    {
        TextAlignment alignment = TextAlignment.Center;
        _target = null;
        _function = string.Empty;
        _callback = callback;
        CreateMsgWindow(titleType, title, message, okButton, cancelButton, alignment);
    }

    public void SetCommonDialog(System.Action<bool> callback, TitleType titleType, string title, string message, bool okButton, bool cancelButton, TextAlignment alignment)
    {
        _target = null;
        _function = string.Empty;
        _callback = callback;
        CreateMsgWindow(titleType, title, message, okButton, cancelButton, alignment);
    }

    /// <summary>
    /// Like SetCommonDialog, but the window keeps the size given in windowSize and long text
    /// scrolls inside it.
    /// </summary>
    public void SetCommonDialogWithScrollText(GameObject targetObj, string function, TitleType titleType, string title, string message, Vector2 windowSize, bool okButton, bool cancelButton)
    {
        TextAlignment alignment = TextAlignment.Center;
        _target = targetObj;
        _function = function;
        _callback = null;
        CreateScrolledMsgWindow(titleType, title, message, windowSize, okButton, cancelButton, alignment);
    }

    public void SetCommonDialogWithScrollText(System.Action<bool> callback, TitleType titleType, string title, string message, Vector2 windowSize, bool okButton, bool cancelButton)
    {
        TextAlignment alignment = TextAlignment.Center;
        _target = null;
        _function = string.Empty;
        _callback = callback;
        CreateScrolledMsgWindow(titleType, title, message, windowSize, okButton, cancelButton, alignment);
    }

    /// <summary>
    /// Text is always centered in the banner layout, so these overloads take no alignment.
    /// </summary>
    public void SetCommonDialogWithBanner(GameObject targetObj, string function, TitleType titleType, string title, string message, BannerItem bannerItem, bool okButton, bool cancelButton)
    {
        _target = targetObj;
        _function = function;
        _callback = null;
        CreateBannerMsgWindow(titleType, title, message, bannerItem, okButton, cancelButton);
    }

    public void SetCommonDialogWithBanner(System.Action<bool> callback, TitleType titleType, string title, string message, BannerItem bannerItem, bool okButton, bool cancelButton)
    {
        _target = null;
        _function = string.Empty;
        _callback = callback;
        CreateBannerMsgWindow(titleType, title, message, bannerItem, okButton, cancelButton);
    }

    /// <summary>
    /// Also updates the label at once, so it can be called before or after a Create method.
    /// TweenEventReceiver puts back the default text after a non-destroying close.
    /// </summary>
    public void SetOKButtonTxt(string txt)
    {
        _okButtonTxt = txt;
        _txtButtonOK.text = _okButtonTxt;
    }

    public void SetCancelButtonTxt(string txt)
    {
        SetCancelButtonTxt(txt, true);
    }

    /// <summary>
    /// androidBack decides whether the back key triggers Cancel while the Cancel button is visible.
    /// </summary>
    public void SetCancelButtonTxt(string txt, bool androidBack)
    {
        _cancelButtonTxt = txt;
        _txtButtonCancel.text = _cancelButtonTxt;
        _androidBackCancel = androidBack;
    }

    public void Dismiss()
    {
        Dismiss(false);
    }

    /// <summary>
    /// Disables both buttons before the tween so that nothing can be pressed during the close
    /// animation. The actual hiding, cleanup and optional destroy happen in TweenEventReceiver when
    /// the backward tween ends.
    /// </summary>
    public void Dismiss(bool destroy)
    {
        _buttonOK.isEnabled = false;
        _buttonCancel.isEnabled = false;
        _fadeBG.enabled = false;
        _panelTweener.Play(false);
        _destroyOnDismiss = destroy;
        _isPlayingTween = true;
    }

    /// <summary>
    /// Returns true only after the closing tween has finished and deactivated the panel. During the
    /// tween it still returns false.
    /// </summary>
    public bool IsDialogClosed()
    {
        return !_nullPanel.activeSelf;
    }

    /// <summary>
    /// Reports at most once per opening. It sends _okButtonTxt to the target method and/or passes
    /// true to the callback, then disables both buttons. It does not close the dialog, so the
    /// receiver must call Dismiss.
    /// </summary>
    public void OK()
    {
        if (!_decided)
        {
            _decided = true;
            if (_target != null && _function.Length > 0)
            {
                _target.SendMessage(_function, _okButtonTxt);
            }
            if (_callback != null)
            {
                _callback(obj: true);
            }
            _buttonOK.isEnabled = false;
            _buttonCancel.isEnabled = false;
        }
    }

    /// <summary>
    /// Mirror of OK: sends _cancelButtonTxt to the target method and/or passes false to the
    /// callback, and reports nothing once _decided is set.
    /// </summary>
    public void Cancel()
    {
        if (!_decided)
        {
            _decided = true;
            if (_target != null && _function.Length > 0)
            {
                _target.SendMessage(_function, _cancelButtonTxt);
            }
            if (_callback != null)
            {
                _callback(obj: false);
            }
            _buttonOK.isEnabled = false;
            _buttonCancel.isEnabled = false;
        }
    }

    /// <summary>
    /// Clears the in-tween flag and then finishes according to the tweener's direction. Forward
    /// means the open animation is done, so the visible buttons are enabled. Any other direction
    /// hides the panel, fade and touch block, destroys the banner, releases the title texture, and
    /// either destroys the dialog or resets the button texts for the next use.
    /// </summary>
    private void TweenEventReceiver()
    {
        _isPlayingTween = false;
        if (_panelTweener.direction == AnimationOrTween.Direction.Forward)
        {
            // Disabling and re-enabling the scroll panel makes it run its disable and enable
            // handling again now that the open tween is done.
            if (_scrollPanel.enabled)
            {
                _scrollPanel.enabled = false;
                _scrollPanel.enabled = true;
            }
            // Only buttons that the Create method activated are enabled. A hidden button stays
            // disabled.
            if (_buttonOK.cachedGameObject.activeSelf)
            {
                _buttonOK.isEnabled = true;
            }
            if (_buttonCancel.cachedGameObject.activeSelf)
            {
                _buttonCancel.isEnabled = true;
            }
            return;
        }
        _nullPanel.SetActive(false);
        _fadeBG.enabled = false;
        _touchBlock.enabled = false;
        if (_texBanner != null)
        {
            _texBanner.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(_texBanner.gameObject);
            _texBanner = null;
        }
        // Drops the reference to the texture loaded for TitleType.SimpleTexture so that the next
        // dialog starts without it.
        _titleTex.mainTexture = null;
        if (_destroyOnDismiss)
        {
            _target = null;
            base.gameObject.SetActive(false);
            NGUITools.Destroy(base.gameObject);
        }
        else
        {
            _okButtonTxt = "OK";
            _cancelButtonTxt = "Cancel";
            _androidBackCancel = true;
        }
    }

    /// <summary>
    /// Shows only the title widget for titleType and hides the others. It returns the vertical
    /// space the title takes from the top of the window, and writes through titleWidth the width
    /// the window needs for it. TitleType.None still returns 30 as top padding with zero width, and
    /// Max falls to the default of 0 height, leaving titleWidth at 500.
    /// </summary>
    private float SetTitle(TitleType titleType, string title, out float titleWidth)
    {
        titleWidth = 500f;
        switch (titleType)
        {
            case TitleType.Texture:
                {
                    _titleSprite.cachedGameObject.SetActive(true);
                    _nullTitleBase.gameObject.SetActive(false);
                    _titleLabel.cachedGameObject.SetActive(false);
                    _titleTex.cachedGameObject.SetActive(false);
                    _titleSprite.spriteName = title;
                    // MakePixelPerfect sizes the sprite to its image, so its local scale then
                    // gives the sprite's pixel size, which is used for both width and height
                    // below.
                    _titleSprite.MakePixelPerfect();
                    Vector3 localPosition;
                    Vector3 spriteScale = _titleSprite.cachedTransform.localScale;
                    titleWidth = spriteScale.x;
                    // The width is capped at 850 to match the window's maximum width. The height
                    // returned below is not capped.
                    if (titleWidth > 850f)
                    {
                        titleWidth = 850f;
                    }
                    localPosition = _titleSprite.cachedTransform.localPosition;
                    localPosition.y = -20f;
                    _titleSprite.cachedTransform.localPosition = localPosition;
                    // 20 above the sprite, its height, and 10 below it.
                    return 20f + spriteScale.y + 10f;
                }
            case TitleType.CommonBase:
                {
                    _titleSprite.cachedGameObject.SetActive(false);
                    _nullTitleBase.gameObject.SetActive(true);
                    _titleLabel.cachedGameObject.SetActive(true);
                    _titleTex.cachedGameObject.SetActive(false);
                    // Text width plus 60 padding. The plate never gets narrower than 200. For
                    // example, a title 100 wide gives 160, so the plate is 200, the end pieces sit
                    // at -100 and 100, and titleWidth is 220.
                    float labelWidth = GetMaxTxtWidth(_titleLabel, title) + 60f;
                    _titleLabel.text = title;
                    _titleLabel.lineWidth = (int)labelWidth;
                    float baseWidth = 200f;
                    if (labelWidth > baseWidth)
                    {
                        baseWidth = labelWidth;
                    }
                    Vector3 baseScale = _titleBaseItems[0].localScale;
                    baseScale.x = baseWidth;
                    _titleBaseItems[0].localScale = baseScale;
                    Vector3 localPosition = _titleBaseItems[1].localPosition;
                    localPosition.x = (0f - baseWidth) / 2f;
                    _titleBaseItems[1].localPosition = localPosition;
                    localPosition = _titleBaseItems[2].localPosition;
                    localPosition.x = baseWidth / 2f;
                    _titleBaseItems[2].localPosition = localPosition;
                    titleWidth = baseWidth + 20f;
                    localPosition = _nullTitleBase.transform.localPosition;
                    localPosition.y = -20f;
                    _nullTitleBase.transform.localPosition = localPosition;
                    localPosition = _titleLabel.cachedTransform.localPosition;
                    localPosition.y = -27f;
                    _titleLabel.cachedTransform.localPosition = localPosition;
                    return 20f + baseScale.y + 10f;
                }
            case TitleType.TextOnly:
                {
                    _titleSprite.cachedGameObject.SetActive(false);
                    _nullTitleBase.gameObject.SetActive(false);
                    _titleLabel.cachedGameObject.SetActive(true);
                    _titleTex.cachedGameObject.SetActive(false);
                    float labelWidth = GetMaxTxtWidth(_titleLabel, title) + 20f;
                    titleWidth = labelWidth;
                    _titleLabel.text = title;
                    _titleLabel.lineWidth = (int)labelWidth;
                    Vector3 localPosition = _titleLabel.cachedTransform.localPosition;
                    localPosition.y = -27f;
                    _titleLabel.cachedTransform.localPosition = localPosition;
                    float titleHeight = 30f;
                    // The height grows by one label line per line of the processed text, so a
                    // title that wraps at lineWidth is counted by its wrapped lines.
                    string[] lines = _titleLabel.processedText.Split('\n');
                    titleHeight += _titleLabel.cachedTransform.localScale.y * lines.Length;
                    return titleHeight;
                }
            case TitleType.SimpleTexture:
                {
                    _titleSprite.cachedGameObject.SetActive(false);
                    _nullTitleBase.gameObject.SetActive(false);
                    _titleLabel.cachedGameObject.SetActive(false);
                    _titleTex.cachedGameObject.SetActive(true);
                    // title is a Resources path here rather than display text. The texture's own
                    // pixel size becomes the widget size and the title width.
                    Texture2D texture2D = Resources.Load(title) as Texture2D;
                    _titleTex.mainTexture = texture2D;
                    Vector3 texScale = _titleTex.cachedTransform.localScale;
                    texScale.x = texture2D.width;
                    texScale.y = texture2D.height;
                    _titleTex.cachedTransform.localScale = texScale;
                    titleWidth = texScale.x;
                    Vector3 localPosition = _titleTex.cachedTransform.localPosition;
                    localPosition.y = -30f;
                    _titleTex.cachedTransform.localPosition = localPosition;
                    return 30f + texScale.y + 10f;
                }
            case TitleType.None:
                _titleSprite.cachedGameObject.SetActive(false);
                _nullTitleBase.gameObject.SetActive(false);
                _titleLabel.cachedGameObject.SetActive(false);
                _titleTex.cachedGameObject.SetActive(false);
                titleWidth = 0f;
                return 30f;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Builds a fixed message window by accumulating the height from the top while placing
    /// each item below the last. Width starts at 550 and grows with the title and message up to
    /// 850; the background is then width + 50 wide and height tall.
    /// </summary>
    private void CreateMsgWindow(TitleType titleType, string title, string message, bool okButton, bool cancelButton, TextAlignment alignment)
    {
        _nullPanel.SetActive(true);
        _decided = false;
        // height accumulates downward from the top edge, and each item is placed at y = -height
        // before its own size is added.
        float height = 0f;
        float width = 550f;
        float titleWidth;
        height += SetTitle(titleType, title, out titleWidth);
        if (titleWidth > width)
        {
            width = titleWidth;
        }
        if (width > 850f)
        {
            width = 850f;
        }
        height += 15f;
        _nullScrollTxtBox.gameObject.SetActive(false);
        _nullScrollBar.gameObject.SetActive(false);
        // Turns literal backslash-n sequences into real line breaks, so messages from text data
        // can hold escaped newlines.
        message = message.Replace("\\n", "\n");
        _txtMessage.text = message;
        Vector3 localPosition;
        // An empty message adds nothing for the text, but the label still gets the empty string.
        if (message.Length > 0)
        {
            _txtMessage.enabled = true;
            localPosition = _txtMessage.cachedTransform.localPosition;
            localPosition.y = 0f - height;
            _txtMessage.cachedTransform.localPosition = localPosition;
            // Width of the widest line plus 70 padding, clamped into the 550 to 850 range that the
            // title step already applied.
            float maxTxtWidth = GetMaxTxtWidth(_txtMessage, message);
            maxTxtWidth += 70f;
            if (maxTxtWidth > width)
            {
                width = maxTxtWidth;
            }
            if (width > 850f)
            {
                width = 850f;
            }
            _txtMessage.lineWidth = (int)width;
            // lineWidth is set first, so processedText holds the wrapped lines. Each line adds the
            // label's scale y, which is the line height used here.
            string[] lines = _txtMessage.processedText.Split('\n');
            height += _txtMessage.cachedTransform.localScale.y * lines.Length;
            height += 15f;
            // Left and Right alignment move the pivot to the matching top corner and shift the
            // label by half the line width, so the text block keeps the same span centered in the
            // window.
            switch (alignment)
            {
                case TextAlignment.Left:
                    _txtMessage.pivot = UIWidget.Pivot.TopLeft;
                    localPosition.x = (0f - (float)_txtMessage.lineWidth) / 2f;
                    break;
                case TextAlignment.Right:
                    _txtMessage.pivot = UIWidget.Pivot.TopRight;
                    localPosition.x = (float)_txtMessage.lineWidth / 2f;
                    break;
                default:
                    _txtMessage.pivot = UIWidget.Pivot.Top;
                    localPosition.x = 0f;
                    break;
            }
            _txtMessage.cachedTransform.localPosition = localPosition;
        }
        // 25 of spacing above the buttons, or bottom padding when there are no buttons.
        height += 25f;
        if (okButton)
        {
            _buttonOK.cachedGameObject.SetActive(true);
            _buttonOK.isEnabled = true;
            _txtButtonOK.text = _okButtonTxt;
        }
        else
        {
            _buttonOK.cachedGameObject.SetActive(false);
        }
        if (cancelButton)
        {
            _buttonCancel.cachedGameObject.SetActive(true);
            _buttonCancel.isEnabled = true;
            _txtButtonCancel.text = _cancelButtonTxt;
        }
        else
        {
            _buttonCancel.cachedGameObject.SetActive(false);
        }
        if (okButton || cancelButton)
        {
            localPosition = _nullButtons.localPosition;
            localPosition.y = 0f - height;
            _nullButtons.localPosition = localPosition;
            // The button row takes the OK button's height even when only Cancel is shown.
            height += _buttonOK.cachedTransform.localScale.y + 10f;
            height += 10f;
            float okX = 0f;
            float cancelX = 0f;
            // With both buttons, OK sits 120 to the right and Cancel 120 to the left. A single
            // button is centered at x 0.
            if (okButton && cancelButton)
            {
                float buttonOffset = 120f;
                okX = buttonOffset;
                cancelX = 0f - buttonOffset;
            }
            if (okButton)
            {
                localPosition = _buttonOK.cachedTransform.localPosition;
                localPosition.x = okX;
                _buttonOK.cachedTransform.localPosition = localPosition;
            }
            if (cancelButton)
            {
                localPosition = _buttonCancel.cachedTransform.localPosition;
                localPosition.x = cancelX;
                _buttonCancel.cachedTransform.localPosition = localPosition;
            }
            // Worked case: no title (30), +15, one message line of height 24 (+24, +15), +25,
            // buttons 60 tall (+70, +10, +30) gives a height of 219. With a message 470 wide the
            // width stays 550, so the background is 600 by 219.
            height += 30f;
        }
        Vector3 localScale = _transBase.localScale;
        localScale.x = width + 50f;
        localScale.y = height;
        _transBase.localScale = localScale;
        localPosition = _nullItems.localPosition;
        // Items were placed downward from y 0, so raising their root by half the height puts that
        // zero at the top edge of the background.
        localPosition.y = localScale.y / 2f;
        _nullItems.localPosition = localPosition;
        _fadeBG.enabled = true;
        _touchBlock.enabled = true;
        _nullPanel.SetActive(true);
        _panelTweener.Play(true);
        // Opening always resets the destroy flag, so a Dismiss(true) that has not finished its
        // tween yet no longer destroys the dialog.
        _destroyOnDismiss = false;
        _isPlayingTween = true;
    }

    /// <summary>
    /// Keeps the background at windowSize and gives the text whatever height is left after the
    /// title and the button row, clipped inside a scroll panel with a scroll bar on the right. This
    /// path uses the scroll label instead of _txtMessage and does not read titleWidth.
    /// </summary>
    private void CreateScrolledMsgWindow(TitleType titleType, string title, string message, Vector2 windowSize, bool okButton, bool cancelButton, TextAlignment alignment)
    {
        _nullPanel.SetActive(true);
        _decided = false;
        Vector3 baseScale = _transBase.localScale;
        baseScale.x = windowSize.x;
        baseScale.y = windowSize.y;
        _transBase.localScale = baseScale;
        float height = 0f;
        float titleWidth;
        height += SetTitle(titleType, title, out titleWidth);
        height += 15f;
        _nullScrollTxtBox.gameObject.SetActive(true);
        _nullScrollBar.gameObject.SetActive(true);
        float textHeight = windowSize.y - height;
        // Space is reserved below the text: 70 with any button and 20 without, and 30 more is
        // taken off after that. Example: a 700 by 550 window with no title (45 used) and buttons
        // gives 550 - 45 - 70 - 30 = 405 for the text box.
        textHeight = ((!okButton && !cancelButton) ? (textHeight - 20f) : (textHeight - 70f));
        textHeight -= 30f;
        Vector3 localPosition = _nullScrollTxtBox.localPosition;
        localPosition.y = 0f - height;
        _nullScrollTxtBox.localPosition = localPosition;
        Vector3 txtBaseScale = _txtBase.localScale;
        txtBaseScale.x = windowSize.x - 50f;
        txtBaseScale.y = textHeight;
        _txtBase.localScale = txtBaseScale;
        localPosition = _nullScrollBar.localPosition;
        // Puts the scroll bar 15 inside the right edge of the text box. For a 650-wide box that is
        // x 310.
        localPosition.x = txtBaseScale.x / 2f - 15f;
        _nullScrollBar.localPosition = localPosition;
        Vector3 barScale = _scrollBarBase.localScale;
        barScale.y = textHeight - 30f;
        _scrollBarBase.localScale = barScale;
        // The clip area is centered half the box height down, because the box hangs from its top
        // edge, and it is 20 smaller than the box each way. A 650 by 405 box gives 0, -202.5, 630,
        // 385.
        Vector4 clipRange = _scrollPanel.clipRange;
        clipRange.x = 0f;
        clipRange.y = (0f - txtBaseScale.y) / 2f;
        clipRange.z = txtBaseScale.x - 20f;
        clipRange.w = txtBaseScale.y - 20f;
        _scrollPanel.clipRange = clipRange;
        _txtMessage.enabled = false;
        // Text wraps 50 inside the box, for example 600 for a 650-wide box.
        _txtScrollMessage.lineWidth = (int)txtBaseScale.x - 50;
        localPosition = _txtScrollMessage.cachedTransform.localPosition;
        if (message.Length > 0)
        {
            _txtScrollMessage.enabled = true;
            _txtScrollMessage.text = message;
            // Adds a collider sized to the text widget so that the text can receive touches, such
            // as drags inside the scroll area.
            NGUITools.AddWidgetCollider(_txtScrollMessage.cachedGameObject);
        }
        switch (alignment)
        {
            case TextAlignment.Left:
                _txtScrollMessage.pivot = UIWidget.Pivot.TopLeft;
                localPosition.x = (float)(0 - _txtScrollMessage.lineWidth) / 2f;
                break;
            case TextAlignment.Right:
                _txtScrollMessage.pivot = UIWidget.Pivot.TopRight;
                localPosition.x = (float)_txtScrollMessage.lineWidth / 2f;
                break;
            default:
                _txtScrollMessage.pivot = UIWidget.Pivot.Top;
                localPosition.x = 0f;
                break;
        }
        _txtScrollMessage.cachedTransform.localPosition = localPosition;
        // Only positions the button row. The background keeps windowSize, and the height counted
        // after this point is not used to size anything.
        height += txtBaseScale.y + 30f;
        if (okButton)
        {
            _buttonOK.cachedGameObject.SetActive(true);
            _buttonOK.isEnabled = true;
            _txtButtonOK.text = _okButtonTxt;
        }
        else
        {
            _buttonOK.cachedGameObject.SetActive(false);
        }
        if (cancelButton)
        {
            _buttonCancel.cachedGameObject.SetActive(true);
            _buttonCancel.isEnabled = true;
            _txtButtonCancel.text = _cancelButtonTxt;
        }
        else
        {
            _buttonCancel.cachedGameObject.SetActive(false);
        }
        if (okButton || cancelButton)
        {
            height += 20f;
            localPosition = _nullButtons.localPosition;
            localPosition.y = 0f - height;
            _nullButtons.localPosition = localPosition;
            float okX = 0f;
            float cancelX = 0f;
            if (okButton && cancelButton)
            {
                float buttonOffset = 120f;
                okX = buttonOffset;
                cancelX = 0f - buttonOffset;
            }
            if (okButton)
            {
                localPosition = _buttonOK.cachedTransform.localPosition;
                localPosition.x = okX;
                _buttonOK.cachedTransform.localPosition = localPosition;
            }
            if (cancelButton)
            {
                localPosition = _buttonCancel.cachedTransform.localPosition;
                localPosition.x = cancelX;
                _buttonCancel.cachedTransform.localPosition = localPosition;
            }
            height += 50f;
        }
        localPosition = _nullItems.localPosition;
        // Centering uses the fixed window height instead of the counted height, so the layout
        // lines up with the background set at the start.
        localPosition.y = baseScale.y / 2f;
        _nullItems.localPosition = localPosition;
        _fadeBG.enabled = true;
        _touchBlock.enabled = true;
        _nullPanel.SetActive(true);
        _panelTweener.Play(true);
        _destroyOnDismiss = false;
        _isPlayingTween = true;
    }

    /// <summary>
    /// Builds the content-sized window, with an optional banner placed either between the title and
    /// the message or below the message, and reserves the banner's height in the window.
    /// </summary>
    private void CreateBannerMsgWindow(TitleType titleType, string title, string message, BannerItem bannerItem, bool okButton, bool cancelButton)
    {
        Vector3 bannerPos = Vector3.zero;
        // A banner with an empty path or file name is turned off by setting the position to Max,
        // which matches neither slot below. Any banner left from an earlier opening is destroyed.
        if (bannerItem._path.Length == 0 || bannerItem._fileName.Length == 0)
        {
            bannerItem._pos = BannerPosition.Max;
            if (_texBanner != null)
            {
                _texBanner.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(_texBanner.gameObject);
                _texBanner = null;
            }
        }
        else
        {
            // The banner prefab is instantiated under the item root once and reused by later
            // openings until the dialog closes.
            if (_texBanner == null)
            {
                _texBanner = NGUITools.AddChild(_nullItems.gameObject, Resources.Load("2D/Prefab/Common/SimpleTexBanner") as GameObject).GetComponent<SimpleTexBanner>();
            }
            _texBanner.Initialize(bannerItem._path, bannerItem._fileName, bannerItem._text);
            // Starting from the banner's current position keeps its x and z values. Only y is
            // recomputed below.
            bannerPos = _texBanner.transform.localPosition;
        }
        _nullPanel.SetActive(true);
        _decided = false;
        float height = 0f;
        float width = 550f;
        float titleWidth;
        height += SetTitle(titleType, title, out titleWidth);
        if (titleWidth > width)
        {
            width = titleWidth;
        }
        if (width > 850f)
        {
            width = 850f;
        }
        height += 15f;
        // Top: the banner goes just under the title, and its height plus 15 pushes the message
        // down.
        if (bannerItem._pos == BannerPosition.Top)
        {
            bannerPos.y = 0f - height;
            height += bannerItem._size.y + 15f;
        }
        _nullScrollTxtBox.gameObject.SetActive(false);
        _nullScrollBar.gameObject.SetActive(false);
        message = message.Replace("\\n", "\n");
        _txtMessage.text = message;
        Vector3 localPosition;
        if (message.Length > 0)
        {
            _txtMessage.enabled = true;
            localPosition = _txtMessage.cachedTransform.localPosition;
            localPosition.y = 0f - height;
            _txtMessage.cachedTransform.localPosition = localPosition;
            float messageWidth = 0f;
            _txtMessage.pivot = UIWidget.Pivot.Top;
            localPosition.x = 0f;
            messageWidth = GetMaxTxtWidth(_txtMessage, message);
            messageWidth += 70f;
            // Unlike the other layout, a message wider than the current width widens the window
            // only while it is still below 850. A message at 850 or more leaves the width
            // unchanged and wraps at it.
            if (messageWidth > width && messageWidth < 850f)
            {
                width = messageWidth;
            }
            _txtMessage.lineWidth = (int)width;
            string[] lines = _txtMessage.processedText.Split('\n');
            height += _txtMessage.cachedTransform.localScale.y * lines.Length;
            height += 15f;
        }
        if (bannerItem._pos == BannerPosition.Bottom)
        {
            // Bottom: the banner hangs 5 below the message, and its height plus 30 is reserved.
            bannerPos.y = 0f - (height + 5f);
            height += bannerItem._size.y + 30f;
        }
        if (_texBanner != null)
        {
            _texBanner.transform.localPosition = bannerPos;
            // The banner widens the window only when its width is between the current width and
            // 850.
            if (bannerItem._size.x > width && bannerItem._size.x < 850f)
            {
                width = bannerItem._size.x;
            }
        }
        height += 30f;
        if (okButton)
        {
            _buttonOK.cachedGameObject.SetActive(true);
            _buttonOK.isEnabled = true;
            _txtButtonOK.text = _okButtonTxt;
        }
        else
        {
            _buttonOK.cachedGameObject.SetActive(false);
        }
        if (cancelButton)
        {
            _buttonCancel.cachedGameObject.SetActive(true);
            _buttonCancel.isEnabled = true;
            _txtButtonCancel.text = _cancelButtonTxt;
        }
        else
        {
            _buttonCancel.cachedGameObject.SetActive(false);
        }
        if (okButton || cancelButton)
        {
            localPosition = _nullButtons.localPosition;
            localPosition.y = 0f - height;
            _nullButtons.localPosition = localPosition;
            height += _buttonOK.cachedTransform.localScale.y + 10f;
            height += 10f;
            float okX = 0f;
            float cancelX = 0f;
            if (okButton && cancelButton)
            {
                float buttonOffset = 120f;
                okX = buttonOffset;
                cancelX = 0f - buttonOffset;
            }
            if (okButton)
            {
                localPosition = _buttonOK.cachedTransform.localPosition;
                localPosition.x = okX;
                _buttonOK.cachedTransform.localPosition = localPosition;
            }
            if (cancelButton)
            {
                localPosition = _buttonCancel.cachedTransform.localPosition;
                localPosition.x = cancelX;
                _buttonCancel.cachedTransform.localPosition = localPosition;
            }
            height += 30f;
        }
        Vector3 localScale = _transBase.localScale;
        localScale.x = width + 50f;
        localScale.y = height;
        _transBase.localScale = localScale;
        localPosition = _nullItems.localPosition;
        localPosition.y = localScale.y / 2f;
        _nullItems.localPosition = localPosition;
        _fadeBG.enabled = true;
        _touchBlock.enabled = true;
        _nullPanel.SetActive(true);
        _panelTweener.Play(true);
        _destroyOnDismiss = false;
        _isPlayingTween = true;
    }

    /// <summary>
    /// Returns the printed width of the longest line of txt in label's font, scaled by the label's
    /// scale y, which is used as the font size. Lines are split on carriage returns, newlines and
    /// literal backslash-n, and empty pieces are dropped, so an empty or break-only string gives 0.
    /// </summary>
    public static float GetMaxTxtWidth(UILabel label, string txt)
    {
        float result = 0f;
        float y = label.cachedTransform.localScale.y;
        string[] separator = new string[3] { "\r", "\n", "\\n" };
        string[] array = txt.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        string s = string.Empty;
        for (int i = 0; i < array.Length; i++)
        {
            // Removes bracketed six-hex-digit color tags and the [-] closing tag before measuring,
            // so the markup adds no width.
            Regex regex = new Regex("(\\[[0-9a-fA-F]{6}\\])|(\\[-\\])");
            s = regex.Replace(array[i], string.Empty);
            Vector2 vector = label.font.CalculatePrintedSize(s, true, UIFont.SymbolStyle.None);
            // The font's printed size is in font units. Multiplying by the label's scale y turns
            // it into local units, so a text 10 units wide in a label of scale y 24 counts as 240.
            float num = y * vector.x;
            if (num > result)
            {
                result = num;
            }
        }
        return result;
    }
}
