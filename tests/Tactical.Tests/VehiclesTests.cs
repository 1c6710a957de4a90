/*
 * Plays the sniper levels' vehicles, turrets, helicopter, drones, boss and explosives. The
 * player's part is played by aiming the scope with swipes and tapping fire; other checks let the
 * level's AI run for timed waits and poll with bounded loops until an object is gone or has
 * arrived. ScopeIn loads a level, waits out the fade-in and enters the scope with the hard-target
 * damage boost at 0, so hits leave the health values the asserts expect. Dispose restores that
 * boost. Land and Enter send collision and trigger messages directly so projectiles and triggers
 * react as they would on contact.
 */
using tactical.characters.soldier2;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.objects.grenadeLauncher;
using tactical.objects.weapons;
using tactical.objects.vehicles;
using tactical.objects.vehicles.drone;
using tactical.objects.vehicles.helicopter;
using Tactical.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// The vehicles, turrets, helicopter, drones, boss and explosives of the sniper levels (Level/Vehicles), shot at by the player through
	// the scope or left to their own AI; collision and trigger messages are sent as the engine would when things meet.
	public class VehiclesTests : GameTest
	{
		const string Day = "001SniperDesertDay", Night = "002SniperCityNight";
		const string Controls = "Level/_SniperHUD/HUDCanvas/SniperHUDOverlay/RightCornerControls/";
		/// <summary>
		/// Snapshotted at construction, before ScopeIn zeroes it, and restored in Dispose.
		/// </summary>
		readonly int hardTargetBoost = GamePlayerStats.TechHardTargetDamageBoost;

		public override void Dispose()
		{
			GamePlayerStats.TechHardTargetDamageBoost = hardTargetBoost;
			base.Dispose();
		}

		/// <summary>
		/// Returns null when the object is missing or inactive, which the polling loops and asserts
		/// rely on to detect destroyed objects.
		/// </summary>
		static GameObject V(string path) => GameObject.Find("Level/Vehicles/" + path);
		static VehicleHealth Health(string path) => V(path).GetComponent<VehicleHealth>();
		static int Achievement(eAchivementType type) => GamePlayerStats.AchivementValueList[(int)type];
		static int Daily(DailyMission.DailyMissionTypes type) => GamePlayerStats.DailyValueList[(int)type];
		/// <summary>
		/// Sets one finger's touch and advances a frame so the input is read before the next phase.
		/// </summary>
		static void Touch(Vector2 at, TouchPhase phase) { EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = phase }); Frames(1); }

		// the level after its fade-in, looking through the scope, with the rifle's damage untouched by the hard-target tech
		static void ScopeIn(string level)
		{
			GamePlayerStats.TechHardTargetDamageBoost = 0;
			Load(level);
			// 1.5 s for the fade-in before the aim button is tapped.
			Wait(1.5f);
			Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(0.5f);
		}

		// swipes the crosshair onto TARGET as the player does, fires, and waits for the bullet to get there and AFTER seconds more
		static void Shoot(Vector3 target, float after = 0.5f)
		{
			// Up to 10 correcting swipes, stopping once both yaw and pitch are within 0.005
			// degrees of the target direction.
			for (int i = 0; i < 10; i++)
			{
				var cam = Camera.main.transform;
				var want = Quaternion.LookRotation(target - cam.position).eulerAngles;
				float yaw = Mathf.DeltaAngle(cam.eulerAngles.y, want.y), pitch = Mathf.DeltaAngle(cam.eulerAngles.x, want.x);
				if (Mathf.Abs(yaw) < 0.005f && Mathf.Abs(pitch) < 0.005f)
					break;
				// Turns the remaining angles into a swipe length in pixels by dividing by the look
				// speed assumed for one frame. That speed is frame time × 3.5 × the zoom factor
				// (field of view / 60) × the saved sensitivity (default 0.5) × 2.25. Pitch is
				// negated because an upward swipe must lower the camera's x Euler angle.
				var delta = new Vector2(yaw, -pitch) / (Program.FrameTime * 3.5f * Camera.main.fieldOfView / 60f * PlayerPrefs.GetFloat("SniperCameraSense", 0.5f) * 2.25f);
				var from = new Vector2(300f, 300f);
				Touch(from, TouchPhase.Began);
				Touch(from + delta, TouchPhase.Moved);
				Touch(from + delta, TouchPhase.Ended);
				EngineHost.SetTouches();
				Frames(1);
			}
			Run("tap " + Controls + "FirebuttonContainer/FireButton");
			// Flight time is taken as the target's distance from the world origin divided by the
			// rifle's muzzle velocity, plus the extra wait.
			Wait(target.magnitude / ActiveSniperRifle.Instance.RifleProperties.General.Velocity + after);
		}

		// GO lands on the ground: it comes to rest and gets the collision message
		static void Land(GameObject go)
		{
			go.GetComponent<Rigidbody>().velocity = Vector3.zero;
			// The collision comes from the terrain's collider at the object's own position, with
			// an upward normal.
			go.SendMessage("OnCollisionEnter", new Collision(GameObject.Find("Terrain").GetComponent<Collider>(), go.transform.position, Vector3.up, Vector3.down));
		}

		static void Enter(GameObject trigger, GameObject other) => trigger.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());

		[Fact]
		public void ShootingTheOfficerStopsTheJeepAndItsFuelTankBlowsItUpCountingTheKill()
		{
			ScopeIn(Day);
			int jeeps = Achievement(eAchivementType.JeepsDestryed), tanks = Achievement(eAchivementType.FueltanksDestroyed), daily = Daily(DailyMission.DailyMissionTypes.TakeOutJeep);
			var jeep = V("EnemyJeep");
			// A hit on the officer leaves the jeep active, sets the Death parameter to 0.5 and
			// hides the officer's marker.
			Shoot(jeep.transform.Find("Officer").position);
			Assert.True(jeep.activeSelf);
			Assert.Equal(0.5f, jeep.transform.Find("Officer").GetComponent<Animator>().GetFloat("Death"));
			Assert.False(jeep.transform.Find("Officer/OfficerMarker").gameObject.activeSelf);
			// After 8 s the driverless jeep is expected to have stopped within 2 units of its
			// first waypoint.
			Wait(8f);
			Assert.True(jeep.GetComponent<Vehicle>().stop);
			Assert.True((jeep.transform.position - V("JeepRoute/Waypoint1").transform.position).magnitude < 2f);
			Shoot(jeep.transform.Find("FuelTank").position, 0.3f);
			Assert.False(jeep.activeSelf);
			Assert.Equal(jeeps + 1, Achievement(eAchivementType.JeepsDestryed));
			Assert.Equal(tanks + 1, Achievement(eAchivementType.FueltanksDestroyed));
			Assert.Equal(daily + 1, Daily(DailyMission.DailyMissionTypes.TakeOutJeep));
			// the gibs fly off away from the blast's source and the explosion pushes them up
			var gibs = System.Array.Find(Object.FindObjectsOfType<tactical.effects.GibScriptForceDirection>(), g => (g.transform.position - jeep.transform.position).magnitude < 3f);
			// The gibs' push direction must lie within about 26 degrees (cos⁻¹ 0.9) of the
			// direction from the jeep toward the origin, and the hood must fly upward faster than
			// 2 units/s.
			Assert.True(Vector3.Dot(gibs.forceDirection, -jeep.transform.position.normalized) > 0.9f);
			Assert.True(gibs.transform.Find("Hood").GetComponent<Rigidbody>().velocity.y > 2f);
		}

		[Fact]
		public void AJeepHitBelowItsThresholdDrivesOnAlongItsRouteUntilAMineBlowsUp()
		{
			ScopeIn(Day);
			var jeep = V("EnemyJeep");
			// A hit on the body, one unit up and one back, leaves the jeep with 15 health and
			// still driving.
			Shoot(jeep.transform.position + new Vector3(0f, 1f, -1f));
			Assert.Equal(15f, Health("EnemyJeep").health);
			var mine = V("Mine").transform.position;
			// Polls for up to 20 s until the jeep is gone.
			for (int i = 0; i < 40 && jeep.activeSelf; i++)
				Wait(0.5f);
			Assert.False(jeep.activeSelf);
			Assert.True((jeep.transform.position - mine).magnitude < 3f);
			// It blew up within 3 units of the mine, while heading for waypoint 2, and the mine
			// went with it.
			Assert.Equal(2, jeep.GetComponent<Vehicle>().currentWaypointIndex);
			Assert.Null(V("Mine"));
		}

		[Fact]
		public void TheTanksTurretDestroysAFriendlyJeepDrivingIntoItsRange()
		{
			ScopeIn(Day);
			var jeep = V("FriendlyJeep");
			int jeeps = Achievement(eAchivementType.JeepsDestryed);
			for (int i = 0; i < 40 && jeep.activeSelf; i++)
				Wait(0.5f);
			Assert.False(jeep.activeSelf);
			// The friendly jeep must be destroyed within 40 units of the tank. The player's
			// jeep-kill achievement must not change, because the tank destroyed it.
			Assert.True((jeep.transform.position - V("EnemyTank").transform.position).magnitude < 40f);
			Assert.Equal(jeeps, Achievement(eAchivementType.JeepsDestryed));
			var gunner = V("EnemyTank/Turret/Gunner");
			Shoot(gunner.transform.position);
			// Shooting the gunner kills it, removes its marker and disables the turret.
			Assert.True(gunner.GetComponent<VehicleHealth>().health <= 0f);
			Assert.Null(V("EnemyTank/Turret/Gunner/GunnerMarker"));
			Assert.False(V("EnemyTank/Turret").GetComponent<TankTurret>().enabled);
		}

		[Fact]
		public void ATurretWithNoTargetInRangeHoldsItsFire()
		{
			Load(Night);
			var turret = V("EnemyTank/Turret").transform;
			var facing = turret.forward;
			// In the night level nothing enters the turret's range for 8 s: the jeep keeps its 20
			// health and the turret turns less than 1 degree.
			Wait(8f);
			Assert.Equal(20f, Health("FriendlyJeep").health);
			Assert.True(Vector3.Angle(facing, turret.forward) < 1f);
		}

		[Fact]
		public void TheHelicopterFliesItsWaypointsToTheTruckAndShotDownLeavesAWreckThatBlowsUp()
		{
			ScopeIn(Day);
			var heli = V("EnemyHelicopter").transform;
			var flak = V("AntiAirCannon").transform;
			float low = float.MaxValue, high = float.MinValue, near1 = float.MaxValue, near2 = float.MaxValue;
			// Polls for up to 30 s until the truck is gone, recording the helicopter's lowest and
			// highest altitude and its closest pass to each waypoint. The flak cannon must track
			// it within 1 degree at every step.
			for (int i = 0; i < 60 && V("FriendlyTruck"); i++)
			{
				Wait(0.5f);
				low = Mathf.Min(low, heli.position.y);
				high = Mathf.Max(high, heli.position.y);
				near1 = Mathf.Min(near1, (heli.position - V("HeliWaypoint1").transform.position).magnitude);
				near2 = Mathf.Min(near2, (heli.position - V("HeliWaypoint2").transform.position).magnitude);
				Assert.True(Vector3.Angle(flak.forward, heli.position - flak.position) < 1f);
			}
			Assert.Null(V("FriendlyTruck"));
			// The whole flight stays between 12 and 20 units above the ground and passes within 6
			// units of both waypoints.
			Assert.True(low > Scenes.GroundY + 12f && high < Scenes.GroundY + 20f);
			Assert.True(near1 < 6f && near2 < 6f);

			// shot down, the helicopter leaves a wreck that blows up where it hits the ground and burns out there
			Shoot(heli.position, 0.2f);
			Assert.Null(V("EnemyHelicopter"));
			var wreck = GameObject.Find("HelicopterWreck(Clone)");
			// Lets the wreck fall for up to 10 s, until it is within 0.01 of the ground.
			for (int i = 0; i < 50 && wreck.transform.position.y > Scenes.GroundY + 0.01f; i++)
				Wait(0.2f);
			Frames(2);
			Assert.Contains(Object.FindObjectsOfType<ExplosiveForce>(), e => (e.transform.position - wreck.transform.position).magnitude < 1f);
			var burning = GameObject.Find("Wreck(Clone)");
			Wait(3f);
			// The burning wreck is destroyed within 3 s; Unity's bool conversion is false for a
			// destroyed object.
			Assert.False(burning);
			Assert.Contains(EngineHost.SceneObjects, o => o.name == "Explosion(Clone)" && o.GetComponent<ParticleDestroy>());
		}

		[Fact]
		public void ADroneShotInAWeakSpotCrashesAndADroneAlertedByANearMissAttacksThePlayer()
		{
			ScopeIn(Day);
			int kills = Achievement(eAchivementType.DroneKills), daily = Daily(DailyMission.DailyMissionTypes.TakeOutDrone);
			var drone = V("EnemyDrone");
			// A hit on a rotor weak spot starts the crash. The drone drops more than 1 unit in the
			// first second, is gone by the second, and both kill counters rise by 1.
			Shoot(drone.transform.Find("RenderObjects/Rotors/Weakspot_BACK_LEFT").position, 0.1f);
			Assert.True(drone.GetComponent<DroneController2>().isExploding);
			float height = drone.transform.position.y;
			Wait(1f);
			Assert.True(drone.transform.position.y < height - 1f);
			Wait(1f);
			Assert.False(drone.activeSelf);
			Assert.Equal(kills + 1, Achievement(eAchivementType.DroneKills));
			Assert.Equal(daily + 1, Daily(DailyMission.DailyMissionTypes.TakeOutDrone));
			// the patrol drone bobs on its patrol within the rifle's reach and is shot down while it waits at a patrol point
			Assert.NotEqual(0f, V("PatrolDrone/DroneBody").transform.localPosition.y);
			// Waits for up to 20 s for the patrol drone to reach its second point, then checks it
			// is not still at the first before shooting.
			for (int i = 0; i < 100 && (V("PatrolDrone").transform.position - V("PatrolDronePoint2").transform.position).magnitude > 1.5f; i++)
				Wait(0.2f);
			Assert.True((V("PatrolDrone").transform.position - V("PatrolDronePoint1").transform.position).magnitude > 1f);
			Shoot(V("PatrolDrone").transform.position);
			Assert.Null(V("PatrolDrone"));

			float health = SniperGameMode.PlayerHealth;
			var attacker = V("AttackDrone");
			// A shot at a ground point, not at the drone, is enough to set the attack drone on the
			// player.
			Shoot(new Vector3(-82f, Scenes.GroundY, 235f));
			Assert.True(attacker.GetComponentInChildren<DroneWeapon>().IsAttackingPlayer);
			// Polls for up to 30 s until the player's health drops; the attacker is then within 25
			// units of the origin.
			for (int i = 0; i < 60 && SniperGameMode.PlayerHealth >= health; i++)
				Wait(0.5f);
			Assert.True(SniperGameMode.PlayerHealth < health);
			Assert.True(attacker.transform.position.magnitude < 25f);
		}

		[Fact]
		public void TheBossFiresMissilesReactsToHitsAndDiesAndTheDropShipBringsOneJeepAtATime()
		{
			ScopeIn(Night);
			var boss = V("Boss");
			// Polls for up to 10 s for a boss missile, which must be gone 3 s after it appears.
			for (int i = 0; i < 20 && !GameObject.Find("BossMissile(Clone)"); i++)
				Wait(0.5f);
			var missile = GameObject.Find("BossMissile(Clone)");
			Assert.NotNull(missile);
			Wait(3f);
			Assert.True(missile == null);
			Shoot(boss.transform.position + new Vector3(0f, 3f, -4f));
			// A body hit takes the hull to 90 and disables its collider. The bar reads 0.9, which
			// matches 90 of a 100 maximum.
			Assert.Equal(90f, Health("Boss/BossHull").health);
			Assert.False(boss.transform.Find("BossHull").GetComponent<BoxCollider>().enabled);
			Assert.Equal(0.9f, V("BossHealthCanvas/BossHealthBar").GetComponent<Slider>().value, 3);
			Shoot(boss.transform.Find("BossWeakspot").position, 0.1f);
			Assert.True(boss.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("dead"));
			Wait(3f);
			// Unity's == null is also true for a destroyed object, so this checks the boss is gone
			// 3 s after the dead state.
			Assert.True(boss == null);

			var encounter = V("BossEncounter").GetComponent<BossEncounterMaster>();
			// The friendly jeep entering the trigger brings one carried jeep, counted as an active
			// enemy.
			Enter(V("DropShipTrigger"), V("FriendlyJeep"));
			Frames(2);
			Assert.Equal(1, encounter.numOfActiveEnemies);
			var jeep = GameObject.Find("Carrier(Clone)/CarriedJeep");
			Wait(1f);
			Assert.Equal(1, jeep.GetComponent<Vehicle>().currentWaypointIndex);
			Assert.True(jeep.GetComponent<Vehicle>().maxVelocity > 13f);
			// Polls for up to 10 s until the carrier lets the jeep go.
			for (int i = 0; i < 20 && jeep.transform.parent != null; i++)
				Wait(0.5f);
			Assert.Null(jeep.transform.parent);
			Wait(6f);
			Assert.True(jeep.transform.position.y < Scenes.GroundY + 0.5f);
			// After 6 s the jeep is on the ground and more than 8 units from the drop point, so it
			// has driven off.
			Assert.True((jeep.transform.position - V("DropShipDrop").transform.position).magnitude > 8f);
			// While that jeep is still active, a second trigger brings no new carrier.
			// Deactivating the jeep takes the active count back to 0.
			Enter(V("DropShipTrigger"), V("FriendlyJeep"));
			Frames(2);
			Assert.Null(GameObject.Find("Carrier(Clone)"));
			jeep.SetActive(false);
			Assert.Equal(0, encounter.numOfActiveEnemies);
		}

		[Fact]
		public void GrenadesBarrelsAndTheLevelsOtherObjectsDoTheirPart()
		{
			ScopeIn(Day);
			int barrels = Achievement(eAchivementType.BarrelsDestroyed);
			var launcher = V("GrenadeLauncher").GetComponent<GrenadeLauncher>();
			// Aimed at the barrel, the grenade must be within 2 units of it a second after firing.
			launcher.SetTarget(V("ExplosiveBarrel").transform);
			launcher.Fire();
			Frames(1);
			var grenade = GameObject.Find("LauncherGrenade(Clone)");
			Wait(1f);
			Assert.True((grenade.transform.position - V("ExplosiveBarrel").transform.position).magnitude < 2f);
			// The landing is sent by hand. The barrel and the ammo crate next to it are then gone,
			// and the barrel counter rises by 1.
			Land(grenade);
			Wait(1f);
			Assert.Null(V("ExplosiveBarrel"));
			Assert.Null(V("AmmoCrate"));
			Assert.Equal(barrels + 1, Achievement(eAchivementType.BarrelsDestroyed));

			launcher.FireSmoke();
			Frames(1);
			Assert.True(launcher.IsThereASmokeAlive());
			Land(GameObject.Find("SmokeGrenade(Clone)"));
			Wait(1f);
			Assert.True(GameObject.Find("SmokeCloud(Clone)").GetComponent<ParticleSystem>().isPlaying);

			var drum = V("OilDrum").transform.position;
			Shoot(drum);
			var soldier = GameObject.Find("Level/Enemies/EnemySoldier1").GetComponent<Soldier2Controller>();
			// The shot at the oil drum sends the soldier to investigate that exact spot. Within 2
			// s he is more than 2 units closer.
			Assert.Equal(drum, soldier.InvestigatePosition);
			float away = (soldier.transform.position - drum).magnitude;
			Wait(2f);
			Assert.True((soldier.transform.position - drum).magnitude < away - 2f); // it walks there

			var light = V("Generator").GetComponent<Light>();
			bool lit = light.enabled;
			// Polls for up to 10 s for the generator light to switch; its particles must then
			// match the light's state.
			for (int i = 0; i < 20 && light.enabled == lit; i++)
				Wait(0.5f);
			Assert.NotEqual(lit, light.enabled);
			Assert.Equal(light.enabled, V("Generator").GetComponent<ParticleSystem>().isPlaying);

			Assert.Null(V("RadioTrigger")); // the friendly jeep drove through it

			var chute = V("SupplyParachute");
			// After 5 s the supply crate is down with 1 health, the canopy has played its
			// touchdown and the crate's marker is showing.
			Wait(5f);
			Assert.Equal(1f, Health("SupplyParachute/SupplyCrate").health);
			Assert.True(chute.transform.Find("Canopy").GetComponent<Animator>().GetBool("touchdown"));
			Assert.True(V("SupplyParachute/SupplyCrate/CrateMarker").activeSelf);
		}
	}
}
