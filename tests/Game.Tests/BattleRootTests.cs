using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Xunit;
using static StartTests;

// The battle scene's root (SeqBattle): a quest taken in the map's town through /quest/entry into
// the battle, the fight under the behaviour table, the result through /quest/result and on to
// Reward; a lost battle continued, then given up; a quest of more stamina than held; a raid
// ending through /raid/result.
public class BattleRootTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	static List<CharaBehavior> Charas(eCharaType type)
	{
		return BattleManager.Get().GetAllCharaList(type);
	}

	static string Behaviour(CharaBehavior chara)
	{
		return Call(chara, "GetBehaviorMode").ToString();
	}

	// Opens the town and taps the quest in its list.
	void TapQuestInTown(int questId)
	{
		OpenArea(out server);
		Find<LandmarkIcon>().SendMessage("Tap");
		WaitForTown();
		Find<QuestListItem>(q => q.name.EndsWith(questId.ToString())).SendMessage("Execute");
	}

	[Fact]
	public void QuestFromTheTownFightsItsWavesAndRewardsTheCardWon()
	{
		TapQuestInTown(211116);
		EnterBattle();
		Assert.Equal("Battle", Application.loadedLevelName);
		Assert.True(GameServer.Posted.ContainsKey("quest/entry"));
		// The party (its leader, card 1) and the helper, and the first wave's enemy, each under its
		// row of the behaviour table: the enemy walks at the player's side.
		List<CharaBehavior> party = Charas(eCharaType.PLAYER);
		Assert.Equal(2, party.Count);
		Assert.Contains(party, chara => (long)Get(Get(chara, "_param"), "cardIndex") == 1);
		Assert.Contains(party, chara => (bool)Get(Get(chara, "_param"), "isHelper"));
		CharaBehavior enemy = Assert.Single(Charas(eCharaType.ENEMY));
		float start = enemy.transform.position.x;
		StartTests.RunFrames(30);
		Assert.Equal("MoveToPlayer", Behaviour(enemy));
		Assert.True(enemy.transform.position.x > start);

		// The first wave falls to the party and the second (the boss) comes.
		StartTests.RunFrames(1200, () => EnemyManager.Get().GetCurrentWave() == 2);
		Assert.Equal(0, Hp(enemy));
		Assert.True(EnemyManager.Get().IsBossMode());
		Assert.Equal(2, Charas(eCharaType.ENEMY).Count);

		// The boss falls: won, the result posted and the win panel tapped through to Reward.
		StartTests.RunFrames(1200, () => Find<PanelResultWin>() != null);
		Assert.Equal(BattleManager.eBattleSeq.Result, BattleManager.Get().GetBattleSequence());
		Assert.True(GameServer.Posted.ContainsKey("quest/result"));
		// The win panel counts the leader's experience up beside the body picture loaded for the battle.
		StartTests.RunFrames(1800, () => Get(Find<PanelResultWin>(), "_state").ToString() == "ExpChara");
		Assert.NotNull(Assert.Single(((daBattleEarning)Get(Find<PanelResultWin>(), "_battleEarnings")).chara).charaTex);
		TapUntil("Reward");
		StartTests.RunFrames(300, () => Find<RewardedCard>() != null && Get(Find<RewardedCard>(), "_cardInfo") != null);
		Assert.Equal(2, ((CardInfo)Get(Find<RewardedCard>(), "_cardInfo")).ID);
		Assert.Equal(10050, DataManager.user.player.money);
	}

	[Fact]
	public void AWaveThatListsNoEnemiesIsEnteredAndTheNextWaveComes()
	{
		// The server's quest entry with its first wave sent without an enemy list.
		ServerAnswers("quest/entry", reply =>
		{
			int from = reply.IndexOf(",\\\"enemy\\\":[");
			return reply.Remove(from, reply.IndexOf("]},{\\\"seq\\\":2") + 1 - from);
		}, () =>
		{
			TapQuestInTown(211116);
			EnterBattle();
			Assert.Equal(2, BattleDataManager.GetEnemyList().Length);
			StartTests.RunFrames(600, () => EnemyManager.Get().GetCurrentWave() == 2);
			Assert.Equal(30, Hp(Assert.Single(Charas(eCharaType.ENEMY))));
		});
	}

	// Puts the party down and waits for the lose panel to offer the continue.
	static PanelResultLose PartyDown()
	{
		foreach (CharaBehavior chara in Charas(eCharaType.PLAYER))
		{
			Set(Get(chara, "_param"), "hp", 0);
		}
		StartTests.RunFrames(600, () => Find<PanelResultLose>() != null && Get(Find<PanelResultLose>(), "_state").ToString() == "SelectContinue");
		return Find<PanelResultLose>();
	}

	[Fact]
	public void LostBattleShowsTheLosePanelContinuesAndGivesUpToTheMap()
	{
		TapQuestInTown(211116);
		EnterBattle();
		PanelResultLose lose = PartyDown();
		Assert.True(lose._nullLosePlate.activeSelf);
		Assert.Equal(BattleManager.eBattleSeq.Result, BattleManager.Get().GetBattleSequence());

		// Revived with a stone: /user/continue, the party back on its feet and the fight on.
		lose.SendMessage("ContinueGame", "復活する！");
		StartTests.RunFrames(300, () => BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle);
		Assert.True(GameServer.Posted.ContainsKey("user/continue"));
		Assert.Null(Find<PanelResultLose>());
		Assert.All(Charas(eCharaType.PLAYER), chara => Assert.True(Hp(chara) > 0));
		// Nothing is sent while the player may still continue.
		Assert.False(GameServer.Posted.ContainsKey("quest/result"));

		lose = PartyDown();
		lose.SendMessage("ContinueGame", "あきらめる");
		lose.SendMessage("QuitGame", "はい");
		StartTests.RunFrames(1200, () => Application.loadedLevelName == "Map");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(GameServer.Posted.ContainsKey("quest/result"));
	}

	[Fact]
	public void QuestOfMoreStaminaThanHeldAsksForRecovery()
	{
		TapQuestInTown(211201);
		StartTests.RunFrames(600, () => Find<PanelRecoverSelect>() != null);
		Assert.NotNull(Find<PanelRecoverSelect>());
		Assert.Equal(10, DataManager.user.player.staminaNow);
		Assert.False(GameServer.Posted.ContainsKey("quest/entry"));

		// The stamina item that the panel offers, used: /user/recover_ap, then the helpers.
		Find<SeqMap>().SendMessage("RecoverAP", SeqMap.RecoverApItem.Use_Stamina_01);
		StartTests.RunFrames(600, () => Find<HelperInfoItem>() != null);
		Assert.True(GameServer.Posted.ContainsKey("user/recover_ap"));
		Assert.Equal(20, DataManager.user.player.staminaNow);
		Assert.NotNull(Find<HelperInfoItem>());
	}

	[Fact]
	public void RaidBattleEndsThroughTheRaidResult()
	{
		// The raid boss's button on the area map opens the raid town and its bosses.
		OpenArea(out server);
		Find<SeqMap>().SendMessage("SelectRaidBoss");
		WaitForTown();
		StartTests.RunFrames(600, () => Find<RaidListItem>(r => r._raidInfo.boss_id == 1) != null);
		Find<RaidListItem>(r => r._raidInfo.boss_id == 1).SendMessage("Execute");
		// One soul spent on the attack.
		StartTests.RunFrames(300, () => Find<PanelRaidBossWindow>() != null);
		Find<PanelRaidBossWindow>().SendMessage("Cancel");
		EnterBattle();
		Assert.True(GameServer.Posted.ContainsKey("raid/entry"));
		Assert.Equal(BattleMode.RaidBoss, DataManager.battle.getBattleMode());
		StartTests.RunFrames(1800, () => GameServer.Posted.ContainsKey("raid/result"));
		Assert.True(GameServer.Posted.ContainsKey("raid/result"));
		Assert.False(GameServer.Posted.ContainsKey("quest/result"));
		Assert.True(DataManager.battle.raidDamage >= 30);
	}
}
