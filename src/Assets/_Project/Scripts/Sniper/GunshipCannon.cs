/*
 * Runs one gunship cannon. Fire casts a ray forward up to 1000 units and queues a DelayedShot
 * whose timer is the hit distance divided by projectileSpeed; it also launches a pooled visual
 * projectile along the same direction. Each Update ticks those timers down. When one expires,
 * Update spawns a pooled impact effect, plays the impact sound, alerts enemy-team targets in
 * range, and damages soldiers and vehicles inside the blast sphere, scaled by distance.
 * targetPositions and removeIndex are created in the subclasses' Awake, so Update relies on a
 * subclass having run it first.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode;
using tactical.sound;
using UnityStandardAssets.CrossPlatformInput;
using tactical.gamemode.sniper;
using System.Collections.Generic;
using tactical.characters.soldier2;
using tactical.characters;
using tactical.characters.sniper;
using tactical.misc;
using tactical.objects.vehicles;

namespace tactical.objects.weapons
{
    public class GunShipCannon : MonoBehaviour
    {
        /// <summary>
        /// Selects which tech tables scale rate of fire and blast radius, and which shot counter
        /// Fire increments; only MM25 gets the gatling start, run and stop sounds.
        /// </summary>
        [SerializeField]
        protected GunshipCannonType gunType;
        /// <summary>
        /// Base cooldown in seconds. It also sizes both pools in Start as 10 / timeBetweenShots,
        /// truncated, so 0.5 gives 20 objects and 0.3 gives 33.
        /// </summary>
        [SerializeField]
        protected float timeBetweenShots = .5f;
        /// <summary>
        /// Sets both the impact delay and the visual projectile's speed, but only the visual speed
        /// is clamped, to 10..800.
        /// </summary>
        [SerializeField]
        protected float projectileSpeed = 200f;
        [SerializeField]
        protected float damageAmount = 1f;
        /// <summary>
        /// Base radius of the damage sphere. Update widens it for 40mm and 105mm, and it is also
        /// the upper clamp of the falloff divisor.
        /// </summary>
        [SerializeField]
        protected float damageArea = 10f;
        [SerializeField]
        protected float alertRange = 100f;
        /// <summary>
        /// Written to the main camera in Activate and exposed read-only through FOV.
        /// </summary>
        [SerializeField]
        protected float cameraFov = 10;
        [SerializeField]
        protected GameObject particleImpact;
        [SerializeField]
        protected GameObject projectileEffect;
        [SerializeField]
        protected string fireSound = string.Empty;
        [SerializeField]
        protected string impactSound = string.Empty;
        [SerializeField]
        protected float soundVolumeFire = 1f;
        [SerializeField]
        protected float soundVolumeImpact = 1f;
        [SerializeField]
        protected Image weaponHud;
        [SerializeField]
        protected Text uiText;

        public float FOV { get { return cameraFov; } }


        /// <summary>
        /// Spin-up lock that StartFire sets for the 25mm; Fire does nothing while it is positive.
        /// </summary>
        protected float fireDelay;
        /// <summary>
        /// Cooldown after each shot. While it is positive, Update dims the weapon's text to 15%
        /// alpha.
        /// </summary>
        protected float fireTimer;
        /// <summary>
        /// Gates only touch firing on Android and iPhone in Update; Fire itself does not check it.
        /// </summary>
        protected bool activated;
        /// <summary>
        /// Shots that have been fired but whose impact has not been resolved yet.
        /// </summary>
        protected List<DelayedShot> targetPositions;
        /// <summary>
        /// Indices of shots that expired this frame, in ascending order because they are added in
        /// loop order.
        /// </summary>
        protected List<int> removeIndex;
        protected AudioSource fireBackgroundSoundSource;
        protected Camera coldCamera;
        protected Camera heatCamera;
        protected GunshipSoundController gunshipSoundController;
        protected GunshipMissionTracker missionTracker;
        protected GameObjectPool impactPool;
        protected GameObjectPool projectilePool;

        /// <summary>
        /// Each pool is given an instantiated copy of its prefab as its template.
        /// </summary>
        void Start()
        {
            impactPool = gameObject.AddComponent<GameObjectPool>();
            impactPool.Init(Instantiate(particleImpact), (int)(10f / timeBetweenShots));
            projectilePool = gameObject.AddComponent<GameObjectPool>();
            projectilePool.Init(Instantiate(projectileEffect), (int)(10f / timeBetweenShots));
        }
        void Update()
        {
            // Both timers keep falling below zero while idle, which is harmless because Fire only
            // tests for <= 0.
            fireDelay -= Time.deltaTime;
            fireTimer -= Time.deltaTime;
            if (fireTimer > 0f)
            { 
                uiText.color = new Color(uiText.color.r, uiText.color.g, uiText.color.b, .15f);             
            }
            else
                uiText.color = new Color(uiText.color.r, uiText.color.g, uiText.color.b, 1f);

            // For touch or virtual control fire!
            if ( Application.platform == RuntimePlatform.Android ||
                 Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if(CrossPlatformInputManager.GetButton("Fire1"))
                {
                    if(activated)
                        Fire();
                }
            }

            // A local copy shadows the field so the upgrade is applied fresh each frame rather
            // than compounding. For example, a base of 10 with a table value of 0.5 gives 15.
            float damageArea = this.damageArea;
            if (gunType == GunshipCannonType.MM40)
            {
                damageArea = this.damageArea + this.damageArea * TechModifiers.areamDamageGunShip[GamePlayerStats.Tech40mmAOE];
            }
            else if (gunType == GunshipCannonType.MM105)
            {
                damageArea = this.damageArea + this.damageArea * TechModifiers.areamDamageGunShip[GamePlayerStats.Tech105mmAOE];
            }
            for (int i = 0; i < targetPositions.Count; ++i)
            {
                targetPositions[i].timer -= Time.deltaTime;
                if (targetPositions[i].timer <= 0f)
                {
                    GameObject impact = impactPool.GetPooledObj();
                    impact.transform.position = targetPositions[i].position;
                    impact.transform.rotation = targetPositions[i].rotation;
                    SoundManager.instance.PlaySound(impactSound, soundVolumeImpact, targetPositions[i].position, 1000f, 128);
                    tactical.gamemode.sniper.GameHelpers.AlertTargetsInRange(null, targetPositions[i].position, alertRange, TeamIdentifier.Team.TEAM_ENEMY);

                    // The index is recorded instead of removed here, because removing during the
                    // forward loop would shift later shots and skip one.
                    removeIndex.Add(i);

                    // Makes sure a soldier with several body-part colliders in the sphere is
                    // damaged only once per impact through the BodyPart path. The direct
                    // Soldier2Controller branch neither checks nor adds to this set.
                    HashSet<InteractiveObject> damagedObjects = new HashSet<InteractiveObject>();

                    Soldier2Controller soldier2Controller;
                    BodyPart bodyPart;
                    SniperSoldierController sniperController;
                    Collider[] hitColliders = Physics.OverlapSphere(targetPositions[i].position, damageArea);
                    bool gotFriendly = false;
                    for (int c = 0; c < hitColliders.Length; ++c)
                    {                   
                        // Only colliders tagged Enemy or Friendly take soldier damage, and
                        // friendly targets take the same amount.
                        bool hitFriendly = hitColliders[c].gameObject.tag == "Friendly";
                        if (hitColliders[c].gameObject.tag == "Enemy" || hitFriendly)
                        {
                            GameObject enemyCollider = hitColliders[c].GetComponent<Collider>().gameObject;
                            soldier2Controller = enemyCollider.GetComponent<Soldier2Controller>();
                            bodyPart = enemyCollider.GetComponent<BodyPart>();

                            // Distance is measured to the collider's transform, divided by 10, and
                            // clamped to at least 1. Anything within 10 units takes the full
                            // damageAmount; at 30 units the divisor is 3, so it takes damageAmount
                            // / 3.
                            float dist = Vector3.Distance(hitColliders[c].gameObject.transform.position, targetPositions[i].position) / 10f;
                            dist = Mathf.Clamp(dist, 1f, damageArea);
                            float damageFinal = damageAmount / dist;

                            if (soldier2Controller != null)
                            {
                                // The hit ray starts at the cannon and points along its forward
                                // axis, not from the impact point.
                                soldier2Controller.IsHitBy(null, new Ray(transform.position, transform.TransformDirection(Vector3.forward)), damageFinal, BodyPart.BodyPartId.BODYPART_NOT_SET);
                            }
                            else if (bodyPart != null)
                            {
                                soldier2Controller = bodyPart.SoldierController;
                                if (soldier2Controller != null && !damagedObjects.Contains(soldier2Controller))
                                {                                    
                                    soldier2Controller.IsHitBy(null, new Ray(transform.position, transform.TransformDirection(Vector3.forward)), damageFinal, BodyPart.BodyPartId.BODYPART_NOT_SET);
                                    damagedObjects.Add(soldier2Controller);
                                }                              

                                sniperController = bodyPart.SniperController;
                                if (sniperController != null && !damagedObjects.Contains(sniperController))
                                {
                                    sniperController.IsHitBy(null, new Ray(transform.position, transform.TransformDirection(Vector3.forward)), damageFinal, BodyPart.BodyPartId.BODYPART_NOT_SET);
                                    damagedObjects.Add(sniperController);
                                }
                            }
                        }
                     
                        //Vehicle?
                        if (hitColliders[c].gameObject.GetComponent<VehicleHealth>())
                        {
                            // Vehicles are checked whatever their tag, and use the same falloff as
                            // soldiers.
                            float dist = Vector3.Distance(hitColliders[c].gameObject.transform.position, targetPositions[i].position) / 10f;
                            dist = Mathf.Clamp(dist, 1f, damageArea);
                            float damageFinal = damageAmount / dist;

                            hitColliders[c].gameObject.GetComponent<VehicleHealth>().TakeDamage(damageFinal, Vector3.zero);
                        }

                        //Mine?
                        MineTrigger mineTrigger = hitColliders[c].gameObject.GetComponent<MineTrigger>();
                        // A mine in the sphere only plays its clip here.
                        if (mineTrigger && mineTrigger.clip)
                            SoundManager.instance.PlaySound(mineTrigger.clip, 1f, 128);

                        //Check friendly fire?
                        if (hitFriendly && missionTracker && missionTracker.OkToPlaySound())
                        {
                            SoundManager.instance.PlaySound("fcosueb_checkyourfire", 1f, 128);
                            missionTracker.NotifyAboutSoundPlaying();
                        }                        
                    }
                }
            }
            // Removing from the highest index down keeps the remaining recorded indices valid. The
            // bounds check skips any index that no longer exists.
            for (int i = removeIndex.Count - 1; i >= 0; --i)
            {
                if (removeIndex[i] < targetPositions.Count)
                {
                    targetPositions.RemoveAt(removeIndex[i]);
                }
            }
            removeIndex.Clear();
        }

        public void Fire()
        {         
            // Both the cooldown and the 25mm spin-up must have run out before a shot goes off.
            if (fireTimer <= 0f && fireDelay <= 0f)
            {
                // Set up Lifetime Value Metrics.
                if ( gunType == GunshipCannonType.MM25)
                {
                    SniperGamePlayer.ShotsFired25++;
                    // Cooldown shrinks by a fraction taken from the tech table, for example 0.5 s
                    // with 0.2 becomes 0.4 s.
                    fireTimer = timeBetweenShots - timeBetweenShots * TechModifiers.rateOfFireGunShip[GamePlayerStats.Tech25mmRoFLevel];
                    // With no looping source set, a one-shot run sound plays on every shot.
                    // Otherwise the source is restarted only if it has stopped.
                    if(!fireBackgroundSoundSource)
                        SoundManager.instance.PlaySound("gatling_gun_run", .125f, 128);
                    else if(!fireBackgroundSoundSource.isPlaying)
                        fireBackgroundSoundSource.Play();                                                        
                }
                if (gunType == GunshipCannonType.MM40)
                {
                    SniperGamePlayer.ShotsFired40++;
                    fireTimer = timeBetweenShots - timeBetweenShots * TechModifiers.rateOfFireGunShip[GamePlayerStats.Tech40mmRoFLevel];
                }
                else if (gunType == GunshipCannonType.MM105)
                {
                    SniperGamePlayer.ShotsFired105++;
                    fireTimer = timeBetweenShots - timeBetweenShots * TechModifiers.rateOfFireGunShip[GamePlayerStats.Tech105mmRoFLevel];
                }

                SoundManager.instance.PlaySound(fireSound, soundVolumeFire, transform.position + transform.forward, 100f, 0);

                Vector3 forwardDir = transform.TransformDirection(Vector3.forward);
                float dist = 0;

                RaycastHit hit;
                // If the ray hits nothing within 1000 units, no impact is queued, but the counter,
                // cooldown, fire sound and visual projectile still happen.
                if (Physics.Raycast(transform.position, forwardDir, out hit, 1000f))
                {
                    DelayedShot delayedShot = new DelayedShot();
                    delayedShot.position = hit.point;
                    // Turns the cannon's up axis onto the surface normal so the impact effect
                    // lines up with the surface it hit.
                    delayedShot.rotation = Quaternion.FromToRotation(transform.up, hit.normal);

                    dist = hit.distance;
                    // For example, a hit 400 units away with a speed of 200 resolves 2 s later.
                    delayedShot.timer = dist / projectileSpeed;                   
                    targetPositions.Add(delayedShot);                    
                }

                // The pooled projectile is visual only and moves by its Rigidbody velocity. With
                // projectileSpeed 1000 it flies at 800, while the damage lands on the 1000-based
                // timer.
                if (projectileEffect)
                {
                    GameObject proj_eff = projectilePool.GetPooledObj();
                    proj_eff.transform.position = transform.position;
                    proj_eff.transform.rotation = Quaternion.identity;

                    float force = projectileSpeed;
                    force = Mathf.Clamp(force, 10, 800);

                    Vector3 velocity = forwardDir * force;                    
                    proj_eff.GetComponent<Rigidbody>().velocity = velocity;
                }
            }            
        }

        public void Activate()
        {
            activated = true;
            // Sets the main camera's FOV. Deactivate does not restore it.
            Camera.main.fieldOfView = cameraFov;
            if (uiText)
                uiText.color = Color.white;
            if (weaponHud)
                weaponHud.enabled = true;
        }

        public void Deactivate()
        {                        
            activated = false;
            if (uiText)
                uiText.color = Color.grey;
            if (weaponHud)
                weaponHud.enabled = false;
        }

        public void StartFire()
        {
            if (gunType == GunshipCannonType.MM25)
            {
                Debug.Log("Start");
                // The first 25mm shot is held back 0.5 s after StartFire, through the fireDelay
                // check in Fire.
                fireDelay = 0.5f;
                SoundManager.instance.PlaySound("gatling_gun_start", .25f, 128);
            }
        }

        public void StopFire()
        {
            if (gunType == GunshipCannonType.MM25)
            {                
                // Stops the looping run sound if one is assigned, then plays the wind-down sound.
                if (fireBackgroundSoundSource)
                    fireBackgroundSoundSource.Stop();
                SoundManager.instance.PlaySound("gatling_gun_stop", .25f, 128);
            }
        }
    }
}
