using UnityEngine;
using System.Collections.Generic;

// 素材探索画面
public class PanelSearchDetail : MonoBehaviour
{
	/// <summary>
	/// Plays the panel's slide; FinishTween reads its direction to decide whether the event effect
	/// comes back on.
	/// </summary>
	public TweenPosition _tween;           // トゥイーン 

	/// <summary>
	/// Visible only for event areas: Initialize and startTweenAnimation hide it, while FinishTween
	/// (forward), closeSelectArea and a confirmed stone use turn it on again.
	/// </summary>
	public GameObject _eventEffect;        // イベントエフェクト

	/// <summary>
	/// Repositioned at the end of updateGetItemList so the table lays out again when item labels
	/// are shown, hidden or resized.
	/// </summary>
	public UITable _table;

	public UILabel _areaName;		       // 探索エリア名
	
	// 探索中の表示切り替え用
	public GameObject _searchStart;		    // 探索開始
	/// <summary>
	/// Exactly one of _searchStart, _searchIn and _searchEnd is made active by Initialize; after
	/// that, only the fade branches in Update swap them.
	/// </summary>
	public GameObject _searchIn;			// 探索中
	public GameObject _searchEnd;			// 探索終了

	public GameObject _nullAreaSelect;		// NullAreaSelect
	/// <summary>
	/// Parent for the SearcherItem prefab, which setCardItem instantiates once and then reuses.
	/// </summary>
	public GameObject _nullSearcherItem;	// Null空きメンバー
	/// <summary>
	/// Placeholder shown while no searcher card is set: resetCardItem turns it on and setCardItem
	/// turns it off.
	/// </summary>
	public GameObject _emptyMember;			// 空きメンバー
	/// <summary>
	/// Turned on whenever a card is set or a fade is running, and turned off by SearchStart and
	/// resetCardItem.
	/// </summary>
	public GameObject _nullArrowEffect;     // 矢印エフェクト適用用オブジェクト

	public UITexture _areaIcon;			    // エリア用アイコン
	// picup情報
	public GameObject _nullPickUpInfo;
	/// <summary>
	/// Filled from getPickUpAreaInfo for the current area, and empty when that info is missing or
	/// the area is negative.
	/// </summary>
	public UILabel _txtPickUpInfo;

	/// <summary>
	/// Item names are sorted into these labels by length: under 9 characters go to Large, 9 or 10
	/// go to Middle, 11 or more go to Small.
	/// </summary>
	public UILabel _txtItemSmall;
	public UILabel _txtItemMiddle;
	public UILabel _txtItemLarge;

	// フレンド情報
	public GameObject _nullFriend_1;
	public UITexture _friendIcon_1;		// フレンドアイコン1
	public UILabel _friendName_1;		// フレンド名1
	public UILabel _friendRank_1;		// フレンドランク1
	/// <summary>
	/// Name of a friend icon still waiting to load; Update tries to load it each frame while it is
	/// non-null and clears it once the texture arrives.
	/// </summary>
	private string _spriteName_1;		// 変更を行いたいスプライトの名前
	/// <summary>
	/// 0 means no friend in this position. The value is sent with searchEntry and passed to
	/// useHelper only when it is positive.
	/// </summary>
	private int _friendUid_1;

	public GameObject _nullFriend_2;
	public UITexture _friendIcon_2;		// フレンドアイコン2
	public UILabel _friendName_2;		// フレンド名2
	public UILabel _friendRank_2;		// フレンドランク2
	private string _spriteName_2;		// 変更を行いたいスプライトの名前
	private int _friendUid_2;

	/// <summary>
	/// Only index 0 is read, as the fallback icon name when getCurrentAreaData returns null.
	/// </summary>
	private readonly string[] _areaIconNameList = new string[] { 	//CSV AREA_ID.cs制定ルールに基づき、仮で DemonMountain,LabyrinthMountin,AncientRuins,WorldTree
    															"search_area_icon_00",
    															"search_area_icon_01",
    															"search_area_icon_02",
    															"search_area_icon_03" };
	private readonly string[] _areaNameList = new string[]{ "魔の山",
															"迷宮山脈",
															"古代遺跡",
															"世界樹" };
	/// <summary>
	/// Index 0 belongs to the short start button and index 1 to the long one. Several methods index
	/// 0 and 1 directly, so the array needs at least two entries.
	/// </summary>
	public GameObject[] _nullBtnEffect;     // btnエフェクト適用用オブジェクト
	public UILabel _txtFriendNone;

	/// <summary>
	/// Shows the player's money, wrapped in the red colour tag when it is below the cost it was
	/// last compared with.
	/// </summary>
	public UILabel _totalGold;

	/// <summary>
	/// The short cost comes from the area's gold[0] and the long cost from gold[1]; both show 0G
	/// when area data is missing.
	/// </summary>
	public UILabel _useGoldShort;
	public UILabel _useGoldLong;

	/// <summary>
	/// Filled from explorer_info[0] and explorer_info[1], whose times are in minutes.
	/// </summary>
	public UILabel _timeShort;
	public UILabel _timeLong;

	/// <summary>
	/// Both start buttons are enabled only when the area is not negative, an active card item has a
	/// CharaID above 0, and money covers that button's cost.
	/// </summary>
	public UIButton _startButton;			// 探索開始ボタン(短)
	public UIButton _startLongButton;		// 探索開始ボタン(長)
	public UIButton _areaSelectButton;		// エリアセレクトボタン
	public UIButton _areaIconButton;		// エリアセレクトボタン(拡大アイコン)

	/// <summary>
	/// Written as hours:minutes:seconds, with the hours right-aligned to width 2 and minutes and
	/// seconds zero-padded.
	/// </summary>
	public UILabel  _restTime;				// 探索時間表示ラベル

	public UIButton _btnUseStone;			// 精霊石使用ボタン
	public UIButton _btnCancel;				// キャンセルボタン
	public UIButton _btnResult;		  		// 終了結果ボタン
	/// <summary>
	/// Found by the name "Null_SearchResult" the first time a result scene is built, then kept.
	/// </summary>
	private GameObject _nullResult;
	private GameObject _nullResultWindow;	// 探索結果ウィンドウ

	private enum SearchType: int
	{
		None = 0,
		Start,
		In,
		End,
		MAX,
	};

	private SearchType _searchType;

	// ローカル用パラメータ
	private int _worldID = 1;	// ワールドID
	/// <summary>
	/// Non-null only while the area-select panel is open; the back-key handling in Update closes it
	/// before anything else.
	/// </summary>
	private PanelSelectSearchArea _areaSelect;
	/// <summary>
	/// Created once and reused; resetCardItem hides it and calls its OnDestroy but keeps the
	/// reference.
	/// </summary>
	private SearchDetailCharaItem _cardItem;
	private CardResourceManager _resource;
	/// <summary>
	/// Non-null while a confirm window exists; the back key closes it and BackWindowCallBack clears
	/// the reference.
	/// </summary>
	private SearchCheckWindow _checkWindow;
	private PanelSearchResult _searchResult;
	/// <summary>
	/// Set while a reward window is open; CreateResultGetEffect does nothing while it is set.
	/// </summary>
	private PanelSearchRewardWindow _searchResultWindow;
	/// <summary>
	/// Created on the first successful start and not cleared afterwards, so later starts do not
	/// build it again.
	/// </summary>
	private PanelSearchStartEffect _searchStartEff;
	/// <summary>
	/// Receives every navigation and state message this panel sends.
	/// </summary>
	private GameObject _parent;
	/// <summary>
	/// Looked up by the name "Null_CommonDialog" on first use; dialogs, the check window, the start
	/// overlay and the coin shop are all parented under it.
	/// </summary>
	private GameObject _nullCommonDialog;
	/// <summary>
	/// Holds at most one dialog. Each dialog callback dismisses it and sets this to null so the
	/// next CreateCommonDialog builds a new one.
	/// </summary>
	private PanelCommonDialog _commonDialog;

	/// <summary>
	/// The chosen searcher; its _cardInfo.idx is sent to searchEntry, and it is null after
	/// resetCardItem.
	/// </summary>
	private PartyManager.MemberData _memdata;
	private int _listIdx;  //selected parm
	/// <summary>
	/// Current area; the value 0 is set in Awake, and a negative value turns off the pickup text
	/// and the item list.
	/// </summary>
	private int _areaID;   //selected area
	/// <summary>
	/// Stays false until Update finds the area icon texture; updateAreaIcon clears it so polling
	/// starts again.
	/// </summary>
	private bool _isAreaOK;

	/// <summary>
	/// Update checks these fade flags as an else-if chain in the order start, cancel, stone,
	/// finish, so only the first one that is true runs in a frame.
	/// </summary>
	private bool _isFadeSearchStart;
	private bool _isFadeSearchCancel;
	/// <summary>
	/// Set after a successful searchUseStone; while true, Update will not start the timer-expiry
	/// finish transition.
	/// </summary>
	private bool _isFadeUseStone;
	/// <summary>
	/// Set once when the countdown reaches zero, so the FadeWait transition is started only once.
	/// </summary>
	private bool _isFinishSearch;
	/// <summary>
	/// Set when a stone has been used; while it is true, the finish branch in Update will not call
	/// FinishTransition.
	/// </summary>
	private bool _isUseStone;
	private bool _isBack;

	private PanelCoinShop _panelCoinShop;

	// 購入ダイアログのOKボタンを押してから購入画面が開くまでの間は、他のボタンを無効にする用
	private bool _decided;

	/// <summary>
	/// Starts in the Start state with both start buttons and their effects off; setCardItem or
	/// BackWindowCallBack can enable them later.
	/// </summary>
	private void Awake()
	{
		_areaID = 0;
		_searchType = SearchType.Start;
		_startButton.isEnabled = false;
		_startLongButton.isEnabled = false;

		// Hides every effect object, not just the two that are indexed directly elsewhere.
		for (int count = 0; count < _nullBtnEffect.Length; ++count)
		{
			_nullBtnEffect[count].SetActive(false);
		}

		_nullArrowEffect.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
    void Update()
    {
		// Reacts to back only when input is not blocked and no transition is running (state Max).
		// With nothing open it asks the parent to go back; otherwise it closes area select before
		// the check window. With only a common dialog or reward window open, nothing happens.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)
		{
			if (_checkWindow == null && _commonDialog == null && _areaSelect == null && _searchResultWindow == null)
			{
				_parent.SendMessage("OnClickBack");
			}
			else if(_areaSelect != null)
			{
				_areaSelect.OnTapClose();
			}
			else if(_checkWindow != null)
			{
				_checkWindow.closeWindow(true);
			}
		}

		// Initialize and updateAreaIcon only request the bundle load. GetObject returns null until
		// the texture is ready, so a blank texture is shown meanwhile and _isAreaOK stops the
		// polling once the real one is set.
		if (!_isAreaOK)
		{
			string spriteName = _areaIconNameList[0];
			if(DataManager.search.getCurrentAreaData(_areaID) != null)
			{
				spriteName = DataManager.search.getCurrentAreaData(_areaID).img_id;
			}

			Texture2D texture = AssetBundleManager.Get().GetObject(typeof(Texture2D), spriteName, null) as Texture2D;
			if(texture != null)
			{
				_areaIcon.mainTexture = texture;
				_isAreaOK = true;
			}
			else
			{
				_areaIcon.mainTexture = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
			}
		}

		// A non-null entry means this slot has a search that is either running or finished.
		SearchMaterialList matList = DataManager.search.getSearchList(_listIdx);
		if (matList != null)
		{
			if (_searchIn.activeSelf)
			{
				_nullArrowEffect.SetActive(true);

				// Example: 3725 seconds left gives 3725/3600 = 1 hour, (3725 % 3600)/60 = 2
				// minutes and 3725 % 60 = 5 seconds, displayed as " 1:02:05".
				int rest = matList.end_time - DataManager.getServerTime();
				if( rest > 0 )
				{
					int hour = rest / (60 * 60);
					int min = (rest % (60 * 60)) / 60;
					int sec = rest % 60;
					_restTime.text = string.Format("{0,2}:{1:D2}:{2:D2}", hour, min ,sec);
				}
				else if( _isFadeUseStone == false && _isFinishSearch == false )
				{
					// Runs once when time runs out with no stone in use: it shows zero, starts a
					// FadeWait with an empty callback and leaves the root swap to the
					// _isFinishSearch branch below.
					_isFinishSearch = true;
					int hour = 0;
					int min = 0;
					int sec = 0;
					_restTime.text = string.Format("{0,2}:{1:D2}:{2:D2}", hour, min, sec);

					SequenceManager.StartTransition(TransitionType.FadeWait, ()=>{
					});
				}
			}

			// Pickup text is hidden whenever the slot has a search.
			_nullPickUpInfo.SetActive(false);
		}

		if (_nullFriend_1.activeSelf)
		{
			// setFriendInfo puts a blank placeholder in place and requests the real icon; this
			// swaps it in when it is ready and clears the name so polling stops.
			if (_spriteName_1 != null)
			{
				Texture2D texture1 = null;
				texture1 = AssetBundleManager.Get().GetObject(typeof(Texture2D), _spriteName_1, null) as Texture2D;
				if(texture1 != null)
				{
					_friendIcon_1.enabled = false;
					_friendIcon_1.mainTexture = texture1;
					_friendIcon_1.enabled = true;
					_spriteName_1 = null;
				}
			}
		}
		if (_nullFriend_2.activeSelf)
		{
			if (_spriteName_2 != null)
			{
				Texture2D texture2 = null;
				texture2 = AssetBundleManager.Get().GetObject(typeof(Texture2D), _spriteName_2, null) as Texture2D;
				if (texture2 != null)
				{
					_friendIcon_2.enabled = false;
					_friendIcon_2.mainTexture = texture2;
					_friendIcon_2.enabled = true;
					_spriteName_2 = null;
				}
			}
		}

		// When the screen is covered (WaitTransition), start is swapped for in-progress; on a
		// later frame the first condition holds, so the transition is finished and the flag
		// cleared.
		if (_isFadeSearchStart)
		{
			if (!_searchStart.activeSelf && _searchIn.activeSelf)
			{
				SequenceManager.FinishTransition();
				_isFadeSearchStart = false;
			}
			else if(SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.WaitTransition)
			{
				if (_searchStart.activeSelf)
				{
					_searchStart.SetActive(false);
				}

				if (!_searchIn.activeSelf)
				{
					_searchIn.SetActive(true);
				}
			}
		}
		else if (_isFadeSearchCancel)
		{
			// When the screen is covered, the parent is told to go back, then the transition is
			// finished.
			_nullArrowEffect.SetActive(true);
			if (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.WaitTransition)
			{
				_parent.SendMessage("OnClickBack");
				SequenceManager.FinishTransition();
			}
		}
		else if(_isFadeUseStone)
		{
			_nullArrowEffect.SetActive(true);
			// Same two-step pattern: once covered, in-progress is swapped for finished, and on a
			// later frame the finished root is seen and the transition completed.
			if( !_searchIn.activeSelf && _searchEnd.activeSelf )
			{
				_nullArrowEffect.SetActive(true);
				SequenceManager.FinishTransition();
				_isFadeUseStone = false;
			}
			else if( SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.WaitTransition ) {
				if (_searchIn.activeSelf)
				{
					_searchIn.SetActive(false);
				}

				if (!_searchEnd.activeSelf)
				{
					// Assumes the slot entry still exists. LastSearchEndTime is only overwritten
					// by a larger end time, so the stored value never decreases.
					int endTime = DataManager.search.getSearchList(_listIdx).end_time;
					int lastEndTime = PlayerPrefs.GetInt("LastSearchEndTime");
					if (endTime > lastEndTime)
					{
						PlayerPrefs.SetInt("LastSearchEndTime", endTime);
					}
					_searchEnd.SetActive(true);
				}
			}
		}
		else if (_isFinishSearch)
		{
			//探索終了時・終了後に精霊石使わなかった時ゲート開けるのに使う
			if (!_searchIn.activeSelf && _searchEnd.activeSelf && !_isUseStone )
			{
				_nullArrowEffect.SetActive(true);
				SequenceManager.FinishTransition();
				_isFinishSearch = false;
			}

			if (_searchIn.activeSelf)
			{
				_searchIn.SetActive(false);
			}
			else if (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.WaitTransition)
			{
				if (!_searchEnd.activeSelf)
				{
					int endTime = DataManager.search.getSearchList(_listIdx).end_time;
					int lastEndTime = PlayerPrefs.GetInt("LastSearchEndTime");
					if (endTime > lastEndTime)
					{
						PlayerPrefs.SetInt("LastSearchEndTime", endTime);
					}
					_searchEnd.SetActive(true);
				}
			}
		}
    }


	/// <summary>
	/// Needs DataManager.search and player data to be loaded. The state is chosen by the slot
	/// entry: none gives start, end_time &gt;= server time gives in progress, otherwise finished.
	/// For example, end_time 1000 with server time 1000 counts as in progress, and Update then sees
	/// 0 seconds left and runs the finish path.
	/// </summary>
	public void Initialize(GameObject parent, int listIdx, CardResourceManager resource, int area)
	{
		_parent = parent;
		_resource = resource;
		_areaID = area;
		_listIdx = listIdx;
		_searchType = SearchType.Start;

		string spriteName = _areaIconNameList[0];
		if (DataManager.search.getCurrentAreaData(_areaID) != null)
		{
			spriteName = DataManager.search.getCurrentAreaData(_areaID).img_id;
		}

		// Only queues the icon load; Update assigns the texture once the asset bundle has it.
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", spriteName);

		if (DataManager.search.getSearchList(_listIdx) == null)
		{
			// 何もセットされていなければ表示を開始にして
			_searchStart.SetActive(true);
			_searchIn.SetActive(false);
			_searchEnd.SetActive(false);

			// 表示系も初期化
			_emptyMember.SetActive(true);
			// With an empty slot the player can still choose the area and a character.
			_areaSelectButton.cachedGameObject.SetActive(true);

			_nullPickUpInfo.SetActive(true);

			_nullBtnEffect[0].SetActive(false);
			_nullBtnEffect[1].SetActive(false);
		}
		else if(DataManager.search.getSearchList(_listIdx) != null && DataManager.search.getSearchList(_listIdx).end_time >= DataManager.getServerTime() )
		{
			// 探索中
			_searchStart.SetActive(false);
			_searchIn.SetActive(true);
			_searchEnd.SetActive(false);

			// キャラ情報の生成
			CardInfo inCard = DataManager.user.player.GetCardInfoByIndex(DataManager.search.getSearchList(_listIdx).card_idx);
			PartyManager.MemberData memdata = new PartyManager.MemberData(inCard, PartyManager.CharacterType.None, -1);
			setCardItem(memdata, _resource, false);
			// 上のchar_itemのBoxColliderがtrueになっていると表側に行ってしまうためボタン
			// 無効化できない場合は、BoxColliderを無効化する
			var collider = _cardItem.cachedGameObject.GetComponent<BoxCollider>();
			if (collider != null)
			{
				collider.enabled = false;
			}
	
			_emptyMember.SetActive(false);
			_areaSelectButton.cachedGameObject.SetActive(false);
			_areaIconButton.isEnabled = false;
			// The stone button is enabled only in the in-progress state.
			_btnUseStone.isEnabled = true;

			_nullPickUpInfo.SetActive(false);

		}
		else
		{
			// 探索終了
			_searchStart.SetActive(false);
			_searchIn.SetActive(false);
			_searchEnd.SetActive(true);

			// キャラ情報の生成
			CardInfo inCard = DataManager.user.player.GetCardInfoByIndex(DataManager.search.getSearchList(_listIdx).card_idx);
			PartyManager.MemberData memdata = new PartyManager.MemberData(inCard, PartyManager.CharacterType.None, -1);
			setCardItem(memdata, _resource, false);

			// 上のchar_itemのBoxColliderがtrueになっていると表側に行ってしまうためボタン
			// 無効化できない場合は、BoxColliderを無効化する
			var collider = _cardItem.cachedGameObject.GetComponent<BoxCollider>();
			if (collider != null)
			{
				collider.enabled = false;
			}

			_emptyMember.SetActive(false);
			_areaSelectButton.cachedGameObject.SetActive(false);
			_areaIconButton.isEnabled = false;

			_nullPickUpInfo.SetActive(false);

		}

		gameObject.SetActive(true);

		// 各種情報（エリア・キャラ・素材獲得量）の更新
		int useGold = 0; 
		// After this block useGold holds the long cost (gold[1]), so the red colour of _totalGold
		// compares money against the long cost. Example: costs 500 and 1500 with 1000 money shows
		// red.
		if(DataManager.search.getCurrentAreaData(_areaID) != null)
		{
			_areaName.text = DataManager.search.getCurrentAreaData(_areaID).name;
			useGold = DataManager.search.getCurrentAreaData(_areaID).gold[0].val;
			_useGoldShort.text = useGold.ToString("#,0") + "G";
			useGold = DataManager.search.getCurrentAreaData(_areaID).gold[1].val;
			_useGoldLong.text = useGold.ToString("#,0") + "G";
		}
		else
		{
			// Without area data both costs show 0G and useGold stays 0, so the total is never red.
			_areaName.text = string.Empty;
			_useGoldShort.text = useGold.ToString("#,0") + "G";
			_useGoldLong.text = useGold.ToString("#,0") + "G";
		}

		for (int i = 0; i < DataManager.search.explorer_info.Length; i++)
		{
			// Example: 90 minutes becomes "1時間30分", 60 becomes "1時間", and 0 leaves the label
			// empty; the loop stops at index 2 because no label matches it.
			int hour = DataManager.search.explorer_info[i].time / 60;
			int min = DataManager.search.explorer_info[i].time % 60;

			UILabel unit = null;

			if (i == 0)
			{
				unit = _timeShort;
			}
			else if (i == 1)
			{
				unit = _timeLong;
			}

			if(unit == null)
			{
				break;
			}

			unit.text = string.Empty;
			if (hour > 0)
			{
				unit.text = hour + "時間";
			}
			if (min > 0)
			{
				unit.text = unit.text + min + "分";
			}
		}

		// 現在の所持G
		int nowcoin = DataManager.user.player.money;
		if(nowcoin < useGold)
		{
			_totalGold.text = NGUIFontColorTag.red + nowcoin.ToString("#,0") + "G" + "[-]";
		}
		else
		{
			_totalGold.text = nowcoin.ToString("#,0") + "G";
		}

		_eventEffect.SetActive(false);

		// フレンド情報の更新
		setFriendInfo();

		// 獲得アイテム
		updateGetItemList();

		// pickup情報
		if (_areaID >= 0
			&& DataManager.search.getPickUpAreaInfo(_areaID) != null)
		{
			_txtPickUpInfo.text = DataManager.search.getPickUpAreaInfo(_areaID).text;
		}
		else
		{
			_txtPickUpInfo.text = string.Empty;
		}

		// The intro dialog keeps appearing on each Initialize until its OK button writes 3 to
		// SearchDetailFirstIn, and it is skipped while another common dialog is open.
		int tutorial = PlayerPrefs.GetInt("SearchDetailFirstIn");
		if (tutorial != 3 && _commonDialog == null)
		{
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(ret) =>
				{
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

					// Unity compares destroyed objects equal to null, so this exits if the panel
					// was destroyed before the dialog was answered.
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					_commonDialog.Dismiss();
					_commonDialog = null;
					PlayerPrefs.SetInt("SearchDetailFirstIn", 3);
				},
				PanelCommonDialog.TitleType.CommonBase,
				"探索するキャラクターを選ぼう！", "キャラクターによって、\n見つけやすいアイテムが変わります。\n\nエリア情報も確認し、キャラクターを選択してください。", true, false);

			_commonDialog.SetOKButtonTxt("OK");
		}
	}

	// フレンド情報をセットするやつ
	public void setFriendInfo()
	{
		// 登録しているフレンド情報をセット
		if (DataManager.search.searchFriend != null
			&& DataManager.search.searchFriend.Length > 0)
		{
			// Keeps the friends whose location_list contains _areaID. The outer loop stops
			// entirely at the first friend with a null location_list, so friends after it are not
			// checked.
			FriendInfo[] friends = DataManager.search.searchFriend;
			List<FriendInfo> friendList = new List<FriendInfo>();

			// フレンドリストの確認
			for (int idx = 0; idx < friends.Length; idx++)
			{
				if (friends[idx].location_list == null)
				{
				    break;
				}

				for (int loc = 0; loc < friends[idx].location_list.Length; loc++)
				{
					if (friends[idx].location_list[loc] == _areaID)
					{
						friendList.Add(friends[idx]);
						// Stops after the first match, so a friend that lists the same area twice
						// is added only once.
						break;
					}
				}
			}

			if (friendList.Count == 0)
			{
				_nullFriend_1.SetActive(false);
				_nullFriend_2.SetActive(false);
				_friendUid_1 = 0;
				_friendUid_2 = 0;
				_txtFriendNone.cachedGameObject.SetActive(true);
			}
			else if(friendList.Count == 1)
			{
				// フレンド１
				_nullFriend_1.SetActive(true);
				// Example: card ID 42 gives "cha_2d_icon_00042". The blank icon is shown until
				// Update finds the bundle texture.
				_spriteName_1 = string.Format("cha_2d_icon_{0:D5}", friendList[0].card.ID);
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName_1 );

				Texture2D texture1 = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
				_friendIcon_1.enabled = false;
				_friendIcon_1.mainTexture = texture1;
				_friendIcon_1.enabled = true;

				_friendName_1.text = friendList[0].name;
				_friendRank_1.text = "Rank" + friendList[0].lv;
				// Kept for searchEntry and for useHelper after a successful start.
				_friendUid_1 = friendList[0].uid;

				// フレンド２
				_nullFriend_2.SetActive(false);
				_friendUid_2 = 0;
				_txtFriendNone.cachedGameObject.SetActive(false);
			}
			else
			{
				// フレンド１
				_nullFriend_1.SetActive(true);
				_spriteName_1 = string.Format("cha_2d_icon_{0:D5}", friendList[0].card.ID);
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName_1);

				Texture2D texture1 = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
				_friendIcon_1.enabled = false;
				_friendIcon_1.mainTexture = texture1;
				_friendIcon_1.enabled = true;

				_friendName_1.text = friendList[0].name;
				_friendRank_1.text = "Rank" + friendList[0].lv;
				_friendUid_1 = friendList[0].uid;

				// フレンド２
				_nullFriend_2.SetActive(true);
				_spriteName_2 = string.Format("cha_2d_icon_{0:D5}", friendList[1].card.ID);
				AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName_2);

				_friendIcon_2.enabled = false;
				// The second friend uses the same blank placeholder texture that was loaded for
				// the first.
				_friendIcon_2.mainTexture = texture1;
				_friendIcon_2.enabled = true;

				_friendName_2.text = friendList[1].name;
				_friendRank_2.text = "Rank" + friendList[1].lv;
				_friendUid_2 = friendList[1].uid;
				_txtFriendNone.cachedGameObject.SetActive(false);
			}
		}
		else
		{
			// With no friend data both uids become 0, so no helpers are sent or used.
			_nullFriend_1.SetActive(false);
			_nullFriend_2.SetActive(false);
			_friendUid_1 = 0;
			_friendUid_2 = 0;
			_txtFriendNone.cachedGameObject.SetActive(true);
		}
	}

	// この画面全体を右にフェードアウトインという形で移動される
	public void startTweenAnimation(bool direction)
	{
		// The event effect is hidden while the panel moves; FinishTween turns it back on after a
		// forward play in an event area.
		_tween.Play(direction);
		if (DataManager.search.isEventArea(_areaID) == true)
		{
			_eventEffect.SetActive(false);
		}
	}

	// TweenPositionのコールバック
	private void FinishTween()
	{
		// The effect comes back only when the forward play has finished. The parent gets
		// FinishTweenDetail with the direction in either case.
		if (_tween.direction == AnimationOrTween.Direction.Forward) {
			if( DataManager.search.isEventArea(_areaID) ){
				_eventEffect.SetActive(true);
			}
		}
		else {
		}

		_parent.SendMessage("FinishTweenDetail", _tween.direction);
	}

	// ---- UI ----   //
	// 探索開始
	private void SearchStart(GameObject obj)
	{
		// The text after the last '_' in the button name becomes the check window's search type in
		// CreateSearchCheckWindow.
		string btnName = obj.name;
		_startButton.isEnabled = false;
		_startLongButton.isEnabled = false;
		_nullBtnEffect[0].SetActive(false);
		_nullBtnEffect[1].SetActive(false);
		_nullArrowEffect.SetActive(false);
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		CreateSearchCheckWindow(SearchCheckWindow.WindowType.SearchStart, btnName);

		// Start buttons and parent buttons stay off until BackWindowCallBack or a new card
		// selection turns them on again.
		_parent.SendMessage("SetButtonEnabled", false);
	}
	// サーバーに飛ばす部分の紐付け
	// 完了したらUI側の処理を追加
	private void SearchStartCallBack(int searchTime)
	{
		// Sent as 1 or 0 depending on the card item's pickup state at the moment of sending.
		int isPickUp = 0;
		if (_cardItem.IsPickUp())
		{	//GSに飛ばすのはpickUpが送られた時の状態で良い
			isPickUp = 1;
		}

		DataManager.accessor.searchEntry(
			(result) =>
			{
				SequenceManager.ShowProgressIcon(false);

				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}

				// Whatever the result, the confirm window is closed and _decided is cleared.
				_decided = false;

				if (_checkWindow != null)
				{
					_checkWindow.closeWindow(false);
				}

				if (result == DP_RESULT.OK)
				{
					var collider = _cardItem.cachedGameObject.GetComponent<BoxCollider>();
					if (collider != null)
					{
						collider.enabled = false;
					}

					// Helpers are used up only after the server accepts the entry, and only for
					// positions that hold a friend.
					if (_friendUid_1 > 0)
					{
						DataManager.search.useHelper(_friendUid_1);
					}
					if (_friendUid_2 > 0)
					{
						DataManager.search.useHelper(_friendUid_2);
					}
					// 探索開始オーバーレイ
					CreateStartText();

					// SE再生
					SoundManager.GetSePlayer().PlaySE("SE_TANSAKU_DEPARTURE");

					// Once the search has started, the area can no longer be changed.
					_areaSelectButton.cachedGameObject.SetActive(false);
					_areaIconButton.isEnabled = false;
				}
				else
				{
					// エラー処理
					// データが改竄されているとか、おかしい場合にはタイトルへ戻す
					if (SequenceManager.IsTutorial() == true)
					{
						throw new System.Exception("ReturnToTitle");
					}

					// A result code not listed below leaves the message empty.
					string message = string.Empty;
					if (result == DP_RESULT.ERR_USED_EXPLORER)
					{
						message = "この探索枠で探索しているキャラが存在します。\nもう一度選びなおしてください。";
					}
					else if (result == DP_RESULT.ERR_BORDER_QUEST_NOT_FINISHED)
					{
						message = "この探索エリアはまだ未開放です。\nもう一度選びなおしてください。";
					}
					else if (result == DP_RESULT.ERR_DIFFERENT_PICKUP_STATE)
					{
						message = "エリア情報が更新されました。\nもう一度選びなおしてください。";
					}
					else if (result == DP_RESULT.ERR_EVENT_AREA_NOT_OPEN)
					{
						message = "イベントが開催されていません。\nもう一度選びなおしてください。";
					}

					SequenceManager.SetErrorWindow(
						(callback) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}

							// For these two errors the parent is asked to reset the search list
							// after OK, since the area data has changed.
							if (result == DP_RESULT.ERR_DIFFERENT_PICKUP_STATE || result == DP_RESULT.ERR_EVENT_AREA_NOT_OPEN)
							{
								_parent.SendMessage("ResetSearchList");
							}
						},
						message,
						"OK",
						null);


				}
		}, _listIdx, _areaID, _memdata._cardInfo.idx, searchTime, _friendUid_1, _friendUid_2, isPickUp);

		// The progress icon is shown once the request is sent; each branch of the callback hides
		// it.
		SequenceManager.ShowProgressIcon(true);
	}

	// サーバーにキャンセルを投げる
	private void SearchCancelCallBack()
	{
		// On success an info dialog opens; OK starts a FadeWait whose completion sets
		// _isFadeSearchCancel, and Update then sends OnClickBack once the screen is covered.
		DataManager.accessor.searchCancel(
			(result) =>
			{
				SequenceManager.ShowProgressIcon(false);

				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}

				if (_checkWindow != null)
				{
					_checkWindow.closeWindow(false);
				}

				_decided = false;

				if( result == DP_RESULT.OK )
				{
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(
						(res) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}

							SoundManager.GetSePlayer().PlaySE("SE_FIX");

							if (_commonDialog != null)
							{
								_commonDialog.Dismiss(true);
								_commonDialog = null;
							}

							SequenceManager.StartTransition(TransitionType.FadeWait, () =>{
								_isFadeSearchCancel = true;
							});
						},
						PanelCommonDialog.TitleType.None,
						string.Empty, "探索を中止しました。", true, false);

					_commonDialog.SetOKButtonTxt("OK");
				}
				else
				{
					string message = string.Empty;
					// データが改竄されているとか、おかしい場合にはタイトルへ戻す
					if (SequenceManager.IsTutorial() == true)
					{
						throw new System.Exception("ReturnToTitle");
					}
					// A search that has already finished gets its own message; other failures show
					// the numeric result code.
					if (result == DP_RESULT.ERR_EXPLORER_FINISHD)
					{
						message = "既に探索が終了しているため、\n探索中止を行いませんでした。";
					}
					else
					{
						int errCode = (int)result;
						message = "[D61900]ネットワークエラー[-]\n通信に失敗しました。\nもう一度選びなおしてください。\n(Err:" + errCode + ")";
					}

					SequenceManager.SetErrorWindow(
						(callback) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}
						},
						message,
						"OK",
						null);
				}
			}, _listIdx);

		SequenceManager.ShowProgressIcon(true);
	}

	// ウインドウ類が消された時
	private void BackWindowCallBack()
	{
		// Runs only while the slot is empty. Unlike Initialize, it reads gold without checking the
		// area data for null, so the area must exist.
		if (DataManager.search.getSearchList(_listIdx) == null)
		{
			int useGold = DataManager.search.getCurrentAreaData(_areaID).gold[0].val;
			int nowcoin = DataManager.user.player.money;
			// 必須: ButtonがfalseでAreaとCard:0以上と、所持金が足りているとき
			if (!_startButton.isEnabled
					&& _areaID >= 0
					&& _cardItem != null
					&& _cardItem.cachedGameObject.activeSelf
					&& _cardItem.GetCharaID() > 0
					&& nowcoin >= useGold)
			{
				_startButton.isEnabled = true;
				_nullBtnEffect[0].SetActive(true);
			}

			useGold = DataManager.search.getCurrentAreaData(_areaID).gold[1].val;
			if (!_startLongButton.isEnabled
					&& _areaID >= 0
					&& _cardItem != null
					&& _cardItem.cachedGameObject.activeSelf
					&& _cardItem.GetCharaID() > 0
					&& nowcoin >= useGold)
			{
				_startLongButton.isEnabled = true;
				_nullBtnEffect[1].SetActive(true);
			}

			_nullArrowEffect.SetActive (true);

			_parent.SendMessage("SetButtonEnabled", true);
		}

		// Always clears both fields, so the next SearchStart or Cancel creates a new check window.
		_decided = false;
		_checkWindow = null;
	}
		
	// エリア変更
	private void SelectArea()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		// Opens the area selector only if it is not already open; further taps while it is open
		// only play the sound.
		if (_areaSelect == null)
		{
			GameObject instance = NGUITools.AddChild(_nullAreaSelect, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchAreaSelect") as GameObject);
			_areaSelect = instance.GetComponent<PanelSelectSearchArea>();

			// 探索エリア情報パネルを初期化
			_areaSelect.Init(gameObject, _worldID, _areaID);
		}
	}
	
	/// <summary>
	/// Needs _areaSelect to be set. After destroying it, the event effect, item list, pickup text
	/// and friends are refreshed for whatever area is now current.
	/// </summary>
	private void closeSelectArea()
	{
		_decided = false;
		_areaSelect.Close();
		DestroyObject(_areaSelect.gameObject);
		_areaSelect = null;

		// イベントエリアはエフェクト表示
		if (DataManager.search.isEventArea(_areaID) == true)
		{
			_eventEffect.SetActive(true);
		}
		else
		{
			_eventEffect.SetActive(false);
		}

		// 獲得アイテム
		updateGetItemList();

		if (_areaID >= 0
			&& DataManager.search.getPickUpAreaInfo(_areaID) != null)
		{
			_txtPickUpInfo.text = DataManager.search.getPickUpAreaInfo(_areaID).text;
		}
		else
		{
			_txtPickUpInfo.text = string.Empty;
		}

		setFriendInfo();
	}

	// 探索者のカード情報をセットする
	public void setCardItem(PartyManager.MemberData memdata, CardResourceManager resource, bool isButton)
	{
		// The card item is built once; each call re-initialises it with the slot's current entry,
		// which is null before a search starts.
		_memdata = memdata;

		if (_cardItem == null)
		{
			GameObject instance = NGUITools.AddChild(_nullSearcherItem, Resources.Load("2D/Prefab/MaterialSearch/SearcherItem") as GameObject);
			_cardItem = instance.GetComponent<SearchDetailCharaItem>();

			if(_cardItem.cachedGameObject.activeSelf == false)
			{
				_cardItem.cachedGameObject.SetActive(true);
			}

			_cardItem.Initialize(gameObject, resource, gameObject, memdata, DataManager.search.getSearchList(_listIdx));
		}
		else
		{
			if(_cardItem.cachedGameObject.activeSelf == false)
			{
				_cardItem.cachedGameObject.SetActive(true);
			}

			_cardItem.Initialize(gameObject, resource, gameObject, memdata, DataManager.search.getSearchList(_listIdx));
		}

		// 選択カードのUPUPタグ生成
		_cardItem.SetSearchUpUpTag(true, _areaID);

		// 上のchar_itemのBoxColliderがtrueになっていると表側に行ってしまうためボタン
		// 無効化できない場合は、BoxColliderを無効化する
		var collider = _cardItem.cachedGameObject.GetComponent<BoxCollider>();
		if (collider != null)
		{
			// isButton is false for cards restored from a running or finished search and true for
			// a new choice.
			collider.enabled = isButton;
		}

		// 開始ボタン
		int useGold = 0;
		if(DataManager.search.getCurrentAreaData(_areaID) != null)
		{
			useGold = DataManager.search.getCurrentAreaData(_areaID).gold[0].val;
		}
		int nowcoin = DataManager.user.player.money;
		// 必須: ButtonがfalseでAreaとCard:0以上と、所持金が足りているとき
		if (!_startButton.isEnabled)
		{
			if (_areaID >= 0
					&& _cardItem != null
					&& _cardItem.cachedGameObject.activeSelf
					&& _cardItem.GetCharaID() > 0
					&& nowcoin >= useGold)
			{
				_startButton.isEnabled = true;
				_nullBtnEffect[0].SetActive(true);
			}
			else
			{
				_startButton.isEnabled = false;
				_nullBtnEffect[0].SetActive(false);
			}
		}

		if(DataManager.search.getCurrentAreaData(_areaID) != null)
		{
			useGold = DataManager.search.getCurrentAreaData(_areaID).gold[1].val;
		}
		if (!_startLongButton.isEnabled)
		{
			if (_areaID >= 0
					&& _cardItem != null
					&& _cardItem.cachedGameObject.activeSelf
					&& _cardItem.GetCharaID() > 0
					&& nowcoin >= useGold)
			{
				_startLongButton.isEnabled = true;
				_nullBtnEffect[1].SetActive(true);
			}
			else
			{
				_startLongButton.isEnabled = false;
				_nullBtnEffect[1].SetActive(false);
			}

		}

		// arrow演出も生成
		_nullArrowEffect.SetActive(true);

		// The empty-member placeholder is hidden once any card is set.
		_emptyMember.SetActive(false);
	}

	// 探索者情報をリセットＵＩの表示と内部データの破棄
	public void resetCardItem()
	{
		// The card item is hidden and its OnDestroy is called directly, but the reference is kept
		// so setCardItem can reuse it.
		_emptyMember.SetActive(true);

		if (_cardItem != null)
		{
			_cardItem.cachedGameObject.SetActive(false);
			_cardItem.OnDestroy();
		}

		_startButton.isEnabled = false;
		_startLongButton.isEnabled = false;

		for (int count = 0; count < _nullBtnEffect.Length; ++count)
		{
			_nullBtnEffect[count].SetActive(false);
		}

		// arrow演出も非表示
		_nullArrowEffect.SetActive(false);

		// With _memdata null, updateAreaIcon skips rebuilding the card.
		_memdata = null;
	}

	// イベントエフェクト
	public void setEventEffect(bool flag)
	{
		// Only event areas are affected; in other areas the effect keeps whatever state it has.
		if (DataManager.search.isEventArea(_areaID) ==  true)
		{
			_eventEffect.SetActive(flag);
		}
	}

	// カードリストを表示する
	private void BringInCardList()
	{
		// The card list belongs to the parent; this panel only forwards the request.
		_parent.SendMessage("BringInCardList");
	}

	// エリア変更時の処理
	public void updateAreaIcon(int idx)
	{
		// IDが一緒だと変更を行わない
		if (_areaID != idx)
		{
			// Selecting the same area skips the refresh but still closes the selector below.
			// Clearing _isAreaOK makes Update poll for the new icon.
			_areaID = idx;
			_isAreaOK = false;

			string spriteName = string.Empty;
			if (DataManager.search.getCurrentAreaData(_areaID) != null)
			{
				spriteName = DataManager.search.getCurrentAreaData(_areaID).img_id;
			}
			else
			{
				spriteName = _areaIconNameList[0];
			}

			// UIにIcon反映
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/MaterialSearch", spriteName);

			// UIに名前・消費G反映
			if(DataManager.search.getCurrentAreaData(_areaID) != null)
			{
				_areaName.text = DataManager.search.getCurrentAreaData(_areaID).name;
			}
			else
			{
				_areaName.text = string.Empty;
			}

			//  探索キャラ再生成
			if (_memdata != null)
			{
				// Rebuilds the card with its collider on, so it stays tappable and gets the tag
				// for the new area.
				setCardItem(_memdata, _resource, true);
			}

			int useGold = 0;
			int nowcoin = DataManager.user.player.money;

			if (DataManager.search.getCurrentAreaData(_areaID) != null)
			{
				_areaName.text = DataManager.search.getCurrentAreaData(_areaID).name;
				// An enabled button is disabled when money falls short, and a disabled one is
				// enabled when money is enough. Example: costs 300 and 900 with 500 money enables
				// short, leaves long disabled and shows the total in red.
				useGold = DataManager.search.getCurrentAreaData(_areaID).gold[0].val;
				_useGoldShort.text = useGold.ToString("#,0") + "G";

				if (nowcoin < useGold)
				{
					// _totalGold is written twice; its final colour follows the long-cost
					// comparison.
					_totalGold.text = NGUIFontColorTag.red + nowcoin.ToString("#,0") + "G" + "[-]";
				}
				else
				{
					_totalGold.text = nowcoin.ToString("#,0") + "G";
				}

				// 開始ボタン
				if (!_startButton.isEnabled)
				{
					if (_areaID >= 0
							&& _cardItem != null
							&& _cardItem.cachedGameObject.activeSelf
							&& _cardItem.GetCharaID() > 0
							&& nowcoin >= useGold)
					{
						_startButton.isEnabled = true;
						_nullBtnEffect[0].SetActive(true);
					}
				}
				else
				{
					if (_areaID >= 0
					&& _cardItem != null
					&& _cardItem.cachedGameObject.activeSelf
					&& _cardItem.GetCharaID() > 0
                    &&  nowcoin < useGold)
					{
						_startButton.isEnabled = false;
                        _nullBtnEffect[0].SetActive(false);
					}
				}

				useGold = DataManager.search.getCurrentAreaData(_areaID).gold[1].val;
				_useGoldLong.text = useGold.ToString("#,0") + "G";

				if (nowcoin < useGold)
				{
					_totalGold.text = NGUIFontColorTag.red + nowcoin.ToString("#,0") + "G" + "[-]";
				}
				else
				{
					_totalGold.text = nowcoin.ToString("#,0") + "G";
				}

				if( !_startLongButton.isEnabled )
				{
					if (_areaID >= 0
						&& _cardItem != null
						&& _cardItem.cachedGameObject.activeSelf
						&& _cardItem.GetCharaID() > 0
						&& nowcoin >= useGold)
					{
						_startLongButton.isEnabled = true;
						_nullBtnEffect[1].SetActive(true);
					}
				}
				else
				{
					if (_areaID >= 0
					&& _cardItem != null
					&& _cardItem.cachedGameObject.activeSelf
					&& _cardItem.GetCharaID() > 0
					&& nowcoin < useGold)
					{
						_startLongButton.isEnabled = false;
						_nullBtnEffect[1].SetActive(false);
					}
				}
			}
			else
			{
				// Without area data both costs show 0G and the buttons below compare money against
				// 0.
				_areaName.text = string.Empty;
				_useGoldShort.text = useGold.ToString("#,0") + "G";
				_useGoldLong.text = useGold.ToString("#,0") + "G";
			}
	
			// カード情報がセットされていると文しても使えるようにする
			// 開始ボタン
			if (!_startButton.isEnabled
					&& _areaID >= 0
					&& _cardItem != null
					&& _cardItem.cachedGameObject.activeSelf
					&& _cardItem.GetCharaID() > 0
					&& nowcoin >= useGold)
			{
				// Both checks here use useGold as left above: the long cost when area data exists,
				// otherwise 0.
				_startButton.isEnabled = true;
				_nullBtnEffect[0].SetActive(true);
			}
			// 開始ボタン
			if (!_startLongButton.isEnabled
				&& _areaID >= 0
				&& _cardItem != null
				&& _cardItem.cachedGameObject.activeSelf
				&& _cardItem.GetCharaID() > 0
				&& nowcoin >= useGold)
			{
				_startLongButton.isEnabled = true;
				_nullBtnEffect[1].SetActive(true);
			}

			// 次の探索エリアにセット
			DataManager.search.setCurAreaID(_areaID);

		}
		
		// エリアセレクトを閉じる
		closeSelectArea();
	}

	// 探索時間を一気に終了 
	private void JustEnd()
	{
		// Ignored while another action is pending; each path below clears _decided when its dialog
		// is answered.
		if (_decided)
		{
			return;
		}

		_decided = true;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		if (DataManager.user.player.soulStone > 0)
		{
			// 現在持っている精霊石が１以上なら使っていいか確認のアラートを出す
			useStone();
		}
		else
		{
			string comment = NGUIFontColorTag.red + "精霊石が不足しています！[-]" + "\n\n";

			string okBtn = string.Empty;
			string cancelBtn = string.Empty;
			// In purchase mode the dialog offers buy and cancel; otherwise it shows OK only.
			if (DataManager.gameinfo.settings.purchase)
			{
				comment += "探索時間短縮のために" + "\n" + "精霊石を購入しますか？";
				okBtn = "購入";
				cancelBtn = "やめる";
			}
			else
			{
				okBtn = "OK";
			}

			// The comment always holds the shortage line by this point, so the dialog is always
			// shown.
			if (comment.Length > 0)
			{
				CreateCommonDialog();

				_commonDialog.SetCommonDialog(
					(sel) =>
					{
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null)
						{
							return;
						}

						_commonDialog.Dismiss(true);
						_commonDialog = null;

						// cancelBtn is non-empty only in purchase mode, so in the OK-only version
						// confirming just plays the cancel sound.
						if (sel == true && cancelBtn.Length > 0)
						{
							SoundManager.GetSePlayer().PlaySE("SE_FIX");
							// 購入の場合は、CoinShopへ
							CoinShop();
						}
						else
						{
							SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
						}
						_decided = false;
					},
					PanelCommonDialog.TitleType.None,
					string.Empty, comment, true, cancelBtn != string.Empty);

				_commonDialog.SetOKButtonTxt(okBtn);
				_commonDialog.SetCancelButtonTxt(cancelBtn);
			}
		}
	}

	// 探索キャンセルウインドウ生成
	private void Cancel(GameObject obj)
	{
		// Shares the _decided guard with JustEnd and Result; BackWindowCallBack clears it when the
		// confirm window goes away.
		if(_decided)
		{
			return;
		}

		_decided = true;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// 探索キャンセル時の制御
		CreateSearchCheckWindow(SearchCheckWindow.WindowType.SearchCancel, obj.name);
	}

	// 探索結果を表示
	private void Result()
	{
		// A tap plays the sound; the stone path calls Result(false) so the sound does not play
		// twice.
		Result(true);
	}

	/// <summary>
	/// Clears PanelSearchMaterial._isTapListResult. When presentCnt is at or above the recommend
	/// number the player is warned first; otherwise the result is requested straight away.
	/// </summary>
	private void Result(bool isSE)
	{
		if (_decided)
		{
			return;
		}

		_decided = true;
		PanelSearchMaterial._isTapListResult = false;

		if (isSE)
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
		setEventEffect(false);

		if (DataManager.user.player.presentCnt >= SeqSearchMaterial._PresentBoxRecommendNum)
		{
			// 結果先に表示してもいいが最後にアラートが邪魔になりたくないため、
			// 一旦アイコンだけ消し、アラートを出す。
			// アラート後は、結果読み込み中のアイコンを出して上げれば問題も起きないはず
			SequenceManager.ShowProgressIcon(false);
			checkPresentBoxRecommend();

		}
		else {
			// 結果を表示する
			_isFadeUseStone = false;
			getSearchResult();
		}
	}

	// 共通ダイアログ生成
	private void CreateCommonDialog()
	{
		// Allows one dialog at a time; if one already exists it is reused, and the caller replaces
		// its content.
		DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");

		if (_nullCommonDialog == null)
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		if (_commonDialog == null)
		{
			GameObject instance = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = instance.GetComponent<PanelCommonDialog>();
		}
	}

	// スタート直後の飛んでいくやつ
	private void CreateStartText()
	{
		// The overlay is parented under the common-dialog root and reports back by the method name
		// callbackStartEffect.
		DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");

		if (_nullCommonDialog == null)
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		if (_searchStartEff == null)
		{
			GameObject instance = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/MaterialSearch/Search_StartInfo") as GameObject);
			_searchStartEff = instance.GetComponent<PanelSearchStartEffect>();
			_searchStartEff.Initialize(gameObject, "callbackStartEffect");
		}
	}

	// その後の処理
	private void callbackStartEffect()
	{
		// The parent is asked for ToSearchHome only after the fade has covered the screen.
		SequenceManager.StartTransition(TransitionType.FadeWait, () =>{
			_parent.SendMessage("ToSearchHome");
		});
	}


	// 1確認ウインドウ:探索スタートを押した時のみ表示
	private void CreateSearchCheckWindow(SearchCheckWindow.WindowType window, string buttonName)
	{
		// 参加している探索者が確定してなければ飛ばす
		if (_cardItem == null)
		{
			// Nothing happens without a card item, because the window needs its CharaID.
			return;
		}

		SearchCheckWindow.SearchType search = SearchCheckWindow.SearchType.None ;
		if (window == SearchCheckWindow.WindowType.SearchStart)
		{
			// Example: a button named "Btn_2" gives "2", which becomes SearchType 2. A name with
			// no '_' is parsed whole, and int.Parse throws on text that is not digits.
			string btnidx = buttonName.Substring(buttonName.LastIndexOf('_') + 1);

			if (btnidx != null && btnidx.Length > 0)
			{
				int btnnum = int.Parse(btnidx);
				search = (SearchCheckWindow.SearchType)btnnum;
			}
		}
		else
		{
			// Cancelling always uses the remaining-time type, whatever the button is named.
			search = SearchCheckWindow.SearchType.LeftTIme;
		}

		if (_nullCommonDialog == null)
		{
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		// A new window is built only when none is open; BackWindowCallBack clears the reference
		// when it closes.
		if (_checkWindow == null)
		{
			GameObject instance = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchCheckWindow") as GameObject);
			_checkWindow = instance.GetComponent<SearchCheckWindow>();

			bool isPickUp = false;
			if (_cardItem != null)
			{
				isPickUp = _cardItem.IsPickUp();
			}

			_checkWindow.Initialize(gameObject, _cardItem.GetCharaID(), _areaID, window, search, isPickUp, _listIdx);
		}
	}

	// 探索結果の報酬ウインドウ生成
	private void CreateResultWindow(PanelSearchRewardWindow.WindowType type)
	{
		if (_nullResultWindow == null)
		{
			_nullResultWindow = GameObject.Find("Null_ResultWindow");
		}

		GameObject instance = NGUITools.AddChild(_nullResultWindow, Resources.Load("2D/Prefab/MaterialSearch/Panel_SearchReward") as GameObject);
		_searchResultWindow = instance.GetComponent<PanelSearchRewardWindow>();
		// After a window closes, valid _helpData opens the Friend reward window next; otherwise
		// the result scene is destroyed and the panel fades to search home.
		_searchResultWindow.InitWindow(type, (sel)=>{
			_searchResultWindow.Dismiss(true);
			DestroyObject(_searchResultWindow.gameObject);
			_searchResultWindow = null;

			if (DataManager.search._helpData != null)
			{
				if (DataManager.search._helpData.isValid() == true)
				{
					CreateResultWindow(PanelSearchRewardWindow.WindowType.Friend);
				}
				else
				{
					if (_searchResult != null)
					{
						_searchResult.Dismiss(true);
						_searchResult.DestroyWindow();
						_searchResult = null;
					}
					SequenceManager.StartTransition(TransitionType.FadeWait, () => {
						_parent.SendMessage("ToSearchHome");
					});
				}
			}
			else
			{
				if (_searchResult != null)
				{
					_searchResult.Dismiss(true);
					_searchResult.DestroyWindow();
					_searchResult = null;
				}
				SequenceManager.StartTransition(TransitionType.FadeWait, () =>
				{
					_parent.SendMessage("ToSearchHome");
				});
			}
		});
	}

	// 探索結果生成
	private void CreateResultGetEffect(CardInfo card)
	{
		// While a reward window is open, repeated calls are ignored.
		if (_searchResultWindow != null)
		{
			return;
		}

		// No rewards sends the "nothing found" dialog straight away, and the result scene is not
		// built.
		if (DataManager.search.explorer_reward == null || DataManager.search.explorer_reward.Length <= 0 )
		{
			ResultSceneFinish();
			return;
		}

		if (_nullResult == null)
		{
			_nullResult = GameObject.Find("Null_SearchResult");
		}

		// At the covered point of the fade, the parent hides its window and the result scene is
		// built, given _parent and the name ResultSceneFinish.
		SequenceManager.StartTransition(TransitionType.FadeWait, () =>{

			_parent.SendMessage("setWindowActive", false);

			GameObject instance = NGUITools.AddChild(_nullResult, Resources.Load("2D/Prefab/MaterialSearch/Search_Result") as GameObject);
			_searchResult = instance.GetComponent<PanelSearchResult>();
			_searchResult.Initialize(_parent, "ResultSceneFinish", card, DataManager.search.getResultType());
		});
	}
	
	// 結果希望用の結果を作る・・・入手が何もない場合は別のウインドウを用意
	private void ResultSceneFinish()
	{
		string itemName = string.Empty;

		// With rewards the Normal reward window opens; with none, a "nothing found" dialog leads
		// to a Fade and SearchMaterialListReset on the parent.
		if (DataManager.search.explorer_reward != null && DataManager.search.explorer_reward.Length > 0)
		{
			itemName = string.Empty;
			for (int i = 0; i < DataManager.search.explorer_reward.Length; i++)
			{
				string iconName = string.Empty;
				string name = string.Empty;

				ItemTreasureBox.GetIconName(DataManager.search.explorer_reward[i].item_type, DataManager.search.explorer_reward[i].item_id, DataManager.search.explorer_reward[i].item_val, out iconName, out name);

				itemName += name + "×" + DataManager.search.explorer_reward[i].item_val;

				if (i < DataManager.search.explorer_reward.Length - 1)
				{
					itemName += "\n";
				}
			}

			CreateResultWindow(PanelSearchRewardWindow.WindowType.Normal);
		}
		else
		{
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(res) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
					{
						return;
					}

					if (_commonDialog != null)
					{
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					}

					SequenceManager.StartTransition(TransitionType.Fade, () =>{
						_parent.SendMessage("SearchMaterialListReset");
					});
				},
				PanelCommonDialog.TitleType.None,
				string.Empty, "何も発見することができませんでした。", true, false);

			_commonDialog.SetOKButtonTxt("OK");
		}
	}

	// 精霊石が足りない時にダウンタイムの代わりに購入画面の呼び出し
	private void CoinShop()
	{
		// The shop is built once under the common-dialog root and reused; closing it calls
		// OnCoinShopClose by name.
		if (_panelCoinShop == null)
		{
			GameObject instance = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Shop/Null_CoinShop") as GameObject);
			_panelCoinShop = instance.GetComponent<PanelCoinShop>();
		}

		_panelCoinShop.setCloseCallback(gameObject, "OnCoinShopClose");
		_panelCoinShop.BringIn();
	}

	// 精霊石購入から戻ってくる、所持精霊石で減らす
	private void OnCoinShopClose()
	{
		// If the player now has at least one stone, the stone confirmation opens straight away;
		// otherwise the screen simply returns.
		int chk = DataManager.user.player.soulStone;

		_decided = false;
		_panelCoinShop.Dismiss();

		if (chk > 0)
		{
			useStone();
		}
	}

	// 精霊石を使用する
	private void useStone()
	{
		CreateCommonDialog();

		string btnName = NGUIFontColorTag.green + "精霊石[-]" + "を１個使うと\n残り時間を一気にゼロにしてくれるよ！";

		// 表示データが取れれば、表示データから減らす方向にする
		SearchMaterialList matList = DataManager.search.getSearchList(_listIdx);
		// The remaining time is added only while the in-progress root is shown and time is left,
		// using the same h:mm:ss format as Update.
		if (matList != null)
		{
			if (_searchIn.activeSelf)
			{
				int rest = matList.end_time - DataManager.getServerTime();

				if (rest > 0)
				{
					int hour = rest / (60 * 60);
					int min = (rest % (60 * 60)) / 60;
					int sec = rest % 60;
					btnName += ("\n\n残り" + string.Format("{0,2}:{1:D2}:{2:D2}", hour, min, sec));
				}
			}
		}

		btnName += ("\n（現在の所持数" + DataManager.user.player.soulStone +"個）");

		_commonDialog.SetCommonDialog(
			(res) =>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}

				if (_commonDialog != null)
				{
					_commonDialog.Dismiss(true);
					_commonDialog = null;
				}
				// Clearing _decided before the server call stops Result(false) from being blocked
				// by its own guard.
				_decided = false;

				if (res == true)
				{

					SoundManager.GetSePlayer().PlaySE("SE_FIX");

					if (DataManager.search.isEventArea(_areaID) == true)
					{
						_eventEffect.SetActive(true);
					}
					// サーバーに飛ばして減算
					DataManager.accessor.searchUseStone(
						(result) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null)
							{
								return;
							}

							if (result == DP_RESULT.OK)
							{
								// 成功時はフェード処理に飛ばしてパネルを切り替え
								_isFadeUseStone = true;
								_isUseStone = true;
								Result(false);
								_decided = false;
							}
							else
							{
								SequenceManager.ShowProgressIcon(false);

								string message = string.Empty;

								// エラー処理
								if (result == DP_RESULT.ERR_PURCHASE_LACK)
								{
									// Stone shortage and an already finished search get their own
									// messages; other failures show the numeric code.
									message = "精霊石が不足しています。\nもう一度選びなおしてください。";
								}
								else if (result == DP_RESULT.ERR_EXPLORER_FINISHD)
								{
									message = "探索は完了しているため、\n精霊石を使用できません。";
								}
								else
								{
									// データが改竄されているとか、おかしい場合にはタイトルへ戻す
									if (SequenceManager.IsTutorial() == true)
									{
										throw new System.Exception("ReturnToTitle");
									}
									int errCode = (int)result;
									message = "[D61900]ネットワークエラー[-]\n通信に失敗しました。\nもう一度選びなおしてください。\n(Err:" + errCode + ")";
								}


								SequenceManager.SetErrorWindow(
									(callback) =>
									{
										DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
										if (this == null)
										{
											return;
										}
									},
									message,
									"OK",
									null);
							}
						},_listIdx);

					SequenceManager.ShowProgressIcon(true);

				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
			},
			PanelCommonDialog.TitleType.None,
			string.Empty, btnName, true, true);

		_commonDialog.SetOKButtonTxt("使う");
		_commonDialog.SetCancelButtonTxt("やめる");
	}

	// 獲得素材について入手率の高い順に分けて取得する
	private void updateGetItemList()
	{
		// Labels are cleared first, and each one is activated by the first item it receives, with
		// later items appended on new lines. Example name lengths 4, 10 and 12 go to Large, Middle
		// and Small.
		_txtItemLarge.text = string.Empty;
		_txtItemMiddle.text = string.Empty;
		_txtItemSmall.text = string.Empty;

		if (_areaID >= 0)
		{
			SearchAreaData areaData = DataManager.search.getCurrentAreaData(_areaID);
			if (areaData != null
				&& areaData.get_item != null
				&& areaData.get_item.Length > 0)
			{
				for (int itemidx = 0; itemidx < areaData.get_item.Length; ++itemidx)
				{
					string itemName = string.Empty;
					string iconName = string.Empty;

					ItemTreasureBox.GetIconName(areaData.get_item[itemidx].type, areaData.get_item[itemidx].id, areaData.get_item[itemidx].val, out iconName, out itemName);

					// 名称の文字数で表示段を振り分ける
					if (itemName.Length < 9)
					{
						if (!_txtItemLarge.cachedGameObject.activeSelf)
						{
							_txtItemLarge.cachedGameObject.SetActive(true);
							_txtItemLarge.text = itemName;
						}
						else
						{
							_txtItemLarge.text += "\n" + itemName;
						}
					}
					// 一旦強引に分類を行うと多くのレアアイテムなどの場合にバランスが悪くなる可能性があるため
					// 小段は一行ずつで分類を行う
					else if (itemName.Length < 11)
					{
						if (!_txtItemMiddle.cachedGameObject.activeSelf)
						{
							_txtItemMiddle.cachedGameObject.SetActive(true);
							_txtItemMiddle.text = itemName;
						}
						else
						{
							_txtItemMiddle.text += "\n" + itemName;
						}
					}
					else
					{
						if (!_txtItemSmall.cachedGameObject.activeSelf)
						{
							_txtItemSmall.cachedGameObject.SetActive(true);
							_txtItemSmall.text = itemName;
						}
						else
						{
							_txtItemSmall.text += "\n" + itemName;
						}
					}
				}
			}
			else
			{
				// With no item data, or a negative area, all three labels are hidden.
				_txtItemSmall.cachedGameObject.SetActive(false);
				_txtItemMiddle.cachedGameObject.SetActive(false);
				_txtItemLarge.cachedGameObject.SetActive(false);
			}
		}
		else
		{
			_txtItemSmall.cachedGameObject.SetActive(false);
			_txtItemMiddle.cachedGameObject.SetActive(false);
			_txtItemLarge.cachedGameObject.SetActive(false);
		}

		_table.Reposition();
	}

	// 結果表示
	private void getSearchResult()
	{
		// The parent handles the result request for this slot index; the event effect is turned
		// off as the panel is left.
		_parent.SendMessage("OnClickResult",_listIdx);

		setEventEffect(false);
	}

	// プレゼントボックスチェック
	private void checkPresentBoxRecommend()
	{
		// Yes goes on to the result with the progress icon shown; No clears the stone flags and
		// _decided so the player can try again.
		CreateCommonDialog();

		string comment = NGUIFontColorTag.red + "プレゼントボックスが一杯です！[-]\n";
		comment += "\n";
		comment += "探索の報酬を受け取ると\n";
		comment += "古いアイテムが失われる可能性があります。\n";
		comment += "\n";
		comment += "プレゼントボックスを整理せずに\n";
		comment += "探索の報酬を受け取りますか？";

		_commonDialog.SetCommonDialog(
			(sel) =>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
				{
					return;
				}
				
				_commonDialog.Dismiss(true);
				_commonDialog = null;

				if( sel == true )
				{
					// 結果先に表示してもいいが最後にアラートが邪魔になりたくないため、
					// 一旦アイコンだけ消し、アラートを出す。
					// アラート後は、結果読み込み中のアイコンを出して上げれば問題も起きないはず
					_isFadeUseStone = false;
					SequenceManager.ShowProgressIcon(true);
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					getSearchResult();
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_isFadeUseStone = false;
					_isUseStone = false;
					_decided = false;
				}
			},
			PanelCommonDialog.TitleType.None,
				 string.Empty, comment, true, true);

		_commonDialog.SetOKButtonTxt("はい");
		_commonDialog.SetCancelButtonTxt("いいえ");
	}

	// _decidedのリセット
	public void ResetDecide()
	{
		// Lets other code unblock this panel's buttons after work it started elsewhere.
		_decided = false;
	}

}
