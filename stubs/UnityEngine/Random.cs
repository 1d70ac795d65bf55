// Stand-in for UnityEngine.Random (Unity 4): System.Random behind Unity's calls.
namespace UnityEngine
{
	public static partial class Random
	{
		static System.Random random = new System.Random();

		// EngineStandIn.Reset: each scene of the tests draws the same sequence, whatever drew before.
		internal static void Reset() { random = new System.Random(0); }

		// Max is exclusive for ints, inclusive for floats, as Unity's.
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * (float)random.NextDouble(); }
		public static float value { get { return (float)random.NextDouble(); } }

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1e-6f);
				return v.normalized;
			}
		}
	}
}
