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
		protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "tactical-test-" + Guid.NewGuid());

		protected GameTest(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Program.Start(new Options { Platform = platform });
			Directory.CreateDirectory(DataFolder);
			EngineHost.PersistentDataPath = DataFolder;
			ResetSwitches();
		}

		protected static void Load(string scene, int frames = 2)
		{
			SceneManager.LoadScene(scene);
			Program.Frames(frames);
		}

		protected static void Frames(int count) => Program.Frames(count);

		protected static void Wait(float seconds) => Program.Frames((long)Math.Ceiling(seconds / Program.FrameTime));

		/// <summary>Runs one typed player command and returns what it printed.</summary>
		protected static string Run(string command)
		{
			var output = new StringWriter();
			Program.Execute(command, output);
			return output.ToString();
		}

		static void ResetSwitches()
		{
			Advertisement.TestResult = null;
			Advertisement.Shown.Clear();
			UnityPurchasing.TestPurchasesSucceed = false;
			Social.SignInFails = false;
			Social.Active = null;
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
			ResetSwitches();
			try { Directory.Delete(DataFolder, true); } catch (IOException) { }
		}
	}
}
