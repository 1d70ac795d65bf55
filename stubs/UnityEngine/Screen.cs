// Stand-in for UnityEngine.Screen, Resolution, QualitySettings and RenderSettings (Unity 4): remembered values only;
// resolution, fullscreen and quality level are kept in PlayerPrefs between runs, as the player keeps them.
namespace UnityEngine
{
	public static partial class Screen
	{
		public static int width { get { return PlayerPrefs.GetInt("Screenmanager Resolution Width", 1280); } }
		public static int height { get { return PlayerPrefs.GetInt("Screenmanager Resolution Height", 720); } }
		public static bool fullScreen
		{
			get { return PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 0) == 1; }
			set { PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0); }
		}
		public static bool showCursor { get; set; } = true;

		public static Resolution[] resolutions
		{
			get
			{
				// Always these three 60 Hz modes; Unity lists the modes the display supports.
				return new Resolution[] { new Resolution(800, 600), new Resolution(1280, 720), new Resolution(1920, 1080) };
			}
		}

		/// <summary>
		/// Only stores the values that width, height and fullScreen read back; Unity also resizes
		/// the window and switches the mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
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
		public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		/// <summary>
		/// Always 0 here; Unity reports the current quality level's setting.
		/// </summary>
		public static int antiAliasing { get { return 0; } }

		public static int GetQualityLevel() { return PlayerPrefs.GetInt("UnityGraphicsQuality", 3); }
		public static void SetQualityLevel(int index) { PlayerPrefs.SetInt("UnityGraphicsQuality", Mathf.Clamp(index, 0, names.Length - 1)); }
		public static void IncreaseLevel() { SetQualityLevel(GetQualityLevel() + 1); }
		public static void DecreaseLevel() { SetQualityLevel(GetQualityLevel() - 1); }
	}

	public static partial class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Color fogColor { get; set; }
		public static Material skybox { get; set; }
	}
}
