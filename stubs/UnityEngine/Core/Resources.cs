// Stand-in for UnityEngine (the Unity engine, not rebuilt): Resources loading of host-registered prefabs, data assets read from Assets/Resources, and blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, string> artExt = new Dictionary<string, string>
		{
			[".png"] = "Texture2D", [".jpg"] = "Texture2D", [".tga"] = "Texture2D", [".psd"] = "Texture2D", [".wav"] = "AudioClip", [".ogg"] = "AudioClip",
			[".mp3"] = "AudioClip", [".mat"] = "Material", [".controller"] = "RuntimeAnimatorController", [".anim"] = "AnimationClip", [".prefab"] = "GameObject"
		};

		static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim().Trim('/');
		internal static void Register(string path, Func<Object> build) { builders[Norm(path)] = build; loaded.Remove(Norm(path)); }
		internal static void ResetAssets() => loaded.Clear();
		static string Dir => Path.Combine(EngineHost.AssetsRoot, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			var key = Norm(path); var type = systemTypeInstance ?? typeof(Object);
			var asset = Registered(key);
			if (asset == null) asset = FromFile(key, type);
			if (asset is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			if (asset != null && type.IsInstanceOfType(asset)) return asset;
			if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset)) return null;
			// When no asset matches, this returns a blank, cached instance of a concrete art type,
			// whereas Unity returns null for a path with no asset.
			return Cache(key + "|" + type.FullName, () => Placeholder(type, key));
		}
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var folder = Norm(path); var prefix = folder == "" ? "" : folder + "/";
			var keys = builders.Keys.Where(k => k.StartsWith(prefix)).ToList();
			var dir = Path.Combine(Dir, folder);
			if (Directory.Exists(dir))
				keys.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
					.Select(f => prefix + Path.ChangeExtension(Path.GetRelativePath(dir, f), null).Replace('\\', '/')));
			return Runtime.Typed(keys.Distinct().OrderBy(k => k, StringComparer.Ordinal).Select(k => Registered(k) ?? FromFile(k, systemTypeInstance))
				.Select(a => a is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance) ? g.GetComponent(systemTypeInstance) : a)
				.Where(a => a != null && systemTypeInstance.IsInstanceOfType(a)), systemTypeInstance);
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object => Runtime.FindAll(typeof(T), true).Concat(loaded.Values.OfType<GameObject>().SelectMany(g => g.GetComponentsInChildren<Component>(true)).OfType<T>()).Cast<T>().ToArray();

		static Object Cache(string key, Func<Object> make)
		{
			if (!loaded.TryGetValue(key, out var o) && (o = make()) != null) loaded[key] = o;
			return o;
		}
		static Object Registered(string key)
		{
			if (!builders.TryGetValue(key, out var build)) return null;
			return Cache(key, () =>
			{
				Runtime.assetDepth++;
				try { var o = build(); if (o != null && o.name == "") o.name = key.Split('/').Last(); return o; }
				finally { Runtime.assetDepth--; }
			});
		}
		static Object FromFile(string key, Type type)
		{
			var name = key.Split('/').Last();
			var dir = Path.GetDirectoryName(Path.Combine(Dir, key));
			if (!Directory.Exists(dir)) return null;
			foreach (var f in Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal))
			{
				var ext = Path.GetExtension(f).ToLowerInvariant();
				if (Path.GetFileNameWithoutExtension(f) != name) continue;
				// A .json file here becomes a ScriptableObject filled from its fields, retyped by
				// a "$type" entry if one is present, and sent Awake and OnEnable. Unity loads a
				// .json file only as a TextAsset.
				if (ext == ".json" && (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)))
				{
					var so = Cache(key + "|so", () => LoadScriptable(f, type, name));
					if (so != null && type.IsInstanceOfType(so)) return so;
				}
				if (textExt.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
					return Cache(key + "|text", () => new TextAsset(File.ReadAllBytes(f)) { name = name });
				// An image, sound, material, animation or prefab file is returned as a blank
				// instance of the mapped type, with none of the file's contents, unlike Unity,
				// which imports the real asset.
				if (artExt.TryGetValue(ext, out var tn) && type == typeof(Object) && FindType(tn) is Type at)
					return Cache(key + "|" + at.FullName, () => Placeholder(at, key));
			}
			return null;
		}
		static Object LoadScriptable(string file, Type type, string name)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			if (doc.RootElement.ValueKind != JsonValueKind.Object) return null;
			if (doc.RootElement.TryGetProperty("$type", out var tn) && FindType(tn.GetString()) is Type t) type = t;
			if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = name;
			JsonUtility.Fill(so, doc.RootElement);
			Runtime.Send(so, "Awake"); Runtime.Send(so, "OnEnable");
			return so;
		}
		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } }).FirstOrDefault(t => t.Name == name);
		}
		static Object Placeholder(Type type, string key)
		{
			Object o;
			try { o = (Object)Activator.CreateInstance(type, true); }
			catch { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
			o.name = key.Split('/').Last();
			return o;
		}
	}
}
