/*
 * Keeps a pending energy reminder time, set from the account timer's wait until energy, and drops
 * it once that time passes or energy is available.
 */
using System;
using tactical.gamemode;
using tactical.storeandaccount;
using UnityEngine;

public class NotificationsMaster : MonoBehaviour
{
	private bool energyReminderPending;
	private DateTime energyReminderTime;

	public void TriggerEnergyReminder()
	{
		if (!GamePlayerStats.ShowNotifications)
		{
			return;
		}
		AccountTimer timer = FindObjectOfType<AccountTimer>();
		// A negative wait and a missing timer both count as zero, so the reminder is due at once.
		double seconds = timer != null ? Math.Max(0, timer.GetTimeUntilEnergy()) : 0;
		energyReminderTime = DateTime.Now.AddSeconds(seconds);
		energyReminderPending = true;
		Debug.Log("Energy reminder scheduled for " + energyReminderTime);
	}

	void Update()
	{
		if (energyReminderPending && (DateTime.Now >= energyReminderTime || GamePlayerStats.EnergyCurrency > 0))
		{
			energyReminderPending = false;
		}
	}
}
