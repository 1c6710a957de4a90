/*
 * Turns on penetrating bullets for the active rifle while the boost is on. Activating spends one
 * charge, and only Deactivate ends the boost.
 */
using UnityEngine;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.objects.weapons;

namespace tactical.softboost
{
	public class PenetratingBulletBoost : MonoBehaviour
	{
		private bool isActive;

		public bool IsActive
		{
			get { return isActive; }
		}

		public bool CanActivate()
		{
			return GamePlayerStats.PenetratingBulletCount > 0 && !isActive;
		}

		public void Activate()
		{
			GamePlayerStats.PenetratingBulletCount--;
			SniperGamePlayer.PenetratingBulletsUsed++;
			isActive = true;
			Update();
		}

		public void Deactivate()
		{
			isActive = false;
			if (ActiveSniperRifle.Instance != null)
			{
				ActiveSniperRifle.Instance.PenetratingBulletsActive = false;
			}
		}

		void Update()
		{
			// The flag is set every frame so a rifle instance created later also gets it; Activate
			// calls this to set it at once.
			if (isActive && ActiveSniperRifle.Instance != null)
			{
				ActiveSniperRifle.Instance.PenetratingBulletsActive = true;
			}
		}
	}
}
