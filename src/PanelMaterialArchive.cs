/*
 * Hosts the material archive with two tabs, key materials and normal materials, along with its
 * open and close animation. Each tab's panel prefab is created on first use under its own holder
 * and re-initialized on every switch. A switch shows one holder and category button base, hides
 * the other and puts the chosen tab sprite in front. BringIn plays the tween forward and stores
 * the callback; the cancel button or the Android back key reports false through it once per
 * opening. Dismiss plays the tween back, and TweenEventReceiver destroys the panel after that
 * reverse play when Dismiss asked for it.
 */
using UnityEngine;
using System;

/// <summary>
/// 素材図鑑パネル表示.
/// </summary>
public class PanelMaterialArchive : MonoBehaviour
{
	/// <summary>
	/// None is the state before any tab is shown, so the OnTapKey call in Initialize is not stopped
	/// by its same-tab check.
	/// </summary>
	enum TabType
	{
		None	= 0,
		Key,
		Normal,

		Max,
	}

	/// <summary>Tween.</summary>
	public UITweener				_tweener				= null;
	/// <summary>タッチブロック.</summary>
	public GameObject				_touchBlock				= null;
	/// <summary>タブ.</summary>
	public UISprite[]				_buttonTab				= null;

	/// <summary>通常素材表示.</summary>
	public GameObject				_nullNormalMaterial		= null;
	/// <summary>キーマテリアル表示.</summary>
	public GameObject				_nullKeyMaterial		= null;

	/// <summary>通常カテゴリボタンベース.</summary>
	public GameObject				_nullNormalBase			= null;
	/// <summary>キーマテリアルカテゴリボタンベース.</summary>
	public GameObject				_nullKeyBase			= null;

	/// <summary>終了時の呼び出し元コールバック.</summary>
	private System.Action<bool>		_callback				= null;
	/// <summary>削除フラグ.</summary>
	private	bool					_destroy				= false;
	/// <summary>選択フラグ.</summary>
	private	bool					_selected				= false;

	/// <summary>表示タイプ.</summary>
	private TabType					_type					= TabType.None;

	/// <summary>通常素材図鑑パネル.</summary>
	PanelNormalMaterialArchive		_panelNormalMaterialArchive		= null;
	/// <summary>キーマテリアルパネル.</summary>
	PanelKeyMaterialArchive			_panelKeyMaterialArchive		= null;


	//Awake.
	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}

	//Update.
	private void Update()
	{
		if( SequenceManager.IsAndroidBack() )
		{	// パネルクローズ
			// Back only closes while no global block is set, a callback exists from BringIn, and
			// the tween is playing forward rather than closing.
			if( !SequenceManager.GetBlockFlag() && _callback != null && _tweener.direction == AnimationOrTween.Direction.Forward )
			{
				SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
				this.OnTapCancel();
			}
		}	// パネルクローズ
	}

	//=============================================.
	//.
	//=============================================.
	/// <summary>
	/// 初期化関数.
	/// </summary>
	public void Initialize()
	{
		OnTapKey();
	}

	/*================================================*/
	/// <summary>
	/// 通常素材初期化.
	/// </summary>
	private void InitNormalMaterial()
	{
		// The sub-panel is created once and reused; later switches only re-run its Initialize.
		if( _panelNormalMaterialArchive == null )
		{
			GameObject	normalMaterial	= NGUITools.AddChild( _nullNormalMaterial, Resources.Load( "2D/Prefab/Blacksmith/Panel_NormalMaterialArchive" ) as GameObject );
			_panelNormalMaterialArchive = normalMaterial.GetComponent<PanelNormalMaterialArchive>();
		}

		_panelNormalMaterialArchive.Initialize();
	}

	/*================================================*/
	/// <summary>
	/// キーマテリアル初期化.
	/// </summary>
	private void InitKeyMaterial()
	{
		if( _panelKeyMaterialArchive == null )
		{
			GameObject	keyMaterial		= NGUITools.AddChild( _nullKeyMaterial, Resources.Load( "2D/Prefab/Blacksmith/Panel_KeyMaterialArchive" ) as GameObject );

			_panelKeyMaterialArchive = keyMaterial.GetComponent<PanelKeyMaterialArchive>();
		}

		// Its Initialize rebuilds the key list for the sword category each time this tab is shown.
		_panelKeyMaterialArchive.Initialize();
	}

	/*================================================*/
	/// <summary>
	/// パネル開放.
	/// </summary>
	public void BringIn( System.Action<bool> callback )
	{
		_callback = callback;

		_tweener.ResetForward();
		_tweener.Play( true );

		// Clearing _selected re-arms the single-shot cancel guard for this opening.
		_selected = false;
	}

	/*================================================*/
	/// <summary>
	/// パネル終了.
	/// </summary>
	public void Dismiss( bool destroy )
	{
		// The touch block is hidden as the closing animation starts.
		_touchBlock.SetActive( false );
		_tweener.Play( false );

		_destroy = destroy;
	}

	/*================================================*/
	/// <summary>
	/// アニメーション終了コールバック.
	/// </summary>
	private void TweenEventReceiver()
	{
		if( !_destroy )
		{	// 削除不要
			return;
		}

		// Destroys only after the reverse, closing play, so the end of the opening tween never
		// removes the panel.
		if( _tweener.direction != AnimationOrTween.Direction.Forward )
		{	// 終了アニメ終わり
			gameObject.SetActive( false );

			NGUITools.Destroy( gameObject );
		}
	}

	/*================================================*/
	/// <summary>
	/// 通常素材タップ.
	/// </summary>
	public void OnTapNormal()
	{
		if( _type == TabType.Normal )
		{	// 表示タイプが通常の場合何もしない
			return;
		}

		_nullNormalMaterial.SetActive( true );
		_nullKeyMaterial.SetActive( false );

		_nullNormalBase.SetActive( true );
		_nullKeyBase.SetActive( false );

		// Raising index 2 above index 1 brings the normal tab to the front; OnTapKey does the
		// reverse, and index 0 is left as it is.
		_buttonTab[ 1 ].depth = -1;
		_buttonTab[ 2 ].depth = 2;

		InitNormalMaterial();
		_type = TabType.Normal;
	}

	/*================================================*/
	/// <summary>
	/// キーマテリアルタップ.
	/// </summary>
	public void OnTapKey()
	{
		if( _type == TabType.Key )
		{	// 表示タイプがキーマテリアルの場合何もしない
			return;
		}

		_nullNormalMaterial.SetActive( false );
		_nullKeyMaterial.SetActive( true );

		_nullNormalBase.SetActive( false );
		_nullKeyBase.SetActive( true );

		_buttonTab[ 1 ].depth = 2;
		_buttonTab[ 2 ].depth = -1;

		InitKeyMaterial();
		_type = TabType.Key;
	}

	/*================================================*/
	/// <summary>
	/// キャンセルボタンタップ.
	/// </summary>
	public void OnTapCancel()
	{
		// Only the first tap after BringIn reaches the callback; later taps or back presses return
		// here.
		if( _selected )
		{
			return;
		}

		_selected = true;

		SoundManager.GetSePlayer().PlaySE( "SE_IRAI_WINDOW_02" );
		// Needs the callback set by BringIn; false reports a cancel.
		_callback( false );
	}
}
