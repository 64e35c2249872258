using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static StartTests;

// Records that the server sends, taken in and shown by the map's screens: the raid event's boss on
// the area map, the user's party in a quest's party check, the user's missions in the mission panel,
// a total war's targets, a teacher's pending disciple reward in the map's notices (its panels gone
// once answered).
public class RecordsTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	static string MapState(string field)
	{
		return StartTests.Field<SeqMap>(field).ToString();
	}

	// Boots to the map, taps the login's notices away and opens area 1 as the world map's area is
	// tapped.
	void OpenAreaMap()
	{
		StartTests.Boot("Map", out server);
		TapThroughNotices(() => false);
		((PanelHome)StartTests.Field<SeqMap>("_panelWorldMap")).SelectArea(1);
		StartTests.RunFrames(600, () => MapState("_state") == "AreaMap");
	}

	// Opens town `town` of area 1 as the area map's landmark is tapped.
	void OpenTown(int town)
	{
		OpenAreaMap();
		GameObject.Find("Landmark_" + town).SendMessage("Tap");
		StartTests.RunFrames(600, () => MapState("_state") == "SelectQuest");
		Assert.Equal("SelectQuest", MapState("_state"));
	}

	[Fact]
	public void ARaidEventInTheLoginReplyShowsItsBossOnTheAreaMap()
	{
		OpenAreaMap();

		// The login's raid is open and not yet closed: its boss icon is up on the area map.
		GameObject icon = GameObject.Find("Button_BossIcon");
		Assert.NotNull(icon);
		Assert.True(icon.activeInHierarchy);
	}

	[Fact]
	public void ThePartyFromTheUserDataGoesIntoAQuestsPartyCheck()
	{
		OpenTown(1);
		StartTests.RunFrames(300, () => StartTests.Field<PanelTown>("_state").ToString() == "Update");
		GameObject.Find("0000_00_QuestListItem_211116").SendMessage("Execute");

		StartTests.RunFrames(300, () => Object.FindObjectOfType<HelperInfoItem>() != null);
		Object.FindObjectOfType<PanelHelperSelect>().SendMessage("OnClickHelper", DataManager.battle.helperMaster[0]);
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelPartyCheck>() != null);

		// Party 0 of the user's deck (not the user record's stale mainForm, card 2): card 1 leads,
		// the other main slots empty.
		PartyCheckItem party = GameObject.Find("PartySelItem_0").GetComponent<PartyCheckItem>();
		List<PartyCharaItem> main = (List<PartyCharaItem>)Get(party, "_mainPartyItem");
		long[] shown = main.ConvertAll(item => Get(item, "_cardInfo") is CardInfo card ? card.idx : -1).ToArray();
		Assert.Equal(new long[] { 1, -1, -1, -1 }, shown);
	}

	[Fact]
	public void AClearedMissionAndADailyOneAreListedAndClaimed()
	{
		StartTests.Boot("Map", out server);
		TapThroughNotices(() => false);
		PanelQuickInfo info = Object.FindObjectOfType<PanelQuickInfo>();
		info._openMissionData.SendMessage("OnClick");
		StartTests.RunFrames(120);

		// The user's cleared mission 1 and cleared daily mission 1 are listed to claim, mission 2
		// as one to play.
		MissionListItem cleared = GameObject.Find("02_MissionItem_000001").GetComponent<MissionListItem>();
		MissionListItem daily = GameObject.Find("00_MissionItem_000001").GetComponent<MissionListItem>();
		Assert.NotNull(GameObject.Find("05_MissionItem_000002"));
		Assert.Equal("Cleared", Get(cleared, "_clearState").ToString());
		Assert.Equal("Cleared", Get(daily, "_clearState").ToString());

		cleared.SendMessage("OnSelectItem");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelGetItem>() != null);
		Assert.True(GameServer.Posted.ContainsKey("mission/get_reward"));
		// The reward's popup is tapped away, and the list comes back without the claimed mission.
		StartTests.RunFrames(60);
		Object.FindObjectOfType<PanelGetItem>().SendMessage("Tap");
		StartTests.RunFrames(300, () => !info._panelMission[(int)PanelQuickInfo.InfoType.NormalMission].IsEffectPlaying());
		Assert.Null(GameObject.Find("02_MissionItem_000001"));
		GameObject.Find("00_MissionItem_000001").SendMessage("OnSelectItem");
		StartTests.RunFrames(300, () => GameServer.Posted.ContainsKey("repeat_mission/get_reward"));
		Assert.True(GameServer.Posted.ContainsKey("repeat_mission/get_reward"));
	}

	[Fact]
	public void AcceptingATotalWarShowsItsTargetsWithTheirDifficulty()
	{
		OpenTown(SeqMap._totalWarTownID);
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelTotalWarMenu>() != null);
		Object.FindObjectOfType<PanelTotalWarMenu>().OnTapNext();
		StartTests.RunFrames(300, () => Object.FindObjectsOfType<TotalWarTargetPaperItem>().Length == 3);
		Assert.True(GameServer.Posted.ContainsKey("totalwar/accept"));

		// One board a row of the accepted targets, the row its difficulty: levels 10, 20, 30 are
		// difficulties 0, 1, 2, and difficulty 2's level is drawn orange.
		Assert.Equal(3, Object.FindObjectsOfType<TotalWarTargetBoardItem>().Length);
		foreach (TotalWarTargetPaperItem paper in Object.FindObjectsOfType<TotalWarTargetPaperItem>())
		{
			TotalWarTargetInfo target = (TotalWarTargetInfo)Get(paper, "_targetInfo");
			Assert.Equal(target.level / 10 - 1, target.difficulty);
			if (target.difficulty == 2)
			{
				Assert.Equal(new Color(1f, 0.6f, 0f, 1f), paper._targetLevel[0].color);
			}
		}
	}

	[Fact]
	public void ATeachersPendingDiscipleRewardStartsItsNoticeOnTheMap()
	{
		StartTests.Boot("Map", out server);
		AppInit.logMsg = string.Empty;
		// The teacher's open info, cancelled, leaves the screen.
		TapThroughNotices(() => Object.FindObjectOfType<PanelTeacherOpenInfo>() != null);
		PanelTeacherOpenInfo info = Object.FindObjectOfType<PanelTeacherOpenInfo>();
		info.SendMessage("OnTapCancel");
		StartTests.RunFrames(300, () => info == null);
		Assert.True(info == null);
		TapThroughNotices(() => Object.FindObjectOfType<PanelStudentProgress>() != null);

		// The user's one student (uid 9) is listed; OK sends the student's reward and the list
		// leaves the screen.
		PanelStudentProgress progress = Object.FindObjectOfType<PanelStudentProgress>();
		Assert.NotNull(progress);
		Assert.NotNull(GameObject.Find("000_StudentProgressItem"));
		progress.SendMessage("OnTapOK");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelGetAlcanaCoin>() != null);
		Assert.True(progress == null);
		Assert.Contains("\"uid\":9", Uri.UnescapeDataString(GameServer.Posted["teacher/rewards_daily"]));
		// On the way the user, below the graduation rank, was shown the teacher list.
		Assert.True(GameServer.Posted.ContainsKey("teacher/candidate"));
		PanelGetAlcanaCoin coins = Object.FindObjectOfType<PanelGetAlcanaCoin>();
		Assert.NotNull(coins);
		// The reply's cheer reward is the coins the panel shows; its OK takes the panel away.
		Assert.Contains("5枚", coins._labelReward.text);
		coins.SendMessage("OnTapOK");
		StartTests.RunFrames(300, () => coins == null);
		Assert.True(coins == null);
		NoException();
	}

	[Fact]
	public void ATeacherListTheServerRefusesLetsTheMapsNoticesGoOn()
	{
		ServerAnswers("teacher/candidate", reply => "{\"res\": 2500}", () =>
		{
			StartTests.Boot("Map", out server);
			AppInit.logMsg = string.Empty;
			// The student's guide leads on to the teacher list, whose request the server refuses:
			// the error's OK lets the notices go on to the student's progress.
			TapThroughNotices(() => Object.FindObjectOfType<SystemWindow>() != null);
			SystemWindow error = Object.FindObjectOfType<SystemWindow>();
			Assert.Contains("師匠候補の取得に失敗しました。", error._message.text);
			error.SendMessage("Execute");
			TapThroughNotices(() => Object.FindObjectOfType<PanelStudentProgress>() != null);
			Assert.NotNull(Object.FindObjectOfType<PanelStudentProgress>());
			NoException();
		});
	}
}
