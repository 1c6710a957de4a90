// The scene builders: one per scene name the game loads. Each creates the objects, children and components the scene holds and
// sets the inspector fields its scripts read, as a Unity scene file would. No game logic here. Each area's builders live in
// their own Scenes.*.cs file and hook in through the partial methods below.
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		public const string Boot = "Boot";

		public static void RegisterAll()
		{
			RegisterStart();
			RegisterMainMenu();
			RegisterChestOpening();
			RegisterSniperLevels();
			RegisterOtherMissions();
			RegisterTools();
		}

		static partial void RegisterStart();
		static partial void RegisterMainMenu();
		static partial void RegisterChestOpening();
		static partial void RegisterSniperLevels();
		static partial void RegisterOtherMissions();
		static partial void RegisterTools();

		// What other areas add to the MainMenu scene, once its menus exist (canvas: the scene's menu canvas).
		static partial void AddMainMenuDailies(GameObject canvas);
		static partial void AddMainMenuStores(GameObject canvas);
		static partial void AddMainMenuWarEffort(GameObject canvas);
		static partial void AddMainMenuDressing(GameObject canvas);
		static partial void AddMainMenuDebug(GameObject canvas);

		// What other areas add to a sniper-type level scene, once its common objects exist (root: the scene's level root).
		static partial void AddLevelObjectives(string scene, GameObject root);
		static partial void AddLevelCharacters(string scene, GameObject root);
		static partial void AddLevelVehicles(string scene, GameObject root);
		static partial void AddLevelBoosts(string scene, GameObject root);
		static partial void AddLevelEffects(string scene, GameObject root);
		static partial void AddLevelDebug(string scene, GameObject root);
	}
}
