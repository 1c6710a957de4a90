// The vehicles' prefabs: the explosion vehicles and explosives leave (particles, a push on the bodies around, an alert to the enemies
// near), the jeep's gibs, the tank's shell and muzzle flash, the helicopter's impact, wreck and homing missile, the boss's missile and
// hit effect, the drop ship carrying a jeep, the launcher's grenades and smoke, the anti-air flak, the drone's muzzle flash; and the
// vehicle builders the scenes share (a wheeled vehicle, a destructible's health). Art is a blank placeholder.
using System.Collections.Generic;
using tactical.effects;
using tactical.misc;
using tactical.objects.grenadeLauncher;
using tactical.objects.vehicles;
using tactical.objects.vehicles.helicopter;
using tactical.utility;
using UnityEngine;
using Kind = tactical.misc.InteractiveObject.InteractiveObjectType;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		public const string VExplosion = "Vehicles/Explosion", VGibs = "Vehicles/JeepGibs", VShell = "Vehicles/TankShell", VMuzzle = "Vehicles/MuzzleFlash",
			VImpact = "Vehicles/Impact", VWreck = "Vehicles/HelicopterWreck", VMissile = "Vehicles/AH_Missile", VBossMissile = "Vehicles/BossMissile",
			VCarrier = "Vehicles/Carrier", VGrenade = "Vehicles/LauncherGrenade", VSmokeGrenade = "Vehicles/SmokeGrenade", VSmoke = "Vehicles/SmokeCloud",
			VFlak = "Vehicles/Flak", VTracers = "Vehicles/Tracers", VDroneFlash = "Vehicles/DroneMuzzleFlash";

		public static GameObject VLoad(string path) => Resources.Load<GameObject>(path);

		static partial void RegisterVehicles()
		{
			EngineHost.RegisterAsset("Sounds/generator", () => new AudioClip { name = "generator", length = 1f });
			foreach (var path in new[] { VSmoke, VFlak, VTracers, VDroneFlash })
			{
				var p = path;
				EngineHost.RegisterPrefab(p, () => new GameObject(p.Substring(9), typeof(ParticleSystem)));
			}
			// short-lived effects: gone (or back in their pool) after their life time
			foreach (var (path, life) in new[] { (VMuzzle, 0.3f), (VImpact, 2f), (VShell, 1f) })
			{
				var p = path;
				var lifeTime = life;
				EngineHost.RegisterPrefab(p, () =>
				{
					var go = new GameObject(p.Substring(9), typeof(ParticleSystem));
					if (p == VShell)
						go.AddComponent<Rigidbody>().useGravity = false;
					return Build.Add<KillMe>(go, ("lifeTime", lifeTime)).gameObject;
				});
			}
			EngineHost.RegisterPrefab(VExplosion, () =>
			{
				var go = new GameObject("Explosion", typeof(ParticleSystem), typeof(AudioSource));
				Build.Add<ExplosiveForce>(go, ("radius", 8f), ("power", 400f));
				Build.Add<AlertObject>(go, ("alertRange", 30f));
				Build.Add<KillMe>(go, ("lifeTime", 5f));
				return go;
			});
			EngineHost.RegisterPrefab(VGibs, () =>
			{
				var go = new GameObject("JeepGibs");
				Build.Add<GibScriptForceDirection>(go);
				foreach (var part in new[] { "Hood", "Door", "Wheel" })
				{
					var piece = Build.Object(part, go.transform, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer));
					piece.GetComponent<Rigidbody>().drag = 1f;
					Build.Add<MaterialChanger>(piece, ("material", Resources.Load<Material>("Materials/BurntMetal")));
				}
				Build.Add<KillMe>(go, ("lifeTime", 10f));
				return go;
			});
			EngineHost.RegisterPrefab(VWreck, () =>
			{
				var go = new GameObject("HelicopterWreck", typeof(Rigidbody), typeof(BoxCollider));
				go.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 8f);
				go.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
				Scenes.Serialized(Build.Add<DestroyOnImpact>(go, ("debrisToSpawnOnImpact", new[] { VLoad(VExplosion), VLoad("Effects/Wreck") }), ("timeToSpawnDebris", new[] { 0f, 0f })));
				return go;
			});
			EngineHost.RegisterPrefab(VMissile, () =>
			{
				var go = new GameObject("AH_Missile", typeof(BoxCollider));
				go.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 1.5f);
				VHealth(go, 1f, 50f, 5f);
				Build.Add<AH_Missile>(go, ("speed", 30f), ("turnSpeed", 5f), ("explosionDistance", 2f), ("explosion", VLoad(VExplosion)),
					("smoke", Build.Object("Smoke", go.transform, typeof(ParticleSystem))));
				return go;
			});
			EngineHost.RegisterPrefab(VBossMissile, () =>
			{
				var go = new GameObject("BossMissile", typeof(BoxCollider));
				Build.Add<BossMissile>(go, ("OnImpactExplosion", VLoad(VExplosion)), ("Smoke", Build.Object("Smoke", go.transform, typeof(ParticleSystem))),
					("speed", 25f), ("turnSpeed", 3f), ("explosionDistance", 2f), ("potentialTargets", new List<GameObject>()));
				return go;
			});
			// the drop ship with the jeep it carries under it; the jeep counts as an active enemy of the boss encounter
			EngineHost.RegisterPrefab(VCarrier, () =>
			{
				var go = new GameObject("Carrier", typeof(MeshRenderer));
				var jeep = VVehicle("CarriedJeep", go.transform, new Vector3(0f, -3f, 0f), Quaternion.identity, TeamIdentifier.Team.TEAM_ENEMY, 20f, null);
				Build.Add<NotifyBossMasterOnDisable>(jeep.gameObject);
				Build.Add<InjectVehicleWaypoint>(jeep.gameObject, ("startAtWaypoint", 1), ("active", true));
				Build.Add<VehicleSpeedBoost>(jeep.gameObject, ("speedBoost", 0.5f));
				Build.Add<Carrier>(go, ("speed", 12f), ("turnSpeed", 2f), ("unparentThis", jeep.gameObject));
				return go;
			});
			EngineHost.RegisterPrefab(VGrenade, () =>
			{
				var go = new GameObject("LauncherGrenade", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer));
				go.GetComponent<SphereCollider>().radius = 0.1f;
				VHealth(go, 1f, 30f, 5f, VLoad(VExplosion));
				Build.Add<Grenade>(go, ("minExplosionTimer", 0.2f), ("maxExplosionTimer", 0.5f));
				return go;
			});
			EngineHost.RegisterPrefab(VSmokeGrenade, () =>
			{
				var go = new GameObject("SmokeGrenade", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(TrailRenderer));
				go.GetComponent<SphereCollider>().radius = 0.1f;
				VHealth(go, 1f);
				Build.Add<SmokeGrenade>(go, ("minExplosionTimer", 0.2f), ("maxExplosionTimer", 0.5f), ("smokeEffect", VLoad(VSmoke)));
				return go;
			});
		}

		/// <summary>A destructible's health: on death it deals DAMAGE within RADIUS and spawns DEBRIS where it stands, then switches off.</summary>
		public static VehicleHealth VHealth(GameObject go, float health, float damage = 0f, float radius = 0f, params GameObject[] debris) =>
			Scenes.Serialized(Build.Add<VehicleHealth>(go, ("health", health), ("explosiveDamageToDealOnDeath", damage), ("radiusToDamageOnDeath", radius),
				("debrisToSpawnOnDeath", debris), ("debrisTimeDelay", new float[debris.Length])));

		/// <summary>A wheeled vehicle on the "Vehicles" layer standing on the ground at AT: body collider, rigidbody, team, health (exploding into
		/// the explosion and gibs), front wheels that steer and drive, following ROUTE (waypoint objects; none: parked).</summary>
		public static Vehicle VVehicle(string name, Transform parent, Vector3 at, Quaternion rotation, TeamIdentifier.Team team, float health, GameObject[] route,
			Kind kind = Kind.JEEP, float length = 4f)
		{
			var go = Build.Object(name, parent, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
			go.layer = LayerMask.NameToLayer("Vehicles");
			go.transform.localPosition = at;
			go.transform.localRotation = rotation;
			go.GetComponent<Rigidbody>().mass = 200f;
			var box = go.GetComponent<BoxCollider>();
			box.center = new Vector3(0f, 1.1f, 0f);
			box.size = new Vector3(2f, 1.4f, length);
			Build.Add<TeamIdentifier>(go, ("teamId", team));
			VHealth(go, health, 20f, 6f, VLoad(VExplosion), VLoad(VGibs));
			var axles = new List<AxleInfo> { VAxle(go.transform, length * 0.32f, true, true) };
			return Scenes.Serialized(Build.Add<Vehicle>(go, ("objectType", kind), ("body", Build.Object("Body", go.transform, typeof(MeshRenderer))), ("axelInfos", axles),
				("waypoints", route ?? new GameObject[0])));
		}

		static AxleInfo VAxle(Transform car, float z, bool steering, bool motor)
		{
			WheelCollider Wheel(string side, float x)
			{
				var wheel = Build.Object("Front" + side + "Wheel", car, typeof(WheelCollider));
				wheel.transform.localPosition = new Vector3(x, 0.5f, z);
				return wheel.GetComponent<WheelCollider>();
			}
			return new AxleInfo { leftWheel = Wheel("Left", -0.9f), rightWheel = Wheel("Right", 0.9f), steering = steering, motor = motor };
		}
	}
}
