using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	class TestMode : GameMode
	{
		/// <summary>
		/// The mode's server side is the empty TestModeServer, so it adds nothing beyond
		/// GameModeServer.
		/// </summary>
		void Awake() { serverClass = typeof(TestModeServer); }
	}

	class TestModeServer : GameModeServer { }

	public PlayerTests()
	{
		EngineStandIn.Reset();
		GameObject playerPrefab = EngineStandIn.MakePrefab("Player");
		playerPrefab.AddComponent<Player>();
		Game.playerManager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
		Game.playerManager.playerPrefab = playerPrefab;
	}

	[Fact]
	public void SpawnedPlayersAreLocalWithTheirOwnIdsAndLeaveTheListsWhenDestroyed()
	{
		PlayerManager manager = Game.playerManager;
		manager.SpawnPlayerObject();
		manager.SpawnPlayerObject();
		Player first = manager.players[0], second = manager.players[1];

		Assert.Equal(new[] { first, second }, manager.localPlayers);
		Assert.Equal(new[] { 0, 1 }, new[] { first.localId, second.localId });
		Assert.NotEqual(first.info.color, second.info.color);

		manager.DestroyPlayerObject(first);
		Assert.Equal(new[] { second }, manager.players);
		manager.SpawnPlayerObject();
		// The destroyed player's localId 0 is free again, so the new player takes it instead of 2.
		Assert.Equal(0, manager.players[1].localId);

		// Destroyed without the cleanup step, as when a remote owner disconnects.
		Object.Destroy(second.gameObject);
		// One frame lets the destruction take effect, and the manager must then drop the player
		// from both lists by itself.
		EngineStandIn.Frame(0.1f);
		Assert.Single(manager.players);
		Assert.Single(manager.localPlayers);
	}

	[Fact]
	public void OfflineMatchWaitsForItsPlayerThenPreparesAndCountsDown()
	{
		GameObject game = new GameObject("Game");
		Game.stateManager = game.AddComponent<StateManager>();
		Game.network = game.AddComponent<NetworkManager>();
		Game.gameModeManager = game.AddComponent<GameModeManager>();
		Track.manager = game.AddComponent<TrackManager>();
		Track.builder = EngineStandIn.MakePrefab("Builder").AddComponent<TrackBuilder>();
		GameObject modePrefab = EngineStandIn.MakePrefab("Mode");
		TestMode mode = modePrefab.AddComponent<TestMode>();
		mode.type = GameModeType.Free;
		mode.showIntro = false;
		Game.gameModeManager.prefabs = new[] { modePrefab };
		List<string> states = new List<string>();
		// Every state change is recorded by name so the order of states can be asserted.
		Game.stateManager.OnServerEvent += e => { if (e.type == StateEventType.StateChange) states.Add(e.content); };
		EngineStandIn.Frame(0.1f);

		Game.stateManager.CleanupAndStart(() => Game.gameModeManager.SetGameMode(GameModeType.Free));
		for (int i = 0; i < 5; i++)
			EngineStandIn.Frame(0.1f);
		// With no player yet the flow stops at WaitingForPlayers.
		Assert.Equal(new[] { "GameStateServerWaitingForGameMode", "GameStateServerGameModeCreateScene", "GameStateServerWaitingForPlayers" }, states);

		Game.playerManager.SpawnPlayerObject();
		// Two frames, one for each of the two changes expected once a player exists.
		EngineStandIn.Frame(0.1f);
		EngineStandIn.Frame(0.1f);
		Assert.Equal(new[] { "GameStateServerPrepareForGame", "GameStateServerRaceCountdown" }, states.GetRange(3, states.Count - 3));
		Assert.True(Game.stateManager.HasCountdownStarted);
	}
}
