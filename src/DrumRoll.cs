/*
 * Drives a vertically scrolled picker. Initialize spawns one item per string under the grid. Each
 * Update, once the panel is released and nearly still, eases it toward the nearest row or a
 * requested snap row. Rows use grid indices starting at gridYMin, so list index = grid index −
 * gridYMin. Clicking an off-centre item requests a snap to it, and clicking the centred one sends
 * funcName to the parent. BringIn and Dismiss play the tween forward or back, and TweenReceiver
 * finishes a dismissal.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DrumRoll : MonoBehaviour
{
	public UIDraggablePanel targetPanel;
	public UIGrid listGrid;
	public TweenPosition tween;
	public GameObject _drumRoot;

	private Transform targetTransform;
	
	private bool snapFlag;
	private int snapIndex;

	private float cellSizeY = 60f;
	private float offsetY = 30f;
	/// <summary>
	/// gridYMin is the grid index of the first item, and Initialize recomputes gridYMax as the
	/// index of the last.
	/// </summary>
	private int gridYMin = -3;
	private int gridYMax = -3;


	private GameObject parentObject;
	private string funcName;

	private bool destroyFlag;
	private bool enableFlag;

	//コールバック関数
	public delegate void lamda_callback_func(DrumRoll roll, DrumRollItem now_item);
	public lamda_callback_func changeIndexCallback {
		get { return _lamdaCallback; }
		set { _lamdaCallback = value; }
	}
	private lamda_callback_func _lamdaCallback ;

	private float _lastScrollPosY;
	private System.Action<bool> _callback = null;

	void Awake()
	{
		targetTransform = targetPanel.cachedTransform;
		enableFlag = false;
		_callback = null;
	}

	private List<DrumRollItem> drumRollItemList = new List<DrumRollItem>();
	private int _preSelectIndex = -1;
	
	public void Initialize(List<string> itemList, int defaultIndex, GameObject parent, string func )
	{
		Initialize(itemList, defaultIndex, parent, func, "2D/Prefab/Common/DrumRollItem");
	}

	public void Initialize(List<string> itemList, int defaultIndex, GameObject parent, string func, string listItemPath )
	{
		//アイテムをロード（しないと読み込まれない）
		GameObject listItemPrefab = Resources.Load( listItemPath ) as GameObject;
		
		//リストをLoad
		int length = itemList.Count;
		for (int i = 0; i < itemList.Count; i++)
		{
			GameObject obj = NGUITools.AddChild(listGrid.gameObject, listItemPrefab);
			DrumRollItem item = obj.GetComponent<DrumRollItem>();
			item.Initialize(i, itemList[i], gameObject, "OnClickSelect");
			drumRollItemList.Add(item);
		}
		// With 5 items and gridYMin -3, gridYMax is 1.
		gridYMax = gridYMin + (length - 1);
		
		listGrid.Reposition();
		
		//初期値として、中央サイズ、オフセットをMethodから取得しておく
		cellSizeY = listGrid.cellHeight;
		// With a cellHeight of 60 the offset is 30, so a panel y of 30 maps to grid row 0.
		offsetY = cellSizeY * 0.5f;
		
		snapFlag = true;
		// A defaultIndex of 2 becomes grid index -1.
		snapIndex = gridYMin + defaultIndex;
		parentObject = parent;
		funcName = func;
		
		enableFlag = true;

		_lastScrollPosY = 0.0f;
	}
	
	public void BringIn()
	{
		
		this.gameObject.SetActive(true);
		tween.Play(true);
		enableFlag = true;

		// Resets the baseline so the next Update measures movement from the current position.
		_lastScrollPosY = targetTransform.localPosition.y;
	}
	
	public void BringIn(int defaultIndex)
	{
		snapFlag = true;
		snapIndex = gridYMin + defaultIndex;
		BringIn();
	}
	
	public void Dismiss(bool destroy, Action<bool> callback = null)
	{
		tween.Play(false);
		destroyFlag = destroy;
		enableFlag = false;
		_callback = callback;
	}

	public void TweenReceiver()
	{
		// Only a reverse finish, as started by Dismiss, hides or destroys the object; a forward
		// finish from BringIn does nothing here.
		if (tween.direction == AnimationOrTween.Direction.Reverse){
			if (destroyFlag){
				Destroy(gameObject);
			}else{
				this.gameObject.SetActive(false);
			}

			if( _callback != null ){
				_callback( destroyFlag );
			}
		}
	}

	void Update()
	{
		if(!enableFlag) return;
		
		float moveValue = Mathf.Abs (targetTransform.localPosition.y - _lastScrollPosY);
		// Snapping waits until the user lets go and the panel has moved under 3 units since the
		// last frame, so it does not fight a drag or fling.
		if( targetPanel.mPressed == false && moveValue < 3.0f ){
			//まず現在位置と補正先の検出
			Vector3 nowPos = targetTransform.localPosition;
			// Example: y 150, cell 60, offset 30 gives (150−30)/60 = 2, which is then clamped to
			// [gridYMin, gridYMax].
			float nowMapPos = (nowPos.y - offsetY) / cellSizeY;
			int idx = Mathf.Clamp(Mathf.RoundToInt(nowMapPos), gridYMin, gridYMax);
			
			//ユーザーフリックでスナップ指定がある場合は強制でスナップする
			if (snapFlag)
			{
				//スナップ中ならスナップする
				if (Mathf.RoundToInt(nowMapPos) == snapIndex)
				{
					snapFlag = false;
				}
				else
				{
					idx = snapIndex;
				}
			}
			
			//最終的な現在座標と目標座標の決定
			float nowTarget = idx * cellSizeY + offsetY;
			
			//目標位置に移動
			float moveY = (nowTarget - nowPos.y) * 0.2f;
			targetPanel.MoveRelative(new Vector3(0,moveY,0));
		}
		
		//変更のリスナーがあれば、変化を検出して、通知する
		if( enableFlag == true && changeIndexCallback != null )
		{
			if( _preSelectIndex < 0 ){
				// Seeded once from the default selection, so the starting row does not fire the
				// callback.
				_preSelectIndex = snapIndex - gridYMin;
			}
			DrumRollItem now_item = GetSnappedItem();
			if( now_item != null )
			{
				int now_index = now_item.GetIndex();
				if( now_index != _preSelectIndex ){
					changeIndexCallback( this, now_item );
					_preSelectIndex = now_index;
				}
			}
		}
		
		_lastScrollPosY = targetTransform.localPosition.y;
	}
	
	public void OnClickSelect(GameObject obj)
	{
		//アニメーション中は何もしない
		if(!enableFlag) return;
		
		DrumRollItem item = obj.GetComponent<DrumRollItem>();
		// Converts the list index to a grid index to compare with the panel position.
		int index = item.GetIndex() + gridYMin;
		
		Vector3 nowPos = targetTransform.localPosition;
		float nowMapPos = (nowPos.y - offsetY) / cellSizeY; 
		int snapIdx = Mathf.RoundToInt(nowMapPos);
		
		//まだ選択してなかったら選択させるよ
		if(index != snapIdx){
			snapIndex = index;
			snapFlag = true;
		}else{
			//そうでなければ、コールバックを返すよ。
			parentObject.SendMessage(funcName, item);
		}
		
	}

	/** 今選択されているアイテムを返す */
	public DrumRollItem GetSnappedItem()
	{
		int index = GetSnappedIndex();
		return drumRollItemList[index];
	}

	/** 今選ばれてるアイテムのインデックスを返す */
	public int GetSnappedIndex()
	{
		//今見ているポイントを取得して、スナップする
		Vector3 nowPos = targetTransform.localPosition;
		float nowMapPos = (nowPos.y - offsetY) / cellSizeY; 
		// Example: with gridYMin -3 and gridYMax 1, a position of 3.4 rounds to 3, clamps to 1 and
		// returns list index 4.
		int anIdx = Mathf.Clamp(Mathf.RoundToInt(nowMapPos), gridYMin, gridYMax) - gridYMin;

		return anIdx;
	}

	/** idx番目のアイテムのテキストを変える */
	public void SetItemText(int idx, string txt)
	{
		if( idx < 0 || idx >= drumRollItemList.Count ){
			return;
		}

		drumRollItemList[idx].SetText( txt );
	}


	/** idx番目の行に、初期値を設定する */
	public void SetInitPosition(int idx)
	{
		// This goes through OnClickSelect, so it does nothing while enableFlag is false. If the
		// row is already centred it sends funcName to the parent instead of snapping.
		OnClickSelect( drumRollItemList[idx].gameObject );
	}

	/** ドラムリストを初期化する */
	public void ClearDrumList()
	{
		for (int i=0; i<drumRollItemList.Count; i++)
		{
			// Only the item objects are destroyed; gridYMax and the snap state keep their values.
			DestroyObject(drumRollItemList[i].gameObject);
		}

		drumRollItemList.Clear();
	}
}
