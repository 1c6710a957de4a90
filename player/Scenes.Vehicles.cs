// The vehicles, turrets, helicopter, drones, boss and explosives of the sniper levels, under "Level/Vehicles", out on the right far down
// the valley (x 40..170, z 200..450), away from the level's soldiers and the other areas' pieces; nearer the player only an oil drum that
// sends the level's soldiers to investigate; on the left far off, a drone that attacks the player once a shot alerts it. Both levels: an
// enemy tank whose gunner's turret takes on friendly vehicles in its range, and a friendly jeep (by day it drives down the road into that
// range, by night it stays parked out of it). Desert day (001): an enemy jeep on its route (an officer on it, a fuel tank, a mine on
// the route), an enemy helicopter flying its waypoints to a friendly truck with a friendly anti-air cannon tracking it, enemy drones, a
// grenade launcher, a barrel beside an ammo crate, a generator, a supply parachute, a radio trigger. City night (002): the boss encounter.
using System;
using System.Collections.Generic;
using tactical.misc;
using tactical.objects;
using tactical.objects.grenadeLauncher;
using tactical.objects.vehicles;
using tactical.objects.vehicles.drone;
using tactical.objects.vehicles.helicopter;
using UnityEngine;
using UnityEngine.UI;
using Kind = tactical.misc.InteractiveObject.InteractiveObjectType;
using Team = tactical.misc.TeamIdentifier.Team;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		static partial void AddLevelVehicles(string scene, GameObject root)
		{
			bool day = scene == "001SniperDesertDay";
			if (!day && scene != "002SniperCityNight")
				return;
			var t = Build.Object("Vehicles", root.transform).transform;
			VTankAndConvoy(t, day);
			if (!day)
			{
				VBoss(t);
				return;
			}
			VJeepPatrol(t);
			VHelicopter(t);
			VDrones(t);
			VExplosives(t);
		}

		static Vector3 VGround(float x, float z, float up = 0f) => new Vector3(x, GroundY + up, z);

		static GameObject VAt(string name, Transform parent, Vector3 at, params Type[] types)
		{
			var go = Build.Object(name, parent, types);
			go.transform.position = at;
			return go;
		}

		static BoxCollider VBox(GameObject go, Vector3 size, Vector3 center = default, bool trigger = false)
		{
			var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
			box.size = size;
			box.center = center;
			box.isTrigger = trigger;
			return box;
		}

		// waypoints NAME/Waypoint1.. (stop time, top speed; a truck takes its speed from the torque)
		static GameObject[] VRoute(Transform parent, string name, float torque, params (Vector3 at, float stop, float speed)[] points)
		{
			var route = Build.Object(name, parent).transform;
			var result = new GameObject[points.Length];
			for (int i = 0; i < points.Length; i++)
				Build.Add<Waypoint>(result[i] = VAt("Waypoint" + (i + 1), route, points[i].at), ("stopHereTime", points[i].stop), ("maxVelocity", points[i].speed), ("maxTorque", torque));
			return result;
		}

		static void VTankAndConvoy(Transform t, bool day)
		{
			var tank = Prefabs.VVehicle("EnemyTank", t, VGround(130f, 360f), Quaternion.LookRotation(Vector3.right), Team.TEAM_ENEMY, 100f, null, Kind.TANK, 5f);
			var turret = Build.Object("Turret", tank.transform);
			turret.transform.localPosition = new Vector3(0f, 2.2f, 0f);
			Build.Object("AimTransform", turret.transform).transform.localPosition = new Vector3(0f, 0f, 3.2f);
			var gunner = Build.Object("Gunner", turret.transform, typeof(CapsuleCollider), typeof(Animator));
			gunner.transform.localPosition = new Vector3(0f, 0.6f, -0.8f);
			var gunnerHealth = Prefabs.VHealth(gunner, 2f);
			Build.Set(gunnerHealth, "destroyOnDeath", false);
			Serialized(Build.Add<TurretGunnerController>(gunner, ("objectType", Kind.GENERIC), ("objectiveObject", Build.Object("GunnerMarker", gunner.transform))));
			Serialized(Build.Add<TankTurret>(turret, ("projectile", Prefabs.VLoad(Prefabs.VShell)), ("muzzleFlash", Prefabs.VLoad(Prefabs.VMuzzle)), ("engageRadius", 40f),
				("timeUntilFirstShot", 0.5f), ("damageDealt", 10f), ("damageRadius", 3f), ("rotationAnglesPerSecond", 90f), ("killTheseToDeactivate", new[] { gunnerHealth })));
			var route = day ? VRoute(t, "ConvoyRoute", 200f, (VGround(160f, 430f), 0f, 10f), (VGround(160f, 350f), 0f, 8f)) : null;
			var jeep = Prefabs.VVehicle("FriendlyJeep", t, VGround(160f, 445f), Quaternion.LookRotation(Vector3.back), Team.TEAM_FRIENDLY, 20f, route);
			jeep.tag = "Friendly";
			// its body on the danger layer (inside its collider, so shots hit the jeep): a soldier it runs into falls
			VBox(Build.Object("DangerZone", jeep.transform, typeof(DangerObject)), new Vector3(1.8f, 1.2f, 3.8f), new Vector3(0f, 1.1f, 0f), true).gameObject.layer = LayerMask.NameToLayer("DangerObject");
			if (day)
			{
				var radio = VAt("RadioTrigger", t, VGround(160f, 400f, 1.5f));
				VBox(radio, new Vector3(6f, 3f, 2f), default, true);
				Serialized(Build.Add<AudioTrigger>(radio, ("audio", Resources.Load<AudioClip>("Sounds/com_takeoutvehicle")), ("activatingObjects", new List<GameObject> { jeep.gameObject })));
			}
		}

		// the enemy jeep waits at its first waypoint, then drives the route once; an officer rides on it (the jeep stops when he dies), a fuel tank on its back
		static void VJeepPatrol(Transform t)
		{
			var route = VRoute(t, "JeepRoute", 200f, (VGround(90f, 260f), 12f, 10f), (VGround(90f, 300f), 0f, 10f), (VGround(130f, 300f), 0f, 10f), (VGround(130f, 260f), 0f, 10f));
			var jeep = Prefabs.VVehicle("EnemyJeep", t, VGround(90f, 259f), Quaternion.identity, Team.TEAM_ENEMY, 25f, route);
			var fuel = Build.Object("FuelTank", jeep.transform, typeof(IsFuelTank));
			fuel.transform.localPosition = new Vector3(0f, 2.1f, -1.4f);
			VBox(fuel, new Vector3(1f, 0.6f, 0.6f));
			Prefabs.VHealth(fuel, 1f, 30f, 5f, Prefabs.VLoad(Prefabs.VExplosion));
			var officer = Build.Object("Officer", jeep.transform, typeof(Animator));
			officer.transform.localPosition = new Vector3(-0.5f, 2.1f, 0.8f);
			VBox(officer, new Vector3(0.5f, 0.6f, 0.5f));
			var officerHealth = Prefabs.VHealth(officer, 5f);
			Build.Set(officerHealth, "destroyOnDeath", false);
			Build.Add<SittingOfficer>(officer, ("objectiveObject", Build.Object("OfficerMarker", officer.transform)), ("animator", officer.GetComponent<Animator>()));
			Build.Set(jeep, "killOneToStopVehicle", new[] { officerHealth });
			var mine = VAt("Mine", t, VGround(112f, 309f, 0.1f));
			VBox(mine, new Vector3(2f, 1f, 2f), default, true);
			Prefabs.VHealth(mine, 1f, 40f, 6f, Prefabs.VLoad(Prefabs.VExplosion));
			Build.Add<MineTrigger>(mine).clip = Resources.Load<AudioClip>("Sounds/missile_explosion_combined");
		}

		static void VHelicopter(Transform t)
		{
			var heli = VAt("EnemyHelicopter", t, new Vector3(60f, 14f, 330f), typeof(Rigidbody));
			heli.GetComponent<Rigidbody>().useGravity = false;
			VBox(heli, new Vector3(3f, 2f, 8f));
			Prefabs.VHealth(heli, 10f, 0f, 0f, Prefabs.VLoad(Prefabs.VWreck));
			Build.Object("Chopper", heli.transform, typeof(MeshRenderer));
			Build.Add<AH_MissileLauncher>(Build.Object("MissileLauncher", heli.transform), ("missile", Prefabs.VLoad(Prefabs.VMissile)));
			var waypoints = new[] { VAt("HeliWaypoint1", t, new Vector3(60f, 14f, 380f)), VAt("HeliWaypoint2", t, new Vector3(100f, 14f, 410f)) };
			foreach (var w in waypoints)
				w.tag = "Waypoint";
			var truck = VAt("FriendlyTruck", t, VGround(120f, 440f), typeof(Rigidbody));
			truck.layer = LayerMask.NameToLayer("Vehicles");
			truck.transform.rotation = Quaternion.LookRotation(Vector3.left);
			truck.GetComponent<Rigidbody>().isKinematic = true;
			truck.GetComponent<Rigidbody>().useGravity = false;
			VBox(truck, new Vector3(2.5f, 2.5f, 6f), new Vector3(0f, 1.25f, 0f));
			Build.Add<TeamIdentifier>(truck, ("teamId", Team.TEAM_FRIENDLY));
			Prefabs.VHealth(truck, 30f, 20f, 6f, Prefabs.VLoad(Prefabs.VExplosion));
			Serialized(Build.Add<Truck>(truck, ("objectType", Kind.TRUCK), ("maxVelocity", 3f), ("waypoints", VRoute(t, "TruckRoute", 3f, (VGround(100f, 440f), 0f, 3f), (VGround(60f, 440f), 0f, 3f)))));
			Serialized(Build.Add<Helicopter>(heli, ("targets", new[] { waypoints[0].transform, waypoints[1].transform, truck.transform }), ("minAltitude", 12f), ("maxAltitude", 20f),
				("safeDistance", 40f), ("backAwayDistance", 15f), ("forwardForce", 400f), ("maxVelocity", 10f), ("maximumThrottle", 20f),
				("particleImpact", Prefabs.VLoad(Prefabs.VImpact))));
			var flak = VAt("AntiAirCannon", t, VGround(100f, 340f, 1f));
			VBox(flak, new Vector3(2f, 2f, 2f));
			Prefabs.VHealth(flak, 20f, 0f, 0f, Prefabs.VLoad(Prefabs.VExplosion));
			Build.Add<AntiAirCannon>(flak, ("target", heli.transform), ("airExplosionParticleSystemPrefab", Prefabs.VLoad(Prefabs.VFlak).GetComponent<ParticleSystem>()),
				("tracerBulletsParticleSystemPrefab", Prefabs.VLoad(Prefabs.VTracers).GetComponent<ParticleSystem>()));
		}

		static void VDrones(Transform t)
		{
			VDrone(t, "EnemyDrone", new Vector3(40f, 10f, 200f), new Vector3(60f, 10f, 215f), 8f, 8f);
			VDrone(t, "AttackDrone", new Vector3(-85f, 8f, 235f), new Vector3(-90f, 8f, 240f), 1000f, 20f);
			// the older drone on its patrol, bobbing on its hover effect
			var drone = VAt("PatrolDrone", t, new Vector3(80f, 14f, 220f), typeof(Rigidbody), typeof(BoxCollider), typeof(TeamIdentifier));
			drone.GetComponent<Rigidbody>().useGravity = false;
			drone.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
			Prefabs.VHealth(drone, 3f, 0f, 0f, Prefabs.VLoad(Prefabs.VExplosion));
			Build.Add<HoverEffect>(Build.Object("DroneBody", drone.transform, typeof(MeshRenderer)));
			Build.Object("RotorPlanes", drone.transform);
			VDroneGun(drone.transform);
			var points = new List<DroneController.WaypointInfo>();
			foreach (var at in new[] { new Vector3(80f, 14f, 220f), new Vector3(95f, 14f, 230f), new Vector3(85f, 14f, 245f) })
				points.Add(new DroneController.WaypointInfo { WaypointTransform = VAt("PatrolDronePoint" + (points.Count + 1), t, at).transform, MinIdleTime = 1f, MaxIdleTime = 1f });
			Serialized(Build.Add<DroneController>(drone, ("objectType", Kind.DRONE), ("patrolPoints", points.ToArray()), ("forceStrength", 6f), ("accelerationPerSec", 3f)));
		}

		// an enemy drone (top speed SPEED) idling IDLE seconds at AT, then patrolling to NEXT and back; four rotor weak spots and its landing skid take the hits
		static void VDrone(Transform t, string name, Vector3 at, Vector3 next, float idle, float speed)
		{
			var drone = VAt(name, t, at, typeof(Rigidbody), typeof(TeamIdentifier));
			drone.GetComponent<Rigidbody>().useGravity = false;
			drone.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
			VBox(drone, new Vector3(1.2f, 0.4f, 1.2f));
			Prefabs.VHealth(drone, 1f, 10f, 4f, Prefabs.VLoad(Prefabs.VExplosion));
			var rotors = Build.Object("Rotors", Build.Object("RenderObjects", drone.transform, typeof(MeshRenderer)).transform);
			var position = Field(typeof(DroneWeakspot), "weakspotPosition").FieldType;
			foreach (var (spot, x, z) in new[] { ("FRONT_LEFT", -1f, 1f), ("FRONT_RIGHT", 1f, 1f), ("BACK_LEFT", -1f, -1f), ("BACK_RIGHT", 1f, -1f) })
			{
				var go = Build.Object("Weakspot_" + spot, rotors.transform);
				go.transform.localPosition = new Vector3(0.9f * x, 0f, 0.9f * z);
				VBox(go, new Vector3(0.5f, 0.3f, 0.5f));
				Build.Add<DroneWeakspot>(go, ("objectType", Kind.DRONEWEAKSPOT), ("weakspotPosition", Enum.Parse(position, spot)));
			}
			var skid = Build.Object("CollisionHelper", drone.transform);
			skid.transform.localPosition = new Vector3(0f, -0.35f, 0f);
			VBox(skid, new Vector3(1f, 0.3f, 1f));
			Build.Add<DroneCollisionHelper>(skid, ("objectType", Kind.DRONEWEAKSPOT));
			VDroneGun(drone.transform);
			var points = new[] { at, next };
			var info = new DroneController2.WaypointInfo[2];
			for (int i = 0; i < 2; i++)
				info[i] = new DroneController2.WaypointInfo { WaypointTransform = VAt(name + "Point" + (i + 1), t, points[i]).transform, MinIdleTime = i == 0 ? idle : 2f, MaxIdleTime = i == 0 ? idle : 2f };
			Serialized(Build.Add<DroneController2>(drone, ("objectType", Kind.DRONE), ("patrolPoints", info), ("forceStrength", speed), ("accelerationPerSec", 4f)));
		}

		static void VDroneGun(Transform drone)
		{
			var gun = Build.Object("Gun", drone);
			Build.Object("Muzzle", gun.transform).transform.localPosition = new Vector3(0f, 0f, 0.5f);
			Serialized(Build.Add<DroneWeapon>(gun, ("muzzleFlashEffect", Prefabs.VLoad(Prefabs.VDroneFlash)), ("fireSoundFile", Resources.Load<AudioClip>("Sounds/assault_rifle"))));
		}

		static void VExplosives(Transform t)
		{
			var barrel = VAt("ExplosiveBarrel", t, VGround(60f, 240f, 0.6f));
			VBox(barrel, new Vector3(0.8f, 1.2f, 0.8f));
			Prefabs.VHealth(barrel, 1f, 100f, 6f, Prefabs.VLoad(Prefabs.VExplosion));
			var crate = VAt("AmmoCrate", t, VGround(62f, 242f, 0.5f));
			VBox(crate, Vector3.one);
			Build.Add<AttackableObject>(crate, ("objectType", Kind.SOLDIER), ("spawnOnHit", Prefabs.VLoad(Prefabs.VImpact)), ("spawnOnDestroy", Prefabs.VLoad(Prefabs.VExplosion)));
			Build.Add<GrenadeLauncher>(VAt("GrenadeLauncher", t, VGround(50f, 225f, 1f)), ("grenade", Prefabs.VLoad(Prefabs.VGrenade)), ("smokeGrenade", Prefabs.VLoad(Prefabs.VSmokeGrenade)));
			Build.Add<NoiseMaker>(VAt("Generator", t, VGround(70f, 230f, 1f), typeof(ParticleSystem), typeof(Light), typeof(EnvironmentNoise)), ("soundName", "generator"));
			Build.Add<InvestigateObject>(VBox(VAt("OilDrum", t, VGround(-8f, 45f, 0.5f)), Vector3.one).gameObject);
			// a supply crate coming down on its parachute
			var chute = VAt("SupplyParachute", t, new Vector3(75f, 20f, 225f), typeof(Rigidbody), typeof(BoxCollider));
			chute.layer = 2; // Ignore Raycast: the landing body, out of the bullet's way to the crate
			chute.GetComponent<Rigidbody>().drag = 2f;
			chute.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
			var canopy = Build.Object("Canopy", chute.transform, typeof(MeshRenderer), typeof(Animator));
			canopy.transform.localPosition = new Vector3(0f, 3f, 0f);
			var box = Build.Object("SupplyCrate", chute.transform, typeof(Rigidbody), typeof(SupplyDropSelfDestruct));
			box.GetComponent<Rigidbody>().isKinematic = true;
			VBox(box, Vector3.one);
			Prefabs.VHealth(box, 1f);
			var marker = Build.Object("CrateMarker", box.transform);
			marker.SetActive(false);
			Build.Add<ParachuteImpact>(chute, ("parachuteAnimator", canopy.GetComponent<Animator>()), ("markerToActivate", marker), ("groundImpactParticle", Prefabs.VLoad(Prefabs.VImpact)));
		}

		static readonly RuntimeAnimatorController BossAnimator = new RuntimeAnimatorController().State("idle").State("hit", 0.5f).State("true_hit", 0.5f).State("dead", 3f)
			.Transition("hit", "idle", null).Transition("true_hit", "idle", null);

		// the boss: a hull that shrugs off hits (its hit boxes off for a while), a weak spot on top, missiles from its pads at the "Respawn"
		// targets, a health bar; and the encounter: a friendly passing the drop-ship trigger brings a carrier dropping a jeep onto the route
		static void VBoss(Transform t)
		{
			var boss = VAt("Boss", t, VGround(120f, 320f), typeof(Animator));
			boss.GetComponent<Animator>().runtimeAnimatorController = BossAnimator;
			var hull = Build.Object("BossHull", boss.transform);
			VBox(hull, new Vector3(8f, 6f, 8f), new Vector3(0f, 3f, 0f));
			var hullHealth = Prefabs.VHealth(hull, 100f);
			Build.Set(hullHealth, "destroyOnDeath", false);
			var bar = Ui("BossHealthBar", Ui("BossHealthCanvas", t, typeof(Canvas)).transform, typeof(Slider)).GetComponent<Slider>();
			Build.Add<BossHealthBar>(hull, ("slider", bar));
			var weak = Build.Object("BossWeakspot", boss.transform);
			weak.transform.localPosition = new Vector3(0f, 6.8f, 0f);
			VBox(weak, new Vector3(1.5f, 1.5f, 1.5f));
			var weakHealth = Prefabs.VHealth(weak, 10f);
			Build.Set(weakHealth, "destroyOnDeath", false);
			var pads = new List<GameObject>();
			foreach (var x in new[] { -3f, 3f })
			{
				var pad = Build.Object("LaunchPad" + (pads.Count + 1), boss.transform);
				pad.transform.localPosition = new Vector3(x, 6.5f, 0f);
				pad.transform.localRotation = Quaternion.LookRotation(Vector3.up);
				pads.Add(pad);
			}
			Serialized(Build.Add<BossMaster>(boss, ("hitEffect", Prefabs.VLoad(Prefabs.VImpact)), ("finalDeath", Prefabs.VLoad(Prefabs.VExplosion)), ("VH", hullHealth), ("trueWeakspot", weakHealth)));
			Build.Add<BossBrain>(boss, ("missile", Prefabs.VLoad(Prefabs.VBossMissile)), ("launchPads", pads), ("missileIntervalMin", 3f), ("missileIntervalMax", 5f));
			foreach (var (x, z) in new[] { (95f, 290f), (150f, 290f) })
				VAt("MissileTarget" + (x < 100f ? 1 : 2), t, VGround(x, z)).tag = "Respawn";
			var route = VRoute(t, "EncounterRoute", 200f, (VGround(100f, 262f), 0f, 8f), (VGround(140f, 262f), 0f, 8f), (VGround(140f, 240f), 0f, 8f));
			var trigger = VAt("DropShipTrigger", t, VGround(160f, 420f, 2f));
			VBox(trigger, new Vector3(8f, 4f, 8f), default, true);
			Build.Add<InstatiateDropShipViaTrigger>(trigger, ("carrierObject", Prefabs.VLoad(Prefabs.VCarrier)), ("deployPoint", VAt("DropShipDeploy", t, new Vector3(60f, 12f, 262f))),
				("dropPoint", VAt("DropShipDrop", t, new Vector3(100f, 12f, 262f))), ("exitpoint", VAt("DropShipExit", t, new Vector3(170f, 12f, 262f))), ("tagThatActivates", "Friendly"));
			Build.Add<BossEncounterMaster>(VAt("BossEncounter", t, VGround(120f, 300f)), ("listOfTriggers", new List<GameObject> { trigger }), ("wayPoints", route));
		}
	}
}
