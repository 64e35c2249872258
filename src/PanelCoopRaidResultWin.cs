/*
 * Runs a co-op raid win result panel through a small sequence state machine. Awake starts the
 * WindowIn logo animation, Update moves to Wait once that animation stops, and a tap during Wait
 * moves to WindowOut, which calls the callback stored by BringIn with false. Dismiss plays the
 * tweener in reverse, and TweenEventReceiver destroys the panel after that reverse tween when
 * destroy was requested.
 */
using UnityEngine;

/// <summary>
/// 協力プレイ のリザルト
/// </summary>
public class PanelCoopRaidResultWin : MonoBehaviour
{

	public enum SequenceType
	{
		None = 0,
		WindowIn,
		Wait,
		WindowOut,
		
		Max,
	}
	
	/************************************
	 * 公開変数
	 ***********************************/
	
    /// <summary>
    /// トゥィーナー
    /// </summary>
    public UITweener _tweener;
    /// <summary>
    /// 押し防止
    /// </summary>
    public GameObject _touchBlock;

    /// <summary>
    /// 押されたときに呼び出されるとコールバック
    /// </summary>
    private System.Action<bool> _callback = null;

    /// <summary>
    /// ウインドウを消すフラグ
    /// </summary>
    private bool _destroy = false;

    /// <summary>
    /// 選択されているか
    /// </summary>
    private bool _selected = false;

	/// <summary>
	/// アニメファイル
	/// </summary>
	public Animation _anim;
	
	/************************************
	 * 非公開変数
	 ***********************************/
	
	private SequenceType _currentType = SequenceType.None;
	private SequenceType _lastType = SequenceType.None;
	
	/// <summary>
	/// Reset to 0 by every ChangeSequence and increased by frame time in Update, so it holds the
	/// seconds spent in the current sequence.
	/// </summary>
	private float _sequenceCounter = 0;
	
	/************************************
	 * MonoBehaviour
	 ***********************************/
	
	void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
		
		_currentType = SequenceType.None;
		_lastType = SequenceType.None;
		
		// The state was just reset to None, so this change is never skipped and the logo animation
		// always starts on creation.
		ChangeSequence(SequenceType.WindowIn);
	}
	
	void Update()
	{
		_sequenceCounter += Time.deltaTime;
		switch( _currentType ) {
		case SequenceType.None:
			break;
		case SequenceType.WindowIn:
			// Polled every frame; the first frame the animation is no longer playing switches to
			// Wait.
			if( _anim.isPlaying == false ) {
				ChangeSequence(SequenceType.Wait);
			}
			break;
		case SequenceType.Wait:
			break;
		case SequenceType.WindowOut:
			break;
		case SequenceType.Max:
			break;
		default:
			break;
		}
	}
	
	public void ChangeSequence( SequenceType type, int param = 0 )
	{
		// Skipping a repeat of the current state keeps the animation from restarting and the
		// callback from firing twice.
		if( _currentType == type ) {
			return;
		}
		_lastType = _currentType;
		_currentType = type;
		_sequenceCounter = 0;
		switch( _currentType ) {
		case SequenceType.None:
			break;
		case SequenceType.WindowIn:
			_anim.Play("Raid_Coop_LogoWin_In");
			break;
		case SequenceType.Wait:
			break;
		case SequenceType.WindowOut:
			// Needs BringIn to have stored a callback first, or this call has no delegate to
			// invoke.
			_callback(false);
			break;
		case SequenceType.Max:
			break;
		default:
			break;
		}
	}
	
	/************************************
	 * 公開関数
	 ***********************************/
	
	/// <summary>
	/// ウインドウを出す
	/// </summary>
	/// <param name="callback">押されたときのコールバック</param>
	public void BringIn(System.Action<bool> callback)
	{
		_callback = callback;
		_selected = false;
	}
	
	/// <summary>
	/// ウインドウを閉じる
	/// </summary>
	/// <param name="destroy">閉じた後に消すか</param>
	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		// Play(false) runs the tween backwards, which later triggers TweenEventReceiver in the
		// reverse direction.
		_tweener.Play(false);
		_destroy = destroy;
	}
	
    /************************************
	 * デリゲート
	 ***********************************/
	
	/// <summary>
	/// ウインドウが落ち着いた時のイベント
	/// </summary>
	private void TweenEventReceiver()
	{
		if (_destroy == false)
			return;

		// Only the reverse (closing) tween destroys the panel; a forward tween finishing leaves it
		// in place.
		if (_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// クリックされたとき
	/// </summary>
	/// <param name="fingerIndex">Finger index.</param>
	/// <param name="fingerPos">Finger position.</param>
	private void PanelCoopRaidResultWin_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (_selected)
			return;

		// The touch sound plays for every tap not blocked by _selected, even in states that then
		// do nothing.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		switch( _currentType ) {
		case SequenceType.None:
			break;
		case SequenceType.WindowIn:
			break;
		case SequenceType.Wait:
			// A tap in Wait while the animation is still playing is ignored, so a second tap is
			// needed.
			if( _anim.isPlaying == true ) {
				return;
			}

			ChangeSequence(SequenceType.WindowOut);

			break;
		case SequenceType.WindowOut:
			break;
		case SequenceType.Max:
			break;
		default:
			break;
		}
	}
}
