using UnityEngine;

/// <summary>
/// Builds the scene the editor held: each root is made as a prefab, filled, then put into the scene
/// at once, so every Awake runs after all objects are placed. Art and sound are blank placeholders.
/// </summary>
public static class SceneBuilder
{
	public static Material material;
	public static AudioClip clip;

	/// <summary>
	/// Track first: its children read Track's statics in Awake.
	/// </summary>
	public static void Build()
	{
		material = new Material(Shader.Find("Custom/Track"));
		clip = AudioClip.Create("blank", 1, 1, 44100, false, false);
		RenderSettings.skybox = new Material(Shader.Find("Skybox"));

		EngineStandIn.AddToScene(TrackSceneBuilder.Build(), GameSceneBuilder.Build(), DisplaySceneBuilder.Build(), MusicSceneBuilder.Build(), LobbyRoot(), SteamRoot());
	}

	static GameObject LobbyRoot()
	{
		GameObject lobby = EngineStandIn.MakePrefab("Lobby");
		lobby.AddComponent<LobbyClient>();
		Child<MatchmakingClient>(lobby, "Matchmaking");
		Child<uZoneInstance>(lobby, "uZoneInstance");
		return lobby;
	}

	static GameObject SteamRoot()
	{
		GameObject steam = EngineStandIn.MakePrefab("Steam");
		steam.AddComponent<Steamworks>();
		Child<SteamStats>(steam, "Stats");
		Child<SteamFriends>(steam, "Friends");
		Child<User>(steam, "User");
		return steam;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	/// <summary>
	/// A text the code sets: a tk2d text mesh with its LocalizedText.
	/// </summary>
	public static LocalizedText Text(GameObject parent, string name, string stringId = "")
	{
		LocalizedText text = Child<tk2dTextMesh>(parent, name).gameObject.AddComponent<LocalizedText>();
		text.stringId = stringId;
		return text;
	}

	public static tk2dBaseSprite Sprite(GameObject parent, string name)
	{
		tk2dBaseSprite sprite = Child<tk2dBaseSprite>(parent, name);
		sprite.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
		return sprite;
	}

	/// <summary>
	/// One GUIItem per name under parent, pressing the [Signal] method named by the format on
	/// target, linked up and down in order; the first becomes the default selected item. Each shows
	/// its label, the text named after the screen or dialog and the button (menumain/play,
	/// dialog/settings/ok); a label's id with _info is the footer's help while it is selected.
	/// </summary>
	public static GUIItem[] Buttons(GameObject parent, GameObject target, string methodFormat, params string[] names)
	{
		string screen = target.name.StartsWith("GUIState_") ? target.name.Substring("GUIState_".Length) : "dialog/" + target.name.Replace("Dialog", "");
		GUIItem[] items = new GUIItem[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			items[i] = Item(parent, names[i], target, string.Format(methodFormat, names[i]));
			items[i].contentText = Text(items[i].gameObject, "Text", (screen + "/" + names[i]).ToLower()).GetComponent<tk2dTextMesh>();
			if (i > 0)
			{
				items[i].nextItemUp = items[i - 1];
				items[i - 1].nextItemDown = items[i];
			}
		}
		GUIState state = target.GetComponent<GUIState>();
		Dialog dialog = target.GetComponent<Dialog>();
		if (state) state.defaultSelectedItem = items[0];
		if (dialog) dialog.defaultSelectedItem = items[0];
		return items;
	}

	public static GUIItem Item(GameObject parent, string name, GameObject target, string method)
	{
		GUIItem item = Child<GUIItem>(parent, name);
		item.infoTextId = "";
		item.pressedSignal.target = item.selectedSignal.target = item.deselectedSignal.target = target;
		item.pressedSignal.method = method;
		return item;
	}
}
