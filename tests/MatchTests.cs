/*
 * Plays the Snake, PingPong and Collector modes offline, plus the pause menu's mode change,
 * through the built scene. The tests check scores, messages, rounds, and the end and restart of a
 * match. Console output is captured into log for the asserts; Dispose restores it and clears
 * TestScene.isTest. Play starts a game as the practice menu does and runs frames until the race
 * state. RunUntil steps frames until a given state, and DriveThrough and PassGate carry the car
 * through a trigger or the track's gate.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game modes and the match cycle offline, through the scene the program builds; the game's own
// test flag skips the intro and the countdown.
public class MatchTests : IDisposable
{
	/// <summary>
	/// Console output goes here from the constructor on, so tests can look for lines the game
	/// prints.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	readonly TextWriter stdout = System.Console.Out;
	Player player;

	public MatchTests()
	{
		EngineStandIn.Reset();
		EngineStandIn.persistentDataPath = Path.Combine(Path.GetTempPath(), "match-tests");
		SceneBuilder.Build();
		SceneTests.Frames(3);
		System.Console.SetOut(log);
	}

	public void Dispose()
	{
		System.Console.SetOut(stdout);
		TestScene.isTest = false;
		EngineStandIn.Reset();
	}

	/// <summary>
	/// As Play > Practice > Build starts its game: a player, then the mode; runs to the race and
	/// until the track is built.
	/// </summary>
	T Play<T>(GameModeType type) where T : GameMode
	{
		TestScene.isTest = true;
		// The callback spawns the player before it sets the game mode.
		Game.stateManager.CleanupAndStart(() =>
		{
			Game.playerManager.SpawnPlayerObject();
			Game.gameModeManager.SetGameMode(type);
		});
		RunUntil<GameStateServerRace>();
		// The queued track building runs before the test takes over.
		TrackScene.BuildQueued();
		player = Game.playerManager.players[0];
		return (T)Game.gameModeManager.currentMode;
	}

	static void RunUntil<T>(float step = 0.5f)
	{
		// At most 100 steps, 50 seconds of game time with the default step, before the assert
		// fails.
		for (int i = 0; i < 100 && !(Game.stateManager.fsm.currentState is T); i++)
			EngineStandIn.Frame(step);
		Assert.IsType<T>(Game.stateManager.fsm.currentState);
	}

	/// <summary>
	/// The car comes up to the trigger along its heading, drives through it and stops.
	/// </summary>
	internal static void DriveThrough(Vehicle car, Transform trigger)
	{
		// Ten units behind the trigger along its forward axis and one up, facing and moving along
		// it at 20 units per second.
		car.transform.position = trigger.position - trigger.forward * 10 + Vector3.up;
		car.transform.rotation = trigger.rotation;
		car.rigidbody.velocity = trigger.forward * 20;
		// Frames of 0.05 s run until the car is 2 units past the trigger plane, at most 20 frames,
		// one second.
		for (int i = 0; i < 20 && Vector3.Dot(car.transform.position - trigger.position, trigger.forward) < 2; i++)
			EngineStandIn.Frame(0.05f);
		// The car is stopped, then one more frame runs with it at rest.
		car.rigidbody.velocity = Vector3.zero;
		EngineStandIn.Frame(0.05f);
	}

	/// <summary>
	/// Once the track end is built, through the gate.
	/// </summary>
	internal static void PassGate(Vehicle car)
	{
		// Waits up to 2 seconds for the builder and its request queue to finish before the gate is
		// driven through.
		for (int i = 0; i < 20 && (Track.builder.isBuilding || Track.queue.requestQueue.Count > 0); i++)
			EngineStandIn.Frame(0.1f);
		SceneTests.Frames(5);
		DriveThrough(car, Track.gate.transform);
	}

	string Message()
	{
		// Empty when no message is showing.
		return player.msg.currentMessage ? player.msg.currentMessage.text : "";
	}

	[Fact]
	public void SnakeScoresEachGatePassEndsAtFiftyAndRestartsTenSecondsLater()
	{
		SnakeGameMode snake = Play<SnakeGameMode>(GameModeType.Snake);
		PassGate(player.vehicle);
		Assert.Equal(1, player.info.score);
		Assert.IsType<GameStateServerRace>(Game.stateManager.fsm.currentState);

		// At 49 the next gate pass reaches the limit of 50.
		player.info.SetScore(49);
		// A second local player whose car is gone neither stops the end's camera and sound nor ranks first.
		Game.playerManager.SpawnPlayerObject();
		// One frame lets the second player come up before its avatar is removed.
		EngineStandIn.Frame(0.1f);
		Game.playerManager.players[1].DestroyAvatar();
		PassGate(player.vehicle);
		Assert.Equal(50, player.info.score);
		Assert.IsType<GameStateServerEndGame>(Game.stateManager.fsm.currentState);
		// The game logs SPIELENDE when the match ends.
		Assert.Contains("SPIELENDE", log.ToString());
		Assert.Equal("You win!", Message());
		Assert.Null(Game.playerManager.players[1].vehicle);
		Assert.DoesNotContain("Exception", log.ToString());

		// After nine seconds the end state still holds.
		EngineStandIn.Frame(9f);
		Assert.IsType<GameStateServerEndGame>(Game.stateManager.fsm.currentState);
		RunUntil<GameStateServerRace>();
		// Unity's null check on the destroyed mode: the restart made a new Snake mode.
		Assert.True(snake == null);
		Assert.Equal(GameModeType.Snake, Game.gameModeManager.currentMode.type);
		Assert.Equal(0, player.info.score);
	}

	[Fact]
	public void PingPongRoundEndsInACheckpointThatScoresAndTurnsTheTrackAndTheLastRoundsEndsTheGame()
	{
		PingPongGameMode pingPong = Play<PingPongGameMode>(GameModeType.PingPong);
		PassGate(player.vehicle);
		float roundStart = Time.time;
		Assert.Equal(0, player.info.score);
		Assert.True(pingPong.timer.isRunning);
		Assert.Empty(CheckpointElement.checkpoints);

		// Thirty seconds later the track is closed with a checkpoint.
		for (int i = 0; i < 60 && CheckpointElement.checkpoints.Count == 0; i++)
			EngineStandIn.Frame(1f);
		// The checkpoint comes between 30 and 60 seconds after the round started.
		Assert.InRange(Time.time - roundStart, 30f, 60f);
		DriveThrough(player.vehicle, CheckpointElement.checkpoints[0].trigger.transform);
		Assert.Equal(1, player.info.score);
		Assert.Equal("You scored!", Message());

		// Six seconds after the score, round 2 starts with the track reversed and the car back at
		// the first piece's spawn point.
		for (int i = 0; i < 6; i++)
			EngineStandIn.Frame(1f);
		Assert.Contains("[Game] Round 2", log.ToString());
		Assert.Equal(TrackDirection.Backward, Track.manager.direction);
		Assert.Equal(VehicleState.Car, player.vehicle.currentState);
		Assert.True(Vector3.Distance(Track.manager.firstElement.spawn.spawnPoints[0].position, player.vehicle.transform.position) < 5);

		// The next pass scores and restarts the clock; in the last round the checkpoint ends the game.
		PassGate(player.vehicle);
		Assert.Equal(2, player.info.score);
		// Round 6 with the timer ended puts the next checkpoint in the last round.
		pingPong.SetRound(6);
		pingPong.timer.End();
		for (int i = 0; i < 20 && CheckpointElement.checkpoints.Count == 0; i++)
			EngineStandIn.Frame(0.5f);
		DriveThrough(player.vehicle, CheckpointElement.checkpoints[0].trigger.transform);
		Assert.Equal(3, player.info.score);
		Assert.IsType<GameStateServerEndGame>(Game.stateManager.fsm.currentState);
		Assert.Equal("You win!", Message());
	}

	[Fact]
	public void CollectorGoalCarriedThroughTheGateScoresAndTheThirdEndsTheGameBeforeTheClock()
	{
		CollectorGameMode collector = Play<CollectorGameMode>(GameModeType.Collector);
		Assert.True(collector.timer.isRunning);
		// The clock starts near 300 seconds and counts down.
		Assert.InRange(collector.timer.currentTime, 290f, 300f);
		VehicleCollector carrier = player.vehicle.GetComponent<VehicleCollector>();

		PassGate(player.vehicle);
		// A gate pass without a goal carried scores nothing.
		Assert.Equal(0, player.info.score);
		for (int point = 1; point <= 3; point++)
		{
			CollectorGoal goal = null;
			// A goal may appear only after some frames, so up to ten half-second frames are tried.
			for (int i = 0; i < 10 && !goal; i++, EngineStandIn.Frame(0.5f))
				goal = UnityEngine.Object.FindObjectOfType<CollectorGoal>();
			DriveThrough(player.vehicle, goal.transform);
			Assert.True(carrier.collectorActivated);

			PassGate(player.vehicle);
			Assert.False(carrier.collectorActivated);
			// The log line has two spaces after the player name and is matched as printed.
			Assert.Contains("[Game] Player Player 1  scores: " + point, log.ToString());
		}
		Assert.IsType<GameStateServerEndGame>(Game.stateManager.fsm.currentState);
		Assert.False(collector.timer.isRunning);
		Assert.Equal("You win!", Message());
	}

	[Fact]
	public void PauseMenusGameModeAsksForAModeAgainAndPlaysTheOneChosen()
	{
		Play<SnakeGameMode>(GameModeType.Snake);
		// Pause > Gamemode, yes.
		EngineStandIn.FeedInput("P\nDownArrow\nwait 0.1\nDownArrow\nwait 0.1\nDownArrow\nReturn\nReturn");
		for (int i = 0; i < 30 && !(Display.gui.activeDialog && Display.gui.activeDialog.GetComponent<GameModeDialog>()); i++)
			EngineStandIn.Frame(0.1f);
		Assert.IsType<GameStateServerWaitingForGameMode>(Game.stateManager.fsm.currentState);
		Assert.Null(Game.gameModeManager.currentMode);

		// Two steps down the mode list pick Collector.
		EngineStandIn.FeedInput("DownArrow\nwait 0.1\nDownArrow\nReturn");
		RunUntil<GameStateServerRace>();
		Assert.Equal(GameModeType.Collector, Game.gameModeManager.currentMode.type);
		Assert.IsType<GUIState_Race>(Display.gui.fsm.currentState);
	}
}
