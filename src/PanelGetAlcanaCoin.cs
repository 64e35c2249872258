/*
 * Reports a coin reward. Initialize sets the title and a red-highlighted count, and, when a friend
 * was involved, whether a friend request was sent. BringIn shows the panel with a callback, and OK
 * or back reports true once.
 */
using UnityEngine;

public class PanelGetAlcanaCoin : MonoBehaviour
{
	public UITweener _tweener;

	public GameObject _touchBlock;
	
	private System.Action<bool> _callback;

	private bool _destroy = false;

	private bool _selected = false;

	// ラベル
	public UILabel	_labelTitle;
	public UILabel	_labelReward;
	public UILabel	_labelFriend;
	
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

	public void Initialize(string title, int value, bool isFriend)
	{
		_labelTitle.text = title;
		// The colour tag opens red and "[-]" closes it, so with value 3 the number and its suffix
		// appear in red and the rest in the default colour.
		_labelReward.text = NGUIFontColorTag.red + value + "枚[-]ゲット！";

		if(DataManager.teacher != null && DataManager.teacher.clientData != null)
		{
			// A nonzero offer_err_type means the request hit its limit; it is reset to 0 once
			// shown, so the next panel starts from the success message.
			if(DataManager.teacher.clientData.offer_err_type == 0)
			{
				_labelFriend.text = "（フレンド申請を送りました！）";
			}
			else
			{
				DataManager.teacher.clientData.offer_err_type = 0;
				_labelFriend.text = "（フレンド申請は上限だったため送れませんでした）";
			}
		}

		// The friend line's text and the error reset happen even when isFriend is false; only the
		// line's visibility depends on it.
		_labelFriend.cachedGameObject.SetActive(isFriend);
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
