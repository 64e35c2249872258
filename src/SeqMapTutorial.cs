/*
 * Runs the map screen's tutorial drama and pauses it until the map, town, home or menu screens
 * reach the state each step waits for. StartTutorial creates the tutorial panel once. It then
 * loads the part C or part D drama text for the current chapter, sets the quest-list flag from the
 * current step and enters WaitLoad. Update starts the drama when the panel's textures are ready.
 * While a hold is set by HoldTutorialDrama, Update polls the awaited screen state, clears the hold
 * and resumes the drama when it matches, then calls CheckStepEnd to advance chapter and sequence
 * once the drama ends. SetPointerIcon, DisableInputExcept and SequenceCommand place the pointer,
 * lift one collider's depth and run screen actions. OnTapGUI and DismissPointer write that depth
 * back. The shared state is the hold pair, the active collider with its saved depth, and the last
 * pointer keyword.
 */
using System;
using UnityEngine;


public class SeqMapTutorial : MonoBehaviour
{
	//================================================================================
	// ■サブクラス

	//--------------------------------------------------------
	// チュートリアルシーケンスステート
	public enum TutorialSeqState
	{
		WaitLoad,		// パネル読み込み待ち
		partC,			// チュートリアルパートC
		partD,			// チュートリアルパートD
		/// <summary>
		/// Order matters: Update returns early for DramaEnd and every later value because it
		/// compares with &gt;=, so WaitLoad, partC and partD must stay before it.
		/// </summary>
		DramaEnd,		// ドラマ終了
		None,			// 何も無し
		Max,
	};

	enum TutorialCommand
	{
		/// <summary>
		/// Error is the fallback when Enum.Parse rejects a command name; no switch case handles it,
		/// so an unknown command does nothing.
		/// </summary>
		Error = -1,
		BringQuestList,
		BringMainMenu,
		HidePanel,
		DisableTouchBlock,
		ShowCommonDialog,
		Max,
	};

	enum PointCommand
	{
		/// <summary>
		/// Error is stored when the keyword fails to parse; SetPointerIcon then places the pointer
		/// at (0, 0) and DisableInputExcept leaves no active collider.
		/// </summary>
		Error = -1,
		TargetIcon,
		LandmarkIcon,
		MainQuest,
		QuestStep,
		QuestBonus,
		BarButton,
		ExitButton,
		PartyMenu,
		ArcanaSubParty,
		ComposeMenu,
		ArcanaSubCompose,
		PresentIcon,
		Max,
	};


	//================================================================================
	// ■メンバ変数

	//--------------------------------------------------------
	/// UIルート
	public Transform		_uiRoot;

	/// マップシーケンス
	public SeqMap			_seqMap;

	/// チュートリアルパネル
	PanelTutorialDialog		_panelTutorial;

	/// パートネーム C or D
	string					_partName;

	/// 音声台詞テキストアセット
	TextAsset				_curDramaTxt;

	/// クエストリスト表示制御
	public static bool		_showQuestList = true;       


	// ストップ
	bool					_isHolding;

	// ホールド・ユーザー入力待機
	string					_holdCommand;

	// 操作が有効なコライダ
	BoxCollider				_activeCollider;

	// アクティブ操作のコライダ深度退避用
	float					_colliderDepth;

	// 最後に扱ったポインタ操作
	PointCommand			_lastPtCmd;


	// ステート
	TutorialSeqState		_state;


	//================================================================================
	// ■メソッド

	//--------------------------------------------------------
	// Awake
	void Awake()
	{
		_panelTutorial		= null;

		// _partName is compared only with "C"; any other value, including this empty default,
		// selects part D.
		_partName			= string.Empty;
		_curDramaTxt		= null;

		_isHolding			= false;
		_holdCommand		= string.Empty;

		_activeCollider		= null;
		_colliderDepth		= 0f;
		// Max matches no pointer case, so CreateCommonDialog shows its non-exit message until
		// SetPointerIcon records ExitButton.
		_lastPtCmd			= PointCommand.Max;
		// None is after DramaEnd, so Update stays idle and never touches the still-null panel
		// until StartTutorial sets WaitLoad.
		_state				= TutorialSeqState.None;
	}


	//--------------------------------------------------------
	// Update
	void Update()
	{
		// チュートリアル終了/非実行なら何もしない
		if (_state >= TutorialSeqState.DramaEnd) {
			return;
		}

		// 各ステート処理
		switch (_state) {
		case TutorialSeqState.WaitLoad:
			// Polled every frame; the part name chosen in StartTutorial decides whether the drama
			// continues as partC or partD.
			if (_panelTutorial.IsTextureReady()) {
				// テクスチャ準備完了時に読み上げ開始
				_panelTutorial.StartEvent(this.gameObject);

				if (_partName == "C") {
					_state = TutorialSeqState.partC;
				}
				else {
					_state = TutorialSeqState.partD;
				}
			}
			break;


		// チュートリアルパートC
		case TutorialSeqState.partC:
		{
			// ストップしていない
			if (!_isHolding) {
				break;
			}

			// 台詞表示からのクエリは処理しない
			if ((_isHolding == true) && (_holdCommand == "UserInput")) {
				// UserInput holds are resumed by OnTapGUI, not by polling here.
				break;
			}

			// The chapter number decides which hold commands this method releases; a hold outside
			// the combinations below, such as OpenTownPanel in chapter 1, stays set here.
			int curChapterNo = TutorialManager.GetCurrentChapterNo();

			// パート1処理
			if (curChapterNo == 1) {
				// ルートバトル演出終了の監視
				if (SeqMap._currentMapType == SeqMap.MapType.Area) {
					// In chapter 1, LoadScene is checked only while the area map is current, and
					// releases once the area map panel reports Update.
					if (_holdCommand == "LoadScene") {
						PanelAreaMap.AreaMapState mapState = _seqMap.GetAreaMapState();
						if (mapState == PanelAreaMap.AreaMapState.Update) {
							_isHolding = false;
							_holdCommand = string.Empty;
							_panelTutorial.ResumeTutorialEvent();
						}
					}
				}

				// TutorialStepの変更を監視
				if (_holdCommand == "TutorialStep") {
					TutorialManager.TutorialStep curStep = TutorialManager.GetCurrentTutorialStep();
					// One exact step is compared, so the hold stays until TutorialManager reaches
					// RouteBattle_1.
					if (curStep == TutorialManager.TutorialStep.RouteBattle_1) {
						_isHolding = false;
						_holdCommand = string.Empty;
						_panelTutorial.ResumeTutorialEvent();
					}
				}
			}

			// パート2処理
			else if (curChapterNo == 2) {
				// ルートを開く演出終了の監視
				if (SeqMap._currentMapType == SeqMap.MapType.Area) {
					if (_holdCommand == "OpenRouteEffect") {
						PanelAreaMap.AreaMapState mapState = _seqMap.GetAreaMapState();
						if (mapState == PanelAreaMap.AreaMapState.Update) {
							_isHolding = false;
							_holdCommand = string.Empty;
							_panelTutorial.ResumeTutorialEvent();
						}
					}
				}
				// 町訪問演出制御の監視
				else if (SeqMap._currentMapType == SeqMap.MapType.Town) {
					if (_holdCommand == "OpenTownPanel") {
						PanelTown.LandmarkState townState = _seqMap.GetTownState();
						if (townState == PanelTown.LandmarkState.Update) {
							_isHolding = false;
							_holdCommand = string.Empty;
							_panelTutorial.ResumeTutorialEvent();
						}
					}
				}
			}

			// パート3・パート5処理
			else if (curChapterNo == 3 || curChapterNo == 5) {
				// TutorialStepの変更を監視
				if (_holdCommand == "TutorialStep") {
					TutorialManager.TutorialStep curStep = TutorialManager.GetCurrentTutorialStep();
					// Chapter 3 waits for MainQuest_1_1 and chapter 5 for MainQuest_1_2; for
					// example, chapter 5 at MainQuest_1_1 keeps holding.
					if (	(curChapterNo == 3 && curStep == TutorialManager.TutorialStep.MainQuest_1_1)
						 || (curChapterNo == 5 && curStep == TutorialManager.TutorialStep.MainQuest_1_2) )
					{
						_isHolding = false;
						_holdCommand = string.Empty;
						_panelTutorial.ResumeTutorialEvent();
					}
				}
			}

			// パート4・パート6処理
			else if ((curChapterNo == 4) || (curChapterNo == 6)) {
				// 町訪問演出制御の監視
				if (_holdCommand == "OpenTownPanel") {
					// Chapters 4 and 6 check the town state whatever the current map type, unlike
					// chapter 2.
					PanelTown.LandmarkState townState = _seqMap.GetTownState();
					if (townState == PanelTown.LandmarkState.Update) {
						_isHolding = false;
						_holdCommand = string.Empty;
						_panelTutorial.ResumeTutorialEvent();
					}
				}
			}
			break;
		}



		// チュートリアルパートD
		case TutorialSeqState.partD:
		{
			// ストップしていない
			if (!_isHolding) {
				break;
			}

			// 台詞表示からのクエリは処理しない
			if ((_isHolding == true) && (_holdCommand == "UserInput")) {
				break;
			}

			// 町訪問演出制御の監視
			if (_holdCommand == "OpenTownPanel") {
				PanelTown.LandmarkState townState = _seqMap.GetTownState();
				if (townState == PanelTown.LandmarkState.Update) {
					_isHolding = false;
					_holdCommand = string.Empty;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			// 町訪問演出制御の監視
			else if (_holdCommand == "DismissTownPanel") {
				PanelTown.LandmarkState townState = _seqMap.GetTownState();
				// Released when the town state becomes Max, not Update as for OpenTownPanel.
				if (townState == PanelTown.LandmarkState.Max) {
					_isHolding = false;
					_holdCommand = string.Empty;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			// 助っ人選択演出制御の監視
			else if (_holdCommand == "OpenHelperPanel") {
				SeqMap.MapSeqState mapState = _seqMap.GetMapSeqState();
				if (mapState == SeqMap.MapSeqState.SelectHelper) {
					_isHolding = false;
					_holdCommand = string.Empty;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			// ルートバトル演出終了の監視
			else if (_holdCommand == "LoadScene") {
				PanelAreaMap.AreaMapState mapState = _seqMap.GetAreaMapState();
				if (mapState == PanelAreaMap.AreaMapState.Update) {
					_isHolding = false;
					_holdCommand = string.Empty;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			// ワールドマップ起動の演出終了の監視
			else if (_holdCommand == "LoadWorld") {
				PanelHome.HomeState homestate = _seqMap.GetWorldMapState();
				if (homestate == PanelHome.HomeState.Update) {
					_isHolding = false;
					_holdCommand = string.Empty;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			// TutorialStepの変更を監視
			else if (_holdCommand == "TutorialStep") {
				TutorialManager.TutorialStep curStep = TutorialManager.GetCurrentTutorialStep();
				// Releases for any step whose numeric value is above 20 in every chapter, plus
				// MainQuest_2_2 in chapter 4 and RouteBattle_2 in chapter 6; step 21, for example,
				// releases at once.
				int curChapterNo = TutorialManager.GetCurrentChapterNo();

				// 固定ステップならすぐ解除
				if (((int)curStep > 20) ||
					((curChapterNo == 4) && (curStep == TutorialManager.TutorialStep.MainQuest_2_2)) ||
					((curChapterNo == 6) && (curStep == TutorialManager.TutorialStep.RouteBattle_2) ))
				{
					_isHolding = false;
					_holdCommand = string.Empty;
					_panelTutorial.ResumeTutorialEvent();
				}
			}
			// メインメニューのアルカナ開始の演出終了
			else if (_holdCommand == "OpenArcanaSubMenu") {
				// Reads the main menu through SeqMap's public _mainMenu field and releases once
				// the Party submenu is open.
				if (_seqMap._mainMenu.IsSubMenuOpen(PanelMainMenu.MainMenuType.Party)) {
					_isHolding = false;
					_holdCommand = string.Empty;
					_panelTutorial.ResumeTutorialEvent();
				}
			}

			break;
		}


		default:
			break;
		}

		// ステップの終了チェック
		if (_state != TutorialSeqState.WaitLoad) {
			// Also runs on the frame WaitLoad hands over to partC or partD; CheckStepEnd can move
			// the state to DramaEnd or back to WaitLoad.
			CheckStepEnd();
		}
	}


	//--------------------------------------------------------
	// チュートリアルスタート
	public void StartTutorial()
	{
		// パネル生成
		if (_panelTutorial == null) {
			// The panel is created only on the first start and reused after, as a child of this
			// object.
			GameObject obj = NGUITools.AddChild(this.gameObject, Resources.Load("2D/Prefab/Tutorial/Panel_Tutorial") as GameObject);
			_panelTutorial = obj.GetComponent<PanelTutorialDialog>();
		}


		// The chapter number is passed as a string next to the drama text loaded below.
		_partName = TutorialManager.GetCurrentPartName();
		int curChapterNo = TutorialManager.GetCurrentChapterNo();

		// テキスト配列読み込み
		string dramaTxtName = "Data/Drama/";
		if (_partName == "C") {
			dramaTxtName += "main0-Cv01";
		}
		else {
			dramaTxtName += "main0-Dv01";
		}
		_curDramaTxt = Resources.Load(dramaTxtName) as TextAsset;
		// Touch blocking is switched off in this class only by the DisableTouchBlock command.
		_panelTutorial.LoadDramaData(_curDramaTxt.text, curChapterNo.ToString());
		_panelTutorial.EnableTouchBlock(true);


		// クエストリストの表示制御：使わないパーツはoff
		TutorialManager.TutorialStep curStep = TutorialManager.GetCurrentTutorialStep();
		// Steps 7 or below and steps 11 to 13 hide the quest list; for example, step 12 sets
		// false, while steps 8 to 10 and 14 set true.
		if (((int)curStep <= 7) ||
			((int)curStep > 10 && (int)curStep < 14) )
		{
			_showQuestList = false;
		}
		else {
			_showQuestList = true;
		}


		// ステートをWaitLoadへ
		_state = TutorialSeqState.WaitLoad;

		return;
	}


	//--------------------
	// シーケンス状態取得
	public TutorialSeqState GetTutorialState()
	{
		return _state;
	}


	//--------------------
	// ポインタを隠す
	public void DismissPointer(bool restoreCollider)
	{
		// ドラマのポインタを非表示
		_panelTutorial.HidePointer();

		// アクティブ操作有効の場合は、ピッキング深度を戻す
		if (restoreCollider) {
			// With restoreCollider true, the z saved by DisableInputExcept is written back;
			// _activeCollider is kept, so EnableCurrentCollider can lift it again.
			if (_activeCollider != null) {
				Vector3 center = _activeCollider.center;
				center.z = _colliderDepth;
				_activeCollider.center = center;
			}
		}

		return;
	}


	//--------------------
	// ポインタをもとの位置に戻す→台詞進行開始
	public void EnableCurrentCollider(bool setPointer)
	{
		// アクティブ操作有効になっていなければ何もしない
		if (_activeCollider == null) {
			return;
		}

		// ピッキング深度を手前に
		Vector3 center = _activeCollider.center;
		// Uses the same -50 as DisableInputExcept but saves nothing, so _colliderDepth keeps the
		// value saved when the collider was chosen.
		center.z = -50f;
		_activeCollider.center = center;


		// ポインタの配置を直す
		if (setPointer) {
			// Re-sends the panel's current pointer position, keeping only x and y.
			Vector3 picPos = _panelTutorial.GetPointerLocalPosition();
			_panelTutorial.SetPointer(new Vector2(picPos.x, picPos.y));
		}

		return;
	}


	//--------------------
	// マップシーケンスのチュートリアル部分終了時
	public void EndMapTutorial()
	{
		// ステートを更新
		_state = TutorialSeqState.None;

		// パネル破棄
		if (_panelTutorial != null) {
			// With the state None, Update does nothing, and the null panel makes OnTapGUI return
			// early; a later StartTutorial builds a new panel.
			_panelTutorial.gameObject.SetActive(false);
			NGUITools.Destroy(_panelTutorial.gameObject);
			_panelTutorial = null;
		}

		return;
	}


	//--------------------------------------------------------
	// OnTapGUI
	public void OnTapGUI()
	{
		// パネルクラスの生成チェック
		if (_panelTutorial == null) {
			return;
		}

		// ドラマのポインタアクションを消す
		_panelTutorial.HidePanel();

		// アクティブ操作が有効なら無効に戻す
		if (_activeCollider != null) {
			// Every tap writes the saved depth back, even when no hold is set.
			Vector3 center = _activeCollider.center;
			center.z = _colliderDepth;
			_activeCollider.center = center;
		}


		switch (_state) {
		case TutorialSeqState.None:
		case TutorialSeqState.DramaEnd:
		case TutorialSeqState.WaitLoad:
			break;


		default:
			// The drama is resumed without clearing _isHolding or _holdCommand; CheckStepEnd
			// clears them, and only when the drama has ended.
			if ((_isHolding == true) && (_holdCommand == "UserInput")) {
				_panelTutorial.ResumeTutorialEvent();
				CheckStepEnd();
			}
			break;
		}

		return;
	}


	//--------------------------------------------------------
	// ステップ終了を判定
	void CheckStepEnd()
	{
		// 終了かどうかをprojectから取得
		if (_panelTutorial.IsEnd()) {
			// 状態更新
			_state = TutorialSeqState.DramaEnd;

			// TutorialStepのチャプター番号更新判断
			TutorialManager.NextChapter();

			// The step is read after NextChapter has run.
			TutorialManager.TutorialStep curStep = TutorialManager.GetCurrentTutorialStep();


			// 基本はステップカウントするが、ドラマを止める箇所ではステップを進めない
			bool nextSequence = true;


			// アニメーション中のドラマ切り替えは、このタイミングで行う
			if ((curStep == TutorialManager.TutorialStep.TownEvent_IntroToMainQuest) ||
				(curStep == TutorialManager.TutorialStep.TownEvent_ChapterInfo) ||
				(curStep == TutorialManager.TutorialStep.TownEvent_HelperActive) )
			{
				// ステータスを、セリフの途中段階に引き戻し
				// ドラマ指示のない状態で [すぐに次の操作] を行うと、OnTapGUIコール時に終了判定を行い、チャプター変更的問題が発生するため
				nextSequence = false;

				// ドラマ再読み込み→立ち絵変更
				int curChapterNo = TutorialManager.GetCurrentChapterNo();
				// The same drama text is reloaded with the updated chapter number, and WaitLoad
				// makes Update restart the event once textures are ready.
				_panelTutorial.LoadDramaData(_curDramaTxt.text, curChapterNo.ToString());
				_state = TutorialSeqState.WaitLoad;
			}
			// ユーザーインタラクションの場合
			else if ((_isHolding == true) && (_holdCommand == "UserInput")) {
				// ストップ状態更新
				_isHolding = false;
				_holdCommand = string.Empty;

				// ステップ判定しない
				nextSequence = false;
			}


			// シーケンスカウント開始
			if (TutorialManager.IsTutorialSequence()) {
				// nextSequence is false after a reload or a UserInput hold and true otherwise; it
				// is passed on only when TutorialManager reports a tutorial sequence.
				TutorialManager.NextTutorialSequence(nextSequence);
			}
		}

		return;
	}


	//--------------------------------------------------------
	// シーケンスコマンド
	void SequenceCommand(object param)
	{
		// コマンド受付
		string command = (string)param;
		TutorialCommand cmdNo;
		try {
			// Enum.Parse is case-sensitive and also accepts numeric strings, so "1" maps to
			// BringMainMenu.
			cmdNo = (TutorialCommand)Enum.Parse(typeof(TutorialCommand), command);
		}
		catch (ArgumentException) {
			cmdNo = TutorialCommand.Error;
		}


		// コマンド個別処理
		switch (cmdNo) {
		// クエストリストを表示
		case TutorialCommand.BringQuestList:
			// The static flag stays true from here on, whatever StartTutorial chose.
			_showQuestList = true;
			_seqMap.BringQuestListIn();
			break;


		// メインメニューを表示
		case TutorialCommand.BringMainMenu:
			_seqMap.BringMainMenuIn();
			break;


		// ドラマパネルを隠す
		case TutorialCommand.HidePanel:
			_panelTutorial.HidePanel();
			break;


		// ドラマパネルのタッチブロック解消
		case TutorialCommand.DisableTouchBlock:
			_panelTutorial.EnableTouchBlock(false);
			break;


		// 共通ダイアログ
		case TutorialCommand.ShowCommonDialog:
			CreateCommonDialog();
			break;
		}
		return;
	}


	//--------------------------------------------------------
	// ポインタを指定の位置に表示する
	void SetPointerIcon(string keyword)
	{
		Vector2 screenPos = Vector2.zero;
		// Icon world positions are multiplied by the inverse of the UI root's y scale; with a
		// scale of 0.0025, a world x of 1 becomes 400.
		float viewRatio = 1f / _uiRoot.localScale.y;


		// 指定位置取得
		PointCommand cmdNo;
		try {
			cmdNo = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
		}
		catch (ArgumentException) {
			cmdNo = PointCommand.Error;
		}
		// Recorded even when parsing fails, so CreateCommonDialog picks its message from the
		// latest pointer keyword.
		_lastPtCmd = cmdNo;


		// 座標補正用
		bool hasBar		= false;	// ボタンインは左に20pixel固定
		bool hasClose	= false;	// 閉じるボタンは右にドラマポインタ同等を固定


		// 指定位置が見つかればポインタ配置
		switch (cmdNo) {
		// ターゲットアイコン（主に移動）
		case PointCommand.TargetIcon:
			GameObject targetIconObj = _seqMap.GetCurrentTargetIcon();
			if (targetIconObj == null) {
				break;
			}
			Vector3 targetIconPos = targetIconObj.transform.position;
			targetIconPos *= viewRatio;

			// The pointer sits 40 left of and 120 above the scaled icon; an icon at (100, 50)
			// yields (60, 170).
			screenPos.x = targetIconPos.x - 40f;
			screenPos.y = targetIconPos.y + 120f;
			break;


		// ランドマークアイコン（主に移動）
		case PointCommand.LandmarkIcon:
			QuestDigest qd = DataManager.quest.nextMainQuest;
			// Spot 1 is used when there is no next main quest; otherwise that quest's place_id
			// picks the landmark.
			int spotNo = 1;
			if (qd != null) {
				spotNo = qd.place_id;
			}
			GameObject landmarkIconObj = _seqMap.GetLandmarkIcon(spotNo);
			if (landmarkIconObj == null) {
				break;
			}
			Vector3 landmarkIconPos = landmarkIconObj.transform.position;
			landmarkIconPos *= viewRatio;

			screenPos.x = landmarkIconPos.x - 30f;
			screenPos.y = landmarkIconPos.y + 30f;
			break;


		// クエストエリア
		case PointCommand.MainQuest:
			// Fixed UI coordinates, not scaled by the root.
			screenPos.x = -51;
			screenPos.y = 113;
			break;

		// ※サブ系は存在しない
		// クエスト進捗
		case PointCommand.QuestStep:
			screenPos.x = 210;
			screenPos.y = 112;
			break;

		// クエストボーナス
		case PointCommand.QuestBonus:
			screenPos.x = 382;
			screenPos.y = 99;
			break;


		// バータブ
		case PointCommand.BarButton:
			screenPos.x = -310;
			screenPos.y = -13;
			hasBar = true;
			break;

		// 閉じるボタン
		case PointCommand.ExitButton:
			screenPos.x = 380;
			screenPos.y = 267;
			hasClose = true;
			break;


		// パーティメニュー
		case PointCommand.PartyMenu:
			// Menu button positions are used as returned, without the root scale applied to icons,
			// with 30 added to y.
			Vector3 partyPos = _seqMap.GetMenuBtnPos(PanelMainMenu.MainMenuType.Party);
			screenPos.x = partyPos.x;
			screenPos.y = partyPos.y + 30f;
			break;
		// アルカナサブメニュー・パーティ
		case PointCommand.ArcanaSubParty:
			Vector3 partySubPos = _seqMap.GetMenuBtnPos(PanelMainMenu.MainMenuType.Party, PanelMainMenu.ArcanaSubMenu.Party);
			screenPos.x = partySubPos.x;
			screenPos.y = partySubPos.y + 30f;
			break;


		// 合成メニュー
		case PointCommand.ComposeMenu:
			Vector3 composePos = _seqMap.GetMenuBtnPos(PanelMainMenu.MainMenuType.Party);
			screenPos.x = composePos.x;
			screenPos.y = composePos.y + 30f;
			break;
		// アルカナサブメニュー・合成
		case PointCommand.ArcanaSubCompose:
			Vector3 composeSubPos = _seqMap.GetMenuBtnPos(PanelMainMenu.MainMenuType.Party, PanelMainMenu.ArcanaSubMenu.Compose);
			screenPos.x = composeSubPos.x;
			screenPos.y = composeSubPos.y + 30f;
			break;


		// プレゼントボックス
		case PointCommand.PresentIcon:
			screenPos.x = 413;
			screenPos.y = -254;
			break;
		}
		// Called for every keyword, so an Error or a missing icon puts the pointer at (0, 0).
		_panelTutorial.SetPointer(screenPos, hasBar, hasClose, false);


		return;
	}


	//--------------------------------------------------------
	// コリジョンを落とす
	void DisableInputExcept(string keyword)
	{
		// 指定位置取得
		PointCommand cmdNo;
		try {
			cmdNo = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
		}
		catch (ArgumentException) {
			cmdNo = PointCommand.Error;
		}


		// 操作対象の初期化
		_activeCollider = null;
		_colliderDepth	= 0f;


		BoxCollider[] boxCollider;
		GameObject obj = null;


		// 指定位置が見つかればポインタ配置
		switch (cmdNo) {
		// ターゲットアイコン（主に移動）
		case PointCommand.TargetIcon:
			obj = _seqMap.GetCurrentTargetIcon();
			if (obj == null) {
				break;
			}

			boxCollider = obj.transform.GetComponentsInChildren<BoxCollider>(true);
			if (boxCollider != null) {
				// Takes the first BoxCollider found under the icon, including inactive children.
				_activeCollider = boxCollider[0];
			}
			break;

			
		// ランドマークアイコン（主に移動）
		case PointCommand.LandmarkIcon:
			QuestDigest qd = DataManager.quest.nextMainQuest;
			int spotNo = 1;
			if (qd != null) {
				spotNo = qd.place_id;
			}
			obj = _seqMap.GetLandmarkIcon(spotNo);
			if (obj == null) {
				break;
			}

			boxCollider = obj.transform.GetComponentsInChildren<BoxCollider>(true);
			if (boxCollider != null) {
				_activeCollider = boxCollider[0];
			}
			break;


		// クエストエリア
		case PointCommand.MainQuest:
			obj = _seqMap.GetMainQuestItem();
			if (obj == null) {
				break;
			}
			QuestListItem qItem = obj.GetComponent<QuestListItem>();
			if (qItem != null) {
				_activeCollider = qItem.GetBtnCollider();
			}
			else {
				_activeCollider = null;
			}
			break;

		// バータブ
		case PointCommand.BarButton:
			obj = _seqMap.GetBarButton();
			if (obj == null) {
				break;
			}
			_activeCollider = obj.GetComponent<BoxCollider>();

			// バータブのボタンを有効化
			UIButton barBtn = obj.GetComponent<UIButton>();
			barBtn.isEnabled = true;
			break;

		// 閉じるボタン
		case PointCommand.ExitButton:
			obj = _seqMap.GetExitButton();
			_activeCollider = obj.GetComponent<BoxCollider>();

			// 閉じるボタンを有効化
			UIButton backBtn = obj.GetComponent<UIButton>();
			backBtn.isEnabled = true;
			break;


		// パーティメニュー
		case PointCommand.PartyMenu:
			obj = _seqMap.GetMenuBtnObj(PanelMainMenu.MainMenuType.Party);
			_activeCollider = obj.GetComponent<BoxCollider>();

			// クリック範囲を有効化する
			UIButton partyMenu = obj.GetComponent<UIButton>();
			partyMenu.isEnabled = true;
			break;

		// アルカナサブメニュー・パーティ
		case PointCommand.ArcanaSubParty:
			obj = _seqMap.GetMenuBtnObj(PanelMainMenu.MainMenuType.Party);
			// ※メインのクリック範囲はここで落とさないと、サブメニューの押下を外側で拾ってしまう
			UIButton partyButton = obj.GetComponent<UIButton>();
			partyButton.isEnabled = false;

			// コンテンツ自体を無効化する
			_seqMap.SetMenuContentsAllEnable(PanelMainMenu.MainMenuType.Party, false);


			FooterMenuItem menuItem = _seqMap._mainMenu._footerMenuItems[1];	// ここで使うパーティは常に1
			FooterSubMenuItem subMenuItem = menuItem.GetSubMenu()._items[0];	// チュートリアルパートの一つめは常にアルカナ
			_activeCollider = subMenuItem.GetButtonCollider();

			// ボタンコンテンツを有効化
			subMenuItem.SetEnable(true);
			break;


		// 合成メニュー
		case PointCommand.ComposeMenu:
			FooterMenuItem composeItem = _seqMap._mainMenu._footerMenuItems[1];	// ここで使うパーティは常に1
			_activeCollider = composeItem.GetButtonCollider();

			// ※ボタンそのものはメニュー有効化で押せるようになっているので、デプスとブローだけを変更する
			composeItem.SetButtonEnable(true);
			break;

		// アルカナサブメニュー・合成
		case PointCommand.ArcanaSubCompose:
			obj = _seqMap.GetMenuBtnObj(PanelMainMenu.MainMenuType.Party);
			// ※メインのクリック範囲はここで落とさないと、サブメニューの押下を外側で拾ってしまう
			UIButton composeButton = obj.GetComponent<UIButton>();
			composeButton.isEnabled = false;

			// コンテンツ自体を無効化する
			_seqMap.SetMenuContentsAllEnable(PanelMainMenu.MainMenuType.Party, false);


			FooterMenuItem subMenuItem2 = _seqMap._mainMenu._footerMenuItems[1];	// ここで使うパーティは常に1
			FooterSubMenuItem subMenuItem3 = subMenuItem2.GetSubMenu()._items[2];	// チュートリアルパートの二つめはアルカナだが、サブメニューの二つ目は合成
			_activeCollider = subMenuItem3.GetButtonCollider();

			// ボタンコンテンツを有効化
			subMenuItem3.SetEnable(true);
			break;


		// プレゼントアイコン
		case PointCommand.PresentIcon:
			obj = _seqMap.GetPresentIcon();
			_activeCollider = obj.GetComponent<BoxCollider>();
			break;
		}

		// ピッキング深度を手前に
		if (_activeCollider != null) {
			Vector3 center = _activeCollider.center;
			// The original z is saved before -50 replaces it, so OnTapGUI and DismissPointer can
			// restore it; if no collider was found, _colliderDepth stays 0.
			_colliderDepth = center.z;
			center.z = -50f;
			_activeCollider.center = center;
		}


		return;
	}


	//--------------------------------------------------------
	// ストップコマンド
	void HoldTutorialDrama(string cmd)
	{
		// A new hold replaces any earlier one; Update, OnTapGUI and CheckStepEnd release it by
		// matching the command string.
		_isHolding = true;
		_holdCommand = cmd;
		return;
	}


	//--------------------------------------------------------
	// 共通ダイアログを表示
	void CreateCommonDialog()
	{
		// A new dialog is created on each call and dismissed in its own callback.
		GameObject obj = NGUITools.AddChild(this.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();

		string msg = string.Empty;
		// After the ExitButton pointer the reward notice is shown; any other keyword gives the
		// home-screen notice.
		if (_lastPtCmd == PointCommand.ExitButton) {
			msg = "プレゼントボックスに\n";
			msg += "チュートリアルクリア報酬が届きました。\n";
			msg += "プレゼントは画面右下のプレゼントボックスアイコンから\n";
			msg += "受け取ることが出来ます。";
		}
		else {
			msg = "クエストの続きやイベント情報などは、\n";
			msg += "ホーム画面で確認することができます";
		}

		dialog.SetCommonDialog((bool ret) => {
			// The callback can run after this component is destroyed; Unity's overloaded null
			// check then returns before any field is used.
			DebugUtils.Assert((this != null), "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}

			SoundManager.GetSePlayer().PlaySE("SE_FIX");

			dialog.Dismiss(true);
			dialog = null;

			// After ExitButton, the end-message flag is set and SeqMap.EndTutorial runs before the
			// drama resumes.
			if (_lastPtCmd == PointCommand.ExitButton) {
				TutorialManager._showTutorialEndMsg = true;
				_seqMap.EndTutorial();		// 終了時
			}


			// ポインタを移動して画面を再開させる
			_panelTutorial.ResumeTutorialEvent();
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		dialog.SetOKButtonTxt("OK");

		return;
	}
}
