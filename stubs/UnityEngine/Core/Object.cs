// Stand-in for UnityEngine (the Unity engine, not rebuilt): the base object, destruction, cloning and lookup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public class UnityException : Exception { public UnityException() { } public UnityException(string message) : base(message) { } }

	public class Object
	{
		static int nextId = 1;
		int id = nextId++;
		string objName = "";
		internal bool destroyed;
		public HideFlags hideFlags { get; set; }
		public virtual string name { get => objName; set => objName = value ?? ""; }
		public int GetInstanceID() => id;
		internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.id = nextId++; o.destroyed = false; return o; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
		public override int GetHashCode() => id;

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed || o is Component c && c.go == null; // a component made with new (no object) is null, as in Unity
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) Runtime.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!Dead(obj)) Runtime.DestroyNow(obj); }
		/// <summary>
		/// The flag is ignored here, so assets are destroyed either way, whereas Unity refuses to
		/// destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
		public static void DontDestroyOnLoad(Object target) => Runtime.DontDestroy(target);

		public static Object Instantiate(Object original) => Runtime.Clone(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent) => Runtime.Clone(original, parent, false, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Runtime.Clone(original, parent, instantiateInWorldSpace, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Runtime.Clone(original, null, true, (position, rotation));
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Runtime.Clone(original, parent, true, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Runtime.FindAll(type, false).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Runtime.FindAll(typeof(T), false).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => Runtime.Typed(Runtime.FindAll(type, false), type);
	}
}
