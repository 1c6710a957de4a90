/*
 * Shared impact effects, with a fixed ring of ten instances per particle type. Each slot is
 * created from Resources the first time it comes round and is reused on every later lap. Impact
 * types share prefabs by surface; other types load "Effects/" plus the enum name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tactical.misc
{
	// Shared pool of impact effects, one ring of instances per particle type, loaded from Resources/Effects.
	public static class CommonParticlePool
	{
		private const int PoolSize = 10;

		/// <summary>
		/// Lazily filled per type on first request; the dictionaries live for the whole app.
		/// </summary>
		private static readonly Dictionary<ParticleType, GameObject[]> pools = new Dictionary<ParticleType, GameObject[]>();

		private static readonly Dictionary<ParticleType, int> nextIndex = new Dictionary<ParticleType, int>();

		private static string GetResourcePath(ParticleType type)
		{
			switch (type)
			{
			case ParticleType.DIRT_IMPACT_SNIPER:
			case ParticleType.DIRT_IMPACT_MINIGUN:
				return "Effects/BulletHitParticleContainer";
			case ParticleType.METAL_IMPACT_SNIPER:
			case ParticleType.METAL_IMPACT_MINIGUN:
			case ParticleType.JEEP_TURRET_HIT:
			case ParticleType.TANK_TURRET_HIT:
				return "Effects/BulletHitMetal";
			case ParticleType.BLOOD:
				return "Effects/BloodHit";
			default:
				return "Effects/" + type;
			}
		}

		public static GameObject GetPooledEffect(ParticleType type)
		{
			GameObject[] pool;
			if (!pools.TryGetValue(type, out pool))
			{
				pool = new GameObject[PoolSize];
				pools[type] = pool;
				nextIndex[type] = 0;
			}
			int index = nextIndex[type];
			// Example: calls one to ten create ten instances. The eleventh call wraps to index 0
			// and restarts that first instance even if it is still playing.
			nextIndex[type] = (index + 1) % PoolSize;
			GameObject effect = pool[index];
			// A destroyed instance compares equal to null in Unity, so its slot is rebuilt.
			if (effect == null)
			{
				GameObject prefab = Resources.Load(GetResourcePath(type)) as GameObject;
				// A missing prefab yields an empty GameObject named after the type.
				effect = prefab != null ? Object.Instantiate(prefab) : new GameObject(type.ToString());
				pool[index] = effect;
			}
			// Detached from any parent so that it stands at the world root.
			effect.transform.parent = null;
			effect.SetActive(true);
			foreach (ParticleSystem particles in effect.GetComponentsInChildren<ParticleSystem>())
			{
				particles.Play();
			}
			return effect;
		}
	}
}
