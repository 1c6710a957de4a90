/*
 * Drives the truck along its waypoints by moving the transform directly, not through physics
 * forces. Each frame it ramps speed up or down, turns toward the current waypoint, advances to the
 * next waypoint once close enough and then snaps or tilts itself to the ground below. It waits at
 * a waypoint for that waypoint's stopHereTime, and slows when another Truck blocks the road ahead.
 * Damage taken is passed on to the attached VehicleHealth.
 */
using UnityEngine;
using tactical.misc;

namespace tactical.objects.vehicles {

    public class Truck : InteractiveObject {
        [SerializeField]
        private GameObject[] waypoints;

        private float speed = 0;
        private Waypoint currentWaypoint = null;
        private int currentWaypointIndex = 0;

        private float currentLerpTime = 0;
        [SerializeField]
        private float maxVelocity = 2;
        [SerializeField]
        private float closestDistanceToVehcileAllowed = 5f;
        /// <summary>
        /// Loaded from a waypoint's stopHereTime on arrival and counted down only in the slowing
        /// branch; while it is positive, speed drains and turning is frozen.
        /// </summary>
        private float stopTimer;

        private Vector3 currentNormal = Vector3.up;
        private Rigidbody rBody = null;
        /// <summary>
        /// When true, speed bleeds off at 5 per second to zero, and steering and waypoint progress
        /// are skipped.
        /// </summary>
        public bool stop { get; set; }

        TeamIdentifier teamIdComponent = null;
        public TeamIdentifier TeamIdComponent {
            get {
                return teamIdComponent;
            }
        }

        VehicleHealth vehicleHealthComponent;
        // Use this for initialization
        void Awake() {
            teamIdComponent = GetComponent<TeamIdentifier>();
            vehicleHealthComponent = GetComponent<VehicleHealth>();
        }
        void Start() {
            // With no waypoints, currentWaypoint stays null, so the truck never accelerates.
            if(waypoints != null && waypoints.Length > 0) {
                currentWaypoint = waypoints[0].GetComponent<Waypoint>();
            } else {
                Debug.Log("No waypoints");
            }
            rBody = GetComponent<Rigidbody>();
            stop = false;
        }

        // Update is called once per frame
        void Update() {

            if(stop) {
                speed -= Time.deltaTime * 5;
                if(speed < 0)
                    speed = 0;
            } else {
                // Speed grows by 2 per second; once it reaches maxVelocity this test fails and the
                // else branch takes it back down by 10×deltaTime, so speed hovers just under the
                // cap.
                if(currentWaypoint && speed < maxVelocity && stopTimer <= 0 && !VehicleAhead()) {
                    speed += Time.deltaTime * 2;
                    if(speed > maxVelocity) {
                        speed = maxVelocity;
                    }
                } else {
                    // reduce speed
                    stopTimer -= Time.deltaTime;
                    speed -= Time.deltaTime * 10;
                    if(speed < 0)
                        speed = 0;
                }


                // look towards the current waypoint
                if(currentWaypoint) {
                    if(stopTimer <= 0) {
                        Quaternion targetRot = Quaternion.LookRotation((currentWaypoint.transform.position - this.transform.position).normalized);
                        // The slerp factor scales with speed, so a stopped truck does not turn; at
                        // speed 2 and deltaTime 0.02 it moves 2% of the way per frame.
                        transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * speed / 2);
                    }

                    // if reaching waypoint, go to next one
                    if((currentWaypoint.transform.position - this.transform.position).sqrMagnitude < 10) {
                        stopTimer = currentWaypoint.stopHereTime;
                        // The waypoint's maxTorque becomes the speed cap for the next leg.
                        this.maxVelocity = currentWaypoint.maxTorque;
                        currentWaypointIndex++;
                        if(currentWaypointIndex < waypoints.Length)
                            currentWaypoint = waypoints[currentWaypointIndex].GetComponent<Waypoint>();
                        else
                            currentWaypoint = null;
                        currentLerpTime = 0;
                    }
                }

            }

            // move forward!
            transform.position += transform.forward * speed * Time.deltaTime;

            // clamp height
            RaycastHit hit;
            // Leaves out the Vehicles layer, so the ground ray passes through this and other
            // vehicles.
            var layermask = ~(1 << LayerMask.NameToLayer("Vehicles"));
            // Casts straight down from one unit above the pivot along the truck's up, reaching up
            // to 100 units.
            if(Physics.Raycast(transform.position + transform.up, -Vector3.up, out hit, 100, layermask)) {
                float distanceToGround = hit.distance;
                // More than 3 units of clearance hands the truck to physics; otherwise it is eased
                // toward the ground.
                if(rBody && distanceToGround > 3) {
                    rBody.useGravity = true;
                    rBody.isKinematic = false;
                } else {
                    // Forward is right × normal, which keeps the heading while tilting the up axis
                    // onto the surface normal.
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.Cross(transform.right, hit.normal), hit.normal), Time.deltaTime* 3);
                    // If upright at y=5 over ground at y=4, the ray starts at 6 and hits at
                    // distance 2, so the target height is 5-2+1=4, the hit point.
                    Vector3 vec = new Vector3(transform.position.x, transform.position.y - distanceToGround + 1, transform.position.z);
                    transform.position = Vector3.Lerp(transform.position, vec, Time.deltaTime * 3);
                }
            }
        }

        // true if theres a vehicle directly in front
        private bool VehicleAhead() {
            RaycastHit[] hits;
            Vector3 direction = transform.TransformDirection(Vector3.forward);
            // Casts one unit above the pivot along forward, for closestDistanceToVehcileAllowed
            // units; it skips its own collider and direct children, and only another Truck counts
            // as blocking.
            hits = Physics.RaycastAll(transform.position + transform.up, direction, closestDistanceToVehcileAllowed);
            if(hits.Length > 0) {
                for(int i = 0; i < hits.Length; ++i) {
                    if(hits[i].collider.gameObject != this.gameObject && hits[i].collider.transform.parent != this.transform) {
                        if(hits[i].collider.gameObject.GetComponent<Truck>()) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Damage is sent to the VehicleHealth cached in Awake.
        /// </summary>
        public override void TakeDamage(float damage, Vector3 damageSource = default(Vector3)) {
            vehicleHealthComponent.TakeDamage(damage, damageSource);
        }
    }
}
