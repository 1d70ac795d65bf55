/*
 * Drives the program's scene from its start through both ways it can be launched: as a client with
 * no arguments and as a batch-mode server from a command line. Each test installs a command line
 * first, then builds the scene and steps engine frames. The constructor and Dispose reset the
 * engine and the static startup state, so no test inherits arguments, parsed config or a network
 * connection from another. Logged captures console output so a test can assert that no exception
 * text was printed while the steps ran.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The two starts, through the scene the program builds.
public class SceneTests : IDisposable
{
	/// <summary>
	/// NonPublic static fields of StartupOptions, GameConfig and the server state are written
	/// through these flags, since the tests set them from outside.
	/// </summary>
	static readonly BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;

	public SceneTests()
	{
		EngineStandIn.Reset();
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "scene-tests");
	}

	public void Dispose()
	{
		// Disconnects before the reset so the next test's server can open its port again.
		uLink.Network.DisconnectImmediate();
		EngineStandIn.Reset();
		// Called with no arguments, so the next test starts from an empty command line.
		CommandLine();
	}

	/// <summary>
	/// As if the program had been started with these arguments.
	/// </summary>
	internal static void CommandLine(params string[] args)
	{
		// The program reads its arguments from these static fields and caches the parse. All five
		// values go back to unparsed, so the next read parses args afresh.
		typeof(StartupOptions).GetField("fakeArgs", statics).SetValue(null, args);
		typeof(StartupOptions).GetField("_batchmode", statics).SetValue(null, false);
		typeof(StartupOptions).GetField("_config", statics).SetValue(null, null);
		typeof(StartupOptions).GetField("argsParsed", statics).SetValue(null, false);
		typeof(GameConfig).GetField("_data", statics).SetValue(null, null);
		// The flag is set once per process by the server state, so it has to be cleared here or a
		// second server test would skip that step.
		GameStateServerWaitingForGameMode.waitingForPlayersStateWasSet = false;
	}

	internal static void Frames(int count)
	{
		// Each step is one frame of 0.1 seconds, so Frames(10) advances ten frames covering one
		// second of game time.
		for (int i = 0; i < count; i++)
			EngineStandIn.Frame(0.1f);
	}

	/// <summary>
	/// Runs the steps and gives back what the engine logged meanwhile.
	/// </summary>
	internal static string Logged(Action run)
	{
		StringWriter log = new StringWriter();
		TextWriter stdout = System.Console.Out;
		// Console.Out is swapped only for the duration of run, and finally puts it back even when
		// run throws.
		System.Console.SetOut(log);
		try { run(); }
		finally { System.Console.SetOut(stdout); }
		return log.ToString();
	}

	[Fact]
	public void ClientBootsToTheMainMenuAndReturnOnPlayEntersThePlayScreen()
	{
		SceneBuilder.Build();
		Frames(3);
		Assert.IsType<GUIState_MenuMain>(Display.gui.fsm.currentState);
		Assert.IsType<GameStateMenu>(Game.stateManager.fsm.currentState);
		Assert.False(Steamworks.Initialized);

		// Three frames are enough for the menus to settle before the key press, and two more let
		// the play screen take over.
		EngineStandIn.FeedInput("Return");
		Frames(2);
		Assert.IsType<GUIState_MenuPlay>(Display.gui.fsm.currentState);
	}

	[Fact]
	public void DedicatedServerHostsAndWaitsForPlayers()
	{
		// Batch mode with the autostart setting makes the scene host a LAN server without any menu
		// input.
		CommandLine("-batchmode", "-config", "SERVER_AUTOSTART_LAN 1");
		string log = Logged(() =>
		{
			SceneBuilder.Build();
			Frames(10);
		});

		Assert.DoesNotContain("Exception", log);
		Assert.True(uLink.Network.isServer);
		// The server must be listening on a port from 7100 to 7104 inclusive.
		Assert.InRange(uLink.Network.listenPort, 7100, 7104);
		Assert.IsType<GameStateServerWaitingForPlayers>(Game.stateManager.fsm.currentState);
		Assert.Equal(GameModeType.WaitingForPlayers, Game.gameModeManager.currentMode.type);
		Assert.Empty(Game.playerManager.players);
	}
}
