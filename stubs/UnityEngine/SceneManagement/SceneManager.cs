// Stand-in for UnityEngine.SceneManagement (the Unity engine, not rebuilt): scenes built by host-registered builders, loaded single or additive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		internal Scene(int handle) { this.handle = handle; }
		SceneManager.Data D => SceneManager.Get(handle);
		public string name => D?.name;
		public int buildIndex => D?.index ?? -1;
		public bool IsValid() => D != null;
		public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
		public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
		public override bool Equals(object o) => o is Scene s && s.handle == handle;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		internal sealed class Data { public string name; public int index; public bool loaded; }
		sealed class Pending { public int index; public LoadSceneMode mode; public AsyncOperation op; }
		internal static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
		static readonly Dictionary<int, Data> scenes = new Dictionary<int, Data>();
		static readonly List<Pending> pending = new List<Pending>();
		internal const int DontDestroyHandle = -1;
		static int nextHandle = 1, active, building;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		internal static Data Get(int handle) => scenes.TryGetValue(handle, out var d) ? d : null;
		internal static Scene ByHandle(int handle) => new Scene(handle);
		internal static int TargetHandle
		{
			get
			{
				if (building != 0) return building;
				if (active == 0) active = New("", -1);
				return active;
			}
		}
		static int New(string name, int index) { scenes[nextHandle] = new Data { name = name, index = index, loaded = true }; return nextHandle++; }
		internal static void Reset()
		{
			scenes.Clear(); pending.Clear();
			scenes[DontDestroyHandle] = new Data { name = "DontDestroyOnLoad", index = -1, loaded = true };
			active = building = 0;
		}
		static SceneManager() => Reset();

		public static int sceneCountInBuildSettings => registered.Count;
		public static Scene GetActiveScene() => new Scene(TargetHandleNoBuild());
		static int TargetHandleNoBuild() { if (active == 0) active = New("", -1); return active; }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid() || scene.handle <= 0) return false;
			var old = GetActiveScene(); active = scene.handle;
			return true;
		}
		public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(p => p.Key > 0 && p.Value.loaded && p.Value.name == name).Key);

		static int IndexOf(string name)
		{
			var n = name.Replace('\\', '/');
			int i = registered.FindIndex(r => r.name == n);
			if (i < 0) i = registered.FindIndex(r => r.name == n.Split('/').Last().Replace(".unity", ""));
			if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return i;
		}
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(IndexOf(sceneName), mode);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (sceneBuildIndex < 0) return;
			if (sceneBuildIndex >= registered.Count) { Debug.LogError("Cannot load scene: Invalid scene index " + sceneBuildIndex); return; }
			pending.Add(new Pending { index = sceneBuildIndex, mode = mode });
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(IndexOf(sceneName), mode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= registered.Count) return null;
			var op = new AsyncOperation();
			pending.Add(new Pending { index = sceneBuildIndex, mode = mode, op = op });
			return op;
		}

		internal static void ProcessPending()
		{
			for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
			{
				var p = pending[0];
				if (p.op != null)
				{
					// Progress jumps straight to 0.9 here instead of rising over frames as in
					// Unity.
					p.op.progressValue = 0.9f;
					if (!p.op.allowSceneActivation) return;
				}
				pending.RemoveAt(0);
				Load(p.index, p.mode);
				if (p.op != null) Raise(p.op.Complete);
			}
		}
		static void Raise(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
		static void Load(int index, LoadSceneMode mode)
		{
			var (name, build) = registered[index];
			if (mode == LoadSceneMode.Single)
			{
				foreach (var h in scenes.Keys.Where(k => k > 0 && scenes[k].loaded).ToArray())
				{
					foreach (var g in Runtime.SceneObjects().Where(g => g.transform.parent == null && g.sceneHandle == h).ToArray()) Runtime.DestroyNow(g);
					scenes[h].loaded = false;
					Raise(() => sceneUnloaded?.Invoke(new Scene(h)));
					scenes.Remove(h);
				}
			}
			int handle = New(name, index);
			if (mode == LoadSceneMode.Single) active = handle;
			building = handle;
			Runtime.BeginDefer();
			// The scene's contents come from running the registered builder, where Unity
			// deserializes the scene asset; an exception there is logged and the scene still
			// counts as loaded.
			try { build?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building = 0; Runtime.EndDefer(); }
			Raise(() => sceneLoaded?.Invoke(new Scene(handle), mode));
			Runtime.SendAll("OnLevelWasLoaded", index);
		}
	}

	public static class SceneUtility
	{
		/// <summary>
		/// Compares only the file name without extension with the registered names, whereas Unity
		/// matches the scene's full path in the build settings.
		/// </summary>
		public static int GetBuildIndexByScenePath(string scenePath) =>
			SceneManager.registered.FindIndex(r => r.name == System.IO.Path.GetFileNameWithoutExtension(scenePath.Replace('\\', '/')));
	}
}
