// The start's prefabs: the daily reward's unlock effects (OBBFileCheck tests for the first one to see that the game's resources are installed).
using tactical.utility;
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		static partial void RegisterStart()
		{
			foreach (var path in new[] { "Effects/DailyUnlockParticle", "Effects/DailyUnlockFinaleParticle" })
				EngineHost.RegisterPrefab(path, () =>
				{
					var go = Build.Object(path.Substring(path.IndexOf('/') + 1), null, typeof(ParticleSystem));
					Build.Add<KillMe>(go, ("lifeTime", 2f));
					return go;
				});
		}
	}
}
