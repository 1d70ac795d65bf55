// Stand-in for uZone (instance manager). A process is an instance only when started with
// "-uzoneport <port>"; the instance manager is not rebuilt and accepts every instance.
using System;

namespace uZone
{
	public struct InstanceID
	{
		readonly int id;

		internal InstanceID(int id) { this.id = id; }

		public override string ToString() { return id.ToString(); }
	}

	public enum ConnectionError { ConnectionFailed }

	public static class Instance
	{
		public class GlobalEvents
		{
			public Action<InstanceID> onInitialized;
			public Action<ConnectionError> onFailedToInitialize;
			public Action onNodeLost;
			public Action onStoppingSignal;
		}

		public static int port { get; private set; }
		public static bool wasStartedByuZone { get { return port > 0; } }

		static Instance()
		{
			string[] args = Environment.GetCommandLineArgs();
			int i = Array.IndexOf(args, "-uzoneport");
			int value;
			if (i >= 0 && i + 1 < args.Length && int.TryParse(args[i + 1], out value)) port = value;
		}

		public static void Initialize(GlobalEvents events)
		{
			if (events.onInitialized != null) events.onInitialized(new InstanceID(port));
		}
	}
}
