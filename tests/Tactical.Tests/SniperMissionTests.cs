/*
 * Plays level 001 through HUD taps, drags and aiming, then checks the rifle, soldiers, camera,
 * time scale, sounds, stats and the scenes that follow. ScopeIn loads the level and enters the
 * scope, optionally after StartToMainMenu has walked the boot, sign-in and region dialog; Fire
 * taps the fire button and waits for the shot to play out. Tests that change static stats such as
 * weapon levels, enemy health, energy or the effects volume reset them afterwards, several in
 * finally blocks so a failing assert still resets them.
 */
using SmartLocalization;
using tactical.camera;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.objects.weapons;
using tactical.sound;
using Tactical.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// The sniper mission on level 001: aim, scope, fire and reload, hits and kills, the pause menu, sounds, winning or failing, the summary.
	public class SniperMissionTests : GameTest
	{
		/// <summary>
		/// The scene name serves both to load the level and to compare with the stored
		/// LastSniperScene.
		/// </summary>
		const string Level = "001SniperDesertDay";
		const string Hud = "Level/_SniperHUD/HUDCanvas/SniperHUDOverlay/";
		const string Controls = Hud + "RightCornerControls/";
		const string Pause = "Level/Pause Canvas/";
		const string Summary = "SummaryCanvas/SummaryRoot/";

		static Rifle Rifle => ActiveSniperRifle.Instance;
		static string Scene => SceneManager.GetActiveScene().name;
		/// <summary>
		/// GameObject.Find skips inactive objects, so once a soldier is killed and switched off
		/// this returns null.
		/// </summary>
		static GameObject Soldier(int n) => GameObject.Find("Level/Enemies/EnemySoldier" + n);
		static float Health(int n) => Soldier(n).GetComponent<CharacterHealth>().Health;
		/// <summary>
		/// Finds a child transform by name, such as Head or UpperBody, to aim at.
		/// </summary>
		static Vector3 Part(int n, string part) => Soldier(n).transform.Find(part).position;
		static string Text(string path) => Program.Find<Text>(path).text;

		// the level after its fade-in, looking through the scope; with fromMenu entered as the player does: start, sign-in, main menu
		static void ScopeIn(bool fromMenu = false)
		{
			if (fromMenu)
				StartToMainMenu();
			Load(Level);
			// 1.5 s covers the fade-in; the aim button then needs 0.5 s to bring the scope up.
			Wait(1.5f);
			Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(0.5f);
		}

		// a first start: sign-in, the region chosen on the globe (Europe), the main menu
		static void StartToMainMenu()
		{
			Load(Scenes.Boot);
			// Polls at most 20 s for the splash, touches the globe, confirms the dialog, then
			// polls for the main menu and gives it 1 s more.
			for (int i = 0; i < 40 && Scene != "IntroSplash"; i++)
				Wait(0.5f);
			Run("touch 960 810");
			Run("tap MessageManager/MessageCanvas/CustomDialog/Button1");
			for (int i = 0; i < 40 && Scene != "MainMenu"; i++)
				Wait(0.5f);
			Wait(1f);
		}

		static void Fire(float wait = 1.5f)
		{
			Run("tap " + Controls + "FirebuttonContainer/FireButton");
			Wait(wait);
		}

		[Fact]
		public void KillingEveryEnemyWinsTheMissionAndOpensTheSummary()
		{
			ScopeIn(true);
			for (int n = 1; n <= 3; n++)
			{
				AimAt(Part(n, "Head"));
				// 3.5 s after each head shot before aiming at the next soldier.
				Fire(3.5f);
			}
			Assert.Equal(3, GameHelpers.DeadEnemySoldierList.Count);
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS, SniperGameMode.GameState);
			Wait(5f);
			Assert.True(SniperGamePlayer.WonLevel);
			Assert.Equal(3, SniperGamePlayer.EnemiesKilled);
			Assert.Equal(Level, PlayerPrefs.GetString("LastSniperScene"));
			Assert.Equal(Scenes.SniperSummary, Scene);
			Assert.True(SniperGameMode.IsInSummary);
		}

		[Fact]
		public void EnemiesThatKillThePlayerFailTheMissionAndTheSummaryRestartsItForEnergy()
		{
			// Restarting is made to cost energy, and energy is added so the restart can be paid.
			GamePlayerStats.CostsEnergy = true;
			GamePlayerStats.AddEnergy(5);
			ScopeIn();
			// Aims 2 m beside soldier 1 so the shot misses; 20 s gives the soldiers time to kill
			// the player.
			AimAt(Soldier(1).transform.position + new Vector3(2f, 0f, 0f));
			Fire(20f);
			Assert.True(SniperGameMode.PlayerHealth <= 0f);
			Assert.Equal(SniperGameMode.SniperGameState.SNIPERGAME_FAILED, SniperGameMode.GameState);
			Assert.False(SniperGamePlayer.WonLevel);
			Assert.Equal(Scenes.SniperSummary, Scene);
			// Adding the Type to a string uses its full name, so the key ends in
			// tactical.objectivesystem.failure.PlayerDiedObjectiveFailure; NotEmpty keeps an empty
			// lookup from matching an empty text.
			string reason = LanguageManager.Instance.GetTextValue("001SKillAllObjective_" + typeof(tactical.objectivesystem.failure.PlayerDiedObjectiveFailure));
			Assert.NotEmpty(reason);
			Assert.Equal(reason.ToUpper(), Text(Summary + "MissionFailureReasonText"));
			// A failed mission shows no rank.
			Assert.Null(GameObject.Find(Summary + "LevelRank/Rank1Text"));

			Run("tap " + Summary + "RestartButton");
			Wait(1.5f);
			Assert.Equal(4, GamePlayerStats.EnergyCurrency);
			Assert.Equal(Level, Scene);
			// The restarted level starts the player at health 5 again.
			Assert.Equal(5f, SniperGameMode.PlayerHealth);
			GamePlayerStats.AddEnergy(5);
		}

		[Fact]
		public void SwipesTurnTheViewAndTheZoomKnobZoomsIn()
		{
			PlayerPrefs.SetFloat("SniperCameraSense", 0.8f);
			ScopeIn();
			// Scoping in starts at a 30° view, compared to three decimals.
			Assert.Equal(30f, Camera.main.fieldOfView, 3);
			Wait(8f);
			float yaw = Camera.main.transform.eulerAngles.y;
			Run("drag 100 0");
			// With a FrameTime of 0.02 s the expected turn is 100 × 0.02 × 3.5 × 0.5 × 0.8 × 2.25
			// = 6.3°, where 0.8 is the sensitivity stored above; compared to two decimals, and the
			// view must not zoom.
			Assert.Equal(100f * Program.FrameTime * 3.5f * 0.5f * 0.8f * 2.25f, Mathf.DeltaAngle(yaw, Camera.main.transform.eulerAngles.y), 2);
			Assert.Equal(30f, Camera.main.fieldOfView, 3);

			// the zoom knob sits off centre, where the HUD camera shows it
			var knob = GameObject.Find("HudCamera").GetComponent<Camera>().WorldToScreenPoint(GameObject.Find(Hud + "ZoomSlider").transform.position);
			// Drags 60 px starting at the knob's screen position, cast to whole pixels.
			Run($"drag 0 60 {(int)knob.x} {(int)knob.y}");
			Assert.True(Camera.main.fieldOfView < 30f);
			Wait(0.2f);
			// The zoom text is 60 divided by the field of view to one decimal: a 20° view reads
			// X3.0.
			Assert.Equal("X" + (60f / Camera.main.fieldOfView).ToString("F1"), Text(Hud + "ZoomPanel/ZoomText"));
		}

		[Fact]
		public void ScopeFireAndClipChangeFollowTheRifleStats()
		{
			// Weapon level 3 gives 14 damage and a clip of 6.
			GamePlayerStats.weaponLevels[0] = 3;
			try
			{
				ScopeIn();
				Assert.Equal(Rifle.RifleState.RIFLESTATE_IN_SCOPE, Rifle.CurrentRifleState);
				Assert.Equal(14f, Rifle.RifleProperties.General.HitDamage);
				Assert.Equal(6, Rifle.CurrentClipSize);
				AimAt(new Vector3(0f, 30f, 60f)); // into the sky, unseen by the soldiers
				// After one shot the rifle is in its reload state with 5 rounds left and the sixth
				// bullet icon faded to alpha 0.25; a second later it is back in the scope.
				Fire(0.1f);
				Assert.Equal(Rifle.RifleState.RIFLESTATE_RELOAD, Rifle.CurrentRifleState);
				Assert.Equal(5, Rifle.CurrentClipSize);
				Assert.Equal(0.25f, GameObject.Find(Hud + "BulletPanel/Bullet 6").GetComponent<Image>().color.a);
				Wait(1f);
				Assert.Equal(Rifle.RifleState.RIFLESTATE_IN_SCOPE, Rifle.CurrentRifleState);

				Run("tap " + Controls + "ChangeClipButton");
				// 0.6 s into the change the rifle is in CLIP_CHANGE and one reload is counted; 2.5
				// s more and it is out of the scope with a full clip of 6.
				Wait(0.6f);
				Assert.Equal(Rifle.RifleState.RIFLESTATE_CLIP_CHANGE, Rifle.CurrentRifleState);
				Assert.Equal(1, SniperGamePlayer.Reloads);
				Wait(2.5f);
				Assert.Equal(Rifle.RifleState.RIFLESTATE_NORMAL, Rifle.CurrentRifleState);
				Assert.Equal(6, Rifle.CurrentClipSize);
				Assert.Equal(1f, GameObject.Find(Hud + "BulletPanel/Bullet 6").GetComponent<Image>().color.a);

				// the rifle scopes and fires again, and each change takes one of the level's four clips
				for (int i = 2; i <= 4; i++)
				{
					Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
					Wait(0.5f);
					Fire();
					Assert.Equal(5, Rifle.CurrentClipSize);
					Run("tap " + Controls + "ChangeClipButton");
					Wait(3.1f);
					Assert.Equal(i, SniperGamePlayer.Reloads);
				}
			}
			finally
			{
				// Weapon 0 goes back to level 1 even if an assert failed.
				GamePlayerStats.weaponLevels[0] = 1;
			}
		}

		[Fact]
		public void HoldingBreathInScopeSlowsTimeUntilTheBreathRunsOut()
		{
			ScopeIn();
			Run("tap " + Controls + "HoldBreathButton");
			Assert.True(GameHelpers.IsHoldingBreath);
			// Holding breath halves time; it still holds after 3.8 s and has run out by 4.1 s,
			// restoring full speed.
			Assert.Equal(0.5f, Time.timeScale);
			Wait(3.8f);
			Assert.Equal(0.5f, Time.timeScale);
			Wait(0.3f);
			Assert.False(GameHelpers.IsHoldingBreath);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void BodyShotWoundsAndAHeadShotKillsThroughTheBulletCamera()
		{
			// Enemy health 20 makes the upper-body shot take soldier 1 from 20 to 15, leaving it
			// alive.
			GamePlayerStats.EnemyHealthThisLevel = 20;
			try
			{
				ScopeIn();
				// Kept as a reference because Soldier(1) returns null once the killed soldier is
				// switched off.
				var soldier = Soldier(1);
				Assert.Equal(20f, Health(1));
				AimAt(Part(1, "UpperBody"));
				Fire(3f);
				Assert.Equal(15f, Health(1));
				Assert.Equal(1, SniperGamePlayer.ShotsHit);

				// Sets the camera's bullet-camera activation to ACTIVATE_ALWAYS, so the head shot
				// below is always followed by the bullet camera.
				Build.Set(Camera.main.GetComponent<CameraController>(), "bulletCameraActivationSniper",
					new CameraController.BulletCameraActivationProperties(CameraController.BulletCameraActivationType.ACTIVATE_ALWAYS, 1f));
				AimAt(soldier.transform.Find("Head").position);
				var music = GameObject.Find("Music").GetComponent<AudioSource>();
				// Head-shot achievement count before the shot, to check it rises by one.
				int headShots = GamePlayerStats.AchivementValueList[(int)eAchivementType.HeadShoot];
				Fire(1f);
				Assert.True(Rifle.InBulletCamera);
				// The music is turned below half volume while the bullet camera runs.
				Assert.True(music.volume < 0.5f);
				Wait(3f);
				Assert.False(Rifle.InBulletCamera);
				// the killed soldier is switched off for the body it leaves
				Assert.Equal(0f, soldier.GetComponent<CharacterHealth>().Health);
				Assert.False(soldier.activeSelf);
				Assert.True(GameObject.Find("Level/Enemies/EnemySoldier1Ragdoll").activeSelf);
				Assert.Equal(1, SniperGamePlayer.bodypartHitCounter.headCounter);
				Assert.Equal(headShots + 1, GamePlayerStats.AchivementValueList[(int)eAchivementType.HeadShoot]);
				Assert.Equal(2, SniperGamePlayer.ShotsHit);
				Assert.Single(GameHelpers.DeadEnemySoldierList);
			}
			finally
			{
				GamePlayerStats.EnemyHealthThisLevel = 0;
			}
		}

		[Fact]
		public void MissedShotCountsTheShotAndAlertsTheEnemies()
		{
			ScopeIn();
			// Aims 2 m beside soldier 1: the shot counts as fired but not hit, and every soldier
			// lives.
			AimAt(Soldier(1).transform.position + new Vector3(2f, 0f, 0f));
			Fire();
			Assert.Equal(1, SniperGamePlayer.ShotsFired);
			Assert.Equal(0, SniperGamePlayer.ShotsHit);
			Assert.True(Health(1) > 0f && Health(2) > 0f && Health(3) > 0f);
			var soldier = Soldier(1).GetComponent<Soldier2Controller>();
			Assert.True(soldier.AboutToPerceptPlayer);
			// alerted, it runs to the cover from the player beside it and fires from there
			for (int i = 0; i < 20 && !(soldier.OwnedCover && soldier.OwnedCover.ContainsPoint(soldier.transform.position)); i++)
				Wait(0.5f);
			Assert.Equal("PlayerCover1", soldier.OwnedCover.name);
			Assert.True(soldier.OwnedCover.ContainsPoint(soldier.transform.position));
			// The player has taken fire, so health is below its starting 5.
			Assert.True(SniperGameMode.PlayerHealth < 5f);
		}

		[Fact]
		public void PauseMenuPausesSavesTheCameraSettingsAndQuitsToTheMainMenu()
		{
			Load(Level);
			Wait(1.5f);
			Run("tap " + Pause + "InGameMenu/PauseButton");
			Assert.True(PauseGame.paused);
			Assert.Equal(0f, Time.timeScale);
			// The smooth toggle stores camera type 0 and sets the rifle to smooth movement.
			Run("toggle " + Pause + "PauseMenu/SmoothToggle on");
			Assert.Equal(0, PlayerPrefs.GetInt("SniperCameraType"));
			Assert.Equal(Rifle.CameraMovementType.SMOOTH, Rifle.movementType);
			Run("slider " + Pause + "PauseMenu/SensitivitySlider 0.8");
			Assert.Equal(0.8f, PlayerPrefs.GetFloat("SniperCameraSense"));
			// Resuming clears the pause and restores full time speed.
			Run("tap " + Pause + "PauseMenu/ResumeButton");
			Assert.False(PauseGame.paused);
			Assert.Equal(1f, Time.timeScale);

			Run("tap " + Pause + "InGameMenu/PauseButton");
			Run("tap " + Pause + "PauseMenu/QuitButton");
			Wait(1f);
			Assert.Equal("MainMenu", Scene);
		}

		[Fact]
		public void RestartCostsOneEnergyAndWithoutEnergyOffersToBuySome()
		{
			GamePlayerStats.CostsEnergy = true;
			GamePlayerStats.AddEnergy(5);
			try
			{
				ScopeIn();
				Fire(0.2f);
				Run("tap " + Pause + "InGameMenu/PauseButton");
				Run("tap " + Pause + "PauseMenu/RestartButton");
				Wait(1f);
				// The restart took one energy and reset the shot count for the new run.
				Assert.Equal(4, GamePlayerStats.EnergyCurrency);
				Assert.Equal(Level, Scene);
				Assert.Equal(0, SniperGamePlayer.ShotsFired);

				// With no energy left, restart opens the buy pop-up and charges nothing.
				GamePlayerStats.UseEnergy(4);
				Run("tap " + Pause + "InGameMenu/PauseButton");
				Run("tap " + Pause + "PauseMenu/RestartButton");
				Assert.True(GameObject.Find(Pause + "popUpBuyEnergyMenu").activeSelf);
				Assert.Equal(0, GamePlayerStats.EnergyCurrency);
				// Without rubies the buy button leads to the diamond store and energy stays 0.
				GamePlayerStats.UseRubies(GamePlayerStats.RubyCurrency);
				Run("tap " + Pause + "popUpBuyEnergyMenu/BuyEnergyButton");
				Assert.True(GameObject.Find(Pause + "GenericDiamondStore").activeSelf);
				Assert.Equal(0, GamePlayerStats.EnergyCurrency);
			}
			finally
			{
				GamePlayerStats.AddEnergy(5);
				// Adds energy back and clears the static pause flag, as this test ends with the
				// game paused.
				PauseGame.paused = false;
			}
		}

		[Fact]
		public void SoundsPlayAtTheEffectsVolumeAndTheIntroSubtitleShowsForItsTime()
		{
			float volume = GamePlayerStats.SfxVolume;
			GamePlayerStats.SfxVolume = 0.6f;
			try
			{
				Load(Level);
				Wait(1.5f);
				var subtitle = Program.Find<Text>("Level/Subtitles/SubtitleText");
				Assert.NotEmpty(subtitle.text);
				Assert.Equal(LanguageManager.Instance.GetTextValue("SubtitleDayIntro"), subtitle.text);
				Assert.True(subtitle.color.a > 0.5f);
				// The intro subtitle is visible and its audio plays the matching clip.
				Assert.Equal("com_takehimout", GameObject.Find("Level/Subtitles").GetComponent<AudioSource>().clip.name);

				Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
				var shot = SoundManager.instance.GetComponent<AudioSource>().LastOneShot;
				Assert.Equal("player_raises_rifle_to_look_through_scope", shot.clip.name);
				// Expected 0.3, the 0.6 effects volume times 0.5.
				Assert.Equal(0.5f * 0.6f, shot.volume, 3);
				Wait(3.5f);
				// After 3.5 s the subtitle has faded below alpha 0.1.
				Assert.True(subtitle.color.a < 0.1f);
			}
			finally
			{
				GamePlayerStats.SfxVolume = volume;
			}
		}

		[Fact]
		public void SummaryAwardsStarsScoreAndCashSavesProgressAndContinuesToTheChests()
		{
			StartToMainMenu();
			// Clears the flags that change where the summary leads or whether it is skipped.
			MenuManager.cameFromMissionPanel = MenuManager.cameFromWarEffortPanel = GamePlayerStats.SkipSummary = false;
			int cash = GamePlayerStats.CashCurrency;
			// Progress 0 so the summary's update to it can be seen.
			GamePlayerStats.SetProgressForScene(Level, 0);
			PlayerPrefs.SetString("LastSniperScene", Level);
			// A won result with two head shots, one body shot and one completed main objective.
			SniperGamePlayer.Reset(0, true);
			SniperGamePlayer.WonLevel = true;
			SniperGamePlayer.bodypartHitCounter = new BodypartHitCounter { headCounter = 2, bodyCounter = 1 };
			SniperGamePlayer.ObjectiveInfo[0] = new SummaryScreenInfo { objectiveText = "Eliminate the enemy soldiers", isMainObjective = true, isCompleted = true };
			Load(Scenes.SniperSummary, 5);

			// The head shots give 2 * 100 of the 250 total.
			Assert.Equal("250", Text(Summary + "TotalScoreText"));
			Assert.Equal("2 * 100", Text(Summary + "HeadCalcScoreText"));
			// 1 << 16 | 1 << 8 is 65536 + 256 = 65792.
			Assert.Equal(1 << 16 | 1 << 8, GamePlayerStats.GetProgressForScene(Level));
			Assert.Equal(cash + SniperGamePlayer.CashReward, GamePlayerStats.CashCurrency);
			Assert.Equal(SniperGamePlayer.CashReward.ToString(), Text(Summary + "CashGainedText"));
			Assert.Equal("Eliminate the enemy soldiers", Text(Summary + "ObjectiveSummary/MissionSummaryObjectiveRow(Clone)/Label"));
			// the rank animation shows the texts of the ranks earned: the mission and every objective, not the secrets
			Wait(1.5f);
			Assert.Equal("MISSION COMPLETE", Text(Summary + "LevelRank/Rank1Text"));
			Assert.Equal("ALL OBJECTIVES", Text(Summary + "LevelRank/Rank2Text"));
			Assert.Null(GameObject.Find(Summary + "LevelRank/Rank3Text"));
			Run("tap " + Summary + "TutorialButton");
			Wait(1f);
			// The tutorial button plays the summary's first tutorial subtitle.
			Assert.Equal(LanguageManager.Instance.GetTextValue("SUMMARY_TUT_1"), Text("SummaryCanvas/Subtitles/SubtitleText"));

			Run("tap " + Summary + "ContinueButton");
			Wait(1.5f);
			Assert.Equal("ChestOpening", Scene);
			// Progress and cash are put back for later tests.
			GamePlayerStats.SetProgressForScene(Level, 0);
			GamePlayerStats.AddCash(cash - GamePlayerStats.CashCurrency);
		}
	}
}
