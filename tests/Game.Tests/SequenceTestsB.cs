/*
 * Each test boots to the map, optionally seeds game state, changes to one sequence and runs a
 * fixed number of frames. It then checks the loaded level, or private fields read through
 * StartTests.Field. Dispose resets the loop and closes that test's server.
 */
using System;
using System.Net;
using UnityEngine;
using Xunit;

// The sequences Option, Event, Intro, UzuReward, SelectBattle, Alchemy and SearchMaterial, each
// opened from the map through the game's own SequenceManager, run for a few hundred frames against
// the server stand-in.
public class SequenceTestsB : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Boots to the map, does what a caller does before (`before`), changes to `name` and runs
	// `frames` frames in real time.
	void Open(string name, int frames = 300, Action before = null)
	{
		StartTests.Boot("Map", out server);
		// Runs after Boot because Boot restores every static to its launch value, which would wipe
		// anything set earlier.
		before?.Invoke();
		SequenceManager.ChangeSequence(name, TransitionType.FadeWait);
		// There is no wait for a settled transition, so tests whose sequence moves on (Event to
		// Friend, UzuReward to Map, SelectBattle to Battle6) see where it ended.
		StartTests.RunFrames(frames);
	}

	[Fact]
	public void OptionOpensTheBookCoverForTheSettingsPage()
	{
		Open("Option");
		Assert.Equal("Option", Application.loadedLevelName);
		Assert.Equal("Option", StartTests.Field<SeqOption>("_type").ToString());
		Assert.Equal("Done", StartTests.Field<SeqOption>("_effectState").ToString());
	}

	[Fact]
	public void EventWithADramaOfNoCharactersGoesOnToTheNextSequence()
	{
		// A drama with an empty character list and "Friend" as the sequence to go on to.
		Open("Event", 300, () => SeqEvent.SetDramaInfo(new daDrama { charaList = new string[0] }, "Friend"));
		Assert.Equal("Friend", Application.loadedLevelName);
	}

	[Fact]
	public void IntroLoadsTheFirstChapterOfItsDramaIntoTheTutorialDialog()
	{
		Open("Intro");
		Assert.Equal("Intro", Application.loadedLevelName);
		EventParser.QuestData chapter = (EventParser.QuestData)StartTests.Field<PanelTutorialDialog>("_questData");
		Assert.Equal("1", chapter._tag);
		Assert.Equal(5, chapter._eventList.Count);
	}

	[Fact]
	public void UzuRewardWithNothingGainedGoesBackToTheMap()
	{
		// Only a default battle result, so nothing was gained; the last sequence still reads
		// UzuReward after the return to the map.
		Open("UzuReward", 300, () => DataManager.Uzu._uzuResultInfo = new UzuResultInfo { uzu_result = new UzuBattleResultData() });
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal("UzuReward", SequenceManager.GetLastSequenceName());
	}

	[Fact]
	public void SelectBattleGoesOnToTheFieldBattleSceneForAFieldBattle()
	{
		// The field type is set to FIELD, and the battle scene loaded is asserted as Battle6.
		Open("SelectBattle", 300, () => DataManager.battle.field_type = (int)BattleDataManager.BATTLE_FILE_TYPE.FIELD);
		Assert.Equal("Battle6", Application.loadedLevelName);
	}

	[Fact]
	public void AlchemyPanelsReferToTheSequenceAndItWaitsForInput()
	{
		Open("Alchemy");
		SeqAlchemy alchemy = UnityEngine.Object.FindObjectOfType<SeqAlchemy>();
		Assert.Same(alchemy, alchemy._alchemyBase.GetComponentInChildren<PanelAlchemy>()._seqAlchemy);
		Assert.Equal("Wait", StartTests.Field<SeqAlchemy>("_sequense").ToString());
	}

	[Fact]
	public void SearchMaterialFetchesTheSearchesAndTheFriends()
	{
		Open("SearchMaterial");
		Assert.Equal("SearchMaterial", Application.loadedLevelName);
		Assert.True(GameServer.Posted.ContainsKey("explorer/list"));
		Assert.True(GameServer.Posted.ContainsKey("friend/list"));
	}
}
