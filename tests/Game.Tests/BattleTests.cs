/*
 * Hand-built components driven through EngineLoop, which is reset before and after each test so no
 * objects carry over: a weapon root's scale easing back to one, a raid effect's delayed callback
 * and a first-visit help flag.
 */
using System;
using UnityEngine;
using Xunit;

public class BattleTests : IDisposable
{
	public BattleTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void WeaponScaleResetGrowsTheRootBackToOneOverHalfASecond()
	{
		GameObject root = new GameObject("root");
		GameObject weapon = new GameObject("weapon");
		weapon.transform.parent = root.transform;
		root.transform.localScale = new Vector3(3f, 3f, 3f);
		CharaWeaponModel model = new CharaWeaponModel();
		model.SetWeapon(weapon.transform);

		model.ResetWeaponScale(1f);
		// Eight steps of 1/32 s are 0.25 s, and the scale from 3 should then sit near its midpoint
		// 2; ten more steps (0.5625 s in all) must leave it at exactly one.
		EngineLoop.Run(8, 1f / 32f);
		Assert.InRange(root.transform.localScale.x, 1.8f, 2.2f);
		EngineLoop.Run(10, 1f / 32f);
		Assert.Equal(Vector3.one, root.transform.localScale);
	}

	[Fact]
	public void RaidBossEffectCallsBackOnlyWhenItsAnimationHasEnded()
	{
		GameObject target = new GameObject("map", typeof(RaidEffectReceiver));
		GameObject panel = new GameObject("effect", typeof(Animation));
		PanelRaidBossEffect effect = panel.AddComponent<PanelRaidBossEffect>();
		effect._anim = panel.GetComponent<Animation>();
		effect._anim.clip = effect._anim.GetClip(effect._anim["start"] != null ? "start" : null);
		effect._anim.clip.length = 1f;
		effect._anim.clip.wrapMode = WrapMode.Once;
		effect.Initialize(1, 10, target, "EndRaidEffect");

		EngineLoop.Run(3);
		Assert.Equal(0, target.GetComponent<RaidEffectReceiver>().calls);
		effect.StartEffect();
		EngineLoop.Run(15);
		Assert.Equal(0, target.GetComponent<RaidEffectReceiver>().calls);
		EngineLoop.Run(30);
		Assert.Equal(1, target.GetComponent<RaidEffectReceiver>().calls);
	}

	[Fact]
	public void CasinoRaceHelpShowsOnTheFirstVisitOnly()
	{
		// The key is deleted before and after, so the test begins on a first visit and leaves
		// nothing in PlayerPrefs.
		PlayerPrefs.DeleteKey(RaceInterfaceCtrl.casinoRaceFirstInString);
		GameObject help = new GameObject("help");
		RaceInterfaceCtrl first = new GameObject("race").AddComponent<RaceInterfaceCtrl>();
		first._firstHelp = help;
		EngineLoop.Step();
		Assert.True(help.activeSelf);

		RaceInterfaceCtrl second = new GameObject("race").AddComponent<RaceInterfaceCtrl>();
		second._firstHelp = help;
		// The first controller's step stored the key, so this one sees a repeat visit and hides
		// the shared help object.
		EngineLoop.Step();
		Assert.False(help.activeSelf);
		PlayerPrefs.DeleteKey(RaceInterfaceCtrl.casinoRaceFirstInString);
	}
}

/// <summary>
/// EndRaidEffect is private and is reached only through the message name given to Initialize; calls
/// counts arrivals.
/// </summary>
public class RaidEffectReceiver : MonoBehaviour
{
	public int calls;

	void EndRaidEffect()
	{
		calls++;
	}
}
