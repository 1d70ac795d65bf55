// Stand-in for UnityEngine.Application (Unity 4): a Linux player; Quit ends the frame loop. Started with -editor it
// stands in for the Unity editor's play mode: isEditor is true for the whole run (EngineStandIn.editor sets it in tests).
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		internal static bool quitRequested;
		internal static bool quitCancelled;
		static string m_PersistentDataPath;

		public static bool isEditor { get; internal set; } = Array.IndexOf(Environment.GetCommandLineArgs(), "-editor") >= 0;
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = -1;

		// A folder of the user's; EngineStandIn.persistentDataPath points it elsewhere (tests).
		public static string persistentDataPath
		{
			get
			{
				if (m_PersistentDataPath == null)
					m_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", AppDomain.CurrentDomain.FriendlyName);
				Directory.CreateDirectory(m_PersistentDataPath);
				return m_PersistentDataPath;
			}
			internal set { m_PersistentDataPath = value; }
		}

		// Takes effect at the end of the frame, after OnApplicationQuit, unless a script calls CancelQuit there.
		public static void Quit() { quitRequested = true; }
		public static void CancelQuit() { quitCancelled = true; }

		public static void CaptureScreenshot(string filename, int superSize) { }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13,
	}
}
