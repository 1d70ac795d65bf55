// Stand-in for uLink's transport: one TCP connection to another peer, carrying length-prefixed
// frames. A background thread reads them and queues their handling for the main thread.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace uLink
{
	internal class Connection
	{
		readonly TcpClient client;
		readonly NetworkStream stream;
		public readonly NetworkPlayer player;
		public readonly IPEndPoint remote;

		public Connection(TcpClient client, NetworkPlayer player, Action<Connection, byte[]> received, Action<Connection> lost)
		{
			this.client = client;
			this.player = player;
			client.NoDelay = true;
			stream = client.GetStream();
			IPEndPoint endPoint = (IPEndPoint)client.Client.RemoteEndPoint;
			remote = new IPEndPoint(endPoint.Address.IsIPv4MappedToIPv6 ? endPoint.Address.MapToIPv4() : endPoint.Address, endPoint.Port);
			new Thread(() => ReadFrames(received, lost)) { IsBackground = true, Name = "uLink " + remote }.Start();
		}

		void ReadFrames(Action<Connection, byte[]> received, Action<Connection> lost)
		{
			try
			{
				BinaryReader reader = new BinaryReader(stream);
				while (true)
				{
					int length = reader.ReadInt32();
					byte[] frame = reader.ReadBytes(length);
					if (frame.Length < length) break;
					Network.inbox.Enqueue(() => received(this, frame));
				}
			}
			catch (Exception) { }
			Network.inbox.Enqueue(() => lost(this));
		}

		// A failed write closes the socket; its reader then reports the connection lost.
		public void Send(byte[] frame)
		{
			byte[] data = new byte[frame.Length + 4];
			BitConverter.GetBytes(frame.Length).CopyTo(data, 0);
			frame.CopyTo(data, 4);
			try
			{
				stream.Write(data, 0, data.Length);
			}
			catch (Exception)
			{
				Close();
			}
		}

		public void Close() { client.Close(); }
	}
}
