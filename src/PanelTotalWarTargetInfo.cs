/*
 * Shows a popup whose scroll view stays hidden while the scale tween runs. Awake hides it, and
 * TweenEventReceiver shows it when the panel is not being destroyed. Dismiss hides it again,
 * re-lays out the grid and resets the scroll before reversing the tween. When destroy is
 * requested, the reverse pass deactivates and destroys only this panel's own object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelTotalWarTargetInfo : MonoBehaviour 
{
    public TweenScale _tweener = null;
    public GameObject _touchBlock = null;

    public UIDraggablePanel _scrollView = null;
    public UIGrid _grid = null;

    private List<TotalWarTargetInfoItem> _itemList = null;

    private bool _destroy = false;


    //---------------------------------------------------------------------
    // カスタムメソッド
    //---------------------------------------------------------------------
    void Awake()
    {
        _itemList = new List<TotalWarTargetInfoItem>();

        _scrollView.cachedGameObject.SetActive(false);

        _destroy = false;
    }

	void Update () 
	{
		if( SequenceManager.IsAndroidBack () && !SequenceManager.GetBlockFlag() )
		{
			// The back key closes the popup only while the tween is forward, that is, open or
			// opening.
			if(_tweener.direction == AnimationOrTween.Direction.Forward)
			{
                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				OnTapClose();
			}
		}
	}

	public void Initialize()
    {
        DestroyItems();
	}

	public void DestroyItems()
	{
		// Each item destroys its own GameObject before the list is cleared.
		for(int i = 0; i < _itemList.Count; i++)
		{
			TotalWarTargetInfoItem item = _itemList[i];
			item.DestroyItem();
		}
		_itemList.Clear();
	}


	public void BringIn()
	{
		_tweener.ResetForward ();
		_tweener.Play (true);
	}

	public void Dismiss(bool destroy)
	{
		_touchBlock.SetActive (false);
		_tweener.Play (false);

        _scrollView.cachedGameObject.SetActive(false);
        _grid.Reposition();
        _scrollView.ResetPosition();

		_destroy = destroy;

	}

	void TweenEventReceiver()
	{
        if (!_destroy)
        {
            _scrollView.cachedGameObject.SetActive(true);
            return;
        }

        // 自身のゲームオブジェクトのみ破棄し、生成したオブジェクトは別で管理する
		if(_tweener.direction != AnimationOrTween.Direction.Forward)
		{
			gameObject.SetActive(false);
			NGUITools.Destroy(gameObject);
		}
	}

	public void OnTapClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Dismiss(true);
	}

}
