/*
 * These SeqMap methods end the map screen's fever and conquest cut-in effects, and create its
 * conquest and exp-up widgets. Each "End" method clears its effect flags, turns off _touchBlock
 * and sets _state. It goes to AreaMap when _currentMapType is Area, and otherwise to SelectQuest
 * or SelectHelper, with the background BGM fading back in. ShowConquestRareEffect parks _state in
 * CoverFeverEffect while its cut-in panel plays, and EndConquestRareEffect then restores the map.
 * That restore happens at once, or only after a one-time tips dialog is closed. OnApplicationPause
 * reacts to the app resuming by resetting _notifyMode and refreshing temporary data.
 */
using System;
using UnityEngine;
using Ionic.Zlib;

/// <summary>
/// マップ画面の処理制御.
/// </summary>
public partial class SeqMap : MonoBehaviour
{
	/// <summary>
	/// Both branches spend AP through UseAP and differ only in the next state. The fever cover is
	/// cleared in DataManager.cover as well as in the local flag, and the helper buttons are made
	/// active again.
	/// </summary>
	private void EndFeverEffectAndGoQuest()
	{
		//黒縁フィルター演出を非再生
		_showCoverFeverEffect = false;
		DataManager.cover.clearFeverModeEffect();

		// Input was blocked while the effect played, so clearing the block here is what lets the
		// player touch the map again.
		_touchBlock.enabled = false;

		//エリアの時は変化が無いのでエリアマップへ戻す
		if (_currentMapType == MapType.Area)
		{
			_state = MapSeqState.AreaMap;
			UseAP();
		}//クエストマップのみ選択中のクエストへ移動する
		else
		{
			_state = MapSeqState.SelectQuest;
			UseAP();
		}
		//背景BGMを復活させる
		SoundManager.GetBgmPlayer().FadeIn(0.2f);

		//ヘルパー編成ボタンをアクティブに戻す
		ResetHelperSelectButtons();
	}
	/// <summary>
	/// Does the same teardown as EndFeverEffectAndGoQuest, but goes to helper selection and does
	/// not call UseAP.
	/// </summary>
	private void EndFeverEffectSelectHelper()
	{
		//黒縁フィルター演出を非再生
		_showCoverFeverEffect = false;
		DataManager.cover.clearFeverModeEffect();

		_touchBlock.enabled = false;

		//クエスト用のヘルパー編成へ移動
		_state = MapSeqState.SelectHelper;
		//背景BGMを復活させる
		SoundManager.GetBgmPlayer().FadeIn(0.2f);

		//ヘルパー編成ボタンをアクティブに戻す
		ResetHelperSelectButtons();
	}

	/// <summary>
	/// With a positive reward, this opens the stage-clear panel for the current expedition count
	/// and waits in ConquestResultEffect. With zero reward, it ends the effect at once.
	/// </summary>
	private void ShowNextConquestEffect()
	{
		//表示前に値を記録しておく
		DataManager.conquest.setPreExpeditionCnt();

		//報酬ポイントが0ポイントでない場合報酬を送る
		if (DataManager.conquest.getRewardPoint() > 0)
		{
			_panelTown.CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageClear, DataManager.conquest.data.expedition_cnt);
			_state = MapSeqState.ConquestResultEffect;
			DataManager.conquest.setExpedition(false);
			// The reward points and items are cleared only after the panel has been created.
			// Because the stored reward is then zero, a later call takes the else branch.
			DataManager.conquest.setRewardPoint(0, 0, 0);//次に進んだ時演出が出ないようにポイントもここできる
			DataManager.conquest.resetRewardItem();
		}
		else
		{
			//デカールだけ出して終了
			EndNextConquestEffect();
			// Here EndNextConquestEffect has already reset the state, and only then is the
			// expedition flag cleared.
			DataManager.conquest.setExpedition(false);
		}
	}

	/// <summary>
	/// Clears both conquest flags and fades the BGM in over 2 seconds, not the 0.2 seconds used by
	/// the other end methods. Unlike the fever endings, it does not reset the helper buttons.
	/// </summary>
	private void EndNextConquestEffect()
	{
		//演出表示を終了
		_showConquestEffect = false;
		_showConquestRare = false;

		_touchBlock.enabled = false;

		//エリアの時は変化が無いのでエリアマップへ戻す//クエストマップのみ選択中のクエストへ移動する
		_state = (_currentMapType == MapType.Area) ? MapSeqState.AreaMap : MapSeqState.SelectQuest;

		//背景BGMを復活させる
		SoundManager.GetBgmPlayer().FadeIn(2f);
	}

	private void ShowConquestRareEffect()
	{
		//表示前に値を記録しておく
		DataManager.conquest.setPreEnemyNum();

		// The BGM is faded out before the SE plays, so the event-open sound is heard over silence.
		SoundManager.GetBgmPlayer().FadeOut(0.2f, 0.3f);

		//イベントオープンのSEに置き換え
		SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");

		//演出用パネルの生成
		GameObject effectPan = NGUITools.AddChild(_nullEventEffect, Resources.Load("2D/Prefab/NetEvent/Panel_ConquestCutIn") as GameObject);
		PanelConquestRareInfo panCRI = effectPan.GetComponent<PanelConquestRareInfo>();
		// Passes this GameObject and the name of EndConquestRareEffect, the method that ends this
		// cut-in.
		panCRI.Initialize(gameObject, "EndConquestRareEffect");

		_touchBlock.enabled = true; //演出中にタッチしないようにタッチブロック

		_state = MapSeqState.CoverFeverEffect;  //BGMが止まっているので、stateをCoverFeverEffectにして、BGMの再開を防ぐ
	}

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so on the first run the value is not 2 and
	/// the tips dialog is shown. In that branch every teardown step is deferred into the dialog
	/// callback. Until OK is pressed, touch stays blocked and _state stays CoverFeverEffect.
	/// </summary>
	private void EndConquestRareEffect()
	{
		if (PlayerPrefs.GetInt("ConquestRareEnemyFirstIn") != 2)
		{
			//ダイアログを出さず下記のダイアログを直接出して、処理を行えるようにした
			string title = "Tips：ボーナス拠点が出現しました\n";
			string description = "敵拠点を全て攻略すると、稀にボーナス拠点が出現します。\n";
			description += "ボーナス拠点は、敵拠点に出撃中の部隊も選択できます。";

			CreateCommonDialog();
			_commonDialog.SetCommonDialog((bool result) =>
			{
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// Unity's overloaded null check is true once this component has been destroyed.
				// The callback then returns before it touches any destroyed fields.
				if (this == null)
				{
					return;
				}

				DismissCommonDialog("SE_TOUCH");

				//演出表示を終了				
				_showConquestRare = false;

				_touchBlock.enabled = false;

				//エリアの時は変化が無いのでエリアマップへ戻す//クエストマップのみ選択中のクエストへ移動する
				_state = (_currentMapType == MapType.Area) ? MapSeqState.AreaMap : MapSeqState.SelectQuest;

				_panelTown.appearRareEnemy();

				//背景BGMを復活させる
				SoundManager.GetBgmPlayer().FadeIn(0.2f);

				// The key is written only after the teardown, so the tip is shown once and later
				// calls take the else branch.
				PlayerPrefs.SetInt("ConquestRareEnemyFirstIn", 2);
			},
				PanelCommonDialog.TitleType.CommonBase,
				title,
				description,
				true,
				false
			);

			_commonDialog.SetOKButtonTxt("OK");
		}
		else
		{
			//演出表示を終了				
			_showConquestRare = false;

			_touchBlock.enabled = false;

			//エリアの時は変化が無いのでエリアマップへ戻す//クエストマップのみ選択中のクエストへ移動する
			_state = (_currentMapType == MapType.Area) ? MapSeqState.AreaMap : MapSeqState.SelectQuest;

			// The rare enemy appears in both branches, either straight away or after the tip is
			// dismissed.
			_panelTown.appearRareEnemy();

			//背景BGMを復活させる
			SoundManager.GetBgmPlayer().FadeIn(0.2f);
		}
	}

	/// <summary>
	/// Creates the conquest icon lazily and caches its component. Any later call returns at the
	/// existence check.
	/// </summary>
	private void CreateConquestIcon()
	{
		//存在チェック
		if (_conquestIcon != null)
		{
			return;
		}


		//コンクエストアイコン生成
		GameObject conquestIcon = NGUITools.AddChild(_nullConquestItem, Resources.Load("2D/Prefab/NetEvent/Button_ConquestIcon2") as GameObject);
		conquestIcon.name = ("Button_ConquestIcon");
		_conquestIcon = conquestIcon.GetComponent<ConquestIcon>();
		_conquestIcon.Initialize(gameObject);
	}

	/// <summary>
	/// If a cached icon exists and the exp bonus is no longer valid, the icon is destroyed and the
	/// method returns. A hidden cached icon is shown again. During a FadeIn transition nothing new
	/// is created, and otherwise an icon is built only when none is cached. Example: a valid bonus
	/// with an inactive icon leads to SetActive(true), then the null check skips creation.
	/// </summary>
	private void CreateExpUpIcon()
	{
		//存在チェック
		if (_expUpIcon != null && DataManager.navigation.data.exp_bonus.isValid() == false)
		{
			UnityEngine.Object.DestroyObject(_expUpIcon.gameObject);
			_expUpIcon = null;
			return;
		}
		else if (_expUpIcon != null && _expUpIcon.gameObject.activeSelf == false)
		{
			_expUpIcon.gameObject.SetActive(true);
		}

		//マップ画面からの移行カーテン中は非表示に変更
		if (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.FadeIn)
		{
			// This return comes after the reactivation step, so an existing icon can still be
			// shown again during the curtain; only the creation of a new one is skipped.
			return;
		}

		if (_expUpIcon == null)
		{

			GameObject expUpIcon = NGUITools.AddChild(_nullExpUpInfo, Resources.Load("2D/Prefab/Common/Null_InfoExpUp_Home") as GameObject);
			expUpIcon.name = ("ExpUpIcon");
			_expUpIcon = expUpIcon.GetComponent<ExpUpIcon>();
			_expUpIcon.Initialize(gameObject);
		}
	}

	/// <summary>
	/// Builds the exp-up window once and caches it. It is initialized with a callback that does
	/// nothing and a false flag.
	/// </summary>
	private void CreateExpUpWindow()
	{
		//存在チェック
		if (_expUpWindow != null)
		{
			return;
		}

		GameObject expUpWindow = NGUITools.AddChild(_nullExpUpDialog, Resources.Load("2D/Prefab/Map/Panel_ExpUpWindow") as GameObject);
		expUpWindow.name = ("Panel_ExpUpWindow");
		_expUpWindow = expUpWindow.GetComponent<ExpUpWindow>();
		_expUpWindow.Initialize((bool ret)=>{}, gameObject, false);
	}

	private void OnApplicationPause(bool pause)
	{
		// Unity passes false when the application resumes; nothing here runs when it pauses.
		if (pause == false)
		{
			// Outside the tutorial, the mode goes back to CheckEntry unless a listed all-user
			// notice, or its Show step, is in progress. Such a notice keeps its current mode. Any
			// new NotifyMode value must be added here to be kept across a resume.
			if (SequenceManager.IsTutorial() == false &&
				//NotifyModeが全員対象通知系なら何もしない
				_notifyMode != NotifyMode.PurchaseCheckShow &&
				_notifyMode != NotifyMode.ApplicationUpdate && _notifyMode != NotifyMode.ApplicationUpdateShow &&
				_notifyMode != NotifyMode.MasterDataUpdate && _notifyMode != NotifyMode.MasterDataUpdateShow &&
				_notifyMode != NotifyMode.APRecover && _notifyMode != NotifyMode.APRecoverShow &&
				_notifyMode != NotifyMode.RandomDropItem && _notifyMode != NotifyMode.RandomDropItemShow &&
				_notifyMode != NotifyMode.SpecialNews && _notifyMode != NotifyMode.SpecialNewsShow &&
				_notifyMode != NotifyMode.LoginNews && _notifyMode != NotifyMode.LoginNewsShow &&
				_notifyMode != NotifyMode.OldLoginBonus && _notifyMode != NotifyMode.OldLoginBonusShow &&
				_notifyMode != NotifyMode.LoginBonus && _notifyMode != NotifyMode.LoginBonusShow &&
				_notifyMode != NotifyMode.EventLoginBonus && _notifyMode != NotifyMode.EventLoginBonusShow &&
				_notifyMode != NotifyMode.ReturnLoginBonus && _notifyMode != NotifyMode.ReturnLoginBonusShow &&
				_notifyMode != NotifyMode.MissionInfo && _notifyMode != NotifyMode.MissionInfoShow &&
				_notifyMode != NotifyMode.HelpBonus && _notifyMode != NotifyMode.HelpBonusShow &&
				_notifyMode != NotifyMode.ATOMReward && _notifyMode != NotifyMode.ATOMRewardShow &&
				_notifyMode != NotifyMode.MainStoryCapCheck && _notifyMode != NotifyMode.MainStoryCapCheckShow &&
				_notifyMode != NotifyMode.SupporterOpenInfo && _notifyMode != NotifyMode.SupporterOpenInfoShow &&
				_notifyMode != NotifyMode.SearchAreaOpenInfo && _notifyMode != NotifyMode.SearchAreaOpenInfoShow &&
				_notifyMode != NotifyMode.MFOpenInfo && _notifyMode != NotifyMode.MFOpenInfoShow &&
				_notifyMode != NotifyMode.AlchemyOpenInfo && _notifyMode != NotifyMode.AlchemyOpenInfoShow &&
				_notifyMode != NotifyMode.TeacherOpenInfo && _notifyMode != NotifyMode.TeacherOpenInfoShow &&
				_notifyMode != NotifyMode.StudentOpenInfo && _notifyMode != NotifyMode.StudentOpenInfoShow &&
				_notifyMode != NotifyMode.NewMissionInfo && _notifyMode != NotifyMode.NewMissionInfoShow &&
				_notifyMode != NotifyMode.CampaignClearPresent && _notifyMode != NotifyMode.CampaignClearPresentShow &&
				_notifyMode != NotifyMode.NewCampaignInfo && _notifyMode != NotifyMode.NewCampaignInfoLoop && _notifyMode != NotifyMode.NewCampaginInfoShow &&
				_notifyMode != NotifyMode.FirstCampaginInfo && _notifyMode != NotifyMode.FirstCampaginInfoShow &&
				_notifyMode != NotifyMode.CoverPtPresent && _notifyMode != NotifyMode.CoverPtPresentShow &&
				_notifyMode != NotifyMode.TotalWarAdvanceInfo && _notifyMode != NotifyMode.TotalWarAdvanceInfoShow &&
				_notifyMode != NotifyMode.ConquestPtPresent && _notifyMode != NotifyMode.ConquestPtPresentShow &&
				_notifyMode != NotifyMode.ReviewRequestInfo && _notifyMode != NotifyMode.ReviewRequestInfoShow &&
				_notifyMode != NotifyMode.FirstExpBonusInfo && _notifyMode != NotifyMode.FirstExpBonusInfoShow &&
				_notifyMode != NotifyMode.FirstExpBonusFinishInfo && _notifyMode != NotifyMode.FirstExpBonusFinishInfoShow &&
				//研究所
				_notifyMode != NotifyMode.SearchEnd && _notifyMode != NotifyMode.SearchEndShow &&
				//教師帳
				_notifyMode != NotifyMode.TeacherLostStudent && _notifyMode != NotifyMode.TeacherLostStudentShow &&
				_notifyMode != NotifyMode.TeacherGetStudent && _notifyMode != NotifyMode.TeacherGetStudentShow &&
				_notifyMode != NotifyMode.TeacherStudentAchievementT && _notifyMode != NotifyMode.TeacherStudentAchievementTShow &&
				_notifyMode != NotifyMode.TeacherReleaseStudent && _notifyMode != NotifyMode.TeacherReleaseStudentShow &&
				_notifyMode != NotifyMode.TeacherStudentProgress && _notifyMode != NotifyMode.TeacherStudentProgressShow &&
				_notifyMode != NotifyMode.TeacherDiscHisReward && _notifyMode != NotifyMode.TeacherDiscHisRewardShow &&
				_notifyMode != NotifyMode.TeacherStudentAchievementS && _notifyMode != NotifyMode.TeacherStudentAchievementSShow &&
				_notifyMode != NotifyMode.TeacherGetRewardItem && _notifyMode != NotifyMode.TeacherGetRewardItemShow &&
				_notifyMode != NotifyMode.TeacherLostTeacher && _notifyMode != NotifyMode.TeacherLostTeacherShow &&
				_notifyMode != NotifyMode.TeacherTeacherNotLogin && _notifyMode != NotifyMode.TeacherTeacherNotLoginShow)
			{
				//起動モード初期化
				_notifyMode = NotifyMode.CheckEntry;
			}

			// This check runs on every resume, independent of whether the notify mode was reset
			// above.
			if (DataManager.config.resume_update)
			{
				checkRefreshTmpData();
			}
		}
	}
}
