/*
 * Builds the Display prefab tree in code: the Display component, its managers as named children,
 * and the GUI last. The camera prefab and the main camera go through the same GameCamera helper,
 * so both carry the same components. Three CameraSettings children give camera poses at fixed
 * offsets. The 1×1 texture made for the camera manager is reused by the minimap. The player HUD
 * prefab is built before the GUI so that it can be handed to the race screen.
 */
using UnityEngine;

/// <summary>
/// The Display root: the managers Display looks up, the main camera with its camera settings, the
/// GUI, and the game camera and HUD prefabs.
/// </summary>
public static class DisplaySceneBuilder
{
	public static GameObject Build()
	{
		GameObject display = EngineStandIn.MakePrefab("Display");
		display.AddComponent<Display>();

		CameraManager cameras = SceneBuilder.Child<CameraManager>(display, "Cameras");
		cameras.cameraPrefab = GameCamera(EngineStandIn.MakePrefab("GameCamera"));
		// The main camera is a GameCamera built in place as the MainCamera child, not an instance
		// of cameraPrefab.
		cameras.mainCamera = GameCamera(SceneBuilder.Child<Transform>(cameras.gameObject, "MainCamera").gameObject).GetComponent<GameCamera>();
		cameras.cameraSettingsMenu = Settings(cameras.gameObject, "Menu", new Vector3(0, 150, -300));
		// Example: the in-game pose puts its Position child 400 up and 400 back from the Ingame
		// object, which its LookAt child sits under.
		cameras.cameraSettingsIngame = Settings(cameras.gameObject, "Ingame", new Vector3(0, 400, -400));
		cameras.cameraSettingsOverview = Settings(cameras.gameObject, "Overview", new Vector3(0, 1000, -200));
		// A 1×1 RGB texture without mipmaps; the minimap below uses this same object for both of
		// its textures.
		cameras.lineTex = new Texture2D(1, 1, TextureFormat.RGB24, false);

		SceneBuilder.Child<LineRenderManager>(display, "Lines");
		AudioManager sound = SceneBuilder.Child<AudioManager>(display, "Sound");
		// The four sound fields all hold the one shared clip.
		sound.startCountdown = sound.endGame = sound.score = sound.changeLeadDir = SceneBuilder.clip;
		SceneBuilder.Child<InputManager>(display, "Input");
		Minimap minimap = SceneBuilder.Child<Minimap>(display, "Minimap");
		minimap.trackMaterial = minimap.miniMapIcon = SceneBuilder.material;
		minimap.standardTexture = minimap.blackTexture = cameras.lineTex;
		SceneBuilder.Child<BoidController>(display, "Boids");
		SceneBuilder.Child<Screenshot>(display, "Screenshot");

		// PlayerHud runs before GUISceneBuilder.Build, because its prefab is passed in for the
		// race screen.
		GUISceneBuilder.Build(display, PlayerHud());
		return display;
	}

	/// <summary>
	/// A game camera: its own settings, a skybox centre, a flash and a compass, and the camera child
	/// with the listener and effects the scripts switch.
	/// </summary>
	static GameObject GameCamera(GameObject go)
	{
		go.AddComponent<CameraSettings>();
		GameCamera gameCamera = go.AddComponent<GameCamera>();
		gameCamera.skyboxCenter = SceneBuilder.Child<Transform>(go, "SkyboxCenter");

		Camera camera = SceneBuilder.Child<Camera>(go, "Camera");
		// Unity's Camera.main finds cameras by this tag, and both the camera prefab and the main
		// camera carry it.
		camera.tag = "MainCamera";
		foreach (System.Type type in new System.Type[] { typeof(AudioListener), typeof(SSAOEffect), typeof(AmplifyMotionEffect), typeof(LineRenderCamera), typeof(ScreenshotCamera) })
			camera.gameObject.AddComponent(type);

		// The name is taken from the camera object, so the prefab gives GameCameraFlash and the
		// main camera gives MainCameraFlash.
		gameCamera.flashPrefab = EngineStandIn.MakePrefab(go.name + "Flash");
		gameCamera.flashPrefab.AddComponent<GUITexture>();

		gameCamera.compassPrefab = EngineStandIn.MakePrefab(go.name + "Compass");
		Compass compass = gameCamera.compassPrefab.AddComponent<Compass>();
		compass.pivot = SceneBuilder.Child<Transform>(compass.gameObject, "Pivot").gameObject;
		// Pivot, Pivot2 and Model are nested, each under the one before.
		compass.pivot2 = SceneBuilder.Child<Transform>(compass.pivot, "Pivot2").gameObject;
		compass.model = SceneBuilder.Child<MeshRenderer>(compass.pivot2, "Model").gameObject;
		return go;
	}

	/// <summary>
	/// Camera settings placed at an offset from this object, looking at it.
	/// </summary>
	static CameraSettings Settings(GameObject parent, string name, Vector3 offset)
	{
		CameraSettings settings = SceneBuilder.Child<CameraSettings>(parent, name);
		settings.cameraLookAt = SceneBuilder.Child<Transform>(settings.gameObject, "LookAt");
		settings.cameraPosition = SceneBuilder.Child<Transform>(settings.gameObject, "Position");
		// Only Position is moved; LookAt stays where Child puts it.
		settings.cameraPosition.localPosition = offset;
		return settings;
	}

	static GameObject PlayerHud()
	{
		GameObject prefab = EngineStandIn.MakePrefab("PlayerHUD");
		PlayerHUD hud = prefab.AddComponent<PlayerHUD>();
		hud.infoMessageNormal = SceneBuilder.Text(prefab, "InfoMessageNormal");
		hud.infoMessageSmall = SceneBuilder.Text(prefab, "InfoMessageSmall");
		hud.timerDisplayLarge = SceneBuilder.Text(prefab, "TimerLarge");
		hud.timerDisplaySmall = SceneBuilder.Text(prefab, "TimerSmall");
		hud.splitscreenRankingItem = SceneBuilder.Text(prefab, "SplitscreenRanking");
		hud.playerRankingContainer = SceneBuilder.Child<Transform>(prefab, "Ranking").gameObject;

		hud.playerRankingItemPrefab = EngineStandIn.MakePrefab("PlayerHUDRankingItem");
		PlayerHUDRankingItem item = hud.playerRankingItemPrefab.AddComponent<PlayerHUDRankingItem>();
		item.nameLabel = SceneBuilder.Text(item.gameObject, "Name");
		// Of the ranking item's children, only the name label gets a MeshRenderer added here.
		item.nameLabel.gameObject.AddComponent<MeshRenderer>();
		item.scoreLabel = SceneBuilder.Text(item.gameObject, "Score");
		item.colorIcon = SceneBuilder.Sprite(item.gameObject, "Color");
		item.statusIcon = SceneBuilder.Sprite(item.gameObject, "Status");

		hud.minimapCamera = SceneBuilder.Child<MinimapCamera>(prefab, "MinimapCamera");
		hud.minimapCamera.gameObject.AddComponent<Camera>().orthographic = true;
		hud.minimapCamera.displayTarget = SceneBuilder.Child<MeshRenderer>(prefab, "Minimap").gameObject;
		// The minimap display target draws with the shared material.
		hud.minimapCamera.displayTarget.renderer.sharedMaterial = SceneBuilder.material;
		return prefab;
	}
}
