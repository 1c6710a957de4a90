// The scene builders: one per scene name the game loads. Each creates the objects, children and components the scene holds and
// sets the inspector fields its scripts read, as a Unity scene file would. No game logic here.
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Scenes
	{
		public const string Boot = "Boot";

		public static void RegisterAll()
		{
			EngineHost.RegisterScene(Boot, BuildBoot);
		}

		static void BuildBoot()
		{
			var camera = Build.Object("Main Camera");
			camera.tag = "MainCamera";
		}
	}
}
