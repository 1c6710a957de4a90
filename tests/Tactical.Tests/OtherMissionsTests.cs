/*
 * Drives the War Effort wave level, the gunship, the guided missile and the predator drone through
 * scene loads, taps, keys and axes, then checks scene objects, HUD texts, player stats and the
 * summary scene that follows. The wave tests share two helpers: StartWaves loads the level with a
 * fixed random seed and returns its EnemyWaveController, and ClearWave shoots every living soldier
 * and waits for the next banner. Each instance captures rubies, cash and the tutorial flag when
 * built and passes the changes to GamePlayerStats in Dispose, so static stats spent or earned in
 * one test do not carry into the next.
 */
using System.Linq;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.gamemode;
using tactical.gamemode.missile;
using tactical.gamemode.predator;
using tactical.gamemode.sniper;
using tactical.objects;
using tactical.objects.vehicles;
using tactical.objects.vehicles.missile;
using Tactical.Player;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// The War Effort waves and their end, the gunship, the guided missile and the predator drone, on the player's level scenes.
	public class OtherMissionsTests : GameTest
	{
		/// <summary>
		/// Path prefix of the wave level's canvas; the tests join it with child names to reach the
		/// banner, the amount texts and the menus.
		/// </summary>
		const string Wave = "Level/WaveCanvas/";
		static string Scene => SceneManager.GetActiveScene().name;

		/// <summary>
		/// xUnit builds a new instance for each test, so these hold the values as each test begins;
		/// Dispose compares the current stats with them.
		/// </summary>
		readonly int rubies = GamePlayerStats.RubyCurrency, cash = GamePlayerStats.CashCurrency, tutorialSeen = GamePlayerStats.SeenWarEffortTutorial;

		/// <summary>
		/// PauseGame.paused is static, so a pause left by an earlier test would otherwise carry
		/// into this one.
		/// </summary>
		public OtherMissionsTests() => PauseGame.paused = false;

		public override void Dispose()
		{
			PauseGame.paused = false;
			// Spends what was gained since construction: with 7 rubies saved and 9 now,
			// UseRubies(2) brings the count back to 7.
			GamePlayerStats.UseRubies(GamePlayerStats.RubyCurrency - rubies);
			GamePlayerStats.UseCash(GamePlayerStats.CashCurrency - cash);
			// StartWaves overwrites this flag, so the saved value is put back here.
			GamePlayerStats.SeenWarEffortTutorial = tutorialSeen;
			base.Dispose();
		}
		static string Text(string path) => Program.Find<Text>(path).text;
		/// <summary>
		/// GameObject.Find returns only active objects, so Shown is false for an object that exists
		/// but is switched off, as the later spawn point and the landed flare are checked.
		/// </summary>
		static bool Shown(string name) => GameObject.Find(name) != null;

		// the wave level after its fade-in, the tutorial seen or not; the first wave is out by then
		// (fromMenu: started as the player does, so the menu's save manager is there for the ad's save)
		static EnemyWaveController StartWaves(bool tutorial = false, bool fromMenu = false)
		{
			if (fromMenu)
			{
				// A stored region lets the boot go straight to the main menu, as the region test
				// in StartTests shows, so no region dialog has to be answered.
				PlayerPrefs.SetInt("SelectedRegion", 0);
				Load(Scenes.Boot);
				// Polls at most 40 times half a second, 20 s in all; if the menu never comes, the
				// load below still runs and the asserts decide.
				for (int i = 0; i < 40 && Scene != "MainMenu"; i++)
					Wait(0.5f);
			}
			// 0 marks the tutorial as unseen so the narrator plays; otherwise the level starts
			// with it seen.
			GamePlayerStats.SeenWarEffortTutorial = tutorial ? 0 : 1;
			// Resets the reached wave so the record and medal texts are judged from zero.
			GamePlayerStats.WaveNumberReached = 0;
			// Seeds UnityEngine.Random so its draws come in the same order every run.
			Random.InitState(7);
			Load(Scenes.WaveLevel);
			Wait(1.5f);
			// Looked up after the load, so the controller returned belongs to the newly loaded
			// level.
			return Object.FindObjectOfType<EnemyWaveController>();
		}

		/// <summary>
		/// Killed soldiers stay in the scene, so only those whose IsAlive is true count toward a
		/// wave.
		/// </summary>
		static Soldier2Controller[] Alive() => Object.FindObjectsOfType<Soldier2Controller>().Where(s => s.IsAlive).ToArray();

		// shoots every soldier of the wave; the next wave is announced once the text has scrolled in
		static void ClearWave()
		{
			// A 100-damage head hit along a ray from the origin toward the soldier, with no
			// shooter passed.
			foreach (var s in Alive())
				s.IsHitBy(null, new Ray(Vector3.zero, s.transform.position.normalized), 100f, BodyPart.BodyPartId.BODYPART_HEAD);
			// 1.2 s lets the banner text scroll in before the caller reads it.
			Wait(1.2f);
		}

		[Fact]
		public void WavesComeFromTheSpawnPointsOneAfterTheOtherWithTheRecordRewardsAndASupplyDrop()
		{
			var waves = StartWaves(tutorial: true);
			Assert.True(GameHelpers.IsWaveLevel);
			// With the tutorial unseen the narrator appears, and the level itself sets the flag to
			// 1.
			Assert.True(Shown("Narrator"));
			Assert.Equal(1, GamePlayerStats.SeenWarEffortTutorial);
			Assert.Equal(2, Alive().Length);
			// Every soldier of the first wave must stand within 1.5 m of one of the known spawn
			// points.
			Assert.All(Alive(), s => Assert.Contains(Scenes.WaveSpawnPoints, p => (p - s.transform.position).magnitude < 1.5f));

			ClearWave();
			// After wave 1 the banner says NEW RECORD while BestWave holds 0, three soldiers form
			// the next wave, and the rewards so far are 50 cash and 2 diamonds.
			Assert.Equal("Wave 1\nNEW RECORD", Text(Wave + "WaveBanner/CurrentWaveText"));
			Assert.Equal(0, PlayerPrefs.GetInt("BestWave", -1));
			Assert.Equal(3, Alive().Length);
			Assert.Equal(1, waves.WaveNum);
			Assert.Equal("50", Text(Wave + "CashAmountText"));
			Assert.Equal("2", Text(Wave + "DiamondsAmountText"));
			// The spawn point numbered after the known count stays off until wave 2 is cleared.
			Assert.False(Shown("WaveSpawnPoint" + Scenes.WaveSpawnPoints.Length));

			ClearWave();
			// After wave 2 the banner shows BRONZE, BestWave rises to 1 and the extra spawn point
			// is active for the four soldiers.
			Assert.Equal("Wave 2\nBRONZE", Text(Wave + "WaveBanner/CurrentWaveText"));
			Assert.Equal(1, PlayerPrefs.GetInt("BestWave"));
			Assert.Equal(2, GamePlayerStats.WaveNumberReached);
			Assert.True(Shown("WaveSpawnPoint" + Scenes.WaveSpawnPoints.Length));
			Assert.Equal(4, Alive().Length);

			// the supply drop of wave 2 or 3: a flare at a supply point and the parachute 80 m above it
			if (!Shown("Parachute(Clone)"))
				ClearWave();
			var parachute = GameObject.Find("Parachute(Clone)");
			var flare = GameObject.Find("SupplyDropFlareParticle(Clone)").transform.position;
			Assert.Contains(Scenes.SupplyPoints, p => p == flare);
			// 70 m rather than the full 80 leaves room for the parachute having already fallen a
			// little.
			Assert.True(parachute.transform.position.y > flare.y + 70f);
			Assert.StartsWith("ETA: ", Text("SupplyDropFlareParticle(Clone)/Marker Objective/MarkerIcon/MarkerText"));
			// Steps one frame at a time, at most 900, until the parachute is within 1 cm of the
			// flare's height; by then the flare is gone.
			for (int i = 0; i < 900 && parachute.transform.position.y > flare.y + 0.01f; i++)
				Frames(1);
			Assert.False(Shown("SupplyDropFlareParticle(Clone)"));
			// Two more frames let the landed crate's marker switch from the ETA to its
			// self-destruct countdown.
			Frames(2);
			Assert.StartsWith("Self destruct: ", Text("Parachute(Clone)/SupplyCrate/Marker Objective/MarkerIcon/MarkerText"));
			// Taken before the crate is shot, so the asserts below measure only that shot: 200
			// cash and one more supply drop.
			int cash = waves.cashRewardGained, drops = GamePlayerStats.WaveSupplyDrop;
			const string controls = "Level/_SniperHUD/HUDCanvas/SniperHUDOverlay/RightCornerControls/";
			// The aim button scopes in first; the crate is then aimed at and the fire button
			// shoots it.
			Run("tap " + controls + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(0.5f);
			AimAt(parachute.transform.Find("SupplyCrate").position);
			Run("tap " + controls + "FirebuttonContainer/FireButton");
			Wait(1.5f);
			Assert.Equal(cash + 200, waves.cashRewardGained);
			Assert.Equal(drops + 1, GamePlayerStats.WaveSupplyDrop);
		}

		[Fact]
		public void AtZeroHealthTheDefeatMenuOffersAContinueThatDoublesInPriceThenGivingUpPaysHalfAndTheSummaryFollows()
		{
			// Sets rubies to exactly 5: with 12 it adds -7, with 3 it adds 2.
			GamePlayerStats.AddRubies(5 - GamePlayerStats.RubyCurrency);
			var waves = StartWaves();
			ClearWave();
			// Cash after the first wave, the base for what giving up pays.
			int cash = GamePlayerStats.CashCurrency;

			// Health is set to zero directly; two frames let the mode open the defeat menu, which
			// stops time.
			SniperGameMode.PlayerHealth = 0f;
			Frames(2);
			Assert.True(Shown("DefeatMenu"));
			Assert.Equal(0f, Time.timeScale);
			// The first continue costs 1 ruby, 5 to 4, refills health to 5 and closes the menu.
			Run("tap " + Wave + "DefeatMenu/ContinueButton");
			Assert.Equal(4, GamePlayerStats.RubyCurrency);
			Assert.Equal(5f, SniperGameMode.PlayerHealth);
			Assert.False(Shown("DefeatMenu"));
			Assert.Equal(0, waves.WaveNum);

			SniperGameMode.PlayerHealth = 0f;
			Frames(2);
			// The second continue costs twice as much, 4 to 2.
			Run("tap " + Wave + "DefeatMenu/ContinueButton");
			Assert.Equal(2, GamePlayerStats.RubyCurrency);

			SniperGameMode.PlayerHealth = 0f;
			Frames(2);
			// Computed before giving up: the current experience plus 100, the wave number and the
			// cleared chapters.
			long experience = GamePlayerStats.PlayerExperience + 100 + waves.WaveNum + GamePlayerStats.ClearedChapters;
			// Giving up pays half: 25 of the wave's 50 cash and 1 of its 2 diamonds, taking rubies
			// from 2 to 3.
			Run("tap " + Wave + "DefeatMenu/GiveUpButton");
			Assert.Equal(25, GamePlayerStats.WaveCashGained);
			Assert.True(GamePlayerStats.CashCurrency >= cash + 25);
			Assert.Equal(3, GamePlayerStats.RubyCurrency);
			Assert.Equal(experience, GamePlayerStats.PlayerExperience);
			// the give-up key held afterwards pays nothing more
			cash = GamePlayerStats.CashCurrency;
			EngineHost.SetKey(KeyCode.Y, true);
			Frames(3);
			EngineHost.SetKey(KeyCode.Y, false);
			Assert.Equal(cash, GamePlayerStats.CashCurrency);
			// Giving up is not a bail-out, yet the state becomes success and, 5 s later, the
			// summary counts the level as won.
			Assert.False(GamePlayerStats.WaveSuccsessfulBailOut);
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS, SniperGameMode.GameState);
			Wait(5f);
			Assert.Equal(Scenes.SniperSummary, Scene);
			Assert.True(SniperGamePlayer.WonLevel);
		}

		[Fact]
		public void ContinuingWithoutEnoughDiamondsLeavesThePlayerDefeated()
		{
			// Spends every ruby so the continue cannot be paid.
			GamePlayerStats.UseRubies(GamePlayerStats.RubyCurrency);
			StartWaves();
			SniperGameMode.PlayerHealth = 0f;
			Frames(2);
			Run("tap " + Wave + "DefeatMenu/ContinueButton");
			// The tap changes nothing: rubies and health stay 0, the menu stays open and the state
			// stays NORMAL.
			Assert.Equal(0, GamePlayerStats.RubyCurrency);
			Assert.Equal(0f, SniperGameMode.PlayerHealth);
			Assert.True(Shown("DefeatMenu"));
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_NORMAL, SniperGameMode.GameState);
		}

		[Fact]
		public void TheBailOutAdPaysTheRewardsTimesOneAndAQuarter()
		{
			// Makes the shown ad report a finished view, so the reward is paid.
			Advertisement.TestResult = ShowResult.Finished;
			StartWaves(fromMenu: true);
			int rubies = GamePlayerStats.RubyCurrency;
			ClearWave();
			Run("tap " + Wave + "BailoutPanel/BailOutButton");
			Assert.True(Shown("OfferMenu"));
			Assert.True(PauseGame.paused);
			Run("tap " + Wave + "OfferMenu/WatchAdButton");
			// One and a quarter of wave 1's rewards, truncated: 50 cash gives 62.5, so 62, and 2
			// diamonds give 2.5, so 2.
			Assert.Equal(62, GamePlayerStats.WaveCashGained);
			Assert.Equal(rubies + 2, GamePlayerStats.RubyCurrency);
			Assert.True(GamePlayerStats.WaveSuccsessfulBailOut);
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS, SniperGameMode.GameState);
		}

		[Fact]
		public void TheGunshipsHowitzerKillsTheSquadAtItsFireRateAndTheMissionEndsInTheSummary()
		{
			Load(Scenes.GunshipLevel);
			Wait(1.5f);
			var camera = Camera.main;
			// The camera controller is in its gunship state, starting at a 20° view.
			Assert.IsType<tactical.camera.CameraGunShipState>(camera.GetComponent<tactical.camera.CameraController>().ActiveState);
			Assert.Equal(20f, camera.fieldOfView);
			Run("tap Level/_CanvasGunShip/SwitchGun105");
			// Switching to the 105 mm widens the view to 40° and swaps the activation icons.
			Assert.Equal(40f, camera.fieldOfView);
			Assert.True(Shown("Activated105"));
			Assert.False(Shown("Activated40"));
			// a pinch outwards zooms in as far as the 25 mm's view
			Run("pinch 100");
			Assert.Equal(10f, camera.fieldOfView);

			// the fire button held for half a second: one shot at the 105 mm's rate
			Run("press Level/_CanvasGunShip/FireButton");
			Wait(0.5f);
			Run("release Level/_CanvasGunShip/FireButton");
			// Half a second of holding yields exactly one 105 mm shot; a second later the three
			// soldiers are dead and the mode has succeeded with 3 stars, and 4 s on the summary is
			// loaded with this level stored as the last played.
			Assert.Equal(1, SniperGamePlayer.ShotsFired105);
			Wait(1f);
			Assert.Equal(3, GameHelpers.DeadEnemySoldierList.Count);
			Assert.Equal(GunshipGameMode.GunshipGameState.GUNSHIPGAME_SUCCESS, GunshipGameMode.GameState);
			Assert.Equal(3, SniperGamePlayer.StarsEarned);
			Wait(4f);
			Assert.True(SniperGamePlayer.WonLevel);
			Assert.Equal(Scenes.GunshipLevel, PlayerPrefs.GetString("LastSniperScene"));
			Assert.Equal(Scenes.SniperSummary, Scene);
			Assert.True(GunshipGameMode.IsInSummary);
		}

		static Missile StartMissile()
		{
			Load(Scenes.MissileLevel);
			// Half a second is enough for the missile to exist in the loaded level.
			Wait(0.5f);
			return Object.FindObjectOfType<Missile>();
		}

		[Fact]
		public void TheMissileArmsLocksOnAndDestroysTheShipsThenTheSummaryLoads()
		{
			var missile = StartMissile();
			// The tagged point the missile is flown toward, used to judge how close it is.
			var center = GameObject.FindWithTag("MissileTargetCenter").transform.position;
			Assert.Equal("SAFE", Text("MissileHud/Minimal/WeaponStatusText"));
			// The first Mouse0 press arms the missile; half a second later the HUD reads ARMED and
			// LOCKED and the camera follows the lock.
			Run("key Mouse0");
			Assert.Equal(Missile.MissileState.InFlightArmed, missile.CurrentState);
			Wait(0.5f);
			Assert.Equal("ARMED", Text("MissileHud/Minimal/WeaponStatusText"));
			Assert.Equal("LOCKED", Text("MissileHud/Extra/TargetLockText"));
			Assert.IsType<tactical.camera.CameraMissileLockTargetState>(Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState);
			Run("key Mouse0");
			Assert.Equal(Missile.MissileState.InFlightLocked, missile.CurrentState);
			// Advances at most 300 frames until the missile is within 12 m of the centre, close
			// enough for the detonation below to kill every target.
			for (int i = 0; i < 300 && (center - missile.transform.position).magnitude > 12f; i++)
				Frames(1);
			Run("key Mouse0");
			Assert.Equal(Missile.MissileState.Exploded, missile.CurrentState);
			Assert.All(Object.FindObjectsOfType<MissileTarget>(), t => Assert.True(t.IsDead));
			// After 6 s the summary has loaded, counting both targets as kills.
			Wait(6f);
			Assert.True(MissileGamePlayer.Succeeded);
			Assert.Equal(2, MissileGamePlayer.EnemiesKilled);
			Assert.Equal(Scenes.MissileLevel, PlayerPrefs.GetString("LastMissileScene"));
			Assert.Equal(Scenes.MissileSummary, Scene);
		}

		[Fact]
		public void AMissileSteeredAwayThatBlowsUpWithNoTargetInRangeCrashesAndFailsTheMission()
		{
			var missile = StartMissile();
			// Heading before steering; Mathf.DeltaAngle takes the shortest signed difference, so
			// 350° to 5° counts as 15°.
			float heading = missile.transform.eulerAngles.y;
			// Full Mouse X for 0.5 s turns the missile more than 10° off its heading.
			EngineHost.SetAxis("Mouse X", 1f);
			Wait(0.5f);
			EngineHost.SetAxis("Mouse X", 0f);
			Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, missile.transform.eulerAngles.y)) > 10f);
			// Arm, lock and detonate: with no target in range the third press crashes the missile
			// and switches it off, leaving every target alive.
			Run("key Mouse0");
			Run("key Mouse0");
			Run("key Mouse0");
			Assert.Equal(Missile.MissileState.Chrashed, missile.CurrentState);
			Assert.False(missile.gameObject.activeSelf);
			Assert.All(Object.FindObjectsOfType<MissileTarget>(), t => Assert.False(t.IsDead));
			Wait(4f);
			Assert.False(MissileGamePlayer.Succeeded);
			Assert.Equal(0, MissileGamePlayer.EnemiesKilled);
			Assert.Equal(Scenes.MissileSummary, Scene);
		}

		[Fact]
		public void APredatorClimbingAboveTheCeilingIsShotDownAndTheMissionFails()
		{
			Load(Scenes.PredatorLevel);
			var predator = Object.FindObjectOfType<Predator>();
			var mode = Object.FindObjectOfType<PredatorGameMode>();
			// One frame of Mouse Y at -1 sets the drone climbing; 7 s later it is more than 20 m
			// above its start.
			EngineHost.SetAxis("Mouse Y", -1f);
			Frames(1);
			EngineHost.SetAxis("Mouse Y", 0f);
			Wait(7f);
			Assert.True(predator.transform.position.y > Scenes.PredatorStart.y + 20f);
			// Above that height it is vulnerable and an anti-air cannon is spawned, while the
			// mission is still running.
			Assert.True(mode.IsMissileVulnerable);
			Assert.True(Shown("AntiAirCannon(Clone)"));
			Assert.Equal(PredatorGameMode.PredatorGameState.PLAYING, mode.GameState);
			// Ten more seconds: the drone is shot down and switched off, and the mission has
			// failed after more than 10 s of game time.
			Wait(10f);
			Assert.Equal(Predator.PredatorState.Chrashed, predator.CurrentState);
			Assert.False(predator.gameObject.activeSelf);
			Assert.Equal(PredatorGameMode.PredatorGameState.FAILED, mode.GameState);
			Assert.False(PredatorGamePlayer.Succeeded);
			Assert.True(PredatorGamePlayer.GameTime > 10.0);
			Wait(3.5f);
			// The predator mission ends in the missile summary scene.
			Assert.Equal(Scenes.MissileSummary, Scene);
		}
	}
}
