using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The new player's path: the tutorial from the title through its steps, for a user at a tutorial
// step (0 for a new user; a later step resumes there from the title) served from a copy of the
// server's data.
public class TutorialTests : IDisposable
{
	HttpListener server;
	readonly string dataFolder = GameServer.DataFolder;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
		GameServer.DataFolder = dataFolder;
	}

	// Points the server at a copy of its data where the user is at the tutorial step given (0: a
	// new user).
	void User(TutorialManager.TutorialStep step)
	{
		string folder = StartTests.CopyServerData(dataFolder);
		string user = Path.Combine(folder, "user/all_data.json");
		File.WriteAllText(user, File.ReadAllText(user).Replace("\"tutorial\": 999", "\"tutorial\": " + (int)step));
		GameServer.DataFolder = folder;
	}

	static object Get(object obj, string field)
	{
		return obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
	}

	// True when the map's tutorial drama waits for a tap.
	static bool MapDramaWaits()
	{
		PanelTutorialDialog dialog = Object.FindObjectOfType<PanelTutorialDialog>();
		return Application.loadedLevelName == "Map" && dialog != null && (bool)Get(dialog, "_waitTap");
	}

	// On the map, taps what the tutorial's pointer shows when the drama waits for it, through the
	// handler that thing's button sends: the route quest's target, the town, the town's main quest,
	// the party button of the main menu.
	static void TapPointed()
	{
		SeqMapTutorial tutorial = Object.FindObjectOfType<SeqMapTutorial>();
		if (Application.loadedLevelName != "Map" || tutorial == null || SequenceManager.GetBlockFlag() || !(bool)Get(tutorial, "_isHolding"))
		{
			return;
		}
		PanelTutorialDialog dialog = (PanelTutorialDialog)Get(tutorial, "_panelTutorial");
		string hold = (string)Get(tutorial, "_holdCommand");
		if (!dialog._pointer.activeSelf || (hold != "UserInput" && hold != "OpenArcanaSubMenu"))
		{
			return;
		}
		SeqMap map = tutorial._seqMap;
		switch (Get(tutorial, "_lastPtCmd").ToString())
		{
		case "TargetIcon":
			map.GetCurrentTargetIcon().SendMessage("OnClick");
			break;
		case "LandmarkIcon":
			map.GetLandmarkIcon(DataManager.quest.nextMainQuest.place_id).SendMessage("Tap");
			break;
		case "MainQuest":
			map.GetMainQuestItem().SendMessage("Execute");
			break;
		case "PartyMenu":
		case "ComposeMenu":
			map._mainMenu._footerMenuItems[(int)PanelMainMenu.MainMenuType.Party].SendMessage("OnTapMenu");
			break;
		}
	}

	// Runs frames until `done`, doing what the person does on each screen: taps the drama window or
	// the story on, taps through the battle and its rewards, on the map taps what the pointer shows,
	// in the party tutorial opens and closes the card list when the drama waits for it, and in the
	// compose lesson does what its drama waits for (Lesson). Each sequence loaded is added to `seen`.
	static void Play(List<string> seen, Func<bool> done)
	{
		Func<bool> watch = () =>
		{
			if (seen[seen.Count - 1] != Application.loadedLevelName)
			{
				seen.Add(Application.loadedLevelName);
			}
			return done();
		};
		for (int i = 0; i < 400 && !watch(); i++)
		{
			StartTests.RunFrames(30, watch);
			if (done())
			{
				break;
			}
			foreach (PanelTutorialDialog dialog in Object.FindObjectsOfType<PanelTutorialDialog>())
			{
				if ((bool)Get(dialog, "_waitTap"))
				{
					dialog.SendMessage("OnTap");
					dialog.SendMessage("OnTap");
				}
			}
			foreach (EventPlayer player in Object.FindObjectsOfType<EventPlayer>())
			{
				player.SendMessage("Next");
			}
			StartTests.TapScreen();
			TapPointed();
			SeqReward reward = Object.FindObjectOfType<SeqReward>();
			if (reward != null && Get(reward, "_state").ToString() == "ViewCharaInfo")
			{
				reward.SendMessage("OnClickExit");
			}
			SeqPartyTutorial party = Object.FindObjectOfType<SeqPartyTutorial>();
			if (party != null && (bool)Get(party, "_isHolding") && Get(party._seqParty, "_state").ToString() == ((string)Get(party, "_holdCommand") == "CardListIn" ? "CardList_Party" : "CardList_Other"))
			{
				party._seqParty.SendMessage("Switch");
			}
			Lesson();
		}
	}

	// In the compose lesson, when its drama waits: the base card it points at (the list goes out),
	// the materials' frame (the list comes in), a material the base takes, the decide button (the
	// list goes out), then Compose.
	static void Lesson()
	{
		SeqComposeTutorial lesson = Object.FindObjectOfType<SeqComposeTutorial>();
		if (lesson == null || !(bool)Get(lesson, "_isHolding"))
		{
			return;
		}
		SeqCompose compose = Object.FindObjectOfType<SeqCompose>();
		bool baseDecided = (bool)Get(lesson, "_isBaseDecided");
		switch ((string)Get(lesson, "_holdCommand"))
		{
		case "CardListIn":
			if (baseDecided)
			{
				compose.SendMessage("OnTapResourceFrame");
			}
			break;
		case "CardListOut":
			if (baseDecided)
			{
				compose.SendMessage("OnTapDecide");
			}
			else
			{
				compose._panelCardList.GetCardItem(0).SendMessage("OnCardTap");
			}
			break;
		case "SelectResource":
			compose._panelCardList.GetComponentsInChildren<CardListItem>().First(c => c.GetSelectState() == CardSelectState.SelectState.None).SendMessage("OnCardTap");
			break;
		case "UserInput":
			compose.SendMessage("OnClickCompose");
			break;
		}
	}

	// The text of the dialog now open, which is then answered with its OK button.
	static string AnswerDialog()
	{
		PanelCommonDialog dialog = Object.FindObjectsOfType<PanelCommonDialog>().Last();
		string text = dialog._txtMessage.text;
		dialog.OK();
		StartTests.RunFrames(30);
		return text;
	}

	// Types into the intro's name field as the keyboard does: the text there cleared, then `name`.
	static void Type(SeqIntro intro, string name)
	{
		intro._inputName.SendMessage("OnSelect", true);
		intro._inputName.SendMessage("OnInput", new string('\b', intro._inputName.text.Length) + name);
	}

	// The intro's drama tells of the name and brings its name input in with a name drawn for the
	// player; the entry refuses an empty name and takes "Taro" typed there (the server's record
	// comes back with it), then the opening drama plays in Event with the tutorial quest's drama.
	[Fact]
	public void NewUserEntersANameAndGoesOnToTheOpeningDrama()
	{
		User(TutorialManager.TutorialStep.Start);
		Assert.Equal(new[] { "Title", "Intro" }, StartTests.Boot("Intro", out server));
		StartTests.RunFrames(1200, () => StartTests.Field<SeqIntro>("_state").ToString() == "NameEntry");
		Assert.Equal(TutorialManager.TutorialStep.IntroDrama, TutorialManager.GetCurrentTutorialStep());
		lock (GameServer.Posted) { GameServer.Posted.Remove("tutorial"); }

		SeqIntro intro = Object.FindObjectOfType<SeqIntro>();
		Assert.False(intro._nullTxtInput.activeSelf);
		Object.FindObjectOfType<PanelTutorialDialog>().SendMessage("OnTap");
		Object.FindObjectOfType<PanelTutorialDialog>().SendMessage("OnTap");
		Assert.StartsWith("名前を６文字以内で入力しましょう。", AnswerDialog());
		Assert.True(intro._nullTxtInput.activeSelf);
		Assert.NotEqual("", intro._inputName.text);

		Type(intro, "");
		intro.SendMessage("DecideInput");
		Assert.StartsWith("入力された名前は、使用できません。", AnswerDialog());
		Assert.False(GameServer.Posted.ContainsKey("tutorial"));

		Type(intro, "Taro");
		intro.SendMessage("DecideInput");
		Assert.Contains("「Ｔａｒｏ」で", AnswerDialog());
		StartTests.RunFrames(2400, () => Application.loadedLevelName == "Event" && StartTests.Field<SeqEvent>("_state").ToString() == "PlayingDrama");

		Assert.True(GameServer.Posted.ContainsKey("tutorial"));
		Assert.Equal("Ｔａｒｏ", DataManager.user.player.name);
		Assert.Equal(TutorialManager.TutorialStep.OPEN_INTRODUCTION_Drama0002, TutorialManager.GetCurrentTutorialStep());
		Assert.Equal("Event", Application.loadedLevelName);
		Assert.Equal("PlayingDrama", StartTests.Field<SeqEvent>("_state").ToString());
		Assert.Equal(TutorialManager._tutorialQuestID, StartTests.Field<SeqEvent>("_questID"));
	}

	// The opening drama, then the two tutorial quests entered through tutorial/entry and fought, on to
	// the map's first step; then the map's steps as its pointer shows them: the route quest's target
	// (its battle), the next town and its main quest, the quest again through the town's events, the
	// party button into the party tutorial, the compose button into the compose lesson; the lesson,
	// the fortune teller's comment in the lottery and the tutorial's draw there, its card in Reward,
	// the map's last steps, and the map with the tutorial finished.
	[Fact]
	public void TheStepsRunFromTheOpeningDramaToTheMapWithTheTutorialFinished()
	{
		User(TutorialManager.TutorialStep.OPEN_INTRODUCTION_Drama0002);
		List<string> seen = StartTests.Boot("Event", out server);
		StartTests.RunFrames(600, () => StartTests.Field<SeqEvent>("_state").ToString() == "PlayingDrama");
		Assert.Equal(TutorialManager._tutorialQuestID, StartTests.Field<SeqEvent>("_questID"));

		Play(seen, MapDramaWaits);
		Assert.Equal(new[] { "Title", "Event", "SelectBattle", "Battle", "Reward", "SelectBattle", "Battle", "Reward", "Map" }, seen);
		Assert.True(GameServer.Posted.ContainsKey("tutorial/entry"));
		Assert.True(GameServer.Posted.ContainsKey("quest/result"));
		Assert.Equal(TutorialManager.TutorialStep.SelectRouteQuest, TutorialManager.GetCurrentTutorialStep());
		// The map opens on the tutorial quest's area and plays the first chapter of its drama.
		Assert.Equal(SeqMap.MapType.Area, SeqMap._currentMapType);
		Assert.Equal(1, SeqMap._currentAreaID);
		Assert.Equal("1", ((EventParser.QuestData)StartTests.Field<PanelTutorialDialog>("_questData"))._tag);

		// Each battle moves the step on; the drama that ends on the party button moves it to the
		// party, the party tutorial goes back to the map, whose drama moves it to compose.
		Play(seen, () => Application.loadedLevelName == "Compose" && StartTests.Field<SeqComposeTutorial>("_state").ToString() == "Tutorial_CardSelect");
		List<string> battles = Enumerable.Repeat(new[] { "SelectBattle", "Battle", "Reward", "Map" }, 9).SelectMany(s => s).ToList();
		Assert.Equal(battles.Concat(new[] { "Party", "Map", "Compose" }), seen.Skip(9));
		Assert.Equal(TutorialManager.TutorialStep.Compose, TutorialManager.GetCurrentTutorialStep());
		// The compose lesson (chapter 9) has its card list in and points at the base card.
		Assert.Equal(9, TutorialManager.GetCurrentChapterNo());
		Assert.Equal("CardListOut", StartTests.Field<SeqComposeTutorial>("_holdCommand"));
		Assert.True(Object.FindObjectOfType<SeqCompose>()._panelCardList.IsPanelIn());

		// The lesson composes and its result goes back to Compose, whose comment goes to the map;
		// the map's chapter moves the step to the fortune teller, whose comment offers the draw.
		Play(seen, () => Application.loadedLevelName == "Lottery" && StartTests.Field<SeqLottery>("_currentState").ToString() == "TutorialLot");
		Assert.Equal(new[] { "ComposeResult", "Compose", "Map", "Lottery" }, seen.Skip(48));
		Assert.Equal(TutorialManager.TutorialStep.FortuneTellerComment, TutorialManager.GetCurrentTutorialStep());

		// The draw button, then the dialog's OK: the draw's card goes to the user and shows in
		// Reward, which moves the step to the map. There each chapter moves the step on and the map
		// plays the next one.
		int cards = DataManager.user.player.card.Length;
		((GameObject)StartTests.Field<SeqLottery>("_panelTutorialGacha")).GetComponentInChildren<UIButtonMessage>().SendMessage("OnClick");
		Assert.Equal("ノーマルガチャを引きますか？", AnswerDialog());
		Play(seen, () => TutorialManager.GetCurrentTutorialStep() == TutorialManager.TutorialStep.REMAIN_LOOK_SEASONAL_BOSS && MapDramaWaits());
		Assert.Equal(new[] { "Reward", "Map" }, seen.Skip(52));
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.True(DataManager.user.player.card.Last().is_new);
		Assert.Equal(15, TutorialManager.GetCurrentChapterNo());

		// The server answers the last step sent with a finished user's tutorial value, which ends it.
		Play(seen, () => !TutorialManager.IsTutorial() && Object.FindObjectOfType<PanelCommonDialog>() != null);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.True(DataManager.user.player.tutorial > 256);
		Assert.Equal(TutorialManager.TutorialStep.Max, TutorialManager.GetCurrentTutorialStep());
		Assert.StartsWith("以上でチュートリアルは終了となります。", AnswerDialog());
	}
}
