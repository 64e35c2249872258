using System;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

// The sequences of issue 11 (second share): each one opened from the map through the game's own
// SequenceManager, run for a few hundred frames against the server stand-in.
public class SequenceTestsB : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Boots to the map, changes to `name` and runs `frames` frames in real time.
	void Open(string name, int frames = 300)
	{
		StartTests.Boot("Map", out server);
		Console.Error.WriteLine("=== change to " + name);
		SequenceManager.ChangeSequence(name, TransitionType.FadeWait);
		for (int i = 0; i < frames; i++)
		{
			Thread.Sleep(5);
			EngineLoop.Step(1f / 60f);
		}
		Assert.Equal(name, Application.loadedLevelName);
	}

	// A private field of the sequence's root component.
	static object Field<T>(string field) where T : Component
	{
		return typeof(T).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<T>());
	}

	[Fact]
	public void OptionOpensTheBookCoverForTheSettingsPage()
	{
		Open("Option");
		Assert.Equal("Option", Field<SeqOption>("_type").ToString());
		Assert.Equal("CoverOpen", Field<SeqOption>("_effectState").ToString());
	}
}
