/*
 * Modal panel that asks how to recruit. BringIn stores a callback and plays the show tween, each
 * button reports its ButtunType once through that callback, and Dismiss plays the tween back.
 * BringIn must run before any tap, because the tap handlers call the stored callback directly.
 */
using UnityEngine;

public class PanelConfirmTeacherRegist : MonoBehaviour
{
	public enum ButtunType
	{
		Cancel = 0,
		Friend = 1, // フレンドから募集する
		Anyone = 2, // 誰でも良いから募集する
		/// <summary>
		/// Max is not a button; Update sends it when the Android back key closes the panel.
		/// </summary>
		Max,
	};

	public UITweener _tweener;
	public GameObject _touchBlock;
	
	// コールバック関数
	private System.Action<ButtunType> _callback;
	// フェードアウト後に自分自身を破棄するか
	private bool _destroy;
	// 選択したか
	private bool _selected;
	
	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// Back is taken only while a callback is set and the tween runs forward (shown), so it is
		// ignored once Dismiss starts the reverse tween; it does not set _selected.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			if (_callback != null)
			{
				if(_tweener.direction == AnimationOrTween.Direction.Forward)
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_callback(ButtunType.Max);
				}
			}
		}		
	}
	
	public void Initialize()
	{
	}
		
	private void OnTapCancel()
	{
		// _selected lets only the first tap count until BringIn clears it again.
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_callback(ButtunType.Cancel);
	}
	
	private void OnTapFriend()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_callback(ButtunType.Friend);
	}

	public void OnTapAnyone()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_callback(ButtunType.Anyone);
	}
	
	public void BringIn(System.Action<ButtunType> callback)
	{
		_callback = callback;
		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;
	}
	
	/// <summary>
	/// Hides the touch blocker and reverses the tween; with destroy true, the object is destroyed
	/// once TweenEventReceiver runs while the tween is reversed.
	/// </summary>
	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		_destroy = destroy;
	}
	
	/// <summary>
	/// Does nothing unless Dismiss(true) was called, and the direction check keeps the show tween
	/// from destroying the panel.
	/// </summary>
	private void TweenEventReceiver ()
	{
		if (_destroy)
		{
			if (_tweener.direction != AnimationOrTween.Direction.Forward)
			{
				this.gameObject.SetActive(false);
				NGUITools.Destroy(this.gameObject);
			}
		}
	}
}
