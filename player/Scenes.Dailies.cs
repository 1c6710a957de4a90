// Daily reward board, daily missions, achievement toast and tech tree (added to MainMenu), and the ChestOpening scene.
using System;
using System.Linq;
using tactical.chestopening.menu;
using tactical.hud;
using tactical.menu;
using tactical.menu.chestOpening;
using tactical.misc;
using tactical.scene;
using tactical.sound;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		public const string ChestOpening = "ChestOpening";

		/// <summary>
		/// Every object made here gets a RectTransform first, ahead of the caller's components, so
		/// the cast below holds for every Ui result. Width and height go to sizeDelta and x and y
		/// are local to the parent. For example, Ui("X", p, 10, 20, 50, 30, typeof(Image)) gives a
		/// 50 by 30 Image centred at (10, 20) inside p, and the defaults give a 100 by 100 box at
		/// the parent's centre.
		/// </summary>
		static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, params Type[] components)
		{
			var go = Build.Object(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
			var rt = (RectTransform)go.transform;
			rt.sizeDelta = new Vector2(w, h);
			// The position is local, so every layout number in this file is relative to the parent
			// object; z stays 0 so the UI stays flat on its canvas.
			rt.localPosition = new Vector3(x, y, 0);
			return go;
		}

		/// <summary>
		/// A label is always a 200 by 40 Text box, and its text starts empty unless given.
		/// </summary>
		static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0)
		{
			var t = Ui(name, parent, x, y, 200, 40, typeof(Text)).GetComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>
		/// A 200 by 60 Image and Button whose child label shows the object's own name. With a null
		/// onClick no listener is added, and the caller wires it later, as the ChestOpening scene
		/// does for its close, continue and use-all buttons.
		/// </summary>
		static Button ButtonObject(string name, Transform parent, UnityEngine.Events.UnityAction onClick, float x = 0, float y = 0)
		{
			var b = Ui(name, parent, x, y, 200, 60, typeof(Image), typeof(Button)).GetComponent<Button>();
			Label("Text", b.transform, name);
			if (onClick != null)
				b.onClick.AddListener(onClick);
			return b;
		}

		/// <summary>
		/// A 100 by 100 white image, so only alpha tints it: 0.3 fades the daily board's currency
		/// icons and 0.8 dims the tier lock panels.
		/// </summary>
		static Image Picture(string name, Transform parent, float alpha = 1f, float x = 0, float y = 0)
		{
			var i = Ui(name, parent, x, y, 100, 100, typeof(Image)).GetComponent<Image>();
			i.color = new Color(1, 1, 1, alpha);
			return i;
		}

		/// <summary>The achievement toast (AchivementManager with its texts, images, sound and particles) under PARENT.</summary>
		public static AchivementManager AchievementToast(Transform parent)
		{
			// The toast sits 400 above the parent's centre, and its own Image and AudioSource are
			// handed to the manager below as background and audio.
			var toast = Ui("AchievementToast", parent, 0, 400, 600, 150, typeof(Image), typeof(AudioSource));
			// Each pair gives a field name on the new component and the value for it. The
			// description label sits 40 below the name label.
			return Build.Add<AchivementManager>(toast,
				("AchivmentName", Label("Name", toast.transform)), ("AchivmentDescription", Label("Description", toast.transform, "", 0, -40)),
				("AchivmentImage", Picture("Icon", toast.transform)), ("AchivmentBackgroundImage", Picture("Frame", toast.transform)),
				("AchivmentBackground", toast.GetComponent<Image>()), ("audio", toast.GetComponent<AudioSource>()),
				("particleEmitter", Build.Object("Particles", toast.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()),
				("AchivementShowTime", 2f));
		}

		/// <summary>The counters play reports to: the daily mission and achievement polling stations.</summary>
		public static GameObject PollingStations(Transform parent) =>
			Build.Object("PollingStations", parent, typeof(DailyMissionPollingStation), typeof(AchivementPollingStation));

		/// <summary>
		/// Needs a canvas that has a MenuManager and already holds the named children found below
		/// (popUpDailySwagMenu, MissionMenu, popUpMissionMenu, popUpMissionRewardMenu, both weekly
		/// pop-ups with a CloseButton, techTreeMenu). Transform.Find returns null for a missing
		/// name, and the next call on it then throws.
		/// </summary>
		static partial void AddMainMenuDailies(GameObject canvas)
		{
			var menus = canvas.transform;
			var manager = canvas.GetComponent<MenuManager>();
			// The polling stations and the toast hang directly under the canvas.
			PollingStations(menus);
			AchievementToast(menus);

			// daily reward: the 7-day board in the DAILY_SWAG pop-up
			var swag = menus.Find("popUpDailySwagMenu");
			var board = Ui("Board", swag);
			// One button per day of the seven-day board; index i holds day i + 1.
			var days = new Button[7];
			for (int i = 0; i < 7; i++)
			{
				// Days are laid out in a row with x = -450 + 150 * i, so day 1 sits at -450 and
				// day 7 at 450. Each is 140 wide, which leaves a 10-unit gap between neighbours.
				var day = Ui("Day" + (i + 1), board.transform, -450 + 150 * i, 0, 140, 200, typeof(Image), typeof(Button));
				Picture("Thumbnail", day.transform);
				Label("Description", day.transform, "", 0, -80);
				// Three faded currency icons per day, all stacked at the day's centre.
				foreach (var icon in new[] { "Cash", "Diamonds", "Tech" })
					Picture(icon, day.transform, 0.3f);
				days[i] = day.GetComponent<Button>();
			}
			// The manager lives on the pop-up itself. The locked, checked and current marker
			// images are single children of the pop-up rather than one per day.
			var daily = Build.Add<DailyRewardManager>(swag.gameObject, ("dailyRewardButtons", days),
				("lockedImage", Picture("Locked", swag).gameObject), ("checkedImage", Picture("Checked", swag).gameObject),
				("currentImage", Picture("Current", swag).gameObject), ("cashColor", new Color(0.2f, 0.8f, 0.2f)),
				("diamondColor", new Color(0.3f, 0.6f, 1f)), ("chapterMultiplierCash", 0.25f), ("chapterMultiplierDiamonds", 0.25f));
			// Collecting hands the MenuManager to the reward manager's close call; the lambda
			// captures both objects.
			ButtonObject("CollectButton", swag, () => daily.CloseDailyReward(manager), 0, -250);

			// daily mission: the manager, its line in the mission menu, the mission pop-up and the reward pop-up
			var missionPanel = Ui("DailyMissionPanel", menus.Find("MissionMenu"), 0, -400, 800, 60);
			// The mission manager gets its own object under the canvas, while its panel and text
			// sit inside MissionMenu, 400 below its centre.
			var missions = Build.Object("DailyMissions", menus);
			var missionManager = Build.Add<DailyMissionManager>(missions, ("MissionPanel", missionPanel),
				("DailyMissionText", Label("DailyMissionText", missionPanel.transform)), ("CashMultiplier", 1f), ("DimondMultiplier", 1f), ("ExpMultiplier", 1f));
			// Each pop-up gets its own displayer, built the same way: one for announcing a mission
			// and one for its reward.
			MissionDisplayer(menus.Find("popUpMissionMenu"));
			// OK only closes the pop-up through the MenuManager. The reward pop-up's Collect
			// button instead goes through the mission manager.
			ButtonObject("OkButton", menus.Find("popUpMissionMenu"), manager.ClosePopUpMenu, 0, -250);
			MissionDisplayer(menus.Find("popUpMissionRewardMenu"));
			ButtonObject("CollectButton", menus.Find("popUpMissionRewardMenu"), missionManager.CollectReward, 0, -250);
			// These close buttons must already exist in the menu. AddListener adds to any
			// listeners they already have and does not replace them.
			foreach (var weekly in new[] { "popUpWeeklyMissionWinMenu", "popUpWeeklyMissionLoseMenu" })
				menus.Find(weekly + "/CloseButton").GetComponent<Button>().onClick.AddListener(missionManager.CloseMission);

			AddTechTree(menus.Find("techTreeMenu").gameObject, manager);
		}

		/// <summary>
		/// Builds the title, the description and three reward boxes along y = -100 (cash at -150,
		/// diamonds at 0, tech points at 150), each with its own value label.
		/// </summary>
		static void MissionDisplayer(Transform popup)
		{
			// A local function that captures popup, so each reward box is parented to the pop-up
			// being filled.
			GameObject Reward(string name, float x) => Ui(name, popup, x, -100, 120, 60, typeof(Image));
			GameObject cash = Reward("Cash", -150), diamonds = Reward("Diamonds", 0), tech = Reward("TechPoints", 150);
			Build.Add<DailyMissionDisplayer>(popup.gameObject, ("Title", Label("Title", popup, "", 0, 150)), ("Desc", Label("Description", popup, "", 0, 80)),
				("Cash", cash), ("Dimonds", diamonds), ("Techpoint", tech), ("TextCash", Label("Value", cash.transform)),
				("TextDimonds", Label("Value", diamonds.transform)), ("TextTechPoints", Label("Value", tech.transform)));
		}

		// The tech tree: tiers unlocked by stars spent, nodes (one per tech) levelled with stars; a node may wait for another.
		static readonly (string name, TechType type, int tier, int maxLevel, bool percent, string lockedBy)[] Techs =
		{
			("Gifted", TechType.GIFTED, 1, 5, true, null), ("Cash", TechType.CASH, 1, 5, true, null), ("BetaBlockers", TechType.BETA_BLOCKERS, 1, 5, true, null),
			("NightVision", TechType.NIGHTVISION, 1, 1, false, null), ("BaseDamage", TechType.BASE_DAMAGE, 1, 1, true, null), ("Infrastructure", TechType.INFRASTRUCTURE, 1, 5, true, null),
			("ReloadTime", TechType.RELOAD_TIME, 2, 5, true, null), ("Clip", TechType.CLIP, 2, 3, false, null), ("Diamonds", TechType.DIAMONDS, 2, 5, true, "Cash"),
			("Zoom", TechType.ZOOM, 3, 5, false, null), ("Piercing", TechType.PIERCING, 3, 5, false, "Clip"),
		};

		/// <summary>
		/// Builds the detail panel, the scroll view and the three tier rows, then one asset and one
		/// node per entry of Techs, then the lines between prerequisites and their dependants, and
		/// last the TechTree fields.
		/// </summary>
		static void AddTechTree(GameObject menu, MenuManager manager)
		{
			var t = menu.transform;
			Label("Points", t, "", 300, 450);
			// The picture sits inside a separate "Brief Image" container placed at (-300, 300).
			Picture("Image", Ui("Brief Image", t, -300, 300).transform);
			Label("TechNameText", t, "", -300, 200);
			Label("TechInfoText", t, "", -300, 150);
			Label("Tech EnhancementText", t, "", -300, 100);
			Label("TechValueText", t, "", -300, 50);
			// The TechTree is added before the upgrade button so that UpgradePressed can be bound
			// to this instance.
			var tree = Build.Add<TechTree>(menu);
			var upgrade = ButtonObject("UpgradeButton", t, tree.UpgradePressed, -300, -50);
			// An 800 by 400 view over 800 by 900 of content, room for three tier rows of 300 each.
			var scroll = Ui("Scroll View", t, 200, 0, 800, 400, typeof(ScrollRect));
			var content = Ui("Content", scroll.transform, 0, 0, 800, 900);
			scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
			var tiers = new RectTransform[3];
			Text[] toUnlock = new Text[5], spent = new Text[5];
			// All assets are created before any is filled, so lockedBy can point to a tech listed
			// anywhere in Techs. ToDictionary throws on a duplicate name, so names in Techs must
			// stay unique.
			var assets = Techs.ToDictionary(x => x.name, x => ScriptableObject.CreateInstance<TechScriptableObject>());
			for (int i = 0; i < 3; i++)
			{
				// Tier rows sit at y = 300, 0 and -300 in the content, tier 1 on top.
				var tier = Ui("Tier" + (i + 1), content.transform, 0, 300 - 300 * i, 800, 300);
				tiers[i] = (RectTransform)tier.transform;
				toUnlock[i] = Label("StarsToUnlock", tier.transform, "", 300, 100);
				spent[i] = Label("StarsSpent", tier.transform, "", 300, 60);
				// Each tier's lock panel is a child of the tier row, drawn at 0.8 alpha.
				Picture("LockPanel", tier.transform, 0.8f);
			}
			// Every name starts with a null image; the node loop fills each one before the line
			// loop reads them.
			var images = Techs.ToDictionary(x => x.name, x => (Image)null);
			foreach (var (name, type, tierNo, maxLevel, percent, lockedBy) in Techs)
			{
				var so = assets[name];
				so.name = name;
				// ToUpperInvariant keeps the keys independent of the device culture. For example,
				// "Cash" gives TECH_CASH, TECH_CASH_INFO, TECH_CASH_PRE and TECH_CASH_POST.
				so.techName = "TECH_" + name.ToUpperInvariant();
				so.summaryTag = so.techName + "_INFO";
				so.preBonusText = so.techName + "_PRE";
				so.postBonusText = so.techName + "_POST";
				so.techType = type;
				so.tier = tierNo;
				so.maxLevel = maxLevel;
				so.percentageBasedBonus = percent;
				// For example, Diamonds points to the Cash asset and Piercing to the Clip asset;
				// the others get null.
				so.lockedUntilThisIsUnlocked = lockedBy == null ? null : assets[lockedBy];
				// Tiers in Techs count from 1, and the row array from 0.
				var row = tiers[tierNo - 1];
				// x comes from the tech's position among the techs of its own tier. In tier 2
				// (ReloadTime, Clip, Diamonds) the indices 0, 1 and 2 give x = -300, -100 and 100;
				// tier 1's sixth tech lands at 700.
				var node = Ui(name, row, -300 + 200 * Array.FindAll(Techs, x => x.tier == tierNo).ToList().FindIndex(x => x.name == name), -50, 150, 150, typeof(Image), typeof(Button));
				images[name] = Picture("thumbnailImage", node.transform);
				Label("Text", node.transform, "", 0, -60);
				Label("Level", node.transform, "", 0, -90);
				// The node gets its asset plus an outline and a checkmark image. Clicking the
				// node's button selects it.
				var techNode = Build.Add<TechNode>(node, ("techScriptableObject", so), ("outline", Picture("Outline", node.transform)), ("checkmark", Picture("Checkmark", node.transform)));
				node.GetComponent<Button>().onClick.AddListener(techNode.SelectTech);
			}
			// This runs only for Diamonds and Piercing. The line is parented to the prerequisite's
			// node, the parent of its thumbnail, and points at the dependant's thumbnail, so
			// Piercing's line hangs under the Clip node.
			foreach (var tech in Techs.Where(x => x.lockedBy != null))
			{
				var line = Ui("ProgressionLine", images[tech.lockedBy].transform.parent, 0, 0, 10, 10, typeof(UILineRenderer));
				Build.Add<TechTreeProgressionLine>(line, ("nextTech", images[tech.name]));
			}
			// Fields are set by name. The tier arrays below each have three entries, one per row
			// built above.
			Build.Set(tree, "pointsToLevelUp", new[] { 1, 2, 3, 4, 5 });
			Build.Set(tree, "pointsNeededToUnlockTiers", new[] { 0, 5, 15 });
			Build.Set(tree, "tiersTransforms", tiers);
			// Three empty slots, so no tier has a particle effect yet.
			Build.Set(tree, "tierUnlockParticleEffect", new GameObject[3]);
			Build.Set(tree, "upgradeButton", upgrade);
			Build.Set(tree, "unlockTierScale", new[] { 1.5f, 2.5f, 3.5f });
			// The per-tier label arrays built in the tier loop, in tier order.
			Build.Set(tree, "NumberToUnlock", toUnlock);
			Build.Set(tree, "HowMuchDoIHave", spent);
			Build.Set(tree, "techSelectMarker", Picture("SelectMarker", t).gameObject);
			Build.Set(tree, "menuManager", manager);
		}

		// The ChestOpening scene: nine chests, one pick per key from the mission; more keys for diamonds or an ad; back to MainMenu.
		static partial void RegisterChestOpening() => EngineHost.RegisterScene(ChestOpening, BuildChestOpening);

		/// <summary>
		/// Nine plain rewards and five jackpots. Each becomes a ChestContent below, with
		/// chapterMultiplication 0.5 for a plain reward and 0 for a jackpot.
		/// </summary>
		static readonly (ChestHandler.eContent content, int value, bool jackpot)[] Treasures =
		{
			(ChestHandler.eContent.CASH, 200, false), (ChestHandler.eContent.CASH, 400, false), (ChestHandler.eContent.CASH, 600, false),
			(ChestHandler.eContent.GOLD, 20, false), (ChestHandler.eContent.GOLD, 40, false), (ChestHandler.eContent.TECH, 1, false),
			(ChestHandler.eContent.TECH, 2, false), (ChestHandler.eContent.RUBIES, 2, false), (ChestHandler.eContent.AIR_STRIKE, 1, false),
			(ChestHandler.eContent.RUBIES, 25, true), (ChestHandler.eContent.TECH, 5, true), (ChestHandler.eContent.WOLF_PACK, 2, true),
			(ChestHandler.eContent.PENETRATING_BULLET, 2, true), (ChestHandler.eContent.DAMAGE_BOOST, 2, true),
		};

		/// <summary>
		/// Kept static so the controller is built once and shared by every chest in every later
		/// build of the scene.
		/// </summary>
		static RuntimeAnimatorController chestController;
		/// <summary>
		/// Idle moves to Open when the animator's Open bool is set. The events along Open come in
		/// the order opening particles, show panel, give treasure, opened particles, so the panel
		/// is up before the treasure is granted.
		/// </summary>
		static RuntimeAnimatorController ChestAnimator() => chestController ??= new RuntimeAnimatorController { name = "ChestController" }
			.State("Idle").State("Open", 1.5f).Transition("Idle", "Open", a => a.GetBool("Open"))
			.Event("Open", 0.1f, "PlayOpeningParticles").Event("Open", 0.5f, "ShowPanel").Event("Open", 0.6f, "GiveTreasure").Event("Open", 1f, "PlayOpenedParticles");

		/// <summary>
		/// Builds the whole scene from nothing: camera and event system, the shared scene objects,
		/// the top bar and jackpot column, nine chests, the key shop, and then the tutorial.
		/// </summary>
		static void BuildChestOpening()
		{
			var camera = Build.Object("Main Camera", null, typeof(Camera));
			camera.tag = "MainCamera";
			// The camera sits at z = -10, in front of the chests at z = 0 and of the middle point
			// at z = -5.
			camera.transform.position = new Vector3(0, 0, -10);
			Build.Object("EventSystem", null, typeof(EventSystem));

			var common = Build.Object("_SceneCommon");
			// These shared objects are created as empty named children of _SceneCommon.
			foreach (var part in new[] { "_SniperHUD", "_PlayerStats", "_GameHelpers", "_SniperGamePlayer", "Pause Canvas", "_CameraShake", "_CorpseDisposalManager" })
				Build.Object(part, common.transform);
			Build.Object("_SoundManager", common.transform, typeof(AudioSource), typeof(SoundManager));
			// A separate canvas holds a black full image, and the fader component is added only
			// after that image exists.
			var fader = Build.Object("_BlackScreen", common.transform, typeof(RectTransform), typeof(Canvas));
			Picture("Image", fader.transform).color = Color.black;
			fader.AddComponent<FullscreenFader>();
			Build.Add<SceneCommon>(common, ("sceneType", SceneCommon.SceneType.SCENE_CHESTOPENING));
			// With a null parent the polling stations sit at the scene root.
			PollingStations(null);
			var ads = Build.Object("Ads", null, typeof(ShowAds)).GetComponent<ShowAds>();

			var canvas = Build.Object("Canvas", null, typeof(RectTransform), typeof(Canvas));
			var c = canvas.transform;
			AchievementToast(c);
			// A 1920-wide bar at y = 500 that shows every currency the chests can pay out.
			var top = Ui("TopMenu", c, 0, 500, 1920, 80, typeof(CanvasGroup));
			Build.Add<TopMenuChestOpening>(top, ("cashCurrencyText", Label("Cash", top.transform)), ("goldCurrencyText", Label("Gold", top.transform)),
				("rubyCurrencyText", Label("Diamonds", top.transform)), ("techCurrencyText", Label("Tech", top.transform)),
				("airStrikeCurrencyText", Label("AirStrikes", top.transform)), ("addMarkerCurrencyText", Label("Scanners", top.transform)),
				("damageBoostCurrencyText", Label("DamageBoosts", top.transform)), ("wolfPackCurrencyText", Label("WolfPacks", top.transform)),
				("penetratingBulletCurrencyText", Label("PiercingBullets", top.transform)));
			var keys = Label("Keys", c, "", 0, 420);
			var jackpots = Ui("Jackpots", c, 700, 0, 200, 600);
			var jackpotImages = new Image[3];
			var checks = new Image[3];
			for (int i = 0; i < 3; i++)
			{
				// Jackpot slots are stacked at y = 200, 0 and -200, each with its own check image
				// as a child.
				jackpotImages[i] = Picture("Jackpot" + (i + 1), jackpots.transform, 1f, 0, 200 - 200 * i);
				checks[i] = Picture("Check", jackpotImages[i].transform);
			}

			var handlerObject = Build.Object("Chests");
			var middle = Build.Object("ChestMiddle", handlerObject.transform);
			// The point chests move towards (lerpPosition), placed between the chests and the
			// camera.
			middle.transform.position = new Vector3(0, 0, -5);
			var chests = new GameObject[9];
			for (int i = 0; i < 9; i++)
			{
				var chest = Build.Object("Chest" + (i + 1), handlerObject.transform, typeof(BoxCollider), typeof(Animator));
				// A 3 by 3 grid: x = -4 + 4 * (i % 3) and y = 2.5 - 2.5 * (i / 3) with integer
				// division. For example, i = 5 gives (4, 0) and i = 8 gives (4, -2.5).
				chest.transform.position = new Vector3(-4 + 4 * (i % 3), 2.5f - 2.5f * (i / 3), 0);
				chest.GetComponent<Animator>().runtimeAnimatorController = ChestAnimator();
				// Each chest's reward panel is 2 by 1 and sits 1 unit above the chest.
				var panel = Ui("Panel", chest.transform, 0, 1, 2, 1);
				Build.Add<ChestController>(chest, ("openingEffect", Resources.Load<GameObject>("Effects/ChestOpeningEffect")),
					("openingSound", Resources.Load<AudioClip>("Sounds/chest_open")), ("jackpotSound", Resources.Load<AudioClip>("Sounds/chest_jackpot")),
					("addingResourcesSound", Resources.Load<AudioClip>("Sounds/chest_resources")), ("lerpPosition", middle.transform),
					("panel", (RectTransform)panel.transform), ("panelImage", Picture("Icon", panel.transform)),
					("panelBackground", Picture("Background", panel.transform)), ("panelText", Label("Value", panel.transform)));
				chests[i] = chest;
			}

			var getMoreKeys = Ui("GetMoreKeys", c, -700, 0, 300, 300);
			// Buying keys costs 10 rubies.
			var prize = Build.Add<PrizeController>(getMoreKeys, ("buyKeySound", Resources.Load<AudioClip>("Sounds/buy_key")), ("currency", eCurrency.RUBIES),
				("cost", 10), ("imageToChange", Picture("Price", getMoreKeys.transform, 1f, 0, 100)), ("textToChange", Label("Cost", getMoreKeys.transform, "", 0, 60)));
			var buyDiamonds = Ui("popUpBuyDiamondsMenu", c, 0, 0, 800, 500, typeof(Image));
			// The close button only hides the pop-up, which starts hidden.
			ButtonObject("CloseButton", buyDiamonds.transform, null).onClick.AddListener(() => buyDiamonds.SetActive(false));
			buyDiamonds.SetActive(false);
			// Each Treasures entry maps to one ChestContent; for example, (CASH, 200, false) gets
			// chapterMultiplication 0.5 and (RUBIES, 25, true) gets 0.
			var handler = Build.Add<ChestHandler>(handlerObject, ("myRandomTreasures", Treasures.Select(x => new ChestHandler.ChestContent
				{ content = x.content, value = x.value, isJackpot = x.jackpot, chapterMultiplication = x.jackpot ? 0f : 0.5f }).ToArray()),
				("getMoreKeysContainer", getMoreKeys), ("popUpBuyDiamondsMenu", buyDiamonds), ("jackpotRepresentation", jackpotImages), ("checkMarks", checks),
				("noKeySound", Resources.Load<AudioClip>("Sounds/no_key")), ("prizeController", prize), ("keyRepresentationText", keys),
				("continueButton", ButtonObject("ContinueButton", c, null, 700, -450)), ("useAllButton", ButtonObject("UseAllButton", c, null, 0, -450)));
			foreach (var (name, sprite) in new[] { ("goldImage", "Gold"), ("cashImage", "Cash"), ("rubiesImage", "Diamonds"), ("techImage", "Tech"),
				("goldBackgroundImage", "GoldPanel"), ("cashBackgroundImage", "CashPanel"), ("techBackgroundImage", "TechPanel"), ("JackpotBackgroudImage", "JackpotPanel"),
				("airStrikeImage", "AirStrike"), ("addMarkerImage", "Scanner"), ("damageBoostImage", "DamageBoost"), ("followTargetImage", "AutoAim"),
				("wolfPackImage", "WolfPack"), ("penetratingBulletImage", "PiercingBullet") })
				Build.Set(handler, name, Resources.Load<Sprite>("Sprites/ChestOpening/" + sprite));
			handler.ContinueButton.onClick.AddListener(handler.GoBackToMenu);
			// Finds by name the use-all button created as a field value for the handler above.
			c.Find("UseAllButton").GetComponent<Button>().onClick.AddListener(handler.OpenAllChests);
			// Grants three keys first, then charges the prize's cost, in that order.
			ButtonObject("BuyKeysButton", getMoreKeys.transform, () => { handler.GetMoreKeys(3); prize.Pay(); }, 0, 0);
			// Kept so the tutorial can be handed the ad button.
			var watchAd = ButtonObject("WatchAdButton", getMoreKeys.transform, ads.ShowChestOpeningAd, 0, -100);

			var subtitles = Ui("Subtitles", c, 0, -300, 1200, 100, typeof(AudioSource));
			Build.Add<SubtitleManager>(subtitles, ("subtitleTextComponent", Label("Text", subtitles.transform)),
				("subtitleBackgroundTop", Picture("Top", subtitles.transform)), ("subtitleBackgroundBottom", Picture("Bottom", subtitles.transform)));
			var narrator = Ui("Narrator", c, -600, -300, 200, 200, typeof(Image));
			var lines = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				// Labels carry the keys CHEST_TUT_1 to CHEST_TUT_3 for LocalizeMe, and they start
				// hidden, as the narrator does.
				lines[i] = Label("Subtitle" + (i + 1), narrator.transform, "CHEST_TUT_" + (i + 1), 400, 0).gameObject;
				lines[i].AddComponent<LocalizeMe>();
				lines[i].SetActive(false);
			}
			narrator.SetActive(false);
			// The tutorial is given the first chest's controller and the handler it guides.
			var tutorial = Build.Add<ChestTutorial>(Build.Object("ChestTutorial", c), ("narrator", narrator), ("subtitles", lines), ("chestHandler", handler),
				("chestController", chests[0].GetComponent<ChestController>()), ("watchAddButton", watchAd));
			ButtonObject("TutorialButton", c, tutorial.CheckOutChestTutorial, -700, -450);
		}
	}
}
