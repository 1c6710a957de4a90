/*
 * The hit that brings health to zero or below spawns the effect, passes explosionDamage to the
 * wearer and hides the pack. Any later hit is ignored.
 */
using UnityEngine;

namespace tactical.misc
{
	// A power pack worn by a character: shot until it bursts, it explodes and deals its damage to the wearer.
	public class PowerBag : MonoBehaviour
	{
		[SerializeField]
		private float health = 1f;

		[SerializeField]
		private float explosionDamage = 1000f;

		[SerializeField]
		private GameObject explosionEffect;

		public bool HasExploded
		{
			get { return health <= 0f; }
		}

		public void TakeDamage(InteractiveObject attacker, float damage)
		{
			if (HasExploded)
			{
				return;
			}
			health -= damage;
			if (!HasExploded)
			{
				return;
			}
			if (explosionEffect != null)
			{
				Instantiate(explosionEffect, transform.position, Quaternion.identity);
			}
			// The search starts at the parent, so the bag's own components are not found.
			InteractiveObject wearer = transform.parent != null ? transform.parent.GetComponentInParent<InteractiveObject>() : null;
			if (wearer != null)
			{
				// Without an attacker, the blast is taken to come from one unit behind the bag.
				Vector3 from = attacker != null ? attacker.transform.position : transform.position - transform.forward;
				wearer.IsHitBy(attacker, new Ray(from, transform.position - from), transform.position, explosionDamage);
			}
			gameObject.SetActive(false);
		}
	}
}
