using System;
using System.Net;
using UnityEngine;
using Xunit;
using static StartTests;

// The battle root's mana and its broken-through loss: in a quest battle the mana slot fills with
// battle time and a felled enemy gives a mana bonus, so the leader's skill lights up and is used;
// an enemy that reaches the field's end loses the battle with the broken-through title.
public class BattleManaTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Opens the first town, taps its quest 211116 and enters the battle.
	void EnterQuest()
	{
		OpenArea(out server);
		Find<LandmarkIcon>().SendMessage("Tap");
		WaitForTown();
		Find<QuestListItem>(q => q.name.EndsWith("211116")).SendMessage("Execute");
		EnterBattle();
	}

	[Fact]
	public void TheManaFillsAndTheLeadersSkillIsUsedOnceItIsThere()
	{
		EnterQuest();
		PanelManaGage mana = InterfaceManager.Get().GetManaGagePanel();
		PanelCharaInfo info = Find<PanelCharaInfo>();
		CharaBehavior leader = info.GetCurrentChara();
		CharaBehavior enemy = Assert.Single(BattleManager.Get().GetAllCharaList(eCharaType.ENEMY));
		Assert.Equal(0, mana.GetCurrentManaNum());
		Assert.False(info._nullSkillButton.isEnabled);

		// The helper down, the leader fights on alone against an enemy that holds out: the slot
		// fills with the leader's job's mana as battle time goes, until its skill (three of them)
		// lights up; the skill's button spends the three.
		Set(Get(BattleManager.Get().GetAllCharaList(eCharaType.PLAYER).Find(c => c != leader), "_param"), "hp", 0);
		Set(Get(enemy, "_param"), "hp", 100000);
		StartTests.RunFrames(1200, () => info._nullSkillButton.isEnabled);
		Assert.True(info._nullSkillButton.isEnabled);
		Assert.Equal(3, mana.GetCurrnetJobManaNum());
		InterfaceManager.Get().OnClickSpSkill();
		Assert.Equal(0, mana.GetCurrnetJobManaNum());
		Assert.True((bool)Get(leader, "_skillRequest"));

		// The enemy falls: a mana comes from where it fell.
		Set(Get(enemy, "_param"), "hp", 0);
		StartTests.RunFrames(2);
		Assert.Equal(1, mana.GetCurrentManaNum());
		NoException();
	}

	// The rule's preset mana is conquest's: a quest battle whose entry rule has it on still
	// starts with an empty mana slot.
	[Fact]
	public void AQuestBattleStartsWithNoManaEvenWhenItsRulePresetsMana()
	{
		ServerAnswers("quest/entry", reply => reply.Replace("\"battleInfo\": {\"id\": 1,", "\"battleInfo\": {\"rule\": {\"preset_mana\": 1}, \"id\": 1,"), () =>
		{
			EnterQuest();
			Assert.Equal(BattleMode.Quest, DataManager.battle.getBattleMode());
			Assert.Equal(1, DataManager.battle.rule.preset_mana);
			Assert.Equal(0, InterfaceManager.Get().GetManaGagePanel().GetCurrentManaNum());
		});
	}

	[Fact]
	public void AnEnemyReachingTheFieldsEndLosesWithTheBrokenThroughTitle()
	{
		EnterQuest();
		// The first wave's enemy has got past the party and stands at the field's end.
		CharaBehavior enemy = Assert.Single(BattleManager.Get().GetAllCharaList(eCharaType.ENEMY));
		enemy.transform.position = new Vector3(GroundManager.GetPosXMax(), 0.0f, enemy.transform.position.z);
		StartTests.RunFrames(600, () => Find<PanelResultLose>() != null && Get(Find<PanelResultLose>(), "_state").ToString() == "SelectContinue");
		Assert.Equal(BattleManager.eBattleSeq.Result, BattleManager.Get().GetBattleSequence());
		Assert.True((bool)Get(Find<PanelResultLose>(), "_overLine"));
		Assert.Contains("突破されてしまった……", Find<PanelCommonDialog>(d => !d.IsDialogClosed())._txtMessage.text);
	}
}
