/*
 * Drives a screen for choosing a search area. Awake preloads area icons, dims tab buttons whose
 * tab number has no area, and measures how far the area list can scroll. Init rebuilds the row of
 * area buttons for the chosen tab. Selecting an area with a non-negative ID, either from Init or
 * through OnTapAreaIcon, refreshes the expected-item list, the friends searching that area and the
 * pick-up text. Update polls for friend icon textures that finish loading late, enables the decide
 * button whenever _curAreaID is not negative, and moves or hides the transparent auto-scroll
 * buttons. OnTapExec and OnTapClose report back to the parent object through SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Area IDs below zero mean no area is selected, and several methods below branch on that sign.
/// </summary>
public class PanelSelectSearchArea : MonoBehaviour
{
	//*******************************************
	//コンポーネント
	//*******************************************
	public GameObject		_nullItems;						// 本体
	/// <summary>
	/// Shown and hidden by Open and Close.
	/// </summary>
	public GameObject		_nullSelPanel;					// パネル
	public UITable			_table;							// テーブル
	public UIGrid			_grid;							// グリッド
	//アイテム情報
	private GameObject		_parent;							//PanelSelectSearchAreaを置くオブジェクト
	/// <summary>
	/// Set only at the end of InitImpl, so it stays false if InitImpl returns early on missing
	/// world or area data.
	/// </summary>
	private bool			_bInitEnd			= false;	//初期化済フラグ
	public GameObject		_nullEventDate;						//イベント表示NULL
	public UILabel			_txtEventDate;						//イベント表示テキスト

	public UILabel			_txtEventItem;						//イベント専用アイテム表示テキスト
	public UILabel			_txtNormalItem;						//通常アイテム表示テキスト
	public UILabel			_txtPickUpInfo;						//ピックアップ表示テキスト

	public UIDraggablePanel	_draggablePanel;					//アイテム一覧ドラッグパネル
	public UIButton[]		_btnTab;							//タブのボタン
	public UISprite[]		_base;								//タブのベース
	public GameObject[]		_nullTabName;						//タブのラベルのNULLオブジェクト
	public UISprite[]		_decoration;						//タブの装飾
	public UILabel[]		_txtWorld;							//タブに表示する世界の名前
	public UILabel[]		_txtShadow;							//↑のテキストにかける影、文字の内容の明るさを暗くしたもの
	public GameObject		_nullFriend_1;						//フレンド１のNULLオブジェクト
	public UITexture		_friendIcon_1;						//フレンド１の画像
	public UILabel			_friendName_1;						//フレンド１の名前
	public UILabel			_friendRank_1;						//フレンド１のランク
	public GameObject		_nullFriend_2;						//フレンド２のNULLオブジェクト
	public UITexture		_friendIcon_2;						//フレンド２の画像
	public UILabel			_friendName_2;						//フレンド２の名前
	public UILabel			_friendRank_2;						//フレンド２のランク
	public UILabel			_txtFriendNone;						//探索中のフレンドがいない場合に表示するテキスト
	public UIDraggablePanel	_areaPanel;							//エリアリストのドラッグパネル
	public Transform		_panelTrans;						//パネルのトランスフォーム情報
	public GameObject[]		_autoScrollBtn;						//エリアリストの自動スクロール用透明ボタン
	public UILabel			_txtItemBase;						//「獲得：見込みアイテム」のテキスト
	public UISlicedSprite	_itemBase;							//↑のテキストの下にある２つのサムネイル枠
	public UILabel			_txtPickUpBase;						//「Pick Up Area！」テキスト
	public UISlicedSprite	_pickUpBase;						//↑のテキストの下にある（１つ上の）テキスト表示枠
	public UILabel			_txtFriendBase;						//「フレンド探索中」テキスト
	public UISlicedSprite	_friendBase;						//↑のテキストの下にある表示チップ
	public UIScrollBar		_itemScrollBar;						//アイテムスクロールバー
	public UIButton			_btnDecide;							//決定ボタン
	public UISlicedSprite	_arrow_R, _arrow_L;					//矢印画像

	GameObject				_nullCommonDialog;					// ダイアログ本体
	PanelCommonDialog		_commonDialog;						// ダイアログ(現在のエリアは最初のみ)

	//探索エリアスクロール
	private int				_autoScrollDirection	= 0;	// どっち方向に自動スクロールしているかを表す変数(0:していない、1:右へ、-1:左へ)
	/// <summary>
	/// Leftmost panel x the area list may reach; it is negative or zero and is computed once in
	/// Awake.
	/// </summary>
	private float			_scrollPosMax			= 0f;	// スクロールできる最大値
	//テクスチャのリロード
	private string			_spriteName_1			= null;	// フレンド１のスプライト名
	/// <summary>
	/// A non-null name means an icon load is pending; Update clears it once the texture has
	/// arrived.
	/// </summary>
	private string			_spriteName_2			= null;	// フレンド２のスプライト名

	/// <summary>
	/// Index last passed to ActivatePanel, with -1 meaning none yet.
	/// </summary>
	private int				_activePanelIdx			= -1;

	//現在のタブID、エリアID
	private int				_curTabID;
	/// <summary>
	/// Negative while no area is selected.
	/// </summary>
	private int				_curAreaID;
	//アイテムスクロールバーの保険につく、細かいスクロール制御
	readonly float			_scrollBarSize			= 430f;
	/// <summary>
	/// Number of cells' width subtracted from the full grid width when computing _scrollPosMax, for
	/// the part of the list already visible.
	/// </summary>
	readonly float			_defScrollScale			= 2.5f;
	/// <summary>
	/// False means the item table still needs one Reposition; Update performs it on the next frame
	/// and sets this back to true.
	/// </summary>
	bool					_isRepositionNow		= false;

	//探索エリア選択リスト
	List<SearchAreaItem>	_curAreaDataList		= new List<SearchAreaItem>();
	//探索エリアごとの見込みアイテムリスト
	List<MaterialList>		_curSearchMaterialList	= new List<MaterialList>();
	//探索エリアに使われるアイコン
	readonly string[]		_areaIconNameList		= new string[] { "search_area_icon_00",
																	 "search_area_icon_01",
																	 "search_area_icon_02",
																	 "search_area_icon_03" };
	//シリアライズデータ
	SearchAreaData[]		_AreaData;

	//*******************************************
	//提供関数
	//*******************************************
	// 初期化完了フラグを返すプロパティ
	public bool	_IsInitEnd
	{
		// True only after InitImpl has finished at least once.
		get{ return _bInitEnd;}
	}
	//さあ、起動
	public void Awake()
	{
		//探索エリアに使用されるアイコンの読み込みリクエスト
		if(DataManager.search.explorer_location != null && DataManager.search.explorer_location.Length > 0)
		{
			// Queues a texture load for each area's image so it can be requested before the area
			// buttons need it; an area with no image ID falls back to the first default icon name.
			for(int i = 0; i < DataManager.search.explorer_location.Length; i++)
			{
				if(DataManager.search.explorer_location[i] == null)
					continue;

				//探索エリアごとの背景イメージの取得
				string imgid = DataManager.search.explorer_location[i].img_id;
				if(imgid == null || imgid.Length == 0)
					imgid = _areaIconNameList[0];

				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", imgid);
			}
		}

		// Collects each distinct tab number used by at least one non-null area.
		SearchAreaData[]	AreaData	= DataManager.search.explorer_location;
		List<int> tabID=new List<int>( );

		if(AreaData != null && AreaData.Length > 0)
		{
			for(int i=0; i < AreaData.Length; i++)
			{
				if(AreaData[i] == null)
					continue;

				//tabIDの取得
				if(tabID.Contains(AreaData[i].tab) == false) tabID.Add(AreaData[i].tab);
			}
		}
		// Tab button i stands for tab number i+1, so an area with tab 1 enables _btnTab[0].
		for(int i=0;i<_btnTab.Length;i++)
		{
			//タブのアクティブカウンタが0ならボタンを押せないようにカラーを暗くする処理
			if( tabID.Contains(i+1))
			{
				_btnTab[i].isEnabled = true;
			}
			else
			{
				_btnTab[i].isEnabled = false;
				// Halves the RGB of the tab base, decoration, label and shadow while keeping
				// alpha, so white (1,1,1) becomes (0.5,0.5,0.5).
				Color _color = _base[i].color;
				_color.r /= 2;
				_color.g /= 2;
				_color.b /= 2;
				_base[i].color = _color;
				_color = _decoration[i].color;
				_color.r /= 2;
				_color.g /= 2;
				_color.b /= 2;
				_decoration[i].color = _color;
				_color = _txtWorld[i].color;
				_color.r /= 2;
				_color.g /= 2;
				_color.b /= 2;
				_txtWorld[i].color = _color;
				_color = _txtShadow[i].color;
				_color.r /= 2;
				_color.g /= 2;
				_color.b /= 2;
				_txtShadow[i].color = _color;
			}
		}

		//すべてのイベントエリア関連を非表示に
		_nullEventDate.SetActive(false);
		//探索エリアスクロール
		_autoScrollDirection	= 0;
		// xNum is the valid area count divided by two and rounded up, the number of grid columns;
		// with 7 areas xNum is 4, and with a cellWidth of 100 _scrollPosMax becomes -(400 - 250) =
		// -150.
		int	xNum	= 0;
		if(DataManager.search.getValidAreaNum() % 2 == 0)
			xNum	= DataManager.search.getValidAreaNum() / 2;			// 偶数のとき
		else
			xNum	= DataManager.search.getValidAreaNum() / 2 + 1;		// 奇数のとき
		//スクロール用の透明ボタンを設定
		for(int i = 0; i < 2; i++)
		{
			// Both transparent scroll buttons start visible, and each forwards press and release
			// to AreaListOnPressScroll.
			_autoScrollBtn[i].SetActive(true);
			//スクロール用透明ボタンにイベントの割り当て
			UIEventListener.Get(_autoScrollBtn[i]).onPress		+= this.AreaListOnPressScroll;
		}
		//スクロール上限値の計算
		_scrollPosMax	= -(_grid.cellWidth * (float)xNum - (_grid.cellWidth * _defScrollScale));
		//フレンドがいないときに出すテキストを消す
		_txtFriendNone.cachedGameObject.SetActive(false);
	}

	//画像を呼び出して表示する処理いろいろ
	public void Update()
	{
		//フレンド１の画像リクエストがあれば、その画像を読み込む処理-----------------------------
		if(_nullFriend_1.activeSelf && _spriteName_1 != null)
		{
			// AssetBundleManager returns null until the requested texture is loaded, so this check
			// repeats every frame until it succeeds.
			Texture2D		tex			= null;
			tex	= AssetBundleManager.Get().GetObject(typeof(Texture2D),		_spriteName_1) as Texture2D;
			if(tex != null)
			{
				_friendIcon_1.enabled	= false;
				_friendIcon_1.mainTexture	= tex;
				_friendIcon_1.enabled	= true;
				_spriteName_1	= null;
			}
		}
		//フレンド２の画像にもおなじことする----------------------------
		if(_nullFriend_2.activeSelf && _spriteName_2 != null)
		{
			Texture2D	tex2		= null;
			tex2	= AssetBundleManager.Get().GetObject(typeof(Texture2D),		_spriteName_2) as Texture2D;
			if(tex2 != null)
			{
				_friendIcon_2.enabled	= false;
				_friendIcon_2.mainTexture	= tex2;
				_friendIcon_2.enabled	= true;
				_spriteName_2	= null;
			}
		}
		//「このエリアを探索させる」ボタンの活性化処理
		if (_btnDecide.isEnabled == false && 0 <= _curAreaID)					_btnDecide.isEnabled = true;
		else if(_btnDecide.isEnabled == true  && _curAreaID < 0)				_btnDecide.isEnabled = false;
		//スクロール上下矢印ボタンの活性化処理
		float xPos	= _panelTrans.localPosition.x;
		// While a scroll button is held, the panel moves 0.3 per frame in the held direction until
		// it comes within 10 units of either end, -10 or _scrollPosMax + 10.
		if(_autoScrollDirection != 0)
		{
			// Direction -1 moves toward _scrollPosMax on the left and +1 moves back toward zero.
			if((_autoScrollDirection < 0 && xPos > _scrollPosMax + 10f)
			|| (_autoScrollDirection > 0 && xPos < -10f))
			{
				//ドラッグ量の計算
				float	localDelta	= 0.3f * (float)_autoScrollDirection;
				//ドラッグパネル内のドラッグ量を変更
				_areaPanel.Scroll(localDelta);
			}
		}
		else if(_autoScrollBtn[1].activeSelf && xPos < _scrollPosMax + 10f)
		{_autoScrollBtn[1].SetActive(false);}
		else if(_autoScrollBtn[0].activeSelf && xPos > - 10f)
		{_autoScrollBtn[0].SetActive(false);}
		else if(_autoScrollBtn[0].activeSelf == false || _autoScrollBtn[1].activeSelf == false)
		{
			// With no button held, a button is hidden once its end of the list is reached, and
			// both are re-evaluated from xPos when either is hidden.
			if(xPos > -10f && xPos < _scrollPosMax + 10f)
			{
				for(int i = 0; i < 2; i++)
				{_autoScrollBtn[i].SetActive(false);}
			}
			else
			{
				// Button 0 is shown only while the panel is at least 10 units away from zero, and
				// button 1 only while it is at least 10 units away from _scrollPosMax.
				_autoScrollBtn[0].SetActive(xPos <= -10f);
				_autoScrollBtn[1].SetActive(xPos >= _scrollPosMax + 10f);
			}
		}
		//アイテム一覧のリポジションを行う処理--------------------------
		if(_isRepositionNow == false)
		{
			// Runs once after createGetItemList has cleared the flag, so the new item rows are
			// laid out and the item scroll bar is set back to its start.
			_table.Reposition();
			_itemScrollBar.scrollValue	= 0;
			_isRepositionNow	= true;
		}
	}

	//初期化
	public void Init(GameObject parent, int tabID, int curAreaID)
	{
		// Init can run again on a live panel, for example from OnClickTab, so every earlier area
		// button is destroyed before the list is rebuilt.
		_parent						= parent;
		_curTabID					= tabID;
		_curAreaID					= curAreaID;

		//エリアアイコンリストをクリア
		for(int i = 0; i < _curAreaDataList.Count; i++)
		{
			if(_curAreaDataList[i] != null)
				NGUITools.Destroy(_curAreaDataList[i].gameObject);
		}
		// The list is emptied after its objects are destroyed so later loops never touch destroyed
		// buttons.
		_curAreaDataList.Clear();

		// Emptied here so that createGetItemList, reached through OnTapAreaIcon, sees no leftover
		// event-item text from an earlier area.
		_txtEventItem.text			= string.Empty;
		//イベントとかかどうかに関する処置をして
		if(DataManager.search.isEventArea(_curAreaID))
		{
			// Both headings start visible only for an event area; OnTapAreaIcon decides later
			// whether they stay shown.
			_txtEventItem.cachedGameObject.SetActive(true);
			_txtNormalItem.cachedGameObject.SetActive(true);
		}
		else
		{
			_txtEventItem.cachedGameObject.SetActive(false);
			_txtNormalItem.cachedGameObject.SetActive(false);
		}

		//解放されているエリアだけをピックアップしてエリアを生成
		if(DataManager.search.explorer_location != null && DataManager.search.explorer_location.Length > 0)
		{
			for(int i=0;i<DataManager.search.explorer_location.Length;i++)
			{
				// Null entries and event areas that are not currently open get no button.
				if(DataManager.search.explorer_location[i] == null)
					continue;

				//開催中でないイベント場所エリアは除く
				if(DataManager.search.explorer_location[i].isEventArea()
				&& DataManager.search.explorer_location[i].isEventAreaOpen() == false)
				continue;

				// Adds a new area button as a child of the grid for each remaining area.
				GameObject item	= NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/MaterialSearch/SearchAreaItem") as GameObject);

				// Regular areas are numbered from their location plus one, and event areas are
				// numbered 0.
				int n = DataManager.search.explorer_location[i].location + 1;

				//イベントなら分け
				if(DataManager.search.isEventArea(DataManager.search.explorer_location[i].location) == true)
				{
					// _nullEventDate was hidden in Awake, so the first event area found after that
					// supplies the period text, as start date "yyyy/MM/dd" followed by end date.
					n			= 0;

					//イベント期間の表示を行う
					if(_nullEventDate.activeSelf == false)
					{
						_nullEventDate.SetActive(true);
						System.DateTime openDateTime = DataManager.getDateTime(DataManager.search.explorer_location[i].start);
						_txtEventDate.text			= "イベント期間 ";
						_txtEventDate.text			+= openDateTime.ToString("yyyy/MM/dd");
						_txtEventDate.text			+= "～";
						openDateTime = DataManager.getDateTime(DataManager.search.explorer_location[i].end);
						_txtEventDate.text			+= openDateTime.ToString("yyyy/MM/dd");
					}
				}
				// Location 4 gives "SearchAreaItem_05"; the zero padding keeps the names in
				// numeric order when they are compared as text.
				item.name	= string.Format("SearchAreaItem_{0:D2}", n);

				SearchAreaItem areaItem	= item.GetComponent<SearchAreaItem>();
				// The button gets this object as its owner, and the button for the current area is
				// drawn as selected.
				areaItem.Initialize(this.gameObject, DataManager.search.explorer_location[i]);
				if(areaItem.getAreaID() == _curAreaID)
				{
					areaItem.updateAreaIcon(true);
				}
				_curAreaDataList.Add(areaItem);
			}
			//アイコンが規定数多いなら、矢印を表示させる
			if(_curAreaDataList.Count > 4)
			{
				// The arrow images are shown only when there are more than four area buttons.
				_arrow_R.cachedGameObject.SetActive(true);
				_arrow_L.cachedGameObject.SetActive(true);
			}
			else
			{
				_arrow_R.cachedGameObject.SetActive(false);
				_arrow_L.cachedGameObject.SetActive(false);
			}
			// The grid is laid out again once the buttons are added.
			_grid.Reposition();
		}
		// Disabled here, but Update enables it again on the next frame whenever _curAreaID is not
		// negative.
		_btnDecide.isEnabled = false;
		//選択中のエリアがない場合、見込みアイテムを表示しない
		//以下、新システムでのバグ修正による処理
		if(_curAreaID < 0)
		{
			// With no area selected, the item, pick-up and friend headings and frames are greyed
			// to half brightness.
			_txtItemBase.color		= new Color(0.5f,0.5f,0.5f,1.0f);
			_txtPickUpBase.color	= new Color(0.5f,0.5f,0.5f,1.0f);
			_txtFriendBase.color	= new Color(0.5f,0.5f,0.5f,1.0f);
			_friendBase.color		= new Color(0.5f,0.5f,0.5f,1.0f);
			_pickUpBase.color		= new Color(0.5f,0.5f,0.5f,1.0f);
			_itemBase.color			= new Color(0.5f,0.5f,0.5f,1.0f);	
		}
		else
		{
			// With an area already chosen, its detail panes are filled in as if its icon had been
			// tapped.
			OnTapAreaIcon(_curAreaID);
		}

		// PlayerPrefs.GetInt returns 0 for a missing key, so the help dialog appears until its OK
		// button has stored 3.
		int key = PlayerPrefs.GetInt("SearchAreaSelectFirstIn");

		// 仕様により、次回から起動しては表示しない。
		if(key != 3 && _commonDialog == null)
		{
			// Builds one help dialog under Null_CommonDialog; the callback plays a touch sound,
			// closes it and records that it has been seen.
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				delegate (bool ret) {
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

					// The dialog can outlive this component, and Unity's overloaded equality makes
					// a destroyed component compare equal to null, so the callback returns early
					// then.
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if(this == null)
						return;

					// _commonDialog is set back to null so the check before CreateCommonDialog can
					// create a dialog again later.
					_commonDialog.Dismiss();
					_commonDialog = null;

					PlayerPrefs.SetInt("SearchAreaSelectFirstIn", 3);
				}
				, PanelCommonDialog.TitleType.CommonBase
				, "探索するエリアを選ぼう！"
				, "エリアによって、\n発見しやすいアイテムが違います。\nフレンドが探索中の場合、\n報酬にボーナスが付きます。\n\n探索させたいエリアを選択してください。"
				, true
				, false
			);
			_commonDialog.SetOKButtonTxt("OK");
		}

		// The panel is made visible before InitImpl lays out the tabs and sets _bInitEnd.
		Open();
		InitImpl(tabID, curAreaID);
	}

	// 初期化処理
	private void InitImpl(int tabID, int curAreaID)
	{
		// Both world data and area data are required; if either is missing the method logs an
		// error and returns with _bInitEnd unchanged.
		SearchAreaData[]	areaData	= DataManager.search.explorer_location;
		daWorldInfo[] worlds	= DataManager.map.getWorlds();

		if(worlds == null)
		{
			DebugUtils.LogError("daWorldInfo array is null");
			return;
		}

		if(areaData == null || areaData.Length == 0)
		{
			DebugUtils.LogError("locationData is null");
			return;
		}

		//タブの名前を修正して選択中のタブを最前面に持ってくる処理
		for(int i=0;i<_btnTab.Length;i++)
		{
			// The tab for tabID is brought forward at z -1 with a 188-wide base and a centred
			// label, and every other tab sits at z 0 with a 156-wide base and its label shifted 22
			// to the right.
			Vector3		pos	= _btnTab[i].cachedTransform.localPosition;
			if(i+1 == tabID)
			{
				pos.z					= -1.0f;
				_base[i].cachedTransform.localScale	= new Vector3(188, 72, 1);
				_nullTabName[i].transform.localPosition = new Vector3(0, 0, 0);
			}
			else
			{
				pos.z					= 0.0f;
				_base[i].cachedTransform.localScale	= new Vector3(156, 72, 1);
				_nullTabName[i].transform.localPosition	= new Vector3(22, 0, 0);
			}
			_btnTab[i].cachedTransform.localPosition	= pos;
		}

		int	curAreaTableIndex	= 0;

		// キャッシュの初期化
		createGetItemList();
		// Rebuilds the item list and friend slots for _curAreaID, the value Init stored or
		// OnTapAreaIcon last set.
		setFriendInfo();

		//表示の修正
		if(_curAreaID >= 0
		&& DataManager.search.getPickUpAreaInfo(_curAreaID) != null)
		{
			// The pick-up text comes from DataManager for the selected area and is empty when
			// there is none.
			_txtPickUpInfo.text				= DataManager.search.getPickUpAreaInfo(_curAreaID).text;
		}
		else
		{
			_txtPickUpInfo.text				= string.Empty;
		}

		_bInitEnd		= true;
	}


	//現在のエリアを反映させる処理
	private void Refresh(int tabID, int curAreaID)
	{
		//エリアカーソル表示
		ActivateBarCursor(curAreaID);

		//描画パネルの変更
		ActivatePanel(tabID -1);
	}


	//*******************************************
	//コール
	//*******************************************
	//開く
	public void Open()
	{
		_nullItems.SetActive(true);
	}
	//閉じる
	public void Close()
	{
		_nullItems.SetActive(false);
	}
	//閉じる、キャンセルボタンタップ
	public void OnTapClose()
	{
		// Every area button is disabled before the parent is asked to close the panel, so no
		// further taps arrive during the close.
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_btnDecide.isEnabled = false;

		for(int i = 0; i < _curAreaDataList.Count; i++)
		{
			_curAreaDataList[i].setButtonEnable(false);
		}

		_parent.SendMessage("closeSelectArea");
	}
	//選択したエリアで決定する
	private void OnTapExec()
	{
		// Locks the buttons, stores the chosen area in DataManager.search, and passes the area ID
		// to the parent's updateAreaIcon.
		_btnDecide.isEnabled = false;

		for(int i = 0; i < _curAreaDataList.Count; i++)
		{
			_curAreaDataList[i].setButtonEnable(false);
		}

		DataManager.search.setCurAreaID(_curAreaID);
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parent.SendMessage("updateAreaIcon", _curAreaID);
	}
	//タブボタンを押したときの処理
	void OnClickTab(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		//エリアをリロードするための処理
		string	objName			= obj.name;
		// The tab number is the text after the last underscore in the tapped object's name, so
		// "Tab_2" gives 2; text that does not parse leaves 0.
		string	strObj			= objName.Substring(objName.LastIndexOf('_') + 1);
		int		iObj			= 0;
		int.TryParse(strObj, out iObj);

		// Rebuilds the screen for the new tab with no area selected.
		Init(_parent, iObj, -1);
	}

	//探索エリアアイテムのキャッシュ
	private void createGetItemList()
	{
		//エリアのアイテムリストが作成済なら破棄
		if(_curSearchMaterialList.Count > 0)
		{
			// Destroys the rows made for the previous area before new ones are added.
			for(int i = 0; i < _curSearchMaterialList.Count; i++)
			{
				UnityEngine.Object.DestroyObject(_curSearchMaterialList[i].gameObject);
				_curSearchMaterialList[i] = null;
			}
			_curSearchMaterialList.Clear();
		}

		// Nothing is listed while no area is selected, although the table is still repositioned at
		// the end.
		if(_curAreaID >= 0)
		{
			//アイテムエリアが初期化されてない対策
			_isRepositionNow		= false;
			// Clearing the flag makes Update reposition the table once on its next frame.
			SearchAreaData		areaData				= DataManager.search.getCurrentAreaData(_curAreaID);

			if(areaData != null)
			{
				if(areaData.get_item != null
				&& areaData.get_item.Length > 0
				&& _curSearchMaterialList.Count == 0)
				{
					// The "normal item" heading is shown only for an event area whose event-item
					// text is already filled in.
					if(DataManager.search.isEventArea(_curAreaID) && _txtEventItem.text.Length > 0)
					{
						//テキスト「通常アイテム」を表示する
						_txtNormalItem.cachedGameObject.SetActive(true);
					}
					else
					{
						_txtNormalItem.cachedGameObject.SetActive(false);
					}

					//コンテンツ倍率に合わせたもの
					for(int i = 0; i < areaData.get_item.Length; i++)
					{
						// イベントのエリアならば、限定以下で、 通常のエリアなら限定数制限満たさないやつは表示しない,イベントエリアではコンテンツ倍率未使用
						if(areaData.get_item[i].limit == 0
						|| (DataManager.search.isEventArea(_curAreaID) == false
						&&  (areaData.get_item[i].limit
						-   DataManager.search.getCurSearchLimitItemNum(areaData.get_item[i].id, areaData.get_item[i].type) >= 0)))
						{
							//見込みアイテムをパネルに表示する
							//プライオリティの計算
							int n	= 0;
							// An item is listed if it has no limit (limit 0), or, outside event
							// areas, if its limit minus the count already obtained is at least
							// zero; with limit 5 and 3 obtained it stays (5-3=2), with 6 obtained
							// it is left out (-1).
							if(areaData.get_item[i].priority != 0)
								n	= areaData.get_item[i].priority + 1;
							if(n <= 1)
								n 	= 999;

							// Priority p gives n = p+1, and any n of 1 or less becomes 999, so
							// priority 0 or -1 sorts last; priority 1 gives "002_MaterialList".
							GameObject item	= NGUITools.AddChild(_table.gameObject, Resources.Load("2D/Prefab/MaterialSearch/MaterialList") as GameObject);
							// Three-digit padding keeps the row names in numeric order when they
							// are compared as text.
							item.name		= string.Format("{0:D3}", n) + "_MaterialList";
							MaterialList	materialList	= item.GetComponent<MaterialList>();
							materialList.Initialize(this.gameObject, areaData.get_item[i].type, areaData.get_item[i].id, areaData.get_item[i].val, _draggablePanel);

							// リストに登録
							_curSearchMaterialList.Add(materialList);
						}
					}
				}
			}
		}

		//NGUIテーブルのアジャストを行う
		_table.Reposition();
	}

	//フレンドエリアの情報アップデートを行う処理
	public void setFriendInfo()
	{
		// Friend slots are filled only for a selected area; with none, both slots and the
		// no-friend text are hidden.
		if(_curAreaID >= 0)
		{
			if(DataManager.search.searchFriend != null && DataManager.search.searchFriend.Length > 0)
			{
				//現在選択中のエリアに探索にかかっているフレンドを探す処理
				FriendInfo[]	res		= DataManager.search.searchFriend;		//合致するエリアのフレンド
				List<FriendInfo>		list	= new List<FriendInfo>();				//フレンドの格納先---------
				//探索中フレンドリストを全部検索して、必要な位置にあるフレンドを表示する
				for(int i = 0; i < res.Length; i++)
				{
					// The scan of friends stops at the first friend whose location_list is null,
					// so later friends are not checked.
					if(res[i].location_list == null)
						break;
					for(int j = 0; j < res[i].location_list.Length; j++)
					{
						// A friend is added once when any of their locations matches the selected
						// area.
						if(res[i].location_list[j] == _curAreaID)
						{
							list.Add(res[i]);
							break;
						}
					}
				}

				//合致したフレンドがいなければ探索中表記を表示しない
				if(list.Count == 0)
				{
					// When nobody is searching this area, only the no-friend text is shown.
					_nullFriend_1.SetActive(false);
					_nullFriend_2.SetActive(false);
					_txtFriendNone.cachedGameObject.SetActive(true);
				}
				//フレンドが１人なら右のスロットだけ使って終わる
				else if(list.Count == 1)
				{
					// A single friend uses slot 1 and hides slot 2.
					_nullFriend_1.SetActive(true);

					//画像データのロードが完了したらテクスチャを差し替える、処置は「Update」にあります
					_spriteName_1	= string.Format("cha_2d_icon_{0:D5}", list[0].card.ID);
					// Card ID 123 gives "cha_2d_icon_00123"; the blank icon stays on screen until
					// Update finds the loaded texture under this name.
					AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName_1);

					//いったん代わりの画像を用意して、ユーザーモヤモヤしない程度に置く
					Texture2D	tex			= Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
					_friendIcon_1.enabled	= false;
					_friendIcon_1.mainTexture	= tex;
					_friendIcon_1.enabled	= true;
					_friendName_1.text		= list[0].name;
					_friendRank_1.text		= "Rank" + list[0].lv;
					_nullFriend_2.SetActive(false);
					_txtFriendNone.cachedGameObject.SetActive(false);
				}
				//フレンドが２人いる場合は頑張ってやる
				else
				{
					// With two or more matches, the first two in search order fill slots 1 and 2
					// and any others are not shown.
					_nullFriend_1.SetActive(true);

					//画像を用意して、ユーザーモヤモヤしない程度に置く
					Texture2D	tex			= Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
					//画像データのロードが完了したらテクスチャを差し替える、処置は「Update」にあります
					_spriteName_1	= string.Format("cha_2d_icon_{0:D5}", list[0].card.ID);
					AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName_1);

					_friendIcon_1.enabled	= false;
					_friendIcon_1.mainTexture	= tex;
					_friendIcon_1.enabled	= true;
					_friendName_1.text		= list[0].name;
					_friendRank_1.text		= "Rank" + list[0].lv;

					_nullFriend_2.SetActive(true);

					//画像データのロードが完了したらテクスチャを差し替える、処置は「Update」にあります
					_spriteName_2	= string.Format("cha_2d_icon_{0:D5}", list[1].card.ID);
					AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName_2);

					_friendIcon_2.enabled	= false;
					_friendIcon_2.mainTexture	= tex;
					_friendIcon_2.enabled	= true;
					_friendName_2.text		= list[1].name;
					_friendRank_2.text		= "Rank" + list[1].lv;
					_txtFriendNone.cachedGameObject.SetActive(false);
				}
			}
			//探索中フレンドいないですよ^q^
			else
			{
				_nullFriend_1.SetActive(false);
				_nullFriend_2.SetActive(false);
				_txtFriendNone.cachedGameObject.SetActive(true);
			}
		}
		else
		{
			//探索中フレンドいないですよ^q^
			_nullFriend_1.SetActive(false);
			// Unlike the branch with an area selected, the no-friend text is also hidden here, so
			// the friend section stays empty.
			_nullFriend_2.SetActive(false);
			_txtFriendNone.cachedGameObject.SetActive(false);
		}
	}


	//探索エリア選択中の表示――――
	//探索エリア、ボタンアイコンの赤色やつを消す処理
	public void DisableBarCursor()
	{
		// Does nothing until initialisation has finished.
		if(_bInitEnd)
		{
			ActivateBarCursor(-1);
		}
	}

	//エリア項目アクティベートやつ
	private void ActivateBarCursor(int areaId)
	{
	}

	//テンプレートアクティビティの活性化--------
	private void ActivatePanel(int idx)
	{
		// Repeated calls with the same index return straight away.
		if (idx == _activePanelIdx)
			return;

		_activePanelIdx = idx;
	}

	//エリアアイコンが押されたときの処理
	private void OnTapAreaIcon(int areaID)
	{
		// Sets the selected area and rebuilds the item list, friend slots and pick-up text for it,
		// then the event-item text and the heading colours.
		_curAreaID					= areaID;
		//探索アイテムリストの生成とフレンド情報・テキスト情報を更新していく
		_itemScrollBar.scrollValue	= 0;
		createGetItemList();
		setFriendInfo();
		//表示の修正
		if(_curAreaID >= 0
		&& DataManager.search.getPickUpAreaInfo(_curAreaID) != null)
		{
			_txtPickUpInfo.text				= DataManager.search.getPickUpAreaInfo(_curAreaID).text;
		}
		else
		{
			_txtPickUpInfo.text				= string.Empty;
		}

		//テキスト「イベントボーナスアイテム」に優先度が設定されたアイテムが表示されるように
		SearchAreaData	areaData			= DataManager.search.getCurrentAreaData(_curAreaID);
		// Event-item text is built only for an event area with data; every other case clears and
		// hides it.
		if(_curAreaID >= 0 && areaData != null && DataManager.search.isEventArea(_curAreaID))
		{
			_txtEventItem.text				= string.Empty;
			_txtEventItem.cachedGameObject.SetActive(true);
			int		width					= 0;
			string	name					= string.Empty;
			string	icon					= string.Empty;
			SearchItem[]		item		= areaData.get_item;
			List<int>	arrayList			= new List<int>();
			List<int>	sortedList			= new List<int>();
			//アイテム配列からプライオリティを全てリストにしてソートする
			for(int i = 0; item != null && i < areaData.get_item.Length; i++)
			{
				// Duplicate priorities stay in the sorted list, so two items sharing a priority
				// each get their own pass below.
				sortedList.Add(areaData.get_item[i].priority);
			}
			sortedList.Sort();
			int		slen					= 0;
			if(item != null && item.Length > 0)
			{
				for(int t = 0; t < sortedList.Count; t++)//この時点で-1は外れ
				{
					for(int i = 0; i < item.Length; i++)//プライオリティ順に表示
					{
						// On each pass the first unused item with a positive limit and the current
						// priority is added, then the inner loop breaks; items with limit 0 never
						// appear in this text.
						if(item[i].limit > 0
						&& item[i].priority == sortedList[t]	//プライオリティの確認
						&& arrayList.Contains(i) == false)		//重複チェック
						{
							//アイテムの名前とアイコンを取得
							ItemTreasureBox.GetIconName(item[i].type, item[i].id, item[i].val, out icon, out name);
							//必要な文字列を追づかしていく
							int		limitMax		= item[i].limit;
							if(_txtEventItem.text.Length == 0)
							{
								_txtEventItem.text			= "【イベント限定アイテム】";
							}
							_txtEventItem.text			+= "\n" + name;
							int		nowUseNum		= 0;
							// Remaining count is the limit minus the number already obtained,
							// clamped at zero; limit 3 with 1 obtained shows "(限定2個)", and with 3
							// or more obtained it shows "(残り0個)".
							nowUseNum		= limitMax - DataManager.search.getCurSearchLimitItemNum(item[i].id, item[i].type);
							if(nowUseNum < 0) nowUseNum	= 0;
							if(nowUseNum == 0)
							{
								_txtEventItem.text				+= "(残り" + nowUseNum + "個)";
							}
							else
							{
								_txtEventItem.text				+= "(限定" + nowUseNum + "個)";
							}
							//テキストボックスを拡大させる処置
							if(_txtEventItem.text.Length > slen)
							{
								slen			= _txtEventItem.text.Length;
							}
							arrayList.Add(i);
							break;
						}
					}
				}
				// Once the text passes 17 characters, the label is rescaled to 26 by 32.
				if(slen > 17)
				{
					_txtEventItem.cachedTransform.localScale	= new Vector3(26, 32);
				}
			}
		}
		else
		{
			_txtEventItem.text				= string.Empty;
			_txtEventItem.cachedGameObject.SetActive(false);
		}

		//イベントアイテムの文字数がゼロならテキストを非表示に
		if(_txtEventItem.text.Length == 0)
		{
			// Hides the label whenever no event item qualified, even in an event area.
			_txtEventItem.text				= string.Empty;
			_txtEventItem.cachedGameObject.SetActive(false);
		}

		//テキスト「通常アイテム」を表示する
		if(DataManager.search.isEventArea(_curAreaID)
		&& _txtEventItem.cachedGameObject.activeSelf
		&& _txtEventItem.text.Length > 0)
		{
			// The "normal item" heading appears only beside visible, non-empty event-item text.
			_txtNormalItem.cachedGameObject.SetActive(true);
		}
		else
		{
			_txtNormalItem.cachedGameObject.SetActive(false);
		}

		//見込みアイテムの部分を明るくする処理
		_txtItemBase.color		= new Color(1.0f,1.0f,1.0f,1.0f);
		// Heading and frame colours return to full brightness after an area is chosen, except
		// _itemBase, which is set to half brightness.
		_txtPickUpBase.color	= new Color(1.0f,1.0f,1.0f,1.0f);
		_txtFriendBase.color	= new Color(1.0f,1.0f,1.0f,1.0f);
		_friendBase.color		= new Color(1.0f,1.0f,1.0f,1.0f);
		_pickUpBase.color		= new Color(1.0f,1.0f,1.0f,1.0f);
		_itemBase.color			= new Color(0.5f,0.5f,0.5f,1.0f);

		//探索エリアのテキスト表記を更新して終わり
		updateAreaIcon();
	}

	//探索エリアアイコンを更新して、選択中のエリアを光らせる処理
	private void updateAreaIcon()
	{
		// Every button except the selected area's is set to unselected; the selected one is left
		// as it is.
		for(int i = 0; i < _curAreaDataList.Count; i++)
		{
			//今回選択したエリアでない場合は非選択状態にしてボタンを押せるように。メモリ解放はしない。
			if(_curAreaDataList[i] != null && _curAreaDataList[i].getAreaID() != _curAreaID)
			{
				_curAreaDataList[i].updateAreaIcon(false);
			}
		}
	}

	//探索エリアがオープンしているかどうかの確認
	private bool IsSearchAreaOpen(QuestType questType, int questID)
	{
		// For main quests the area is open when there is no next main quest, or when the next main
		// quest lies further on by episode index, or by step within the same index.
		bool ret = false;

		if(questType == QuestType.Main)
		{
			int now = DataManager.getServerTime();
			QuestDigest next = DataManager.quest.nextMainQuest;
			// A null next main quest means there is no main quest left ahead, so the area counts
			// as open.
			if(next == null) ret = true;

			if(ret == false)
			{
				if(next != null)
				{
					EpisodeDesc nextEpisode = DataManager.episode.getEpisodeDesc(next.quest_id);
					EpisodeDesc episode		= DataManager.episode.getEpisodeDesc(questID);

					// If either episode lookup fails the area is reported closed.
					if(nextEpisode == null || episode == null) return false;
					// Example: next quest at index 3 and the given quest at index 2 is open; both
					// at index 3 opens only if the next quest's step is higher, otherwise a
					// cleared last chapter of a route still opens it.
					if(nextEpisode.index > episode.index)
					{
						ret = true;
					}
					else if(nextEpisode.index == episode.index
						 && nextEpisode.step > episode.step)
					{
						ret = true;
					}
					else if(isClearedRouteQuest(questID))
					{
						ret = true;
					}
				}
			}
		}
		else
		{
			// Quests of any other type are open only once cleared.
			ret = DataManager.quest.isCleared(questID);
		}
		return ret;
	}
	//　このクエストがルートの最終章かどうかを返す
	private bool isClearedRouteQuest(int quest_id)
	{
		QuestDigest digest = DataManager.quest.findDigest(quest_id);
		if( digest == null )
			return false;
		// True only for a quest that is a route quest and is the last chapter; a quest with no
		// digest returns false.
		return digest.isRouteQuest && digest.isLastChapter();
	}

	//スクロール用透明ボタンを長押ししている間、所定の方向にスクロールさせる処理
	void AreaListOnPressScroll(GameObject go, bool isPressed)
	{
		// Only the pressed object's name matters: a name containing "Arrow_R" scrolls with
		// direction -1 and any other with +1; release sets 0, which stops Update's auto-scroll.
		if(isPressed == true)
		{
			if(go.name.Contains("Arrow_R"))
			{_autoScrollDirection = -1;}
			else
			{_autoScrollDirection = 1;}
		}
		else
		{_autoScrollDirection = 0;}
	}

	/// <summary>
	/// CommonDialog作成.
	/// </summary>
	void CreateCommonDialog()
	{
		// The dialog parent is found once by object name and cached; the dialog is created only
		// while none is held.
		DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");

		if (_nullCommonDialog == null)
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		if (_commonDialog == null)
		{
			// Instantiates the Panel_Common prefab under the dialog parent and keeps its
			// PanelCommonDialog component.
			GameObject goBase = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);

			//CommonDialog作成
			_commonDialog = goBase.GetComponent<PanelCommonDialog>();
		}
	}
}
