/*
 * Builds the Game prefab tree: the Game component, each manager on a named child, and the style
 * manager with a white default style. Every game mode prefab comes from Mode<T>, which names it
 * after its type and gives it a NetworkView and a Timer; Tutorial, Practice and Collector then
 * adjust theirs. The player prefab carries one vehicle prefab from VehicleSceneBuilder.
 */
using UnityEngine;

/// <summary>
/// The Game root with its managers and the style, the game mode prefabs and the player prefab.
/// </summary>
public static class GameSceneBuilder
{
	public static GameObject Build()
	{
		GameObject game = EngineStandIn.MakePrefab("Game");
		game.AddComponent<Game>();
		SceneBuilder.Child<NetworkManager>(game, "Network");
		PlayerManager players = SceneBuilder.Child<PlayerManager>(game, "Players");
		players.playerPrefab = Player();
		SceneBuilder.Child<StateManager>(game, "States");
		// The seven mode prefabs are listed in this order.
		SceneBuilder.Child<GameModeManager>(game, "GameModes").prefabs = new GameObject[] {
			Mode<WaitingForPlayersMode>(GameModeType.WaitingForPlayers).gameObject,
			Mode<FreeGameMode>(GameModeType.Free).gameObject,
			Tutorial(),
			Practice(),
			Mode<SnakeGameMode>(GameModeType.Snake).gameObject,
			Mode<PingPongGameMode>(GameModeType.PingPong).gameObject,
			Collector()
		};
		SceneBuilder.Child<ChatManager>(game, "Chat").gameObject.AddComponent<uLink.NetworkView>();
		SceneBuilder.Child<ServerListManager>(game, "ServerList");
		SceneBuilder.Child<PingChecker>(game, "Ping");

		StyleManager styles = SceneBuilder.Child<StyleManager>(game, "Styles");
		styles.setStyle = SceneBuilder.Child<Style>(styles.gameObject, "Default");
		// The default style's light and rock colours are both white.
		styles.setStyle.lightColor = styles.setStyle.rockColor = Color.white;
		return game;
	}

	static GameObject Player()
	{
		GameObject prefab = EngineStandIn.MakePrefab("Player");
		prefab.AddComponent<Player>().vehiclePrefabs = new GameObject[] { VehicleSceneBuilder.Build() };
		return prefab;
	}

	static T Mode<T>(GameModeType type) where T : GameMode
	{
		// The enum name gives the prefab name; for example, GameModeType.Snake gives "SnakeMode".
		GameObject prefab = EngineStandIn.MakePrefab(type + "Mode");
		prefab.AddComponent<uLink.NetworkView>();
		prefab.AddComponent<Timer>();
		T mode = prefab.AddComponent<T>();
		mode.type = type;
		return mode;
	}

	static GameObject Tutorial()
	{
		TutorialGameMode mode = Mode<TutorialGameMode>(GameModeType.Tutorial);
		mode.allowsGameModeChange = false;
		mode.goalPrefab = EngineStandIn.MakePrefab("TutorialGoal");
		CameraSettings camera = SceneBuilder.Child<CameraSettings>(mode.goalPrefab, "Camera");
		camera.cameraLookAt = mode.goalPrefab.transform;
		camera.cameraPosition = SceneBuilder.Child<Transform>(camera.gameObject, "Position");
		// The tutorial goal's camera looks at the goal root from 100 up and 300 back.
		camera.cameraPosition.localPosition = new Vector3(0, 100, -300);
		return mode.gameObject;
	}

	/// <summary>
	/// The track comes from a file, so the builder stays off; one player races the clock.
	/// </summary>
	static GameObject Practice()
	{
		PracticeGameMode mode = Mode<PracticeGameMode>(GameModeType.Practice);
		mode.enableBuilderOnStartup = false;
		mode.allowsGameModeChange = false;
		mode.showRanking = false;
		mode.largeTimer = true;
		return mode.gameObject;
	}

	/// <summary>
	/// The goal: a trigger to collect it, an activation trigger passed on to it, and particles.
	/// </summary>
	static GameObject Collector()
	{
		CollectorGameMode mode = Mode<CollectorGameMode>(GameModeType.Collector);
		mode.scoreSound = SceneBuilder.clip;
		GameObject goal = mode.goalPrefab = EngineStandIn.MakePrefab("CollectorGoal");
		goal.AddComponent<uLink.NetworkView>();
		goal.AddComponent<SphereCollider>().isTrigger = true;
		// Collecting the goal depends on this trigger of radius 30 on the goal itself.
		goal.GetComponent<SphereCollider>().radius = 30;
		goal.AddComponent<CollectorGoal>().activateObject = SceneBuilder.Child<Transform>(goal, "Active").gameObject;
		SphereCollider activate = SceneBuilder.Child<SphereCollider>(goal, "ActivateTrigger");
		activate.isTrigger = true;
		// At radius 60 the activation trigger is wider than the collect trigger, and entering it
		// calls OnActivateTriggerEnter on the goal through the redirect.
		activate.radius = 60;
		TriggerRedirect redirect = activate.gameObject.AddComponent<TriggerRedirect>();
		redirect.target = goal;
		redirect.method = "OnActivateTriggerEnter";
		SceneBuilder.Child<ParticleEmitter>(goal, "Particles").gameObject.AddComponent<ParticleAnimator>();
		return mode.gameObject;
	}
}
