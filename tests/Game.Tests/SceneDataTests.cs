using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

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
		StartTests.RunFrames(1200, () => Application.loadedLevelName == name && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max);
		Assert.Equal(name, Application.loadedLevelName);
		StartTests.RunFrames(60);
	}

	static void NoException()
	{
		Assert.True(AppInit.logMsg.Length == 0, AppInit.logMsg + Environment.NewLine + AppInit.stackMsg);
	}

	static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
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
		// year and month drums, the confirmation; then the month is posted.
		Assert.False(DataManager.user.player.CheckBirth());
		shop.SendMessage("Select", stones[0].gameObject);
		ShopAgeAttestation age = shop._ageAttestation;
		foreach (string step in new[] { "Start", "Input", "Check" })
		{
			StartTests.RunFrames(120, () => Field(age, "_State").ToString() == step);
			Assert.Equal(step, Field(age, "_State").ToString());
			StartTests.RunFrames(60);
			PanelAgeAttestation drums = (PanelAgeAttestation)Field(age, "_dialogAge");
			if (step == "Input")
			{
				Assert.NotNull(drums.transform.Find("Panel_DrumRoll_AgeSelect/DrumRoot01").GetComponent<DrumRoll>());
			}
			((Component)drums ?? (Component)Field(age, "_dialogCommon")).SendMessage("OK");
		}
		StartTests.RunFrames(300, () => age.isEnd());
		Assert.True(age.isEnd());
		Assert.True(GameServer.Posted.ContainsKey("user/birthday"));
		Assert.True(DataManager.user.player.CheckBirth());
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
}
