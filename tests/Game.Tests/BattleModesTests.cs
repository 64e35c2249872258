using System;
using System.Net;
using UnityEngine;
using Xunit;
using static StartTests;

// The battle modes that the map enters besides the quest and the raid, each from its entry on the
// map through its entry request, the fight in the battle root and its result request to where the
// code then goes: the uzu from the area map's rift to UzuReward and back to the map, its next stage
// played; the total war from its target board back to its menu; the conquest from its stage to the
// base won.
public class BattleModesTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Taps the first helper and decides on the party: the map sends the mode's entry and the
	// battle starts; then the party wins and the win panel comes up with the mode's result posted.
	static void FightToTheWinPanel(BattleMode mode, string entry, string result)
	{
		EnterBattle();
		Assert.Equal(mode, DataManager.battle.getBattleMode());
		Assert.True(Posted(entry));
		Assert.False(Posted(result));

		StartTests.RunFrames(1800, () => Find<PanelResultWin>() != null);
		Assert.NotNull(Find<PanelResultWin>());
		Assert.True(Posted(result));
		Assert.False(Posted("quest/result"));
	}

	[Fact]
	public void UzuFromTheAreaMapsRiftShowsThePointsAndTheFirstClearBoxThenGoesBackToItsNextStage()
	{
		// The rift on the area map opens the uzu town; its first stage is tapped.
		OpenArea(out server);
		Find<LandmarkIcon>(l => l.GetState() == LandmarkIcon.OpenState.Uzu).SendMessage("Tap");
		// The first visit plays the rift's opening, whose reply hands on the user's record of it.
		StartTests.RunFrames(1200, () => Application.loadedLevelName == "Event" && Find<EventPlayer>() != null && Find<EventPlayer>()._dialogTxt.text.Length > 0);
		Assert.True(Posted("uzu/opening"));
		Assert.NotNull(DataManager.Uzu.GetUzuUser(1));
		Find<EventPlayer>().SendMessage("Next");
		Find<EventPlayer>().SendMessage("Next");
		StartTests.RunFrames(1200, () => Application.loadedLevelName == "Map" && Find<UzuListItem>() != null);
		// The map's notices, closed as they come up.
		StartTests.RunFrames(1200, () => { Find<PanelCommonDialog>(d => !d.IsDialogClosed())?.OK(); return Get(Find<SeqMap>(), "_notifyMode").ToString() == "None"; });
		Find<UzuListItem>(u => (bool)Get(u, "_isPlayable")).SendMessage("OnTapQuest", null);
		FightToTheWinPanel(BattleMode.Uzu, "uzu/entry", "uzu/result");

		// The uzu result: the points gained counted up from those held before, the first clear's
		// box with the coins in it.
		TapUntil("UzuReward");
		Assert.Equal(0, DataManager.Uzu._uzuResultInfo.PreResultUzuUser.point);
		StartTests.RunFrames(600, () => Find<PanelGetUzuPoint>().IsFinished());
		PanelGetUzuPoint point = Find<PanelGetUzuPoint>();
		Assert.Equal("+10pt", ((UILabel)Get(point, "_addPoint")).text);
		Assert.Equal("10pt", ((UILabel)Get(point, "_totalPoint")).text);
		StartTests.RunFrames(600, () => Find<ItemTreasureBox>() != null);
		Assert.Equal("100", Find<ItemTreasureBox>()._getNum.text);

		TapUntil("Map");
		Assert.Equal(10100, DataManager.user.player.money);
		Assert.True(DataManager.Uzu.GetUzuUser(1).IsClear(1));

		// Back in the uzu's town the list slides on to the stage it opened, the town takes taps
		// again and the new stage is played.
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
		// Its one key went on the first stage: the recovery item the panel offers is used
		// (/user/recover_uzu), then the helpers.
		StartTests.RunFrames(600, () => Find<PanelRecoverSelect>() != null);
		Find<SeqMap>().SendMessage("RecoverChallengeKey", SeqMap.RecoverChallengeKeyItem.Use_ChallengeRecover);
		EnterBattle();
		Assert.True(Posted("user/recover_uzu"));
		Assert.True(Posted("uzu/entry"));
	}

	[Fact]
	public void TotalWarFromItsTargetBoardEndsThroughItsResultBackAtItsMenu()
	{
		// The total war's town: its menu accepts the request and opens the target board.
		OpenArea(out server);
		Find<LandmarkIcon>(l => l.GetID() == SeqMap._totalWarTownID).SendMessage("Tap");
		StartTests.RunFrames(600, () => Find<PanelTotalWarMenu>() != null);
		Find<PanelTotalWarMenu>().SendMessage("OnTapNext");
		StartTests.RunFrames(600, () => Find<TotalWarTargetPaperItem>() != null && !Find<PanelTotalWar>().isMessagePlay());
		Assert.True(Posted("totalwar/accept"));

		// A target on the board, its detail decided.
		Find<TotalWarTargetPaperItem>().SendMessage("Execute");
		StartTests.RunFrames(600, () => Find<PanelTotalWarTargetDetailList>() != null && !Find<PanelTotalWar>().isMessagePlay());
		Find<PanelTotalWarTargetDetailList>().SendMessage("OnTapOk");
		FightToTheWinPanel(BattleMode.TotalWar, "totalwar/entry", "totalwar/result");
		Assert.Equal(-1, DataManager.totalwar.clientData.selected_target_id);

		// Back in the total war's town, its menu showing the action points left.
		TapUntil("Map");
		StartTests.RunFrames(600, () => Find<PanelTotalWarMenu>() != null && ((UILabel[])Get(Find<PanelTotalWarMenu>(), "_labelAP"))[0].text != "");
		Assert.True(SeqMap.isTotalWarTown);
		Assert.Equal("90", ((UILabel[])Get(Find<PanelTotalWarMenu>(), "_labelAP"))[0].text);
		Assert.Equal(10030, DataManager.user.player.money);
	}

	[Fact]
	public void ConquestFromItsStageEndsThroughItsResultWithTheBaseWon()
	{
		// The conquest's button on the area map opens its stage; the stage is tried.
		OpenArea(out server);
		EnterConquestStage();
		Assert.True(Posted("subjugation/try"));
		// The first visit's tips, closed.
		((PanelCommonDialog)Get(Find<PanelTown>(), "_commonDialog")).OK();

		// The first enemy base, attacked from its window.
		Find<ConquestListItem>(c => !c.isHome() && c.getBaseID() == 1).SendMessage("Execute");
		StartTests.RunFrames(300, () => GameObject.Find("ConquestWindow_1") != null);
		GameObject.Find("ConquestWindow_1").SendMessage("SelectBattleEntry");
		FightToTheWinPanel(BattleMode.Conquest, "subjugation/entry", "subjugation/result");
		Assert.Equal(1, DataManager.conquest.getPreBattleBaseId());

		// Back in the conquest's town, the base won is smashed on the map.
		TapUntil("Map");
		StartTests.RunFrames(600, () => DataManager.conquest.getPreBattleBaseId() == -1);
		Assert.True(SeqMap.isConquestTown);
		ConquestListItem won = Find<ConquestListItem>(c => !c.isHome() && c.getBaseID() == 1);
		Assert.Equal((int)User_conquestMap.ConquestStatus.WIN_BATTLE, won._conquestInfo.status);
		Assert.True(won.isEndSmashedEffect());
		Assert.Equal(10020, DataManager.user.player.money);
	}
}
