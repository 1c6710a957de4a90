// Stand-in for UnityEngine (the Unity engine, not rebuilt): player preferences kept in memory; Save writes them to a file.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();
		static bool loaded;
		// read back on first use from the file Save writes, as a new start of the game finds them
		internal static Dictionary<string, object> values { get { if (!loaded) Load(); return store; } }
		internal static void Unload() { store.Clear(); loaded = false; }
		static void Load()
		{
			loaded = true;
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
			if (!File.Exists(file)) return;
			foreach (var p in File.ReadAllLines(file).Select(l => l.Split('\t', 3)).Where(p => p.Length == 3))
				store[p[0]] = p[1] == "Int32" ? int.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture) : p[1] == "Single" ? float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture) : (object)p[2].Replace("\\n", "\n");
		}
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value ?? "";
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();
		/// <summary>
		/// Only this call writes the file. Unity also writes preferences when the application
		/// quits.
		/// </summary>
		public static void Save()
		{
			var lines = values.OrderBy(p => p.Key).Select(p => p.Key + "\t" + p.Value.GetType().Name + "\t" + System.Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture).Replace("\n", "\\n"));
			File.WriteAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), lines);
		}
	}
}
