// Stand-in for UnityEngine (the Unity engine, not rebuilt): the host entry that the player and tests use to run frames and feed input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static void Step(float deltaTime) => Runtime.Frame(deltaTime);
		public static void RegisterScene(string name, Action build)
		{
			int i = SceneManager.registered.FindIndex(r => r.name == name);
			if (i >= 0) SceneManager.registered[i] = (name, build); else SceneManager.registered.Add((name, build));
		}
		public static void RegisterPrefab(string path, Func<GameObject> build) => Resources.Register(path, build);
		public static void RegisterAsset(string path, Func<Object> build) => Resources.Register(path, build);

		static string root;
		public static string AssetsRoot { get => root ??= FindAssets(); set => root = value; }
		static string FindAssets()
		{
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return Path.Combine(d.FullName, "src", "Assets");
			return Path.GetFullPath("Assets");
		}
		static string dataPath;
		public static string DataPath { get => dataPath ?? AssetsRoot; set => dataPath = value; } // Application.dataPath (default AssetsRoot)
		static string persistent;
		public static string PersistentDataPath
		{
			// Unlike Unity, whose persistent data path includes the company and product names,
			// this uses a fixed folder under the local application data folder, or under the temp
			// folder when that path is empty.
			get => persistent ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) is var l && l != "" ? l : Path.GetTempPath(), "TacticalSniper");
			set => persistent = value;
		}
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage Language { get; set; } = SystemLanguage.English;
		public static string Version { get; set; } = "1.0";
		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool QuitRequested { get; internal set; }

		public static void Reset()
		{
			Runtime.Reset();
			SceneManager.Reset();
			PlayerPrefs.Unload();
			Time.Reset();
			Input.Reset();
			Screen.SetResolution(1920, 1080, true);
			Resources.ResetAssets();
			QuitRequested = false;
			dataPath = null;
			Gizmos.Drawn.Clear();
		}
		public static void SetKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
		public static void SetMouse(Vector3 position, int button, bool down) { Input.mouse = position; SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetTouches(params Touch[] touches) => Input.touchList = touches ?? new Touch[0];
		public static void SetAxis(string name, float value) => Input.axes[name] = value;
		public static IEnumerable<KeyValuePair<string, object>> Prefs => PlayerPrefs.values.OrderBy(p => p.Key, StringComparer.Ordinal).ToArray();
		public static IEnumerable<GameObject> SceneObjects => Runtime.SceneObjects().ToArray();
	}
}
