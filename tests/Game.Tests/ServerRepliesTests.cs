using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static StartTests;

// Jobs whose result is what the server answers to what they sent: each lottery draw a card the user
// does not hold yet, the party saved, the materials composed away.
public class ServerRepliesTests : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// The lottery's draw button as the web view hands it on, its confirmation, then the taps through
	// Reward's effects to the card drawn.
	static CardInfo Draw()
	{
		RunFrames(300, () => Field<SeqLottery>("_currentState").ToString() == "Idle");
		GameObject.Find("WebViewObject").SendMessage("WebViewCallback", "Gacha?gacha_id=1&text=" + Uri.EscapeDataString("1回引きますか？"));
		RunFrames(300, () => Object.FindObjectsOfType<PanelCommonDialog>().Any(d => !d.IsDialogClosed()));
		Object.FindObjectsOfType<PanelCommonDialog>().Last(d => !d.IsDialogClosed()).OK();
		WaitFor("Reward");
		for (int i = 0; i < 40 && Field<SeqReward>("_state").ToString() != "CardIn"; i++)
		{
			RunFrames(20);
			TapScreen();
		}
		return Find<RewardedCard>().GetCardInfo();
	}

	// Taps on from the card shown (through a first time's note) to its details and closes them: back
	// to the lottery.
	static void LeaveReward()
	{
		for (int i = 0; i < 20 && Field<SeqReward>("_state").ToString() != "ViewCharaInfo"; i++)
		{
			PanelCommonDialog note = Object.FindObjectsOfType<PanelCommonDialog>().LastOrDefault(d => !d.IsDialogClosed());
			if (note != null) note.OK(); else TapScreen();
			RunFrames(30);
		}
		RunFrames(60);
		Find<CharaInfo>().Back();
		WaitFor("Lottery");
	}

	[Fact]
	public void TwoDrawsInARowEachShowTheirCardInReward()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Lottery, "Lottery");
		for (int i = 0; i < 40 && !Find<SeqLottery>()._panelEvent.IsEventEnd(); i++)
		{
			TapScreen();
			RunFrames(20);
		}
		CardInfo first = Draw();
		LeaveReward();
		CardInfo second = Draw();
		Assert.Equal(new long[] { 12, 13 }, new[] { first.idx, second.idx });
		Assert.Equal(3, second.ID);
		LeaveReward();
		Assert.Equal(3, DataManager.user.player.GetCardInfoByIndex(13).ID);
		NoException();
	}

	// The party slot `name`'s row, or the card list's row of the card `idx`.
	static CardListItem Row<T>(long idx, string name = null) where T : Component
	{
		return Object.FindObjectOfType<T>().GetComponentsInChildren<CardListItem>(true)
			.First(c => name != null ? c.name == name : c.GetCardInfo() != null && c.GetCardInfo().idx == idx);
	}

	static void Tap<T>(long idx, string name = null) where T : Component
	{
		Row<T>(idx, name).SendMessage("OnCardTap");
		RunFrames(10);
	}

	[Fact]
	public void APartySavedShowsAgainWhenThePartyScreenReopens()
	{
		BootToMap(out server);
		Object.FindObjectOfType<PanelMainMenu>().SendMessage("OnTapButton_Party");
		WaitFor("Party");
		Tap<PanelPartyList>(0, "CardListItem_Main_1");
		Tap<PanelCardList>(3);
		Object.FindObjectOfType<SeqParty>().SendMessage("OnClickMap");
		WaitFor("Map");
		Assert.StartsWith("m0=1&m0=3&", GameServer.Posted["user/parties"]);

		Object.FindObjectOfType<PanelMainMenu>().SendMessage("OnTapButton_Party");
		WaitFor("Party");
		Assert.Equal(3, Row<PanelPartyList>(0, "CardListItem_Main_1").GetCardInfo().idx);
		Assert.Equal(new long[] { 1, 3, -1, -1 }, DataManager.user.player.forms[0].mainForm);
		NoException();
	}

	[Fact]
	public void ComposeRemovesTheMaterialsSent()
	{
		BootToMap(out server);
		Object.FindObjectOfType<PanelMainMenu>().SendMessage("OnTapButton_Compose");
		WaitFor("Compose");
		Tap<PanelCardList>(1);
		SeqCompose compose = Object.FindObjectOfType<SeqCompose>();
		compose.SendMessage("OnTapResourceFrame");
		RunFrames(30);
		Tap<PanelCardList>(2);
		Tap<PanelCardList>(3);
		compose.SendMessage("OnTapDecide");
		compose.SendMessage("OnClickCompose");
		WaitFor("ComposeResult");
		Assert.True(Posted("card/compose"));
		Assert.Equal(new long[] { 1, 5, 6, 9, 10, 11 }, DataManager.user.player.card.Select(c => c.idx).OrderBy(i => i));
		NoException();
	}
}
