/*
 * Hosts the casino menu. After Initialize, Update steps through LoadRequest, LoadWait and Init on
 * three successive frames, then shows the top menu with this object as its message target. The top
 * menu's SelectGame and TradeShop messages arrive here. SelectGame builds the game list panel on
 * first use and re-shows it later, while TradeShop and RuleInfo each open one web dialog at a
 * time.
 */
using UnityEngine;

/// <summary>
/// カジノの選択メニュー
/// </summary>
public class PanelCasinoMenu : MonoBehaviour
{
	/// <summary>
	/// ステート
	/// </summary>
	public enum PartyMenuState
	{
		LoadRequest = 0,
		LoadWait,
		Init,
		Update,
	}

	/// <summary>
	/// ウィンドウ種類
	/// </summary>
	public enum WindowType
	{
		Top = 0,
	}

	public GameObject _nullWindow;						//親オブジェクト
	public GameObject _nullGameList;					//ゲーム一覧親オブジェクト
	public CasinoMenuTop _menuTop;						//メニュートップ

	PartyMenuState _state;
	PartyManager _partyManager;

	public string[] WindowName = {"PartyMenuTop", "PartyMenuSelectGame", "PartyMenuTradeShop"};
	WindowType _windowType;
	GameObject _parentObj;
	PanelCasinoList _casinoList;

	bool _isShopOpen = false;
	bool _isInfoOpen = false;
	void Awake()
	{
		_parentObj		= null;
	}

	void Update()
	{
		// _state starts at LoadRequest, its zero value, so this sequence also runs if Initialize
		// is never called.
		switch( _state )
		{
		//ウィンドウロードリクエスト
		case PartyMenuState.LoadRequest:
			_state = PartyMenuState.LoadWait;
			break;

		//ウィンドウロード完了待ち
		case PartyMenuState.LoadWait:
			_state = PartyMenuState.Init;
			break;

		//初期化
		case PartyMenuState.Init:
			{
				InitWindow();
				_state = PartyMenuState.Update;
			}
			break;

		case PartyMenuState.Update:
			break;

		default:
			break;
		}

	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize( GameObject parent )
	{
		_parentObj = parent;
		_state = PartyMenuState.LoadRequest;
	}

	/// <summary>
	/// Closes whichever of the two windows exists; the list switches off its own input before
	/// hiding.
	/// </summary>
	public void Dissmiss()
	{
		if ( _menuTop != null )
		{
			_menuTop.setEnableButton( false );
			_menuTop.Dismiss();
		}
		if ( _casinoList != null )
		{
			_casinoList.Dismiss();
		}

	}

	public void InitWindow()
	{
		// Reactivates the top menu if it was hidden, then resets its back-press guard through
		// Initialize before starting the show tween.
		if ( _menuTop != null && !_menuTop.gameObject.activeSelf ) _menuTop.gameObject.SetActive(true);
		_menuTop.Initialize( gameObject );
		_menuTop.BringIn();
	}

	public void setNextScene( WindowType next )
	{
		_menuTop.Dismiss();
		_windowType = next;
	}

	void SelectGame()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if ( _casinoList == null )
		{
			GameObject obj = NGUITools.AddChild(_nullGameList, Resources.Load("2D/Prefab/Map/Panel_CasinoList") as GameObject);
			_casinoList = obj.GetComponent<PanelCasinoList>();
			// With null info, the list's info-open guards never block.
			_casinoList.Initialize( gameObject, null );
			_menuTop.Dismiss();
		}
		else
		{
			_menuTop.Dismiss();
			_casinoList.gameObject.SetActive(true);
			_casinoList.BringIn();
		}
	}

	void TradeShop()
	{
		// The flag blocks a second shop dialog until the callback clears it; RuleInfo uses its own
		// flag the same way, so the two dialogs are independent.
		if ( _isShopOpen == true ) return;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		_isShopOpen = true;
		GameObject obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		obj.name = "Panel_Web";
		PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog>();

		string title = string.Empty;
		string url = "web/casino/shop";

		// The callback closes the dialog, allows it to be reopened and marks news as shown. The
		// this == null check covers a menu destroyed while the dialog was open.
		webDialog.SetWebViewDialog( ( bool sel ) =>
		{
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if ( this == null )  return;
			if ( webDialog == null )  return;
			webDialog.Dismiss( true );
			webDialog = null;
			_isShopOpen = false;
			DataManager.session.setNewsShown();
		}, title, DataManager.accessor.getWebURL( url ) );
	}

	void RuleInfo()
	{
		if ( _isInfoOpen == true ) return;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		_isInfoOpen = true;
		GameObject obj = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		obj.name = "Panel_Web";
		PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog>();

		string title = string.Empty;
		string url = "web/casino";

		webDialog.SetWebViewDialog( ( bool sel ) =>
         {
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if ( this == null )  return;
			if ( webDialog == null )  return;
			webDialog.Dismiss( true );
			webDialog = null;
			_isInfoOpen = false;
			DataManager.session.setNewsShown();
         }, title, DataManager.accessor.getWebURL( url ) );
	}
}
