/*
 * Builds single screens from their prefabs and drives them directly, checking what each shows: the
 * footer menu's event pop, the compose tutorial's dialog and pointer, the Uzu reward's point
 * count-up, and the conquest stage-clear window. The last test instead boots the whole game
 * through StartTests against patched server replies. The constructor resets the engine loop before
 * each test. Dispose clears the resources variable, resets the loop again, closes any server and
 * destroys the DataManager instance a test created.
 */
using System;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class ScreensTests : IDisposable
{
	/// <summary>
	/// Only the time attack test assigns this, through BootToMap; in the other tests it stays null,
	/// hence the null-conditional Close.
	/// </summary>
	HttpListener server;

	public ScreensTests()
	{
		EngineLoop.Reset();
	}

	// The data stores made here are dropped, so a later game boots with its own settings.
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_RESOURCES", null);
		EngineLoop.Reset();
		server?.Close();
		// Reads DataManager's private static _inst by reflection. It is null when a test never
		// called CreateInstance, such as the footer test, and then nothing is destroyed.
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
		// The pop starts hidden, so a true IsEventPop below can only come from SetEventPopActive.
		item._eventPop.gameObject.SetActive(false);

		item.SetEventPopActive(true, "イベント");
		Assert.True(item.IsEventPop());
		Assert.Equal("イベント", item._eventPop._txtPop.text);

		// Shown again without a text argument, the label keeps the "イベント" set by the previous
		// call.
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
		// Three QuestData blocks: chapter+1 holds a decoy line, the current chapter holds the
		// dialogue, setPointer and hold lines, and chapter+2 is empty and closes it. For chapter 3
		// the tags are 4, 3, 5, and only the tag-3 line may appear.
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Data/Drama/main0-Dv01.txt"),
			"<QuestData=" + (chapter + 1) + ">\nヒロイン,0,ちがう章,L,0\n<QuestData=" + chapter + ">\nヒロイン,0,合成してみましょう,L,0\n"
			+ "setPointer,0,BaseCard,L,0\nhold,0,CardListIn,L,0\n<QuestData=" + (chapter + 2) + ">\n");
		// The folder must be set before the reset and CreateInstance so that the new instance sees
		// this drama file.
		Environment.SetEnvironmentVariable("GAME_RESOURCES", folder);
		EngineLoop.Reset();
		DataManager.CreateInstance();

		SeqComposeTutorial tutorial = FromPrefab("2D/Prefab/Party/Seq_ComposeTutorial").GetComponent<SeqComposeTutorial>();
		tutorial.StartTutorial();
		PanelTutorialDialog panel = tutorial.GetComponentInChildren<PanelTutorialDialog>(true);
		Assert.True(panel._touchBlock.activeSelf);

		// Thirty frames show the first line; the pointer stays hidden until the tap.
		EngineLoop.Run(30);
		Assert.Equal("ヒロイン", panel._charaName.text);
		Assert.Equal("合成してみましょう", panel._dialogTxt.text);
		Assert.False(panel._pointer.activeSelf);

		// The tap moves on to setPointer, which shows the pointer; hold then stops the script, so
		// IsEnd stays false.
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
		// Pre 300 plus 120 gives the new total 420. After 15 frames the count is still strictly
		// between them (301 to 419); 20 more frames bring it to 420.
		info.uzu_result.add_point = 120;
		info.uzu_result.add_soul = 1;
		info.PreResultUzuUser = new UzuUserData();
		info.PreResultUzuUser.point = 300;
		info.NewResultUzuUser = new UzuUserData();
		info.NewResultUzuUser.point = 420;
		DataManager.Uzu._uzuResultInfo = info;
		// Set before the prefab is instantiated, so the scene starts in point mode.
		SeqUzuReward.SeqStartMode = SeqUzuReward.StartMode.Point;

		GameObject scene = FromPrefab("2D/Prefab/Uzu/UzuReward");
		scene.GetComponent<SeqUzuReward>();
		PanelGetUzuPoint point = scene.GetComponentInChildren<PanelGetUzuPoint>(true);
		UILabel total = point.transform.Find("_totalPoint").GetComponent<UILabel>();

		EngineLoop.Run(15);
		Assert.True(scene.transform.Find("_getBand/_nullBand").gameObject.activeSelf);
		Assert.Equal("+120pt", point.transform.Find("_addPoint").GetComponent<UILabel>().text);
		// The "pt" suffix is stripped so the running count parses as an int.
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
		// Current stage 3, furthest reached 4, so paging may go up to stage 5.
		DataManager.conquest.data.expedition_cnt = 3;
		DataManager.conquest.data.reached_expedition_cnt = 4;
		// Point id 7 matches the ItemDesc below, and its 50 is shown as "×50" on the first reward;
		// the second reward icon stays hidden.
		DataManager.conquest.setRewardPoint(7, 50, 1);
		DataManager.conquest.setRewardItem(0, 0, TreasureKind.item, TreasureType.Normal);
		ItemDesc point = new ItemDesc();
		point.item_id = 7;
		point.name = "討伐ポイント";
		DataManager.item.itemlist = new ItemDesc[] { point };
		// Preset to 0, so the 5 asserted later can only come from the window's paging.
		PlayerPrefs.SetInt("ConquestStageNum", 0);
		GameObject map = new GameObject("map");
		PanelTown town = NGUITools.AddChild(map, Resources.Load("2D/Prefab/Map/Panel_Town") as GameObject).GetComponent<PanelTown>();

		town.CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageClear, DataManager.conquest.data.expedition_cnt);
		PanelConquestStageSelect window = map.GetComponentInChildren<PanelConquestStageSelect>(true);
		Assert.Equal(3, window.getCurrentStage());
		Assert.True(window._nullClear.activeSelf);
		Assert.Equal("STAGE 3", window._clearStageNum.text);
		Assert.Equal("×50", window._rewardNum[0].text);
		Assert.False(window._rewardIcon[1].gameObject.activeSelf);
		Assert.Equal("STAGE 3", window._stageNum.text);
		Assert.False(town.isConquestResultEnd());

		// Three taps and one TweenEnd take the stage from 3 to 5, where Next is disabled because 5
		// is one past the furthest reached.
		window.SendMessage("OnTapNext");
		window.SendMessage("TweenEnd");
		window.SendMessage("OnTapNext");
		window.SendMessage("OnTapNext");
		Assert.Equal(5, window.getCurrentStage());
		Assert.False(window._btnNext.isEnabled);
		Assert.Equal(5, PlayerPrefs.GetInt("ConquestStageNum"));
		Assert.True(town.isConquestResultEnd());
	}

	// The stand-in's data has no prison casino (area 12, town 11), so the test serves it with two
	// time attack quests limited by rarity: one to exactly a rarity, one to a rarity or below.
	[Fact]
	public void TimeAttackListShowsTheExactLimitBadgeForAnOnlyLimitAndTheOrBelowBadgeForAnUnderLimit()
	{
		// A template: "ID" becomes 1 or 2, giving quest ids 900001 and 900002, and "COMPARE"
		// becomes "only" or "under". The trailing ", " lets it sit in front of quest 611001 in the
		// list.
		string quest = "{\"quest_id\": 90000ID, \"name\": \"TimeAttackID\", \"kind\": 0, \"kind_prm\": 2, \"area_id\": 12, \"place_id\": 11, \"stamina\": 5, \"chapter_cnt\": 1, \"chapter_list\": [1], \"difficulty\": 1, \"wave_cnt\": 1, \"bg_list\": [1], \"field_type\": [0], "
			+ "\"is_casino\": true, \"casino_reward\": {\"gold_time\": 4500, \"silver_time\": 9000}, \"entry_limited\": {\"category\": \"rarity\", \"param\": {\"border\": 0, \"compare\": \"COMPARE\", \"rarity\": 3}}}, ";
		// The three ServerAnswers calls nest, and each copies the folder the previous one set. The
		// patches therefore stack: worldinfo, then questdigest, then user/all_data.
		StartTests.ServerAnswers("master/worldinfo", reply => reply.Replace("\"place\": [", "\"place\": [{\"areaId\": 12, \"placeId\": 11, \"name\": \"Prison\", \"icon\": 1, \"x\": 0, \"y\": 0, \"bg\": 1, \"battleBg\": 1}, ")
			.Replace("\"area\": [", "\"area\": [{\"areaId\": 12, \"name\": \"Prison\", \"worldId\": 1, \"tex\": \"\", \"rank\": 0, \"open\": 0, \"xpos\": 0, \"ypos\": 200, \"icon\": 1, \"chara\": 1}, "), () =>
		StartTests.ServerAnswers("master/questdigest", reply => reply.Replace("[{\"quest_id\": 611001", "[" + quest.Replace("ID", "1").Replace("COMPARE", "only") + quest.Replace("ID", "2").Replace("COMPARE", "under") + "{\"quest_id\": 611001"), () =>
		StartTests.ServerAnswers("user/all_data", reply => reply.Replace("{\"area_id\": 2, \"place_id\": [21]}", "{\"area_id\": 2, \"place_id\": [21]}, {\"area_id\": 12, \"place_id\": [11]}")
			.Replace("{\"id\": 611001,", "{\"id\": 900001, \"type\": 6, \"stepNow\": -1, \"isNew\": true}, {\"id\": 900002, \"type\": 6, \"stepNow\": -1, \"isNew\": true}, {\"id\": 611001,"), () =>
		{
			// Boots inside the innermost call so that login reads all three patched replies.
			StartTests.BootToMap(out server);
			StartTests.OpenTown(SeqMap._prisonCasinoAreaID, SeqMap._prisonCasinoTownID);
			StartTests.RunFrames(600, () => Object.FindObjectsOfType<TimeAttackListItem>().Length == 2);
		})));
		// Checked after the data folder has been restored; it reads static state the run left
		// behind.
		Assert.True(SeqMap.isTimeAttackTown);
		// Finds the list item whose private _questDigest has the given id and returns its compare
		// badge's sprite name.
		Func<int, string> badge = id => StartTests.Find<TimeAttackListItem>(item => ((QuestDigest)StartTests.Get(item, "_questDigest")).quest_id == id)._limitedQuestIcon._limitedCompare.spriteName;
		Assert.Equal("com_Logo_Gentei_01", badge(900001));
		Assert.Equal("com_Logo_IkaGentei_01", badge(900002));
	}
}
