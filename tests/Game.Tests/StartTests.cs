using System;
using System.Collections.Generic;
using System.IO;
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
