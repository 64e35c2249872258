/*
 * Drives one reusable NGUI modal dialog: a plain message box, or a variant with two drum-roll
 * pickers whose items get year and month suffixes. A SetCommon* overload stores either a
 * SendMessage target with a method name or an Action<bool> callback, then builds the layout, sizes
 * the background to fit, and plays the panel tween forward. OK or Cancel reports the result once
 * through whichever route was stored, and the caller then calls Dismiss, which plays the tween
 * backward. TweenEventReceiver settles state at the end of each direction. Update maps the Android
 * back key onto Cancel or OK, and the _isPlayingTween and _decided flags gate input in between.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelAgeAttestation : MonoBehaviour {

	public GameObject _nullPanel;
	public Transform _transBase;
	public Transform _nullItems;
	public UISprite _fadeBG;
	public Collider _touchBlock;
	public UISprite _drumBG;
	
	public Transform _nullButtons;
	public UIButton _buttonOK;
	public UIButton _buttonCancel;
	public UIButton _buttonSelect1;
	public UIButton _buttonSelect2;
	public UILabel _txtButtonOK;
	public UILabel _txtButtonCancel;
	public UILabel _txtButtonSelect1;
	public UILabel _txtButtonSelect2;
	
	private DrumRoll _drumRollYear;
	private DrumRoll _drumRollMonth;
	

	public UILabel _titleLabel;
	public Transform _nullTitleBase;
	public Transform[] _titleBaseItems;
	public UILabel _txtMessage;

	private UITweener	_panelTweener;
	public static Vector2 _defaultWindowSize = new Vector2( 700, 550);

	/// <summary>
	/// Result route for SendMessage: each SetCommon* overload sets either this pair or _callback
	/// and clears the other.
	/// </summary>
	private GameObject _target;
	private string _function;
	private Action<bool> _callback;

	private SimpleTexBanner _texBanner;

	private string _okButtonTxt;
	private string _cancelButtonTxt;
	private string _select1ButtonTxt;
	private string _select2ButtonTxt;
	/// <summary>
	/// When false, the back key skips Cancel; it does not fall through to OK while the Cancel
	/// button is shown.
	/// </summary>
	private bool _androidBackCancel;

	private bool _destroyOnDismiss;
	/// <summary>
	/// Set by the first OK or Cancel so a dialog reports at most one result; cleared each time a
	/// window is built.
	/// </summary>
	private bool _decided;
	/// <summary>
	/// True from any Play call until TweenEventReceiver clears it, so Update ignores the back key
	/// while the panel animates.
	/// </summary>
	private bool _isPlayingTween;

	/// <summary>
	/// Indexes into _selectItemList1 and _selectItemList2; the drum dialog reads these lists with
	/// them, so they must stay in range.
	/// </summary>
	private int _curSelectDrum1Idx;
	private int _curSelectDrum2Idx;

	private List<string> _selectItemList1 = new List<string>();
	private List<string> _selectItemList2 = new List<string>();

	public enum BannerPosition {
		Top,
		Bottom,
		None,
		Max,
	};
	
	public struct BannerItem {
		public string _path;
		public string _fileName;
		public Vector2 _size;
		public BannerPosition _pos;
		public string _text;
	}

	public enum TitleType {
		CommonBase,
		None,
		Max,
	}

	public enum TextAlignment {
		Left,
		Center,
		Right,
		Max,
	}

	public enum SelectIndex {
		First,
		Second,
		Max,	
	}

	/// <summary>
	/// Flags are reset before Dismiss, because Dismiss itself starts the reverse tween and sets
	/// _isPlayingTween.
	/// </summary>
	void Awake()
	{
		_destroyOnDismiss = false;
		_decided = false;

		_panelTweener = _nullPanel.GetComponent<UITweener>();
		
		_texBanner = null;

		_okButtonTxt = "OK";
		_cancelButtonTxt = "CANCEL";
		_androidBackCancel = true;
		
		_isPlayingTween = false;
		
		// Starts hidden: the reverse tween runs, and TweenEventReceiver then deactivates
		// _nullPanel.
		Dismiss();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// The back key acts only while the panel is active, not blocked globally, and not
		// animating.
		if( SequenceManager.IsAndroidBack() &&	// Androidの戻るボタンが押されている
		    !SequenceManager.GetBlockFlag() &&
		    _nullPanel.activeSelf &&
		    !_isPlayingTween ) {
			// Cancel takes priority when it is visible and back-cancel is allowed; if that button
			// is merely disabled, nothing happens.
			if( _buttonCancel.cachedGameObject.activeSelf &&
			    _androidBackCancel ) {
				if( _buttonCancel.isEnabled) {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					Cancel();
				}
			}
			else if( _buttonOK.cachedGameObject.activeSelf &&
			         _buttonOK.isEnabled ) {
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				OK();
			}
		}
	}
	
	// FadeBGの表示をON/OFF
	public void EnableFadeBG( bool enable ) {
		_fadeBG.enabled = enable;
	}
	
	
	// Tween表示用フラグ操作
	public void EnableTweener( bool flag ) {
		if( flag == true ) {
			_panelTweener.Reset();
		}
		else {
			Vector3 vScale = _nullPanel.transform.localScale;
			vScale = Vector3.one;
			_nullPanel.transform.localScale = vScale;
		}
		_panelTweener.enabled = flag;
	}
	
	
	// ダイアログに必要な値をセットし、ダイアログスタート
	public void SetCommonDialog( GameObject targetObj, string function,
	                            TitleType titleType, String title, String message, bool okButton, bool cancelButton) {
		TextAlignment txtAlignment = TextAlignment.Center;
		_target = targetObj;
		_function = function;
		_callback = null;


		CreateMsgWindow( titleType, title, message, okButton, cancelButton, txtAlignment);
	}
	
	/// <summary>
	/// Callback variant: the callback receives true for OK and false for Cancel, and no message is
	/// sent.
	/// </summary>
	public void SetCommonDialog( Action<bool> callback,
	                            TitleType titleType, String title, String message, bool okButton, bool cancelButton) {
		TextAlignment txtAlignment = TextAlignment.Center;
		_target = null;
		_function = string.Empty;
		_callback = callback;

		CreateMsgWindow( titleType, title, message, okButton, cancelButton, txtAlignment);	
	}

	/// <summary>
	/// itemList1 and itemList2 are copied with suffixes; curIdx1 and curIdx2 must be valid indexes
	/// into them when the matching select flag is true.
	/// </summary>
	public void SetCommonDrumDialog( GameObject targetObj, string function,
	                            TitleType titleType, String title, String message, bool okButton, bool cancelButton,bool select_1,bool select_2, List<string> itemList1, List<string> itemList2, int curIdx1 , int curIdx2 ) {
		TextAlignment txtAlignment = TextAlignment.Center;
		_target = targetObj;
		_function = function;
		_callback = null;
		CreateDrumMsgWindow( titleType, title, message, okButton, cancelButton,select_1,select_2, itemList1, itemList2,curIdx1,curIdx2, txtAlignment);

	}
	public void SetCommonDrumDialog( Action<bool> callback,
	                                TitleType titleType, String title, String message, bool okButton, bool cancelButton, bool select_1,bool select_2, List<string> itemList1, List<string> itemList2, int curIdx1 , int curIdx2) {
		TextAlignment txtAlignment = TextAlignment.Center;
		_target = null;
		_function = string.Empty;
		_callback = callback;

		
		CreateDrumMsgWindow( titleType, title, message, okButton, cancelButton,select_1,select_2, itemList1, itemList2,curIdx1,curIdx2, txtAlignment);	
	}

	// OKボタンテキスト設定
	public void SetOKButtonTxt( string txt ) {
		_okButtonTxt = txt;
		_txtButtonOK.text = _okButtonTxt;
	}
	
	// キャンセルボタンテキスト設定
	public void SetCancelButtonTxt( string txt ) {
		SetCancelButtonTxt( txt, true );
	}
	
	/// <summary>
	/// androidBack false makes the back key leave Cancel alone (see Update).
	/// </summary>
	public void SetCancelButtonTxt( string txt, bool androidBack ) {
		_cancelButtonTxt = txt;
		_txtButtonCancel.text = _cancelButtonTxt;
		
		_androidBackCancel	= androidBack;
	}

	/// <summary>
	/// Stores suffixed text only in the backing field; the visible select label changes only when a
	/// drum selection or a drum dialog rewrites it.
	/// </summary>
	public void SetSelect1ButtonTxt( string txt, SelectIndex type ) {		
		switch (type) {
		case SelectIndex.First:
			_select1ButtonTxt = txt + "年";
			break;	
		case SelectIndex.Second:
			_select2ButtonTxt = txt + "月";
			break;
		default:
			break;
		}	
	}


	public void Dismiss() {
		Dismiss( false );
	}
	
	/// <summary>
	/// Disables every button at once so no click lands during the close animation; the destroy flag
	/// takes effect when TweenEventReceiver handles the backward tween.
	/// </summary>
	public void Dismiss( bool destroy ) {
		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;
		_buttonSelect1.isEnabled = false;
		_buttonSelect2.isEnabled = false;
		_fadeBG.enabled = false;
		_drumBG.enabled = false;
		
		_panelTweener.Play( false );
		
		_destroyOnDismiss = destroy;
		
		_isPlayingTween = true;
	}
	
	public bool IsDialogClosed() {
		return !_nullPanel.activeSelf;
	}
	
	/// <summary>
	/// The captions sent are the stored texts, so a receiver can tell which button fired. The
	/// dialog stays open until Dismiss is called.
	/// </summary>
	void OK() {
		if( _decided ) {
			return;
		}

		_decided = true;
		if( _target != null && _function.Length > 0 ) {
			_target.SendMessage(_function, _okButtonTxt);
		}

		if( _callback != null ) {
			_callback(true);
		}			

		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;
	}

	void Cancel() {
		if( _decided ) {
			return;
		}
		
		_decided = true;
		if( _target != null && _function.Length > 0 ) {
			_target.SendMessage(_function, _cancelButtonTxt);
		}

		if( _callback != null ) {
			_callback(false);
		}			

		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;
	}

	/// <summary>
	/// Reopens the year drum at the stored index and shows the backdrop that SelectDrum1 hides
	/// again.
	/// </summary>
	void InputAgeAttestationYear() {	
		_drumRollYear.BringIn(_curSelectDrum1Idx);
		_drumBG.enabled = true;
		_drumBG.cachedGameObject.SetActive(true);
		_drumRollYear.gameObject.SetActive(true);
	}


	void InputAgeAttestationMonth() {
		_drumRollMonth.BringIn(_curSelectDrum2Idx);
		_drumBG.enabled = true;
		_drumBG.cachedGameObject.SetActive(true);
		_drumRollMonth.gameObject.SetActive(true);
	}

	#region Dialogeing
	/// <summary>
	/// Forward direction: enables only the buttons the layout made visible. Backward direction:
	/// hides the panel, drops the banner, and either destroys this object or resets the captions
	/// for the next opening.
	/// </summary>
	void TweenEventReceiver() {
		_isPlayingTween = false;
		if( _panelTweener.direction == AnimationOrTween.Direction.Forward ) {
			if( _buttonOK.cachedGameObject.activeSelf) {
				_buttonOK.isEnabled = true;
			}
			if( _buttonCancel.cachedGameObject.activeSelf ) {
				_buttonCancel.isEnabled = true;
			}
			
		}
		else {
			_nullPanel.SetActive( false );
			_fadeBG.enabled = false;	// FadeBGの表示を消す
			_touchBlock.enabled = false;
			
			// TEX広告削除
			if( _texBanner != null ) {
				_texBanner.gameObject.SetActive( false );
				Destroy( _texBanner.gameObject );
				_texBanner = null;
			}
			
			if( _destroyOnDismiss == true ) {
				_target = null;
				gameObject.SetActive( false );
				NGUITools.Destroy( gameObject );
			}
			else {
				_okButtonTxt = "OK";
				_cancelButtonTxt = "Cancel";
				_androidBackCancel = true;
			}
		}
	}

	//Titleの文字セットとTitleのサイズ計算
	float SetTitle(TitleType titleType,string title,out float titleWidth)
	{
		titleWidth = 500;
		switch( titleType )
		{
		case TitleType.CommonBase:
			_nullTitleBase.gameObject.SetActive(true);
			_titleLabel.cachedGameObject.SetActive(true);
			//ここでTitleのサイズを計算
			float labelMaxW = GetMaxTxtWidth(_titleLabel,title) + 60;
			_titleLabel.text = title;
			_titleLabel.lineWidth = (int)labelMaxW;
			
			float basewidth = 200;
			// The title bar never gets narrower than 200.
			if(labelMaxW > basewidth )	{
				basewidth = labelMaxW;
			}
			
			// _titleBaseItems needs at least three entries: index 0 is stretched to the width, and
			// indexes 1 and 2 are placed at its left and right edges.
			Vector3 scale = _titleBaseItems[0].localScale;
			scale.x = basewidth;
			_titleBaseItems[0].localScale = scale;
			
			Vector3 pos = _titleBaseItems[1].localPosition;
			pos.x = - ( basewidth / 2 );
			_titleBaseItems[1].localPosition = pos;
			
			pos = _titleBaseItems[2].localPosition;
			pos.x = basewidth / 2;
			_titleBaseItems[2].localPosition = pos;
			
			titleWidth = basewidth + 20f;
			//タイトル文字列の位置下部調整と戻り値の距離
			Vector3 vPos = _nullTitleBase.transform.localPosition;
			vPos.y = -20;
			_nullTitleBase.transform.localPosition = vPos;
			vPos = _titleLabel.cachedTransform.localPosition;
			vPos.y = -27;
			_titleLabel.cachedTransform.localPosition = vPos;
			
			return (20f + scale.y + 10f);
		case TitleType.None:
			_nullTitleBase.gameObject.SetActive(false);
			_titleLabel.cachedGameObject.SetActive(false);
			titleWidth = 0;
			return 30;
		}
		return 0;
	}



	//メッセージウィンドウの生成

	void CreateMsgWindow( TitleType titleType,string title,string message,bool okButton,bool cancelButton, TextAlignment alignment ) {
		
		// NGUIパネルを表示状態に
		_nullPanel.SetActive(true);
		
		_decided = false;
		
		float		dialogHeight	= 0f;
		float		dialogWidth		= 550f;
		Vector3		vPos;
		float titleWidth = 0;

		
		dialogHeight += SetTitle(titleType,title,out titleWidth);
		//タイトルの横幅を取得しておく
		if(titleWidth > dialogWidth)
		{
			dialogWidth = titleWidth;
		}

		// Width is capped at 850 after the title step and again after the message step.
		if(dialogWidth > 850)
		{
			dialogWidth = 850;
		}
		// 文字列からメッセージラベルを作成
		dialogHeight += 15f;
		//メッセージの表示
		message = message.Replace("\\n", "\n");
		_txtMessage.text = message;
		if( message.Length > 0 ) {
			_txtMessage.enabled = true;
			// メッセージ表示位置を調整
			vPos = _txtMessage.cachedTransform.localPosition;
			vPos.y = -dialogHeight;
			_txtMessage.cachedTransform.localPosition = vPos;
			
			float maxW = 0;
			maxW = GetMaxTxtWidth(_txtMessage, message);
			
			maxW += 70; //テキストの横幅にあわせてパネルのサイズ変更
			if(maxW > dialogWidth) {
				dialogWidth = maxW;
			}
			
			if(dialogWidth > 850) {
				dialogWidth = 850;
			}
			
			// lineWidth is set before the line count is read, so wrapped lines are counted too.
			_txtMessage.lineWidth = (int) dialogWidth;

			
			// 行数取得して高さ決める
			string[] split = _txtMessage.processedText.Split( new char[]{'\n'} );
			
			dialogHeight += _txtMessage.cachedTransform.localScale.y * split.Length;

			dialogHeight += 15f;
			
			if( alignment == TextAlignment.Left ) {
				_txtMessage.pivot = UIWidget.Pivot.TopLeft;
				vPos.x = -(_txtMessage.lineWidth / 2f);
			}
			else if( alignment == TextAlignment.Right ) {
				_txtMessage.pivot = UIWidget.Pivot.TopRight;
				vPos.x = _txtMessage.lineWidth / 2f;
			}
			else {
				_txtMessage.pivot = UIWidget.Pivot.Top;
				vPos.x = 0f;
			}
		}
		dialogHeight += 25f;
	
		// ボタン配置
		if( okButton == true ) {
			_buttonOK.cachedGameObject.SetActive( true );
			_buttonOK.isEnabled = true;
			_txtButtonOK.text = _okButtonTxt;
		}
		else {
			_buttonOK.cachedGameObject.SetActive( false );
		}
		
		if( cancelButton == true ) {
			_buttonCancel.cachedGameObject.SetActive( true );
			_buttonCancel.isEnabled = true;
			_txtButtonCancel.text = _cancelButtonTxt;
		}
		else {
			_buttonCancel.cachedGameObject.SetActive( false );
		}
		
		if( okButton || cancelButton ) {
			vPos = _nullButtons.localPosition;
			vPos.y = -dialogHeight ;
			_nullButtons.localPosition = vPos;
			
			dialogHeight += _buttonOK.cachedTransform.localScale.y + 10f;
			dialogHeight += 10f;
			
			float okPosX = 0f;
			float cancelPosX = 0f;
			
			// With both buttons, OK sits at +120 and Cancel at -120; a lone button stays centered
			// at 0.
			if( okButton == true && cancelButton == true ) {
				float		buttonDistX		= 120f;
				okPosX = buttonDistX;
				cancelPosX = -buttonDistX;
			}
			
			if( okButton == true ) {
				vPos = _buttonOK.cachedTransform.localPosition;
				vPos.x = okPosX;
				_buttonOK.cachedTransform.localPosition = vPos;
			}
			
			if( cancelButton == true ) {
				vPos = _buttonCancel.cachedTransform.localPosition;
				vPos.x = cancelPosX;
				_buttonCancel.cachedTransform.localPosition = vPos;
			}
			
			dialogHeight += 30f;
		}
		
		// パネルサイズ調整
		Vector3		vScale	= _transBase.localScale;
		// The extra 50 is padding around the content width. _nullItems is then raised by half the
		// height, centering the top-down layout on the panel.
		vScale.x = dialogWidth + 50;
		vScale.y = dialogHeight;
		_transBase.localScale = vScale;
		
		// ダイアログ表示位置調整
		vPos = _nullItems.localPosition;
		vPos.y = vScale.y / 2;
		_nullItems.localPosition = vPos;
		
		// FadeBG有効
		_fadeBG.enabled = true;
		_touchBlock.enabled = true;
		_nullPanel.SetActive(true);		
		
		// ダイアログ表示
		_panelTweener.Play( true );
		
		_destroyOnDismiss = false;
		
		_isPlayingTween = true;
	}
	
	/// <summary>
	/// Same layout as CreateMsgWindow, plus the two picker buttons and a freshly loaded drum
	/// prefab.
	/// </summary>
	void CreateDrumMsgWindow( TitleType titleType,string title,string message,bool okButton,bool cancelButton,bool select_1,bool select_2,List<string> itemList_1,List<string> itemList_2,int curIdx1,int curIdx2, TextAlignment alignment ) {
		
		// NGUIパネルを表示状態に
		_nullPanel.SetActive(true);
		
		_decided = false;
		
		float		dialogHeight	= 0f;
		float		dialogWidth		= 550f;
		Vector3		vPos;
		float titleWidth = 0;

		// The lists are cleared and refilled with the suffixed items on each opening.
		_selectItemList1.Clear();
		_selectItemList2.Clear();
		for(int i = 0; i < itemList_1.Count; i++) {
			_selectItemList1.Add( itemList_1[i] + "年");
		}
		
		for(int i = 0; i < itemList_2.Count; i++) {
			_selectItemList2.Add( itemList_2[i] + "月");
		}

		
		dialogHeight += SetTitle(titleType,title,out titleWidth);
		//タイトルの横幅を取得しておく
		if(titleWidth > dialogWidth)
		{
			dialogWidth = titleWidth;
		}
		
		if(dialogWidth > 850)
		{
			dialogWidth = 850;
		}
		// 文字列からメッセージラベルを作成
		dialogHeight += 15f;
		//メッセージの表示
		message = message.Replace("\\n", "\n");
		_txtMessage.text = message;
		if( message.Length > 0 ) {
			_txtMessage.enabled = true;
			// メッセージ表示位置を調整
			vPos = _txtMessage.cachedTransform.localPosition;
			vPos.y = -dialogHeight;
			_txtMessage.cachedTransform.localPosition = vPos;
			
			float maxW = 0;
			maxW = GetMaxTxtWidth(_txtMessage, message);
			
			maxW += 70; //テキストの横幅にあわせてパネルのサイズ変更
			if(maxW > dialogWidth) {
				dialogWidth = maxW;
			}
			
			if(dialogWidth > 850) {
				dialogWidth = 850;
			}
			
			_txtMessage.lineWidth = (int) dialogWidth;
			
			
			// 行数取得して高さ決める
			string[] split = _txtMessage.processedText.Split( new char[]{'\n'} );

			dialogHeight += _txtMessage.cachedTransform.localScale.y * split.Length;
			
			dialogHeight += 15f;
			
			if( alignment == TextAlignment.Left ) {
				_txtMessage.pivot = UIWidget.Pivot.TopLeft;
				vPos.x = -(_txtMessage.lineWidth / 2f);
			}
			else if( alignment == TextAlignment.Right ) {
				_txtMessage.pivot = UIWidget.Pivot.TopRight;
				vPos.x = _txtMessage.lineWidth / 2f;
			}
			else {
				_txtMessage.pivot = UIWidget.Pivot.Top;
				vPos.x = 0f;
			}
		}
		dialogHeight += 25f;
		
		// ボタン配置
		if( okButton == true ) {
			_buttonOK.cachedGameObject.SetActive( true );
			_buttonOK.isEnabled = true;
			_txtButtonOK.text = _okButtonTxt;
		}
		else {
			_buttonOK.cachedGameObject.SetActive( false );
		}
		
		if( cancelButton == true ) {
			_buttonCancel.cachedGameObject.SetActive( true );
			_buttonCancel.isEnabled = true;
			_txtButtonCancel.text = _cancelButtonTxt;
		}
		else {
			_buttonCancel.cachedGameObject.SetActive( false );
		}
		
		if( okButton || cancelButton ) {
			vPos = _nullButtons.localPosition;
			vPos.y = -dialogHeight;
			_nullButtons.localPosition = vPos;
			
			dialogHeight += _buttonOK.cachedTransform.localScale.y + 10f;
			dialogHeight += 10f;
			
			float okPosX = 0f;
			float cancelPosX = 0f;
			
			if( okButton == true && cancelButton == true ) {
				float		buttonDistX		= 120f;
				okPosX = buttonDistX;
				cancelPosX = -buttonDistX;
			}
			
			if( okButton == true ) {
				vPos = _buttonOK.cachedTransform.localPosition;
				vPos.x = okPosX;
				_buttonOK.cachedTransform.localPosition = vPos;
			}
			
			if( cancelButton == true ) {
				vPos = _buttonCancel.cachedTransform.localPosition;
				vPos.x = cancelPosX;
				_buttonCancel.cachedTransform.localPosition = vPos;
			}
			
			dialogHeight += 30f;
		}

		if( select_1 == true )
		{
			_buttonSelect1.cachedGameObject.SetActive( true );
			_buttonSelect1.isEnabled = true;
			_curSelectDrum1Idx = curIdx1;
			// Indexing throws if curIdx1 is outside itemList_1, and likewise curIdx2 for the
			// second list.
			_select1ButtonTxt = _selectItemList1[_curSelectDrum1Idx];
			_txtButtonSelect1.text = _select1ButtonTxt;
		}
		else{
			_buttonSelect1.cachedGameObject.SetActive( false);
		}

		if( select_2 == true )
		{
			_buttonSelect2.cachedGameObject.SetActive( true );
			_buttonSelect2.isEnabled = true;
			_curSelectDrum2Idx = curIdx2;
			_select2ButtonTxt = _selectItemList2[_curSelectDrum2Idx];
			_txtButtonSelect2.text = _select2ButtonTxt;
		}
		else{
			_buttonSelect2.cachedGameObject.SetActive( false);
		}


		if( select_1 || select_2 )
		{
			// ドラム用のラベルグループを表示
			GameObject drumObj = NGUITools.AddChild( this.gameObject, Resources.Load ("2D/Prefab/Shop/Panel_DrumRoll_AgeSelect") as GameObject);
			drumObj.name = "Panel_DrumRoll_AgeSelect";
			Transform drumRoot_1 = drumObj.transform.FindChild("DrumRoot01");
			
			//getcomponentでゲームオブジェクトにアタッチされているconponentを取得
			_drumRollYear = drumRoot_1.GetComponent<DrumRoll>();
			
			Transform drumRoot_2 = drumObj.transform.FindChild("DrumRoot02");
			_drumRollMonth = drumRoot_2.GetComponent<DrumRoll>();
			
			String itemPrefab = "2D/Prefab/Party/DrumRollItem_Short";
			// The drums call back into this object by the method names SelectDrum1 and
			// SelectDrum2, so renaming those methods breaks the link.
			_drumRollYear.Initialize (_selectItemList1, _curSelectDrum1Idx, gameObject, "SelectDrum1", itemPrefab);
			_drumRollMonth.Initialize (_selectItemList2, _curSelectDrum2Idx, gameObject, "SelectDrum2", itemPrefab);

			// The drums stay hidden until InputAgeAttestationYear or InputAgeAttestationMonth
			// brings them in.
			_drumRollYear.gameObject.SetActive(false);
			_drumRollMonth.gameObject.SetActive(false);
		}
		
		// パネルサイズ調整
		Vector3		vScale	= _transBase.localScale;
		vScale.x = dialogWidth + 50;
		vScale.y = dialogHeight;
		_transBase.localScale = vScale;
		
		// ダイアログ表示位置調整
		vPos = _nullItems.localPosition;
		vPos.y = vScale.y / 2;
		_nullItems.localPosition = vPos;
		
		// FadeBG有効
		_fadeBG.enabled = true;
		_touchBlock.enabled = true;
		_nullPanel.SetActive(true);		
		
		// ダイアログ表示
		_panelTweener.Play( true );
		
		_destroyOnDismiss = false;
		
		_isPlayingTween = true;
	}
	


	/// <summary>
	/// Returns the widest line in label-scaled units. Text is split on CR, LF and literal
	/// backslash-n, with empty pieces dropped, and NGUI color tags such as six-hex-digit codes in
	/// brackets or [-] are removed before measuring. For example, a printed size of 10 at scale.x
	/// 24 gives 240; empty text gives 0.
	/// </summary>
	public static float GetMaxTxtWidth(UILabel label ,string txt)
	{
		float maxWidth = 0;
		float scaleWidth = label.cachedTransform.localScale.x;
		string[] line = new string[]{"\r","\n","\\n"};
		string[] arrowTxt = txt.Split(line,StringSplitOptions.RemoveEmptyEntries);
		string calcTxt = string.Empty;
		Vector2 size;
		float width = 0;
		for(int i = 0 ; i< arrowTxt.Length ;i++)
		{
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(\[[0-9a-fA-F]{6}\])|(\[-\])");
			calcTxt = regex.Replace(arrowTxt[i], string.Empty);
			
			size = label.font.CalculatePrintedSize(calcTxt,true,UIFont.SymbolStyle.None );
			width = scaleWidth * size.x;
			if(width > maxWidth)
				maxWidth = width;
		}
		return maxWidth;
	}

	/// <summary>
	/// When the last year item is chosen, a month index at or past the current server month is
	/// pulled back to nowMonth - 1. For example, with server month 4, index 5 becomes 3, and the
	/// month label is rewritten.
	/// </summary>
	private void SelectDrum1( DrumRollItem selectedItem ) {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		int idx = selectedItem.GetIndex ();
		_curSelectDrum1Idx = idx;

		if(_selectItemList1.Count-1 == _curSelectDrum1Idx){
			DateTime time = DataManager.getDateTime(DataManager.getServerTime());
			int nowMonth = time.Month;
	
			if (_curSelectDrum2Idx >= nowMonth)
			{
				_curSelectDrum2Idx = nowMonth - 1;
				if(_curSelectDrum2Idx < 0)
				{
					_curSelectDrum2Idx = 0;
				}
			
				if(_selectItemList2.Count > _curSelectDrum2Idx)
				{
					_select2ButtonTxt = _selectItemList2[_curSelectDrum2Idx];
					_txtButtonSelect2.text = _select2ButtonTxt;
				}
				
			}
		}
		if(_selectItemList1.Count > _curSelectDrum1Idx)
		{
			_select1ButtonTxt = _selectItemList1[_curSelectDrum1Idx];
			_txtButtonSelect1.text = _select1ButtonTxt;
		}
		
		_drumBG.enabled = false;
		_drumBG.cachedGameObject.SetActive(false);
		_drumRollYear.Dismiss( false, null );
	}
	
	private void SelectDrum2( DrumRollItem selectedItem ) {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		int idx = selectedItem.GetIndex ();
		
		// The same limit applies to a newly picked month while the year drum sits on its last
		// item: with server month 4, index 6 becomes 3.
		if(_selectItemList1.Count-1 == _curSelectDrum1Idx){
			DateTime time = DataManager.getDateTime(DataManager.getServerTime());
			int nowMonth = time.Month;
			
			if (idx >= nowMonth)
			{
				idx = nowMonth - 1;
				if(idx < 0)
				{
					idx = 0;
				}
			}

		}


		_curSelectDrum2Idx = idx;

		if(_selectItemList2.Count > _curSelectDrum2Idx)
		{
			_select2ButtonTxt = _selectItemList2[_curSelectDrum2Idx];
			_txtButtonSelect2.text = _select2ButtonTxt;
		}

		_drumBG.enabled = false;
		_drumBG.cachedGameObject.SetActive(false);
		_drumRollMonth.Dismiss( false, null );
	}

	/// <summary>
	/// Returns the stored drum index, not a text, for the given side; any other value returns 0.
	/// </summary>
	public int getSelectButtonTxt ( SelectIndex type ){
		int drumIdx = 0;
		switch(type)
		{
		case SelectIndex.First:
			drumIdx = _curSelectDrum1Idx;
			break;
		case SelectIndex.Second:
			drumIdx = _curSelectDrum2Idx;
			break;
		default:
			break;
		}	
		return drumIdx;
	}

	/// <summary>
	/// Stores the index only; the button labels keep their text until a drum selection or a new
	/// drum dialog sets them.
	/// </summary>
	public void setCurrentIdx_1 ( int idx ){
		_curSelectDrum1Idx = idx;
	}

	public void setCurrentIdx_2 ( int idx ){
		_curSelectDrum2Idx = idx;
	}




	#endregion
}
