/*
 * Kinds of daily mission: kills, vehicles taken out, supply drops, modes played and War Effort
 * continents played.
 */
namespace DailyMission
{
	public enum DailyMissionTypes
	{
		EnemyKilled,
		SniperKilled,
		HeadshotEnemys,
		TakeOutJeep,
		TakeOutTank,
		TakeOutTruck,
		TakeOutDrone,
		SupplyDrops,
		DestroyExposives,
		MissionsPlayed,
		MiniGunPlayed,
		GunShipPlayed,
		WarEfforPlayed,
		PlayWarEffortInNorthAmerica,
		PlayWarEffortInSouthAmerica,
		PlayWarEffortInEurope,
		PlayWarEffortInAfrica,
		PlayWarEffortInAsia,
		PlayWarEffortInAustraila
	}
}
