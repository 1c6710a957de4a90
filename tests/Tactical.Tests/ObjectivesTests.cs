/*
 * Plays sniper levels 001 and 002 through the HUD's tap commands and checks objectives by index,
 * markers, scripted level objects and secret keys. ScopeIn loads a level, waits out the fade,
 * raises the player's health and enters the scope. PanTo taps a marker to turn the camera, Fire
 * shoots and then waits, and Until polls a condition. Scene objects are found by full hierarchy
 * path, inactive ones included. Triggers are entered by sending OnTriggerEnter directly, without
 * physics. Tests that write key or level progress clear it in finally blocks.
 */
using System.Linq;
using SmartLocalization;
using tactical.characters.civilian;
using tactical.characters.soldier2;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.markersystem;
using tactical.objects.secrets;
using tactical.objects.vehicles;
using tactical.objects.vehicles.drone;
using Tactical.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static tactical.objectivesystem.ObjectiveSystem;

namespace Tactical.Tests
{
	// Objectives, markers, level scripting, secrets and keys on the sniper levels 001 (desert day) and 002 (city night).
	public class ObjectivesTests : GameTest
	{
		/// <summary>
		/// Scene names of the two levels, and the HUD path under which the aim, stop-aim and fire
		/// buttons sit.
		/// </summary>
		const string Desert = "001SniperDesertDay", City = "002SniperCityNight";
		const string Controls = "Level/_SniperHUD/HUDCanvas/SniperHUDOverlay/RightCornerControls/";

		// the secret helper's statics as a new start of the game has them (a drone call left from another level would carry over)
		public ObjectivesTests()
		{
			// Each name must match a non-public static field, and each value must have that
			// field's type exactly, since SetValue throws on a mismatch; this is why currentID
			// gets a short.
			foreach (var (name, value) in new (string, object)[] { ("currentID", (short)-1), ("uncoverdNewSecret", false), ("droneIsActive", false), ("idleAtSpawn", false) })
				typeof(SecretHelper).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, value);
		}

		/// <summary>
		/// Returns the first scene object with exactly this path, active or not, or null if none
		/// has it; tests check activeSelf themselves.
		/// </summary>
		static GameObject Find(string path) => EngineHost.SceneObjects.FirstOrDefault(o => Program.PathOf(o.transform) == path);
		/// <summary>
		/// Finds an active objective row (a clone of NewObjectiveText) whose text starts with the
		/// prefix; a row that isn't shown gives null.
		/// </summary>
		static Text Row(string text) => EngineHost.SceneObjects.Where(o => o.activeInHierarchy && o.name == "NewObjectiveText(Clone)")
			.Select(o => o.GetComponent<Text>()).FirstOrDefault(t => t.text.StartsWith(text));
		/// <summary>
		/// How often the Observer on that object has fired; this throws if the path is missing or
		/// holds no Observer.
		/// </summary>
		static int Count(string observer) => Find(observer).GetComponent<Observer>().triggerCount;
		/// <summary>
		/// Calls the trigger's OnTriggerEnter handler with the other object's collider through
		/// SendMessage, so the test decides when the entry happens.
		/// </summary>
		static void Enter(string trigger, string other) => Find(trigger).SendMessage("OnTriggerEnter", Find(other).GetComponent<Collider>());

		// the level after its fade-in, looking through the scope
		static void ScopeIn(string level)
		{
			Load(level);
			Wait(1.5f);
			SniperGameMode.PlayerHealth = 1000f; // the other areas' enemies can't end the level before the test is done
			Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
			// Half a second lets the scope open before the first pan or shot.
			Wait(0.5f);
		}

		static void Until(System.Func<bool> done)
		{
			// At most 200 polls of 0.2 s, which is 40 s of game time. If the condition never
			// holds, this returns without failing and the next assertion reports it.
			for (int i = 0; i < 200 && !done(); i++)
				Wait(0.2f);
		}

		static void Fire(float wait = 3.5f)
		{
			// The default 3.5 s after the shot leaves time for the hit and what it sets off;
			// shorter waits are passed where a test checks an earlier state.
			Run("tap " + Controls + "FirebuttonContainer/FireButton");
			Wait(wait);
		}

		// taps the marker icon over TARGET: the camera pans to it (and stays once the pan is over)
		static void PanTo(string target)
		{
			Run("tap " + target + "/Marker/MarkerIcon");
			// Polls for up to 6 s (30 × 0.2) while the pan helper reports itself active.
			for (int i = 0; i < 30 && PanToTargetHelper.Instance.GetIsActive(); i++)
				Wait(0.2f);
		}

		static void KillEnemies()
		{
			// Soldiers 1 to 3, each brought under the crosshair by its marker before the shot.
			for (int n = 1; n <= 3; n++)
			{
				PanTo("Level/Enemies/EnemySoldier" + n);
				Fire();
			}
		}

		[Fact]
		public void ObjectivesActivateOneByOneCompleteByTheirConditionsAndTheKillsWinTheMission()
		{
			ScopeIn(Desert);
			// Right after the scope opens, no elimination row is shown yet.
			Assert.Null(Row("Eliminate"));
			Until(() => ObjectiveIsActive(4));
			Wait(3f);
			// Desert objectives 0 to 6: the scan (1) is already done and its row grey. The radio
			// tower (2) stays white until shot, after which 5 activates and is completed by
			// panning to the extraction point. The three kills complete 0 and earn three stars.
			Assert.Equal(new[] { true, false, true, true, true, false, false }, Enumerable.Range(0, 7).Select(ObjectiveIsActive));
			Assert.True(ObjectiveIsCompleted(1));
			Assert.Equal("Scan the enemy officer (1/1)", Row("Scan").text);
			Assert.Equal(Color.gray, Row("Scan").color);
			Assert.Equal(Color.white, Row("Destroy the radio tower (0/1)").color);

			PanTo("Level/RadioTower");
			Fire();
			Assert.True(ObjectiveIsCompleted(2));
			Wait(3f);
			Assert.True(ObjectiveIsActive(5));
			PanTo("Level/ExtractionPoint");
			Assert.True(ObjectiveIsCompleted(5));
			Until(() => ObjectiveIsDone(3));
			Assert.True(ObjectiveIsCompleted(3));

			KillEnemies();
			Assert.True(ObjectiveIsCompleted(0));
			Assert.Equal(3, SniperGamePlayer.StarsEarned);
		}

		[Fact]
		public void SpottedSideObjectiveFailsAloneAndTheInformantsDeathFailsTheMission()
		{
			ScopeIn(Desert);
			Until(() => ObjectiveIsActive(4));
			// Setting the detected flag fails only objective 3. The mission goes on, and 6 appears
			// with its row in italics.
			SniperGameMode.PlayerDetected = true;
			Frames(2);
			Assert.True(ObjectiveIsFailed(3));
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_NORMAL, SniperGameMode.GameState);
			Wait(4f);
			Assert.True(ObjectiveIsActive(6));
			Assert.Equal(FontStyle.Italic, Row("Stay undetected").fontStyle);

			// Killing the informant hides InformantAlive and fails 4, which also fails the
			// mission. The failure reason is the localized text of that objective's failure key,
			// and 0 is never done.
			AimAt(Find("Level/Informant/Head").transform.position); // shot through his hitboxes
			Fire();
			Assert.False(Find("Level/Objectives/InformantObjective/InformantAlive").activeSelf);
			Assert.True(ObjectiveIsFailed(4));
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_FAILED, SniperGameMode.GameState);
			Assert.Equal(LanguageManager.Instance.GetTextValue("001SInformantObjective_tactical.objectivesystem.failure.ObjectStateObjectiveFailure"), SniperGamePlayer.FailureReason);
			Assert.False(ObjectiveIsDone(0));
		}

		[Fact]
		public void SubManualShotCountAndTriggerConditionsOnTheCityLevel()
		{
			ScopeIn(City);
			// On the city level, 1 completes only once both 3 (generator) and 2 (fuel truck) are
			// done. That also turns ConvoySabotaged on without ending the mission.
			Until(() => ObjectiveIsActive(2) && ObjectiveIsActive(3));
			Assert.True(ObjectiveIsActive(1));
			PanTo("Level/Generator");
			Fire();
			Assert.True(ObjectiveIsCompleted(3));
			Assert.False(ObjectiveIsDone(1));
			PanTo("Level/FuelTruck");
			Fire(1.5f);
			Assert.True(ObjectiveIsCompleted(2) && ObjectiveIsCompleted(1));
			Assert.True(Find("Level/ConvoySabotaged").activeSelf);
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_NORMAL, SniperGameMode.GameState);

			// The manual calls return true when they change objective 6. They return false for
			// failing it after completion and for an index with no objective, such as 42.
			Assert.True(ManualObjectiveActivation(6));
			Until(() => ObjectiveIsActive(6));
			Assert.True(ManualObjectiveCompletion(6));
			Frames(2);
			Assert.True(ObjectiveIsCompleted(6));
			Assert.False(ManualObjectiveFailure(6));
			Assert.False(ManualObjectiveActivation(42));

			// Setting the shot counter to 11 fails objective 5 within two frames, while the
			// mission stays in its normal state.
			SniperGamePlayer.ShotsFired = 11;
			Frames(2);
			Assert.True(ObjectiveIsFailed(5));
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_NORMAL, SniperGameMode.GameState);

			Until(() => ObjectiveIsActive(7)); // the truck, set off by the generator's end, drove through the street trigger into the escort zone
			Assert.False(Find("Level/StreetLight").activeSelf);
			Until(() => ObjectiveIsCompleted(7)); // the informant walked the alley, the checkpoint (after its start at 8 s) and into the safehouse
			Assert.True(ObjectiveIsCompleted(8));
			// Entering the checkpoint again after 8 is complete leaves it completed, not failed.
			Enter("Level/Objectives/CheckpointObjective", "Level/ArmoredTruck");
			Frames(2);
			Assert.False(ObjectiveIsFailed(8));
		}

		[Fact]
		public void MarkersScanOnTheCrosshairStayOnScreenAndPanTheCameraToTheirTarget()
		{
			// Both levels share the marker layout. EnemySoldier1's marker scans under the
			// crosshair, its meter part-filled after 0.3 s and hidden once the scan ends. The
			// active icon then sits at the target's screen point.
			foreach (var level in new[] { Desert, City })
			{
				ScopeIn(level);
				var officer = Find("Level/Enemies/EnemySoldier1/Marker").GetComponent<Marker>();
				Wait(0.3f);
				Assert.True(officer.IsScanning);
				var meter = officer.GetComponentInChildren<Slider>();
				Assert.InRange(meter.value, 0.1f, 0.9f);
				Wait(1f);
				Assert.True(officer.IsActive && officer.MarkerIconTransform.GetComponent<Image>().enabled);
				Assert.False(meter.transform.parent.gameObject.activeSelf);
				var icon = Camera.main.WorldToScreenPoint(officer.transform.position);
				Assert.Equal(new Vector2(icon.x, icon.y), (Vector2)officer.MarkerIconTransform.position);

				var side = Find("Level/Enemies/EnemySoldier3");
				PanTo("Level/Enemies/EnemySoldier3");
				// The pan ends with the camera facing the soldier's AttackTransform to within half
				// a degree.
				Assert.True(Vector3.Angle(Camera.main.transform.forward, side.transform.Find("AttackTransform").position - Camera.main.transform.position) < 0.5f);
				var far = level == Desert ? "Level/ExtractionPoint" : "Level/Safehouse";
				PanTo(far);
				Wait(1.5f);
				var marker = Find(far + "/Marker").GetComponent<Marker>();
				Assert.True(marker.IsActive);
				PanTo("Level/Enemies/EnemySoldier3");
				Frames(1);
				// After the camera turns away, the far target's icon stays on screen: on the
				// desert level at 0.8 of half the screen height from the centre, on the city level
				// at x = 32.
				Vector2 at = marker.MarkerIconTransform.position, center = new Vector2(Screen.width, Screen.height) / 2f;
				if (level == Desert)
					Assert.Equal(Screen.height / 2f * 0.8f, (at - center).magnitude, 1);
				else
					Assert.Equal(32f, at.x, 1);
			}
		}

		[Fact]
		public void NotifiersObserversAndTimersScriptTheDesertLevel()
		{
			// After the radio tower is hit, its observer counts one trigger, the wreck shows and
			// the alarm light stays off. The supply drop appears only after a further 1.5 s, the
			// scout drone moves, and the smoke signal is gone 6 s later.
			ScopeIn(Desert);
			Assert.False(Find("Level/ScoutDrone").activeSelf);
			PanTo("Level/RadioTower");
			Fire(1.5f);
			Assert.Equal(1, Count("Level/RadioObserver"));
			Assert.True(Find("Level/RadioWreck").activeSelf);
			Assert.False(Find("Level/AlarmLight").activeSelf);
			Assert.False(Find("Level/SecretSupplyDrop").activeSelf);
			Wait(1.5f);
			Assert.True(Find("Level/SecretSupplyDrop").activeSelf);
			var scout = Find("Level/ScoutDrone").transform.position;
			Wait(1f);
			Assert.NotEqual(scout, Find("Level/ScoutDrone").transform.position);
			Assert.True(Find("Level/SmokeSignal").activeSelf);
			Wait(6f);
			Assert.False(Find("Level/SmokeSignal").activeSelf);
		}

		[Fact]
		public void TheConvoysNotifiersDriveTheGateTheTruckAndTheCameraWarp()
		{
			ScopeIn(City);
			// The generator shot enables the truck and counts one gate trigger. The gate's play
			// flag shows only after leaving the scope. The fuel truck shot sets sequence 1 and
			// Open, then warps the camera to the rooftop and completes 1.
			var truck = Find("Level/ArmoredTruck").GetComponent<Vehicle>();
			var gate = Find("Level/Gate").GetComponent<Animator>();
			Assert.False(truck.enabled);
			PanTo("Level/Generator");
			Fire(1.5f);
			Assert.Equal(1, Count("Level/Gate"));
			Assert.True(truck.enabled);
			Assert.Equal(0, gate.GetInteger("sequence"));
			Assert.False(gate.GetBool("Open") || gate.GetBool("play"));
			Run("tap " + Controls + "StopAimButton");
			Wait(1f);
			Assert.True(gate.GetBool("play"));
			Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(0.5f);
			PanTo("Level/FuelTruck");
			Fire(1.5f);
			Assert.Equal(1, gate.GetInteger("sequence"));
			Assert.True(gate.GetBool("Open"));
			var rooftop = Find("Level/Rooftop").transform.position;
			Until(() => Camera.main.transform.position == rooftop);
			Assert.Equal(1, Count("Level/CameraWarp"));
			Assert.True(ObjectiveIsCompleted(1));
		}

		[Fact]
		public void StreetTriggersTeleportDetonateAlertAndSwitchObjects()
		{
			// Without entering the scope, each street trigger is entered by hand. The tunnel moves
			// the informant to its exit, and the mine, entered by the informant and then the
			// truck, is gone with the truck's health below 30. The tripwire alerts soldier 2. The
			// street trigger turns the light and roadblock off, with the roadblock back after 0.6
			// s, and the alley brings reinforcements within 2.2 s.
			Load(City);
			Wait(1f);
			Enter("Level/Tunnel", "Level/Informant");
			Assert.Equal(Find("Level/TunnelExit").transform.position, Find("Level/Informant").transform.position);
			Enter("Level/Mine", "Level/Informant");
			Enter("Level/Mine", "Level/ArmoredTruck");
			Frames(2);
			Assert.False(Find("Level/Mine").activeSelf);
			Assert.True(Find("Level/ArmoredTruck").GetComponent<VehicleHealth>().health < 30f);
			var soldier = Find("Level/Enemies/EnemySoldier2");
			Enter("Level/Tripwire", "Level/Enemies/EnemySoldier2/UpperBody");
			Assert.True(soldier.GetComponent<Soldier2Controller>().AboutToPerceptPlayer);
			Enter("Level/StreetTrigger", "Level/ArmoredTruck");
			Frames(2);
			Assert.False(Find("Level/StreetLight").activeSelf);
			Assert.False(Find("Level/Roadblock").activeSelf);
			Wait(0.6f);
			Assert.True(Find("Level/Roadblock").activeSelf);
			Enter("Level/Alley", "Level/Informant");
			Wait(2.2f);
			Assert.True(Find("Level/Reinforcements").activeSelf);
		}

		[Fact]
		public void UncoveredSecretIsDeliveredByTheDroneSavedWithTheWinAndItsKeyReachesTheChests()
		{
			GamePlayerStats.SetKeyProgressForScene(Desert, 3); // keys 0 and 1 found before: the third secret earns the third star
			try
			{
				PlayerPrefs.SetInt("SelectedRegion", 0); // started as a returning player, so the summary's leaderboard is in place
				// Boot runs until MainMenu is active, so the game has started as a player's would
				// before the level loads.
				Load(Scenes.Boot);
				Until(() => SceneManager.GetActiveScene().name == "MainMenu");
				Wait(1f);
				ScopeIn(Desert);
				var drone = Find("_Secrets/SecretDrone");
				Assert.False(drone.activeSelf);
				// Shooting the crate's cover sends the drone with the secret to pick up. Within 15
				// s it has delivered it, hiding itself and the crate, and _Secrets counts one
				// trigger.
				AimAt(Find("Level/SecretCrate2/Cover").transform.position);
				Fire(1f);
				Assert.True(drone.activeSelf);
				Assert.NotNull(drone.GetComponent<SecretDroneController>().secretToPickUp);
				Wait(15f);
				Assert.False(drone.activeSelf);
				Assert.False(Find("Level/SecretCrate2").activeSelf);
				Assert.Equal(1, Count("_Secrets"));

				KillEnemies();
				Wait(5f);
				// The win saves the third key bit, so 3 (bits 0 and 1) becomes 7. One key was
				// collected this run, the summary shows 3/3, and the level's progress reads 1 in
				// its low byte.
				Assert.Equal(7, GamePlayerStats.GetKeyProgressForScene(Desert));
				Assert.Equal(1, SniperGamePlayer.KeysCollected);
				Assert.Equal("3/3", Program.Find<Text>("SummaryCanvas/SummaryRoot/KeysFoundText").text);
				Assert.Equal(1, GamePlayerStats.GetProgressForScene(Desert) & 0xFF);
				Run("tap SummaryCanvas/SummaryRoot/ContinueButton");
				Wait(1.5f);
				Assert.Equal("X 1", Program.Find<Text>("Canvas/Keys").text);
			}
			finally
			{
				// Both saved values go back to zero, so later tests see the level without keys or
				// progress.
				GamePlayerStats.SetKeyProgressForScene(Desert, 0);
				GamePlayerStats.SetProgressForScene(Desert, 0);
			}
		}

		[Fact]
		public void SecretFoundBeforeIsGoneFromTheLevel()
		{
			// With bit 0 set, the first secret counts as found before: its crate is gone, while
			// the supply drop still holds a key.
			GamePlayerStats.SetKeyProgressForScene(Desert, 1);
			try
			{
				Load(Desert);
				Frames(2);
				Assert.Null(Find("Level/SecretCrate"));
				Assert.NotNull(Find("Level/SecretSupplyDrop/Key"));
			}
			finally
			{
				GamePlayerStats.SetKeyProgressForScene(Desert, 0);
			}
		}
	}
}
