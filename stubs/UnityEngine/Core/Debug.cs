// Stand-in for UnityEngine (the Unity engine, not rebuilt): logging to standard output.
namespace UnityEngine
{
	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string s = message == null ? "Null" : message.ToString();
			System.Console.WriteLine(type == LogType.Log ? s : type + ": " + s);
			Application.RaiseLog(s, type == LogType.Exception && message is System.Exception e ? e.StackTrace ?? "" : "", type);
		}
		public static void Log(object message) => Write(LogType.Log, message);
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogAssertion(object message) => Write(LogType.Assert, message);
		public static void LogException(System.Exception exception) => Write(LogType.Exception, exception);
		public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, where it pauses the editor.
		/// </summary>
		public static void Break() { }
		/// <summary>
		/// Draws nothing in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}
