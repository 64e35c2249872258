using System;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and one clock for the process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests : IDisposable
{
	public EngineTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void FadeObjectHidesInAwakeAndDestroysItselfWhenTheFadeEnds()
	{
		GameObject go = new GameObject("fade", typeof(BoxCollider));
		FadeObject fade = go.AddComponent<FadeObject>();
		Assert.False(go.activeSelf);

		fade.FadeStart(0.5f, Color.black, Color.clear, true);
		Assert.True(go.activeSelf && go.collider.enabled);
		// At 1/30 s a frame, a 0.5 s fade takes 15 frames. The range allows one more frame for the
		// destroy to take effect.
		Assert.True(EngineLoop.RunUntil(() => go == null, 60));
		Assert.InRange(Time.frameCount, 15, 16);
	}

	[Fact]
	public void InstantiatedEffectCountsWithItsOwnParticleAndDiesAtTheEndOfItsLife()
	{
		GameObject prefab = new GameObject("effect");
		GameObject particle = new GameObject("particle", typeof(ParticleSystem));
		particle.transform.parent = prefab.transform;
		BattleEffectParticleLifeCtrl life = prefab.AddComponent<BattleEffectParticleLifeCtrl>();
		life._particle = particle.GetComponent<ParticleSystem>();
		life._LifeTime = 0.2f;

		GameObject copy = UnityEngine.Object.Instantiate(prefab);
		BattleEffectParticleLifeCtrl copyLife = copy.GetComponent<BattleEffectParticleLifeCtrl>();
		// Instantiate points the copy's reference at its own child, not at the prefab's particle.
		Assert.Same(copy.transform.GetChild(0).GetComponent<ParticleSystem>(), copyLife._particle);

		UnityEngine.Object.Destroy(particle);
		EngineLoop.Step();
		// A destroyed object compares equal to null after the next Step, so the prefab's reference
		// reads as null.
		Assert.True(life._particle == null);
		Assert.True(EngineLoop.RunUntil(() => copy == null, 10));
		Assert.False(prefab == null);
		// The destroyed particle still counted in the frame it was destroyed in, and never after.
		Assert.Equal(1f / 30f, life._LifeCount, 4);
	}

	[Fact]
	public void LoadedLevelFillsTheRootScriptsFieldsAndDropsTheOldLevel()
	{
		GameObject kept = new GameObject("kept");
		UnityEngine.Object.DontDestroyOnLoad(kept);
		GameObject dropped = new GameObject("dropped");
		// RegisterScene ties a level name to a root object carrying the given script.
		EngineLoop.RegisterScene("Battle", typeof(BattleEffectParticleLifeCtrl));

		Application.LoadLevel("Battle");
		// LoadLevel takes effect on the next Step. Objects marked DontDestroyOnLoad survive it,
		// and all others are dropped.
		EngineLoop.Step();
		GameObject root = GameObject.Find("Battle");
		BattleEffectParticleLifeCtrl life = root.GetComponent<BattleEffectParticleLifeCtrl>();
		Assert.Equal("Battle", Application.loadedLevelName);
		Assert.True(dropped == null);
		Assert.False(kept == null);
		Assert.Same(root.transform, life._particle.transform.parent);

		EngineLoop.Step();
		// The loaded root is destroyed one Step later.
		Assert.True(root == null);
	}

	[Fact]
	public void SimpleXformMovesAlongItsOwnAxesFromTheSecondFrame()
	{
		GameObject go = new GameObject("xform");
		// A 90° turn about z turns the local up axis, where the offset lies, into world -x.
		go.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		SimpleXform xform = go.AddComponent<SimpleXform>();
		xform.offset = new Vector3(0f, 3f, 0f);

		EngineLoop.Step();
		// The first frame does not move the object.
		Assert.Equal(Vector3.zero, go.transform.position);
		EngineLoop.Run(30);
		// 30 frames of 1/30 s add up to the full 3 units along the turned axis.
		Assert.True(Vector3.Distance(new Vector3(-3f, 0f, 0f), go.transform.position) < 0.001f);
	}

	[Fact]
	public void SearchStartEffectFromAPlaceholderPrefabCallsBackByNameAndGoes()
	{
		GameObject prefab = Resources.Load("2D/Prefab/Common/Panel_SearchStart") as GameObject;
		GameObject effectObject = NGUITools.AddChild(new GameObject("panel"), prefab);
		PanelSearchStartEffect effect = effectObject.GetComponent<PanelSearchStartEffect>();
		Assert.Same(effectObject.transform, effect._animation.transform.parent);
		GameObject sequence = UnityEngine.Object.Instantiate(prefab);
		sequence.GetComponent<PanelSearchStartEffect>();
		// "Dismiss" is the name of the method called back on the sequence object.
		effect.Initialize(sequence, "Dismiss");

		EngineLoop.Step();
		Assert.False(effectObject == null || sequence == null);
		EngineLoop.Step();
		// Both the effect and the sequence are gone after the second Step, while the prefab stays.
		Assert.True(effectObject == null && sequence == null);
		Assert.False(prefab == null);
	}

	[Fact]
	public void TextureManagerLoadsALocalImageThroughWwwInItsCoroutine()
	{
		// A unique temp folder keeps test runs from sharing files.
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(folder);
		byte[] png = new byte[24] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 };
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "banner.png"), png);
		TextureManager manager = new GameObject("textures").AddComponent<TextureManager>();

		// LoadTexture returns at once. The texture only appears after the coroutine has run for
		// some frames.
		Assert.Equal(0, manager.LoadTexture(folder + "/banner.png"));
		Assert.True(EngineLoop.RunUntil(() => manager.GetTexture("banner") != null, 60));
		Assert.Equal(64, manager.GetTexture("banner").width);
		Assert.True(Time.frameCount >= 2);
		System.IO.Directory.Delete(folder, true);
	}

	[Fact]
	public void RaceHelpShowsOnlyOnTheFirstVisitEvenAfterARestart()
	{
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
		// GAME_DATA_PATH points the saved first-visit flag at a fresh folder. The finally block
		// restores the variable and deletes the folder.
		string saved = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
		try
		{
			EngineLoop.Reset();
			Assert.True(VisitRace());
			EngineLoop.Reset();
			// Reset between visits acts as a restart. The flag saved under the folder keeps the
			// help hidden on the second visit.
			Assert.False(VisitRace());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", saved);
			EngineLoop.Reset();
			System.IO.Directory.Delete(folder, true);
		}
	}

	static bool VisitRace()
	{
		RaceInterfaceCtrl race = new GameObject("race").AddComponent<RaceInterfaceCtrl>();
		race._firstHelp = new GameObject("help");
		// One Step lets the component's start-up code run before the help object is read.
		EngineLoop.Step();
		return race._firstHelp.activeSelf;
	}

	[Fact]
	public void LosePanelShowsTheContinuePanelOnlyAfterItsTwoSecondWait()
	{
		GameObject prefab = Resources.Load("2D/Prefab/Battle/Panel_ResultLose") as GameObject;
		PanelResultLose lose = NGUITools.AddChild(new GameObject("battle"), prefab).GetComponent<PanelResultLose>();
		// Both parts stay hidden until SetResult is called.
		Assert.False(lose._nullLosePlate.activeSelf || lose._nullContinuePanel.activeSelf);

		lose.SetResult(false, 0, 0, false, 0f, true);
		Assert.True(lose._nullLosePlate.activeSelf);
		// At 1/30 s a frame, 58 frames fall short of the two-second wait of 60 frames, and 61
		// frames pass it.
		EngineLoop.Run(58);
		Assert.False(lose._nullContinuePanel.activeSelf);
		EngineLoop.Run(3);
		Assert.True(lose._nullContinuePanel.activeSelf);
	}
}
