/// <summary>
/// Loads "config_lobby" once, on first access, and exposes lobby settings. masterListenPort is
/// parsed with int.Parse, so a non-numeric value throws.
/// </summary>
public static class LobbyConfig
{
	private static ConfigData _data;

	private static ConfigData data
	{
		get
		{
			if (_data == null)
			{
				_data = new ConfigData("config_lobby");
			}

			return _data;
		}
	}

	public static int masterListenPort
	{
		get { return int.Parse(data["MASTER_LISTEN_PORT"]); }
	}

	public static string instanceManagerAddress
	{
		get { return data["MASTER_INSTANCEMANAGER_ADDRESS"]; }
	}
}
