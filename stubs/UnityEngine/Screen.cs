// Stand-in for UnityEngine.Screen, Resolution, QualitySettings and RenderSettings (Unity 4): remembered values only.
namespace UnityEngine
{
	public static partial class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;

		public static Resolution[] resolutions
		{
			get
			{
				return new Resolution[] { new Resolution(800, 600), new Resolution(1280, 720), new Resolution(1920, 1080) };
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public partial struct Resolution
	{
		internal Resolution(int width, int height) : this()
		{
			this.width = width;
			this.height = height;
			refreshRate = 60;
		}

		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static partial class QualitySettings
	{
		static int level = 3;

		public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int antiAliasing { get { return 0; } }

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void IncreaseLevel() { SetQualityLevel(level + 1); }
		public static void DecreaseLevel() { SetQualityLevel(level - 1); }
	}

	public static partial class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Color fogColor { get; set; }
		public static Material skybox { get; set; }
	}
}
