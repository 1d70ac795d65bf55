/*
 * Bootstraps the game on Awake. It sets up console logging from config, initialises serialization
 * and caps the frame rate at 60 in batch mode. It then applies a one-time quality change and
 * publishes the child manager components as static fields.
 */
using UnityEngine;

public class Game : uLink.MonoBehaviour {

	public static ChatManager chat;
	public static NetworkManager network;
	public static PlayerManager playerManager;
	public static StateManager stateManager;
	public static GameModeManager gameModeManager;
	public static ServerListManager serverList;
	public static PingChecker ping;
	public static StyleManager styleManager;

	void Awake() {

		// enable debugging
		Console.logFile = GameConfig.logFile;
		Console.logEnabled = GameConfig.logEnabled;
		Console.Initialize();
		
		SerializationHelper.Init();

		if(StartupOptions.batchmode) {
			Application.targetFrameRate = 60;
		}

		// The PlayerPrefs flag limits this to the first run; the level chosen is the
		// third-from-last named quality level.
		if(!PlayerPrefs.HasKey("QualitySettingsResetted")) {
			PlayerPrefs.SetInt("QualitySettingsResetted", 1);
			
			QualitySettings.SetQualityLevel(QualitySettings.names.Length-3);
		}
		
		network = GetComponentInChildren<NetworkManager>();
		playerManager = GetComponentInChildren<PlayerManager>();
		stateManager = GetComponentInChildren<StateManager>();
		gameModeManager = GetComponentInChildren<GameModeManager>();
		chat = GetComponentInChildren<ChatManager>();
		serverList = GetComponentInChildren<ServerListManager>();
		ping = GetComponentInChildren<PingChecker>();
		styleManager = GetComponentInChildren<StyleManager>();
	}
}
