using UnityEngine;
using System.IO;
using System.Text.Json;

/// <summary>
/// Local save files under Application.persistentDataPath, written as JSON of the object's public
/// fields.
/// </summary>
public static class PersistentData {

	private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	private static string GetPath(string fileName) {
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	/// <summary>
	/// The default of T when the file is missing or unreadable.
	/// </summary>
	public static T Load<T>(string fileName) {
		try {
			return JsonSerializer.Deserialize<T>(File.ReadAllText(GetPath(fileName)), options);
		} catch(System.Exception e) {
			Debug.Log(Console.Format(ConsoleMessageType.Database, "Could not load '{0}': {1}", fileName, e.Message));
			return default(T);
		}
	}

	public static void Save(string fileName, object data) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(GetPath(fileName), JsonSerializer.Serialize(data, data.GetType(), options));
	}

	public static void Delete(string fileName) {
		File.Delete(GetPath(fileName));
	}
}
