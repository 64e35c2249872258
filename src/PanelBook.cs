/*
 * Drives a book-style panel through opening, page fades and page flips, leaving the visuals to a
 * cover controller, a page effect component and three Animation components. Callers start a phase
 * with OpenBookCover, StartPageFadeIn, StartPageFadeOut or FlipPage. Update then advances
 * _animState each frame by polling the cover and the page effect, and callers poll GetBookState
 * for BookOpen or FadeDone. _curPageType picks which of the two page objects is shown, while
 * _flipPageType is the type handed to the page effect for fades and flips.
 */
using UnityEngine;

public class PanelBook : MonoBehaviour
{
	public enum BookPageType
	{
		Dark,
		White,
		Max,
	}
	
	public BookController _bookCover;
	public PanelPageEffect _bookPageEffect;
	public GameObject _nullPageWhite;
	public GameObject _nullPageDark;
	public Animation _leftEdgeAnim;
	
	private Animation _pageAnimWhite;
	private Animation _pageAnimDark;

	/// <summary>
	/// Both start at Max, meaning no type chosen. _curPageType changes only through SetPageType,
	/// and _flipPageType only through OpenBookCover and FlipPage.
	/// </summary>
	private BookPageType _curPageType;
	private BookPageType _flipPageType;

	public enum BookAnimState
	{
		OpenCover,
		OpenLeftSide,
		BookOpen,
		PageFadeIn,
		PageFadeOut,
		FadeDone,
		FlipPage,
		FlipDone,
		Max,
	}
	/// <summary>
	/// Max means idle. Update acts only in OpenCover, OpenLeftSide, PageFadeIn and PageFadeOut;
	/// every other state stays until a public method changes it.
	/// </summary>
	private BookAnimState _animState;

	private PanelPageEffect.PageSide _curFlipSide;

	void Awake()
	{
		_pageAnimWhite = _nullPageWhite.GetComponent<Animation>();
		_pageAnimDark = _nullPageDark.GetComponent<Animation>();
		_bookCover.gameObject.SetActive(false);
		_bookPageEffect.EnablePages(false);
		_nullPageWhite.SetActive(false);
		_nullPageDark.SetActive(false);
		_curPageType = BookPageType.Max;
		_flipPageType = BookPageType.Max;
		_animState = BookAnimState.Max;
		_curFlipSide = PanelPageEffect.PageSide.Max;
	}
	
	void Update()
	{
		switch(_animState)
		{
		case BookAnimState.OpenCover :
			if(_bookCover.IsReady())
			{
				_bookPageEffect.EnablePages(true);
				_animState = BookAnimState.OpenLeftSide;
			}
			break;
		// HideCover is called on every frame the cover reports opened, until the left edge
		// animation stops. Only then is the left page shown and the state set to BookOpen.
		case BookAnimState.OpenLeftSide :
			if(_bookCover.IsOpened())
			{
				_bookCover.HideCover();
			}
			if(!_leftEdgeAnim.isPlaying)
			{
				_bookPageEffect.SetPageVisible(PanelPageEffect.PageSide.LeftSide, _flipPageType);
				_animState = BookAnimState.BookOpen;
			}
			break;
		case BookAnimState.PageFadeIn :
		case BookAnimState.PageFadeOut :
			// Both sides must report done before FadeDone. After a fade-out the pages are also
			// disabled here, so StartPageFadeOut needs no later cleanup call.
			if(_bookPageEffect.IsFadeDone(PanelPageEffect.PageSide.LeftSide, _flipPageType) && 
			   _bookPageEffect.IsFadeDone(PanelPageEffect.PageSide.RightSide, _flipPageType))
			{
				if(_animState == BookAnimState.PageFadeOut)
				{
					_bookPageEffect.EnablePages(false);
				}
				_animState = BookAnimState.FadeDone;
			}
			break;
		}
	}

	// 表紙open指示
	public void OpenBookCover()
	{
		_bookCover.gameObject.SetActive(true);
		_bookCover.OpenBook();
		// While _curPageType is still Max, no page animation plays and _flipPageType keeps its old
		// value, though the cover and left edge still open.
		if(_curPageType == BookPageType.White)
		{
			// 使用してるページタイプの開くアニメを再生する
			SetPageType(BookPageType.White);
			_pageAnimWhite.Play();
			// WhiteタイプのページをFlipページとして使用するため、指定しておく
			_flipPageType = BookPageType.White;
		} else if(_curPageType == BookPageType.Dark) {
			SetPageType(BookPageType.Dark);
			_pageAnimDark.Play();
			_flipPageType = BookPageType.Dark;
		}
		// 開くアニメをセット
		_leftEdgeAnim.Play();
		_animState = BookAnimState.OpenCover;
	}

	/// <summary>
	/// ブックアニメを飛ばしてブックを開いた状態にする
	/// </summary>
	public void ForceOpenBook()
	{
		// Each animation is stopped and its clip sampled at its full length, which poses the
		// object on the last frame. _animState is left unchanged.
		_bookCover.ForceOpen();

		if(_curPageType == BookPageType.White) {
			_pageAnimWhite.Stop();
			_pageAnimWhite.clip.SampleAnimation( _pageAnimWhite.gameObject, _pageAnimWhite.clip.length );
		} else if(_curPageType == BookPageType.Dark){
			_pageAnimDark.Stop();
			_pageAnimDark.clip.SampleAnimation( _pageAnimDark.gameObject, _pageAnimDark.clip.length );
		}
		_leftEdgeAnim.Stop();
		_leftEdgeAnim.clip.SampleAnimation( _leftEdgeAnim.gameObject, _leftEdgeAnim.clip.length );
	}

	public void SetPageType(BookPageType type)
	{
		switch(type)
		{
		case BookPageType.Dark:
			_nullPageWhite.SetActive(false);
			_nullPageDark.SetActive(true);
			break;
		case BookPageType.White:
			_nullPageWhite.SetActive(true);
			_nullPageDark.SetActive(false);
			break;
		}
		_curPageType = type;
	}
	
	public BookPageType GetCurrentPageType()
	{
		return _curPageType;
	}

	// ※ページイン、アウト終了検知は BookAnimState.FadeDone で行う
	public void StartPageFadeIn(float duration, float delayLeft, float delayRight)
	{
		_bookPageEffect.EnablePages(true);
		// A negative delay skips that side; zero or more starts that side's fade after the delay.
		// StartPageFadeOut applies the same rule.
		if(delayLeft >= 0) {
			_bookPageEffect.PageFadeIn(PanelPageEffect.PageSide.LeftSide, _flipPageType, duration, delayLeft);
		}
		if(delayRight >= 0) {
			_bookPageEffect.PageFadeIn(PanelPageEffect.PageSide.RightSide, _flipPageType, duration, delayRight);
		}
		_animState = BookAnimState.PageFadeIn;
	}

	// ※ページイン、アウト終了検知は BookAnimState.FadeDone で行う
	// エフェクト終了時にページ消します
	public void StartPageFadeOut(float duration, float delayLeft, float delayRight)
	{
		_bookPageEffect.EnablePages(true);
		if(delayLeft >= 0) {
			_bookPageEffect.PageFadeOut(PanelPageEffect.PageSide.LeftSide, _flipPageType, duration, delayLeft);
		}
		if(delayRight >= 0) {
			_bookPageEffect.PageFadeOut(PanelPageEffect.PageSide.RightSide, _flipPageType, duration, delayRight);
		}
		_animState = BookAnimState.PageFadeOut;
	}
	
	public bool IsFadeDone(PanelPageEffect.PageSide side)
	{
		// Outside a fade state this reports true, so polling before any fade or after FadeDone
		// never blocks.
		if(_animState == BookAnimState.PageFadeIn || _animState == BookAnimState.PageFadeOut)
		{
			return _bookPageEffect.IsFadeDone(side, _flipPageType);
		}
		return true;
	}
	
	// ページめくりステート
	public void FlipPage(PanelPageEffect.PageSide side, BookPageType pageType, float delay)
	{
		// The type recorded here becomes the one later fades pass to the page effect.
		_bookPageEffect.FlipPage(side, delay);
		_curFlipSide = side;
		_flipPageType = pageType;
	}
	
	public PanelPageEffect.PageSide GetCurrentPageFlipSide()
	{
		return _curFlipSide;
	}

	// ページめくり終了検知
	public bool IsFlipDone()
	{
		return _bookPageEffect.IsFlipDone();
	}

	public BookAnimState GetBookState()
	{
		return _animState;
	}
}
