using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

// The start: the player boots the game's own AppInit and runs frames against the server stand-in.
public class StartTests : IDisposable
{
	// Boots a fresh game (its own data folder, the server stand-in on a port of its own) and runs
	// the player until the sequence `stopAt` is loaded; the sequences seen are returned.
	public static List<string> Boot(string stopAt, out HttpListener server)
	{
		EngineLoop.Reset();
		ResetStatics();
		string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
		System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
		server = GameServer.Start(port);
		List<string> seen = new List<string>();
		Assert.True(Player.Run(3000, stopAt, seen.Add), "the player did not reach " + stopAt);
		return seen;
	}

	// The game's static fields as a new process has them, taken before the first test: each boot
	// starts from them, as the player's launch does (what an earlier test's game left there goes).
	static readonly Dictionary<System.Reflection.FieldInfo, object> launchStatics = new Dictionary<System.Reflection.FieldInfo, object>();

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void TakeLaunchStatics()
	{
		const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
		foreach (Type type in typeof(IntegerComparer).Assembly.GetTypes())
		{
			foreach (System.Reflection.FieldInfo field in type.ContainsGenericParameters ? new System.Reflection.FieldInfo[0] : type.GetFields(flags))
			{
				if (!field.IsInitOnly && !field.IsLiteral)
				{
					launchStatics[field] = field.GetValue(null);
				}
			}
		}
	}

	static void ResetStatics()
	{
		foreach (KeyValuePair<System.Reflection.FieldInfo, object> field in launchStatics)
		{
			field.Key.SetValue(null, field.Value);
		}
	}

	// Runs frames in real time (WWW is real HTTP) until `done` holds or the frames run out.
	public static void RunFrames(int frames, Func<bool> done = null)
	{
		for (int i = 0; i < frames && (done == null || !done()); i++)
		{
			System.Threading.Thread.Sleep(5);
			EngineLoop.Step(1f / 60f);
		}
	}

	// A private field of the first object of type T.
	public static object Field<T>(string field) where T : Component
	{
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
		return typeof(T).GetField(field, flags).GetValue(UnityEngine.Object.FindObjectOfType<T>());
	}

	const System.Reflection.BindingFlags Members = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

	// The game's internal members (a property, else a field), which the tests reach as the game's
	// own code does.
	public static object Get(object obj, string name)
	{
		System.Reflection.PropertyInfo property = obj.GetType().GetProperty(name, Members);
		return property != null ? property.GetValue(obj) : obj.GetType().GetField(name, Members).GetValue(obj);
	}

	public static void Set(object obj, string name, object value)
	{
		System.Reflection.PropertyInfo property = obj.GetType().GetProperty(name, Members);
		if (property != null) property.SetValue(obj, value); else obj.GetType().GetField(name, Members).SetValue(obj, value);
	}

	public static object Call(object obj, string name, params object[] args)
	{
		return obj.GetType().GetMethod(name, Members).Invoke(obj, args);
	}

	// The first object of type T (that `match` holds for).
	public static T Find<T>(Func<T, bool> match = null) where T : UnityEngine.Object
	{
		return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), o => match == null || match(o));
	}

	// Whether the server stand-in was sent `path`, read under its lock.
	public static bool Posted(string path)
	{
		lock (GameServer.Posted)
		{
			return GameServer.Posted.ContainsKey(path);
		}
	}

	// A new folder under the system temp holding a copy of the server data in `data`.
	public static string CopyServerData(string data)
	{
		string folder = Path.Combine(Path.GetTempPath(), "server-data-" + Guid.NewGuid().ToString("N"));
		foreach (string file in Directory.GetFiles(data, "*.json", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(folder, Path.GetRelativePath(data, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		return folder;
	}

	// Runs `test` with the server stand-in on a copy of its data whose reply to `path` is what
	// `reply` makes of the data's reply; the data it served before is served again afterwards.
	public static void ServerAnswers(string path, Func<string, string> reply, Action test)
	{
		string data = GameServer.DataFolder;
		string folder = CopyServerData(data);
		string answer = Path.Combine(folder, path + ".json");
		File.WriteAllText(answer, reply(File.Exists(answer) ? File.ReadAllText(answer) : null));
		GameServer.DataFolder = folder;
		try
		{
			test();
		}
		finally
		{
			GameServer.DataFolder = data;
		}
	}

	// A tap on the screen, as FingerGestures reports it to the panels that wait for one.
	public static void TapScreen()
	{
		Delegate tap = (Delegate)typeof(FingerGestures).GetField("OnFingerTap", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		tap?.DynamicInvoke(0, Vector2.zero);
	}

	// Taps the screen until the sequence `name` is loaded.
	public static void TapUntil(string name)
	{
		RunFrames(3000, () =>
		{
			TapScreen();
			return Application.loadedLevelName == name;
		});
		Assert.Equal(name, Application.loadedLevelName);
	}

	// Boots to the Map and runs frames until its fade is over and it takes taps; from here on any
	// exception the game logs is kept in AppInit.logMsg.
	public static void BootToMap(out HttpListener server)
	{
		Boot("Map", out server);
		RunFrames(1200, () => SequenceManager.IsFinishTransition(TransitionType.FadeWait));
		AppInit.logMsg = string.Empty;
	}

	public static void NoException()
	{
		Assert.True(AppInit.logMsg.Length == 0, AppInit.logMsg + Environment.NewLine + AppInit.stackMsg);
	}

	// Runs frames until the sequence `name` is loaded and its transition is over.
	public static void WaitFor(string name)
	{
		RunFrames(1200, () => Application.loadedLevelName == name && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max);
		Assert.Equal(name, Application.loadedLevelName);
	}

	// Pulls the map's footer menu in and taps its button `type`, then waits for the sequence `name`.
	public static void Footer(PanelMainMenu.MainMenuType type, string name)
	{
		PanelMainMenu menu = UnityEngine.Object.FindObjectOfType<PanelMainMenu>();
		menu.SendMessage("OnTapPullTab");
		RunFrames(30);
		menu._footerMenuItems[(int)type].SendMessage("OnTapMenu");
		WaitFor(name);
	}

	// Boots to the map (what an earlier test posted forgotten), closes the news and opens the
	// first area.
	public static void OpenArea(out HttpListener server)
	{
		Boot("Map", out server);
		lock (GameServer.Posted)
		{
			GameServer.Posted.Clear();
		}
		RunFrames(300, () => Find<PanelWebDialog>() != null);
		Find<PanelWebDialog>().SendMessage("OnClose", null);
		RunFrames(300, () => GameObject.Find("Panel_Web") == null);
		Find<PanelHome>().SelectArea(1);
		RunFrames(600, () => Find<LandmarkIcon>() != null);
	}

	// Runs frames until the town's panel is up and takes taps.
	public static void WaitForTown()
	{
		RunFrames(600, () => Find<PanelTown>() != null && Get(Find<PanelTown>(), "_state").ToString() == "Update");
	}

	// Opens the area `areaId` from the map's home, as its button does, and taps its town `townId`.
	public static void OpenTown(int areaId, int townId)
	{
		Find<PanelHome>().SelectArea(areaId);
		RunFrames(600, () => Find<PanelAreaMap>() != null && Find<PanelAreaMap>().GetLandmarkIcon(townId) != null);
		PanelAreaMap area = Find<PanelAreaMap>();
		area.SendMessage("SelectTown", area.GetLandmarkIcon(townId));
	}

	// Closes what the login's notice chain puts up, as a person taps them away (the news page's
	// close, the dialogs' OK, the info panels' buttons), until the chain is done or `until` holds.
	public static void TapThroughNotices(Func<bool> until)
	{
		for (int i = 0; i < 30 && !until() && Field<SeqMap>("_notifyMode").ToString() != "None"; i++)
		{
			PanelWebDialog web = UnityEngine.Object.FindObjectOfType<PanelWebDialog>();
			if (web != null && web.gameObject.activeInHierarchy)
			{
				web.SendMessage("OnClose", web._closeButton.gameObject);
			}
			PanelCommonDialog dialog = (PanelCommonDialog)Field<SeqMap>("_commonDialog");
			if (dialog != null)
			{
				dialog.OK();
			}
			foreach (PanelUzuOpenInfo uzu in UnityEngine.Object.FindObjectsOfType<PanelUzuOpenInfo>())
			{
				uzu.SendMessage("OnTapOK");
			}
			foreach (PanelTeacherOpenInfo teacher in UnityEngine.Object.FindObjectsOfType<PanelTeacherOpenInfo>())
			{
				teacher.SendMessage("OnTapCancel");
			}
			// The student's guide leads on to the teacher list, closed without a choice.
			foreach (PanelStudentOpenInfo student in UnityEngine.Object.FindObjectsOfType<PanelStudentOpenInfo>())
			{
				student.SendMessage("OnTapOK");
			}
			foreach (PanelSelectTeacher list in UnityEngine.Object.FindObjectsOfType<PanelSelectTeacher>())
			{
				if (((System.Collections.IList)Get(list, "_itemList")).Count == 3) list.SendMessage("OnTapOK");
			}
			RunFrames(60, until);
		}
	}

	// Taps the first helper, then decides on the party: the map enters the battle.
	public static void EnterBattle()
	{
		RunFrames(600, () => Find<HelperInfoItem>() != null);
		Find<HelperInfoItem>().SendMessage("OnClickItem");
		RunFrames(600, () => Get(Find<PanelHelperSelect>(), "_state").ToString() == "CheckParty");
		Find<PanelHelperSelect>().SendMessage("OnClickPartyDecide", 0);
		RunFrames(1200, () => BattleManager.Get() != null && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle);
		Assert.Equal(BattleManager.eBattleSeq.Battle, BattleManager.Get().GetBattleSequence());
	}

	// Presses OK on the open dialog that says `text`.
	public static void Confirm(string text)
	{
		RunFrames(300, () => UnityEngine.Object.FindObjectsOfType<PanelCommonDialog>().Any(d => !d.IsDialogClosed() && d._txtMessage.text.Contains(text)));
		UnityEngine.Object.FindObjectsOfType<PanelCommonDialog>().Last(d => !d.IsDialogClosed() && d._txtMessage.text.Contains(text)).OK();
		RunFrames(30);
	}

	// The area map's conquest button opens its stage select; the stage is decided and its dialog
	// OKed: the conquest's base list comes up.
	public static void EnterConquestStage()
	{
		RunFrames(600, () => Find<ConquestIcon>() != null);
		Find<ConquestIcon>().SendMessage("Select");
		RunFrames(600, () => Find<PanelConquestStageSelect>() != null && !(bool)Get(Find<PanelConquestStageSelect>(), "_isPlayingTween"));
		Find<PanelConquestStageSelect>().SendMessage("OnTapDecide");
		RunFrames(300, () => Get(Find<PanelTown>(), "_commonDialog") != null);
		((PanelCommonDialog)Get(Find<PanelTown>(), "_commonDialog")).OK();
		RunFrames(600, () => Find<ConquestListItem>(c => !c.isHome()) != null);
	}

	// A battle character's HP.
	public static int Hp(CharaBehavior chara)
	{
		return (int)Get(Get(chara, "_param"), "hp");
	}

	HttpListener server;

	public void Dispose()
	{
		EngineLoop.Reset();
		server?.Close();
	}

	[Fact]
	public void TitleLogsInToTheServerAndOpensTheMap()
	{
		List<string> seen = Boot("Map", out server);
		Assert.Equal(new[] { "Title", "Map" }, seen);
		Assert.Equal(1, DataManager.session.uid);
		Assert.Equal("00112233445566778899aabbccddeeff", DataManager.session.getSID());
		Assert.True(GameServer.Posted.ContainsKey("user/all_data"));
	}
}
