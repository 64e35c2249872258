using System;
using System.Net;
using UnityEngine;
using Xunit;
using static StartTests;

// The panels that wait for a tweener's finish (the settings' eventReceiver and callWhenFinished),
// each used as a person uses it: a window that goes once it has gone out.
public class TweenReceiverTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Two error windows at once: the second waits for the first, whose OK leaves for another screen;
	// the second still comes up there, and once it is answered the screen takes input again.
	[Fact]
	public void AnErrorWindowWaitingInTheQueueOutlastsTheScreenChangeOfTheOneBefore()
	{
		BootToMap(out server);
		SequenceManager.SetErrorWindow(ok => SequenceManager.ChangeSequence("Option"), "first", "OK", null);
		SequenceManager.SetErrorWindow(ok => { }, "second", "OK", null);
		Find<SystemWindow>().SendMessage("Execute");
		WaitFor("Option");
		StartTests.RunFrames(300, () => Find<SystemWindow>() != null);
		SystemWindow second = Find<SystemWindow>();
		Assert.NotNull(second);
		Assert.Equal("second", second._message.text);
		second.SendMessage("Execute");
		StartTests.RunFrames(300, () => !SystemWindow.isWindowExist);
		Assert.False(SystemWindow.isWindowExist);
		Assert.False(SequenceManager.GetBlockFlag());
		NoException();
	}

	// Answered panels leave the screen: the Friend screen's sign-up confirmation (cancelled, then
	// answered friends only, the range it shows), the total war's target detail cancelled, the
	// conquest's base list closed.
	[Fact]
	public void ACancelledSignUpAndTargetDetailAndAClosedBaseListLeaveTheScreen()
	{
		StartTests.Boot("Map", out server);
		AppInit.logMsg = string.Empty;
		TapThroughNotices(() => false);

		// The Friend screen's teacher page: its sign-up confirmation, cancelled.
		Footer(PanelMainMenu.MainMenuType.Friend, "Friend");
		Find<SeqFriend>().SendMessage("OnClickTeacherRegist");
		PanelTeacherRegist regist = Find<SeqFriend>()._panelTeacherRegist;
		StartTests.RunFrames(300, () => regist.IsPanelOpen());
		Confirm("弟子を募集して師匠になりましょう！");
		regist.OnClickRegist();
		PanelConfirmTeacherRegist confirm = Find<PanelConfirmTeacherRegist>();
		confirm.SendMessage("OnTapCancel");
		StartTests.RunFrames(300, () => confirm == null);
		Assert.True(confirm == null);
		regist.OnClickRegist();
		confirm = Find<PanelConfirmTeacherRegist>();
		confirm.SendMessage("OnTapFriend");
		Confirm("弟子の募集を開始しました。");
		Assert.True(confirm == null);
		Assert.True(regist._nullOption.activeSelf);
		Assert.Equal("フレンドから募集", regist._labelOption.text);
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
		EnterConquestStage();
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
