/*
 * Tells the player that a student has left them. Initialize puts the user's name into a fixed
 * sentence and fills a friend plate, built from a prefab once and then reused. The panel is shown
 * with BringIn. OK, or back while the tween runs forward, reports true a single time, and
 * Dismiss(true) destroys the object after the hide tween.
 */
using UnityEngine;

public class PanelLostStudent : MonoBehaviour 
{
	public UITweener _tweener;

	public GameObject _touchBlock;

	private System.Action<bool> _callback;

	private bool _destroy = false;

	private bool _selected = false;

	public GameObject	_nullFriendInfoPlate;
	private FriendInfoPlate	_friendInfoPlate;

	public UILabel		_labelName;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			if (_callback != null)
			{
				if(_tweener.direction == AnimationOrTween.Direction.Forward)
				{
					OnTapOK();					
				}
			}
		}
	}

	public void Initialize(FriendInfo info)
	{
		if(info == null){
			// A null info returns before the name or the plate is set.
			return;
		}

		_labelName.text = info.name + "さんがあなたのもとを去ってしまったようです…。";
	
		// フレンド情報
		if(_friendInfoPlate == null)
		{
			GameObject item = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
			_friendInfoPlate = item.GetComponent<FriendInfoPlate>();
		}
		// A missing component leaves the plate empty, and creation is tried again on the next
		// Initialize.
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
	
	public void BringIn(System.Action<bool> callback)
	{
		_callback = callback;
		_tweener.ResetForward();
		_tweener.Play(true);
		_selected = false;
	}
	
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
