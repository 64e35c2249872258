/*
 * Runs the casino top menu window, whose buttons stay disabled from Awake and Initialize until the
 * show tween finishes forward. Taps are forwarded by SendMessage to the parent object passed to
 * Initialize. Dismiss disables the buttons and plays the tween backward, and FinishTween then
 * hides the window. The Android back key sends "Close" to that parent only once, so Initialize
 * must run before Back, SelectGame or TradeShop can be reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class CasinoMenuTop : MonoBehaviour
{
	/// <summary>
	/// ボタンの種類
	/// </summary>
	public enum ButtonType
	{
		SelectGame,
		TradeShop
	}
	public UITweener _tween;
	public UILabel _titleName;				//ウィンドウ名
	public UIButton[] _buttons;		
	GameObject _nullCommonDialog;
	PanelCommonDialog _commonDialog;
	List<string> _spriteName = new List<string>();
	List<string> _spriteSupName = new List<string>();
	GameObject _parentObj;
	/// <summary>
	/// Set by the first Back call, so later back presses send no further Close until Initialize
	/// clears it again.
	/// </summary>
	bool _decide;

	void Awake()
	{
		_parentObj	= null;
		for( int i=0; i<_buttons.Length; i++ )
		{
			_buttons[i].isEnabled = false;
		}
	}

	void Update()
	{
		if ( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max )
		{
			Back();
		}
	}

	/// <summary>
	/// メニュートップのインスタンス化
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize( GameObject parent )
	{
		_parentObj	= parent;
		_decide		= false;
		setEnableButton( false );
	}

	public void setEnableButton( bool flag )
	{
		if ( _buttons == null ) return;
		for (int i = 0; i < _buttons.Length; i++)
		{
			if (_buttons[i] != null)
			{
				_buttons[i].isEnabled = flag;
			}
		}
	}

	void Back()
	{
		if (_decide) return;
		_decide = true;
		_parentObj.SendMessage( "Close" );
	}

	/// <summary>
	/// アニメーション開始
	/// </summary>
	public void BringIn()
	{
		gameObject.SetActive(true);
		_tween.Play( true );
	}

	/// <summary>
	/// 一定時間後消去
	/// </summary>
	public void Dismiss()
	{
		setEnableButton( false );
		_tween.Play( false );
	}

	#region COMMON_DIALOG

	private void CreateCommonDialog()
	{
		// Finds the holder object once and creates the dialog panel under it only if none exists
		// yet, so repeated calls reuse one dialog.
		if ( _nullCommonDialog == null ) {
			_nullCommonDialog = GameObject.Find( "Null_CommonDialog" );
		}
		if ( _commonDialog == null ) {
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	#endregion

	/// <summary>
	/// アニメーションが一定時間経過したら
	/// tweenスクリプトからメッセージが届く
	/// </summary>
	private void FinishTween()
	{
		// A forward finish means the show has ended, so the buttons open; a backward finish means
		// Dismiss has ended, so the window hides.
		if (_tween.direction == AnimationOrTween.Direction.Forward)
		{
			setEnableButton( true );
		}
		else
		{
			// 破棄
			gameObject.SetActive( false );
		}
	}

	public bool isCommonDialog()
	{
		return ( _commonDialog != null );
	}

	private void SelectGame()
	{
		_parentObj.SendMessage("SelectGame");
	}

	private void TradeShop()
	{
		_parentObj.SendMessage("TradeShop");
	}

}
