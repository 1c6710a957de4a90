// The soft boosts' prefabs (the air strike's bomb, the auto-scan effect), the minigun the weapon data Weapons/Minigun names with its
// muzzle flash and cartridge effects, and the scenes of this area: the minigun level 003 and the tutorial levels.
using tactical.misc;
using tactical.objects.vehicles;
using tactical.objects.weapons;
using tactical.softboost;
using tactical.utility;
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		static partial void RegisterBoosts()
		{
			EngineHost.RegisterScene(Scenes.MinigunLevel, Scenes.BuildMinigunLevel);
			foreach (var tutorial in Scenes.TutorialLevels)
			{
				var name = tutorial;
				EngineHost.RegisterScene(name, () => Scenes.BuildTutorialLevel(name));
			}
			// the bomb falls with continuous collision detection and blows up (its VehicleHealth dies) where it lands
			EngineHost.RegisterPrefab("SoftBoost/AirStrikeBomb", () =>
			{
				var go = Build.Object("AirStrikeBomb", null, typeof(SphereCollider), typeof(AirStrikeBomb));
				go.AddComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				go.GetComponent<SphereCollider>().radius = 0.3f;
				Scenes.Serialized(Build.Add<VehicleHealth>(go, ("radiusToDamageOnDeath", 8f), ("explosiveDamageToDealOnDeath", 10f)));
				return go;
			});
			EngineHost.RegisterPrefab("SoftBoost/AutoScanEffect", () => Build.Object("AutoScanEffect", null, typeof(ParticleSystem), typeof(KillMe)));
			EngineHost.RegisterPrefab("Effects/MinigunMuzzleFlash", () => { var go = Build.Object("MinigunMuzzleFlash", null, typeof(ParticleSystem)); Build.Add<DestroyParticleScript>(go, ("timer", 0.1f)); return go; });
			EngineHost.RegisterPrefab("Effects/MinigunCartridges", () => Build.Object("MinigunCartridges", null, typeof(ParticleSystem)));
			EngineHost.RegisterPrefab("Rifles/Minigun", BuildMinigun);
		}

		// the minigun: AssaultRifle on the root, the gun mesh "Gun" with its spinning barrel, the heat-tinted barrel mesh, the shell
		// ejection port and the muzzle flash anchor the rifle looks up by name
		static GameObject BuildMinigun()
		{
			var go = new GameObject("Minigun");
			var gun = Build.Object("Gun", go.transform, typeof(Animator));
			Build.Add<RotateObject>(Build.Object("Barrel", gun.transform), ("rotationSpeed", 720f));
			Build.Object("MinigunBarrel", gun.transform, typeof(MeshRenderer));
			Build.Object("BulletEject", gun.transform);
			Build.Object("PlayerMuzzleFlash", gun.transform).transform.localPosition = new Vector3(0f, 0f, 1f);
			Build.Object("ArmsContainer", gun.transform);
			Scenes.Serialized(Build.Add<AssaultRifle>(go, ("rifleMeshObject", gun)));
			return go;
		}
	}
}
