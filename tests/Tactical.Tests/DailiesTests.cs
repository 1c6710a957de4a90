/*
 * Checks each reward flow by tapping through the menu or chest scene and comparing
 * GamePlayerStats, PlayerPrefs and on-screen texts with values taken before the taps. These flows
 * write many static player stats. The constructor therefore snapshots every non-const static field
 * of GamePlayerStats by reflection, and Dispose writes that snapshot back. The constructor also
 * wipes PlayerPrefs and sets the tutorial, chapter, tech and menu navigation state each test
 * starts from.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.menu.chestOpening;
using tactical.storeandaccount;
using Tactical.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// Daily reward, daily missions, achievements, tech tree (MainMenu) and chest opening (ChestOpening scene).
	public class DailiesTests : GameTest
	{
		readonly (FieldInfo field, object value)[] stats;

		public DailiesTests()
		{
			var fields = typeof(GamePlayerStats).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral);
			// List values are copied into new lists, so later changes to the live list leave the
			// snapshot intact. Other values are kept as read.
			stats = fields.Select(f => (f, f.GetValue(null) is IList l ? (object)l.Cast<object>().ToList() : f.GetValue(null))).ToArray();
			// Resets the private static created flag on AccountTimer through reflection before
			// each test.
			typeof(AccountTimer).GetField("created", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			// Clears saved prefs such as the daily streak and the collected-day flag, so each test
			// starts from an empty save.
			PlayerPrefs.DeleteAll();
			GamePlayerStats.TechCashMultiplier = GamePlayerStats.TechGoldMultiplierLevel = GamePlayerStats.TechDiamondMultiplierLevel = 0;
			GamePlayerStats.ClearedChapters = 1;
			GamePlayerStats.pinchData = "";
			// Starting past the tutorial with all menu jump flags off lets the Play tap open the
			// normal menus.
			GamePlayerStats.TutorialStage = MenuTutorial.TutorialFinishedStage;
			MenuManager.goDirectlyToMissionPanel = MenuManager.goDirectlyToWarEffortPanel = MenuManager.cameFromMissionPanel = MenuManager.cameFromWarEffortPanel = false;
		}

		public override void Dispose()
		{
			// Lists are refilled in place so holders of the same list object see the restored
			// contents. Readonly fields that hold no list are skipped, and all other fields are
			// reassigned.
			foreach (var (field, value) in stats)
				if (field.GetValue(null) is IList list)
				{
					list.Clear();
					foreach (var item in (IList)value)
						list.Add(item);
				}
				else if (!field.IsInitOnly)
					field.SetValue(null, value);
			base.Dispose();
		}

		static string Text(string path) => Program.Find<Text>(path).text;
		/// <summary>
		/// Null while no popup is open, which is why some checks use Popup?.name.
		/// </summary>
		static Menu Popup => UnityEngine.Object.FindObjectOfType<MenuManager>().CurrentPopUpMenu;

		[Fact]
		public void DailyRewardIsCollectedOnceADay()
		{
			int cash = GamePlayerStats.CashCurrency;
			Load(Scenes.MainMenu);
			Wait(0.5f);
			// On a fresh save, the first Play tap opens the daily reward popup on day 1, which
			// shows 500.
			Run("tap Canvas/StartMenu/PlayButton");
			Wait(0.5f);
			Assert.Equal("popUpDailySwagMenu", Popup.name);
			Assert.Equal("500", Text("Canvas/popUpDailySwagMenu/Board/Day1/Description"));
			Run("tap Canvas/popUpDailySwagMenu/CollectButton");
			Wait(2f);
			Assert.Equal(cash + 500, GamePlayerStats.CashCurrency);
			Assert.Equal(1, PlayerPrefs.GetInt("daily1"));
			// Collecting pays 500 and saves daily1 as 1. The second load below must then show no
			// popup and pay nothing more.
			Assert.NotEqual("popUpDailySwagMenu", Popup?.name);

			Load(Scenes.MainMenu);
			Wait(0.5f);
			Run("tap Canvas/StartMenu/PlayButton");
			Wait(0.5f);
			Assert.Null(Popup);
			Assert.Equal(cash + 500, GamePlayerStats.CashCurrency);
		}

		[Fact]
		public void SeventhDayRewardCountsTheAchievementAndShowsTheToast()
		{
			// A streak of 6, with yesterday's date stored as DateTime.ToBinary text, makes today's
			// collection the seventh day.
			PlayerPrefs.SetInt("streakOfDays", 6);
			PlayerPrefs.SetString("oldDateSinceGainedDay", DateTime.Now.AddDays(-1).ToBinary().ToString());
			int rubies = GamePlayerStats.RubyCurrency, count = GamePlayerStats.AchivementValueList[(int)eAchivementType.DailyRewards];
			Load(Scenes.MainMenu);
			Wait(0.5f);
			Run("tap Canvas/StartMenu/PlayButton");
			Wait(0.5f);
			Assert.Equal("50", Text("Canvas/popUpDailySwagMenu/Board/Day7/Description"));
			Run("tap Canvas/popUpDailySwagMenu/CollectButton");
			// Only two frames pass before the currency and achievement checks, so both must be
			// applied on collection. The toast is visible at 0.5 s and faded to alpha 0 five
			// seconds later.
			Frames(2);
			Assert.Equal(rubies + 50, GamePlayerStats.RubyCurrency);
			Assert.Equal(count + 1, GamePlayerStats.AchivementValueList[(int)eAchivementType.DailyRewards]);
			Assert.Contains(105, GamePlayerStats.AchivementDone);
			Wait(0.5f);
			Assert.True(Program.Find<Image>("Canvas/AchievementToast").color.a > 0f);
			Wait(5f);
			Assert.Equal(0f, Program.Find<Image>("Canvas/AchievementToast").color.a);
		}

		[Fact]
		public void DailyMissionProgressFromPlayIsCollectedInThePopUp()
		{
			// The panel shows 0/2 for mission 3, so two TakeOutJeep increments complete it. The
			// reward popup only appears on the next menu load.
			GamePlayerStats.CurrentDailyMissionID = 3;
			GamePlayerStats.DailyValueList[(int)DailyMission.DailyMissionTypes.TakeOutJeep] = 0;
			int stars = GamePlayerStats.StarsCurrency;
			Load(Scenes.MainMenu);
			Assert.EndsWith("0/2", Text("Canvas/MissionMenu/DailyMissionPanel/DailyMissionText"));
			Assert.Null(Popup);
			DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.TakeOutJeep);
			DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.TakeOutJeep);

			Load(Scenes.MainMenu);
			Wait(0.5f);
			Assert.Equal("popUpMissionRewardMenu", Popup.name);
			Assert.Equal("2", Text("Canvas/popUpMissionRewardMenu/TechPoints/Value"));
			Run("tap Canvas/popUpMissionRewardMenu/CollectButton");
			// Checked straight after the tap: collecting pays 2 stars, sets the mission id to -1
			// and hides the mission panel.
			Assert.Equal(stars + 2, GamePlayerStats.StarsCurrency);
			Assert.Equal(-1, GamePlayerStats.CurrentDailyMissionID);
			Assert.False(DailyMissionManager.instance.MissionPanel.activeSelf);
		}

		static void OpenTechTree()
		{
			// daily1 is the flag that collecting the daily reward leaves behind, so the Play tap
			// is not met by that popup.
			PlayerPrefs.SetInt("daily1", 1);
			Load(Scenes.MainMenu);
			Run("tap Canvas/StartMenu/PlayButton");
			Run("tap Canvas/MissionMenu/TechTreeButton");
		}

		const string Tier1 = "Canvas/techTreeMenu/Scroll View/Content/Tier1/";

		[Fact]
		public void TechUpgradeSpendsStarsAndUnlocksTheNextTier()
		{
			// Adding the difference leaves exactly 6 stars; for example, a balance of 10 gives
			// AddStars(-4).
			GamePlayerStats.AddStars(6 - GamePlayerStats.StarsCurrency);
			GamePlayerStats.TotalStarsSpent = 0;
			OpenTechTree();
			Wait(0.5f);
			Assert.Equal("LOCKED", Text("Canvas/techTreeMenu/Scroll View/Content/Tier2/ReloadTime/Level"));
			// Two upgrades each on Gifted and Cash, four in all, must use up all 6 stars and raise
			// both multipliers to 2.
			foreach (var tech in new[] { "Gifted", "Cash" })
			{
				Run("tap " + Tier1 + tech);
				Run("tap Canvas/techTreeMenu/UpgradeButton");
				Run("tap Canvas/techTreeMenu/UpgradeButton");
			}
			Assert.Equal(2, GamePlayerStats.TechXpMultiplier);
			Assert.Equal(2, GamePlayerStats.TechCashMultiplier);
			Assert.Equal(0, GamePlayerStats.StarsCurrency);
			Assert.Equal(6, GamePlayerStats.TotalStarsSpent);
			Assert.Equal("2/5", Text(Tier1 + "Cash/Level"));
			Assert.Equal(2, UnityEngine.Object.FindObjectOfType<TechTree>().CurrentUnlockedTier);
			// Tier 2 unlocks 2 s later. Transform.Find also reaches inactive children, so the
			// switched-off lock panel can still be checked.
			Wait(2f);
			Assert.Equal("0/5", Text("Canvas/techTreeMenu/Scroll View/Content/Tier2/ReloadTime/Level"));
			Assert.False(Program.Find<RectTransform>("Canvas/techTreeMenu/Scroll View/Content/Tier2").Find("LockPanel").gameObject.activeSelf);
			Assert.Contains(106, GamePlayerStats.AchivementDone);
		}

		[Fact]
		public void UpgradeWithoutEnoughStarsOffersThePacks()
		{
			// Sets the balance to 0 so that the first upgrade cannot be paid.
			GamePlayerStats.AddStars(-GamePlayerStats.StarsCurrency);
			OpenTechTree();
			Wait(0.5f);
			Run("tap " + Tier1 + "Gifted");
			Run("tap Canvas/techTreeMenu/UpgradeButton");
			Assert.Equal(0, GamePlayerStats.TechXpMultiplier);
			Assert.Equal("0/5", Text(Tier1 + "Gifted/Level"));
			Assert.Equal("NOT ENOUGH STARS", Text("Canvas/techTreeMenu/TechInfoText"));
			Assert.Equal("popUpBuyPackMenu", Popup.name);
		}

		static void TouchChest(int number)
		{
			// The chest's world position goes through the main camera to the screen point that the
			// touch command takes.
			var p = Camera.main.WorldToScreenPoint(GameObject.Find("Chest" + number).transform.position);
			// Invariant formatting keeps the decimal separator a dot whatever the machine's
			// culture.
			Run(FormattableString.Invariant($"touch {p.x} {p.y}"));
		}

		/// <summary>
		/// Sums every currency and consumable, so a chest prize of any kind raises it by the value
		/// shown on the chest.
		/// </summary>
		static int Loot => GamePlayerStats.CashCurrency + GamePlayerStats.GoldCurrency + GamePlayerStats.RubyCurrency + GamePlayerStats.StarsCurrency +
			GamePlayerStats.AirStrikeCount + GamePlayerStats.WolfPackCount + GamePlayerStats.PenetratingBulletCount + GamePlayerStats.DamageBoostCount;

		[Fact]
		public void ChestPickOpensTheChestAndAwardsItsTreasure()
		{
			SniperGamePlayer.KeysCollected = 1;
			int loot = Loot, opened = GamePlayerStats.AchivementValueList[(int)eAchivementType.ChestOpend];
			Load(Scenes.ChestOpening);
			Assert.Equal("X 1", Text("Canvas/Keys"));
			TouchChest(1);
			// Two more touches at a fixed screen point follow the pick. After 2 s the key must be
			// spent and the chest open.
			Run("touch 960 540");
			Run("touch 960 540");
			Wait(2f);
			Assert.Equal("X 0", Text("Canvas/Keys"));
			var chest = GameObject.Find("Chest1").GetComponent<ChestController>();
			Assert.True(chest.IsOpened);
			Assert.Equal(loot + int.Parse(Text("Chests/Chest1/Panel/Value")), Loot);
			Assert.Equal(opened + 1, GamePlayerStats.AchivementValueList[(int)eAchivementType.ChestOpend]);

			Run("tap Canvas/ContinueButton");
			Frames(2);
			Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void ChestPickWithoutAKeyOpensNothingAndKeysCostDiamonds()
		{
			SniperGamePlayer.KeysCollected = 0;
			// 5 rubies do not buy keys. After adding 10, the purchase gives 3 keys and leaves 5,
			// so 3 keys cost 10.
			GamePlayerStats.AddRubies(5 - GamePlayerStats.RubyCurrency);
			Load(Scenes.ChestOpening);
			var chest = GameObject.Find("Chest1");
			var start = chest.transform.position;
			TouchChest(1);
			Wait(1f);
			// Without a key, the touched chest neither moves nor gets its Open flag.
			Assert.Equal(start, chest.transform.position);
			Assert.False(chest.GetComponent<Animator>().GetBool("Open"));
			Assert.Equal("X 0", Text("Canvas/Keys"));

			Run("tap Canvas/GetMoreKeys/BuyKeysButton");
			Assert.Equal("X 0", Text("Canvas/Keys"));
			Assert.True(Program.Find<Image>("Canvas/popUpBuyDiamondsMenu").gameObject.activeInHierarchy);
			Run("tap Canvas/popUpBuyDiamondsMenu/CloseButton");
			GamePlayerStats.AddRubies(10);
			Run("tap Canvas/GetMoreKeys/BuyKeysButton");
			Assert.Equal("X 3", Text("Canvas/Keys"));
			Assert.Equal(5, GamePlayerStats.RubyCurrency);
		}
	}
}
