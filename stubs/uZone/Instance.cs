// Stand-in for uZone (instance manager). A process is an instance only when started with
// "-uzoneport <port>"; the instance manager is not rebuilt and accepts every instance. It stops an
// instance with SIGTERM, which the instance hears as its stopping signal at the next frame.
using System;
using System.Runtime.InteropServices;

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

		static PosixSignalRegistration stopSignal;
		static volatile bool stopping;

		public static void Initialize(GlobalEvents events)
		{
			stopSignal = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stopping = true; });
			UnityEngine.Time.frameStarting += () => { if (stopping && events.onStoppingSignal != null) { stopping = false; events.onStoppingSignal(); } };
			if (events.onInitialized != null) events.onInitialized(new InstanceID(port));
		}
	}
}
