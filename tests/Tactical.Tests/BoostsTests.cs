/*
 * Drives the game's scenes through the test host and checks soft boosts, the in-mission store, the
 * minigun level and the level tutorials against the game's static state. Each test sets static
 * values such as boost counts, PlayerPrefs and flags, loads a scene by name, lets time pass with
 * Wait or Frames, and sends text commands ("tap", "press", "release", "drag", "slider") through
 * Run, addressing UI objects by hierarchy path. Find, Shown and Health read scene objects by those
 * same paths, so a renamed or moved object makes the lookups come back empty. Dispose puts the
 * shared static state back before the base cleanup, since all tests in the assembly run one at a
 * time over the same statics.
 */
using System.Linq;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.markersystem;
using tactical.objects.weapons;
using tactical.softboost;
using Tactical.Player;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// Soft boosts in a mission and the in-mission store, the minigun level, the in-level tutorials.
	public class BoostsTests : GameTest
	{
		/// <summary>
		/// The level that ScopeIn loads for the boost and store tests.
		/// </summary>
		const string Level = "001SniperDesertDay";
		/// <summary>
		/// Hierarchy path prefixes; each ends in a slash so a child name can be appended directly,
		/// as in Buttons + "WolfPackButton/Count".
		/// </summary>
		const string Buttons = "Level/SoftBoostActivationSniper/SoftBoostButtons/";
		const string Controls = "Level/_SniperHUD/HUDCanvas/SniperHUDOverlay/RightCornerControls/";
		const string Minigun = "Level/_SniperHUD/HUDCanvas/MinigunHUDOverlay/";

		/// <summary>
		/// Matches whole transform paths as exact strings against every scene object, so spaces and
		/// case count (as in "AimPanel Container"), and a moved object gives null rather than a
		/// near match.
		/// </summary>
		static GameObject Find(string path) => EngineHost.SceneObjects.FirstOrDefault(o => Program.PathOf(o.transform) == path);
		/// <summary>
		/// A missing object fails the type pattern and gives false, the same as an object that is
		/// inactive itself or under an inactive parent.
		/// </summary>
		static bool Shown(string path) => Find(path) is GameObject o && o.activeInHierarchy;
		/// <summary>
		/// Looks up EnemySoldier1, EnemySoldier2 and so on by path; a number with no such enemy
		/// throws on the null result instead of giving a health.
		/// </summary>
		static float Health(int n) => Find("Level/Enemies/EnemySoldier" + n).GetComponent<tactical.characters.CharacterHealth>().Health;
		/// <summary>
		/// Indexes the achievement list by the enum's integer value; tests read it before acting
		/// and compare the later value with it plus one, so only the change made by the test is
		/// checked.
		/// </summary>
		static int Achievement(eAchivementType type) => GamePlayerStats.AchivementValueList[(int)type];

		/// <summary>
		/// Gives all six boost kinds the same count; Dispose calls it with 0.
		/// </summary>
		static void Boosts(int count)
		{
			GamePlayerStats.AirStrikeCount = GamePlayerStats.AddMarkersCount = GamePlayerStats.DamageBoostCount = count;
			GamePlayerStats.FollowTargetCount = GamePlayerStats.WolfPackCount = GamePlayerStats.PenetratingBulletCount = count;
		}

		/// <summary>
		/// Loads the level, waits 1.5 s, taps the scope button and waits 0.5 s more, so every
		/// caller starts scoped in before it taps boost or fire buttons.
		/// </summary>
		static void ScopeIn(string level)
		{
			Load(level);
			Wait(1.5f);
			Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(0.5f);
		}

		/// <summary>
		/// Puts back the static state these tests change, as it outlives each test: the six boost
		/// counts, the pause flag, the pan-to-target helper, and the tutorial and enemy-health
		/// counters, all before the base cleanup runs.
		/// </summary>
		public override void Dispose()
		{
			Boosts(0);
			PauseGame.paused = false;
			PanToTargetHelper.Destroy();
			GamePlayerStats.TutorialStage = GamePlayerStats.TutorialTriggerCount = GamePlayerStats.EnemyHealthThisLevel = 0;
			base.Dispose();
		}

		[Fact]
		public void AirStrikeAndWolfPackEachUseABoostAndKillTheirTargets()
		{
			Boosts(2);
			int wolfPacks = Achievement(eAchivementType.WolfPackUsed);
			ScopeIn(Level);
			Run("tap " + Buttons + "AirStrikeButton");
			Assert.True(AirStrikeBoost.Instance.IsActive);
			Assert.True(Shown(Buttons + "AirStrikeButton/Activated"));
			// With the air strike armed, the fire tap spends the boost rather than a bullet: the
			// count goes from 2 to 1, AirStrikesUsed becomes 1 and ShotsFired stays 0.
			Run("tap " + Controls + "FirebuttonContainer/FireButton");
			Assert.Equal(1, GamePlayerStats.AirStrikeCount);
			Assert.Equal(1, SniperGamePlayer.AirStrikesUsed);
			Assert.Equal(0, SniperGamePlayer.ShotsFired);
			Assert.True(Health(1) > 0f);
			// The strike hits after a delay: enemy 1 still has health right after the tap and none
			// 6 s later, while enemy 2 is left alive for the wolf pack.
			Wait(6f);
			Assert.Equal(0f, Health(1));
			Assert.True(Health(2) > 0f);

			// The wolf pack ends within 4 s after killing enemies 2 and 3, leaves 1 of the 2
			// packs, raises WolfPackUsed by one and shows "1" on the button.
			Run("tap " + Buttons + "WolfPackButton");
			Assert.True(WolfPackBoost.Instance.IsActive);
			Wait(4f);
			Assert.False(WolfPackBoost.Instance.IsActive);
			Assert.Equal(0f, Health(2));
			Assert.Equal(0f, Health(3));
			Assert.Equal(1, GamePlayerStats.WolfPackCount);
			Assert.Equal(wolfPacks + 1, Achievement(eAchivementType.WolfPackUsed));
			Assert.Equal("1", Program.Find<Text>(Buttons + "WolfPackButton/Count").text);
		}

		[Fact]
		public void ScanDamagePiercingAndFollowBoostsSwitchOnTheirEffects()
		{
			Boosts(1);
			int scans = Achievement(eAchivementType.ScannerUsed);
			// Cleared first so the assert after the taps shows that the scan boost switched it on;
			// it is static, so the test clears it again at the end.
			MarkerSystem.AutoEnable = false;
			ScopeIn(Level);
			foreach (var b in new[] { "AutoScanButton", "DamageBoostButton", "PiercingBulletsButton", "FollowTargetButton" })
				Run("tap " + Buttons + b);
			Assert.True(MarkerSystem.AutoEnable);
			Assert.Equal(scans + 1, Achievement(eAchivementType.ScannerUsed));
			// The damage boost sets the factor to 2 and the piercing boost raises
			// GetMaxBulletHitCount to 7.
			Assert.Equal(2f, ActiveSniperRifle.Instance.DamageBoostFactor);
			Assert.Equal(7, ActiveSniperRifle.GetMaxBulletHitCount());
			Assert.True(PanToTargetHelper.Instance.GetIsActive() && PanToTargetHelper.Instance.IsUsedAsSoftboost());
			// Each of the four boosts spends its single charge, 1 to 0; the used counters are
			// checked for three of them.
			Assert.Equal((0, 0, 0, 0), (GamePlayerStats.AddMarkersCount, GamePlayerStats.DamageBoostCount, GamePlayerStats.PenetratingBulletCount, GamePlayerStats.FollowTargetCount));
			Assert.Equal((1, 1, 1), (SniperGamePlayer.AddMarkersUsed, SniperGamePlayer.DamageBoostUsed, SniperGamePlayer.PenetratingBulletsUsed));
			Assert.True(Shown(Buttons + "DamageBoostButton/Activated") && Shown(Buttons + "PiercingBulletsButton/Activated"));
			// An activated boost's button image is dimmed to alpha 0.25.
			Assert.Equal(0.25f, Find(Buttons + "DamageBoostButton").GetComponent<Image>().color.a);
			int shots = SniperGamePlayer.ShotsFired;
			// No fire button is tapped, yet ShotsFired must rise within 5 s while the follow boost
			// is active.
			Wait(5f);
			Assert.True(SniperGamePlayer.ShotsFired > shots);
			MarkerSystem.AutoEnable = false;
		}

		[Fact]
		public void ABoostWithNoneLeftOpensTheInMissionStoreThatSellsIt()
		{
			// from the start through the main menu, as the store's saves need the game's storage
			PlayerPrefs.SetInt("SelectedRegion", 0);
			Load(Scenes.Boot);
			// Polls every 0.5 s, at most 40 times (20 s), until MainMenu is the active scene;
			// running out of tries does not by itself fail the test.
			for (int i = 0; i < 40 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu"; i++)
				Wait(0.5f);
			ScopeIn(Level);
			// The damage boost count is expected to be 0 here (the failed buy below still leaves
			// 0), so the tap must pause the game at timeScale 0 and open BuySoftboostPanel instead
			// of activating the boost.
			Run("tap " + Buttons + "DamageBoostButton");
			Frames(3);
			Assert.True(PauseGame.paused);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Find(Buttons + "BuySoftboostPanel").GetComponent<Menu>().IsOpen);
			const string item = Buttons + "BuySoftboostPanel/sb_damageboost/";
			// TestPurchasesSucceed is not yet set, so this purchase must fail: no boosts are
			// added, a failure toast appears and the game is unpaused at timeScale 1.
			Run("tap " + item + "BuyButton");
			Frames(3);
			Assert.Equal(0, GamePlayerStats.DamageBoostCount);
			// Takes the last active InfoToast in SceneObjects, so an older toast earlier in the
			// list is not the one read.
			Assert.Equal("THE PURCHASE FAILED", EngineHost.SceneObjects.Last(o => o.activeInHierarchy && o.name == "InfoToast").transform.Find("Message").GetComponent<Text>().text);
			Assert.False(PauseGame.paused);
			Assert.Equal(1f, Time.timeScale);

			Run("tap " + Buttons + "DamageBoostButton");
			Frames(3);
			// Once purchases succeed, the same item adds 5 damage boosts, which the button's Count
			// label then shows.
			UnityPurchasing.TestPurchasesSucceed = true;
			Run("tap " + item + "BuyButton");
			Frames(3);
			Assert.Equal(5, GamePlayerStats.DamageBoostCount);
			Assert.Equal("5", Program.Find<Text>(Buttons + "DamageBoostButton/Count").text);
		}

		[Fact]
		public void MinigunSpinsUpHeatsOverheatsCoolsAndShredsWhatItHits()
		{
			GamePlayerStats.EnemyHealthThisLevel = 20;
			Load(Scenes.MinigunLevel);
			Wait(1.5f);
			// The minigun level's weapon is an AssaultRifle; the sniper HUD is hidden and each hit
			// deals 18.
			var gun = Assert.IsType<AssaultRifle>(ActiveSniperRifle.Instance);
			Assert.True(GameHelpers.IsMinigunLevel);
			Assert.False(Shown("Level/_SniperHUD/HUDCanvas/SniperHUDOverlay"));
			Assert.Equal(18f, gun.RifleProperties.General.HitDamage);
			var heat = Program.Find<Slider>(Minigun + "OverheatSliderPanel/Slider");
			var barrel = gun.RifleMeshObject.GetComponentInChildren<tactical.misc.RotateObject>();

			// The gun spins up before firing: two frames after the press the barrel turns but
			// ShotsFired is still 0; after 1 s more than 5 shots have gone and the heat slider
			// sits between 0.1 and 1.
			Run("press " + Minigun + "FireButton");
			Frames(2);
			Assert.Equal(0, SniperGamePlayer.ShotsFired);
			Assert.True(barrel.RotationSpeed > 0f);
			Wait(1f);
			Assert.True(SniperGamePlayer.ShotsFired > 5);
			Assert.True(heat.value > 0.1f && heat.value < 1f);
			// After 3 s more of holding, enemy 1 is dead and heat is full at 1; the next second
			// adds no shots, so full heat stops fire while the button is still held.
			Wait(3f);
			Assert.Equal(0f, Health(1));
			Assert.Equal(1f, heat.value);
			int shots = SniperGamePlayer.ShotsFired;
			Wait(1f);
			Assert.Equal(shots, SniperGamePlayer.ShotsFired);
			// Once released, the heat falls back to 0 within 3.5 s.
			Run("release " + Minigun + "FireButton");
			Wait(3.5f);
			Assert.Equal(0f, heat.value);

			// The damage boost cannot be used on this level; a zoom slider value of 1.4 must give
			// a narrower field of view than 0.
			Assert.False(Program.Find<Button>("Level/SoftBoostActivationMinigun/SoftBoostButtons/DamageBoostButton").interactable);
			Run("slider " + Minigun + "ZoomSlider 1.4");
			float zoomed = Camera.main.fieldOfView;
			Run("slider " + Minigun + "ZoomSlider 0");
			Assert.True(Camera.main.fieldOfView > zoomed);
		}

		[Fact]
		public void FirstLevelTutorialLeadsFromLookingToScopeAndZoomAndIsMarkedSeen()
		{
			Load("Tutorial001");
			Wait(1.5f);
			// Loading the tutorial level marks it seen at once, before any of its steps is done.
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial001"));
			Assert.False(Shown(Controls + "AimPanel Container/Aim Panel/StartAimButton"));
			Assert.True(Shown("Level/TutorialCanvas/Narrator") && Shown("Level/TutorialCanvas/LeftHand") && Shown("Level/TutorialCanvas/Subtitle0"));
			Assert.False(Shown("Level/Story"));
			// Three horizontal drags (+250, -500, +500) reveal the scope button, show the right
			// hand and open Screen1.
			foreach (var dx in new[] { 250, -500, 500 })
				Run("drag " + dx + " 0");
			Wait(0.2f);
			Assert.True(Shown(Controls + "AimPanel Container/Aim Panel/StartAimButton"));
			Assert.True(Shown("Level/TutorialCanvas/RightHand"));
			Assert.True(Find("Level/TutorialCanvas/Screen1").GetComponent<Menu>().IsOpen);
			// Scoping in moves the tutorial from Screen1 to Screen2.
			Run("tap " + Controls + "AimPanel Container/Aim Panel/StartAimButton");
			Wait(0.5f);
			Assert.False(Find("Level/TutorialCanvas/Screen1").GetComponent<Menu>().IsOpen);
			Assert.True(Find("Level/TutorialCanvas/Screen2").GetComponent<Menu>().IsOpen);
			Assert.False(Shown("Level/TutorialCanvas/LookAtSecretTrigger"));
			Run("drag 0 80 1067 337"); // on the zoom knob
			Wait(0.2f);
			Assert.True(Shown("Level/TutorialCanvas/LookAtSecretTrigger"));
			Assert.True(Shown("Level/TutorialCanvas/Subtitle3"));
		}

		[Fact]
		public void BoostTutorialsLendTheirBoostsMarkThemselvesSeenAndGiveTheBoostsBack()
		{
			Boosts(3);
			Load("TutorialBoosts");
			Wait(1f);
			// Starting from 3 of each, the tutorial level leaves the AddMarkers and piercing
			// counts at 1 but raises wolf packs and damage boosts to 4, and marks five tutorials
			// seen.
			Assert.Equal((1, 1, 4, 4), (GamePlayerStats.AddMarkersCount, GamePlayerStats.PenetratingBulletCount, GamePlayerStats.WolfPackCount, GamePlayerStats.DamageBoostCount));
			Assert.True(new[] { "003", "004", "006", "136", "138" }.All(n => PlayerPrefs.GetInt("Tutorial" + n) == 1));
			Assert.Equal("4", Program.Find<Text>(Buttons + "WolfPackButton/Count").text);
			// Using the scan boost hides its arrow and moves the pointer on to the piercing boost.
			Run("tap " + Buttons + "AutoScanButton");
			Assert.False(Shown("Level/TutorialCanvas/Tutorial004/AutoScanArrow"));
			Assert.True(Shown("Level/TutorialCanvas/Tutorial004/PiercingArrow"));

			// With TutorialStage at 10000 and no wolf packs, TutorialWolfPack lends 1 pack, sets
			// TechWolfPackSniperLevel to 5 and disables the air strike and fire buttons, leaving
			// the wolf pack as the only way to attack.
			GamePlayerStats.TutorialStage = 10000;
			GamePlayerStats.WolfPackCount = 0;
			Load("TutorialWolfPack");
			Wait(1f);
			Assert.Equal((1, 5), (GamePlayerStats.WolfPackCount, GamePlayerStats.TechWolfPackSniperLevel));
			Assert.False(Program.Find<Button>(Buttons + "AirStrikeButton").interactable);
			Assert.False(Find(Controls + "FirebuttonContainer/FireButton").GetComponent<Button>().interactable);
			Assert.True(Shown("Level/TutorialCanvas/Screen0"));
			Run("tap " + Buttons + "WolfPackButton");
			Wait(4f);
			Assert.Equal(0f, Health(1) + Health(2) + Health(3));
			Assert.True(tactical.objectivesystem.ObjectiveSystem.ObjectiveIsCompleted(1));
			// Loading TutorialBoosts right after, with no wait, already takes back the lent pack
			// and tech level, returning both to 0.
			Load("TutorialBoosts");
			Assert.Equal((0, 0), (GamePlayerStats.WolfPackCount, GamePlayerStats.TechWolfPackSniperLevel));
		}

		[Fact]
		public void ASeenTutorialIsSkipped()
		{
			Boosts(3);
			// Tutorials 001 and 004 are marked seen before either level loads.
			foreach (var n in new[] { "001", "004" })
				PlayerPrefs.SetInt("Tutorial" + n, 1);
			Load("Tutorial001");
			Wait(1.5f);
			// A seen Tutorial001 plays the story, shows the scope button at once and hides the
			// narrator.
			Assert.True(Shown("Level/Story"));
			Assert.True(Shown(Controls + "AimPanel Container/Aim Panel/StartAimButton"));
			Assert.False(Shown("Level/TutorialCanvas/Narrator"));
			Load("TutorialBoosts");
			Wait(1f);
			// A seen Tutorial004 lends nothing: AddMarkers and piercing stay at the 3 set by
			// Boosts.
			Assert.Equal((3, 3), (GamePlayerStats.AddMarkersCount, GamePlayerStats.PenetratingBulletCount));
			Assert.False(Shown("Level/TutorialCanvas/Tutorial004"));
		}
	}
}
