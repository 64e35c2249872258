using System;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The casino's games, each opened from the casino town's game menu (PanelTown.Casino, the handler
// that the menu's button sends), played through the server's casino replies to their end and back to
// the map's casino town.
public class CasinoTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	static int Coins
	{
		get { return DataManager.user.player.GetItemNum(ItemCode.COIN_04); }
	}

	// Boots to the Map, answers its notices, and opens the casino's area and town as their buttons do.
	PanelTown OpenCasinoTown()
	{
		StartTests.Boot("Map", out server);
		for (int i = 0; i < 5; i++)
		{
			StartTests.RunFrames(60);
			foreach (PanelCommonDialog notice in Object.FindObjectsOfType<PanelCommonDialog>())
			{
				notice.OK();
			}
		}
		StartTests.OpenTown(SeqMap._casinoAreaID, SeqMap._casinoTownID);
		StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelCasinoList>() != null && StartTests.Field<PanelTown>("_state").ToString() == "Update");
		Assert.True(SeqMap.isNormalCasinoTown);
		return Object.FindObjectOfType<PanelTown>();
	}

	// Runs frames until the casino scene's manager has loaded what it shows.
	static T Loaded<T>() where T : CasinoManager
	{
		StartTests.RunFrames(1200, () => Object.FindObjectOfType<T>() != null && Object.FindObjectOfType<T>().isLoadDone());
		return Object.FindObjectOfType<T>();
	}

	// After the game's end the casino goes back to the map, which opens on the casino town again.
	static void BackInTheCasinoTown()
	{
		StartTests.RunFrames(1200, () => Application.loadedLevelName == "Map" && Object.FindObjectOfType<PanelTown>() != null);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(SeqMap.isNormalCasinoTown);
	}

	// High and Low: a stage won and continued deals the next stage, whose win is taken.
	[Fact]
	public void HighAndLowWinsAStageContinuesToTheNextStopsAndTakesTheCoinsTheServerGives()
	{
		PanelTown town = OpenCasinoTown();
		town.SendMessage("Casino", CasinoGame.HighAndLow);
		StartTests.RunFrames(10);
		((PanelCommonDialog)StartTests.Field<PanelTown>("_commonDialog")).OK();
		CasinoHighAndLowManager game = Loaded<CasinoHighAndLowManager>();
		Assert.Equal(990, Coins);
		Assert.Equal("STAGE 1/5", game._stageLabel.text);
		Assert.Equal("500枚", game._rewardItems[4]._labelReward.text);
		Assert.False(game._rewardItems[5].gameObject.activeSelf);

		game.SendMessage("OnTapHigh");
		StartTests.RunFrames(300, () => game._btnNextEnd.activeSelf);
		Assert.Equal("WIN  20枚", game._resultLabel.text);
		Assert.Equal(3, game._closeCard.GetCardNumber());

		game.SendMessage("OnTapNext");
		StartTests.RunFrames(300, () => game._btnHighLow.activeSelf);
		Assert.Equal("STAGE 2/5", game._stageLabel.text);
		game.SendMessage("OnTapHigh");
		StartTests.RunFrames(300, () => game._btnNextEnd.activeSelf);
		Assert.Equal("WIN  50枚", game._resultLabel.text);
		game.SendMessage("OnTapNext");
		StartTests.RunFrames(300, () => game._btnHighLow.activeSelf);
		Assert.Equal("STAGE 3/5", game._stageLabel.text);
		game.SendMessage("OnTapHigh");
		StartTests.RunFrames(300, () => game._btnNextEnd.activeSelf);

		game.SendMessage("OnTapEnd");
		StartTests.RunFrames(300, () => game._btnBack.activeSelf);
		Assert.True(GameServer.Posted.ContainsKey("casino/end_hal"));
		Assert.Equal(1090, Coins);
		Assert.Equal("1090枚", game._coinLabel.text);
		Assert.Equal("カジノコイン100枚獲得！", game._resultLabel.text);

		game.SendMessage("OnTapBack");
		BackInTheCasinoTown();
	}

	[Fact]
	public void RaceTakesBetsUpToTheCoinsHeldRunsInTheServersOrderAndPaysItsCoins()
	{
		PanelTown town = OpenCasinoTown();
		town.SendMessage("Casino", CasinoGame.CasinoRace);
		StartTests.RunFrames(10);
		PanelCommonDialog firstTips = (PanelCommonDialog)StartTests.Field<PanelTown>("_commonDialog");
		firstTips.OK();
		Object.FindObjectOfType<CasinoListItem>().SendMessage("Execute");
		CasinoRaceManager race = Loaded<CasinoRaceManager>();
		Assert.Equal("Runner1", race._oddsPanels[0]._nameLabel.text);
		Assert.Equal("2", race._oddsPanels[0]._oddsLabel.text);

		// Held down, plus adds bet_min (100) at a time until the 1000 coins held are all bet,
		// below the runner's bet_max (2000); another runner then takes no bet at all.
		race.OnTapOdds(race._oddsPanels[0].gameObject);
		race._betDialog.SendMessage("OnPlusPress");
		StartTests.RunFrames(600, () => !race._betDialog._Plus.isEnabled);
		Assert.Equal("1000/2000", race._betDialog._betNum.text);
		Assert.Equal(0, race.dispCoinNum);
		race._betDialog.SendMessage("OnTapExec");
		race.OnTapOdds(race._oddsPanels[2].gameObject);
		race._betDialog.SendMessage("OnPlusPress");
		StartTests.RunFrames(60);
		Assert.Equal("0/2000", race._betDialog._betNum.text);
		race._betDialog.SendMessage("OnTapExec");

		race.OnTapStart();
		StartTests.RunFrames(1500, () => race._getCoinLabel.text.Length > 0);
		Assert.StartsWith("lane_num=1&race_bets=1000&", GameServer.Posted["casino/raceentry"]);
		Assert.Equal("1着 Runner1  1000枚\n2着 Runner3\n3着 Runner2\n4着 Runner5\n5着 Runner4\n", race._resultLabel.text);
		Assert.Equal("カジノコイン2000枚獲得！", race._getCoinLabel.text);
		Assert.Equal(2000, Coins);

		race.OnTapResult();
		BackInTheCasinoTown();
		Assert.True(GameServer.Posted.ContainsKey("casino/raceselect"));
	}
}
