// The War Effort menu's prefabs: the heat map's continent particles and the lines' marker particle.
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		static partial void RegisterWarEffort()
		{
			EngineHost.RegisterPrefab(Scenes.WarEffortHeatMapPrefab, () => new GameObject("HeatMapParticle", typeof(ParticleSystem)));
			EngineHost.RegisterPrefab(Scenes.WarEffortMarkerPrefab, () => new GameObject("MarkerParticle", typeof(ParticleSystem)));
		}
	}
}
