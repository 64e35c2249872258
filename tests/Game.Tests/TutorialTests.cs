using System;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The new player's path: the tutorial from the title through its steps, for a user of tutorial
// step 0 served from a copy of the server's data.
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

	// Points the server at a copy of its data where the user is at tutorial step 0.
	void NewUser()
	{
		string folder = Path.Combine(Path.GetTempPath(), "tutorial-test-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(dataFolder, "*.json", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(folder, Path.GetRelativePath(dataFolder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string user = Path.Combine(folder, "user/all_data.json");
		File.WriteAllText(user, File.ReadAllText(user).Replace("\"tutorial\": 999", "\"tutorial\": 0"));
		GameServer.DataFolder = folder;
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

	[Fact]
	public void NewUserEntersANameAndGoesOnToTheOpeningDrama()
	{
		NewUser();
		Assert.Equal(new[] { "Title", "Intro" }, StartTests.Boot("Intro", out server));
		StartTests.RunFrames(1200, () => StartTests.Field<SeqIntro>("_state").ToString() == "NameEntry");
		Assert.Equal(TutorialManager.TutorialStep.IntroDrama, TutorialManager.GetCurrentTutorialStep());
		lock (GameServer.Posted) { GameServer.Posted.Remove("tutorial"); }

		SeqIntro intro = Object.FindObjectOfType<SeqIntro>();
		intro._inputName.text = "";
		intro.SendMessage("DecideInput");
		Assert.StartsWith("入力された名前は、使用できません。", AnswerDialog());
		Assert.False(GameServer.Posted.ContainsKey("tutorial"));

		intro._inputName.text = "Taro";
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
}
