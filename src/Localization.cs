using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Text by string id, one table per language in the resource "localization_&lt;language&gt;"
/// (TextParser format), loaded on first use. Ids name their format arguments after '?', the text
/// holds {0}, {1}... for them.
/// </summary>
public static class Localization {

	public static event System.Action OnLanguageChange;

	public static string[] languages = { "English" };

	private static string _currentLanguage = languages[0];
	public static string currentLanguage {
		get { return _currentLanguage; }
		set {
			_currentLanguage = value;
			if(OnLanguageChange != null) {
				OnLanguageChange();
			}
		}
	}

	private static Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

	private static Dictionary<string, string> GetTable(string language) {
		Dictionary<string, string> table;
		if(!tables.TryGetValue(language, out table)) {
			TextAsset file = Resources.Load("localization_" + language) as TextAsset;
			table = file != null ? TextParser.Parse(file.text) : new Dictionary<string, string>();
			tables[language] = table;
		}
		return table;
	}

	public static string Get(string id) {
		return Get(currentLanguage, id);
	}

	/// <summary>
	/// A missing id is logged and comes back as the id itself.
	/// </summary>
	public static string Get(string language, string id) {
		string text;
		if(GetTable(language).TryGetValue(id, out text)) {
			return text;
		}
		Debug.LogWarning(Console.Format(ConsoleMessageType.Gui, "Missing text '{0}' in {1}", id, language));
		return id;
	}

	public static bool Exists(string id) {
		return GetTable(currentLanguage).ContainsKey(id);
	}
}
