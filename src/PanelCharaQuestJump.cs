/*
 * Shows the character quests in a scrolling grid and records where to jump when the player picks
 * one. Initialize reads the saved sort and filter settings from PlayerPrefs and calls
 * CreateQuestList. CreateQuestList uses SetQuestListData to collect, filter and sort the entries,
 * then binds them to a pool of at most 45 items. While waiting for a choice, Update recycles pool
 * rows through ReplaceTexture as the list scrolls, and it keeps the scroll bar in step. The sort
 * button opens a filter sub-panel, and its callback saves any changed settings and rebuilds the
 * list. Closing, or picking a reachable quest, plays the tween in reverse and moves to Exit, and
 * the owner polls IsFinished and IsJumpQuest.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マップキャラクエストジャンプパネル
/// </summary>
public class PanelCharaQuestJump : MonoBehaviour
{
	/// <summary>
	/// パネルの状態
	/// </summary>
	public enum State
	{
		/// <summary>
		/// None lasts until Initialize finishes. SelectWait is the only state that accepts input,
		/// and Exit is set as soon as the closing tween starts.
		/// </summary>
		None = 0,
		SelectWait,
		Close,
		Exit,
	};

	/// <summary>
	/// クエストリストデータ保持構造体
	/// </summary>
	private struct QuestListData
	{
		/// <summary>
		/// One filtered quest entry, built in SetQuestListData. Rarity, _charaId and _charaName are
		/// the sort keys, and _questId is used to fetch a fresh digest whenever the entry is bound
		/// to an item.
		/// </summary>
		public int			_charaId;	///< キャラクターID	
		public int			_rarity;	///<	キャラクターのレア度
		public int			_questId;	///<	クエストID
		public string		_charaName;	///<	キャラクターの名前
		public bool			_placeEnable;///<	プレイス有効

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public QuestListData ( int charaId, int rarity, int questId, string name, bool placeEnable )
		{
			_charaId		= charaId;
			_rarity			= rarity;
			_questId		= questId;
			_charaName		= name;
			_placeEnable	= placeEnable;
		}
	}

	/// <summary>
	/// The pool holds at most 5 × 9 = 45 item objects. Lists longer than that are shown by
	/// recycling whole rows rather than creating more items.
	/// </summary>
	private const int			DrawItemCol			= 5;	// 1行内の項目数
	private const int			DrawItemRow			= 9;	// 表示する行数
	private const int			DrawItemNum			= DrawItemCol * DrawItemRow;		// 表示する数
	/// <summary>
	/// Length of the scroll bar track. CreateQuestList divides it by the row count to get
	/// _scrollStep, and UpdateScrollBar uses it to clamp the bar at the bottom.
	/// </summary>
	private const float			ScrollBarSize		= 388f;
	
	/// <summary>
	/// The filter keys hold comma-prefixed lists, for example ",2,5", which the Load methods split
	/// back apart.
	/// </summary>
	private const string		PrefNameSort		= "QuestJumpSort";		// ソートタイプ保存に使用するキー名
	private const string		PrefNameFilter		= "QuestJumpFilter";	// フィルタリストの保存に使用するキー名
	private const string		PrefNameFilterPlace	= "QuestJumpFilterHome";// フィルタリスト(自宅)の保存に使用するキー名
	
	public UIDraggablePanel	_charaListPanel;			//	クエストリスト
	public UIButton			_sortButton;				//	ソートボタン
	public UIButton			_closeButton;				//	閉じるボタン
	public TweenPosition	_tween;						//	パネルの登場動作
	public UIGrid			_rootGrid;
	public Transform		_transScrollBar;
	public GameObject		_nullScrollBar;
	/// <summary>
	/// Awake hides entries 0 and 1, so the array must hold at least two objects.
	/// </summary>
	public GameObject[]		_autoScrollButton;
	public GameObject		_nullFilter;
	public UILabel			_noTargetLabel;
	
	private State						_state;

	// 外部依存
	private bool						_panelSelected;		// パネルが選択されたか
	private GameObject					_parent;
	/// <summary>
	/// Null while no filter panel exists. OnTapSort sets it and DestroyedFilterWindow clears it,
	/// and the back key is ignored while it is set.
	/// </summary>
	private QuestJumpSelectFilter		_selectFilter;

	/// <summary>
	/// Pooled list items. Once rows have been recycled, an item's index in this list no longer
	/// matches its data index; the row window below tracks which data each item shows.
	/// </summary>
	private List<QuestJumpItem>			_listItems;
	
	/// <summary>
	/// Always equals _questDataList.Count after SetQuestListData.
	/// </summary>
	private int							_allItemNum;
	private int							_itemRowMax;
	
	// クエストリスト関連
	private float						_borderTop;
	/// <summary>
	/// Y thresholds in world space that the anchor item's current Y is compared against in Update.
	/// </summary>
	private float						_borderBottom;
	private Transform					_listTransform;
	private List<QuestListData>			_questDataList;
	private CardResourceManager			_texManager;
	private Texture2D					_dummyCharaIcon;
	/// <summary>
	/// The window of data rows, 9 rows wide, that is currently bound to the pool.
	/// </summary>
	private int							_topMostRow;
	private int							_bottomMostRow;
	/// <summary>
	/// Pool index of the first item in the middle pool row; its position decides when a row is
	/// recycled.
	/// </summary>
	private int							_anchorIndex;
	/// <summary>
	/// True only when the list has more than 3 rows; set in CreateQuestList.
	/// </summary>
	private bool						_updateScrollBar;
	private float						_scrollStep;
	private float						_scrollPosMax;
	//実際に使用されているフィルター情報
	private QuestJumpSelectFilter.SortType					_currentSort;
	private List<QuestJumpSelectFilter.FilterType>			_currentFilterList;
	private List<int>										_currentFilterPlaceList;

	//	パネル状態取得
	public State	GetState()	{ return _state;	}

	/// <summary>
	/// The blank icon loaded in Initialize, or null if it is asked for before Initialize runs.
	/// </summary>
	public Texture2D GetDummyCharaIcon ()
	{
		return _dummyCharaIcon;
	}

	private void Awake ()
	{
		_selectFilter = null;
		
		// Only entries 0 and 1 are hidden here.
		for ( int i = 0; i < 2; ++i ) {
			_autoScrollButton[i].SetActive(false);
		}
		
		_state					= State.None;
		_panelSelected			= false;
	}
	
	/// <summary>
	/// クエストジャンプパネル初期化
	/// </summary>
    public void Initialize( GameObject parent )
    {
		// _texManager must be fetched before CreateQuestList, because each new item is initialized
		// with it.
		_parent		= parent;
		_texManager	= gameObject.GetComponent<CardResourceManager>();
		
		_allItemNum			= 0;
		_listItems			= new List<QuestJumpItem>();
		_questDataList		= new List<QuestListData>();
		_dummyCharaIcon		= Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		
		GameObject baseRoot = GameObject.Find("MapBase_Root");
		if ( baseRoot != null ) {
			// The borders scale with the map root. For example, a localScale.y of 1/320 gives
			// ±0.3125, the same as the fallback values.
			_borderTop			= 100f * baseRoot.transform.localScale.y;
			_borderBottom		= -100f * baseRoot.transform.localScale.y;
		}
		else {
			_borderTop			= 100f / 320f;
			_borderBottom		= -100f / 320f;
		}
		
		_listTransform		= _charaListPanel.cachedTransform;
		
		// The filters must be loaded before CreateQuestList, because SetQuestListData reads them.
		_currentSort = LoadSortType();
		_currentFilterList = LoadFilterList();
		_currentFilterPlaceList = LoadFilterPlace();
		
		CreateQuestList();
		
		// Update does no work until this point.
		_state = State.SelectWait;
    }
	
	// Update is called once per frame
	void Update ()
	{
		// バックキーでキャンセル
		if ( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && _state == State.SelectWait && _selectFilter == null ) {
			// The back key closes the panel only while it is waiting for a choice and no filter
			// panel is open.
			ExitQuestJump();
		}
		
		switch ( _state ) {
			case State.None:			break;
			case State.SelectWait:	
				// Recycling is needed only when there are more than 45 entries; otherwise every
				// entry has its own pooled item.
				if ( _allItemNum > DrawItemNum ) {
					float	currentAnchorPosY	= _listItems[_anchorIndex].GetCurrentPosY();
					
					// 上端の項目が列より半分外に出た時の処理
					if ( _bottomMostRow < (_itemRowMax - 1) && currentAnchorPosY > _borderTop ) {
						_topMostRow ++;
						_bottomMostRow ++;
						ReplaceTexture(+1);
					}
					// 下端の項目が列より半分外に出た時の処理
					else if ( _topMostRow > 0 && currentAnchorPosY < _borderBottom ) {
						_topMostRow --;
						_bottomMostRow --;
						ReplaceTexture(-1);
					}
				}
				
				//	スクロールバー更新
				if ( _updateScrollBar ) {
					UpdateScrollBar();
				}
				break;
			case State.Exit:			break;
		}
	}

	/// <summary>
	/// 選択中のソート方法を保存する
	/// </summary>
	private void SaveSortType(QuestJumpSelectFilter.SortType sortType)
	{
		PlayerPrefs.SetInt(PrefNameSort, (int)sortType);
	}

	/// <summary>
	/// ソート方法を読み込む
	/// </summary>
	private QuestJumpSelectFilter.SortType LoadSortType()
	{
		// Used when no sort has been saved yet.
		QuestJumpSelectFilter.SortType ret = QuestJumpSelectFilter.SortType.Rarity_High;
		if (PlayerPrefs.HasKey(PrefNameSort)) {
			int val = PlayerPrefs.GetInt(PrefNameSort, 0);
			// A value at or above Max falls back to Rarity_High. Negative values are not checked.
			if ( val < (int)QuestJumpSelectFilter.SortType.Max ) {
				ret = (QuestJumpSelectFilter.SortType)val;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// 選択中のフィルタリストを保存する
	/// </summary>
	private void SaveFilterList (List<QuestJumpSelectFilter.FilterType> filterList)
	{
		// Each value is written with a leading comma, so [2,5] becomes ",2,5". An empty or null
		// list writes an empty string, which loads back as no filter.
		string saveStr = string.Empty;
		
		if ( filterList != null && filterList.Count > 0 ) {
			foreach(QuestJumpSelectFilter.FilterType item in filterList) {
				saveStr += ( "," + (int)item );
			}
		}
		PlayerPrefs.SetString( PrefNameFilter, saveStr );
	}
	
	/// <summary>
	/// フィルタリストを読み込む
	/// </summary>
	private List<QuestJumpSelectFilter.FilterType> LoadFilterList ( )
	{
		List<QuestJumpSelectFilter.FilterType>	ret	= new List<QuestJumpSelectFilter.FilterType>();

		if (PlayerPrefs.HasKey(PrefNameFilter)) {
			string val = PlayerPrefs.GetString(PrefNameFilter);
			if ( !string.IsNullOrEmpty(val) ) {
				// カンマで分割
				string[] tmpArray = val.Split(',');
				if ( tmpArray.Length > 0 ) {
					// 先頭は空なので無視
					for ( int i=1; i < tmpArray.Length; ++i ) {
						int num;
						bool success = int.TryParse(tmpArray[i], out num);
						// Entries that fail to parse or are at or above Max are dropped.
						if ( success && num < (int)QuestJumpSelectFilter.FilterType.Max ) {
							ret.Add((QuestJumpSelectFilter.FilterType)num);
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 選択された場所フィルタリストを保存する
	/// </summary>
	private void SaveFilterPlace (List<int> homeList)
	{
		// Same format as SaveFilterList: a comma before each home id.
		string saveStr = string.Empty;
		
		if ( homeList != null && homeList.Count > 0 ) {
			foreach(int homeId in homeList) {
				saveStr += ( "," + homeId );
			}
		}
		PlayerPrefs.SetString(PrefNameFilterPlace, saveStr );
	}
	
	/// <summary>
	/// 場所フィルタリストを読み込む
	/// </summary>
	private List<int> LoadFilterPlace()
	{
		List<int>	ret	= new List<int>();

		if (PlayerPrefs.HasKey(PrefNameFilterPlace)) {
			string val = PlayerPrefs.GetString(PrefNameFilterPlace);
			if ( !string.IsNullOrEmpty(val) ) {
				// カンマで分割
				string[] tmpArray = val.Split(',');
				if ( tmpArray.Length > 0 ) {
					// 先頭は空なので無視
					for ( int i=1; i < tmpArray.Length; ++i ) {
						int num;
						int.TryParse(tmpArray[i], out num);
						ret.Add(num);
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// スクロールバー更新
	/// </summary>
	private void UpdateScrollBar()
	{
		// Sets the bar's size and position from the list's local Y. There are three cases: above
		// the top of the list, past its end, and in between.
		Vector3		nowPos		= (Vector3)_listTransform.localPosition;
		Vector3		barPos		= _transScrollBar.localPosition;
		Vector3		barScale	= _transScrollBar.localScale;

		//	表示位置が先頭列にある場合の処理
		if (nowPos.y <= 10)
		{
			barPos.y		= 0;
			float calcSize	= 1 + (nowPos.y / ScrollBarSize);
			calcSize	   *= _scrollStep * 3.2f;
			if (calcSize < 20) {
				calcSize	= 20;
			}
			barScale.y		= calcSize;
			_transScrollBar.localScale	= barScale;
		}
		//	表示位置が末尾列にある場合の処理
		else if (nowPos.y >= _scrollPosMax)
		{
			float calcSize	= 1 - (Mathf.Abs(nowPos.y - _scrollPosMax) / ScrollBarSize);
			calcSize   *= _scrollStep * 3.2f;
			if (calcSize < 20) {
				calcSize	= 20;
			}
			barScale.y		= calcSize;
			_transScrollBar.localScale	= barScale;
			barPos.y		= -ScrollBarSize + barScale.y; // バーの大きさに関係なく底に張り付かせる
		}
		//	位置バー更新
		else {
			// バー移動
			barPos.y		= -(nowPos.y / _rootGrid.cellHeight) * _scrollStep;
			// バーサイズはリストの大きさに関係なく一定になるようにする
			float calcSize	= _scrollStep * 3.2f;
			if (calcSize < 20) {
				calcSize	= 20;
			}
			barScale.y		= calcSize;
			_transScrollBar.localScale	= barScale;
		}
		
		_transScrollBar.localPosition = barPos;
	}

	/// <summary>
	/// レアリティ降順のリストのソート処理
	/// </summary>
	private static int CompareRarityDescending( QuestListData a, QuestListData b )
	{
		if ( a._rarity == b._rarity ) {
			return a._charaId - b._charaId;
		}
		return b._rarity - a._rarity;
	}

	/// <summary>
	/// レアリティ昇順のリストのソート処理
	/// </summary>
	private static int CompareRarityAscending( QuestListData a, QuestListData b )
	{
		if ( a._rarity == b._rarity ) {
			return a._charaId - b._charaId;
		}
		return a._rarity - b._rarity;
	}
	
	/// <summary>
	/// 名前ソート処理
	/// </summary>
	private static int CompareName( QuestListData a, QuestListData b )
	{
		string str1 = a._charaName;
		string str2 = b._charaName;
		int ret = str1.CompareTo ( str2 );
		return ret;
	}

	/// <summary>
	/// クエスト項目の作成
	/// </summary>
	private void CreateQuestList ()
	{
		// Counted before the rebuild so the loop knows which indices can reuse an existing item
		// and which need a new one.
		int itemCount = _listItems.Count;

		SetQuestListData();	// データを更新

		GameObject			charaQuestItem;
		QuestJumpItem		item;
		GameObject			parentObj = _rootGrid.gameObject;
		GameObject			prefab = null;
		
		// 必要数だけリストアイテムを生成
		for ( int i = 0; i < DrawItemNum; ++i ) {
			// リストのデータ数が足りなくなったら終了
			if ( i >= _allItemNum ) {
				break ;
			}
			// リストアイテムを新規作成
			else if ( i >= itemCount ) {
				// The prefab is loaded at most once per call, and only if new items are needed.
				if ( prefab == null ) {
					prefab = Resources.Load("2D/Prefab/Map/CharaQuestItem") as GameObject;
				}
				
				charaQuestItem	= NGUITools.AddChild( parentObj, prefab );
				item			= charaQuestItem.GetComponent<QuestJumpItem>();
				item.Initialize(this, _texManager);
				
				_listItems.Add(item);
			}
			// 既にあるリストアイテムを再利用
			else {
				item			= _listItems[i];
				// Re-enabled because ReplaceTexture may have disabled this item.
				item.EnableItem(true);
			}
			
			// ナンバリングと各種設定
			item.name		= string.Format("QuestJumpItem_{0:D3}", i);
			QuestDigest digest = DataManager.quest.getDigestProgress( _questDataList[i]._questId );
			item.SetQuestJumpInfo( _questDataList[i]._charaId, _questDataList[i]._placeEnable, digest );
		}

		// すでに存在しているリストアイテムの処理
		for ( int i = _listItems.Count - 1; i >= _allItemNum; i-- ) {
			_listItems[i].gameObject.SetActive(false); // NGUITools.Destroyは遅延削除になるのでさっさとSetActive(false)する
			NGUITools.Destroy( _listItems[i].gameObject );
			_listItems.RemoveAt(i);
		}
		
		// 対象なしラベルの表示切替
		if ( _allItemNum > 0 || _listItems.Count > 0 ) {
			_noTargetLabel.cachedGameObject.SetActive(false);
		}
		else {
			_noTargetLabel.cachedGameObject.SetActive(true);
		}
		// Reposition lays every item back on the grid, undoing positions set by ReplaceTexture.
		// ResetPosition then scrolls to the top, which matches the row window reset below.
		_rootGrid.Reposition();
		
		// 表示を最初からに戻す
		_charaListPanel.DisableSpring();
		_charaListPanel.ResetPosition();
	
		_topMostRow			= 0;
		_bottomMostRow		= DrawItemRow-1;
		// Rounds up, so 47 entries give 10 rows.
		_itemRowMax			= (int)Mathf.CeilToInt((float)_allItemNum / (float)DrawItemCol);
		// 20 / 5 = pool row 4, the middle of rows 0 to 8.
		_anchorIndex		= 20;
	
		// スクロールバー更新
		if ( _itemRowMax > DrawItemRow-6 ) {
			_updateScrollBar	= true;
			_scrollStep			= ScrollBarSize / (float)_itemRowMax;
			Vector3	calcScale	= _transScrollBar.localScale;
			calcScale.y			= _scrollStep * 3.2f;
			_transScrollBar.localScale	= calcScale;
			_scrollPosMax		= (_rootGrid.cellHeight * _itemRowMax) - (_rootGrid.cellHeight * 3.4f);
		}
		else {
			_updateScrollBar	= false;
		}
		_nullScrollBar.SetActive(_updateScrollBar);

	}
	
	/// <summary>
	/// ソートして表示するキャラ情報をセットする処理
	/// </summary>
	private void SetQuestListData ( )
	{
		// Rebuilds from every Chara quest. It skips null quests, quests that fail IsQuestValid,
		// and quests that fail the current filters.
		_questDataList.Clear();

		_allItemNum			= 0;
		List<QuestCurrent>	questArray = new List<QuestCurrent>( DataManager.quest.getAllQuest( QuestType.Chara ) );
		
		foreach ( QuestCurrent quest in questArray ) {
			if ( quest == null ) {
				continue;
			}
			
			QuestDigest		questDigest;
			questDigest		= DataManager.quest.getDigestProgress( quest.id );
			
			// 不正なクエストは除外する
			if ( IsQuestValid(quest, questDigest) == false ) {
				continue;
			}
			
			daAreaInfo			areaInfo;
			daPlaceInfo			placeInfo;
			// IsQuestValid has already checked these same lookups for null, so they are used
			// directly here.
			areaInfo			= DataManager.map.getAreaInfo( questDigest.area_id );
			placeInfo			= areaInfo.getPlace( questDigest.place_id );
			
			EpisodeDesc			episodeDesc;
			episodeDesc			= DataManager.episode.getEpisodeDesc( quest.id );
			
			int					charaId;
			charaId				= episodeDesc.id;
			charaParameter		charaParam;
			charaParam			= DataManager.chara.get( charaId );
			
			// フィルタリストに含まれていなければ除外する
			if ( IsFilterContain(questDigest, charaParam) == false ) {
				continue;
			}

			_questDataList.Add( new QuestListData( charaId, charaParam.rarity, quest.id, charaParam.name, placeInfo.enable ) );
			_allItemNum		++;
		}
		
		// ソート
		switch ( _currentSort )
		{
			case QuestJumpSelectFilter.SortType.Rarity_High:	_questDataList.Sort(CompareRarityDescending);	break;
			case QuestJumpSelectFilter.SortType.Rarity_Low:		_questDataList.Sort(CompareRarityAscending);	break;
			case QuestJumpSelectFilter.SortType.Name:			_questDataList.Sort(CompareName);				break;
		}
	}
	
	/// <summary>
	/// 正常なクエストかどうかの判定
	/// </summary>
	private static bool IsQuestValid ( QuestCurrent quest, QuestDigest questDigest )
	{
		// Checks that the area, place and episode data exist. HaveCharaQuests shares this check.
		daAreaInfo		areaInfo;
		areaInfo		= DataManager.map.getAreaInfo( questDigest.area_id );
		if ( areaInfo == null ) {
			DebugUtils.Assert(false, "エリアの情報が取得できません");
			return false;
		}
		
		daPlaceInfo		placeInfo;
		placeInfo		= areaInfo.getPlace( questDigest.place_id );
		if ( placeInfo == null ) {
			DebugUtils.Assert(false, "街の情報が取得できません");
			return false;
		}
		
		EpisodeDesc		episodeDesc;
		episodeDesc		= DataManager.episode.getEpisodeDesc( quest.id );
		if ( episodeDesc == null ) {
			DebugUtils.Assert(false, "クエストの情報が取得できません");
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// クエストが存在するかどうかを返す
	/// </summary>
	public static bool HaveCharaQuests ()
	{
		// Static, so it can be called without a panel. It ignores the saved filters and returns
		// true at the first valid quest.
		bool				ret				= false;
		List<QuestCurrent>	questArray		= new List<QuestCurrent>( DataManager.quest.getAllQuest( QuestType.Chara ) );
		
		foreach ( QuestCurrent quest in questArray ) {
			if ( quest == null ) {
				continue;
			}

			QuestDigest		questDigest;
			questDigest		= DataManager.quest.getDigestProgress( quest.id );
			
			// 不正なクエストは除外する
			if ( IsQuestValid(quest, questDigest) == false ) {
				continue;
			}
			
			ret			= true;
			break;
		}		
		return ret;
	}

	/// <summary>
	/// 選択されたクエストがフィルターに含まれているかどうか返す
	/// </summary>
	private bool IsFilterContain ( QuestDigest questDigest, charaParameter charaParam )
	{
		// レアリティ、クエストタイプでフィルタリング
		if ( _currentFilterList != null && _currentFilterList.Count > 0 ) {
			List<int>	typeList	= new List<int>();
			List<int>	rarityList	= new List<int>();
			
			foreach ( QuestJumpSelectFilter.FilterType item in _currentFilterList ) {
				switch ( item ) {
					// ここはリストつくってるだけ
					case QuestJumpSelectFilter.FilterType.Type_Arousal:
					case QuestJumpSelectFilter.FilterType.Type_Item:
						typeList.Add((int)item);
						break;
					case QuestJumpSelectFilter.FilterType.Rarity_5:
					case QuestJumpSelectFilter.FilterType.Rarity_4:
					case QuestJumpSelectFilter.FilterType.Rarity_3:
					case QuestJumpSelectFilter.FilterType.Rarity_2:
					case QuestJumpSelectFilter.FilterType.Rarity_1:
						rarityList.Add((int)item);
						break;
				}
			}
			
			// リストが無いとは考えないができたら対処済み
			if ( typeList.Count > 0 ) {
				bool result = false;
				RewardBoxData reward_data = questDigest.reward_data;
				// A quest with no reward box (null, None or Max) whose type is Chara counts as
				// arousal; any other quest counts as an item quest.
				if ( reward_data == null || reward_data.box == TreasureType.None || reward_data.box == TreasureType.Max ) {
					if ( questDigest.type == QuestType.Chara ) {
						// アロウザルになる
						result = true;
					}
				}
				
				if ( result == true ) {
					if ( typeList.Contains((int)QuestJumpSelectFilter.FilterType.Type_Arousal) == false ) {
						return false;
					}
				}
				else {
					// その他のクエスト
					if ( typeList.Contains((int)QuestJumpSelectFilter.FilterType.Type_Item) == false ) {
						return false;
					}
				}
			}
			
			// リストが無いとは考えないができたら対処済み
			if ( rarityList.Count > 0 ) {
				bool result = false;
				// For example, with only Rarity_5 and Rarity_3 selected, a rarity-4 character is
				// filtered out.
				foreach ( int filter in rarityList ) {
					int rarity = 0;
					switch ( (QuestJumpSelectFilter.FilterType)filter ) {
						case QuestJumpSelectFilter.FilterType.Rarity_5:	rarity = 5;	break;
						case QuestJumpSelectFilter.FilterType.Rarity_4:	rarity = 4;	break;
						case QuestJumpSelectFilter.FilterType.Rarity_3:	rarity = 3;	break;
						case QuestJumpSelectFilter.FilterType.Rarity_2:	rarity = 2;	break;
						case QuestJumpSelectFilter.FilterType.Rarity_1:	rarity = 1;	break;
					}
					if ( charaParam.rarity == rarity ) {
						result = true;
						break;
					}
				}
				if ( result == false ) {
					return false;
				}
			}
		}
		
		// プレイスでフィルタリング
		if ( _currentFilterPlaceList != null && _currentFilterPlaceList.Count > 0 ) {
			
			// Compares the character's home with the saved place ids.
			bool result = _currentFilterPlaceList.Contains(charaParam.home);
			if ( result == false ) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// ソートボタンを押したときの処理
	/// </summary>
	private void OnTapSort ()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// The filter panel is created once under _nullFilter and reused while it exists. It is
		// re-initialized with the current settings every time it opens.
		if ( _selectFilter == null ) {
			GameObject			item		= NGUITools.AddChild( _nullFilter, Resources.Load("2D/Prefab/Map/Panel_QuestJumpFilterSelect") as GameObject );
			_selectFilter					= item.GetComponent<QuestJumpSelectFilter>();
			
		}
		_selectFilter.Initialize(gameObject, _currentFilterList, _currentFilterPlaceList, _currentSort);
		_selectFilter.BringIn( (bool ret) => 
		{
			ExecFilterQuestJumpSort (ret);
		});
	}
	
	/// <summary>
	/// ソート・フィルター項目を反映させる
	/// </summary>
	private void ExecFilterQuestJumpSort ( bool exec )
	{
		// When exec is false, nothing changes and the sub-panel is only dismissed.
		if ( exec == true ) {
			// 前回実行したフィルター結果と比較し更新が必要か判定
			bool								reloadRequired		= false;
			QuestJumpSelectFilter.SortType		befoSort			= _currentSort;
			QuestJumpSelectFilter.SortType		afterSort			= _selectFilter.GetSelectedSort();
			if ( befoSort != afterSort ) {
				reloadRequired = true;
			}

			List<QuestJumpSelectFilter.FilterType>	befoFilterList		= _currentFilterList;
			List<QuestJumpSelectFilter.FilterType>	afterFilterList		= _selectFilter.GetSelectedFilter();
			// The comparison depends on order, so the same filters in a different order count as a
			// change and cause a rebuild.
			if ( befoFilterList.Count != afterFilterList.Count ) {
				reloadRequired = true;
			} else {
				for ( int i = 0; i < afterFilterList.Count; ++i ) {
					if ( afterFilterList[i] != befoFilterList[i] ) {
						reloadRequired = true;
						break;
					}
				}
			}
			
			List<int>	befoFilterPlaceList	= _currentFilterPlaceList;
			List<int>	afterFilterPlaceList	= _selectFilter.GetSelectedHomeFilter();
			if ( befoFilterPlaceList.Count != afterFilterPlaceList.Count ) {
				reloadRequired = true;
			} else {
				for ( int i = 0; i < afterFilterPlaceList.Count; ++i ) {
					if ( afterFilterPlaceList[i] != befoFilterPlaceList[i] ) {
						reloadRequired = true;
						break;
					}
				}
			}
			
			if ( reloadRequired == true ) {
				// リロードが必要なら保存して再構築
				_currentSort			= afterSort;
				// The lists returned by the filter panel are adopted as they are.
				_currentFilterList		= afterFilterList;
				_currentFilterPlaceList	= afterFilterPlaceList;

				SaveSortType(afterSort);
				SaveFilterList (afterFilterList);
				SaveFilterPlace	(afterFilterPlaceList);
				
				// The rebuild also scrolls the list back to the top.
				CreateQuestList();
			}
		}
		
		// The sub-panel is dismissed whether or not the new settings were applied.
		DismissSortPanel();
	}
	
	/// <summary>
	/// ソート項目を反映させずに閉じる処理
	/// </summary>
	private void DismissSortPanel ()
	{
		if ( _selectFilter != null ) {
			_selectFilter.Dismiss(true);
		}
	}
	
	/// <summary>
	/// 閉じるボタンを押したときの処理
	/// </summary>
	private void OnTapClose()
	{
		ExitQuestJump();
	}
	
	/// <summary>
	/// クエストジャンプを終了する
	/// </summary>
	private void ExitQuestJump()
	{
		// Repeated taps or back presses after exit has started do nothing.
		if ( _state != State.SelectWait ) {
			return ;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		
		_sortButton.isEnabled		= false;
		_closeButton.isEnabled		= false;
		
		// Plays the entry tween in reverse.
		_tween.Play(false);
		
		_state	= State.Exit;
	}
	
	/// <summary>
	/// クエストジャンプ選択処理
	/// </summary>
	public void SelectPanel ( QuestDigest questDigest )
	{
		// The list items call this, since each receives this panel in Initialize. If
		// SetDestination fails, the panel stays in SelectWait.
		if ( _state != State.SelectWait ) { 
			return; 
		}

		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		if ( SetDestination(questDigest) ) {
			_sortButton.isEnabled = false;
			_closeButton.isEnabled= false;
			
			_tween.Play(false);
			
			_state			= State.Exit;
		}
	}

	/// <summary>
	/// ジャンプ先情報の設定
	/// </summary>
	private bool SetDestination ( QuestDigest questDigest )
	{
		// Cleared before any check, so it stays cleared even when this returns false.
		SeqMap._isArea			= false;

		daAreaInfo				areaInfo;
		areaInfo				= DataManager.map.getAreaInfo( questDigest.area_id );
		if ( areaInfo == null ) {
			DebugUtils.Assert(false, "エリアの情報が取得できません");
			return false;
		}
		
		daPlaceInfo				placeInfo;
		placeInfo				= areaInfo.getPlace( questDigest.place_id );
		if ( placeInfo == null ) {
			DebugUtils.Assert(false, "街の情報が取得できません");
			return false;
		}

		// プレイス未到達かチェック
		if ( placeInfo.enable == false ) {
			string	writeText	= string.Empty;
			string	areaText	= "『[EA1111]" + areaInfo.name + "[-]』";
			string	placeText	= "『[EA1111]" + placeInfo.name + "[-]』";
			writeText	+=	"該当クエストのエリアまで到達していないため\n";
			writeText	+=	"クエストをプレイすることができません。\n";
			writeText	+=	"\n";
			writeText	+=	areaText + "の" + placeText;
			SequenceManager.SetErrorWindow( (bool res)=>{}, writeText, "OK", null );
			return false;
		}
		
		//倉庫とか特殊な所に移動する場合、前の街に戻りたいので、
		//到着先を保存しておく。
		SeqMap._currentWorldID	= areaInfo.worldId;
		SeqMap._currentAreaID	= questDigest.area_id;
		SeqMap._currentTownID	= questDigest.place_id;
		PlayerPrefs.SetInt( "WorldId", areaInfo.worldId );
		PlayerPrefs.SetInt( "LastFrom" + SeqMap._currentAreaID, SeqMap._currentTownID );
		PlayerPrefs.SetInt( "LastTo" + SeqMap._currentAreaID, -1 );
		_panelSelected	= true;
		
		return true;
	}
	
	/// <summary>
	/// 機能のないダミー
	/// </summary>
	private void TweenEventReceiver()
	{
	}
	
	/// <summary>
	/// シーンの破棄に呼ばれるイベント処理
	/// </summary>
	private void DestroyedFilterWindow()
	{
		// Clearing this lets OnTapSort create a new filter panel and turns back-key handling on
		// again.
		_selectFilter = null;
	}

	/// <summary>
	/// 処理が終了しているかどうか返す
	/// </summary>
	public bool IsFinished ()
	{
		// True as soon as the exit starts, not when the tween finishes.
		return _state == State.Exit;
	}

	/// <summary>
	/// クエストを実行するかどうか
	/// </summary>
	public bool IsJumpQuest ()
	{
		return _panelSelected;
	}
	
	/// <summary>
	/// 項目を移動、テクスチャーの読み込み
	/// direction:移動方向 1:上からくる -1:したからくる
	/// </summary>
	private void ReplaceTexture ( int direction )
	{	
		// テクスチャーのアンロード
		// 現状の読み込み枚数を50枚に抑えている20で5個分はアンロードにならない
		_texManager.UnloadResouces(50, false);
		
		// Moves one row of 5 pool items from one end of the ring of 45 items to the other, then
		// binds them to the data row that has just come into view. The row window must already be
		// shifted.
		int		iteratorStart;	// イテレータの開始値
		int		itemStart;		// 項目の開始値
		int		anchor		= 20;	// anchorIndexから20 下　40個
		QuestJumpItem		item;
	
		if ( direction > 0 ) {
			// Direction +1 takes the pool row 20 items before the anchor and places it one
			// cellHeight below the row 20 items after the anchor. For example, with anchor 20,
			// items 0 to 4 go below items 40 to 44, and the anchor becomes 25.
			anchor		= ( DrawItemNum + (_anchorIndex - anchor) ) % DrawItemNum;	// アンカーの-20
			itemStart	= _bottomMostRow * DrawItemCol;
			
			// 追加分の位置の設定
			int			addAnchorIndex;
			addAnchorIndex	= ( _anchorIndex + 20 ) % DrawItemNum;
			float		addPosY;
			addPosY			= _listItems[addAnchorIndex].GetLocalPositionY();
			addPosY			-= _rootGrid.cellHeight;	// 20個下と同じ位置に再設定
			for ( int i = 0; i < DrawItemCol; ++i ) {
				item	= _listItems[ anchor + i];
				item.SetLocalPositionY(addPosY);
			}
			
			_anchorIndex	= ( _anchorIndex + 5 ) % DrawItemNum;	// アンカーを起点5つずらす
		}
		else {
			// Direction -1 is the reverse. For example, with anchor 25, items 0 to 4 go above
			// items 5 to 9, and the anchor becomes 20.
			anchor		= ( _anchorIndex + anchor ) % DrawItemNum;		// アンカーの+20
			itemStart	= _topMostRow * DrawItemCol;
			
			// 追加分の位置の設定
			int			removeAnchorIndex;
			removeAnchorIndex	= ( DrawItemNum + ( _anchorIndex - 20 ) ) % DrawItemNum;
			float		removePosY;
			removePosY		= _listItems[removeAnchorIndex].GetLocalPositionY();
			removePosY		+= _rootGrid.cellHeight;	// 20個上と同じ位置に再設定
			for ( int i = 0; i < DrawItemCol; ++i ) {
				item	= _listItems[ anchor + i];
				item.SetLocalPositionY(removePosY);
			}
			
			_anchorIndex	= ( DrawItemNum + ( _anchorIndex - 5 ) ) % DrawItemNum;	// アンカーを起点5つずらす
		}
		
		// Data indices past the end disable the item. For example, with 47 entries the last row
		// covers 45 to 49, so 45 and 46 are shown and 47 to 49 are hidden.
		for ( int j = 0; j < DrawItemCol; ++j ) {
			item		= _listItems[ anchor + j ];
			
			if ( itemStart+j < _allItemNum ) {
				item.EnableItem(true);
				item.name		= string.Format("QuestJumpItem_{0:D3}", itemStart+j );
				QuestDigest digest = DataManager.quest.getDigestProgress( _questDataList[itemStart+j]._questId );
				item.SetQuestJumpInfo( _questDataList[itemStart+j]._charaId, _questDataList[itemStart+j]._placeEnable, digest );
			}
			else {
				item.EnableItem(false);
			}
		}
	}
}
