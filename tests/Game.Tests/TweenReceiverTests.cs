using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static StartTests;

// The panels that wait for a tweener's finish (the settings' eventReceiver and callWhenFinished),
// each used as a person uses it: a window's buttons that come alive once it has come in, a window
// that goes once it has gone out, a list that slides on to the next stage.
public class TweenReceiverTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Presses OK on the open dialog that says `text`.
	static void Ok(string text)
	{
		StartTests.RunFrames(300, () => Object.FindObjectsOfType<PanelCommonDialog>().Any(d => !d.IsDialogClosed() && d._txtMessage.text.Contains(text)));
		Object.FindObjectsOfType<PanelCommonDialog>().Last(d => !d.IsDialogClosed() && d._txtMessage.text.Contains(text)).OK();
		StartTests.RunFrames(30);
	}

	// The search's check window: its OK and Cancel come alive once it has come in; its Cancel takes
	// it away, OK sends the entry; a running search's check window sends the search's cancel.
	[Fact]
	public void TheSearchsCheckWindowCancelsAndSendsTheEntryAndTheSearchsCancel()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Search, "SearchMaterial");
		Ok("キャラクターを探索に送ると");
		Object.FindObjectsOfType<SearchListItem>().First(s => (int)Get(s, "_listIdx") == 3).SendMessage("OnClickPanel");
		Ok("探索させたいエリアを選択してください。");
		Find<SearchAreaItem>().SendMessage("OnTapAreaIcon");
		Find<PanelSelectSearchArea>().SendMessage("OnTapExec");
		StartTests.RunFrames(300, () => Find<PanelSearchDetail>() != null);
		Ok("キャラクターを選択してください。");
		PanelSearchDetail detail = Find<PanelSearchDetail>();
		detail.SendMessage("BringInCardList");
		StartTests.RunFrames(300, () => (bool)StartTests.Field<PanelCardList>("_isPanelIn"));
		Find<PanelCardList>().GetComponentsInChildren<CardListItem>(true).First(c => c.GetCardInfo() != null && c.GetCardInfo().idx == 1).SendMessage("OnCardTap");
		StartTests.RunFrames(120);

		detail.SendMessage("SearchStart", detail._startButton.gameObject);
		SearchCheckWindow check = Find<SearchCheckWindow>();
		Assert.False(check._btnOK.isEnabled);
		StartTests.RunFrames(300, () => check._btnCancel.isEnabled);
		Assert.True(check._btnOK.isEnabled);
		check.SendMessage("Cancel");
		StartTests.RunFrames(300, () => check == null);
		Assert.True(check == null);
		Assert.True(detail._startButton.isEnabled);

		detail.SendMessage("SearchStart", detail._startButton.gameObject);
		check = Find<SearchCheckWindow>();
		StartTests.RunFrames(300, () => check._btnOK.isEnabled);
		check.SendMessage("OK");
		StartTests.RunFrames(600, () => check == null && detail == null && StartTests.Field<SeqSearchMaterial>("_seq").ToString() == "Wait");
		Assert.True(Posted("explorer/entry"));
		Assert.True(check == null);

		// The second slot's search is running: its detail's cancel, confirmed in the check window.
		Find<PanelSearchMaterial>().SendMessage("OnClickDetail", 2);
		StartTests.RunFrames(300, () => Find<PanelSearchDetail>() != null);
		detail = Find<PanelSearchDetail>();
		detail.SendMessage("Cancel", detail._btnCancel.gameObject);
		check = Find<SearchCheckWindow>();
		StartTests.RunFrames(300, () => check._btnOK.isEnabled);
		check.SendMessage("OK");
		Ok("探索を中止しました。");
		Assert.True(Posted("explorer/cancel"));
		NoException();
	}

	// An uzu stage cleared: back in the uzu's town the list slides on to the stage it opened, the
	// town takes taps again and the new stage is played.
	[Fact]
	public void AnUzuStageClearedLeavesTheNextStagePlayable()
	{
		OpenArea(out server);
		Find<LandmarkIcon>(l => l.GetState() == LandmarkIcon.OpenState.Uzu).SendMessage("Tap");
		StartTests.RunFrames(600, () => Find<UzuListItem>() != null);
		Find<UzuListItem>(u => (bool)Get(u, "_isPlayable")).SendMessage("OnTapQuest", null);
		EnterBattle();
		StartTests.RunFrames(1800, () => Find<PanelResultWin>() != null);
		TapUntil("UzuReward");
		TapUntil("Map");

		StartTests.RunFrames(1200, () => Find<PanelUzuQuest>() != null && StartTests.Field<PanelUzuQuest>("_state").ToString() == "Wait");
		Assert.Equal("Wait", StartTests.Field<PanelUzuQuest>("_state").ToString());
		Assert.False(((GameObject)StartTests.Field<PanelUzu>("_allTouchBlock")).activeSelf);
		Assert.Equal(2, DataManager.Uzu.SelectedStageNo);
		UzuListItem next = Find<UzuListItem>(u => (bool)Get(u, "_isPlayable"));
		Assert.Equal(2, ((UzuMasterStage)Get(next, "_masterStage")).stage);
		lock (GameServer.Posted)
		{
			GameServer.Posted.Clear();
		}
		next.SendMessage("OnTapQuest", null);
		EnterBattle();
		Assert.True(Posted("uzu/entry"));
	}

	// Taps the map's notices away (the news closed, the dialogs and the uzu's notice OKed) until the
	// panel T is up.
	static T Notice<T>() where T : Component
	{
		for (int i = 0; i < 30 && Find<T>() == null; i++)
		{
			PanelWebDialog web = Find<PanelWebDialog>();
			if (web != null && web.gameObject.activeInHierarchy)
			{
				web.SendMessage("OnClose", web._closeButton.gameObject);
			}
			((PanelCommonDialog)StartTests.Field<SeqMap>("_commonDialog"))?.OK();
			foreach (PanelUzuOpenInfo uzu in Object.FindObjectsOfType<PanelUzuOpenInfo>())
			{
				uzu.SendMessage("OnTapOK");
			}
			StartTests.RunFrames(60, () => Find<T>() != null);
		}
		return Find<T>();
	}

	// Answered panels leave the screen: the map's teacher notices (the open info, a student's
	// progress and the coins it gives), the Friend screen's sign-up confirmation, the total war's
	// target detail cancelled, the conquest's base list closed.
	[Fact]
	public void AnsweredTeacherPanelsACancelledTargetDetailAndAClosedBaseListLeaveTheScreen()
	{
		StartTests.Boot("Map", out server);
		AppInit.logMsg = string.Empty;
		PanelTeacherOpenInfo info = Notice<PanelTeacherOpenInfo>();
		info.SendMessage("OnTapCancel");
		StartTests.RunFrames(300, () => info == null);
		Assert.True(info == null);
		PanelStudentProgress progress = Notice<PanelStudentProgress>();
		progress.SendMessage("OnTapOK");
		StartTests.RunFrames(300, () => Find<PanelGetAlcanaCoin>() != null);
		Assert.True(progress == null);
		PanelGetAlcanaCoin coins = Find<PanelGetAlcanaCoin>();
		coins.SendMessage("OnTapOK");
		StartTests.RunFrames(300, () => coins == null);
		Assert.True(coins == null);

		// The Friend screen's teacher page: its sign-up confirmation, cancelled.
		Footer(PanelMainMenu.MainMenuType.Friend, "Friend");
		Find<SeqFriend>().SendMessage("OnClickTeacherRegist");
		PanelTeacherRegist regist = Find<SeqFriend>()._panelTeacherRegist;
		StartTests.RunFrames(300, () => regist.IsPanelOpen());
		Ok("弟子を募集して師匠になりましょう！");
		regist.OnClickRegist();
		PanelConfirmTeacherRegist confirm = Find<PanelConfirmTeacherRegist>();
		confirm.SendMessage("OnTapCancel");
		StartTests.RunFrames(300, () => confirm == null);
		Assert.True(confirm == null);
		Find<SeqFriend>().SendMessage("OnClickMap");
		WaitFor("Map");

		// The total war's town: a target's detail, cancelled.
		Find<PanelHome>().SelectArea(1);
		StartTests.RunFrames(600, () => Find<LandmarkIcon>() != null);
		Find<LandmarkIcon>(l => l.GetID() == SeqMap._totalWarTownID).SendMessage("Tap");
		StartTests.RunFrames(600, () => Find<PanelTotalWarMenu>() != null);
		Find<PanelTotalWarMenu>().SendMessage("OnTapNext");
		StartTests.RunFrames(600, () => Find<TotalWarTargetPaperItem>() != null && !Find<PanelTotalWar>().isMessagePlay());
		Find<TotalWarTargetPaperItem>().SendMessage("Execute");
		StartTests.RunFrames(600, () => Find<PanelTotalWarTargetDetailList>() != null && !Find<PanelTotalWar>().isMessagePlay());
		PanelTotalWarTargetDetailList detail = Find<PanelTotalWarTargetDetailList>();
		detail.SendMessage("OnTapCancel");
		StartTests.RunFrames(300, () => detail == null);
		Assert.True(detail == null);

		// Back on the area map, the conquest's stage tried and a base's window closed: its list goes.
		Find<SeqMap>().SendMessage("Exit");
		StartTests.RunFrames(600, () => Find<ConquestIcon>() != null);
		Find<ConquestIcon>().SendMessage("Select");
		StartTests.RunFrames(600, () => Find<PanelConquestStageSelect>() != null && !(bool)Get(Find<PanelConquestStageSelect>(), "_isPlayingTween"));
		Find<PanelConquestStageSelect>().SendMessage("OnTapDecide");
		StartTests.RunFrames(300, () => Get(Find<PanelTown>(), "_commonDialog") != null);
		((PanelCommonDialog)Get(Find<PanelTown>(), "_commonDialog")).OK();
		StartTests.RunFrames(600, () => Find<ConquestListItem>(c => !c.isHome()) != null);
		((PanelCommonDialog)Get(Find<PanelTown>(), "_commonDialog")).OK();
		Find<ConquestListItem>(c => !c.isHome() && c.getBaseID() == 1).SendMessage("Execute");
		StartTests.RunFrames(300, () => GameObject.Find("ConquestWindow_1") != null);
		PanelConquestList list = Find<PanelConquestList>();
		GameObject.Find("ConquestWindow_1").SendMessage("Close");
		StartTests.RunFrames(300, () => list == null);
		Assert.True(list == null);
		NoException();
	}
}
