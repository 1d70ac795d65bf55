/// <summary>
/// Addresses as "host:port" text.
/// </summary>
public static class NetworkUtils {

	public static string GetAddress(string host, int port) {
		return host + ":" + port;
	}

	/// <summary>
	/// Without a port the server's default listen port is given. False when the port is not a
	/// number.
	/// </summary>
	public static bool GetHostAndPortFromAddress(string address, out string host, out int port) {
		string[] parts = address.Trim().Split(':');
		host = parts[0];
		port = GameConfig.defaultServerPortStart;
		return parts.Length == 1 || (parts.Length == 2 && int.TryParse(parts[1], out port));
	}

	/// <summary>
	/// An IPv4 address, e.g. "127.0.0.1", with an optional port from 1 to 65535.
	/// </summary>
	public static bool IsValidAddress(string address) {
		string host;
		int port;
		if(!GetHostAndPortFromAddress(address, out host, out port) || port < 1 || port > 65535) {
			return false;
		}
		string[] numbers = host.Split('.');
		int number;
		foreach(string n in numbers) {
			if(!int.TryParse(n, out number) || number < 0 || number > 255 || n.Length > 3) {
				return false;
			}
		}
		return numbers.Length == 4;
	}
}
