// The start: does Unity's part for the game. It registers the scenes and prefabs (Scenes.cs, Prefabs.cs), loads the boot scene,
// runs frames and feeds typed commands to the game the way a player's touches reach Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Tactical.Player
{
	/// <summary>
	/// Runs the game without a screen. Main configures EngineHost from the options, loads the boot
	/// scene, then alternates between reading one command line and running frames. Execute and
	/// Frames are public, so other callers can script the same inputs.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Each EngineHost.Step advances by this much time, and touch deltas carry it as deltaTime.
		/// For example, `wait 1` runs ceil(1 / FrameTime) = 30 frames.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		/// <summary>
		/// Counts the frames run so far. Frames increments it, and Done compares it with
		/// frameLimit.
		/// </summary>
		static long frames;
		/// <summary>
		/// long.MaxValue means no limit. Main replaces it with the parsed option.
		/// </summary>
		static long frameLimit = long.MaxValue;

		/// <summary>
		/// Holds the options of the last Start call, so other code can read them.
		/// </summary>
		public static Options Current;

		/// <summary>
		/// Returns 2 when the arguments do not parse. Otherwise it returns 0 once the loop ends on
		/// a quit request, the frame limit or the end of input.
		/// </summary>
		public static int Main(string[] args)
		{
			var options = Options.Parse(args);
			if (options == null)
				return 2;
			frameLimit = options.FrameLimit;
			Start(options);
			SceneManager.LoadScene(Scenes.Boot);
			// Commands come from standard input only when it is redirected or Interactive is set.
			// Otherwise input is null, and the first pass goes straight to the end-of-input
			// branch.
			TextReader input = Console.IsInputRedirected || options.Interactive ? Console.In : null;
			while (!Done)
			{
				string line = input?.ReadLine();
				if (line == null)
				{
					// Input is dropped once it runs out, so later passes never read again and
					// always land in this branch.
					input = null;
					// With no frame limit and no RunWithoutInput, the run ends here. Otherwise it
					// runs the frames left before the limit: a limit of 300 after 120 frames runs
					// 180, and then Done ends the loop. With no limit but RunWithoutInput set,
					// frames run until a quit is requested.
					if (frameLimit == long.MaxValue && !options.RunWithoutInput)
						break;
					Frames(frameLimit - frames);
					continue;
				}
				// A failing command prints its message, and the loop goes on with the next line.
				// The frame Execute would run after that command is skipped, because the exception
				// leaves before Frames(1).
				try
				{
					Execute(line.Trim(), Console.Out);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
			}
			// Preferences are saved however the loop ends. Only the early return on bad arguments
			// skips this.
			PlayerPrefs.Save();
			return 0;
		}

		/// <summary>
		/// The run is over once the game asks to quit or the frame count reaches the limit. Frames
		/// checks this before each frame, so no wait, tap or drag can run past it.
		/// </summary>
		static bool Done => EngineHost.QuitRequested || frames >= frameLimit;

		/// <summary>Sets the settings and registers scenes and prefabs; tests call it too.</summary>
		public static void Start(Options options)
		{
			Current = options;
			// The host is reset before any setting is applied. A repeated Start, as tests make,
			// therefore sets these values on a freshly reset host.
			EngineHost.Reset();
			// An AssetsRoot option wins; without one, the search below decides.
			EngineHost.AssetsRoot = options.AssetsRoot ?? FindAssetsRoot();
			EngineHost.Platform = options.Platform;
			EngineHost.Language = options.Language;
			// Offline starts the game with no reachability. The network command can change this
			// later.
			EngineHost.InternetReachability = options.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
			Social.LocalUserId = options.UserId;
			if (options.DataFolder != null)
				EngineHost.PersistentDataPath = Path.GetFullPath(options.DataFolder);
			// WarEffortServer takes the form HOST or HOST:PORT, and the port defaults to 5555. So
			// "h" gives port 5555 and "h:6000" gives 6000. A port that is not a number makes
			// int.Parse throw.
			var weServer = options.WarEffortServer.Split(':'); ClientTCP.ServerAddress = weServer[0]; ClientTCP.ServerPort = weServer.Length > 1 ? int.Parse(weServer[1]) : 5555;
			// Scenes and then prefabs are registered last, after the host has been reset and
			// configured.
			Scenes.RegisterAll();
			Prefabs.RegisterAll();
		}

		public static string FindAssetsRoot()
		{
			// Walks up from the executable's folder and returns DIR/src/Assets for the first
			// directory that has src/Assets/Resources or a Tactical.slnx. The solution file alone
			// is enough, even without the Resources folder.
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "src", "Assets");
				if (Directory.Exists(Path.Combine(candidate, "Resources")) || File.Exists(Path.Combine(dir.FullName, "Tactical.slnx")))
					return candidate;
			}
			// When no directory matches, falls back to src/Assets under the working directory
			// without checking that it exists.
			return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets");
		}

		public static void Frames(long count)
		{
			// Runs COUNT frames, one EngineHost.Step of FrameTime each, but stops early once Done
			// holds. A count of zero or less runs nothing.
			for (long i = 0; i < count && !Done; i++)
			{
				EngineHost.Step(FrameTime);
				frames++;
			}
		}

		public static void Execute(string line, TextWriter output)
		{
			// Empty lines and lines starting with '#' do nothing and run no frame.
			if (line.Length == 0 || line.StartsWith("#"))
				return;
			// Splitting into at most two parts keeps the argument whole, so paths may contain
			// spaces.
			string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			// Commands that change state leave the switch with break and get one more frame at the
			// end. Queries, wait, frames, quit and unknown commands return without that frame.
			switch (words[0])
			{
				case "tap":
					// The click goes straight to the button's OnPointerClick, with an event bound
					// to the current event system.
					Find<Button>(rest).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
					break;
				case "toggle":
				{
					// Only the last space separates PATH from the state word, so the path may hold
					// spaces. Any word other than "on" switches the toggle off.
					int at = rest.LastIndexOf(' ');
					Find<Toggle>(rest.Substring(0, at)).isOn = rest.Substring(at + 1) == "on";
					break;
				}
				case "press":
					// a finger put down on the object at PATH and held, across frames, until `release PATH`
					foreach (var handler in Find<Transform>(rest).GetComponents<UnityEngine.EventSystems.IPointerDownHandler>())
						handler.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
					break;
				case "release":
					foreach (var handler in Find<Transform>(rest).GetComponents<UnityEngine.EventSystems.IPointerUpHandler>())
						handler.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
					break;
				case "slider":
				{
					int at = rest.LastIndexOf(' ');
					// The value is parsed with the invariant culture, so "0.5" reads the same on
					// every machine.
					Find<Slider>(rest.Substring(0, at)).value = float.Parse(rest.Substring(at + 1), CultureInfo.InvariantCulture);
					break;
				}
				case "key":
				{
					// The key name matches a KeyCode regardless of case. The key is held for
					// exactly one frame and then released, so the frame after the switch sees it
					// up.
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
					EngineHost.SetKey(key, true);
					Frames(1);
					EngineHost.SetKey(key, false);
					break;
				}
				case "touch":
				{
					var xy = Numbers(rest);
					var position = new Vector2(xy[0], xy[1]);
					// A tap spans three frames: Began with mouse button 0 down, then Ended with it
					// up, then the frame after the switch with no touches. Touch and mouse are set
					// together, so code that reads either one sees the tap.
					EngineHost.SetTouches(new Touch { fingerId = 0, position = position, phase = TouchPhase.Began });
					EngineHost.SetMouse(new Vector3(xy[0], xy[1], 0f), 0, true);
					Frames(1);
					EngineHost.SetTouches(new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended });
					EngineHost.SetMouse(new Vector3(xy[0], xy[1], 0f), 0, false);
					Frames(1);
					EngineHost.SetTouches();
					break;
				}
				case "drag":
				{
					var d = Numbers(rest);
					// On mobile the numbers are DX DY [X Y], and the centre is used unless both X
					// and Y are given. On other platforms only DX and DY are read: they are set as
					// the Mouse X and Mouse Y axes for one frame and zeroed afterwards.
					if (Application.isMobilePlatform)
					{
						// A one-finger swipe of DX, DY pixels from X, Y (default: the screen's centre).
						var start = d.Length > 3 ? new Vector2(d[2], d[3]) : new Vector2(Screen.width / 2f, Screen.height / 2f);
						var delta = new Vector2(d[0], d[1]);
						EngineHost.SetTouches(new Touch { fingerId = 0, position = start, phase = TouchPhase.Began });
						Frames(1);
						EngineHost.SetTouches(new Touch { fingerId = 0, position = start + delta, deltaPosition = delta, deltaTime = FrameTime, phase = TouchPhase.Moved });
						Frames(1);
						EngineHost.SetTouches(new Touch { fingerId = 0, position = start + delta, phase = TouchPhase.Ended });
						Frames(1);
						EngineHost.SetTouches();
						break;
					}
					EngineHost.SetAxis("Mouse X", d[0]);
					EngineHost.SetAxis("Mouse Y", d[1]);
					Frames(1);
					EngineHost.SetAxis("Mouse X", 0f);
					EngineHost.SetAxis("Mouse Y", 0f);
					break;
				}
				case "pinch":
				{
					// Two fingers 200 pixels apart at the screen's centre move apart by D pixels (together when negative).
					var step = new Vector2(Numbers(rest)[0] / 2f, 0f);
					Vector2 a = new Vector2(Screen.width / 2f - 100f, Screen.height / 2f), b = a + new Vector2(200f, 0f);
					EngineHost.SetTouches(new Touch { fingerId = 0, position = a, phase = TouchPhase.Began }, new Touch { fingerId = 1, position = b, phase = TouchPhase.Began });
					Frames(1);
					EngineHost.SetTouches(new Touch { fingerId = 0, position = a - step, deltaPosition = -step, deltaTime = FrameTime, phase = TouchPhase.Moved },
						new Touch { fingerId = 1, position = b + step, deltaPosition = step, deltaTime = FrameTime, phase = TouchPhase.Moved });
					Frames(1);
					EngineHost.SetTouches(new Touch { fingerId = 0, position = a - step, phase = TouchPhase.Ended }, new Touch { fingerId = 1, position = b + step, phase = TouchPhase.Ended });
					Frames(1);
					EngineHost.SetTouches();
					break;
				}
				case "wait":
					// Converts the seconds to frames, rounding up. It returns, so no extra frame
					// follows.
					Frames((long)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / FrameTime));
					return;
				case "frames":
					Frames(long.Parse(rest));
					return;
				case "texts":
					// Lists only active objects, one line per Text component, as PATH: text.
					foreach (var text in EngineHost.SceneObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Text>()))
						output.WriteLine(PathOf(text.transform) + ": " + text.text);
					return;
				case "trigger":
				{
					// The stand-in simulates no trigger messages: the collider at OTHER enters the trigger at PATH, as the engine would send it.
					string[] paths = rest.Split('|');
					var other = Find<Collider>(paths[1].Trim());
					Find<Transform>(paths[0].Trim()).gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
					break;
				}
				case "show":
				{
					var t = Find<Transform>(rest);
					output.WriteLine(PathOf(t) + ": position " + t.position + ", rotation " + t.eulerAngles + ", scale " + t.localScale);
					foreach (var c in t.GetComponents<Component>())
						output.WriteLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "") + (c is Camera cam ? ": field of view " + cam.fieldOfView : ""));
					return;
				}
				case "network":
					// the device losing (off) or regaining (on) its connection
					EngineHost.InternetReachability = rest == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
					break;
				case "gizmos":
				{
					// the editor's gizmos of the object at PATH, selected (OnDrawGizmos, OnDrawGizmosSelected): prints the shapes drawn
					var go = Find<Transform>(rest).gameObject;
					// The shared list is cleared first, so only shapes drawn for this object are
					// printed. To is the end point of a line and the size of a cube; any other
					// shape prints its Radius.
					Gizmos.Drawn.Clear();
					go.SendMessage("OnDrawGizmos", SendMessageOptions.DontRequireReceiver);
					go.SendMessage("OnDrawGizmosSelected", SendMessageOptions.DontRequireReceiver);
					foreach (var shape in Gizmos.Drawn)
						output.WriteLine(shape.Kind + " " + shape.From + (shape.Kind == "Line" ? " to " + shape.To : shape.Kind == "Cube" ? " size " + shape.To : " radius " + shape.Radius) + " " + shape.Color);
					return;
				}
				case "scene":
					output.WriteLine(SceneManager.GetActiveScene().name);
					return;
				case "prefs":
					foreach (var pair in EngineHost.Prefs)
						output.WriteLine(pair.Key + " = " + pair.Value);
					return;
				case "load":
					// Uses break rather than return, so the frame after the switch lets the load
					// take effect before the next command.
					SceneManager.LoadScene(rest);
					break;
				case "quit":
					Application.Quit();
					return;
				default:
					output.WriteLine("unknown command: " + words[0]);
					return;
			}
			// One frame runs after each state-changing command, so its effect is processed before
			// the next line is read.
			Frames(1);
		}

		/// <summary>
		/// Parses space-separated floats with the invariant culture; runs of spaces are skipped.
		/// </summary>
		static float[] Numbers(string text) =>
			text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();

		/// <summary>
		/// Joins names from the scene root down, for example "Root/Panel/OkButton".
		/// </summary>
		public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

		/// <summary>The component T on the active object at PATH (names from the scene root, separated by '/').</summary>
		public static T Find<T>(string path) where T : Component
		{
			// Scans SceneObjects in order and returns the first active object whose path matches
			// and that has a T. Among duplicate paths, the first one carrying the component wins.
			// With no match it throws, and Main reports the message as "error: no active T at
			// PATH".
			foreach (var o in EngineHost.SceneObjects)
				if (o.activeInHierarchy && PathOf(o.transform) == path && o.GetComponent<T>() != null)
					return o.GetComponent<T>();
			throw new ArgumentException("no active " + typeof(T).Name + " at " + path);
		}
	}
}
