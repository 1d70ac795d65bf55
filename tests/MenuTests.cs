/*
 * Each test feeds key lines to the scene SceneBuilder builds and uses its own temporary user
 * folder. Dispose disconnects the network, resets the engine and the command line, and deletes
 * that folder, so settings written by one test do not reach another. Keys gives each line two
 * frames so that the second, without keys, ends the press. The screenshot tests point the working
 * directory at the user folder, restore it in finally, and poll the disk in real time until the
 * pictures are written.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Menus, dialogs, settings, quitting and screenshots, through the scene the program builds and key lines.
public class MenuTests : IDisposable
{
	readonly string userFolder = Path.Combine(Path.GetTempPath(), "menu-tests-" + Guid.NewGuid());

	public MenuTests()
	{
		EngineStandIn.Reset();
		EngineStandIn.persistentDataPath = userFolder;
		SceneBuilder.Build();
		SceneTests.Frames(3);
	}

	public void Dispose()
	{
		uLink.Network.DisconnectImmediate();
		EngineStandIn.Reset();
		SceneTests.CommandLine();
		Directory.Delete(userFolder, true);
		EngineStandIn.persistentDataPath = null;
	}

	/// <summary>
	/// Each line for one frame, then a frame without keys, so each direction is a new push.
	/// </summary>
	static void Keys(params string[] lines)
	{
		foreach (string line in lines)
		{
			EngineStandIn.FeedInput(line);
			SceneTests.Frames(2);
		}
	}

	static GUIItem MainMenuItem(string name)
	{
		// A missing name makes Find return null and the call fail.
		return Display.gui.fsm.currentState.transform.Find(name).GetComponent<GUIItem>();
	}

	[Fact]
	public void ArrowsMoveTheSelectionAClosedDialogGivesItBackAndBackLeavesAScreen()
	{
		// Three steps down from Play reach Help.
		Keys("DownArrow", "DownArrow", "DownArrow");
		Assert.Same(MainMenuItem("Help"), Display.gui.selectedItem);

		Keys("Return");
		Assert.Equal("HelpDialog(Clone)", Display.gui.activeDialog.name);
		Keys("Escape");
		Assert.False(Display.gui.IsDialogActive);
		// Closing the dialog gives the selection back to the item that opened it.
		Assert.Same(MainMenuItem("Help"), Display.gui.selectedItem);

		// Three steps up lead back to Play.
		Keys("UpArrow", "UpArrow", "UpArrow", "Return");
		Assert.IsType<GUIState_MenuPlay>(Display.gui.fsm.currentState);
		Keys("Escape");
		Assert.IsType<GUIState_MenuMain>(Display.gui.fsm.currentState);
		Assert.False(Display.gui.IsDialogActive);
	}

	static string[] Labels(GameObject screen)
	{
		// Labels come in the order GetComponentsInChildren returns the items.
		return Array.ConvertAll(screen.GetComponentsInChildren<GUIItem>(), item => item.contentText.text);
	}

	[Fact]
	public void ButtonsShowTheirLabelsAndTheFooterTheSelectedMenuButtonsHelp()
	{
		Assert.Equal(new[] { "Play", "Settings", "Credits", "Help", "Quit" }, Labels(Display.gui.fsm.currentState.gameObject));
		Assert.Equal("Race alone, on one screen with friends, on the LAN or online", Display.gui.footerText.textMesh.text);
		Keys("DownArrow");
		Assert.Equal("Resolution, quality, language, music and fullscreen", Display.gui.footerText.textMesh.text);

		Keys("Escape");
		Assert.Equal(new[] { "Yes", "No" }, Labels(Display.gui.activeDialog.gameObject));
		// The quit question shows no footer help.
		Assert.Equal("", Display.gui.footerText.textMesh.text);
	}

	[Fact]
	public void DialogOverAnotherHidesItUntilItClosesAndDialogsHideTheLoadingOverlay()
	{
		// The loading overlay is turned on first, to see that a dialog hides it and that it comes
		// back when the last dialog closes.
		Display.gui.SetLoading(true);
		Keys("DownArrow", "Return");
		GameObject settings = Display.gui.activeDialog.gameObject;
		Assert.False(Display.gui.loadingOverlay.activeSelf);

		// A second dialog over Settings hides Settings until it closes.
		Display.gui.ShowTwoOptionsDialog();
		SceneTests.Frames(1);
		Assert.False(settings.activeSelf);

		Keys("Escape");
		Assert.True(settings.activeSelf);
		Assert.Same(settings, Display.gui.activeDialog.gameObject);
		Keys("Escape");
		Assert.True(Display.gui.loadingOverlay.activeSelf);
	}

	[Fact]
	public void BackOnTheMainMenuAsksFirstAndQuitEndsTheProgram()
	{
		Keys("Escape");
		Assert.NotNull(Display.gui.activeDialog.GetComponent<TwoOptionsDialog>());
		Keys("Escape");
		Assert.False(Display.gui.IsDialogActive);

		// Escape again and then Return on the first option, Yes; Frame returns false once the
		// program has ended.
		Keys("Escape");
		EngineStandIn.FeedInput("Return");
		Assert.False(EngineStandIn.Frame(0.1f));
	}

	[Fact]
	public void ClosingTheWindowWhileHostingWaitsForTheServerToShutDown()
	{
		EngineStandIn.Reset();
		// Batch mode with SERVER_AUTOSTART_LAN makes the program host a LAN server at startup.
		SceneTests.CommandLine("-batchmode", "-config", "SERVER_AUTOSTART_LAN 1");
		SceneBuilder.Build();
		SceneTests.Frames(10);
		Assert.True(uLink.Network.isServer);

		Application.Quit();
		// The first frame after Quit still runs while the server shuts down; the next one does
		// not.
		Assert.True(EngineStandIn.Frame(0.1f));
		Assert.Equal(uLink.NetworkPeerType.Disconnected, uLink.Network.peerType);
		Assert.False(EngineStandIn.Frame(0.1f));
	}

	[Fact]
	public void SettingsDialogShowsEachValueAndItsChangeAndTheChangesAreKeptAfterARestart()
	{
		Keys("DownArrow", "Return");
		SettingsDialog settings = Display.gui.activeDialog.GetComponent<SettingsDialog>();
		GUIItem[] items = { settings.resolutionItem, settings.qualityItem, settings.languageItem, settings.musicItem, settings.fullscreenItem };
		// These are the values a fresh user folder starts with.
		Assert.Equal(new[] { "Resolution: 1280 x 720", "Quality: Good", "Language: English", "Music: On", "Fullscreen: Off" }, Array.ConvertAll(items, item => item.contentText.text));
		// Resolution one to the right, quality one up, music off, fullscreen on, Ok.
		Keys("RightArrow", "DownArrow", "RightArrow", "DownArrow", "DownArrow", "Return", "DownArrow", "Return");
		Assert.Equal(new[] { "Resolution: 1920 x 1080", "Quality: Beautiful", "Language: English", "Music: Off", "Fullscreen: On" }, Array.ConvertAll(items, item => item.contentText.text));
		// Ok closes the dialog and keeps the changes.
		Keys("DownArrow", "Return");
		Assert.False(Display.gui.IsDialogActive);

		// A fresh engine and scene read the settings back from the same user folder.
		EngineStandIn.Reset();
		SceneBuilder.Build();
		SceneTests.Frames(3);
		Assert.Equal(1920, Screen.width);
		Assert.Equal(1080, Screen.height);
		Assert.True(Screen.fullScreen);
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.True(Music.mute);
		Assert.True(Music.trackManager.mute);
	}

	[Fact]
	public void CreditsShowTheirPageAndOkClosesThemAfterTheLast()
	{
		Keys("DownArrow", "DownArrow", "Return");
		CreditsDialog credits = Display.gui.activeDialog.GetComponent<CreditsDialog>();
		Assert.True(credits.pages[0].activeSelf);

		// Return on the only page closes the dialog, and the selection goes back to Credits.
		Keys("Return");
		Assert.False(Display.gui.IsDialogActive);
		Assert.Same(MainMenuItem("Credits"), Display.gui.selectedItem);
	}

	[Fact]
	public void DebugDialogResetsProgressAddsALocalPlayerAndRandomizesScores()
	{
		// A best time is saved first so that the reset has something to remove.
		BestTimes.SaveBestTime("practice_1", new float[] { 12f });

		// LeftShift and D pressed together open the debug dialog.
		Keys("LeftShift D");
		Assert.NotNull(Display.gui.activeDialog.GetComponent<DebugDialog>());
		Keys("Return");
		Assert.False(BestTimes.HasBestTime("practice_1"));

		// The second button adds a local player; the fourth then sets random scores from 0 to 48.
		Keys("DownArrow", "Return");
		Player player = Assert.Single(Game.playerManager.players);
		Assert.True(player.isLocal);

		Keys("DownArrow", "DownArrow", "Return");
		Assert.InRange(player.info.score, 0, 48);
		Keys("Escape");
		Assert.False(Display.gui.IsDialogActive);
	}

	[Fact]
	public void ScreenshotKeyWritesNumberedPicturesBesideTheApplication()
	{
		string workFolder = Directory.GetCurrentDirectory();
		// Screenshots are written below the working directory, so it points at the user folder
		// during the test.
		Directory.SetCurrentDirectory(userFolder);
		try
		{
			// A width of 64 keeps the pictures small.
			UnityEngine.Object.FindObjectOfType<Screenshot>().shotWidth = 64;
			string folder = Path.Combine(userFolder, "Screenshots", DateTime.Now.ToString("yyyy-MM-dd"));
			// wait 1 puts a second between the two shots.
			Keys("F12", "wait 1", "F12");
			// Real time passes between frames until the second file exists.
			RealTime.StepUntil(() => File.Exists(Path.Combine(folder, "Screenshot_0002.jpg")), () =>
			{
				System.Threading.Thread.Sleep(20);
				SceneTests.Frames(1);
			});

			byte[] picture = File.ReadAllBytes(Path.Combine(folder, "Screenshot_0001.jpg"));
			// A JPEG file begins with the bytes FF D8.
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, new byte[] { picture[0], picture[1] });
			Assert.True(File.Exists(Path.Combine(folder, "Screenshot_0002.jpg")));
			Assert.Equal(3, QualitySettings.GetQualityLevel());
		}
		finally
		{
			Directory.SetCurrentDirectory(workFolder);
		}
	}

	[Fact]
	public void ScreenshotAfterTheResolutionTurnsNarrowerTakesTheNewShape()
	{
		string workFolder = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(userFolder);
		try
		{
			UnityEngine.Object.FindObjectOfType<Screenshot>().shotWidth = 64;
			string folder = Path.Combine(userFolder, "Screenshots", DateTime.Now.ToString("yyyy-MM-dd"));
			string[] shots = { Path.Combine(folder, "Screenshot_0001.jpg"), Path.Combine(folder, "Screenshot_0002.jpg") };
			// Sleeps 20 ms of real time before each frame.
			Action step = () =>
			{
				System.Threading.Thread.Sleep(20);
				SceneTests.Frames(1);
			};
			Keys("F12");
			// Waits until the first shot is written and readable before the resolution changes.
			RealTime.StepUntil(() => Sizes(new[] { shots[0] }) != null, step);
			// Settings: resolution one to the left, 800 x 600, then Ok.
			Keys("DownArrow", "Return", "LeftArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return", "F12");

			int[] sizes = null;
			RealTime.StepUntil(() => (sizes = Sizes(shots)) != null, step);
			// At width 64, 1280 x 720 gives 36 high and 800 x 600 gives 48, so each picture keeps
			// the screen's shape at the time of the shot.
			Assert.Equal(new[] { 64, 36, 64, 48 }, sizes);
		}
		finally
		{
			Directory.SetCurrentDirectory(workFolder);
		}
	}

	/// <summary>
	/// Width and height of each picture, or null while one is not yet written and closed.
	/// </summary>
	static int[] Sizes(string[] pictures)
	{
		// The width and height of picture i go to places 2i and 2i+1.
		int[] sizes = new int[pictures.Length * 2];
		for (int i = 0; i < pictures.Length; i++)
		{
			try
			{
				// A missing or still empty file counts as not written yet.
				if (!File.Exists(pictures[i]) || new FileInfo(pictures[i]).Length == 0)
					return null;
				BitMiracle.LibJpeg.JpegImage picture = new BitMiracle.LibJpeg.JpegImage(new MemoryStream(File.ReadAllBytes(pictures[i])));
				sizes[i * 2] = picture.Width;
				sizes[i * 2 + 1] = picture.Height;
			}
			catch (IOException)
			{
				// An IOException while the file is still being written also means not yet.
				return null;
			}
		}
		return sizes;
	}
}
