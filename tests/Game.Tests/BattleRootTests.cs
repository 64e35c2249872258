using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The battle scene's root (SeqBattle): a quest taken in the map's town through /quest/entry into
// the battle, the fight under the behaviour table, the result through /quest/result and on to
// Reward; a lost battle given up; a quest of more stamina than held; a raid ending through
// /raid/result.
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

	// Boots to the map, closes the news, opens the first area and its town, and taps the quest.
	void TapQuestInTown(int questId)
	{
		StartTests.Boot("Map", out server);
		StartTests.RunFrames(300, () => Find<PanelWebDialog>() != null);
		Find<PanelWebDialog>().SendMessage("OnClose", null);
		StartTests.RunFrames(300, () => GameObject.Find("Panel_Web") == null);
		Find<PanelHome>().SelectArea(1);
		StartTests.RunFrames(600, () => Find<LandmarkIcon>() != null);
		Find<LandmarkIcon>().SendMessage("Tap");
		StartTests.RunFrames(600, () => Find<PanelTown>() != null && Get(Find<PanelTown>(), "_state").ToString() == "Update");
		Find<QuestListItem>(q => q.name.EndsWith(questId.ToString())).SendMessage("Execute");
	}

	// Taps the quest, then the first helper, then decides on the party: the map enters the quest.
	void EnterQuest(int questId)
	{
		TapQuestInTown(questId);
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
		EnterQuest(211116);
		Assert.Equal("Battle", Application.loadedLevelName);
		Assert.True(GameServer.Posted.ContainsKey("quest/entry"));
		// The party of three and the helper, and the first wave's enemy, each under its row of the
		// behaviour table: the enemy walks at the player's side.
		Assert.Equal(4, Charas(eCharaType.PLAYER).Count);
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
}
