/*
 * Side-story page of the scenario panel: it lists side-story episodes, then the quests of a chosen
 * episode, and shows the place and a GO button for the selected quest. SetScenarioPage picks the
 * list to build from state. The static _targetQuestID jumps to the episode holding that quest, a
 * stored episode index reopens its quest list, and otherwise the episode list is built. Choosing
 * an episode records its index and asks PanelScenario to change to the side-story scenario again.
 * Both lists draw rows from one pool of MainMenuItem objects that only grows, and leftover rows
 * are hidden.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 外伝画面のパネルクラス
/// </summary>
public class PanelSideStory : PanelScenarioBase
{
	/// <summary>
	/// Static so a quest chosen elsewhere can be handed to this page; values above zero name a
	/// target quest, and -1 means none.
	/// </summary>
	public static int _targetQuestID = -1;

	public GameObject _nullPlaceInfo;
	public UILabel _txtQuestPlace;
	public UIButton _goButton;

	public UIDraggablePanel _panelMenuList;		// メニューリストのパネル
	public UIGrid _listRoot;					// メニューリストのグリッド
	public UIScrollBar _scrollBar;				// スクロールバー

	private List<MainMenuItem> _menuItems;
	/// <summary>
	/// Index into getSideStoryEpisode's array, not a row number; -1 means no episode is chosen.
	/// </summary>
	private int _targetEpisodeIdx;
	/// <summary>
	/// Row of the selected quest, which equals its position in the episode's quest array; -1 when
	/// none is selected.
	/// </summary>
	private int _targetQuestIdx;

	/// <summary>
	/// Scroll value saved when an episode is chosen and restored when the episode list is rebuilt;
	/// Back from the episode list zeroes it.
	/// </summary>
	private float _lastEpisodeScrollVal;

	/// <summary>
	/// Once HideScrollBar sets this, list rebuilds stop re-showing the bar; only Initialize clears
	/// it.
	/// </summary>
	private bool _hideScrollBar = false;

	// クエスト一覧項目のトップとボトム位置の境界値
	private float _borderTop;
	private float _borderBtm;


	#region IPanelScenario・イベント


	/// <summary>
	/// パネルクラスを初期化
	/// </summary>
	/// <param name="panelScenario">シナリオ選択パネル</param>
	public override void Initialize(PanelScenario panelScenario)
	{
		base.Initialize(panelScenario);

		_menuItems = new List<MainMenuItem>();
		_targetEpisodeIdx = -1;
		_targetQuestIdx = -1;

		_lastEpisodeScrollVal = 0.0f;

		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = false;

		_type = MenuType.SelectEpisode;

		// 境界値の取得
		GameObject uiRoot = GameObject.Find("UI_Root");
		float ratio = uiRoot.transform.localScale.y;
		// Row visibility borders are ±400 UI units scaled by UI_Root's y scale, e.g. a scale of
		// 0.0025 gives ±1.0.
		_borderTop = 400.0f * ratio;
		_borderBtm = -400.0f * ratio;
	}

	/// <summary>
	/// ページ切り替え
	/// </summary>
	public override void SetScenarioPage()
	{
		_panelScenario.SetCategory(PanelScenario.ScenarioType.SideStory);

		if (_targetQuestID > 0)
		{
			// An unknown quest ID is cleared so later page changes stop searching for it.
			_targetEpisodeIdx = FindTargetEpisodeIdx(_targetQuestID);
			
			if (_targetEpisodeIdx < 0)
			{
				// 対象のクエストが見つからなかった
				_targetQuestID = -1;
				CreateEpisodeList();
			}
			else
			{
				_type = MenuType.SelectQuest;
				CreateQuestList();
			}
		}
		else if (_targetEpisodeIdx >= 0)
		{
			// Returning to this page with an episode still chosen rebuilds that episode's quest
			// list.
			CreateQuestList();
		}
		else
		{
			CreateEpisodeList();
		}
	}

	/// <summary>
	/// シーンごとのボタンが選択された時の処理
	/// </summary>
	/// <param name="menuItem">クリックされたボタン</param>
	public override void SelectMenu(GameObject menuItem)
	{
		MainMenuItem item = menuItem.GetComponent<MainMenuItem>();

		switch (_type)
		{
            case MenuType.SelectEpisode:
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

				// エピソードリスト画面で選択
				_targetEpisodeIdx = item.GetIndex();
				// Clearing the target quest makes the next quest list mark progress from clear
				// state instead of focusing one quest.
				_targetQuestID = -1;
				_type = MenuType.SelectQuest;

				// The scroll position is saved so the episode list can reopen where it was.
				_lastEpisodeScrollVal = _scrollBar.scrollValue;
				_scrollBar.gameObject.SetActive(false);

				_panelScenario.ChangeScenario(PanelScenario.ScenarioType.SideStory);
                break;


            case MenuType.SelectQuest:
                {
                    int newQuestIdx = item.GetIndex();
                    // The first tap on a row selects it and fills the detail area. A second tap on
                    // the same row plays the quest drama only if the quest is cleared, and does
                    // nothing otherwise.
                    if (_targetQuestIdx == newQuestIdx)
                    {
						// 同じ項目が再選択された
						int newQuestID = _menuItems[newQuestIdx].GetQuestID();
						if (DataManager.quest.isCleared(newQuestID))
						{
							// クリア済みならドラマ再生で選択を確定
							SoundManager.GetSePlayer().PlaySE("SE_FIX");
							_targetQuestID = newQuestID;
							_panelScenario.PlayQuestDrama(_targetQuestID);
							break;
						}
					}
					else
					{
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						// 選択状況の設定
                        if (_targetQuestIdx >= 0)
                        {
                            _menuItems[_targetQuestIdx].SetActiveBase(false);
                        }

                        _targetQuestID = _menuItems[newQuestIdx].GetQuestID();
                        _targetQuestIdx = newQuestIdx;
                        _menuItems[newQuestIdx].SetActiveBase(true);

                        // 下部の詳細表示処理
                        SetQuestInfo(_targetQuestID, _menuItems[newQuestIdx].GetMenuState());
					}
                }
                break;
		}
	}

	/// <summary>
	/// パネルをリセット
	/// </summary>
	public override void ResetPanel()
	{
		_type = MenuType.SelectEpisode;
		_targetEpisodeIdx = -1;
		_targetQuestID = -1;
		_panelMenuList.DisableSpring();		// 他のページから戻って来た時に前回の状態にならないよう初期化する
	}

	/// <summary>
	/// パネルで戻るボタンが押された時の処理
	/// </summary>
	/// <returns>true = BackButtonManager に停止要請しない．PanelTopMenu::OnClickBackButton() 呼び出し</returns>
	public override bool Back()
	{
		// The current type is read before ResetPanel sets it back to episode selection.
		MenuType prevType = _type;
		ResetPanel();

        switch (prevType)
        {
            // Leaving the episode list forgets its scroll position; leaving a quest list asks
            // PanelScenario to change back to the side-story scenario.
            case MenuType.SelectEpisode:
				_lastEpisodeScrollVal = 0.0f;
				break;

            case MenuType.SelectQuest:
				_panelScenario.ChangeScenario(PanelScenario.ScenarioType.SideStory);
                break;
        }

		_scrollBar.gameObject.SetActive(false);

		return true;
	}

	/// <summary>
	/// スクロールバーを非表示
	/// </summary>
	public override void HideScrollBar()
	{
		_scrollBar.gameObject.SetActive(false);
		_hideScrollBar = true;
	}

	/// <summary>
	/// 演出：指定項目表示・アクティブ
	/// </summary>
	public override void SetCurrentEffect()
	{
		if ((_targetQuestIdx < 0)||(_targetQuestIdx >= _menuItems.Count))
		{
			DebugUtils.Assert(false, "PanelSideStory.SetCurrentEffect(): idx = " + _targetQuestIdx);
			return;
		}

		_menuItems[_targetQuestIdx].SetEffect(
			0.05f, 
			MainMenuItem.MenuState.Active);
	}

	/// <summary>
	/// 演出：次の項目を表示指定・ロック
	/// </summary>
	/// <returns></returns>
	public override bool SetNextEffect()
	{
		// When isLastEpisode reports the selected quest ID, the selection is cleared, the list
		// position is reset and false is returned to end the effects.
		if (DataManager.episode.isLastEpisode(_targetQuestID))
		{
			// 最後のエピソードだった
			_targetQuestIdx = -1;
			_panelMenuList.ResetPosition();
			return false;
		}

		// 管理情報取得
		EpisodeList[] episodes = DataManager.episode.getSideStoryEpisode();
		// Episode data comes from the first entry of the episode's array, as in the list builders.
		EpisodeInfo infoEpi = episodes[_targetEpisodeIdx].episode[0];
		int newQuestIdx = _targetQuestIdx + 1;

		// データ正当性チェック
		if ((infoEpi == null)||(infoEpi.title == null)||(newQuestIdx < 0)||
			(newQuestIdx >= _menuItems.Count)||(newQuestIdx >= infoEpi.title.Length))
		{
			// An out-of-range next row or missing title data asserts and returns true without
			// touching any row.
			DebugUtils.Assert(false, "PanelSideStory.SetNextEffect(): idx = " + newQuestIdx);
			return true;
		}

		// エフェクト前の項目の状態設定
		_menuItems[newQuestIdx].SetEffect();

		// 選択クエスト ID と index を更新し，ロック状態に指定
		_targetQuestIdx = newQuestIdx;
		_menuItems[newQuestIdx].SetMenuState(
			MainMenuItem.MenuState.Current, 
			MainMenuItem.ButtonActiveState.ActiveOnly);

		// タイトルは「第n話」から始めて，以下に作品名を追加
		string titleName = "第" + (newQuestIdx + 1).ToString() + "話\n";
		// Titles are numbered from one, so row 2 gets number 3, followed by the quest's title on a
		// new line.
		titleName += infoEpi.title[newQuestIdx];
		_menuItems[newQuestIdx].SetTitle(titleName);

		// 詳細エリア
		SetQuestInfo(_menuItems[newQuestIdx].GetQuestID(), MainMenuItem.MenuState.Current);
		// GO stays hidden while the unlock effect runs, even though SetQuestInfo just showed it
		// for a Current row.
		_goButton.cachedGameObject.SetActive(false);
		
		return true;
	}

	/// <summary>
	/// 演出が終了したかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsEffectDone()
	{
		if ((_targetQuestIdx < 0)||(_targetQuestIdx >= _menuItems.Count))
		{
			DebugUtils.Assert(false, "PanelSideStory.IsEffectDone(): _targetQuestIdx = " + _targetQuestIdx);
			return true;
		}
		return (_menuItems[_targetQuestIdx].IsEffectEnd());
	}


	#endregion	// IPanelScenario・イベント


	#region private, protected メンバ


	/// <summary>
	/// エピソード一覧を作成
	/// </summary>
	private void CreateEpisodeList()
	{
		_panelScenario.SetPageType(true);

		_nullLeftPages.SetActive(true);
		_nullPlaceInfo.SetActive(false);

		// メニュー項目表示切り替え
		EpisodeList[] episodes = DataManager.episode.getSideStoryEpisode();
		EpisodeInfo infoEpi = null;
		// Rows at or beyond listNum must be created; rows below it are reused from earlier builds.
		int listNum = _menuItems.Count;
		int menuIdx = 0;
		MainMenuItem.MenuState menuState;
		GameObject menuObj = null;
		MainMenuItem menuItem = null;
		GameObject listRootObj = _listRoot.gameObject;

		GameObject menuItemPrefab = null;	// load するとき RAM を節約するため，使われるときに初めて load に変更

		for (int episodeIdx = 0; episodeIdx < episodes.Length; episodeIdx++)
		{
			// Collaboration episodes, episodes without quests and episodes whose next uncleared
			// quest is not playable are left out. Row numbers skip them, while SetEpisode still
			// gets the episode's array index.
			if (episodes[episodeIdx].collabo)
			{
				// コラボエピソード
				continue;
			}

			infoEpi = episodes[episodeIdx].episode[0];	// エピソード情報は最初のステージ情報から取る
			if (infoEpi.quest == null)
			{
				// クエスト情報がない場合
				continue;
			}
            
			// エピソード内クエストの状態取得（非表示かどうか）
			menuState = GetEpisodeMenuState(infoEpi);
			if (menuState == MainMenuItem.MenuState.Disable)
			{
				continue;
			}

			if (menuIdx >= listNum)
			{
				// 表示項目数を増やす
				if (menuItemPrefab == null)
				{
					// load するとき RAM を節約するため，使われるときに初めて load に変更
					menuItemPrefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
				}
				menuObj = NGUITools.AddChild(listRootObj, menuItemPrefab);
				menuItem = menuObj.GetComponent<MainMenuItem>();
				menuItem.InitMenuItem(this, _borderTop, _borderBtm);
				_menuItems.Add(menuItem);
			}
			else
			{
				menuItem = _menuItems[menuIdx];
				menuItem.gameObject.SetActive(true);
			}
			menuItem.SetActiveBase(false);
			// Row names carry the row number in three digits, e.g. MainMenuItem_007 for row 7.
			menuItem.gameObject.name = string.Format("MainMenuItem_{0:D3}", menuIdx);

			menuItem.SetEpisode(episodeIdx, infoEpi, menuState);   // 第一引数はエピソード index

			menuIdx++;
		}

		// 余った表示項目を非表示にする
		for (int i = menuIdx; i < listNum; i++)
		{
			_menuItems[i].gameObject.SetActive(false);
		}

		// リストリセット
		_listRoot.Reposition();
		_panelMenuList.ResetPosition();
		if (_hideScrollBar == false)
		{
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;		// スクロールバー表示を不可視にして，スクロール位置を設定
			_scrollBar.scrollValue = _lastEpisodeScrollVal;	 // スクロール位置を前回選択したエピソード位置に
		}
	}

	/// <summary>
	/// エピソードのメニュー状態取得
	/// </summary>
	/// <param name="episode">エピソード</param>
	/// <returns>表示モード</returns>
	private MainMenuItem.MenuState GetEpisodeMenuState(EpisodeInfo episode)
	{
		// The first uncleared quest decides the state: playable gives Current, and not playable
		// gives Disable. If every quest is cleared or the array is empty, the result is Active.
		// For example, cleared, uncleared-playable, uncleared gives Current.
		int[] quests = episode.quest;

		MainMenuItem.MenuState state = MainMenuItem.MenuState.Active;
		for (int questIdx = 0; questIdx < quests.Length; questIdx++)
		{
			if (DataManager.quest.isCleared(quests[questIdx]) == false)
			{
				// 未クリアのクエストが見つかった
				if (DataManager.quest.isPlayable(quests[questIdx]))
				{
					// プレイ可能なので管理的に Current 扱い
					state = MainMenuItem.MenuState.Current;
				}
				else
				{
					// プレイ不可なので管理的に Disable 扱い => 表示させない
					state = MainMenuItem.MenuState.Disable;
				}
				break;
			}
		}

		return state;
	}

	/// <summary>
	/// クエスト一覧を作成
	/// </summary>
	private void CreateQuestList()
	{
		// エピソードリストと処理が重複している部分はなるべくコメントを書かない．
		_nullLeftPages.SetActive(true);
		_nullPlaceInfo.SetActive(false);

		// 管理情報取得
		EpisodeList[] episodes = DataManager.episode.getSideStoryEpisode();

		// メニュー項目表示切り替え
		EpisodeInfo infoEpi = episodes[_targetEpisodeIdx].episode[0];
		_panelScenario.SetCategory(PanelScenario.ScenarioType.SideStory, infoEpi.name);

		int[] quests = infoEpi.quest;
		_targetQuestIdx = -1;
		bool opensAvailable = true;
		// Rows up to lockIdx become Active, row lockIdx + 1 becomes Current and later rows become
		// Disable. For example, five quests with the first uncleared at index 2 give lockIdx 1:
		// rows 0–1 Active, 2 Current, 3–4 Disable, and opensAvailable false. With all quests
		// cleared and no target, lockIdx stays 5, every row is Active and opensAvailable stays
		// true.
		int lockIdx = quests.Length;	// 未来のロック位置

		// 解禁状態とロック位置の関係
		// 指定クエストがある場合は，その項目を _targetQuestIdx とし，その手前までをクリア済み扱いにする．
		// 指定クエストがない場合は，最初の未クリア項目の手前までをクリア済み扱いにする．
		for (int i = 0; i < quests.Length; i++)
		{
			if (_targetQuestID > 0)
			{
				// クエスト指定で表示
				if (_targetQuestID == quests[i])
				{
					_targetQuestIdx = i;
					// A target quest at index 3 gives lockIdx 2, so rows 0–2 show Active
					// regardless of clear state.
					lockIdx = i - 1;
					opensAvailable = false;
					break;
				}
			}
			else if (DataManager.quest.isCleared(quests[i]) == false)
			{
				// エピソード一覧画面から表示
				lockIdx = i - 1;
				opensAvailable = false;
				break;
			}
		}

		int listNum = _menuItems.Count;
		int menuIdx = 0;
		GameObject menuObj = null;
		MainMenuItem menuItem = null;
		MainMenuItem.MenuState menuState;
		GameObject listRootObj = _listRoot.gameObject;

		GameObject menuItemPrefab = null;  // load するとき RAM を節約するため，使われるときに初めて load に変更

		// Here the row index equals the quest's position in quests, which SelectMenu and the
		// effect methods index by.
		for (int i = 0; i < quests.Length; i++)
		{
			// 1.メニュー項目を用意
			if (i >= listNum)
			{
				// 表示項目数を増やす
				if (menuItemPrefab == null)
				{
					// load するとき RAM を節約するため，使われるときに初めて load に変更
					menuItemPrefab = Resources.Load("2D/Prefab/Scenario/MainMenuItem") as GameObject;
				}
				menuObj = NGUITools.AddChild(listRootObj, menuItemPrefab);
				menuItem = menuObj.GetComponent<MainMenuItem>();
				menuItem.InitMenuItem(this, _borderTop, _borderBtm);
				_menuItems.Add(menuItem);
			}
			else
			{
				menuItem = _menuItems[i];
				menuItem.gameObject.SetActive(true);
			}
			menuItem.gameObject.name = string.Format("MainMenuItem_{0:D3}", i);
			menuItem.SetActiveBase(false);

			// 2.メニュー項目の状態設定
			menuState = MainMenuItem.MenuState.Disable;
			if (i <= lockIdx)
			{
				// クリア済みとロック対象の手前まで Active であり，Current 状態にはならない
				menuState = MainMenuItem.MenuState.Active;
			}
			else if (i == lockIdx + 1)
			{
				// ロックが入る箇所が Current になる
				menuState = MainMenuItem.MenuState.Current;
			}

			menuItem.SetQuest(
				i, 
				quests[i], 
				menuState, 
				MainMenuItem.ButtonActiveState.ActiveAndCurrent, 
				true);
			
			menuIdx++;
		}

		// 余った表示項目を非表示にする
		for (int i = menuIdx; i < listNum; i++)
		{
			_menuItems[i].gameObject.SetActive(false);
		}

		// 3.状態に応じて，リストのリセット，解禁演出用の状態設定，フォーカス位置，フッター情報設定
		_listRoot.Reposition();
		_panelMenuList.ResetPosition();
		// With a target quest, the list scrolls to it, marks it Current, hides every drama icon
		// and keeps GO hidden.
		if (_targetQuestIdx >= 0)
		{
			// クエスト指定で来たときは，
			// 初期フォーカス位置を設定し，指定項目を Current にする
			SetFocus(_targetQuestIdx);
			SetQuestInfo(_menuItems[_targetQuestIdx].GetQuestID(), MainMenuItem.MenuState.Current);
			_menuItems[_targetQuestIdx].SetMenuState(
				MainMenuItem.MenuState.Current, 
				MainMenuItem.ButtonActiveState.ActiveOnly);
			foreach (MainMenuItem item in _menuItems)
			{
				item.SetDramaIcon(false);
			}
			_goButton.cachedGameObject.SetActive(false);
		}
		_panelScenario.SetPageType(opensAvailable);
		if (_hideScrollBar == false)
		{
			_scrollBar.gameObject.SetActive(true);
			_scrollBar.alpha = 0.0f;		// スクロールバー表示を不可視にする
		}
	}

	/// <summary>
	/// 下部の詳細情報設定
	/// </summary>
	/// <param name="questID">クエスト ID</param>
	/// <param name="state">アクティブ状態</param>
	private void SetQuestInfo(int questID, MainMenuItem.MenuState state)
	{
		// Without a digest, the detail area is hidden and the GO button is left as it was.
		QuestDigest queInfo = DataManager.quest.findDigest(questID);
		if (queInfo == null)
		{
			// クエスト情報がない場合は下部の詳細情報を隠す
			_nullPlaceInfo.SetActive(false);
			return;
		}

		if (_nullPlaceInfo.activeSelf == false)
		{
			// 詳細表示が非表示なら表示する
			_nullPlaceInfo.SetActive(true);
		}

		// 場所の項目
		string strPlace = string.Empty;
		bool goAvailable = false;

		// マップの進捗度からクエスト表示制御系の実情報を取得する
		int areaID = queInfo.area_id;
		int placeID = queInfo.place_id;
		daAreaInfo areaInfo = DataManager.map.getAreaInfo(areaID);
		if( areaInfo != null )
		{
			daPlaceInfo placeInfo = areaInfo.getPlace(placeID);
			if (placeInfo != null)
			{
				strPlace = placeInfo.name;

				// GO is shown only for a Current row. It is enabled only when the area is not
				// capped, the place is enabled and the quest is playable; missing area or place
				// data shows an empty place and a disabled GO.
				if (state == MainMenuItem.MenuState.Current)
				{
					// GO ボタンを可にするかどうか
					bool isCleard = ( !areaInfo.isCapped && placeInfo.enable );
					if( isCleard )
						goAvailable = DataManager.quest.isPlayable(queInfo.quest_id);
				}
			}
		}

		// 項目設定
		_txtQuestPlace.text = "場所：" + strPlace;

		if (state == MainMenuItem.MenuState.Current)
		{
			_goButton.cachedGameObject.SetActive(true);
			_goButton.isEnabled = goAvailable;
		}
		else
		{
			_goButton.cachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 指定クエストを含むエピソードを検索
	/// </summary>
	/// <param name="questID">指定クエスト ID</param>
	/// <returns>指定クエストがあるエピソードの index，見つからない場合は負数</returns>
	private int FindTargetEpisodeIdx(int questID)
	{
		EpisodeList[] episodes = DataManager.episode.getSideStoryEpisode();
		if (episodes == null)
		{
			return -1;
		}

		EpisodeInfo infoEpi = null;
		int episodeIdx = 0;
		// episodeIdx advances with i, so the result is the raw array index, including
		// collaboration episodes, matching what SetEpisode receives. Only each episode's first
		// entry is searched.
		for (int i = 0; i < episodes.Length; i++)
		{
			infoEpi = episodes[i].episode[0];
			for (int q = 0; (infoEpi.quest != null) && (q < infoEpi.quest.Length); q++)
			{
				if (infoEpi.quest[q] == questID)
				{
					return episodeIdx;
				}
			}
			episodeIdx++;
		}
		return -1;
	}

	/// <summary>
	/// スクロールリストを指定項目の位置に表示．インデックスは，パネル上２位置に来るように設定する
	/// </summary>
	/// <param name="index">リスト番号（0からの番号とする）</param>
	private void SetFocus(int index)
	{
		// Targets at rows 0 to 2 leave the list unscrolled. Otherwise the move is cellHeight ×
		// (index − 1) − 10, e.g. cellHeight 100 and index 5 give 390.
		if(index <= 2) return;
		
		float offsetY = _listRoot.cellHeight * (index - 1);
		offsetY -= 10.0f;
		
		_panelMenuList.MoveRelative(new UnityEngine.Vector3(0, offsetY, 0));
	}

	/// <summary>
	/// Stores where the map should open for the selected quest, then hands off to
	/// PanelScenario.OnClickGo; a missing digest does nothing.
	/// </summary>
	private void OnClickGo()
	{
		QuestDigest queInfo = DataManager.quest.findDigest(_targetQuestID);
		if (queInfo == null)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// 引数のクエストに必要な情報を保存
		SeqMap._currentMapType = SeqMap.MapType.Town;

		daAreaInfo areaInfo = DataManager.map.getAreaInfo(queInfo.area_id);
		if( areaInfo != null )
		{
			SeqMap._currentWorldID = areaInfo.worldId;	// 選択エリアのワールドに移行するボタンのため
			// The world ID is also persisted in PlayerPrefs, but only when the area data exists.
			PlayerPrefs.SetInt( "WorldId", areaInfo.worldId );
		}


		SeqMap._currentAreaID = queInfo.area_id;
		SeqMap._currentTownID = queInfo.place_id;

		// Per-area keys remember the start place, e.g. area 12 with place 3 stores LastFrom12 = 3
		// and LastTo12 = -1.
		PlayerPrefs.SetInt( "LastFrom" + queInfo.area_id.ToString(), queInfo.place_id );
		PlayerPrefs.SetInt( "LastTo" + queInfo.area_id.ToString(), -1 );

		_panelScenario.OnClickGo();
	}


	#endregion	// private, protected メンバ
}
