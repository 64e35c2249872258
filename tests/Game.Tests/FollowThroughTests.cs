using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static StartTests;

// Jobs that go on from one screen to the next: a received card reaches Reward, a sub-party member
// comes out again and a party saved shows again on the party screen's next visit, materials chosen
// for Compose composed away and cards sold paying their price, alchemy's materials on the list's
// second visit, a town's quest list after login.
public class FollowThroughTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// The row of the card `idx` (or the slot named `name`) under the panel T.
	static CardListItem Row<T>(long idx, string name = null) where T : Component
	{
		return Object.FindObjectOfType<T>().GetComponentsInChildren<CardListItem>(true)
			.First(c => name != null ? c.name == name : c.GetCardInfo() != null && c.GetCardInfo().idx == idx);
	}

	// Taps the row as its button does.
	static void Tap<T>(long idx, string name = null) where T : Component
	{
		Row<T>(idx, name).SendMessage("OnCardTap");
		StartTests.RunFrames(10);
	}

	[Fact]
	public void ReceivingOneCardPresentShowsTheCardOnReward()
	{
		BootToMap(out server);
		Object.FindObjectOfType<PanelHome>().SendMessage("SelectPresent");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<PresentInfoItem>() != null);
		Object.FindObjectsOfType<PresentInfoItem>().First(p => p.GetPresentInfo().data.isCardType).OnClickReceive();
		WaitFor("Reward");
		StartTests.RunFrames(300, () => Object.FindObjectOfType<RewardedCard>() != null);
		Assert.True(GameServer.Posted.ContainsKey("present/recv"));
		Assert.Equal(4, ((CardInfo)StartTests.Field<RewardedCard>("_cardInfo")).idx);
	}

	// The map's menu opens the party screen.
	static void OpenParty()
	{
		Object.FindObjectOfType<PanelMainMenu>().SendMessage("OnTapButton_Party");
		WaitFor("Party");
	}

	// The party screen's map button: back on the map, what was posted to save the party.
	static string SaveParty()
	{
		Object.FindObjectOfType<SeqParty>().SendMessage("OnClickMap");
		WaitFor("Map");
		return GameServer.Posted["user/parties"];
	}

	// The party screen: a sub-party member put in comes out again; what is saved on the way back
	// to the map shows again when the screen reopens.
	[Fact]
	public void ASubMemberPutInComesOutAgainAndAPartySavedShowsAgainWhenThePartyScreenReopens()
	{
		BootToMap(out server);
		OpenParty();
		Tap<PanelPartyList>(0, "CardListItem_Main_0");
		Tap<PanelCardList>(2);
		Tap<PanelPartyList>(0, "CardListItem_Sub_0");
		Tap<PanelCardList>(3);
		Assert.Equal(3, Row<PanelPartyList>(0, "CardListItem_Sub_0").GetCardInfo().idx);
		Tap<PanelPartyList>(0, "CardListItem_Sub_0");
		Tap<PanelCardList>(3);
		Assert.StartsWith("m0=2&sm0=", SaveParty());

		// Card 1 leads again with card 3 beside it: saved, and shown on the next visit.
		OpenParty();
		Tap<PanelPartyList>(0, "CardListItem_Main_0");
		Tap<PanelCardList>(1);
		Tap<PanelPartyList>(0, "CardListItem_Main_1");
		Tap<PanelCardList>(3);
		Assert.StartsWith("m0=1&m0=3&", SaveParty());

		OpenParty();
		Assert.Equal(3, Row<PanelPartyList>(0, "CardListItem_Main_1").GetCardInfo().idx);
		Assert.Equal(new long[] { 1, 3, -1, -1 }, DataManager.user.player.forms[0].mainForm);
		NoException();
	}

	// The party screen's "other cards" list and back: the Reset button shows again.
	[Fact]
	public void ThePartyScreensResetButtonShowsAgainAfterTheOtherCardsList()
	{
		BootToMap(out server);
		OpenParty();
		SeqParty party = Find<SeqParty>();
		party.SendMessage("Switch");
		StartTests.RunFrames(60);
		Assert.False(party._btnReset.gameObject.activeSelf);
		party.SendMessage("Switch");
		StartTests.RunFrames(60);
		Assert.True(party._btnReset.gameObject.activeSelf);
		Assert.True(party._btnReset.isEnabled);
		NoException();
	}

	// The party menu's copy, with the second party shown: the first party's members are copied over
	// it, shown at once and saved.
	[Fact]
	public void APartyCopiedOverTheShownPartyShowsItsMembersAndIsSaved()
	{
		BootToMap(out server);
		OpenParty();
		SeqParty party = Find<SeqParty>();
		party.SendMessage("ShowPartyMenu");
		StartTests.RunFrames(60);
		Find<PanelPartyMenu>().Close(1);
		StartTests.RunFrames(30);
		Assert.Null(Row<PanelPartyList>(0, "CardListItem_Main_0").GetCardInfo());
		party.SendMessage("ShowPartyMenu");
		StartTests.RunFrames(60);
		// What the copy window sends once its dialog is OKed: the copy's source, then its target.
		Find<PanelPartyMenu>().SendMessage("Copy", new int[] { 0, 1 });
		Confirm("上書きしました。");
		Assert.Equal(1, Row<PanelPartyList>(0, "CardListItem_Main_0").GetCardInfo().idx);
		Find<PanelPartyMenu>().Close(1);
		StartTests.RunFrames(30);
		Assert.Contains("m1=1&", SaveParty());
	}

	[Fact]
	public void ChosenMaterialsEnableComposeAndTheResultShowsTheBaseBeforeAndAfter()
	{
		BootToMap(out server);
		Object.FindObjectOfType<PanelMainMenu>().SendMessage("OnTapButton_Compose");
		WaitFor("Compose");
		Tap<PanelCardList>(1);
		SeqCompose compose = Object.FindObjectOfType<SeqCompose>();
		compose.SendMessage("OnTapResourceFrame");
		StartTests.RunFrames(30);
		Tap<PanelCardList>(2);
		Tap<PanelCardList>(3);
		compose.SendMessage("OnTapDecide");
		Assert.Equal("2/10", compose._txtResourceNum.text);
		Assert.True(compose._btnCompose.isEnabled);
		compose.SendMessage("OnClickCompose");
		WaitFor("ComposeResult");
		StartTests.RunFrames(300, () => StartTests.Field<PanelComposeEffect>("_resultInfo") != null);
		Assert.True(GameServer.Posted.ContainsKey("card/compose"));
		Assert.Equal(1, ((CharaLvInfo)StartTests.Field<PanelComposeEffect>("_preInfo")).lv);
		Assert.Equal(2, ((CharaLvInfo)StartTests.Field<PanelComposeEffect>("_resultInfo")).lv);
		// The materials sent are gone from the user's cards.
		Assert.Equal(new long[] { 1, 5, 6, 9, 10, 11 }, DataManager.user.player.card.Select(c => c.idx).OrderBy(i => i));

		// Out through Compose to the map, whose footer's sub menu opens Sell: two cards sold pay
		// their price.
		TapUntil("Compose");
		WaitFor("Compose");
		Object.FindObjectOfType<SeqCompose>().SendMessage("OnClickBack");
		WaitFor("Map");
		Footer(PanelMainMenu.MainMenuType.Party, "Map");
		Find<PanelMainMenu>()._footerMenuItems[(int)PanelMainMenu.MainMenuType.Party].GetSubMenu()._items[(int)PanelMainMenu.ArcanaSubMenu.Sell].SendMessage("OnTapButton");
		WaitFor("Compose");
		Tap<PanelCardList>(5);
		Tap<PanelCardList>(6);
		compose = Object.FindObjectOfType<SeqCompose>();
		Assert.Equal("100G", compose._txtSellPrice.text);
		Assert.Equal(10000, DataManager.user.player.money);
		compose.SendMessage("OnClickSell");
		StartTests.RunFrames(300, () => StartTests.Field<SeqCompose>("_state").ToString() == "Wait");
		Assert.True(Posted("card/sell"));
		Assert.Equal(10100, DataManager.user.player.money);
		Assert.Equal(new long[] { 1, 9, 10, 11 }, DataManager.user.player.card.Select(c => c.idx).OrderBy(i => i));
	}

	[Fact]
	public void AlchemyMaterialsChosenStayChosenWhenTheListIsOpenedAgain()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Alchemy, "Alchemy");
		StartTests.RunFrames(300, () => Object.FindObjectsOfType<PanelCommonDialog>().Any(d => !d.IsDialogClosed()));
		Object.FindObjectsOfType<PanelCommonDialog>().First(d => !d.IsDialogClosed()).OK();
		AlchemyBase alchemy = Find<AlchemyBase>();
		alchemy.OnTapMaterials();
		StartTests.RunFrames(120);
		CardListItem[] rows = alchemy._panelCardList.GetComponentsInChildren<CardListItem>(true).Where(c => c.GetCardInfo() != null).ToArray();
		foreach (CardListItem row in rows.Take(3))
		{
			row.SendMessage("OnCardTap");
			StartTests.RunFrames(10);
		}
		alchemy.SendMessage("OnTapDecide");
		StartTests.RunFrames(120);

		// Back on the list: the three still chosen, a fourth added, the first taken out.
		alchemy.OnTapMaterials();
		StartTests.RunFrames(120);
		Assert.StartsWith("3/5枚", alchemy._selectNumInfoLabel.text);
		Assert.All(rows.Take(3), row => Assert.Equal(CardSelectState.SelectState.Selecting, row.GetSelectState()));
		rows[3].SendMessage("OnCardTap");
		rows[0].SendMessage("OnCardTap");
		StartTests.RunFrames(10);
		Assert.StartsWith("3/5枚", alchemy._selectNumInfoLabel.text);
		Assert.Equal(CardSelectState.SelectState.None, rows[0].GetSelectState());
		NoException();
	}

	// Compose's card info: the card's lock toggled and the info closed, the server refuses the
	// lock; once its error is OKed the card is still unlocked, so closing again sends the lock again.
	[Fact]
	public void ACardLockTheServerRefusesLeavesTheCardUnlocked()
	{
		BootToMap(out server);
		Object.FindObjectOfType<PanelMainMenu>().SendMessage("OnTapButton_Compose");
		WaitFor("Compose");
		CardInfo card = Row<PanelCardList>(2).GetCardInfo();
		Assert.False(card.locked);
		Row<PanelCardList>(2).SendMessage("OnButtonSelect");
		StartTests.RunFrames(60);
		CharaInfo info = Find<CharaInfo>();
		info.SendMessage("LockChara");
		ServerAnswers("user/card_lock", reply => "{\"res\": " + (int)DP_RESULT.ERR_USER_CARD_DATA_NONE + "}", () =>
		{
			info.SendMessage("Back");
			StartTests.RunFrames(600, () => Object.FindObjectOfType<SystemWindow>() != null);
			SystemWindow error = Object.FindObjectOfType<SystemWindow>();
			Assert.Contains("カードのロックに失敗しました。", error._message.text);
			error.SendMessage("Execute");
			StartTests.RunFrames(60);
		});
		Assert.True(Posted("user/card_lock"));
		Assert.False(card.locked);
	}

	[Fact]
	public void AfterLoginATownListsItsQuests()
	{
		BootToMap(out server);
		Object.FindObjectOfType<PanelHome>().SelectArea(1);
		StartTests.RunFrames(600, () => Object.FindObjectOfType<LandmarkIcon>() != null && SequenceManager.IsFinishTransition(TransitionType.FadeWait));
		Object.FindObjectsOfType<LandmarkIcon>().First(l => l.GetID() == 1).SendMessage("Tap");
		StartTests.RunFrames(600, () => Object.FindObjectOfType<QuestListItem>() != null);
		Assert.Equal(new[] { 211116, 211201 }, Object.FindObjectsOfType<QuestListItem>().Select(q => q.GetQuestDigest().quest_id).OrderBy(id => id));
	}
}
