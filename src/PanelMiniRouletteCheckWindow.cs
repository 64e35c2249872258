using UnityEngine;


/// <summary>
/// Confirmation window for the mini roulette that tells its parent object, through SendMessage,
/// which button was pressed. Buttons start disabled in Initialize and are enabled when the opening
/// tween finishes, and each press disables them again. Closing plays the tween backward, and
/// FinishTween then destroys the window.
/// </summary>
public class PanelMiniRouletteCheckWindow : MonoBehaviour {

	public GameObject _nullStart = null;
	
	public UIButton _btnOK = null;
	public UIButton _btnWeb = null;

	public UITweener _tween = null;

	GameObject _parentObj = null;

	private GameObject _myGameObject = null;	// 自身のGameObject
	public GameObject cachedGameObject{ get{ return _myGameObject;} }
	
	private Transform _myTrans = null;			// 自身のTransform
	public Transform cachedTransform{ get {return _myTrans;} }
	
	void Awake()
	{
		_myTrans = transform;
		_myGameObject = gameObject;
		_parentObj = null;
	}

	// Update is called once per frame
	void Update () {
		// サーバアクセス中にAndroidのBackキーでシーンが変わってしまう問題対応
		if( SequenceManager. IsAndroidBack() && 
		    !SequenceManager. GetBlockFlag() &&
		    SequenceManager. GetTransitionState () == LoadingTransition.TransitionState.Max && 
		    _btnOK.isEnabled == true )
		{
			// Back is ignored while the block flag or a transition is active, or while OK is
			// disabled, for example before the opening tween ends.
			closeWindow( true );
		}
	}
	
	// 初期化
	public void Initialize( GameObject parent )
	{
		_parentObj = parent;
		_btnOK.isEnabled = false;
		_btnWeb.isEnabled = false;
	}
	
	//! リソース削除
	public void DestroyItem()
	{
		cachedGameObject.SetActive(false);
		DestroyImmediate(cachedGameObject);
	}

	//--------------------------------------------------------------------------
	//! UIEvent
	//--------------------------------------------------------------------------
	void OK()
	{
		SetButtonEnabled ( false );
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_tween.Play(false);
		_parentObj.SendMessage("OnTapCheckOK");
	}

	/// <summary>
	/// Unlike OK, Info keeps the window open, and the buttons stay disabled until SetButtonEnabled
	/// is called.
	/// </summary>
	void Info()
	{
		SetButtonEnabled ( false );
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parentObj.SendMessage("OnTapMiniRouletteReward");
	}

	/// <summary>
	/// Sends the same parent message as OK, so the parent cannot tell a back-key close from an OK
	/// press. The cancel sound is optional.
	/// </summary>
	public void closeWindow( bool isPlaySE )
	{
		SetButtonEnabled ( false );
		if ( isPlaySE )
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
		_tween.Play(false);
		_parentObj.SendMessage("OnTapCheckOK");
	}

	//! くるくるの終了
	void FinishTween()
	{
		// A forward end means the window has opened; any other end is the closing play.
		if (_tween.direction == AnimationOrTween.Direction.Forward)
		{
			SetButtonEnabled ( true );
		}
		else
		{
			DestroyObject(_myGameObject);
		}
	}
	

	//--------------------------------------------------------------------------
	//! ボタンの入力フラグの切り替え
	//--------------------------------------------------------------------------
	public void SetButtonEnabled(bool enabled)
	{
		_btnOK.isEnabled = enabled;
		_btnWeb.isEnabled = enabled;
	}
}
