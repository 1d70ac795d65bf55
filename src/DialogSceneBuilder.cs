/*
 * Builds each dialog prefab in code and stores it on the GUIManager passed to Build. Dialog<T>
 * makes the prefab root with its Dialog, the dialog's own component and its buttons. Build and the
 * helpers then wire the texts, labels, arrows and links that the dialog scripts read. Set fills
 * fields the scripts keep non-public through reflection. Order matters in two places: the settings
 * items are read before their arrows are added, and the load dialog's Cancel must exist before the
 * track buttons chain below it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The dialog prefabs GUIManager shows: a Dialog on the root, the dialog's own component, one
/// GUIItem per button and the texts the code sets.
/// </summary>
public static class DialogSceneBuilder
{
	public static void Build(GUIManager gui)
	{
		// The format "Close" has no {0}, so the method name does not depend on the button and Ok
		// calls Close; the help dialog below is built the same way.
		NotificationDialog notification = Dialog<NotificationDialog>("NotificationDialog", "Close", "Ok");
		notification.GetComponent<Dialog>().backClosesDialog = true;
		notification.infoText = SceneBuilder.Text(notification.gameObject, "Info");
		// Label needs an Ok child with a Text child under it, which the Buttons call in Dialog<T>
		// is relied on to have made.
		notification.buttonText = Label(notification, "Ok");
		gui.notificationDialogPrefab = notification.gameObject;

		gui.settingsDialogPrefab = Settings().gameObject;
		// With the format "{0}" each button's method is its own name, so the buttons call
		// OnResetProgress, OnAddLocalPlayer, RandomizeScore and RandomizeScoreLarge.
		gui.debugDialogPrefab = Dialog<DebugDialog>("DebugDialog", "{0}", "OnResetProgress", "OnAddLocalPlayer", "RandomizeScore", "RandomizeScoreLarge").gameObject;

		CreditsDialog credits = Dialog<CreditsDialog>("CreditsDialog", "OnButtonPressedHandler", "Next");
		// The credits get a single page, the Page child.
		credits.pages = new List<GameObject>() { SceneBuilder.Child<Transform>(credits.gameObject, "Page").gameObject };
		gui.creditsDialogPrefab = credits.gameObject;

		Dialog help = Dialog<Dialog>("HelpDialog", "Close", "Ok");
		help.backClosesDialog = true;
		gui.helpDialogPrefab = help.gameObject;

		// "On{0}PressedHandler" gives OnButton1PressedHandler and OnButton2PressedHandler.
		TwoOptionsDialog twoOptions = Dialog<TwoOptionsDialog>("TwoOptionsDialog", "On{0}PressedHandler", "Button1", "Button2");
		twoOptions.infoText = SceneBuilder.Text(twoOptions.gameObject, "Info");
		twoOptions.button1Text = Label(twoOptions, "Button1");
		twoOptions.button2Text = Label(twoOptions, "Button2");
		gui.twoOptionsDialogPrefab = twoOptions.gameObject;

		JoinIpDialog joinIp = Dialog<JoinIpDialog>("JoinIpDialog", "{0}", "Connect", "Close");
		joinIp.ipField = SceneBuilder.Text(joinIp.gameObject, "Address");
		joinIp.feedbackField = SceneBuilder.Text(joinIp.gameObject, "Feedback");
		gui.joinIpDialogPrefab = joinIp.gameObject;

		gui.gameModeDialogPrefab = Dialog<GameModeDialog>("GameModeDialog", "OnButtonPressed_{0}", "Snake", "Pingpong", "Collector").gameObject;

		PracticeEndDialog end = Dialog<PracticeEndDialog>("PracticeEndDialog", "OnItemPressed_{0}", "Next", "Restart", "Menu");
		end.nextText = Label(end, "Next");
		// menuObject is the Menu button's own object, found by name directly under the dialog
		// root.
		end.menuObject = end.transform.Find("Menu").gameObject;
		end.goldText = SceneBuilder.Text(end.gameObject, "Gold");
		end.silverText = SceneBuilder.Text(end.gameObject, "Silver");
		end.bronzeText = SceneBuilder.Text(end.gameObject, "Bronze");
		end.timeText = SceneBuilder.Text(end.gameObject, "Time");
		end.messageText = SceneBuilder.Text(end.gameObject, "Message");
		gui.practiceEndDialog = end.gameObject;

		PracticeMedalDialog medal = Dialog<PracticeMedalDialog>("PracticeMedalDialog", "OnItemPressed_{0}", "Ok");
		medal.buttonText = Label(medal, "Ok");
		medal.titleText = SceneBuilder.Text(medal.gameObject, "Title");
		medal.medalSprite = SceneBuilder.Sprite(medal.gameObject, "Medal");
		gui.practiceMedalDialog = medal.gameObject;

		gui.trackEditorMenuDialogPrefab = TrackEditorMenu().gameObject;
	}

	static T Dialog<T>(string name, string methodFormat, params string[] buttons) where T : Component
	{
		GameObject prefab = EngineStandIn.MakePrefab(name);
		// The Dialog is added first. When T is Dialog itself, as for the help dialog, GetComponent
		// returns that same component instead of a second one being added.
		prefab.AddComponent<Dialog>();
		T component = prefab.GetComponent<T>() ?? prefab.AddComponent<T>();
		// With no buttons, as for the track editor menu, the null format is never used.
		if (buttons.Length > 0)
			SceneBuilder.Buttons(prefab, prefab, methodFormat, buttons);
		return component;
	}

	/// <summary>
	/// Each setting shows its value in its label; the arrows beside it are pressed on selection.
	/// </summary>
	static SettingsDialog Settings()
	{
		SettingsDialog settings = Dialog<SettingsDialog>("SettingsDialog", "OnButtonPressed_{0}", "Resolution", "Quality", "Language", "Music", "Fullscreen", "Ok", "Cancel");
		// The items are read before any arrows exist, so the array holds only the seven buttons,
		// in the order Buttons made them, and items[0] to items[4] are Resolution to Fullscreen.
		GUIItem[] items = settings.GetComponentsInChildren<GUIItem>();
		// Only Resolution, Quality and Language get arrows; Music and Fullscreen have none.
		for (int i = 0; i < 3; i++)
		{
			items[i].nextItemLeft = Arrow(items[i], "Left");
			items[i].nextItemRight = Arrow(items[i], "Right");
		}
		settings.resolutionItem = items[0];
		settings.qualityItem = items[1];
		settings.languageItem = items[2];
		settings.musicItem = items[3];
		settings.fullscreenItem = items[4];
		return settings;
	}

	static LocalizedText Label(Component dialog, string button)
	{
		// Transform.Find returns null when the path is missing, so a button without a Text child
		// throws here.
		return dialog.transform.Find(button + "/Text").GetComponent<LocalizedText>();
	}

	static GUIItem Arrow(GUIItem item, string side)
	{
		// The arrow is a sibling of the item under the same parent and signals that parent. For
		// Resolution and "Left" it is named ResolutionLeft and calls
		// OnButtonPressed_ResolutionLeft.
		GUIItem arrow = SceneBuilder.Item(item.transform.parent.gameObject, item.name + side, item.transform.parent.gameObject, "OnButtonPressed_" + item.name + side);
		arrow.pressOnSelect = true;
		return arrow;
	}

	/// <summary>
	/// The editor's menu with its save, load and confirm dialogs, and the feedback panel.
	/// </summary>
	static TrackEditorMenuDialog TrackEditorMenu()
	{
		// The one confirm dialog, handed only to the save dialog.
		GameObject confirm = Dialog<TrackEditorConfirmDialog>("TrackEditorConfirmDialog", "{0}", "Confirm", "Cancel").gameObject;

		TrackEditorSaveDialog save = Dialog<TrackEditorSaveDialog>("TrackEditorSaveDialog", "{0}", "Save", "Cancel");
		GUIInput input = SceneBuilder.Child<GUIInput>(save.gameObject, "Input");
		// These strings must match the non-public field names in those classes; a wrong name only
		// fails when Build runs.
		Set(input, "inputField", SceneBuilder.Text(input.gameObject, "Text"));
		Set(save, "guiInput", input);
		Set(save, "confirmDialog", confirm);

		TrackEditorLoadDialog load = LoadDialog();

		TrackEditorMenuDialog menu = Dialog<TrackEditorMenuDialog>("TrackEditorMenuDialog", null);
		// The menu's buttons sit under its Menu child but signal the menu root, and each calls the
		// method of its own name.
		SceneBuilder.Buttons(SceneBuilder.Child<Transform>(menu.gameObject, "Menu").gameObject, menu.gameObject, "{0}", "Practice", "New", "Save", "SaveAs", "Load", "Exit");
		TrackEditorFeedback feedback = SceneBuilder.Child<TrackEditorFeedback>(menu.gameObject, "Feedback");
		// Each name serves both as the feedback's non-public field and as the name of the child
		// holding its text.
		foreach (string field in new string[] { "_modeText", "_attachmentText", "_allAttachmentText", "_selectedSpecialShape" })
			Set(feedback, field, SceneBuilder.Text(feedback.gameObject, field));
		Set(menu, "_saveDialog", save.gameObject);
		Set(menu, "_loadDialog", load.gameObject);
		return menu;
	}

	/// <summary>
	/// Cancel, then the buttons the dialog fills with the saved tracks, each pressing Load; Cancel
	/// comes first so that the hidden buttons at the end never cut it off.
	/// </summary>
	static TrackEditorLoadDialog LoadDialog()
	{
		TrackEditorLoadDialog load = Dialog<TrackEditorLoadDialog>("TrackEditorLoadDialog", "{0}", "Cancel");
		load.levelButtons = new GameObject[8];
		// This relies on Dialog<T> having made Cancel the default selected item; if it were null,
		// the first pass would throw at above.nextItemDown.
		GUIItem above = load.GetComponent<Dialog>().defaultSelectedItem;
		for (int i = 0; i < load.levelButtons.Length; i++)
		{
			GUIItem button = SceneBuilder.Item(load.gameObject, "Track" + i, load.gameObject, "Load");
			button.contentText = SceneBuilder.Child<tk2dTextMesh>(button.gameObject, "Name");
			button.nextItemUp = above;
			// This builds the chain Cancel, Track0 and so on down to Track7: each button points up
			// to the one before, and that one points down to it.
			above = above.nextItemDown = button;
			load.levelButtons[i] = button.gameObject;
		}
		return load;
	}

	/// <summary>
	/// A [SerializeField] the inspector filled.
	/// </summary>
	static void Set(object component, string field, object value)
	{
		// With these flags GetField finds only non-public instance fields visible on the type. A
		// public field, a private field declared in a base class or a wrong name gives null, and
		// SetValue on it throws.
		component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
	}
}
