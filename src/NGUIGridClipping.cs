/*
 * Extends UIGrid so that, while scrolling, only a window of children near the panel's clip area
 * stays active. Initialize gathers the direct children sorted by name, activates them and can
 * reposition the grid and reset the draggable panel. The next Update deactivates items outside the
 * window starting at _currentIdx. Each later Update tests the item just before and just after the
 * window with CheckClipping and slides the window one index per frame toward whichever is visible.
 * Awake must have cached the transform before Initialize runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIGridClipping : UIGrid {

    public float _margin = 100.0f;
    public int _dispNum = 10;
    public UIPanel _targetPanel;
    
    private Transform _myTrans;
    private List<Transform> _scrollList = new List<Transform>();
    private int _currentIdx;
    private bool _enableCheck;
    private bool _started;
    
	private void Awake() {
        _myTrans = transform;
        _enableCheck = false;
        _started = false;
	}
	
    /// <summary>
    /// Stops the checking until Initialize runs again; items hidden so far are not reactivated
    /// here.
    /// </summary>
    public void Reset() {
        _currentIdx = 0;
        _enableCheck = false;
    }
    
    public void Initialize(bool execReposition) {
        _scrollList.Clear();
        
        // 対象Widgetをリストに格納
        for (int i = 0; i < _myTrans.childCount; ++i)
        {
            Transform trans = _myTrans.GetChild(i);
            _scrollList.Add(trans);
        }
        
        // Widget名をソート
        _scrollList.Sort( delegate( Transform tra1, Transform tra2 ) { return tra1.name.CompareTo( tra2.name ); } );
        
        // GridをActive状態に
        for (int i = 0, imax = _scrollList.Count; i < imax; ++i)
        {
            _scrollList[i].gameObject.SetActive(true);
        }
        
        // スクロール情報をリセット
        if (execReposition)
        {
            Reposition();
            _targetPanel.GetComponent<UIDraggablePanel>().ResetPosition();
            // The index returns to 0 only together with a reposition; otherwise the window keeps
            // its previous start.
            _currentIdx = 0;
        }
        
        _started = false;
        // Clearing _started makes the next Update redo the activation pass for the new list.
        _enableCheck = true;
    }
    
    /// <summary>
    /// Update処理
    /// </summary>
	private void Update() {
        if(!_enableCheck) return;
        
        if (!_started)
        {
            // 最初にWidgetを一時表示状態にし、表示画面外のWidgetを非表示とする
            for (int i = 1, imax = _scrollList.Count; i < imax-1; i++)
            {
                if (_currentIdx <= i && i <= _currentIdx + _dispNum)
                {
                    _scrollList[i].gameObject.SetActive(true);
                }
                else
                {
                    _scrollList[i].gameObject.SetActive(false);
                }
            }
            
            _started = true;
        }
        
        int max = _scrollList.Count;
        if (max <= 0) return;
        
        // 表示状態をチェック
        if (_currentIdx-1 >= 0 && CheckClipping(_scrollList[_currentIdx-1]))
        {
            _scrollList[_currentIdx-1].gameObject.SetActive(true);
            // The trailing item is hidden only when it is not the last item, which stays active.
            if (_currentIdx+_dispNum <= max-2) _scrollList[_currentIdx+_dispNum].gameObject.SetActive(false);
            _currentIdx--;
        }
        else if (_currentIdx+_dispNum + 1 <= max-1 && CheckClipping(_scrollList[_currentIdx+_dispNum+1]))
        {
            _scrollList[_currentIdx+_dispNum+1].gameObject.SetActive(true);
            // Index 0 is not hidden by this step.
            if(_currentIdx >= 1) _scrollList[_currentIdx].gameObject.SetActive(false);
            _currentIdx++;
        }
    }
    
    /// <summary>
    /// クリッピング処理
    /// </summary>
    private bool CheckClipping(Transform target)
    {
        if (target == null)
        {
            DebugUtils.LogError("NGUIGridClipping::CheckClipping Error!!");
            return false;
        }
        
        var clipRange = _targetPanel.clipRange;
        // The item's position is taken relative to the grid's parent by adding the grid's local
        // offset, then compared with the panel's clip range.
        var pos = target.localPosition + _myTrans.localPosition;
        // clipRange holds centre in x,y and size in z,w; the bounds grow by half a cell and by
        // _margin, e.g. centre 0, width 640, cellWidth 100, margin 100 gives -470 to 470.
        var leftPoint = clipRange.x - (clipRange.z/2) - (cellWidth/2) - _margin;
        var rightPoint = clipRange.x + (clipRange.z/2) + (cellWidth/2) + _margin;
        var downPoint = clipRange.y - (clipRange.w/2) - (cellHeight/2) - _margin;
        var upPoint = clipRange.y + (clipRange.w/2) + (cellHeight/2) + _margin;
        
        if ((leftPoint <= pos.x && pos.x <= rightPoint) &&
            (downPoint <= pos.y && pos.y <= upPoint))
        {
            return true;
        }
        
        return false;
    }

}
