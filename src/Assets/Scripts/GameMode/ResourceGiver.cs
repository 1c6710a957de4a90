/*
 * Pays out this object's configured rewards once, when the object it guards is destroyed. It
 * watches a child InteractiveObject for a change from alive to dead, and a child VehicleHealth for
 * health at or below zero. That watch runs every frame, and once more when the object is disabled.
 * The rewards are added to the wave controller's totals and to the player's boost counts,
 * including this wave's tallies.
 */
using UnityEngine;
using tactical.misc;
using tactical.objects.vehicles;
using tactical.softboost;

namespace tactical.gamemode
{
	public class ResourceGiver : MonoBehaviour
	{
		[SerializeField] private int cash;
		[SerializeField] private int gold;
		[SerializeField] private int rubies;
		[SerializeField] private int tech;
		[SerializeField] private int airStrikes;
		[SerializeField] private int addMarkers;
		[SerializeField] private int damageBoosts;
		[SerializeField] private int wolfPacks;
		[SerializeField] private int piercingBullets;

		public EnemyWaveController waveController;

		/// <summary>
		/// Either child may be missing; each check below runs only for the ones found in Start.
		/// </summary>
		private InteractiveObject owner;
		private VehicleHealth vehicleHealth;
		/// <summary>
		/// Set once the owner has been seen alive, so an owner that is dead from the start gives
		/// nothing.
		/// </summary>
		private bool seenAlive;
		private bool given;

		void Start()
		{
			owner = GetComponentInChildren<InteractiveObject>();
			vehicleHealth = GetComponentInChildren<VehicleHealth>();
		}

		void Update()
		{
			if (owner != null)
			{
				if (owner.IsAlive)
				{
					seenAlive = true;
				}
				else if (seenAlive)
				{
					GiveResources();
				}
			}
			// Vehicle health is checked on its own, even when an owner InteractiveObject exists.
			if (vehicleHealth != null && vehicleHealth.health <= 0.0f)
			{
				GiveResources();
			}
		}

		/// <summary>
		/// Covers a vehicle disabled in the same frame its health dropped, before Update could see
		/// it.
		/// </summary>
		void OnDisable()
		{
			if (vehicleHealth != null && vehicleHealth.health <= 0.0f)
			{
				GiveResources();
			}
		}

		void GiveResources()
		{
			// With no wave controller, given stays false, so a later call with one assigned still
			// pays.
			if (given || waveController == null)
			{
				return;
			}
			given = true;

			waveController.cashRewardGained += cash;
			waveController.goldRewardGained += gold;
			waveController.rubyRewardGained += rubies;
			waveController.techRewardGained += tech;

			GamePlayerStats.AirStrikeCount += airStrikes;
			GamePlayerStats.WaveAirStrikeGained += airStrikes;
			GamePlayerStats.AddMarkersCount += addMarkers;
			GamePlayerStats.WaveAddMarkerGained += addMarkers;
			GamePlayerStats.DamageBoostCount += damageBoosts;
			GamePlayerStats.WaveDamageBoostGained += damageBoosts;
			GamePlayerStats.WolfPackCount += wolfPacks;
			GamePlayerStats.WaveWolfPackGained += wolfPacks;
			GamePlayerStats.PenetratingBulletCount += piercingBullets;
			GamePlayerStats.WavePiercingGained += piercingBullets;

			// The boost display is refreshed only when some boost count changed.
			if (airStrikes + addMarkers + damageBoosts + wolfPacks + piercingBullets > 0)
			{
				SoftBoostActivation activation = FindObjectOfType<SoftBoostActivation>();
				if (activation != null)
				{
					activation.UpdateText();
				}
			}
		}
	}
}
