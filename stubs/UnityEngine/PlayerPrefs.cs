// Stand-in for UnityEngine.PlayerPrefs (Unity 4): keys kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		// One "key=value" line each; read again when the folder changes.
		static Dictionary<string, string> Values()
		{
			if (values != null && loadedFrom == file) return values;
			loadedFrom = file;
			values = new Dictionary<string, string>();
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
				{
					int eq = line.IndexOf('=');
					if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
				}
			return values;
		}

		public static bool HasKey(string key) { return Values().ContainsKey(key); }

		public static int GetInt(string key, int defaultValue)
		{
			string s;
			int v;
			return Values().TryGetValue(key, out s) && int.TryParse(s, out v) ? v : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static void SetInt(string key, int value)
		{
			Values()[key] = value.ToString();
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values()) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(file, lines);
		}
	}
}
