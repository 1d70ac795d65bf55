using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings read from the resource of that name (TextParser format); keys given on the command line
/// with -config override the file's.
/// </summary>
public class ConfigData {

	private Dictionary<string, string> values;

	public ConfigData(string name) {
		TextAsset file = Resources.Load(name) as TextAsset;
		values = file != null ? TextParser.Parse(file.text) : new Dictionary<string, string>();
		if(file == null) {
			Debug.LogError(Console.Format(ConsoleMessageType.Game, "Config '{0}' not found", name));
		}

		if(StartupOptions.config != null) {
			foreach(KeyValuePair<string, string> pair in TextParser.Parse(StartupOptions.config)) {
				values[pair.Key] = pair.Value;
			}
		}
	}

	/// <summary>
	/// Null for a missing key.
	/// </summary>
	public string this[string key] {
		get {
			string value;
			values.TryGetValue(key, out value);
			return value;
		}
	}

	/// <summary>
	/// "true" or "1" in any case; anything else, null included, is false.
	/// </summary>
	public static bool ParseBool(string value) {
		return value != null && (value.Trim().ToLower() == "true" || value.Trim() == "1");
	}
}
