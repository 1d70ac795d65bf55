// Stand-in for uLink's MasterServer and host data: the master server is a server that is not
// rebuilt, so registration is kept here. LAN discovery is real: a server answers discovery
// requests (UDP datagrams to its own listen port) with its host data, and
// PollAndDiscoverLocalHosts sends them to the broadcast address and to this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace uLink
{
	public static class MasterServer
	{
		static readonly byte[] request = Encoding.ASCII.GetBytes("uLink discover");
		static readonly Dictionary<string, HostData> discovered = new Dictionary<string, HostData>();
		static DateTime lastRequest = DateTime.MinValue;
		static UdpClient answering;

		public static bool dedicatedServer { get; set; }
		public static string gameName { get; set; }
		public static string gameMode { get; set; }
		public static string comment { get; set; }

		public static void UnregisterHost() { }

		// Every discoverInterval seconds a request goes to each port of the range from a new socket,
		// which takes the answers until none came for discoverInterval. Returns the hosts that have
		// answered so far, each with the time of its last answer.
		public static HostData[] PollAndDiscoverLocalHosts(HostDataFilter filter, int remoteStartPort, int remoteEndPort, float discoverInterval)
		{
			if ((DateTime.UtcNow - lastRequest).TotalSeconds >= discoverInterval)
			{
				lastRequest = DateTime.UtcNow;
				UdpClient socket = new UdpClient();
				socket.EnableBroadcast = true;
				socket.Client.ReceiveTimeout = (int)(discoverInterval * 1000);
				for (int port = remoteStartPort; port <= remoteEndPort; port++)
					foreach (IPAddress address in new[] { IPAddress.Broadcast, IPAddress.Loopback })
						try
						{
							socket.Send(request, request.Length, new IPEndPoint(address, port));
						}
						catch (SocketException) { }
				new Thread(() => ReceiveAnswers(socket)) { IsBackground = true, Name = "uLink discovery" }.Start();
			}
			List<HostData> hosts = new List<HostData>();
			foreach (HostData host in discovered.Values)
				if (host.gameName == filter.gameName) hosts.Add(host);
			return hosts.ToArray();
		}

		// A host on this machine answers both requests; its answer to the broadcast comes from this
		// machine's network address and is dropped, so it is listed once, at the loopback address.
		static void ReceiveAnswers(UdpClient socket)
		{
			List<IPAddress> own = new List<IPAddress>();
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
				foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
					if (!IPAddress.IsLoopback(address.Address)) own.Add(address.Address);
			try
			{
				while (true)
				{
					IPEndPoint from = null;
					byte[] answer = socket.Receive(ref from);
					if (own.Contains(from.Address)) continue;
					BinaryReader reader = new BinaryReader(new MemoryStream(answer));
					LocalHostData data = new LocalHostData { gameName = reader.ReadString(), gameMode = reader.ReadString(), comment = reader.ReadString(), dedicatedServer = reader.ReadBoolean(), connectedPlayers = reader.ReadInt32(), playerLimit = reader.ReadInt32() };
					HostData host = new HostData(data, from, 0);
					Network.inbox.Enqueue(() => discovered[from.ToString()] = host);
				}
			}
			catch (Exception) { }
			socket.Close();
		}

		// A server answers discovery requests on its listen port while it listens; the answer is
		// written on the main thread from what the server has set.
		internal static void Answer(int port)
		{
			UdpClient socket;
			try
			{
				socket = answering = new UdpClient(new IPEndPoint(IPAddress.Any, port));
			}
			catch (SocketException e)
			{
				Debug.LogWarning("uLink: LAN discovery does not reach this server, UDP port " + port + ": " + e.Message);
				return;
			}
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						IPEndPoint from = null;
						byte[] received = socket.Receive(ref from);
						if (received.AsSpan().SequenceEqual(request)) Network.inbox.Enqueue(() => { if (socket == answering) SendAnswer(socket, from); });
					}
				}
				catch (Exception) { }
			}) { IsBackground = true, Name = "uLink discovery answers" }.Start();
		}

		static void SendAnswer(UdpClient socket, IPEndPoint to)
		{
			MemoryStream answer = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(answer);
			writer.Write(gameName ?? "");
			writer.Write(gameMode ?? "");
			writer.Write(comment ?? "");
			writer.Write(dedicatedServer);
			writer.Write(Network.connections.Length);
			writer.Write(Network.maxConnections);
			try
			{
				socket.Send(answer.ToArray(), (int)answer.Length, to);
			}
			catch (SocketException) { }
		}

		internal static void StopAnswering()
		{
			if (answering != null) answering.Close();
			answering = null;
		}
	}

	public class HostDataFilter
	{
		public string gameName;
	}

	public class LocalHostData
	{
		public string gameName;
		public string gameMode;
		public string comment;
		public bool dedicatedServer;
		public int connectedPlayers;
		public int playerLimit;
	}

	public class HostData : LocalHostData
	{
		public string externalIP;
		public int externalPort;
		public DateTime timestamp = DateTime.UtcNow;

		public HostData(LocalHostData data, IPEndPoint externalEndpoint, int ping)
		{
			gameName = data.gameName;
			gameMode = data.gameMode;
			comment = data.comment;
			dedicatedServer = data.dedicatedServer;
			connectedPlayers = data.connectedPlayers;
			playerLimit = data.playerLimit;
			externalIP = externalEndpoint.Address.ToString();
			externalPort = externalEndpoint.Port;
		}
	}
}
