// Stand-in for UnityEngine.Resources and TextAsset (Unity 4): files of the Resources folder beside the program, and prefabs.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static partial class Resources
	{
		internal static string folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// A file under Resources/ (path with or without its extension) as a TextAsset, else a prefab of that name.
		public static Object Load(string path)
		{
			string file = Path.Combine(folder, path);
			if (!File.Exists(file))
			{
				string dir = Path.GetDirectoryName(file);
				file = null;
				if (Directory.Exists(dir))
					foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
						if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) { file = f; break; }
			}
			if (file != null)
			{
				TextAsset asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileNameWithoutExtension(file);
				return asset;
			}
			return EngineStandIn.FindPrefab(path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}

	public partial class TextAsset : Object
	{
		byte[] m_Bytes;

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd(); } }

		public override string ToString() { return text; }
	}
}
