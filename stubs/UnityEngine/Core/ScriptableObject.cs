// Stand-in for UnityEngine (the Unity engine, not rebuilt): data assets (ScriptableObject, TextAsset).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			Runtime.Send(o, "Awake"); Runtime.Send(o, "OnEnable");
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text => System.Text.Encoding.UTF8.GetString(data);
		public byte[] bytes => data;
		public override string ToString() => text;
	}
}
