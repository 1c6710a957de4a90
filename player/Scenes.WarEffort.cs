// The War Effort part of the MainMenu scene: the score server's client (NetworkManager, ClientHandelData), the weekly mission text
// (WarEffortDataLoader), the War Effort menu (continent buttons, heat map, lines, start button, support/leaderboard panels) and the
// weekly mission pop-ups' contents.
using System.Linq;
using System.Reflection;
using tactical.menu;
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Reordering this list changes the enum value each continent gets, because the loop casts
		/// each index to CurrentUnderdog for myContinent. Each name also names a child object and
		/// forms the level asset path "WarEffort/WarEffort &lt;name&gt;".
		/// </summary>
		public static readonly string[] WarEffortContinents = { "Africa", "Asia", "Australia", "Europe", "NorthAmerica", "SouthAmerica" };
		/// <summary>
		/// Resources paths. The marker prefab is loaded once and shared by all six line objects,
		/// and the heat map controller takes the ParticleSystem from the heat map prefab.
		/// </summary>
		public const string WarEffortMarkerPrefab = "WarEffort/MarkerParticle", WarEffortHeatMapPrefab = "WarEffort/HeatMapParticle";

		/// <summary>
		/// Reads a MenuManager instance field by name through reflection, whether public or not. A
		/// missing field makes GetField return null, so the call throws. A field of another type
		/// makes the cast throw.
		/// </summary>
		static T MenuField<T>(MenuManager manager, string field) where T : class =>
			(T)typeof(MenuManager).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(manager);

		/// <summary>
		/// Needs a MenuManager on the canvas whose WarEffortMenu, StartMenu, TopMenu and two weekly
		/// pop-up fields are already set, since each is read and then used directly.
		/// </summary>
		static partial void AddMainMenuWarEffort(GameObject canvas)
		{
			var manager = canvas.GetComponent<MenuManager>();
			Build.Add<ClientHandelData>(Build.Object("NetworkManager", null, typeof(NetworkManager)));

			// WarEffortButton finds its menu by the name it has in the game's scene
			var menu = MenuField<Menu>(manager, "WarEffortMenu");
			menu.name = "War Effort";
			var group = menu.GetComponent<CanvasGroup>();
			var panel = UI("Panel", menu.transform);
			var handlerObject = UI("WarEffortHandler", panel.transform);
			var underdog = handlerObject.AddComponent<UnderdogCalculator>();

			var support = UI("SupportPanel", handlerObject.transform);
			var missionText = MmLabel("MissionText", support.transform);
			// The flavor text is a format string with three placeholders, {0} to {2}.
			Build.Add<WarEffortDataLoader>(support, ("WarEffortMissionFlavorText", "{0} of {1} enemies killed this week (week {2}). Join the War Effort!"),
				("WarEffortMissionText", missionText));
			var global = UI("GlobalPanel", handlerObject.transform);
			var regional = UI("RegionalPanel", handlerObject.transform);
			var personal = UI("PersonalPanel", handlerObject.transform);
			// Only the global and regional panels get a leaderboard handler; the personal panel
			// gets none here.
			Build.Add<LeaderBoardPanelHandler>(global, ("targetLeaderboard", LeaderBoardHandler.LeaderboardType.LEADERBOARD_GLOBAL));
			Build.Add<LeaderBoardPanelHandler>(regional, ("targetLeaderboard", LeaderBoardHandler.LeaderboardType.LEADERBOARD_REGION));
			var panels = new[] { support, global, regional, personal };
			foreach (var p in panels)
			{
				// Only the support panel starts visible. Each panel gets a tab named by replacing
				// "Panel" with "Tab", for example SupportTab. Each foreach iteration has its own
				// p, so each tab shows its own panel and hides the other three.
				p.SetActive(p == support);
				MmButton(p.name.Replace("Panel", "Tab"), handlerObject.transform, () => { foreach (var q in panels) q.SetActive(q == p); });
			}

			// One reticle and one start button are shared by every continent button.
			var reticle = UI("LevelSelectReticle", panel.transform, typeof(Image));
			var startButton = MmButton("StartButton", panel.transform, null);
			var map = UI("Map", panel.transform);
			var heatMap = UI("HeatMap", map.transform);
			var lines = UI("Lines", map.transform);
			var marker = Resources.Load<GameObject>(WarEffortMarkerPrefab);
			// Both arrays use the same index as WarEffortContinents, so element i of each belongs
			// to the same continent.
			var meshes = new MeshRenderer[WarEffortContinents.Length];
			var lineRenderers = new LineRenderer[WarEffortContinents.Length];
			for (int i = 0; i < WarEffortContinents.Length; i++)
			{
				string continent = WarEffortContinents[i];
				var go = UI(continent, map.transform, typeof(Image), typeof(Animator), typeof(BoxCollider));
				meshes[i] = Build.Object("Mesh", go.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
				// The level info array holds one element. If the asset is missing, Resources.Load
				// returns null and that element is null.
				var button = Build.Add<WarEffortButton>(go, ("levelInfoScriptableObject", new[] { Resources.Load<LevelInfoScriptableObject>("WarEffort/WarEffort " + continent) }),
					("myContinent", (CurrentUnderdog)i), ("ContinentOutLine", UI("Outline", go.transform, typeof(Image)).GetComponent<Image>()),
					("levelSelectReticle", reticle), ("startButton", startButton.gameObject), ("canvasGroup", group));
				go.AddComponent<Button>().onClick.AddListener(button.ButtonClicked);
				var line = UI(continent + "Line", lines.transform, typeof(LineRenderer), typeof(UnityEngine.UI.Extensions.UILineRenderer));
				Build.Add<UILinerendererWarEffort>(line, ("canvasGroup", group), ("markerParticle", marker), ("continent", go.transform));
				lineRenderers[i] = line.GetComponent<LineRenderer>();
			}
			// Created after the loop so that lineRendererArray is already filled for all six
			// continents.
			var handler = Build.Add<WarEffortHandler>(handlerObject, ("SupportPanel", support), ("GlobalPanel", global), ("RegionalPanel", regional),
				("PersonalPanel", personal), ("underdogCalculator", underdog), ("lineRendererArray", lineRenderers));
			// Wired here and not at creation, because the handler exists only from the line above.
			startButton.onClick.AddListener(handler.StartLevel);
			// The list of continent systems starts empty, and the continent meshes follow
			// WarEffortContinents order.
			Build.Add<WarEffortHeatMapParticleController>(heatMap, ("particleSystem", Resources.Load<GameObject>(WarEffortHeatMapPrefab).GetComponent<ParticleSystem>()),
				("listOfContinents", new System.Collections.Generic.List<ParticleSystem>()), ("continentMeshes", meshes.ToList()), ("canvasGroup", group),
				("lowEncounterEmissionRate", 0.5f));

			// the start menu's way in: opens the menu (with the top bar, as on the way back from a War Effort level) and its transition effect
			var effect = UI("WarEffortEffect", canvas.transform);
			var effectParts = UI("Effect", effect.transform);
			Build.Add<WarEffortEffectScript>(effect, ("parentsToDisable", effectParts),
				("backgroundImageWithAnimation", UI("Background", effectParts.transform, typeof(Image), typeof(Animator))),
				("gridImageWithAnimation", UI("Grid", effectParts.transform, typeof(Image), typeof(Animator))));
			MmButton("WarEffortButton", MenuField<Menu>(manager, "StartMenu").transform, () =>
			{
				manager.WarEffortButtonClicked();
				// The effect component is looked up at click time on the effect object built just
				// above.
				effect.GetComponent<WarEffortEffectScript>().OnClicked();
				manager.ShowMenu(menu);
				manager.ShowTopMenu(MenuField<TopMenu>(manager, "TopMenu"));
			});

			// Each weekly pop-up menu gets a MessageText label with fixed text.
			foreach (var (field, message) in new[] { ("popUpWeeklyMissionWinMenu", "The War Effort reached last week's goal!"),
				("popUpWeeklyMissionLoseMenu", "The War Effort missed last week's goal.") })
				MmLabel("MessageText", MenuField<Menu>(manager, field).transform, message);
		}
	}
}
