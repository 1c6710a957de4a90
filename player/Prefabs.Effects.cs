// Effect prefabs the scenes' effect components spawn: explosions with their camera shake and sound, shell impacts, debris, smoke and
// the tech-point projectile (the impact particles CommonParticlePool loads are in Prefabs.Mission.cs). Art is a blank placeholder.
using tactical.camera;
using tactical.misc;
using tactical.utility;
using UnityEngine;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		/// <summary>
		/// Each factory runs only when its prefab is built. Resources.Load inside a factory is
		/// looked up at that time too: ShellImpact gets the Smoke prefab registered here, Wreck
		/// gets Explosion, and TechpointProjectile gets TechpointHit.
		/// </summary>
		static partial void RegisterEffects()
		{
			EngineHost.RegisterPrefab("Effects/Explosion", () => FxWith<ParticleDestroy>(FxParticles("Explosion", 2f)));
			EngineHost.RegisterPrefab("Effects/ExplosionShake", () =>
				Build.Add<KillMe>(FxWith<CameraShakeActivation>(new GameObject("ExplosionShake")), ("lifeTime", 1f)).gameObject);
			EngineHost.RegisterPrefab("Effects/ExplosionSound", () =>
				Build.Add<KillMe>(FxWith<AudioSource>(new GameObject("ExplosionSound")), ("lifeTime", 3f)).gameObject);
			EngineHost.RegisterPrefab("Effects/Smoke", () => Build.Add<KillMeOutOfSight>(FxParticles("Smoke", 4f), ("lifeTime", 4f)).gameObject);
			// The shell impact spawns Smoke as its debris after 0.5 seconds and ends after 2
			// seconds.
			EngineHost.RegisterPrefab("Effects/ShellImpact", () => Build.Add<DeathAfterDeath2>(FxParticles("ShellImpact", 1f),
				("debri", Resources.Load("Effects/Smoke")), ("debriTimer", 0.5f), ("timer", 2f)).gameObject);
			EngineHost.RegisterPrefab("Effects/Wreck", () => Build.Add<DeathAfterDeath>(new GameObject("Wreck", typeof(MeshRenderer)),
				("debri", Resources.Load("Effects/Explosion")), ("timer", 3f)).gameObject);
			EngineHost.RegisterPrefab("Effects/TechpointHit", () => FxWith<DestroyParticleScript>(FxParticles("TechpointHit", 0.5f)));
			EngineHost.RegisterPrefab("Effects/TechpointProjectile", () => Build.Add<techpointProjectileMover>(FxParticles("TechpointProjectile", 1f),
				("moveSpeed", 8f), ("turnSpeed", 2f), ("proximityDistance", 0.5f), ("hitEffect", Resources.Load("Effects/TechpointHit"))).gameObject);
		}

		/// <summary>
		/// Names the object after the last path segment; a name with no '/' gives LastIndexOf -1,
		/// so +1 is 0 and the whole name is kept. Each system plays once for DURATION, with
		/// particles that live 0.5 seconds.
		/// </summary>
		static GameObject FxParticles(string name, float duration)
		{
			var go = new GameObject(name.Substring(name.LastIndexOf('/') + 1));
			var ps = go.AddComponent<ParticleSystem>();
			ps.duration = duration;
			ps.loop = false;
			ps.startLifetime = 0.5f;
			return go;
		}

		/// <summary>
		/// Returns the same object it was given, so calls chain, as in
		/// FxWith&lt;ParticleDestroy&gt;(FxParticles("Explosion", 2f)).
		/// </summary>
		static GameObject FxWith<T>(GameObject go) where T : Component
		{
			go.AddComponent<T>();
			return go;
		}
	}
}
