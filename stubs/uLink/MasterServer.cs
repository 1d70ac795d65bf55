// Stand-in for uLink's MasterServer and host data: the master server is a server that is not
// rebuilt, so registration is kept here and LAN discovery finds no host.
using System;
using System.Net;

namespace uLink
{
	public static class MasterServer
	{
		public static bool dedicatedServer { get; set; }
		public static string gameName { get; set; }
		public static string gameMode { get; set; }
		public static string comment { get; set; }

		public static void UnregisterHost() { }

		public static HostData[] PollAndDiscoverLocalHosts(HostDataFilter filter, int remoteStartPort, int remoteEndPort, float discoverInterval)
		{
			return new HostData[0];
		}
	}

	public class HostDataFilter
	{
		public string gameName;
	}

	public class LocalHostData
	{
		public int connectedPlayers;
		public int playerLimit;
		public string gameMode;
	}

	public class HostData : LocalHostData
	{
		public string externalIP;
		public int externalPort;
		public DateTime timestamp = DateTime.UtcNow;

		public HostData(LocalHostData data, IPEndPoint externalEndpoint, int ping)
		{
			connectedPlayers = data.connectedPlayers;
			playerLimit = data.playerLimit;
			gameMode = data.gameMode;
			externalIP = externalEndpoint.Address.ToString();
			externalPort = externalEndpoint.Port;
		}
	}
}
