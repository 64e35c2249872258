/*
 * Shows party sets as a three-slot carousel that wraps around PartyManager._maxPartySetNum sets
 * and moves one set per flick or tap. Three PartyCopyItem objects are created once and reused.
 * _partyIdxList records which party each item shows, and _listIdx maps each of the three screen
 * positions to an item. A flick rotates _listIdx, reloads the item that wrapped to the far side
 * with the next party, and snaps it into place, while ListAnimation in Update slides the other two
 * items by one cell. Flicks are ignored until every item reports ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelPartyCopyList : MonoBehaviour
{
	private const int	_listNum				= 3;							// 生成数
	private const	int		_defaultCurrent		= 1;							// 基本表示idx

	/// <summary>
	/// Duration of one slide in seconds; ListAnimation scales each frame's step by deltaTime
	/// divided by this value.
	/// </summary>
	private	const float	_slideTime	= 0.2f;

	//----------変数--------------------

	public	UIGrid			_gridPartyItems;				// 生成するページ
	public	Collider		_flickCollider;					// スロットに触れているかを調べる

	GameObject									_parent;
	PartyManager								_partyManager;
	PanelPartyList							_partyList;						// PanelPartyListへの参照

	/// <summary>
	/// Indexed by item number, not by screen position; _listIdx gives the item at each position.
	/// </summary>
	GameObject[]		_partyItems				= new GameObject[_listNum];		// isnatiate保管用。
	int[]						_partyIdxList			= new int[_listNum];			// 中で所持しているパーティ番号。
	string[]					_spriteName				= new string[_listNum];			// ストック用

	float					cellSizeX;

	/// <summary>
	/// _listIdx[p] is the item at position p, where position 0 is left, 1 is centre and 2 is right.
	/// </summary>
	int[]					_listIdx;
	int						_curListIdx;											// 現在中央にあるListIdx

	bool					_enableFlick;											// フリック画面から開始かどうか
	Vector2				_flickStartPos;

	bool					_isClearEffect;											// クリア時の演出再生

	float					_targetTrans				= 0f;						// 移動しなければならない量
	float					_lateTrans				= 0f;						// のこっている量
	/// <summary>
	/// Holds a position index, which ListAnimation compares with the positions it slides.
	/// </summary>
	int						_warpIdx					= 0;						// 移動挙動に入らない数字を保存
	
	bool					isPanelEnable				= true;				// パネル稼働中か
	bool					isFixed						= true;					// アニメが終了しているか

	int						_initDivisionNum;										// 開始時データ。
	int						_initStageNum;											// 開始時データ。

	/// <summary>
	/// Item number, not position, of the item currently in the centre; Initialize sets it to 1.
	/// </summary>
	int						_centerIdx;

	/// <summary>
	/// Set to true in Update once every item reports IsReady; FlickList does nothing until then.
	/// </summary>
	bool					_isReady;														// アクセスデータ準備ができたか

	//------------------------------

	void Awake()
	{
		_curListIdx			= 0;
		_enableFlick		= false;
		_flickStartPos		= Vector2.zero;
		_listIdx			= new int[_listNum];

		_targetTrans		= 0f;
		_lateTrans			= 0f;
		_warpIdx			= 0;

		isPanelEnable		= true;
		isFixed				= true;

		_isClearEffect		= false;

		_isReady			= false;
	}

	void OnEnable()
	{
		FingerGestures.OnFingerDragBegin	+= PartyCopyList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove		+= PartyCopyList_OnFingerDragMove;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin	-= PartyCopyList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove		-= PartyCopyList_OnFingerDragMove;
	}

	// Update is called once per frame
	void Update()
	{
		ListAnimation();

		// 準備ができたかをチェック
		if ( !_isReady && _partyItems != null && _partyItems.Length > 0 )
		{
			bool		result	= true;
			for ( int i = 0; i < _partyItems.Length; i++ )
			{
				PartyCopyItem		item	= _partyItems[i].GetComponent< PartyCopyItem >();
				if ( item != null )
				{
					result		&= item.IsReady();
				}
			}
			if ( result )
			{
				_isReady	= true;
			}
		}
	}

	//----------初期化まわり----------
	public void Initialize( GameObject parent, PartyManager manager, PanelPartyList list, int currentStage )
	{
		_parent				= parent;
		_partyManager		= manager;
		_partyList			= list;																// 参照を持たせる

		int			max				= _listNum;
		int			current			= currentStage;
		int			maxTrayNum		= PartyManager._maxPartySetNum;

		int			listIdx			= 0;

		_initStageNum	= currentStage;															// 初期データ（ステージ番号）を格納。
		// Example with 10 sets: current 0 fills the items with 9, 0, 1, and current 9 fills them
		// with 8, 9, 0.
		for ( int i = 0;i < max; i++ )
		{
			if ( i == 0 )
			{
				int					prevStage		= currentStage - 1;							// 左トレイのインデックス
				if ( prevStage < 0 )			prevStage	= maxTrayNum - 1;	// 端の値なら最後にする

				setWindowData( prevStage, listIdx );												// partyIdx とListIdxを紐づけて紐付けたブックの画像を登録
			}
			else if ( i > 0 )
			{
				if ( current + i - 1 < maxTrayNum )
				{
					setWindowData( currentStage + i - 1, listIdx );								// partyIdx とListIdxを紐づけて紐付けたブックの画像を登録
				}
				else
				{
					setWindowData( 0, listIdx );													// partyIdx とListIdxを紐づけて紐付けたブックの画像を登録
				}
			}
		

			_listIdx[i]			= listIdx;
			listIdx++;

		}
		//----------UIGridを整列させてセル幅を取得する----------
	

		_gridPartyItems.Reposition();

		// The cell width sets both the resting x of each position and the distance of each slide.
		cellSizeX = _gridPartyItems.cellWidth;

		_curListIdx				= 0;
		_centerIdx				= 1;
		_enableFlick			= false;
		_flickStartPos			= Vector2.zero;
	
		for ( int i = 0; i < _listNum; i++ )
		{
			setListPosition( i );
		}
	}



	public bool	IsExitBtnActive()
	{
		return gameObject.activeSelf;
	}

	public	void		setClearEffect( bool	flag )
	{
		_isClearEffect		= flag;
	}

	//----------タップ処理まわり----------

	void PartyCopyList_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos )
	{
		
		RaycastHit			hitInfo		= UICamera.lastHit;
		
		// レイキャストが当たっていない。RayにフリックカラーがHitしていない
		if ( hitInfo.collider == default( Collider ) || hitInfo.collider.name != _flickCollider.name )
		{
			_enableFlick		= false;																// フリック無しと判定
			return;
		}

		_enableFlick	= true;																			// フリック判定True
		_flickStartPos	= fingerPos;																	// フリック開始位置

	}


	void PartyCopyList_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		if ( !_enableFlick )				return;						// フリック判定がなければ除外する

		float	flick	= fingerPos.x - _flickStartPos.x;
		if ( Mathf.Abs( flick ) > 10f )																// 10以下の値を除外して誤作動を防ぐ
		{
			
			// The signed pixel distance is passed as the direction; FlickList and changeStageList
			// only test its sign.
			FlickList( (int)flick, true);										// フリック処理開始

			_enableFlick	= false;																	// フリック判定を除外する

		}
	}

	public	void	FlickList( int direction, bool isPlaySE )												// directionが移動量として1数扱われる
	{
		if ( !_isReady )
		{
			return;
		}

		if ( isPlaySE )
		{
			SoundManager.GetSePlayer().PlaySE("SE_ENSEI_SWITCH_01");
		}

		int				listIdx0		= 0;
		int				listIdx1		= 0;

		int				current			= _curListIdx;
		
		// A positive direction (a drag to the right, or TapLeft) makes the left item the new
		// centre; _centerIdx steps back through item numbers and wraps from 0 to 2.
		if ( direction > 0 )
		{
			listIdx0	= current - 1;
			listIdx1	= current + 1;
			
			_centerIdx--;
			if ( _centerIdx < 0 )		_centerIdx	= _listNum-1;
		}
		else
		{
			listIdx0	= current + 1;
			listIdx1	= current - 1;

			_centerIdx++;
			if ( _centerIdx > _listNum-1 )		_centerIdx	= 0;
		}
        _curListIdx		= listIdx0;
		//----------中央以外の処理----------

		changeStageList( direction );							// 左右の内容を入れ替えるメソッドをフリックのタイミングで入れる
	}

	public	void	changeStageList( int direction )
	{
		int					maxIdx	= PartyManager._maxPartySetNum;													// パーティ数は取得できている前提
		int					curIdx	= getCurrentPartyIndex( );

		if ( direction > 0 )																											// 右スワイプは★右に移動しろ★と同じ
		{
			// Uses the centre already updated by FlickList, so this is the party to the left of
			// the one now centred.
			int			leftIdx			= getLeftPartyIndex();

			if ( leftIdx < 0 )			leftIdx	= PartyManager._maxPartySetNum-1;

			int[]		copy	= new int[_listIdx.Length];
			_listIdx.CopyTo( copy, 0 );
			// Rotation: the old right item becomes the left one, the old left becomes the centre,
			// and the old centre becomes the right.
			_listIdx[0]	= copy[2];																												// ListIndexの付け替え
			_listIdx[1]	= copy[0];
			_listIdx[2]	= copy[1];
			for ( int i = 0; i < _listIdx.Length; i++ )
			{
				if ( i == 0 )
				{
					// Example: items show 9, 0, 1 with 0 centred; after a right flick 9 is
					// centred, and the old right item is reloaded with 8 and placed at x = 0 while
					// the others slide one cell right.
					setWindowData( leftIdx, _listIdx[i] );														// ListIndexに対応する情報を呼び出す
					setListPosition( i );
					_warpIdx		= i;
				}
				else
				{
					// Both other positions slide; _lateTrans stays positive as the remaining
					// distance in either direction.
					_targetTrans	= cellSizeX;
                    _lateTrans		= cellSizeX;
				}
			}
		}
		else																																	//左スワイプは左に移動しろ
		{
			int			rightIdx		= getRightPartyIndex();

			// Wraps past the last set to 0, matching the left side's wrap to the last set.
			if ( rightIdx >= PartyManager._maxPartySetNum )			rightIdx	= 0;

			int[]	copy	= new int[_listIdx.Length];
			_listIdx.CopyTo( copy, 0 );
			// Rotation: the old centre becomes the left item, the old right becomes the centre,
			// and the old left wraps to the right.
			_listIdx[0]	= copy[1];
			_listIdx[1]	= copy[2];																												// ListIndexの付け替え
			_listIdx[2]	= copy[0];
			for ( int i = 0; i < _listIdx.Length; i++ )
			{
				if ( i == 2 )
				{
					setWindowData( rightIdx, _listIdx[i] );
					setListPosition( i );
					_warpIdx		= i;
				}
				else
				{
					// Leftward slide: the step's sign comes from _targetTrans, while the remaining
					// distance is still counted as positive.
					_targetTrans	= -cellSizeX;
                    _lateTrans		= cellSizeX;
				}
			}
		}
	}


	private	void	setListPosition( int idx )
	{
		Vector3		pos;
		// Resting x for position idx is 0, one cell or two cells.
		pos.x			= cellSizeX * idx;
		pos.y			= 0;
		pos.z			= 0;
		_partyItems[_listIdx[idx]].transform.localPosition			= pos;
	}



	private	void	ListAnimation()
	{

		if ( isPanelEnable )
		{
			// Per-frame step covering a full cell in about 0.2 s; for example, a cell of 200 and a
			// 0.016 s frame give 16 units.
			float			calc		= _targetTrans *  Time.deltaTime / _slideTime;
			bool			result		= false;
	
			if ( _targetTrans > 0 )
			{
				// Sliding continues while the remaining distance exceeds the truncated step size,
				// for either sign.
				if ( _lateTrans > (int)calc )							result		= true;				// 超えていないなら
			}
			else if ( _targetTrans < 0 )
			{
				if ( _lateTrans > (int)(calc*-1) )					result		= true;				// 超えていないなら
			}
			
			if ( result )
			{
				isFixed	= false;

				float	deltaTime		= Time.deltaTime;
				float	fixedDeltaTime	= Time.fixedDeltaTime;

				for ( int i = 0; i < _listNum; i++ )
				{
					if ( _warpIdx == i )											continue;											// 瞬間移動したidxは除外する
					Vector3			pos;
					pos				= new Vector3();
					pos.x			+= calc;
					pos.y			= 0;
					pos.z			= 0;
					_partyItems[_listIdx[i]].transform.localPosition	+= pos;
				}

				// Both branches shrink _lateTrans by the truncated step's size, since calc is
				// negative in the leftward case.
				if ( _targetTrans >= 0 )			_lateTrans		-= (int)calc;
				else								_lateTrans		+= (int)calc;

			}
			else if ( !isFixed )	// 通常配置に戻して再びアニメをとめる
			{
				// Snapping every item to its resting position removes the remainder left by the
				// truncated steps.
				for ( int i = 0; i < _listNum; i++ )
				{
					setListPosition( i );
				}
				_targetTrans		= 0f;				// 初期化
				_lateTrans			= 0f;				// 初期化
				isFixed				= true;
			}
		}
	}



	//----------セッター・ゲッター----------
	
	public	void	setWindowData( int partyIndex, int ListIndex )
	{
		// Items are created on first use, and after that they are only re-initialized with a new
		// party.
		if ( _partyItems[ListIndex] == null )
		{
			_partyItems[ListIndex]			= NGUITools.AddChild( _gridPartyItems.gameObject, Resources.Load( "2D/Prefab/Party/PartyCopyItem" ) as GameObject );
			_partyItems[ListIndex].name		= "PartyCopyItem";
		}

		_partyIdxList[ListIndex]		= partyIndex;
		PartyCopyItem item	= _partyItems[ListIndex].GetComponent< PartyCopyItem >();
		item.Initialize( _parent, _partyManager, _partyList, partyIndex );
	}

	public int	getCurrentPartyIndex()
	{
		return	_partyIdxList[_centerIdx];
	}

	public int	getRightPartyIndex()
	{
		// No wrap is applied here; changeStageList wraps the result.
		return	_partyIdxList[_centerIdx] + 1;
	}

	public int	getLeftPartyIndex()
	{
		return	_partyIdxList[_centerIdx] - 1;
	}
	//遷移
	public void TapRight()
	{
		// A negative direction brings the right item into the centre; only the sign of the value
		// is tested.
		FlickList( -10, true );
	}
	
	public void TapLeft()
	{
		FlickList( 10, true );
	}

	// リストの動作が完了しているか外部への通知
	public	bool	IsFixed()
	{
		return	isFixed;
	}


	public void SetLeaderLabel()
	{
		// Refreshes all three items, including the two off-centre ones, so Initialize must have
		// created them.
		for ( int i = 0; i < _partyItems.Length; i++ )
		{
			PartyCopyItem			item	= _partyItems[i].GetComponent< PartyCopyItem>();
			item.setLeaderLabel();
		}
	}

	public void SetCostInfo()
	{
		for ( int i = 0; i < _partyItems.Length; i++ )
		{
			PartyCopyItem			item	= _partyItems[i].GetComponent< PartyCopyItem>();
			item.SetCostText();
		}
	}
}
