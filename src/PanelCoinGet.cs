/*
 * Popup announcing casino coins won, with up to two buttons that report a bool to a callback.
 * Initialize fills the texts and shows or centers the buttons. BringIn plays the tween forward and
 * arms the callback, and a tap or the Android back key then picks one result. Dismiss plays the
 * tween backward, and the tween's end event destroys the object only when destruction was asked
 * for.
 */
using UnityEngine;

public class PanelCoinGet : MonoBehaviour
{
	// ===========================================================================
	// Public

	// トゥイーナー
	public UITweener	_tweener = null;

	// タッチブロック
	public GameObject	_touchBlock = null;

	// ===========================================================================
	// public method

	private System.Action<bool>	_callback;
	private bool _destroy;
	/// <summary>
	/// Set by the first tap and reset by BringIn, so repeat taps are ignored until the panel is
	/// brought in again.
	/// </summary>
	private bool _selected;

	void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	/// <summary>
	/// Android back counts as OK only while the tween is set forward and a callback is armed.
	/// </summary>
	void Update()
	{
		// AndroidのBACK
		if (SequenceManager.IsAndroidBack() &&
		    !SequenceManager.GetBlockFlag() &&
		    _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward)
		{
			OnTapOK();
		}
	}

	public void Initialize( GameObject parent, int getCoin, bool ok_button, bool cancel_button )
	{
		_parent		= parent;

		// ボタン表示非表示
		int button_num = 0;
		if( ok_button == true ){
			button_num++;
		}
		if( cancel_button == true ){
			button_num++;
		}
		_nullButton01.SetActive( ok_button );
		_nullButton02.SetActive( cancel_button );
		// With exactly one button shown, that button moves to the origin to sit centered. With two
		// buttons or none, positions are untouched.
		if( button_num == 1 ){
			if( ok_button == true ){
				_nullButton01.transform.localPosition = new Vector3(0,0,0);
			}
			else{
				_nullButton02.transform.localPosition = new Vector3(0,0,0);
			}
		}

		// 文言
		_labelTitle.text			= "カジノコイン"+ getCoin +"枚獲得！";
		_labelTitle_Shadow.text		= _labelTitle.text;
		_labelDescription.text		= "おめでとうございます！\n全てのチャレンジアップに成功しました！";
		_labelDescription_Shadow.text = _labelDescription.text;
		_labelButton01.text			= "再挑戦";
		_labelButton02.text			= "終了";
	}
	
	
	public void SetOKButtonLabel( string text )
	{
		_labelButton01.text = text;
	}

	public void SetCancelButtonLabel( string text )
	{
		_labelButton02.text = text;
	}

	public void Release()
	{
		Dismiss(false);
	}

	void OnTapCancel()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_callback.Invoke(false);
	}
	
	/// <summary>
	/// OK hides the panel without destroying it before calling back with true. Cancel leaves the
	/// panel on screen for the callback to handle.
	/// </summary>
	void OnTapOK()
	{
		if(_selected){
			return;
		}
		_selected = true;
		Release();
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_callback.Invoke(true);
	}

	/// <summary>
	/// A null callback keeps the one from an earlier BringIn.
	/// </summary>
	public void BringIn(System.Action<bool> callback)
	{
		if(callback != null){
			_callback = callback;
		}
		_touchBlock.SetActive(true);
		_tweener.ResetForward();
		_tweener.Play (true);
		_selected = false;
	}

	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play (false);
		_destroy = destroy;
	}

	/// <summary>
	/// Runs when the tween ends. It destroys the object only after Dismiss(true) and a backward
	/// play, so a hide through Release keeps the object.
	/// </summary>
	void TweenEventReceiver()
	{
		if(!_destroy){ return; }

		if(_tweener.direction != AnimationOrTween.Direction.Forward){
			this.gameObject.SetActive(false);
			NGUITools.Destroy(this.gameObject);
		}
	}
	
	// ===========================================================================
	// デザイン部分

	// EFFECT
	public GameObject[]	_nullEffect = null;
	
	// -------------------------
	// Title
	public UILabel				_labelTitle = null;
	public UILabel				_labelTitle_Shadow = null;
	// Description
	public UILabel				_labelDescription = null;
	public UILabel				_labelDescription_Shadow = null;

	// ボタンのラベル
	public UILabel				_labelButton01 = null;
	public UILabel				_labelButton02 = null;	
	
	// ボタンのnull
	public GameObject			_nullButton01 = null;
	public GameObject			_nullButton02 = null;

	// ===========================================================================
	// member

	GameObject _parent;
}
