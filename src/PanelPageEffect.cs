/*
 * Plays a delayed page-curl animation and shows, hides or fades page sprites for a book view.
 * FlipPage poses the curl at its first frame and arms a countdown. Update starts the clip when the
 * delay runs out and deactivates the effect object once it stops, and IsFlipDone reports that end.
 * Page faders sit in one array indexed by page type and side.
 */
using UnityEngine;

public class PanelPageEffect : MonoBehaviour
{
	public GameObject _nullPages;
	public NGUISpriteFader[] _pageFader;
	public GameObject _flipEffect;

	/// <summary>
	/// Cached on the first FlipPage; until then Update does nothing and IsFlipDone returns true.
	/// </summary>
	private Animation _effectAnim;
	private string _animName;
	private bool _playPageFlip;
	/// <summary>
	/// Seconds left before the curl starts; counted down only while _playPageFlip is set.
	/// </summary>
	private float _counter;

	public enum PageSide
	{
		LeftSide = 0,
		RightSide,
		Max
	};


	//--------------------------------------------------------------
	// unity event
	void Awake()
	{
		_effectAnim = null;
		DisableAll();
		_animName = string.Empty;
	}

	void Update()
	{
		if (_effectAnim == null)
		{
			return;
		}

		if (_playPageFlip)
		{
			_counter -= Time.deltaTime;
			if (_counter <= 0.0f)
			{
				_flipEffect.SetActive(true);
				_effectAnim.Play(_animName);
				_playPageFlip = false;
			}
		}
		else if (_flipEffect.activeSelf && _effectAnim.isPlaying == false)
		{
			_flipEffect.SetActive(false);
		}
	}

	//--------------------------------------------------------------
	//!
	public void FlipPage(PageSide side, float delay)
	{
		_flipEffect.SetActive(true);
		if (_effectAnim == null)
		{
			_effectAnim = _flipEffect.GetComponent<Animation>();
		}

		// The left side uses PageCurl_01, the right side PageCurl_00.
		if (side == PageSide.LeftSide)
		{
			_animName = "PageCurl_01";
		}
		else
		{
			_animName = "PageCurl_00";
		}
		// Sampling time 0 shows the curl's first pose while the delay runs.
		_effectAnim.GetClip(_animName).SampleAnimation(_flipEffect, 0.0f);
		_counter = delay;
		_playPageFlip = true;
	}
	public bool IsFlipDone()
	{
		if (_playPageFlip)
		{
			return false;
		}

		if (_effectAnim == null)
		{
			return true;
		}

		return (!_effectAnim.isPlaying);
	}

	//--------------------------------------------------------------
	//!
	public void EnablePages(bool enable)
	{
		_nullPages.SetActive(enable);
	}
	public void DisableAll()
	{
		_flipEffect.SetActive(false);
		for (int i = 0; i < _pageFader.Length; ++i)
		{
			_pageFader[i].Hide();
		}
		_nullPages.SetActive(false);
	}

	//--------------------------------------------------------------
	//!
	public void SetPageVisible(PageSide side, PanelBook.BookPageType type)
	{
		// Two faders per page type: index = type × 2 + side, e.g. type 1 on RightSide gives 3; the
		// array must hold every type's pair.
		int fader = ((int)type * (int)PageSide.Max) + (int)side;
		_pageFader[fader].SetVisible();
	}
	public void HidePage(PageSide side, PanelBook.BookPageType type)
	{
		int fader = ((int)type * (int)PageSide.Max) + (int)side;
		_pageFader[fader].Hide();
	}
	public void PageFadeIn(PageSide side, PanelBook.BookPageType type, float duration, float delay)
	{
		int fader = ((int)type * (int)PageSide.Max) + (int)side;
		_pageFader[fader].FadeIn(duration, delay);
	}
	public void PageFadeOut(PageSide side, PanelBook.BookPageType type, float duration, float delay)
	{
		int fader = ((int)type * (int)PageSide.Max) + (int)side;
		_pageFader[fader].FadeOut(duration, delay);
	}
	public bool IsFadeDone(PageSide side, PanelBook.BookPageType type)
	{
		int fader = ((int)type * (int)PageSide.Max) + (int)side;
		return (!_pageFader[fader].IsFading());
	}
}
