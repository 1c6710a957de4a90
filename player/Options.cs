// The player's settings, from the command line or the environment (TACTICAL_PLATFORM, TACTICAL_WAREFFORT_SERVER, TACTICAL_FRAMES,
// TACTICAL_LANGUAGE, TACTICAL_USER_ID).
using System;
using UnityEngine;

namespace Tactical.Player
{
	/// <summary>
	/// Settings start at these defaults and keep them unless an environment variable or an argument
	/// below sets them; AssetsRoot and DataFolder stay null when no --assets or --data argument is
	/// given.
	/// </summary>
	public class Options
	{
		public RuntimePlatform Platform = RuntimePlatform.Android;
		public string WarEffortServer = "127.0.0.1";
		public long FrameLimit = long.MaxValue;
		public string AssetsRoot;
		public string DataFolder;
		public SystemLanguage Language = SystemLanguage.English;
		public bool Offline;
		public string UserId = "local-player";
		public bool Interactive;
		public bool RunWithoutInput;

		/// <summary>
		/// Reads the environment first and then the arguments, so an argument wins over the
		/// environment for the same setting. Returns null after a bad platform or language, or
		/// after printing the usage line for an unknown argument. A frame count that is not a
		/// number makes long.Parse throw instead of returning null.
		/// </summary>
		public static Options Parse(string[] args)
		{
			var o = new Options();
			string Env(string name) => Environment.GetEnvironmentVariable(name);
			// The `is string` test only passes when the variable is set, so an unset variable
			// leaves the default in place.
			if (Env("TACTICAL_PLATFORM") is string p && !o.SetPlatform(p)) return null;
			if (Env("TACTICAL_WAREFFORT_SERVER") is string w) o.WarEffortServer = w;
			if (Env("TACTICAL_FRAMES") is string f) o.FrameLimit = long.Parse(f);
			if (Env("TACTICAL_LANGUAGE") is string l && !Enum.TryParse(l, true, out o.Language)) return null;
			if (Env("TACTICAL_USER_ID") is string u) o.UserId = u;
			for (int i = 0; i < args.Length; i++)
			{
				// The value is the next argument, or null when this one is last; options that take
				// a value skip it with i++. For example, "--frames 100" sets FrameLimit to 100 and
				// the loop moves past "100".
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--platform": if (!o.SetPlatform(value)) return null; i++; break;
					case "--wareffort-server": o.WarEffortServer = value; i++; break;
					case "--frames": o.FrameLimit = long.Parse(value); i++; break;
					case "--assets": o.AssetsRoot = value; i++; break;
					case "--language": if (!Enum.TryParse(value, true, out o.Language)) return null; i++; break;
					case "--user": o.UserId = value; i++; break;
					case "--data": o.DataFolder = value; i++; break;
					case "--offline": o.Offline = true; break;
					case "--interactive": o.Interactive = true; break;
					case "--run": o.RunWithoutInput = true; break;
					default:
						Console.Error.WriteLine("usage: player [--platform Android|IPhonePlayer|WindowsEditor|...] [--wareffort-server HOST] [--frames N] [--assets DIR] [--language English|German|...] [--user ID] [--data DIR] [--offline] [--interactive] [--run]");
						return null;
				}
			}
			return o;
		}

		/// <summary>
		/// TryParse ignores case, so "iphoneplayer" matches IPhonePlayer; a null or unknown name
		/// prints a message to standard error and fails.
		/// </summary>
		bool SetPlatform(string name)
		{
			if (Enum.TryParse(name, true, out Platform)) return true;
			Console.Error.WriteLine("unknown platform: " + name);
			return false;
		}
	}
}
