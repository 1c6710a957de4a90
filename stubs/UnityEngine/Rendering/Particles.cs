// Stand-in for UnityEngine (the Unity engine, not rebuilt): particle systems; they keep their values and play state, and draw nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constantMax; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value.constantMax; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem p) { ps = p; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.emissionRate; set => ps.emissionRate = value; }
            public MinMaxCurve rate { get => ps.emissionRate; set => ps.emissionRate = value; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem p) { ps = p; }
            public MeshRenderer meshRenderer { get => ps.shapeMeshRenderer; set => ps.shapeMeshRenderer = value; }
        }

        public float duration = 5f, startLifetime = 5f, startSize = 1f;
        public bool loop = true, playOnAwake = true, emissionEnabled = true;
        public int maxParticles = 1000;
        public MinMaxCurve emissionRate = 10f;
        public MeshRenderer shapeMeshRenderer;
        bool? playing;
        bool paused;
        float startTime;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public bool isPlaying
        {
            get
            {
                if (playing == null)
                {
                    if (!playOnAwake || !gameObject.activeInHierarchy) return false;
                    playing = true; startTime = Time.time;
                }
                // A non-looping system stops by the clock alone here, once duration plus start
                // lifetime have passed, whereas Unity stops it when its last particle dies.
                if (playing == true && !loop && Time.time - startTime > duration + startLifetime) playing = false;
                return playing.Value;
            }
        }
        public bool isStopped => !isPlaying && !paused;
        /// <summary>
        /// Estimates the count as emission rate times start lifetime, capped at maxParticles, where
        /// Unity reports the particles actually alive; for example, rate 10 and lifetime 5 give 50.
        /// </summary>
        public int particleCount => (isPlaying || paused) && emissionEnabled ? Mathf.Min(maxParticles, Mathf.CeilToInt(emissionRate.constantMax * startLifetime)) : 0;
        public bool IsAlive(bool withChildren = true) => isPlaying || paused;
        public void Play(bool withChildren = true) { foreach (var p in Family(withChildren)) { if (p.playing != true) p.startTime = Time.time; p.playing = true; p.paused = false; } }
        public void Stop(bool withChildren = true) { foreach (var p in Family(withChildren)) { p.playing = false; p.paused = false; } }
        /// <summary>
        /// Here Clear only drops the paused flag, whereas Unity's Clear removes all living
        /// particles.
        /// </summary>
        public void Clear(bool withChildren = true) { foreach (var p in Family(withChildren)) p.paused = false; }
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var p in Family(withChildren)) { p.startTime = (restart ? Time.time : p.startTime) - t; p.playing = false; p.paused = true; }
        }
        ParticleSystem[] Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
