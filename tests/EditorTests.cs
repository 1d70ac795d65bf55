/*
 * Drives the track editor through the scene SceneBuilder builds by feeding input lines and running
 * frames, and checks pieces, attachments, rocks, saving, loading and practice. Each test gets a
 * reset engine in editor mode and its own temporary data folder. The constructor enters the editor
 * with E, keeps its menu dialog and hides the menu. Dispose resets the static editor values and
 * deletes the folder. Menu shows the editor menu if it is hidden and walks down to a button by
 * index, and SaveAs builds on it with button 3 and a typed name.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The track editor, started as in the Unity editor's play mode (-editor), from the main menu of
// the scene the program builds: E, then the editor's keys, mouse and menu.
public class EditorTests : IDisposable
{
	/// <summary>
	/// The editor menu dialog from the constructor; tests compare it with the active dialog to see
	/// that the editor has its keys back.
	/// </summary>
	TrackEditorMenuDialog menu;

	public EditorTests()
	{
		EngineStandIn.Reset();
		EngineStandIn.editor = true;
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "editor-tests-" + Guid.NewGuid());
		// Clearing BestTimes' static data keeps records from earlier tests out of this one.
		typeof(BestTimes).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		SceneBuilder.Build();
		SceneTests.Frames(3);
		// Twelve frames after E give the editor time to come up before its menu dialog is looked
		// up.
		Keys("E", 12);
		menu = Dialog<TrackEditorMenuDialog>();
		// Escape hides the editor menu, so tests start with the editor itself taking keys.
		Keys("Escape");
	}

	public void Dispose()
	{
		EngineStandIn.Reset();
		EngineStandIn.editor = false;
		SceneEditor.editorActive = false;
		// These static values outlive the scene, so they go back to their starting values here.
		SceneEditor.trackCurve = SceneEditor.trackSlope = 0;
		GUIState_TrackEditor.editMode = TrackEditMode.Track;
		Directory.Delete(EngineStandIn.persistentDataPath, true);
		// Back to the player's folder, so that nothing later writes into the deleted one again.
		EngineStandIn.persistentDataPath = null;
	}

	/// <summary>
	/// Input lines, each followed by frames enough for the editor to take it.
	/// </summary>
	static void Keys(string lines, int frames = 3)
	{
		// Each line is fed and given its frames before the next, so "D\nD" is two separate
		// presses.
		foreach (string line in lines.Split('\n'))
		{
			EngineStandIn.FeedInput(line);
			SceneTests.Frames(frames);
		}
	}

	static T Dialog<T>() where T : Component
	{
		// Null when no dialog is active or the active one has no T component.
		return Display.gui.activeDialog ? Display.gui.activeDialog.GetComponent<T>() : null;
	}

	/// <summary>
	/// Presses the editor menu's button: the menu shows, Down the times to reach it, Return.
	/// </summary>
	static void Menu(int index)
	{
		// Escape toggles the menu, so it is sent only while the menu is hidden.
		if (!Dialog<TrackEditorMenuDialog>().menuObject.activeSelf)
			Keys("Escape");
		// Selecting the default item first makes the index count from the top, whatever was
		// selected before.
		Display.gui.SelectItem(Display.gui.activeDialog.defaultSelectedItem);
		for (int i = 0; i < index; i++)
			Keys("DownArrow");
		Keys("Return");
	}

	static void SaveAs(string name)
	{
		// Button 3 opens the name dialog, where the name is typed and confirmed.
		Menu(3);
		Keys("type " + name + "\nReturn");
	}

	static int Pieces(string name)
	{
		SerializationHelper.Init();
		// SerializationHelper.Init runs before Jboy.Json reads the saved .track file; the number
		// of its track elements is the number of pieces.
		return Jboy.Json.Deserialize<TrackData>(File.ReadAllText(Path.Combine(EngineStandIn.persistentDataPath, name + ".track"))).trackElementsData.Count;
	}

	[Fact]
	public void EEntersTheEditorWhoseCameraFollowsTheTrackEnd()
	{
		Assert.IsType<GUIState_TrackEditor>(Display.gui.fsm.currentState);
		Assert.Equal(1, Track.manager.trackElementCount);
		Assert.IsType<GameStateEditor>(Game.stateManager.fsm.currentState);
		Assert.True(SceneEditor.editorActive);
		Assert.True(menu.feedbackObject.activeSelf);
		// Space adds a piece at the end of the track.
		Keys("Space", 20);
		Assert.Equal(2, Track.manager.trackElementCount);
		Transform end = Track.manager.lastElement.endPoint;
		Transform camera = Display.cameraManager.mainCamera.transform;
		// The camera must stay 40 to 100 units from the newest end and face it; a dot product
		// above 0.99 allows only about 8 degrees off.
		Assert.InRange(Vector3.Distance(end.position, camera.position), 40, 100);
		Assert.True(Vector3.Dot(camera.forward, (end.position - camera.position).normalized) > 0.99f);
	}

	[Fact]
	public void EveryShapeOfTheListIsAppliedAndBendsAndSlopesShapeThePieces()
	{
		// NarrowWall, Medium, MediumWallWithAttachments (D twice), Medium, MediumWall, and D past the
		// last shape wraps to NarrowWall.
		string[] moves = { "", "D", "D\nD", "A\nA", "D", "D\nD" };
		// After each move, Space adds a piece, and both ends of that piece must have the shape
		// chosen.
		TrackShapeType[] shapes = { TrackShapeType.NarrowWall, TrackShapeType.Medium, TrackShapeType.MediumWallWithAttachments, TrackShapeType.Medium, TrackShapeType.MediumWall, TrackShapeType.NarrowWall };
		for (int i = 0; i < moves.Length; i++)
		{
			if (moves[i].Length > 0)
				Keys(moves[i]);
			Keys("S", 10);
			Keys("Space", 10);
			Assert.Equal(shapes[i], Track.manager.lastElement.trackData.endShape);
			Assert.Equal(shapes[i], Track.manager.lastElement.trackData.startShape);
		}

		// Two LeftArrow presses and one UpArrow give the next piece curve -2 and slope -1.
		Keys("LeftArrow\nLeftArrow\nUpArrow\nSpace", 10);
		TrackElementGeneratedData bend = Track.manager.lastElement.trackData as TrackElementGeneratedData;
		Assert.Equal(TrackConst.GetCurve(-2), bend.angle);
		Assert.Equal(TrackConst.GetSlope(-1), bend.slope);
	}

	[Fact]
	public void EachAttachmentIsAddedToTheSelectedPieceAndRemovedAgain()
	{
		Keys("Space", 20);
		// One Comma selects the newest piece.
		Keys("Comma");
		TrackElement piece = SceneEditor.selectedElement;
		Assert.Same(Track.manager.lastElement, piece);
		// Space toggles the current attachment type and UpArrow moves to the next, so each type
		// except None is added and removed in enum order.
		foreach (TrackAttachmentType type in Enum.GetValues(typeof(TrackAttachmentType)))
		{
			if (type == TrackAttachmentType.None)
				continue;
			Keys("Space");
			Assert.True(piece.HasAttachment(type), type.ToString());
			Keys("Space");
			Assert.False(piece.HasAttachment(type), type.ToString());
			Keys("UpArrow");
		}
	}

	[Fact]
	public void RRemovesTheSelectedPiece()
	{
		Keys("Space\nSpace\nSpace", 20);
		// Two Comma presses move the selection off the last piece, so R must remove that earlier
		// piece and leave the last one.
		Keys("Comma\nComma");
		TrackElement selected = SceneEditor.selectedElement;
		TrackElement last = Track.manager.lastElement;
		Assert.NotSame(last, selected);

		Keys("R");
		// A destroyed Unity object converts to false.
		Assert.False(selected);
		Assert.True(last);
		// Four pieces after three Spaces; one removed leaves three.
		Assert.Equal(3, Track.manager.trackElementCount);
	}

	[Fact]
	public void RocksArePlacedAndRemovedWithTheMouseAndTheWheelMovesThePreview()
	{
		// Tab switches to placing objects, and the left click puts a rock 75 units in front of the
		// camera.
		Keys("Tab\nMouse0");
		Transform camera = Display.cameraManager.mainCamera.camera.transform;
		EnvironmentObject near = Assert.Single(Track.environment.objects);
		Assert.Equal(75, Vector3.Distance(camera.position, near.transform.position), 2);

		// A wheel move of -20 pushes the preview out to 85 units, so the next rock is placed
		// there.
		Keys("wheel -20");
		Assert.Equal(85, Vector3.Distance(camera.position, Array.Find(UnityEngine.Object.FindObjectsOfType<Rock>(), r => r.name == "Preview").transform.position), 2);
		Keys("Mouse0");
		Assert.Equal(2, Track.environment.objects.Count);

		// The right click removes the nearer rock and leaves the one at 85.
		Keys("hold Mouse1\nrelease Mouse1");
		EnvironmentObject far = Assert.Single(Track.environment.objects);
		Assert.False(near);
		Assert.Equal(85, Vector3.Distance(camera.position, far.transform.position), 2);
	}

	[Fact]
	public void SaveAsWritesTheNamedTrackAndOverAnExistingNameAsksFirst()
	{
		Keys("Space", 20);
		SaveAs("alpha");
		// Two pieces: the starting one and the one just added.
		Assert.Equal(2, Pieces("alpha"));
		Assert.Equal("alpha", SceneEditor.trackName);
		Assert.NotNull(Dialog<TrackEditorMenuDialog>());

		// Escape hides the menu so Space can add a third piece before saving again.
		Keys("Escape\nSpace", 20);
		SaveAs("alpha");
		Assert.NotNull(Dialog<TrackEditorConfirmDialog>());
		// The second option declines the overwrite, so the file still holds two pieces.
		Keys("DownArrow\nReturn");
		Assert.Equal(2, Pieces("alpha"));

		SaveAs("alpha");
		// Return on the first option confirms, and all three pieces are written.
		Keys("Return");
		Assert.Equal(3, Pieces("alpha"));
		// Back in the editor, which takes its keys again.
		Assert.Same(menu.GetComponent<Dialog>(), Display.gui.activeDialog);
		Keys("Escape\nSpace", 20);
		// The three saved pieces plus one added after leaving the menu.
		Assert.Equal(4, Track.manager.trackElementCount);
	}

	[Fact]
	public void QuickSaveWithNoNameAsksForOneAndANameTakesFifteenLettersAndDigits()
	{
		// Button 2 saves under the current name; with no name it opens the name dialog and writes
		// nothing.
		Menu(2);
		Assert.NotNull(Dialog<TrackEditorSaveDialog>());
		Assert.Empty(Directory.GetFiles(EngineStandIn.persistentDataPath, "*.track"));

		// Space, dot and slash are refused and the name stops at fifteen characters, so the input
		// gives abcdefghijklmno and Backspace then removes the o.
		Keys("type ab c.d/efghijklmnopq\nBackspace\nReturn");
		Assert.Equal("abcdefghijklmn", SceneEditor.trackName);
		Keys("Escape\nSpace", 20);
		// Button 2 now writes under that name, including the piece added after naming.
		Menu(2);
		Assert.Equal(2, Pieces("abcdefghijklmn"));
	}

	[Fact]
	public void TheNameChangesOnlyWhenTheTrackIsWrittenUnderIt()
	{
		SaveAs("alpha");
		Keys("Escape\nSpace", 20);
		SaveAs("beta");
		// Over the existing alpha, cancelled; then with no name at all.
		SaveAs("alpha");
		// Declines overwriting alpha.
		Keys("DownArrow\nReturn");
		Menu(3);
		// A save with an empty name, followed by the second option, leaves the name as it was.
		Keys("Return\nDownArrow\nReturn");
		Assert.Equal("beta", SceneEditor.trackName);

		Menu(2);
		// alpha was written before the second piece was added; beta holds both.
		Assert.Equal(1, Pieces("alpha"));
		Assert.Equal(2, Pieces("beta"));
	}

	[Fact]
	public void RightClickRemovesAnObjectWhoseColliderIsOnItsRoot()
	{
		Keys("Tab");
		Transform camera = Display.cameraManager.mainCamera.camera.transform;
		// A boost placed 40 units straight ahead of the camera, whose collider is on its root
		// object.
		EnvironmentObject boost = Track.environment.CreateObject(EnvironmentObjectType.Boost, camera.position + camera.forward * 40, Quaternion.identity, Vector3.one * 0.2f);
		Keys("hold Mouse1\nrelease Mouse1");
		Assert.False(boost);
	}

	[Fact]
	public void LoadOffersTheSavedTracksAndLoadsThePressedOneAsTheEditorsTrackAndNewClears()
	{
		SaveAs("alpha");
		Keys("Escape\nSpace", 20);
		SaveAs("beta");
		Menu(4);
		TrackEditorLoadDialog load = Dialog<TrackEditorLoadDialog>();
		// Only the active buttons count; they list the saved tracks as alpha, then beta.
		Assert.Equal(new[] { "alpha", "beta" }, Array.ConvertAll(Array.FindAll(load.levelButtons, b => b.activeSelf), b => b.GetComponent<GUIItem>().contentText.text));

		// Loading alpha brings back its single piece and returns to the editor with its menu
		// dialog active.
		Keys("DownArrow\nReturn", 10);
		Assert.Equal("alpha", SceneEditor.trackName);
		Assert.Equal("alpha", TrackLoadManager.loadedTrackName);
		Assert.Equal(1, Track.manager.trackElementCount);
		Assert.Same(menu.GetComponent<Dialog>(), Display.gui.activeDialog);

		// Button 1 starts a new track: the name is cleared and the track is back to one piece.
		Menu(1);
		Assert.Equal("", SceneEditor.trackName);
		Assert.Equal(1, Track.manager.trackElementCount);
	}

	[Fact]
	public void PracticeOfTheEditedTrackEndsWithTheEndDialogAndItsMedalTimesThenPLeadsBackAndExitToTheMenu()
	{
		Keys("Space", 20);
		// Eight UpArrow presses reach the Checkpoint entry, as the assert below confirms, and
		// Space adds it to the newest piece.
		Keys("Comma\nUpArrow\nUpArrow\nUpArrow\nUpArrow\nUpArrow\nUpArrow\nUpArrow\nUpArrow\nSpace\nPeriod");
		Assert.True(Track.manager.lastElement.HasAttachment(TrackAttachmentType.Checkpoint));
		SaveAs("mine");
		// Button 0 starts practice on the saved track; up to 300 frames of 0.1 s run until the
		// race state is current and loading has finished.
		Menu(0);
		for (int i = 0; i < 300 && !(Game.stateManager.fsm.currentState is GameStateServerRace && !TrackLoadManager.isLoading); i++)
			EngineStandIn.Frame(0.1f);
		Assert.Equal("mine_temp", TrackLoadManager.loadedTrackName);

		Transform trigger = CheckpointElement.checkpoints[0].trigger.transform;
		Vehicle car = Game.playerManager.localPlayers[0].vehicle;
		// The car is put 10 units before the checkpoint trigger and sent through it at 20 units
		// per second.
		car.GetComponent<VehicleRespawner>().Respawn(trigger.position - trigger.forward * 10, trigger.rotation);
		car.rigidbody.velocity = trigger.forward * 20;
		SceneTests.Frames(10);
		Assert.Equal("dialog/practicemedal/title_gold", Dialog<PracticeMedalDialog>().titleText.stringId);
		Keys("Return");
		PracticeEndDialog end = Dialog<PracticeEndDialog>();
		float time = BestTimes.GetBestTime("mine_temp");
		// The end dialog's gold and bronze texts are the best time less 12 and less 18 seconds,
		// formatted as time differences.
		Assert.Equal(StringUtils.GetTimeDiffString(time - 12), end.goldText.staticText);
		Assert.Equal(StringUtils.GetTimeDiffString(time - 18), end.bronzeText.staticText);

		// The second option and then P lead back to the editor; button 5 then exits to the main
		// menu and turns the editor off.
		Keys("DownArrow\nReturn\nP", 10);
		Assert.IsType<GUIState_TrackEditor>(Display.gui.fsm.currentState);
		Assert.IsType<GameStateEditor>(Game.stateManager.fsm.currentState);
		Menu(5);
		Assert.IsType<GUIState_MenuMain>(Display.gui.fsm.currentState);
		Assert.False(SceneEditor.editorActive);
	}
}
