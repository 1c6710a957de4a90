using UnityEngine;

namespace tactical.misc
{
	// A shield carried by a character: it absorbs the bullets that hit it until it breaks.
	public class ShieldComponent : MonoBehaviour
	{
		[SerializeField]
		private float shieldHealth = 10f;

		[SerializeField]
		private GameObject breakEffect;

		public bool IsBroken
		{
			get { return shieldHealth <= 0f; }
		}

		public void HandleDamage(InteractiveObject attacker, float damage)
		{
			if (IsBroken)
			{
				return;
			}
			shieldHealth -= damage;
			InteractiveObject owner = GetComponentInParent<InteractiveObject>();
			if (owner != null)
			{
				owner.IsShotAt(attacker, transform.position);
			}
			if (IsBroken)
			{
				if (breakEffect != null)
				{
					Instantiate(breakEffect, transform.position, transform.rotation);
				}
				gameObject.SetActive(false);
			}
		}
	}
}
