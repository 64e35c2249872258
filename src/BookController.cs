/*
 * Drives a book-opening animation on its own GameObject. OpenBook activates the object, hides the
 * right-edge object and plays the Animation component, which is cached on first use. Callers poll
 * IsOpened, may call ForceOpen to jump to the end, then call SetReadyFlg to show the edge again
 * and mark the book ready. IsOpened and ForceOpen read the cached Animation, so OpenBook must run
 * before either.
 */
using UnityEngine;

public class BookController : MonoBehaviour {
	public	GameObject	_bookEdgeR;
	
	private Animation	_openAnim;
	private bool		_isReady;
	
	//--------------------------------------------------------
	/*!
	 *	@brief	有効になった直後に呼ばれる。
	 */
	//--------------------------------------------------------
	void Awake()
	{
		_openAnim = null;
		_isReady = false;
	}
	
	//--------------------------------------------------------
	/*!
	 *	@brief	本の初期化
	 */
	//--------------------------------------------------------
	public void	OpenBook()
	{
		this.gameObject.SetActive(true);
		if(_openAnim==null)
		{
			_openAnim = this.gameObject.GetComponent<Animation>();
		}
		_bookEdgeR.SetActive(false);
		_openAnim.Play();
	}
	
	//--------------------------------------------------------
	/*!
	 *	@brief	表紙を隠す
	 */
	//--------------------------------------------------------
	public void HideCover()
	{
		this.gameObject.SetActive(false);
	}
	
	//--------------------------------------------------------
	/*!
	 *	@brief	準備できてるかどうか
	 */
	//--------------------------------------------------------
	public bool IsReady()
	{
		return( _isReady );
	}
	
	//--------------------------------------------------------
	/*!
	 *	@brief	開き終わってるかどうか
	 */
	//--------------------------------------------------------
	public bool IsOpened()
	{
		return( _openAnim.isPlaying==false );
	}
	
	//--------------------------------------------------------
	/*!
	 *	@brief	アニメーションを一発で終わらせる
	 */
	//--------------------------------------------------------
	public void ForceOpen()
	{
		_openAnim.Stop();
		
		// Sampling the clip at its full length poses the object at its last frame, and the
		// animation is already stopped, so IsOpened reports true at once.
		_openAnim.clip.SampleAnimation( _openAnim.gameObject, _openAnim.clip.length );
	}
	
	//--------------------------------------------------------
	/*!
	 *	@brief	準備できたフラグを立てる
	 */
	//--------------------------------------------------------
	public void SetReadyFlg()
	{
		_bookEdgeR.SetActive(true);
		_isReady = true;
	}
};
