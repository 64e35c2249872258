/*
 * Shows the map screen's queued notices, such as login bonuses, mission info, feature-unlock
 * dialogs, rewards and review or download prompts. Each notice appears either in the shared common
 * dialog or as a panel prefab loaded from Resources under a holder object. Most show methods open
 * their notice and then assign _notifyMode from NextNotifyMode right away, while the notice is
 * still on screen. The close callback later assigns _notifyMode again, either from NextNotifyMode
 * or to a fixed mode. Dialog notices call CreateCommonDialog before configuring _commonDialog, and
 * the callback dismisses it and sets the field to null. Callbacks test this == null, which Unity's
 * overloaded equality makes true once the component is destroyed, and then return without touching
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class SeqMap : MonoBehaviour 
{
	/// <summary>
	/// Shows the old-style login bonus text in the common dialog, with a 540 by 128 banner placed
	/// at the bottom.
	/// </summary>
	private void showOldLoginBonus()
	{
		CreateCommonDialog();

		PanelCommonDialog.BannerItem banner	= new PanelCommonDialog.BannerItem();
		banner._pos			= PanelCommonDialog.BannerPosition.Bottom;
		banner._size		= new Vector2( 540f, 128f );

		// With no day_to_bonus text, the banner's path, file name and text are all empty strings.
		// Otherwise it uses banner_LoginBonus01 from Bundle/Banner, captioned with that text.
		if( DataManager.session.day_to_bonus == null )
		{
			banner._path		= string.Empty;
			banner._fileName	= string.Empty;
			banner._text		= string.Empty;
		}
		else
		{
			banner._path		= "Bundle/Banner";		
			banner._fileName	= "banner_LoginBonus01";
			banner._text		= DataManager.session.day_to_bonus;
		}

		_commonDialog.SetCommonDialogWithBanner( (bool sel) =>
		{
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null )
			{
				return;
			}

			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
			_commonDialog.Dismiss( true );
			_commonDialog = null;

			// The session records the bonus as shown only when the dialog is closed, not when it
			// opens.
			DataManager.session.setLoginBonusShown();
			_notifyMode = NextNotifyMode();
		},
		PanelCommonDialog.TitleType.Texture,
		"com_gui_Caption_Login",
		DataManager.session.old_login_bonus.text,
		banner,
		true,
		false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		// Advances at once, without waiting for the OK press; the callback above advances a second
		// time on close.
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Loads Panel_LoginBonus under _nullLoginBonus only if no panel is cached. The close callback
	/// dismisses it and nulls the field, so the next call loads a new instance.
	/// </summary>
	private void showLoginBonus()
	{
		if( _panelLoginBonus == null )
		{
			var obj = NGUITools.AddChild( _nullLoginBonus, Resources.Load( "2D/Prefab/LoginBonus/Panel_LoginBonus" ) as GameObject );
			_panelLoginBonus = obj.GetComponent<PanelLoginBonus>();
		}

		if( _panelLoginBonus != null )
		{
			_panelLoginBonus.Initialize();
			_panelLoginBonus.BringIn( ( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				_panelLoginBonus.Dismiss( true );
				_panelLoginBonus = null;

				_notifyMode = NextNotifyMode();
			} );
		}

		// login_bonus_done is set even when the prefab has no PanelLoginBonus and nothing was
		// shown.
		DataManager.session.clientData.login_bonus_done = true;
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Same flow as showLoginBonus, using the event prefab and event_bonus_done.
	/// </summary>
	private void showEventLoginBonus()
	{
		if ( _panelEventLoginBonus == null )
		{
			var obj = NGUITools.AddChild( _nullLoginBonus, Resources.Load( "2D/Prefab/LoginBonus/Panel_EventLoginBonus" ) as GameObject );
			_panelEventLoginBonus = obj.GetComponent<PanelEventLoginBonus>();
		}

		if ( _panelEventLoginBonus != null )
		{
			_panelEventLoginBonus.Initialize();
			_panelEventLoginBonus.BringIn( ( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if ( this == null )
				{
					return;
				}

				_panelEventLoginBonus.Dismiss( true );
				_panelEventLoginBonus = null;

				_notifyMode = NextNotifyMode();
			} );
		}

		DataManager.session.clientData.event_bonus_done = true;
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Same flow as showLoginBonus, using the return prefab and return_bonus_done.
	/// </summary>
	private void showReturnLoginBonus()
	{
		if ( _panelReturnLoginBonus == null )
		{
			var obj = NGUITools.AddChild( _nullLoginBonus, Resources.Load( "2D/Prefab/LoginBonus/Panel_ReturnLoginBonus" ) as GameObject );
			_panelReturnLoginBonus = obj.GetComponent<PanelReturnLoginBonus>();
		}

		if ( _panelReturnLoginBonus != null )
		{
			_panelReturnLoginBonus.Initialize();
			_panelReturnLoginBonus.BringIn( ( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if ( this == null )
				{
					return;
				}

				_panelReturnLoginBonus.Dismiss( true );
				_panelReturnLoginBonus = null;

				_notifyMode = NextNotifyMode();
			} );
		}

		DataManager.session.clientData.return_bonus_done = true;
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Advances the mode first and refreshes the quick-info mission display. It then shows
	/// Panel_MissionInfo only if some repeat mission is active at the server time.
	/// </summary>
	private void showMissionInfo()
	{
		_notifyMode = NextNotifyMode();

		_quickInfo.UpdateMission();

		List<RepeatMissionDigest>	missionList	= DataManager.missionlist.GetRepeatMissionList(true);

		int nowMission	= 0;
		int serverTime	= DataManager.getServerTime();

		// A mission counts when start_time <= serverTime < end_time. For example, with start 100
		// and end 200 it counts at 100 and at 199, but not at 200.
		for( int i = 0; i < missionList.Count; ++i )
		{
			if( serverTime >= missionList[i].start_time &&
				serverTime < missionList[i].end_time )
			{
				++nowMission;
			}
		}

		// Every path advances the mode twice: once at the top, then either immediately (no active
		// mission, or no PanelMissionInfo component) or when the panel closes.
		if( nowMission > 0 )
		{
			GameObject	obj		= NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Map/Panel_MissionInfo" ) as GameObject );
			obj.name			= "Panel_MissionInfo";
			// The panel is held only by the close callback, not by a field, so each call
			// instantiates a new one.
			PanelMissionInfo info	= obj.GetComponent<PanelMissionInfo>();
			if( info == null )
			{
				_notifyMode = NextNotifyMode();
			}
			else
			{
				// Receives the whole list from GetRepeatMissionList(true), not only the missions
				// counted as active.
				info.Initialize( missionList );
				info.BringIn( ( bool ret ) =>
				{
					DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
					if( this == null )
					{
						return;
					}

					info.Dismiss( true );
					_notifyMode = NextNotifyMode();
				} );
			}
		}
		else
		{
			_notifyMode = NextNotifyMode();
		}
	}

	/// <summary>
	/// Shows session.help_bonus under the friend caption; setHelpBonusShown runs only when the
	/// dialog closes.
	/// </summary>
	private void showHelpBonus()
	{
		CreateCommonDialog();

		_commonDialog.SetCommonDialog( (bool sel) =>
		{
			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null )
			{
				return;
			}

			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
			_commonDialog.Dismiss( true );
			_commonDialog = null;

			DataManager.session.setHelpBonusShown();
			_notifyMode = NextNotifyMode();
		},
		PanelCommonDialog.TitleType.Texture,
		"com_gui_Caption_Friend",
		DataManager.session.help_bonus,
		true,
		false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Hands the freshly created common dialog to ATOMUtil.CheckReward. Its callback advances the
	/// mode again whatever res is.
	/// </summary>
	private void checkATOMReward()
	{
		CreateCommonDialog();

		ATOMUtil.CheckReward( _commonDialog,
			(bool res) =>
			{
				_notifyMode = NextNotifyMode();
			});

		_notifyMode = NextNotifyMode();
	}

	// 制限キャップが開放されていたら true
	private bool isCappedQuestOpened()
	{
		// Uses the area of the next main quest; with no such quest or no area info, false is
		// returned and nothing is written.
		QuestDigest qdigest  = DataManager.quest.nextMainQuest;
		if( qdigest == null ) return false;
		daAreaInfo ainfo = DataManager.map.getAreaInfo( qdigest.area_id );
		if( ainfo == null ) return false;

		// CappedArea in PlayerPrefs holds the id of the last capped area seen, or -1 once
		// reported; a missing key is treated as -1.
		int lastAreaId = -1;
		if( PlayerPrefs.HasKey ( "CappedArea" ) )
		{
			lastAreaId = PlayerPrefs.GetInt( "CappedArea" );
		}

		// A capped area whose id differs from the stored one is stored and false is returned. The
		// same capped area on later calls returns false without writing. Once the stored area is
		// found uncapped, the key is reset to -1 and true is returned, a single time. Example:
		// area 5 capped stores 5; area 5 uncapped then returns true and stores -1; the next call
		// returns false.
		if( ainfo.isCapped )
		{
			if( lastAreaId != ainfo.areaId )
			{
				PlayerPrefs.SetInt( "CappedArea", ainfo.areaId );
				return false;
			}
		}
		else
		{
			// 制限キャップされていなくて、最後にキャップされたエリアだったら通知
			if( lastAreaId >= 0 && lastAreaId == ainfo.areaId )
			{
				PlayerPrefs.SetInt( "CappedArea", -1 );
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Two-button review prompt whose OK and cancel labels are set after creation; only a true sel
	/// takes any action besides advancing.
	/// </summary>
	private void showReviewRequestInfo()
	{
		CreateCommonDialog();

		_commonDialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				if( sel == true )
				{
					// If the review present was never granted and presentCnt exceeds
					// presentBoxWarningNum, checkPresentBoxRecommend runs instead of opening the
					// store.
					if( DataManager.user.player.CheckClientFlag( USER_FLAGS.GET_REVIEW_PRESENT ) == false && DataManager.user.player.presentCnt > presentBoxWarningNum )
					{
						checkPresentBoxRecommend();
					}
					else
					{
						// Opens AppInit.StoreURL. If GET_REVIEW_PRESENT is unset, it requests the
						// "review" incentive behind a non-blocking progress icon, and sets the
						// flag only when that returns OK. The flag update's own result is ignored.
						Application.OpenURL( AppInit.StoreURL );
					
						if( DataManager.user.player.CheckClientFlag( USER_FLAGS.GET_REVIEW_PRESENT ) == false )
						{
							SequenceManager.ShowProgressIconNonBlock(true);
							DataManager.accessor.getIncentive( ( DP_RESULT res ) =>
							{
								SequenceManager.ShowProgressIconNonBlock(false);
								if( res == DP_RESULT.OK )
								{
									DataManager.accessor.updateUserFlag( ( DP_RESULT r ) =>
									{
									}, USER_FLAGS.GET_REVIEW_PRESENT );
								}
							},
							"review" );
						}
					}
				}
				// Reached for both answers and for the present-box branch, so closing always
				// advances the mode.
				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.None,
			string.Empty,
			"本作をプレイしていただき、ありがとうございます！\nよろしければぜひレビューにご協力ください。\n\n記入していただいた方に、今なら" + NGUIFontColorTag.red + "精霊石[-]をプレゼント中です！",
			true,
			true
		);
		_commonDialog.SetOKButtonTxt( "書く！" );
		_commonDialog.SetCancelButtonTxt( "結構です" );

		_notifyMode = NextNotifyMode();
	}
		
	private void showFileDownloadRecommend()
	{
		CreateCommonDialog();

		_commonDialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				if( sel == true )
				{
					// _initialPage is assigned before ChangeSequence so it is already in place
					// when the Option sequence starts. The mode is then set to None instead of
					// advanced.
					PanelOption._initialPage = PanelOption.OptionType.Download;
					SequenceManager.ChangeSequence( "Option" );
					_notifyMode = NotifyMode.None; // OptionからGameSceneに戻ったらMission遷移を行うのでNextNotifyを呼ばない
				}
				else
				{
					_notifyMode = NextNotifyMode();
				}
			},
			PanelCommonDialog.TitleType.TextOnly,
			"■追加のゲームデータがダウンロードできます■",
			"ゲームデータの一括ダウンロード機能を使うと\n通信を減らし、快適にプレイすることができます。\nいますぐ、一括ダウンロードを行いますか？\n\n" + NGUIFontColorTag.green + "※今すぐダウンロードをしなくてもプレイできます。\nまた一括ダウンロードはメニューからいつでも行えます。",
			true,
			true
		);
		_commonDialog.SetOKButtonTxt( "ダウンロード" );
		_commonDialog.SetCancelButtonTxt( "今はしない" );

		// Advanced now as well, so on accept the mode moves forward here and is then overwritten
		// with None in the callback.
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Takes the first id from _newCampaignQuestList and removes it. The list must be non-empty,
	/// since index 0 is read without a check.
	/// </summary>
	private void showNewCampaignShow()
	{
		int qid = _newCampaignQuestList[0];
		_newCampaignQuestList.RemoveAt( 0 );

		QuestDigest qdigest = DataManager.quest.findDigest( qid );
		// Each lookup runs only if the previous one found something, so a null quest or area
		// leaves the later values null.
		daAreaInfo apos = ( qdigest != null ) ? DataManager.map.getAreaInfo( qdigest.area_id ) : null;
		daPlaceInfo ppos = ( apos != null ) ? apos.getPlace( qdigest.place_id ) : null;
		// On any failed lookup, the quest id is logged and the mode jumps to NewCampaignInfoLoop
		// with no dialog. The id is already removed, so it is not tried again.
		if( qdigest == null || apos == null || ppos == null )
		{
			DebugUtils.LogError( "キャンペーンクエストの情報が取得できません qid:" + qid );
			_notifyMode = NotifyMode.NewCampaignInfoLoop;
			return;
		}

		// Puts the area name in blue inside corner brackets and the place name in red, each colour
		// ended by the NGUI [-] tag.
		string areaName = NGUIFontColorTag.blue + "「" + apos.name + "」[-]の" + NGUIFontColorTag.red + ppos.name + "[-]";
		string campaignDesc = "新たな仲間との出会いにより\n" + 
			areaName + "にて\n" +
			"チェインストーリーが発生しました！";

		CreateCommonDialog();

		_commonDialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				// Closing goes back to NewCampaignInfoLoop, not to NextNotifyMode.
				_notifyMode = NotifyMode.NewCampaignInfoLoop;
			},
			PanelCommonDialog.TitleType.Texture,
			"com_gui_Caption_Quest",
			campaignDesc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Fixed-text notice that chain story clear rewards wait in the present box; closing only
	/// advances the mode.
	/// </summary>
	private void showCampaignClearPresent()
	{
		CreateCommonDialog();

		string campaignDesc = "チェインストーリーのクリア報酬があります。\n";
		campaignDesc += "報酬はプレゼントボックスから\n";
		campaignDesc += "受け取ることができます。";

		_commonDialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.None,
			string.Empty,
			campaignDesc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Replaces each two-character backslash-n sequence in cover.text with a line break. The source
	/// text is cleared only after the dialog closes.
	/// </summary>
	private void showCoverPtPresent()
	{
		CreateCommonDialog();

		string desc = DataManager.cover.text;
		desc = desc.Replace( "\\n", "\n" );

		_commonDialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				DataManager.cover.text = string.Empty;

				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.None,
			string.Empty,
			desc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Same handling as showCoverPtPresent, applied to conquest.total_point_reward_text.
	/// </summary>
	private void showConquestPtPresent()
	{
		CreateCommonDialog();

		string desc = DataManager.conquest.total_point_reward_text;
		desc = desc.Replace( "\\n", "\n" );

		_commonDialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				DataManager.conquest.total_point_reward_text = string.Empty;

				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.None,
			string.Empty,
			desc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Spawns the search-finish effect and hands it this game object and the method name
	/// EndSearchEndEffect. eff is used without a null check, so the prefab must carry
	/// PanelSearchEndEffect.
	/// </summary>
	private void ShowSearchEndEffect()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_TANSAKU_FINISH" );

        GameObject obj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/MaterialSearch/Home_StartInfo_01" ) as GameObject );
		PanelSearchEndEffect eff	= obj.GetComponent<PanelSearchEndEffect>();
		eff.Initialize( gameObject, "EndSearchEndEffect" );

		// Touch is blocked while _state is SearchEndEffect and is released in EndSearchEndEffect.
		_touchBlock.enabled	= true;

		_notifyMode			= NextNotifyMode();

		_state				= MapSeqState.SearchEndEffect;
	}

	/// <summary>
	/// Unblocks touch and returns _state to the screen for _currentMapType; any type other than
	/// World or Area goes to SelectQuest. It then clears _showSearchEnd and jumps the mode to
	/// CampaignClearPresent rather than advancing.
	/// </summary>
	private void EndSearchEndEffect()
	{
		_touchBlock.enabled		= false;

		if( _currentMapType == MapType.World )
		{
			_state				= MapSeqState.WorldMap;
		}
		else if( _currentMapType == MapType.Area )
		{
			_state				= MapSeqState.AreaMap;
		}
		else
		{
			_state				= MapSeqState.SelectQuest;
		}

		_showSearchEnd		= false;

		_notifyMode			= NotifyMode.CampaignClearPresent;
	}

	private void showFirstCampaignInfo()
	{
		CreateCommonDialog();

		SequenceManager.ShowProgressIcon(true);
		// Sends READ_CHAIN_QUEST behind a blocking progress icon. The dialog opens without waiting
		// for the reply, and the result is not checked.
		DataManager.accessor.updateUserFlag( ( DP_RESULT res ) =>
		{
			SequenceManager.ShowProgressIcon( false );

			DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
			if( this == null )
			{
				return;
			}

			// 処理結果に関係なく次へ進む
		}, USER_FLAGS.READ_CHAIN_QUEST );

		// Title and message come from FirstDesc._itemList entry 3, so that list needs at least
		// four items.
		_commonDialog.SetCommonDialog(
			( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				_notifyMode = NextNotifyMode();
			},
PanelCommonDialog.TitleType.TextOnly,
FirstDesc._itemList[3].title,
FirstDesc._itemList[3].message,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Notice that a new area has opened; it pairs with isCappedQuestOpened returning true.
	/// </summary>
	private void showCappedQuestOpened()
	{
		CreateCommonDialog();

		_commonDialog.SetCommonDialog(
			( bool sel ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;
				// Area icons are rebuilt only while _state is WorldMap and the world map panel
				// exists.
				if( _state == MapSeqState.WorldMap && _panelWorldMap != null )
				{
					// ロックされなくなったエリアをキャラ付きにする
					_panelWorldMap.InitAreaIcons();
				}
				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.Texture,
			"com_gui_Caption_Quest",
			"新しいエリアが開放されました！\n次なる物語へと進みましょう！",
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Feature unlock notice built from fixed text with colour tags; closing stores SupporterOpen =
	/// 1.
	/// </summary>
	private void showSupporterOpenInfo()
	{
		CreateCommonDialog();

		string desc = string.Empty;
		desc = desc + "今後レベル４０に到達しているキャラクターは、\n";
		desc = desc + "仲間のサポートを行い能力を上げることができます。\n";
		desc = desc + "\n";
		desc = desc + NGUIFontColorTag.green + "基礎効果：[-]攻撃力とＨＰを強化します。\n";
		desc = desc + NGUIFontColorTag.green + "同職効果：[-]同じ職業の仲間をサポートした場合のみ\n";
		desc = desc + "追加で発動する効果です。\n";
		desc = desc + "\n";
		desc = desc + NGUIFontColorTag.red + "絆アビリティはパーティ画面で設定可能です。[-]\n";
		desc = desc + "詳しくはメニュー内にあるヘルプをご確認ください。\n";

		_commonDialog.SetCommonDialog(
			( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				PlayerPrefs.SetInt( "SupporterOpen", 1 );

				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.CommonBase,
			"絆アビリティ機能解放",
			desc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

    private void showExpBonusInfo()
    {
        // If an ExpUpWindow is already referenced, the mode is only advanced and no new window is
        // created.
        if( _expUpWindow != null ) {
            _notifyMode = NextNotifyMode();
            return;
        }

        if( _expUpWindow == null )
        {
            GameObject obj = NGUITools.AddChild( _nullExpUpDialog, Resources.Load( "2D/Prefab/Map/Panel_ExpUpWindow" ) as GameObject );
            obj.name = "Panel_ExpUpWindow";
            _expUpWindow = obj.GetComponent<ExpUpWindow>();
            // The window receives false as its last argument. A true ret in its callback jumps to
            // FirstExpBonusFinishInfo, and a false ret leaves the mode unchanged.
            _expUpWindow.Initialize(
            (bool ret)=>{
                if( ret ) {
                    _notifyMode = NotifyMode.FirstExpBonusFinishInfo;
                }
            }, gameObject, false );

            _notifyMode = NextNotifyMode();
        }

    }
    /// <summary>
    /// Same flow as showExpBonusInfo, but passes true and jumps to CoverPtPresent on a true ret.
    /// </summary>
    private void showExpBonusFinishInfo()
    {
        if( _expUpWindow != null ) {
            _notifyMode = NextNotifyMode();
            return;
        }

        if( _expUpWindow == null )
        {
            GameObject obj = NGUITools.AddChild( _nullExpUpDialog, Resources.Load( "2D/Prefab/Map/Panel_ExpUpWindow" ) as GameObject );
            obj.name = "Panel_ExpUpWindow";
            _expUpWindow = obj.GetComponent<ExpUpWindow>();
            _expUpWindow.Initialize(
            (bool ret)=>{
                if( ret ) {
                    _notifyMode = NotifyMode.CoverPtPresent;
                }
            }, gameObject, true );

            _notifyMode = NextNotifyMode();
        }
    }

	/// <summary>
	/// Fixed-text unlock notice; closing stores SearchAreaOpen = 1.
	/// </summary>
	private void showSearchAreaOpenInfo()
	{
		CreateCommonDialog();

		string desc = string.Empty;

		desc += "キャラクターを探索に送ると、\n";
		desc += "アイテムを探し、成長して帰ってきます。\n";
		desc += "\n";
		desc += "画面下の探索ボタンから探索を開始しましょう。\n";
		desc += "詳しくはメニュー内にあるヘルプをご確認ください。";

		_commonDialog.SetCommonDialog(
			( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				PlayerPrefs.SetInt( "SearchAreaOpen", 1 );

				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.CommonBase,
			"探索ができるようになりました",
			desc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Fixed-text unlock notice; closing stores MFWorldOpen = 1.
	/// </summary>
	private void showMediaFactoryAreaOpenInfo()
	{
		CreateCommonDialog();

		string desc = "彼方の海域と新たな外伝が解放されました！\n新たな海域へは、「おすすめ情報」や、\nホーム画面の「大陸選択」から移動できます。\n\nまだ見ぬ仲間との出会いを探しに行きましょう！";

		_commonDialog.SetCommonDialog(
			( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				PlayerPrefs.SetInt( "MFWorldOpen", 1 );

				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.CommonBase,
			"彼方の海域が解放されました",
			desc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Fixed-text unlock notice; closing stores 1 under the key held in
	/// _playerPrefsAlchemyOpenInfo.
	/// </summary>
	private void showAlchemyOpenInfo()
	{
		CreateCommonDialog();

		string desc = string.Empty;

		desc += "武器進化アルカナを素材にして、\n";
		desc += "新しい武器進化アルカナを作成できます。\n";
		desc += "\n";
		desc += "画面下の武器錬金ボタンから利用してください。\n";
		desc += "詳しくはメニュー内にあるヘルプをご確認ください。";

		_commonDialog.SetCommonDialog(
			( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				PlayerPrefs.SetInt( _playerPrefsAlchemyOpenInfo, 1 );

				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.CommonBase,
			"武器錬金ができるようになりました",
			desc,
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Fixed-text dialog; closing clears the new-mission lists for both normal and event missions.
	/// </summary>
	private void showNewMissionAdded( bool existNewNormal, bool existNewEvent )
	{
		CreateCommonDialog();

		_commonDialog.SetCommonDialog(
			(bool sel) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
				_commonDialog.Dismiss( true );
				_commonDialog = null;

				DataManager.missionlist.ClearNewMissionList( MissionType.NormalMission );
				DataManager.missionlist.ClearNewMissionList( MissionType.EventMission );
				_notifyMode = NextNotifyMode();
			},
			PanelCommonDialog.TitleType.CommonBase,
			"New Mission!!",
			"新たなミッションが追加されました！",
			true,
			false
		);
		_commonDialog.SetOKButtonTxt( "OK" );

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// Loads Panel_TeacherOpenInfo under the common dialog holder if none is cached; the panel is
	/// nulled on close.
	/// </summary>
	private void showTeacherOpenInfo()
	{
		if( _panelTeacherOpenInfo == null )
		{
			var obj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Friend/Teacher/Panel_TeacherOpenInfo" ) as GameObject );
			_panelTeacherOpenInfo = obj.GetComponent<PanelTeacherOpenInfo>();
		}

		if( _panelTeacherOpenInfo != null )
		{
			_panelTeacherOpenInfo.Initialize();
			_panelTeacherOpenInfo.BringIn( ( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				_panelTeacherOpenInfo.Dismiss( true );
				_panelTeacherOpenInfo = null;

				// On a true ret, sets activeTeacherRegist when teacher data exists and changes to
				// the Friend sequence without advancing the mode. On a false ret, a follow-up
				// dialog opens, and its close advances the mode.
				if ( ret )
				{
					if ( DataManager.teacher != null && DataManager.teacher.clientData != null )
					{
						DataManager.teacher.clientData.activeTeacherRegist = true;
					}
					SequenceManager.ChangeSequence( "Friend" );
				}
				else
				{
					CreateCommonDialog();

					string desc = "弟子の募集は、フレンド画面から行うことができます。\n";
					desc += "募集を行う場合は、メニュー内のフレンド画面より\n";
					desc += "「弟子募集はこちら！」を選択してください。";
					_commonDialog.SetCommonDialog(
						( bool sel ) =>
						{
							DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
							if( this == null )
							{
								return;
							}

							SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
							_commonDialog.Dismiss( true );
							_commonDialog = null;

							_notifyMode = NextNotifyMode();
						},
						PanelCommonDialog.TitleType.CommonBase,
						"弟子の募集について",
						desc,
						true,
						false
					);

					_commonDialog.SetOKButtonTxt( "OK" );
				}

				// Stored for both answers, after the chosen branch has started.
				PlayerPrefs.SetInt( _playerPrefsTeacherOpenInfo, 1 );
			});
		}

		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// On a true ret, stores the key and calls showSelectTeacher. On a false ret the callback does
	/// nothing more, so only the immediate advance at the end applies.
	/// </summary>
	private void showStudentOpenInfo()
	{
		if( _panelStudentOpenInfo == null )
		{
			var obj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Friend/Teacher/Panel_StudentOpenInfo" ) as GameObject );
			_panelStudentOpenInfo = obj.GetComponent<PanelStudentOpenInfo>();
		}

		if ( _panelStudentOpenInfo != null )
		{
			_panelStudentOpenInfo.Initialize();
			_panelStudentOpenInfo.BringIn( ( bool ret ) =>
			{
				DebugUtils.Assert( this != null, "Lambda中にオブジェクトが無効になった模様" );
				if( this == null )
				{
					return;
				}

				_panelStudentOpenInfo.Dismiss( true );
				_panelStudentOpenInfo = null;

				if ( ret )
				{
					PlayerPrefs.SetInt( _playerPrefsStudentOpenInfo, 1 );
					showSelectTeacher();
				}
			});
		}

		_notifyMode = NextNotifyMode();
	}
}
