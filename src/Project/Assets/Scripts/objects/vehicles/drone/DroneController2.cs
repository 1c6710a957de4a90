/*
 * Drives a physics-based drone through a small state machine. Each frame, Update first forces the
 * attack state when the child DroneWeapon has a target in range or is attacking the player, or
 * forces the exploding state once isExploding is set, and then runs the handler for the current
 * state. The patrol and waypoint states steer the Rigidbody toward the current patrol point and
 * wait there. The attack state flies to a computed standoff point and yaws toward the target
 * before setting CanShoot. Move and MoveToAttackPosition share myCurrentStrength as a ramped speed
 * and use the same braking test, and TiltRenderObjects leans the visual child to match. Damage is
 * tracked locally and mirrored to VehicleHealth; when it runs out, the drone falls under gravity
 * and is finished on its next collision.
 */
using System;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.objects.weapons;
using tactical.scene;
using UnityEngine;
namespace tactical.objects.vehicles.drone
{
    public class DroneController2 : InteractiveObject
    {
        /// <summary>
        /// Patrol route, visited in array order and wrapped back to index 0 after the last entry.
        /// UpdateCreatedState needs at least one entry before the drone leaves the created state.
        /// </summary>
        [SerializeField]
        private WaypointInfo[] patrolPoints;
        /// <summary>
        /// When true, Update counts autoDetectPlayerTimer down. Once the timer reaches zero or
        /// below, Update calls IsShotAt with a null shooter every frame, which makes a non-friendly
        /// drone without a target attack the player.
        /// </summary>
        [SerializeField]
        private bool autoDetectPlayer;
        /// <summary>
        /// Top speed that Accelerate ramps myCurrentStrength up to; Start scales it for friendly
        /// drones by the drone-speed tech level.
        /// </summary>
        [SerializeField]
        private float forceStrength = 1f;

        /// <summary>
        /// Serves as the speed gain per second in Accelerate and Decelerate, as the gain that turns
        /// a velocity error into force, and as the a in the v*v/(2a) braking distance.
        /// </summary>
        [SerializeField]
        private float accelerationPerSec = .1f;
        [SerializeField]
        private float turningSpeed = 2f;
        [SerializeField]
        private float forceWhenExploding = 1500f;
        /// <summary>
        /// Seconds before auto-detection fires; the default of -1 means a drone with
        /// autoDetectPlayer set engages on its first Update.
        /// </summary>
        [SerializeField]
        private float autoDetectPlayerTimer = -1f;
		/// <summary>
		/// True once the drone has reached its attack position and faces its target; only the
		/// loss-of-target branch of UpdateAttackState sets it back to false.
		/// </summary>
		public bool CanShoot
		{
			get
			{
				return canShoot;
			}
		}

        /// <summary>
        /// Starts as STATE_CREATED, the enum's first value, so the first Update runs
        /// UpdateCreatedState.
        /// </summary>
        private DroneState myCurrentState;
        private DroneWeapon myWeapon;
        private Transform myCurrentTargetDestination;
        private int myCurrentWaypointIndex = 0;
        private float myTimer;
        /// <summary>
        /// Current speed, ramped by Accelerate and Decelerate and eased toward zero while waiting
        /// at a waypoint; it is multiplied by a direction to give the desired velocity.
        /// </summary>
        private float myCurrentStrength;
        /// <summary>
        /// Health tracked by this controller alone. TakeDamage lowers it and starts the crash when
        /// it reaches zero, independently of the value held by VehicleHealth.
        /// </summary>
        private float currentHealth;
        private Rigidbody myBody;
        /// <summary>
        /// Zero means no attack point has been computed yet. (-1,-1,-1) means the drone is above
        /// its target and attacks from where it is. UpdateAttackState and MoveToAttackPosition read
        /// both values.
        /// </summary>
        private Vector3 myAttackPosition = new Vector3(0, 0, 0);
        [NonSerialized]
        public Vector3 explodingDirection = new Vector3();

        private Transform droneRenderables;
        [NonSerialized]
        public bool isExploding;
        [NonSerialized]
        public float pitchAngle;
        [NonSerialized]
        public float rollAngle;

        private bool canShoot;
        private VehicleHealth vHealth;
        private enum DroneState
        {
            STATE_CREATED,
            STATE_IDLE,
            STATE_AT_WAYPOINT,
            STATE_PATROL,
            STATE_ATTACK,
            STATE_EXPLODING
        }

        [Serializable]
        public class WaypointInfo
        {
            public Transform WaypointTransform;
            [NonSerialized]
            public float idleTime;
            public float MinIdleTime = -1f;
            public float MaxIdleTime = -1f;
        }

        private void OnEnable()
        {
            GameHelpers.SetTargetActive(this);
            IsAlive = true;
        }

        private void OnDisable()
        {
            GameHelpers.SetTargetDeactive(this);
            IsAlive = false;
        }

        /// <summary>
        /// A drone that is already falling is destroyed by whatever it hits, through TakeRealDamage
        /// rather than the local health check in TakeDamage.
        /// </summary>
        private void OnCollisionEnter(Collision col)
        {
            if (isExploding)
            {
                TakeRealDamage(float.MaxValue);
            }
        }
        /// <summary>
        /// Takes the starting health from VehicleHealth, then applies tuning that depends on the
        /// drone's team.
        /// </summary>
        private void Start()
        {
            vHealth = GetComponent<VehicleHealth>();
            myWeapon = GetComponentInChildren<DroneWeapon>();
            currentHealth = vHealth.health;
            myBody = GetComponent<Rigidbody>();
            if (GetComponent<TeamIdentifier>().TeamId == TeamIdentifier.Team.TEAM_FRIENDLY)
            {
                // A tech modifier of 0.25 at the current level turns a forceStrength of 1 into
                // 1.25. With the explode-on-death upgrade, the drone also damages everything
                // within 8 units when destroyed.
                forceStrength += forceStrength * TechModifiers.droneSpeed[GamePlayerStats.TechDroneSpeedLevel];
                if (vHealth != null && GamePlayerStats.TechDroneExplodeOnDeath)
                {
                    vHealth.radiusToDamageOnDeath = 8f;
                    vHealth.ExplosiveDamageToDealOnDeath = float.MaxValue;
                }
            }
            else
            {
                if (vHealth != null)
                {
                    // In the sniper scene, enemy drones get a health of 1, so any hit of at least
                    // 1 through TakeDamage brings them down; the local copy is synced to match.
                    var currentScene = FindObjectOfType<SceneCommon>();
                    if (currentScene && currentScene.CurrentSceneType == SceneCommon.SceneType.SCENE_SNIPER)
                    {
                        vHealth.health = 1;
                        if (vHealth.health == 0)
                            vHealth.health = 5;
                        currentHealth = vHealth.health;
                    }
                }
            }
        }

        /// <summary>
        /// Attack and exploding are entered from here regardless of the current state. Exploding
        /// wins because the attack test requires !isExploding. When neither applies, the state is
        /// left alone, so patrol and waypoint states change only inside their own handlers.
        /// </summary>
        private void Update()
        {
            if (autoDetectPlayer)
            {
                autoDetectPlayerTimer -= Time.deltaTime;
                if (autoDetectPlayerTimer <= 0f)
                {
                    IsShotAt(null, Vector3.zero);
                }
            }
            // Compares squared distance with squared range to avoid a square root. With a range of
            // 20, any target closer than 20 units (400 squared) is engaged.
            if ((myWeapon.HasTarget && (myWeapon.Target.transform.position - transform.position).sqrMagnitude < (myWeapon.Range * myWeapon.Range) ||
                myWeapon.IsAttackingPlayer) && !isExploding)
            {
                SwitchState(DroneState.STATE_ATTACK);
            }
            else
            if (isExploding)
            {
                SwitchState(DroneState.STATE_EXPLODING);
            }
            switch (myCurrentState)
            {
                case DroneState.STATE_CREATED:
                    UpdateCreatedState();
                    break;
                case DroneState.STATE_AT_WAYPOINT:
                    UpdateAtWaypointState();
                    break;
                case DroneState.STATE_PATROL:
                    UpdatePatrolState();
                    break;
                case DroneState.STATE_ATTACK:
                    UpdateAttackState();
                    break;
                case DroneState.STATE_EXPLODING:
                    UpdateExplodingState();
                    break;
            }
        }

        /// <summary>
        /// Caches components and the RenderObjects child, rolls an idle time for every patrol
        /// point, and heads for the point at myCurrentWaypointIndex. With no patrol points it logs
        /// and stays in this state, so the lookup and the log repeat every frame.
        /// </summary>
        private void UpdateCreatedState()
        {
            myBody = GetComponent<Rigidbody>();
            myWeapon = GetComponentInChildren<DroneWeapon>();
            droneRenderables = GameHelpers.FindChildRecursive(gameObject, "RenderObjects", false).transform;
            if (patrolPoints != null && patrolPoints.Length > 0)
            {
                for (int i = 0; i < patrolPoints.Length; i++)
                {
                    patrolPoints[i].idleTime = UnityEngine.Random.Range(patrolPoints[i].MinIdleTime, patrolPoints[i].MaxIdleTime);
                }
                myCurrentTargetDestination = patrolPoints[myCurrentWaypointIndex].WaypointTransform;

                SwitchState(DroneState.STATE_PATROL);
            }
            else
            {
                Debug.Log("The drone called: "+gameObject.name+" doesnt have any waypoint set");
            }
        }

        /// <summary>
        /// Holds at the waypoint while speed fades. After the rolled idle time it advances to the
        /// next point, wrapping to 0 after the last, resets the timer and resumes patrol.
        /// </summary>
        private void UpdateAtWaypointState()
        {
            myTimer += Time.deltaTime;
            // Lerping by deltaTime removes about that fraction of the speed each frame, roughly 2
            // percent at 50 frames per second, so the drone settles gradually.
            myCurrentStrength = Mathf.Lerp(myCurrentStrength, 0f, Time.deltaTime);

            Move();

            if (myTimer > patrolPoints[myCurrentWaypointIndex].idleTime)
            {
                SwitchState(DroneState.STATE_PATROL);
                myCurrentWaypointIndex++;

                if (myCurrentWaypointIndex > patrolPoints.Length - 1)
                {
                    myCurrentWaypointIndex = 0;
                }
                myCurrentTargetDestination = patrolPoints[myCurrentWaypointIndex].WaypointTransform;
                myTimer = 0f;
            }
        }

        /// <summary>
        /// Arrival means being within 0.75 units of the patrol point; reaching it switches to
        /// waiting and resets the idle timer. A null destination leaves the drone without steering.
        /// </summary>
        private void UpdatePatrolState()
        {
            if (myCurrentTargetDestination == null)
            {
                return;
            }
            Vector3 myCurrentPosition = myCurrentTargetDestination.position;
            Vector3 dronePosition = transform.position;
            if (Vector3.Distance(myCurrentPosition, dronePosition) <= 0.75f)
            {
                SwitchState(DroneState.STATE_AT_WAYPOINT);
                myTimer = 0f;
                return;
            }

            Move();
        }

        /// <summary>
        /// Against a non-player target, the drone keeps attacking only while the weapon holds a
        /// target in line of sight; otherwise it returns to patrol, clears the attack point and
        /// clears CanShoot. Against the player, this method never gives up. In both cases, once at
        /// the attack point the drone bleeds velocity and yaws until TurnToTarget reports facing,
        /// then sets CanShoot.
        /// </summary>
        private void UpdateAttackState()
        {
            if (myWeapon.IsAttackingPlayer == false)
            {
                if (myWeapon.HasTarget && StillHasVisionToTarget())
                {
                    // The attack point is computed once and reused until it is cleared or IsShotAt
                    // recomputes it, so it does not follow a moving target.
                    if (myAttackPosition == Vector3.zero)
                    {
                        CalculateAttackPosition();
                    }
                    if (MoveToAttackPosition())
                    {
                        // Velocity eases toward zero by deltaTime times accelerationPerSec each
                        // frame. At the default 0.1 and 50 fps that is about 0.2 percent per
                        // frame, so drift fades slowly.
                        myBody.velocity = Vector3.Lerp(myBody.velocity, Vector3.zero, (Time.deltaTime * accelerationPerSec));
                        if (TurnToTarget())
                        {
                            canShoot = true;
                        }
                    }
                }
                else //we no longer have a target, so go back to patrolling
                {
                    // The patrol destination is unchanged, so the drone resumes toward the same
                    // waypoint it left.
                    SwitchState(DroneState.STATE_PATROL);
                    myAttackPosition = Vector3.zero;
                    canShoot = false;
                }
            }
            else//player is the target!
            {
                if (myAttackPosition == Vector3.zero)
                {
                    CalculateAttackPosition();
                }
                if (MoveToAttackPosition())
                {
                    myBody.velocity = Vector3.Lerp(myBody.velocity, Vector3.zero, (Time.deltaTime * accelerationPerSec));
                    if (TurnToTarget())
                    {
                        canShoot = true;
                    }
                }
            }
        }

        private void UpdateExplodingState()
        {
            Move();
        }

        /// <summary>
        /// Places the attack point on the line from the target toward the drone, at 90 percent of
        /// weapon range from the target and two units above the target's height. Example: with a
        /// range of 20 and the drone 30 units east of the rifle, the point is 18 units east of the
        /// rifle and 2 units above it.
        /// </summary>
        private void CalculateAttackPosition()
        {
            if (myWeapon.IsAttackingPlayer)
            {
                Vector3 target = new Vector3(0, 0, 0);
                Vector3 temp = new Vector3(0, 0, 0);
                Vector3 direction = new Vector3(0, 0, 0);

                direction = (transform.position - ActiveSniperRifle.Instance.transform.position).normalized;
                temp = (direction * (myWeapon.Range * 0.9f)) + ActiveSniperRifle.Instance.transform.position;
                target = new Vector3(temp.x, ActiveSniperRifle.Instance.transform.position.y + 2f, temp.z);
                myAttackPosition = target;
            }
            else
            {
                //Om vi hamnar under targeten är vi kalkylerar drona utan targetens nuvarande höjd, för att dronan ska kunna hålla siktet.
                if (transform.position.y < (myWeapon.GetTarget()).transform.position.y + 1.0f)
                {
                    Vector3 target = new Vector3(0, 0, 0);
                    Vector3 temp = new Vector3(0, 0, 0);


                    Vector3 direction = (transform.position - myWeapon.Target.transform.position).normalized;
                    temp = (direction * (myWeapon.Range * 0.9f)) + myWeapon.Target.transform.position;

                    target = new Vector3(temp.x, myWeapon.GetTarget().transform.position.y + 2f, temp.z);

                    myAttackPosition = target;
                }
                else
                {
                    // When the drone is already more than a unit above the target, this sentinel
                    // tells MoveToAttackPosition to treat the current position as the attack
                    // point.
                    myAttackPosition= new Vector3(-1, -1, -1);
                }
            }
        }

        /// <summary>
        /// Returns true when within 0.1 units of the attack point or when its y is -1. Otherwise it
        /// applies one frame of steering force and returns false.
        /// </summary>
        private bool MoveToAttackPosition()
        {
            if (Vector3.Distance(myAttackPosition, transform.position) <= 0.1f || myAttackPosition.y == -1)
            {
                return true;
            }
            // Braking starts once the remaining distance falls within v*v/(2a). With a speed of 1
            // and accelerationPerSec of 0.1, that is 1/0.2 = 5 units.
            if (Vector3.Distance(myAttackPosition, transform.position) <= (myCurrentStrength * myCurrentStrength) / ((2 * accelerationPerSec)))
            {
                Decelerate();
            }
            else
            {
                Accelerate();
            }
            Vector3 direction = (myAttackPosition - transform.position).normalized;
            Vector3 nextVelocity = direction * myCurrentStrength;
            // The force is proportional to the gap between desired and actual velocity, so it
            // shrinks as the body approaches the desired velocity.
            Vector3 currentVelocity = nextVelocity - myBody.velocity;
            // With gravity on, the vertical correction is dropped so steering does not counter the
            // fall.
            if (myBody.useGravity)
            {
                currentVelocity.y = 0f;
            }
            Vector3 currentForce = currentVelocity * accelerationPerSec;
            myBody.AddForce(currentForce);
            TiltRenderObjects(direction);
            return false;
        }

        /// <summary>
        /// Yaws the body about world up toward the target's AttackTransform, or toward the sniper
        /// rifle when attacking the player, and returns true once facing. Against a non-player
        /// target, being within 1 degree also counts as facing. Against the player, only a zero
        /// angle, a zero direction or being within 0.1 units ends the turn.
        /// </summary>
        private bool TurnToTarget()
        {
            bool hasFinishedTurning = false;
            Vector3 faceDirection = new Vector3(0, 0, 0);
            if (myWeapon.IsAttackingPlayer == false)
            {
                faceDirection = (myWeapon.GetTarget().AttackTransform.position - transform.position).normalized;
                if (faceDirection == Vector3.zero || Vector3.Angle(faceDirection, transform.forward) < 1f || Vector3.Distance(myWeapon.GetTarget().AttackTransform.position, transform.position) <= 0.1f)
                {
                    myBody.angularVelocity = Vector3.zero;

                    hasFinishedTurning = true;
                }
                else
                {
                    float turnAmountToFaceTarget = AngleAroundAxis(transform.forward, faceDirection, Vector3.up);
                    if (turnAmountToFaceTarget == 0f)
                    {
                        myBody.angularVelocity = Vector3.zero;
                        hasFinishedTurning = true;
                    }
                    else
                    {
                        // Angular velocity is the signed angle in degrees times deltaTime times
                        // turningSpeed, so the turn slows as the remaining angle shrinks. For
                        // example, 90 degrees at 50 fps with turningSpeed 2 gives 3.6 radians per
                        // second.
                        Vector3 myCurrentRotation = Vector3.up * turnAmountToFaceTarget * (Time.deltaTime * turningSpeed);
                        myBody.angularVelocity = myCurrentRotation;
                        hasFinishedTurning = false;
                    }
                }
            }
            else//player is being attacked
            {
                faceDirection = (ActiveSniperRifle.Instance.transform.position - this.transform.position).normalized;
                if (faceDirection == Vector3.zero || Vector3.Distance(ActiveSniperRifle.Instance.transform.position, transform.position) <= 0.1f)
                {
                    myBody.angularVelocity = Vector3.zero;

                    hasFinishedTurning = true;
                }
                else
                {
                    float turnAmountToFaceTarget = AngleAroundAxis(transform.forward, faceDirection, Vector3.up);
                    if (turnAmountToFaceTarget == 0f)
                    {
                        myBody.angularVelocity = Vector3.zero;
                        hasFinishedTurning = true;
                    }
                    else
                    {
                        Vector3 myCurrentRotation = Vector3.up * turnAmountToFaceTarget * (Time.deltaTime * turningSpeed);
                        myBody.angularVelocity = myCurrentRotation;
                        hasFinishedTurning = false;
                    }
                }
            }
            // The tilt uses the facing direction here, so the visual roll leans toward the target
            // while the drone turns in place.
            TiltRenderObjects(faceDirection);
            return hasFinishedTurning;
        }

        /// <summary>
        /// Steers toward the patrol destination, or holds position when there is none. It uses the
        /// same braking test and velocity-error force as MoveToAttackPosition, plus a yaw toward
        /// the travel direction. While exploding, steering is replaced by a push along
        /// explodingDirection and a spin proportional to current speed, both scaled by deltaTime.
        /// </summary>
        private void Move()
        {
            Vector3 myCurrentPosition = myCurrentTargetDestination != null ? myCurrentTargetDestination.position : transform.position;
            Vector3 dronePosition = transform.position;
            if (Vector3.Distance(myCurrentPosition, dronePosition) <= ((myCurrentStrength * myCurrentStrength) / (2 * accelerationPerSec)))
            {
                Decelerate();
            }
            else
            {
                Accelerate();
            }
            Vector3 direction = (myCurrentPosition - transform.position).normalized;
            Vector3 nextVelocity = direction * myCurrentStrength;
            Vector3 currentVelocity = nextVelocity - myBody.velocity;
            if (myBody.useGravity)
            {
                currentVelocity.y = 0f;
            }
            Vector3 currentForce = currentVelocity * accelerationPerSec;

            Vector3 faceDirection = direction;
            Vector3 angularVelocity;
            // No yaw while waiting at a waypoint, so the drone hovers without spinning.
            if (faceDirection == Vector3.zero
                || Vector3.Distance(myCurrentPosition, transform.position) <= 0.1f
                || myCurrentState == DroneState.STATE_AT_WAYPOINT
                )
            {
                angularVelocity = Vector3.zero;
            }
            else
            {
                float turnAmountToFaceTarget = AngleAroundAxis(transform.forward, faceDirection, Vector3.up);
                angularVelocity = Vector3.up * turnAmountToFaceTarget * (Time.deltaTime * turningSpeed);
            }
            if (!isExploding)
            {
                myBody.AddForce(currentForce);
                myBody.angularVelocity = angularVelocity;
            }
            else
            {
                myBody.AddForce(explodingDirection * myCurrentStrength * Time.deltaTime);
                myBody.AddTorque(Vector3.up * (myCurrentStrength * 50.0f) * Time.deltaTime);
            }
            // When the drone sits on the point, each component equal within float tolerance,
            // velocity eases toward zero by a third of deltaTime per frame.
            if (Mathf.Approximately(myCurrentPosition.x, dronePosition.x) && Mathf.Approximately(myCurrentPosition.y, dronePosition.y) && Mathf.Approximately(myCurrentPosition.z, dronePosition.z))
            {
                myBody.velocity = Vector3.Lerp(myBody.velocity, Vector3.zero, (Time.deltaTime / 3));
            }
            TiltRenderObjects(direction);
        }

        /// <summary>
        /// Adds accelerationPerSec per second until forceStrength is reached, and the last step can
        /// overshoot slightly. With 0.1 and 1, the ramp from rest takes about 10 seconds.
        /// </summary>
        private void Accelerate()
        {
            if (myCurrentStrength < forceStrength)
            {
                myCurrentStrength += accelerationPerSec * Time.deltaTime;
            }
        }

        /// <summary>
        /// Lowers speed at the same rate. If that takes it to zero or below, the same amount is
        /// added back, so speed hovers at or just above zero rather than going negative.
        /// </summary>
        private void Decelerate()
        {
            if (myCurrentStrength > 0)
            {
                myCurrentStrength -= accelerationPerSec * Time.deltaTime;
            }
            if (myCurrentStrength <= 0f)
            {
                myCurrentStrength += accelerationPerSec * Time.deltaTime;
                return;
            }
        }

        /// <summary>
        /// Signed angle in degrees from dirA to dirB around axis. Both vectors are flattened onto
        /// the plane perpendicular to axis, the unsigned angle is taken, and the sign comes from
        /// whether their cross product points along the axis. Around up, forward (0,0,1) to right
        /// (1,0,0) gives a cross of (0,1,0), so the result is +90.
        /// </summary>
        public static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
        {
            dirA -= Vector3.Project(dirA, axis);
            dirB -= Vector3.Project(dirB, axis);
            float num = Vector3.Angle(dirA, dirB);
            return num * ((Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) >= 0f) ? 1f : -1f);
        }

        /// <summary>
        /// Pitch eases toward half the speed, so a speed of 10 aims at 5 degrees, and it is clamped
        /// to ±15 when applied. Roll eases toward -35 times how far the given direction points
        /// along the drone's right, so moving straight right aims at -35 degrees. The visual child
        /// is rotated only while the speed exceeds 0.1, so it keeps its last pose when nearly
        /// still.
        /// </summary>
        private void TiltRenderObjects(Vector3 nextDirection)
        {
            float targetPitchAngle = 0, velocity = myBody.velocity.magnitude;

            if (velocity < -0.1f)
            {
                targetPitchAngle = -1;
            }
            else if (velocity > 0.1f)
            {
                targetPitchAngle = 1;
            }
            pitchAngle = Mathf.Lerp(pitchAngle, targetPitchAngle * velocity / 2.0f, Time.deltaTime);

            if (droneRenderables)
            {
                float targetRollAngle = 0f;

                if (!isExploding)
                {
                    targetRollAngle = Vector3.Dot(nextDirection, transform.right);
                }
                else
                {
                    // While exploding, the roll follows the crash push rather than the steering
                    // direction.
                    targetRollAngle = Vector3.Dot(explodingDirection, transform.right);
                }

				rollAngle = Mathf.Lerp(rollAngle, targetRollAngle * -35f, Time.deltaTime);

                //renderers
                if (Mathf.Abs(velocity) > 0.1f)
                {
                    droneRenderables.eulerAngles = new Vector3(Mathf.Clamp(pitchAngle, -15f, 15f), droneRenderables.eulerAngles.y, rollAngle);
                }


            }
        }

        /// <summary>
        /// True only when the weapon has a target and GameHelpers reports line of sight to it;
        /// losing sight ends a non-player attack.
        /// </summary>
        private bool StillHasVisionToTarget()
        {
            if (myWeapon.GetTarget() != null)
            {
                var currTarget = myWeapon.GetTarget();
                if(GameHelpers.HasLineOfSightToObject(this.transform.position, currTarget.transform.position, currTarget.gameObject))
                {
                    return true;
                }

                return false;

            }

            return false;
        }


        /// <summary>
        /// Only assigns the state, with no enter or exit work, so callers reset timers and attack
        /// points themselves.
        /// </summary>
        private void SwitchState(DroneState newState)
        {
            myCurrentState = newState;
        }

        /// <summary>
        /// Lowers local health and starts the crash at zero by setting the push direction to the
        /// current forward and enabling gravity, after which Update holds the exploding state. The
        /// damage reaches VehicleHealth only when it would leave that health above zero. A lethal
        /// amount is not passed on, and the drone is finished by TakeRealDamage on its next
        /// collision.
        /// </summary>
        public override void TakeDamage(float damage, Vector3 damageSource = new Vector3())
        {
            currentHealth -= damage;
            if (currentHealth <= 0f)
            {
                isExploding = true;
                explodingDirection = transform.forward;
                myBody.useGravity = true;
            }
            if (vHealth.health - damage > 0)
            {
                vHealth.TakeDamage(damage, damageSource);
            }
        }

        /// <summary>
        /// Passes damage straight to VehicleHealth with no source position, skipping the local
        /// health and the threshold check in TakeDamage.
        /// </summary>
        public void TakeRealDamage(float damage)
        {
            vHealth.TakeDamage(damage, Vector3.zero);
        }

        /// <summary>
        /// A null shooter stands for the player: friendly drones ignore it, and other drones
        /// without a target switch the weapon to attacking the player. A non-null shooter becomes
        /// the weapon's target only if it has none. In both cases the attack point is recomputed,
        /// which gives the stay-in-place sentinel when the drone is more than a unit above the
        /// target.
        /// </summary>
        public override void IsShotAt(InteractiveObject interactiveObject, Vector3 dangerPosition)
        {

            if (interactiveObject == null)
            {
                if (GetComponent<TeamIdentifier>().IsFriendly)
                {
                    return;
                }
                else
                if (!myWeapon.HasTarget)
                {
                    myWeapon.IsAttackingPlayer = true;
                    CalculateAttackPosition();
                }
            }
            else
            {
                if (!myWeapon.HasTarget)
                {
                    myWeapon.SetTarget(interactiveObject);
                }
                CalculateAttackPosition();
            }

        }
    }
}
