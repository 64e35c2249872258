/*
 * Shows a modal dialog with a character icon, a message and up to two buttons, then reports which
 * button was chosen. Each SetCommonDialog overload stores either a SendMessage target and method
 * name or a bool callback, requests the icon texture and calls CreateMsgWindow, which sizes the
 * base from the title, message and button heights and plays the panel tween forward. Update polls
 * for the loaded icon and maps the Android back key to Cancel or OK. OK and Cancel report at most
 * once per opening, guarded by _decided. Dismiss plays the tween backward, and TweenEventReceiver
 * finishes either direction: it enables buttons after opening, or hides, optionally destroys and
 * resets button texts after closing.
 */
using UnityEngine;
using System;

public class PanelUseItemDialog : MonoBehaviour
{
	public enum TitleType
	{
		None = 0,
		WithCaution,
		Max
	}
	
	public enum TextAlignment
	{
		Left = 0,
		Center,
		Right,
		Max
	}
	
	public	GameObject		_nullPanel;
	public	Transform		_transBase;
	public	Transform		_nullItems;
	public	UISprite		_fadeBG;
	public	Collider		_touchBlock;
	public	Transform		_nullButtons;
	public	UIButton		_buttonOK;
	public	UIButton		_buttonCancel;
	public	UILabel			_txtButtonOK;
	public	UILabel			_txtButtonCancel;
	public	Transform[]		_titleBaseItems;
	public	UILabel			_txtMessage;
	public	Transform		_nullScrollTxtBox;
	public	Transform		_txtBase;

	/// <summary>
	/// When non-null, the icon is looked up through this manager instead of AssetBundleManager;
	/// both SetCommonDialog overloads set it to null.
	/// </summary>
	private MapTextureManager	_texManager = null;
	public UITexture			_charaIcon;
	/// <summary>
	/// Name of an icon texture still waiting to load; Update polls for it every frame and clears it
	/// once the texture arrives.
	/// </summary>
	private	string				_spriteName = null;

	private	UITweener		_panelTweener		= null;
	private	GameObject		_target				= null;
	private	string			_function			= null;
	private Action<bool>	_callback			= null;
	private SimpleTexBanner	_texBanner			= null;
	private	string			_okButtonTxt;
	private	string			_cancelButtonTxt;
	private	bool			_androidBackCancel;
	private	bool			_destroyOnDismiss;
	/// <summary>
	/// Set by OK or Cancel so only the first choice per opening is reported; CreateMsgWindow resets
	/// it.
	/// </summary>
	private	bool			_decided;
	/// <summary>
	/// True while the open or close tween runs, so the back key is ignored mid-animation;
	/// TweenEventReceiver clears it.
	/// </summary>
	private	bool			_isPlayingTween;
		
	public static Vector2 _defaultWindowSize = new Vector2(700.0f, 550.0f);

	private void Awake()
	{
		_destroyOnDismiss		= false;
		_decided				= false;
		_panelTweener			= _nullPanel.GetComponent<UITweener>();
		_texBanner				= null;
		_okButtonTxt			= "OK";
		_cancelButtonTxt		= "CANCEL";
		_androidBackCancel		= true;
		_isPlayingTween			= false;
		
		// Starts the panel hidden by playing the tween backward with buttons disabled;
		// TweenEventReceiver then deactivates the panel.
		Dismiss();
	}

	// Use this for initialization
	private void Start ()
	{
		
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if( SequenceManager.IsAndroidBack()
			&&	SequenceManager.GetBlockFlag() == false
			&&	_nullPanel.activeSelf == true
			&&  _isPlayingTween			  == false
			){
			// A visible Cancel button takes the back key only while _androidBackCancel is true;
			// otherwise the key falls through to OK if OK is visible.
			if(_buttonCancel.cachedGameObject.activeSelf == true
			   &&_androidBackCancel == true){
				if(_buttonCancel.isEnabled == true
					){
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					Cancel();
				}
			}
			else
			if(_buttonOK.cachedGameObject.activeSelf == true){
				if(_buttonOK.isEnabled == true){
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					OK();
				}
			}
		}
			
			
			
		
		// The dummy icon set by SetCommonDialog stays in place until this lookup returns a
		// texture.
		if(_spriteName != null){
			Texture2D  texIcon = null;
			if(_texManager == null)
				texIcon = AssetBundleManager.Get().GetObject(typeof(Texture2D), _spriteName, null) as Texture2D;
			else
				texIcon = _texManager.GetIconTexture( _spriteName );

			if(texIcon != null){	
				// The texture is swapped with the widget disabled and then re-enabled, and
				// clearing _spriteName stops further polling.
				_charaIcon.enabled		= false;
				_charaIcon.mainTexture	= texIcon;
				_charaIcon.enabled		= true;
				_spriteName = null;
			}
		}
	}
	
	
	public void	EnableFadeBG(bool enable)
	{
		_fadeBG.enabled	= enable;
		
		return;
	}
	
	/// <summary>
	/// True restarts the tweener from its reset state; false forces the panel scale to one so it
	/// shows at full size without animating.
	/// </summary>
	public void	EnableTweener(bool flag)
	{
		if(flag == true)
			_panelTweener.Reset();
		else
		{
			Vector3	newScale		= _nullPanel.transform.localScale;
					newScale		= Vector3.one;
			_nullPanel.transform.localScale	= newScale;
		}
		
		_panelTweener.enabled	= flag;
		
		return;
	}
	
	/// <summary>
	/// Reports through SendMessage on targetObj, passing the chosen button's text (_okButtonTxt or
	/// _cancelButtonTxt) as the argument. cid selects the icon name via texManager, and the dummy
	/// icon is shown until that texture loads. The message is always centered.
	/// </summary>
	public void SetCommonDialog( GameObject targetObj,
								 string function,
						 		 MapTextureManager texManager,
								 PanelUseItemDialog.TitleType titleType,
								 string title,
								 string message,
								 bool okButton,
								 bool cancelButton, 
								 int cid )
	{
		PanelUseItemDialog.TextAlignment textAlign = PanelUseItemDialog.TextAlignment.Center;
		
		_texManager = null;
		
		_target		= targetObj;
		_function	= function;
		_callback	= null;
			
			
		_spriteName						= texManager.GetIconTexName(cid);
		_charaIcon.mainTexture			= texManager.GetDummyIconTex();
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName);	
		
		CreateMsgWindow(titleType, title, message, okButton, cancelButton, textAlign);
		
		return;
	}
	
	/// <summary>
	/// Reports through callback: true for OK, false for Cancel. _function is set empty so no
	/// SendMessage is sent.
	/// </summary>
	public void SetCommonDialog( Action<bool>	callback,
						 		 MapTextureManager texManager,
								 PanelUseItemDialog.TitleType titleType,
								 string title,
								 string message,
								 bool okButton,
								 bool cancelButton, 
								 int cid )
	{
		PanelUseItemDialog.TextAlignment textAlign = PanelUseItemDialog.TextAlignment.Center;
		
		_texManager = null;
		
		_target		= null;
		_function	= string.Empty;
		_callback	= callback;
			
			
		_spriteName						= texManager.GetIconTexName(cid);
		_charaIcon.mainTexture			= texManager.GetDummyIconTex();
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName);	
		
		CreateMsgWindow(titleType, title, message, okButton, cancelButton, textAlign);
	}
	
	/// <summary>
	/// CreateMsgWindow reapplies the stored text, so this can be called before or after opening;
	/// the same text is what a SendMessage target receives on OK.
	/// </summary>
	public void	SetOKButtonTxt(string txt)
	{
		_okButtonTxt		= txt;
		_txtButtonOK.text	= _okButtonTxt;
		
		return;
	}
	
	public void SetCancelButtonTxt(string txt)
	{
		SetCancelButtonTxt(txt, true);
	}

	/// <summary>
	/// With androidBack false, the back key presses OK instead when OK is visible. Both values
	/// revert to defaults after a non-destroying close.
	/// </summary>
	public void SetCancelButtonTxt(string txt, bool androidBack)
	{
		_cancelButtonTxt		= txt;
		_txtButtonCancel.text	= _cancelButtonTxt;
		_androidBackCancel		= androidBack;
		
		return;
	}
	
	public void Dismiss()
	{
		Dismiss(false);
		
		return;
	}

	/// <summary>
	/// Buttons are disabled at once so nothing can be pressed during the close tween; destroy true
	/// makes TweenEventReceiver destroy this GameObject when the tween ends.
	/// </summary>
	public void Dismiss(bool destroy)
	{
		_buttonOK.isEnabled		= false;
		_buttonCancel.isEnabled	= false;
		
		_fadeBG.enabled			= false;
		
		_panelTweener.Play(false);
		_destroyOnDismiss		= destroy;
		_isPlayingTween			= true;
		
		return;
	}

	/// <summary>
	/// Turns true only after the close tween has finished and deactivated the panel, not at the
	/// moment Dismiss is called.
	/// </summary>
	public bool IsDialogClosed()
	{
		return !_nullPanel.activeSelf;
	}

	/// <summary>
	/// Does not close the dialog; the receiver must call Dismiss. When both a target and a callback
	/// are set, SendMessage runs before the callback.
	/// </summary>
	private void OK()
	{
		if(_decided == true){
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_decided = true;
		if((_target != null) && (_function.Length > 0)){
			_target.SendMessage(_function, _okButtonTxt);	
		}
		if(_callback != null){
			_callback(true);
		}
		_buttonOK.isEnabled		= false;
		_buttonCancel.isEnabled	= false;
	}

	private void Cancel()
	{
		if(_decided == true){
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_decided = true;
		if((_target != null) && (_function.Length > 0)){
			_target.SendMessage(_function, _cancelButtonTxt);	
		}
		if(_callback != null){
			_callback(false);
		}
		_buttonOK.isEnabled		= false;
		_buttonCancel.isEnabled	= false;
	}
	
	/// <summary>
	/// Forward means the open tween ended, so only buttons whose objects are active get enabled;
	/// any other direction means the close tween ended.
	/// </summary>
	private void TweenEventReceiver()
	{
		_isPlayingTween = false;

		if (_panelTweener.direction == AnimationOrTween.Direction.Forward){
			if(_buttonOK.cachedGameObject.activeSelf	== true){_buttonOK.isEnabled		= true;}
			if(_buttonCancel.cachedGameObject.activeSelf == true){_buttonCancel.isEnabled	= true;}
		}
		else{
			_nullPanel.SetActive(false);
			_fadeBG.enabled		= false;
			_touchBlock.enabled	= false;
			if (_texBanner != null) {
				_texBanner.gameObject.SetActive(false);
				Destroy(_texBanner.gameObject);
				_texBanner		= null;
			}
			// After a non-destroying close, the button texts and the back-key setting revert so
			// the next opening starts from defaults.
			if(_destroyOnDismiss){
				_target = null;
				gameObject.SetActive(false);
				NGUITools.Destroy(gameObject);
			}
			else {
				_okButtonTxt	 = "OK";
				_cancelButtonTxt = "Cancel";
				_androidBackCancel = true;
			}
		}
	}
	
    /// <summary>
    /// Returns the height used above the message and moves the icon. For None the icon goes to y
    /// -60 and 30 is returned; for WithCaution it goes to y -35 and 30 is returned; both set
    /// titleWidth 0. Any other value, such as Max, leaves titleWidth at 500 and returns 0.
    /// </summary>
    private float SetTitle(TitleType titleType, string title, out float titleWidth)
    {
		titleWidth = 500.0f;
		
		switch(titleType)
		{
			case TitleType.None			: {
				titleWidth = 0.0f;
				
				Vector3 vecNew = _charaIcon.cachedTransform.localPosition;
						vecNew.y = -60.0f;
						
				_charaIcon.cachedTransform.localPosition = vecNew;
       		} return 30.0f;
			
			case TitleType.WithCaution	: {
				titleWidth = 0.0f;
				
				Vector3 vecNew = _charaIcon.cachedTransform.localPosition;
						vecNew.y = -35.0f;
						
				_charaIcon.cachedTransform.localPosition = vecNew;
       		} return 30.0f;
			
			default						: break;
		}
		
		return 0.0f;
	}
	
	/// <summary>
	/// Height accumulates top-down in titleHeight, and width starts at 550, clamped to 850. For
	/// example, with None, a two-line message, a label scale y of 30 and both buttons at scale y
	/// 60: the message sits at -45; 45+60+15+25 places the buttons at -145; +70+10+30 gives 255.
	/// The base scale becomes (600, 255).
	/// </summary>
	private void CreateMsgWindow(TitleType titleType, string title, string message, bool okButton, bool cancelButton, TextAlignment alignment)
	{
		_nullPanel.SetActive(true);
		_decided		= false;
		
		float titleHeight	= 0.0f;
		float panelWidth	= 550.0f;
		float titleWidth;
		
		titleHeight			+= SetTitle(titleType, title, out titleWidth);
		if(titleWidth > panelWidth)
			panelWidth = titleWidth;
	
		if(panelWidth > 850.0f)
			panelWidth = 850.0f;
			
		titleHeight			+= 15.0f;
	
		_nullScrollTxtBox.gameObject.SetActive(false);
		
		// Literal backslash-n sequences become real newlines before the text is measured and
		// shown.
		message = message.Replace("\\n", "\n");
		_txtMessage.text = message;
		if(message.Length > 0)
		{
			_txtMessage.enabled			= true;
			Vector3 vecNew				= _txtMessage.cachedTransform.localPosition;
					vecNew.y			= -titleHeight;
			_txtMessage.cachedTransform.localPosition	= vecNew;
		
			float	txtWidth			= 0.0f;
			txtWidth = GetMaxTxtWidth(_txtMessage, message);
			
			// Adds 70 of horizontal padding to the widest line before comparing it with the panel
			// width.
			txtWidth	+= 70.0f;
		
			if(txtWidth > panelWidth)
				panelWidth = txtWidth;
				
			if(panelWidth > 850.0f)
				panelWidth = 850.0f;
			
			// Setting lineWidth to the final width makes the label wrap, and processedText then
			// counts wrapped lines as well.
			_txtMessage.lineWidth		= (int)panelWidth;
			
			string[] sprit		= _txtMessage.processedText.Split('\n');
			titleHeight			+= _txtMessage.cachedTransform.localScale.y * sprit.Length;
			
			titleHeight			+= 15.0f;
		
			if(alignment == TextAlignment.Left) {
				_txtMessage.pivot		= UIWidget.Pivot.TopLeft;
				vecNew.x				= -(_txtMessage.lineWidth / 2.0f);
			} else if(alignment == TextAlignment.Right) {
				_txtMessage.pivot		= UIWidget.Pivot.TopRight;
				vecNew.x				= (_txtMessage.lineWidth / 2.0f);
			} else {
				_txtMessage.pivot		= UIWidget.Pivot.Top;
				vecNew.x				= 0.0f;
			}
		}
		

		titleHeight			+= 25.0f;
		
		if(okButton == true)
		{
			_buttonOK.cachedGameObject.SetActive(true);
			_buttonOK.isEnabled	= true;
			_txtButtonOK.text	= _okButtonTxt;
		}
		else
			_buttonOK.cachedGameObject.SetActive(false);
			
		if(cancelButton == true)
		{
			_buttonCancel.cachedGameObject.SetActive(true);
			_buttonCancel.isEnabled	= true;
			_txtButtonCancel.text	= _cancelButtonTxt;
		}
		else
			_buttonCancel.cachedGameObject.SetActive(false);

			
				
		if(okButton == true || cancelButton == true)
		{
			Vector3 vecNew	= _nullButtons.localPosition;
					vecNew.y	= -titleHeight;
			_nullButtons.localPosition	= vecNew;
			
			titleHeight += _buttonOK.cachedTransform.localScale.y + 10.0f;
			
			titleHeight += 10.0f;
		
			float	itemPosX	= 0.0f;
			float	item2PosX	= 0.0f;
			// With both buttons, OK sits at x +120 and Cancel at x -120; a single button stays
			// centered at 0.
			if(okButton && cancelButton)
			{
				const float marginX = 120.0f;
				
				itemPosX	= marginX;
				item2PosX	= -marginX;
			}
			
			if(okButton == true)
			{
				vecNew				= _buttonOK.cachedTransform.localPosition;
				vecNew.x			= itemPosX;
				_buttonOK.cachedTransform.localPosition	= vecNew;
			}

			if(cancelButton == true)
			{
				vecNew				= _buttonCancel.cachedTransform.localPosition;
				vecNew.x			= item2PosX;
				_buttonCancel.cachedTransform.localPosition	= vecNew;
			}
			titleHeight += 30.0f;
		}
		
		// The base is 50 wider than the content width and as tall as the summed height. _nullItems
		// is raised by half that height, which is the origin the negative y offsets above are
		// measured from.
		Vector3		vecBaseScale	= _transBase.localScale;
					vecBaseScale.x	= panelWidth + 50.0f;
					vecBaseScale.y	= titleHeight;
		_transBase.localScale = vecBaseScale;
		
		Vector3 newTitlePos	= _nullItems.localPosition;
		newTitlePos.y	= vecBaseScale.y / 2.0f;
		_nullItems.localPosition = newTitlePos;
		
		_fadeBG.enabled		= true;
		_touchBlock.enabled	= true;
		_nullPanel.SetActive(true);
		_panelTweener.Play(true);
		_destroyOnDismiss	= false;
		_isPlayingTween		= true;
	}
	
	/// <summary>
	/// Splits on CR, LF and literal backslash-n, dropping empty pieces. It strips color tags such
	/// as [RRGGBB] and [-] so they add no width, measures each line with the label's font, scales
	/// it by the label's y scale and returns the widest. Empty text returns 0.
	/// </summary>
	public static float	GetMaxTxtWidth(UILabel label, string txt)
	{
		const string regLineAllKeyStr = @"(\[[0-9a-fA-F]{6}\])|(\[-\])";
		
		float maxWidth	= 0.0f;
		float scaleY	= label.cachedTransform.localScale.y;
		
		string[] retTxt	=  txt.Split( new string[] { "\r", "\n", @"\n" }, StringSplitOptions.RemoveEmptyEntries );
		
		string	lineTxt	= string.Empty;
		for(int i = 0; i < retTxt.Length; i++)
		{
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regLineAllKeyStr);
			lineTxt = r.Replace(retTxt[i], string.Empty);

			Vector2 printedSize	= label.font.CalculatePrintedSize(lineTxt, true,  UIFont.SymbolStyle.None);
			float lineLen	= scaleY * printedSize.x;
			if(lineLen > maxWidth)
				maxWidth	= lineLen;
		}
		
		
		return maxWidth;
	}

}
