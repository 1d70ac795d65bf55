using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Playing on one machine, from the menus of the scene the program builds: free build, the
// tutorials, practice time trials, split screen, the race screen and the pause menu.
public class PlayTests : IDisposable
{
	/// <summary>
	/// Key script shared by three tests; each then waits for the race and expects the track
	/// practice_1, and the waits give the menus time between presses.
	/// </summary>
	const string practiceDrive = "Return\nReturn\nDownArrow\nReturn\nwait 0.2\nReturn\nwait 0.2\nReturn";

	public PlayTests()
	{
		EngineStandIn.Reset();
		// A Guid-named folder per test keeps best times saved by one test from being read by
		// another, and lets Dispose delete the folder whole.
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid());
		// BestTimes keeps its data in a static field that outlives a test instance, so it is
		// nulled here to keep times from an earlier test out of this one.
		typeof(BestTimes).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		SceneBuilder.Build();
		SceneTests.Frames(3);
	}

	public void Dispose()
	{
		// The flag is static and some tests set it, so it is cleared before the next test.
		TestScene.isTest = false;
		EngineStandIn.Reset();
		if (Directory.Exists(EngineStandIn.persistentDataPath))
			Directory.Delete(EngineStandIn.persistentDataPath, true);
		EngineStandIn.persistentDataPath = null;
	}

	/// <summary>
	/// At most 300 frames of step seconds each: 30 simulated seconds at the default step, 150 at
	/// 0.5. The last assert checks done once more, so a condition first met on the final frame
	/// still passes, and one never met fails the test.
	/// </summary>
	static void RunUntil(Func<bool> done, float step = 0.1f)
	{
		for (int i = 0; i < 300 && !done(); i++)
			EngineStandIn.Frame(step);
		Assert.True(done());
	}

	/// <summary>
	/// Entering the race state is not enough: a track still loading does not count as racing.
	/// </summary>
	static bool Racing()
	{
		return Game.stateManager.fsm.currentState is GameStateServerRace && !TrackLoadManager.isLoading;
	}

	/// <summary>
	/// Index 0 is the keyboard player; the split-screen test reads 1 for the player who joined with
	/// the pad.
	/// </summary>
	static Player Local(int index = 0)
	{
		return Game.playerManager.localPlayers[index];
	}

	static string Message()
	{
		MessageList.Message message = Local().msg.currentMessage;
		// An empty string stands for no message, so tests can compare the result directly.
		return message ? message.text : "";
	}

	/// <summary>
	/// The car put by the respawner 10 before the trigger, running through it at 20.
	/// </summary>
	static void DriveThrough(Transform trigger)
	{
		Vehicle car = Local().vehicle;
		car.GetComponent<VehicleRespawner>().Respawn(trigger.position - trigger.forward * 10, trigger.rotation);
		car.rigidbody.velocity = trigger.forward * 20;
		for (int i = 0; i < 20; i++)
			EngineStandIn.Frame(0.05f);
	}

	/// <summary>
	/// Each call starts again at checkpoint 0, so PassCheckpoints(1) followed by
	/// PassCheckpoints(Count) drives the first checkpoint twice.
	/// </summary>
	static void PassCheckpoints(int count)
	{
		for (int i = 0; i < count; i++)
			DriveThrough(CheckpointElement.checkpoints[i].trigger.transform);
	}

	static T Dialog<T>() where T : Component
	{
		// Null when no dialog is up or the active one lacks T; as a Func<bool> condition this
		// reads as false until the dialog is there.
		return Display.gui.activeDialog ? Display.gui.activeDialog.GetComponent<T>() : null;
	}

	[Fact]
	public void PracticeBuildRacesOnAGeneratedTrackAfterTheTitleAndTheCountdown()
	{
		EngineStandIn.FeedInput("Return\nReturn\nDownArrow\nwait 0.1\nDownArrow\nwait 0.1\nDownArrow\nReturn");
		// Passing true also finds inactive objects, so the race screen is found before it is
		// shown.
		GUIState_Race race = Display.gui.GetComponentsInChildren<GUIState_Race>(true)[0];
		RunUntil(() => Display.gui.fsm.currentState == race && race.title.activeSelf);
		Assert.Equal("gamemode/free", race.titleText.stringId);
		Assert.False(race.hudContainer.activeSelf);
		Assert.Equal(GameModeType.Free, Game.gameModeManager.currentMode.type);
		Assert.Equal(VehicleState.Freeze, Local().vehicle.currentState);

		// The title shows first; once the countdown's "3" is up the title is gone, and the car
		// stays frozen until racing begins.
		RunUntil(() => Message() == "3");
		Assert.False(race.title.activeSelf);
		RunUntil(Racing);
		Assert.Equal(Localization.Get("race/go"), Message());
		Assert.Equal(VehicleState.Car, Local().vehicle.currentState);
		PlayerHUD hud = Assert.Single(race.hudContainer.GetComponentsInChildren<PlayerHUD>());
		Assert.Same(Local(), hud.player);
		Assert.True(race.hudContainer.activeSelf);
		Assert.True(Local().playerCamera.gameObject.activeSelf);
		Assert.False(Display.cameraManager.mainCamera.gameObject.activeSelf);
		// The start and three generated pieces, the gate open on the last, rocks and boosts about.
		Assert.Equal(4, Track.manager.trackElementCount);
		Assert.True(Track.builder.builderEnabled);
		Assert.True(TrackUtils.GetNormalizedPositionOnTrackElement(Track.gate.transform.position, Track.manager.lastElement) > 0.7f);
		Assert.NotEmpty(Track.environment.objects);
	}

	[Fact]
	public void LearnDriveEndsAtTheLastCheckpointAndLeadsOnToFlyAndThenBuild()
	{
		TestScene.isTest = true;
		EngineStandIn.FeedInput("Return\nReturn\nReturn\nReturn");
		RunUntil(Racing);
		Assert.Equal("tutorial_drive", TrackLoadManager.loadedTrackName);
		Assert.Equal("Use arrow keys to drive", Message());

		// Passing every checkpoint of tutorial_drive ends it and loads tutorial_fly.
		PassCheckpoints(CheckpointElement.checkpoints.Count);
		Assert.Equal("Nice !", Message());
		RunUntil(() => TrackLoadManager.loadedTrackName == "tutorial_fly" && Racing());
		Assert.Equal("Get speed and hold space to fly", Message());

		// Space is held for 1.2 seconds of fed input so the car flies long enough to move the
		// tutorial to its next message.
		EngineStandIn.FeedInput("hold Space\nwait 1.2\nrelease Space");
		RunUntil(() => Message() != "Get speed and hold space to fly");
		Assert.Equal("Hold \"down\" arrow while flying to gain height", Message());
		PassCheckpoints(CheckpointElement.checkpoints.Count);
		Assert.Equal("Nice !", Message());

		RunUntil(() => Racing() && (Game.gameModeManager.currentMode as TutorialGameMode).tutorialType == TutorialType.Build);
		Assert.False(Local().vehicle.wingsEnabled);
		TrackScene.BuildQueued();
		Assert.Equal(5, Track.manager.trackElementCount);
		Assert.Equal(TrackShapeType.MediumWall, Track.manager.lastElement.trackData.endShape);
	}

	[Fact]
	public void PracticeRunSavesItsTimeShowsTheMedalWonAndNextLoadsTheNextTrack()
	{
		EngineStandIn.FeedInput(practiceDrive);
		// Half-second steps give the 300-frame limit 150 simulated seconds for the menus and the
		// track load.
		RunUntil(Racing, 0.5f);
		Assert.Equal("practice_1", TrackLoadManager.loadedTrackName);
		Assert.False(Local().vehicle.wingsEnabled);

		PassCheckpoints(1);
		// With no saved best time the first checkpoint shows its count out of four; the respawn
		// test, which has a saved time, gets a time difference instead.
		Assert.Equal("1/4", Message());
		PassCheckpoints(CheckpointElement.checkpoints.Count);
		float time = Local().timer.currentTime;
		Assert.Equal(time, BestTimes.GetBestTime("practice_1"));
		// One time is saved per checkpoint, four for practice_1.
		Assert.Equal(4, BestTimes.GetBestTimeCheckpoints("practice_1").Length);
		Assert.Equal(MedalType.Gold, BestTimes.GetMedal("practice_1"));
		Assert.Equal("dialog/practicemedal/title_gold", Dialog<PracticeMedalDialog>().titleText.stringId);

		// Return closes the medal dialog, and the end dialog with the run's time takes its place.
		EngineStandIn.FeedInput("Return");
		SceneTests.Frames(2);
		Assert.Equal("dialog/practiceend/new_personal_best", Dialog<PracticeEndDialog>().messageText.stringId);
		Assert.Equal(StringUtils.GetTimeString(time), Dialog<PracticeEndDialog>().timeText.staticText);

		EngineStandIn.FeedInput("Return");
		RunUntil(() => TrackLoadManager.loadedTrackName == "practice_2" && Racing(), 0.5f);
		Assert.Equal(0, Local().timer.currentTime, 0);
	}

	[Fact]
	public void MedalIsTheBestOneTheTimeBeatsAndOnlyABetterOneIsNew()
	{
		// The medal times run from bronze at index 0 to gold at index 2; a time equal to a limit
		// wins that medal, and 0.01 more drops it one medal.
		float[] medals = TrackLoadManager.GetDataFromResources("practice_1").medalTimes;
		Assert.Equal(MedalType.Gold, BestTimes.GetMedal(medals[2], medals));
		Assert.Equal(MedalType.Silver, BestTimes.GetMedal(medals[2] + 0.01f, medals));
		Assert.Equal(MedalType.Bronze, BestTimes.GetMedal(medals[0], medals));
		Assert.Equal(MedalType.None, BestTimes.GetMedal(medals[0] + 0.01f, medals));

		Assert.True(BestTimes.IsNewMedal("practice_1", medals[0]));
		// A saved time of medals[1] holds silver: a faster time still inside silver is not a new
		// medal, while reaching gold is.
		BestTimes.SaveBestTime("practice_1", new float[] { medals[1] });
		Assert.False(BestTimes.IsNewMedal("practice_1", medals[1] - 0.5f));
		Assert.True(BestTimes.IsNewMedal("practice_1", medals[2]));
	}

	[Fact]
	public void RespawnRestartsThePracticeRoundAndASlowerRunKeepsTheBestTime()
	{
		// Saved checkpoint times of 4, 8, 12 and 16 seconds: the first split is compared with 4,
		// and 16 is the best whole time to beat.
		BestTimes.SaveBestTime("practice_1", new float[] { 4, 8, 12, 16 });
		EngineStandIn.FeedInput(practiceDrive);
		RunUntil(Racing, 0.5f);
		PassCheckpoints(1);
		Assert.Equal(StringUtils.GetTimeDiffStringShort(Local().timer.GetSavedTimes()[0] - 4), Message());

		// Backspace respawns the car at the first spawn point, frozen, with the score back at 0.
		EngineStandIn.FeedInput("Backspace");
		EngineStandIn.Frame(0.05f);
		Transform start = Track.manager.firstElement.spawn.spawnPoints[0];
		Assert.True(Vector3.Distance(start.position, Local().vehicle.transform.position) < 0.01f);
		Assert.Equal(VehicleState.Freeze, Local().vehicle.currentState);
		Assert.Equal(0, Local().info.score);
		// Waiting past 16 seconds makes this run slower than the saved best, so that best must be
		// kept.
		RunUntil(() => Local().timer.currentTime > 16);

		PassCheckpoints(CheckpointElement.checkpoints.Count);
		Assert.Equal(16, BestTimes.GetBestTime("practice_1"));
		Assert.Equal("dialog/practiceend/race_time", Dialog<PracticeEndDialog>().messageText.stringId);
	}

	[Fact]
	public void SplitscreenStartsTheChosenModeForTheKeyboardAndThePadThatJoined()
	{
		TestScene.isTest = true;
		// The pad lines plug in a second input device and press its buttons in the split-screen
		// lobby.
		EngineStandIn.FeedInput("Return\nDownArrow\nwait 0.1\nDownArrow\nwait 0.1\nDownArrow\nReturn\npad 1 plug\nReturn\npad 1 Button0\npad 1 Button1");
		SceneTests.Frames(12);
		GUIState_MenuPlaySplitscreen lobby = Display.gui.fsm.currentState as GUIState_MenuPlaySplitscreen;
		Assert.False(lobby.joinItem.nextItemDown.gameObject.activeSelf);

		EngineStandIn.FeedInput("pad 1 Button0\nDownArrow\nReturn");
		RunUntil(() => Dialog<GameModeDialog>());
		EngineStandIn.FeedInput("Return");
		RunUntil(Racing);

		Assert.Equal(GameModeType.Snake, Game.gameModeManager.currentMode.type);
		Assert.Equal(new[] { InputManager.inputDevices[0], InputManager.inputDevices[1] }, new[] { Local(0).inputDevice, Local(1).inputDevice });
		// Viewport rects are x, y, width, height from the bottom left: the first player gets the
		// top half, the second the bottom half.
		Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), Local(0).playerCamera.camera.rect);
		Assert.Equal(new Rect(0, 0, 1, 0.5f), Local(1).playerCamera.camera.rect);
		Assert.Equal(2, Display.gui.GetComponentsInChildren<PlayerHUD>().Length);
		Assert.NotNull(Local(1).vehicle);
	}

	[Fact]
	public void PauseInPracticeRestartsTheRoundWithoutAModeChoiceAndLeaveGoesToThePlayMenu()
	{
		EngineStandIn.FeedInput(practiceDrive);
		RunUntil(Racing, 0.5f);
		PassCheckpoints(1);

		EngineStandIn.FeedInput("P");
		SceneTests.Frames(2);
		GUIState_RacePaused paused = Display.gui.fsm.currentState as GUIState_RacePaused;
		// In practice the pause menu offers a restart but no choice of mode.
		Assert.True(paused.restartButton.gameObject.activeSelf);
		Assert.False(paused.gameModeButton.gameObject.activeSelf);
		EngineStandIn.FeedInput("DownArrow\nReturn\nReturn");
		SceneTests.Frames(4);
		Assert.IsType<GUIState_Race>(Display.gui.fsm.currentState);
		Assert.Equal(0, Local().info.score);
		// Precision of one decimal place: the timer is back at about zero after the restart.
		Assert.Equal(0, Local().timer.currentTime, 1);
		Assert.Equal(VehicleState.Freeze, Local().vehicle.currentState);

		// P pauses again; UpArrow then Return and Return leaves the race, and the player list
		// empties.
		EngineStandIn.FeedInput("P\nUpArrow\nReturn\nReturn");
		RunUntil(() => Game.stateManager.fsm.currentState is GameStateMenu);
		Assert.IsType<GUIState_MenuPlay>(Display.gui.fsm.currentState);
		Assert.Empty(Game.playerManager.players);
	}
}
