// Stand-in for UnityEngine (the Unity engine, not rebuilt): the application's platform, paths, version and log callback.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew,
		Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak,
		Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		static bool inLog;
		internal static void RaiseLog(string s, string trace, LogType type)
		{
			if (inLog) return;
			inLog = true;
			try { logMessageReceived?.Invoke(s, trace, type); } catch (System.Exception e) { System.Console.WriteLine("Exception: " + e); } finally { inLog = false; }
		}

		public static RuntimePlatform platform => EngineHost.Platform;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
		public static bool isPlaying => true;
		public static bool runInBackground { get; set; }
		public static string version => EngineHost.Version;
		public static SystemLanguage systemLanguage => EngineHost.Language;
		public static NetworkReachability internetReachability => EngineHost.InternetReachability;
		public static string dataPath => EngineHost.AssetsRoot;
		public static string streamingAssetsPath => Path.Combine(EngineHost.AssetsRoot, "StreamingAssets");
		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
		public static void Quit() { EngineHost.QuitRequested = true; Runtime.SendAll("OnApplicationQuit"); }
		public static void CaptureScreenshot(string filename, int superSize = 0) { }
	}

	public static class SystemInfo
	{
		public static bool supportsRenderTextures => true;
	}
}
