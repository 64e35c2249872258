/*
 * Shows a three-cell carousel over a TeacherRewardList's items and their comments, wrapping around
 * at both ends. Initialize creates three StudentRewardItem cells, SetIndex gives each cell its
 * data index, item and comment for the previous, selected and next entries, and SetList centres
 * the spring panel on the middle cell. FingerGestures drag events, subscribed while enabled, or
 * the tap handlers call FlickList. FlickList refills the cells around the neighbour entry, moves
 * the panel instantly to the side cell and springs it back to the middle. GetTableID and
 * GetCurrentIndex report which table and entry are shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SelectStudentReward : MonoBehaviour 
{
	/// <summary>
	/// Three cells: previous, selected and next entry.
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
	/// Clip range from Awake; its size components are kept while the clip centre moves.
	/// </summary>
	private Vector4 _clippingRange;

	/// <summary>
	/// Data index shown in the middle cell, returned by GetCurrentIndex.
	/// </summary>
	private int _selectedIndx;

	private List<StudentRewardItem> _itemList;
	private TeacherRewardList _teacherRewardList = null;

	private CardResourceManager _texManager;
	private Texture2D _dummyIcon;

	/// <summary>
	/// Returns 0 until Initialize has stored a reward list.
	/// </summary>
	public int GetTableID()
	{
		if(_teacherRewardList != null)
		{
			return _teacherRewardList.table_id;
		}
		return 0;
	}

	public int GetCurrentIndex()
	{
		return _selectedIndx;
	}
	
	void Awake()
	{
		cellSizeX = _grid.cellWidth;
		_clippingRange = _clippingPanel.clipRange;
		_itemList = new List<StudentRewardItem>();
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
			StudentRewardItem item = _itemList[i];
		}
		_itemList.Clear();
	}
	
	/// <summary>
	/// Nothing is created when the list or its item array is null. Otherwise the prefab is loaded
	/// once and three cells are added.
	/// </summary>
	public void Initialize(TeacherRewardList rewardList, int index, CardResourceManager texManager, Texture2D dummyIcon)
	{
		StudentRewardItem rewardItem = null;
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
				rewardPrefab = Resources.Load("2D/Prefab/Friend/Teacher/StudentRewardItem") as GameObject;	
			}
			go = NGUITools.AddChild(_grid.gameObject, rewardPrefab);
			go.name = string.Format("{0:D3}_StudentRewardItem", i);
			rewardItem = go.GetComponent<StudentRewardItem>();
			_itemList.Add(rewardItem);
		}
		
		// Cells must be filled before SetList positions the panel on the middle one.
		SetIndex(index);
		SetList(1);
		// The arrows are shown only when more than one reward exists.
		_nullArrow.SetActive(_teacherRewardList.list.Length > 1);
	}
	
	// 指定したIndexを中心として前後2つのデータを取得
	private void SetIndex(int index)
	{
		// Wraps by one step. Example: with 3 entries, index 0 gives the cells 2, 0, 1 and index 2
		// gives 1, 2, 0; with 2 entries, index 0 gives 1, 0, 1.
		_selectedIndx = index;
		ItemDetail[] dl = _teacherRewardList.list;
		string[] cl = _teacherRewardList.comment_list;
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
				// comment_list is read with the same index as list, so it must have an entry for
				// every item index.
				string comment = cl[dIndex];
				StudentRewardItem item = _itemList[i];
				item.Initialize(dIndex, dl[dIndex], comment, _texManager, _dummyIcon);
			}
		}
	}

	// フリック許可
	private void SelectStudentReward_OnFingerDragBegin (int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// Drags that start off _flickCollider or below y 180 are also rejected.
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
		// Distance from the drag start. Past 10 in either direction the list flicks once; a
		// positive, rightward value selects the previous entry.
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
		// Clamped to 0–2, with the panel at x = −index × cell width; e.g. index 1 and a cell width
		// of 150 give −150. The clip centre of one cell width matches the middle cell that
		// Initialize uses.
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
		// With at most one entry the carousel does not move.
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
		// The neighbour cell, 0 or 2 since _curIndex is 1, supplies the data index that becomes
		// the new centre.
		StudentRewardItem item = _itemList[ nextIndex ];
		SetIndex( item.GetIndex() );
		
		_curIndex = 1;
		Vector3 pos = _springPanel.cachedTransform.localPosition;
		pos.x = (-1 * _curIndex) * cellSizeX;
		_springPanel.target = pos;
		_springPanel.enabled = true;
		_springPanel.onFinished += SelectStudentReward_OnFinished;
		_isSpringPanel = true;
		// After the refill, the previously shown entry lies in cell 2 for a rightward flick and in
		// cell 0 for a leftward one. The panel is placed there, with the clip centre at the
		// opposite x so the view stays still, and then springs back to the middle cell.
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
		// Removes the per-flick subscription so each added handler runs once.
		_springPanel.onFinished -= SelectStudentReward_OnFinished;
		_isSpringPanel = false;
	}

	// TAP:左
	public void OnTapLeft()
	{
		// Behaves like a rightward drag and moves to the previous entry.
		FlickList( 1 );
	}

	// TAP:右
	public void OnTapRight()
	{
		FlickList( -1 );
	}
}
