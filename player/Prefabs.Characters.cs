// The characters' prefabs: the grenade the scripted soldiers throw, the dodger's dirt impact, and the effects the level's
// characters reference (muzzle flash, the enemy sniper's laser, the dodger's dodge flash).
using tactical.objects.vehicles;
using tactical.objects.weapons;
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		public const string MuzzleFlash = "Characters/MuzzleFlash", SniperLaser = "Characters/SniperLaser", DodgeFlash = "Characters/DodgeFlash";

		static partial void RegisterCharacters()
		{
			EngineHost.RegisterPrefab("Objects/Weapons/Grenade", () =>
			{
				var go = new GameObject("Grenade", typeof(SphereCollider), typeof(Rigidbody), typeof(MeshRenderer));
				go.GetComponent<SphereCollider>().radius = 0.1f;
				go.GetComponent<Rigidbody>().isKinematic = true;
				go.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
				Scenes.Serialized(go.AddComponent<VehicleHealth>());
				go.AddComponent<Grenade>();
				return go;
			});
			foreach (var path in new[] { "Effects/Impacts/DirtImpact", MuzzleFlash, SniperLaser, DodgeFlash })
			{
				var effect = path;
				EngineHost.RegisterPrefab(effect, () => new GameObject(effect.Substring(effect.LastIndexOf('/') + 1), typeof(ParticleSystem)));
			}
		}
	}
}
