/*
 * Confirmation step opened by PanelReleaseConnection01. Initialize sets the title by role and
 * fills a friend plate. OK reports true and cancel reports false through the callback given to
 * BringIn, once per showing. The panel has no back-key handling, and its caller destroys it
 * through Dismiss(true) after either answer.
 */
using UnityEngine;

public class PanelReleaseConnection02 : MonoBehaviour 
{
	public UITweener _tweener;
	
	public GameObject _touchBlock;
	
	private System.Action<bool> _callback;
	
	private bool _destroy = false;
	
	private bool _selected = false;

	public GameObject	_nullFriendInfoPlate;
	private FriendInfoPlate	_friendInfoPlate;

	public UILabel		_labelTitle;
	public UILabel		_labelDescription;

	private void Awake()
	{
		_callback = null;
		_destroy = false;
		_selected = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Initialize(FriendInfo info, bool isTeacher)
	{
		// Only the title depends on the role; the description label is not changed here.
		if(isTeacher == true)
		{
			_labelTitle.text = "師匠情報";
		} 
		else 
		{
			_labelTitle.text = "弟子情報";
		}
		
		// フレンド情報
		if(_friendInfoPlate == null)
		{
			// The plate is created on the first call only, and info is passed straight to it.
			GameObject item = NGUITools.AddChild(_nullFriendInfoPlate, Resources.Load("2D/Prefab/Friend/FriendInfoPlate") as GameObject);
			_friendInfoPlate = item.GetComponent<FriendInfoPlate>();
		}
		if(_friendInfoPlate != null)
		{
			_friendInfoPlate.Initialize(info);
		}
	}

	/// <summary>
	/// _selected stops a second tap from reporting again until BringIn resets it.
	/// </summary>
	private void OnTapCancel()
	{
		if(_selected){
			return;
		}
		_selected = true;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_callback(false);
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
