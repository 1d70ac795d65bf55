using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The lobby connection and the instance that uZone starts, through the scene the program builds.
public class LobbyTests : IDisposable
{
	public LobbyTests()
	{
		EngineStandIn.Reset();
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "scene-tests");
		LobbyNotYetConnected();
	}

	public void Dispose()
	{
		uLink.Network.DisconnectImmediate();
		EngineStandIn.Reset();
		SceneTests.CommandLine();
		StartedByuZone(0);
		LobbyNotYetConnected();
	}

	/// <summary>
	/// As in a new process: the lobby stand-in keeps its connection in statics.
	/// </summary>
	static void LobbyNotYetConnected()
	{
		typeof(uLobby.Lobby).GetProperty("connectionStatus").GetSetMethod(true).Invoke(null, new object[] { uLobby.LobbyConnectionStatus.Disconnected });
	}

	/// <summary>
	/// As if the process had been started with -uzoneport port (0: without).
	/// </summary>
	static void StartedByuZone(int port)
	{
		typeof(uZone.Instance).GetProperty("port").GetSetMethod(true).Invoke(null, new object[] { port });
	}

	[Fact]
	public void InstanceStartedByuZoneHostsOnItsPortAsLobbyServerAndQuitsWhenNobodyComes()
	{
		StartedByuZone(7141);
		SceneTests.CommandLine("-batchmode", "-config", "INSTANCE_TIMEOUT 2");
		SceneBuilder.Build();
		SceneTests.Frames(8);

		Assert.True(uLink.Network.isServer);
		Assert.Equal(7141, uLink.Network.listenPort);
		Assert.Equal(uLobby.LobbyPeerType.InstanceServer, uLobby.Lobby.peerType);
		Assert.IsType<GameStateServerWaitingForPlayers>(Game.stateManager.fsm.currentState);

		int frames = 0;
		while (EngineStandIn.Frame(0.1f) && frames < 50)
			frames++;
		Assert.InRange(frames, 10, 30);
		Assert.False(uLink.Network.isServer);
	}

	[Fact]
	public void ClientTakesTheAnsweringMasterServerOfTheDynamicListAndJoinsTheLobby()
	{
		using (HttpListener http = new HttpListener())
		{
			http.Prefixes.Add("http://127.0.0.1:7193/");
			http.Start();
			http.GetContextAsync().ContinueWith(request =>
			{
				byte[] list = Encoding.ASCII.GetBytes("localhost:abc\n127.0.0.1:7100\n");
				request.Result.Response.OutputStream.Write(list, 0, list.Length);
				request.Result.Response.Close();
			});
			SceneTests.CommandLine("-config", "MASTER_IS_DYNAMIC true;MASTER_DYNAMIC_LIST_URL \"http://127.0.0.1:7193/masterservers_{VERSION}.txt?{CACHE_ID}\"");
			SceneBuilder.Build();
			// Game time keeps pace with real time: the list's download and the pings have real-time answers.
			RealTime.StepUntil(() => LobbyClient.isConnected, () =>
			{
				Thread.Sleep(10);
				EngineStandIn.Frame(0.01f);
			});
		}

		Assert.Equal("127.0.0.1:7100", LobbyClient.address);
		Assert.Equal(uLobby.LobbyPeerType.Client, uLobby.Lobby.peerType);
	}
}
