/*
 * Drives the MainMenu scene through typed player commands ("tap", "slider", "toggle") and frame
 * steps, then checks menus, on-screen texts and the GamePlayerStats fields behind them. Each test
 * starts from a known profile. The constructor snapshots the listed stats, clears the one-time
 * flags of the account timer, level buttons and daily pop-up, and sets five energy, a finished
 * menu tutorial and no level progress. Dispose writes the snapshot back before the base class
 * resets the engine. Helpers read and write static and menu fields by reflection and find scene
 * objects by their full hierarchy path.
 */
using System;
using System.Linq;
using System.Reflection;
using tactical.gamemode;
using tactical.storeandaccount;
using Tactical.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// The MainMenu scene: menus and pop-ups, level select and mission start, energy, level-up and gifts, options, tutorials, difficulty hint.
	public class MainMenuTests : GameTest
	{
		/// <summary>
		/// Hierarchy prefixes: level names are appended to Map to reach a level's button, and child
		/// names to Briefing to reach the briefing panel's texts and buttons.
		/// </summary>
		const string Map = "Canvas/MissionMenu/LevelMap/Viewport/Levels/";
		const string Briefing = "Canvas/MissionMenu/MissionBriefing/BriefingPanel/";
		readonly object[] saved;
		/// <summary>
		/// Names of GamePlayerStats static fields that tests overwrite; the constructor saves their
		/// values in this order into saved, and Dispose writes them back by the same index.
		/// </summary>
		static readonly string[] Stats = { "energyCurrency", "rubyCurrency", "cashCurrency", "starCurrency", "tutorialStage", "skipTutorial", "techEnergyRecovery",
			"techNightvisionUnlocked", "playerLevel", "playerExp", "experienceForNextLevel", "justGainedLevel", "musicVolume", "sfxVolume", "showNotifications", "unlockAllLevels", "costsEnergy" };

		public MainMenuTests()
		{
			// The base constructor has already run and reset the statics, so this captures freshly
			// started values, not what an earlier test left behind.
			saved = Stats.Select(s => Stat(s)).ToArray();
			Static(typeof(AccountTimer), "created", false);
			Static(typeof(LevelSelectButton), "DoOnes", false);
			Static(typeof(MenuManager), "hasShowedDaily", false);
			MenuManager.goDirectlyToMissionPanel = MenuManager.goDirectlyToWarEffortPanel = MenuManager.finishedLevelForFirstTime = false;
			MenuManager.lastSceneName = MenuManager.LevelToLoad = "";
			// Five energy is the baseline the energy checks count from; for example, starting a
			// level leaves 4.
			Stat("energyCurrency", 5);
			Stat("tutorialStage", MenuTutorial.TutorialFinishedStage);
			Stat("skipTutorial", false);
			Stat("unlockAllLevels", false);
			PlayerPrefs.SetInt("daily1", 1);
			// Every level's progress is zeroed, so no level counts as played unless a test sets
			// its progress or unlockAllLevels.
			for (int i = 0; i < GamePlayerStats.sceneProgress.Count; i++)
				GamePlayerStats.sceneProgress[i] = 0;
		}

		public override void Dispose()
		{
			// Each saved boxed value goes back through Stat, which converts it to the field's type
			// again.
			for (int i = 0; i < Stats.Length; i++)
				Stat(Stats[i], saved[i]);
			base.Dispose();
		}

		static FieldInfo StatField(string name) => typeof(GamePlayerStats).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		static object Stat(string name) => StatField(name).GetValue(null);
		/// <summary>
		/// The value is converted to the field's own type first, so a literal of another numeric
		/// type can be written. A name that matches no field makes StatField return null, and this
		/// line then throws.
		/// </summary>
		static void Stat(string name, object value) => StatField(name).SetValue(null, Convert.ChangeType(value, StatField(name).FieldType));
		/// <summary>
		/// Looks only at non-public static fields, while StatField also takes public ones.
		/// </summary>
		static void Static(Type type, string name, object value) => type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

		static MenuManager Menus => MenuManager.Instance;
		/// <summary>
		/// Reads a Menu field, public or not, from the live MenuManager instance, so tests can
		/// compare against pop-ups that have no public property.
		/// </summary>
		static Menu MenuField(string name) => (Menu)typeof(MenuManager).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Menus);
		static string TextAt(string path) => Program.Find<Text>(path).text;
		/// <summary>
		/// True only when an object with exactly this path is active in the hierarchy; an inactive
		/// object and a missing one both give false.
		/// </summary>
		static bool Active(string path) => EngineHost.SceneObjects.Any(o => o.activeInHierarchy && Program.PathOf(o.transform) == path);

		void OpenMissionMenu()
		{
			Load(Scenes.MainMenu);
			// Load has already run two frames, and the two frames after the tap let the mission
			// menu finish opening.
			Run("tap Canvas/StartMenu/PlayButton");
			Frames(2);
		}

		// spends a star on the tech tree's node NAME (tier 1), as the player does, and returns to the mission map
		static void BuyTech(string name)
		{
			// The star balance is set, not added to, so exactly one tier-1 upgrade can be bought
			// whatever the test held before. The two frames after each menu change let that menu
			// open.
			Stat("starCurrency", 1);
			Run("tap Canvas/MissionMenu/TechTreeButton");
			Frames(2);
			Run("tap Canvas/techTreeMenu/Scroll View/Content/Tier1/" + name);
			Run("tap Canvas/techTreeMenu/UpgradeButton");
			Run("tap Canvas/TopMenu/BackButton");
			Frames(2);
		}

		[Fact]
		public void MenusPopUpQueueAndTopBar()
		{
			Stat("cashCurrency", 1234);
			OpenMissionMenu();
			Assert.Equal(Menus.LevelSelect, Menus.CurrentMenu);
			Assert.True(Menus.CurrentTopMenu.IsOpen);
			Assert.Equal("1234", TextAt("Canvas/TopMenu/CashText"));
			Assert.EndsWith(" 5", TextAt("Canvas/TopMenu/EnergyText"));

			Run("tap Canvas/MissionMenu/TechTreeButton");
			Assert.Equal(Menus.TechTreeMenu, Menus.CurrentMenu);
			Run("tap Canvas/TopMenu/BackButton");
			Assert.Equal(Menus.LevelSelect, Menus.CurrentMenu);

			Run("tap Canvas/TopMenu/EnergyButton");
			// Requested while the buy-energy pop-up is current, so it waits in a queue. Closing
			// the energy pop-up brings this notice up, and closing it leaves no pop-up.
			Menus.ShowPopUpMenu(PopUpMenu.NOTI_DAY1_SWAG_1);
			Assert.Equal(MenuField("popUpBuyEnergyMenu"), Menus.CurrentPopUpMenu);
			Frames(2);
			Run("tap Canvas/popUpBuyEnergyMenu/CloseButton");
			Assert.Equal(MenuField("popUpNotiDay1Swag1"), Menus.CurrentPopUpMenu);
			Frames(2);
			Run("tap Canvas/popUpNotiDay1Swag1/CloseButton");
			Assert.Null(Menus.CurrentPopUpMenu);
		}

		[Fact]
		public void StartingALevelSpendsEnergyAndLoadsItsScene()
		{
			OpenMissionMenu();
			Assert.Equal(7 + Rewards.GetNumberOfLevels(), UnityEngine.Object.FindObjectsOfType<LevelSelectButton>().Length);
			Run("tap " + Map + "001SniperDesertDay");
			Assert.Equal("500", TextAt(Briefing + "RewardText"));
			Run("tap " + Briefing + "StartButton");
			// Starting costs one energy (5 becomes 4), and the level name waits in LevelToLoad
			// until the load screen's button is tapped.
			Assert.Equal(4, GamePlayerStats.EnergyCurrency);
			Assert.Equal("001SniperDesertDay", MenuManager.LevelToLoad);
			Wait(0.5f);
			Run("tap Canvas/LoadScreen/StartMissionButton");
			Frames(2);
			Assert.Equal("001SniperDesertDay", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void NoEnergyOpensTheBuyEnergyPopUp()
		{
			// With no energy the start button opens the buy-energy pop-up instead. Nothing is
			// queued to load and the scene stays MainMenu.
			Stat("energyCurrency", 0);
			OpenMissionMenu();
			Run("tap " + Map + "001SniperDesertDay");
			Run("tap " + Briefing + "StartButton");
			Wait(0.5f);
			Assert.Equal(MenuField("popUpBuyEnergyMenu"), Menus.CurrentPopUpMenu);
			Assert.Equal("", MenuManager.LevelToLoad);
			Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
			Run("tap Canvas/popUpBuyEnergyMenu/WatchAdButton"); // no ad is ready: no energy
			Assert.Equal(0, GamePlayerStats.EnergyCurrency);
		}

		[Fact]
		public void BackFromALevelWonWithTwoStarsItsButtonRanksUpToBoth()
		{
			// lastSceneName makes the menu treat the map as reached by coming back from 001. The
			// progress value is one the assertions expect to fill both marks of Rank2, and the 1.5
			// s wait gives the button time to show them.
			MenuManager.lastSceneName = "001SniperDesertDay";
			GamePlayerStats.SetProgressForScene(MenuManager.lastSceneName, 1 << 16 | 1);
			OpenMissionMenu();
			Wait(1.5f);
			Assert.True(Active(Map + "001SniperDesertDay/Rank2/RankFill1"));
			Assert.True(Active(Map + "001SniperDesertDay/Rank2/RankFill2"));
		}

		[Fact]
		public void LevelMapShowsStarsAndLocks()
		{
			GamePlayerStats.SetProgressForScene("001SniperDesertDay", 1 << 16 | 1);
			OpenMissionMenu();
			Assert.True(Active(Map + "001SniperDesertDay/Rank2/RankFill2"));
			Assert.False(Active(Map + "001SniperDesertDay/LockedOverlay"));
			// 002 needs 001 cleared and, being a night level, the night vision tech; 003 needs 002
			Assert.True(Active(Map + "002SniperCityNight/LockedOverlay"));
			Assert.True(Active(Map + "003SniperMinigunCanyon/LockedOverlay"));
			// A locked level's briefing still opens on tap, but without a start button.
			Run("tap " + Map + "002SniperCityNight");
			Assert.False(Active(Briefing + "StartButton"));

			// BuyTech ends on the mission map; OpenMissionMenu then reloads MainMenu so the map is
			// rebuilt with the tech in place.
			BuyTech("NightVision");
			Assert.True(GamePlayerStats.TechNightvisionUnlocked);
			OpenMissionMenu();
			Assert.False(Active(Map + "002SniperCityNight/LockedOverlay"));
			Run("tap " + Map + "002SniperCityNight");
			Assert.True(Active(Briefing + "StartButton"));
		}

		[Fact]
		public void EnergyComesBackWithTimeAwayAndTheTechBonus()
		{
			Stat("energyCurrency", 0);
			// The energy timer is read from PlayerPrefs: oldDateTime holds a DateTime.ToBinary
			// value 1500 s in the past, and oldTimerValue is 0. A supply takes 1800 s, as the 1710
			// s below implies. That leaves about 300 s, shown as 4:5x after the frames already
			// run, and no energy is granted yet.
			PlayerPrefs.SetString("oldDateTime", DateTime.Now.AddSeconds(-1500).ToBinary().ToString());
			PlayerPrefs.SetString("oldTimerValue", "0");
			OpenMissionMenu();
			Assert.Equal(0, GamePlayerStats.EnergyCurrency);
			Run("tap Canvas/TopMenu/EnergyButton");
			Frames(2);
			Assert.Matches(@"\n.* 4:5\d$", TextAt("Canvas/popUpBuyEnergyMenu/EnergyText"));
			Run("tap Canvas/popUpBuyEnergyMenu/CloseButton");
			Frames(2);
			BuyTech("Infrastructure"); // 5% less time a supply: 1710 s

			// The game is started again with AccountTimer's created flag cleared so the timer
			// reads the prefs anew. With the tech, 1750 s away exceeds 1710 s and grants one
			// energy; the plain 1800 s would not have been reached.
			EngineHost.Reset();
			Program.Start(new Options { Platform = RuntimePlatform.Android });
			Static(typeof(AccountTimer), "created", false);
			PlayerPrefs.SetInt("daily1", 1);
			PlayerPrefs.SetString("oldDateTime", DateTime.Now.AddSeconds(-1750).ToBinary().ToString());
			PlayerPrefs.SetString("oldTimerValue", "0");
			Load(Scenes.MainMenu);
			Assert.Equal(1, GamePlayerStats.EnergyCurrency);
		}

		[Fact]
		public void BuyingEnergyCostsTenDiamondsElseOpensTheDiamondOffer()
		{
			// Twelve diamonds buy one refill to 5 energy for 10, leaving 2. The second try, with
			// only 2, keeps them and opens the diamond offer.
			Stat("energyCurrency", 0);
			Stat("rubyCurrency", 12);
			OpenMissionMenu();
			Run("tap Canvas/TopMenu/EnergyButton");
			Frames(2);
			Run("tap Canvas/popUpBuyEnergyMenu/BuyEnergyButton");
			Assert.Equal(5, GamePlayerStats.EnergyCurrency);
			Assert.Equal(2, GamePlayerStats.RubyCurrency);
			Run("tap Canvas/TopMenu/EnergyButton");
			Frames(2);
			Run("tap Canvas/popUpBuyEnergyMenu/BuyEnergyButton");
			Assert.Equal(2, GamePlayerStats.RubyCurrency);
			Assert.Equal(MenuField("popUpBuyRubiesMenu"), Menus.CurrentPopUpMenu);
		}
		[Fact]
		public void LevelUpPopUpAndGiftsAddTheirRewards()
		{
			// Level 1 with 100 experience needed: HandleLevelUp(100) leads to the level-2 reward
			// that Rewards.GetLevelUpReward(2) returns. The pop-up appears on the next MainMenu
			// load, with goDirectlyToMissionPanel set.
			Stat("playerLevel", 1);
			Stat("playerExp", 0);
			Stat("experienceForNextLevel", 100);
			Stat("cashCurrency", 0);
			Stat("rubyCurrency", 0);
			Stat("starCurrency", 0);
			Load(Scenes.MainMenu);
			GamePlayerStats.HandleLevelUp(100);
			MenuManager.goDirectlyToMissionPanel = true;
			Load(Scenes.MainMenu);
			Assert.Equal(MenuField("popUpLevelUpMenu"), Menus.CurrentPopUpMenu);
			var reward = Rewards.GetLevelUpReward(2);
			Assert.Equal(reward.cashReward.ToString(), TextAt("Canvas/popUpLevelUpMenu/Panel/MainPanel/CashText"));
			Run("tap Canvas/popUpLevelUpMenu/Panel/MainPanel/CollectButton");
			Assert.Equal(reward.cashReward, GamePlayerStats.CashCurrency);
			Assert.Equal(reward.rubyReward, GamePlayerStats.RubyCurrency);

			// The starter pack adds 7500 cash and 10 diamonds on top of the level-up reward, and
			// afterwards stars total 6. Collecting it closes the last pop-up.
			Menus.ShowPopUpMenu(PopUpMenu.STARTER_PACK);
			Frames(2);
			Run("tap Canvas/popUpStarterPack/CollectButton");
			Assert.Equal(reward.cashReward + 7500, GamePlayerStats.CashCurrency);
			Assert.Equal(reward.rubyReward + 10, GamePlayerStats.RubyCurrency);
			Assert.Equal(6, GamePlayerStats.StarsCurrency);
			Assert.Null(Menus.CurrentPopUpMenu);
		}

		[Fact]
		public void OptionsSetVolumesQualitySkipTutorialAndClearPrefs()
		{
			OpenMissionMenu();
			Run("tap Canvas/MissionMenu/OptionsButton");
			Frames(2);
			// Volumes, notifications and the skip-tutorial stage (100) already hold before OK is
			// tapped. The quality index 3 chosen by the Ultra button is checked after OK.
			Run("slider Canvas/optionsMenu/MusicSlider 0.25");
			Run("slider Canvas/optionsMenu/EffectsSlider 0.5");
			Run("toggle Canvas/optionsMenu/NotificationsToggle off");
			Run("tap Canvas/optionsMenu/QualityUltraButton");
			Run("toggle Canvas/optionsMenu/SkipTutorialToggle on");
			Assert.Equal(0.25f, GamePlayerStats.MusicVolume);
			Assert.Equal(0.5f, GamePlayerStats.SfxVolume);
			Assert.False(GamePlayerStats.ShowNotifications);
			Assert.Equal(100, GamePlayerStats.TutorialStage);
			Run("tap Canvas/optionsMenu/OkButton");
			Assert.Equal(3, UnityEngine.QualitySettings.GetQualityLevel());
			Assert.Equal(Menus.LevelSelect, Menus.CurrentMenu);

			Run("tap Canvas/MissionMenu/OptionsButton");
			Frames(2);
			// Clearing prefs removes the saved quality key and requests a quit about a second
			// later. resetPlayerPrefs is put back to false by hand afterwards.
			Run("tap Canvas/optionsMenu/ClearPrefsButton");
			Assert.False(PlayerPrefs.HasKey(tactical.menu.QualitySettings.QualitySettingsName));
			Wait(1f);
			Assert.True(EngineHost.QuitRequested);
			MenuManager.resetPlayerPrefs = false;
		}

		[Fact]
		public void MenuTutorialLeadsThroughTheButtonsAndDifficultyNarrationTalks()
		{
			// At stage 0 the narrator shows; tapping Play moves the stage to 10, and tapping the
			// first level's button moves it to 20.
			Stat("tutorialStage", 0);
			Load(Scenes.MainMenu);
			Assert.True(Active("Canvas/TutorialNarrator"));
			Run("tap Canvas/StartMenu/PlayButton");
			Assert.Equal(10, GamePlayerStats.TutorialStage);
			Frames(2);
			Run("tap " + Map + "001SniperDesertDay");
			Assert.Equal(20, GamePlayerStats.TutorialStage);

			// While the difficulty narration runs, the start button is not interactable. Its two
			// lines are checked by their localization keys after 4.8 s and after 5 s more. Six
			// seconds later the pop-up has closed and the button works again.
			Run("tap " + Briefing + "DifficultyInfoButton");
			Frames(2);
			Assert.True(Menus.IsNarratorActive());
			Assert.False(Program.Find<Button>(Briefing + "StartButton").interactable);
			Wait(4.8f);
			Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("diffyTut01"), TextAt("Canvas/popUpLevelUpNarrator/Panel/NarratorText"));
			Wait(5f);
			Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("diffyTut02"), TextAt("Canvas/popUpLevelUpNarrator/Panel/NarratorText"));
			Wait(6f);
			Assert.Null(Menus.CurrentPopUpMenu);
			Assert.True(Program.Find<Button>(Briefing + "StartButton").interactable);
		}

		[Fact]
		public void DifficultyHintRatesTheLevelAgainstTheRifle()
		{
			// unlockAllLevels opens 007 without clearing the levels before it. The hint text ends
			// with the rating word and its closing colour tag.
			Stat("unlockAllLevels", true);
			OpenMissionMenu();
			Run("tap " + Map + "001SniperDesertDay");
			Assert.EndsWith("EASY</Color>", TextAt(Briefing + "DifficultyText"));
			Assert.True(Active(Briefing + "StartButton"));
			Run("tap " + Map + "007PredatorMountain");
			Assert.Contains("UPGRADE", TextAt(Briefing + "DifficultyText"));
			Assert.False(Active(Briefing + "StartButton"));
			Run("tap " + Briefing + "WeaponStoreButton");
			Assert.Equal("IAP Sniper WPN", Menus.CurrentMenu.name);

			// the star of a cleared level buys the base damage (+10%): 003 (health 11) is then easy, 007 (12) hard but can be started
			Run("tap Canvas/TopMenu/BackButton");
			Frames(2);
			BuyTech("BaseDamage");
			Run("tap " + Map + "003SniperMinigunCanyon");
			Assert.EndsWith("EASY</Color>", TextAt(Briefing + "DifficultyText"));
			Run("tap " + Map + "007PredatorMountain");
			Assert.EndsWith("HARD</Color>", TextAt(Briefing + "DifficultyText"));
			Assert.True(Active(Briefing + "StartButton"));
		}
	}
}
