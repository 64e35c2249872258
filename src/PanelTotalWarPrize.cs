/*
 * Shows a prize list in a popup that scales in and out. BringIn plays the tween forward, and
 * TweenEventReceiver reveals the scroll view when called with no destroy pending. Dismiss, reached
 * by the close tap or the Android back key, hides the list, reverses the tween and flags
 * destruction, so the receiver destroys the object once the reverse ends.
 */
using UnityEngine;


public class PanelTotalWarPrize : MonoBehaviour
{
	public TweenScale 	_tweener;
	public GameObject	_touchBlock;
	public GameObject 	_ScrollView;

	private	bool _destroy;

	// Use this for initialization
	void Awake()
	{
		_ScrollView.gameObject.SetActive( false );
		_destroy = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		if( SequenceManager.IsAndroidBack()
		   && SequenceManager.GetBlockFlag() == false
		   && _tweener.direction == AnimationOrTween.Direction.Forward )
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			OnTapClose();
		}
	}
	
	// initialize.
	public void Initialize()
	{
	}
	
	public void BringIn()
	{
		_tweener.ResetForward();
		_tweener.Play( true );
	}
	
	public void Dismiss( bool destroy )
	{
		_touchBlock.SetActive(false);
		_tweener.Play( false );
		_ScrollView.gameObject.SetActive( false );
		_destroy = destroy;
	}
	
	void TweenEventReceiver()
	{
		if( _destroy == false )
		{
			_ScrollView.gameObject.SetActive( true );
		}
		else
		{
			// Only a finished reverse tween destroys the popup.
			if( _tweener.direction != AnimationOrTween.Direction.Forward )
			{
				this.gameObject.SetActive( false );
				NGUITools.Destroy( this.gameObject );
			}
		}
	}

	public void OnTapClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Dismiss( true );
	}
}
