/*
 * Drives one card in the casino game list. InitData shows the card dimmed and shrunk with its
 * collider off, picks its icon from Resources by game type, and shows the not-ready label when the
 * game is closed. Update re-checks each frame whether that game is open and toggles the label to
 * match. The owning list calls SetCurrent to change the look of the centered card and enable its
 * collider. A tap on an enabled card sends "OK" back to the owner.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// カジノ選択カードデータ
/// </summary>
public class CasinoSelectItem : MonoBehaviour
{
	public UITexture _iconTexture;
	public TweenScale _tweenScale;
	public TweenColor _tweenColor;
	public UILabel _txtReady;
	public BoxCollider _btnCollider;

	private GameObject _parent;							// 元となるオブジェクトへの参照
	private int _id;									// データのケースID
	private CasinoGame _type;							// データのタイプ
	private string _texName;							// アイコンテクスチャファイル名
	private bool _isTextureReady;						// テクスチャデータがロードできたかどうか
	private Texture2D _loadedTex;						// ロードしたテクスチャ

	private bool _isActive;

	/// <summary>
	/// InitData indexes this by the integer value of the CasinoGame type, so the entry order has to
	/// follow the enum's order.
	/// </summary>
	private readonly string[] _textureNameList =
	{
		"casino_high_low",				// ハイ＆ロー
		"casino_prin_rece",				// プリンセスレース
		"casino_coming_soon",			// comming soon
	};

	void Awake()
	{
		_parent				= null;
		_loadedTex			= null;
		_texName			= string.Empty;
		_isTextureReady		= false;
		_type				= CasinoGame.HighAndLow;
		_isActive			= false;
	}

	void Update()
	{
		switch( _type )
		{
		case CasinoGame.HighAndLow:
			// Each check also compares against the label's current state, so SetActive is called
			// only when the open state changes; ComingSoon cards are never touched here.
			if ( !DataManager.casino._CasinoHighAndLowData.IsOpen() && !_txtReady.cachedGameObject.activeSelf )
			{
				_txtReady.cachedGameObject.SetActive( true );
			}
			else if ( DataManager.casino._CasinoHighAndLowData.IsOpen() && _txtReady.cachedGameObject.activeSelf )
			{
				_txtReady.cachedGameObject.SetActive( false );
			}
			break;
		case CasinoGame.CasinoRace:
			if ( !DataManager.casino._CasinoRaceData.IsOpen() && !_txtReady.cachedGameObject.activeSelf )
			{
				_txtReady.cachedGameObject.SetActive( true );
			}
			else if ( DataManager.casino._CasinoRaceData.IsOpen() && _txtReady.cachedGameObject.activeSelf )
			{
				_txtReady.cachedGameObject.SetActive( false );
			}
			break;
		default:
			break;
		}
	}

	public CasinoGame GetGameType()
	{
		return _type;
	}

	public void InitData( GameObject parent, CasinoGame type, bool isReady = true )
	{
		_parent				= parent;
		_btnCollider.enabled = false;
		// Every card starts at 0.7 alpha and 0.7 scale with taps off; only SetCurrent(true) turns
		// the collider back on.
		_iconTexture.color = new Color( 1.0f, 1.0f, 1.0f, 0.7f );
		this.gameObject.transform.localScale = new Vector3( 0.7f, 0.7f, 1.0f );

		AssetBundleManager bundleManager = AssetBundleManager.Get();
		this.gameObject.SetActive( true );
		if ( !isReady ) _txtReady.cachedGameObject.SetActive( true );
		else _txtReady.cachedGameObject.SetActive( false );
		_type = type;
		_iconTexture.enabled = false;
		// The texture is loaded synchronously, so it is marked ready at once; InitData does not
		// start LoadIconTexture.
		_iconTexture.mainTexture = ( Resources.Load( "2D/Texture/CasinoRoulette/" + _textureNameList[(int)_type] ) as Texture2D );
		_iconTexture.enabled = true;
		_isTextureReady = true;
	}

	public void DestroyCard()
	{
		// Stopping by name only affects a coroutine that was started with StartCoroutine using the
		// same string.
		StopCoroutine( "LoadIconTexture" );
		this.gameObject.SetActive( false );

		if (AssetBundleManager.Get() != null)
		{
			AssetBundleManager.Get().ReleaseObject( typeof( Texture2D ), _texName );
		}
	}

	public bool IsTextureReady()
	{
		return _isTextureReady;
	}

	public void SetCardTexture()
	{
		_iconTexture.enabled	= true;
		_iconTexture.mainTexture = _loadedTex;
	}

	/// <summary>
	/// Cardの表示をON / OFFにする
	/// </summary>
	/// <param name="enable">On / Off</param>
	public void EnableCard( bool enable )
	{
		//とりあえずゲームオブジェクトアクティブだけ
		this.gameObject.SetActive( enable );
	}

	private IEnumerator LoadIconTexture()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		_loadedTex = null;
		// Polls the bundle manager once per frame until it returns the texture, then flags it
		// ready so SetCardTexture can apply it.
		while ( _loadedTex == null )
		{
			_loadedTex = bundleManager.GetObject( typeof( Texture2D ), _texName ) as Texture2D;
			yield return null;
		}

		_isTextureReady = true;
		yield return null;
	}

	public void SetCurrent( bool flag )
	{
		// Returns early when the state is unchanged, so the tweens are not restarted each time the
		// list re-marks its cards.
		if ( _isActive == flag ) return;
		_isActive = flag;
		if ( _isActive )
		{
			// The current card plays both tweens backward, sits slightly forward in z and accepts
			// taps; a card that stops being current plays them forward, returns to z 0 and stops
			// accepting taps.
			_tweenScale.Play( false );
			_tweenColor.Play( false );
			Vector3 temp = this.gameObject.transform.localPosition;
			temp.z = -0.11f;
			this.gameObject.transform.localPosition = temp;
			SetActiveButton( true );
		}
		else
		{
			_tweenScale.Play( true );
			_tweenColor.Play( true );
			Vector3 temp = this.gameObject.transform.localPosition;
			temp.z = 0.0f;
			this.gameObject.transform.localPosition = temp;
			SetActiveButton( false );
		}

	}

	public void SetActiveButton( bool flag )
	{
		_btnCollider.enabled = flag;
	}

	public bool IsButtonEnabled()
	{
		return _btnCollider.enabled;
	}

	private void OnTapIcon()
	{
		_parent.SendMessage("OK");
	}
}
