/*
 * Shows a confirmation dialog for either starting or cancelling a search, with the character icon,
 * area icon and area name. Initialize stores the choices and disables both buttons. SetData fills
 * the labels and requests the two icon textures, and Update swaps each placeholder for its texture
 * once the asset bundle has it. The buttons become tappable only when the opening tween finishes
 * forward. OK reports the choice to the parent via SendMessage, while Cancel and closeWindow play
 * the tween in reverse, notify the parent, and let the reverse finish destroy the window.
 */
using UnityEngine;

/// <summary>
/// 探索開始の確認ウィンドウ.
/// </summary>
public class SearchCheckWindow : MonoBehaviour
{

	public GameObject _nullStart = null;
	public GameObject _nullCancel = null;
	public UITexture _charaIcon = null;
	public UITexture _areaIcon = null;
	public GameObject _nullSuccessUp = null;

	public UILabel _areaName = null;
	public UILabel _useGold = null;
	public UILabel _time = null;
	public UIButton _btnOK = null;
	public UIButton _btnCancel = null;
	public UITweener _tween = null;

	/// <summary>
	/// Values after None map to indices 0, 1 and 2 of the gold and explorer_info tables in SetData,
	/// so their order matters.
	/// </summary>
	public enum SearchType
	{
		None	= 0,	// 未設定状態.
		Short,			// 短時間.
		Long,			// 長時間.
		LeftTIme,		// 探索市場時間.

	}

	public enum WindowType
	{
		None			= 0,	// 未設定.
		SearchStart,			// 探索開始ウィンドウ.
		SearchCancel,			// 探索キャンセルウィンドウ.
	}

	private string _spriteName = string.Empty;
	private string _areaSpriteName = string.Empty;
	private int _cardID = 0;
	private int _areaID = 0;
	private SearchCheckWindow.WindowType _type = WindowType.None;
	private SearchCheckWindow.SearchType _searchTime = SearchType.None;
	private int _listIdx = 0;
	private bool _pickUp = false;
	private GameObject _parentObj = null;
	/// <summary>
	/// Only the first entry is used, as the fallback area icon.
	/// </summary>
	readonly string[] _areaIconNameList = { "search_area_icon_00", "search_area_icon_01", "search_area_icon_02", "search_area_icon_03" };
	readonly float _maxValWidth = 60f;

	private GameObject _myGameObject = null;

	/// <summary>
	/// キャッシュしておいたGameObject
	/// </summary>
	/// <value>The cached game object.</value>
	public GameObject cachedGameObject { get { return _myGameObject; } }


	private Transform _myTrans = null;

	/// <summary>
	/// キャッシュしておいたTransfom
	/// </summary>
	/// <value>The cached transform.</value>
	public Transform cachedTransform { get { return _myTrans; } }


	private void Awake()
	{
		// Cached here, so cachedGameObject and cachedTransform stay null until Awake has run.
		_myTrans = transform;
		_myGameObject = gameObject;

		_spriteName = string.Empty;
		_areaSpriteName = string.Empty;
		_parentObj = null;
	}


	void Update ()
	{
		// Each texture name is set to null once its texture is applied, which stops its polling.
		// The two icons load independently of each other.
		if ( _spriteName != null )
		{
			Texture2D spObj = null;
			spObj = AssetBundleManager.Get().GetObject ( typeof(Texture2D),  _spriteName, null ) as Texture2D;
			if ( spObj != null )
			{
				_charaIcon.enabled = false;
				_charaIcon.mainTexture = spObj;
				_charaIcon.enabled = true;
				_spriteName = null;
			}
		}
		if ( _areaSpriteName != null )
		{
			Texture2D spObj = null;
			spObj = AssetBundleManager.Get().GetObject ( typeof(Texture2D),  _areaSpriteName, null ) as Texture2D;
			if ( spObj != null )
			{
				_areaIcon.enabled = false;
				_areaIcon.mainTexture = spObj;
				_areaIcon.enabled = true;
				_areaSpriteName = null;
			}
		}
	}

	/// <summary>
	/// 各種情報表示.
	/// </summary>
	/// <param name="parent"></param>
	public void Initialize( GameObject parent, int charaID, int areaID, WindowType type, SearchType searchTime, bool pickup, int listIdx=0 )
	{
		_cardID = charaID;				// キャラID.
		_areaID = areaID;				// 探索エリアID
		_listIdx = listIdx;				// 選択インデックス.
		_pickUp = pickup;				// PicUPカード判定.
		_type = type;					// 探索開始orキャンセル.
		_searchTime = searchTime;		// 選択した秒数(探索開始の場合のみ).
		_parentObj = parent;			// 呼び出し元退避.
		// Both buttons stay off until FinishTween sees the opening tween finish forward, so taps
		// during the animation do nothing.
		_btnOK.isEnabled = false;
		_btnCancel.isEnabled = false;

		SetData();
	}


	// ================================================================ //

	/// <summary>
	/// 各種セット.
	/// </summary>
	private void SetData()
	{
		// 探索エリアアイコン.
		if ( DataManager.search.getCurrentAreaData(this._areaID) != null )
		{
			_areaSpriteName = DataManager.search.getCurrentAreaData(this._areaID).img_id;
		}
		else
		{
			_areaSpriteName = _areaIconNameList[0];
		}
		AssetBundleManager.Get().LoadRequest( typeof(Texture2D), "Bundle/MaterialSearch", _areaSpriteName  );
		// キャラアイコン.
		_spriteName = string.Format( "cha_2d_icon_{0:D5}", _cardID );
		AssetBundleManager.Get().LoadRequest( typeof(Texture2D), "Bundle/Card_Icon", _spriteName  );

		// Blank placeholders are shown until Update finds the requested textures.
		_charaIcon.mainTexture = Resources.Load( "2D/Texture/Common/cha_2d_icon_Blank" ) as Texture2D;
		_areaIcon.mainTexture = Resources.Load( "2D/Texture/Common/cha_2d_icon_Blank" ) as Texture2D;

		// エリア名.
		if ( DataManager.search.getCurrentAreaData( this._areaID ) != null )
		{
			_areaName.text = DataManager.search.getCurrentAreaData( this._areaID ).name;
		}
		else
		{
			_areaName.text = string.Empty;
		}

		// ウィンドウタイプによって委譲.
		if ( _type == WindowType.SearchStart )
		{
			_nullStart.SetActive( true );
			_nullCancel.SetActive( false );

			// ゴールド.
			int index = (int)_searchTime -1;
			int gold = 0;
			if ( DataManager.search.getCurrentAreaData(this._areaID) != null )
			{
				gold = DataManager.search.getCurrentAreaData(this._areaID).gold[index].val;
			}
			// The format groups thousands. For example, 12345 shows as 消費ゴールド：12,345G.
			_useGold.text = "消費ゴールド：" + gold.ToString("#,0") + "G";

			// 探索時間.
			int min = 0;
			int sec = 0;
			// The time value is split into hours and minutes, so it is read in minutes. For
			// example, 90 gives 1時間30分, and 60 gives only 1時間 because zero parts are left out.
			min = DataManager.search.explorer_info[index].time / 60;		// 時間.
			sec = DataManager.search.explorer_info[index].time % 60;		// 分.

			_time.text = string.Empty;
			if ( min > 0 )
			{
				_time.text = min + "時間";		// 時間.
			}
			if ( sec > 0 )
			{
				_time.text += sec + "分";		// 分.
			}
		}
		else 
		{
			_nullStart.SetActive( false );
			_nullCancel.SetActive( true );


			if ( DataManager.search.explorer_list != null && DataManager.search.getSearchList( this._listIdx ) != null ) {
				// Remaining seconds until the search ends, by server time. For example, 3725 gives
				// hour 1, minutes 2 and sec 5, shown as 残り  1:02:05, with the hour padded to two
				// characters by a space.
				int timeSecond = DataManager.search.getSearchList( this._listIdx ).end_time - DataManager.getServerTime ();

				if ( timeSecond > 0 ) {
					int hour = timeSecond / 3600;
					int minutes = (timeSecond % 3600) / 60;
					int sec = timeSecond % 60;
					_time.text = "残り " + string.Format ( "{0,2}:{1:D2}:{2:D2}", hour, minutes, sec );
				} else {
					// A search that is finished or missing shows zero instead of a negative time.
					_time.text = "残り " + string.Format ( "00:00:00" );
				}

			} else {
				_time.text = "残り " + string.Format ( "00:00:00" );
			}
		}

		if ( _pickUp )
		{
			_nullSuccessUp.SetActive( true );
		}
		else
		{
			_nullSuccessUp.SetActive( false );
		}
	}


	/// <summary>
	/// ゲームオブジェクトのDestroy
	/// </summary>
	public void DestroyItem()
	{
		// The window is deactivated and destroyed at once, without going through the closing
		// tween.
		cachedGameObject.SetActive(false);
		DestroyImmediate(cachedGameObject);
	}


	// ================================================================ //

	private void OK()
	{
		// Both buttons are disabled so the callback fires once, and the window does not close
		// itself here.
		_btnOK.isEnabled = false;
		_btnCancel.isEnabled = false;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// Start windows pass the chosen SearchType as an int to SearchStartCallBack. Any other
		// window type is handled as the cancel window.
		if ( _type == WindowType.SearchStart )
		{
			// 開始ウィンドウならOKで探索開始へ.
			_parentObj.SendMessage( "SearchStartCallBack", (int)_searchTime );
		}
		else
		{
			// 終了ウィンドウならOKで探索終了.
			_parentObj.SendMessage( "SearchCancelCallBack" );
		}
	}

	private void Cancel()
	{
		_btnOK.isEnabled = false;
		_btnCancel.isEnabled = false;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_btnOK.isEnabled = false;
		_btnCancel.isEnabled = false;
			
		// Playing in reverse leads FinishTween to destroy the window when the tween ends.
		_tween.Play( false );
		_parentObj.SendMessage( "BackWindowCallBack" );
	}

	/// <summary>
	/// ウィンドウを閉める.
	/// OKボタンよりも、こちらを使ったほうが良さすげ.
	/// </summary>
	public void closeWindow( bool isPlaySE )
	{
		// The same closing path as Cancel, with the sound optional.
		_btnOK.isEnabled = false;
		_btnCancel.isEnabled = false;
		if ( isPlaySE == true )
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
		_btnOK.isEnabled = false;
		_btnCancel.isEnabled = false;
		_tween.Play( false );
		_parentObj.SendMessage( "BackWindowCallBack" );
	}

	/// <summary>
	/// タップ可能にする.
	/// </summary>
	private void FinishTween()
	{
		// A forward finish means the window has opened. Any other direction is the closing play,
		// after which the window is destroyed.
		if ( _tween.direction == AnimationOrTween.Direction.Forward )
		{
			_btnOK.isEnabled = true;
			_btnCancel.isEnabled = true;
		}
		else
		{
			DestroyObject( _myGameObject );
		}
	}
}
