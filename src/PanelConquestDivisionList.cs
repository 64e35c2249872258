/*
 * Runs a strip of three expedition panels that the player flicks sideways, with the chosen
 * expedition in the centre and its neighbours on either side. Initialize fills and places the
 * three grid items. A horizontal drag over the stage background calls FlickList, which rotates the
 * item order, refills the item that wraps to the far edge and arms a slide. Update then advances
 * that slide every frame through RewardPanelAnimation. setWindowData writes one item's number
 * sprites, enemy count, seal and first-clear reward from DataManager.conquest, and the shared
 * isFixed flag refuses new drags until a slide has settled.
 */
using UnityEngine;

public class PanelConquestDivisionList : MonoBehaviour
{
	#region member definition
	/// <summary>
	/// Number of grid items in the strip; the explicit rotations in changeStageList and the loops
	/// in RewardPanelAnimation are written for exactly three.
	/// </summary>
	private const int _listNum = 3;
	private const int _defaultCurrent= 1;
	/// <summary>
	/// Seconds a one-cell slide takes, since each frame moves _targetTrans * deltaTime / 0.2; a
	/// 200-unit cell at 60 fps advances about 16.7 units per frame.
	/// </summary>
	private const float _slideTime = 0.2f;
	
	/// <summary>
	/// Digit-count variants per grid item: set 1 with base 1 is for one-digit numbers, set 2 for
	/// two digits and set 3 for three, and setWindowData turns on one number set and one base set
	/// per item.
	/// </summary>
	public GameObject[] _numberSet1;
	public GameObject[] _baseSet1;
	public GameObject[] _numberSet2;
	public GameObject[] _baseSet2;
	public GameObject[] _numberSet3;
	public GameObject[] _baseSet3;
	
	/// <summary>
	/// Enemy occurrence count label per grid item, filled from the block data in setWindowData.
	/// </summary>
	public UILabel[]	_enemyNum;
	
	public UIGrid		_gridPartyItems;
	/// <summary>
	/// Grid item roots moved by setListPosition and RewardPanelAnimation, indexed by grid item
	/// number rather than by on-screen position.
	/// </summary>
	public GameObject[]	_nullGridItems;
	
	/// <summary>
	/// Disabled while setClearEffect(true) is in force and re-enabled when it is cleared.
	/// </summary>
	public UIButton[]	_buttonInfomation;
	
	public GameObject[]	_nullSeal;				// シールオブジェクト
	public GameObject[]	_nullFirstReward;		// 初回報酬オブジェクト

	public UISprite[]	_firstRewardIcon;		// 初回報酬アイコン.
	public UIAtlas _iconAtlas1;
	public UIAtlas _iconAtlas2;
	public UISlicedSprite[]	_rewardBase;
	public UISlicedSprite[]	_rewardTextBase;
	/// <summary>
	/// Normal tints of the reward frame and its text base; setWindowData multiplies them by 0.3
	/// when the reward's expedition is already cleared.
	/// </summary>
	private readonly Color _rewardBaseColor	= new Color(1f, 0.88f, 0.56f);
	private readonly Color _rewardTxtBaseColor	= new Color(0.45f, 0.36f, 0.14f);
	
	//-----------------------------------
	// 数字表示関連.
	public GameObject[]	_figure000;
	/// <summary>
	/// The _figureXYZ fields follow digit-count category, digit position, then 0 for the sprite
	/// object or 1 for the separate object used when that digit is 1; the Num and NumShadow sprites
	/// take their names from spriteNumname.
	/// </summary>
	public GameObject[]	_figure001;
	public UISprite[]	_figure00Num;
	public UISprite[]	_figure00NumShadow;
	public GameObject[]	_figure100;
	public GameObject[]	_figure101;
	public GameObject[]	_figure110;
	public GameObject[]	_figure111;
	public UISprite[]	_figure10Num;
	public UISprite[]	_figure10NumShadow;
	public UISprite[]	_figure11Num;
	public UISprite[]	_figure11NumShadow;
	public GameObject[]	_figure200;
	public GameObject[]	_figure201;
	public GameObject[]	_figure210;
	public GameObject[]	_figure211;
	public GameObject[]	_figure220;
	public GameObject[]	_figure221;
	public UISprite[]	_figure20Num;
	public UISprite[]	_figure20NumShadow;
	public UISprite[]	_figure21Num;
	public UISprite[]	_figure21NumShadow;
	public UISprite[]	_figure22Num;
	public UISprite[]	_figure22NumShadow;
	
	/// <summary>
	/// Sprite names indexed by digit value 0 to 9.
	/// </summary>
	static readonly string[] spriteNumname = {
		"main_gui_Conquest_num_0",
		"main_gui_Conquest_num_1",
		"main_gui_Conquest_num_2",
		"main_gui_Conquest_num_3",
		"main_gui_Conquest_num_4",
		"main_gui_Conquest_num_5",
		"main_gui_Conquest_num_6",
		"main_gui_Conquest_num_7",
		"main_gui_Conquest_num_8",
		"main_gui_Conquest_num_9",
	};
	
	//-----------------------------------

	private ConquestExpenditionData		_expenditionData;

	/// <summary>
	/// Grid cell width read in Initialize; a slide moves the items by this distance, and
	/// setListPosition places position n at n times it.
	/// </summary>
	private float	cellSizeX;

	/// <summary>
	/// One-based expedition number shown by each grid item, indexed by grid item;
	/// getCurrentExpenditionCount reads the entry at _centerIdx.
	/// </summary>
	private int[]	_expenditionNum = new int[_listNum];
	/// <summary>
	/// Maps on-screen position (0 left, 1 centre, 2 right) to a grid item index; changeStageList
	/// rotates it one step per flick instead of rebuilding the items.
	/// </summary>
	private int[]	_listIdx;
	/// <summary>
	/// Signed count of flicks since Initialize: minus one per step to the previous expedition and
	/// plus one per step to the next. changeStageList derives the new edge item's expedition from
	/// it.
	/// </summary>
	private int 	_curListIdx;
	private bool	_enableFlick;
	/// <summary>
	/// Finger position at drag start; a flick fires once the horizontal distance from here passes
	/// 10.
	/// </summary>
	private Vector2	_flickStartPos;
	
	/// <summary>
	/// Set by setClearEffect; while true, drag starts are ignored.
	/// </summary>
	private bool	_isClearEffect;

	/// <summary>
	/// Digit-count category per grid item: 0 below 10, 1 for 10 to 99, 2 for 100 and up.
	/// </summary>
	private int[] _figure			= new int[3];
	/// <summary>
	/// Ones, tens and hundreds digits per grid item, in that order across _numFigure01 to
	/// _numFigure03.
	/// </summary>
	private int[] _numFigure01		= new int[3];
	private int[] _numFigure02		= new int[3];
	private int[] _numFigure03		= new int[3];

	/// <summary>
	/// Signed distance of the running slide, plus or minus cellSizeX; 0 means no slide is armed.
	/// </summary>
	private float	_targetTrans;
	/// <summary>
	/// Remaining slide distance as a positive magnitude, counted down in whole units each frame.
	/// </summary>
	private float	_lateTrans;
	/// <summary>
	/// On-screen position of the item changeStageList has already snapped to its cell;
	/// RewardPanelAnimation leaves it out while sliding the others.
	/// </summary>
	private int		_warpIdx;
	
	private bool isPanelEnable;
	/// <summary>
	/// True while no slide is running; RewardPanelAnimation does its final snap only on the change
	/// from false to true.
	/// </summary>
	private bool isFixed;
	
	private bool _isChangeList;
	private bool _isPlayOpenSE;
	
	/// <summary>
	/// Zero-based expedition that was centred when Initialize ran; all wrap calculations in
	/// changeStageList start from it.
	/// </summary>
	private int _initStageNum;
	/// <summary>
	/// Grid item index currently in the centre position; it starts at 1 and wraps within 0..2 as
	/// FlickList rotates.
	/// </summary>
	private int _centerIdx;
	
	#endregion
	
	#region Unity function
	
	void Awake ()
	{
		// The panel starts hidden; its grid items get data and positions only in Initialize.
		gameObject.SetActive( false );
		_curListIdx = 0;
		_enableFlick = false;
		_flickStartPos = Vector2.zero;
		
		_listIdx = new int[_listNum];
		_targetTrans = 0.0f;
		_lateTrans = 0.0f;
		_warpIdx = 0;
		isPanelEnable = false;
		// Starts fixed so the first drag is accepted and RewardPanelAnimation has nothing to snap.
		isFixed = true;
		_isChangeList = false;
		isPanelEnable = true;
		_isPlayOpenSE = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		RewardPanelAnimation();
	}
	
	void OnEnable ()
	{
		// Drag handlers are attached only while the object is active, and OnDisable detaches them,
		// so a hidden list does not react to drags.
		FingerGestures.OnFingerDragBegin += ConquestList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += ConquestList_OnFingerDragMove;
	}
	
	void OnDisable ()
	{
		FingerGestures.OnFingerDragBegin -= ConquestList_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= ConquestList_OnFingerDragMove;
	}

	#endregion

	/// <summary>
	/// Fills the three grid items around currentStage, which is one-based, and wraps the
	/// neighbours. With currentStage 1 and three reachable expeditions, _initStageNum is 0 and the
	/// left item's data index -1 wraps to 2, showing expedition 3. The centre then gets index 0
	/// (expedition 1) and the right gets index 1 (expedition 2).
	/// </summary>
	public void Initialize(ConquestExpenditionData expendition_data, int currentStage)
	{
		_expenditionData = expendition_data;

		int	target_idx = 0;

		// Number of selectable expeditions is one past the reached count, clamped to 1 up to the
		// last expedition: reached 4 with a last of 10 gives 5, and reached 12 gives 10. The other
		// methods repeat the same clamp.
		int	max_expedition = DataManager.conquest.data.reached_expedition_cnt + 1;
		if( max_expedition < 1 )
		{
			max_expedition = 1;
		}
		else if( max_expedition > DataManager.conquest.getLastExpenditionNum() )
		{
			max_expedition = DataManager.conquest.getLastExpenditionNum();
		}

		// パネル表示時の中央位置（開始地点）を設定する.
		_initStageNum = currentStage - 1;

		// 横３枚の準備.
		for( int i = 0; i < _listNum; i++ )
		{
			if( i == 0 )
			{
				int disp_expedition = _initStageNum - 1;
				if( disp_expedition < 0 )
				{
					disp_expedition = max_expedition - 1;
				}

				setWindowData( disp_expedition, target_idx );
			}
			else if( i > 0 )
			{
				// The right neighbour wraps to the first expedition when the centre is the last
				// reachable one.
				if( _initStageNum + i <= max_expedition )
				{
					setWindowData( ( _initStageNum + i ) -1, target_idx );
				}
				else
				{
					setWindowData( 0, target_idx );
				}
			}

			// Position i starts out holding grid item i.
			_listIdx[i] = target_idx;
			++target_idx;
		}

		// The grid lays out its children first, then setListPosition overrides each item's x with
		// position times cellWidth, which the later slides assume.
		_gridPartyItems.Reposition();
		cellSizeX = _gridPartyItems.cellWidth;

		_curListIdx = 0;
		_centerIdx = 1;

		_enableFlick = false;
		_flickStartPos = Vector2.zero;

		for( int i = 0; i < _listNum; i++ )
		{
			setListPosition( i );
		}
	}


	/// <summary>
	///	終了ボタンの表示可能かの判定取得.
	/// </summary>
	/// <returns>表示可能：true</returns>
	public bool IsExitBtnActive()
	{
		return this.gameObject.activeSelf;
	}


	/// <summary>
	///	選択パネルのタッチ有効、解除における演出時間の初期化.
	/// </summary>
	/// <param name="flag">タッチ有効無効.</param>
	public void setClearEffect(bool flag)
	{
		// While the flag is set, drag starts are ignored and every information button is disabled;
		// clearing it re-enables them all.
		_isClearEffect = flag;
		
		for (int i = 0; i < _buttonInfomation.Length; i++) {
			if (flag) {
				_buttonInfomation[i].isEnabled = false;
			} else {
				_buttonInfomation[i].isEnabled = true;
			}
		}
	}
	
	private void ConquestList_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos )
	{
		// Drags are refused during the clear effect and while a slide is still running.
		if ( _isClearEffect )
		{
			return;
		}

		if( !isFixed )
		{
			return;
		}

		int max_expedition = DataManager.conquest.data.reached_expedition_cnt + 1;
		if( max_expedition < 1 )
		{
			max_expedition = 1;
		}
		else if( max_expedition > DataManager.conquest.getLastExpenditionNum() )
		{
			max_expedition = DataManager.conquest.getLastExpenditionNum();
		}
		
		//遠征数が１のときは何もしない.
		if ( max_expedition <= 1 )
		{
			_enableFlick = false;
			return;
		}

		// Only drags whose last UICamera raycast hit the collider named StageBG can start a flick.
		RaycastHit m_hit = UICamera.lastHit;

		if ( m_hit.collider == null || m_hit.collider.name != "StageBG" )
		{
			_enableFlick = false;
			return;
		}
		
		_enableFlick = true;
		_flickStartPos = fingerPos;
	}
	
	private void ConquestList_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		if ( !_enableFlick )
		{
			return;
		}
		
		// Distance is measured from the drag start, not per frame, and _enableFlick is cleared
		// after one flick, so one drag moves at most one step. A rightward drag is positive, which
		// means the previous expedition.
		float	move_distance = fingerPos.x - _flickStartPos.x;
		if ( Mathf.Abs( move_distance ) > 10 )
		{
			FlickList( (int)move_distance, true );
			_enableFlick = false;
		}
	}
	
	/// <summary>
	/// Moves one step: a positive direction shows the previous expedition and any other value the
	/// next. A step past the last reachable expedition or before the first is refused, judged by
	/// the centre item's expedition number. The method then rotates _centerIdx and lets
	/// changeStageList refill the wrapping item and start the slide.
	/// </summary>
	public void FlickList( int direction, bool isPlaySE )
	{
		int	next_idx = 0;
		int	last_idx = 0;;
		
		int current_idx = _curListIdx;

		int max_expedition = DataManager.conquest.data.reached_expedition_cnt + 1;
		if( max_expedition < 1 )
		{
			max_expedition = 1;
		}
		else if( max_expedition > DataManager.conquest.getLastExpenditionNum() )
		{
			max_expedition = DataManager.conquest.getLastExpenditionNum();
		}
		
		if( getCurrentExpenditionCount() == max_expedition && direction < 0 )
		{
			return;
		}
		
		if( getCurrentExpenditionCount() == 1 && direction > 0 )
		{
			return;
		}

		if ( isPlaySE )
		{
			SoundManager.GetSePlayer().PlaySE( "SE_ENSEI_SWITCH_01" );
		}

		// Tells callers through isChange that the shown expedition changed; setChangeFlag resets
		// it.
		_isChangeList = true;

		if( direction > 0 )
		{
			next_idx = current_idx - 1;
			last_idx = current_idx + 1;

			// The item that was on the left becomes the centre, so the centre item index steps
			// back, wrapping 0 to 2.
			--_centerIdx;

			if( _centerIdx < 0 )
			{
				_centerIdx = _listNum - 1;
			}
		}
		else		// direction < 0
		{
			next_idx = current_idx + 1;
			last_idx = current_idx -1;

			++_centerIdx;

			if( _centerIdx > (_listNum - 1) )
			{
				_centerIdx = 0;;
			}
		}
		
		_curListIdx = next_idx;
		
		// データを変更する.
		changeStageList( direction );
	}
	
	/// <summary>
	/// Rotates _listIdx so the item leaving one edge becomes the new item on the other edge. It
	/// refills that item with the expedition beyond the new centre, snaps it to its cell and arms a
	/// one-cell slide for the other two items. Clearing isFixed holds off new drags until
	/// RewardPanelAnimation finishes.
	/// </summary>
	private void changeStageList( int direction )
	{
		// 遠征数を取得する.
		int max_expedition = DataManager.conquest.data.reached_expedition_cnt + 1;
		if( max_expedition < 1 )
		{
			max_expedition = 1;
		}
		else if( max_expedition > DataManager.conquest.getLastExpenditionNum() )
		{
			max_expedition = DataManager.conquest.getLastExpenditionNum();
		}

		isFixed = false;

		if( direction > 0 )
		{
			int	disp_expedition = 0;
			// C# remainder keeps the dividend's sign, so a negative _curListIdx is handled apart.
			// With _initStageNum 2 and five expeditions, one step back makes _curListIdx -1,
			// giving 1 + (-1 % 5) = 0, so the new left item shows expedition 1 as expedition 2
			// moves to the centre.
			if( _curListIdx < 0 )
			{
				disp_expedition = (_initStageNum-1) + (_curListIdx % max_expedition);
			}
			else
			{
				disp_expedition = ( ( _curListIdx - 1 ) + _initStageNum ) % max_expedition;
			}

			int[] list_copy = new int[_listNum];
			_listIdx.CopyTo( list_copy, 0);
			// Right rotation: the item that was on the right becomes the new left item.
			_listIdx[0] = list_copy[_listNum-1];
			_listIdx[1] = list_copy[0];
			_listIdx[2] = list_copy[1];

			for( int i = 0; i < _listNum; i++ )
			{
				if ( i == 0 )
				{
					// 右側に移動.
					setWindowData( disp_expedition, _listIdx[i] );
					// The refilled item is placed at position 0 at once and recorded in _warpIdx
					// so the slide does not move it.
					setListPosition( i );
					
					_warpIdx = i;
				}
				else
				{
					// A positive target slides the other two items right by one cell.
					_targetTrans = cellSizeX;
					_lateTrans = cellSizeX;
				}
			}
		}
		else
		{
			int	disp_expedition = 0;
			if( _curListIdx < 0 )
			{
				// For a negative _curListIdx, a remainder of -1 maps to index 0, a remainder of 0
				// maps to index 1, and any other value uses the general formula. With
				// _initStageNum 4, five expeditions and _curListIdx -2, that gives 4 + 1 + (-2) =
				// 3, which is expedition 4.
				if( (_curListIdx + _initStageNum ) % max_expedition == -1 )
				{
					disp_expedition = 0;
				}
				else if( (_curListIdx + _initStageNum ) % max_expedition == 0 )
				{
					disp_expedition = 1;
				}
				else
				{
					disp_expedition = _initStageNum + 1 + (_curListIdx % max_expedition);
				}
			}
			else
			{
				// With _initStageNum 2 and five expeditions, one step forward gives (1 + 1 + 2) %
				// 5 = 4, so the new right item shows expedition 5. A second step gives (2 + 1 + 2)
				// % 5 = 0, wrapping to expedition 1.
				disp_expedition = ( ( _curListIdx + 1 ) + _initStageNum ) % max_expedition;
			}
			
			int[] list_copy = new int[_listNum];
			_listIdx.CopyTo( list_copy, 0);
			// Left rotation: the item that was on the left becomes the new right item.
			_listIdx[0] = list_copy[1];
			_listIdx[1] = list_copy[2];
			_listIdx[2] = list_copy[0];
			
			for( int i = 0; i < _listNum; i++ )
			{
				if ( i == (_listNum-1) )
				{
					// 左側に移動.
					setWindowData( disp_expedition, _listIdx[i] );
					setListPosition( i );
					
					_warpIdx = i;
				}
				else
				{
					// A negative target slides the other two items left; _lateTrans stays positive
					// because it is a remaining magnitude.
					_targetTrans = -cellSizeX;
					_lateTrans = cellSizeX;
				}
			}
		}
	}
	
	/// <summary>
	/// Snaps the grid item at on-screen position idx to x = idx * cellSizeX; with a 200-unit cell,
	/// position 2 goes to x 400.
	/// </summary>
	private void setListPosition( int idx )
	{
		Vector3	target_pos;
		target_pos = new Vector3();
		target_pos.x = cellSizeX * idx;
		target_pos.y = 0;
		target_pos.z = 0;
		
		_nullGridItems[ _listIdx[idx] ].transform.localPosition = target_pos;
	}
	
	/// <summary>
	/// Each frame moves every item except _warpIdx by per_trans until the remaining distance is no
	/// more than one frame's step. It then snaps all three items to their cells, which absorbs
	/// truncation and overshoot, clears the slide and sets isFixed again.
	/// </summary>
	private void RewardPanelAnimation()
	{
		if ( isPanelEnable )
		{
			float		per_trans = _targetTrans * Time.deltaTime /_slideTime;
			bool		panelmove = false;
			// With no slide armed, _targetTrans is 0 and neither condition holds, so only the
			// settle branch can run, and only if a slide was pending.
			if ( _targetTrans > 0.0f && _lateTrans > (int)per_trans )
			{
				panelmove = true;
			}
			else if ( _targetTrans < 0.0f && _lateTrans > (int)(per_trans * -1.0f) )
			{
				panelmove = true;
			}
			
			if ( panelmove )
			{
				isFixed = false;
				float	delta = Time.deltaTime;
				float	delta2 = Time.fixedDeltaTime;
				for( int i = 0; i < 3; i++ )
				{
					if ( _warpIdx == i )
					{
						continue;
					}
					
					Vector3	target_pos;
					target_pos = new Vector3();
					target_pos.x += per_trans;
					target_pos.y = 0;
					target_pos.z = 0;
					_nullGridItems[_listIdx[i]].transform.localPosition += target_pos;
				}
				// per_trans carries the sign of _targetTrans, so both branches shrink _lateTrans.
				// With a 200-unit cell at a steady 60 fps, per_trans is about 16.7 and is
				// truncated to 16, so _lateTrans runs 200, 184 down to 8 and then the snap takes
				// over.
				if ( _targetTrans >= 0.0f )
				{
					_lateTrans -= (int)per_trans;
				}
				else
				{
					_lateTrans += (int)per_trans;
				}
			}
			else
			{
				if ( !isFixed )
				{
					for( int i = 0; i < 3; i++ )
					{
						setListPosition( i );
					}
					
					_targetTrans = 0.0f;
					_lateTrans = 0.0f;
					
					isFixed = true;

					// 開く効果音を再生する.
					if ( _isPlayOpenSE )
					{
						SoundManager.GetSePlayer().PlaySE( "SE_ENSEI_OPEN" );
						_isPlayOpenSE = false;
					}
				}
			}
		}
	}


	//--------------------------------------------------------------------------------
	/*!
		@brief		ウィンドウデータの設定.
		@param[in]	dataIdx	データ番号.
		@param[in]	listIdx	リスト番号.
		@return		なし.
	*///--------------------------------------------------------------------------------
	private void setWindowData( int dataIdx, int listIdx )
	{
		int max_expedition = DataManager.conquest.data.reached_expedition_cnt + 1;
		if( max_expedition < 1 )
		{
			max_expedition = 1;
		}
		else if( max_expedition > DataManager.conquest.getLastExpenditionNum() )
		{
			max_expedition = DataManager.conquest.getLastExpenditionNum();
		}
		
		int disp_expedition = 0;
		// dataIdx is zero-based and the shown number one-based; dataIdx -1 wraps to the last
		// reachable expedition, so with five reachable it shows 5.
		disp_expedition = dataIdx + 1;
		if( disp_expedition == 0 )
		{
			disp_expedition = max_expedition;
		}
		
		// The enemy count comes from the block that getBlockNum gives for this expedition number
		// within the current expedition data.
		int block_num = DataManager.conquest.getBlockNum( disp_expedition );
		
		ConquestBlockData currentBlock = DataManager.conquest.getCurrentExpenditionData().blocks[block_num];

		_expenditionNum[listIdx] = disp_expedition;
		_enemyNum[listIdx].text = currentBlock.occurrence_cnt.ToString();

		// An expedition at or below the reached count is already cleared and gets the seal; the
		// activeSelf checks call SetActive only when the state changes.
		if( disp_expedition < (DataManager.conquest.data.reached_expedition_cnt + 1) )
		{
			if( !_nullSeal[listIdx].activeSelf )
			{
				_nullSeal[listIdx].SetActive( true );
			}
		}
		else
		{
			if( _nullSeal[listIdx].activeSelf )
			{
				_nullSeal[listIdx].SetActive( false );
			}
		}
		
		if ( DataManager.conquest.data != null )
		{
			//ディビジョン開始.
			int figure_chk = 0;
			// Splits the number into digits: 123 gives category 2 with hundreds 1, tens 2, ones 3,
			// and 47 gives category 1 with tens 4, ones 7. Anything of 1000 or more is shown as
			// 999.
			figure_chk = disp_expedition/100;
			if ( figure_chk > 0 )
			{
				_figure[listIdx] = 2;
				//１００番台の処理.
				if ( figure_chk >= 10 )
				{
					//1000以上なら特別処理.
					_numFigure01[listIdx] = 9;
					_numFigure02[listIdx] = 9;
					_numFigure03[listIdx] = 9;
				}
				else
				{
					_numFigure03[listIdx] = figure_chk;
					
					figure_chk = disp_expedition%100;
					_numFigure02[listIdx] = figure_chk/10;
					_numFigure01[listIdx] = figure_chk%10;
				}
				
				// A digit of 1 turns on the second object of its pair and leaves the sprites
				// alone; any other digit turns on the first object and sets both the sprite and
				// its shadow.
				if ( _numFigure01[listIdx] == 1 )
				{
					_figure200[listIdx].SetActive( false );
					_figure201[listIdx].SetActive( true );
				}
				else
				{
					_figure200[listIdx].SetActive( true );
					_figure201[listIdx].SetActive( false );
					
					_figure20Num[listIdx].spriteName = spriteNumname[_numFigure01[listIdx]];
					_figure20NumShadow[listIdx].spriteName = spriteNumname[_numFigure01[listIdx]];
				}
				
				if ( _numFigure02[listIdx] == 1 )
				{
					_figure210[listIdx].SetActive( false );
					_figure211[listIdx].SetActive( true );
				}
				else
				{
					_figure210[listIdx].SetActive( true );
					_figure211[listIdx].SetActive( false );
					
					_figure21Num[listIdx].spriteName = spriteNumname[_numFigure02[listIdx]];
					_figure21NumShadow[listIdx].spriteName = spriteNumname[_numFigure02[listIdx]];
				}
				
				if ( _numFigure03[listIdx] == 1 )
				{
					_figure220[listIdx].SetActive( false );
					_figure221[listIdx].SetActive( true );
				}
				else
				{
					_figure220[listIdx].SetActive( true );
					_figure221[listIdx].SetActive( false );
					
					_figure22Num[listIdx].spriteName = spriteNumname[_numFigure03[listIdx]];
					_figure22NumShadow[listIdx].spriteName = spriteNumname[_numFigure03[listIdx]];
				}
			}
			else
			{
				figure_chk = disp_expedition/10;
				if ( figure_chk > 0 )
				{
					_figure[listIdx] = 1;
					
					_numFigure03[listIdx] = 0;
					
					_numFigure02[listIdx] = figure_chk;
					_numFigure01[listIdx] = disp_expedition%10;
					
					if ( _numFigure01[listIdx] == 1 )
					{
						_figure100[listIdx].SetActive( false );
						_figure101[listIdx].SetActive( true );
					}
					else
					{
						_figure100[listIdx].SetActive( true );
						_figure101[listIdx].SetActive( false );
						
						_figure10Num[listIdx].spriteName = spriteNumname[_numFigure01[listIdx]];
						_figure10NumShadow[listIdx].spriteName = spriteNumname[_numFigure01[listIdx]];
					}
					
					if ( _numFigure02[listIdx] == 1 )
					{
						_figure110[listIdx].SetActive( false );
						_figure111[listIdx].SetActive( true );
					}
					else
					{
						_figure110[listIdx].SetActive( true );
						_figure111[listIdx].SetActive( false );
						
						_figure11Num[listIdx].spriteName = spriteNumname[_numFigure02[listIdx]];
						_figure11NumShadow[listIdx].spriteName = spriteNumname[_numFigure02[listIdx]];
					}
				}
				else
				{
					_figure[listIdx] = 0;
					
					_numFigure03[listIdx] = 0;
					_numFigure02[listIdx] = 0;
					_numFigure01[listIdx] = disp_expedition%10;
					
					if ( _numFigure01[listIdx] == 1 )
					{
						_figure000[listIdx].SetActive( false );
						_figure001[listIdx].SetActive( true );
					}
					else
					{
						_figure000[listIdx].SetActive( true );
						_figure001[listIdx].SetActive( false );
						
						_figure00Num[listIdx].spriteName = spriteNumname[_numFigure01[listIdx]];
						_figure00NumShadow[listIdx].spriteName = spriteNumname[_numFigure01[listIdx]];
					}
				}
			}
		}
		
		// Keeps only the number and base set that match the category chosen above.
		if ( _figure[listIdx] == 0 )
		{
			_numberSet1[listIdx].SetActive( true );
			_baseSet1[listIdx].SetActive( true );
			
			_numberSet2[listIdx].SetActive( false );
			_numberSet2[listIdx].SetActive( false );
			_numberSet3[listIdx].SetActive( false );
			_numberSet3[listIdx].SetActive( false );
			_baseSet2[listIdx].SetActive( false );
			_baseSet2[listIdx].SetActive( false );
			_baseSet3[listIdx].SetActive( false );
			_baseSet3[listIdx].SetActive( false );
		}
		else if ( _figure[listIdx] == 1 )
		{
			_numberSet2[listIdx].SetActive( true );
			_baseSet2[listIdx].SetActive( true );

			_numberSet1[listIdx].SetActive( false );
			_numberSet1[listIdx].SetActive( false );
			_numberSet3[listIdx].SetActive( false );
			_numberSet3[listIdx].SetActive( false );
			_baseSet1[listIdx].SetActive( false );
			_baseSet1[listIdx].SetActive( false );
			_baseSet3[listIdx].SetActive( false );
			_baseSet3[listIdx].SetActive( false );
		}
		else
		{
			_numberSet3[listIdx].SetActive( true );
			_baseSet3[listIdx].SetActive( true );

			_numberSet1[listIdx].SetActive( false );
			_numberSet1[listIdx].SetActive( false );
			_numberSet2[listIdx].SetActive( false );
			_numberSet2[listIdx].SetActive( false );
			_baseSet1[listIdx].SetActive( false );
			_baseSet1[listIdx].SetActive( false );
			_baseSet2[listIdx].SetActive( false );
			_baseSet2[listIdx].SetActive( false );
		}
		
		
		//データ部分.
		//-------------------------------
		// 初回報酬.
		FirstClearReward[] _first_clear_reward = DataManager.conquest.getCurrentExpenditionData().first_clear_reward;
		ItemDetail _rewardItem = new ItemDetail();
		string _iconName = string.Empty;
		string _atlasName = string.Empty;

		// Takes the first reward whose num equals the shown expedition number; with no match,
		// _rewardItem keeps the values new ItemDetail() gave it. The reward block is shown only
		// when val is above 0.
		for( int i = 0; i < _first_clear_reward.Length; i++ )
		{
			if( disp_expedition == _first_clear_reward[i].num )
			{
				_rewardItem.id = _first_clear_reward[i].id;
				_rewardItem.type = _first_clear_reward[i].type;
				_rewardItem.val = _first_clear_reward[i].val;
				break;
			}
		}
		
		if( _rewardItem.val > 0 )
		{
			// 初回報酬あり.
			_nullFirstReward[listIdx].SetActive( true );
			
			ItemTreasureBox.GetIconName( _rewardItem.type, _rewardItem.id, 1, out _iconName, out _atlasName );
			// The atlas is picked here by type and id: items with ids 23 to 1000 use _iconAtlas2
			// and everything else uses _iconAtlas1.
			if ( _rewardItem.type == TreasureKind.item &&
				 _rewardItem.id >= 23 &&
				 _rewardItem.id < 1001 )
			{
				_firstRewardIcon[listIdx].atlas = _iconAtlas2;
			}
			else
			{
				_firstRewardIcon[listIdx].atlas = _iconAtlas1;
			}
			
			_firstRewardIcon[listIdx].spriteName = _iconName;
			// MakePixelPerfect resets the sprite to its source size before the scale is cut to
			// 60%, so reusing a grid item does not shrink the icon further.
			_firstRewardIcon[listIdx].MakePixelPerfect();
			Vector3 _rewardScale = _firstRewardIcon[listIdx].cachedTransform.localScale;
			_rewardScale = _rewardScale * 0.6f;
			_firstRewardIcon[listIdx].cachedTransform.localScale = _rewardScale;

			if( disp_expedition < (DataManager.conquest.data.reached_expedition_cnt + 1) )
			{
				// 初回クリアしていたらグレーアウトする.
				Color	gray_out;
				gray_out = new Color( 1f, 1f, 1f, 1f );
				// Multiplying a Color also scales alpha, so alpha is copied back from the widget
				// after each 0.3 darkening.
				gray_out = gray_out * 0.3f;
				gray_out.a = _firstRewardIcon[listIdx].color.a;
				_firstRewardIcon[listIdx].color = gray_out;

				gray_out = _rewardBaseColor;
				gray_out = gray_out * 0.3f;
				gray_out.a = _rewardBase[listIdx].color.a;
				_rewardBase[listIdx].color = gray_out;

				gray_out = _rewardTxtBaseColor;
				gray_out = gray_out * 0.3f;
				gray_out.a = _rewardTextBase[listIdx].color.a;
				_rewardTextBase[listIdx].color = gray_out;
			}
			else
			{
				// まだ未クリアなら通常の色合いにする.
				Color	system_color;
				// Restores full colour, undoing a gray-out left from when this grid item showed a
				// cleared expedition.
				system_color = new Color( 1f, 1f, 1f, 1f );
				_firstRewardIcon[listIdx].color = system_color;
				_rewardBase[listIdx].color = _rewardBaseColor;
				_rewardTextBase[listIdx].color = _rewardTxtBaseColor;
			}
		}
		else
		{
			// 初回報酬なし.
			_nullFirstReward[listIdx].SetActive( false );
		}
	}

	//--------------------------------------------------------------------------------
	/*!
		@brief		現在の遠征数を返す.
		@param[in]	なし.
		@return		遠征数.
	*///--------------------------------------------------------------------------------
	public int getCurrentExpenditionCount()
	{
		// 遠征数を取得する.
		int max_expedition = DataManager.conquest.data.reached_expedition_cnt + 1;
		if( max_expedition < 1 )
		{
			max_expedition = 1;
		}
		else if( max_expedition > DataManager.conquest.getLastExpenditionNum() )
		{
			max_expedition = DataManager.conquest.getLastExpenditionNum();
		}

		int disp_expedition = (_curListIdx + _initStageNum) % 3;

		// Returns the one-based expedition number that setWindowData stored for the centre item;
		// FlickList uses it for its bounds.
		return _expenditionNum[_centerIdx];
	}
	
	/// <summary>
	/// Reports whether FlickList has changed the shown expedition since the flag was last reset
	/// through setChangeFlag.
	/// </summary>
	public bool isChange()
	{
		return _isChangeList;
	}
	
	public void setChangeFlag( bool flag )
	{
		_isChangeList = flag;
	}
	
	/// <summary>
	/// Arms the open sound effect; RewardPanelAnimation plays it when the next slide settles and
	/// then disarms it.
	/// </summary>
	public void setPlayOpen( bool flag )
	{
		_isPlayOpenSE = true;
	}
	
	/// <summary>
	/// False while a slide started by FlickList is still running.
	/// </summary>
	public bool IsFixed()
	{
		return isFixed;
	}
}
