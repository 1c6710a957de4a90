/*
 * Drives an anti-air gun effect. Awake instantiates tracer and air-burst particle systems as
 * children of the cannon and targets a Missile found in the scene. Start plays both systems, and
 * Update keeps the cannon facing the target while the burst drifts toward it. Fire and Stop start
 * or halt each system only when it is in the opposite state.
 */
namespace tactical.objects
{
    using System;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Serialization;
    using UnityEngine.EventSystems;
    using tactical.objects.vehicles.missile;

    using Random = UnityEngine.Random;
    using tactical.characters;

    public class AntiAirCannon : MonoBehaviour
    {
        [SerializeField]
        private Transform target;

        /// <summary>
        /// Replaces the target chosen in Awake. Update reads it every frame.
        /// </summary>
        public Transform Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
            }
        }

        [SerializeField]
        private ParticleSystem airExplosionParticleSystemPrefab;
        private ParticleSystem airExplosionParticleSystem;

        [SerializeField]
        private ParticleSystem tracerBulletsParticleSystemPrefab;
        private ParticleSystem tracerBulletsParticleSystem;

        private void Awake()
        {
            // The instances are made in Awake, which runs before any Start, so the Fire call in
            // Start finds them ready.
            airExplosionParticleSystem = Instantiate(airExplosionParticleSystemPrefab);
            // Parenting at zero local offset starts both effects at the cannon's origin and makes
            // them move with it.
            airExplosionParticleSystem.transform.parent = this.transform;
            airExplosionParticleSystem.transform.localPosition = Vector3.zero;
            airExplosionParticleSystem.transform.localRotation = Quaternion.identity;
            tracerBulletsParticleSystem = Instantiate(tracerBulletsParticleSystemPrefab);
            tracerBulletsParticleSystem.transform.parent = this.transform;
            tracerBulletsParticleSystem.transform.localPosition = Vector3.zero;
            tracerBulletsParticleSystem.transform.localRotation = Quaternion.identity;

            // FindObjectOfType returns a single active Missile, so only one is targeted when
            // several exist. With none, target keeps its Inspector value.
            Missile missile = FindObjectOfType<Missile>();
            if(missile)
            {
                target = missile.transform;
            }

        }

        void Start()
        {
            Fire();
        }

        public void Fire()
        {
            // The isStopped check avoids restarting an effect that is already playing. Play(true)
            // also plays child particle systems.
            if (tracerBulletsParticleSystem && tracerBulletsParticleSystem.isStopped)
            {
                tracerBulletsParticleSystem.Play(true);
            }
            if (airExplosionParticleSystem && airExplosionParticleSystem.isStopped)
            {
                airExplosionParticleSystem.Play(true);
            }

        }

        public void Stop()
        {

            if (tracerBulletsParticleSystem && tracerBulletsParticleSystem.isPlaying)
            {
                tracerBulletsParticleSystem.Stop(true);
            }
            if (airExplosionParticleSystem && airExplosionParticleSystem.isPlaying)
            {
                airExplosionParticleSystem.Stop(true);
            }
        }

        void Update()
        {
            this.transform.LookAt(target);
            if (airExplosionParticleSystem != null && target != null)
            {
                // Lerp by deltaTime * 5 closes a fraction of the gap each frame. At 100 fps that
                // is 0.01 * 5 = 5%, so the burst eases toward the target rather than snapping to
                // it.
                airExplosionParticleSystem.transform.position = Vector3.Lerp(airExplosionParticleSystem.transform.position, target.position, Time.deltaTime * 5);
            }
        }
    }
}
