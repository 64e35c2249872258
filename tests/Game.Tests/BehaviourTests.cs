using System;
using System.Net;
using UnityEngine;
using Xunit;
using static StartTests;

// The battle behaviours that the behaviour table (Constants._BehaviorModeArray) names, through
// CharaBehavior as a battle makes it: each character's parameters from BattleParam.CreatePlayer (a
// player from the user's card, an enemy from its character as EnemyManager does), its body from
// CharacterFactory.CreateCharacterByParam, added to the BattleManager of a battle root, and the
// engine's frame loop driving them once the battle sequence is on.
public class BehaviourTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Boots to the map (the masters and the user's cards), then loads a battle root carrying the
	// managers of the battle scene on a ground of three lines.
	void StartBattle()
	{
		StartTests.Boot("Map", out server);
		EngineLoop.RegisterScene("BehaviourTests", typeof(BattleManager), typeof(PlayerManager), typeof(EnemyManager), typeof(GroundManager), typeof(InterfaceManager), typeof(BattleEffectManager), typeof(Camera), typeof(CameraManager));
		Application.LoadLevel("BehaviourTests");
		EngineLoop.Step();
		GroundManager.Get().Setup(BattleManager.eBattleFieldType.kBattle, 0);
		BattleManager.Get().SetBattleSequence(BattleManager.eBattleSeq.Battle);
	}

	// A character on ground cell (x, z) whose row of the behaviour table is (type, move, battle);
	// an enemy of no row stands still. CreatePlayer leaves the battle data that its character has
	// no master field for at 0, so the reach, body, speeds and defence rates are set here.
	static CharaBehavior Make(eCharaType type, MOVE_TYPE move, BATTLE_TYPE battle, int x, int z)
	{
		BattleParam param = new BattleParam();
		CardInfo card = (type == eCharaType.PLAYER) ? DataManager.user.player.GetCardInfoByIndex(1) : new CardInfo(2, CardType.Chara);
		Call(param, "CreatePlayer", card, false, false, false, false, false, null);
		Set(param, "moveType", move);
		Set(param, "battleType", battle);
		Set(param, "attackRadius", 1.5f);
		Set(param, "statusAtkRadius", 1.0f);
		Set(param, "bodyRadius", 0.5f);
		Set(param, "statusBodyRadius", 1.0f);
		Set(param, "moveSpeed", 3.0f);
		Set(param, "attackSpeed", 0.5f);
		Set(param, "shotSpeed", 12.0f);
		Set(param, "defphysics", 1.0f);
		Set(param, "defmagic", 1.0f);
		CharaBehavior chara = CharacterFactory.CreateCharacterByParam(type, param, type + " " + x + "," + z, x, z).GetComponent<CharaBehavior>();
		Set(param, "myCharaBehavior", chara);
		BattleManager.Get().addCharaBehavior(chara, type == eCharaType.PLAYER);
		return chara;
	}

	static void Run(float seconds, Func<bool> done = null)
	{
		for (int i = 0; i < seconds * 30 && (done == null || !done()); i++)
		{
			EngineLoop.Step(1f / 30f);
		}
	}

	[Fact]
	public void NearAttackWaitsStrikesTheNearestInReachOnlyAndWalksToTheFoeItIsLuredTo()
	{
		StartBattle();
		CharaBehavior fighter = Make(eCharaType.PLAYER, MOVE_TYPE.NONE, BATTLE_TYPE.SHORT_ATTACK, 7, 1);
		CharaBehavior far = Make(eCharaType.ENEMY, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 4, 1);
		Vector3 home = fighter.transform.position;

		// Nothing in reach: the fighter stands and waits.
		Run(1f);
		Assert.Equal(eBehaviorMode.Wait, Call(fighter, "GetBehaviorMode"));
		Assert.Equal(eCharaState.Wait, Call(fighter, "GetState"));
		Assert.Equal(home, fighter.transform.position);
		Assert.Equal(100, Hp(far));

		// Two foes in reach (1.5 and 1.0 away): only the nearer is struck, and no one out of reach.
		CharaBehavior side = Make(eCharaType.ENEMY, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 6, 1);
		CharaBehavior near = Make(eCharaType.ENEMY, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 7, 2);
		Run(2f);
		Assert.InRange(Hp(near), 1, 80);
		Assert.Equal(100, Hp(side));
		Assert.Equal(100, Hp(far));

		// Lured to the far foe (as a gathering skill makes its foes target its user), the fighter
		// walks until the foe is in reach and strikes it.
		Call(fighter, "RequestEnemyTarget", far, true, false);
		Run(4f, () => Hp(far) < 100);
		Assert.True(Hp(far) < 100);
		Assert.InRange(Vector3.Distance(fighter.transform.position, far.transform.position), 0f, 2f);
	}

	[Fact]
	public void LineAttackHitsTheFirstFoeOnItsLine()
	{
		StartBattle();
		Make(eCharaType.PLAYER, MOVE_TYPE.NONE, BATTLE_TYPE.LONG_ATTACK, 8, 1);
		CharaBehavior nearer = Make(eCharaType.ENEMY, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 6, 0);
		CharaBehavior first = Make(eCharaType.ENEMY, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 4, 1);
		CharaBehavior behind = Make(eCharaType.ENEMY, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 2, 1);

		Run(3f, () => Hp(first) < 100);
		Assert.True(Hp(first) < 100);
		// the time that shot would take to fly on to the one behind
		Run(0.3f);
		Assert.Equal(100, Hp(behind));
		Assert.Equal(100, Hp(nearer));
	}

	[Fact]
	public void HealRaisesTheMostWoundedAllyInItsRange()
	{
		StartBattle();
		CharaBehavior healer = Make(eCharaType.PLAYER, MOVE_TYPE.NONE, BATTLE_TYPE.HEAL, 8, 1);
		// The healer's data, which nothing fills from a master yet: a circle of 3 around it, a tenth
		// of the ally's most HP a heal, every 2 seconds.
		object healerParam = Get(Get(healer, "_param"), "_healerParam");
		object heal = Get(healerParam, "_param");
		Set(heal, "_healRadius", 3.0f);
		Set(heal, "_healRate", 0.1f);
		Set(heal, "_healSpeed", 2.0f);
		Set(healerParam, "_param", heal);
		CharaBehavior scratched = Make(eCharaType.PLAYER, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 7, 1);
		CharaBehavior wounded = Make(eCharaType.PLAYER, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 8, 0);
		CharaBehavior outOfReach = Make(eCharaType.PLAYER, MOVE_TYPE.NONE, BATTLE_TYPE.NONE, 3, 1);
		Set(Get(scratched, "_param"), "hp", 80);
		Set(Get(wounded, "_param"), "hp", 50);
		Set(Get(outOfReach, "_param"), "hp", 30);

		Run(1f, () => Hp(wounded) > 50);
		Assert.Equal(60, Hp(wounded));
		Assert.Equal(80, Hp(scratched));
		Assert.Equal(30, Hp(outOfReach));
	}
}
