// The soft boosts of every sniper-type level: SoftBoostActivationSniper (all six boosts with their buttons) and
// SoftBoostActivationMinigun (auto-scan, air strike, damage boost buttons), each holding the six boost components and its button
// canvas "SoftBoostButtons"; the in-mission soft-boost store (SoftBoostButtons/BuySoftboostPanel) with the store objects it buys through.
// The minigun level 003 (the Weapons/Minigun override, its HUD: heat bar, hold-to-fire toggle, zoom slider; a tank; the minigun tutorial)
// and the tutorial levels: each in-level tutorial runs in a level of its own built on the common sniper level, since most of them take
// over the HUD and the boost buttons on a first play (Tutorial001: look, scope, zoom, shoot, reload, pause; TutorialBasics: the slide
// tutorial with hold breath and the rank tutorial; TutorialVehicles, TutorialWolfPack, TutorialAutoScan, TutorialPiercing,
// TutorialAirStrike: the slide variants; TutorialBoosts: the seen-once boost tutorials 003, 004, 006, 136 and 138 on a plain level).
using System;
using System.Collections.Generic;
using System.Linq;
using tactical.characters;
using tactical.gamemode.sniper;
using tactical.hud;
using tactical.misc;
using tactical.objectivesystem;
using tactical.objectivesystem.activation;
using tactical.objectivesystem.completion;
using tactical.objects.vehicles;
using tactical.objects.weapons;
using tactical.softboost;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// AddLevelBoosts compares the scene name with this to add the minigun and to choose the
		/// minigun activation for the store panel.
		/// </summary>
		public const string MinigunLevel = "003SniperMinigunCanyon";
		/// <summary>
		/// A scene listed here gets AddTutorial's extras. A name that matches no AddTutorial case
		/// gets only the tutorial object, canvas and objectives, with no manager.
		/// </summary>
		public static readonly string[] TutorialLevels = { "Tutorial001", "TutorialBasics", "TutorialVehicles", "TutorialWolfPack", "TutorialAutoScan", "TutorialPiercing", "TutorialAirStrike", "TutorialBoosts" };
		/// <summary>
		/// A button's position in this array is the boost index used below: 0 air strike, 1 auto
		/// scan, 2 damage boost, 3 follow target, 4 wolf pack, 5 piercing bullets. SoftBoosts picks
		/// the product, handler and field names by this index, and BoostButton(i) finds buttons by
		/// it. Reordering it alone would mismatch all of them.
		/// </summary>
		public static readonly string[] BoostButtons = { "AirStrikeButton", "AutoScanButton", "DamageBoostButton", "FollowTargetButton", "WolfPackButton", "PiercingBulletsButton" };
		/// <summary>
		/// The first two soldiers stand in line at x 0, 60 and 70 ahead, for the one-bullet
		/// objective. The third stands at x 8, 100 ahead, just behind the outhouse that the
		/// piercing tutorials place at x 8, 95.
		/// </summary>
		static readonly Vector3[] PiercingSoldiers = { new Vector3(0f, GroundY, 60f), new Vector3(0f, GroundY, 70f), new Vector3(8f, GroundY, 100f) };

		/// <summary>
		/// Builds the common sniper level without its kill objective; the minigun level's
		/// objectives come from AddMinigun.
		/// </summary>
		public static void BuildMinigunLevel() => BuildSniperLevel(MinigunLevel, false, killObjective: false);

		/// <summary>
		/// Soldiers are none for TutorialBasics and TutorialVehicles, and the three piercing
		/// positions for TutorialPiercing and TutorialAirStrike. For the rest, null leaves the
		/// choice to BuildSniperLevel. Only Tutorial001 and TutorialBoosts keep the kill objective.
		/// </summary>
		public static void BuildTutorialLevel(string name) => BuildSniperLevel(name, false, soldiers: name == "TutorialBasics" || name == "TutorialVehicles" ? new Vector3[0]
			: name == "TutorialPiercing" || name == "TutorialAirStrike" ? PiercingSoldiers : null, killObjective: name == "Tutorial001" || name == "TutorialBoosts");

		static partial void AddLevelBoosts(string scene, GameObject root)
		{
			// The root must already hold "Pause Canvas" and both activation objects, because
			// Transform.Find returns null otherwise and the next call throws.
			var pause = root.transform.Find("Pause Canvas").GetComponent<PauseGame>();
			// Every sniper level gets both activations, even though the store panel joins only one
			// of them.
			var sniper = SoftBoosts(root, "SoftBoostActivationSniper", BoostButtons);
			var minigun = SoftBoosts(root, "SoftBoostActivationMinigun", "AutoScanButton", "AirStrikeButton", "DamageBoostButton");
			// the store panel sits on the boost canvas the level uses, so its store menu starts (and finds the buttons it updates) with it
			var panel = MenuPanel("BuySoftboostPanel", (scene == MinigunLevel ? minigun : sniper).transform);
			// Puts the store menu on the panel. The pause component holds the panel through
			// buySoftboostPanel, and CloseButton calls its CloseSoftboostPanel.
			panel.gameObject.AddComponent<IngameSoftBoostStoreMenu>();
			UiButton("CloseButton", panel.transform, pause.CloseSoftboostPanel);
			Build.Set(pause, "buySoftboostPanel", panel);
			// the store the panel buys through, and the product list the menu leaves behind (a level started on its own keeps this one)
			Build.Object("StoreInterface", null, typeof(StoreInterface));
			// Fills a new StoreProductInfo object by overwriting its fields from the JSON text
			// asset Store/StoreProductInfo.
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Store/StoreProductInfo").text, Build.Object("StoreProductInfo").AddComponent<StoreProductInfo>());

			// The minigun level gets only the minigun extras and no tutorial. A tutorial level
			// gets its tutorial on the sniper activation.
			if (scene == MinigunLevel)
				AddMinigun(root, minigun);
			else if (Array.IndexOf(TutorialLevels, scene) >= 0)
				AddTutorial(scene, root, sniper);
		}

		// a boost activation: the six boosts as children, the buttons BUTTONS (each with its count, the Activated and Cancel images) wired
		// to the activation with the store product a button offers when none is left
		static SoftBoostButtonControl SoftBoosts(GameObject root, string name, params string[] buttons)
		{
			// The activation object NAME must exist under the root. The boosts, the activation and
			// the button canvas all go onto it.
			var go = root.transform.Find(name).gameObject;
			Build.Add<AirStrikeBoost>(Build.Object("AirStrikeBoost", go.transform), ("bombPrefab", Resources.Load<GameObject>("SoftBoost/AirStrikeBomb")));
			// The wolf pack's laser is a new material, tinted red at 0.6 alpha through _TintColor.
			var laser = new Material { name = "WolfPackLaser" };
			laser.SetColor("_TintColor", new Color(1f, 0f, 0f, 0.6f));
			Build.Add<WolfPackBoost>(Build.Object("WolfPackBoost", go.transform), ("laserMaterial", laser));
			// The other four boosts need no fields set, so each becomes a child named after its
			// type.
			foreach (var type in new[] { typeof(AddMarkersBoost), typeof(DamageBoost), typeof(FollowTargetBoost), typeof(PenetratingBulletBoost) })
				Build.Object(type.Name, go.transform, type);
			// The activation sits on the object itself, with the auto-scan effect prefab. The
			// boosts built above are its children.
			var activation = Build.Add<SoftBoostActivation>(go, ("autoscanEffect", Resources.Load<GameObject>("SoftBoost/AutoScanEffect")));
			var canvas = Ui("SoftBoostButtons", go.transform, typeof(Canvas));
			// The button control sits on the canvas and points to the activation. The activation
			// receives the control after the loop.
			var control = Build.Add<SoftBoostButtonControl>(canvas, ("activator", activation));
			foreach (var button in buttons)
			{
				// The button's index in BoostButtons selects its product, handler and field names
				// from the parallel arrays below. A name missing from BoostButtons gives -1, and
				// the first lookup throws.
				int i = Array.IndexOf(BoostButtons, button);
				string product = new[] { "sb_airstrike", "sb_autoscanner", "sb_damageboost", "sb_followtarget", "sb_wolfpack", "sb_piercingbullets" }[i];
				Action<string>[] handlers = { activation.AirStrikeButtonPressed, activation.ActivateAddMarkers, activation.ActivateDamageBoost, activation.ActivateFollowTargetBoost,
					activation.WolfpackButtonPressed, activation.ActivatePiercingBullets };
				// i and product are declared inside the loop, so each button's lambda keeps its
				// own pair. Pressing AutoScanButton, for example, calls ActivateAddMarkers with
				// "sb_autoscanner".
				var b = UiButton(button, canvas.transform, () => handlers[i](product)).gameObject;
				Ui("Activated", b.transform, typeof(Image));
				// Only the air strike and wolf pack buttons, indices 0 and 4, get a Cancel image.
				if (i == 0 || i == 4)
					Ui("Cancel", b.transform, typeof(Image));
				var count = Ui("Count", b.transform, typeof(Text)).GetComponent<Text>();
				string field = new[] { "airStrike", "addMarkers", "damageBoost", "followTarget", "wolfPack", "piercingBullet" }[i];
				// Control field names follow the index. For example, 0 gives
				// airStrikeButtonObject, 3 followTargetBoostButtonObject, 4
				// wolfPackBoostButtonObject and 5 piercingBulletBoostButtonObject.
				Build.Set(control, field + (i == 3 || i == 4 ? "Boost" : "") + (i == 5 ? "BoostButtonObject" : "ButtonObject"), b);
				// Count text fields are wolfPackBoostText for 4 and piercingBulletBoostText for 5;
				// the others take FIELD plus Text, such as damageBoostText for 2.
				Build.Set(control, field + (i == 4 || i == 5 ? "BoostText" : "Text"), count);
				// The same Count text also goes to the activation, whose names differ for 4 and 5:
				// wolfPackText and penetratingBulletText.
				Build.Set(activation, i == 4 ? "wolfPackText" : i == 5 ? "penetratingBulletText" : field + "Text", count);
			}
			Build.Set(activation, "softBoostButtonControl", control);
			return control;
		}

		// the minigun (weapon data Weapons/Minigun, which the rifle activator is set to use), its HUD, a tank on the canyon floor and the
		// minigun tutorial: kill the soldiers, then the damage boost opens up for the tank (without it the level restarts)
		static void AddMinigun(GameObject root, SoftBoostButtonControl boosts)
		{
			// The activator uses Weapons/Minigun in place of its own weapon. The minigun HUD path
			// below must exist in the sniper level.
			var activator = root.transform.Find("_SniperRifleActivator").GetComponent<SniperRifleActivator>();
			Build.Set(activator, "overrideWeapon", Resources.Load<WeaponScriptableObject>("Weapons/Minigun"));
			var hud = root.transform.Find("_SniperHUD/HUDCanvas/MinigunHUDOverlay");
			// The heat bar is a Slider inside OverheatSliderPanel, with a Fill image as its fill
			// rect.
			var heat = Ui("Slider", Ui("OverheatSliderPanel", hud).transform, typeof(Slider)).GetComponent<Slider>();
			heat.fillRect = Ui("Fill", heat.transform, typeof(Image)).GetComponent<RectTransform>();
			var fire = Ui("FireButton", hud, typeof(Image), typeof(UnityEngine.UI.Extensions.UISelectableExtension)).GetComponent<UnityEngine.UI.Extensions.UISelectableExtension>();
			// Firing lasts as long as the button is held: pressing starts it and releasing stops
			// it.
			fire.OnButtonPress.AddListener(_ => activator.Fire());
			fire.OnButtonRelease.AddListener(_ => activator.StopFire());
			var zoom = Ui("ZoomSlider", hud, typeof(Slider), typeof(MinigunZoomHelper)).GetComponent<Slider>();
			// The zoom runs from the slider's default minimum of 0 up to 1.4.
			zoom.maxValue = 1.4f;
			var helper = zoom.GetComponent<MinigunZoomHelper>();
			// Each change stores the value in the helper before calling Zoom, so the helper holds
			// the new amount when it zooms.
			zoom.onValueChanged.AddListener(v => { helper.zoomAmount = v; helper.Zoom(); });

			// The tank gets 100 health, against the default of 1 for the other tutorial targets.
			var tank = TutTarget(root.transform, "Tank", new Vector3(-10f, GroundY + 1.5f, 80f), 100f);
			var t = TutorialObject(root, boosts, out var canvas, out var goals);
			// Objective 1 needs three kills and is restartable, so it also gets a Checkpoint
			// object. Objective 2 ends the level, and only the tutorial completes it.
			var first = TutObjective(goals, "Eliminate the enemy soldiers", 1, kills: 3, restartable: true);
			var final = TutObjective(goals, "Destroy the tank", 2, ends: true, manual: true);
			// The minigun tutorial receives the boost buttons, one screen, both objectives, the
			// tank and the tutorial object's observer.
			Build.Add<TutorialSlideManagerMiniGun>(t.gameObject, ("softBoostButtonControl", boosts), ("interactiveTutorialScreens", TutScreens(canvas, 1)), ("firstObjective", first),
				("finalObjective", final), ("tankHealth", tank), ("objectiveObserver", t.GetComponent<Observer>()));
		}

		// ---- the tutorial levels
		static void AddTutorial(string scene, GameObject root, SoftBoostButtonControl boosts)
		{
			// Every tutorial level gets the tutorial object, canvas and objectives before its case
			// runs.
			var t = TutorialObject(root, boosts, out var canvas, out var goals);
			// Finds the activation by walking up from the button control, including inactive
			// objects.
			var activation = boosts.GetComponentInParent<SoftBoostActivation>(true);
			var controls = "_SniperHUD/HUDCanvas/SniperHUDOverlay/RightCornerControls/";
			// Collects up to three soldiers, EnemySoldier1 to EnemySoldier3 under Enemies. Missing
			// ones are skipped, so the list can be shorter, and the piercing cases that read
			// soldiers[2] need all three.
			var soldiers = Enumerable.Range(1, 3).Select(i => root.transform.Find("Enemies/EnemySoldier" + i)).Where(s => s != null)
				.Select(s => (SoldierBaseController)s.GetComponent<tactical.characters.soldier2.Soldier2Controller>()).ToList();
			// Finds a boost button under the control's canvas by its BoostButtons index.
			Button BoostButton(int i) => boosts.transform.Find(BoostButtons[i]).GetComponent<Button>();
			switch (scene)
			{
				case "Tutorial001":
					// The story holds one three-second subtitle and starts inactive. The manager
					// receives it.
					var story = Build.Object("Story", root.transform);
					Build.Add<Subtitle>(story, ("subtitles", new List<SubtitlePart> { new SubtitlePart { textTag = "SubtitleDayIntro", timeToShow = 3f } }));
					story.SetActive(false);
					// Tutorial001 gets six menu screens, eight subtitles keyed tut001_0 to
					// tut001_7, both hands, the pause highlight and the reload button under the
					// HUD's right-corner controls.
					Build.Add<Tutorial001Manager>(t.gameObject, ("interactiveTutorialScreens", TutMenuScreens(canvas, 6)), ("lookAtSecretTrigger", TutOff("LookAtSecretTrigger", canvas)),
						("storyGameObject", story), ("secretHealth", TutTarget(root.transform, "TutorialTarget", new Vector3(-10f, GroundY + 1f, 40f))), ("narrator", TutOff("Narrator", canvas, typeof(Image))),
						("subtitles", TutSubtitles(canvas, "tut001_", 8)), ("rightHand", TutHand(canvas, "RightHand")), ("leftHand", TutHand(canvas, "LeftHand")),
						("rightAnimator", canvas.Find("RightHand").GetComponent<Animator>()), ("leftAnimator", canvas.Find("LeftHand").GetComponent<Animator>()),
						("pauseMenuHighlight", TutOff("PauseMenuHighlight", canvas, typeof(Image))), ("softBoosts", boosts), ("reloadButton", root.transform.Find(controls + "ChangeClipButton").gameObject));
					break;
				case "TutorialBasics":
					var first = TutTarget(root.transform, "FirstTarget", new Vector3(-10f, GroundY + 1f, 40f));
					var breath = TutTarget(root.transform, "HoldBreathTarget", new Vector3(-30f, GroundY + 1f, 120f));
					// The hold-breath target starts inactive.
					breath.gameObject.SetActive(false);
					// When the first target is switched off, its notifier tells the tutorial's
					// observer.
					Build.Add<Notifier>(first.gameObject, ("observers", new List<ObserverInfo> { new ObserverInfo { observer = t.GetComponent<Observer>(), eventType = NotifierEvents.NOTIFIER_DEACTIVATED } }));
					// Objective 10 ends the training and is completed by the tutorial. Objectives
					// 11 and 12 wait for the tutorial to activate them, and each completes when
					// its one target switches off.
					TutObjective(goals, "Complete the training", 10, ends: true, manual: true);
					Build.Add<ObjectStateObjectiveCompletion>(TutObjective(goals, "Hit the target", 11, activated: true).gameObject, ("numObjectsToComplete", 1), ("evaluationObjectArray", new[] { first.gameObject }));
					Build.Add<ObjectStateObjectiveCompletion>(TutObjective(goals, "Hit the far target holding your breath", 12, activated: true).gameObject, ("numObjectsToComplete", 1), ("evaluationObjectArray", new[] { breath.gameObject }));
					// Adds eight menu screens and seventeen subtitles, keyed tutSlide_0 to
					// tutSlide_16.
					Build.Add<TutorialSlideManager>(t.gameObject, ("interactiveTutorialScreens", TutMenuScreens(canvas, 8)), ("holdBreathGameObject", breath.gameObject), ("objectives", TutOff("ObjectiveTexts", canvas)),
						("narrator", TutOff("Narrator", canvas, typeof(Image))), ("subtitles", TutSubtitles(canvas, "tutSlide_", 17)), ("rightHand", TutHand(canvas, "RightHand")), ("leftHand", TutHand(canvas, "LeftHand")),
						("rightAnimator", canvas.Find("RightHand").GetComponent<Animator>()), ("leftAnimator", canvas.Find("LeftHand").GetComponent<Animator>()),
						("softBoosts", boosts), ("reloadButton", root.transform.Find(controls + "ChangeClipButton").gameObject));
					// The rank tutorial is a separate child of the tutorial object, with its own
					// manager.
					Build.Add<TutorialSlideManagerRank>(Build.Object("RankTutorial", t), ("softBoostButtonControl", boosts));
					break;
				case "TutorialVehicles":
					var jeep = TutTarget(root.transform, "JeepWeakSpot", new Vector3(-6f, GroundY + 1f, 60f));
					VehicleHealth tank1 = TutTarget(root.transform, "TankWeakSpot1", new Vector3(6f, GroundY + 1.5f, 80f)), tank2 = TutTarget(root.transform, "TankWeakSpot2", new Vector3(9f, GroundY + 1.5f, 80f));
					// "Stop the jeep" completes when the jeep switches off, and "Destroy the tank"
					// when both tank spots do. The final objective waits for all three objects, so
					// numObjectsToComplete is 3.
					var firstObjective = TutObjective(goals, "Stop the jeep", 1, restartable: true, on: new[] { jeep.gameObject });
					var second = TutObjective(goals, "Destroy the tank", 2, restartable: true, on: new[] { tank1.gameObject, tank2.gameObject });
					Build.Add<TutorialSlideManagerVehicles>(t.gameObject, ("softBoostButtonControl", boosts), ("interactiveTutorialScreens", TutMenuScreens(canvas, 3)), ("firstObjective", firstObjective),
						("secondObjective", second), ("finalObjective", TutObjective(goals, "Take out the vehicles", 3, ends: true, on: new[] { jeep.gameObject, tank1.gameObject, tank2.gameObject })),
						("jeepWeakSpot", jeep), ("tankWeakSpot1", tank1), ("tankWeakSpot2", tank2), ("objectiveObserver", t.GetComponent<Observer>()));
					break;
				case "TutorialWolfPack":
					// Adds a skinned mesh one unit above EnemySoldier3 and passes it to the
					// manager as the visible soldier.
					var mesh = Build.Object("Mesh", root.transform.Find("Enemies/EnemySoldier3"), typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
					mesh.transform.localPosition = new Vector3(0f, 1f, 0f);
					Build.Add<TutorialSlideManagerWolfPack>(t.gameObject, ("softBoostButtonControl", boosts), ("interactiveTutorialScreens", TutScreens(canvas, 2)), ("wolfPackTargets", soldiers),
						("visibleSoldier", mesh), ("firstObjective", TutObjective(goals, "Call in the wolf pack", 1, ends: true, manual: true)), ("objectiveObserver", t.GetComponent<Observer>()),
						("wolfPackBoost", boosts.transform.parent.GetComponentInChildren<WolfPackBoost>(true)), ("fireButton", root.transform.Find(controls + "FirebuttonContainer/FireButton").GetComponent<Button>()),
						("curve", AnimationCurve.Linear(0f, 0f, 1f, 1f)));
					break;
				case "TutorialAutoScan":
					// The tank has 1 health, and the final objective completes when the tank
					// switches off.
					var armor = TutTarget(root.transform, "Tank", new Vector3(-10f, GroundY + 1.5f, 80f), 1f);
					Build.Add<TutorialSlideManagerAutoScan>(t.gameObject, ("softBoostButtonControl", boosts), ("interactiveTutorialScreens", TutScreens(canvas, 2)), ("wolfPackTargets", soldiers),
						("fireAirStrikeButton", TutOff("FireAirStrikeArrow", canvas, typeof(Image))), ("scopeButton", TutOff("ScopeArrow", canvas, typeof(Image))),
						("firstObjective", TutObjective(goals, "Eliminate the enemy soldiers", 1, kills: 3, restartable: true)), ("finalObjective", TutObjective(goals, "Destroy the tank", 2, ends: true, on: new[] { armor.gameObject })),
						("objectiveObserver", t.GetComponent<Observer>()), ("tank", armor));
					break;
				case "TutorialPiercing":
				case "TutorialAirStrike":
					var outHouse = TutTarget(root.transform, "OutHouse", new Vector3(8f, GroundY + 1f, 95f));
					// The piercing and air strike tutorials share this field list and differ only
					// in the manager type. The list takes the first two soldiers as the one-bullet
					// pair and soldiers[2] as the target behind the outhouse, with two observers
					// under the tutorial object.
					var fields = new (string, object)[] { ("softBoostButtonControl", boosts), ("interactiveTutorialScreens", TutScreens(canvas, 3)),
						("firstObjective", TutObjective(goals, "Take out both soldiers with one bullet", 1, kills: 2, restartable: true)),
						("secondObjective", TutObjective(goals, "Take out the soldier behind the outhouse", 2, kills: 3, restartable: true)),
						("finalObjective", TutObjective(goals, "Complete the training", 3, ends: true, manual: true)), ("firstPiercingTargets", soldiers.Take(2).ToList()), ("finalPiercingTarget", soldiers[2]),
						("outHouseHealth", outHouse), ("objectiveObservers", new[] { Build.Object("FirstObserver", t, typeof(Observer)).GetComponent<Observer>(), Build.Object("SecondObserver", t, typeof(Observer)).GetComponent<Observer>() }) };
					if (scene == "TutorialPiercing")
						Build.Add<TutorialSlideManagerPiercing>(t.gameObject, fields);
					else
						Build.Add<TutorialSlideManagerAirStrike>(t.gameObject, fields);
					break;
				case "TutorialBoosts":
					var tut003 = Build.Object("Tutorial003", t, typeof(Observer));
					var ui = Ui("Tutorial003", canvas);
					// Tutorial 003 has its own UI subtree and two trucks of 1 health further down
					// the canyon.
					Build.Add<Tutorial003Manager>(tut003, ("interactiveTutorialScreens", TutScreens(ui.transform, 1)), ("airStrikeButton", BoostButton(0)), ("fireAirStrikeButton", TutOff("FireAirStrikeArrow", ui.transform, typeof(Image))),
						("vehicleHealth", TutTarget(root.transform, "Truck", new Vector3(-10f, GroundY + 1.5f, 80f), 1f)), ("marker", TutOff("Marker", ui.transform, typeof(Image))),
						("secondTarget", TutTarget(root.transform, "SecondTruck", new Vector3(-16f, GroundY + 1.5f, 90f), 1f)), ("tutorialObject", ui));
					// Arguments are evaluated left to right. The first TutArrow creates
					// canvas/Tutorial004 and the second reuses it, so the later canvas.Find for
					// tutorialObject finds it. Tutorial136 and Tutorial138 rely on the same order;
					// moving the Find before the arrows would find nothing and throw.
					Build.Add<Tutorial004Manager>(Build.Object("Tutorial004", t, typeof(Observer)), ("animatedArrowScan", TutArrow(canvas, "Tutorial004", "AutoScanArrow")), ("animatedArrowPiercing", TutArrow(canvas, "Tutorial004", "PiercingArrow")),
						("autoScanButton", BoostButton(1)), ("piercingButton", BoostButton(5)), ("tutorialObject", canvas.Find("Tutorial004").gameObject), ("softBoostActivation", activation));
					Build.Add<Tutorial136Manager>(Build.Object("Tutorial136", t, typeof(Observer)), ("animatedArrowWolfPack", TutArrow(canvas, "Tutorial136", "WolfPackArrow")), ("wolfPackButton", BoostButton(4)),
						("tutorialObject", canvas.Find("Tutorial136").gameObject), ("softBoostActivation", activation));
					Build.Add<Tutorial138Manager>(Build.Object("Tutorial138", t, typeof(Observer)), ("animatedArrowDamageBoost", TutArrow(canvas, "Tutorial138", "DamageBoostArrow")), ("damageBoostButton", BoostButton(2)),
						("tutorialObject", canvas.Find("Tutorial138").gameObject), ("softBoostActivation", activation));
					// Tutorial006 gets its manager with no fields set.
					Build.Object("Tutorial006", t, typeof(Tutorial006Manager));
					break;
			}
		}

		// the tutorial's object (with the observer the tutorials read) on the level's boost activation, so that it starts once the boosts it
		// lends are switched on; its canvas "Level/TutorialCanvas" and its objectives "Level/TutorialObjectives" (there from the start)
		static Transform TutorialObject(GameObject root, SoftBoostButtonControl boosts, out Transform canvas, out Transform objectives)
		{
			// The canvas and objectives are direct children of the root.
			canvas = Ui("TutorialCanvas", root.transform, typeof(Canvas)).transform;
			objectives = Build.Object("TutorialObjectives", root.transform).transform;
			// The control sits on the SoftBoostButtons canvas, so its parent is the activation
			// object itself.
			return Build.Object("Tutorial", boosts.transform.parent, typeof(Observer)).transform;
		}

		static GameObject TutOff(string name, Transform parent, params Type[] components)
		{
			// Builds a UI object and switches it off, so it stays hidden until the tutorial
			// activates it.
			var go = Ui(name, parent, components);
			go.SetActive(false);
			return go;
		}

		static GameObject TutHand(Transform canvas, string name) => TutOff(name, canvas, typeof(Image), typeof(Animator));

		/// <summary>
		/// Reuses the tutorial's group under the canvas if present and creates it otherwise, so
		/// several arrows share one group.
		/// </summary>
		static GameObject TutArrow(Transform canvas, string tutorial, string name) => Ui(name, (canvas.Find(tutorial) ?? Ui(tutorial, canvas).transform), typeof(Image));

		/// <summary>
		/// Names the screens Screen0 to Screen(count - 1); each starts inactive.
		/// </summary>
		static List<GameObject> TutScreens(Transform canvas, int count) => Enumerable.Range(0, count).Select(i => TutOff("Screen" + i, canvas, typeof(Image))).ToList();

		/// <summary>
		/// Builds count MenuPanel objects named Screen0 upward.
		/// </summary>
		static List<Menu> TutMenuScreens(Transform canvas, int count) => Enumerable.Range(0, count).Select(i => MenuPanel("Screen" + i, canvas)).ToList();

		// the narrator's lines: inactive Subtitle objects, each one line (KEY + index, a localization key) the tutorial switches on
		static List<GameObject> TutSubtitles(Transform canvas, string key, int count) => Enumerable.Range(0, count).Select(i =>
		{
			var go = TutOff("Subtitle" + i, canvas);
			// Each line stays up for three seconds.
			Build.Add<Subtitle>(go, ("subtitles", new List<SubtitlePart> { new SubtitlePart { textTag = key + i, timeToShow = 3f } }));
			return go;
		}).ToList();

		// a target the rifle damages: a box with a VehicleHealth, switched off when destroyed
		static VehicleHealth TutTarget(Transform parent, string name, Vector3 position, float health = 1f)
		{
			// A 2x2x2 box collider placed at a world position, with health 1 unless a value is
			// given.
			var go = Build.Object(name, parent, typeof(BoxCollider));
			go.transform.position = position;
			go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			return Serialized(Build.Add<VehicleHealth>(go, ("health", health)));
		}

		// an objective: started at once, by the tutorial (activated) or never; completed by KILLS kills, by the objects ON switching off,
		// or by the tutorial (manual); a restartable one also completes when a tutorial restarting the level marks it done
		static BaseObjective TutObjective(Transform parent, string text, int id, bool ends = false, bool manual = false, bool activated = false, int kills = 0, bool restartable = false, params GameObject[] on)
		{
			var go = Build.Object("Objective" + id, parent);
			// Only an objective that ends the game is worth stars: 3, against 0 for the others.
			var objective = Build.Add<BaseObjective>(go, ("objectiveId", id), ("completeEndsGame", ends), ("objectiveDescription", text), ("worthStars", ends ? 3 : 0));
			// "activated" means the tutorial activates the objective later: true adds manual
			// activation, and false starts the objective at once.
			if (activated)
				go.AddComponent<ManualObjectiveActivation>();
			else
				go.AddComponent<StartupObjectiveActivation>();
			if (manual)
				go.AddComponent<ManualObjectiveCompletion>();
			if (kills > 0)
				Build.Add<KillCountObjectiveCompletion>(go, ("killCount", kills));
			// With ON objects, all of them must switch off; the count equals their number, such as
			// two for TutorialVehicles' tank objective. A restartable objective without ON gets a
			// child Checkpoint as its single object.
			if (on.Length > 0 || restartable)
				Build.Add<ObjectStateObjectiveCompletion>(go, ("numObjectsToComplete", Math.Max(1, on.Length)), ("evaluationObjectArray", on.Length > 0 ? on : new[] { Build.Object("Checkpoint", go.transform) }));
			return objective;
		}
	}
}
