using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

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

	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static object Get(object obj, string name)
	{
		PropertyInfo property = obj.GetType().GetProperty(name, Members);
		return property != null ? property.GetValue(obj) : obj.GetType().GetField(name, Members).GetValue(obj);
	}

	static void Set(object obj, string name, object value)
	{
		PropertyInfo property = obj.GetType().GetProperty(name, Members);
		if (property != null) property.SetValue(obj, value); else obj.GetType().GetField(name, Members).SetValue(obj, value);
	}

	static T Find<T>(Func<T, bool> match = null) where T : Object
	{
		return Array.Find(Object.FindObjectsOfType<T>(), o => match == null || match(o));
	}

	// A tap on the screen, as FingerGestures reports it to the panels that wait for one.
	static void TapScreen()
	{
		Delegate tap = (Delegate)typeof(FingerGestures).GetField("OnFingerTap", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		tap?.DynamicInvoke(0, Vector2.zero);
	}

	static List<CharaBehavior> Charas(eCharaType type)
	{
		return BattleManager.Get().GetAllCharaList(type);
	}

	static string Behaviour(CharaBehavior chara)
	{
		return chara.GetType().GetMethod("GetBehaviorMode", Members).Invoke(chara, null).ToString();
	}

	static int Hp(CharaBehavior chara)
	{
		return (int)Get(Get(chara, "_param"), "hp");
	}

	// Boots to the map (what an earlier test posted forgotten), closes the news and opens the
	// first area.
	void OpenArea()
	{
		StartTests.Boot("Map", out server);
		lock (GameServer.Posted)
		{
			GameServer.Posted.Clear();
		}
		StartTests.RunFrames(300, () => Find<PanelWebDialog>() != null);
		Find<PanelWebDialog>().SendMessage("OnClose", null);
		StartTests.RunFrames(300, () => GameObject.Find("Panel_Web") == null);
		Find<PanelHome>().SelectArea(1);
		StartTests.RunFrames(600, () => Find<LandmarkIcon>() != null);
	}

	static void WaitForTown()
	{
		StartTests.RunFrames(600, () => Find<PanelTown>() != null && Get(Find<PanelTown>(), "_state").ToString() == "Update");
	}

	// Opens the town and taps the quest in its list.
	void TapQuestInTown(int questId)
	{
		OpenArea();
		Find<LandmarkIcon>().SendMessage("Tap");
		WaitForTown();
		Find<QuestListItem>(q => q.name.EndsWith(questId.ToString())).SendMessage("Execute");
	}

	// Taps the first helper, then decides on the party: the map enters the battle.
	void EnterBattle()
	{
		StartTests.RunFrames(600, () => Find<HelperInfoItem>() != null);
		Find<HelperInfoItem>().SendMessage("OnClickItem");
		StartTests.RunFrames(600, () => Get(Find<PanelHelperSelect>(), "_state").ToString() == "CheckParty");
		Find<PanelHelperSelect>().SendMessage("OnClickPartyDecide", 0);
		StartTests.RunFrames(1200, () => BattleManager.Get() != null && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle);
		Assert.Equal(BattleManager.eBattleSeq.Battle, BattleManager.Get().GetBattleSequence());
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
		StartTests.RunFrames(3000, () =>
		{
			TapScreen();
			return Application.loadedLevelName == "Reward";
		});
		Assert.Equal("Reward", Application.loadedLevelName);
		StartTests.RunFrames(300, () => Find<RewardedCard>() != null && Get(Find<RewardedCard>(), "_cardInfo") != null);
		Assert.Equal(2, ((CardInfo)Get(Find<RewardedCard>(), "_cardInfo")).ID);
		Assert.Equal(10050, DataManager.user.player.money);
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
		OpenArea();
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
