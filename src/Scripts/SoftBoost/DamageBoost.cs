/*
 * Multiplies the active rifle's damage while the boost is on. Activating spends one charge, and
 * only Deactivate ends the boost.
 */
using UnityEngine;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.objects.weapons;

namespace tactical.softboost
{
	public class DamageBoost : MonoBehaviour
	{
		[SerializeField] private float damageFactor = 2.0f;

		private bool isActive;

		public bool IsActive
		{
			get { return isActive; }
		}

		public bool CanActivate()
		{
			return GamePlayerStats.DamageBoostCount > 0 && !isActive;
		}

		public void Activate()
		{
			GamePlayerStats.DamageBoostCount--;
			SniperGamePlayer.DamageBoostUsed++;
			isActive = true;
			Update();
		}

		public void Deactivate()
		{
			isActive = false;
			if (ActiveSniperRifle.Instance != null)
			{
				ActiveSniperRifle.Instance.DamageBoostFactor = 1.0f;
			}
		}

		void Update()
		{
			// The factor is reapplied every frame so a rifle instance that appears later also gets
			// it; Activate calls this to apply it at once.
			if (isActive && ActiveSniperRifle.Instance != null)
			{
				ActiveSniperRifle.Instance.DamageBoostFactor = damageFactor;
			}
		}
	}
}
