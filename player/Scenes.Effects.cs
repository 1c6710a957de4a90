// Scene effects and small scene components: the menu's dressing (version text, fader, camera shake, tech-point
// target) and each sniper level's effects (camera shake curves, depth texture, HUD camera, lightmap references, night vision
// on the night level, moving props and artillery on the desert level).
using tactical.camera;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.effects;
using tactical.hud.sniper;
using tactical.misc;
using tactical.utility;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene names that AddLevelEffects checks to add night vision or the desert props.
		/// </summary>
		public const string NightLevel = "002SniperCityNight", PropsLevel = "001SniperDesertDay";

		static partial void AddMainMenuDressing(GameObject canvas)
		{
			var version = Build.Object("AppVersionText", canvas.transform, typeof(RectTransform), typeof(Text));
			version.AddComponent<ShowAppVersion>();
			// A fader is created only when the loaded scene has none; its full image starts
			// inactive.
			if (Object.FindObjectOfType<FullscreenFader>() == null)
				Build.Object("Image", Build.Object("FullscreenFader", null, typeof(Canvas), typeof(FullscreenFader)).transform, typeof(RectTransform), typeof(Image)).SetActive(false);
			Build.Object("Analytics", null, typeof(GetLevelNameForAnalytics));
			// Without an object tagged MainCamera the menu shake is skipped. Its amplitudes are 8
			// on x, 5 on y and 0 on z.
			if (GameObject.FindWithTag("MainCamera") is GameObject camera)
				Build.Add<MenuCameraShake>(camera, ("screenShakeX", FxShakeCurve(8f)), ("screenShakeY", FxShakeCurve(5f)), ("screenShakeZ", FxShakeCurve(0f)));
			// the tech points a level button's rank-up sends (techpointProjectileMover) fly to the object tagged "jas": the tech tree button
			var techTree = canvas.transform.Find("MissionMenu/TechTreeButton")?.gameObject ?? Build.Object("TechTreeButton", canvas.transform, typeof(RectTransform));
			techTree.tag = "jas";
			techTree.transform.localPosition = new Vector3(4f, -2f, 0f); // off the level map: the points fly there
		}

		/// <summary>
		/// Runs for each sniper level: camera depth, shake, lightmaps, HUD camera and enemy sniper
		/// rifles. The night and desert levels then get their own extras.
		/// </summary>
		static partial void AddLevelEffects(string scene, GameObject root)
		{
			var t = root.transform;
			var camera = GameObject.FindWithTag("MainCamera");
			if (camera != null)
				Build.Add<RenderDepthTexture>(camera, ("mode", DepthTextureMode.Depth));
			// Replaces the curves of an existing CameraShake with much smaller amplitudes (0.04
			// and 0.03, against 8 and 5 in the menu).
			if (t.Find("_CameraShake")?.GetComponent<CameraShake>() is CameraShake shake)
			{
				Build.Set(shake, "screenShakeX", FxShakeCurve(0.04f));
				Build.Set(shake, "screenShakeY", FxShakeCurve(0.03f));
				Build.Set(shake, "screenShakeZ", FxShakeCurve(0f));
			}
			// The manager is added only when missing, so a level that already has one does not get
			// a second.
			if (t.Find("_LightmapManager") is Transform lightmaps && lightmaps.GetComponent<LightmapManager>() == null)
				lightmaps.gameObject.AddComponent<LightmapManager>();
			// baked reference meshes: their lightmap slot is handed to the vehicles spawned later
			var refs = Build.Object("LightmapReferences", t);
			var tags = new[] { LightmapTag.TANK_BODY, LightmapTag.JEEP_BODY, LightmapTag.TRUCK_BODY };
			for (int i = 0; i < tags.Length; i++)
			{
				var go = Build.Object(tags[i].ToString(), refs.transform);
				var r = go.AddComponent<MeshRenderer>();
				r.lightmapIndex = 0;
				// All three share lightmap 0 at quarter scale, side by side: i = 0, 1 and 2 give
				// offsets (0, 0.5), (0.25, 0.5) and (0.5, 0.5).
				r.lightmapScaleOffset = new Vector4(0.25f, 0.25f, 0.25f * i, 0.5f);
				Build.Add<DynamicLightmapOwner>(go, ("type", tags[i]));
			}
			if (t.Find("_SniperHUD/HUDCanvas") is Transform hudCanvas)
				hudCanvas.gameObject.AddComponent<FindHudCamera>();
			// The true argument includes inactive snipers, so hidden ones are equipped as well.
			foreach (var sniper in root.GetComponentsInChildren<tactical.characters.sniper.SniperSoldierController>(true))
				FxSniperRifleHelper(sniper);
			if (scene == NightLevel && camera != null)
				AddNightVision(root, camera);
			if (scene == PropsLevel)
				AddMovingProps(t);
		}

		/// <summary>
		/// Adds the blur, the night-vision image effect and its toggle to the camera, then a warm
		/// body for every soldier and a car engine.
		/// </summary>
		static void AddNightVision(GameObject root, GameObject camera)
		{
			camera.AddComponent<MotionBlur>();
			Build.Add<GeneralFullscreenEffect>(camera, ("material", Resources.Load<Material>("Materials/NightVision")));
			var nightVision = camera.AddComponent<EnableDisableNightvision>();
			var warm = Resources.Load<Material>("Materials/ThermalWarm");
			foreach (var soldier in root.GetComponentsInChildren<SoldierBaseController>(true))
				FxWarm(Build.Object("Body", soldier.transform), warm);
			FxWarm(Build.Object("CarEngine", root.transform), warm).transform.position = new Vector3(10f, 0.5f, 70f);
			// the HUD's night-vision button calls the toggle, as its persistent onClick call does in the scene file
			var hud = root.GetComponentInChildren<SniperHud>(true);
			// The button field is private, so it is read by reflection. The listener is added only
			// when a HUD exists and that field holds a GameObject.
			if (hud != null && typeof(SniperHud).GetField("nightVisionButtonObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hud) is GameObject button)
				button.GetComponent<Button>().onClick.AddListener(nightVision.toggleNightvision);
		}

		/// <summary>
		/// The renderer's normal material is loaded under the object's own name, so "Body" loads
		/// Materials/Body and "CarEngine" loads Materials/CarEngine. Returning go lets the caller
		/// place it.
		/// </summary>
		static GameObject FxWarm(GameObject go, Material warm)
		{
			go.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/" + go.name);
			Build.Add<SwitchMaterialOnObjectWhenScoped>(go, ("scopedMaterial", warm));
			return go;
		}

		/// <summary>
		/// Builds the desert level's props under one Props object: a turbine, a helicopter wreck, a
		/// bird on waypoints, a sign, a bungee jumper, a sentry rifle and artillery.
		/// </summary>
		static void AddMovingProps(Transform level)
		{
			var props = Build.Object("Props", level).transform;
			var mill = Build.Object("WindTurbine", props);
			mill.transform.position = new Vector3(-40f, 0f, 120f);
			Build.Add<Rotateobject>(Build.Object("Blades", mill.transform, typeof(MeshRenderer)), ("speed", 45f));

			var wreck = Build.Object("HelicopterWreck", props);
			wreck.transform.position = new Vector3(25f, 0f, 90f);
			// The main rotor turns about up at 720 and the tail rotor about right at 1080.
			var main = Build.Add<RotateObject>(Build.Object("MainRotor", wreck.transform, typeof(MeshRenderer)), ("rotationSpeed", 720f), ("rotationAxis", Vector3.up));
			var tail = Build.Add<RotateObject>(Build.Object("TailRotor", wreck.transform, typeof(MeshRenderer)), ("rotationSpeed", 1080f), ("rotationAxis", Vector3.right));
			var blur = Build.Object("RotorBlur", wreck.transform, typeof(MeshRenderer));
			// The slow-down component receives both rotors and the blur together.
			Build.Add<SlowDownRotorsByTime>(wreck, ("Blurs", new[] { blur }), ("myPropellers", new[] { main, tail }), ("timeUntilSlowingDown", 5f));

			var bird = Build.Object("Bird", props, typeof(MeshRenderer));
			bird.transform.position = new Vector3(-20f, 30f, 80f);
			var path = new System.Collections.Generic.List<GameObject>();
			foreach (var p in new[] { new Vector3(-10f, 30f, 85f), new Vector3(0f, 32f, 90f), new Vector3(10f, 30f, 85f) })
			{
				// The number is taken before the add, so the names run BirdWaypoint1 to
				// BirdWaypoint3.
				var w = Build.Object("BirdWaypoint" + (path.Count + 1), props);
				w.transform.position = p;
				path.Add(w);
			}
			Build.Add<Floater>(bird, ("floatSpeed", 6f), ("turnSpeed", 2f), ("switchDistance", 2f), ("waypoints", path));

			var sign = Build.Object("SignCanvas", props, typeof(RectTransform), typeof(Canvas));
			sign.transform.position = new Vector3(5f, 3f, 40f);
			Build.Object("Text", sign.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>().text = "CHECKPOINT";
			Build.Add<Billboard>(sign, ("optimalDistance", 40f));

			var bridge = Build.Object("BungeeBridge", props);
			var start = Build.Object("CordStart", bridge.transform);
			start.transform.position = new Vector3(-15f, 20f, 70f);
			var end = Build.Object("Jumper", bridge.transform, typeof(MeshRenderer));
			end.transform.position = new Vector3(-15f, 8f, 70f);
			var rope = Build.Object("Rope", bridge.transform, typeof(LineRenderer));
			Build.Add<BungieCordScript>(bridge, ("ropeRenderer", rope.GetComponent<LineRenderer>()), ("cordStart", start), ("cordEnd", end));

			var sentry = Build.Object("Sentry", props, typeof(MeshRenderer));
			sentry.transform.position = new Vector3(12f, 0f, 50f);
			var aim = Build.Object("AimPoint", sentry.transform);
			aim.transform.position = new Vector3(0f, 1.6f, 0f);
			// Build.Add returns the component, so its transform places the rifle 1.4 above the
			// sentry's origin.
			Build.Add<RifleRotation>(Build.Object("Rifle", sentry.transform, typeof(MeshRenderer)), ("aimAtTransform", aim.transform)).transform.localPosition = new Vector3(0f, 1.4f, 0f);

			// Every Soldier2Controller in the level, inactive ones included, gets a hand and a
			// rifle.
			foreach (var soldier in level.GetComponentsInChildren<Soldier2Controller>(true))
				FxRifleHelper(soldier);

			// distant artillery: a shell lands now and then, shaking the camera a little
			var artillery = Build.Object("Artillery", props, typeof(AudioSource));
			artillery.transform.position = new Vector3(30f, 0f, 20f);
			var muzzle = Build.Object("Muzzle", artillery.transform);
			var impact = Build.Object("ImpactPoint", props);
			impact.transform.position = new Vector3(-30f, 0f, 150f);
			// Waits between 20 and 30 between shells, and every shell lands at the single impact
			// point.
			Build.Add<CameraShakeIntervall>(artillery, ("cameraShakeObject", Resources.Load("Effects/ExplosionShake")), ("effect", Resources.Load("Effects/Explosion")),
				("effectAnchor", muzzle), ("soundEffect", Resources.Load("Effects/ExplosionSound")), ("impactEffect", Resources.Load("Effects/ShellImpact")),
				("intervallMin", 20f), ("intervallMax", 30f), ("spawnPoints", new[] { impact.transform }));
		}

		// the rifle held in the right hand turns towards the soldier's look-at point when alerted
		static void FxRifleHelper(Soldier2Controller soldier)
		{
			// Builds a right hand offset from the soldier, a rifle in it and two attach points,
			// the left one 0.4 ahead along the rifle.
			var s = soldier.transform;
			var hand = Build.Object("RightHand", s);
			hand.transform.localPosition = new Vector3(0.3f, 1.3f, 0.2f);
			var rifle = Build.Object("Rifle", hand.transform, typeof(MeshRenderer));
			var rightAttach = Build.Object("RightHandAttach", rifle.transform);
			var leftAttach = Build.Object("LeftHandAttach", rifle.transform);
			leftAttach.transform.localPosition = new Vector3(0f, 0f, 0.4f);
			Build.Add<RifleRotationHelper>(soldier.gameObject, ("soldierController", soldier), ("rightHandTransform", hand.transform), ("leftHandAttachTransform", leftAttach.transform),
				("rightHandAttachTransform", rightAttach.transform), ("rifleTransform", rifle.transform), ("movementController", soldier.GetComponent<MovementController>()));
		}

		// the enemy sniper's rifle turns towards what he aims at
		static void FxSniperRifleHelper(tactical.characters.sniper.SniperSoldierController sniper)
		{
			// Uses an existing AssaultRifle child when there is one; Find returns null otherwise,
			// and a new Rifle object is made.
			var rifle = sniper.transform.Find("AssaultRifle") ?? Build.Object("Rifle", sniper.transform).transform;
			var hand = Build.Object("RightHand", sniper.transform);
			// The hand is placed at the rifle's world position rather than at a fixed offset.
			hand.transform.position = rifle.position;
			var leftAttach = Build.Object("LeftHandAttach", rifle);
			leftAttach.transform.localPosition = new Vector3(0f, 0f, 0.4f);
			Build.Add<SniperRifleRotationHelper>(sniper.gameObject, ("sniperController", sniper), ("rightHandTransform", hand.transform),
				("leftHandAttachTransform", leftAttach.transform), ("rifleTransform", rifle));
		}

		// one second of shake, looped by the shakers: an oscillation of the given amplitude
		static AnimationCurve FxShakeCurve(float a) => new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.125f, a), new Keyframe(0.375f, -a),
			new Keyframe(0.625f, a * 0.7f), new Keyframe(0.875f, -a * 0.7f), new Keyframe(1f, 0f));
	}
}
