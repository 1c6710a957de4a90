/*
 * Drives the MainMenu scene's stores, purchases, pinch-point offers and rewarded ads through taps,
 * then checks the profile stats, toasts and save file they leave behind. The field initializers
 * snapshot the player stats before the constructor overwrites them with a fixed starting profile:
 * 300 cash and nothing else. The constructor then resets the static store, offer and menu state,
 * loads the menu and taps Play. Dispose writes the snapshot back. Purchases fail unless a test
 * sets UnityPurchasing.TestPurchasesSucceed, and ads grant rewards according to
 * Advertisement.TestResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.menu;
using tactical.menu.pinch;
using tactical.menu.store;
using tactical.objects.weapons;
using tactical.persistentstorage;
using tactical.storeandaccount;
using Tactical.Player;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tactical.Tests
{
	// The stores, in-app purchases, pinch-point offers, rewarded ads and the SDK start-up in the MainMenu scene.
	public class StoreTests : GameTest
	{
		/// <summary>
		/// Scene paths of the diamonds store, the soft-boost store and the store hub whose buttons
		/// open each store.
		/// </summary>
		const string Gold = "Canvas/IAP Gold Store/", Soft = "Canvas/IAP Soft Boost Store/", Hub = "Canvas/IAP Resources/";
		/// <summary>
		/// Starting profile written by the constructor; Convert.ChangeType in Stat lets the plain
		/// ints and bools here fit whatever type each GamePlayerStats field has.
		/// </summary>
		static readonly (string field, object value)[] Stats = { ("cashCurrency", 300), ("rubyCurrency", 0), ("starCurrency", 0), ("energyCurrency", 0),
			("weaponSelectedID", 0), ("sbAirStrikeCount", 0), ("sbWolfPackCount", 0), ("seenWeaponStore", false), ("tutorialStage", MenuTutorial.TutorialFinishedStage), ("skipTutorial", false),
			("pinchData", "{}"), ("techCashMultiplier", 0), ("techDiamondMultiplierLevel", 0) };
		/// <summary>
		/// Field initializers run before the constructor body, so this captures each stat's value
		/// from before the test and Dispose can restore it.
		/// </summary>
		readonly object[] saved = Stats.Select(s => Stat(s.field)).ToArray();
		readonly List<int> weaponLevels = GamePlayerStats.weaponLevels.ToList();
		readonly object hasShowedDaily = Static(typeof(MenuManager), "hasShowedDaily").GetValue(null);
		readonly int keys = SniperGamePlayer.KeysCollected;

		public StoreTests()
		{
			foreach (var (field, value) in Stats)
				Stat(field, value);
			// Clearing the store's static controller, products and pending request makes each test
			// start the store up from nothing instead of reusing the previous test's instance.
			foreach (var f in new[] { "storeController", "storeExtensionProvider", "productCollection", "currentBuyProductRequest" })
				Static(typeof(StoreInterface), f).SetValue(null, null);
			// A last offer time of MinValue and an emptied per-session show count keep earlier
			// tests' offers from holding back or capping this test's offers.
			Static(typeof(PinchSystem), "lastPinchTime").SetValue(null, DateTime.MinValue);
			((Dictionary<string, int>)Static(typeof(PinchSystem), "sessionShows").GetValue(null)).Clear();
			Static(typeof(AccountTimer), "created").SetValue(null, false);
			// Set to true for the test's run; the value captured in the hasShowedDaily field is
			// put back in Dispose.
			Static(typeof(MenuManager), "hasShowedDaily").SetValue(null, true);
			MenuManager.IsVoxelBusterPopupActive = MenuManager.TurnVoxelBusterPopupBoolFalse = false;
			MenuManager.goDirectlyToMissionPanel = MenuManager.goDirectlyToWarEffortPanel = false;
			Static(typeof(LocalDataHandler), "dataIsCorrupted").SetValue(null, false);
			StorageManager.DbgClearCloudData = StorageManager.DbgClearLocalData = false;
			// Created before the scene loads so a StorageManager exists when the menu comes up.
			new GameObject("StorageManager").AddComponent<StorageManager>();
			Load(Scenes.MainMenu);
			Run("tap Canvas/StartMenu/PlayButton");
		}

		public override void Dispose()
		{
			// Restores the stats by index, which works because saved was built from Stats in the
			// same order.
			for (int i = 0; i < Stats.Length; i++)
				Stat(Stats[i].field, saved[i]);
			// Copies the saved levels back into the same list object rather than replacing it.
			GamePlayerStats.weaponLevels.Clear();
			GamePlayerStats.weaponLevels.AddRange(weaponLevels);
			Static(typeof(MenuManager), "hasShowedDaily").SetValue(null, hasShowedDaily);
			SniperGamePlayer.KeysCollected = keys;
			base.Dispose();
		}

		static FieldInfo StatField(string name) => typeof(GamePlayerStats).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		static object Stat(string name) => StatField(name).GetValue(null);
		/// <summary>
		/// The value is converted to the field's own type first, so a boxed int can be stored in a
		/// field of another numeric type.
		/// </summary>
		static void Stat(string name, object value) => StatField(name).SetValue(null, Convert.ChangeType(value, StatField(name).FieldType));
		static FieldInfo Static(Type type, string name) => type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		static string TextAt(string path) => Program.Find<Text>(path).text;
		/// <summary>
		/// Only objects active in the hierarchy are counted, so a hidden panel or a closed toast
		/// does not match.
		/// </summary>
		static IEnumerable<GameObject> Live(string name) => EngineHost.SceneObjects.Where(o => o.activeInHierarchy && o.name == name);
		/// <summary>
		/// Takes the last active toast, so the newest message wins when several are on screen; it
		/// returns null when no toast is active.
		/// </summary>
		static string Toast() => Live("InfoToast").Select(o => o.transform.Find("Message").GetComponent<Text>().text).LastOrDefault();
		// whether ACTION writes the save file
		bool Saves(Action action)
		{
			// The save file is named after the local user's id inside the test data folder.
			string file = Path.Combine(DataFolder, Social.localUser.id + ".dat");
			// File.Delete does not throw when the file is missing, so a true result means the
			// action itself wrote a new save.
			File.Delete(file);
			action();
			return File.Exists(file);
		}
		// taps the buy button of the listed item whose name text is PRODUCT (items of a store share their prefab's name)
		static void Buy(string product) => Live("BuyButton").First(b => b.transform.parent.Find("Name")?.GetComponent<Text>().text == product)
			.GetComponent<Button>().OnPointerClick(null);
		void Open(string store)
		{
			// Goes through the top menu and then the hub button, the same path a player takes; the
			// frame afterwards lets the opened store finish building its list.
			Run("tap Canvas/TopMenu/StoresButton");
			Run("tap " + Hub + store);
			Frames(1);
		}
		const string Offer = "Canvas/PinchPointMenu/Products/PinchPointStoreItem(Clone)/", Dialog = "Canvas/YesNoDialog/";
		// three visits to the diamonds store: the EnterStore rule's offer opens
		void VisitTheStoreThreeTimes()
		{
			// NoOfferBeforeItsRuleIsMet shows two visits leave the EnterStore counter at 2 with no
			// offer, so the third visit is the one that fires it.
			for (int visit = 0; visit < 3; visit++)
			{
				Open("DiamondsButton");
				Run("tap Canvas/TopMenu/BackButton");
			}
			// Two frames for the offer popup to appear after the last Back tap.
			Frames(2);
		}

		[Fact]
		public void StoreInterfaceListsTheConfiguredProductsAndRestores()
		{
			var store = UnityEngine.Object.FindObjectOfType<StoreInterface>();
			var request = new StoreInterface.GetProductsRequest();
			store.GetProducts(request);
			Assert.Equal(StoreInterface.RequestState.GET_PRODUCTS_SUCCESS, request.State);
			// The store is expected to report exactly the configured ids, in the configured order.
			Assert.Equal(StoreProductInfo.Instance.AllProductIdsList, request.Products.all.Select(p => p.definition.id));
			Assert.Equal(ProductType.NonConsumable, store.GetProductForId("starter_pack").definition.type);
			// The restore button stays hidden here, yet a restore request made through code still
			// succeeds.
			Assert.False(Program.Find<Transform>(Hub + "DiamondsButton").parent.Find("RestorePurchasesButton").gameObject.activeSelf);
			var restore = new StoreInterface.RestoreProductsRequest();
			store.RestoreProducts(restore);
			Assert.Equal(StoreInterface.RequestState.RESTORE_PRODUCTS_SUCCESS, restore.State);
		}

		[Fact]
		public void DiamondsAndCashPurchasesAddToTheProfileAndSave()
		{
			UnityPurchasing.TestPurchasesSucceed = true;
			Open("DiamondsButton");
			// The diamonds store lists three items in this order.
			Assert.Equal(new[] { "pile_of_diamonds", "bag_of_diamonds", "chest_of_diamonds" }, Live("GoldStoreItem(Clone)").Select(o => o.transform.Find("Name").GetComponent<Text>().text));
			Assert.True(Saves(() => Buy("bag_of_diamonds")));
			Frames(2);
			// Starting from 0 rubies, the bag adds 150.
			Assert.Equal(150, GamePlayerStats.RubyCurrency);
			Assert.Equal("PURCHASE SUCCESSFUL", Toast());
			Assert.False(MenuManager.IsVoxelBusterPopupActive);

			Open("CashButton");
			Assert.Equal("10000", TextAt("Canvas/IAP Cash Store/Products/cash_small/Amount"));
			Assert.True(Saves(() => Run("tap Canvas/IAP Cash Store/Products/cash_small/BuyButton")));
			// 300 starting cash plus the 10000 shown on cash_small gives 10300.
			Assert.Equal(10300, GamePlayerStats.CashCurrency);
		}

		[Fact]
		public void UnpaidPurchaseChangesNothingAndSaysSo()
		{
			// No purchase success flag is set, so the offer's buy fails and opens the retry
			// dialog; Button2 declines it.
			VisitTheStoreThreeTimes();
			Run("tap " + Offer + "BuyButton");
			Assert.Equal("THE PURCHASE FAILED. TRY AGAIN?", TextAt(Dialog + "Message"));
			Run("tap " + Dialog + "Button2");
			Run("tap Canvas/PinchPointMenu/CloseButton");
			Assert.Null(MenuManager.Instance.CurrentPopUpMenu);

			Open("DiamondsButton");
			Assert.False(Saves(() => Buy("pile_of_diamonds")));
			Frames(2);
			// Both currencies keep their starting values, 300 cash and 0 rubies, and no save is
			// written.
			Assert.Equal((300, 0), (GamePlayerStats.CashCurrency, GamePlayerStats.RubyCurrency));
			Assert.Equal("THE PURCHASE FAILED", Toast());
			Assert.False(MenuManager.IsVoxelBusterPopupActive);

			Open("CashButton");
			Run("tap Canvas/IAP Cash Store/Products/cash_small/BuyButton");
			Frames(2);
			Assert.Equal((300, "THE PURCHASE FAILED"), (GamePlayerStats.CashCurrency, Toast()));
		}

		[Fact]
		public void PackGivesItsContentsOnceAndIsThenOwned()
		{
			UnityPurchasing.TestPurchasesSucceed = true;
			Open("PacksButton");
			// The pack store lists one item, starter_pack, which the store treats as
			// non-consumable.
			Assert.Equal("starter_pack", TextAt("Canvas/IAP Pack Store/Products/PackStoreItem(Clone)/Name"));
			Run("tap Canvas/IAP Pack Store/Products/PackStoreItem(Clone)/BuyButton");
			Frames(2);
			// Cash 7800 means the pack added 7500 to the starting 300; rubies, stars and both
			// boost counts start at 0, so 10, 6, 3 and 3 are the pack's full contents.
			Assert.Equal((7800, 10, 6, 3, 3), (GamePlayerStats.CashCurrency, GamePlayerStats.RubyCurrency, GamePlayerStats.StarsCurrency, GamePlayerStats.AirStrikeCount, GamePlayerStats.WolfPackCount));
			// A second buy of the owned pack is refused with a toast and the cash stays at 7800.
			Run("tap Canvas/IAP Pack Store/Products/PackStoreItem(Clone)/BuyButton");
			Frames(2);
			Assert.Equal("YOU ALREADY OWN THIS ITEM", Toast());
			Assert.Equal(7800, GamePlayerStats.CashCurrency);
		}

		[Fact]
		public void SoftBoostsAreFreeInTheTutorialAndBoughtInTheMenu()
		{
			// Stage 0 puts the tutorial back in progress, where the soft-boost item shows a free
			// button that grants 5 air strikes.
			Stat("tutorialStage", 0);
			Open("SoftBoostsButton");
			Run("tap " + Soft + "Products/sb_airstrike/FreeButton");
			Assert.Equal(5, GamePlayerStats.AirStrikeCount);
			Assert.Equal("5", TextAt(Soft + "Products/sb_airstrike/Amount"));

			// With the tutorial finished the same item is bought instead; 5 from the tutorial plus
			// 5 bought gives 10, and the Amount label follows the count.
			Stat("tutorialStage", MenuTutorial.TutorialFinishedStage);
			UnityPurchasing.TestPurchasesSucceed = true;
			Run("tap Canvas/TopMenu/BackButton");
			Open("SoftBoostsButton");
			Run("tap " + Soft + "Products/sb_airstrike/BuyButton");
			Frames(2);
			Assert.Equal(10, GamePlayerStats.AirStrikeCount);
			Assert.Equal("10", TextAt(Soft + "Products/sb_airstrike/Amount"));
		}

		[Fact]
		public void WeaponStoreShowsTheSelectedRifleLockedUntilAPackUnlocksIt()
		{
			// Rifle id 1 has level 0 in weaponLevels here, so it is shown locked: no equip button,
			// a disabled rifle and the light dimmed to 0.375.
			Stat("weaponSelectedID", 1);
			Open("WeaponsButton");
			const string stats = "Canvas/IAP Sniper WPN/Stats/";
			Assert.Equal(("Kielbasa", "14", "0"), (TextAt(stats + "WeaponName"), TextAt(stats + "Damage"), TextAt(stats + "Level")));
			Assert.False(Program.Find<Transform>(stats + "Level").parent.Find("EquipButton").gameObject.activeSelf);
			Assert.False(Program.Find<SniperRifle>("WeaponDisplay/WeaponParent/SniperRifle(Clone)").enabled);
			var light = Program.Find<Light>("WeaponDisplay/NormalLight");
			Assert.Equal(0.375f, light.intensity, 3);

			UnityPurchasing.TestPurchasesSucceed = true;
			Open("PacksButton");
			Buy("kielbasa_pack");
			Frames(2);
			// Buying kielbasa_pack raises rifle 1 to level 1, which unlocks it.
			Assert.Equal(1, GamePlayerStats.weaponLevels[1]);
			Open("WeaponsButton");
			Assert.Single(Live("WeaponParent(Clone)")); // the unlock effect
			Assert.Equal("1", TextAt(stats + "Level"));
			Assert.True(Program.Find<Transform>(stats + "EquipButton").gameObject.activeSelf);
			Wait(0.6f); // the unlocked rifle lights up
			// Once unlocked, the light reaches 1.5, four times its locked value of 0.375, within
			// 0.6 s.
			Assert.Equal(1.5f, light.intensity, 3);
			// a double tap on the rifle zooms in, a drag turns it
			var rifle = Program.Find<Transform>("WeaponDisplay/WeaponParent");
			// Two touches at the centre of a 1920 by 1080 screen make the double tap.
			Run("touch 960 540");
			Run("touch 960 540");
			Wait(1f);
			Assert.Equal(1.2f, rifle.localScale.x, 3);
			// Three frames of a 100-pixel rightward drag leave the rifle at a yaw of 330, a 30
			// degree turn in the negative direction.
			EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(960, 540), phase = TouchPhase.Moved, deltaPosition = new Vector2(100, 0) });
			Frames(3);
			EngineHost.SetTouches();
			Assert.Equal(330f, rifle.rotation.eulerAngles.y, 1);
			// Leaving inspect mode puts the scale back to 1 and the yaw back to 0 within a second.
			Run("tap Canvas/IAP Sniper WPN/InspectBackButton");
			Wait(1f);
			Assert.Equal((1f, 0f), (rifle.localScale.x, rifle.rotation.eulerAngles.y));

			Assert.Empty(Live("WeaponParent(Clone)"));

			// the arrows move between the rifles; an owned one is equipped and saved
			Run("tap Canvas/IAP Sniper WPN/NextWeaponButton");
			Wait(1f);
			Assert.Equal(("Protoge", "0", "0"), (TextAt(stats + "WeaponName"), TextAt(stats + "DamageLevel"), TextAt(stats + "Level")));
			Assert.False(Program.Find<Transform>(stats + "Level").parent.Find("EquipButton").gameObject.activeSelf);
			Run("tap Canvas/IAP Sniper WPN/PreviousWeaponButton");
			Wait(1f);
			Run("tap Canvas/IAP Sniper WPN/PreviousWeaponButton");
			Wait(1f);
			Assert.Equal(("Hunter", "EQUIP"), (TextAt(stats + "WeaponName"), TextAt(stats + "EquipButton/Text")));
			// Equipping writes the save, makes id 0 the selected rifle and relabels the button
			// EQUIPPED.
			Assert.True(Saves(() => Run("tap " + stats + "EquipButton")));
			Assert.Equal((0, "EQUIPPED"), (GamePlayerStats.WeaponSelectedID, TextAt(stats + "EquipButton/Text")));
		}

		[Fact]
		public void ThirdStoreVisitFiresTheOfferWhichIsBoughtAndSaved()
		{
			VisitTheStoreThreeTimes();
			// The third visit's offer is the cash offer worth 25000.
			Assert.Equal("Regular customer: cash offer", TextAt(Offer + "Name"));
			Assert.Equal("25000", TextAt(Offer + "Amount"));

			// The first buy runs without the success flag, fails and opens the retry dialog.
			// Setting the flag before tapping Button1 makes the retry succeed, giving 300 + 25000
			// = 25300.
			Run("tap " + Offer + "BuyButton");
			UnityPurchasing.TestPurchasesSucceed = true;
			Run("tap " + Dialog + "Button1");
			Frames(2);
			Assert.Equal(25300, GamePlayerStats.CashCurrency);
			Assert.Null(MenuManager.Instance.CurrentPopUpMenu);
			var pinch = PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.EnterStore);
			// Shown once, bought once, and the visit counter reset to 0 after firing; the same two
			// counts appear in the saved pinchData JSON.
			Assert.Equal((1, 1, 0), (pinch.ShowedTimes, pinch.BoughtTimes, pinch.NumCurrent));
			Assert.Contains("\"PinchEnterStoreST\":1", GamePlayerStats.pinchData);
			Assert.Contains("\"PinchEnterStoreNC\":0", GamePlayerStats.pinchData);
		}

		[Fact]
		public void NoOfferBeforeItsRuleIsMet()
		{
			Open("PacksButton");
			Run("tap Canvas/TopMenu/BackButton");
			Open("DiamondsButton");
			Run("tap Canvas/TopMenu/BackButton");
			Frames(2);
			Assert.Empty(Live("PinchPointStoreItem(Clone)"));
			Assert.Null(MenuManager.Instance.CurrentPopUpMenu);
			// Two store entries only advance the EnterStore counter. Leaving the packs store once
			// is counted by the BlackMarket shop-exit rule.
			Assert.Equal(2, PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.EnterStore).NumCurrent);
			Assert.Equal(1, PinchSystem.Instance.GetPinch<PinchTypeShopExit>(PinchTypeShopExit.Kind.BlackMarket).ShopExits);
		}

		[Fact]
		public void FinishedAdsGrantTheFreeDiamondSupplyDropAndEnergy()
		{
			// Every ad in this test reports Finished, so each reward button grants at once.
			Advertisement.TestResult = ShowResult.Finished;
			Open("DiamondsButton");
			Run("tap " + Gold + "FreeDiamondButton");
			Assert.Equal(1, GamePlayerStats.RubyCurrency);

			Open("SoftBoostsButton");
			Assert.True(Saves(() => Run("tap " + Soft + "FreeSupplyDrops/FreeAirStrike")));
			Assert.Equal(1, GamePlayerStats.AirStrikeCount);
			// The free air strike is flagged in PlayerPrefs and its button disabled, with a
			// countdown to the next drop.
			Assert.Equal(1, PlayerPrefs.GetInt("FreeSoftBoostAirStrike"));
			Assert.False(Program.Find<Button>(Soft + "FreeSupplyDrops/FreeAirStrike").interactable);
			Assert.StartsWith("Next Supply Drop\n", TextAt(Soft + "FreeSupplyDrops/FreeAirStrike/Countdown"));

			Run("tap Canvas/TopMenu/BackButton");
			Run("tap Canvas/TopMenu/EnergyButton");
			Frames(2);
			Run("tap Canvas/popUpBuyEnergyMenu/WatchAdButton");
			Assert.Equal(1, GamePlayerStats.EnergyCurrency);

			// From 0 keys, a finished ad in the chest scene shows X 3.
			Assert.Equal("X 3", ChestKeysAfterAd());
		}

		// the chest-opening scene's "watch an ad for keys", with no key collected
		static string ChestKeysAfterAd()
		{
			// Keys are zeroed so the label shows only what the ad grants; Dispose restores the old
			// count.
			SniperGamePlayer.KeysCollected = 0;
			Load("ChestOpening");
			Run("tap Canvas/GetMoreKeys/WatchAdButton");
			return TextAt("Canvas/Keys");
		}

		[Fact]
		public void FailedSkippedOrMissingAdGrantsNothing()
		{
			// Failed, Skipped and no result at all are each tried on both free buttons.
			var results = new ShowResult?[] { ShowResult.Failed, ShowResult.Skipped, null };
			Open("DiamondsButton");
			foreach (var result in results)
			{
				Advertisement.TestResult = result;
				Run("tap " + Gold + "FreeDiamondButton");
			}
			Open("SoftBoostsButton");
			foreach (var result in results)
			{
				Advertisement.TestResult = result;
				Run("tap " + Soft + "FreeSupplyDrops/FreeWolfPack");
			}
			// Only four ads are recorded for six taps: the null result shows no ad, while Failed
			// and Skipped each log one. None of them grant anything.
			Assert.Equal(new[] { "freeDiamondVideo", "freeDiamondVideo", "freesoftboost", "freesoftboost" }, Advertisement.Shown);
			Assert.Equal((0, 0), (GamePlayerStats.RubyCurrency, GamePlayerStats.WolfPackCount));
			Assert.Equal(0, PlayerPrefs.GetInt("FreeSoftBoostWolfPack"));
			Assert.Equal("X 0", ChestKeysAfterAd());
		}

		[Fact]
		public void SdksStartWithTheMenu()
		{
			// Checks that the menu's start-up initialized the social SDK, logged at least one app
			// activation, and passed the configured ids and keys to the attribution and ad SDKs.
			Assert.True(FB.IsInitialized);
			Assert.True(FB.AppActivations > 0);
			Assert.Equal("YOUR_APP_ID", AppsFlyer.AppId);
			Assert.Contains("init:YOUR_APPSFLYER_DEV_KEY:AppsFlyerTrackerCallbacks", AppsFlyer.Events);
			Assert.Equal("UNITY_ADS_ANDROID_GAME_ID", Advertisement.GameId);
		}
	}
}
