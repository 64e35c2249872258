/*
 * Handles the map screen's follow-up actions after dialog choices, its one-off notice popups, and
 * the accessors that report panel states and buttons to outside callers. Many notices go through a
 * single shared _commonDialog: CreateCommonDialog reuses it while the reference is set, the
 * callback dismisses it and nulls it, and _notifyMode is advanced by NextNotifyMode when the
 * notice opens and often again when it closes. _state records the current map phase and is
 * switched here when effects, fades or the quest jump panel start. Fade transitions do their panel
 * teardown and setup inside the transition callback, after FinishTransition. ClearMapStaticValues
 * resets the static map position and selection fields, and it runs before the game returns to the
 * title.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class SeqMap : MonoBehaviour
{
	// EXPアップウインドウの表示　処理
	private void ShowExpUpWindow()
	{
		// Only the area map and quest selection phases may show the window; for any other _state
		// the method returns without creating it.
		if( (_state != MapSeqState.AreaMap) && (_state != MapSeqState.SelectQuest) )
			return;

		// 世界地図からクエスト選択時はＡＰで「選択項目」チェック中か
		if (_state == MapSeqState.SelectQuest) {
			// During quest selection, the window is skipped while the area map panel is in its
			// CheckAP state.
			if (_panelAreaMap.GetCurrentState () == PanelAreaMap.AreaMapState.CheckAP) {
				return;
			}
		}
		CreateExpUpWindow();
	}

	// EXPアップウインドウの削除　処理
	private void DissmissExpUpWindo()
	{
		// 経験値２０％アップのアナウンス機能追加
		if(_notifyMode == NotifyMode.FirstExpBonusInfoShow){
			// Closing advances the notice sequence only when the window was opened as the first
			// EXP bonus notice; in any other mode _notifyMode is left unchanged.
			_notifyMode = NextNotifyMode();
		}

		// _expUpWindow is dereferenced without a null check, so this must only run while a window
		// exists; nulling the reference afterwards lets a later call create a new one.
		Object.DestroyObject(_expUpWindow.gameObject);
		_expUpWindow = null;
	}


	// 宝箱フタ開き　処理
	private void OpenTreasureBox(ItemDetail item)
	{
		// The treasure box panel is built lazily from its prefab under _nullItemGetEffect and
		// reused by later calls.
		if(_treasureBox == null){
			GameObject nullObj = NGUITools.AddChild(_nullItemGetEffect, Resources.Load("2D/Prefab/Common/Panel_TreasureBox") as GameObject);
			nullObj.name = "Panel_TreasureBox";
			_treasureBox = nullObj.GetComponent<ItemTreasureBox>();
		}
		_treasureBox.Initialize(item,true,false);
		_treasureBox.StartAnimation(0f,true);
		// Enabling _touchBlock together with the TreasureOpen state makes SeqMap_OnFingerDown
		// ignore taps while the box animation plays.
		_state = MapSeqState.TreasureOpen;

		_touchBlock.enabled = true;
		_mainMenu.StandBy();
	}
	// アイテム獲得エフェクト　処理
	private void CreateItemGetEffect(ItemDetail item)
	{
		// Uses the same lazy create-once pattern as the treasure box, under the same
		// _nullItemGetEffect parent.
		if(_panelGetItem == null){
			GameObject nullObj = NGUITools.AddChild(_nullItemGetEffect, Resources.Load("2D/Prefab/Map/Panel_GetItem") as GameObject);
			nullObj.name = "Panel_GetItem";
			_panelGetItem = nullObj.GetComponent<PanelGetItem>();
		}

		// アイテムごとに処理を分岐
		// 宝箱とクリアで言葉を変える
		string message = string.Empty;
		// Only _currentMapType picks the text: an area map reports a treasure box, and every other
		// map type reports a quest clear reward.
		if(_currentMapType == MapType.Area){
			message = "宝箱を手に入れました！";
		}else{
			message = "クエストクリアの報酬を手に入れました！";
		}

		_panelGetItem.InitEffect(item,message);
		_panelGetItem.SetEffect();
		_state = MapSeqState.ItemGetEffect;
	}

	// APを回復する（キャンセルする）
	private void RecoverAPCancel()
	{
		// The overload that takes a sound name plays the cancel sound before it closes the dialog.
		DismissCommonDialog("SE_CANCEL");
		// When _shopPurchased is true the current selection is kept. Otherwise the panel that
		// matches _state clears its selection, and during the tutorial the current tutorial
		// collider is turned back on.
		if(_shopPurchased == false){
			if(_state == MapSeqState.AreaMap){
				_panelAreaMap.ClearSelectedState();
			}else if(_state == MapSeqState.SelectQuest){
				_panelTown.ClearSelectedState();
			}
			if(SequenceManager.IsTutorial()){
				_mapTutorial.EnableCurrentCollider(true);
			}
		}
	}

	// APを使う
	private void UseAP()
	{
		DismissCommonDialog();
		// The action depends on _state. The area map runs its target. Quest selection runs a time
		// attack for casino quests and a normal quest for the rest. In any other state the method
		// only closes the dialog.
		if(_state == MapSeqState.AreaMap){
			_panelAreaMap.ExecTarget();
		}else if(_state == MapSeqState.SelectQuest){
			if(_selectedQuest.is_casino){
				_panelTown.ExecTimeAttack();
			}else{
				_panelTown.ExecQuest();
			}
		}
	}

	// ドラゴンソウルを使う
	private void UseSoul()
	{
		DismissCommonDialog();
		_panelTown.ExecRaid();
	}

	// ドラゴンソウルを使う前に一旦キャンセルする
	private void UseSoulCancel()
	{
		// Unlike the other handlers here, this one leaves the common dialog open and only brings
		// the raid window back.
		_panelTown.BringBackRaidWindow();
	}

	// ドラゴンソウルを回復する（キャンセルする）
	private void RecoverSoulCancel()
	{
		DismissCommonDialog();
		if(_shopPurchased == false){
			_panelTown.ClearSelectedState();
		}
	}

	// 誘いの扉を開く
	private void UseChallengeRecover()
	{
		DismissCommonDialog();
		_panelTown.ExecUzu();
	}


	// 挑戦の鍵を回復する（キャンセルする）
	private void RecoverChallengeKeyCancel()
	{
		DismissCommonDialog();
		if(_shopPurchased == false){
			_panelTown.ClearSelectedState();
		}
		// The Uzu selection in DataManager and the local _selectedUzu are cleared whatever the
		// value of _shopPurchased.
		DataManager.Uzu.ClearSelectedUzuInfo ();
		_selectedUzu = null;
	}

	// 征服ステージ選択
	private void SelectConquestStage()
	{
		DismissCommonDialog();
		_panelTown.RecoverCPEnd();
	}

	// 依頼メダル回復する（キャンセルする）
	private void RecoverBraveCancel()
	{
		DismissCommonDialog();
		if(_shopPurchased == false){
			// This cancel clears the conquest state rather than the general selection cleared by
			// the other recover-cancel handlers.
			_panelTown.ClearConquestState();
		}
	}

	// 救援リングを回復する（キャンセルする）
	private void RecoverDawnCancel()
	{
		DismissCommonDialog();
		if(_shopPurchased == false){
			_panelTown.ClearSelectedState();
		}
	}



	// 汎用ダイアログの作成
	private void CreateCommonDialog()
	{
		// At most one common dialog is held at a time. Because a non-null _commonDialog is reused,
		// a caller that needs a new dialog must dismiss it and null it first, as waitPurchaseCheck
		// does.
		if(_commonDialog == null){
			GameObject nullObj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			nullObj.name = "Panel_Common";
			_commonDialog = nullObj.GetComponent<PanelCommonDialog>();
		}
	}
	// 汎用ダイアログの破棄　
	private void DismissCommonDialog()
	{
		// An empty name makes the overload below skip the sound and only close the dialog.
		DismissCommonDialog(string.Empty);
	}
	private void DismissCommonDialog(string seName)
	{
		// seName is read through Length, so it must not be null; the parameterless overload passes
		// string.Empty for this reason.
		if(seName.Length > 0){
			SoundManager.GetSePlayer().PlaySE(seName);
		}

		// Once the reference is cleared, later calls only play the optional sound and do nothing
		// else.
		if(_commonDialog != null){
			_commonDialog.Dismiss(true);
			_commonDialog = null;
		}
	}


	// サイドカバーの表示切替
	private void SetSideCover(bool set)
	{
		// Only the first cover is checked, and both covers are assumed to share one active state;
		// the array needs at least two entries.
		if(_sideCover[0].activeSelf != set){
			_sideCover[0].SetActive(set);
			_sideCover[1].SetActive(set);
		}
	}

	/// <summary>
	/// Tap handler: when the main menu is expanded, a tap that hits no MapButton collider sends the
	/// menu back to standby.
	/// </summary>
	private void SeqMap_OnFingerDown( int fingerIndex, Vector2 fingerPos )
	{
		// メニュー展開していないorタッチブロック中は何もしない
		if(_mainMenu.IsMenuIn() == false || _touchBlock.enabled == true){
			return;
		}
		// チュートリアル中も何もしない
		if(SequenceManager.IsTutorial() == true){
			return;
		}

		// The tap is cast as a ray from _camera. A hit on a MapButton-tagged collider leaves the
		// menu as it is, while a miss or any other hit falls through to StandBy.
		RaycastHit hit;
		if (Physics.Raycast(_camera.ScreenPointToRay(fingerPos), out hit) == true)
		{
			// MapButtonタグか？
			if(hit.collider.tag == "MapButton"){
				return;
			}
		}

		_mainMenu.StandBy();
	}

	// スタティック変数クリア
	static public void ClearMapStaticValues()
	{
		// These statics keep their values across scene changes, so they are reset here.
		// showUpdateMasterData calls this before it changes to TitleTop, and only outside the
		// tutorial.
		_currentMapType = MapType.World;
		_currentAreaID = -1;
		_currentTownID = -1;
		_isArea = false;

		DataManager.totalwar.clientData.selected_target_id = -1;

		_selectedQuestId = -1;
		_selectedConquestId = 0;
		_execMode = TownExecMode.Quest;
		_showNextMainInfo = false;
		_showNextChainInfo = false;
		_showNextCoverInfo = false;
		_showNextSideInfo = false;
		_checkReloginAfter = false;

		PanelQuickInfo.onShow = false;
		PanelAreaMap._setRouteOpenEffect = false;

		// PaenlTownスタティック変数クリア
		PanelTown.ClearStaticValues();
	}
	// 総力戦イベントエフェクトの設定
	public void SetTotalWarEventEffect(bool enable)
	{
		_panelAreaMap.SetTotalWarEventEffect(enable);
	}

	public void SelectTotalWarTarget( int targetID )
	{
		// 未選択に戻す
		_selectedQuest = null;
		_selectedRaidInfo = null;
		_selectedConquest = null;
		_selectedTotalWarTargetInfo = DataManager.totalwar.targetdata.getTargetInfo( targetID );
		_selectedUzu = null;
		
		DataManager.totalwar.clientData.selected_target_id = targetID;
		_execMode = TownExecMode.TotalWar;
		
		_mainMenu.Dismiss();
		
		// FadeWait holds the sequence during the fade. The transition callback then finishes the
		// fade, dismisses whichever panels exist and builds the helper selection.
		_state = SeqMap.MapSeqState.FadeWait;
		SequenceManager.StartTransition(TransitionType.Fade, delegate()
		{
			SequenceManager.FinishTransition();
			//　ヘルパーリストの作成へ
			if (_panelAreaMap != null) _panelAreaMap.Dismiss();
			if (_panelTown != null) _panelTown.Dismiss(false);

			CreateHelperSelect();
		});
	}

	private void CreateCharaQuestJump()
	{
		// A new panel is instantiated on every call with no reuse check. This SeqMap's GameObject
		// is passed to Initialize.
		GameObject nullObj = NGUITools.AddChild(_nullCharaQuest, Resources.Load("2D/Prefab/Map/Panel_CharaQuest") as GameObject);
		_charaQuestJump = nullObj.GetComponent<PanelCharaQuestJump>();
		_charaQuestJump.Initialize(gameObject);

		_state = MapSeqState.SelectCharaQuestJump;
	}

	private void SelectCharaQuestJump()
	{
		_mainMenu.Dismiss();
		
		_state = SeqMap.MapSeqState.FadeWait;
		SequenceManager.StartTransition(TransitionType.Fade, delegate()
		                                {
			SequenceManager.FinishTransition();

			// The rest of the teardown runs inside the fade callback, so the screen is covered
			// while the objects are destroyed.
			_btnCharaQuest.cachedGameObject.SetActive(false);
			_gameInfo.SetActive(false);


			//世界地図移動時の破棄
			if(_panelWorldMap != null){
				// 世界ごとの地図に移る
				_currentAreaID = _panelWorldMap.GetSelectedArea();
				// ワールドマップ削除
				_panelWorldMap.DestroyWorldMap();
				_panelWorldMap = null;
			}

			// マップの削除
			if (_panelAreaMap != null) 
			{
				// マップのアイテムを破棄
				_panelAreaMap.DestroyMapItems();

				// 戻るボタンを非表示
				_btnExit.cachedGameObject.SetActive(false);
				// Each optional area overlay is deactivated, destroyed through NGUITools and then
				// nulled, so later null checks treat it as gone.
				_nullRaidBossItem.SetActive(false);
				_nullConquestItem.SetActive(false);
				_nullCoverIcon.SetActive(false);

				if(_areaCompState != null){
					_areaCompState.gameObject.SetActive(false);
					NGUITools.Destroy(_areaCompState.gameObject);
					_areaCompState = null;
				}
				if(_casinoState != null){
					_casinoState.gameObject.SetActive(false);
					NGUITools.Destroy(_casinoState.gameObject);
					_casinoState = null;
				}
				if(_casinoInfo != null){
					_casinoInfo.gameObject.SetActive(false);
					NGUITools.Destroy(_casinoInfo.gameObject);
					_casinoInfo = null;
				}
				if(_panelTotalWar != null){
					_panelTotalWar.setAllActive(false);
					NGUITools.Destroy(_panelTotalWar.gameObject);
					_panelTotalWar = null;
				}
				if(_areaConquestState != null){
					_areaConquestState.gameObject.SetActive(false);
					NGUITools.Destroy(_areaConquestState.gameObject);
					_areaConquestState = null;
				}
				if(_uzu != null){
					_uzu.gameObject.SetActive(false);
					NGUITools.Destroy(_uzu.gameObject);
					_uzu = null;
				}
				if(_conquestIcon != null){
					// The conquest and EXP-up icons are only hidden, not destroyed, so they stay
					// available for reuse.
					_conquestIcon.ShowInfomation(false);
				}
				if(_expUpIcon != null){
					_expUpIcon.gameObject.SetActive(false);
				}
			}

			// エリア移動ウインドウの生成
			CreateCharaQuestJump();
		});
	}

	/// <summary>
	/// Receives a JSON message when the post-video view closes. A try_post of 0 records NotPost, a
	/// value of 1 starts posting, and any other value changes nothing.
	/// </summary>
	private void DismissingPostVideoViewCallback(string message)
	{
		Debug.Log(message);
		var dict = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
		lobiCollbackElement element = new lobiCollbackElement();
		MiniJSON.Json.ToObject(element, dict);
		
		if (element.try_post == 0)
		{
			DataManager.record.postType = PostType.NotPost;
		}
		else if (element.try_post == 1) 
		{
			RecWrapper recWrapper = DataManager.record.getRecWrapper();
			// If both the record's ex ID and the player's stored ID are present, the post is sent
			// directly with status 0. Otherwise an ex ID is requested first, and signup follows
			// when that request succeeds.
			if(recWrapper.hasExID() && DataManager.user.player.lobi_exid!= null && DataManager.user.player.lobi_exid.Length > 0) 
			{
				DataManager.accessor.sendLobiPost(delegate(DP_RESULT res)
				                                  {
					if (res == DP_RESULT.OK)
					{
						DataManager.record.postType = PostType.Post;
					}
					else
					{
						//失敗
						//一旦何も起こさない
					}
					SequenceManager.ShowProgressIcon(false);
				},0);
				
				// The progress icon is shown right after the request starts, and the request
				// callback hides it again.
				SequenceManager.ShowProgressIcon(true);
			}
			else
			{
				
				DataManager.accessor.requestExID(delegate (DP_RESULT res)
				                                 {
					if(res == DP_RESULT.OK)
					{
						// The callback method is named by the string
						// LobiSignupWithBaseNameCallbackPost, which matches the public
						// string-taking method below.
						Kayac.Lobi.SDK.LobiCoreAPIBridge.SignupWithBaseName(name,"LobiSignupWithBaseNameCallbackPost",DataManager.user.player.name,
						                                                    DataManager.record.EncriptedExid,
						                                                    DataManager.record.InitialVector);
						
					}
					else
					{
						//何か失敗。
						//signupにはバリエーションはあるが、あきらめて何もしない。
						SequenceManager.ShowProgressIcon(false);
					}
				});
				
				// On the failure path of the request, the callback hides the icon itself. The
				// success path leaves hiding the icon to the later signup callback.
				SequenceManager.ShowProgressIcon(true);
			}
		}
	}

	private void DummyLobiSignupWithBaseNameCallback(string message)
	{
	}

	/// <summary>
	/// 投稿アップ当たり判定つき
	/// </summary>
	/// <param name="message"></param>
	public void LobiSignupWithBaseNameCallbackPost(string message)
	{
		var dict = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
		
		// status_code is preset to -1 before the JSON fields are copied in, and it is passed to
		// sendLobiPost below.
		responceLog mess = new responceLog();
		//とりあえず-1　でいれておけばいいや
		mess.status_code = -1;
		MiniJSON.Json.ToObject(mess , dict);
		
		// errorがなければ
		if(mess.error == null || mess.error.Length == 0)
		{ //成功も失敗も同一
			DataManager.accessor.sendLobiExID(delegate (DP_RESULT res)
			                                  {
				SequenceManager.ShowProgressIcon(false);
			});
			SequenceManager.ShowProgressIcon(true);
		}
		
		// Up to two requests can be in flight at once, and each callback hides the shared progress
		// icon.
		DataManager.accessor.sendLobiPost(delegate(DP_RESULT res)
		                                  {
			if (res == DP_RESULT.OK)
			{
				DataManager.record.postType = PostType.Post;
			}
			else
			{
				//失敗
				//一旦何も起こさない
			}
			SequenceManager.ShowProgressIcon(false);
		},mess.status_code);
		SequenceManager.ShowProgressIcon(true);
	}

	/// <summary>
	/// 投稿アップ当たり判定なし
	/// </summary>
	/// <param name="message"></param>
	public void LobiSignupWithBaseNameCallbackNotPost(string message)
	{
		var dict = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
		
		responceLog mess = new responceLog();
		//とりあえず-1　でいれておけばいいや
		mess.status_code = -1;
		MiniJSON.Json.ToObject(mess , dict);
		
		// This variant sends the ex ID without checking error and never sends a post.
		DataManager.accessor.sendLobiExID(delegate (DP_RESULT res)
		                                  {
			SequenceManager.ShowProgressIcon(false);
		});
		SequenceManager.ShowProgressIcon(true);
	}


	// ヘルパー選択のみのリストを開く
	public void BringQuestListIn()
	{
		// The quest list is reset before it is brought in, so it opens with fresh contents.
		_panelTown.ResetQuestList();
		_panelTown.BringInList();
	}
	// メインメニューパネルをかんたんヘルプの後に開く
	public void BringMainMenuIn()
	{
		_mainMenu.BringIn();
	}

	// マップのシーケンス状態を返す
	public MapSeqState GetMapSeqState()
	{
		return _state;
	}
	// ワールドマップのパネル状態を返す
	public PanelHome.HomeState GetWorldMapState()
	{
		if(_panelWorldMap == null){
			// Max is returned as the marker for no world map panel. The two getters below follow
			// the same convention.
			return PanelHome.HomeState.Max;
		}
		return _panelWorldMap.GetCurrentState();
	}

	// エリアマップのパネル状態を返す
	public PanelAreaMap.AreaMapState GetAreaMapState()
	{
		if(_panelAreaMap == null){
			return PanelAreaMap.AreaMapState.Max;
		}
		PanelAreaMap.AreaMapState state = _panelAreaMap.GetCurrentState();
		// While the area map texture is loading, the state is reported as PlayingEffects whatever
		// the panel's own state is.
		if(_panelAreaMap.IsLoadingTexture()){
			state = PanelAreaMap.AreaMapState.PlayingEffects;
		}
		return state;
	}
	// 拠点パネルのパネル状態を返す
	public PanelTown.LandmarkState GetTownState()
	{
		if(_panelTown == null){
			return PanelTown.LandmarkState.Max;
		}
		PanelTown.LandmarkState state = _panelTown.GetCurrentState();
		// While the town background is loading, the state is reported as PlayingEffects in the
		// same way.
		if(_panelTown.IsLoadingBG()){
			state = PanelTown.LandmarkState.PlayingEffects;
		}
		return state;
	}
	// アクティブなターゲットアイコンを返す
	public GameObject GetCurrentTargetIcon()
	{
		if(_panelAreaMap != null){
			return _panelAreaMap.GetActiveTargetIcon();
		}
		return null;
	}
	// 指定場所のアイコンを返す
	public GameObject GetLandmarkIcon(int placeID)
	{
		if(_panelAreaMap != null){
			// Null is returned when there is no area map or no icon for placeID.
			LandmarkIcon icon = _panelAreaMap.GetLandmarkIcon(placeID);
			if(icon != null){
				return icon.gameObject;
			}
		}
		return null;
	}
	// メインクエストアイテムを返す
	public GameObject GetMainQuestItem()
	{
		if(_panelTown != null){
			return _panelTown.GetMainQuestItem();
		}
		return null;
	}
	// 起動バーのボタンを返す
	public GameObject GetBarButton()
	{
		if(_panelTown != null){
			return _panelTown.GetBarButton();
		}
		return null;
	}
	// 強制的にエリアマップ場所が非アクティブになっている時アイテムドロップなどで使用不可にしたい
	public void SetDisableExitButton(bool disable)
	{
		_disableExitButton = disable;
	}
	// エリアから出るボタンを返す
	public GameObject GetExitButton()
	{
		return _btnExit.cachedGameObject;
	}
	// メインメニューのボタンの座標を返す
	public Vector3 GetMenuBtnPos(PanelMainMenu.MainMenuType type)
	{
		return _mainMenu.GetMenuPos(type);
	}
	// メインメニューのボタンオブジェクトを返す
	public GameObject GetMenuBtnObj(PanelMainMenu.MainMenuType type)
	{
		return _mainMenu.GetMenuBtnObj(type);
	}
	// メインメニューのサブボタンの座標を返す
	public Vector3 GetMenuBtnPos(PanelMainMenu.MainMenuType type,PanelMainMenu.ArcanaSubMenu subMenu)
	{
		return _mainMenu.GetMenuPos(type,subMenu);
	}
	// メインメニューのサブボタンオブジェクトを返す
	public GameObject GetMenuBtnObj(PanelMainMenu.MainMenuType type,PanelMainMenu.ArcanaSubMenu subMenu)
	{
		return _mainMenu.GetMenuBtnObj(type,subMenu);
	}
	// 全コンテンツ強制活性化
	public void SetMenuContentsAllEnable(PanelMainMenu.MainMenuType type, bool enable)
	{
		_mainMenu.SetMenuContentsAllEnable(type, enable);
	}
	// プレゼント アイコン取得
	public GameObject GetPresentIcon()
	{
		if (_gameInfo != null) {
			return _gameInfo.GetPresentIcon();
		}
		return null;
	}


	// チュートリアル終了
	public void EndTutorial()
	{
		// The progress icon covers the login request. Unity's overloaded equality makes this ==
		// null true once the SeqMap is destroyed, so a late callback stops there. Otherwise it
		// advances the tutorial, sets OldLoginBonus and runs CheckNotification.
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.startLogin(delegate(DP_RESULT res)
		                                {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}			TutorialManager.NextTutorialSequence(false);
			_notifyMode = NotifyMode.OldLoginBonus;
			
			CheckNotification();
		}, true);
	}

	// 「チュートリアル終了しました」ダイアログ
	private void showTutorialEndMsg()
	{
		string message = "以上でチュートリアルは終了となります。\n";
		message += "お疲れ様でした！\n\n";
		message += "クエストの続きは、ホーム画面右の\n";
		message += "世界地図から遊ぶことができます";
		
		CreateCommonDialog();
		// Pressing OK plays the confirm sound, closes the dialog, sets _bAfterLoginBonus and
		// advances the notice mode.
		_commonDialog.SetCommonDialog(delegate(bool ret)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			_bAfterLoginBonus = true;
			_notifyMode = NextNotifyMode();
		},PanelCommonDialog.TitleType.None,string.Empty,message,true,false);
		_commonDialog.SetOKButtonTxt("OK");
		// The mode advances once when the dialog opens and once more when OK is pressed.
		_notifyMode = NextNotifyMode();
	}

	private void showPurchaseCheck()
	{
		// Unfinished purchase transactions are committed before the waiting dialog opens.
		PurchaseDelegate.ExecTransactionCommit();	// 未完了の場合コミット処理を行う必要がある

		CreateCommonDialog();
		// The callback does nothing. waitPurchaseCheck later dismisses this dialog and replaces
		// it.
		_commonDialog.SetCommonDialog(delegate(bool sel)
		{
			return;
		},PanelCommonDialog.TitleType.None,string.Empty,"未完了の購入処理を行っています。\nしばらくお待ちください。",false,false);
		_notifyMode = NextNotifyMode();
	}


	/// <summary>
	/// The outcomes are checked in this order: a plugin error, no transactions still committing,
	/// and an ERROR purchase status. If none holds, nothing changes and the waiting dialog stays
	/// open.
	/// </summary>
	private void waitPurchaseCheck()
	{
		if (PurchasePlugin.isIAPError()) {
			string message = PurchasePlugin.getIAPErrorMessage();
			// The error values are read before clearIAPError and shown as code-response-total; for
			// example, 2, 5 and 1 display as 2-5-1.
			int iapecode = PurchasePlugin.getIAPErrorCode();
			int iapersponce =  PurchasePlugin.getIAPErrorCodeResponse();
			int iapetotal = PurchasePlugin.getIAPErrorTotal();
			PurchasePlugin.clearIAPError();
			_notifyMode = NextNotifyMode();
			// The waiting dialog is dismissed and nulled first, because CreateCommonDialog would
			// otherwise reuse it instead of building the result dialog.
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool sel)
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_notifyMode = NextNotifyMode();
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
			},PanelCommonDialog.TitleType.None,string.Empty,"購入処理にエラーが発生しました。\n下記エラーコードを添えて\n「各種お知らせ」よりお問い合わせください。\nエラーコード:"+iapecode + "-" + iapersponce + "-" + iapetotal,true,false);
			_commonDialog.SetOKButtonTxt("OK");
		} else if (PurchaseDelegate.GetCommitingNum () <= 0){
			_notifyMode = NextNotifyMode();
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool sel)
				{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
					_commonDialog.Dismiss(true);
					_commonDialog = null;
					_notifyMode = NextNotifyMode();
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
				},PanelCommonDialog.TitleType.None,string.Empty,"購入処理を終了しました。",true,false);
			_commonDialog.SetOKButtonTxt("OK");
		}
		else if(PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.ERROR)
		{
			_notifyMode = NextNotifyMode();
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool sel)
				                              {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_notifyMode = NextNotifyMode();
				SoundManager.GetSePlayer().PlaySE("SE_FIX");				
			},PanelCommonDialog.TitleType.None,string.Empty,"購入処理にエラーが発生しました。\n「各種お知らせ」よりお問い合わせください。",true,false);
			_commonDialog.SetOKButtonTxt("OK");
		}
	}

	// 「アプリが更新されています。」
	private void showNeedAppUpdate()
	{
		CreateCommonDialog();
		string storeImformation = "アプリが更新されています。\n"+AppInit.StoreName+"でバージョンアップしてください。";

		// A non-empty server error message replaces the default store text.
		if (!string.IsNullOrEmpty(AppInit.serverErrorMsg)) {
			storeImformation = AppInit.serverErrorMsg;
		}

		_commonDialog.SetCommonDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			// OK opens the store URL. This callback neither closes the dialog nor advances the
			// mode.
			Application.OpenURL(AppInit.StoreURL);
		},PanelCommonDialog.TitleType.Texture,"com_gui_Caption_Caution",storeImformation,true,false);
		_commonDialog.SetOKButtonTxt("アップデート");
		_notifyMode = NextNotifyMode();
	}

	// 「ゲームデータの更新があります」
	private void showUpdateMasterData(bool cancelEnable)
	{
		CreateCommonDialog();
		string message = "ゲームデータの更新があります\n更新のため、一度ゲームを終了します\n\nタイトル画面から、ゲームを再開してください";
		cancelEnable = false;
		_commonDialog.SetCommonDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// OK clears the map statics (outside the tutorial) and returns to TitleTop. The other
			// choice only advances the mode.
			if(sel){
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				// タイトルでログインするのでクリアしておく
				if(SequenceManager.IsTutorial() == false){
					ClearMapStaticValues();
				}
				SequenceManager.ChangeSequence ("TitleTop");
			}
			else
			{
				_notifyMode = NextNotifyMode();
			}
		},PanelCommonDialog.TitleType.Texture,"com_gui_Caption_Caution",message,true,cancelEnable);
		_commonDialog.SetOKButtonTxt("OK");
		_notifyMode = NextNotifyMode();
	}

	// 「スキルで　AP" + _earning.recoverAP + " ポイント回復しました。」
	private void showRecoverAPSkill()
	{
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// 一応ゼロを代入しておく
			DataManager.battle.earning.recoverAP = 0;
			_notifyMode = NextNotifyMode();
		},PanelCommonDialog.TitleType.None,string.Empty,"アビリティの効果でＡＰが " + DataManager.battle.earning.recoverAP + " ポイント回復しました。",true,false);
		_commonDialog.SetOKButtonTxt("OK");
		_notifyMode = NextNotifyMode();
	}

	//バトルで任意のアイテムドロップ
	private void showRandomDropItem()
	{
		// The type, ID and amount of the drop are read once here. The message later reads val
		// again from DataManager.
		TreasureKind itemType = DataManager.battle.earning.randomDropItem.type;
		int itemID = DataManager.battle.earning.randomDropItem.id;
		int itemValue = DataManager.battle.earning.randomDropItem.val;

		string iconAtlasName = string.Empty;
		string itemName = string.Empty;
		string titleText = string.Empty;
		string itemPostfix = "個";
		PanelCommonDialog.TitleType dialogTitleType = PanelCommonDialog.TitleType.None;
		
		//タイトルテキストが載っていたらそれを表示したいのでそちらへ切り替え
		if (DataManager.battle.earning.randomDropItem.text != null &&
		    DataManager.battle.earning.randomDropItem.text.Length > 0)
		{
			dialogTitleType = PanelCommonDialog.TitleType.CommonBase;
			titleText = DataManager.battle.earning.randomDropItem.text;

		}

		// アイコンと表示用文字列（ジョブ名なしのもの）を取得する
		ItemTreasureBox.GetIconName(itemType, itemID, itemValue, out iconAtlasName, out itemName);
		
		//報酬にジョブ名を付けたい場合
		string itemNameWithJob = itemName;
		
		//単位を付けたい場合は下記の通り記述する
		if (itemType == TreasureKind.item && itemID == 10){                                    // ゴールドの場合
			itemPostfix = "Ｇ";
		}
		else if (itemType == TreasureKind.item && (itemID == 11 ||itemID == 12  || itemID == 15|| itemID == 20|| itemID == 7|| itemID == 8 || itemID == 9|| itemID == 32 || itemID == 36||(1001 <= itemID && itemID < 1018)))        // 枚数で数えるアイテムの場合
		{
			itemPostfix = "枚";
		}
		else if (itemType == TreasureKind.item && itemID == 17) {                              // ポイントの場合
			itemPostfix = "pts";
		}
		else if (itemType == TreasureKind.chara_rf) {										   // 英霊イベント報酬
			// For this kind the job name is appended after a separator when reinforcement data
			// exists, and the suffix stays 個.
			charaReinParam reinParam = DataManager.chara.getReinforce(itemID);
			if (reinParam != null){
				itemNameWithJob = itemName +"・"+ ItemTreasureBox._jobTypeName[(int)reinParam.jobtype] ;
			}
		}
		else
		{
			itemPostfix = "個";
		}

		// ダイアログを作成し処理を行う
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			// ID and amount are zeroed only after the dialog closes. The message was built
			// earlier, so an amount of 3 with item ID 10 still reads 3Ｇ.
			DataManager.battle.earning.randomDropItem.id = 0;
			DataManager.battle.earning.randomDropItem.val = 0;
			_notifyMode = NextNotifyMode();
		},dialogTitleType,titleText,itemNameWithJob+"を\n" + DataManager.battle.earning.randomDropItem.val + itemPostfix + "獲得しました。",true,false);
		_commonDialog.SetOKButtonTxt("OK");
		_notifyMode = NextNotifyMode();
	}

	//ニュース通知
	private void showLoginNews()
	{
		// The web panel is instantiated without a parent. Any existing web dialog is dismissed
		// first and then replaced by the new one.
		GameObject nullObj = Object.Instantiate( Resources.Load("2D/Prefab/Common/Panel_Web") ) as GameObject;
		nullObj.name = "Panel_Web";
		if(_webDialog != null){
			_webDialog.Dismiss(true);
		}
		_webDialog = nullObj.GetComponent<PanelWebDialog>();
		
		//webview.URL
		_webDialog.SetWebViewDialog(delegate(bool sel)
		{
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			// The callback returns early when _webDialog has already been cleared.
			if(_webDialog == null){
				// シェイク中にはいる場合も
				return;
			}
			_webDialog.Dismiss(true);
			_webDialog = null;
			_notifyMode = NextNotifyMode();
		},"お知らせ",DataManager.accessor.getWebURL("web/info") );
		// 確認表示済み
		DataManager.session.setNewsShown();
		_notifyMode = NextNotifyMode();
	}

	//定期特設ニュース
	private void showSpecialNews()
	{
		GameObject nullObj = Object.Instantiate( Resources.Load("2D/Prefab/Common/Panel_Web") ) as GameObject;
		nullObj.name = "Panel_Web";
		if(_webDialog != null){
			_webDialog.Dismiss(true);
		}
		_webDialog = nullObj.GetComponent<PanelWebDialog>();
		
		//webview.URL
		_webDialog.SetWebViewDialog(delegate(bool sel)
		                            {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) {
				return;
			}
			if(_webDialog == null){
				// シェイク中にはいる場合も
				return;
			}
			_webDialog.Dismiss(true);
			_webDialog = null;
			// Closing the special news sets _notifyMode straight to LoginNews instead of advancing
			// with NextNotifyMode.
			_notifyMode = NotifyMode.LoginNews;
		},"お知らせ",DataManager.accessor.getWebURL("web/info/news?id=" + DataManager.gameinfo.information.id) );

		// 特設お知らせ表示時間をセットしておく
		PlayerPrefs.SetInt("SpecialInformation",DataManager.gameinfo.information.time);
		
		// 確認表示済み
		DataManager.session.setNewsShown();
		_notifyMode = NextNotifyMode();
	}
}
