/*
 * Builds and switches the map screen between its world, area and town views, and handles the taps
 * that move between them. CreateMap does the building: it makes each panel prefab once and reuses
 * it, shows or hides event overlays for the kind of town, sets _state and decides whether to
 * replay the BGM. The selection and exit handlers change the shared _currentMapType,
 * _currentAreaID and _currentTownID fields and then call CreateMap, often inside a fade-transition
 * callback. Other handlers dismiss the town panel and set _state to TownAnimWait instead. Callers
 * must set _currentMapType to the target view first and pass the view being left as lastMapType.
 */
using UnityEngine;

using Ionic.Zip;



public partial class SeqMap : MonoBehaviour
{
	/// <summary>
	/// Builds the view named by _currentMapType. lastMapType is the view being left; it decides
	/// whether the town entry animates and whether the BGM is replayed.
	/// </summary>
	private void CreateMap(MapType lastMapType) {
		// マップ作成
		switch(_currentMapType) {
		case MapType.World:
			// ワールドマップ作成
			if (_panelWorldMap == null) {
				// The panel is made only on the first visit and kept in the field, so later visits
				// only run Initialize on it.
				GameObject panel = NGUITools.AddChild(_nullWorldMap, Resources.Load("2D/Prefab/Map/Panel_Home") as GameObject);
				panel.name = "Panel_Home";
				_panelWorldMap = panel.GetComponent<PanelHome>();
			}
			_panelWorldMap.Initialize(gameObject);

			_mainMenu.StandBy();

			// 非表示
			_btnExit.cachedGameObject.SetActive(false);
			_btnCharaQuest.cachedGameObject.SetActive(false);
			_nullRaidBossItem.SetActive(false);
			_nullConquestItem.SetActive(false);
			_nullCoverIcon.SetActive(false);

			// Going to the world map destroys these event overlays and nulls their fields. The
			// Town branch only deactivates them.
			if(_areaCompState != null) {
				_areaCompState.gameObject.SetActive(false);
				NGUITools.Destroy(_areaCompState.gameObject);
				_areaCompState = null;
			}

			if(_casinoState != null) {
				_casinoState.gameObject.SetActive(false);
				NGUITools.Destroy(_casinoState.gameObject);
				_casinoState = null;
			}

			if (_casinoInfo != null) {
				_casinoInfo.gameObject.SetActive(false);
				NGUITools.Destroy(_casinoInfo.gameObject);
				_casinoInfo = null;
			}

			if(_panelTotalWar != null) {
				_panelTotalWar.setAllActive(false);
				NGUITools.Destroy(_panelTotalWar.gameObject);
				_panelTotalWar = null;
			}


			if (_areaConquestState != null) {
				_areaConquestState.gameObject.SetActive(false);
				NGUITools.Destroy(_areaConquestState.gameObject);
				_areaConquestState = null;
			}

			if(_uzu != null) {
				_uzu.gameObject.SetActive(false);
				NGUITools.Destroy(_uzu.gameObject);
				_uzu = null;
			}

			// The conquest icon object is kept here; only its information display is hidden.
			if(_conquestIcon != null) {
				_conquestIcon.ShowInfomation(false);
			}

			if(_expUpIcon != null) {
				_expUpIcon.gameObject.SetActive(false);
			}

			_state = MapSeqState.WorldMap;
			break;

		case MapType.Area:
			// エリアマップ作成
			if(_panelAreaMap == null) {
				GameObject panel = NGUITools.AddChild(_nullAreaMap, Resources.Load("2D/Prefab/Map/Panel_AreaMap") as GameObject);
				panel.name = "Panel_AreaMap";
				_panelAreaMap = panel.GetComponent<PanelAreaMap>();
			}
			_panelAreaMap.CreateAreaMap(_currentAreaID);

			_btnExit.cachedGameObject.SetActive(true);
			_exitBtnSprite.spriteName = "main_gui_logo_Tophe_01";
			_exitBtnSprite.MakePixelPerfect();

			_nullRaidBossItem.SetActive(true);
			_nullConquestItem.SetActive(true);
			_nullConquestInfo.SetActive(true);
			// The cover icon is turned on only outside the cover event's own area. In that area it
			// is left as it was, not turned off.
			if (_currentAreaID != DataManager.gameinfo.cover.area_id) {
				_nullCoverIcon.SetActive(true);
			}

			// In a cover event area the area name and exp-up icon are hidden and the chara-quest
			// button is forced off. Otherwise the button shows only if chara quests exist.
			if(isCoverEventArea) {
				InitCoverInfo();
				_panelAreaMap.HideAreaName(true);
				if(_expUpIcon != null) {
					_expUpIcon.gameObject.SetActive(false);
				}
				SetVisibleCharaQuestButton(false);
			} else {
				_panelAreaMap.HideAreaName(false);
				if(_areaCompState != null) {
					_areaCompState.gameObject.SetActive(false);
				}
				SetVisibleCharaQuestButton(true);
			}
			_state = MapSeqState.AreaMap;
			break;

		case MapType.Town:
			// エリアマップ作成
			if(_currentAreaID >= 0 ) {
				if(_panelAreaMap == null) {
					GameObject panel = NGUITools.AddChild(_nullAreaMap, Resources.Load("2D/Prefab/Map/Panel_AreaMap") as GameObject);
					panel.name = "Panel_AreaMap";
					_panelAreaMap = panel.GetComponent<PanelAreaMap>();
				}
				_panelAreaMap.CreateAreaMap(_currentAreaID);
			}

			// 街作成
			if(_panelTown == null) {
				GameObject panel = NGUITools.AddChild(_nullTown, Resources.Load("2D/Prefab/Map/Panel_Town") as GameObject);
				panel.name = "Panel_Town";
				_panelTown = panel.GetComponent<PanelTown>();
			}
			_panelTown.Initialize(_currentAreaID, _currentTownID);

			// The entry animation runs only when coming from another view type, and never for the
			// town whose ID is _uzuTownID. For example, Area to Town gives true, and Town to Town
			// gives false.
			bool isAnim = false;
			if(lastMapType != MapType.Town) {
				// エリアからは街への出現にアニメーションを追加しておく
				isAnim = true;
			}
			if(_currentTownID == _uzuTownID)
			{
				isAnim = false;
			}
			_panelTown.BringIn( isAnim );

			if(_currentAreaID < 0 ) {
				_exitBtnSprite.spriteName = "main_gui_logo_Tophe_01";
				SequenceManager.FinishTransition();
			} else {
				_exitBtnSprite.spriteName = "main_gui_logo_Maphe_01";
			}
			_exitBtnSprite.MakePixelPerfect();

			// 「職業クエスト可能」ボタン非表示
			_btnCharaQuest.cachedGameObject.SetActive(false);

			// A normal casino town hides all event items and puts the main menu on standby.
			if (isNormalCasinoTown) {
				_nullRaidBossItem.SetActive(false);
				_nullConquestItem.SetActive(false);
				_nullConquestInfo.SetActive(false);
				_nullCoverIcon.SetActive(false);
				_mainMenu.StandBy();
			} else {
				_nullRaidBossItem.SetActive(true);
				_nullConquestItem.SetActive(true);
				_nullConquestInfo.SetActive(true);
				if (_currentAreaID != DataManager.gameinfo.cover.area_id) {
					_nullCoverIcon.SetActive(true);
				}
			}

			// イベントかどうかで表示を分ける
			if(isCoverEventArea) {
				// 総力戦
				InitCoverInfo();
				// The branches are tested in order, so if several flags hold, cover event beats
				// raid, conquest, total war, casino and uzu.
				if (_panelAreaMap != null) {
					_panelAreaMap.HideAreaName(true);
				}
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(false);
				_panelTown.HideCasinoLogo(true);
			}
			else if(isRaidTown) {
				// 魔神討伐
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(false);
				_panelTown.HideCasinoLogo(true);

				// A raid town also sets up cover info, but only when a cover event exists and is
				// playable.
				if(DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.isPlayable)
					InitCoverInfo();
			}
			else if(isConquestTown) {
				// 討伐戦
				InitConquestInfo();
				if(_conquestIcon != null) {
					_conquestIcon.ShowInfomation(false);
				}
				if (_panelAreaMap != null) {
					_panelAreaMap.HideAreaName(true);
				}
				_panelTown.HidePlaceName(true);
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(true);
				_panelTown.HideCasinoLogo(true);
			}
			else if(isTotalWarTown) {
				// -1 is passed when no total war target has been chosen.
				InitTotalWarInfo(_selectedTotalWarTargetInfo != null ? _selectedTotalWarTargetInfo.target_id : -1);
				if (_panelAreaMap != null) {
					_panelAreaMap.HideAreaName(true);
				}
				_panelTown.HidePlaceName(true);
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(true);
				_panelTown.HideCasinoLogo(true);

				_nullRaidBossItem.SetActive(false);
				_nullConquestItem.SetActive(false);
				_nullConquestInfo.SetActive(false);
				_nullCoverIcon.SetActive( false );
				_gameInfo.SetActive( false );
				// A total war town hides every event item and the game info, and fully dismisses
				// the main menu rather than putting it on standby.
				_mainMenu.Dismiss();
				_nullConquestItem.SetActive(false);
			}
			else if(isCasinoTown) {
				// カジノタウン
				InitCasinoInfo();
				_panelTown.HidePlaceName(true);
				_panelAreaMap.HideAreaName(true);
				if(isNormalCasinoTown) {
					_panelTown.HideQuestLogo(true);
					_panelTown.HideCasinoLogo(true);
				}
				else {
					_panelTown.HideQuestLogo(false);
					_panelTown.HideCasinoLogo(true);
				}
			}
			else if(isUzuTown)
			{
				InitUzu();
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(true);
				_panelTown.HideCasinoLogo(true);
				_nullRaidBossItem.SetActive(false);
				_nullConquestItem.SetActive(false);
				_nullConquestInfo.SetActive(false);
				_nullCoverIcon.SetActive( false );
				_mainMenu.StandBy();
			}
			else {
				if (_panelAreaMap != null) {
					_panelAreaMap.HideAreaName(false);
				}
				_panelTown.HidePlaceName(false);
				_panelTown.HideQuestLogo(false);
			}

			// After the branch, each overlay that belongs to a mode other than the current town's
			// is hidden. Overlays for the current mode are left as the branch set them.
			if(_areaCompState != null && !isCoverEventArea) {
				_areaCompState.gameObject.SetActive(false);
			}

			if( _areaConquestState != null && !isConquestTown ) {
				_areaConquestState.gameObject.SetActive( false );
			}

			if(_casinoState != null && !isCasinoTown) {
				_casinoState.gameObject.SetActive( false );
			}

			if ( _conquestIcon != null && !isConquestTown ) {
				_conquestIcon.ShowInfomation( false );
			}

			// The exp-up icon is hidden in any event town. In a plain town its visibility is left
			// unchanged.
			if(_expUpIcon != null) {
				if(isRaidTown || isConquestTown || isCoverEventArea || isTotalWarTown || isCasinoTown || isUzuTown) {
					_expUpIcon.gameObject.SetActive( false );
				}
			}

			_state = MapSeqState.SelectQuest;
			break;
		}

		// The BGM is considered only when the view type changed. Any change to or from World
		// replays it, and so does any Area to Town change. Town to Area replays it for a conquest
		// town, and otherwise only while BGM_FIELD_TOUBATU_01 is playing.
		if (lastMapType != _currentMapType) {
			if (lastMapType == MapType.World || _currentMapType == MapType.World || 
				(
				(isConquestTown && lastMapType == MapType.Town) ||
				(isConquestTown && _currentMapType == MapType.Town)
				)
			)
			{
				PlayBGM();
			}
			else if(!isConquestTown && lastMapType == MapType.Town) {
				if(SoundManager.GetBgmPlayer().IsPlaying("BGM_FIELD_TOUBATU_01"))
				{
					PlayBGM();
				}
			}
			else if (!isConquestTown && _currentMapType == MapType.Town)
			{
				//前マップ進行状態が街向けの場合
				PlayBGM();
			}
		}

		// Outside the tutorial, every build sets the notify mode to CheckEntry.
		if(SequenceManager.IsTutorial() == false) {
			_notifyMode = NotifyMode.CheckEntry;
		}
	}

	/// <summary>
	/// If the raid-end effect is pending, the boss icon's button is hidden and the effect panel is
	/// made once. It gets the owned boss ID and level, this object and the name EndRaidEffect. If
	/// no effect is pending, the raid icon is created and its button shown.
	/// </summary>
	private void CreateRaidEventItem() {
		if(_showRaidBossEffect) {
			// 魔神討伐終了エフェクト
			if(_raidBossIcon != null) {
				_raidBossIcon.ShowButton(false);
			}
			if(_raidBossEffect == null) {
				GameObject obj = NGUITools.AddChild(_nullEventEffect, Resources.Load("2D/Prefab/NetEvent/Panel_RaidBoss_start") as GameObject);
				_raidBossEffect = obj.GetComponent<PanelRaidBossEffect>();
				_raidBossEffect.Initialize(DataManager.raid.ownedBossID, DataManager.raid.ownedBossLV, gameObject, "EndRaidEffect");
			}
		} else {
			CreateRaidBossIcon();
			_raidBossIcon.ShowButton(true);
		}
	}

	/// <summary>
	/// Makes the helper select panel once and shows it. It is initialized from the first selection
	/// that is set, in this order: raid, then conquest, then uzu, then the plain quest. Then the
	/// HUD is hidden and _state becomes SelectHelper.
	/// </summary>
	private void CreateHelperSelect() {
		// ヘルパー選択パネルの作成
		if(_panelHelperSelect == null) {
			GameObject prefab = Resources.Load("2D/Prefab/Map/Panel_HelperSelect") as GameObject;
			GameObject obj = NGUITools.AddChild(_nullHelperSelect, prefab);
			obj.name = "Panel_HelperSelect";
			_panelHelperSelect = obj.GetComponent<PanelHelperSelect>();
		}
		_panelHelperSelect.BringIn();
		if(_selectedRaidInfo != null) {
			_panelHelperSelect.Initialize(gameObject, _selectedRaidInfo.boss_param, _root3D);
		} else if(_selectedConquest != null) {
			_panelHelperSelect.Initialize(gameObject, _selectedConquest, _root3D);
		} else if(_selectedUzu != null) {
			_panelHelperSelect.Initialize(gameObject, _selectedUzu, _root3D);
		} else {
			_panelHelperSelect.Initialize(gameObject, _selectedQuest, _root3D);
		}

		// ボタン類を隠す
		_gameInfo.SetActive(false);
		_btnExit.cachedGameObject.SetActive(false);
		_btnCharaQuest.cachedGameObject.SetActive(false);
		_nullRaidBossItem.SetActive(false);
		_nullConquestItem.SetActive(false);
		_nullConquestInfo.SetActive(false);
		_nullCoverIcon.SetActive(false);

		_state = MapSeqState.SelectHelper;
	}

	/// <summary>
	/// The selected quest ID and total war target are reset to -1 at once, before the fade. The
	/// panel selection and _selectedQuest are cleared inside the fade callback.
	/// </summary>
	private void CloseHelperSelect() {
		if(_panelHelperSelect != null) {
			_panelHelperSelect.DismissPartyCheck();
		}
		_selectedQuestId = -1;
		DataManager.totalwar.clientData.selected_target_id = -1;
		_state = MapSeqState.FadeWait;
		SequenceManager.StartTransition(TransitionType.Fade, () => {
			SequenceManager.FinishTransition();
			if (_currentMapType == MapType.Area) {
				_panelAreaMap.ClearSelectedState();
			} else {
				_panelTown.ClearSelectedState();
			}
			_selectedQuest = null;
			// When _checkReloginAfter is set, the map is not rebuilt. Otherwise it is rebuilt with
			// the same view as lastMapType, so there is no entry animation and no BGM change.
			if (_checkReloginAfter == false) {
				_mainMenu.StandBy();
				_gameInfo.SetActive(true);
				CreateMap(_currentMapType);
			}
		});
	}

	/// <summary>
	/// Returns from the chara-quest jump panel to the area or town chosen by _isArea. Passing World
	/// as lastMapType makes a town entry animate and replays the BGM. The main menu is brought in,
	/// except in conquest and raid towns.
	/// </summary>
	private void SelectedCharaQuestJump() {
		_state = MapSeqState.FadeWait;
		SequenceManager.StartTransition(TransitionType.FadeWait, () => {
			if(_charaQuestJump != null) {
				NGUITools.Destroy(_charaQuestJump.gameObject);
				_charaQuestJump = null;
			}

			_mainMenu.StandBy();
			_gameInfo.SetActive(true);
			if (!isConquestTown && !isRaidTown) {
				_mainMenu.BringIn();
			}
			_currentMapType = (_isArea) ? MapType.Area : MapType.Town;
			CreateMap(MapType.World);
		});
	}

	/// <summary>
	/// Closes the chara-quest jump panel and rebuilds the current view as it was, so the BGM is not
	/// replayed.
	/// </summary>
	private void CloseCharaQuestJump() {
		// ギフト選択パネルを閉じる
		_state = MapSeqState.FadeWait;
		SequenceManager.StartTransition(TransitionType.Fade, () => {
			SequenceManager.FinishTransition();
			if(_charaQuestJump != null) {
				NGUITools.Destroy(_charaQuestJump.gameObject);
				_charaQuestJump = null;
			}
			_mainMenu.StandBy();
			_gameInfo.SetActive(true);
			CreateMap(_currentMapType);
		});
	}

	/// <summary>
	/// The button is shown only when visible is true and chara quests exist; otherwise it is always
	/// hidden.
	/// </summary>
	private void SetVisibleCharaQuestButton(bool visible) {
		// ギフトクエストの有無チェック
		if(PanelCharaQuestJump.HaveCharaQuests()) {
			// ボタンを表示する
			_btnCharaQuest.cachedGameObject.SetActive(visible);
		} else {
			_btnCharaQuest.cachedGameObject.SetActive(false);
		}
	}

	private void OnTapExit() {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		Exit();
	}

	/// <summary>
	/// Exit is ignored while _state is InfoWait.
	/// </summary>
	private void Exit() {

		if(_state == MapSeqState.InfoWait) {
			return;
		}

		switch(_currentMapType) {
		case MapType.Area:
			_state = MapSeqState.FadeWait;
			// Leaving the cover event area with a recorded _lastAreaID goes back to that area. It
			// restarts the Map sequence instead of rebuilding in place, and clears _lastAreaID to
			// -1.
			if (DataManager.gameinfo.cover != null && _currentAreaID == DataManager.gameinfo.cover.area_id && _lastAreaID != -1) {

				_currentAreaID = _lastAreaID;
				_lastAreaID = -1;
				_currentTownID = -1;
				_currentMapType = MapType.Area;

				SequenceManager.ChangeSequence("Map");
			} else {
				// Otherwise, after the fade the area map items are destroyed and the IDs reset to
				// -1. The world map is then built with Area as lastMapType, which replays the BGM.
				SequenceManager.StartTransition(TransitionType.FadeWait, () => {
					_panelAreaMap.DestroyMapItems();
					_currentAreaID = -1;
					_currentTownID = -1;

					_mainMenu.StandBy();
					_currentMapType = MapType.World;
					CreateMap(MapType.Area);
				});
			}
			break;

		case MapType.Town:
			// 巫女ダン街ならデータを消す
			if(_currentTownID == _uzuTownID)
			{
				// Leaving the town whose ID is _uzuTownID discards the selected uzu data.
				DataManager.Uzu.ClearSelectedUzuInfo();
				_selectedUzu = null;
			}

			_currentTownID = -1;
			_btnExit.cachedGameObject.SetActive(false);
			_btnCharaQuest.cachedGameObject.SetActive(false);
			// A town with no parent area goes straight back to the world map behind a fade.
			if(_currentAreaID < 0) {
				// ワールドマップへ戻る
				_state = MapSeqState.FadeWait;
				SequenceManager.StartTransition(TransitionType.Fade, () => {
					SequenceManager.FinishTransition();
					if(_panelTown != null) {
						_panelTown.Dismiss(false);
					}
					_mainMenu.StandBy();
					_currentMapType = MapType.World;
					CreateMap(MapType.Area);
				});
			} else {
				// エリアマップへ戻る
				_panelAreaMap.ClearSelectedState();
				_currentMapType = MapType.Area;

				if(_checkReloginAfter == false) {
					if(_panelTown != null) {
						_panelTown.Dismiss(true);
					}
					if(_areaCompState != null ) {
						_areaCompState.gameObject.SetActive(false);
					}
					if ( _areaConquestState != null ) {
						_areaConquestState.gameObject.SetActive( false );
					}
					if(_casinoState != null) {
						_casinoState.gameObject.SetActive( false );
					}
					if(_casinoInfo != null) {
						_casinoInfo.gameObject.SetActive(false);
					}
					if(_panelTotalWar != null) {
						// The total war panel is destroyed and its target cleared. The other
						// overlays are only deactivated, except the uzu object, which is
						// destroyed.
						GameObject.Destroy(_panelTotalWar.gameObject);
						_panelTotalWar = null;
						_selectedTotalWarTargetInfo = null;
					}
					if(_conquestIcon != null ) {
						_conquestIcon.ShowInfomation( false );
					}
					if(_uzu != null) {
						_uzu.gameObject.SetActive(false);
						NGUITools.Destroy(_uzu.gameObject);
						_uzu = null;
					}

					_mainMenu.StandBy();
					_gameInfo.SetActive(true);

					PlayBGM();

					_state = MapSeqState.TownAnimWait;
				}
			}
			break;
		}

		// チュートリアル中の操作ブロック
		if(SequenceManager.IsTutorial()) {
			// During the tutorial, every exit reports the tap and then disables the exit and
			// chara-quest buttons.
			_mapTutorial.OnTapGUI();
			_btnExit.isEnabled = false;
			_btnExit.UpdateColor(false, true);
			_btnCharaQuest.isEnabled = false;
			_btnCharaQuest.cachedGameObject.SetActive(false);
		}
	}

	private void OnTapCharaQuest() {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		SelectCharaQuestJump();
	}

	/// <summary>
	/// If the raid is not open, only a notice dialog is shown. Closing it destroys the raid icon,
	/// and the view does not change.
	/// </summary>
	private void SelectRaidBoss() {
		// 募集期間が終わっていない人は、終了を知らせるダイアログを出して終了
		if( !DataManager.gameinfo.raid.isOpen)
		{
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool result) =>
				{
					// A destroyed Unity object compares equal to null, so the callback stops if
					// this component was destroyed while the dialog was open.
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					DismissCommonDialog("SE_TOUCH");
					if (_raidBossIcon != null)
					{
						_raidBossIcon.ShowButton(false);
						NGUITools.Destroy(_raidBossIcon.gameObject);
						_raidBossIcon = null;
					}
				}
				, PanelCommonDialog.TitleType.None
				, string.Empty
				, "魔神討伐イベントは終了しました"
				, true
				, false
			);
			_commonDialog.SetOKButtonTxt("OK");

			return;
		}

		switch(_currentMapType) {
		case MapType.Area:
			// From the area map, the static banner-select flag is set and the raid town is built
			// with Area as lastMapType, so its entry animates.
			PanelTown._isRaidBannerSelect = true;

			_currentTownID = _raidBossTownID;

			_btnExit.cachedGameObject.SetActive(false);
			_btnCharaQuest.cachedGameObject.SetActive(false);
			_currentMapType = MapType.Town;
			CreateMap(MapType.Area);
			break;
		case MapType.Town:
			// If the raid town is already shown, the view is left as is. The overlays below are
			// still hidden.
			if(_currentTownID == _raidBossTownID) {
			} else {
				_panelAreaMap.ClearSelectedState();
				_currentTownID = _raidBossTownID;
				if(_checkReloginAfter == false) {
					_panelTown.Dismiss(true);
					_state = MapSeqState.TownAnimWait;
				}
			}
			break;
		}
		// These overlays are hidden whichever branch ran, and the uzu object is destroyed.
		if(_areaCompState != null)
		{
			_areaCompState.gameObject.SetActive(false);
		}
		if(_casinoState != null)
		{
			_casinoState.gameObject.SetActive(false);
		}
		if(_casinoInfo != null)
		{
			_casinoInfo.gameObject.SetActive(false);
		}
		if(_panelTotalWar != null) {
			_panelTotalWar.setAllActive(false);
		}
		if(_areaConquestState != null)
		{
			_areaConquestState.gameObject.SetActive(false);
		}

		if(_uzu != null) {
			_uzu.gameObject.SetActive(false);
			NGUITools.Destroy(_uzu.gameObject);
			_uzu = null;
		}

		if(_conquestIcon != null ) {
			_conquestIcon.ShowInfomation( false );
		}

		if(_expUpIcon != null) {
			_expUpIcon.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// _isSelectConquest stays true while the selection is in progress. It is cleared when the
	/// closed-event dialog is dismissed, on any non-OK result, and after entering from the area
	/// map.
	/// </summary>
	private void SelectConquest() {
		_isSelectConquest = true;
		if(DataManager.conquest.isConquestPlayable() == false) {
			// 募集期間が終わっていない人は、終了を知らせるダイアログを出して終了
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool result) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					DismissCommonDialog("SE_TOUCH");
					// 本当はマップに戻りたいが、・・・
					if (_conquestIcon != null)
					{
						_conquestIcon.ShowButton(false);
						NGUITools.Destroy(_conquestIcon.gameObject);
						_conquestIcon = null;
					}
					// 続行できるように、ダイアログ表示中は、討伐戦関連のUIGameObjectを非アクティブにし
					// 選択できないように変更する。ダイアログが落ちたら、Attackdowndエリアのボタンをアクティブに戻す。
					_isSelectConquest = false;
				}
				, PanelCommonDialog.TitleType.None
				, string.Empty
				, "討伐戦は終了しました"
				, true
				, false
			);
			_commonDialog.SetOKButtonTxt("OK");

			return;
		}

		// The server check runs asynchronously, and the progress icon is shown only after the call
		// has been issued. The callback hides the icon, then either switches to the conquest town
		// or shows a dialog for the two known error codes. Other error codes show nothing.
		DataManager.accessor.conquestCheck((DP_RESULT res) =>
		{
			SequenceManager.ShowProgressIcon(false);
			if (res == DP_RESULT.OK)
			{
				switch (_currentMapType)
				{
					// From the area map, the conquest icon's button is deactivated and the
					// conquest town is built with animation.
					case MapType.Area:
						_currentTownID = _conquestTownID;
						if (_conquestIcon != null)
						{
							_conquestIcon.SetButtonActive(false);
						}
						_btnExit.cachedGameObject.SetActive(false);
						_currentMapType = MapType.Town;
						CreateMap(MapType.Area);
						_isSelectConquest = false;
						break;
					case MapType.Town:
						if (_currentTownID == _conquestTownID)
						{
						}
						else
						{
							// From a different town, the town panel is dismissed and _state
							// becomes TownAnimWait to wait for the animation.
							_panelAreaMap.ClearSelectedState();
							_currentTownID = _conquestTownID;
							_panelTown.Dismiss(true);
							_state = MapSeqState.TownAnimWait;
						}
						break;
				}
				if (_areaCompState != null)
				{
					_areaCompState.gameObject.SetActive(false);
				}
				if (_casinoState != null)
				{
					_casinoState.gameObject.SetActive(false);
				}
				if (_casinoInfo != null)
				{
					_casinoInfo.gameObject.SetActive(false);
				}
				if (_panelTotalWar != null)
				{
					_panelTotalWar.setAllActive(false);
				}
				if (_uzu != null)
				{
					_uzu.gameObject.SetActive(false);
					NGUITools.Destroy(_uzu.gameObject);
					_uzu = null;
				}
			}
			else
			{
				if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED)
				{
					// 募集期間が終わっていない人は、終了を知らせるダイアログを出して終了
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(
						(bool result) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null) return;
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							_commonDialog.Dismiss(true);
							_commonDialog = null;

						}
						, PanelCommonDialog.TitleType.None
						, string.Empty
						, "現在、討伐戦イベントは開催していません。"
						, true
						, false
					);
					_commonDialog.SetOKButtonTxt("OK");
				}
				else if (res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED)
				{
					// 終了済周回クエストが規定回数未満
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(
						(bool result) =>
						{
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
							if (this == null) return;
							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							_commonDialog.Dismiss(true);
							_commonDialog = null;

						}
						, PanelCommonDialog.TitleType.None
						, string.Empty
						, "討伐戦イベントの参加条件を満たしていません。\n指定のクエストをクリアして\n討伐戦の参加条件を満たしてください。"
						, true
						, false
					);
					_commonDialog.SetOKButtonTxt("OK");
				}
				_isSelectConquest = false;
			}
			SequenceManager.ShowProgressIcon(false);
		});
		SequenceManager.ShowProgressIcon(true);
	}

	/// <summary>
	/// Does the same as SelectConquest, with the same playable check, but makes no server call and
	/// switches view at once.
	/// </summary>
	private void SelectConquestTown() {

		_isSelectConquest = true;
		if(DataManager.conquest.isConquestPlayable() == false) {
			// 募集期間が終わっていない人は、終了を知らせるダイアログを出して終了
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(bool result) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					DismissCommonDialog("SE_TOUCH");
                    // 本当はマップに戻りたいが、・・・
                    if (_conquestIcon != null)
					{
						_conquestIcon.ShowButton(false);
						NGUITools.Destroy(_conquestIcon.gameObject);
						_conquestIcon = null;
					}
                    // 続行できるように、ダイアログ表示中は、討伐戦関連のUIGameObjectを非アクティブにし
                    // 選択できないように変更する。ダイアログが落ちたら、Attackdowndエリアのボタンをアクティブに戻す。
                    _isSelectConquest = false;
				}
				, PanelCommonDialog.TitleType.None
				, string.Empty
				, "討伐戦は終了しました"
				, true
				, false
			);
			_commonDialog.SetOKButtonTxt("OK");

			return;
		}

		{
			switch(_currentMapType) {
			case MapType.Area:
				_currentTownID = _conquestTownID;
				if(_conquestIcon != null)
				{
					_conquestIcon.SetButtonActive(false);
				}
				_btnExit.cachedGameObject.SetActive(false);
				_currentMapType = MapType.Town;
				CreateMap(MapType.Area);
				_isSelectConquest = false;
				break;
			case MapType.Town:
				// If the conquest town is already shown, the view is left as is, but the overlays
				// below are still hidden.
				if(_currentTownID == _conquestTownID) {
				} else {
					_panelAreaMap.ClearSelectedState();
					_currentTownID = _conquestTownID;
					_panelTown.Dismiss(true);
					_state = MapSeqState.TownAnimWait;
				}
				break;
			}
			if(_areaCompState != null)
			{
				_areaCompState.gameObject.SetActive(false);
			}
			if(_casinoState != null)
			{
				_casinoState.gameObject.SetActive(false);
			}
			if(_casinoInfo != null)
			{
				_casinoInfo.gameObject.SetActive(false);
			}
			if(_panelTotalWar != null) {
				_panelTotalWar.setAllActive(false);
			}
			if(_uzu != null) {
				_uzu.gameObject.SetActive(false);
				NGUITools.Destroy(_uzu.gameObject);
				_uzu = null;
			}
		}
	}
}
