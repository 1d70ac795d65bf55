/*
 * Reads game settings from the config source named config_game, which is created on first access
 * and then cached. Each property looks up its key on every read and converts it: numbers through
 * int.Parse, which throws on non-numeric text, and switches through ConfigData.ParseBool, while
 * string settings come back raw.
 */
using UnityEngine;

public static class GameConfig {

	private static ConfigData _data;
	
	private static ConfigData data {
		get {
			if(_data == null) {
				// Created lazily, so nothing is read until the first property is used.
				_data = new ConfigData("config_game");
			}
			return _data;
		}
	}

	public static string gameName {
		get {
			return data["NAME"];
		}
	}

	public static int version {
		get {
			return int.Parse(data["VERSION"]);
		}
	}
		
	public static bool masterServerIsDynamic {
		get {
			return ConfigData.ParseBool(data["MASTER_IS_DYNAMIC"]);
		}
	}
	
	public static string masterServerDynamicListUrl {
		get {
			return data["MASTER_DYNAMIC_LIST_URL"];
		}
	}
	
	public static string masterServerStaticAddress {
		get {
			return data["MASTER_STATIC_ADDRESS"];
		}
	}
	
	public static int defaultServerPortStart {
		get {
			return int.Parse(data["SERVER_LISTENPORT_START"]);
		}
	}

	public static int defaultServerPortEnd {
		get {
			return int.Parse(data["SERVER_LISTENPORT_END"]);
		}
	}
	
	public static int defaultMaxPlayers {
		get {
			return int.Parse(data["SERVER_DEFAULT_MAX_PLAYERS"]);
		}
	}

	public static bool autostartLanServer {
		get {
			return ConfigData.ParseBool(data["SERVER_AUTOSTART_LAN"]);
		}
	}
	
	public static bool patcherEnabled {
		get {
			return ConfigData.ParseBool(data["PATCHER"]);
		}
	}


	public static bool logEnabled {
		get {
			return ConfigData.ParseBool(data["LOG"]);
		}
	}

	public static string logFile {
		get {
			return data["LOGFILE"];
		}
	}
	
	/// <summary>
	/// Returned as the raw string rather than parsed like the other switches.
	/// </summary>
	public static string exhibitionModeEnabled {
		get {
			return data["EXHIBITION_MODE"];
		}
	}

	public static int instanceTimeout {
		get {
			return int.Parse(data["INSTANCE_TIMEOUT"]);
		}
	}
}
