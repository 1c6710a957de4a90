/*
 * Drives a drone moved by physics through a state machine that Update advances once per frame. The
 * created state caches components and picks a mode: follow an owner by hopping between waypoints,
 * with box casts testing line of sight, or cycle through fixed patrol points with random idle
 * times. IsShotAt stores a weapons target, and that makes Update force the attack state. Attack
 * and attack-wait then alternate between flying to random points around the target and pausing
 * with canShoot raised. Each state that moves the drone calls Move, which turns myCurrentStrength
 * and myCurrentDestination into forces, yaw and visual tilt.
 */
using System;
using tactical.gamemode;
using tactical.gamemode.sniper;
using UnityEngine;
using tactical.misc;
using tactical.objects.weapons;
using tactical.scene;

namespace tactical.objects.vehicles.drone
{
    public class DroneController : InteractiveObject
    {
        enum DroneState
        {
            STATE_NONE,
            STATE_CREATED,
            STATE_IDLE,
            STATE_AT_WAYPOINT,
            STATE_PATROL,
            STATE_PATROL_WITH_HUMAN,
            STATE_SELECT_TARGET,
            STATE_ATTACK,
            STATE_ATTACK_WAIT
        }

        #region PublicVariables

        [SerializeField]
        private bool renderDebugStuff;
        /// <summary>
        /// Supplies waypoint lookups for owner following; if it is left unassigned, the created
        /// state makes one with new.
        /// </summary>
        [SerializeField]
        private DroneWaypointController waypointController;
        /// <summary>
        /// Visited in order and wrapped back to the first; used only when no owner is set.
        /// </summary>
        [SerializeField]
        private WaypointInfo[] patrolPoints;
        /// <summary>
        /// When set, the drone follows this object instead of patrolling its points.
        /// </summary>
        [SerializeField]
        private InteractiveObject owner;
        /// <summary>
        /// Follow radius: the drone goes idle inside it, and re-paths once it is farther than this
        /// from the owner's recorded position.
        /// </summary>
        [SerializeField]
        private float distanceToOwner;

        /// <summary>
        /// Top speed that myCurrentStrength ramps up to; friendly drones scale it in Start.
        /// </summary>
        [SerializeField]
        private float forceStrength = 1f;
        /// <summary>
        /// Used three ways: the per-second change of myCurrentStrength, the divisor in Move's
        /// stopping distance, and the gain on the velocity error that becomes the applied force.
        /// </summary>
        [SerializeField]
        private float accelerationPerSec = 0.1f;

        /// <summary>
        /// Multiplies the yaw angle toward the destination when Move sets angular velocity.
        /// </summary>
        [SerializeField]
        private float turningSpeed = 2f;
        /// <summary>
        /// Bounds of the random pause in attack-wait, drawn again each time the drone reaches an
        /// attack point.
        /// </summary>
        [SerializeField]
        private float minAttackWait = 0.5f;
        [SerializeField]
        private float maxAttackWait = 2f;
        /// <summary>
        /// Seconds spent attacking the player before a dodge can trigger.
        /// </summary>
        [SerializeField]
        private float dodgeDownTime = 3f;
        /// <summary>
        /// Sideways x offset added to or subtracted from the attack point when dodging the player's
        /// aim.
        /// </summary>
        [SerializeField]
        private float dodgeDistanceInUnits = 3f;
        /// <summary>
        /// Height above the ground, found by a downward raycast, for attack points chosen around a
        /// unit target.
        /// </summary>
        [SerializeField]
        private float attackHeightWhenAttackingUnits = 3f;
        /// <summary>
        /// Radius of the sphere of random attack points around the point the player is aiming at.
        /// </summary>
        [SerializeField]
        private float sphereSizeWhenAttackingPlayer = 3f;

        /// <summary>
        /// Push direction that Move uses while isExploding is set; it also drives the roll then.
        /// </summary>
        [SerializeField]
        public Vector3 explodingDirection = new Vector3(0,0,0);
        [SerializeField]
        public float timeUntilExplosion = 3f;
        /// <summary>
        /// Scales the exploding push per second; the spin torque uses twice this value.
        /// </summary>
        [SerializeField]
        private float forceWhenExploding = 1500f;
        /// <summary>
        /// While true, Move replaces steering with the exploding push and spin, and the waiting
        /// states stop zeroing strength.
        /// </summary>
        [SerializeField]
        public bool isExploding;

        #endregion
        #region PrivateVariables

        /// <summary>
        /// Previous state, written by SwitchState; the idle state checks it to learn whether it
        /// came from following the owner.
        /// </summary>
        private DroneState myLastState;

        private DroneState myCurrentState = DroneState.STATE_CREATED;
        /// <summary>
        /// Point that Move steers toward this frame.
        /// </summary>
        private Vector3 myCurrentDestination = new Vector3(0, 0, 0);
        /// <summary>
        /// Owner position captured when the path was computed, or the current patrol point.
        /// </summary>
        private Vector3 myCurrentEndDestination = new Vector3(0, 0, 0);
        /// <summary>
        /// Final goal near the owner, between its two closest waypoints; drawn in magenta by the
        /// gizmos.
        /// </summary>
        private Vector3 myFinalDestination = new Vector3(0, 0, 0);
        private DroneWaypoint myCurrentWaypoint;

        /// <summary>
        /// Current speed along the travel direction, from 0 up to about forceStrength.
        /// </summary>
        private float myCurrentStrength;
        /// <summary>
        /// Seconds spent at the current waypoint or patrol point.
        /// </summary>
        private float myTimer;
        /// <summary>
        /// Elapsed time of the current attack pause, compared against myCurrentAttackWaitTimer.
        /// </summary>
        private float myAttackWaitTimer;
        private float myCurrentAttackWaitTimer;
        private int currentWaypointIndex;
        /// <summary>
        /// Object to attack; while it is set, or while attacking the player, Update forces the
        /// attack state.
        /// </summary>
        private GameObject myWeaponsTarget;
        private bool myIsAttackingPlayer;
        /// <summary>
        /// True while flying to a chosen attack point; no new point is picked until this one is
        /// reached.
        /// </summary>
        private bool flyingToTargetInsideSphere;
        private Rigidbody myBody;
        private Transform droneBody;
        private Transform rotorPlanes;
        /// <summary>
        /// Accumulates time while attacking the player, and is reset whenever a new attack point is
        /// committed.
        /// </summary>
        private float dodgeTimer;
        #endregion
        #region PublicMethods
        /// <summary>
        /// Zeroed each frame by the attack-wait, idle and at-waypoint states.
        /// </summary>
        public Vector3 currentHeadingPos;

        /// <summary>
        /// Visual tilt of the drone body in degrees, eased on each Move call; pitch is clamped to
        /// ±15 when it is applied.
        /// </summary>
        public float pitchAngle = 0;
        public float rollAngle = 0;

        /// <summary>
        /// Raised only during attack-wait and exposed through CanShoot.
        /// </summary>
        private bool canShoot;
        #endregion

        #region MONOBEHAVIOUR METHODS

        // Use this for initialization
        private void Start()
        {
            // Friendly drones get speed, explode-on-death and health adjustments from player
            // stats; drones on other teams keep their inspector values. For example, a droneSpeed
            // modifier of 0.25 turns a forceStrength of 1 into 1.25.
            if (GetComponent<global::tactical.misc.TeamIdentifier>().TeamId == global::tactical.misc.TeamIdentifier.Team.TEAM_FRIENDLY)
            {
                forceStrength += forceStrength * TechModifiers.droneSpeed[GamePlayerStats.TechDroneSpeedLevel];
                VehicleHealth myVehicleHealth = GetComponent<VehicleHealth>();
                if (myVehicleHealth)
                {
                    if (GamePlayerStats.TechDroneExplodeOnDeath)
                    {
                        // The death explosion reaches everything within 8 units and deals the
                        // maximum float damage.
                        myVehicleHealth.radiusToDamageOnDeath = 8f;
                        myVehicleHealth.ExplosiveDamageToDealOnDeath = float.MaxValue;
                    }

                    SceneCommon sceneCommon = FindObjectOfType<SceneCommon>();
                    if (sceneCommon)
                    {
                        // In the sniper scene, health is replaced with this level's enemy health.
                        if (sceneCommon.CurrentSceneType == SceneCommon.SceneType.SCENE_SNIPER)
                        {
                            myVehicleHealth.health = GamePlayerStats.EnemyHealthThisLevel;
                        }
                    }


                }
            }
        }

        private void OnEnable()
        {
            // Keeps the target registry and IsAlive in step with whether the object is active.
            GameHelpers.SetTargetActive(this);
            IsAlive = true;
        }

        private void OnDisable()
        {
            GameHelpers.SetTargetDeactive(this);
            IsAlive = false;
        }

        void OnCollision()
        {

        }

        private void Update()
        {
            // Any target overrides the current state except attack-wait, so a pause runs out its
            // timer before attacking resumes.
            if (myWeaponsTarget != null || myIsAttackingPlayer)
            {
                if (myCurrentState != DroneState.STATE_ATTACK_WAIT)
                {
                    SwitchState(DroneState.STATE_ATTACK);
                }
            }
            // STATE_NONE and STATE_SELECT_TARGET have no case here, so nothing runs for them.
            switch (myCurrentState)
            {
                case DroneState.STATE_CREATED:
                    {
                        UpdateCreatedState();
                        break;
                    }
                case DroneState.STATE_ATTACK:
                    {
                        UpdateAttackState();
                        break;
                    }
                case DroneState.STATE_ATTACK_WAIT:
                    {
                        UpdateAttackWaitState();
                        break;
                    }
                case DroneState.STATE_IDLE:
                    {
                        UpdateIdleState();
                        break;
                    }
                case DroneState.STATE_AT_WAYPOINT:
                    {
                        UpdateAtWaypointState();
                        break;
                    }
                case DroneState.STATE_PATROL:
                    {
                        UpdatePatrolState();
                        break;
                    }
                case DroneState.STATE_PATROL_WITH_HUMAN:
                    {
                        UpdatePatrolWithHumanState();
                        break;
                    }
            }
        }
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Fraction of top speed currently in use: strength 0.5 with a forceStrength of 2 gives
        /// 0.25.
        /// </summary>
        public float GetTiltMultiplier()
        {
            float currentCalculation = myCurrentStrength;
            float maxCalculation = forceStrength;
            return (currentCalculation / maxCalculation);
        }

        /// <summary>
        /// Returns true when a box starting at the collider's centre can sweep to the target
        /// without hitting anything. The half-extents are 1.2 times the full collider size, so the
        /// swept box is wider than the drone. The mask skips the Drone and DroneWeakspot layers so
        /// the drone's own colliders do not block. Direction and distance are measured from the
        /// transform position, not from the collider centre.
        /// </summary>
        private bool BoxCastToTarget(Vector3 aTargetPos)
        {
            Vector3 myPos = transform.position + GetComponent<BoxCollider>().center;
            Vector3 myHalfSize = GetComponent<BoxCollider>().size * 1.2f;
            Vector3 myTargetPos = aTargetPos - transform.position;
            float myDistanceToTarget = Vector3.Distance(aTargetPos, transform.position);
            LayerMask myLayer = (~((1 << LayerMask.NameToLayer("DroneWeakspot")) | (1 << LayerMask.NameToLayer("Drone"))));
            if (Physics.BoxCast(myPos, myHalfSize, myTargetPos.normalized, transform.rotation, myDistanceToTarget, myLayer))
            {
                return false;
            }
            return true;
        }

        public void UpdateWeaponTarget()
        {
        }

        #endregion
        #region DEBUGDRAWING METHODS

        /// <summary>
        /// With renderDebugStuff on, shows the final destination, the player-attack sphere and the
        /// current destination; it needs a main camera and a DroneWeapon child.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (renderDebugStuff)
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawLine(transform.position, myFinalDestination);
                Gizmos.DrawSphere(Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, GetComponentInChildren<DroneWeapon>().GetDistanceToTarget())), sphereSizeWhenAttackingPlayer);
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(transform.position, myCurrentDestination);
            }
        }

        #endregion

        #region PRIVATEMETHODS

        /// <summary>
        /// Signed angle in degrees from dirA to dirB around axis. Both vectors are flattened onto
        /// the plane perpendicular to axis, the unsigned angle is taken, and the sign depends on
        /// whether their cross product points along axis. With axis up, going from (0,0,1) to
        /// (1,0,0) gives a cross of (0,1,0), so the result is +90; the reverse gives -90.
        /// </summary>
        public static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
        {
            dirA = dirA - Vector3.Project(dirA, axis);
            dirB = dirB - Vector3.Project(dirB, axis);
            float angle = Vector3.Angle(dirA, dirB);
            return angle * (Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -1 : 1);
        }

        /// <summary>
        /// Aims for a point between the two waypoints nearest the owner. If the box cast is clear
        /// the drone flies straight there; otherwise it first heads to the waypoint nearest the
        /// drone. It also switches to the follow-owner state, and it needs owner to be set.
        /// </summary>
        private void CalculateNewPathToOwner()
        {
            myCurrentEndDestination = owner.transform.position;
            SwitchState(DroneState.STATE_PATROL_WITH_HUMAN);
            DroneWaypoint myClosestWaypoint = waypointController.FindClosestWaypoint(myCurrentEndDestination);
            DroneWaypoint mySecondClosestWaypoint = myClosestWaypoint.GetClosestWaypointExceptMe(myCurrentEndDestination);
            myFinalDestination = waypointController.FindPositionBetweenTwoWaypoints(myClosestWaypoint.transform.position, mySecondClosestWaypoint.transform.position, myCurrentEndDestination);
            if (BoxCastToTarget(myFinalDestination))
            {
                myCurrentWaypoint = waypointController.FindClosestWaypoint(myFinalDestination);
                myCurrentDestination = myFinalDestination;
            }
            else
            {
                myCurrentWaypoint = waypointController.FindClosestWaypoint(this.transform.position);
                myCurrentDestination = myCurrentWaypoint.transform.position;
            }
        }

        public bool CanShoot()
        {
            return canShoot;
        }

        #region STATE METHODS

        /// <summary>
        /// Setup that runs while the drone is in the created state. It starts calling
        /// UpdateWeaponTarget every 0.33 s after 1 s, caches the Rigidbody and the DroneBody and
        /// RotorPlanes children, and then chooses a mode. It leaves the created state only when an
        /// owner or patrol points are set.
        /// </summary>
        private void UpdateCreatedState()
        {
            InvokeRepeating("UpdateWeaponTarget", 1f, 0.33f);
            myBody = GetComponent<Rigidbody>();
            droneBody = GameHelpers.FindChildRecursive(this.gameObject, "DroneBody").transform;
            rotorPlanes = GameHelpers.FindChildRecursive(this.gameObject, "RotorPlanes").transform;
            canShoot = false;
            if (waypointController == null)
                waypointController = new DroneWaypointController();
            if (owner != null)
            {
                // Owner mode repeats the steps of CalculateNewPathToOwner inline.
                myCurrentEndDestination = owner.transform.position;
                SwitchState(DroneState.STATE_PATROL_WITH_HUMAN);
                DroneWaypoint myClosestWaypoint = waypointController.FindClosestWaypoint(myCurrentEndDestination);
                DroneWaypoint mySecondClosestWaypoint = myClosestWaypoint.GetClosestWaypointExceptMe(myCurrentEndDestination);
                myFinalDestination = waypointController.FindPositionBetweenTwoWaypoints(myClosestWaypoint.transform.position, mySecondClosestWaypoint.transform.position, myCurrentEndDestination);
                if (BoxCastToTarget(myFinalDestination))
                {
                    myCurrentWaypoint = waypointController.FindClosestWaypoint(myFinalDestination);
                    myCurrentDestination = myFinalDestination;
                }
                else
                {
                    myCurrentWaypoint = waypointController.FindClosestWaypoint(this.transform.position);
                    myCurrentDestination = myCurrentWaypoint.transform.position;
                }
            }
            else if (patrolPoints != null && patrolPoints.Length > 0)
            {
                // Each patrol point gets its own random idle time, drawn once between its min and
                // max.
                for (int i = 0; i < patrolPoints.Length; ++i)
                {
                    patrolPoints[i].idleTime = UnityEngine.Random.Range(patrolPoints[i].MinIdleTime, patrolPoints[i].MaxIdleTime);
                }
                // Patrol starts at currentWaypointIndex, which is 0 on a fresh drone.
                myCurrentEndDestination = patrolPoints[currentWaypointIndex].WaypointTransform.position;
                SwitchState(DroneState.STATE_PATROL);
                myFinalDestination = myCurrentEndDestination;
                myCurrentDestination = myFinalDestination;
            }
            else
            {
                if (owner == null)
                {
                    Debug.Log("Drone hasnt an Owner, give it an owner");
                }

                if (waypointController.myWaypointList.Count == 0)
                {
                    Debug.Log("Drone hasnt set waypoints, give it some waypoints");
                }
            }
        }

        private void UpdateAttackState()
        {
            // When the target is lost, the drone returns to following its owner or to patrolling.
            if (myWeaponsTarget == null && !myIsAttackingPlayer)
            {
                if (owner != null)
                {
                    myCurrentEndDestination = owner.transform.position;
                    SwitchState(DroneState.STATE_PATROL_WITH_HUMAN);
                    DroneWaypoint myClosestWaypoint = waypointController.FindClosestWaypoint(myCurrentEndDestination);
                    DroneWaypoint mySecondClosestWaypoint = myClosestWaypoint.GetClosestWaypointExceptMe(myCurrentEndDestination);
                    myFinalDestination = waypointController.FindPositionBetweenTwoWaypoints(myClosestWaypoint.transform.position, mySecondClosestWaypoint.transform.position, myCurrentEndDestination);
                }
                else
                {
                    myCurrentDestination = patrolPoints[currentWaypointIndex].WaypointTransform.position;
                    SwitchState(DroneState.STATE_PATROL);
                    myFinalDestination = myCurrentDestination;
                }
            }
            if (myWeaponsTarget != null || myIsAttackingPlayer)
            {
                if (!flyingToTargetInsideSphere)
                {
                    Vector3 myTargetPosition;
                    if (myIsAttackingPlayer)
                    {
                        // Player attack point: a point on the surface of a sphere of radius
                        // sphereSizeWhenAttackingPlayer, centred on the screen-centre point at the
                        // weapon's target distance from the camera.
                        myTargetPosition = UnityEngine.Random.onUnitSphere * sphereSizeWhenAttackingPlayer;
                        Vector3 position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, GetComponentInChildren<DroneWeapon>().GetDistanceToTarget()));
                        myTargetPosition += position;
                        // Raised in steps of 0.1 until it is at least 0.2 above the rifle; a point
                        // at y 4.0 with the rifle at y 5 ends near 5.2 after about 12 steps.
                        while (myTargetPosition.y < ActiveSniperRifle.Instance.transform.position.y + 0.2f)
                        {
                            myTargetPosition.y += 0.1f;
                        }
                    }
                    else
                    {
                        // Unit attack point: on a 5-unit sphere around the target, then lifted
                        // above the target's height in the same way.
                        myTargetPosition = UnityEngine.Random.onUnitSphere * 5;
                        myTargetPosition += myWeaponsTarget.transform.position;
                        while (myTargetPosition.y < myWeaponsTarget.transform.position.y + 0.2f)
                        {
                            myTargetPosition.y += 0.1f;
                        }
                    }

                    //Check that in a player attack, im not attaking too high or too low
                    if (myIsAttackingPlayer)
                    {
                        // The point is then kept between 0.2 and 1 above the camera. With the
                        // camera at y 10 and the point at 12.35, the first loop does nothing and
                        // the second lowers it 14 steps to 10.95.
                        float myCameraHeight = Camera.main.transform.position.y;
                        while (myTargetPosition.y < myCameraHeight + 0.2f)
                        {
                            myTargetPosition.y += 0.1f;
                        }

                        while (myTargetPosition.y > myCameraHeight + 1f)
                        {
                            myTargetPosition.y -= 0.1f;
                        }

                        dodgeTimer += Time.deltaTime;
                        RaycastHit myHit;
                        // A dodge needs dodgeDownTime of attacking and the camera's forward ray
                        // hitting this drone's own collider, meaning the player is aiming at it;
                        // the point then shifts left or right with equal odds.
                        if (dodgeTimer >= dodgeDownTime && Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out myHit) && myHit.collider == GetComponent<Collider>())
                        {

                            float randomNumber = UnityEngine.Random.value;
                            if (randomNumber >= 0.5f)
                            {
                                myTargetPosition.x -= dodgeDistanceInUnits;
                            }
                            else
                            {
                                myTargetPosition.x += dodgeDistanceInUnits;
                            }
                        }
                    }
                    else
                    {
                        RaycastHit myHit2;
                        // Puts the point attackHeightWhenAttackingUnits above whatever the
                        // downward ray hits below it.
                        Physics.Raycast(myTargetPosition, Vector3.down, out myHit2);
                        myTargetPosition.y = myTargetPosition.y - myHit2.distance + attackHeightWhenAttackingUnits;
                    }

                    // Only a point reachable with a clear box cast is committed; otherwise another
                    // random point is tried next frame.
                    if (BoxCastToTarget(myTargetPosition))
                    {
                        flyingToTargetInsideSphere = true;
                        myCurrentDestination = myTargetPosition;
                        dodgeTimer = 0;
                    }
                }
                else
                {
                    // Within 0.25 units counts as arrival, and the length of the pause is drawn at
                    // that moment.
                    if (Vector3.Distance(this.transform.position, myCurrentDestination) <= 0.25f)
                    {
                        flyingToTargetInsideSphere = false;
                        SwitchState(DroneState.STATE_ATTACK_WAIT);
                        myCurrentAttackWaitTimer = UnityEngine.Random.Range(minAttackWait, maxAttackWait);
                    }

                }
                // Move runs on every attack frame, including frames where no point has been
                // committed yet.
                Move();
            }
        }

        /// <summary>
        /// Hovers with canShoot raised until the drawn pause ends. Move runs before strength is
        /// zeroed, so each frame's Move starts from the zero the previous frame left, and the spin
        /// is stopped. While exploding, strength is kept.
        /// </summary>
        private void UpdateAttackWaitState()
        {
            myAttackWaitTimer += Time.deltaTime;
            canShoot = true;
            Move();
            if (!isExploding)
            {
                myCurrentStrength = 0;
                myBody.angularVelocity = Vector3.zero;
            }
            currentHeadingPos = new Vector3(0, 0, 0);

            if (myAttackWaitTimer >= myCurrentAttackWaitTimer)
            {
                myAttackWaitTimer = 0;
                // flyingToTargetInsideSphere is already false here, so the attack state picks a
                // fresh attack point.
                SwitchState(DroneState.STATE_ATTACK);
                canShoot = false;
            }
        }

        /// <summary>
        /// Applies no forces. It only watches for the drone being farther than distanceToOwner from
        /// the owner's recorded position, and then re-paths. This happens only when idle was
        /// entered from owner following and the owner is still alive; a dead owner sends the drone
        /// to patrol instead.
        /// </summary>
        private void UpdateIdleState()
        {
            Vector3 myCompareToPos = myCurrentEndDestination;
            Vector3 myCurrentPos = this.transform.position;
            if (!isExploding)
            {
                myCurrentStrength = 0;
            }
            currentHeadingPos = new Vector3(0, 0, 0);

            if (myLastState == DroneState.STATE_PATROL_WITH_HUMAN && CheckIfOwnerIsAliveAndHandleIt())
            {
                if (Vector3.Distance(myCompareToPos, myCurrentPos) > distanceToOwner)
                {
                    CalculateNewPathToOwner();
                }
            }
        }

        /// <summary>
        /// Pauses at a reached point while still calling Move, and zeroes strength and spin unless
        /// the drone is exploding.
        /// </summary>
        private void UpdateAtWaypointState()
        {
            myTimer += Time.deltaTime;
            currentHeadingPos = new Vector3(0, 0, 0);
            Move();
            if (!isExploding)
            {
                myCurrentStrength = 0;
                myBody.angularVelocity = Vector3.zero;
            }
            if (owner != null)
            {
                // Owner mode waits for the waypoint's own myWaitTimer, then re-paths toward a
                // living owner or falls back to patrol.
                if (myTimer >= myCurrentWaypoint.myWaitTimer)
                {
                    if (owner != null && owner.IsAlive)
                    {
                        CalculateNewPathToOwner();
                    }
                    else
                    {
                        SwitchState(DroneState.STATE_PATROL);
                    }
                    // This runs after CalculateNewPathToOwner, so the next hop becomes the
                    // waypoint, other than the current one, that is closest to the final
                    // destination.
                    myCurrentWaypoint = myCurrentWaypoint.GetClosestWaypointExceptMe(myFinalDestination);
                    myCurrentDestination = myCurrentWaypoint.transform.position;
                    myTimer = 0;
                }
            }
            else if (myTimer > patrolPoints[currentWaypointIndex].idleTime)
            {
                // Patrol mode waits for the point's random idle time, then advances with
                // wrap-around: with 3 points, index 2 becomes 3 and resets to 0.
                SwitchState(DroneState.STATE_PATROL);
                ++currentWaypointIndex;
                if (currentWaypointIndex > patrolPoints.Length - 1)
                    currentWaypointIndex = 0;
                myCurrentDestination = patrolPoints[currentWaypointIndex].WaypointTransform.position;
                myTimer = 0;
            }
        }

        private void UpdatePatrolState()
        {
            Vector3 myCompareToPos = myCurrentDestination;
            Vector3 myCurrentPos = this.transform.position;
            // Within 0.75 units the drone counts as arrived and the waypoint timer restarts;
            // otherwise it keeps flying.
            if (Vector3.Distance(myCompareToPos, myCurrentPos) <= 0.75f)
            {
                SwitchState(DroneState.STATE_AT_WAYPOINT);
                myTimer = 0;
            }
            else
            {
                Move();
            }
        }

        private void UpdatePatrolWithHumanState()
        {
            // When the owner is dead, the check has already switched the drone to patrol.
            if (!CheckIfOwnerIsAliveAndHandleIt())
            {
                return;
            }
            Vector3 myCompareToPos = myCurrentDestination;
            Vector3 myCompareToPosInHuman = myCurrentEndDestination;
            Vector3 myCurrentPos = this.transform.position;
            
            // Line of sight is tested again every frame. If it is clear, the drone flies straight
            // to the final point. If it is blocked, the drone heads for its nearest waypoint, or
            // for the waypoint nearest the final point when that one is in view.
            if (BoxCastToTarget(myFinalDestination))
            {
                myCurrentDestination = myFinalDestination;
                myCurrentWaypoint = waypointController.FindClosestWaypoint(myCurrentDestination);
            }
            else
            {
                myCurrentWaypoint = waypointController.FindClosestWaypoint(this.transform.position);
                myCurrentDestination = myCurrentWaypoint.transform.position;
                //Find another possible destination
                DroneWaypoint mySecondBest = myCurrentWaypoint.GetClosestWaypointExceptMe(myFinalDestination);
                if (BoxCastToTarget(mySecondBest.transform.position))
                {
                    myCurrentDestination = mySecondBest.transform.position;
                    myCurrentWaypoint = mySecondBest;
                }
            }
            // The arrival and follow-radius checks use the destination and owner position captured
            // at the top of this frame, before the update above; arrival is checked first.
            if (Vector3.Distance(myCompareToPos, myCurrentPos) <= 0.75f)
            {
                SwitchState(DroneState.STATE_AT_WAYPOINT);
            }
            else
            {
                if (Vector3.Distance(myCompareToPosInHuman, myCurrentPos) <= distanceToOwner)
                {
                    SwitchState(DroneState.STATE_IDLE);
                }
                else
                {
                    Move();
                }
            }
        }

        /// <summary>
        /// Every state change goes through here, which keeps myLastState one step behind.
        /// </summary>
        private void SwitchState(DroneState newState)
        {
            myLastState = myCurrentState;
            myCurrentState = newState;
        }

        /// <summary>
        /// Returns false and sends the drone to patrol from its nearest waypoint when an owner
        /// exists but is dead; with no owner it returns true.
        /// </summary>
        private bool CheckIfOwnerIsAliveAndHandleIt()
        {
            if (owner != null && !owner.IsAlive)
            {
                myCurrentWaypoint = waypointController.FindClosestWaypoint(this.transform.position);
                myCurrentDestination = myCurrentWaypoint.transform.position;
                SwitchState(DroneState.STATE_PATROL);
                return false;
            }
            return true;
        }

        #endregion
        #region MOVEMENTZ

        /// <summary>
        /// Steers toward myCurrentDestination using a speed ramp, yaw and body tilt. The ramp
        /// brakes once the remaining distance is within the stopping distance v²/(2a). With
        /// strength 1 and accelerationPerSec 0.1 that is 1/0.2 = 5 units, so braking starts 5 units
        /// out.
        /// </summary>
        void Move()
        {
            Vector3 myCompareToPos = myCurrentDestination;
            Vector3 myCurrentPos = this.transform.position;
            if (Vector3.Distance(myCompareToPos, myCurrentPos) <= ((myCurrentStrength * myCurrentStrength) / (2 * accelerationPerSec)))
            {
                Decelerate();
            }
            else
                Accelerate();

            Vector3 myCalculatedDirection = myCurrentDestination - this.transform.position;

            Vector3 normalizedDirection = myCalculatedDirection.normalized;
            Vector3 velocity = normalizedDirection * myCurrentStrength;


            // The force is the velocity error times accelerationPerSec; with gravity on, the
            // vertical error is dropped, so no vertical force is applied.
            Vector3 accelDiff = velocity - myBody.velocity;

            if (myBody.useGravity)
                accelDiff.y = 0;

            Vector3 accelForce = accelDiff * accelerationPerSec;

            Vector3 myCalculatedRotation;

            Vector3 myForward = normalizedDirection;
            // Within 0.1 units of the destination, or with no direction, the yaw is zeroed so the
            // drone does not spin on the spot.
            if (myForward == Vector3.zero || Vector3.Distance(myCurrentDestination, this.transform.position) <= 0.1f)
            {
                myCalculatedRotation = Vector3.zero;
            }
            else
            {
                // The signed yaw in degrees, scaled by deltaTime and turningSpeed, is written
                // directly into the angular velocity around up.
                float angle = AngleAroundAxis(transform.forward, myForward, Vector3.up);
                myCalculatedRotation = Vector3.up * angle * (Time.deltaTime * turningSpeed);
            }

            if (!isExploding)
            {
                myBody.AddForce(accelForce);
                myBody.angularVelocity = myCalculatedRotation;
            }
            else
            {
                // While exploding, steering is replaced by a push along explodingDirection and a
                // spin at twice that force, both scaled by deltaTime.
                myBody.AddForce(explodingDirection * forceWhenExploding * Time.deltaTime);
                myBody.AddTorque(Vector3.up * (forceWhenExploding * 2) * Time.deltaTime);

            }

            // Only a nearly exact arrival damps velocity, easing it toward zero by a third of
            // deltaTime each frame.
            if (Mathf.Approximately(myCompareToPos.x, myCurrentPos.x) && Mathf.Approximately(myCompareToPos.y, myCurrentPos.y) && Mathf.Approximately(myCompareToPos.z, myCurrentPos.z))
            {
                myBody.velocity = Vector3.Lerp(myBody.velocity, Vector3.zero, Time.deltaTime / 3);
            }
            float finalForce = 0;
            float velocityMag = myBody.velocity.magnitude;
            if (velocityMag < -0.1f)
            {
                finalForce = -1;
            }
            else if (velocityMag > 0.1f)
            {
                finalForce = 1;
            }

            // Pitch eases toward half the speed: at speed 10 the target is 5 degrees, and anything
            // beyond ±15 is clamped when applied.
            pitchAngle = Mathf.Lerp(pitchAngle, finalForce * velocityMag / 2, Time.deltaTime);

            if (droneBody)
            {
                float dot = 0f;
                if (!isExploding)
                {
                    dot = Vector3.Dot(normalizedDirection, this.transform.right);
                }
                else
                    dot = Vector3.Dot(explodingDirection, this.transform.right);
                // Roll leans against sideways travel: moving fully toward transform.right gives a
                // dot of 1 and a target of -35 degrees.
                rollAngle = Mathf.Lerp(rollAngle, dot * -35f, Time.deltaTime);

                // Tilt is written only when moving faster than 0.1, so a hovering drone keeps its
                // last pose.
                if (Mathf.Abs(velocityMag) > 0.1f)
                {
                    droneBody.eulerAngles = new Vector3(Mathf.Clamp(pitchAngle, -15, 15), droneBody.eulerAngles.y, rollAngle);
                }
            }
            // The rotor planes copy the body's angles.
            if (rotorPlanes)
                rotorPlanes.eulerAngles = droneBody.eulerAngles;
        }

        /// <summary>
        /// Raises strength by accelerationPerSec per second until it reaches forceStrength, and it
        /// can end one step above that. At 60 fps with 0.1, that is about 0.0017 per frame, so
        /// going from 0 to 1 takes about 10 s.
        /// </summary>
        void Accelerate()
        {
            if (myCurrentStrength < forceStrength)
                myCurrentStrength += accelerationPerSec * Time.deltaTime;
        }

        /// <summary>
        /// Lowers strength at the same rate; once it reaches zero or below, one step is added back,
        /// so it stays near zero instead of running negative.
        /// </summary>
        void Decelerate()
        {
            if (myCurrentStrength > 0)
                myCurrentStrength -= accelerationPerSec * Time.deltaTime;
            if (myCurrentStrength <= 0)
                myCurrentStrength += accelerationPerSec * Time.deltaTime;
        }

        #endregion

        #region General Interactive Members
        public override void TakeDamage(float damage, Vector3 damageSource = default(Vector3))
        {
            // Damage goes to the VehicleHealth on this same object, which must be present.
            base.GetComponent<VehicleHealth>().TakeDamage(damage, damageSource);
        }

        /// <summary>
        /// Is this interactiveobject shot at
        /// </summary>
        public override void IsShotAt(InteractiveObject interactiveObject, Vector3 dangerPosition)
        {
            // A null attacker is treated as the player: the rifle becomes the move target and the
            // weapon is given no target. Otherwise the attacker becomes both the move target and
            // the weapon's target. In either case the next Update forces the attack state.
            if( interactiveObject == null )
            {
                myWeaponsTarget = ActiveSniperRifle.Instance.gameObject;
                myIsAttackingPlayer = true;
                GetComponentInChildren<DroneWeapon>().SetTarget(null);
            }
            else
            {
                myWeaponsTarget = interactiveObject.gameObject;
                myIsAttackingPlayer = false;
                GetComponentInChildren<DroneWeapon>().SetTarget(interactiveObject);
            }
        }
        #endregion

        #region HELPERSTRUCT 
        /// <summary>
        /// Inspector data for one patrol point. MinIdleTime and MaxIdleTime bound the random
        /// idleTime drawn in the created state, and idleTime is left out of Unity serialization.
        /// </summary>
        [Serializable]
        public class WaypointInfo
        {
            public Transform WaypointTransform;
            public float MinIdleTime = -1f;
            public float MaxIdleTime = -1f;
            [NonSerialized]
            public float idleTime;
        }
        #endregion

        #endregion
    }

}
