using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static StartTests;

// The screens that stand on the scene and prefab data of the player's tables (objects found by name,
// tweeners' receivers, array lengths, a clip's event, panels that start inactive, a prefab's children),
// each opened from the button a person taps, on the server stand-in's data, without an exception.
public class SceneDataTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Boots to the Map; from here on any exception the game logs is kept in AppInit.logMsg.
	void Boot()
	{
		StartTests.Boot("Map", out server);
		AppInit.logMsg = string.Empty;
		StartTests.RunFrames(60);
	}

	void Open(string name)
	{
		SequenceManager.ChangeSequence(name, TransitionType.FadeWait);
		WaitFor(name);
		StartTests.RunFrames(60);
	}

	[Fact]
	public void OptionOpensTheBookAndItsPages()
	{
		Boot();
		Open("Option");
		StartTests.RunFrames(300, () => StartTests.Field<SeqOption>("_effectState").ToString() == "Done");
		Assert.Equal("Done", StartTests.Field<SeqOption>("_effectState").ToString());
		Assert.True(Object.FindObjectOfType<SeqOption>()._panelBook._bookCover.IsReady());
		PanelOption option = Object.FindObjectOfType<PanelOption>();
		Assert.Equal((int)PanelOption.OptionType.Max, option._nullPanels.Length);
		Assert.False(option._objMenus[(int)PanelOption.OptionType.Title].activeSelf);
		foreach (PanelOption.OptionType page in new[] { PanelOption.OptionType.SoundSetting, PanelOption.OptionType.NameChange })
		{
			option.SelectMenu(new GameObject("Button_Menu_" + (int)page));
			StartTests.RunFrames(30);
			Assert.Equal(page, StartTests.Field<PanelOption>("_curType"));
			Assert.True(option._nullPanels[(int)page].activeSelf);
		}
		Assert.False(option._nullPanels[(int)PanelOption.OptionType.SoundSetting].activeSelf);
		Assert.Equal(DataManager.user.player.name, option._inputUserName.text);
		NoException();
	}

	// Opens the drum that the button `input` sends and picks its row `text` as taps do: the first
	// turns the row to the middle, the second picks it.
	static void Pick(PanelAgeAttestation drums, string input, string drum, string text)
	{
		drums.SendMessage(input);
		DrumRoll roll = drums.transform.Find("Panel_DrumRoll_AgeSelect/" + drum).GetComponent<DrumRoll>();
		DrumRollItem row = roll.GetComponentsInChildren<DrumRollItem>().First(r => r.GetText() == text);
		row.SendMessage("OnClick");
		StartTests.RunFrames(300, () => roll.GetSnappedItem() == row);
		row.SendMessage("OnClick");
		StartTests.RunFrames(60);
	}

	[Fact]
	public void StoneShopListsTheStonesAndItsAgeCheckRecordsTheBirthMonth()
	{
		Boot();
		Open("Shop");
		Object.FindObjectOfType<SeqShop>().SendMessage("OnSelectCoinShop");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelCoinShop>().GetPanelState() == PanelCoinShop.PanelState.Select);
		PanelCoinShop shop = Object.FindObjectOfType<PanelCoinShop>();
		Assert.Equal(PanelCoinShop.PanelState.Select, shop.GetPanelState());
		ShopCoinItem[] stones = Object.FindObjectsOfType<ShopCoinItem>();
		Assert.Equal(DataManager.shop.purchase.GetItems().Length, stones.Length);
		Assert.Equal("所持精霊石 " + DataManager.user.player.soulStone.ToString("#,0") + " 個", shop._currentCoin.text);

		// A user without a birth month is asked for it before a stone is bought: the notice, the
		// year and month drums (turned to 2000 and 5), the confirmation; then the month is posted
		// and kept.
		Assert.False(DataManager.user.player.CheckBirth());
		shop.SendMessage("Select", stones[0].gameObject);
		ShopAgeAttestation age = shop._ageAttestation;
		foreach (string step in new[] { "Start", "Input", "Check" })
		{
			StartTests.RunFrames(120, () => Get(age, "_State").ToString() == step);
			Assert.Equal(step, Get(age, "_State").ToString());
			StartTests.RunFrames(60);
			PanelAgeAttestation drums = (PanelAgeAttestation)Get(age, "_dialogAge");
			if (step == "Input")
			{
				Assert.NotNull(drums.transform.Find("Panel_DrumRoll_AgeSelect/DrumRoot01").GetComponent<DrumRoll>());
				Pick(drums, "InputAgeAttestationYear", "DrumRoot01", "2000年");
				Pick(drums, "InputAgeAttestationMonth", "DrumRoot02", "5月");
			}
			if (step == "Check")
			{
				Assert.Contains("2000[-]年", ((PanelCommonDialog)Get(age, "_dialogCommon"))._txtMessage.text);
			}
			((Component)drums ?? (Component)Get(age, "_dialogCommon")).SendMessage("OK");
		}
		StartTests.RunFrames(300, () => age.isEnd());
		Assert.True(age.isEnd());
		Assert.True(GameServer.Posted.ContainsKey("user/birthday"));
		Assert.True(DataManager.user.player.CheckBirth());
		Assert.Equal(("2000", "5"), (DataManager.user.player.birth_year, DataManager.user.player.birth_month));
		NoException();
	}

	[Fact]
	public void SearchMaterialOpensTheDetailWindowAndItsCardList()
	{
		Boot();
		Open("SearchMaterial");
		PanelSearchMaterial search = Object.FindObjectOfType<PanelSearchMaterial>();
		search.SendMessage("OnClickDetail", 0);
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelSearchDetail>() != null);
		PanelSearchDetail detail = Object.FindObjectOfType<PanelSearchDetail>();
		Assert.NotNull(detail);
		Assert.False(search._tween.cachedGameObject.activeSelf);

		detail.SendMessage("BringInCardList");
		StartTests.RunFrames(300, () => (bool)StartTests.Field<PanelCardList>("_isPanelIn"));
		Assert.True((bool)StartTests.Field<PanelCardList>("_isPanelIn"));
		Assert.Equal(Array.FindAll(DataManager.user.player.card, c => c.type == CardType.Chara).Length, Object.FindObjectsOfType<CardListItem>().Length);
		NoException();
	}

	// The login's news page loads in its web view, and its dialog closes from its close button, as a
	// person closes it before going on.
	static void CloseNews()
	{
		StartTests.RunFrames(120, () => Object.FindObjectOfType<WebViewer>()._finishLoad);
		Assert.True(Object.FindObjectOfType<WebViewer>()._finishLoad);
		PanelWebDialog news = Object.FindObjectOfType<PanelWebDialog>();
		news.SendMessage("OnClose", news.gameObject);
		StartTests.RunFrames(300, () => GameObject.Find("Panel_Web") == null);
		Assert.Null(GameObject.Find("Panel_Web"));
	}

	[Fact]
	public void PartySortsAndFiltersItsCardList()
	{
		Boot();
		Open("Party");
		Object.FindObjectOfType<SeqParty>().SendMessage("Switch");
		StartTests.RunFrames(60);
		PanelCardList list = Object.FindObjectOfType<PanelCardList>();
		list.SendMessage("BringSortList");
		PanelFilterSelect filter = Object.FindObjectOfType<PanelFilterSelect>();
		Assert.True(filter.IsPanelIn());
		Assert.Equal(daHome.GetIndexNameList().Count, filter._filterHomeList._grid.transform.childCount);

		filter.SendMessage("SelectSort", (int)PartyManager.SortType.Lv_High);
		filter.SendMessage("OnTapExec");
		StartTests.RunFrames(30);
		Assert.False(filter.IsPanelIn());
		Assert.Equal(PartyManager.SortType.Lv_High, PartyManager._cardSortType[(int)PartyManager.ListType.Party_Other]);
		NoException();
	}

	[Fact]
	public void FriendOffersTabShowsTheOffersReceived()
	{
		Boot();
		Open("Friend");
		Object.FindObjectOfType<SeqFriend>().SendMessage("OnClickFriendNotice");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelFriendNotice>() != null && Object.FindObjectOfType<PanelFriendNotice>().IsPanelOpen());
		PanelFriendNotice notice = Object.FindObjectOfType<PanelFriendNotice>();
		Assert.True(notice.IsPanelOpen());
		Assert.Equal(1, notice.GetListNum());
		Assert.Contains("Offerer", Array.ConvertAll(notice.GetComponentsInChildren<FriendListItem>(), f => f._friendName.text));
		NoException();
	}

	// The mission panel from the map's mission button, a cleared mission's reward taken, then the
	// chronicle event's banner: its opening drama with its character, and back to the event's area.
	[Fact]
	public void MapMissionPanelAndEventDramaWithACharacter()
	{
		Boot();
		CloseNews();
		PanelQuickInfo info = Object.FindObjectOfType<SeqMap>()._quickInfo;
		info.SendMessage("OnClick_MissionInfo", info.gameObject);
		StartTests.RunFrames(300, () => info.IsPanelIn());
		Assert.True(info.IsPanelIn());
		MissionListItem cleared = Array.Find(info._panelMission[(int)PanelQuickInfo.InfoType.NormalMission].GetComponentsInChildren<MissionListItem>(), m => Get(m, "_clearState").ToString() == "Cleared");
		cleared.SendMessage("OnSelectItem");
		StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelGetItem>() != null && Object.FindObjectOfType<PanelGetItem>().IsEffectEnd() == false && Get(Object.FindObjectOfType<PanelGetItem>(), "_state").ToString() == "TapWait");
		Assert.True(GameServer.Posted.ContainsKey("mission/get_reward"));
		Object.FindObjectOfType<PanelGetItem>().SendMessage("Tap");
		StartTests.RunFrames(300, () => Get(info._panelMission[(int)PanelQuickInfo.InfoType.NormalMission], "_state").ToString() == "Update");
		Assert.Equal("Update", Get(info._panelMission[(int)PanelQuickInfo.InfoType.NormalMission], "_state").ToString());
		info.SendMessage("OnTapClose");
		StartTests.RunFrames(300, () => !PanelQuickInfo.onShow);
		Assert.False(PanelQuickInfo.onShow);

		Object.FindObjectOfType<PanelHome>().SendMessage("SelectBanner", new BannerInfo { type = BannerType.CompMapEvent });
		StartTests.RunFrames(1200, () => Application.loadedLevelName == "Event" && Object.FindObjectOfType<EventPlayer>()._dialogTxt.text.Length > 0);
		EventPlayer player = Object.FindObjectOfType<EventPlayer>();
		Assert.Equal("Chara1", player._charaName.text);
		Assert.Equal(new[] { false, true, false }, Array.ConvertAll(player._charaSprite, s => s.activeSelf));
		player.SendMessage("Next");
		player.SendMessage("Next");
		StartTests.RunFrames(1200, () => Application.loadedLevelName == "Map" && Object.FindObjectOfType<PanelAreaMap>() != null);
		StartTests.RunFrames(120);
		Assert.Equal(DataManager.gameinfo.cover.area_id, (int)StartTests.Field<PanelAreaMap>("_areaID"));
		NoException();
	}

	// The world map's first area, its towns, and its first town.
	[Fact]
	public void WorldMapOpensAnAreaAndItsTown()
	{
		Boot();
		CloseNews();
		Object.FindObjectOfType<PanelHome>().SelectArea(1);
		StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelAreaMap>() != null && !Object.FindObjectOfType<PanelAreaMap>().IsLoadingTexture());
		PanelAreaMap area = Object.FindObjectOfType<PanelAreaMap>();
		Assert.Equal(1, (int)StartTests.Field<PanelAreaMap>("_areaID"));
		List<LandmarkIcon> towns = (List<LandmarkIcon>)StartTests.Field<PanelAreaMap>("_landmarkList");
		Assert.Equal(DataManager.map.getAreaInfo(1).places.Count, towns.Count);

		area.SendMessage("SelectTown", towns.Find(t => t.GetID() == 1));
		WaitForTown();
		Assert.Equal("Update", StartTests.Field<PanelTown>("_state").ToString());
		Assert.Equal(DataManager.map.getAreaInfo(1).getPlace(1).name, Object.FindObjectOfType<PanelTown>()._placeName.text);
		NoException();
	}

	// The raid banner opens the raid town; a boss of its list opens the raid window, which closes
	// from its close button. A raging boss not yet fought, given up from its first window, leaves
	// the list.
	[Fact]
	public void RaidWindowOpensFromTheRaidTownAndClosesAndABossGivenUpLeavesTheList()
	{
		Boot();
		CloseNews();
		Object.FindObjectOfType<PanelHome>().SendMessage("SelectBanner", new BannerInfo { type = BannerType.RaidBoss });
		WaitForTown();
		Assert.Equal(SeqMap._raidBossTownID, SeqMap._currentTownID);
		PanelTown town = Object.FindObjectOfType<PanelTown>();
		town.SendMessage("SelectRaid", DataManager.raid.raidEventList[0]);
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelRaidBossWindow>() != null && !(bool)Get(Object.FindObjectOfType<PanelRaidBossWindow>(), "_isPlayingTween"));
		PanelRaidBossWindow window = Object.FindObjectOfType<PanelRaidBossWindow>();
		Assert.Equal(PanelRaidBossWindow.RaidBossWindowType.SelectSoulNum, Get(window, "_windowType"));
		Assert.False((bool)Get(window, "_isPlayingTween"));
		window.SendMessage("Close");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelRaidBossWindow>() == null);
		Assert.Null(Object.FindObjectOfType<PanelRaidBossWindow>());
		Assert.Equal("Update", StartTests.Field<PanelTown>("_state").ToString());

		town.SendMessage("SelectRaid", DataManager.raid.raidEventList.First(r => r.boss_id == 2));
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelCoopRaidFirstWindow>() != null);
		Object.FindObjectOfType<PanelCoopRaidFirstWindow>().SendMessage("OnTapRetire");
		Confirm("暴走魔神に挑むのをあきらめますか？");
		StartTests.RunFrames(600, () => StartTests.Field<PanelTown>("_state").ToString() == "Update" && Object.FindObjectOfType<RaidListItem>() != null);
		Assert.True(GameServer.Posted.ContainsKey("raid/give_up"));
		Assert.Equal(new[] { 1, 3, 4 }, DataManager.raid.raidEventList.Select(r => r.boss_id));
		Assert.Equal(new[] { 1, 3, 4 }, Object.FindObjectsOfType<RaidListItem>().Select(r => r._raidInfo.boss_id).OrderBy(b => b));
		NoException();
	}

	// A boss the player found, defeated and sent without its attacker list, shows in the raid
	// town's list as defeated, not joined: its row offers to delete it.
	[Fact]
	public void ADefeatedRaidSentWithoutItsAttackersShowsInTheRaidTownsList()
	{
		ServerAnswers("raid/list", reply => reply.Replace("\"attacker\": [{\"uid\": 1, \"name\": \"Player\", \"damage\": 2000, \"combo_cnt\": 1}], \"validtime\": 2000000000, \"own\": true, \"smashed\": false", "\"validtime\": 2000000000, \"own\": true, \"smashed\": true"), () =>
		{
			Boot();
			CloseNews();
			Object.FindObjectOfType<PanelHome>().SendMessage("SelectBanner", new BannerInfo { type = BannerType.RaidBoss });
			StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelTown>() != null && StartTests.Field<PanelTown>("_state").ToString() == "Update" && Find<RaidListItem>(r => r._raidInfo.boss_id == 1) != null);
			RaidListItem row = Find<RaidListItem>(r => r._raidInfo.boss_id == 1);
			Assert.True(row._raidInfo.smashed);
			Assert.Null(row._raidInfo.attacker);
			Assert.Equal("履歴を削除", row._txtEndInfo[0].text);
			Assert.False(row._timeLeft[0].cachedGameObject.activeSelf);
			NoException();
		});
	}

	// Option's menu rows, as their buttons send them: the Sound page's push button and slider are
	// shown at once and saved (prefs, the option flag posted) as the page is left for the Name page,
	// which renames.
	[Fact]
	public void OptionMenuRowsOpenTheSoundPageWhoseChangesAreSavedAndTheNamePageWhichRenames()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Menu, "Option");
		StartTests.RunFrames(600, () => StartTests.Field<SeqOption>("_effectState").ToString() == "Done");
		PanelOption option = Object.FindObjectOfType<PanelOption>();
		option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.SoundSetting]);
		StartTests.RunFrames(30);
		PanelSoundSetting sound = Find<PanelSoundSetting>();
		sound.SendMessage("SelectPushAP", sound._btnPushAp[1].gameObject);
		sound._volBGM.sliderValue = 0.3f;
		Assert.Equal(new[] { true, false }, new[] { sound._btnPushAp[0].isEnabled, sound._btnPushAp[1].isEnabled });
		Assert.Equal("3", sound._volBGMLabel.text);
		lock (GameServer.Posted)
		{
			GameServer.Posted.Clear();
		}

		option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.NameChange]);
		StartTests.RunFrames(120, () => Posted("user/set_option"));
		Assert.True(Posted("user/set_option"));
		Assert.False(DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER));
		Assert.Equal(0, PlayerPrefs.GetInt("PushRecover"));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("BGMVol"));
		Assert.True(option._nullPanels[(int)PanelOption.OptionType.NameChange].activeSelf);
		option._inputUserName.text = "Mika";
		option._inputHeroName.text = "Ren";
		option.ReqNameChange();
		StartTests.RunFrames(300, () => DataManager.user.player.name == "Ｍｉｋａ");
		Assert.True(Posted("user/rename"));
		Assert.Equal(new[] { "Ｍｉｋａ", "Ｒｅｎ" }, new[] { DataManager.user.player.name, DataManager.user.player.heroName });
		NoException();
	}

	// Option's book open from the footer, as a person reaches it.
	static PanelOption OpenOption()
	{
		Footer(PanelMainMenu.MainMenuType.Menu, "Option");
		StartTests.RunFrames(600, () => StartTests.Field<SeqOption>("_effectState").ToString() == "Done");
		return Object.FindObjectOfType<PanelOption>();
	}

	// Option's character list entry turns the book to the character list: one row a character of
	// the master, the user's own counted.
	[Fact]
	public void OptionCharacterListShowsTheUsersCharacters()
	{
		BootToMap(out server);
		PanelOption option = OpenOption();
		option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.CharaList]);
		StartTests.RunFrames(600, () => Find<CharaListItem>() != null);
		int[] shown = Array.ConvertAll(Object.FindObjectsOfType<CharaListItem>(), c => c.GetCharaID());
		Array.Sort(shown);
		Assert.Equal(new[] { 1, 2, 3 }, shown);
		Assert.All(shown, cid => Assert.True(DataManager.user.player.IsOwnedCard(cid)));
		Assert.Equal("3/3", Find<PanelCharacter>()._txtCardNum.text);
		NoException();
	}

	// The character list's played progress not got (the server answers an error): the menu stays on
	// its top page, and the entry tapped again asks again and turns the book to the list.
	[Fact]
	public void OptionCharacterListAsksForTheProgressAgainAfterAFailedFetch()
	{
		BootToMap(out server);
		PanelOption option = OpenOption();
		ServerAnswers("user/book", reply => "{\"res\": " + (int)DP_RESULT.ERR_API_NOT_USABLE + "}", () =>
		{
			option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.CharaList]);
			StartTests.RunFrames(600, () => Find<CharaListItem>() != null || StartTests.Field<PanelOption>("_curType").ToString() == "Top");
		});
		StartTests.RunFrames(30);
		Assert.Null(Find<CharaListItem>());
		Assert.Equal(PanelOption.OptionType.Top, StartTests.Field<PanelOption>("_curType"));
		Assert.False(option.IsScenarioReady());

		option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.CharaList]);
		StartTests.RunFrames(600, () => Find<CharaListItem>() != null);
		Assert.True(option.IsScenarioReady());
		Assert.Equal(3, Object.FindObjectsOfType<CharaListItem>().Length);
		NoException();
	}

	// Option's record page saves the record function tapped; the Sound page's swap mode checkbox
	// saves its mode; a web links entry opens its page in the web dialog.
	[Fact]
	public void OptionRecordAndSwapChoicesAreSavedAndAWebLinkOpensItsPage()
	{
		BootToMap(out server);
		PanelOption option = OpenOption();
		option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.RecordSetting]);
		StartTests.RunFrames(30);
		PanelRecordOption record = Find<PanelRecordOption>();
		record.SendMessage("SelectRecordFunction", record._btnRecordFunction[1].gameObject);
		Assert.Equal(2, PlayerPrefs.GetInt("RecordEnabled"));

		option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.SoundSetting]);
		StartTests.RunFrames(30);
		Find<PanelSoundSetting>()._btnChangeSetting[(int)DragMarker.ePlayerSwapMode.kNoUse].SendMessage("OnClick");
		Assert.Equal((int)DragMarker.ePlayerSwapMode.kNoUse, PlayerPrefs.GetInt("BST_SWAP"));

		option.SelectMenu(option._objMenus[(int)PanelOption.OptionType.WebLink]);
		StartTests.RunFrames(30);
		Find<PanelWebLinks>().transform.Find("Button_WebPage_3").SendMessage("OnClick");
		StartTests.RunFrames(120, () => Find<WebViewer>() != null && Find<WebViewer>()._finishLoad);
		Assert.True(Find<WebViewer>()._finishLoad);
		Assert.EndsWith("web/support/credit", ((List<string>)Get(Find<WebViewObject>(), "_history"))[0]);
		NoException();
	}

	// The world map shows every area's icon; the footer's Party opens its sub menu (the map stays),
	// whose Party entry opens the party screen; the blacksmith's create panel has a slot for each of
	// a recipe's three materials.
	[Fact]
	public void MapShowsEveryAreaItsSubMenuOpensPartyAndTheBlacksmithHasThreeSlots()
	{
		BootToMap(out server);
		string[] areas = Array.ConvertAll(Object.FindObjectsOfType<AreaIcon>(), a => a.name);
		Array.Sort(areas);
		Assert.Equal(new[] { "AreaIcon_0001", "AreaIcon_0002", "AreaIcon_1000" }, areas);

		Footer(PanelMainMenu.MainMenuType.Party, "Map");
		FooterMenuItem party = Find<PanelMainMenu>()._footerMenuItems[(int)PanelMainMenu.MainMenuType.Party];
		Assert.True(party.IsSubMenuOpen());
		party.GetSubMenu()._items[(int)PanelMainMenu.ArcanaSubMenu.Party].SendMessage("OnTapButton");
		WaitFor("Party");

		SequenceManager.ChangeSequence("Blacksmith");
		WaitFor("Blacksmith");
		StartTests.RunFrames(300, () => Find<PanelCommonDialog>() != null);
		Find<PanelCommonDialog>().OK();
		StartTests.RunFrames(300, () => !Find<PanelBlacksmith>().isMessagePlay());
		Find<PanelBlacksmithMenu>().OnTapCreateWeapon();
		StartTests.RunFrames(300, () => Find<PanelCreateWeapon>() != null);
		Find<PanelCreateWeapon>().OnTapKey();
		StartTests.RunFrames(300, () => Find<KeyMaterialListItem>() != null);
		Find<KeyMaterialListItem>().SendMessage("OnTap");
		StartTests.RunFrames(120);
		PanelMaterialSlot[] slots = Find<PanelCreateWeapon>().GetComponentsInChildren<PanelMaterialSlot>();
		Assert.Equal(new[] { true, true, true }, Array.ConvertAll(slots, s => s._button.isEnabled));
		NoException();
	}
}
