// The stores' part of the MainMenu scene: the store plumbing (StoreProductInfo from Resources/Store/StoreProductInfo.json,
// StoreInterface, RestoreIAP), the store hub "IAP Resources", the diamonds, pack, cash and soft-boost stores, the weapon store with
// its 3D rifle display, the pinch-point offers (PinchSystem with the Resources/Pinch assets, PinchPointStoreMenu), the rewarded ads
// (ShowAds, free diamond and free supply drops with FreeSoftBoostCooldownTimer) and the SDK start-up objects.
// MenuManager and SniperRifleDisplayer find the store menus by the names they have in the game's scene ("IAP Gold Store", ...),
// so the menus of the fields IAPGoldStore, IAPPackStore, IAPCashStore, WeaponStore and popUpPinchMenu carry those names.
using System.Linq;
using System.Reflection;
using misc.appsflyertracking;
using tactical.menu;
using tactical.menu.pinch;
using tactical.menu.store;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		public static readonly string[] PinchPoints =
			{ "LevelClear1", "ChapterClear0", "LoseStreak", "WinStreak", "ShopExitBlackMarket", "DeclinedBuying", "EnterStore", "BoughtProducts", "SpamUpgrade" };
		public static readonly string[] FreeSoftBoosts = { "AirStrike", "AutoScanner", "DamageBoost", "WolfPack", "PiercingBullets" };

		static Menu StoreMenu(MenuManager manager, string field, string name)
		{
			var menu = (Menu)typeof(MenuManager).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(manager);
			menu.name = name;
			return menu;
		}

		static Button StoreButton(string name, Transform parent, UnityAction click)
		{
			var button = UI(name, parent, typeof(Image)).AddComponent<Button>();
			StoreText("Text", button.transform, name);
			if (click != null) button.onClick.AddListener(click);
			return button;
		}

		static Text StoreText(string name, Transform parent, string text)
		{
			var label = UI(name, parent, typeof(Text)).GetComponent<Text>();
			label.text = text;
			return label;
		}

		static partial void AddMainMenuStores(GameObject canvas)
		{
			var manager = canvas.GetComponent<MenuManager>();
			var root = canvas.transform;

			var info = Build.Object("StoreProductInfo").AddComponent<StoreProductInfo>();
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Store/StoreProductInfo").text, info);
			Build.Object("StoreInterface", null, typeof(StoreInterface));
			Build.Object("FacebookInit", null, typeof(FacebookInit));
			Build.Object("AppsFlyer", null, typeof(InitAppsFlyer));
			Build.Object("FirebaseInit", null, typeof(FirebaseInit));
			var ads = Build.Object("ShowAds").AddComponent<ShowAds>();
			manager.pinchSystem = Build.Add<PinchSystem>(Build.Object("PinchSystem"),
				("pinchPoints", PinchPoints.Select(p => Resources.Load<PinchBaseType>("Pinch/" + p)).ToArray()));

			// the store hub (where a store that gets no products sends the player), entered from the top bar
			var hub = MenuObject("IAP Resources", root);
			StoreButton("StoresButton", root.Find("TopMenu"), () => manager.ShowMenu(hub));
			var gold = StoreMenu(manager, "IAPGoldStore", "IAP Gold Store");
			var pack = StoreMenu(manager, "IAPPackStore", "IAP Pack Store");
			var cash = StoreMenu(manager, "IAPCashStore", "IAP Cash Store");
			var weapons = StoreMenu(manager, "WeaponStore", "IAP Sniper WPN");
			var softBoosts = MenuObject("IAP Soft Boost Store", root);
			StoreButton("DiamondsButton", hub.transform, manager.BuyDiamonds);
			StoreButton("PacksButton", hub.transform, manager.BuyTech);
			StoreButton("CashButton", hub.transform, manager.BuyCash);
			StoreButton("SoftBoostsButton", hub.transform, () => manager.ShowMenu(softBoosts));
			StoreButton("WeaponsButton", hub.transform, () => manager.ShowMenu(weapons));
			var restore = StoreButton("RestorePurchasesButton", hub.transform, null);
			restore.onClick.AddListener(restore.gameObject.AddComponent<RestoreIAP>().InitiateRestoreProducts);

			// the product stores: each lists its products under Products once MenuManager enables it
			Transform Products(Menu menu) => UI("Products", menu.transform).transform;
			var effects = Enumerable.Range(1, 3).Select(i => UI("BuyEffect" + i, gold.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToArray();
			Build.Add<GoldStoreMenu>(gold.gameObject, ("productParentTransform", Products(gold)), ("buyEffect", effects)).enabled = false;
			Build.Add<PackStoreMenu>(pack.gameObject, ("productParentTransform", Products(pack))).enabled = false;
			Build.Add<CashStoreMenu>(cash.gameObject, ("productParentTransform", Products(cash))).enabled = false;
			Build.Add<SoftBoostStoreMenu>(softBoosts.gameObject, ("productParentTransform", Products(softBoosts))).enabled = false;

			// rewarded ads: a free diamond in the diamonds store, a free supply drop of each soft boost in the soft-boost store, energy in its pop-up
			StoreButton("FreeDiamondButton", gold.transform, () => ads.ShowFreeDiamondAd(manager));
			StoreButton("WatchAdButton", root.Find("popUpBuyEnergyMenu"), ads.ShowEnergyAd);
			var drops = UI("FreeSupplyDrops", softBoosts.transform).transform;
			for (int i = 0; i < FreeSoftBoosts.Length; i++)
			{
				int boost = i;
				var button = StoreButton("Free" + FreeSoftBoosts[i], drops, null);
				var timer = Build.Add<FreeSoftBoostCooldownTimer>(button.gameObject, ("selectSoftBoost", i), ("button", button), ("menuManager", manager),
					("loadScreen", softBoosts), ("countdownText", StoreText("Countdown", button.transform, "Next Supply Drop")),
					("currentAmountText", StoreText("Amount", button.transform, "0")));
				button.onClick.AddListener(() => { ads.SelectSoftBoost(boost); ads.SetMyCoolDownTimer(timer); ads.ShowFreeSoftBoostAd(manager); });
			}

			// the weapon store: the shown rifle's stats and levels (sliders up to the 10 levels of WeaponStats), the arrows between the
			// rifles and the equip button, and its 3D display in front of the menu camera
			var stats = UI("Stats", weapons.transform);
			var equip = StoreButton("EquipButton", stats.transform, null);
			var container = Build.Add<WeaponStoreContainer>(stats, ("weaponNameText", StoreText("WeaponName", stats.transform, "")),
				("dmgText", StoreText("Damage", stats.transform, "")), ("zoomText", StoreText("Zoom", stats.transform, "")),
				("reloadText", StoreText("Reload", stats.transform, "")), ("clipText", StoreText("Clip", stats.transform, "")),
				("levelText", StoreText("Level", stats.transform, "")), ("levelSlider", MmSlider("LevelSlider", stats.transform, 0f, 10f)),
				("equipButton", equip.gameObject), ("equipText", equip.GetComponentInChildren<Text>()));
			foreach (var (field, name) in new[] { ("dmg", "Damage"), ("zoom", "Zoom"), ("reload", "Reload"), ("clip", "Clip") })
			{
				Build.Set(container, field + "LevelText", StoreText(name + "Level", stats.transform, ""));
				Build.Set(container, field + "Slider", MmSlider(name + "Slider", stats.transform, 0f, 10f));
			}
			var display = Build.Object("WeaponDisplay");
			display.transform.position = new Vector3(0f, 0f, 3f);
			var weaponParent = Build.Object("WeaponParent", display.transform);
			Light Lamp(string name) => Build.Object(name, display.transform).AddComponent<Light>();
			var normalLight = Lamp("NormalLight");
			var displayer = Build.Add<SniperRifleDisplayer>(display, ("weaponParent", weaponParent.transform), ("oscillateObject", normalLight.gameObject.AddComponent<OscillateObject>()),
				("normalDirectionalLight", normalLight), ("lockedPointLight", Lamp("LockedPointLight")), ("lockedDirectionalLight", Lamp("LockedLight")),
				("zoomInDuration", 0.5f), ("zoomOutDuration", 0.5f), ("rotationSpeed", 1f), ("rotationStoppingSpeed", 1f), ("rotationStoppingFactor", 0.1f),
				("rotationStoppingEpsilon", 0.01f), ("zoomMinDistanceFromCamera", 1.5f), ("zoomMaxDistanceFromCamera", 6f), ("inspectInactiveDelay", 3f),
				("inspectResetDuration", 1f), ("inspectStuckTime", 10f), ("upgradePulseTime", 0.5f), ("zoomInIsLit", true));
			var weaponEffects = Build.Add<WeaponEffectHandler>(display, ("levelingMaterial", Resources.Load<Material>("Materials/WeaponUpgrade")),
				("unlockMaterial", Resources.Load<Material>("Materials/WeaponUnlock")), ("weaponContainer", weaponParent));
			var rifles = Build.Add<SniperRifleStore>(weapons.gameObject, ("container", container), ("displayer", displayer), ("effectHandler", weaponEffects));
			equip.onClick.AddListener(rifles.Equip);
			StoreButton("NextWeaponButton", weapons.transform, rifles.NextWeapon);
			StoreButton("PreviousWeaponButton", weapons.transform, rifles.PreviousWeapon);
			StoreButton("InspectBackButton", weapons.transform, displayer.OnBackPressed);

			// pinch-point offers: PinchSystem has MenuManager.ShowPinchPoint open the SHOW_THE_PACKS pop-up and enable the offer menu's
			// store component; both fields name the one offer pop-up
			var offers = StoreMenu(manager, "popUpPinchMenu", "PinchPointMenu");
			Build.Set(manager, "popUpShowThePacksMenu", offers);
			Build.Add<PinchPointStoreMenu>(offers.gameObject, ("productParentTransform", Products(offers))).enabled = false;
		}
	}
}
