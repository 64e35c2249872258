/*
 * Each test boots to Map, calls DataManager.accessor with a callback that stores the server's
 * result, runs frames until that result arrives, checks the user's card count, then switches to
 * the sequence and reads its private state by reflection.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Xunit;

// The sequences reached after getting or changing a card (Reward and ComposeResult): the card
// comes through DataAccessor from the server stand-in's reply, then the sequence opens on it.
public class SequenceTestsData : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		// Engine state is cleared first, so the next test's Boot starts without this test's
		// objects.
		EngineLoop.Reset();
		server?.Close();
	}

	static void Open(string name)
	{
		SequenceManager.ChangeSequence(name, TransitionType.FadeWait);
		// A FadeWait change needs frames to finish, so 300 frames run before the loaded level is
		// checked.
		StartTests.RunFrames(300);
		Assert.Equal(name, Application.loadedLevelName);
	}

	[Fact]
	public void RewardShowsTheCardReceivedFromPresents()
	{
		StartTests.Boot("Map", out server);
		DP_RESULT? result = null;
		DataManager.accessor.receivePresent(r => result = r, new long[] { 2, 3 });
		// The callback runs only as frames advance, so frames run until it sets `result`, at most
		// 600.
		StartTests.RunFrames(600, () => result != null);
		Assert.Equal(DP_RESULT.OK, result);
		Assert.Equal(1, SeqReward.GetCardListNum());
		Assert.Equal(9, DataManager.user.player.card.Length);
		Open("Reward");
		var shown = (List<CardInfo>)StartTests.Field<SeqReward>("_currentGetCardList");
		Assert.Equal(2, Assert.Single(shown).ID);
	}

	[Fact]
	public void ComposeResultShowsTheBaseCardBeforeAndAfterTheFusion()
	{
		StartTests.Boot("Map", out server);
		DP_RESULT? result = null;
		DataManager.accessor.execCompose(r => result = r, 1, new long[] { 3 }, 0);
		StartTests.RunFrames(600, () => result != null);
		Assert.Equal(DP_RESULT.OK, result);
		Assert.Equal(7, DataManager.user.player.card.Length);
		Open("ComposeResult");
		var info = (CharaResultInfo)StartTests.Field<SeqComposeResult>("_charaResult");
		Assert.Equal(1, info.prev.lv);
		Assert.Equal(2, info.now.lv);
	}
}
