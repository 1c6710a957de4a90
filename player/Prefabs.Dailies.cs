// Prefabs of the daily and chest area: the chest opening sparkle each chest instantiates.
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		static partial void RegisterDailies()
		{
			EngineHost.RegisterPrefab("Effects/ChestOpeningEffect", () => Build.Object("ChestOpeningEffect", null, typeof(ParticleSystem)));
		}
	}
}
