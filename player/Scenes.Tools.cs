// Debug panels and developer tools: the resources panel and menu-side tools in MainMenu, the level-side tools in every level
// (`DebugCanvas`), and the `LevelTools` scene holding the level-building and screen-layout tools. Tools that a developer switches
// on in the editor sit on inactive objects here and a button switches them on.
using System;
using System.Collections.Generic;
using System.Reflection;
using tactical;
using tactical.camera;
using tactical.debug.scenecommands;
using tactical.menu;
using tactical.misc;
using tactical.utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// The same name registers the scene builder and is passed back to AddLevelDebug at the end
		/// of BuildLevelTools.
		/// </summary>
		public const string LevelTools = "LevelTools";
		/// <summary>
		/// Scene paths looked up in the build settings; a scene not in the build gives a negative
		/// index and is left out of the thumbnail list, while the first entry also fixes where the
		/// scene-command range starts.
		/// </summary>
		public static readonly string[] ToolLevelScenes = { "001SniperDesertDay", "002SniperCityNight", "003SniperMinigunCanyon", "004SniperWaveWinterDayEA", "005GunshipValley", "006MissileHarbor", "007PredatorMountain" };

		static partial void RegisterTools() => EngineHost.RegisterScene(LevelTools, BuildLevelTools);

		/// <summary>
		/// onClick takes a UnityAction, so the Action is wrapped in a lambda rather than converted.
		/// </summary>
		static Button ToolButton(string name, Transform parent, Action onClick)
		{
			var go = Build.Object(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
			go.GetComponent<Button>().onClick.AddListener(() => onClick());
			return go.GetComponent<Button>();
		}

		/// <summary>
		/// The object is deactivated before its components are added, so their Awake and OnEnable
		/// wait until a tool button calls SetActive(true).
		/// </summary>
		static GameObject ToolInactive(string name, params Type[] components)
		{
			var go = Build.Object(name);
			go.SetActive(false);
			foreach (var type in components)
				go.AddComponent(type);
			return go;
		}

		static partial void AddMainMenuDebug(GameObject canvas)
		{
			// Each button calls one ResourceDebugHelper method; the fixed amounts 1000 and 5 are
			// what the add buttons grant per press.
			var panel = Build.Object("DebugPanel", canvas.transform, typeof(RectTransform));
			var helper = panel.AddComponent<ResourceDebugHelper>();
			ToolButton("AddResourcesButton", panel.transform, () => helper.GainAllKindsOfResources(1000));
			ToolButton("AddSoftboostsButton", panel.transform, () => helper.GainSoftboost(5));
			ToolButton("LevelUpButton", panel.transform, helper.LevelUp);
			ToolButton("RefillEnergyButton", panel.transform, helper.RefillEnergy);
			ToolButton("UnlockAllLevelsButton", panel.transform, helper.UnlockAllLevels);
			ToolButton("SaveDataButton", panel.transform, helper.SaveData);
			ToolButton("ClearCloudDataButton", panel.transform, helper.ClearCloudData);
			ToolButton("ClearLocalDataButton", panel.transform, helper.ClearLocalData);
			ToolButton("ResetOffersButton", panel.transform, helper.ResetAllOffers);
			Build.Object("DebugMenu", canvas.transform, typeof(RectTransform), typeof(DebugMenuChecker));

			// The Text is built before UILog is added so the uiText field can be filled in the
			// same call; the button only ever shows the log and never hides it.
			var log = ToolInactive("UILog", typeof(RectTransform), typeof(Canvas));
			Build.Add<UILog>(log, ("uiText", Build.Object("Text", log.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>()));
			ToolButton("ShowLogButton", panel.transform, () => log.SetActive(true));
			Build.Object("PlayerMovementWatcher", null, typeof(PlayerMovementWatcher));

			// Collects the build indexes of the listed scenes that exist, in list order; for
			// example, if the first two scenes are at indexes 3 and 4 and the third is missing,
			// levels becomes [3, 4].
			var levels = new List<int>();
			foreach (var scene in ToolLevelScenes)
				if (SceneUtility.GetBuildIndexByScenePath(scene) is int i && i >= 0)
					levels.Add(i);
			var thumbnails = ToolInactive("LevelThumbnailTool");
			Build.Add<CameraTakeScreenShot>(thumbnails, ("useSpecificIndexes", true), ("specificIndexes", levels));
			ToolButton("LevelThumbnailsButton", panel.transform, () => thumbnails.SetActive(true));

			// the scene commands run over the first run of consecutive level scenes in the build order
			int first = SceneUtility.GetBuildIndexByScenePath(ToolLevelScenes[0]), last = first;
			while (levels.Contains(last + 1))
				last++;
			var commands = ToolInactive("SceneCommandTool");
			// The command array holds one command, the EvaluateReferencesCommand added to the same
			// inactive object.
			var count = commands.AddComponent<EvaluateReferencesCommand>();
			Build.Add<RunCommandOnScenes>(commands, ("commandArray", new BaseSceneCommand[] { count }), ("buildSettingsStartIndex", first), ("buildSettingsEndIndex", last));
			ToolButton("SceneCommandsButton", panel.transform, () => commands.SetActive(true));
		}

		static partial void AddLevelDebug(string scene, GameObject root)
		{
			// The canvas and screenshot camera are created at the scene root, not under the level
			// root passed in.
			var canvas = Build.Object("DebugCanvas", null, typeof(RectTransform), typeof(Canvas));
			var screenshot = canvas.AddComponent<ScreenshotScript>();
			ToolButton("ScreenshotButton", canvas.transform, screenshot.TakeScreenshot);
			var camera = Build.Object("ScreenshotCamera", null, typeof(Camera), typeof(ScreenshotCamera));
			// A disabled Camera does not render on its own each frame.
			camera.GetComponent<Camera>().enabled = false;

			var tags = ToolInactive("SaveObjectiveTags", typeof(SaveObjectiveTags));
			ToolButton("ObjectiveTagsButton", canvas.transform, () => tags.SetActive(true));
			var validator = ToolInactive("InteractiveObjectValidator", typeof(InteractiveObjectValidator));
			ToolButton("ValidateButton", canvas.transform, () => validator.SetActive(true));

			// the FPS panel PauseGame toggles (ToggleFPS), or that the button toggles where the scene has no pause menu
			var fps = Build.Object("FPSPanel", canvas.transform, typeof(RectTransform));
			Build.Add<FPSCounter>(fps, ("fpsCounterText", Build.Object("Text", fps.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>()),
				("FPSWarning", Build.Object("FPSWarning", fps.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>()));
			// The panel is hidden only after its FPSCounter and children exist, so it starts off
			// until toggled.
			fps.SetActive(false);
			// Passing true includes inactive children, so a pause menu that starts hidden is still
			// found and given this panel.
			var pause = root.GetComponentInChildren<PauseGame>(true);
			if (pause != null)
				Build.Set(pause, "FPSPanel", fps);
			// With a pause menu the button goes through ToggleFPS, which now holds this panel;
			// without one it flips the panel's active state directly.
			ToolButton("FPSButton", canvas.transform, () => { if (pause != null) pause.ToggleFPS(); else fps.SetActive(!fps.activeSelf); });
		}

		/// <summary>
		/// A flat square in the XZ plane centred on the origin, with side SIZE; for size 2 the
		/// corners are at ±1, split into triangles 0-1-2 and 0-2-3, with no normals or UVs set.
		/// </summary>
		static Mesh ToolQuad(float size)
		{
			float h = size / 2f;
			return new Mesh { vertices = new[] { new Vector3(-h, 0f, -h), new Vector3(-h, 0f, h), new Vector3(h, 0f, h), new Vector3(h, 0f, -h) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
		}

		/// <summary>
		/// The position is local, so it is relative to PARENT, or a world position when PARENT is
		/// null.
		/// </summary>
		static GameObject ToolPlaced(string name, Transform parent, Vector3 position, params Type[] components)
		{
			var go = Build.Object(name, parent, components);
			go.transform.localPosition = position;
			return go;
		}

		static void BuildLevelTools()
		{
			var camera = ToolPlaced("Main Camera", null, new Vector3(0f, 5f, -20f), typeof(Camera));
			camera.tag = "MainCamera";
			var portrait = Build.Object("PortraitCamera", null, typeof(Camera));
			// This camera draws only to the left half of the screen (x 0 to 0.5, full height).
			portrait.GetComponent<Camera>().rect = new Rect(0f, 0f, 0.5f, 1f);
			portrait.AddComponent<GetRatioAndSetFov>();
			var root = Build.Object("LevelTools");

			// level tiles: one layer whose two tile prefabs chain at their anchors
			var layer = new LevelTileLayer();
			// The layer's name is set through Build.Set; its two prefabs go into LayerPrefabs in
			// the order the controller uses them.
			Build.Set(layer, "name", "Road");
			layer.LayerPrefabs.Add(Resources.Load<GameObject>("LevelTools/RoadTileA"));
			layer.LayerPrefabs.Add(Resources.Load<GameObject>("LevelTools/RoadTileB"));
			var tiles = Build.Add<LevelTileController>(Build.Object("LevelTiles", root.transform), ("loopTilePrefabs", true), ("layers", new[] { layer }));

			var rocks = Build.Object("CombinedRocks", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
			// Three rocks at x 0, 4 and 8, each with its own 2-unit quad; CombineMeshes is added
			// only after the children exist.
			for (int i = 0; i < 3; i++)
				ToolPlaced("Rock" + (i + 1), rocks.transform, new Vector3(i * 4f, 0f, 0f), typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>().sharedMesh = ToolQuad(2f);
			rocks.AddComponent<CombineMeshes>();

			var crate = ToolPlaced("Crate", root.transform, new Vector3(5f, 1f, 5f), typeof(BoxCollider), typeof(DrawBoxCorners));
			crate.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			Build.Add<DrawTransformForward>(ToolPlaced("SpawnPoint", root.transform, new Vector3(0f, 0f, -5f)), ("raylength", 5f));

			var ground = ToolPlaced("Ground", root.transform, Vector3.zero, typeof(BoxCollider));
			// The ground is tilted 20 degrees about z; the probe above it, turned 90 degrees about
			// x so its forward points down, meets that slope.
			ground.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
			ground.GetComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
			var probe = ToolPlaced("NormalProbe", root.transform, new Vector3(0f, 10f, 0f));
			probe.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			Build.Add<TestNormalVectorScript>(probe, ("debugObject", Resources.Load<GameObject>("LevelTools/NormalMarker")));

			var dome = ToolPlaced("Dome", root.transform, new Vector3(-10f, 0f, 10f), typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider));
			dome.GetComponent<MeshFilter>().sharedMesh = ToolQuad(6f);
			// Kept so the InvertNormalsButton can call Execute on the dome's quad.
			var invert = dome.AddComponent<InvertMeshNormals>();

			var cables = Build.Object("Cables", root.transform);
			var pylons = new List<GameObject>();
			for (int i = 0; i < 2; i++)
			{
				// Two pylons 30 units apart along z at height 10, each with anchors one unit to
				// its left and right.
				var pylon = ToolPlaced("Pylon" + (i + 1), cables.transform, new Vector3(20f, 10f, i * 30f));
				ToolPlaced("AnchorLeft", pylon.transform, new Vector3(-1f, 0f, 0f));
				ToolPlaced("AnchorRight", pylon.transform, new Vector3(1f, 0f, 0f));
				pylons.Add(pylon);
			}
			// The LineRenderer comes from the Cable prefab asset in Resources, not from an object
			// in this scene.
			var cable = Serialized(Build.Add<CableScript>(cables, ("lineRenderer", Resources.Load<GameObject>("LevelTools/Cable").GetComponent<LineRenderer>()), ("pylonList", pylons)));

			// HUD items kept at the screen's corners by the HUD camera's view
			var hudCamera = Build.Object("HudCamera", null, typeof(Camera)).GetComponent<Camera>();
			// HUDItem is a non-public nested type, so the array is made by reflection and each
			// item through Activator.CreateInstance with nonPublic set to true.
			var itemType = typeof(HUDPositioner).GetNestedType("HUDItem", BindingFlags.NonPublic);
			var items = Array.CreateInstance(itemType, 2);
			foreach (var (i, name, anchor, offset) in new[] { (0, "ScoreDisplay", "UpperLeft", new Vector3(1f, -1f, 0f)), (1, "AmmoDisplay", "LowerRight", new Vector3(-1f, 1f, 0f)) })
			{
				var item = Activator.CreateInstance(itemType, true);
				// Each HUD item is a child of the HUD camera, 10 units in front of it.
				Build.Set(item, "hudItem", ToolPlaced(name, hudCamera.transform, new Vector3(0f, 0f, 10f)).transform);
				// The enum type is read from the anchor field so the anchor name can be parsed
				// into it.
				Build.Set(item, "anchor", Enum.Parse(itemType.GetField("anchor").FieldType, anchor));
				Build.Set(item, "offset", offset);
				items.SetValue(item, i);
			}
			Build.Add<HUDPositioner>(Build.Object("HUD", root.transform), ("hudCamera", hudCamera), ("hudItems", items));

			var effect = Build.Object("UnlockEffect", root.transform);
			// GetRatio is set as tier 5 and given the three particle systems built under the
			// effect.
			Build.Add<GetRatio>(effect, ("isTier5", true), ("particleMain", Build.Object("Main", effect.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()),
				("particleSparks", Build.Object("Sparks", effect.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()),
				("particleSquare", Build.Object("Square", effect.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>()));

			var canvas = Build.Object("Canvas", null, typeof(RectTransform), typeof(Canvas));
			// Each press asks the tile controller for three more tiles.
			ToolButton("AddTilesButton", canvas.transform, () => tiles.AddTilesManually(3));
			ToolButton("ClearTilesButton", canvas.transform, tiles.Clear);
			ToolButton("InvertNormalsButton", canvas.transform, invert.Execute);
			ToolButton("ConnectCablesButton", canvas.transform, cable.ConnectTheCables);
			var grid = Build.Object("Grid", canvas.transform, typeof(RectTransform));
			grid.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 600f);
			grid.AddComponent<GridLayoutGroup>().spacing = new Vector2(10f, 10f);
			grid.AddComponent<DynamicGrid>();
			var level = Build.Object("LevelButton", canvas.transform, typeof(RectTransform), typeof(Image));
			level.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 100f);
			// One arrow for each of two directions on the 200 x 100 level button, each positioned
			// by its own LevelArrowAutoPositioning.
			foreach (var arrow in new[] { Arrow.Right, Arrow.Down })
			{
				var go = Build.Object("Arrow" + arrow, level.transform, typeof(RectTransform), typeof(Image));
				go.GetComponent<RectTransform>().sizeDelta = new Vector2(40f, 40f);
				Build.Add<LevelArrowAutoPositioning>(go, ("arrowType", arrow));
			}

			// Nothing built in this scene has a PauseGame, so here the FPS button toggles its
			// panel directly.
			AddLevelDebug(LevelTools, root);
		}
	}
}
