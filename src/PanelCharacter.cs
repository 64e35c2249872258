/*
 * Shows the scenario menu's character list as a grid of reusable item instances, three per row and
 * seven rows at most. The list can be filtered by place, by voice artist or by illustrator.
 * Initialize builds the filter lists once, and SetScenarioPage sets the filter label and rebuilds
 * the list through CreateCharaList and SetCharaListData. Between BringIn and Dismiss, OnUpdate
 * runs the auto-scroll buttons, moves item rows from one end to the other through ReplaceTexture,
 * and resizes the scroll bar. The filter drums are created on the first BringFilterPanel call, and
 * the chosen entry reaches SelectFilter or SelectFilterSub, which rebuild the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Initialize must run before SetScenarioPage, because SetScenarioPage reads _filterList, _cvList
/// and _charaPlaceList, which Initialize creates.
/// </summary>
public class PanelCharacter :  PanelScenarioBase
{
	// パネル部品
	public UIDraggablePanel 	_charaListPanel;					// キャラ一覧のパネル
	/// <summary>
	/// The grid's cellHeight sets the row spacing that ReplaceTexture and the scroll bar code use.
	/// </summary>
	public UIGrid				_rootCharaList;						// キャラ一覧グループの親
	/// <summary>
	/// The loaded drum prefab is placed under this object, and its collider is on only while the
	/// drums are open.
	/// </summary>
	public GameObject       	_nullSortDrum;						// Panel_ScenarioDrum のDrumのゲームオブジェクト
	public UILabel				_txtSortType;						// キャラフィルタ名前表示テキスト
	public UILabel				_txtCardNum;						// カード枚数
	/// <summary>
	/// Active only when the list has more than three rows.
	/// </summary>
	public GameObject			_nullScrollBar;
	public Transform			_transScrollBar;					// スクロールバー

	/// <summary>
	/// Needs at least two entries, since indices 0 and 1 are used; a button whose name contains
	/// "Top" scrolls toward the top.
	/// </summary>
	public GameObject[]			_autoScrollBtn;						// 自動スクロールボタン

	// カレントキャラ情報
	private Transform			_panelTrans;						// パネルのTransform参照
	/// <summary>
	/// All three drums stay null until the first BringFilterPanel call.
	/// </summary>
	private DrumRoll			_filterSelectRoll;					// フィルター選択ドラムロール
	private DrumRoll			_cvFilterDrum;						// CVキャラフィルター選択ドラムロール
	private DrumRoll			_illustFilterDrum;					// イラストフィルター選択ドラムロール

	// キャラ一覧表示用
	private List<CharaListData>	_charaDataList;

	/// <summary>
	/// Holds one character of the filtered list; SetCharaListData sorts these by rarity and then by
	/// cid.
	/// </summary>
	private struct CharaListData
	{
		public CharaListData( int cid, int rarity, int questNum, int clearedNum ) 
		{
			_cid		= cid;
			_rarity		= rarity;
			_questNum	= questNum;
			_clearedNum	= clearedNum;
		}

		public int _cid;
		public int _rarity;
		/// <summary>
		/// Count of quest ids on the character's episodes that the quest digest lookup finds; 0 for
		/// unowned cards.
		/// </summary>
		public int _questNum;
		/// <summary>
		/// Length of the card progress quest array; 0 for unowned cards.
		/// </summary>
		public int _clearedNum;
	}

	/// <summary>
	/// Pool of item instances, never more than _itemNum. After rows have been moved, the index is
	/// the instance slot and no longer the list position.
	/// </summary>
	private List<CharaListItem>	_listItems;							// プレハブのインスタンシエート済みのリスト
	private CardResourceManager _texManager;						// カードリソース
	private Texture2D 			_unkonownIcon;						// アイコン読込失敗時に表示するテクスチャ
	private	Texture2D 			_dummyIcon;							// アイコン読込中に表示するテクスチャ

	/// <summary>
	/// Counts every filtered character, owned or not; SetCharaListData returns the owned count
	/// separately.
	/// </summary>
	private int					_charaNum;							// 現在表示しているキャラの枚数
	private int					_itemNum;							// インスタンスのアイテム数
	/// <summary>
	/// Used as the item count per row, which is the stride between rows of data and of instances.
	/// </summary>
	private readonly int		c_itemCol = 3;						// 縦アイテム数
	/// <summary>
	/// Number of instance rows kept alive; 3 x 7 gives the 21-item pool.
	/// </summary>
	private readonly int		c_itemRow = 7;						// 横アイテム数

	// displayパネルプロパティ
	private float				_borderTop;							// ドラッグ移動時にテクスチャ差し替え判定する境界線（上）
	private float				_borderBtm;							// ドラッグ移動時にテクスチャ差し替え判定する境界線（下）
	/// <summary>
	/// Data row bound to the top and bottom instance rows; together they always span c_itemRow
	/// rows, starting at 0..6.
	/// </summary>
	private int					_topMostRow;						// 一番上に配置されている行番号
	private int					_btmMostRow;						// 一番下に配置されている行番号
	/// <summary>
	/// Row count of the filtered list, for example 20 characters give ceil(20/3) = 7.
	/// </summary>
	private int					_maxRowNum;							// 最大行数
	/// <summary>
	/// Instance index of the first item in the middle instance row, 3 * 3 = 9 after a rebuild, and
	/// -1 before any list exists.
	/// </summary>
	private int					_anchorIdx;							// アンカーとなるインスタンスのインデックス値
	/// <summary>
	/// Set by BringIn and cleared by Dismiss; OnUpdate does nothing while it is false.
	/// </summary>
	private bool				_updatePanel;						// パネルを有効にする
	private bool				_updateScrollBar;					// スクロールバーを更新するかどうかのフラグ

	// スクロールバー
	private readonly float		_scrollBarSize = 520.0f;			// スクロールサイズ（固定）
	/// <summary>
	/// Length of scroll bar that stands for one row: 520 / _maxRowNum.
	/// </summary>
	private float				_scrollStep;
	/// <summary>
	/// Panel y at which the list's bottom is reached: cellHeight * (_maxRowNum - 3.4).
	/// </summary>
	private float				_scrollPosMax;

	// 自動スクロール
	private int					_autoScrollDirection;				// 0:自動スクロールしない 1:下方向に自動スクロール -1:上方向に自動スクロール

	// パネルの位置管理用
	private Transform			_listTrans;

	// フィルターソート用
	private int					_filterIdx;
	private int					_cvFilterIdx;
	private int					_illustFilterIdx;

	/// <summary>
	/// Maps a place id to its name, with key -1 holding the "all" entry. Whether a drum entry
	/// counts as a place filter is decided by lookup here.
	/// </summary>
	private Dictionary<int, string> _charaPlaceList;
	/// <summary>
	/// Entries of the main filter drum, in order; _filterIdx indexes it.
	/// </summary>
	private List<string>        _filterList;
	private List<string>		_cvList;
	private List<string>		_illustList;

	/// <summary>
	/// Used as the filter label's x scale at full size.
	/// </summary>
	private readonly float      _defFontSize = 40f;					// Labelの表示エリアのX軸の基準値

	private bool				_isSubFilterListIn;					// サブフィルターが見えているかどうか

	/// <summary>
	/// Indexed by ExtraFilterType. Entry 0 is also stored in _charaPlaceList under -1, so it works
	/// as a place filter with no place restriction.
	/// </summary>
	private readonly string[]	_extrafilterText = {
		"すべて",
		"その他",
		"声優別",
		"イラストレータ別"
	};
	private enum ExtraFilterType
	{
		All,
		Other,
		CV,
		Illust,
		Max
	}

	/// <summary>
	/// Buttons are hidden during the tutorial; otherwise they get the press handler that sets
	/// _autoScrollDirection.
	/// </summary>
	private void	Awake()
	{
		// 自動スクロールボタン
		for( int i=0; i<2 ; ++i )
		{
			if( SequenceManager.IsTutorial() == true )
			{
				_autoScrollBtn[i].SetActive(false);
			}
			else
			{ 
				_autoScrollBtn[i].SetActive(true);
				UIEventListener listener = UIEventListener.Get(_autoScrollBtn[i]);
				listener.onPress += CharaListOnPressScroll;
			}
		}
		_autoScrollDirection = 0;
	
		_panelTrans = _charaListPanel.cachedTransform;
	}

	/// <summary>
	/// Each frame: auto-scroll or button visibility, then one row move if needed, then the scroll
	/// bar.
	/// </summary>
	protected override void OnUpdate()
	{
		if( _updatePanel == false )
		{
			return;
		}

		// 自動スクロールボタン消失判定
		float panelY = _panelTrans.localPosition.y;

		if( _autoScrollDirection != 0 )
		{
			// Keeps scrolling only while the panel is inside the range -1 to _scrollPosMax+1, so
			// holding a button stops at either end.
			if( ( _autoScrollDirection < 0 && panelY > -1.0f ) ||
				( _autoScrollDirection > 0 && panelY < _scrollPosMax+1.0f ) )
			{
				float stepScroll = 0.3f * _autoScrollDirection;
				_charaListPanel.Scroll( stepScroll );
			}
		}
		else if( _autoScrollBtn[0].activeSelf == true && panelY < -1.0f )
		{
			// The else-if chain changes at most one visibility step per frame: button 0 hides
			// below y -1, button 1 hides past the bottom, and both show again otherwise.
			_autoScrollBtn[0].SetActive( false );
		}
		else if( _autoScrollBtn[1].activeSelf == true && panelY > _scrollPosMax+1.0f )
		{
			_autoScrollBtn[1].SetActive( false );
		}
		else if( !_autoScrollBtn[0].activeSelf ||
				 !_autoScrollBtn[1].activeSelf )
		{
			for( int i=0; i<2; ++i )
			{
				_autoScrollBtn[i].SetActive( true );
			}
		}

		// テクスチャ張り替え
		if( _charaNum > _itemNum )
		{
			// Rows are moved only when characters outnumber instances. The anchor item's y against
			// the two borders decides the direction.
			float posY = _listItems[_anchorIdx].GetCurrentPosY();
			// Dragging up past the top border while data rows remain below shifts the window down
			// one row. For example, 30 characters make 10 rows, and _btmMostRow can climb from 6
			// to 9.
			if( _btmMostRow < _maxRowNum - 1 &&
				posY > _borderTop )
			{
				_topMostRow++;
				_btmMostRow++;
				ReplaceTexture(1);
			}
			else if( _topMostRow > 0 &&
					 posY < _borderBtm )
			{
				_topMostRow--;
				_btmMostRow--;
				ReplaceTexture(-1);
			}
		}

		if( _updateScrollBar == true )
		{
			UpdateScrollBar( );
		}
	}

	public override void Initialize( PanelScenario panelScenario )
	{
		// Order matters here: the place map must be filled before the filter list is built from
		// it, and CreateSubFilterList must run before any page setup reads _cvList.
		base.Initialize( panelScenario );
		
		_texManager						= this.gameObject.GetComponent<CardResourceManager>();

		_filterSelectRoll				= null;
		_cvFilterDrum					= null;
		_illustFilterDrum				= null;

		_charaPlaceList = new Dictionary<int, string>();

		_filterList = new List<string>();
		// Key -1 sorts first in the SortedDictionary, so the "all" entry becomes filter index 0.
		_charaPlaceList.Add( -1, _extrafilterText[0] );

		daCharaPlace[] placeList = DataManager.map.getCharaPlaceList();
		if( placeList != null )
		{
			for(int i=0; i<placeList.Length; ++i)
			{
				// Dictionary.Add throws on a duplicate place id.
				_charaPlaceList.Add( placeList[i].id, placeList[i].name );
			}
		}

		// Copying into a SortedDictionary lists the places in ascending id order.
		SortedDictionary <int, string> sortedPlaceList = new SortedDictionary<int, string>(_charaPlaceList);
		foreach (KeyValuePair<int, string> pair in sortedPlaceList)
		{
			// A place whose name matches the text of _extrafilterText[1] is skipped here. The loop
			// below appends that text after the places, so it appears once, at the end. It stays a
			// value in _charaPlaceList and still filters by that place.
			if( pair.Value.Equals( "その他" ) )
			{
				continue;
			}
			else
			{
				_filterList.Add(pair.Value);
			}
		}

		// Appends the extra entries after the places, for example places {1:A, 2:B} give [all, A,
		// B, other, CV, illustrator].
		for(int i = 1; i < _extrafilterText.Length; i++)
		{
			_filterList.Add(_extrafilterText[i]);
		}

		_filterIdx						= 0;
		_cvFilterIdx					= 0;
		_illustFilterIdx				= 0;

		_isSubFilterListIn				= false;

		CreateSubFilterList();

		_topMostRow						= 0;
		_btmMostRow						= 0;
		_maxRowNum						= 0;
		_anchorIdx						= -1;
		_updatePanel					= false;

		_charaDataList					= new List<CharaListData>();
		_listItems						= new List<CharaListItem>();
		_itemNum						= c_itemRow * c_itemCol;

		GameObject baseRoot				= GameObject.Find( "UI_Root" );
		if( baseRoot != null )
		{
			// Borders are plus and minus 100 units scaled by the root's y scale; without a root
			// the fixed fallback is plus and minus 400/1280.
			_borderTop					=  100.0f * baseRoot.transform.localScale.y;
			_borderBtm					= -100.0f * baseRoot.transform.localScale.y;
		}
		else
		{
			_borderTop					=  400.0f/1280f;
			_borderBtm					= -400.0f/1280f;
		}

		_listTrans						= this._charaListPanel.cachedTransform;
		_updateScrollBar				= false;
		_nullScrollBar.SetActive( false );

		_unkonownIcon					= Resources.Load("2D/Texture/Card/main_gui_question_02") as Texture2D;
		_dummyIcon						= Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;

		_type							= MenuType.SelectEpisode;
	}

	// ページセットアップ
	public override void SetScenarioPage()
	{
		// The label shows the place name for a place filter and the chosen sub-list entry for a CV
		// or illustrator filter; any other entry leaves it empty.
		_panelScenario.SetCategory( PanelScenario.ScenarioType.Character );
		_panelScenario.SetPageType( true );

		// テキスト設定
		string filter = _filterList[_filterIdx];
		string text = string.Empty;
		if( _charaPlaceList.ContainsValue( filter ) )
		{
			text = filter;
		}
		else if( filter.Equals( _extrafilterText[(int)ExtraFilterType.CV] ) )
		{
			string cv = _cvList[_cvFilterIdx];
			_txtSortType.text = cv;
			text = cv;
		}
		else if( filter.Equals( _extrafilterText[(int)ExtraFilterType.Illust] ) )
		{
			text = _illustList[_illustFilterIdx];
		}
		
		_txtSortType.text = text;
		SetFilterTxtSize();

		// カード一覧控えを作成
		CreateCharaList();
	}

	public override void BringIn()
	{
		base.BringIn();
		_updatePanel = true;
	}

	public override void Dismiss()
	{
		// Releases every card texture on leave; OnUpdate has already stopped because _updatePanel
		// is false.
		base.Dismiss();
		_updatePanel = false;
		ReleaseTexture( );
	}

	// アイコン読込失敗時に表示するテクスチャ取得
	public Texture2D GetUnknownIcon()
	{
		return _unkonownIcon;
	}

	// アイコン読込中に表示するテクスチャ取得
	public Texture2D GetDummyIcon()
	{
		return _dummyIcon;
	}

	public override void SelectMenu( GameObject menuItem )
	{
		// The item's cid also keys the player's card progress; a skill id is copied only when
		// progress exists.
		CharaListItem listItem = menuItem.GetComponent<CharaListItem>();

		int cid = listItem.GetCharaID();
		charaParameter chara = DataManager.chara.get(cid);
		DebugUtils.Assert( chara != null, "キャラクタ情報の取得ミス cid:" + cid );

		CardInfo card = new CardInfo( cid, CardType.Chara );
		CardProgress cardProg = DataManager.user.player.GetCardProgress( cid );
		if( cardProg != null )
		{
			card.skillid = cardProg.skillid;
		}

		_panelScenario.SetCharaInfo( card );
	}


	// 戻る
	public override bool Back()
	{
		// Closes any open filter drum and hides the scroll bar, and always reports the back press
		// as handled.
		DismissFilterPanel();
		_nullScrollBar.SetActive( false );
		return true;
	}

#region UpdatePanel
	// 総カード枚数は2回マスタを見ないと取得できないみたいなので別メソッドとする
	private int GetTotalCharaCardNum()
	{
		// Counts character master entries that are not enemies.
		int totalNum = 0;

		daCharacter chara	= DataManager.chara;
		int info_length		= chara.charainfoLength;

		for( int i=0; i<info_length; ++i )
		{
			charaParameter chara_info = chara.charaInfoIndex( i );
			if( chara_info.is_enemy == true )
			{
				continue;
			}
			totalNum++;
		}

		return totalNum;
	}

	// カード一覧の初期化
	private void CreateCharaList()
	{
		// 現フィルタリング状態でのキャラ愛称リストを作成する
		int listSize = SetCharaListData();

		// Size of the pool before this rebuild, which decides which items are reused and which are
		// created or destroyed.
		int totalcardNum	= _listItems.Count;
		GameObject baseObj	= null;
		CharaListItem script= null;

		GameObject parentObj = _rootCharaList.gameObject;
		GameObject itemObject = null;
		// Binds the first min(_itemNum, _charaNum) characters, reusing pooled instances and
		// creating only the missing ones.
		for( int i=0; i<_itemNum; ++i )
		{
			if( i >= _charaNum )
			{
				break;
			}

			if( i >= totalcardNum )
			{
				if( itemObject == null )
				{
					// Loaded at most once per rebuild, only when a new instance is needed.
					itemObject = Resources.Load("2D/Prefab/Scenario/CharaListItem") as GameObject;
				}
				baseObj	= NGUITools.AddChild( parentObj, itemObject );
				script	= baseObj.GetComponent<CharaListItem>();
				script.Initialize( this, _texManager );
				_listItems.Add(script);
			}
			else
			{
				script = _listItems[i];
				script.EnableItem(true);
			}

			script.name = string.Format("CharaListItem_{0:D3}",i);
			script.SetCharaInfo( _charaDataList[i]._cid, _charaDataList[i]._questNum,
							   _charaDataList[i]._clearedNum );
		}
		// Destroys instances the new list no longer needs. For example, a pool of 21 with 5
		// characters removes slots 20 down to 5; with 21 or more characters nothing is removed.
		for( int i = totalcardNum - 1; i >= _charaNum; --i )
		{
			_listItems[i].gameObject.SetActive(false);
			NGUITools.Destroy( _listItems[i].gameObject );
			_listItems.RemoveAt( i );
		}

		// Reposition lays the items out again and ResetPosition returns to the top, which is why
		// the row window and anchor are reset below.
		_rootCharaList.Reposition();
		_charaListPanel.DisableSpring();
		_charaListPanel.ResetPosition();

		_topMostRow						= 0;
		_btmMostRow						= c_itemRow - 1;

		_maxRowNum						= Mathf.CeilToInt( ( (float)_charaNum / (float)c_itemCol ) );
		_anchorIdx						= c_itemCol * ((c_itemRow - 1) / 2);

		_nullSortDrum.GetComponent<Collider>().enabled = false;
		// Shows owned characters over all filtered characters.
		_txtCardNum.text = listSize.ToString() + "/" + _charaNum.ToString();

		// スクロールバー
		if( _maxRowNum > 3 )
		{
			// For example, 10 rows give a step of 52 and a bar length of 166.4, and the bottom is
			// reached at panel y cellHeight * 6.6.
			_updateScrollBar = true;

			_scrollStep = _scrollBarSize / (float)_maxRowNum;

			var scale = _transScrollBar.localScale;
			scale.y = _scrollStep * 3.2f;
			_transScrollBar.localScale = scale;

			_scrollPosMax	= _rootCharaList.cellHeight * _maxRowNum - _rootCharaList.cellHeight * 3.4f;
		}
		else
		{
			_updateScrollBar = false;
		}
		_nullScrollBar.SetActive( _updateScrollBar );
	}

	// 現フィルタリング状態でのキャラ愛称リストを作成する
	private int SetCharaListData()
	{
		// Rebuilds _charaDataList for the current filter, sets _charaNum, and returns how many
		// listed characters are owned.
		_charaDataList.Clear();

		_charaNum = 0;
		int listSize = 0;

		daCharacter charaInfo	= DataManager.chara;
		int charainfoLen		= charaInfo.charainfoLength;

		int cid = 0;
		int questAllNum = 0;
		int clearedNum = 0;

		string filter		= _filterList[_filterIdx];
		int placeId = -1;
		// Finds the place id whose name matches the filter; it stays -1 for the "all" entry and
		// for the CV and illustrator entries.
		foreach( KeyValuePair<int, string> pair in _charaPlaceList )
		{
			if( pair.Value.Equals( filter ) )
			{
				placeId = pair.Key;
			}
		}

		for( int i = 0 ; i < charainfoLen ; ++i )
		{
			charaParameter chara = charaInfo.charaInfoIndex( i );
			// The same skip rule as CreateSubFilterList, so every sub-list name matches at least
			// one listed character.
			if( chara.is_enemy == true || chara.place < 0 )
			{
				continue;
			}

			if( !_charaPlaceList.ContainsValue( filter ) )
			{
				if( filter.Equals( _extrafilterText[(int)ExtraFilterType.CV] ) && _cvList[_cvFilterIdx] != chara.voice_artist )
				{
					continue;
				}
				else if( filter.Equals( _extrafilterText[(int)ExtraFilterType.Illust] ) && _illustList[_illustFilterIdx] != chara.illustrator )
				{
					continue;
				}
			}
			else
			{
				// placeId -1 means the "all" entry, which lets every listable character through.
				if( placeId >= 0 && chara.place != placeId )
				{
					continue;
				}
			}

			cid = chara.cid;
			questAllNum = 0;
			clearedNum = 0;

			// Unowned characters are still listed, with zero quest counts, but they are not
			// counted in the returned owned total.
			if( DataManager.user.player.IsOwnedCard( cid ) == true )
			{
				EpisodeInfo[] episode = DataManager.episode.getCharaEpisode( cid );
				if( episode != null )
				{
					foreach( EpisodeInfo info in episode )
					{
						if( info.quest == null )
						{
							continue;
						}

						foreach( int questId in info.quest )
						{
							QuestDigest quest = DataManager.quest.findDigest( questId );
							if( quest != null )
							{
								questAllNum++;
							}
						}
					}
				}

				CardProgress cardProg = DataManager.user.player.GetCardProgress( cid );
				if( cardProg != null && cardProg.quest != null )
				{
					clearedNum = cardProg.quest.Length;
				}

				listSize++;
			}

			_charaDataList.Add( new CharaListData(cid, chara.rarity, questAllNum, clearedNum) );
			_charaNum++;
		}

		// 並べ替え
		_charaDataList.Sort( CompareRarityAscending );

		return listSize;
	}

	// キャラテクスチャ張り替え
	private void ReplaceTexture( int direction )
	{
		// Instances form a ring of 7 rows. Each call moves one row from one end to the other and
		// binds it to the row of data that has just come into view.
		_texManager.UnloadResouces( (int)CardResourceId.Clear50, false );

		int tgtInstIdx;
		int charaIdx;
		// Distance in items from the anchor row to the top or bottom instance row, which is 3
		// rows, or 9 items.
		int anchorRowDist	= c_itemCol * ((c_itemRow - 1) / 2);
		CharaListItem item;

		// 差し替えるカードの行
		if( direction > 0 )
		{
			// 上から下にフルスクロールした時、一番上にいるキャラのインデックスは
			tgtInstIdx		= ( ( _itemNum + ( _anchorIdx - anchorRowDist ) ) % _itemNum );

			// いま一番下にいるキャラのインデックス
			charaIdx		= _btmMostRow * c_itemCol;

			// 更新前のちょうど真後ろにいたキャラの行のY座標に、そこからオフセット値を足したものが数値が差し替わったキャラの座標になる
			int posRow		= ( _anchorIdx + anchorRowDist ) % _itemNum;
			// The top instance row (anchor - 9) moves to one cell below the bottom row (anchor +
			// 9). For example, with anchor 9, instances 0..2 go below 18..20 and the anchor
			// becomes 12.
			float posY		= _listItems[posRow].GetLocalPositionY();
			posY 			= posY - _rootCharaList.cellHeight;
			for( int i=0; i<c_itemCol; ++i )
			{
				item = _listItems[ tgtInstIdx + i ];
				item.SetLocalPositionY( posY );
			}

			// 次の判定に備えて更新しておく
			_anchorIdx	= ( _anchorIdx + c_itemCol ) % _itemNum;
		}
		else
		{
			// The bottom instance row goes one cell above the top row. For example, with anchor
			// 12, target (12 + 9) % 21 = 0 moves above instance 3 and the anchor returns to 9.
			tgtInstIdx		= ( _anchorIdx + anchorRowDist ) % _itemNum;
			charaIdx		= _topMostRow * c_itemCol;

			int posRow		= ( _itemNum + ( _anchorIdx - anchorRowDist ) ) % _itemNum;
			float posY		= _listItems[posRow].GetLocalPositionY();
			posY 			= posY + _rootCharaList.cellHeight;
			for( int i=0; i<c_itemCol; ++i )
			{
				item = _listItems[ tgtInstIdx + i ];
				item.SetLocalPositionY( posY );
			}

			_anchorIdx	= ( _itemNum + ( _anchorIdx - c_itemCol ) ) % _itemNum;
		}

		// データの入れ替え
		for( int i=0; i<c_itemCol; ++i )
		{
			item = _listItems[ tgtInstIdx + i ];
			// The last data row may be partial. For example, with 22 characters, row 7 starts at
			// 21, so only its first slot stays enabled.
			if( charaIdx + i < _charaNum )
			{
				item.EnableItem(true);
				item.gameObject.name = string.Format("CharaListItem_{0:D3}",charaIdx+i);
				item.SetCharaInfo( _charaDataList[charaIdx + i]._cid, _charaDataList[charaIdx + i]._questNum,
								   _charaDataList[charaIdx + i]._clearedNum );
			}
			else
			{
				item.EnableItem(false);
			}
		}
	}

	// スクロールバー更新
	private void UpdateScrollBar( )
	{
		// The bar has three cases: pulled past the top (y at most 10), past the bottom, and the
		// normal middle. Its length never drops below 20.
		float currentPos			= _listTrans.localPosition.y;
		Vector3 pos					= _transScrollBar.localPosition;
		Vector3 scl					= _transScrollBar.localScale;

		if( currentPos <= 10.0f )
		{
			pos.y = 0.0f;
			// Pulling the panel down shrinks the bar at the top, for example y -52 gives a factor
			// of 1 - 52/520 = 0.9.
			float sclValue = 1.0f+(currentPos / _scrollBarSize);
			sclValue*=_scrollStep * 3.2f;
			if( sclValue < 20.0f )
			{
				sclValue = 20.0f;
			}
			scl.y = sclValue;
			_transScrollBar.localScale = scl;
		}
		else if( currentPos >= _scrollPosMax )
		{
			float sclValue = 1.0f - Mathf.Abs( currentPos - _scrollPosMax ) / _scrollBarSize;
			sclValue *= _scrollStep * 3.2f;
			if( sclValue < 20.0f )
			{
				sclValue = 20.0f;
			}
			scl.y = sclValue;
			_transScrollBar.localScale = scl;
			// Past the bottom, the shrunken bar stays attached to the bar's lower end at -520.
			pos.y = -_scrollBarSize + scl.y;
		}
		else
		{
			// In the normal case the bar's position follows the number of rows scrolled times the
			// length per row.
			pos.y = ( -currentPos / _rootCharaList.cellHeight ) * _scrollStep;
			float sclValue = _scrollStep * 3.2f;
			if( sclValue < 20.0f )
			{
				sclValue = 20.0f;
			}
			scl.y = sclValue;
			_transScrollBar.localScale = scl;
		}

		_transScrollBar.localPosition = pos;

	}

	// キャラのテクスチャを明示的に開放する　URLで指定した場合はリロードが走る
	private void ReleaseTexture()
	{
		_texManager.UnloadResouces( (int)CardResourceId.ClearAll, true );
	}
#endregion

#region Filter

	// キャラフィルタドラムロールを表示する
	private void BringFilterPanel()
	{
		// The first call creates the three drums; later calls reopen the main drum at _filterIdx
		// and show only the sub drum for the current filter.
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if( _filterSelectRoll == null )
		{
			GameObject drumPrefab		= Resources.Load("2D/Prefab/Scenario/Panel_ScenarioDrum") as GameObject;
			GameObject obj				= NGUITools.AddChild( _nullSortDrum, drumPrefab );
			obj.name 					= "Panel_ScenarioDrum";
			Transform drumTrans			= obj.transform.FindChild( "Null_SortListMain" );
			Transform cvDrumTrans		= obj.transform.FindChild( "Null_SortListCV" );
			Transform illustDrumTrans	= obj.transform.FindChild( "Null_SortListIllust" );

			_filterSelectRoll			= drumTrans.GetComponent<DrumRoll>();
			_cvFilterDrum				= cvDrumTrans.GetComponent<DrumRoll>();
			_illustFilterDrum			= illustDrumTrans.GetComponent<DrumRoll>();

			string rollItemPrefab		= "2D/Prefab/Party/DrumRollItem_Short";
			// Item selections reach SelectFilter for the main drum and SelectFilterSub for the two
			// sub drums.
			_filterSelectRoll.Initialize		( _filterList, 0, this.gameObject, "SelectFilter", rollItemPrefab );

			_cvFilterIdx = 0;
			_cvFilterDrum.Initialize			( _cvList, 0, this.gameObject, "SelectFilterSub", rollItemPrefab );
			_cvFilterDrum.gameObject.SetActive	( false );

			_illustFilterIdx = 0;
			_illustFilterDrum.Initialize		( _illustList, 0, this.gameObject, "SelectFilterSub", rollItemPrefab );
			_illustFilterDrum.gameObject.SetActive( false );

			// As the main drum moves, any open sub drum closes, and the matching sub drum opens
			// when the new entry is not a place filter.
			_filterSelectRoll.changeIndexCallback = delegate( DrumRoll roll, DrumRollItem nowItem )
			{
				string filter = nowItem.GetText();

				if( _isSubFilterListIn == true )
				{
					if( _cvFilterDrum.gameObject.activeSelf == true )
					{
						_cvFilterDrum.Dismiss(false);
					}

					if( _illustFilterDrum.gameObject.activeSelf == true )
					{
						_illustFilterDrum.Dismiss(false);
					}

					_isSubFilterListIn = false;
				}

				if( !_charaPlaceList.ContainsValue( filter ) )
				{
					_isSubFilterListIn = true;

					if( filter.Equals( _extrafilterText[(int)ExtraFilterType.CV] ) )
					{
						_cvFilterDrum.gameObject.SetActive( true );
						_cvFilterDrum.BringIn( _cvFilterIdx );
					}
					else if( filter.Equals( _extrafilterText[(int)ExtraFilterType.Illust] ) )
					{
						_illustFilterDrum.gameObject.SetActive( true );
						_illustFilterDrum.BringIn( _illustFilterIdx );
					}
				}
			};
		}
		else
		{
			_filterSelectRoll.BringIn( _filterIdx );

			string filter = _filterList[_filterIdx];

			if( filter.Equals( _extrafilterText[(int)ExtraFilterType.CV] ) )
			{
				_illustFilterDrum.gameObject.SetActive( false );

				_isSubFilterListIn = true;
				_cvFilterDrum.gameObject.SetActive( true );
				_cvFilterDrum.BringIn( _cvFilterIdx );
			}
			else if( filter.Equals( _extrafilterText[(int)ExtraFilterType.Illust] ) )
			{
				_cvFilterDrum.gameObject.SetActive( false );

				_isSubFilterListIn = true;
				_illustFilterDrum.gameObject.SetActive( true );
				_illustFilterDrum.BringIn( _illustFilterIdx );
			}
			else
			{
				_cvFilterDrum.gameObject.SetActive( false );
				_illustFilterDrum.gameObject.SetActive( false );

				_isSubFilterListIn = false;
			}
		}

		// Enabling this collider is paired with disabling it in DismissFilterPanel and
		// CreateCharaList.
		_nullSortDrum.GetComponent<Collider>().enabled = true;
	}


	// 決定ボタンが押されたら実行される
	private void SelectFilter( DrumRollItem selectedItem )
	{
		string text = selectedItem.GetText();
		// Only place entries are confirmed here; CV and illustrator choices are confirmed through
		// SelectFilterSub, so this returns without closing the drums.
		if( !_charaPlaceList.ContainsValue( text ) )
		{
			return;
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int index = selectedItem.GetIndex();
		// The list is rebuilt only when the selection changed, but the label size and the drums
		// are always updated.
		if( _filterIdx != index )
		{
			_txtSortType.text = _filterList[index];
			_filterIdx = index;

			CreateCharaList();
		}

		SetFilterTxtSize();
		DismissFilterPanel();
	}

	private void SelectFilterSub( DrumRollItem selectedItem )
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// The main drum's snapped entry tells which sub list was used; anything that is not the CV
		// entry is treated as the illustrator entry.
		DrumRollItem snappedItem = _filterSelectRoll.GetSnappedItem();
		string snappedItemText = snappedItem.GetText();

		int index = selectedItem.GetIndex();
		if( snappedItemText.Equals( _extrafilterText[(int)ExtraFilterType.CV] ) )
		{
			// Rebuilds when the main filter changes to this entry or the sub entry changes.
			if( !snappedItemText.Equals( _filterList[_filterIdx] ) || _cvFilterIdx != index )
			{
				_txtSortType.text = _cvList[index];
				_cvFilterIdx = index;
				_filterIdx = snappedItem.GetIndex();

				CreateCharaList();
			}
		}
		else
		{
			if( !snappedItemText.Equals( _filterList[_filterIdx] ) || _illustFilterIdx != index )
			{
				_txtSortType.text = _illustList[index];
				_illustFilterIdx = index;
				_filterIdx = snappedItem.GetIndex();

				CreateCharaList();
			}
		}

		SetFilterTxtSize();
		DismissFilterPanel();
	}

	private void SetFilterTxtSize()
	{
		string filterText = _txtSortType.text;
		// If the scaled text is wider than 250, the x scale shrinks to fit. For example, a printed
		// width of 10 gives 400, so the scale is 40 * 250 / 400 = 25.
		Vector2 textSize = _txtSortType.font.CalculatePrintedSize( filterText, true, UIFont.SymbolStyle.None );
		float textWidth = _defFontSize * textSize.x;

		float borderWidth = 250.00f;
		
		Vector3 scale = _txtSortType.cachedTransform.localScale;		// フィルターの文字列表示用ラベルのスケールをサイズによって変更
		if( textWidth > borderWidth )
		{
			scale.x = _defFontSize * ( borderWidth / textWidth );
		}
		else
		{
			scale.x = _defFontSize;
		}
		_txtSortType.cachedTransform.localScale = scale;
	}

	// フィルターリストを非表示にする
	private void DismissFilterPanel()
	{
		// The null checks let this run before any drum exists, as it can when called from Back.
		if( _filterSelectRoll != null )
		{
			_filterSelectRoll.Dismiss(false);
		}

		if( _cvFilterDrum != null )
		{
			if( _cvFilterDrum.gameObject.activeSelf == true )
			{
				_cvFilterDrum.Dismiss(false);
			}
		}

		if( _illustFilterDrum != null )
		{
			if( _illustFilterDrum.gameObject.activeSelf == true )
			{
				_illustFilterDrum.Dismiss(false);
			}
		}

		_nullSortDrum.GetComponent<Collider>().enabled = false;
	}

	// 特殊フィルターのリストを作成
	private void CreateSubFilterList()
	{
		// Collects the distinct voice artist and illustrator names of listable characters, each
		// sorted with string.CompareTo.
		daCharacter charaInfo	= DataManager.chara;
		int charainfoLen		= charaInfo.charainfoLength;

		_cvList					= new List<string>();
		_illustList				= new List<string>();

		for( int i = 0 ; i < charainfoLen ; ++i )
		{
			charaParameter chara = charaInfo.charaInfoIndex( i );
			if( chara.is_enemy == true || chara.place < 0 )
			{
				continue;
			}

			string cv = chara.voice_artist;
			if( !_cvList.Contains(cv) )
			{
				_cvList.Add(cv);
			}

			string illust = chara.illustrator;
			if( !_illustList.Contains(illust) )
			{
				_illustList.Add( illust );
			}
		}

		_cvList.Sort
		(
			delegate( string x, string y )
			{
				return x.CompareTo(y);
			}
		);

		_illustList.Sort
		(
			delegate( string x, string y )
			{
				return x.CompareTo(y);
			}
		);
	}
#endregion

	void	CharaListOnPressScroll( GameObject go, bool isPressed )
	{
		// A press sets the direction and a release sets it back to 0, so OnUpdate scrolls only
		// while the button is held.
		if( isPressed )
		{
			if( go.name.Contains( "Top" ) )
			{
				_autoScrollDirection=-1;
			}
			else
			{
				_autoScrollDirection=1;
			}
		}
		else
		{
			_autoScrollDirection=0;
		}
	}

	/// <summary>
	/// Sorts by ascending rarity, with ties broken by ascending cid.
	/// </summary>
	private static int CompareRarityAscending( CharaListData a, CharaListData b )
	{
		if( a._rarity == b._rarity )
		{
			return a._cid - b._cid;
		}
		return a._rarity - b._rarity;
	}
}
