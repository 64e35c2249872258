using System;
using System.Net;
using UnityEngine;
using Xunit;

// The Map sequence: after the title's login it comes up on its home screen and idles there.
public class SequenceTestsMap : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	[Fact]
	public void MapComesUpShowingThePlayerFromTheUserData()
	{
		StartTests.Boot("Map", out server);
		StartTests.RunFrames(300);
		SeqMap map = UnityEngine.Object.FindObjectOfType<SeqMap>();
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PanelHome>());
		Assert.Equal("Player", map._gameInfo._playerName.text);
		Assert.Equal("100", map._gameInfo._playerLv.text);
		Assert.True(GameServer.Posted.ContainsKey("event/banner"));
	}
}
