/*
 * Pages horizontally through one target board per difficulty and opens the detail carousel for a
 * chosen paper. Initialize builds the boards from DataManager's targetInfo rows with this object
 * as their owner, so their SendMessage calls reach ExecutePaperItem and ShowTreasureDialog. It
 * then restores the last viewed page from PlayerPrefs. Paging works only after OnBoardIn
 * subscribes the drag handlers. Each step springs the board row, updates the arrows, saves the
 * page and passes updateDifficulty to the parent's CloseMessage. While the detail list is open,
 * _disableInput blocks drags and the back key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelTotalWarTargetSelect : MonoBehaviour 
{
	/// <summary>
	/// Indexed by the current page in updateDifficulty, so pages 0 to 4 each have a message.
	/// </summary>
	public static readonly string[] _difficultyMessage = new string[]
    {
        "これくらいなら、いい肩慣らしだな。\n少しはお宝が期待できそうだ！", 
		"ビビるほどの相手でもないだろう。\nボチボチいいお宝が狙えるぜ！", 
		"油断できない相手のようだな。\nいいお宝が落ちそうだぜ！", 
		"かなり手強い奴らだな。\n期待は十分にしてよさそうだ！", 
		"覚悟が必要な相手だな。\n無理は禁物だが、お宝は文句なしだ！" 
    };

	public static readonly string _rareMessage = "今までの奴らとは何かが違うぞ。\n特別いいことがありそうだな！";

    /// <summary>
    /// PlayerPrefs key for the last viewed page. Initialize reads the same literal.
    /// </summary>
    public static string _playerPrefs = "TotalWarTargetSelect";
	
	public SpringPanel _springPanel = null;
	public UIGrid _grid = null;
	
	public GameObject _nullTotalWarTargetDetail = null;

	public UILabel _labelDifficultyMessage = null;
	public GameObject _SelTargetBoard = null;
	public GameObject _nullMessage = null;
	public GameObject[] _arrowLeft = null;
	public GameObject[] _arrowRight = null;
	
	private bool _enableFlick = false;
	private Vector2 _flickStartPos = Vector2.zero;
	private bool _disableInput = false;
	
	private int _curIndex = 0;
	
	private float cellSizeX;
	
	private bool _isSpringPanel = false;
	
	/// <summary>
	/// Set by OnBoardIn. FlickList does nothing until then.
	/// </summary>
	private bool _isBoardIn = false;
	
	private List<TotalWarTargetBoardItem> _targetBoardItems = null;
		
	private PanelTotalWar _parent = null;
	
	public PanelTotalWar Parent
	{
		get { return _parent; }
		set { _parent = value; }
	}
	
	public Texture2D GetTexture( PanelTotalWar.AssetBundleType type )
	{
		return _parent.GetTexture( type );
	}
	
	public bool isCommonDialog()
	{
		return _parent.isCommonDialog();
	}
	
    //---------------------------------------------------------------------
    // カスタムメソッド

	// Use this for initialization
	void Awake () 
	{
		_enableFlick = false;
		_flickStartPos = Vector2.zero;
		_disableInput = false;
		
		_curIndex = 0;
		
		cellSizeX = _grid.cellWidth;
		
		_isSpringPanel = false;
		_isBoardIn = false;

		_targetBoardItems = new List<TotalWarTargetBoardItem>();
	}

    void OnDestroy()
    {
		// _nullMessage is moved under the parent's tweener in Initialize, so it is destroyed here
		// explicitly.
		GameObject.Destroy (_nullMessage);
		_nullMessage = null;
    }
	

	// Update is called once per frame
	void Update () 
	{

		// The back key is handled only while input is enabled and no common dialog is showing.
		if(!_disableInput && !isCommonDialog())
		{
			if( SequenceManager.IsAndroidBack () && !SequenceManager.GetBlockFlag() )
			{
				OnClickBack();
			}
		}
	}

    void OnEnable()
    {
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDragBegin -= TotalWarTargetSelect_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= TotalWarTargetSelect_OnFingerDragMove;
    }

	public void Initialize()
	{
		DestroyItems();
		
		TotalWarTargetBoardItem item = null;
		
		GameObject prefab = null;
		GameObject obj = null;
		
		// Builds one board per difficulty row, and the row index i becomes the board's difficulty
		// index.
		for (int i = 0; i < DataManager.totalwar.targetdata.targetInfo.Length; i++)
		{
			TotalWarTargetInfo[] infoList = DataManager.totalwar.targetdata.targetInfo[i];

			if (prefab == null)
			{
				prefab = (GameObject)Resources.Load("2D/Prefab/NetEvent/TotalWarTargetBoardItem");
			}
			obj = NGUITools.AddChild(_grid.gameObject, prefab);
			obj.name = String.Format("{0:D3}_TotalWarTargetBoardItem", i);
			item = obj.GetComponent<TotalWarTargetBoardItem>();
			
			List<TotalWarTargetInfo> list = new List<TotalWarTargetInfo>();
			for (int j = 0; j < infoList.Length; j++)
			{
				list.Add(infoList[j]);
			}
			item.Initialize(base.gameObject, list, i);
			
			_targetBoardItems.Add(item);
		}
		
		_disableInput = false;
		
        // GetInt returns 0 when the key is missing, so a first visit shows the first board.
        // setList clamps larger saved values, for example 7 with 5 boards becomes 4.
        int currentIndex = PlayerPrefs.GetInt("TotalWarTargetSelect");
        setList(currentIndex);

		// After moving the message under the parent's tweener, its local scale is reset to 1.
		_nullMessage.transform.parent = _parent._tweener.cachedTransform;
		_nullMessage.transform.localScale = new Vector3(1f, 1f, 1f);

		SoundManager.GetSePlayer().PlaySE("SE_IRAI_APPEAR");
		
	}
	
	public void DestroyItems()
	{
		for( int i=0; i<_targetBoardItems.Count; i++ )
		{
			TotalWarTargetBoardItem item = _targetBoardItems[i];
			item.DestroyItem();
		}
		_targetBoardItems.Clear();
	}
	
	public void OnClickBack()
	{
		// While the parent plays a message, the back action is ignored. Otherwise it returns to
		// the menu and blocks further input.
		if( _parent.isMessagePlay() )
		{
			return;
		}
		
		_parent.ChangeSequence( PanelTotalWar.SequenceType.Menu, 0 );
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_disableInput = true;
	}
	
	public void ExecutePaperItem( TotalWarTargetInfo info )
	{
		if( _parent.isMessagePlay() )
		{
			return;
		}
		
		// Ignored while a page slide is animating, so the detail list opens only for a settled
		// board.
		if(_isSpringPanel)
		{
			return;
		}
		
		_parent.ShowTips( PanelTotalWar.TipsType.Detail );		
		_parent.CloseMessage( true, base.gameObject, "updateDifficulty" );
		
		GameObject prefab = (GameObject)Resources.Load("2D/Prefab/NetEvent/Panel_TotalWarTargetDetailList");
		GameObject obj = NGUITools.AddChild(_nullTotalWarTargetDetail, prefab);
		obj.name = "Panel_TotalWarTargetDetailList";
		PanelTotalWarTargetDetailList mPanel = obj.GetComponent<PanelTotalWarTargetDetailList>();
		if(mPanel != null)
		{	
			// Parent is set first because the detail list's FlickList calls Parent.isCommonDialog.
			mPanel.Parent = this;
			mPanel.Initialize( info );
			// Runs from the detail list's OK or cancel. It dismisses and destroys the list, closes
			// the message, and re-enables input. On OK, it moves to helper selection with the
			// middle card's target_id.
			mPanel.BringIn( delegate ( bool ret ) {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                // Unity's overloaded == reports a destroyed component as null, so the callback
                // stops if this panel is gone.
                if (this == null) { return; }
                mPanel.Dismiss (true);
				_parent.CloseMessage( true, base.gameObject, "updateDifficulty" );
				_disableInput = false;
				if(ret)
				{
					TotalWarTargetInfo targetInfo = mPanel.GetInfo();
					if ( targetInfo != null)
					{
						_parent.ChangeSequence(PanelTotalWar.SequenceType.HelperSelect, targetInfo.target_id);
					}
				}

			} );
		}
		
		// Set after the list opens, so board drags and the back key stay blocked until the
		// callback clears the flag.
		_disableInput = true;		
	}
	
	public void ShowTreasureDialog()
	{
		_parent.ShowTreasureDialog();
	}

	#region SpringPanel

	private void TotalWarTargetSelect_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// Same start rules as the detail list, but with no height limit.
		if (_targetBoardItems.Count <= 1 || _disableInput)
		{
			_enableFlick = false;
			return;
		}
		RaycastHit hit = UICamera.lastHit;
		if (hit.collider == null)
		{
			_enableFlick = false;
			return;
		}
		
		_enableFlick = true;
		_flickStartPos = fingerPos;
	}
	
	private void TotalWarTargetSelect_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (!_enableFlick)
		{
			return;
		}
		
		float dx = fingerPos.x - _flickStartPos.x;
		// One page per drag: past 10 px of horizontal travel, the sign of dx picks the direction,
		// and the flick is disabled until the next drag begins.
		if (Mathf.Abs(dx) > 10f)
		{
			FlickList((int)dx);
			_enableFlick = false;
		}
	}
	
	
	private void setList(int index)
	{
		// Prepares the opening tween, in which the row drops from y 640 to x = -curIndex *
		// cellSizeX. The clip range moves right by the same amount, so only that board shows. For
		// example, page 2 with cellSizeX 960 gives x -1920 and shifts clip x by +1920.
		index = Mathf.Max(0, Mathf.Min(_targetBoardItems.Count - 1, index));
		_curIndex = index;
		
		TweenPosition tweenPosition = _SelTargetBoard.GetComponent<TweenPosition>();
		Vector3 pos = _springPanel.cachedTransform.localPosition;
		pos.x = -1f * _curIndex * cellSizeX;
		tweenPosition.to = pos;
		
		Vector3 startPos = _springPanel.cachedTransform.localPosition;
		startPos.x = -1f * _curIndex * cellSizeX;
		startPos.y = 640f;
		tweenPosition.from = startPos;
		
		// 一つのパネルが出るように調整
		UIPanel targetboardPanel = _SelTargetBoard.GetComponent<UIPanel>();
		Vector4 clipRange = targetboardPanel.clipRange;
		clipRange.x += _curIndex * cellSizeX;
		targetboardPanel.clipRange = clipRange;

		updateArrow();

		// 最初の一回はDifficultyは表示しない
		_labelDifficultyMessage.text = string.Empty;
	}
	
	private void FlickList(int direction)
	{
		if (!_isBoardIn)
		{
			return;
		}
		if (_parent.isCommonDialog())
		{
			return;
		}
		
		int index = 0;
		if (direction > 0)
		{
			index = _curIndex - 1;
		}
		else
		{
			index = _curIndex + 1;
		}
		
		// No wrapping: steps before the first board or past the last one are ignored.
		if (index < 0 || index >= _targetBoardItems.Count)
		{
			return;
		}
		_curIndex = index;
		Vector3 pos = _springPanel.cachedTransform.localPosition;
		pos.x = -1f * index * cellSizeX;
		_springPanel.target = pos;
		_springPanel.enabled = true;
		// TotalWarTargetSelect_OnFinished clears _isSpringPanel when the slide ends, which lets
		// ExecutePaperItem work again.
		_springPanel.onFinished += TotalWarTargetSelect_OnFinished;
		_isSpringPanel = true;
		
		updateArrow();

        // 最後に見ていたページを記録しておく
        PlayerPrefs.SetInt(_playerPrefs, _curIndex);
        PlayerPrefs.Save();

		_parent.CloseMessage( true, base.gameObject, "updateDifficulty" );
		SoundManager.GetSePlayer().PlaySE("SE_IRAI_SLIDE");
	}
	
	public void TotalWarTargetSelect_OnFinished()
	{
		_isSpringPanel = false;
	}
	
	public void OnBoardIn()
	{
		// Enables drags and paging once the board has come in. OnDisable removes these handlers.
		FingerGestures.OnFingerDragBegin += TotalWarTargetSelect_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += TotalWarTargetSelect_OnFingerDragMove;
		_isBoardIn = true;
	}
	
	public void OnTapLeft()
	{
		// The left arrow moves to the previous page, like a rightward drag.
		FlickList(1);
	}
	
	public void OnTapRight()
	{
		FlickList(-1);
	}

	#endregion

	private void updateDifficulty()
	{
		int type = DataManager.totalwar.data.GetContinuousStatus();
		
		// Status 4 selects the rare message. Any other status uses the page's message, valid for
		// pages 0 to 4.
		if (type == 4)
			//レアの敵
		{
			_labelDifficultyMessage.text = _rareMessage;
		}
		else
			//レアじゃない敵
		{
			_labelDifficultyMessage.text = _difficultyMessage[_curIndex];
		}
	}

	private void updateArrow()
	{
		// With a single board, both arrows are hidden. Otherwise the left arrow shows past page 0
		// and the right arrow before the last page.
		if (_targetBoardItems.Count <= 1)
		{
			setArrowLeftActive(false);
			setArrowRightActive(false);
		}
		else
		{
			setArrowLeftActive(_curIndex > 0);
			setArrowRightActive(_curIndex < _targetBoardItems.Count - 1);
		}
	}
	
	private void setArrowLeftActive(bool active)
	{
		for (int j = 0; j < _arrowLeft.Length; j++)
		{
			_arrowLeft[j].SetActive(active);
		}
	}
	
	private void setArrowRightActive(bool active)
	{
		for (int j = 0; j < _arrowRight.Length; j++)
		{
			_arrowRight[j].SetActive(active);
		}
	}
}
