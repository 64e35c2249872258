/*
 * Asks the player to confirm a teacher request for the user shown on a friend plate. OK reports
 * true and cancel reports false through the callback given to BringIn, and the Android back key
 * counts as cancel while the panel is shown. Initialize only fills the plate, creating it from a
 * prefab the first time.
 */
using UnityEngine;

public class PanelRequestTeacher : MonoBehaviour 
{
	public UITweener _tweener;

	public GameObject _touchBlock;

	private System.Action<bool> _callback;

	private bool _destroy = false;

	private bool _selected = false;

	public GameObject	_nullFriendInfoPlate;
	private FriendInfoPlate	_friendInfoPlate;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Back is taken only when input is not blocked, a callback exists and the tween runs
		// forward, so it is ignored during the hide tween.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			if (_callback != null)
			{
				if(_tweener.direction == AnimationOrTween.Direction.Forward)
				{
					OnTapCancel();					
				}
			}
		}
	}

	public void Initialize(FriendInfo info)
	{
		// フレンド情報
		if(_friendInfoPlate == null)
		{
			GameObject item = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
			_friendInfoPlate = item.GetComponent<FriendInfoPlate>();
		}
		if(_friendInfoPlate != null)
		{
			_friendInfoPlate.Initialize (info);
		}
	}
	
	private void OnTapOK()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_callback(true);
	}

	private void OnTapCancel()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_callback(false);
	}

	public void BringIn(System.Action<bool> callback)
	{
		_callback = callback;
		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;
	}
	
	/// <summary>
	/// Dismiss(true) schedules destruction for the end of the reverse tween, which
	/// TweenEventReceiver carries out.
	/// </summary>
	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive(false);
		_tweener.Play(false);
		_destroy = destroy;
	}
	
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
