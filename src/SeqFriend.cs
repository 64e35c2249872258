/*
 * Drives the friend scene: it holds six page panels and a matching row of tab buttons, opens one
 * page at start, and switches pages on tab clicks. SelectTab is the one place that dismisses the
 * current panel, brings in the new one and updates the tab, sort and help buttons. Update then
 * polls the friend and request counts and sort-button visibility, handles the Android back key,
 * and re-enables the chat and sort buttons once the new panel reports it is open. Sort orders for
 * the friend and request lists are cycled here, passed to those panels and kept in PlayerPrefs
 * between visits. Before leaving for the Map sequence, it sends the lock changes collected by the
 * manage panel.
 */
using UnityEngine;

public class SeqFriend : MonoBehaviour
{
	[SerializeField]
	public PanelFriendManage _panelManage;

	[SerializeField]
	public PanelFriendNotice _panelNotice;

	[SerializeField]
	public PanelFriendSearch _panelSearch;

	[SerializeField]
	public PanelTeacherRegist _panelTeacherRegist;

	[SerializeField]
	public PanelSearchTeacher _panelSearchTeacher;

	[SerializeField]
	public PanelTeacherInfo _panelTeacherInfo;

	[SerializeField]
	public UIButton[] _tabButton;

	[SerializeField]
	public UILabel	_tabTxtManage;

	[SerializeField]
	public GameObject _friendReqCounter;

	[SerializeField]
	public GameObject _chatButton;
	[SerializeField]
	public GameObject _sortButton;

	[SerializeField]
	public UILabel _sortBtnTxt;

	[SerializeField]
	public UILabel _friendReqNum;

	[SerializeField]
	public GameObject[] _nullTeacherRegist;

	[SerializeField]
	public UILabel _labelStudentNum;

	// 師匠システムの説明ボタン
	[SerializeField]
	public GameObject _helpButton;

	[SerializeField]
	public GameObject _root3D;

	/// <summary>
	/// Values 0–5 also index _tabButton, so the enum order must match the tab order; Default means
	/// no page and is the starting _currentPage.
	/// </summary>
	public enum PageType
	{
		Manage,
		Notice,
		Search,
		TeacherRegist,
		SearchTeacher,
		TeacherInfo,
		Default,
	}
	private PageType _currentPage;


	/// <summary>
	/// Static, so a page can be requested through SetStartPage before this scene loads; Start uses
	/// it and then resets it to Default.
	/// </summary>
	private static PageType _reqStartPage = PageType.Default;


	private int _friendMax;
	private int _friendNum;
	private int _reqNum;
	private bool _backFlag;
	private bool _isInfoOpen;

	/// <summary>
	/// Max (6) is the count used for cycling and matches _sortTxt's length; each _sortTxt entry
	/// labels the SortType at the same index.
	/// </summary>
	public enum SortType
	{
		Time,
		Level,
		Job,
		Hp,
		Attack,
		Movie,
		Max
	}
	private readonly string[] _sortTxt = new string[]
	{
		"最終プレイ順",
		"レベル順",
		"職業順",
		"HP順",
		"攻撃力順",
		"動画投稿順",
	};

	private SortType _sortTypeFriends;
	private SortType _sortTypeRequest;

	void Awake()
	{
		// Default makes the first SelectTab dismiss every panel before it brings one in.
		_currentPage = PageType.Default;
		_chatButton.SetActive(true);

		// Stores the server time of this visit in PlayerPrefs under FriendListLastInTime.
		PlayerPrefs.SetInt("FriendListLastInTime", DataManager.getServerTime());

		// ボタンの更新フラグ
		_reqNum = -1;
		// _reqNum starts at -1 so Update refreshes the request badge on its first frame unless the
		// count is itself -1; _backFlag stops the scene from being left twice.
		_backFlag = false;
	}

    //----------------------------------------------------------
    // ■ 起動ページの設定
    //----------------------------------------------------------
    public static void SetStartPage(PageType type)
    {
        _reqStartPage = type;
    }

    //----------------------------------------------------------
    // ■ 初期化（Start）
    //----------------------------------------------------------
	void Start()
	{
        SoundManager.GetBgmPlayer().Play("BGM_MENU");


		_panelManage.Initialize(_root3D);
		_panelNotice.Initialize(_root3D);
		_panelSearch.Initialize(_root3D);
		_panelTeacherRegist.SetRoot3D(_root3D);
		_panelSearchTeacher.SetRoot3D(_root3D);
		_panelTeacherInfo.SetRoot3D(_root3D);

		int tmp = PlayerPrefs.GetInt("FriendsSortType");
		// A stored sort type outside the label table falls back to Time, e.g. a stored 6 becomes
		// 0.
		_sortTypeFriends = (SortType)((tmp < _sortTxt.Length) ? tmp : 0);

		int tmp2 = PlayerPrefs.GetInt("FriendReqSortType");
		_sortTypeRequest = (SortType)((tmp2 < _sortTxt.Length) ? tmp2 : 0);


		// 師匠JOB非表示
		_tabButton[3].cachedGameObject.SetActive(false);
		// Teacher tabs 3–5 start hidden; below, at most one is shown, for the first condition that
		// holds: teacher candidate, existing teacher or student candidate.
		_tabButton[4].cachedGameObject.SetActive(false);
		_tabButton[5].cachedGameObject.SetActive(false);

		// 師弟関係表示
		if( DataManager.teacher != null && DataManager.teacher.data != null )
		{
            if (DataManager.teacher.data.IsTeacherCandidate())
            {
                // 師匠用の最初のページ
                _tabButton[3].cachedGameObject.SetActive(true);

				// 登録受付UIを反映
				if (DataManager.user != null && DataManager.user.player != null)
				{
					UpdateRegist(DataManager.user.player.accept_disciple);
				}

				//　師匠用のUIオーナーをセットする
				_panelTeacherRegist.SetOwner(gameObject);

                if (DataManager.teacher.clientData != null && DataManager.teacher.clientData.activeTeacherRegist)
                {
                    // The flag is cleared here, so it forces the TeacherRegist start page only
                    // once each time it is set.
                    DataManager.teacher.clientData.activeTeacherRegist = false;
                    SeqFriend.SetStartPage(SeqFriend.PageType.TeacherRegist);
                }

				// Shows the student count against a fixed 3, e.g. "2/3".
				_labelStudentNum.text = DataManager.teacher.data.GetStudentNum() + "/3";
			}
			else if (DataManager.teacher.data.IsExistTeacher())
			{
				// 弟子生存中
				_tabButton[5].cachedGameObject.SetActive(true);
			}
			else if (DataManager.teacher.data.IsStudentCandidate())
			{
				// 弟子登録をしたが師匠がいない
				_tabButton[4].cachedGameObject.SetActive(true);

				_panelSearchTeacher.SetOwner(gameObject);
			}
		}
		
		PageType _openPage;

		// Start page priority: an explicit request, then Notice if offers are pending, then Search
		// if the player has no friends, otherwise Manage.
		if( _reqStartPage != PageType.Default )
		{
			_openPage = _reqStartPage;
		}
		else if( DataManager.user.offeredCount.cnt > 0 )
		{
			_openPage = PageType.Notice;
		}
		else
		{
			_openPage = ( DataManager.user.player.friendCnt == 0 ) ? PageType.Search : PageType.Manage;
		}

		SelectTab( _openPage );
		_reqStartPage = PageType.Default;

	}

	void Update()
	{
		_tabTxtManage.text = "フレンド\n" + DataManager.user.player.friendCnt + "/" + DataManager.user.player.friendMax;

		// フレンドリクエスト数の更新
		int reqCount = DataManager.user.offereds;
		// The badge changes only when the count changes, and a count of zero hides it.
		if( _reqNum != reqCount )
		{
			if( reqCount == 0 )
			{
				_friendReqCounter.SetActive(false);
			}
			else
			{
				_friendReqCounter.SetActive(true);
				_friendReqNum.text = reqCount.ToString();
			}
			_reqNum = reqCount;
		}


		// ソートボタンの表示／非表示
		int listNum = 0;
		
		// Only Manage and Notice report a list size; other pages leave listNum at 0, so the sort
		// button is hidden there.
		if( _currentPage == PageType.Manage )
		{
			listNum = _panelManage.GetListNum();
		}
		else if( _currentPage == PageType.Notice )
		{
			listNum = _panelNotice.GetListNum();
		}
		
		// Shown only with two or more entries; hidden with fewer.
		if( _sortButton.activeSelf && listNum < 2 )
		{
			_sortButton.SetActive(false);
		}
		else if( !_sortButton.activeSelf && listNum > 1 )
		{
			_sortButton.SetActive(true);
		}

		// 反応保護
		bool isPanel = _isInfoOpen || GameObject.Find("Panel_Common") != null || GameObject.Find("Panel_Common(Clone)") != null || GameObject.Find("UI_Root_CharaInfo") != null || _panelTeacherRegist.isOpenWindow();

		// Android Back Button
		if (isPanel == false && SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			// Android back leaves for the map only when no common dialog, character info, help
			// view or teacher registration window is open and input isn't blocked.
			OnClickMap();
		}

		// 戻るを押したら反応しないようにする
		if( ( _chatButton != null && _chatButton.activeSelf && !_chatButton.GetComponent<BoxCollider>().enabled ) || 
		   ( _sortButton != null && _sortButton.activeSelf && !(_sortButton.GetComponent<UIButton>().isEnabled) ) )
		{
			// SelectTab disables the chat collider and the sort button while pages switch; they
			// are re-enabled here once the current page's panel reports it has finished opening.
			bool flag = false;
			switch( _currentPage )
			{
			case PageType.Manage:        flag = _panelManage.IsPanelOpen();      break;
			case PageType.Notice:        flag = _panelNotice.IsPanelOpen();      break;
			case PageType.Search:        flag = _panelSearch.IsPanelOpen();      break;
			case PageType.TeacherRegist: flag = _panelTeacherRegist.IsPanelOpen(); break;
			case PageType.SearchTeacher: flag = _panelSearchTeacher.IsPanelOpen(); break;
			case PageType.TeacherInfo:   flag = _panelTeacherInfo.IsPanelOpen();   break;
			}
			
			if( flag )
			{
				// 反応させる
				if( _chatButton.GetComponent<BoxCollider>() != null ) _chatButton.GetComponent<BoxCollider>().enabled = true;
				if( _sortButton != null && _sortButton.GetComponent<UIButton>() != null )
				{
					_sortButton.GetComponent<UIButton>().isEnabled = true;
				}
			}
		}
	}

	private void OnClickMap()
	{
		// Further back presses do nothing once the scene change has started.
		if( _backFlag ) return;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// Sends the manage page's lock and unlock lists before leaving; failure is reported
		// through an error window.
		if( _panelManage != null ) FriendLock( _panelManage.GetLockFriendList(), _panelManage.GetUnlockFriendList() );

		// ソート状態保存
		PlayerPrefs.SetInt("FriendsSortType", (int)_sortTypeFriends );
		PlayerPrefs.SetInt("FriendReqSortType", (int)_sortTypeRequest );
		SequenceManager.ChangeSequence("Map");
		_backFlag = true;
	}

	private void OnClickChat()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
		// Until the READ_NAKAMAP flag is set, the chat button goes through SetFirstChatInfo before
		// opening the community.
		if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_NAKAMAP))
		{
			SetFirstChatInfo();
		}
		else
		{
			LobiUtil.OpenLobiCommunity();
		}
	}
	
	/// <summary>
	/// 「師匠システムの説明」ボタンの押下時に、WebViewのパネルを
	/// 起動して、ヘルプ情報を表示する
	/// </summary>
	public void OnClickHelp()
	{
		if( _backFlag ) return;
		
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

        GameObject obj = Instantiate( Resources.Load("2D/Prefab/Common/Panel_Web") ) as GameObject;
        obj.name = "Panel_Web";
		PanelWebDialog webDialog = obj.GetComponent<PanelWebDialog>();

		string msg = "【師匠登録の注意事項】";

		// While true, Update ignores the Android back key; the close callback clears it.
		_isInfoOpen = true;
		webDialog.SetWebViewDialog(
			(bool sel) =>
			{
				if(this == null){DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様"); return;}
				if(webDialog == null){return;}

				webDialog.Dismiss(true);
				webDialog = null;
				_isInfoOpen = false;
				
				DataManager.session.setNewsShown();
			},msg, DataManager.accessor.getWebURL2("help/about_teacher.html"));
	}

	private void OnClickFriendManage()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SelectTab(PageType.Manage);
	}

	private void OnClickFriendNotice()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SelectTab(PageType.Notice);
	}

	private void OnClickFriendSearch()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SelectTab(PageType.Search);
	}

	/// <summary>
	/// 師匠登録（師匠候補の場合の初期ページ）
	/// </summary>
	private void OnClickTeacherRegist()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SelectTab(PageType.TeacherRegist);
	}

	/// <summary>
	///　師匠探し（弟子候補の場合の初期ページ）
	/// </summary>
	private void OnClickSearchTeacher()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SelectTab(PageType.SearchTeacher);
	}

	/// <summary>
	/// 師匠候補者の場合の師匠の状態タブ
	/// </summary>
	private void OnClickTeacherInfo()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SelectTab(PageType.TeacherInfo);
	}

	private void OnClickSort()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		string text = string.Empty;
		if( _currentPage == PageType.Manage )
		{
			// Steps through SortType and wraps at Max: Movie (5) + 1 = 6, and 6 % 6 = 0, so the
			// order returns to Time.
			int type = ((int)_sortTypeFriends + 1) % (int)SortType.Max;
			_sortTypeFriends = (SortType)type;
			_panelManage.SortList( _sortTypeFriends );
			
			text = _sortTxt[(int)_sortTypeFriends];
		}
		else if( _currentPage == PageType.Notice )
		{
			int type = ((int)_sortTypeRequest + 1) % (int)SortType.Max;
			_sortTypeRequest = (SortType)type;
			_panelNotice.SortList( _sortTypeRequest );
			
			text = _sortTxt[(int)_sortTypeRequest];
		}
		
		_sortBtnTxt.text = text;
	}

	/// <summary>
	/// フレンド関連のエラー分類 
	/// 仮で使用
	/// </summary>
	/// <param name="res">エラーindex</param>
	/// <param name="opt">オプション（操作名、既定は「操作」）</param>
	public static string GetFriendErrMsg( DP_RESULT res, string opt )
	{
		// A null operation name becomes "操作"; a result with no mapped message gets a generic text
		// with its numeric code, e.g. opt "申請" gives "フレンドの申請に失敗しました。" plus "(Err:" and the code.
		if (opt == null)
		{
			opt = "操作";
		}
		string msg = string.Empty;
		switch( res )
		{
		case DP_RESULT.ERR_FRIEND_OVER_REQUEST_CNT:
			msg = "相手のフレンド人数が上限に達してしまったため、\nフレンド申請を承認できませんでした。";
			break;

		case DP_RESULT.ERR_FRIEND_OFFER_TO_FRIEND:
			msg = "すでにフレンドになっています。";
			break;
			
		case DP_RESULT.ERR_FRIEND_NON_EXIST_REQUEST_UID:
			msg = "該当するプレイヤーが見つかりませんでした。";
			break;

		case DP_RESULT.ERR_FRIEND_NOT_FOUND_OPEN_ID:
			msg = "該当するプレイヤーが見つかりませんでした。";
			break;
			
		default:
			msg = "フレンドの" + opt + "に失敗しました。\n(Err:" + (int)res + ")";
			break;
		}
		
		return msg;
	}


	private void SelectTab( PageType type )
	{
		// Hidden first and shown again only for the three teacher pages.
		_helpButton.SetActive(false);

		// Selecting the current page again skips dismiss and bring-in but still refreshes the tab
		// and sort buttons.
		if( _currentPage != type )
		{
			if( _chatButton != null )
			{
				if( _chatButton.activeSelf && _chatButton.GetComponent<BoxCollider>() != null ) _chatButton.GetComponent<BoxCollider>().enabled = false;
				if( _sortButton != null && _sortButton.activeSelf && _sortButton.GetComponent<UIButton>() != null )
				{
					_sortButton.GetComponent<UIButton>().isEnabled = false;
				}
			}
		
			switch( _currentPage )
			{
			case PageType.Manage:        _panelManage.Dismiss();       break;
			case PageType.Notice:        _panelNotice.Dismiss();       break;
			case PageType.Search:        _panelSearch.Dismiss();       break;
			case PageType.TeacherRegist: _panelTeacherRegist.Dismiss(); break;
			case PageType.SearchTeacher: _panelSearchTeacher.Dismiss(); break;
			case PageType.TeacherInfo:   _panelTeacherInfo.Dismiss();   break;

			default:
				// From Default every panel is dismissed, which is how Start closes all six before
				// it opens the first page.
				_panelManage.Dismiss();
				_panelNotice.Dismiss();
				_panelSearch.Dismiss();
				_panelTeacherRegist.Dismiss();
				_panelSearchTeacher.Dismiss();
				_panelTeacherInfo.Dismiss();
				break;
			}

			switch( type )
			{
			case PageType.Manage:
				_panelManage.BringIn( _sortTypeFriends );
				_sortBtnTxt.text = _sortTxt[(int)_sortTypeFriends];
				break;

			case PageType.Notice:
				_panelNotice.BringIn( _sortTypeRequest );
				_sortBtnTxt.text = _sortTxt[(int)_sortTypeRequest];
				break;

			case PageType.Search:        _panelSearch.BringIn();       break;

			case PageType.TeacherRegist:
				_panelTeacherRegist.BringIn();
				_helpButton.SetActive(true);
				break;

			case PageType.SearchTeacher:
				_panelSearchTeacher.BringIn();
				_helpButton.SetActive(true);
				break;

			case PageType.TeacherInfo:
				_panelTeacherInfo.BringIn();
				_helpButton.SetActive(true);
				break;
			}
			
			
		}

		// The tab at the selected page's index is disabled as the current tab; all others are
		// enabled.
		for( int i=0, imax=_tabButton.Length; i<imax; ++i )
		{
			if(i == (int)type)
			{
				_tabButton[i].isEnabled = false;
				continue;
			}

			_tabButton[i].isEnabled = true;
		}

		// The Search page shows no sort button; on other pages, Update hides it again when the
		// list has fewer than two entries.
		bool sortFlag = ( type != PageType.Search );
		_sortButton.SetActive( sortFlag );

		_currentPage = type;
	}

	private void SetFirstChatInfo()
	{
		FirstDesc.ShowFirstDesc(() =>
		{
			if(this == null){DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様"); return;}
			LobiUtil.OpenLobiCommunity();
		}, eFirstDescID.NAKAMAP, _chatButton.transform.parent.gameObject, true);
	}

	private void FriendLock( int[] lockFriends , int[] unlockFriends )
	{
		// Sends the lock and unlock ID lists in one request; the callback hides the progress icon
		// and, on failure, shows an error window with the code.
		DataManager.accessor.changeFriendLockState(
			(DP_RESULT res2) =>
			{
				SequenceManager.ShowProgressIcon(false);

				if(res2 == DP_RESULT.OK){return;}

				// エラー
				string text = "[D61900]ネットワークエラー[-]\nフレンドのロックに失敗しました。\n再度設定してください。\n(Err: " + (int)res2 + ")";
				SequenceManager.SetErrorWindow( (bool r) => 
				{
					if(this == null){DebugUtils.Assert(false, "Lambda中にオブジェクトが無効になった模様");return;}
				}, text, "OK", null);

			}, lockFriends, unlockFriends);
	}

	/// <summary>
	/// 受付状態の変化を、ボタンの表現に反映する
	/// </summary>
	/// <param name="regist"></param>
	public void UpdateRegist(bool regist)
	{
		// Shows indicator [1] (accepting) while registration is open or students already exist,
		// otherwise [0] (stopped); e.g. regist false with one student still shows [1].
		if (regist || DataManager.teacher.data.GetStudentNum() > 0)
		{
			// 受付中
			_nullTeacherRegist[1].SetActive(true);
			_nullTeacherRegist[0].SetActive(false);
		}
		else
		{
			// 受付停止中
			_nullTeacherRegist[1].SetActive(false);
			_nullTeacherRegist[0].SetActive(true);
		}
	}
}
