/*
 * Shows a three-cell carousel over TeacherRewardList.list that wraps at both ends. Initialize
 * creates three LastRewardItem cells, SetIndex fills them with the previous, selected and next
 * data entries, and SetList centres the spring panel on the middle cell. A horizontal drag from
 * the FingerGestures events or a tap calls FlickList. FlickList refills the cells around the
 * neighbour entry, moves the panel instantly to the side cell and lets the SpringPanel glide back
 * to the middle, so the list seems endless. Drag handlers are subscribed in OnEnable and removed
 * in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectLastReward : MonoBehaviour 
{
	/// <summary>
	/// Three cells: previous, selected and next data entry.
	/// </summary>
	private const int ITEM_NUM = 3;

	public UIPanel _clippingPanel;
	public SpringPanel _springPanel;
	public UIGrid _grid;
	public Collider _flickCollider;
	public GameObject _nullArrow;						// 矢印の表示

	// 手動フリック
	private bool _enableFlick = false;				
	private Vector2 _flickStartPos = Vector2.zero;	
	private bool _disableInput = false;
	// フリック
	private int _curIndex = 0;			
	private float cellSizeX;
	private bool _isSpringPanel = false;
	/// <summary>
	/// Clip range captured in Awake; its z and w (size) are reused whenever the clip centre is
	/// moved.
	/// </summary>
	private Vector4 _clippingRange;

	/// <summary>
	/// Data index in TeacherRewardList.list shown in the middle cell, returned by GetCurrentIndex.
	/// </summary>
	private int _selectedIndx;

	private List<LastRewardItem> _itemList;
	private TeacherRewardList _teacherRewardList = null;

	private CardResourceManager _texManager;
	private Texture2D _dummyIcon;

	public int GetCurrentIndex()
	{
		return _selectedIndx;
	}
	
	void Awake()
	{
		cellSizeX = _grid.cellWidth;
		_clippingRange = _clippingPanel.clipRange;
		_itemList = new List<LastRewardItem>();
	}

	void OnEnable()
	{
		FingerGestures.OnFingerDragBegin += SelectStudentReward_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += SelectStudentReward_OnFingerDragMove;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= SelectStudentReward_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= SelectStudentReward_OnFingerDragMove;
	}
	
	void Update()
	{
	}

	public void DestroyItems()
	{
		for(int i = 0; i < _itemList.Count; i++)
		{
			LastRewardItem item = _itemList[i];
		}
		_itemList.Clear();
	}
	
	/// <summary>
	/// Returns without creating any cells when the list or its array is null. The prefab is loaded
	/// once and added three times.
	/// </summary>
	public void Initialize(TeacherRewardList rewardList, int index, CardResourceManager texManager, Texture2D dummyIcon)
	{
		LastRewardItem rewardItem = null;
		GameObject rewardPrefab = null;
		GameObject go = null;
		if(rewardList == null) {return;}
		if(rewardList.list == null) {return;}
		_teacherRewardList = rewardList;
		_texManager = texManager;
		_dummyIcon = dummyIcon;
		for(int i = 0; i < ITEM_NUM; i++)
		{
			if(rewardPrefab == null)
			{
				rewardPrefab = Resources.Load("2D/Prefab/Friend/Teacher/LastRewardItem") as GameObject;	
			}
			go = NGUITools.AddChild(_grid.gameObject, rewardPrefab);
			go.name = string.Format("{0:D3}_LastRewardItem", i);
			rewardItem = go.GetComponent<LastRewardItem>();
			_itemList.Add(rewardItem);
		}
		
		// SetIndex must come first, because SetList only positions cells that already exist.
		SetIndex(index);
		SetList(1);
		// The arrows appear only when there is more than one reward to browse.
		_nullArrow.SetActive(_teacherRewardList.list.Length > 1);
	}
	
	// 指定したIndexを中心として前後2つのデータを取得
	private void SetIndex(int index)
	{
		// Wraps by one step only. Example: with 4 entries, index 0 fills the cells with 3, 0, 1
		// and index 3 fills them with 2, 3, 0. With a single entry, all three cells show entry 0.
		_selectedIndx = index;
		ItemDetail[] dl = _teacherRewardList.list;
		if(dl != null)
		{
			for(int i = 0; i < _itemList.Count; i++)
			{
				int dIndex = index + i - 1;
				if(dIndex < 0)
				{
					dIndex = dl.Length - 1;
				}
				if(dIndex >= dl.Length)
				{
					dIndex = 0;
				}
				LastRewardItem item = _itemList[i];
				item.Initialize(dIndex, dl[dIndex], _texManager, _dummyIcon);
			}
		}
	}

	// フリック許可
	private void SelectStudentReward_OnFingerDragBegin (int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// Also rejects drags that did not start on _flickCollider or that start below y 180.
		if(_itemList.Count <= 1 || _disableInput)
		{
			_enableFlick = false;
			return;
		}
		
		RaycastHit hit = UICamera.lastHit;			
		if(hit.collider == null || hit.collider != _flickCollider)
		{
			_enableFlick = false;
			return;
		}
		if(fingerPos.y < 180f)
		{
			_enableFlick = false;
			return;
		}
		
		_enableFlick = true;
		_flickStartPos = fingerPos;
	}
	
	// フリックで切替
	private void SelectStudentReward_OnFingerDragMove (int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if(!_enableFlick) {return;}
		// Horizontal distance from the drag start. Once it passes 10 the list flicks a single
		// time, and the sign picks the direction: positive, a rightward drag, moves to the
		// previous entry.
		float direction = fingerPos.x - _flickStartPos.x;
		if(Mathf.Abs(direction) > 10f)	
		{
			FlickList((int)direction);
			_enableFlick = false;
		}
	}
	
	// スプリングパネルのリスト設定
	private void SetList(int index)
	{
		// Clamped to 0–2. The panel is placed at x = −index × cell width; e.g. index 1 with
		// cellWidth 200 gives x = −200. The clip centre of one cell width matches the middle cell
		// that Initialize passes.
		index = Mathf.Max(0, Mathf.Min(_itemList.Count - 1, index));
		_curIndex = index;
		GameObject go = _springPanel.cachedGameObject;
		Vector3 pos = _springPanel.cachedTransform.localPosition;
		pos.x = (-1 * _curIndex) * cellSizeX;
		_springPanel.cachedTransform.localPosition = pos;
		_springPanel.target = pos;			
			
		_clippingPanel.clipRange = new Vector4(cellSizeX + cellSizeX * 0, 0f, _clippingRange.z, _clippingRange.w);
	}

	// スプリングパネルのリスト設定
	private void FlickList(int direction)
	{
		// With one entry or none there is nothing to move to.
		if(_teacherRewardList.list.Length <= 1)
		{
			return;
		}

		int nextIndex = 0;
		if(direction > 0)
		{
			nextIndex = _curIndex - 1;
		}
		else
		{
			nextIndex = _curIndex + 1;
		}
		
		if( nextIndex < 0 )
		{
			nextIndex = _itemList.Count - 1;
		}
		else if( nextIndex >= _itemList.Count )
		{
			nextIndex = 0;
		}
		// Because _curIndex is 1 after every flick, the neighbour cell is 0 or 2, and its stored
		// data index becomes the new selection; SetIndex then refills the cells around it.
		LastRewardItem item = _itemList[ nextIndex ];
		SetIndex( item.GetIndex() );
		
		_curIndex = 1;
		Vector3 pos = _springPanel.cachedTransform.localPosition;
		pos.x = (-1 * _curIndex) * cellSizeX;
		_springPanel.target = pos;
		_springPanel.enabled = true;
		_springPanel.onFinished += SelectStudentReward_OnFinished;
		_isSpringPanel = true;
		// After the refill, the old selection sits in cell 2 for a rightward flick and in cell 0
		// for a leftward one. The panel jumps there, to −2 or 0 cell widths, with the clip centre
		// moved to the opposite x so the visible window stays put, and then springs to −1 cell
		// width to reveal the new middle.
		if(direction > 0)	// フリックの方向が右の場合
		{
			GameObject go = _springPanel.cachedGameObject;
			Vector3 pos1 = _springPanel.cachedTransform.localPosition;
			pos1.x = -2f * cellSizeX;
			_springPanel.cachedTransform.localPosition = pos1;
			_clippingPanel.clipRange = new Vector4(cellSizeX + cellSizeX * 1, 0f, _clippingRange.z, _clippingRange.w);
		}
		else	// フリックの方向が左の場合
		{
			GameObject go = _springPanel.cachedGameObject;
			Vector3 pos1 = _springPanel.cachedTransform.localPosition;
			pos1.x = -0f * cellSizeX;
			_springPanel.cachedTransform.localPosition = pos1;
			_clippingPanel.clipRange = new Vector4(cellSizeX + cellSizeX * -1, 0f, _clippingRange.z, _clippingRange.w);
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
	}
	
	// フリック終了
	public void SelectStudentReward_OnFinished()
	{
		// The handler is added on each flick, so it removes itself here and runs once per flick.
		_springPanel.onFinished -= SelectStudentReward_OnFinished;
		_isSpringPanel = false;
	}

	// TAP:左
	public void OnTapLeft()
	{
		// Same as a rightward drag: shows the previous entry.
		FlickList( 1 );
	}

	// TAP:右
	public void OnTapRight()
	{
		FlickList( -1 );
	}

}
