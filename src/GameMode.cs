/*
 * Base class for game modes, holding inspector flags that shape a match plus the types used for
 * its server logic and settings GUI. InitGameMode_RPC runs on each peer: it takes the Timer
 * component, adds a serverClass component only on the server or when offline, applies the builder
 * startup flag, then hands the mode to the game mode manager. OnCleanupBeforeDestroy_RPC lets
 * components handle Server_CleanupBeforeDestroy before the manager destroys the mode.
 */
using UnityEngine;
using System;

public abstract class GameMode : uLink.MonoBehaviour {

	internal TimerSource timerSource;
	
	public bool largeTimer = false;
	public bool useCountdown = true;
	public bool showRanking = true;
	public bool disableWalls = false;
	public bool enableBuilderOnStartup = true;
	public bool allowsGameModeChange = true;
	public bool allowsRestart = true;
	public bool vehicleWingsEnabled = true;
	public bool showIntro = true;

	public GameModeType type;

	public GameModeServer server { get; protected set; }
	public Timer timer { get; protected set; }
	
	public Type serverClass;
	public Type settingsClass;

	public static Transform lastSpawnedTarget = null;
	
	public string localizationPrefix {
		get {
			// E.g. a type named Foo gives GAME_MODE/FOO/.
			return "GAME_MODE/"+type.ToString().ToUpper()+"/";
		}
	}

	public virtual float GetProgress() {
		return 0;
	}
	
	public virtual float GetMaxScore() {
		return -1;
	}

	public virtual string GetTitleStringId() {
		return "gamemode/"+type.ToString().ToLower();
	}
	
	public virtual string GetSubtitleStringId() {
		return "gamemode/"+type.ToString().ToLower()+"_text";
	}
	
	public bool HasSettingsGUI {
		get {
			return settingsClass!=null;
		}
	}
	
	[RPC]
	public virtual void InitGameMode_RPC() {
		
		timer = gameObject.GetComponent<Timer>();
		
		if(uLink.Network.isServer || uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
			server = gameObject.AddComponent(serverClass) as GameModeServer;
		}
		
		Track.builder.EnableBuilder(enableBuilderOnStartup);
		
		Debug.Log(Console.Format(ConsoleMessageType.Game, "Set Game Mode: "+type));
		Game.gameModeManager.Internal_InitGameMode(this);
	}
	
	[RPC]
	public virtual void OnCleanupBeforeDestroy_RPC() {

		SendMessage("Server_CleanupBeforeDestroy", SendMessageOptions.DontRequireReceiver);
		
		
		Game.gameModeManager.Internal_DestroyGameMode(this);
	}
}
