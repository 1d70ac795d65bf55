using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

public class NetworkTests : IDisposable
{
	// The peers of the running test, each closed when it ends.
	static readonly List<Peer> peers = new List<Peer>();

	public NetworkTests() { EngineStandIn.Reset(); }

	public void Dispose()
	{
		foreach (Peer peer in peers)
			peer.Call("Quit");
		peers.Clear();
		uLink.Network.DisconnectImmediate();
		EngineStandIn.Reset();
	}

	class FinishListener : MonoBehaviour
	{
		public int finished;

		void OnTimerFinished(Timer timer) { finished++; }
	}

	// A server runs its match on its own: its RPCs to All run on itself too.
	[Fact]
	public void ServerTimerRunsThroughItsRPCsAndFinishes()
	{
		GameObject go = new GameObject("Timer", typeof(uLink.NetworkView), typeof(Timer), typeof(FinishListener));
		uLink.Network.InitializeServer(4, 0);
		Timer timer = go.GetComponent<Timer>();

		timer.startTime = 1f;
		timer.endTime = 0f;
		timer.RewindAndStart();

		Assert.True(timer.isRunning);
		Assert.InRange(timer.currentTime, 0.99f, 1f);
		for (int i = 0; i < 30 && go.GetComponent<FinishListener>().finished == 0; i++) EngineStandIn.Frame(0.1f);
		Assert.Equal(1, go.GetComponent<FinishListener>().finished);
		Assert.False(timer.isRunning);
		Assert.Equal(0f, timer.currentTime);
	}

	// Track pieces go to clients through the codecs SerializationHelper registers: every field,
	// of either kind of piece, comes back in order.
	[Fact]
	public void TrackElementDataComesBackFromABitStream()
	{
		SerializationHelper.Init();
		TrackElementData[] pieces =
		{
			new TrackElementGeneratedData(15f, -4f, 2f, 250f, TrackShapeType.MediumWall, new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 10), TrackDirection.Backward,
				new List<TrackAttachmentType> { TrackAttachmentType.Tunnel, TrackAttachmentType.ObstacleRight }),
			new TrackElementPrefabData { prefabType = TrackPrefabType.Looping, startShape = TrackShapeType.Medium, endShape = TrackShapeType.Gap, position = new Vector3(-5, 0, 40), direction = TrackDirection.Forward, hasPillar = true },
		};
		uLink.BitStream stream = new uLink.BitStream(false);
		foreach (TrackElementData piece in pieces)
			stream.Write(piece);
		foreach (TrackElementData piece in pieces)
			Assert.Equal(Jboy.Json.Serialize(piece), Jboy.Json.Serialize(stream.Read<TrackElementData>()));
	}

	// Each peer is the game in a load context of its own: its own engine and its own uLink.
	class PeerContext : AssemblyLoadContext
	{
		public PeerContext() : base(true) { }

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return name.Name == "Stubs" || name.Name == "Game" || name.Name == "Game.Tests" ? LoadFromAssemblyPath(path) : null;
		}
	}

	class Peer
	{
		readonly Type scene = new PeerContext().LoadFromAssemblyName(typeof(PeerScene).Assembly.GetName()).GetType(typeof(PeerScene).FullName);

		public Peer(params string[] args)
		{
			peers.Add(this);
			Call("Build", (object)args);
		}

		public object Call(string method, params object[] args) { return scene.GetMethod(method).Invoke(null, args); }
	}

	// What each peer runs in its own context: the scene the program builds, a server on a free port.
	public static class PeerScene
	{
		public static void Build(string[] args)
		{
			SceneTests.CommandLine(args.Length > 0 ? args : new[] { "-config", "SERVER_LISTENPORT_START 0;SERVER_LISTENPORT_END 0" });
			// An online game server, as uZone starts it with -uzoneport.
			int uzone = Array.IndexOf(args, "-uzoneport");
			if (uzone >= 0)
				typeof(uZone.Instance).GetProperty("port").GetSetMethod(true).Invoke(null, new object[] { int.Parse(args[uzone + 1]) });
			EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "network-tests");
			SceneBuilder.Build();
		}

		// Play > LAN > Host.
		public static void Host()
		{
			GUIState_MenuEnterRace state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
			state.StartCoroutine(state.StartLan_Coroutine());
		}

		public static int Port() { return uLink.Network.isServer ? uLink.Network.listenPort : 0; }
		public static void Join(int port) { Game.network.Connect(IPAddress.Loopback.ToString(), port); }
		public static void Frame() { EngineStandIn.Frame(0.1f); }
		public static string State()
		{
			FSM fsm = Game.stateManager.fsm;
			return (fsm && fsm.currentState ? fsm.currentState.GetType().Name : "") + " " + (Game.gameModeManager.currentMode ? Game.gameModeManager.currentMode.type : GameModeType.None);
		}

		public static void PickMode() { Game.gameModeManager.SetGameMode(GameModeType.Snake); }
		public static void Keys(string lines) { EngineStandIn.FeedInput(lines); }
		public static bool IsAdmin() { return Game.network.isAdmin; }
		public static void PlayCollectorWithoutIntro()
		{
			TestScene.isTest = true;
			Game.gameModeManager.SetGameMode(GameModeType.Collector);
		}

		// The own car takes the goal and carries it through the gate.
		public static void Score()
		{
			Vehicle car = Game.playerManager.ownPlayer.vehicle;
			MatchTests.DriveThrough(car, UnityEngine.Object.FindObjectOfType<CollectorGoal>().transform);
			MatchTests.PassGate(car);
		}

		public static string Message() { return Game.playerManager.ownPlayer.msg.currentMessage ? Game.playerManager.ownPlayer.msg.currentMessage.text : ""; }
		public static string Car() { return Game.playerManager.ownPlayer && Game.playerManager.ownPlayer.vehicle ? Game.playerManager.ownPlayer.vehicle.currentState.ToString() : "none"; }

		// The screen and the dialog on it, a notice by its text.
		public static string Gui()
		{
			string gui = Display.gui.fsm.currentState.GetType().Name;
			if (Display.gui.IsDialogActive)
			{
				NotificationDialog notice = Display.gui.activeDialog.GetComponent<NotificationDialog>();
				gui += " " + (notice ? notice.infoText.stringId : Display.gui.activeDialog.name);
			}
			return gui;
		}
		public static void Say(string text) { Game.chat.Send(text); }
		public static void Quit() { uLink.Network.DisconnectImmediate(); }

		// The texts of the LAN screen's server buttons.
		public static string Servers()
		{
			GUIItem[] items = Array.FindAll(Display.gui.GetComponentsInChildren<GUIItem>(true), i => i.pressedSignal.method == "OnButtonPressed_Server");
			return string.Join(";", Array.ConvertAll(items, i => i.contentText.text));
		}
		public static string Me() { return uLink.Network.player.ToString(); }
		public static string Heard() { return string.Join(",", Game.chat.messages.ConvertAll(m => m.sender + ":" + m.text)); }

		public static string Players()
		{
			return Game.playerManager.players.Count + " players, own " + (Game.playerManager.ownPlayer ? Game.playerManager.ownPlayer.networkView.viewID.ToString() : "none");
		}

		public static string Track()
		{
			return string.Join(";", global::Track.manager.trackElements.ConvertAll(e => e.networkView.viewID + " " + e.trackData.GetType().Name + " " + e.trackData.position + " " + e.trackData.endShape));
		}
	}

	// Without peers, frames of this context's game.
	static void RunUntil(Func<bool> done, params Peer[] peers)
	{
		Assert.True(RealTime.StepUntil(done, () =>
		{
			foreach (Peer peer in peers) peer.Call("Frame");
			if (peers.Length == 0) PeerScene.Frame();
		}), "the peers did not get there in time");
	}

	// A host, a client that makes it restart and pick a mode, a late joiner that gets the buffered
	// players, mode and track pieces (TrackElementData through its BitStream codec).
	[Fact]
	public void HostAndClientExchangeRPCsAndInstantiatesAndALateJoinerGetsTheBufferedOnes()
	{
		Peer host = new Peer(), client = new Peer(), late = new Peer();
		host.Call("Host");
		RunUntil(() => ((string)host.Call("State")).EndsWith("WaitingForPlayers"), host);
		int port = (int)host.Call("Port");
		client.Call("Join", port);
		RunUntil(() => (string)host.Call("State") == "GameStateServerWaitingForGameMode None" && ((string)client.Call("Players")).StartsWith("2 players, own ViewID"), host, client);

		host.Call("PickMode");
		client.Call("Say", "hello");
		RunUntil(() => (string)host.Call("Track") != "" && (string)client.Call("Track") == (string)host.Call("Track") && (string)host.Call("Heard") != "", host, client);
		Assert.Equal("1:hello", host.Call("Heard"));
		Assert.Equal("1:hello", client.Call("Heard"));
		Assert.Equal("1", client.Call("Me"));

		late.Call("Join", port);
		RunUntil(() => ((string)late.Call("Players")).StartsWith("3 players, own") && (string)late.Call("Track") == (string)host.Call("Track"), host, client, late);
	}

	static readonly string[] dedicated = { "-batchmode", "-config", "SERVER_AUTOSTART_LAN 1;SERVER_LISTENPORT_START 0;SERVER_LISTENPORT_END 0" };

	// A dedicated server: the first client comes through the lobby's matchmaking and gets the admin
	// rights; the second types the address, and its arrival restarts the match; only the admin's
	// choice of mode counts, and the admin keeps the rights when the other leaves.
	[Fact]
	public void DedicatedServersFirstClientIsAdminTheSecondRestartsTheMatchAndOnlyTheAdminPicksTheMode()
	{
		string log = SceneTests.Logged(FirstClientIsAdmin);
		Assert.Single(log.Split('\n'), line => line.Contains("Server set admin"));
	}

	void FirstClientIsAdmin()
	{
		Peer server = new Peer(dedicated);
		RunUntil(() => (string)server.Call("State") == "GameStateServerWaitingForPlayers WaitingForPlayers", server);
		int port = (int)server.Call("Port");
		Peer admin = new Peer("-config", "MASTER_STATIC_ADDRESS 127.0.0.1:" + port), other = new Peer();

		// Play > Online > Snake.
		admin.Call("Keys", "wait 0.5\nReturn\nDownArrow\nReturn\nReturn");
		RunUntil(() => (bool)admin.Call("IsAdmin") && (string)server.Call("State") == "GameStateServerPrepareForGame WaitingForPlayers", server, admin);

		// Play > LAN > Join, the address, Connect.
		other.Call("Keys", "wait 0.5\nReturn\nDownArrow\nwait 0.1\nDownArrow\nReturn\nDownArrow\nReturn\ntype 127.0.0.1:" + port + "\nReturn");
		RunUntil(() => (string)admin.Call("Gui") == "GUIState_RaceEntered GameModeDialog(Clone)" && ((string)other.Call("Players")).StartsWith("2 players, own"), server, admin, other);
		Assert.Equal("GameStateServerWaitingForGameMode None", server.Call("State"));
		Assert.False((bool)other.Call("IsAdmin"));

		other.Call("PickMode");
		for (int i = 0; i < 5; i++)
			foreach (Peer peer in new[] { server, admin, other }) peer.Call("Frame");
		Assert.Equal("GameStateServerWaitingForGameMode None", server.Call("State"));

		admin.Call("Keys", "DownArrow\nReturn");
		RunUntil(() => ((string)server.Call("State")).StartsWith("GameStateServerPrepareForGame PingPong") && ((string)other.Call("State")).EndsWith(" PingPong"), server, admin, other);

		other.Call("Quit");
		RunUntil(() => ((string)server.Call("Players")).StartsWith("1 players"), server, admin);
		for (int i = 0; i < 5; i++)
			foreach (Peer peer in new[] { server, admin }) peer.Call("Frame");
		Assert.True((bool)admin.Call("IsAdmin"));
	}

	static int FreePort()
	{
		TcpListener nobody = new TcpListener(IPAddress.Loopback, 0);
		nobody.Start();
		int port = ((IPEndPoint)nobody.LocalEndpoint).Port;
		nobody.Stop();
		return port;
	}

	// Play > Online > Snake, whose server does not answer, Cancel; then LAN > Join by address to
	// an online game server (a uZone instance): the mode of the earlier online join is not asked for.
	[Fact]
	public void DirectJoinAfterAnOnlineJoinAsksTheServerForNoMode()
	{
		string log = SceneTests.Logged(() =>
		{
			int port = FreePort();
			Peer instance = new Peer("-batchmode", "-uzoneport", port.ToString(), "-config", "INSTANCE_TIMEOUT 600");
			RunUntil(() => (string)instance.Call("State") == "GameStateServerWaitingForPlayers WaitingForPlayers", instance);
			Peer client = new Peer("-config", "MASTER_STATIC_ADDRESS 127.0.0.1:" + FreePort());
			client.Call("Keys", "wait 0.5\nReturn\nDownArrow\nReturn\nReturn");
			client.Call("Frame");
			RunUntil(() => ((string)client.Call("Gui")).StartsWith("GUIState_MenuEnterRace TwoOptionsDialog"), instance, client);
			client.Call("Keys", "DownArrow\nReturn");
			RunUntil(() => (string)client.Call("Gui") == "GUIState_MenuPlay", instance, client);
			client.Call("Keys", "DownArrow\nReturn\nDownArrow\nReturn\ntype 127.0.0.1:" + port + "\nReturn");
			RunUntil(() => (string)client.Call("Car") == "Car", instance, client);
			for (int i = 0; i < 10; i++)
				foreach (Peer peer in new[] { instance, client }) peer.Call("Frame");
		});
		Assert.DoesNotContain("Set initial game mode", log);
	}

	// Who comes to a dedicated server's warm-up after the others have left drives at once.
	[Fact]
	public void PlayerWhoComesToTheWarmUpAloneGetsACar()
	{
		Peer server = new Peer(dedicated), client = new Peer();
		RunUntil(() => (string)server.Call("State") == "GameStateServerWaitingForPlayers WaitingForPlayers", server);
		int port = (int)server.Call("Port");
		// Play > LAN > Join, the address; leave; LAN > Join again.
		client.Call("Keys", "wait 0.5\nReturn\nDownArrow\nwait 0.1\nDownArrow\nReturn\nDownArrow\nReturn\ntype 127.0.0.1:" + port + "\nReturn");
		RunUntil(() => (string)client.Call("Car") == "Car", server, client);
		client.Call("Keys", "P\nReturn\nReturn");
		RunUntil(() => (string)client.Call("Gui") == "GUIState_MenuPlay" && (string)server.Call("Players") == "0 players, own none", server, client);

		client.Call("Keys", "Return\nReturn\ntype 127.0.0.1:" + port + "\nReturn");
		RunUntil(() => (string)client.Call("Car") == "Car", server, client);
	}

	// Play > LAN lists the server found in the port range with its mode and players; picking it
	// joins it; when it quits it leaves the list.
	[Fact]
	public void LanScreenListsTheServerFoundJoinsItWhenPickedAndDropsItWhenItQuits()
	{
		Peer server = new Peer(dedicated);
		RunUntil(() => (string)server.Call("State") == "GameStateServerWaitingForPlayers WaitingForPlayers", server);
		int port = (int)server.Call("Port");
		Peer client = new Peer("-config", "SERVER_LISTENPORT_START " + port + ";SERVER_LISTENPORT_END " + port);
		string listed = "127.0.0.1:" + port + "  WaitingForPlayers  0/4";

		// Play > LAN, then the first server below Host and Join.
		client.Call("Keys", "wait 0.5\nReturn\nDownArrow\nwait 0.1\nDownArrow\nReturn");
		RunUntil(() => (string)client.Call("Servers") == listed, server, client);
		client.Call("Keys", "DownArrow\nwait 0.1\nDownArrow\nReturn");
		RunUntil(() => (string)client.Call("Car") == "Car" && (string)client.Call("Servers") == "", server, client);

		// Leave the race, back to Play > LAN; the server quits.
		client.Call("Keys", "P\nReturn\nReturn\nwait 0.5\nReturn");
		RunUntil(() => (string)client.Call("Gui") == "GUIState_MenuPlayLan" && ((string)client.Call("Servers")).StartsWith("127.0.0.1:" + port + " "), server, client);
		server.Call("Quit");
		RunUntil(() => (string)client.Call("Servers") == "", server, client);
		client.Call("Keys", "Escape");
		RunUntil(() => (string)client.Call("Gui") == "GUIState_MenuPlay", client);
	}

	// A LAN host's player who scores in Collector is told so, as is the client.
	[Fact]
	public void CollectorPointOfTheHostsPlayerIsAnnouncedOnBothPeers()
	{
		Peer host = new Peer(), client = new Peer();
		host.Call("Host");
		RunUntil(() => ((string)host.Call("State")).EndsWith("WaitingForPlayers"), host);
		client.Call("Join", (int)host.Call("Port"));
		RunUntil(() => (string)host.Call("State") == "GameStateServerWaitingForGameMode None", host, client);
		host.Call("PlayCollectorWithoutIntro");
		// The client's player is told of the point only once it is there.
		RunUntil(() => (string)host.Call("State") == "GameStateServerRace Collector" && (string)client.Call("Car") != "none", host, client);

		host.Call("Score");
		RunUntil(() => (string)client.Call("Message") == "Player 1 scored!", host, client);
		Assert.Equal("You scored!", host.Call("Message"));
	}

	// Leaving through the pause menu: a client goes back to the play menu; when the host leaves, its
	// client goes there too, with a notice.
	[Fact]
	public void ClientLeavesThroughThePauseMenuAndAHostThatLeavesSendsItsClientBackWithANotice()
	{
		Peer host = new Peer(), client = new Peer();
		host.Call("Host");
		RunUntil(() => ((string)host.Call("State")).EndsWith("WaitingForPlayers"), host);
		int port = (int)host.Call("Port");
		for (int round = 0; round < 2; round++)
		{
			client.Call("Join", port);
			RunUntil(() => (string)host.Call("Gui") == "GUIState_RaceEntered GameModeDialog(Clone)", host, client);
			host.Call("Keys", "Return");
			RunUntil(() => (string)client.Call("Gui") == "GUIState_Race", host, client);
			if (round == 0)
			{
				client.Call("Keys", "P\nReturn\nReturn");
				RunUntil(() => (string)client.Call("Gui") == "GUIState_MenuPlay" && ((string)host.Call("Players")).StartsWith("1 players"), host, client);
			}
		}
		host.Call("Keys", "P\nReturn\nReturn");
		RunUntil(() => (string)host.Call("Gui") == "GUIState_MenuPlay" && (string)client.Call("Gui") == "GUIState_MenuPlay gui/disconnected", host, client);
	}

	[Fact]
	public void AddressIsFourNumbersUpTo255WithAnOptionalPortUpTo65535()
	{
		Assert.True(NetworkUtils.IsValidAddress("127.0.0.1"));
		Assert.True(NetworkUtils.IsValidAddress("192.168.1.255:65535"));
		foreach (string address in new[] { "127.0.0", "127.0.0.1.1", "256.0.0.1", "127..0.1", "1270.0.0.1", "127.0.0.1:", "127.0.0.1:0", "127.0.0.1:65536", "127.0.0.1:1:2" })
			Assert.False(NetworkUtils.IsValidAddress(address), address);
	}

	// Play > LAN > Join: an address that is not whole stays in the dialog; a server that does not
	// answer gives the choice to retry or to cancel.
	[Fact]
	public void JoinDialogKeepsAnAddressThatIsNotWholeAndAFailedConnectionIsRetriedOrCancelled()
	{
		TcpListener nobody = new TcpListener(IPAddress.Loopback, 0);
		nobody.Start();
		int port = ((IPEndPoint)nobody.LocalEndpoint).Port;
		nobody.Stop();
		StringWriter log = new StringWriter();
		TextWriter stdout = System.Console.Out;
		SceneTests.CommandLine();
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "network-tests");
		SceneBuilder.Build();
		System.Console.SetOut(log);
		try
		{
			for (int i = 0; i < 20 && !(Display.gui.fsm.currentState is GUIState_MenuMain); i++)
				SceneTests.Frames(1);
			EngineStandIn.FeedInput("Return\nDownArrow\nwait 0.1\nDownArrow\nReturn\nDownArrow\nReturn\ntype 127.0.0\nReturn");
			SceneTests.Frames(20);
			JoinIpDialog dialog = Display.gui.activeDialog.GetComponent<JoinIpDialog>();
			Assert.Equal("dialog/joinip/invalid_address", dialog.feedbackField.stringId);

			EngineStandIn.FeedInput("type .1:" + port + "\nReturn");
			for (int attempt = 1; attempt <= 2; attempt++)
			{
				RunUntil(() => Display.gui.activeDialog && Display.gui.activeDialog.GetComponent<TwoOptionsDialog>());
				Assert.Equal("menuenterrace/connect/failed_dialog/text", Display.gui.activeDialog.GetComponent<TwoOptionsDialog>().infoText.stringId);
				Assert.Equal(attempt, log.ToString().Split("Trying to connect to 127.0.0.1:" + port).Length - 1);
				// Retry, then Cancel.
				EngineStandIn.FeedInput(attempt == 1 ? "Return" : "DownArrow\nReturn");
				SceneTests.Frames(3);
			}
			Assert.IsType<GUIState_MenuPlay>(Display.gui.fsm.currentState);
			Assert.False(Display.gui.IsDialogActive);
		}
		finally
		{
			System.Console.SetOut(stdout);
		}
	}
}
