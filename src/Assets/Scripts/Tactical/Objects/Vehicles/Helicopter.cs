/*
 * Flies a Rigidbody gunship through the targets array in order, one entry at a time, on every
 * physics step. For a living soldier or vehicle it closes to a standoff band, turns to face it,
 * tilts the child mesh to suggest pitch and roll, and fires on a timer. Entries tagged as
 * waypoints are flown to and passed once within 5 units; dead targets are skipped. StayInAir runs
 * on every path to hold height between minAltitude and maxAltitude. The health components of the
 * current target are looked up in Start and again whenever currentTarget advances, and every
 * branch depends on them.
 */
using UnityEngine;
using tactical.sound;
using tactical.characters;
using tactical.objects.vehicles;
using tactical.characters.soldier2;
using tactical.misc;

public class Helicopter : MonoBehaviour {

	[SerializeField]
	private float forwardForce = 5f;
	[SerializeField]
	private float maxVelocity = 20f;
	[SerializeField]
	private float maximumThrottle = 100f;
	[SerializeField]
	private float heightReaction = 100f;
	[SerializeField]
	private float turnSpeed = 6f;
	/// <summary>
	/// Sets the spread of Fire's aiming cone as 10 - 10 * accuracy degrees: 1 gives no spread, 0.5
	/// gives up to 5 degrees, 0 gives up to 10.
	/// </summary>
	[SerializeField]
	private float accuracy = 1f;
	[SerializeField]
	private float minAltitude = 20f;
	[SerializeField]
	private float maxAltitude = 50f;
	/// <summary>
	/// Together with backAwayDistance, this defines the band in which the helicopter holds position
	/// and may fire: beyond it, it pushes forward; inside backAwayDistance, it pushes back.
	/// </summary>
	[SerializeField]
	private float safeDistance = 30f;
	[SerializeField]
	private float backAwayDistance = 10f;
	[SerializeField]
	private float timeBetweenShots = 1f;
    /// <summary>
    /// Delay after a target is acquired before fireTimer starts counting. It is reset only when a
    /// dead target is skipped.
    /// </summary>
    [SerializeField]
    private float timeUntilFirstShot = 1f;
    [SerializeField]
	private Transform[] targets;
    [SerializeField]
    private Transform[] waypoints;
    /// <summary>
    /// Current vertical force from StayInAir. Inside the altitude band it is written directly as
    /// the vertical velocity.
    /// </summary>
    [SerializeField]
	private float throttle;
	[SerializeField]
	private float minimumThrottle;
	[SerializeField]
	private float heightDistance;
	[SerializeField]
	private GameObject projectile;
	[SerializeField]
	private GameObject particleImpact;
	/// <summary>
	/// Index into targets. It only ever increases and stops at the last entry.
	/// </summary>
	private int currentTarget;
	private Vector3 movementForce;
	private float pitchAngle;
	private float rollAngle;
	private float distanceToGround;
	private float distanceAhead;
	private float fireTimer;
    private float firstShotTimer;
    private Rigidbody myRigidBody;
	private Transform helicopterMeshTransform;
	/// <summary>
	/// A target counts as engageable when either reference is set and healthy; when both are null,
	/// the target is treated as a waypoint or a dead end.
	/// </summary>
	private Soldier2Controller enemySoldierController;
    private VehicleHealth enemyVehicle;

    // Use this for initialization
    void Start () {
		currentTarget = 0;
		myRigidBody = GetComponent<Rigidbody>();
		// May be null; in that case the mesh tilt below is skipped, but movement still works.
		helicopterMeshTransform = transform.Find ("Chopper");

        if (targets.Length > 0)
        {
            // Resolves the target's health in this order: a soldier controller, then vehicle
            // health, then the owning soldier of a hit-box body part.
            enemySoldierController = targets[currentTarget].gameObject.GetComponent<Soldier2Controller>();
            enemyVehicle = targets[currentTarget].gameObject.GetComponent<VehicleHealth>();
            if (enemySoldierController == null && enemyVehicle == null && targets[currentTarget].gameObject.GetComponent<BodyPart>())
            {
                enemySoldierController = targets[currentTarget].gameObject.GetComponent<BodyPart>().SoldierController;
            }
        }
    }
	
	void FixedUpdate () {
        
        // With no targets, the helicopter only holds altitude.
        if (targets.Length == 0)
        {
            StayInAir();
            return;
        }

        //check to see if the enemy is alive
        if ((enemyVehicle && enemyVehicle.health > 0) || (enemySoldierController && enemySoldierController.HealthComponent.IsAlive))
        {
            firstShotTimer += Time.deltaTime;
            if (firstShotTimer >= timeUntilFirstShot)
            {
                fireTimer += Time.deltaTime;
            }

            heightDistance = (targets[currentTarget].position - transform.position).y;

            RaycastHit hit;
            // Aims one unit above the target's pivot. distanceAhead takes the hit distance only if
            // the target itself is the first collider hit; any blocker sets it to 1000 so the
            // helicopter keeps advancing. If the ray misses, the previous value is kept.
            if (Physics.Raycast(transform.position, (targets[currentTarget].position + Vector3.up - transform.position).normalized, out hit))
            {
                if (hit.collider.gameObject == targets[currentTarget].gameObject)
                {
                    distanceAhead = hit.distance;
                }
                else
                {
                    distanceAhead = 1000;
                }
            }

            // With safeDistance 30 and backAwayDistance 10: at 40 it pushes forward, at 5 it
            // pushes back, and at 20 its velocity is damped toward zero.
            if (distanceAhead > safeDistance)
            {
                movementForce = Vector3.Lerp(movementForce, transform.forward * forwardForce, Time.deltaTime);
                myRigidBody.AddForce(movementForce);
            }
            else if (distanceAhead < backAwayDistance)
            {
                movementForce = Vector3.Lerp(movementForce, -transform.forward * forwardForce, Time.deltaTime);
                myRigidBody.AddForce(movementForce);
            }
            else
            {
                // Here movementForce holds a damped velocity, and the next step's Lerp starts from
                // that value.
                movementForce = Vector3.Lerp(myRigidBody.velocity, Vector3.zero, Time.deltaTime * 2);
                myRigidBody.velocity = movementForce;
            }

            StayInAir();

            Vector3 lookPos = targets[currentTarget].position;
            Vector3 lookDir = lookPos - transform.position;
            Quaternion lookRotation = Quaternion.LookRotation(lookDir);
            // Turns toward the target by a fraction of dt * turnSpeed per step, so the turn eases
            // in rather than snapping.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * turnSpeed);

            Vector3 vecToTarget = targets[currentTarget].position - transform.position;
            float xMoveAmount = 0f;
            float velocity = myRigidBody.velocity.magnitude;
            if (velocity < -0.1f)
            {
                xMoveAmount = -1f;
            }
            else if (velocity > 0.1f)
            {
                xMoveAmount = 1f;
            }
            // The target pitch is half the speed once speed exceeds 0.1, so at speed 20 it is 10
            // degrees; it is clamped to ±15 degrees when applied.
            pitchAngle = Mathf.Lerp(pitchAngle, (xMoveAmount * velocity / 2), Time.deltaTime);
            if (helicopterMeshTransform)
            {
                // The dot product with the right axis runs from -1 to 1. A target fully to the
                // right gives a roll target of -35 degrees, and one fully to the left gives +35.
                float rollAmount = Vector3.Dot(vecToTarget.normalized, transform.right);
                rollAngle = Mathf.Lerp(rollAngle, (rollAmount * -35f), Time.deltaTime);

                if (Mathf.Abs(velocity) > 0.1f)
                {
                    // Writes world Euler angles, keeping the mesh's current yaw.
                    helicopterMeshTransform.eulerAngles = new Vector3(Mathf.Clamp(pitchAngle, -15, 15), helicopterMeshTransform.eulerAngles.y, rollAngle);
                }
            }

            // Fires only when the target is inside the standoff band, within 30 degrees of the
            // nose, and the interval has elapsed.
            if (distanceAhead < safeDistance && distanceAhead > backAwayDistance && Vector3.Angle(vecToTarget, transform.forward) < 30 && fireTimer > timeBetweenShots)
            {
                fireTimer = 0;
                Fire();
            }

            // Caps speed by comparing squared magnitudes, which avoids a square root.
            if (myRigidBody.velocity.sqrMagnitude > maxVelocity * maxVelocity)
            {
                myRigidBody.velocity = myRigidBody.velocity.normalized * maxVelocity;
            }
        }
        else if (targets[currentTarget].gameObject.CompareTag("Waypoint"))
        {
            movementForce = Vector3.Lerp(movementForce, transform.forward * forwardForce, Time.deltaTime);
            myRigidBody.AddForce(movementForce);

            StayInAir();

            Vector3 lookPos = targets[currentTarget].position;
            Vector3 lookDir = lookPos - transform.position;
            Quaternion lookRotation = Quaternion.LookRotation(lookDir);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * turnSpeed);

            Vector3 vecToTarget = targets[currentTarget].position - transform.position;
            float xMoveAmount = 0f;
            float velocity = myRigidBody.velocity.magnitude;
            if (velocity < -0.1f)
            {
                xMoveAmount = -1f;
            }
            else if (velocity > 0.1f)
            {
                xMoveAmount = 1f;
            }
            pitchAngle = Mathf.Lerp(pitchAngle, (xMoveAmount * velocity / 2), Time.deltaTime);
            float rollAmount = Vector3.Dot(vecToTarget.normalized, transform.right);
            rollAngle = Mathf.Lerp(rollAngle, (rollAmount * -35f), Time.deltaTime);

            if (helicopterMeshTransform && Mathf.Abs(velocity) > 0.1f)
            {
				helicopterMeshTransform.eulerAngles = new Vector3(Mathf.Clamp(pitchAngle, -15, 15), helicopterMeshTransform.eulerAngles.y, rollAngle);
            }

            if (myRigidBody.velocity.sqrMagnitude > maxVelocity * maxVelocity)
            {
                myRigidBody.velocity = myRigidBody.velocity.normalized * maxVelocity;
            }

            // Within 5 units, the helicopter moves to the next entry. At the last entry, the
            // references stay null and it keeps circling that point.
            if (Vector3.Distance(transform.position, targets[currentTarget].position) < 5f)
            {
                enemySoldierController = null;
                enemyVehicle = null;
                if (currentTarget < (targets.Length - 1))
                {
                    currentTarget++;

                    enemySoldierController = targets[currentTarget].gameObject.GetComponent<Soldier2Controller>();
                    enemyVehicle = targets[currentTarget].gameObject.GetComponent<VehicleHealth>();
                    if (enemySoldierController == null && enemyVehicle == null && targets[currentTarget].gameObject.GetComponent<BodyPart>())
                    {
                        enemySoldierController = targets[currentTarget].gameObject.GetComponent<BodyPart>().SoldierController;
                    }
                }
            }
        }
        else
        {
            // The target is dead or has no health component. The helicopter advances and restarts
            // the first-shot delay; at the last index it just hovers.
            enemySoldierController = null;
            enemyVehicle = null;
            if (currentTarget < (targets.Length - 1))
            {
                currentTarget++;
                firstShotTimer = 0f;

                enemySoldierController = targets[currentTarget].gameObject.GetComponent<Soldier2Controller>();
                enemyVehicle = targets[currentTarget].gameObject.GetComponent<VehicleHealth>();
                if (enemySoldierController == null && enemyVehicle == null && targets[currentTarget].gameObject.GetComponent<BodyPart>())
                {
                    enemySoldierController = targets[currentTarget].gameObject.GetComponent<BodyPart>().SoldierController;
                }
            }
            StayInAir();
        }

        // Runs after every branch. When no health component is resolved, velocity keeps only 1 -
        // 2*dt of itself each step (96% at dt 0.02). This also damps flight toward waypoints after
        // their forward force has been applied.
        if (!enemySoldierController && !enemyVehicle)
        {
            movementForce = Vector3.Lerp(myRigidBody.velocity, Vector3.zero, Time.deltaTime * 2);
            myRigidBody.velocity = movementForce;
        }
    }
	private void Fire()
    {
		// SOUND
		SoundManager.instance.PlaySound("helicopter_fire", 1f, transform.position + transform.forward, 100f, 128);

        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 projectileVelocityDirection = forward;

        // Without a target, the shot goes straight along the nose. Otherwise it aims one unit
        // above the target and is rotated by a random cone.
        if (targets[currentTarget])
        {
            projectileVelocityDirection = targets[currentTarget].transform.position + Vector3.up - transform.position;
            projectileVelocityDirection = GetRandomInsideCone(10 - (10 * accuracy)) * projectileVelocityDirection;
        }

        if (projectile)
        {
			// The prefab needs a Rigidbody. Its speed is fixed at 800, which the clamp leaves
			// unchanged.
			GameObject missle = (GameObject)Instantiate(projectile, transform.position, Quaternion.identity);
            float velocity = 800f;
            velocity = Mathf.Clamp(velocity, 10, 800);
            Vector3 messileVelocity = projectileVelocityDirection.normalized * velocity;
            missle.GetComponent<Rigidbody>().velocity = messileVelocity;
        }

        RaycastHit hit;
        // Damage is dealt by this instant raycast of up to 1000 units, not by the spawned
        // projectile. The impact effect is aligned to the surface normal.
        if (Physics.Raycast(transform.position, projectileVelocityDirection, out hit, 1000f))
        {
			Instantiate (particleImpact, hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));

			GameObject hitObject = hit.collider.gameObject.GetComponent<Collider>().gameObject;
			Soldier2Controller soldierController = hitObject.GetComponent<Soldier2Controller>();
			BodyPart bodyPart = hitObject.GetComponent<BodyPart>();
			if (soldierController != null)
            {
				// The ray passed along uses the helicopter's nose direction, not the randomized
				// aim.
				soldierController.IsHitBy(null, new Ray(transform.position, transform.TransformDirection(Vector3.forward)), 10, BodyPart.BodyPartId.BODYPART_NOT_SET);
            }
			else if (bodyPart)
            {
				bodyPart.SoldierController.IsHitBy (null, new Ray(transform.position, transform.TransformDirection(Vector3.forward)), 10, BodyPart.BodyPartId.BODYPART_NOT_SET);
            }

			// This check is independent of the soldier checks, so one collider with both
			// components takes both kinds of damage.
			if (hit.collider.gameObject.GetComponent<VehicleHealth>())
			{
				hit.collider.gameObject.GetComponent<VehicleHealth>().TakeDamage(10, Vector3.zero);
			}
        }
    }

    private void StayInAir()
    {
        RaycastHit hit;
        // If the ray finds no ground, the last measured distance is reused.
        if (Physics.Raycast(transform.position, -Vector3.up, out hit))
        {
            distanceToGround = hit.distance;
        }

        // With heightReaction 100 and dt 0.02, the Lerp factor is 2 and is clamped to 1, so
        // throttle jumps straight to its target value.
        if (distanceToGround < minAltitude)
        {
            throttle = Mathf.Lerp(throttle, maximumThrottle, Time.deltaTime * heightReaction);
            myRigidBody.AddForce(Vector3.up * throttle);
        }
        else if (distanceToGround > maxAltitude)
        {
            throttle = Mathf.Lerp(throttle, -maximumThrottle, Time.deltaTime * heightReaction);
            myRigidBody.AddForce(Vector3.up * throttle);
        }
        else
        {
            throttle = Mathf.Lerp(throttle, 0f, Time.deltaTime * heightReaction);
            // Inside the band, throttle decays to zero and replaces the vertical velocity, so
            // vertical drift stops.
            myRigidBody.velocity = new Vector3(myRigidBody.velocity.x, throttle, myRigidBody.velocity.z);
        }
    }
    /// <summary>
    /// Each angle is uniform in ±conicAngle. The yaw about world up is applied first, then the roll
    /// about the nose axis.
    /// </summary>
    public Quaternion GetRandomInsideCone(float conicAngle)
    {
        Quaternion q = Quaternion.AngleAxis(UnityEngine.Random.Range(-conicAngle, conicAngle), Vector3.up);
        Quaternion q2 = Quaternion.AngleAxis(UnityEngine.Random.Range(-conicAngle, conicAngle), transform.forward);
        return q2 * q;
    }

    /// <summary>
    /// Reports true when any collider lies within 5 units directly ahead of the nose.
    /// </summary>
    private bool ObstacleAhead()
    {
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        RaycastHit hit;
        if (Physics.Raycast(transform.position, forward, out hit, 5f))
        {
            return true;
        }
        return false;
    }
}
