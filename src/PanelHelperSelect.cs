/*
 * Drives the screen where the player picks a helper (a friend, or a fixed SP guest) before a
 * battle, then hands off to a party-check panel. A small state machine in _state gates every click
 * handler. Update polls it: QueryList starts the friend-list request, which chains to the
 * helper-list request, and success sets _reqCreateList so the next frame loads icons and builds
 * the list. Choosing a helper sets the static _isHelperSelected and opens PanelPartyCheck.
 * Deciding writes the choice into DataManager.battle; cancelling tears the panel down and calls
 * Initialize again. Selected quest, raid, conquest and Uzu data are stored once in Initialize and
 * reused when the panel is rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelHelperSelect : MonoBehaviour
{
	/// <summary>
	/// Click handlers check this state before acting, so a tap during a fade, a request or a dialog
	/// is ignored. FadeWait covers the transition into the character view, and CheckError covers
	/// the time an error window is open.
	/// </summary>
	public enum eHelperSelectState
	{
		Disable = 0,
		QueryList,
		CheckError,
		UpdateFriendList,
		UpdateHelperList,
		SelectHelper,
		ShowSPGuestInfo,
		CheckParty,
		CheckChara,
		Decide,
		Exit,
		FadeWait,
	}

	/// <summary>
	/// The values are used as indices into _sortTxt, so the order of members must match that array;
	/// Max is the wrap point used by OnClickDisp.
	/// </summary>
	public enum eSortType
	{
		Time = 0,	//	最終ログイン順
		Level,		//	レベル順
		Job,		//	ジョブ順
		Hp,			//	HP順
		Attack,		//	攻撃力順
		Max,		//	ソート対象数
	}

	public enum eInfoType
	{
		Level = 0,	//	レベル
		Hp,			//	HP
		Attack,		//	攻撃力
		Max,		//	ステータス表示タイプ数
	}

	/// <summary>
	/// Reset to Disable by TweenEventReceiver only from SelectHelper or Exit, so a panel hidden
	/// while in CheckParty keeps that state.
	/// </summary>
	private eHelperSelectState _state                 = eHelperSelectState.Disable;
	private eSortType          _sortType              = eSortType.Time;
	/// <summary>
	/// Static, so it outlives this component: when true, Initialize skips the list and opens the
	/// party check directly. It is cleared on decide and on cancel.
	/// </summary>
	public static bool         _isHelperSelected      = false;
	/// <summary>
	/// Static flag: switches LoadAllCharaIcons to conquest party forms, enables the first-visit
	/// tips in InitPartySelect and selects the decide sound; cleared when a party is decided.
	/// </summary>
	public static bool         _isConquest			  = false;

	public GameObject		_rootObject;
	public UIDraggablePanel	_listPanel;
	public UIGrid			_helperListRoot;
	public UITweener		_tweener;

	public UIButton			_btnExit;
	public GameObject		_btnSort;
	public UILabel			_txtSortType;

	public UIButton			_btnReload;
	public UIButton			_btnShowAllFriend;

	public GameObject		_fixedHelperInfo;
	public GameObject		_helpersInfo;

	public UILabel _infoTxt;

	private readonly string  _helperInfo                   = "フレンドを選択すると必殺技・アビリティが使用できます。";
	private readonly string  _spGuestInfo                  = "ＳＰゲストは必殺技・アビリティが使用できます。";
	private static readonly string[] _sortTxt              = { "最終プレイ順", "レベル順", "職業順", "HP順", "攻撃力順" };
	/// <summary>
	/// Maps a job type value to its rank for CompareJob; a lower rank sorts first, so job type 4
	/// (rank 1) comes before job type 1 (rank 2). The job type value must stay within 0..4.
	/// </summary>
	private static readonly int[] _jobSort                 = { 0, 2, 3, 4, 1 };

	private PanelSPGuestCutIn    _panelSpGuestInfo = null;
	private GameObject           _parent           = null;
	private MapTextureManager    _texManager       = null;
	private List<HelperInfoItem> _helperItems      = null;
	private GameObject           _charaInfoObj     = null;
	private PanelPartyCheck      _panelParty       = null;
	/// <summary>
	/// Set by the network callbacks or Initialize and consumed once by Update, so list building
	/// always runs on a frame after the request finishes.
	/// </summary>
	private bool                 _reqCreateList    = false;
	/// <summary>
	/// True when the selected quest carries SP guests; it replaces friend helpers throughout list
	/// building, icon loading and sorting.
	/// </summary>
	private bool                 _existFixedHelper = false;
	private QuestDigest          _selectedQuest    = null;
	private BossParam            _selectedRaid    = null;
	private ConquestParam        _selectedConquest    = null;
	private UzuSelectedInfo		_selectedUzu	  = null;

	private GameObject _nullCommonDialog           = null;
	/// <summary>
	/// At most one common dialog exists at a time; CreateCommonDialog reuses it, and each dialog
	/// callback sets it back to null.
	/// </summary>
	private PanelCommonDialog    _commonDialog     = null;

	//	マップの3Dルート
	private GameObject        _root3D;

	//	上下リストのオーバーフロー位置
	private float _listBorderY = 0.0f;

//	---------------------------------------------------------------

	private void Awake()
	{
		_texManager       = null;
		_helperItems      = new List<HelperInfoItem>();
		_state            = eHelperSelectState.Disable;
		_reqCreateList    = false;
		_existFixedHelper = false;
		_charaInfoObj     = null;

		_rootObject.SetActive( false );

		// The border scales with the map root: a map scale.y of 1.5 gives 400 × 1.5 = 600. Without
		// the map object, every item gets a limit of 0.
		GameObject map = GameObject.Find("MapBase_Root");
		if (map != null)
		{
			_listBorderY = 400.0f * map.transform.localScale.y;
		}
		else
		{
			_listBorderY = 0.0f;
		}

		// Each drag end re-runs SetAnimation on every item, as CreateHelperList does after a
		// rebuild.
		_listPanel.onDragFinished = OnDragFinished;
	}

	private void Update()
	{
		//	ヘルパー一覧の問い合わせ
		if ( _state == eHelperSelectState.QueryList ) {
			// QueryFriendList switches the state to UpdateFriendList at once, so this fires only
			// once per QueryList request rather than every frame.
			QueryFriendList();
		}

		//	ヘルパー一覧の表示
		if ( _reqCreateList ) {
			// Icons are requested before the items are built, so the items can take their textures
			// from _texManager.
			LoadAllCharaIcons();
			CreateHelperList();
			_reqCreateList = false;
		}

		//　Use a hardware back key

		if (SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false) {

			//　It clicks on the top helper list
			if ( _state == eHelperSelectState.SelectHelper ) 
			{
				// Back is ignored while the exit button is disabled, as in a tutorial or after a
				// selection, and while an SP guest cut-in is open.
				if ( _rootObject.activeSelf && _btnExit.isEnabled && _panelSpGuestInfo == null)
				{
					OnClickHelperSelectExit();
				}
			
	//　It clicks on the party confirmation display 
			}else if(_state == eHelperSelectState.CheckParty ) 
			{
				if( _panelParty != null && _panelParty.IsExitBtnActive() ){

					OnClickPartyCancel();
				}
			
			//　It clicks on the display list of charactor and content
			}else if( _state == eHelperSelectState.CheckChara )
			{
				if ( _charaInfoObj != null )
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					OnClickExit();
				}
			}
		}

		//	SPゲスト戦の説明
		if ( _state == eHelperSelectState.ShowSPGuestInfo ) {
		}

		// The _commonDialog null check keeps a new dialog from being stacked on one already
		// showing; the progress is cleared before the notice is shown.
		if ( DataManager.record.isRecordCancel() == true && _commonDialog == null ) { //録画端末キル
			DataManager.record.ClearProgress();
			CreateCommonDialog();
			Vector3 pos = _commonDialog.transform.localPosition;
			// Moves the dialog 60 units nearer on z so it draws above the other panels.
			pos.z += -60;
			_commonDialog.transform.localPosition = pos;
			_commonDialog.SetCommonDialog(
				delegate(bool result) { 
				//result: true="はい", false="いいえ"
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// A destroyed Unity object compares equal to null, so this stops the callback from
				// touching the panel if it was destroyed while the dialog was open.
				if (this == null)
					return;
				_commonDialog.Dismiss(true);
				_commonDialog = null;

			}, PanelCommonDialog.TitleType.None, string.Empty, "アプリケーションが一時中断されたため、\n録画機能がキャンセルされました。", true, false);
			_commonDialog.SetOKButtonTxt( "OK" );
		}
	}

//	---------------------------------------------------------------

	public void Initialize( GameObject parent, QuestDigest selectedQuest, GameObject root3D )
	{
		// A quest in the area that matches the current cover entry counts as a Cover battle; every
		// other quest counts as Normal.
		if (DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.area_id == SeqMap._currentAreaID) {
			DataManager.clientData.battleType =  ClientData.BattleType.Cover;
		} else {
			DataManager.clientData.battleType =  ClientData.BattleType.Normal;
		}
		Initialize( parent, selectedQuest, null, null, null, root3D );
	}

	public void Initialize( GameObject parent, BossParam selectedRaid , GameObject root3D)
	{
		DataManager.clientData.battleType = ClientData.BattleType.Raid;
		Initialize( parent, null, selectedRaid, null, null,root3D ) ;
	}

	public void Initialize( GameObject parent, ConquestParam selectedConquest , GameObject root3D)
	{
		DataManager.clientData.battleType = ClientData.BattleType.Conquest;
		Initialize( parent, null, null, selectedConquest, null,root3D ) ;
	}

	public void Initialize( GameObject parent, UzuSelectedInfo selectedUzu , GameObject root3D)
	{
		DataManager.clientData.battleType = ClientData.BattleType.Uzu;
		Initialize( parent, null, null, null ,selectedUzu ,root3D ) ;
	}

	/// <summary>
	/// Every other Initialize overload ends here, and cancelling the party check calls it again
	/// with the stored selections; it is the only place these selections are set. Old list items
	/// are destroyed first, so a rebuild starts from an empty list.
	/// </summary>
	public void Initialize( GameObject parent, QuestDigest selectedQuest, BossParam selectedRaid , ConquestParam selectedConquest, UzuSelectedInfo selectedUzu, GameObject root3D)
	{
		DestroyItems();

		_parent		   = parent;
		_root3D		   = root3D;
		_selectedQuest = selectedQuest;
		_selectedRaid  = selectedRaid;
		_selectedConquest = selectedConquest;
		_selectedUzu  = selectedUzu;

		// A missing key returns 0, which is eSortType.Time; the value is saved only when a friend
		// helper is decided.
		int sortType = PlayerPrefs.GetInt( "HelperSortType" );
		_sortType = (eSortType)sortType;

		_existFixedHelper = false;
		FixedHelperData sp_guest = null;
		if (_selectedQuest != null) {
			_existFixedHelper = _selectedQuest.isExistFixedHelper;
		}

		if ( _existFixedHelper ) {
			//	SPゲスト
			if ( _selectedQuest.helpers != null && _selectedQuest.getHelpersNum() > 1 ) {
				_helpersInfo.SetActive( true );
				_fixedHelperInfo.SetActive( false );
				if (DataManager.quest.curFixHelper != null) {
					sp_guest = DataManager.quest.curFixHelper;
				}
			} else {
				_fixedHelperInfo.SetActive( true );
				_helpersInfo.SetActive( false );
				if (_selectedQuest.helpers != null) {
					//SPナビゲーターとして選んだＳＰゲストを一時的に
					if (DataManager.quest.curFixHelper != null) {
						sp_guest = DataManager.quest.curFixHelper;
					}
				} else {
					sp_guest = _selectedQuest.getFixedHelperData();	//単体ＳＰのとき
				}
			}

			_infoTxt.text = _spGuestInfo;

			// SP guest lists cannot be sorted, reloaded or widened to all friends.
			// CreateHelperList checks _btnSort.activeSelf to choose between sorting and a plain
			// reposition.
			_btnSort.SetActive( false );
			_btnReload.cachedGameObject.SetActive(false);
			_btnShowAllFriend.cachedGameObject.SetActive(false);
		} else {
			_helpersInfo.SetActive( false );
			_fixedHelperInfo.SetActive( false );
			_infoTxt.text = _helperInfo;
			
			_btnSort.SetActive( true );
		}

		if ( _texManager == null ) {
			GameObject go = GameObject.Find( "MapTextureManager" );
			_texManager = go.GetComponent<MapTextureManager>();
		}

		//　Because the helper is already selected, and display the deck confirmation
		if ( _isHelperSelected ) {

			// Returning to this panel with a helper already chosen: the list tween plays backwards
			// and the party check opens at once, still with the SP guest if there is one.
			_tweener.Play( false );
			LoadAllCharaIcons();
			InitPartySelect( sp_guest );

			//　State to be selected helper
		} else {

			int current_time = DataManager.getServerTime();

			if (!_existFixedHelper) {
				// The cached helper and friend lists are reused only while both are non-null and
				// not expired; for example a helperValidTime earlier than the server time forces a
				// new request.
				if ( DataManager.battle.helper == null || DataManager.battle.helperValidTime < current_time ||
					DataManager.user.friendList == null || DataManager.user.FriendListExpire < current_time ) {
					//　Acquires the helper
					_state = eHelperSelectState.QueryList;	//プレイヤーの情報を見ないと、ヘルパーを呼んでこれない
				}
				else {
					//　Because there is helper that has been transferred to it already, draw the helper list
					_state = eHelperSelectState.SelectHelper;
					_reqCreateList = true;
				}
			}
			else {
				// SP guests come from the quest itself, so no request is needed.
				_state = eHelperSelectState.SelectHelper;
				_reqCreateList = true;
			}
		}
	}

	//	リストのドラッグが終了した
	public void OnDragFinished()
	{
		//	リストアイテムを見直す
		for ( int i = 0; i < _helperItems.Count; i++ ) {
			HelperInfoItem item = _helperItems[i];
			item.SetAnimation();
		}
	}

	//	ロード失敗時エラー文字列生成
	private string networkErrorString(DP_RESULT result)
	{
		// The code is appended as a plain integer. The tutorial text leaves out the back hint,
		// matching the error window, which gets no back button in the tutorial.
		string message = "[D61900]サーバとの通信に失敗しました[-]\n\n"
			+ "電波状況を確認し、改善されない場合は\n"
				+ "サーバが混み合っている可能性があります。\n";

		if ( SequenceManager.IsTutorial() )
		{
			message += "時間をあけて再度お試しください。";
		} else {
			message += "時間をあけて再度お試しいただくか\n『戻る』でクエストを選び直してください。";
		}

		message += "\n(Err:" + (int)result + ")";

		return message;
	}

	public void QueryFriendList()
	{
		SequenceManager.ShowProgressIcon( true );
		// Leaving QueryList at once keeps Update from sending the request again while it is in
		// flight.
		_state = eHelperSelectState.UpdateFriendList;
		DataManager.accessor.getFriendList(
			delegate( DP_RESULT result ) {
			SequenceManager.ShowProgressIcon( false );
			
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if ( this == null ) return;
			
			// NOT_MODIFIED counts as success, so the cached friend list is still used.
			if ( result != DP_RESULT.OK && result != DP_RESULT.ERR_API_NOT_MODIFIED )
			{
				//エラーダイアログを表示後、
				_state = eHelperSelectState.CheckError;
				SequenceManager.SetErrorWindow( delegate (bool res)
				{
					// Retry sets QueryList so the next Update restarts the whole chain from the
					// friend list; back sets Exit and dismisses the panel.
					_state = res ? eHelperSelectState.QueryList : eHelperSelectState.Exit;	//実行またはマップ終了
					if( _state == eHelperSelectState.Exit )
					{
						Dismiss();	//マップ終了
						return;
					}
				} , networkErrorString(result), "リトライ", ( SequenceManager.IsTutorial() ) ? null : "戻る");
			}
			else
			{
				// The helper list is requested only after the friend list succeeded, because
				// CreateHelperList checks each helper against DataManager.user's friends.
				QueryHelperList();
			}
		}, false);
	}

	public void QueryHelperList()
	{
		SequenceManager.ShowProgressIcon( true );
		_state = eHelperSelectState.UpdateHelperList;
		DataManager.accessor.getHelperList(
			delegate( DP_RESULT result ) {
			SequenceManager.ShowProgressIcon( false );
			
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if ( this == null ) return;
			
			// An empty or missing helper array is handled as an error, even when the call itself
			// succeeded.
			if (( result == DP_RESULT.OK || result == DP_RESULT.ERR_API_NOT_MODIFIED )
				&& DataManager.battle.helper != null && DataManager.battle.helper.Length > 0)
			{
				_reqCreateList = true;
				_state         = eHelperSelectState.SelectHelper;
			}
			else
			{
				//　Processing to select one of the following
				_state = eHelperSelectState.CheckError;
				SequenceManager.SetErrorWindow( delegate ( bool res )
				{
					_state = res ? eHelperSelectState.QueryList : eHelperSelectState.Exit;
                	if( _state == eHelperSelectState.Exit )
					{
						Dismiss();	//マップ終了
						return;
					}
				} , networkErrorString(result), "リトライ", ( SequenceManager.IsTutorial() ) ? null : "戻る");
			}
		});
	}

	/// <summary>
	/// Builds one list of distinct card IDs, with helper or SP guest textures first and then every
	/// card placed in any party form, and passes it to the texture manager in one call.
	/// </summary>
	private void LoadAllCharaIcons()
	{
		if ( _texManager == null ) {
			GameObject go = GameObject.Find( "MapTextureManager" );
			_texManager = go.GetComponent<MapTextureManager>();
		}

		List<int> rsc_list = new List<int>();

		//　Give you the priority to the helper texture
		if ( _existFixedHelper )
		{
			//	SPゲスト
			if( _selectedQuest.helpers != null ) {
				for ( int i = 0; i < _selectedQuest.getHelpersNum(); i++ ) {
					rsc_list.Add( _selectedQuest.getHelpersData(i).cid );
				}
			} else if( _selectedQuest.fixed_help != null ) {
				rsc_list.Add( _selectedQuest.getFixedHelperData().cid );
			}
		}
		else
		{
			//　Give you the priority to the helper texture
			if (DataManager.battle.helper != null)
			{
				foreach (FriendInfo fi in DataManager.battle.helper)
				{
					int texID = fi.card.ID;
					if (!rsc_list.Contains(texID)) {
						rsc_list.Add(texID);
					}
					// A supporter ID of 0 or less means no supporter, so it is not added.
					if (fi.sup_cid > 0 && !rsc_list.Contains(fi.sup_cid)) {
						rsc_list.Add(fi.sup_cid);
					}
				}
			}
		}

		int form_length = 0;
		// Conquest reads its own party forms, but card details still come from the player's card
		// list in both cases.
		if( _isConquest )
		{
			form_length = DataManager.conquest.forms.Length;
		}
		else
		{
			form_length = DataManager.user.player.forms.Length;
		}
		PartyForm form = null;
		CardInfo info = null;
		for (int i = 0; i < form_length; i++)
		{

			if( _isConquest )
			{
				form = DataManager.conquest.GetPartyForm(i);
			}
			else
			{
				form = DataManager.user.player.GetPartyForm(i);
			}
			for (int j = 0; j < form.mainForm.Length; j++)
			{
				// A negative slot index marks an empty slot and is skipped, as is an index with no
				// card info.
				if (form.mainForm[j] < 0)
					continue;
				info = DataManager.user.player.GetCardInfoByIndex(form.mainForm[j]);
				if (info == null)
					continue;

				int texID = info.ID;
				if (!rsc_list.Contains(texID)) {
					rsc_list.Add(texID);
				}
			}
			for (int j = 0; j < form.subForm.Length; j++)
			{
				if (form.subForm[j] < 0)
					continue;
				info = DataManager.user.player.GetCardInfoByIndex(form.subForm[j]);
				if (info == null)
					continue;

				int texID = info.ID;
				if (!rsc_list.Contains(texID)) {
					rsc_list.Add(texID);
				}
			}
		}
		
		_texManager.CreateIconTextures( rsc_list, null );
	}

	/// <summary>
	/// Reuses existing items by index and creates the rest from the prefab. Each item is filled
	/// from a friend helper or an SP guest, and items past the count are destroyed. The list is
	/// then sorted, or only repositioned when sorting is hidden.
	/// </summary>
	private void CreateHelperList()
	{
		HelperInfoItem item   = null;
		eInfoType      info   = eInfoType.Level;

		// Every sort type except Attack and Hp shows level on the items.
		if ( _sortType == eSortType.Attack ) {
			info = eInfoType.Attack;
		} else if ( _sortType == eSortType.Hp ) {
			info = eInfoType.Hp;
		}

		_txtSortType.text = _sortTxt[(int)_sortType];

		GameObject newChild = null;
		// One item by default, which covers a quest with a single fixed helper.
		int      cnt = 1;

		//　If it exist one of the previous, how many create itemss to match this number
		if( _existFixedHelper == false )
		{
			//　under that does not fit the number of helper, may also display no helper person and FB is off the friend
			cnt = DataManager.battle.helper.Length;
		}
		else if( _selectedQuest.helpers != null && _selectedQuest.helpers.Length > 0 ) {
			cnt = _selectedQuest.getHelpersNum();
		}

		GameObject parent = _helperListRoot.gameObject;
		GameObject res = null;
		int item_cnt = _helperItems.Count;

		for( int i = 0; i < cnt; ++i )
		{
			if( _existFixedHelper == false )
			{
				FriendInfo helper = DataManager.battle.helper[i];
				// A helper marked as a friend who is no longer in the user's friend list is
				// skipped, so fewer items than helpers can be built.
				if( helper.isFriend && !DataManager.user.isFriend( helper.uid ) )
				{
					continue;  //　People are not friends, was one false because FB was on -> drawing number does not fit
				}
			}

			if( i >= item_cnt )
			{
				if( res == null )
				{
					res = Resources.Load("2D/Prefab/Map/HelperInfoItem" ) as GameObject;
				}

				newChild = NGUITools.AddChild( parent, res );
				// Only multi-guest lists are named here; friend lists are named in SortHelperList.
				if( _selectedQuest != null && _selectedQuest.helpers != null && _selectedQuest.helpers.Length > 0 ) {
					newChild.name = string.Format("HelperInfoItem {0:D2}", i);
				}
				item     = newChild.GetComponent<HelperInfoItem>();
				_helperItems.Add( item );
			} else {
				item = _helperItems[i];
			}

			//　Set the SP guests
			if( _existFixedHelper ) {
				if( _selectedQuest.helpers != null && _selectedQuest.helpers.Length > 0 ) {
					item.InitHelperItem( _texManager, gameObject, _selectedQuest.getHelpersData(i) );
				} else {
					item.InitHelperItem( _texManager, gameObject, _selectedQuest.getFixedHelperData() );
				}
			} else {
				item.InitHelperItem( _texManager, gameObject, DataManager.battle.helper[i], false);
				item.SetHelperStatus( info );
			}

			//	上下リスト対応
			if ( i == 0 || i == (cnt-1)) {
				item.SetListLimitPos(0.0f);
			} else {
				item.SetListLimitPos(_listBorderY);
			}
		}

		// Walks down from the old end so RemoveAt does not shift indices still to be visited; for
		// example with 6 old items and cnt 4, items 5 and then 4 are removed.
		for( int i = item_cnt - 1; i >= cnt; i-- ){
			_helperItems[i].cachedGameObject.SetActive( false );
			NGUITools.Destroy( _helperItems[i].cachedGameObject );
			_helperItems.RemoveAt( i );
		}

		_listPanel.DisableSpring();

		if (_existFixedHelper) {
			_listPanel.enabled = true;
		} else {
			_listPanel.enabled = true;
		}

		if ( _btnSort.activeSelf ) {
			SortHelperList();
		} else {
			_helperListRoot.repositionNow = true;
			_listPanel.ResetPosition();
		}

		//チュートリアル時は、helperを消されると困る
		if( SequenceManager.IsTutorial() )
		{
			this._btnExit.isEnabled = false;
			this._btnExit.UpdateColor( false, true );
		}
		else
		{
			this._btnExit.isEnabled = true;
		}

		//	リストアイテムを見直す
		for ( int i = 0; i < this._helperItems.Count; i++ ) {
			HelperInfoItem item_for_sort = this._helperItems[i];
			item_for_sort.SetAnimation();
		}
	}

	/// <summary>
	/// Called at the start of Initialize so a rebuild never reuses stale items.
	/// </summary>
	public void DestroyItems()
	{
		for ( int i = 0; i < _helperItems.Count; i++ ) {
			HelperInfoItem item = _helperItems[i];
			item.DestroyItem();
		}
		_helperItems.Clear();
	}

	public eHelperSelectState GetState()
	{
		return _state;
	}

	/// <summary>
	/// Used to return the party panel to input after an interruption, and also puts the state back
	/// to CheckParty so decide and cancel work again.
	/// </summary>
	public void resetButtons() {
		_panelParty.resetButtons();
		_state = eHelperSelectState.CheckParty;
	}
	public void setCostWarning( bool flag ) {
		_panelParty.SetCostWarning( flag );
	}

//	---------------------------------------------------------------

	public void BringIn()
	{
		//チュートリアル時は、helperを消されると困る
		if( SequenceManager.IsTutorial() )
		{
			this._btnExit.isEnabled = false;
			this._btnExit.UpdateColor( false, true );
		}
		else
		{
			this._btnExit.isEnabled = true;
		}

		_rootObject.SetActive( true );
		_tweener.Play( true );
	}

	/// <summary>
	/// The exit button is disabled first to block a second tap. The tween plays backwards, and
	/// TweenEventReceiver hides the root when it ends.
	/// </summary>
	public void Dismiss()
	{
		_btnExit.isEnabled = false;		//	二重タップ防止
		_tweener.Play( false );

		if (_panelParty != null) {
			_panelParty.Dismiss();
			_panelParty = null;
		}
		if ( _panelSpGuestInfo != null ) {
			UnityEngine.Object.DestroyObject( _panelSpGuestInfo.gameObject );
			_panelSpGuestInfo = null;
		}
	}

	public void DismissPartyCheck() {

		if ( _panelParty == null ) {
			return;
		}

		_panelParty.Dismiss();
		_panelParty = null;
	}

	/// <summary>
	/// Helpers with their ability enabled are kept ahead of those without, and each group is sorted
	/// by the current comparator. With 3 enabled and 2 not, the enabled ones become items 00–02 and
	/// the others 03–04.
	/// </summary>
	private void SortHelperList() {
		List<HelperInfoItem>list_active   = new List<HelperInfoItem>();
		List<HelperInfoItem>list_inactive = new List<HelperInfoItem>();

		for ( int i = 0; i < _helperItems.Count; i++ ) {
			if ( _helperItems[i].GetHelperInfo().IsEnableAbility() ) {
				list_active.Add( _helperItems[i] );
			} else {
				list_inactive.Add( _helperItems[i] );
			}
		}

		switch ( _sortType ) {
			case eSortType.Time:
				list_active.Sort( CompareLoginTime );
				list_inactive.Sort( CompareLoginTime );
				break;
			case eSortType.Level:
				list_active.Sort( CompareLv );
				list_inactive.Sort( CompareLv );
				break;
			case eSortType.Job:
				list_active.Sort( CompareJob );
				list_inactive.Sort( CompareJob );
				break;
			case eSortType.Hp:
				list_active.Sort( CompareHP );
				list_inactive.Sort( CompareHP );
				break;
			case eSortType.Attack:
				list_active.Sort( CompareAtk );
				list_inactive.Sort( CompareAtk );
				break;
		}

		int num = 0;
		for ( int i = 0; i < list_active.Count; i++ ) {
			list_active[i].cachedGameObject.name = string.Format("HelperInfoItem {0:D2}", num);
			num++;
		}

		for ( int i = 0; i < list_inactive.Count; i++ ) {
			list_inactive[i].cachedGameObject.name = string.Format("HelperInfoItem {0:D2}", num);
			num++;
		}

		// The limits are reassigned by position in _helperItems, not by the new sorted order.
		ResetListItems();

		_helperListRoot.Reposition();
		_listPanel.ResetPosition();
	}

	//	リストの見直し
	private void ResetListItems()
	{
		for ( int i = 0; i < _helperItems.Count; i++ ) {
			if ( i == 0 || i == (_helperItems.Count-1) ) {
				_helperItems[i].SetListLimitPos(0.0f);
			} else {
				_helperItems[i].SetListLimitPos(_listBorderY);
			}
		}
	}

	/// <summary>
	/// Runs at the end of the panel tween. Only the reverse direction acts: it hides the root and,
	/// from SelectHelper or Exit, drops to Disable.
	/// </summary>
	private void TweenEventReceiver()
	{
		if( _tweener.direction != AnimationOrTween.Direction.Forward )
		{
			_rootObject.SetActive( false );
			//　It has been to select hop helper if it is not the case helper has been selected
			if ( _state == eHelperSelectState.SelectHelper || _state == eHelperSelectState.Exit ) {
				_state = eHelperSelectState.Disable;
			}
		}
	}

	/// <summary>
	/// 専用のパーティ選択パネルを生成、初期化
	/// </summary>
	/// <param name="sp_guest"> SPゲストのデータ</param>
	private void InitPartySelect( FixedHelperData sp_guest = null )
	{
		// Creates the party-check panel under this object, passes it all selections and the SP
		// guest, and moves to CheckParty so the decide and cancel handlers accept input.
		GameObject res = Resources.Load( "2D/Prefab/Map/Panel_PartyCheck" ) as GameObject;
		GameObject newChild = NGUITools.AddChild( gameObject, res );

		_panelParty = newChild.GetComponent<PanelPartyCheck>();
		_panelParty.Initialize( _texManager, gameObject, _selectedQuest, _selectedRaid, _selectedConquest, _selectedUzu, sp_guest );
		_panelParty.BringIn();

		if ( _isConquest ) {
			int firstFlag = PlayerPrefs.GetInt( "ConquestPartyCheckFirstIn" );
			// The tips dialog is shown until the stored flag holds 3, which is written after the
			// first showing.
			if ( firstFlag != 3 ) {
				CreateCommonDialog();
				_commonDialog.SetCommonDialog(
					delegate(bool result) { 
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null)
						return;
					if (result) {
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					}
					if (_commonDialog != null) {
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					}
				}, PanelCommonDialog.TitleType.CommonBase, "Tips：討伐戦パーティ", "討伐戦では、専用のパーティで敵拠点に出撃します。\n「討伐隊編成」メニューからパーティを編成してください。\n" +
						NGUIFontColorTag.red + "※複数の敵拠点に同じキャラを出撃させることはできません。\n　うまくパーティを分けて編成しましょう！[-]", true, false);
				_commonDialog.SetOKButtonTxt( "OK" );
				PlayerPrefs.SetInt( "ConquestPartyCheckFirstIn", 3 );
			}
		}

		_state = eHelperSelectState.CheckParty;
	}

	//　It was selected helpers from the list
	private void OnClickHelper( FriendInfo helper )
	{
		// Accepted only while the list is live, so a second tap after selecting does nothing.
		if ( _state != eHelperSelectState.SelectHelper ) {
			return;
		}

		// Stored before the party check opens; OnClickPartyDecide reads it to pick the helper to
		// use.
		DataManager.battle.selectedHelper = helper;
		_isHelperSelected                 = true;

		_btnExit.isEnabled = false;
		_tweener.Play( false );

		InitPartySelect();
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
	}

	//　SPパーティを選択した
	private void OnClickSpGuest( FixedHelperData helper )
	{
		if ( _state != eHelperSelectState.SelectHelper ) {
			return;
		}

		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

		// A guest with enable_act first shows the cut-in, which is given this object and the name
		// "GoSPNext"; otherwise the code goes straight to GoSPNext.
		if ( helper.enable_act ) {
			//　Display the SP hop party introduction
			if ( _panelSpGuestInfo == null ) {
				GameObject res = Resources.Load( "2D/Prefab/Map/Null_SPGuestCutIn" ) as GameObject;
				GameObject newChild = NGUITools.AddChild( gameObject, res );
				_panelSpGuestInfo = newChild.GetComponent<PanelSPGuestCutIn>();
			}
			_panelSpGuestInfo.Initialize( helper, gameObject, "GoSPNext" );
		} else {
			GoSPNext(helper);
		}

		// All item buttons are disabled so no other guest can be picked while the cut-in or the
		// transition runs.
		for ( int i = 0; i < _helperItems.Count; i++ ) {
			_helperItems[i].SetEnabledButtons(false);
		}
	}

	//　Transition to helper selection and confirmation
	private void GoSPNext( FixedHelperData data )
	{
		if ( _state != eHelperSelectState.SelectHelper ) {
			return;
		}
		// A null selectedHelper marks the SP guest path, so deciding calls useHelper(-1) and does
		// not save the sort order.
		DataManager.battle.selectedHelper = null;
		_isHelperSelected                 = true;

		// The cut-in reference is only dropped here, not destroyed.
		_panelSpGuestInfo  = null;
		_btnExit.isEnabled = false;
		_tweener.Play( false );

		InitPartySelect( data );
	}

	//　It clicked on the main part of the table (card)
	private void OnClickIcon( CardInfo info )
	{
		ShowCharaInfo( info, null );
	}

	//　It clicked on the main part of the helper table
	private void OnClickIcon( FriendInfo info )
	{
		CardInfo charaInfo = null;
		//	サポーター情報を作って表示
		if ( info.IsEnableAbility() && info.sup_cid > 0 && info.sup_lv >= PartyManager._supporterReqLv ) {
			charaInfo     = new CardInfo( info.sup_cid, CardType.Chara );
			charaInfo.lv  = info.sup_lv;
		}

		ShowCharaInfo( info.card, charaInfo );
	}

	//	強化素材の強化対象選択
	public void SelectItemTarget( StrengthItem item )
	{
		this._panelParty.SelectItemTarget( item );
	}

	//　Display the character details
	private void ShowCharaInfo( CardInfo chara, CardInfo supporter )
	{
		// The state moves to FadeWait until the fade callback builds the view and sets CheckChara,
		// so back and list taps are ignored during the fade.
		if ( _state != eHelperSelectState.SelectHelper ) {
			return;
		}

		SequenceManager.StartTransition( TransitionType.Fade, delegate() {
			SequenceManager.FinishTransition();
			_rootObject.SetActive( false );

			Camera main = GameObject.Find( "Camera" ).GetComponent<Camera>();

			GameObject res = Resources.Load( "2D/Prefab/Party/UI_Root_CharaInfo" ) as GameObject;
			_charaInfoObj  = NGUITools.AddChild( gameObject, res );

			CharaInfo charaInfo = (CharaInfo)_charaInfoObj.GetComponentInChildren<CharaInfo>();
			charaInfo.Initialize( main, gameObject, CharaInfo.SideMenuType.Helper, _root3D );
			charaInfo.Show( chara, CharaInfo.SideMenuType.Helper, supporter );
			
			//　Move this menu to SPGuest the selected confirmation page
			if( this._existFixedHelper )
			{
				// With SP guests, the character view is switched to its fixed-helper mode.
				charaInfo.SetFixedHelperInfo();
			}

			_state = eHelperSelectState.CheckChara;
		} );

		_state = eHelperSelectState.FadeWait;
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
	}
	
	//　Destroy the character display window
	private void DestroyCharaInfo()
	{
		// The CharaInfo component is told to destroy itself before its root object is deactivated
		// and destroyed.
		if ( _charaInfoObj != null ) {
			CharaInfo info = _charaInfoObj.GetComponentInChildren<CharaInfo>();
			if ( info != null )
			{
				info.Destroy();
			}

			_charaInfoObj.SetActive( false );
			GameObject.Destroy( _charaInfoObj );
			_charaInfoObj = null;
		}
	}

	//	决定
	private void OnClickPartyDecide( int selectedPartyIdx )
	{
		if ( _state != eHelperSelectState.CheckParty ) {
			return;
		}

		// Conquest with fullAttack equal to 1 plays a different decide sound.
		if ( _isConquest && DataManager.conquest.fullAttack == 1 ) {
			SoundManager.GetSePlayer().PlaySE( "SE_FIX_SPECIAL" );
		}	else {
			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
		}
		
		// Decide is set before the battle data is written, so later clicks in CheckParty are
		// rejected.
		_state         = eHelperSelectState.Decide;
		DataManager.battle.partyIdx = selectedPartyIdx;
		DataManager.battle.isRecord = this._panelParty.isRecord();
        DataManager.battle.isRecExceptDrama = this._panelParty.isRecExceptStory();
        DataManager.battle.isRecCommentary = this._panelParty.isRecWithCommentary();
		
		// The sort choice is saved only for a friend helper, so the next Initialize restores it.
		if ( DataManager.battle.selectedHelper != null ) {
			DataManager.battle.useHelper( DataManager.battle.selectedHelper.uid );
			//並び順
			PlayerPrefs.SetInt( "HelperSortType", (int)_sortType );
		} else {
			DataManager.battle.useHelper( -1 );
		}
		// Both static flags are cleared so the next time the panel opens it starts from helper
		// selection.
		_isHelperSelected = false;
		_isConquest = false;
	}

	private void OnClickPartyCancel()
	{
		if ( _state != eHelperSelectState.CheckParty ) {
			return;
		}
		// While recording, cancelling needs confirmation: yes stops the recording and rebuilds the
		// list, no only re-enables the party buttons.
		if ( DataManager.record.isStarted == true ){
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				delegate(bool result) { 
				//result: true="はい", false="いいえ"
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null)
					return;
				_commonDialog.Dismiss(true);
				_commonDialog = null;	
				if (result) {
					DataManager.record.ClearProgress();
					if (DataManager.record.getRecWrapper().isRecording())
						DataManager.record.getRecWrapper().StopRecoding();
					_panelParty.Dismiss();
					_panelParty = null;
					DataManager.battle.selectedHelper = null;
					_isHelperSelected = false;
					_rootObject.SetActive( true );
					// With _isHelperSelected now false, Initialize goes to helper selection,
					// either querying again or reusing the cached lists.
					Initialize( _parent, _selectedQuest, _selectedRaid, _selectedConquest, _selectedUzu, _root3D ); 
					BringIn();
				} else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_panelParty.resetButtons();
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, "録画を終了しますか？\n※動画は投稿できません。", true, true);
			_commonDialog.SetOKButtonTxt( "はい" );
			_commonDialog.SetCancelButtonTxt( "いいえ" );
			return;
		} else {
		    _panelParty.Dismiss();
		    _panelParty = null;
		    DataManager.battle.selectedHelper = null;
		    _isHelperSelected = false;
		    _rootObject.SetActive( true );
		    Initialize( _parent, _selectedQuest, _selectedRaid, _selectedConquest, _selectedUzu, _root3D ); 
		    BringIn();
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
	}

	//　Switched the display
	private void OnClickDisp()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );

		// Cycles through the sort types and wraps: from Attack (4), 4 + 1 reaches Max (5), so it
		// goes back to Time.
		_sortType = ( (int)_sortType + 1 < (int)eSortType.Max ) ? _sortType + 1 : (eSortType)(0);

		eInfoType info = eInfoType.Level;
		if( _sortType == eSortType.Attack ) {
			info = eInfoType.Attack;
		} else if( _sortType == eSortType.Hp ) {
			info = eInfoType.Hp;
		}
		_txtSortType.text = _sortTxt[(int)_sortType];

		for( int i = 0; i < _helperItems.Count; ++i )
		{
			HelperInfoItem item = _helperItems[i];
			item.SetHelperStatus( info );
		}

		SortHelperList();
	}

	//　Item use in the strength processing
	private void OnClickUseItem()
	{
		if ( _state != eHelperSelectState.CheckParty ) {
			return;
		}

		// Item selection is handled by the parent, which is reached by message name; it needs a
		// SelectStrengthItem method.
		_parent.SendMessage( "SelectStrengthItem" );
	}

	//　The way to return than the helper selection
	private void OnClickHelperSelectExit()
	{
		// Leaving the list clears the battle type and the Uzu selection. The state becomes Exit,
		// which TweenEventReceiver turns into Disable when the tween ends.
		if ( _state != eHelperSelectState.SelectHelper ) {
			return;
		}
		//　Destroyed that does not matter helper resource that does not matter
		_btnExit.isEnabled = false;

		DestroyCharaInfo();	//　These cards are drawn if you have been released
		DataManager.clientData.battleType = ClientData.BattleType.None;

		DataManager.Uzu.ClearSelectedUzuInfo();

		Dismiss();
		_state = eHelperSelectState.Exit;

		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
	}

	//　Returned to the helper selection
	private void OnClickExit()
	{
		// Valid only from the character view; it brings back the list root and its state.
		if ( _state != eHelperSelectState.CheckChara ) {
			return;
		}

		DestroyCharaInfo();
		_rootObject.SetActive( true );

		_state = eHelperSelectState.SelectHelper;
	}

	//　Comparator for the transfer date/time of the helper
	private static int CompareLoginTime( HelperInfoItem a, HelperInfoItem b )
	{
		FriendInfo a_fi = a.GetHelperInfo();
		FriendInfo b_fi = b.GetHelperInfo();

		// Newer login first: lasttime 200 against 100 gives 100, negated to -100, so a sorts
		// before b. Every other comparator falls back to this on a tie.
		int ret = a_fi.lasttime - b_fi.lasttime;

		return -1 * ret;
	}

	//	HelperInfoItem比較関数：レベル順
	private static int CompareLv( HelperInfoItem a, HelperInfoItem b )
	{
		CardInfo c_a = a.GetHelperInfo().card;
		CardInfo c_b = b.GetHelperInfo().card;

		//	比較
		if ( c_a.lv == c_b.lv ) {
			return CompareLoginTime( a, b );
		}
		else {
			// Higher level first: levels 30 and 50 give -20, negated to 20, so b sorts first.
			return -1 * (c_a.lv-c_b.lv);
		}
	}

	//	HelperInfoItem比較関数：職業順
	private static int CompareJob( HelperInfoItem a, HelperInfoItem b )
	{
		charaParameter c_a = DataManager.chara.get( a.GetHelperInfo().card.ID );
		charaParameter c_b = DataManager.chara.get( b.GetHelperInfo().card.ID );

		int jType_a = (int)c_a.jobtype;
		int jType_b = (int)c_b.jobtype;

		//	比較
		if ( jType_a == jType_b ) {
			return CompareLoginTime( a, b );
		}
		else {
			// Compares the ranks from _jobSort, not the raw job types.
			return _jobSort[jType_a] - _jobSort[jType_b];
		}
	}

	private static int CompareHP( HelperInfoItem a, HelperInfoItem b )
	{
		int hpA = a.GetHelperHpVal();
		int hpB = b.GetHelperHpVal();

		//	比較
		if ( hpA == hpB ) {
			return CompareLoginTime( a, b );
		}
		else {
			// Higher HP first; the values come from HelperInfoItem, the same values shown when the
			// Hp view is selected.
			return -1 * (hpA-hpB);
		}
	}

	private static int CompareAtk( HelperInfoItem a, HelperInfoItem b )
	{
		int atkA = a.GetHelperAtkVal();
		int atkB = b.GetHelperAtkVal();

		//　Comparative
		if ( atkA == atkB ) {
			return CompareLoginTime( a, b );
		}
		else {
			return -1 * (atkA-atkB);
		}
	}

	/// <summary>
	/// Finds the dialog container once and creates a dialog only when none is open; callers then
	/// fill it with SetCommonDialog.
	/// </summary>
	private void CreateCommonDialog()
	{
		if ( _nullCommonDialog == null ) {
			_nullCommonDialog = GameObject.Find("Null_CommonDialog");
		}

		//	共通ダイアログを作る
		if ( _commonDialog == null ) {
			GameObject resource = Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject;
			GameObject child   = NGUITools.AddChild( _nullCommonDialog, resource );
			_commonDialog      = child.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// Does the same decide steps as OnClickPartyDecide, but only when the dialog returns OK, and
	/// the dialog is then closed; the stored flag is written as soon as the dialog is shown.
	/// </summary>
	private void ShowConquestFirstBattle( int selectedPartyIdx ) {
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(
			delegate(bool result) { 
			//result: true="OK", false=none
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null)
				return;
			if (result) {
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_state = eHelperSelectState.Decide;
				DataManager.battle.partyIdx = selectedPartyIdx;
				if (DataManager.battle.selectedHelper != null) {
					DataManager.battle.useHelper(DataManager.battle.selectedHelper.uid);
					//並び順
					PlayerPrefs.SetInt("HelperSortType",(int)_sortType);
				} else {
					DataManager.battle.useHelper(-1);
				}
				_isHelperSelected = false;
				_isConquest = false;
			}
			if (_commonDialog != null) {
				_commonDialog.Dismiss(true);
				_commonDialog = null;
			}
		}, PanelCommonDialog.TitleType.CommonBase, "討伐戦のバトル", "討伐戦のバトルは制限時間があります。\n制限時間内にどんどんWAVEを進めましょう！", true, false);
		_commonDialog.SetOKButtonTxt( "OK" );
		PlayerPrefs.SetInt( "ConquestBattleFirstStart", 2 );
	}
};
