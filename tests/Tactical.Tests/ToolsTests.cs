/*
 * Exercises the debug and developer tools: the MainMenu debug panel, the level DebugCanvas, and
 * the LevelTools scene's tile, mesh, cable, layout and gizmo tools. The checks are made on stats,
 * scene objects and files they write. The constructor routes Unity log messages into a list that
 * tests search, and points the engine's data path at the test data folder so written files land
 * there. It also marks the tutorial finished and zeroes the tech cash multiplier. Dispose restores
 * the snapshotted stats, the working directory, the log file and log type, and switches off tool
 * objects that may still be active.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using tactical;
using tactical.characters.soldier2;
using tactical.gamelog;
using tactical.gamemode;
using tactical.misc;
using tactical.objectivesystem.failure;
using tactical.persistentstorage;
using tactical.profiling;
using Tactical.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// Debug panels and developer tools: the MainMenu's debug panel and tools, the levels' DebugCanvas, the LevelTools scene.
	public class ToolsTests : GameTest
	{
		readonly List<string> log = new List<string>();
		readonly string cwd = Directory.GetCurrentDirectory();
		/// <summary>
		/// Stats snapshotted by the field initializer below, before the constructor changes any of
		/// them, and written back in Dispose in the same order.
		/// </summary>
		static readonly string[] Stats = { "cashCurrency", "goldCurrency", "rubyCurrency", "starCurrency", "energyCurrency", "playerLevel", "playerExp",
			"experienceForNextLevel", "justGainedLevel", "unlockAllLevels", "tutorialStage", "techCashMultiplier" };
		readonly object[] saved = Stats.Select(Stat).ToArray();

		public ToolsTests()
		{
			// Every message Unity logs during the test is added to log; Dispose unsubscribes so
			// later tests do not feed this list.
			Application.logMessageReceived += OnLog;
			EngineHost.DataPath = DataFolder;
			StatField("tutorialStage").SetValue(null, MenuTutorial.TutorialFinishedStage);
			StatField("techCashMultiplier").SetValue(null, 0);
		}

		static FieldInfo StatField(string name) => typeof(GamePlayerStats).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		static object Stat(string name) => StatField(name).GetValue(null);

		void OnLog(string message, string trace, LogType type) => log.Add(message);

		public override void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			Directory.SetCurrentDirectory(cwd);
			LogFile.CloseFile();
			GameLog.GameLogType = GameLog.LogType.LOG_REPORT;
			for (int i = 0; i < Stats.Length; i++)
				StatField(Stats[i]).SetValue(null, saved[i]);
			StorageManager.DbgClearLocalData = StorageManager.DbgClearCloudData = false;
			foreach (var tool in new[] { "LevelThumbnailTool", "SceneCommandTool", "UILog" })
				GameObject.Find(tool)?.SetActive(false);
			base.Dispose();
		}

		/// <summary>
		/// Throws if no active object has that name.
		/// </summary>
		static T Component<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

		[Fact]
		public void DebugPanelAddsResourcesLevelsUpUnlocksLevelsAndClearsLocalData()
		{
			Load(Scenes.MainMenu);
			int cash = GamePlayerStats.CashCurrency, stars = GamePlayerStats.StarsCurrency, level = GamePlayerStats.PlayerLevel;
			// The debug menu starts hidden; the DebugPanel buttons act on their own.
			Assert.False(GameObject.Find("Canvas").transform.Find("DebugMenu").gameObject.activeSelf);

			Run("tap Canvas/DebugPanel/AddResourcesButton");
			// Each button is checked against values read just before, so the test holds for any
			// starting profile: +1000 stars, +1000 cash, +1 level.
			Assert.Equal(stars + 1000, GamePlayerStats.StarsCurrency);
			Assert.Equal(cash + 1000, GamePlayerStats.CashCurrency);
			Run("tap Canvas/DebugPanel/LevelUpButton");
			Assert.Equal(level + 1, GamePlayerStats.PlayerLevel);
			Run("tap Canvas/DebugPanel/UnlockAllLevelsButton");
			Assert.True(GamePlayerStats.unlockAllLevels);
			var levels = Object.FindObjectsOfType<LevelSelectButton>();
			Assert.NotEmpty(levels);
			// With unlockAllLevels on, no level button in the menu reports itself locked.
			Assert.All(levels, b => Assert.False(b.IsLocked()));

			string save = Path.Combine(DataFolder, "default.dat");
			// A placeholder save is written first, so the file's absence afterwards shows the
			// clear deleted it.
			File.WriteAllText(save, "old save");
			Run("tap Canvas/DebugPanel/ClearLocalDataButton");
			Assert.False(File.Exists(save));
		}

		[Fact]
		public void DiagnosticsShowTheLogFpsClicksAndMissingReferences()
		{
			Load(Scenes.MainMenu);
			Run("tap Canvas/DebugPanel/ShowLogButton");
			Run("tap Canvas/DebugPanel/RefillEnergyButton");
			var watcher = Object.FindObjectOfType<PlayerMovementWatcher>();
			// The movement watcher counts clicks per button; one tap on the refill button gives 1.
			Assert.Equal(1, watcher.GetButton(Program.Find<Button>("Canvas/DebugPanel/RefillEnergyButton")).Counter);

			Load("001SniperDesertDay");
			Run("tap DebugCanvas/FPSButton");
			// Waits a little over a second so the FPS panel has measured at least once.
			Wait(1.2f);
			Assert.StartsWith("FPS: ", Program.Find<Text>("DebugCanvas/FPSPanel/Text").text);
			Run("tap DebugCanvas/ValidateButton");
			var soldier = Object.FindObjectOfType<Soldier2Controller>();
			// The aim reference is cleared after validation was switched on. Within 0.3 s the
			// validator is expected to report it in the on-screen log, naming the scene and the
			// soldier.
			Build.Set(soldier, "aimTransform", null);
			Wait(0.3f);
			Assert.Contains("MISSING AimTransform  in 001SniperDesertDay on " + soldier.name, Program.Find<Text>("UILog/Text").text);
		}

		[Fact]
		public void LogFileBacksUpTheOldLogAndMarksAppends()
		{
			string file = Path.Combine(DataFolder, "GameLog.csv");
			// The first CreateFile starts a log and writes one line. The second, made with the CSV
			// log type, moves the old content to GameLog (Backup).csv and starts a new file with a
			// creation header.
			Assert.True(LogFile.CreateFile("GameLog.csv"));
			LogFile.WriteLine("first run");
			LogFile.CloseFile();
			GameLog.GameLogType = GameLog.LogType.LOG_CSV;
			Assert.True(LogFile.CreateFile("GameLog.csv"));
			LogFile.CloseFile();
			Assert.Contains("first run", File.ReadAllText(Path.Combine(DataFolder, "GameLog (Backup).csv")));
			Assert.StartsWith("Logfile created at", File.ReadAllText(file));

			GameLog.GameLogType = GameLog.LogType.LOG_REPORT;
			// Appending adds a marker line, expected as the third line, and the new text goes to
			// the end.
			Assert.True(LogFile.AppendFile("GameLog.csv"));
			LogFile.WriteLine("second run");
			LogFile.CloseFile();
			var lines = File.ReadAllLines(file);
			Assert.StartsWith("- Logfile appended at: ", lines[2]);
			Assert.Equal("second run", lines.Last());
		}

		[Fact]
		public void DurationTrackerRefusesADoubleStartAndAnUntrackedStop()
		{
			// A second start of a running event returns false. Stopping it returns true and logs a
			// finish line. Stopping it again returns false and logs that it is not tracked.
			Assert.True(DurationTracker.StartTracking("ToolsTest"));
			Assert.False(DurationTracker.StartTracking("ToolsTest"));
			Assert.True(DurationTracker.StopTracking("ToolsTest", true));
			Assert.False(DurationTracker.IsTracking("ToolsTest"));
			Assert.False(DurationTracker.StopTracking("ToolsTest", false));
			Assert.Contains(log, l => l.StartsWith("DurationTracker: Event [ToolsTest] finished at time: "));
			Assert.Contains("DurationTracker: Event [ToolsTest] is not being tracked", log);
		}

		[Fact]
		public void LevelScreenshotAndObjectiveTagsWriteTheirFiles()
		{
			// The working directory is moved to the data folder so the screenshot and tag files
			// written with relative paths end up there.
			Directory.SetCurrentDirectory(DataFolder);
			Load("001SniperDesertDay");
			Run("tap DebugCanvas/ScreenshotButton");
			Assert.Single(Directory.GetFiles(Path.Combine(DataFolder, "Screenshots"), "001SniperDesertDay*.png"));
			var failures = Object.FindObjectsOfType<BaseObjectiveFailure>();
			// Gives one objective a description so at least one tag row is written.
			Build.Set(failures[0], "failureDescription", "Don't get killed"); // the level's own objective, described
			Run("tap DebugCanvas/ObjectiveTagsButton");
			Frames(1);
			// Each described failure should appear as one row: 001S, the object name, an
			// underscore and the type, then a comma and the description. Both sides are sorted
			// because the file's row order is not asserted.
			Assert.Equal(failures.Where(f => !string.IsNullOrEmpty(f.FailureDescription)).Select(f => "001S" + f.gameObject.name + "_" + f.GetType() + "," + f.FailureDescription).OrderBy(s => s),
				File.ReadAllLines(Path.Combine(DataFolder, "objectivetags.csv")).OrderBy(s => s));
		}

		[Fact]
		public void MenuToolsShootLevelThumbnailsAndRunSceneCommandsOnEachLevel()
		{
			Load(Scenes.MainMenu);
			Run("tap Canvas/DebugPanel/LevelThumbnailsButton");
			// Six seconds covers the tool loading both levels and shooting a thumbnail of each.
			Wait(6f);
			Assert.True(File.Exists(Path.Combine(DataFolder, "Resources/MainMenu/LevelThumbnails/001SniperDesertDay.png")));
			Assert.True(File.Exists(Path.Combine(DataFolder, "Resources/MainMenu/LevelThumbnails/002SniperCityNight.png")));
			GameObject.Find("LevelThumbnailTool").SetActive(false);

			Load(Scenes.MainMenu);
			Run("tap Canvas/DebugPanel/SceneCommandsButton");
			Wait(3f);
			// The scene-command tool logs each level it loads and a RESULT line at the end.
			Assert.Contains(log, l => l.StartsWith("SceneCommand: Scene loaded: 001SniperDesertDay"));
			Assert.Contains(log, l => l.StartsWith("SceneCommand: Scene loaded: 002SniperCityNight"));
			Assert.Contains("- RESULT -", log);
		}

		[Fact]
		public void LevelToolsTileCombineInvertCableAndLayOutTheScreen()
		{
			Load(Scenes.LevelTools);
			Run("tap Canvas/AddTilesButton");
			var tiles = GameObject.Find("LevelTiles").transform.Find("_levelTileParent/_Road");
			// Adding tiles places three road tiles at z 0, 10 and 30; the third carries a
			// LevelTile component. Clearing removes the parent object.
			Assert.Equal(new[] { 0f, 10f, 30f }, Enumerable.Range(0, tiles.childCount).Select(i => tiles.GetChild(i).position.z));
			Assert.NotNull(tiles.GetChild(2).GetComponent<LevelTile>());
			Run("tap Canvas/ClearTilesButton");
			Assert.Null(GameObject.Find("LevelTiles").transform.Find("_levelTileParent"));

			// The rocks come pre-combined into one 12-vertex mesh, with the source rock
			// deactivated.
			Assert.Equal(12, Component<MeshFilter>("CombinedRocks").mesh.vertices.Length);
			Assert.False(GameObject.Find("CombinedRocks").transform.Find("Rock1").gameObject.activeSelf);

			Run("tap Canvas/InvertNormalsButton");
			var dome = GameObject.Find("Dome");
			// Inverting the dome gives the expected index array {3, 2, 0, 2, 1, 0} and swaps its
			// sphere collider for a mesh collider.
			Assert.Equal(new[] { 3, 2, 0, 2, 1, 0 }, dome.GetComponent<MeshFilter>().mesh.triangles);
			Assert.Null(dome.GetComponent<SphereCollider>());
			Assert.NotNull(dome.GetComponent<MeshCollider>());

			Run("tap Canvas/ConnectCablesButton");
			var cables = Component<CableScript>("Cables").cableList;
			Assert.Equal(2, cables.Count);
			Assert.Equal(10, cables[0].positionCount);
			// Two cables, each drawn with 10 points; the last point of the first ends at (19, 10,
			// 30).
			Assert.True(Vector3.Distance(new Vector3(19f, 10f, 30f), cables[0].GetPosition(9)) < 0.001f);

			Wait(0.3f);
			var marker = GameObject.Find("NormalMarker(Clone)").transform;
			// The normal marker spawned after a short wait lines up with the ground's up vector
			// within 0.1 degrees.
			Assert.True(Vector3.Angle(GameObject.Find("Ground").transform.up, marker.up) < 0.1f);
			Assert.Equal(50f, Component<Camera>("PortraitCamera").fieldOfView);
			Assert.Equal(60f, Component<Camera>("Main Camera").fieldOfView);
			Assert.Equal(new Vector3(1f, 0.42f, 1f), GameObject.Find("UnlockEffect").transform.Find("Sparks").localScale);
			// 580 / 3 is about 193.33, so cells are 194 wide and a third of 580 high.
			Assert.Equal(new Vector2(194f, 580f / 3f), Component<GridLayoutGroup>("Grid").cellSize);
			Assert.Equal(new Vector3(120f, 0f, 0f), GameObject.Find("ArrowRight").transform.localPosition);
			Assert.Equal(new Vector3(0f, -70f, 0f), GameObject.Find("ArrowDown").transform.localPosition);
			var hud = Component<Camera>("HudCamera");
			// At distance 10 with a 60 degree vertical field of view, half the view height is 10 ×
			// tan 30°, about 5.774. The score display is expected one unit in from the top-left
			// corner; at a 16:9 aspect that is about (-9.26, 4.77, 10).
			float halfHeight = 10f * Mathf.Tan(30f * Mathf.Deg2Rad);
			Assert.True(Vector3.Distance(new Vector3(-halfHeight * hud.aspect + 1f, halfHeight - 1f, 10f), GameObject.Find("ScoreDisplay").transform.position) < 1e-3f);
		}

		[Fact]
		public void TileLayersRefuseAMissingLayerAndStopWithoutLoop()
		{
			Load(Scenes.LevelTools);
			var tiles = Component<LevelTileController>("LevelTiles");
			// Asking for layer 3 where none exists logs an error instead of adding tiles.
			tiles.AddTilesManually(1, 3);
			Assert.Contains("LevelTileController - No layer at index 3", log);
			Build.Set(tiles, "loopTilePrefabs", false);
			// With looping off, a request for 5 tiles stops after 2 in layer 0.
			tiles.AddTilesManually(5);
			Assert.Equal(2, tiles.Layers[0].NumberOfSpawnedLevelTilesInLayer);
			tiles.ClearLayer(0);
			// Destroyed children are removed only at the end of the frame, so the count is checked
			// one frame later.
			Frames(1);
			Assert.Equal(0, GameObject.Find("LevelTiles").transform.Find("_levelTileParent").childCount);
		}

		[Fact]
		public void GizmoToolsMarkTheBoxCornersAndTheForwardRay()
		{
			Load(Scenes.LevelTools);
			// Expects one sphere per corner of the crate's box, at y 0, with radii growing by 0.2
			// in the listed corner order. Carriage returns are stripped so the pattern's \n line
			// ends match.
			Assert.Matches(@"^Sphere \(4.0, 0.0, 6.0\) radius 0.2 .*\nSphere \(6.0, 0.0, 6.0\) radius 0.4 .*\nSphere \(6.0, 0.0, 4.0\) radius 0.6 .*\nSphere \(4.0, 0.0, 4.0\) radius 0.8 .*\n$",
				Run("gizmos LevelTools/Crate").Replace("\r", ""));
			// The spawn point's gizmo is a line reaching it from 5 units behind along z.
			Assert.StartsWith("Line (0.0, 0.0, -5.0) to (0.0, 0.0, 0.0)", Run("gizmos LevelTools/SpawnPoint"));
		}
	}
}
