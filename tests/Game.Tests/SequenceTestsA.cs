using System;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The sequences Party, Compose, ComposeResult, Lottery, Shop, Present, Reward and MultiReward,
// each opened from the Map through SequenceManager against the server stand-in.
public class SequenceTestsA : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Boots to the Map, changes to the sequence `name` and runs frames in real time until it has
	// loaded and finished its transition, then `frames` more.
	void Open(string name, int frames = 300)
	{
		StartTests.Boot("Map", out server);
		SequenceManager.ChangeSequence(name, TransitionType.FadeWait);
		StartTests.RunFrames(1200, () => Application.loadedLevelName == name && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max);
		Assert.Equal(name, Application.loadedLevelName);
		StartTests.RunFrames(frames);
	}

	[Fact]
	public void PartyTakesTheCostCapFromTheUsersData()
	{
		Open("Party");
		Assert.Equal(50, StartTests.Field<SeqParty>("_maxPartyCost"));
	}

	[Fact]
	public void LotteryPlaysTheFortuneTellersLineFromItsDrama()
	{
		Open("Lottery");
		Assert.Equal("……" + Environment.NewLine, Object.FindObjectOfType<PanelLotteryEvent>()._dialogTxt.text);
	}

	[Fact]
	public void ShopListsTheServersGoods()
	{
		Open("Shop");
		Assert.Equal(2, DataManager.shop.list.Length);
		Assert.Equal(2, Object.FindObjectsOfType<ShopListItem>().Length);
	}

	[Fact]
	public void PresentFetchesThePresentList()
	{
		Open("Present");
		Assert.Equal(3, DataManager.user.player.presentList.Length);
	}

	[Fact]
	public void ComposeWaitsWithNoBaseCardChosen()
	{
		Open("Compose");
		Assert.Equal("Wait", StartTests.Field<SeqCompose>("_state").ToString());
		Assert.Equal(-1, SeqCompose._baseCharaIdx);
	}

	[Fact]
	public void MultiRewardWithoutRewardsGoesOnToTheMap()
	{
		StartTests.Boot("Map", out server);
		SequenceManager.ChangeSequence("MultiReward", TransitionType.FadeWait);
		StartTests.RunFrames(1200, () => SequenceManager.GetLastSequenceName() == "MultiReward" && Application.loadedLevelName == "Map");
		Assert.Equal(0, DataManager.reward.GetListCount());
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal("MultiReward", SequenceManager.GetLastSequenceName());
	}
}
