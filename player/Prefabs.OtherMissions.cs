// The other missions' prefabs: the wave soldier, the supply drop (flare and parachute crate), the gunship's shells and impacts,
// the missile's and predator's explosion and crash effects, the anti-air cannon, and the voice lines these missions play.
using tactical.misc;
using tactical.gamemode;
using tactical.markersystem;
using tactical.objects.vehicles;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		public const string WaveSoldier = "Enemies/WaveSoldier", GunshipShell = "Objects/Weapons/GunshipShell", AntiAirCannon = "Objects/AntiAirCannon";
		static readonly string[] OtherMissionSounds = ("gunship_25mm gunship_40mm gunship_105mm gunship_impact navredhor_onevipleft navredhor_twovipleft " +
			"navredhor_threevipleft navredhor_welostanother navredhor_welostone").Split(' ');

		static partial void RegisterOtherMissions()
		{
			foreach (var name in OtherMissionSounds)
			{
				var clipName = name;
				EngineHost.RegisterAsset("Sounds/" + clipName, () => new AudioClip { name = clipName, length = 1f });
			}
			foreach (var effect in new[] { "Effects/GunshipImpact", "Effects/ChopperDust", "Effects/FlakExplosion", "Effects/TracerBullets" })
			{
				var path = effect;
				EngineHost.RegisterPrefab(path, () => Build.Object(path.Substring(8), null, typeof(ParticleSystem)));
			}
			// the missile's explosion and crash: a particle system in a child, as the code reads its duration from there
			foreach (var effect in new[] { "Effects/MissileExplosion", "Effects/MissileCrash" })
			{
				var path = effect;
				EngineHost.RegisterPrefab(path, () =>
				{
					var go = Build.Object(path.Substring(8));
					Build.Object("Particles", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>().duration = 2f;
					return go;
				});
			}
			EngineHost.RegisterPrefab(AntiAirCannon, () => Build.Add<tactical.objects.AntiAirCannon>(Build.Object("AntiAirCannon"),
				("airExplosionParticleSystemPrefab", Resources.Load<GameObject>("Effects/FlakExplosion").GetComponent<ParticleSystem>()),
				("tracerBulletsParticleSystemPrefab", Resources.Load<GameObject>("Effects/TracerBullets").GetComponent<ParticleSystem>())).gameObject);
			EngineHost.RegisterPrefab(GunshipShell, () => Build.Object("GunshipShell", null, typeof(Rigidbody), typeof(GunShipProjectile)));
			EngineHost.RegisterPrefab(WaveSoldier, () =>
			{
				var go = Scenes.BuildSoldier(null, "WaveSoldier", Vector3.zero, TeamIdentifier.Team.TEAM_ENEMY);
				Build.Add<ResourceGiver>(go, ("cash", 25), ("rubies", 1), ("tech", 1));
				return go;
			});
			EngineHost.RegisterPrefab("Effects/SupplyDropFlareParticle", () =>
			{
				var go = Build.Object("SupplyDropFlareParticle", null, typeof(SupplyPoint), typeof(SupplyDropCountdown));
				Build.Object("Flare", go.transform, typeof(ParticleSystem));
				Build.Object("Smoke", go.transform, typeof(ParticleSystem));
				OmMarker(go, "ETA", false);
				return go;
			});
			EngineHost.RegisterPrefab("Prefabs/Parachute", () =>
			{
				var go = Build.Object("Parachute", null, typeof(Rigidbody), typeof(BoxCollider), typeof(SupplyDrop));
				go.layer = 2; // Ignore Raycast: the landing body, out of the bullet's way to the crate
				go.GetComponent<Rigidbody>().drag = 2f;
				go.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
				var canopy = Build.Object("Canopy", go.transform, typeof(MeshRenderer), typeof(Animator));
				canopy.transform.localPosition = new Vector3(0f, 3f, 0f);
				var crate = Build.Object("SupplyCrate", go.transform, typeof(BoxCollider), typeof(VehicleHealth), typeof(SupplyDropSelfDestruct));
				Serialized(crate.GetComponent<VehicleHealth>());
				Build.Add<ResourceGiver>(crate, ("cash", 200), ("gold", 5), ("rubies", 2), ("tech", 2), ("airStrikes", 1), ("addMarkers", 1));
				var marker = OmMarker(crate, "Self destruct", true);
				marker.SetActive(false);
				Build.Add<ParachuteImpact>(go, ("parachuteAnimator", canopy.GetComponent<Animator>()), ("markerToActivate", marker),
					("groundImpactParticle", Resources.Load<GameObject>("Effects/Smoke")));
				return go;
			});
		}

		static T Serialized<T>(T c) where T : class => Scenes.Serialized(c);

		// a marker over OWNER with its icon and a text the owner's countdown fills (flare: SupplyDropCountdown, crate: SupplyDropSelfDestruct)
		static GameObject OmMarker(GameObject owner, string text, bool onCrate)
		{
			var go = Build.Object("Marker Objective", owner.transform, typeof(RectTransform));
			Build.Object("MarkerIcon", go.transform, typeof(RectTransform), typeof(Image));
			var marker = Build.Add<Marker>(go, ("markerText", text), ("activeOnStart", true));
			if (onCrate) marker.iSupplyDropAFlare = true; else marker.iAmAFlare = true;
			marker.myFlareParent = owner;
			return go;
		}
	}
}
