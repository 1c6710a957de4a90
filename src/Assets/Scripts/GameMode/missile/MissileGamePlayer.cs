/*
 * Holds static statistics for a missile game mode. Reset zeroes them, and ToPercentage turns a
 * count against a maximum into a whole percent.
 */
using UnityEngine;


namespace tactical.gamemode.missile
{
	public class MissileGamePlayer : MonoBehaviour
	{
		public static double GameTime { get; set; }

		public static int Enemies { get; set; }

		public static int EnemiesKilled { get; set; }

		public static int EnemiesToKill { get; set; }

		public static bool Succeeded { get; set; }

		public static int ToPercentage(int value, int max)
		{
			// The ratio is clamped to 0..1 before scaling, so 3 of 4 gives 75 and 7 of 5 gives
			// 100.
			float num = Mathf.Clamp01((float)value / (float)max);
			num *= 100f;
			return Mathf.RoundToInt(num);
		}

		private void Awake()
		{
			MissileGamePlayer.Instance = this;
		}

		public static void Reset()
		{
			MissileGamePlayer.GameTime = 0.0;
			MissileGamePlayer.EnemiesKilled = 0;
			MissileGamePlayer.EnemiesToKill = 0;
			MissileGamePlayer.Enemies = 0;
			MissileGamePlayer.Succeeded = false;
		}

		private static MissileGamePlayer Instance = null;
	}
}
