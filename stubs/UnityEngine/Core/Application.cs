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
		/// <summary>
		/// isPlaying is always true, even on an editor platform; Unity gives false in the editor
		/// outside Play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static bool runInBackground { get; set; }
		public static string version => EngineHost.Version;
		public static SystemLanguage systemLanguage => EngineHost.Language;
		public static NetworkReachability internetReachability => EngineHost.InternetReachability;
		public static string dataPath => EngineHost.DataPath;
		public static string streamingAssetsPath => Path.Combine(EngineHost.AssetsRoot, "StreamingAssets");
		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
		/// <summary>
		/// Only sets the host's QuitRequested flag and sends OnApplicationQuit at once; Unity
		/// closes the player after the frame and ignores Quit in the editor.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; Runtime.SendAll("OnApplicationQuit"); }
		// writes a blank PNG of the screen's size (times superSize) at once; nothing is drawn
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			int k = System.Math.Max(1, superSize), w = Screen.width * k, h = Screen.height * k;
			var z = new MemoryStream();
			using (var d = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) d.Write(new byte[(w * 3 + 1) * h]);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
			using var f = File.Create(filename);
			f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
			void Chunk(string type, byte[] data)
			{
				var body = new byte[4 + data.Length];
				System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0); data.CopyTo(body, 4);
				uint c = ~0u;
				foreach (var b in body) { c ^= b; for (int i = 0; i < 8; i++) c = (c >> 1) ^ (0xEDB88320u & (uint)-(int)(c & 1)); }
				f.Write(Be(data.Length)); f.Write(body); f.Write(Be((int)~c));
			}
			Chunk("IHDR", [.. Be(w), .. Be(h), 8, 2, 0, 0, 0]);
			Chunk("IDAT", z.ToArray());
			Chunk("IEND", []);
		}
	}

	public static class SystemInfo
	{
		public static bool supportsRenderTextures => true;
	}
}
