using System;
using System.IO;
using Tactical.Player;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace Tactical.Tests
{
	// Starts the game as the player does (settings, scene and prefab registry), with its saves in a folder of its own,
	// and puts the engine and the stand-ins' test switches back afterwards.
	public abstract class GameTest : IDisposable
	{
		/// <summary>
		/// Each instance has its own folder, so saves never carry over between tests.
		/// </summary>
		protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "tactical-test-" + Guid.NewGuid());

		protected GameTest(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Program.Start(new Options { Platform = platform });
			Directory.CreateDirectory(DataFolder);
			// Set after Program.Start, in the same order as in Restart.
			EngineHost.PersistentDataPath = DataFolder;
			ResetSwitches();
			// A fixed seed makes the game's random draws repeat from run to run.
			UnityEngine.Random.InitState(20161);
		}

		protected static void Load(string scene, int frames = 2)
		{
			SceneManager.LoadScene(scene);
			Program.Frames(frames);
		}

		protected static void Frames(int count) => Program.Frames(count);

		/// <summary>
		/// Rounds up, so at least the asked time passes. With a frame time of 0.02 s, Wait(0.5f)
		/// runs 25 frames and Wait(0.01f) runs 1.
		/// </summary>
		protected static void Wait(float seconds) => Program.Frames((long)Math.Ceiling(seconds / Program.FrameTime));

		// one-finger swipes until the crosshair is on TARGET (degrees per pixel follow the field of view and the sensitivity)
		protected static void AimAt(Vector3 target)
		{
			// Up to 10 swipes, each correcting what remains. It stops once the error is under 0.01
			// degrees.
			for (int i = 0; i < 10; i++)
			{
				var cam = Camera.main.transform;
				var want = Quaternion.LookRotation(target - cam.position).eulerAngles;
				// Euler x grows as the camera pitches down, so the vertical part is the negated
				// difference.
				var turn = new Vector2(Mathf.DeltaAngle(cam.eulerAngles.y, want.y), -Mathf.DeltaAngle(cam.eulerAngles.x, want.x));
				if (turn.magnitude < 0.01f)
					return;
				var from = new Vector2(300f, 300f);
				// Pixels are degrees divided by the game's degrees per pixel for this frame time,
				// field of view and sensitivity (default 0.5). The whole move arrives in one Moved
				// frame.
				var to = from + turn / (Program.FrameTime * 3.5f * Camera.main.fieldOfView / 60f * PlayerPrefs.GetFloat("SniperCameraSense", 0.5f) * 2.25f);
				foreach (var (at, phase) in new[] { (from, TouchPhase.Began), (to, TouchPhase.Moved), (to, TouchPhase.Ended) })
				{
					EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = phase });
					Frames(1);
				}
				// No touches for a frame, so the next swipe starts with a fresh Began.
				EngineHost.SetTouches();
				Frames(1);
			}
		}

		/// <summary>Quits (Unity writes the PlayerPrefs) and starts the game again as a new process: fresh engine and game state, the same saves.</summary>
		protected void Restart()
		{
			// Saved before the engine starts again, so the new process reads the same prefs.
			PlayerPrefs.Save();
			ResetSwitches();
			Program.Start(Program.Current);
			EngineHost.PersistentDataPath = DataFolder;
		}

		/// <summary>Runs one typed player command and returns what it printed.</summary>
		protected static string Run(string command)
		{
			var output = new StringWriter();
			Program.Execute(command, output);
			return output.ToString();
		}

		// The engine's scene list is in place before any game class starts, as in a built game (GamePlayerStats sizes its lists by it).
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void StartOnLoad() => Program.Start(new Options());

		// The game's static state as a new start has it (the player's profile, managers' flags and lists), put back before each test.
		static readonly System.Collections.Generic.List<(System.Reflection.FieldInfo field, object value)> Fresh_ = Snapshot();

		static System.Collections.Generic.List<(System.Reflection.FieldInfo, object)> Snapshot()
		{
			var state = new System.Collections.Generic.List<(System.Reflection.FieldInfo, object)>();
			foreach (var type in typeof(tactical.gamemode.GamePlayerStats).Assembly.GetTypes())
			{
				// Open generic types can't be read, and compiler-generated types are not game
				// state.
				if (type.ContainsGenericParameters || type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
					continue;
				foreach (var field in type.GetFields(Static | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (field.IsLiteral)
						continue;
					// A field that can't be read ends the rest of that type's fields; other types
					// still go on.
					try { state.Add((field, Copy(field.GetValue(null)))); }
					catch (Exception) { break; }
				}
			}
			return state;
		}

		static object Copy(object value)
		{
			// Unity objects are not kept and are restored as null.
			if (value is UnityEngine.Object)
				return null;
			// Arrays are copied one level deep, so writes into the live array leave the snapshot
			// unchanged.
			if (value is Array a)
				return a.Clone();
			// A generic collection is copied through its constructor that takes a collection. If
			// that fails, the same instance is kept.
			if (value is System.Collections.ICollection && value.GetType().IsGenericType)
				try { return Activator.CreateInstance(value.GetType(), value); } catch (Exception) { }
			return value;
		}

		static void ResetSwitches()
		{
			foreach (var (field, value) in Fresh_)
			{
				// Writable fields get a fresh copy every time, so no test shares a collection with
				// the snapshot. Readonly lists and dictionaries are refilled in place; fixed-size
				// ones are left alone.
				if (!field.IsInitOnly)
					field.SetValue(null, Copy(value));
				else if (field.GetValue(null) is System.Collections.IList list && value is System.Collections.IList saved && !list.IsFixedSize)
				{
					list.Clear();
					foreach (var item in saved)
						list.Add(item);
				}
				else if (field.GetValue(null) is System.Collections.IDictionary map && value is System.Collections.IDictionary savedMap)
				{
					map.Clear();
					foreach (System.Collections.DictionaryEntry entry in savedMap)
						map.Add(entry.Key, entry.Value);
				}
			}
			Advertisement.TestResult = null;
			Advertisement.Shown.Clear();
			UnityPurchasing.TestPurchasesSucceed = false;
			Social.SignInFails = false;
			Social.Active = null;
			// Clears the Play Games singleton, so the next start creates it again.
			Fresh(typeof(GooglePlayGames.PlayGamesPlatform), "instance", null);
		}

		const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;

		static void Fresh(Type type, string field, object value) => type.GetField(field, Static).SetValue(null, value);

		public virtual void Dispose()
		{
			EngineHost.Reset();
			ResetSwitches();
			// A folder still in use is left behind rather than failing the test.
			try { Directory.Delete(DataFolder, true); } catch (IOException) { }
		}
	}
}
