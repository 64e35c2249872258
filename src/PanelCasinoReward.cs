/*
 * Drives a three-slot carousel of reward panels built from a list of quests. Initialize orders the
 * quests and creates three item objects; after that, horizontal drags on the "InfoPanel" collider
 * or arrow taps rotate which item sits in which slot. _curListIdx is an unbounded counter, and its
 * value modulo the quest count gives the centre quest, while _listIdx maps each slot to one of the
 * three items. On each rotation, the item leaving one edge is loaded with the next quest and
 * jumped to the opposite edge. Update then slides the other two items by one cell and snaps all
 * three to their slot positions, but only once the opening tween has reported completion through
 * TweenEventReceiver.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanelCasinoReward : MonoBehaviour {

	// - Animation 項目 ---------------------------------------
	private const int _defaultCurrent=1;//初期カレント項目
	public SpringPanel	_springPanel;
	public UIGrid		_gridPartyItems;
	public UITweener	_tweener;
	
	public GameObject	_arrowLeft;
	public GameObject	_arrowRight;
	
	public GameObject[]	_nullGridItems;
	private const float _slideTime = 0.2f;					// 項目を横スライドさせる時間
	private const int	_listNum = 3;						// 表示する項目数
	private List<CasinoRewardSelItem>	_casinoRewardSelItems;
	private GameObject					_parent;
	private MapTextureManager			_texManager;
	private GameObject					_nullRewardListDialog;
	private GameObject[]				_gridItems;
	/// <summary>
	/// Read from the grid's cellWidth in Initialize; slot i sits at x = i * cellSizeX.
	/// </summary>
	private float						cellSizeX;				// 項目1つあたりの横幅
	private QuestDigest[]				_questAll;
	private float						_targetTrans;			// 捲りアニメーション終了時のアイコン位置
	private float						_lateTrans;				// 終了時点までのアイコン移動距離
	/// <summary>
	/// Slot index of the item that was just jumped to the far edge; the slide loop skips this slot.
	/// </summary>
	private int							_warpIdx;				// ループ制御位置

	/// <summary>
	/// _listIdx[slot] is the index into _casinoRewardSelItems of the item shown in that slot (0
	/// left, 1 centre, 2 right). Each rotation only permutes it, so it always holds 0, 1 and 2.
	/// </summary>
	private int[]						_listIdx;				//現在リスト割り当て
	/// <summary>
	/// Never wrapped: right flicks decrement it and left flicks increment it without bound, and
	/// changeRewardList reduces it modulo the quest count.
	/// </summary>
	private int							_curListIdx;			//現在表示位置

	/// <summary>
	/// Set by a drag begin that passes every check and cleared after the first flick, so one drag
	/// moves the list at most one step.
	/// </summary>
	private bool						_enableFlick;
	private bool						isPanelEnable;			//コマボタン入力有効フラグ
	private Vector2	_flickStartPos;
	// --------------------------------------------------------


	private bool isFixed;		// 項目の位置を正す必要があるかどうか



	private void Awake(){
		gameObject.SetActive(false);
		_parent				= null;
		_casinoRewardSelItems = new List<CasinoRewardSelItem>();
		_curListIdx			= 0;
		_enableFlick		= false;
		_flickStartPos		= Vector2.zero;

		_nullRewardListDialog	= null;
		_listIdx			= new int[_listNum];
		_targetTrans		= 0.0f;
		_lateTrans			= 0.0f;
		_warpIdx			= 0;
		isPanelEnable		= false;
		isFixed				= true;
	}


	private void Update(){
		RewardPanelAnimation();
	}


	private void OnEnable(){
		// Subscribed only while enabled, so a hidden or destroyed panel receives no drag
		// callbacks.
		FingerGestures.OnFingerDragBegin		+= CasinoReward_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove		+= CasinoReward_OnFingerDragMove;
	}


	private void OnDisable(){
		FingerGestures.OnFingerDragBegin		-= CasinoReward_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove		-= CasinoReward_OnFingerDragMove;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( MapTextureManager texManager, GameObject parent, QuestDigest[] selectedQuest ){
		_texManager = texManager;
		_parent= parent;
		_questAll = selectedQuest;
		if( _nullRewardListDialog == null ){
			_nullRewardListDialog = GameObject.Find( "Null_RewardListtItem" );
		}		

		// Quests with sort > 0 are keyed by their sort value. Quests with sort <= 0, and any quest
		// whose sort value is already taken, get keys -1, -2, ... in array order, so keys never
		// collide.
		SortedDictionary<int, QuestDigest> _questAltSorted	= new SortedDictionary<int, QuestDigest>();
		QuestDigest quest										= null;
		int tmpNoneSortNum										= -1;
		// sortが0の物はそのindex順で昇順にし、ソートに含めない。
		for( int i=0; i< selectedQuest.Length; i++){
			quest				= selectedQuest[i];
			if( quest.sort > 0 ) {
				int key			= quest.sort;
				if( _questAltSorted.ContainsKey( key) == true ){
					key			= tmpNoneSortNum;
					tmpNoneSortNum--;
				}
				_questAltSorted.Add( key, selectedQuest[i] );
			}
			else {
				_questAltSorted.Add( tmpNoneSortNum, selectedQuest[i] );
				tmpNoneSortNum--;
			}
		}
		
		// Filling the array from its end turns the ascending keys into descending order: highest
		// sort first, then the negative keys with -1 before -2, which keeps those quests in their
		// original order. For sorts [0,5,3,5], the keys are [-1,5,3,-2] and the order is index 1,
		// 2, 0, 3.
		QuestDigest[] sortedQuest	= new QuestDigest[_questAltSorted.Count];
		int changeIndex				= _questAltSorted.Count-1;
		
		foreach( QuestDigest item in _questAltSorted.Values ) {
			sortedQuest[changeIndex]		= item;
			changeIndex--;
		}
		
		_questAll = sortedQuest;

		// 項目生成
		GameObject oCasinoRewardSelItem	= null;
		CasinoRewardSelItem oRewardItem	= null;
		int	listIdxCnt					= 0;
		// Slot 0 shows the last quest, slot 1 shows quest 0, and slot 2 shows quest 1, or quest 0
		// again when there is only one quest.
		for(int j=0; j<_listNum; j++)
		{
			oCasinoRewardSelItem = NGUITools.AddChild(_gridPartyItems.gameObject, Resources.Load( "2D/Prefab/NetEvent/Panel_RoulletCheck" ) as GameObject );
			oCasinoRewardSelItem.name = "CaginoRewardItem_" + j;
			oRewardItem = oCasinoRewardSelItem.GetComponent<CasinoRewardSelItem>();
			if(j==0)		{ oRewardItem.Initialize( texManager, _parent, _questAll[(_questAll.Length-1)] );}
			else if(j>0)	{ 
				if( j <= _questAll.Length ) oRewardItem.Initialize( texManager, _parent, _questAll[j-1]);
				else oRewardItem.Initialize( texManager, _parent, _questAll[0]);
			}			
			_casinoRewardSelItems.Add( oRewardItem );
			_listIdx[j] = listIdxCnt;
			listIdxCnt++;
		}
		_gridPartyItems.Reposition();
		cellSizeX = _gridPartyItems.cellWidth;

		// 現在カレント格納配列の初期化
		_curListIdx				= 0;
		_enableFlick			= false;
		_flickStartPos			= Vector2.zero;

		// 矢印の制御
		if( _questAll.Length > 1 ) { _arrowLeft.SetActive( true ); _arrowRight.SetActive( true );}
		else { _arrowLeft.SetActive( false ); _arrowRight.SetActive( false ); }

		// Replaces the grid layout with x = slot * cellSizeX for each slot.
		for( int i=0; i<_listNum; i++){
			setListPosition( i );
		}

	}

	/// <summary>
	/// 表示
	/// </summary>
	public void BringIn(){
		gameObject.SetActive( true );
		_tweener.Play(true);
		// Sliding stays off until TweenEventReceiver runs at the end of this forward tween.
		isPanelEnable = false;
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Dismiss(){
		// Only a panel whose tween runs forward is closed, so a second call while it is already
		// closing returns here.
		if( _tweener.direction != AnimationOrTween.Direction.Forward ) {
			return;
            }
		_tweener.Play( false );
		isPanelEnable = false;
	}


	/// <summary>
	/// このパネルのボタンが表示中か
	/// </summary>
	public bool	IsExitBtnActive(){
		return gameObject.activeSelf;
	}


	/// <summary>
	/// tweenの捲りアニメーション終了時に呼ばれる
	/// </summary>
	private void	TweenEventReceiver(){		// delegate
		// After the reverse, closing tween, the panel destroys itself.
		if( _tweener.direction != AnimationOrTween.Direction.Forward ) {
			gameObject.SetActive( false );
			Destroy( gameObject );
		}
		isPanelEnable = true;
	}


	/// <summary>
	/// フリック開始
	/// </summary>
	private void	CasinoReward_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos ){		// delegate
		if( _casinoRewardSelItems.Count <= 1 ){
			_enableFlick		= false;
			return;
		}
		
		if( _questAll.Length <= 1 ){
			_enableFlick		= false;
			return;
		}
		
		RaycastHit hit = UICamera.lastHit;
		if( hit.collider==null ||  hit.collider.name != "InfoPanel" ){
			_enableFlick		= false;
			return;
		}
		
		_enableFlick		= true;
		_flickStartPos		= fingerPos;
	}


	/// <summary>
	/// フリック移動
	/// </summary>
	private void	CasinoReward_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta ){  // delegate
		if( _enableFlick == false ){
			return;
		}
		// The distance is measured from the drag start, not from the last move. The first move
		// beyond 10 units horizontally flicks once, and a positive value means rightward.
		float direction = fingerPos.x - _flickStartPos.x;
		if( Mathf.Abs( direction ) > 10 ){
			FlickRewardList( ( int ) direction );
			_enableFlick = false;
		}
	}


	/// <summary>
	/// リストの表示制御
	/// </summary>
	private void FlickRewardList( int direction ){
		int next	= 0;
		int ohter	= 0;
		int cur		= _curListIdx;

		// A right flick brings the left neighbour to the centre, so the counter goes down; a left
		// flick raises it.
		if( direction > 0 ){//右フリック
			next	= cur-1;
			ohter	= cur+1;
		}
		else {//左フリック
			next	= cur+1;
			ohter	= cur-1;
		}
		_curListIdx = next;
		
		changeRewardList( direction );
		_arrowLeft.SetActive( true );
		_arrowRight.SetActive( true );
	}
		
		
	/// <summary>
	/// リストIdx情報の更新
	/// </summary>
	/// <param name='direction'>
	/// Direction.
	/// </param>
	private void	changeRewardList( int direction ){
		if( direction > 0 ){//右スワイプ	
			int curOrder = 0;//次回表示項目_questsAry
			// curOrder is the quest for the new left slot, one before the centre quest. C# % keeps
			// the dividend's sign, hence the split. With 4 quests, -1 gives 3 + (-1) = 2, 0 gives
			// 3, and 5 gives (5-1) % 4 = 0.
			if( _curListIdx < 1){
				curOrder = _questAll.Length-1 + _curListIdx % _questAll.Length;
			}else{
				curOrder = (_curListIdx-1) % _questAll.Length;
			}
			
			int[]	idx_tmp = new int[_listNum];
			_listIdx.CopyTo( idx_tmp, 0 );//調整前配列退避
			// The item in the right slot moves to slot 0; the other two shift up one slot but stay
			// at their old positions until they slide.
			_listIdx[0]	= idx_tmp[2];
			_listIdx[1]	= idx_tmp[0];
			_listIdx[2]	= idx_tmp[1];
		
			for(int j=0; j<_casinoRewardSelItems.Count;j++)
			{
				CasinoRewardSelItem	item= _casinoRewardSelItems[_listIdx[j]].GetComponent<CasinoRewardSelItem>();
				// The wrapped item is loaded and placed at x = 0 at once. The others slide one
				// cell right in RewardPanelAnimation.
				if( j==0){
					item.ChangeRewardData( _questAll[curOrder] );
					setListPosition( j );
					_warpIdx = j;
				}else {
					item.InitDispData();
					_targetTrans = cellSizeX;
					_lateTrans  = cellSizeX;			
				}
			}
			
		}
		else{//左スワイプ
			int curOrder = 0;//次回表示項目_questsAry

			// curOrder is the quest for the new right slot, one after the centre. With 4 quests,
			// -1 gives 0, -4 gives 1, -2 gives 5 + (-2) = 3, and 3 gives (3+1) % 4 = 0.
			if( _curListIdx < 0){
				if(_questAll.Length == 1){
					curOrder = 0;
				}else if(_curListIdx%_questAll.Length == -1){
					curOrder = 0;
				}else if(_curListIdx%_questAll.Length == 0){
					curOrder = 1;
				}else{
					curOrder = (_questAll.Length+1) + _curListIdx % _questAll.Length;
				}
			}else{
				curOrder = (_curListIdx+1) % _questAll.Length;
			}
			
			int[]	idx_tmp = new int[_listNum];
			_listIdx.CopyTo( idx_tmp, 0 );//調整前配列退避
			// The item in the left slot moves to slot 2 and is placed at 2 * cellSizeX.
			_listIdx[0]	= idx_tmp[1];
			_listIdx[1]	= idx_tmp[2];
			_listIdx[2]	= idx_tmp[0];
		
			for(int j=0; j<_casinoRewardSelItems.Count;j++)
			{
				CasinoRewardSelItem	item= _casinoRewardSelItems[_listIdx[j]].GetComponent<CasinoRewardSelItem>();
				if( j==_listNum-1){
					item.ChangeRewardData( _questAll[curOrder] );
					setListPosition( j );
					_warpIdx = j;
				}else {
					item.InitDispData();
					// The slide is leftward, so _targetTrans is negative while _lateTrans stays a
					// positive remaining distance.
					_targetTrans = -cellSizeX;
					_lateTrans  = cellSizeX;
				}
			}
		
		}
		
	}


	/// <summary>
	/// 項目のポジションを合わせる
	/// </summary>
	private void setListPosition( int idx ){
		Vector3	temp;
		temp						= new Vector3();
		CasinoRewardSelItem	oCasinoRewardSelItem = _casinoRewardSelItems[_listIdx[idx]].GetComponent<CasinoRewardSelItem>();
		temp.x						= cellSizeX * idx;
		temp.y						= 0;
		temp.z						= 0;
		_casinoRewardSelItems[_listIdx[idx]].transform.localPosition = temp;
	}


	/// <summary>
	/// 項目の横移動アニメーション
	/// </summary>
	private void	RewardPanelAnimation(){
		if( isPanelEnable == true ) {
			// The per-frame step covers one cell in _slideTime. With cellSizeX 200 and a 0.016 s
			// frame, moveX is 200 * 0.016 / 0.2 = 16.
			float moveX			= _targetTrans * Time.deltaTime / _slideTime;
			bool  moveEnable	= false;
			
			// 終了まではマイナスにしない
			if( _targetTrans > 0 && _lateTrans > (int) moveX ){
				moveEnable	= true;
			}
			else if( _targetTrans < 0 && _lateTrans > (int) (moveX * -1) ){
				moveEnable	= true;
			}
			
			if( moveEnable == true ){
				//移動先座標計算
				isFixed		= false;
				float tDelta 	= Time.deltaTime;
				float tFDelta	= Time.fixedDeltaTime;
				for( int j=0; j<_listNum; j++ ){
					// The wrapped item already sits at its final edge position.
					if( _warpIdx == j ){
						continue;
					}
					
					Vector3	temp;
					temp				= new Vector3();
					CasinoRewardSelItem	oSD	= _casinoRewardSelItems[_listIdx[j]].GetComponent<CasinoRewardSelItem>();
					temp.x				+= moveX;
					temp.y				= 0;
					temp.z				= 0;
					_casinoRewardSelItems[_listIdx[j]].transform.localPosition += temp;
				}
				
				
				// 足りない分の計算
				if( _targetTrans >= 0 ){
					_lateTrans			-= (int) moveX;
				}else{
					_lateTrans			+= (int) moveX;
				}
			}
			else if( isFixed == false ) {
				// 終了時点における項目位置を合わせる
				for( int k=0; ( k<_listNum); k++){
					setListPosition( k );
				}
					
				_targetTrans		= 0;
				_lateTrans			= 0;
				
				isFixed				= true;
			}
		}
	}

	
	/// <summary>
	/// 矢印タップ処理
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	private void	OnTapArrow( GameObject obj ) {
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		int Workdirection =1;
		// Arrow_R acts as a left flick (direction -1), and any other arrow acts as a right flick.
		if( obj.name == "Arrow_R" ) {
			Workdirection = -1;
		}
		FlickRewardList(Workdirection);
	}

}
