/*
 * Builds the GUI subtree under the Display: an orthographic GUI camera, the GUIManager with its
 * ObjectFSM, the footer and loading overlay, and then the dialogs through DialogSceneBuilder. Each
 * screen is a GUIState on a child named after its type, made by Screen<T>, which adds buttons
 * under that child that signal the state itself. Several screens then get prefabs and items wired
 * that their scripts fill at run time, such as the LAN server buttons and the practice track
 * buttons.
 */
using UnityEngine;

/// <summary>
/// The GUI: its camera, footer and loading overlay, the dialog prefabs, and one child per screen
/// under the GUIManager's ObjectFSM, GUIState_Startup first.
/// </summary>
public static class GUISceneBuilder
{
	public static void Build(GameObject display, GameObject playerHudPrefab)
	{
		GameObject gui = SceneBuilder.Child<Transform>(display, "GUI").gameObject;
		Camera camera = SceneBuilder.Child<Camera>(gui, "GUICamera");
		camera.orthographic = true;
		// Orthographic size is half the view height, so the GUI camera sees two units from top to
		// bottom.
		camera.orthographicSize = 1;
		// The camera sits 10 units back on z, facing the GUI along +z.
		camera.transform.localPosition = new Vector3(0, 0, -10);
		camera.gameObject.AddComponent<GUICamera>();

		GUIManager manager = gui.AddComponent<GUIManager>();
		manager.fsm = gui.AddComponent<ObjectFSM>();
		manager.footerText = SceneBuilder.Text(gui, "Footer");
		manager.footer = manager.footerText.gameObject;
		manager.loadingOverlay = SceneBuilder.Child<Transform>(gui, "Loading").gameObject;
		SceneBuilder.Text(manager.loadingOverlay, "Text", "gui/loading");
		// The dialog prefabs are stored on the manager before any screen is built.
		DialogSceneBuilder.Build(manager);

		Screen<GUIState_Startup>(gui);
		// "On{0}ButtonPressed" gives OnPlayButtonPressed, OnSettingsButtonPressed and so on.
		Screen<GUIState_MenuMain>(gui, "On{0}ButtonPressed", "Play", "Settings", "Credits", "Help", "Quit");
		Screen<GUIState_MenuPlay>(gui, "OnButtonPressed_{0}", "Practice", "Online", "Lan", "Splitscreen");
		Screen<GUIState_MenuPlayPractice>(gui, "OnButtonPressed_{0}", "Learn", "Drive", "Fly", "Build");
		Screen<GUIState_MenuPlayLearn>(gui, "OnButtonPressed_{0}", "Drive", "Fly", "Build");
		// There is no {0} in this format, so all three join buttons call OnButtonPressed_Join.
		Screen<GUIState_MenuPlayOnline>(gui, "OnButtonPressed_Join", "JoinSnake", "JoinPingPong", "JoinCollector");
		Lan(gui);
		PracticeTracks(gui);
		Splitscreen(gui);
		Screen<GUIState_MenuEnterRace>(gui);
		Screen<GUIState_RaceEntered>(gui);
		Race(gui, playerHudPrefab);
		Paused(gui);
		Screen<GUIState_RaceLeave>(gui);
		Screen<GUIState_Shutdown>(gui);
		// The track editor screen gets an EditorCamera child that holds both EditorCameraSettings
		// and an added CameraSettings.
		CameraSettings editorCamera = SceneBuilder.Child<EditorCameraSettings>(Screen<GUIState_TrackEditor>(gui).gameObject, "EditorCamera").gameObject.AddComponent<CameraSettings>();
		editorCamera.cameraLookAt = editorCamera.transform;
		editorCamera.cameraPosition = SceneBuilder.Child<Transform>(editorCamera.gameObject, "Position");
		// The editor camera looks at its own object from 40 up and 80 back.
		editorCamera.cameraPosition.localPosition = new Vector3(0, 40, -80);
	}

	static T Screen<T>(GameObject gui, string methodFormat = null, params string[] buttons) where T : GUIState
	{
		// The child is named after the type, for example "GUIState_MenuMain".
		T state = SceneBuilder.Child<T>(gui, typeof(T).Name);
		if (buttons.Length > 0)
			SceneBuilder.Buttons(state.gameObject, state.gameObject, methodFormat, buttons);
		return state;
	}

	static void Lan(GameObject gui)
	{
		GUIState_MenuPlayLan state = Screen<GUIState_MenuPlayLan>(gui, "OnButtonPressed_{0}", "Host", "Join");
		// This relies on Buttons making Host the default item with Join linked below it; the LAN
		// screen chains the found servers' buttons under joinItem.
		state.joinItem = state.defaultSelectedItem.nextItemDown;
		state.serverButtonPrefab = EngineStandIn.MakePrefab("ServerButton");
		GUIItem button = state.serverButtonPrefab.AddComponent<GUIItem>();
		button.infoTextId = "";
		// When a server is added or updated, the LAN screen writes its address, game mode and
		// player counts into this Text child.
		button.contentText = SceneBuilder.Child<tk2dTextMesh>(button.gameObject, "Text");
	}

	static void PracticeTracks(GameObject gui)
	{
		GUIState_MenuPlayPracticeTracks state = Screen<GUIState_MenuPlayPracticeTracks>(gui);
		state.trackButtonPrefab = EngineStandIn.MakePrefab("PracticeTrackButton");
		GUIItem button = state.trackButtonPrefab.AddComponent<GUIItem>();
		button.infoTextId = "";
		// Each time the practice track screen is entered, it shows or hides this Medal sprite and
		// sets it to the track's medal.
		button.contentSprite = SceneBuilder.Sprite(button.gameObject, "Medal");
		button.contentText = SceneBuilder.Child<tk2dTextMesh>(button.gameObject, "Name");
	}

	static void Splitscreen(GameObject gui)
	{
		GUIState_MenuPlaySplitscreen state = Screen<GUIState_MenuPlaySplitscreen>(gui, "OnItemPressed_{0}", "Join", "Start");
		// Join is the first button and the default selected one.
		state.joinItem = state.defaultSelectedItem;
		// Besides its pressed signal, Join also signals on selection and on deselection.
		state.joinItem.selectedSignal.method = "OnItemSelected_Join";
		state.joinItem.deselectedSignal.method = "OnItemDeselected_Join";
		state.slotIconLeftTop = SlotIcon(state.gameObject, "SlotLeftTop");
		state.slotIconLeftBottom = SlotIcon(state.gameObject, "SlotLeftBottom");
		state.slotIconRightTop = SlotIcon(state.gameObject, "SlotRightTop");
		state.slotIconRightBottom = SlotIcon(state.gameObject, "SlotRightBottom");
		state.lineTop = SceneBuilder.Child<Transform>(state.gameObject, "LineTop").gameObject;
		state.lineBottom = SceneBuilder.Child<Transform>(state.gameObject, "LineBottom").gameObject;
	}

	static GUIItem SlotIcon(GameObject parent, string name)
	{
		GUIItem icon = SceneBuilder.Item(parent, name, parent, "");
		// The slot icons are display only: they are not selectable and have an empty method.
		icon.isSelectable = false;
		icon.contentSprite = SceneBuilder.Sprite(icon.gameObject, "Icon");
		return icon;
	}

	static void Race(GameObject gui, GameObject playerHudPrefab)
	{
		GUIState_Race state = Screen<GUIState_Race>(gui);
		state.playerHudPrefab = playerHudPrefab;
		state.hudContainer = SceneBuilder.Child<Transform>(state.gameObject, "HUDs").gameObject;
		state.title = SceneBuilder.Child<Transform>(state.gameObject, "Title").gameObject;
		state.titleText = SceneBuilder.Text(state.title, "Title");
		state.infoText = SceneBuilder.Text(state.title, "Info");
	}

	static void Paused(GameObject gui)
	{
		GUIState_RacePaused state = Screen<GUIState_RacePaused>(gui);
		state.pivot = SceneBuilder.Child<Transform>(state.gameObject, "Pivot");
		// The buttons sit under Pivot but signal the state object. The array keeps the given
		// order, so index 0 is LeaveRace, which no field holds.
		GUIItem[] items = SceneBuilder.Buttons(state.pivot.gameObject, state.gameObject, "OnButtonPressed_{0}", "LeaveRace", "Restart", "Settings", "Gamemode");
		state.restartButton = items[1];
		state.settingsButton = items[2];
		state.gameModeButton = items[3];
		state.gamemodeIcon = SceneBuilder.Sprite(state.gameObject, "GamemodeIcon");
		state.ip = SceneBuilder.Text(state.gameObject, "IP");
	}
}
