using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

// The sequences reached after getting or changing a card (issue 11, the server data): the card
// comes through DataAccessor from the server stand-in's reply, then the sequence opens on it.
public class SequenceTestsData : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Runs frames in real time until done (WWW is real HTTP).
	static void RunUntil(Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			Thread.Sleep(5);
			EngineLoop.Step(1f / 60f);
		}
	}

	static void Open(string name)
	{
		SequenceManager.ChangeSequence(name, TransitionType.FadeWait);
		RunUntil(() => false, 300);
		Assert.Equal(name, Application.loadedLevelName);
	}

	static object Field<T>(string field) where T : Component
	{
		var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
		return typeof(T).GetField(field, flags).GetValue(UnityEngine.Object.FindObjectOfType<T>());
	}

	[Fact]
	public void RewardShowsTheCardReceivedFromPresents()
	{
		StartTests.Boot("Map", out server);
		DP_RESULT? result = null;
		DataManager.accessor.receivePresent(r => result = r, new long[] { 1, 2 });
		RunUntil(() => result != null);
		Assert.Equal(DP_RESULT.OK, result);
		Assert.Equal(1, SeqReward.GetCardListNum());
		Assert.Equal(4, DataManager.user.player.card.Length);
		Open("Reward");
		var shown = (List<CardInfo>)Field<SeqReward>("_currentGetCardList");
		Assert.Equal(2, Assert.Single(shown).ID);
	}

	[Fact]
	public void ComposeResultShowsTheBaseCardBeforeAndAfterTheFusion()
	{
		StartTests.Boot("Map", out server);
		DP_RESULT? result = null;
		DataManager.accessor.execCompose(r => result = r, 1, new long[] { 3 }, 0);
		RunUntil(() => result != null);
		Assert.Equal(DP_RESULT.OK, result);
		Assert.Equal(2, DataManager.user.player.card.Length);
		Open("ComposeResult");
		var info = (CharaResultInfo)Field<SeqComposeResult>("_charaResult");
		Assert.Equal(1, info.prev.lv);
		Assert.Equal(2, info.now.lv);
	}
}
