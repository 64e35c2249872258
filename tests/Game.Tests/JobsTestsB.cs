using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static StartTests;

// Jobs as a person does them from the map: the shop's stones (unpaid) and card box, a friend
// released, a friend found and offered and an offer accepted, Option's account transfer and
// rename, the presents received all at once, a main story's drama replayed, a route's treasure
// opened and the chronicle event entered from its banner, its opening once, and its town's quest.
public class JobsTestsB : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// The open dialog whose message holds `text`, once its OK button takes taps.
	static PanelCommonDialog Dialog(string text)
	{
		PanelCommonDialog found = null;
		StartTests.RunFrames(600, () => (found = Object.FindObjectsOfType<PanelCommonDialog>().FirstOrDefault(d => d._nullPanel.activeSelf && d._buttonOK.isEnabled && d._txtMessage.text.Contains(text))) != null);
		Assert.True(found != null, "no dialog saying " + text);
		return found;
	}

	static void Ok(string text)
	{
		Dialog(text).SendMessage("OK");
		StartTests.RunFrames(30);
	}

	[Fact]
	public void ShopExtendsTheCardBoxWithAStoneAndBuysNoStoneUnpaid()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Shop, "Shop");
		Ok("ショップでは、精霊石や回復アイテムを");
		SeqShop shop = Object.FindObjectOfType<SeqShop>();
		Assert.Equal("x 100", shop._stoneNum.text);

		shop.SendMessage("OnSelectArcanaSlot");
		Ok("100枚　→　[D61900]105枚");
		Ok("アルカナ所持枠を最大105枚まで拡張しました！");
		Assert.True(GameServer.Posted.ContainsKey("card/extend"));
		Assert.Equal("x 99", shop._stoneNum.text);

		// The stone shop: the age check first (its notice, the drums, the confirmation), then the
		// stone again; the store answers unpaid and nothing is bought.
		shop.SendMessage("OnSelectCoinShop");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PanelCoinShop>().GetPanelState() == PanelCoinShop.PanelState.Select);
		PanelCoinShop coin = Object.FindObjectOfType<PanelCoinShop>();
		Assert.Equal("所持精霊石 99 個", coin._currentCoin.text);
		GameObject stone = Object.FindObjectsOfType<ShopCoinItem>()[0].gameObject;
		coin.SendMessage("Select", stone);
		Ok("年齢認証が必要です");
		StartTests.RunFrames(120, () => Get(coin._ageAttestation, "_dialogAge") != null);
		((Component)Get(coin._ageAttestation, "_dialogAge")).SendMessage("OK");
		Ok("で、よろしいですか？");
		Ok("年齢認証を完了しました");
		coin.SendMessage("Select", stone);
		Ok("購入できませんでした");
		StartTests.RunFrames(300, () => !coin.gameObject.activeSelf);
		Assert.False(coin.gameObject.activeSelf);
		Assert.Equal(PurchaseDelegate.ePurchaseStatus.CANCEL, PurchaseDelegate.GetPurchaseStatus());
		Assert.False(GameServer.Posted.ContainsKey("shop/stone_purchase"));
		Assert.Equal(99, DataManager.user.player.soulStone);
		Assert.Equal("x 99", shop._stoneNum.text);
		NoException();
	}

	[Fact]
	public void FriendFoundByIdIsOfferedAndAReceivedOfferAccepted()
	{
		BootToMap(out server);
		// The offer that came with the login: the footer's badge counts it and the screen opens on it.
		Assert.Equal("1", Object.FindObjectOfType<PanelMainMenu>()._friendReqNum.text);
		Footer(PanelMainMenu.MainMenuType.Friend, "Friend");
		SeqFriend friend = Object.FindObjectOfType<SeqFriend>();
		StartTests.RunFrames(120, () => friend._panelNotice.IsPanelOpen());
		Assert.True(friend._panelNotice.IsPanelOpen());
		Assert.Equal("フレンド\n1/20", friend._tabTxtManage.text);

		// The friends tab: the one friend released, the count one less.
		friend.SendMessage("OnClickFriendManage");
		StartTests.RunFrames(300, () => friend._panelManage.IsPanelOpen() && friend._panelManage.GetListNum() == 1);
		friend._panelManage.GetComponentsInChildren<FriendListItem>().First(f => f._friendName.text == "Friend").SendMessage("OnClickReject");
		Ok("このフレンドを解除します。");
		StartTests.RunFrames(120, () => friend._panelManage.GetListNum() == 0);
		Assert.True(Posted("friend/release"));
		Assert.Equal("フレンド\n0/20", friend._tabTxtManage.text);
		PanelFriendSearch search = friend._panelSearch;
		friend.SendMessage("OnClickFriendSearch");
		StartTests.RunFrames(300, () => search.IsPanelOpen());
		Assert.True(search.IsPanelOpen());
		search._inputID.text = "100000005";
		search.SendMessage("OnSubmit", search._inputID.text);
		search.SendMessage("OnClickSearchButton");
		StartTests.RunFrames(300, () => Get(search, "_targetItem") != null);
		FriendListItem found = (FriendListItem)Get(search, "_targetItem");
		Assert.Equal("Searched", found._friendName.text);
		Assert.True(GameServer.Posted.ContainsKey("friend/search"));
		found.SendMessage("OnClickAccept");
		Ok("Searchedさんに申請を送ります。");
		Ok("このプレイヤーにフレンド申請を送りました");
		Assert.True(GameServer.Posted.ContainsKey("friend/offer"));

		// The offers tab: the one offer, accepted as its button does; the search tab slides away.
		friend.SendMessage("OnClickFriendNotice");
		StartTests.RunFrames(300, () => friend._panelNotice.IsPanelOpen() && !search.gameObject.activeSelf);
		Assert.False(search.gameObject.activeSelf);
		Assert.Equal(1, friend._panelNotice.GetListNum());
		friend._panelNotice.GetComponentsInChildren<FriendListItem>().First(f => f._friendName.text == "Offerer").SendMessage("OnClickAccept");
		Ok("このプレーヤーの申請を承認します。");
		StartTests.RunFrames(120, () => friend._panelNotice.GetListNum() == 0);
		Assert.True(GameServer.Posted.ContainsKey("friend/accept"));
		Assert.Equal(0, friend._panelNotice.GetListNum());
		Assert.Equal(0, DataManager.user.offereds);
		Assert.Equal("フレンド\n1/20", friend._tabTxtManage.text);
		NoException();
	}

	// Opens Option from the footer and runs frames until its book is open.
	static PanelOption OpenOption()
	{
		Footer(PanelMainMenu.MainMenuType.Menu, "Option");
		StartTests.RunFrames(600, () => StartTests.Field<SeqOption>("_effectState").ToString() == "Done");
		return Object.FindObjectOfType<PanelOption>();
	}

	static void Page(PanelOption option, PanelOption.OptionType page)
	{
		option.SelectMenu(new GameObject("Button_Menu_" + (int)page));
		StartTests.RunFrames(30);
	}

	[Fact]
	public void OptionShowsTheTransferIdSetsItsPasswordAndRenames()
	{
		BootToMap(out server);
		PanelOption option = OpenOption();
		Page(option, PanelOption.OptionType.IssueID);
		PanelIssueID issue = Object.FindObjectOfType<PanelIssueID>();
		StartTests.RunFrames(300, () => issue._btnCopyID.isEnabled);
		Assert.Equal("AB12CD34", issue._txtID.text);
		Assert.Equal(string.Empty, issue._passValidTime.text);
		issue._firstPass.text = "abc123";
		issue.SendMessage("SetFirstPassword");
		issue._secondPass.text = "abc123";
		issue.SendMessage("SetSecondPassword");
		StartTests.RunFrames(5);
		Assert.True(issue._btnDecide.isEnabled);
		issue.SendMessage("Decide");
		string until = DataManager.getTimeString(1796604800, false);
		Ok("このパスワードは [000000]" + until);
		Assert.StartsWith("pass=abc123&", GameServer.Posted["user/trans_password"]);
		Assert.Equal("現在設定されているパスワードは\n" + until + " まで有効です。", issue._passValidTime.text);

		Page(option, PanelOption.OptionType.NameChange);
		// The hero's name is left as it is.
		option._inputUserName.text = "Taro";
		option.ReqNameChange();
		Ok("ユーザー名を『Ｔａｒｏ』");
		Assert.True(GameServer.Posted.ContainsKey("user/rename"));
		Assert.Equal("Ｔａｒｏ", DataManager.user.player.name);
		NoException();
	}

	// All three presents received at once: the card shown on Reward, the items counted, the box
	// back with its list emptied and no error, then the map without the badge.
	[Fact]
	public void PresentsReceivedAllAtOnceBringTheCardToRewardAndEmptyTheBox()
	{
		BootToMap(out server);
		Assert.Equal("3", Object.FindObjectOfType<PanelGameInfo>()._presentNum.text);
		Object.FindObjectOfType<PanelHome>().SendMessage("SelectPresent");
		WaitFor("Present");
		SeqPresent present = Object.FindObjectOfType<SeqPresent>();
		StartTests.RunFrames(300, () => StartTests.Field<SeqPresent>("_state").ToString() == "Selecting");
		Assert.Equal("3 / 200件", present._numPresent.text);
		Assert.Equal("  8/100 枚", present._numCard.text);

		present.OnClickReceiveAll();
		StartTests.RunFrames(300, () => Application.loadedLevelName != "Present");
		Assert.True(GameServer.Posted.ContainsKey("present/recv"));
		Assert.Empty(DataManager.user.player.presentList);
		Assert.Equal(11, DataManager.user.player.GetItemNum(ItemCode.STAMINA_01));
		Assert.Equal(6, DataManager.user.player.GetItemNum(ItemCode.GUTS_01));
		WaitFor("Reward");
		StartTests.RunFrames(300, () => StartTests.Field<SeqReward>("_state").ToString() == "CardIn");
		Assert.Equal(4, ((CardInfo)StartTests.Field<RewardedCard>("_cardInfo")).idx);
		Object.FindObjectOfType<SeqReward>().SendMessage("Skip");
		WaitFor("Present");
		present = Object.FindObjectOfType<SeqPresent>();
		Assert.Equal("0 / 200件", present._numPresent.text);
		Assert.Equal("  9/100 枚", present._numCard.text);
		Ok("プレゼントを受け取りました！");
		// The emptied box says so and goes back to the map.
		Ok("プレゼントはありません。");
		WaitFor("Map");
		StartTests.RunFrames(30);
		Assert.False(Object.FindObjectOfType<PanelGameInfo>()._presentNumIcon.activeSelf);
		NoException();
	}

	[Fact]
	public void MainStoryReplaysAQuestsDramaAndARoutesTreasureOpens()
	{
		BootToMap(out server);
		PanelOption option = OpenOption();
		Page(option, PanelOption.OptionType.Scenario);
		Ok("もう一度見ることができるよ");
		Object.FindObjectOfType<PanelScenarioTop>().SendMessage("FirstMainStory");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<MainMenuItem>() != null && !Object.FindObjectOfType<PanelScenario>().IsEffectPlaying());
		Assert.Equal("Episode1", Object.FindObjectOfType<MainMenuItem>()._txtLabel.text);
		Object.FindObjectOfType<MainMenuItem>().SendMessage("Select");
		StartTests.RunFrames(300, () => Object.FindObjectsOfType<MainMenuItem>().Length == 2 && !Object.FindObjectOfType<PanelScenario>().IsEffectPlaying());
		MainMenuItem[] quests = Object.FindObjectsOfType<MainMenuItem>().OrderBy(m => m.name).ToArray();
		Assert.Equal(new[] { true, false }, quests.Select(m => m.IsDramaPlayable()));

		quests[0].SendMessage("Select");
		StartTests.RunFrames(600, () => Object.FindObjectOfType<EventPlayer>() != null && Object.FindObjectOfType<EventPlayer>()._dialogTxt.text.Length > 0);
		Assert.True(GameServer.Posted.ContainsKey("quest/drama"));
		EventPlayer player = Object.FindObjectOfType<EventPlayer>();
		Assert.Equal("Chara1", player._charaName.text);
		for (int i = 0; i < 4 && player != null && player.gameObject.activeInHierarchy; i++)
		{
			player.SendMessage("Next");
			StartTests.RunFrames(60);
		}
		StartTests.RunFrames(600, () => StartTests.Field<PanelScenario>("_effectState").ToString() == "Done" && Object.FindObjectOfType<PanelDrama>() == null);
		Assert.Null(Object.FindObjectOfType<PanelDrama>());
		Assert.True(Object.FindObjectOfType<PanelMainStory>().gameObject.activeInHierarchy);

		// Back on the map, the first area's route holds a treasure after its battle: tapped, the
		// box opens on what quest/treasure found, and the route's steps are all done.
		Object.FindObjectOfType<SeqOption>().SendMessage("Map", Object.FindObjectOfType<SeqOption>()._btnMap);
		WaitFor("Map");
		Object.FindObjectOfType<PanelHome>().SelectArea(1);
		StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelAreaMap>() != null && Object.FindObjectOfType<PanelAreaMap>().GetCurrentState() == PanelAreaMap.AreaMapState.Update);
		PanelAreaMap area = Object.FindObjectOfType<PanelAreaMap>();
		TargetIcon treasure = Object.FindObjectsOfType<TargetIcon>().Single(t => t.GetTargetType() == RouteStepType.Treasure);
		Assert.Equal(TargetIcon.TargetState.Active, Get(treasure, "_state"));
		treasure.SendMessage("OnClick");
		StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelGetItem>() != null && Get(Object.FindObjectOfType<PanelGetItem>(), "_state").ToString() == "TapWait");
		PanelGetItem got = Object.FindObjectOfType<PanelGetItem>();
		Assert.True(GameServer.Posted.ContainsKey("quest/treasure"));
		Assert.Equal("宝箱を手に入れました！", Get(got, "_msg"));
		Assert.EndsWith(" x 1", got._txtItemName[0].text);
		Assert.Equal(11, DataManager.user.player.GetItemNum(ItemCode.STAMINA_01));
		got.SendMessage("Tap");
		StartTests.RunFrames(300, () => area.GetCurrentState() == PanelAreaMap.AreaMapState.Update && StartTests.Field<SeqMap>("_state").ToString() == "AreaMap");
		Assert.Equal(TargetIcon.TargetState.Done, Get(treasure, "_state"));
		NoException();
	}

	// The route's treasure refused by the server (no treasure there): the error says so, no box
	// opens, and the treasure stays to be taken again.
	[Fact]
	public void RouteTreasureRefusedByTheServerStaysToBeTaken()
	{
		ServerAnswers("quest/treasure", reply => "{\"res\": " + (int)DP_RESULT.ERR_QUEST_NON_TREASURE + "}", () =>
		{
			BootToMap(out server);
			Object.FindObjectOfType<PanelHome>().SelectArea(1);
			StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelAreaMap>() != null && Object.FindObjectOfType<PanelAreaMap>().GetCurrentState() == PanelAreaMap.AreaMapState.Update);
			PanelAreaMap area = Object.FindObjectOfType<PanelAreaMap>();
			TargetIcon treasure = Object.FindObjectsOfType<TargetIcon>().Single(t => t.GetTargetType() == RouteStepType.Treasure);
			treasure.SendMessage("OnClick");
			StartTests.RunFrames(600, () => Object.FindObjectOfType<SystemWindow>() != null);
			Assert.True(GameServer.Posted.ContainsKey("quest/treasure"));
			Assert.StartsWith("エラーが発生したため宝箱を取得できませんでした。", Object.FindObjectOfType<SystemWindow>()._message.text);
			Object.FindObjectOfType<SystemWindow>().SendMessage("Execute");
			StartTests.RunFrames(300, () => Object.FindObjectOfType<SystemWindow>() == null);
			Assert.Null(Object.FindObjectOfType<PanelGetItem>());
			Assert.Equal(PanelAreaMap.AreaMapState.Update, area.GetCurrentState());
			Assert.Equal(TargetIcon.TargetState.Active, Get(treasure, "_state"));
			Assert.Equal(10, DataManager.user.player.GetItemNum(ItemCode.STAMINA_01));
			NoException();
		});
	}

	// The chronicle event's banner on the map: the first tap asks for the event's data and its
	// opening, whose drama plays and ends in the event's area; out to the map again, a second tap
	// opens the area at once, the opening not asked again.
	[Fact]
	public void CoverEventBannerPlaysTheOpeningOnceThenOpensTheEventsArea()
	{
		BootToMap(out server);
		Banner(BannerType.CompMapEvent).SendMessage("OnClick");
		StartTests.RunFrames(1200, () => Application.loadedLevelName == "Event" && Object.FindObjectOfType<EventPlayer>() != null && Object.FindObjectOfType<EventPlayer>()._dialogTxt.text.Length > 0);
		Assert.True(Posted("event/data"));
		Assert.True(Posted("event/opening"));
		Assert.Equal("Chara1", Object.FindObjectOfType<EventPlayer>()._charaName.text);
		Object.FindObjectOfType<EventPlayer>().SendMessage("Next");
		Object.FindObjectOfType<EventPlayer>().SendMessage("Next");
		WaitFor("Map");
		StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelAreaMap>() != null && Object.FindObjectOfType<PanelAreaMap>().GetCurrentState() == PanelAreaMap.AreaMapState.Update);
		Assert.Equal(DataManager.gameinfo.cover.area_id, (int)StartTests.Field<PanelAreaMap>("_areaID"));

		Object.FindObjectOfType<SeqMap>().SendMessage("OnTapExit");
		StartTests.RunFrames(600, () => Object.FindObjectOfType<PanelHome>() != null && StartTests.Field<SeqMap>("_state").ToString() == "WorldMap");
		lock (GameServer.Posted)
		{
			GameServer.Posted.Clear();
		}
		Banner(BannerType.CompMapEvent).SendMessage("OnClick");
		StartTests.RunFrames(600, () => Application.loadedLevelName != "Map" || StartTests.Field<SeqMap>("_state").ToString() == "AreaMap" && Object.FindObjectOfType<PanelAreaMap>().GetCurrentState() == PanelAreaMap.AreaMapState.Update);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(DataManager.gameinfo.cover.area_id, (int)StartTests.Field<PanelAreaMap>("_areaID"));
		Assert.False(Posted("event/data"));
		Assert.False(Posted("event/opening"));

		// The event's town lists the event's quest, entered as the other towns' quests are.
		Find<LandmarkIcon>(l => l.GetID() == 1001).SendMessage("Tap");
		WaitForTown();
		QuestListItem quest = Assert.Single(Object.FindObjectsOfType<QuestListItem>());
		Assert.Equal(QuestType.Event, quest.GetQuestDigest().type);
		quest.SendMessage("Execute");
		EnterBattle();
		Assert.True(Posted("quest/entry"));
		Assert.Equal(611001, DataManager.quest.lastPlayedQuest.quest_id);
		NoException();
	}

	// The chronicle event's opening whose script first sends all off stage while no one is on it,
	// then a line of a short bracketed text: both play and the drama ends in the event's area.
	[Fact]
	public void CoverEventOpeningWithNoOneToSendOffAndABracketedLinePlaysThrough()
	{
		ServerAnswers("event/opening", reply => "{\"res\": 0, \"drama\": {\"dramaID\": 1, \"chapter\": 0, \"charaList\": [\"Chara1,1,chara_1\"], \"opening\": [\"MulCharaOut,0,all,C,0\", \"Chara1,1,[笑],C,0\"], \"ending\": [], \"ver\": 1}}", () =>
		{
			BootToMap(out server);
			Banner(BannerType.CompMapEvent).SendMessage("OnClick");
			StartTests.RunFrames(1200, () => Application.loadedLevelName == "Event" && Object.FindObjectOfType<EventPlayer>() != null && Object.FindObjectOfType<EventPlayer>()._dialogTxt.text.Length > 0);
			Assert.Equal("Chara1", Object.FindObjectOfType<EventPlayer>()._charaName.text);
			Assert.StartsWith("[笑]", Object.FindObjectOfType<EventPlayer>()._dialogTxt.text);
			Object.FindObjectOfType<EventPlayer>().SendMessage("Next");
			Object.FindObjectOfType<EventPlayer>().SendMessage("Next");
			WaitFor("Map");
			Assert.Equal(DataManager.gameinfo.cover.area_id, SeqMap._currentAreaID);
			NoException();
		});
	}

	// The home's banner of type `type`, once the banner list has come and shows it.
	static TopBannerItem Banner(BannerType type)
	{
		StartTests.RunFrames(300, () => Find<TopBannerItem>(b => b.getBannerType() == type && b._nullBanner.activeInHierarchy) != null);
		TopBannerItem banner = Find<TopBannerItem>(b => b.getBannerType() == type && b._nullBanner.activeInHierarchy);
		Assert.True(banner != null, "no banner " + type + " on the map");
		return banner;
	}
}
