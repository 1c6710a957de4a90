using tactical.characters;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.objects;
using tactical.objects.vehicles;
using tactical.sound;
using UnityEngine;

/// <summary>
/// A turret with a reload timer. 
/// Will rotate on the Vertical plane to always face the current target.
/// </summary>
public class TankTurret : MonoBehaviour {
    /// <summary>
    /// When set, Update never looks up a soldier target, so only vehicles and forced targets are
    /// engaged.
    /// </summary>
    [SerializeField]
    bool ignoreSoldiers;
    /// <summary>
    /// When set, Update never looks up a vehicle target, so only soldiers and forced targets are
    /// engaged.
    /// </summary>
    [SerializeField]
    bool ignoreVehicles;
    /// <summary>
    /// If set to true, will prioritize attacking
    /// vehicle objects before soldiers
    /// </summary>
    [SerializeField]
    bool prioritizeVehicles;

    /// <summary>
    /// Bullet object
    /// </summary>
    [SerializeField]
    private GameObject projectile;
    /// <summary>
    /// Particle Spawned on bullet Collision
    /// </summary>
    [SerializeField]
    private GameObject particleImpact;
    /// <summary>
    /// Muzzle Flash Particle
    /// </summary>
    [SerializeField]
    private GameObject muzzleFlash;
    /// <summary>
    /// if true, the turret is able to rotate in all axis, otherwise it only rotates on the horizontal and vertical axis.
    /// </summary>
    [SerializeField]
    private bool rotateInAllAxis;
    /// <summary>
    /// if true, the damage dealt to soldiers is scaled by team and level
    /// </summary>
    [SerializeField]
    private bool scaleDamageAgainstEnemySoldiers;
    /// <summary>
    /// max range where this turret will consider a potential target
    /// </summary>
    [SerializeField]
    private float engageRadius = 15f;
    /// <summary>
    /// Counts down only while the turret is aligned with a target and is never reset, so this delay
    /// applies once per component lifetime, not once per target.
    /// </summary>
    [SerializeField]
    private float timeUntilFirstShot = 1f;
    /// <summary>
    /// Time in seconds between shots
    /// </summary>
    [SerializeField]
    private float reloadSpeed = 1f;
    /// <summary>
    /// Damage dealt by this weapon
    /// </summary>
    [SerializeField]
    private float damageDealt = 10f;
    /// <summary>
    /// Area in which damage will be taken
    /// </summary>
    [SerializeField]
    private float damageRadius = 5f;
    /// <summary>
    /// rotate <- degrees per second
    /// </summary>
    [SerializeField]
    private float rotationAnglesPerSecond = 15;
    /// <summary>
    /// bullet speed = projectileSpeed * forwardDirection
    /// </summary>
    [SerializeField]
    private float projectileSpeed = 600f;
    /// <summary>
    /// When true, impact effects are turned so their up axis matches the hit surface normal;
    /// otherwise they spawn with identity rotation.
    /// </summary>
    [SerializeField]
    private bool rotateParticleImpact = true;
    /// <summary>
    /// only rotate the turret when we have LOS of the target, otherwise
    /// keep the last angle we have knowledge of
    /// </summary>
    [SerializeField]
    private bool onlyAlignWhenHavingLOS = true;
    /// <summary>
    /// if this turret is aligned to a tank body
    /// the entire body will rotate towards the target as well
    /// </summary>
    [SerializeField]
    private bool alignBodyWithTurret = true;


    /// <summary>
    /// used when we dont have LOS of the target
    /// remember the last position so that we can keep facing there
    /// </summary>
    Vector3 lastSeenPos = Vector3.zero;
    /// <summary>
    /// time since we last had LOS of the target; while it is below
    /// the max, we keep tracking the target
    /// </summary>
    float lostLOSTimer = 2;
    /// <summary>
    /// used for particle effects
    /// </summary>
    private ParticleType hitParticleType = ParticleType.JEEP_TURRET_HIT;
    /// <summary>
    /// the damage used when hitting enemy soldiers
    /// </summary>
    float damageDealtToSoldiers;
    /// <summary>
    /// used to track reload speed
    /// </summary>
    float reloadTimer = 0;
    /// <summary>
    /// Closest soldier
    /// </summary>
    SoldierBaseController targetSoldier;
    /// <summary>
    /// tracks the closest vehicle
    /// </summary>
    Vehicle targetVehicle;
    /// <summary>
    /// this turret will always shoot at a valid vehicle health thats set here
    /// </summary>
    VehicleHealth forcedTarget;
    /// <summary>
    /// which of the targets are the closest
    /// </summary>
    Transform targetTransform;
    /// <summary>
    /// aim transform position
    /// </summary>
    Transform aimTransform;
    /// <summary>
    /// used for alignment
    /// </summary>
    float alignmentTimer = 0f;
    /// <summary>
    /// the turrent rotation before its updated.
    /// used because if it has no focus it should keep facing the same way
    /// </summary>
    Quaternion turretRotation;
    /// <summary>
    /// true if we've seen a target this frame
    /// </summary>
    bool hasLOS;

    TeamIdentifier teamIdComponent;
    Transform tankBody;
    Vehicle myVehicle;
    [SerializeField]
    VehicleHealth[] killTheseToDeactivate;
    /// <summary>
    /// Scanned in list order. Only the first enabled entry with health left is considered, and it
    /// is used only if it lies inside engageRadius.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<VehicleHealth> forcedTargets;
    InteractiveObject parentInteractiveObject;
    /// <summary>
    /// Set by TurretGunnerController through AssignGunner; it stays null when no gunner is
    /// attached, and Fire checks for that.
    /// </summary>
    private TurretGunnerController gunner;
    private GameObjectPool bulletPool;
    private GameObjectPool muzzleFlashPool;

    void Start() {
        parentInteractiveObject = transform.GetComponentInParent<InteractiveObject>();
        aimTransform = transform.Find("AimTransform");
        if (aimTransform == null) {
            Debug.LogError("Tank turret missing AimTransform child");
        }

        // The parent is used as the body if it carries a TeamIdentifier; otherwise the grandparent
        // is taken without a further check.
        if(transform.parent) {
            // the turret can be children of the vehicle or of the gunner parent
            teamIdComponent = transform.parent.GetComponent<TeamIdentifier>();
            tankBody = transform.parent;
            if(teamIdComponent == null) {
                teamIdComponent = transform.parent.parent.GetComponent<TeamIdentifier>();
                tankBody = transform.parent.parent;
            }

            myVehicle = tankBody.GetComponent<Vehicle>();
        }
        // Each turret owns two pools added at runtime, so the prefab needs no pool components.
        bulletPool = gameObject.AddComponent<GameObjectPool>();
        muzzleFlashPool = gameObject.AddComponent<GameObjectPool>();
        bulletPool.Init(projectile, 5);
        // aimTransform must exist here when a muzzle flash is set; the missing-child check above
        // only logs.
        if(muzzleFlash) {
            muzzleFlashPool.Init(Instantiate(muzzleFlash, aimTransform.position, Quaternion.FromToRotation(muzzleFlash.transform.forward, aimTransform.forward)), 5);
        }

        // Damage per soldier is fixed once here. Example: with EnemyHealthThisLevel = 30, a
        // friendly turret deals 10 ± 1 per blast.
        if(scaleDamageAgainstEnemySoldiers) {
            if(teamIdComponent.TeamId == TeamIdentifier.Team.TEAM_FRIENDLY) {
                // at the start or beginning of each wave, we scale the damage dealt 
                // to soldiers according to the health of the defending soldiers * 0.33f, so a tank needs 3 hits to kill a soldier
                damageDealtToSoldiers = GamePlayerStats.EnemyHealthThisLevel / 3f + UnityEngine.Random.Range(-1f, 1f);
            } else {
                // Enemy turrets deal 5/3 ≈ 1.67 ± 1, which gives a value between about 0.67 and
                // 2.67.
                damageDealtToSoldiers = 5f/3f + UnityEngine.Random.Range(-1f, 1f);
            }
        } else {
            // Without scaling, soldiers take the same flat damageDealt as vehicles.
            damageDealtToSoldiers = damageDealt;
        }

        // the tank hit effect uses its own pooled particle type
        if(particleImpact && particleImpact.name == "TankHitEffect") {
            // Matched by prefab name, so renaming the asset falls back to the jeep hit particle.
            hitParticleType = ParticleType.TANK_TURRET_HIT;
        }

    }

    /// <summary>
    /// Per frame order: pick targets, test line of sight, maybe fire, turn the body, then restore
    /// the turret rotation so that only LateUpdate turns the turret.
    /// </summary>
    void Update() {
        // Rotating tankBody below also turns this child. Writing this world rotation back
        // afterwards keeps the turret's aim independent of the body turn.
        turretRotation = transform.rotation;

        if(forcedTargets.Count > 0) {
            // A new forced target is searched for only once the current one is gone or dead, so a
            // live forced target is kept even after it leaves range.
            if(forcedTarget == null || forcedTarget.health <= 0) {
                forcedTarget = null;

                // we don't sort this list since they're prioritized in our level creation.
                for(int i = 0; i < forcedTargets.Count; ++i) {
                    VehicleHealth forceTarget = forcedTargets[i];
                    if(forceTarget.enabled && forceTarget.health > 0) {
                        float distSqr = (forceTarget.transform.position - transform.position).sqrMagnitude;
                        if(distSqr < engageRadius * engageRadius) {
                            forcedTarget = forceTarget;
                            break;
                        }
                        break;
                    }
                }
            }
        }

        if(!ignoreSoldiers) {
            // Targets are sticky: a new search happens only when the current one is missing or
            // dead, not when a closer one appears.
            if(targetSoldier == null || targetSoldier.HealthComponent.IsAlive == false) {
                targetSoldier = GameHelpers.FindNearestSoldierInRange(transform.position, engageRadius, teamIdComponent.OtherTeamId);
            }
        }
        if(!ignoreVehicles) {
            if(targetVehicle == null || targetVehicle.HealthComponent.health <= 0) {
                targetVehicle = GameHelpers.FindNearestVehicleInRange(transform.position, engageRadius, teamIdComponent.OtherTeamId);
            }
        }

        // Precedence is forced target, then vehicle (when prioritizeVehicles is set or no soldier
        // exists), then soldier.
        if(targetSoldier || targetVehicle || forcedTarget) {
            // shooting at the head improves accuracy by a lot
            // 0.5 is the head height
            float targetPrecision = 0.5f;
            // Vehicles are aimed 1.5 units up with a 3-unit jitter sphere; soldiers are aimed 0.5
            // up with 0.5 jitter.
            float targetYOffset = 0.5f;
            targetTransform = null;
            if(targetSoldier) {
                targetTransform = targetSoldier.transform;
            }
            if(prioritizeVehicles || !targetSoldier) {
                if(targetVehicle) {
                    targetTransform = targetVehicle.transform;
                    targetPrecision = 3f;
                    targetYOffset = 1.5f;
                }
            }

            if(forcedTarget) {
                targetTransform = forcedTarget.transform;
            }

            // Returning here also skips the body alignment, the rotation restore and the
            // deactivation check below.
            if(targetTransform == null) {
                return;
            }

            // The timer grows from the previous frame's result before this frame's raycast; a hit
            // below resets it to 0.
            if(hasLOS == false) {
                lostLOSTimer += Time.deltaTime;

            }
            hasLOS = false;
            RaycastHit hitInfo;
            // The sight ray is jittered every frame, so a partly covered target can alternate
            // between seen and unseen.
            Vector3 targetDirection = targetTransform.position + Vector3.up * targetYOffset + UnityEngine.Random.insideUnitSphere * targetPrecision - aimTransform.position;
            Debug.DrawRay(aimTransform.position, targetDirection, Color.green);
            // The ray reaches twice engageRadius, beyond the search radius, so the jitter and
            // height offset do not cut it short of the target.
            if(Physics.Raycast(aimTransform.position, targetDirection, out hitInfo, engageRadius * 2f)) {
                if(hitInfo.collider.gameObject == targetTransform.gameObject) {
                    // hit direct target
                    // we should be able to shoot
                    hasLOS = true;
                    lostLOSTimer = 0;
                } else if(GameHelpers.ObjectIsParent(targetTransform.gameObject, hitInfo.collider.gameObject)) {
                    // if we didnt hit the exact collider, but its a component of the found object
                    // still ok
                    hasLOS = true;
                    lostLOSTimer = 0;
                }
            }

            // Keeps engaging for up to 2 seconds after sight is lost, still aiming at the target's
            // current position.
            if(lostLOSTimer < 2) {
                // check if we've aligned already with the target
                // the vehicle is looking at the target!
                if(Mathf.Abs(Vector3.Dot(transform.right, (targetTransform.position - transform.position).normalized)) < 0.1f) {
                    // Reached when the absolute dot of right and target direction is under 0.1,
                    // which is within about 5.7 degrees of the turret's forward/up plane. A target
                    // straight behind also passes.
                    timeUntilFirstShot -= Time.deltaTime;
                    if(timeUntilFirstShot <= 0) {
                        // reloadTimer starts at 0, so the first shot follows timeUntilFirstShot
                        // directly, and after that one shot comes every reloadSpeed seconds.
                        reloadTimer -= Time.deltaTime;
                        if(reloadTimer <= 0) {
                            // The firing ray uses a smaller ±0.1 jitter and a fixed 0.5 lift,
                            // independent of the aim offsets chosen above.
                            targetDirection = targetTransform.position + Vector3.up * 0.5f + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f)) - aimTransform.position;
                            if(Physics.Raycast(aimTransform.position, targetDirection, out hitInfo, engageRadius * 2f)) {
                                // No shot when the nearest hit carries this turret's tag or the
                                // ray hits nothing; the timer keeps running meanwhile.
                                if(hitInfo.collider.gameObject.tag != transform.gameObject.tag) {
                                    // Reset before Fire so the next shot waits a full reloadSpeed.
                                    reloadTimer = reloadSpeed;
                                    Fire();
                                }
                            }
                        }
                    }
                }
            }
        }

        // IF we've completed the level (all waypoints reached)
        if(alignBodyWithTurret && myVehicle.currentWaypointIndex >= myVehicle.Waypoints.Length) {
            // use right axis instead of forward for aligning the tank body
            if(Mathf.Abs(Vector3.Dot(tankBody.right, (aimTransform.position - tankBody.position).normalized)) > 0.1f) {
                // Projects the aim point onto the body's own plane by removing its height along
                // body up, so the body only yaws.
                float dstToNewPlane = Vector3.Dot(tankBody.up, aimTransform.position - tankBody.position);
                Vector3 flatten = aimTransform.position - tankBody.up * dstToNewPlane;
                Quaternion lookRot = Quaternion.LookRotation(flatten - tankBody.position, tankBody.up);
                // The body turns at half the turret rate; for example, 15 degrees per second for
                // the turret gives 7.5 for the body.
                tankBody.rotation = Quaternion.RotateTowards(tankBody.rotation, lookRot, rotationAnglesPerSecond * 0.5f * Time.deltaTime);
            }
        }

        // the code above may change the rotation so we must overwrite it here 
        // with our real rotation
        transform.rotation = turretRotation;
        // An empty list never counts as all destroyed, so the turret stays active.
        bool allDestroyed = (killTheseToDeactivate.Length > 0);
        for (int i = 0; i < killTheseToDeactivate.Length; i++)
        {
            if (killTheseToDeactivate[i].health > 0)
            {
                allDestroyed = false;
                break;
            }
        }
        // once all listed objects are destroyed
        // stop tracking + shooting objects
        if(allDestroyed) {
            // A disabled component gets no Update or LateUpdate, so the turret freezes at its
            // current angle.
            enabled = false;
        }
    }

    /// <summary>
    /// Turning happens here, after Update restored the rotation, so it applies on top of any body
    /// rotation made this frame.
    /// </summary>
    void LateUpdate() {
        // After more than 2 seconds without sight, the turret holds its current angle.
        if(lostLOSTimer > 2) {
            return;
        }
        if(targetSoldier || targetVehicle || forcedTarget) {
            if(!rotateInAllAxis) {
                // Removes the target's height along turret up, so this branch only yaws about the
                // turret's own up axis.
                var dstToNewPlane = Vector3.Dot(transform.up, targetTransform.position - transform.position);
                Vector3 flatten = targetTransform.position - transform.up * dstToNewPlane;
                Quaternion lookRot = Quaternion.LookRotation(flatten - transform.position, transform.up);
                // RotateTowards caps the turn at rotationAnglesPerSecond degrees per second.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRot, rotationAnglesPerSecond * Time.deltaTime);
            } else {
                Vector3 dir = targetTransform.position - transform.position;
                Quaternion lookRot = Quaternion.LookRotation(dir);
                // Here the same value is a blend fraction, not degrees. For example, 15 at 60 fps
                // moves 25% of the remaining angle each frame.
                transform.rotation = Quaternion.Lerp(transform.rotation, lookRot, rotationAnglesPerSecond * Time.deltaTime);

            }
        }
    }

    /// <summary>
    /// Fires the turret
    /// </summary>
    private void Fire() {
        // sound
        // position sound at the front of the turret instead of the back
        // this is because from the back, the sounds of the humm and the turret conflict
        SoundManager.instance.PlaySound("tank_shooting", 0.5f, transform.position + transform.forward, 250f, 128);
        if(gunner) {
            gunner.FiringGun();
        }
        // Aims one unit above the target's pivot, for both the projectile and the damage ray.
        Vector3 forwardDirection = targetTransform.position + Vector3.up - aimTransform.position;

        if(projectile) {
            var cball = bulletPool.GetPooledObj();
            cball.transform.position = aimTransform.position;
            cball.transform.rotation = Quaternion.identity;
            Vector3 projectileMovementSpeed = forwardDirection * projectileSpeed;
            cball.GetComponent<Rigidbody>().velocity = projectileMovementSpeed;
        }
        if(muzzleFlash) {
            var flash = muzzleFlashPool.GetPooledObj();
            flash.transform.position = aimTransform.position;
            flash.transform.rotation = Quaternion.FromToRotation(muzzleFlash.transform.forward, aimTransform.forward);

        }

        // Damage comes from this ray, not from the projectile, so hits land in the same frame as
        // the shot.
        RaycastHit hitInfo;
        // deal immediate damage to whatever target we're locked on to.
        if(Physics.Raycast(aimTransform.position, forwardDirection, out hitInfo, 1000f)) {
            SpawnImpactParticles(hitInfo);
            // The blast is centred on whatever the ray hit first, which may be cover in front of
            // the target.
            DealAreaDamage(hitInfo.point);
        }
    }

    /// <summary>
    /// deal damage on the centerpoint of an area, represented by a sphere overlap
    /// </summary>
    /// <param name="pos">centre of the damage area</param>
    private void DealAreaDamage(Vector3 pos) {
        var colliders = Physics.OverlapSphere(pos, damageRadius);
        // A soldier can own several colliders (its root and its body parts). This set makes each
        // soldier take damage once per blast.
        var corpsesHit = new System.Collections.Generic.HashSet<SoldierBaseController>();
        for(int i = 0; i < colliders.Length; ++i) {
            // attack soldiers
            var baseComp = colliders[i].GetComponent<SoldierBaseController>();
            var bodypart = colliders[i].GetComponent<BodyPart>();
            if(baseComp && !corpsesHit.Contains(baseComp)) {
                baseComp.IsHitBy(parentInteractiveObject, new Ray(pos, baseComp.transform.position - pos), damageDealtToSoldiers, BodyPart.BodyPartId.BODYPART_NOT_SET);
                corpsesHit.Add(baseComp);
            } else if(bodypart && !corpsesHit.Contains(bodypart.SoldierController)) {
                // Body-part colliders route damage to the soldier that owns them.
                bodypart.SoldierController.IsHitBy(parentInteractiveObject, new Ray(pos, bodypart.transform.position - pos), damageDealtToSoldiers, BodyPart.BodyPartId.BODYPART_NOT_SET);
                corpsesHit.Add(bodypart.SoldierController);
            } else {
                // Skips colliders on this object and on its direct parent.
                if(colliders[i].gameObject == gameObject || colliders[i].transform == transform.parent) {
                    continue;
                }
                // Vehicles take the unscaled damageDealt, never damageDealtToSoldiers.
                var otherTank = colliders[i].GetComponent<VehicleHealth>();
                if(otherTank) {
                    // extra damage don't send damage direction
                    otherTank.TakeDamage(damageDealt);
                }
            }
        }
    }

    private bool IsOpponent(GameObject other) {
        // enemy turrets attack player
        if(gameObject.tag == "Enemy" && other.tag == "Friendly") {
            return true;
        }
        // player turrets attack enemies!
        if(gameObject.tag == "Friendly" && other.tag == "Enemy") {
            return true;
        }
        return false;
    }

    public void AssignGunner(TurretGunnerController turretGunner) {
        gunner = turretGunner;
    }
    private void OnDrawGizmosSelected() {
        // Start has not run in edit mode, so the aim child is looked up here.
        if(aimTransform == null) {
            aimTransform = transform.Find("AimTransform");
        }
        Gizmos.color = new Color(1, 1, 0, 0.5f);
        Gizmos.DrawSphere(aimTransform.position, engageRadius);
    }

    /// <summary>
    /// When particleImpact is set, every surface gets the configured hit particle; otherwise the
    /// effect is picked from the components on the hit object.
    /// </summary>
    private void SpawnImpactParticles(RaycastHit hitInfo) {

        if(particleImpact) {
            if(rotateParticleImpact) {
                var particle = CommonParticlePool.GetPooledEffect(hitParticleType);
                particle.transform.position = hitInfo.point;
                particle.transform.rotation = Quaternion.FromToRotation(Vector3.up, hitInfo.normal);
            } else {
                var particle = CommonParticlePool.GetPooledEffect(hitParticleType);
                particle.transform.position = hitInfo.point;
                particle.transform.rotation = Quaternion.identity;
            }
        } else {
            // Later checks override earlier ones: ragdoll ancestry beats metal, and a
            // SurfaceImpactEffect replaces the pooled particle entirely.
            ParticleType bulletType = ParticleType.DIRT_IMPACT_MINIGUN;
            // soldier body part
            BodyPart hitBodyPart = hitInfo.transform.gameObject.GetComponent<BodyPart>();
            if(hitBodyPart != null) {
                bulletType = ParticleType.BLOOD;
            } else {
                InteractiveObject hitInter = hitInfo.transform.gameObject.GetComponent<InteractiveObject>();
                if(hitInter != null) {
                    bulletType = ParticleType.METAL_IMPACT_MINIGUN;
                } else {
                    var shieldComp = hitInfo.transform.gameObject.GetComponent<ShieldComponent>();
                    if(shieldComp != null) {
                        bulletType = ParticleType.METAL_IMPACT_MINIGUN;
                    }
                    var bagComp = hitInfo.transform.gameObject.GetComponent<PowerBag>();
                    if(bagComp != null) {
                        bulletType = ParticleType.METAL_IMPACT_MINIGUN;
                    }
                }
            }

            // other vehicle
            VehicleHealth comp = hitInfo.transform.gameObject.GetComponent<VehicleHealth>();
            if(comp != null) {
                bulletType = ParticleType.METAL_IMPACT_MINIGUN;
            }

            var investigateComp = hitInfo.transform.gameObject.GetComponent<InvestigateObject>();
            if(investigateComp != null) {
                bulletType = ParticleType.METAL_IMPACT_MINIGUN;
            }

            // impact on soldier corpse feels real bloody, not metal for ricochet
            GameObject playerObj = null;
            // Anything under a CharacterRagdoll ancestor gets blood, even if a metal type was
            // chosen above.
            playerObj = GameHelpers.FindParentRecursive(hitInfo.transform.gameObject, "CharacterRagdoll");
            if(playerObj) {
                bulletType = ParticleType.BLOOD;
            }


            // custom surface type
            // will override whatever surface type there is
            SurfaceImpactEffect surfaceImpact = hitInfo.transform.gameObject.GetComponent<SurfaceImpactEffect>();
            // Custom surface effects are instantiated, not pooled, so each such hit creates a new
            // object.
            if(surfaceImpact) {
                if(rotateParticleImpact) {
                    Instantiate(surfaceImpact.surfaceImpactEffect, hitInfo.point, Quaternion.FromToRotation(Vector3.up, hitInfo.normal));
                } else {
                    Instantiate(surfaceImpact.surfaceImpactEffect, hitInfo.point, Quaternion.identity);
                }
            }
            // else spawn general particle
            else {
                if(rotateParticleImpact) {
                    var particle = CommonParticlePool.GetPooledEffect(bulletType);
                    particle.transform.position = hitInfo.point;
                    particle.transform.rotation = Quaternion.FromToRotation(Vector3.up, hitInfo.normal);
                } else {
                    var particle = CommonParticlePool.GetPooledEffect(bulletType);
                    particle.transform.position = hitInfo.point;
                    particle.transform.rotation = Quaternion.identity;
                }
            }

        }
    }

}
