// Stand-in for UnityEngine.Time (Unity 4): the frame loop's clock.
using System.Diagnostics;

namespace UnityEngine
{
	public static partial class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Fixed at 1 with no setter; in Unity scripts can set it.
		/// </summary>
		public static float timeScale { get { return 1f; } }
		public static float maximumDeltaTime { get { return 1f / 3f; } }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			fixedTime = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
