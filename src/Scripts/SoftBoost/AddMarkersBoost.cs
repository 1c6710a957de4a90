/*
 * Decides whether the add-markers boost can be used and applies it. Using it spends one charge,
 * turns on automatic marking and counts the use for stats and achievements.
 */
using UnityEngine;


namespace tactical.softboost
{
	public class AddMarkersBoost : MonoBehaviour
	{
		bool isActive;
		
		SoftBoostActivation activator;
		
		void Start()
		{
			this.isActive = false;

			this.activator = GetComponentInParent <SoftBoostActivation>();
		}

		public bool CanActivate()
		{
			if (tactical.gamemode.GamePlayerStats.AddMarkersCount <= 0)
			{
				return false;
			}

			// The boost is blocked while the air strike or wolf pack boost runs, and both Instance
			// values must exist for this check.
			if(AirStrikeBoost.Instance.IsActive || WolfPackBoost.Instance.IsActive)
			{
				return false;
			}

			if (this.isActive == true)
			{
				return false;
			}

			return true;
		}

		public void Activate()
		{
			tactical.gamemode.GamePlayerStats.AddMarkersCount--;

			tactical.markersystem.MarkerSystem.AutoEnable = true;
			// Nothing here sets isActive back to false after Start, so each instance activates at
			// most once.
			isActive = true;
			tactical.gamemode.sniper.SniperGamePlayer.AddMarkersUsed ++;
			
			AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.ScannerUsed);
			
			// The activator is taken from a parent at Start and may be absent.
			if (this.activator)
			{
				this.activator.UpdateGUI();
			}
		}
	}
}
