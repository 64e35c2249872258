using System;
using UnityEngine;
using Xunit;

public class ScreensTests : IDisposable
{
	public ScreensTests()
	{
		EngineLoop.Reset();
	}

	// The data stores made here are dropped, so a later game boots with its own settings.
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_RESOURCES", null);
		EngineLoop.Reset();
		UnityEngine.Object data = (UnityEngine.Object)typeof(DataManager).GetField("_inst", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		if (data != null) {
			UnityEngine.Object.DestroyImmediate(data);
		}
	}

	static GameObject FromPrefab(string path)
	{
		return UnityEngine.Object.Instantiate(Resources.Load(path) as GameObject);
	}

	[Fact]
	public void FooterMenuEventPopShowsItsTextAndKeepsItWhenShownWithoutOne()
	{
		FooterMenuItem item = FromPrefab("2D/Prefab/Map/FooterMenuItem").GetComponent<FooterMenuItem>();
		item._eventPop.gameObject.SetActive(false);

		item.SetEventPopActive(true, "イベント");
		Assert.True(item.IsEventPop());
		Assert.Equal("イベント", item._eventPop._txtPop.text);

		// Shown with no text, the pop keeps the text it already had.
		item.SetEventPopActive(true);
		Assert.Equal("イベント", item._eventPop._txtPop.text);
		item.SetEventPopActive(false);
		Assert.False(item.IsEventPop());
	}

	[Fact]
	public void ComposeTutorialPlaysItsChapterOfTheDramaAndPointsWhereTheScriptSays()
	{
		// No drama script came with the game, so the test writes a short one for the current chapter.
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "screens-tests-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "Data/Drama"));
		int chapter = TutorialManager.GetCurrentChapterNo();
		// Only lines under the current chapter's QuestData tag play. The chapter+1 block placed
		// first is skipped, and the chapter+2 tag ends the block.
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Data/Drama/main0-Dv01.txt"),
			"<QuestData=" + (chapter + 1) + ">\nヒロイン,0,ちがう章,L,0\n<QuestData=" + chapter + ">\nヒロイン,0,合成してみましょう,L,0\n"
			+ "setPointer,0,BaseCard,L,0\nhold,0,CardListIn,L,0\n<QuestData=" + (chapter + 2) + ">\n");
		// GAME_RESOURCES has to be set before the reset and CreateInstance so the script above is
		// read.
		Environment.SetEnvironmentVariable("GAME_RESOURCES", folder);
		EngineLoop.Reset();
		DataManager.CreateInstance();

		SeqComposeTutorial tutorial = FromPrefab("2D/Prefab/Party/Seq_ComposeTutorial").GetComponent<SeqComposeTutorial>();
		tutorial.StartTutorial();
		PanelTutorialDialog panel = tutorial.GetComponentInChildren<PanelTutorialDialog>(true);
		Assert.True(panel._touchBlock.activeSelf);

		EngineLoop.Run(30);
		Assert.Equal("ヒロイン", panel._charaName.text);
		Assert.Equal("合成してみましょう", panel._dialogTxt.text);
		Assert.False(panel._pointer.activeSelf);

		// A tap moves on to the setPointer line. The pointer then stays up for the hold line, so
		// the tutorial has not ended.
		panel.SendMessage("OnTap");
		Assert.True(panel._pointer.activeSelf);
		Assert.Equal(new Vector3(-290f, 50f, 0f), panel.GetPointerLocalPosition());
		Assert.False(panel.IsEnd());
	}

	[Fact]
	public void UzuRewardShowsTheBandAndCountsThePointsUpToTheNewTotal()
	{
		DataManager.CreateInstance();
		UzuResultInfo info = new UzuResultInfo();
		info.uzu_result = new UzuBattleResultData();
		info.uzu_result.add_point = 120;
		info.uzu_result.add_soul = 1;
		info.PreResultUzuUser = new UzuUserData();
		info.PreResultUzuUser.point = 300;
		info.NewResultUzuUser = new UzuUserData();
		info.NewResultUzuUser.point = 420;
		DataManager.Uzu._uzuResultInfo = info;
		SeqUzuReward.SeqStartMode = SeqUzuReward.StartMode.Point;

		GameObject scene = FromPrefab("2D/Prefab/Uzu/UzuReward");
		scene.GetComponent<SeqUzuReward>();
		PanelGetUzuPoint point = scene.GetComponentInChildren<PanelGetUzuPoint>(true);
		UILabel total = point.transform.Find("_totalPoint").GetComponent<UILabel>();

		EngineLoop.Run(15);
		Assert.True(scene.transform.Find("_getBand/_nullBand").gameObject.activeSelf);
		Assert.Equal("+120pt", point.transform.Find("_addPoint").GetComponent<UILabel>().text);
		// After 15 frames (0.5 s) the total is still counting between 300 and the new 420.
		Assert.InRange(int.Parse(total.text.Replace("pt", string.Empty)), 301, 419);

		EngineLoop.Run(20);
		Assert.Equal("420pt", total.text);
		Assert.False(point.IsFinished());
	}

	[Fact]
	public void ConquestClearWindowOpensOnTheStageWithItsRewardsAndPagesUpToOnePastTheFurthest()
	{
		DataManager.CreateInstance();
		DataManager.conquest.data = new ConquestData();
		DataManager.conquest.data.expedition_cnt = 3;
		DataManager.conquest.data.reached_expedition_cnt = 4;
		DataManager.conquest.setRewardPoint(7, 50, 1);
		DataManager.conquest.setRewardItem(0, 0, TreasureKind.item, TreasureType.Normal);
		ItemDesc point = new ItemDesc();
		point.item_id = 7;
		point.name = "討伐ポイント";
		DataManager.item.itemlist = new ItemDesc[] { point };
		PlayerPrefs.SetInt("ConquestStageNum", 0);
		GameObject map = new GameObject("map");
		PanelTown town = NGUITools.AddChild(map, Resources.Load("2D/Prefab/Map/Panel_Town") as GameObject).GetComponent<PanelTown>();

		// The window opens on the cleared stage, expedition_cnt 3.
		town.CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageClear, DataManager.conquest.data.expedition_cnt);
		PanelConquestStageSelect window = map.GetComponentInChildren<PanelConquestStageSelect>(true);
		Assert.Equal(3, window.getCurrentStage());
		Assert.True(window._nullClear.activeSelf);
		Assert.Equal("STAGE 3", window._clearStageNum.text);
		Assert.Equal("×50", window._rewardNum[0].text);
		Assert.False(window._rewardIcon[1].gameObject.activeSelf);
		Assert.Equal("STAGE 3", window._stageNum.text);
		Assert.False(town.isConquestResultEnd());

		// From stage 3, paging stops at one past reached_expedition_cnt: 4 + 1 = 5. The third tap
		// then does nothing, the Next button is off and 5 is saved.
		window.SendMessage("OnTapNext");
		window.SendMessage("TweenEnd");
		window.SendMessage("OnTapNext");
		window.SendMessage("OnTapNext");
		Assert.Equal(5, window.getCurrentStage());
		Assert.False(window._btnNext.isEnabled);
		Assert.Equal(5, PlayerPrefs.GetInt("ConquestStageNum"));
		Assert.True(town.isConquestResultEnd());
	}
}
