/*
 * Runs a menu window that offers party, shop, stage select and stamp rally choices plus close, and
 * reports the choice through a callback. InitWindow fills the party count and point labels, then
 * calls BringIn to play the tween forward. Each selection handler disables all buttons and sets
 * _decided, which blocks further presses and the Android back key. It then passes the choice to
 * the callback or dismisses the window itself. After a reverse tween, TweenEnd destroys the object
 * or only hides the window, as chosen by Dismiss.
 */
using UnityEngine;

public class PanelConquestHome : MonoBehaviour
{
	public enum ConquestHomeSelectType
	{
		OK = 0,
		Cancel,

		Party,
		Shop,
		StageSelect,
		StampRally,

		Close,

		Max,
	}


	public GameObject	_panelWindow;		// ウィンドウ.
	public Transform	_btnClose;			// 閉じるボタン.
	public Transform	_btnRoot;			// ボタンの親オブジェクト.
	public UIButton[]	_button;			// ボタンコライダー.
	public UITweener	_tweener;			// ウィンドウ表示・非表示Tween.
	public UILabel		_partyNum;			// 現在のパーティ数.
	public UILabel		_points;			// 現在のポイント数.
	public UIButton		_changeButton;		// 陣営チェンジボタンコライダー.
	public Collider		_touchBlock;		// ウィンドウの背景のタッチをブロックするコライダー.

	private MapTextureManager							_texManager;		// マップテクスチャ.
	private readonly Color _btnColorRed			= new Color( 0.81f, 0.03f, 0.21f, 1f );	// ボタンの赤色.
	private readonly Color _btnColorGreen		= new Color( 0.56f, 1f, 0.24f, 1f );	// ボタンの緑色.
	private readonly Color _txtColorRed			= new Color( 0.12f, 0f, 0f, 1f );		// テキストの赤色.
	private readonly Color _txtColorGreen		= new Color( 0.06f, 0.2f, 0.3f, 1f );	// テキストの青色.

	/// <summary>
	/// Set by any selection and cleared by BringIn or EnableButtons; while set, every selection
	/// handler returns at once.
	/// </summary>
	private bool													_decided;		// 決定したかどうか.
	/// <summary>
	/// Read by TweenEnd after the hide tween; Awake defaults it to true, InitWindow resets it to
	/// false and Dismiss sets it from its argument.
	/// </summary>
	private bool													_destroyOnDismiss;	// ウィンドウを消す時にオブジェクトも破棄するか.
	private bool													_isPlayingTween;	// Tween再生中かどうか.
	private bool													_isShowingFirstDesc;
	private System.Action<ConquestHomeSelectType>		_callback;		// ウィンドウの選択結果を受け取るコールバック.

	private GameObject												_nullCommonDialog;
	private PanelCommonDialog										_commonDialog;


	void Awake()
	{
		_panelWindow.SetActive( false );
		_touchBlock.enabled = false;

		_decided = false;
		_destroyOnDismiss = true;
		_isPlayingTween = false;
		_isShowingFirstDesc = false;
	}


	void Update()
	{
		// Android戻るボタン.
		if( SequenceManager.IsAndroidBack() )
		{
			// Back acts as Close only when input is not blocked, the window is visible, nothing
			// has been chosen and no tween or first description is in progress.
			if( !SequenceManager.GetBlockFlag() &&
				this.gameObject.activeSelf &&
				_panelWindow.activeSelf )
			{
				if( _decided == false &&
					_isPlayingTween == false &&
					_isShowingFirstDesc == false )
				{
					Close();
				}
			}
		}
	}

	void OnDisable()
	{
	}


	/// <summary>
	/// ウィンドウの初期化。
	/// </summary>
	/// <param name="mapTexManager">マップテクスチャ。</param>
	/// <param name="callback">結果を受け取るあのアレだよろしくねメソッド。</param>
	public void InitWindow( MapTextureManager mapTexManager, bool dispChange, System.Action<ConquestHomeSelectType> callback )
	{
		_panelWindow.SetActive( true );
		_touchBlock.enabled = true;
		
		_texManager = mapTexManager;
		_callback = callback;

		_destroyOnDismiss = false;
		_isPlayingTween = false;
		_isShowingFirstDesc = false;


		for( int i = 0; i < _button.Length; ++i )
		{
			_button[i].isEnabled = true;
		}

		// The change button's enabled state follows dispChange.
		_changeButton.isEnabled = dispChange;

		//パーティ表示.
		int partyCnt = 0;
		// Counts party forms whose isEnable is set and shows them against
		// PartyManager._maxPartySetNum, as in 3/5.
		for( int i = 0; i < DataManager.conquest.forms.Length; ++i )
		{
			if( DataManager.conquest.GetPartyForm(i).isEnable )
			{
				++partyCnt;
			}
		}

		_partyNum.text = partyCnt.ToString() + "/" + PartyManager._maxPartySetNum.ToString() + "部隊";

		//利用可能ポイント表示.
		System.Int32 conqPoint = 17;
		// Reads the count of item code 17 and caps the displayed value at 9999999.
		int sumPoint = DataManager.user.player.GetItemNum( (ItemCode)conqPoint );

		if( sumPoint > 9999999 )
		{
			sumPoint = 9999999;
		}

		_points.text = sumPoint.ToString() + " pts";
		
		BringIn();
	}


	/// <summary>
	/// ウィンドウが表示状態になります。
	/// </summary>
	public void BringIn()
	{
		_panelWindow.SetActive( true );
		_touchBlock.enabled = true;
		_tweener.Play( true );
		_isPlayingTween = true;
		_decided = false;
	}


	/// <summary>
	/// ウィンドウが非表示状態になります。
	/// </summary>
	/// <param name="destroy">ウィンドウが消える時に、ウィンドウオブジェクトも破棄するかどうか。</param>
	public void Dismiss( bool destroy )
	{
		_tweener.Play( false );
		_isPlayingTween = true;
		_destroyOnDismiss = destroy;
	}


	/// <summary>
	/// ウィンドウを破棄します。
	/// </summary>
	public void DestroyWindow()
	{
		this.gameObject.SetActive( false );
		_texManager = null;
		_callback = null;
		NGUITools.Destroy( this.gameObject );
	}


	/// <summary>
	/// 決定を再び受け付けるようにします。
	/// </summary>
	public void EnableButtons()
	{
		// Needed after a callback that leaves the window open, because otherwise all buttons stay
		// disabled and _decided blocks every handler.
		for( int i = 0; i < _button.Length; ++i )
		{
			_button[i].isEnabled = true;
		}

		_decided = false;
	}


	void SelectParty()
	{
		if( _decided )
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		
		for( int i = 0; i < _button.Length; ++i )
		{
			_button[i].isEnabled = false;
		}

		_decided = true;
		
		// Without a callback the window dismisses itself and is destroyed when the hide tween
		// ends; with one, the caller decides what follows.
		if( _callback == null )
		{
			Dismiss( true );
		}
		else
		{
			ConquestHomeSelectType type = ConquestHomeSelectType.Party;
			_callback( type );
		}
	}

	
	void SelectShop()
	{
		if( _decided )
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		
		for( int i = 0; i < _button.Length; ++i )
		{
			_button[i].isEnabled = false;
		}

		_decided = true;
		
		if( _callback == null )
		{
			Dismiss( true );
		}
		else
		{
			ConquestHomeSelectType type = ConquestHomeSelectType.Shop;
			_callback( type );
		}
	}


	void SelectStage()
	{
		if( _decided )
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		
		for( int i = 0; i < _button.Length; ++i )
		{
			_button[i].isEnabled = false;
		}

		_decided = true;
		
		if( _callback == null )
		{
			Dismiss( true );
		}
		else
		{
			ConquestHomeSelectType type = ConquestHomeSelectType.StageSelect;
			_callback( type );
		}
	}


	void SelectStamp()
	{
		if( _decided )
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		
		for( int i = 0; i < _button.Length; ++i )
		{
			_button[i].isEnabled = false;
		}

		_decided = true;
		
		if( _callback == null )
		{
			Dismiss( true );
		}
		else
		{
			ConquestHomeSelectType type = ConquestHomeSelectType.StampRally;
			_callback( type );
		}
	}


	void Close()
	{
		if( _decided )
		{
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
		
		for( int i = 0; i < _button.Length; ++i )
		{
			_button[i].isEnabled = false;
		}


		_decided = true;
		
		if( _callback == null )
		{
			Dismiss( true );
		}
		else
		{
			ConquestHomeSelectType type = ConquestHomeSelectType.Close;
			_callback( type );
		}
	}


	/// <summary>
	/// After a forward (show) tween only the playing flag is cleared. After a reverse (hide) tween
	/// the window is destroyed, or just hidden with its touch blocker turned off.
	/// </summary>
	void TweenEnd()
	{
		_isPlayingTween = false;

		if( _tweener.direction == AnimationOrTween.Direction.Forward ) // 表示開始.
		{
		}
		else	// 表示終了時.
		{
			if( _destroyOnDismiss )
			{
				DestroyWindow();
			}
			else
			{
				_panelWindow.SetActive( false );
				_touchBlock.enabled = false;
			}
		}
	}


	/// <summary>
	/// Finds the object named Null_CommonDialog once, instantiates the common dialog prefab under
	/// it on first use, and reuses the stored PanelCommonDialog on later calls.
	/// </summary>
	void CreateCommonDialog()
	{
		if( _nullCommonDialog == null )
		{
			_nullCommonDialog = GameObject.Find( "Null_CommonDialog" );
		}
		
		if( _commonDialog == null )
		{
			GameObject dialog_obj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			_commonDialog = dialog_obj.GetComponent<PanelCommonDialog>();
		}
	}
}
