// Stand-in only (not Unity API): a hook the frame loop calls before the scripts' updates, where
// the uLink stand-in hands over what arrived from other processes.
namespace UnityEngine
{
	public static partial class Time
	{
		internal static event System.Action frameStarting;

		internal static void StartFrame()
		{
			if (frameStarting != null) frameStarting();
		}
	}
}
