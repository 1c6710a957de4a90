// Stand-in for UnityEngine (the Unity engine, not rebuilt): JSON of an object's serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj, prettyPrint, 0);
			return sb.ToString();
		}
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// Any type is created here, including MonoBehaviour and ScriptableObject subclasses,
			// whereas Unity throws for those and requires FromJsonOverwrite instead.
			var obj = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
			using (var doc = JsonDocument.Parse(json)) Fill(obj, doc.RootElement);
			return obj;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using var doc = JsonDocument.Parse(json);
			Fill(objectToOverwrite, doc.RootElement);
		}

		static IEnumerable<System.Reflection.FieldInfo> Fields(Type t) => Runtime.Fields(t, false).Where(f => Runtime.SerializableType(f.FieldType));
		internal static void Fill(object obj, JsonElement e)
		{
			if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
			foreach (var f in Fields(obj.GetType()))
				if (e.TryGetProperty(f.Name, out var v)) f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
		}
		static object Read(JsonElement e, Type t, object existing)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0;
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive)
			{
				var s = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
				return t == typeof(char) ? (object)(s.Length > 0 ? s[0] : '\0') : Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t)) return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), t) : null;
			if (t.IsArray)
			{
				var items = e.EnumerateArray().Select(x => Read(x, t.GetElementType(), null)).ToArray();
				var a = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var x in e.EnumerateArray()) list.Add(Read(x, t.GetGenericArguments()[0], null));
				return list;
			}
			var obj = existing ?? (t.IsValueType ? Activator.CreateInstance(t) : t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t));
			Fill(obj, e);
			return obj;
		}

		static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (var f in Fields(obj.GetType()))
			{
				if (!first) sb.Append(',');
				first = false;
				if (pretty) sb.Append('\n').Append(' ', 4 * (depth + 1));
				WriteString(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
			}
			if (pretty && !first) sb.Append('\n').Append(' ', 4 * depth);
			sb.Append('}');
		}
		static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
		{
			if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
			if (typeof(Object).IsAssignableFrom(t)) { sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}'); return; }
			if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
			if (t.IsEnum) { sb.Append(Convert.ToInt64(v)); return; }
			if (t == typeof(char)) { sb.Append((int)(char)v); return; }
			if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				sb.Append('[');
				int i = 0;
				if (v != null) foreach (var x in (IEnumerable)v) { if (i++ > 0) sb.Append(','); WriteValue(sb, x, et, pretty, depth); }
				sb.Append(']');
				return;
			}
			if (v == null) v = t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
			WriteObject(sb, v, pretty, depth);
		}
		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (var ch in s)
				switch (ch)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default: if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4")); else sb.Append(ch); break;
				}
			sb.Append('"');
		}
	}
}
