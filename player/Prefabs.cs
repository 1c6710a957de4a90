// The prefabs the game loads through Resources, registered under their paths. Art is a blank placeholder.
// Each area registers its prefabs in its own Prefabs.*.cs file through one of the partial methods below.
namespace Tactical.Player
{
	public static partial class Prefabs
	{
		public static void RegisterAll()
		{
			RegisterStart();
			RegisterMenu();
			RegisterDailies();
			RegisterStore();
			RegisterMission();
			RegisterObjectives();
			RegisterCharacters();
			RegisterVehicles();
			RegisterBoosts();
			RegisterOtherMissions();
			RegisterWarEffort();
			RegisterTools();
			RegisterEffects();
		}

		static partial void RegisterStart();
		static partial void RegisterMenu();
		static partial void RegisterDailies();
		static partial void RegisterStore();
		static partial void RegisterMission();
		static partial void RegisterObjectives();
		static partial void RegisterCharacters();
		static partial void RegisterVehicles();
		static partial void RegisterBoosts();
		static partial void RegisterOtherMissions();
		static partial void RegisterWarEffort();
		static partial void RegisterTools();
		static partial void RegisterEffects();
	}
}
