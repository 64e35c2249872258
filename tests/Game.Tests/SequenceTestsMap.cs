using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

// The Map sequence: after the title's login it comes up on its home screen and idles there.
public class SequenceTestsMap : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	[Fact]
	public void MapComesUpShowingThePlayerFromTheUserData()
	{
		StartTests.Boot("Map", out server);
		StartTests.RunFrames(300);
		SeqMap map = UnityEngine.Object.FindObjectOfType<SeqMap>();
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PanelHome>());
		Assert.Equal("Player", map._gameInfo._playerName.text);
		Assert.Equal("100", map._gameInfo._playerLv.text);
		Assert.True(GameServer.Posted.ContainsKey("event/banner"));

		// The banner tabs, tapped as their buttons do: the event tab shows the banners of a limited
		// time, the quest tab the others; a second tap on the chosen tab changes nothing.
		PanelHome home = StartTests.Find<PanelHome>();
		AppInit.logMsg = string.Empty;
		home.SendMessage("OnTapTabEvent", home._bannerTab[(int)PanelHome.BannerTabType.BannerTab_Event]);
		Assert.Equal(new[] { "RaidBoss", "CompMapEvent", "Conquest" }, Shown(home));
		home.SendMessage("OnTapTabQuest", home._bannerTab[(int)PanelHome.BannerTabType.BannerTab_Quest]);
		Assert.Equal(new[] { "Information", "MainStory", "Uzu" }, Shown(home));
		home.SendMessage("OnTapTabQuest", home._bannerTab[(int)PanelHome.BannerTabType.BannerTab_Quest]);
		Assert.Equal(new[] { "Information", "MainStory", "Uzu" }, Shown(home));
		StartTests.NoException();
	}

	// The master data disagree among themselves: Chara1's story starts with a quest the quest master
	// lacks, and the Sub quest 211201 lies in an area the world master lacks. The map still comes
	// up with the other quests placed: the first town lists its quest and Enemy1's meet quest,
	// the route out of it has its quest, and the episodes have their titles.
	[Fact]
	public void AQuestMasterOutOfStepWithTheEpisodesAndTheWorldStillPlacesTheOtherQuests()
	{
		StartTests.ServerAnswers("master/questdigest", reply => reply
			.Replace("[[], [],", "[[{\"quest_id\": 300001, \"name\": \"Meet\", \"kind\": 0, \"kind_prm\": 2, \"area_id\": 1, \"place_id\": 1, \"stamina\": 1, \"chapter_cnt\": 1, \"chapter_list\": [1], \"difficulty\": 1, \"wave_cnt\": 1, \"bg_list\": [1], \"field_type\": [0]}], [],")
			.Replace("\"Quest3\", \"kind\": 0, \"kind_prm\": 2, \"area_id\": 1,", "\"Quest3\", \"kind\": 0, \"kind_prm\": 2, \"area_id\": 99,"), () =>
		StartTests.ServerAnswers("master/charainfo", reply => reply
			.Replace("\"name\": \"Chara1\",", "\"name\": \"Chara1\", \"disp_quest\": true,")
			.Replace("\"name\": \"Enemy1\",", "\"name\": \"Enemy1\", \"disp_quest\": true,"), () =>
		StartTests.ServerAnswers("master/episodeinfo", reply => reply
			.Replace("[{\"id\": 1,", "[{\"id\": 1, \"type\": 0, \"episode\": [{\"name\": \"Chara1\", \"quest\": [999001]}]}, {\"id\": 9001, \"type\": 0, \"episode\": [{\"name\": \"Enemy1\", \"quest\": [300001]}]}, {\"id\": 1,"), () =>
		{
			StartTests.OpenArea(out server);
			PanelAreaMap area = StartTests.Find<PanelAreaMap>();
			area.SendMessage("SelectTown", area.GetLandmarkIcon(1));
			StartTests.WaitForTown();
			Assert.NotNull(StartTests.Find<QuestListItem>(q => q.name.EndsWith("211116")));
			Assert.NotNull(StartTests.Find<QuestListItem>(q => q.name.EndsWith("300001")));
			Assert.Equal(1, DataManager.map.getAreaInfo(1).routes.Find(r => r.from == 1 && r.to == 2).events);
			Assert.Equal("Quest1", DataManager.episode.getMainEpisode()[0].title[0]);
			StartTests.NoException();
		})));
	}

	// The home's banners that show, by their type, in their order.
	static string[] Shown(PanelHome home)
	{
		return home._nullEventBanner.transform.Cast<Transform>().Select(t => t.GetComponent<TopBannerItem>() != null
			? (t.GetComponent<TopBannerItem>()._nullBanner.activeSelf ? t.GetComponent<TopBannerItem>().getBannerType().ToString() : null)
			: (t.GetComponent<TopBannerConquest>()._nullBanner.activeSelf ? "Conquest" : null)).Where(s => s != null).ToArray();
	}
}
