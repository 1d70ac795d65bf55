// Stand-in for UnityEngine.LayerMask (Unity 4): a bit mask of layers; the layer names the game uses.
namespace UnityEngine
{
	public partial struct LayerMask
	{
		/// <summary>
		/// Fixed here; Unity takes layer names from the project's tag and layer settings.
		/// </summary>
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"GUI", "Minimap", "TrackAvoidanceHelper", "Decoration", "OnlyMainCamera",
			"LocalPlayer0", "LocalPlayer1", "LocalPlayer2", "LocalPlayer3", "LocalPlayer4",
		};

		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.value = intVal; return m; }

		public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
	}
}
