/*
 * Turns taps on the world map, area map and town panels into scene changes and quest or raid entry
 * requests. Each handler stores what was picked in shared fields (_selectedQuest,
 * _selectedRaidInfo, _selectedConquest, _selectedTotalWarTargetInfo, _selectedUzu, _execMode,
 * _selectedQuestId), then usually dismisses the main menu and sets _state to FadeWait. It then
 * starts a fade whose callback hides the panels and calls CreateHelperSelect. ExecQuest,
 * ExecQuest_sub and ExecRaid send the entry request through DataManager.accessor. On OK they move
 * _state on so the update loop can continue; on error they show an error window, then either
 * reopen helper selection with a cost warning or close it.
 */
using UnityEngine;
using System;

public partial class SeqMap : MonoBehaviour
{
	///////////////////////////////////////////////////
	/// ワールドマップの処理（ワールドマップでのタッチアクション検出）
	///////////////////////////////////////////////////
	private void UpdateWorldMap( PanelHome.HomeState state )
	{
		// States not listed in this switch are ignored, so the world map keeps running unchanged.
		switch( state )
		{
		case PanelHome.HomeState.SelectArea:
			// _state becomes FadeWait before the transition starts, so the sequence stays in its
			// waiting state while the fade runs.
			_state = MapSeqState.FadeWait;
			checkRefreshTmpData();
			// The callback runs when the fade completes; everything that tears down the world map
			// happens inside it, behind the fade.
			SequenceManager.StartTransition( TransitionType.FadeWait, () => {
				// The selected area must be read before DestroyWorldMap on the next line, because
				// the panel reference is cleared right after.
				_currentAreaID = _panelWorldMap.GetSelectedArea();
				_panelWorldMap.DestroyWorldMap();
				_panelWorldMap = null;
                if (!isConquestTown || !isRaidTown) {
                    _mainMenu.BringIn();
                }
				// _currentMapType names the destination while CreateMap is passed the type of the
				// map being left; the area-map handler uses the same pairing (Town and Area).
				_currentMapType = MapType.Area;
				CreateMap( MapType.World );
			} );
			break;

		case PanelHome.HomeState.SelectBanner:
			_state = MapSeqState.FadeWait;
			SequenceManager.StartTransition( TransitionType.FadeWait, () => {
				_panelWorldMap.DestroyWorldMap();
				_panelWorldMap = null;
                if (!isConquestTown && !isRaidTown) {
                    _mainMenu.BringIn();
                }
				// A banner tap returns to the area map or the town, depending on _isArea.
				_currentMapType = (_isArea) ? MapType.Area : MapType.Town;
				CreateMap( MapType.World );
			} );
			break;

		case PanelHome.HomeState.SelectPresent:
			// The tutorial is told about the tap before control moves to the Present sequence.
			if( SequenceManager.IsTutorial() ) {
				_mapTutorial.OnTapGUI();
			}
			// _state is set to Max each time this scene hands control to another sequence.
			_state = MapSeqState.Max;
			SequenceManager.ChangeSequence( "Present" );
			break;

		case PanelHome.HomeState.CoverOpeningDrama:
			_state = MapSeqState.Max;
			SequenceManager.ChangeSequence( "Event", TransitionType.FadeWait );
			break;
		}
	}


	///////////////////////////////////////////////////
	/// エリアマップの処理（エリアマップでのタッチアクション検出）
	///////////////////////////////////////////////////
	private void UpdateAreaMap( PanelAreaMap.AreaMapState state )
	{
		// Same contract as UpdateWorldMap, but for area-map states; any other state does nothing.
		switch( state )
		{
		case PanelAreaMap.AreaMapState.SelectLandmark:
			checkRefreshTmpData();

			if( SequenceManager.IsTutorial() ) {
				_mapTutorial.OnTapGUI();
			}
			
			// The tapped landmark becomes the current town for the town map built below.
			_currentTownID = _panelAreaMap.GetSelectedLandmark();
			// The last town per area is stored under "LastFrom" plus the area ID; for example,
			// area 3 and town 12 store 12 under "LastFrom3". The raid boss town and the uzu town
			// are never stored.
			if( _currentTownID != (int)_raidBossTownID && _currentTownID != _uzuTownID ) {
				// レイド・探索では使用しない
				PlayerPrefs.SetInt( "LastFrom" + _currentAreaID.ToString(), _currentTownID );
			}

			// The exit and character-quest buttons are hidden before the town map is created.
			_btnExit.cachedGameObject.SetActive( false );
			_btnCharaQuest.cachedGameObject.SetActive( false );
			
			_currentMapType = MapType.Town;
			CreateMap( MapType.Area );
			break;
		case PanelAreaMap.AreaMapState.CardNumOver:
			// The panel selection is cleared first so the same landmark can be tapped again after
			// the warning closes.
			_panelAreaMap.ClearSelectedState();
			SetCardNumOverWarning();
			break;

		case PanelAreaMap.AreaMapState.CheckAP:
			// Touches are blocked while the AP check decides which panel action follows.
			_touchBlock.enabled = true;
			_selectedQuest = _panelAreaMap.GetSelectedQuest();

			// Only the quest selection is kept; the other selection fields are nulled so nothing
			// from an earlier choice carries over.
			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;
			
			{
				// The required AP is the quest stamina times the bonus rate, truncated by the int
				// cast: stamina 7 with rate 1.5 gives 10.5, stored as 10; rate 0.5 on stamina 10
				// gives 5.
				float ap_bonus_rate = DataManager.various.GetAPBonus( _selectedQuest.quest_id );
				int ap_bonus_stamina = (int)( _selectedQuest.stamina * ap_bonus_rate );
				
				// With enough AP the panel runs its target; otherwise it switches to its
				// SelectItem flow.
				bool _isEnoughAP = CheckAP( ap_bonus_stamina );
				if( _isEnoughAP ) {
					_panelAreaMap.ExecTarget();
				}
				else {
					_panelAreaMap.SelectItem();
				}
			}
			
			if( SequenceManager.IsTutorial() ) {
				_mapTutorial.OnTapGUI();
			}
			break;
		case PanelAreaMap.AreaMapState.SelectBattleTarget:
			_selectedQuest = _panelAreaMap.GetSelectedQuest();

			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;
			
			// A null quest leaves the state untouched; no transition starts.
			if( _selectedQuest == null ) {
				break;
			}
			_execMode = TownExecMode.Quest;

			{
				// By default the quest goes through a fade and helper selection. During the
				// tutorial, before step ROUGH_START_TUTORIAL_END in enum order, ExecQuest is
				// called directly with no helper.
				bool direct_quest = true;

				if( SequenceManager.IsTutorial() ) {
					TutorialManager.TutorialStep tut = TutorialManager.GetCurrentTutorialStep();
					if( tut < TutorialManager.TutorialStep.ROUGH_START_TUTORIAL_END ) {
						//荒野チュートリアル中
						direct_quest = false;
					}
				}

				// Every map overlay that exists is hidden before leaving the map, so none shows
				// over the helper selection.
				if( _areaCompState != null ) {
					_areaCompState.gameObject.SetActive( false );
				}
				
				if( _casinoState != null ) {
					_casinoState.gameObject.SetActive( false );
				}
				
				if( _casinoInfo != null ) {
					_casinoInfo.gameObject.SetActive( false );
				}

				//うず達成 ADD 2017/06/29
				if( _uzu!=null ) {
					// The uzu overlay is destroyed and its reference cleared, not just hidden, so
					// a later CreateMap has to build it again.
					_uzu.gameObject.SetActive( false );
					NGUITools.Destroy( _uzu.gameObject );
					_uzu = null;
				}

				// 合戦 ADD 2017/10/02
				if( _panelTotalWar != null ) {
					_panelTotalWar.setAllActive( false );
				}

				if( _areaConquestState != null ) {
					_areaConquestState.gameObject.SetActive(false);
				}

                if(_conquestIcon != null)
                {
                    _conquestIcon.ShowInfomation(false);
                }

				if (_expUpIcon != null) {
					_expUpIcon.gameObject.SetActive( false );
				}
				
				if( direct_quest ) {
					// The quest ID is recorded before the fade; the helper-select flow started in
					// the callback uses this selection.
					_selectedQuestId = _selectedQuest.quest_id;
					_mainMenu.Dismiss();
					_state = MapSeqState.FadeWait;
					SequenceManager.StartTransition( TransitionType.Fade, () => {
						// The callback ends the transition itself before dismissing the panels and
						// opening helper selection.
						SequenceManager.FinishTransition();

						if( _quickInfo != null ) {
							_quickInfo.Dismiss();
						}

						if (_expUpWindow != null) {
							_expUpWindow.Dismiss();
						}

						_panelAreaMap.Dismiss();
						CreateHelperSelect();
					} );
				}
				else {
					DebugUtils.Assert( _selectedQuest != null, "SeqMap: Questが選ばれているのに、_selectedQuestがnullです" );

					// The direct path marks the town as returning from a quest and clears the
					// selected helper, so ExecQuest sends helper ID -1.
					PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
					DataManager.battle.selectedHelper = null;
					ExecQuest();
				}
			}
			break;

		case PanelAreaMap.AreaMapState.TreasureGet:
			{
				// The item earned on the area map is shown by OpenTreasureBox.
				ItemDetail item = _panelAreaMap.GetEarnedItem();
				OpenTreasureBox( item );
			}
			break;
		}
	}


	///////////////////////////////////////////////////
	/// タウンの処理（タウンでのタッチアクション検出）
	///////////////////////////////////////////////////
	private void UpdateTown( PanelTown.LandmarkState state )
	{
		// Town-level counterpart of UpdateAreaMap; many branches share its selection reset and
		// overlay cleanup.
		switch( state )
		{
		case PanelTown.LandmarkState.CardNumOver:
			_panelTown.ClearSelectedState();
			SetCardNumOverWarning();
			break;

		case PanelTown.LandmarkState.CheckAP:
			// The town reads its selection as a quest digest, which has the same quest_id and
			// stamina fields used below.
			_selectedQuest = _panelTown.GetSelectedQuestDigest();

			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;
			
			// The quick-info and EXP-up windows are closed before the AP result, so they do not
			// stay over the next panel.
			if( PanelQuickInfo.onShow ) {
				_quickInfo.Dismiss();
			}

			if (_expUpWindow != null && _expUpWindow.gameObject.activeSelf ) {
				_expUpWindow.Dismiss();
			}

			{
				// Same AP formula as the area map: stamina times bonus rate, truncated toward
				// zero.
				float ap_bonus_rate = DataManager.various.GetAPBonus( _selectedQuest.quest_id );
				int ap_bonus_stamina = (int)(_selectedQuest.stamina * ap_bonus_rate );

				bool _isEnoughAP = CheckAP(ap_bonus_stamina);
				if( _isEnoughAP ) {
					// Casino quests go through ExecTimeAttack; all other quests use ExecQuest.
					if( _selectedQuest.is_casino ) {
						_panelTown.ExecTimeAttack();
					}
					else {
						_panelTown.ExecQuest();
					}
				}
				else {
					_panelTown.SelectItem();
				}
			}

			if( SequenceManager.IsTutorial() ) {
				_mapTutorial.OnTapGUI();
			}
			break;

		case PanelTown.LandmarkState.SelectQuest:
			_selectedQuest = _panelTown.GetSelectedQuestDigest();

			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;

			if( _selectedQuest == null ) {
				break;
			}
			_execMode = TownExecMode.Quest;

			{
				bool direct_quest = true;
				if( SequenceManager.IsTutorial() ) {
					TutorialManager.TutorialStep tut = TutorialManager.GetCurrentTutorialStep();
					// The town uses a later tutorial step (REMAIN_LOOK_SEASONAL_BOSS) than the
					// area map as its cut-off for skipping helper selection.
					if( tut < TutorialManager.TutorialStep.REMAIN_LOOK_SEASONAL_BOSS ) {
						//開始直後、荒野チュートリアル中
						direct_quest = false;
					}
				}

				if( _areaCompState != null ) {
					_areaCompState.gameObject.SetActive( false );
				}
				if( _casinoState != null ) {
					_casinoState.gameObject.SetActive( false );
				}
				if( _casinoInfo != null ) {
					_casinoInfo.gameObject.SetActive( false );
				}

				// 合戦 ADD 2017/10/02
				if( _panelTotalWar != null ) {
					_panelTotalWar.setAllActive( false );
				}

				if( _areaConquestState != null ) {
					_areaConquestState.gameObject.SetActive(false);
				}

				//うず達成 ADD 2017/06/29
				if( _uzu!=null ) {
					_uzu.gameObject.SetActive( false );
					NGUITools.Destroy( _uzu.gameObject );
					_uzu = null;
				}

                if(_conquestIcon != null)
                {
                    _conquestIcon.ShowInfomation(false);
                }

				if (_expUpIcon != null) {
					_expUpIcon.gameObject.SetActive( false );
				}

				if( direct_quest ) {
					_selectedQuestId = _selectedQuest.quest_id;
					_mainMenu.Dismiss();
					_state = MapSeqState.FadeWait;
					SequenceManager.StartTransition( TransitionType.Fade, () => {
						SequenceManager.FinishTransition();
						// Both the area map and the town panels are dismissed in the callback, so
						// the town path expects _panelAreaMap to be set.
						_panelAreaMap.Dismiss();
						_panelTown.Dismiss( false );

						if( _quickInfo != null ) {
							_quickInfo.Dismiss();
						}

						if (_expUpWindow != null) {
							_expUpWindow.Dismiss();
						}

						CreateHelperSelect();
					} );
				}
				else {
					DebugUtils.Assert( _selectedQuest != null, "SeqMap: Questが選ばれているのに、_selectedQuestがnullです" );

					PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
					DataManager.battle.selectedHelper = null;
					ExecQuest();
				}
			}
			break;

		case PanelTown.LandmarkState.CheckSoul:
			// The raid info comes from a static on PanelTown, not from the _panelTown instance.
			_selectedRaidInfo = PanelTown.GetSelectedRaidBossInfo();

			_selectedQuest = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;

			// The soul check and item selection run only when a raid boss is actually selected.
			if( _selectedRaidInfo != null ) {
				CheckSoul();
				_panelTown.SelectItem();
			}
			break;

		case PanelTown.LandmarkState.SelectRaid:
			// This branch clears only _selectedQuest; the other selection fields keep their
			// values.
			_selectedRaidInfo = PanelTown.GetSelectedRaidBossInfo();

			_selectedQuest = null;

			if( _selectedRaidInfo != null ) {
				// The raid boss ID is stored in _selectedQuestId, so that field holds a boss ID in
				// raid mode.
				_selectedQuestId = _selectedRaidInfo.boss_id;
				_mainMenu.Dismiss();
				_state = MapSeqState.FadeWait;
				SequenceManager.StartTransition( TransitionType.Fade, () => {
					SequenceManager.FinishTransition();
					// Unlike the quest branches, _execMode is set inside the fade callback, after
					// the fade completes.
					_execMode = TownExecMode.Raid;
					_panelTown.Dismiss( false );
					// The area map can be absent when a raid is entered, hence the null check;
					// overlay cleanup here runs after the fade rather than before it.
					if( _panelAreaMap != null ) {
						_panelAreaMap.Dismiss();
					}

					if( _areaCompState != null ) {
						_areaCompState.gameObject.SetActive( false );
					}
					if( _casinoState != null ) {
						_casinoState.gameObject.SetActive( false );
					}
					if( _casinoInfo != null ) {
						_casinoInfo.gameObject.SetActive( false );
					}
					
					// 合戦 ADD 2017/10/02
					if( _panelTotalWar != null ) {
						_panelTotalWar.setAllActive( false );
					}

					if( _areaConquestState != null ) {
						_areaConquestState.gameObject.SetActive(false);
					}

					//うず達成 ADD 2017/06/29
					if( _uzu!=null ) {
						_uzu.gameObject.SetActive( false );
						NGUITools.Destroy( _uzu.gameObject );
						_uzu = null;
					}

                    if(_conquestIcon != null)
                    {
                        _conquestIcon.ShowInfomation(false);
                    }

					if( _expUpIcon != null ) {
						_expUpIcon.gameObject.SetActive( false );
					}

					if( _quickInfo != null ) {
						_quickInfo.Dismiss();
					}

					if (_expUpWindow != null) {
						_expUpWindow.Dismiss();
					}

					CreateHelperSelect();
                } );
			}
			break;

		case PanelTown.LandmarkState.ExitRaid:
			// Each Exit* state (raid, casino, conquest, time attack, uzu) simply calls Exit.
			Exit();
			break;

		case PanelTown.LandmarkState.SelectCasino:
			_selectedQuest = _panelTown.GetSelectedQuestDigest();

			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;

			if( _selectedQuest == null ) {
				break;
			}
			// The casino path sets its mode and ID and hides only the casino overlays before the
			// fade.
			_execMode = TownExecMode.Casino;
			_selectedQuestId = _selectedQuest.quest_id;
			_mainMenu.Dismiss();

			if( _casinoState != null ) {
				_casinoState.gameObject.SetActive( false );
			}
			if( _casinoInfo != null ) {
				_casinoInfo.gameObject.SetActive( false );
			}

			_state = MapSeqState.FadeWait;
			SequenceManager.StartTransition( TransitionType.Fade, () => {
				SequenceManager.FinishTransition();
				_panelAreaMap.Dismiss();
				_panelTown.Dismiss( false );

				if( _quickInfo != null ) {
					_quickInfo.Dismiss();
				}

				if (_expUpWindow != null) {
					_expUpWindow.Dismiss();
				}

				CreateHelperSelect();
            } );
			break;

		case PanelTown.LandmarkState.ExitCasino:
            Exit();
			break;

        case PanelTown.LandmarkState.CheckBrave:
			// All selections are cleared before CheckBrave, then the panel moves to its item
			// selection.
			_selectedQuest = null;
			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;
			CheckBrave();
			_panelTown.SelectItem();
			break;

        case PanelTown.LandmarkState.SelectConquest:
			_selectedQuest = null;
			_selectedRaidInfo = null;
            // The conquest selection comes from PanelTown statics, but both IDs are taken from
            // DataManager.conquest.execCurrent.base_id.
            _selectedConquest = PanelTown.GetSelectedConquestParam();
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;
            _execMode = TownExecMode.Conquest;
            _selectedConquestId = DataManager.conquest.execCurrent.base_id;
            _selectedQuestId = DataManager.conquest.execCurrent.base_id;
            _mainMenu.Dismiss();

            _state = MapSeqState.FadeWait;
            SequenceManager.StartTransition(TransitionType.Fade, () =>
            {
                SequenceManager.FinishTransition();
                
                // The area map and town panels are null-checked here, so this path works when
                // either is absent.
                if (_panelAreaMap != null)
                {
                    _panelAreaMap.Dismiss();
                }
                if (_panelTown != null)
                {
                    _panelTown.Dismiss(false);
                }

                if (_quickInfo != null)
                {
                    _quickInfo.Dismiss();
                }

                if (_expUpWindow != null)
                {
                    _expUpWindow.Dismiss();
                }

                CreateHelperSelect();
            });
            break;
        case PanelTown.LandmarkState.ExitConquest:
            Exit();
            break;
        case PanelTown.LandmarkState.QuestClear:
            QuestDigest lastQuestDigest = DataManager.quest.lastPlayedQuest;
            // With no last quest or no reward, the handler returns instead of breaking, after
            // putting _state back to SelectQuest.
            if( lastQuestDigest == null || lastQuestDigest.reward == null ) {
                _panelTown.ClearSelectedState();
                
                // 宝箱が表示できない場合、このままだと「クエスト・イベントに到達」
                // と表示されたまま残ってしまいます
                _state = MapSeqState.SelectQuest;
                return;
            } else if( lastQuestDigest.reward != null ) {
                OpenTreasureBox( lastQuestDigest.reward );
            }
            break;

        case PanelTown.LandmarkState.SelectTimeAttack:
			_selectedQuest = _panelTown.GetSelectedQuestDigest();

			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			_selectedUzu = null;
            
            if (_selectedQuest == null) {
                break;
            }
            // Same flow as the casino branch, but with TimeAttack mode.
            _execMode = TownExecMode.TimeAttack;
            _selectedQuestId = _selectedQuest.quest_id;
            _mainMenu.Dismiss();
            if (_casinoState != null) {
                _casinoState.gameObject.SetActive(false);
            }
            if (_casinoInfo != null) {
                _casinoInfo.gameObject.SetActive(false);
            }
            _state = MapSeqState.FadeWait;
            SequenceManager.StartTransition(TransitionType.Fade, () => {
                SequenceManager.FinishTransition();
                _panelAreaMap.Dismiss();
                _panelTown.Dismiss(false);

                if (_quickInfo != null) {
                    _quickInfo.Dismiss();
                }

                if (_expUpWindow != null) {
                    _expUpWindow.Dismiss();
                }

                CreateHelperSelect();
            });
		    break;
        case PanelTown.LandmarkState.ExitTimeAttack:
            Exit();
            break;

		// ==========================================
		// うず達成 added 2017/06/29
		// ------------------------------------------
		case PanelTown.LandmarkState.SelectUzu:
			_selectedQuest = null;
			_selectedRaidInfo = null;
            _selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			// The uzu selection comes from DataManager.Uzu rather than from the town panel.
			_selectedUzu = DataManager.Uzu.GetSelectedUzuInfo();
            _execMode = TownExecMode.Uzu;
            // A positive stage number is used as the ID, otherwise -1: stage 3 gives 3, stage 0
            // gives -1.
            _selectedQuestId = (_selectedUzu._stageNo > 0)? _selectedUzu._stageNo : -1;	// クエストIDは使用しないので、とりあえず別の数値を当てておく
            _mainMenu.Dismiss();
			// The uzu overlay is destroyed before the fade starts, not inside the callback.
			if( _uzu!=null ) {
				_uzu.gameObject.SetActive( false );
				NGUITools.Destroy( _uzu.gameObject );
				_uzu = null;
			}
            _state = MapSeqState.FadeWait;
            SequenceManager.StartTransition(TransitionType.Fade, () =>
            {
                SequenceManager.FinishTransition();
                
                if (_panelAreaMap != null)
                {
                    _panelAreaMap.Dismiss();
                }
                _panelTown.Dismiss(false);

                if (_quickInfo != null)
                {
                    _quickInfo.Dismiss();
                }

                if (_expUpWindow != null)
                {
                    _expUpWindow.Dismiss();
                }

                CreateHelperSelect();
            });
            break;
        case PanelTown.LandmarkState.ExitUzu:
			Exit();
			break;
        case PanelTown.LandmarkState.CheckChallengeKey:
			_selectedQuest = null;
			_selectedRaidInfo = null;
			_selectedConquest = null;
			_selectedTotalWarTargetInfo = null;
			// The key check uses the uzu selection, with all other selections cleared.
			_selectedUzu = DataManager.Uzu.GetSelectedUzuInfo();
			
			if( PanelQuickInfo.onShow ) {
				_quickInfo.Dismiss();
			}

			if (_expUpWindow != null && _expUpWindow.gameObject.activeSelf ) {
				_expUpWindow.Dismiss();
			}

			{
				// The required key count _needUzuKey is checked; if short, a message is shown for
				// that amount and the panel moves to item selection.
				bool _isEnough = IsEnoughUzuChallengeKey( _selectedUzu._needUzuKey );
				if( _isEnough ) {
					_panelTown.ExecUzu();
				}
				else {
					NotEnoughUzuChallengeKey( _selectedUzu._needUzuKey );
					_panelTown.SelectItem();
				}
			}

			// The tutorial is notified after the key check, the same as in the AP branches.
			if( SequenceManager.IsTutorial() ) {
				_mapTutorial.OnTapGUI();
			}
			break;
        // ==========================================
		}
	}


	///////////////////////////////////////////////////
	/// クエスト実行
	///////////////////////////////////////////////////
	private void ExecQuest()
	{
		// When a status-up item is active and the quest is infinite, the player must confirm
		// first. OK runs the same entry code as the else branch below; cancel returns to helper
		// selection with its buttons reset.
		if( DataManager.user.player.onStatusUpAffect && _selectedQuest.is_infinite ) {
			// ONステータスアップアイテム効果賞、クエスト回数制限付きはレコードに記録しない
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(result) =>
				{
					// Unity's overloaded equality makes a destroyed MonoBehaviour compare equal to
					// null, so the callback stops if the scene has been torn down.
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) {
						return;
					}

					DismissCommonDialog( "SE_TOUCH" );

					if( result ) {
						_state = MapSeqState.Max;
						SequenceManager.ShowProgressIcon( true );

						// Helper encoding: ID -1 and type 0 when there is no helper; type 1 for a
						// teacher, 2 for a student. Teacher is checked first, so a helper with
						// both flags sends 1.
						int helperId = -1;
						int helperStudentType = 0;
						if( DataManager.battle.selectedHelper != null ) {
							helperId = DataManager.battle.selectedHelper.uid;
							
							if( DataManager.battle.selectedHelper.isTeacher ) {
								helperStudentType = 1;
							} else if( DataManager.battle.selectedHelper.isStudent ) {
								helperStudentType = 2;
							}
						}

                        // _selectedQuestId is reset and the current stamina captured, so
                        // ExecQuest_sub can compare stamina after the server reply.
                        _selectedQuestId = -1;
						_staminaPre = DataManager.user.player.staminaNow;
						ExecQuest_sub( _selectedQuest.type,  _selectedQuest.quest_id, helperId, helperStudentType, DataManager.battle.partyIdx, MapSeqState.DecAP );
					}
					else 
					{
						_state = MapSeqState.SelectHelper;
						_panelHelperSelect.resetButtons();
					}
				},
				PanelCommonDialog.TitleType.None, string.Empty, "アイテム使用中のため、到達WAVE数と\nコンティニュー回数の記録が更新されません。",
				true, true
			);
			_commonDialog.SetOKButtonTxt( "始める！" );
			_commonDialog.SetCancelButtonTxt( "やめる" );
		}
		else {
			_state = MapSeqState.Max;
			SequenceManager.ShowProgressIcon( true );

			int helperId = -1;
			int helperStudentType = 0;
			if( DataManager.battle.selectedHelper != null ) {
				helperId = DataManager.battle.selectedHelper.uid;
				
				if( DataManager.battle.selectedHelper.isTeacher ) {
					helperStudentType = 1;
				} else if( DataManager.battle.selectedHelper.isStudent ) {
					helperStudentType = 2;
				}
			}

            _selectedQuestId = -1;
			_staminaPre = DataManager.user.player.staminaNow;
			ExecQuest_sub( _selectedQuest.type,  _selectedQuest.quest_id, helperId, helperStudentType, DataManager.battle.partyIdx, MapSeqState.DecAP );
		}
	}
	/// <summary>
	/// Sends a quest entry request with the given type, quest, helper and party index. On success
	/// it moves _state to next_state; on failure it shows an error window.
	/// </summary>
	private void ExecQuest_sub( QuestType qtype, int qid, int hid, int htype, int pindex, MapSeqState next_state )
	{
		DataManager.accessor.questEntry(
			(result) =>
			{
				// The progress icon is hidden before anything else, including the destroyed-object
				// check, so it never stays on screen.
				SequenceManager.ShowProgressIcon( false );

				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null ) {
					return;
				}

				if ( result == DP_RESULT.OK )
				{
					// Static flags on PanelTown and PanelAreaMap are raised for those panels to
					// read after the quest.
					PanelTown._setQuestEffect = true;
					PanelAreaMap._setRouteOpenEffect = true;
					SoundManager.GetBgmPlayer().FadeOut( 0.3f );
					_state = next_state;
					_counter = 0;
					// If stamina dropped compared with the value captured before the request (for
					// example 50 to 40), the info panel is shown and _counter starts at 1.5
					// instead of 0.
					if ( DataManager.user.player.staminaNow < _staminaPre ) {
						// ミッションクリア
						_gameInfo.ShowInfoPanelOnly();
						_counter = 1.5f;
					}
				}
				else 
				{
					// 例外リセットの処理。
					if (SequenceManager.IsTutorial())
					{
						// In the tutorial, any entry error throws out of this callback with the
						// message "ReturnToTitle" instead of showing a window.
						throw new Exception("ReturnToTitle");
					}

					string errmsg;
					if( result == DP_RESULT.ERR_COVER_FINISHED ) {
						errmsg = "戦の年代記イベントは終了しました。\nホームに戻ります。";
					}
					else if( result == DP_RESULT.ERR_USER_NOT_ENOUGH_STAMINA ) {
						errmsg = "クエストに必要なＡＰが不足しています。\nもう一度選びなおしてください。";
					}
					else if( result == DP_RESULT.ERR_QUEST_NOT_ENOUGH_CASINO_COIN ) {
						errmsg = "クエストに必要なカジノコインが不足しています。\nもう一度選びなおしてください。";
					}
					else if( result == DP_RESULT.ERR_CARD_COST_OVER ) {
						errmsg = "パーティコストが総コストを超えています。\n総コストに合わせて\nパーティを編成してください。";
					}
					else if( result == DP_RESULT.ERR_DEPATURED_CARD_USED ) {
						errmsg = "探索中のキャラクターが含まれています。\nパーティを確認後\nもう一度選びなおしてください。";
					}
					else {
						// Unmapped results show the numeric DP_RESULT value in the message so the
						// code can be reported.
						int errno = (int)result;
						errmsg = "[D61900]ネットワークエラー[-]\nクエストのプレイに失敗しました。\nもう一度選びなおしてください。\n(Err:" + errno +")";
					}
					
					SequenceManager.SetErrorWindow(
						(res) =>
						{
							DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
							if( this == null ) {
								return;
							}

							// In the error window callback, an event-over result resets area, town
							// and map type and restarts the Map sequence. Cost-over reopens helper
							// selection with a cost warning if the panel exists. Any other error
							// closes helper selection.
							if( result == DP_RESULT.ERR_COVER_FINISHED ) {
								// 戦の年代記イベントを抜けるために、初期化して問答無用でホームへ飛んでもらう
								// 戦の年代記の場合は、この後はエラーで行き止まりなので、強制的に飛ばすしかない
								_currentAreaID = -1;
								_currentTownID = -1;
								_currentMapType = MapType.World;
								SequenceManager.ChangeSequence( "Map" );
							}
							else if( result == DP_RESULT.ERR_CARD_COST_OVER ) {
								if( _panelHelperSelect != null ) {
									_panelHelperSelect.resetButtons();
									_panelHelperSelect.setCostWarning( true );
									_state = MapSeqState.SelectHelper;
								}
							}
							else {
								CloseHelperSelect();
							}
						},
						errmsg, "OK",null
					);
				}
			},
			qtype, qid, hid, htype, pindex
		);
	}


	///////////////////////////////////////////////////
	/// レイド実行
	///////////////////////////////////////////////////
	private void ExecRaid()
	{
		// _selectedQuestId is reset before either path, so a closed raid does not leave the boss
		// ID set.
		_selectedQuestId = -1;
		
		// If the raid event is closed, a notice is shown. On OK the raid icon is destroyed and the
		// town is marked as coming from the map. Inside an area (ID above 0) helper selection
		// closes back to the area map; otherwise the party check is dismissed and the scene exits.
		if( !DataManager.gameinfo.raid.isOpen ) {
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(
				(result) =>
				{
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) {
						return;
					}

					DismissCommonDialog( "SE_TOUCH" );
					if( _raidBossIcon != null ) {
						_raidBossIcon.ShowButton( false );
						NGUITools.Destroy(_raidBossIcon.gameObject);
						_raidBossIcon = null;
					}
					PanelTown.lastMode = PanelTown.LastMode.FromMap;
					if( _currentAreaID > 0 ) {
						_currentMapType = MapType.Area;
						CloseHelperSelect();
					} else {
						if( _panelHelperSelect != null ) {
							_panelHelperSelect.DismissPartyCheck();
						}
						_gameInfo.SetActive( true );
                        Exit();
					}
				},
				PanelCommonDialog.TitleType.None, string.Empty, "魔神討伐イベントは終了しました",
				true, false
			);
			_commonDialog.SetOKButtonTxt( "OK" );
		}
		else {
			// 即レイド挑戦
			SequenceManager.ShowProgressIcon( true );
			// Stamina is captured before the request, for the same before-and-after comparison as
			// in quests.
			_staminaPre = DataManager.user.player.staminaNow;
			
			int helperId = -1;
			int helperStudentType = 0;
			if( DataManager.battle.selectedHelper != null ) {
				helperId = DataManager.battle.selectedHelper.uid;
				
				if( DataManager.battle.selectedHelper.isTeacher ) {
					helperStudentType = 1;
				} else if( DataManager.battle.selectedHelper.isStudent ) {
					helperStudentType = 2;
				}
			}

			// The raid request sends the current boss ID and the soul amount from
			// DataManager.raid, plus the same helper encoding and party index as quests.
			DataManager.accessor.raidEntry(
				(result) =>
				{
					SequenceManager.ShowProgressIcon( false );

					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null ) {
						return;
					}

					if( result == DP_RESULT.OK )
					{
						PanelTown._setQuestEffect = true;
						PanelAreaMap._setRouteOpenEffect = true;
						SoundManager.GetBgmPlayer().FadeOut( 0.3f );
						// Raids always move on to DecAP; _counter becomes 1.5 only when stamina
						// dropped, as with quests.
						_state = MapSeqState.DecAP;
						_counter = 0;
						if ( DataManager.user.player.staminaNow < _staminaPre ) {
							// ミッションクリア
							_gameInfo.SetActive( true );
							_counter = 1.5f;
						}
					}
					else
					{
						string errmsg;
						// Both raid-finished codes show the same defeated message.
						if ( result == DP_RESULT.ERR_RAID_FINISHED || 
							 result == DP_RESULT.ERR_RAID_EVENT_FINISHED ) {
							errmsg = "魔神はすでに撃破されたようだ。";
						}
						else if ( result == DP_RESULT.ERR_RAID_TIMEOUT ) {
							errmsg = "魔神はすでに立ち去ったようだ。";
						}
						else if( result == DP_RESULT.ERR_USER_NOT_ENOUGH_POWER ) {
							errmsg = "魔神討伐に必要なソウルが不足しています。\nもう一度選びなおしてください。";
						}
						else if( result == DP_RESULT.ERR_CARD_COST_OVER ) {
							errmsg = "パーティコストが総コストを超えています。\n総コストに合わせて\nパーティを編成してください。";
						}
						else if( result == DP_RESULT.ERR_DEPATURED_CARD_USED ) {
							errmsg = "探索中のキャラクターが含まれています。\nパーティを確認後\nもう一度選びなおしてください。";
						}
						else {
							errmsg = "[D61900]ネットワークエラー[-]\n魔神討伐に失敗しました。\nもう一度選びなおしてください。\n(Err:" + (int)result +")";
						}
						SequenceManager.SetErrorWindow(
							(res) =>
							{
								DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
								if( this == null ) {
									return;
								}

								// Raid errors are handled like quest errors, but with no
								// event-over branch: cost-over returns to helper selection and
								// everything else closes it.
								if( result == DP_RESULT.ERR_CARD_COST_OVER ) {
									if( _panelHelperSelect != null ) {
										_panelHelperSelect.resetButtons();
										_panelHelperSelect.setCostWarning( true );
										_state = MapSeqState.SelectHelper;
									}
								}
								else {
									CloseHelperSelect();
								}
							},
							errmsg, "OK",null
						);
					}
				},
				DataManager.raid.execCurrent.boss_id, DataManager.raid.usingSoul, helperId, helperStudentType, DataManager.battle.partyIdx
			);
		}
	}
}
