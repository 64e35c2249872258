using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static StartTests;

// The lottery, the blacksmith, alchemy and the material search, each used as a person uses it: from
// the map's button through the handlers that the screen's buttons send to where the job ends.
public class JobsTestsA : IDisposable
{
	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	// Taps the screen through Reward's effects until the card drawn or made is shown.
	static RewardedCard RewardCard()
	{
		WaitFor("Reward");
		for (int i = 0; i < 40 && StartTests.Field<SeqReward>("_state").ToString() != "CardIn"; i++)
		{
			StartTests.RunFrames(20);
			TapScreen();
		}
		return Find<RewardedCard>();
	}

	// Taps on from the card shown (through a first time's note) to its details, and closes them.
	static void LeaveReward()
	{
		for (int i = 0; i < 20 && StartTests.Field<SeqReward>("_state").ToString() != "ViewCharaInfo"; i++)
		{
			PanelCommonDialog note = Object.FindObjectsOfType<PanelCommonDialog>().LastOrDefault(d => !d.IsDialogClosed());
			if (note != null) note.OK(); else TapScreen();
			StartTests.RunFrames(30);
		}
		StartTests.RunFrames(60);
		Find<CharaInfo>().Back();
	}

	[Fact]
	public void TheLotteryDrawsTwoCardsInARowAndRewardShowsEachBeforeGoingBack()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Lottery, "Lottery");
		SeqLottery lottery = Find<SeqLottery>();
		for (int i = 0; i < 40 && !lottery._panelEvent.IsEventEnd(); i++)
		{
			TapScreen();
			StartTests.RunFrames(20);
		}
		// Two draws in a row, each showing its own new card in Reward.
		for (long idx = 12; idx <= 13; idx++)
		{
			StartTests.RunFrames(300, () => StartTests.Field<SeqLottery>("_currentState").ToString() == "Idle");
			// The gacha page's draw button, as the web view hands it on.
			GameObject.Find("WebViewObject").SendMessage("WebViewCallback", "Gacha?gacha_id=1&text=" + Uri.EscapeDataString("1回引きますか？"));
			Confirm("1回引きますか？");
			CardInfo card = RewardCard().GetCardInfo();
			Assert.Equal(idx, card.idx);
			Assert.Equal(3, card.ID);
			Assert.True(GameServer.Posted.ContainsKey("gacha"));
			LeaveReward();
			WaitFor("Lottery");
			Assert.Equal(3, DataManager.user.player.GetCardInfoByIndex(idx).ID);
		}
		NoException();
	}

	[Fact]
	public void TheBlacksmithMakesAWeaponFromItsRecipeAndRewardShowsItBeforeGoingBack()
	{
		BootToMap(out server);
		// No button of this version's map leads to the blacksmith; its sequence is entered by name.
		SequenceManager.ChangeSequence("Blacksmith");
		WaitFor("Blacksmith");
		Confirm("戦士ギルドからの依頼");
		StartTests.RunFrames(300, () => !Find<PanelBlacksmith>().isMessagePlay());
		Find<PanelBlacksmithMenu>().OnTapCreateWeapon();
		StartTests.RunFrames(300, () => Find<PanelCreateWeapon>() != null);
		PanelCreateWeapon create = Find<PanelCreateWeapon>();
		create.OnTapKey();
		StartTests.RunFrames(300, () => Find<KeyMaterialListItem>() != null);
		Find<KeyMaterialListItem>().SendMessage("OnTap");
		StartTests.RunFrames(120);
		for (int slot = 0; slot < 3; slot++)
		{
			create.OnTapMaterial(slot);
			StartTests.RunFrames(30);
			Assert.Equal("鉱石", Find<NormalMaterialListItem>()._labelName.text);
			Find<NormalMaterialListItem>().OnTapAdd();
			Assert.Equal("1/1", Find<PanelSelectNormalMaterial>()._materialNum.text);
			Find<PanelSelectNormalMaterial>().OnTapOk();
			StartTests.RunFrames(30);
		}
		Assert.True(create._buttonCreate.isEnabled);
		create.OnTapCreate();
		Confirm("以下の素材を消費して武器を作成します。");
		RewardedCard card = RewardCard();
		Assert.Contains("\"1\":[{\"id\":5001,\"num\":1}", Uri.UnescapeDataString(GameServer.Posted["create_weap/create"]));
		Assert.Equal(102, card.GetCardInfo().ID);
		StartTests.RunFrames(120, () => Find<PanelWeaponStatus>() != null);
		Assert.Equal("攻撃ボーナス", Find<PanelWeaponStatus>()._labelBonus[0].text);
		Assert.Equal("10", Find<PanelWeaponStatus>()._labelGauge[0].text);
		LeaveReward();
		WaitFor("Blacksmith");
		NoException();
	}

	[Fact]
	public void AlchemyTurnsFiveWeaponCardsIntoOneAndRewardGoesBackToAlchemy()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Alchemy, "Alchemy");
		Confirm("武器進化アルカナ５枚を素材にして");
		AlchemyBase alchemy = Find<AlchemyBase>();
		alchemy.OnTapMaterials();
		StartTests.RunFrames(120);
		foreach (CardListItem row in alchemy._panelCardList.GetComponentsInChildren<CardListItem>(true).Where(c => c.GetCardInfo() != null).ToArray())
		{
			row.SendMessage("OnCardTap");
			StartTests.RunFrames(10);
		}
		Assert.StartsWith("5/5枚", alchemy._selectNumInfoLabel.text);
		alchemy.SendMessage("OnTapDecide");
		StartTests.RunFrames(120);
		Assert.True(alchemy._panelAlchemy._alchemyExecButton.gameObject.activeSelf);
		alchemy._panelAlchemy.SendMessage("OnTapExec");
		Confirm("武器錬金を行います。\n消費ゴールド：" + NGUIFontColorTag.red + "1,000G");
		Assert.Equal(102, RewardCard().GetCardInfo().ID);
		// The reply's effect_id 1 plays the hammer and anvil of the special pattern.
		EffectAlchemy effect = (EffectAlchemy)StartTests.Field<SeqReward>("_effectAlchemy");
		Assert.True(effect._specialHammer.activeSelf);
		LeaveReward();
		WaitFor("Alchemy");
		Assert.True(GameServer.Posted.ContainsKey("weapon/compose"));
		Assert.Equal(new long[] { 1, 2, 3, 7 }, DataManager.user.player.card.Select(c => c.idx).OrderBy(i => i));
		NoException();
	}

	// The search slot `idx` of the list.
	static SearchListItem Slot(int idx)
	{
		return Object.FindObjectsOfType<SearchListItem>().First(s => (int)Get(s, "_listIdx") == idx);
	}

	[Fact]
	public void ASearchStartsInAnEmptySlotAFinishedOneShowsWhatWasFoundAndARunningOneIsCancelled()
	{
		BootToMap(out server);
		Footer(PanelMainMenu.MainMenuType.Search, "SearchMaterial");
		Confirm("キャラクターを探索に送ると");
		Slot(3).SendMessage("OnClickPanel");
		Confirm("探索させたいエリアを選択してください。");
		// A tab builds the area buttons again in place of the ones shown.
		int areas = Object.FindObjectsOfType<SearchAreaItem>().Length;
		Find<PanelSelectSearchArea>().SendMessage("OnClickTab", Find<PanelSelectSearchArea>()._btnTab[0].gameObject);
		StartTests.RunFrames(10);
		Assert.Equal(areas, Object.FindObjectsOfType<SearchAreaItem>().Length);
		Find<SearchAreaItem>().SendMessage("OnTapAreaIcon");
		Find<PanelSelectSearchArea>().SendMessage("OnTapExec");
		StartTests.RunFrames(300, () => Find<PanelSearchDetail>() != null);
		Confirm("キャラクターを選択してください。");
		PanelSearchDetail detail = Find<PanelSearchDetail>();
		Assert.Equal("Search1", detail._areaName.text);
		// What the area yields, and the friend searching there.
		Assert.Contains("鉱石", detail._txtItemLarge.text);
		Assert.True(detail._nullFriend_1.activeSelf);
		detail.SendMessage("BringInCardList");
		StartTests.RunFrames(300, () => (bool)StartTests.Field<PanelCardList>("_isPanelIn"));
		Find<PanelCardList>().GetComponentsInChildren<CardListItem>(true).First(c => c.GetCardInfo() != null && c.GetCardInfo().idx == 1).SendMessage("OnCardTap");
		StartTests.RunFrames(120);
		Assert.True(detail._startButton.isEnabled);
		// The check window's OK and Cancel come alive once it has come in; its Cancel takes it away
		// and the start button is back, its OK sends the entry.
		detail.SendMessage("SearchStart", detail._startButton.gameObject);
		SearchCheckWindow check = Find<SearchCheckWindow>();
		Assert.False(check._btnOK.isEnabled);
		StartTests.RunFrames(300, () => check._btnCancel.isEnabled);
		Assert.True(check._btnOK.isEnabled);
		check.SendMessage("Cancel");
		StartTests.RunFrames(300, () => check == null);
		Assert.True(check == null);
		Assert.True(detail._startButton.isEnabled);
		detail.SendMessage("SearchStart", detail._startButton.gameObject);
		check = Find<SearchCheckWindow>();
		StartTests.RunFrames(300, () => check._btnOK.isEnabled);
		check.SendMessage("OK");
		StartTests.RunFrames(600, () => check == null && detail == null && StartTests.Field<SeqSearchMaterial>("_seq").ToString() == "Wait");
		Assert.True(GameServer.Posted.ContainsKey("explorer/entry"));
		Assert.True(check == null);
		Assert.True(detail == null);

		// The first slot's search is over: its result.
		Slot(1).SendMessage("OnClickResult");
		for (int i = 0; i < 40 && Find<PanelSearchRewardWindow>() == null; i++)
		{
			StartTests.RunFrames(30);
			TapScreen();
		}
		Assert.True(GameServer.Posted.ContainsKey("explorer/result"));
		Assert.Equal(new[] { "ゴールド×100", "体力草" }, Object.FindObjectsOfType<SearchRewardListItem>().Select(r => r.GetComponentsInChildren<UILabel>(true).First(l => l.name == "_itemName").text).OrderBy(t => t));
		Assert.Equal(11, DataManager.user.player.GetItemNum(ItemCode.STAMINA_01));
		Find<PanelSearchRewardWindow>().SendMessage("OK");
		StartTests.RunFrames(600, () => Find<PanelSearchRewardWindow>() == null && StartTests.Field<SeqSearchMaterial>("_seq").ToString() == "Wait");
		Assert.Null(Find<PanelSearchResult>());
		Assert.Equal(3, Object.FindObjectsOfType<SearchListItem>().Length);
		Assert.Equal(3, Find<PanelSearchMaterial>()._gridList.transform.childCount);

		// Back on the list, the second slot's search is running: its detail's cancel, confirmed in
		// the check window.
		StartTests.RunFrames(600, () => Find<PanelSearchDetail>() == null);
		Slot(2).SendMessage("OnClickDetail");
		StartTests.RunFrames(300, () => Find<PanelSearchDetail>() != null);
		detail = Find<PanelSearchDetail>();
		detail.SendMessage("Cancel", detail._btnCancel.gameObject);
		check = Find<SearchCheckWindow>();
		StartTests.RunFrames(300, () => check._btnOK.isEnabled);
		check.SendMessage("OK");
		Confirm("探索を中止しました。");
		Assert.True(GameServer.Posted.ContainsKey("explorer/cancel"));
		NoException();
	}

	[Fact]
	public void AFinishedSearchThatFoundNothingSaysSoAndGoesBackToTheList()
	{
		ServerAnswers("explorer/result", reply => "{\"res\": 0, \"explorer_reward\": [], \"earns\": {\"interval_id\": 1, \"exp\": 50}, \"result_text\": \"\"}", () =>
		{
			BootToMap(out server);
			Footer(PanelMainMenu.MainMenuType.Search, "SearchMaterial");
			Confirm("キャラクターを探索に送ると");
			Slot(1).SendMessage("OnClickResult");
			// The notice is read a while before its OK.
			StartTests.RunFrames(300, () => Object.FindObjectsOfType<PanelCommonDialog>().Any(d => !d.IsDialogClosed() && d._txtMessage.text.Contains("何も発見することができませんでした。")));
			StartTests.RunFrames(120);
			Assert.Null(Find<PanelSearchResult>());
			Confirm("何も発見することができませんでした。");
			StartTests.RunFrames(300);
			// No result scene is left behind the list, and no second notice follows a tap.
			Assert.Null(Find<PanelSearchResult>());
			TapScreen();
			StartTests.RunFrames(60);
			Assert.DoesNotContain(Object.FindObjectsOfType<PanelCommonDialog>(), d => !d.IsDialogClosed() && d._txtMessage.text.Contains("何も発見することができませんでした。"));
			Assert.Equal(3, Object.FindObjectsOfType<SearchListItem>().Length);
			NoException();
		});
	}

	[Fact]
	public void ASearchListTheServerRefusesSaysSoAndItsBackGoesToTheMap()
	{
		ServerAnswers("explorer/list", reply => "{\"res\": " + (int)DP_RESULT.ERR_NO_EXPLORER_DATA + "}", () =>
		{
			BootToMap(out server);
			Footer(PanelMainMenu.MainMenuType.Search, "SearchMaterial");
			StartTests.RunFrames(300, () => Object.FindObjectsOfType<PanelCommonDialog>().Any(d => !d.IsDialogClosed() && d._txtMessage.text.Contains("(Err:2308)")));
			Object.FindObjectsOfType<PanelCommonDialog>().Single(d => !d.IsDialogClosed() && d._txtMessage.text.Contains("(Err:2308)")).Cancel();
			WaitFor("Map");
			NoException();
		});
	}
}
