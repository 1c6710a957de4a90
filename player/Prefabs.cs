// The prefabs the game loads through Resources, registered under their paths. Art is a blank placeholder.
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		public static void RegisterAll()
		{
		}
	}
}
