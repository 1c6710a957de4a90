namespace tactical.map
{
	// Damage factors per body zone of a character hit by a bullet.
	public static class DamageZones
	{
		public static float HeadDamageFactor = 1000f;

		public static float UpperBodyDamageFactor = 0.5f;

		public static float LowerBodyDamageFactor = 0.45f;

		public static float UpperArmDamageFactor = 0.33f;

		public static float LowerArmDamageFactor = 0.25f;

		public static float UpperLegDamageFactor = 0.33f;

		public static float LowerLegDamageFactor = 0.25f;
	}
}
