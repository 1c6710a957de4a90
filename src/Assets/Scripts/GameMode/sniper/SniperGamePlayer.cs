/*
 * Keeps one level's sniper statistics in static properties so they outlive the scene switch to the
 * summary. SniperGameMode.Start calls Reset with the current level, and SniperGameMode fills in
 * the kill counts before the summary. Each instance's Update adds
 * GameHelpers.TimeScaleIndependentDeltaTime to GameTime. Start creates the shared
 * BodypartHitCounter only once, guarded by a static flag.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using tactical.misc;


namespace tactical.gamemode.sniper
{
	public class SniperGamePlayer : MonoBehaviour
	{
		public static double GameTime { get; set; }

		public static int ShotsFired { get; set; }

		public static int EnemiesKilled { get; set; }

		public static int FriendlyKilled { get; set; }

		public static int Reloads { get; set; }

		public static int ShotsHit { get; set; }

		public static int AirStrikesUsed { get; set; }

		public static int AddMarkersUsed { get; set; }

		public static int DamageBoostUsed { get; set; }

		public static int PenetratingBulletsUsed { get; set; }

		public static bool WonLevel { get; set; }

		public static bool IsInSniperLevel { get; set; }

		public static bool IsInWaveLevel { get; set; }

		public static int LevelIndex { get; set; }

		public static float HitAccuracy
		{
			get
			{
				// This is float division: 3 hits from 4 shots gives 0.75, and 0 hits from 0 shots
				// gives NaN.
				return (float)SniperGamePlayer.ShotsHit / (float)SniperGamePlayer.ShotsFired;
			}
		}

		public static int ShotsFired25 { get; set; }

		public static int ShotsFired40 { get; set; }

		public static int ShotsFired105 { get; set; }

		public static int StarsEarned { get; set; }

		public static int ExpReward { get; set; }

		public static int CashReward { get; set; }

		public static int KeysCollected { get; set; }

		public static string FailureReason { get; set; }

		public static SortedList ObjectiveInfo
		{
			get
			{
				return SniperGamePlayer.objectiveInfo;
			}
		}

		public static List<int> SecretIDs
		{
			get
			{
				return SniperGamePlayer.secretIDs;
			}
		}

		public static BodypartHitCounter bodypartHitCounter { get; set; }

		private void Start()
		{
			if (!hasInitialized)
			{
				hasInitialized = true;

				bodypartHitCounter = new BodypartHitCounter();
			}
		}

		private void Update()
		{
			SniperGamePlayer.GameTime += GameHelpers.TimeScaleIndependentDeltaTime;
		}

		public static void Reset(int levelNum, bool isSniperLevel)
		{
			SniperGamePlayer.ShotsFired = 0;
			SniperGamePlayer.GameTime = 0.0;
			SniperGamePlayer.EnemiesKilled = 0;
			SniperGamePlayer.FriendlyKilled = 0;
			SniperGamePlayer.Reloads = 0;
			SniperGamePlayer.ShotsHit = 0;
			SniperGamePlayer.AirStrikesUsed = 0;
			SniperGamePlayer.AddMarkersUsed = 0;
			SniperGamePlayer.DamageBoostUsed = 0;
			SniperGamePlayer.PenetratingBulletsUsed = 0;
			SniperGamePlayer.WonLevel = false;
			SniperGamePlayer.IsInSniperLevel = isSniperLevel;
			// Wave status comes from GameHelpers only for sniper levels; other levels record
			// false.
			if (SniperGamePlayer.IsInSniperLevel)
			{
				SniperGamePlayer.IsInWaveLevel = GameHelpers.IsWaveLevel;
			}
			else
			{
				SniperGamePlayer.IsInWaveLevel = false;
			}
			SniperGamePlayer.LevelIndex = levelNum;
			SniperGamePlayer.ShotsFired25 = 0;
			SniperGamePlayer.ShotsFired40 = 0;
			SniperGamePlayer.ShotsFired105 = 0;
			// Reset leaves ObjectiveInfo, SecretIDs, StarsEarned, ExpReward, CashReward and
			// KeysCollected as they are.
			SniperGamePlayer.FailureReason = string.Empty;
			// The counter is null until some instance's Start has run, so a Reset before that
			// skips it.
			if (bodypartHitCounter != null)
			{
				bodypartHitCounter.Reset();
			}
			PanToTargetHelper.Destroy();
		}

		/// <summary>
		/// ObjectiveInfo and SecretIDs return these same collections, so callers change the shared
		/// contents directly.
		/// </summary>
		private static SortedList objectiveInfo = new SortedList();

		private static List<int> secretIDs = new List<int>();
		
		/// <summary>
		/// Because the flag is static, the counter survives scene loads and later Starts do not
		/// replace it.
		/// </summary>
		private static bool hasInitialized = false;
	}
}
