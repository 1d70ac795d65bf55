using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

public class NetworkTests : IDisposable
{
	public NetworkTests() { EngineStandIn.Reset(); }

	public void Dispose()
	{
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

		public Peer() { Call("Build"); }

		public object Call(string method, params object[] args) { return scene.GetMethod(method).Invoke(null, args); }
	}

	// What each peer runs in its own context.
	public static class PeerScene
	{
		static ChatManager chat;
		static GameObject timerPrefab;

		public static void Build()
		{
			chat = new GameObject("Chat", typeof(uLink.NetworkView), typeof(ChatManager)).GetComponent<ChatManager>();
			timerPrefab = EngineStandIn.MakePrefab("Timer");
			timerPrefab.AddComponent<uLink.NetworkView>();
			timerPrefab.AddComponent<Timer>().startTime = 100f;
		}

		public static int Serve()
		{
			uLink.Network.InitializeServer(4, 0);
			return uLink.Network.listenPort;
		}

		public static void Join(int port) { uLink.Network.Connect(IPAddress.Loopback.ToString(), port); }
		public static void Frame() { EngineStandIn.Frame(0.02f); }
		public static bool IsConnected() { return uLink.Network.status == uLink.NetworkStatus.Connected; }
		public static void Say(string text) { chat.Send(text); }
		public static string Heard() { return string.Join(",", chat.messages.ConvertAll(m => m.sender + ":" + m.text)); }

		public static void StartTimer()
		{
			uLink.Network.Instantiate(timerPrefab, Vector3.zero, Quaternion.identity, 0).GetComponent<Timer>().RewindAndStart();
		}

		public static string Timers()
		{
			Timer timer = UnityEngine.Object.FindObjectOfType<Timer>();
			return timer ? timer.GetComponent<uLink.NetworkView>().viewID + " running " + timer.isRunning : "none";
		}
	}

	static void RunUntil(Func<bool> done, params Peer[] peers)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 10, "the peers did not get there in time");
			foreach (Peer peer in peers) peer.Call("Frame");
		}
	}

	[Fact]
	public void ServerAndClientExchangeRPCsAndInstantiatesAndALateJoinerGetsTheBufferedOnes()
	{
		Peer server = new Peer(), client = new Peer(), late = new Peer();
		int port = (int)server.Call("Serve");
		client.Call("Join", port);
		RunUntil(() => (bool)client.Call("IsConnected"), server, client);

		server.Call("StartTimer");
		client.Call("Say", "hello");
		RunUntil(() => (string)server.Call("Heard") != "", server, client);
		Assert.Equal("1:hello", server.Call("Heard"));
		Assert.Equal("1:hello", client.Call("Heard"));
		Assert.Equal(server.Call("Timers"), client.Call("Timers"));

		late.Call("Join", port);
		RunUntil(() => (string)late.Call("Timers") != "none", server, client, late);
		Assert.Equal(server.Call("Timers"), late.Call("Timers"));
	}
}
