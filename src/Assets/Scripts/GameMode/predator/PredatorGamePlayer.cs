/*
 * Holds static statistics for a predator round. PredatorGameMode.Start resets them, its PLAYING
 * state adds frame time to GameTime, and its success check compares EnemiesKilled with
 * EnemiesToKill. ToPercentage clamps a count against a maximum to a whole percent, so 1 of 3 gives
 * 33.
 */
using UnityEngine;


namespace tactical.gamemode.predator
{
	public class PredatorGamePlayer : MonoBehaviour
	{
		public static double GameTime { get; set; }

		public static int Enemies { get; set; }

		public static int EnemiesKilled { get; set; }

		public static int EnemiesToKill { get; set; }

		public static bool Succeeded { get; set; }

		public static int ToPercentage(int value, int max)
		{
			float num = Mathf.Clamp01((float)value / (float)max);
			num *= 100f;
			return Mathf.RoundToInt(num);
		}

		private void Awake()
		{
			PredatorGamePlayer.Instance = this;
		}

		public static void Reset()
		{
			PredatorGamePlayer.GameTime = 0.0;
			PredatorGamePlayer.EnemiesKilled = 0;
			PredatorGamePlayer.EnemiesToKill = 0;
			PredatorGamePlayer.Enemies = 0;
			PredatorGamePlayer.Succeeded = false;
		}

		private static PredatorGamePlayer Instance = null;
	}
}
